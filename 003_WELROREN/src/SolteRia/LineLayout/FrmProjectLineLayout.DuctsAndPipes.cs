/*
 * Lays out the ducts, pipes and cable trays of one cross-section in drawing coordinates bounded by
 * GqDesignWidth. CutListData splits a room's items into rows that each fit that width. The
 * SetRecDuctSection and SetPipeSection overloads place the items of a list one by one: they build
 * a shape through CreateRecDuct or CreatePipe and write the placed position and level back onto
 * each FormDuct or FormPipe. As they go they create guide lines through GetTagSection and add each
 * line's guid to the shapes it touches. All spacings come from m_matchingValue, and the overloads
 * that take x by ref hand the end position back to the caller.
 */
using RenvoRa.Section;
using RenvoRa.Section.AIPathSection;
using WELROREN.DataModel;
using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace SolteRia.LineLayout
{
    public partial class FrmProjectLineLayout : Form
    {
        /// <summary>
        /// 创建一个风管生成model
        /// </summary>
        /// <param name="direction">选择的布置方向</param>
        /// <param name="pipeSection">对比风管的开始点，第一个参数存在时不为null</param>
        /// <param name="ducts">当前倒角风管</param>
        /// <param name="ductY">需要定位的Y坐标</param>
        /// <param name="strSystemType">当前第一个管道类型</param>
        /// <returns>倒角风管最边界</returns>
        private RecDuctSection SetRecDuctSection(int direction, PipeSection pipeSection, List<FormDuct> ducts, double pipeY, double ductY, string strSystemType, ref double x, int nLevel = 0)
        {
            // recturn holds the shape placed last. The next duct links to it, and the method
            // returns it; it stays null, and null is returned, when ducts is empty.
            RecDuctSection recturn = null;
            bool firstFlag = true;
            TagSection tag = null;
            // An x of zero means a fresh row. Direction 4 and above starts b inside the right edge
            // GqDesignWidth, and lower directions start b inside the left edge. A non-zero x is
            // continued after a further gap b, so a row cannot be continued from exactly 0.
            if (x == 0)
            {
                if (direction >= 4)
                    x = GqDesignWidth - m_matchingValue.b;
                else
                    x = m_matchingValue.b;
            }
            else
            {
                if (direction >= 4)
                    x = x - m_matchingValue.b;
                else
                    x = x + m_matchingValue.b;
            }

            // When a pipe section is given, its position replaces x. The new x is clearance k
            // beyond the pipe's insulated left face for direction 4 and above, or beyond its right
            // face otherwise. Location, WDiameter and HeatPreservation are divided by TdDrawingZoom
            // before being mixed with x and the m_matchingValue spacings.
            if (pipeSection != null)
            {
                // Example with TdDrawingZoom 1, a pipe at X 5000, WDiameter 200, HeatPreservation
                // 50 and k 100: x = 5000 - 100 - 50 - 100 = 4750 for direction 4 and above, or
                // 5000 + 100 + 50 + 100 = 5250 otherwise.
                if (direction >= 4)
                {
                    x = pipeSection.Location.X / TdDrawingZoom - pipeSection.WDiameter / TdDrawingZoom / 2 - pipeSection.HeatPreservation / TdDrawingZoom - m_matchingValue.k;
                }
                else
                {
                    x = pipeSection.Location.X / TdDrawingZoom + pipeSection.WDiameter / TdDrawingZoom / 2 + pipeSection.HeatPreservation / TdDrawingZoom + m_matchingValue.k;
                }
            }

            // dx is the cursor of the left-to-right branch and x the cursor of the right-to-left
            // one, and both start from the same point.
            var dx = x;
            //生成数据
            foreach (var duct in ducts)
            {
                if (firstFlag)
                {
                    if (pipeSection != null)
                    {
                        // The first duct gets a horizontal guide line at its centre Y. The line
                        // runs from the pipe section's insulated left face, or from GqDesignWidth
                        // when there is none, to the start point.
                        tag = GetTagSection(pipeSection.Location.X / TdDrawingZoom - pipeSection.HeatPreservation / TdDrawingZoom - pipeSection.WDiameter / TdDrawingZoom / 2d,
                            GetPercent(ductY, duct.nDuctHeight, m_matchingValue.c, duct.nHeatPreservation),
                            x, GetPercent(ductY, duct.nDuctHeight, m_matchingValue.c, duct.nHeatPreservation),
                            PublicInfo.BENCH_LINE_COLOR.ToArgb());
                    }
                    else
                    {
                        tag = GetTagSection(GqDesignWidth, GetPercent(ductY, duct.nDuctHeight, m_matchingValue.c, duct.nHeatPreservation),
                            x, GetPercent(ductY, duct.nDuctHeight, m_matchingValue.c, duct.nHeatPreservation),
                            PublicInfo.BENCH_LINE_BASE_COLOR.ToArgb());
                    }
                    firstFlag = false;
                }
                // The branch is chosen per duct by its own nDirection, not by the direction
                // argument. A value of 1 to 3 places the duct to the right of dx; 0 and anything
                // from 4 up place it to the left of x.
                if (duct.nDirection < 4 && duct.nDirection > 0)
                {
                    // dx first moves by half the width plus the insulation to reach the duct's
                    // centre, and after placement it moves the same amount again plus j. Example:
                    // dx 200, width 400, insulation 25 puts the centre at 425 and, with j 300,
                    // leaves dx at 950.
                    dx += duct.nDuctDimmerOrWidth / 2 + duct.nHeatPreservation;
                    RecDuctSection resShape = CreateRecDuct(dx, GetPercent(ductY, duct.nDuctHeight, m_matchingValue.c, duct.nHeatPreservation),
                        duct.nDuctDimmerOrWidth, duct.nDuctHeight, duct.nHeatPreservation, duct.strGuid, duct.strDuctSystemType);

                    //设置Y高度
                    duct.nDuctLeft = Convert.ToInt16(dx);
                    // Both stored positions go through Convert.ToInt16, which rounds to the
                    // nearest whole number (halves to even) and throws OverflowException for
                    // values outside the Int16 range.
                    duct.nDuctTop = Convert.ToInt16(GetPercent(ductY, duct.nDuctHeight, m_matchingValue.c, duct.nHeatPreservation));
                    // An nLevel of 0 stands for no level given, so 1 is stored in its place.
                    if (nLevel != 0)
                    {
                        duct.Level = nLevel;
                    }
                    else
                    {
                        duct.Level = 1;
                    }

                    // tag is carried across passes. On the first duct it is the start line; on
                    // later ducts it is the last line made in the previous pass (the linking line
                    // or the vertical line), so that guid goes on this shape too.
                    if (tag != null)
                    {
                        resShape.tagGuids.Add(tag.TagGuid);
                    }
                    if (recturn != null)
                    {
                        // The linking line runs at the previous shape's Y, from that shape's
                        // insulated left face to this duct's right insulated edge. Its guid goes
                        // on both shapes. The stored shape values are divided by TdDrawingZoom to
                        // bring them back to the units of dx.
                        tag = GetTagSection(recturn.Location.X / TdDrawingZoom - recturn.width / TdDrawingZoom / 2d - recturn.HeatPreservation / TdDrawingZoom,
                            recturn.Location.Y / TdDrawingZoom, dx + duct.nDuctDimmerOrWidth / 2 + duct.nHeatPreservation,
                            recturn.Location.Y / TdDrawingZoom, PublicInfo.BENCH_LINE_BASE_COLOR.ToArgb());
                        if (tag != null)
                        {
                            resShape.tagGuids.Add(tag.TagGuid);
                        }
                        if (recturn != null && tag != null)
                        {
                            recturn.tagGuids.Add(tag.TagGuid);
                        }
                    }
                    // From here recturn is the shape that the next duct links to.
                    recturn = resShape;
                    //取最后一个风管，并取X坐标
                    if (duct.strDuctSystemType == strSystemType)
                    {
                        // Only a duct whose system type equals strSystemType gets this line. It
                        // runs at the duct's X from the Y given by GetPercent, less half the
                        // height and the insulation, to pipeY. If several ducts match, each one
                        // gets its own line.
                        tag = GetTagSection(dx,
                            GetPercent(ductY, duct.nDuctHeight, m_matchingValue.c, duct.nHeatPreservation) - duct.nDuctHeight / 2 - duct.nHeatPreservation,
                            dx, pipeY, PublicInfo.BENCH_LINE_HEIGHT_COLOR.ToArgb());
                        if (tag != null)
                        {
                            resShape.tagGuids.Add(tag.TagGuid);
                        }
                    }
                    // x is synced with dx after each left-to-right duct, so through ref the caller
                    // gets the right edge of the last duct plus the gap j.
                    dx += duct.nDuctDimmerOrWidth / 2 + duct.nHeatPreservation;
                    dx += m_matchingValue.j;
                    x = dx;
                }
                else
                {
                    // Mirror of the branch above, moving x leftwards. Example: x 9800, width 400,
                    // insulation 25 give a centre of 9575, and after the second step and j 300, x
                    // ends at 9050. dx is not changed here, so a later left-to-right duct
                    // continues from where dx last stood.
                    x = x - (duct.nDuctDimmerOrWidth / 2 + duct.nHeatPreservation);
                    RecDuctSection resShape = CreateRecDuct(x, GetPercent(ductY, duct.nDuctHeight, m_matchingValue.c, duct.nHeatPreservation), 
                        duct.nDuctDimmerOrWidth, duct.nDuctHeight, duct.nHeatPreservation, 
                        duct.strGuid, duct.strDuctSystemType);

                    //设置Y高度
                    duct.nDuctLeft = Convert.ToInt16(x);
                    // As in the other branch, the stored values go through Convert.ToInt16.
                    duct.nDuctTop = Convert.ToInt16(GetPercent(ductY, duct.nDuctHeight, m_matchingValue.c, duct.nHeatPreservation));
                    if (nLevel != 0)
                    {
                        duct.Level = nLevel;
                    }
                    else
                    {
                        duct.Level = 1;
                    }

                    if (tag != null)
                    {
                        resShape.tagGuids.Add(tag.TagGuid);
                    }
                    if (recturn != null)
                    {
                        // Here the previous shape lies to the right, so the linking line spans the
                        // gap between its insulated left face and this duct's right insulated
                        // edge.
                        tag = GetTagSection(recturn.Location.X / TdDrawingZoom - recturn.width / TdDrawingZoom / 2d - recturn.HeatPreservation / TdDrawingZoom,
                            recturn.Location.Y / TdDrawingZoom, x + duct.nDuctDimmerOrWidth / 2 + duct.nHeatPreservation,
                            recturn.Location.Y / TdDrawingZoom, PublicInfo.BENCH_LINE_BASE_COLOR.ToArgb());
                        if (tag != null)
                        {
                            resShape.tagGuids.Add(tag.TagGuid);
                        }
                        if (recturn != null && tag != null)
                        {
                            recturn.tagGuids.Add(tag.TagGuid);
                        }
                    }
                    recturn = resShape;
                    //取最后一个风管，并取X坐标
                    if (duct.strDuctSystemType == strSystemType)
                    {
                        tag = GetTagSection(x,
                            GetPercent(ductY, duct.nDuctHeight, m_matchingValue.c, duct.nHeatPreservation) - duct.nDuctHeight / 2 - duct.nHeatPreservation, x, pipeY, PublicInfo.BENCH_LINE_HEIGHT_COLOR.ToArgb());
                        if (tag != null)
                        {
                            resShape.tagGuids.Add(tag.TagGuid);
                        }
                    }
                    x = x - (duct.nDuctDimmerOrWidth / 2 + duct.nHeatPreservation);
                    x = x - m_matchingValue.j;
                }
            }
            // The result is the duct placed last in list order, or null when the list is empty.
            return recturn;
        }

        /// <summary>
        /// 创建一个电线用风管model
        /// </summary>
        /// <param name="pipeSection">对比电线的开始点</param>
        /// <param name="ducts">倒角风管</param>
        /// <param name="ductY">风管的Y坐标</param>
        /// <param name="strSystemType">电线类型</param>
        /// <returns>倒角风管最边界</returns>
        private RecDuctSection SetRecDuctSection(PipeSection pipeSection, List<FormDuct> ducts, double pipeY, double ductY, string strSystemType,double x=0d, int nLevel = 0)
        {
            // Same steps as the directional overload, but always right to left from GqDesignWidth
            // less b. x is passed by value, so the end position does not reach the caller.
            RecDuctSection recturn = null;
            bool firstFlag = true;
            TagSection tag = null;
            // The x == 0 test is an exact floating-point comparison, so only a true 0 starts a
            // fresh row at the right margin.
            if (x == 0)
            {
                x = GqDesignWidth - m_matchingValue.b;
            }
            else
            {
                // Any other x is moved a further b to the left.
                x -= m_matchingValue.b;
            }

            // A given pipe section overrides x, so the ducts start clearance k to the left of the
            // pipe's insulated left face.
            if (pipeSection != null) 
            {
                x = pipeSection.Location.X / TdDrawingZoom - pipeSection.WDiameter / TdDrawingZoom / 2d - pipeSection.HeatPreservation / TdDrawingZoom - m_matchingValue.k;
            }

            //生成数据
            foreach (var duct in ducts)
            {
                if (firstFlag)
                {
                    if (pipeSection != null)
                    {
                        // The start line runs from the pipe's insulated left face to x, so it
                        // spans the clearance k.
                        tag = GetTagSection(pipeSection.Location.X / TdDrawingZoom - pipeSection.HeatPreservation / TdDrawingZoom - pipeSection.WDiameter / TdDrawingZoom / 2d,
                            GetPercent(ductY, duct.nDuctHeight, m_matchingValue.c, duct.nHeatPreservation), x, GetPercent(ductY, duct.nDuctHeight, m_matchingValue.c, duct.nHeatPreservation), PublicInfo.BENCH_LINE_COLOR.ToArgb());
                    }
                    else
                    {
                        // Without a pipe section the start line runs from GqDesignWidth to x. When
                        // x came in as 0, this spans the margin b.
                        tag = GetTagSection(GqDesignWidth, GetPercent(ductY, duct.nDuctHeight, m_matchingValue.c, duct.nHeatPreservation), x, GetPercent(ductY, duct.nDuctHeight, m_matchingValue.c, duct.nHeatPreservation), PublicInfo.BENCH_LINE_BASE_COLOR.ToArgb());
                    }
                    firstFlag = false;
                }
                // The duct's centre sits half its width plus insulation to the left of x, and at
                // the end of the pass x drops by the same amount again plus j.
                x -= duct.nDuctDimmerOrWidth / 2 + duct.nHeatPreservation;
                RecDuctSection resShape = CreateRecDuct(x, GetPercent(ductY, duct.nDuctHeight, m_matchingValue.c, duct.nHeatPreservation),
                    duct.nDuctDimmerOrWidth, duct.nDuctHeight, duct.nHeatPreservation, duct.strGuid, duct.strDuctSystemType);
                
                //设置Y高度
                duct.nDuctLeft = Convert.ToInt16(x);
                // nDuctLeft and nDuctTop go through Convert.ToInt16, which throws
                // OverflowException beyond the Int16 range.
                duct.nDuctTop = Convert.ToInt16(GetPercent(ductY, duct.nDuctHeight, m_matchingValue.c, duct.nHeatPreservation));
                if (nLevel != 0)
                {
                    duct.Level = nLevel;
                }
                else
                {
                    duct.Level = 1;
                }

                // tag holds the start line or the last line made in the previous pass, so that
                // guid is shared with this shape.
                if (tag != null)
                {
                    resShape.tagGuids.Add(tag.TagGuid);
                }
                if (recturn != null)
                {
                    // Links this duct to the one placed before it, which lies to its right, at the
                    // earlier duct's Y.
                    tag = GetTagSection(recturn.Location.X / TdDrawingZoom - recturn.width / TdDrawingZoom / 2d - recturn.HeatPreservation / TdDrawingZoom,
                        recturn.Location.Y / TdDrawingZoom, x + duct.nDuctDimmerOrWidth / 2 + duct.nHeatPreservation,
                        recturn.Location.Y / TdDrawingZoom, PublicInfo.BENCH_LINE_BASE_COLOR.ToArgb());
                    if (tag != null)
                    {
                        resShape.tagGuids.Add(tag.TagGuid);
                    }
                    if (recturn != null && tag != null)
                    {
                        recturn.tagGuids.Add(tag.TagGuid);
                    }
                }
                recturn = resShape;
                //取最后一个风管，并取X坐标
                if (duct.strDuctSystemType == strSystemType) 
                {
                    // Only a duct of the requested system type gets this vertical line to pipeY.
                    tag = GetTagSection(x,
                        GetPercent(ductY, duct.nDuctHeight, m_matchingValue.c, duct.nHeatPreservation) - duct.nDuctHeight / 2 - duct.nHeatPreservation, x, pipeY, PublicInfo.BENCH_LINE_HEIGHT_COLOR.ToArgb());
                    if (tag != null)
                    {
                        resShape.tagGuids.Add(tag.TagGuid);
                    }
                }
                x -= duct.nDuctDimmerOrWidth / 2 + duct.nHeatPreservation;
                x = x - m_matchingValue.j;
            }
            // Returns the last duct placed, or null when ducts is empty.
            return recturn;
        }

        /// <summary>
        /// 创建一个管道model
        /// </summary>
        /// <param name="pipes">管道</param>
        /// <param name="ductY">管道的Y坐标</param>
        /// <param name="strSystemType">管道类型</param>
        /// <returns>倒角管道最边界</returns>
        private PipeSection SetPipeSection(List<FormPipe> pipes, double pipeY, double ductY, string strSystemType, double x = 0d, int nLevel = 0)
        {
            // Places pipes right to left, starting d inside GqDesignWidth, with spacing e. The method
            // returns the last placed section, or null when none is placed.
            PipeSection recturn = null;
            bool firstFlag = true;
            TagSection tag = null;
            // An x of exactly 0 starts at GqDesignWidth less d. Any other x is moved a further d
            // to the left.
            if (x == 0)
            {
                x = GqDesignWidth - m_matchingValue.d;
            }
            else
            {
                x -= m_matchingValue.d;
            }

            //生成模型数据
            foreach (var pipe in pipes)
            {
                // A pipe with a zero nPipeDimmer is skipped before firstFlag is cleared. It gets
                // no shape, position or level, and the start line goes to the first non-zero pipe
                // instead.
                if (pipe.nPipeDimmer == 0)
                {
                    continue;
                }
                if (firstFlag)
                {
                    // The start line always begins at GqDesignWidth and uses BENCH_LINE_IMG_COLOR,
                    // unlike the duct methods.
                    tag = GetTagSection(GqDesignWidth, GetPercent(ductY, pipe.nPipeDimmer, m_matchingValue.c, pipe.nHeatPreservation), x, GetPercent(ductY, pipe.nPipeDimmer, m_matchingValue.c, pipe.nHeatPreservation), PublicInfo.BENCH_LINE_IMG_COLOR.ToArgb());
                    firstFlag = false;
                }
                // Width and height both come from nPipeDimmer. Example: x 9800, nPipeDimmer 100
                // and insulation 20 put the centre at 9730; the step at the end of the pass and a
                // spacing e of 150 then leave x at 9510.
                x -= pipe.nPipeDimmer / 2 + pipe.nHeatPreservation;
                PipeSection resShape = CreatePipe(x, GetPercent(ductY, pipe.nPipeDimmer, m_matchingValue.c, pipe.nHeatPreservation), pipe.nPipeDimmer, pipe.nPipeDimmer, pipe.nHeatPreservation, pipe.strGuid, pipe.strPipeSystemType);
                //设置Y
                pipe.nPipeLeft = Convert.ToInt16(x);
                // Convert.ToInt16 throws OverflowException when the position is outside the Int16
                // range.
                pipe.nPipeTop = Convert.ToInt16((GetPercent(ductY, pipe.nPipeDimmer, m_matchingValue.c, pipe.nHeatPreservation)));
                if (nLevel == 0)
                {
                    pipe.Level = 1;
                }
                else
                {
                    pipe.Level = nLevel;
                }

                // tag is the start line on the first placed pipe; after that it is the last line
                // made in the previous pass.
                if (tag != null)
                {
                    resShape.tagGuids.Add(tag.TagGuid);
                }
                if (recturn != null)
                {
                    // The linking line starts at the previous pipe's insulated left face, using
                    // WDiameter for its width, at that pipe's Y.
                    tag = GetTagSection(recturn.Location.X / TdDrawingZoom - recturn.WDiameter / TdDrawingZoom / 2d - recturn.HeatPreservation / TdDrawingZoom,
                        recturn.Location.Y / TdDrawingZoom, x + pipe.nPipeDimmer / 2 + pipe.nHeatPreservation, recturn.Location.Y / TdDrawingZoom, PublicInfo.BENCH_LINE_BASE_COLOR.ToArgb());
                    if (tag != null)
                    {
                        resShape.tagGuids.Add(tag.TagGuid);
                    }
                    if (recturn != null && tag != null)
                    {
                        recturn.tagGuids.Add(tag.TagGuid);
                    }
                }
                recturn = resShape;

                //取最后一个风管，并取X坐标
                if (pipe.strPipeSystemType == strSystemType)
                {
                    // A vertical line from the pipe down or up to pipeY is drawn only for a pipe
                    // of the requested system type.
                    tag = GetTagSection(x, GetPercent(ductY, pipe.nPipeDimmer, m_matchingValue.c, pipe.nHeatPreservation) - pipe.nPipeDimmer / 2 - pipe.nHeatPreservation, x, pipeY, PublicInfo.BENCH_LINE_HEIGHT_COLOR.ToArgb());
                    if (tag != null)
                    {
                        resShape.tagGuids.Add(tag.TagGuid);
                    }
                }
                x -= pipe.nPipeDimmer / 2 + pipe.nHeatPreservation;
                x -= m_matchingValue.e;
            }
            // The result is the last non-zero pipe placed, or null when there is none.
            return recturn;
        }

        /// <summary>
        /// 创建一个倒角管道model
        /// </summary>
        /// <param name="direction">选择的方向</param>
        /// <param name="pipes">管道</param>
        /// <param name="ductY">管道的Y坐标</param>
        /// <param name="strSystemType">管道类型</param>
        /// <returns>倒角管道最边界</returns>
        private PipeSection SetPipeSection(int direction, List<FormPipe> pipes, double pipeY, double ductY, string strSystemType, ref double x, int nLevel = 0)
        {
            // Pipe version of the directional duct overload, with spacing e in place of j. There
            // is no pipe section to start from, and zero-diameter pipes are skipped.
            PipeSection resPipeSection = null;
            bool firstFlag = true;
            TagSection tag = null;
            // As in the duct overload, direction 4 and above starts from the right edge.
            if (x == 0)
            {
                if (direction >= 4)
                    x = GqDesignWidth - m_matchingValue.b;
                else
                    x = m_matchingValue.b;
            }
            else
            {
                if (direction >= 4)
                    x = x - m_matchingValue.b;
                else
                    x = x + m_matchingValue.b;
            }

            //定位数据
            double dx = x;
            //生成模型数据
            foreach (var pipe in pipes)
            {
                // Zero-diameter pipes are skipped before firstFlag is cleared, so the start line
                // goes to the first pipe with a diameter.
                if (pipe.nPipeDimmer == 0)
                {
                    continue;
                }
                if (firstFlag)
                {
                    // The start line always begins at GqDesignWidth, whatever the direction.
                    tag = GetTagSection(GqDesignWidth, GetPercent(ductY, pipe.nPipeDimmer, m_matchingValue.c, pipe.nHeatPreservation), x, GetPercent(ductY, pipe.nPipeDimmer, m_matchingValue.c, pipe.nHeatPreservation), PublicInfo.BENCH_LINE_IMG_COLOR.ToArgb());
                    firstFlag = false;
                }
                // The branch is picked per pipe from its nDirection: 1 to 3 place the pipe
                // rightwards from dx, and every other value places it leftwards from x.
                if (pipe.nDirection < 4 && pipe.nDirection > 0)
                {
                    // dx reaches the pipe's centre by adding half the diameter plus insulation;
                    // the same amount is added again after placement.
                    dx += pipe.nPipeDimmer / 2 + pipe.nHeatPreservation;
                    PipeSection vmPipe = CreatePipe(dx, GetPercent(ductY, pipe.nPipeDimmer, m_matchingValue.c, pipe.nHeatPreservation), pipe.nPipeDimmer, pipe.nPipeDimmer, pipe.nHeatPreservation, pipe.strGuid, pipe.strPipeSystemType);
                    //设置Y
                    pipe.nPipeLeft = Convert.ToInt16(dx);
                    pipe.nPipeTop = Convert.ToInt16((GetPercent(ductY, pipe.nPipeDimmer, m_matchingValue.c, pipe.nHeatPreservation)));
                    if (nLevel == 0)
                    {
                        pipe.Level = 1;
                    }
                    else
                    {
                        pipe.Level = nLevel;
                    }

                    if (tag != null)
                    {
                        vmPipe.tagGuids.Add(tag.TagGuid);
                    }


                    //连接上一个图形
                    if (resPipeSection != null)
                    {
                        // Links this pipe to the previous one at the previous pipe's Y, starting
                        // from that pipe's insulated left face.
                        tag = GetTagSection(resPipeSection.Location.X / TdDrawingZoom - resPipeSection.WDiameter / TdDrawingZoom / 2d - resPipeSection.HeatPreservation / TdDrawingZoom,
                             resPipeSection.Location.Y / TdDrawingZoom, x + pipe.nPipeDimmer / 2 + pipe.nHeatPreservation, resPipeSection.Location.Y / TdDrawingZoom, PublicInfo.BENCH_LINE_BASE_COLOR.ToArgb());
                        if (tag != null)
                        {
                            vmPipe.tagGuids.Add(tag.TagGuid);
                        }
                        if (resPipeSection != null && tag != null)
                        {
                            resPipeSection.tagGuids.Add(tag.TagGuid);
                        }
                    }
                    resPipeSection = vmPipe;

                    //取最后一个风管，并取X坐标
                    if (pipe.strPipeSystemType == strSystemType)
                    {
                        tag = GetTagSection(dx, GetPercent(ductY, pipe.nPipeDimmer, m_matchingValue.c, pipe.nHeatPreservation) - pipe.nPipeDimmer / 2 - pipe.nHeatPreservation, dx, pipeY, PublicInfo.BENCH_LINE_HEIGHT_COLOR.ToArgb());
                        if (tag != null)
                        {
                            vmPipe.tagGuids.Add(tag.TagGuid);
                        }
                    }
                    // x takes dx's value so that, through ref, the caller sees the right edge of
                    // the last pipe plus e.
                    dx += pipe.nPipeDimmer / 2 + pipe.nHeatPreservation;
                    dx += m_matchingValue.e;
                    x = dx;
                }
                else
                {
                    // Mirror of the branch above: x moves left by half the diameter plus
                    // insulation to the pipe's centre, and later by the same amount plus e.
                    x = x - (pipe.nPipeDimmer / 2 + pipe.nHeatPreservation);
                    PipeSection vmPipe = CreatePipe(x, GetPercent(ductY, pipe.nPipeDimmer, m_matchingValue.c, pipe.nHeatPreservation), pipe.nPipeDimmer, pipe.nPipeDimmer, pipe.nHeatPreservation, pipe.strGuid, pipe.strPipeSystemType);
                    //设置Y
                    pipe.nPipeLeft = Convert.ToInt16(x);
                    pipe.nPipeTop = Convert.ToInt16((GetPercent(ductY, pipe.nPipeDimmer, m_matchingValue.c, pipe.nHeatPreservation)));
                    if (nLevel == 0)
                    {
                        pipe.Level = 1;
                    }
                    else
                    {
                        pipe.Level = nLevel;
                    }

                    if (tag != null)
                    {
                        vmPipe.tagGuids.Add(tag.TagGuid);
                    }
                    //连接上一个图形
                    if (resPipeSection != null)
                    {
                        tag = GetTagSection(resPipeSection.Location.X / TdDrawingZoom - resPipeSection.WDiameter / TdDrawingZoom / 2d - resPipeSection.HeatPreservation / TdDrawingZoom,
                             resPipeSection.Location.Y / TdDrawingZoom, x + pipe.nPipeDimmer / 2 + pipe.nHeatPreservation, resPipeSection.Location.Y / TdDrawingZoom, PublicInfo.BENCH_LINE_BASE_COLOR.ToArgb());
                        if (tag != null)
                        {
                            vmPipe.tagGuids.Add(tag.TagGuid);
                        }
                        if (resPipeSection != null && tag != null)
                        {
                            resPipeSection.tagGuids.Add(tag.TagGuid);
                        }
                    }
                    resPipeSection = vmPipe;
                    //取最后一个风管，并取X坐标
                    if (pipe.strPipeSystemType == strSystemType)
                    {
                        tag = GetTagSection(x, GetPercent(ductY, pipe.nPipeDimmer, m_matchingValue.c, pipe.nHeatPreservation) - pipe.nPipeDimmer / 2 - pipe.nHeatPreservation, x, pipeY, PublicInfo.BENCH_LINE_HEIGHT_COLOR.ToArgb());
                        if (tag != null)
                        {
                            vmPipe.tagGuids.Add(tag.TagGuid);
                        }
                    }
                    x = x - (pipe.nPipeDimmer / 2 + pipe.nHeatPreservation);
                    x = x - m_matchingValue.e;
                }
            }
            // Returns the last pipe placed, or null when no pipe had a non-zero diameter.
            return resPipeSection;
        }

        /// <summary>
        /// Splits one room's ducts, pipes and cable trays into rows that each fit within
        /// GqDesignWidth. Rows are returned in this order: full duct rows, then the row that may share
        /// the last ducts with pipes or trays, then a second pipe and tray row, then a row of trays
        /// that fit neither. An item always goes into a row whole, and items keep their input order
        /// within a row. An input with no ducts, pipes or trays gives an empty list.
        /// </summary>
        private List<RoomInfoSeciton> CutListData(RoomInfoSeciton oldData)
        {
            // NewData collects the finished rows in the order they are returned.
            List<RoomInfoSeciton> NewData = new List<RoomInfoSeciton>();
            // newf is the duct row being filled. newfFd is the row that may hold pipes and trays,
            // plus the last ducts when they share. newS is the second pipe and tray row, and
            // newsFd holds the trays that fit neither row.
            RoomInfoSeciton newf = new RoomInfoSeciton();
            RoomInfoSeciton newfFd = new RoomInfoSeciton();
            RoomInfoSeciton newS = new RoomInfoSeciton();
            RoomInfoSeciton newsFd = new RoomInfoSeciton();

            newfFd.init();
            newS.init();
            newsFd.init();


            newf.init();
            // Stratdx is the running width of the current duct row, starting at margin b.
            double Stratdx = m_matchingValue.b;
            int i = 0;
            foreach (var eachuduct in oldData.lstDuct)
            {
                i += 1;
                // A duct wider than GqDesignWidth is skipped and appears in no returned row.
                if (eachuduct.nDuctDimmerOrWidth > GqDesignWidth)
                {
                    continue;
                }
                // The duct's width and the spacing j are added before the test, so the trailing
                // gap must also fit. Example: GqDesignWidth 10000, b 200, j 300 and widths 4000,
                // 4000, 3000 give running totals of 4500, 8800 and 12100. The third duct therefore
                // opens a new row, which starts at 200 + 3000 + 300 = 3500.
                Stratdx += eachuduct.nDuctDimmerOrWidth + m_matchingValue.j;
                if (GqDesignWidth > Stratdx)
                {
                    newf.lstDuct.Add(eachuduct);
                }
                else
                {
                    // The full row is saved, and the duct that overflowed it opens the next one.
                    NewData.Add(newf);
                    Stratdx = m_matchingValue.b + eachuduct.nDuctDimmerOrWidth + m_matchingValue.j;
                    newf = new RoomInfoSeciton();
                    newf.init();
                    newf.lstDuct.Add(eachuduct);
                }
            }
            // rightw and leftw are the running widths of newfFd and newS, and 0 means that row has
            // not started.
            double leftw = 0;
            double rightw = 0;
            // The last duct row is still open here, because a row is only saved when a later duct
            // overflows it.
            if (newf.lstDuct.Count > 0)
            {

                // The ducts share their row only when the room has pipes but no trays and the
                // first pipe plus e fits after Stratdx. The next test is the same for trays with
                // no pipes. When both pipes and trays exist, the duct row is always saved on its
                // own.
                if (oldData.lstPipe.Count > 0 && oldData.lstCableTray.Count == 0 && Stratdx + oldData.lstPipe.First().nPipeDimmer + m_matchingValue.e < GqDesignWidth)
                {
                    rightw = Stratdx;
                    // newfFd now refers to the same object as newf, so the shared row is added
                    // once, later, through newfFd.
                    newfFd = newf;
                }
                else if (oldData.lstPipe.Count == 0 && oldData.lstCableTray.Count > 0 && Stratdx + oldData.lstCableTray.First().nCableTrayWidth + m_matchingValue.i < GqDesignWidth)
                {
                    rightw = Stratdx;
                    newfFd = newf;
                }
                else
                {
                    // The duct row is saved alone, and the pipes and trays start in the empty
                    // newfFd.
                    NewData.Add(newf);
                    newf = new RoomInfoSeciton();
                    newf.init();
                }
            }

            //电缆桥架
            int j = 0;
            foreach (var cablepipe in oldData.lstPipe)
            {
                j++;
                // A row with no shared ducts opens with margin d. A shared row already starts at
                // Stratdx, which includes the trailing j, so it gets no d.
                if (rightw == 0)
                {
                    rightw += m_matchingValue.d;
                }
                // Each pipe tries newfFd first, so pipes are not placed in strict sequence.
                // Example: GqDesignWidth 10000, d 200, e 100 and pipes 6000, 5000, 2000. rightw
                // becomes 6300; 5000 fails there at 11400 and goes to newS, with leftw 5300; 2000,
                // the last, fits newfFd at 8400 and rightw becomes 8300.
                if (rightw + cablepipe.nPipeDimmer + m_matchingValue.e < GqDesignWidth)
                {

                    // The last pipe in the input adds no trailing e, in whichever row it lands.
                    if (j == oldData.lstPipe.Count)
                    {
                        rightw += cablepipe.nPipeDimmer;
                    }
                    else
                    {
                        rightw += cablepipe.nPipeDimmer + m_matchingValue.e;
                    }
                    newfFd.lstPipe.Add(cablepipe);
                }
                else
                {

                    // A pipe that does not fit newfFd tries newS. One that fits neither is left
                    // out of every returned row.
                    if (leftw == 0)
                    {
                        leftw += m_matchingValue.d;
                    }
                    if (leftw + cablepipe.nPipeDimmer + m_matchingValue.e < GqDesignWidth)
                    {
                        if (j == oldData.lstPipe.Count)
                        {
                            leftw += cablepipe.nPipeDimmer;
                        }
                        else
                        {
                            leftw += cablepipe.nPipeDimmer + m_matchingValue.e;
                        }
                        newS.lstPipe.Add(cablepipe);
                    }
                }
            }

            // UpdateNewData records whether any tray fell into newsFd.
            bool UpdateNewData = false;
            if (oldData.lstCableTray.Count > 0)
            {
                // Gap i separates the trays from whatever already fills a row. g is then added to
                // both rows, so a row that is still empty starts at g alone.
                if (rightw > 0 )
                {
                    rightw += m_matchingValue.i;
                }

                if (leftw > 0)
                {
                    leftw += m_matchingValue.i;
                }

                rightw += m_matchingValue.g;
                leftw += m_matchingValue.g;
                int left = 0;
                int right = 0;

                foreach (var beCableTray in oldData.lstCableTray)
                {
                    // Here left counts trays put in newfFd and right counts those put in newS. The
                    // first tray in a row takes no spacing h, and later ones add h before their
                    // width. Trays are tested with <=, where ducts and pipes use <, so a tray may
                    // end exactly at GqDesignWidth.
                    if (left == 0 && rightw +  beCableTray.nCableTrayWidth <= GqDesignWidth)
                    {
                        rightw += beCableTray.nCableTrayWidth;
                        newfFd.lstCableTray.Add(beCableTray);
                        left += 1;
                    }
                    else if (left != 0 && rightw + beCableTray.nCableTrayWidth + m_matchingValue.h <= GqDesignWidth)
                    {
                        rightw += beCableTray.nCableTrayWidth + m_matchingValue.h;
                        newfFd.lstCableTray.Add(beCableTray);
                        left += 1;
                    }
                    else if (right == 0 && leftw + beCableTray.nCableTrayWidth <= GqDesignWidth)
                    {
                        leftw += beCableTray.nCableTrayWidth;
                        newS.lstCableTray.Add(beCableTray);
                        right += 1;
                    }
                    else if (right != 0 && leftw + beCableTray.nCableTrayWidth + m_matchingValue.h <= GqDesignWidth)
                    {
                        leftw += beCableTray.nCableTrayWidth + m_matchingValue.h;
                        newS.lstCableTray.Add(beCableTray);
                        right += 1;
                    }
                    else
                    {
                        // A tray that fits neither row goes to newsFd, which keeps no running
                        // width.
                        newsFd.lstCableTray.Add(beCableTray);
                        UpdateNewData = true;
                    }
                }
            }
            // Only rows that hold something are returned, in the order newfFd, newS, then newsFd.
            if (newfFd.lstCableTray.Count > 0 || newfFd.lstDuct.Count > 0 || newfFd.lstPipe.Count > 0)
            {
                NewData.Add(newfFd);
            }
            if (newS.lstCableTray.Count > 0 || newS.lstDuct.Count > 0 || newS.lstPipe.Count > 0)
            {
                NewData.Add(newS);
            }
            if (UpdateNewData)
            {
                NewData.Add(newsFd);
            }
            return NewData;

        }
    }
}
