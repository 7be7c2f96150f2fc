/*
 * Connects a sprinkler's free connector to a main pipe in a Revit document, either with a takeoff
 * on the unsplit main pipe or by splitting the main pipe and inserting a tee. Each connect method
 * draws a line from the sprinkler connector through a second point from GetPoint2 and looks for
 * where that line meets the main pipe's axis. If it meets, one branch pipe runs straight to that
 * point; otherwise intspoint2 supplies a foot point on the pipe and a bend point, and two pipes
 * joined by an elbow make the route. The tee methods wrap their edits in a SubTransaction, so a
 * transaction must already be open on the document. judgeWhatConnectFunction chooses between the
 * two styles from the sprinklers' connector orientations, and the private helpers convert between
 * millimetres and Revit's internal feet (304.8 mm each).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using MepCurveHelp = JalleNia.CloudFamily.Utils.MepCurveHelp;

namespace WELROREN.HVAC
{
    /// <summary>
    /// 管道连接的帮助类
    /// </summary>
    public partial class PipeConnectHelp
    {
        #region 暂时废弃

        #region 建立连接
        /// <summary>
        /// 管道连接喷头支管连接方式
        /// </summary>
        /// <param name="pipe">要连接的管道</param>
        /// <param name="sprinklers">要连接的喷头族类型</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool PipeConnectHSprinklersTakeOff(Pipe pipe, FamilyInstance sprinklers)
        {
            // Stays false when neither a meeting point nor a two-point bend route is found; every
            // exception from the Revit calls is also turned into false instead of propagating.
            bool result = false;
            try
            {
                Document doc = pipe.Document;
                //先找到与管道最近的连接件，要求只有一个可连接接件，其余已连接
                Connector connectorindex = GetOneConnector(sprinklers);
                //判断喷头安装类型，
                IList<XYZ> pointFi = new List<XYZ>();
                // The sprinkler line runs from its free connector's origin through the point
                // GetPoint2 derives from that connector; the two points must differ, or
                // Line.CreateBound below throws and the catch returns false.
                pointFi.Add(connectorindex.Origin);
                pointFi.Add(GetPoint2(connectorindex));
                MepCurveHelp.PipeExtend<Pipe> pipeExtend = new MepCurveHelp.PipeExtend<Pipe>(pipe);
                Curve curveindex = Line.CreateBound(pointFi[0], pointFi[1]);
                Curve curve = Line.CreateBound(pipeExtend.StartConnector.Origin, pipeExtend.EndConnector.Origin);
                // Both lines are made unbound so GetIntsP can find a meeting point beyond the ends
                // of either drawn segment.
                curveindex.MakeUnbound();
                curve.MakeUnbound();
                XYZ ptaa = GetIntsP(curveindex, curve);
                // When GetIntsP returns null, PtCompare may still accept a near miss of up to 5 mm
                // and set ptaa.
                PtCompare(pointFi[0], pointFi[1], pipeExtend.StartConnector.Origin, pipeExtend.EndConnector.Origin, ref ptaa);
                if (ptaa != null)
                {
                    // Direct case: a single branch pipe, created from the main pipe, runs from the
                    // meeting point on the main pipe's axis to the sprinkler connector, and is
                    // then attached to the sprinkler.
                    Pipe pipeConnect = RevitToolsHelp.NewPipe(pipe, ptaa, connectorindex.Origin);
                    JudgeElbow(connectorindex, pipeConnect);
                    RevitToolsHelp.ConnectTwoElement(connectorindex, pipeConnect);
                    // Regenerate before wrapping the new pipe so that the connector looked up at
                    // ptaa reflects the model after the connection; the takeoff then joins that
                    // end of the branch to the main pipe without splitting it.
                    doc.Regenerate();
                    MepCurveHelp.PipeExtend<Pipe> pipeExtendN = new MepCurveHelp.PipeExtend<Pipe>(pipeConnect);
                    doc.Create.NewTakeoffFitting(pipeExtendN.GetAppropriateConnector(ptaa), pipeExtend.Piping);
                    result = true;
                }
                else
                {
                    // intspoint2's signature requires type, but its value is not read here; the
                    // takeoff is placed whether the foot point lies inside the pipe or not.
                    int type = 1;
                    // Bend case: intpointFi[0] is the foot of the second sprinkler point on the
                    // main pipe and intpointFi[1] is the bend point on the sprinkler line; with
                    // fewer than two points no route exists and false is returned.
                    IList<XYZ> intpointFi = intspoint2(pointFi[0], pointFi[1], pipeExtend, ref type);
                    if(intpointFi!=null && intpointFi.Count > 1)
                    {
                        // The sprinkler leg runs from the bend point to the sprinkler; pipe2 runs
                        // from the foot point on the main pipe to the bend point.
                        Pipe pipeConnect = RevitToolsHelp.NewPipe(pipe, intpointFi[1], connectorindex.Origin);
                        JudgeElbow(connectorindex, pipeConnect);
                        RevitToolsHelp.ConnectTwoElement(connectorindex, pipeConnect);
                        Pipe pipe2 = RevitToolsHelp.NewPipe(pipeExtend.Piping, intpointFi[0], intpointFi[1]);
                        JudgeElbow(connectorindex, pipe2);
                        doc.Regenerate();
                        MepCurveHelp.PipeExtend<Pipe> Extend3 = new MepCurveHelp.PipeExtend<Pipe>(pipeConnect);
                        MepCurveHelp.PipeExtend<Pipe> Extend4 = new MepCurveHelp.PipeExtend<Pipe>(pipe2);
                        // The elbow joins the two new pipes at the bend point, and the takeoff
                        // then joins pipe2's other end to the main pipe at the foot point.
                        doc.Create.NewElbowFitting(Extend3.GetAppropriateConnector(intpointFi[1]), Extend4.GetAppropriateConnector(intpointFi[1]));
                        doc.Create.NewTakeoffFitting(Extend4.GetAppropriateConnector(intpointFi[0]), pipeExtend.Piping);
                        result = true;
                    }
                }
                return result;
            }
            catch (Exception)
            {
                result = false;
                return result;
            }
        }

        /// <summary>
        /// 管道连接喷头支管连接方式
        /// </summary>
        /// <param name="pipe">要连接的管道</param>
        /// <param name="sprinklers">要连接的喷头族类型</param>
        /// <param name="connectBatch">是否批量管道连接</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Pipe PipeConnectHSprinklersTakeOff(Pipe pipe, FamilyInstance sprinklers, bool connectBatch)
        {
            // Follows the same steps as the bool overload but returns the branch pipe that touches
            // the main pipe: the single branch in the direct case, or pipe2 in the bend case. It
            // returns null when no route is found or any call throws.
            Pipe pipeResult = null;
            try
            {
                Document doc = pipe.Document;
                //先找到与管道最近的连接件，要求只有一个可连接接件，其余已连接
                Connector connectorindex = GetOneConnector(sprinklers);
                //判断喷头安装类型，
                IList<XYZ> pointFi = new List<XYZ>();
                pointFi.Add(connectorindex.Origin);
                pointFi.Add(GetPoint2(connectorindex));
                MepCurveHelp.PipeExtend<Pipe> pipeExtend = new MepCurveHelp.PipeExtend<Pipe>(pipe);
                Curve curveindex = Line.CreateBound(pointFi[0], pointFi[1]);
                Curve curve = Line.CreateBound(pipeExtend.StartConnector.Origin, pipeExtend.EndConnector.Origin);
                curveindex.MakeUnbound();
                curve.MakeUnbound();
                XYZ ptaa = GetIntsP(curveindex, curve);
                PtCompare(pointFi[0], pointFi[1], pipeExtend.StartConnector.Origin, pipeExtend.EndConnector.Origin, ref ptaa);
                if (ptaa != null)
                {
                    Pipe pipeConnect = RevitToolsHelp.NewPipe(pipe, ptaa, connectorindex.Origin);
                    JudgeElbow(connectorindex, pipeConnect);
                    RevitToolsHelp.ConnectTwoElement(connectorindex, pipeConnect);
                    doc.Regenerate();
                    MepCurveHelp.PipeExtend<Pipe> pipeExtendN = new MepCurveHelp.PipeExtend<Pipe>(pipeConnect);
                    doc.Create.NewTakeoffFitting(pipeExtendN.GetAppropriateConnector(ptaa), pipeExtend.Piping);
                    // The returned pipe is the one whose end sits on the main pipe, so the caller
                    // can continue from it.
                    pipeResult = pipeExtendN.Piping;
                }
                else
                {
                    int type = 1;
                    IList<XYZ> intpointFi = intspoint2(pointFi[0], pointFi[1], pipeExtend, ref type);
                    if (intpointFi != null && intpointFi.Count > 1)
                    {
                        Pipe pipeConnect = RevitToolsHelp.NewPipe(pipe, intpointFi[1], connectorindex.Origin);
                        JudgeElbow(connectorindex, pipeConnect);
                        RevitToolsHelp.ConnectTwoElement(connectorindex, pipeConnect);
                        Pipe pipe2 = RevitToolsHelp.NewPipe(pipeExtend.Piping, intpointFi[0], intpointFi[1]);
                        JudgeElbow(connectorindex, pipe2);
                        doc.Regenerate();
                        MepCurveHelp.PipeExtend<Pipe> Extend3 = new MepCurveHelp.PipeExtend<Pipe>(pipeConnect);
                        MepCurveHelp.PipeExtend<Pipe> Extend4 = new MepCurveHelp.PipeExtend<Pipe>(pipe2);
                        doc.Create.NewElbowFitting(Extend3.GetAppropriateConnector(intpointFi[1]), Extend4.GetAppropriateConnector(intpointFi[1]));
                        doc.Create.NewTakeoffFitting(Extend4.GetAppropriateConnector(intpointFi[0]), pipeExtend.Piping);
                        // Extend4 wraps pipe2, the leg that carries the takeoff at the foot point.
                        pipeResult = Extend4.Piping;
                    }
                }
                return pipeResult;
            }
            catch (Exception)
            {
                pipeResult = null;
                return pipeResult;
            }
        }

        /// <summary>
        /// 判断喷头连接选用何种方法;
        /// 三通 或者 支管方式连接
        /// </summary>
        /// <param name="listFi">喷头列表</param>
        /// <returns>true:支管连接，反之，三通连接</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool judgeWhatConnectFunction(IList<Element> listFi)
        {
            // Counts only sprinklers. A connector whose BasisZ has a Z of exactly 0 counts as
            // horizontal, and any other counts as vertical. The method returns true (takeoff) only
            // when horizontal connectors strictly outnumber vertical ones, so ties and an empty
            // list give false (tee). Example: 3 horizontal and 2 vertical give true, while 2 and 2
            // give false.
            bool result = false;
            int countshuipin = 0;
            int countshuizhi = 0;
            foreach (Element item in listFi)
            {
                // Every element must be a FamilyInstance, because Category is read from the cast
                // result without a null check.
                FamilyInstance fmin = item as FamilyInstance;
                BuiltInCategory ele = (BuiltInCategory)fmin.Category.Id.IntegerValue;
                if (ele == BuiltInCategory.OST_Sprinklers)
                {
                    Connector connector = RevitToolsHelp.GetElementConnector(fmin);
                    // The comparison is exact, so a connector tilted even slightly away from
                    // horizontal counts as vertical.
                    if (connector.CoordinateSystem.BasisZ.Z == 0)
                    {
                        countshuipin++;
                    }
                    else
                    {
                        countshuizhi++;
                    }
                }
            }
            if ((countshuizhi >= countshuipin))
            {
                result = false;
            }
            else
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// 使用近似平行的情况下，进行判断是否是直角，如果是直角就直接进行弯管连接
        /// </summary>
        /// <param name="pipe1"></param>
        /// <param name="pipe2"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool JudgeElbow(Pipe pipe1, Pipe pipe2)
        {
            // Pairs the two pipes, hands them to NewElbowFitting with true, and returns its result
            // unchanged.
            IList<Pipe> listfi = new List<Pipe>();
            listfi.Add(pipe1);
            listfi.Add(pipe2);
            return NewElbowFitting(listfi, true);
        }
        #endregion

        #region 支管连接部分辅助组件
        /// <summary>
        /// 获取矢量 dir是根基某个方向，
        /// </summary>
        /// <param name="length"></param>
        /// <param name="dir">1表示y，其余表示x</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private XYZ GetDirdia(double length, int dir)
        {
            // length is taken in millimetres and divided by 304.8 to give feet; for example, 609.6
            // with dir 1 gives (0, 2, 0).
            if (dir == 1)
            {
                return length / 304.8 * new XYZ(0, 1, 0);
            }
            else
            {
                return length / 304.8 * new XYZ(1, 0, 0);
            }
        }
        /// <summary>
        /// 获得跳转后的点
        /// </summary>
        /// <param name="element"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private XYZ GetOffset(Element element, XYZ p1, XYZ p2, double length)
        {
            // Picks whichever candidate direction makes the smaller angle with the element
            // connector's Z axis (p1 on a tie) and scales it by length converted from millimetres
            // to feet. The result has that length only if the chosen vector has unit length.
            Connector connector = RevitToolsHelp.GetElementConnector(element);
            XYZ bz = connector.CoordinateSystem.BasisZ;
            if (bz.AngleTo(p1) <= bz.AngleTo(p2))
            {
                return length / 304.8 * p1;
            }
            else
            {
                return length / 304.8 * p2;
            }

        }



        /// <summary>
        /// 调整管道大小
        /// </summary>
        /// <param name="pipe"></param>
        /// <param name="length"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetDiaPipe(Pipe pipe, double length)
        {
            // length is in feet here and is multiplied by 304.8 before SetDiameter, the reverse of
            // the conversion in GetDirdia; for example, 0.5 becomes 152.4.
            MepCurveHelp.PipeExtend<Pipe> pipeExtend = new MepCurveHelp.PipeExtend<Pipe>(pipe);
            pipeExtend.SetDiameter(length * 304.8);
        }
        /// <summary>
        /// 获得交点 ,type=1 是在范围内部相交情况，返回交点和普通point ，
        /// type=0 表示延长相交，返回交点半径平行相交情况下的朝向点
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="pipeExtend"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IList<XYZ> intspoint2(XYZ p1, XYZ p2, MepCurveHelp.PipeExtend<Pipe> pipeExtend, ref int type)
        {
            // result[0] is always added, but result[1] only when the sprinkler line meets the
            // placement line, so callers must check Count before reading it.
            IList<XYZ> result = new List<XYZ>();
            //先求投影点
            IntersectionResult intsresult1 = pipeExtend.GetLocationCurve().Project(p2);
            //2、 在求延长线的投影点
            Curve curve2 = Line.CreateBound(pipeExtend.StartConnector.Origin, pipeExtend.EndConnector.Origin);
            curve2.MakeUnbound();
            // Projecting onto the unbound axis is not clamped; comparing this with the bound
            // projection below tells whether p2 projects inside the pipe.
            IntersectionResult intsresult2 = curve2.Project(p2);
            result.Add(intsresult1.XYZPoint);
            Line line1 = curve2 as Line;
            Line line2 = Line.CreateBound(p1, p2);
            ////3。3结果，求平行线位置放置点
            XYZ directionpipe = line1.Direction.CrossProduct(line2.Direction);
            Line lineR = Line.CreateBound(intsresult1.XYZPoint, intsresult1.XYZPoint + directionpipe);
            line2.MakeUnbound();
            lineR.MakeUnbound();
            IntersectionResultArray intsresult = new IntersectionResultArray();
            //4.2判断放置线和之前斜线的交点
            SetComparisonResult rs = line2.Intersect(lineR, out intsresult);
            if (rs != SetComparisonResult.Disjoint)
            {
                if (!intsresult.IsEmpty)
                {
                    result.Add(intsresult[0].XYZPoint);
                }
            }
            XYZ newPoint = intsresult1.XYZPoint;
            // type 0 means p2 projects beyond the pipe's ends (the bound and unbound projections
            // differ) or lies within 0.01 ft (about 3 mm) of either end connector. type 1 means it
            // projects strictly inside the pipe. The endPoint overload of
            // PipeConnectHSprinklersTee splits the pipe for type 1 and uses an elbow for type 0.
            if (!intsresult1.XYZPoint.IsAlmostEqualTo(intsresult2.XYZPoint))
            {
                type = 0;
            }
            else
            {
                if (newPoint.IsAlmostEqualTo(pipeExtend.StartConnector.Origin) || newPoint.IsAlmostEqualTo(pipeExtend.EndConnector.Origin) ||
                    newPoint.DistanceTo(pipeExtend.StartConnector.Origin) < 0.01 || newPoint.DistanceTo(pipeExtend.EndConnector.Origin) < 0.01)
                {
                    type = 0;
                }
                else
                {
                    type = 1;
                }
            }
            return result;
        }
        #endregion

        #region 三通方式连接

        /// <summary>
        /// 三通连接
        /// </summary>
        /// <param name="pipe"></param>
        /// <param name="sprinklers"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool PipeConnectHSprinklersTee(Pipe pipe, FamilyInstance sprinklers)
        {
            // Edits happen in a SubTransaction. Success commits it, and finally rolls it back
            // whenever it was not committed, so an exception undoes every pipe and fitting created
            // here before it is rethrown.
            bool result = false;
            SubTransaction subTransaction = null;
            try
            {
                Document doc = pipe.Document;
                Connector connectorindex = GetOneConnector(sprinklers);
                subTransaction = new SubTransaction(doc);
                subTransaction.Start();
                // A connector that is already connected is rejected with an exception that points
                // the caller to the takeoff methods; rollback and rethrow follow.
                if (connectorindex != null)
                {
                    if (connectorindex.IsConnected)
                    {
                        throw new Exception("已经是连接状态，请用TakeOff 进行连接");
                    }
                }
                IList<XYZ> pointFi = new List<XYZ>();
                pointFi.Add(connectorindex.Origin);
                pointFi.Add(GetPoint2(connectorindex));
                MepCurveHelp.PipeExtend<Pipe> pipeExtend = new MepCurveHelp.PipeExtend<Pipe>(pipe);
                Curve curveindex = Line.CreateBound(pointFi[0], pointFi[1]);
                Curve curve = Line.CreateBound(pipeExtend.StartConnector.Origin, pipeExtend.EndConnector.Origin);
                curveindex.MakeUnbound();
                curve.MakeUnbound();
                // Unlike the other connect methods, this one has no PtCompare fallback, so a near
                // miss takes the bend route.
                XYZ ptaa = GetIntsP(curveindex, curve);
                if (ptaa != null)
                {
                    Pipe pipeConnect = RevitToolsHelp.NewPipe(pipe, ptaa, connectorindex.Origin);
                    RevitToolsHelp.ConnectTwoElement(connectorindex, pipeConnect);
                    JudgeElbow(connectorindex, pipeConnect);
                    MepCurveHelp.PipeExtend<Pipe> pipeExtendN = new MepCurveHelp.PipeExtend<Pipe>(pipeConnect);
                    // Separate splits the main pipe at the meeting point. The tee then joins
                    // pipeExtend's connector at ptaa, the connector of listfi[1] at ptaa, and the
                    // branch's connector.
                    IList<Pipe> listfi = pipeExtend.Separate(ptaa);
                    doc.Regenerate();
                    if (listfi != null)
                    {
                        MepCurveHelp.PipeExtend<Pipe> pipeextend2 = new MepCurveHelp.PipeExtend<Pipe>(listfi[1]);
                        doc.Create.NewTeeFitting(pipeExtend.GetAppropriateConnector(ptaa), pipeextend2.GetAppropriateConnector(ptaa), pipeExtendN.GetAppropriateConnector(ptaa));
                        result = true;
                    }
                    else
                    {
                        // A null split still reaches the commit below, so the branch pipe stays in
                        // the model while false is returned.
                        result = false;
                    }
                }
                else
                {
                    int type = 1;
                    IList<XYZ> intpointFi = intspoint2(pointFi[0], pointFi[1], pipeExtend, ref type);
                    if (intpointFi != null && intpointFi.Count > 1)
                    {
                        Pipe pipeConnect = RevitToolsHelp.NewPipe(pipe, intpointFi[1], connectorindex.Origin);
                        JudgeElbow(connectorindex, pipeConnect);
                        RevitToolsHelp.ConnectTwoElement(connectorindex, pipeConnect);
                        Pipe pipe2 = RevitToolsHelp.NewPipe(pipeExtend.Piping, intpointFi[0], intpointFi[1]);
                        JudgeElbow(connectorindex, pipe2);
                        doc.Regenerate();
                        MepCurveHelp.PipeExtend<Pipe> Extend3 = new MepCurveHelp.PipeExtend<Pipe>(pipeConnect);
                        MepCurveHelp.PipeExtend<Pipe> Extend4 = new MepCurveHelp.PipeExtend<Pipe>(pipe2);
                        doc.Create.NewElbowFitting(Extend3.GetAppropriateConnector(intpointFi[1]), Extend4.GetAppropriateConnector(intpointFi[1]));
                        // The main pipe is split at the foot point only after the elbow exists,
                        // and the tee joins both pieces with pipe2.
                        IList<Pipe> listfi = pipeExtend.Separate(intpointFi[0]);
                        doc.Regenerate();
                        if (listfi != null)
                        {
                            MepCurveHelp.PipeExtend<Pipe> pipeextend2 = new MepCurveHelp.PipeExtend<Pipe>(listfi[1]);
                            doc.Create.NewTeeFitting(pipeExtend.GetAppropriateConnector(intpointFi[0]), pipeextend2.GetAppropriateConnector(intpointFi[0]), Extend4.GetAppropriateConnector(intpointFi[0]));
                            result = true;
                        }
                        else
                        {
                            result = false;
                        }
                    }
                }
                doc.Regenerate();
                subTransaction.Commit();
                return result;
            }
            catch (Exception )
            {
                result = false;
                throw ;
            }
            finally
            {
                if(subTransaction!=null)
                {
                    TransactionStatus status = subTransaction.GetStatus();
                    if(status!= TransactionStatus.Committed)
                    {
                        subTransaction.RollBack();
                    }
                }
            }
        }
        /// <summary>
        /// 获得方向点 p1 位置点， p2 方向
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="p3"></param>
        /// <param name="p4"></param>
        /// <param name="pt"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PtCompare(XYZ p1, XYZ p2, XYZ p3, XYZ p4, ref XYZ pt)
        {
            // Fills pt only when it is null. GetDLineP is called with the two line pairs in both
            // orders; if the returned points lie within 5 mm (5 / 304.8 ≈ 0.0164 ft), the first is
            // taken as the meeting point. Otherwise pt stays null and the caller takes the bend
            // route.
            if (pt == null)
            {
                XYZ point1 = RevitToolsHelp.GetDLineP(p1, p2, p3, p4);
                XYZ point2 = RevitToolsHelp.GetDLineP(p3, p4, p1, p2);
                if (point1.DistanceTo(point2) < 5 / 304.8)
                {
                    pt = point1;
                }
            }

        }
        /// <summary>
        /// 支管连接方式
        /// </summary>
        /// <param name="pipe"></param>
        /// <param name="sprinklers"></param>
        /// <param name="endPoint"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Pipe PipeConnectHSprinklersTee(ref Pipe pipe, FamilyInstance sprinklers, ref XYZ endPoint)
        {
            // Returns the branch pipe that touches the main pipe, or null when there is no route,
            // the split gives null, or any call throws. Exceptions are swallowed here, but finally
            // still rolls back the uncommitted sub-transaction. On success, pipe is replaced by
            // what RePonitArray or RePontArray2 returns, and those calls may change endPoint.
            Pipe result = null;
            SubTransaction subTransaction = null;
            try
            {
                Document doc = pipe.Document;
                Connector connectorindex = GetOneConnector(sprinklers);
                subTransaction = new SubTransaction(doc);
                subTransaction.Start();
                IList<XYZ> pointFi = new List<XYZ>();
                pointFi.Add(connectorindex.Origin);
                pointFi.Add(GetPoint2(connectorindex));
                MepCurveHelp.PipeExtend<Pipe> pipeExtend = new MepCurveHelp.PipeExtend<Pipe>(pipe);
                Curve curveindex = Line.CreateBound(pointFi[0], pointFi[1]);
                Curve curve = Line.CreateBound(pipeExtend.StartConnector.Origin, pipeExtend.EndConnector.Origin);
                curveindex.MakeUnbound();
                curve.MakeUnbound();
                XYZ ptaa = GetIntsP(curveindex, curve);
                // The 5 mm near-miss fallback applies here, as in the takeoff methods.
                PtCompare(pointFi[0], pointFi[1], pipeExtend.StartConnector.Origin, pipeExtend.EndConnector.Origin, ref ptaa);
                if (ptaa != null)
                {
                    Pipe pipeConnect = RevitToolsHelp.NewPipe(pipe, ptaa, connectorindex.Origin);
                    JudgeElbow(connectorindex, pipeConnect);
                    RevitToolsHelp.ConnectTwoElement(connectorindex, pipeConnect);
                    MepCurveHelp.PipeExtend<Pipe> pipeExtendN = new MepCurveHelp.PipeExtend<Pipe>(pipeConnect);
                    IList<Pipe> listfi = pipeExtend.Separate(ptaa);
                    doc.Regenerate();
                    if (listfi != null)
                    {
                        MepCurveHelp.PipeExtend<Pipe> pipeextend2 = new MepCurveHelp.PipeExtend<Pipe>(listfi[1]);
                        doc.Create.NewTeeFitting(pipeExtend.GetAppropriateConnector(ptaa), pipeextend2.GetAppropriateConnector(ptaa), pipeExtendN.GetAppropriateConnector(ptaa));
                        result = pipeExtendN.Piping;
                        // The caller's pipe reference is reassigned from the two pieces left by
                        // the split, and endPoint is passed on by reference.
                        pipe = RePonitArray(pipeExtend, pipeextend2, ref endPoint);
                    }
                    else
                    {
                        result = null;
                    }

                }
                else
                {
                    int type = 1;
                    // The type set by intspoint2 decides below whether the main pipe is split for
                    // a tee or joined with an elbow.
                    IList<XYZ> intpointFi = intspoint2(pointFi[0], pointFi[1], pipeExtend, ref type);

                    if (intpointFi != null && intpointFi.Count > 1)
                    {
                        //N 1
                        Pipe pipeConnect = RevitToolsHelp.NewPipe(pipe, intpointFi[1], connectorindex.Origin);
                        JudgeElbow(connectorindex, pipeConnect);
                        RevitToolsHelp.ConnectTwoElement(connectorindex, pipeConnect);

                        //N2
                        Pipe pipe2 = RevitToolsHelp.NewPipe(pipeExtend.Piping, intpointFi[0], intpointFi[1]);
                        JudgeElbow(connectorindex, pipe2);
                        doc.Regenerate();
                        MepCurveHelp.PipeExtend<Pipe> Extend3 = new MepCurveHelp.PipeExtend<Pipe>(pipeConnect);
                        MepCurveHelp.PipeExtend<Pipe> Extend4 = new MepCurveHelp.PipeExtend<Pipe>(pipe2);
                        doc.Create.NewElbowFitting(Extend3.GetAppropriateConnector(intpointFi[1]), Extend4.GetAppropriateConnector(intpointFi[1]));
                        //如果N2是 交点在内部相交情况下 按照如下处理
                        if (type == 1)
                        {
                            // The split uses the foot point, which type 1 places inside the pipe
                            // and more than 0.01 ft from both end connectors.
                            IList<Pipe> listfi = pipeExtend.Separate(intpointFi[0]);
                            doc.Regenerate();
                            if (listfi != null)
                            {
                                MepCurveHelp.PipeExtend<Pipe> pipeextend2 = new MepCurveHelp.PipeExtend<Pipe>(listfi[1]);
                                doc.Create.NewTeeFitting(pipeExtend.GetAppropriateConnector(intpointFi[0]), pipeextend2.GetAppropriateConnector(intpointFi[0]), Extend4.GetAppropriateConnector(intpointFi[0]));
                                result = Extend4.Piping;
                                pipe = RePonitArray(pipeExtend, pipeextend2, ref endPoint);
                            }
                            else
                            {
                                result = null;
                            }
                        }
                        else
                        {
                            // For type 0 the foot point is at or beyond an end of the main pipe,
                            // so pipe2 meets the main pipe's connector chosen for that point
                            // through an elbow instead of a tee, and RePontArray2 receives the
                            // unsplit pipe.
                            doc.Create.NewElbowFitting(pipeExtend.GetAppropriateConnector(intpointFi[0]), Extend4.GetAppropriateConnector(intpointFi[0]));
                            result = Extend4.Piping;
                            pipe = RePontArray2(pipeExtend, ref endPoint);
                        }
                    }
                }
                doc.Regenerate();
                subTransaction.Commit();
                return result;
            }
            catch (Exception)
            {
                result = null;
                return result;
            }
            finally
            {
                if (subTransaction != null)
                {
                    TransactionStatus status = subTransaction.GetStatus();
                    if (status != TransactionStatus.Committed)
                    {
                        subTransaction.RollBack();
                    }
                }
            }
        }
        #endregion

        #endregion
    }
}
