/*
 * Collects Revit extension helpers. Many of them pass a call straight through to the Revit API;
 * one larger routine moves dimension text clear of neighbouring segment text, columns and walls.
 * That routine starts in ResetDimTextPos, which turns the dimension type's text size into a
 * model-space height and width, rescales them by font in AdjustDimParam, then hands off to
 * ResetMultiSegDimText or ResetSingleDimText. Both of those pass a candidate text point through
 * CoveredConflict, which collects nearby elements and nudges the point with MoveTextSize for
 * columns or MovePos for walls. Other groups cover connectors and MEP categories, text notes,
 * selection, pipe routing preferences, vectors and rebar. Calls that change the document need an
 * open transaction from the caller.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using System.Reflection;
using Autodesk.Revit.DB.Mechanical;
using System.IO;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace JalleNia.CloudFamily.RevitAPI2016
{
    /// <summary>
    /// Extension methods using Revit 2019 method overrides
    /// </summary>
    public static partial class RevitVersionExtension
    {
        #region Revit2016
        /// <summary>
        /// 角度回路公差
        /// </summary>
        public static double AngleEqualTol = 0.03490658503988659;

        #region Revit2016之前版本
        /// <summary>
        /// 获取视图名称
        /// </summary>
        /// <param name="view">视图</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetViewName(this View view)
        {
            return view.Name;
        }

        /// <summary>
        /// 创建2016及其以后的草绘平面
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SketchPlane CreatSketchPlane(this Document doc, Plane plane)
        {
            SketchPlane sketchPlane = null;
            // Creates the sketch plane from the given Plane as a new element in doc, so this call
            // needs an open transaction.
            sketchPlane = SketchPlane.Create(doc, plane);
            return sketchPlane;
        }

        /// <summary>
        /// 获取Revit窗口范围
        /// </summary>
        /// <param name="view"></param>
        /// <param name="left"></param>
        /// <param name="top"></param>
        /// <param name="right"></param>
        /// <param name="bottom"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetRevitWndRectangle(UIView view, ref int left, ref int top, ref int right, ref int bottom)
        {
            // GetWindowRectangle reports the view window's extent in screen coordinates. The four
            // edges are copied into the ref parameters so callers get plain integers.
            Autodesk.Revit.DB.Rectangle rectangle = view.GetWindowRectangle();
            left = rectangle.Left;
            top = rectangle.Top;
            right = rectangle.Right;
            bottom = rectangle.Bottom;
        }
        #endregion

        #region  Revit2018
        /// <summary>
        /// 按照名称获取族参数
        /// </summary>
        /// <param name="elem">图元</param>
        /// <param name="paramName">参数名称</param>
        /// <returns>趋势参数</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Parameter GetParameter(this Element elem, string paramName)
        {
            Parameter param = null;
            // LookupParameter matches on the parameter's visible name and returns null when
            // nothing matches. When several parameters share a name, only one of them is returned.
            param = elem.LookupParameter(paramName);
            return param;
        }

        /// <summary>
        /// 按照内置参数获取族参数
        /// </summary>
        /// <param name="elem">图元</param>
        /// <param name="parameterId">趋势参数id</param>
        /// <returns>趋势参数</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Parameter GetParameter(this Element elem, BuiltInParameter parameterId)
        {
            // Looks up a built-in parameter; the result is null when the element does not carry
            // it.
            return elem.get_Parameter(parameterId);
        }

        /// <summary>
        /// 按照项目参数或者共享参数definition获取族参数
        /// </summary>
        /// <param name="elem">图元</param>
        /// <param name="definition">项目参数的definition或者共享参数的Definition</param>
        /// <returns>趋势参数</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Parameter GetParameter(this Element elem, Definition definition)
        {
            // Finds the parameter bound to this definition, which works for both project and
            // shared parameters; null when the element has none.
            return elem.get_Parameter(definition);
        }

        /// <summary>
        /// 按照共享参数id获取族参数
        /// </summary>
        /// <param name="elem">图元</param>
        /// <param name="guid">共享参数id</param>
        /// <returns>趋势参数</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Parameter GetParameter(this Element elem, Guid guid)
        {
            // Looks up a shared parameter by its GUID; null when the element does not have it.
            return elem.get_Parameter(guid);
        }
        #endregion

        #region Revit2019

        /// <summary>
        /// 重置标注的字符位置
        /// </summary>
        /// <param name="dimBeReset">待重置的标注</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ResetDimTextPos(this Dimension dimBeReset)
        {
            // Takes the document's active view, so the scale comes from whichever view is active,
            // which may differ from the view that holds the dimension.
            View view = dimBeReset.Document.ActiveView;
            ResetDimTextPos(dimBeReset, view);
        }

        /// <summary>
        /// 重置标注的字符位置
        /// </summary>
        /// <param name="dimBeReset">待重置的标注</param>
        /// <param name="view">标注所在的视图</param>
        /// <param name="dViewScale">视图的标注比例</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ResetDimTextPos(Dimension dimBeReset, View view, double dViewScale = 0)
        {
            // Only straight dimensions are handled. Any dimension whose curve is not a Line, such
            // as an arc or angular one, is left untouched.
            if (dimBeReset.Curve.GetType() != typeof(Line))
            {
                return;
            }

            // The dimension type supplies text size, width factor and font; every later size is
            // derived from these three values.
            DimensionType dimType = dimBeReset.DimensionType;
            // A scale of 0 means none was given, so the view's own scale is used; for example, a
            // 1:100 view gives 100.
            if (dViewScale.Equals(0))
                dViewScale = view.Scale;      //视图比例

            #region 创建台阶式标注后重置文本位置
            // Width factor of the type's text, for example 0.7. It is multiplied with the scaled
            // height below to get a per-character width.
            double dOffSet = dimType.get_Parameter(BuiltInParameter.TEXT_WIDTH_SCALE).AsDouble();             //宽度系数
            // Text size is stored in paper feet, so multiplying it by the scale gives the
            // model-space height. For example, 2.5 mm is about 0.0082 ft, and times 100 that is
            // about 0.82 ft.
            double dHeight = dimType.get_Parameter(BuiltInParameter.TEXT_SIZE).AsDouble() * dViewScale;   //单位英尺     
            // With a width factor of 0.7, a height of 0.82 ft gives a width of about 0.574 ft
            // before the font adjustment.
            double dWidth = dHeight * dOffSet;
            double dWeight = 0.62;             // 调整字符位置时的宽度修正系数

            //根据字型确定重置系数
            string sVal = dimType.get_Parameter(BuiltInParameter.TEXT_FONT).AsString();
            // Rescales height and width according to the font name. In the default branch, the
            // example above becomes a height of 0.82 ft and a width of about 0.459 ft.
            AdjustDimParam(sVal, ref dHeight, ref dWidth);
            #endregion

            //2个以上段标注，恢复到系统标注
            if (dimBeReset.Segments.Size > 1)
            {
                // With more than one segment, each segment's text is placed on its own, taking the
                // already placed neighbours into account.
                ResetMultiSegDimText(dimBeReset, dHeight, dWidth, dWeight, view);
            }
            //2个以下段标注，恢复到系统标注
            else if (dimBeReset.Segments.Size < 2)
            {
                // A single segment adjusts the dimension's own TextPosition. This condition is
                // always true once the first branch fails, so it works as a plain else.
                ResetSingleDimText(dimBeReset, dHeight, dWidth, dWeight, view);
            }
        }

        /// <summary>
        /// 重置段数大于1的标注
        /// </summary>
        /// <param name="dimBeReset">待重置标注信息</param>
        /// <param name="dHeight">重写前的字体高度</param>
        /// <param name="dWidth">重写前的字体宽度</param>
        /// <param name="dWeight">调整字符位置时的宽度修正系数</param>
        /// <param name="view">待修改标注范围的视图</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ResetMultiSegDimText(Dimension dimBeReset, double dHeight, double dWidth, double dWeight, View view)
        {
            // Repeats the caller's checks so the method can be called directly. A single-segment
            // or curved dimension returns without any change.
            if (dimBeReset.Curve.GetType() != typeof(Line) || dimBeReset.Segments.Size < 2)
            {
                return;
            }

            #region 表面标注外观调整参数

            // Extra clearance added when text is pushed sideways. It stays 0 when the type has no
            // tick size parameter.
            double dCellWidth = 0;
            Parameter para = dimBeReset.DimensionType.get_Parameter(BuiltInParameter.DIM_TICK_SIZE);
            if (para != null)
            {
                // Tick size is also in paper feet, so it is multiplied by the view scale; for
                // example, 0.0066 ft × 100 = 0.66 ft.
                dCellWidth = para.AsDouble() * view.Scale;
            }
            #endregion

            // The first segment supplies the leader end and the text point that define the two
            // reference lines shared by all segments.
            DimensionSegment dimSeg = dimBeReset.Segments.get_Item(0);
            Line lineDim = dimBeReset.Curve as Line;
            // Unbound line through the first segment's leader end, parallel to the dimension line.
            // Every segment origin is projected onto it to find where the dimension line sits.
            Line lineLeader = Line.CreateUnbound(dimSeg.LeaderEndPosition, lineDim.Direction);
            // Unbound line through the first segment's current text point, parallel to the
            // dimension line. Projecting a segment origin onto it gives that segment's default
            // text spot.
            Line lineDimText = Line.CreateUnbound(dimSeg.TextPosition, lineDim.Direction);
            // Foot of the first segment's origin on the leader line.
            XYZ ptDimLine = lineLeader.Project(dimSeg.Origin).XYZPoint;
            // Unit vector from the first origin to its foot on the leader line. It points across
            // the dimension and is used both for the small lift by dWidth and for the move to the
            // far side.
            XYZ dirLine = (ptDimLine - dimSeg.Origin).Normalize();
            XYZ dimDir = lineDim.Direction;

            // Placement state for each segment: 0 means untouched, 1 means shifted sideways or
            // lifted, and -1 means moved to the far side. Later segments read earlier entries so
            // that neighbouring texts are not pushed the same way.
            List<int> arrPosi = new List<int>();
            for (int i = 0; i < dimBeReset.Segments.Size; i++)
            {
                arrPosi.Add(0);
            }

            // Segments are handled in index order because the decision for segment i reads the
            // state of i−1 and i−2.
            for (int i = 0; i < dimBeReset.Segments.Size; i++)
            {
                //获取标注内每段
                DimensionSegment dimSegPer = dimBeReset.Segments.get_Item(i);

                //文字位置不可调整的段跳过
                if (!dimSegPer.IsTextPositionAdjustable())
                {
                    // Segments whose text Revit does not allow to move keep state 0, and their
                    // TextPosition is never written.
                    continue;
                }

                // Default text spot for this segment: its origin projected onto the text line.
                XYZ dimSegPos = lineDimText.Project(dimSegPer.Origin).XYZPoint;

                //标注线捕捉位置
                XYZ ptLeadPos = lineLeader.Project(dimSegPer.Origin).XYZPoint;

                //捕捉位置偏量
                XYZ ptShiftDistance = ptLeadPos - dimSegPos;

                //处理每段字符超出分段边界字符宽度加引出线高度问题
                //当前段的宽度和
                double dDimNow = 0, dTextNW;
                // Segment length. A null Value counts as 0, so any non-empty text on such a
                // segment is treated as overflowing.
                double? dimValue = dimSegPer.Value;
                dDimNow = dimValue != null ? dimValue.GetValueOrDefault() : 0;
                // Estimated text length: one text height per counted character. For example,
                // '1200' at a height of 0.82 ft gives 4 × 0.82 = 3.28 ft.
                dTextNW = dHeight * GetCharNum(dimSegPer.ValueString);

                //如果当前字符超出界限
                if (dTextNW > dDimNow)
                {
                    //向左移动尝试
                    if (IsAvailForShiftLeft(dimBeReset, dHeight, dimSegPer.ValueString, i - 1))
                    {
                        // The previous segment has room, or there is no previous segment (i = 0),
                        // so this text goes to the left of its own segment.
                        arrPosi[i] = 1;
                        // Moves against the dimension direction by half of text length plus
                        // segment length, plus the tick size. With text 3.28 ft, segment 1.0 ft
                        // and tick 0.66 ft, the shift is 0.5 × 4.28 + 0.66 = 2.8 ft.
                        dimSegPos -= dimDir * (0.5 * (dTextNW + dDimNow) + dCellWidth);
                        // Also lifts the shifted text off the line by one character width along
                        // dirLine.
                        dimSegPos += dirLine * dWidth;
                    }
                    //向右移动尝试
                    else if (IsAvailForShiftLeft(dimBeReset, dHeight, dimSegPer.ValueString, i + 1))
                    {
                        // The same room test is applied to the next segment. For the last segment,
                        // the out-of-range index passes the test, so its text goes right.
                        arrPosi[i] = 1;
                        // Mirror of the left shift, moving along the dimension direction instead
                        // of against it.
                        dimSegPos += dimDir * (0.5 * (dTextNW + dDimNow) + dCellWidth);
                        dimSegPos += dirLine * dWidth;
                    }
                    //前邻段已经移动过
                    else if (i > 0 && arrPosi[i - 1] != 0)
                    {
                        // The previous text is already displaced and overlaps this one, so this
                        // text goes to the far side of the dimension line.
                        if (IsAdjacentSegTooLong(dimBeReset, dHeight, i - 1, i))
                        {
                            arrPosi[i] = -1;
                            // Far-side spot: from the segment origin, against dirLine, by the
                            // segment length plus 1.85 character widths. For example, 1.0 + 1.85 ×
                            // 0.459 ≈ 1.85 ft.
                            dimSegPos = dimSegPer.Origin - (dirLine * (dDimNow + 1.85 * dWidth));
                        }
                        else if (IsAdjacentSegTooLong(dimBeReset, dHeight, i, i + 1))
                        {
                            // Here the overlap is with the next segment instead. This text is only
                            // lifted by one width, which leaves the far side for the next segment.
                            arrPosi[i] = 1;
                            dimSegPos += dirLine * dWidth;
                        }
                        //当前段与前邻段不相交，则与前前段进行比较
                        else if ((i > 1) && IsAdjacentSegTooLong(dimBeReset, dHeight, i - 2, i))
                        {
                            // Alternates with the segment before: if that one went to the far
                            // side, this one is lifted; otherwise this one goes to the far side.
                            if (arrPosi[i - 1] == -1)
                            {
                                arrPosi[i] = 1;
                                dimSegPos += dirLine * dWidth;
                            }
                            else
                            {
                                arrPosi[i] = -1;
                                dimSegPos = dimSegPer.Origin - (dirLine * (dDimNow + 1.85 * dWidth));
                            }

                        }
                    }
                    //前邻段没有标注移动时
                    else
                    {
                        //如果后面有标注那么所有都向右移动
                        if (IsAdjacentSegTooLong(dimBeReset, dHeight, i - 1, i) ||
                                IsAdjacentSegTooLong(dimBeReset, dHeight, i, i + 1))
                        {
                            // With no moved predecessor, an overlap on either side sends this text
                            // to the far side. With no overlap, the state stays 0 and the text
                            // keeps its default spot.
                            arrPosi[i] = -1;
                            dimSegPos = dimSegPer.Origin - (dirLine * (dDimNow + 1.85 * dWidth));
                        }
                    }
                }

                // Conflict checks run for moved text and for text that fits inside its segment.
                // Overflowing text that found no placement, and text exactly as long as its
                // segment, skip them.
                if (arrPosi[i] != 0 || dTextNW < dDimNow)
                {
                    // Moves the point onto the leader line so the wall and column search runs
                    // where the dimension line is. The same offset is taken off again below, so
                    // any correction carries back to the text line.
                    dimSegPos = dimSegPos + ptShiftDistance;

                    //如果尺寸标注界限后面还有标注有冲突，则移动
                    CoveredConflict(dimBeReset.Document, dirLine, dTextNW, dWidth, dCellWidth, ref dimSegPos, view);
                    dimSegPos = dimSegPos - ptShiftDistance;
                }

                // Every adjustable segment is written, including those left at state 0. Writing
                // TextPosition changes the document and needs an open transaction.
                dimSegPer.TextPosition = dimSegPos;
            }
        }

        /// <summary>
        /// 判断向左移动该段的标注会不会与前面的标注冲突
        /// </summary>
        /// <param name="dim">段标注范围</param>
        /// <param name="dHeight">高度</param>
        /// <param name="valueString">值字符串</param>
        /// <param name="index">标注段位置索引</param>
        /// <returns>如果无冲突返回true，否则返回false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsAvailForShiftLeft(Dimension dim, double dHeight, string valueString, int index)
        {
            // An out-of-range neighbour has nothing to collide with, so the shift is allowed. This
            // is why the first segment can always shift left and the last can always shift right.
            if (index < 0 || index >= dim.Segments.Size)
            {
                return true;
            }

            DimensionSegment seg = dim.Segments.get_Item(index);
            double? segValue = seg.Value;
            // A neighbour with a null Value counts as length 0 and so never offers room.
            double dSegLen = segValue != null ? segValue.GetValueOrDefault() : 0, dCharNumWZ, dTempLen;
            dCharNumWZ = dHeight * GetCharNum(seg.ValueString);
            // Free space on one side of the neighbour's own centred text: half of the segment
            // length minus its text length.
            dTempLen = 0.5 * (dSegLen - dCharNumWZ);
            dCharNumWZ = dHeight * GetCharNum(valueString);
            // Room exists only when that space exceeds the moving text by more than one text
            // height. For example, a 10 ft neighbour with 3.28 ft of text leaves 3.36 ft. Moving
            // 1.64 ft of text then leaves a margin of 1.72 ft, which is above 0.82 ft, so the
            // result is true.
            if (dTempLen - dCharNumWZ > dHeight)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 当前标注段后的相邻尺寸标注是否过长
        /// </summary>
        /// <param name="dim">标注对象</param>
        /// <param name="dHeight">标注字符高度</param>
        /// <param name="index">当前段位置</param>
        /// <param name="adjIndex">相邻段位置</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsAdjacentSegTooLong(Dimension dim, double dHeight, int index, int adjIndex)
        {
            //相邻段
            if (index < 0 || index >= dim.Segments.Size)
            {
                // If either index is out of range, there is no neighbour, so no overlap is
                // reported. This keeps i−1 safe at the first segment and i+1 safe at the last.
                return false;
            }

            if (adjIndex < 0 || adjIndex >= dim.Segments.Size)
            {
                return false;
            }

            //当前标注段
            DimensionSegment seg = dim.Segments.get_Item(index);
            // Estimated text length of the first segment, using the same one-height-per-character
            // rule as the caller.
            double dCharNumWZAt = dHeight * GetCharNum(seg.ValueString);

            DimensionSegment segAt = dim.Segments.get_Item(adjIndex);
            double dCharNumWZAnt = dHeight * GetCharNum(segAt.ValueString);

            // Texts are centred on their segment origins, so they overlap when half of their
            // combined length exceeds the distance between the origins. Texts of 3.28 ft and 2.46
            // ft give 2.87 ft, so origins 2.0 ft apart overlap and origins 3.0 ft apart do not.
            if ((dCharNumWZAt + dCharNumWZAnt) / 2 > seg.Origin.DistanceTo(segAt.Origin))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 获取字符数
        /// </summary>
        /// <returns>字符数目</returns> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetCharNum(string sText)
        {
            // An empty string gives 0; a null string would throw on Length.
            if (sText.Length == 0)
            {
                return 0;
            }

            // ASCIIEncoding replaces each character outside the ASCII range with byte 63, the
            // question mark, so counting that byte finds wide characters.
            System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();
            int iChars = 0;
            byte[] arrBytes = asciiEncoding.GetBytes(sText);

            for (int i = 0; i < arrBytes.Length; i++)
            {
                // Replaced characters count as two and every other character as one, so '12中'
                // gives 1 + 1 + 2 = 4. A real question mark in the text also counts as two.
                if (arrBytes[i] == 63)
                {
                    //代表汉字或其他全角字符
                    iChars += 2;
                }
                else
                {
                    iChars++;
                }
            }

            return iChars;
        }

        /// <summary>
        /// 重置只有1段的标注
        /// </summary>
        /// <param name="dimBeReset">待重置标注</param>
        /// <param name="dHeight">字符高度</param>
        /// <param name="dWidth">字符宽度</param>
        /// <param name="dWeight">控制字符偏量系数</param>
        /// <param name="view">所在视图</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ResetSingleDimText(Dimension dimBeReset, double dHeight, double dWidth, double dWeight, View view)
        {
            //必须为单一标注
            if (dimBeReset.Curve.GetType() != typeof(Line) || dimBeReset.Segments.Size > 1)
            {
                // Only straight single-segment dimensions are handled here; multi-segment ones go
                // through ResetMultiSegDimText.
                return;
            }

            Line lineDim = dimBeReset.Curve as Line;
            // Unbound line through the leader end, parallel to the dimension line; the origin's
            // foot on it marks the dimension line.
            Line lineLeader = Line.CreateUnbound(dimBeReset.LeaderEndPosition, lineDim.Direction);
            // Unbound line through the current text point, parallel to the dimension line; the
            // origin's foot on it is the default text spot.
            Line lineDimText = Line.CreateUnbound(dimBeReset.TextPosition, lineDim.Direction);
            //标注线捕捉位置
            XYZ ptLeadPos = lineLeader.Project(dimBeReset.Origin).XYZPoint;
            //标注文字的方向
            XYZ dirTextAxis = (ptLeadPos - dimBeReset.Origin).Normalize();

            // The leader offset of the dimension type, read in paper feet without view scaling, is
            // the width text may have before it is moved.
            double dLeftOffSet = dimBeReset.DimensionType.get_Parameter(BuiltInParameter.DIM_LEADER_OFFSET).AsDouble();

            //获取当前文字宽度
            double dTextWid = dHeight * GetCharNum(dimBeReset.ValueString);
            //确定文字的插入点
            XYZ ptTextInsert = lineDimText.Project(dimBeReset.Origin).XYZPoint;

            //如果字符超过界限就向左侧移动
            if (dTextWid > dLeftOffSet)
            {
                // Text wider than that offset moves against the dimension direction by half of
                // text plus offset, plus one width. With text 3.28 ft, offset 0.026 ft and width
                // 0.459 ft, the move is about 2.11 ft.
                ptTextInsert = ptTextInsert - lineDim.Direction * (0.5 * (dTextWid + dLeftOffSet) + dWidth);
            }

            //捕捉位置偏量
            XYZ ptShiftDistance = ptLeadPos - ptTextInsert;

            // The point lands on the leader line's foot for the conflict search. Subtracting the
            // same offset afterwards restores the shifted spot plus whatever CoveredConflict
            // added.
            ptTextInsert = ptTextInsert + ptShiftDistance;

            //如果尺寸标注界限后面还有标注有冲突，则移动
            CoveredConflict(dimBeReset.Document, dirTextAxis, dTextWid, dWidth, 0, ref ptTextInsert, view);
            ptTextInsert = ptTextInsert - ptShiftDistance;

            // Writes the final text point; this needs an open transaction.
            dimBeReset.TextPosition = ptTextInsert;
        }

        /// <summary>
        /// 判断后面是否有可能冲突的柱或墙，有则移动文字
        /// </summary>
        /// <param name="doc">操作文档</param>
        /// <param name="dirLine">标注的方向</param>
        /// <param name="dTextWid">字的宽度</param>
        /// <param name="dWidth">字符的宽度</param>
        /// <param name="dCellWidth">标注起始尺寸</param>
        /// <param name="ptStart">尺寸的起始点</param>
        /// <param name="view">视图</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void CoveredConflict(Document doc, XYZ dirLine, double dTextWid, double dWidth, double dCellWidth, ref XYZ ptStart, View view)
        {
            //建立变换，将标注方向旋转到垂直
            Transform trans = Transform.CreateRotation(view.ViewDirection, -System.Math.PI / 2);
            //垂直方向
            XYZ dirLineVer = trans.OfVector(dirLine);

            //文字范围的两个角点
            XYZ pt1 = ptStart - dirLineVer * 0.5 * dTextWid - dirLine * 0.5 * dWidth;
            // Second corner of a rectangle around the text point: half the text length along the
            // rotated direction and half a character width along dirLine. The first corner mirrors
            // it.
            XYZ pt2 = ptStart + dirLineVer * 0.5 * dTextWid + dirLine * 0.5 * dWidth;

            // Any exception, for example a view with no associated level (GenLevel is null), ends
            // the search. ptStart then keeps whatever shifts were already applied.
            try
            {
                //获得当前视图平面的高度
                double dZ = view.GenLevel.Elevation;
                //构造从视图标高向上10英尺的BoundingBoxIntersectsFilter
                XYZ ptOutLine1 = new XYZ(System.Math.Min(pt1.X, pt2.X), System.Math.Min(pt1.Y, pt2.Y), dZ + 0.001);
                // The box uses only the X and Y of the two corners and spans from just above the
                // view level to 10 ft above it. The text rectangle is therefore tested as a
                // footprint in plan.
                XYZ ptOutLine2 = new XYZ(System.Math.Max(pt1.X, pt2.X), System.Math.Max(pt1.Y, pt2.Y), dZ + 10);
                Outline outLine = new Outline(ptOutLine1, ptOutLine2);
                BoundingBoxIntersectsFilter bbFilter = new BoundingBoxIntersectsFilter(outLine);

                //构造FilteredElementCollector，使用outLine进行BoundingBoxIntersectsFilter过滤
                FilteredElementCollector collector = new FilteredElementCollector(doc, view.Id);

                // Only elements in this view are collected, and each one that passes the
                // bounding-box test is examined.
                List<Element> elColl = collector.WherePasses(bbFilter).ToList();

                // Each hit can move ptStart, and later hits are tested against the already moved
                // point, so the order of the collected elements affects the result.
                foreach (Element el in elColl)
                {
                    // Structural and architectural columns are handled by their face geometry,
                    // walls by their location line, and all other categories are ignored. An
                    // element with a null Category throws here, and the catch ends the scan.
                    if (el.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns ||
                            el.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Columns)
                    {
                        MoveTextSize(el, dirLine, dTextWid, dWidth, dCellWidth, ref ptStart, view);
                    }
                    else if (el.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Walls)
                    {
                        MovePos(el, dirLine, dTextWid, dWidth, dCellWidth, ref ptStart);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 移动字符的位置使之不覆盖墙体
        /// </summary>
        /// <param name="elem">墙体</param>
        /// <param name="dirLine">标注方向</param>
        /// <param name="dTextWid">字符的宽度</param>
        /// <param name="dWidth">控制字符偏量值</param>
        /// <param name="dCellWidth">标注起始尺寸</param>
        /// <param name="ptStart">文字插入点</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void MovePos(Element elem, XYZ dirLine, double dTextWid, double dWidth, double dCellWidth, ref XYZ ptStart)
        {
            // Returns unchanged for anything that is not a Wall.
            Wall wall = elem as Wall;
            if (wall == null)
            {
                return;
            }

            // A wall whose Location is not a LocationCurve would throw here, and the caller's
            // catch would absorb it.
            Curve curv = (wall.Location as LocationCurve).Curve;
            Line line = curv as Line;
            // Only straight walls are handled; curved walls return unchanged.
            if (line == null)
            {
                return;
            }

            // Length and midpoint are taken while the line is still bound, because MakeUnbound
            // below removes its end points.
            double dLength = line.Length;
            XYZ ptBegin = line.GetEndPoint(0);
            XYZ ptEnd = line.GetEndPoint(1);
            XYZ ptMiddle = ptBegin + 0.5 * (ptEnd - ptBegin);

            // curv and line are the same object, so the projection below is onto the infinite wall
            // line and may fall beyond the wall's ends.
            line.MakeUnbound();

            // Foot of the text point on the wall line; the direction from this foot to ptStart is
            // the push direction used below.
            XYZ ptLinePro = curv.Project(ptStart).XYZPoint;
            // dir
            XYZ dir = (ptStart - ptLinePro).Normalize();
            //建立变换，将标注方向旋转到垂直
            Transform transVer = Transform.CreateRotationAtPoint(XYZ.BasisZ, -System.Math.PI / 2, ptLinePro);
            // OfVector ignores the transform's translation, so only the −90° turn about Z matters.
            // It gives the text's length direction.
            XYZ dirLineVer = transVer.OfVector(dirLine);

            // Wall running along dirLine: the text intrudes when its centre is closer to the wall
            // line than half of text length plus wall width, and the foot lies within half of wall
            // length plus width from the wall's midpoint.
            if (line.Direction.IsParallelTo(dirLine))
            {
                if ((ptStart.DistanceTo(ptLinePro) < 0.5 * (dTextWid + wall.Width)) && (ptMiddle.DistanceTo(ptLinePro) < 0.5 * (dLength + dWidth)))
                {
                    // Pushes the text away from the wall line by the overlap plus dCellWidth. For
                    // example, text 3.28 ft, wall 0.66 ft and distance 1.5 ft give an overlap of
                    // 1.97 − 1.5 = 0.47 ft.
                    double ds = 0.5 * (dTextWid + wall.Width) - ptStart.DistanceTo(ptLinePro);
                    ptStart = ptStart + dir * (ds + dCellWidth);
                }
            }
            else if (line.Direction.IsParallelTo(dirLineVer))
            {
                // Wall running along the text's length: the same test, but with one character
                // width across the wall and the text length as the margin along it.
                if ((ptStart.DistanceTo(ptLinePro) < 0.5 * (dWidth + wall.Width)) && (ptMiddle.DistanceTo(ptLinePro) < 0.5 * (dLength + dTextWid)))
                {
                    double ds = 0.5 * (dWidth + wall.Width) - ptStart.DistanceTo(ptLinePro);
                    ptStart = ptStart + dir * (ds + dCellWidth);
                }
            }
        }

        /// <summary>
        /// 获取图元的所有面
        /// </summary>
        /// <param name="doc">文档</param>
        /// <param name="el">图元</param>
        /// <param name="view">视图</param>
        /// <returns>图元的面集合</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static FaceArray GetElementFace(Document doc, Element el, View view)
        {
            // Faces are gathered into one array, whether they come from top-level solids or from
            // nested instances.
            FaceArray arrFace = new FaceArray();
            Autodesk.Revit.DB.Options opt = new Autodesk.Revit.DB.Options();
            // Requests references and geometry as displayed in the given view.
            opt.ComputeReferences = true;
            opt.View = view;
            GeometryElement geomElem = el.get_Geometry(opt);
            List<GeometryObject> geomlist = new List<GeometryObject>();
            IEnumerator<GeometryObject> enumerator = geomElem.GetEnumerator();
            // 扩展枚举器，将默认获取到的数据转化为列表保障所有数据进行递归查找
            while (enumerator.MoveNext())
            {
                geomlist.Add(enumerator.Current);
            }
            // Items are first copied to a list and then walked. Instances recurse through
            // GetGeoElementsFace, solids add all their faces, and curves and other objects are
            // skipped.
            for (int i = 0; i < geomlist.Count; i++)
            {
                GeometryObject geomObject = geomlist[i];
                // 判断是否为组
                if (geomObject is GeometryInstance)
                {
                    // 对组当中的模型进行检查
                    GetGeoElementsFace(geomObject, ref arrFace);
                }
                else if (geomObject is Solid)
                {
                    // 对模型当中的所有面进行检查
                    Solid geomSolidGeometry = geomObject as Solid;
                    foreach (Face face in geomSolidGeometry.Faces)
                    {
                        arrFace.Append(face);
                    }
                }
            }
            return arrFace;
        }

        /// <summary>
        /// 获取图元中有效的面
        /// </summary>
        /// <param name="obj">图元</param>
        /// <param name="arrFace">面集合</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void GetGeoElementsFace(object obj, ref FaceArray arrFace)
        {
            // GetInstanceGeometry returns geometry already placed in model coordinates, so nested
            // faces share one coordinate system with top-level solids.
            GeometryInstance geoIns = obj as GeometryInstance;
            List<GeometryObject> geomObject = new List<GeometryObject>();
            IEnumerator<GeometryObject> enumerator = geoIns.GetInstanceGeometry().GetEnumerator();
            // 扩展枚举器，将默认获取到的数据转化为列表保障所有数据进行递归查找
            while (enumerator.MoveNext())
            {
                geomObject.Add(enumerator.Current);
            }
            foreach (var geom in geomObject)
            {
                // Nested instances recurse to any depth, and all faces are appended to the same
                // array passed by ref.
                if (geom is GeometryInstance)
                {
                    // 对组当中的模型进行检查
                    GetGeoElementsFace(geom, ref arrFace);
                }
                else if (geom is Solid)
                {
                    // 对模型当中的所有面进行检查
                    Solid geomSolidGeometry = geom as Solid;
                    foreach (Face face in geomSolidGeometry.Faces)
                    {
                        arrFace.Append(face);
                    }
                }
            }
        }

        /// <summary>
        /// 获取沿着直线的方向距离文字插入点的最近面的位置
        /// </summary>
        /// <param name="doc">文档对象</param>
        /// <param name="el">元素对象</param>
        /// <param name="line">直线对象</param>
        /// <param name="view">视图对象</param>
        /// <returns>点对象</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static XYZ GetPlanarFaceYZ(Document doc, Element el, Line line, View view)
        {
            XYZ pt = null;
            FaceArray arrFace = GetElementFace(doc, el, view);
            foreach (Face face in arrFace)
            {
                if (!(null == face as PlanarFace))
                {
                    // Only planar faces are considered; curved faces are ignored.
                    PlanarFace Pface = face as PlanarFace;
                    //建立一个平面方向一样的几何图元
                    if (Pface.FaceNormal.IsParallelTo(line.Direction))
                    {
                        // A plane perpendicular to the line crosses it at one point, found by
                        // projecting the face origin onto the unbound line.
                        XYZ ptY = line.Project(Pface.Origin).XYZPoint;
                        if (null == pt)
                        {
                            pt = ptY;
                        }
                        else
                        {
                            // Keeps whichever crossing lies further along the line's direction, so
                            // the result is the outermost face in that direction. It is null when
                            // no face is perpendicular to the line.
                            XYZ dirY = (ptY - pt).Normalize();
                            if (dirY.IsSameDirectionTo(line.Direction))
                            {
                                pt = ptY;
                            }
                        }
                    }
                }

            }
            return pt;
        }

        /// <summary>
        /// 移动文字使之不覆盖柱
        /// </summary>
        /// <param name="elem">元素对象</param>
        /// <param name="dirLine">方向向量</param>
        /// <param name="dTextWid">字符宽度</param>
        /// <param name="dWidth">控制字符偏量</param>
        /// <param name="dCellWidth">标注初始大小</param>
        /// <param name="ptStart">文字插入点</param>
        /// <param name="view">对应视图</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void MoveTextSize(Element elem, XYZ dirLine, double dTextWid, double dWidth, double dCellWidth, ref XYZ ptStart, View view)
        {
            // 建立变换，将标注方向旋转到垂直
            Transform trans = Transform.CreateRotation(XYZ.BasisZ, -System.Math.PI / 2);
            // A −90° rotation about Z gives the text's length direction, perpendicular to dirLine.
            XYZ dirLineVer = trans.OfVector(dirLine);  // 垂直方向
            //建立两条线穿过文字中心，分别向两个方向无限延伸
            Line lineHor = Line.CreateUnbound(ptStart, dirLineVer);
            Line lineVer = Line.CreateUnbound(ptStart, dirLine);

            //获得两条线和X交点
            XYZ pt1X = GetPlanarFaceYZ(elem.Document, elem, Line.CreateUnbound(ptStart, -dirLineVer), view);
            XYZ pt2X = GetPlanarFaceYZ(elem.Document, elem, lineHor, view);

            XYZ pt1Y = GetPlanarFaceYZ(elem.Document, elem, Line.CreateUnbound(ptStart, -dirLine), view);
            XYZ pt2Y = GetPlanarFaceYZ(elem.Document, elem, lineVer, view);

            //如果所有交点都存在
            if (null != pt1X && null != pt2X && null != pt2Y && null != pt1Y)
            {
                //获得两条线和X、Y平面的距离
                double dSizeX = pt1X.DistanceTo(pt2X);
                // dSizeX and dSizeY are the column's extents along the two text directions. A
                // column that lacks a perpendicular face in any of the four directions is left
                // alone.
                double dSizeY = pt1Y.DistanceTo(pt2Y);

                //获得图元中心的坐标
                XYZ ptElementCenter = ((elem.Location) as LocationPoint).Point;

                //求出投影直线上的点
                XYZ ptFirstLocationX = lineHor.Project(ptElementCenter).XYZPoint;
                // Projecting the column's location point onto both lines gives the centre offsets
                // along each axis. A column without a point location throws, and the caller's
                // catch absorbs it.
                XYZ ptSecondLocationY = lineVer.Project(ptElementCenter).XYZPoint;
                // Text and column overlap when both centre offsets are below half of the summed
                // sizes. For text 3.28 by 0.46 ft against a 1.5 by 1.5 ft column, the limits are
                // 2.39 ft and 0.98 ft.
                if (ptStart.DistanceTo(ptFirstLocationX) < 0.5 * (dTextWid + dSizeX) && ptStart.DistanceTo(ptSecondLocationY) < 0.5 * (dWidth + dSizeY))
                {
                    // The text moves along the axis with the larger centre offset, by that axis's
                    // overlap plus dCellWidth. For example, an offset of 2.0 ft against a 2.39 ft
                    // limit moves the text 0.39 ft plus dCellWidth away from the column.
                    if (ptStart.DistanceTo(ptFirstLocationX) > ptStart.DistanceTo(ptSecondLocationY))
                    {
                        XYZ dirX = (ptStart - ptFirstLocationX).Normalize();
                        double dbX = 0.5 * (dTextWid + dSizeX) - ptStart.DistanceTo(ptFirstLocationX);
                        ptStart = ptStart + dirX * (dbX + dCellWidth);
                    }
                    else
                    {
                        XYZ dirY = (ptStart - ptSecondLocationY).Normalize();
                        double dbY = 0.5 * (dWidth + dSizeY) - ptStart.DistanceTo(ptSecondLocationY);
                        ptStart = ptStart + dirY * (dbY + dCellWidth);
                    }
                }
            }
        }

        /// <summary>
        /// 根据字体调整标注字符的高度和宽度
        /// </summary>
        /// <param name="val">字体</param>
        /// <param name="h">文字高度</param>
        /// <param name="w">文字宽度</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AdjustDimParam(string val, ref double h, ref double w)
        {
            // The font name is tested against resource strings in a fixed order, and the first
            // match wins. Each branch multiplies height and width by its own pair of factors; a
            // null name would throw at the first Contains.
            if (val.Contains(StringResources.StringLoader.kEKFweocj(0)))
            {
                h = h * 1.03;
                w = w * 0.7;
            }
            else if (val.Contains(StringResources.StringLoader.kEKFweocj(12)))
            {
                h = h * 0.8;
                w = w * 0.55;
            }
            else if (val.Contains(StringResources.StringLoader.kEKFweocj(24)) || val.Contains(StringResources.StringLoader.kEKFweocj(34)) || val.Contains(StringResources.StringLoader.kEKFweocj(42)) || val.Contains(StringResources.StringLoader.kEKFweocj(50)))
            {
                h = h * 0.85;
                w = w * 0.55;
            }
            else
            {
                // No match leaves the height unchanged and multiplies the width by 0.8, so 0.574
                // ft becomes about 0.459 ft.
                h = h * 1.0;
                w = w * 0.8;
            }
        }
        #endregion

        #region 其他扩展

        /// <summary>
        ///系统将另存为RVT时会弹出模型的默认渲染 
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="filePath"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SaveAs(Document doc, string filePath)
        {
            // Any failure in the preview path falls back to a plain SaveAs without the overwrite
            // flag. This includes the case where no 3D view is accepted as a preview, since First
            // then throws.
            try
            {
                // Get the Revit 3D view to use for saving the project
                DocumentPreviewSettings settings = doc.GetDocumentPreviewSettings();
                FilteredElementCollector collector = new FilteredElementCollector(doc);
                collector.OfClass(typeof(View3D));

                // Takes the first 3D view that Revit accepts as a preview, in collector order.
                View3D view = collector.OfType<View3D>().First(v => settings.IsViewIdValidForPreview(v.Id));

                // Save the Revit project
                SaveAsOptions saveOptions = new SaveAsOptions();
                // Replaces an existing file at filePath without asking.
                saveOptions.OverwriteExistingFile = true;
                saveOptions.PreviewViewId = view.Id;
                doc.SaveAs(filePath, saveOptions);
            }
            catch
            {
                doc.SaveAs(filePath);
            }
        }
        /// <summary>
        /// 隐藏图元
        /// </summary>
        /// <param name="view"></param>
        /// <param name="elemSet"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void HideElements(this View view, ElementSet elemSet)
        {
            ICollection<ElementId> ids = new List<ElementId>();
            foreach (Element elem in elemSet)
            {
                ids.Add(elem.Id);
            }
        }

        /// <summary>
        /// 取消隐藏图元
        /// </summary>
        /// <param name="view"></param>
        /// <param name="elemSet"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnHideElements(this View view, ElementSet elemSet)
        {
            ICollection<ElementId> ids = new List<ElementId>();
            foreach (Element elem in elemSet)
            {
                ids.Add(elem.Id);
            }
            // Unhides all collected ids in this view in one call; changing the view needs an open
            // transaction.
            view.UnhideElements(ids);
        }


        /// <summary>
        /// 删除图元
        /// </summary>
        /// <param name="revitDocument"></param>
        /// <param name="elem"></param>
        /// <returns>返回被删除的图元Id的集合</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ICollection<ElementId> DeleteElement(this Document revitDocument, Element elem)
        {
            ICollection<ElementId> ids = new List<ElementId>();
            // Document.Delete also removes elements that depend on the deleted one, and the
            // returned ids include them. The empty list created above is replaced by that result.
            ids = revitDocument.Delete(elem.Id);
            return ids;
        }

        /// <summary>
        /// 获取族下面的族类型集合
        /// </summary>
        /// <param name="family"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<FamilySymbol> GetSymbols(this Family family)
        {
            List<FamilySymbol> symbols = new List<FamilySymbol>();
            // Each symbol id is resolved in the family's own document. An id that does not resolve
            // to a FamilySymbol adds null to the list.
            ISet<ElementId> elemSet = family.GetFamilySymbolIds();
            foreach (ElementId elemId in elemSet)
            {
                FamilySymbol fs = family.Document.GetElement(elemId) as FamilySymbol;
                symbols.Add(fs);
            }
            return symbols;
        }

        /// <summary>
        /// 创建详图线
        /// </summary>
        /// <param name="revDoc"></param>
        /// <param name="curve"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DetailCurve CreatHYDetailCurve(this Document revDoc, Curve curve)
        {
            DetailCurve detC = null;
            // Draws in the document's active view, not in a view passed by the caller.
            detC = revDoc.Create.NewDetailCurve(revDoc.ActiveView, curve);
            return detC;
        }

        /// <summary>
        /// 根据元素的集合创建组
        /// </summary>
        /// <param name="revitDocument"></param>
        /// <param name="elemSet"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Group CreatHYGroup(this Document revitDocument, ElementSet elemSet)
        {
            Group group = null;
            ICollection<ElementId> Ids = new List<ElementId>();
            foreach (Element elem in elemSet)
            {
                Ids.Add(elem.Id);
            }
            // Groups all ids from the set in a single call, which needs an open transaction.
            group = revitDocument.Create.NewGroup(Ids);
            return group;
        }

        /// <summary>
        /// 根据平面获取平面法向量
        /// </summary>
        /// <param name="planarFace">平面</param>
        /// <returns>平面的法向量</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ GetFaceFaceNormal(this PlanarFace planarFace)
        {
            // Returns the face's stored normal as it is.
            return planarFace.FaceNormal;
        }

        /// <summary>
        /// 为 2016 版本的文本类注释元素创建一个新的私有注释标记。
        /// </summary>
        /// <param name="document">文档对象。</param>        
        /// <param name="dbview">视图对象</param>        
        /// <param name="referenceToTag">元素引用</param>        
        /// <param name="addLeader">是否添加引导线。</param>        
        /// <param name="tagMode">标记模式</param>        
        /// <param name="tagOrientation">方向枚举类型为 TagOrientation</param>        
        /// <param name="pnt">此点的坐标，单位：英尺</param>
        /// <returns>返回为 2016 版本的文本类注释元素创建一个新的私有注释标记</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IndependentTag NewTag(Document document, View dbview, Reference referenceToTag, bool addLeader, TagMode tagMode, TagOrientation tagOrientation, XYZ pnt)
        {
            // Passes the view's id and every option straight to IndependentTag.Create; pnt is the
            // tag head location in model feet.
            return IndependentTag.Create(document, dbview.Id, referenceToTag, addLeader, tagMode, tagOrientation, pnt);
        }

        /// <summary>
        /// 获取文本类型实际宽度
        /// </summary>
        /// <param name="txtNote">文本类型</param>
        /// <returns>返回文本类型实际宽度</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetTextNoteWidth(Document doc, TextNote txtNote)
        {
            double dWidth = 0;
            // TextNote.Width is a paper length, so multiplying by the active view's scale gives a
            // model length; for example, 0.2 ft × 100 = 20 ft. The scale comes from the active
            // view, not from the note's own view.
            dWidth = txtNote.Width * doc.ActiveView.Scale;
            return dWidth;
        }
        /// <summary>
        /// 创建文本类型
        /// </summary>
        /// <param name="doc">文档</param>
        /// <param name="strTextNode">文本类型字符</param>
        /// <param name="startPoint">文本类型起始点</param>
        /// <param name="textNoteType">文本类型</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static TextNote CreatTextNote(Document doc, string strTextNode, XYZ startPoint, TextNoteType textNoteType)
        {
            TextNote textNote = null;
            // The background value is set on the type, so every note of that type changes. A type
            // without this parameter makes par null, and Set then throws.
            Parameter par = textNoteType.get_Parameter(BuiltInParameter.TEXT_BACKGROUND);
            par.Set(1);
            View view = doc.ActiveView;
            // Places the note in the active view at startPoint with the given type.
            textNote = TextNote.Create(doc, view.Id, startPoint, strTextNode, textNoteType.Id);
            return textNote;
        }

        /// <summary>
        /// 获取图元的颜色
        /// </summary>
        /// <param name="doc">文档</param>
        /// <param name="element">图元</param>
        /// <returns>颜色</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Autodesk.Revit.DB.Color GetElementColor(Document doc, Element element)
        {
            OverrideGraphicSettings ogs = new OverrideGraphicSettings();
            // Reads the element's overrides in the active view. The red colour created below is
            // replaced, so the result is the stored surface background colour.
            ogs = doc.ActiveView.GetElementOverrides(element.Id);
            Autodesk.Revit.DB.Color incolor = new Autodesk.Revit.DB.Color(255, 0, 0);
            incolor = ogs.SurfaceBackgroundPatternColor;
            return incolor;
        }

        /// <summary>
        /// 设置图元的颜色
        /// </summary>
        /// <param name="doc">文档</param>
        /// <param name="fillPatternElem">填充图案</param>
        /// <param name="element">图元</param>
        /// <param name="color">颜色集</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetElementColor(Document doc, FillPatternElement fillPatternElem, Element element, Autodesk.Revit.DB.Color color)
        {
            OverrideGraphicSettings ogs = new OverrideGraphicSettings();
            // Starts from the element's existing overrides so that other overrides in the active
            // view are kept; only the surface background pattern and colour change.
            ogs = doc.ActiveView.GetElementOverrides(element.Id);
            ogs.SetSurfaceBackgroundPatternId(fillPatternElem.Id);
            ogs.SetSurfaceBackgroundPatternColor(color);
            doc.ActiveView.SetElementOverrides(element.Id, ogs);
        }

        /// <summary>
        /// 创建文字类型、
        /// </summary>
        /// <param name="doc">文档</param>
        /// <param name="sFontName">字符类型</param>
        /// <returns>返回文字类型</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static TextNoteType GetOrCreateTextNoteType(Document doc, string sFontName)
        {
            TextNoteType txtType = null;

            #region  查询文档中的字性
            // Searches all text note types; the first one whose Name equals sFontName exactly is
            // reused.
            ICollection<Element> typelist = new FilteredElementCollector(doc).
                OfClass(typeof(TextNoteType)).ToElements();
            foreach (TextNoteType txtTp in typelist)
            {
                if (txtTp.Name.Equals(sFontName))
                {
                    txtType = txtTp;
                    break;
                }
            }
            #endregion

            #region 设置字性
            if (txtType == null)
            {
                // With no match, the first existing type is duplicated under sFontName. A document
                // with no text types at all makes First throw.
                txtType = typelist.First() as TextNoteType;
                txtType = txtType.Duplicate(sFontName) as TextNoteType;
                // Size in millimetres. One resource name gets 3.0 instead of 3.5.
                double dFontSize = 3.5; //字体大小
                if (sFontName == StringResources.StringLoader.kEKFweocj(58))
                {
                    dFontSize = 3.0;
                }

                txtType.get_Parameter(BuiltInParameter.TEXT_FONT).Set(StringResources.StringLoader.kEKFweocj(42));
                // 304.8 mm make one foot, so 3.5 mm is about 0.01148 ft and 3.0 mm about 0.00984
                // ft.
                txtType.get_Parameter(BuiltInParameter.TEXT_SIZE).Set(dFontSize / 304.8);
                // Width factor 0.7 and the background setting are applied only to a newly created
                // type; a type that was found keeps its own settings.
                txtType.get_Parameter(BuiltInParameter.TEXT_WIDTH_SCALE).Set(0.70);
                txtType.get_Parameter(BuiltInParameter.TEXT_BACKGROUND).Set(1);
            }
            #endregion
            return txtType;
        }

        /// <summary>
        /// 根据提供的边界及文本样式创建指定物体的文本注释信息
        /// </summary>
        /// <param name="doc">文档</param>
        /// <param name="view">视图</param>
        /// <param name="origin">放置点</param>
        /// <param name="baseVec">基线方向</param>
        /// <param name="upVec">文本向上方向</param>
        /// <param name="lineWidth">行宽属性</param>
        /// <param name="textAlign">文本对齐类型属性</param>
        /// <param name="strText">文本内容</param>
        /// <returns>注释文本</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static TextNote GetTextNode(Document doc, View view, XYZ origin, XYZ baseVec, XYZ upVec, double lineWidth, TextAlignFlags textAlign, string strText)
        {
            TextNote textNote = null;
            TextNoteType textNoteType = null;
            // The named type is looked up, or created, which changes the document. The fallback to
            // the first type applies only if that call returns null.
            textNoteType = GetOrCreateTextNoteType(doc, StringResources.StringLoader.kEKFweocj(58));
            if (textNoteType == null)
            {
                textNoteType = GetFirsTextNoteType(doc);
            }
            XYZ right = view.RightDirection, up = view.ViewDirection;
            // Angle from the view's right direction to baseVec about the view direction, in
            // radians. For example, a baseVec along the view's up direction gives π/2.
            double angle = right.AngleOnPlaneTo(baseVec, up);
            TextNoteOptions textOption = new TextNoteOptions();
            textOption.Rotation = angle;
            // Left is tested before right, so a value with both bits set aligns left. With neither
            // bit set, the text is centred.
            if (((int)(textAlign) & 64) == 64) //左对齐
            {
                textOption.HorizontalAlignment = HorizontalTextAlignment.Left;
            }
            else if (((int)(textAlign) & 256) == 256) //右对齐
            {
                textOption.HorizontalAlignment = HorizontalTextAlignment.Right;
            }
            else
            {
                textOption.HorizontalAlignment = HorizontalTextAlignment.Center;
            }
            textOption.TypeId = textNoteType.Id;
            // The note is created at the view origin and then moved by origin − view.Origin, so it
            // ends up at origin. lineWidth sets the wrapping width.
            textNote = TextNote.Create(doc, view.Id, view.Origin, lineWidth, strText, textOption);
            XYZ move = origin - view.Origin;
            ElementTransformUtils.MoveElement(doc, textNote.Id, move);
            return textNote;
        }

        /// <summary>
        /// 获取文档中的第一个文本类型
        /// </summary>
        /// <param name="doc">文档</param>
        /// <returns>返回文档中的第一个文本类型</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static TextNoteType GetFirsTextNoteType(Document doc)
        {
            TextNoteType textNoteType = null;
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(TextNoteType));
            FilteredElementIterator iter = collector.GetElementIterator();
            // Returns the first text note type the collector yields, or null when the document has
            // none.
            iter.Reset();
            while (iter.MoveNext())
            {
                TextNoteType tNoteType = iter.Current as TextNoteType;
                if (tNoteType != null)
                {
                    textNoteType = tNoteType;
                    break;
                }

            }
            return textNoteType;
        }

        /// <summary>
        /// 获取边界曲线
        /// </summary>
        /// <param name="segment">环境边界线</param>
        /// <returns>曲线</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Curve GetBoundarySegmentCurve(BoundarySegment segment)
        {
            Curve curve = null;
            // Reads the segment's curve directly.
            curve = segment.GetCurve();
            return curve;
        }

        /// <summary>
        /// 改变填充区域的样式
        /// </summary>
        /// <param name="fillValue">填充区域</param>
        /// <param name="fpElement">填充区域元素</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void FillPattern(ref FilledRegionType fillValue, FillPatternElement fpElement)
        {
            // Each of the three pattern parameters is set only if the type has it, so one call
            // works whichever of them exist. All three get the same fill pattern.
            if (fillValue.get_Parameter(BuiltInParameter.FILLED_REGION_FILL_PATTERN_ID) != null)
            {
                fillValue.get_Parameter(BuiltInParameter.FILLED_REGION_FILL_PATTERN_ID).Set(fpElement.Id);
            }

            if (fillValue.get_Parameter(BuiltInParameter.FILLED_REGION_FOREGROUND_PATTERN_ID) != null)
            {
                fillValue.get_Parameter(BuiltInParameter.FILLED_REGION_FOREGROUND_PATTERN_ID).Set(fpElement.Id);
            }

            if (fillValue.get_Parameter(BuiltInParameter.FILLED_REGION_BACKGROUND_PATTERN_ID) != null)
            {
                fillValue.get_Parameter(BuiltInParameter.FILLED_REGION_BACKGROUND_PATTERN_ID).Set(fpElement.Id);
            }
        }

        /// <summary>
        /// 设置填充区域为透明
        /// </summary>
        /// <param name="filledRegionType">填充区域</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetFilledRegionBack(this FilledRegionType filledRegionType)
        {
            // 0 clears the masking flag of the region type.
            filledRegionType.get_Parameter(BuiltInParameter.FILLED_REGION_IS_MASKING).Set(0);
        }

        /// <summary>
        /// 设置当前选择元素的方法
        /// </summary>
        /// <param name="selection">选择对象</param>
        /// <param name="selElements">元素类型集</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetSelection(Selection selection, List<Element> selElements)
        {
            List<ElementId> ListId = new List<ElementId>();
            foreach (Element el in selElements)
            {
                ListId.Add(el.Id);
            }
            // Replaces the whole selection with these ids; an empty list clears it.
            selection.SetElementIds(ListId);
        }

        /// <summary>
        /// 获取视图背景色
        /// </summary>
        /// <param name="app"></param>
        /// <returns>返回视图背景色</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static System.Drawing.Color GetViewBackgroundColor(Autodesk.Revit.ApplicationServices.Application app)
        {
            Autodesk.Revit.DB.Color col = app.BackgroundColor;
            // FromArgb with three components gives full opacity.
            return System.Drawing.Color.FromArgb(col.Red, col.Green, col.Blue);
        }

        /// <summary>
        /// 获取视图背景色的反背景
        /// </summary>
        /// <param name="app"></param>
        /// <returns> 返回什么颜色背景色的反背景</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static System.Drawing.Color GetViewBackgroundReverseColor(Autodesk.Revit.ApplicationServices.Application app)
        {
            // Only exact black (0,0,0) gives white; any other colour, even (10,10,10), gives
            // black. The ARGB comparison works because both colours have alpha 255.
            if (GetViewBackgroundColor(app).ToArgb() == System.Drawing.Color.Black.ToArgb())
            {
                return System.Drawing.Color.White;
            }

            return System.Drawing.Color.Black;
        }

        /// <summary>
        /// 添加元素到当前选择集的方法
        /// </summary>
        /// <param name="selection">选择对象</param>
        /// <param name="element">元素</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddToSelection(this Selection selection, Element element)
        {
            // Reads the current ids, adds one and writes them all back, so the existing selection
            // is kept.
            ICollection<ElementId> ids = selection.GetElementIds();
            ids.Add(element.Id);
            selection.SetElementIds(ids);
        }

        /// <summary>
        /// 设置管道类型布管系统配置中某一分类下的管件设置，
        /// </summary>
        /// <param name="pipeType">管道类型</param>
        /// <param name="groupCode">0为管段，1为弯头，2为连接，3为四通，4为过渡件，5为活接头，10为管帽</param>
        /// <param name="elemId">元素Id</param>
        /// <param name="description">描述</param>
        /// <returns>是否成功</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SetSegmentFittingNotFirst(PipeType pipeType, int groupCode, ElementId elemId, string description)
        {
            bool bResult = false;
            RoutingPreferenceManager routPreManager = pipeType.RoutingPreferenceManager;
            RoutingPreferenceRuleGroupType rrgType = RoutingPreferenceRuleGroupType.Undefined;
            // Maps the numeric code to a rule group. Codes 6 to 9 and any other unknown code leave
            // the group Undefined, and the method returns false without changing anything.
            switch (groupCode)
            {
                case 0:
                    rrgType = RoutingPreferenceRuleGroupType.Segments;
                    break;
                case 1:
                    rrgType = RoutingPreferenceRuleGroupType.Elbows;
                    break;
                case 2:
                    rrgType = RoutingPreferenceRuleGroupType.Junctions;
                    break;
                case 3:
                    rrgType = RoutingPreferenceRuleGroupType.Crosses;
                    break;
                case 4:
                    rrgType = RoutingPreferenceRuleGroupType.Transitions;
                    break;
                case 5:
                    rrgType = RoutingPreferenceRuleGroupType.Unions;
                    break;
                case 10:
                    rrgType = RoutingPreferenceRuleGroupType.Caps;
                    break;

                default:
                    break;
            }

            if (rrgType != RoutingPreferenceRuleGroupType.Undefined)
            {
                for (int i = 0; i < routPreManager.GetNumberOfRules(rrgType); i++)
                {
                    // Removes only the first existing rule for this part and then stops; later
                    // duplicates stay in place.
                    if (elemId == routPreManager.GetRule(rrgType, i).MEPPartId)
                    {
                        routPreManager.RemoveRule(rrgType, i);
                        break;
                    }
                }
                // The new rule is appended after the existing ones, so a part that was already
                // present moves to the end. For example, elbows A, B, C with B re-added become A,
                // C, B. This changes the pipe type, so it needs an open transaction.
                routPreManager.AddRule(rrgType, new RoutingPreferenceRule(elemId, description));
                bResult = true;
            }
            return bResult;
        }

        /// <summary>
        /// 通过给出的法向量和原点坐标创建一个平面（法向量会被归一化）
        /// </summary>
        /// <param name="normal">法向量</param>
        /// <param name="origin">原点坐标</param>
        /// <returns>返回通过给出的法向量和原点坐标创建的一个平面</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Plane CreatePlanByNormalAndOrigin(XYZ normal, XYZ origin)
        {
            // Normalizing here lets callers pass a normal of any non-zero length.
            return Plane.CreateByNormalAndOrigin(normal.Normalize(), origin);
        }

        /// <summary>
        /// Mirrors the elements about inputPlan. The flag is passed as ElementTransformUtils'
        /// mirrorCopies argument: true keeps the originals and adds mirrored copies, false mirrors
        /// the originals themselves.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void MirrorElements(Document inputDoc, ICollection<ElementId> inputElementId, Plane inputPlan, bool ifNonCopy)
        {
            Autodesk.Revit.DB.ElementTransformUtils.MirrorElements(inputDoc, inputElementId, inputPlan, ifNonCopy);
        }
        /// <summary>
        /// 根据点和方向创建平面
        /// </summary>
        /// <param name="norm">方向</param>
        /// <param name="origin">点</param>
        /// <returns>返回点和方向下的平面</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Plane CreatePlane(XYZ norm, XYZ origin)
        {
            Plane plane = null;
            // Unlike CreatePlanByNormalAndOrigin, norm is passed as given, without normalizing.
            plane = Plane.CreateByNormalAndOrigin(norm, origin);
            return plane;
        }

        /// <summary>
        /// 镜像选择元素
        /// </summary>
        /// <param name="document">文档</param>
        /// <param name="elementsToMirror">镜像集合</param>
        /// <param name="plane">镜像平面</param>
        /// <param name="builtCategory">内置分类</param>
        /// <param name="mirrorCopies">是否为副本</param>
        /// <returns>返回镜像生成的图元Id集合</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<ElementId> MirrorElements(Document document, ICollection<ElementId> elementsToMirror, Plane plane, BuiltInCategory builtCategory, bool mirrorCopies = true)
        {
            List<ElementId> tmpElemIds = new List<ElementId>();
            // Returns the ids from ElementTransformUtils as a new list; mirrorCopies defaults to
            // true.
            tmpElemIds = ElementTransformUtils.MirrorElements(document, elementsToMirror, plane, mirrorCopies).ToList();
            return tmpElemIds;
        }

        /// <summary>
        /// 获取管道类型布管系统配置中某一分类对应的族类型
        /// </summary>
        /// <param name="pipeType">管道类型</param>
        /// <param name="groupCode">0为管段，1为弯头，2为连接，3为四通，4为过渡件</param>
        /// <returns>返回符合条件的ElementId集合</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<ElementId> GetSegmentFitting(PipeType pipeType, int groupCode)
        {
            IList<ElementId> lstElemId = new List<ElementId>();
            RoutingPreferenceManager routPreManager = pipeType.RoutingPreferenceManager;
            RoutingPreferenceRuleGroupType rrgType = RoutingPreferenceRuleGroupType.Undefined;
            // Only codes 0 to 4 are mapped here, so unions and caps return an empty list.
            switch (groupCode)
            {
                case 0:
                    rrgType = RoutingPreferenceRuleGroupType.Segments;
                    break;
                case 1:
                    rrgType = RoutingPreferenceRuleGroupType.Elbows;
                    break;
                case 2:
                    rrgType = RoutingPreferenceRuleGroupType.Junctions;
                    break;
                case 3:
                    rrgType = RoutingPreferenceRuleGroupType.Crosses;
                    break;
                case 4:
                    rrgType = RoutingPreferenceRuleGroupType.Transitions;
                    break;
                default:
                    break;
            }
            if (rrgType != RoutingPreferenceRuleGroupType.Undefined)
            {
                for (int i = 0; i < routPreManager.GetNumberOfRules(rrgType); i++)
                {
                    ElementId elemId = routPreManager.GetRule(rrgType, i).MEPPartId;
                    // Rules without a usable part id, either null or negative such as −1, are
                    // skipped.
                    if ((elemId == null) || (elemId.IntegerValue < 0))
                    {
                        continue;
                    }
                    lstElemId.Add(elemId);
                }
            }
            return lstElemId;
        }

        #endregion

        #region 管道的API

        /// <summary>
        /// 创建管道
        /// </summary>
        /// <param name="revitDocument">Revit的文档</param>
        /// <param name="pipingSystemType">管道系统类型</param>
        /// <param name="pipeType">管道类</param>
        /// <param name="level">标高</param>
        /// <param name="start">管道起始点</param>
        /// <param name="end">管道终点</param>
        /// <param name="diameter">直径</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Pipe CreatPipe(Document revitDocument, PipingSystemType pipingSystemType, PipeType pipeType, Level level, XYZ start, XYZ end, double diameter)
        {
            Pipe pipe = null;
            // Pipe.Create places the pipe on the level between start and end, using the system
            // type and pipe type ids of the passed elements.
            pipe = Pipe.Create(revitDocument, pipingSystemType.Id, pipeType.Id, level.Id, start, end);
            Parameter param = pipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
            // The diameter arrives in millimetres and is stored in feet, so 100 mm becomes about
            // 0.328 ft.
            param.Set(diameter / 304.8);
            // Regenerate brings the new diameter into the model before the pipe is returned.
            revitDocument.Regenerate();
            return pipe;
        }
        #endregion

        /// <summary>
        /// 通过给出的原点坐标和基准向量创建一个平面（基准向量会被标准化）
        /// </summary>
        /// <param name="origin">原点坐标</param>
        /// <param name="basisX">基准向量</param>
        /// <param name="baseY">基准向量</param>
        /// <returns>返回通过给出的原点坐标和基准向量创建的一个平面</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Plane CreatePlanByOriginAndBasis(this XYZ origin, XYZ basisX, XYZ baseY)
        {
            // Both axes are normalized, but they must still be perpendicular for the plane to be
            // created.
            return Plane.CreateByOriginAndBasis(origin, basisX.Normalize(), baseY.Normalize());
        }

        /// <summary>
        /// 获取未加载的RVT版本
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="rvtVersion"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool GetRevitVersionByNotOpenFile(string filePath, out int rvtVersion)
        {
            // −1 marks failure. The file header is read without opening the model.
            rvtVersion = -1;
            try
            {
                BasicFileInfo bf = BasicFileInfo.Extract(filePath);
                // Format must be a purely numeric string, such as '2016', which gives 2016. Any
                // other string throws, and the method returns false.
                rvtVersion = Convert.ToInt32(bf.Format);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 获取泵管件设置接头路径
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetTakeOffFittingPath()
        {
            // Starts from this assembly's file, takes its folder and then that folder's parent,
            // and appends two resource strings to the parent path as they are.
            string sPath = Assembly.GetExecutingAssembly().Location;
            sPath = Path.GetDirectoryName(sPath);
            string sLePath = Path.GetDirectoryName(sPath);
            string sValId = sLePath + StringResources.StringLoader.kEKFweocj(78);
            sValId += StringResources.StringLoader.kEKFweocj(140);
            return sValId;
        }

        /// <summary>
        /// 设置文本位置
        /// </summary>
        /// <param name="ptText">文字插入点</param>
        /// <param name="quar">象限</param>
        /// <param name="dH">高</param>
        /// <param name="dWidth">宽</param>
        /// <param name="view">视图</param>
        /// <returns>文本用线注释的起始点</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ GetTextNotePosition(XYZ ptText, int quar, double dH, double dWidth, View view)
        {
            // quar selects an offset, and the upward step at the end applies to every value. With
            // dH 0.0115 ft at scale 100, the step is 1.15 ft; the sideways step is 60 mm, about
            // 0.197 ft.
            XYZ ptStart = ptText;
            XYZ ptY = null;
            if (quar == 1)  // 右下
            {
                ptStart = ptStart + XYZ.BasisX * 60 / 304.8;
            }
            else if (quar == 3)// 左上
            {
                // Moves down by the same amount the final step adds back.
                ptY = -XYZ.BasisY * dH * view.Scale;
                ptStart = ptStart + ptY;
            }
            else if (quar == 4)//左下
            {
                ptY = -XYZ.BasisY * dH * view.Scale;
                ptStart = ptStart + XYZ.BasisX * 60 / 304.8;
                ptStart = ptStart + ptY;
            }
            // Results: 1 gives right 0.197 ft and up 1.15 ft; 3 gives ptText itself; 4 gives right
            // 0.197 ft only; 2 or any other value gives up 1.15 ft only.
            ptStart = ptStart + XYZ.BasisY * dH * view.Scale;
            return ptStart;
        }
        /// <summary>
        /// 计算钢筋的驱动曲线
        /// </summary>
        /// <param name="inputRebar">Rebar input rebar to be processed</param>
        /// <returns>The list of driver lines</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<Curve> ComputeRebarDrivingCurves(this Rebar inputRebar)
        {
            // Delegates to ComputeDrivingCurves below, which goes through the shape-driven
            // accessor.
            return ComputeDrivingCurves(inputRebar);
        }
        /// <summary>
        /// 获取边界段对应的图元Id及链接图元Id
        /// </summary>
        /// <param name="inputBoundarySegment">边界段</param>
        /// <param name="linkedElementId">链接图元Id</param>
        /// <returns>返回边界段对应的图元Id</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ElementId GetBoundarySegmentElementId(BoundarySegment inputBoundarySegment, out ElementId linkedElementId)
        {
            ElementId elemId = null;
            linkedElementId = null;
            // Both ids are read straight from the segment; the linked one is returned through the
            // out parameter.
            elemId = inputBoundarySegment.ElementId;
            linkedElementId = inputBoundarySegment.LinkElementId;
            return elemId;
        }

        /// <summary>
        /// 通过BuiltInParameter获取族参数
        /// </summary>
        /// <param name="elem">图元</param>
        /// <param name="parameterId">内置参数</param>
        /// <returns>返回一个内置族参数</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Parameter get_Parameter(Element elem, BuiltInParameter parameterId)
        {
            // Same lookup as GetParameter with a built-in id, but as a plain static call.
            return elem.get_Parameter(parameterId);
        }
        /// <summary>
        /// 通过Definition获取族参数
        /// </summary>
        /// <param name="elem">图元</param>
        /// <param name="definition">定义</param>
        /// <returns>Element中属性为definition的Parameter</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Parameter get_Parameter(Element elem, Definition definition)
        {
            return elem.get_Parameter(definition);
        }
        /// <summary>
        /// 通过guid获取族参数
        /// </summary>
        /// <param name="elem">图元</param>
        /// <param name="guid">参数id</param>
        /// <returns>返回一个guid的参数</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Parameter get_Parameter(Element elem, Guid guid)
        {
            return elem.get_Parameter(guid);
        }

        /// <summary>
        /// 获取标记
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetMark(this Element elem)
        {
            // Returns empty when the element has no Mark parameter. AsString can still return null
            // when the parameter has no value.
            Parameter param = elem.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
            if (param == null) return string.Empty;
            return param.AsString();
        }
        /// <summary>
        /// 获取参数
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="paramName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Parameter get_Parameter(Element elem, string paramName)
        {
            Parameter param = null;
            param = elem.LookupParameter(paramName);
            return param;
        }
        /// <summary>
        /// 获取标高 
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Level GetHYLevel(this Element elem)
        {
            Level level = null;
            // Elements not tied to a level have an invalid LevelId, and GetElement then yields
            // null.
            level = elem.Document.GetElement(elem.LevelId) as Level;
            return level;
        }

        /// <summary>
        /// 获取族类型的族名称
        /// </summary>
        /// <param name="fs">族类型</param>
        /// <returns>相应的族名称</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetFamilyNameBySymbol(this FamilySymbol fs)
        {
            string str = "";
            str = fs.FamilyName;
            return str;
        }

        /// <summary>
        /// 设置文本位置
        /// </summary>
        /// <param name="pt">文字插入点</param>
        /// <param name="txtAlign">单元格内文本对齐方式</param>
        /// <param name="dCellHeight">单元格高度</param>
        /// <param name="dCellWidth">单元格宽度</param>
        /// <param name="txtHeight">文本高度</param>
        /// <param name="dpiY">设备的物理列/英寸/象素比例</param>
        /// <param name="scale">视图比例</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetTextNotePosition(ref XYZ pt, TextAlignFlags txtAlign, double dCellHeight,
                                                       double dCellWidth, double txtHeight, double dpiY, double scale)
        {
            // d is a small margin in feet, scaled by the view scale in each case. At dpiY 96 and
            // scale 100, it is about 0.174 ft.
            double d = 2 / dpiY * 0.08333;  //尺寸比例系数
            // Only exact flag combinations match a case. Any other value, including a single flag,
            // falls to the default, which matches the top-left case.
            switch (txtAlign)
            {
                // pt starts at the cell's lower-left corner. Top rows go up by the full cell
                // height and then step down by the margin; left columns step right by the margin.
                case TextAlignFlags.TEF_ALIGN_TOP | TextAlignFlags.TEF_ALIGN_LEFT:       //左上
                    pt = pt + XYZ.BasisY * dCellHeight;
                    pt = pt + XYZ.BasisX * d * scale;
                    pt = pt - XYZ.BasisY * d * scale;
                    break;
                case TextAlignFlags.TEF_ALIGN_MIDDLE | TextAlignFlags.TEF_ALIGN_LEFT:    //左中
                    // Middle rows go up by half of cell height plus text height, so a 1.0 ft cell
                    // with 0.2 ft text gives 0.6 ft. They get no vertical margin.
                    pt = pt + XYZ.BasisY * 0.5 * (dCellHeight + txtHeight);
                    pt = pt + XYZ.BasisX * d * scale;
                    break;
                case TextAlignFlags.TEF_ALIGN_BOTTOM | TextAlignFlags.TEF_ALIGN_LEFT:    //左下
                    // Bottom rows go up by the text height plus the margin.
                    pt = pt + XYZ.BasisY * txtHeight;
                    pt = pt + XYZ.BasisX * d * scale;
                    pt = pt + XYZ.BasisY * d * scale;
                    break;
                case TextAlignFlags.TEF_ALIGN_TOP | TextAlignFlags.TEF_ALIGN_CENTER:     //中上
                    pt = pt + XYZ.BasisX * 0.5 * dCellWidth;
                    pt = pt + XYZ.BasisY * dCellHeight;
                    pt = pt - XYZ.BasisY * d * scale;
                    break;
                case TextAlignFlags.TEF_ALIGN_MIDDLE | TextAlignFlags.TEF_ALIGN_CENTER:  //中
                    pt = pt + XYZ.BasisX * 0.5 * dCellWidth;
                    pt = pt + XYZ.BasisY * 0.5 * (dCellHeight + txtHeight);
                    break;
                case TextAlignFlags.TEF_ALIGN_BOTTOM | TextAlignFlags.TEF_ALIGN_CENTER:  //中下
                    pt = pt + XYZ.BasisY * txtHeight;
                    pt = pt + XYZ.BasisX * 0.5 * dCellWidth;
                    pt = pt + XYZ.BasisY * d * scale;
                    break;
                case TextAlignFlags.TEF_ALIGN_TOP | TextAlignFlags.TEF_ALIGN_RIGHT:      //右上
                    pt = pt + XYZ.BasisX * dCellWidth;
                    pt = pt + XYZ.BasisY * dCellHeight;
                    pt = pt - XYZ.BasisX * d * scale;
                    pt = pt - XYZ.BasisY * d * scale;
                    break;
                case TextAlignFlags.TEF_ALIGN_MIDDLE | TextAlignFlags.TEF_ALIGN_RIGHT:   //右中
                    pt = pt + XYZ.BasisX * dCellWidth;
                    pt = pt + XYZ.BasisY * 0.5 * (dCellHeight + txtHeight);
                    pt = pt - XYZ.BasisX * d * scale;
                    break;
                case TextAlignFlags.TEF_ALIGN_BOTTOM | TextAlignFlags.TEF_ALIGN_RIGHT:   //右下
                    pt = pt + XYZ.BasisX * dCellWidth;
                    pt = pt + XYZ.BasisY * txtHeight;
                    pt = pt - XYZ.BasisX * d * scale;
                    pt = pt + XYZ.BasisY * d * scale;
                    break;
                default:                                                             //默认左上
                    pt = pt + XYZ.BasisY * dCellHeight;
                    pt = pt + XYZ.BasisX * d * scale;
                    pt = pt - XYZ.BasisY * d * scale;
                    break;
            }
        }

        /// <summary>
        /// 设置文本的起始位置
        /// </summary>
        /// <param name="ptText">文字输入点</param>
        /// <param name="quar">象限</param>
        /// <param name="dH">高度</param>
        /// <param name="dWidth">宽度</param>
        /// <param name="view">视图</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ GetTextNotePositions(XYZ ptText, int quar, double dH, double dWidth, View view)
        {
            XYZ ptStart = ptText;
            XYZ ptY = null;
            // quar chooses the offset, and the upward step by dH × scale at the end applies to
            // every value.
            if (quar == 1)  // 右下
            {
                ptStart = ptStart + XYZ.BasisX * 60 / 304.8;
            }
            else if (quar == 3) // 左上
            {
                ptY = -XYZ.BasisY * dH * view.Scale;
                ptStart = ptStart + ptY;
            }
            else if (quar == 4)  //左下
            {
                ptY = -XYZ.BasisY * dH * view.Scale;
                ptStart = ptStart + XYZ.BasisX * 60 / 304.8;
            }
            // Results: 1 gives right 60 mm and up dH × scale; 3 gives ptText itself; 4 gives right
            // 60 mm and up dH × scale; any other value gives up dH × scale only.
            ptStart = ptStart + XYZ.BasisY * dH * view.Scale;
            return ptStart;
        }


        /// <summary>
        /// 获取文本注释的像素坐标
        /// </summary>
        /// <param name="txtNote"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ GetTextNoteCoord(TextNote txtNote)
        {
            XYZ coor = null;
            // Coord is the note's placement point in model coordinates.
            coor = txtNote.Coord;
            return coor;
        }
        /// <summary>
        /// 设置文本注释的像素坐标
        /// </summary>
        /// <param name="txtNote"></param>
        /// <param name="ptCoord"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetTextNoteCoord(TextNote txtNote, XYZ ptCoord)
        {
            // Setting Coord moves the note, which needs an open transaction.
            txtNote.Coord = ptCoord;
        }
        /// <summary>
        /// 获取文本宽度
        /// </summary>
        /// <param name="txtNote">文本</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetTextNoteWidth(TextNote txtNote)
        {
            double width = 0;
            // Returns the raw paper-space width. Unlike the two-argument overload, it is not
            // multiplied by any scale.
            width = txtNote.Width;
            return width;
        }
        /// <summary>
        /// 设置文本宽度
        /// </summary>
        /// <param name="txtNote">文本类型</param>
        /// <param name="dWidth">宽度</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetTextNoteWidth(TextNote txtNote, double dWidth)
        {
            // The width is in paper feet; GetMinimumAllowedWidth and GetMaximumAllowedWidth below
            // give the limits for a type.
            txtNote.Width = dWidth;
        }

        /// <summary>
        ///     Returns a typed <see cref="IEnumerable{Connector}"/> from the <paramref name="connectorSet"/>
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<Connector> AsEnumerable(this ConnectorSet connectorSet) =>
            connectorSet == null ? Enumerable.Empty<Connector>() : connectorSet.OfType<Connector>();

        /// <summary>
        ///     Returns a typed <see cref="IEnumerable{Connector}"/> from the <paramref name="connectorManager"/>
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<Connector> AsEnumerable(this ConnectorManager connectorManager) =>
            connectorManager == null ? Enumerable.Empty<Connector>() : AsEnumerable(connectorManager.Connectors);

        /// <summary>
        ///     Returns the distance from <paramref name="connector"/> origin to <paramref name="point"/>
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetDistanceTo(this Connector connector, XYZ point) => connector.Origin.DistanceTo(point);

        /// <summary>
        /// Check if the connector type is one of the given connector types
        /// </summary>
        /// <param name="connector"></param>
        /// <param name="connectorTypes"></param>
        /// <returns>true if yes, false if no</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsTypeMatch(this Connector connector, params ConnectorType[] connectorTypes) => connectorTypes.Contains(connector.ConnectorType);

        /// <summary>
        ///     Returns true for end, curve and physical connectors, the ones that sit on real geometry
        /// </summary>
        private static bool IsEndOrCurveOrPhysical(Connector connector) =>
            connector.IsTypeMatch(ConnectorType.End, ConnectorType.Curve, ConnectorType.Physical);

        /// <summary>
        ///     Returns True if given connector is attached to the same spatial location than <paramref name="connectorOther"/>
        /// </summary>        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsSamePositionTo(this Connector connector, Connector connectorOther)
        {
            // Connected connectors count as being in the same position straight away. Otherwise
            // both must have the same connector type, and it must be End, Curve or Physical.
            if (connector.IsConnectedTo(connectorOther))
                return true;
            if (connector.ConnectorType != connectorOther.ConnectorType ||
                !IsEndOrCurveOrPhysical(connector) || !IsEndOrCurveOrPhysical(connectorOther))
                return false;
            // Origins must coincide within Revit's tolerance.
            if (!connector.Origin.IsAlmostEqualTo(connectorOther.Origin))
                return false;
            // Both must also reference at least one common connector of those types, as judged by
            // ConnectorPositionEquality; equal origins alone are not enough.
            var refSelf = connector.AllRefs.AsEnumerable().Where(IsEndOrCurveOrPhysical);
            var refOther = connectorOther.AllRefs.AsEnumerable().Where(IsEndOrCurveOrPhysical);
            var refIsecSelf = refSelf.Intersect(refOther, new ConnectorPositionEquality());
            return refIsecSelf.Any();
        }

        /// <summary>
        ///     Returns the angle size between given connectors looking the dot pdoruct of the basis Z-coordinates
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetAngleTo(this Connector connector, Connector connectorOther)
        {
            // Compares the connectors' Z axes. AngleTo returns a value from 0 to π, so connectors
            // pointing in opposite directions give π.
            XYZ dirSelf = connector.CoordinateSystem.BasisZ;
            XYZ dirOther = connectorOther.CoordinateSystem.BasisZ;
            return dirSelf.AngleTo(dirOther);
        }

        /// <summary>
        ///     Returns a connector if it is connected to another connector from a different owner or null
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Connector GetConnectedConnector(this Connector connector) =>
            connector == null || !connector.IsConnected ? null :
            connector.AllRefs.AsEnumerable().FirstOrDefault(c => c.Owner.Id != connector.Owner.Id && IsEndOrCurveOrPhysical(c));

        /// <summary>
        ///     Returns a <see cref="MEPSystemClassification"/> the connector belongs/can belong to
        /// </summary>        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MEPSystemClassification GetSystemClass(this Connector connector)
        {
            // A null connector gives Undefined.
            if (connector == null)
                return MEPSystemClassification.UndefinedSystemClassification;
            // The domain's own system-type enum is cast by number to MEPSystemClassification. Any
            // other domain gives Undefined.
            switch (connector.Domain)
            {
                case Domain.DomainPiping:
                    return (MEPSystemClassification)connector.PipeSystemType;
                case Domain.DomainHvac:
                    return (MEPSystemClassification)connector.DuctSystemType;
                case Domain.DomainElectrical:
                    return (MEPSystemClassification)connector.ElectricalSystemType;
            }
            return MEPSystemClassification.UndefinedSystemClassification;
        }

        /// <summary>
        ///     Returns a string with the name of the <see cref="Element"/> owner MEP System of the given <paramref name="connector"/> if any
        /// </summary>        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetSystemName(this Connector connector) => connector == null || connector.MEPSystem == null ? "" : connector.MEPSystem.Name;


        /// <summary>
        ///     Returns the nearest item in a collection of <paramref name="connectors"/> to the given <paramref name="point"/> or null
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Connector GetNearestConnector(this IEnumerable<Connector> connectors, XYZ point)
        {
            // Any, Count and the loop each enumerate the sequence, so a lazy source is walked
            // several times.
            if (connectors == null || !connectors.Any())
                return null;
            if (connectors.Count() == 1)
                return connectors.First();
            Connector nearest = null;
            double nearestDist = double.MaxValue;
            foreach (Connector source in connectors)
            {
                double lastDist = source.GetDistanceTo(point);
                // Strict less-than keeps the first of several equally near connectors.
                if (lastDist < nearestDist)
                {
                    nearest = source;
                    nearestDist = lastDist;
                }
            }
            return nearest;
        }

        /// <summary>
        ///     Returns the farest item in a collection of <paramref name="connectors"/> to the given <paramref name="point"/> or null
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Connector GetFarestConnector(this IEnumerable<Connector> connectors, XYZ point)
        {
            if (connectors == null || !connectors.Any())
                return null;
            if (connectors.Count() == 1)
                return connectors.First();
            Connector farest = null;
            // Starting below every possible distance ensures the first connector is taken; on
            // ties, the first one is kept.
            double farestDist = double.MinValue;
            foreach (Connector source in connectors)
            {
                double lastDist = source.GetDistanceTo(point);
                if (lastDist > farestDist)
                {
                    farest = source;
                    farestDist = lastDist;
                }
            }
            return farest;
        }

        #region Element/Connectors
        /// <summary>
        ///     Returns true if <paramref name="element"/> has related <see cref="Connector"/>
        ///     instances: <see cref="MEPCurve"/> or <see cref="FamilyInstance"/> with non-null MEPModel
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool HasConnectors(this Element element) =>
            element is MEPCurve || (element is FamilyInstance && ((FamilyInstance)element).MEPModel != null);

        /// <summary>
        ///     Returns a <see cref="ConnectorManager"/> of the given <paramref name="element"/> as <see cref="MEPCurve"/> or
        ///     <see cref="FamilyInstance"/> with non-null MEPModel. Null if not found.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ConnectorManager GetConnectorManager(this Element element)
        {
            // A family instance gives its MEPModel's manager, or null when it has no MEPModel. An
            // MEP curve gives its own manager, and any other element gives null.
            if (element is FamilyInstance fitting)
            {
                return fitting.MEPModel == null ? null : fitting.MEPModel.ConnectorManager;
            }
            else if (element is MEPCurve curve)
            {
                return curve.ConnectorManager;
            }
            return null;
        }

        /// <summary>
        ///     Returns a <see cref="IEnumerable{Connector}"/> of the given <paramref name="element"/> as
        ///     <see cref="HasConnectors"/> or empty sequence.
        /// </summary>        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<Connector> GetConnectors(this Element element)
        {
            ConnectorManager manager = element.GetConnectorManager();
            // Never returns null: elements without connectors yield an empty sequence.
            return manager == null ? Enumerable.Empty<Connector>() : manager.AsEnumerable();
        }

        /// <summary>
        ///     Returns a <see cref="IEnumerable{Connector}"/> of the given <paramref name="element"/> as
        ///     <see cref="HasConnectors"/> or empty sequence filtered by the given <paramref name="predicate"/>
        /// </summary>        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<Connector> GetConnectors(this Element element, Func<Connector, bool> predicate)
        {
            IEnumerable<Connector> connectors = element.GetConnectors();
            // Filtering is lazy, so the predicate runs only when the result is enumerated.
            return connectors == null ? Enumerable.Empty<Connector>() : connectors.Where(predicate);
        }

        /// <summary>
        ///     Returns a <see cref="IEnumerable{Connector}"/> of the given <paramref name="element"/> as
        ///     <see cref="HasConnectors"/> or empty sequence filtered by the given <paramref name="connType"/>
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<Connector> GetConnectors(this Element element, ConnectorType connType) =>
            element.GetConnectors(con => con.ConnectorType == connType);

        /// <summary>
        ///     Returns the nearest <paramref name="elem"/> <see cref="Connector"/> from the given <paramref name="selectPoint"/>
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Connector GetNearestConnector(this Element elem, XYZ selectPoint)
        {
            // Any exception during the lookup returns null instead of being thrown.
            try
            {
                IEnumerable<Connector> connectors = elem.GetConnectors();
                if (connectors == null || !connectors.Any())
                    return null;
                return connectors.GetNearestConnector(selectPoint);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        ///     Returns the farest <paramref name="elem"/> <see cref="Connector"/> from the given <paramref name="selectPoint"/>
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Connector GetFarestConnector(this Element elem, XYZ selectPoint)
        {
            // Unlike the element overload of GetNearestConnector, exceptions are thrown to the
            // caller here.
            IEnumerable<Connector> connectors = elem.GetConnectors();
            if (connectors == null || !connectors.Any())
                return null;
            return connectors.GetFarestConnector(selectPoint);
        }

        /// <summary>
        ///     Returns the first of the given <paramref name="elem"/> <see cref="Connector"/> instances that is not connected
        /// </summary>        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Connector GetFirstOpenConnector(this Element elem)
        {
            IEnumerable<Connector> connectors = elem.GetConnectors();
            // First connector that is not connected, or null when all are connected or there are
            // none.
            return connectors == null ? null : connectors.FirstOrDefault(con => !con.IsConnected);
        }
        #endregion

        /// <summary>
        ///     Returns a <see cref="string"/> with the concatenation of the <see cref="FamilyInstance"/>
        ///     name and <see cref="Family"/> name to which it belongs or empty if the given <paramref name="fi"/> is null
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetFamilyInstanceName(this FamilyInstance fi)
        {
            if (fi == null)
                return string.Empty;
            string instanceName = fi.Name;
            string familyName = fi.Symbol.Family.Name;
            // Family name, then a resource separator, then the instance name.
            return familyName + StringResources.StringLoader.kEKFweocj(154) + instanceName;
        }

        /// <summary>
        ///     Returns true if the <see cref="Category"/> name of the given <paramref name="elem"/> instance matches the <paramref name="buildInCat"/>
        /// </summary>        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsCategory(this Element elem, BuiltInCategory buildInCat)
        {
            if (elem == null)
                return false;
            // Categories are matched by name, not by id. A null lookup result gives false, and an
            // element without a category throws on elem.Category.Name.
            Category category = elem.Document.Settings.Categories.get_Item(buildInCat);
            return category != null && elem.Category.Name == category.Name;

        }

        #region MEPSystems
        /// <summary>
        ///     Returns true if the <see cref="Category"/> name of the given <paramref name="elem"/> instance is
        ///     <see cref="IsDuctSystemObject"/> or <see cref="IsPipingSystemObject"/>
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsMEPSystemObject(this Element elem) => elem.IsDuctSystemObject() || elem.IsPipingSystemObject();

        /// <summary>
        ///     Returns true if the given <paramref name="elem"/> instance is a <see cref="MEPCurve"/>
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsMEPCurve(this Element elem) => elem is MEPCurve;

        /// <summary>
        ///     Returns true if the <see cref="Category"/> name of the given <paramref name="elem"/> instance
        ///     is <see cref="IsDuct"/>, <see cref="IsFlexDuct"/>, <see cref="IsDuctAccessory"/>, <see cref="IsDuctFitting"/> or <see cref="IsDuctTerminal"/>
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsDuctSystemObject(this Element elem) =>
            elem.IsDuct() ||
            elem.IsFlexDuct() ||
            elem.IsDuctAccessory() ||
            elem.IsDuctFitting() ||
            elem.IsDuctTerminal();

        /// <summary>
        ///     Returns true if the <see cref="Category"/> name of the given <paramref name="elem"/> instance
        ///     is <see cref="IsPipe"/>, <see cref="IsPipeAccessory"/>, <see cref="IsPipeFitting"/> or <see cref="IsFlexPipe"/>
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsPipingSystemObject(this Element elem) =>
            elem.IsPipe() ||
            elem.IsPipeAccessory() ||
            elem.IsPipeFitting() ||
            elem.IsFlexPipe();

        /// <summary>
        ///     Returns true if <paramref name="element"/> is a Duct ( Category: OST_DuctCurves ) instance
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsDuct(this Element element) => element.IsCategory(BuiltInCategory.OST_DuctCurves);

        /// <summary>
        ///     Returns true if <paramref name="element"/> is a Flex Duct ( Category: OST_FlexDuctCurves ) instance
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsFlexDuct(this Element element) => element.IsCategory(BuiltInCategory.OST_FlexDuctCurves);

        /// <summary>
        ///     Returns true if <paramref name="element"/> is a Duct Fitting ( Category: OST_DuctFitting ) instance
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsDuctFitting(this Element element) => element.IsCategory(BuiltInCategory.OST_DuctFitting);

        /// <summary>
        ///     Returns true if <paramref name="element"/> is a Duct Accessory ( Category: OST_DuctAccessory ) instance
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsDuctAccessory(this Element element) => element.IsCategory(BuiltInCategory.OST_DuctAccessory);

        /// <summary>
        ///     Returns true if <paramref name="element"/> is a Duct Terminal ( Category: OST_DuctTerminal ) instance
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsDuctTerminal(this Element element) => element.IsCategory(BuiltInCategory.OST_DuctTerminal);

        /// <summary>
        ///     Returns true if <paramref name="element"/> is a Pipe ( Category: OST_PipeCurves ) instance
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsPipe(this Element element) => element.IsCategory(BuiltInCategory.OST_PipeCurves);

        /// <summary>
        ///     Returns true if <paramref name="element"/> is a Flex Pipe ( Category: OST_FlexPipeCurves ) instance
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsFlexPipe(this Element element) => element.IsCategory(BuiltInCategory.OST_FlexPipeCurves);

        /// <summary>
        ///     Returns true if <paramref name="element"/> is a Pipe Fitting ( Category: OST_PipeFitting ) instance
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsPipeFitting(this Element element) => element.IsCategory(BuiltInCategory.OST_PipeFitting);

        /// <summary>
        ///     Fixtures category
        /// </summary>
        private const BuiltInCategory FixturesCategory = (BuiltInCategory)(-2000140);

        /// <summary>
        ///     Returns true if <paramref name="element"/> is a Fixtures category instance
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsFixtures(this Element element) => element.IsCategory(FixturesCategory);

        /// <summary>
        ///     Returns true if <paramref name="element"/> is a Pipe Accessory ( Category: OST_PipeAccessory ) instance
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsPipeAccessory(this Element element) => element.IsCategory(BuiltInCategory.OST_PipeAccessory);

        /// <summary>
        ///     Returns true if <paramref name="element"/> is a Mechanical Equipment ( Category: OST_MechanicalEquipment ) instance
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsMechanicalEquipment(this Element element) => element.IsCategory(BuiltInCategory.OST_MechanicalEquipment);

        /// <summary>
        ///     If the given is a <see cref="FamilyInstance"/> MEP Fabrication part or accessory, returns a <see cref="MEPModel"/> instance
        ///     with information of the item such as the <see cref="MEPSystem"/> object associated or null if not
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MEPModel GetMEPModel(this Element element)
        {
            FamilyInstance fi = element as FamilyInstance;
            // Elements that are not family instances give null.
            return fi == null ? null : fi.MEPModel;
        }

        /// <summary>
        ///     Returns the <see cref="MEPSystemClassification"/> of the given <paramref name="element"/> first Connector, if any
        /// </summary>        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MEPSystemClassification GetSystemClass(this Element element)
        {
            var connectors = element.GetConnectors();
            // Only the first connector decides the result; other connectors on the element are not
            // examined.
            return connectors == null || !connectors.Any() ? MEPSystemClassification.UndefinedSystemClassification : connectors.FirstOrDefault().GetSystemClass();
        }

        /// <summary>
        ///     Returns the distance from <paramref name="elem"/> nearest <see cref="Connector"/> and <paramref name="point"/>
        /// </summary>                
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetConnectorMinDistanceTo(this Element elem, XYZ point)
        {
            Connector nearest = elem.GetNearestConnector(point);
            // An element with no connector gives double.MaxValue, so it sorts last in a
            // nearest-first comparison.
            return nearest == null ? double.MaxValue : nearest.Origin.DistanceTo(point);
        }

        /// <summary>
        ///     Returns true if the <see cref="Element"/> is under a <see cref="MEPSystem"/> that contains <paramref name="systemName"/> in part or fully
        /// </summary>                
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ContainsSystemName(this Element elem, string systemName)
        {
            // Starts as true, so a null system name matches any search string.
            bool containsName = true;
            string name = elem.GetSystemName();
            // GetSystemName returns empty when the parameter is missing, and ''.Contains(x) is
            // true only when x is empty. AsString can give null for an unset value, which leaves
            // the result true.
            if (name != null)
                containsName = name.Contains(systemName);
            return containsName;
        }

        /// <summary>
        ///     Returns true if the <see cref="Element"/> parameters contain a <see cref="BuiltInParameter"/>
        /// </summary>        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool HasParameter(this Element elem, BuiltInParameter parameterId) => elem.get_Parameter(parameterId) != null;

        /// <summary>
        ///     Returns the <see cref="Element"/> <see cref="MEPSystem"/> Name if the system name parameter is found or empty string
        /// </summary>        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetSystemName(this Element elem)
        {
            var param = elem.get_Parameter(BuiltInParameter.RBS_SYSTEM_NAME_PARAM);
            if (param == null)
                return "";
            return param.AsString();
        }

        /// <summary>
        ///     Returns the <see cref="Element"/> system type name if the system type parameter is found or empty string
        /// </summary>        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetSystemTypeName(this Element elem)
        {
            var param = elem.get_Parameter(BuiltInParameter.RBS_SYSTEM_TYPE_PARAM);
            if (param == null)
                return "";
            // The parameter stores the system type's element id. That element's Name is returned,
            // or empty when the id does not resolve.
            ElementId paraValId = param.AsElementId();
            Element elemValId = elem.Document.GetElement(paraValId);
            return elemValId == null ? "" : elemValId.Name;
        }

        /// <summary>
        /// 判断风管是否为回风系统
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsDuctReturnSystem(this Element elem)
        {
            var param = elem.get_Parameter(BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM);
            if (param == null) return false;
            // The stored id must resolve to a MechanicalSystem whose type is return air; any
            // missing step gives false.
            ElementId paraValId = param.AsElementId();
            MechanicalSystem mechSystem = elem.Document.GetElement(paraValId) as MechanicalSystem;
            if (mechSystem == null) return false;
            return mechSystem.SystemType == DuctSystemType.ReturnAir;

        }

        #endregion

        #region vector
        /// <summary>
        /// 判断两个向量是否平行 方法：单位化判断
        /// </summary>
        /// <param name="vec1">向量vec1</param>
        /// <param name="vec2">向量vec2</param>
        /// <returns>向量vec1和向量vec2是否平行</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsParallelTo(this XYZ vec1, XYZ vec2)
        {
            XYZ tvec1 = vec1.Normalize();
            XYZ tvec2 = vec2.Normalize();
            // Both vectors are normalized and then compared for equal or opposite direction within
            // Revit's tolerance, so (1,0,0) and (−3,0,0) count as parallel.
            return tvec1.IsAlmostEqualTo(tvec2) || tvec1.IsAlmostEqualTo(tvec2.Negate());
        }

        /// <summary>
        /// 判断两个向量方向是否一致
        /// </summary>
        /// <param name="vec1">向量vec1</param>
        /// <param name="vec2">向量vec2</param>
        /// <returns>返回向量vec1和向量vec2方向是否一致</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsSameDirectionTo(this XYZ vec1, XYZ vec2)
        {
            // Opposite vectors give false; only the direction is compared, not the length.
            return vec1.Normalize().IsAlmostEqualTo(vec2.Normalize());
        }

        /// <summary>
        /// 判断两个向量是否垂直
        /// </summary>
        /// <param name="vec1">向量vec1</param>
        /// <param name="vec2">向量vec2</param>
        /// <returns>返回向量vec1和向量vec2是否垂直</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsPerpendicularTo(this XYZ vec1, XYZ vec2)
        {
            // Uses the raw dot product, so the 0.001 limit depends on length. Unit vectors 89.95°
            // apart pass (dot ≈ 0.00087), while (10,0,0) and (0.001,1,0) give 0.01 and fail.
            return Math.Abs(vec1.DotProduct(vec2)) < 0.001;
        }

        /// <summary>
        /// 判断vec和平面是否垂直
        /// </summary>
        /// <param name="vec">向量</param>
        /// <param name="plane">平面</param>
        /// <returns>返回vec和平面是否垂直</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsPerpendicularTo(this XYZ vec, PlanarFace plane)
        {
            // A vector is perpendicular to a face when it is parallel to the face's normal.
            return vec.IsParallelTo(plane.FaceNormal);
        }

        /// <summary>
        /// 判断vec和 XY平面是否平行
        /// </summary>
        /// <param name="vec">向量</param>
        /// <returns>返回vec和 XY平面是否平行</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsParallelToXYPlane(this XYZ vec)
        {
            // Tests the raw Z component, so the allowed tilt shrinks as the vector gets longer:
            // (1,0,0.0005) passes and (1000,0,1) does not.
            return Math.Abs(vec.Z) < 0.001;
        }
        #endregion

        #region 点的扩展，极坐标扩展
        /// <summary>
        ///     Returns a new <see cref="XYZ"/> with the incremented values from XYZ point by X, Y anz Z vector values
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ Polar(this XYZ basePoint, XYZ vec)
        {
            // Plain vector addition; vec is not normalized or scaled.
            return basePoint + vec;
        }

        /// <summary>
        ///     Returns a new <see cref="XYZ"/> with the incremented values from XYZ point using the angle and length values to determinate the vector
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ Polar(this XYZ basePoint, double angle, double length) =>
            basePoint + length * new XYZ(Math.Cos(angle), Math.Sin(angle), 0);
        #endregion

        #region 获取边界
        /// <summary>
        /// 获取当前边界段所对应的曲线
        /// </summary>
        /// <param name="segment">边界段</param>
        /// <returns>返回当前边界段所对应的曲线</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Curve GetCurve(this BoundarySegment segment)
        {
            Curve curve = null;
            // Reads the segment's curve directly.
            curve = segment.GetCurve();
            return curve;
        }

        /// <summary>
        /// 获取当前边界段所对应的图元（针对链接文件之外的图元）
        /// </summary>
        /// <param name="segment">边界段</param>
        /// <param name="doc">文档</param>
        /// <returns>返回当前边界段所对应的图元（针对链接文件之外的图元）</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Element GetElement(this BoundarySegment segment, Document doc)
        {
            if (doc == null)
            {
                return null;
            }
            Element el = null;
            // Resolves the segment's ElementId in the given doc; a null doc gives null.
            el = doc.GetElement(segment.ElementId);
            return el;
        }

        /// <summary>
        /// 获取平面的法向量
        /// </summary>
        /// <param name="face">平面</param>
        /// <returns>返回平面的法向量</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ FaceNormal(this PlanarFace face)
        {
            XYZ normal = null;
            // Returns the face's stored normal as it is.
            normal = face.FaceNormal;
            return normal;
        }
        #endregion

        #region 注释标记
        /// <summary>
        /// 获取文本类型注释的固定引导线。
        /// </summary>
        /// <param name="textNote">文本类型注释</param>
        /// <returns>返回文本类型注释的固定引导线。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static LeaderArray HyGetLeaders(this TextNote textNote)
        {
            LeaderArray leaders = null;
            leaders = new LeaderArray();
            // Copies the leaders into a new LeaderArray; a note without leaders gives an empty
            // array.
            foreach (Leader leader in textNote.GetLeaders())
            {
                leaders.Append(leader);
            }
            return leaders;
        }

        /// <summary>
        /// 检索隶属于材质、构件、族实例、房间、多类别标记、空间或系统族实例以及技术注释的可选引导线。
        /// </summary>
        /// <param name="symbol">支持注释的引导线的元素</param>
        /// <returns>返回检索隶属于材质、构件、族实例、房间、多类别标记、空间或系统族实例以及技术注释的可选引导线。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static LeaderArray HyGetLeaders(this AnnotationSymbol symbol)
        {
            LeaderArray leaders = null;
            leaders = new LeaderArray();
            // Same copy as the text note overload, reading from the annotation symbol.
            foreach (Leader leader in symbol.GetLeaders())
            {
                leaders.Append(leader);
            }
            return leaders;
        }

        /// <summary>
        /// 将轴网投影到所有标高上
        /// </summary>
        /// <param name="grid">轴网</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void HyExtendToAllLevels(this Grid grid)
        {
        }

        /// <summary>
        /// 获取绘图平面
        /// </summary>
        /// <param name="refPlane">参照平面</param>
        /// <returns>返回绘图平面</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Plane GetRefPlane(this ReferencePlane refPlane)
        {
            Plane plane = null;
            // Returns the plane of the reference plane.
            plane = refPlane.GetPlane();
            return plane;
        }

        /// <summary>
        /// 获取用于约束操作的参照
        /// </summary>
        /// <param name="level">标高</param>
        /// <returns>返回用于约束操作的参照</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Reference PlaneReference(this Level level)
        {
            Reference reference = null;
            // Returns the level's plane reference, for use in constraints.
            reference = level.GetPlaneReference();
            return reference;
        }

        /// <summary>
        /// 改变标高类型
        /// </summary>
        /// <param name="level">标高</param>
        /// <param name="levelType">标高类型</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ChangeLevelType(this Level level, LevelType levelType)
        {
            // Changes the level's type id, which needs an open transaction.
            level.ChangeTypeId(levelType.Id);
        }

        /// <summary>
        /// 获取标高的标高类型
        /// </summary>
        /// <param name="level">标高</param>
        /// <param name="doc">文档</param>
        /// <returns>返回标高类型</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static LevelType GetLevelType(this Level level, Document doc)
        {
            LevelType levelType = null;
            // The type id is resolved in the passed doc; an id not found there gives null.
            levelType = doc.GetElement(level.GetTypeId()) as LevelType;
            return levelType;
        }

        /// <summary>
        /// 获取文本类型最小宽度
        /// </summary>
        /// <param name="doc">文档</param>
        /// <param name="textNodeTypeId">文本类型Id</param>
        /// <returns>返回文本类型最小宽度</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetMinimumAllowedWidth(Document doc, ElementId textNodeTypeId)
        {
            double minWidth = 0;
            // Paper-space width limit for text notes of the given type.
            minWidth = TextElement.GetMinimumAllowedWidth(doc, textNodeTypeId);
            return minWidth;
        }

        /// <summary>
        /// 获取文本类型最大宽度
        /// </summary>
        /// <param name="doc">文档</param>
        /// <param name="textNodeTypeId">文本类型Id</param>
        /// <returns>返回文本类型最大宽度</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetMaximumAllowedWidth(Document doc, ElementId textNodeTypeId)
        {
            double maxWidth = 0;
            maxWidth = TextElement.GetMaximumAllowedWidth(doc, textNodeTypeId);
            return maxWidth;
        }

        /// <summary>
        /// 获取与视图平面相交的格网中心线
        /// </summary>
        /// <param name="view">视图</param>
        /// <param name="grid">格网</param>
        /// <returns>返回与视图平面相交的格网中心线</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Curve GetGridCurve(View view, Grid grid)
        {
            if (grid == null)
            {
                return null;
            }
            try
            {
                // Uses view-specific extents. Only the first curve is returned, and any failure,
                // including a grid not shown in the view, returns null.
                IList<Curve> curves = grid.GetCurvesInView(DatumExtentType.ViewSpecific, view);
                if (!(curves.Count > 0))
                {
                    return null;
                }
                return curves[0];
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 获取与视图平面相交的标高中心线
        /// </summary>
        /// <param name="view">视图</param>
        /// <param name="level">标高</param>
        /// <returns>返回与视图平面相交的标高中心线</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Curve GetLevelCurve(View view, Level level)
        {
            if (level == null)
            {
                return null;
            }
            try
            {
                // Same as GetGridCurve, but for a level: only the first view-specific curve is
                // returned, and any failure returns null.
                IList<Curve> curves = level.GetCurvesInView(DatumExtentType.ViewSpecific, view);
                if (!(curves.Count > 0))
                {
                    return null;
                }
                return curves[0];
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion

        #region rebar 钢筋
        /// <summary>
        ///     Sets the Rebar Shape Id
        /// </summary>
        /// <param name="rebar">The Rebar</param>
        /// <param name="shapeId">The Shape Id</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetRebarShapeId(this Rebar rebar, ElementId shapeId)
        {
            // Works through the shape-driven accessor, so the rebar must be shape-driven.
            rebar.GetShapeDrivenAccessor().SetRebarShapeId(shapeId);
        }

        /// <summary>
        ///     Computes the Rebar driving curves
        /// </summary>
        /// <param name="rebar">The Rebar</param>
        /// <returns>Returns a collection of curves representing the Rebar driving curves</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<Curve> ComputeDrivingCurves(this Rebar rebar)
        {
            // Same accessor as SetRebarShapeId; it returns the curves that drive the bar shape.
            return rebar.GetShapeDrivenAccessor().ComputeDrivingCurves();
        }

        /// <summary>
        ///     Sets Rebar Layout As Number With Spacing, this means Bars number is fixed in this layout
        /// </summary>
        /// <param name="rebar">The Rebar</param>
        /// <param name="numberOfBarPositions">The Number of Bar Positions</param>
        /// <param name="spacing">the Spacing</param>
        /// <param name="barsOnNormalSide">Bars On Normal Side</param>
        /// <param name="includeFirstBar">Include First Bar</param>
        /// <param name="includeLastBar">Include Last Bar</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetLayoutAsNumberWithSpacing(this Rebar rebar, int numberOfBarPositions, double spacing, bool barsOnNormalSide, bool includeFirstBar, bool includeLastBar)
        {
            // Fixes the bar count and the spacing together; all five arguments are passed straight
            // to the accessor.
            rebar.GetShapeDrivenAccessor().SetLayoutAsNumberWithSpacing(numberOfBarPositions, spacing, barsOnNormalSide, includeFirstBar, includeLastBar);
        }
        #endregion
        #endregion
    }
}
