/*
 * Runs a loop that lets the user pick ducts, pipes, conduits or cable trays and then two points,
 * and pushes the picked elements according to those points. The constructor caches the active UI
 * document, document and selection, and Excute drives the loop. Each round's PushElements work
 * sits in its own transaction, all inside one transaction group. The modeless form's status value,
 * read when a pick is cancelled, decides whether the group is committed, rolled back or kept open.
 * PickLine uses a jig to get a second point and draws it as a detail curve.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using WELROREN.Command.FormCmd;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Utils.FilterElement;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using MepCurveHelp = JalleNia.CloudFamily.Utils.MepCurveHelp;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Exceptions;
using System.Windows.Forms;
using UIFrameworkServices;

namespace WELROREN.Command.LJLogic
{
    public class LogicRoundBeamUseHand
    {
        private UIApplication uiApp;

        private UIDocument uidoc;
        private Document doc;
        private Selection selection;

        /// <summary>
        /// The UIApplication must have an active document, since its document and selection are
        /// read here once and reused for every pick.
        /// </summary>
        public LogicRoundBeamUseHand(UIApplication cuiApp)
        {
            uiApp = cuiApp;
            uidoc = uiApp.ActiveUIDocument;
            doc = uidoc.Document;
            selection = uidoc.Selection;
        }
        
        /// <summary>
        /// The loop ends only through a cancelled pick that the form status does not turn into a
        /// continue, or through any other exception, which commits the group and closes the form.
        /// </summary>
        public void Excute(WELROREN.Units.WindowHandle wndRevit)
        {
            var TypeCur = new MepCurveSelectionFilterHelp();
            // The group gathers every round's transaction, so one rollback can undo all the pushes
            // made since it was last started.
            TransactionGroup _tggroup = new TransactionGroup(doc);

            var form = new FormRoundBeamUseHand();
            form.Show(wndRevit);
            _tggroup.Start();
            while (true)
            {
                // Clearing the selection before each round keeps the last round's elements from
                // showing as preselected.
                selection.SetElementIds(new List<ElementId>());
                // The form's settings are read again each round, so changes made between picks
                // apply to the next push.
                form.GetData();
                Transaction trans = new Transaction(doc, "平推管线");
                try
                {
                    IList<Element> elements = new List<Element>();
                    if (form.IsRect)
                    {
                        // Both pick modes pass the same filter, so only elements it accepts can be
                        // picked.
                        elements = selection.PickElementsByRectangle(TypeCur, "框选风管和管道");
                    }
                    else
                    {
                        IList<Reference> references = uiApp.ActiveUIDocument.Selection.PickObjects(Autodesk.Revit.UI.Selection.ObjectType.Element, TypeCur, "点选风管和管道");
                        foreach (Reference item in references)
                        {
                            elements.Add(doc.GetElement(item));
                        }
                    }
                    if (elements.Count() == 0)
                    {
                        System.Windows.MessageBox.Show("未选择管道");
                        // An empty pick restarts the loop without asking for points.
                        continue;
                    }
                    form.SetInformation("拾取平推方向第一点");
                    //先选取一个点
                    XYZ xyz1 = uidoc.Selection.PickPoint("拾取平推方向第一点");
                    form.SetInformation("拾取平推方向第二点");
                    XYZ xyz2 = uidoc.Selection.PickPoint("拾取平推方向第二点");
                    PushElements(form, elements, xyz1, xyz2);
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    // A cancel with status 0 commits the group and closes the form, then falls
                    // through the other checks to the break below.
                    if (form.status == 0)
                    {
                        _tggroup.Commit();
                        form.Close();
                    }
                    if (form.status == 1)
                    {
                        form.status = 0;
                        // Status 1 undoes one operation through the quick access toolbar service,
                        // resets the status and keeps picking.
                        QuickAccessToolBarService.performMultipleUndoRedoOperations(true, 1);
                        continue;
                    }
                    if (form.status == 2)
                    {
                        // Status 2 discards every push in the group, then starts a new group so
                        // later rounds still have one to join.
                        _tggroup.RollBack();
                        _tggroup.Start();
                        form.status = 0;
                        continue;
                    }
                    if (form.status == 3)
                    {
                        form.status = 0;
                        continue;
                    }
                    // Any status other than 1, 2 or 3 leaves the loop here. For values other than
                    // 0 this happens without committing or rolling back the group.
                    break;
                }
                catch (Exception)
                {
                    _tggroup.Commit();
                    form.Close();
                    return;
                }
            }
        }

        /// <summary>
        /// The jig returns null when no end point is picked, and any exception also yields null.
        /// The returned segment runs from the given point to the picked end point. The created
        /// detail curve reaches the caller through newElement.
        /// </summary>
        private LineExtend PickLine(WELROREN.Command.FormCmd.FormRoundBeamUseHand form, string s, ref Element newElement, XYZ point)
        {
            try
            {
                TelviNex.XLineJig jig = new TelviNex.XLineJig(uidoc, form);
                jig.SetPromptState("", false, true);
                jig.DrawSize = true;
                XYZ xyz = point;
                xyz = jig.PickEndPoint(point, s);
                if (xyz == null)
                {
                    jig.Dispose();
                    return null;
                }
                // A SubTransaction needs an open transaction, so this must be called while one is
                // running. If creating the curve fails, only the curve is rolled back and the
                // segment is still returned.
                SubTransaction trans = new SubTransaction(uidoc.Document);
                try
                {
                    trans.Start();
                    var line = Line.CreateBound(point, xyz);
                    newElement = uidoc.Document.Create.NewDetailCurve(uidoc.ActiveView, (Curve)line); ;
                    trans.Commit();
                }
                catch (Exception) { trans.RollBack(); }
                jig.Dispose();
                return new LineExtend(point, xyz);
            }
            catch
            {
                return null;
            }

        }

        /// <summary>
        /// All elements are moved in one transaction. An exception from any element, including a
        /// null from the LocationCurve cast, rolls back every move in the call. When pipV1 is
        /// given, lineExtend must also be given, because its direction is read.
        /// </summary>
        private void PushElements(WELROREN.Command.FormCmd.FormRoundBeamUseHand form,IList<Element> elements, XYZ xyz1, XYZ xyz2,LineExtend pipV1=null,LineExtend lineExtend=null )
        {
            FilterHelp filter = new FilterHelp();
            Transaction trans = new Transaction(doc, "平推管线");
            try
            {
                if (pipV1 != null)//以参考线上的第一个点作为圆心点，用于风管中心线的距离
                {
                    // The reference line is reset by SetZeroLine and made unbounded, so it can be
                    // intersected with each element's line wherever they meet.
                    pipV1 = CommonHelp.SetZeroLine(pipV1.Line);
                    pipV1.MakeUnBound();
                }

                // The picked points are kept apart because xyz1 and xyz2 are overwritten for each
                // element.
                XYZ pickedXyz1 = xyz1;
                XYZ pickedXyz2 = xyz2;
                trans.Start();
                foreach (var element in elements)
                {
                    var element_locationCurve = (element.Location as LocationCurve);
                    LineExtend lineExtend_ = new MepCurveHelp.LineExtend(element_locationCurve.Curve.GetEndPoint(0), element_locationCurve.Curve.GetEndPoint(1));
                    if(pipV1 != null)
                    {
                        lineExtend_ = CommonHelp.SetZeroLine(lineExtend_.Line);

                        xyz1 = lineExtend_.IntersectionPoint(pipV1.Line);
                        var direction = lineExtend.Normalize;
                        // The target point lies the form's width along lineExtend's direction.
                        // Dividing by 304.8 turns millimetres into feet, Revit's internal length
                        // unit, so a width of 304.8 gives a 1 foot offset.
                        xyz2 = xyz1 + direction * (form.width / 304.8);
                    }
                    else
                    {
                        // Without a reference line, both picked points are projected onto this
                        // element's own line. Each element therefore gets its own pair of points
                        // on its own axis.
                        xyz1 = lineExtend_.GetProject(pickedXyz1);
                        xyz2 = lineExtend_.GetProject(pickedXyz2);
                    }
                    
                    // Elements the filter refuses are skipped. Elements of any other type pass
                    // through without change.
                    if (filter.CanMove(element))
                    {
                        if (element is Pipe)
                        {
                            filter.MovePipe(element, form, doc, xyz1, xyz2);
                        }
                        else if (element is Duct)
                        {
                            filter.MoveDuct(element, form, doc, xyz1, xyz2);
                        }
                        else if (element is Conduit)
                        {
                            filter.MoveConduit(element, form, doc, xyz1, xyz2);
                        }
                        else if (element is CableTray)
                        {
                            filter.MoveCableTray(element, form, doc, xyz1, xyz2);
                        }
                    }
                    else
                        continue;
                }
                trans.Commit();
            }
            catch
            {
                trans.RollBack();
            }
        }
    }
}
