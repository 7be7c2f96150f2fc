/*
 * Connects an air terminal to a duct by building a short branch duct from the terminal connector
 * toward the main duct, splitting the main duct where the branch meets it and joining the pieces
 * with a tee. When the terminal's line misses the duct axis, an elbow and a second duct segment
 * are added. Each connect method follows the same path: GetValidConnector picks the terminal
 * connector, a line from that connector to GetAirTerminalEdgePoint is tested against the duct
 * axis, new ducts take the terminal's size and are rotated, and Separate splits the main duct
 * before the fitting is placed. Document.Regenerate is called between creating or splitting ducts
 * and reading their connectors. OrderSplitDucts orders the split pieces for the globalPoint
 * overload's tee builders, and the two GetMainMEPCurve overloads pick a duct and snap a point to
 * one of its ends.
 */
using JalleNia.CloudFamily.Utils.FamilyHelp;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

namespace JalleNia.CloudFamily.Utils.ConnectHelp
{
    public partial class DuctConnectHelp
    {
        /// <summary>
        /// 风管连接风口
        /// 先拆分风管在连接弯头最后T型连接
        /// </summary>
        /// <returns></returns>
        public bool DuctConnectAirTerminalTee(Duct duct, Autodesk.Revit.DB.FamilyInstance airTerminal, ref string connMSG)
        {
            // Returns true only when a tee is placed. A false return with connMSG set means the
            // terminal was already connected or no usable point was found. Exceptions from Revit
            // are rethrown by the catch below.
            bool result = false;
            try
            {
                Autodesk.Revit.DB.Document document = duct.Document;

                //获取风口的有效风管
                Autodesk.Revit.DB.Connector airterminalconn = this.GetValidConnector(airTerminal);
                // A terminal that is already connected is refused before any element is created,
                // so no second branch is added to it.
                if (airterminalconn != null && airterminalconn.IsConnected)
                {
                    connMSG = "风口已存在连接！";
                    return false;
                }
                // list[0] is the terminal connector origin and list[1] the point from
                // GetAirTerminalEdgePoint; the line through them gives the direction in which the
                // branch leaves the terminal.
                IList<XYZ> list = new List<XYZ>();
                list.Add(airterminalconn.Origin);
                list.Add(this.GetAirTerminalEdgePoint(airterminalconn));
                PipeExtend<Duct> pipeExtend = new PipeExtend<Duct>(duct);
                Autodesk.Revit.DB.Curve curve = Autodesk.Revit.DB.Line.CreateBound(list[0], list[1]);
                Autodesk.Revit.DB.Curve curve2 = Autodesk.Revit.DB.Line.CreateBound(pipeExtend.StartConnector.Origin, pipeExtend.EndConnector.Origin);
                // Both lines are made unbound so the intersection can lie beyond the duct's end
                // connectors or beyond the terminal's short segment.
                curve.MakeUnbound();
                curve2.MakeUnbound();
                // A non-null point means a single straight branch can reach the duct axis; null
                // sends the flow to the elbow route below.
                XYZ intersectBy2Line = this.GetIntersectBy2Line(curve, curve2);
                if (intersectBy2Line != null)
                {
                    // The branch runs from the crossing point to the terminal origin, using the
                    // main duct as template, and then takes its size from the terminal connector.
                    // Regenerate runs before IndicateMechanicalRotation so the resized duct is
                    // current before it is rotated.
                    Duct duct2 = RevitToolsHelp.NewDuct(pipeExtend.Piping, intersectBy2Line, airterminalconn.Origin);
                    this.QuotePipingSize(airterminalconn, duct2, false);
                    document.Regenerate();
                    this.IndicateMechanicalRotation(airterminalconn, duct2);
                    PipeExtend<Duct> pipeExtend2 = new PipeExtend<Duct>(duct2);
                    // Separate splits the main duct at the crossing point. The tee joins three
                    // connectors nearest that point: one on the original wrapper, one on the
                    // second returned piece and one on the branch. A null split returns false with
                    // the branch duct left in the model.
                    IList<Duct> list2 = pipeExtend.Separate(intersectBy2Line);
                    document.Regenerate();
                    if (list2 != null)
                    {
                        PipeExtend<Duct> pipeExtend3 = new PipeExtend<Duct>(list2[1]);
                        document.Create.NewTeeFitting(pipeExtend.GetAppropriateConnector(intersectBy2Line), pipeExtend3.GetAppropriateConnector(intersectBy2Line), pipeExtend2.GetAppropriateConnector(intersectBy2Line));
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                }
                else
                {
                    // intersType is passed by reference; the elbow route continues only if it is
                    // still 1 after GetPipeProjectAndIntersectPoint and at least two points come
                    // back.
                    int intersType = 1;
                    IList<XYZ> list3 = this.GetPipeProjectAndIntersectPoint(list[0], list[1], pipeExtend, ref intersType);
                    if (intersType == 1 && list3 != null && list3.Count > 1)
                    {
                        // list3[1] is the turning point and list3[0] is where the main duct is
                        // later split. duct3 runs from the turning point to the terminal, and
                        // duct4 links the split point to the turning point; both are sized from
                        // the terminal.
                        Duct duct3 = RevitToolsHelp.NewDuct(pipeExtend.Piping, list3[1], airterminalconn.Origin);
                        this.QuotePipingSize(airterminalconn, duct3, false);
                        Duct duct4 = RevitToolsHelp.NewDuct(pipeExtend.Piping, list3[0], list3[1]);
                        this.QuotePipingSize(airterminalconn, duct4, false);
                        document.Regenerate();
                        this.IndicateMechanicalRotation(airterminalconn, duct3);
                        PipeExtend<Duct> pipeExtend4 = new PipeExtend<Duct>(duct3);
                        PipeExtend<Duct> pipeExtend5 = new PipeExtend<Duct>(duct4);
                        // A rectangular link duct lying along the X axis is turned with Rotate90
                        // before the elbow is placed.
                        if (pipeExtend5.IsXAxis() && pipeExtend5.IsRect())
                        {
                            pipeExtend5.Rotate90();
                        }
                        // The elbow is placed at the turning point before the main duct is split,
                        // joining duct3 and duct4 by their connectors closest to list3[1].
                        document.Create.NewElbowFitting(pipeExtend4.GetAppropriateConnector(list3[1]), pipeExtend5.GetAppropriateConnector(list3[1]));
                        // The main duct is split at list3[0], and the tee joins both main pieces
                        // with duct4 there. A null split returns false with no message, leaving
                        // the elbow and both new ducts in the model.
                        IList<Duct> list4 = pipeExtend.Separate(list3[0]);
                        document.Regenerate();
                        if (list4 != null)
                        {
                            PipeExtend<Duct> pipeExtend6 = new PipeExtend<Duct>(list4[1]);
                            document.Create.NewTeeFitting(pipeExtend.GetAppropriateConnector(list3[0]), pipeExtend6.GetAppropriateConnector(list3[0]), pipeExtend5.GetAppropriateConnector(list3[0]));
                            result = true;
                        }
                        else
                        {
                            result = false;
                        }
                    }
                    else
                    {
                        // Reached when intersType changed or fewer than two points came back, so
                        // neither route applies.
                        connMSG = "没有与风管相交！";
                        return false;
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                // The exception is rethrown, so callers receive the failure rather than false;
                // ducts created before the throw are not removed here.
                result = false;
                throw ex;
            }
        }

        /// <summary>
        /// 获取有效的风口连接
        /// </summary>
        /// <param name="airTerminal"></param>
        /// <returns></returns>
        public Autodesk.Revit.DB.Connector GetValidConnector(Autodesk.Revit.DB.FamilyInstance airTerminal)
        {
            // Each qualifying connector overwrites result, so the last HVAC connector whose shape
            // is not Invalid is returned. If the list holds a round connector followed by a
            // rectangular one, the rectangular one comes back. A null terminal, or no qualifying
            // connector, gives null.
            Autodesk.Revit.DB.Connector result = null;
            if (airTerminal == null)
            {
                return result;
            }
            IList<Autodesk.Revit.DB.Connector> elementConnector = RevitToolsHelp.GetElementConnector(airTerminal, Autodesk.Revit.DB.Domain.DomainHvac);
            foreach (Autodesk.Revit.DB.Connector connector in elementConnector)
            {
                if (connector.Shape != ConnectorProfileType.Invalid)
                {
                    result = connector;
                }
            }
            return result;
        }

        /// <summary>
        /// 风管连接风口
        /// 先连接弯头再拆分风管，最后T型连接
        /// </summary>
        /// <param name="duct"></param>
        /// <param name="airTerminal"></param>
        /// <param name="globalPoint"></param>
        /// <param name="connMSG"></param>
        /// <param name="alignType">0中心线对齐，1左边界对齐</param>
        /// <returns></returns>
        public bool ConnectAirTerminalByTee(Autodesk.Revit.DB.Mechanical.Duct duct, Autodesk.Revit.DB.FamilyInstance airTerminal, XYZ globalPoint, ref string connMSG, int alignType)
        {
            // Every edit runs inside one SubTransaction, which can only start while the caller has
            // a Transaction open. It commits only at the end of the try; the finally block rolls
            // it back whenever the commit was not reached, so an exception undoes every duct,
            // split and fitting made here.
            bool result = false;
            connMSG = string.Empty;
            Autodesk.Revit.DB.Mechanical.Duct movePiping = null;
            Autodesk.Revit.DB.SubTransaction subTransaction = null;
            try
            {
                Autodesk.Revit.DB.Document document = duct.Document;
                subTransaction = new Autodesk.Revit.DB.SubTransaction(document);
                subTransaction.Start();
                Autodesk.Revit.DB.Connector validConnector = this.GetValidConnector(airTerminal);
                IList<XYZ> list = new List<XYZ>();
                list.Add(validConnector.Origin);
                list.Add(this.GetAirTerminalEdgePoint(validConnector));
                PipeExtend<Duct> pipeExtend = new PipeExtend<Duct>(duct);
                Autodesk.Revit.DB.Curve curve = Autodesk.Revit.DB.Line.CreateBound(list[0], list[1]);
                Autodesk.Revit.DB.Curve curve2 = Autodesk.Revit.DB.Line.CreateBound(pipeExtend.StartConnector.Origin, pipeExtend.EndConnector.Origin);
                curve.MakeUnbound();
                curve2.MakeUnbound();
                IList<Duct> list2 = new List <Duct>();
                string text = "";
                IList<XYZ> list3 = new List<XYZ>();
                XYZ intersectBy2Line = this.GetIntersectBy2Line(curve, curve2);
                FamilyHelp.RotateFamilyHelp rotateFamilyHelp = new RotateFamilyHelp();
                ConnectDuctsByFitting connectDuctsByFitting = new ConnectDuctsByFitting();
                // The shape name is read from the main duct's start connector before any split,
                // and it alone later chooses between the round and rectangular tee builders; any
                // other shape throws and rolls everything back.
                string connectorSharpName = RevitToolsHelp.GetConnectorSharpName(pipeExtend.StartConnector.Connector);
                if (intersectBy2Line != null)
                {
                    // In this crossing case the document is regenerated before the size is copied
                    // from the terminal, the reverse order of the other overloads.
                    Duct duct2 = RevitToolsHelp.NewDuct(pipeExtend.Piping, intersectBy2Line, validConnector.Origin);
                    document.Regenerate();
                    this.QuotePipingSize(validConnector, duct2, false);
                    PipeExtend<Duct> pipeExtend2 = new PipeExtend<Duct>(duct2);
                    // A main duct not along Y turns the branch by π minus the main duct's X-axis
                    // angle. For an angle of π/6, the branch turns 5π/6.
                    if (!pipeExtend.IsYAxis())
                    {
                        double xAxisAngle = pipeExtend.GetXAxisAngle();

                        pipeExtend2.Rotate(Math.PI - xAxisAngle);
                    }
                    // If the branch end nearest the terminal does not face the same way as the
                    // terminal connector, according to IsEqualConnectorDirection, the branch gets
                    // a further quarter turn. That end is then connected straight to the terminal,
                    // so no fitting is placed on the terminal side.
                    Autodesk.Revit.DB.Connector closeConnector = pipeExtend2.GetCloseConnector(validConnector.Origin, false);
                    if (!this.IsEqualConnectorDirection(validConnector, closeConnector))
                    {
                        pipeExtend2.Rotate(Math.PI / 2);
                    }
                    closeConnector.ConnectTo(validConnector);
                    // If Separate returns null, no tee is made, but the sub-transaction still
                    // commits and true is returned with the branch connected to the terminal.
                    IList<Duct> list4 = pipeExtend.Separate(intersectBy2Line);
                    document.Regenerate();
                    if (list4 != null)
                    {
                        // Both pieces pass through MovePiping. OrderSplitDucts then orders them by
                        // globalPoint, and the branch is appended, giving list2 = [piece chosen by
                        // globalPoint, other piece, branch].
                        rotateFamilyHelp.MovePiping(list4[0]);
                        rotateFamilyHelp.MovePiping(list4[1]);
                        list2 = new List<Duct>();
                        list3 = new List<XYZ>();//在fitting中连接的点
                        list2 = this.OrderSplitDucts(list4, globalPoint);
                        list2.Add(duct2);
                        text = "";//分流、合流、两侧风管不在同一轴线上
                        pipeExtend = new PipeExtend<Duct>(list2[0]);
                        // list3 holds the midpoint of each duct in list2 order, taken from curve
                        // end points 0 and 1. For example, a piece from (0,0,0) to (10,0,0)
                        // contributes (5,0,0). These points go to the tee builders.
                        list3.Add((RevitToolsHelp.GetElementCurve(list2[0], 0) + RevitToolsHelp.GetElementCurve(list2[0], 1)) / 2);
                        list3.Add((RevitToolsHelp.GetElementCurve(list2[1], 0) + RevitToolsHelp.GetElementCurve(list2[1], 1)) / 2);
                        list3.Add((RevitToolsHelp.GetElementCurve(list2[2], 0) + RevitToolsHelp.GetElementCurve(list2[2], 1)) / 2);
                        // Round ducts go to IsConnecteddByRoundAngleTee with empty text here.
                        // Rectangular ducts use NewTeeFittingHT when the branch is a riser and
                        // NewTeeFittingT otherwise. Messages from the builders come back through
                        // connMSG.
                        if (connectorSharpName == RevitToolsHelp.RoundDuctSymbol())
                        {
                            ConnectDuctManage connectDuctManage = new ConnectDuctManage();
                            connectDuctsByFitting.IsConnecteddByRoundAngleTee(list2, list3, text, ref connMSG, alignType);
                        }
                        else if (connectorSharpName == RevitToolsHelp.RectDuctSymbol())
                        {
                            text = "风管不在同一轴线上";

                            if (RevitToolsHelp.IsRiserDuct(duct2))
                                NewTeeFittingHT(list2, list3, text, ref connMSG, false);
                            else
                                NewTeeFittingT(list2, list3, text, ref connMSG);
                        }
                        else
                        {
                            throw new Exception("风管不是矩形或圆形");
                        }
                        PipeExtend<Duct> pipeExtend3 = new PipeExtend<Duct>(list2[1]);
                        document.Regenerate();
                    }
                }
                else
                {
                    // Without a crossing, GetPipeProjectAndIntersectPoint fills list5 and may
                    // change intersType. If list5 holds fewer than two points, the indexing below
                    // throws and the sub-transaction rolls back.
                    int intersType = 1;
                    IList<XYZ> list5 = this.GetPipeProjectAndIntersectPoint(list[0], list[1], pipeExtend, ref intersType);
                    Duct ductMove1 = null; //风管上游
                    Duct ductMove2 = null;//风管下游
                    // FittingDirectConnection fills ductMove1 and ductMove2 through ref arguments,
                    // using list5 and alignType. ductMove1 is then turned like the straight branch
                    // above, and a fitting joins ductMove2 to ductMove1 at list5[1].
                    this.FittingDirectConnection(ref ductMove1, ref ductMove2, pipeExtend, validConnector, list5, 0, alignType);
                    PipeExtend<Duct> pipeExtend4 = new PipeExtend<Duct>(ductMove1);
                    PipeExtend<Duct> pipeExtend5 = new PipeExtend<Duct>(ductMove2);
                    if (!pipeExtend.IsYAxis())
                    {
                        double xAxisAngle = pipeExtend.GetXAxisAngle();

                        pipeExtend4.Rotate(Math.PI - xAxisAngle);
                    }

                    this.AddFittingBetweenDucts(pipeExtend5, pipeExtend4, list5[1], document);


                    // When intersType is not 1, the main duct is not split and one fitting joins
                    // it to ductMove2 at list5[0]. When it is 1, the main duct is split at
                    // list5[0] and a tee is built as in the crossing case, with ductMove2 as the
                    // third duct.
                    if (intersType != 1)
                    {
                        this.AddFittingBetweenDucts(pipeExtend, pipeExtend5, list5[0],document);
                    }
                    else
                    {
                        // list8 is indexed directly, so a null split throws here and the whole
                        // sub-transaction rolls back.
                        IList<Duct> list8 = pipeExtend.Separate(list5[0]);
                        document.Regenerate();
                        rotateFamilyHelp.MovePiping(list8[0]);
                        rotateFamilyHelp.MovePiping(list8[1]);
                        list2 = new List<Duct>();
                        list3 = new List<XYZ>();//在fitting中连接的点
                        list2 = this.OrderSplitDucts(list8, globalPoint);
                        list2.Add(ductMove2);
                        text = "";//分流、合流、两侧风管不在同一轴线上
                        pipeExtend = new PipeExtend<Duct>(list2[0]);
                        list3.Add((RevitToolsHelp.GetElementCurve(list2[0], 0) + RevitToolsHelp.GetElementCurve(list2[0], 1)) / 2);
                        list3.Add((RevitToolsHelp.GetElementCurve(list2[1], 0) + RevitToolsHelp.GetElementCurve(list2[1], 1)) / 2);
                        list3.Add((RevitToolsHelp.GetElementCurve(list2[2], 0) + RevitToolsHelp.GetElementCurve(list2[2], 1)) / 2);
                        if (connectorSharpName == RevitToolsHelp.RoundDuctSymbol())
                        {
                            ConnectDuctManage connectDuctManage = new ConnectDuctManage();
                            // On this route round ducts also receive the text, unlike the crossing
                            // case.
                            text = "风管不在同一轴线上";
                            connectDuctsByFitting.IsConnecteddByRoundAngleTee(list2, list3, text, ref connMSG, alignType);
                        }
                        else if (connectorSharpName == RevitToolsHelp.RectDuctSymbol())
                        {
                            text = "风管不在同一轴线上";

                            if (RevitToolsHelp.IsRiserDuct(ductMove2))
                                NewTeeFittingHT(list2, list3, text, ref connMSG, false);
                            else
                                NewTeeFittingT(list2, list3, text, ref connMSG);
                        }
                        else
                        {
                            throw new Exception("风管不是矩形或圆形");
                        }
                        PipeExtend<Duct> pipeExtend6 = new PipeExtend<Duct>(list2[1]);
                        document.Regenerate();
                        // ductMove2 goes through MovePiping only after its tee is built, and only
                        // on the split route.
                        movePiping = pipeExtend5.Piping;
                        rotateFamilyHelp.MovePiping(movePiping);
                    }
                }
                document.Regenerate();
                subTransaction.Commit();
                result = true;
            }
            catch (Exception ex)
            {
                // The message is read but not copied to connMSG, so the caller gets false with
                // connMSG empty unless a helper set it before the throw.
                result = false;
                string exMessage = ex.Message;
            }
            finally
            {
                // Any status other than Committed means the try did not finish, so the
                // sub-transaction is rolled back.
                if (subTransaction != null)
                {
                    TransactionStatus Status = subTransaction.GetStatus();
                    if (TransactionStatus.Committed != Status)
                    {
                        subTransaction.RollBack();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 给分割后的风管排序
        /// </summary>
        /// <param name="mainDucts"></param>
        /// <param name="globalPoint"></param>
        /// <returns></returns>
        public IList<Duct> OrderSplitDucts(IList<Duct> mainDucts, XYZ globalPoint)
        {
            // Only the first two ducts are read, and the result never holds more than two. Null or
            // fewer than two inputs give an empty list, and indexing that list throws.
            IList<Autodesk.Revit.DB.Mechanical.Duct> list = new List<Autodesk.Revit.DB.Mechanical.Duct>();
            if (mainDucts == null || mainDucts.Count < 2)
            {
                return list;
            }
            PipeExtend<Duct> pipeExtend = new PipeExtend<Duct>(mainDucts[0]);
            PipeExtend<Duct> pipeExtend2 = new PipeExtend<Duct>(mainDucts[1]);
            LineExtend lineExtend = new LineExtend(pipeExtend.StartConnector.Origin, pipeExtend.EndConnector.Origin);
            lineExtend.MakeUnBound();
            LineExtend lineExtend2 = new LineExtend(pipeExtend2.StartConnector.Origin, pipeExtend2.EndConnector.Origin);
            lineExtend2.MakeUnBound();
            // globalPoint is projected onto each piece's unbounded axis. The first piece whose
            // IsPointOnLine test accepts its projection goes first, so acceptance on piece 0 keeps
            // the input order and acceptance only on piece 1 swaps it.
            XYZ project = lineExtend.GetProject(globalPoint);
            XYZ project2 = lineExtend2.GetProject(globalPoint);
            if (lineExtend.IsPointOnLine(project))
            {
                list.Add(mainDucts[0]);
                list.Add(mainDucts[1]);
            }
            else if (lineExtend2.IsPointOnLine(project2))
            {
                list.Add(mainDucts[1]);
                list.Add(mainDucts[0]);
            }
            else
            {
                // When neither test accepts, the piece with the nearer midpoint goes first and a
                // tie keeps the input order. For example, midpoints 2 and 5 units from globalPoint
                // put piece 0 first.
                XYZ point = (RevitToolsHelp.GetElementCurve(mainDucts[0], 0) + RevitToolsHelp.GetElementCurve(mainDucts[0], 1)) / 2;
                XYZ point2 = (RevitToolsHelp.GetElementCurve(mainDucts[1], 0) + RevitToolsHelp.GetElementCurve(mainDucts[1], 1)) / 2;
                if (point.DistanceTo(globalPoint) <= point2.DistanceTo(globalPoint))
                {
                    list.Add(mainDucts[0]);
                    list.Add(mainDucts[1]);
                }
                else
                {
                    list.Add(mainDucts[1]);
                    list.Add(mainDucts[0]);
                }
            }

            return list;
        }

        /// <summary>
        /// 风管连接风口
        /// 先拆分风管在连接倒T
        /// </summary>
        /// <returns></returns>
        public bool ConnectAirTerminalByTee(Autodesk.Revit.DB.Mechanical.Duct duct, Autodesk.Revit.DB.FamilyInstance airTerminal, ref string connMSG)
        {
            // Returns false with connMSG set for each rejected precondition. Exceptions are caught
            // and their message copied into connMSG instead of being rethrown.
            bool result = false;
            try
            {
                Autodesk.Revit.DB.Document document = duct.Document;

                //获取风口的有效风管
                Autodesk.Revit.DB.Connector airterminalconn = this.GetValidConnector(airTerminal);
                // As in DuctConnectAirTerminalTee, a connected terminal is refused before any
                // model change.
                if (airterminalconn != null && airterminalconn.IsConnected)
                {
                    connMSG = "风口已存在连接！";
                    return result;
                }
                PipeExtend<Duct> pipeExtend = new PipeExtend<Duct>(duct);
                IList<XYZ> list = new List<Autodesk.Revit.DB.XYZ>();
                list.Add(airterminalconn.Origin);
                list.Add(this.GetAirTerminalEdgePoint(airterminalconn));

                Autodesk.Revit.DB.Curve curve = Autodesk.Revit.DB.Line.CreateBound(list[0], list[1]);
                Autodesk.Revit.DB.Curve curve2 = Autodesk.Revit.DB.Line.CreateBound(pipeExtend.StartConnector.Origin, pipeExtend.EndConnector.Origin);
                LineExtend lineExtend = new LineExtend(pipeExtend.StartConnector.Origin, pipeExtend.EndConnector.Origin);
                lineExtend.MakeUnBound();
                // The terminal origin is projected onto the main duct's unbounded axis. The
                // projection is refused if IsPointOnLineExtension accepts it, or if it lies within
                // 1.5 diameters of either end. For a duct of diameter 1, a projection 1.2 from the
                // start is refused because 1.2 < 1.5.
                XYZ project = lineExtend.GetProject(airterminalconn.Origin);
                double conditionDistance = pipeExtend.GetDiameter() * 1.5;
                double distance1 = pipeExtend.StartConnector.Origin.DistanceTo(project);
                double distance2 = pipeExtend.EndConnector.Origin.DistanceTo(project);
                if (lineExtend.IsPointOnLineExtension(project) || distance1 < conditionDistance || distance2 < conditionDistance)
                {
                    connMSG = "该风口未接近风管，请将风口拖到风管上，再执行连接。";
                    return result;
                }

                double num = 0.00984251968503937;
                // num is the tolerance for GetHorIntersectPtBy2Line; a null result sends the flow
                // to the elbow route.
                XYZ xyz = this.GetHorIntersectPtBy2Line(curve, curve2, num);
                if (airterminalconn.IsConnected)
                {
                    connMSG = "该风口已连接过不再处理";
                    return result;
                }
                // num2 equals π/180 and is the tolerance for comparing the Z basis of each
                // main-duct end connector with the terminal connector's Z basis. A match at either
                // end stops the method with a message.
                double num2 = 0.017453292519943295;
                if (pipeExtend.StartConnector.Connector.CoordinateSystem.BasisZ.IsAlmostEqualTo(airterminalconn.CoordinateSystem.BasisZ, num2) || pipeExtend.EndConnector.Connector.CoordinateSystem.BasisZ.IsAlmostEqualTo(airterminalconn.CoordinateSystem.BasisZ, num2))
                {
                    connMSG = "风管平面与风口不平行,请检查";
                    return result;
                }

                if (xyz != null)
                {
                    // When the main duct is not along Y, the straight branch turns by π/2 minus
                    // the main duct's X-axis angle, a different angle from the globalPoint
                    // overload's π minus that angle.
                    Duct duct2 = RevitToolsHelp.NewDuct(pipeExtend.Piping, xyz, airterminalconn.Origin);
                    this.QuotePipingSize(airterminalconn, duct2, false);
                    document.Regenerate();
                    this.IndicateMechanicalRotation(airterminalconn, duct2);
                    PipeExtend<Duct> pipeExtend2 = new PipeExtend<Duct>(duct2);
                    if (!pipeExtend.IsYAxis())
                    {
                        double xAxisAngle = pipeExtend.GetXAxisAngle();

                        pipeExtend2.Rotate(Math.PI / 2 - xAxisAngle);
                    }

                    // The main duct is split at the found point, and a tee joins the original
                    // wrapper's connector, the second piece's connector and the branch connector
                    // nearest that point. A null split returns false with a message and leaves the
                    // branch duct in the model.
                    IList<Duct> list2 = pipeExtend.Separate(xyz);
                    document.Regenerate();
                    if (list2 != null)
                    {
                        PipeExtend<Duct> pipeExtend3 = new PipeExtend<Duct>(list2[1]);
                        document.Create.NewTeeFitting(pipeExtend.GetAppropriateConnector(xyz), pipeExtend3.GetAppropriateConnector(xyz), pipeExtend2.GetAppropriateConnector(xyz));

                        result = true;
                        return result;
                    }
                    else
                    {
                        connMSG = "没有与风管相交！";
                        return result;
                    }
                }
                else
                {
                    // By their use below, nearPointBy1st2EndPoint is the split point on the main
                    // duct and nearPointBy2nd2EndPoint is the turning point where the elbow goes.
                    XYZ nearPointBy1st2EndPoint = RevitToolsHelp.GetDLineP(list[0], list[1], pipeExtend.StartConnector.Origin, pipeExtend.EndConnector.Origin);
                    XYZ nearPointBy2nd2EndPoint = RevitToolsHelp.GetDLineP(pipeExtend.StartConnector.Origin, pipeExtend.EndConnector.Origin, list[0], list[1]);
                    // The two points must be at least twice the duct diameter apart; with diameter
                    // 1, points 1.8 apart are refused.
                    if (nearPointBy2nd2EndPoint.DistanceTo(nearPointBy1st2EndPoint) < pipeExtend.GetDiameter() * 2)
                    {
                        connMSG = "最近的两点之间的距离太近,小于风管半径";
                        return result;
                    }
                    // duct3 runs from the turning point to the terminal, and duct4 from the split
                    // point to the turning point; both take the terminal's size.
                    Autodesk.Revit.DB.Mechanical.Duct duct3 = RevitToolsHelp.NewDuct(pipeExtend.Piping, nearPointBy2nd2EndPoint, airterminalconn.Origin);
                    this.QuotePipingSize(airterminalconn, duct3, false);
                    Autodesk.Revit.DB.Mechanical.Duct duct4 = RevitToolsHelp.NewDuct(pipeExtend.Piping, nearPointBy1st2EndPoint, nearPointBy2nd2EndPoint);
                    this.QuotePipingSize(airterminalconn, duct4, false);
                    document.Regenerate();
                    this.IndicateMechanicalRotation(airterminalconn, duct3);
                    PipeExtend<Duct> pipeExtend4 = new PipeExtend<Duct>(duct3);
                    PipeExtend<Duct> pipeExtend5 = new PipeExtend<Duct>(duct4);
                    if (!pipeExtend.IsYAxis())
                    {
                        double xAxisAngle2 = pipeExtend.GetXAxisAngle();
                        pipeExtend4.Rotate(Math.PI / 2 - xAxisAngle2);
                    }
                    if (pipeExtend5.IsXAxis() && pipeExtend5.IsRect())
                    {
                        pipeExtend5.Rotate90();
                    }
                    // The elbow is placed before the split. If Separate then returns null, the
                    // method returns false with no message, leaving both new ducts and the elbow
                    // in place.
                    document.Create.NewElbowFitting(pipeExtend4.GetAppropriateConnector(nearPointBy2nd2EndPoint), pipeExtend5.GetAppropriateConnector(nearPointBy2nd2EndPoint));
                    IList<Duct> list3 = pipeExtend.Separate(nearPointBy1st2EndPoint);
                    document.Regenerate();
                    if (list3 != null)
                    {
                        PipeExtend<Duct> pipeExtend6 = new PipeExtend<Duct>(list3[1]);
                        document.Create.NewTeeFitting(pipeExtend.GetAppropriateConnector(nearPointBy1st2EndPoint), pipeExtend6.GetAppropriateConnector(nearPointBy1st2EndPoint), pipeExtend5.GetAppropriateConnector(nearPointBy1st2EndPoint));
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception becomes connMSG text and a false result. This overload opens no
                // transaction, so elements created before the failure stay unless the caller rolls
                // back.
                connMSG = ex.Message;
                result = false;
                return result;
            }
            return result;
        }

        /// <summary>
        /// 风口连接风管重载
        /// 获取主风管
        /// </summary>
        /// <param name="mEPCurveTo"></param>
        /// <param name="mEPCurveFrom"></param>
        /// <param name="intersectPoint"></param>
        /// <returns></returns>
        private Autodesk.Revit.DB.Mechanical.Duct GetMainMEPCurve(PipeExtend<Duct> mEPCurveTo, PipeExtend<Duct> mEPCurveFrom, ref XYZ intersectPoint)
        {
            Autodesk.Revit.DB.Mechanical.Duct result = null;
            // Each sum is the distance from the point to the duct's two end connectors, which
            // equals the duct length when the point lies on it. From is chosen unless the To sum
            // exceeds the From sum by at least 1e-4. For example, sums 10 and 12 pick From, while
            // 12 and 10 pick To.
            double num = mEPCurveTo.StartConnector.Origin.DistanceTo(intersectPoint) + mEPCurveTo.EndConnector.Origin.DistanceTo(intersectPoint);
            double num2 = mEPCurveFrom.StartConnector.Origin.DistanceTo(intersectPoint) + mEPCurveFrom.EndConnector.Origin.DistanceTo(intersectPoint);
            if (num - num2 < 1E-4)
            {
                result = mEPCurveFrom.Piping;

                // intersectPoint is replaced by the chosen duct's nearer end; when both ends are
                // equally far, the start connector is used.
                if (mEPCurveFrom.StartConnector.Origin.DistanceTo(intersectPoint) > mEPCurveFrom.EndConnector.Origin.DistanceTo(intersectPoint))
                {
                    intersectPoint = mEPCurveFrom.EndConnector.Origin;
                }
                else
                {
                    intersectPoint = mEPCurveFrom.StartConnector.Origin;
                }
            }
            else
            {
                result = mEPCurveTo.Piping;
                if (mEPCurveTo.StartConnector.Origin.DistanceTo(intersectPoint) > mEPCurveTo.EndConnector.Origin.DistanceTo(intersectPoint))
                {
                    intersectPoint = mEPCurveTo.EndConnector.Origin;
                }
                else
                {
                    intersectPoint = mEPCurveTo.StartConnector.Origin;
                }
            }
            return result;
        }

        /// <summary>
        /// 风侧连接风管重载
        /// 获取主风管
        /// </summary>
        /// <param name="mEPCurve"></param>
        /// <param name="intersectPoint"></param>
        /// <returns></returns>
        private Autodesk.Revit.DB.Mechanical.Duct GetMainMEPCurve(PipeExtend<Duct> mEPCurve, ref XYZ intersectPoint)
        {
            Autodesk.Revit.DB.Mechanical.Duct result = null;

            result = mEPCurve.Piping;

            // intersectPoint moves to the nearer end of the duct; on equal distances the end
            // connector is used, the opposite tie rule from the two-duct overload.
            if (mEPCurve.StartConnector.Origin.DistanceTo(intersectPoint) < mEPCurve.EndConnector.Origin.DistanceTo(intersectPoint))
            {
                intersectPoint = mEPCurve.StartConnector.Origin;
            }
            else
            {
                intersectPoint = mEPCurve.EndConnector.Origin;
            }
            return result;
        }
    }
}
