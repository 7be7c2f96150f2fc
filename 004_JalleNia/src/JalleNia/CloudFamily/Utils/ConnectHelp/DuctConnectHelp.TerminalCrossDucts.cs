/*
 * Builds duct runs in a Revit document that join one main duct to two air terminals meeting at a
 * single point on it, joined there by a four-way cross or, when extra segments were inserted, by a
 * tee. Both public methods start the same way: they take each terminal's connector, draw an
 * unbounded line from its origin to a view point, and intersect both lines with the main duct's
 * unbounded axis. From there they either branch straight from a shared crossing point or build
 * two-leg elbowed branches that meet at a shared point returned by GetParallelPointsOnCurve. All
 * edits run inside a SubTransaction that is committed only when the end of the try block is
 * reached; an exception gives null, and the finally block rolls back anything left uncommitted. On
 * success the main duct and endPoint are replaced by the remaining segment for the next step, and
 * the two branch ducts at the fitting are returned.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using JalleNia.CloudFamily.Utils.FamilyHelp;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace JalleNia.CloudFamily.Utils.ConnectHelp
{
    /// <summary>
    /// 管道连接辅助类
    /// </summary>
    public partial class DuctConnectHelp
    {
        #region 一支连接两个Terminal的管道连接
        /// <summary>
        /// 一支管道连接两个风口,在原有的基础上生成一字或Z字风管,可指定十字四通管走向
        /// </summary>
        /// <param name="duct">风管</param>
        /// <param name="airTerminal">第一个风口</param>
        /// <param name="airTerminal2">第二个风口</param>
        /// <param name="endPoint">原来的管道分成两段的话,该点作为endPoint所需点坐标(分割后去掉的下端风管的端点)</param>
        /// <param name="terminalConnType">风口管道连接类型 0表示短连接 其他值表示竖连接</param>
        /// <param name="crossDirection">十字四通的方向坐标</param>
        /// <returns>连接两个风口的风管,失败时返回null</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<Duct> DuctConnectAirTerminalCross(ref Duct duct, FamilyInstance airTerminal, FamilyInstance airTerminal2, ref XYZ endPoint, int terminalConnType, XYZ crossDirection = null)
        {
            // ret starts empty rather than null, so when no geometry case applies the call commits
            // and returns an empty list, while null marks a failure.
            IList<Duct> ret = new List<Duct>();
            // Declared outside the try block so the finally block can see it and roll back
            // whenever Commit was not reached.
            SubTransaction subTransaction = null;
            try
            {
                Document doc = duct.Document;
                // Connectors are read before the subtransaction starts, so a failure here leaves
                // subTransaction null and the finally block has nothing to roll back.
                Connector ductAirTerminalConnector1 = GetValidConnector(airTerminal);
                Connector ductAirTerminalConnector2 = GetValidConnector(airTerminal2);
                subTransaction = new SubTransaction(doc);
                subTransaction.Start();
                //插入风口中心与终端出风口连线
                IList<XYZ> points1 = new List<XYZ>();
                IList<XYZ> points2 = new List<XYZ>();
                //插入风口连线
                points1.Add(ductAirTerminalConnector1.Origin);
                // Each terminal gets a two-point segment from its connector origin to the point
                // from GetTerminalCPointInView; these two points fix the direction of that
                // terminal's branch line.
                points1.Add(this.GetTerminalCPointInView(ductAirTerminalConnector1));  //注意这里不用断开连接
                //连接风口连接
                points2.Add(ductAirTerminalConnector2.Origin);
                points2.Add(this.GetTerminalCPointInView(ductAirTerminalConnector2));  //注意这里不用断开连接

                PipeExtend<Duct> entDuctV1 = new PipeExtend<Duct>(duct);
                Curve line = Line.CreateBound(points1[0], points1[1]);
                Curve ductLine = Line.CreateBound(entDuctV1.StartConnector.Origin, entDuctV1.EndConnector.Origin);
                Curve line2 = Line.CreateBound(points2[0], points2[1]);
                // The lines are made unbound so the intersection tests the infinite lines, and a
                // meeting point beyond the terminal segment or past the duct ends still counts.
                line.MakeUnbound();
                ductLine.MakeUnbound();
                line2.MakeUnbound();
                // 判断是否是十字四通连接
                XYZ cP1 = GetCurveIntersection(line, ductLine);// 管道和线1是否有交点
                XYZ cP2 = GetCurveIntersection(line2, ductLine);// 管道和线2是否有交点
                // The cross case needs both terminal lines to hit the duct axis at the same point;
                // both branches then start at cP1, and one cross fitting joins them with the two
                // halves of the split duct.
                if (cP1 != null && cP1.IsAlmostEqualTo(cP2))//Cross
                {
                    //在交点处生成连接第一个风口的风管
                    Duct t1 = null;
                    // Type 0 (short connection) draws a straight duct from the crossing to the
                    // terminal and connects it with ConnectDuct; any other value delegates to
                    // CreateTerminalDuct, with no ConnectDuct call here.
                    if (terminalConnType == 0)
                    {
                        t1 = RevitToolsHelp.NewDuct(entDuctV1.Piping, cP1, ductAirTerminalConnector1.Origin);
                        // Regenerate comes before ConnSetOffsLen so the new duct's connectors and
                        // geometry are current when its offset and length are adjusted.
                        doc.Regenerate();
                        ConnSetOffsLen(ductAirTerminalConnector1, t1, false);
                        ConnectDuct(ductAirTerminalConnector1, t1);
                    }
                    else
                    {
                        t1 = CreateTerminalDuct(doc, cP1, ductAirTerminalConnector1, entDuctV1);
                        doc.Regenerate();
                        ConnSetOffsLen(ductAirTerminalConnector1, t1, false);
                    }

                    //在交点处生成连接第二个风口的风管
                    Duct t2 = null;
                    if (terminalConnType == 0)
                    {
                        t2 = RevitToolsHelp.NewDuct(entDuctV1.Piping, cP1, ductAirTerminalConnector2.Origin);
                        doc.Regenerate();
                        ConnSetOffsLen(ductAirTerminalConnector2, t2, false);
                        ConnectDuct(ductAirTerminalConnector2, t2);
                    }
                    else
                    {
                        t2 = CreateTerminalDuct(doc, cP1, ductAirTerminalConnector2, entDuctV1);
                        doc.Regenerate();
                        ConnSetOffsLen(ductAirTerminalConnector2, t2, false);
                    }

                    // The wrappers are made after both branches exist so GetAppropriateConnector
                    // can pick each branch's end at cP1.
                    PipeExtend<Duct> entDuct2 = new PipeExtend<Duct>(t1);
                    PipeExtend<Duct> entDuct3 = new PipeExtend<Duct>(t2);
                    //我们还是需要先断开原本的管道
                    IList<Duct> ducts1 = entDuctV1.Separate(cP1);
                    doc.Regenerate();
                    if (ducts1 != null)
                    {
                        PipeExtend<Duct> entDuct4 = new PipeExtend<Duct>(ducts1[1]);
                        //创建四通 还是需要设置下生成四通的方向
                        #region 生成四通并确认风管伸展方向
                        List<Connector> conns = new List<Connector>
                        {
                            entDuctV1.GetAppropriateConnector(cP1),
                            entDuct4.GetAppropriateConnector(cP1),
                            entDuct2.GetAppropriateConnector(cP1),
                            entDuct3.GetAppropriateConnector(cP1)
                        };
                        List<Connector> sortedConns = GetConnsFittingCross(conns, crossDirection);
                        doc.Create.NewCrossFitting(sortedConns[0], sortedConns[1], sortedConns[2], sortedConns[3]);
                        doc.Regenerate();   //Regenerate
                        #endregion 生成四通并确认风管伸展方向
                        // Only the two branch ducts are returned; the remaining main segment goes
                        // back to the caller through duct, and the segment's far end through
                        // endPoint.
                        ret.Add(entDuct2.Piping);
                        ret.Add(entDuct3.Piping);
                        //设置下一段管道以方便进行下一步物理操作
                        duct = SetDuctBySecDuct(entDuctV1, entDuct4, ref endPoint);
                    }
                    else
                    {
                        // A failed split makes the method return null, but the flow still reaches
                        // Commit, so the branches already built stay in the document.
                        ret = null;
                    }
                }
                else if (cP1 == null && cP2 == null)
                {
                    // GetParallelPointsOnCurve may change r1 and r2; a cross is built at the
                    // shared point only when both stay 1, otherwise a tee is built.
                    int r1 = 1, r2 = 1;//区分是否是DuctInLineConn
                    //获取与BevelStart平行的两个点
                    IList<XYZ> points1_ = GetParallelPointsOnCurve(points1[0], points1[1], entDuctV1, ref r1);
                    IList<XYZ> points2_ = GetParallelPointsOnCurve(points2[0], points2[1], entDuctV1, ref r2);
                    // If either point list is null or has fewer than two points, nothing is built
                    // and the empty list is committed and returned.
                    if (points1_ != null && points1_.Count > 1 && points2_ != null && points2_.Count > 1)
                    {
                        // Both branches must start from one point on the main duct; if the two
                        // index-0 points differ, no ducts are created.
                        if (points1_[0].IsAlmostEqualTo(points2_[0]))//BevelStart Uparallel
                        {
                            //将公共起始点进行延伸
                            Duct ductCommonStart = null;
                            if (terminalConnType == 0)
                            {
                                // In the short-connection case the terminal leg runs from the
                                // corner point straight to the terminal origin and is connected to
                                // the terminal once the document is regenerated.
                                ductCommonStart = RevitToolsHelp.NewDuct(entDuctV1.Piping, points1_[1], ductAirTerminalConnector1.Origin);
                                ConnSetOffsLen(ductAirTerminalConnector1, ductCommonStart, false);
                                doc.Regenerate();
                                ConnectDuct(ductAirTerminalConnector1, ductCommonStart);
                            }
                            else
                            {
                                // Any non-zero connection type hands the terminal leg to
                                // CreateTerminalDuct, starting from the same corner point.
                                ductCommonStart = CreateTerminalDuct(doc, points1_[1], ductAirTerminalConnector1, entDuctV1);
                                ConnSetOffsLen(ductAirTerminalConnector1, ductCommonStart, false);
                                doc.Regenerate();
                            }
                            //将第一段距离较远的距离的点生成管道
                            //将第一段距离近的点生成坐标
                            Duct ductBevelStart = RevitToolsHelp.NewDuct(entDuctV1.Piping, points1_[0], points1_[1]);
                            //进行偏移  不然一段管道旋转后会有一小部分突出
                            ConnSetOffsLen(ductAirTerminalConnector1, ductBevelStart, false);

                            //生成连接第二个风口的风管
                            Duct ductCommonStart2 = null;
                            if (terminalConnType == 0)
                            {
                                ductCommonStart2 = RevitToolsHelp.NewDuct(entDuctV1.Piping, points2_[1], ductAirTerminalConnector2.Origin);
                                ConnSetOffsLen(ductAirTerminalConnector2, ductCommonStart2, false);
                                doc.Regenerate();
                                ConnectDuct(ductAirTerminalConnector2, ductCommonStart2);
                            }
                            else
                            {
                                ductCommonStart2 = CreateTerminalDuct(doc, points2_[1], ductAirTerminalConnector2, entDuctV1);
                                ConnSetOffsLen(ductAirTerminalConnector2, ductCommonStart2, false);
                                doc.Regenerate();
                            }
                            //将第二段距离较远的距离的点生成管道
                            //将第二段距离近的点生成坐标
                            Duct ductBevelStart2 = RevitToolsHelp.NewDuct(entDuctV1.Piping, points2_[0], points2_[1]);
                            //进行偏移  不然一段管道旋转后会有一小部分突出
                            ConnSetOffsLen(ductAirTerminalConnector2, ductBevelStart2, false);
                            // A single regenerate after both leg pairs exist refreshes geometry
                            // before the legs are rotated and elbows are placed.
                            doc.Regenerate();

                            //用管道生成PipeEntity对象
                            PipeExtend<Duct> entDuct2 = new PipeExtend<Duct>(ductBevelStart);
                            PipeExtend<Duct> entDuct3 = new PipeExtend<Duct>(ductCommonStart);
                            PipeExtend<Duct> entDuct4 = new PipeExtend<Duct>(ductCommonStart2);
                            PipeExtend<Duct> entDuct5 = new PipeExtend<Duct>(ductBevelStart2);

                            #region 如果管道不在管道的同侧 需要进行旋转90度利于后续的连接
                            //如果管道沿X轴平行 应当沿Y轴旋转90度 利于后续的连接
                            if (entDuct2.IsXAxis() && entDuct2.IsRect())
                            {
                                // Only rectangular legs that report lying along the X axis are
                                // turned; round legs and other directions are left unchanged.
                                entDuct2.Rotate90();
                            }
                            if (entDuct5.IsXAxis() && entDuct5.IsRect())
                            {
                                entDuct5.Rotate90();
                            }
                            #endregion 如果管道不在管道的同侧 需要进行旋转90度利于后续的连接

                            // Each elbow joins a terminal leg to its main-path leg at that
                            // branch's corner point, which both legs share.
                            doc.Create.NewElbowFitting(entDuct3.GetAppropriateConnector(points1_[1]), entDuct2.GetAppropriateConnector(points1_[1]));   //创建一个弯管
                            doc.Create.NewElbowFitting(entDuct4.GetAppropriateConnector(points2_[1]), entDuct5.GetAppropriateConnector(points2_[1]));   //创建一个弯管
                            // Both r values still 1 means the main duct is split and a four-way
                            // cross is built at points1_[0].
                            if (r1 == 1 && r2 == 1)//无附加管段篡入
                            {
                                // 分割原来的管道
                                IList<Duct> ducts1 = entDuctV1.Separate(points1_[0]);
                                // Regenerate before wrapping the second half so its connectors
                                // reflect the split.
                                doc.Regenerate();
                                if (ducts1 != null)
                                {
                                    PipeExtend<Duct> originDuct = new PipeExtend<Duct>(ducts1[1]);
                                    //创建四通 还是需要设置下生成四通的方向
                                    #region 生成四通并确认风管伸展方向
                                    List<Connector> conns = new List<Connector>
                                    {
                                        entDuctV1.GetAppropriateConnector(points1_[0]),
                                        originDuct.GetAppropriateConnector(points1_[0]),
                                        entDuct2.GetAppropriateConnector(points1_[0]),
                                        entDuct5.GetAppropriateConnector(points1_[0])
                                    };
                                    // As in the crossing case, crossDirection decides the
                                    // connector order passed to NewCrossFitting.
                                    List<Connector> sortedConns = GetConnsFittingCross(conns, crossDirection);
                                    doc.Create.NewCrossFitting(sortedConns[0], sortedConns[1], sortedConns[2], sortedConns[3]);
                                    #endregion 生成四通并确认风管伸展方向
                                    ret.Add(entDuct2.Piping);
                                    ret.Add(entDuct5.Piping);
                                    //设置下一段管道以方便进行下一步物理操作
                                    duct = SetDuctBySecDuct(entDuctV1, originDuct, ref endPoint);
                                }
                                else
                                {
                                    // A failed split returns null while the legs and elbows built
                                    // above are still committed.
                                    ret = null;
                                }
                            }
                            else//有附加管段篡入
                            {
                                // Here the main duct is not split; a tee joins the two main-path
                                // legs with the main duct's connector nearest the shared point,
                                // and the one-argument SetDuctBySecDuct overload resets duct.
                                doc.Create.NewTeeFitting(entDuct2.GetAppropriateConnector(points1_[0]), entDuct5.GetAppropriateConnector(points1_[0]), entDuctV1.GetAppropriateConnector(points1_[0]));
                                ret.Add(entDuct2.Piping);
                                ret.Add(entDuct5.Piping);
                                //设置下一段管道以方便进行下一步物理操作
                                duct = SetDuctBySecDuct(entDuctV1, ref endPoint);
                            }
                        }
                    }
                }
                subTransaction.Commit();
                return ret;
            }
            catch (Exception ex)
            {
                ret = null;
                return ret;
            }
            finally
            {
                if (subTransaction != null)//如果子事务还是开启状态则回滚
                {
                    TransactionStatus status = subTransaction.GetStatus();
                    if (status != TransactionStatus.Committed)
                        subTransaction.RollBack();
                }
            }
        }
        #endregion 一支连接两个Terminal的管道连接

        #region 十字四通管道连接
        /// <summary>
        /// 将两管道和气口连接 
        /// DuctCrossConnTerminal PipeCrossConnTerminal
        /// 形成四通管接头的那段管道（返回值）和剩下的那段管道（更改传入的管道）
        /// </summary>
        /// <param name="duct">原管道</param>
        /// <param name="airTerminal">管道的接口</param>
        /// <param name="endPoint">原管道分离出的要被删除的点</param>
        /// <returns>管道四通</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<Duct> DuctCrossConnTerminal(ref Duct duct, FamilyInstance airTerminal, FamilyInstance airTerminal2, ref XYZ endPoint, int terminalConnType, XYZ globePnt, int alignType, XYZ crossDirection = null)
        {
            // Same return contract as the first method: null on failure, the two main-path legs on
            // success, and an empty list when the geometry case is not handled.
            IList<Duct> ret = new List<Duct>();
            SubTransaction subTransaction = null;
            try
            {
                //获取原来的管道和气口
                Document doc = duct.Document;   //生成管道所需文档

                #region 组织气口相关线条信息
                Connector ductAirTerminalConnector1 = GetValidConnector(airTerminal);
                Connector ductAirTerminalConnector2 = GetValidConnector(airTerminal2);
                subTransaction = new SubTransaction(doc);
                subTransaction.Start();
                //插入风口中心与终端出风口连线
                IList<XYZ> points1 = new List<XYZ>();
                IList<XYZ> points2 = new List<XYZ>();
                //插入风口连线
                points1.Add(ductAirTerminalConnector1.Origin);
                points1.Add(this.GetTerminalCPointInView(ductAirTerminalConnector1));  //注意这里不用断开连接
                //连接风口连接
                points2.Add(ductAirTerminalConnector2.Origin);
                points2.Add(this.GetTerminalCPointInView(ductAirTerminalConnector2));  //注意这里不用断开连接
                #endregion 组织气口相关线条信息

                #region 组织管道的相关线条 准备计算交点
                PipeExtend<Duct> entDuctV1 = new PipeExtend<Duct>(duct);
                Curve line = Line.CreateBound(points1[0], points1[1]);
                line.MakeUnbound();
                Curve ductLine = Line.CreateBound(entDuctV1.StartConnector.Origin, entDuctV1.EndConnector.Origin);
                ductLine.MakeUnbound();
                Curve line2 = Line.CreateBound(points2[0], points2[1]);
                line2.MakeUnbound();
                #endregion 组织管道的相关线条 准备计算交点
                List<Duct> ducts = new List<Duct>();
                IList<XYZ> points = new List<XYZ>();
                // fittingShape is filled through ref by the fitting helpers below.
                string fittingShape = "";
                string fittingType = "";
                XYZ cP1 = GetCurveIntersection(line, ductLine);// 管道和线1是否有交点
                XYZ cP2 = GetCurveIntersection(line2, ductLine);// 管道和线2是否有交点
                RotateFamilyHelp rotateFamilyHelp = new RotateFamilyHelp();
                ConnectDuctsByFitting connectDuctsByFitting = new ConnectDuctsByFitting();
                //风管的截面形状
                string shapeType = RevitToolsHelp.GetConnectorSharpName(entDuctV1.StartConnector.Connector);
                // Only the case where neither terminal line crosses the duct axis is handled; if
                // either intersects, nothing is built and an empty list is committed and returned.
                if (cP1 == null && cP2 == null)
                {
                    int r1 = 1, r2 = 1; //区分是否是DuctInLineConn      
                    #region 确认点位置 生成管道
                    //获取与BevelStart平行的两个点
                    IList<XYZ> points1_ = GetParallelPointsOnCurve(points1[0], points1[1], entDuctV1, ref r1);
                    IList<XYZ> points2_ = GetParallelPointsOnCurve(points2[0], points2[1], entDuctV1, ref r2);
                    // These early returns happen after the subtransaction has started; Commit is
                    // skipped, so the finally block rolls back.
                    if (points1_ == null || points1_.Count < 2 || points2_ == null || points2_.Count < 2)
                    {
                        ret = null;
                        return ret;
                    }
                    //确认平行的点是一致的
                    if (!points1_[0].IsAlmostEqualTo(points2_[0], 0.0001))//BevelStart Uparallel
                    {
                        ret = null;
                        return ret;
                    }
                    //生成第一个风口的连接风管
                    Duct ductCommonStart = null;
                    Duct ductBevelStart = null;
                    // CreateTerminalDucts fills both legs for one terminal through ref: the
                    // terminal leg and the leg along the main path.
                    CreateTerminalDucts(ref ductCommonStart, ref ductBevelStart, entDuctV1,
                        ductAirTerminalConnector1, points1_, terminalConnType, alignType);
                    //生成第二个风口的连接风管
                    Duct ductCommonStart2 = null;
                    Duct ductBevelStart2 = null;
                    CreateTerminalDucts(ref ductCommonStart2, ref ductBevelStart2, entDuctV1,
                        ductAirTerminalConnector2, points2_, terminalConnType, alignType);
                    //用管道生成PipeEntity对象
                    PipeExtend<Duct> entDuct2 = new PipeExtend<Duct>(ductBevelStart);
                    PipeExtend<Duct> entDuct3 = new PipeExtend<Duct>(ductCommonStart);        //第一段管道中最接近气口的管道
                    PipeExtend<Duct> entDuct4 = new PipeExtend<Duct>(ductCommonStart2);
                    PipeExtend<Duct> entDuct5 = new PipeExtend<Duct>(ductBevelStart2);
                    //短连接时调整风管走向 使风管朝向风口
                    if (terminalConnType == 0)
                    {
                        // For short connections ProcessFittingOrtate first adjusts the four legs
                        // against the main duct using alignType; then each terminal leg is given a
                        // quarter turn when IsDirection reports that its end nearest the terminal
                        // does not match the terminal connector.
                        ProcessFittingOrtate(entDuctV1, entDuct3, entDuct4, entDuct2, entDuct5, alignType);
                        Connector conn = entDuct3.GetCloseConnector(ductAirTerminalConnector1.Origin, false);
                        if (!IsDirection(ductAirTerminalConnector1, conn))
                        {
                            // Math.PI / 2 radians is a 90 degree turn.
                            entDuct3.Rotate(Math.PI / 2);
                        }
                        Connector conn2 = entDuct4.GetCloseConnector(ductAirTerminalConnector2.Origin, false);
                        if (!IsDirection(ductAirTerminalConnector2, conn2))
                        {
                            entDuct4.Rotate(Math.PI / 2);
                        }
                    }
                    //创建弯管
                    CreateElbowFitting(entDuct2, entDuct3, points1_[1], doc);
                    CreateElbowFitting(entDuct5, entDuct4, points2_[1], doc);
                    #endregion 确认点位置 生成管道
                    if (r1 == 1 && r2 == 1)//无附加管段篡入
                    {
                        // 分割原来的管道
                        IList<Duct> ducts1 = entDuctV1.Separate(points1_[0]);
                        doc.Regenerate();
                        if (ducts1 == null)
                        {
                            ret = null;
                        }
                        else
                        {
                            // Both halves of the split duct go through MovePiping before they are
                            // wrapped and given to the fitting.
                            rotateFamilyHelp.MovePiping(ducts1[0]);
                            rotateFamilyHelp.MovePiping(ducts1[1]);
                            PipeExtend<Duct> originDuct = new PipeExtend<Duct>(ducts1[1]);
                            //创建四通 还是需要设置下生成四通的方向
                            #region 生成四通并确认风管伸展方向                                   
                            List<Connector> conns = new List<Connector>
                            {
                                entDuctV1.GetNearConnectorToPoint(points1_[0]),
                                originDuct.GetNearConnectorToPoint(points1_[0]),
                                entDuct2.GetNearConnectorToPoint(points1_[0]),
                                entDuct5.GetNearConnectorToPoint(points1_[0])
                            };
                            List<Connector> sortedConns = GetConnsFittingCross(conns, crossDirection);
                            ducts = new List<Duct>();
                            points = new List<XYZ>();
                            // IsInTheFirst with globePnt picks which half is listed first and
                            // becomes entDuctV1; the other becomes originDuct, which fixes the
                            // argument order of SetDuctBySecDuct below.
                            if (IsInTheFirst(ducts1[0], ducts1[1], globePnt))
                            {
                                ducts.Add(ducts1[0]);
                                entDuctV1 = new PipeExtend<Duct>(ducts1[0]);
                                // Each duct is paired with its midpoint, the average of curve
                                // points 0 and 1; for ends (0,0,0) and (10,0,0) that gives
                                // (5,0,0). ducts and points stay index-aligned: the two halves
                                // first, then the two main-path legs.
                                points.Add((RevitToolsHelp.GetElementCurve(ducts1[0], 0) + RevitToolsHelp.GetElementCurve(ducts1[0], 1)) / 2);
                                ducts.Add(ducts1[1]);
                                originDuct = new PipeExtend<Duct>(ducts1[1]);
                                points.Add((RevitToolsHelp.GetElementCurve(ducts1[1], 0) + RevitToolsHelp.GetElementCurve(ducts1[1], 1)) / 2);
                            }
                            else
                            {
                                ducts.Add(ducts1[1]);
                                entDuctV1 = new PipeExtend<Duct>(ducts1[1]);
                                points.Add((RevitToolsHelp.GetElementCurve(ducts1[1], 0) + RevitToolsHelp.GetElementCurve(ducts1[1], 1)) / 2);
                                ducts.Add(ducts1[0]);
                                originDuct = new PipeExtend<Duct>(ducts1[0]);
                                points.Add((RevitToolsHelp.GetElementCurve(ducts1[0], 0) + RevitToolsHelp.GetElementCurve(ducts1[0], 1)) / 2);
                            }
                            ducts.Add(entDuct2.Piping);
                            points.Add((RevitToolsHelp.GetElementCurve(entDuct2.Piping, 0) + RevitToolsHelp.GetElementCurve(entDuct2.Piping, 1)) / 2);
                            ducts.Add(entDuct5.Piping);
                            points.Add((RevitToolsHelp.GetElementCurve(entDuct5.Piping, 0) + RevitToolsHelp.GetElementCurve(entDuct5.Piping, 1)) / 2);
                            //为十字四通指定族
                            fittingType = "";
                            // Round sections use IsConnecteddByCross with alignType, rectangular
                            // ones use NewCrossFitting, and any other shape throws.
                            if (shapeType == SystemCategoryNames.AirTerminalsRound)
                            {
                                ConnectDuctManage connect = new ConnectDuctManage();
                                fittingType = ConnectDuctsName.FittingCross;
                                connectDuctsByFitting.IsConnecteddByCross(ducts, points, fittingType, ref fittingShape, alignType);
                            }
                            else if (shapeType == SystemCategoryNames.AirTerminalsRectangular)
                            {
                                fittingType = MepTypeName.Fitting_Cross;
                                NewCrossFitting(ducts, points, fittingType, ref fittingShape);
                            }
                            else
                            {
                                // This exception is caught below, so the call returns null and the
                                // finally block rolls back every change.
                                throw new Exception("管道连接时发生了未知错误！");
                            }
                            ret.Add(entDuct2.Piping);
                            ret.Add(entDuct5.Piping);
                            //设置下一段管道以方便进行下一步物理操作
                            duct = SetDuctBySecDuct(entDuctV1, originDuct, ref endPoint);
                            // The new remaining segment also goes through MovePiping before the
                            // method commits.
                            rotateFamilyHelp.MovePiping(duct);
                            #endregion 生成四通并确认风管伸展方向
                        }
                    }
                    else//有附加管段篡入
                    {
                        // 圆形风管，Y形三通连接
                        if (shapeType == SystemCategoryNames.AirTerminalsRound)
                        {
                            // Round sections get a Y-shaped tee; the main duct is listed first,
                            // then the two main-path legs, and 0 is passed as the last argument.
                            ducts = new List<Duct>();
                            points = new List<XYZ>();
                            ducts.Add(entDuctV1.Piping);
                            points.Add((RevitToolsHelp.GetElementCurve(entDuctV1.Piping, 0) + RevitToolsHelp.GetElementCurve(entDuctV1.Piping, 1)) / 2);
                            ducts.Add(entDuct2.Piping);
                            points.Add((RevitToolsHelp.GetElementCurve(entDuct2.Piping, 0) + RevitToolsHelp.GetElementCurve(entDuct2.Piping, 1)) / 2);
                            ducts.Add(entDuct5.Piping);
                            points.Add((RevitToolsHelp.GetElementCurve(entDuct5.Piping, 0) + RevitToolsHelp.GetElementCurve(entDuct5.Piping, 1)) / 2);
                            ConnectDuctManage connect = new ConnectDuctManage();
                            fittingType = ConnectDuctsName.FittingYShapeTee;
                            connectDuctsByFitting.IsConnecteddByYShapeTee(ducts, points, fittingType, ref fittingShape, 0);
                        }
                        // 矩形风管，三通连接
                        else if (shapeType == SystemCategoryNames.AirTerminalsRectangular)
                        {
                            // Rectangular sections list the two legs first and the main duct last
                            // before NewTeeFittingT, an order that differs from the round case.
                            ducts = new List<Duct>();
                            points = new List<XYZ>();
                            ducts.Add(entDuct2.Piping);
                            points.Add((RevitToolsHelp.GetElementCurve(entDuct2.Piping, 0) + RevitToolsHelp.GetElementCurve(entDuct2.Piping, 1)) / 2);
                            ducts.Add(entDuct5.Piping);
                            points.Add((RevitToolsHelp.GetElementCurve(entDuct5.Piping, 0) + RevitToolsHelp.GetElementCurve(entDuct5.Piping, 1)) / 2);
                            ducts.Add(entDuctV1.Piping);
                            points.Add((RevitToolsHelp.GetElementCurve(entDuctV1.Piping, 0) + RevitToolsHelp.GetElementCurve(entDuctV1.Piping, 1)) / 2);
                            fittingType = MepTypeName.Fitting_Tee;
                            NewTeeFittingT(ducts, points, fittingType, ref fittingShape);
                        }
                        else
                        {
                            throw new Exception("管道连接时发生了未知错误！");
                        }
                        //设置下一段管道以方便进行下一步物理操作
                        ret.Add(entDuct2.Piping);
                        ret.Add(entDuct5.Piping);
                        // The one-argument overload is used because the main duct was not split in
                        // this branch.
                        duct = SetDuctBySecDuct(entDuctV1, ref endPoint);
                        rotateFamilyHelp.MovePiping(duct);
                    }
                }
                subTransaction.Commit();
                return ret;
            }
            catch (Exception ex)
            {
                ret = null;
                return ret;
            }
            finally
            {
                // Any path that did not reach Commit, whether an early return or an exception, is
                // rolled back here.
                if (subTransaction != null)
                {
                    TransactionStatus status = subTransaction.GetStatus();
                    if (status != TransactionStatus.Committed)
                        subTransaction.RollBack();
                }
            }
        }
        #endregion

        /// <summary>
        /// 按风管形状为四支风管生成四通
        /// </summary>
        /// <param name="ductPipe1">第一支风管</param>
        /// <param name="ductPipe2">第二支风管</param>
        /// <param name="ductPipe3">第三支风管</param>
        /// <param name="ductPipe4">第四支风管</param>
        /// <param name="fittingAlign">风管形状名称</param>
        /// <returns>管件形状,形状未知时返回错误信息</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string TeeFittingOrientor(PipeExtend<Duct> ductPipe1, PipeExtend<Duct> ductPipe2, PipeExtend<Duct> ductPipe3, PipeExtend<Duct> ductPipe4, string fittingAlign)
        {
            // Builds a cross for four ducts from their connector midpoints: round shapes go to
            // IsConnecteddByCross with 1 as the last argument, and rectangular shapes go to
            // NewCrossFitting; any other fittingAlign makes no fitting and returns the error text
            // in place of a shape.
            string fittingShape = "";
            List<string> pls = new List<string>();
            string fittingType = "";
            IList<Duct> ducts = new List<Duct>();
            IList<XYZ> mid = new List<XYZ>();
            // ducts and mid are filled in step so each duct sits at the same index as its
            // midpoint.
            ducts.Add(ductPipe1.Piping);
            mid.Add(Midpoint(ductPipe1));
            ducts.Add(ductPipe2.Piping);
            mid.Add(Midpoint(ductPipe2));
            ducts.Add(ductPipe3.Piping);
            mid.Add(Midpoint(ductPipe3));
            ducts.Add(ductPipe4.Piping);
            mid.Add(Midpoint(ductPipe4));
            if (fittingAlign == SystemCategoryNames.AirTerminalsRound)
            {
                ConnectDuctManage connect = new ConnectDuctManage();
                fittingType = ConnectDuctsName.FittingCross;
                ConnectDuctsByFitting connectDuctsByFitting = new ConnectDuctsByFitting();
                connectDuctsByFitting.IsConnecteddByCross(ducts, mid, fittingType, ref fittingShape, 1);
            }
            else if (fittingAlign == SystemCategoryNames.AirTerminalsRectangular)
            {
                fittingType = MepTypeName.Fitting_Cross;
                NewCrossFitting(ducts, mid, fittingType, ref fittingShape);
            }
            else
            {
                // The error text is returned through the same string as a shape name, so callers
                // must compare against it to detect failure.
                fittingShape = "管道连接时发生了未知错误！";
            }
            return fittingShape;
        }
        /// <summary>
        /// 获取风管中点坐标
        /// </summary>
        /// <param name="ductPipe"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private XYZ Midpoint(PipeExtend<Duct> ductPipe)
        {
            XYZ start = ductPipe.StartConnector.Origin;
            XYZ end = ductPipe.EndConnector.Origin;
            // The midpoint averages the two connector origins; for a start at (2,0,0) and an end
            // at (6,4,0) it gives (4,2,0).
            XYZ mid = start.Add(end) / 2;
            return mid;
        }
        /// <summary>
        /// 生成连接风口的风管及与主风管平行的风管
        /// </summary>
        /// <param name="commonStart">连接风口的风管</param>
        /// <param name="bevelStart">与主风管平行的风管</param>
        /// <param name="mainDuct">主风管</param>
        /// <param name="terminalConnector">风口连接件</param>
        /// <param name="parallelPoints">与主风管平行的两个点</param>
        /// <param name="terminalConnType">风口管道连接类型 0表示短连接 其他值表示竖连接</param>
        /// <param name="alignType">风口对齐方式</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateTerminalDucts(ref Duct commonStart, ref Duct bevelStart, PipeExtend<Duct> mainDuct, Connector terminalConnector, IList<XYZ> parallelPoints, int terminalConnType, int alignType)
        {
            // commonStart (terminal leg) and bevelStart (leg from parallelPoints[0] to
            // parallelPoints[1]) are returned through ref; parallelPoints must hold at least two
            // points.
            Document doc = mainDuct.Piping.Document;
            if (terminalConnType == 0)
            {
                // The short-connection leg runs from the terminal origin to the corner point and
                // uses the terminal connector's section shape.
                commonStart = CreateDuctByShape(mainDuct.Piping, terminalConnector.Shape, terminalConnector.Origin, parallelPoints[1]);
                ConnSetOffsLen(terminalConnector, commonStart, false);
                PipeExtend<Duct> commonStartExtend = new PipeExtend<Duct>(commonStart);
                // The connector nearest the terminal is picked first, then the document is
                // regenerated before it is connected to the terminal connector.
                Connector closeConnector = commonStartExtend.GetCloseConnector(terminalConnector.Origin, false);
                doc.Regenerate();
                closeConnector.ConnectTo(terminalConnector);
            }
            else
            {
                // Any non-zero connection type builds the terminal leg with GetAtOrthDuct from the
                // corner point instead.
                commonStart = GetAtOrthDuct(doc, parallelPoints[1], terminalConnector, mainDuct);
            }
            PipeExtend<Duct> commonStartPipe = new PipeExtend<Duct>(commonStart);
            // The main-path leg takes the terminal leg's section shape, so both sides of the elbow
            // at parallelPoints[1] match.
            bevelStart = CreateDuctByShape(mainDuct.Piping, commonStartPipe.Shape, parallelPoints[0], parallelPoints[1]);
            // Length is set before the regenerate and the offset after it, with alignType deciding
            // how the leg lines up with the main duct.
            SetConnDuctLen(mainDuct.Piping, terminalConnector, bevelStart, false);
            doc.Regenerate();
            SetLocOffset(mainDuct.Piping, bevelStart, alignType);
        }
    }
}
