/*
 * Lets the user draw one or more new horizontal branch pipes away from a set of parallel existing
 * pipes, one leg at a time, and connects each new column of pipes to the column before it. Excute
 * runs the loop: a settings form, a rectangle pick of pipes, a pick of the source pipe, then a jig
 * that returns each leg's end point. selectExistPipes and selectExistPipes2 order the pipes
 * relative to a pick point. LayOneColumnPipes and DrawThwartwisePipe create each column, and the
 * ConnectTwoColumnsPipes overloads, ConnectTwoColumnsPipes1 and TriggerlessSet join columns with
 * elbows, tees or merges. Each finished column becomes the source for the next leg.
 */
using Application = Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using TelviNex;
using WELROREN.HVAC;
using JalleNia.CloudFamily.RevitAPI2016;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using JalleNia.CloudFamily.Utils.FilterElement;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB.Plumbing;
using WELROREN.Command.FormCmd;

namespace WELROREN.Command.LJLogic
{
    /// <summary>
    /// 管道横向生成支线
    /// </summary>
    public class LogicPipeDeri
    {
        /// <summary>
        /// Keeps the application and takes the active UI document once, so every later use of uiDoc
        /// refers to the document that was active when the command object was built.
        /// </summary>
        public LogicPipeDeri(UIApplication uiApps)
        {
            this.uiapps = uiApps;
            uiDoc = uiapps.ActiveUIDocument;
        }

        private UIApplication uiapps = null;

        /// <summary>
        /// Set once in the constructor; the jig, the pick helpers and all pipe creation use this
        /// document rather than re-reading ActiveUIDocument.
        /// </summary>
        private UIDocument uiDoc = null;

        /// <summary>
        /// Runs the whole command. The outer loop shows the settings form again after each drawing
        /// session until the user cancels it. The inner jig loop draws one leg per pass, carrying
        /// the start point, the source pipe list and the jig's reset mode from one pass to the
        /// next.
        /// </summary>
        public void Excute()
        {
            try
            {
                // Set only when the jig returns no end point; it lets the code leave both the jig
                // loop and the form loop.
                bool isBreak = false;
                // Each pass shows a fresh form, so the offsets, spacing and level are read again
                // for every drawing session.
                while (true)
                {
                    try
                    {
                        //实例化模态框
                        FormPipeDeriDraw pipeDeriDraw = new FormPipeDeriDraw();
                        DialogResult reDiaResult = pipeDeriDraw.ShowDialog();
                        if (reDiaResult == DialogResult.OK)
                        {
                            var selection = uiapps.ActiveUIDocument.Selection;

                            // Clears the current selection before the rectangle pick, so earlier
                            // selected elements do not mix into the picked set.
                            selection.SetElementIds(new List<ElementId>());
                            List<Pipe> pipes = new List<Pipe>();

                            // PipeFilter limits the rectangle to pipes. Pipes are collected only
                            // when more than one is picked, so a pick of a single pipe leaves the
                            // list empty and nothing is drawn.
                            var listRefer = selection.PickElementsByRectangle(new PipeFilter(), "Please Select Pipe");
                            if (listRefer.Count > 1)
                            {
                                foreach (var item in listRefer)
                                {
                                    Pipe pipe = item as Pipe;
                                    pipes.Add(pipe);
                                }
                            }

                            if (pipes.Count > 0)
                            {
                                // The branch geometry relies on the picked pipes running side by
                                // side. When PipesIsParallel returns false, the else branch below
                                // shows its message instead.
                                if (this.PipesIsParallel(pipes))
                                {
                                    foreach (var item in pipes)
                                    {
                                        var param = item.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
                                        // RBS_PIPE_DIAMETER_PARAM is in feet, so multiplying by
                                        // 304.8 gives millimetres. For example, a 100 mm pipe
                                        // needs a level of at least 300 mm: a level of 200 is
                                        // rejected because 300 > 200. A level of zero skips this
                                        // check.
                                        if (pipeDeriDraw.pipeLevel != 0 && param.AsDouble() * 3 * 304.8 > Math.Abs(pipeDeriDraw.pipeLevel))
                                        {
                                            MessageBox.Show("This Pipe Level cannot less than Pipe Diameter,Please Recorrect！");
                                            FormPipeDeriDraw st = new FormPipeDeriDraw();
                                            st.ShowDialog();
                                            pipeDeriDraw.pipeLevel = st.pipeLevel;
                                            // After the second form closes, its level is copied
                                            // back, but the return ends Excute, so the user has to
                                            // run the command again.
                                            return;
                                        }

                                        // A sloped pipe among the selection ends the command
                                        // before anything is drawn.
                                        if (RevitToolsHelp.BeSlopePipe(item))
                                        {
                                            MessageBox.Show("端头接入已选的坡度管道！");
                                            return;
                                        }
                                    }
                                    // Asks the user to pick one of the selected pipes. startPoint
                                    // receives that pick point flattened to Z = 0 and is the first
                                    // leg's start.
                                    List<ExistingPipeStruct> originalPipes = this.selectExistPipes(pipes, out XYZ startPoint);//选择Pipe

                                    if (startPoint != null)
                                    {
                                        XYZ newStartPoint = startPoint;
                                        bool isFirstSign = true;
                                        List<Pipe> PipesIncludeNewColumnStatr = new List<Pipe>();
                                        //所有原始管道和新管道对应关系
                                        Dictionary<Pipe, Pipe> dicNewSourcePipes = new Dictionary<Pipe, Pipe>();
                                        //管道端点延伸的距离
                                        List<double> secondColumnPipesExtend = new List<double>();

                                        List<DrawPipeStruct> drawPipeStructsList = null;
                                        bool isFirstTriggerless = true;
                                        try
                                        {
                                            // Zero is the enum's default mode. After each leg the
                                            // jig's final mode is stored here, so the next leg
                                            // resumes in the same mode.
                                            TelviNex.XUiJigBase.EResetPoint resetPoint = 0;
                                            // One pass draws one leg. The loop ends on a null end
                                            // point (finish) or on an end point equal to the start
                                            // (invalid pick).
                                            while (true)
                                            {
                                                XYZ newEndPoint = null;
                                                // A new jig is built for every leg, fed with the
                                                // current start point, the current source pipes and
                                                // the form's spacing values, and shows dimensions
                                                // while the cursor moves.
                                                using (DrawPipeFromExistJig jig = new DrawPipeFromExistJig(uiDoc, resetPoint))
                                                {
                                                    //实例化生成管路Jig下次加入从什么角度继续开始
                                                    jig.ResetPoint = resetPoint;
                                                    //传入Jig的开始点
                                                    jig.StartPoint = newStartPoint;
                                                    //传入Jig的源管道
                                                    jig.ExistPipeStructs = originalPipes;
                                                    //传入间距
                                                    jig.SettingDistance = pipeDeriDraw.pipeOff;
                                                    //传入管道间距
                                                    jig.DeriPipeOffSet = pipeDeriDraw.pipeOffSet;
                                                    //传入是否显示尺寸
                                                    jig.DrawSize = true;
                                                    //设置提示语句
                                                    jig.SetPromptState("", isAutoPrompt: false, isShowControlPromptRect: true);
                                                    //返回起点
                                                    newEndPoint = jig.PickEndPoint(newStartPoint, "请指定下一根管起点！");
                                                    jig.Dispose();
                                                    // No end point means the user finished drawing;
                                                    // isBreak also ends the outer form loop below.
                                                    if (newEndPoint == null)
                                                    {
                                                        isBreak = true;
                                                        break;
                                                    }
                                                    else if (!newEndPoint.IsAlmostEqualTo(newStartPoint))
                                                    {
                                                        XYZ vXYZ = new XYZ();
                                                        // The end point is adjusted by
                                                        // JigFuncs.GetAxisPoint. It passes π/8 (22.5°) in
                                                        // ExactEnd mode and one degree otherwise; when the
                                                        // call returns null, the jig's own point is kept.
                                                        if (jig.ResetPoint == TelviNex.XUiJigBase.EResetPoint.ExactEnd)
                                                        {
                                                            vXYZ = JigFuncs.GetAxisPoint(uiDoc, newEndPoint, newStartPoint, 0.39269908169872414);
                                                        }
                                                        else
                                                        {
                                                            vXYZ = JigFuncs.GetAxisPoint(uiDoc, newEndPoint, newStartPoint, 1.0 / 180.0 * Math.PI);
                                                        }
                                                        if (vXYZ != null)
                                                        {
                                                            newEndPoint = vXYZ;
                                                        }

                                                        // Pipe info (type, system, diameter, level offset)
                                                        // is read once from the first source pipes and
                                                        // reused for every later leg, so each column keeps
                                                        // the first selection's pipe types in the same
                                                        // order.
                                                        if (drawPipeStructsList == null)
                                                            drawPipeStructsList = DrawMultiPipeUtility.GetPipeInfo(uiDoc.Document, originalPipes, pipeDeriDraw.pipeOff, pipeDeriDraw.pipeLevel);

                                                        //生成新的横线管顶点集合
                                                        var pointList = DrawMultiPipeUtility.DrawMutilFromExistingPipes(originalPipes, newStartPoint, newEndPoint, pipeDeriDraw.pipeOffSet, pipeDeriDraw.pipeOff);

                                                        // The point list holds one line per source pipe for
                                                        // this leg. The dictionary is rebuilt for each leg
                                                        // and maps each source pipe from the pipe info to
                                                        // the new pipe drawn for it.
                                                        dicNewSourcePipes = new Dictionary<Pipe, Pipe>();
                                                        // Only the first group of lines in the point list
                                                        // becomes pipes.
                                                        LayOneColumnPipes(pointList[0], drawPipeStructsList, dicNewSourcePipes);

                                                        // The first column connects directly to the user's
                                                        // original pipes. Every later column connects to the
                                                        // column drawn in the previous pass.
                                                        if (isFirstSign)
                                                        {//为第一条竖线
                                                            // A level of zero means the new pipes lie in the
                                                            // source pipes' plane, so they can meet by
                                                            // intersection. Any other level needs a vertical
                                                            // riser between the two heights, which
                                                            // TriggerlessSet builds.
                                                            if (pipeDeriDraw.pipeLevel == 0)
                                                            {
                                                                dicNewSourcePipes = ConnectTwoColumnsPipes1(dicNewSourcePipes, startPoint);
                                                            }
                                                            else
                                                            {
                                                                TriggerlessSet(dicNewSourcePipes, pipeDeriDraw.pipeLevel);
                                                            }
                                                            isFirstSign = false;
                                                        }
                                                        else
                                                        {
                                                            // Joins the previous column to the new one by index
                                                            // order. Pairs that were merged come back with a
                                                            // null value, so GetCreatPipeList uses the merged
                                                            // pipe itself.
                                                            dicNewSourcePipes = ConnectTwoColumnsPipes(PipesIncludeNewColumnStatr, dicNewSourcePipes);
                                                        }
                                                        // The pipes of this leg become the source for the
                                                        // next leg, ranked by their distance from this leg's
                                                        // start point.
                                                        originalPipes = selectExistPipes2(GetCreatPipeList(dicNewSourcePipes), newStartPoint);
                                                        PipesIncludeNewColumnStatr = GetPipeList(originalPipes);
                                                        // The next leg starts where this one ended.
                                                        newStartPoint = newEndPoint;
                                                    }
                                                    else
                                                    {
                                                        // A zero-length leg leaves only the jig loop.
                                                        // isBreak stays false, so the form is shown again.
                                                        System.Windows.MessageBox.Show("请指定合法起点！");
                                                        break;
                                                    }
                                                    // Read after the leg is processed so the next jig
                                                    // starts in the mode the user last used.
                                                    resetPoint = jig.ResetPoint;
                                                }
                                            }
                                            // Ends the form loop only when drawing was finished,
                                            // not after an invalid start point.
                                            if (isBreak)
                                            {
                                                break;
                                            }
                                        }
                                        catch (Autodesk.Revit.Exceptions.OperationCanceledException ex)
                                        {
                                            ex.ToString();
                                            throw ex;
                                        }
                                        catch (Exception ep)
                                        {
                                            ep.ToString();
                                            throw ep;
                                        }
                                    }
                                }
                                else
                                {
                                    MessageBox.Show("没有任何一根管道");
                                }
                            }

                        }
                        else
                        {
                            // Cancelling the settings form is the normal way to leave the command.
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.ToString();
                        // Rethrows so the outer handler below receives the failure. That includes
                        // the Revit OperationCanceledException raised when the user presses Esc
                        // during a pick.
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a cancelled pick, ends the command here without a
                // message.
                ex.ToString();
            }
        }

        /// <summary>
        /// Keeps the order of the structs, which selectExistPipes2 has already sorted by serial
        /// number, so the list lines up by index with the new column produced next.
        /// </summary>
        private List<Pipe> GetPipeList(List<ExistingPipeStruct> exPipeStructs)
        {
            List<Pipe> pipeList = new List<Pipe>();

            foreach (ExistingPipeStruct exp in exPipeStructs)
            {
                pipeList.Add(exp.pipe);
            }
            return pipeList;
        }

        /// <summary>
        /// Builds the next source list from the connection result. A null value marks a pair that
        /// was merged into its key pipe, so the key is used; otherwise the newly drawn pipe is
        /// used.
        /// </summary>
        private List<Pipe> GetCreatPipeList(Dictionary<Pipe, Pipe> dic)
        {
            List<Pipe> pipeList = new List<Pipe>();

            foreach (var kv in dic)
            {
                if (kv.Value != null)
                {
                    pipeList.Add(kv.Value);
                }
                else
                {
                    pipeList.Add(kv.Key);
                }
            }

            return pipeList;
        }

        /// <summary>
        /// 求距离选择点最近的管道
        /// </summary>
        /// <param name="pipes"></param>
        /// <param name="originalSelect"></param>
        /// <returns></returns>
        private Pipe NearestPipe(List<Pipe> pipes, XYZ originalSelect)
        {
            // Distances are measured in plan: both the point and each pipe are flattened to Z = 0,
            // and each pipe is treated as an unbounded line. A point beyond a pipe's end can
            // therefore still count as nearest to it. A pipe listed twice makes Dictionary.Add
            // throw.
            Dictionary<Pipe, double> dicPipeDis = new Dictionary<Pipe, double>();
            XYZ pos1 = new XYZ(originalSelect.X, originalSelect.Y, 0);

            foreach (var item in pipes)
            {
                XYZ sPoint1 = (item.Location as LocationCurve).Curve.GetEndPoint(0);
                XYZ ePoint1 = (item.Location as LocationCurve).Curve.GetEndPoint(1);

                Line line = Line.CreateBound(new XYZ(sPoint1.X, sPoint1.Y, 0), new XYZ(ePoint1.X, ePoint1.Y, 0));
                Line unLine = Line.CreateUnbound(new XYZ(sPoint1.X, sPoint1.Y, 0), line.Direction);

                dicPipeDis.Add(item, unLine.Project(pos1).Distance);
            }

            // Returns the pipe with the smallest plan distance. An empty list makes First throw.
            return dicPipeDis.Keys.Select(p => new { pipe = p, distance = dicPipeDis[p] }).OrderBy(p => p.distance).First().pipe;
        }

        /// <summary>
        /// Lets the user pick one pipe out of the given list only, and returns the picked pipe
        /// through the ref argument. Returns null without picking when there is no UI document or
        /// selection.
        /// </summary>
        private XYZ SelectionFilter(UIDocument uiDoc, List<Pipe> pipes, ref Pipe originalPipe)
        {
            List<Element> pipeList = new List<Element>();
            foreach (var p in pipes)
            {
                pipeList.Add(p);
            }
            XYZ originalSelect = null;
            if (uiDoc != null && uiDoc.Selection != null)
            {
                Selection selection = uiDoc.Selection;
                // ElemInElementsFilter restricts the pick to the pipes gathered by the rectangle
                // selection. GlobalPoint is where on the pipe the cursor hit.
                Reference pipeRef = selection.PickObject(ObjectType.Element, new ElemInElementsFilter(pipeList), "Pick a pipe");
                originalPipe = uiDoc.Document.GetElement(pipeRef) as Pipe;
                originalSelect = pipeRef.GlobalPoint;
            }

            return originalSelect;
        }

        /// <summary>
        /// Same ranking as selectExistPipes, but without user interaction: the reference pipe is
        /// the one nearest the given point. Its direction is not flipped toward the point. The
        /// result is sorted by serial number rather than by distance.
        /// </summary>
        private List<ExistingPipeStruct> selectExistPipes2(List<Pipe> pipes, XYZ originalSelect)
        {
            // An empty pipe list gives null, which the next jig receives as its source.
            if (pipes.Count == 0)
            {
                return null;
            }

            List<ExistingPipeStruct> existingPipeStructs = new List<ExistingPipeStruct>();
            // The reference pipe gets serial 0 and is matched by element id in the loops below.
            Pipe originalPipe = NearestPipe(pipes, originalSelect);


            XYZ originalSelect_pj = new XYZ(originalSelect.X, originalSelect.Y, 0);
            XYZ pos1 = new XYZ(originalSelect_pj.X, originalSelect_pj.Y, 0);

            XYZ sPoint = (originalPipe.Location as LocationCurve).Curve.GetEndPoint(0);
            XYZ ePoint = (originalPipe.Location as LocationCurve).Curve.GetEndPoint(1);
            // Unlike selectExistPipes, the direction stays start-to-end of the pipe's curve.
            XYZ pipeDirction = (ePoint - sPoint).Normalize();

            foreach (var item in pipes)
            {
                ExistingPipeStruct exist = new ExistingPipeStruct();
                if (item.Id == originalPipe.Id)
                {
                    exist.pipe = item;
                    exist.verticalDirection = new XYZ();
                    exist.distance = 0;
                    exist.serialNumber = 0;
                    exist.pipeDirection = pipeDirction;
                }
                else
                {
                    exist.pipe = item;
                    XYZ sPoint1 = (item.Location as LocationCurve).Curve.GetEndPoint(0);
                    XYZ ePoint1 = (item.Location as LocationCurve).Curve.GetEndPoint(1);

                    //获取管道初始管道线的方向
                    Line line = Line.CreateBound(new XYZ(sPoint1.X, sPoint1.Y, 0), new XYZ(ePoint1.X, ePoint1.Y, 0));
                    Line unLine = Line.CreateUnbound(new XYZ(sPoint1.X, sPoint1.Y, 0), line.Direction);

                    XYZ point_all = unLine.Project(pos1).XYZPoint;//点至直线上的投影点
                    // verticalDirection is the plan unit vector from the point toward this pipe,
                    // so pipes on the same side of the point share it.
                    exist.verticalDirection = -(pos1 - point_all).Normalize();

                    exist.distance = point_all.DistanceTo(pos1);
                    exist.serialNumber = 1;
                }
                existingPipeStructs.Add(exist);
            }

            int column = 1;
            int row = 1;
            // After sorting by distance, the nearest other pipe decides which side is counted as
            // the columns side. First needs at least one pipe besides the reference pipe.
            existingPipeStructs = existingPipeStructs.AsEnumerable().OrderBy(p => p.distance).ToList<ExistingPipeStruct>();
            XYZ vDirction = (existingPipeStructs.First(p => p.serialNumber == 1)).verticalDirection;
            foreach (var item in existingPipeStructs)
            {
                if (item.pipe.Id != originalPipe.Id)
                {
                    if (item.verticalDirection.IsAlmostEqualTo(vDirction))
                    {
                        item.serialNumber = column;
                        column++;
                    }
                    else
                    {
                        item.serialNumber = row;
                        row++;
                    }
                }
            }

            // OrderBy is stable, so pipes with equal serial numbers keep their distance order. For
            // example, serials 0, 1, 1, 2 come out with the reference pipe first and the same-side
            // pipe before the opposite-side pipe.
            return existingPipeStructs.OrderBy(p => p.serialNumber).ToList<ExistingPipeStruct>();
        }

        /// <summary>
        /// Has the user pick the source pipe and ranks every selected pipe relative to that pick.
        /// The picked pipe gets serial 0 and a direction. Each other pipe gets its plan distance,
        /// its side, and a serial number counted separately on each side.
        /// </summary>
        private List<ExistingPipeStruct> selectExistPipes(List<Pipe> pipes, out XYZ originalSelect)
        {
            List<ExistingPipeStruct> existingPipeStructs = new List<ExistingPipeStruct>();

            Pipe originalPipe = null;
            // The pick point and picked pipe both come from SelectionFilter; the out point is
            // flattened to Z = 0 for plan comparisons.
            XYZ result = SelectionFilter(uiDoc, pipes, ref originalPipe);

            originalSelect = new XYZ(result.X, result.Y, 0);

            if (originalPipe == null)
            {
                return null;
            }

            XYZ originalSelect_pj = new XYZ(originalSelect.X, originalSelect.Y, 0);

            XYZ sPoint = (originalPipe.Location as LocationCurve).Curve.GetEndPoint(0);
            XYZ ePoint = (originalPipe.Location as LocationCurve).Curve.GetEndPoint(1);

            XYZ pipeDirction = (ePoint - sPoint).Normalize();
            // Flips the direction so it points toward the end of the picked pipe nearest the pick.
            // For a pipe from (0,0) to (10,0) picked at (2,0), the direction becomes (−1,0,0).
            if (originalSelect.DistanceTo(sPoint) < originalSelect.DistanceTo(ePoint))
            {
                pipeDirction = -pipeDirction;
            }

            XYZ pos1 = new XYZ(originalSelect_pj.X, originalSelect_pj.Y, 0);

            foreach (var item in pipes)
            {
                ExistingPipeStruct exist = new ExistingPipeStruct();
                if (item.Id == originalPipe.Id)
                {
                    exist.pipe = item;
                    exist.verticalDirection = new XYZ();
                    exist.distance = 0;
                    exist.serialNumber = 0;
                    exist.pipeDirection = pipeDirction;
                }
                else
                {
                    exist.pipe = item;
                    XYZ sPoint1 = (item.Location as LocationCurve).Curve.GetEndPoint(0);
                    XYZ ePoint1 = (item.Location as LocationCurve).Curve.GetEndPoint(1);

                    //获取管道初始管道线的方向
                    Line line = Line.CreateBound(new XYZ(sPoint1.X, sPoint1.Y, 0), new XYZ(ePoint1.X, ePoint1.Y, 0));
                    Line unLine = Line.CreateUnbound(new XYZ(sPoint1.X, sPoint1.Y, 0), line.Direction);

                    XYZ point_all = unLine.Project(pos1).XYZPoint;//点至直线上的投影点
                    // Projecting onto the unbounded plan line gives the perpendicular foot.
                    // distance is then the plan perpendicular distance from the pick to this pipe.
                    exist.verticalDirection = -(pos1 - point_all).Normalize();

                    exist.distance = point_all.DistanceTo(pos1);
                    exist.serialNumber = 1;
                }
                existingPipeStructs.Add(exist);
            }

            int column = 1;
            int row = 1;
            existingPipeStructs = existingPipeStructs.AsEnumerable().OrderBy(p => p.distance).ToList<ExistingPipeStruct>();
            // Example: the picked pipe is P0, with L at 100 mm on one side, R at 150 mm on the
            // other and L2 at 200 mm beside L. The sort gives P0, L, R, L2. L sets the side, so L
            // gets 1, R gets 1 from the second counter and L2 gets 2.
            XYZ vDirction = (existingPipeStructs.First(p => p.serialNumber == 1)).verticalDirection;
            foreach (var item in existingPipeStructs)
            {
                if (item.pipe.Id != originalPipe.Id)
                {
                    if (item.verticalDirection.IsAlmostEqualTo(vDirction))
                    {
                        item.serialNumber = column;
                        column++;
                    }
                    else
                    {
                        item.serialNumber = row;
                        row++;
                    }
                }
            }

            // Returned in distance order, not by serial number. The caller passes this order to
            // DrawMultiPipeUtility.
            return existingPipeStructs;
        }

        /// <summary>
        /// 管道端部设置
        /// </summary>
        /// <param name="dicNewSourcePipes"></param>
        /// <param name="pipelevel"></param>
        private void TriggerlessSet(Dictionary<Pipe, Pipe> dicNewSourcePipes, double pipelevel)
        {
            // For each (source pipe, new pipe) pair on a different level, builds a vertical riser
            // between the two heights and connects the source to the riser and the riser to the
            // new pipe.
            PipeConnectHelp pipeConnect = new PipeConnectHelp();

            ConnectPipeManage connectPipeManage = new ConnectPipeManage();
            string errMsg = "";
            // The fitting name comes from ConnectPipeManage here, unlike the other methods in this
            // class, which use the local GetFamilySymbolName.
            string familySymbolName = connectPipeManage.GetFamilySymbolName(ConnectPipeStyle.管道四通接口);
            try
            {
                foreach (KeyValuePair<Pipe, Pipe> kv in dicNewSourcePipes)
                {
                    Line fisrtColumnPipeCurve = ((kv.Key).Location as LocationCurve).Curve as Line;
                    Line secondColumnPipeCurve = ((kv.Value).Location as LocationCurve).Curve as Line;

                    if (fisrtColumnPipeCurve != null && secondColumnPipeCurve != null)
                    {
                        XYZ oldPoint1 = fisrtColumnPipeCurve.GetEndPoint(0);
                        // pipelevel is in millimetres. Dividing by 304.8 lifts the source line
                        // into the new pipe's height, so a level of 300 raises it by about 0.984
                        // ft.
                        XYZ newPoint1 = new XYZ(oldPoint1.X, oldPoint1.Y, oldPoint1.Z + pipelevel / 304.8);

                        XYZ oldPoint2 = fisrtColumnPipeCurve.GetEndPoint(1);
                        XYZ newPoint2 = new XYZ(oldPoint2.X, oldPoint2.Y, oldPoint2.Z + pipelevel / 304.8);

                        LineExtend rbLine1 = new LineExtend(newPoint1, newPoint2);
                        rbLine1.MakeUnBound();
                        //延长两个点
                        LineExtend lineE = new LineExtend(secondColumnPipeCurve.GetEndPoint(0), secondColumnPipeCurve.GetEndPoint(1));
                        lineE.MakeUnBound();
                        //逻辑比对判断是否为包含关系
                        XYZ interPoint = rbLine1.IntersectionPoint(lineE.Line);

                        // interPoint is where the raised source line crosses the new pipe's line,
                        // at the new height. newPoint is the same point lowered back to the source
                        // pipe's height, so the riser runs between them.
                        if (interPoint != null)
                        {
                            PipeExtend<Pipe> pipeE = new PipeExtend<Pipe>(kv.Key);
                            XYZ newPoint = new XYZ(interPoint.X, interPoint.Y, interPoint.Z - pipelevel / 304.8);
                            Pipe newpipe = RevitToolsHelp.NewPipe(kv.Key, interPoint, newPoint);

                            var pipeOne = new Dictionary<Pipe, Pipe>();
                            var pipeNew = new Dictionary<Pipe, Pipe>();

                            pipeOne.Add(kv.Key, newpipe);
                            pipeNew.Add(newpipe, kv.Value);

                            foreach (KeyValuePair<Pipe, Pipe> kvT in pipeOne)
                            {
                                // The first dictionary holds one pair, source and riser, so this
                                // loop runs once. The riser is teed into the source only when its
                                // foot lies on the source pipe at least five diameters from both
                                // ends; otherwise the two are joined by Pipe1ToPipe2Connect.
                                if (pipeE.IsPointOnPipingCurve(newPoint))
                                {
                                    if (!IsFourTimesPipeDiameterLength(kvT, newPoint))
                                    {
                                        errMsg = Pipe1ToPipe2Connect(errMsg, kvT);
                                    }
                                    else
                                    {
                                        var pipeList = pipeE.Separate(newPoint);
                                        pipeList.Add((kvT.Value));
                                        FamilyInstance familyInstance = pipeConnect.TeeFittingConnPipe(pipeList, familySymbolName, ref errMsg);
                                    }
                                }
                                else
                                {
                                    errMsg = Pipe1ToPipe2Connect(errMsg, kvT);
                                }
                            }

                            // Also a single pass. The riser is vertical and the new pipe
                            // horizontal, so the 90° check in Pipe1ToPipe2Connect normally selects
                            // an elbow.
                            foreach (KeyValuePair<Pipe, Pipe> kvT in pipeNew)
                            {
                                errMsg = Pipe1ToPipe2Connect(errMsg, kvT);
                            }
                        }
                    }
                }
            }
            catch (Exception ep)
            {
                ep.ToString();

                // Messages gathered from the fitting helpers are shown only when an exception
                // interrupts the loop.
                MessageBox.Show(errMsg);
            }
        }

        /// <summary>
        /// 新管道与已有管道在选择点处三通连接
        /// </summary>
        /// <param name="newPipes"></param>
        /// <param name="existingPipes"></param>
        /// <param name="selectedPoint"></param>
        /// <returns></returns>
        protected bool ConnectToTheExistingPipes(List<Pipe> newPipes, List<Pipe> existingPipes, XYZ selectedPoint)
        {
            // Pairs new and existing pipes by index. Each existing pipe is split at the point on
            // it nearest the selected point, and the new pipe joins there with a tee. Returns true
            // when at least one pair was processed.
            bool result = false;
            PipeConnectHelp pipeConnect = new PipeConnectHelp();
            string errMsg = string.Empty;
            string familySymbolName = GetFamilySymbolName(ConnectPipeStyle.管道四通接口);
            // Lists of different length, or a null list, are skipped entirely, leaving the result
            // false.
            if (newPipes != null && existingPipes != null && newPipes.Count == existingPipes.Count)
            {
                for (int i = 0; i < newPipes.Count; i++)
                {
                    PipeExtend<Pipe> pipeE = new PipeExtend<Pipe>(existingPipes[i]);
                    Line existPipeCurve = ((existingPipes[i]).Location as LocationCurve).Curve as Line;
                    // Project on a bound line gives the nearest point on the segment, so a
                    // selected point beyond the pipe's end splits it at that end.
                    XYZ projectPoint = existPipeCurve.Project(selectedPoint).XYZPoint;
                    var pipeList = pipeE.Separate(projectPoint);
                    pipeList.Add(newPipes[i]);
                    FamilyInstance familyInstance = pipeConnect.TeeFittingConnPipe(pipeList, familySymbolName, ref errMsg);
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// 连接两根管线
        /// </summary>
        /// <param name="errMsg"></param>
        /// <param name="kv"></param>
        /// <returns></returns>
        private string Pipe1ToPipe2Connect(string errMsg, KeyValuePair<Pipe, Pipe> kv)
        {
            // Directions within 0.01 rad of a right angle get an elbow placed using both pipes'
            // midpoints. AngleTo returns 0 to π, so reversed directions still count as
            // perpendicular. Any other angle goes to the int-returning ConnectTwoColumnsPipes.
            if (Math.Abs(((((kv.Key).Location as LocationCurve).Curve as Line).Direction.AngleTo((((kv.Value).Location as LocationCurve).Curve as Line).Direction)) - Math.PI / 2) < 0.01)
            {
                PipeConnectHelp pipeConnect = new PipeConnectHelp();
                IList<Pipe> fistColumn = new List<Pipe>();
                fistColumn.Add(kv.Key);
                fistColumn.Add(kv.Value);
                IList<XYZ> midXYZList = new List<XYZ>();
                midXYZList.Add((((kv.Key).Location as LocationCurve).Curve.GetEndPoint(0) + ((kv.Key).Location as LocationCurve).Curve.GetEndPoint(1)) / 2);
                midXYZList.Add((((kv.Value).Location as LocationCurve).Curve.GetEndPoint(0) + ((kv.Value).Location as LocationCurve).Curve.GetEndPoint(1)) / 2);
                FamilyInstance familyInstance = pipeConnect.NewElbowFitting(fistColumn, midXYZList, "管道弯头", ref errMsg);
            }
            else
            {
                // The return code of the column connection is discarded; only errMsg from the
                // elbow branch is passed back.
                ConnectTwoColumnsPipes(new List<Pipe>() { kv.Key }, new List<Pipe>() { kv.Value });
            }
            return errMsg;
        }

        /// <summary>
        /// 倍管径的管段分连不进行连接//为连接件不直接相连的管段连接
        /// </summary>
        /// <param name="itemDic"></param>
        /// <param name="midXYZ"></param>
        /// <returns></returns>
        private bool IsFourTimesPipeDiameterLength(KeyValuePair<Pipe, Pipe> itemDic, XYZ midXYZ)
        {
            // Decides whether a tee may be placed at midXYZ: true when the point is at least five
            // pipe diameters from the nearer end. For a 10 ft pipe with a 0.25 ft diameter, the
            // limit is 1.25 ft. A point 1 ft from an end gives false; a point at 5 ft gives true.
            bool isConnect = true;
            XYZ startXYZ = (itemDic.Key.Location as LocationCurve).Curve.GetEndPoint(0);
            XYZ endXYZ = (itemDic.Key.Location as LocationCurve).Curve.GetEndPoint(1);
            double startToMidDis = midXYZ.DistanceTo(startXYZ);
            double midToEndDis = midXYZ.DistanceTo(endXYZ);

            // Picks the smaller of the two end distances; both are distances to the pipe's own end
            // points.
            double disMin = startToMidDis >= midToEndDis ? midXYZ.DistanceTo(endXYZ) : midXYZ.DistanceTo(startXYZ);
            if (disMin < itemDic.Key.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).AsDouble() * 5)
            {
                isConnect = false;
            }
            return isConnect;
        }

        /// <summary>
        /// Draws one new pipe per line in the list. Line i takes its type, system, diameter and
        /// level offset from pipeInfoList[i], so both lists must have the same order and at least
        /// as many entries. Lines for which getNewXYZDeriction returns null are skipped. The return
        /// value is always false.
        /// </summary>
        protected bool LayOneColumnPipes(List<LineInfo> pipeLineList, List<DrawPipeStruct> pipeInfoList, Dictionary<Pipe, Pipe> newColumnPipes)
        {
            bool result = false;
            for (int i = 0; i < pipeLineList.Count; i++)
            {
                XYZ start = pipeLineList[i].StartPoint;
                XYZ end = pipeLineList[i].EndPoint;
                XYZ realPoint = RevitToolsHelp.getNewXYZDeriction(start, end);
                if (realPoint != null)
                {
                    var pipeType = pipeInfoList[i].pipeType;
                    var pipingSystemType = pipeInfoList[i].pipingSystem;
                    // The stored level offset is in millimetres relative to the level. The level's
                    // project elevation (feet) is converted to millimetres and added, giving an
                    // absolute height that DrawThwartwisePipe divides back into feet.
                    double levelOffSet = pipeInfoList[i].levelOffSet + this.uiDoc.Document.ActiveView.GenLevel.ProjectElevation * 304.8;
                    Pipe pipe = DrawThwartwisePipe(this.uiDoc.Document, 0, levelOffSet, start, end, pipeInfoList[i].pipeType, pipeInfoList[i].pipeDiameter, pipeInfoList[i].pipingSystem, 0, realPoint);
                    // The key is the source pipe recorded in the pipe info, not the current
                    // column's pipe. A repeated source makes Add throw.
                    newColumnPipes.Add(pipeInfoList[i].Pipe, pipe);
                }
            }

            return result;
        }

        /// <summary>
        /// Creates one pipe on the active view's level between start and end moved sideways by
        /// offset millimetres toward pointUser. Both ends are placed at levelOffset millimetres,
        /// and the end is raised by slope percent of the length.
        /// </summary>
        public Pipe DrawThwartwisePipe(Autodesk.Revit.DB.Document document, double offset, double levelOffset, XYZ start, XYZ end, PipeType pipeType, double paraDiameter, PipingSystemType pipingSystemType, double slope, XYZ pointUser)
        {
            Line pipeline = Line.CreateBound(start, end);
            XYZ start1 = new XYZ(start.X, start.Y, 0);
            XYZ end1 = new XYZ(end.X, end.Y, 0);
            Level level = document.ActiveView.GenLevel;

            //计算平行管道新的起点和终点
            XYZ newStartPoint = getNewParallelPipeXYZ(start1, pipeline, offset, pointUser);
            XYZ newEndPoint = getNewParallelPipeXYZ(end1, pipeline, offset, pointUser);

            XYZ point1 = new XYZ(newStartPoint.X, newStartPoint.Y, levelOffset / 304.8);
            XYZ point2 = new XYZ(newEndPoint.X, newEndPoint.Y, levelOffset / 304.8);

            double dis = point1.DistanceTo(point2);

            // Slope is a percentage of the plan length: a 10 ft pipe at slope 2 rises 0.2 ft. This
            // class always passes 0.
            double heigth = dis * slope / 100;

            XYZ sPoint = new XYZ(newStartPoint.X, newStartPoint.Y, levelOffset / 304.8);
            XYZ ePoint = new XYZ(newEndPoint.X, newEndPoint.Y, levelOffset / 304.8 + heigth);

            Pipe newPipe = RevitVersionExtension.CreatPipe(document, pipingSystemType, pipeType, level, sPoint, ePoint, paraDiameter);

            // Regenerates so the new pipe's location and connectors are up to date before the
            // caller reads its curve or connects it.
            document.Regenerate();
            return newPipe;
        }

        /// <summary>
        /// 求平行线距离已知线dis距离的并且垂直的线的XYZ点
        /// </summary>
        /// <param name="oldXYZ"></param>
        /// <param name="pipeline"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public XYZ getNewParallelPipeXYZ(XYZ oldXYZ, Line pipeline, double offset, XYZ point)
        {
            // Shifts oldXYZ by offset millimetres perpendicular to pipeline, on the side where
            // point lies, keeping oldXYZ's Z. Returns null when point lies on an axis-aligned line
            // or its slope sits exactly at the 0.000001 threshold.
            XYZ resultXYZ = null;

            XYZ start = pipeline.GetEndPoint(0);
            XYZ end = pipeline.GetEndPoint(1);
            Line line = Line.CreateBound(start, end);
            // A line parallel to X is shifted in Y and a line parallel to Y is shifted in X, each
            // toward the side of point.
            if (Math.Abs(start.Y - end.Y) < 0.000000001)
            {
                if (point.Y > start.Y)
                    resultXYZ = new XYZ(oldXYZ.X, oldXYZ.Y + offset / 304.8, oldXYZ.Z);
                else if (point.Y < start.Y)
                    resultXYZ = new XYZ(oldXYZ.X, oldXYZ.Y - offset / 304.8, oldXYZ.Z);
            }
            else if (Math.Abs(start.X - end.X) < 0.0000000001)
            {
                if (start.X > point.X)
                    resultXYZ = new XYZ(oldXYZ.X - offset / 304.8, oldXYZ.Y, oldXYZ.Z);
                else if (start.X < point.X)
                    resultXYZ = new XYZ(oldXYZ.X + offset / 304.8, oldXYZ.Y, oldXYZ.Z);
            }
            else if (start.Y != end.Y && start.X != end.X)
            {
                // For a sloped line, the perpendicular shift swaps the direction's components.
                // Length is the 3D length, so a rise in Z shortens the shift. Example: from (0,0)
                // to (3,−4) with offset 304.8 mm (1 ft), offsetX = 0.6 and offsetY = 0.8.
                double offsetX = Math.Abs((end.X - start.X) / line.Length) * (offset / 304.8);
                double offsetY = Math.Abs((end.Y - start.Y) / line.Length) * (offset / 304.8);
                // Continuing the example: k = −4/3 is negative, and a point at (0,5) lies above
                // the line, so the result is oldXYZ + (0.8, 0.6). That vector is perpendicular to
                // the direction (0.6, −0.8).
                if (lookForK(start, end) < 0.000001)
                {
                    if (isAnotherSite(start, end, point))
                        resultXYZ = new XYZ(oldXYZ.X + offsetY, oldXYZ.Y + offsetX, oldXYZ.Z);
                    else
                        resultXYZ = new XYZ(oldXYZ.X - offsetY, oldXYZ.Y - offsetX, oldXYZ.Z);
                }
                else if (lookForK(start, end) > 0.000001)
                {
                    if (isAnotherSite(start, end, point))
                        resultXYZ = new XYZ(oldXYZ.X - offsetY, oldXYZ.Y + offsetX, oldXYZ.Z);
                    else
                        resultXYZ = new XYZ(oldXYZ.X + offsetY, oldXYZ.Y - offsetX, oldXYZ.Z);
                }
            }
            return resultXYZ;
        }

        //判断选择点在原有管线的那侧
        public bool isAnotherSite(XYZ p1, XYZ p2, XYZ point)
        {
            bool isAnoSite = false;
            double k = lookForK(p1, p2);
            // True when point lies above the line y = p1.Y + k(x − p1.X), meaning greater Y at the
            // same X. Callers use it only for lines that are not vertical.
            if (point.Y - p1.Y - k * (point.X - p1.X) > 0)
                isAnoSite = true;
            return isAnoSite;
        }

        //计算斜率K
        public double lookForK(XYZ start, XYZ end)
        {
            double startx = start.X;
            double endX = end.X;
            double starty = start.Y;
            double endY = end.Y;
            double k_result = 0;
            // Plan slope dy/dx. A vertical line divides by zero, so callers test for vertical
            // lines before using it.
            k_result = (endY - starty) / (endX - startx);
            return k_result;
        }

        /// <summary>
        /// Clears the selection, lets the user pick any pipe, returns that pipe through the ref
        /// argument, and returns the point where the pick hit it.
        /// </summary>
        private XYZ SelectPipePoint(UIApplication uiApp, ref Pipe pipe)
        {
            XYZ point = null;

            Autodesk.Revit.UI.Selection.Selection sel = uiApp.ActiveUIDocument.Selection;
            //清除所有已经选择的东西
            sel.SetElementIds(new List<ElementId>());
            //拾取对象，选择点

            Autodesk.Revit.DB.Reference reference = sel.PickObject(ObjectType.Element, new JalleNia.CloudFamily.Utils.FilterElement.PipeFilter(), "Pick a pipe");

            pipe = uiApp.ActiveUIDocument.Document.GetElement(reference) as Pipe;

            point = reference.GlobalPoint;

            return point;
        }

        /// <summary>
        /// Uses the first pipe's line as the reference and checks each later pipe against it with a
        /// 0.0001 tolerance. One pipe gives true and an empty list gives false.
        /// </summary>
        protected bool PipesIsParallel(List<Pipe> pipes)
        {
            bool isParallel = false;
            if (pipes.Count > 0)
            {
                isParallel = true;
                IEnumerator isDelete = pipes.GetEnumerator();
                bool enum_bool = isDelete.MoveNext();
                Pipe pipe1 = isDelete.Current as Pipe;
                LineExtend pipeRb = new LineExtend(((pipe1.Location as LocationCurve).Curve as Line));
                enum_bool = isDelete.MoveNext();
                while (enum_bool)
                {
                    pipe1 = isDelete.Current as Pipe;
                    Line line1 = ((pipe1.Location as LocationCurve).Curve as Line);
                    isParallel = isParallel && pipeRb.IsParallel(line1, 0.0001);
                    enum_bool = isDelete.MoveNext();
                }
            }

            return isParallel;
        }

        /// <summary>
        /// Joins two equal-length pipe lists pair by pair. Returns 0 for a null or mismatched list,
        /// 1 when all pairs were processed, and 2 when an exception stops the loop.
        /// </summary>
        protected int ConnectTwoColumnsPipes(List<Pipe> fistColumn, List<Pipe> secondColumn)
        {
            int iReturn = 0;

            if (fistColumn != null && secondColumn != null)
            {
                if (fistColumn.Count == secondColumn.Count)
                {
                    try
                    {
                        for (int i = 0; i < fistColumn.Count; i++)
                        {
                            Line fisrtColumnPipeCurve = ((fistColumn[i]).Location as LocationCurve).Curve as Line;
                            Line secondColumnPipeCurve = ((secondColumn[i]).Location as LocationCurve).Curve as Line;

                            LineExtend line1 = new LineExtend(fisrtColumnPipeCurve);
                            LineExtend line2 = new LineExtend(secondColumnPipeCurve);
                            // Crossing pairs get a fitting. Collinear pairs are merged. Pairs that
                            // are parallel in plan but not collinear are left unconnected.
                            if (!line1.IsLineOnLine(secondColumnPipeCurve) && !line1.IsXYParallel(secondColumnPipeCurve))
                            {

                                XYZ v1 = (line1.EndPoint - line1.StartPoint).Normalize();
                                XYZ v2 = (line2.EndPoint - line2.StartPoint).Normalize();
                                //求两个向量夹角的弧度数
                                double angleOld = v1.AngleTo(v2);
                                //角度数
                                angleOld = angleOld * 180 / Math.PI;
                                PipeConnectHelp pipeConnect = new PipeConnectHelp();
                                Pipe firstPipe = fistColumn[i];
                                Pipe secondPipe = secondColumn[i];
                                // The angle depends on how each pipe was drawn. Directions (1,0,0)
                                // and (0,1,0) give 90° and use pipeconnectpipe; (1,0,0) and
                                // (−1,1,0) give 135° and use connect45Elbow.
                                if (CommonHelp.Lessthan_Or_Equal(angleOld, 90))
                                {
                                    pipeConnect.pipeconnectpipe(firstPipe, this.GetMidXYZ(firstPipe), secondPipe, GetMidXYZ(secondPipe), uiDoc.Document);
                                }
                                else
                                {
                                    pipeConnect.connect45Elbow(firstPipe, GetMidXYZ(firstPipe), secondPipe, GetMidXYZ(secondPipe), uiDoc.Document);
                                }
                            }
                            else if (line1.IsLineOnLine(secondColumnPipeCurve))
                            {
                                // The merged pipe replaces the second list's entry, so callers see
                                // it in the list they passed. Pipes of different systems are not
                                // merged, and the entry becomes null.
                                secondColumn[i] = this.CombLineOnLine(fistColumn[i], secondColumn[i]);
                                continue;
                            }
                        }

                        iReturn = 1;
                    }
                    catch (Exception ex)
                    {
                        ex.ToString();
                        iReturn = 2;
                    }
                }
            }
            return iReturn;
        }

        /// <summary>
        /// 上一列管道与新生成的一列管道连接
        /// </summary>
        /// <param name="fistColumn"></param>
        /// <param name="dicNoParallelPipes"></param>
        /// <returns></returns>
        private Dictionary<Pipe, Pipe> ConnectTwoColumnsPipes(List<Pipe> fistColumn, Dictionary<Pipe, Pipe> dicNoParallelPipes)
        {
            try
            {
                // Joins the previous column (by index) to the new pipes (by dictionary order) and
                // builds the dictionary of pipes to use as the next source. The dictionary's
                // enumeration order must match fistColumn's order.
                Dictionary<Pipe, Pipe> dicNewSourcePipes = new Dictionary<Pipe, Pipe>();
                int iCount = 0;
                foreach (KeyValuePair<Pipe, Pipe> kv in dicNoParallelPipes)
                {
                    // fistColumn must hold at least as many pipes as the dictionary; otherwise the
                    // index throws and the method returns null.
                    Line fisrtColumnPipeCurve = ((fistColumn[iCount]).Location as LocationCurve).Curve as Line;
                    Line secondColumnPipeCurve = ((kv.Value).Location as LocationCurve).Curve as Line;

                    LineExtend line1 = new LineExtend(fisrtColumnPipeCurve);
                    LineExtend line2 = new LineExtend(secondColumnPipeCurve);
                    if (!line1.IsLineOnLine(secondColumnPipeCurve) && !line1.IsXYParallel(secondColumnPipeCurve))
                    {

                        XYZ v1 = (line1.EndPoint - line1.StartPoint).Normalize();
                        XYZ v2 = (line2.EndPoint - line2.StartPoint).Normalize();
                        //求两个向量夹角的弧度数
                        double angleOld = v1.AngleTo(v2);
                        //角度数
                        angleOld = angleOld * 180 / Math.PI;
                        PipeConnectHelp pipeConnect = new PipeConnectHelp();
                        Pipe firstPipe = fistColumn[iCount];
                        Pipe secondPipe = kv.Value;
                        if (CommonHelp.Lessthan_Or_Equal(angleOld, 90))
                        {
                            pipeConnect.pipeconnectpipe(firstPipe, this.GetMidXYZ(firstPipe), secondPipe, GetMidXYZ(secondPipe), uiDoc.Document);
                        }
                        else
                        {
                            pipeConnect.connect45Elbow(firstPipe, GetMidXYZ(firstPipe), secondPipe, GetMidXYZ(secondPipe), uiDoc.Document);
                        }
                        // Connected pairs keep the new pipe as the next source.
                        dicNewSourcePipes.Add(kv.Key, kv.Value);
                    }
                    else
                    {
                        if (line1.IsLineOnLine(secondColumnPipeCurve))
                        {
                            // A null value marks a merge; GetCreatPipeList then uses the key in
                            // place of the new pipe. Pipes of different systems are not merged and
                            // the new pipe is kept.
                            if (this.CombLineOnLine(fistColumn[iCount], kv.Value) != null)
                                dicNewSourcePipes.Add(fistColumn[iCount], null);
                            else
                                dicNewSourcePipes.Add(kv.Key, kv.Value);
                        }
                    }
                    // Pairs that are parallel in plan but not collinear add nothing, so the next
                    // column can hold fewer pipes than this one.
                    iCount++;
                }

                return dicNewSourcePipes;
            }
            catch (Exception e)
            {
                e.ToString();
                return null;
            }
        }

        /// <summary>
        /// 1、生成的第一条支管、源管弯头连接，其他支管生成是三通
        /// 2、生成的第一条支管0偏移管道，其他offset的生成三通
        /// </summary>
        /// <param name="dicNoParallelPipes"></param>
        /// <param name="selectedPoint"></param>
        /// <returns></returns>
        private Dictionary<Pipe, Pipe> ConnectTwoColumnsPipes1(Dictionary<Pipe, Pipe> dicNoParallelPipes, XYZ selectedPoint)
        {
            // Connects each new pipe of the first leg to its source pipe when both lie in one
            // plane. The new pipe is teed in where the crossing lies on the source pipe, away from
            // its ends; otherwise it gets an elbow or an angled connection.
            Dictionary<Pipe, Pipe> dicNewSourcePipes = new Dictionary<Pipe, Pipe>();
            PipeConnectHelp pipeConnect = new PipeConnectHelp();
            string errMsg = string.Empty;
            string familySymbolName = GetFamilySymbolName(ConnectPipeStyle.管道四通接口);
            foreach (KeyValuePair<Pipe, Pipe> kv in dicNoParallelPipes)
            {
                Line fisrtColumnPipeCurve = ((kv.Key).Location as LocationCurve).Curve as Line;
                Line secondColumnPipeCurve = ((kv.Value).Location as LocationCurve).Curve as Line;

                if (fisrtColumnPipeCurve != null && secondColumnPipeCurve != null)
                {
                    Line unLine1 = Line.CreateUnbound(fisrtColumnPipeCurve.GetEndPoint(0), fisrtColumnPipeCurve.Direction);
                    Line unLine2 = Line.CreateUnbound(secondColumnPipeCurve.GetEndPoint(0), secondColumnPipeCurve.Direction);
                    IntersectionResultArray interResults = null;
                    // Intersecting two unbounded 3D lines gives a result only when they actually
                    // meet, so pipes at different heights fall through to the collinear check.
                    unLine1.Intersect(unLine2, out interResults);
                    if (interResults != null)
                    {
                        PipeExtend<Pipe> pipeE = new PipeExtend<Pipe>(kv.Key);
                        XYZ interPoint = interResults[0].XYZPoint;
                        // A crossing beyond the source pipe's ends, or within five diameters of an
                        // end, is handled by Pipe1ToPipe2Connect rather than by splitting the
                        // pipe.
                        if (pipeE.IsPointOnPipingCurve(interPoint))
                        {
                            if (!IsFourTimesPipeDiameterLength(kv, interPoint))
                            {
                                errMsg = Pipe1ToPipe2Connect(errMsg, kv);
                            }
                            else
                            {
                                var pipeList = pipeE.Separate(interResults[0].XYZPoint);
                                pipeList.Add(kv.Value);
                                FamilyInstance familyInstance = pipeConnect.TeeFittingConnPipe(pipeList, familySymbolName, ref errMsg);
                            }
                        }
                        else
                        {
                            errMsg = Pipe1ToPipe2Connect(errMsg, kv);
                        }
                        dicNewSourcePipes.Add(kv.Key, kv.Value);
                    }
                    else
                    {
                        // Lines that do not meet are handled only when collinear. Other pairs are
                        // left out of the result.
                        LineExtend line1 = new LineExtend(fisrtColumnPipeCurve);
                        if (line1.IsLineOnLine(secondColumnPipeCurve))
                        {
                            Pipe pipeOnLine = this.CombLineOnLine(kv.Key, kv.Value);

                            // Pipes of different systems are not merged (null); the new pipe is kept.
                            if (pipeOnLine != null)
                                dicNewSourcePipes.Add(pipeOnLine, null);
                            else
                                dicNewSourcePipes.Add(kv.Key, kv.Value);
                        }
                    }
                }
            }

            return dicNewSourcePipes;
        }

        /// <summary>
        /// Midpoint of the pipe's line, used as the pick point that tells the fitting helpers which
        /// pipe end to connect.
        /// </summary>
        private XYZ GetMidXYZ(Pipe pipe)
        {
            XYZ result = null;

            var pipecurve = (pipe.Location as LocationCurve).Curve as Line;
            result = (pipecurve.GetEndPoint(0) + pipecurve.GetEndPoint(1)) / 2;

            return result;
        }

        //重叠管道处理
        private Pipe CombLineOnLine(Pipe pipe1, Pipe pipe2)
        {
            Pipe pipe = null;

            PipeExtend<Pipe> rbpipeEx = new PipeExtend<Pipe>(pipe1);

            // Two overlapping pipes are merged only when their piping system types have the same
            // name. Otherwise nothing changes and null is returned, which callers treat as not
            // merged.
            var p1DNC = RevitVersionExtension.GetParameter(pipe1, BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM);
            var p2DNC = RevitVersionExtension.GetParameter(pipe2, BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM);

            Element dic1 = pipe1.Document.GetElement(p1DNC.AsElementId());
            Element dic2 = pipe2.Document.GetElement(p2DNC.AsElementId());
            String dicString1 = "";
            String dicString2 = "";
            if (dic1 != null)
            {
                dicString1 = dic1.Name;
            }
            if (dic2 != null)
            {
                dicString2 = dic2.Name;
            }

            if (dicString1 == dicString2)
            {
                // Combine receives pipe1 by ref, and whatever it leaves in pipe1 is returned as
                // the merged pipe.
                rbpipeEx.Combine(pipe2, ref pipe1);
                pipe = pipe1;
            }

            return pipe;
        }

        /// <summary>
        /// Maps a connection style to the fitting family name used by the tee and elbow helpers.
        /// Two styles map to the same name, and a style with no case returns an empty name.
        /// </summary>
        public string GetFamilySymbolName(ConnectPipeStyle pipeStyle)
        {
            string familySymbolName = "";
            switch (pipeStyle)
            {
                case ConnectPipeStyle.管道T型接口:
                    familySymbolName = "管道弯头";
                    break;
                case ConnectPipeStyle.管道四通接口:
                    familySymbolName = "管道T型三通";
                    break;
                case ConnectPipeStyle.管道斜三通接口:
                    familySymbolName = "管道斜三通";
                    break;
                case ConnectPipeStyle.管道自由斜接口间接口:
                    familySymbolName = "管道四通";
                    break;
                case ConnectPipeStyle.管道弯头:
                    familySymbolName = "管道弯头";
                    break;
            }
            return familySymbolName;
        }
    }
}
