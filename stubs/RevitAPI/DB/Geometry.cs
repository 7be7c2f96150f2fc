// Stands in for the geometry values of Revit's RevitAPI (Autodesk.Revit.DB): XYZ, UV, Transform, Plane,
// Line, Arc, curve loops, bounding boxes. The values compute for real; the tolerance is Revit's short-curve
// tolerance. Curves other than lines and arcs (splines, ellipses) are approximated by their end points.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class APIObject : IDisposable
    {
        /// <summary>
        /// This stub always gives false. Revit reports true for objects that may not be modified,
        /// such as curves taken from an element's geometry.
        /// </summary>
        public virtual bool IsReadOnly => false;
        /// <summary>
        /// Dispose does nothing in this stub, while Revit's releases the native object behind the
        /// managed wrapper.
        /// </summary>
        public void Dispose() { }
    }

    public class XYZ
    {
        internal const double Eps = 1e-9;
        public XYZ() { }
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        [System.Runtime.CompilerServices.IndexerName("Indexed")] public double this[int i] => i == 0 ? X : i == 1 ? Y : Z;
        public static XYZ Zero => new XYZ(0, 0, 0);
        public static XYZ BasisX => new XYZ(1, 0, 0);
        public static XYZ BasisY => new XYZ(0, 1, 0);
        public static XYZ BasisZ => new XYZ(0, 0, 1);
        public XYZ Add(XYZ o) => new XYZ(X + o.X, Y + o.Y, Z + o.Z);
        public XYZ Subtract(XYZ o) => new XYZ(X - o.X, Y - o.Y, Z - o.Z);
        public XYZ Multiply(double d) => new XYZ(X * d, Y * d, Z * d);
        public XYZ Divide(double d) => new XYZ(X / d, Y / d, Z / d);
        public XYZ Negate() => new XYZ(-X, -Y, -Z);
        public double DotProduct(XYZ o) => X * o.X + Y * o.Y + Z * o.Z;
        public XYZ CrossProduct(XYZ o) => new XYZ(Y * o.Z - Z * o.Y, Z * o.X - X * o.Z, X * o.Y - Y * o.X);
        internal double TripleProduct(XYZ b, XYZ c) => DotProduct(b.CrossProduct(c));
        public double GetLength() => Math.Sqrt(X * X + Y * Y + Z * Z);
        public XYZ Normalize() { double l = GetLength(); return l < Eps ? new XYZ(0, 0, 0) : Divide(l); }
        public double DistanceTo(XYZ o) => Subtract(o).GetLength();
        public bool IsZeroLength() => GetLength() < Eps;
        public bool IsAlmostEqualTo(XYZ o) => IsAlmostEqualTo(o, 1e-9);
        public bool IsAlmostEqualTo(XYZ o, double tolerance) => Math.Abs(X - o.X) <= tolerance && Math.Abs(Y - o.Y) <= tolerance && Math.Abs(Z - o.Z) <= tolerance;
        public double AngleTo(XYZ o)
        {
            double d = GetLength() * o.GetLength();
            if (d < Eps) return 0;
            return Math.Acos(Math.Max(-1, Math.Min(1, DotProduct(o) / d)));
        }
        public double AngleOnPlaneTo(XYZ right, XYZ normal)
        {
            XYZ a = this - normal.Multiply(DotProduct(normal) / normal.DotProduct(normal));
            XYZ b = right - normal.Multiply(right.DotProduct(normal) / normal.DotProduct(normal));
            double ang = Math.Atan2(normal.Normalize().DotProduct(a.CrossProduct(b)), a.DotProduct(b));
            return ang < 0 ? ang + 2 * Math.PI : ang;
        }
        public static XYZ operator +(XYZ a, XYZ b) => a.Add(b);
        public static XYZ operator -(XYZ a, XYZ b) => a.Subtract(b);
        public static XYZ operator -(XYZ a) => a.Negate();
        public static XYZ operator *(XYZ a, double d) => a.Multiply(d);
        public static XYZ operator *(double d, XYZ a) => a.Multiply(d);
        public static XYZ operator /(XYZ a, double d) => a.Divide(d);
        public override string ToString() => $"({X:0.000000000}, {Y:0.000000000}, {Z:0.000000000})";
    }

    public class UV
    {
        public UV() { }
        public UV(double u, double v) { U = u; V = v; }
        public double U { get; }
        public double V { get; }
        public static UV Zero => new UV(0, 0);
        [System.Runtime.CompilerServices.IndexerName("Indexed")] public double this[int i] => i == 0 ? U : V;
        public UV Add(UV o) => new UV(U + o.U, V + o.V);
        public UV Subtract(UV o) => new UV(U - o.U, V - o.V);
        public UV Multiply(double d) => new UV(U * d, V * d);
        public UV Divide(double d) => new UV(U / d, V / d);
        public UV Negate() => new UV(-U, -V);
        public double GetLength() => Math.Sqrt(U * U + V * V);
        public UV Normalize() { double l = GetLength(); return l < XYZ.Eps ? Zero : Divide(l); }
        public double DistanceTo(UV o) => Subtract(o).GetLength();
        public double DotProduct(UV o) => U * o.U + V * o.V;
        public double CrossProduct(UV o) => U * o.V - V * o.U;
        public double AngleTo(UV o) { double a = Math.Atan2(CrossProduct(o), DotProduct(o)); return a < 0 ? a + 2 * Math.PI : a; }
        public bool IsAlmostEqualTo(UV o) => IsAlmostEqualTo(o, 1e-9);
        public bool IsAlmostEqualTo(UV o, double tolerance) => Math.Abs(U - o.U) <= tolerance && Math.Abs(V - o.V) <= tolerance;
        public bool IsZeroLength() => GetLength() < XYZ.Eps;
        public static UV operator +(UV a, UV b) => a.Add(b);
        public static UV operator -(UV a, UV b) => a.Subtract(b);
        public static UV operator -(UV a) => a.Negate();
        public static UV operator *(UV a, double d) => a.Multiply(d);
        public static UV operator *(double d, UV a) => a.Multiply(d);
        public static UV operator /(UV a, double d) => a.Divide(d);
        public override string ToString() => $"({U:0.000000000}, {V:0.000000000})";
    }

    public class Transform : APIObject
    {
        public Transform(Transform source) { Origin = source.Origin; BasisX = source.BasisX; BasisY = source.BasisY; BasisZ = source.BasisZ; }
        Transform() { }
        public XYZ Origin { get; set; } = XYZ.Zero;
        public XYZ BasisX { get; set; } = XYZ.BasisX;
        public XYZ BasisY { get; set; } = XYZ.BasisY;
        public XYZ BasisZ { get; set; } = XYZ.BasisZ;
        public static Transform Identity => new Transform();
        public double Scale => BasisX.GetLength();
        internal double Determinant => BasisX.TripleProduct(BasisY, BasisZ);
        public static Transform CreateTranslation(XYZ v) => new Transform { Origin = v };
        public static Transform CreateRotation(XYZ axis, double angle) => CreateRotationAtPoint(axis, angle, XYZ.Zero);
        public static Transform CreateRotationAtPoint(XYZ axis, double angle, XYZ point)
        {
            XYZ k = axis.Normalize();
            Func<XYZ, XYZ> rot = v => v * Math.Cos(angle) + k.CrossProduct(v) * Math.Sin(angle) + k * (k.DotProduct(v) * (1 - Math.Cos(angle)));
            var t = new Transform { BasisX = rot(XYZ.BasisX), BasisY = rot(XYZ.BasisY), BasisZ = rot(XYZ.BasisZ) };
            t.Origin = point - t.OfVector(point);
            return t;
        }
        public static Transform CreateReflection(Plane plane)
        {
            XYZ n = plane.Normal.Normalize();
            Func<XYZ, XYZ> refl = v => v - n * (2 * n.DotProduct(v));
            var t = new Transform { BasisX = refl(XYZ.BasisX), BasisY = refl(XYZ.BasisY), BasisZ = refl(XYZ.BasisZ) };
            t.Origin = n * (2 * n.DotProduct(plane.Origin));
            return t;
        }
        public XYZ OfVector(XYZ v) => BasisX * v.X + BasisY * v.Y + BasisZ * v.Z;
        public XYZ OfPoint(XYZ p) => Origin + OfVector(p);
        public Transform Multiply(Transform right) => new Transform { Origin = OfPoint(right.Origin), BasisX = OfVector(right.BasisX), BasisY = OfVector(right.BasisY), BasisZ = OfVector(right.BasisZ) };
        public static Transform operator *(Transform a, Transform b) => a.Multiply(b);
        public Transform Inverse
        {
            get
            {
                double det = Determinant;
                XYZ c0 = BasisY.CrossProduct(BasisZ) / det, c1 = BasisZ.CrossProduct(BasisX) / det, c2 = BasisX.CrossProduct(BasisY) / det;
                var t = new Transform { BasisX = new XYZ(c0.X, c1.X, c2.X), BasisY = new XYZ(c0.Y, c1.Y, c2.Y), BasisZ = new XYZ(c0.Z, c1.Z, c2.Z) };
                t.Origin = t.OfVector(Origin).Negate();
                return t;
            }
        }
    }

    public class Plane : Surface
    {
        Plane(XYZ normal, XYZ origin, XYZ xVec)
        {
            Normal = normal.Normalize(); Origin = origin;
            XVec = (xVec ?? AnyPerpendicular(Normal)).Normalize();
            YVec = Normal.CrossProduct(XVec).Normalize();
        }
        public Plane() : this(XYZ.BasisZ, XYZ.Zero, XYZ.BasisX) { }
        public Plane(XYZ normal, XYZ origin) : this(normal, origin, null) { }
        internal static XYZ AnyPerpendicular(XYZ n)
        {
            XYZ a = Math.Abs(n.Z) < 0.9 ? XYZ.BasisZ.CrossProduct(n) : n.CrossProduct(XYZ.BasisX).Negate();
            if (Math.Abs(n.Z) >= 0.9) a = XYZ.BasisY.CrossProduct(n);
            return a.Normalize();
        }
        public XYZ Normal { get; }
        public XYZ Origin { get; }
        public XYZ XVec { get; }
        public XYZ YVec { get; }
        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin) => new Plane(normal, origin, null);
        public static Plane CreateByOriginAndBasis(XYZ origin, XYZ basisX, XYZ basisY) => new Plane(basisX.CrossProduct(basisY), origin, basisX);
        public void Project(XYZ point, out UV uv, out double distance)
        {
            XYZ d = point - Origin;
            uv = new UV(d.DotProduct(XVec), d.DotProduct(YVec));
            distance = Math.Abs(d.DotProduct(Normal));
        }
    }

    public class Surface : APIObject { }

    public class BoundingBoxXYZ : APIObject
    {
        public BoundingBoxXYZ() { }
        internal BoundingBoxXYZ(XYZ min, XYZ max) { Min = min; Max = max; }
        public XYZ Min { get; set; } = XYZ.Zero;
        public XYZ Max { get; set; } = XYZ.Zero;
        public Transform Transform { get; set; } = Transform.Identity;
        public bool Enabled { get; set; } = true;
        internal static BoundingBoxXYZ Of(IEnumerable<XYZ> pts)
        {
            var l = pts.ToList();
            if (l.Count == 0) return null;
            return new BoundingBoxXYZ(new XYZ(l.Min(p => p.X), l.Min(p => p.Y), l.Min(p => p.Z)), new XYZ(l.Max(p => p.X), l.Max(p => p.Y), l.Max(p => p.Z)));
        }
    }

    public class BoundingBoxUV : APIObject
    {
        public BoundingBoxUV(double minU, double minV, double maxU, double maxV) { Min = new UV(minU, minV); Max = new UV(maxU, maxV); }
        public UV Min { get; set; }
        public UV Max { get; set; }
    }

    public class Outline : APIObject
    {
        public Outline(XYZ min, XYZ max) { MinimumPoint = min; MaximumPoint = max; }
        public Outline(Outline o) : this(o.MinimumPoint, o.MaximumPoint) { }
        /// <summary>
        /// MinimumPoint and MaximumPoint are internal here, whereas Revit's Outline exposes both
        /// publicly with a getter and a setter.
        /// </summary>
        internal XYZ MinimumPoint { get; set; }
        internal XYZ MaximumPoint { get; set; }
        public bool IsEmpty => MinimumPoint.X > MaximumPoint.X || MinimumPoint.Y > MaximumPoint.Y || MinimumPoint.Z > MaximumPoint.Z;
        public bool Contains(XYZ p, double tolerance) =>
            p.X >= MinimumPoint.X - tolerance && p.X <= MaximumPoint.X + tolerance && p.Y >= MinimumPoint.Y - tolerance && p.Y <= MaximumPoint.Y + tolerance && p.Z >= MinimumPoint.Z - tolerance && p.Z <= MaximumPoint.Z + tolerance;
        public bool Intersects(Outline o, double tolerance) =>
            MinimumPoint.X <= o.MaximumPoint.X + tolerance && o.MinimumPoint.X <= MaximumPoint.X + tolerance && MinimumPoint.Y <= o.MaximumPoint.Y + tolerance && o.MinimumPoint.Y <= MaximumPoint.Y + tolerance && MinimumPoint.Z <= o.MaximumPoint.Z + tolerance && o.MinimumPoint.Z <= MaximumPoint.Z + tolerance;
    }

    public enum SetComparisonResult { Disjoint = 1, Overlap = 2, Subset = 4, Superset = 8, Equal = 16, LeftEmpty = 32, RightEmpty = 64, BothEmpty = 128 }

    public class IntersectionResult : APIObject
    {
        public XYZ XYZPoint { get; internal set; }
        /// <summary>
        /// UVPoint is internal in this stub, while Revit's IntersectionResult exposes it publicly.
        /// </summary>
        internal UV UVPoint { get; set; }
        public double Parameter { get; internal set; }
        public double Distance { get; internal set; }
    }

    public class IntersectionResultArray : APIObject, IEnumerable
    {
        internal readonly List<IntersectionResult> Items = new List<IntersectionResult>();
        public int Size => Items.Count;
        public bool IsEmpty => Items.Count == 0;
        public IntersectionResult get_Item(int i) => Items[i];
        [System.Runtime.CompilerServices.IndexerName("Indexed")] public IntersectionResult this[int i] => Items[i];
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public abstract class GeometryObject : APIObject
    {
        public int Id { get; internal set; }
    }


    public abstract class Curve : GeometryObject
    {
        protected double p0, p1;
        public bool IsBound { get; protected set; } = true;
        internal abstract XYZ EvaluateRaw(double t);
        protected abstract XYZ DerivativeRaw(double t);
        internal abstract double ProjectRaw(XYZ p);
        protected abstract Curve Make(Transform t);
        protected abstract Curve Copy();
        protected abstract double RawLength(double a, double b);
        public XYZ GetEndPoint(int i) => EvaluateRaw(i == 0 ? p0 : p1);
        public double GetEndParameter(int i) => i == 0 ? p0 : p1;
        public Reference Reference { get; internal set; }
        public double Length => IsBound ? RawLength(p0, p1) : this is Arc ? RawLength(0, 2 * Math.PI) : double.PositiveInfinity;
        public double ApproximateLength => Length;
        public XYZ Evaluate(double parameter, bool normalized) => EvaluateRaw(normalized ? ComputeRawParameter(parameter) : parameter);
        internal double ComputeRawParameter(double normalized) => p0 + (p1 - p0) * normalized;
        internal bool IsInside(double raw) => !IsBound || (raw >= p0 - 1e-9 && raw <= p1 + 1e-9);
        double ClampRaw(double t) => IsBound ? Math.Max(p0, Math.Min(p1, t)) : t;
        public IntersectionResult Project(XYZ point)
        {
            double t = ClampRaw(ProjectRaw(point));
            XYZ q = EvaluateRaw(t);
            double best = q.DistanceTo(point);
            if (IsBound)
                foreach (double e in new[] { p0, p1 })
                    if (EvaluateRaw(e).DistanceTo(point) < best - 1e-12) { t = e; q = EvaluateRaw(e); best = q.DistanceTo(point); }
            return new IntersectionResult { XYZPoint = q, Parameter = t, Distance = best };
        }
        public double Distance(XYZ point) => Project(point).Distance;
        public void MakeBound(double start, double end) { p0 = start; p1 = end; IsBound = true; }
        public void MakeUnbound() { if (this is Arc) { p0 = 0; p1 = 2 * Math.PI; } IsBound = false; }
        public Curve Clone() => Copy();
        public Curve CreateTransformed(Transform t) => Make(t);
        public Curve CreateReversed()
        {
            var pts = new[] { GetEndPoint(1), Evaluate(0.5, true), GetEndPoint(0) };
            if (this is Line) return Line.CreateBound(pts[0], pts[2]);
            if (this is Arc) return Arc.Create(pts[0], pts[2], pts[1]);
            return new NurbSpline(new List<XYZ> { pts[0], pts[2] });
        }
        /// <summary>
        /// For curves other than lines and arcs, the distance and reference vector are ignored and
        /// an unshifted copy comes back. Revit instead returns a curve moved by the given distance.
        /// </summary>
        public Curve CreateOffset(double distance, XYZ referenceVector)
        {
            if (this is Line l)
            {
                XYZ off = l.Direction.CrossProduct(referenceVector).Normalize() * distance;
                return Make(Transform.CreateTranslation(off));
            }
            if (this is Arc a)
            {
                double sign = a.Normal.DotProduct(referenceVector) >= 0 ? 1 : -1;
                var arc = (Arc)a.Copy();
                arc.radius = a.Radius + sign * distance;
                return arc;
            }
            return Copy();
        }
        /// <summary>
        /// Every curve other than a line always gives 17 evenly spaced points here, from normalized
        /// 0 to 1 in steps of 1/16. Revit chooses the point count from a tolerance, so the counts
        /// and positions will differ.
        /// </summary>
        public IList<XYZ> Tessellate()
        {
            int n = this is Line ? 1 : 16;
            return Enumerable.Range(0, n + 1).Select(i => Evaluate((double)i / n, true)).ToList();
        }
        public SetComparisonResult Intersect(Curve other) => Intersect(other, out _);
        // as Revit: the results are given only for an Overlap (null otherwise)
        public SetComparisonResult Intersect(Curve other, out IntersectionResultArray results)
        {
            var r = IntersectCore(other, out results);
            if (r != SetComparisonResult.Overlap) results = null;
            return r;
        }
        SetComparisonResult IntersectCore(Curve other, out IntersectionResultArray results)
        {
            results = new IntersectionResultArray();
            if (this is Line a && other is Line b)
            {
                XYZ d1 = a.Direction, d2 = b.Direction, w = a.Origin - b.Origin;
                XYZ n = d1.CrossProduct(d2);
                if (n.GetLength() < 1e-9)
                {
                    if (ColinearDistance(a, b) > 1e-6) return SetComparisonResult.Disjoint;
                    if (!a.IsBound || !b.IsBound) return SetComparisonResult.Equal;
                    double s0 = a.ProjectRaw(b.GetEndPoint(0)), s1 = a.ProjectRaw(b.GetEndPoint(1));
                    double lo = Math.Max(a.p0, Math.Min(s0, s1)), hi = Math.Min(a.p1, Math.Max(s0, s1));
                    if (hi < lo - 1e-9) return SetComparisonResult.Disjoint;
                    if (hi - lo < 1e-9) { results.Items.Add(new IntersectionResult { XYZPoint = a.EvaluateRaw(lo), Parameter = lo }); return SetComparisonResult.Overlap; }
                    return SetComparisonResult.Equal;
                }
                // closest points of the two lines
                double aa = d1.DotProduct(d1), bb = d1.DotProduct(d2), cc = d2.DotProduct(d2), dd = d1.DotProduct(w), ee = d2.DotProduct(w);
                double den = aa * cc - bb * bb;
                double t1 = (bb * ee - cc * dd) / den, t2 = (aa * ee - bb * dd) / den;
                XYZ q1 = a.Origin + d1 * t1, q2 = b.Origin + d2 * t2;
                if (q1.DistanceTo(q2) > 1e-6) return SetComparisonResult.Disjoint;
                if (!a.IsInside(t1) || !b.IsInside(t2)) return SetComparisonResult.Disjoint;
                results.Items.Add(new IntersectionResult { XYZPoint = q1, Parameter = t1 });
                return SetComparisonResult.Overlap;
            }
            // general case: sample both curves and refine closest points
            var found = new List<XYZ>();
            Curve c1 = this, c2 = other;
            if (c1 is Arc && c2 is Line) { c1 = other; c2 = this; }
            if (c1 is Line ln && c2 is Arc arc)
            {
                foreach (XYZ p in LineArc(ln, arc)) found.Add(p);
            }
            else
            {
                const int n = 200;
                for (int i = 0; i <= n; i++)
                {
                    XYZ p = c1.Evaluate((double)i / n, true);
                    var pr = c2.Project(p);
                    if (pr.Distance < 1e-3)
                    {
                        XYZ q = pr.XYZPoint;
                        for (int k = 0; k < 20; k++) { q = c1.Project(q).XYZPoint; q = c2.Project(q).XYZPoint; }
                        if (c1.Distance(q) < 1e-6 && !found.Any(f => f.DistanceTo(q) < 1e-6)) found.Add(q);
                    }
                }
            }
            foreach (XYZ p in found)
                results.Items.Add(new IntersectionResult { XYZPoint = p, Parameter = ProjectRaw(p) });
            return found.Count == 0 ? SetComparisonResult.Disjoint : SetComparisonResult.Overlap;
        }
        static double ColinearDistance(Line a, Line b) => Math.Min(b.Distance(a.GetEndPoint(0)), Math.Min(b.Distance(a.GetEndPoint(1)), Math.Min(a.Distance(b.GetEndPoint(0)), a.Distance(b.GetEndPoint(1)))));
        static IEnumerable<XYZ> LineArc(Line l, Arc a)
        {
            XYZ n = a.Normal;
            double dn = l.Direction.DotProduct(n);
            var cands = new List<double>();
            if (Math.Abs(dn) > 1e-9)
                cands.Add((a.Center - l.Origin).DotProduct(n) / dn);
            else if (Math.Abs((l.Origin - a.Center).DotProduct(n)) < 1e-6)
            {
                XYZ o = l.Origin - a.Center, d = l.Direction;
                double A = d.DotProduct(d), B = 2 * o.DotProduct(d), C = o.DotProduct(o) - a.Radius * a.Radius;
                double disc = B * B - 4 * A * C;
                if (disc >= -1e-9)
                {
                    disc = Math.Sqrt(Math.Max(0, disc));
                    cands.Add((-B - disc) / (2 * A));
                    if (disc > 1e-9) cands.Add((-B + disc) / (2 * A));
                }
            }
            foreach (double t in cands)
            {
                if (!l.IsInside(t)) continue;
                XYZ p = l.EvaluateRaw(t);
                if (a.Distance(p) < 1e-6) yield return p;
            }
        }
    }

    public class Line : Curve
    {
        XYZ origin, dir;
        Line(XYZ origin, XYZ dir, double a, double b, bool bound) { this.origin = origin; this.dir = dir.Normalize(); p0 = a; p1 = b; IsBound = bound; }
        public XYZ Origin => origin;
        public XYZ Direction => dir;
        public static Line CreateBound(XYZ a, XYZ b)
        {
            if (a.DistanceTo(b) < 0.00256) throw new Exceptions.ArgumentsInconsistentException("Curve length is too small for Revit's tolerance.");
            return new Line(a, b - a, 0, a.DistanceTo(b), true);
        }
        public static Line CreateUnbound(XYZ origin, XYZ direction) => new Line(origin, direction, 0, 0, false);
        internal override XYZ EvaluateRaw(double t) => origin + dir * t;
        protected override XYZ DerivativeRaw(double t) => dir;
        internal override double ProjectRaw(XYZ p) => (p - origin).DotProduct(dir);
        protected override double RawLength(double a, double b) => Math.Abs(b - a);
        protected override Curve Make(Transform t) => new Line(t.OfPoint(origin), t.OfVector(dir), p0 * t.OfVector(dir).GetLength(), p1 * t.OfVector(dir).GetLength(), IsBound);
        protected override Curve Copy() => new Line(origin, dir, p0, p1, IsBound);
    }

    public class Arc : Curve
    {
        XYZ center, xDir, yDir;
        internal double radius;
        Arc(XYZ center, double radius, double a, double b, XYZ xAxis, XYZ yAxis)
        {
            this.center = center; this.radius = radius; xDir = xAxis.Normalize(); yDir = yAxis.Normalize(); p0 = a; p1 = b;
        }
        public XYZ Center => center;
        public double Radius => radius;
        public XYZ Normal => xDir.CrossProduct(yDir).Normalize();
        public static Arc Create(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis) => new Arc(center, radius, startAngle, endAngle, xAxis, yAxis);
        public static Arc Create(Plane plane, double radius, double startAngle, double endAngle) => new Arc(plane.Origin, radius, startAngle, endAngle, plane.XVec, plane.YVec);
        public static Arc Create(XYZ end0, XYZ end1, XYZ pointOnArc)
        {
            XYZ a = end0, b = pointOnArc, c = end1;
            XYZ ab = b - a, ac = c - a, n = ab.CrossProduct(ac);
            if (n.GetLength() < 1e-12) throw new Exceptions.ArgumentException("The points are colinear.");
            XYZ center = a + (n.CrossProduct(ab) * ac.DotProduct(ac) + ac.CrossProduct(n) * ab.DotProduct(ab)) / (2 * n.DotProduct(n));
            double r = center.DistanceTo(a);
            XYZ x = (a - center).Normalize(), nz = n.Normalize(), y = nz.CrossProduct(x);
            var arc = new Arc(center, r, 0, 0, x, y);
            arc.p1 = arc.AngleOf(c);
            return arc;
        }
        internal double AngleOf(XYZ p)
        {
            XYZ d = p - center;
            double ang = Math.Atan2(d.DotProduct(yDir), d.DotProduct(xDir));
            while (ang < p0 - 1e-12) ang += 2 * Math.PI;
            while (ang > p0 + 2 * Math.PI) ang -= 2 * Math.PI;
            return ang;
        }
        internal override XYZ EvaluateRaw(double t) => center + xDir * (radius * Math.Cos(t)) + yDir * (radius * Math.Sin(t));
        protected override XYZ DerivativeRaw(double t) => xDir * (-radius * Math.Sin(t)) + yDir * (radius * Math.Cos(t));
        internal override double ProjectRaw(XYZ p)
        {
            double t = AngleOf(p);
            if (IsBound && t > p1)
            {
                // beyond the end: pick the nearer end's side
                double over = t - p1, under = p0 + 2 * Math.PI - t;
                if (under < over) t -= 2 * Math.PI;
            }
            return t;
        }
        protected override double RawLength(double a, double b) => Math.Abs(b - a) * radius;
        protected override Curve Make(Transform t)
        {
            XYZ x = t.OfVector(xDir), y = t.OfVector(yDir);
            return new Arc(t.OfPoint(center), radius * x.GetLength(), p0, p1, x, y) { IsBound = IsBound };
        }
        protected override Curve Copy() => new Arc(center, radius, p0, p1, xDir, yDir) { IsBound = IsBound };
    }

    // Splines are kept as the polyline through their control points.
    public class NurbSpline : Curve
    {
        internal readonly List<XYZ> pts;
        internal NurbSpline(IList<XYZ> points) { pts = points.ToList(); p0 = 0; p1 = 1; }
        /// <summary>
        /// The weights are ignored, and the control points become the vertices of a polyline. The
        /// curve therefore passes through every control point, unlike a NURBS curve, which in
        /// general does not pass through its inner control points.
        /// </summary>
        public static NurbSpline CreateCurve(IList<XYZ> controlPoints, IList<double> weights) => new NurbSpline(controlPoints);
        double Total => Enumerable.Range(1, pts.Count - 1).Sum(i => pts[i].DistanceTo(pts[i - 1]));
        internal override XYZ EvaluateRaw(double t)
        {
            double target = Math.Max(0, Math.Min(1, t)) * Total;
            for (int i = 1; i < pts.Count; i++)
            {
                double seg = pts[i].DistanceTo(pts[i - 1]);
                if (target <= seg || i == pts.Count - 1) return seg < XYZ.Eps ? pts[i] : pts[i - 1] + (pts[i] - pts[i - 1]) * (Math.Min(target, seg) / seg);
                target -= seg;
            }
            return pts[0];
        }
        protected override XYZ DerivativeRaw(double t) => (EvaluateRaw(Math.Min(1, t + 1e-4)) - EvaluateRaw(Math.Max(0, t - 1e-4))).Normalize() * Total;
        internal override double ProjectRaw(XYZ p)
        {
            double best = 0, bd = double.MaxValue;
            for (int i = 0; i <= 400; i++) { double t = i / 400.0; double d = EvaluateRaw(t).DistanceTo(p); if (d < bd) { bd = d; best = t; } }
            return best;
        }
        protected override double RawLength(double a, double b) => Math.Abs(b - a) * Total;
        protected override Curve Make(Transform t) => new NurbSpline(pts.Select(t.OfPoint).ToList()) { p0 = p0, p1 = p1 };
        protected override Curve Copy() => Make(Transform.Identity);
    }

    public partial class CurveLoop : IEnumerable<Curve>
    {
        readonly List<Curve> curves = new List<Curve>();
        public CurveLoop() { }
        public static CurveLoop Create(IList<Curve> curves) { var l = new CurveLoop(); foreach (var c in curves) l.Append(c); return l; }
        /// <summary>
        /// Append accepts any curve without checks. Revit's CurveLoop.Append, and Create which
        /// builds on it, throws when a curve does not start where the loop's last curve ends.
        /// </summary>
        public void Append(Curve c) => curves.Add(c);
        public void Transform(Transform t) { for (int i = 0; i < curves.Count; i++) curves[i] = curves[i].CreateTransformed(t); }
        public CurveLoop CreateTransformed(Transform t) => Create(curves.Select(c => c.CreateTransformed(t)).ToList());
        public void Flip() { var r = curves.Select(c => c.CreateReversed()).Reverse().ToList(); curves.Clear(); curves.AddRange(r); }
        public IEnumerator<Curve> GetEnumerator() => curves.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => curves.GetEnumerator();
    }

    public class CurveArray : APIObject, IEnumerable
    {
        internal readonly List<Curve> Items = new List<Curve>();
        public int Size => Items.Count;
        public bool IsEmpty => Items.Count == 0;
        public void Append(Curve c) => Items.Add(c);
        public void Insert(Curve c, int i) => Items.Insert(i, c);
        public void Clear() => Items.Clear();
        public Curve get_Item(int i) => Items[i];
        [System.Runtime.CompilerServices.IndexerName("Indexed")] public Curve this[int i] { get => Items[i]; set => Items[i] = value; }
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
        public CurveArrayIterator ForwardIterator() => new CurveArrayIterator(Items);
    }

    public class CurveArrayIterator : IEnumerator
    {
        readonly IList items; int i = -1;
        internal CurveArrayIterator(IList items) { this.items = items; }
        public object Current => items[i];
        public bool MoveNext() => ++i < items.Count;
        public void Reset() => i = -1;
    }
}
