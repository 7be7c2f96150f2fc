/*
 * Searches a Revit plan view for a spot along a pipe or duct where a tag rectangle overlaps
 * nothing but the tagged elements. The rectangle is given as four ordered corner points. The
 * offset scans shift the rectangle step by step along the curve and pass each shifted copy to hit
 * tests. Those tests combine a view bounding-box query, a category filter, an outline crossing
 * test, text boxes of view tags and text boxes of linked room tags and text notes. The last two
 * sources are the static TagElements and LeaderElements lists, so CollectTags and
 * CollectLinkedTexts must run before the hit tests, or the tests see empty or stale lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TagAvoidance
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Mechanical;
    using Autodesk.Revit.DB.Plumbing;
    using Autodesk.Revit.UI;
    using JalleNia.CloudFamily.Utils;
    using JalleNia.CloudFamily.Utils.MepCurveHelp;
    using WELROREN.Command.LJLogic;
    using Autodesk.Revit.DB.Architecture;
    using VelbeNex.RevitTopologySuite;
    using JalleNia.CloudFamily.RevitAPI2016;

    /// <summary>
    /// Holds the working document and two fixed axis lines. Every geometry test flattens points to
    /// Z = 0 and works on four-corner rectangles whose corners run in order round the rectangle, so
    /// corners[0] and corners[2] are diagonal.
    /// </summary>
    class TagPositionFinder
    {

        private UIApplication uiApp;
        /// <summary>
        /// Document that every query reads; both constructors set it, and the Document-only
        /// constructor leaves uiApp unset.
        /// </summary>
        private Document doc;
        //disply_dis是视图控制栏(显示样式,阴影暗度,棋盘格,裁剪区域等)的估计高度,每层楼层不一样
        private double displayBarHeight = 0.9842519685039369;
        /// <summary>
        /// Margin, in internal units, subtracted from both bounds of the view range when
        /// CollectLinkedTexts keeps linked texts by level elevation.
        /// </summary>
        private double levelTolerance = 0.03280839895013123;
        /// <summary>
        /// Used only as direction references in the IsParallel checks of GetHitElementsOfCurve and
        /// GetHitElementsOfTag, so the length and position of these lines have no effect.
        /// </summary>
        private LineExtend xAxisLine = new LineExtend(new XYZ(0, 0, 0), new XYZ(100, 0, 0));
        private LineExtend yAxisLine = new LineExtend(new XYZ(0, 0, 0), new XYZ(0, 100, 0));
        /// <summary>
        /// Linked room tags and text notes gathered by CollectLinkedTexts and read by
        /// GetHitLinkedTexts. The list is static, so every instance shares it and each collection
        /// replaces it.
        /// </summary>
        public static IList<Element> LeaderElements = new List<Element>();
        /// <summary>
        /// Pipe tags and multi-category tags of the active view. Each CollectTags call replaces
        /// this list, and GetHitTags reads it when duct tags are not requested; it is static and
        /// shared like LeaderElements.
        /// </summary>
        public static List<Element> TagElements = new List<Element>();

        /// <summary>
        /// 带参数的构造方法
        /// </summary>
        /// <param name="app"></param>
        public TagPositionFinder(UIApplication app)
        {
            uiApp = app;
            // Needs an active document, because ActiveUIDocument is dereferenced directly.
            doc = app.ActiveUIDocument.Document;
        }

        public TagPositionFinder(Document document)
        {
            // Only doc is set here, and the queries below read doc, so this constructor is enough
            // for them.
            doc = document;
        }

        /// <summary>
        /// 获取起始点
        /// </summary>
        /// <param name="points"></param>
        /// <param name="elements"></param>
        /// <returns></returns>
        public XYZ GetAxisScanOffset(List<XYZ> points, List<Element> elements)
        {
            // Any exception inside the scan ends the method with null, for example a location that
            // is not a straight line. Null is also the result for "already clear at the start" and
            // for "no clear step found".
            try
            {
                // Only the first element drives the scan and the single-hit match. If that element
                // is not a pipe or duct, control skips to the final null.
                Element tag = elements.First();

                if (tag is Pipe || tag is Duct)
                {
                    LocationCurve tagLocationCurve = tag.Location as LocationCurve;
                    Curve tagCurve = tagLocationCurve.Curve;
                    // Assumes the location curve is a straight Line; for any other curve type the
                    // cast yields null.
                    LineExtend extend = new LineExtend(tagCurve as Line);
                    // Two opposite unit vectors. The first loop walks from zero offset toward the
                    // end point, and the second loop walks toward the start point.
                    XYZ direction1 = (extend.EndPoint - extend.StartPoint).Normalize();
                    XYZ direction2 = (extend.StartPoint - extend.EndPoint).Normalize();
                    double scanStep = 0.6561679790026247;
                    // The steps in each direction cover about half the curve length, truncated.
                    // Example: a length of 10 with this step gives 10 / 2 / 0.656 = 7.62, so 7
                    // steps, i = 0..6. A curve shorter than two steps gives 0, both loops are
                    // skipped and the method returns null.
                    int scanNum = (int)(extend.EndPoint.DistanceTo(extend.StartPoint)/2 / scanStep);
                    List<Element> result = new List<Element>();

                    for (int i = 0; i < scanNum; i++)
                    {
                        // Each iteration shifts the whole rectangle by i steps; i = 0 tests the
                        // rectangle where the caller put it.
                        List<XYZ> temp = OffsetPoints(points, direction1 * scanStep * i);
                        // GetHitElementsOfCurve returns null for a curve parallel to the X or Y
                        // axis. The next line then falls back to GetHitElements, which tests the
                        // rectangle outline instead of an extruded solid.
                        result = GetHitElementsOfCurve(temp, tag);
                        if (result == null) { result = GetHitElements(temp, doc); }
                        // A single hit that is the first element itself counts as clear. This
                        // branch returns the offset even at i = 0, which gives a zero vector
                        // instead of null.
                        if (result.Count == 1)
                        {
                            if(result.First().Id == elements.First().Id)
                                return direction1 * scanStep * i;
                        }
                        // Nothing is hit. At i = 0, null tells the caller no shift is needed;
                        // otherwise the current offset is the first clear spot.
                        if (result.Count == 0)
                        {
                            if (i == 0) return null;
                            else return direction1 * scanStep * i;
                        }
                        else if (IsAllContained(elements, result) == true)
                        {
                            if (i == 0) return null;
                            else return direction1 * scanStep * i;
                        }
                        else if (result.Count > 0)
                        { continue; }
                    }

                    // The opposite direction starts at i = 1 because the unshifted rectangle was
                    // already tested, and it runs up to scanNum inclusive.
                    for (int i = 1; i < scanNum + 1; i++)
                    {
                        List<XYZ> temp = OffsetPoints(points, direction2 * scanStep * i);
                        result = GetHitElementsOfCurve(temp, tag); //轮廓必须第一个为轴线方向上的点
                        if (result == null) { result = GetHitElements(temp, doc); }
                        if (result.Count == 1)
                        {
                            if (result.First().Id == elements.First().Id)
                                return direction2 * scanStep * i;
                        }
                        // IsAllContained is also true for an empty hit list, so an empty result
                        // returns its offset here.
                        if (IsAllContained(elements, result) == true)
                        {
                            if (i == 0) return null;
                            else return direction2 * scanStep * i;
                        }
                        else if (result.Count > 0)
                        { continue; }
                        else if (result.Count == 0) return direction2 * scanStep * i;
                    }
                    // Both directions were blocked at every step.
                    return null;
                }
            }
            catch (Exception e)
            {
                return null;
            }
            return null;
        }

        /// <summary>
        /// 检查是否会和文字重合 
        /// </summary>
        /// <param name="points"></param>
        /// <param name="elements"></param>
        /// <param name="rangeAnnotations"></param>
        /// <param name="isAtCenter"></param>
        /// <param name="baseRange"></param>
        /// <returns></returns>
        public XYZ GetAvoidOffset(List<XYZ> points, List<Element> elements, IList<RangeAnnotation> rangeAnnotations, ref bool isAtCenter, double baseRange = 0)
        {
            // On failure the contract matches GetAxisScanOffset: any exception returns null and
            // leaves isAtCenter untouched, for example an element without a straight location
            // curve.
            try
            {
                // Elements are sorted by the length of their location line, and the shortest one
                // sets the scan range. The single-hit match further down still compares against
                // the caller's first element.
                List<Element> ordered = elements.OrderBy(x => ((x.Location as LocationCurve).Curve as Line).Length).ToList();
                Element tag = ordered.First();

                if (tag is Pipe || tag is Duct)
                {
                    LocationCurve tagLocationCurve = tag.Location as LocationCurve;
                    Curve tagCurve = tagLocationCurve.Curve;
                    LineExtend extend = new LineExtend(tagCurve as Line);
                    List<Element> result = new List<Element>();
                    int scanNum = 8;//更改的地方 需要适应构件宽度
                    XYZ start = extend.StartPoint;
                    XYZ end = extend.EndPoint;
                    double totalLength = start.DistanceTo(end);
                    // The scan measures offsets from the midpoint of the shortest element, not
                    // from the rectangle.
                    XYZ middle = (start.Add(end)) / 2;
                    // baseRange is in millimetres and is divided by 304.8 to get internal feet.
                    // Example: baseRange 1000 gives 3.28. A curve shorter than 1.64 returns null
                    // at once, and one shorter than 13.12 scans with 4 steps instead of 8. With
                    // the default baseRange of 0, neither test fires.
                    if(totalLength < baseRange / 2 / 304.8 )
                    {
                        return null;
                    }
                    if (totalLength < baseRange/ 304.8 * 4)
                    {
                        scanNum = 4;
                    }
                    List<XYZ> temp = null;
                    XYZ chosen = null;

                    for (int i = 0; i < scanNum; i++)
                    {
                        // Offset toward the start point, equal to i/scanNum of the half length.
                        // Example: half length 4 and scanNum 8 give offsets 0, 0.5, ..., 3.5, so
                        // the last step stops short of the end.
                        chosen = middle.DistanceTo(start) * i / scanNum * start.Subtract(middle).Normalize();
                        temp = OffsetPoints(points, chosen);
                        bool able = false;
                        // able is true when the rectangle crosses a nearby range annotation. Such
                        // an offset is skipped whatever the element hits are.
                        result = GetHitElementsWithAnnotations(temp, rangeAnnotations, doc, out able);
                        if (able) continue; //对方是17.9的话 因为没有防重叠逻辑，没有办法保证不重叠，所以直接跳过这段
                        if (result.Count == 1)
                        {
                            if (result.First().Id == elements.First().Id)
                            {
                                // A zero offset means the tag already fits at the midpoint. The
                                // method reports this by setting isAtCenter and returning null, so
                                // callers tell "centre" (null, true) apart from "nothing found"
                                // (null, false). This method only ever sets isAtCenter to true, so
                                // the caller must reset it.
                                if (chosen.IsAlmostEqualTo(XYZ.Zero, 0.0001))
                                {
                                    isAtCenter = true;
                                    return null;
                                }
                                return chosen;
                            }
                        }
                        // No hits at this offset, so the offset is returned, with the same
                        // zero-offset rule.
                        if (result.Count == 0)
                        {
                            if (chosen.IsAlmostEqualTo(XYZ.Zero, 0.0001))
                            {
                                isAtCenter = true;
                                return null;
                            }
                            return chosen;
                        }
                        else if (IsAllContained(elements, result) == true)
                        {
                            // All hits are the caller's own elements; handled like no hits.
                            if (chosen.IsAlmostEqualTo(XYZ.Zero, 0.0001))
                            {
                                isAtCenter = true;
                                return null;
                            }
                            return chosen;
                        }
                        else if (result.Count > 0)
                        { continue; }
                    }

                    // Scans toward the end point, starting at i = 1 because the first loop covered
                    // the zero offset. Both loops stop before i = scanNum.
                    for (int i = 1; i < scanNum; i++)
                    {
                        chosen = middle.DistanceTo(end) * i / scanNum * end.Subtract(middle).Normalize();
                        temp = OffsetPoints(points, chosen);
                        bool able = false;
                        result = GetHitElementsWithAnnotations(temp, rangeAnnotations, doc, out able); //轮廓必须第一个为轴线方向上的点
                        if (able) continue; //对方是17.9的话 因为没有防重叠逻辑，没有办法保证不重叠，所以直接跳过这段
                        if (result.Count == 1)
                        {
                            if (result.First().Id == elements.First().Id)
                            {
                                if (chosen.IsAlmostEqualTo(XYZ.Zero, 0.0001))
                                {
                                    isAtCenter = true;
                                    return null;
                                }
                                return chosen;
                            }

                        }
                        if (result.Count == 0)
                        {
                            if (chosen.IsAlmostEqualTo(XYZ.Zero, 0.0001))
                            {
                                isAtCenter = true;
                                return null;
                            }
                            return chosen;
                        }
                        else if (IsAllContained(elements, result) == true)
                        {
                            if (chosen.IsAlmostEqualTo(XYZ.Zero, 0.0001))
                            {
                                isAtCenter = true;
                                return null;
                            }
                            return chosen;
                        }
                        else if (result.Count > 0)
                        { continue; }
                    }
                    return null;
                }
            }
            catch (Exception err)
            {
                string errMsg = err.Message;
                return null;
            }
            return null;
        }

        /// <summary>
        /// 获取左下角的点
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        public XYZ GetLeftDownPoint(List<XYZ> points)
        {
            // Minimum X and Y over the points, with Z forced to 0. An empty list leaves
            // double.MaxValue in both coordinates.
            double X1 = double.MaxValue;
            double Y1 = Double.MaxValue;
            foreach (XYZ p in points)
            {
                if (X1 > p.X) X1 = p.X;
                if (Y1 > p.Y) Y1 = p.Y;
            }
            return new XYZ(X1, Y1, 0);
        }

        /// <summary>
        /// 获取右上角的点
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        public XYZ GetRightUpPoint(List<XYZ> points)
        {
            // Maximum X and Y with Z = 0. An empty list gives double.MinValue, the most negative
            // double.
            double X2 = Double.MinValue;
            double Y2 = Double.MinValue;
            foreach (XYZ p in points)
            {
                if (X2 < p.X) X2 = p.X;
                if (Y2 < p.Y) Y2 = p.Y;
            }
            return new XYZ(X2, Y2, 0);
        }

        /// <summary>
        /// 获取命中的标记对象
        /// </summary>
        /// <param name="points"></param>
        /// <param name="document"></param>
        /// <param name="checkText"></param>
        /// <returns></returns>
        public List<Element> GetHitElements(List<XYZ> points, Document document, bool checkText = true)
        {
            //首先获取外扩的包围盒
            double s_ElevationOfLevel = document.ActiveView.GenLevel.Elevation;//视图的标高
            // Requires an active view with an associated level, because GenLevel is read without a
            // null check. The search box spans from this level's elevation up to the next
            // elevation the helper finds.
            double s_ElevationOfTop = RevitToolsHelp.GetNearTopElevation(document, s_ElevationOfLevel);//视图的顶部标高
            XYZ leftDownPoint = GetLeftDownPoint(points);//外扩点集的左下点
            XYZ rightUpPoint = GetRightUpPoint(points);//外扩点集的右上点 
            // Search box corners: the rectangle's XY extents, from the view level up to the next
            // elevation.
            XYZ minRangePoint = new XYZ(leftDownPoint.X, leftDownPoint.Y, s_ElevationOfLevel);
            XYZ maxRangePoint = new XYZ(rightUpPoint.X, rightUpPoint.Y, s_ElevationOfTop);

            // Limited to elements visible in the active view, so elements outside the view never
            // count as hits.
            FilteredElementCollector FirstFilterCollector = new FilteredElementCollector(document, document.ActiveView.Id);
            LogicalOrFilter CategoryFilter = new LogicalOrFilter(GetCategoryFilters());

            double[] s_ViewRange = RevitToolsHelp.GetViewRangeToNextLevel(document.ActiveView, false);
            // The helper combines the view range with the two corners into an outline. The 0.001
            // tolerance widens the box test slightly.
            Outline outline = RevitToolsHelp.CreatOutLine(s_ViewRange, minRangePoint, maxRangePoint);
            BoundingBoxIntersectsFilter boundFilter = new BoundingBoxIntersectsFilter(outline, 0.001);

            FilteredElementCollector colletor = FirstFilterCollector.WherePasses(boundFilter); //做一个包围盒筛选防止遍历一些附属内容
            // The bounding-box filter runs before the category OR filter. A box overlap is only
            // coarse, so the outline test below drops elements whose boxes overlap the rectangle
            // but whose shapes do not.
            List<Element> ListSubscribed = colletor.WherePasses(CategoryFilter).ToElements().ToList();

            if (checkText == true)
            {
                // Tag text boxes come from the static TagElements list, so these results depend on
                // the last CollectTags call.
                List<Element> _texts = GetHitTags(points);
                if (_texts.Count > 0)
                {
                    ListSubscribed.AddRange(_texts);
                }
            }


            // Requires at least four points, with corners 0-1-2-3 walking round the rectangle.
            // Fewer than four throws on the index, and two equal consecutive corners make
            // Line.CreateBound throw.
            List<XYZ> corners = new List<XYZ>();
            foreach (XYZ point in points)
            {
                corners.Add(CommonHelp.SetZValue(point, 0));
            }
            Line Line_Top = Line.CreateBound(corners[0], corners[1]);
            Line Line_Right = Line.CreateBound(corners[1], corners[2]);
            Line Line_Down = Line.CreateBound(corners[2], corners[3]);
            Line Line_Left = Line.CreateBound(corners[3], corners[0]);
            List<Line> ListCarthesianlines = new List<Line>
            {
                Line_Top,
                Line_Right,
                Line_Down,
                Line_Left
            };

            // Keeps only elements whose plan outline crosses the rectangle, lies inside it or
            // contains it.
            ListSubscribed = FilterIntersectElements(ListSubscribed, ListCarthesianlines);

            // Linked texts are added after the outline filter because GetHitLinkedTexts already
            // tested them against their own text boxes.
            List<Element> ListLeader = GetHitLinkedTexts(points);
            if (ListLeader.Count > 0)
            {
                ListSubscribed.AddRange(ListLeader);
            }
            return ListSubscribed;
        }

        /// <summary>
        /// 外扩包围盒搜索,判断范围，解决文字和新生成文字误判问题
        /// </summary>
        /// <param name="points"></param>
        /// <param name="rangeAnnotations"></param>
        /// <param name="document"></param>
        /// <param name="isOverlap"></param>
        /// <param name="checkText"></param>
        /// <returns></returns>
        public List<Element> GetHitElementsWithAnnotations(List<XYZ> points, IList<RangeAnnotation> rangeAnnotations, Document document, out bool isOverlap, bool checkText = true)
        {
            //首先获取外扩的包围盒
            isOverlap = false;
            // Runs the same search as GetHitElements, plus isOverlap, which reports whether the
            // rectangle crosses a nearby range annotation. The flag neither adds nor removes
            // elements in the returned list; callers check it separately.
            double s_ElevationOfLevel = document.ActiveView.GenLevel.Elevation;//视图的标高
            double s_ElevationOfTop = RevitToolsHelp.GetNearTopElevation(document, s_ElevationOfLevel);//视图的顶部标高
            XYZ leftDownPoint = GetLeftDownPoint(points);//外扩点集的左下点
            XYZ rightUpPoint = GetRightUpPoint(points);//外扩点集的右上点 
            XYZ minRangePoint = new XYZ(leftDownPoint.X, leftDownPoint.Y, s_ElevationOfLevel);
            XYZ maxRangePoint = new XYZ(rightUpPoint.X, rightUpPoint.Y, s_ElevationOfTop);

            FilteredElementCollector FirstFilterCollector = new FilteredElementCollector(document, document.ActiveView.Id);
            LogicalOrFilter CategoryFilter = new LogicalOrFilter(GetCategoryFilters());

            double[] s_ViewRange = RevitToolsHelp.GetViewRangeToNextLevel(document.ActiveView, false);
            Outline outline = RevitToolsHelp.CreatOutLine(s_ViewRange, minRangePoint, maxRangePoint);
            BoundingBoxIntersectsFilter boundFilter = new BoundingBoxIntersectsFilter(outline, 0.001);

            FilteredElementCollector colletor = FirstFilterCollector.WherePasses(boundFilter); //做一个包围盒筛选防止遍历一些附属内容
            List<Element> ListSubscribed = colletor.WherePasses(CategoryFilter).ToElements().ToList();

            if (checkText == true)
            {
                List<Element> _texts = GetHitTags(points);
                if (_texts.Count > 0)
                {
                    ListSubscribed.AddRange(_texts);
                }
            }


            List<XYZ> corners = new List<XYZ>();
            foreach (XYZ point in points)
            {
                corners.Add(CommonHelp.SetZValue(point, 0));
            }
            Line Line_Top = Line.CreateBound(corners[0], corners[1]);
            Line Line_Right = Line.CreateBound(corners[1], corners[2]);
            Line Line_Down = Line.CreateBound(corners[2], corners[3]);
            Line Line_Left = Line.CreateBound(corners[3], corners[0]);
            List<Line> ListCarthesianlines = new List<Line>
            {
                Line_Top,
                Line_Right,
                Line_Down,
                Line_Left
            };

            // Computed from the rectangle alone, independent of the element hits gathered above.
            isOverlap = IsIntersectWithAnnotations(points, rangeAnnotations);
            ListSubscribed = FilterIntersectElements(ListSubscribed, ListCarthesianlines);

            List<Element> ListLeader = GetHitLinkedTexts(points);
            if (ListLeader.Count > 0)
            {
                ListSubscribed.AddRange(ListLeader);
            }
            return ListSubscribed;
        }

        /// <summary>
        /// 判断是否批注矩形是否和其他规避对象相交
        /// </summary>
        /// <param name="rect"></param>
        /// <param name="rangeAnnotations"></param>
        /// <returns></returns>
        public bool IsIntersectWithAnnotations(List<XYZ> rect, IList<RangeAnnotation> rangeAnnotations)
        {
            // No annotations means no overlap.
            if (rangeAnnotations == null || rangeAnnotations.Count == 0)
            {
                return false;
            }
            List<XYZ> corners = new List<XYZ>();
            foreach (XYZ point in rect)
            {
                corners.Add(CommonHelp.SetZValue(point, 0));
            }
            Line Line_Top = Line.CreateBound(corners[0], corners[1]);
            Line Line_Right = Line.CreateBound(corners[1], corners[2]);
            Line Line_Down = Line.CreateBound(corners[2], corners[3]);
            Line Line_Left = Line.CreateBound(corners[3], corners[0]);
            List<Line> ListCarthesianlines = new List<Line>
            {
                Line_Top,
                Line_Right,
                Line_Down,
                Line_Left
            };

            bool boolean = false;
            // Annotations whose centre lies farther than this distance from the rectangle centre
            // are skipped without the line tests.
            double tagInnertDistance = 9.84251968503937;
            // The midpoint of diagonal corners 0 and 2 is the rectangle centre.
            XYZ tagModleCenter = (corners[0] + corners[2]) / 2;
            XYZ annoCenter = XYZ.Zero;
            foreach (RangeAnnotation ra in rangeAnnotations)
            {
                // The four annotation points are taken in the order EndPoint1, EndPoint,
                // MarkPoint, MarkPoint1 to form a closed loop. EndPoint1 and MarkPoint are
                // therefore treated as opposite corners when the centre is computed.
                XYZ p1 = CommonHelp.SetZValue(ra.EndPoint1, 0);
                XYZ p2 = CommonHelp.SetZValue(ra.EndPoint, 0);
                XYZ p3 = CommonHelp.SetZValue(ra.MarkPoint, 0);
                XYZ p4 = CommonHelp.SetZValue(ra.MarkPoint1, 0);
                annoCenter = (p3 + p1) / 2;//文字框中心检测
                if (tagModleCenter.DistanceTo(annoCenter) > tagInnertDistance) continue;


                Line line1 = Line.CreateBound(p1, p2);
                Line line2 = Line.CreateBound(p2, p3);
                Line line3 = Line.CreateBound(p3, p4);
                Line line4 = Line.CreateBound(p4, p1);
                List<Line> lineList = new List<Line>() { line1, line2, line3, line4 };
                // The first crossing or nesting ends the search.
                if (IsLinesIntersect(ListCarthesianlines, lineList) == true)
                {
                    boolean = true;
                    break;
                }
            }
            return boolean;
        }

        /// <summary>
        /// 识别当前视图中是否有风管或者管道标记
        /// </summary>
        /// <param name="listElements"></param>
        /// <param name="listLines"></param>
        /// <returns></returns>
        public List<Element> FilterIntersectElements(List<Element> listElements, List<Line> listLines)
        {
            // Collects elements to drop. Each element is listed at most once, because every branch
            // that adds one ends with continue.
            List<Element> excelIds = new List<Element>();//需要在白名单里面排除掉的标记
            List<Element> finallyElements;

            foreach (Element temp in listElements)
            {
                List<Line> lineList = new List<Line>();   //当线段与外扩的线段发生相交时，需要排除当前族

                // Linear elements get a rectangle built from their flattened centreline and their
                // width or diameter.
                if (temp is Wall || temp is Pipe || temp is Duct)
                {
                    LocationCurve tempLinelocationCurve = temp.Location as LocationCurve;
                    Line tempLine = tempLinelocationCurve.Curve as Line;
                    LineExtend tempExtend = new LineExtend(tempLine);

                    LineExtend newTempExtend = new LineExtend(CommonHelp.SetZValue(tempExtend.StartPoint, 0), CommonHelp.SetZValue(tempExtend.EndPoint, 0));

                    double width = 0;
                    Parameter parameter = null;
                    // Width source: wall thickness for walls and the diameter parameter for pipes.
                    if (temp is Wall)
                    {
                        Wall wall = temp as Wall;
                        width = wall.Width;
                    }
                    if (temp is Pipe)
                    {
                        parameter = temp.GetParameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM); //管道直径
                        if (parameter != null)
                        {
                            width = parameter.AsDouble();
                        }

                    }
                    else if (temp is Duct)
                    {
                        // For ducts the diameter is read first, and the width parameter overrides
                        // it when present, so a duct with both ends up with the width value.
                        parameter = temp.GetParameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM);
                        if (parameter != null)
                        {
                            width = parameter.AsDouble();
                        }
                        parameter = temp.GetParameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM);
                        if (parameter != null)
                        {
                            width = parameter.AsDouble();
                        }
                    }
                    // A null outline means zero width or zero plan length. Such an element cannot
                    // be tested and is dropped.
                    lineList = GetCurveOutline(newTempExtend, width);
                    if (lineList == null)
                    {
                        excelIds.Add(temp);
                        continue;
                    }
                }
                else if (temp is FamilyInstance)
                {
                    // Family instances use edge lines from the helper's box; a null box drops the
                    // element.
                    List<LineExtend> l_lineExtend = RevitToolsHelp.GetFamilyInstanceBox(temp as FamilyInstance);
                    if (l_lineExtend == null)
                    {
                        excelIds.Add(temp);
                        continue;
                    }
                    lineList = l_lineExtend.Select(x => x.Line).ToList();
                }
                // Elements of any other kind reach this test with an empty lineList.
                if (IsLinesIntersect(listLines, lineList) == false)
                {
                    excelIds.Add(temp);
                    continue;
                }
            }

            // The second pass rebuilds the list without the dropped ids, matching by IntegerValue
            // and keeping the input order. Its cost grows with the product of the two list sizes.
            finallyElements = new List<Element>();
            foreach (Element elem in listElements)
            {
                bool flag = true;
                foreach (Element ele in excelIds)
                {
                    if (elem.Id.IntegerValue == ele.Id.IntegerValue)
                    {
                        flag = false;
                        break;
                    }
                }
                if (flag == true)
                    finallyElements.Add(elem);
            }
            return finallyElements;
        }

        /// <summary>
        /// 解析管段外边框
        /// </summary>
        /// <param name="lineExtend"></param>
        /// <param name="width"></param>
        /// <returns></returns>
        public List<Line> GetCurveOutline(LineExtend lineExtend, double width)
        {
            try
            {

                // Perpendicular in plan: the cross product of the reversed direction with Z.
                // Example: centreline (0,0)-(10,0) with width 2 gives Direction (-1,0,0) and Point
                // (0,1,0), so the corners are (0,1), (0,-1), (10,1) and (10,-1).
                XYZ Direction = (lineExtend.StartPoint - lineExtend.EndPoint).Normalize();
                XYZ Point = Direction.CrossProduct(XYZ.BasisZ);
                XYZ Point1 = -Point;
                XYZ startPoint = lineExtend.StartPoint + Point * (width / 2);
                XYZ startPoint1 = lineExtend.StartPoint + Point1 * (width / 2);
                XYZ endPoint = lineExtend.EndPoint + Point * (width / 2);
                XYZ endPoint1 = lineExtend.EndPoint + Point1 * (width / 2);

                // Zero width makes the two start corners meet, and zero plan length makes start
                // and end meet; both return null. Any exception also yields null through the
                // catch.
                if (startPoint.IsAlmostEqualTo(startPoint1, 0.0001) || endPoint.IsAlmostEqualTo(endPoint1, 0.0001) || startPoint.IsAlmostEqualTo(endPoint, 0.0001) || startPoint1.IsAlmostEqualTo(endPoint1, 0.0001))
                {
                    return null;
                }
                // The two short ends first, then the two long sides.
                Line TextLine1 = Line.CreateBound(startPoint, startPoint1);
                Line TextLine2 = Line.CreateBound(endPoint, endPoint1);
                Line TextLine3 = Line.CreateBound(startPoint, endPoint);
                Line TextLine4 = Line.CreateBound(startPoint1, endPoint1);
                List<Line> ListEdit = new List<Line>() { TextLine1, TextLine2, TextLine3, TextLine4 };
                return ListEdit;



            }
            catch (Exception e) { return null; }
        }

        /// <summary>
        /// 获取长度
        /// </summary>
        /// <param name="pipe"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public string GetPipeLengthText(Pipe pipe, int index)
        {
            // Indexes 0 and 1 read the curve length parameter; index 2 reads two parameters by
            // name. Values are converted from feet to mm and appended with the default culture's
            // number format. Any other index returns "".
            string Length = "";
            Parameter _pipeParamter = null;
            switch (index)
            {
                case 0:
                    {
                        _pipeParamter = pipe.GetParameter(BuiltInParameter.CURVE_ELEM_LENGTH);
                        if (_pipeParamter != null)
                        {
                            // Example: a parameter value of 10 feet gives "L=3048".
                            Length = "L=" + (_pipeParamter.AsDouble() * 304.8);
                        }
                        else Length = "L=";
                    }
                    break;
                case 1:
                    {
                        _pipeParamter = pipe.GetParameter(BuiltInParameter.CURVE_ELEM_LENGTH);
                        if (_pipeParamter != null)
                        {
                            Length = "normalL=" + (_pipeParamter.AsDouble() * 304.8);
                        }
                        else Length = "normalL=";
                    }
                    break;
                case 2:
                    {
                        _pipeParamter = pipe.GetParameter("净长");
                        if (_pipeParamter != null)
                        {
                            Length = "normalL=" + (_pipeParamter.AsDouble() * 304.8);
                        }
                        else Length = "normalL=";
                        _pipeParamter = pipe.GetParameter("管件外总长");
                        if (_pipeParamter != null)
                        {
                            // Both parts end up in one string, such as
                            // "normalL=1200,,,,,imcompleteL=1500". A null parameter leaves its
                            // label with no number.
                            Length = Length + ",,,,,imcompleteL=" + (_pipeParamter.AsDouble() * 304.8);
                        }
                        else Length += ",,,,,imcompleteL=";
                    }
                    break;
            }
            return Length;
        }
        /// <summary>
        /// True when every target's id appears in source, with each target counted once even if
        /// repeated. Empty targets give count 0 equal to 0, which is true. Example: source {A,B}
        /// and targets {A,C} give a count of 1 out of 2, which is false.
        /// </summary>
        private bool IsAllContained(List<Element> source, List<Element> targets)
        {
            int int_1 = source.Count();
            int int_2 = targets.Count();
            int count = 0;
            foreach (Element elem1 in targets)
            {
                foreach (Element elem2 in source)
                {
                    if (elem1.Id.IntegerValue == elem2.Id.IntegerValue)
                    {
                        count++;
                        break;
                    }
                }
            }
            if (count == int_2)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 外扩方法
        /// </summary>
        /// <param name="points"></param>
        /// <param name="vector"></param>
        /// <returns></returns>
        private List<XYZ> OffsetPoints(List<XYZ> points, XYZ vector)
        {
            // Returns a new list in the same corner order, so the hit tests' ordering rule still
            // holds; the input list is untouched.
            List<XYZ> xyzlist = new List<XYZ>();
            foreach (XYZ p in points)
            {
                xyzlist.Add(p + vector);
            }
            return xyzlist;
        }

        /// <summary>
        /// One category filter for each entry of GetCategories. Callers OR them together, so an
        /// element of any listed category passes.
        /// </summary>
        private IList<ElementFilter> GetCategoryFilters()
        {
            IList<ElementFilter> FilterList = new List<ElementFilter>();
            IList<BuiltInCategory> cateList = GetCategories();
            foreach (var category in cateList)
            {
                ElementCategoryFilter filter = new ElementCategoryFilter(category);
                FilterList.Add(filter);
            }
            return (FilterList);
        }

        /// <summary>
        /// 获取被标记图元的类型
        /// </summary>
        /// <returns></returns>
        private IList<BuiltInCategory> GetCategories()
        {
            // Categories that count as obstacles: MEP curves, fittings and accessories, fixtures,
            // equipment, walls, openings, grids, furniture, columns and several tag categories.
            // Adding a category here widens every hit test that uses GetCategoryFilters.
            IList<BuiltInCategory> TypeList = new List<BuiltInCategory>();
            TypeList.Add(BuiltInCategory.OST_PipeCurves);
            TypeList.Add(BuiltInCategory.OST_PipeFitting);
            TypeList.Add(BuiltInCategory.OST_PipeAccessory);
            TypeList.Add(BuiltInCategory.OST_DuctCurves);
            TypeList.Add(BuiltInCategory.OST_DuctFitting);
            TypeList.Add(BuiltInCategory.OST_DuctAccessory);
            TypeList.Add(BuiltInCategory.OST_DuctTerminal);
            TypeList.Add(BuiltInCategory.OST_PlumbingFixtures);
            TypeList.Add(BuiltInCategory.OST_MechanicalEquipment);
            TypeList.Add(BuiltInCategory.OST_Sprinklers);
            TypeList.Add(BuiltInCategory.OST_FireAlarmDevices);
            TypeList.Add(BuiltInCategory.OST_Walls);
            TypeList.Add(BuiltInCategory.OST_Windows);
            TypeList.Add(BuiltInCategory.OST_Doors);
            TypeList.Add(BuiltInCategory.OST_Grids);
            TypeList.Add(BuiltInCategory.OST_MultiCategoryTags);
            TypeList.Add(BuiltInCategory.OST_PipeTags);
            TypeList.Add(BuiltInCategory.OST_DuctTags);
            TypeList.Add(BuiltInCategory.OST_Furniture);
            TypeList.Add(BuiltInCategory.OST_Columns);
            TypeList.Add(BuiltInCategory.OST_StructuralColumns);
            TypeList.Add(BuiltInCategory.OST_RoomTags);
            return (TypeList);
        }

        /// <summary>
        /// 获取文字的高度和宽度
        /// </summary>
        /// <param name="text"></param>
        /// <param name="document"></param>
        /// <returns></returns>
        public List<double> GetTextSize(string text, Document document)
        {
            // Returns [height, width] in feet, height first. The measuring call reports
            // millimetres, and the width is scaled by 0.8.
            double lineTextWidth = 0;
            double lineTextHeight = 0;
            WELROREN.Command.LJLogic.MarkOperation mark = new WELROREN.Command.LJLogic.MarkOperation();
            mark.GetTagTextWidthAndHeight(text, document, ref lineTextHeight, ref lineTextWidth);
            return new List<double> { lineTextHeight / 304.8, lineTextWidth / 304.8 * 0.8 };
        }

        /// <summary>
        /// 获取范围内的构件
        /// </summary>
        /// <param name="document"></param>
        /// <param name="points"></param>
        /// <returns></returns>
        public List<Element> GetElementsInRange(Document document, List<XYZ> points)
        { //核心思路，先获取基于观察方向的投影范围
            // Fallbacks when there is no active view: base 0 and depth 10. With a view, its level
            // elevation is the base, and the next elevation from the helper is passed on as the
            // extrusion distance.
            double Level1Eval = 0;
            double Level2Eval = 10;
            if (document.ActiveView != null)
            {
                Level1Eval = document.ActiveView.GenLevel.Elevation;
                Level2Eval = RevitToolsHelp.GetNearTopElevation(document, Level1Eval);
            }
            List<CurveLoop> curveLoops = new List<CurveLoop>();
            List<Curve> curves = new List<Curve>();
            // The rectangle is rebuilt at the level elevation as four joined edges.
            // CurveLoop.Append needs each edge to start where the previous one ended, which the
            // 0-1-2-3 corner order provides.
            curves.Add(Line.CreateBound(CommonHelp.SetZValue(points[0], Level1Eval), CommonHelp.SetZValue(points[1], Level1Eval)));
            curves.Add(Line.CreateBound(CommonHelp.SetZValue(points[1], Level1Eval), CommonHelp.SetZValue(points[2], Level1Eval)));
            curves.Add(Line.CreateBound(CommonHelp.SetZValue(points[2], Level1Eval), CommonHelp.SetZValue(points[3], Level1Eval)));
            curves.Add(Line.CreateBound(CommonHelp.SetZValue(points[3], Level1Eval), CommonHelp.SetZValue(points[0], Level1Eval)));
            CurveLoop curveLoop = new CurveLoop();
            foreach (Curve crv in curves)
            {
                curveLoop.Append(crv);
            }
            curveLoops.Add(curveLoop);
            // The loop is extruded straight up along Z.
            List<Element> resultList = GetElementsInSolid(document, curveLoops, XYZ.BasisZ, Level2Eval);
            return resultList;
        }

        /// <summary>
        /// 拉伸轮廓生成几何体
        /// 拉伸失败时改用凸包轮廓
        /// </summary>
        /// <param name="curveLoops"></param>
        /// <param name="offsetVect"></param>
        /// <param name="viewDepth"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        private bool TryCreateExtrusion(IList<CurveLoop> curveLoops, XYZ offsetVect, double viewDepth, out Solid result)
        {
            // Returns false with result null only when neither the plain extrusion nor the
            // convex-hull retry produces a solid.
            bool flag1 = false;

            result = null;
            //尝试拉伸的几何体
            try
            {
                // If the plain extrusion throws, each loop is replaced by its convex hull.
                result = GeometryCreationUtilities.CreateExtrusionGeometry(curveLoops, offsetVect, viewDepth);
                flag1 = true;
            }
            catch (Exception e)
            {
                List<CurveLoop> CurveLoops = new List<CurveLoop>();
                CurveLoop target = null;
                foreach (CurveLoop curveLoop in curveLoops)
                {
                    // Loops whose hull cannot be built are left out; if none remain, result stays
                    // null and the flag stays false. An exception from the second extrusion is not
                    // caught here and reaches the caller's catch.
                    bool flag2 = CommonHelp.CreateConvexhullLoop(curveLoop, out target);
                    if (flag2 == true)
                    {
                        CurveLoops.Add(target);
                    }
                }
                if (CurveLoops.Count > 0)
                {
                    result = GeometryCreationUtilities.CreateExtrusionGeometry(CurveLoops, offsetVect, viewDepth);
                    flag1 = true;
                }
            }
            return flag1;
        }

        /// <summary>
        /// 获取扫掠体范围内的东西
        /// </summary>
        /// <param name="document"></param>
        /// <param name="loops"></param>
        /// <param name="offsetVect"></param>
        /// <param name="viewDepth"></param>
        /// <param name="revitCategroyFilter"></param>
        /// <returns></returns>
        private List<Element> GetElementsInSolid(Document document, List<CurveLoop> loops, XYZ offsetVect, double viewDepth, ElementMulticategoryFilter revitCategroyFilter = null)
        {
            List<Element> resultList = new List<Element>();
            // Empty input yields an empty list.
            if (loops.Count < 1 || loops == null)
            {
                return resultList;
            }
            try
            {
                Solid solid;
                bool flag = TryCreateExtrusion(loops, offsetVect, viewDepth, out solid);
                if (!flag)
                {
                    return resultList;
                }
                ElementIntersectsSolidFilter solidFilter = new ElementIntersectsSolidFilter(solid);
                // This collector is not tied to a view, so any element in the document whose
                // geometry meets the solid is returned.
                FilteredElementCollector collector = new FilteredElementCollector(document);
                if (revitCategroyFilter == null)
                {
                    collector.WherePasses(solidFilter);
                }
                else
                {
                    LogicalAndFilter combinationFilter = new LogicalAndFilter(solidFilter, revitCategroyFilter);
                    collector.WherePasses(combinationFilter);
                }
                // Element types are excluded; only instances are listed.
                resultList = collector.WhereElementIsNotElementType().ToList();
                // The solid, collector and filter are disposed once the list is built, and a
                // garbage collection is forced.
                solid.Dispose();
                collector.Dispose();
                solidFilter.Dispose();
                System.GC.Collect();
            }
            catch (Exception e)
            {
            }
            // On any exception, the list gathered so far is returned, which may be empty.
            return resultList;
        }

        /// <summary>
        /// 获取被标记的图元
        /// </summary>
        /// <param name="points"></param>
        /// <param name="element"></param>
        /// <param name="checkText"></param>
        /// <returns></returns>
        public List<Element> GetHitElementsOfCurve(List<XYZ> points, Element element, bool checkText=true)
        {
            // Returns null for anything but a pipe or duct, and for a curve parallel to the X or Y
            // axis. GetAxisScanOffset takes that null as the cue to fall back on GetHitElements.
            if (element is Pipe || element is Duct)
            {
                LocationCurve tempLinelocationCurve = element.Location as LocationCurve;
                Curve tempLine = tempLinelocationCurve.Curve;
                LineExtend tempExtend = new LineExtend(tempLine as Line);
                //移除平行线问题 
                if (tempExtend.IsParallel(xAxisLine.Line, 0.0001) || tempExtend.IsParallel(yAxisLine.Line, 0.0001))
                {
                    return null;
                }
                else
                {
                    // For a slanted curve the rectangle is extruded into a solid, and every
                    // element whose geometry meets it is a hit. No category filter or outline test
                    // is applied here.
                    List<Element> OffsetBox = GetElementsInRange(doc, points);
                    if (checkText == true)
                    {
                        // Tags come from the static TagElements list, not from the duct tags,
                        // because false is passed.
                        List<Element> _texts = GetHitTags(points, false);
                        if (_texts.Count > 0)
                        {
                            OffsetBox.AddRange(_texts);
                        }
                    }
                    return OffsetBox;
                }
            }
            else return null;
        }
        /// <summary>
        /// 获取标记范围内命中的图元
        /// </summary>
        /// <param name="points"></param>
        /// <param name="tag"></param>
        /// <param name="rangeAnnotations"></param>
        /// <param name="bl"></param>
        /// <param name="isCheckText"></param>
        /// <returns></returns>
        public List<Element> GetHitElementsOfTag(List<XYZ> points, Element tag, IList<RangeAnnotation> rangeAnnotations, ref bool bl, bool isCheckText = true)
        {
            //如果线段平行于xy轴
            if (tag is Pipe || tag is Duct)
            {
                // Non-pipe, non-duct elements and axis-parallel curves return null, as in
                // GetHitElementsOfCurve, and in those cases bl keeps its value.
                LocationCurve tempLinelocationCurve = tag.Location as LocationCurve;
                Curve tempLine = tempLinelocationCurve.Curve;
                LineExtend tempExtend = new LineExtend(tempLine as Line);
                if (tempExtend.IsParallel(xAxisLine.Line, 0.0001) || tempExtend.IsParallel(yAxisLine.Line, 0.0001))
                {
                    return null;
                }
                else
                {
                    List<Element> resultElements = new List<Element>();
                    // An overlap with a range annotation returns null at once with bl set to true.
                    // The caller can tell this null apart from the axis-parallel one only through
                    // bl, provided bl was false on entry.
                    bl = IsIntersectWithAnnotations(points, rangeAnnotations);
                    if (bl == true)
                    {
                        return null;
                    }
                    else
                    {
                        if (isCheckText)
                        {
                            List<Element> elements2 = GetHitTags(points);  //Revit文字
                            if (elements2.Count > 0)
                            {
                                resultElements.AddRange(elements2);
                            }
                        }

                        // Unlike GetHitElements, this box uses the helper's real view range and
                        // corners at Z = 0.
                        double[] viewRange = RevitToolsHelp.GetRealViewRange(doc.ActiveView);
                        List<XYZ> pair = GetCornerPoints(points);
                        XYZ leftDownPoint = pair[0];//外扩点集的左下点
                        XYZ rightUpPoint = pair[1];
                        FilteredElementCollector FirstFilterCollector = new FilteredElementCollector(doc, doc.ActiveView.Id);
                        LogicalOrFilter CategoryFilter = new LogicalOrFilter(GetCategoryFilters());

                        Outline outline = RevitToolsHelp.CreatOutLine(viewRange, leftDownPoint, rightUpPoint);
                        BoundingBoxIntersectsFilter boundFilter = new BoundingBoxIntersectsFilter(outline, 0.001);
                        FilteredElementCollector colletor = FirstFilterCollector.WherePasses(boundFilter); //做一个包围盒筛选防止遍历一些附属内容
                        List<Element> elements1 = colletor.WherePasses(CategoryFilter).ToElements().ToList();

                        List<XYZ> pointlist = new List<XYZ>();
                        foreach (XYZ p in points)
                        {
                            pointlist.Add(CommonHelp.SetZValue(p, 0));
                        }
                        Line Line_Top = Line.CreateBound(pointlist[0], pointlist[1]);
                        Line Line_Right = Line.CreateBound(pointlist[1], pointlist[2]);
                        Line Line_Down = Line.CreateBound(pointlist[2], pointlist[3]);
                        Line Line_Left = Line.CreateBound(pointlist[3], pointlist[0]);
                        List<Line> ListCarthesianlines = new List<Line>
                        {
                            Line_Top,
                            Line_Right,
                            Line_Down,
                            Line_Left
                        };
                        // Model elements pass only if their outline meets the rectangle. Tags and
                        // linked texts were tested against their own text boxes.
                        elements1 = FilterIntersectElements(elements1, ListCarthesianlines);
                        if (elements1.Count > 0)
                        {
                            resultElements.AddRange(elements1);
                        }

                        List<Element> elements3 = GetHitLinkedTexts(points);
                        if (elements3.Count > 0)
                        {
                            resultElements.AddRange(elements3);
                        }
                        // Order of the result: view tags, then model elements, then linked texts.
                        return resultElements;
                    }

                }
            }
            else return null;
        }

        /// <summary>
        /// 创建左下和右上角点
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        public List<XYZ> GetCornerPoints(List<XYZ> points)
        {
            // Returns [lower-left, upper-right] with Z = 0, the same values that GetLeftDownPoint
            // and GetRightUpPoint give separately.
            List<XYZ> cons = new List<XYZ>();
            double x1 = double.MaxValue;
            double y1 = double.MaxValue;
            double x2 = double.MinValue;
            double y2 = double.MinValue;
            foreach (XYZ temp in points)
            {
                if (temp.X < x1) { x1 = temp.X; }
                if (temp.Y < y1) { y1 = temp.Y; }
                if (temp.X > x2) { x2 = temp.X; }
                if (temp.Y > y2) { y2 = temp.Y; }
            }
            XYZ leftDownPoint = new XYZ(x1, y1, 0);
            XYZ rightUpPoint = new XYZ(x2, y2, 0);
            cons.Add(leftDownPoint);
            cons.Add(rightUpPoint);
            return cons;
        }

        /// <summary>
        /// 将视图中的标记加入到被获取的总列表
        /// </summary>
        /// <returns></returns>
        public void CollectTags()
        {
            // Replaces the shared list before refilling it, so tags do not pile up across calls.
            // Duct tags are not collected here; GetHitTags queries them directly when asked.
            TagElements = new List<Element>();
            List<Element> tempListT = GetViewTags(doc, BuiltInCategory.OST_PipeTags).ToList();
            List<Element> tempListF = GetViewTags(doc, BuiltInCategory.OST_MultiCategoryTags).ToList();
            tempListT.AddRange(tempListF);
            TagElements.AddRange(tempListT);
        }

        /// <summary>
        /// 获取当前视图中指定类别的标记
        /// </summary>
        /// <param name="document"></param>
        /// <param name="category"></param>
        /// <returns></returns>
        public ICollection<Element> GetViewTags(Document document, BuiltInCategory category)
        {
            // ElementOwnerViewFilter keeps view-specific elements owned by the active view, and
            // OfClass keeps only IndependentTag instances of the given category.
            FilteredElementCollector FirstFilterCollector = new FilteredElementCollector(document);
            ElementOwnerViewFilter ViewFilter = new ElementOwnerViewFilter(document.ActiveView.Id);
            ICollection<Element> resultList2 = FirstFilterCollector.WherePasses(ViewFilter).OfCategory(category).OfClass(typeof(IndependentTag)).ToList();
            return resultList2;
        }

        /// <summary>
        /// 获取与矩形框相交的标记
        /// </summary>
        /// <param name="points"></param>
        /// <param name="useDuctTags"></param>
        /// <returns></returns>
        public List<Element> GetHitTags(List<XYZ> points, bool useDuctTags=false)
        {
            List<XYZ> corners = new List<XYZ>();
            foreach (XYZ point in points)
            {
                corners.Add(CommonHelp.SetZValue(point, 0));
            }
            Line Line_Top = Line.CreateBound(corners[0], corners[1]);
            Line Line_Right = Line.CreateBound(corners[1], corners[2]);
            Line Line_Down = Line.CreateBound(corners[2], corners[3]);
            Line Line_Left = Line.CreateBound(corners[3], corners[0]);
            List<Line> ListCarthesianlines = new List<Line>
            {
                Line_Top,
                Line_Right,
                Line_Down,
                Line_Left
            };

            // Centre of the rectangle, used for a quick distance cut before any text box is built.
            XYZ tagModleCenter = (corners[0] + corners[2]) / 2;
            List<Element> ListSubscribed = new List<Element>();
            if (useDuctTags == true)
            {
                // Duct tags are queried fresh from the view; otherwise a copy of the shared
                // TagElements list is used.
                ListSubscribed = GetViewTags(doc, BuiltInCategory.OST_DuctTags).ToList();//排除了桥架其实
            }
            else
            {
                ListSubscribed.AddRange(TagElements);
            }
            List<Element> result = new List<Element>();

            foreach (Element elem in ListSubscribed)
            {
                // Skips anything that is not a valid IndependentTag or that has empty tag text,
                // since such an element has no text box to measure.
                if (!(elem is IndependentTag ip && ip.IsValidObject) || string.IsNullOrEmpty(ip.TagText))
                {
                    continue;
                }
                else
                {//补值修正标签的位置矫正
                    XYZ tagPoint = ip.TagHeadPosition;
                    tagPoint = CommonHelp.SetZValue(tagPoint, 0);
                    //初步检测并将结果加入文字范围中，保留需求
                    if (tagModleCenter.DistanceTo(tagPoint) > 9.84251968503937)
                    {
                        // Beyond this distance, a tag is not measured at all.
                        continue;
                    }

                    // By default the text width runs along X and the height along Y. When the
                    // tagged element lies on a straight line, the height runs from the tag head's
                    // foot on that line toward the head, and the width runs along the line, so the
                    // box turns with the host.
                    Element elem2 = ip.GetTaggedLocalElement();
                    XYZ direction = XYZ.BasisY;
                    XYZ pointProject = XYZ.BasisX;
                    if (elem2.Location is LocationCurve locationCurve)
                    {
                        if (locationCurve.Curve is Line line)
                        {
                            LineExtend extendTop = new LineExtend(line);

                           XYZ pointFed = extendTop.GetProject(tagPoint);
                            pointFed = CommonHelp.SetZValue(pointFed, 0);
                            direction = (tagPoint - pointFed).Normalize();
                            pointProject = direction.CrossProduct(XYZ.BasisZ);
                        }
                    }
                    double tagLength = 3;
                    double tagCm = 0.7;
                    double resultLineTextWidth = 0;
                    double resultLineTextHeight = 0;
                    // Width and height come back in millimetres for this tag text with the fixed
                    // length and size arguments. Below they are halved and divided by 304.8.
                    WELROREN.Command.LJLogic.TextTool.GetTextWidthAndHeight(doc, ip.TagText, tagLength, tagCm, ref resultLineTextWidth, ref resultLineTextHeight);
                    // Corners of a box centred on the tag head: plus or minus half the width along
                    // pointProject, and plus or minus half the height along direction, walked in
                    // order 1-2-3-4. Example: width 304.8 and height 152.4 give a 1 by 0.5 box.
                    XYZ point1 = tagPoint - pointProject * (resultLineTextWidth / 304.8 / 2) - direction * (resultLineTextHeight / 304.8 / 2);
                    XYZ point2 = tagPoint - pointProject * (resultLineTextWidth / 304.8 / 2) + direction * (resultLineTextHeight / 304.8 / 2);
                    XYZ point3 = tagPoint + pointProject * (resultLineTextWidth / 304.8 / 2) + direction * (resultLineTextHeight / 304.8 / 2);
                    XYZ point4 = tagPoint + pointProject * (resultLineTextWidth / 304.8 / 2) - direction * (resultLineTextHeight / 304.8 / 2);

                    // A zero width or height makes two corners meet, and Line.CreateBound would
                    // throw, so such tags are skipped.
                    if (point1.IsAlmostEqualTo(point2, 0.0001) || point2.IsAlmostEqualTo(point3, 0.0001) || point3.IsAlmostEqualTo(point4, 0.0001) || point4.IsAlmostEqualTo(point1, 0.0001))
                    {
                        continue;
                    }

                    Line TextLine1 = Line.CreateBound(point1, point2);
                    Line TextLine2 = Line.CreateBound(point2, point3);
                    Line TextLine3 = Line.CreateBound(point3, point4);
                    Line TextLine4 = Line.CreateBound(point4, point1);
                    List<Line> ListEdit = new List<Line>() { TextLine1, TextLine2, TextLine3, TextLine4 };
              
                    // A tag is a hit when its box crosses the rectangle, contains it or lies
                    // inside it.
                    if (IsLinesIntersect(ListCarthesianlines, ListEdit) == true)
                    {
                        result.Add(ip);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 收集链接文档中的房间标记和文字
        /// </summary>
        public void CollectLinkedTexts()
        {
            // Entries 0 and 1 of the view range serve as the lower and upper elevations for
            // keeping linked texts.
            double[] s_ViewRange = RevitToolsHelp.GetRealViewRange(doc.ActiveView);
            // Reset before collecting, so texts from earlier calls or removed links are dropped.
            LeaderElements = new List<Element>();
            IEnumerable<Document> links = RevitToolsHelp.GetLinkDocuments(doc);
            if (links != null)
            {
                foreach (var link in links)
                {
                    if (link == null)
                    {
                        continue;
                    }
                    ElementCategoryFilter filter1 = new ElementCategoryFilter(BuiltInCategory.OST_RoomTags);
                    ElementCategoryFilter filter2 = new ElementCategoryFilter(BuiltInCategory.OST_TextNotes);
                    LogicalOrFilter filter = new LogicalOrFilter(filter1, filter2);

                    FilteredElementCollector collector = new FilteredElementCollector(link);
                    // Only elements passing filter, the room-tag and text-note categories, are collected here.
                    collector.WherePasses(filter).WhereElementIsNotElementType();
                    foreach (Element elem in collector.ToElements())
                    {
                        // Narrowed to RoomTag and TextNote, each of which GetHitLinkedTexts later
                        // locates by a LocationPoint and measures.
                        if (elem is RoomTag ||elem is TextNote)
                        {
                           // Linked texts are filtered by the level of their owning view in the
                           // link. Texts without an owner view, or whose view has no level, are
                           // skipped.
                           View view = (elem.Document.GetElement(elem.OwnerViewId)) as View;
                            if (view == null)
                            {
                                continue;
                            }


                            if (view.GenLevel == null) continue;
                            double level = view.GenLevel.Elevation;
                            // Keeps a text when its view level is above the lower bound minus the
                            // tolerance and below the upper bound minus the tolerance. Example:
                            // range [0, 10] keeps level 0 (0 > -0.033) but rejects level 10 (10 is
                            // not below 9.967), so texts on the next level up are excluded.
                            if (level > s_ViewRange[0] - levelTolerance && level < s_ViewRange[1] - levelTolerance)
                            {
                                LeaderElements.Add(elem);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取与矩形框相交的链接文字(得到文字然后将文字包起来的方框与矩形框判断相交)
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        public List<Element> GetHitLinkedTexts(List<XYZ> points)
        {
            List<XYZ> corners = new List<XYZ>();
            foreach (XYZ point in points)
            {
                corners.Add(CommonHelp.SetZValue(point, 0));
            }
            Line Line_Top = Line.CreateBound(corners[0], corners[1]);
            Line Line_Right = Line.CreateBound(corners[1], corners[2]);
            Line Line_Down = Line.CreateBound(corners[2], corners[3]);
            Line Line_Left = Line.CreateBound(corners[3], corners[0]);
            List<Line> ListCarthesianlines = new List<Line>
            {
                Line_Top,
                Line_Right,
                Line_Down,
                Line_Left
            };

            // Centre used for the quick distance cut, as in GetHitTags.
            XYZ tagModleCenter = (corners[0] + corners[2]) / 2;
            List<Element> result = new List<Element>();

            foreach (Element elem in LeaderElements)//LeaderElements为收集到的链接文字
            {
                XYZ startPoint = new XYZ();
                XYZ endPoint = new XYZ();
                double lineTextWidth = 0;
                double lineTextHeight = 0;
                // Each collected text is read as having a LocationPoint, whose plan position
                // becomes the box centre.
                XYZ tagPoint = CommonHelp.SetZValue(((elem.Location) as LocationPoint).Point, 0);//获取elem对应的注释点
                //初步检测并将结果加入文字范围中，保留需求
                if (tagModleCenter.DistanceTo(tagPoint) > 9.84251968503937)
                {
                    // Texts far from the rectangle are skipped before their size is measured.
                    continue;
                }
                WELROREN.Command.LJLogic.TextTool.GetTextWidthAndHeight(doc, elem, ref lineTextWidth, ref lineTextHeight);//获取得到当前注释的长宽
                // Axis-aligned box centred on the text point and sized from the millimetre width
                // and height; startPoint is the lower-left corner and endPoint the upper-right.
                startPoint = tagPoint - XYZ.BasisX * (lineTextWidth / 304.8 / 2) - XYZ.BasisY * (lineTextHeight / 304.8 / 2);
                endPoint = tagPoint + XYZ.BasisX * (lineTextWidth / 304.8 / 2) + XYZ.BasisY * (lineTextHeight / 304.8 / 2);
                // The other two corners complete the box, so the edges run start, top, end,
                // bottom.
                XYZ topPoint = new XYZ(startPoint.X, endPoint.Y, 0);
                XYZ bottomPoint = new XYZ(endPoint.X, startPoint.Y, 0);
                Line Line1 = Line.CreateBound(startPoint, topPoint);
                Line Line2 = Line.CreateBound(topPoint, endPoint);
                Line Line3 = Line.CreateBound(endPoint, bottomPoint);
                Line Line4 = Line.CreateBound(bottomPoint, startPoint);
                List<Line> ListEdit = new List<Line>() { Line1, Line2, Line3, Line4 };
                if (IsLinesIntersect(ListCarthesianlines, ListEdit) == true)
                {
                    result.Add(elem);
                }
            }
            return result;
        }

        /// <summary>
        /// 判断线框是否相交
        /// </summary>
        /// <param name="lines1"></param>
        /// <param name="lines2"></param>
        /// <returns></returns>
        public bool IsLinesIntersect(List<Line> lines1, List<Line> lines2)
        {
            // A null edge in either outline gives false before any geometry is tested.
            foreach (Line line in lines1)
            {
                if(line == null)
                {
                    return false;
                }
            }
            foreach (Line line in lines2)
            {
                if (line == null)
                {
                    return false;
                }
            }
            // First test: any edge of one outline that crosses any edge of the other is a hit.
            foreach (Line line in lines1)
            {
                LineExtend lineExtend = new LineExtend(line);
                foreach (var l in lines2)
                {
                    XYZ innerPoint = lineExtend.IntersectionPoint(l);
                    if (innerPoint != null)
                    {   //存在交点
                        return true;
                    }
                }
            }

            // With no crossings, the outlines are either nested or apart. PointInPloygon returns
            // -1 for a point outside, so if no endpoint of lines1 is outside lines2, lines1 lies
            // inside lines2 and the result is true.
            List<Curve> bigracLines1 = new List<Curve>();
            bigracLines1.AddRange(lines1);
            List<Curve> bigracLines2 = new List<Curve>();
            bigracLines2.AddRange(lines2);
            bool flag = false;
            //lines1是否有端点在lines2外面
            foreach (Line ll in lines1)
            {
                if (-1 == XYZUtilityMethod.PointInPloygon(bigracLines2, ll.GetEndPoint(0)) ||
                             -1 == XYZUtilityMethod.PointInPloygon(bigracLines2, ll.GetEndPoint(1)))
                {
                    flag = true;
                    break;
                }
            }
            if (false == flag)
            {
                //lines1在lines2里面
                return true;
            }
            //lines2是否有端点在lines1外面
            flag = false;
            // The mirror test: lines2 lying wholly inside lines1 also counts. Example: a small
            // text box fully inside a large rectangle has no edge crossings but passes one of
            // these two checks.
            foreach (Line ll in lines2)
            {
            if (-1 == XYZUtilityMethod.PointInPloygon(bigracLines1, ll.GetEndPoint(0)) ||
                            -1 == XYZUtilityMethod.PointInPloygon(bigracLines1, ll.GetEndPoint(1)))
                {
                    flag = true;
                    break;
                }
            }
            if (false == flag)
            {
                //lines2在lines1里面
                return true;
            }
            // No crossing and no nesting means the outlines are apart.
            return false;
        }

        /// <summary>
        /// 获取指定类型和状态的外部文件路径
        /// </summary>
        /// <param name="_document"></param>
        /// <param name="externalFileReferenceType"></param>
        /// <param name="linkedFileStatus"></param>
        /// <returns></returns>
        public List<string> GetExternalFilePaths(Document _document, ExternalFileReferenceType externalFileReferenceType, LinkedFileStatus linkedFileStatus)
        {
            // Paths are gathered from every external file reference in the document whose type and
            // link status both match.
            List<string> resultlist = new List<string>();
            List<ElementId> l_externalFileReferenceElementIds = Autodesk.Revit.DB.ExternalFileUtils.GetAllExternalFileReferences(_document).ToList();
            foreach (ElementId id in l_externalFileReferenceElementIds)
            {
                Element l_elem = _document.GetElement(id);
                // Ids that are not external file references are skipped.
                if (l_elem.IsExternalFileReference())
                {
                    ExternalFileReference l_externalFileReference = l_elem.GetExternalFileReference();
                    if (externalFileReferenceType == l_externalFileReference.ExternalFileReferenceType
                        && linkedFileStatus == l_externalFileReference.GetLinkedFileStatus())
                    {
                        // The absolute path is converted to its user-visible form. Duplicate
                        // paths, compared as strings, are listed once.
                        string l_path = ModelPathUtils.ConvertModelPathToUserVisiblePath(l_externalFileReference.GetAbsolutePath());
                        if (!resultlist.Contains(l_path))
                        {
                            resultlist.Add(l_path);
                        }

                    }
                }

            }
            return resultlist;
        }

        /// <summary>
        /// Edge order matters to GetPlacementPoint: [0] runs from corner 0 to 1 and [1] from corner
        /// 2 to 3, the opposite side; [2] and [3] are the remaining sides.
        /// </summary>
        private List<LineExtend> GetEdges(List<XYZ> points)
        {
            LineExtend tempInfo1 = new LineExtend(points[0], points[1]);
            LineExtend tempInfo2 = new LineExtend(points[2], points[3]);
            LineExtend tempInfo3 = new LineExtend(points[1], points[2]);
            LineExtend tempInfo4 = new LineExtend(points[3], points[0]);
            return new List<LineExtend>() { tempInfo1, tempInfo2, tempInfo3, tempInfo4 };
        }

        /// <summary>
        /// 在矩形框内寻找避开其他构件的放置点
        /// </summary>
        /// <param name="points"></param>
        /// <param name="tag"></param>
        /// <returns></returns>
        public XYZ GetPlacementPoint(List<XYZ> points, Element tag)
        {
            // This returns null when nothing is hit, when the only hit is the tag itself, or when
            // every region holds a family-instance centre. Otherwise it cuts the rectangle at the
            // extents of each hit family instance and pipe. It keeps the largest region that
            // contains no family-instance centre and returns the midpoint of that region's edge
            // lying on edges[0].
            List<Element> elements = GetHitElements(points, doc, true);
            // Nothing is hit, so no placement is needed.
            if (elements.Count == 0)
            {
                return null;
            }
            // Only the tag's own element is hit, which also needs no move.
            if (elements.Count == 1 && elements[0].Id == tag.Id)
            {
                return null;
            }
            List<Curve> curves = new List<Curve>();
            List<LineExtend> edges = GetEdges(points);
            List<XYZ> centers = new List<XYZ>();
            foreach (Element elem in elements)
            {
                XYZ topLeft = null;
                XYZ bottomLeft = null;
                XYZ topRight = null;
                XYZ bottomRight = null;
                if (elem is FamilyInstance)
                {
                    // The four box corners from the helper give a centre point; regions that
                    // contain such a centre are rejected later.
                    List<XYZ> l_xyz = RevitToolsHelp.GetInstanceBoundingBox(elem as FamilyInstance);
                    centers.Add((l_xyz[0] + l_xyz[1] + l_xyz[2] + l_xyz[3]) / 4);
                    List<XYZ> l_projects = new List<XYZ>();
                    foreach (XYZ p in l_xyz)
                    {
                        // Projecting the corners onto edges[0] and keeping the two farthest
                        // projections gives the instance's extent along that side.
                        l_projects.Add(edges[0].GetProject(p));
                    }
                    List<XYZ> pairs = CommonHelp.GetFarestTwoPoints(l_projects);
                    // The extent is carried onto both opposite sides, which gives one cut line at
                    // each end of the instance.
                    topLeft = edges[0].GetProject(pairs[0]);
                    bottomLeft = edges[1].GetProject(pairs[0]);
                    topRight = edges[0].GetProject(pairs[1]);
                    bottomRight = edges[1].GetProject(pairs[1]);
                }
                if (elem is Pipe)
                {
                    LocationCurve l_locationCurve = elem.Location as LocationCurve;
                    LineExtend elemLine = new LineExtend(l_locationCurve.Curve as Line);
                    IList<XYZ> linePoints = new List<XYZ>();
                    linePoints.Add(CommonHelp.SetZValue(elemLine.StartPoint, 0));
                    linePoints.Add(CommonHelp.SetZValue(elemLine.EndPoint, 0));
                    IList<XYZ> newPoints = new List<XYZ>();
                    // The flattened centreline is offset by the helper with the fixed distance
                    // shown. The two farthest resulting points mark the pipe's extent along the
                    // rectangle.
                    CommonHelp.OffsetCurve(linePoints, 0.32808398950131235, out newPoints, 0);
                    List<XYZ> pair = CommonHelp.GetFarestTwoPoints(newPoints.ToList());
                    topLeft = edges[0].GetProject(pair[0]);
                    bottomLeft = edges[1].GetProject(pair[0]);
                    topRight = edges[0].GetProject(pair[1]);
                    bottomRight = edges[1].GetProject(pair[1]);
                }
                // Elements that are neither family instances nor pipes, such as ducts, walls and
                // tags, add no cut lines.
                if (topLeft != null && bottomLeft != null)
                {
                    XYZ direction1 = (topLeft - bottomLeft).Normalize();
                    // Each cut line is stretched 2 units past both sides, so it fully crosses the
                    // rectangle and the polygon finder can split the region.
                    curves.Add(Line.CreateBound(topLeft + direction1 * 2, bottomLeft - direction1 * 2));
                }
                if (topRight != null && bottomRight != null)
                {
                    XYZ direction2 = (topRight - bottomRight).Normalize();
                    curves.Add(Line.CreateBound(topRight + direction2 * 2, bottomRight - direction2 * 2));
                }
            }
            // No cut lines means the region is not split, and null is returned.
            if (curves.Count == 0)
            {
                return null;
            }
            // The rectangle's own edges close every region that the cut lines form.
            foreach (LineExtend l in edges)
            {
                curves.Add(l.Line);
            }
            List<RevitPolygonDataBean> oriLoops = null;
            List<RevitPolygonDataBean> outterLoops = null;
            RevitPolygonFinder finder = new RevitPolygonFinder();
            // The finder splits the curve set into closed loops and returns them in oriLoops.
            finder.TryGetPolygon(curves, out oriLoops, out outterLoops, true, 3, false);
            List<List<Curve>> results = new List<List<Curve>>();
            foreach (RevitPolygonDataBean loop in oriLoops)
            {
                List<Curve> l_curve_list_1 = loop.LstRevitCurve;
                bool isOuter = false;
                foreach (XYZ p in centers)
                {
                    // A return of 1 marks a point inside the loop. Loops that hold any
                    // family-instance centre are discarded.
                    if (1 == XYZUtilityMethod.PointInPloygon(l_curve_list_1, p))
                    {
                        isOuter = true;
                        break;
                    }
                }
                if (isOuter == false)
                    results.Add(l_curve_list_1);
            }
            if (results.Count == 0)
            {
                return null;
            }
            // Picks the loop with the largest absolute area; on ties, the first one found is kept.
            List<Curve> curveloop = results[0];
            double Area = Math.Abs(CommonHelp.AoArea(curveloop));
            foreach (List<Curve> loopCurves in results)
            {
                double areaTest = Math.Abs(CommonHelp.AoArea(loopCurves));
                if (areaTest > Area)
                {
                    curveloop = loopCurves;
                    Area = areaTest;
                }
            }

            // The fallback is the middle of edges[0]. If an edge of the chosen loop lies on
            // edges[0], that edge's midpoint is returned instead, so the placement point stays on
            // the rectangle's first side.
            XYZ point = (edges[0].StartPoint + edges[0].EndPoint) / 2;
            foreach (Curve l in curveloop)
            {
                XYZ point2 = (l.GetEndPoint(0) + l.GetEndPoint(1)) / 2;
                if (edges[0].IsPointOnLine(point2))
                {
                    point = point2;
                    break;
                }
            }
            return point;
        }


        /// <summary>
        /// 三点求外接圆圆心和半径的平方
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <param name="point3"></param>
        /// <param name="center"></param>
        /// <param name="radiusSquare"></param>
        public void GetCircumcircle(XYZ point1, XYZ point2, XYZ point3, out XYZ center, out double radiusSquare)
        {
            // Circumcentre in the XY plane; the inputs' Z values are ignored and the centre gets Z
            // = 0. Example: (0,0), (2,0), (0,2) give centre (1,1) and radiusSquare 2. Collinear
            // points make both denominators zero, so the centre is not finite.
            double x1 = point1.X;
            double y1 = point1.Y;
            double x2 = point2.X;
            double y2 = point2.Y;
            double x3 = point3.X;
            double y3 = point3.Y;
            double centerX = ((y2 - y1) * (y3 * y3 - y1 * y1 + x3 * x3 - x1 * x1) - (y3 - y1) * (y2 * y2 - y1 * y1 + x2 * x2 - x1 * x1)) / (2 * ((x3 - x1) * (y2 - y1) - (x2 - x1) * (y3 - y1)));
            double centerY = ((x2 - x1) * (x3 * x3 - x1 * x1 + y3 * y3 - y1 * y1) - (x3 - x1) * (x2 * x2 - x1 * x1 + y2 * y2 - y1 * y1)) / (2 * ((y3 - y1) * (x2 - x1) - (y2 - y1) * (x3 - x1)));
            // Squared distance from the first point to the centre; no square root is taken.
            double radius = ((x1 - centerX) * (x1 - centerX) + (y1 - centerY) * (y1 - centerY));
            radiusSquare = radius;
            center = new XYZ(centerX, centerY, 0);
        }

        private bool IsAnyPointInPolygon(List<XYZ> points, List<XYZ> polygon)
        {

            foreach (XYZ p in points)
            {

                if (1 == XYZUtilityMethod.PointInPloygon(polygon, p))
                {
                    return true;
                }
            }
            return false;

        }

        /// <summary>
        /// 计算并放置文字坐标
        /// </summary>
        /// <param name="points"></param>
        /// <param name="elements"></param>
        /// <returns></returns>
        public XYZ GetTextPosition(List<XYZ> points, List<Element> elements)
        {

            List<Element> elements1 = GetHitElements(points, doc, true);//获取矩形框的构件

            LocationCurve locationCurve = elements.First().Location as LocationCurve;
            Curve curve = locationCurve.Curve;
            LineExtend extend = new LineExtend(curve as Line);

            XYZ direction2 = (extend.EndPoint - extend.StartPoint).Normalize();
            XYZ direction3 = (extend.StartPoint - extend.EndPoint).Normalize();
            double scanStep = 0.6561679790026247;
            int scanNum = (int)(extend.EndPoint.DistanceTo(extend.StartPoint) / 2 / scanStep);
            return null;
        }
    }
}
