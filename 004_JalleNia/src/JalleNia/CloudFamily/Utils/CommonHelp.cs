/*
 * Static helpers for Revit add-in code. They cover planar geometry on XYZ points and curves
 * (boxes, rotation, polygon areas, offsets, side-of-line tests), tolerance-based double
 * comparisons, MEP size lookups, color and string conversions, HTTP transfers, zip extraction and
 * a login record kept in XML files under Product.InstallLocation. The rectangle helpers chain:
 * GetRotateRectDatas rotates a point set about its GetCenter average with RotatePt and boxes it
 * with GetRect, GetAllNewRectDatas repeats that over sampled angles, and GetMinAreaRect picks the
 * smallest box and rotates its corners back. The login helpers share the static loginValidTime,
 * which GetCurrentMilliseconds rewrites on each call, so GetUserTime calls it before comparing
 * elapsed time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using System.Xml;
using System.IO;
using System.Security.Cryptography;
using System.Net;
using System.Diagnostics;
using System.Windows;
using System.Drawing;
using ICSharpCode.SharpZipLib.Zip;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using JalleNia.CloudFamily.RevitAPI2016;

namespace JalleNia.CloudFamily.Utils
{
    /// <summary>
    /// Holds only static members; the one field whose value changes at run time is loginValidTime.
    /// </summary>
    public class CommonHelp
    {

        /// <summary>
        /// Default tolerance for the two-argument comparison overloads and IsParallel; for example
        /// GreaterThan(1.0 + 1e-10, 1.0) is false because the difference does not exceed 1e-9.
        /// </summary>
        public const double _epsDouble = 1e-9;

        /// <summary>
        /// Login lifetime in milliseconds, compared in GetUserTime. GetCurrentMilliseconds
        /// overwrites it with a six-day span (518,400,000 ms) on every call, and both GetUserTime
        /// and WriteUserInfo call that first, so the initial value is not what those comparisons
        /// see.
        /// </summary>
        private static long loginValidTime = 86400;

        /// <summary>
        /// Its UTF-16 bytes serve as both DES key and IV in Encrypt and Decrypt; DES needs exactly
        /// 8 bytes, so the text must be four characters, or both methods hit their catch and return
        /// their input unchanged.
        /// </summary>
        private static string desKey = "XXXX";

        /// <summary>
        /// Inverse of XYZToString: splits on '+' and parses the first three parts with the current
        /// culture, so "1.5+2+0" becomes (1.5, 2, 0). Null or empty input gives null, and fewer
        /// than three parts throws IndexOutOfRangeException.
        /// </summary>
        public static XYZ StringToXYZ(string value)
        {
            XYZ pt = null;
            if (string.IsNullOrEmpty(value))
                return pt;
            string[] arrvalues = value.Split('+');
            double x = Convert.ToDouble(arrvalues[0]);
            double y = Convert.ToDouble(arrvalues[1]);
            double z = Convert.ToDouble(arrvalues[2]);
            pt = new XYZ(x, y, z);
            return pt;
        }

        /// <summary>
        /// Joins the three coordinates with '+' using culture-dependent ToString, producing the
        /// format StringToXYZ reads back.
        /// </summary>
        public static string XYZToString(XYZ xyz)
        {
            string str = "";
            string strX = xyz.X.ToString();
            string strY = xyz.Y.ToString();
            string strZ = xyz.Z.ToString();
            str = strX + "+" + strY + "+" + strZ;
            return str;
        }

        /// <summary>
        /// 寻找最小外接矩形算法
        /// </summary>
        /// <param name="pts"></param>
        static List<Curve> BoundingBox(List<XYZ> pts)
        {
            // Starts each bound at the opposite extreme so the first point always replaces it; Z
            // is ignored and the box lies at Z = 0.
            double minX = double.MaxValue;
            double maxX = double.MinValue;
            double minY = double.MaxValue;
            double maxY = double.MinValue;

            foreach (XYZ item in pts)
            {
                if (item.X < minX)
                    minX = item.X;
                if (item.X > maxX)
                    maxX = item.X;
                if (item.Y < minY)
                    minY = item.Y;
                if (item.Y > maxY)
                    maxY = item.Y;
            }
            // Corners go (minX,minY) → (minX,maxY) → (maxX,maxY) → (maxX,minY), so the four lines
            // form a closed loop in that order.
            XYZ p1 = new XYZ(minX, minY, 0);
            XYZ p2 = new XYZ(minX, maxY, 0);
            XYZ p3 = new XYZ(maxX, maxY, 0);
            XYZ p4 = new XYZ(maxX, minY, 0);
            Curve ln1 = Autodesk.Revit.DB.Line.CreateBound(p1, p2);
            Curve ln2 = Autodesk.Revit.DB.Line.CreateBound(p2, p3);
            Curve ln3 = Autodesk.Revit.DB.Line.CreateBound(p3, p4);
            Curve ln4 = Autodesk.Revit.DB.Line.CreateBound(p4, p1);

            return new List<Curve>() { ln1, ln2, ln3, ln4 };
        }

        /// <summary>
        /// 计算点集中心点
        /// </summary>
        /// <param name="pts"></param>
        /// <returns></returns>
        public static XYZ GetCenter(List<XYZ> pts)
        {
            // Plain average of the vertex X and Y values, with Z forced to 0; for (0,0), (4,0),
            // (4,2) it returns (8/3, 2/3). This is not the area centroid, and an empty list gives
            // 0/0, which is NaN.
            double x = 0;
            double y = 0;
            foreach (XYZ pt in pts)
            {
                x += pt.X;
                y += pt.Y;
            }
            return new XYZ(x / pts.Count(), y / pts.Count(), 0);
        }

        /// <summary>
        /// 使点集绕中心旋转
        /// </summary>
        /// <param name="inpt"></param>
        /// <param name="centerPt"></param>
        /// <param name="theta"></param>
        /// <returns></returns>
        public static XYZ RotatePt(XYZ inpt, XYZ centerPt, double theta)
        {
            double x = inpt.X;
            double y = inpt.Y;
            double cx = centerPt.X;
            double cy = centerPt.Y;
            // Converts degrees to radians and then rotates counter-clockwise about centerPt in the
            // XY plane, dropping Z. Example: (2,1) about (1,1) by 90 gives dx = 1, dy = 0, so newx
            // ≈ 1 and newy ≈ 2, i.e. about (1,2).
            double hd = theta / 180 * 3.1415926;
            //点旋转后新的坐标点
            double newx = (x - cx) * Math.Cos(hd) - (y - cy) * Math.Sin(hd) + cx;
            double newy = (x - cx) * Math.Sin(hd) + (y - cy) * Math.Cos(hd) + cy;
            return new XYZ(newx, newy, 0);

        }

        /// <summary>
        /// 获取最小外接矩形的四点坐标
        /// </summary>
        /// <param name="inpts"></param>
        /// <returns></returns>
        public static List<XYZ> GetRect(List<XYZ> inpts)
        {
            // Returns the axis-aligned box corners in the order top-left, top-right, bottom-right,
            // bottom-left, so indices 0 and 2 are opposite corners; GetRotateRectDatas relies on
            // that for its area. An empty list returns null.
            List<XYZ> newPonit = new List<XYZ>();
            int Length = inpts.Count();
            if (Length == 0) return null;
            List<double> lstX = new List<double>();
            List<double> lstY = new List<double>();
            for (int i = 0; i < Length; i++)
            {
                lstX.Add(inpts[i].X);
                lstY.Add(inpts[i].Y);
            }
            XYZ p1 = new XYZ(lstX.Min(), lstY.Max(), 0);
            XYZ p2 = new XYZ(lstX.Max(), lstY.Max(), 0);
            XYZ p3 = new XYZ(lstX.Max(), lstY.Min(), 0);
            XYZ p4 = new XYZ(lstX.Min(), lstY.Min(), 0);
            newPonit.Add(p1);
            newPonit.Add(p2);
            newPonit.Add(p3);
            newPonit.Add(p4);
            return newPonit;
        }

        /// <summary>
        /// True only when val1 exceeds val2 by more than eps; a difference equal to eps counts as
        /// not greater.
        /// </summary>
        public static bool GreaterThan(double val1, double val2, double eps)
        {
            //根据传递过来的检测精度判断大小
            return (val1 - val2 > eps);
        }


        /// <summary>
        /// String类 集合合并成一个String(不加分隔符)
        /// </summary>
        /// <param name="lstInput"></param>
        /// <returns></returns>
        public static string MergeListString(List<string> lstInput)
        {
            // Concatenates in list order with no separator and skips null entries; an empty list
            // gives an empty string.
            StringBuilder sb = new StringBuilder();
            foreach (var v in lstInput)
            {
                if (v == null)
                    continue;
                sb.Append(v);
            }
            return sb.ToString();
        }

        /// <summary>
        /// 去除空格及空白
        /// </summary>
        /// <param name="inputStr"></param>
        /// <returns></returns>
        public static string RemoveSpace(string inputStr)
        {
            // char.IsWhiteSpace also removes tabs, line breaks and other Unicode spaces, not only
            // the space character; null input throws.
            string s = string.Empty;
            for (int i = 0; i < inputStr.Length; i++)
            {
                if (!char.IsWhiteSpace(inputStr[i]))
                    s += (inputStr[i].ToString());
            }
            return s;
        }

        public static List<RectData> GetAllNewRectDatas(List<XYZ> inpts)
        {
            List<RectData> rects = new List<RectData>();
            // Samples 19 angles, 0, 5, … 90 degrees. A box turned by 90 degrees has the same area
            // as the unturned one, so this range covers every orientation at 5-degree resolution.
            for (int i = 0; i <= 90; i += 5)
            {
                rects.Add(GetRotateRectDatas(inpts, i));
            }
            return rects;

        }

        /// <summary>
        /// 通过面积判断最小外接矩形
        /// </summary>
        /// <param name="polygons"></param>
        /// <returns></returns>
        public static RectData GetMinAreaRect(List<RectData> polygons)
        {
            // Starts from 100,000,000, so a list whose every area reaches that value leaves index
            // at 0. The strict comparison keeps the first of equal areas, and an empty list throws
            // when polygons[0] is read.
            double min = 0.1e9;
            int index = 0;
            for (int i = 0; i < polygons.Count(); i++)
            {
                if (min > polygons[i].area)
                {
                    min = polygons[i].area;
                    index = i;
                }
            }
            RectData data = new RectData();
            data = polygons[index];
            XYZ center = GetCenter(data.boundary);
            List<XYZ> pts = new List<XYZ>();
            foreach (XYZ pt in data.boundary)
            {
                // The chosen boundary was boxed in the rotated frame; rotating each corner by
                // -theta about the original centre puts the box back around the untouched points.
                // A box found at 30 degrees comes back turned -30 degrees.
                XYZ pt1 = RotatePt(pt, data.center, -data.theta);
                pts.Add(pt1);
            }
            // The result carries the stored centre, area and angle, but a boundary that is now in
            // the original coordinate frame.
            RectData rect = new RectData()
            {
                center = data.center,
                area = data.area,
                theta = data.theta,
                boundary = pts
            };
            return rect;
        }

        //获取构件点集最大旋转的外接矩形
        public static RectData GetRotateRectDatas(List<XYZ> inpts, double theta)
        {
            //求构件中心点
            XYZ center = GetCenter(inpts);
            // Every point is rotated about the shared average centre, so all sampled angles turn
            // the shape about the same pivot and their areas can be compared.
            List<XYZ> newPts = new List<XYZ>();
            //生成构件旋转之后的点集
            for (int i = 0; i < inpts.Count(); i++)
            {
                XYZ pt1 = RotatePt(inpts[i], center, theta);
                newPts.Add(pt1);
            }
            // Example: the square (0,0), (2,0), (2,2), (0,2) has centre (1,1); at 45 degrees its
            // corners reach ±√2 on each axis, so the box is 2√2 wide and the area is 8. At 0
            // degrees the area is 4, so GetMinAreaRect picks 0.
            List<XYZ> rotateBox = GetRect(newPts);
            //计算每个外接矩形的面积
            double x = rotateBox[0].X - rotateBox[2].X;
            double y = rotateBox[0].Y - rotateBox[2].Y;
            RectData rect = new RectData()
            {
                area = Math.Abs(y * x),
                center = center,
                theta = theta,
                boundary = rotateBox
            };
            return rect;
        }

        /// <summary>
        /// Degrees to radians: 180 returns π and 90 returns π/2.
        /// </summary>
        public static double AngleToHd(double angle)
        {
            return Math.PI * angle / 180;
        }

        /// <summary>
        /// Fan-triangulates from points[0] and sums cross products (shoelace). Example: the square
        /// (0,0), (2,0), (2,2), (0,2) gives 4 + 4 = 8, and half of that is an area of 4. The result
        /// is always non-negative.
        /// </summary>
        public static double CalArea(List<XYZ> points)
        {
            int count = points.Count;
            // A closing vertex equal under == to the first is left out of the count, so it adds no
            // degenerate triangle; an empty list throws in First().
            if (points.First() == points.Last())
            {
                count--;
            }
            // Fewer than three distinct vertices enclose nothing, so the area is 0.
            if (count < 3) return 0;
            double S = 0;
            for (int i = 1; i < count - 1; i++)
            {
                int j = i + 1;
                S += ((points[i].X - points[0].X) * (points[j].Y - points[0].Y) - (points[j].X - points[0].X) * (points[i].Y - points[0].Y));
            }
            if (Math.Abs(S) > 0)
            {
                return Math.Abs(S / 2.0);
            }
            return 0;
        }

        /// <summary>
        /// 计算交点
        /// </summary>
        /// <returns></returns>
        public static XYZ CaculateIntersection(Autodesk.Revit.DB.Face face, Curve curve)
        {
            // Returns only the first intersection Revit reports, or null when the face and curve
            // are disjoint or the result array is empty.
            XYZ point = null;

            IntersectionResultArray m_curveIntersectionResults = new IntersectionResultArray();
            // The out argument replaces the array created above, so that instance is never read.
            var result = face.Intersect(curve, out m_curveIntersectionResults);
            if (result != SetComparisonResult.Disjoint)
            {
                if (!m_curveIntersectionResults.IsEmpty)
                {
                    point = m_curveIntersectionResults[0].XYZPoint;
                }

            }
            return point;
        }

        /// <summary>
        /// 判断点是否在曲线上的
        /// </summary>
        /// <param name="inputCurve"></param>
        /// <param name="inputPoint"></param>
        /// <param name="ifBound"></param>
        /// <returns></returns>
        public static bool IfPointOnCurve(Autodesk.Revit.DB.Curve inputCurve, Autodesk.Revit.DB.XYZ inputPoint, bool ifBound = true)
        {
            // The point counts as on the curve only when its distance to the curve's own
            // projection and to the projection on an unbounded copy are both within 0.001.
            if (null == inputCurve || null == inputPoint) { return false; }
            Curve _CloneCurve = inputCurve.Clone();
            // Projection on a bound curve stops at the ends, while the unbounded copy measures
            // distance to the full carrier line. Example: for the line from (0,0,0) to (10,0,0)
            // and the point (12,0,0), the unbounded distance is 0 but the bound projection is
            // (10,0,0), 2 away, so the method returns false.
            if (_CloneCurve.IsBound) { _CloneCurve.MakeUnbound(); }//变换成无限曲线..相交检测需要
            XYZ _Pt1 = inputCurve.Project(inputPoint).XYZPoint;
            XYZ _Pt2 = _CloneCurve.Project(inputPoint).XYZPoint;

            double _Distance1 = _Pt1.DistanceTo(inputPoint);
            double _Distance2 = _Pt2.DistanceTo(inputPoint);
            double _Eps = 1 / Math.Pow(10, 3);//精度
            // Lessthan_Or_Equal adds its own 1e-9 slack, so a distance of 0.001 + 5e-10 still
            // passes.
            if (Lessthan_Or_Equal(_Distance1, _Eps) && Lessthan_Or_Equal(_Distance2, _Eps))
            {
                return true;
            }
            return false;
        }

        public static double GetPrecision(int nDegree)
        {
            // Turns a count of decimal places into a tolerance: 3 gives 0.001.
            return 1 / Math.Pow(10, nDegree);
        }

        /// <summary>
        /// 比较浮点数大小,val1是否小于val2
        /// val1 < val2,则返回true
        /// </summary>
        /// <param name="val1"></param>
        /// <param name="val2"></param>
        /// <param name="eps">精度</param>
        /// <returns></returns>
        public static bool LessThan(double val1, double val2, double eps)
        {
            // True only when val1 is below val2 by more than eps.
            return (val1 - val2 < -eps);
        }

        /// <summary>
        /// 比较浮点数大小，是否相等
        /// 相等则返回true
        /// </summary>
        /// <param name="val1"></param>
        /// <param name="val2"></param>
        /// <param name="eps">精度</param>
        /// <returns></returns>
        public static bool IsEqual(double val1, double val2, double eps)
        {
            // True when the values differ by at most eps in either direction; IsEqual(1.0005, 1.0,
            // 0.001) is true.
            return !LessThan(val1, val2, eps) && !LessThan(val2, val1, eps);
        }

        public static bool Lessthan_Or_Equal(double val1, double val2)
        {
            // Also true when val1 exceeds val2 by up to 1e-9, because only a larger excess counts
            // as greater.
            return !GreaterThan(val1, val2);
        }

        /// <summary>
        /// 比较浮点数大小,val1是否大于val2
        /// val1 > val2,则返回true
        /// </summary>
        /// <param name="val1"></param>
        /// <param name="val2"></param>
        /// <returns></returns>
        public static bool GreaterThan(double val1, double val2)
        {
            // Same test as the three-argument overload with the fixed 1e-9 tolerance.
            return (val1 - val2 > _epsDouble);
        }

        /// <summary>
        /// 比较浮点数大小，是否相等
        /// 相等则返回true
        /// </summary>
        /// <param name="val1"></param>
        /// <param name="val2"></param>
        /// <returns></returns>
        public static bool IsEqual(double val1, double val2)
        {
            // True when |val1 - val2| ≤ 1e-9.
            return !LessThan(val1, val2) && !LessThan(val2, val1);
        }
        /// <summary>
        /// 比较浮点数大小,val1是否小于val2
        /// val1 < val2,则返回true
        /// </summary>
        /// <param name="val1"></param>
        /// <param name="val2"></param>
        /// <returns></returns>
        public static bool LessThan(double val1, double val2)
        {
            // Fixed-tolerance form: true only when val1 is more than 1e-9 below val2.
            return (val1 - val2 < -_epsDouble);
        }

        public static string getNewRGB(byte R)
        {
            string newRGB = "";
            // Left-pads a byte to three digits: 7 gives "007", 42 gives "042", 200 gives "200". A
            // byte never exceeds 255, so exactly one branch assigns the result.
            if (R <= 9)
            {
                newRGB = "00" + R.ToString();
            }
            else if (R <= 99 && R >= 10)
            {
                newRGB = "0" + R.ToString();
            }
            if (R >= 100)
            {
                newRGB = R.ToString();
            }
            return newRGB;
        }

        /// <summary>
        /// 获取对应颜色的Int类型
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static int GetIntAboutColor(System.Drawing.Color color)
        {
            int colorInt = 0;
            int r = Convert.ToInt32(color.R);
            int g = Convert.ToInt32(color.G);
            int b = Convert.ToInt32(color.B);
            // Packs red into the lowest byte, then green, then blue: R = 255 alone gives 255, and
            // B = 255 alone gives 16,711,680 (0xFF0000). There is no alpha byte.
            colorInt = (b << 16) + (g << 8) + r;
            return colorInt;
        }

        /// <summary>
        /// 获取到颜色的rgb属性 Color类型
        /// </summary>
        /// <param name="rgb"></param>
        /// <returns></returns>
        public static System.Drawing.Color getColor(string rgb)
        {
            System.Drawing.Color color = new System.Drawing.Color();
            // Expects at least four space-separated tokens, ignores the first and reads R, G and B
            // from tokens 1 to 3, so "x 10 20 30" gives (10,20,30). The literal text "null" gives
            // white. Missing tokens throw, and a value outside 0–255 makes FromArgb throw
            // ArgumentException.
            if (rgb != "null")
            {
                color = System.Drawing.Color.FromArgb(int.Parse(rgb.Split(' ').ElementAt(1)), int.Parse(rgb.Split(' ').ElementAt(2)), int.Parse(rgb.Split(' ').ElementAt(3)));
            }
            else
            {
                color = System.Drawing.Color.FromArgb(255, 255, 255);
            }
            return color;
        }

        /// <summary>
        /// 初始化Z轴为0
        /// </summary>
        /// <param name="lines"></param>
        /// <returns></returns>
        public static LineExtend SetZeroLine(Autodesk.Revit.DB.Line lines)
        {
            // Copies the curve's endpoints into a LineExtend and returns a second LineExtend whose
            // two ends are flattened to Z = 0 by SetZValue.
            LineExtend ls = new LineExtend(lines.GetEndPoint(0), lines.GetEndPoint(1));
            XYZ p0 = SetZValue(ls.StartPoint);
            XYZ p1 = SetZValue(ls.EndPoint);
            return new LineExtend(p0, p1);
        }

        public static bool LeftOfLine(LineExtend line, XYZ p, bool bl)
        {
            try
            {
                // Work in plan: the point and the line are flattened, and the line is made
                // unbounded so a point beyond its ends still projects onto it.
                p = SetZValue(p);
                LineExtend ls = new LineExtend(line.StartPoint, line.EndPoint);
                ls = SetZeroLine(ls.Line);
                ls.MakeUnBound();
                XYZ p1 = ls.GetProject(p);
                if (p1 == null)
                {
                    return false;
                }
                XYZ p2 = SetZValue(line.StartPoint);
                XYZ p3 = SetZValue(line.EndPoint);
                System.Collections.Generic.IList<XYZ> pts1 = new System.Collections.Generic.List<XYZ>();
                pts1.Add(p2);
                pts1.Add(p3);
                System.Collections.Generic.IList<XYZ> pts12 = new System.Collections.Generic.List<XYZ>();

                // The distance from the point to the line sets how far OffsetCurve moves a copy of
                // the line. With two points it moves the line against its left normal (-dy, dx),
                // i.e. to the right of start→end.
                double distance = p1.DistanceTo(p);
                OffsetCurve(pts1, distance, out pts12);

                LineExtend ls1 = new LineExtend(pts12[0], pts12[1]);
                ls1.MakeUnBound();
                XYZ p4 = ls1.GetProject(p);
                // If the point lies on the right-shifted copy it was on the right, so the result
                // is false. Example: for the line (0,0)→(10,0), the point (5,-3) lies on the copy
                // at y = -3 and gives false, while (5,3) is 6 from that copy and gives true.
                // Points within 0.0005 of the line also give false.
                if (p4.DistanceTo(p) < 0.001)
                {
                    return false;
                }
                return true;
            }
            catch
            {
                // Any exception, including a failed projection or an offset that yields fewer than
                // two points, reports the point as not left.
                return false;
            }
        }

        /// <summary>
        /// 获取一个list的最长距离集合
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        public static List<XYZ> GetFarestTwoPoints(List<XYZ> points)
        {
            // Checks every pair, so the cost grows with n². Only a strictly larger distance
            // replaces the stored pair, so the first farthest pair wins. Fewer than two points, or
            // all points coincident, return two copies of XYZ.Zero.
            List<XYZ> newpts = new List<XYZ>();
            double dis = 0;
            XYZ start = XYZ.Zero;
            XYZ end = XYZ.Zero;
            for (int i = 0; i < points.Count - 1; i++)
            {
                for (int j = i + 1; j < points.Count; j++)
                {
                    if (points[i].DistanceTo(points[j]) > dis)
                    {
                        dis = points[i].DistanceTo(points[j]);
                        start = points[i];
                        end = points[j];
                    }
                }
            }
            newpts.Add(start);
            newpts.Add(end);
            return newpts;
        }

        /// <summary>
        /// 根据不同的构件获取他的偏移值
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        public static double GetOffsetH(Element elem)
        {
            // Fallback for element types not matched below. The checks are separate ifs, but Pipe,
            // Duct, CableTray and Conduit are different classes, so at most one of them applies.
            double offset_Value = 0.6561679790026247;
            if (elem is Pipe)
            {
                // Half the pipe diameter in internal feet.
                offset_Value = getPipeDiameter(elem as Pipe) / 2;
            }
            if (elem is Duct)
            {
                offset_Value = getDuctWidth(elem as Duct) / 2;
            }
            if (elem is CableTray)
            {
                // The tray width is parsed from its millimetre display text, converted to feet and
                // halved; a width of "300 mm" gives 300 / 304.8 / 2 ≈ 0.492.
                offset_Value = getCableTrayWidthorHeight(elem, true) / 304.8 / 2;
            }
            if (elem is Conduit)
            {
                // Conduits use the full diameter parameter value, not half of it.
                offset_Value = (elem as Conduit).get_Parameter(BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM).AsDouble();
            }
            return offset_Value;
        }

        /// <summary>
        /// 根据不同的构件获取他的偏移值
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        public static double GetOffsetS(Element elem)
        {
            // Same dispatch as GetOffsetH but for the other cross-section direction: duct and tray
            // height instead of width. Pipes and conduits give the same values in both methods.
            double offset_Value = 0.6561679790026247;
            if (elem is Pipe)
            {
                offset_Value = getPipeDiameter(elem as Pipe) / 2;
            }
            if (elem is Duct)
            {
                offset_Value = getDuctHeight(elem as Duct) / 2;
            }
            if (elem is CableTray)
            {
                offset_Value = getCableTrayWidthorHeight(elem, false) / 304.8 / 2;
            }
            if (elem is Conduit)
            {
                offset_Value = (elem as Conduit).get_Parameter(BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM).AsDouble();
            }
            return offset_Value;
        }

        /// <summary>
        /// 计算管道的直径
        /// </summary>
        /// <param name="pipe"></param>
        /// <returns></returns>
        public static double getPipeDiameter(Pipe pipe)
        {
            // The built-in parameter is stored in Revit's internal feet.
            return RevitVersionExtension.GetParameter(pipe, BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).AsDouble();
        }

        /// <summary>
        /// 计算风管的大小
        /// </summary>
        /// <param name="duct"></param>
        /// <returns></returns>
        public static double getDuctHeight(Duct duct)
        {
            return RevitToolsHelp.GetDuctHeightorDiameter(duct);
        }

        /// <summary>
        /// 计算风管的大小
        /// </summary>
        /// <param name="duct"></param>
        /// <returns></returns>
        public static double getDuctWidth(Duct duct)
        {
            return RevitToolsHelp.GetDuctWidthorDiameter(duct);
        }

        /// <summary>
        /// 计算桥架的高度 和宽度
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="bl"></param>
        /// <returns></returns>
        public static double getCableTrayWidthorHeight(Element elem, bool bl)
        {
            // Both parameters are read before the branch, so each must exist even though only one
            // is used. AsValueString follows the project display units; only an "mm" suffix is
            // stripped, and any other unit text makes double.Parse throw FormatException.
            string val1 = elem.GetParameter(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM).AsValueString();
            string val2 = elem.GetParameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM).AsValueString();
            if (bl)
            {
                if (val1.Contains("mm")) val1 = val1.Replace("mm", "");
                // Trailing whitespace left after removing "mm" is accepted by double.Parse's
                // default number style.
                return double.Parse(val1);
            }
            else
            {
                if (val2.Contains("mm")) val2 = val2.Replace("mm", "");
                return double.Parse(val2);
            }

        }


        /// <summary>
        /// 判断两个XYZ的XYZ是否小于
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        public static bool IsLessThan(XYZ p1, XYZ p2)
        {
            // Strict on all three axes: one equal coordinate makes the result false.
            return p1.X < p2.X && p1.Y < p2.Y && p1.Z < p2.Z;
        }

        /// <summary>
        /// 判断两个XYZ的XYZ是否大于
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns></returns>  
        public static bool IsBiggerThan(XYZ p1, XYZ p2)
        {
            // Strict component-wise greater-than, mirroring IsLessThan.
            return p1.X > p2.X && p1.Y > p2.Y && p1.Z > p2.Z;
        }

        /// <summary>
        /// 毫米单位
        /// </summary>
        public static double MMToFeet(double value)
        {
            // 304.8 millimetres make one foot, so 609.6 returns 2.
            return value / 304.8;
        }
        /// <summary>
        /// 英尺单位
        /// </summary>
        public static double FeetToMM(double value)
        {
            return value * 304.8;
        }

        /// <summary>
        /// 改变z轴的值
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="z"></param>
        /// <returns></returns>
        public static XYZ SetZValue(XYZ pt, double z = 0)
        {
            // Returns a new point; the input is unchanged, and z defaults to 0.
            return new XYZ(pt.X, pt.Y, z);
        }

        /// <summary>
        /// 判断点是否轨迹线的右边
        /// </summary>
        /// <param name="pipeline"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        public static bool judgePointIsAnotherLine(Autodesk.Revit.DB.Line pipeline, XYZ point)
        {
            // The result does not depend on which endpoint comes first. For a horizontal line the
            // point must be above it, for a vertical line its X must be greater, and for a sloped
            // line it must be above the line through the endpoints. A point exactly on the line
            // gives false.
            bool isrightBool = false;
            XYZ linepoint1 = pipeline.GetEndPoint(0);
            XYZ linepoint2 = pipeline.GetEndPoint(1);
            Autodesk.Revit.DB.Line line = Autodesk.Revit.DB.Line.CreateBound(linepoint1, linepoint2);
            if (Math.Abs(linepoint1.Y - linepoint2.Y) < 0.000001)
            {
                if (point.Y > linepoint1.Y)
                    isrightBool = true;
                else if (point.Y < linepoint1.Y)
                    isrightBool = false;
            }
            else if (Math.Abs(linepoint1.X - linepoint2.X) < 0.0000001)
            {
                if (linepoint1.X > point.X)
                    isrightBool = false;
                else if (linepoint1.X < point.X)
                    isrightBool = true;
            }
            else if (linepoint1.Y != linepoint2.Y && linepoint1.X != linepoint2.X)
            {
                // Both slope branches run the same test; they only keep out a slope whose value
                // lies exactly on the 1e-6 threshold.
                if (lookForK(linepoint1, linepoint2) < 0.000001)
                {
                    isrightBool = isAnotherSite(linepoint1, linepoint2, point);
                }
                else if (lookForK(linepoint1, linepoint2) > 0.000001)
                {
                    isrightBool = isAnotherSite(linepoint1, linepoint2, point);
                }

            }
            return isrightBool;
        }

        /// <summary>
        /// 点是否在另外一个点的右边
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        public static bool isAnotherSite(XYZ p1, XYZ p2, XYZ point)
        {
            bool b = false;
            double d = lookForK(p1, p2);
            // Compares the point against y = p1.Y + k(x - p1.X). Example: p1 (0,0), p2 (2,2) gives
            // k = 1, and point (0,1) yields 1 - 0 - 0 = 1 > 0, so the result is true.
            if ((point.Y - p1.Y - d * (point.X - p1.X)) > 0)
                b = true;
            return b;
        }
        /// <summary>
        /// 求线的斜率
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        public static double lookForK(XYZ start, XYZ end)
        {
            double x1 = start.X;
            double x2 = end.X;
            double y1 = start.Y;
            double y2 = end.Y;
            double k = 0;
            // A vertical segment divides by zero, giving ±infinity, or NaN when the two points
            // coincide.
            k = (y2 - y1) / (x2 - x1);
            return k;
        }

        /// <summary>
        /// post发送url
        /// </summary>
        /// <param name="url"></param>
        /// <param name="postData"></param>
        /// <returns></returns>
        public static string PostUrl(string url, string postData)
        {
            // Sends the body as UTF-8 form data with an 800-second timeout. Any exception,
            // including the WebException GetResponse raises for an error status, returns null
            // instead of throwing.
            try
            {
                string strResult = "";

                HttpWebRequest httpRQ = (HttpWebRequest)WebRequest.Create(url);
                httpRQ.Method = "POST";
                httpRQ.Timeout = 800000;
                httpRQ.ContentType = "application/x-www-form-urlencoded";

                byte[] bytes = Encoding.UTF8.GetBytes(postData);

                httpRQ.ContentLength = bytes.Length;
                using (Stream ReqStream = httpRQ.GetRequestStream())
                {
                    ReqStream.Write(bytes, 0, bytes.Length);
                    ReqStream.Close();
                }
                HttpWebResponse objResponse = (HttpWebResponse)httpRQ.GetResponse();
                Stream ResStream = objResponse.GetResponseStream();
                using (StreamReader sr = new StreamReader(ResStream, Encoding.UTF8))
                {
                    strResult = sr.ReadToEnd();
                }
                return strResult;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 通过网页地址请求网页代码
        /// </summary>
        /// <param name="html"></param>
        /// <returns></returns>
        public static string getHtml(string html)
        {
            // Returns only the first line of the downloaded body, read as UTF-8. An empty body
            // makes ReadLine return null, and a failed download returns an empty string.
            string doc = "";
            try
            {
                WebClient MyWebClient = new WebClient();

                MyWebClient.Credentials = CredentialCache.DefaultCredentials;//获取或设置用于向Internet资源的请求进行身份验证的网络凭据

                Byte[] pageData = MyWebClient.DownloadData(html);  //从指定网站下载数据

                MemoryStream ms = new MemoryStream(pageData);

                UTF8Encoding encoding = new UTF8Encoding();

                using (StreamReader sr = new StreamReader(ms, encoding))
                {
                    doc = sr.ReadLine();
                }
            }
            catch (Exception)
            {
                return "";
            }

            return doc;
        }
        /// <summary>
        /// Encrypts the UTF-16 bytes of the text with DES, using desKey as both key and IV, and
        /// returns Base64. If anything throws, the plain input comes back unchanged.
        /// </summary>
        private static string Encrypt(string str)
        {
            try
            {
                byte[] keyBytes = Encoding.Unicode.GetBytes(desKey);
                byte[] inputBytes = Encoding.Unicode.GetBytes(str);
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                MemoryStream ms = new MemoryStream();
                CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(keyBytes, keyBytes), CryptoStreamMode.Write);
                cs.Write(inputBytes, 0, inputBytes.Length);
                cs.FlushFinalBlock();
                byte[] byteArray = ms.ToArray();
                cs.Close();
                ms.Close();
                return Convert.ToBase64String(byteArray);
            }
            catch
            {
                return str;
            }
        }
        /// <summary>
        /// Reverses Encrypt. Text that is not valid Base64 or does not decrypt is returned as
        /// given, so a stored value that was never encrypted passes through unchanged.
        /// </summary>
        public static string Decrypt(string str)
        {
            try
            {
                byte[] keyBytes = Encoding.Unicode.GetBytes(desKey);
                byte[] inputBytes = Convert.FromBase64String(str);
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                MemoryStream ms = new MemoryStream();
                CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(keyBytes, keyBytes), CryptoStreamMode.Write);
                cs.Write(inputBytes, 0, inputBytes.Length);
                cs.FlushFinalBlock();
                byte[] byteArray = ms.ToArray();
                cs.Close();
                ms.Close();
                return Encoding.Unicode.GetString(byteArray);
            }
            catch
            {
                return str;
            }
        }

        /// <summary>
        /// 获取系统桌面时间
        /// </summary>
        /// <returns></returns>
        private static long GetCurrentMilliseconds()
        {
            JalleNia.CloudFamily.DataModel.LoginUser LU = new DataModel.LoginUser();
            // Ticks are 100-nanosecond units, so dividing a tick difference by 10,000 gives
            // milliseconds. The result counts milliseconds of local DateTime.Now since a fixed
            // reference instant.
            long longTime = DateTime.Now.Ticks;
            DateTime dtstart = new DateTime(2000, 1, 1, 0, 0, 0, 0);
            DateTime dtend = new DateTime(2000, 1, 7, 0, 0, 0, 0);
            // Side effect: resets the shared login lifetime to the six days between the two
            // reference instants, i.e. 518,400,000 ms.
            loginValidTime = (dtend.Ticks - dtstart.Ticks) / 10000;
            long difvalue = (longTime - dtstart.Ticks) / 10000;
            return difvalue;
        }

        public static bool OffsetCurve(System.Collections.Generic.IList<XYZ> srcPts, double dOffSet, out System.Collections.Generic.IList<XYZ> offsetPoints, double dZOffset = 0)
        {
            offsetPoints = new System.Collections.Generic.List<XYZ>();
            System.Collections.Generic.IList<XYZ> _pts = new System.Collections.Generic.List<XYZ>();
            // Drops each point within 0.001 of the last kept point, so repeated vertices never
            // produce a zero-length direction to normalize.
            for (int i = 0; i < srcPts.Count; i++)
            {
                if (i == 0)
                {
                    _pts.Add(srcPts[i]);
                }
                else
                {
                    if (srcPts[i].DistanceTo(_pts.Last()) > 1 / 1000.0)
                    {
                        _pts.Add(srcPts[i]);
                    }
                }
            }
            if (_pts.Count < 2)
            {
                return false;
            }
            XYZ zVerctor = new XYZ(0, 0, 1) * dZOffset;
            // For a single segment both ends move by dOffSet against the left normal (-dy, dx); a
            // positive offset therefore shifts the segment to the right of its direction.
            if (_pts.Count == 2)
            {
                XYZ offsetVec = _pts[1] - _pts[0];
                offsetVec = new XYZ(-offsetVec.Y, offsetVec.X, 0);
                offsetVec = offsetVec.Normalize();
                offsetPoints.Add(_pts[0] - dOffSet * offsetVec + zVerctor);
                offsetPoints.Add(_pts[1] - dOffSet * offsetVec + zVerctor);

                return true;
            }

            for (int i = 1; i < _pts.Count - 1; i++)
            {
                ////关键点 三角形的核心点
                XYZ pStart = _pts[i - 1];
                XYZ pPM = _pts[i];
                XYZ pEnd = _pts[i + 1];

                // Direction vectors are flattened before normalizing, so vertical rise between
                // vertices does not shrink the plan offset.
                XYZ vSP = pPM - pStart;
                vSP = new XYZ(vSP.X, vSP.Y, 0);
                vSP = vSP.Normalize();
                XYZ vSPVert = new XYZ(-vSP.Y, vSP.X, 0);

                XYZ vPE = pEnd - pPM;
                vPE = new XYZ(vPE.X, vPE.Y, 0);
                vPE = vPE.Normalize();
                XYZ vPEVert = new XYZ(-vPE.Y, vPE.X, 0);

                if (i == 1)
                {
                    offsetPoints.Add(pStart - dOffSet * vSPVert + zVerctor);
                }
                //头几个点取
                if (vSPVert.IsAlmostEqualTo(vPEVert))
                {
                    offsetPoints.Add(pPM - dOffSet * vSPVert + zVerctor);
                }
                else
                {
                    // A corner moves along the bisector of the two normals, divided by the cosine
                    // of the half-angle, so both offset segments stay dOffSet away. Example:
                    // (0,0)→(10,0)→(10,10) with offset 1 gives the bisector (-0.707, 0.707) at 45
                    // degrees, a shift of (1,-1) and the corner (11,-1).
                    XYZ vSum = vSPVert + vPEVert;
                    vSum = vSum.Normalize();
                    double angle = vSPVert.AngleTo(vSum);//返回弧度
                    offsetPoints.Add(pPM - dOffSet * vSum / Math.Cos(angle) + zVerctor);
                }
                // The first and last points are pushed only by their own segment's normal; with
                // the example above they become (0,-1) and (11,10).
                if (i == _pts.Count - 2)
                {
                    //最后一组线的最后一个点
                    offsetPoints.Add(pEnd - dOffSet * vPEVert + zVerctor);
                }
            }
            return true;
        }

        public static bool IsParallel(XYZ a, XYZ b)
        {
            // AngleTo returns a value between 0 and π, so the vectors are parallel when the angle
            // is within 1e-9 of 0 or of π, whichever way they point.
            double r = a.AngleTo(b);
            return _epsDouble > r || IsEqual(r, Math.PI);
        }

        public static DataModel.LoginUser GetUserTime(bool bl = false)
        {
            // Called first so that loginValidTime holds the six-day span before the comparison
            // below.
            long nowTime = GetCurrentMilliseconds();
            string fileName = Path.Combine(Product.InstallLocation, "USER_INFO_FILE");
            XmlDocument xmlDoc = XMLOperating.LoadXml(fileName);
            List<XmlElement> ListNode = XMLOperating.GetAllElements(xmlDoc, "USER_NODE");
            // Every path inside the loop returns, so only the first USER_NODE element is ever
            // examined.
            foreach (XmlElement node in ListNode)
            {
                try
                {
                    string Name = node.Attributes["NAME_ATTR"].Value;
                    string password = node.Attributes["PWD_ATTR"].Value;
                    string loginTime = node.Attributes["TIME_ATTR"].Value;
                    long loginTimelong = Int64.Parse(loginTime);
                    string sRemPwd = node.Attributes["REMEMBER_ATTR"].Value;
                    string Id = node.Attributes["ID_ATTR"].Value;
                    string isadmin = node.Attributes["ADMIN_ATTR"].Value;
                    string descCode = node.Attributes["DESC_CODE_ATTR"].Value;
                    int id = Int32.Parse(Id);
                    int admin = Int32.Parse(isadmin);
                    // When the remember flag is "0", a record comes back only if bl is set, and
                    // then with the stored password decrypted; otherwise the result is null.
                    if (sRemPwd.Equals("0"))
                    {
                        if (bl)
                        {
                            password = Decrypt(password);
                            return new DataModel.LoginUser
                            {
                                IsHis = sRemPwd,
                                Name = Name,
                                Pwd = password,
                                Time = loginTimelong,
                                Id = id,
                                IsAdmin = admin,
                                descCode = descCode
                            };
                        }
                        else
                        {
                            return null;
                        }
                    }
                    // A zero time marks first use: the current time is written into the loaded
                    // node and used as the login time. The method returns right after, before the
                    // save below.
                    if (loginTimelong == 0)
                    {
                        loginTimelong = nowTime;
                        node.SetAttribute("TIME_ATTR", nowTime.ToString());
                    }
                    // Elapsed milliseconds beyond loginValidTime (six days) expire the login,
                    // giving null.
                    if ((nowTime - loginTimelong) > loginValidTime)
                        return null;
                    // On this path Pwd holds the stored value as read, without Decrypt.
                    return new DataModel.LoginUser
                    {

                        IsHis = sRemPwd,
                        Name = Name,
                        Pwd = password,
                        Time = loginTimelong,
                        Id = id,
                        IsAdmin = admin,
                        descCode = descCode
                    };
                }
                catch { return null; }

            }
            // A missing file loads as a document without a root, which cannot be saved.
            if (xmlDoc.DocumentElement != null)
                xmlDoc.Save(fileName);
            // Reached only when the file has no USER_NODE element; a missing or unparsable
            // attribute on the first node returns null from the catch above instead.
            return null;
        }
        public static void WriteUserInfo(string name, string pwd, int nType, int id, int isadmin, string descCode)
        {
            // Refreshes loginValidTime and gives the timestamp written below.
            long nowTime = GetCurrentMilliseconds();
            string fileName = Path.Combine(Product.InstallLocation, "USER_INFO_SAVE_FILE");
            XmlDocument xmlDoc = XMLOperating.LoadXml(fileName);
            List<XmlElement> ListNode = XMLOperating.GetAllElements(xmlDoc, "USER_NODE");
            // Only the first USER_NODE is rewritten and saved; when the file has none, nothing is
            // written and no node is created.
            foreach (XmlElement node in ListNode)
            {
                string Name = node.Attributes["NAME_ATTR"].Value;
                string sRemPwd = node.Attributes["REMEMBER_ATTR"].Value;
                // Switching the remember flag from "0" to 1 stamps the current time, and switching
                // from "1" to 0 resets the time to "0". Otherwise the stored time stays.
                if (sRemPwd.Equals("0") && nType == 1)
                {
                    node.SetAttribute("TIME_ATTR", nowTime.ToString());
                }
                else if (sRemPwd.Equals("1") && nType == 0)
                {
                    node.SetAttribute("TIME_ATTR", "0");
                }
                node.SetAttribute("NAME_ATTR", name);
                // The password is stored through Encrypt, which returns it unchanged if encryption
                // throws.
                node.SetAttribute("PWD_ATTR", Encrypt(pwd));
                node.SetAttribute("REMEMBER_ATTR", nType.ToString());
                node.SetAttribute("ID_ATTR", id.ToString());
                node.SetAttribute("ADMIN_ATTR", isadmin.ToString());
                node.SetAttribute("DESC_CODE_ATTR", descCode);
                xmlDoc.Save(fileName);
                return;
            }
        }
        public static List<DataModel.ServerUrl> GetUrlInfo()
        {
            string fileName = Path.Combine(Product.InstallLocation, "SERVER_URL_FILE");
            List<DataModel.ServerUrl> ServerList = new List<DataModel.ServerUrl>();
            XmlDocument xmlDoc = XMLOperating.LoadXml(fileName);
            List<XmlElement> ListNode = XMLOperating.GetAllElements(xmlDoc, "SERVER_NODE");
            // Ids are 1-based and follow document order; a node missing either attribute throws.
            int i = 1;
            foreach (XmlElement node in ListNode)
            {
                DataModel.ServerUrl sul = new DataModel.ServerUrl();
                sul.id = i;
                sul.strType = node.Attributes["TYPE_ATTR"].Value;
                sul.strUrl = node.Attributes["URL_ATTR"].Value;
                ServerList.Add(sul);
                i++;
            }
            return ServerList;
        }
        public static void ModiFileName(string srcFileName, string destFileName)
        {
            // A missing source is silently ignored, but File.Move throws if the destination
            // already exists.
            if (File.Exists(srcFileName))
            {
                File.Move(srcFileName, destFileName);
            }
        }
        /// <summary>
        /// Re-reads the server file on every call and returns the first entry whose type matches by
        /// exact, case-sensitive comparison, or null.
        /// </summary>
        public static DataModel.ServerUrl GetServerUrl(string strType)
        {
            List<DataModel.ServerUrl> ServerList = GetUrlInfo();
            foreach (DataModel.ServerUrl sul in ServerList)
            {
                if (sul.strType == strType)
                {
                    return sul;
                }
            }
            return null;
        }
        /// <summary>
        /// 将文件转为stream对象
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static Stream FileToStream(string fileName)
        {
            // 打开文件
            FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read,FileShare.ReadWrite);
            // 读取文件的 byte[]
            byte[] bytes = new byte[fileStream.Length];
            fileStream.Read(bytes, 0, bytes.Length);
            fileStream.Close();
            fileStream.Dispose();
            // 把 byte[] 转换成 Stream
            Stream stream = new MemoryStream(bytes);
            return stream;
        }
        /// <summary>
        /// http 下载文件
        /// </summary>
        /// <param name="url">下载文件地址</param>
        /// <param name="localfile">下载后保存的路径</param>
        /// <returns></returns>
        public static bool Download(string url, string localfile)
        {

            {
                bool flag = false;//标记是否下载完毕
                long startPosition = 0; // 上次下载的文件起始位置
                // An existing local file counts as already downloaded and is not checked or
                // replaced.
                if (File.Exists(localfile))
                    return true;
                FileStream writeStreamZip = new FileStream(localfile, FileMode.Create, FileAccess.Write,FileShare.ReadWrite);
                startPosition = 0;
                try
                {
                    using (writeStreamZip)
                    {
                        // 打开网络连接        
                        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                        if (startPosition > 0)
                        {
                            request.AddRange((int)startPosition); //设置Range值        
                        }
                        // 向服务器请求,获得服务器回应数据流        


                        Stream readStream = request.GetResponse().GetResponseStream();

                        byte[] btArray = new byte[2048];
                        int contentSize = readStream.Read(btArray, 0, btArray.Length);
                        // Copies the response in 2 KB chunks until Read returns 0.
                        while (contentSize > 0)
                        {
                            writeStreamZip.Write(btArray, 0, contentSize);
                            contentSize = readStream.Read(btArray, 0, btArray.Length);
                        }

                        // 关闭流        
                        writeStreamZip.Flush();
                        writeStreamZip.Close();
                        readStream.Close();
                        readStream.Dispose();
                        flag = true;        //返回true下载成功      
                    }
                }
                catch (Exception ex)
                {
                    // On any failure the partial file is closed and deleted, so a later call does
                    // not mistake it for a finished download.
                    writeStreamZip.Close();
                    File.Delete(localfile);
                    flag = false;       //返回false下载失败     
                }

                return flag;
            }
        }

        /// <summary>
        /// 传输文件
        /// </summary>
        /// <param name="url"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string Upload(string url, string fileName)
        {

            // Builds the whole multipart body in memory first, so ContentLength is known before
            // anything is sent.
            HttpWebRequest httpReq = (HttpWebRequest)WebRequest.Create(url);
            httpReq.Method = "POST";
            Stream postData = new MemoryStream();

            string boundary = "BOUNDARY_PREFIX" + DateTime.Now.Ticks.ToString("TICKS_FORMAT");
            string formItemFormat = "BOUNDARY_START" + boundary + "FORM_ITEM_FORMAT";

            try
            {
                using (Stream inputStream = FileToStream(fileName))
                {
                    // The format string is filled with the form field name and the file's bare
                    // name.
                    string formItem = string.Format(formItemFormat, "csrfmiddlewaretoken", Path.GetFileName(fileName));

                    // Nothing has been written yet, so postData.Length is always 0 here and the
                    // first two characters of the formatted item are always dropped.
                    byte[] formItemBytes = Encoding.UTF8.GetBytes(postData.Length == 0 ? formItem.Substring(2, formItem.Length - 2) : formItem);
                    postData.Write(formItemBytes, 0, formItemBytes.Length);

                    byte[] buffer = new byte[1024];
                    int bytesRead = 0;
                    while ((bytesRead = inputStream.Read(buffer, 0, buffer.Length)) != 0)
                    {
                        postData.Write(buffer, 0, bytesRead);
                    }
                }
            }
            catch (Exception ex)
            {
                // Rethrowing with throw ex resets the exception's stack trace to this line.
                throw ex;
            }


            byte[] endBoundaryBytes = Encoding.UTF8.GetBytes("BOUNDARY_START" + boundary + "BOUNDARY_END");
            postData.Write(endBoundaryBytes, 0, endBoundaryBytes.Length);


            httpReq.ContentType = string.Format("CONTENT_TYPE_FORMAT", boundary);
            httpReq.ContentLength = postData != null ? postData.Length : 0;
            httpReq.Accept = "ACCEPT_VALUE";
            httpReq.KeepAlive = true;
            httpReq.UserAgent = "USER_AGENT_VALUE";

            if (postData != null)
            {
                // Rewinds the buffered body before copying it to the request in 1 KB chunks.
                postData.Position = 0;
                Stream s = httpReq.GetRequestStream();
                byte[] b = new byte[1024];
                int i = 0;
                while ((i = postData.Read(b, 0, b.Length)) != 0)
                {
                    s.Write(b, 0, i);
                }
                postData.Close();
            }
            HttpWebResponse WebResp = (HttpWebResponse)httpReq.GetResponse();
            using (Stream stream = WebResp.GetResponseStream())
            {
                // The response text is decoded with the named encoding rather than UTF-8.
                using (StreamReader read = new StreamReader(stream, Encoding.GetEncoding("ENCODING_NAME")))
                {
                    String strResult = read.ReadToEnd();
                    return strResult;
                }
            }
        }

        /// <summary>
        /// 获取zip文件
        /// </summary>
        /// <param name="dir"></param>
        /// <returns></returns>
        public static List<string> GetListFileZipDir(string dir)
        {
            List<string> ls = new List<string>();
            // Searches only the top level of dir, not subfolders, with the given pattern.
            string[] str = Directory.GetFiles(dir, "ZIP_SEARCH_PATTERN");
            foreach (var v in str)
            {
                ls.Add(v);
            }
            return ls;
        }


        /// <summary>
        /// 包含文件上传请求
        /// </summary>
        /// <param name="url"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static string UploadRequest(string url, string filePath)
        {
            string result = "";
            string boundary = DateTime.Now.Ticks.ToString("TICKS_FORMAT");
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(url));
            request.Method = "POST";//Post请求方式       
            // With write buffering off the body streams straight to the server, so ContentLength
            // must equal the exact byte count: file length plus the UTF-8 header plus the ASCII
            // trailer.
            request.AllowWriteStreamBuffering = false;
            request.Timeout = 300000;
            request.ContentType = "CONTENT_TYPE_PREFIX" + boundary;

            FileStream reqStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            BinaryReader r = new BinaryReader(reqStream);
            string strBoundary = "BOUNDARY_LEAD" + boundary;
            string boundaryTemp = strBoundary + "BOUNDARY_TEMPLATE";

            string boundaryMessage = string.Format(boundaryTemp, "FILE_FIELD_NAME", Path.GetFileName(filePath));
            byte[] boundaryMessageBytes = Encoding.UTF8.GetBytes(boundaryMessage);
            byte[] files = Encoding.ASCII.GetBytes("BOUNDARY_START" + boundary + "BOUNDARY_END");
            long length = reqStream.Length + boundaryMessageBytes.Length + files.Length;

            request.ContentLength = length;
            try
            {
                // Sends the file in 4 KB chunks between the boundary header and the closing
                // trailer.
                int bufferLength = 4096;//每次上传4k
                byte[] buffer = new byte[bufferLength];
                long offset = 0;
                int size = r.Read(buffer, 0, bufferLength);
                Stream postStream = request.GetRequestStream();

                //发送边界字符串
                postStream.Write(boundaryMessageBytes, 0, boundaryMessageBytes.Length);

                while (size > 0)
                {
                    postStream.Write(buffer, 0, size);
                    offset += size;
                    size = r.Read(buffer, 0, bufferLength);
                }

                //添加尾部的时间戳
                postStream.Write(files, 0, files.Length);
                postStream.Close();

                //获取服务器端的响应
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    Stream s = response.GetResponseStream();
                    StreamReader sr = new StreamReader(s, Encoding.UTF8);
                    string stringResult = sr.ReadToEnd();
                    result = stringResult;
                    response.Close();
                    sr.Close();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                reqStream.Close();
                r.Close();
            }
            return result;
        }

        /// <summary>
        /// 解压文件
        /// </summary>
        /// <param name="sourceFile">源文件夹路径</param>
        /// <param name="targetPath">解压后文件存放文件路径</param>
        public static void ToUnzip(string sourceFile, string targetPath)
        {
            try
            {
                if (!File.Exists(sourceFile))
                    return;
                if (!Directory.Exists(targetPath))
                {
                    Directory.CreateDirectory(targetPath);
                }
                // The trailing separator keeps a sibling folder from matching the prefix: with
                // target C:\out, a path under C:\out2 does not start with "C:\out\".
                string targetRoot = Path.GetFullPath(targetPath);
                if (!targetRoot.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    targetRoot += Path.DirectorySeparatorChar;
                }
                using (ZipInputStream s = new ZipInputStream(File.OpenRead(sourceFile)))
                {
                    ZipEntry theEntry;
                    while ((theEntry = s.GetNextEntry()) != null)
                    {
                        // Directory entries are skipped because each file entry creates its own
                        // folders below.
                        if (theEntry.IsDirectory)
                        {
                            continue;
                        }
                        string path = Path.Combine(targetPath, Path.GetDirectoryName(theEntry.Name));
                        string fileName = Path.Combine(path, Path.GetFileName(theEntry.Name));
                        // Entries whose full path resolves outside the target folder, for example
                        // through "..", are skipped rather than written.
                        if (!Path.GetFullPath(fileName).StartsWith(targetRoot, StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                        if (!Directory.Exists(path))
                        {
                            Directory.CreateDirectory(path);
                        }
                        if (string.IsNullOrEmpty(fileName))
                            continue;
                        // File.Create overwrites an existing file of the same name.
                        using (FileStream streamWriter = File.Create(fileName))
                        {
                            int size = 2048;
                            byte[] data = new byte[2048];
                            while (true)
                            {
                                size = s.Read(data, 0, data.Length);
                                if (size > 0)
                                {
                                    streamWriter.Write(data, 0, size);
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                return;
            }
        }
        /// <summary>
        /// Returns the ids of elements of the listed classes and categories; this method hides
        /// nothing itself.
        /// </summary>
        public static List<ElementId> HideElement(Document doc)
        {
            List<Element> EleList = new List<Element>();
            ElementId viewid = doc.ActiveView.Id;

            // Collectors built with the view id return only elements visible in the active view.
            // An element matched by more than one collector is added once for each match.
            FilteredElementCollector collector = new FilteredElementCollector(doc, viewid);
            ICollection<Element> eles = collector.OfClass(typeof(Wall)).ToElements().ToList();
            EleList.AddRange(eles);
            FilteredElementCollector breams = new FilteredElementCollector(doc, viewid);
            ICollection<Element> breamlist = breams.OfClass(typeof(Duct)).ToElements();
            EleList.AddRange(breamlist);
            FilteredElementCollector foors = new FilteredElementCollector(doc, viewid);
            ICollection<Element> fooreles = foors.OfClass(typeof(FamilyInstance)).ToElements();
            EleList.AddRange(fooreles);
            FilteredElementCollector roof = new FilteredElementCollector(doc, viewid);
            ICollection<Element> roofs = roof.OfClass(typeof(RoofType)).ToElements();
            EleList.AddRange(roofs);
            FilteredElementCollector ceil = new FilteredElementCollector(doc, viewid);
            ICollection<Element> ceileles = ceil.OfClass(typeof(Ceiling)).ToElements();
            EleList.AddRange(ceileles);
            FilteredElementCollector floors = new FilteredElementCollector(doc, viewid);
            ICollection<Element> floorseles = floors.OfClass(typeof(Floor)).ToElements();
            EleList.AddRange(floorseles);
            FilteredElementCollector pipes = new FilteredElementCollector(doc, viewid);
            ICollection<Element> pipeseles = pipes.OfClass(typeof(Pipe)).ToElements();
            EleList.AddRange(pipeseles);
            FilteredElementCollector cables = new FilteredElementCollector(doc, viewid);
            List<Element> cableseles = cables.OfClass(typeof(CableTray)).ToElements().ToList();
            EleList.AddRange(cableseles);
            FilteredElementCollector conduit = new FilteredElementCollector(doc, viewid);
            ICollection<Element> conduiteles = conduit.OfClass(typeof(Conduit)).ToElements();
            EleList.AddRange(conduiteles);
            FilteredElementCollector rail = new FilteredElementCollector(doc, viewid);
            ICollection<Element> raileles = rail.OfClass(typeof(Railing)).ToElements();
            EleList.AddRange(raileles);
            FilteredElementCollector toprail = new FilteredElementCollector(doc, viewid);
            ICollection<Element> toprailes = toprail.OfClass(typeof(TopRail)).ToElements();
            EleList.AddRange(toprailes);
            FilteredElementCollector beams = new FilteredElementCollector(doc, viewid);
            ICollection<Element> beameles = beams.OfClass(typeof(BeamSystem)).ToElements();
            EleList.AddRange(beameles);
            FilteredElementCollector Mesh = new FilteredElementCollector(doc, viewid);
            ICollection<Element> Mesheles = Mesh.OfClass(typeof(MullionType)).ToElements();
            EleList.AddRange(Mesheles);
            FilteredElementCollector deteling = new FilteredElementCollector(doc);
            ICollection<Element> detelineles = rail.OfClass(typeof(Family)).ToElements();
            EleList.AddRange(detelineles);
            FilteredElementCollector mepreal = new FilteredElementCollector(doc, viewid);
            ElementFilter filter = new ElementCategoryFilter(BuiltInCategory.OST_Stairs);
            ICollection<Element> mepreals = mepreal.WherePasses(filter).ToElements();
            EleList.AddRange(mepreals);
            FilteredElementCollector liebiao = new FilteredElementCollector(doc, viewid);
            ElementFilter lifilter = new ElementCategoryFilter(BuiltInCategory.OST_Ramps);
            ICollection<Element> lieeles = liebiao.WherePasses(lifilter).ToElements();
            EleList.AddRange(lieeles);
            FilteredElementCollector luodao = new FilteredElementCollector(doc, viewid);
            // This category is given by its raw numeric value rather than a named BuiltInCategory
            // member.
            ElementFilter luodaofilter = new ElementCategoryFilter((BuiltInCategory)(-2000899));
            ICollection<Element> luodaoeles = luodao.WherePasses(luodaofilter).ToElements();
            EleList.AddRange(luodaoeles);
            FilteredElementCollector jingguan = new FilteredElementCollector(doc, viewid);
            ElementFilter jingguanfilter = new ElementCategoryFilter(BuiltInCategory.OST_IOSModelGroups);
            ICollection<Element> jingguaneles = jingguan.WherePasses(jingguanfilter).ToElements();
            EleList.AddRange(jingguaneles);
            List<ElementId> allid = new List<ElementId>();
            foreach (Element element in EleList)
            {
                allid.Add(element.Id);
            }
            return allid;
        }
        public static void writeBATFile(string fileContent)
        {
            // Writes fileContent to a fixed batch-file path, replacing any earlier file, and then
            // starts a process; launch errors are swallowed.
            if (!Directory.Exists("F:\\拆图插件Temp_Bat"))
                Directory.CreateDirectory("F:\\拆图插件Temp_Bat");
            string filePath = "F:\\拆图插件Temp_Bat\\TempBat.bat";
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write);
            StreamWriter sw = new StreamWriter(fs, Encoding.Default);
            sw.WriteLine(fileContent, Encoding.Default);
            sw.Close();
            fs.Close();
            fs.Dispose();
            Process process = null;
            try
            {
                string str = string.Format("F:\\");

                process = new Process();
                process.StartInfo.WorkingDirectory = str;
                process.StartInfo.FileName = "TempBat.bat";
                process.StartInfo.Arguments = string.Format("");
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                // The method does not wait for the batch to finish; Close and Dispose only release
                // the process handle.
                process.Start();
                process.Close();
                process.Dispose();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Inside this method, Path is the string parameter, so System.IO.Path would need its full
        /// name here.
        /// </summary>
        public static bool ExportToIfc(Autodesk.Revit.UI.UIDocument uidoc, string name, string Path)
        {
            Transaction t = new Transaction(uidoc.Document, "导出到Ifc");
            try
            {
                // The export runs inside a transaction; any exception rolls it back and returns
                // false.
                t.Start();
                Autodesk.Revit.DB.IFCExportOptions ifcOption = new IFCExportOptions();
                // Only elements visible in the active view are exported, in IFC 2x3 Coordination
                // View 2.0.
                ifcOption.FilterViewId = uidoc.ActiveView.Id;
                ifcOption.FileVersion = IFCVersion.IFC2x3CV2;
                uidoc.Document.Export(Path, name, ifcOption);
                t.Commit();
            }

            catch (Exception)
            {
                t.RollBack();
                return false;
            }



            return true;
        }

        public static bool Greaterthan_Or_Equal(double dCurElevation, double startElevation)
        {
            // True also when dCurElevation is below startElevation by no more than 1e-9.
            return !LessThan(dCurElevation, startElevation);
        }
        #region 获取曲线组面积
        public static double AoArea(List<Curve> lstLast)
        {
            List<XYZ> pts = new List<XYZ>();

            foreach (var v in lstLast)
            {
                XYZ st = v.GetEndPoint(0);
                XYZ en = v.GetEndPoint(1);
                pts.Add(st);
                pts.Add(en);
            }
            // Distinct removes repeated endpoints, so each shared corner of consecutive curves is
            // used once. The remaining points keep curve order and are treated as polygon
            // vertices.
            pts = pts.Distinct().ToList();
            double[] X = new double[pts.Count];
            double[] Y = new double[pts.Count];
            int cx = 0, cy = 0;
            foreach (XYZ v in pts)
            {
                X[cx++] = v.X;
                Y[cy++] = v.Y;
            }
            return AoArea(pts.Count, X, Y);
        }
        public static double AoArea(int count, double[] X, double[] Y)
        {
            if (count < 3) return 0;
            // Shoelace form using wrap-around neighbours. For the counter-clockwise square (0,0),
            // (2,0), (2,2), (0,2) the terms are 0, 0, 4 and 4, giving 4. Clockwise order gives a
            // negative result, because no absolute value is taken.
            double S = Y[0] * (X[count - 1] - X[1]);
            for (int i = 1; i < count; i++)
                S += Y[i] * (X[i - 1] - X[(i + 1) % count]);
            return S / 2;
        }
        #endregion

        /// <summary>
        /// 创建凸包轮廓
        /// </summary>
        /// <param name="loop"></param>
        /// <param name="outLoop"></param>
        /// <returns></returns>
        public static bool CreateConvexhullLoop(CurveLoop loop, out CurveLoop outLoop)
        {
            bool blReult = false;
            outLoop = null;
            List<XYZ> curvePts = new List<XYZ>();
            var iter = loop.GetCurveLoopIterator();
            // Line endpoints and tessellated arc points are gathered in loop order; other curve
            // types add no points.
            while (iter.MoveNext())
            {
                Curve curve = iter.Current;
                if (curve is Line)
                {
                    XYZ pt1 = curve.GetEndPoint(0);
                    XYZ pt2 = curve.GetEndPoint(1);
                    curvePts.Add(pt1);
                    curvePts.Add(pt2);
                }
                else if (curve is Arc)
                {
                    curvePts.AddRange(curve.Tessellate());
                }
            }
            List<XYZ> pts = curvePts;
            if (pts.Count > 2)
            {
                List<Curve> ls = new List<Curve>();
                int nCount = pts.Count;
                // Joins each point to the next and closes back to the first. Consecutive points
                // within 1e-5, such as the shared end of one line and start of the next, are
                // skipped, so no zero-length line is built.
                for (int j = 0; j < pts.Count; j++)
                {
                    XYZ pt1 = null;
                    XYZ pt2 = null;
                    if (j == nCount - 1)
                    {
                        pt1 = pts[nCount - 1];
                        pt2 = pts[0];
                    }
                    else
                    {
                        pt1 = pts[j];
                        pt2 = pts[j + 1];
                    }
                    if (pt1.IsAlmostEqualTo(pt2, 1e-5)) { continue; }
                    Curve line = Line.CreateBound(pt1, pt2);
                    if (null != line)
                    {
                        ls.Add(line);
                    }
                }
                // At least three segments are needed to enclose an area. CurveLoop.Create expects
                // each segment to start where the previous one ended.
                if (ls.Count > 2)
                {
                    outLoop = CurveLoop.Create(ls);
                    blReult = true;
                }
            }
            return blReult;
        }
        /// <summary>
        /// 将文件转为bitmap对象
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static Bitmap FileToBitmap(string fileName)
        {
            // 打开文件
            FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);

            // 读取文件的 byte[]
            byte[] bytes = new byte[fileStream.Length];
            fileStream.Read(bytes, 0, bytes.Length);
            fileStream.Close();
            // 把 byte[] 转换成 Stream
            Stream stream = new MemoryStream(bytes);
            stream.Read(bytes, 0, bytes.Length);
            stream.Seek(0, System.IO.SeekOrigin.Begin);
            MemoryStream m = null;
            try
            {
                m = new MemoryStream(bytes);
                // A Bitmap made from a stream needs that stream for its lifetime, so it is copied
                // into a second Bitmap before the finally block closes the stream.
                Bitmap bit = new Bitmap(new Bitmap(stream));
                return bit;
            }
            catch (ArgumentNullException)
            {
                return null;
            }
            catch (ArgumentException)
            {
                return null;
            }
            finally
            {
                stream.Close();
            }
        }
    }
}
