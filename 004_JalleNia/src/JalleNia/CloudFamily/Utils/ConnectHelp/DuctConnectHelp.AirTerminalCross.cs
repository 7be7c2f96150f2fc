/*
 * Joins one main duct to two air terminals through a four-way cross, using three overloads of
 * DuctConnectAirTerminalCross that share the same geometry steps. Each overload takes a usable
 * connector from each terminal. It draws unbound lines through each terminal connector and through
 * the duct's two end connectors, then intersects each terminal line with the duct line. If both
 * terminal lines meet the duct at the same point, a branch duct runs from that point to each
 * terminal, and the main duct is split there for the cross. If neither line meets the duct,
 * GetTestRTemps supplies a two-point path per terminal, and the terminal leg and riser are joined
 * by an elbow before the split. The overloads differ in transaction use, in how they report
 * failure, and in how they rotate, order and align the new ducts.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using JalleNia.CloudFamily.Utils;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;


namespace JalleNia.CloudFamily.Utils.ConnectHelp
{
    public partial class DuctConnectHelp
    {

        /// <summary>
        /// 计算风管中点距离
        /// </summary>
        double CalDuctToPoint(Duct duct,XYZ point)
        {
            // The midpoint is the average of the duct curve's endpoints 0 and 1; e.g. ends (0,0,0)
            // and (10,0,0) with point (5,3,0) give mid (5,0,0) and a distance of 3.
            double dis = 0;
            XYZ mid = RevitToolsHelp.GetElementCurve(duct, 0).Add(RevitToolsHelp.GetElementCurve(duct, 1)).Divide(2);
            dis = mid.DistanceTo(point);
            return dis;
        }
        /// <summary>
        /// 管1是否比管2更接近点3
        /// </summary>
        bool CompareDuctDis(Duct d1, Duct d2,XYZ d3)
        {
            bool ok = true;
            PipeExtend<Duct> pipeExtend1 = new PipeExtend<Duct>(d1);
            PipeExtend<Duct> pipeExtend2 = new PipeExtend<Duct>(d2);
            // Closeness is the sum of the distances from both end connectors to the point, not the
            // distance to the nearest point on the duct.
            double dis1 = pipeExtend1.StartConnector.Origin.DistanceTo(d3)+ pipeExtend1.EndConnector.Origin.DistanceTo(d3);
            double dis2 = pipeExtend2.StartConnector.Origin.DistanceTo(d3)+ pipeExtend2.EndConnector.Origin.DistanceTo(d3);
            // Duct 1 counts as closer unless its sum exceeds duct 2's by more than 0.001, so
            // near-ties favour d1; e.g. 10.0005 against 10 still returns true.
            if (dis1 - dis2 > 0.001)
            {
                ok = false;
            }
            return ok;
        }

        public bool DuctConnectAirTerminalCross(Duct duct, FamilyInstance airTerminal, FamilyInstance airTerminal2)
        {
            bool connectOk = false;


            // Declared outside the try so the finally block can roll the sub-transaction back on
            // every exit path.
            SubTransaction trans = null;
           
            try
            {
                Document doc = duct.Document;

                Connector conn1 = GetValidConnector(airTerminal);
                Connector conn2 = GetValidConnector(airTerminal2);

                trans = new SubTransaction(doc);
                trans.Start();

                // The already-connected check runs only when both terminals gave a connector.
                if (conn1 != null && conn2 != null)
                {
                    if (conn1.IsConnected || conn2.IsConnected)
                    {
                        // Throwing here goes through the catch, which rethrows, and through
                        // finally, which rolls back the just-started sub-transaction.
                        throw new Exception("该风管段两侧已连接风管！");
                    }



                }
                // Each list holds the connector origin and a second point from
                // GetConnectorEndPoint, so together they fix the line the terminal connector
                // points along.
                IList<XYZ> ps1 = new List<XYZ>(), ps2 = new List<XYZ>();
                ps1.Add(conn1.Origin); ps1.Add(GetConnectorEndPoint(conn1));
                ps2.Add(conn2.Origin); ps2.Add(GetConnectorEndPoint(conn2));

                PipeExtend<Duct> pipeExtend = new PipeExtend<Duct>(duct);
                Curve l1 = Line.CreateBound(ps1[0], ps1[1]);
                Curve l2 = Line.CreateBound(pipeExtend.StartConnector.Origin, pipeExtend.EndConnector.Origin);
                Curve l3 = Line.CreateBound(ps2[0], ps2[1]);

                // Unbounding lets the intersection lie beyond the short connector segment or
                // beyond the duct's current ends.
                l1.MakeUnbound();
                l2.MakeUnbound();
                l3.MakeUnbound();

                XYZ r1 = GetLinesIntersectPoint(l1, l2);
                XYZ r2 = GetLinesIntersectPoint(l3, l2);

                // Same-point case: both terminal lines hit the duct line at one point r1, so a
                // single cross can serve both branches.
                if ((r1 != null && r1.IsAlmostEqualTo(r2)))
                {
                    // Regenerate after sizing so the new duct's connectors reflect the size taken
                    // from the terminal before they are joined to it.
                    Duct duct_1 = RevitToolsHelp.NewDuct(pipeExtend.Piping, r1, conn1.Origin);
                    SetDuctSizeByConnector(conn1, duct_1, false);
                    doc.Regenerate();
                    ConnectDuctToConnector(conn1, duct_1);

                    Duct duct_2 = RevitToolsHelp.NewDuct(pipeExtend.Piping, r1, conn2.Origin);
                    SetDuctSizeByConnector(conn2, duct_2, false);
                    doc.Regenerate();
                    ConnectDuctToConnector(conn2, duct_2);

                    PipeExtend<Duct> ext1 = new PipeExtend<Duct>(duct_1);
                    PipeExtend<Duct> ext2 = new PipeExtend<Duct>(duct_2);

                    // Separate splits the main duct at r1; the code treats the original duct as
                    // one half and the second returned duct as the other.
                    var dd = pipeExtend.Separate(r1);
                    doc.Regenerate();

                    if (dd != null)
                    {
                        PipeExtend<Duct> _ext = new PipeExtend<Duct>(dd[1]);
                        // The cross gets four connectors at r1: the two main-duct halves, then the
                        // two branch ducts, each picked by GetAppropriateConnector at that point.
                        doc.Create.NewCrossFitting(pipeExtend.GetAppropriateConnector(r1),
                            _ext.GetAppropriateConnector(r1), ext1.GetAppropriateConnector(r1), ext2.GetAppropriateConnector(r1));
                        connectOk = true;
                    }
                    else
                    {
                        connectOk = false;
                    }

                }
                else if ((r1 == null && r2 == null))
                {
                    // GetTestRTemps may change these counters by ref; the cross is built only if
                    // both stay at 1.
                    int di = 1;
                    int si = 1;
                    IList<XYZ> ip1 = GetTestRTemps(ps1[0], ps1[1], pipeExtend, ref di);
                    IList<XYZ> ip2 = GetTestRTemps(ps2[0], ps2[1], pipeExtend, ref si);
                    // Each path needs at least two points: index 0 is where it leaves the main
                    // duct, and index 1 is where it turns toward the terminal.
                    if (ip1 != null && ip1.Count > 1 && ip2 != null && ip2.Count > 1)
                    {
                        // Both paths must leave the main duct at the same point, or no cross can
                        // join them.
                        if (ip1[0].IsAlmostEqualTo(ip2[0]))
                        {
                            // duct_1 runs from the turn point to terminal 1, and duct_1_ runs from
                            // the main duct to the turn point; both are sized from terminal 1's
                            // connector.
                            Duct duct_1 = RevitToolsHelp.NewDuct(pipeExtend.Piping, ip1[1], conn1.Origin);
                            SetDuctSizeByConnector(conn1, duct_1, false);
                            doc.Regenerate();
                            ConnectDuctToConnector(conn1, duct_1);
                            Duct duct_1_ = RevitToolsHelp.NewDuct(pipeExtend.Piping, ip1[0], ip1[1]);
                            SetDuctSizeByConnector(conn1, duct_1_, false);
                            Duct duct_2 = RevitToolsHelp.NewDuct(pipeExtend.Piping, ip2[1], conn2.Origin);
                            SetDuctSizeByConnector(conn2, duct_2, false);
                            doc.Regenerate();
                            ConnectDuctToConnector(conn2, duct_2);
                            Duct duct_2_ = RevitToolsHelp.NewDuct(pipeExtend.Piping, ip2[0], ip2[1]);
                            SetDuctSizeByConnector(conn2, duct_2_, false);
                            doc.Regenerate();

                            PipeExtend<Duct> _p1 = new PipeExtend<Duct>(duct_1);
                            PipeExtend<Duct> _p2 = new PipeExtend<Duct>(duct_1_);
                            PipeExtend<Duct> _p3 = new PipeExtend<Duct>(duct_2);
                            PipeExtend<Duct> _p4 = new PipeExtend<Duct>(duct_2_);

                            // Only a rectangular riser lying along the X axis is turned by
                            // Rotate90 before the elbow is made.
                            if (_p2.IsXAxis() && _p2.IsRect())
                            {
                                _p2.Rotate90();
                            }
                            if (_p4.IsXAxis() && _p4.IsRect())
                            {
                                _p4.Rotate90();
                            }

                            // One elbow at each turn point joins a terminal leg to its riser.
                            doc.Create.NewElbowFitting(_p1.GetAppropriateConnector(ip1[1]),
                            _p2.GetAppropriateConnector(ip1[1]));
                            doc.Create.NewElbowFitting(_p3.GetAppropriateConnector(ip2[1]),
                            _p4.GetAppropriateConnector(ip2[1]));
                            // The cross uses the two risers' connectors at the shared split point
                            // ip1[0].
                            if (di == 1 && si == 1)
                            {
                                var d7 = pipeExtend.Separate(ip1[0]);
                                doc.Regenerate();
                                if (d7 != null)
                                {
                                    PipeExtend<Duct> _p5 = new PipeExtend<Duct>(d7[1]);
                                    doc.Create.NewCrossFitting(pipeExtend.GetAppropriateConnector(ip1[0]),
                                            _p5.GetAppropriateConnector(ip1[0]), _p2.GetAppropriateConnector(ip1[0]), _p4.GetAppropriateConnector(ip1[0]));
                                    connectOk = true;
                                }
                                else
                                {
                                    connectOk = false;
                                }
                            }
                            else
                            {
                                throw new Exception("出现多阶交点，请尝试选择图元为平面图元");
                            }
                        }
                    }

                }

                // Commit happens only on success; on any other outcome the finally block rolls
                // back every duct and fitting made here.
                if (connectOk)
                {
                    trans.Commit();
                }

                return connectOk;
            }
            catch (Exception ex)
            {
                connectOk = false;
                // The exception is rethrown to the caller after the rollback in finally.
                throw ex;
            }
            finally
            {
                // A status other than Committed means failure or an exception, so the work is
                // undone.
                TransactionStatus status = trans.GetStatus();

                if (trans != null)
                {
                    if (TransactionStatus.Committed != status)
                    {
                        trans.RollBack();

                    }
                }
            }
        }

        Duct CreateRotatedBranchDuct(XYZ p1,Connector conn2, PipeExtend<Duct> ext2)
        {
            // ext2 is the duct whose direction sets the branch rotation; at the call sites it is
            // the main duct.
            Duct pipe_ = null;
            Document doc = ext2.Piping.Document;
            pipe_ = RevitToolsHelp.NewDuct(ext2.Piping, p1, conn2.Origin);
            SetDuctSizeByConnector(conn2, pipe_, false);

            PipeExtend<Duct> ext2_ = new PipeExtend<Duct>(pipe_);
            // BeRotateDuct decides, from the terminal's family instance, whether the branch's
            // cross-section is first turned a quarter turn.
            if (ext2_.BeRotateDuct(conn2.Owner as FamilyInstance))
            {
                ext2_.Rotate(Math.PI / 2);
            }
            // Regenerate so the rotation is applied before the next rotation and the connector
            // lookup.
            doc.Regenerate();

            Connector ct;
            if (!ext2.IsYAxis())
            {
                // When the main duct is not along Y, the branch turns by π/2 minus the main duct's
                // angle to X; e.g. a main duct at π/6 gives a turn of π/3.
                double angle2 = ext2.GetXAxisAngle();
                ext2_.Rotate(Math.PI / 2 - angle2);
                ct = ext2_.GetNearConnectorToPoint(conn2.Origin);
            }
            else
            {
                ct = ext2_.GetNearConnectorToPoint(conn2.Origin);
            }
            // The terminal connects directly to whichever branch connector lies nearest its
            // origin, which is the end built at conn2.Origin.
            conn2.ConnectTo(ct);

            return pipe_;

        }


        /// <summary>
        /// Builds a branch from ip1 to the terminal like CreateRotatedBranchDuct, but applies only
        /// the BeRotateDuct quarter turn and no turn based on the main duct's angle.
        /// </summary>
        private Duct CreateBranchDuct(XYZ ip1,Connector conn1,PipeExtend<Duct> pipeExtend)
        {
            Duct pipe_ = null;
            Document doc = pipeExtend.Piping.Document;
            pipe_ = RevitToolsHelp.NewDuct(pipeExtend.Piping, ip1, conn1.Origin);
            SetDuctSizeByConnector(conn1, pipe_, false);

            PipeExtend<Duct> ext2_ = new PipeExtend<Duct>(pipe_);
            if (ext2_.BeRotateDuct(conn1.Owner as FamilyInstance))
            {
                ext2_.Rotate(Math.PI / 2);
            }
            doc.Regenerate();

            Connector ct;
            if (!pipeExtend.IsYAxis())
            {
                double angle2 = pipeExtend.GetXAxisAngle();
            }

            // Picks the branch end nearest the terminal origin, the end created at conn1.Origin.
            ct = ext2_.GetNearConnectorToPoint(conn1.Origin);


            conn1.ConnectTo(ct);

            return pipe_;
        }




        /// <summary>
        /// No transaction is opened here, so ducts created before a failure stay in the document
        /// unless the caller's transaction is rolled back.
        /// </summary>
        public bool DuctConnectAirTerminalCross(Duct duct,FamilyInstance airTerminal, FamilyInstance airTerminal2, ref string connMSG, int alignType,XYZ globalPoint)
        {
            bool connectOk = false;
            
            try
            {
                Document doc = duct.Document;

                Connector conn1 = GetValidConnector(airTerminal);
                Connector conn2 = GetValidConnector(airTerminal2);




                if (conn1 != null && conn2 != null)
                {
                    if (conn1.IsConnected || conn2.IsConnected)
                    {
                        // Failure is reported through connMSG and a false return rather than an
                        // exception.
                        connMSG = "该风管段两侧已连接风管！";
                        return false;
                    }



                }
                IList<XYZ> ps1 = new List<XYZ>(), ps2 = new List<XYZ>();
                ps1.Add(conn1.Origin); ps1.Add(GetConnectorEndPoint(conn1));
                ps2.Add(conn2.Origin); ps2.Add(GetConnectorEndPoint(conn2));

                PipeExtend<Duct> pipeExtend = new PipeExtend<Duct>(duct);
                Curve l1 = Line.CreateBound(ps1[0], ps1[1]);
                Curve l2 = Line.CreateBound(pipeExtend.StartConnector.Origin, pipeExtend.EndConnector.Origin);
                Curve l3 = Line.CreateBound(ps2[0], ps2[1]);

                l1.MakeUnbound();
                l2.MakeUnbound();
                l3.MakeUnbound();

                XYZ r1 = GetLinesIntersectPoint(l1, l2);
                XYZ r2 = GetLinesIntersectPoint(l3, l2);

                // Read from the main duct's start connector before any split and passed on to
                // ConnectDuct_3_Ends.
                string conn1SharpName = RevitToolsHelp.GetConnectorSharpName(pipeExtend.StartConnector.Connector);

                if ((r1 != null && r1.IsAlmostEqualTo(r2)))
                {
                    // The branch ducts are built, rotated to the main duct's direction and
                    // connected to the terminals by CreateRotatedBranchDuct.
                    Duct duct_1 = CreateRotatedBranchDuct(r1, conn1, pipeExtend);
                    Duct duct_2 = CreateRotatedBranchDuct(r1, conn2, pipeExtend);
                    PipeExtend<Duct> ext1 = new PipeExtend<Duct>(duct_1);
                    PipeExtend<Duct> ext2 = new PipeExtend<Duct>(duct_2);

                    IList<Duct> dd = pipeExtend.Separate(r1);
                    doc.Regenerate();

                    if (!pipeExtend.IsYAxis())
                    {
                        double angle = pipeExtend.GetXAxisAngle();
                    }
                    if (dd != null)
                    {
                        // OrderSplitDucts reorders the two halves using globalPoint before they
                        // are handed to ConnectDuct_3_Ends with both branches.
                        dd = OrderSplitDucts(dd, globalPoint);
                        PipeExtend<Duct> pipe1 = new PipeExtend<Duct>(dd[0]);
                        PipeExtend<Duct> pipe2 = new PipeExtend<Duct>(dd[1]);
                        ConnectDuct_3_Ends(pipe1, pipe2, ext1, ext2, conn1SharpName);
                        connectOk = true;

                    }
                    else
                    {
                        connectOk = false;
                    }

                }
                else if ((r1 == null && r2 == null))
                {
                    int di = 1;
                    int si = 1;
                    IList<XYZ> ip1 = GetTestRTemps(ps1[0], ps1[1], pipeExtend, ref di);
                    IList<XYZ> ip2 = GetTestRTemps(ps2[0], ps2[1], pipeExtend, ref si);
                    if (ip1 != null && ip1.Count > 1 && ip2 != null && ip2.Count > 1)
                    {
                        if (ip1[0].IsAlmostEqualTo(ip2[0]))
                        {
                            // Terminal legs come from CreateBranchDuct; the risers from the main
                            // duct are sized by SetBranchDuctSize, which also receives the main
                            // duct.
                            Duct duct_1 = CreateBranchDuct(ip1[1], conn1, pipeExtend);
                            Duct duct_1_ = RevitToolsHelp.NewDuct(pipeExtend.Piping, ip1[0], ip1[1]);
                            SetBranchDuctSize(pipeExtend.Piping, conn1, duct_1_, false);
                            Duct duct_2 = CreateBranchDuct(ip2[1], conn2, pipeExtend);
                            Duct duct_2_ = RevitToolsHelp.NewDuct(pipeExtend.Piping, ip2[0], ip2[1]);
                            SetBranchDuctSize(pipeExtend.Piping, conn2, duct_2_, false);

                            // One regeneration covers all four new ducts before their connectors
                            // are wrapped and joined.
                            doc.Regenerate();
                            PipeExtend<Duct> _p1 = new PipeExtend<Duct>(duct_1);
                            PipeExtend<Duct> _p2 = new PipeExtend<Duct>(duct_1_);
                            PipeExtend<Duct> _p3 = new PipeExtend<Duct>(duct_2);
                            PipeExtend<Duct> _p4 = new PipeExtend<Duct>(duct_2_);



                            if (!pipeExtend.IsYAxis())
                            {
                                double angle = pipeExtend.GetXAxisAngle();
                            }


                            // ConnectWithElbow joins each terminal leg to its riser at the turn
                            // point. AlignBranchDuct then places each riser against the main duct
                            // according to alignType.
                            ConnectWithElbow(_p1, _p2, ip1[1],doc);
                            ConnectWithElbow(_p3, _p4, ip2[1],doc);
                            AlignBranchDuct(pipeExtend.Piping, _p2.Piping, alignType);
                            AlignBranchDuct(pipeExtend.Piping, _p4.Piping, alignType);
                            if (di == 1 && si == 1)
                            {
                                IList<Duct> d7 = pipeExtend.Separate(ip1[0]);
                                doc.Regenerate();
                                if (d7 != null)
                                {
                                    // As in the same-point case, the split halves are ordered by
                                    // globalPoint and joined with both risers by
                                    // ConnectDuct_3_Ends.
                                    d7 = OrderSplitDucts(d7, globalPoint);
                                    PipeExtend<Duct> _p5 = new PipeExtend<Duct>(d7[0]);
                                    PipeExtend<Duct> _p6 = new PipeExtend<Duct>(d7[1]);
                                    ConnectDuct_3_Ends(_p5, _p6, _p2, _p4, conn1SharpName);
                                    connectOk = true;
                                }
                                else
                                {
                                    connectOk = false;
                                }
                            }
                            else
                            {
                                // Counters other than 1 from GetTestRTemps end the attempt with
                                // this message; the elbows and ducts built above remain in the
                                // document.
                                connMSG = "出现多阶交点，请尝试选择图元为平面图元";
                                return false;
                            }
                        }
                    }

                }

                return connectOk;
            }
            catch (Exception ex)
            {
                // Exceptions are caught and turned into a false return; connMSG is left unchanged.
                connectOk = false;
                string msg = ex.Message;
                return connectOk;
            }
        }

        /// <summary>
        /// Same flow as the first overload without a sub-transaction: the already-connected and
        /// multi-level cases return false with connMSG, while other exceptions are rethrown.
        /// </summary>
        public bool DuctConnectAirTerminalCross(Duct duct, FamilyInstance airTerminal, FamilyInstance airTerminal2, ref string connMSG )
        {
            bool connectOk = false;

            try
            {
                Document doc = duct.Document;

                Connector conn1 = GetValidConnector(airTerminal);
                Connector conn2 = GetValidConnector(airTerminal2);




                if (conn1 != null && conn2 != null)
                {
                    if (conn1.IsConnected || conn2.IsConnected)
                    {
                        connMSG = "该风管段两侧已连接风管！";
                        return false;
                    }



                }
                IList<XYZ> ps1 = new List<XYZ>(), ps2 = new List<XYZ>();
                ps1.Add(conn1.Origin); ps1.Add(GetConnectorEndPoint(conn1));
                ps2.Add(conn2.Origin); ps2.Add(GetConnectorEndPoint(conn2));

                PipeExtend<Duct> pipeExtend = new PipeExtend<Duct>(duct);
                Curve l1 = Line.CreateBound(ps1[0], ps1[1]);
                Curve l2 = Line.CreateBound(pipeExtend.StartConnector.Origin, pipeExtend.EndConnector.Origin);
                Curve l3 = Line.CreateBound(ps2[0], ps2[1]);

                l1.MakeUnbound();
                l2.MakeUnbound();
                l3.MakeUnbound();

                XYZ r1 = GetLinesIntersectPoint(l1, l2);
                XYZ r2 = GetLinesIntersectPoint(l3, l2);

                if ((r1 != null && r1.IsAlmostEqualTo(r2)))
                {
                    Duct duct_1 = RevitToolsHelp.NewDuct(pipeExtend.Piping, r1, conn1.Origin);
                    SetDuctSizeByConnector(conn1, duct_1, false);
                    doc.Regenerate();
                    ConnectDuctToConnector(conn1, duct_1);

                    Duct duct_2 = RevitToolsHelp.NewDuct(pipeExtend.Piping, r1, conn2.Origin);
                    SetDuctSizeByConnector(conn2, duct_2, false);
                    doc.Regenerate();
                    ConnectDuctToConnector(conn2, duct_2);

                    PipeExtend<Duct> ext1 = new PipeExtend<Duct>(duct_1);
                    PipeExtend<Duct> ext2 = new PipeExtend<Duct>(duct_2);

                    var dd = pipeExtend.Separate(r1);
                    doc.Regenerate();

                    // After the split, when the main duct is not along Y, both branches turn by
                    // π/2 minus its angle to X. A main duct at angle 0 gives a quarter turn of
                    // each branch before the cross is made.
                    if (!pipeExtend.IsYAxis())
                    {
                        double angle = pipeExtend.GetXAxisAngle();
                        ext1.Rotate(Math.PI / 2 - angle);
                        ext2.Rotate(Math.PI / 2 - angle);
                    }
                    if (dd != null)
                    {
                        PipeExtend<Duct> _ext = new PipeExtend<Duct>(dd[1]);
                        doc.Create.NewCrossFitting(pipeExtend.GetAppropriateConnector(r1),
                            _ext.GetAppropriateConnector(r1), ext1.GetAppropriateConnector(r1), ext2.GetAppropriateConnector(r1));
                        connectOk = true;

                    }
                    else
                    {
                        connectOk = false;
                    }

                }
                else if((r1 == null && r2 == null))
                {
                    int di = 1;
                    int si = 1;
                    IList<XYZ> ip1 = GetTestRTemps(ps1[0],ps1[1],pipeExtend, ref di);
                    IList<XYZ> ip2 = GetTestRTemps(ps2[0], ps2[1], pipeExtend, ref si);
                    if(ip1!=null && ip1.Count > 1 && ip2 != null && ip2.Count > 1)
                    {
                        if (ip1[0].IsAlmostEqualTo(ip2[0]))
                        {
                            Duct duct_1 = RevitToolsHelp.NewDuct(pipeExtend.Piping, ip1[1], conn1.Origin);
                            SetDuctSizeByConnector(conn1, duct_1, false);
                            doc.Regenerate();
                            ConnectDuctToConnector(conn1, duct_1);
                            Duct duct_1_ = RevitToolsHelp.NewDuct(pipeExtend.Piping, ip1[0], ip1[1]);
                            SetDuctSizeByConnector(conn1, duct_1_, false);
                            Duct duct_2 = RevitToolsHelp.NewDuct(pipeExtend.Piping, ip2[1], conn2.Origin);
                            SetDuctSizeByConnector(conn2, duct_2, false);
                            doc.Regenerate();
                            ConnectDuctToConnector(conn2, duct_2);
                            Duct duct_2_ = RevitToolsHelp.NewDuct(pipeExtend.Piping, ip2[0], ip2[1]);
                            SetDuctSizeByConnector(conn2, duct_2_, false);
                            doc.Regenerate();

                            PipeExtend<Duct> _p1 = new PipeExtend<Duct>(duct_1);
                            PipeExtend<Duct> _p2 = new PipeExtend<Duct>(duct_1_);
                            PipeExtend<Duct> _p3 = new PipeExtend<Duct>(duct_2);
                            PipeExtend<Duct> _p4 = new PipeExtend<Duct>(duct_2_);



                            // Only the terminal legs _p1 and _p3 get the angle-based turn here.
                            // The risers are handled by the X-axis rectangular check that follows.
                            if (!pipeExtend.IsYAxis())
                            {
                                double angle = pipeExtend.GetXAxisAngle();
                                _p1.Rotate(Math.PI / 2 - angle);
                                _p3.Rotate(Math.PI / 2 - angle);
                            }

                            if(_p2.IsXAxis()&&_p2.IsRect())
                            {
                                _p2.Rotate90();
                            }
                            if (_p4.IsXAxis() && _p4.IsRect())
                            {
                                _p4.Rotate90();
                            }

                            doc.Create.NewElbowFitting(_p1.GetAppropriateConnector(ip1[1]),
                            _p2.GetAppropriateConnector(ip1[1]));
                            doc.Create.NewElbowFitting(_p3.GetAppropriateConnector(ip2[1]),
                            _p4.GetAppropriateConnector(ip2[1]));
                            if(di == 1 && si == 1)
                            {
                                var d7 = pipeExtend.Separate(ip1[0]);
                                doc.Regenerate();
                                if(d7 != null)
                                {
                                    PipeExtend<Duct> _p5 = new PipeExtend<Duct>(d7[1]);
                                    // The cross joins the original duct, the other split half
                                    // d7[1], and both risers at ip1[0].
                                    doc.Create.NewCrossFitting(pipeExtend.GetAppropriateConnector(ip1[0]),
                                            _p5.GetAppropriateConnector(ip1[0]), _p2.GetAppropriateConnector(ip1[0]),_p4.GetAppropriateConnector(ip1[0]));
                                    connectOk = true;
                                }
                                else
                                {
                                    connectOk = false;
                                }
                            }
                            else
                            {
                                connMSG = "出现多阶交点，请尝试选择图元为平面图元";
                                return false;
                            }
                        }
                    }
                    
                }

                return connectOk;
            }
            catch (Exception ex)
            {
                connectOk = false;
                // Rethrown to the caller; any ducts already made are not rolled back here.
                throw ex;
            }
        }


    }
}
