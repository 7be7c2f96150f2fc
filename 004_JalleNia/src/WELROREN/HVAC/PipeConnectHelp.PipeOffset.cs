/*
 * Splits pipes at picked points and moves the run between them aside by an offset, then joins it
 * back with two new short pipes. Both NewPipePIANYI overloads follow the same path. They check the
 * offset against three pipe diameters and pick a move direction, either a horizontal side vector
 * from the pipe or ±Z in relative mode. They cut with PipeExtend.Separate, move the inner pieces,
 * build the linking pipes square or leaned by the given angle, and join everything with
 * ConnectPipes. Each call does its model edits inside its own SubTransaction, which is closed
 * through EndSubTransaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace WELROREN.HVAC
{
    // 类名：PipeConnectHelp
    // 功能：处理管道连接、分割与延伸的辅助操作
    // 全名：PipeConnectHelp
    // 命名空间：WELROREN.HVAC
    public partial class PipeConnectHelp
    {
        /// <summary>
        /// Offsets the stretch between two pipes, one break point on each. pipe is cut at the
        /// projection of xyz1 and pipe2 at the projection of xyz2. The two inner pieces, the ones
        /// nearer the other break point, are moved together by the offset, and each is linked back
        /// to its outer piece by a new pipe. The method returns nothing, and every early exit only
        /// shows a message.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void NewPipePIANYI(Pipe pipe, XYZ xyz1, Pipe pipe2, XYZ xyz2, double distance, double angle, string model, bool bIsSJPY = true)
        {
            Document document = pipe.Document;
            // Created here but started only after all input checks, so the early returns above the
            // try leave it unstarted.
            Autodesk.Revit.DB.SubTransaction trans = new Autodesk.Revit.DB.SubTransaction(document);
            XYZ xYZ = XYZ.Zero;
            if (model == "UseRelativeCoordinates")
            {
                // An offset smaller than three diameters is not accepted silently. Yes replaces it
                // with ±3 diameters, keeping its sign. No keeps the entered value, and any other
                // answer aborts.
                if (Math.Abs(distance) < 3 * GetPipeDiameter(pipe))
                {
                    DialogResult dialogResult = ShowQuestion("使用相对坐标模式，输入的偏移距离大于管径的3倍，请修改输入的偏移距离。\r\n点击是，采用默认偏移距离。\r\n点击否，检查输入的偏移距离");
                    if (dialogResult == DialogResult.Yes)
                    {
                        // A distance of exactly 0 is not negative, so it becomes +3 diameters.
                        if (distance < 0.0) distance = -3 * GetPipeDiameter(pipe); else distance = 3 * GetPipeDiameter(pipe);
                    }
                    else if (dialogResult != DialogResult.No)
                    {
                        return;
                    }
                }
            }
            else
            {
                // With bIsSJPY the entered distance is discarded. The 0 always falls below the
                // limit, so the prompt below decides between +3 diameters (Yes) and 0 (No).
                if (bIsSJPY)
                {
                    double num = 0.0;
                    distance = num;
                }
                if (Math.Abs(distance) < 3 * GetPipeDiameter(pipe))
                {
                    DialogResult dialogResult = ShowQuestion("输入的偏移距离大于管径的3倍，请修改输入的偏移距离。\r\n点击是，采用默认偏移距离。\r\n点击否，检查输入的偏移距离");
                    if (dialogResult == DialogResult.Yes)
                    {
                        if (distance < 0.0) distance = -3 * GetPipeDiameter(pipe); else distance = 3 * GetPipeDiameter(pipe);
                    }
                    else if (dialogResult != DialogResult.No)
                    {
                        return;
                    }
                }
            }
            if (model == "UseRelativeCoordinates")
            {
                Parameter parameter = pipe.get_Parameter(BuiltInParameter.RBS_OFFSET_PARAM);
                Parameter parameter2 = pipe2.get_Parameter(BuiltInParameter.RBS_OFFSET_PARAM);
                // Aborts if either pipe's RBS_OFFSET_PARAM is stored as a double and is greater
                // than 0.
                if (!(parameter.StorageType != StorageType.Double || !(parameter.AsDouble() > 0.0)) || parameter2.StorageType == StorageType.Double && parameter2.AsDouble() > 0.0)
                {
                    MessageBox.Show("您选择的管道使用的是相对坐标，采用相对坐标断开，输入正负偏移没有意义。\r\n距离为正向上偏移，为负向下偏移。");
                    return;
                }
            }
            try
            {
                try
                {
                    trans.Start();
                    // Both picks must be different elements; selecting the same pipe twice only
                    // shows a message.
                    if (pipe.Id != pipe2.Id)
                    {
                        JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Pipe> pipeExtend = new JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Pipe>(pipe, xyz1);
                        JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Pipe> pipeExtend2 = new JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Pipe>(pipe2, xyz2);
                        XYZ start = pipeExtend.GetProject(xyz1);
                        XYZ end = pipeExtend2.GetProject(xyz2);
                        // Fixed reference point used to find a side direction. A second point is
                        // used when the first lies on the pipe's own curve, since projecting it
                        // would give a zero vector.
                        XYZ xYZ3 = new XYZ(100.0, 100.0, 100.0);
                        if (pipeExtend.IsPointOnPipingCurve(xYZ3))
                        {
                            xYZ3 = new XYZ(177.0, 258.0, 0.0);
                        }
                        XYZ xYZ4 = pipeExtend.GetProject(xYZ3, false);
                        // Lifting the reference point to the projection's Z keeps the resulting
                        // direction horizontal.
                        XYZ p7 = new XYZ(xYZ3.X, xYZ3.Y, xYZ4.Z);
                        XYZ xYZ5 = (p7 - xYZ4).Normalize();
                        XYZ xYZ6 = pipeExtend.StartConnector.Connector.Origin + xYZ5 * 10.0;
                        // Steps 10 units from the start connector along the candidate direction
                        // and reverses the direction when judgePointIsAnotherLine returns false
                        // for that point.
                        if (!JalleNia.CloudFamily.Utils.CommonHelp.judgePointIsAnotherLine(pipeExtend.GetLocationCurve() as Line, xYZ6))
                        {
                            xYZ5 = -1.0 * xYZ5.Normalize();
                        }
                        XYZ xYZ7 = null;
                        // Chooses the move vector xYZ7. For parallel pipes in absolute mode it is
                        // the side vector, flipped for a negative distance unless bIsSJPY is set.
                        // In relative mode it is straight up or down by the sign of distance. For
                        // non-parallel pipes only relative mode goes on.
                        if (pipeExtend.IsParallel(pipeExtend2.Piping))
                        {
                            if (model == "UseAbsoluteCoordinates")
                            {
                                if (bIsSJPY)
                                {
                                    xYZ7 = xYZ5;
                                }
                                else
                                {
                                    if (distance > 0.0) xYZ7 = xYZ5; else xYZ7 = -1.0 * xYZ5;
                                }
                            }
                            if (model == "UseRelativeCoordinates")
                            {
                                if (distance > 0.0) xYZ7 = new XYZ(0.0, 0.0, 1.0); else xYZ7 = new XYZ(0.0, 0.0, -1.0);
                            }
                        }
                        else
                        {
                            if (model == "UseRelativeCoordinates")
                            {
                                if (distance > 0.0) xYZ7 = new XYZ(0.0, 0.0, 1.0); else xYZ7 = new XYZ(0.0, 0.0, -1.0);
                            }
                            else
                            {
                                MessageBox.Show("两根非平行管道不可使用相对坐标模式，请使用绝对坐标模式断开。");
                                // Returns inside the try, so the finally block still runs
                                // EndSubTransaction.
                                return;
                            }
                        }
                        List<Pipe> list = pipeExtend.Separate(start);
                        List<Pipe> list2 = pipeExtend2.Separate(end);
                        Pipe pipe3 = null;
                        Pipe pipe4 = null;
                        Pipe pipe5 = null;
                        Pipe pipe6 = null;
                        // Of the two pieces, the one whose midpoint has the larger summed distance
                        // to both break points lies outside the span and stays put (pipe3). The
                        // nearer one (pipe4) is moved. pipe5 and pipe6 are chosen the same way.
                        if (GetPipeMidPoint(list.ElementAt(0)).DistanceTo(start) + GetPipeMidPoint(list.ElementAt(0)).DistanceTo(end) > GetPipeMidPoint(list.ElementAt(1)).DistanceTo(start) + GetPipeMidPoint(list.ElementAt(1)).DistanceTo(end))
                        {
                            pipe3 = list.ElementAt(0);
                            pipe4 = list.ElementAt(1);
                        }
                        else
                        {
                            pipe3 = list.ElementAt(1);
                            pipe4 = list.ElementAt(0);
                        }
                        if (GetPipeMidPoint(list2.ElementAt(0)).DistanceTo(end) + GetPipeMidPoint(list2.ElementAt(0)).DistanceTo(start) > GetPipeMidPoint(list2.ElementAt(1)).DistanceTo(end) + GetPipeMidPoint(list2.ElementAt(1)).DistanceTo(start))
                        {
                            pipe5 = list2.ElementAt(0);
                            pipe6 = list2.ElementAt(1);
                        }
                        else
                        {
                            pipe5 = list2.ElementAt(1);
                            pipe6 = list2.ElementAt(0);
                        }
                        List<ElementId> list3 = new List<ElementId>();
                        list3.Add(pipe4.Id);
                        list3.Add(pipe6.Id);
                        // The sign has already been folded into xYZ7, so only the magnitude is
                        // used from here on.
                        distance = Math.Abs(distance);
                        ElementTransformUtils.MoveElements(document, list3, xYZ7 * Math.Abs(distance));
                        // Regenerates so the moved pieces' geometry is current before new pipes
                        // are placed against them.
                        document.Regenerate();
                        Pipe pipe8 = null;
                        Pipe pipe9 = null;
                        XYZ xYZ8 = null;
                        XYZ xYZ9 = null;
                        // Exact comparison with π/2. For a right angle each linking pipe runs
                        // straight along the offset from its break point.
                        if (angle == 1.5707963267948966)
                        {
                            xYZ8 = start + xYZ7 * Math.Abs(distance);
                            xYZ9 = end + xYZ7 * Math.Abs(distance);
                            pipe8 = JalleNia.CloudFamily.Utils.RevitToolsHelp.NewPipe(pipe3, start, xYZ8);
                            pipe9 = JalleNia.CloudFamily.Utils.RevitToolsHelp.NewPipe(pipe5, end, xYZ9);
                        }
                        else
                        {
                            // Otherwise the far end is also pushed along the moved piece, away
                            // from the break point, by |distance|/tan(angle). For example,
                            // distance 1 and angle π/4 add 1 unit, and angle π/3 adds about 0.577.
                            xYZ8 = start + xYZ7 * Math.Abs(distance) + Math.Abs(distance) / Math.Tan(angle) * JalleNia.CloudFamily.Utils.RevitToolsHelp.getLocationCurveDirectionfarAwayfromXYZ(pipe4, start).Normalize();
                            xYZ9 = end + xYZ7 * Math.Abs(distance) + Math.Abs(distance) / Math.Tan(angle) * JalleNia.CloudFamily.Utils.RevitToolsHelp.getLocationCurveDirectionfarAwayfromXYZ(pipe6, end).Normalize();
                            pipe8 = JalleNia.CloudFamily.Utils.RevitToolsHelp.NewPipe(pipe3, start, xYZ8);
                            pipe9 = JalleNia.CloudFamily.Utils.RevitToolsHelp.NewPipe(pipe5, end, xYZ9);
                        }
                        JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Pipe> pipeExtend3 = new JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Pipe>(pipe4);
                        JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Pipe> pipeExtend4 = new JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Pipe>(pipe6);
                        // If a linking pipe's far end does not lie on its moved piece, the user
                        // chooses: Yes goes on, and any other answer rolls the subtransaction back
                        // and returns.
                        if (!pipeExtend3.IsPointOnPipingCurve(xYZ8) || !pipeExtend4.IsPointOnPipingCurve(xYZ9))
                        {
                            DialogResult dialogResult2 = MessageBox.Show("使用绝对坐标断开，偏移距离过大无法完成连接是否继续操作？\r\n点击是，软件删除多余元素，点击否，取消。", "提示", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                            if (dialogResult2 != DialogResult.Yes)
                            {
                                trans.RollBack();
                                return;
                            }
                        }
                        // Builds the chain outer piece → linking pipe → moved piece, once at each
                        // break point.
                        ConnectPipes(pipe3, pipe8, start, start);
                        ConnectPipes(pipe8, pipe4, xYZ8, start);
                        ConnectPipes(pipe5, pipe9, end, end);
                        ConnectPipes(pipe9, pipe6, xYZ9, end);
                    }
                    else
                    {
                        MessageBox.Show("不能选择两根管道相同！");
                    }
                }
                catch (Exception ex)
                {
                    // Shows the error, and the catch passes false to EndSubTransaction. The
                    // finally block then also passes true.
                    MessageBox.Show(ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    EndSubTransaction(trans, false);
                }
            }
            finally
            {
                EndSubTransaction(trans, true);
            }
        }

        /// <summary>
        /// Offsets the stretch of one pipe between the projections of xyz1 and xyz2. The pipe is
        /// cut at both points, the middle piece is moved, and two new pipes join it to the outer
        /// pieces. Returns true only when all connections were made and the subtransaction
        /// committed. A leaned layout that overshoots is rolled back and retried at a right angle.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool NewPipePIANYI(Pipe pipe, XYZ xyz1, XYZ xyz2, double distance, double angle, string model, bool isDirectSJ = false, bool bIsSJPY = true)
        {
            // The id is kept so the pipe can be fetched again after a rollback for the retry.
            ElementId id = pipe.Id;
            bool result = false;
            Document document = pipe.Document;
            double num = 3.0;
            // Turns the xyz1→xyz2 direction 90° in the XY plane, from (x, y) to (-y, x), giving a
            // horizontal side vector. For example, (1,0,0) becomes (0,1,0).
            XYZ xYZ = (xyz2 - xyz1).Normalize();
            xYZ = new XYZ(0.0 - xYZ.Y, xYZ.X, 0.0);
            xYZ = xYZ.Normalize();
            // Unless isDirectSJ is set, an offset below three diameters is raised to ±3 diameters
            // without asking, in either mode. With diameter 0.1, an offset of -0.2 becomes -0.3
            // and 0 becomes +0.3.
            if (!isDirectSJ)
            {
                if (model == "UseRelativeCoordinates")
                {
                    if (Math.Abs(distance) < num * GetPipeDiameter(pipe))
                    {
                        if (distance < 0.0) distance = 0.0 - num * GetPipeDiameter(pipe); else distance = num * GetPipeDiameter(pipe);
                    }
                }
                else
                {
                    if (Math.Abs(distance) < num * GetPipeDiameter(pipe))
                    {
                        if (distance < 0.0) distance = 0.0 - num * GetPipeDiameter(pipe); else distance = num * GetPipeDiameter(pipe);
                    }
                }
            }
            Autodesk.Revit.DB.SubTransaction subTransaction = new Autodesk.Revit.DB.SubTransaction(document);
            if (model == "UseRelativeCoordinates")
            {
                Parameter parameter = pipe.get_Parameter(BuiltInParameter.RBS_OFFSET_PARAM);
                // In relative mode, a positive double RBS_OFFSET_PARAM ends the call with false
                // before the subtransaction is started.
                if (parameter.StorageType == StorageType.Double && parameter.AsDouble() > 0.0)
                {
                    MessageBox.Show("您选择的管道使用的是相对坐标，采用相对坐标断开，输入正负偏移没有意义。\r\n距离为正向上偏移，为负向下偏移。");
                    return false;
                }
            }
            try
            {
                try
                {
                    subTransaction.Start();
                    JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Pipe> pipeExtend = new JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Pipe>(pipe);
                    XYZ start = pipeExtend.GetProject(xyz1);
                    XYZ xYZ2 = pipeExtend.GetProject(xyz2);
                    // Same side-direction search as the two-pipe overload: a fixed reference
                    // point, flattened to the projection's Z and checked with
                    // judgePointIsAnotherLine.
                    XYZ xYZ3 = new XYZ(100.0, 100.0, 100.0);
                    if (pipeExtend.IsPointOnPipingCurve(xYZ3))
                    {
                        xYZ3 = new XYZ(177.0, 258.0, 0.0);
                    }
                    XYZ xYZ4 = pipeExtend.GetProject(xYZ3, false);
                    XYZ xYZ5 = new XYZ(xYZ3.X, xYZ3.Y, xYZ4.Z);
                    XYZ xYZ6 = (xYZ5 - xYZ4).Normalize();
                    XYZ xYZ7 = pipeExtend.StartConnector.Connector.Origin + xYZ6 * 10.0;
                    if (!JalleNia.CloudFamily.Utils.CommonHelp.judgePointIsAnotherLine(pipeExtend.GetLocationCurve() as Line, xYZ7))
                    {
                        xYZ6 = -1.0 * xYZ6.Normalize();
                    }
                    List<Pipe> list = new List<Pipe>();
                    list = pipeExtend.Separate(start);
                    Pipe pipe2 = null;
                    Pipe right = null;
                    Pipe pipe3 = null;
                    Pipe left = null;
                    JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Pipe> pipeExtend2 = new JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Pipe>(list.ElementAt(0));
                    JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Pipe> pipeExtend3 = new JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Pipe>(list.ElementAt(1));
                    // After the first cut, the piece holding xYZ2 (within 1e-06) becomes left and
                    // is cut again. The other piece, pipe2, stays as the outer piece at start.
                    if (pipeExtend3.IsPointOnPipingCurve(xYZ2, 1e-06))
                    {
                        pipe2 = list.ElementAt(0);
                        left = list.ElementAt(1);
                    }
                    else
                    {
                        pipe2 = list.ElementAt(1);
                        left = list.ElementAt(0);
                    }
                    List<Pipe> list2 = new List<Pipe>();
                    JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Pipe> pipeExtend4 = new JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Pipe>(left);
                    list2 = pipeExtend4.Separate(xYZ2);
                    document.Regenerate();
                    // Of the second cut's pieces, the one whose midpoint is farther from both
                    // break points is the outer piece beyond xYZ2 (pipe3). The one nearer both is
                    // the middle piece (right) that gets moved.
                    if (GetPipeMidPoint(list2.ElementAt(0)).DistanceTo(xYZ2) + GetPipeMidPoint(list2.ElementAt(0)).DistanceTo(start) > GetPipeMidPoint(list2.ElementAt(1)).DistanceTo(xYZ2) + GetPipeMidPoint(list2.ElementAt(1)).DistanceTo(start))
                    {
                        pipe3 = list2.ElementAt(0);
                        right = list2.ElementAt(1);
                    }
                    else
                    {
                        pipe3 = list2.ElementAt(1);
                        right = list2.ElementAt(0);
                    }
                    XYZ xYZ8 = null;
                    // Move vector: in absolute mode, bIsSJPY uses the side vector from the two
                    // points, and otherwise the found side direction is flipped by the sign of
                    // distance. Relative mode moves up or down by that sign.
                    if (model == "UseAbsoluteCoordinates")
                    {
                        if (bIsSJPY)
                        {
                            xYZ8 = xYZ;
                        }
                        else
                        {
                            if (distance > 0.0) xYZ8 = xYZ6; else xYZ8 = -1.0 * xYZ6;
                        }
                    }
                    if (model == "UseRelativeCoordinates")
                    {
                        if (distance > 0.0) xYZ8 = new XYZ(0.0, 0.0, 1.0); else xYZ8 = new XYZ(0.0, 0.0, -1.0);
                    }
                    Pipe pipe4 = null;
                    Pipe pipe5 = null;
                    XYZ xYZ9 = null;
                    XYZ xYZ10 = null;
                    // The signed value is kept for the retry call, because distance is turned into
                    // a magnitude below.
                    double signedDistance = distance;
                    distance = Math.Abs(distance);
                    ElementTransformUtils.MoveElement(document, ((Element)right).Id, xYZ8 * Math.Abs(distance));
                    document.Regenerate();
                    if (angle == 1.5707963267948966)
                    {
                        xYZ9 = start + xYZ8 * Math.Abs(distance);
                        xYZ10 = xYZ2 + xYZ8 * Math.Abs(distance);
                        pipe4 = JalleNia.CloudFamily.Utils.RevitToolsHelp.NewPipe(pipe2, start, xYZ9);
                        // Both linking pipes are built from pipe2; the second runs from xYZ2 up to
                        // the moved level.
                        pipe5 = JalleNia.CloudFamily.Utils.RevitToolsHelp.NewPipe(pipe2, xYZ2, xYZ10);
                    }
                    else
                    {
                        // For a non-right angle, each linking pipe leans toward the other break
                        // point by |distance|/tan(angle), so the two lean toward each other.
                        xYZ9 = start + xYZ8 * Math.Abs(distance) + Math.Abs(distance) / Math.Tan(angle) * (xYZ2 - start).Normalize();
                        xYZ10 = xYZ2 + xYZ8 * Math.Abs(distance) + Math.Abs(distance) / Math.Tan(angle) * (start - xYZ2).Normalize();
                        pipe4 = JalleNia.CloudFamily.Utils.RevitToolsHelp.NewPipe(pipe2, start, xYZ9);
                        pipe5 = JalleNia.CloudFamily.Utils.RevitToolsHelp.NewPipe(pipe2, xYZ2, xYZ10);
                    }
                    JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Pipe> pipeExtend5 = new JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Pipe>(right);
                    // xYZ11 is the moved middle piece's midpoint, and xYZ12 is where a square
                    // linking pipe from start would end.
                    XYZ xYZ11 = (pipeExtend5.EndConnector.Origin + pipeExtend5.StartConnector.Origin) / 2.0;
                    XYZ xYZ12 = start + xYZ8 * Math.Abs(distance);
                    // Triangle test: the sum exceeds the direct xYZ12–xYZ11 distance when xYZ9 is
                    // not between them, i.e. the lean overshoots the middle. For example, distance
                    // 1, angle π/4 and a 1.5 span put xYZ9 1 unit along, past the midpoint at
                    // 0.75. The retry uses π/2, where xYZ9 equals xYZ12, so it cannot trigger
                    // again.
                    if (xYZ9.DistanceTo(xYZ11) + xYZ12.DistanceTo(xYZ9) > xYZ12.DistanceTo(xYZ11) + 1e-06)
                    {
                        subTransaction.RollBack();
                        document.Regenerate();
                        // After the rollback the pipe is looked up again by its saved id, and the
                        // retry's result becomes this call's result.
                        return NewPipePIANYI(document.GetElement(id) as Pipe, xyz1, xyz2, signedDistance, 1.5707963267948966, model, isDirectSJ, bIsSJPY);
                    }
                    // Joins outer piece, first linking pipe, moved middle piece, second linking
                    // pipe and far outer piece in that order.
                    ConnectPipes(pipe2, pipe4, start, start);
                    ConnectPipes(pipe4, right, xYZ9, start);
                    ConnectPipes(right, pipe5, xYZ2, xYZ10);
                    ConnectPipes(pipe5, pipe3, xYZ2, xYZ2);
                    result = true;
                    subTransaction.Commit();
                }
                catch (Exception)
                {
                    // Any exception leaves result false, and the finally block still passes true
                    // to EndSubTransaction.
                    EndSubTransaction(subTransaction, false);
                }
            }
            finally
            {
                EndSubTransaction(subTransaction, true);
            }
            return result;
        }
    }
}
