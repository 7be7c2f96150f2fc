/*
 * Builds a branch from a duct run to an air terminal's connector inside a Revit subtransaction. It
 * returns the branch duct and hands the rejoined main run back through the ref duct parameter.
 * Each method lines up the terminal connector's axis against the main duct's axis. When
 * GetVerticalPoint yields a point, the main is split there and a tee is placed; otherwise
 * GetConnectPointByEnds supplies two points, a two-duct elbow route is built, and the main is
 * either split for a tee (type 1) or joined to the route by an elbow. The first method places its
 * fittings straight through doc.Create; the other two order the split pieces against originPnt and
 * hand them, with their midpoints, to tee helpers chosen by the connector's shape name. Any
 * exception makes a method return null, and the finally block rolls back every subtransaction that
 * is not committed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using JalleNia.CloudFamily.Utils.FamilyHelp;

namespace JalleNia.CloudFamily.Utils.ConnectHelp
{
    //风管连接
    public partial class DuctConnectHelp
    {
        /// <summary>
        /// Connects the terminal using only doc.Create tee and elbow fittings. terminalConnType 0
        /// draws a straight duct from the meeting point to the terminal origin; any other value
        /// lets NewBranchByTerminalDirection build the branch. The return value is the duct that
        /// reaches the main, or null. When a fitting is placed on a split main, duct is replaced by
        /// the result of JoinPipe, which also receives endPoint by ref.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Duct DuctConnectAirTerminalTee(ref Duct duct, FamilyInstance airTerminal, ref XYZ endPoint, int terminalConnType)
        {
            // Stays null unless a fitting is placed on the main, so the caller can tell an
            // unfinished connection from a finished one.
            Duct _duct = null;
            // Declared outside the try block so the finally block can inspect its status and roll
            // it back.
            SubTransaction subTrans = null;

            try
            {
                //主节点
                Document doc = duct.Document;
                // Every later measurement starts from this single terminal connector: its origin
                // and its direction point.
                Connector airTerm = this.GetValidConnector(airTerminal);

                //子事务
                subTrans = new SubTransaction(doc);
                // Started before any element is created, so a rollback in finally removes every
                // duct and fitting this call has made.
                subTrans.Start();

                //获得起点与终点坐标
                IList<XYZ> termiPoints = new List<XYZ>();
                // The two points define the terminal connector's axis: the connector origin, then
                // a point along its direction.
                termiPoints.Add(airTerm.Origin);
                termiPoints.Add(GetValidConnectorDirectionePoint(airTerm));

                // PIPE wraps the main duct; its start and end connector origins give the main's
                // axis.
                PipeExtend<Duct> PIPE = new PipeExtend<Duct>(duct);
                //获得几何曲线
                Curve unboundLine1 = Line.CreateBound(termiPoints[0], termiPoints[1]);
                Curve unboundLine2 = Line.CreateBound(
                    PIPE.StartConnector.Origin, PIPE.EndConnector.Origin);
                // Both lines are made unbound so GetVerticalPoint works on the infinite axes
                // rather than on the short segments between the given points.
                unboundLine1.MakeUnbound();
                unboundLine2.MakeUnbound();

                //获得垂足坐标
                XYZ vertiPoint = GetVerticalPoint(unboundLine1, unboundLine2);
                //判断垂足
                if (vertiPoint != null)//可以创建三通
                {
                    Duct duct3 = null;

                    // 0 gives a straight duct built by RevitToolsHelp.NewDuct from the meeting
                    // point to the terminal origin, with PIPE.Piping passed in as the first
                    // argument.
                    if (terminalConnType == 0)
                    {
                        duct3 = RevitToolsHelp.NewDuct(
                            PIPE.Piping, vertiPoint, airTerm.Origin);
                    }
                    else
                    {
                        duct3 = NewBranchByTerminalDirection(
                            doc, vertiPoint, airTerm, PIPE);
                    }
                    // Regenerated before SetByPassLock and the new wrapper touch duct3's
                    // connectors, for the reason noted at the elbow path further down.
                    doc.Regenerate();
                    SetByPassLock(airTerm, duct3, false);
                    PipeExtend<Duct> PIPE3 = new PipeExtend<Duct>(duct3);

                    // A null result is treated as a failed split. Otherwise PIPE keeps serving as
                    // one piece and ducts[1] is wrapped as the other.
                    IList<Duct> ducts = PIPE.Separate(vertiPoint);
                    doc.Regenerate();
                    //Separate回滚
                    if (ducts != null)
                    {
                        // The tee's three connectors are each picked by GetAppropriateConnector at
                        // vertiPoint: the piece still held by PIPE, the second piece, then the
                        // branch.
                        PipeExtend<Duct> PIPE2 = new PipeExtend<Duct>(ducts[1]);
                        //三通
                        doc.Create.NewTeeFitting(
                            PIPE.GetAppropriateConnector(vertiPoint),
                            PIPE2.GetAppropriateConnector(vertiPoint),
                            PIPE3.GetAppropriateConnector(vertiPoint));
                        doc.Regenerate();
                        //返回值
                        _duct = PIPE3.Piping;
                        // The two pieces are merged again through JoinPipe, and its result
                        // replaces the caller's duct so the caller keeps a handle on the run.
                        duct = JoinPipe(PIPE, PIPE2, ref endPoint);
                    }
                    else
                    {
                        // The branch duct and any split that happened still reach the commit
                        // below.
                        _duct = null;
                    }
                }
                else//否则创建弯头
                {
                    // Starts at 1 and may be changed by GetConnectPointByEnds through ref. The
                    // value 1 means the main is split and a tee is placed; any other value means
                    // the route meets the main with an elbow.
                    int type = 1;
                    // Later code treats points[0] as the point on the main and points[1] as the
                    // corner where the branch turns, so the route runs main, points[0], duct4,
                    // points[1], duct3, terminal.
                    IList<XYZ> points = GetConnectPointByEnds(
                        termiPoints[0], termiPoints[1], PIPE, ref type);
                    // With a null list or fewer than two points nothing is created, and the empty
                    // subtransaction is committed with _duct still null.
                    if (points != null && points.Count > 1)
                    {
                        Duct duct3 = null;
                        if (terminalConnType == 0)
                        {
                            duct3 = RevitToolsHelp.NewDuct(
                                PIPE.Piping, points[1], airTerm.Origin);
                        }
                        else
                        {
                            duct3 = NewBranchByTerminalDirection(
                                doc, points[1], airTerm, PIPE);
                        }
                        doc.Regenerate();

                        SetByPassLock(airTerm, duct3, false);
                        // duct4 is the leg from the point on the main to the corner.
                        Duct duct4 = RevitToolsHelp.NewDuct(
                            PIPE.Piping, points[0], points[1]);
                        SetByPassLock(airTerm, duct4, false);

                        doc.Regenerate();  //新生成的duct必须刷新后才能查找到connectors
                        //创建弯头                        

                        PipeExtend<Duct> PIPE3 = new PipeExtend<Duct>(duct3);
                        PipeExtend<Duct> PIPE4 = new PipeExtend<Duct>(duct4);
                        // Rotate90 runs only when the leg is both along the X axis and
                        // rectangular; every other leg is left as built.
                        if (PIPE4.IsXAxis() && PIPE4.IsRect())
                        {
                            PIPE4.Rotate90();
                        }
                        // This elbow joins the branch and the leg at the corner point.
                        doc.Create.NewElbowFitting(
                            PIPE3.GetAppropriateConnector(points[1]),
                            PIPE4.GetAppropriateConnector(points[1]));
                        // type 1 splits the main at points[0] and joins the leg with a tee, the
                        // same way the direct tee path above does.
                        if (type == 1)
                        {
                            IList<Duct> ducts = PIPE.Separate(points[0]);
                            doc.Regenerate();
                            //Separate回滚
                            if (ducts != null)
                            {
                                PipeExtend<Duct> PIPE2 = new PipeExtend<Duct>(ducts[1]);
                                //三通
                                doc.Create.NewTeeFitting(
                                    PIPE.GetAppropriateConnector(points[0]),
                                    PIPE2.GetAppropriateConnector(points[0]),
                                    PIPE4.GetAppropriateConnector(points[0]));
                                doc.Regenerate();
                                //返回参数
                                _duct = PIPE4.Piping;
                                duct = JoinPipe(PIPE, PIPE2, ref endPoint);
                            }
                            else
                            {
                                _duct = null;
                            }
                        }
                        else
                        {
                            //一通
                            doc.Create.NewElbowFitting(
                                    PIPE.GetAppropriateConnector(points[0]),
                                    PIPE4.GetAppropriateConnector(points[0]));
                            //返回参数
                            _duct = PIPE4.Piping;
                            // For any other type the main is not split: an elbow joins the main
                            // and the leg at points[0], and the single-duct JoinPipe overload is
                            // used.
                            duct = JoinPipe(PIPE, ref endPoint);
                        }
                    }
                }
                doc.Regenerate();
                // Once committed, the status check in finally finds Committed and skips the
                // rollback.
                subTrans.Commit();
                return _duct;
            }
            catch (Exception)
            {
                // Any exception, from the Revit API or raised in this method, is swallowed. The
                // caller only sees null, and finally undoes the work.
                _duct = null;
                return _duct;
            }
            finally
            {
                // subTrans is still null only when something fails before it is created, such as
                // GetValidConnector or reading duct.Document.
                if (subTrans != null)
                {
                    TransactionStatus transStatus = subTrans.GetStatus();
                    // Any state other than Committed, whether left by an exception or an early
                    // return, is rolled back.
                    if (!(TransactionStatus.Committed == transStatus))
                    {
                        subTrans.RollBack();
                    }
                }
            }
        }

        /// <summary>
        /// Same connection as the first method, but the fittings come from shape-specific tee
        /// helpers. The split pieces are ordered against originPnt, and alignType is passed on for
        /// round ducts. On the elbow side, CreaConnectDist builds the two route ducts and toTurnTee
        /// joins them at the corner. Returns the duct that meets the main, or null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Duct DuctTeeConnTerminal(ref Duct duct, FamilyInstance airTerminal, ref XYZ endPoint,
            int terminalConnType, XYZ originPnt, int alignType)
        {
            Duct _duct = null;
            SubTransaction subTrans = null;

            try
            {
                //主节点
                Document doc = duct.Document;
                Connector airTerm = GetValidConnector(airTerminal);

                //子事务
                subTrans = new SubTransaction(doc);
                // Opened before any creation so the early returns and the catch below can undo
                // everything through the finally block.
                subTrans.Start();

                //获得起点与终点坐标
                IList<XYZ> termiPoints = new List<XYZ>();
                termiPoints.Add(airTerm.Origin);
                termiPoints.Add(GetValidConnectorDirectionePoint(airTerm));

                PipeExtend<Duct> PIPE = new PipeExtend<Duct>(duct);
                //获得几何曲线
                Curve unboundLine1 = Line.CreateBound(termiPoints[0], termiPoints[1]);
                Curve unboundLine2 = Line.CreateBound(
                    PIPE.StartConnector.Origin, PIPE.EndConnector.Origin);
                unboundLine1.MakeUnbound();
                unboundLine2.MakeUnbound();

                // These four values carry the input of the tee helpers. Each helper reports
                // failure by filling _errorMsg through ref, not by throwing.
                IList<Duct> _ducts = new List<Duct>();
                string _objName = "";
                IList<XYZ> _points = new List<XYZ>();
                string _errorMsg = "";

                //获得垂足坐标
                XYZ vertiPoint = GetVerticalPoint(unboundLine1, unboundLine2);
                //获取旋转过滤器
                RotateFamilyHelp rotatFamHelp = new RotateFamilyHelp();
                //风管连接工具
                ConnectDuctsByFitting connectByFiting = new ConnectDuctsByFitting();
                // The shape name is read from the original main duct before it is split, and it
                // decides which tee helper runs.
                string sharpName = RevitToolsHelp.GetConnectorSharpName(PIPE.StartConnector.Connector);
                //判断垂足
                if (vertiPoint != null)//可以创建三通
                {
                    Duct duct3 = null;
                    PipeExtend<Duct> PIPE3 = null;

                    if (terminalConnType == 0)
                    {
                        duct3 = RevitToolsHelp.NewDuct(
                            PIPE.Piping, vertiPoint, airTerm.Origin);

                        SetByPassLock(airTerm, duct3, false);
                        PIPE3 = new PipeExtend<Duct>(duct3);
                        // A main that is not along the Y axis turns the branch by π minus its
                        // X-axis angle. For example, an angle of 0.5 rad gives a turn of about
                        // 2.64 rad; a main along Y gets no turn.
                        if (!PIPE.IsYAxis())
                        {
                            double angle = PIPE.GetXAxisAngle();
                            PIPE3.Rotate(Math.PI - angle);
                        }
                        // The branch connector closest to the terminal origin is the one tested
                        // against the terminal and then connected.
                        var ducrCon3 = PIPE3.GetCloseConnector(airTerm.Origin, false);

                        // If that connector is not parallel to the terminal connector after the
                        // first turn, the branch is turned a further quarter turn (π/2).
                        if (!IsParllect(airTerm, ducrCon3))
                        {
                            PIPE3.Rotate(Math.PI / 2.0);
                        }

                        // The connection is made here without checking IsConnected first.
                        ducrCon3.ConnectTo(airTerm);
                        doc.Regenerate();
                    }
                    else
                    {
                        duct3 = NewBranchDuctByTerminalDirection(
                            doc, vertiPoint, airTerm, PIPE);
                    }
                    // Wrapped again after the if/else because either path leaves its branch in
                    // duct3.
                    PIPE3 = new PipeExtend<Duct>(duct3);
                    IList<Duct> ducts = PIPE.Separate(vertiPoint);
                    doc.Regenerate();
                    //Separate回滚
                    if (ducts != null)
                    {
                        // MovePiping runs on both pieces right after the split, before they are
                        // ordered.
                        rotatFamHelp.MovePiping(ducts[0]);
                        rotatFamHelp.MovePiping(ducts[1]);

                        // The convention the helpers and JoinPipe rely on: _ducts[0] is the piece
                        // chosen by IsPointAtBranchTheOtherSide against originPnt, _ducts[1] is
                        // the other piece, and _ducts[2] is the branch.
                        _ducts = new List<Duct>();
                        _points = new List<XYZ>();
                        //管口点处于垂足的另一边的管段
                        if (IsPointAtBranchTheOtherSide(
                            ducts[0], ducts[1], originPnt))
                        {
                            _ducts.Add(ducts[0]);
                            _ducts.Add(ducts[1]);
                        }
                        else
                        {
                            _ducts.Add(ducts[1]);
                            _ducts.Add(ducts[0]);
                        }
                        _ducts.Add(duct3);                        
                        _objName = "";

                        // PIPE is rewrapped so JoinPipe later gets the ordered first piece, not
                        // whichever piece the old wrapper held after Separate.
                        PIPE = new PipeExtend<Duct>(_ducts[0]);

                        //获取点
                        _points.Add((RevitToolsHelp.GetElementCurve(_ducts[0], 0) +
                            RevitToolsHelp.GetElementCurve(_ducts[0], 1)) / 2);
                        // Each helper point is the average of the two points returned for indices
                        // 0 and 1. For example, ends at (0,0,0) and (10,0,0) give (5,0,0).
                        _points.Add((RevitToolsHelp.GetElementCurve(_ducts[1], 0) +
                            RevitToolsHelp.GetElementCurve(_ducts[1], 1)) / 2);
                        _points.Add((RevitToolsHelp.GetElementCurve(_ducts[2], 0) +
                            RevitToolsHelp.GetElementCurve(_ducts[2], 1)) / 2);

                        //连接
                        if (sharpName == "圆风管")
                        {
                            ConnectDuctManage ductManage = new ConnectDuctManage();
                            _objName = "连接宁波三维模型设计工具";
                            // Round ducts (shape name 圆风管) get their tee from
                            // IsConnecteddByRoundAngleTee, which receives the ordered ducts, their
                            // midpoints, the fixed object name and alignType.
                            connectByFiting.IsConnecteddByRoundAngleTee(
                                _ducts, _points, _objName, ref _errorMsg, alignType);

                        }
                        else if (sharpName == "矩形风管")
                        {
                            // Rectangular ducts (矩形风管) get NewTeeFittingHT with false when the
                            // branch is a riser, and NewTeeFittingT otherwise.
                            _objName = "创建矩形三通";
                            if (RevitToolsHelp.IsRiserDuct(duct3))
                                NewTeeFittingHT(
                                    _ducts, _points, _objName, ref _errorMsg, false);
                            else
                                NewTeeFittingT(_ducts, _points, _objName, ref _errorMsg);
                        }
                        else
                        {
                            // Any other shape name is an error; the catch turns it into a null
                            // result and a rollback.
                            throw new Exception("不存在的风管类型");
                        }
                        // A helper message is raised as an exception so that a failed tee rolls
                        // back the split and the branch instead of being committed.
                        if (!string.IsNullOrEmpty(_errorMsg))
                        {
                            throw new Exception(_errorMsg);
                        }
                        PipeExtend<Duct> PIPE2 = new PipeExtend<Duct>(_ducts[1]);

                        doc.Regenerate();
                        //返回值
                        _duct = PIPE3.Piping;
                        // MovePiping runs again on the returned branch and on the rejoined main
                        // after the tee is in place.
                        rotatFamHelp.MovePiping(_duct);
                        duct = JoinPipe(PIPE, PIPE2, ref endPoint);
                        rotatFamHelp.MovePiping(duct);
                    }
                    else
                    {
                        _duct = null;
                    }
                }
                else//否则创建弯头
                {
                    int type = 1;
                    IList<XYZ> points = GetConnectPointByEnds(
                        termiPoints[0], termiPoints[1], PIPE, ref type);
                    // Returning inside the try leaves the subtransaction uncommitted, so finally
                    // rolls it back. The first method commits an empty subtransaction in the same
                    // case.
                    if (points == null || points.Count < 2)
                    {
                        _duct = null;
                        return _duct;
                    }


                    Duct duct3 = null;
                    Duct duct4 = null;

                    // CreaConnectDist fills duct3 and duct4 through ref. Later code uses duct4 as
                    // the leg joined at points[0] and points[1], and duct3 as the branch toward
                    // the terminal.
                    CreaConnectDist(ref duct3, ref duct4, PIPE, airTerm, points, terminalConnType, alignType);
                    PipeExtend<Duct> PIPE3 = new PipeExtend<Duct>(duct3);
                    PipeExtend<Duct> PIPE4 = new PipeExtend<Duct>(duct4);

                    // The straight branch gets the same rotation and parallel check used in the
                    // tee path; a directional branch is left as built.
                    if (terminalConnType == 0)
                    {
                        if (!PIPE.IsYAxis())
                        {
                            double angle = PIPE.GetXAxisAngle();
                            PIPE3.Rotate(Math.PI - angle);
                        }
                        var ducrCon3 = PIPE3.GetCloseConnector(airTerm.Origin, false);

                        if (!IsParllect(airTerm, ducrCon3))
                        {
                            PIPE3.Rotate(Math.PI / 2.0);
                        }
                    }
                    // toTurnTee joins the leg and the branch at the corner point, where the other
                    // methods place a plain elbow.
                    toTurnTee(PIPE4, PIPE3, points[1], doc);

                    // type 1 splits the main at points[0] and builds a helper tee whose branch is
                    // the leg duct4.
                    if (type == 1)
                    {
                        //Separate回滚
                        IList<Duct> ducts = PIPE.Separate(points[0]);
                        doc.Regenerate();
                        if (ducts != null)
                        {                            
                            rotatFamHelp.MovePiping(ducts[0]);
                            rotatFamHelp.MovePiping(ducts[1]);

                            _ducts = new List<Duct>();
                            _points = new List<XYZ>();
                            //管口点处于垂足的另一边的管段
                            if (IsPointAtBranchTheOtherSide(
                                ducts[0], ducts[1], originPnt))
                            {
                                _ducts.Add(ducts[0]);
                                _ducts.Add(ducts[1]);
                            }
                            else
                            {
                                _ducts.Add(ducts[1]);
                                _ducts.Add(ducts[0]);
                            }
                            // The leg, not duct3, is the third tee member, because it is the duct
                            // that touches the main.
                            _ducts.Add(PIPE4.Piping);
                            _objName = "";

                            PIPE = new PipeExtend<Duct>(_ducts[0]);

                            //获取点
                            _points.Add((RevitToolsHelp.GetElementCurve(_ducts[0], 0) +
                                RevitToolsHelp.GetElementCurve(_ducts[0], 1)) / 2);
                            _points.Add((RevitToolsHelp.GetElementCurve(_ducts[1], 0) +
                            RevitToolsHelp.GetElementCurve(_ducts[1], 1)) / 2);
                            _points.Add((RevitToolsHelp.GetElementCurve(_ducts[2], 0) +
                                RevitToolsHelp.GetElementCurve(_ducts[2], 1)) / 2);

                            //连接
                            if (sharpName == "圆风管")
                            {
                                ConnectDuctManage ductManage = new ConnectDuctManage();
                                _objName = "连接宁波三维模型设计工具";
                                connectByFiting.IsConnecteddByRoundAngleTee(
                                    _ducts, _points, _objName, ref _errorMsg, alignType);

                            }
                            else if (sharpName == "矩形风管")
                            {
                                _objName = "创建矩形三通";
                                // The riser test here looks at the leg, since the leg is the tee's
                                // branch.
                                if (RevitToolsHelp.IsRiserDuct(PIPE4.Piping))
                                    NewTeeFittingHT(
                                        _ducts, _points, _objName, ref _errorMsg, false);
                                else
                                    NewTeeFittingT(_ducts, _points, _objName, ref _errorMsg);
                            }
                            else
                            {
                                throw new Exception("不存在的风管类型");
                            }
                            if (!string.IsNullOrEmpty(_errorMsg))
                            {
                                throw new Exception(_errorMsg);
                            }
                            PipeExtend<Duct> PIPE2 = new PipeExtend<Duct>(_ducts[1]);
                            doc.Regenerate();
                            //返回参数
                            _duct = PIPE4.Piping;
                            duct = JoinPipe(PIPE, PIPE2, ref endPoint);
                            rotatFamHelp.MovePiping(duct);
                        }
                        else
                        {
                            // Returning here rolls back the route ducts and the corner fitting,
                            // because the subtransaction never commits.
                            _duct = null;
                            return _duct;
                        }

                    }
                    else
                    {
                        //一通
                        doc.Create.NewElbowFitting(
                            PIPE.GetNearConnectorToPoint(points[0]),
                            PIPE4.GetNearConnectorToPoint(points[0]));
                        //返回参数
                        _duct = PIPE4.Piping;
                        // This elbow picks its connectors with GetNearConnectorToPoint, while the
                        // first and third methods use GetAppropriateConnector for the same step.
                        duct = JoinPipe(PIPE, ref endPoint);
                    }
                }
                // Reached only after a fitting has joined the main, since the failed cases above
                // return early.
                doc.Regenerate();
                subTrans.Commit();
                return _duct;
            }
            catch (Exception)
            {
                _duct = null;
                return _duct;
            }
            finally
            {
                // Covers the exception path and both early returns, which leave the subtransaction
                // uncommitted.
                if (subTrans != null)
                {
                    TransactionStatus transStatus = subTrans.GetStatus();
                    if (!(TransactionStatus.Committed == transStatus))
                    {
                        subTrans.RollBack();
                    }
                }
            }
        }

        /// <summary>
        /// Third variant, with alignType defaulting to 1. When the axes give no meeting point, it
        /// falls back to the terminal's projection on the main if that projection lies straight
        /// above or below the terminal. The branch then ends at terminatorPnt instead of the
        /// terminal origin. Returns the duct that meets the main, or null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Duct DuctConnectAirTerminalTee(ref Duct duct, FamilyInstance airTerminal, ref XYZ endPoint,
            int terminalConnType, XYZ originPnt, int alignType = 1)
        {
            Duct _duct = null;
            SubTransaction subTrans = null;

            try
            {
                //主节点
                Document doc = duct.Document;
                Connector airTerm = GetValidConnector(airTerminal);
                
                //子事务
                subTrans = new SubTransaction(doc);
                subTrans.Start();

                //获得起点与终点坐标
                IList<XYZ> termiPoints = new List<XYZ>();
                termiPoints.Add(airTerm.Origin);
                termiPoints.Add(GetValidConnectorDirectionePoint(airTerm));

                PipeExtend<Duct> PIPE = new PipeExtend<Duct>(duct);
                //获得几何曲线
                Curve unboundLine1 = Line.CreateBound(termiPoints[0], termiPoints[1]);
                Curve unboundLine2 = Line.CreateBound(
                    PIPE.StartConnector.Origin, PIPE.EndConnector.Origin);
                unboundLine1.MakeUnbound();
                unboundLine2.MakeUnbound();

                IList<Duct> _ducts = new List<Duct>();
                string _objName = "";
                IList<XYZ> _points = new List<XYZ>();
                string _errorMsg = "";

                //获得垂足坐标
                XYZ vertiPoint = GetVerticalPoint(unboundLine1, unboundLine2);

                // The branch end defaults to the terminal origin and changes only in the vertical
                // fallback below.
                XYZ terminatorPnt = airTerm.Origin;
                if (vertiPoint == null)
                {
                    // PIPE.GetProject gives the point on the main matching the terminal origin;
                    // the unit vector from the terminal to it is tested against ±Z.
                    XYZ projectPnt = PIPE.GetProject(airTerm.Origin);
                    XYZ direPnt = (projectPnt - airTerm.Origin).Normalize();
                    XYZ dir = new XYZ(0, 0, 1);
                    // The test uses a 0.001 tolerance on unit vectors, so the offset must be
                    // almost exactly vertical.
                    if (direPnt.IsAlmostEqualTo(dir, 0.001) || direPnt.IsAlmostEqualTo(-dir, 0.001))
                    {
                        vertiPoint = projectPnt;
                        // For example, a terminal at (3.0004, 4, 10) projecting to (3, 4, 2) gives
                        // terminatorPnt (3, 4, 10). The branch is then exactly vertical above the
                        // split point, while the terminal origin sits slightly off that line.
                        terminatorPnt = new XYZ(vertiPoint.X, vertiPoint.Y, airTerm.Origin.Z);
                    }
                }

                //获取旋转过滤器
                RotateFamilyHelp rotatFamHelp = new RotateFamilyHelp();
                //风管连接工具
                ConnectDuctsByFitting connectByFiting = new ConnectDuctsByFitting();
                string sharpName = RevitToolsHelp.GetConnectorSharpName(PIPE.StartConnector.Connector);
                //判断垂足
                if (vertiPoint != null)
                {
                    Duct duct3 = null;
                    PipeExtend<Duct> PIPE3 = null;

                    if (terminalConnType == 0)
                    {
                        // The straight branch runs from the meeting point to terminatorPnt, so in
                        // the vertical fallback it stays plumb.
                        duct3 = RevitToolsHelp.NewDuct(
                            PIPE.Piping, vertiPoint, terminatorPnt);
                        doc.Regenerate();

                        SetByPassLock(airTerm, duct3, false);
                        PIPE3 = new PipeExtend<Duct>(duct3);

                        if (!PIPE.IsYAxis())
                        {
                            double angle = PIPE.GetXAxisAngle();
                            PIPE3.Rotate(Math.PI - angle);
                        }
                        // Regenerated after the turn so the connector lookup below sees the
                        // rotated geometry.
                        doc.Regenerate();

                        var ducrCon3 = PIPE3.GetCloseConnector(terminatorPnt, false);

                        // The connection is skipped when this branch connector is already
                        // connected. Here the parallel check comes after connecting, whereas the
                        // second method checks before it.
                        if (!ducrCon3.IsConnected)
                        {
                            ducrCon3.ConnectTo(airTerm);
                        }


                        if (!IsParllect(airTerm, ducrCon3))
                        {
                            PIPE3.Rotate(Math.PI / 2.0);
                        }
                    }
                    else
                    {
                        duct3 = NewBranchDuctByTerminalDirection(
                            doc, vertiPoint, airTerm, PIPE);
                    }
                    // Unlike the second method, the pieces of this split are not passed to
                    // MovePiping.
                    IList<Duct> ducts = PIPE.Separate(vertiPoint);

                    doc.Regenerate();
                    //Separate回滚
                    if (ducts != null)
                    {
                        _ducts = new List<Duct>();
                        _points = new List<XYZ>();
                        //管口点处于垂足的另一边的管段
                        if (IsPointAtBranchTheOtherSide(
                            ducts[0], ducts[1], originPnt))
                        {
                            _ducts.Add(ducts[0]);
                            _ducts.Add(ducts[1]);
                        }
                        else
                        {
                            _ducts.Add(ducts[1]);
                            _ducts.Add(ducts[0]);
                        }
                        _ducts.Add(duct3);
                        // The round tee call below receives this empty object name, because that
                        // branch does not set a name.
                        _objName = "";

                        PIPE = new PipeExtend<Duct>(_ducts[0]);

                        //获取点
                        _points.Add((RevitToolsHelp.GetElementCurve(_ducts[0], 0) +
                            RevitToolsHelp.GetElementCurve(_ducts[0], 1)) / 2);
                        _points.Add((RevitToolsHelp.GetElementCurve(_ducts[1], 0) +
                            RevitToolsHelp.GetElementCurve(_ducts[1], 1)) / 2);
                        _points.Add((RevitToolsHelp.GetElementCurve(_ducts[2], 0) +
                            RevitToolsHelp.GetElementCurve(_ducts[2], 1)) / 2);

                        //连接
                        if (sharpName == "圆风管")
                        {
                            ConnectDuctManage ductManage = new ConnectDuctManage();
                            connectByFiting.IsConnecteddByRoundAngleTee(
                                _ducts, _points, _objName, ref _errorMsg, alignType);

                        }
                        else if (sharpName == "矩形风管")
                        {
                            _objName = "创建矩形三通";
                            if (RevitToolsHelp.IsRiserDuct(duct3))
                            {
                                NewTeeFittingHT(_ducts, _points, _objName, ref _errorMsg, false);
                            }
                            else
                            {
                                NewTeeFittingT(_ducts, _points, _objName, ref _errorMsg);
                            }
                        }
                        else
                        {
                            throw new Exception("不存在的风管类型");
                        }
                        if (!string.IsNullOrEmpty(_errorMsg))
                        {
                            throw new Exception(_errorMsg);
                        }
                        PipeExtend<Duct> PIPE2 = new PipeExtend<Duct>(_ducts[1]);

                        doc.Regenerate();
                        //返回值
                        _duct = duct3;
                        duct = JoinPipe(PIPE, PIPE2, ref endPoint);
                    }
                    else
                    {
                        _duct = null;
                    }
                }
                else//否则创建弯头
                {
                    int type = 1;
                    IList<XYZ> points = GetConnectPointByEnds(
                        termiPoints[0], termiPoints[1], PIPE, ref type);
                    if (points != null && points.Count > 1)
                    {
                        Duct duct3 = null;

                        if (terminalConnType == 0)
                        {
                            // In the elbow path the straight branch runs from the corner to
                            // terminatorPnt, which here is still the terminal origin.
                            duct3 = RevitToolsHelp.NewDuct(
                                PIPE.Piping, points[1], terminatorPnt);
                            doc.Regenerate();

                            SetByPassLock(airTerm, duct3, false);
                        }
                        else
                        {
                            duct3 = NewBranchDuctByTerminalDirection(
                                doc, points[1], airTerm, PIPE);
                        }

                        // The leg from the main to the corner is always built by NewDuct, whatever
                        // terminalConnType is.
                        Duct duct4 = RevitToolsHelp.NewDuct(
                            PIPE.Piping, points[0], points[1]);

                        SetByPassLock(airTerm, duct4, false);

                        // Both new ducts are regenerated together, before either is wrapped and
                        // its connectors searched.
                        doc.Regenerate();  //新生成的duct必须刷新后才能查找到connectors
                        //创建弯头                        

                        PipeExtend<Duct> PIPE3 = new PipeExtend<Duct>(duct3);
                        PipeExtend<Duct> PIPE4 = new PipeExtend<Duct>(duct4);
                        if (PIPE4.IsXAxis() && PIPE4.IsRect())
                        {
                            PIPE4.Rotate90();
                        }

                        // In this path the rotation is applied to the branch for every
                        // terminalConnType, including a directional branch.
                        if (!PIPE.IsYAxis())
                        {
                            double angle = PIPE.GetXAxisAngle();
                            PIPE3.Rotate(Math.PI - angle);
                        }
                        var ducrCon3 = PIPE3.GetCloseConnector(terminatorPnt, false);

                        if (!IsParllect(airTerm, ducrCon3))
                        {
                            PIPE3.Rotate(Math.PI / 2.0);
                        }

                        // The connection is made after the branch is turned, and only if that
                        // connector is still free.
                        if (!ducrCon3.IsConnected)
                            ducrCon3.ConnectTo(airTerm);

                        // The elbow at the corner joins the branch and the leg, each connector
                        // picked nearest points[1].
                        doc.Create.NewElbowFitting(
                            PIPE3.GetAppropriateConnector(points[1]),
                            PIPE4.GetAppropriateConnector(points[1]));
                        if (type == 1)
                        {
                            // type 1 splits the main at the route point and joins the leg with a
                            // helper tee, ordering the pieces the same way as the tee path.
                            IList<Duct> ducts = PIPE.Separate(points[0]);
                            doc.Regenerate();
                            //Separate回滚
                            if (ducts != null)
                            {
                                rotatFamHelp.MovePiping(ducts[0]);
                                rotatFamHelp.MovePiping(ducts[1]);

                                _ducts = new List<Duct>();
                                _points = new List<XYZ>();
                                //管口点处于垂足的另一边的管段
                                if (IsPointAtBranchTheOtherSide(
                                    ducts[0], ducts[1], originPnt))
                                {
                                    _ducts.Add(ducts[0]);
                                    _ducts.Add(ducts[1]);
                                }
                                else
                                {
                                    _ducts.Add(ducts[1]);
                                    _ducts.Add(ducts[0]);
                                }
                                // The leg is the tee's third member because it is the duct that
                                // reaches the main.
                                _ducts.Add(duct4);
                                _objName = "";

                                PIPE = new PipeExtend<Duct>(_ducts[0]);

                                //获取点
                                _points.Add((RevitToolsHelp.GetElementCurve(_ducts[0], 0) +
                                    RevitToolsHelp.GetElementCurve(_ducts[0], 1)) / 2);
                                _points.Add((RevitToolsHelp.GetElementCurve(_ducts[1], 0) +
                                    RevitToolsHelp.GetElementCurve(_ducts[1], 1)) / 2);
                                _points.Add((RevitToolsHelp.GetElementCurve(_ducts[2], 0) +
                                    RevitToolsHelp.GetElementCurve(_ducts[2], 1)) / 2);

                                //连接
                                if (sharpName == "圆风管")
                                {
                                    ConnectDuctManage ductManage = new ConnectDuctManage();
                                    _objName = "连接宁波三维模型设计工具";
                                    connectByFiting.IsConnecteddByRoundAngleTee(
                                        _ducts, _points, _objName, ref _errorMsg, alignType);

                                }
                                else if (sharpName == "矩形风管")
                                {
                                    _objName = "创建矩形三通";
                                    // The riser test looks at the leg, since the leg is the tee's
                                    // branch.
                                    if (RevitToolsHelp.IsRiserDuct(duct4))
                                    {
                                        NewTeeFittingHT(_ducts, _points, _objName, ref _errorMsg, false);
                                    }
                                    else
                                    {
                                        NewTeeFittingT(_ducts, _points, _objName, ref _errorMsg);
                                    }
                                }
                                else
                                {
                                    throw new Exception("不存在的风管类型");
                                }
                                if (!string.IsNullOrEmpty(_errorMsg))
                                {
                                    throw new Exception(_errorMsg);
                                }
                                PipeExtend<Duct> PIPE2 = new PipeExtend<Duct>(_ducts[1]);
                                doc.Regenerate();
                                //返回参数
                                _duct = PIPE4.Piping;
                                rotatFamHelp.MovePiping(_duct);
                                duct = JoinPipe(PIPE, PIPE2, ref endPoint);
                                rotatFamHelp.MovePiping(duct);
                            }
                            else
                            {
                                // The branch, the leg and their elbow are still committed below,
                                // while the method returns null.
                                _duct = null;
                            }
                        }
                        else
                        {
                            //一通
                            doc.Create.NewElbowFitting(
                                PIPE.GetAppropriateConnector(points[0]),
                                PIPE4.GetAppropriateConnector(points[0]));
                            //返回参数
                            _duct = PIPE4.Piping;
                            // For any other type an elbow at points[0] joins the unsplit main and
                            // the leg, and the single-duct JoinPipe overload rejoins the run.
                            duct = JoinPipe(PIPE, ref endPoint);
                        }
                    }
                }
                doc.Regenerate();
                // Committing here stops finally from rolling back the work.
                subTrans.Commit();
                return _duct;
            }
            catch (Exception)
            {
                // The exception detail, including a helper's _errorMsg, is dropped; the caller
                // only sees null.
                _duct = null;
                return _duct;
            }
            finally
            {
                if (subTrans != null)
                {
                    TransactionStatus transStatus = subTrans.GetStatus();
                    // Any status other than Committed, including one left by an exception, is
                    // rolled back so no partial route stays in the model.
                    if (!(TransactionStatus.Committed == transStatus))
                    {
                        subTrans.RollBack();
                    }
                }
            }
        }

    }
}
