// Stands in for the element model of Revit's RevitAPI (Autodesk.Revit.DB): ElementId, Element, ElementType,
// parameters, categories, locations, references. Elements live in the stand-in Document's memory; every
// change made through a setter is recorded so a transaction can roll it back and updaters see it.
// Simplified: a parameter is a named value (some built-in ones read and write the element's own state);
// units are Revit's internal ones (feet, radians); worksets and phases are not modelled.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// ElementId is compared, hashed and printed only by its IntegerValue. The long constructor
    /// casts its argument down to int. Elements keep their type, name, location, parameters and
    /// storage entities in plain fields. Each public setter swaps in the new value and passes an
    /// undo action to Changed. A parameter bound to element state through a getter and setter
    /// notifies the document through MarkChanged instead.
    /// </summary>
    public class ElementId : IComparable<ElementId>, IEquatable<ElementId>
    {
        public ElementId(int id) { IntegerValue = id; }
        public ElementId(long id) { IntegerValue = (int)id; }
        public ElementId(BuiltInCategory id) { IntegerValue = (int)id; }
        public ElementId(BuiltInParameter id) { IntegerValue = (int)id; }
        public int IntegerValue { get; }
        public static ElementId InvalidElementId => new ElementId(-1);
        public int Compare(ElementId other) => IntegerValue.CompareTo(other.IntegerValue);
        public int CompareTo(ElementId other) => IntegerValue.CompareTo(other.IntegerValue);
        public bool Equals(ElementId other) => !(other is null) && other.IntegerValue == IntegerValue;
        public override bool Equals(object obj) => Equals(obj as ElementId);
        public override int GetHashCode() => IntegerValue;
        public override string ToString() => IntegerValue.ToString();
        public static bool operator ==(ElementId a, ElementId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(ElementId a, ElementId b) => !(a == b);
        public static bool operator <(ElementId a, ElementId b) => a.IntegerValue < b.IntegerValue;
        public static bool operator >(ElementId a, ElementId b) => a.IntegerValue > b.IntegerValue;
    }

    public partial class Element : IDisposable
    {
        internal List<Parameter> parms = new List<Parameter>();
        internal Dictionary<Guid, Entity> entities = new Dictionary<Guid, Entity>();
        internal ElementId typeId = ElementId.InvalidElementId;
        internal Category category;
        internal string name = "";
        internal Location location;
        internal ElementId levelId = ElementId.InvalidElementId;
        internal bool pinned;

        protected Element(Document doc) { Document = doc; }
        public Document Document { get; }
        public ElementId Id { get; internal set; } = ElementId.InvalidElementId;
        public string UniqueId => $"{Document?.Guid:D}-{Id.IntegerValue:x8}";
        public bool IsValidObject => Document != null && Document.elements.ContainsKey(Id.IntegerValue) && Document.elements[Id.IntegerValue] == this;
        public virtual string Name
        {
            get => name;
            set { var old = name; name = value; Changed("name", () => name = old); }
        }
        public virtual Category Category => category;
        public virtual Location Location => location;
        public virtual ElementId LevelId => levelId;
        internal double LevelElevation => (Document.GetElement(levelId) as Level)?.Elevation ?? 0;
        public ElementId OwnerViewId { get; internal set; } = ElementId.InvalidElementId;
        public bool ViewSpecific => OwnerViewId != ElementId.InvalidElementId;
        internal ElementId GroupId { get; set; } = ElementId.InvalidElementId;
        public bool Pinned { get => pinned; set { var old = pinned; pinned = value; Changed("pinned", () => pinned = old); } }
        /// <summary>
        /// Dispose does nothing in this stub, while in Revit it releases the native object behind
        /// the managed wrapper.
        /// </summary>
        public void Dispose() { }

        // change recording: undo action goes to the document's open transaction
        internal void Changed(string kind, Action undo) => Document?.RecordChange(this, kind, undo);

        public ElementId GetTypeId() => typeId;
        public virtual void ChangeTypeId(ElementId id)
        {
            var old = typeId; typeId = id; Changed("type", () => typeId = old);
            TypeChanged();
        }
        internal virtual void TypeChanged() { }

        public ParameterSet Parameters { get { var s = new ParameterSet(); foreach (var p in parms) s.Insert(p); return s; } }
        public Parameter get_Parameter(BuiltInParameter bip) => parms.FirstOrDefault(p => p.bip == bip && bip != BuiltInParameter.INVALID);
        public Parameter get_Parameter(Guid guid) => parms.FirstOrDefault(p => p.IsShared && p.GUID == guid);
        public Parameter get_Parameter(Definition def) => parms.FirstOrDefault(p => p.Definition == def) ?? (def is InternalDefinition d && d.BuiltInParameter != BuiltInParameter.INVALID ? get_Parameter(d.BuiltInParameter) : LookupParameter(def?.Name));
        [Obsolete] public Parameter get_Parameter(string name) => LookupParameter(name);
        public Parameter LookupParameter(string name) => parms.FirstOrDefault(p => p.Definition.Name == name);
        public IList<Parameter> GetParameters(string name) => parms.Where(p => p.Definition.Name == name).ToList();

        internal Parameter AddParam(BuiltInParameter bip, string name, StorageType st, Func<object> get = null, Action<object> set = null, bool readOnly = false, string kind = null)
        {
            var p = new Parameter(this, new InternalDefinition(name, bip, st), st) { getter = get, setter = set, isReadOnly = readOnly || (get != null && set == null), kind = kind };
            parms.RemoveAll(x => x.bip == bip && bip != BuiltInParameter.INVALID);
            parms.Add(p);
            return p;
        }
        internal Parameter Param(string name, StorageType st, object value)
        {
            var p = LookupParameter(name) ?? AddParam(BuiltInParameter.INVALID, name, st);
            p.value = value;
            return p;
        }

        /// <summary>
        /// The view argument is ignored, so every view gets the same box: the spread of the
        /// location points, padded on all sides by HalfSize. In Revit the box returned depends on
        /// the view passed.
        /// </summary>
        public virtual BoundingBoxXYZ get_BoundingBox(View view)
        {
            var pts = GeometryPoints().ToList();
            if (pts.Count == 0) return null;
            var b = BoundingBoxXYZ.Of(pts);
            double r = HalfSize;
            return new BoundingBoxXYZ(b.Min - new XYZ(r, r, r), b.Max + new XYZ(r, r, r));
        }
        internal virtual double HalfSize => 0;
        internal virtual IEnumerable<XYZ> GeometryPoints()
        {
            if (Location is LocationPoint lp) yield return lp.Point;
            else if (Location is LocationCurve lc) foreach (var p in lc.Curve.Tessellate()) yield return p;
        }
        public virtual GeometryElement get_Geometry(Options options) => Solids.GeometryOf(this, options?.ComputeReferences == true);
        /// <summary>
        /// This stub always returns an empty list, whatever the argument, while Revit returns the
        /// ids of the materials the element uses.
        /// </summary>
        public ICollection<ElementId> GetMaterialIds(bool returnPaintMaterials) => new List<ElementId>();

        public Entity GetEntity(Schema schema) => entities.TryGetValue(schema.GUID, out var e) ? new Entity(e) : new Entity();
        public void SetEntity(Entity entity)
        {
            var g = entity.Schema.GUID;
            bool had = entities.TryGetValue(g, out var old);
            entities[g] = new Entity(entity);
            Changed("entity", () => { if (had) entities[g] = old; else entities.Remove(g); });
        }

        public static ChangeType GetChangeTypeAny() => new ChangeType("any");

        // host side: one-line description used in change reports
        public virtual string Describe() => $"{GetType().Name} {Id} '{Name}'" + (Category != null ? $" [{Category.Name}]" : "");
        public override string ToString() => Describe();
    }

    public class ChangeType
    {
        internal readonly string Kind;
        internal ChangeType(string kind) { Kind = kind; }
        internal bool Matches(ISet<string> kinds) => Kind == "any" ? kinds.Count > 0 : kinds.Contains(Kind);
    }

    public class ElementType : Element
    {
        internal string familyName = "";
        protected internal ElementType(Document doc) : base(doc) { }
        public virtual string FamilyName => familyName;
        // the stand-in has no previews: a blank image of the asked size
        public System.Drawing.Bitmap GetPreviewImage(System.Drawing.Size size) => new System.Drawing.Bitmap(Math.Max(1, size.Width), Math.Max(1, size.Height));
        public virtual ElementType Duplicate(string name)
        {
            if (Document.elements.Values.OfType<ElementType>().Any(t => t.GetType() == GetType() && t.Name == name && t.category == category))
                throw new Exceptions.ArgumentException("The name is already in use for this element type.");
            var copy = (ElementType)MemberwiseClone();
            copy.CopyStateFrom(this);
            copy.name = name;
            Document.AddElement(copy);
            return copy;
        }
        internal virtual void CopyStateFrom(ElementType src)
        {
            parms = src.parms.Select(p => p.CloneFor(this)).ToList();
            entities = new Dictionary<Guid, Entity>(src.entities);
        }
    }

    public class ParameterSet : IEnumerable
    {
        internal readonly List<Parameter> Items = new List<Parameter>();
        public int Size => Items.Count;
        public bool IsEmpty => Items.Count == 0;
        public bool Insert(Parameter p) { if (Items.Contains(p)) return false; Items.Add(p); return true; }
        public bool Contains(Parameter p) => Items.Contains(p);
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
        public ParameterSetIterator ForwardIterator() => new ParameterSetIterator(Items);
    }

    public class ParameterSetIterator : CurveArrayIterator
    {
        internal ParameterSetIterator(IList items) : base(items) { }
    }

    public class Parameter : APIObject
    {
        internal readonly Element element;
        internal object value;
        internal Func<object> getter;
        internal Action<object> setter;
        internal bool isReadOnly;
        internal string kind;
        internal Guid guid;
        internal bool shared;
        static int nextId = 900000;
        internal readonly int id;

        internal Parameter(Element e, Definition def, StorageType st)
        {
            element = e; Definition = def; StorageType = st;
            id = def is InternalDefinition d && d.BuiltInParameter != BuiltInParameter.INVALID ? (int)d.BuiltInParameter : def.id != 0 ? def.id : (def.id = ++nextId);
            value = st == StorageType.String ? null : st == StorageType.ElementId ? (object)ElementId.InvalidElementId : st == StorageType.Double ? (object)0.0 : st == StorageType.Integer ? (object)0 : null;
        }
        internal Parameter CloneFor(Element e) => new Parameter(e, Definition, StorageType) { value = getter != null ? getter() : value, isReadOnly = isReadOnly, guid = guid, shared = shared };
        internal BuiltInParameter bip => Definition is InternalDefinition d ? d.BuiltInParameter : BuiltInParameter.INVALID;
        public Definition Definition { get; }
        public StorageType StorageType { get; }
        public Element Element => element;
        public ElementId Id => new ElementId(id);
        public override bool IsReadOnly => isReadOnly;
        public bool UserModifiable => !isReadOnly;
        public bool IsShared => shared;
        public Guid GUID => shared ? guid : throw new Exceptions.InvalidOperationException("The parameter is not a shared parameter.");
        public bool HasValue => Raw != null && !(Raw is string s && s.Length == 0);
        /// <summary>
        /// This stub always reports length in millimetres, while Revit takes the display unit from
        /// the project's unit settings.
        /// </summary>
        public DisplayUnitType DisplayUnitType => Definition.UnitType == UnitType.UT_Length ? DisplayUnitType.DUT_MILLIMETERS : DisplayUnitType.DUT_UNDEFINED;
        object Raw => getter != null ? getter() : value;

        public double AsDouble() => Raw is double d ? d : Raw is int i ? i : 0;
        public int AsInteger() => Raw is int i ? i : Raw is bool b ? (b ? 1 : 0) : 0;
        public string AsString() => StorageType == StorageType.String ? Raw as string : null;
        public ElementId AsElementId() => Raw as ElementId ?? ElementId.InvalidElementId;
        public string AsValueString()
        {
            switch (StorageType)
            {
                case StorageType.Double:
                    return Definition.UnitType == UnitType.UT_Length ? Math.Round(UnitUtils.ConvertFromInternalUnits(AsDouble(), DisplayUnitType.DUT_MILLIMETERS)).ToString()
                        : Definition.UnitType == UnitType.UT_Angle ? Math.Round(AsDouble() * 180 / Math.PI, 2) + "°" : AsDouble().ToString();
                case StorageType.Integer: return AsInteger().ToString();
                case StorageType.ElementId: return element?.Document?.GetElement(AsElementId())?.Name ?? "";
                default: return AsString();
            }
        }

        bool Store(object v)
        {
            if (isReadOnly) throw new Exceptions.InvalidOperationException($"The parameter '{Definition.Name}' is read-only.");
            var old = Raw;
            if (setter != null) setter(v);
            else value = v;
            if (setter == null) element?.Changed(kind ?? "param:" + id, () => value = old);
            else element?.Document?.MarkChanged(element, "param:" + id);
            return true;
        }
        // a value of the wrong storage type is refused (false), as Revit does
        public bool Set(double v) => StorageType == StorageType.Double && Store(v);
        public bool Set(int v) => StorageType == StorageType.Integer ? Store(v) : StorageType == StorageType.Double && Store((double)v);
        public bool Set(string v) => StorageType == StorageType.String && Store(v);
        public bool Set(ElementId v) => StorageType == StorageType.ElementId && Store(v);
    }

    public abstract class Definition : APIObject
    {
        internal int id;
        protected Definition(string name) { Name = name; }
        public string Name { get; internal set; }
        public virtual ParameterType ParameterType { get; internal set; } = ParameterType.Text;
        internal BuiltInParameterGroup ParameterGroup { get; set; } = BuiltInParameterGroup.PG_DATA;
        public UnitType UnitType { get; internal set; } = UnitType.UT_Undefined;
    }

    public class InternalDefinition : Definition
    {
        internal InternalDefinition(string name, BuiltInParameter bip, StorageType st) : base(name)
        {
            BuiltInParameter = bip;
            ParameterType = st == StorageType.String ? ParameterType.Text : st == StorageType.Integer ? ParameterType.Integer : st == StorageType.Double ? ParameterType.Length : ParameterType.Invalid;
            if (st == StorageType.Double) UnitType = UnitType.UT_Length;
        }
        public BuiltInParameter BuiltInParameter { get; }
        /// <summary>
        /// This stub always returns true, while Revit reports whether the parameter is shown to
        /// users.
        /// </summary>
        public bool Visible => true;
    }

    public class ExternalDefinition : Definition
    {
        internal ExternalDefinition(string name, Guid guid, ParameterType type, DefinitionGroup group) : base(name) { GUID = guid; ParameterType = type; OwnerGroup = group; }
        public Guid GUID { get; }
        internal DefinitionGroup OwnerGroup { get; }
        public bool Visible => true;
        /// <summary>
        /// This stub always returns an empty string, while Revit returns the description stored
        /// with the shared parameter.
        /// </summary>
        public string Description => "";
    }

    public class Category : APIObject
    {
        internal Category(ElementId id, string name, CategoryType type) { Id = id; Name = name; CategoryType = type; }
        public ElementId Id { get; }
        public string Name { get; internal set; }
        internal CategoryType CategoryType { get; }
        public Category Parent { get; internal set; }
        internal CategoryNameMap SubCategories { get; } = new CategoryNameMap();
        public Color LineColor { get; set; } = new Color(0, 0, 0);
        public Material Material { get; set; }
        public override bool Equals(object obj) => obj is Category c && c.Id == Id;
        public override int GetHashCode() => Id.IntegerValue;
    }

    public enum CategoryType { Invalid = 0, Model = 1, Annotation = 2, Internal = 3, AnalyticalModel = 4 }
    public enum GraphicsStyleType { Projection = 1, Cut = 2 }

    public class CategoryNameMap : IEnumerable
    {
        internal readonly Dictionary<string, Category> map = new Dictionary<string, Category>();
        public int Size => map.Count;
        public bool IsEmpty => map.Count == 0;
        public bool Contains(string key) => map.ContainsKey(key);
        public Category get_Item(string key) => map.TryGetValue(key, out var c) ? c : null;
        [System.Runtime.CompilerServices.IndexerName("Indexed")] public Category this[string key] => get_Item(key);
        public IEnumerator GetEnumerator() => map.Values.GetEnumerator();
    }

    public class Categories : CategoryNameMap
    {
        readonly Dictionary<int, Category> byId = new Dictionary<int, Category>();
        internal Document doc;
        internal Category Of(int id)
        {
            if (byId.TryGetValue(id, out var c)) return c;
            if (id >= -1) return null;
            var bic = (BuiltInCategory)id;
            string n = Enum.IsDefined(typeof(BuiltInCategory), bic) ? CategoryName(bic) : "Category " + id;
            var type = n.EndsWith("Tags") || bic == BuiltInCategory.OST_TextNotes || bic == BuiltInCategory.OST_Dimensions || bic == BuiltInCategory.OST_Lines || bic == BuiltInCategory.OST_GenericAnnotation ? CategoryType.Annotation
                : bic == BuiltInCategory.OST_Views || bic == BuiltInCategory.OST_RvtLinks || bic == BuiltInCategory.OST_Materials ? CategoryType.Internal : CategoryType.Model;
            c = new Category(new ElementId(id), n, type);
            byId[id] = c;
            map[n] = c;
            return c;
        }
        internal static string CategoryName(BuiltInCategory bic)
        {
            switch (bic)
            {
                case BuiltInCategory.OST_PipeCurves: return "Pipes";
                case BuiltInCategory.OST_DuctCurves: return "Ducts";
                case BuiltInCategory.OST_FlexDuctCurves: return "Flex Ducts";
                case BuiltInCategory.OST_FlexPipeCurves: return "Flex Pipes";
                case BuiltInCategory.OST_PipeFitting: return "Pipe Fittings";
                case BuiltInCategory.OST_DuctFitting: return "Duct Fittings";
                case BuiltInCategory.OST_PipeAccessory: return "Pipe Accessories";
                case BuiltInCategory.OST_DuctAccessory: return "Duct Accessories";
                case BuiltInCategory.OST_CableTray: return "Cable Trays";
                case BuiltInCategory.OST_CableTrayFitting: return "Cable Tray Fittings";
                case BuiltInCategory.OST_ConduitFitting: return "Conduit Fittings";
                case BuiltInCategory.OST_Conduit: return "Conduits";
                case BuiltInCategory.OST_TextNotes: return "Text Notes";
                case BuiltInCategory.OST_GenericModel: return "Generic Models";
                case BuiltInCategory.OST_MechanicalEquipment: return "Mechanical Equipment";
                case BuiltInCategory.OST_PlumbingFixtures: return "Plumbing Fixtures";
                case BuiltInCategory.OST_DuctTerminal: return "Air Terminals";
                case BuiltInCategory.OST_StructuralFraming: return "Structural Framing";
                case BuiltInCategory.OST_StructuralColumns: return "Structural Columns";
                case BuiltInCategory.OST_RvtLinks: return "RVT Links";
            }
            var s = bic.ToString().Replace("OST_", "");
            return System.Text.RegularExpressions.Regex.Replace(s, "(?<=[a-z])(?=[A-Z])", " ");
        }
        public Category get_Item(BuiltInCategory bic) => Of((int)bic);
        public new Category get_Item(string name) => base.get_Item(name) ?? Enum.GetValues(typeof(BuiltInCategory)).Cast<BuiltInCategory>().Select(get_Item).FirstOrDefault(c => c != null && c.Name == name);
        [System.Runtime.CompilerServices.IndexerName("Indexed")] public Category this[BuiltInCategory bic] => get_Item(bic);
        public Category NewSubcategory(Category parent, string name)
        {
            var c = new Category(new ElementId(-3000000 - byId.Count), name, parent.CategoryType) { Parent = parent };
            parent.SubCategories.map[name] = c;
            byId[c.Id.IntegerValue] = c;
            // it comes with its graphics style (under Lines: a new line style)
            doc.AddElement(new GraphicsStyle(doc) { name = name, GraphicsStyleCategory = c });
            return c;
        }
    }

    public class Settings : APIObject
    {
        internal Settings() { }
        public Categories Categories { get; } = new Categories();
    }

    public abstract class Location : APIObject
    {
        internal Element owner;
        public virtual bool Move(XYZ translation) => owner.ApplyTransform(Transform.CreateTranslation(translation));
        public virtual bool Rotate(Line axis, double angle) => owner.ApplyTransform(Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin));
    }

    public class LocationPoint : Location
    {
        internal XYZ point = XYZ.Zero;
        internal double rotation;
        public XYZ Point
        {
            get => point;
            set { var o = point; point = value; owner?.Changed("geometry", () => point = o); }
        }
        public double Rotation => rotation;
    }

    public class LocationCurve : Location
    {
        internal Curve curve;
        public Curve Curve
        {
            get => curve;
            set { var o = curve; curve = value; owner?.Changed("geometry", () => curve = o); owner?.CurveChanged(); }
        }
        /// <summary>
        /// This stub always returns an empty array and ignores the end index, while Revit returns
        /// the elements joined at the given end of the curve.
        /// </summary>
        public ElementArray get_ElementsAtJoin(int end) => new ElementArray();
    }

    public partial class Element
    {
        // moves/rotates/mirrors the element's location (and whatever hangs on it) by a transform
        internal virtual bool ApplyTransform(Transform t)
        {
            if (location is LocationPoint lp)
            {
                XYZ p = lp.point; double r = lp.rotation;
                lp.point = t.OfPoint(p);
                XYZ dir = t.OfVector(new XYZ(Math.Cos(r), Math.Sin(r), 0));
                lp.rotation = Math.Atan2(dir.Y, dir.X);
                Changed("geometry", () => { lp.point = p; lp.rotation = r; });
                return true;
            }
            if (location is LocationCurve lc)
            {
                lc.Curve = lc.curve.CreateTransformed(t);
                return true;
            }
            return false;
        }
        internal virtual void CurveChanged() { }
    }

    public class ElementArray : IEnumerable
    {
        internal readonly List<Element> Items = new List<Element>();
        public int Size => Items.Count;
        public bool IsEmpty => Items.Count == 0;
        public void Append(Element e) => Items.Add(e);
        public Element get_Item(int i) => Items[i];
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public class ElementSet : APIObject, IEnumerable
    {
        internal readonly List<Element> Items = new List<Element>();
        public int Size => Items.Count;
        public bool IsEmpty => Items.Count == 0;
        public bool Insert(Element e) { if (Items.Any(x => x.Id == e.Id)) return false; Items.Add(e); return true; }
        public bool Erase(Element e) => Items.RemoveAll(x => x.Id == e.Id) > 0;
        public bool Contains(Element e) => Items.Any(x => x.Id == e.Id);
        public void Clear() => Items.Clear();
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
        public ElementSetIterator ForwardIterator() => new ElementSetIterator(Items);
    }

    public class ElementSetIterator : CurveArrayIterator
    {
        internal ElementSetIterator(IList items) : base(items) { }
    }

    public enum ElementReferenceType { REFERENCE_TYPE_NONE = 0, REFERENCE_TYPE_LINEAR = 1, REFERENCE_TYPE_SURFACE = 2, REFERENCE_TYPE_FOREIGN = 3, REFERENCE_TYPE_INSTANCE = 4, REFERENCE_TYPE_CUT_EDGE = 5, REFERENCE_TYPE_MESH = 6 }

    public class Reference : APIObject
    {
        internal Reference(XYZ point) { GlobalPoint = point; ElementId = ElementId.InvalidElementId; }
        public Reference(Element e) { ElementId = e.Id; Element = e; }
        internal Element Element;
        internal GeometryObject GeometryObject;
        public ElementId ElementId { get; internal set; }
        public ElementId LinkedElementId { get; internal set; } = ElementId.InvalidElementId;
        public XYZ GlobalPoint { get; set; }
        internal UV UVPoint { get; set; }
        internal ElementReferenceType ElementReferenceType { get; set; } = ElementReferenceType.REFERENCE_TYPE_NONE;
    }

    public class Color : APIObject
    {
        public Color(byte red, byte green, byte blue) { Red = red; Green = green; Blue = blue; }
        public byte Red { get; set; }
        public byte Green { get; set; }
        public byte Blue { get; set; }
        /// <summary>
        /// This stub always returns true, even for InvalidColorValue, while Revit's invalid color
        /// reports false here.
        /// </summary>
        public bool IsValid => true;
        internal static Color InvalidColorValue => new Color(0, 0, 0);
    }

    public static class UnitUtils
    {
        static double Factor(DisplayUnitType u)
        {
            switch (u)
            {
                case DisplayUnitType.DUT_MILLIMETERS: return 304.8;
                case DisplayUnitType.DUT_CENTIMETERS: return 30.48;
                case DisplayUnitType.DUT_METERS: return 0.3048;
                case DisplayUnitType.DUT_DECIMAL_DEGREES: return 180 / Math.PI;
                default: return 1;
            }
        }
        internal static double ConvertFromInternalUnits(double value, DisplayUnitType unit) => value * Factor(unit);
        public static double ConvertToInternalUnits(double value, DisplayUnitType unit) => value / Factor(unit);
        public static double Convert(double value, DisplayUnitType from, DisplayUnitType to) => value / Factor(from) * Factor(to);
    }
}
