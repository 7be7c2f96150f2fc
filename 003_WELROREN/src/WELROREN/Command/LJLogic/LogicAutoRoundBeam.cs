/*
 * Runs an interactive Revit loop: the user picks a main duct, cable tray or pipe, then box-selects
 * crossing curves, and each crossing curve is offset around the main one using the distance, angle
 * and width entered in a modeless form. Excute drives the whole flow, with the form showing
 * prompts and supplying values. A TransactionGroup spans the session, and each pick round runs in
 * its own Transaction that is committed after its selected curves are processed. Picking repeats
 * until a cancel, after which the form's status decides whether to finish, undo, discard the group
 * or keep picking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using WELROREN.Command.FormCmd;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Utils.MepCurveHelp;

namespace WELROREN.Command.LJLogic
{
    public class LogicAutoRoundBeam
    {
        /// <summary>
        /// Kept from construction so Excute can reach the active UI document and document when it
        /// runs.
        /// </summary>
        private ExternalCommandData commandData;

        public LogicAutoRoundBeam(ExternalCommandData mcommandData)
        {
            commandData = mcommandData;
        }

        /// <summary>
        /// Blocks the caller until the loop ends; wndRevit is the owner window for the modeless
        /// form, so the form stays in front of Revit while picking continues.
        /// </summary>
        public void Excute(WELROREN.Units.WindowHandle wndRevit)
        {
            UIApplication revitApp = commandData.Application;
            UIDocument uiDoc = revitApp.ActiveUIDocument;
            Autodesk.Revit.DB.Document doc = uiDoc.Document;
            Selection sel = uiDoc.Selection;
            // The group is started once before the loop, so every per-pick transaction nests
            // inside it; status 2 restarts it and the finally block commits whatever is still
            // open.
            TransactionGroup trans = new TransactionGroup(doc);
            FormAutoRoungBeam autoForm = new FormAutoRoungBeam();
            autoForm.Show(wndRevit);
            trans.Start();
            Autodesk.Revit.DB.Transaction tran = null;
            PipeLayerHelp pLayer = new PipeLayerHelp();
            try
            {
                // One filter instance is reused for every main pick, while the rectangle pick
                // builds a new one each time.
                Autodesk.Revit.UI.Selection.ISelectionFilter selectionFilters = new JalleNia.CloudFamily.Utils.FilterElement.MepCurveSelectionFilterHelp();
                while (true)
                {
                    try
                    {
                        autoForm.SetInfo("选择选择风管、桥架或者水管:--------尺寸方案[DN100(flange)-800 300X300(background:grey)]--------\t ");
                        // Clearing the selection first means nothing highlighted from the previous
                        // round is carried into the new pick.
                        sel.SetElementIds(new List<ElementId>());
                        Reference gte = uiDoc.Selection.PickObject(ObjectType.Element, selectionFilters, "选择风管、桥架或者水管:--------尺寸方案[DN100(flange)-800 300X300(background:grey)]--------\t ");
                        // A null reference skips the round before any transaction is opened, so
                        // nothing needs rolling back.
                        if (gte == null)
                        {
                            continue;
                        }
                        Element rexelem = doc.GetElement(gte.ElementId);
                        // Opened only after a successful pick; a cancel during the rectangle pick
                        // below leaves it started, which the inner catch then rolls back.
                        tran = new Autodesk.Revit.DB.Transaction(doc, "base curve");
                        tran.Start();
                        if (rexelem != null)
                        {
                            // The collector loop further down keeps only elements whose integer id
                            // is in this list, and the list holds just the main element's id.
                            List<int> ids = new List<int>();
                            ids.Add(rexelem.Id.IntegerValue);
                            // Set from the first crossing curve that physically intersects the
                            // main element; it stays null if none do, which the check further down
                            // reports.
                            XYZ intersectpt = null;
                            IList<Element> bandPicks = new List<Element>();
                            autoForm.SetInfo("选择被选效方向风管、桥架或者水管:");
                            bandPicks = uiDoc.Selection.PickElementsByRectangle(new JalleNia.CloudFamily.Utils.FilterElement.MepCurveSelectionFilterHelp(), "选择被选效方向风管、桥架或者水管:");
                            //选择与主水管相交的风管，获取相交线的中心点作为圆梁的位置
                            foreach (Element cel in bandPicks)
                            {
                                if (RevitToolsHelp.IsElementIntersectsElement(cel, rexelem))
                                {
                                    Line cableLine = ((rexelem.Location as LocationCurve).Curve as Line);
                                    Line markLine = ((cel.Location as LocationCurve).Curve as Line);
                                    LineExtend le = new LineExtend(cableLine);
                                    intersectpt = le.IntersectionPoint(RevitToolsHelp.getIntersectLine(cableLine, markLine));
                                    break;
                                }
                            }

                            // intersectpt is not reset between iterations, so a value projected or
                            // replaced for one crossing curve is the starting point for the next.
                            foreach (Element elm in bandPicks)
                            {
                                if (elm == null)
                                {
                                    continue;
                                }
                                //被选物管最左边和最右边的两点距离及中点位置，作为圆梁的长，平铺在周围图示的地方
                                LineExtend lineElm = new LineExtend(((elm.Location as LocationCurve).Curve as Line));
                                FilteredElementCollector collector = new FilteredElementCollector(revitApp.ActiveUIDocument.Document);
                                // Gathers elements whose geometry intersects elm; elm itself is
                                // excluded from the results just below.
                                ElementIntersectsElementFilter elementFilter = new ElementIntersectsElementFilter(elm, false);
                                collector.WherePasses(elementFilter);
                                List<ElementId> eids = new List<ElementId>();
                                eids.Add(elm.Id);
                                collector.Excluding(eids);
                                Element secondElem = null;
                                // When the rectangle also caught the main element, secondElem
                                // stays null for that pass.
                                if (elm.Id != rexelem.Id)
                                {
                                    secondElem = rexelem;
                                }
                                //正向和侧向的高度或管径
                                double dialen = RevitToolsHelp.getDiameterOrHeight(secondElem);
                                double dialenWidth = RevitToolsHelp.getDiameterOrWitdh(secondElem);
                                double beamLen = RevitToolsHelp.getDiameterOrWitdh(secondElem) + RevitToolsHelp.getDiameterOrHeight(elm) * 2;
                                beamLen = dialenWidth + RevitToolsHelp.getDiameterOrHeight(elm) * 1.6;
                                // Keeps dialen unless it is not above 2.2 times elm's size; e.g.
                                // dialen 0.5 and elm height 0.3 gives 0.5 - 0.66 < 0, so dialen
                                // becomes 0.66.
                                dialen = dialen - RevitToolsHelp.getDiameterOrHeight(elm) * 2.2 > 0 ? dialen : RevitToolsHelp.getDiameterOrHeight(elm) * 2.2;   //梁最小间距
                                double intervalO = 0; //通过偏移测量平行的管道离主管道的最近距离上的偏移间距来判断横截管跟主管道的偏移
                                // A measured offset interval, when the helper finds one, replaces
                                // the size-based value.
                                if (pLayer.GetPointInterval(secondElem, elm, out intervalO, true))
                                {
                                    dialen = intervalO;
                                }
                                List<XYZ> lstXYZ = new List<XYZ>();
                                // Both this line and each collected line go through the same
                                // SetZeroLine conversion, so they are intersected on a common
                                // basis.
                                lineElm = CommonHelp.SetZeroLine(lineElm.Line);
                                foreach (Element em in collector)
                                {
                                    if (!ids.Contains(em.Id.IntegerValue))
                                    {
                                        continue;
                                    }
                                    if (em.Location is LocationCurve)
                                    {
                                        LineExtend ls = new LineExtend(((em.Location as LocationCurve).Curve as Line));
                                        ls = CommonHelp.SetZeroLine(ls.Line);
                                        XYZ pt = lineElm.IntersectionPoint(ls.Line);
                                        if (pt != null)
                                            lstXYZ.Add(pt);
                                    }
                                    else
                                    {
                                        // Elements without a curve location are read as point
                                        // locations and projected onto elm's line instead.
                                        XYZ pt = (em.Location as LocationPoint).Point;
                                        XYZ prjPt = lineElm.GetProject(pt);
                                        if (prjPt != null)
                                            lstXYZ.Add(prjPt);
                                    }
                                }
                                //如果有其他障碍物与顶视图中无法直接看到需要求解障碍物间的两两距离取和
                                if (lstXYZ.Count > 1)
                                {
                                    // With two or more points the beam spans the two farthest
                                    // ones; e.g. points 2 ft apart and elm height 0.5 ft give 2 +
                                    // 1.6 × 0.5 = 2.8 ft, and the beam centre moves to their
                                    // midpoint.
                                    List<XYZ> pts = CommonHelp.GetFarestTwoPoints(lstXYZ);
                                    if (pts.Count == 2)
                                    {
                                        beamLen = pts[0].DistanceTo(pts[1]) + 1.6 * RevitToolsHelp.getDiameterOrHeight(elm);
                                        intersectpt = (pts[0] + pts[1]) / 2;
                                    }
                                }

                                // Read again for every crossing curve, so values changed in the
                                // modeless form between picks are used.
                                autoForm.GetData();
                                double fixWidth = 0;
                                double outd = 0;
                                double drvAgl = 0;
                                double heightChao = 0;
                                IList<XYZ> workPlanePts = new List<XYZ>();
                                outd = autoForm.distance;
                                heightChao = outd;
                                drvAgl = autoForm.angle;
                                // The form's width is divided by 304.8 to turn millimetres into
                                // Revit's internal feet; 100 mm becomes about 0.328 ft.
                                fixWidth = autoForm.width / 304.8;
                                LineExtend le = new LineExtend(((elm.Location as LocationCurve).Curve as Line));
                                if (intersectpt == null)
                                {
                                    // Without a crossing point there is nothing to place, so this
                                    // curve is skipped and the loop moves to the next one.
                                    System.Windows.Forms.MessageBox.Show("无法建立圆梁，请重新选择被选效物：Fix");
                                    continue;
                                }
                                // The point is first moved onto this crossing curve, then given
                                // the curve's end-point elevation before the two work-plane points
                                // are laid out around it by fixWidth.
                                intersectpt = le.GetProject(intersectpt);
                                workPlanePts = le.GetLineXYZList(new XYZ(intersectpt.X, intersectpt.Y, le.EndPoint.Z), fixWidth);
                                // Both returned points must lie on the curve; otherwise the offset
                                // cannot be built and only a message is shown.
                                if (le.IsPointOnLine(workPlanePts.ElementAt(0)) && le.IsPointOnLine(workPlanePts.ElementAt(1)))
                                {
                                    // Each MEP type is routed to its own helper, but all take the
                                    // same start point, end point, height, angle and model choice.
                                    if (pLayer.IsEntityPipe(elm))
                                    {
                                        if (elm is Autodesk.Revit.DB.Plumbing.Pipe)
                                        {
                                            Autodesk.Revit.DB.Plumbing.Pipe p = elm as Autodesk.Revit.DB.Plumbing.Pipe;
                                            WELROREN.HVAC.PipeConnectHelp ph = new WELROREN.HVAC.PipeConnectHelp();
                                            ph.NewPipePIANYI(p, workPlanePts.ElementAt(0), workPlanePts.ElementAt(1), heightChao, drvAgl, FilterHelp.Model(autoForm.SJORPY, p), false, true);
                                        }
                                        else if (elm is Duct)
                                        {
                                            Duct p = elm as Duct;
                                            WELROREN.Utils.ConnectHelp.AlignmentMep ph = new WELROREN.Utils.ConnectHelp.AlignmentMep();
                                            ph.NewPipePIANYI(p, workPlanePts.ElementAt(0), workPlanePts.ElementAt(1), heightChao, drvAgl, FilterHelp.Model(autoForm.SJORPY, p), false);
                                        }
                                        else if (elm is Autodesk.Revit.DB.Electrical.Conduit)
                                        {
                                            Autodesk.Revit.DB.Electrical.Conduit p = elm as Autodesk.Revit.DB.Electrical.Conduit;
                                            WELROREN.Utils.ConnectHelp.HYCableTrayRoundBeam ph = new WELROREN.Utils.ConnectHelp.HYCableTrayRoundBeam();
                                            ph.NewPipePIANYI(p, workPlanePts.ElementAt(0), workPlanePts.ElementAt(1), heightChao, drvAgl, FilterHelp.Model(autoForm.SJORPY, p), false);
                                        }
                                        else if (elm is Autodesk.Revit.DB.Electrical.CableTray)
                                        {
                                            Autodesk.Revit.DB.Electrical.CableTray p = elm as Autodesk.Revit.DB.Electrical.CableTray;
                                            WELROREN.Utils.ConnectHelp.HYCableTrayRoundBeam ph = new WELROREN.Utils.ConnectHelp.HYCableTrayRoundBeam();
                                            ph.NewPipePIANYI(p, workPlanePts.ElementAt(0), workPlanePts.ElementAt(1), heightChao, drvAgl, FilterHelp.Model(autoForm.SJORPY, p), false);
                                        }
                                    }
                                    else
                                    {
                                        // An element the pipe check rejects stops the remaining
                                        // crossing curves of this round; the round's transaction
                                        // is still committed.
                                        System.Windows.Forms.MessageBox.Show("请选择正确的被选效物体，如水管、风管、桥架等......");
                                        break;
                                    }
                                }
                                else
                                {
                                    System.Windows.Forms.MessageBox.Show("无法建立圆梁，请重新选择被选效物：Fix");
                                }
                            }
                        }
                        else
                        {
                            System.Windows.Forms.MessageBox.Show("Please pick a window!");
                        }
                        // Commits everything placed in this pick round as one step inside the
                        // group.
                        tran.Commit();
                    }
                    catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                    {
                        // Esc during either pick lands here; a transaction left open from the
                        // rectangle pick is rolled back so that round adds nothing.
                        if (tran != null && TransactionStatus.Started == tran.GetStatus())
                        {
                            tran.RollBack();
                        }
                        // Status 0 ends the session: the group is committed, the form closes, and
                        // control falls through to the break below.
                        if (autoForm.status == 0)
                        {
                            trans.Commit();
                            autoForm.Close();
                        }
                        if (autoForm.status == 1)
                        {
                            autoForm.status = 0;
                            // Status 1 triggers an undo/redo call through the Revit UI framework,
                            // then resets to 0 and resumes picking.
                            UIFrameworkServices.QuickAccessToolBarService.performMultipleUndoRedoOperations(true, 1);
                            continue;
                        }
                        else if (autoForm.status == 2)
                        {
                            // Status 2 discards every round committed in the group so far and
                            // starts a fresh group for further picks.
                            trans.RollBack();
                            trans.Start();
                            autoForm.status = 0;
                            continue;
                        }
                        else if (autoForm.status == 3)
                        {
                            // Status 3 just resets and resumes picking with nothing undone.
                            autoForm.status = 0;
                            continue;
                        }
                        break;
                    }
                }
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                // Cancels end the session without a message; the finally block still runs.
                return;
            }
            catch (Exception ex)
            {
                // Any other exception is shown to the user and ends the session; the finally block
                // still tidies up.
                System.Windows.Forms.MessageBox.Show(ex.Message);
                return;
            }
            finally
            {
                // Rolls back a per-pick transaction left open by an exception, so only committed
                // rounds remain.
                if (tran != null && TransactionStatus.Started == tran.GetStatus())
                {
                    tran.RollBack();
                }
                // Skipped when status 0 has already committed the group; otherwise committed
                // rounds are kept.
                if (trans.HasStarted())
                {
                    trans.Commit();
                }
                // Prevents closing the form a second time after status 0 has closed it.
                if (!autoForm.IsDisposed)
                {
                    autoForm.Close();
                }
            }
        }
    }
}
