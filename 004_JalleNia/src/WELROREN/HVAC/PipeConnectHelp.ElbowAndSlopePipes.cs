/*
 * Joins Revit pipes to each other and to family-instance connectors through a shared Document.
 * NewElbowConnect cuts the corner between two crossing pipes with a new pipe made by
 * GetVertailPipe, pushes that pipe clear of a third pipe if they sit too close, and puts an elbow
 * at each end. Other methods make a single elbow at an intersection, trim or re-slope pipes so
 * they meet at a common point, and attach two pipes to the nearest free piping connectors of
 * accessories. CreatSlopPipe returns the connectors it detaches, so CreatConnPipe can rejoin them
 * after the pipes have been reshaped.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using JalleNia.CloudFamily.RevitAPI2016;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Utils.ConnectHelp;
using JalleNia.CloudFamily.Utils.MepCurveHelp;

#endregion

namespace WELROREN.HVAC
{
    public partial class PipeConnectHelp
    {
        #region New_Function

        /// <summary>
        /// 新函数，连接转换
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool NewElbowConnect(Autodesk.Revit.DB.Plumbing.Pipe verticalPipe, Autodesk.Revit.DB.Plumbing.Pipe planePipe, Autodesk.Revit.DB.Plumbing.Pipe midPipe, Autodesk.Revit.DB.Document doc, ref string msg)
        {
            // Wrapping each pipe in PipeExtend gives access to its start and end connectors and
            // their origins, which define the lines used below.
            var v_Pipe = new PipeExtend<Autodesk.Revit.DB.Plumbing.Pipe>(verticalPipe);
            var p_Pipe = new PipeExtend<Autodesk.Revit.DB.Plumbing.Pipe>(planePipe);
            var m_Pipe = new PipeExtend<Autodesk.Revit.DB.Plumbing.Pipe>(midPipe);
            var v_Line = new LineExtend(v_Pipe.StartConnector.Origin, v_Pipe.EndConnector.Origin);
            var p_Line = new LineExtend(p_Pipe.StartConnector.Origin, p_Pipe.EndConnector.Origin);
            // A null result means the pipes' lines do not meet, which ends the method with the
            // "not intersecting" message.
            var intersectionPoint = v_Line.IntersectionPoint(p_Line.Line, true);
            if (intersectionPoint != null)
            {
                // All three pipes must carry this parameter, since its values size the corner
                // offset and the clearance from midPipe; otherwise the method stops with the
                // unassigned-radius message.
                if (verticalPipe.GetParameter(PipeExtend<Autodesk.Revit.DB.Plumbing.Pipe>.BestPracticesSistanceID) != null && planePipe.GetParameter(PipeExtend<Autodesk.Revit.DB.Plumbing.Pipe>.BestPracticesSistanceID) != null && midPipe.GetParameter(PipeExtend<Autodesk.Revit.DB.Plumbing.Pipe>.BestPracticesSistanceID) != null)
                {
                    // The ternary keeps the pipe whose parameter value is not smaller. The offset
                    // below is four times that value, e.g. 0.1 gives 0.4.
                    var BigerPipe = verticalPipe.GetParameter(PipeExtend<Autodesk.Revit.DB.Plumbing.Pipe>.BestPracticesSistanceID).AsDouble() > planePipe.GetParameter(PipeExtend<Autodesk.Revit.DB.Plumbing.Pipe>.BestPracticesSistanceID).AsDouble() ? verticalPipe : planePipe;
                    var OffsetRadius = BigerPipe.GetParameter(PipeExtend<Autodesk.Revit.DB.Plumbing.Pipe>.BestPracticesSistanceID).AsDouble() * 4;
                    // Each pipe must be longer than the offset, or the new pipe's ends would fall
                    // past the pipe ends.
                    if (v_Line.Line.Length > OffsetRadius && p_Line.Line.Length > OffsetRadius)
                    {
                        // Both points are filled by GetVertailPipe with the new pipe's end
                        // positions: one on the vertical pipe's line, one on the plane pipe's
                        // line.
                        var vertailPoint = new Autodesk.Revit.DB.XYZ();
                        var planePoint1 = new Autodesk.Revit.DB.XYZ();
                        var vertailPipe = GetVertailPipe(v_Pipe, p_Pipe, intersectionPoint, BigerPipe, OffsetRadius, ref vertailPoint, ref planePoint1);
                        var tmp_Pipe = new PipeExtend<Autodesk.Revit.DB.Plumbing.Pipe>(vertailPipe);
                        // Required clearance is the mean of the new pipe's and midPipe's parameter
                        // values, e.g. 0.2 and 0.1 give 0.15; a measured distance of 0.05 then
                        // leaves a shortfall of 0.1.
                        var moveDistance = tmp_Pipe.GetDPPipeDistance(midPipe);
                        var MoveDistane = (vertailPipe.GetParameter(PipeExtend<Autodesk.Revit.DB.Plumbing.Pipe>.BestPracticesSistanceID).AsDouble() + midPipe.GetParameter(PipeExtend<Autodesk.Revit.DB.Plumbing.Pipe>.BestPracticesSistanceID).AsDouble()) / 2;
                        if (moveDistance < MoveDistane)
                        {
                            var planex = tmp_Pipe.GetDefferentPlaneInstersection(midPipe);
                            var planey = m_Pipe.GetDefferentPlaneInstersection(vertailPipe);
                            // The push direction runs from midPipe's point toward the new pipe's
                            // point, so moving by the shortfall brings the separation up to the
                            // required clearance.
                            XYZ secondMoveU =planex - planey;
                            var secondMove = secondMoveU.Normalize() * (MoveDistane - moveDistance);
                            vertailPipe.Location.Move(secondMove);
                            // The shortfall is counted against the pipes' lengths divided by sin
                            // 45°, e.g. 0.1 / 0.7071 ≈ 0.141 added to the offset; if a pipe is now
                            // too short, the created pipe is deleted so no stray element remains.
                            OffsetRadius = OffsetRadius + (MoveDistane - moveDistance) / Math.Sin(Math.PI / 4);
                            if (v_Line.Line.Length < OffsetRadius || p_Line.Line.Length < OffsetRadius)
                            {
                                msg = "管道长度不足，请重新调整管道";
                                doc.Delete(vertailPipe.Id);
                                return false;
                            }
                        }
                        // Connectors are matched by nearness: the new pipe's ends nearest each
                        // stored point, and each original pipe's free end nearest the
                        // intersection.
                        var revs = tmp_Pipe.GetCloseConnector(vertailPoint, connected: false);
                        var plans = tmp_Pipe.GetCloseConnector(planePoint1, connected: false);
                        var v_conn = v_Pipe.GetCloseConnector(intersectionPoint, connected: false);
                        var p_conn = p_Pipe.GetCloseConnector(intersectionPoint, connected: false);
                        // One elbow joins the vertical pipe to the new pipe and one joins the
                        // plane pipe to it, so the corner is replaced by two bends.
                        doc.Create.NewElbowFitting(v_conn, revs);
                        doc.Create.NewElbowFitting(p_conn, plans);
                        doc.Regenerate();
                        return true;
                    }
                    else
                    {
                        msg = "管道长度不足，请重新调整管道";
                        return false;
                    }
                }
                else
                {
                    msg = "未赋值等效管道半径";
                    return false;
                }
            }
            else
            {
                msg = "管道未相交";
                return false;
            }
        }

        /// <summary>
        /// 偏移得到垂直管道
        /// </summary>
        /// <param name="vertailPipe">垂直管道</param>
        /// <param name="planePipe">水平管道</param>
        /// <param name="interPoint">相交点</param>
        /// <param name="pipe">偏移前的管道，包含偏移前管道信息</param>
        /// <param name="offsetRadius">偏移距离</param>
        /// <param name="ptrev">返回管道偏移前方向点</param>
        /// <param name="ptpln">返回水平管道偏移前方向点</param>
        /// <returns>返回垂直管道</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Autodesk.Revit.DB.Plumbing.Pipe GetVertailPipe(PipeExtend<Autodesk.Revit.DB.Plumbing.Pipe> vertailPipe, PipeExtend<Autodesk.Revit.DB.Plumbing.Pipe> planePipe, Autodesk.Revit.DB.XYZ interPoint, Autodesk.Revit.DB.Plumbing.Pipe pipe, double offsetRadius, ref Autodesk.Revit.DB.XYZ ptrev, ref Autodesk.Revit.DB.XYZ ptpln)
        {
            // Each direction starts as end-to-start and flips when the end connector lies farther
            // from the other pipe's line, so the vector points from the intersection along the
            // pipe's body, away from the corner.
            var v_Line = new LineExtend(vertailPipe.StartConnector.Origin, vertailPipe.EndConnector.Origin);
            var p_Line = new LineExtend(planePipe.StartConnector.Origin, planePipe.EndConnector.Origin);
            var v_Vec = (vertailPipe.StartConnector.Origin - vertailPipe.EndConnector.Origin).Normalize();
            if (p_Line.Line.Distance(vertailPipe.EndConnector.Origin) > p_Line.Line.Distance(vertailPipe.StartConnector.Origin))
            {
                v_Vec = (vertailPipe.EndConnector.Origin - vertailPipe.StartConnector.Origin).Normalize();
            }
            var p_Vec = (planePipe.StartConnector.Origin - planePipe.EndConnector.Origin).Normalize();
            if (v_Line.Line.Distance(planePipe.EndConnector.Origin) > v_Line.Line.Distance(planePipe.StartConnector.Origin))
            {
                p_Vec = (planePipe.EndConnector.Origin - planePipe.StartConnector.Origin).Normalize();
            }
            // Example: intersection (0,0,0), offset 0.4, directions (0,0,1) and (1,0,0) give ends
            // (0,0,0.4) and (0.4,0,0); for perpendicular pipes the new pipe runs diagonally at 45°
            // to both.
            ptrev = interPoint.Add(offsetRadius * v_Vec);
            ptpln = interPoint.Add(offsetRadius * p_Vec);
            // The new pipe is built by RevitToolsHelp.NewPipe from the passed pipe and the two
            // offset points.
            var vertailPipe_new = RevitToolsHelp.NewPipe(pipe, ptrev, ptpln);
            return vertailPipe_new;
        }

        #region 连接管道附件

        /// <summary>
        ///     连接管道附件
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void NewDuctAccessory(List<PipeExtend<Autodesk.Revit.DB.Plumbing.Pipe>> lldu, XYZ intersectionPoint, ICollection<ElementId> fi, Document doc)
        {
            // Only the first two pipes in the list are used; fewer than two throws.
            if (lldu.Count < 2)
            {
                throw new ArgumentNullException("管道不够");
            }
            var dc = lldu[0];
            var dp = lldu[1];
            var hp = new ConnectHelper();
            // Each pipe contributes its free connector nearest the intersection point.
            var revitconn = dc.GetCloseConnector(intersectionPoint, connected: false);
            var planeconn2 = dp.GetCloseConnector(intersectionPoint, connected: false);
            ConnectorSetIterator csi = null;
            IList<Connector> list = new List<Connector>();

            // Gathers free piping-domain connectors of every listed element, skipping duplicates;
            // each element must be a family instance with an MEP model, since its connector
            // manager is read directly.
            if (fi.Count > 0)
            {
                foreach (var fi1 in fi)
                {
                    var familyInstance = doc.GetElement(fi1) as FamilyInstance;
                    csi = familyInstance.MEPModel.ConnectorManager.Connectors.ForwardIterator();
                    var count = 0;
                    while (csi.MoveNext())
                    {
                        count++;
                        var conn1 = csi.Current as Connector;
                        if (conn1 != null)
                            if (!conn1.IsConnected && !list.Contains(conn1) && conn1.Domain == Domain.DomainPiping)
                            {
                                list.Add(conn1);
                            }
                        // The counter is incremented before this check, so at most eleven
                        // connectors are examined per instance.
                        if (count > 10) break;
                    }
                }
            }

            // Each pipe end is paired with the collected connector closest to it; an empty
            // collection makes this call throw.
            var conn11 = getthenearstConnector(revitconn, list);
            var conn13 = getthenearstConnector(planeconn2, list);

            XYZ v_Vec = null;
            // Direction from the second pipe's connector toward the first's, used only for the
            // nudges below.
            v_Vec = (revitconn.Origin - planeconn2.Origin).Normalize();
            revitconn.ConnectTo(conn11);
            doc.Regenerate();
            planeconn2.ConnectTo(conn13);
            doc.Regenerate();
            // Each nudge of one millionth of a unit is undone by an equal move back, so the
            // accessories and the second pipe get a transform applied while their net displacement
            // is zero.
            ElementTransformUtils.MoveElements(doc, fi, v_Vec * 0.000001);
            ElementTransformUtils.MoveElements(doc, fi, -1 * v_Vec * 0.000001);
            ElementTransformUtils.MoveElement(doc, dp.Piping.Id, v_Vec * 0.000001);
            ElementTransformUtils.MoveElement(doc, dp.Piping.Id, -1 * v_Vec * 0.000001);
            doc.Regenerate();
        }

        /// <summary>
        /// 计算连接点中最近的连接点
        /// </summary>
        /// <param name="conn">待比较的连接点</param>
        /// <param name="list">判断集合</param>
        /// <returns>距离最近的构件连接点</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Connector getthenearstConnector(Connector conn, IList<Connector> list)
        {
            // Distances are stored in the same order as the connectors, so the index of the
            // smallest distance identifies the connector; on ties the first in list order wins.
            Connector connector = null;
            List<double> list2 = new List<double>();
            foreach (Connector connector2 in list)
            {
                list2.Add(conn.Origin.DistanceTo(connector2.Origin));
            }
            // With an empty list FindIndex returns -1 and ElementAt then throws
            // ArgumentOutOfRangeException.
            int num = list2.FindIndex((double gs) => gs == list2.Min());
            connector = list.ElementAt(num);
            return connector;
        }
        #endregion

        /// <summary>
        ///     两根管道连接为弯头
        /// </summary>
        /// <param name="pipes">两根待连接的管道</param>
        /// <param name="beReginerate">是否立即重新生成文档</param>
        /// <returns>是否成功创建弯头</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool NewElbowFitting(IList<Autodesk.Revit.DB.Plumbing.Pipe> pipes, bool beReginerate = true)
        {
            // The intersection is looked for with a tolerance of 0.030, so lines that pass close
            // without touching can still count as meeting.
            var succeed = false;
            try
            {
                if (pipes.Count < 2) throw new ArgumentNullException(nameof(pipes), "管道不足以创建弯头零件");
                var doc = pipes[0].Document;
                var pipe1Extene = new PipeExtend<Autodesk.Revit.DB.Plumbing.Pipe>(pipes[0]);
                var pipe2Extene = new PipeExtend<Autodesk.Revit.DB.Plumbing.Pipe>(pipes[1]);
                var intersectionPoint = pipe1Extene.IntersectionPoint(pipe2Extene.Piping, 0.030);
                if (intersectionPoint != null)
                {
                    Autodesk.Revit.DB.Connector closeConnector = null;
                    Autodesk.Revit.DB.Connector closeConnector2 = null;
                    // SetCloseConnector fills both connectors by reference; the elbow is made only
                    // if both were found and both are still free, otherwise false is returned with
                    // the model unchanged.
                    SetCloseConnector(pipe1Extene, pipe2Extene, intersectionPoint, ref closeConnector, ref closeConnector2);
                    if (closeConnector != null && closeConnector2 != null && closeConnector.IsConnected == false && closeConnector2.IsConnected == false)
                    {
                        doc.Create.NewElbowFitting(closeConnector, closeConnector2);
                        succeed = true;
                    }
                }
                // Skipping regeneration lets a caller make several elbows and regenerate once.
                if (beReginerate)
                {
                    doc.Regenerate();
                }
                return succeed;
            }
            catch (Exception)
            {
                succeed = false;
                throw new Exception("创建弯头零件失败");
            }
        }

        /// <summary>
        /// 连接弯头（放弃使用）
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool NewElbowFitting2(IList<Autodesk.Revit.DB.Plumbing.Pipe> pipes)
        {
            // Same flow as NewElbowFitting, except connectors come from GetNearConnectorToPoint
            // and the document is always regenerated.
            var succeed = false;
            try
            {
                if (pipes.Count < 2) throw new ArgumentNullException(nameof(pipes), "管道不足以创建弯头零件");
                var doc = pipes[0].Document;
                var pipe1Extene = new PipeExtend<Autodesk.Revit.DB.Plumbing.Pipe>(pipes[0]);
                var pipe2Extene = new PipeExtend<Autodesk.Revit.DB.Plumbing.Pipe>(pipes[1]);
                var intersectionPoint = pipe1Extene.IntersectionPoint(pipe2Extene.Piping, 0.030);
                if (intersectionPoint != null)
                {
                    var closeConnector = pipe1Extene.GetNearConnectorToPoint(intersectionPoint);
                    var closeConnector2 = pipe2Extene.GetNearConnectorToPoint(intersectionPoint);
                    if (closeConnector != null && closeConnector2 != null && closeConnector.IsConnected == false && closeConnector2.IsConnected == false)
                    {
                        doc.Create.NewElbowFitting(closeConnector, closeConnector2);
                        succeed = true;
                    }
                }
                doc.Regenerate();
                return succeed;
            }
            catch (Exception)
            {
                succeed = false;
                throw new Exception("创建弯头零件失败");
            }
        }

        #region 管道+族构件连接

        /// <summary>
        /// 管道连接管道
        /// </summary> 
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void pipeconnectpipe(Autodesk.Revit.DB.Plumbing.Pipe pipe1, XYZ xyz1, Autodesk.Revit.DB.Plumbing.Pipe pipe2, XYZ xyz2, Document doc)
        {

            // Both pipes must lie on straight lines; pipe1 keeps its start and is cut or extended
            // to the meeting point, while pipe2 is rebuilt from that point only when it has a
            // slope.
            var curve1 = (pipe1.Location as LocationCurve).Curve as Line;

            var curve2 = (pipe2.Location as LocationCurve).Curve as Line;
            var curve1start = curve1.GetEndPoint(0);
            var curve1end = curve1.GetEndPoint(1);
            var curve2start = curve2.GetEndPoint(0);
            var curve2end = curve2.GetEndPoint(1);

            var line1 = new LineExtend(curve1);

            

            // newLine11a is the point used as pipe1's new end and, for a sloped pipe2, as its new
            // start.
            var newLine11a = LineExtend.getNewLine(curve1, curve2);



            var slop = pipe2.get_Parameter(BuiltInParameter.RBS_PIPE_SLOPE);
            var slop2 = slop.AsDouble();
            var length = curve2start.DistanceTo(curve2end);

            var locationcurve = pipe2.Location as LocationCurve;

            // Example: length 10 and slope 0.02 give a rise of 10 × sin(0.02) ≈ 0.2 above pipe2's
            // old start height, placed over its old end's XY position; a zero slope leaves pipe2
            // untouched.
            if (slop2 != 0)
            {
                var height = length * Math.Sin(slop2);

                var endpnt1 = new XYZ(curve2end.X, curve2end.Y, curve2start.Z + height);

                var line1a = Autodesk.Revit.DB.Line.CreateBound(newLine11a, endpnt1);

                locationcurve.Curve = line1a;
            }

            var locationcurve1 = pipe1.Location as LocationCurve;

            locationcurve1.Curve = Autodesk.Revit.DB.Line.CreateBound(curve1start, newLine11a);

            // Regeneration comes before changePipeElbow and the geometry re-read below, so those
            // calls see the updated locations.
            doc.Regenerate();

            changePipeElbow(pipe1);
            changePipeElbow(pipe2);

            var curve1_1 = (pipe1.Location as LocationCurve).Curve as Line;

            var curve2_1 = (pipe2.Location as LocationCurve).Curve as Line;



            var line1_1 = new LineExtend(curve1_1);
            var line2_1 = new LineExtend(curve2_1);

            // Collinear or parallel lines have no single crossing, so no elbow is tried for them.
            if (!(line1_1.IsLineOnLine(curve2_1) || line1_1.IsParallel(curve2_1)))
            {
                var intersec11 = line1_1.IntersectionPoint(curve2_1);

                if (intersec11 != null)
                {
                    // The angle is measured at the crossing between the two given points, in
                    // radians and converted to degrees; only angles above 89.99 and below 170 get
                    // an elbow, e.g. 90° does, 45° and 180° do not.
                    var ang111 = (xyz1 - intersec11).AngleTo(xyz2 - intersec11);
                    if (ang111 / Math.PI * 180 > 89.99 && ang111 / Math.PI * 180 < 170)
                    {
                        creatELBOW(pipe1, pipe2, (pipe2.Location as LocationCurve).Curve.GetEndPoint(0), doc);

                        doc.Regenerate();
                    }
                }
            }
        }

        /// <summary>
        /// 创建垂直管道
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Autodesk.Revit.DB.Plumbing.Pipe CreatVertailPipe(IList<Autodesk.Revit.DB.Plumbing.Pipe> pipes, XYZ pnt)
        {
            // Needs at least two pipes; a point is taken on each pipe for pnt and the new pipe
            // runs between them.
            var newPnt1 = OnPipeIntersectionPoint(pipes[0], pnt);
            var newPnt2 = OnPipeIntersectionPoint(pipes[1], pnt);

            var newPipe = RevitToolsHelp.NewPipe(pipes[0], newPnt1, newPnt2);

            // The new pipe is given pipes[0]'s diameter, read and written through the built-in
            // diameter parameter.
            var diameterParam = pipes[0].get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
            var diameter = diameterParam.AsDouble();
            diameterParam = newPipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
            diameterParam.Set(diameter);

            return newPipe;
        }

        /// <summary>
        /// 得到新垂直管道
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Autodesk.Revit.DB.Plumbing.Pipe GetNewPipe(Autodesk.Revit.DB.Plumbing.Pipe pipe, XYZ InterPnt)
        {
            var pipe1 = pipe;
            var pipe11 = new PipeExtend<Autodesk.Revit.DB.Plumbing.Pipe>(pipe);

            // Exactly one end of the pipe is moved to InterPnt and the other is kept.
            var conn1 = pipe11.StartConnector.Connector;
            var conn2 = pipe11.EndConnector.Connector;

            var p1 = pipe11.StartConnector.Origin;
            var p2 = pipe11.EndConnector.Origin;
            if (!conn1.IsConnected && !conn2.IsConnected)
            {
                // With both ends free, the end nearer InterPnt moves, e.g. ends (0,0,0) and
                // (10,0,0) with InterPnt (2,0,0) move the start.
                if (InterPnt.DistanceTo(p1) < InterPnt.DistanceTo(p2))
                    p1 = InterPnt;
                else
                    p2 = InterPnt;
            }
            else
            {
                // A connected start keeps the start and moves the end; a connected end moves the
                // start; if both are connected, the end moves.
                if (conn1.IsConnected)
                    p2 = InterPnt;
                else if (conn2.IsConnected)
                    p1 = InterPnt;
            }
            // ChangePipeSlop takes the pipe by reference, so the returned pipe is whatever that
            // call leaves in pipe1.
            RevitToolsHelp.ChangePipeSlop(ref pipe1, p1, p2);
            return pipe1;
        }

        /// <summary>
        /// 断开管道的连接，返回原先相连的连接件
        /// </summary>
        /// <param name="pipes">待断开的管道</param>
        /// <returns>原先相连的连接件</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IList<Connector> CreatSlopPipe(IList<Autodesk.Revit.DB.Plumbing.Pipe> pipes)
        {
            // Every connected connector of every listed pipe is detached, and its former partner
            // is collected in visiting order.
            Autodesk.Revit.DB.Connector conn1 = null;
            Autodesk.Revit.DB.Connector conn11 = null;
            IList<Connector> list = new List<Connector>();
            foreach (var pipe1 in pipes)
                foreach (Connector conn in pipe1.ConnectorManager.Connectors)
                    if (conn.IsConnected)
                    {
                        conn1 = conn;
                        conn11 = RevitToolsHelp.GetConnectConnector(conn1);
                        conn1.DisconnectFrom(conn11);
                        list.Add(conn11);
                    }
            return list;
        }

        /// <summary>
        /// Rejoins the connectors returned by CreatSlopPipe to whichever pipe connectors sit at the
        /// same place after the pipes were reshaped.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void CreatConnPipe(IList<Connector> listConn, IList<Autodesk.Revit.DB.Plumbing.Pipe> pipes)
        {
            // Every stored connector is tested against every connector of every pipe, without
            // checking whether either is already connected.
            foreach (var pipe1 in pipes)
                foreach (var conn1 in listConn)
                    foreach (Connector conn in pipe1.ConnectorManager.Connectors)
                    {
                        // The first test uses IsAlmostEqualTo's default tolerance for an
                        // exact-position match.
                        if (conn1.Origin.IsAlmostEqualTo(conn.Origin))
                        {
                            conn1.ConnectTo(conn);
                        }

                        // Otherwise connectors a small gap apart (within 0.01) are joined too,
                        // wherever they lie in the model.
                        else if (conn1.Origin.IsAlmostEqualTo(conn.Origin, 0.01))
                        {
                            conn1.ConnectTo(conn);
                        }
                    }
        }

        /// <summary>
        /// 斜管加垂直管
        /// </summary>
        /// <param name="pipes">两根管道</param>
        /// <param name="index">垂直管道位置</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IList<Autodesk.Revit.DB.Plumbing.Pipe> GetSlopElbowPipe(IList<Autodesk.Revit.DB.Plumbing.Pipe> pipes, int index)
        {
            IList<Autodesk.Revit.DB.Plumbing.Pipe> list = new List<Autodesk.Revit.DB.Plumbing.Pipe>();
            // index picks the pipe treated as vertical and must be 0 or 1; any other value returns
            // null without changes.
            if (index != 0 && index != 1)
            {
                return null;
            }
            Document doc = pipes[index].Document;
            IList<XYZ> chuizhi = RevitToolsHelp.GetElementEndPoint(pipes[index]);
            LineExtend chui = new LineExtend(chuizhi[0], chuizhi[1]);
            int a = 0;
            // a is the index of the other pipe, i.e. 1 when index is 0 and 0 when index is 1.
            if (index == 0)
            {
                a = 1;
            }
            IList<XYZ> pl = RevitToolsHelp.GetElementEndPoint(pipes[a]);
            var vertailLength = chuizhi[0].DistanceTo(chuizhi[1]);
            var planeLength = pl[0].DistanceTo(pl[1]);
            XYZ plpnt = new XYZ();
            Line planeline = Line.CreateBound(pl[0], pl[1]);
            // The meeting point is where the vertical pipe's line crosses the other pipe's bound
            // line.
            plpnt = chui.IntersectionPoint(planeline, true);
            // RevitToolsHelp.OrderPipePoint orders each pipe's end points relative to the meeting
            // point, and element 0 is kept as the fixed end of each pipe.
            IList<XYZ> chuizhiPnts = RevitToolsHelp.OrderPipePoint(pipes[index], plpnt);
            IList<XYZ> plPnts = RevitToolsHelp.OrderPipePoint(pipes[a], plpnt);

            // The meeting point's height is reset to the kept vertical end's Z plus the value from
            // GetSlopValue, so both pipes end at one raised or lowered point.
            var slop = RevitToolsHelp.GetSlopValue(chuizhiPnts[0], chuizhiPnts[1], plpnt);
            plpnt = new XYZ(plpnt.X, plpnt.Y, chuizhiPnts[0].Z + slop);

            var v_pipe = pipes[index];
            var p_pipe = pipes[a];

            // Both pipes are reshaped by reference to run from their kept end to the common point;
            // the list returns them vertical pipe first, then the other.
            RevitToolsHelp.ChangePipeSlop(ref v_pipe, chuizhiPnts[0], plpnt);
            RevitToolsHelp.ChangePipeSlop(ref p_pipe, plPnts[0], plpnt);

            list.Add(v_pipe);
            list.Add(p_pipe);
            return list;
        }

        #endregion

        #endregion
    }
}
