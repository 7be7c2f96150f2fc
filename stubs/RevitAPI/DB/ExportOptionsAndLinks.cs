// Stands in for less used parts of Revit's RevitAPI (Autodesk.Revit.DB): export/import option objects,
// file info, compound structures, duct size settings, link loading, extra element classes that the add-in
// only filters by class. Simplified: exports and imports write or read nothing and report failure where
// Revit would report it; duct size tables start with Revit's usual metric sizes; a face wall is made only
// on a face of a mass or generic model instance (and has no geometry).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Mechanical;

namespace Autodesk.Revit.DB
{
    public enum Visibility { Invisible = 0, Visible = 1 }

    public class CylindricalFace : Face
    {
        internal CylindricalFace() { }
        public XYZ Origin { get; internal set; } = XYZ.Zero;
        public XYZ Axis { get; internal set; } = XYZ.BasisZ;
        /// <summary>
        /// Every uv gives the origin, Project always returns null and Intersect always reports no
        /// intersection; Revit evaluates, projects onto and intersects the actual cylindrical
        /// surface.
        /// </summary>
        public override XYZ Evaluate(UV uv) => Origin;
        public override IntersectionResult Project(XYZ point) => null;
        public override SetComparisonResult Intersect(Curve curve, out IntersectionResultArray results) { results = new IntersectionResultArray(); return SetComparisonResult.Disjoint; }
        internal override bool IsInside(UV uv) => false;
    }

    public class MeshTriangle : APIObject
    {
        readonly XYZ[] v;
        internal MeshTriangle(XYZ a, XYZ b, XYZ c) { v = new[] { a, b, c }; }
        public XYZ get_Vertex(int i) => v[i];
    }

    public partial class Mesh
    {
        /// <summary>
        /// Triangle i is built as a fan from vertex 0 over the vertex list, whereas Revit returns
        /// the triangles stored in the mesh, which need not share a vertex.
        /// </summary>
        public MeshTriangle get_Triangle(int i) => new MeshTriangle(Vertices[0], Vertices[i + 1], Vertices[i + 2]);
    }

    public class CurveLoopIterator : IEnumerator<Curve>
    {
        readonly IList<Curve> items; int i = -1;
        internal CurveLoopIterator(IList<Curve> items) { this.items = items; }
        public Curve Current => items[i];
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++i < items.Count;
        public void Reset() => i = -1;
        public void Dispose() { }
    }

    public partial class CurveLoop
    {
        public CurveLoopIterator GetCurveLoopIterator() => new CurveLoopIterator(curves);
    }

    public enum IFCVersion { Default = 0, IFC2x2 = 2, IFC2x3 = 3, IFC4 = 5, IFC2x3CV2 = 21 }

    public class IFCExportOptions
    {
        readonly Dictionary<string, string> options = new Dictionary<string, string>();
        public IFCVersion FileVersion { get; set; } = IFCVersion.Default;
        public bool ExportBaseQuantities { get; set; }
        public ElementId FilterViewId { get; set; } = ElementId.InvalidElementId;
        public void AddOption(string name, string value) => options[name] = value;
    }

    public enum ImportUnit { Default = 0, Foot = 2, Inch = 3, Meter = 4, Centimeter = 5, Millimeter = 6 }
    public enum ImportPlacement { Origin = 0, Centered = 1, Shared = 2, Site = 3 }
    public enum ImportColorMode { BlackAndWhite = 0, Preserved = 1, Inverted = 2 }

    public partial class DWGImportOptions
    {
        public ImportUnit Unit { get; set; } = ImportUnit.Default;
        public ImportPlacement Placement { get; set; } = ImportPlacement.Origin;
        public ImportColorMode ColorMode { get; set; } = ImportColorMode.Preserved;
        public bool ThisViewOnly { get; set; }
        public bool OrientToView { get; set; }
        public bool AutoCorrectAlmostVHLines { get; set; }
        public XYZ ReferencePoint { get; set; }
    }

    public enum ImageFileType { BMP = 0, JPEGLossless = 1, JPEGMedium = 2, JPEGSmallest = 3, PNG = 4, TARGA = 5, TIFF = 6 }
    public enum ZoomFitType { FitToPage = 0, Zoom = 1 }
    public enum FitDirectionType { Horizontal = 0, Vertical = 1 }
    public enum ExportRange { VisibleRegionOfCurrentView = 0, CurrentView = 1, SetOfViews = 2 }
    public enum ImageResolution { DPI_72 = 72, DPI_150 = 150, DPI_300 = 300, DPI_600 = 600 }

    public class ImageExportOptions
    {
        public string FilePath { get; set; } = "";
        public ImageFileType HLRandWFViewsFileType { get; set; } = ImageFileType.PNG;
        public ImageFileType ShadowViewsFileType { get; set; } = ImageFileType.PNG;
        public ImageResolution ImageResolution { get; set; } = ImageResolution.DPI_72;
        public ZoomFitType ZoomType { get; set; } = ZoomFitType.FitToPage;
        public FitDirectionType FitDirection { get; set; } = FitDirectionType.Horizontal;
        public ExportRange ExportRange { get; set; } = ExportRange.CurrentView;
        public int PixelSize { get; set; } = 512;
        public int Zoom { get; set; } = 50;
        public ElementId ViewId { get; set; } = ElementId.InvalidElementId;
        /// <summary>
        /// The ids are ignored; Revit keeps them as the views and sheets exported when ExportRange
        /// is SetOfViews.
        /// </summary>
        public void SetViewsAndSheets(IList<ElementId> ids) { }
        public static string GetFileName(Document doc, ElementId viewId) => doc.Title + "-" + (doc.GetElement(viewId)?.Name ?? "");
    }

    public class RevitLinkOptions
    {
        public RevitLinkOptions(bool relative) { IsRelative = relative; }
        internal bool IsRelative { get; }
    }

    public enum LinkLoadResultType { LinkLoaded = 0, LinkNotFound = 1, LinkOpenError = 2 }

    public class RevitLinkLoadResult
    {
        public ElementId ElementId { get; internal set; } = ElementId.InvalidElementId;
        internal LinkLoadResultType LoadResult { get; set; }
    }

    public partial class RevitLinkType
    {
        // loads a stand-in model file as a link type; the instance's document is the loaded model
        public static RevitLinkLoadResult Create(Document doc, ModelPath path, RevitLinkOptions options)
        {
            // options is never read; in Revit it decides whether the link path is stored as
            // relative or absolute.
            if (!System.IO.File.Exists(path.Path)) return new RevitLinkLoadResult { LoadResult = LinkLoadResultType.LinkNotFound };
            var linked = ModelFile.Load(doc.Application, path.Path);
            var t = doc.AddElement(new RevitLinkType(doc) { name = System.IO.Path.GetFileName(path.Path), linkedDoc = linked });
            return new RevitLinkLoadResult { ElementId = t.Id, LoadResult = LinkLoadResultType.LinkLoaded };
        }
        public static RevitLinkLoadResult Create(Document doc, string path, RevitLinkOptions options) => Create(doc, new ModelPath { Path = path }, options);
        internal Document linkedDoc;
    }

    public enum MaterialFunctionAssignment { None = 0, Structure = 1, Substrate = 2, Insulation = 3, Finish1 = 4, Finish2 = 5, Membrane = 6, StructuralDeck = 7 }

    public class CompoundStructureLayer
    {
        public CompoundStructureLayer(double width, MaterialFunctionAssignment function, ElementId materialId) { Width = width; Function = function; MaterialId = materialId; }
        public double Width { get; set; }
        public MaterialFunctionAssignment Function { get; set; }
        public ElementId MaterialId { get; set; }
    }

    public class CompoundStructure
    {
        readonly List<CompoundStructureLayer> layers;
        /// <summary>
        /// One Structure layer spanning the type's width with no material, where Revit gives the
        /// wall type's actual layers.
        /// </summary>
        internal CompoundStructure(double width) { layers = new List<CompoundStructureLayer> { new CompoundStructureLayer(width, MaterialFunctionAssignment.Structure, ElementId.InvalidElementId) }; }
        public IList<CompoundStructureLayer> GetLayers() => layers;
    }

    public partial class WallType
    {
        public CompoundStructure GetCompoundStructure() => new CompoundStructure(width);
    }

    public class Viewport : Element
    {
        internal Viewport(Document doc) : base(doc) { }
        internal ElementId SheetId { get; set; }
        public ElementId ViewId { get; internal set; }
        /// <summary>
        /// sheetId is not checked and only views already in a viewport fail; Revit also rejects
        /// views that cannot go on a sheet, such as schedules, and lets legends be placed on
        /// several sheets.
        /// </summary>
        internal static bool CanAddViewToSheet(Document doc, ElementId sheetId, ElementId viewId) => !doc.elements.Values.OfType<Viewport>().Any(v => v.ViewId == viewId);
        public static Viewport Create(Document doc, ElementId sheetId, ElementId viewId, XYZ point)
        {
            if (!CanAddViewToSheet(doc, sheetId, viewId)) throw new Exceptions.ArgumentException("The view is already placed on a sheet.");
            var v = new Viewport(doc) { SheetId = sheetId, ViewId = viewId, OwnerViewId = sheetId };
            v.location = new LocationPoint { owner = v, point = point };
            return doc.AddElement(v);
        }
    }

    public partial class ViewSheet
    {
        internal string SheetNumber { get; set; } = "";
        /// <summary>
        /// titleBlockTypeId is ignored, so no title block is placed as Revit would place one.
        /// </summary>
        public static ViewSheet Create(Document doc, ElementId titleBlockTypeId) =>
            doc.AddElement(new ViewSheet(doc) { name = "Unnamed", SheetNumber = (doc.elements.Values.OfType<ViewSheet>().Count() + 1).ToString() });
    }

    public class SpatialElementGeometryCalculator
    {
        readonly Document doc;
        public SpatialElementGeometryCalculator(Document doc) : this(doc, new SpatialElementBoundaryOptions()) { }
        /// <summary>
        /// options are ignored; Revit uses them to choose the boundary location of the computed
        /// geometry.
        /// </summary>
        public SpatialElementGeometryCalculator(Document doc, SpatialElementBoundaryOptions options) { this.doc = doc; }
        public SpatialElementGeometryResults CalculateSpatialElementGeometry(SpatialElement e) => new SpatialElementGeometryResults(Solids.SolidOf(e));
    }

    public class SpatialElementGeometryResults
    {
        readonly Solid solid;
        internal SpatialElementGeometryResults(Solid s) { solid = s; }
        public Solid GetGeometry() => solid;
    }

    public class LinkElementId
    {
        public LinkElementId(ElementId id) { HostElementId = id; }
        internal ElementId HostElementId { get; }
        public ElementId LinkedElementId => ElementId.InvalidElementId;
    }

    public class RoofType : ElementType { internal RoofType(Document doc) : base(doc) { } }
    public class MullionType : FamilySymbol { internal MullionType(Document doc) : base(doc) { } }
    public class Ceiling : CeilingAndFloor { internal Ceiling(Document doc) : base(doc) { category = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Ceilings); } }

    public class FaceWall : HostObject
    {
        internal FaceWall(Document doc) : base(doc) { category = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Walls); }
        // only a face of a mass or generic model instance takes a face wall; any other reference throws, as in Revit
        public static FaceWall Create(Document doc, ElementId wallType, WallLocationLine locationLine, Reference faceReference)
        {
            var cat = doc.GetElement(faceReference)?.Category?.Id.IntegerValue;
            if (faceReference?.ElementReferenceType != ElementReferenceType.REFERENCE_TYPE_SURFACE || cat != (int)BuiltInCategory.OST_Mass && cat != (int)BuiltInCategory.OST_GenericModel)
                throw new Exceptions.ArgumentException("The reference is not a face of a mass or generic model instance.");
            return doc.AddElement(new FaceWall(doc) { typeId = wallType });
        }
    }

    public class FailureDefinitionId
    {
        internal FailureDefinitionId(Guid g) { Guid = g; }
        public Guid Guid { get; }
    }

    public partial class FailureMessageAccessor
    {
        internal Guid definition = Guid.Empty;
        public FailureDefinitionId GetFailureDefinitionId() => new FailureDefinitionId(definition);
        /// <summary>
        /// Gives an empty caption, and the next method ignores the resolution type, where Revit
        /// reports and sets the resolution applied to the failure.
        /// </summary>
        public string GetDefaultResolutionCaption() => "";
        public void SetCurrentResolutionType(FailureResolutionType t) { }
    }

    public enum FailureResolutionType { Invalid = -1, Default = 0, DeleteElements = 3, DetachElements = 5, UnlockConstraints = 7 }

    public enum ExternalFileReferenceType { CADLink = 0, DWFMarkup = 1, KeynoteTable = 2, DecalReference = 3, RevitLink = 4, AssemblyCodeTable = 5 }

    public partial class ExternalFileReference
    {
        internal ExternalFileReference(ExternalFileReferenceType t, string path) { ExternalFileReferenceType = t; this.path = path; }
        readonly string path;
        public ExternalFileReferenceType ExternalFileReferenceType { get; }
        public ModelPath GetAbsolutePath() => new ModelPath { Path = path };
    }

    public partial class Element
    {
        /// <summary>
        /// Only a loaded link type counts here; Revit also reports CAD links, keynote tables and
        /// other external file references.
        /// </summary>
        public bool IsExternalFileReference() => this is RevitLinkType t && t.linkedDoc != null;
        public ExternalFileReference GetExternalFileReference() =>
            this is RevitLinkType t && t.linkedDoc != null ? new ExternalFileReference(ExternalFileReferenceType.RevitLink, t.linkedDoc.PathName) : throw new Exceptions.InvalidOperationException("The element is not an external file reference.");
    }

    public static class ExternalFileUtils
    {
        public static ICollection<ElementId> GetAllExternalFileReferences(Document doc) => doc.elements.Values.Where(e => e.IsExternalFileReference()).Select(e => e.Id).ToList();
        public static bool IsExternalFileReference(Document doc, ElementId id) => doc.GetElement(id)?.IsExternalFileReference() ?? false;
        public static ExternalFileReference GetExternalFileReference(Document doc, ElementId id) => doc.GetElement(id).GetExternalFileReference();
    }

    public class DocumentPreviewSettings
    {
        public ElementId PreviewViewId { get; set; } = ElementId.InvalidElementId;
        /// <summary>
        /// Accepts any id; Revit only accepts views that can serve as a preview.
        /// </summary>
        public bool IsViewIdValidForPreview(ElementId id) => true;
    }

    public partial class Document
    {
        readonly DocumentPreviewSettings previewSettings = new DocumentPreviewSettings();
        public DocumentPreviewSettings GetDocumentPreviewSettings() => previewSettings;
    }

    public partial class SaveAsOptions
    {
        public ElementId PreviewViewId { get; set; } = ElementId.InvalidElementId;
    }

    public class BasicFileInfo
    {
        /// <summary>
        /// Fixed value whatever the file; Revit reads the version the file was saved in.
        /// </summary>
        public string Format { get; internal set; } = "2020";
        public static BasicFileInfo Extract(string file)
        {
            if (!System.IO.File.Exists(file)) throw new Exceptions.FileNotFoundException("The file does not exist: " + file);
            return new BasicFileInfo();
        }
    }

    public class BeamSystem : Element { internal BeamSystem(Document doc) : base(doc) { } }
    public class SpatialElementTag : Element
    {
        internal SpatialElementTag(Document doc) : base(doc) { location = new LocationPoint { owner = this }; }
        public XYZ TagHeadPosition { get => ((LocationPoint)location).point; set => ((LocationPoint)location).Point = value; }
        internal bool HasLeader { get; set; }
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    public class Railing : Element { internal Railing(Document doc) : base(doc) { } }
    public class TopRail : Element { internal TopRail(Document doc) : base(doc) { } }
    /// <summary>
    /// Always null; Revit returns the room the tag points to.
    /// </summary>
    public class RoomTag : SpatialElementTag { internal RoomTag(Document doc) : base(doc) { } public Room Room => null; }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public class PipeInsulation : InsulationLiningBase { internal PipeInsulation(Document doc) : base(doc) { } }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public class DuctInsulation : InsulationLiningBase { internal DuctInsulation(Document doc) : base(doc) { } }


    public class DuctSizes : IEnumerable<double>
    {
        internal readonly List<double> sizes = new List<double>();
        public int Count => sizes.Count;
        public DuctSizeIterator GetDuctSizeIterator() => new DuctSizeIterator(sizes.Select(s => new MEPSize(s, s, s, true, true)).ToList());
        public IEnumerator<double> GetEnumerator() => sizes.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => sizes.GetEnumerator();
    }

    public class DuctSizeIterator : IEnumerator<MEPSize>
    {
        readonly IList<MEPSize> items; int i = -1;
        internal DuctSizeIterator(IList<MEPSize> items) { this.items = items; }
        public MEPSize Current => items[i];
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++i < items.Count;
        public void Reset() => i = -1;
        public void Dispose() { }
    }

    public class DuctSizeSettingIterator : IEnumerator<KeyValuePair<DuctShape, DuctSizes>>
    {
        readonly IList<KeyValuePair<DuctShape, DuctSizes>> items; int i = -1;
        internal DuctSizeSettingIterator(IList<KeyValuePair<DuctShape, DuctSizes>> items) { this.items = items; }
        public KeyValuePair<DuctShape, DuctSizes> Current => items[i];
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++i < items.Count;
        public void Reset() => i = -1;
        public void Dispose() { }
    }

    public class DuctSizeSettings : IEnumerable<KeyValuePair<DuctShape, DuctSizes>>
    {
        static readonly Dictionary<Document, DuctSizeSettings> perDoc = new Dictionary<Document, DuctSizeSettings>();
        readonly Dictionary<DuctShape, DuctSizes> table = new Dictionary<DuctShape, DuctSizes>();
        DuctSizeSettings()
        {
            var mm = new[] { 100, 120, 160, 200, 250, 320, 400, 500, 630, 800, 1000, 1250, 1600, 2000 };
            foreach (DuctShape s in Enum.GetValues(typeof(DuctShape))) { var d = new DuctSizes(); d.sizes.AddRange(mm.Select(x => x / 304.8)); table[s] = d; }
        }
        public static DuctSizeSettings GetDuctSizeSettings(Document doc) => perDoc.TryGetValue(doc, out var s) ? s : perDoc[doc] = new DuctSizeSettings();
        public DuctSizes get_Item(DuctShape shape) => table[shape];
        public IEnumerator GetDuctSizeSettingIterator() => new DuctSizeSettingIterator(table.ToList());
        public IEnumerator<KeyValuePair<DuctShape, DuctSizes>> GetEnumerator() => table.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => table.GetEnumerator();
    }

    public partial class DuctSettings : Element
    {
        internal DuctSettings(Document doc) : base(doc) { }
        public static DuctSettings GetDuctSettings(Document doc) => doc.elements.Values.OfType<DuctSettings>().FirstOrDefault() ?? new DuctSettings(doc);
    }
}

namespace Autodesk.Revit.DB
{
    public class InsulationLiningBase : Element
    {
        internal InsulationLiningBase(Document doc) : base(doc) { }
        internal ElementId HostElementId { get; set; } = ElementId.InvalidElementId;
        public double Thickness { get; set; }
    }
}

namespace Autodesk.Revit.DB
{
    public partial class ReferencePlane
    {
        public Reference GetReference() => new Reference(this);
    }

    public class DirectShape : Element
    {
        internal DirectShape(Document doc) : base(doc) { }
        internal readonly List<GeometryObject> shape = new List<GeometryObject>();
        public static DirectShape CreateElement(Document doc, ElementId categoryId)
        {
            var c = doc.Settings.Categories.Of(categoryId.IntegerValue);
            if (c == null || c.CategoryType != CategoryType.Model) throw new Exceptions.ArgumentException("The category is not valid for a DirectShape.");
            return doc.AddElement(new DirectShape(doc) { category = c });
        }
        internal override IEnumerable<XYZ> GeometryPoints() => shape.OfType<Solid>().SelectMany(s => s.vertices).Concat(shape.OfType<Curve>().SelectMany(c => c.Tessellate()));
    }
}
