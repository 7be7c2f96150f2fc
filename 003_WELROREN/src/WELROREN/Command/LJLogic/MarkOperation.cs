/*
 * Builds the dimension and text styles used to annotate ducts and pipes in Revit, groups parallel
 * non-riser runs of them, and moves tags along those runs. GetDimensionTypeByName finds or
 * duplicates a linear DimensionType named after the fixed font settings of GetFontSetting, then
 * writes its parameters. GetSpecialTextNodeType does the same for a TextNoteType, which
 * GetTagTextWidthAndHeight uses to measure tag text on a note it rolls back. GetParallel gets each
 * element's parallel neighbours inside a plan rectangle (GetParallel1), orders them
 * (SortParallel), splits them by spacing (PaibuDistore) and drops fully collinear groups. A shared
 * list of grouped ids keeps grouped elements from seeding or joining later groups, and calls that
 * duplicate types or set parameters need an open Revit transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using WELROREN.Revit;
using WELROREN.Utils;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using JalleNia.CloudFamily.RevitAPI2016;
using Autodesk.Revit.DB.Mechanical;

namespace WELROREN.Command.LJLogic
{
    /// <summary>
    /// 标注操作类
    /// </summary>
    public class MarkOperation
    {
        /// <summary>
        /// 平行管道之间的距离
        /// </summary>
        private double _dis = 0.16404199475065617;
        /// <summary>
        /// 平行管道之间的距离
        /// </summary>
        private double _distance = 2.2965879265091864;
        /// <summary>
        /// 是否是主管的标识，用于绘制两个管道相间的距离
        /// </summary>
        public bool flag = true;
        /// <summary>
        /// 获取标注类型
        /// </summary>
        /// <param name="typeName">标注类型名</param>
        /// <param name="doc">文档</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private DimensionType GetDetailDimensionType(string typeName, Document doc, ref List<Element> elems, ref DimensionType firstElemSymbol, string regStr)
        {
            // Scans every DimensionType and removes non-linear ones from elems in place, stopping
            // at the first whose name equals typeName. Names containing regStr are remembered in
            // firstElemSymbol, and the last such match wins. When an exact match exists it is
            // returned. When only a regStr match exists the result is null. When neither exists,
            // the first remaining linear type is returned as a fallback, so a non-null result does
            // not guarantee the requested name.
            DimensionType markLineType = null;
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            // elems is replaced with a fresh list, so whatever the caller passed by ref is
            // discarded.
            elems = collector.OfClass(typeof(DimensionType)).ToElements().ToList();


            firstElemSymbol = null;
            for (int i = 0; i < elems.Count; i++)
            {
                DimensionType dimType = elems[i] as DimensionType;
                if (dimType != null && dimType.StyleType != DimensionStyleType.Linear)
                {
                    // Removing at i and stepping i back keeps the index on the element that slid
                    // into this slot; only items visited before an early exact-match break are
                    // filtered.
                    elems.RemoveAt(i);
                    i--;
                    continue;
                }
                if (elems[i].Name == typeName)
                {
                    markLineType = elems[i] as DimensionType;
                    break;
                }

                // An empty regStr, as in the second call from GetDimensionTypeByName, turns the
                // substring search off.
                if (!string.IsNullOrEmpty(regStr))
                {
                    if (elems[i].Name.Contains(regStr))
                    {
                        firstElemSymbol = elems[i] as DimensionType;
                    }
                }


            }

            // The fallback runs only when nothing matched by name or by regStr, and after a full
            // pass elems then holds only linear types.
            if (markLineType == null && firstElemSymbol == null)
            {
                foreach (Element x in elems)
                {
                    var item = x as DimensionType;
                    if (item != null)
                    {
                        markLineType = item;
                        break;
                    }
                }
            }
            return markLineType;
        }

        /// <summary>
        /// 通过名字获取标注类型
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DimensionType GetDimensionTypeByName(Document doc)
        {


            // The target name is font, "_", height and "mm", e.g. 仿宋_GB2312 with 3.0 gives
            // 仿宋_GB2312_3mm because a whole double prints without decimals.
            CommonFont commonFont = GetFontSetting();

            string strName = commonFont.Font + "_" + commonFont.FontHeight + "mm";
            string regStr = "LJGD";

            List<Element> elems = null;
            DimensionType firstElemSymbol = null;
            // The first lookup also searches for names containing LJGD so such a type can act as
            // the template when the exact name is missing.
            DimensionType markLineType = GetDetailDimensionType(strName, doc, ref elems, ref firstElemSymbol, regStr);
            // A null or fallback result means no type has the exact name. A new one is duplicated
            // from the LJGD match if there is one, otherwise from the first linear type in elems.
            // With no linear types at all, First throws.
            if (markLineType == null || markLineType.Name != strName)
            {
                if (firstElemSymbol != null)
                {
                    firstElemSymbol.Duplicate(strName);
                }
                else
                {
                    (elems.First() as DimensionType).Duplicate(strName);
                }
            }
            // Looks the type up again by exact name so the newly duplicated type is the one
            // configured below; Duplicate's return value is not used.
            markLineType = GetDetailDimensionType(strName, doc, ref elems, ref firstElemSymbol, string.Empty);
            // Regenerates before writing. Below, double arguments reach the overload that divides
            // by 304.8, turning millimetres into Revit's internal feet (8.0 becomes about 0.026),
            // while int arguments are written unconverted.
            doc.Regenerate();


            //对象捕捉 触发标注点
            SetWidgetParaValue(markLineType, BuiltInParameter.DIM_SNAP_IGNORE, 1);
            //标注跳框
            SetWidgetParaValue(markLineType, BuiltInParameter.DIM_TICK_JUMP_LENGTH, 8.0);
            //交点引动线长度
            SetWidgetParaValue(markLineType, BuiltInParameter.DIM_INTERSECTION_OFFSET, 2.0);
            //对正
            SetWidgetParaValue(markLineType, BuiltInParameter.DIM_PREFIX_SUFFIX, 1);
            //尺寸界线
            SetWidgetParaValue(markLineType, BuiltInParameter.DIM_LEADER_TYPE, 1);
            //尺寸标注线引线
            SetWidgetParaValue(markLineType, BuiltInParameter.DIM_EQ_UNEQ_WITH_USER_TEXT, 1);
            //连续标注引线
            SetWidgetParaValue(markLineType, BuiltInParameter.DIM_STACK_LEADER_LENGTH_PARAM, 0);
            //线宽
            SetWidgetParaValue(markLineType, BuiltInParameter.LINE_PEN, 2);
            //记号线宽
            SetWidgetParaValue(markLineType, BuiltInParameter.DIM_STYLE_TICK_MARK_PEN, 3);
            //标注字体
            SetWidgetParaStr(markLineType, BuiltInParameter.TEXT_FONT, commonFont.Font);
            //文字高度
            SetWidgetParaValue(markLineType, BuiltInParameter.TEXT_SIZE, commonFont.FontHeight);
            //文字背景
            SetWidgetParaValue(markLineType, BuiltInParameter.DIM_TEXT_BACKGROUND, 1);
            //标注记号偏移
            SetWidgetParaValue(markLineType, BuiltInParameter.LEADER_OFFSET_SHEET, commonFont.LeadDistance);
            //尺寸标注线捕捉距离  固定设置为8.0mm
            SetWidgetParaValue(markLineType, BuiltInParameter.DIM_LINE_SNAP_DIST, 8.0);
            //尺寸界线长度
            SetWidgetParaValue(markLineType, BuiltInParameter.DIM_WITNESS_LINE_LENGTH, 1);
            //颜色
            SetWidgetParaValue(markLineType, BuiltInParameter.LINE_COLOR, 65280);


            //标注颜色
            ElementId tagLineStyleId = GetLineStyleIdByName(doc, "GJBZ0.25");
            // GetLineStyleIdByName returns null when no element type name contains the pattern,
            // and the ElementId overload then skips this and the witness-line setting.
            SetWidgetParaValue(markLineType, BuiltInParameter.DIM_LINE_STYLE, tagLineStyleId); //标注线样式


            SetWidgetParaValue(markLineType, BuiltInParameter.DIM_WITNESS_LINE_CONTROL, tagLineStyleId); //尺寸界线控制样式


            return markLineType;

        }

        /// <summary>
        /// 设置标注类型属性
        /// </summary>
        /// <param name="type">标注类型</param>
        /// <param name="bip">属性枚举</param>
        /// <param name="value">属性值</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetWidgetParaStr(DimensionType type, BuiltInParameter bip, string value)
        {
            // A missing or read-only parameter is skipped silently, so a type lacking one setting
            // still receives all the others.
            Parameter para = type.GetParameter(bip);
            if (para == null)
            {
                return;
            }

            if (para.IsReadOnly)
            {
                return;
            }

            para.Set(value);
        }

        /// <summary>
        /// 设置标注类型属性
        /// </summary>
        /// <param name="type">标注类型</param>
        /// <param name="bip">属性枚举</param>
        /// <param name="value">属性值</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetWidgetParaValue(DimensionType type, BuiltInParameter bip, ElementId value)
        {

            // A null value, such as an unfound line style, is treated like a missing parameter and
            // nothing is written.
            Parameter para = type.GetParameter(bip);
            if (para == null || para.IsReadOnly || value == null)
            {
                return;
            }
            para.Set(value);
        }

        /// <summary>
        /// 通过名字获取线样式
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="pattern"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ElementId GetLineStyleIdByName(Document doc, string pattern)
        {
            //线样式
            FilteredElementCollector elems = new FilteredElementCollector(doc);
            // Collects every ElementType, not only line styles, so any type whose name contains
            // the pattern can match; the first in collector order wins.
            elems.OfClass(typeof(Autodesk.Revit.DB.ElementType));
            List<Element> elemsList = elems.ToList();

            ElementId styleLineId = null;
            foreach (Element element in elemsList)
            {
                if (element.Name.Contains(pattern))
                {
                    styleLineId = element.Id;
                    break;
                }


            }
            // Null when no name contains the pattern.
            return styleLineId;
        }

        /// <summary>
        /// 设置标注类型属性
        /// </summary>
        /// <param name="type">标注类型</param>
        /// <param name="bip">属性枚举</param>
        /// <param name="value">属性值</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetWidgetParaValue(DimensionType type, BuiltInParameter bip, double value)
        {
            Parameter para = type.GetParameter(bip);
            if (para == null)
            {
                return;
            }

            if (para.IsReadOnly)
            {
                return;
            }
            // value is taken in millimetres and stored in feet, e.g. 2.0 becomes 2.0 / 304.8 ≈
            // 0.00656.
            para.Set(value / 304.8);
        }

        /// <summary>
        /// 设置标注类型属性
        /// </summary>
        /// <param name="type">标注类型</param>
        /// <param name="bip">属性枚举</param>
        /// <param name="value">属性值</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetWidgetParaValue(DimensionType type, BuiltInParameter bip, int value)
        {
            Parameter para = type.GetParameter(bip);
            if (para == null)
            {
                return;
            }

            if (para.IsReadOnly)
            {
                return;
            }
            // Integer settings such as switches, pens and the colour value are written exactly as
            // given.
            para.Set(value);
        }

        /// <summary>
        /// 按照平行关系分组
        /// </summary>
        /// <param name="doc">文档</param>
        /// <param name="elems">风管集合</param>
        /// <returns>平行集合</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<List<Element>> GetParallel(Document doc, List<Element> elems)
        {
            // lstInt holds the integer ids already placed in a group. It is passed to
            // GetParallel1, which skips them as candidates, and the loop skips them as seeds.
            List<int> lstInt = new List<int>();
            List<List<Element>> result = new List<List<Element>>();
            foreach (Element e in elems)
            {
                // Elements judged risers by RevitToolsHelp.isRiserPiping are never grouped or
                // annotated here.
                if (RevitToolsHelp.isRiserPiping(e))
                {
                    continue;
                }

                if (lstInt.Contains(e.Id.IntegerValue))
                {
                    continue;
                }
                Curve curveA = (e.Location as LocationCurve).Curve;
                LineExtend lineA = new LineExtend(curveA as Line);

                // Returns this element with its parallel neighbours, ordered and cut down to one
                // spacing run by SortParallel.
                List<Element> lst = GetParallel1(doc, e, elems, lstInt);
                // An empty result still makes the element a group of its own, so it is not lost
                // from annotation.
                if (lst.Count == 0)
                {
                    if (!lstInt.Contains(e.Id.IntegerValue))
                    {
                        lstInt.Add(e.Id.IntegerValue);
                        result.Add(new List<Element> { e });
                    }
                    continue;
                }
                // lstInt1 gathers only ids new to this pass, and lst1 keeps each element once; a
                // group that adds no new id is dropped.
                List<int> lstInt1 = new List<int>();
                List<Element> lst1 = new List<Element>();
                foreach (var elem in lst)
                {
                    if (!lstInt.Contains(elem.Id.IntegerValue))
                    {
                        lstInt1.Add(elem.Id.IntegerValue);
                    }
                    if (!lst1.Contains(elem))
                    {
                        lst1.Add(elem);
                    }
                }

                if (lstInt1.Count == 0)
                {
                    continue;
                }

                // New ids are registered only once the group is accepted, so later seeds and
                // candidates skip them.
                lstInt.AddRange(lstInt1);
                result.Add(lst1);
            }

            // Each parallel group is split into runs wherever neighbouring members lie too far
            // apart in plan.
            List<List<Element>> lst2 = new List<List<Element>>();
            foreach (var lstEls in result)
            {
                List<List<Element>> lst3 = PaibuDistore(doc, lstEls);
                if (lst3.Count > 0)
                    lst2.AddRange(lst3);
            }

            // Finally drops multi-element groups whose members all lie on the first member's line.
            lst2 = GetCollinearList(lst2);

            return lst2;
        }

        /// <summary>
        /// 去除共线的集合
        /// </summary>
        /// <param name="lstElement"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<List<Element>> GetCollinearList(List<List<Element>> lstElement)
        {
            List<List<Element>> lstDest = new List<List<Element>>();

            foreach (var lst in lstElement)
            {
                // Single-element groups are always kept, since there is nothing to be collinear
                // with.
                if (lst.Count == 1)
                {
                    lstDest.Add(lst);
                    continue;
                }

                Element elemRef = lst[0];
                Line lineRef = (elemRef.Location as LocationCurve).Curve as Line;

                LineExtend lineFirst = new LineExtend(lineRef);
                // Every line is flattened to Z=0, so elements at different heights on the same
                // plan line count as collinear.
                LineExtend lineFirstZ = new LineExtend(CommonHelp.SetZValue(lineFirst.StartPoint, 0), CommonHelp.SetZValue(lineFirst.EndPoint, 0));
                int countZero = 0;
                for (int p = 1; p < lst.Count; p++)
                {
                    Line crvTemp = (lst[p].Location as LocationCurve).Curve as Line;
                    LineExtend lineSecond = new LineExtend(crvTemp);
                    LineExtend lineSecondZ = new LineExtend(CommonHelp.SetZValue(lineSecond.StartPoint, 0), CommonHelp.SetZValue(lineSecond.EndPoint, 0));
                    double dis = lineFirstZ.GetDistance(lineSecondZ.Line);
                    // A plan distance under 0.01 between a member and the first member counts as
                    // collinear.
                    if (dis < 0.01)
                    {
                        countZero++;
                    }
                }

                // The group is dropped only when every other member is collinear with the first,
                // e.g. a group of 3 needs countZero to reach 2.
                if (countZero == lst.Count - 1)
                {
                    continue;
                }
                lstDest.Add(lst);


            }
            return lstDest;
        }
        /// <summary>
        /// 按照相邻管道之间的距离对平行集合进行分组
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<List<Element>> PaibuDistore(Document doc, List<Element> lst)
        {
            // Splits an ordered list into runs where each consecutive pair's plan distance stays
            // within maxDis; lst must already be in spatial order, as SortParallel produces.
            List<List<Element>> result = new List<List<Element>>();
            List<Element> lst2 = new List<Element>();


            if (lst.Count == 0)
            {
                return result;
            }
            if (lst.Count == 1)
            {
                return new List<List<Element>> { lst };
            }

            // The limit starts from _distance and is tripled when the first element is a Duct, so
            // duct runs tolerate wider spacing.
            double maxDis = _distance;

            if (lst.First() is Duct)
            {
                maxDis *= 3;
            }

            for (int i = 0; i < lst.Count - 1; i++)
            {
                var el1 = lst[i].Location as LocationCurve;
                var el2 = lst[i + 1].Location as LocationCurve;

                LineExtend curveLineRef = new LineExtend(el1.Curve as Line);
                LineExtend curveLine = new LineExtend(el2.Curve as Line);


                // Both lines are flattened to Z=0 so elements at different elevations are compared
                // in plan.
                LineExtend pipeLineRef = new LineExtend(CommonHelp.SetZValue(curveLineRef.StartPoint, 0), CommonHelp.SetZValue(curveLineRef.EndPoint, 0));
                LineExtend pipeLine = new LineExtend(CommonHelp.SetZValue(curveLine.StartPoint, 0), CommonHelp.SetZValue(curveLine.EndPoint, 0));

                // A result of -1 is treated below as a break between runs.
                double distance = pipeLineRef.GetDistance(pipeLine.Line);

                // lst[i] always joins the current run before its gap to lst[i+1] decides whether
                // the run closes.
                lst2.Add(lst[i]);

                // The last pair closes the list: within range the final element joins the run,
                // otherwise it forms its own. E.g. gaps A–B 1.0 and B–C 5.0 against a pipe limit
                // near 2.30 give [[A,B],[C]].
                if (i + 1 == lst.Count - 1)
                {
                    if (distance <= maxDis && distance != -1)
                    {
                        lst2.Add(lst[i + 1]);
                        // The run is copied so that clearing lst2 later cannot empty a stored
                        // group.
                        List<Element> lstInfo = new List<Element>();
                        lstInfo.AddRange(lst2);
                        result.Add(lstInfo);
                        break;
                    }
                    else
                    {
                        List<Element> lstInfo = new List<Element>();
                        lstInfo.AddRange(lst2);
                        result.Add(lstInfo);
                        result.Add(new List<Element>() { lst[i + 1] });
                        break;
                    }
                }

                if (distance <= maxDis && distance != -1)
                {
                    continue;
                }

                // Gap too wide or -1: the current run is stored as a copy and a fresh run starts
                // with the next element.
                List<Element> lstInfo1 = new List<Element>();
                lstInfo1.AddRange(lst2);
                result.Add(lstInfo1);
                lst2.Clear();


            }
            return result;

        }

        /// <summary>
        /// 函数描述：设置对象的关系
        /// </summary>
        /// <param name="startPoint"></param>
        /// <param name="endPoint"></param>
        /// <param name="basePoint"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetAttenRelation(ref XYZ startPoint, ref XYZ endPoint, XYZ basePoint)
        {
            // Swaps the points when the start is farther from basePoint, so afterwards startPoint
            // is the endpoint nearest basePoint; equal distances keep the original order.
            double disStart = startPoint.DistanceTo(basePoint);
            double disEnd = endPoint.DistanceTo(basePoint);
            XYZ temPoint = null;
            if (disStart > disEnd)
            {
                temPoint = startPoint;
                startPoint = endPoint;
                endPoint = temPoint;
            }
        }

        /// <summary>
        /// 描述:标准引线和标注对齐方式
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="hyLine"></param>
        /// <param name="basePoint"></param>
        /// <param name="tagType"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetAlignStyle(IndependentTag tag, LineExtend hyLine, XYZ basePoint, string tagType)
        {
            //获取文档
            Document doc = tag.Document;

            // Orders the endpoints so the start is the one nearest basePoint, making start and end
            // alignment relative to that point.
            XYZ startPt = hyLine.StartPoint;
            XYZ endPt = hyLine.EndPoint;
            SetAttenRelation(ref startPt, ref endPt, basePoint);
            // The tag head is projected onto the line so the move vector runs along it.
            XYZ headPt = hyLine.GetProject(tag.TagHeadPosition);
            MarkOperation mark = new MarkOperation();
            double tagWidth = 0;
            double tagHeight = 0;
            string str = tag.TagText;

            // Measures the tag text in millimetres on a temporary text note, then LogicHelp
            // adjusts the width for the Revit version.
            mark.GetTagTextWidthAndHeight(str, doc, ref tagWidth, ref tagHeight);
            tagWidth = LogicHelp.GetWidthByRevitVersion(doc, tagWidth);
            // The pattern matches one or more '(' directly followed by ')'. A single match takes
            // 60 off the width, and several matches take 120 each, e.g. two matches remove 240.
            string strBracket = @"\(+\)";
            var matches = System.Text.RegularExpressions.Regex.Matches(str, strBracket);
            if (matches.Count <= 1)
            {
                tagWidth -= matches.Count * 60;
            }
            else
            {
                tagWidth -= System.Text.RegularExpressions.Regex.Matches(str, strBracket).Count * 120;
            }
            //标注移动方向
            LJRotateFamilyInstance ljIn = new LJRotateFamilyInstance();
            XYZ tmpDir = null;
            var result = GetFontSetting();
            // The base offset is minus half the width turned from millimetres into feet, since
            // 609.6 is twice 304.8.
            double offsetY = -tagWidth / 609.6;
            // GetFontSetting as shown always returns 中点对齐, so the middle branch, with no extra
            // offset, is the one taken.
            switch (result.Align)
            {
                case "起点对齐":
                    tmpDir = startPt.Subtract(headPt);
                    // Start alignment adds the GetRotaHeight distance in feet, scaled by view
                    // scale over 100, e.g. a vertical tag at 1:100 adds 110 / 304.8.
                    offsetY += GetRotaHeight(tagType, "起点对齐") / 304.8 * doc.ActiveView.Scale / 100;
                    break;
                case "中点对齐":
                    XYZ midPt = (startPt.Add(endPt)) / 2;
                    tmpDir = midPt.Subtract(headPt);
                    // Middle alignment moves the head straight onto the midpoint and discards the
                    // width-based offset.
                    offsetY = 0;
                    break;
                case "终点对齐":
                    tmpDir = endPt.Subtract(headPt);
                    // End alignment uses the end point, e.g. a horizontal tag at 1:200 adds 170 /
                    // 304.8 × 2.
                    offsetY += GetRotaHeight(tagType, "终点对齐") / 304.8 * doc.ActiveView.Scale / 100;
                    break;
                default:
                    XYZ midPoint = (startPt.Add(endPt)) / 2;
                    tmpDir = midPoint.Subtract(headPt);
                    offsetY = 0;
                    break;
            }
            // The first move puts the tag head on the chosen point. The second slides it along the
            // same direction by offsetY, moving it back toward where it came from when offsetY is
            // negative.
            ljIn.MoveElement(tmpDir, tag);
            ljIn.MoveElement(tmpDir.Normalize() * offsetY, tag);
        }

        /// <summary>
        /// 函数描述：获取距离
        /// </summary>
        /// <param name="type"></param>
        /// <param name="stype"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private double GetRotaHeight(string type, string stype)
        {
            // Returns a millimetre distance per tag orientation and alignment; any orientation not
            // listed, or any other alignment, gives 0.
            double dis = 0;
            switch (type)
            {
                case public_names.Mark_regROrient_vertical:
                    if (stype == "起点对齐")
                    {
                        dis = 110;
                    }
                    else if (stype == "终点对齐")
                    {
                        dis = 140;
                    }

                    break;
                case public_names.Mark_regROrient_incline:
                    if (stype == "起点对齐")
                    {
                        dis = 50;
                    }
                    else if (stype == "终点对齐")
                    {
                        dis = 110;
                    }

                    break;
                case public_names.Mark_regROrient_incline45:
                    if (stype == "起点对齐")
                    {
                        dis = 50;
                    }
                    else if (stype == "终点对齐")
                    {
                        dis = 170;
                    }

                    break;
                case public_names.Mark_regROrient_horizontal:
                    if (stype == "起点对齐")
                    {
                        dis = 135;
                    }
                    else if (stype == "终点对齐")
                    {
                        dis = 170;
                    }

                    break;
            }
            return dis;
        }

        /// <summary>
        /// 根据主管进行分组
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="elems"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<Element> GetParallel(Document doc, Element elem, List<int> lstInt, List<Element> elems)
        {
            // Collects ungrouped, non-riser elements whose plan line lies closer to elem's plan
            // line than the candidate's own GetWeightOrDiameter value. elem itself is not
            // excluded.
            List<Element> result = new List<Element>();

            LocationCurve lcaur = elem.Location as LocationCurve;
            Curve crv = lcaur.Curve;
            LineExtend lineA = new LineExtend(crv as Line);
            LineExtend lineZ = new LineExtend(CommonHelp.SetZValue(lineA.StartPoint, 0), CommonHelp.SetZValue(lineA.EndPoint, 0));

            foreach (Element e in elems)
            {
                if (RevitToolsHelp.isRiserPiping(e))
                {
                    continue;
                }

                if (lstInt.Contains(e.Id.IntegerValue))
                {
                    continue;
                }


                // The threshold is read through a Duct wrapper, so the comparison uses whatever
                // GetWeightOrDiameter reports for this candidate.
                var p = new PipeExtend<Duct>(e as Duct);
                double val = p.GetWeightOrDiameter();
                Curve crvTemp = (e.Location as LocationCurve).Curve;
                LineExtend lineFirst = new LineExtend(crvTemp as Line);
                LineExtend lineFirstZ = new LineExtend(CommonHelp.SetZValue(lineFirst.StartPoint, 0), CommonHelp.SetZValue(lineFirst.EndPoint, 0));

                if (lineFirstZ == null || lineFirstZ.Line == null || lineZ == null || lineZ.Line == null)
                {
                    continue;
                }

                double dis = lineFirstZ.GetDistance(lineZ.Line);
                // -1 from GetDistance skips the candidate.
                if (dis == -1)
                {
                    continue;
                }

                // E.g. a candidate 0.5 from elem in plan with a size value of 0.8 is added, while
                // one 1.0 away is not.
                if (dis < val)
                {
                    result.Add(e);
                }
            }



            return result;
        }

        /// <summary>
        /// 获取平行的风管或者管道
        /// </summary>
        /// <param name="elem">当前的管道或者风管</param>
        /// <param name="elems"></param>
        /// <returns></returns>
        /// 
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<Element> GetParallel1(Document doc, Element elem, List<Element> elems, List<int> lstInt)
        {
            // Builds a plan rectangle around elem and keeps the parallel elements whose midpoints
            // fall inside it.
            LocationCurve lcaur = elem.Location as LocationCurve;
            Curve crv = lcaur.Curve;
            LineExtend lineA = new LineExtend(crv as Line);

            //将a的最大范围取出来
            XYZ dd = (lineA.EndPoint - lineA.StartPoint).Normalize();
            // dd and dd1 are opposite unit directions along elem. Points _distance/2 either way
            // from its midpoint give a short segment centred on elem.
            XYZ dd1 = (lineA.StartPoint - lineA.EndPoint).Normalize();
            XYZ aPoint1 = (lineA.StartPoint + lineA.EndPoint) / 2;

            XYZ tmp1 = aPoint1 + dd * _distance / 2.0;
            XYZ tmp2 = aPoint1 + dd1 * _distance / 2.0;
            var aPoints = new List<XYZ> { tmp1, tmp2 };
            IList<XYZ> outputList = new List<XYZ>();
            IList<XYZ> basePoints = new List<XYZ>();
            // That segment is offset both ways by _extendDis through CommonHelp.OffsetCurve, and
            // the four resulting points are the rectangle corners.
            CommonHelp.OffsetCurve(aPoints, _extendDis, out outputList);
            CommonHelp.OffsetCurve(aPoints, -_extendDis, out basePoints);

            var spolyLines = new List<XYZ>();
            spolyLines.AddRange(outputList.ToList());
            spolyLines.AddRange(basePoints.ToList());
            var curveLoops = new List<Curve>();
            // Edges join corners 0–1, 2–3, 0–2 and 3–1, all at Z=0, closing the quadrilateral used
            // for the point-in-polygon test.
            var tmpCurves1 = Line.CreateBound(CommonHelp.SetZValue(spolyLines[0], 0), CommonHelp.SetZValue(spolyLines[1], 0));
            var tmpCurves2 = Line.CreateBound(CommonHelp.SetZValue(spolyLines[2], 0), CommonHelp.SetZValue(spolyLines[3], 0));
            var tmpCurves3 = Line.CreateBound(CommonHelp.SetZValue(spolyLines[0], 0), CommonHelp.SetZValue(spolyLines[2], 0));
            var tmpCurves4 = Line.CreateBound(CommonHelp.SetZValue(spolyLines[3], 0), CommonHelp.SetZValue(spolyLines[1], 0));
            curveLoops.Add(tmpCurves1); curveLoops.Add(tmpCurves2); curveLoops.Add(tmpCurves3); curveLoops.Add(tmpCurves4);
            List<Element> elems1 = new List<Element>();
            // elem always heads the candidate list, ahead of any neighbour.
            elems1.Add(elem);
            foreach (Element e in elems)
            {
                if (e.Id.IntegerValue == elem.Id.IntegerValue)
                {
                    continue;
                }

                if (RevitToolsHelp.isRiserPiping(e))
                {
                    continue;
                }

                Curve creTemp = (e.Location as LocationCurve).Curve;
                LineExtend lineTemp = new LineExtend(creTemp as Line);
                // With flag set, candidates shorter than _distance are ignored, so short pieces do
                // not join a group.
                if (flag)
                {
                    if (lineTemp.StartPoint.DistanceTo(lineTemp.EndPoint) < _distance)
                    {
                        continue;
                    }
                }






                XYZ midCenter = (lineTemp.StartPoint + lineTemp.EndPoint) / 2;

                if (midCenter == null)
                {
                    continue;
                }
                XYZ midCenter1 = CommonHelp.SetZValue(midCenter, 0);
                // The midpoint is flattened to Z=0 to match the rectangle, and -1 from
                // PointInPloygon means outside.
                if (XYZUtilityMethod.PointInPloygon(curveLoops, midCenter1) == -1)
                {
                    continue;
                }
                if (lstInt.Contains(e.Id.IntegerValue))
                {
                    continue;
                }
                Curve crv1 = (e.Location as LocationCurve).Curve;
                LineExtend lineA1 = new LineExtend(crv1 as Line);

                // Only lines parallel to elem within a 0.0001 tolerance are kept.
                if (lineA1.IsParallel(lineA.Line, 0.0001))
                {
                    elems1.Add(e);

                }
            }
            // SortParallel orders the set and returns only the spacing run holding its first
            // remaining element, normally elem.
            return SortParallel(elems1);
        }

        /// <summary>
        /// 技术描述:去除共线还有一个管道长度很小的随意添加元素
        /// </summary>
        /// <param name="lst"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<Element> RemoveCollinear(List<Element> lst)
        {
            // A single element is returned unchanged.
            if (lst.Count == 1) return lst;
            List<Element> tmpElems = new List<Element>();
            tmpElems.AddRange(lst);
            List<Element> removeElems = new List<Element>();
            // Every ordered pair is compared; when one line lies on the other, the shorter one, or
            // item1 when item is not strictly shorter, is marked for removal.
            foreach (var item in lst)
            {
                LocationCurve tmpLr = item.Location as LocationCurve;
                Line tmpLine = tmpLr.Curve as Line;
                LineExtend tmpPxTmp = new LineExtend(tmpLine);
                foreach (var item1 in tmpElems)
                {
                    if (item.Id.IntegerValue == item1.Id.IntegerValue)
                    {
                        continue;
                    }


                    LocationCurve tmpLr1 = item1.Location as LocationCurve;
                    Line tmpLine1 = tmpLr1.Curve as Line;
                    if (tmpPxTmp.IsLineOnLine(tmpLine1))
                    {
                        Element tmpElem = tmpLine.Length < tmpLine1.Length ? item : item1;
                        removeElems.Add(tmpElem);
                    }
                }
            }
            // Keeps input order and drops each element whose id was marked, however many times.
            List<Element> res = new List<Element>();
            foreach (var item in lst)
            {
                bool bl = true;
                foreach (var item1 in removeElems)
                {
                    if (item.Id.IntegerValue == item1.Id.IntegerValue) bl = false;
                }
                if (bl) res.Add(item);
            }
            return res;
        }

        /// <summary>
        /// 技术描述:通过顶点坐标集合求出最远两点
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<XYZ> GetFarestTwoPoints(List<XYZ> points)
        {
            // Tries all pairs and keeps the first pair at the strictly largest distance. With
            // fewer than two points, or all points equal, both results are XYZ.Zero. E.g. (0,0,0),
            // (3,0,0), (0,4,0) gives (3,0,0) and (0,4,0), 5 apart.
            List<XYZ> result = new List<XYZ>();
            double dis = 0.0;
            XYZ start = XYZ.Zero;
            XYZ end = XYZ.Zero;
            for (int i = 0; i < points.Count - 1; i++)
            {
                for (int j = i + 1; j < points.Count; j++)
                {
                    if (points[i].DistanceTo(points[j]) > dis)
                    {
                        dis = points[i].DistanceTo(points[j]);
                        start = points[i];
                        end = points[j];
                    }
                }
            }
            result.Add(start);
            result.Add(end);
            return result;
        }

        /// <summary>
        /// 排布之间的最大距离
        /// </summary>
        /// <param name="lst"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<List<Element>> PaibuDistore1(List<Element> lst, double maxDis)
        {

            // Same splitting as PaibuDistore, but the base limit comes from the caller instead of
            // _distance.
            List<List<Element>> result = new List<List<Element>>();
            List<Element> lst2 = new List<Element>();


            if (lst.Count == 0)
            {
                return result;
            }
            if (lst.Count == 1)
            {
                return new List<List<Element>> { lst };
            }

            // Ducts still get three times the given limit.
            if (lst.First() is Duct)
            {
                maxDis *= 3;
            }

            for (int i = 0; i < lst.Count - 1; i++)
            {
                var el1 = lst[i].Location as LocationCurve;
                var el2 = lst[i + 1].Location as LocationCurve;

                LineExtend curveLineRef = new LineExtend(el1.Curve as Line);
                LineExtend curveLine = new LineExtend(el2.Curve as Line);


                // Lines are flattened to Z=0 so spacing is measured in plan.
                LineExtend pipeLineRef = new LineExtend(CommonHelp.SetZValue(curveLineRef.StartPoint, 0), CommonHelp.SetZValue(curveLineRef.EndPoint, 0));
                LineExtend pipeLine = new LineExtend(CommonHelp.SetZValue(curveLine.StartPoint, 0), CommonHelp.SetZValue(curveLine.EndPoint, 0));

                double distance = pipeLineRef.GetDistance(pipeLine.Line);

                lst2.Add(lst[i]);

                // The final pair either joins the last element to the run or stores it as a run of
                // its own.
                if (i + 1 == lst.Count - 1)
                {
                    if (distance <= maxDis && distance != -1)
                    {
                        lst2.Add(lst[i + 1]);
                        List<Element> lstInfo = new List<Element>();
                        lstInfo.AddRange(lst2);
                        result.Add(lstInfo);
                        break;
                    }
                    else
                    {
                        List<Element> lstInfo = new List<Element>();
                        lstInfo.AddRange(lst2);
                        result.Add(lstInfo);
                        result.Add(new List<Element>() { lst[i + 1] });
                        break;
                    }
                }

                if (distance <= maxDis && distance != -1)
                {
                    continue;
                }

                // A wide gap or -1 closes the current run as a copy before lst2 is cleared for the
                // next one.
                List<Element> lstInfo1 = new List<Element>();
                lstInfo1.AddRange(lst2);
                result.Add(lstInfo1);
                lst2.Clear();


            }
            return result;

        }
        /// <summary>
        /// Offset used by GetParallel1 to push the search rectangle out on each side of the
        /// element.
        /// </summary>
        private double _extendDis = 32808.395669291334;

        /// <summary>
        /// 技术描述:对集合进行排序
        /// </summary>
        /// <param name="lst"></param>
        /// <param name="bl">用于区分横管与竖管挂钩的方向，横管与竖管的挂钩是相反的</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<Element> SortParallel(List<Element> lst, bool bl = false)
        {
            // Overlapping collinear pieces are cut down first, so each line appears once.
            lst = RemoveCollinear(lst);

            // Zero or one element needs no ordering.
            if (lst.Count <= 1) return lst;
            List<XYZ> tmps = new List<XYZ>();

            LocationCurve firstLc = (lst[0].Location as LocationCurve);
            Line firstL = firstLc.Curve as Line;

            // The first element's midpoint is projected onto every element's unbounded plan line,
            // giving one point per line across the bundle.
            XYZ midCenter = (firstL.GetEndPoint(0) + firstL.GetEndPoint(1)) / 2;
            foreach (var item in lst)
            {
                LocationCurve lrT = item.Location as LocationCurve;
                LineExtend tmpLine = new LineExtend(CommonHelp.SetZValue(lrT.Curve.GetEndPoint(0), 0), CommonHelp.SetZValue(lrT.Curve.GetEndPoint(1), 0));
                tmpLine.MakeUnBound();
                XYZ pt = tmpLine.GetProject(midCenter);
                tmps.Add(pt);
            }
            //求出集合最远两点
            List<XYZ> pts = GetFarestTwoPoints(tmps);
            // The two farthest projections mark the outermost lines, and the one with the larger Y
            // becomes startPoint.
            XYZ startPoint = pts[0];
            XYZ endPoint = pts[1];
            if (pts[0].Y < pts[1].Y)

            {
                startPoint = pts[1];
                endPoint = pts[0];
            }

            XYZ dd = (startPoint - endPoint).Normalize();



            // bl makes the opposite outer line the starting side.
            if (bl)
            {
                startPoint = endPoint;
                dd = -dd;
            }
            // The head is the first element whose plan line passes through startPoint, tested as
            // the segment from its start point to startPoint being parallel to it. It defaults to
            // lst[0].
            Element headE = lst[0];
            foreach (var item in lst)
            {
                LocationCurve lrT = item.Location as LocationCurve;
                LineExtend l1 = new LineExtend(CommonHelp.SetZValue(lrT.Curve.GetEndPoint(0), 0), CommonHelp.SetZValue(lrT.Curve.GetEndPoint(1), 0));
                LineExtend l2 = new LineExtend(CommonHelp.SetZValue(lrT.Curve.GetEndPoint(0), 0), startPoint);
                if (l2.IsParallel(l1.Line, 0.0001))
                {
                    headE = item;
                    break;
                }
            }

            // Greedy chain: starting at the head, each step appends the not-yet-added element
            // whose plan line is nearest the last added line, until every element is placed.
            List<Element> resElems = new List<Element>();
            resElems.Add(headE);

            foreach (var item1 in lst)
            {
                LocationCurve lr1 = resElems.Last().Location as LocationCurve;
                LineExtend line1 = new LineExtend(CommonHelp.SetZValue(lr1.Curve.GetEndPoint(0), 0), CommonHelp.SetZValue(lr1.Curve.GetEndPoint(1), 0));
                XYZ pt1 = line1.GetProject(startPoint);
                Element tmpElem = item1;
                var min = double.MaxValue;
                foreach (var item2 in lst)
                {
                    if (resElems.Contains(item2))
                    {
                        continue;
                    }
                    Element tmp = item2;
                    LocationCurve lr2 = tmp.Location as LocationCurve;
                    LineExtend line2 = new LineExtend(CommonHelp.SetZValue(lr2.Curve.GetEndPoint(0), 0), CommonHelp.SetZValue(lr2.Curve.GetEndPoint(1), 0));


                    var dis = line1.GetDistance(line2.Line);
                    if (dis < min)
                    {
                        min = dis;
                        tmpElem = item2;
                    }

                }
                resElems.Add(tmpElem);
                // Stops once the chain holds as many elements as lst, since a pass that finds no
                // remaining element re-adds item1.
                if (resElems.Count == lst.Count)
                {
                    break;
                }
            }

            // The chain is split into spacing runs with a fixed base limit, tripled for ducts, and
            // the run holding lst[0] is returned; resElems is returned only when no run holds it.
            List<List<Element>> result2 = PaibuDistore1(resElems, 1.6420603674540681);
            var eltemp = lst[0];
            foreach (var item in result2)
            {
                foreach (var item2 in item)
                {
                    if (item2.Id.IntegerValue == eltemp.Id.IntegerValue)
                    {
                        return item;
                    }
                }
            }




            return resElems;
        }

        /// <summary>
        /// 通过主管进行分组
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="elems"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<List<Element>> GetParallelDuct(Document doc, List<Element> elems)
        {
            // Same seeding loop as the first GetParallel overload, but neighbours come from the
            // size-based GetParallel, and groups are returned without spacing splits or collinear
            // filtering.
            List<int> lstInt = new List<int>();
            List<List<Element>> result = new List<List<Element>>();
            foreach (Element e in elems)
            {
                if (RevitToolsHelp.isRiserPiping(e))
                {
                    continue;
                }

                if (lstInt.Contains(e.Id.IntegerValue))
                {
                    continue;
                }

                // Candidates already in lstInt are skipped inside the call, so each accepted group
                // holds only newly grouped elements.
                List<Element> lst = GetParallel(doc, e, lstInt, elems);
                if (lst.Count == 0)
                {
                    if (!lstInt.Contains(e.Id.IntegerValue))
                    {
                        lstInt.Add(e.Id.IntegerValue);
                        result.Add(new List<Element> { e });
                    }
                    continue;
                }
                List<int> lstInt1 = new List<int>();
                List<Element> lst1 = new List<Element>();
                foreach (var elem in lst)
                {
                    if (!lstInt.Contains(elem.Id.IntegerValue))
                    {
                        lstInt1.Add(elem.Id.IntegerValue);
                    }
                    if (!lst1.Contains(elem))
                    {
                        lst1.Add(elem);
                    }
                }

                if (lstInt1.Count == 0)
                {
                    continue;
                }

                lstInt.AddRange(lstInt1);
                result.Add(lst1);
            }

            return result;
        }


        /// <summary>
        /// 获取字体的高度和宽度
        /// </summary>
        /// <param name="tagText">tag的文本</param>
        /// <param name="doc">文档</param>
        /// <param name="width">文字的宽度</param>
        /// <param name="height">文字的高度</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TextNote GetTagTextWidthAndHeight(string tagText, Document doc, ref double width, ref double height)
        {

            // Creates a throwaway text note inside a SubTransaction and rolls it back after
            // measuring, so the model keeps no note. A SubTransaction can only start inside an
            // open Transaction.
            SubTransaction subTrans = new SubTransaction(doc);
            TextNote textNote = null;
            try
            {
                subTrans.Start();
                XYZ pos = new XYZ(0, 0, 0);
                TextNoteType textNoteType = GetSpecialTextNodeType(doc);
                textNote = RevitVersionExtension.CreatTextNote(doc, tagText, pos, textNoteType);
                // Regeneration is needed so the note's size reflects its text before it is read.
                doc.Regenerate();

                double scale = doc.ActiveView.Scale * 304.8;

                // Width is turned from feet into millimetres. Height is Height × view scale ×
                // 304.8 plus a 10 percent margin, e.g. 0.01 at 1:100 gives about 335.
                width = RevitVersionExtension.GetTextNoteWidth(doc, textNote) * 304.8;
                height = textNote.Height * scale * 1.1;
                subTrans.RollBack();
            }

            catch (Exception ex)
            {
                // Any failure rolls back a started subtransaction and swallows the exception,
                // leaving width and height at the values the caller passed in.
                string mes = ex.Message;
                if (subTrans != null && subTrans.GetStatus() == TransactionStatus.Started)
                {
                    subTrans.RollBack();
                }
            }
            // Null when note creation itself threw.
            return textNote;
        }

        /// <summary>
        /// 获取系统默认参数
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static CommonFont GetFontSetting()
        {
            // Returns the same fixed values on every call, so the type names, fonts and alignment
            // built from it never vary.
            CommonFont commonFont = new CommonFont();

            commonFont.Font = "仿宋_GB2312";
            commonFont.FontHeight = 3.0;
            commonFont.FontGWRotia = 0.7;
            commonFont.Align = "中点对齐";
            commonFont.LeadRotia = 1.1;
            commonFont.Presice = "0.05";
            commonFont.LeadDistance = 2;
            commonFont.TubeDistance = 2.0;

            return commonFont;

        }



        /// <summary>
        /// 样式调整  通过text的名字在文档中查找指定的文本类型
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        /// 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TextNoteType GetSpecialTextNodeType(Document doc)
        {

            // Looks for a text type with the same font-and-height name as the dimension type.
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            ICollection<Element> textCols = collector.OfClass(typeof(TextNoteType)).ToElements();

            TextNoteType result = null;
            CommonFont commonFont = GetFontSetting();
            string strName = commonFont.Font + "_" + commonFont.FontHeight + "mm";
            foreach (var element in textCols)
            {
                if (element.Name.Equals(strName))
                {
                    result = element as TextNoteType;
                    break;
                }
            }

            // Parameters are reapplied in both branches, so an existing type with that name is
            // reset to the fixed settings.
            if (result == null)
            {
                // Duplicates the first text type in the document under the target name, so the
                // document must hold at least one TextNoteType.
                result = (textCols.First() as TextNoteType).Duplicate(strName) as TextNoteType;
                SetTypeParameter(result, commonFont);
            }
            else
            {
                SetTypeParameter(result, commonFont);
            }

            return result;
        }

        /// <summary>
        /// 设置类型属性
        /// </summary>
        /// <param name="tnt"></param>
        /// <param name="common"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetTypeParameter(TextNoteType tnt, CommonFont common)
        {

            tnt.get_Parameter(BuiltInParameter.TEXT_FONT).Set(common.Font);
            // Height is given in millimetres and stored in feet, 3.0 / 304.8, while the width
            // factor 0.7 is written unconverted.
            tnt.get_Parameter(BuiltInParameter.TEXT_SIZE).Set(common.FontHeight / 304.8);
            tnt.get_Parameter(BuiltInParameter.TEXT_WIDTH_SCALE).Set(common.FontGWRotia);
            tnt.get_Parameter(BuiltInParameter.TEXT_BACKGROUND).Set(1);
        }

        /// <summary>
        /// 函数描述：获取风管标注的文本的长度和高度
        /// </summary>
        /// <param name="strText"></param>
        /// <param name="doc"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<double> GetCreatTagLength(string strText, Document doc)
        {
            CommonFont result = new CommonFont();
            double height = 0;
            double width = 0;
            // Measures on the temporary text note; width and height come back in millimetres.
            GetTagTextWidthAndHeight(strText, doc, ref width, ref height);
            // Both are converted to feet and the height is scaled by 0.8, e.g. 300 mm by 50 mm
            // gives about 0.984 and 0.131.
            return new List<double> { width / 304.8, height / 304.8 * 0.8 };
        }
    }

   
}
