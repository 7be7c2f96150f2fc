/*
 * Computes where pipe tags should go in the active Revit view and records each placement, with its
 * outline rectangle, in lists supplied by the caller. It handles three cases: a single horizontal
 * pipe, a sloped or vertical pipe, and a run of parallel pipes that share one merged leader. The
 * constructor derives font and diameter settings once. MarkPipe, Init and MarkMergedPipes then
 * measure the tag text, test candidate rectangles with TagAvoidance.TagPositionFinder against the
 * rectangles already recorded, and append the result, so later placements avoid earlier ones.
 * Drawing helpers (leaders, slash and tick lines, tags) add what they create to CreatedElements,
 * which CreateGroup can wrap into one group. Most model edits run in SubTransactions, so the
 * caller must already have a Transaction open.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using WELROREN.Utils;
using WELROREN.Command.FormCmd;
using WELROREN.Command.LJLogic;

using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.RevitAPI2016;

namespace WELROREN.Command.PipeMergeTag
{
    internal class PipeMergeTagMarker
    {
        /// <summary>
        /// Stays null until MarkPipe or MarkMergedPipes assigns a new set. DrawLeaderLines,
        /// DrawTickLine, DrawSlashLine callers and DrawDetailLines insert into it, so calling them
        /// before one of those methods dereferences null.
        /// </summary>
        public ElementSet CreatedElements;

        /// <summary>
        /// Built by the constructor from pipeTagStruct. TextWidth and GetMaxPipeTagHeight read
        /// LeadRotia from it, and the marking methods read FontHeight and TubeDistance.
        /// </summary>
        CommonFont commonFont;
        /// <summary>
        /// Built once by CreateDiameterMarkSet. TubeDiameter is the minimum diameter, in
        /// millimetres, that gets a tag, and the string flags gate the thickness and offset
        /// parameter writers.
        /// </summary>
        PipeDiameterMarkSet diameterMarkSet;

        UIApplication uiApp;
        Document activeDocument;

        /// <summary>
        /// Held in millimetres and divided by 304.8 to compare with Revit's internal feet, so 200
        /// mm is about 0.656 ft. Pipes shorter than this are skipped by every marking path.
        /// </summary>
        double minPipeLength = 200;
        /// <summary>
        /// Millimetre distance from the outermost pipe to the point where the merged leader begins
        /// in MarkMergedPipes. It is also stored as ToleranceOffset in the recorded AnnotationInfo.
        /// </summary>
        double tagOffsetDistance = 200;

        /// <summary>
        /// Supplies nFontSize, nSignLocation and nSignStyle. Wherever sides or styles are chosen,
        /// the checks read whichever of this field and vrvTagStruct is non-null.
        /// </summary>
        FrmPipeTagStruct pipeTagStruct;
        FrmVrvTagStruct vrvTagStruct;

        string tagFamilyName = "标记符号_管道_管径合并";
        string elevationTagFamilyName = "标记符号_设备管口_标高";

        InfoSet infoSet;

        /// <summary>
        /// Centre of the first tag placed by avoidance in CreatePipeAnnotation. While it is set,
        /// later calls project it onto their pipe instead of searching again. MarkPipe and Init
        /// clear it, and Init clears it again for every pipe.
        /// </summary>
        XYZ lastTagPoint;

        // Tag族
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PipeDiameterMarkSet CreateDiameterMarkSet()
        {
            // The boolean options are stored as strings such as false.ToString().
            // SetPipeThicknessParameter and SetPipeOffsetParameters read them back through IsTrue.
            PipeDiameterMarkSet set = new PipeDiameterMarkSet();
            set.Diameter = "管道大小-不合并";
            set.DrawMarkSign = "";
            set.PipeOffset = false.ToString();
            set.Reduce = false.ToString();
            set.Splite = "  |  ";
            set.SystemType = false.ToString();
            set.Thickness = false.ToString();
            // Compared with the pipe diameter converted to millimetres. A pipe of 0.0328 ft (10
            // mm) falls below 15 and gets no tag, while a pipe of 0.0656 ft (20 mm) is tagged.
            set.TubeDiameter = 15;
            set.TubeLength = 3000;
            set.TwoSides = false.ToString();
            set.SignSource = "YJ_1.2";
            return set;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CommonFont CreateCommonFont()
        {
            // Reads this.pipeTagStruct, so it must run after that field is assigned; the
            // constructor keeps this order. CreatePipeTags and
            // GetTagIndicatorDistanceToTagTextHeight build fresh copies, so their changes never
            // reach this.commonFont.
            CommonFont font = new CommonFont();
            font.Font = "黑体";
            font.FontHeight = this.pipeTagStruct.nFontSize;
            font.FontGWRotia = 0.7;
            font.Align = "左对齐";
            font.LeadRotia = 1.1;
            font.Presice = "≥0.005等间距";
            // A bare factor, not a finished length: callers scale it through GetTansferDistance(…,
            // 30) or MultiplyDistance(…, 30) before dividing by 304.8.
            font.LeadDistance = 2;
            font.TubeDistance = 2;
            return font;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PipeMergeTagMarker(UIApplication mapp, FrmPipeTagStruct frStruct, InfoSet infoSet)
        {
            // Resets every field to its initializer value before the arguments are applied.
            // pipeTagStruct must be assigned at 96 before CreateCommonFont runs at 97, because
            // that method reads its font size.
            this.CreatedElements = null;
            this.commonFont = null;
            this.diameterMarkSet = null;

            this.minPipeLength = 200;
            this.tagOffsetDistance = 200;

            this.pipeTagStruct = null;
            this.vrvTagStruct = null;

            this.tagFamilyName = "标记符号_管道_管径合并";
            this.elevationTagFamilyName = "标记符号_设备管口_标高";

            this.lastTagPoint = null;

            this.uiApp = mapp;
            // Requires an open document with an active UI document; otherwise ActiveUIDocument is
            // null and construction throws.
            this.activeDocument = mapp.ActiveUIDocument.Document;
            this.pipeTagStruct = frStruct;
            this.commonFont = CreateCommonFont();
            this.diameterMarkSet = CreateDiameterMarkSet();
            this.infoSet = infoSet;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MarkPipe(Element ele, IList<PipeTagAnnotation> ptParamsList, IList<RangeAnnotation> dimAnnotationList, bool flag = false)
        {
            // Each call starts a fresh CreatedElements set and clears any carried tag centre, so
            // the single pipe always runs its own avoidance search.
            lastTagPoint = null;
            this.CreatedElements = new ElementSet();
            double fontHigtht = this.commonFont.FontHeight;
            double TubeDistance = this.commonFont.TubeDistance;
            double TubeDiameter = this.diameterMarkSet.TubeDiameter;
            // 单个管道标注
            if (ele is Pipe)
            {
                Pipe pi = ele as Pipe;
                LocationCurve lc = pi.Location as LocationCurve;

                // Pipes shorter than minPipeLength get nothing: a 150 mm pipe (0.49 ft) returns
                // here before any parameter is written.
                if (lc.Curve.Length < minPipeLength / 304.8)
                {
                    return;
                }

                // Risers are left untagged on this path, whatever their orientation.
                if (JalleNia.CloudFamily.Utils.RevitToolsHelp.isRiserPiping(ele))
                {
                    return;
                }

                // 获取管道的方向
                XYZ vVector = GetPipeVvector(ele as Pipe);
                XYZ hVector = GetPipeHvector(ele as Pipe);

                if (pi != null)
                {
                    // A result of 0 means horizontal and goes to MarkSinglePipe. Any other value
                    // goes to MarkNonHorizontalPipe, which treats 2 specially when choosing the
                    // template.
                    int isVertical = WELROREN.Utils.LogicHelp.GetPipeType(ele);
                    var lCurve = pi.Location as LocationCurve;
                    var centerCurve = lCurve.Curve as Autodesk.Revit.DB.Line;
                    // Tag reference point is the curve midpoint; for ends (0,0,0) and (10,4,0) it
                    // is (5,2,0). The cast to Line yields null for a non-linear curve, and the
                    // call would then throw.
                    XYZ cPoint = (centerCurve.GetEndPoint(0) + centerCurve.GetEndPoint(1)) / 2;

                    if (isVertical == 0)
                    {
                        // SetPipeDim writes the pipe's label parameters before MarkSinglePipe
                        // measures the tag text.
                        SetPipeDim(pi, cPoint);
                        // isSingle true lets MarkSinglePipe delete the pipe's existing tag of the
                        // family, and avoidOverlap true routes placement through the avoidance
                        // search.
                        MarkSinglePipe(ptParamsList, dimAnnotationList, pi, vVector, hVector, fontHigtht, TubeDistance, TubeDiameter, true, cPoint, true);
                    }
                    else
                    {
                        SetPipeDim(pi, cPoint);
                        MarkNonHorizontalPipe(ptParamsList, dimAnnotationList, pi, vVector, hVector, fontHigtht, TubeDistance, TubeDiameter, true, cPoint, isVertical);
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        List<XYZ> GetTagPoint(List<Element> eles, bool flag = false)
        {
            // Collects the midpoint of each pipe that is long enough, in input order. Init indexes
            // this list with a counter that skips the same short pipes.
            List<XYZ> points = new List<XYZ>();
            foreach (Element ele in eles)
            {
                var lCurve = ele.Location as LocationCurve;
                var centerCurve = lCurve.Curve as Autodesk.Revit.DB.Line;

                if (lCurve.Curve.Length < minPipeLength / 304.8)
                {
                    continue;
                }

                XYZ cPoint = (centerCurve.GetEndPoint(0) + centerCurve.GetEndPoint(1)) / 2;
                points.Add(cPoint);
            }
            // Returns null rather than an empty list, and Init treats that as nothing to mark.
            if (points.Count == 0) return null;
            return points;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        List<Element> ReorderElements(List<Element> eles)
        {
            // Only a pair is reordered; any other count is returned unchanged.
            if (eles.Count != 2)
            {
                return eles;
            }

            JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend line1 = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend((eles[0].Location as LocationCurve).Curve as Autodesk.Revit.DB.Line);
            JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend line2 = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend((eles[1].Location as LocationCurve).Curve as Autodesk.Revit.DB.Line);

            XYZ p1 = (line1.StartPoint + line1.EndPoint) / 2;
            // Projects the first pipe's midpoint onto the second pipe's line, so p2 - p1 is the
            // gap between the two pipes.
            XYZ p2 = line2.GetProject(p1);
            // Equal Y means the gap runs along X, so the pair is ordered by X, smallest first.
            // Otherwise the pipe with the larger Y comes first. Example: midpoint (0,0) projects
            // to (0,1) on the other pipe; 0 < 1, so the list is reversed and the upper pipe leads.
            // The test is exact floating-point equality.
            if (p1.Y == p2.Y)
            {
                if (p1.X > p2.X)
                {
                    // Reverse works in place, so the caller's list is reordered as well as
                    // returned.
                    eles.Reverse();
                    return eles;
                }
            }
            else
            {
                if (p1.Y < p2.Y)
                {
                    eles.Reverse();
                    return eles;
                }
            }

            return eles;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Init(List<Element> ele, IList<PipeTagAnnotation> ptParamsList, IList<RangeAnnotation> dimAnnotationList, bool flag = false)
        {
            // Multi-pipe entry point: each pipe is tagged on its own, not with a merged leader,
            // and existing tags are kept because isSingle is false.
            if (ele.Count == 0) return;
            // 标注所需要参数
            double fontHigtht = this.commonFont.FontHeight;
            double TubeDistance = this.commonFont.TubeDistance;
            double TubeDiameter = this.diameterMarkSet.TubeDiameter;
            // Midpoints are taken before ReorderElements runs. If the pair is reversed, item k
            // receives the other pipe's midpoint, and the projection at 239 moves it onto the
            // current pipe.
            List<XYZ> points = GetTagPoint(ele, flag);
            if (points == null)
            {
                return;
            }
            lastTagPoint = null;
            int k = 0;

            // Every pipe in the run uses the first element's directions, taken before reordering.
            // Unlike MarkPipe, Init does not create a new CreatedElements set.
            XYZ vVector = GetPipeVvector(ele.First<Element>() as Pipe);
            XYZ hVector = GetPipeHvector(ele.First<Element>() as Pipe);

            ele = ReorderElements(ele);
            foreach (var item in ele)
            {
                var lCurve = item.Location as LocationCurve;
                // Applies the same length filter as GetTagPoint, so k stays aligned with the
                // points list.
                if (lCurve.Curve.Length < minPipeLength / 304.8)
                {
                    continue;
                }

                XYZ cPoint = points[k];

                k++;
                var curve2 = lCurve.Curve as Autodesk.Revit.DB.Line;

                JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend le = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(curve2);
                // Projects the reference point onto this pipe. A null projection skips the pipe
                // without reusing k.
                XYZ gCenter = le.GetProject(cPoint);
                // Clearing lastTagPoint for every pipe makes each horizontal pipe run its own
                // avoidance search in CreatePipeAnnotation.
                lastTagPoint = null;
                if (gCenter == null)
                {
                    continue;
                }
                if (item != null)
                {
                    int isVertical = WELROREN.Utils.LogicHelp.GetPipeType(item);
                    if (isVertical == 0)
                    {
                        // Parameters are written at the unprojected point, but the tag is placed
                        // at the projected gCenter. Non-horizontal pipes on this path get no
                        // SetPipeDim call.
                        SetPipeDim(item as Pipe, cPoint);
                        MarkSinglePipe(ptParamsList, dimAnnotationList, item as Pipe, vVector, hVector, fontHigtht, TubeDistance, TubeDiameter, false, gCenter, true);
                    }
                    else
                    {
                        MarkNonHorizontalPipe(ptParamsList, dimAnnotationList, item as Pipe, vVector, hVector, fontHigtht, TubeDistance, TubeDiameter, false, gCenter, isVertical);
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<IndependentTag> MarkMergedPipes(List<Element> ele, IList<AnnotationInfo<Pipe>> ptParamList = null, IList<RangeAnnotation> dimAnnotationList = null)
        {
            // Lays out one shared leader across parallel pipes. It picks the shortest long-enough
            // pipe as reference, projects that pipe's midpoint onto every pipe, and builds a
            // leader along the perpendicular and a shelf along the pipe direction. It tests that
            // outline for overlaps on one side and then the other, and records the result in
            // ptParamList and dimAnnotationList. Any exception or unusable input returns null.
            try
            {
                TagAvoidance.TagPositionFinder s = new TagAvoidance.TagPositionFinder(uiApp);
                this.CreatedElements = new ElementSet();
                List<IndependentTag> independentTags = new List<IndependentTag>();
                Line pLine = null;
                // 起点的方向
                XYZ start_vector = null;
                //  按照长度排序一下
                var list = ele.OrderBy(c => ((c.Location as LocationCurve).Curve as Autodesk.Revit.DB.Line).Length).ToList();
                foreach (var item in list)
                {
                    // The existing tag is deleted inside this search loop, so the deletion reaches
                    // only the pipes visited up to the break.
                    JalleNia.CloudFamily.Utils.RevitToolsHelp.DeleteTagOfElement(activeDocument, BuiltInCategory.OST_PipeTags, item, "标记 - 管道_系统缩写+直径", false);
                    var lCurve = item.Location as LocationCurve;
                    pLine = lCurve.Curve as Autodesk.Revit.DB.Line;
                    if (lCurve.Curve.Length < minPipeLength / 304.8)
                    {
                        continue;
                    }
                    // Holds a point, not a direction: the midpoint of the reference pipe, later
                    // projected onto every pipe.
                    start_vector = (pLine.GetEndPoint(0) + pLine.GetEndPoint(1)) / 2;
                    break;
                }
                if (start_vector == null) return null;
                var tepLine = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(pLine);

                List<Pipe> pipelist = new List<Pipe>();
                List<XYZ> pointList = new List<XYZ>();
                List<Element> tags = new List<Element>();

                //  获取投影点 
                foreach (var item in ele)
                {
                    // A single non-Pipe element aborts the whole merge with null, even after
                    // earlier tags were deleted.
                    if (!(item is Pipe))
                    {
                        return null;
                    }

                    var lCurve = item.Location as LocationCurve;
                    // 管道长度
                    if (lCurve.Curve.Length < minPipeLength / 304.8)
                    {
                        continue;
                    }
                    var ll = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(lCurve.Curve as Autodesk.Revit.DB.Line);

                    // Where the leader crosses this pipe. Flattened to Z = 0 so pipes at different
                    // elevations line up in plan.
                    XYZ project_pt = ll.GetProject(start_vector);
                    if (project_pt == null)
                    {
                        return null;
                    }
                    pointList.Add(JalleNia.CloudFamily.Utils.CommonHelp.SetZValue(project_pt, 0));
                    tags.Add(item);

                    pipelist.Add(item as Pipe);

                    // Parameters are written at the reference midpoint for each pipe as it is
                    // accepted.
                    SetPipeDim(pipelist.Last(), start_vector);
                }

                // 中间指标的偏移
                XYZ tagOffset = new XYZ(0, 0, 0);
                DirectionVector direction = new DirectionVector();

                //判断中心指标是否超出选取管道范围
                var points = JalleNia.CloudFamily.Utils.CommonHelp.GetFarestTwoPoints(pointList);
                XYZ maxPoint = JalleNia.CloudFamily.Utils.CommonHelp.SetZValue(points[0], 0);
                XYZ minPoint = JalleNia.CloudFamily.Utils.CommonHelp.SetZValue(points[1], 0);

                // 管道的水平、垂直向量
                var vector = GetPipeVvector(pipelist.First());
                var vector1 = GetPipeHvector(pipelist.First());

                bool isLeft = true;
                // && binds tighter than ||, so either form's nSignLocation of 1 moves the tag to
                // the other side and flips the perpendicular.
                if (pipeTagStruct != null && pipeTagStruct.nSignLocation == 1 || vrvTagStruct != null && vrvTagStruct.nSignLocation == 1)
                {
                    isLeft = false;
                    vector = -vector;
                }

                // A single pipe collapses the leader base to its one crossing point.
                if (pipelist.Count == 1)
                {
                    maxPoint = pointList[0];
                    minPoint = pointList[0];
                }
                else
                {
                    // Makes maxPoint the end farther along vector, so the leader grows outward
                    // from it. Example: vector (0,1,0), points (0,0) and (0,2): v1 = (0,-1) is 2
                    // away from vector, so they swap and maxPoint becomes (0,2). Pipes not offset
                    // exactly along vector also trigger the swap.
                    XYZ v1 = (maxPoint - minPoint).Normalize();
                    if (v1.DistanceTo(vector) > 0.01)
                    {
                        maxPoint = points[1];
                        minPoint = points[0];
                    }
                }

                double maxHight = 0;
                double maxWidth = 0;
                // maxWidth is the widest tag text, at least 10. maxHight is whatever height the
                // last pipe reported.
                GetMaxPipeTagHeight(pipelist, ref maxHight, ref maxWidth);
                // Static fields on MarkPipeLevelUtility are shared state: they are set here and
                // read by the geometry below and by AnnotationInfo, so concurrent layouts would
                // overwrite each other.
                MarkPipeLevelUtility.fontHigtht = 0.8 * maxHight;
                // PipeTagSpace gives the shelf length from the widest text, adjusted by Revit
                // version.
                MarkPipeLevelUtility.lineLenght = PipeTagSpace(activeDocument, maxWidth);

                double lineLenght = MarkPipeLevelUtility.lineLenght;

                //设置 指引线距离
                MarkPipeLevelUtility.leadDistance = MarkPipeLevelUtility.GetTansferDistance(this.commonFont.LeadDistance, 30);

                XYZ EndPoint1 = new XYZ();
                XYZ EndPoint = new XYZ();
                XYZ MarkPoint = new XYZ();

                if (isLeft)
                {
                    // 折线注释靠近的一端点
                    EndPoint1 = vector * tagOffsetDistance / 304.8 + maxPoint;
                    MarkPoint = EndPoint1;
                    // 直线段的远离的另一端点
                    EndPoint = vector * ele.Count * ((MarkPipeLevelUtility.fontHigtht + MarkPipeLevelUtility.leadDistance * 2) / 304.8) + EndPoint1;
                }
                else
                {
                    // 折线注释靠近的一端点
                    MarkPoint = vector * tagOffsetDistance / 304.8 + maxPoint;
                    // 直线段的靠近的另一端点
                    EndPoint1 = vector * ((MarkPipeLevelUtility.fontHigtht + MarkPipeLevelUtility.leadDistance * 2) / 304.8) + maxPoint;
                    // 直线段的远离的另一端点
                    EndPoint = vector * (ele.Count - 1) * ((MarkPipeLevelUtility.fontHigtht + MarkPipeLevelUtility.leadDistance * 2) / 304.8) + EndPoint1;
                }
                // 标注放在的地方
                XYZ location1 = vector1 * lineLenght / 304.8 + EndPoint;

                // linePt2 and linePt3 step back from the shelf end against vector by the two
                // leader lengths, closing the rectangle used for the avoidance test and for the
                // record.
                XYZ linePt2 = -vector * EndPoint1.DistanceTo(EndPoint) + location1;
                XYZ linePt3 = -vector * MarkPoint.DistanceTo(EndPoint) + location1;

                bool pFlag = false;
                // Tests the rectangle against the selected pipes and the recorded outlines. The
                // code treats a false flag with a null offset as no usable spot, and a non-null
                // offset as a shift to apply.
                XYZ move = s.GetAvoidOffset(new List<XYZ> { MarkPoint, EndPoint, location1, linePt3 }, tags, dimAnnotationList, ref pFlag, maxWidth);

                if (pFlag == false && move == null)
                {
                    // Second attempt on the opposite side: vector is negated, the ends are
                    // swapped, and the isLeft formulas are exchanged so the layout mirrors the
                    // first attempt.
                    vector = -vector;

                    XYZ tmp1 = maxPoint;
                    maxPoint = minPoint;
                    minPoint = tmp1;
                    if (isLeft == false)
                    {
                        // 折线注释靠近的一端点
                        EndPoint1 = vector * tagOffsetDistance / 304.8 + maxPoint;
                        MarkPoint = EndPoint1;
                        // 直线段的远离的另一端点
                        EndPoint = vector * ele.Count * ((MarkPipeLevelUtility.fontHigtht + MarkPipeLevelUtility.leadDistance * 2) / 304.8) + EndPoint1;
                    }
                    else
                    {
                        // 折线注释靠近的一端点
                        MarkPoint = vector * tagOffsetDistance / 304.8 + maxPoint;
                        // 直线段的靠近的另一端点
                        EndPoint1 = vector * ((MarkPipeLevelUtility.fontHigtht + MarkPipeLevelUtility.leadDistance * 2) / 304.8) + maxPoint;
                        // 直线段的远离的另一端点
                        EndPoint = vector * (ele.Count - 1) * ((MarkPipeLevelUtility.fontHigtht + MarkPipeLevelUtility.leadDistance * 2) / 304.8) + EndPoint1;
                    }
                    // 标注放在的地方
                    location1 = vector1 * lineLenght / 304.8 + EndPoint;

                    linePt2 = -vector * EndPoint1.DistanceTo(EndPoint) + location1;
                    linePt3 = -vector * MarkPoint.DistanceTo(EndPoint) + location1;

                    pFlag = false;
                    move = s.GetAvoidOffset(new List<XYZ> { MarkPoint, EndPoint, location1, linePt3 }, tags, dimAnnotationList, ref pFlag, maxWidth);
                }

                if (pFlag == false && move == null)
                {
                    // Neither side is usable, so nothing is recorded; the tags deleted earlier
                    // stay deleted.
                    return null;
                }
                if (move != null)
                {
                    // Applies the avoidance shift to every point so the stored outline matches the
                    // final position.
                    EndPoint1 += move;
                    EndPoint += move;
                    location1 += move;
                    maxPoint += move;
                    minPoint += move;
                    MarkPoint += move;
                    linePt2 += move;
                    linePt3 += move;
                }

                // Results are recorded only when both lists are supplied. With the default nulls,
                // the layout is computed and discarded.
                if (ptParamList != null && dimAnnotationList != null)
                {
                    var range = new AnnotationInfo<Pipe>()
                    {
                        Elements = tags,
                        TrueInstances = pipelist,
                        vVector = vector,
                        TagLocation = tagOffset,
                        DirectionVector = direction,
                        MinPoint = minPoint,
                        MaxPoint = maxPoint,
                        EndPoint = EndPoint,
                        EndPoint1 = EndPoint1,
                        MarkPoint = location1,
                        MarkPoint1 = linePt2,
                        LineExtend = tepLine,
                        ToleranceOffset = tagOffsetDistance,
                        fontHigtht = MarkPipeLevelUtility.fontHigtht,
                        fontWidth = MarkPipeLevelUtility.fontWidth,
                        leadDistance = MarkPipeLevelUtility.leadDistance,
                        lineLenght = MarkPipeLevelUtility.lineLenght,
                    };
                    // AnnotationInfo stores linePt2 as MarkPoint1, while the recorded
                    // RangeAnnotation uses linePt3, the corner that was actually tested for
                    // overlap.
                    ptParamList.Add(range);
                    var pDim = new RangeAnnotation();
                    pDim.EndPoint1 = MarkPoint;
                    pDim.EndPoint = EndPoint;
                    pDim.MarkPoint = location1;
                    pDim.MarkPoint1 = linePt3;
                    dimAnnotationList.Add(pDim);
                }
                return independentTags;
            }
            catch (Exception)
            {
                // Any failure, including during tag deletion or projection, becomes null with the
                // exception discarded.
                return null;
            }
        }

        /// <summary>
        /// 管径标注文字大小恢复
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResetPipeSizeFont()
        {
            double fontHigtht = this.commonFont.FontHeight;
            // Skips zero or unset font heights, so a form without a font size leaves the families
            // as they are.
            if (fontHigtht > 0.1)
            {
                // 设置管径尺寸
                SetPipeSizeFont(this.activeDocument, fontHigtht);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetPipeSizeFont(Document doc, double size) // 管径标注恢复 管径大小设置
        {
            // The exception is swallowed, so families processed before a failure keep their new
            // size and later ones stay unchanged.
            try
            {
                // 文本对象类型
                List<string> list = new List<string>();
                list.Add("标签_管道_管径直径值");
                list.Add("标签_管道_管径合并管径");
                // Label families are processed first, then tag families. Names that are not loaded
                // in the project are skipped by SetFontSize.
                SetFontSize(list, doc, size);
                List<string> list1 = new List<string>();
                list1.Add("标记符号_设备管口_标高");
                list1.Add("标记 - 管道_系统缩写+直径");
                list1.Add("标记符号_管道_管径合并");
                SetFontSize(list1, doc, size);
            }
            catch (Exception e)
            {
                e.ToString();
            }
        }

        /// <summary>
        /// 设置字体大小
        /// </summary>
        /// <param name="dataStrings"></param>
        /// <param name="document"></param>
        /// <param name="tViewDetailAnnoSize"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetFontSize(List<string> dataStrings, Document document, double tViewDetailAnnoSize)
        {
            // Each family is opened for editing, so no project Transaction may be open when
            // ResetPipeSizeFont is called; EditFamily throws on a modifiable document.
            foreach (var k in dataStrings)
            {
                var family = FindFamilyInProject(document, k);
                if (family == null)
                {
                    continue;
                }

                // The family document opened here is edited in its own Transaction and reloaded
                // below.
                var familyDocument = family.Document.EditFamily(family);
                var collector = new FilteredElementCollector(familyDocument);
                collector.OfClass(typeof(TextElement));
                var transaction = new Transaction(familyDocument, "修改字体大小");
                transaction.Start();
                using (var enumerator = collector.GetEnumerator())
                {
                    enumerator.Reset();
                    while (enumerator.MoveNext())
                    {
                        var item = enumerator.Current as TextElement;
                        var symbol = item.Symbol as TextElementType;

                        // Sets the size on the type of every text element, so a type shared by
                        // several elements is set again for each of them. 3.5 mm becomes 3.5 /
                        // 304.8 ≈ 0.0115 ft.
                        var parameter = symbol.GetParameter(BuiltInParameter.TEXT_SIZE);
                        if (parameter != null)
                        {
                            // 设置文字大小
                            parameter.Set(tViewDetailAnnoSize / 304.8);
                        }
                    }
                }
                transaction.Commit();
                // Reloads the edited family into the project. The load options object decides how
                // existing instances and parameter values are treated.
                familyDocument.LoadFamily(
                    family.Document,
                   new JalleNia.CloudFamily.Utils.FamilyLoadOptions());
            }
        }

        /// <summary>
        /// 根据名称找到族
        /// </summary>
        /// <param name="document"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Family FindFamilyInProject(Document document, string name)
        {
            // Linear scan of every Family in the document. The first exact, case-sensitive name
            // match wins; null means the family is not loaded.
            FilteredElementCollector collector = new FilteredElementCollector(document);
            collector.OfClass(typeof(Family));
            Family family = null;
            using (var enumerator = collector.GetEnumerator())
            {
                enumerator.Reset();
                while (enumerator.MoveNext())
                {
                    var item = enumerator.Current as Family;
                    if (item == null)
                    {
                        continue;
                    }
                    if (item.Name == name)
                    {
                        family = item;
                        break;
                    }
                }
            }
            return family;
        }

        /// <summary>
        /// 非水平管道标注
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MarkNonHorizontalPipe(IList<PipeTagAnnotation> ptParamsList, IList<RangeAnnotation> dimAnnotationList, Pipe pipe, XYZ vVector, XYZ hVector, double fontHigtht, double TubeDistance, double TubeDiameter, bool isSingle, XYZ cPoint, int pipeType)
        {
            var document = pipe.Document;
            JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Pipe> pipeExt = new JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Pipe>(pipe);

            // tagDescription is still empty when the template is chosen, so for pipeType 2 the
            // template switch depends only on this initial value.
            string tagDescription = "";
            string categoryName = "";
            string familyNameStr = "标记符号_管道_管径合并";
            string templName = "标记 - 管道 _ 系统缩写 + 直径";
            if (pipeType == 2)
            {
                if (string.IsNullOrWhiteSpace(tagDescription))
                {
                    templName = "标记 - 管道_系统缩写+标高";
                }
                else
                {
                    templName = "标记-管道_阀门标注";
                }
            }

            string familyType = "";
            // Small pipes and risers get no new tag. When marking singly their old tag of the
            // family is removed, so a pipe of 0.04 ft (12.2 mm) loses its tag against the 15 mm
            // threshold.
            if (pipeExt.GetDiameter() * 304.8 < TubeDiameter || JalleNia.CloudFamily.Utils.RevitToolsHelp.isRiserPipe(pipe))
            {
                if (isSingle)
                {
                    JalleNia.CloudFamily.Utils.RevitToolsHelp.DeleteTagOfElement(document, BuiltInCategory.OST_PipeTags, pipe, familyNameStr, false);
                }
            }
            else
            {
                FamilySymbol symbol = JalleNia.CloudFamily.Utils.FamilyHelper.GetMarkTagSymbolByName(categoryName, familyNameStr, templName, document, ref familyType, BuiltInCategory.OST_PipeTags);
                // Without the tag type nothing changes; the old tag is also kept because deletion
                // comes after this check.
                if (symbol == null)
                {
                    return;
                }
                if (isSingle)
                {
                    JalleNia.CloudFamily.Utils.RevitToolsHelp.DeleteTagOfElement(document, BuiltInCategory.OST_PipeTags, pipe, familyNameStr, false);
                }
                // A pipe that already carries the elevation tag is left alone, so it is never
                // tagged twice.
                if (HasElevationTag(pipe))
                {
                    return;
                }
                // Overwrites the instance field, so tagFamilyName stays empty for every later call
                // on this marker.
                tagFamilyName = "";
                tagDescription = "标记符号_设备管口_标高";
                SetPipeTagParameters(pipe, tagFamilyName, tagDescription);
                // avoidOverlap is always true here, and pipeType is passed on so the tag text is
                // measured for that type.
                CreatePipeAnnotation(ptParamsList, dimAnnotationList, pipe, vVector, hVector, fontHigtht, TubeDistance, symbol, cPoint, true, pipeType);
            }
        }

        /// <summary>
        /// 水平管道标注
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MarkSinglePipe(IList<PipeTagAnnotation> ptParamsList, IList<RangeAnnotation> dimAnnotationList, Pipe pipe, XYZ vVector, XYZ hVector, double fontHigtht, double TubeDistance, double TubeDiameter, bool isSingle, XYZ cPoint, bool avoidOverlap = false)
        {
            var document = pipe.Document;
            JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Pipe> pipeExt = new JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Pipe>(pipe);

            string categoryName = "";
            string familyNameStr = "";
            string templName = "";
            // infoSet and its info2 must be non-null; nothing here catches the resulting
            // exception, so it reaches the caller of MarkPipe or Init. The seven flag combinations
            // each set templName, and all flags zero keeps the initial value.
            if (infoSet.info2.isSystem == 1 && infoSet.info2.isLevel == 0 && infoSet.info2.isSize == 0)
            {
                templName = "";
            }
            if (infoSet.info2.isSystem == 0 && infoSet.info2.isLevel == 0 && infoSet.info2.isSize == 1)
            {
                templName = "";
            }
            if (infoSet.info2.isSystem == 0 && infoSet.info2.isLevel == 1 && infoSet.info2.isSize == 0)
            {
                templName = "";
            }
            if (infoSet.info2.isSystem == 1 && infoSet.info2.isLevel == 1 && infoSet.info2.isSize == 0)
            {
                templName = "";
            }
            if (infoSet.info2.isSystem == 1 && infoSet.info2.isLevel == 0 && infoSet.info2.isSize == 1)
            {
                templName = "";
            }
            if (infoSet.info2.isSystem == 0 && infoSet.info2.isLevel == 1 && infoSet.info2.isSize == 1)
            {
                templName = "";
            }
            if (infoSet.info2.isSystem == 1 && infoSet.info2.isLevel == 1 && infoSet.info2.isSize == 1)
            {
                templName = "";
            }

            string familyType = "";
            // Same size and riser gate as MarkNonHorizontalPipe, with the diameter converted from
            // feet to millimetres before the 15 mm comparison.
            if (pipeExt.GetDiameter() * 304.8 < TubeDiameter || JalleNia.CloudFamily.Utils.RevitToolsHelp.isRiserPipe(pipe))
            {
                if (isSingle)
                {
                    JalleNia.CloudFamily.Utils.RevitToolsHelp.DeleteTagOfElement(document, BuiltInCategory.OST_PipeTags, pipe, familyNameStr, false);
                }
            }
            else
            {
                FamilySymbol symbol = JalleNia.CloudFamily.Utils.FamilyHelper.GetMarkTagSymbolByName(categoryName, familyNameStr, templName, document, ref familyType, BuiltInCategory.OST_PipeTags);
                if (symbol == null)
                {
                    return;
                }
                if (isSingle)
                {
                    JalleNia.CloudFamily.Utils.RevitToolsHelp.DeleteTagOfElement(document, BuiltInCategory.OST_PipeTags, pipe, familyNameStr, false);
                }
                // Guards against the pipe having become invalid before its tags are queried and
                // its geometry is read.
                if (!pipe.IsValidObject) return;
                if (HasElevationTag(pipe))
                {
                    return;
                }
                // Horizontal pipes always pass pipeType 0, so the text is measured as the
                // horizontal label.
                CreatePipeAnnotation(ptParamsList, dimAnnotationList, pipe, vVector, hVector, fontHigtht, TubeDistance, symbol, cPoint, avoidOverlap, 0);
            }
        }

        /// <summary>
        /// 管道是否已有标高标记
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool HasElevationTag(Pipe pipe)
        {
            Document document = pipe.Document;
            bool result = false;
            // Scans every pipe tag in the document for each pipe, so the cost grows with the
            // number of tags in the model. A match needs both the tagged element id and the tag's
            // name to agree.
            ICollection<Element> tags = JalleNia.CloudFamily.Utils.RevitToolsHelp.GetAllTag(document, BuiltInCategory.OST_PipeTags);
            foreach (Element item in tags)
            {
                IndependentTag tag = item as IndependentTag;
                if (tag == null)
                {
                    continue;
                }
                if (tag.TaggedLocalElementId.IntegerValue == pipe.Id.IntegerValue && tag.Name == "标记符号_设备管口_标高")
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// 计算管道标记的位置及范围
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreatePipeAnnotation(IList<PipeTagAnnotation> ptParamsList, IList<RangeAnnotation> dimAnnotationList, Pipe pipe, XYZ vVector, XYZ hVector, double fontHigtht, double TubeDistance, FamilySymbol symbol, XYZ cPoint, bool avoidOverlap = false, int pipeType = 0)
        {
            Document document = pipe.Document;
            try
            {
                // Builds three candidate rectangles around the pipe: a strip along its whole
                // length, a text-sized box on one side and a box on the other side. It picks one
                // by overlap tests, then records the tag point and the chosen rectangle. Any
                // exception discards the pipe silently.
                JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Pipe> pipeExt = new JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Pipe>(pipe);
                XYZ startPoint = pipeExt.StartConnector.Origin;
                XYZ endPoint = pipeExt.EndConnector.Origin;
                // Sorting the connector points fixes which end is the start, so the strip built
                // below always spans from the same end.
                OrderEndPoints(ref startPoint, ref endPoint);
                XYZ center = cPoint;
                // Distance from the pipe centre line to the tag centre; it depends on the view's
                // detail level and the text height.
                double offset = GetTagOffsetDistance(pipe, TubeDistance, symbol, fontHigtht);
                // Same side flip as in MarkMergedPipes; this negation affects only this call's
                // local copy.
                if (pipeTagStruct != null && pipeTagStruct.nSignLocation == 1 || vrvTagStruct != null && vrvTagStruct.nSignLocation == 1)
                {
                    vVector = -vVector;
                }
                double pipeLength = startPoint.DistanceTo(endPoint);
                TagAvoidance.TagPositionFinder separateHelp = new TagAvoidance.TagPositionFinder(document);
                string tagText = separateHelp.GetPipeLengthText(pipe, pipeType);
                double textWidth = 0;
                double textHeight = 0;
                // Text size comes back in millimetres and is converted to feet on the next two
                // lines.
                TextTool.GetPipeTagWidthAndHeight(tagText, document, ref textWidth, ref textHeight);
                textWidth /= 304.8;
                textHeight /= 304.8;

                // 沿管道长度方向的标记范围
                XYZ lineStart = center + offset / 2 * vVector;
                if (pipeTagStruct != null && pipeTagStruct.nSignStyle == 0 || vrvTagStruct != null && vrvTagStruct.nSignStyle == 0)
                {
                    lineStart = center + 50 / 304.8 * vVector;
                }
                lineStart += -hVector * pipeLength / 2;
                XYZ lineTop = lineStart + textHeight * vVector;
                XYZ lineTopEnd = lineTop + hVector * pipeLength;
                XYZ lineEnd = lineStart + hVector * pipeLength;

                // 管道两侧的文字范围
                XYZ upperStart = center + offset / 2 * vVector;
                XYZ lowerStart = center + offset / 2 * -vVector;
                if (pipeTagStruct != null && pipeTagStruct.nSignStyle == 0 || vrvTagStruct != null && vrvTagStruct.nSignStyle == 0)
                {
                    upperStart = center + 50 / 304.8 * vVector;
                    lowerStart = center + 50 / 304.8 * -vVector;
                }
                else
                {
                    upperStart += -hVector * textWidth / 2;
                    lowerStart += -hVector * textWidth / 2;
                }
                XYZ upperTop = upperStart + textHeight / 2 * vVector;
                XYZ upperTopEnd = upperTop + hVector * textWidth;
                XYZ upperEnd = upperStart + hVector * textWidth;
                XYZ lowerTop = lowerStart + textHeight / 2 * -vVector;
                XYZ lowerTopEnd = lowerTop + hVector * textWidth;
                XYZ lowerEnd = lowerStart + hVector * textWidth;

                PipeTagAnnotation annotation = null;
                XYZ tagLocation;
                if (avoidOverlap)
                {
                    // The first placement in a run searches; later ones reuse lastTagPoint so the
                    // tags line up across pipes.
                    if (lastTagPoint == null)
                    {
                        bool found = false;
                        XYZ move = separateHelp.GetAvoidOffset(new List<XYZ>() { upperStart, upperTop, upperTopEnd, upperEnd }, new List<Element>() { pipe }, dimAnnotationList, ref found, 0);
                        if (!found && move == null)
                        {
                            // The upper box failed, so the lower box is tried and its outline
                            // stored. Flipping vVector also moves the final tag to the lower side
                            // at 890.
                            vVector = -vVector;
                            found = false;
                            move = separateHelp.GetAvoidOffset(new List<XYZ>() { lowerStart, lowerTop, lowerTopEnd, lowerEnd }, new List<Element>() { pipe }, dimAnnotationList, ref found, 0);
                            annotation = new PipeTagAnnotation();
                            annotation.SetEndPoint1(lowerStart);
                            annotation.SetEndPoint(lowerTop);
                            annotation.SetMarkPoint(lowerTopEnd);
                            annotation.SetMarkPoint1(lowerEnd);
                        }
                        if (!found && move == null)
                        {
                            // Both sides blocked: nothing is recorded and lastTagPoint stays null.
                            return;
                        }
                        if (move != null)
                        {
                            // The shift moves the tag centre and both boxes together, so the
                            // stored outline follows the moved tag.
                            center += move;
                            upperStart += move;
                            upperTop += move;
                            upperTopEnd += move;
                            upperEnd += move;
                            if (annotation != null)
                            {
                                annotation.SetEndPoint1(lowerStart + move);
                                annotation.SetEndPoint(lowerTop + move);
                                annotation.SetMarkPoint(lowerTopEnd + move);
                                annotation.SetMarkPoint1(lowerEnd + move);
                            }
                        }
                        lastTagPoint = center;
                    }
                    else
                    {
                        JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend pipeLine = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(startPoint, endPoint);
                        // Reuses the earlier centre projected onto this pipe without testing
                        // overlaps. The outline recorded below is still the upper box built around
                        // cPoint.
                        center = pipeLine.GetProject(lastTagPoint);
                    }
                    if (annotation == null)
                    {
                        annotation = new PipeTagAnnotation();
                        annotation.SetEndPoint1(upperStart);
                        annotation.SetEndPoint(upperTop);
                        annotation.SetMarkPoint(upperTopEnd);
                        annotation.SetMarkPoint1(upperEnd);
                    }
                }
                else
                {
                    // Without avoidance, only the upper box is scanned. A hit switches the outline
                    // to the full-length strip and may slide the centre to a free point on the
                    // pipe.
                    XYZ overlap = separateHelp.GetAxisScanOffset(new List<XYZ>() { upperStart, upperTop, upperTopEnd, upperEnd }, new List<Element>() { pipe });
                    annotation = new PipeTagAnnotation();
                    if (overlap != null)
                    {
                        XYZ freePoint = separateHelp.GetPlacementPoint(new List<XYZ>() { lineStart, lineTop, lineTopEnd, lineEnd }, pipe);
                        if (freePoint != null)
                        {
                            JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend pipeLine = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(startPoint, endPoint);
                            // The free point is used only when it lies on the pipe segment.
                            // Otherwise the centre stays at cPoint but the strip outline is still
                            // recorded.
                            if (pipeLine.IsPointOnLine(freePoint)) center = pipeLine.GetProject(freePoint);
                        }
                        annotation.SetEndPoint1(lineStart);
                        annotation.SetEndPoint(lineTop);
                        annotation.SetMarkPoint(lineTopEnd);
                        annotation.SetMarkPoint1(lineEnd);
                    }
                    else
                    {
                        annotation.SetEndPoint1(upperStart);
                        annotation.SetEndPoint(upperTop);
                        annotation.SetMarkPoint(upperTopEnd);
                        annotation.SetMarkPoint1(upperEnd);
                    }
                }
                // Pulls the tag 50 mm closer when it sits toward +Y or toward -X. Example: an
                // offset of 0.5 ft becomes 0.5 - 0.164 = 0.336 ft.
                if (vVector.Y > 0.0001 || vVector.IsAlmostEqualTo(-XYZ.BasisX, 0.001))
                {
                    offset -= 50 / 304.8;
                }
                tagLocation = center + offset * vVector;
                if (annotation != null)
                {
                    annotation.SetPipe(pipe);
                    annotation.SetTagLocation(tagLocation);
                    annotation.SetSymbol(symbol);
                    // The outline is added to dimAnnotationList so every later avoidance search in
                    // the run steers around this tag.
                    ptParamsList.Add(annotation);
                    RangeAnnotation range = new RangeAnnotation();
                    range.EndPoint1 = annotation.GetEndPoint1();
                    range.EndPoint = annotation.GetEndPoint();
                    range.MarkPoint = annotation.GetMarkPoint();
                    range.MarkPoint1 = annotation.GetMarkPoint1();
                    dimAnnotationList.Add(range);
                }
            }
            catch (Exception e)
            {
                e.ToString();
            }
        }

        /// <summary>
        /// 端点排序，Y大的在前，Y相同时X大的在前
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OrderEndPoints(ref XYZ startPoint, ref XYZ endPoint)
        {
            XYZ first = startPoint;
            XYZ second = endPoint;
            // Any strictly smaller start Y swaps, even by less than 1 mm. Only near-equal Y,
            // within 1 mm, falls back to X: (1,0) and (3,0.002 ft) swap on Y, while (1,0) and
            // (3,0) swap on X, giving (3,0) first.
            if (startPoint.Y < endPoint.Y)
            {
                first = endPoint;
                second = startPoint;
            }
            else if (Math.Abs(startPoint.Y - endPoint.Y) < 1 / 304.8 && startPoint.X < endPoint.X)
            {
                first = endPoint;
                second = startPoint;
            }
            startPoint = first;
            endPoint = second;
        }

        /// <summary>
        /// 标记距管道中心的距离
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private double GetTagOffsetDistance(Pipe pipe, double tubeDistance, FamilySymbol symbol, double fontHeight)
        {
            double offset = 0;
            Document document = pipe.Document;
            View activeView = document.ActiveView;
            JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Pipe> pipeExt = new JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Pipe>(pipe);
            string text = "";
            double height = 0;
            double width = 0;
            // Only the returned text height is used; the width is ignored.
            TextTool.GetPipeTagWidthAndHeight(text, document, ref width, ref height);
            height /= 304.8;
            // In Fine detail the pipe is drawn at true width, so its radius is added. For a 100 mm
            // pipe with tubeDistance 2: 0.164 + 0.00656 + height / 2 ft.
            if (activeView.DetailLevel == ViewDetailLevel.Fine)
            {
                offset = pipeExt.GetDiameter() / 2 + tubeDistance / 304.8 + height / 2;
            }
            else
            {
                offset = tubeDistance / 304.8 + height / 2;
            }
            return offset;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetPipeTagParameters(Pipe pipe, string follow, string pipeTagDesription)
        {
            // Each value is written only when the lookup finds the parameter; a missing one is
            // skipped silently.
            Parameter parameter = RevitVersionExtension.GetParameter(pipe, "");
            if (parameter != null) parameter.Set(follow);
            parameter = RevitVersionExtension.GetParameter(pipe, "");
            if (parameter != null) parameter.Set(pipeTagDesription);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetPipeDim(Pipe pipe, XYZ point)
        {
            // All three parameter writers share one sub-transaction, so a failure in any of them
            // rolls back all three and the error is swallowed. An outer Transaction must already
            // be open.
            SubTransaction sub = new SubTransaction(pipe.Document);
            try
            {
                sub.Start();
                SetPipeSystemParameter(pipe);
                SetPipeThicknessParameter(pipe);
                SetPipeOffsetParameters(pipe, point);
                sub.Commit();
            }
            catch (Exception e)
            {
                e.ToString();
                if (sub != null && sub.GetStatus() == TransactionStatus.Started)
                {
                    sub.RollBack();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsTrue(string value)
        {
            // ToLower throws on null, so the flag strings must always be set, as
            // CreateDiameterMarkSet does.
            return value.ToLower().Equals("");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsSpecialSplite(string splite)
        {
            if (splite.Equals("") || splite.Equals(""))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PipeOffsetMarkSet CreateOffsetMarkSet()
        {
            // A fresh set on each call, so SetPipeOffsetParameters never sees values left by an
            // earlier pipe.
            PipeOffsetMarkSet set = new PipeOffsetMarkSet();
            set.Content = "";
            set.Prefix = "";
            set.Splite = "";
            set.Suffix = "";
            set.UnitVisible = "";
            set.PrefixSource = "";
            set.SpliteSource = "";
            return set;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetPipeOffsetParameters(Pipe pipe, XYZ point)
        {
            // Everything below runs only when the diameter set's PipeOffset flag passes IsTrue.
            // The Set calls have no null checks, so a missing parameter throws and SetPipeDim
            // rolls back the whole set.
            bool showOffset = IsTrue(diameterMarkSet.PipeOffset);
            if (showOffset)
            {
                PipeOffsetMarkSet offsetSet = CreateOffsetMarkSet();
                string splite = offsetSet.Splite;
                Parameter parameter = null;
                // Writes the separator text first; the second parameter is written only when the
                // separator is not one of the special values.
                if (splite.Equals("") || IsSpecialSplite(splite))
                {
                    parameter = RevitVersionExtension.GetParameter(pipe, "");
                    parameter.Set("");
                    if (!IsSpecialSplite(splite))
                    {
                        parameter = RevitVersionExtension.GetParameter(pipe, "");
                        parameter.Set("");
                    }
                }
                else
                {
                    parameter = RevitVersionExtension.GetParameter(pipe, "");
                    parameter.Set(splite);
                    if (!IsSpecialSplite(splite))
                    {
                        parameter = RevitVersionExtension.GetParameter(pipe, "");
                        parameter.Set("");
                    }
                }
                // The suffix is written only when the unit is visible; with a special separator it
                // is combined with extra text.
                if (!offsetSet.Suffix.Equals(""))
                {
                    parameter = RevitVersionExtension.GetParameter(pipe, "");
                    if (IsSpecialSplite(splite))
                    {
                        if (IsUnitVisible(offsetSet.UnitVisible))
                        {
                            parameter.Set(offsetSet.Suffix + "");
                        }
                        else
                        {
                            parameter.Set("");
                        }
                        if (!offsetSet.Content.Equals(""))
                        {
                            parameter = RevitVersionExtension.GetParameter(pipe, "");
                            parameter.Set("");
                        }
                    }
                    else
                    {
                        if (IsUnitVisible(offsetSet.UnitVisible))
                        {
                            parameter.Set(offsetSet.Suffix);
                        }
                    }
                }
                if (offsetSet.Content.Equals(""))
                {
                    string prefix = "";
                    // The sign of the pipe's level offset changes the prefix text.
                    double levelOffset = pipe.LevelOffset;
                    if (!offsetSet.Prefix.Equals(""))
                    {
                        prefix = offsetSet.Prefix;
                        if (levelOffset > 0)
                        {
                            prefix += "";
                        }
                    }
                    if (IsSpecialSplite(splite))
                    {
                        prefix = "" + prefix;
                    }
                    parameter = RevitVersionExtension.GetParameter(pipe, "");
                    parameter.Set(prefix);
                }
                // The elevation value is computed only when a reference point is supplied.
                if (offsetSet.Content.Equals("") && point != null)
                {
                    SetPipeElevationParameter(pipe, point);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetPipeElevationParameter(Pipe pipe, XYZ point)
        {
            // Elevation is interpolated linearly between the start and end offsets. Example: level
            // at 10 ft, offsets 2 and 4, point a quarter of the way along: 10 + 2 + 0.25 × 2 =
            // 12.5 ft.
            double levelElevation = RevitVersionExtension.GetParameter(pipe.ReferenceLevel, BuiltInParameter.LEVEL_ELEV).AsDouble();
            double elevation;
            double startOffset = RevitVersionExtension.GetParameter(pipe, BuiltInParameter.RBS_START_OFFSET_PARAM).AsDouble();
            double endOffset = RevitVersionExtension.GetParameter(pipe, BuiltInParameter.RBS_END_OFFSET_PARAM).AsDouble();
            var pipeExt = new JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Pipe>(pipe);
            var pipeLine = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(pipeExt.StartConnector.Origin, pipeExt.EndConnector.Origin);
            XYZ projectPoint = pipeLine.GetProject(point);
            // A point at the start, within 1e-05 ft, takes the start offset directly rather than
            // building a zero-length part line.
            if (!projectPoint.IsAlmostEqualTo(pipeLine.StartPoint, 1e-05))
            {
                var partLine = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(pipeLine.StartPoint, projectPoint);
                elevation = levelElevation + startOffset + partLine.Line.Length / pipeLine.Line.Length * (endOffset - startOffset);
            }
            else
            {
                elevation = levelElevation + startOffset;
            }
            Parameter parameter = RevitVersionExtension.GetParameter(pipe, "");
            parameter.Set(elevation);
            parameter = RevitVersionExtension.GetParameter(pipe, "");
            string prefix = parameter.AsString();
            // The sign text is written only when the prefix parameter is still empty. Rounding to
            // 7 decimals makes the three cases exclusive: -0.00000004 rounds to 0 and counts as
            // zero.
            if (string.IsNullOrEmpty(prefix))
            {
                if (Math.Abs(Math.Round(elevation, 7)) <= 1e-07)
                {
                    parameter.Set("");
                }
                if (Math.Round(elevation, 7) > 1e-07)
                {
                    parameter.Set("");
                }
                if (Math.Round(elevation, 7) < -1e-07)
                {
                    parameter.Set("");
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsUnitVisible(string value)
        {
            if (value.Equals(""))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private double GetOuterDiameter(Pipe pipe)
        {
            double diameter = 0;
            Parameter parameter = RevitVersionExtension.GetParameter(pipe, BuiltInParameter.RBS_PIPE_OUTER_DIAMETER);
            // Converts feet to millimetres: 0.374 ft gives 114 mm.
            diameter = parameter.AsDouble() * 304.8;
            return diameter;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private double GetInnerDiameter(Pipe pipe)
        {
            double diameter = 0;
            Parameter parameter = RevitVersionExtension.GetParameter(pipe, BuiltInParameter.RBS_PIPE_INNER_DIAM_PARAM);
            diameter = parameter.AsDouble() * 304.8;
            return diameter;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetPipeThicknessParameter(Pipe pipe)
        {
            bool showThickness = IsTrue(diameterMarkSet.Thickness);
            if (showThickness)
            {
                // Half the diameter difference, then divided by 1000: outer 114 mm and inner 106
                // mm give 4 mm, stored as 0.004.
                double thickness = (GetOuterDiameter(pipe) - GetInnerDiameter(pipe)) / 2000;
                Parameter parameter = RevitVersionExtension.GetParameter(pipe, "");
                parameter.Set(thickness);
                parameter = RevitVersionExtension.GetParameter(pipe, "");
                string splite = "";
                // The separator parameter gets diameterMarkSet.Splite only when it passes this
                // check.
                if (diameterMarkSet.Splite != "")
                {
                    splite = diameterMarkSet.Splite;
                }
                parameter.Set(splite);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetPipeSystemName(Pipe pipe)
        {
            string name = "";
            return name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetPipeSystemParameter(Pipe pipe)
        {
            string systemName = GetPipeSystemName(pipe);
            string parameterName = "";
            // The Set has no null check, so a missing parameter throws and SetPipeDim rolls back
            // the system, thickness and offset writes together.
            Parameter parameter = RevitVersionExtension.GetParameter(pipe, parameterName);
            parameter.Set(systemName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Group CreateGroup(ElementSet keepEles, Document doc)
        {
            // Nothing to group when the set is null or empty, so no sub-transaction is started.
            if (keepEles == null || keepEles.Size < 1)
            {
                return null;
            }

            Group group = null;
            SubTransaction sub = new SubTransaction(doc);
            try
            {
                sub.Start();

                // The group is created and stamped with the tag-mark info in one sub-transaction.
                // A failure rolls back both steps and returns null.
                group = RevitVersionExtension.CreatHYGroup(doc, keepEles);

                WELROREN.Utils.LogicHelp.WriteMarkInfoToElement(group, WELROREN.Utils.MarkType.TagMark);

                sub.Commit();
            }
            catch (Exception e)
            {
                e.ToString();
                if (sub != null && sub.GetStatus() == TransactionStatus.Started)
                {
                    sub.RollBack();
                }
                group = null;
            }

            return group;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetMaxPipeTagHeight(List<Pipe> pipelist, ref double textHeight, ref double maxWidth)
        {
            // A width floor of 10 keeps the shelf from collapsing when every text measures
            // narrower.
            maxWidth = 10;
            string unit = "";
            string tagText = "";
            string reTagText = "";
            double width = 0;
            foreach (Pipe item in pipelist)
            {
                width = 0;
                // GetPipeTagText places and rolls back a temporary tag for each pipe, so this loop
                // makes one model round trip per pipe.
                reTagText = GetPipeTagText(ref unit, ref tagText, item);
                // The diameter symbol is stripped before measuring, so it never adds to the width.
                if (reTagText.Contains("Ø")) reTagText = reTagText.Replace("Ø", "");

                // textHeight is overwritten on each pass, so the caller receives the last pipe's
                // height, not the largest.
                TextTool.GetPipeTagWidthAndHeight(reTagText, item.Document, ref width, ref textHeight);
                // The factors multiply to 0.99: a 40-unit text counts as 39.6.
                width = width * this.commonFont.LeadRotia * 0.9;
                if (width > maxWidth)
                {
                    maxWidth = width;
                }
            }
        }

        /// <summary>
        /// 绘制管道的引出线
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawLeaderLines(XYZ xyz, List<Pipe> pipes, bool left, ref XYZ resultxyz)
        {
            DetailCurve detailLine = null;

            if (left)
            {
                XYZ hVector = GetPipeHvector(pipes.First<Pipe>());
                XYZ vVector = GetPipeVvector(pipes.First<Pipe>());

                //绘制管线
                if (pipes.Count != 1)
                {
                    foreach (Pipe pi in pipes)
                    {
                        detailLine = DrawSlashLine(xyz, pi, hVector, vVector);
                        if (detailLine != null)
                        {
                            CreatedElements.Insert(detailLine);
                        }
                    }
                }
            }
            // 最后一根管道
            var pipe = new JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Pipe>(pipes.Last<Pipe>());
            // 延长线
            var line = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(CommonHelp.SetZValue(pipe.StartConnector.Origin, 0), CommonHelp.SetZValue(pipe.EndConnector.Origin, 0));
            // The last pipe's line is made unbounded so the projection works even when xyz lies
            // beyond the pipe ends.
            line.MakeUnBound();

            XYZ projectPoint = line.GetProject(xyz);
            //绘制垂线
            xyz = CommonHelp.SetZValue(xyz, 0);
            projectPoint = CommonHelp.SetZValue(projectPoint, 0);

            // Unit vector from the foot on the pipe toward xyz. It is returned to the caller and
            // sets the tick's direction.
            resultxyz = (xyz.Subtract(projectPoint)).Normalize();

            // A failed curve comes back null and is not added to CreatedElements.
            detailLine = CreateDetailCurve(xyz, projectPoint, activeDocument);
            if (left)
            {
                DrawTickLine(xyz, pipes.Last<Pipe>(), resultxyz);
            }
            if (detailLine != null)
            {
                CreatedElements.Insert(detailLine);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DrawTickLine(XYZ xyz, Pipe pipe, XYZ direction)
        {
            var p = new JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Pipe>(pipe);
            var line = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(
                CommonHelp.SetZValue(p.StartConnector.Origin, 0),
                CommonHelp.SetZValue(p.EndConnector.Origin, 0));

            XYZ project_p = line.GetProject(xyz);

            Document doc = pipe.Document;
            // Scales the tick with the view: at 1:100 it is 200 mm, at 1:50 it is 100 mm of model
            // length.
            double ms = doc.ActiveView.Scale / 100.0;

            double v = 200 / 304.8 * ms;
            // Drawn from the foot in the direction opposite to the leader, so it extends past the
            // pipe away from the tag.
            XYZ p_b = project_p.Add(v * -1 * direction);

            project_p = CommonHelp.SetZValue(project_p, 0);
            p_b = CommonHelp.SetZValue(p_b, 0);
            // The tick is drawn only when it is longer than 1 mm, so a degenerate tick is
            // skipped.
            if (project_p.DistanceTo(p_b) > 1 / 304.8)
            {
                var de = JalleNia.CloudFamily.Utils.RevitToolsHelp.DrawDetailLine(doc, project_p, p_b);
                CreatedElements.Insert(de);
            }
        }

        /// <summary>
        /// 在管道上绘制一条斜线
        /// </summary>
        /// <param name="xyz"></param>
        /// <param name="pi"></param>
        /// <param name="direction"></param>
        /// <param name="vVector"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private DetailCurve DrawSlashLine(XYZ xyz, Pipe pi, XYZ direction, XYZ vVector)
        {
            var p = new JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Pipe>(pi);
            var line = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(
                CommonHelp.SetZValue(p.StartConnector.Origin, 0),
                CommonHelp.SetZValue(p.EndConnector.Origin, 0));

            line.MakeUnBound();
            XYZ project_pt = line.GetProject(xyz);
            project_pt = CommonHelp.SetZValue(project_pt, 0);

            // Fixed 150 mm to each side of the crossing, 300 mm in total, not scaled by the view.
            double v = 150.0 / 304.8;

            // Bisects the perpendicular and the reversed pipe direction: with vVector (0,1,0) and
            // direction (1,0,0) the slash runs along (-0.707,0.707,0).
            XYZ d = vVector.Add(-1 * direction).Normalize();
            XYZ p_top = project_pt.Add(d * v);
            XYZ p_buttom = project_pt.Add(d * -v);

            DetailCurve detCurve = CreateDetailCurve(p_top, p_buttom, activeDocument);

            return detCurve;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private DetailCurve CreateDetailCurve(XYZ start, XYZ end, Document doc)
        {
            DetailCurve de = null;
            SubTransaction sub = new SubTransaction(doc);
            try
            {
                // Any failure, including building a line between points that are too close, rolls
                // back and returns null.
                sub.Start();

                JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend l = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(start, end);
                de = RevitVersionExtension.CreatHYDetailCurve(doc, l.Line);

                sub.Commit();
            }
            catch (Exception e)
            {
                e.ToString();
                if (sub != null && sub.GetStatus() == TransactionStatus.Started)
                {
                    sub.RollBack();
                }
            }
            return de;
        }

        /// <summary>
        /// 管道标记参数
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PipeTagParamter GetPipeTagParameter(Pipe pipe)
        {
            PipeTagParamter tagParam = new PipeTagParamter();
            string unit = "";
            string tagText = "";
            // The first out value is a family name and the second a template name; they are stored
            // as FamilyName and SymbolName in that order.
            GetPipeTagText(ref unit, ref tagText, pipe);

            tagParam.BasePipe = pipe;
            tagParam.FamilyName = unit;
            tagParam.SymbolName = tagText;

            tagParam.PipeHVector = GetPipeHvector(pipe);
            tagParam.PipeVVector = GetPipeVvector(pipe);

            string familyType = "";
            // The type lookup uses the same names, so FamilySymbol is null when that tag family is
            // not loaded.
            tagParam.FamilySymbol = JalleNia.CloudFamily.Utils.FamilyHelper.GetMarkTagSymbolByName("", unit, tagText, activeDocument, ref familyType, BuiltInCategory.OST_PipeTags);

            return tagParam;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetPipeTagText(ref string familyNameStr, ref string templName, Pipe pipe)
        {
            string result = "";
            // Non-zero types first write their tag parameters, so the measured text includes them.
            var type = WELROREN.Utils.LogicHelp.GetPipeType(pipe);
            if (type != 0)
            {
                string follow = "";
                string pipeTagDesription = "";
                SetPipeTagParameters(pipe, follow, pipeTagDesription);
            }

            familyNameStr = "标记 - 管道_系统缩写+直径";
            templName = "标记 - 管道 _ 系统缩写 + 直径";

            // Non-horizontal pipes use the merged family, and type 2 may switch the template name.
            if (type != 0)
            {
                familyNameStr = "标记符号_管道_管径合并";
                templName = "标记 - 管道 _ 系统缩写 + 直径";

                if (type == 2)
                {
                    var valveText = "";
                    if (string.IsNullOrWhiteSpace(valveText))
                    {
                        templName = "标记 - 管道_系统缩写+标高";
                    }
                    else
                    {
                        templName = "标记-管道_阀门标注";
                    }
                }
            }
            // The text is measured from a temporary tag, not composed here.
            result = SetPipeTemplName(pipe, familyNameStr, templName);
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string SetPipeTemplName(Pipe pipe, string name, string templName)
        {
            string result = "";
            string familyType = "";
            // A null symbol makes ChangeTypeId throw below; the catch then returns an empty
            // string.
            var symbol = JalleNia.CloudFamily.Utils.FamilyHelper.GetMarkTagSymbolByName("", name, templName, activeDocument, ref familyType, BuiltInCategory.OST_PipeTags);
            var pipeExt = new JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Pipe>(pipe);
            XYZ center = pipeExt.StartConnector.Origin.Add(pipeExt.EndConnector.Origin) / 2;
            IndependentTag tag = null;
            SubTransaction sub = new SubTransaction(activeDocument);
            try
            {
                sub.Start();

                XYZ tagOffset = center;

                // The temporary tag is placed at the connector midpoint, and Regenerate makes
                // TagText reflect the new type.
                tag = RevitVersionExtension.NewTag(pipe.Document, activeDocument.ActiveView, new Reference(pipe), false, TagMode.TM_ADDBY_CATEGORY, TagOrientation.Horizontal, tagOffset);
                tag.ChangeTypeId(symbol.Id);
                pipe.Document.Regenerate();
                result = tag.TagText;

                // Rolled back on success too, so the tag never persists; only its text is kept. An
                // outer Transaction must be open for the sub-transaction to start.
                sub.RollBack();
            }
            catch (Exception e)
            {
                e.ToString();
                if (sub != null && sub.GetStatus() == TransactionStatus.Started)
                {
                    sub.RollBack();
                }
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private double MultiplyDistance(double c, int round = 30)
        {
            return c * round;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetTagIndicatorDistanceToTagTextHeight(Document doc, string tagText)
        {
            double position = 0.0;
            var dimGwRotia = CreateCommonFont();
            // 多加一个30倍
            dimGwRotia.LeadDistance = MultiplyDistance(dimGwRotia.LeadDistance, 30);
            double tWidth = 0;
            double theight = 0;
            MarkOperation markOperation = new MarkOperation();
            markOperation.GetTagTextWidthAndHeight(tagText, doc, ref tWidth, ref theight);
            theight = theight / 304.8;
            double viewscale = doc.ActiveView.Scale / 100.0;
            // The lead distance is scaled by the view scale, plus a fraction of the text height.
            // At 1:100 with a 3 mm text height: 60 / 304.8 + 0.25 × 0.9248 × 3 / 304.8 ≈ 0.1969 +
            // 0.0023 ft.
            position = dimGwRotia.LeadDistance / 304.8 * viewscale + 0.25 * 0.9248 * theight;
            return position;
        }

        /// <summary>
        /// 管道族标签
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<IndependentTag> CreatePipeTags(List<Pipe> pipelist, PipeTagParamter pipeTagParamter, XYZ xyz2, DirectionVector direction)
        {
            var document = pipelist.First<Pipe>().Document;
            var activeView = document.ActiveView;

            var list = new List<IndependentTag>();

            var dimGwRotia = CreateCommonFont();

            //管道标记文字的高度
            double r = GetPipeTagTextHeight(pipelist.First<Pipe>()) / 304.8;

            double fontHeight = 0.8 * r;

            string familyNameStr = "";
            string templName = "";
            string modelNameStr = GetPipeTagText(ref familyNameStr, ref templName, pipelist.First<Pipe>());

            double tagTextpInterval = 0;
            tagTextpInterval = GetTagIndicatorDistanceToTagTextHeight(document, modelNameStr);

            // 沿着垂直方向上偏移
            XYZ start = xyz2;
            // Shifts the first tag along the shared vertical, or against it when the pipe's
            // perpendicular points the other way.
            if (pipeTagParamter.PipeVVector.IsAlmostEqualTo(direction.VerticalVector.Normalize(), 0.01))
            {
                start = start.Add(tagTextpInterval * direction.VerticalVector.Normalize());
            }
            else
            {
                start = start.Subtract(tagTextpInterval * direction.VerticalVector.Normalize());
            }

            var plinExt = new JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Pipe>(pipelist.First<Pipe>());
            var line1 = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(
                CommonHelp.SetZValue(plinExt.StartConnector.Origin, 0),
                CommonHelp.SetZValue(plinExt.EndConnector.Origin, 0));

            var plinExt1 = new JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Pipe>(pipelist.Last<Pipe>());
            var line2 = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(
                CommonHelp.SetZValue(plinExt1.StartConnector.Origin, 0),
                CommonHelp.SetZValue(plinExt1.EndConnector.Origin, 0));

            // After this check the last list entry is the pipe farther from start, and the reverse
            // loop tags it first. Reverse mutates the caller's list.
            if (line1.GetDistance(start) > line2.GetDistance(start))
            {
                // 判断方向
                pipelist.Reverse();
            }

            var hv = direction.HorizontalVector;
            SubTransaction subTransaction = new SubTransaction(document);
            try
            {
                subTransaction.Start();
                // 逆序生成标记族
                for (int i = pipelist.Count - 1; i >= 0; i--)
                {
                    PipeTagParamter tagParam = GetPipeTagParameter(pipelist[i]);
                    // An empty pipelist throws at First above, before any tag is created.
                    IndependentTag independentTag = RevitVersionExtension.NewTag(document, activeView, new Reference(pipelist[i]), false, TagMode.TM_ADDBY_CATEGORY, TagOrientation.Horizontal, start);

                    // A missing symbol throws here. The catch rolls back every tag created so far
                    // and rethrows, unlike the other helpers, which swallow errors.
                    independentTag.ChangeTypeId(tagParam.FamilySymbol.Id);
                    document.Regenerate();
                    // 获取注释类别标记上的文字
                    string tagText1 = independentTag.TagText;
                    if (independentTag.TagText.Contains("Ø"))
                        tagText1 = tagText1.Replace("Ø", "");

                    double w = TextWidth(tagText1, document);
                    // Shifts the tag right by half its spacing: a text width of 20 gives 85 /
                    // 304.8 ft on versions that add 150.
                    double move = PipeTagSpace(document, w) / 2 / 304.8;

                    // 向右偏移
                    WELROREN.Revit.LJRotateFamilyInstance ljf1 = new WELROREN.Revit.LJRotateFamilyInstance();
                    ljf1.MoveElement(move * hv.Normalize(), independentTag);

                    list.Add(independentTag);

                    // 间隔距离
                    start = start.Add(direction.VerticalVector.Normalize() * (fontHeight + 2 * MarkPipeLevelUtility.GetTansferDistance(dimGwRotia.LeadDistance, 30) / 304.8));

                    WELROREN.Utils.LogicHelp.WriteMarkInfoToElement(independentTag, WELROREN.Utils.MarkType.TagMark);
                }

                subTransaction.Commit();
            }
            catch (Exception e)
            {
                e.ToString();
                if (subTransaction != null && subTransaction.GetStatus() == TransactionStatus.Started)
                {
                    subTransaction.RollBack();
                }
                throw;
            }
            return list;
        }

        /// <summary>
        /// 按Revit版本调整标记间距
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private double PipeTagSpace(Document doc, double t)
        {
            // Version-specific adjustment: 16 to 21 add 150 (a width of 20 gives 170), 22 and 23
            // multiply by 95 (20 gives 1900), and any other version returns the width unchanged.
            if (RevitVersion.Version == "16"
                || RevitVersion.Version == "17"
                || RevitVersion.Version == "18"
                || RevitVersion.Version == "20"
                || RevitVersion.Version == "19"
                || RevitVersion.Version == "21"
                )
            {
                t = t + 150;
            }
            else if (RevitVersion.Version == "22"
               || RevitVersion.Version == "23")
            {
                t = t * 95;
            }

            return t;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private double TextWidth(string str, Document document)
        {
            double theight = 0;
            double width = 0;

            TextTool.GetPipeTagWidthAndHeight(str, document, ref width, ref theight);
            // Same 0.99 factor as GetMaxPipeTagHeight, so widths from both methods are comparable.
            width = width * commonFont.LeadRotia * 0.9;
            return width;
        }

        /// <summary>
        /// 管道标记文字的高度
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        double GetPipeTagTextHeight(Pipe pipe)
        {
            var document = pipe.Document;

            string unit = "";
            string tagText = "";
            // Goes through GetPipeTagText, so measuring the height places and rolls back a
            // temporary tag.
            string text = GetPipeTagText(ref unit, ref tagText, pipe);

            double theight = 0;
            double width = 0;

            TextTool.GetPipeTagWidthAndHeight(text, document, ref width, ref theight);

            return theight;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawDetailLines(List<Line> lines, Document doc)
        {
            // All lines are created in one sub-transaction, so a single failure, such as a segment
            // too short for Line.CreateBound, discards the whole batch.
            SubTransaction sub = new SubTransaction(doc);
            DetailCurve detailCurve = null;
            List<DetailCurve> drawn = new List<DetailCurve>();
            try
            {
                sub.Start();
                foreach (Line line in lines)
                {
                    // Endpoints are flattened to Z = 0 before the line is built, so the detail
                    // lines lie in the plan plane.
                    detailCurve = RevitVersionExtension.CreatHYDetailCurve(doc, Line.CreateBound(CommonHelp.SetZValue(line.GetEndPoint(0), 0), CommonHelp.SetZValue(line.GetEndPoint(1), 0)));
                    CreatedElements.Insert(detailCurve);
                    drawn.Add(detailCurve);
                }
                sub.Commit();
            }
            catch (Exception e)
            {
                e.ToString();
                if (sub != null && sub.GetStatus() == TransactionStatus.Started)
                {
                    // The rolled-back lines no longer exist, so they leave the set to be grouped.
                    sub.RollBack();
                    drawn.ForEach(c => CreatedElements.Erase(c));
                }
            }
        }

        #region  getFunc

        /// <summary>
        /// 获得管道的方向
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private XYZ GetPipeHvector(Pipe e)
        {
            XYZ vector = new XYZ();
            JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Pipe> pipeExt = new JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Pipe>(e);
            XYZ startPoint = CommonHelp.SetZValue(pipeExt.StartConnector.Origin, 0);
            XYZ endPoint = CommonHelp.SetZValue(pipeExt.EndConnector.Origin, 0);
            // The result is a unit direction in plan with Z dropped.
            vector = (endPoint - startPoint).Normalize();
            XYZ ratateVector = new XYZ(1, 0, 0);
            // The direction is flipped to lie within 90° of +X. Example: (-0.949,-0.316) becomes
            // (0.949,0.316).
            if (ratateVector.AngleTo(vector) > ratateVector.AngleTo(-1 * vector))
            {
                vector = -1 * vector;
            }
            else if (Math.Abs(ratateVector.AngleTo(vector) - ratateVector.AngleTo(-1 * vector)) < 0.0001)
            {
                if (startPoint.Y > endPoint.Y)
                {
                    vector = -1 * vector;
                }
            }
            return vector;
        }

        /// <summary>
        /// 计算垂直于管道的向量
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private XYZ GetPipeVvector(Pipe e, XYZ startPoint = null, XYZ endPoint = null)
        {
            XYZ startpt = null;
            XYZ endpt = null;
            // With a null pipe the supplied points are used as they are, without flattening.
            if (e != null)
            {
                JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Pipe> pipeExt = new JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Pipe>(e);
                startpt = CommonHelp.SetZValue(pipeExt.StartConnector.Origin, 0);
                endpt = CommonHelp.SetZValue(pipeExt.EndConnector.Origin, 0);
            }
            else
            {
                startpt = startPoint;
                endpt = endPoint;
            }
            XYZ startPoint1 = startpt;
            XYZ endPoint1 = endpt;
            XYZ vHVector = (endPoint1 - startPoint1).Normalize();
            XYZ vVector = RevitToolsHelp.GetVectorByHorizontal(vHVector);

            XYZ vRotateVector = new XYZ(0, 1, 0);
            // The perpendicular is flipped to lie within 90° of +Y. A tie means it lies along X,
            // which happens when the pipe runs along Y, and it is settled by the end points.
            if (vRotateVector.AngleTo(vVector) > vRotateVector.AngleTo(-1 * vVector))
            {
                vVector = -1 * vVector;
            }
            else if (Math.Abs(vRotateVector.AngleTo(vVector) - vRotateVector.AngleTo(-1 * vVector)) < 0.001)
            {
                if (startPoint1.Y > endPoint1.Y)
                {
                    vVector = -1 * vVector;
                }
            }

            // Forces the perpendicular to -X for pipes along Y. CreatePipeAnnotation recognises -X
            // and pulls the tag 50 mm closer.
            if (vVector.IsAlmostEqualTo(XYZ.BasisX, 0.0001) || vVector.IsAlmostEqualTo(-XYZ.BasisY, 0.0001))
            {
                vVector = -1 * vVector;
            }
            return vVector;
        }

        /// <summary>
        /// 获取相连的管道
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<Pipe> GetConnectedPipes(Element e)
        {
            MEPCurve m = e as MEPCurve;
            List<MEPCurve> list1 = new List<MEPCurve>();
            WELROREN.Revit.ElementNode elementnode = new WELROREN.Revit.ElementNode(m);

            // Walks the connected branch from e and gathers every MEPCurve found under the root.
            WELROREN.Revit.SearchBranch search = new WELROREN.Revit.SearchBranch(elementnode);
            search.DoSearch();

            WELROREN.Revit.ElementNode root = search.GetListRoot();
            search.GetAllElement(root, ref list1);
            var pipes = new List<Pipe>();
            foreach (var item in list1)
            {
                // Each MEPCurve is cast with as, so any entry that is not a Pipe becomes null in
                // the returned list.
                pipes.Add(item as Pipe);
            }
            return pipes;
        }

        #endregion
    }
}
