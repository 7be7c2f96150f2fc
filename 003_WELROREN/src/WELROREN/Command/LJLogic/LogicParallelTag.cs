/*
 * Lets the user pick two points in the active view and then creates chained dimensions across the
 * parallel runs found between them, repeating until a pick is cancelled. Excute drives the loop.
 * Section, detail and elevation views go through MarkParaPipeLine, which gathers pipeline,
 * structural, grid and level elements, picks one set of parallel entries, aligns their points onto
 * a common line and hands grouped points to SendingMarkingLogicV12. Other views are handled
 * inline. Both paths build a short detail line at each dimension point, collect the detail lines'
 * references and create the dimensions inside a transaction, with FinishMarkLine creating one
 * dimension per collected DimDataClass. In the inline path, RecordMarkContentInfo then stores on
 * each host element the ids of the detail lines made for it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using WELROREN.HVAC;
using JalleNia.CloudFamily.RevitAPI2016;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using System.Linq;

namespace WELROREN.Command.LJLogic
{
    public partial class LogicParallelTag
    {
        /// <summary>
        /// These hold the UI application, its active UI document and that document, all set once by
        /// the constructor. Most methods work on this document and on its active view at the moment
        /// of the call.
        /// </summary>
        private UIApplication m_appUI = null;
        private Document m_doc = null;
        private UIDocument m_uiDocument = null;
        /// <summary>
        /// ActiveUIDocument is read only here, so the instance stays bound to the document that was
        /// active when it was built.
        /// </summary>
        public LogicParallelTag(UIApplication muiApp)
        {
            m_appUI = muiApp;
            m_uiDocument = m_appUI.ActiveUIDocument;
            m_doc = m_uiDocument.Document;
        }

        /// <summary>
        /// Runs the pick-and-dimension loop. Each pass takes two points, then either delegates to
        /// MarkParaPipeLine or dimensions one parallel group in its own transaction, then starts
        /// over. The loop ends when a pick is cancelled, the second pick is null, too few entries
        /// are found in the inline path, or an unexpected error occurs.
        /// </summary>
        public void Excute()
        {
            // PickPoint works on the view's work plane, so a view without a sketch plane gets one
            // before any pick. The resulting plane is passed to the element searches as the pick
            // plane.
            SketchPlane sketch = m_doc.ActiveView.SketchPlane;
            if (sketch == null)
            {
                sketch = CreatSketchPlane(m_doc);
            }
            var startPlane = sketch.GetPlane();

            // The value 0 turns on both the beam/floor/wall search and the grid/level search in
            // MarkParaPipeLine. It is also the mark style handed to QuickMarkManager.
            int markType = 0;//默认距离标注
            Selection select = this.m_appUI.ActiveUIDocument.Selection;
            while (true)
            {
                try
                {
                    // Pressing Esc during this pick throws OperationCanceledException, which is
                    // caught at the bottom to end the command without a message.
                    XYZ startPnt = select.PickPoint("请选择第一个点");
                    XYZ secondPnt = new XYZ();
                    // The jig is given the first point as its start and returns the second point.
                    // A null result ends the command just below.
                    using (QuickLocateJip tagJig = new QuickLocateJip(m_uiDocument))
                    {
                        tagJig.StartPoint = startPnt;
                        secondPnt = tagJig.PickEndPoint(startPnt, "请选择第二个点");
                        tagJig.Dispose();
                    }
                    if (secondPnt == null)
                    {
                        return;
                    }
                    // Section, detail and elevation views go through MarkParaPipeLine; every other
                    // view type uses the inline search that follows.
                    if (IsParallelPipeViewType(m_doc))
                    {
                        // MarkParaPipeLine returns Succeeded on every path, so this branch goes
                        // back to the first pick for another pair of points.
                        if (MarkParaPipeLine(m_uiDocument, startPnt, secondPnt, startPlane, markType) == Result.Succeeded)
                        {
                            continue;
                        }
                        return;
                    }
                    else
                    {
                        //过滤出所有符合要求的图元
                        IList<FilterType> elems = QuickMarkManager.GetElementByTwoPoint(m_doc, startPnt, secondPnt, startPlane);
                        //按照平行的方向分组
                        IList<IList<FilterType>> parallelGroup = QuickMarkManager.FilterParallelPipes(elems);
                        // Collects, from every parallel group, lines and pipes whose direction is
                        // at right angles to the picked segment. They are later added to the group
                        // flagged as vertical.
                        List<FilterType> verticalLines = new List<FilterType>();//垂直管
                        foreach (var lstPipe in parallelGroup)
                        {
                            foreach (var pp in lstPipe)
                            {
                                if (pp.Type == OperatorType.Line || pp.Type == OperatorType.Pipe)
                                {
                                    // For unit vectors the dot product is the cosine of their
                                    // angle. A magnitude below 0.01 means the run is within about
                                    // 0.57 degrees of perpendicular to the segment between the
                                    // picks. For example, a run along X with picks that differ
                                    // only in Y gives exactly 0.
                                    var disDir = (startPnt - secondPnt).Normalize();
                                    double angle = pp.Line.Line.Direction.DotProduct(disDir);
                                    if (CommonHelp.LessThan(Math.Abs(angle), 0.01))
                                    {
                                        verticalLines.Add(pp);
                                    }
                                }
                            }
                        }

                        // Only the first non-empty group whose first entry has VercialPipe set
                        // receives the perpendicular runs. The break stops the search after that
                        // group.
                        for (int i =0;i<parallelGroup.Count;i++)
                        {
                            var lstPipe = parallelGroup[i];
                            if (lstPipe.Count > 0)
                            {
                                var firP = lstPipe[0];
                                if (firP.VercialPipe)
                                {
                                    foreach (var ver in verticalLines)
                                    {
                                        lstPipe.Add(ver);
                                    }
                                    break;
                                }
                            }
                        }

                        //寻找距离鼠标拾取点最近的一组标注
                        elems = QuickMarkManager.GetMaxGroup(parallelGroup);
                        QuickMarkManager.RemoveIntersected(elems, secondPnt, m_doc, markType);
                        // With fewer than two remaining entries, or a failed CheckDimension, there
                        // is nothing to chain a dimension between. The user is told, and the whole
                        // command ends instead of asking for new points.
                        if (elems.Count < 2 || !QuickMarkManager.CheckDimension(elems))
                        {
                            System.Windows.Forms.MessageBox.Show("当前被管线遮挡，请调整视图方向");
                            return;
                        }
                        // Orders entries nearest-first by distance to the second pick before
                        // GetMarkInfo splits them into mark lines.
                        elems = elems.OrderBy(x => QuickMarkManager.GetDistance(x, secondPnt)).ToList();
                        //将DimData代表了一个完整的标注线，由于跨标注偏移量可能需要标注多条线，所以将DimData分了个组
                        IList<IList<BaseMark>> markLines = QuickMarkManager.GetMarkInfo(elems, secondPnt, markType);
                        // All detail lines and dimensions of this pass share one transaction. Any
                        // exception inside rolls it back without a message, and the loop goes on
                        // to the next pick.
                        using (var trans = new Transaction(m_doc, "建立标注"))
                        {
                            trans.Start();
                            try
                            {
                                #region 创建线 标注
                                XYZ tempPoint = null;
                                Line newLine = null;
                                Line detailLine = null;
                                DetailCurve detailCurve = null;
                                XYZ tmpDir = null;
                                Dimension dimMinimum = null;
                                DimensionType dimTypeMinimum = null;
                                ReferenceArray refs = null;
                                List<DimDataClass> lstDimPara = new List<DimDataClass>();
                                List<Dimension> lstDimMul = new List<Dimension>();
                                bool bIsVcPipe = false;
                                Dictionary<Element, IList<int>> dicDimElemID = new Dictionary<Element, IList<int>>();
                                string dimName = "标记";
                                string dimPrefix = "";
                                dimTypeMinimum = GetDimensionType(m_doc, dimName, dimPrefix);
                                // Each mark line becomes one dimension. The dimension line newLine
                                // is set once and reused by every mark line, so all dimensions of
                                // the pass lie on the same line.
                                foreach (var markLine in markLines)
                                {
                                    XYZ lastPnt = null;
                                    Line line = null;
                                    refs = new ReferenceArray();
                                    List<Line> detailLines = new List<Line>();
                                    foreach (var mark in markLine)
                                    {
                                        bIsVcPipe = mark.VercialPipe;
                                        tempPoint = mark.PPoint;
                                        // newLine runs from the first point of the first mark line
                                        // to the last point of the last one. For example, points
                                        // at x = 0, 2 and 5 across two mark lines give a line from
                                        // x = 0 to x = 5. If those two points coincide,
                                        // CreateBound throws and the pass is rolled back.
                                        if (newLine == null)
                                        {
                                            newLine = Line.CreateBound(tempPoint, markLines.Last().Last().PPoint);
                                        }
                                        // line is an unbound copy of newLine, made once per mark
                                        // line and used only by CompareDim. A point whose
                                        // projection lies within 1 mm of the previously kept point
                                        // is skipped, so two entries at the same spot do not add
                                        // two references.
                                        if (line == null)
                                        {
                                            line = newLine.Clone() as Line;
                                            if (line.IsBound)
                                            {
                                                line.MakeUnbound();
                                            }
                                            lastPnt = tempPoint;
                                        }
                                        else if (CompareDim(lastPnt, tempPoint, line))
                                        {
                                            continue;
                                        }
                                        else
                                        {
                                            lastPnt = tempPoint;
                                        }

                                        // tmpDir is fixed at the first kept point. It is
                                        // horizontal and at right angles to the dimension line, so
                                        // every tick is parallel and the dimension measures
                                        // between them.
                                        if (tmpDir == null)
                                        {
                                            tmpDir = newLine.Direction.CrossProduct(XYZ.BasisZ).Normalize();
                                        }

                                        // Each kept point gets a tiny detail line that ends at the
                                        // point and runs back along tmpDir. The reference of that
                                        // detail curve, not the element itself, is what the
                                        // dimension measures to.
                                        detailLine = Line.CreateBound(tempPoint.Subtract(tmpDir * 0.0032808398950131233),
                                            tempPoint);//创建细线，放码是一定要先建线，再建标注。
                                        detailLines.Add(detailLine);
                                        detailCurve = RevitVersionExtension.CreatHYDetailCurve(m_doc, detailLine);
                                        refs.Append(detailCurve.GeometryCurve.Reference);
                                        // Only elements of this document are recorded. An element
                                        // reached by several points gathers all its detail curve
                                        // ids in one list, for example [301, 305].
                                        if (!mark.IsLinkedElement)
                                        {
                                            if (dicDimElemID.ContainsKey(mark.element))
                                            {
                                                dicDimElemID[mark.element].Add(detailCurve.Id.IntegerValue);
                                            }
                                            else
                                            {
                                                IList<int> nddd = new List<int>();
                                                nddd.Add(detailCurve.Id.IntegerValue);
                                                dicDimElemID.Add(mark.element, nddd);
                                            }
                                        }
                                    }

                                    // All points of a mark line may have been skipped as
                                    // duplicates. NewDimension needs references, so such a mark
                                    // line is passed over.
                                    if (refs.IsEmpty)
                                    {
                                        continue;
                                    }

                                    // The type actually used by the created dimension replaces the
                                    // requested one for the following mark lines. If that type
                                    // hides its dimension line (value 0), the type is changed to
                                    // show it, which affects every dimension using that type.
                                    dimMinimum = m_doc.Create.NewDimension(m_doc.ActiveView, newLine, refs, dimTypeMinimum);
                                    dimTypeMinimum = dimMinimum.DimensionType;//可标注类型会的一根细线后，修改scale，最小偏移量后可能会变化，修改稍为不同
                                    var paraDimType = dimTypeMinimum.GetParameter(BuiltInParameter.DIM_DISPLAY_DIMENSION_LINE).AsInteger(); //全局参数修改dimtypemin也是无效的，所以创建细线后运行时修改dimversion
                                    if(paraDimType == 0)
                                        dimTypeMinimum.GetParameter(BuiltInParameter.DIM_DISPLAY_DIMENSION_LINE).Set(Convert.ToInt32(1));
                                    dimMinimum.ResetDimTextPos();
                                }
                                // bIsVcPipe holds the flag of the last mark read, including marks
                                // that were skipped. That single value decides for the whole pass
                                // whether a placement point must be picked first.
                                if (!bIsVcPipe)
                                {
                                    FinishMarkLine(lstDimPara, m_doc, dimTypeMinimum, dimMinimum, lstDimMul);
                                }
                                else
                                {
                                    // The suggested placement point is the midpoint of the shared
                                    // dimension line. Cancelling the pick (null) rolls back
                                    // everything created in this pass and ends the command.
                                    XYZ realPnt = (newLine.GetEndPoint(0) + newLine.GetEndPoint(1)) * 0.5;
                                    XYZ dimPoint = realPnt;
                                    using (var tagJig = new IndependentTagJig(m_uiDocument, lstDimPara))
                                    {
                                        dimPoint = tagJig.PickDimPoint(realPnt, "选择标注放置的位置");
                                        if (dimPoint == null)
                                        {
                                            trans.RollBack();
                                            return;
                                        }
                                        FinishMarkLine(lstDimPara, m_doc, dimTypeMinimum, dimMinimum, lstDimMul);
                                    }
                                }

                                // The data is written inside the same transaction, so a rollback
                                // also discards it.
                                if (dicDimElemID.Count > 0)
                                {
                                    //记录dim的内容
                                    RecordMarkContentInfo(dicDimElemID);
                                }
                                #endregion
                                // Regenerate brings the new dimensions and type changes up to date
                                // before the commit.
                                m_doc.Regenerate();
                                trans.Commit();
                            }
                            catch (Exception)
                            {
                                trans.RollBack();
                            }
                        }
                    }
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    // Esc during a point pick ends the command silently.
                    return;
                }
                catch (Exception ee)
                {
                    // Any other error, including one thrown from MarkParaPipeLine or the element
                    // searches, shows a generic message and ends the command. The exception text
                    // is read but not shown.
                    string message = ee.Message;
                    System.Windows.Forms.MessageBox.Show("抱歉，出现错误，请联系开发人员");
                    return;
                }
            }

        }


        /// <summary>
        /// 放码
        /// </summary>
        /// <param name="uiDoc"></param>
        /// <param name="lstInfo"></param>
        private void SendingMarkingLogicV12(UIDocument uiDoc, List<List<SectionDimData>> lstInfo)
        {
            // Unlike the inline path, no dimension is created inside the loop. Each inner list of
            // lstInfo becomes one DimDataClass holding its tick references, and FinishMarkLine
            // creates all the dimensions afterwards in this same transaction.
            Document document = uiDoc.Document;
            #region 创建线 标注
            using (var trans = new Transaction(document, "建立标注"))
            {
                trans.Start();
                try
                {
                    Line newLine = null;
                    Line detailLine = null;
                    DetailCurve detailCurve = null;
                    XYZ tmpDir = null;
                    Dimension dimMinimum = null;
                    DimensionType dimTypeMinimum = null;
                    ReferenceArray refs = null;
                    List<DimDataClass> lstDimPara = new List<DimDataClass>();
                    List<Dimension> lstDimMul = new List<Dimension>();
                    bool bIsVcPipe = false;
                    Dictionary<Element, IList<int>> dicDimElemID = new Dictionary<Element, IList<int>>();
                    string dimName = "标记";
                    string dimPrefix = "";
                    dimTypeMinimum = GetDimensionType(document, dimName, dimPrefix);

                    foreach (var l in lstInfo)
                    {
                        refs = new ReferenceArray();
                        List<Line> detailLines = new List<Line>();
                        XYZ lastPnt = null;
                        Line line = null;
                        foreach (var markInfo in l)
                        {
                            bIsVcPipe = markInfo.VercialPipe;
                            if (newLine==null)
                            {
                                // The shared dimension line comes from projecting the first point
                                // and the very last point of lstInfo onto the unbound line of the
                                // first entry, so it runs along that entry's direction. For
                                // example, a first entry along Y through the origin with points
                                // (0,0) and (3,4) gives a line from (0,0) to (0,4).
                                Line line1 = markInfo.Line.Line.Clone() as Line;
                                if (line1.IsBound)
                                {
                                    line1.MakeUnbound();
                                }
                                XYZ startpoint = line1.Project(markInfo.PointPro).XYZPoint;
                                XYZ endpoint = line1.Project(lstInfo.Last().Last().PointPro).XYZPoint;
                                newLine = Line.CreateBound(startpoint, endpoint);
                            }
                            // As in Excute, points whose projections fall within 1 mm of the
                            // previously kept point are skipped.
                            if (line == null)
                            {
                                line = newLine.Clone() as Line;
                                if (line.IsBound)
                                {
                                    line.MakeUnbound();
                                }
                                lastPnt = markInfo.PointPro;
                            }
                            else if (CompareDim(lastPnt, markInfo.PointPro, line))
                            {
                                continue;
                            }
                            else
                            {
                                lastPnt = markInfo.PointPro;
                            }

                            if (tmpDir == null)
                            {
                                // Crossing with the view direction keeps tmpDir at right angles to
                                // both the dimension line and the view direction, so every tick
                                // lies in the view plane.
                                tmpDir = newLine.Direction.CrossProduct(document.ActiveView.ViewDirection).Normalize();//将方向重置为info.View.ViewDirection，否则可能会引起标注的direction与refarray中的线的direction不一致而不能创建标注
                            }
                            detailLine = Line.CreateBound(markInfo.PointPro.Subtract(tmpDir * 0.0032808398950131233),
                            markInfo.PointPro);//创建细线，放码是一定要先建线，再建标注。
                            detailLines.Add(detailLine);
                            detailCurve = RevitVersionExtension.CreatHYDetailCurve(document, detailLine);
                            refs.Append(detailCurve.GeometryCurve.Reference);
                        }

                        if (refs.IsEmpty)
                        {
                            continue;
                        }
                        // m_line and m_lineNew both refer to the shared line. FinishMarkLine reads
                        // m_lineNew, so every group's dimension sits on that one line.
                        DimDataClass dimData = new DimDataClass();
                        Line ll = newLine;
                        dimData.m_line = ll;
                        dimData.m_lineNew = ll;
                        dimData.m_lstLine = detailLines;
                        dimData.m_refArray = refs;
                        dimData.m_VercialPipe = bIsVcPipe;
                        lstDimPara.Add(dimData);
                    }

                    // bIsVcPipe comes from the last entry read. When it is set, the user must
                    // first pick a placement point, and cancelling that pick rolls back every
                    // tick.
                    if (!bIsVcPipe)
                    {
                        FinishMarkLine(lstDimPara, document, dimTypeMinimum, dimMinimum, lstDimMul);
                    }
                    else
                    {
                        XYZ realPnt = (newLine.GetEndPoint(0) + newLine.GetEndPoint(1)) * 0.5;
                        XYZ dimPoint = realPnt;
                        using (var  tagJig = new IndependentTagJig(uiDoc, lstDimPara))
                        {
                            dimPoint = tagJig.PickDimPoint(realPnt, "选择标注放置的位置");
                            if (dimPoint == null)
                            {
                                trans.RollBack();
                                return;
                            }
                        }
                        FinishMarkLine(lstDimPara, document, dimTypeMinimum, dimMinimum, lstDimMul);
                    }

                    if (dicDimElemID.Count > 0)
                    {
                        //记录dim的内容
                        RecordMarkContentInfo(dicDimElemID);
                    }

                    document.Regenerate();
                    trans.Commit();
                }
                catch(Exception)
                {
                    // Any failure rolls back every tick and dimension of this call and shows a
                    // message. MarkParaPipeLine still returns Succeeded afterwards.
                    trans.RollBack();
                    System.Windows.Forms.MessageBox.Show("当前被管线遮挡，请调整视图方向");
                }
            }
            #endregion
        }


        /// <summary>
        /// Creates one dimension per DimDataClass, using its m_lineNew and its references, and adds
        /// each dimension to lstDimPara's companion list lstDimMul. That list is the only result
        /// the caller sees, because dimTypeMinimum and dimMinimum are value parameters and
        /// reassigning them here changes nothing outside. An exception on one entry stops the loop
        /// and leaves the earlier dimensions to the caller's transaction.
        /// </summary>
        private void FinishMarkLine(List<DimDataClass> lstDimPara,Document doc,DimensionType dimTypeMinimum,Dimension dimMinimum, List<Dimension> lstDimMul)
        {
            #region
            foreach (var dimPara in lstDimPara)
            {
                Line market = dimPara.m_lineNew;
                ReferenceArray refArray = dimPara.m_refArray;
                dimMinimum = doc.Create.NewDimension(doc.ActiveView, market, refArray, dimTypeMinimum);
                dimTypeMinimum = dimMinimum.DimensionType;//可标注类型会的一根细线后，修改scale，最小偏移量后可能会变化，修改稍为不同
                var paraDimType = dimTypeMinimum.GetParameter(BuiltInParameter.DIM_DISPLAY_DIMENSION_LINE).AsInteger();
                if (paraDimType == 0)
                    dimTypeMinimum.GetParameter(BuiltInParameter.DIM_DISPLAY_DIMENSION_LINE).Set(Convert.ToInt32(1));
                dimMinimum.ResetDimTextPos();
                lstDimMul.Add(dimMinimum);
            }
            #endregion
        }

        /// <summary>
        /// 根据前后两点 和 线 比较是否是一个线段
        /// </summary>
        /// <param name="prePoint"></param>
        /// <param name="nextPoint"></param>
        /// <param name="line"></param>
        /// <returns></returns>
        private bool CompareDim(XYZ prePoint, XYZ nextPoint, Line line)
        {
            // Both points are projected onto the line first, so only their spacing along it
            // counts. Points 0.5 mm apart along the line return true, and so do points any
            // distance apart across it. Any failure in projecting is swallowed and counts as
            // different points.
            try
            {
                //先求投影点
                prePoint = line.Project(prePoint).XYZPoint;
                nextPoint = line.Project(nextPoint).XYZPoint;
                double dis = CommonHelp.FeetToMM(prePoint.DistanceTo(nextPoint));
                if (CommonHelp.LessThan(dis, 1))
                {
                    //就是同一个点
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }


        /// <summary>
        /// 平行管立管标注
        /// </summary>
        /// <param name="uiDoc"></param>
        /// <param name="pp1"></param>
        /// <param name="pp2"></param>
        /// <param name="plane"></param>
        /// <param name="mark"></param>
        private Result MarkParaPipeLine(UIDocument uiDoc, XYZ pp1, XYZ pp2, Plane plane, int mark)
        {
            // Builds four candidate sets and passes each through
            // QuickMarkManager.GetElementByTwoPoint with the same picks and plane. It then
            // dimensions either the runs seen end-on or the largest group of parallel in-plane
            // runs, whichever set holds more distinct elements; ties go to the in-plane group.
            Document doc = uiDoc.Document;
            //顶视图底视图
            List<Element> listVer = GetElemsOfComprhsivPipeline(doc, true);
            //立面切面
            List<Element> listSide = new List<Element>();
            // A mark of 0 or 2 loads beams, floors and walls, and a mark of 0 or 1 loads grids and
            // levels. Excute passes 0, so both are loaded.
            if (mark == 2 || mark == 0)
            {
                listSide = GetElemsOfComprhsivPipeline(doc, false);
            }
            // Moves out of listVer every run whose direction is within 0.1 rad of the view
            // direction or its reverse. Afterwards listVer keeps the remaining runs and
            // viewSketches holds the end-on ones.
            List<Element> viewSketches = IntersectedSketchLine(doc, ref listVer);

            List<Element> lstPipesLink = new List<Element>();//链接文件中夹杂的管道会很多，单独处理
            List<Element> lstPipes = new List<Element>();//剥出来那些link的管道
            if (mark == 1 || mark == 0)
            {
                // lstPipesLink receives grids and lstPipes receives levels, each taken from the
                // host and its loaded links.
                lstPipesLink = GetElemsOfComprhsivPipeline(doc, BuiltInCategory.OST_Grids);
                lstPipes = GetElemsOfComprhsivPipeline(doc, BuiltInCategory.OST_Levels);

            }

            // Beams, floors and walls that run along the view direction are taken out of listSide
            // here. Together with the grids they form the second reference set.
            List<Element> viewSketches1 = IntersectedSketchLine(doc, ref listSide);

            viewSketches1.AddRange(lstPipesLink);

            List<Element> viewSketches1Floor2 = new List<Element>();
            viewSketches1Floor2.AddRange(lstPipes);

            #region 筛选出楼板的管道
            // Floors left in listSide, meaning those not running along the view direction, join
            // the levels as the third reference set.
            for (int i = 0; i < listSide.Count; ++i)
            {
                var floorElm = listSide[i];
                if (floorElm is Floor)
                {
                    viewSketches1Floor2.Add(floorElm);
                }
            }
            #endregion


            // The second argument is false only for the in-plane runs and true for the end-on runs
            // and the two reference sets.
            List<SectionDimData> lstPointLine = QuickMarkManager.GetElementByTwoPoint(doc, false, listVer, pp1, pp2, plane);
            List<SectionDimData> lstPointLineLink = QuickMarkManager.GetElementByTwoPoint(doc, true, viewSketches, pp1, pp2, plane);
            List<SectionDimData> lstPointLinklstPipes = QuickMarkManager.GetElementByTwoPoint(doc, true, viewSketches1, pp1, pp2, plane);
            List<SectionDimData> lstPointLinklstPipesFloor2 = QuickMarkManager.GetElementByTwoPoint(doc, true, viewSketches1Floor2, pp1, pp2, plane);

            #region 过滤
            // Only the in-plane entries are deduplicated before being grouped by direction. The
            // largest group is then weighed against the end-on set.
            FilterRepeatPipe(ref lstPointLine);
            #endregion
            var pipeLineGroup = QuickMarkManager.FilterParallelPipes(lstPointLine);


            List<SectionDimData> maxGroup = QuickMarkManager.GetMaxGroup(pipeLineGroup);

            List<List<SectionDimData>> lstMarksGroups = new List<List<SectionDimData>>();


            // Distinct element ids are counted because one element can give several entries. For
            // example, three entries from two pipes count as 2.
            List<ElementId> ids = new List<ElementId>();

            foreach (var item in maxGroup)
            {
                if (!ids.Contains(item.Element.Id))
                    ids.Add(item.Element.Id);
            }

            List<ElementId> ids1 = new List<ElementId>();

            foreach (var item in lstPointLineLink)
            {
                if (!ids1.Contains(item.Element.Id))
                    ids1.Add(item.Element.Id);
            }

            // When neither set holds an element, the user is told and Succeeded is returned, so
            // Excute asks for new points.
            if (ids.Count < 1 && ids1.Count<1)
            {
                // 说明立管不需要标注
                System.Windows.Forms.MessageBox.Show("当前被管线遮挡，请调整视图方向");
                return Result.Succeeded;
            }

            // Having more end-on elements than in-plane ones means lstPointLineLink is not empty,
            // so its index 0 exists. Structural elements with grids are appended when their first
            // entry is parallel to the first end-on entry within 0.0001. Otherwise floors with
            // levels are tried the same way, so at most one of the two sets is added.
            if (ids1.Count > ids.Count)
            {
                //优先选取link管道
                JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend lineMin = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(pp1, pp2);
                if (lstPointLinklstPipes.Count > 0 && lstPointLineLink[0].Line.IsParallel(lstPointLinklstPipes[0].Line.Line, 0.0001))
                {
                    //优先选取link管道
                    lstPointLineLink.AddRange(lstPointLinklstPipes);
                }
                else if (lstPointLinklstPipesFloor2.Count > 0 && lstPointLineLink[0].Line.IsParallel(lstPointLinklstPipesFloor2[0].Line.Line, 0.0001))
                {
                    //优先选取link管道
                    lstPointLineLink.AddRange(lstPointLinklstPipesFloor2);
                }

                JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend lineMinInit = null;
                Line lineInit = null;
                // Every entry after the first is given the first entry's LineExtend object, and
                // each point is projected onto an unbound copy of that line. This puts all points
                // on one line before sorting; for example, with a first line along X at y = 0, a
                // point (2, 3) becomes (2, 0).
                for (int i = 0; i < lstPointLineLink.Count; ++i)
                {
                    if (lineMinInit == null)
                    {
                        lineMinInit = lstPointLineLink[i].Line;
                    }
                    else
                    {
                        lstPointLineLink[i].Line = lineMinInit;
                    }
                    if (lineInit == null)
                    {
                        lineInit = lineMinInit.Line.Clone() as Line;
                        lineInit.MakeUnbound();
                    }

                    lstPointLineLink[i].PointPro = lineInit.Project(lstPointLineLink[i].PointPro).XYZPoint;
                }
                // SectionDimDataSort orders the aligned entries, and NearPriority splits them into
                // the inner lists that SendingMarkingLogicV12 turns into one dimension each.
                lstPointLineLink.Sort(new SectionDimDataSort());
                lstMarksGroups = QuickMarkManager.NearPriority(lstPointLineLink);
                SendingMarkingLogicV12(uiDoc, lstMarksGroups);
            }
            else
            {
                // This branch applies the same appending, aligning, sorting and grouping to the
                // largest in-plane group.
                if (maxGroup.Count > 0 && lstPointLinklstPipes.Count > 0 && maxGroup[0].Line.IsParallel(lstPointLinklstPipes[0].Line.Line, 0.0001))
                {
                    //优先选取link管道
                    maxGroup.AddRange(lstPointLinklstPipes);
                }
                else if (maxGroup.Count > 0 && lstPointLinklstPipesFloor2.Count > 0 && maxGroup[0].Line.IsParallel(lstPointLinklstPipesFloor2[0].Line.Line, 0.0001))
                {
                    //优先选取link管道
                    maxGroup.AddRange(lstPointLinklstPipesFloor2);
                }

                JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend lineMinInit = null;
                Line lineInit = null;
                for (int i = 0; i < maxGroup.Count; ++i)
                {
                    if (lineMinInit == null)
                    {
                        lineMinInit = maxGroup[i].Line;
                    }
                    else
                    {
                        maxGroup[i].Line = lineMinInit;
                    }
                    if (lineInit == null)
                    {
                        lineInit = lineMinInit.Line.Clone() as Line;
                        lineInit.MakeUnbound();
                    }

                    maxGroup[i].PointPro = lineInit.Project(maxGroup[i].PointPro).XYZPoint;
                }
                maxGroup.Sort(new SectionDimDataSort());
                lstMarksGroups = QuickMarkManager.NearPriority(maxGroup);

                SendingMarkingLogicV12(uiDoc, lstMarksGroups);
            }
            return Result.Succeeded;
        }

        /// <summary>
        /// 一条中心线 偏移两次
        /// </summary>
        /// <param name="lstSectionData"></param>
        private void FilterRepeatPipe(ref List<SectionDimData> lstSectionData)
        {
            // Builds a new list in order, keeping each entry that has a location line. Later
            // entries of other elements whose location line lies on a kept entry's line are
            // dropped, while entries of the same element wait for their own turn. For example, the
            // sequence A, B (on A's line), A again gives A, A. The caller's variable is replaced
            // through ref.
            if (lstSectionData == null || lstSectionData.Count < 1)
            {
                return;
            }
            List<SectionDimData> newList = new List<SectionDimData>();
            for (int i = 0; i < lstSectionData.Count; i++)
            {

                var temLine = lstSectionData[i].LocationLine;
                if (temLine == null)
                {
                    lstSectionData.RemoveAt(i);
                    --i;
                    continue;
                }
                newList.Add(lstSectionData[i]);

                for (int j = i + 1; j < lstSectionData.Count; ++j)
                {
                    if (lstSectionData[i].Element.Id==lstSectionData[j].Element.Id)
                    {
                        continue;
                    }
                    var line = lstSectionData[j].LocationLine;
                    if (line == null)
                    {
                        lstSectionData.RemoveAt(j);
                        --j;
                        continue;
                    }
                    if (temLine.IsLineOnLine(line.Line))
                    {
                        lstSectionData.RemoveAt(j);
                        --j;
                    }
                }
            }
            lstSectionData = newList;
        }

        /// <summary>
        /// 获取相交的元素
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="viewSketches"></param>
        /// <returns></returns>
        private List<Element> IntersectedSketchLine(Document doc, ref List<Element> viewSketches)
        {
            // Returns the matching elements and removes them from the caller's list in place. The
            // index steps back after each removal so the next element is not skipped.
            List<Element> listRes = new List<Element>();
            for (int i = 0; i < viewSketches.Count; i++)
            {
                Element element = viewSketches[i];
                if (!IntersectedSketchLineTarget(doc, element))
                {
                    continue;
                }
                listRes.Add(element);
                viewSketches.RemoveAt(i);
                i--;
            }
            return listRes;
        }

        /// <summary>
        /// 筛选 坡度参照线和 轴线
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="element"></param>
        /// <returns></returns>
        private bool IntersectedSketchLineTarget(Document doc, Element element)
        {
            // Compares the element's end-to-end direction with the view direction; an angle within
            // 0.1 rad of 0 or of π means the element runs toward or away from the viewer. Grids
            // use their curve and must be straight, and other elements use their LocationCurve
            // chord. An element without a LocationCurve throws, and like any other failure it
            // counts as false.
            try
            {
                XYZ normal = XYZ.BasisX;
                if (element is Grid)
                {
                    var lineGrid = (element as Grid).Curve as Line;
                    if (lineGrid == null)
                    {
                        return false;
                    }
                    normal = lineGrid.GetEndPoint(0) - lineGrid.GetEndPoint(1);
                }
                else
                {
                    normal = (element.Location as LocationCurve).Curve.GetEndPoint(0) - (element.Location as LocationCurve).Curve.GetEndPoint(1);
                }
                if (Math.Abs(normal.Normalize().AngleTo(doc.ActiveView.ViewDirection)) <= 0.1 ||
                    Math.Abs(normal.Normalize().AngleTo(doc.ActiveView.ViewDirection) - Math.PI) <= 0.1)
                {
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Written from its callers: true gives the runs of the comprehensive pipeline (pipes, ducts, cable
        /// trays, conduits), false the elements they are measured against (beams, floors, walls); both
        /// include those of linked files.
        /// </summary>
        public List<Element> GetElemsOfComprhsivPipeline(Document doc, bool isPipeline)
        {
            BuiltInCategory[] categories = isPipeline
                ? new[] { BuiltInCategory.OST_PipeCurves, BuiltInCategory.OST_DuctCurves, BuiltInCategory.OST_CableTray, BuiltInCategory.OST_Conduit }
                : new[] { BuiltInCategory.OST_StructuralFraming, BuiltInCategory.OST_Floors, BuiltInCategory.OST_Walls };
            // Each category is collected separately through the category overload, and the results
            // are concatenated in array order.
            return categories.SelectMany(c => GetElemsOfComprhsivPipeline(doc, c)).ToList();
        }

        /// <summary>
        /// 获取相关元素
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="buildInCategory"></param>
        /// <returns></returns>
        public List<Element> GetElemsOfComprhsivPipeline(Document doc, BuiltInCategory buildInCategory)
        {
            // Link instances are taken from the active view only, but elements of the category
            // come from the whole host document and from each loaded link's whole document.
            // Element types are excluded, and an unloaded link (null document) is skipped.
            List<Element> allElems = new List<Element>();
            List<Element> listComprehesPipe = new List<Element>(); //找到连接文件，区分连接和其他管道
            List<Element> listPipe = new List<Element>();
            listComprehesPipe = new FilteredElementCollector(doc, doc.ActiveView.Id).OfCategory(BuiltInCategory.OST_RvtLinks).WhereElementIsNotElementType().ToElements().ToList();
            ElementCategoryFilter elemCategoryFilter = new ElementCategoryFilter(BuiltInCategory.OST_Levels);
            ElementCategoryFilter elemCategoryFilter1 = new ElementCategoryFilter(BuiltInCategory.OST_Grids);
            FilteredElementCollector eleColle = new FilteredElementCollector(doc);
            listPipe = eleColle.OfCategory(buildInCategory).WhereElementIsNotElementType().ToElements().ToList();
            allElems.AddRange(listPipe);
            if (listComprehesPipe.Count > 0)
            {
                List<Element> listTheElement = new List<Element>();
                foreach (Element element in listComprehesPipe)
                {
                    listTheElement.Clear();
                    RevitLinkInstance revitLinkInstance = element as RevitLinkInstance;
                    Document linkedDocument = revitLinkInstance.GetLinkDocument();
                    if (linkedDocument == null)
                    {
                        continue;
                    }
                    eleColle = new FilteredElementCollector(linkedDocument);
                    listTheElement = eleColle.OfCategory(buildInCategory).WhereElementIsNotElementType().ToElements().ToList();
                    allElems.AddRange(listTheElement);
                }
            }

            return allElems;
        }

        /// <summary>
        /// 创建草图编辑环境
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        private SketchPlane CreatSketchPlane(Document document)
        {
            // Opens its own transaction, so it must run while no transaction is open, as Excute
            // does before any pick. The new plane passes through the view origin, normal to the
            // view direction, and becomes the active view's sketch plane.
            using (var trans = new Transaction(document, "创建草图平面"))
            {
                trans.Start();
                Plane plane = RevitVersionExtension.CreatePlane(document.ActiveView.ViewDirection, document.ActiveView.Origin);

                SketchPlane sketch = RevitVersionExtension.CreatSketchPlane(document, plane);
                document.ActiveView.SketchPlane = sketch;

                trans.Commit();
                return sketch;
            }
        }


        private List<ViewType> ViewTypeCollection()
        {
            // Builds a fresh list each call with four view types, in this order: floor plan,
            // ceiling plan, elevation and section.
            List<ViewType> views = new List<ViewType>();
            views.Add(ViewType.FloorPlan);
            views.Add(ViewType.CeilingPlan);
            views.Add(ViewType.Elevation);
            views.Add(ViewType.Section);
            return views;
        }


        private DimensionType GetDimensionType(Document document, string name, string prefix)
        {
            // The type comes from MarkOperation.GetDimensionTypeByName, which receives only the
            // document.
            DimensionType dimTypeIsoPipe = null;
            MarkOperation operation = new MarkOperation();
            dimTypeIsoPipe = operation.GetDimensionTypeByName(document);
            return dimTypeIsoPipe;
        }




        /// <summary>
        /// 检查是否是剖面、详图或立面视图
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        private bool IsParallelPipeViewType(Document doc)
        {
            // Floor plans, ceiling plans, 3D views and every other type return false, and Excute
            // then takes its inline path.
            bool isParallel = false;
            List<ViewType> viewTypes = new List<ViewType>()
            {
                ViewType.Section,
                ViewType.Detail,
                ViewType.Elevation
            };
            foreach(var viewType in viewTypes)
            {
                if (doc.ActiveView.ViewType == viewType)
                {
                    isParallel = true;
                    break;
                }
            }
            return isParallel;
        }

        #region 检查标注
        /// <summary>
        /// 记录标注信息到图元
        /// </summary>
        /// <param name="dicDimElemID"></param>
        private void RecordMarkContentInfo(Dictionary<Element, IList<int>> dicDimElemID)
        {
            // For each element, the key is built from the element id and the midpoint of its grid
            // curve or location curve. The value is its detail curve ids joined with "|", and the
            // pair is stored on the element through QuickMarkManager.StoreData. For example,
            // element 12 with curves 301 and 305 gives value "301|305" and a key starting
            // "Location:12_ScreenCenter:". This runs inside the caller's transaction, so an
            // element without a location curve throws and rolls back the whole pass.
            if (dicDimElemID == null || dicDimElemID.Count <= 0)
            {
                return;
            }
            Autodesk.Revit.DB.Curve curve = null;
            XYZ midPnt = null;
            string sOID = string.Empty;
            string sValue = string.Empty;
            string sKey = string.Empty;
            IList<int> nids = null;
            foreach (var item in dicDimElemID.Keys)
            {
                IDictionary<string, string> mapIdMarkInfo = new Dictionary<string, string>();

                if (item is Grid)
                {
                    Grid grid = item as Grid;
                    curve = grid.Curve;
                }
                else
                {
                    curve = (item.Location as LocationCurve).Curve;
                }


                midPnt = (curve.GetEndPoint(0) + curve.GetEndPoint(1)) * 0.5;
                nids = dicDimElemID[item];

                sValue = string.Join("|", nids);

                sOID = QuickMarkManager.PointToString(midPnt);
                sKey = string.Format("Location:{0}_ScreenCenter:{1}", item.Id.IntegerValue.ToString(), sOID);

                mapIdMarkInfo.Add(sKey, sValue);
                QuickMarkManager.StoreData(item, mapIdMarkInfo, true);
            }
        }
        #endregion
    }
}
