/*
 * Joins Revit pipes with elbow fittings and supplies the geometric checks that support this.
 * NewBeatchFitting orders the pipes with GroupPipe, while the NewSomeConnect overloads wrap them
 * with createPipeExtends; all three then hand the wrapped pipes to connectPipe. creatELBOW and
 * createElbowByProjection choose one connector on each of two pipes, call changePipeElbow on both
 * pipes, and create the elbow with NewElbowFitting. The angle checks and getConnectPoints find
 * where two pipes meet and which end of each is nearer that point. IsPipesOnPlane tests whether
 * every distinct pipe endpoint lies on one plane, using CalcProjPointByPlane. Methods that delete
 * or create elements need an open Revit transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using JalleNia.CloudFamily.RevitAPI2016;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Utils.ConnectHelp;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Policy;
using System.Security.Principal;

namespace WELROREN.HVAC
{
    public partial class PipeConnectHelp
    {

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void createElbowByProjection(Pipe pipe1, XYZ point1, Pipe pipe2, XYZ point2, Document doc, Pipe referencePipe, XYZ referencePoint)
        {
            // The location curves of pipe1 and referencePipe are read as straight lines.
            // referencePipe only fixes where the elbow goes and is never connected.
            LineExtend line1 = new LineExtend(((pipe1 as Pipe).Location as LocationCurve).Curve as Line);
            LineExtend referenceLine = new LineExtend(((referencePipe as Pipe).Location as LocationCurve).Curve as Line);

            // Dropping every endpoint to Z=0 turns both lines into plan lines, so they can cross
            // even at different heights. For example, a pipe at Z=10 and one at Z=3 that cross in
            // plan still give a point.
            XYZ flatStart1 = new XYZ(line1.StartPoint.X, line1.StartPoint.Y, 0);
            XYZ flatEnd1 = new XYZ(line1.EndPoint.X, line1.EndPoint.Y, 0);
            XYZ flatStart2 = new XYZ(referenceLine.StartPoint.X, referenceLine.StartPoint.Y, 0);
            XYZ flatEnd2 = new XYZ(referenceLine.EndPoint.X, referenceLine.EndPoint.Y, 0);
            LineExtend flatLine1 = new LineExtend(flatStart1, flatEnd1);
            LineExtend flatLine2 = new LineExtend(flatStart2, flatEnd2);
            // The plan crossing is projected back onto pipe1's real 3D line, which gives the spot
            // on pipe1 where the elbow belongs.
            XYZ intersection = flatLine1.IntersectionPoint(flatLine2.Line, false);
            XYZ projected = line1.GetProject(intersection);

            // pipe1's connector is chosen with the projected point in mind. pipe2 simply takes its
            // connector nearest point2.
            PipeExtend<Pipe> piping1 = new PipeExtend<Pipe>(pipe1, point1);
            Connector connector1 = piping1.GetAppropriateConnector(projected);

            PipeExtend<Pipe> piping2 = new PipeExtend<Pipe>(pipe2);
            Connector connector2 = piping2.GetCloseConnector(point2, false);

            changePipeElbow(pipe1);
            changePipeElbow(pipe2);

            // If a chosen connector already holds a pipe fitting, that fitting is deleted and the
            // document regenerated so IsConnected reads fresh. A connector joined to anything of
            // another category is left as it is.
            if (connector1.IsConnected)
            {
                Element owner1 = RevitToolsHelp.GetConnectConnector(connector1).Owner;
                BuiltInCategory category1 = (BuiltInCategory)owner1.Category.Id.IntegerValue;
                if (category1 == BuiltInCategory.OST_PipeFitting)
                {
                    doc.Delete(owner1.Id);
                    doc.Regenerate();
                }
            }
            if (connector2.IsConnected)
            {
                Element owner2 = RevitToolsHelp.GetConnectConnector(connector2).Owner;
                BuiltInCategory category2 = (BuiltInCategory)owner2.Category.Id.IntegerValue;
                if (category2 == BuiltInCategory.OST_PipeFitting)
                {
                    doc.Delete(owner2.Id);
                    doc.Regenerate();
                }
            }
            // The elbow is created only when both connectors are free. Otherwise the method ends
            // without creating anything or reporting it.
            if (!connector1.IsConnected && !connector2.IsConnected)
            {
                doc.Create.NewElbowFitting(connector1, connector2);
            }
        }

        /// <summary>
        /// 两个管道新建弯头(可能会造成管段重叠2023年5月20日)
        /// </summary>
        /// <param name="pipe1"></param>
        /// <param name="pipe2"></param>
        /// <param name="newPipeXYZ"></param>
        /// <param name="doc"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool creatELBOW(Pipe pipe1, Pipe pipe2, XYZ newPipeXYZ, Document doc)
        {
            changePipeElbow(pipe1);
            changePipeElbow(pipe2);

            PipeExtend<Pipe> piping1 = new PipeExtend<Pipe>(pipe1);
            // Both connectors are the ones nearest newPipeXYZ, so that point should sit near the
            // ends that are to meet.
            Connector closeconnector1 = piping1.GetCloseConnector(newPipeXYZ, false);

            PipeExtend<Pipe> piping2 = new PipeExtend<Pipe>(pipe2);
            Connector closeconnector2 = piping2.GetCloseConnector(newPipeXYZ, false);

            // Reads the first elbow rule of pipe1's routing preferences. If its part is not a
            // FamilySymbol, the method returns false before creating anything.
            FamilySymbol type = doc.GetElement((pipe1.PipeType as MEPCurveType).RoutingPreferenceManager.GetRule(RoutingPreferenceRuleGroupType.Elbows, 0).MEPPartId) as FamilySymbol;
            if (type == null)
            {
                return false;
            }
            doc.Create.NewElbowFitting(closeconnector1, closeconnector2);
            return true;
        }

        /// <summary>
        /// 判断两管道相连夹角是否不小于89度
        /// </summary>
        /// <param name="pipes"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool isAngleNotLessThan89(IList<Pipe> pipes)
        {
            // Gives false only when the angle between the pipes, measured at their meeting point,
            // is below 89 degrees.
            bool result = true;
            XYZ intersection = null;
            PipeExtend<Pipe> piping1 = new PipeExtend<Pipe>(pipes[0]);
            PipeExtend<Pipe> piping2 = new PipeExtend<Pipe>(pipes[1]);
            intersection = piping1.IntersectionPoint(piping2.Piping);
            XYZ start1 = piping1.StartConnector.Origin;
            XYZ end1 = piping1.EndConnector.Origin;
            // The direction points from the far end toward the end nearer the intersection, so
            // both vectors point into the joint. Example: a pipe from (0,0,0) to (10,0,0) meeting
            // at (10,0,0) gives (1,0,0).
            XYZ direction1 = (start1.DistanceTo(intersection) > end1.DistanceTo(intersection)) ? end1.Subtract(start1).Normalize() : start1.Subtract(end1).Normalize();

            XYZ start2 = piping2.StartConnector.Origin;
            XYZ end2 = piping2.EndConnector.Origin;
            XYZ direction2 = (start2.DistanceTo(intersection) > end2.DistanceTo(intersection)) ? end2.Subtract(start2).Normalize() : start2.Subtract(end2).Normalize();
            // With both vectors pointing into the joint, pipes that run straight on give 180
            // degrees, a right-angle bend gives 90, and a fold back gives near 0. The result is
            // treated as radians and converted to degrees below.
            double angle = RevitToolsHelp.GetTwoVectorAngle(direction1, direction2, direction1.CrossProduct(direction2));
            if (((angle / Math.PI) * 180) < 89)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 判断两管道相连夹角不能小于60度
        /// </summary>
        /// <param name="pipes"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool isAngleNotLessThan60(IList<Pipe> pipes)
        {
            // Same measurement as isAngleNotLessThan89, only with a 60 degree limit.
            bool result = true;
            XYZ intersection = null;
            PipeExtend<Pipe> piping1 = new PipeExtend<Pipe>(pipes[0]);
            PipeExtend<Pipe> piping2 = new PipeExtend<Pipe>(pipes[1]);
            intersection = piping1.IntersectionPoint(piping2.Piping);
            XYZ start1 = piping1.StartConnector.Origin;
            XYZ end1 = piping1.EndConnector.Origin;
            // Each vector points toward the joint, as in isAngleNotLessThan89.
            XYZ direction1 = (start1.DistanceTo(intersection) > end1.DistanceTo(intersection)) ? end1.Subtract(start1).Normalize() : start1.Subtract(end1).Normalize();

            XYZ start2 = piping2.StartConnector.Origin;
            XYZ end2 = piping2.EndConnector.Origin;
            XYZ direction2 = (start2.DistanceTo(intersection) > end2.DistanceTo(intersection)) ? end2.Subtract(start2).Normalize() : start2.Subtract(end2).Normalize();
            double angle = RevitToolsHelp.GetTwoVectorAngle(direction1, direction2, direction1.CrossProduct(direction2));
            if (((angle / Math.PI) * 180) < 60)
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// 提取两根管子的相连的位置XYZ
        /// </summary>
        /// <param name="pipes"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private List<XYZ> getConnectPoints(IList<Pipe> pipes)
        {
            // Returns two points in pipe order: the endpoint of pipes[0], then of pipes[1], that
            // lies nearer the pipes' intersection.
            List<XYZ> points = new List<XYZ>();
            XYZ intersection = null;
            PipeExtend<Pipe> piping1 = new PipeExtend<Pipe>(pipes[0]);
            PipeExtend<Pipe> piping2 = new PipeExtend<Pipe>(pipes[1]);
            intersection = piping1.IntersectionPoint(piping2.Piping);
            XYZ start1 = piping1.StartConnector.Origin;
            XYZ end1 = piping1.EndConnector.Origin;
            // When both ends are equally far from the intersection, the start point is chosen.
            XYZ near1 = (start1.DistanceTo(intersection) > end1.DistanceTo(intersection)) ? end1 : start1;

            XYZ start2 = piping2.StartConnector.Origin;
            XYZ end2 = piping2.EndConnector.Origin;
            XYZ near2 = (start2.DistanceTo(intersection) > end2.DistanceTo(intersection)) ? end2 : start2;
            points.Add(near1); points.Add(near2);
            return points;
        }

        /// <summary>
        /// 创建单个弯头连接管段
        /// </summary>
        /// <param name="pipes">每一组连接管段的最多的个数不能超过5根 一群相连管段 第一个管子为X 第二根管子为Y 第三根管子为 第一根和第二根的中间部位 若有第四根则以第四根为主 第三根为变量 若有第五根则以第五根为主 第六根为变量或者</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool NewBeatchFitting(ref IList<Autodesk.Revit.DB.Plumbing.Pipe> pipes)
        {
            // Builds the connections for an unordered group of pipes.
            bool result = false;
            try
            {
                // A null or single-pipe list is rejected before any document access.
                if (pipes == null || pipes.Count < 2)
                {
                    throw new ArgumentNullException("pipes", "pipes不能为空或者个数小于2");
                }

                Document doc = pipes.First<Pipe>().Document;
                //排列好序号的
                IList<JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Autodesk.Revit.DB.Plumbing.Pipe>> sortedPipes = new List<PipeExtend<Autodesk.Revit.DB.Plumbing.Pipe>>();

                // GroupPipe puts the pipes in connection order. Only its sortedPipes result is
                // used.
                GroupPipe<Pipe> g_pipe = new GroupPipe<Pipe>(pipes);
                g_pipe.Execute();
                sortedPipes = g_pipe.sortedPipes;


                // pipes is passed by ref, so connectPipe can replace the caller's list.
                result = connectPipe(sortedPipes, doc, ref pipes, false, 0d, null);
                return result;
            }
            catch (Exception ex)
            {
                // Every exception, including the argument check above, is rethrown to the caller.
                result = false;
                throw ex;
            }
        }

        /// <summary>
        /// 创建多个弯头连接管段
        /// </summary>
        /// <param name="pipes">组连接管段的最多的个数不能超过5根 一群相连管段 第一个管子为X 第二根管子为Y 第三根管子为 第一根和第二根的中间部位 若有第四根则以第四根为主 第三根为变量 若有第五根则以第五根为主 第六根为变量或者</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool NewSomeConnect(IList<Autodesk.Revit.DB.Plumbing.Pipe> pipes)
        {
            // Unlike NewBeatchFitting, the pipes are wrapped in list order without grouping.
            bool result = true;
            try
            {
                if (pipes == null || pipes.Count < 2)
                {
                    throw new System.Exception("管道没有连接");
                }

                Document doc = pipes.First<Pipe>().Document;
                IList<PipeExtend<Pipe>> ptPs = new List<PipeExtend<Pipe>>();

                ptPs = createPipeExtends(pipes);
                // If fewer than two wrappers come back, nothing is connected and true is returned.
                if (ptPs != null && ptPs.Count > 1)
                {
                    result = connectPipe(ptPs, doc, ref pipes, false, 0d, null);
                }
                return result;
            }
            catch (Exception ex)
            {
                result = false;
                throw ex;
            }
        }

        /// <summary>
        ///  创建多个弯头连接管段
        /// </summary>
        /// <param name="pipes"></param>
        /// <param name="errorMSG"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<Pipe> NewSomeConnect(IList<Pipe> pipes, ref string errorMSG)
        {
            // There is no argument check here. A null or empty list makes First throw, and the
            // catch below turns that into errorMSG plus a null return.
            bool result = true;
            try
            {
                Document doc = pipes.First<Pipe>().Document;
                IList<PipeExtend<Pipe>> ptPs = new List<PipeExtend<Pipe>>();
                ptPs = createPipeExtends(pipes);
                if (ptPs != null && ptPs.Count > 1)
                {
                    result = connectPipe(ptPs, doc, ref pipes, false, 0d, null);
                }
                // A false connectPipe result is reported in the same way as an exception: an error
                // message and null.
                if (!result)
                {
                    errorMSG = "管道没有连接";
                    return null;
                }
                // Returns a new list holding the pipes as connectPipe left them.
                return pipes.ToList<Pipe>();
            }
            catch (Exception)
            {
                errorMSG = "管道没有连接";
                return null;
            }
        }


        /// <summary>
        /// 返回三点位置信息
        /// </summary>
        /// <param name="pipes"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private IList<XYZ> getThreePoints(IList<JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Autodesk.Revit.DB.Plumbing.Pipe>> pipes)
        {
            // Returns three points: a point on each pipe, then the bend point. An empty list is
            // returned when fewer than two connectors are found.
            IList<XYZ> points = new List<XYZ>();
            IList<Connector> connectors = pipes[0].GetAppropriateConnector(pipes[1].Piping);
            XYZ middle = null;
            XYZ corner = null;
            if (connectors != null && connectors.Count > 1)
            {
                // pipes[0] counts as vertical when its ends differ by less than 0.0001 in both X
                // and Y.
                if ((Math.Abs(pipes[0].StartConnector.Origin.X - pipes[0].EndConnector.Origin.X) < 0.0001) && (Math.Abs(pipes[0].StartConnector.Origin.Y - pipes[0].EndConnector.Origin.Y) < 0.0001))
                {
                    //管道1垂直
                    middle = new XYZ(connectors[0].Origin.X, connectors[1].Origin.Y, (connectors[0].Origin.Z + connectors[1].Origin.Z) / 2);
                    // For a vertical first pipe, middle takes X from connectors[0], Y from
                    // connectors[1] and the average of their Z. Both pipes are projected onto it,
                    // and middle itself is the third point.
                    XYZ project1 = pipes[0].GetProject(middle, true);
                    XYZ project2 = pipes[1].GetProject(middle, true);
                    points.Add(project1);
                    points.Add(project2);
                    points.Add(middle);
                }
                else
                {
                    // Both connectors free: the bend sits halfway between them. Otherwise middle
                    // comes from GetDistanceConnector on the pipe whose connector is connected,
                    // with connectors[0] checked first.
                    if (!connectors[0].IsConnected && !connectors[1].IsConnected)
                    {
                        middle = (connectors[0].Origin + connectors[1].Origin) / 2;
                    }
                    else if (connectors[0].IsConnected)
                    {
                        middle = pipes[0].GetDistanceConnector(connectors[0].Origin).Origin;
                    }
                    else
                    {
                        middle = pipes[1].GetDistanceConnector(connectors[1].Origin).Origin;
                    }
                    XYZ project1 = pipes[0].GetProject(middle, true);
                    XYZ project2 = pipes[1].GetProject(middle, true);
                    // The corner takes project2's plan position at project1's height. For example,
                    // project1 (0,0,3) and project2 (5,2,8) give a corner of (5,2,3).
                    corner = new XYZ(project2.X, project2.Y, project1.Z);
                    points.Add(project1);
                    points.Add(project2);
                    points.Add(corner);
                }
            }
            return points;
        }


        /// <summary>
        /// 判断n个MEPCurve集合是否共面
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="pipes"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsPipesOnPlane<T>(IList<T> pipes) where T : MEPCurve
        {
            // Collects the distinct endpoints, using IsAlmostEqualTo's default tolerance, so
            // shared joint points count once.
            List<XYZ> lstPts = new List<XYZ>();
            foreach (T tmp in pipes)
            {
                PipeExtend<T> p = new PipeExtend<T>(tmp);
                XYZ pt1 = p.StartConnector.Origin;
                XYZ pt2 = p.EndConnector.Origin;

                if (!lstPts.Any(pt => pt.IsAlmostEqualTo(pt1)))
                    lstPts.Add(pt1);
                if (!lstPts.Any(pt => pt.IsAlmostEqualTo(pt2)))
                    lstPts.Add(pt2);
            }

            XYZ normalVector = null;
            // Looks for the first point that, with lstPts[0] and lstPts[1], forms a real triangle.
            // Its cross product becomes the plane normal, which is not normalized.
            for (int i = 2; i < lstPts.Count; i++)
            {
                XYZ vect1 = (lstPts[1] - lstPts[0]).Normalize();
                XYZ vect2 = (lstPts[i] - lstPts[1]).Normalize();
                // When vect2 is parallel to vect1, the third point is also tested against
                // lstPts[0]. A point collinear with the first two is skipped.
                if (vect1.IsAlmostEqualTo(vect2, 0.0001) || vect1.IsAlmostEqualTo(-vect2, 0.0001))
                {
                    //外围向量平行重合
                    XYZ vect3 = (lstPts[i] - lstPts[0]).Normalize();
                    if (vect1.IsAlmostEqualTo(vect3, 0.0001) || vect1.IsAlmostEqualTo(-vect3, 0.0001))
                    {
                        continue;
                    }
                    else
                    {
                        normalVector = vect1.CrossProduct(vect3);
                        break;
                    }
                }
                else
                {
                    normalVector = vect1.CrossProduct(vect2);
                    break;
                }
            }
            // No normal means fewer than three distinct points or all of them on one line. Such a
            // set is counted as planar.
            if (normalVector == null)
            {
                return true;
            }
            else
            {
                Plane plane = RevitVersionExtension.CreatePlane(normalVector, lstPts[0]);

                // Each later point must equal its own projection onto the plane within 0.0001, so
                // any point off the plane gives false.
                for (int i = 2; i < lstPts.Count; i++)
                {
                    XYZ ptProj = CalcProjPointByPlane(lstPts[i], plane);
                    if (!ptProj.IsAlmostEqualTo(lstPts[i], 0.0001))
                        return false;
                }
                return true;
            }
        }


        /// <summary>  
        /// 计算点在给定平面的投影点  
        /// </summary>  
        /// <param name="ptTest">被投影的点</param>  
        /// <param name="planeProj">投影平面</param>  
        /// <returns>点在平面的投影点</returns>  
        ///   
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public XYZ CalcProjPointByPlane(XYZ ptTest, Plane planeProj)
        {
            // Reflects the point through the plane and takes the midpoint of the point and its
            // mirror image, which is the foot of the perpendicular. For example, with the plane
            // z=0, (1,2,4) mirrors to (1,2,-4), and the midpoint is (1,2,0).
            Transform trs = Transform.CreateReflection(planeProj);
            XYZ ptOtherSide = trs.OfPoint(ptTest);
            XYZ ptMiddle = (ptOtherSide + ptTest) * 0.5;
            return ptMiddle;
        }
    }
}
