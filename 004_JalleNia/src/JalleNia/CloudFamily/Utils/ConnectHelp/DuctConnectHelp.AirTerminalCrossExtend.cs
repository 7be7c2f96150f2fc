/*
 * Joins two air-terminal family instances to one main duct through a four-way or three-way
 * fitting, inside a SubTransaction that is rolled back if anything throws.
 * DuctConnectAirTerminalCross projects each terminal connector's Z-direction line onto the main
 * duct's line. It draws branch ducts from the resulting points to the terminals, splits the main
 * duct or keeps it whole, and asks fitting helpers to join the pieces. It replaces the caller's
 * duct and endPoint through ref parameters. The private helpers swap fitting families by
 * configured name, lengthen a duct to reach element locations, pick a duct's nearer end and slice
 * a run of layout parameters.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using JalleNia.CloudFamily.DataModel;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Utils.FamilyHelp;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace JalleNia.CloudFamily.Utils.ConnectHelp
{
    /// <summary>
    /// 风管管道连接帮助类
    /// </summary>
    public partial class DuctConnectHelp
    {
        /// <summary>
        /// 分支连接两个族
        /// </summary>
        /// <param name="duct">要连接的管道</param>
        /// <param name="airTerminal">要连接的族实例</param>
        /// <param name="airTerminal2">要连接的第二个族实例</param>
        /// <param name="endPoint">另一管的端点</param>
        /// <param name="terminalConnType">族连接方式</param>
        /// <param name="globePnt">定位点</param>
        /// <param name="crossDirection">十字系列里用的方向</param>
        /// <returns>新产生的管道</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<Autodesk.Revit.DB.Mechanical.Duct> DuctConnectAirTerminalCross(ref Autodesk.Revit.DB.Mechanical.Duct duct, FamilyInstance airTerminal, FamilyInstance airTerminal2, ref XYZ endPoint, int terminalConnType, XYZ globePnt, XYZ crossDirection = null)
        {
            // Result list. On success it holds the two branch ducts. It stays empty when neither
            // geometric case applies, and it becomes null when splitting fails or any exception is
            // caught.
            IList<Autodesk.Revit.DB.Mechanical.Duct> ducts = new List<Autodesk.Revit.DB.Mechanical.Duct>();
            // Declared outside the try so the finally block can roll it back. It stays null if
            // GetValidConnector throws before the sub-transaction is created.
            SubTransaction subTransaction = null;
            try
            {
                Document doc = duct.Document;
                // One connector per terminal is used. Its Origin and CoordinateSystem drive the
                // branch geometry below.
                Connector connector1 = GetValidConnector(airTerminal);
                Connector connector2 = GetValidConnector(airTerminal2);
                subTransaction = new SubTransaction(doc);
                subTransaction.Start();
                // XYZ1 and XYZ2 each hold a connector origin and a point 0.1 along that
                // connector's Z axis. That gives two points on the line the terminal faces along.
                IList<XYZ> XYZ1 = new List<XYZ>();
                IList<XYZ> XYZ2 = new List<XYZ>();
                XYZ1.Add(connector1.Origin);
                XYZ1.Add(GetConnectorTransZUnit(connector1));
                XYZ2.Add(connector2.Origin);
                XYZ2.Add(GetConnectorTransZUnit(connector2));
                PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipeExtend1 = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(duct);
                Curve curve1 = Autodesk.Revit.DB.Line.CreateBound(XYZ1[0], XYZ1[1]);
                // curve2 runs through the main duct's start and end connector origins, so it lies
                // along the duct's axis.
                Curve curve2 = Autodesk.Revit.DB.Line.CreateBound(pipeExtend1.StartConnector.Origin, pipeExtend1.EndConnector.Origin);
                Curve curve3 = Autodesk.Revit.DB.Line.CreateBound(XYZ2[0], XYZ2[1]);
                // Unbounding the three lines lets the projections below work on infinite lines
                // rather than on the short segments, so a terminal beyond the duct's current ends
                // can still be matched.
                curve1.MakeUnbound();
                curve2.MakeUnbound();
                curve3.MakeUnbound();
                IList<Autodesk.Revit.DB.Mechanical.Duct> ducts1 = new List<Autodesk.Revit.DB.Mechanical.Duct>();
                IList<XYZ> XYZ3 = new List<XYZ>();
                string strCrossId = "";
                List<string> deleteEle = new List<string>();
                string connectType = "";
                // Project1 and Project2 come from projecting each terminal line against the duct
                // line, and they choose the case. If both are non-null and almost equal, the two
                // terminals face one point on the main duct and a straight cross is built. If both
                // are null, elbows are needed. Projections that differ build nothing, and the
                // empty list is committed and returned.
                XYZ Project1 = GetCurveProject(curve1, curve2);
                XYZ Project2 = GetCurveProject(curve3, curve2);
                RotateFamilyHelp rotateFamily = new RotateFamilyHelp();
                ConnectDuctsByFitting connectDucts = new ConnectDuctsByFitting();
                // Shape name of the main duct's start connector. It later selects the rectangular
                // or the round fitting code, and any other value throws.
                string sharpName = RevitToolsHelp.GetConnectorSharpName(pipeExtend1.StartConnector.Connector);
                if (Project1 != null && Project1.IsAlmostEqualTo(Project2))
                {
                    //创建与原始管同方向的新确立连接的管
                    Autodesk.Revit.DB.Mechanical.Duct duct1 = null;
                    // A terminalConnType of 0 draws a plain duct of the main duct's type from the
                    // shared point to the terminal connector. Any other value goes through
                    // NewDuctAirTerminal.
                    if (terminalConnType == 0)
                    {
                        duct1 = RevitToolsHelp.NewDuct(pipeExtend1.Piping, Project1, connector1.Origin);
                    }
                    else
                    {
                        duct1 = NewDuctAirTerminal(doc, Project1, connector1, pipeExtend1);
                    }
                    //当前的管道连接上确立连接的风管
                    doc.Regenerate();
                    // The document is regenerated before ConnectCollention, so the new branch's
                    // geometry is current when it is linked to the terminal connector.
                    ConnectCollention(connector1, duct1, false);

                    //创建与原始管同方向的新确立连接的管
                    Autodesk.Revit.DB.Mechanical.Duct duct2 = null;
                    if (terminalConnType == 0)
                    {
                        duct2 = RevitToolsHelp.NewDuct(pipeExtend1.Piping, Project1, connector2.Origin);
                    }
                    else
                    {
                        duct2 = NewDuctAirTerminal(doc, Project1, connector2, pipeExtend1);
                    }
                    doc.Regenerate();
                    ConnectCollention(connector2, duct2, false);

                    // Wrappers for the two branches. They are reused for connector lookup,
                    // rotation, the fitting lists and the returned list.
                    PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipeExtend2 = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(duct1);
                    PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipeExtend3 = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(duct2);

                    // The branch end nearest each terminal is joined explicitly to that terminal's
                    // connector.
                    Connector conn4 = pipeExtend2.GetCloseConnector(connector1.Origin, false);
                    conn4.ConnectTo(connector1);
                    Connector conn5 = pipeExtend3.GetCloseConnector(connector2.Origin, false);
                    conn5.ConnectTo(connector2);

                    //打断原始风管连接“确立连接的风管”
                    IList<Autodesk.Revit.DB.Mechanical.Duct> ducts2 = pipeExtend1.Separate(Project1);

                    // Separate splits the main duct at Project1 into two pieces, or yields null.
                    // The document is regenerated before the pieces' geometry is read.
                    doc.Regenerate();

                    // Only the two branches are rotated, by π minus the main duct's angle to the X
                    // axis, and only when the main duct is not along Y. A main duct along Y leaves
                    // the branches as created.
                    if (!pipeExtend1.IsYAxis())
                    {
                        double xAngle = pipeExtend1.GetXAxisAngle();
                        pipeExtend2.Rotate(Math.PI - xAngle);
                        pipeExtend3.Rotate(Math.PI - xAngle);
                    }
                    //提取打断的管道
                    if (ducts2 != null)
                    {
                        // Both split pieces are passed to MovePiping before their connectors are
                        // collected. pipeExtend4 wraps the second piece, while pipeExtend1 still
                        // wraps the duct that was split.
                        rotateFamily.MovePiping(ducts2[0]);
                        rotateFamily.MovePiping(ducts2[1]);

                        PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipeExtend4 = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(ducts2[1]);

                        // The connectors of the four ducts that are nearest Project1 are gathered
                        // and ordered by GetConnectorsByCrossLine against crossDirection.
                        List<Connector> conns2 = new List<Connector>();
                        conns2.Add(pipeExtend1.GetAppropriateConnector(Project1));
                        conns2.Add(pipeExtend4.GetAppropriateConnector(Project1));
                        conns2.Add(pipeExtend2.GetAppropriateConnector(Project1));
                        conns2.Add(pipeExtend3.GetAppropriateConnector(Project1));

                        List<Connector> sortedConns = GetConnectorsByCrossLine(conns2, crossDirection);

                        ducts1 = new List<Autodesk.Revit.DB.Mechanical.Duct>();
                        XYZ3 = new List<XYZ>();
                        // GetPipeTransform, given the two pieces and globePnt, decides their
                        // order. The piece placed first becomes the new pipeExtend1 and the other
                        // becomes pipeExtend4, and MovePiping later receives them in that order.
                        // ducts1 and XYZ3 are filled in step, so XYZ3[i] is always the midpoint of
                        // ducts1[i].
                        if (GetPipeTransform(ducts2[0], ducts2[1], globePnt))
                        {
                            ducts1.Add(ducts2[0]);
                            pipeExtend1 = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(ducts2[0]);
                            // Midpoint of the duct's curve, taken as the average of the two
                            // endpoints from GetElementCurve. For example, ends (0,0,0) and
                            // (4,2,0) give (2,1,0).
                            XYZ3.Add((RevitToolsHelp.GetElementCurve(ducts2[0], 0) + RevitToolsHelp.GetElementCurve(ducts2[0], 1)) / 2);

                            ducts1.Add(ducts2[1]);
                            pipeExtend4 = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(ducts2[1]);
                            XYZ3.Add((RevitToolsHelp.GetElementCurve(ducts2[1], 0) + RevitToolsHelp.GetElementCurve(ducts2[1], 1)) / 2);
                        }
                        else
                        {
                            ducts1.Add(ducts2[1]);
                            pipeExtend1 = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(ducts2[1]);
                            XYZ3.Add((RevitToolsHelp.GetElementCurve(ducts2[1], 0) + RevitToolsHelp.GetElementCurve(ducts2[1], 1)) / 2);

                            ducts1.Add(ducts2[0]);
                            pipeExtend4 = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(ducts2[0]);
                            XYZ3.Add((RevitToolsHelp.GetElementCurve(ducts2[0], 0) + RevitToolsHelp.GetElementCurve(ducts2[0], 1)) / 2);
                        }
                        // The branches go after the two main pieces, giving the order main, main,
                        // branch, branch.
                        ducts1.Add(duct1);
                        XYZ3.Add((RevitToolsHelp.GetElementCurve(duct1, 0) + RevitToolsHelp.GetElementCurve(duct1, 1)) / 2);
                        ducts1.Add(duct2);
                        XYZ3.Add((RevitToolsHelp.GetElementCurve(duct2, 0) + RevitToolsHelp.GetElementCurve(duct2, 1)) / 2);

                        deleteEle = new List<string>();
                        // Rectangular ducts get a cross from IsConnecteddByCross with the
                        // RectCross name. Round ducts get NewCrossFitting with the round super-tee
                        // name. Any other shape throws, which returns null and rolls the
                        // sub-transaction back.
                        if (sharpName == RevitToolsHelp.RectDuctSymbol())
                        {
                            ConnectDuctManage connectDuct = new ConnectDuctManage();
                            connectType = RectangleConnectorHelp.RectCross();
                            connectDucts.IsConnecteddByCross(ducts1, XYZ3, connectType, ref strCrossId, 1);//十字交叉
                        }
                        else if (sharpName == RevitToolsHelp.RoundDuctSymbol())
                        {
                            deleteEle.Add(RoundConnectorHelp.PipeRoundSuperTee());
                            deleteEle.Add(RoundConnectorHelp.PipeRoundTeeP());
                            deleteEle.Add(RoundConnectorHelp.PipeRoundCross());
                            connectType = RoundConnectorHelp.Round_SuperTee();
                            NewCrossFitting(ducts1, XYZ3, connectType, ref strCrossId);
                        }
                        else
                        {
                            throw new Exception(JalleNia.CloudFamily.RevitAPI2016.PublicInformation.First.RevitNoDocumentAndSoOn);
                        }

                        doc.Regenerate();

                        // Only the two branch ducts are returned. The main duct pieces reach the
                        // caller through the ref duct assigned below.
                        ducts.Add(pipeExtend2.Piping);
                        ducts.Add(pipeExtend3.Piping);

                        rotateFamily.MovePiping(pipeExtend2.Piping);
                        rotateFamily.MovePiping(pipeExtend3.Piping);
                        // MovePiping on the ordered main pieces returns the duct that replaces the
                        // caller's duct, and it may update endPoint through its ref.
                        duct = MovePiping(pipeExtend1, pipeExtend4, ref endPoint);
                        rotateFamily.MovePiping(duct);

                    }
                    else
                    {
                        // When Separate yields null, the branches already drawn stay in the model,
                        // because the sub-transaction is still committed below while null is
                        // returned.
                        ducts = null;
                    }
                }
                else if (Project1 == null && Project2 == null)
                {
                    // Elbow case, where neither terminal line projects onto the main duct.
                    // GetCurveSplitPnt gives a point list for each terminal and sets a direction
                    // flag. Point [0] is where the main duct is later split, and point [1] is
                    // where the elbow sits.
                    int direction1 = 1;
                    int direction2 = 1;
                    IList<XYZ> CurveSplitPnt1 = GetCurveSplitPnt(XYZ1[0], XYZ1[1], pipeExtend1, ref direction1);
                    IList<XYZ> CurveSplitPnt2 = GetCurveSplitPnt(XYZ2[0], XYZ2[1], pipeExtend1, ref direction2);

                    // Both lists need two or more points and a shared first point. Otherwise
                    // nothing is built and the empty list is committed.
                    if (CurveSplitPnt1 != null && CurveSplitPnt1.Count > 1 && CurveSplitPnt2 != null && CurveSplitPnt2.Count > 1)
                    {
                        if (CurveSplitPnt1[0].IsAlmostEqualTo(CurveSplitPnt2[0]))
                        {
                            // Each terminal gets two ducts: a terminal-side duct from its elbow
                            // point to the terminal connector, and a connecting piece from the
                            // shared point on the main duct to the elbow point.
                            Autodesk.Revit.DB.Mechanical.Duct duct1 = null;
                            if (terminalConnType == 0)
                            {
                                duct1 = RevitToolsHelp.NewDuct(pipeExtend1.Piping, CurveSplitPnt1[1], connector1.Origin);
                            }
                            else
                            {
                                duct1 = NewDuctAirTerminal(doc, CurveSplitPnt1[1], connector1, pipeExtend1);
                            }
                            ConnectCollention(connector1, duct1, false);
                            //当前的管道连接上确立连接的风管
                            Autodesk.Revit.DB.Mechanical.Duct duct2 = RevitToolsHelp.NewDuct(pipeExtend1.Piping, CurveSplitPnt1[0], CurveSplitPnt1[1]);
                            ConnectCollention(connector1, duct2, false);
                            Autodesk.Revit.DB.Mechanical.Duct duct3 = null;
                            if (terminalConnType == 0)
                            {
                                duct3 = RevitToolsHelp.NewDuct(pipeExtend1.Piping, CurveSplitPnt2[1], connector2.Origin);
                            }
                            else
                            {
                                duct3 = NewDuctAirTerminal(doc, CurveSplitPnt2[1], connector2, pipeExtend1);
                            }
                            ConnectCollention(connector2, duct3, false);
                            Autodesk.Revit.DB.Mechanical.Duct duct4 = RevitToolsHelp.NewDuct(pipeExtend1.Piping, CurveSplitPnt2[0], CurveSplitPnt2[1]);
                            ConnectCollention(connector2, duct4, false);
                            // Regeneration lets the four new ducts' connectors be read reliably by
                            // the wrappers and the connector lookups below.
                            doc.Regenerate();

                            PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipeExtend2 = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(duct1);
                            PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipeExtend3 = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(duct2);
                            PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipeExtend4 = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(duct3);
                            PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipeExtend5 = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(duct4);

                            // Only the terminal-side ducts (duct1 and duct3) are tied to the
                            // terminal connectors here. The connecting pieces meet them through
                            // the elbows.
                            Connector conn1 = pipeExtend2.GetCloseConnector(connector1.Origin, false);
                            conn1.ConnectTo(connector1);

                            Connector conn2 = pipeExtend4.GetCloseConnector(connector2.Origin, false);
                            conn2.ConnectTo(connector2);

                            // As in the cross case, only the terminal-side ducts are rotated
                            // against the main duct's angle to the X axis.
                            if (!pipeExtend1.IsYAxis())
                            {
                                double xAngle = pipeExtend1.GetXAxisAngle();
                                pipeExtend2.Rotate(Math.PI - xAngle);
                                pipeExtend4.Rotate(Math.PI - xAngle);
                            }
                            // A rectangular connecting piece lying along X is turned 90 degrees.
                            // Others keep their orientation.
                            if (pipeExtend3.IsXAxis() && pipeExtend3.IsRect())
                            {
                                pipeExtend3.Rotate90();
                            }
                            if (pipeExtend5.IsXAxis() && pipeExtend5.IsRect())
                            {
                                pipeExtend5.Rotate90();
                            }
                            //连接弯头
                            doc.Create.NewElbowFitting(pipeExtend2.GetAppropriateConnector(CurveSplitPnt1[1]), pipeExtend3.GetAppropriateConnector(CurveSplitPnt1[1]));
                            // Each terminal-side duct meets its connecting piece in an elbow. The
                            // connectors are chosen by GetAppropriateConnector at that terminal's
                            // elbow point.
                            doc.Create.NewElbowFitting(pipeExtend4.GetAppropriateConnector(CurveSplitPnt2[1]), pipeExtend5.GetAppropriateConnector(CurveSplitPnt2[1]));

                            // When both direction flags are 1, the main duct is split at the
                            // shared point and a four-way fitting is used. Any other combination
                            // keeps the main duct whole and joins it to the two connecting pieces
                            // with a tee.
                            if (direction1 == 1 && direction2 == 1)
                            {
                                // Split result is two pieces or null. A null result leads to a
                                // committed null return, as in the cross case.
                                IList<Autodesk.Revit.DB.Mechanical.Duct> collection1 = pipeExtend1.Separate(CurveSplitPnt1[0]);
                                doc.Regenerate();
                                //提取打断的管道
                                if (collection1 != null)
                                {
                                    rotateFamily.MovePiping(collection1[0]);
                                    rotateFamily.MovePiping(collection1[1]);

                                    PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipeExtend6 = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(collection1[1]);

                                    List<Connector> conns1 = new List<Connector>();
                                    conns1.Add(pipeExtend1.GetAppropriateConnector(CurveSplitPnt1[0]));
                                    conns1.Add(pipeExtend6.GetAppropriateConnector(CurveSplitPnt1[0]));
                                    conns1.Add(pipeExtend3.GetAppropriateConnector(CurveSplitPnt1[0]));
                                    conns1.Add(pipeExtend5.GetAppropriateConnector(CurveSplitPnt1[0]));

                                    List<Connector> sortedConns = GetConnectorsByCrossLine(conns1, crossDirection);

                                    ducts1 = new List<Autodesk.Revit.DB.Mechanical.Duct>();
                                    XYZ3 = new List<XYZ>();
                                    // Same ordering rule as the cross case: GetPipeTransform
                                    // decides which piece comes first and becomes pipeExtend1,
                                    // with the other becoming pipeExtend6.
                                    if (GetPipeTransform(collection1[0], collection1[1], globePnt))
                                    {
                                        ducts1.Add(collection1[0]);
                                        pipeExtend1 = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(collection1[0]);
                                        XYZ3.Add((RevitToolsHelp.GetElementCurve(collection1[0], 0) + RevitToolsHelp.GetElementCurve(collection1[0], 1)) / 2);

                                        ducts1.Add(collection1[1]);
                                        pipeExtend6 = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(collection1[1]);
                                        XYZ3.Add((RevitToolsHelp.GetElementCurve(collection1[1], 0) + RevitToolsHelp.GetElementCurve(collection1[1], 1)) / 2);
                                    }
                                    else
                                    {
                                        ducts1.Add(collection1[1]);
                                        pipeExtend1 = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(collection1[1]);
                                        XYZ3.Add((RevitToolsHelp.GetElementCurve(collection1[1], 0) + RevitToolsHelp.GetElementCurve(collection1[1], 1)) / 2);

                                        ducts1.Add(collection1[0]);
                                        pipeExtend6 = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(collection1[0]);
                                        XYZ3.Add((RevitToolsHelp.GetElementCurve(collection1[0], 0) + RevitToolsHelp.GetElementCurve(collection1[0], 1)) / 2);
                                    }
                                    // Here the connecting pieces take the branch slots, since the
                                    // terminal-side ducts reach the main duct only through the
                                    // elbows.
                                    ducts1.Add(pipeExtend3.Piping);
                                    XYZ3.Add((RevitToolsHelp.GetElementCurve(pipeExtend3.Piping, 0) + RevitToolsHelp.GetElementCurve(pipeExtend3.Piping, 1)) / 2);
                                    ducts1.Add(pipeExtend5.Piping);
                                    XYZ3.Add((RevitToolsHelp.GetElementCurve(pipeExtend5.Piping, 0) + RevitToolsHelp.GetElementCurve(pipeExtend5.Piping, 1)) / 2);

                                    deleteEle = new List<string>();
                                    if (sharpName == RevitToolsHelp.RectDuctSymbol())
                                    {
                                        ConnectDuctManage connectDuct = new ConnectDuctManage();
                                        connectType = RectangleConnectorHelp.RectCross();
                                        connectDucts.IsConnecteddByCross(ducts1, XYZ3, connectType, ref strCrossId, 1);//十字交叉
                                    }
                                    else if (sharpName == RevitToolsHelp.RoundDuctSymbol())
                                    {
                                        // The round cross also uses the super-tee name passed to
                                        // NewCrossFitting.
                                        connectType = RoundConnectorHelp.Round_SuperTee();
                                        NewCrossFitting(ducts1, XYZ3, connectType, ref strCrossId);
                                    }
                                    else
                                    {
                                        throw new Exception(JalleNia.CloudFamily.RevitAPI2016.PublicInformation.First.RevitNoDocumentAndSoOn);
                                    }

                                    // The returned ducts are the connecting pieces, not the
                                    // terminal-side ducts.
                                    ducts.Add(pipeExtend3.Piping);
                                    ducts.Add(pipeExtend5.Piping);

                                    rotateFamily.MovePiping(pipeExtend3.Piping);
                                    rotateFamily.MovePiping(pipeExtend5.Piping);
                                    duct = MovePiping(pipeExtend1, pipeExtend6, ref endPoint);
                                    rotateFamily.MovePiping(duct);
                                }
                                else
                                {
                                    ducts = null;
                                }
                            }
                            else
                            {
                                // Tee path: the main duct is not split, so pipeExtend1 still wraps
                                // the caller's original duct.
                                deleteEle = new List<string>();
                                if (sharpName == RevitToolsHelp.RectDuctSymbol())
                                {
                                    // The rectangular tee list is ordered main duct, piece 1,
                                    // piece 2, while the round list below puts the main duct last.
                                    // XYZ3 follows each order.
                                    ducts1 = new List<Autodesk.Revit.DB.Mechanical.Duct>();
                                    XYZ3 = new List<XYZ>();
                                    ducts1.Add(pipeExtend1.Piping);
                                    XYZ3.Add((RevitToolsHelp.GetElementCurve(pipeExtend1.Piping, 0) + RevitToolsHelp.GetElementCurve(pipeExtend1.Piping, 1)) / 2);
                                    ducts1.Add(pipeExtend3.Piping);
                                    XYZ3.Add((RevitToolsHelp.GetElementCurve(pipeExtend3.Piping, 0) + RevitToolsHelp.GetElementCurve(pipeExtend3.Piping, 1)) / 2);
                                    ducts1.Add(pipeExtend5.Piping);
                                    XYZ3.Add((RevitToolsHelp.GetElementCurve(pipeExtend5.Piping, 0) + RevitToolsHelp.GetElementCurve(pipeExtend5.Piping, 1)) / 2);

                                    ConnectDuctManage connectDuct = new ConnectDuctManage();
                                    connectType = RectangleConnectorHelp.RectCross();
                                    connectDucts.IsConnecteddByYShapeTee(ducts1, XYZ3, connectType, ref strCrossId, 1);//t型交叉
                                }
                                else if (sharpName == RevitToolsHelp.RoundDuctSymbol())
                                {
                                    ducts1 = new List<Autodesk.Revit.DB.Mechanical.Duct>();
                                    XYZ3 = new List<XYZ>();
                                    ducts1.Add(pipeExtend3.Piping);
                                    XYZ3.Add((RevitToolsHelp.GetElementCurve(pipeExtend3.Piping, 0) + RevitToolsHelp.GetElementCurve(pipeExtend3.Piping, 1)) / 2);
                                    ducts1.Add(pipeExtend5.Piping);
                                    XYZ3.Add((RevitToolsHelp.GetElementCurve(pipeExtend5.Piping, 0) + RevitToolsHelp.GetElementCurve(pipeExtend5.Piping, 1)) / 2);
                                    ducts1.Add(pipeExtend1.Piping);
                                    XYZ3.Add((RevitToolsHelp.GetElementCurve(pipeExtend1.Piping, 0) + RevitToolsHelp.GetElementCurve(pipeExtend1.Piping, 1)) / 2);
                                    connectType = RoundConnectorHelp.Round_Tee();
                                    NewTeeFittingT(ducts1, XYZ3, connectType, ref strCrossId);//t型交叉
                                }
                                else
                                {
                                    throw new Exception(JalleNia.CloudFamily.RevitAPI2016.PublicInformation.First.RevitNoDocumentAndSoOn);
                                }

                                ducts.Add(pipeExtend3.Piping);
                                ducts.Add(pipeExtend5.Piping);

                                // KRollPoint builds the replacement for the caller's duct from the
                                // unsplit main duct and may update endPoint.
                                duct = KRollPoint(pipeExtend1, ref endPoint);
                                rotateFamily.MovePiping(duct);
                            }
                        }
                    }
                }
                // Also reached when no case matched, which commits and returns an empty list.
                subTransaction.Commit();
                return ducts;
            }
            catch (Exception e)
            {
                // Any exception, including the unsupported-shape throws above, ends in null. The
                // finally block then rolls the uncommitted sub-transaction back.
                ducts = null;
                return ducts;
            }
            finally
            {
                if (subTransaction != null)
                {
                    // Only a sub-transaction that has not reached Committed is rolled back, so the
                    // normal return path keeps its changes.
                    TransactionStatus transactionStatus = subTransaction.GetStatus();
                    if (TransactionStatus.Committed != transactionStatus)
                    {
                        subTransaction.RollBack();
                    }
                }
            }
        }


        /// <summary>
        /// 根据连接件的坐标系获取沿其Z方向偏移的点
        /// </summary>
        /// <param name="connecter">与族连接的风管连接件</param>
        /// <returns>沿连接件Z方向偏移后的点</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private XYZ GetConnectorTransZUnit(Connector connecter)
        {
            // Returns null for a null connector. Otherwise the point lies 0.1 feet (Revit's
            // internal length unit) along the connector's BasisZ. For example, origin (1,2,3) with
            // BasisZ (0,0,1) gives (1,2,3.1).
            XYZ point = null;
            if (connecter != null)
            {
                Transform transform = connecter.CoordinateSystem;
                point = connecter.Origin + 0.1 * transform.BasisZ;
            }
            return point;
        }

        /// <summary>
        /// 替换尺寸不正确的配件
        /// </summary>
        /// <param name="duct"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetFamilySymbol(Autodesk.Revit.DB.Mechanical.Duct duct)
        {
            // isReplace means one of the duct's first tee, elbow, cross or transition checks
            // reported null. isImage means a configured fitting name in DuctFittingSet is empty.
            bool isReplace = false;
            bool isImage = false;
            PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipeExtend = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(duct);
            if (pipeExtend.CheckFirstTeeIsNull() || pipeExtend.CheckFirstElbowIsNull() || pipeExtend.CheckFirstCrossIsNull() || pipeExtend.CheckFirstTransitionIsNull())
            {
                isReplace = true;
            }

            DuctFittingSet fittingSet = new DuctFittingSet();
            Fitting rect = fittingSet.RectFitting;
            Fitting round = fittingSet.RoundFitting;
            // The names checked include the rectangular TakeOff and TYDF and the round TYDF, but
            // only tee, elbow, cross and transition are replaced below.
            if (string.IsNullOrEmpty(rect.Elbow) || string.IsNullOrEmpty(rect.Tee) || string.IsNullOrEmpty(rect.Cross)
                || string.IsNullOrEmpty(rect.TakeOff) || string.IsNullOrEmpty(rect.Transition) || string.IsNullOrEmpty(rect.TYDF)
                || string.IsNullOrEmpty(round.Elbow) || string.IsNullOrEmpty(round.Tee) || string.IsNullOrEmpty(round.Cross)
                || string.IsNullOrEmpty(round.Transition) || string.IsNullOrEmpty(round.TYDF))
            {
                isImage = true;
            }
            // A null check result combined with a missing configured name throws.
            if (isReplace && isImage)
            {
                throw new Exception(JalleNia.CloudFamily.RevitAPI2016.PublicInformation.First.RevitNoDocumentAndSoOn);
            }
            // With no configured name missing, each of the four fitting kinds is checked. A kind
            // whose current type matches neither the rectangular nor the round name is replaced by
            // the symbol named for the duct's shape. When a name is missing but no check reported
            // null, the method returns without change.
            if (!isImage)
            {
                Document doc = duct.Document;
                FamilySymbol fSymbol = null;
                // Candidate symbols are the family symbols of the duct-fitting category in the
                // duct's document, shared by the four lookups.
                List<Element> eles = FamilyHelper.GetElementByCategory(doc, typeof(FamilySymbol), BuiltInCategory.OST_DuctFitting);
                if (!pipeExtend.CheckFirstTee(rect.Tee) && !pipeExtend.CheckFirstTee(round.Tee))
                {
                    fSymbol = GetFamilySymbolPlus(eles, pipeExtend, rect.Tee, round.Tee);
                    pipeExtend.ChangeFirstTee(fSymbol);
                }
                if (!pipeExtend.CheckFirstElbow(rect.Elbow) && !pipeExtend.CheckFirstElbow(round.Elbow))
                {
                    fSymbol = GetFamilySymbolPlus(eles, pipeExtend, rect.Elbow, round.Elbow);
                    pipeExtend.ChangeFirstElbow(fSymbol);
                }
                if (!pipeExtend.CheckFirstCross(rect.Cross) && !pipeExtend.CheckFirstCross(round.Cross))
                {
                    fSymbol = GetFamilySymbolPlus(eles, pipeExtend, rect.Cross, round.Cross);
                    pipeExtend.ChangeFirstCross(fSymbol);
                }
                if (!pipeExtend.CheckFirstTransition(rect.Transition) && !pipeExtend.CheckFirstTransition(round.Transition))
                {
                    fSymbol = GetFamilySymbolPlus(eles, pipeExtend, rect.Transition, round.Transition);
                    pipeExtend.ChangeFirstTransition(fSymbol);
                }
            }
        }
        /// <summary>
        /// 设置符合管道要求的尺寸的管道配件族
        /// </summary>
        /// <param name="elements"></param>
        /// <param name="pipeExtend"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private FamilySymbol GetFamilySymbolPlus(List<Element> elements, PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipeExtend, string rectVal, string roundVal)
        {
            // Scans the whole list, so when several elements share the wanted name the last one
            // wins. No match returns null.
            FamilySymbol fSymbol = null;
            foreach (Element ele in elements)
            {
                // The shape of the duct's start connector picks the name: a rectangular profile
                // uses rectVal, and any other profile uses roundVal.
                if (pipeExtend.StartConnector.Connector.Shape == JalleNia.CloudFamily.RevitAPI2016.ConnectorSharp.Rect)
                {
                    if (ele.Name == rectVal)
                    {
                        // The as cast yields null for a matching element that is not a
                        // FamilySymbol.
                        fSymbol = ele as FamilySymbol;
                    }
                }
                else
                {
                    if (ele.Name == roundVal)
                    {
                        fSymbol = ele as FamilySymbol;
                    }
                }
            }
            return fSymbol;
        }

        /// <summary>
        /// 根据输入的管道的端点相对于输入的确立的管道进行管道扩展
        /// </summary>
        /// <param name="duct">输入的需要扩展的管道对象</param>
        /// <param name="connectors">提取的管道的端点对应的连接件</param>
        /// <returns>扩展延伸后的管道</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Autodesk.Revit.DB.Mechanical.Duct ExtendDucts(Autodesk.Revit.DB.Mechanical.Duct duct, IList<Element> connectors)
        {
            // Returns the input duct unchanged when no location needs reaching. Otherwise it
            // returns the result of pipeExtend.Extend.
            Autodesk.Revit.DB.Mechanical.Duct movePipe = null;
            PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipeExtend = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(duct);
            List<XYZ> projectPnt = new List<XYZ>();
            List<XYZ> lineProjectPnt = new List<XYZ>();
            List<XYZ> leftPnt = new List<XYZ>();
            // For each element's location point, two projections are kept in parallel lists:
            // GetProject and GetLineProject on the duct.
            foreach (Element ele in connectors)
            {
                XYZ loctaion = RevitToolsHelp.GetLoctaionPoint(ele);
                projectPnt.Add(pipeExtend.GetProject(loctaion));
                lineProjectPnt.Add(pipeExtend.GetLineProject(loctaion));
            }
            bool isYes = false;
            // A line projection with no almost-equal GetProject result goes into leftPnt. These
            // are the points the duct's ends may be moved out to.
            foreach (XYZ linePnt in lineProjectPnt)
            {
                isYes = false;
                foreach (XYZ project in projectPnt)
                {
                    if (project.IsAlmostEqualTo(linePnt))
                    {
                        isYes = true;
                    }
                }
                if (!isYes)
                {
                    leftPnt.Add(linePnt);
                }
            }
            if (leftPnt.Count > 0)
            {
                XYZ origin1 = pipeExtend.StartConnector.Origin;
                XYZ origin2 = pipeExtend.EndConnector.Origin;
                // Unit direction from the start connector to the end connector. It is used to test
                // whether a point lies outside that end.
                XYZ adjustNormal = (origin2 - origin1).Normalize();
                foreach (XYZ item in leftPnt)
                {
                    // Each point is tested against the nearer of the current ends, which may
                    // already have been moved by earlier points.
                    if (origin1.DistanceTo(item) < origin2.DistanceTo(item))
                    {
                        // The start moves only when the point lies behind it. Example: with start
                        // (0,0,0), end (10,0,0) and point (-3,0,0), (origin1 - item) is (3,0,0),
                        // normalized to (1,0,0), so the start becomes (-3,0,0). A later point
                        // (-1,0,0) gives the opposite direction and is ignored, so ends only move
                        // outward.
                        if ((origin1 - item).Normalize().IsAlmostEqualTo(adjustNormal))
                        {
                            origin1 = item;
                        }
                    }
                    else
                    {
                        // Mirror test at the end. Point (12,0,0) gives (2,0,0), normalized to
                        // (1,0,0), so the end becomes (12,0,0).
                        if ((item - origin2).Normalize().IsAlmostEqualTo(adjustNormal))
                        {
                            origin2 = item;
                        }
                    }
                }
                // Extend is called once with both final end positions.
                movePipe = pipeExtend.Extend(origin1, origin2);
            }
            else
            {
                movePipe = duct;
            }
            return movePipe;
        }

        /// <summary>
        /// 获取离风管连接件最近的端点
        /// </summary>
        /// <param name="duct">风管</param>
        /// <param name="connector">连接件</param>
        /// <returns>最近位置</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private XYZ LocationByNearConnect(Autodesk.Revit.DB.Mechanical.Duct duct, XYZ connector)
        {
            // Compares the two entries from GetDuctConnectorEnd and expects at least two. Example:
            // ends (0,0,0) and (10,0,0) with point (4,0,0) give distances 4 and 6, so (0,0,0) is
            // returned. A tie also returns conns[0].
            XYZ pnt = new XYZ();
            ConnectHelper connectHelper = new ConnectHelper();
            IList<Connector> conns = connectHelper.GetDuctConnectorEnd(duct);
            if (conns[0].Origin.DistanceTo(connector) > conns[1].Origin.DistanceTo(connector))
            {
                pnt = conns[1].Origin;
            }
            else
            {
                pnt = conns[0].Origin;
            }
            return pnt;
        }

        /// <summary>
        /// 插入多点布局的支线
        /// </summary>
        /// <param name="doc">项目文件</param>
        /// <param name="autoConnect">字段</param>
        /// <param name="index">位置索引</param>
        /// <returns>返回字段集合</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IList<AutoConnectParameter> InsertMultiLayout(Document doc, IList<AutoConnectParameter> autoConnect, int index)
        {
            // Collects the run of entries from index onward whose IndexOfElement is above 1,
            // stopping at the first entry at 1 or below. For example, values [1,2,3,1,4] with
            // index 1 give the entries valued 2 and 3. An index at or past Count, or a first entry
            // of 1 or less, gives an empty list.
            IList<AutoConnectParameter> info = new List<AutoConnectParameter>();
            for (int i = index; i < autoConnect.Count; i++)
            {
                if (i < autoConnect.Count)
                {
                    if (autoConnect[i].IndexOfElement > 1)
                    {
                        info.Add(autoConnect[i]);
                    }
                    else
                    {
                        break;
                    }
                }
            }
            return info;
        }


    }
}
