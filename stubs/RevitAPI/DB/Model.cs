// Stands in for Revit's building and annotation elements (Autodesk.Revit.DB): levels, views, walls, floors,
// grids, text notes, detail/model curves, sketch planes, tags, dimensions, groups, filled regions, links,
// plus ElementTransformUtils. Simplified: annotation sizes are estimated from text length, views have no
// crop regions or graphics, a link's document is the model file its link type loaded.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Level : Element
    {
        internal double elevation;
        internal Level(Document doc) : base(doc)
        {
            category = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Levels);
            AddParam(BuiltInParameter.LEVEL_ELEV, "Elevation", StorageType.Double, () => Elevation, v => Elevation = (double)v);
        }
        public double Elevation { get => elevation; set { var o = elevation; elevation = value; Changed("geometry", () => elevation = o); } }
        public double ProjectElevation => elevation;
        public LevelType LevelType => Document.GetElement(typeId) as LevelType;
        public static Level Create(Document doc, double elevation)
        {
            var l = doc.AddElement(new Level(doc) { elevation = elevation });
            l.name = "Level " + doc.elements.Values.OfType<Level>().Count();
            l.typeId = doc.elements.Values.OfType<LevelType>().FirstOrDefault()?.Id ?? ElementId.InvalidElementId;
            return l;
        }
        internal override IEnumerable<XYZ> GeometryPoints() { yield break; }
    }

    public class LevelType : ElementType { internal LevelType(Document doc) : base(doc) { } }

    public class View : Element
    {
        internal readonly HashSet<int> hidden = new HashSet<int>();
        internal int scale = 100;
        internal ViewType viewType = ViewType.FloorPlan;
        internal View(Document doc) : base(doc)
        {
            category = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Views);
            AddParam(BuiltInParameter.VIEW_NAME, "View Name", StorageType.String, () => Name, v => Name = (string)v);
            AddParam(BuiltInParameter.VIEW_SCALE_PULLDOWN_METRIC, "View Scale", StorageType.Integer, () => Scale, v => Scale = (int)v);
        }
        public ViewType ViewType => viewType;
        public int Scale { get => scale; set { var o = scale; scale = value; Changed("param", () => scale = o); } }
        public bool IsTemplate { get; internal set; }
        public Level GenLevel => Document.GetElement(levelId) as Level;
        public XYZ ViewDirection { get; internal set; } = XYZ.BasisZ;
        public XYZ UpDirection { get; internal set; } = XYZ.BasisY;
        public XYZ RightDirection { get; internal set; } = XYZ.BasisX;
        public XYZ Origin { get; internal set; } = XYZ.Zero;
        public SketchPlane SketchPlane { get; set; }
        // the view's extent on paper (feet), from the crop box at the view's scale
        public BoundingBoxUV Outline => new BoundingBoxUV(CropBox.Min.X / scale, CropBox.Min.Y / scale, CropBox.Max.X / scale, CropBox.Max.Y / scale);
        public ViewDetailLevel DetailLevel { get; set; } = ViewDetailLevel.Medium;
        public BoundingBoxXYZ CropBox { get; set; } = new BoundingBoxXYZ(new XYZ(-500, -500, -500), new XYZ(500, 500, 500));
        public void HideElements(ICollection<ElementId> ids) => SetHidden(ids, true);
        public void UnhideElements(ICollection<ElementId> ids) => SetHidden(ids, false);
        void SetHidden(ICollection<ElementId> ids, bool hide)
        {
            foreach (var id in ids)
            {
                int k = id.IntegerValue;
                bool was = hidden.Contains(k);
                if (was == hide) continue;
                if (hide) hidden.Add(k); else hidden.Remove(k);
                Changed("visibility", () => { if (was) hidden.Add(k); else hidden.Remove(k); });
            }
        }
        readonly Dictionary<int, OverrideGraphicSettings> overrides = new Dictionary<int, OverrideGraphicSettings>();
        public OverrideGraphicSettings GetElementOverrides(ElementId id) => overrides.TryGetValue(id.IntegerValue, out var o) ? o : new OverrideGraphicSettings();
        public void SetElementOverrides(ElementId id, OverrideGraphicSettings o)
        {
            int k = id.IntegerValue; bool had = overrides.TryGetValue(k, out var old);
            overrides[k] = o;
            Changed("graphics", () => { if (had) overrides[k] = old; else overrides.Remove(k); });
        }
        internal override bool DeletedWith(Element owner) => base.DeletedWith(owner) || owner is Level && levelId == owner.Id;
    }

    public class ViewPlan : View
    {
        internal ViewPlan(Document doc) : base(doc) { }
        internal double TopOfRange => (Document.elements.Values.OfType<Level>().Where(l => l.Elevation > (GenLevel?.Elevation ?? 0) + 1e-6).Select(l => l.Elevation).DefaultIfEmpty((GenLevel?.Elevation ?? 0) + 13.1).Min());
        public static ViewPlan Create(Document doc, ElementId viewFamilyTypeId, ElementId levelId)
        {
            var lvl = doc.GetElement(levelId) as Level;
            var vft = doc.GetElement(viewFamilyTypeId) as ViewFamilyType;
            var v = doc.AddElement(new ViewPlan(doc) { levelId = levelId, typeId = viewFamilyTypeId, name = lvl?.Name ?? "Plan" });
            v.viewType = vft?.ViewFamily == ViewFamily.CeilingPlan ? ViewType.CeilingPlan : ViewType.FloorPlan;
            v.Origin = new XYZ(0, 0, lvl?.Elevation ?? 0);
            return v;
        }
        PlanViewRange viewRange;
        public PlanViewRange GetViewRange() => viewRange?.Copy() ?? new PlanViewRange(levelId);
        public void SetViewRange(PlanViewRange range) { var o = viewRange; viewRange = range.Copy(); Changed("param", () => viewRange = o); }
    }

    // Revit's default view range: every plane on the plan's own level; top 2300 mm, cut 1200 mm, bottom and depth 0.
    // SetLevelId moves one plane to another level (or Unlimited, an id no element has); offsets stay the defaults.
    public class PlanViewRange
    {
        readonly ElementId level;
        readonly Dictionary<PlanViewPlane, ElementId> levels = new Dictionary<PlanViewPlane, ElementId>();
        internal PlanViewRange(ElementId level) { this.level = level; }
        public static ElementId Unlimited { get; } = new ElementId(-4);
        public ElementId GetLevelId(PlanViewPlane p) => levels.TryGetValue(p, out var id) ? id : level;
        public void SetLevelId(PlanViewPlane p, ElementId levelId) => levels[p] = levelId;
        internal PlanViewRange Copy() { var r = new PlanViewRange(level); foreach (var kv in levels) r.levels[kv.Key] = kv.Value; return r; }
        public double GetOffset(PlanViewPlane p) => p == PlanViewPlane.TopClipPlane ? 2300 / 304.8 : p == PlanViewPlane.CutPlane ? 1200 / 304.8 : 0;
    }
    public enum PlanViewPlane { TopClipPlane = 0, CutPlane = 1, BottomClipPlane = 2, UnderlayBottom = 3, ViewDepthPlane = 4 }

    public class View3D : View
    {
        internal View3D(Document doc) : base(doc) { viewType = ViewType.ThreeD; ViewDirection = new XYZ(-1, 1, -1).Normalize(); }
        internal BoundingBoxXYZ sectionBox;
        public void SetSectionBox(BoundingBoxXYZ b) { var o = sectionBox; sectionBox = b; Changed("param", () => sectionBox = o); }
        public BoundingBoxXYZ GetSectionBox() => sectionBox;
        public bool IsSectionBoxActive => sectionBox != null;
        public static View3D CreateIsometric(Document doc, ElementId viewFamilyTypeId) => doc.AddElement(new View3D(doc) { typeId = viewFamilyTypeId, name = "{3D}" });
    }

    public class ViewSection : View
    {
        internal ViewSection(Document doc) : base(doc) { viewType = ViewType.Section; }
    }

    public class ViewDrafting : View { internal ViewDrafting(Document doc) : base(doc) { viewType = ViewType.DraftingView; } }
    public partial class ViewSheet : View { internal ViewSheet(Document doc) : base(doc) { viewType = ViewType.DrawingSheet; } }

    public class ViewFamilyType : ElementType
    {
        internal ViewFamilyType(Document doc) : base(doc) { }
        public ViewFamily ViewFamily { get; internal set; } = ViewFamily.FloorPlan;
    }

    public partial class SketchPlane : Element
    {
        internal Plane plane;
        internal SketchPlane(Document doc) : base(doc) { }
        public Plane GetPlane() => plane;
        public static SketchPlane Create(Document doc, Plane plane) => doc.AddElement(new SketchPlane(doc) { plane = plane });
        public static SketchPlane Create(Document doc, ElementId levelId)
        {
            var l = doc.GetElement(levelId) as Level;
            return doc.AddElement(new SketchPlane(doc) { plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, l?.Elevation ?? 0)), levelId = levelId });
        }
        /// <summary>
        /// The reference is ignored and a default plane is used, unlike Revit, which builds the
        /// sketch plane from the face or plane the reference points to.
        /// </summary>
        public static SketchPlane Create(Document doc, Reference r) => Create(doc, new Plane());
    }

    public enum WallKind { Unknown = -1, Basic, Curtain, Stacked }

    public partial class WallType : ElementType
    {
        internal WallType(Document doc) : base(doc) { category = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Walls); familyName = "Basic Wall"; }
        internal double width = 200 / 304.8;
        public WallKind Kind => WallKind.Basic; // the stand-in's walls are all basic walls
        public double Width { get => width; set { var o = width; width = value; Changed("geometry", () => width = o); } }
    }

    public partial class Wall : HostObject
    {
        internal double height = 10;
        internal bool flipped;
        internal Wall(Document doc) : base(doc)
        {
            category = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Walls);
            location = new LocationCurve { owner = this };
            AddParam(BuiltInParameter.WALL_BASE_CONSTRAINT, "Base Constraint", StorageType.ElementId, () => levelId, v => { var o = levelId; levelId = (ElementId)v; Changed("param", () => levelId = o); });
            AddParam(BuiltInParameter.WALL_BASE_OFFSET, "Base Offset", StorageType.Double);
            AddParam(BuiltInParameter.WALL_USER_HEIGHT_PARAM, "Unconnected Height", StorageType.Double, () => height, v => { var o = height; height = (double)v; Changed("geometry", () => height = o); });
            AddParam(BuiltInParameter.WALL_KEY_REF_PARAM, "Location Line", StorageType.Integer);
            AddParam(BuiltInParameter.CURVE_ELEM_LENGTH, "Length", StorageType.Double, () => ((LocationCurve)location).curve.Length);
            AddParam(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS, "Comments", StorageType.String);
            AddParam(BuiltInParameter.ALL_MODEL_MARK, "Mark", StorageType.String);
        }
        public WallType WallType { get => Document.GetElement(typeId) as WallType; set => ChangeTypeId(value.Id); }
        public double Width => WallType?.width ?? 200 / 304.8;
        public XYZ Orientation { get { var c = ((LocationCurve)location).curve; var d = (c.GetEndPoint(1) - c.GetEndPoint(0)).Normalize(); var o = d.CrossProduct(XYZ.BasisZ).Negate(); return flipped ? o.Negate() : o; } }
        public void Flip() { flipped = !flipped; Changed("geometry", () => flipped = !flipped); }
        internal override double HalfSize => Width / 2;
        internal override IEnumerable<XYZ> GeometryPoints()
        {
            foreach (var p in base.GeometryPoints()) { yield return p; yield return p + new XYZ(0, 0, height); }
        }
        /// <summary>
        /// The structural flag is ignored in this stub, unlike Revit, which uses it to mark the new
        /// wall as structural. The wall takes the document's default wall type and is named after
        /// that type.
        /// </summary>
        public static Wall Create(Document doc, Curve curve, ElementId levelId, bool structural)
        {
            var lvl = doc.GetElement(levelId) as Level;
            var w = new Wall(doc) { levelId = levelId, typeId = doc.GetDefaultElementTypeId(ElementTypeGroup.WallType) };
            ((LocationCurve)w.location).curve = curve;
            doc.AddElement(w);
            w.name = (doc.GetElement(w.typeId) as WallType)?.Name ?? "Wall";
            return w;
        }
        public static Wall Create(Document doc, Curve curve, ElementId wallTypeId, ElementId levelId, double height, double offset, bool flip, bool structural)
        {
            var w = Create(doc, curve, levelId, structural);
            // The offset argument is never stored, unlike Revit, which applies it as the wall's
            // base offset. Height, type and flip are set directly on the fields, so these
            // assignments do not go through Changed.
            w.typeId = wallTypeId; w.height = height; w.flipped = flip;
            w.name = (doc.GetElement(wallTypeId) as WallType)?.Name ?? "Wall";
            return w;
        }
        /// <summary>
        /// Only the first curve of the profile is used, and the wall gets no level, unlike Revit,
        /// which builds one wall from the whole closed profile.
        /// </summary>
        public static Wall Create(Document doc, IList<Curve> profile, bool structural) => Create(doc, profile[0], ElementId.InvalidElementId, structural);
    }

    public class HostObject : Element
    {
        internal HostObject(Document doc) : base(doc) { }
    }

    public class Floor : HostObject
    {
        internal Floor(Document doc) : base(doc)
        {
            category = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Floors);
            AddParam(BuiltInParameter.FLOOR_ATTR_THICKNESS_PARAM, "Thickness", StorageType.Double, () => thickness);
        }
        internal CurveArray profile = new CurveArray();
        internal double thickness;
        internal override IEnumerable<XYZ> GeometryPoints() => profile.Items.SelectMany(c => new[] { c.GetEndPoint(0), c.GetEndPoint(1), c.GetEndPoint(0) - new XYZ(0, 0, thickness) });
    }
    public class CeilingAndFloor : HostObject { internal CeilingAndFloor(Document doc) : base(doc) { } }

    public partial class Grid : DatumPlane
    {
        internal Grid(Document doc) : base(doc) { category = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Grids); }
        internal Curve curve;
        public Curve Curve => curve;
        public static Grid Create(Document doc, Line line) => Make(doc, line);
        public static Grid Create(Document doc, Arc arc) => Make(doc, arc);
        static Grid Make(Document doc, Curve c)
        {
            var g = doc.AddElement(new Grid(doc) { curve = c });
            g.name = (doc.elements.Values.OfType<Grid>().Count()).ToString();
            return g;
        }
        internal override IEnumerable<XYZ> GeometryPoints() { yield return curve.GetEndPoint(0); yield return curve.GetEndPoint(1); }
        internal override bool ApplyTransform(Transform t) { var o = curve; curve = curve.CreateTransformed(t); Changed("geometry", () => curve = o); return true; }
    }

    public class DatumPlane : Element { internal DatumPlane(Document doc) : base(doc) { } }

    public partial class ReferencePlane : Element
    {
        internal ReferencePlane(Document doc) : base(doc) { }
        internal XYZ BubbleEnd { get; set; } = XYZ.Zero;
        public XYZ FreeEnd { get; internal set; } = XYZ.BasisX;
        public XYZ Normal { get; internal set; } = XYZ.BasisY;
        public XYZ Direction => (FreeEnd - BubbleEnd).Normalize();
        public Plane GetPlane() => Plane.CreateByNormalAndOrigin(Normal, BubbleEnd);
        internal override IEnumerable<XYZ> GeometryPoints() { yield return BubbleEnd; yield return FreeEnd; }
    }

    public class CurveElement : Element
    {
        internal CurveElement(Document doc) : base(doc) { location = new LocationCurve { owner = this }; }
        // the curve handed out carries a reference to this element (for dimensions), as Revit's does
        public Curve GeometryCurve
        {
            get { var c = ((LocationCurve)location).curve.Clone(); c.Reference = new Reference(this); return c; }
            set => ((LocationCurve)location).Curve = value;
        }
        public SketchPlane SketchPlane { get; set; }
        public Element LineStyle
        {
            get => Document.GetElement(lineStyleId) ?? Document.elements.Values.OfType<GraphicsStyle>().FirstOrDefault(g => g.Name == "Lines");
            set { var o = lineStyleId; lineStyleId = value.Id; Changed("param", () => lineStyleId = o); }
        }
        internal ElementId lineStyleId = ElementId.InvalidElementId;
        /// <summary>
        /// All graphics styles in the document are returned, unlike Revit, which lists only the
        /// line styles that can be assigned to this curve.
        /// </summary>
        public ICollection<ElementId> GetLineStyleIds() => Document.elements.Values.OfType<GraphicsStyle>().Select(g => g.Id).ToList();
    }

    public class DetailCurve : CurveElement { internal DetailCurve(Document doc) : base(doc) { category = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Lines); } }
    public class DetailLine : DetailCurve { internal DetailLine(Document doc) : base(doc) { } }
    public class DetailArc : DetailCurve { internal DetailArc(Document doc) : base(doc) { } }
    public class ModelCurve : CurveElement { internal ModelCurve(Document doc) : base(doc) { category = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Lines); } }
    public class ModelLine : ModelCurve { internal ModelLine(Document doc) : base(doc) { } }
    public class ModelArc : ModelCurve { internal ModelArc(Document doc) : base(doc) { } }

    public class GraphicsStyle : Element
    {
        internal GraphicsStyle(Document doc) : base(doc) { }
        public Category GraphicsStyleCategory { get; internal set; }
        internal GraphicsStyleType GraphicsStyleType => GraphicsStyleType.Projection;
    }

    public class TextElement : Element
    {
        internal string text = "";
        internal XYZ coord = XYZ.Zero;
        internal double width = 0.1;
        internal TextElement(Document doc) : base(doc) { }
        public string Text { get => text; set { var o = text; text = value; Changed("param", () => text = o); } }
        public XYZ Coord { get => coord; set { var o = coord; coord = value; Changed("geometry", () => coord = o); } }
        public double Width { get => width; set { var o = width; width = value; Changed("geometry", () => width = o); } }
        internal XYZ BaseDirection { get; set; } = XYZ.BasisX;
        public XYZ UpDirection { get; internal set; } = XYZ.BasisY;
        public HorizontalTextAlignment HorizontalAlignment { get; set; } = HorizontalTextAlignment.Left;
        public TextElementType Symbol => Document.GetElement(typeId) as TextElementType;
        public static double GetMinimumAllowedWidth(Document doc, ElementId typeId) => 0.00260416666666667;
        public static double GetMaximumAllowedWidth(Document doc, ElementId typeId) => 49.9;
        // Width (and a note's Height) are on paper, as in Revit (model length = Width x view scale); LineHeight is in the model
        internal override IEnumerable<XYZ> GeometryPoints() { yield return coord; yield return coord + BaseDirection * width * ViewScale - UpDirection * LineHeight * Math.Max(1, text.Split('\n').Length); }
        internal int ViewScale => (Document.GetElement(OwnerViewId) as View)?.Scale ?? 100;
        internal double LineHeight => ((Document.GetElement(typeId) as TextElementType)?.get_Parameter(BuiltInParameter.TEXT_SIZE)?.AsDouble() ?? 2.5 / 304.8) * 1.6 * ViewScale;
        // the paper width of the longest line: 0.8 x text size per character
        internal void FitWidth() => width = Math.Max(GetMinimumAllowedWidth(Document, typeId), text.Split('\n').Max(s => s.Length) * LineHeight / 1.6 / ViewScale * 0.8);
        internal override bool ApplyTransform(Transform t)
        {
            var o = coord; coord = t.OfPoint(coord); var b = BaseDirection; BaseDirection = t.OfVector(BaseDirection); var u = UpDirection; UpDirection = t.OfVector(UpDirection);
            Changed("geometry", () => { coord = o; BaseDirection = b; UpDirection = u; });
            return true;
        }
    }

    public class TextElementType : ElementType { internal TextElementType(Document doc) : base(doc) { } }

    public class TextNoteType : TextElementType
    {
        internal TextNoteType(Document doc) : base(doc)
        {
            category = doc.Settings.Categories.get_Item(BuiltInCategory.OST_TextNotes);
            familyName = "Text";
            AddParam(BuiltInParameter.TEXT_SIZE, "Text Size", StorageType.Double).value = 2.5 / 304.8;
            AddParam(BuiltInParameter.TEXT_FONT, "Text Font", StorageType.String).value = "Arial";
            AddParam(BuiltInParameter.TEXT_WIDTH_SCALE, "Width Factor", StorageType.Double).value = 1.0;
            AddParam(BuiltInParameter.TEXT_BACKGROUND, "Background", StorageType.Integer).value = 1;
            AddParam(BuiltInParameter.TEXT_BOX_VISIBILITY, "Show Border", StorageType.Integer);
            AddParam(BuiltInParameter.TEXT_STYLE_BOLD, "Bold", StorageType.Integer);
            AddParam(BuiltInParameter.TEXT_SHOW_PROPERTIES_BORDER, "Show Border", StorageType.Integer);
            AddParam(BuiltInParameter.LINE_COLOR, "Color", StorageType.Integer);
            AddParam(BuiltInParameter.LEADER_OFFSET_SHEET, "Leader/Border Offset", StorageType.Double);
        }
    }

    public class TextNote : TextElement
    {
        internal TextNote(Document doc) : base(doc) { category = doc.Settings.Categories.get_Item(BuiltInCategory.OST_TextNotes); }
        public TextNoteType TextNoteType { get => Document.GetElement(typeId) as TextNoteType; set => ChangeTypeId(value.Id); }
        /// <summary>
        /// The result is always an empty list here, unlike Revit, which returns the leaders
        /// attached to the note.
        /// </summary>
        public IList<Leader> GetLeaders() => new List<Leader>();
        public double Height => LineHeight / ViewScale * Math.Max(1, text.Split('\n').Length);
        public static TextNote Create(Document doc, ElementId viewId, XYZ position, string text, ElementId typeId) =>
            Create(doc, viewId, position, text, new TextNoteOptions(typeId));
        public static TextNote Create(Document doc, ElementId viewId, XYZ position, double width, string text, ElementId typeId) =>
            Create(doc, viewId, position, width, text, new TextNoteOptions(typeId));
        public static TextNote Create(Document doc, ElementId viewId, XYZ position, string text, TextNoteOptions options)
        {
            var t = Make(doc, viewId, position, text, options);
            t.FitWidth();
            return t;
        }
        public static TextNote Create(Document doc, ElementId viewId, XYZ position, double width, string text, TextNoteOptions options)
        {
            var t = Make(doc, viewId, position, text, options);
            // The width is stored without checking it against the minimum and maximum allowed
            // widths, unlike Revit, which rejects a width outside that range.
            t.width = width;
            return t;
        }
        static TextNote Make(Document doc, ElementId viewId, XYZ position, string text, TextNoteOptions options)
        {
            if (!(doc.GetElement(viewId) is View)) throw new Exceptions.ArgumentException("viewId is not a view.");
            var t = new TextNote(doc) { OwnerViewId = viewId, coord = position, text = text ?? "", typeId = options.TypeId };
            t.HorizontalAlignment = options.HorizontalAlignment;
            if (Math.Abs(options.Rotation) > 1e-12) { t.BaseDirection = new XYZ(Math.Cos(options.Rotation), Math.Sin(options.Rotation), 0); t.UpDirection = XYZ.BasisZ.CrossProduct(t.BaseDirection); }
            return doc.AddElement(t);
        }
    }

    public class TextNoteOptions
    {
        public TextNoteOptions() { }
        public TextNoteOptions(ElementId typeId) { TypeId = typeId; }
        public ElementId TypeId { get; set; } = ElementId.InvalidElementId;
        public HorizontalTextAlignment HorizontalAlignment { get; set; } = HorizontalTextAlignment.Left;
        public double Rotation { get; set; }
    }

    public class IndependentTag : Element
    {
        internal IndependentTag(Document doc) : base(doc) { AddParam(BuiltInParameter.LEADER_LINE, "Leader Line", StorageType.Integer, () => hasLeader ? 1 : 0, v => HasLeader = (int)v != 0); }
        internal ElementId taggedId = ElementId.InvalidElementId;
        internal XYZ head = XYZ.Zero;
        public XYZ TagHeadPosition { get => head; set { var o = head; head = value; Changed("geometry", () => head = o); } }
        internal bool hasLeader;
        internal bool HasLeader { get => hasLeader; set { var o = hasLeader; hasLeader = value; Changed("param", () => hasLeader = o); } }
        public TagOrientation TagOrientation { get; set; } = TagOrientation.Horizontal;
        /// <summary>
        /// This gives the tagged element's name, or an empty string when that element is not found,
        /// unlike Revit, which returns the label text the tag actually displays.
        /// </summary>
        public string TagText => (Document.GetElement(taggedId))?.Name ?? "";
        public ElementId TaggedLocalElementId => taggedId;
        public Element GetTaggedLocalElement() => Document.GetElement(taggedId);
        internal bool IsMulticategoryTag { get; set; }
        internal override IEnumerable<XYZ> GeometryPoints() { yield return head; }
        internal override bool DeletedWith(Element owner) => base.DeletedWith(owner) || owner.Id == taggedId;
        internal override bool ApplyTransform(Transform t) { TagHeadPosition = t.OfPoint(head); return true; }
        public static IndependentTag Create(Document doc, ElementId ownerViewId, Reference referenceToTag, bool addLeader, TagMode tagMode, TagOrientation tagOrientation, XYZ point)
        {
            var tagged = doc.GetElement(referenceToTag);
            var cat = tagged?.Category == null ? BuiltInCategory.OST_MultiCategoryTags : TagCategory((BuiltInCategory)tagged.Category.Id.IntegerValue);
            if (tagMode == TagMode.TM_ADDBY_MULTICATEGORY) cat = BuiltInCategory.OST_MultiCategoryTags;
            var t = new IndependentTag(doc) { OwnerViewId = ownerViewId, taggedId = tagged?.Id ?? ElementId.InvalidElementId, head = point, hasLeader = addLeader, TagOrientation = tagOrientation, IsMulticategoryTag = tagMode == TagMode.TM_ADDBY_MULTICATEGORY };
            t.category = doc.Settings.Categories.get_Item(cat);
            t.typeId = doc.elements.Values.OfType<FamilySymbol>().FirstOrDefault(s => s.Category?.Id.IntegerValue == (int)cat)?.Id ?? ElementId.InvalidElementId;
            return doc.AddElement(t);
        }
        static BuiltInCategory TagCategory(BuiltInCategory c)
        {
            switch (c)
            {
                case BuiltInCategory.OST_PipeCurves: return BuiltInCategory.OST_PipeTags;
                case BuiltInCategory.OST_DuctCurves: return BuiltInCategory.OST_DuctTags;
                case BuiltInCategory.OST_CableTray: return BuiltInCategory.OST_CableTrayTags;
                case BuiltInCategory.OST_Rooms: return BuiltInCategory.OST_RoomTags;
                case BuiltInCategory.OST_MEPSpaces: return BuiltInCategory.OST_MEPSpaceTags;
                default: return BuiltInCategory.OST_MultiCategoryTags;
            }
        }
    }

    public class Dimension : Element
    {
        internal Dimension(Document doc) : base(doc) { category = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Dimensions); }
        internal Line line;
        internal ReferenceArray refs = new ReferenceArray();
        public Curve Curve => line;
        public DimensionType DimensionType { get => Document.GetElement(typeId) as DimensionType; set => ChangeTypeId(value.Id); }
        public DimensionSegmentArray Segments { get { var a = new DimensionSegmentArray(); for (int i = 0; i + 1 < refs.Size && refs.Size > 2; i++) a.Items.Add(new DimensionSegment(this, i)); return a; } }
        internal double ValueOf(int i)
        {
            XYZ a = refs.get_Item(i).GlobalPoint, b = refs.get_Item(i + 1).GlobalPoint;
            if (a == null || b == null || line == null) return 0;
            return Math.Abs(line.ProjectRaw(b) - line.ProjectRaw(a));
        }
        public double? Value => refs.Size == 2 ? ValueOf(0) : (double?)null;
        /// <summary>
        /// The value is rounded to whole millimetres, with no units or prefix and suffix, unlike
        /// Revit, which formats it with the document's unit settings. For example, a value of 1
        /// foot becomes "305".
        /// </summary>
        public string ValueString => Value.HasValue ? Math.Round(Value.Value * 304.8).ToString() : "";
        public XYZ Origin => line == null ? XYZ.Zero : line.Evaluate(0.5, true);
        public XYZ TextPosition { get; set; } = XYZ.Zero;
        public XYZ LeaderEndPosition { get; set; } = XYZ.Zero;
        public string Prefix { get; set; } = "";
        public string Suffix { get; set; } = "";
        public string Above { get; set; } = "";
        public string Below { get; set; } = "";
        public bool IsTextPositionAdjustable() => true;
        public View View => Document.GetElement(OwnerViewId) as View;
        internal override IEnumerable<XYZ> GeometryPoints() { if (line != null) { yield return line.GetEndPoint(0); yield return line.GetEndPoint(1); } }
    }

    public class DimensionSegmentArray : System.Collections.IEnumerable
    {
        internal readonly List<DimensionSegment> Items = new List<DimensionSegment>();
        public int Size => Items.Count;
        public bool IsEmpty => Items.Count == 0;
        public DimensionSegment get_Item(int i) => Items[i];
        public System.Collections.IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public class DimensionSegment : APIObject
    {
        readonly Dimension dim; readonly int i;
        internal DimensionSegment(Dimension d, int i) { dim = d; this.i = i; }
        public double? Value => dim.ValueOf(i);
        /// <summary>
        /// Like Dimension.ValueString, this is rounded millimetres rather than text formatted with
        /// the document's units, as Revit gives. A missing value reads as "0".
        /// </summary>
        public string ValueString => Math.Round((Value ?? 0) * 304.8).ToString();
        public XYZ Origin => dim.refs.get_Item(i).GlobalPoint;
        public XYZ TextPosition { get; set; } = XYZ.Zero;
        public XYZ LeaderEndPosition { get; set; } = XYZ.Zero;
        public string Prefix { get; set; } = "";
        public string Suffix { get; set; } = "";
        public bool IsTextPositionAdjustable() => true;
    }

    public class DimensionType : ElementType
    {
        internal DimensionType(Document doc) : base(doc)
        {
            category = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Dimensions); familyName = "Linear Dimension Style";
            foreach (var p in new[] { BuiltInParameter.DIM_DISPLAY_DIMENSION_LINE, BuiltInParameter.TEXT_BACKGROUND }) AddParam(p, p.ToString(), StorageType.Integer).value = 1;
            foreach (var p in new[] { BuiltInParameter.DIM_LEADER_TYPE, BuiltInParameter.DIM_SNAP_IGNORE, BuiltInParameter.DIM_WITNESS_LINE_CONTROL, BuiltInParameter.DIM_STYLE_TICK_MARK_PEN, BuiltInParameter.DIM_EQ_UNEQ_WITH_USER_TEXT, BuiltInParameter.LINE_COLOR })
                AddParam(p, p.ToString(), StorageType.Integer);
            foreach (var p in new[] { BuiltInParameter.DIM_LEADER_OFFSET, BuiltInParameter.DIM_LINE_BRK_SIZE, BuiltInParameter.DIM_TICK_SIZE, BuiltInParameter.DIM_LINE_SNAP_DIST, BuiltInParameter.DIM_INTERSECTION_OFFSET, BuiltInParameter.DIM_STACK_LEADER_LENGTH_PARAM, BuiltInParameter.DIM_TICK_JUMP_LENGTH, BuiltInParameter.DIM_WITNESS_LINE_LENGTH })
                AddParam(p, p.ToString(), StorageType.Double).value = 2.0 / 304.8;
            AddParam(BuiltInParameter.TEXT_SIZE, "Text Size", StorageType.Double).value = 2.5 / 304.8;
            AddParam(BuiltInParameter.TEXT_WIDTH_SCALE, "Width Factor", StorageType.Double).value = 1.0;
            AddParam(BuiltInParameter.TEXT_FONT, "Text Font", StorageType.String).value = "Arial";
            AddParam(BuiltInParameter.DIM_LINE_STYLE, "Dimension Line Style", StorageType.ElementId);
            AddParam(BuiltInParameter.DIM_PREFIX_SUFFIX, "Prefix/Suffix", StorageType.String);
        }
        public DimensionStyleType StyleType { get; internal set; } = DimensionStyleType.Linear;
    }

    public enum DimensionStyleType { Linear = 0, Angular = 1, Radial = 2, ArcLength = 3, SpotElevation = 4, SpotCoordinate = 5, LinearFixed = 7, Diameter = 9, SpotSlope = 10 }

    public class ReferenceArray : APIObject, System.Collections.IEnumerable
    {
        internal readonly List<Reference> Items = new List<Reference>();
        public int Size => Items.Count;
        public bool IsEmpty => Items.Count == 0;
        public void Append(Reference r) => Items.Add(r);
        public void Clear() => Items.Clear();
        public Reference get_Item(int i) => Items[i];
        [System.Runtime.CompilerServices.IndexerName("Indexed")] public Reference this[int i] => Items[i];
        public System.Collections.IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public class Group : Element
    {
        internal readonly List<ElementId> members = new List<ElementId>();
        internal Group(Document doc) : base(doc) { location = new LocationPoint { owner = this }; }
        internal override bool ApplyTransform(Transform t)
        {
            foreach (var id in members) Document.GetElement(id)?.ApplyTransform(t);
            return base.ApplyTransform(t);
        }
        internal override IEnumerable<XYZ> GeometryPoints() => members.Select(Document.GetElement).Where(e => e != null).SelectMany(e => e.GeometryPoints());
    }

    public class FillPatternElement : Element
    {
        internal FillPatternElement(Document doc) : base(doc) { }
        internal FillPattern pattern = new FillPattern();
        public FillPattern GetFillPattern() => pattern;
        public static FillPatternElement Create(Document doc, FillPattern p) => doc.AddElement(new FillPatternElement(doc) { pattern = p, name = p.Name });
    }

    public class FillPattern
    {
        public FillPattern() { }
        public string Name { get; set; } = "Solid fill";
        public FillPatternTarget Target { get; set; } = FillPatternTarget.Drafting;
        /// <summary>
        /// Solid fill is decided here by "Solid" appearing anywhere in the name, ignoring case,
        /// unlike Revit, which decides it from the pattern itself.
        /// </summary>
        public bool IsSolidFill => Name.IndexOf("Solid", StringComparison.OrdinalIgnoreCase) >= 0;
    }

    public enum FillPatternTarget { Drafting = 0, Model = 1 }

    public partial class FilledRegion : Element
    {
        internal FilledRegion(Document doc) : base(doc)
        {
            category = doc.Settings.Categories.get_Item(BuiltInCategory.OST_FilledRegion);
            AddParam(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS, "Comments", StorageType.String);
        }
        internal IList<CurveLoop> loops = new List<CurveLoop>();
        public IList<CurveLoop> GetBoundaries() => loops;
        public static FilledRegion Create(Document doc, ElementId typeId, ElementId viewId, IList<CurveLoop> boundaries) =>
            doc.AddElement(new FilledRegion(doc) { typeId = typeId, OwnerViewId = viewId, loops = boundaries });
        internal override IEnumerable<XYZ> GeometryPoints() => loops.SelectMany(l => l.Select(c => c.GetEndPoint(0)));
    }

    public class FilledRegionType : ElementType
    {
        internal FilledRegionType(Document doc) : base(doc)
        {
            AddParam(BuiltInParameter.FILLED_REGION_FILL_PATTERN_ID, "Fill Pattern", StorageType.ElementId);
            AddParam(BuiltInParameter.FILLED_REGION_FOREGROUND_PATTERN_ID, "Foreground Fill Pattern", StorageType.ElementId);
            AddParam(BuiltInParameter.FILLED_REGION_BACKGROUND_PATTERN_ID, "Background Fill Pattern", StorageType.ElementId);
            AddParam(BuiltInParameter.FILLED_REGION_IS_MASKING, "Masking", StorageType.Integer);
            AddParam(BuiltInParameter.FILL_BACKGROUND, "Background", StorageType.Integer);
            AddParam(BuiltInParameter.FILL_PATTERN_BACKGROUND, "Background", StorageType.Integer);
            AddParam(BuiltInParameter.LINE_COLOR, "Color", StorageType.Integer);
            AddParam(BuiltInParameter.LINE_PEN, "Line Weight", StorageType.Integer);
        }
    }

    public class Material : Element
    {
        internal Material(Document doc) : base(doc) { category = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Materials); }
        public Color Color { get; set; } = new Color(128, 128, 128);
        public ElementId SurfaceForegroundPatternId { get; set; } = ElementId.InvalidElementId;
        /// <summary>
        /// Duplicate names are accepted here, unlike Revit, which throws when a material with that
        /// name already exists.
        /// </summary>
        public static ElementId Create(Document doc, string name) => doc.AddElement(new Material(doc) { name = name }).Id;
    }

    public class ProjectInformation : Element
    {
        internal ProjectInformation(Document doc) : base(doc) { }
        public string Number { get; set; } = "";
    }

    public class ProjectLocation : Element
    {
        internal ProjectLocation(Document doc) : base(doc) { }
        public SiteLocation GetSiteLocation() => new SiteLocation(Document);
    }

    public class ProjectPosition
    {
        public ProjectPosition(double ew, double ns, double elevation, double angle) { EastWest = ew; NorthSouth = ns; Elevation = elevation; Angle = angle; }
        internal double EastWest { get; set; }
        internal double NorthSouth { get; set; }
        public double Elevation { get; set; }
        public double Angle { get; set; }
    }

    public class SiteLocation : Element
    {
        internal SiteLocation(Document doc) : base(doc) { }
    }

    public partial class Document
    {
        public SiteLocation SiteLocation => new SiteLocation(this);
    }

    public class RevitLinkInstance : Instance
    {
        internal RevitLinkInstance(Document doc) : base(doc) { category = doc.Settings.Categories.get_Item(BuiltInCategory.OST_RvtLinks); }
        internal Document linked;
        internal Transform transform = Transform.Identity;
        public Document GetLinkDocument() => linked;
        public override Transform GetTransform() => transform;
        internal override IEnumerable<XYZ> GeometryPoints() => linked == null ? Enumerable.Empty<XYZ>() : linked.elements.Values.SelectMany(e => e.GeometryPoints()).Select(transform.OfPoint);
        internal override bool ApplyTransform(Transform t) { var o = transform; transform = t.Multiply(transform); Changed("geometry", () => transform = o); return true; }
        public static RevitLinkInstance Create(Document doc, ElementId revitLinkTypeId)
        {
            var l = new RevitLinkInstance(doc) { typeId = revitLinkTypeId, linked = (doc.GetElement(revitLinkTypeId) as RevitLinkType)?.linkedDoc };
            l.location = new LocationPoint { owner = l };
            return doc.AddElement(l);
        }
    }

    public partial class RevitLinkType : ElementType
    {
        internal RevitLinkType(Document doc) : base(doc) { }
        /// <summary>
        /// The status is always Loaded, unlike Revit, which reports the link's actual state, such
        /// as NotFound or Unloaded.
        /// </summary>
        public LinkedFileStatus GetLinkedFileStatus() => LinkedFileStatus.Loaded;
    }

    public enum LinkedFileStatus { Invalid = 0, Loaded = 1, NotFound = 2, Unloaded = 3, InClosedWorkset = 4, LocallyUnloaded = 5 }

    public class ParameterFilterElement : Element
    {
        internal ParameterFilterElement(Document doc) : base(doc) { }
        internal ICollection<ElementId> categories = new List<ElementId>();
        internal ElementFilter filter;
        public ICollection<ElementId> GetCategories() => categories;
        public ElementFilter GetElementFilter() => filter;
        /// <summary>
        /// Any filter is accepted and true is always returned, unlike Revit, which returns false
        /// when the filter does not suit the element's categories.
        /// </summary>
        public bool SetElementFilter(ElementFilter f) { filter = f; return true; }
        /// <summary>
        /// Names are not checked for uniqueness here, unlike Revit, which throws when a filter with
        /// the same name already exists.
        /// </summary>
        public static ParameterFilterElement Create(Document doc, string name, ICollection<ElementId> categories) => doc.AddElement(new ParameterFilterElement(doc) { name = name, categories = categories });
        public static ParameterFilterElement Create(Document doc, string name, ICollection<ElementId> categories, ElementFilter filter) => doc.AddElement(new ParameterFilterElement(doc) { name = name, categories = categories, filter = filter });
    }

    public partial class OverrideGraphicSettings
    {
        public OverrideGraphicSettings() { }
        /// <summary>
        /// Only the projection line colour and halftone are copied, unlike Revit's copy
        /// constructor, which copies every override.
        /// </summary>
        public OverrideGraphicSettings(OverrideGraphicSettings other) { ProjectionLineColor = other.ProjectionLineColor; Halftone = other.Halftone; }
        internal Color ProjectionLineColor { get; private set; } = Color.InvalidColorValue;
        public Color SurfaceForegroundPatternColor { get; private set; } = Color.InvalidColorValue;
        public ElementId SurfaceForegroundPatternId { get; private set; } = ElementId.InvalidElementId;
        internal bool Halftone { get; private set; }
        /// <summary>
        /// The transparency value is ignored and the settings come back unchanged, unlike Revit,
        /// which stores the transparency as part of the override.
        /// </summary>
        public OverrideGraphicSettings SetSurfaceTransparency(int t) => this;
    }

    public static class ElementTransformUtils
    {
        public static void MoveElement(Document doc, ElementId id, XYZ translation) => Apply(doc, new[] { id }, Transform.CreateTranslation(translation));
        public static void MoveElements(Document doc, ICollection<ElementId> ids, XYZ translation) => Apply(doc, ids, Transform.CreateTranslation(translation));
        public static void RotateElement(Document doc, ElementId id, Line axis, double angle) => Apply(doc, new[] { id }, Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin));
        public static void RotateElements(Document doc, ICollection<ElementId> ids, Line axis, double angle) => Apply(doc, ids, Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin));
        public static void MirrorElement(Document doc, ElementId id, Plane plane) => MirrorElements(doc, new[] { id }, plane, true);
        public static IList<ElementId> MirrorElements(Document doc, ICollection<ElementId> ids, Plane plane, bool mirrorCopies)
        {
            var t = Transform.CreateReflection(plane);
            if (!mirrorCopies) { Apply(doc, ids, t); return new List<ElementId>(); }
            var copies = Copy(doc, ids);
            Apply(doc, copies, t);
            return copies;
        }
        public static ICollection<ElementId> CopyElement(Document doc, ElementId id, XYZ translation) => CopyElements(doc, new[] { id }, translation);
        public static ICollection<ElementId> CopyElements(Document doc, ICollection<ElementId> ids, XYZ translation)
        {
            var copies = Copy(doc, ids);
            Apply(doc, copies, Transform.CreateTranslation(translation));
            return copies;
        }
        public static ICollection<ElementId> CopyElements(View sourceView, ICollection<ElementId> ids, View destinationView, Transform transform, CopyPasteOptions options)
        {
            var copies = Copy(sourceView.Document, ids);
            foreach (var id in copies) { var e = sourceView.Document.GetElement(id); if (e.OwnerViewId != ElementId.InvalidElementId) e.OwnerViewId = destinationView.Id; }
            if (transform != null) Apply(sourceView.Document, copies, transform);
            return copies;
        }
        public static ICollection<ElementId> CopyElements(Document source, ICollection<ElementId> ids, Document destination, Transform transform, CopyPasteOptions options)
        {
            var copies = new List<ElementId>();
            foreach (var id in ids)
            {
                var e = source.GetElement(id);
                if (e == null) continue;
                copies.Add(destination.AddElement(e.CloneInto(destination)).Id);
            }
            if (transform != null) Apply(destination, copies, transform);
            return copies;
        }
        static void Apply(Document doc, ICollection<ElementId> ids, Transform t)
        {
            doc.Require();
            foreach (var id in ids)
            {
                var e = doc.GetElement(id) ?? throw new Exceptions.ArgumentException("The element does not exist in the document.");
                e.ApplyTransform(t);
                (e as MEPCurve)?.OntoJoinedFittings();
            }
        }
        static List<ElementId> Copy(Document doc, ICollection<ElementId> ids)
        {
            var copies = new List<ElementId>();
            foreach (var id in ids)
            {
                var e = doc.GetElement(id) ?? throw new Exceptions.ArgumentException("The element does not exist in the document.");
                copies.Add(doc.AddElement(e.CloneInto(doc)).Id);
            }
            return copies;
        }
    }

    public class CopyPasteOptions
    {
    }

    public partial class Element
    {
        // copy of this element for ElementTransformUtils: a fresh element of the same class (so computed
        // parameters and connectors belong to the copy) given the source's state; connections are not copied
        internal virtual Element CloneInto(Document doc)
        {
            const System.Reflection.BindingFlags all = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly;
            var c = (Element)Activator.CreateInstance(GetType(), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, new object[] { doc }, null);
            for (var t = GetType(); t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(all))
                {
                    if (f.IsInitOnly || f.Name == nameof(parms) || f.Name == nameof(version) || f.Name.Contains("<Id>") || typeof(Location).IsAssignableFrom(f.FieldType)
                        || typeof(MEPModel).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(c, f.GetValue(this));
                }
            foreach (var p in parms.Where(p => p.getter == null))
            {
                var q = c.parms.FirstOrDefault(x => x.Definition.Name == p.Definition.Name && x.bip == p.bip && x.getter == null);
                if (q != null) q.value = p.value; else c.parms.Add(p.CloneFor(c));
            }
            c.entities = new Dictionary<Guid, ExtensibleStorage.Entity>(entities);
            if (location is LocationPoint lp) c.location = new LocationPoint { owner = c, point = lp.point, rotation = lp.rotation };
            else if (location is LocationCurve lc) c.location = new LocationCurve { owner = c, curve = lc.curve };
            c.AfterClone(this);
            return c;
        }
        internal virtual void AfterClone(Element source) { }
    }
}
