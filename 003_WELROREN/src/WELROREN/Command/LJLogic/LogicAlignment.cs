/*
 * Runs an interactive Revit command: the user picks a pipe, duct, cable tray or conduit as the
 * reference, then picks another element of that kind, and the second element is moved into
 * alignment at the top, middle, bottom or side. Excute keeps a modeless FormPipeAlignMent open and
 * reads its settings each round. It dispatches by element class to AlignPipe, AlignDuct or
 * AlignCableTray. Each of these first calls ShowTopOrLowHeight, then moves elements through
 * AlignmentMep helpers or through AlignElementV and AlignCableTrayH, which build a translation
 * vector for ElementTransformUtils.MoveElements. One round's edits share a transaction inside a
 * session-long transaction group, and the form's status, read when a pick is cancelled, decides
 * what is kept and whether to go on.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using WELROREN.Command.FormCmd;
using WELROREN.Units;
using WELROREN.Utils.ConnectHelp;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Utils.FilterElement;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using QQMessageBoxs;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using UIFrameworkServices;

namespace WELROREN.Command.LJLogic
{
    /// <summary>
    /// One instance runs one Excute session, and every private method edits doc, the model behind
    /// the UI document given to the constructor.
    /// </summary>
    public class LogicAlignment
    {
        /// <summary>
        /// The UI document, its model and its selection are captured once; the Align methods read
        /// uiDoc.Document and uiDoc.Selection into locals again, which refer to the same objects.
        /// </summary>
        UIDocument uiDoc;
        Document doc;
        Autodesk.Revit.UI.Selection.Selection sel;
        /// <summary>
        /// 构造函数
        /// </summary>
        public LogicAlignment(UIDocument muiDoc)
        {

            uiDoc = muiDoc;
            doc = uiDoc.Document;
            sel = uiDoc.Selection;
        }
        /// <summary>
        /// 执行函数
        /// </summary>
        /// <param name="wndRevit"></param>
        public void Excute(WindowHandle wndRevit)
        {
            var reference = default(Reference);
            // The group spans every round of the loop, so all alignments made while the form is
            // open can be kept or rolled back together.
            TransactionGroup groupTran = new TransactionGroup(doc);
            var frm1 = new FormPipeAlignMent(doc);
            // Show, unlike ShowDialog, leaves the form usable while Revit waits for picks, so its
            // settings and status can change between rounds.
            frm1.Show(wndRevit);
            groupTran.Start();
            while (true)
            {
                // Clearing the selection at the start of each round means nothing from the
                // previous round is still selected when the next pick begins.
                sel.SetElementIds(new List<ElementId>());
                // One transaction per round: every move of that round, including the height change
                // made in a sub-transaction, is committed or rolled back with it.
                Transaction tran = new Transaction(doc, $"多管对齐");
                tran.Start();
                try
                {
                    ISelectionFilter f1 = new MepCurveSelectionFilterHelp();
                    ISelectionFilter f2 = new MepCurveVerSelectionFilterHelp();
                    // Settings are read again each round, so a change on the form applies from the
                    // next pick on.
                    FormInfo myInfo = frm1.GetFormInfo();

                    // IsH chooses both the filter for the first pick (f1 or f2) and the flag
                    // passed to the handler; the picked element's class then picks the handler,
                    // and an element of none of these classes is left as it is, though the round
                    // still commits and reports completion.
                    if (myInfo.IsH == true)
                    {
                        reference = sel.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, f1, "基于其中一根管道选择对齐");
                        var ele = doc.GetElement(reference);
                        if (ele is Pipe)
                        {
                            AlignPipe(reference, frm1, myInfo, true);
                        }
                        if (ele is Duct)
                        {
                            AlignDuct(reference, frm1, myInfo, true);
                        }

                        if (ele is CableTray || ele is Conduit)
                        {
                            AlignCableTray(reference, frm1, myInfo, true);

                        }



                    }
                    else
                    {
                        reference = sel.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, f2, "基于其中一根管道选择对齐");
                        var ele = doc.GetElement(reference);
                        if (ele is Pipe)
                        {
                            AlignPipe(reference, frm1, myInfo, false);
                        }
                        if (ele is Duct)
                        {
                            AlignDuct(reference, frm1, myInfo, false);
                        }

                        if (ele is CableTray || ele is Conduit)
                        {
                            AlignCableTray(reference, frm1, myInfo, false);
                        }
                    }

                    tran.Commit();

                    QQMessageBox qQMessageBox = new QQMessageBox("对齐完成", false);
                    qQMessageBox.ShowDialog();
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    // A cancelled pick still commits this round's transaction, so a height change
                    // already made by ShowTopOrLowHeight stays; the form's status then decides
                    // what follows.
                    tran.Commit();
                    // Status 0 commits the group and closes the form; because 0 is not 3, the
                    // final else is then reached and the command returns.
                    if (frm1.status == 0)
                    {
                        groupTran.Commit();
                        frm1.Close();

                    }
                    if (frm1.status == 1)
                    {
                        // Status 1 resets the status to 0, calls the toolbar service's undo/redo
                        // routine with true and 1, and loops for the next pick.
                        frm1.status = 0;
                        QuickAccessToolBarService.performMultipleUndoRedoOperations(true, 1);

                        continue;
                    }
                    if (frm1.status == 2)
                    {

                        // Status 2 discards everything done since the group last started and
                        // starts it again, so the session goes on from the model as it was then.
                        groupTran.RollBack();
                        groupTran.Start();
                        frm1.status = 0;
                        continue;
                    }
                    if (frm1.status == 3)
                    {

                        // Status 3 only resets the status and loops; a status outside 0 to 3 also
                        // returns.
                        frm1.status = 0;
                        continue;
                    }
                    else
                    {
                        return;
                    }
                }
                catch (Exception)
                {

                    // Any other failure rolls back only this round, and the loop continues with a
                    // fresh pick.
                    tran.RollBack();
                }

            }

        }
        /// <summary>
        /// 管高度置顶或者置底
        /// </summary>
        /// <param name="reference"></param>
        /// <param name="formInfo"></param>
        private void ShowTopOrLowHeight(Reference reference, FormInfo formInfo)
        {
            // When IsAuto is false, the reference element is first moved vertically so that its
            // higher endpoint lands at dLevel plus nOffset, with nOffset divided by 304.8 to turn
            // millimetres into feet; for example, dLevel 10 and nOffset 609.6 give dZ 12.
            if (formInfo.IsAuto == false)
            {
                var dLevel = formInfo.dLevel;
                var nOffset = formInfo.nOffset;
                // A sub-transaction can only start while the caller's transaction is open; Excute
                // opens that transaction before any handler runs.
                var subtran = new SubTransaction(doc);
                subtran.Start();
                var ele = doc.GetElement(reference);
                var line = new LineExtend((ele.Location as LocationCurve).Curve as Line);
                double dZ = dLevel + nOffset / 304.8;
                XYZ Pt1 = line.StartPoint;
                // Only the higher endpoint is brought to dZ and the whole element moves by the
                // same vector, so a sloped element keeps its slope and its lower end ends up below
                // dZ.
                if (line.EndPoint.Z > line.StartPoint.Z)
                {
                    Pt1 = line.EndPoint;
                }

                XYZ OPt1 = CommonHelp.SetZValue(Pt1, dZ);
                XYZ vector1 = OPt1 - Pt1;

                ICollection<ElementId> ids = new List<ElementId>();
                ids.Add(ele.Id);
                ElementTransformUtils.MoveElements(doc, ids, vector1);
                subtran.Commit();
            }
        }

        /// <summary>
        /// 竖直对齐
        /// </summary>
        /// <param name="ele1"></param>
        /// <param name="ele2"></param>
        private void AlignElementV(Element ele1, Element ele2, string Type)
        {
            // ele1 is the reference and only ele2 is moved; both must have a LocationCurve that is
            // a straight line.
            var line1 = new LineExtend((ele1.Location as LocationCurve).Curve as Line);
            var line2 = new LineExtend((ele2.Location as LocationCurve).Curve as Line);

            // p1 and p2 are the higher endpoints. p1ss and p2ss are the lower endpoints.
            var p1 = line1.StartPoint;
            var p1ss = line1.EndPoint;
            if (line1.EndPoint.Z > line1.StartPoint.Z)
            {
                p1 = line1.EndPoint;
                p1ss = line1.StartPoint;
            }

            var MidPt1 = line1.MidPoint;
            var p2 = line2.StartPoint;
            var p2ss = line2.EndPoint;
            if (line2.EndPoint.Z > line2.StartPoint.Z)
            {
                p2 = line2.EndPoint;
                p2ss = line2.StartPoint;
            }

            var MidPt2 = line2.MidPoint;

            // The default p1 - p2 is used only when Type matches none of the four cases, and it
            // moves ele2's higher end onto ele1's higher end.
            XYZ vector1 = p1 - p2;
            switch (Type)
            {
                case "TopAlign":

                    // TopAlign levels the higher ends with a vertical shift; for example, p1.Z 3.0
                    // and p2.Z 2.5 give a vector of (0, 0, 0.5). MidAlign and LowAlign do the same
                    // with the midpoints and the lower ends.
                    vector1 = CommonHelp.SetZValue(p2, p1.Z) - p2;
                    break;
                case "MidAlign":

                    vector1 = CommonHelp.SetZValue(MidPt2, MidPt1.Z) - MidPt2;
                    break;
                case "LowAlign":

                    vector1 = CommonHelp.SetZValue(p2ss, p1ss.Z) - p2ss;
                    break;
                // AlignSide projects MidPt2 onto line1 made unbounded and moves ele2 toward that
                // foot by the distance less ele1's GetOffsetH value, so ele2 stops that far from
                // ele1's axis; for example, a distance of 2.0 and an offset of 0.5 give a move of
                // 1.5. A distance below the offset gives a negative length, which moves ele2 away.
                case "AlignSide":
                    var offset11 = CommonHelp.GetOffsetH(ele1);
                    line1.MakeUnBound();
                    var lastPt1 = line1.GetProject(MidPt2);
                    var v1 = (lastPt1 - MidPt2).Normalize();
                    var extendPt1 = MidPt2 + v1 * (lastPt1.DistanceTo(MidPt2) - offset11);
                    vector1 = extendPt1 - MidPt2;
                    break;
            }

            ICollection<ElementId> ids = new List<ElementId>();
            ids.Add(ele2.Id);
            ElementTransformUtils.MoveElements(doc, ids, vector1);


        }
        /// <summary>
        /// 水平对齐线管
        /// </summary>
        /// <param name="ele1"></param>
        /// <param name="ele2"></param>
        private void AlignCableTrayH(Element ele1, Element ele2, string Type)
        {
            // Heights here are taken at each line's start point, not at its higher or lower end.
            var line1 = new LineExtend((ele1.Location as LocationCurve).Curve as Line);
            var line2 = new LineExtend((ele2.Location as LocationCurve).Curve as Line);
            var p1 = line1.StartPoint;
            var p1ss = line1.StartPoint;
            var MidPt1 = line1.MidPoint;
            var p2 = line2.StartPoint;
            var p2ss = line2.StartPoint;

            var MidPt2 = line2.MidPoint;

            XYZ vector1 = p1 - p2;
            // The top and bottom modes shift by ele1's GetOffsetS value, which falls back to
            // GetOffsetH for a duct whose value is 0; for example, p1.Z 3.0 and an offset of 0.25
            // put ele2's start at 3.25 for TopAlign and at 2.75 for LowAlign.
            double offset = CommonHelp.GetOffsetS(ele1);
            if (ele1 is Duct && offset == 0)
            {
                offset = CommonHelp.GetOffsetH(ele1);
            }
            switch (Type)
            {
                case "TopAlign":

                    vector1 = CommonHelp.SetZValue(p2, p1.Z + offset) - p2;
                    break;
                case "MidAlign":

                    vector1 = CommonHelp.SetZValue(p2, p1.Z) - p2;
                    break;
                case "LowAlign":
                    vector1 = CommonHelp.SetZValue(p2, p1.Z - offset) - p2;
                    break;
                case "AlignSide":
                    var offset11 = CommonHelp.GetOffsetH(ele1);
                    line1.MakeUnBound();
                    var lastPt1 = line1.GetProject(MidPt2);
                    // Unlike AlignElementV, the direction is flattened to MidPt2's height, so the
                    // move is horizontal, while its length still comes from the full 3D distance
                    // to the projected point.
                    var v1 = (CommonHelp.SetZValue(lastPt1, MidPt2.Z) - MidPt2).Normalize();
                    var extendPt1 = MidPt2 + v1 * (lastPt1.DistanceTo(MidPt2) - offset11);
                    vector1 = extendPt1 - MidPt2;
                    break;
            }

            ICollection<ElementId> ids = new List<ElementId>();
            ids.Add(ele2.Id);
            ElementTransformUtils.MoveElements(doc, ids, vector1);
        }
        /// <summary>
        /// 对齐管道
        /// </summary>
        /// <param name="reference"></param>
        /// <param name="frm1"></param>
        /// <param name="formInfo"></param>
        /// <param name="isH"></param>
        private void AlignPipe(Reference reference, FormPipeAlignMent frm1, FormInfo formInfo, bool isH = true)
        {
            //设置高度
            ShowTopOrLowHeight(reference, formInfo);
            var doc = uiDoc.Document;

            var sel1 = uiDoc.Selection;
            var r1 = reference;
            if (isH)
            {
                ISelectionFilter f1 = new HengPipeSelectionFilter();
                // Outside AlignSide, the reference pipe and a second pipe accepted by
                // HengPipeSelectionFilter go to PipeAlignments, with the mode translated by
                // PipeStyle; a false return is reported to the user as a missing slope parameter.
                if (frm1.GetSelectInfoType() != "AlignSide")
                {

                    var master_pipe = doc.GetElement(r1) as Pipe;
                    r1 = sel1.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, f1, "连续选择对齐的管道");
                    Pipe p2 = doc.GetElement(r1) as Pipe;
                    AlignmentMep align = new AlignmentMep();
                    if (!align.PipeAlignments(master_pipe, p2, PipeStyle(frm1.GetSelectInfoType())))
                    {
                        MessageBox.Show("文件中无坡度参数，请添加", "添加坡度参数", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }

                // In AlignSide the roles are swapped: the pipe from the first pick supplies
                // line11, and the second pick, prompted as the reference, becomes master_pipe.
                if (frm1.GetSelectInfoType() == "AlignSide")
                {
                    Pipe master_pipe = null;
                    XYZ p1 = null;
                    // The pick point on each pipe goes to PipeExtend together with the pipe, and
                    // PipeExtend builds that pipe's reference line.
                    var p = r1.GlobalPoint;
                    //第一根线管
                    var ele1 = doc.GetElement(r1) as Pipe;
                    PipeExtend<Pipe> extend11 = new PipeExtend<Pipe>(ele1, p);
                    //当前线管中心线
                    Line line11 = extend11.getPipingReferenceLine();

                    //选择参照对齐线管
                    r1 = sel1.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, f1, "选择参照线");
                    master_pipe = doc.GetElement(r1) as Pipe;

                    p1 = r1.GlobalPoint;
                    PipeExtend<Pipe> extend = new PipeExtend<Pipe>(master_pipe, p1);
                    //参照对齐线管
                    Line line = extend.getPipingReferenceLine();
                    LineExtend lineextend = new LineExtend(line11);

                    p1 = line.GetEndPoint(0);
                    // Only lines parallel within a 0.0001 tolerance are aligned;
                    // PipeAlignmentReference receives the first pipe's line, the second pipe, and
                    // the start point of the second pipe's line.
                    if (lineextend.IsParallel(line, 0.0001))
                    {
                        AlignmentMep aling = new AlignmentMep();
                       
                        aling.PipeAlignmentReference(line11, master_pipe, p1);
                    }
                    else
                    {
                        MessageBox.Show("管道并不平行，请选择平行管道", "添加坡度参数", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
            else
            {
                // This branch always calls PipeAlignments, so AlignSide gets no separate handling
                // here, and its mode string reaches PipeAlignments unchanged.
                ISelectionFilter f1 = new RiserPipeSelectionFilter();
                var master_pipe = doc.GetElement(r1) as Pipe;
                r1 = sel1.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, f1, "连续选择对齐的管道");
                Pipe p2 = doc.GetElement(r1) as Pipe;
                AlignmentMep align = new AlignmentMep();
                if (!align.PipeAlignments(master_pipe, p2, PipeStyle(frm1.GetSelectInfoType())))
                {
                    MessageBox.Show("文件中无坡度参数，请添加", "添加坡度参数", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// AlignmentMep.PipeAlignments names the modes 顶部对齐, 中心对齐 and 底部对齐; any other
        /// mode is passed on unchanged.
        /// </summary>
        private static string PipeStyle(string type)
        {
            return type == "TopAlign" ? "顶部对齐" : type == "MidAlign" ? "中心对齐" : type == "LowAlign" ? "底部对齐" : type;
        }

        /// <summary>
        /// 对齐风管
        /// </summary>
        /// <param name="reference"></param>
        /// <param name="frm1"></param>
        /// <param name="formInfo"></param>
        /// <param name="isH"></param>
        private void AlignDuct(Reference reference, FormPipeAlignMent frm1, FormInfo formInfo, bool isH = true)
        {
            //设置高度
            ShowTopOrLowHeight(reference, formInfo);


            var doc = uiDoc.Document;

            var sel1 = uiDoc.Selection;
            var r1 = reference;
            // The duct under the first pick is the master; its pick point p is used only by the
            // AlignSide case.
            var master_duct = doc.GetElement(r1) as Duct;

            var p = r1.GlobalPoint;

            if (isH)
            {


                IList<Element> bendIds = new List<Element>();
                Outline outlineduct = null;
                AlignmentMep Alignment = new AlignmentMep();
                string type = frm1.GetSelectInfoType();
                List<Duct> list = new List<Duct>();

                // The three height modes follow one pattern. SelectDuctAlignDucts fills in the
                // duct to move and a point on it by ref. GetDuctOffset reads the master's offset
                // for mode 1, 2 or 3 (top, middle or bottom). AlignBranchDucts then moves the
                // picked duct using the same mode number.
                switch (type)
                {
                    case "TopAlign":
                        Duct dr3 = null;
                        XYZ dp3 = null;
                        //判断选择的是否是水平风管并选择调整的风管
                        Alignment.SelectDuctAlignDucts(uiDoc, master_duct, ref dr3, ref dp3);
                        var offsetCenter = RevitToolsHelp.GetDuctOffset(master_duct, 1);

                        //水平风管中线竖直对齐
                        Alignment.AlignBranchDucts(doc, dr3, dp3, 1, offsetCenter, ref bendIds, outlineduct);
                        break;
                    case "MidAlign":
                        Duct dr1 = null;
                        XYZ dp1 = null;
                        //判断选择的是否是水平风管并选择调整的风管
                        Alignment.SelectDuctAlignDucts(uiDoc, master_duct, ref dr1, ref dp1);
                        var offset1 = RevitToolsHelp.GetDuctOffset(master_duct, 2);

                        //水平风管中线竖直对齐
                        Alignment.AlignBranchDucts(doc, dr1, dp1, 2, offset1, ref bendIds);
                        break;
                    case "LowAlign":
                        Duct dr2 = null;
                        XYZ dp2 = null;
                        //判断选择的是否是水平风管并选择调整的风管
                        Alignment.SelectDuctAlignDucts(uiDoc, master_duct, ref dr2, ref dp2);
                        var offsetLow = RevitToolsHelp.GetDuctOffset(master_duct, 3);

                        //水平风管中线竖直对齐
                        Alignment.AlignBranchDucts(doc, dr2, dp2, 3, offsetLow, ref bendIds);
                        break;
                    case "AlignSide":
                        LineExtend line = null;

                        XYZ newp = null;

                        //获取要调整的风管
                        dr3 = null; dp3 = null;
                        // AlignSide has SelectAlignSideDucts fill in a line, the duct to move, a
                        // point on it and a further point newp by ref; the duct, newp and the line
                        // then go to AlignBranchDuctsToLine.
                        bool result = Alignment.SelectAlignSideDucts(uiDoc, ref line, p, master_duct, ref dr3, ref dp3, ref newp);

                        Alignment.AlignBranchDuctsToLine(dr3, newp, line, ref bendIds);
                        break;
                }

            }
            else
            {
                // In this branch, any duct accepted by DuctOnlySelectionFilterHelp can be picked,
                // and AlignElementV moves it relative to the master by the form's mode.
                ISelectionFilter f1 = new DuctOnlySelectionFilterHelp();
                var s = "请选择对齐的风管";

                r1 = sel1.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, f1, s);

                var master_pipe = doc.GetElement(r1) as Duct;
                string type = frm1.GetSelectInfoType();
                AlignElementV(master_duct, master_pipe, type);
            }
        }

        /// <summary>
        /// 对齐线管
        /// </summary>
        /// <param name="reference"></param>
        /// <param name="frm1"></param>
        /// <param name="formInfo"></param>
        /// <param name="isH"></param>
        private void AlignCableTray(Reference reference, FormPipeAlignMent frm1, FormInfo formInfo, bool isH = true)
        {
            ShowTopOrLowHeight(reference, formInfo);

            // f1 is used for the second pick when the master is a cable tray, and f2 when it is a
            // conduit.
            ISelectionFilter f1 = new CableTraySelectionFilterHelp();
            ISelectionFilter f2 = new ConduitSelectionFilterHelp();
            var r1 = reference;
            var master_pipe = doc.GetElement(r1);
            var p = r1.GlobalPoint;
            var slave_pipe = master_pipe;
            if (master_pipe is CableTray)
            {
                var mtray = master_pipe as CableTray;
                LineExtend line1 = new LineExtend((mtray.Location as LocationCurve).Curve as Line);
                LineExtend line2 = new LineExtend((slave_pipe.Location as LocationCurve).Curve as Line);
            }
            if (master_pipe is Conduit)
            {
                var mtray = master_pipe as Conduit;
                LineExtend line1 = new LineExtend((mtray.Location as LocationCurve).Curve as Line);
                LineExtend line2 = new LineExtend((slave_pipe.Location as LocationCurve).Curve as Line);
            }



            // Each branch picks the second element and passes the mode string unchanged to
            // AlignCableTrayH or AlignElementV; a master of neither class leads to no pick and no
            // move.
            if (isH)
            {
                if (master_pipe is CableTray)
                {
                    var mtray = master_pipe as CableTray;
                    r1 = sel.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, f1, "请选择第二根线管");
                    slave_pipe = doc.GetElement(r1);
                    string type1 = frm1.GetSelectInfoType();
                    AlignCableTrayH(mtray, slave_pipe, type1);


                }

                //Conduit导线管对齐
                if (master_pipe is Conduit)
                {
                    var mtray = master_pipe as Conduit;
                    r1 = sel.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, f2, "请选择第二根线管");
                    slave_pipe = doc.GetElement(r1);
                    string type1 = frm1.GetSelectInfoType();
                    AlignCableTrayH(mtray, slave_pipe, type1);



                }
            }
            else
            {

                if (master_pipe is CableTray)
                {
                    var mtray = master_pipe as CableTray;
                    r1 = sel.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, f1, "请选择第二根线管");
                    slave_pipe = doc.GetElement(r1);
                    string type2 = frm1.GetSelectInfoType();
                    AlignElementV(mtray, slave_pipe, type2);
                }
                if (master_pipe is Conduit)
                {
                    var mtray = master_pipe as Conduit;
                    r1 = sel.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, f2, "请选择第二根线管");
                    slave_pipe = doc.GetElement(r1);
                    string type2 = frm1.GetSelectInfoType();
                    AlignElementV(mtray, slave_pipe, type2);
                }

            }
        }
    }
}
