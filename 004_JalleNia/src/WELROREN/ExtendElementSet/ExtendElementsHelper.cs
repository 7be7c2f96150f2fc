/*
 * Lets a user drag a rectangle in a plan view, sorts the elements it catches by how their geometry
 * meets that rectangle, and then stretches or moves them by one vector.
 * SelectAndGroupExtendingElements has to run first. PickBox stores the picked box,
 * FindIntersectElements stores its corners in m_PickedBoxLines and fills the lists, and
 * DividExtendData turns the wholly caught elements into plan lines. Non-grid curves with one end
 * inside go to the intersect lists and are stretched at that end; wholly caught curves,
 * point-located elements and other caught elements go to m_InsideElemsList and are moved rigidly.
 * ExtendAndMovePickedElements reads those lists and the stored corners, edits the model and
 * regenerates, so the caller needs an open transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Utils.FamilyHelp;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using JalleNia.CloudFamily.RevitAPI2016;

namespace WELROREN.ExtendElementSet
{
    // 扩展图元的集合类
    public class ExtendElementsHelper
    {
        // 选框
        private PickedBox pck_PickutedBox = null;

        // 当前文档
        private Document doc = null;

        // 当前选择集
        private Selection pck_SelectedElementsSet = null;

        // 图元的集合(最后能够被扩展的)
        private List<Element> m_ExtendElements = new List<Element>();

        // 被扩展部分
        private List<Element> m_BeenExtendElements = new List<Element>();

        // 选择框范围线列表
        private List<XYZ> m_PickedBoxLines = null;

        // 图元移动的帮助类
        private RotateFamilyHelp m_MyFamilyHelper = new RotateFamilyHelp();

        // 相交的图元列表
        private List<Element> m_IntersectElemsList = new List<Element>();

        // 看起来要被扩展的直线集合
        private List<LineExtend> m_IntersectElemsLines = new List<LineExtend>();

        // 整个视图影响到的图元
        private List<LineExtend> m_InsideElemsLines = new List<LineExtend>();

        // 被扩展范围框内部的图元
        private List<Element> m_InsideElemsList = new List<Element>();

        // 范围框中的组内图元
        private List<Group> m_InsideGroup = new List<Group>();

        // 填充图案集合 
        private List<FilledRegion> m_InsideFillRegion = new List<FilledRegion>();

        // 信息
        private string m_InfoUtil;


        /// <summary>
        /// Exposes the elements with exactly one curve end inside the box; the setter replaces the
        /// list that ExtendIntersectElements later walks.
        /// </summary>
        public List<Element> IntersectElemList
        {
            get { return m_IntersectElemsList; }
            set { m_IntersectElemsList = value; }
        }

        /// <summary>
        /// Entries are added together with IntersectElemList, so the indexes match; non-grid lines
        /// run from the outside end to the inside end, while grid lines keep the grid's own end
        /// order.
        /// </summary>
        public List<LineExtend> InterectElemsLine
        {
            get { return m_IntersectElemsLines; }
            set { m_IntersectElemsLines = value; }
        }

        /// <summary>
        /// Plan lines for the wholly caught elements, filled only by DividExtendData after a pick.
        /// </summary>
        public List<LineExtend> InsideElemsLine
        {
            get { return m_InsideElemsLines; }
            set { m_InsideElemsLines = value; }
        }

        /// <summary>
        /// Everything MoveInsideElements shifts rigidly: curves and grids with both ends inside,
        /// point-located elements and caught elements that have neither kind of location.
        /// </summary>
        public List<Element> InsideElemList
        {
            get { return m_InsideElemsList; }
            set { m_InsideElemsList = value; }
        }

        /// <summary>
        /// Filled regions caught by the pick, kept apart from the curve and move lists.
        /// </summary>
        public List<FilledRegion> FilledRegions
        {
            get { return m_InsideFillRegion; }
            set { m_InsideFillRegion = value; }
        }

        /// <summary>
        /// Holds the localized message PickBox leaves when the active view is not a plan view;
        /// otherwise it stays as an earlier call left it, or null.
        /// </summary>
        public string OperateMsg
        {
            get { return m_InfoUtil; }
        }

        // 构造方法
        public ExtendElementsHelper(UIDocument uiDoc)
        {
            // Only the document and its selection are kept. The picked box and the corner list
            // stay null until SelectAndGroupExtendingElements runs. Nothing later clears the
            // lists, so a second pick on the same helper appends to the first pick's results.
            pck_PickutedBox = null;
            m_ExtendElements = new List<Element>();
            m_InsideElemsList = new List<Element>();
            m_PickedBoxLines = null;
            doc = uiDoc.Document;
            pck_SelectedElementsSet = uiDoc.Selection;
        }

        /// <summary>
        /// Runs the pick and sorts the caught elements. It must succeed before
        /// ExtendAndMovePickedElements, which relies on the corners and lists it fills. It returns
        /// false when the view is not a plan view or when all four lists stay empty.
        /// </summary>
        public bool SelectAndGroupExtendingElements()
        {
            // 选框范围
            IList<Element> picked = PickBox(ref pck_PickutedBox);
            // A null list means GetViewRange rejected the active view; OperateMsg then holds the
            // reason.
            if (picked == null)
            {
                return false;
            }
            // 查找 
            FindIntersectElements(picked, pck_PickutedBox);

            // Groups and filled regions count as a catch too, so a box that holds only a group
            // still returns true.
            if((IntersectElemList == null || IntersectElemList.Count < 1)
                && (InsideElemList == null || InsideElemList.Count < 1)
                && (m_InsideGroup == null || m_InsideGroup.Count < 1)
                && (FilledRegions == null || FilledRegions.Count < 1))
            {
                return false;
            }
            DividExtendData();
            return true;
        }

        private void DividExtendData()
        {
            // The first call adds the full lines of wholly caught curves and grids, and the second
            // adds the plan box edges of point-located family instances; both append to
            // m_InsideElemsLines.
            DividExtendIntersectionElemsData();
            DividExtendInsideElemsData();
        }

        // 分割处理 - 拉伸
        private void DividExtendIntersectionElemsData()
        {
            if(m_ExtendElements == null || m_ExtendElements.Count < 1)
            {
                return;
            }
            foreach (var item in m_ExtendElements)
            {
                LocationCurve lc = item.Location as LocationCurve;
                Curve tempCurve = null;
                // Every entry in m_ExtendElements came from ExtendFilter as a grid or from
                // FindIntersectElements as an element with a LocationCurve, so one of the two
                // branches below sets tempCurve.
                if(lc == null)
                {
                    if(item is Grid)
                    {
                        tempCurve = (item as Grid).Curve;
                    }
                }
                else
                {
                    tempCurve = lc.Curve;
                }
                // Only the two end points are kept, so an arc is reduced to its chord here.
                LineExtend tempLine = new LineExtend(tempCurve.GetEndPoint(0), tempCurve.GetEndPoint(1));
                m_InsideElemsLines.Add(tempLine);
            }
        }

        // 分割处理 - 整体移动
        private void DividExtendInsideElemsData()
        {
            if(m_BeenExtendElements == null || m_BeenExtendElements.Count < 1)
            {
                return;
            }

            foreach (var item in m_BeenExtendElements)
            {
                FamilyInstance fm = item as FamilyInstance;
                // Only family instances get a box; other point-located elements are still moved
                // through m_InsideElemsList but add no lines.
                if(fm == null)
                {
                    continue;
                }

                // 图纸上面的中心点
                BoundingBoxXYZ box = FamilyHelper.GetFamilyInstanceBox(fm);
                ConvertToPlane(box);
            }
        }

        // 图纸平面包围盒的中心图元信息
        private void ConvertToPlane(BoundingBoxXYZ box)
        {
            // Both corners are dropped to Z = 0 so that the edges lie in the same plane as the box
            // corners.
            XYZ max = CommonHelp.SetZValue(box.Max, 0);
            XYZ min = CommonHelp.SetZValue(box.Min, 0);

            LineExtend line = null;

            // 取到transform中的BasisZ,BasisY ,向外延伸
            Transform tf = box.Transform;

            // The line through max along BasisX is made unbounded so that min projects onto it.
            // With an identity transform, max (4,3,0) and min (0,0,0) give the corner (0,3,0) and
            // the edges (4,3)-(0,3) and (0,0)-(0,3).
            LineExtend tempLine = new LineExtend(max, max.Add(tf.BasisX));
            tempLine.MakeUnBound();
            XYZ tempMax = tempLine.GetProject(min);
            line = new LineExtend(max, tempMax);
            m_InsideElemsLines.Add(line);
            line = new LineExtend(min, tempMax);
            m_InsideElemsLines.Add(line);

            // The same projection along BasisY gives the other corner, here (4,0,0), and the edges
            // (4,3)-(4,0) and (0,0)-(4,0), which completes the four sides.
            tempLine = new LineExtend(max, max.Add(tf.BasisY));
            tempLine.MakeUnBound();
            XYZ tempMin = tempLine.GetProject(min);
            line = new LineExtend(max, tempMin);
            m_InsideElemsLines.Add(line);
            line = new LineExtend(min, tempMin);
            m_InsideElemsLines.Add(line);
        }


        

        // 选择需要影响的图元
        private IList<Element> PickBox(ref PickedBox _pickBox)
        {
            // Clearing the selection first means that, after the pick, the selection holds only
            // what FindIntersectElements and ExtendFilter add.
            pck_SelectedElementsSet.SetElementIds(new List<ElementId>());
            // The crossing box gives only two corners, and their order depends on the drag
            // direction; each later test orders them itself.
            _pickBox = pck_SelectedElementsSet.PickBox((PickBoxStyle.Crossing), LogicFacade.GetLanStr(code.ELE_FAIL_SELECT));

            // The view range supplies the Z extent, since the picked box is only a plan rectangle.
            double[] viewRanges = GetViewRange(doc.ActiveView);
            if(viewRanges == null)
            {
                m_InfoUtil = LogicFacade.GetLanStr(code.ELE_OPERATE_INVALIBLE_VIEW);
                return null;
            }

            Outline outline = CreatOutLine(viewRanges, _pickBox.Max, _pickBox.Min);

            // 创建一个 BBOX过滤器
            BoundingBoxIntersectsFilter bbFilter = new BoundingBoxIntersectsFilter(outline);

            // 根据过滤器 - 选择范围内的图元
            FilteredElementCollector collector = new FilteredElementCollector(doc, doc.ActiveView.Id);
            // The bounding-box filter catches anything whose box overlaps the outline, so an
            // element may be caught even though none of its geometry is inside. Later steps sort
            // these elements by their end points.
            IList<Element> collection = collector.WherePasses(bbFilter).ToElements();


            // 注释符号 - 这部分没有被连接到上面的元素里面
            FilteredElementCollector anotherCollector = new FilteredElementCollector(doc, doc.ActiveView.Id);
            // Tags are gathered from the whole view and added only when their head point lies in
            // the outline, with a tolerance of 1e-7.
            IList<Element> tagCollection = anotherCollector.OfClass(typeof(IndependentTag)).ToElements();

            foreach (var item in tagCollection)
            {
                // 三维空间
                if (item is IndependentTag)
                {
                    IndependentTag it = item as IndependentTag;

                    // 包含边线上
                    if (outline.Contains(it.TagHeadPosition, 0.0000001))
                    {
                        // This check keeps a tag caught by both collectors from appearing twice.
                        if(!collection.Contains(item))
                        {
                            collection.Add(item);
                        }
                    }
                }
            }
            return collection;
        }


        // 查找能够被扩展的图元
        private void ExtendFilter()
        {
            // Every grid in the active view is tested against the picked box on its own, apart
            // from the bounding-box collection.
            FilteredElementCollector m_Collector = new FilteredElementCollector(doc, doc.ActiveView.Id);
            IList<Element> elemsList = m_Collector.OfCategory(BuiltInCategory.OST_Grids).ToElements();
            if(elemsList == null || elemsList.Count < 1)
            {
                return;
            }

            foreach (var item in elemsList)
            {
                Grid grid = item as Grid;
                if(grid == null)
                {
                    continue;
                }

                Curve tempCurve = grid.Curve;
                // 1 means both ends are inside, 0 means one end, and -1 neither; grids with
                // neither end inside are ignored even when they cross the box.
                int isExtendElem = LineInPickedBox(pck_PickutedBox, tempCurve);

                // 被扩展的直线元素
                if(isExtendElem == 1)
                {
                    // A grid with both ends inside is moved whole, and
                    // DividExtendIntersectionElemsData later adds its full line.
                    pck_SelectedElementsSet.AddToSelection(item);
                    m_ExtendElements.Add(grid);
                    m_InsideElemsList.Add(grid);
                }

                // 扩展的图元，看起来像直线
                else if(isExtendElem == 0)
                {
                    pck_SelectedElementsSet.AddToSelection(item);
                    // Grid lines keep the grid's own end order, unlike the outside-to-inside lines
                    // from LineInSelectBox.
                    LineExtend intersectLine = new LineExtend(tempCurve.GetEndPoint(0), tempCurve.GetEndPoint(1));
                    m_IntersectElemsLines.Add(intersectLine);
                    m_IntersectElemsList.Add(grid);
                }
            }
        }

        // 曲线对象在选择框内
        private int LineInPickedBox(PickedBox _pickBox, Curve lineCurve)
        {
            int outcome = -1;
            XYZ pckedMax = _pickBox.Max;
            XYZ pckedMin = _pickBox.Min;
            double max_x = pckedMax.X;
            double min_x = pckedMin.X;
            double max_y = pckedMax.Y;
            double min_y = pckedMin.Y;
            // The pick may be dragged in any direction, so each axis is ordered first; only X and
            // Y are compared.
            changeValue(ref max_x, ref min_x);
            changeValue(ref max_y, ref min_y);
            XYZ lineP1 = lineCurve.GetEndPoint(0);
            XYZ lineP2 = lineCurve.GetEndPoint(1);
            // With a box from (0,0) to (10,10), a grid from (5,5) to (20,5) has one end inside and
            // yields 0.
            if(IsInAreaByTwoPoints(lineP1, max_x, min_x, max_y, min_y) && !IsInAreaByTwoPoints(lineP2, max_x, min_x, max_y, min_y) 
                || !IsInAreaByTwoPoints(lineP1, max_x, min_x, max_y, min_y) && IsInAreaByTwoPoints(lineP2, max_x, min_x, max_y, min_y))
            {
                outcome = 0;
            }
            else if(IsInAreaByTwoPoints(lineP1, max_x, min_x, max_y, min_y) && IsInAreaByTwoPoints(lineP2, max_x, min_x, max_y, min_y))
            {
                outcome = 1;
            }
            else
            {
                outcome = -1;
            }
            return outcome;
        }

        bool IsInAreaByTwoPoints(XYZ p, double max_x, double min_x, double max_y, double min_y)
        {
            bool result = false;
            // A point on the box edge counts as inside here, unlike ContainsXYZ, which uses strict
            // comparisons.
            if(XPointInArea(p.X, min_x, max_x) && XPointInArea(p.Y, min_y, max_y))
            {
                result = true;
            }
            return result;
        }

        bool XPointInArea(double p, double min, double max)
        {
            bool isInArea = true;
            if(p >= min && p <= max)
            {
                isInArea = true;
            }
            else
            {
                isInArea = false;
            }
            return isInArea;
        }

        // 交换值
        void changeValue(ref double max, ref double min)
        {
            double temp1 = max;
            double temp2 = min;
            // After the call max is not less than min; equal values pass through unchanged.
            if(max < min)
            {
                temp1 = min;
                temp2 = max;
            }
            max = temp1;
            min = temp2;
        }

        // 寻找相交的图元
        private void FindIntersectElements(IList<Element> _elements, PickedBox pickBox)
        {
            // The corner list must be set before ExtendFilter and LineInSelectBox run, and every
            // later containment test in the stretch step reads it too.
            m_PickedBoxLines = CreateWireFramePoints(pickBox);
            LineExtend line = null;

            // Grids are sorted here, so the loop below skips any grid in the picked list and no
            // grid is added twice.
            ExtendFilter();
            
            foreach (var item in _elements)
            {
                Category category = item.Category;
                BuiltInCategory builCategory = (BuiltInCategory)(category.Id.IntegerValue);

                // 相机
                if (builCategory == BuiltInCategory.OST_Cameras)
                {
                    // Cameras are neither selected nor sorted.
                    continue;
                }

                // 加入到选择集
                pck_SelectedElementsSet.AddToSelection(item);

                // 组
                if (item is Group)
                {
                    Group tempGroup = item as Group;
                    // Groups are recorded and skip all other sorting, so they never reach the move
                    // list.
                    m_InsideGroup.Add(tempGroup);
                    continue;
                }


                // 填充区域 - 另外验证截取
                if (item is FilledRegion)
                {
                    FilledRegion fld = item as FilledRegion;
                    // Filled regions likewise bypass the curve and move lists.
                    m_InsideFillRegion.Add(fld);
                    continue;
                }


                // 选择线
                Location lc = item.Location;
                // Grids enter this branch only to be skipped, because ExtendFilter has already
                // handled them.
                if(lc is LocationCurve || item is Grid)
                {
                    // 直线
                    Curve curve = null;
                    if(item is Grid)
                    {
                        continue;
                    }
                    else
                    {
                        LocationCurve locationCurve = lc as LocationCurve;
                        curve = locationCurve.Curve;
                    }

                    // 有两个点在包围框内
                    switch (LineInSelectBox(curve, ref line))
                    {
                        case 0:
                            m_IntersectElemsLines.Add(line);
                            m_IntersectElemsList.Add(item);
                            break;
                        case 1:
                            m_ExtendElements.Add(item);
                            m_InsideElemsList.Add(item);
                            break;
                        // Both ends outside: the box only overlaps its bounding box, so it is
                        // neither stretched nor moved.
                        case -1:
                            break;
                        default:
                            break;
                    }
                }

                //LocationPoint 族，文字标识
                else if(lc is LocationPoint)
                {
                    // 族实例
                    m_BeenExtendElements.Add(item);
                    // Point-located elements are moved and are also listed in
                    // m_BeenExtendElements, from which DividExtendInsideElemsData draws box edges.
                    m_InsideElemsList.Add(item);
                }

                // 构件
                else
                {
                    // Any other caught element, such as one with no location, is moved whole.
                    m_InsideElemsList.Add(item);
                }
            }
        }

        // 有两个点在包围框内
        private int LineInSelectBox(Curve lc, ref LineExtend _line)
        {
            XYZ p1 = lc.GetEndPoint(0);
            XYZ p2 = lc.GetEndPoint(1);
            // The ends are flattened to Z = 0 to match the corner list, which also lies at Z = 0.
            XYZ tempP1 = CommonHelp.SetZValue(p1, 0);
            XYZ tempP2 = CommonHelp.SetZValue(p2, 0);
            bool flag1 = RevitToolsHelp.Contains(tempP1, m_PickedBoxLines);
            bool flag2 = RevitToolsHelp.Contains(tempP2, m_PickedBoxLines);
            // -2 is never returned, because the four branches below cover every combination of the
            // two flags.
            int outcome = -2;
            if (!flag1 && !flag2) outcome = -1;
            else if (flag1 && !flag2)
            {
                outcome = 0;
                // The line always runs from the outside end to the inside end; here p1 is inside,
                // so p2 comes first.
                _line = new LineExtend(tempP2, tempP1);
            }
            else if (!flag1 && flag2)
            {
                outcome = 0;
                _line = new LineExtend(tempP1, tempP2);
            }
            else outcome = 1;
            return outcome;
        }


        // 构造范围框
        private List<XYZ> CreateWireFramePoints(PickedBox pickDirection)
        {
            List<XYZ> lineList = new List<XYZ>();
            double max_x = pickDirection.Max.X;
            double max_y = pickDirection.Max.Y;
            double min_x = pickDirection.Min.X;
            double min_y = pickDirection.Min.Y;
            // The corners go around the rectangle in order, so consecutive entries, plus the wrap
            // from the last entry to the first, are its edges, as IntersectElemInSelBox uses them.
            lineList.Add(new XYZ(max_x, max_y, 0));
            lineList.Add(new XYZ(max_x, min_y, 0));
            lineList.Add(new XYZ(min_x, min_y, 0));
            lineList.Add(new XYZ(min_x, max_y, 0));
            return lineList;
        }

        // 获取框选区域
        private double[] GetViewRange(View planView)
        {
            // Only plan views have a view range; any other view makes PickBox abort the pick.
            if (!(planView is ViewPlan)) return null;

            Document viewDoc = planView.Document;
            // 定义创立一个double数据
            double[] viewRanges = new double[2];
            // 获得PlanView对应的viewrange
            ViewPlan plan = planView as ViewPlan;
            PlanViewRange viewRange = plan.GetViewRange();
            // 得到基线
            ElementId phId_base = viewRange.GetLevelId(PlanViewPlane.TopClipPlane);
            // 30 is the height above the base level used when the levels below cannot be resolved;
            // Revit lengths are in feet.
            double baseHeight = 30;
            //设计PlanView的最顶部
            ElementId phId_top = viewRange.GetLevelId(PlanViewPlane.CutPlane);
            if ((phId_top != null) && (doc.GetElement(phId_base) != null) && (doc.GetElement(phId_top) is Level))
            {
                Level levelTop = doc.GetElement(phId_top) as Level;
                // When both levels resolve, the top works out to the cut plane's absolute height.
                // A cut level at 10 with offset 4 and a top-clip level at 20 give baseHeight -6,
                // so viewRanges[1] = 20 + (-6) = 14.
                baseHeight = levelTop.Elevation + viewRange.GetOffset(PlanViewPlane.CutPlane) - (doc.GetElement(phId_base) as Level).Elevation;
            }


            // A top clip plane set to unlimited has no level: the view's own level is the base then,
            // and the top lies the default 30 ft above it.
            Level level_base = (doc.GetElement(phId_base) as Level) ?? plan.GenLevel;
            double baseElevation = level_base.Elevation;
            viewRanges[1] = baseElevation + baseHeight;

            // 设置底部
            ElementId phId_bottom = viewRange.GetLevelId(PlanViewPlane.BottomClipPlane);
            // An id of zero or less, as for an unlimited bottom clip, puts the bottom at the base
            // elevation found above.
            if (phId_bottom.IntegerValue <= 0)
            {
                viewRanges[0] = baseElevation;
            }
            else
            {
                // Otherwise the bottom is the bottom level's elevation plus its offset; for
                // example, level 0 with offset -2 gives -2.
                double subHeight = viewRange.GetOffset(PlanViewPlane.BottomClipPlane);
                Level levelBottom = doc.GetElement(phId_bottom) as Level;
                double levelBottomHeight = levelBottom.Elevation;
                viewRanges[0] = levelBottomHeight + subHeight;
            }
            return viewRanges;
        }

        // 创建最大范围框
        //因为这里的BoundingBoxXYZ的结果不正确，需要自己构造包含体
        //将选取的视图检查，保证ViewPlan
        //得到ViewRange中底部的高度和顶部的高度
        //顶部最大,满足最先备选条件
        //由给定的2D区域和高度值创建三维的模型框包含体
        public Outline CreatOutLine(double[] viewRanges, XYZ point1, XYZ point2)
        {
            Outline outline = null;
            // The two picked corners are sorted so that the outline's first point is the minimum,
            // and the view range replaces their Z. Picks (10,2) and (3,8) give (3,2,bottom) and
            // (10,8,top).
            XYZ[] pts = ComputePoints(point1, point2);
            XYZ p01 = new XYZ(pts[0].X, pts[0].Y, viewRanges[0]);
            XYZ p02 = new XYZ(pts[1].X, pts[1].Y, viewRanges[1]);
            outline = new Outline(p01, p02);
            return outline;
        }

        // 计算最外部能全包围的空间框
        private XYZ[] ComputePoints(XYZ point1, XYZ point2)
        {
            XYZ[] result = new XYZ[2];
            // 定义为一个xyz数组和包含体
            double max_x = 0;
            double min_x = 0;
            double max_y = 0;
            double min_y = 0;
            // 比较x坐标和y坐标
            if (point1.X > point2.X)
            {
                min_x = point2.X;
                max_x = point1.X;
            }
            else
            {
                max_x = point2.X;
                min_x = point1.X;
            }

            if(point1.Y > point2.Y)
            {
                min_y = point2.Y;
                max_y = point1.Y;
            }
            else
            {
                max_y = point2.Y;
                min_y = point1.Y;
            }
            // Both returned points lie at Z = 0; CreatOutLine then replaces Z with the view range.
            result[0] = new XYZ(min_x, min_y, 0);
            result[1] = new XYZ(max_x, max_y, 0);
            return result;
        }

        // 全部移动
        public bool ExtendAndMovePickedElements(XYZ vector)
        {
            // This method edits the model, so the caller must hold an open transaction; it relies
            // on the corners and lists filled by SelectAndGroupExtendingElements.
            if (vector == null)
                return false;

            // Stretching runs before the rigid move, so the end and join tests in
            // DealWithWallIntersect and DealWithCommenLine read positions as they were at the
            // pick.
            bool extendSucessInterect = ExtendIntersectElements(vector);
            bool extendSucessInside = MoveInsideElements(vector);
            extendGroupInside(vector);

            // Returns false, without regenerating, only when both lists were empty; elements that
            // individually stayed unchanged still count as success.
            if (!extendSucessInside && !extendSucessInterect)
            {
                return false;
            }
            // Regenerate brings the changed geometry up to date before the caller continues.
            doc.Regenerate();
            return true;
        }

        // 扩展组中的图元
        private bool extendGroupInside(XYZ movevector)
        {
            return true;
        }

        // 创建一条线
        private Line createLineRevitExistLine(XYZ p1, XYZ p2)
        {
            // Coincident points return null rather than reaching Line.CreateBound, which needs two
            // distinct points.
            if (p1.IsAlmostEqualTo(p2))
                return null;
            return Line.CreateBound(p1, p2);

        }

        // 被拉伸的图元两端点是否在范围框内
        private bool IntersectElemInSelBox(Line line)
        {
            XYZ p1 = line.GetEndPoint(0);
            XYZ p2 = line.GetEndPoint(1);
            // A line with either flattened end inside the box counts at once; otherwise it still
            // counts when it crosses any box edge.
            if (RevitToolsHelp.Contains(CommonHelp.SetZValue(p1, 0), m_PickedBoxLines)
                || RevitToolsHelp.Contains(CommonHelp.SetZValue(p2, 0), m_PickedBoxLines))
            {
                return true;
            }

           
            // The four edges follow the corner order from CreateWireFramePoints, with the last
            // edge closing back to the first corner.
            LineExtend tempLine1 = new LineExtend(m_PickedBoxLines[0], m_PickedBoxLines[1]);
            LineExtend tempLine2 = new LineExtend(m_PickedBoxLines[1], m_PickedBoxLines[2]);
            LineExtend tempLine3 = new LineExtend(m_PickedBoxLines[2], m_PickedBoxLines[3]);
            LineExtend tempLine4 = new LineExtend(m_PickedBoxLines[3], m_PickedBoxLines[0]);

            bool flag1 = tempLine1.IntersectionPoint(line) != null;
            bool flag2 = tempLine2.IntersectionPoint(line) != null;
            bool flag3 = tempLine3.IntersectionPoint(line) != null;
            bool flag4 = tempLine4.IntersectionPoint(line) != null;
            if (flag1 || flag2 || flag3 || flag4)
                return true;
            return false;
        }

        // 填充图案替换区域
        private Line FilledRegionCurveLoop(FilledRegion fld, XYZ p, XYZ move, ref List<Curve> trueList, Line _srcLine = null)
        {
            // Walks every boundary loop and acts on the first straight segment that has an end at
            // p, skipping _srcLine in either direction; arcs and other curves are passed over.
            IList<CurveLoop> loop = fld.GetBoundaries();
            foreach (var item in loop)
            {
                CurveLoopIterator iterator = item.GetCurveLoopIterator();
                while (iterator.MoveNext())
                {
                    Curve seg = iterator.Current;
                    if (seg is Line)
                    {
                        XYZ p1 = seg.GetEndPoint(0);
                        XYZ p2 = seg.GetEndPoint(1);
                        bool isEqual = false;
                        if (_srcLine != null)
                        {
                            isEqual = (_srcLine.GetEndPoint(0).IsAlmostEqualTo(p1) && _srcLine.GetEndPoint(1).IsAlmostEqualTo(p2)
                                || _srcLine.GetEndPoint(0).IsAlmostEqualTo(p2) && _srcLine.GetEndPoint(1).IsAlmostEqualTo(p1));
                        }
                        if (isEqual)
                            continue;
                        // The matched segment goes into trueList, and a copy with its end at p
                        // shifted by move is returned. Null comes back when no segment matches or
                        // when the shifted copy would have zero length.
                        if (p.IsAlmostEqualTo(p1))
                        {
                            trueList.Add(seg);
                            return createLineRevitExistLine(p1 + move, p2);
                        }
                        else if (p.IsAlmostEqualTo(p2))
                        {
                            trueList.Add(seg);
                            return createLineRevitExistLine(p1, p2 + move);
                        }
                    }
                }
            }
            return null;
        }

        // 这里的曲线链，需要排序（保证后面的曲线的点与离它最近的曲线是之前已经有的点）
        private void SortUnOrderList(ref List<Curve> trueList)
        {
            if (trueList == null || trueList.Count <= 0)
                return;
            List<Curve> tempSortList = new List<Curve>();
            // The first curve fixes the start of the chain, and its last tessellated point, its
            // end, is where the next curve must start.
            Curve firstCurve = trueList[0];
            tempSortList.Add(firstCurve);
            trueList.RemoveAt(0);
            int i = firstCurve.Tessellate().Count - 1;
            XYZ expectP = firstCurve.Tessellate()[i];
            SortItem(firstCurve.GetEndPoint(0), ref expectP, trueList, tempSortList);
            // trueList is replaced by the chain, and curves that never joined it are left out, for
            // example a curve whose end rather than its start touches the chain. Curves A (0→1), C
            // (2→0) and B (1→2) come back as A, B, C.
            trueList = tempSortList;
        }

        // 递归排序
        private void SortItem(XYZ firstP, ref XYZ expectP, List<Curve> source, List<Curve> target)
        {
            // Recursion stops when no curves remain, when the chain has closed back on its start
            // point, or when no remaining curve starts at expectP.
            if (source == null || source.Count <= 0 || target == null || firstP.IsAlmostEqualTo(expectP))
                return;

            for (int j = 0; j < source.Count; j++)
            {
                // Only each curve's start point is matched, so the chain follows the curves' own
                // directions.
                if (source[j].GetEndPoint(0).IsAlmostEqualTo(expectP))
                {
                    int count = source[j].Tessellate().Count;
                    expectP = source[j].Tessellate()[count - 1];
                    target.Add(source[j]);
                    source.RemoveAt(j);
                    SortItem(firstP, ref expectP, source, target);
                    return;
                }
            }
        }

        // 范围框内是否包含直线点
        private bool PickedBoxContainsCurve(PickedBox a, Curve _curve)
        {
            // The curve counts when any tessellated point lies strictly inside the box, so a curve
            // that only touches the edge does not.
            IList<XYZ> tempPoints = _curve.Tessellate();
            foreach (var item in tempPoints)
            {
                if (ContainsXYZ(a, item))
                {
                    return true;
                }
            }
            return false;
        }

        // 范围框内是否包含填充区域角点
        private int PickedBoxContainsFillRegionPoint(PickedBox a, FilledRegion b)
        {
            // Returns 0 when every tessellated boundary point lies strictly inside the box, 1 when
            // a boundary curve that is neither a line nor an arc has a point inside, and 2
            // otherwise.
            IList<CurveLoop> curvelist = b.GetBoundaries();
            bool flag = true;
            foreach (var loop in curvelist)
            {
                CurveLoopIterator loopIterator = loop.GetCurveLoopIterator();
                while (loopIterator.MoveNext())
                {
                    Curve curItem = loopIterator.Current;
                    foreach (var ptf in curItem.Tessellate())
                    {
                        if (!ContainsXYZ(a, ptf))
                        {
                            flag = false;
                            // Each break leaves only one level of the nested loops; the flag
                            // checks below carry the exit out to the outermost loop.
                            break;
                        }
                    }
                    if(!flag)
                    {
                        break;
                    }
                }

                if(!flag)
                {
                    break;
                }
            }
            if (flag) return 0;

            foreach (var loop in curvelist)
            {
                CurveLoopIterator loopIterator = loop.GetCurveLoopIterator();
                CurveLoop newLoop = new CurveLoop();
                while (loopIterator.MoveNext())
                {
                    Curve curItem = loopIterator.Current;
                    // Lines and arcs are skipped in this second pass, so a region bounded only by
                    // lines and arcs never returns 1.
                    if((curItem is Line) || (curItem is Arc))
                    {
                        continue;
                    }
                    foreach (var ptf in curItem.Tessellate())
                    {
                        if (ContainsXYZ(a, ptf))
                        {
                            return 1;
                        }
                    }
                }
            }
            return 2;
        }

        // 是否包含xyz点
        private bool ContainsXYZ(PickedBox pickBox, XYZ pts)
        {
            double max_x = pickBox.Max.X;
            double min_x = pickBox.Min.X;
            double max_y = pickBox.Max.Y;
            double min_y = pickBox.Min.Y;
            // The corners are ordered per axis first, because the pick may be dragged in any
            // direction.
            if (max_x < min_x)
            {
                max_x = pickBox.Min.X;
                min_x = pickBox.Max.X;
            }
            if (max_y < min_y)
            {
                max_y = pickBox.Min.Y;
                min_y = pickBox.Max.Y;
            }


            // Strict comparisons leave points on the edge outside: with X from 0 to 10, X = 10
            // fails here although LineInPickedBox accepts it.
            if (pts.X > min_x && pts.X < max_x && pts.Y > min_y && pts.Y < max_y)
            {
                return true;
            }
            return false;
        }

        #region 普通族实例

        // 移动普通的族实例
        private bool MoveInsideElements(XYZ vector)
        {
            if (m_InsideElemsList == null || m_InsideElemsList.Count < 1)
            {
                return false;
            }
            // All rigidly moved elements go to the helper in one call with the same vector.
            m_MyFamilyHelper.MoveElements(vector, m_InsideElemsList);
            return true;
        }

        #endregion

        #region Revit图元


        // 处理和Revit图元的交集
        private bool ExtendIntersectElements(XYZ vector)
        {
            // Returns true whenever the list has entries, whatever each element's handler did.
            if (m_IntersectElemsList == null || m_IntersectElemsList.Count < 1)
            {
                return false;
            }

            foreach (var item in m_IntersectElemsList)
            {
                // 处理轴网
                if(item is Grid)
                {
                    // Grids in this list are passed over, so a grid with one end inside stays
                    // where it is.
                    continue;
                }

                // 处理 墙
                // Walls, lines and line-based family instances such as beams have no end
                // connectors, so they are stretched by their curve's end points.
                else if (item is Wall || item is CurveElement || item is FamilyInstance)
                {
                    DealWithWallIntersect(item, vector);
                }

                // 跳过管道保温和风管保温处理
                else if(item is Autodesk.Revit.DB.Plumbing.PipeInsulation || item is Autodesk.Revit.DB.Mechanical.DuctInsulation)
                {
                    continue;
                }
                // 处理管道
                else
                {
                    // Everything else, such as pipes and ducts, goes to the connector-based
                    // handler.
                    DealWithCommenLine(item, vector);
                }
            }
            return true;
        }

        // 处理处理普通的线条
        private void DealWithCommenLine(Element item, XYZ m_MoveDirection)
        {
            LocationCurve locationCurve = item.Location as LocationCurve;
            if (locationCurve == null)
                return;

            // 模型线
            Curve lc = locationCurve.Curve;

            // 端点
            XYZ p1 = lc.GetEndPoint(0);
            XYZ p2 = lc.GetEndPoint(1);
            // direction points from the curve's end to its start; its sign does not matter,
            // because both senses are accepted below.
            XYZ direction = p1.Subtract(p2).Normalize();

            // 管道的2个连接件
            List<Connector> realatedConnectors = RevitToolsHelp.GetCurveEndConnectors(item as MEPCurve);
            List<Connector> usuableConnectors = new List<Connector>();

            // 筛选连接件
            foreach (var rc in realatedConnectors)
            {
                // Only end connectors whose Z axis lies along the curve, within 1e-4 in either
                // sense, are kept; the code below indexes [0] and [1], so at least two must pass.
                if (rc.CoordinateSystem.BasisZ.IsAlmostEqualTo(direction, 0.0001) ||
                    rc.CoordinateSystem.BasisZ.IsAlmostEqualTo(-1 * direction, 0.0001)
                    )
                {
                    usuableConnectors.Add(rc);
                }
            }

            // 是否是管道原方向
            bool isPipeOriDirection = IsSameDirection(CommonHelp.SetZValue(p1, 0),
                                                            CommonHelp.SetZValue(p2, 0), m_MoveDirection);

            // 需要进行拉伸处理的元素集合
            List<Element> lisElementID = new List<Element>();
            lisElementID.Add(item);

            // 连接件1是否在选框内
            bool IsConnecotor1InArea = IsConnecotorInArea(usuableConnectors[0]);
            // 连接件2是否在选框内
            bool IsConnecotor2InArea = IsConnecotorInArea(usuableConnectors[1]);


            // When an end inside the box is connected to something, the element is left untouched.
            if (IsConnecotor1InArea && usuableConnectors[0].IsConnected
                || IsConnecotor2InArea && usuableConnectors[1].IsConnected)
                return;

            // A move that is not parallel to the curve in plan shifts the whole curve.
            if (!isPipeOriDirection)
            {
                locationCurve.Move(m_MoveDirection);
            }

            else
            {
                // A parallel move stretches the curve by rebuilding the line between the other
                // connector's origin and the moved inside one. For a pipe from (0,0,0) to (10,0,0)
                // whose first connector sits at (10,0,0) inside the box, a move of (3,0,0) gives
                // (0,0,0) to (13,0,0).
                if (!IsConnecotor1InArea && !usuableConnectors[0].IsConnected
                    || !IsConnecotor2InArea && !usuableConnectors[1].IsConnected)
                {
                    LineExtend resultLine = null;
                    if (IsConnecotor1InArea)
                    {
                        resultLine = new LineExtend(usuableConnectors[1].Origin, usuableConnectors[0].Origin.Add(m_MoveDirection));
                    }
                    else
                    {
                        resultLine = new LineExtend(usuableConnectors[0].Origin, usuableConnectors[1].Origin.Add(m_MoveDirection));
                    }
                    locationCurve.Curve = resultLine.Line;
                }
                else
                {
                    // When neither end is free outside the box, the curve is shifted whole
                    // instead.
                    locationCurve.Move(m_MoveDirection);
                }
            }
        }

        // 连接件是否在区域内
        private bool IsConnecotorInArea(Connector connector)
        {
            string c = "";
            foreach (var item in m_PickedBoxLines)
            {
                c = c + item.ToString() + " ";
            }
            c = c + connector.Origin.ToString() + " ";
            // The origin is flattened to Z = 0 before it is tested against the box corners.
            return RevitToolsHelp.Contains(CommonHelp.SetZValue(connector.Origin, 0), m_PickedBoxLines);
        }

        // 调整连接件大小
        private void resizeConnectors(Curve lc, List<Connector> connectors, ref Connector connector_X,
            ref Connector connector_Y)
        {
            XYZ p1 = lc.GetEndPoint(0);
            XYZ p2 = lc.GetEndPoint(1);
            // connector_X becomes the connector at the curve's start, within 0.001, and
            // connector_Y the other; the list is expected to hold two connectors.
            if(connectors[0].Origin.IsAlmostEqualTo(p1, 0.001))
            {
                connector_X = connectors[0];
                connector_Y = connectors[1];
            }
            else
            {
                connector_X = connectors[1];
                connector_Y = connectors[0];
            }
           
        }

        // 处理墙相交情况
        private void DealWithWallIntersect(Element item, XYZ m_MoveDirection)
        {
            LocationCurve locationCurve = item.Location as LocationCurve;

            // 模型线
            Curve lc = locationCurve.Curve;

            // 端点
            XYZ p1 = lc.GetEndPoint(0);
            XYZ p2 = lc.GetEndPoint(1);
            
            //  此两点是否在范围框内 
            bool isOut1 = RevitToolsHelp.Contains(CommonHelp.SetZValue(p1, 0), m_PickedBoxLines);
            bool isOut2 = RevitToolsHelp.Contains(CommonHelp.SetZValue(p2, 0), m_PickedBoxLines);
                
            // 判断是否有连接
            bool isJion1 = ConnectJionItems(item, 0);
            // An end counts as joined when Revit reports any element other than this one joined at
            // it.
            bool isJion2 = ConnectJionItems(item, 1);



            // 是否是原方向
            bool isOriDirection = IsSameDirection(CommonHelp.SetZValue(p1, 0),
                                                            CommonHelp.SetZValue(p2, 0), m_MoveDirection);
            List<Element> celles = new List<Element>();
            celles.Add(item);
            // A move that is not parallel to the curve in plan moves the element whole.
            if (!isOriDirection)
            {
                m_MyFamilyHelper.MoveElements(m_MoveDirection, celles);
                return;
            }

            // 只连一个
            if((!isJion1 && isJion2) && !isOut2 || (isJion1 && !isJion2) && !isOut1)
            {
                // The element moves whole when exactly one end is joined and that joined end lies
                // outside the box.
                m_MyFamilyHelper.MoveElements(m_MoveDirection, celles);
            }
            // 都没有连接其他图元
            else if(!isJion2 && !isJion1)
            {
                // With no joins, the end inside the box is stretched: a wall from (0,0,0) to
                // (10,0,0) with (10,0,0) inside and a move of (2,0,0) becomes (0,0,0) to (12,0,0).
                // Any other mix of joins leaves the element unchanged.
                LineExtend tempLineExtend = null;
                if (isOut1)
                {
                    // Here the new curve starts at the old end point p2, so its direction is the
                    // reverse of the old curve's.
                    tempLineExtend = new LineExtend(p2, p1.Add(m_MoveDirection));
                }
                else
                {
                    tempLineExtend = new LineExtend(p1, p2.Add(m_MoveDirection));
                }
                locationCurve.Curve = tempLineExtend.Line;
            }
        }
        #endregion

        // 相同方向
        private bool IsSameDirection(XYZ p1, XYZ p2, XYZ direction)
        {
            // The move is compared in either sense with the line's direction at a tolerance of
            // 0.001; a move of (0,5,0) against a line along X returns false.
            direction = direction.Normalize();
            XYZ lineDirection = p1.Subtract(p2).Normalize();
            if(lineDirection.IsAlmostEqualTo(direction, 0.001) || lineDirection.IsAlmostEqualTo(-1 * direction, 0.001))
            {
                return true;
            }
            return false;
        }

        //  族实例/线形图标（两端）/是否在图元内/墙柱线族
        private bool HasIntersectSameCategoryElements(Element ele)
        {
            View curView = doc.ActiveView;
            // The element's box in the active view bounds the search, which runs over the whole
            // document rather than only the view.
            BoundingBoxXYZ bb = ele.get_BoundingBox(curView);
            Outline outline = new Outline(bb.Min, bb.Max);

            BoundingBoxIntersectsFilter bbBoundingBoxFlilter = new BoundingBoxIntersectsFilter(outline);
            List<BuiltInCategory> builtInCategories = new List<BuiltInCategory>();
            BuiltInCategory builtInCategory = (BuiltInCategory)(ele.Category.Id.IntegerValue);
            builtInCategories.Add(builtInCategory);
            ElementMulticategoryFilter mcFilter = new ElementMulticategoryFilter(builtInCategories);
            List<ElementId> exceptedIds = new List<ElementId>();
            exceptedIds.Add(ele.Id);
            ExclusionFilter exFilter = new ExclusionFilter(exceptedIds);
            FilteredElementCollector collector = new FilteredElementCollector(ele.Document);
            // Returns true when any other element of the same built-in category has a bounding box
            // that overlaps this one.
            List<Element> ClickedPointInnerElements = collector.WherePasses(exFilter).WherePasses(mcFilter).WherePasses(bbBoundingBoxFlilter).ToList();
            if(ClickedPointInnerElements == null || ClickedPointInnerElements.Count <1)
            {
                return false;
            }
            return true;
        }

        private bool ConnectJionItems(Element ele, int i)
        {
            List<Element> result = new List<Element>();
            // A negative end index returns true without any lookup; an element without a
            // LocationCurve returns false.
            if (i < 0) return true;
            LocationCurve lc = ele.Location as LocationCurve;
            if (lc != null)
            {
                ElementArray ca = lc.get_ElementsAtJoin(i);
                foreach (Element item in ca)
                {
                    // The element itself is ignored if it appears in its own join list.
                    if(item.Id == ele.Id)
                    { 
                    }
                    else
                        result.Add(item);
                }
            }
            if (result == null || result.Count < 1) return false;
            else return true;
        }

        // 在区域内就返回1，否则返回0
        private int GetPointIsInArea(Element ele, bool intersect = false)
        {
            // Only the curve's start point is tested; -1 comes back for an element without a
            // LocationCurve.
            int result = -1;
            LocationCurve lc = ele.Location as LocationCurve;
            if (lc == null)
                return result;
            XYZ p1 = lc.Curve.GetEndPoint(0);
            XYZ tempP1 = CommonHelp.SetZValue(p1, 0);
            bool p1Result = RevitToolsHelp.Contains(tempP1, m_PickedBoxLines);         
            if(p1Result)
            {
                // intersect inverts the answer: a start point inside gives 0 and one outside gives
                // 1.
                if(intersect)
                {
                    result = 0;
                }
                else
                {
                    result = 1;
                }
            }
            else
            {
                if(intersect)
                {
                    result = 1;
                }
                else
                {
                    result = 0;
                }
            }
            return result;
        }
    }
}
