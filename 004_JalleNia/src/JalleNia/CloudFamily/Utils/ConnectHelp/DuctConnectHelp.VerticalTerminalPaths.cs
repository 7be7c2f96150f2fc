/*
 * Connects a terminal's HVAC connector to a horizontal duct. It first classifies where the
 * connector sits relative to the duct, then builds riser ducts, short stubs and elbow, transition,
 * takeoff or tee fittings to suit that case. ConnectVerticalTerminal opens a sub-transaction, gets
 * a position code from CheckRelatePosition, deletes the probe riser that the check creates, and
 * branches on the code. The finally block rolls back any sub-transaction that did not reach
 * Commit. CheckRelatePosition rejects a missing, riser or sloped duct, then splits connectors that
 * face along the duct axis (codes 10–13) from those facing across it (codes 20–29).
 * FittingsPathNameT fills the duct list, midpoint list and tee family name that the tee helpers
 * take, and GetDuctSystemSymbol picks an elbow type by duct shape.
 */
using Autodesk.Revit.Attributes;

using Autodesk.Revit.DB;

using Autodesk.Revit.DB.Mechanical;

using JalleNia.CloudFamily.RevitAPI2016;

using JalleNia.CloudFamily.Utils;

using JalleNia.CloudFamily.Utils.FamilyHelp;

using JalleNia.CloudFamily.Utils.MepCurveHelp;

using System;

using System.Collections.Generic;






namespace JalleNia.CloudFamily.Utils.ConnectHelp

{
    public partial class DuctConnectHelp

    {

        /// <summary>

        /// 垂直风机盘管与断管连接

        /// </summary>

        /// <param name="duct">待断管风管 </param>

        /// <param name="terminal1">第1个风机盘管</param>

        /// <param name="terminal2">第2个风机盘管</param>

        /// <param name="connMSG">错误消息</param>

        /// <returns>成功true 失败false</returns>

        public bool ConnectVerticalTerminal(Duct duct,

            FamilyInstance terminal1, FamilyInstance terminal2, ref string connMSG)

        {

            // Builds the connection inside one SubTransaction, so every element added or deleted
            // here is undone unless a branch reaches Commit. Each early return leaves the
            // sub-transaction uncommitted, and an exception caught below does the same; in both
            // cases finally rolls back all work. connMSG is only written by the rejection branches
            // and by the tee helpers, so callers should read it only when false comes back.
            bool flag = true;

            // duct is dereferenced here before any null check, so a null duct throws
            // NullReferenceException before the try block can catch it.
            Document doc = duct.Document;

            // Wraps the horizontal duct to supply its end connectors, shape, size and the
            // nearest-end lookup that every branch below uses.
            PipeExtend<Duct> dectEx = new PipeExtend<Duct>(duct);

            Connector terminalCon1 = null;

            Connector terminalCon2 = null;

            ConnVerticalTerminal conn1 = new ConnVerticalTerminal();

            ConnVerticalTerminal conn2 = new ConnVerticalTerminal();

            SubTransaction subTran = new SubTransaction(doc);

            // Holds whichever end connector of the horizontal duct lies nearest the terminal
            // connector; that is the end the new fitting attaches to.
            Connector closeConn = null;//接近的连接件



            Duct newPiping = null;

            Duct newPiping1 = null;

            // Supplies MoveFamilyInstance and MovePiping. Both are called right after elements are
            // created so they run on the new geometry.
            RotateFamilyHelp rotate = new RotateFamilyHelp();

            // Filled by CreatTerminalDuct through its ref parameter in the branches that create a
            // riser.
            Duct terminalDuct = null;//立管

            Connector terminalDuctCon = null;



            try

            {

                // Must start before any model change; the finally block checks this
                // sub-transaction's status to decide whether to roll back.
                subTran.Start();



                #region 获取终端设备连接件

                if (terminal1 != null)

                {

                    // Takes the HVAC-domain connector of each terminal. A terminal that is null or
                    // has no such connector leaves its connector null, and the branch choice below
                    // turns on that.
                    terminalCon1 = RevitToolsHelp.GetElementConnector(Domain.DomainHvac, terminal1);



                }

                if (terminal2 != null)

                {

                    terminalCon2 = RevitToolsHelp.GetElementConnector(Domain.DomainHvac, terminal2);



                }

                #endregion



                #region 风系统连接

                // Only the single-terminal case is built. When terminal1 has no HVAC connector,
                // the outer else returns false.
                if (terminalCon1 != null && terminalCon2 == null)

                {

                    // This call adds a riser duct to the model that is only needed for the check,
                    // so it is deleted again straight away.
                    conn1 = CheckRelatePosition(duct, terminal1);

                    // ConnDuct is set only after the early -1 and 0 exits in CheckRelatePosition,
                    // so it can be null here.
                    if (conn1.ConnDuct != null)

                    {

                        doc.Delete(conn1.ConnDuct.Id);

                    }

                    // -1 means the duct or terminal was null or the duct is already a riser.
                    if (conn1.PositionType == -1)

                    {

                        connMSG = "不能存在立管 ";

                        return false;

                    }

                    else if (conn1.PositionType == 0)

                    {

                        connMSG = "立管非垂直，非处理范围 ";

                        return false;

                    }

                    else if (conn1.PositionType == 11)

                    {

                        // Type 11: the connector faces the duct end and lies within 5 mm of the
                        // duct axis. A riser is made and joined straight to the nearest duct end
                        // with no fitting.
                        terminalDuctCon = CreatTerminalDuct(duct, conn1.Connector, ref terminalDuct);

                        closeConn = dectEx.GetCloseConnector(conn1.Connector.Origin, false);

                        closeConn.ConnectTo(terminalDuctCon);

                        flag = true;

                        // Regenerates so the new connection is part of the model before the
                        // terminal is moved.
                        doc.Regenerate();



                        rotate.MoveFamilyInstance(terminal1, conn1.Connector.CoordinateSystem.BasisX);



                    }

                    else if (conn1.PositionType == 12)

                    {

                        // Type 12: the offset is within three times GetWeightOrDiameter, so one
                        // transition fitting between the riser and the nearest duct end bridges
                        // it.
                        terminalDuctCon = CreatTerminalDuct(duct, conn1.Connector, ref terminalDuct);

                        closeConn = dectEx.GetCloseConnector(conn1.Connector.Origin, false);

                        doc.Create.NewTransitionFitting(terminalDuctCon, closeConn);

                        flag = true;

                        doc.Regenerate();

                    }

                    else if (conn1.PositionType == 13)

                    {

                        // Type 13: the offset is beyond three times GetWeightOrDiameter. Two stubs
                        // are laid: one from the terminal connector out to PointOnFace, 500 mm
                        // along the connector's facing direction, and one from PointOnFace to
                        // PointOnDuct, the projection of PointOnFace onto the duct line.
                        terminalDuctCon = CreatTerminalDuct(duct, conn1.Connector, ref terminalDuct);

                        closeConn = dectEx.GetCloseConnector(conn1.Connector.Origin, false);

                        newPiping = RevitToolsHelp.NewDuct(dectEx.Piping, conn1.PointOnFace, conn1.Connector.Origin);

                        // The first stub takes the terminal connector's size and the second takes
                        // the riser connector's size, so each elbow below joins ducts of matching
                        // size.
                        NewDuctSize(conn1.Connector, newPiping, false);

                        newPiping1 = RevitToolsHelp.NewDuct(dectEx.Piping, conn1.PointOnFace, conn1.PointOnDuct);

                        NewDuctSize(terminalDuctCon, newPiping1, false);



                        rotate.MovePiping(newPiping);

                        PipeExtend<Duct> newPipeExtend = new PipeExtend<Duct>(newPiping);

                        PipeExtend<Duct> newPipeExtend1 = new PipeExtend<Duct>(newPiping1);

                        Connector closeConn1 = newPipeExtend.GetCloseConnector(conn1.PointOnFace, false);



                        Connector closeConn2 = newPipeExtend1.GetCloseConnector(conn1.PointOnFace, false);

                        // First elbow joins the two stubs at their shared corner PointOnFace.
                        doc.Create.NewElbowFitting(closeConn1, closeConn2);



                        // The nearest-end lookup runs again, this time for PointOnDuct, so the
                        // second elbow attaches the far end of the horizontal stub to the duct end
                        // nearest the terminal.
                        closeConn2 = newPipeExtend1.GetCloseConnector(conn1.PointOnDuct, false);

                        doc.Create.NewElbowFitting(closeConn, closeConn2);

                        flag = true;

                        doc.Regenerate();



                    }

                    else if (conn1.PositionType == 10 || conn1.PositionType == 29)

                    {

                        // 10 means the connector lies along the duct axis but does not face the
                        // nearest duct end. 29 means it lies across the axis but faces away from
                        // the duct line.
                        connMSG = "终端底部与管道立管水平距离大于50mm，不建立连接 ";

                        return false;

                    }

                    else if (conn1.PositionType==20 || conn1.PositionType==27 || conn1.PositionType==28)

                    {

                        // Codes 20, 27 and 28 are refused with the same message.
                        connMSG = "立管上已有风机盘管连接，不在建立新的连接 ";

                        return false;

                    }

                    else if (conn1.PositionType == 21)//与风管单位长度备选方案1重叠

                    {

                        // Type 21: the connector is at duct height and its gap to the duct side is
                        // under 500 mm. A 50 mm stub (50/304.8 ft in Revit's internal feet) is
                        // drawn back from the connector along its facing direction.
                        XYZ newkPoint = conn1.Connector.Origin + (conn1.Connector.CoordinateSystem.BasisZ) * 50.0 / 304.8;

                        newPiping = RevitToolsHelp.NewDuct(dectEx.Piping, newkPoint, conn1.Connector.Origin);

                        NewDuctSize(conn1.Connector, newPiping, false);



                        rotate.MovePiping(newPiping);

                        PipeExtend<Duct> newPipeExtend = new PipeExtend<Duct>(newPiping);

                        // Checks whether the projected point falls on the duct's own curve within
                        // the given tolerance in feet. A takeoff is possible only then; otherwise
                        // the stub is elbowed to the nearest duct end.
                        bool onLine = dectEx.IsPointOnPipingCurve(conn1.PointOnDuct, 1.6404199475065617);



                        if (onLine == true)

                        {

                            // The takeoff is cut into the duct body at the stub end nearest
                            // newkPoint.
                            doc.Create.NewTakeoffFitting(newPipeExtend.GetCloseConnector(newkPoint, false),

                                        dectEx.Piping);

                            flag = true;

                            doc.Regenerate();

                        }

                        else

                        {

                            closeConn = dectEx.GetCloseConnector(newkPoint, false);

                            Connector closeConn1 = newPipeExtend.GetCloseConnector(newkPoint, false);

                            doc.Create.NewElbowFitting(closeConn, closeConn1);

                            flag = true;

                            doc.Regenerate();

                        }

                    }

                    else if (conn1.PositionType == 23)//与风管单位长度备选方案2重叠

                    {

                        // Type 23: same height, but the gap to the duct side is 500 mm or more.
                        // The same 50 mm stub is built, and a tee replaces the takeoff when the
                        // projection lands on the duct.
                        XYZ newkPoint = conn1.Connector.Origin + (conn1.Connector.CoordinateSystem.BasisZ) * 50.0 / 304.8;

                        newPiping = RevitToolsHelp.NewDuct(dectEx.Piping, newkPoint, conn1.Connector.Origin);

                        NewDuctSize(conn1.Connector, newPiping, false);



                        rotate.MovePiping(newPiping);

                        PipeExtend<Duct> newPipeExtend = new PipeExtend<Duct>(newPiping);

                        bool onLine = dectEx.IsPointOnPipingCurve(conn1.PointOnDuct, 1.6404199475065617);



                        if (onLine == true)

                        {

                            // NewTeeFittingT gets the horizontal duct twice, as both run sides,
                            // with the stub third as the branch. The points list mirrors this
                            // order, so the two lists must stay index-aligned.
                            IList<Duct> pipings = new List<Duct>();

                            pipings.Add(duct);//三通支管先放管1

                            pipings.Add(duct);//三通支管先放管1

                            pipings.Add(newPiping);

                            IList<XYZ> pppoints = new List<XYZ>();

                            // Midpoint of the duct's end connectors; for ends (0,0,0) and (10,0,0)
                            // this gives (5,0,0).
                            pppoints.Add(dectEx.StartConnector.Origin.Add(dectEx.EndConnector.Origin) / 2);

                            pppoints.Add(dectEx.StartConnector.Origin.Add(dectEx.EndConnector.Origin) / 2);

                            pppoints.Add(newPipeExtend.StartConnector.Origin.Add(newPipeExtend.EndConnector.Origin) / 2);

                            string fittingPath = "";

                            // The tee family is picked by the duct's profile. Any profile other
                            // than rectangular or round throws, and the catch below turns that
                            // into a false return with rollback.
                            if (dectEx.Shape == ConnectorProfileType.Rectangular)

                            {

                                fittingPath = "MyBim承插管件施工-矩形变矩形三通-H";

                            }

                            else if (dectEx.Shape == ConnectorProfileType.Round)

                            {

                                fittingPath = "MyBim承插管件施工-圆形变圆形三通-H";

                            }

                            else

                            {

                                throw new Exception("风系统只有圆形和矩形两种形状");

                            }



                            NewTeeFittingT(pipings, pppoints, fittingPath, ref connMSG);

                            // The helper reports failure only through connMSG, so an empty message
                            // is the success signal.
                            if (string.IsNullOrEmpty(connMSG))

                            {

                                flag = true;

                            }

                            else flag = false;

                            doc.Regenerate();

                        }

                        else

                        {

                            closeConn = dectEx.GetCloseConnector(newkPoint, false);

                            Connector closeConn1 = newPipeExtend.GetCloseConnector(newkPoint, false);

                            doc.Create.NewElbowFitting(closeConn, closeConn1);

                            flag = true;

                            doc.Regenerate();

                        }



                    }

                    else if (conn1.PositionType == 24)//与风管单位长度备选方案3重叠

                    {

                        // Type 24: the connector is above or below the duct by up to three times
                        // GetWeightOrDiameter, and horizontally farther than that value. newkPoint
                        // sits half a duct size from PointOnDuct along the connector's facing
                        // direction, and the stub runs from there to the terminal.
                        XYZ newkPoint = conn1.PointOnDuct + dectEx.GetWeightOrDiameter() / 2 * conn1.Connector.CoordinateSystem.BasisZ;

                        //延长线垂直管

                        newPiping = RevitToolsHelp.NewDuct(dectEx.Piping, newkPoint, conn1.Connector.Origin);

                        NewDuctSize(conn1.Connector, newPiping, false);

                        //牵引线水平管

                        XYZ endPoint = conn1.PointOnDuct - dectEx.GetWeightOrDiameter() / 2 * conn1.Connector.CoordinateSystem.BasisZ;

                        // The second stub spans half a duct size on the other side of PointOnDuct,
                        // against the facing direction, and takes the terminal connector's size.
                        newPiping1 = RevitToolsHelp.NewDuct(dectEx.Piping, conn1.PointOnDuct, endPoint);

                        NewDuctSize(conn1.Connector, newPiping1, false);



                        rotate.MovePiping(newPiping);

                        rotate.MovePiping(newPiping1);



                        PipeExtend<Duct> endPipeExtend = new PipeExtend<Duct>(newPiping1);



                        // The branch entry is newPiping, but its point is the midpoint of the
                        // second stub. The helper therefore receives a point that is not on the
                        // duct listed beside it.
                        IList<Duct> pipings = new List<Duct>();

                        pipings.Add(duct);//三通支管先放管1

                        pipings.Add(duct);//三通支管先放管1

                        pipings.Add(newPiping);

                        IList<XYZ> pppoints = new List<XYZ>();

                        pppoints.Add(dectEx.StartConnector.Origin.Add(dectEx.EndConnector.Origin) / 2);

                        pppoints.Add(dectEx.StartConnector.Origin.Add(dectEx.EndConnector.Origin) / 2);

                        pppoints.Add(endPipeExtend.StartConnector.Origin.Add(endPipeExtend.EndConnector.Origin) / 2);

                        string fittingPath = "";

                        if (dectEx.Shape == ConnectorProfileType.Rectangular)

                        {

                            fittingPath = "MyBim承插管件施工-矩形变矩形三通-H";

                        }

                        else if (dectEx.Shape == ConnectorProfileType.Round)

                        {

                            fittingPath = "MyBim承插管件施工-圆形变圆形三通-H";

                        }

                        else

                        {

                            throw new Exception("风系统只有圆形和矩形两种形状");

                        }



                        NewTeeFittingT(pipings, pppoints, fittingPath, ref connMSG);

                        if (string.IsNullOrEmpty(connMSG))

                        {

                            flag = true;

                        }

                        else flag = false;

                        doc.Regenerate();



                        PipeExtend<Duct> newPipeExtend = new PipeExtend<Duct>(newPiping);

                        // After the tee, a transition joins the first stub to the second stub at
                        // their ends nearest newkPoint.
                        doc.Create.NewTransitionFitting(newPipeExtend.GetCloseConnector(newkPoint, false),

                            endPipeExtend.GetCloseConnector(newkPoint, false));



                        doc.Regenerate();



                    }

                    else if (conn1.PositionType == 25)//与风管单位长度备选方案4重叠

                    {

                        // Type 25: same layout as 24, but the vertical gap exceeds three times
                        // GetWeightOrDiameter.
                        XYZ newkPoint = conn1.PointOnDuct + dectEx.GetWeightOrDiameter() / 2 * conn1.Connector.CoordinateSystem.BasisZ;

                        //延长线垂直管

                        newPiping = RevitToolsHelp.NewDuct(dectEx.Piping, newkPoint, conn1.Connector.Origin);

                        NewDuctSize(conn1.Connector, newPiping, false);

                        //牵引线水平管

                        XYZ endPoint = conn1.PointOnDuct - dectEx.GetWeightOrDiameter() / 2 * conn1.PointOnFace.Subtract(conn1.PointOnDuct).Normalize();

                        // PointOnFace and PointOnDuct share X and Y, so their normalized
                        // difference is vertical. With PointOnFace at Z=3 and PointOnDuct at Z=2
                        // it is (0,0,1), which puts endPoint half a duct size below PointOnDuct.
                        newPiping1 = RevitToolsHelp.NewDuct(dectEx.Piping, conn1.PointOnDuct, endPoint);

                        NewDuctSize(conn1.Connector, newPiping1, false);



                        rotate.MovePiping(newPiping);

                        rotate.MovePiping(newPiping1);



                        PipeExtend<Duct> endPipeExtend = new PipeExtend<Duct>(newPiping1);



                        IList<Duct> pipings = new List<Duct>();

                        pipings.Add(duct);//三通支管先放管1

                        pipings.Add(duct);//三通支管先放管1

                        pipings.Add(newPiping);

                        IList<XYZ> pppoints = new List<XYZ>();

                        pppoints.Add(dectEx.StartConnector.Origin.Add(dectEx.EndConnector.Origin) / 2);

                        pppoints.Add(dectEx.StartConnector.Origin.Add(dectEx.EndConnector.Origin) / 2);

                        pppoints.Add(endPipeExtend.StartConnector.Origin.Add(endPipeExtend.EndConnector.Origin) / 2);

                        // NewTeeFittingHT takes three family names, in this order: tee, then
                        // transition, then elbow, each matched to the duct shape.
                        List<string> fittingPath = new List<string>();

                        if (dectEx.Shape == ConnectorProfileType.Rectangular)

                        {

                            fittingPath.Add("MyBim承插管件施工-矩形变矩形三通-H");

                            fittingPath.Add("MyBim承插管件施工-矩形变圆形变径-H");

                            fittingPath.Add("MyBim承插管件施工-矩形变圆形弯头-H");



                        }

                        else if (dectEx.Shape == ConnectorProfileType.Round)

                        {

                            fittingPath.Add("MyBim承插管件施工-圆形变圆形三通-H");

                            fittingPath.Add("MyBim承插管件施工-圆形变矩形变径-H");

                            fittingPath.Add("MyBim承插管件施工-圆形变矩形弯头-H");

                        }

                        else

                        {

                            throw new Exception("风系统只有圆形和矩形两种形状");

                        }



                        NewTeeFittingHT(pipings, pppoints, fittingPath, ref connMSG);

                        if (string.IsNullOrEmpty(connMSG))

                        {

                            flag = true;

                        }

                        else flag = false;

                        doc.Regenerate();



                        PipeExtend<Duct> newPipeExtend = new PipeExtend<Duct>(newPiping);

                        // Unlike type 24, an elbow rather than a transition joins the two stubs,
                        // at their ends nearest newkPoint.
                        doc.Create.NewElbowFitting(newPipeExtend.GetCloseConnector(newkPoint, false),

                            endPipeExtend.GetCloseConnector(newkPoint, false));

                        doc.Regenerate();



                    }
                }

                else if (terminalCon1 != null && terminalCon2 != null)

                {

                }

                else return false;

                #endregion



                // Reached when a branch finishes, when no branch matches the position code (such
                // as 27 or 28), or in the two-terminal case. Each of these keeps its changes with
                // flag as set.
                subTran.Commit();

            }

            catch (Exception ex)

            {

                // The exception is swallowed and connMSG is left as is. The caller sees only
                // false, and finally rolls the work back.
                flag = false;

                return flag;

            }

            finally

            {

                TransactionStatus tranStatus = TransactionStatus.Uninitialized;

                tranStatus = subTran.GetStatus();

                // Covers every exit path: early returns, exceptions and normal completion. Only a
                // committed sub-transaction is left alone.
                if (TransactionStatus.Committed != tranStatus)

                {

                    subTran.RollBack();

                }

            }

            return flag;

        }





        /// <summary>

        /// 按风管形状获取弯头族类型

        /// </summary>

        private FamilySymbol GetDuctSystemSymbol(Duct duct)

        {

            // Returns null when the duct shape is neither rectangular nor round, or when
            // GetFamilySymbol finds nothing.
            FamilySymbol ductSystemSymbol = null;

            PipeExtend<Duct> ductEx = new PipeExtend<Duct>(duct);

            string fittingPath = "";

            ConnectDuctManage ductManage = new ConnectDuctManage();

            // The two shape checks are separate ifs, so at most one matches. fittingPath is only
            // the ref output of the lookup and is not returned.
            if (ductEx.Shape == ConnectorSharp.Rect)

            {

                ductSystemSymbol = ductManage.GetFamilySymbol("风管管件-弯头-矩形", duct.Document, ref fittingPath);

            }

            if (ductEx.Shape == ConnectorSharp.Round)

            {

                ductSystemSymbol = ductManage.GetFamilySymbol("风管管件-弯头-圆形", duct.Document, ref fittingPath);

            }

            return ductSystemSymbol;

        }



        /// <summary>
        /// Builds the inputs that the tee helpers take: the three ducts in order (the first is the
        /// one the helpers treat as branch 1), each duct's connector midpoint at the same index,
        /// and a tee family name chosen from the first duct's shape.
        /// </summary>
        private void FittingsPathNameT(Duct duct, Duct duct1, Duct duct2,

            ref IList<Duct> pipings,ref IList<XYZ> points, ref string fittingName,int isSingle=0)

        {

            PipeExtend<Duct> ductEx = new PipeExtend<Duct>(duct);

            PipeExtend<Duct> ductEx1 = new PipeExtend<Duct>(duct1);

            PipeExtend<Duct> ductEx2 = new PipeExtend<Duct>(duct2);

            // Both lists are replaced, not appended to, so values the caller passed in are
            // discarded.
            pipings = new List<Duct>();

            pipings.Add(duct);//三通支管先放管1

            pipings.Add(duct1);

            pipings.Add(duct2);



            points = new List<XYZ>();

            points.Add(ductEx.StartConnector.Origin.Add(ductEx.EndConnector.Origin) / 2);

            points.Add(ductEx1.StartConnector.Origin.Add(ductEx1.EndConnector.Origin) / 2);

            points.Add(ductEx2.StartConnector.Origin.Add(ductEx2.EndConnector.Origin) / 2);



            // When isSingle is 1 the name is cleared first and is set only for a rectangular first
            // duct, so a round duct returns an empty name. For other isSingle values a shape that
            // is neither round nor rectangular leaves the caller's name unchanged.
            if (isSingle == 1)

            {

                fittingName = "";

                if (ductEx.Shape == ConnectorSharp.Round)

                {

                }

                if (ductEx.Shape == ConnectorSharp.Rect)

                {

                    fittingName = "MyBim承插管件施工-矩形变矩形三通-H";

                }

               

            }

            else

            {

                if (ductEx.Shape == ConnectorSharp.Round)

                {

                    fittingName = "MyBim承插管件施工-圆形变圆形三通-H";

                }

                if (ductEx.Shape == ConnectorSharp.Rect)

                {

                    fittingName = "MyBim承插管件施工-矩形变矩形三通-H";

                }

            }

        }

        /// <summary>
        /// Four-duct form of the same builder: list order and point order still match index by
        /// index, and the name still follows the first duct's shape. Here both isSingle branches
        /// set the same names.
        /// </summary>
        private void FittingsPathNameT(Duct duct, Duct duct1, Duct duct2, Duct duct3,

            ref IList<Duct> pipings, ref IList<XYZ> points, ref string fittingName, int isSingle = 0)

        {

            PipeExtend<Duct> ductEx = new PipeExtend<Duct>(duct);

            PipeExtend<Duct> ductEx1 = new PipeExtend<Duct>(duct1);

            PipeExtend<Duct> ductEx2 = new PipeExtend<Duct>(duct2);

            PipeExtend<Duct> ductEx3 = new PipeExtend<Duct>(duct3);

            pipings = new List<Duct>();

            pipings.Add(duct);//三通支管先放管1

            pipings.Add(duct1);

            pipings.Add(duct2);

            pipings.Add(duct3);



            points = new List<XYZ>();

            points.Add(ductEx.StartConnector.Origin.Add(ductEx.EndConnector.Origin) / 2);

            points.Add(ductEx1.StartConnector.Origin.Add(ductEx1.EndConnector.Origin) / 2);

            points.Add(ductEx2.StartConnector.Origin.Add(ductEx2.EndConnector.Origin) / 2);

            points.Add(ductEx3.StartConnector.Origin.Add(ductEx3.EndConnector.Origin) / 2);



            if (isSingle == 1)

            {

                if (ductEx.Shape == ConnectorSharp.Round)

                {

                    fittingName = "MyBim承插管件施工-圆形变圆形三通-H";

                }

                if (ductEx.Shape == ConnectorSharp.Rect)

                {

                    fittingName = "MyBim承插管件施工-矩形变矩形三通-H";

                }



            }

            else

            {

                if (ductEx.Shape == ConnectorSharp.Round)

                {

                    fittingName = "MyBim承插管件施工-圆形变圆形三通-H";

                }

                if (ductEx.Shape == ConnectorSharp.Rect)

                {

                    fittingName = "MyBim承插管件施工-矩形变矩形三通-H";

                }

            }

        }





        /// <summary>

        /// 检查终端设备与管道水平和垂直方向位置关系

        /// </summary>

        /// <param name="duct">水平风管</param>

        /// <param name="terminal">终端设备</param>

        /// <returns>位置关系</returns>

        public ConnVerticalTerminal CheckRelatePosition(Duct duct, FamilyInstance terminal)

        {

            // Returns a classification only. PositionType encodes the case, and Connector,
            // PointOnDuct and PointOnFace are filled as that case needs. The one model change is
            // the probe riser created before the geometry tests, which is handed back in ConnDuct
            // so the caller can delete it.
            ConnVerticalTerminal conn = new ConnVerticalTerminal();

            // Returns -1 before any model change, so ConnDuct stays null.
            if (duct == null || terminal == null || RevitToolsHelp.IsRiserDuct(duct))

            {

                conn.PositionType = -1;

                return conn;

            }



            Duct terminalDuct = null;//立管

            PipeExtend<Duct> ductEx = new PipeExtend<Duct>(duct);

            XYZ point1 = ductEx.StartConnector.Origin;

            XYZ point2 = ductEx.EndConnector.Origin;

            // The duct axis is made unbounded so that distances and projections are measured to
            // the infinite line, not just the duct's length.
            LineExtend lineEx = new LineExtend(point1, point2);//管线

            lineEx.MakeUnBound();



            //检查管道是否水平

            if (Math.Abs(point2.Z - point1.Z) > 0.0001)

            {

                // Ends whose Z values differ by more than 0.0001 ft count as sloped and are
                // rejected with 0, again before the riser is created.
                conn.PositionType = 0;

                return conn;

            }



            //获取终端连接件，和垂直管道作位置判断

            Connector terminalCon = RevitToolsHelp.GetElementConnector(Domain.DomainHvac, terminal);



            //生成与终端垂直方向的立风管

            Connector terminalDuctCon = CreatTerminalDuct(duct, terminalCon, ref terminalDuct);



            // The riser is created only for this check; its sizes are read below and the caller
            // deletes it.
            conn.ConnDuct = terminalDuct;



            PipeExtend<Duct> terminalEx = new PipeExtend<Duct>(terminalDuct);



            // The four width and height values read here are not used by the rules below.
            double width = ductEx.GetDuctWidthOrHeight(0);

            double height = ductEx.GetDuctWidthOrHeight(1);

            double twidth = terminalEx.GetDuctWidthOrHeight(0);

            double theight = terminalEx.GetDuctWidthOrHeight(1);



            //终端设备与管道距离投影

            double dis = lineEx.GetDistance(terminalCon.Origin);

            // dis is the perpendicular distance from the terminal connector to the duct axis. dis3
            // (three times GetWeightOrDiameter) is the radius that separates near cases from far
            // ones.
            double dic = ductEx.GetWeightOrDiameter();



            // The duct end nearest the terminal connector; its facing direction is tested against
            // the terminal's facing direction.
            Connector disCon = ductEx.GetCloseConnector(terminalCon.Origin, false);

            double dis3 = 3 * dic;



            //终端连接件方向与管道方向一致

            if (terminalCon.CoordinateSystem.BasisZ.IsAlmostEqualTo(ductEx.EndConnector.Direction)

                || terminalCon.CoordinateSystem.BasisZ.IsAlmostEqualTo(ductEx.StartConnector.Direction)

                )

            {

                // The two connectors must face each other, meaning the nearest duct end points
                // opposite to the terminal connector; otherwise the result is 10. Because a
                // direction along the duct axis cannot also pass the perpendicular test below,
                // codes 10–13 are what get returned.
                if (disCon.CoordinateSystem.BasisZ.IsAlmostEqualTo(terminalCon.CoordinateSystem.BasisZ * -1))

                {

                    //终端底部与管道立管水平距离小于5mm，对齐中心连接

                    if (dis <= (5.0 / 304.8))

                    {

                        // 5.0/304.8 converts 5 mm to Revit's internal feet; within that gap the
                        // connector is treated as already on the axis.
                        conn.PositionType = 11;

                        conn.Connector = terminalCon;

                        conn.PointOnDuct = disCon.Origin;

                    }



                    //在辐射范围内

                    else if (dis <= dis3)

                    {

                        conn.PositionType = 12;

                        conn.Connector = terminalCon;



                        // The point 500 mm out from the connector along its facing direction is
                        // projected onto the duct line. That projection is the duct-side target
                        // for the far cases.
                        XYZ orignPoint = terminalCon.Origin + (terminalCon.CoordinateSystem.BasisZ) * 500.0 / 304.8;



                        XYZ projectPoint = lineEx.GetProject(orignPoint);

                        conn.PointOnDuct = projectPoint;

                    }

                    //在辐射范围外

                    else if (dis > dis3)

                    {

                        conn.PositionType = 13;

                        conn.Connector = terminalCon;

                        XYZ orignPoint = terminalCon.Origin + (terminalCon.CoordinateSystem.BasisZ) * 500.0 / 304.8;

                        XYZ projectPoint = lineEx.GetProject(orignPoint);

                        // Only type 13 records PointOnFace, because only that branch lays a corner
                        // at it.
                        conn.PointOnFace = orignPoint;

                        conn.PointOnDuct = projectPoint;

                    }



                }



                else

                {

                    conn.PositionType = 10;

                }



            }



            // AngleTo measures the connector's facing direction against the duct start direction;
            // a value within 0.0001 rad of π/2 marks a connector that faces across the duct.
            double ang = terminalCon.CoordinateSystem.BasisZ.AngleTo(ductEx.StartConnector.Direction);

            if (Math.Abs(ang - (Math.PI / 2)) <= 0.0001

                || Math.Abs(ang - (3 * Math.PI / 2)) <= 0.0001)

            {

                XYZ projectPoint = lineEx.GetProject(terminalCon.Origin);



                // Horizontal unit vector from the connector toward the duct line at the
                // connector's height. If the connector does not face along it, the connector
                // points away from the duct and the result is 29.
                XYZ lineDirect = new XYZ(projectPoint.X, projectPoint.Y, terminalCon.Origin.Z).Subtract(terminalCon.Origin).Normalize();

                if (!lineDirect.IsAlmostEqualTo(terminalCon.CoordinateSystem.BasisZ, 0.0001))

                {

                    conn.PositionType = 29;

                    return conn;

                }



                // disC is the vertical gap between the connector and the duct. Like dis3, it
                // chooses between the same-height cases (20–23), the near cases (24/28) and the
                // far cases (25/27).
                double disC = Math.Abs(terminalCon.Origin.Z - ductEx.StartConnector.Origin.Z);

                if (disC <= (5.0 / 304.8))

                {

                    conn.Connector = terminalCon;

                    conn.PointOnDuct = projectPoint;

                    // dis minus half of GetWeightOrDiameter is the horizontal gap from the
                    // connector to the duct side. At 0.001 ft or less the connector counts as
                    // touching (20); under 500 mm gives 21; otherwise 23. Example: dis of 2 ft
                    // with GetWeightOrDiameter of 1 ft leaves a 1.5 ft gap, above the roughly 1.64
                    // ft limit by less than 500 mm, so 21.
                    if (dis - (dic / 2) <= 0.001)

                    {

                        conn.PositionType = 20;

                    }

                    else if (dis - (dic / 2) < (500.0 / 304.8))

                    {

                        conn.PositionType = 21;

                    }

                    else

                    {

                        conn.PositionType = 23;

                    }

                }

                else if (disC <= dis3)

                {

                    //第一种情况，在单位水平风管连接距离范围内

                    conn.PointOnFace = new XYZ(projectPoint.X, projectPoint.Y, terminalCon.Origin.Z);

                    // PointOnFace is the point above or below the duct line at the connector's
                    // height. A horizontal reach beyond dis3 gives 24; within it gives 28, which
                    // the caller refuses.
                    if (terminalCon.Origin.DistanceTo(conn.PointOnFace) > dis3)

                    {

                        conn.PositionType = 24;

                    }

                    else

                    {

                        conn.PositionType = 28;

                    }



                    // PointOnDuct is the same projection brought down or up to the duct's height,
                    // directly below or above PointOnFace.
                    conn.PointOnDuct = new XYZ(projectPoint.X, projectPoint.Y, ductEx.StartConnector.Origin.Z);

                    conn.Connector = terminalCon;



                }

                //第二种辐射范围外添加水平短管与竖管连接。

                else if (disC > dis3)

                {



                    // Far vertical case: PointOnFace is again the projection at the connector's
                    // height, and horizontal reach beyond dis3 gives 25, otherwise 27.
                    conn.PointOnFace = new XYZ(projectPoint.X, projectPoint.Y, terminalCon.Origin.Z);



                    if (terminalCon.Origin.DistanceTo(conn.PointOnFace) > dis3)

                    {

                        conn.PositionType = 25;

                    }

                    else

                    {

                        conn.PositionType = 27;

                    }



                    conn.PointOnDuct = new XYZ(projectPoint.X, projectPoint.Y, ductEx.StartConnector.Origin.Z);

                    conn.Connector = terminalCon;

                }

            }

            // Any position that matches neither the axial test nor the perpendicular test is
            // returned with PositionType left at whatever ConnVerticalTerminal's constructor sets.
            return conn;

        }

    }

}
