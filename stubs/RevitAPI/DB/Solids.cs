// Stands in for Revit's solid geometry (Autodesk.Revit.DB): GeometryElement, Solid, Face, PlanarFace, Edge,
// Options, GeometryCreationUtilities. Simplified: every solid is a convex prism with planar faces; an MEP
// curve's solid is its swept box (a 16-sided prism for round sections), a beam's the box of its type's
// section (b wide about its curve, h down from it: top-justified as Revit places beams) along its curve,
// a framing type's the same section 1 ft long on X, any other element's solid is its bounding box.
// Intersection of two solids is tested with separating planes; the intersection filters pass no element type,
// room, space or view-specific element.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Options : APIObject
    {
        public bool ComputeReferences { get; set; }
        public bool IncludeNonVisibleObjects { get; set; }
        public ViewDetailLevel DetailLevel { get; set; } = ViewDetailLevel.Medium;
        public View View { get; set; }
    }

    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        internal readonly List<GeometryObject> items = new List<GeometryObject>();
        public IEnumerator<GeometryObject> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
        public GeometryElement GetTransformed(Transform t)
        {
            var g = new GeometryElement();
            foreach (var o in items) g.items.Add(o is Solid s ? s.Transformed(t) : o is Curve c ? c.CreateTransformed(t) : o);
            return g;
        }
        public BoundingBoxXYZ GetBoundingBox() => BoundingBoxXYZ.Of(items.OfType<Solid>().SelectMany(s => s.vertices));
    }

    public partial class GeometryInstance : GeometryObject
    {
        internal GeometryElement symbolGeometry = new GeometryElement();
        public Transform Transform { get; internal set; } = Transform.Identity;
        public GeometryElement GetInstanceGeometry() => symbolGeometry.GetTransformed(Transform);
        public GeometryElement GetInstanceGeometry(Transform t) => symbolGeometry.GetTransformed(t.Multiply(Transform));
    }

    public class Solid : GeometryObject
    {
        internal readonly List<XYZ> vertices = new List<XYZ>();
        internal readonly List<PlanarFace> faces = new List<PlanarFace>();
        internal Solid() { }
        public FaceArray Faces { get { var a = new FaceArray(); a.Items.AddRange(faces); return a; } }
        public EdgeArray Edges { get { var a = new EdgeArray(); foreach (var f in faces) foreach (var e in f.edges) if (!a.Items.Any(x => x.Same(e))) a.Items.Add(e); return a; } }
        public double Volume
        {
            get
            {
                double v = 0;
                foreach (var f in faces) { var p = f.poly; for (int i = 1; i + 1 < p.Count; i++) v += p[0].DotProduct(p[i].CrossProduct(p[i + 1])); }
                return Math.Abs(v) / 6;
            }
        }
        public BoundingBoxXYZ GetBoundingBox() => BoundingBoxXYZ.Of(vertices);
        internal bool Contains(XYZ p) => faces.All(f => (p - f.Origin).DotProduct(f.FaceNormal) <= 1e-9);
        internal Solid Transformed(Transform t)
        {
            var s = new Solid();
            s.vertices.AddRange(vertices.Select(t.OfPoint));
            foreach (var f in faces) s.faces.Add(new PlanarFace(f.poly.Select(t.OfPoint).ToList(), t.OfVector(f.FaceNormal).Normalize()));
            return s;
        }
        // convex prism: polygon base swept along dir
        internal static Solid Prism(IList<XYZ> basePoly, XYZ dir)
        {
            var s = new Solid();
            var poly = new List<XYZ>();
            foreach (var p in basePoly) if (poly.Count == 0 || (poly[poly.Count - 1].DistanceTo(p) > 1e-6 && poly[0].DistanceTo(p) > 1e-6)) poly.Add(p);
            if (poly.Count < 3)
            {
                // a degenerate section (zero size) becomes a tiny square, so no face or edge has zero length
                XYZ o = poly.Count > 0 ? poly[0] : XYZ.Zero, u = Plane.AnyPerpendicular(dir.Normalize()) * 1e-3, v = dir.Normalize().CrossProduct(u);
                poly = new List<XYZ> { o, o + u, o + u + v, o + v };
            }
            XYZ n = XYZ.Zero;
            for (int i = 0; i < poly.Count; i++) n += poly[i].CrossProduct(poly[(i + 1) % poly.Count]);
            if (n.DotProduct(dir) < 0) poly.Reverse();
            var top = poly.Select(p => p + dir).ToList();
            s.vertices.AddRange(poly); s.vertices.AddRange(top);
            XYZ d = dir.Normalize();
            s.faces.Add(new PlanarFace(Enumerable.Reverse(poly).ToList(), d.Negate()));
            s.faces.Add(new PlanarFace(top, d));
            for (int i = 0; i < poly.Count; i++)
            {
                int j = (i + 1) % poly.Count;
                var quad = new List<XYZ> { poly[i], poly[j], top[j], top[i] };
                s.faces.Add(new PlanarFace(quad, (poly[j] - poly[i]).CrossProduct(d).Normalize()));
            }
            return s;
        }
    }

    public abstract class Face : GeometryObject
    {
        internal List<XYZ> poly = new List<XYZ>();
        internal List<Edge> edges = new List<Edge>();
        public Reference Reference { get; internal set; }
        public double Area
        {
            get { XYZ a = XYZ.Zero; for (int i = 0; i < poly.Count; i++) a += poly[i].CrossProduct(poly[(i + 1) % poly.Count]); return a.GetLength() / 2; }
        }
        public abstract XYZ Evaluate(UV uv);
        public abstract IntersectionResult Project(XYZ point);
        public abstract SetComparisonResult Intersect(Curve curve, out IntersectionResultArray results);
        public SetComparisonResult Intersect(Curve curve) => Intersect(curve, out _);
        internal abstract bool IsInside(UV uv);
        public EdgeArrayArray EdgeLoops { get { var a = new EdgeArrayArray(); var l = new EdgeArray(); l.Items.AddRange(edges); a.Items.Add(l); return a; } }
        public IList<CurveLoop> GetEdgesAsCurveLoops() => new List<CurveLoop> { CurveLoop.Create(edges.Select(e => e.AsCurve()).ToList()) };
        public Mesh Triangulate() => new Mesh(poly);
        public Mesh Triangulate(double levelOfDetail) => new Mesh(poly);
    }

    public class PlanarFace : Face
    {
        internal PlanarFace(List<XYZ> polygon, XYZ normal)
        {
            poly = polygon; FaceNormal = normal; Origin = polygon[0];
            XVector = (polygon[1] - polygon[0]).Normalize(); YVector = normal.CrossProduct(XVector).Normalize();
            for (int i = 0; i < poly.Count; i++) edges.Add(new Edge(poly[i], poly[(i + 1) % poly.Count], this));
        }
        public XYZ FaceNormal { get; }
        public XYZ Origin { get; }
        internal XYZ XVector { get; }
        internal XYZ YVector { get; }
        [Obsolete] public XYZ Normal => FaceNormal;
        public override XYZ Evaluate(UV uv) => Origin + XVector * uv.U + YVector * uv.V;
        UV ToUV(XYZ p) { var d = p - Origin; return new UV(d.DotProduct(XVector), d.DotProduct(YVector)); }
        internal override bool IsInside(UV uv)
        {
            var pts = poly.Select(ToUV).ToList();
            bool pos = false, neg = false;
            for (int i = 0; i < pts.Count; i++)
            {
                double c = (pts[(i + 1) % pts.Count] - pts[i]).CrossProduct(uv - pts[i]);
                if (c > 1e-9) pos = true; else if (c < -1e-9) neg = true;
            }
            return !(pos && neg);
        }
        public override IntersectionResult Project(XYZ point)
        {
            var uv = ToUV(point);
            if (!IsInside(uv)) return null;
            return new IntersectionResult { XYZPoint = Evaluate(uv), UVPoint = uv, Distance = Math.Abs((point - Origin).DotProduct(FaceNormal)) };
        }
        public override SetComparisonResult Intersect(Curve curve, out IntersectionResultArray results)
        {
            results = new IntersectionResultArray();
            foreach (var p in curve.Tessellate().Zip(curve.Tessellate().Skip(1), (a, b) => new[] { a, b }))
            {
                double da = (p[0] - Origin).DotProduct(FaceNormal), db = (p[1] - Origin).DotProduct(FaceNormal);
                if (Math.Abs(da - db) < 1e-12 || da * db > 0) continue;
                XYZ x = p[0] + (p[1] - p[0]) * (da / (da - db));
                if (IsInside(ToUV(x)) && !results.Items.Any(r => r.XYZPoint.IsAlmostEqualTo(x)))
                    results.Items.Add(new IntersectionResult { XYZPoint = x, UVPoint = ToUV(x), Parameter = curve.ProjectRaw(x) });
            }
            return results.Size > 0 ? SetComparisonResult.Overlap : SetComparisonResult.Disjoint;
        }
    }

    public class Edge : GeometryObject
    {
        readonly XYZ a, b; readonly Face face;
        internal Edge(XYZ a, XYZ b, Face face) { this.a = a; this.b = b; this.face = face; }
        internal XYZ Vector => b - a;
        internal bool Same(Edge o) => a.IsAlmostEqualTo(o.a) && b.IsAlmostEqualTo(o.b) || a.IsAlmostEqualTo(o.b) && b.IsAlmostEqualTo(o.a);
        public Curve AsCurve() => Line.CreateBound(a, b);
        public double ApproximateLength => a.DistanceTo(b);
        public XYZ Evaluate(double t) => a + (b - a) * t;
        public IList<XYZ> Tessellate() => new List<XYZ> { a, b };
        public Reference Reference => null;
    }

    public partial class Mesh : GeometryObject
    {
        internal Mesh(IList<XYZ> pts) { Vertices = pts.ToList(); }
        public IList<XYZ> Vertices { get; }
        public int NumTriangles => Math.Max(0, Vertices.Count - 2);
    }

    public class FaceArray : APIObject, IEnumerable
    {
        internal readonly List<Face> Items = new List<Face>();
        public int Size => Items.Count;
        public bool IsEmpty => Items.Count == 0;
        public Face get_Item(int i) => Items[i];
        public void Append(Face f) => Items.Add(f);
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public class EdgeArray : APIObject, IEnumerable
    {
        internal readonly List<Edge> Items = new List<Edge>();
        public int Size => Items.Count;
        public bool IsEmpty => Items.Count == 0;
        public Edge get_Item(int i) => Items[i];
        [System.Runtime.CompilerServices.IndexerName("Indexed")] public Edge this[int i] => Items[i];
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public class EdgeArrayArray : APIObject, IEnumerable
    {
        internal readonly List<EdgeArray> Items = new List<EdgeArray>();
        public int Size => Items.Count;
        public bool IsEmpty => Items.Count == 0;
        public EdgeArray get_Item(int i) => Items[i];
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public static class GeometryCreationUtilities
    {
        public static Solid CreateExtrusionGeometry(IList<CurveLoop> profileLoops, XYZ extrusionDir, double extrusionDist) =>
            Solid.Prism(profileLoops[0].SelectMany(c => c.Tessellate().Take(c.Tessellate().Count - 1)).ToList(), extrusionDir.Normalize() * extrusionDist);
    }

    public enum BooleanOperationsType { Union = 0, Difference = 1, Intersect = 2 }

    internal static class Solids
    {
        // with references (Options.ComputeReferences), each face carries a surface reference to the element, as in Revit
        internal static GeometryElement GeometryOf(Element e, bool references = false)
        {
            var g = new GeometryElement();
            var s = SolidOf(e);
            if (s != null && references)
                foreach (var f in s.faces) f.Reference = new Reference(e) { GeometryObject = f, ElementReferenceType = ElementReferenceType.REFERENCE_TYPE_SURFACE };
            if (s != null) g.items.Add(s);
            if (e is CurveElement ce) g.items.Add(ce.GeometryCurve);
            return g;
        }
        internal static Solid SolidOf(Element e)
        {
            if (e is MEPCurve mc && mc.LineCurve is Line line)
            {
                XYZ d = line.Direction, x = Math.Abs(d.Z) > 0.99 ? mc.Perpendicular : XYZ.BasisZ.CrossProduct(d).Normalize(), y = d.CrossProduct(x);
                var poly = new List<XYZ>();
                XYZ o = line.GetEndPoint(0);
                if (mc.ProfileShape == ConnectorProfileType.Round)
                    for (int i = 0; i < 16; i++) { double a = i * Math.PI / 8; poly.Add(o + x * (mc.DiameterValue / 2 * Math.Cos(a)) + y * (mc.DiameterValue / 2 * Math.Sin(a))); }
                else
                {
                    double w = mc.WidthValue / 2, h = mc.HeightValue / 2;
                    poly.AddRange(new[] { o - x * w - y * h, o + x * w - y * h, o + x * w + y * h, o - x * w + y * h });
                }
                return Solid.Prism(poly, line.GetEndPoint(1) - o);
            }
            if (e is Wall w2 && w2.Location is LocationCurve lc && lc.Curve is Line wl)
            {
                XYZ d = wl.Direction, n = d.CrossProduct(XYZ.BasisZ).Normalize() * (w2.Width / 2), o = wl.GetEndPoint(0), len = wl.GetEndPoint(1) - o;
                return Solid.Prism(new List<XYZ> { o - n, o + n, o + n + len, o - n + len }, new XYZ(0, 0, w2.height));
            }
            if (e is FamilyInstance fi && FramingSolid(fi) is Solid beam) return beam;
            if (e is FamilySymbol fs && fs.FramingSection(out double fb, out double fh)) return Framing(fb, fh, 1);
            var bb = e.get_BoundingBox(null);
            if (bb == null || e is Level || e is View || e is ElementType) return null;
            XYZ mn = bb.Min, mx = bb.Max;
            mx = new XYZ(Math.Max(mx.X, mn.X + 1e-3), Math.Max(mx.Y, mn.Y + 1e-3), Math.Max(mx.Z, mn.Z + 1e-3));
            return Solid.Prism(new List<XYZ> { mn, new XYZ(mx.X, mn.Y, mn.Z), new XYZ(mx.X, mx.Y, mn.Z), new XYZ(mn.X, mx.Y, mn.Z) }, new XYZ(0, 0, mx.Z - mn.Z));
        }
        // a framing member on a line: its type's section swept along the line, in the member's own frame
        internal static Solid FramingSolid(FamilyInstance fi) =>
            fi.Location is LocationCurve lc && fi.Symbol != null && fi.Symbol.FramingSection(out double b, out double h)
                ? Framing(b, h, lc.Curve.GetEndPoint(0).DistanceTo(lc.Curve.GetEndPoint(1))).Transformed(fi.GetTransform()) : null;
        static Solid Framing(double b, double h, double length) =>
            Solid.Prism(new List<XYZ> { new XYZ(0, -b / 2, -h), new XYZ(0, b / 2, -h), new XYZ(0, b / 2, 0), new XYZ(0, -b / 2, 0) }, new XYZ(length, 0, 0));
        // the solid the intersection filters test: none for element types, rooms and spaces (no obstacle, so a room
        // measured is not its own) and view-specific annotation (filled regions, texts), which have no 3D solid in Revit
        internal static Solid PlacedSolidOf(Element e) => e is ElementType || e is SpatialElement || e.ViewSpecific ? null : SolidOf(e);
        internal static bool Intersects(Solid a, Solid b)
        {
            if (a == null || b == null) return false;
            var axes = a.faces.Select(f => f.FaceNormal).Concat(b.faces.Select(f => f.FaceNormal)).Where(n => n.GetLength() > 1e-9).ToList();
            List<XYZ> EdgeDirs(Solid s) => s.Edges.Items.Select(e => e.Vector).Where(v => v.GetLength() > 1e-9).Select(v => v.Normalize()).ToList();
            List<XYZ> ea = EdgeDirs(a), eb = EdgeDirs(b);
            foreach (var x in ea) foreach (var y in eb) { var c = x.CrossProduct(y); if (c.GetLength() > 1e-9) axes.Add(c.Normalize()); }
            foreach (var ax in axes)
            {
                double amin = a.vertices.Min(p => p.DotProduct(ax)), amax = a.vertices.Max(p => p.DotProduct(ax));
                double bmin = b.vertices.Min(p => p.DotProduct(ax)), bmax = b.vertices.Max(p => p.DotProduct(ax));
                if (amax < bmin - 1e-9 || bmax < amin - 1e-9) return false;
            }
            return true;
        }
    }
}

namespace Autodesk.Revit.DB
{
    public static class SolidUtils
    {
        public static Solid CreateTransformed(Solid solid, Transform t) => solid.Transformed(t);
        public static Solid Clone(Solid solid) => solid.Transformed(Transform.Identity);
    }

    // booleans of the stand-in's convex solids: only Intersect is computed (each solid's faces clipped by
    // the other's face planes); Union and Difference fail as a failed Revit boolean does
    public static class BooleanOperationsUtils
    {
        public static Solid ExecuteBooleanOperation(Solid a, Solid b, BooleanOperationsType type)
        {
            if (type != BooleanOperationsType.Intersect) throw new Exceptions.InvalidOperationException("Failed to perform the Boolean operation for the two solids.");
            var r = new Solid();
            foreach (var pair in new[] { (a, b), (b, a) })
                foreach (var f in pair.Item1.faces)
                {
                    var poly = f.poly;
                    foreach (var g in pair.Item2.faces) poly = Clip(poly, g.Origin, g.FaceNormal);
                    if (poly.Count >= 3 && !r.faces.Any(x => x.FaceNormal.IsAlmostEqualTo(f.FaceNormal, 1e-9) && Math.Abs((poly[0] - x.Origin).DotProduct(x.FaceNormal)) < 1e-9))
                    {
                        r.faces.Add(new PlanarFace(poly, f.FaceNormal));
                        foreach (var p in poly) if (!r.vertices.Any(v => v.IsAlmostEqualTo(p, 1e-9))) r.vertices.Add(p);
                    }
                }
            // solids that only touch share no volume: the result is empty, as Revit's
            return r.Volume < 1e-9 ? new Solid() : r;
        }
        static List<XYZ> Clip(List<XYZ> poly, XYZ origin, XYZ normal)
        {
            var res = new List<XYZ>();
            for (int i = 0; i < poly.Count; i++)
            {
                XYZ p = poly[i], q = poly[(i + 1) % poly.Count];
                double dp = (p - origin).DotProduct(normal), dq = (q - origin).DotProduct(normal);
                if (dp <= 1e-12) res.Add(p);
                if (dp < -1e-12 && dq > 1e-12 || dp > 1e-12 && dq < -1e-12) res.Add(p + (q - p) * (dp / (dp - dq)));
            }
            return res;
        }
    }

    public static class InstanceVoidCutUtils
    {
        static readonly HashSet<(Document, int, int)> cuts = new HashSet<(Document, int, int)>();
        public static void AddInstanceVoidCut(Document doc, Element element, Element cuttingInstance)
        {
            doc.Require();
            var key = (doc, element.Id.IntegerValue, cuttingInstance.Id.IntegerValue);
            if (!cuts.Add(key)) throw new Exceptions.ArgumentException("The element is already cut by the instance.");
            element.Changed("geometry", () => cuts.Remove(key));
        }
    }
}
