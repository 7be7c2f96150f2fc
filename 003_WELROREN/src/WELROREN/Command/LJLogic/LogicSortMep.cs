/*
 * Runs an interactive loop that spaces MEP curves relative to a picked datum pipe, duct or cable
 * tray. Excute shows the spacing form modeless and starts one transaction group. It then
 * repeatedly asks OrderElemsBySpacing for a datum line and a rectangle selection, splits the
 * selected curves into the two sides of the datum, and hands each side to a centre or outline
 * spacing routine inside its own transaction. When a pick is cancelled, the form's status field
 * decides whether to commit the group, undo, restart or exit. The constructor needs an active UI
 * document, since it caches it and its Document.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using WELROREN.Command.FormCmd;
using WELROREN.Plumbing;
using WELROREN.Units;
using System;
using System.Collections.Generic;
using System.Linq;
using UIFrameworkServices;

namespace WELROREN.Command.LJLogic
{
    public class LogicSortMep
    {
        /// <summary>
        /// 当前应用对象
        /// </summary>
        private UIApplication UiApp;
        /// <summary>
        /// 当前文档
        /// </summary>
        private Document Doc;
        /// <summary>
        /// UI文档
        /// </summary>
        private UIDocument UiDoc;

        /// <summary>
        /// Logic类构造函数
        /// </summary>
        /// <param name="muiApp"></param>
        public LogicSortMep(UIApplication muiApp)
        {
            // The active UI document is read once here, and every later call in Excute works on
            // these cached references.
            UiApp = muiApp;
            Doc = UiApp.ActiveUIDocument.Document;
            UiDoc = UiApp.ActiveUIDocument;
        }

        /// <summary>
        /// 运行
        /// </summary>
        /// <param name="commandData"></param>
        /// <param name="wndRevit"></param>
        public void Excute(ExternalCommandData commandData, WindowHandle wndRevit)
        {
            string LabelText = "选 取 管 线";
            double Distance = 3000;
            //创建事务组
            TransactionGroup viewAnnoDimGroup = new TransactionGroup(Doc);
            FormGetPipeSpacing ogsForm = new FormGetPipeSpacing();
            // The form is shown modeless against Revit's window, so it stays open and its label
            // can prompt the user while picks run.
            ogsForm.Show(wndRevit);

            // The group wraps every committed spacing pass, so status 2 can roll all of them back
            // at once and status 0 can commit them together.
            viewAnnoDimGroup.Start();
            OrderElemsBySpacing ore = new OrderElemsBySpacing(commandData);
            // The loop has no normal exit. It ends only through the catch for
            // OperationCanceledException, such as a cancelled pick, and then only for status 0 or
            // an unlisted status.
            while (true)
            {
                try
                {
                    Element daRoLine = null;
                    ogsForm.label3.Text = "选 取 对 齐 的 管 线";
                    JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend daLine = ore.GetDatumLine(out daRoLine);
                    // Without a datum element nothing usable was picked, so the loop asks again.
                    if (daRoLine == null)
                    {
                        continue;
                    }
                    daLine.MakeUnBound();

                    // Dividing by 304.8 turns a millimetre value into Revit's internal feet: for
                    // example, 3000 becomes about 9.84. This replaces the initial 3000 on every
                    // pass.
                    Distance = ogsForm.GetDis() / 304.8;

                    ogsForm.label3.Text = "请 框 选 管 线";
                    List<Element> rvtEles = new List<Element>();
                    // Mode 1 passes 1 to GetElementsByRectangle, and any other mode passes 2.
                    if (ogsForm.GetMode() == 1)
                    {
                        rvtEles = ore.GetElementsByRectangle(daRoLine, daLine, 1);
                    }
                    else
                    {
                        rvtEles = ore.GetElementsByRectangle(daRoLine, daLine, 2);
                    }
                    double tlope = 0;
                    JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend lineExt = null;

                    // For each supported datum kind, the connector origins are flattened to z = 0,
                    // and if the picked datum line does not lie on that connector line, the
                    // connector line replaces it. tlope takes a kind-specific size: the pipe outer
                    // diameter, the duct GetWeightOrDiameter, or twice GetOffsetH for a cable
                    // tray. For any other element, tlope stays 0 and lineExt stays null.
                    if (daRoLine is Pipe)
                    {
                        JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Pipe> pipeExt = new JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Pipe>(daRoLine as Pipe);
                        lineExt = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(
                            JalleNia.CloudFamily.Utils.CommonHelp.SetZValue(pipeExt.StartConnector.Origin, 0),
                            JalleNia.CloudFamily.Utils.CommonHelp.SetZValue(pipeExt.EndConnector.Origin, 0));
                        if (!daLine.IsLineOnLine(lineExt.Line))
                        {
                            daLine = lineExt;
                        }
                        tlope = pipeExt.GetOuterDiameter();
                    }
                    else if (daRoLine is Duct)
                    {
                        JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Duct> ductExt = new JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Duct>(daRoLine as Duct);
                        lineExt = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(
                            JalleNia.CloudFamily.Utils.CommonHelp.SetZValue(ductExt.StartConnector.Origin, 0),
                            JalleNia.CloudFamily.Utils.CommonHelp.SetZValue(ductExt.EndConnector.Origin, 0));
                        if (!daLine.IsLineOnLine(lineExt.Line))
                        {
                            daLine = lineExt;
                        }
                        tlope = ductExt.GetWeightOrDiameter();
                    }
                    else if (daRoLine is CableTray)
                    {
                        JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<CableTray> cableTrayExt = new JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<CableTray>(daRoLine as CableTray);
                        lineExt = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(
                            JalleNia.CloudFamily.Utils.CommonHelp.SetZValue(cableTrayExt.StartConnector.Origin, 0),
                            JalleNia.CloudFamily.Utils.CommonHelp.SetZValue(cableTrayExt.EndConnector.Origin, 0));
                        if (!daLine.IsLineOnLine(lineExt.Line))
                        {
                            daLine = lineExt;
                        }
                        tlope = JalleNia.CloudFamily.Utils.CommonHelp.GetOffsetH(daRoLine) * 2;
                    }
                    Dictionary<Element, double> order = new Dictionary<Element, double>();
                    Dictionary<Element, double> reverseOreder = new Dictionary<Element, double>();

                    if (rvtEles.Count < 0)
                    {
                        continue;
                    }
                    XYZ detectDir = null;
                    // The first selected curve whose flattened line is not on the datum fixes
                    // detectDir, the reference side. Curves lying on the datum line are skipped
                    // here and below, so they are never handed to the spacing routines.
                    foreach (Element ele in rvtEles)
                    {
                        LocationCurve temlocation = ele.Location as LocationCurve;
                        XYZ tEp0 = new XYZ(temlocation.Curve.GetEndPoint(0).X, temlocation.Curve.GetEndPoint(0).Y, 0);
                        XYZ tEp1 = new XYZ(temlocation.Curve.GetEndPoint(1).X, temlocation.Curve.GetEndPoint(1).Y, 0);
                        Line line = Line.CreateBound(tEp0, tEp1);
                        if (!daLine.IsLineOnLine(line))
                        {
                            detectDir = daLine.GetVector(line).Normalize();
                            break;
                        }
                    }
                    // If every selected curve lies on the datum line, there is nothing to space.
                    if (detectDir == null)
                    {
                        continue;
                    }
                    Line extendDa = (daLine.Line.Clone() as Curve) as Line;
                    if (extendDa == null)
                    {
                        continue;
                    }
                    // Unbounding lets Distance measure the perpendicular distance to the infinite
                    // datum line rather than to its nearest endpoint.
                    if (extendDa.IsBound)
                    {
                        extendDa.MakeUnbound();
                    }
                    // Each off-datum curve goes to order when its vector from the datum equals
                    // detectDir and to reverseOreder otherwise. It is keyed by the distance of its
                    // flattened start point from the datum, so elevation plays no part.
                    // Dictionary.Add requires each element to appear only once.
                    foreach (Element ele2 in rvtEles)
                    {
                        LocationCurve temlocation = ele2.Location as LocationCurve;
                        XYZ tEp0 = new XYZ(temlocation.Curve.GetEndPoint(0).X, temlocation.Curve.GetEndPoint(0).Y, 0);
                        XYZ tEp1 = new XYZ(temlocation.Curve.GetEndPoint(1).X, temlocation.Curve.GetEndPoint(1).Y, 0);
                        Line line = Line.CreateBound(tEp0, tEp1);
                        if (!daLine.IsLineOnLine(line))
                        {
                            XYZ curvDir = daLine.GetVector(line).Normalize();
                            double tolerance = extendDa.Distance(line.GetEndPoint(0));
                            if (curvDir.IsAlmostEqualTo(detectDir))
                            {
                                order.Add(ele2, tolerance);
                            }
                            else
                            {
                                reverseOreder.Add(ele2, tolerance);
                            }
                        }
                    }

                    // Each pass gets its own transaction inside the group. Any exception rolls
                    // back just this pass, and the loop goes on to the next pick.
                    Transaction trans = new Transaction(Doc, "");
                    try
                    {
                        trans.Start();
                        switch (ogsForm.GetSpacingType())
                        {
                            // In centre spacing, the reverse side is passed -detectDir.
                            // PipeDiameter is cleared to 0 after the first side is processed.
                            case 0:
                                if (order.Count > 0)
                                {
                                    ore.OrderByCentreSpacing(order, detectDir, Distance);
                                    ore.PipeDiameter = 0;
                                }
                                if (reverseOreder.Count > 0)
                                {
                                    ore.OrderByCentreSpacing(reverseOreder, -detectDir, Distance);
                                }
                                break;
                            // Outline spacing also receives GetBw from the form. PipeDiameter is
                            // set to half of tlope only when both flattened connector points of
                            // the datum lie on daLine: for example, a tlope of 0.5 sets 0.25.
                            case 1:
                                if (order.Count > 0)
                                {
                                    if (lineExt != null)
                                    {
                                        if (daLine.IsPointOnLine(lineExt.StartPoint) && daLine.IsPointOnLine(lineExt.EndPoint))
                                        {
                                            ore.PipeDiameter = tlope / 2;
                                        }
                                    }
                                    ore.OrderByOutlineSpacing(order, detectDir, Distance, ogsForm.GetBw());
                                    ore.PipeDiameter = 0;
                                }
                                if (reverseOreder.Count > 0)
                                {
                                    if (lineExt != null)
                                    {
                                        if (daLine.IsPointOnLine(lineExt.StartPoint) && daLine.IsPointOnLine(lineExt.EndPoint))
                                        {
                                            // tlope * 304.8 / 2 / 304.8 equals tlope / 2, the same
                                            // value set for the first side.
                                            ore.PipeDiameter = tlope * 304.8 / 2 / 304.8;
                                        }
                                    }
                                    ore.OrderByOutlineSpacing(reverseOreder, -detectDir, Distance, ogsForm.GetBw());
                                }
                                break;
                        }
                        trans.Commit();
                    }
                    catch
                    {
                        trans.RollBack();
                    }
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    // Status 0 commits the group and closes the form, then falls through to return
                    // because no later branch matches.
                    if (ogsForm.status == 0)
                    {
                        viewAnnoDimGroup.Commit();
                        ogsForm.Close();
                    }

                    if (ogsForm.status == 1)
                    {
                        ogsForm.status = 0;
                        // Status 1 undoes the last Revit operation through the toolbar service and
                        // resumes picking with the group still open.
                        QuickAccessToolBarService.performMultipleUndoRedoOperations(true, 1);
                        continue;
                    }

                    if (ogsForm.status == 2)
                    {
                        // Status 2 discards every pass made so far by rolling back the group, then
                        // restarts the group for new work.
                        viewAnnoDimGroup.RollBack();
                        viewAnnoDimGroup.Start();
                        ogsForm.status = 0;
                        continue;
                    }

                    // Statuses 3 and 4 only reset the status and resume picking.
                    if (ogsForm.status == 3)
                    {
                        ogsForm.status = 0;
                        continue;
                    }

                    if (ogsForm.status == 4)
                    {
                        ogsForm.status = 0;
                        continue;
                    }
                    // Any other status returns without committing or rolling back the group.
                    return;
                }
            }
        }

    }
}
