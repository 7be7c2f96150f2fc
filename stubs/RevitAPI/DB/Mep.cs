// Stands in for Revit's MEP model (Autodesk.Revit.DB and .Plumbing/.Mechanical/.Electrical): connectors,
// connector managers, MEP curves (pipes, ducts, flex ducts, cable trays, conduits), their types and systems.
// A curve's two end connectors take origin and direction from its location line and size from the curve;
// a family instance's connectors are kept in the instance's own coordinates; a curve moved keeps its ends that
// are joined to an instance's connector on its line at that connector. A duct answers only its shape's
// size parameters (width and height, or diameter). Simplified: a system is one element per system type, flow
// and pressure are not computed, routing preferences only hold their rules; a pipe's outside diameter is the
// one its model-file line gives for its size, else its nominal size (no size tables).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;

namespace Autodesk.Revit.DB
{
    public partial class Connector : APIObject
    {
        internal readonly Element owner;
        internal readonly HashSet<Connector> refs = new HashSet<Connector>();
        internal XYZ localOrigin = XYZ.Zero, localDir = XYZ.BasisZ;
        internal double radius, width, height;
        internal ConnectorProfileType shape;
        internal int end = -1;   // 0/1 for a curve's end connectors

        internal Connector(Element owner, int id, Domain domain, ConnectorProfileType shape)
        {
            this.owner = owner; Id = id; Domain = domain; this.shape = shape;
        }
        public int Id { get; }
        public Element Owner => owner;
        public Domain Domain { get; }
        public ConnectorType ConnectorType { get; internal set; } = ConnectorType.End;
        public ConnectorManager ConnectorManager => ManagerOf(owner);
        // the connectors of a curve or of a family instance (null for other elements)
        internal static ConnectorManager ManagerOf(Element e) => (e as MEPCurve)?.ConnectorManager ?? (e as FamilyInstance)?.MEPModel?.ConnectorManager;
        // the domain of a connector on a family of this category (model file, family file)
        internal static Domain DomainOf(BuiltInCategory cat) => cat.ToString().Contains("Duct") ? Domain.DomainHvac : cat.ToString().Contains("CableTray") || cat.ToString().Contains("Conduit") ? Domain.DomainCableTrayConduit : Domain.DomainPiping;
        // a copy of this connector (template or source) on another element
        internal Connector CopyFor(Element newOwner, int id) => new Connector(newOwner, id, Domain, shape) { localOrigin = localOrigin, localDir = localDir, radius = radius, width = width, height = height, ConnectorType = ConnectorType };
        public string Description { get; internal set; } = "";
        public FlowDirectionType Direction { get; internal set; } = FlowDirectionType.Bidirectional;
        public double Angle { get; set; }

        public XYZ Origin
        {
            get
            {
                if (owner is MEPCurve c && end >= 0) return c.LineCurve.GetEndPoint(end);
                return owner is FamilyInstance fi ? fi.GetTransform().OfPoint(localOrigin) : localOrigin;
            }
            set
            {
                if (owner is MEPCurve c && end >= 0)
                {
                    var l = c.LineCurve;
                    c.SetLine(end == 0 ? value : l.GetEndPoint(0), end == 1 ? value : l.GetEndPoint(1));
                }
                else
                {
                    var o = localOrigin;
                    localOrigin = owner is FamilyInstance fi ? fi.GetTransform().Inverse.OfPoint(value) : value;
                    owner.Changed("geometry", () => localOrigin = o);
                }
            }
        }
        internal XYZ Dir
        {
            get
            {
                if (owner is MEPCurve c && end >= 0) { var l = (Line)c.LineCurve; return end == 0 ? l.Direction.Negate() : l.Direction; }
                return owner is FamilyInstance fi ? fi.GetTransform().OfVector(localDir).Normalize() : localDir;
            }
        }
        public Transform CoordinateSystem
        {
            get
            {
                var t = Transform.Identity;
                XYZ z = Dir;
                XYZ x = Math.Abs(z.Z) > 0.99 ? XYZ.BasisX : XYZ.BasisZ.CrossProduct(z).Normalize();
                if (owner is MEPCurve mc && Math.Abs(z.Z) > 0.99) x = mc.Perpendicular;
                t.Origin = Origin; t.BasisZ = z; t.BasisX = x; t.BasisY = z.CrossProduct(x);
                return t;
            }
        }

        public ConnectorProfileType Shape => owner is MEPCurve c ? c.ProfileShape : shape;
        public double Radius
        {
            get => owner is MEPCurve c ? c.DiameterValue / 2 : radius;
            set { if (owner is MEPCurve c) c.SetDiameter(value * 2); else { var o = radius; radius = value; owner.Changed("geometry", () => radius = o); } }
        }
        public double Width
        {
            get => owner is MEPCurve c ? c.WidthValue : width;
            set { if (owner is MEPCurve c) c.SetWidth(value); else { var o = width; width = value; owner.Changed("geometry", () => width = o); } }
        }
        public double Height
        {
            get => owner is MEPCurve c ? c.HeightValue : height;
            set { if (owner is MEPCurve c) c.SetHeight(value); else { var o = height; height = value; owner.Changed("geometry", () => height = o); } }
        }

        public bool IsConnected => refs.Count > 0;
        public bool IsConnectedTo(Connector other) => refs.Contains(other);
        public ConnectorSet AllRefs { get { var s = new ConnectorSet(); foreach (var r in refs) s.Insert(r); return s; } }
        public void ConnectTo(Connector other)
        {
            if (other == this || other.owner == owner) throw new Exceptions.InvalidOperationException("A connector cannot be connected to its own element.");
            if (refs.Contains(other)) throw new Exceptions.InvalidOperationException("The connectors are already connected.");
            if (other.Domain != Domain && Domain != Domain.DomainUndefined && other.Domain != Domain.DomainUndefined)
                throw new Exceptions.InvalidOperationException("The connectors are of different domains.");
            refs.Add(other); other.refs.Add(this);
            owner.Changed("connection", () => { refs.Remove(other); other.refs.Remove(this); });
            other.owner.Document?.MarkChanged(other.owner, "connection");
        }
        public void DisconnectFrom(Connector other)
        {
            if (!refs.Contains(other)) throw new Exceptions.InvalidOperationException("The connectors are not connected.");
            refs.Remove(other); other.refs.Remove(this);
            owner.Changed("connection", () => { refs.Add(other); other.refs.Add(this); });
            other.owner.Document?.MarkChanged(other.owner, "connection");
        }

        public MEPSystem MEPSystem => (owner as MEPCurve)?.MEPSystem ?? refs.Select(r => (r.owner as MEPCurve)?.MEPSystem).FirstOrDefault(s => s != null);
        public PipeSystemType PipeSystemType => (MEPSystem as PipingSystem)?.SystemType ?? PipeSystemType.UndefinedSystemType;
        public DuctSystemType DuctSystemType => (MEPSystem as MechanicalSystem)?.SystemType ?? DuctSystemType.UndefinedSystemType;
    }

    public class ConnectorSet : IEnumerable
    {
        internal readonly List<Connector> Items = new List<Connector>();
        public int Size => Items.Count;
        public bool IsEmpty => Items.Count == 0;
        public bool Insert(Connector c) { if (Items.Contains(c)) return false; Items.Add(c); return true; }
        public bool Contains(Connector c) => Items.Contains(c);
        public bool Erase(Connector c) => Items.Remove(c);
        public void Clear() => Items.Clear();
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
        public ConnectorSetIterator ForwardIterator() => new ConnectorSetIterator(Items);
    }

    public class ConnectorSetIterator : CurveArrayIterator
    {
        internal ConnectorSetIterator(IList items) : base(items) { }
    }

    public class ConnectorManager : APIObject
    {
        internal readonly List<Connector> list = new List<Connector>();
        internal ConnectorManager(Element owner) { Owner = owner; }
        public Element Owner { get; }
        public ConnectorSet Connectors { get { var s = new ConnectorSet(); foreach (var c in list) s.Insert(c); return s; } }
        public ConnectorSet UnusedConnectors { get { var s = new ConnectorSet(); foreach (var c in list.Where(c => !c.IsConnected)) s.Insert(c); return s; } }
        public Connector Lookup(int index) => list.FirstOrDefault(c => c.Id == index);
        internal void DisconnectAll() { foreach (var c in list) foreach (var r in c.refs.ToList()) c.DisconnectFrom(r); }
    }

    public class MEPModel : APIObject
    {
        internal MEPModel(FamilyInstance owner) { ConnectorManager = new ConnectorManager(owner); }
        public ConnectorManager ConnectorManager { get; }
        /// <summary>
        /// always true in this stub, even after the owning instance is deleted; Revit's
        /// IsValidObject turns false once the object's element is gone.
        /// </summary>
        public bool IsValidObject => true;
    }

    public class MechanicalFitting : MEPModel
    {
        internal MechanicalFitting(FamilyInstance owner) : base(owner) { }
        public PartType PartType { get; internal set; } = PartType.Undefined;
    }

    public abstract class MEPCurve : Element
    {
        internal double diameter, width, height;
        internal ElementId systemTypeId = ElementId.InvalidElementId;
        protected MEPCurve(Document doc, BuiltInCategory cat, Domain domain) : base(doc)
        {
            category = doc.Settings.Categories.get_Item(cat);
            ConnectorManager = new ConnectorManager(this);
            for (int i = 0; i < 2; i++) ConnectorManager.list.Add(new Connector(this, i, domain, ConnectorProfileType.Round) { end = i });
            location = new LocationCurve { owner = this };
            AddParam(BuiltInParameter.CURVE_ELEM_LENGTH, "Length", StorageType.Double, () => LineCurve.Length);
            AddParam(BuiltInParameter.RBS_START_LEVEL_PARAM, "Reference Level", StorageType.ElementId, () => levelId, v => SetLevel((ElementId)v));
            AddParam(BuiltInParameter.RBS_OFFSET_PARAM, "Offset", StorageType.Double, () => LevelOffset, v => LevelOffset = (double)v);
            AddParam(BuiltInParameter.RBS_START_OFFSET_PARAM, "Start Offset", StorageType.Double, () => LineCurve.GetEndPoint(0).Z - LevelElevation, v => SetLine(Lift(LineCurve.GetEndPoint(0), (double)v), LineCurve.GetEndPoint(1)));
            AddParam(BuiltInParameter.RBS_END_OFFSET_PARAM, "End Offset", StorageType.Double, () => LineCurve.GetEndPoint(1).Z - LevelElevation, v => SetLine(LineCurve.GetEndPoint(0), Lift(LineCurve.GetEndPoint(1), (double)v)));
            AddParam(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS, "Comments", StorageType.String);
            AddParam(BuiltInParameter.ALL_MODEL_MARK, "Mark", StorageType.String);
            AddParam(BuiltInParameter.ELEM_TYPE_PARAM, "Type", StorageType.ElementId, () => typeId, v => ChangeTypeId((ElementId)v));
            AddParam(BuiltInParameter.ELEM_FAMILY_AND_TYPE_PARAM, "Family and Type", StorageType.ElementId, () => typeId, v => ChangeTypeId((ElementId)v));
            AddParam(BuiltInParameter.RBS_SYSTEM_NAME_PARAM, "System Name", StorageType.String, () => MEPSystem?.Name ?? "");
        }
        XYZ Lift(XYZ p, double offset) => new XYZ(p.X, p.Y, LevelElevation + offset);
        public ConnectorManager ConnectorManager { get; }
        internal Curve LineCurve => ((LocationCurve)location).curve;
        internal void SetLine(XYZ a, XYZ b) => ((LocationCurve)location).Curve = Line.CreateBound(a, b);
        internal virtual ConnectorProfileType ProfileShape => ConnectorProfileType.Round;
        internal double DiameterValue => ProfileShape == ConnectorProfileType.Round ? diameter : 0;
        internal double WidthValue => ProfileShape == ConnectorProfileType.Round ? 0 : width;
        internal double HeightValue => ProfileShape == ConnectorProfileType.Round ? 0 : height;
        // the width direction of a vertical run (its connectors' BasisX): X at first, it turns with the run, as Revit's does
        internal XYZ Perpendicular { get; private set; } = XYZ.BasisX;
        internal override bool ApplyTransform(Transform t)
        {
            XYZ o = Perpendicular, x = LineCurve is Line l && Math.Abs(l.Direction.Z) <= 0.99 ? XYZ.BasisZ.CrossProduct(l.Direction).Normalize() : o;
            Perpendicular = t.OfVector(x).Normalize();
            Changed("geometry", () => Perpendicular = o);
            return base.ApplyTransform(t);
        }
        internal override double HalfSize => Math.Max(diameter, Math.Max(width, height)) / 2;
        // after a move: an end joined to a family instance's connector that lies on the curve's line is put at that
        // connector (the curve stretches or shortens to its fitting), as Revit keeps a joined curve on its fitting
        internal void OntoJoinedFittings()
        {
            if (!(LineCurve is Line l)) return;
            foreach (var c in ConnectorManager.list.Where(c => c.end >= 0))
                foreach (var r in c.refs.Where(r => r.owner is FamilyInstance).ToList())
                    if (!r.Origin.IsAlmostEqualTo(c.Origin) && (r.Origin - c.Origin).CrossProduct(l.Direction).GetLength() < 1e-6) c.Origin = r.Origin;
        }
        internal void SetDiameter(double d) { var o = diameter; diameter = d; Changed("geometry", () => diameter = o); }
        internal void SetWidth(double d) { var o = width; width = d; Changed("geometry", () => width = o); }
        internal void SetHeight(double d) { var o = height; height = d; Changed("geometry", () => height = o); }
        void SetLevel(ElementId id) { var o = levelId; levelId = id; Changed("param:" + (int)BuiltInParameter.RBS_START_LEVEL_PARAM, () => levelId = o); }
        public double Diameter => DiameterValue;
        public virtual double Width { get => WidthValue; set => SetWidth(value); }
        public virtual double Height { get => HeightValue; set => SetHeight(value); }
        public Level ReferenceLevel { get => Document.GetElement(levelId) as Level; set => SetLevel(value.Id); }
        public double LevelOffset
        {
            get => (LineCurve.GetEndPoint(0).Z + LineCurve.GetEndPoint(1).Z) / 2 - LevelElevation;
            set { double dz = value - LevelOffset; SetLine(LineCurve.GetEndPoint(0) + new XYZ(0, 0, dz), LineCurve.GetEndPoint(1) + new XYZ(0, 0, dz)); }
        }
        public MEPSystem MEPSystem => systemTypeId == ElementId.InvalidElementId ? null : MEPSystem.For(Document, systemTypeId, this);
        internal void SetSystemType(ElementId id) { var o = systemTypeId; systemTypeId = id; Changed("param:" + (int)BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM, () => systemTypeId = o); }
        internal override void BeforeDelete() => ConnectorManager.DisconnectAll();
        internal override bool DeletedWith(Element owner) => base.DeletedWith(owner) || owner is Level && levelId == owner.Id;
        internal static T Setup<T>(T c, ElementId typeId, ElementId levelId, XYZ a, XYZ b) where T : MEPCurve
        {
            c.typeId = typeId; c.levelId = levelId ?? ElementId.InvalidElementId;
            ((LocationCurve)c.location).curve = Line.CreateBound(a, b);
            c.Document.AddElement(c);
            if (c.Document.GetElement(typeId) is MEPCurveType t) c.name = t.Name;
            return c;
        }
    }

    public abstract class MEPCurveType : ElementType
    {
        protected MEPCurveType(Document doc, BuiltInCategory cat) : base(doc)
        {
            category = doc.Settings.Categories.get_Item(cat);
            RoutingPreferenceManager = new RoutingPreferenceManager(this);
            foreach (var p in new[] { BuiltInParameter.RBS_CURVETYPE_DEFAULT_ELBOW_PARAM, BuiltInParameter.RBS_CURVETYPE_DEFAULT_TEE_PARAM, BuiltInParameter.RBS_CURVETYPE_DEFAULT_CROSS_PARAM, BuiltInParameter.RBS_CURVETYPE_DEFAULT_TRANSITION_PARAM, BuiltInParameter.RBS_CURVETYPE_DEFAULT_TAKEOFF_PARAM })
                AddParam(p, p.ToString(), StorageType.ElementId);
        }
        public RoutingPreferenceManager RoutingPreferenceManager { get; }
        // the default fittings are the type's RBS_CURVETYPE_DEFAULT_* parameters
        FamilySymbol Fitting(BuiltInParameter p) => Document.GetElement(get_Parameter(p).AsElementId()) as FamilySymbol;
        void SetFitting(BuiltInParameter p, FamilySymbol s) => get_Parameter(p).Set(s?.Id ?? ElementId.InvalidElementId);
        public FamilySymbol Elbow { get => Fitting(BuiltInParameter.RBS_CURVETYPE_DEFAULT_ELBOW_PARAM); set => SetFitting(BuiltInParameter.RBS_CURVETYPE_DEFAULT_ELBOW_PARAM, value); }
        public FamilySymbol Tee { get => Fitting(BuiltInParameter.RBS_CURVETYPE_DEFAULT_TEE_PARAM); set => SetFitting(BuiltInParameter.RBS_CURVETYPE_DEFAULT_TEE_PARAM, value); }
        public FamilySymbol Cross { get => Fitting(BuiltInParameter.RBS_CURVETYPE_DEFAULT_CROSS_PARAM); set => SetFitting(BuiltInParameter.RBS_CURVETYPE_DEFAULT_CROSS_PARAM, value); }
        public FamilySymbol Transition { get => Fitting(BuiltInParameter.RBS_CURVETYPE_DEFAULT_TRANSITION_PARAM); set => SetFitting(BuiltInParameter.RBS_CURVETYPE_DEFAULT_TRANSITION_PARAM, value); }
        public ConnectorProfileType Shape { get; internal set; } = ConnectorProfileType.Round;
        internal override void CopyStateFrom(ElementType src)
        {
            base.CopyStateFrom(src);
            typeof(MEPCurveType).GetProperty(nameof(RoutingPreferenceManager)).GetSetMethod(true)?.Invoke(this, new object[] { new RoutingPreferenceManager(this) });
        }
    }

    public enum RoutingPreferenceRuleGroupType { Undefined = -1, Segments = 0, Elbows = 1, Junctions = 2, Crosses = 3, Transitions = 4, Unions = 5, MechanicalJoints = 6, TransitionsRectangularToRound = 7, TransitionsRectangularToOval = 8, TransitionsOvalToRound = 9, Caps = 10 }

    public class RoutingPreferenceRule
    {
        public RoutingPreferenceRule(ElementId meppartId, string description) { MEPPartId = meppartId; Description = description; }
        public ElementId MEPPartId { get; set; }
        public string Description { get; set; }
    }

    public class RoutingPreferenceManager
    {
        readonly MEPCurveType owner;
        readonly Dictionary<RoutingPreferenceRuleGroupType, List<RoutingPreferenceRule>> rules = new Dictionary<RoutingPreferenceRuleGroupType, List<RoutingPreferenceRule>>();
        internal RoutingPreferenceManager(MEPCurveType owner) { this.owner = owner; }
        internal List<RoutingPreferenceRule> Group(RoutingPreferenceRuleGroupType g) => rules.TryGetValue(g, out var l) ? l : rules[g] = new List<RoutingPreferenceRule>();
        public int GetNumberOfRules(RoutingPreferenceRuleGroupType g) => Group(g).Count;
        public RoutingPreferenceRule GetRule(RoutingPreferenceRuleGroupType g, int index) => Group(g)[index];
        public void AddRule(RoutingPreferenceRuleGroupType g, RoutingPreferenceRule rule) => AddRule(g, rule, Group(g).Count);
        public void AddRule(RoutingPreferenceRuleGroupType g, RoutingPreferenceRule rule, int index)
        {
            var l = Group(g); l.Insert(Math.Min(index, l.Count), rule);
            owner.Changed("routing", () => l.Remove(rule));
        }
        public void RemoveRule(RoutingPreferenceRuleGroupType g, int index)
        {
            var l = Group(g); var r = l[index]; l.RemoveAt(index);
            owner.Changed("routing", () => l.Insert(index, r));
        }
    }

    public class MEPSystemType : ElementType
    {
        internal MEPSystemType(Document doc, BuiltInCategory cat) : base(doc)
        {
            category = doc.Settings.Categories.get_Item(cat);
            AddParam(BuiltInParameter.RBS_SYSTEM_ABBREVIATION_PARAM, "Abbreviation", StorageType.String, () => Abbreviation, v => Abbreviation = (string)v);
            AddParam(BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM, "System Classification", StorageType.String, () => SystemClassification.ToString());
        }
        internal string abbreviation = "";
        internal string Abbreviation { get => abbreviation; set { var o = abbreviation; abbreviation = value; Changed("param", () => abbreviation = o); } }
        internal MEPSystemClassification SystemClassification { get; set; } = MEPSystemClassification.UndefinedSystemClassification;
        public Color LineColor { get; set; } = new Color(0, 0, 0);
        public ElementId MaterialId { get; set; } = ElementId.InvalidElementId;
    }

    public class MEPSystem : Element
    {
        internal MEPSystem(Document doc) : base(doc) { }
        internal ElementId systemTypeId;
        internal static MEPSystem For(Document doc, ElementId typeId, MEPCurve member)
        {
            var sys = doc.elements.Values.OfType<MEPSystem>().FirstOrDefault(s => s.systemTypeId == typeId);
            if (sys != null) return sys;
            var st = doc.GetElement(typeId) as MEPSystemType;
            if (st == null) return null;
            sys = st is PipingSystemType ? new PipingSystem(doc) : st is MechanicalSystemType ? (MEPSystem)new MechanicalSystem(doc) : new MEPSystem(doc);
            sys.systemTypeId = typeId; sys.typeId = typeId; sys.name = st.Name + " 1";
            sys.category = doc.Settings.Categories.get_Item(st is PipingSystemType ? BuiltInCategory.OST_PipingSystem : BuiltInCategory.OST_DuctSystem);
            bool was = doc.loading; doc.loading = true;
            doc.AddElement(sys);
            doc.loading = was;
            return sys;
        }
        /// <summary>
        /// a fixed true in this stub, whatever the system holds or lacks; Revit's MEPSystem.IsValid
        /// reports whether the system is actually valid.
        /// </summary>
        public bool IsValid => true;
        // the system type's classification, as the number PipeSystemType/DuctSystemType share with it
        internal int Classification => (int)((Document.GetElement(systemTypeId) as MEPSystemType)?.SystemClassification ?? 0);
        /// <summary>
        /// only the pipes, ducts and other MEP curves whose system type is this system's are listed
        /// here, found by type and not by connection; Revit's Elements also gives the fittings,
        /// accessories and equipment of the system's network.
        /// </summary>
        public ElementSet Elements
        {
            get
            {
                var s = new ElementSet();
                foreach (var c in Document.elements.Values.OfType<MEPCurve>().Where(c => c.systemTypeId == systemTypeId)) s.Insert(c);
                return s;
            }
        }
    }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public class Pipe : MEPCurve
    {
        internal Pipe(Document doc) : base(doc, BuiltInCategory.OST_PipeCurves, Domain.DomainPiping)
        {
            diameter = 100 / 304.8;
            AddParam(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM, "Diameter", StorageType.Double, () => diameter, v => SetDiameter((double)v), kind: "geometry");
            AddParam(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM, "Diameter", StorageType.Double, () => diameter, v => SetDiameter((double)v));
            AddParam(BuiltInParameter.RBS_PIPE_OUTER_DIAMETER, "Outside Diameter", StorageType.Double, () => OuterDiameter);
            AddParam(BuiltInParameter.RBS_PIPE_INNER_DIAM_PARAM, "Inside Diameter", StorageType.Double, () => diameter);
            AddParam(BuiltInParameter.RBS_PIPE_SLOPE, "Slope", StorageType.Double, () => Slope);
            AddParam(BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM, "System Type", StorageType.ElementId, () => systemTypeId, v => SetSystemType((ElementId)v));
            AddParam(BuiltInParameter.RBS_PIPE_SYSTEM_TYPE_PARAM, "System Type", StorageType.ElementId, () => systemTypeId, v => SetSystemType((ElementId)v));
            AddParam(BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM, "System Classification", StorageType.String, () => (Document.GetElement(systemTypeId) as MEPSystemType)?.SystemClassification.ToString() ?? "");
            AddParam(BuiltInParameter.RBS_PIPE_SEGMENT_DEVICE_PARAM, "Pipe Segment", StorageType.ElementId);
            AddParam(BuiltInParameter.RBS_PIPE_INSULATION_THICKNESS, "Insulation Thickness", StorageType.Double);
            AddParam(BuiltInParameter.RBS_REFERENCE_INSULATION_THICKNESS, "Insulation Thickness", StorageType.Double);
        }
        // the outside diameter the model gives for the pipe's size (model file: pipe outer=); at any other size, or none
        // given, the nominal size
        internal (double nominal, double outer)? outerGiven;
        internal double OuterDiameter => outerGiven is (double n, double o) && Math.Abs(n - diameter) < 1e-9 ? o : diameter;
        double Slope { get { var l = LineCurve; double h = Math.Sqrt(Math.Pow(l.GetEndPoint(1).X - l.GetEndPoint(0).X, 2) + Math.Pow(l.GetEndPoint(1).Y - l.GetEndPoint(0).Y, 2)); return h < 1e-9 ? 0 : Math.Abs(l.GetEndPoint(1).Z - l.GetEndPoint(0).Z) / h; } }
        public PipeType PipeType { get => Document.GetElement(typeId) as PipeType; set => ChangeTypeId(value.Id); }
        public PipeSegment PipeSegment => Document.GetElement(get_Parameter(BuiltInParameter.RBS_PIPE_SEGMENT_DEVICE_PARAM).AsElementId()) as PipeSegment;
        public static Pipe Create(Document doc, ElementId systemTypeId, ElementId pipeTypeId, ElementId levelId, XYZ startPoint, XYZ endPoint)
        {
            var p = Setup(new Pipe(doc), pipeTypeId, levelId, startPoint, endPoint);
            p.systemTypeId = systemTypeId;
            return p;
        }
        public static Pipe Create(Document doc, ElementId pipeTypeId, ElementId levelId, Connector startConnector, XYZ endPoint)
        {
            var p = Create(doc, (startConnector.Owner as MEPCurve)?.systemTypeId ?? ElementId.InvalidElementId, pipeTypeId, levelId, startConnector.Origin, endPoint);
            p.diameter = startConnector.Radius * 2 > 0 ? startConnector.Radius * 2 : p.diameter;
            p.ConnectorManager.Lookup(0).ConnectTo(startConnector);
            return p;
        }
        public static Pipe Create(Document doc, ElementId pipeTypeId, ElementId levelId, Connector startConnector, Connector endConnector)
        {
            var p = Create(doc, pipeTypeId, levelId, startConnector, endConnector.Origin);
            p.ConnectorManager.Lookup(1).ConnectTo(endConnector);
            return p;
        }
    }

    public class PipeType : MEPCurveType
    {
        internal PipeType(Document doc) : base(doc, BuiltInCategory.OST_PipeCurves) { familyName = "Pipe Types"; }
    }

    public class FlexPipe : MEPCurve
    {
        internal FlexPipe(Document doc) : base(doc, BuiltInCategory.OST_FlexPipeCurves, Domain.DomainPiping) { }
        public IList<XYZ> Points { get; internal set; } = new List<XYZ>();
    }

    public class FlexPipeType : MEPCurveType { internal FlexPipeType(Document doc) : base(doc, BuiltInCategory.OST_FlexPipeCurves) { } }

    public class PipingSystemType : MEPSystemType
    {
        internal PipingSystemType(Document doc) : base(doc, BuiltInCategory.OST_PipingSystem) { familyName = "Piping System"; }
        public static PipingSystemType Create(Document doc, MEPSystemClassification classification, string name) =>
            doc.AddElement(new PipingSystemType(doc) { name = name, SystemClassification = classification });
    }

    public class PipingSystem : MEPSystem
    {
        internal PipingSystem(Document doc) : base(doc) { }
        public PipeSystemType SystemType => (PipeSystemType)Classification;
    }

    public class PipeSegment : Segment
    {
        internal PipeSegment(Document doc) : base(doc) { }
    }
}

namespace Autodesk.Revit.DB
{
    public class Segment : Element
    {
        internal readonly List<MEPSize> sizes = new List<MEPSize>();
        internal Segment(Document doc) : base(doc) { }
        public ICollection<MEPSize> GetSizes() => sizes;
        public void AddSize(MEPSize s) { sizes.Add(s); Changed("sizes", () => sizes.Remove(s)); }
        public void RemoveSize(double nominal) { var s = sizes.FirstOrDefault(x => Math.Abs(x.NominalDiameter - nominal) < 1e-9); if (s != null) { sizes.Remove(s); Changed("sizes", () => sizes.Add(s)); } }
        public ElementId MaterialId { get; internal set; } = ElementId.InvalidElementId;
    }

    public class MEPSize
    {
        public MEPSize(double nominalDiameter, double innerDiameter, double outerDiameter, bool usedInSizeLists, bool usedInSizing)
        {
            NominalDiameter = nominalDiameter; InnerDiameter = innerDiameter; OuterDiameter = outerDiameter; UsedInSizeLists = usedInSizeLists; UsedInSizing = usedInSizing;
        }
        public double NominalDiameter { get; }
        /// <summary>
        /// read-only and internal in this stub, so code outside it can read only NominalDiameter;
        /// in Revit, InnerDiameter, OuterDiameter, UsedInSizeLists and UsedInSizing are public
        /// properties of MEPSize.
        /// </summary>
        internal double InnerDiameter { get; }
        internal double OuterDiameter { get; }
        internal bool UsedInSizeLists { get; }
        internal bool UsedInSizing { get; }
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public class Duct : MEPCurve
    {
        internal ConnectorProfileType shape = ConnectorProfileType.Rectangular;
        internal Duct(Document doc) : base(doc, BuiltInCategory.OST_DuctCurves, Domain.DomainHvac)
        {
            width = 400 / 304.8; height = 200 / 304.8; diameter = 200 / 304.8;
            SizeParams();
            AddParam(BuiltInParameter.RBS_EQ_DIAMETER_CALC, "Equivalent Diameter", StorageType.Double, () => EquivalentDiameter);
            // every duct's (read by cmdMark's section labels on either shape): its equivalent diameter
            AddParam(BuiltInParameter.RBS_DUCT_DIAMETER_PARAM, "Equivalent Diameter", StorageType.Double, () => EquivalentDiameter);
            // a stored value in this stub, 0 until it is set, and it does not follow the duct's
            // ends (unlike the pipe's Slope above); Revit works out a duct's slope from its
            // geometry.
            AddParam(BuiltInParameter.RBS_DUCT_SLOPE, "Slope", StorageType.Double);
            AddParam(BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM, "System Type", StorageType.ElementId, () => systemTypeId, v => SetSystemType((ElementId)v));
            AddParam(BuiltInParameter.RBS_SYSTEM_TYPE_PARAM, "System Type", StorageType.ElementId, () => systemTypeId, v => SetSystemType((ElementId)v));
            AddParam(BuiltInParameter.RBS_DUCT_SYSTEM_ABBREVIATION, "System Abbreviation", StorageType.String, () => (Document.GetElement(systemTypeId) as MEPSystemType)?.Abbreviation ?? "");
            AddParam(BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM, "System Classification", StorageType.String, () => (Document.GetElement(systemTypeId) as MEPSystemType)?.SystemClassification.ToString() ?? "");
            AddParam(BuiltInParameter.RBS_REFERENCE_INSULATION_THICKNESS, "Insulation Thickness", StorageType.Double);
        }
        internal override ConnectorProfileType ProfileShape => shape;
        double EquivalentDiameter => shape == ConnectorProfileType.Round ? diameter : 1.3 * Math.Pow(width * height, 0.625) / Math.Pow(width + height, 0.25);
        internal override void TypeChanged() { if (Document.GetElement(typeId) is DuctType t) shape = t.Shape; SizeParams(); }
        internal override void AfterClone(Element source) => SizeParams();
        // a duct answers only its own shape's size parameters, as Revit's: width and height when rectangular, diameter when round
        internal void SizeParams()
        {
            parms.RemoveAll(p => p.bip == BuiltInParameter.RBS_CURVE_WIDTH_PARAM || p.bip == BuiltInParameter.RBS_CURVE_HEIGHT_PARAM || p.bip == BuiltInParameter.RBS_CURVE_DIAMETER_PARAM);
            if (shape == ConnectorProfileType.Round)
                AddParam(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM, "Diameter", StorageType.Double, () => diameter, v => SetDiameter((double)v));
            else
            {
                AddParam(BuiltInParameter.RBS_CURVE_WIDTH_PARAM, "Width", StorageType.Double, () => width, v => SetWidth((double)v));
                AddParam(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM, "Height", StorageType.Double, () => height, v => SetHeight((double)v));
            }
        }
        public DuctType DuctType { get => Document.GetElement(typeId) as DuctType; set => ChangeTypeId(value.Id); }
        public static Duct Create(Document doc, ElementId systemTypeId, ElementId ductTypeId, ElementId levelId, XYZ startPoint, XYZ endPoint)
        {
            var d = Setup(new Duct(doc), ductTypeId, levelId, startPoint, endPoint);
            d.systemTypeId = systemTypeId;
            d.TypeChanged();
            return d;
        }
        public static Duct Create(Document doc, ElementId ductTypeId, ElementId levelId, Connector startConnector, XYZ endPoint)
        {
            var d = Create(doc, (startConnector.Owner as MEPCurve)?.systemTypeId ?? ElementId.InvalidElementId, ductTypeId, levelId, startConnector.Origin, endPoint);
            if (startConnector.Shape == ConnectorProfileType.Round) d.diameter = startConnector.Radius * 2; else { d.width = startConnector.Width; d.height = startConnector.Height; }
            d.ConnectorManager.Lookup(0).ConnectTo(startConnector);
            return d;
        }
        public static Duct Create(Document doc, ElementId ductTypeId, ElementId levelId, Connector startConnector, Connector endConnector)
        {
            var d = Create(doc, ductTypeId, levelId, startConnector, endConnector.Origin);
            d.ConnectorManager.Lookup(1).ConnectTo(endConnector);
            return d;
        }
    }

    public class DuctType : MEPCurveType
    {
        internal DuctType(Document doc) : base(doc, BuiltInCategory.OST_DuctCurves) { familyName = "Rectangular Duct"; Shape = ConnectorProfileType.Rectangular; }
    }

    public class FlexDuct : MEPCurve
    {
        internal FlexDuct(Document doc) : base(doc, BuiltInCategory.OST_FlexDuctCurves, Domain.DomainHvac) { diameter = 200 / 304.8; }
        public IList<XYZ> Points { get; internal set; } = new List<XYZ>();
        public FlexDuctType FlexDuctType => Document.GetElement(typeId) as FlexDuctType;
        public static FlexDuct Create(Document doc, ElementId systemTypeId, ElementId ductTypeId, ElementId levelId, IList<XYZ> points)
        {
            // the location becomes a straight line from the first point to the last, and the
            // points between are only kept in Points; Revit's flex duct runs along a spline
            // through the points. An empty list throws at First().
            var d = Setup(new FlexDuct(doc), ductTypeId, levelId, points.First(), points.Last());
            d.systemTypeId = systemTypeId; d.Points = points.ToList();
            return d;
        }
    }

    public class FlexDuctType : MEPCurveType { internal FlexDuctType(Document doc) : base(doc, BuiltInCategory.OST_FlexDuctCurves) { } }

    public class MechanicalSystemType : MEPSystemType
    {
        internal MechanicalSystemType(Document doc) : base(doc, BuiltInCategory.OST_DuctSystem) { familyName = "Duct System"; }
        public static MechanicalSystemType Create(Document doc, MEPSystemClassification classification, string name) =>
            doc.AddElement(new MechanicalSystemType(doc) { name = name, SystemClassification = classification });
    }

    public class MechanicalSystem : MEPSystem
    {
        internal MechanicalSystem(Document doc) : base(doc) { }
        public DuctSystemType SystemType => (DuctSystemType)Classification;
    }
}

namespace Autodesk.Revit.DB.Electrical
{
    public abstract class CableTrayConduitBase : MEPCurve
    {
        protected CableTrayConduitBase(Document doc, BuiltInCategory cat) : base(doc, cat, Domain.DomainCableTrayConduit) { }
    }

    public class CableTray : CableTrayConduitBase
    {
        internal CableTray(Document doc) : base(doc, BuiltInCategory.OST_CableTray)
        {
            width = 200 / 304.8; height = 100 / 304.8;
            AddParam(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM, "Width", StorageType.Double, () => width, v => SetWidth((double)v));
            AddParam(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM, "Height", StorageType.Double, () => height, v => SetHeight((double)v));
            AddParam(BuiltInParameter.RBS_CTC_SERVICE_TYPE, "Service Type", StorageType.String);
            AddParam(BuiltInParameter.ELECTRICAL_CABLETRAY_BEND_RADIUS, "Bend Radius", StorageType.Double);
        }
        internal override ConnectorProfileType ProfileShape => ConnectorProfileType.Rectangular;
        public static CableTray Create(Document doc, ElementId cableTrayType, XYZ startPoint, XYZ endPoint, ElementId levelId) =>
            Setup(new CableTray(doc), cableTrayType, levelId, startPoint, endPoint);
    }

    public class CableTrayType : MEPCurveType
    {
        internal CableTrayType(Document doc) : base(doc, BuiltInCategory.OST_CableTray) { familyName = "Cable Tray with Fittings"; Shape = ConnectorProfileType.Rectangular; }
    }

    public class Conduit : CableTrayConduitBase
    {
        internal Conduit(Document doc) : base(doc, BuiltInCategory.OST_Conduit)
        {
            diameter = 25 / 304.8;
            AddParam(BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM, "Diameter", StorageType.Double, () => diameter, v => SetDiameter((double)v));
            AddParam(BuiltInParameter.RBS_CONDUIT_OFFSET_PARAM, "Offset", StorageType.Double, () => LevelOffset, v => LevelOffset = (double)v);
        }
        public static Conduit Create(Document doc, ElementId conduitType, XYZ startPoint, XYZ endPoint, ElementId levelId) =>
            Setup(new Conduit(doc), conduitType, levelId, startPoint, endPoint);
    }

    public class ConduitType : MEPCurveType
    {
        internal ConduitType(Document doc) : base(doc, BuiltInCategory.OST_Conduit) { familyName = "Conduit with Fittings"; }
    }

    public class Wire : MEPCurve
    {
        internal Wire(Document doc) : base(doc, BuiltInCategory.OST_Wire, Domain.DomainElectrical) { }
    }
}
