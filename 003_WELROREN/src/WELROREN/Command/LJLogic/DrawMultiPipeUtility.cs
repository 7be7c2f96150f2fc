/*
 * Helpers for laying out several parallel pipe runs in Revit. Millimetre spacings are converted to
 * Revit's internal feet before any XYZ arithmetic. Segments are offset sideways, and the
 * DrawMultiLines overloads and DrawMutilFromExistingPipes return lists of LineInfo lists, one
 * inner list per path segment, with one LineInfo per pipe. GetPipeInfo gathers type, diameter,
 * level offset, piping system and spacing from existing pipes into DrawPipeStruct lists in
 * millimetres. ReverseSort chooses the side on which copied pipes go when a run follows existing
 * pipes. IndependentBase only stores Revit document and UI handles for subclasses.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace WELROREN.Command.LJLogic
{
    /// <summary>
    /// Stateless static helpers; every member can be called independently, but callers must keep
    /// millimetre inputs and feet coordinates apart.
    /// </summary>
    public class DrawMultiPipeUtility
    {
        /// <summary>
        /// mm换算feet
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double mmToFeet(double val)
        {
            // 304.8 is the number of millimetres in one foot (12 × 25.4), the unit of Revit's
            // internal lengths; for example 100 mm becomes about 0.328 ft.
            return val / 304.8;
        }

        /// <summary>
        /// feet换算mm
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double feetToMM(double val)
        {
            // Inverse of mmToFeet; for example a 0.5 ft pipe diameter becomes 152.4 mm.
            return val * 304.8;
        }

        /// <summary>
        /// 根据参考线，生成一条指定间距的平行线
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="distance"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Line GetParallelLineByDistance(XYZ start, XYZ end, double distance)
        {
            Line retLine = null;
            try
            {
                // Unit direction of the reference segment, so the sideways shift depends only on
                // distance and not on the segment length.
                XYZ dir = (end - start).Normalize();
                // A quarter turn about -Z is clockwise seen from above: direction (1,0,0) becomes
                // (0,-1,0), so a positive distance shifts to the right of travel and a negative
                // one to the left.
                Transform zTransform = Transform.CreateRotation(new XYZ(0, 0, -1), Math.PI / 2);
                XYZ dir2 = zTransform.OfVector(dir);
                // Both ends move by the same vector, so the result keeps the length and direction
                // of the reference; e.g. (0,0,0)-(10,0,0) with 304.8 mm gives (0,-1,0)-(10,-1,0).
                XYZ ps = start.Add(dir2.Normalize() * mmToFeet(distance));
                XYZ pe = end.Add(dir2.Normalize() * mmToFeet(distance));
                retLine = Line.CreateBound(ps, pe);
            }
            catch (Exception ex)
            {
                ex.ToString();
                // Exceptions from Normalize or CreateBound reach the caller.
                throw ex;
            }
            return retLine;
        }

        /// <summary>
        /// 获取管道信息，存入自定义类，广联达的毫米
        /// </summary>
        /// <param name="pipeList"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<DrawPipeStruct> GetPipeInfo(Document doc, List<Pipe> pipeList, double? newDistance)
        {
            List<DrawPipeStruct> retList = new List<DrawPipeStruct>();
            DrawPipeStruct pipeInfo = null;
            // List order matters: each pipe's offSet is measured from the pipe before it, so index
            // 0 acts as the reference pipe.
            for (int i = 0; i < pipeList.Count; i++)
            {
                pipeInfo = new DrawPipeStruct();
                pipeInfo.pipeType = pipeList[i].PipeType;
                // Revit reports diameter in feet; DrawPipeStruct holds millimetres.
                pipeInfo.pipeDiameter = DrawMultiPipeUtility.feetToMM(pipeList[i].Diameter);
                // The offset parameter is read without a null check, so every pipe passed in must
                // carry RBS_OFFSET_PARAM.
                pipeInfo.levelOffSet = DrawMultiPipeUtility.feetToMM(pipeList[i].get_Parameter(BuiltInParameter.RBS_OFFSET_PARAM).AsDouble());
                Parameter pr = pipeList[i].get_Parameter(BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM);
                // A pipe without a system-type parameter leaves pipingSystem unset; a found id
                // that is not a PipingSystemType also yields null through the as cast.
                if (pr != null)
                {
                    ElementId peId = pr.AsElementId();
                    pipeInfo.pipingSystem = doc.GetElement(peId) as PipingSystemType;
                }
                if (i == 0)
                {
                    // The reference pipe has no spacing.
                    pipeInfo.offSet = 0;
                }
                else if (i > 0 && i < pipeList.Count)
                {
                    if (newDistance == null)
                    {
                        // Both location curves are cast to Line, so this branch expects straight
                        // pipes; the gap between neighbours comes from LineExtend.GetDistance and
                        // is converted from feet to millimetres.
                        Line lineEx = (pipeList[i - 1].Location as LocationCurve).Curve as Line;
                        LineExtend lineNew = new LineExtend((pipeList[i].Location as LocationCurve).Curve as Line);
                        pipeInfo.offSet = DrawMultiPipeUtility.feetToMM(lineNew.GetDistance(lineEx));
                    }
                    else
                    {
                        // A given spacing replaces the measured one for every pipe after the
                        // first; e.g. 150 gives offsets 0, 150, 150.
                        pipeInfo.offSet = (double)newDistance;
                    }
                }
                retList.Add(pipeInfo);
            }
            return retList;
        }

        /// <summary>
        /// 返回起终点,
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ GetHYEndPoint(Curve curve, int index)
        {
            XYZ pointHY = new XYZ(0, 0, 0);
            // Index 0 is the curve's start and 1 its end; the zero point created above is always
            // overwritten.
            pointHY = curve.GetEndPoint(index);
            return pointHY;
        }

        /// <summary>
        ///按照参考线生成管道,拟弃用
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<List<LineInfo>> DrawMultiLines(List<XYZ> OripointList, XYZ fromPoint, XYZ endPoint,List<double> intervals,bool isAdd)
        {
            List<XYZ> pointList = new List<XYZ>();
            // fromPoint is put in front of the path only when isAdd is set and fewer than four
            // vertices were passed.
            if(OripointList.Count<4 && isAdd)
            { 
                if (fromPoint != null)
                {
                    pointList.Add(fromPoint);
                }
            }
            // Vertices are copied into a separate list, so the prepend above does not alter the
            // caller's list.
            foreach (XYZ p in OripointList)
            {
                XYZ newP = new XYZ(p.X, p.Y, p.Z);
                pointList.Add(newP);
            }
            List<List<LineInfo>> lines = new List<List<LineInfo>>();
            try
            {
                // At least two vertices and one interval are needed; otherwise an empty result is
                // returned.
                if (pointList != null && pointList.Count > 1 && intervals.Count > 0)
                {
                    Line retLine = null;
                    XYZ ps = null;
                    XYZ pe = null;
                    List<LineInfo> line1 = new List<LineInfo>();
                    List<LineInfo> line2 = new List<LineInfo>();
                    XYZ p1Old = pointList[0];
                    XYZ p2Old = pointList[1];
                    // intervals[0] is the first pipe's offset from the reference path in
                    // millimetres; when it is zero the first pipe lies on the path itself.
                    if (!CommonHelp.IsEqual(intervals[0], 0))
                    {
                        retLine = DrawMultiPipeUtility.GetParallelLineByDistance(p1Old, p2Old, intervals[0]);

                        if (retLine != null)
                        {
                            ps = retLine.GetEndPoint(0);
                            pe = retLine.GetEndPoint(1);
                            p1Old = ps;
                            p2Old = pe;
                        }
                    }
                    line1.Add(new LineInfo(p1Old, p2Old));
                    double interval = 0;
                    // Later intervals are gaps between neighbouring pipes and are summed from the
                    // first pipe's line; e.g. {0, 100, 150} places pipes at 0, 100 and 250 mm.
                    for (int i = 1; i < intervals.Count; i++)
                    {
                        interval += intervals[i];
                        retLine = DrawMultiPipeUtility.GetParallelLineByDistance(p1Old, p2Old, interval);
                        if (retLine != null)
                        {
                            ps = retLine.GetEndPoint(0);
                            pe = retLine.GetEndPoint(1);
                            line1.Add(new LineInfo(ps, pe));
                        }
                    }
                    // line1 now holds the first path segment with one LineInfo per pipe, in
                    // interval order.
                    lines.Add(line1);
                    if (pointList.Count > 2)
                    {
                        // j runs one past the last vertex so that the final pass builds the
                        // segment from the last vertex to endPoint; without endPoint the loop
                        // stops there.
                        for (int j = 2; j < pointList.Count + 1; j++)
                        {
                            line2 = new List<LineInfo>();
                            // With a zero first offset the new segment starts where the previous
                            // one ended; with a non-zero offset both ends are recomputed below
                            // from the raw vertices.
                            p1Old = p2Old;
                            if (pointList.Count == j)
                            {
                                if (endPoint != null)
                                {
                                    p2Old = endPoint;
                                }
                                else
                                {
                                    break;
                                }
                            }
                            else
                            {
                                p2Old = pointList[j];
                            }
                            if (!CommonHelp.IsEqual(intervals[0], 0))
                            {
                                if (pointList.Count == j)
                                {
                                    if (endPoint != null)
                                    {
                                        retLine = DrawMultiPipeUtility.GetParallelLineByDistance(pointList[j - 1], endPoint, intervals[0]);
                                        ps = DrawMultiPipeUtility.GetHYEndPoint(retLine, 0);
                                        pe = DrawMultiPipeUtility.GetHYEndPoint(retLine, 1);
                                        LineExtend lineNew = new LineExtend(retLine);
                                        Autodesk.Revit.DB.Line lineEx = Autodesk.Revit.DB.Line.CreateBound(line1[0].StartPoint, line1[0].EndPoint);
                                        // For a non-parallel turn, the new offset segment and the
                                        // previous first-pipe segment are cut at their
                                        // intersection, and both are moved to that point so the
                                        // two runs meet at one corner instead of overlapping or
                                        // leaving a gap.
                                        if (!lineNew.IsParallel(lineEx, 0.0001))
                                        {
                                            XYZ pt = lineNew.IntersectionPoint(lineEx, false);
                                            if (pt != null)
                                            {
                                                ps = pt;
                                                line1[0].EndPoint = pt;
                                            }
                                        }
                                        p1Old = ps;
                                        p2Old = pe;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                                else
                                {
                                    retLine = DrawMultiPipeUtility.GetParallelLineByDistance(pointList[j - 1], pointList[j], intervals[0]);
                                    ps = DrawMultiPipeUtility.GetHYEndPoint(retLine, 0);
                                    pe = DrawMultiPipeUtility.GetHYEndPoint(retLine, 1);
                                    LineExtend lineNew = new LineExtend(retLine);
                                    Autodesk.Revit.DB.Line lineEx = Autodesk.Revit.DB.Line.CreateBound(line1[0].StartPoint, line1[0].EndPoint);
                                    if (!lineNew.IsParallel(lineEx, 0.0001))
                                    {
                                        XYZ pt = lineNew.IntersectionPoint(lineEx, false);
                                        if (pt != null)
                                        {
                                            ps = pt;
                                            line1[0].EndPoint = pt;
                                        }
                                    }
                                    p1Old = ps;
                                    p2Old = pe;
                                }
                            }
                            line2.Add(new LineInfo(p1Old, p2Old));
                            interval = 0;
                            // Each further pipe is offset from this segment's first-pipe line,
                            // then joined at a corner with the same pipe's line in the previous
                            // segment, line1[k]; line1 must therefore hold one entry per interval.
                            for (int k = 1; k < intervals.Count; k++)
                            {
                                interval += intervals[k];
                                retLine = DrawMultiPipeUtility.GetParallelLineByDistance(p1Old, p2Old, interval);
                                ps = DrawMultiPipeUtility.GetHYEndPoint(retLine, 0);
                                pe = DrawMultiPipeUtility.GetHYEndPoint(retLine, 1);
                                LineExtend lineNew = new LineExtend(retLine);
                                Autodesk.Revit.DB.Line lineEx = Autodesk.Revit.DB.Line.CreateBound(line1[k].StartPoint, line1[k].EndPoint);
                                if (!lineNew.IsParallel(lineEx, 0.0001))
                                {
                                    XYZ pt = lineNew.IntersectionPoint(lineEx, false);
                                    if (pt != null)
                                    {
                                        ps = pt;
                                        line1[k].EndPoint = pt;
                                    }
                                }
                                line2.Add(new LineInfo(ps, pe));
                            }
                            // The last stored list is replaced by line1, whose end points were
                            // just moved to the corners; for j = 2 it is the same list object,
                            // later it is the corner-adjusted copy of the previous line2.
                            if (lines.Count > 0)
                            {
                                lines.RemoveAt(lines.Count - 1);
                            }
                            lines.Add(line1);
                            lines.Add(line2);
                            // line2 is copied into fresh LineInfo objects, so the next pass moves
                            // the copy's end points and then swaps the copy into the result.
                            line1 = new List<LineInfo>();
                            foreach (LineInfo l in line2)
                            {
                                line1.Add(new LineInfo(l.StartPoint, l.EndPoint));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the build, and the segment lists gathered so far are
                // returned.
                ex.ToString();
            }
             return lines;
        }

        /// <summary>
        /// 获取轴网中心点
        /// </summary>
        /// <param name="uiDoc"></param>
        /// <param name="ptUser"></param>
        /// <param name="ptOrigin"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ GetAxisPoint(UIDocument uiDoc, XYZ ptUser, XYZ ptOrigin)
        {
            // Points less than 1 mm from the origin give no direction, so null is returned.
            if (ptUser.DistanceTo(ptOrigin) < mmToFeet(1))
            {
                return null;
            }
            var aVew = uiDoc.ActiveView;
            // Projecting the picked point onto an unbounded line through the origin along the
            // view's right direction gives the nearest point on that axis.
            var line = Autodesk.Revit.DB.Line.CreateUnbound(ptOrigin, aVew.RightDirection);
            var pt = line.Project(ptUser).XYZPoint;

            // pt < 3.0 deg
            if (pt.DistanceTo(ptOrigin) > 0.1 && Get3PtAngle(pt, ptOrigin, ptUser) < Math.PI / 60)
                return pt;
            // Axes are tried in a fixed order (right, up, then the two 45° diagonals), and the
            // first one that fits wins.
            line = Autodesk.Revit.DB.Line.CreateUnbound(ptOrigin, aVew.UpDirection);
            pt = line.Project(ptUser).XYZPoint;
            if (pt.DistanceTo(ptOrigin) > 0.1 && Get3PtAngle(pt, ptOrigin, ptUser) < Math.PI / 60)
                return pt;
            // Both diagonals come from turning the view's right and up directions by 45° about the
            // view direction.
            var xform = Transform.CreateRotation(aVew.ViewDirection, Math.PI / 4);
            var dir = xform.OfVector(aVew.RightDirection);
            line = Autodesk.Revit.DB.Line.CreateUnbound(ptOrigin, dir);
            pt = line.Project(ptUser).XYZPoint;
            if (pt.DistanceTo(ptOrigin) > 0.1 && Get3PtAngle(pt, ptOrigin, ptUser) < Math.PI / 60)
                return pt;
            dir = xform.OfVector(aVew.UpDirection);
            line = Autodesk.Revit.DB.Line.CreateUnbound(ptOrigin, dir);
            pt = line.Project(ptUser).XYZPoint;
            if (pt.DistanceTo(ptOrigin) > 0.1 && Get3PtAngle(pt, ptOrigin, ptUser) < Math.PI / 60)
                return pt;
            // No axis lies within 3° of the picked direction.
            return null;
        }

        /// <summary>
        /// get angle 3p
        /// </summary>
        /// <param name="pt1"></param>
        /// <param name="ptOrigin"></param>
        /// <param name="pt2"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double Get3PtAngle(XYZ pt1, XYZ ptOrigin, XYZ pt2)
        {
            // Angle at ptOrigin between the rays to pt1 and pt2, in radians from 0 to π, as given
            // by XYZ.AngleTo.
            var v1 = pt1 - ptOrigin;
            var v2 = pt2 - ptOrigin;
            return v1.AngleTo(v2);
        }

        /// <summary>
        ///按照参考线生成管道
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<List<LineInfo>> DrawMultiLines(List<XYZ> OripointList, List<double> intervals, XYZ offsetDirection)
        {
            // Only the first two vertices form a segment here, and there is no corner joining, so
            // the result holds at most one inner list.
            List<XYZ> pointList = new List<XYZ>();
            foreach (XYZ p in OripointList)
            {
                XYZ newP = new XYZ(p.X, p.Y, p.Z);
                pointList.Add(newP);
            }
            List<List<LineInfo>> lines = new List<List<LineInfo>>();
            try
            {
                if (pointList != null && pointList.Count > 1 && intervals.Count > 0)
                {
                    Line retLine = null;
                    XYZ ps = null;
                    XYZ pe = null;
                    List<LineInfo> line1 = new List<LineInfo>();
                    
                    XYZ p1Old=pointList[0];
                    XYZ p2Old=pointList[1];
                    
                    if (!CommonHelp.IsEqual(intervals[0], 0))
                    {
                        // The shift is the distance times offsetDirection, so a unit vector is
                        // needed for the shift to equal the given millimetres.
                        retLine = DrawMultiPipeUtility.GetParallelLineByDistance(p1Old, p2Old, intervals[0], offsetDirection);

                        if (retLine != null)
                        {
                            ps = DrawMultiPipeUtility.GetHYEndPoint(retLine, 0);
                            pe = DrawMultiPipeUtility.GetHYEndPoint(retLine, 1);
                            p1Old = ps;
                            p2Old = pe;
                        }
                    }
                    line1.Add(new LineInfo(p1Old, p2Old));
                    double interval = 0;
                    for (int i = 1; i < intervals.Count; i++)
                    {
                        interval += intervals[i];
                        // Gaps accumulate from the first pipe's line exactly as in the other
                        // overload.
                        retLine = DrawMultiPipeUtility.GetParallelLineByDistance(p1Old, p2Old, interval,offsetDirection);
                        if (retLine != null)
                        {
                            ps = DrawMultiPipeUtility.GetHYEndPoint(retLine, 0);
                            pe = DrawMultiPipeUtility.GetHYEndPoint(retLine, 1);
                            line1.Add(new LineInfo(ps, pe));
                        }

                    }
                    lines.Add(line1);
                }
            }
            catch (Exception ex)
            {
                // A failure returns the result as far as it was built, which may be empty.
                ex.ToString();
            }
            return lines;
        }

        /// <summary>
        /// 根据参考线，生成一条指定间距的平行线
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="distance"></param>
        /// <param name="offsetDirection">offset方向</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Line GetParallelLineByDistance(XYZ start, XYZ end, double distance, XYZ offsetDirection)
        {
            Line retLine = null;
            try
            {
                XYZ ps = start.Add(offsetDirection * mmToFeet(distance));
                XYZ pe = end.Add(offsetDirection * mmToFeet(distance));
                retLine = Line.CreateBound(ps, pe);
            }
            catch (Exception ex)
            {
                ex.ToString();
                throw ex;
            }
            return retLine;
        }

        /// <summary>
        ///按照参考管道生成管道
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<List<LineInfo>> DrawMutilFromExistingPipes(List<ExistingPipeStruct> existingPipeStructs, XYZ startPoint, XYZ currentPoint, DeriPipeOffSet deriPipeOffSet,double? distance)
        {
            List<List<LineInfo>> lines = new List<List<LineInfo>>();
            List<LineInfo> newPipes = new List<LineInfo>();
            double mmDis = 0;
            if (distance.HasValue)
            {
                // distance is in millimetres and is only used when offsets follow serial numbers;
                // without a value it stays 0.
                mmDis = Convert.ToDouble(distance);
            }
            XYZ p1 = startPoint;
            // At least one struct must carry a pipeDirection, because FirstOrDefault returns null
            // otherwise and dereferencing it throws.
            XYZ lastLineDir = existingPipeStructs.FirstOrDefault(p => p.pipeDirection != null).pipeDirection;
            // The current point is flattened to the start's elevation, so the new run stays
            // horizontal.
            XYZ p2=new XYZ(currentPoint.X, currentPoint.Y, startPoint.Z);
            XYZ newDir =(p2-p1).Normalize();
            Transform zTransform = Transform.CreateRotation(new XYZ(0, 0, -1), Math.PI / 2);
            // Same clockwise quarter turn as GetParallelLineByDistance, so verticalDirection
            // points to the right of the new run seen from above.
            XYZ verticalDirection = zTransform.OfVector(newDir).Normalize();
            foreach (ExistingPipeStruct pipe in existingPipeStructs)
            {
                LineInfo line = null;
                // Serial number 0 is laid exactly on the picked line; every other pipe is offset
                // from it.
                if (pipe.serialNumber == 0)
                {
                    line = new LineInfo(p1, p2);
                }
                else
                {

                    // When ReverseSort returns true, offsets are subtracted, placing the pipe on
                    // the left of the new run; otherwise they are added.
                    if(ReverseSort(lastLineDir, pipe.verticalDirection, newDir, verticalDirection, 0.01))
                    {
                        if (deriPipeOffSet == DeriPipeOffSet.OriginalPipeOff)
                        {
                            // OriginalPipeOff keeps each pipe's stored distance, used here
                            // directly in feet; the second GetPipeInfo converts the same field
                            // with feetToMM.
                            line = new LineInfo(p1.Subtract(pipe.distance * verticalDirection), p2.Subtract(pipe.distance * verticalDirection));
                        }
                        else
                        {
                            // Otherwise spacing is serial number times the fixed gap; e.g. gap 200
                            // mm and serial 2 give 400 mm, about 1.312 ft.
                            line = new LineInfo(p1.Subtract(pipe.serialNumber * verticalDirection * mmDis / 304.8), p2.Subtract(pipe.serialNumber * verticalDirection * mmDis / 304.8));
                        }
                    }
                    else
                    {
                        if (deriPipeOffSet == DeriPipeOffSet.OriginalPipeOff)
                        {
                            line = new LineInfo(p1.Add(pipe.distance * verticalDirection), p2.Add(pipe.distance * verticalDirection));
                        }
                        else
                        {
                            line = new LineInfo(p1.Add(pipe.serialNumber * verticalDirection * mmDis / 304.8), p2.Add(pipe.serialNumber * verticalDirection * mmDis / 304.8));
                        }
                    }
                }
                // Each new line keeps a reference to the pipe it copies, so later steps can take
                // that pipe's properties.
                line.pipe = pipe.pipe;
                newPipes.Add(line);
            }
            // All pipes end up in a single inner list in the order of existingPipeStructs.
            lines.Add(newPipes);
            
            return lines;
        }

        /// <summary>
        /// 向量比大小,越接近前四个象限的值越小
        /// </summary>
        /// <param name="lastDir"></param>
        /// <param name="lastVer"></param>
        /// <param name="newDir"></param>
        /// <param name="newVer"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ReverseSort(XYZ lastDir, XYZ lastVer, XYZ newDir, XYZ newVer, double tolerance = 0.005)
        {
            bool retBool = false;
            // All angles are in radians and tolerance widens each boundary; the caller above
            // passes 0.01. The first branch covers turns of less than 90°.
            if (lastDir.AngleTo(newDir) < Math.PI / 2 - tolerance)
            {
                // Same direction: true only if the two perpendiculars point opposite ways.
                if (lastDir.AngleTo(newDir) <= tolerance)
                {
                    if (newVer.AngleTo(-lastVer) <= tolerance)
                    {
                        retBool = true;
                    }
                }
                else
                {
                    // Acute turn: true when the perpendiculars are more than 90° apart, meaning
                    // they face opposite sides.
                    if (lastVer.AngleTo(newVer) > Math.PI / 2 + tolerance)
                    {
                        retBool = true;
                    }
                }
            }
            else if (lastDir.AngleTo(newDir) >= Math.PI / 2 - tolerance && lastDir.AngleTo(newDir) <= Math.PI / 2 + tolerance)
            {
                if (newVer.AngleTo(-lastDir) <= tolerance)
                {
                    if (lastVer.AngleTo(-newDir) <= tolerance)
                    {
                        retBool = true;
                    }
                }
                else if (newVer.AngleTo(lastDir) <= tolerance)
                {
                    if (lastVer.AngleTo(newDir) <= tolerance)
                    {
                        retBool = true;
                    }
                }
            }
            else
            {
                // Reversed direction: true only if the perpendiculars are also reversed.
                if (lastDir.AngleTo(-newDir) <= tolerance)
                {
                    if (newVer.AngleTo(-lastVer) <= tolerance)
                    {
                        retBool = true;
                    }
                }
                else
                {
                    // Obtuse turn: true when the perpendiculars are less than 90° apart.
                    if (lastVer.AngleTo(newVer) < Math.PI / 2 - tolerance)
                    {
                        retBool = true;
                    }
                }
            }
            // Only the caller gives the result its meaning: true makes DrawMutilFromExistingPipes
            // subtract offsets.
            return retBool;
        }

        /// <summary>
        /// 获取管道信息，存入自定义类，广联达的毫米
        /// </summary>
        /// <param name="pipeList"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<DrawPipeStruct> GetPipeInfo(Document doc, List<ExistingPipeStruct> pipeLines, double? newDistance,double pipeLevel)
        {
            List<DrawPipeStruct> retList = new List<DrawPipeStruct>();
            DrawPipeStruct pipeInfo = null;
            // One DrawPipeStruct per stored pipe, in list order, keeping the Pipe itself for later
            // use.
            for (int i = 0; i < pipeLines.Count; i++)
            {
                pipeInfo = new DrawPipeStruct();
                pipeInfo.Pipe= pipeLines[i].pipe;
                pipeInfo.pipeType = pipeLines[i].pipe.PipeType;
                pipeInfo.pipeDiameter = DrawMultiPipeUtility.feetToMM(pipeLines[i].pipe.Diameter);
                // pipeLevel is added in millimetres on top of the pipe's own level offset.
                pipeInfo.levelOffSet = DrawMultiPipeUtility.feetToMM(pipeLines[i].pipe.get_Parameter(BuiltInParameter.RBS_OFFSET_PARAM).AsDouble())+pipeLevel;
                
                Parameter pr = pipeLines[i].pipe.get_Parameter(BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM);
                if (pr != null)
                {
                    ElementId peId = pr.AsElementId();
                    pipeInfo.pipingSystem = doc.GetElement(peId) as PipingSystemType;
                }
                if (i == 0)
                {
                    pipeInfo.offSet = 0;
                }
                else if (i > 0 && i < pipeLines.Count)
                {
                    if (newDistance == null)
                    {
                        // The stored distance is in feet; e.g. 0.5 becomes 152.4 mm.
                        pipeInfo.offSet = DrawMultiPipeUtility.feetToMM(pipeLines[i].distance);
                    }
                    else
                    {
                        // A given spacing overrides every stored distance except the reference
                        // pipe's.
                        pipeInfo.offSet = (double)newDistance;
                    }
                }
                retList.Add(pipeInfo);
            }
            return retList;
        }
    }

  /// <summary>
  /// Base that stores the document, selection, UI application and UI document once at construction
  /// and exposes them to subclasses as protected fields.
  /// </summary>
  public class IndependentBase
  {
    protected Document Doc = null;
    protected Selection Sel = null;
    protected UIApplication UiApp = null;
    protected UIDocument UiDoc = null;

    /// <summary>
    /// 独立类的基类
    /// </summary>
    /// <param name="doc"></param>
    /// <param name="sel"></param>
    /// <param name="uiApp"></param>
    /// <param name="uiDoc"></param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public IndependentBase(Document doc, Selection sel, UIApplication uiApp, UIDocument uiDoc)
    {
      // Handles are stored as given, without checks, so a subclass sees whatever the caller
      // supplied, including null.
      this.Doc = doc;
      this.Sel = sel;
      this.UiApp = uiApp;
      this.UiDoc = uiDoc;
    }
  }
}
