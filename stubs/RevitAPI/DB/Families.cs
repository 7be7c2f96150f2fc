// Stands in for Revit's families (Autodesk.Revit.DB): Family, FamilySymbol, FamilyInstance and the MEP
// fittings made from them. A family instance has a point location, a rotation about Z, hand/facing flips
// (once turned about a non-vertical axis, its whole frame) and, when its category is an MEP one,
// connectors kept in its own coordinates; a framing member (beam)
// has a curve location instead, and its transform runs along the curve. Simplified: a loaded family file
// is not read; its symbol is created by name with two connectors for MEP categories; a framing type's
// section is read from its "WxH" name (millimetres) or its b and h parameters.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB
{
    public class Family : Element
    {
        internal Family(Document doc) : base(doc) { }
        internal Category familyCategory;
        internal readonly List<string> instanceParams = new List<string>();   // length parameters every instance carries (model file: family params=)
        internal Category FamilyCategory { get => familyCategory; set { var o = familyCategory; familyCategory = value; Changed("category", () => familyCategory = o); } }
        public override Category Category => null;
        public PartType PartType => Document.elements.Values.OfType<FamilySymbol>().FirstOrDefault(s => s.Family == this)?.partType ?? PartType.Undefined;
        public ISet<ElementId> GetFamilySymbolIds() => new HashSet<ElementId>(Document.elements.Values.OfType<FamilySymbol>().Where(s => s.Family == this).Select(s => s.Id));
        internal override bool DeletedWith(Element owner) => false;
    }

    public class FamilySymbolSet : ElementSet { }

    public partial class FamilySymbol : ElementType
    {
        internal ElementId familyId = ElementId.InvalidElementId;
        internal PartType partType = PartType.Undefined;
        internal bool active = true;
        internal FamilySymbol(Document doc) : base(doc)
        {
            AddParam(BuiltInParameter.SYMBOL_NAME_PARAM, "Type Name", StorageType.String, () => Name);
            AddParam(BuiltInParameter.ALL_MODEL_TYPE_NAME, "Type Name", StorageType.String, () => Name);
            AddParam(BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM, "Family Name", StorageType.String, () => FamilyName);
            AddParam(BuiltInParameter.SYMBOL_ID_PARAM, "Type Id", StorageType.ElementId, () => Id);
        }
        public Family Family => Document.GetElement(familyId) as Family;
        public override string FamilyName => Family?.Name ?? familyName;
        public override Category Category => category ?? Family?.FamilyCategory;
        public bool IsActive => active;
        public void Activate() { if (active) return; active = true; Changed("active", () => active = false); }
        internal override bool DeletedWith(Element owner) => owner.Id == familyId;
        // a framing type's section (feet): its name "WxH" in millimetres (e.g. 300x600), else its b and h parameters
        internal bool FramingSection(out double b, out double h)
        {
            b = h = 0;
            if (Category?.Id.IntegerValue != (int)BuiltInCategory.OST_StructuralFraming) return false;
            var m = System.Text.RegularExpressions.Regex.Match(Name, @"^\s*(\d+(?:\.\d+)?)\s*[xX×]\s*(\d+(?:\.\d+)?)");
            if (m.Success) { b = ModelFile.Num(m.Groups[1].Value) / 304.8; h = ModelFile.Num(m.Groups[2].Value) / 304.8; }
            else { b = LookupParameter("b")?.AsDouble() ?? 0; h = LookupParameter("h")?.AsDouble() ?? 0; }
            return b > 0 && h > 0;
        }
    }

    public class Instance : Element
    {
        protected Instance(Document doc) : base(doc) { }
        public virtual Transform GetTransform() => Transform.Identity;
        public Transform GetTotalTransform() => GetTransform();
    }

    public partial class FamilyInstance : Instance
    {
        internal bool handFlipped, facingFlipped, mirrored;
        internal Transform tilted;   // the instance's axes while its Z is not up (turned about a non-vertical axis)
        internal ElementId hostId = ElementId.InvalidElementId;
        internal MEPModel mepModel;
        internal FamilyInstance(Document doc) : base(doc)
        {
            location = new LocationPoint { owner = this };
            AddParam(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS, "Comments", StorageType.String);
            AddParam(BuiltInParameter.ALL_MODEL_MARK, "Mark", StorageType.String);
            AddParam(BuiltInParameter.ELEM_TYPE_PARAM, "Type", StorageType.ElementId, () => typeId, v => ChangeTypeId((ElementId)v));
            AddParam(BuiltInParameter.ELEM_FAMILY_AND_TYPE_PARAM, "Family and Type", StorageType.ElementId, () => typeId, v => ChangeTypeId((ElementId)v));
            AddParam(BuiltInParameter.SYMBOL_ID_PARAM, "Type Id", StorageType.ElementId, () => typeId);
            AddParam(BuiltInParameter.FAMILY_LEVEL_PARAM, "Level", StorageType.ElementId, () => levelId, v => SetLevel((ElementId)v));
            AddParam(BuiltInParameter.INSTANCE_REFERENCE_LEVEL_PARAM, "Reference Level", StorageType.ElementId, () => levelId, v => SetLevel((ElementId)v));
            AddParam(BuiltInParameter.INSTANCE_ELEVATION_PARAM, "Elevation", StorageType.Double, () => Offset, v => Offset = (double)v);
            AddParam(BuiltInParameter.INSTANCE_FREE_HOST_OFFSET_PARAM, "Offset", StorageType.Double, () => Offset, v => Offset = (double)v);
            AddParam(BuiltInParameter.FAMILY_LEVEL_OFFSET_PARAM, "Base Offset", StorageType.Double, () => Offset, v => Offset = (double)v);
            AddParam(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM, "Top Level", StorageType.ElementId);
            AddParam(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM, "Top Offset", StorageType.Double);
            AddParam(BuiltInParameter.RBS_SYSTEM_NAME_PARAM, "System Name", StorageType.String, () => MEPModel?.ConnectorManager.list.Select(c => c.MEPSystem?.Name).FirstOrDefault(n => n != null) ?? "");
        }
        double Offset
        {
            get => ((LocationPoint)location).point.Z - LevelElevation;
            set { var p = ((LocationPoint)location).point; ((LocationPoint)location).Point = new XYZ(p.X, p.Y, LevelElevation + value); }
        }
        void SetLevel(ElementId id) { var o = levelId; levelId = id; Changed("param", () => levelId = o); }
        public FamilySymbol Symbol
        {
            get => Document.GetElement(typeId) as FamilySymbol;
            set => ChangeTypeId(value.Id);
        }
        public override Category Category => category ?? Symbol?.Category;
        public override string Name { get => Symbol?.Name ?? name; set => base.Name = value; }
        public Element Host => Document.GetElement(hostId);
        public MEPModel MEPModel => mepModel;
        public StructuralType StructuralType { get; internal set; } = StructuralType.NonStructural;
        public XYZ HandOrientation => GetTransform().BasisX;
        public XYZ FacingOrientation => GetTransform().BasisY;
        /// <summary>
        /// always null in this stub, wherever the instance stands; Revit's FamilyInstance.Room
        /// gives the room that contains the instance, or null when it is in none.
        /// </summary>
        public Architecture.Room Room => null;
        public override Transform GetTransform()
        {
            if (location is LocationCurve lc)
            {
                // a member on a curve: X along it (start to end), Y across it level, Z up
                XYZ a = lc.Curve.GetEndPoint(0), x = (lc.Curve.GetEndPoint(1) - a).Normalize(), y = Math.Abs(x.Z) > 0.99 ? XYZ.BasisY : XYZ.BasisZ.CrossProduct(x).Normalize();
                var c = Transform.CreateTranslation(a);
                c.BasisX = x; c.BasisY = y; c.BasisZ = x.CrossProduct(y);
                return c;
            }
            var lp = (LocationPoint)location;
            if (tilted != null) return new Transform(tilted) { Origin = lp.point };
            var t = Transform.CreateRotationAtPoint(XYZ.BasisZ, lp.rotation, XYZ.Zero);
            if (handFlipped) t.BasisX = t.BasisX.Negate();
            if (facingFlipped) t.BasisY = t.BasisY.Negate();
            if (mirrored) t.BasisX = t.BasisX.Negate();
            t.Origin = lp.point;
            return t;
        }
        public override BoundingBoxXYZ get_BoundingBox(View view) => Solids.FramingSolid(this)?.GetBoundingBox() ?? base.get_BoundingBox(view);
        internal override double HalfSize => Math.Max(0.5, MEPModel?.ConnectorManager.list.Select(c => Math.Max(c.radius, Math.Max(c.width, c.height) / 2)).DefaultIfEmpty(0).Max() ?? 0);
        internal override IEnumerable<XYZ> GeometryPoints() => base.GeometryPoints().Concat(MEPModel?.ConnectorManager.list.Select(c => c.Origin) ?? Enumerable.Empty<XYZ>());
        internal override bool DeletedWith(Element owner) => base.DeletedWith(owner) || hostId == owner.Id;
        internal override void BeforeDelete() => mepModel?.ConnectorManager.DisconnectAll();
        internal override void AfterClone(Element source)
        {
            var src = ((FamilyInstance)source).mepModel;
            if (src == null) return;
            mepModel = src is MechanicalFitting mf ? new MechanicalFitting(this) { PartType = mf.PartType } : new MEPModel(this);
            foreach (var c in src.ConnectorManager.list)
                mepModel.ConnectorManager.list.Add(c.CopyFor(this, c.Id));
        }
        internal override bool ApplyTransform(Transform t)
        {
            if (!(location is LocationPoint lp)) return base.ApplyTransform(t);
            // new frame = t * current frame; keep the hand/facing flags, fold a reflection into `mirrored`;
            // a frame whose Z is no longer up is kept whole (a turn about any axis, as Revit's)
            var cur = GetTransform();
            XYZ by = t.OfVector(cur.BasisY);
            double det = t.Determinant * cur.Determinant;
            double sy = facingFlipped ? -1 : 1, sx = det < 0 ? -sy : sy;
            bool newMirrored = sx != (handFlipped ? -1 : 1);
            XYZ facing = by * sy;
            double r = Math.Atan2(facing.Y, facing.X) - Math.PI / 2;
            XYZ p = lp.point; double oldR = lp.rotation; bool oldM = mirrored; Transform oldT = tilted;
            var frame = t.Multiply(cur);
            tilted = frame.BasisZ.IsAlmostEqualTo(XYZ.BasisZ, 1e-6) ? null : frame;
            lp.point = t.OfPoint(p); lp.rotation = r; mirrored = newMirrored;
            Changed("geometry", () => { lp.point = p; lp.rotation = oldR; mirrored = oldM; tilted = oldT; });
            return true;
        }

        // creates an instance of a symbol; MEP categories get connectors from the symbol's template
        internal static FamilyInstance Place(Document doc, FamilySymbol symbol, XYZ point, Level level, Element host, StructuralType st)
        {
            var fi = new FamilyInstance(doc) { typeId = symbol.Id, levelId = level?.Id ?? ElementId.InvalidElementId, hostId = host?.Id ?? ElementId.InvalidElementId, StructuralType = st }.WithFamilyParams();
            ((LocationPoint)fi.location).point = point;
            if (symbol.connectorTemplate.Count > 0 || IsMep(symbol.Category))
            {
                fi.mepModel = symbol.partType != PartType.Undefined || symbol.Category?.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting || symbol.Category?.Id.IntegerValue == (int)BuiltInCategory.OST_DuctFitting
                    ? new MechanicalFitting(fi) { PartType = symbol.partType } : new MEPModel(fi);
                int i = 1;
                foreach (var c in symbol.connectorTemplate)
                    fi.mepModel.ConnectorManager.list.Add(c.CopyFor(fi, i++));
            }
            return doc.AddElement(fi);
        }
        internal FamilyInstance WithFamilyParams()
        {
            foreach (string n in Symbol?.Family?.instanceParams ?? new List<string>()) Param(n, StorageType.Double, 0.0);
            return this;
        }
        internal static bool IsMep(Category c)
        {
            if (c == null) return false;
            var bic = (BuiltInCategory)c.Id.IntegerValue;
            return bic == BuiltInCategory.OST_PipeFitting || bic == BuiltInCategory.OST_DuctFitting || bic == BuiltInCategory.OST_PipeAccessory || bic == BuiltInCategory.OST_DuctAccessory
                || bic == BuiltInCategory.OST_CableTrayFitting || bic == BuiltInCategory.OST_ConduitFitting || bic == BuiltInCategory.OST_MechanicalEquipment || bic == BuiltInCategory.OST_PlumbingFixtures
                || bic == BuiltInCategory.OST_DuctTerminal || bic == BuiltInCategory.OST_Sprinklers;
        }
        // a fitting placed to join connectors: its connectors sit where the joined connectors are
        internal static FamilyInstance Fitting(Document doc, FamilySymbol symbol, PartType part, params Connector[] joins)
        {
            XYZ at = joins.Length == 2 ? Corner(joins[0], joins[1]) : joins[0].Origin;
            if (joins.Length >= 3)
            {
                var l = Line.CreateUnbound(joins[0].Origin, joins[0].Dir);
                at = l.Project(joins[2].Origin).XYZPoint;
            }
            var fi = Place(doc, symbol, at, joins[0].Owner.Document.GetElement(joins[0].Owner.LevelId) as Level, null, StructuralType.NonStructural);
            if (fi.mepModel == null || fi.mepModel is MEPModel && !(fi.mepModel is MechanicalFitting))
                fi.mepModel = new MechanicalFitting(fi);
            ((MechanicalFitting)fi.mepModel).PartType = part;
            var list = fi.mepModel.ConnectorManager.list;
            list.Clear();
            int i = 1;
            foreach (var j in joins)
            {
                var c = new Connector(fi, i++, j.Domain, j.Shape) { localOrigin = j.Origin - at, localDir = j.Dir.Negate(), radius = j.Radius, width = j.Width, height = j.Height };
                list.Add(c);
                c.ConnectTo(j);
            }
            return fi;
        }
        static XYZ Corner(Connector a, Connector b)
        {
            var la = Line.CreateUnbound(a.Origin, a.Dir);
            var lb = Line.CreateUnbound(b.Origin, b.Dir);
            if (la.Intersect(lb, out var r) == SetComparisonResult.Overlap && r.Size > 0) return r.get_Item(0).XYZPoint;
            return (a.Origin + b.Origin) / 2;
        }
    }

    public partial class FamilySymbol
    {
        internal readonly List<Connector> connectorTemplate = new List<Connector>();
    }

    public class AnnotationSymbol : FamilyInstance
    {
        internal AnnotationSymbol(Document doc) : base(doc) { }
        /// <summary>
        /// this stub never keeps a leader: addLeader has an empty body and GetLeaders always
        /// returns a new empty list, whereas Revit's addLeader adds a leader to the symbol and
        /// GetLeaders returns the leaders it has.
        /// </summary>
        public IList<Leader> GetLeaders() => new List<Leader>();
        public void addLeader() { }
    }

    public class LeaderArray : System.Collections.IEnumerable
    {
        internal readonly List<Leader> Items = new List<Leader>();
        public int Size => Items.Count;
        public bool IsEmpty => Items.Count == 0;
        public Leader get_Item(int i) => Items[i];
        public void Append(Leader l) => Items.Add(l);
        public System.Collections.IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public class Leader : APIObject
    {
        public XYZ Anchor { get; set; } = XYZ.Zero;
        public XYZ Elbow { get; set; } = XYZ.Zero;
        public XYZ End { get; set; } = XYZ.Zero;
    }
}
