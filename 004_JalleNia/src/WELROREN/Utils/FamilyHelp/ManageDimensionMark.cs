/*
 * Builds Revit linear dimensions that chain point-based family instances (sprinklers and similar)
 * along a dimension line, closed off by walls or grids perpendicular to that line. A caller first
 * gets the line from CreateDimLine, which fits a horizontal, vertical or first-to-last line
 * through the instances' plan positions. It then passes the picked walls or grids to
 * SetElementsDimension. That method keeps only straight members perpendicular to the line and
 * sorts them along it. It then gathers one ReferenceArray per gap (before the first, between
 * neighbours, after the last) and creates dimensions in the active view. All work goes through the
 * doc, uIDoc and angleTolerance fields, so the UIDocument constructor must be used, and calls that
 * create dimensions or detail lines need an open transaction, as Revit requires.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using WELROREN.Utils;
using JalleNia.CloudFamily.RevitAPI2016;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using WELROREN.Command.LJLogic;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using UnitUtils = Autodesk.Revit.DB.UnitUtils;

namespace WELROREN.Utils.FamilyHelp
{

    /// <summary>
    /// 两个选点确认 
    /// </summary>
    public class ManageDimensionMark
    {
        /// <summary>
        /// Model in which references are resolved and dimensions and detail lines are created; only
        /// the UIDocument constructor sets it.
        /// </summary>
        private Document doc;
        /// <summary>
        /// Its ActiveView is the view passed to geometry options and the view that receives the
        /// detail lines and dimensions.
        /// </summary>
        private UIDocument uIDoc;
        private bool IsSprinklers;
        /// <summary>
        /// Largest distance any flattened instance point may lie from a candidate line for
        /// CalculateAlonePoint, CalScatteringPoint or CalculateLineOrPoint to accept that line.
        /// </summary>
        private double lineTolerance;
        /// <summary>
        /// Allowed deviation in radians from a right angle when GetLineDimRef picks a symbol line.
        /// SetElementsDimension sets it to 0.1 and never lowers it, so after one call every later
        /// call on the same instance uses 0.1.
        /// </summary>
        private double angleTolerance;
        /// <summary>
        /// user32 entry point that SetElementsDimension uses to post a synthetic mouse event after
        /// each dimension it creates; this goes to the desktop input queue, outside the Revit API.
        /// </summary>
        [DllImport("user32.dll")]
        static extern void mouse_event(int dwFlags, int dx, int dy, int cButtons, int dwExtraInfo);
        [DllImport("user32.dll", EntryPoint = "SendMessageA")]
        public static extern int SendMessage(IntPtr hwnd, int wMsg, IntPtr wParam, IntPtr lParam);
        /// <summary>
        /// With this constructor doc and uIDoc stay null, so any method that reads them needs an
        /// instance built with the UIDocument constructor instead.
        /// </summary>
        public ManageDimensionMark()
        {
            doc = null;
            uIDoc = null;
            IsSprinklers = true;
            lineTolerance = 0.6561679790026247;
            angleTolerance = 0.001;
        }
        public ManageDimensionMark(UIDocument UIDoc, bool IsSprinkler)
        {
            // Defaults are written first, so every field has a defined value before the UIDocument
            // values replace three of them.
            doc = null;
            uIDoc = null;
            IsSprinklers = true;
            lineTolerance = 0.6561679790026247;
            angleTolerance = 0.001;

            // The document is taken from the same UIDocument, so doc and uIDoc always describe the
            // same open model.
            doc = UIDoc.Document;
            uIDoc = UIDoc;
            IsSprinklers = IsSprinkler;
        }


        public void GetHasElements(ref List<Element> hasPicks, bool IsSprinkler)
        {
        }

        /// <summary>  
        /// 获取在乙方围成的矩形范围内的元素  
        /// </summary>  
        /// <param name="doc">当前文档</param>  
        /// <param name="transform">变换矩阵，用于链接中元素范围围以元素原文档中的形式获取</param>  
        /// <param name="rectLines">矩形范围</param>  
        /// <param name="height">高程</param>  
        /// <returns></returns>  
        private List<Element> GetRectFaceElement(Document doc, Transform transform, CurveLoop rectLines, double height)
        {
            // Returns elements whose bounding boxes meet the box spanned by the loop, plus grids
            // whose curves cross or sit inside the loop. A null loop gives an empty list. The box
            // uses the loop's XY extents, with Z running from its lowest start point up to height.
            List<Element> elements = new List<Element>();
            if (rectLines == null)
            {
                return elements;
            }

            BoundingBoxIntersectsFilter boxFilter = null;
            // Any exception while computing the extents or building the filter returns an empty
            // list instead of propagating to the caller.
            try
            {
                List<CurveLoop> loops = new List<CurveLoop>();

                XYZ xyzMax = new XYZ();
                XYZ xyzMin = new XYZ();
                OutLineBound(ref xyzMax, ref xyzMin, height, rectLines);
                Outline outline = new Outline(xyzMin, xyzMax);
                boxFilter = new BoundingBoxIntersectsFilter(outline);
            }
            catch (Exception)
            {
                return new List<Element>();
            }


            // Sprinkler and duct-terminal categories are combined with OR, so either kind passes
            // the category test.
            ElementCategoryFilter sprinklerFilter = new ElementCategoryFilter(BuiltInCategory.OST_Sprinklers);
            ElementCategoryFilter terminalFilter = new ElementCategoryFilter(BuiltInCategory.OST_DuctTerminal);
            LogicalOrFilter categoryFilter = new LogicalOrFilter(sprinklerFilter, terminalFilter);

            // Walls and grids are matched by class rather than by category.
            ElementClassFilter wallFilter = new ElementClassFilter(typeof(Wall));
            ElementClassFilter gridFilter = new ElementClassFilter(typeof(Grid));
            LogicalOrFilter wallGridFilter = new LogicalOrFilter(wallFilter, gridFilter);

            // Sprinklers, duct terminals or walls; in this branch grids arrive only through
            // GetElementsInGird below.
            LogicalOrFilter categoryWallFilter = new LogicalOrFilter(categoryFilter, wallFilter);

            if (boxFilter == null)
            {
                return new List<Element>();
            }

            LogicalAndFilter andFilter = null;
            // The transform is only tested for null: when present, only walls and grids are
            // collected, and the outline itself stays in the coordinates of rectLines.
            if (transform != null)
            {
                andFilter = new LogicalAndFilter(wallGridFilter, boxFilter);
            }
            else
            {
                andFilter = new LogicalAndFilter(categoryWallFilter, boxFilter);
            }

            FilteredElementCollector collector = new FilteredElementCollector(doc);
            elements = collector.WherePasses(andFilter).ToElements().ToList();
            // Grid hits are appended after the filtered results, so in the transform branch a grid
            // that also passed the box filter appears twice in the list.
            elements.AddRange(GetElementsInGird(doc, rectLines));
            return elements;
        }


        /// <summary>  
        /// 获取矩形线框四边线的重合框  
        /// </summary>  
        /// <param name="xyzMax">重合框右上角坐标</param>  
        /// <param name="xyzMin">重合框左下角坐标</param>  
        /// <param name="height">高程</param>  
        /// <param name="rectLines">矩形四边线</param>  
        private void OutLineBound(ref XYZ xyzMax, ref XYZ xyzMin, double height, CurveLoop rectLines)
        {
            // Z is handled differently from X and Y: the top is fixed at height, and the bottom is
            // the lowest curve start point. Example: a loop from (0,0,3) to (10,5,3) with height
            // 12 gives min (0,0,3) and max (10,5,12).
            double maxX = double.MinValue;
            double maxY = double.MinValue;
            double maxZ = height;

            double minX = double.MaxValue;
            double minY = double.MaxValue;
            double minZ = double.MaxValue;

            foreach (Curve item in rectLines)
            {
                // End 1 is passed as st and end 0 as ed. Only ed.Z can lower minZ, so Z comes from
                // each curve's start point. In a closed loop those start points are all of the
                // corners.
                CompareExtremeValues(item.GetEndPoint(1), item.GetEndPoint(0), ref maxX, ref maxY, ref minX, ref minY, ref minZ);
            }

            xyzMax = new Autodesk.Revit.DB.XYZ(maxX, maxY, maxZ);
            xyzMin = new Autodesk.Revit.DB.XYZ(minX, minY, minZ);
        }

        /// <summary>  
        /// 比较两个点的坐标，获取极端值  
        /// </summary>  
        /// <param name="st"></param>  
        /// <param name="ed"></param>  
        /// <param name="maxX"></param>  
        /// <param name="maxY"></param>  
        /// <param name="minX"></param>  
        /// <param name="minY"></param>  
        /// <param name="minZ"></param>  
        private void CompareExtremeValues(XYZ st, XYZ ed, ref double maxX, ref double maxY, ref double minX, ref double minY, ref double minZ)
        {
            // Each call widens the running extremes. The max values start at double.MinValue and
            // the min values at double.MaxValue, so the first curve always overwrites them.
            if (st.X > maxX)
            {
                maxX = st.X;
            }
            if (ed.X > maxX)
            {
                maxX = ed.X;
            }
            if (st.Y > maxY)
            {
                maxY = st.Y;
            }
            if (ed.Y > maxY)
            {
                maxY = ed.Y;
            }
            if (st.X < minX)
            {
                minX = st.X;
            }
            if (ed.X < minX)
            {
                minX = ed.X;
            }
            if (st.Y < minY)
            {
                minY = st.Y;
            }
            if (ed.Y < minY)
            {
                minY = ed.Y;
            }
            if (ed.Z < minZ)
            {
                minZ = ed.Z;
            }
        }

        /// <summary>  
        /// 获取与乙方框重合的轴网元素  
        /// </summary>  
        /// <param name="doc">乙方文档</param>  
        /// <param name="rectLines">乙方范围线</param>  
        /// <returns></returns>  
        private List<Element> GetElementsInGird(Document doc, CurveLoop rectLines)
        {
            // Scans every grid in the document, not only grids near the loop, and keeps those that
            // IsIntersetNormalLine accepts, in collector order.
            List<Element> elements = new List<Element>();
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            List<Grid> grids = collector.OfClass(typeof(Grid)).Cast<Grid>().ToList();
            foreach (Grid item in grids)
            {
                if (IsIntersetNormalLine(rectLines, item))
                {
                    elements.Add(item);
                }
            }
            return elements;
        }

        /// <summary>  
        /// 核对轴网与框选范围的关系  
        /// </summary>  
        /// <param name="rectLines"></param>  
        /// <param name="grid"></param>  
        /// <returns></returns>  
        private bool IsIntersetNormalLine(CurveLoop rectLines, Grid grid)
        {
            // A grid counts as touching the rectangle when its curve meets any edge or when either
            // of its end points lies inside the rectangle. Example: a grid lying wholly inside the
            // box crosses no edge but passes the end-point test.
            XYZ startPt = grid.Curve.GetEndPoint(0);
            XYZ endPt = grid.Curve.GetEndPoint(1);
            // Each edge is rebuilt at the grid's start-point Z, so the 3D Intersect compares both
            // curves in the grid's plane even though the picked rectangle sits at the level
            // elevation.
            double height = startPt.Z;

            foreach (Curve item in rectLines)
            {
                XYZ lineStart = new XYZ(item.GetEndPoint(0).X, item.GetEndPoint(0).Y, height);
                XYZ lineEnd = new XYZ(item.GetEndPoint(1).X, item.GetEndPoint(1).Y, height);

                LineExtend lineExtend = new LineExtend(lineStart, lineEnd);

                // Any result other than Disjoint counts as a hit, including overlap, subset and
                // equality.
                if (grid.Curve.Intersect(lineExtend.Line) != SetComparisonResult.Disjoint)
                {
                    return true;
                }
            }

            // Reached only when no edge meets the grid curve; this covers grids that lie wholly
            // inside the rectangle.
            List<Curve> curves = rectLines.ToList<Curve>();

            if (IntersetEndtPoint(startPt, curves) || IntersetEndtPoint(endPt, curves))
            {
                return true;
            }

            return false;
        }

        /// <summary>  
        /// 判断轴网线端点与乙方框的关系  
        /// </summary>  
        /// <param name="pt"></param>  
        /// <param name="rectLines"></param>  
        /// <returns></returns>  
        private bool IntersetEndtPoint(XYZ pt, List<Curve> rectLines)
        {
            // Sorts the edges into horizontal and vertical by comparing their unit direction with
            // ±X and ±Y. At least two of each are required, or the index [1] throws
            // ArgumentOutOfRangeException.
            var hver = new XYZ(1d, 0d, 0d);
            var vver = new XYZ(0d, 1d, 0d);
            var hLines = rectLines.Where(s => ((s.GetEndPoint(0) - s.GetEndPoint(1)).Normalize().IsAlmostEqualTo(hver) || (s.GetEndPoint(0) - s.GetEndPoint(1)).Normalize().IsAlmostEqualTo(-hver))).ToList<Curve>();
            var vLines = rectLines.Where(s => ((s.GetEndPoint(0) - s.GetEndPoint(1)).Normalize().IsAlmostEqualTo(vver) || (s.GetEndPoint(0) - s.GetEndPoint(1)).Normalize().IsAlmostEqualTo(-vver))).ToList<Curve>();
            // With the corner order from PickUIDocRangeCurveLoop, the two horizontal edges start
            // at min X and max X, and the two vertical edges start at min Y and max Y. A point is
            // inside unless both bounds lie on the same side of it on either axis, and a point on
            // a bound counts as inside. Example: X 0..10, Y 0..5: (4,2) gives true; (12,2) gives
            // false because both X bounds are below 12.
            if (!((hLines[0].GetEndPoint(0).X > pt.X && hLines[1].GetEndPoint(0).X > pt.X) || (hLines[0].GetEndPoint(0).X < pt.X && hLines[1].GetEndPoint(0).X < pt.X)) && !((vLines[0].GetEndPoint(0).Y > pt.Y && vLines[1].GetEndPoint(0).Y > pt.Y) || (vLines[0].GetEndPoint(0).Y < pt.Y && vLines[1].GetEndPoint(0).Y < pt.Y)))
            {
                return true;
            }
            return false;
        }

        private double GetElevateFaceHeight(Document doc, double pointHeight)
        {
            // Result is the height of the nearest level strictly above pointHeight, measured from
            // pointHeight, or 0 when there is no such level. Example: point at 9 and levels at 4
            // and 12 gives 12 - 9 = 3.
            double pscl = 0;

            Level pt_level = FindLowerelevationLevel(doc, pointHeight);
            if (pt_level != null)
            {
                pscl = pt_level.Elevation - pointHeight;
            }

            return pscl;
        }

        private Level FindLowerelevationLevel(Document doc, double pt_y)
        {
            Level lw = null;

            // Keys are distances to levels above pt_y, and SortedDictionary orders them ascending,
            // so First() is the closest level above. Among levels at equal distance, the first one
            // enumerated wins.
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            List<Level> levels = collector.OfClass(typeof(Level)).Cast<Level>().ToList();
            SortedDictionary<double, Level> heightLevels = new SortedDictionary<double, Level>();
            foreach (Level item in levels)
            {
                // Levels at or below pt_y are ignored, so a point above every level yields null.
                if (item.Elevation > pt_y)
                {
                    double key_hgt = Math.Abs(item.Elevation - pt_y);
                    if (!heightLevels.ContainsKey(key_hgt))
                        heightLevels.Add(key_hgt, item);
                }
            }
            if (heightLevels.Count > 0)
            {
                lw = heightLevels.First().Value;
            }
            return lw;
        }

        /// <summary>  
        /// 获取视图所在的Z值  
        /// </summary>  
        /// <param name="view"></param>  
        /// <returns></returns>  
        private double GetViewLevelHeight(View view)
        {
            // Returns the project elevation of the view's generating level, or 0 when the view has
            // none.
            double height = 0d;
            Level level = view.GenLevel;

            if (level == null)
            {
                return height;
            }

            // ProjectElevation is used, the same value PickUIDocRangeCurveLoop uses for the Z of
            // the rectangle corners.
            height = level.ProjectElevation;
            return height;
        }

        /// <summary>  
        /// 选择要标记的构件的范围  
        /// </summary>  
        /// <param name="uIDoc"></param>  
        /// <param name="isSprinkler"></param>  
        /// <returns></returns>  
        private CurveLoop PickUIDocRangeCurveLoop(UIDocument uIDoc, bool isSprinkler)
        {
            // An empty loop is returned when the active view is not a plan view or has no
            // generating level.
            var loop = new CurveLoop();
            try
            {
                var viewPlan = uIDoc.ActiveView as ViewPlan;
                if (viewPlan == null)
                {
                    return loop;
                }
                var level = viewPlan.GenLevel;
                if (level == null)
                {
                    return loop;
                }
                // The status-bar prompt is the only part that depends on isSprinkler.
                var prompt = "";
                if (isSprinkler)
                {
                    prompt = "请框选放置洒水框范围";
                }
                else
                {
                    prompt = "请框选放置消防栓范围";
                }
                // Blocks until the user drags a box; cancelling raises OperationCanceledException.
                PickedBox pickedBox = uIDoc.Selection.PickBox(PickBoxStyle.Crossing, prompt);
                double elevation = level.ProjectElevation;

                var min = pickedBox.Min;
                var max = pickedBox.Max;
                // Corners are chained min/min → min/max → max/max → max/min → back to start, all
                // at the level elevation. IntersetEndtPoint depends on this winding when it reads
                // the bounds from edge start points.
                var pt1 = new Autodesk.Revit.DB.XYZ(min.X, min.Y, elevation);
                var pt2 = new Autodesk.Revit.DB.XYZ(min.X, max.Y, elevation);
                var pt3 = new Autodesk.Revit.DB.XYZ(max.X, max.Y, elevation);
                var pt4 = new Autodesk.Revit.DB.XYZ(max.X, min.Y, elevation);
                loop.Append(Autodesk.Revit.DB.Line.CreateBound(pt1, pt2));
                loop.Append(Autodesk.Revit.DB.Line.CreateBound(pt2, pt3));
                loop.Append(Autodesk.Revit.DB.Line.CreateBound(pt3, pt4));
                loop.Append(Autodesk.Revit.DB.Line.CreateBound(pt4, pt1));
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException cancelEx)
            {
                // Cancellation is passed up so the calling command can stop.
                throw cancelEx;
            }
            catch (Exception ex)
            {
                // Only a failure with exactly this message is rethrown. Any other exception is
                // swallowed, for example Line.CreateBound rejecting a box with zero width, and the
                // loop built so far, possibly empty or partial, is returned.
                if (ex.Message == "未选择任何范围")
                {
                    throw ex;
                }
            }
            return loop;
        }


        /// <summary>  
        /// 标注洒水框  
        /// </summary>  
        /// <param name="hasPicks">选中构件</param>  
        /// <param name="isWall">洒水框是否以墙为基础，true 以墙为基础，以轴网为基础</param>  
        /// <param name="dimLine">以洒水框以外的墙或轴网为基础的标注线</param>  
        /// <param name="Sprinklers">所有的洒水框</param>  
        /// <param name="length">标注矩形框的边长</param>  
        /// <returns></returns>  
        public bool SetElementsDimension(List<Element> hasPicks, bool isWall, Line dimLine, List<FamilyInstance> Sprinklers, double length, XYZ ver = null)
        {

            // A non-null ver does two things: it becomes the offset of the dimension line, and it
            // raises angleTolerance to 0.1 before any references are gathered, so GetLineDimRef
            // accepts symbol lines up to 0.1 rad off perpendicular.
            if (ver != null)
            {
                angleTolerance = 0.1;
            }

            List<ReferenceArray> refArrays = null;
            List<XYZ> pointList = new List<XYZ>();
            if (isWall)
            {
                // Elements of the walls category that are not a Wall (in-place walls) are left out.
                // Cast<Grid>() below throws if an element of the grids category is not a Grid.
                List<Wall> walls = hasPicks.Where(s => s.Category.Id.IntegerValue == -2000011).OfType<Wall>().ToList<Wall>();
                List<Wall> dimWalls = new List<Wall>();
                dimWalls.AddRange(walls);
                // Walls are removed from the copy dimWalls while the loop runs over walls, so the
                // list being enumerated never changes.
                foreach (Wall item in walls)
                {
                    // Arc walls are dropped, then any straight wall not perpendicular to dimLine
                    // within 1e-06 rad. Example: a wall along (0,1,0) against a line along (1,0,0)
                    // has angle π/2 and is kept; a wall at 45° is removed.
                    if (((item.Location as LocationCurve).Curve as Arc) != null)
                    {
                        dimWalls.Remove(item);
                    }
                    //判断是否是有效标注方向墙     
                    else if (Math.Abs(((item.Location as LocationCurve).Curve as Line).Direction.AngleTo(dimLine.Direction) - (Math.PI * 0.5)) > 1e-06)
                    {
                        dimWalls.Remove(item);
                    }
                }
                // Sorting also merges walls whose start points project to the same spot on
                // dimLine, keeping the first; from here on the wall list has distinct positions
                // along the line.
                dimWalls = SortDimElementWall(dimWalls, dimLine);
                // With no usable wall, the instances are dimensioned only against each other.
                if (dimWalls.Count > 0)
                {
                    refArrays = GetDimensionAlonWalls(Sprinklers, dimWalls, dimLine, ref pointList);
                }
                else
                {
                    refArrays = GetDimensionAloneLine(Sprinklers, dimLine, ref pointList);
                }
            }
            else
            {
                // Here the sort runs before the perpendicular filter. Removal keeps the remaining
                // order, so the result is the same sorted, de-duplicated list of perpendicular
                // grids.
                List<Grid> grids = hasPicks.Where(s => s.Category.Id.IntegerValue == -2000220).Cast<Grid>().ToList();
                List<Grid> dimGrids = new List<Grid>();
                dimGrids.AddRange(grids);
                dimGrids = SortGridLine(dimGrids, dimLine);
                foreach (Grid item2 in grids)
                {
                    if (Math.Abs((item2.Curve as Line).Direction.AngleTo(dimLine.Direction) - (Math.PI * 0.5)) > 1e-06)
                    {
                        dimGrids.Remove(item2);
                    }
                }
                if (dimGrids.Count > 0)
                {
                    refArrays = GetDimensionAlonGrid(Sprinklers, dimGrids, dimLine, length, ref pointList);
                }
                else
                {
                    refArrays = GetDimensionAloneLine(Sprinklers, dimLine, ref pointList);
                }
            }
            // GetDimensionAloneLine yields an empty list only when some instance had no usable
            // reference, and the wall and grid gatherers return at least one array, so false
            // mostly means that abort happened.
            if (refArrays == null || refArrays.Count == 0)
            {
                return false;
            }
            XYZ offset = null;
            offset = ver;
            // angleTolerance is set to 0.1 here whatever ver was, so the check below always takes
            // its branch, and the value carries over to later calls on this instance.
            angleTolerance = 0.1;
            DimensionType dimType = null;

            if (angleTolerance == 0.1)
            {
                // The named style is tried first, then the document's default linear dimension
                // type.
                dimType = GetDimensionType();
                if (dimType == null)
                {
                    dimType = doc.GetElement(doc.GetDefaultElementTypeId(ElementTypeGroup.LinearDimensionType)) as DimensionType;
                }
            }

            //设置标注类型     
            Parameter param = dimType.GetParameter(BuiltInParameter.SPOT_COORD_ANGULAR);
            // The parameter is written on the dimension type, so the change applies to every
            // dimension of that type in the model, not just the ones created here.
            if (param != null && param.IsReadOnly == false)
            {
                param.Set(1);
            }

            // Grids: all arrays are merged into one reference list and a single dimension is
            // drawn. Walls: each array becomes its own dimension.
            if (isWall == false)
            {
                List<Reference> refs = new List<Reference>();
                foreach (ReferenceArray item3 in refArrays)
                {
                    if (item3.Size > 0)
                    {
                        foreach (Reference item4 in item3)
                        {
                            // IsSameDimPosition only matches detail lines with the same start
                            // point. The stub for a middle grid is created twice (once as grid,
                            // once as preGrid), and this check keeps one of them, while instance
                            // references are never merged.
                            if (!refs.Any(r => IsSameDimPosition(r, item4)))
                            {
                                refs.Add(item4);
                            }
                        }
                    }
                }
                refs = ReviserRefList(refs, doc);
                // A linear dimension needs at least two references; with fewer, nothing is created
                // but the method still returns true.
                if (refs.Count > 1)
                {
                    ReferenceArray refArray = new ReferenceArray();
                    foreach (Reference item5 in refs)
                    {
                        refArray.Append(item5);
                    }
                    // The dimension runs along dimLine moved by offset, as an unbound line through
                    // the references.
                    Line line = Line.CreateUnbound(dimLine.Origin + offset, dimLine.Direction);
                    Dimension dimension = doc.Create.NewDimension(doc.ActiveView, line, refArray, dimType);
                    doc.Regenerate();
                    // The move by +1 and then -1 along X has a net displacement of zero, so the
                    // dimension ends where it was created.
                    dimension.Location.Move(new XYZ(1, 0, 0));
                    dimension.Location.Move(new XYZ(-1, 0, 0));
                    // A synthetic user32 mouse event follows each dimension that is created.
                    mouse_event(0x00000800, 0, 0, 1, 0);
                }


            }
            else
            {
                // Arrays with fewer than two references are skipped. A failure in NewDimension or
                // in the moves skips that array, including its mouse event, and moves on to the
                // next one.
                foreach (ReferenceArray item6 in refArrays)
                {
                    if (item6.Size > 1)
                    {
                        try
                        {
                            Dimension dimension = doc.Create.NewDimension(doc.ActiveView, Line.CreateUnbound(dimLine.Origin + offset, dimLine.Direction), item6, dimType);
                            doc.Regenerate();
                            dimension.Location.Move(new XYZ(1, 0, 0));
                            dimension.Location.Move(new XYZ(-1, 0, 0));
                        }
                        catch (Exception ex)
                        {
                            string message = ex.Message;
                            continue;
                        }
                        mouse_event(0x00000800, 0, 0, 1, 0);
                    }
                }
            }

            return true;
        }
        private DimensionType GetDimensionType()
        {
            // Returns the first dimension type whose Name equals the fixed style name, or null
            // when the document has none, in which case SetElementsDimension falls back to the
            // default type.
            int scale = doc.ActiveView.Scale;
            var typeName = "专业-表面尺寸样式";
            var fontTypeName = "2.5mm 宋体 2:1 句点";
            DimensionType dimType = null;
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            IList<Element> elements = collector.OfClass(typeof(DimensionType)).ToElements();
            foreach (Element item in elements)
            {
                if (item.Name == typeName)
                {
                    dimType = item as DimensionType;
                    break;
                }
            }
            return dimType;
        }
        /// <summary>  
        /// 判断乙方所给的框内是否在甲方也存在  
        /// </summary>  
        /// <param name="rectRefs"></param>  
        /// <param name="xyyDoc"></param>  
        /// <returns></returns>  
        private List<Reference> ReviserRefList(List<Reference> rectRefs, Document xyyDoc)
        {
            // Returns the same list object unchanged; the document argument is not consulted.
            return rectRefs;
        }

        private bool IsSameDimPosition(Reference a, Reference b)
        {
            // Both references must resolve in doc to detail lines with almost-equal start points.
            // Face and family references never resolve to detail lines, so they are never treated
            // as the same.
            DetailLine la = doc.GetElement(a) as DetailLine;
            DetailLine lb = doc.GetElement(b) as DetailLine;
            return la != null && lb != null && la.GeometryCurve.GetEndPoint(0).IsAlmostEqualTo(lb.GeometryCurve.GetEndPoint(0));
        }

        private void AppendDimRef(ReferenceArray refers, Reference refer)
        {
            // Null references are left out, so an instance without a usable reference simply drops
            // from its array.
            if (refer != null)
            {
                refers.Append(refer);
            }
        }

        /// <summary>  
        /// 按照标注线方向给格构线排序  
        /// </summary>  
        /// <param name="grids"></param>  
        /// <param name="dimLine"></param>  
        /// <returns></returns>  
        private List<Grid> SortGridLine(List<Grid> grids, Line dimLine)
        {
            // Each grid is keyed by the projection of its start point onto dimLine; a grid whose
            // projection almost equals an earlier key is discarded.
            Dictionary<XYZ, Grid> d1 = new Dictionary<XYZ, Grid>();
            List<Grid> sortedGrids = new List<Grid>();
            foreach (Grid item in grids)
            {
                XYZ gridPt = GetNormalIntersectPoint(item, dimLine);
                if (!(d1.Where(k => k.Key.IsAlmostEqualTo(gridPt)).Any()))
                {
                    d1.Add(gridPt, item);
                }
            }
            // Sorting is by X whenever the line's X component is not exactly zero, which also
            // orders points along a diagonal line. Example: projections at x=20 and x=5 on a line
            // along X give [grid@5, grid@20].
            if (dimLine.Direction.X != 0)
            {
                foreach (var item in d1.OrderBy(k => k.Key.X).ToDictionary(c => c.Key, d => d.Value))
                {
                    //存储标注点 
                    sortedGrids.Add(item.Value);
                }

            }
            else
            {
                foreach (var item2 in d1.OrderBy(k => k.Key.Y).ToDictionary(c => c.Key, d => d.Value))
                {
                    //存储标注点     
                    sortedGrids.Add(item2.Value);
                }
            }
            return sortedGrids;
        }



        /// <summary>  
        /// 给标注线方向的墙排序  
        /// </summary>  
        /// <param name="walls"></param>  
        /// <param name="dimLine"></param>  
        /// <returns></returns>  
        private List<Wall> SortDimElementWall(List<Wall> walls, Line dimLine)
        {
            // Same scheme as SortGridLine, using each wall's location-curve start point; walls
            // projecting to the same spot keep only the first.
            Dictionary<XYZ, Wall> d1 = new Dictionary<XYZ, Wall>();
            List<Wall> sortedWalls = new List<Wall>();
            foreach (Wall item in walls)
            {
                XYZ wallPt = GetNormalIntersectPoint(item, dimLine);
                if (!(d1.Where(k => k.Key.IsAlmostEqualTo(wallPt)).Any()))
                {
                    d1.Add(wallPt, item);
                }
            }
            if (dimLine.Direction.X != 0)
            {
                foreach (var item in d1.OrderBy(k => k.Key.X).ToDictionary(c => c.Key, d => d.Value))
                {
                    //存储标注点 
                    sortedWalls.Add(item.Value);
                }
            }
            else
            {
                foreach (var item2 in d1.OrderBy(k => k.Key.Y).ToDictionary(c => c.Key, d => d.Value))
                {
                    //存储标注点 
                    sortedWalls.Add(item2.Value);
                }
            }
            return sortedWalls;
        }

        private XYZ GetNormalIntersectPoint(Grid grid, Line dimLine)
        {
            // Project on the unbound dimLine returns the foot of the perpendicular from the grid's
            // start point.
            return dimLine.Project(grid.Curve.GetEndPoint(0)).XYZPoint;
        }

        private XYZ GetNormalIntersectPoint(Wall wall, Line dimLine)
        {
            return dimLine.Project((wall.Location as LocationCurve).Curve.GetEndPoint(0)).XYZPoint;
        }

        /// <summary>
        /// Used for the family instances, since FamilyInstance matches neither the Grid nor the
        /// Wall overload; the element must have a LocationPoint.
        /// </summary>
        private XYZ GetNormalIntersectPoint(Element element, Line dimLine)
        {
            return dimLine.Project((element.Location as LocationPoint).Point).XYZPoint;
        }

        /// <summary>  
        /// 标记基于无墙存在的围成的洒水框  
        /// </summary>  
        /// <param name="sprinklers">所有的洒水框</param>  
        /// <param name="dimLine">标记线</param>  
        /// <param name="pointList">洒水框上的标注点坐标</param>  
        /// <returns></returns>  
        private List<ReferenceArray> GetDimensionAloneLine(List<FamilyInstance> sprinklers, Line dimLine, ref List<XYZ> pointList)
        {
            // Runs through the instances in list order and keeps one reference per distinct
            // projection on dimLine (within 0.001 in X and Y). A repeat is recorded in pointList
            // but gets no reference.
            List<XYZ> pointList1 = new List<XYZ>();
            List<ReferenceArray> refArrays = new List<ReferenceArray>();
            ReferenceArray refers = new ReferenceArray();
            foreach (FamilyInstance item in sprinklers)
            {
                //处理两洒水头重叠的情况
                if (!pointList1.Where(s => Math.Abs(s.X - GetNormalIntersectPoint(item, dimLine).X) < 0.001 && Math.Abs(s.Y - GetNormalIntersectPoint(item, dimLine).Y) < 0.001).Any())
                {
                    pointList1.Add(GetNormalIntersectPoint(item, dimLine));
                }
                else
                {
                    pointList.Add((item.Location as LocationPoint).Point);
                    continue;
                }
                Reference refer = GetLineDimRef(item, dimLine, doc.ActiveView);
                if (refer == null)
                {
                    // One instance without a reference aborts the whole chain: the result and the
                    // whole shared pointList, including earlier entries, are cleared.
                    refArrays.Clear();
                    pointList.Clear();
                    return refArrays;
                }
                refers.Append(refer);
                pointList.Add((item.Location as LocationPoint).Point);
            }
            // Always a single array, in instance order, when no reference was missing.
            refArrays.Add(refers);
            return refArrays;
        }

        /// <summary>  
        /// 标记基于洒水框围成的格梳线  
        /// </summary>  
        /// <param name="sprinklers">洒水框</param>  
        /// <param name="girdLines">格梳线</param>  
        /// <param name="dimLine">标注线</param>  
        /// <param name="length">洒水框边长</param>  
        /// <param name="pointList">标注的洒水框坐标集合</param>  
        /// <returns></returns>  
        private List<ReferenceArray> GetDimensionAlonGrid(List<FamilyInstance> sprinklers, List<Grid> girdLines, Line dimLine, double length, ref List<XYZ> pointList)
        {
            // Arrays come from a walk over the sorted grids. Example with grids A, B, C: Start(A),
            // Center(B,A), Center(C,B), End(C). With a single grid, index 1 is also the last
            // index, so Start(A) and End(A) are added with no center array.
            List<ReferenceArray> refArrays = new List<ReferenceArray>();
            int index = 1;
            Grid preGrid = null;
            // Before and after are judged against dir, the direction from the first to the last
            // sorted grid, not against dimLine's own direction.
            XYZ dir = CaculateGridLineOrderDir(girdLines, dimLine);
            foreach (Grid item in girdLines)
            {
                if (index == 1)
                {
                    refArrays.Add(GetStartPointDimension(sprinklers, item, dimLine, dir, length, ref pointList));
                }
                if (index == girdLines.Count)
                {
                    if (preGrid != null)
                    {
                        refArrays.Add(GetCenterPointDimension(sprinklers, item, preGrid, dimLine, dir, length, ref pointList));
                    }
                    refArrays.Add(GetEndPointDimension(sprinklers, item, dimLine, dir, length, ref pointList));
                }
                if (index != 1 && index != girdLines.Count)
                {
                    refArrays.Add(GetCenterPointDimension(sprinklers, item, preGrid, dimLine, dir, length, ref pointList));
                }
                preGrid = item;
                index++;
            }
            return refArrays;
        }

        /// <summary>  
        /// 按照标注线方向计算格梳线的排序  
        /// </summary>  
        /// <param name="girdLines"></param>  
        /// <param name="dimLine"></param>  
        /// <returns></returns>  
        private XYZ CaculateGridLineOrderDir(List<Grid> girdLines, Line dimLine)
        {
            // With a single grid the line's direction is used. Otherwise dir is the unit vector
            // from the first grid's projection to the last; SortGridLine keeps these projections
            // distinct, so the vector is not zero.
            XYZ dir = dimLine.Direction;
            if (girdLines.Count > 1)
            {
                dir = (dimLine.Project(girdLines.Last().Curve.GetEndPoint(0)).XYZPoint - dimLine.Project(girdLines.FirstOrDefault().Curve.GetEndPoint(0)).XYZPoint).Normalize();
            }
            return dir;
        }

        /// <summary>  
        /// 按照标注线方向计算墙排序  
        /// </summary>  
        /// <param name="walls"></param>  
        /// <param name="dimLine"></param>  
        /// <returns></returns>  
        private XYZ CaculateDimWallDir(List<Wall> walls, Line dimLine)
        {
            // Wall version of the same rule, using location-curve start points, which
            // SortDimElementWall keeps distinct along the line.
            XYZ dir = dimLine.Direction;
            if (walls.Count > 1)
            {
                dir = (dimLine.Project((walls.Last().Location as LocationCurve).Curve.GetEndPoint(0)).XYZPoint - dimLine.Project((walls.FirstOrDefault().Location as LocationCurve).Curve.GetEndPoint(0)).XYZPoint).Normalize();
            }
            return dir;
        }

        /// <summary>  
        /// 标记基于墙围成的洒水框  
        /// </summary>  
        /// <param name="sprinklers"></param>  
        /// <param name="walls"></param>  
        /// <param name="dimLine"></param>  
        /// <param name="pointList"></param>  
        /// <returns></returns>  
        private List<ReferenceArray> GetDimensionAlonWalls(List<FamilyInstance> sprinklers, List<Wall> walls, Line dimLine, ref List<XYZ> pointList)
        {
            // Same first/middle/last walk as GetDimensionAlonGrid, but the wall overloads take no
            // length, so a wall face is always added.
            List<ReferenceArray> refArrays = new List<ReferenceArray>();
            int index = 1;
            Wall preWall = null;
            XYZ dir = CaculateDimWallDir(walls, dimLine);
            foreach (Wall item in walls)
            {
                if (index == 1)
                {
                    refArrays.Add(GetStartPointDimension(sprinklers, item, dimLine, dir, ref pointList));
                }
                if (index == walls.Count)
                {
                    if (preWall != null)
                    {
                        refArrays.Add(GetCenterPointDimension(sprinklers, item, preWall, dimLine, dir, ref pointList));
                    }
                    refArrays.Add(GetEndPointDimension(sprinklers, item, dimLine, dir, ref pointList));
                }
                if (index != 1 && index != walls.Count)
                {
                    refArrays.Add(GetCenterPointDimension(sprinklers, item, preWall, dimLine, dir, ref pointList));
                }
                preWall = item;
                index = index + 1;
            }
            return refArrays;
        }

        /// <summary>  
        /// 获取落在开始点标注线上的洒水框标注集合  
        /// </summary>  
        /// <param name="sprinklers"></param>  
        /// <param name="grid"></param>  
        /// <param name="dimLine"></param>  
        /// <param name="dir"></param>  
        /// <param name="length"></param>  
        /// <param name="pointList"></param>  
        /// <returns></returns>  
        private ReferenceArray GetStartPointDimension(List<FamilyInstance> sprinklers, Grid grid, Line dimLine, XYZ dir, double length, ref List<XYZ> pointList)
        {
            // An instance lies before the grid when the unit vector from the grid's projection to
            // its own projection equals -dir. Each distinct one adds a reference, and the grid
            // reference is left out if any of them is closer than length. Example: grid at x=10,
            // dir +X, length 1, instances at 4 and 9.5: 9.5 is 0.5 away, so the array holds only
            // the two instance references.
            bool addGrid = true;
            ReferenceArray refers = new ReferenceArray();
            List<XYZ> dimPoints = new List<XYZ>();
            bool noSprinkler = true;
            foreach (FamilyInstance item in sprinklers)
            {
                // The grid point is first mapped into host coordinates, in case the grid comes
                // from a linked model, and only then projected onto dimLine.
                if ((-dir).IsAlmostEqualTo((dimLine.Project((item.Location as LocationPoint).Point).XYZPoint - dimLine.Project(GetNormalIntersectPoint(doc, grid, grid.Curve.GetEndPoint(0))).XYZPoint).Normalize()))
                {
                    noSprinkler = false;
                    if (!dimPoints.Where(s => Math.Abs(s.X - GetNormalIntersectPoint(item, dimLine).X) < 0.001 && Math.Abs(s.Y - GetNormalIntersectPoint(item, dimLine).Y) < 0.001).Any())
                    {
                        dimPoints.Add(GetNormalIntersectPoint(item, dimLine));
                    }
                    else
                    {
                        // A repeated projection still counts toward the distance rule even though
                        // it adds no reference.
                        if (dimLine.Project((item.Location as LocationPoint).Point).XYZPoint.DistanceTo(dimLine.Project(GetNormalIntersectPoint(doc, grid, grid.Curve.GetEndPoint(0))).XYZPoint) < length)
                        {
                            addGrid = false;
                        }
                        pointList.Add((item.Location as LocationPoint).Point);
                        continue;
                    }
                    if (dimLine.Project((item.Location as LocationPoint).Point).XYZPoint.DistanceTo(dimLine.Project(GetNormalIntersectPoint(doc, grid, grid.Curve.GetEndPoint(0))).XYZPoint) < length)
                    {
                        addGrid = false;
                    }
                    AppendDimRef(refers, GetLineDimRef(item, dimLine, uIDoc.ActiveView));
                    pointList.Add((item.Location as LocationPoint).Point);
                }
            }
            // If nothing lies before the grid, the distance rule is applied to the first instance
            // in the list, whichever side it lies on.
            if (noSprinkler)
            {
                FamilyInstance first = sprinklers.FirstOrDefault();
                if (first != null)
                {
                    if (dimLine.Project((first.Location as LocationPoint).Point).XYZPoint.DistanceTo(dimLine.Project(GetNormalIntersectPoint(doc, grid, grid.Curve.GetEndPoint(0))).XYZPoint) < length)
                    {
                        addGrid = false;
                    }
                }
            }
            if (addGrid)
            {
                // Each call creates a new detail line in the active view to serve as the grid's
                // reference.
                refers.Append(GetGridDimRef(grid, uIDoc.ActiveView, dimLine));
                pointList.Add(GetNormalIntersectPoint(doc, grid, grid.Curve.GetEndPoint(0)));
            }
            return refers;
        }

        private XYZ GetNormalIntersectPoint(Document doc, Element element, XYZ point)
        {
            // Points of elements in a linked document go through
            // LinkedDocument.GetPointInLinkDocument for the link that LogicHelp.GetLinkedDocument
            // returns; host points are returned as they are.
            if (element.Document.IsLinked)
            {
                WELROREN.Revit.LinkedDocument linkedDoc = LogicHelp.GetLinkedDocument(doc, element.Id);
                return linkedDoc.GetPointInLinkDocument(point);
            }
            else
            {
                return point;
            }
        }

        /// <summary>  
        /// 获取落在中间的洒水框标注  
        /// </summary>  
        /// <param name="sprinklers"></param>  
        /// <param name="grid"></param>  
        /// <param name="preGrid"></param>  
        /// <param name="dimLine"></param>  
        /// <param name="dir"></param>  
        /// <param name="length"></param>  
        /// <param name="pointList"></param>  
        /// <returns></returns>  
        private ReferenceArray GetCenterPointDimension(List<FamilyInstance> sprinklers, Grid grid, Grid preGrid, Line dimLine, XYZ dir, double length, ref List<XYZ> pointList)
        {
            // Instances strictly between the two grids' projections get references. Each grid's
            // stub is left out if such an instance is closer to it than length. Example: grids at
            // x=0 and x=10, length 1, instances at 0.5, 5 and 12: 0.5 and 5 are referenced, 12 is
            // ignored, preGrid is dropped and grid is kept.
            bool addGrid = true;
            bool addPreGrid = true;
            ReferenceArray refers = new ReferenceArray();
            XYZ gridPt = dimLine.Project(GetNormalIntersectPoint(doc, grid, grid.Curve.GetEndPoint(0))).XYZPoint;
            XYZ preGridPt = dimLine.Project(GetNormalIntersectPoint(doc, preGrid, preGrid.Curve.GetEndPoint(0))).XYZPoint;
            List<XYZ> dimPoints = new List<XYZ>();
            foreach (FamilyInstance item in sprinklers)
            {
                XYZ projectPt = dimLine.Project((item.Location as LocationPoint).Point).XYZPoint;
                // The duplicate check runs before the range test, so a repeat is logged in
                // pointList even if it lies outside this gap.
                if (!dimPoints.Where(s => Math.Abs(s.X - GetNormalIntersectPoint(item, dimLine).X) < 0.001 && Math.Abs(s.Y - GetNormalIntersectPoint(item, dimLine).Y) < 0.001).Any())
                {
                    dimPoints.Add(GetNormalIntersectPoint(item, dimLine));
                }
                else
                {
                    pointList.Add((item.Location as LocationPoint).Point);
                    continue;
                }
                // When dir has an X component above 1e-05, only X is compared; otherwise only Y.
                // The bounds are strict, so an instance exactly on a grid is excluded.
                if (Math.Abs(dir.X) > 1e-05)
                {
                    if (projectPt.X > ((gridPt.X > preGridPt.X) ? (preGridPt.X) : (gridPt.X)))
                    {
                        if (projectPt.X < ((gridPt.X > preGridPt.X) ? (gridPt.X) : (preGridPt.X)))
                        {
                            if (gridPt.DistanceTo(projectPt) < length)
                            {
                                addGrid = false;
                            }
                            if (preGridPt.DistanceTo(projectPt) < length)
                            {
                                addPreGrid = false;
                            }
                            pointList.Add((item.Location as LocationPoint).Point);
                            AppendDimRef(refers, GetLineDimRef(item, dimLine, uIDoc.ActiveView));
                        }
                    }
                    // This continue keeps instances handled on X from falling through to the Y
                    // test.
                    continue;
                }
                if (projectPt.Y > ((gridPt.Y > preGridPt.Y) ? (preGridPt.Y) : (gridPt.Y)))
                {
                    if (projectPt.Y < ((gridPt.Y > preGridPt.Y) ? (gridPt.Y) : (preGridPt.Y)))
                    {
                        if (gridPt.DistanceTo(projectPt) < length)
                        {
                            addGrid = false;
                        }
                        if (preGridPt.DistanceTo(projectPt) < length)
                        {
                            addPreGrid = false;
                        }
                        pointList.Add((item.Location as LocationPoint).Point);
                        AppendDimRef(refers, GetLineDimRef(item, dimLine, uIDoc.ActiveView));
                    }
                }
            }
            if (addGrid)
            {
                refers.Append(GetGridDimRef(grid, uIDoc.ActiveView, dimLine));
                pointList.Add(GetNormalIntersectPoint(doc, grid, grid.Curve.GetEndPoint(0)));
            }
            if (addPreGrid)
            {
                refers.Append(GetGridDimRef(preGrid, uIDoc.ActiveView, dimLine));
                pointList.Add(GetNormalIntersectPoint(doc, preGrid, preGrid.Curve.GetEndPoint(0)));
            }
            return refers;
        }

        /// <summary>  
        /// 获取落在结束点标注线上的洒水框标注集合  
        /// </summary>  
        /// <param name="sprinklers"></param>  
        /// <param name="grid"></param>  
        /// <param name="dimLine"></param>  
        /// <param name="dir"></param>  
        /// <param name="length"></param>  
        /// <param name="pointList"></param>  
        /// <returns></returns>  
        private ReferenceArray GetEndPointDimension(List<FamilyInstance> sprinklers, Grid grid, Line dimLine, XYZ dir, double length, ref List<XYZ> pointList)
        {
            // Mirror of the start case: instances whose direction from the grid equals +dir are
            // referenced. When none exist, the last instance in the list is measured against
            // length.
            bool addGrid = true;
            ReferenceArray refers = new ReferenceArray();
            List<XYZ> dimPoints = new List<XYZ>();
            bool noSprinkler = true;
            foreach (FamilyInstance item in sprinklers)
            {
                if (dir.IsAlmostEqualTo((dimLine.Project((item.Location as LocationPoint).Point).XYZPoint - dimLine.Project(GetNormalIntersectPoint(doc, grid, grid.Curve.GetEndPoint(0))).XYZPoint).Normalize()))
                {
                    noSprinkler = false;
                    if (!dimPoints.Where(s => Math.Abs(s.X - GetNormalIntersectPoint(item, dimLine).X) < 0.001 && Math.Abs(s.Y - GetNormalIntersectPoint(item, dimLine).Y) < 0.001).Any())
                    {
                        dimPoints.Add(GetNormalIntersectPoint(item, dimLine));
                    }
                    else
                    {
                        if (dimLine.Project((item.Location as LocationPoint).Point).XYZPoint.DistanceTo(dimLine.Project(GetNormalIntersectPoint(doc, grid, grid.Curve.GetEndPoint(0))).XYZPoint) < length)
                        {
                            addGrid = false;
                        }
                        pointList.Add((item.Location as LocationPoint).Point);
                        continue;
                    }
                    if (dimLine.Project((item.Location as LocationPoint).Point).XYZPoint.DistanceTo(dimLine.Project(GetNormalIntersectPoint(doc, grid, grid.Curve.GetEndPoint(0))).XYZPoint) < length)
                    {
                        addGrid = false;
                    }
                    AppendDimRef(refers, GetLineDimRef(item, dimLine, uIDoc.ActiveView));
                    pointList.Add((item.Location as LocationPoint).Point);
                }
            }
            if (noSprinkler)
            {
                FamilyInstance last = sprinklers.LastOrDefault();
                if (last != null)
                {
                    if (dimLine.Project((last.Location as LocationPoint).Point).XYZPoint.DistanceTo(dimLine.Project(GetNormalIntersectPoint(doc, grid, grid.Curve.GetEndPoint(0))).XYZPoint) < length)
                    {
                        addGrid = false;
                    }
                }
            }
            if (addGrid)
            {
                refers.Append(GetGridDimRef(grid, uIDoc.ActiveView, dimLine));
                pointList.Add(GetNormalIntersectPoint(doc, grid, grid.Curve.GetEndPoint(0)));
            }
            return refers;
        }

        /// <summary>  
        /// 获取落在开始点标注线上的洒水框标注集合  
        /// </summary>  
        /// <param name="sprinklers"></param>  
        /// <param name="wall"></param>  
        /// <param name="dimLine"></param>  
        /// <param name="dir"></param>  
        /// <param name="pointList"></param>  
        /// <returns></returns>  
        private ReferenceArray GetStartPointDimension(List<FamilyInstance> sprinklers, Wall wall, Line dimLine, XYZ dir, ref List<XYZ> pointList)
        {
            // Instances before the wall (direction -dir from its projection) add references. The
            // wall face whose normal is -dir is then always appended, with no distance rule.
            ReferenceArray refers = new ReferenceArray();
            List<XYZ> dimPoints = new List<XYZ>();
            foreach (FamilyInstance item in sprinklers)
            {
                if ((-dir).IsAlmostEqualTo((dimLine.Project((item.Location as LocationPoint).Point).XYZPoint - dimLine.Project(GetNormalIntersectPoint(doc, wall, (wall.Location as LocationCurve).Curve.GetEndPoint(0))).XYZPoint).Normalize()))
                {
                    if (!dimPoints.Where(s => Math.Abs(s.X - GetNormalIntersectPoint(item, dimLine).X) < 0.001 && Math.Abs(s.Y - GetNormalIntersectPoint(item, dimLine).Y) < 0.001).Any())
                    {
                        dimPoints.Add(GetNormalIntersectPoint(item, dimLine));
                    }
                    else
                    {
                        pointList.Add((item.Location as LocationPoint).Point);
                        continue;
                    }
                    AppendDimRef(refers, GetLineDimRef(item, dimLine, uIDoc.ActiveView));
                    pointList.Add((item.Location as LocationPoint).Point);
                }
            }
            XYZ interPt = new XYZ();
            refers.Append(GetWallDimRef(wall, uIDoc.ActiveView, -dir, ref interPt, dimLine));
            // The face origin is recorded only if pointList already holds an entry, from this or
            // an earlier call. It is also skipped when interPt is still (0,0,0), which means no
            // face matched.
            if (pointList.Count != 0)
            {
                if (interPt.IsZeroLength() == false)
                {
                    pointList.Add(interPt);
                }
            }
            return refers;
        }

        /// <summary>  
        /// 获取落在中间的洒水框标注  
        /// </summary>  
        /// <param name="sprinklers"></param>  
        /// <param name="wall"></param>  
        /// <param name="preWall"></param>  
        /// <param name="dimLine"></param>  
        /// <param name="dir"></param>  
        /// <param name="pointList"></param>  
        /// <returns></returns>  
        private ReferenceArray GetCenterPointDimension(List<FamilyInstance> sprinklers, Wall wall, Wall preWall, Line dimLine, XYZ dir, ref List<XYZ> pointList)
        {
            // Positions come from the two walls' location lines, not their faces. Instances
            // strictly between them get references; X is compared when dir has an X component
            // above 0.0001, otherwise Y.
            ReferenceArray refers = new ReferenceArray();
            XYZ wallPt = dimLine.Project(GetNormalIntersectPoint(doc, wall, (wall.Location as LocationCurve).Curve.GetEndPoint(0))).XYZPoint;
            XYZ preWallPt = dimLine.Project(GetNormalIntersectPoint(doc, preWall, (preWall.Location as LocationCurve).Curve.GetEndPoint(0))).XYZPoint;
            List<XYZ> dimPoints = new List<XYZ>();
            foreach (FamilyInstance item in sprinklers)
            {
                if (!dimPoints.Where(s => Math.Abs(s.X - GetNormalIntersectPoint(item, dimLine).X) < 0.001 && Math.Abs(s.Y - GetNormalIntersectPoint(item, dimLine).Y) < 0.001).Any())
                {
                    dimPoints.Add(GetNormalIntersectPoint(item, dimLine));
                }
                else
                {
                    pointList.Add((item.Location as LocationPoint).Point);
                    continue;
                }
                XYZ projectPt = dimLine.Project((item.Location as LocationPoint).Point).XYZPoint;
                if (Math.Abs(dir.X) > 0.0001)
                {
                    if (projectPt.X > ((wallPt.X > preWallPt.X) ? (preWallPt.X) : (wallPt.X)))
                    {
                        if (projectPt.X < ((wallPt.X > preWallPt.X) ? (wallPt.X) : (preWallPt.X)))
                        {
                            AppendDimRef(refers, GetLineDimRef(item, dimLine, uIDoc.ActiveView));
                            pointList.Add((item.Location as LocationPoint).Point);
                        }
                    }
                    continue;
                }
                if (projectPt.Y > ((wallPt.Y > preWallPt.Y) ? (preWallPt.Y) : (wallPt.Y)))
                {
                    if (projectPt.Y < ((wallPt.Y > preWallPt.Y) ? (wallPt.Y) : (preWallPt.Y)))
                    {
                        AppendDimRef(refers, GetLineDimRef(item, dimLine, uIDoc.ActiveView));
                        pointList.Add((item.Location as LocationPoint).Point);
                    }
                }
            }
            XYZ interPt = new XYZ();
            // preWall contributes its face with normal +dir and wall its face with normal -dir.
            refers.Append(GetWallDimRef(preWall, uIDoc.ActiveView, dir, ref interPt, dimLine));
            if (interPt.IsZeroLength() == false)
            {
                pointList.Add(interPt);
            }
            refers.Append(GetWallDimRef(wall, uIDoc.ActiveView, -dir, ref interPt, dimLine));
            if (interPt.IsZeroLength() == false)
            {
                pointList.Add(interPt);
            }
            return refers;
        }

        /// <summary>  
        /// 获取落在结束点标注线上的洒水框标注集合  
        /// </summary>  
        /// <param name="sprinklers"></param>  
        /// <param name="wall"></param>  
        /// <param name="dimLine"></param>  
        /// <param name="dir"></param>  
        /// <param name="pointList"></param>  
        /// <returns></returns>  
        private ReferenceArray GetEndPointDimension(List<FamilyInstance> sprinklers, Wall wall, Line dimLine, XYZ dir, ref List<XYZ> pointList)
        {
            // Instances beyond the wall (direction +dir) add references, but their positions are
            // held in addPoints. They reach pointList only together with the wall face origin, and
            // only when both exist.
            ReferenceArray refers = new ReferenceArray();
            List<XYZ> addPoints = new List<XYZ>();
            List<XYZ> dimPoints = new List<XYZ>();
            foreach (FamilyInstance item in sprinklers)
            {
                if (dir.IsAlmostEqualTo((dimLine.Project((item.Location as LocationPoint).Point).XYZPoint - dimLine.Project(GetNormalIntersectPoint(doc, wall, (wall.Location as LocationCurve).Curve.GetEndPoint(0))).XYZPoint).Normalize()))
                {
                    if (!dimPoints.Where(s => Math.Abs(s.X - GetNormalIntersectPoint(item, dimLine).X) < 0.001 && Math.Abs(s.Y - GetNormalIntersectPoint(item, dimLine).Y) < 0.001).Any())
                    {
                        dimPoints.Add(GetNormalIntersectPoint(item, dimLine));
                    }
                    else
                    {
                        // Repeats bypass addPoints and go straight into pointList.
                        pointList.Add((item.Location as LocationPoint).Point);
                        continue;
                    }
                    AppendDimRef(refers, GetLineDimRef(item, dimLine, uIDoc.ActiveView));
                    addPoints.Add((item.Location as LocationPoint).Point);
                }
            }
            XYZ interPt = new XYZ();
            refers.Append(GetWallDimRef(wall, uIDoc.ActiveView, dir, ref interPt, dimLine));
            if (addPoints.Count != 0)
            {
                if (interPt.IsZeroLength() == false)
                {
                    addPoints.Add(interPt);
                    pointList.AddRange(addPoints);
                }
            }
            return refers;
        }

        /// <summary>  
        /// 这是是否仅针对洒水头进行标注  
        /// </summary>  
        /// <param name="hasPicks"></param>  
        /// <returns></returns>  
        public Line CreateDimLine(List<FamilyInstance> hasPicks)
        {
            // The list must not be empty, since SublimationList reads its first element; null
            // comes back when no candidate line fits every point.
            return CalculateMinDistanceLine(hasPicks);
        }

        private Line CreateDimLine()
        {
            return null;
        }

        /// <summary>  
        /// 标注去掉重复元素  
        /// </summary>  
        /// <param name="hasPicks"></param>  
        /// <returns></returns>  
        private List<FamilyInstance> GetNoSameList(List<FamilyInstance> hasPicks)
        {
            // Keeps the first instance at each plan position, where X and Y both differ by less
            // than 0.0001, ignoring Z and preserving input order. Example: instances at (1,2,0),
            // (1,2,3) and (4,2,0) reduce to the first and third.
            List<FamilyInstance> noSameList = new List<FamilyInstance>();
            foreach (FamilyInstance item in hasPicks)
            {
                bool isSame = false;
                foreach (FamilyInstance item2 in noSameList)
                {
                    if (Math.Abs((item2.Location as LocationPoint).Point.X - (item.Location as LocationPoint).Point.X) < 0.0001)
                    {
                        if (Math.Abs((item2.Location as LocationPoint).Point.Y - (item.Location as LocationPoint).Point.Y) < 0.0001)
                        {
                            isSame = true;
                        }
                    }
                }
                if (isSame == false)
                {
                    noSameList.Add(item);
                }
            }
            return noSameList;
        }

        /// <summary>  
        /// 计算族之间多个垂点的间距最小的线  
        /// </summary>  
        /// <param name="hasPicks"></param>  
        /// <returns></returns>  
        private Line CalculateMinDistanceLine(List<FamilyInstance> hasPicks)
        {
            // Candidates are tried in a fixed order: a horizontal line through the first point, a
            // vertical line, then the line from the first point to the last. Each is accepted only
            // if every point lies within lineTolerance of it. Example: (0,0), (10,0.1), (20,-0.2)
            // are at most 0.2 off the horizontal, so the X line through (0,0) is returned.
            List<XYZ> points = SublimationList(hasPicks);
            if (CalculateAlonePoint(points) != null)
            {
                return CalculateAlonePoint(points);
            }
            else
            {
                if (CalScatteringPoint(points) != null)
                {
                    return CalScatteringPoint(points);
                }
                else
                {
                    if (CalculateLineOrPoint(points) == null)
                        return null;
                    return CalculateLineOrPoint(points);
                }
            }
        }

        /// <summary>  
        /// 计算沿X方向分布的洒水头之间的标注线  
        /// </summary>  
        /// <param name="points"></param>  
        /// <returns></returns>  
        private Line CalculateAlonePoint(List<XYZ> points)
        {
            // All points share one Z after SublimationList, so the distance to this unbound X line
            // is just the Y offset from the first point.
            XYZ origin = points.FirstOrDefault();
            Line line = Line.CreateUnbound(origin, XYZ.BasisX);
            foreach (XYZ item in points)
            {
                if (line.Distance(item) > lineTolerance)
                {
                    return null;
                }
            }
            return Line.CreateUnbound(origin, XYZ.BasisX);
        }

        /// <summary>  
        /// 计算分散的点  
        /// </summary>  
        /// <param name="points"></param>  
        /// <returns></returns>  
        private Line CalScatteringPoint(List<XYZ> points)
        {
            // Same test along Y, where the distance is the X offset from the first point.
            XYZ origin = points.FirstOrDefault();
            Line line = Line.CreateUnbound(origin, XYZ.BasisY);
            foreach (XYZ item in points)
            {
                if (line.Distance(item) > lineTolerance)
                {
                    return null;
                }
            }
            return Line.CreateUnbound(origin, XYZ.BasisY);
        }

        /// <summary>  
        /// 计算适合标注的线或垂点与全部点之间的关系  
        /// </summary>  
        /// <param name="points"></param>  
        /// <returns></returns>  
        private Line CalculateLineOrPoint(List<XYZ> points)
        {
            // The direction depends on list order: the line goes through the first and last points
            // as given, not through a fitted pair.
            XYZ first = points.FirstOrDefault();
            XYZ last = points.Last();
            Line line = Line.CreateUnbound(first, (last - first));
            foreach (XYZ item in points)
            {
                if (line.Distance(item) > lineTolerance)
                {
                    return null;
                }
            }
            return Line.CreateUnbound(first, (last - first));
        }

        /// <summary>  
        /// 计算洒水头分布情况  
        /// </summary>  
        /// <param name="sprinklers"></param>  
        /// <returns></returns>  
        private List<XYZ> SublimationList(List<FamilyInstance> sprinklers)
        {
            // Every point is flattened to the first instance's Z, so the line-fitting distances
            // measure plan offsets only; an empty list makes First() throw.
            List<XYZ> points = new List<XYZ>();
            double height = (sprinklers.First().Location as LocationPoint).Point.Z;
            foreach (FamilyInstance item in sprinklers)
            {
                XYZ point = (item.Location as LocationPoint).Point;
                points.Add(new XYZ(point.X, point.Y, height));
            }
            return points;
        }

        /// <summary>  
        /// 获取构件上的点参照或与标注线垂直的线参照  
        /// </summary>  
        /// <param name="element">选中的构件</param>  
        /// <param name="dimLine">标注线</param>  
        /// <param name="view">视图</param>  
        /// <returns></returns>  
        private Reference GetLineDimRef(Element element, Line dimLine, View view)
        {
            // Geometry is read with references computed and hidden objects included. It follows
            // the given view when there is one, otherwise fine detail is used.
            Options options = new Options();
            options.ComputeReferences = true;
            options.IncludeNonVisibleObjects = true;
            if (view != null)
            {
                options.View = view;
            }
            else
            {
                options.DetailLevel = ViewDetailLevel.Fine;
            }
            GeometryElement geometry = element.get_Geometry(options);
            foreach (GeometryObject item in geometry)
            {
                // A top-level Point wins at once. Otherwise the first symbol Line that is
                // perpendicular to dimLine within angleTolerance, after the instance rotation, is
                // returned. Example: an unrotated instance whose symbol line runs along (0,1,0),
                // with dimLine along X, gives angle π/2 and matches.
                if (item is Point)
                {
                    return (item as Point).Reference;
                }
                if (item is GeometryInstance)
                {
                    GeometryInstance instance = item as GeometryInstance;
                    foreach (GeometryObject symbolItem in instance.SymbolGeometry)
                    {
                        if (symbolItem is Line)
                        {
                            // OfVector applies only the rotation part of the instance transform,
                            // which is enough to compare directions.
                            if (Math.Abs(instance.Transform.OfVector((symbolItem as Line).Direction).AngleTo(dimLine.Direction) - (Math.PI * 0.5)) < angleTolerance)
                            {
                                return (symbolItem as Line).Reference;
                            }
                        }
                    }
                }
            }
            // Null here makes AppendDimRef skip the instance, but aborts GetDimensionAloneLine.
            return null;
        }

        /// <summary>  
        /// 获取模型线在指定轮廓上的轮廓线  
        /// </summary>  
        /// <param name="wall"></param>  
        /// <param name="view"></param>  
        /// <param name="normal"></param>  
        /// <param name="interPt"></param>  
        /// <param name="dimLine"></param>  
        /// <returns></returns>  
        private Reference GetWallDimRef(Wall wall, View view, XYZ normal, ref XYZ interPt, Line dimLine)
        {
            // Finds the first planar face, in a solid with at least six faces, whose normal almost
            // equals normal. The face origin goes out through interPt; when nothing matches, null
            // is returned and interPt keeps its prior value.
            if (wall == null)
            {
                return null;
            }
            Options options = new Options();
            options.ComputeReferences = true;
            options.IncludeNonVisibleObjects = true;
            options.DetailLevel = ViewDetailLevel.Fine;
            GeometryElement geometry = wall.get_Geometry(options);
            foreach (GeometryObject geoObject in geometry)
            {
                if ((geoObject is Solid))
                {
                    // Solids with fewer than six faces are skipped without inspecting any of their
                    // faces.
                    if ((((Solid)geoObject).Faces.Size) < 6)
                    {
                        continue;
                    }
                    foreach (PlanarFace item in (geoObject as Solid).Faces.OfType<PlanarFace>())
                    {
                        XYZ pfn = item.GetFaceFaceNormal();
                        if (pfn.IsAlmostEqualTo(normal))
                        {
                            // For a linked wall, a short detail line is drawn in the active view.
                            // It starts at the face origin's projection onto dimLine and points
                            // away from the face origin, and its reference is returned in place of
                            // the face's.
                            if (wall.Document.IsLinked)
                            {
                                XYZ temp_Origin = GetNormalIntersectPoint(doc, wall, item.Origin);
                                interPt = temp_Origin;
                                XYZ temp_Pt = dimLine.Project(temp_Origin).XYZPoint;
                                XYZ temp2_Pt = dimLine.Project(temp_Origin).XYZPoint - new XYZ(temp_Origin.X, temp_Origin.Y, dimLine.Project(temp_Origin).XYZPoint.Z);
                                DetailLine detailLine = doc.Create.NewDetailCurve(doc.ActiveView, new LineExtend(new XYZ(temp_Pt.X, temp_Pt.Y, temp_Origin.Z), new XYZ(temp_Pt.X, temp_Pt.Y, temp_Origin.Z) + (new XYZ(temp_Pt.X, temp_Pt.Y, temp_Origin.Z) - temp_Origin).Normalize() * 0.05).Line) as DetailLine;
                                return detailLine.GeometryCurve.Reference;
                            }
                            else
                            {
                                // For a host wall, the face reference is used directly, and
                                // interPt is the face origin, which need not lie on dimLine.
                                interPt = item.Origin;
                                return item.Reference;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>  
        /// 获取当前文档中轴网范围内乙方轴网  
        /// </summary>  
        /// <param name="grid">轴网</param>  
        /// <param name="view">视图</param>  
        /// <param name="dimLine">标注线</param>  
        /// <returns></returns>  
        private Reference GetGridDimRef(Grid grid, View view, Line dimLine)
        {
            // Both branches draw a short detail line and return its reference. It starts at the
            // projection onto dimLine of the grid's end point 1 and runs toward the grid's start
            // point, raised by dimLine.Origin.Z, for 2/304.8. Example: a grid from (0,0,0) to
            // (0,30,0) and a line along X at y=10 give a stub from (0,10,0) heading toward -Y.
            if (grid == null)
            {
                return null;
            }
            if (grid.Document.IsLinked)
            {

                // Linked grids map both end points into host coordinates first; only this branch
                // regenerates after creating the line.
                XYZ temp_Pt = GetNormalIntersectPoint(doc, grid, grid.Curve.GetEndPoint(0)) + new XYZ(0d, 0d, dimLine.Origin.Z);

                XYZ newpt = GetNormalIntersectPoint(doc, grid, grid.Curve.GetEndPoint(1));
                XYZ temp2_Pt = new XYZ(dimLine.Project(newpt).XYZPoint.X, dimLine.Project(newpt).XYZPoint.Y, temp_Pt.Z);

                Line tempLine = Line.CreateBound(temp2_Pt, temp2_Pt.Add((temp_Pt.Subtract(temp2_Pt).Normalize()) * 2d / 304.8));
                DetailLine detailLine = view.Document.Create.NewDetailCurve(view, tempLine) as DetailLine;
                doc.Regenerate();

                return detailLine.GeometryCurve.Reference;
            }
            else
            {
                var fgrid = grid;
                XYZ temp_Pt = fgrid.Curve.GetEndPoint(0) + new XYZ(0d, 0d, dimLine.Origin.Z);
                XYZ newpt = fgrid.Curve.GetEndPoint(1);
                XYZ temp2_Pt = new XYZ(dimLine.Project(newpt).XYZPoint.X, dimLine.Project(newpt).XYZPoint.Y, temp_Pt.Z);
                Line tempLine = Line.CreateBound(temp2_Pt, temp2_Pt.Add((temp_Pt.Subtract(temp2_Pt).Normalize()) * 2d / 304.8));
                // Every call draws another detail line, so a grid used in two arrays leaves two
                // lines in the view.
                DetailLine detailLine = view.Document.Create.NewDetailCurve(view, tempLine) as DetailLine;

                return detailLine.GeometryCurve.Reference;
            }
        }

        /// <summary>  
        /// 设置尺寸标注字体参数  
        /// </summary>  
        /// <returns></returns>  
        public CommonFont GetFontSetting()
        {
            // Nothing is read from the document or from stored settings; every call returns a new
            // object with the same fixed values.
            CommonFont font = new CommonFont();
            string settingName = "风管表示字体样式";
            font.Font = "仿宋_GB2312";
            font.FontHeight = 3.0;
            font.FontGWRotia = 0.7;
            font.Align = "My";
            font.LeadRotia = 1.1;
            font.Presice = "0";
            font.LeadDistance = 2.0;
            font.TubeDistance = 2.0;
            return font;
        }

        /// <summary>  
        /// 设置风管标注的模型字  
        /// </summary>  
        /// <returns></returns>  
        public DuctMarkSet GetDuctMarkSetting()
        {
            // Fixed values as well: each call builds a new DuctMarkSet without reading any saved
            // setting.
            DuctMarkSet markSet = new DuctMarkSet();
            string settingName = "风管表示内容";
            markSet.MarkContent = "Key_Shape ReferenceLevel _Size DN_标高 _Slope";
            markSet.OffsetPrefix = "Z";
            markSet.OffsetSuffix = "D";
            markSet.Splite = "@";
            markSet.TubeLength = 1000.0;
            markSet.DuctSuffix = "水";
            markSet.DuctPrefix = "~";
            markSet.UnitVisible = "无";
            markSet.PrefixSource = "见设计说明/DN";
            markSet.SignSource = "ND";
            markSet.SpliteSource = "/";
            markSet.DrawMarkSign = "是";
            return markSet;
        }
        private List<DimensionType> GetDimensionTypes(Document doc)
        {
            // Lists every dimension type in the given document in collector order; OfClass has
            // already filtered by class, so each as-cast yields a DimensionType.
            List<DimensionType> types = new List<DimensionType>();
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            ICollection<Element> elements = collector.OfClass(typeof(DimensionType)).ToElements();
            foreach (Element item in elements)
            {
                DimensionType dimType = item as DimensionType;
                types.Add(dimType);
            }
            return types;
        }
    }
}
