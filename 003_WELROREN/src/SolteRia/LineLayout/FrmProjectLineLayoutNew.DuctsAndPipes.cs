/*
 * Places ducts and pipes side by side across a passage cross-section, and splits a room's ducts,
 * pipes and cable trays into rows that fit the passage. Each layout method walks its list with an
 * x cursor. For every item it moves the cursor by half the width plus the insulation to reach the
 * centre, builds a section through CreateDuct or CreatePipe at a y from GetPercent, and writes the
 * rounded position and a level back onto the list item. It also makes tag sections through
 * GetTagSection and adds their guids to the sections. All of the methods read the form's
 * passageWidth, showScale and the offsets in _layoutLoaction, and section coordinates are divided
 * by showScale before they are mixed with the cursor. CutListData builds no sections: it groups
 * items by width alone, using the same offsets.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using RenvoRa.Section.AIPathSection;
using WELROREN.DataModel;
using LJAPControls;
using Microsoft.VisualBasic.CompilerServices;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Windows.Forms;

namespace SolteRia.LineLayout
{
    public partial class FrmProjectLineLayoutNew : System.Windows.Forms.Form
    {
        /// <summary>
        /// Lays out ducts in one row and returns the last section built, or null for an empty list.
        /// direction only picks the side the row starts from, with 4 or more meaning from
        /// passageWidth. Each duct's own nDirection then decides which way it goes. Through ref,
        /// the caller gets back the next free x, so a later call can go on from there.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private RenvoRa.Section.AIPathSection.RecDuctSection SetRecDuctSection(int direction, RenvoRa.Section.AIPathSection.PipeSection pipe, List<FormDuct> ducts, double tagY, double baseY, string tagSystemType, ref double posX, int level = 0)
        {
            RenvoRa.Section.AIPathSection.RecDuctSection result = null;
            bool isFirst = true;
            // tagSection carries the last tag made from one duct to the next. Whatever it holds
            // when an iteration ends is attached to the following duct at the start of the next
            // iteration.
            RenvoRa.Section.AIPathSection.TagSection tagSection = null;
            // A posX of exactly 0 means "no start given", so a row can never be asked to begin at
            // x = 0. It then starts _layoutLoaction.b in from the left, or _layoutLoaction.b in from
            // passageWidth on the right when direction is 4 or more.
            if (posX == 0.0)
            {
                posX = ((direction >= 4) ? (this.passageWidth - (double)this._layoutLoaction.b) : ((double)this._layoutLoaction.b));
            }
            else
            {
                // A non-zero posX is stepped b further on: toward smaller x for direction 4 or
                // more, toward larger x otherwise.
                posX = ((direction >= 4) ? (posX - (double)this._layoutLoaction.b) : (posX + (double)this._layoutLoaction.b));
            }
            // A pipe overrides any start worked out above, and the row begins beside the pipe's
            // insulated edge. Location and pipe sizes are divided by showScale before being mixed
            // with posX. Example for direction 4 or more: scaled centre 5000, scaled diameter 200,
            // scaled insulation 50 and k of 100 give 5000 − 100 − 50 − 100 = 4750.
            if (pipe != null)
            {
                if (direction >= 4)
                {
                    posX = pipe.Location.X / this.showScale - (double)pipe.WDiameter / this.showScale / 2.0 - (double)pipe.HeatPreservation / this.showScale - (double)this._layoutLoaction.k;
                }
                else
                {
                    posX = pipe.Location.X / this.showScale + (double)pipe.WDiameter / this.showScale / 2.0 + (double)pipe.HeatPreservation / this.showScale + (double)this._layoutLoaction.k;
                }
            }
            // forwardX moves only for ducts with nDirection 1 to 3, and each such duct copies it
            // into posX afterwards. Ducts going toward smaller x never move forwardX back, so a
            // later larger-x duct continues from the old forwardX.
            double forwardX = posX;
            foreach (FormDuct formDuct in ducts)
            {
                // Only the first duct gets the horizontal leader, drawn at its own height, from
                // the pipe edge (or from passageWidth) to the row start.
                if (isFirst)
                {
                    if (pipe != null)
                    {
                        // The leader starts at the pipe's smaller-x insulated edge whichever way
                        // direction points.
                        tagSection = this.GetTagSection(pipe.Location.X / this.showScale - (double)pipe.HeatPreservation / this.showScale - (double)pipe.WDiameter / this.showScale / 2.0, this.GetPercent(baseY, formDuct.nDuctHeight, this._layoutLoaction.c, formDuct.nHeatPreservation), posX, this.GetPercent(baseY, formDuct.nDuctHeight, this._layoutLoaction.c, formDuct.nHeatPreservation), global::NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(1144));
                    }
                    else
                    {
                        tagSection = this.GetTagSection(this.passageWidth, this.GetPercent(baseY, formDuct.nDuctHeight, this._layoutLoaction.c, formDuct.nHeatPreservation), posX, this.GetPercent(baseY, formDuct.nDuctHeight, this._layoutLoaction.c, formDuct.nHeatPreservation), global::NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(780));
                    }
                    isFirst = false;
                }
                // nDirection 1, 2 or 3 grows the row toward larger x. Zero, negative values and 4
                // or more take the else branch and grow it toward smaller x.
                if (formDuct.nDirection < 4 && formDuct.nDirection > 0)
                {
                    // Half widths use integer division, so an odd width loses half a unit. A 401
                    // wide duct with insulation 50 moves the cursor 250 here and 250 again after
                    // it.
                    forwardX += (double)(formDuct.nDuctDimmerOrWidth / 2 + formDuct.nHeatPreservation);
                    RenvoRa.Section.AIPathSection.RecDuctSection ductSection = this.CreateDuct(forwardX, this.GetPercent(baseY, formDuct.nDuctHeight, this._layoutLoaction.c, formDuct.nHeatPreservation), formDuct.nDuctDimmerOrWidth, formDuct.nDuctHeight, formDuct.nHeatPreservation, ((FormBase)formDuct).strGuid, formDuct.strDuctSystemType);
                    // Convert.ToInt16 rounds to the nearest whole number, with halves going to
                    // even. It throws OverflowException outside −32768 to 32767, which halts the
                    // whole layout.
                    formDuct.nDuctLeft = (int)Convert.ToInt16(forwardX);
                    formDuct.nDuctTop = (int)Convert.ToInt16(this.GetPercent(baseY, formDuct.nDuctHeight, this._layoutLoaction.c, formDuct.nHeatPreservation));
                    // A level of 0 means none was given and stores 1; any other value is stored as
                    // it is.
                    if (level != 0)
                    {
                        ((FormBase)formDuct).Level = level;
                    }
                    else
                    {
                        ((FormBase)formDuct).Level = 1;
                    }
                    // Attaches the carried tag. The first duct gets the leader. Later ducts get
                    // what the step before left: its system-type tag, otherwise the tag between it
                    // and the duct before it, otherwise the leader again.
                    if (tagSection != null)
                    {
                        ductSection.tagGuids.Add(tagSection.TagGuid);
                    }

                    if (result != null)
                    {
                        // Makes a tag at the previous section's height, from its smaller-x
                        // insulated edge to this duct's larger-x insulated edge. The previous
                        // section's location and sizes are divided by showScale to match forwardX.
                        // The guid goes on both sections, linking each neighbouring pair.
                        tagSection = this.GetTagSection(result.Location.X / this.showScale - (double)result.width / this.showScale / 2.0 - (double)result.HeatPreservation / this.showScale, result.Location.Y / this.showScale, forwardX + (double)(formDuct.nDuctDimmerOrWidth / 2 + formDuct.nHeatPreservation), result.Location.Y / this.showScale, global::NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(1110));
                        if (tagSection != null)
                        {
                            ductSection.tagGuids.Add(tagSection.TagGuid);
                        }
                        if (result != null && tagSection != null)
                        {
                            result.tagGuids.Add(tagSection.TagGuid);
                        }
                    }
                    // From here result is this duct, so the next pair tag measures from it.
                    result = ductSection;
                    if (formDuct.strDuctSystemType == tagSystemType)
                    {
                        // For ducts of the chosen system, a vertical tag runs at the centre from
                        // the smaller-y insulated edge up to tagY. That edge is y less half the
                        // height (integer division) and the insulation. The tag replaces the pair
                        // tag in tagSection, so the next duct is given this one.
                        tagSection = this.GetTagSection(forwardX, this.GetPercent(baseY, formDuct.nDuctHeight, this._layoutLoaction.c, formDuct.nHeatPreservation) - formDuct.nDuctHeight / 2 - formDuct.nHeatPreservation, forwardX, tagY, global::NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(744));
                        if (tagSection != null)
                        {
                            ductSection.tagGuids.Add(tagSection.TagGuid);
                        }
                    }
                    // Steps past the far half and the gap _layoutLoaction.j. Example from forwardX 1000
                    // with width 400, insulation 50 and j 100: the centre is at 1250 and the next
                    // duct starts at 1600.
                    forwardX += (double)(formDuct.nDuctDimmerOrWidth / 2 + formDuct.nHeatPreservation);
                    forwardX += (double)this._layoutLoaction.j;
                    // Hands the next free x to posX, so a later smaller-x duct, and the caller
                    // through ref, continue from here.
                    posX = forwardX;
                }
                else
                {
                    // Ducts going toward smaller x work only on posX. They move to the centre,
                    // build the duct, then step past the far half and the gap j.
                    posX -= (double)(formDuct.nDuctDimmerOrWidth / 2 + formDuct.nHeatPreservation);
                    RenvoRa.Section.AIPathSection.RecDuctSection ductSection2 = this.CreateDuct(posX, this.GetPercent(baseY, formDuct.nDuctHeight, this._layoutLoaction.c, formDuct.nHeatPreservation), formDuct.nDuctDimmerOrWidth, formDuct.nDuctHeight, formDuct.nHeatPreservation, ((FormBase)formDuct).strGuid, formDuct.strDuctSystemType);
                    // Stored the same way as in the larger-x branch, with the same rounding and
                    // Int16 range.
                    formDuct.nDuctLeft = (int)Convert.ToInt16(posX);
                    formDuct.nDuctTop = (int)Convert.ToInt16(this.GetPercent(baseY, formDuct.nDuctHeight, this._layoutLoaction.c, formDuct.nHeatPreservation));
                    if (level != 0)
                    {
                        ((FormBase)formDuct).Level = level;
                    }
                    else
                    {
                        ((FormBase)formDuct).Level = 1;
                    }
                    if (tagSection != null)
                    {
                        ductSection2.tagGuids.Add(tagSection.TagGuid);
                    }
                    if (result != null)
                    {
                        // Same pair tag as in the other branch. Here it runs from the previous
                        // section's smaller-x insulated edge to this new duct's larger-x insulated
                        // edge.
                        tagSection = this.GetTagSection(result.Location.X / this.showScale - (double)result.width / this.showScale / 2.0 - (double)result.HeatPreservation / this.showScale, result.Location.Y / this.showScale, posX + (double)(formDuct.nDuctDimmerOrWidth / 2 + formDuct.nHeatPreservation), result.Location.Y / this.showScale, global::NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(1110));
                        if (tagSection != null)
                        {
                            ductSection2.tagGuids.Add(tagSection.TagGuid);
                        }
                        if (result != null && tagSection != null)
                        {
                            result.tagGuids.Add(tagSection.TagGuid);
                        }
                    }
                    result = ductSection2;
                    if (formDuct.strDuctSystemType == tagSystemType)
                    {
                        // The vertical tag sits at posX, which at this point is the duct's centre.
                        tagSection = this.GetTagSection(posX, this.GetPercent(baseY, formDuct.nDuctHeight, this._layoutLoaction.c, formDuct.nHeatPreservation) - formDuct.nDuctHeight / 2 - formDuct.nHeatPreservation, posX, tagY, global::NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(744));
                        if (tagSection != null)
                        {
                            ductSection2.tagGuids.Add(tagSection.TagGuid);
                        }
                    }
                    // Leaves posX one gap j past this duct's smaller-x insulated edge, which is
                    // where the next duct's larger-x edge goes.
                    posX -= (double)(formDuct.nDuctDimmerOrWidth / 2 + formDuct.nHeatPreservation);
                    posX -= (double)this._layoutLoaction.j;
                }
            }
            // The last duct built in list order. With mixed nDirection values, this need not be
            // the duct at either end of the row.
            return result;
        }

        /// <summary>
        /// Lays out every duct toward smaller x regardless of nDirection. It returns the last
        /// section, or null for an empty list. posX is taken by value, so the caller does not get
        /// back the end position. A posX of 0 again means no start given, and the row then begins
        /// at passageWidth − _layoutLoaction.b.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private RenvoRa.Section.AIPathSection.RecDuctSection SetRecDuctSection(RenvoRa.Section.AIPathSection.PipeSection pipe, List<FormDuct> ducts, double tagY, double baseY, string tagSystemType, double posX = 0.0, int level = 0)
        {
            RenvoRa.Section.AIPathSection.RecDuctSection result = null;
            bool isFirst = true;
            RenvoRa.Section.AIPathSection.TagSection tagSection = null;
            if (posX == 0.0)
            {
                posX = this.passageWidth - (double)this._layoutLoaction.b;
            }
            else
            {
                posX -= (double)this._layoutLoaction.b;
            }
            // With a pipe, the row starts left of the pipe's scaled insulated edge less
            // _layoutLoaction.k, whatever posX was.
            if (pipe != null)
            {
                posX = pipe.Location.X / this.showScale - (double)pipe.WDiameter / this.showScale / 2.0 - (double)pipe.HeatPreservation / this.showScale - (double)this._layoutLoaction.k;
            }
            // The steps match the direction overload's smaller-x branch, with the same tag chain,
            // rounding and level rule.
            foreach (FormDuct formDuct in ducts)
            {
                // Only the first duct gets the leader, at its own height. It runs from the pipe's
                // smaller-x insulated edge, or from passageWidth without a pipe, to the row start.
                if (isFirst)
                {
                    if (pipe != null)
                    {
                        tagSection = this.GetTagSection(pipe.Location.X / this.showScale - (double)pipe.HeatPreservation / this.showScale - (double)pipe.WDiameter / this.showScale / 2.0, this.GetPercent(baseY, formDuct.nDuctHeight, this._layoutLoaction.c, formDuct.nHeatPreservation), posX, this.GetPercent(baseY, formDuct.nDuctHeight, this._layoutLoaction.c, formDuct.nHeatPreservation), global::NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(1144));
                    }
                    else
                    {
                        tagSection = this.GetTagSection(this.passageWidth, this.GetPercent(baseY, formDuct.nDuctHeight, this._layoutLoaction.c, formDuct.nHeatPreservation), posX, this.GetPercent(baseY, formDuct.nDuctHeight, this._layoutLoaction.c, formDuct.nHeatPreservation), global::NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(780));
                    }
                    isFirst = false;
                }
                // Each duct moves posX to its centre, then past its far half and the gap
                // _layoutLoaction.j. Half widths use integer division.
                posX -= (double)(formDuct.nDuctDimmerOrWidth / 2 + formDuct.nHeatPreservation);
                RenvoRa.Section.AIPathSection.RecDuctSection ductSection = this.CreateDuct(posX, this.GetPercent(baseY, formDuct.nDuctHeight, this._layoutLoaction.c, formDuct.nHeatPreservation), formDuct.nDuctDimmerOrWidth, formDuct.nDuctHeight, formDuct.nHeatPreservation, ((FormBase)formDuct).strGuid, formDuct.strDuctSystemType);
                // Convert.ToInt16 rounds and throws OverflowException for positions outside the
                // Int16 range.
                formDuct.nDuctLeft = (int)Convert.ToInt16(posX);
                formDuct.nDuctTop = (int)Convert.ToInt16(this.GetPercent(baseY, formDuct.nDuctHeight, this._layoutLoaction.c, formDuct.nHeatPreservation));
                if (level != 0)
                {
                    ((FormBase)formDuct).Level = level;
                }
                else
                {
                    ((FormBase)formDuct).Level = 1;
                }
                // Attaches whatever tag the previous step left: the leader, a system-type tag or a
                // pair tag.
                if (tagSection != null)
                {
                    ductSection.tagGuids.Add(tagSection.TagGuid);
                }
                if (result != null)
                {
                    // Pair tag at the previous duct's height, from its smaller-x insulated edge to
                    // this duct's larger-x insulated edge. The guid is added to both sections.
                    tagSection = this.GetTagSection(result.Location.X / this.showScale - (double)result.width / this.showScale / 2.0 - (double)result.HeatPreservation / this.showScale, result.Location.Y / this.showScale, posX + (double)(formDuct.nDuctDimmerOrWidth / 2 + formDuct.nHeatPreservation), result.Location.Y / this.showScale, global::NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(1110));
                    if (tagSection != null)
                    {
                        ductSection.tagGuids.Add(tagSection.TagGuid);
                    }
                    if (result != null && tagSection != null)
                    {
                        result.tagGuids.Add(tagSection.TagGuid);
                    }
                }
                result = ductSection;
                // A matching system type replaces the carried tag with a vertical tag from the
                // duct's smaller-y insulated edge to tagY.
                if (formDuct.strDuctSystemType == tagSystemType)
                {
                    tagSection = this.GetTagSection(posX, this.GetPercent(baseY, formDuct.nDuctHeight, this._layoutLoaction.c, formDuct.nHeatPreservation) - formDuct.nDuctHeight / 2 - formDuct.nHeatPreservation, posX, tagY, global::NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(744));
                    if (tagSection != null)
                    {
                        ductSection.tagGuids.Add(tagSection.TagGuid);
                    }
                }
                // Together with the step before the duct, an example: from posX 2900, width 400,
                // insulation 50 and j 100, the centre is at 2650 and the next duct starts at 2300.
                posX -= (double)(formDuct.nDuctDimmerOrWidth / 2 + formDuct.nHeatPreservation);
                posX -= (double)this._layoutLoaction.j;
            }
            return result;
        }

        /// <summary>
        /// Lays out pipes toward smaller x and returns the last pipe section. It returns null when
        /// the list is empty or every diameter is 0. The start offset is _layoutLoaction.d and the gap
        /// between pipes is _layoutLoaction.e, not the duct values.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private RenvoRa.Section.AIPathSection.PipeSection SetPipeSection(List<FormPipe> pipes, double tagY, double baseY, string tagSystemType, double posX = 0.0, int level = 0)
        {
            RenvoRa.Section.AIPathSection.PipeSection result = null;
            bool isFirst = true;
            RenvoRa.Section.AIPathSection.TagSection tagSection = null;
            // A posX of exactly 0 means no start was given, so the row begins d in from
            // passageWidth. Any other value is moved d toward smaller x.
            if (posX == 0.0)
            {
                posX = this.passageWidth - (double)this._layoutLoaction.d;
            }
            else
            {
                posX -= (double)this._layoutLoaction.d;
            }
            // Every pipe goes toward smaller x here; nDirection is not read.
            foreach (FormPipe formPipe in pipes)
            {
                // A diameter of 0 skips the pipe entirely: no section, no position written back,
                // and it does not take the leader as the first pipe.
                if (formPipe.nPipeDimmer != 0)
                {
                    if (isFirst)
                    {
                        // The leader runs from passageWidth to the row start at the first drawn
                        // pipe's height.
                        tagSection = this.GetTagSection(this.passageWidth, this.GetPercent(baseY, formPipe.nPipeDimmer, this._layoutLoaction.c, formPipe.nHeatPreservation), posX, this.GetPercent(baseY, formPipe.nPipeDimmer, this._layoutLoaction.c, formPipe.nHeatPreservation), global::NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(816));
                        isFirst = false;
                    }
                    posX -= (double)(formPipe.nPipeDimmer / 2 + formPipe.nHeatPreservation);
                    // The diameter is passed as both width and height.
                    RenvoRa.Section.AIPathSection.PipeSection pipeSection = this.CreatePipe(posX, this.GetPercent(baseY, formPipe.nPipeDimmer, this._layoutLoaction.c, formPipe.nHeatPreservation), formPipe.nPipeDimmer, formPipe.nPipeDimmer, formPipe.nHeatPreservation, ((FormBase)formPipe).strGuid, formPipe.strPipeSystemType);
                    formPipe.nPipeLeft = (int)Convert.ToInt16(posX);
                    formPipe.nPipeTop = (int)Convert.ToInt16(this.GetPercent(baseY, formPipe.nPipeDimmer, this._layoutLoaction.c, formPipe.nHeatPreservation));
                    // A level of 0 stores 1; any other value is stored as given.
                    if (level == 0)
                    {
                        ((FormBase)formPipe).Level = 1;
                    }
                    else
                    {
                        ((FormBase)formPipe).Level = level;
                    }
                    // Attaches the tag left by the previous step, as in the duct layouts.
                    if (tagSection != null)
                    {
                        pipeSection.tagGuids.Add(tagSection.TagGuid);
                    }
                    if (result != null)
                    {
                        // Pair tag from the previous pipe's smaller-x insulated edge, using its
                        // WDiameter, to this pipe's larger-x insulated edge, at the previous
                        // pipe's height.
                        tagSection = this.GetTagSection(result.Location.X / this.showScale - (double)result.WDiameter / this.showScale / 2.0 - (double)result.HeatPreservation / this.showScale, result.Location.Y / this.showScale, posX + (double)(formPipe.nPipeDimmer / 2 + formPipe.nHeatPreservation), result.Location.Y / this.showScale, global::NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(1110));
                        if (tagSection != null)
                        {
                            pipeSection.tagGuids.Add(tagSection.TagGuid);
                        }
                        if (result != null && tagSection != null)
                        {
                            result.tagGuids.Add(tagSection.TagGuid);
                        }
                    }
                    result = pipeSection;
                    // Pipes of the chosen system get a vertical tag from the smaller-y insulated
                    // edge up to tagY. It is carried to the next pipe instead of the pair tag.
                    if (formPipe.strPipeSystemType == tagSystemType)
                    {
                        tagSection = this.GetTagSection(posX, this.GetPercent(baseY, formPipe.nPipeDimmer, this._layoutLoaction.c, formPipe.nHeatPreservation) - formPipe.nPipeDimmer / 2 - formPipe.nHeatPreservation, posX, tagY, global::NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(744));
                        if (tagSection != null)
                        {
                            pipeSection.tagGuids.Add(tagSection.TagGuid);
                        }
                    }
                    // Example with posX 2900, diameter 200, insulation 30 and e 60: the centre is
                    // at 2770 and the next pipe starts at 2580.
                    posX -= (double)(formPipe.nPipeDimmer / 2 + formPipe.nHeatPreservation);
                    posX -= (double)this._layoutLoaction.e;
                }
            }
            return result;
        }

        /// <summary>
        /// Pipe counterpart of the direction overload of SetRecDuctSection. direction picks the
        /// start side, each pipe's nDirection 1 to 3 grows toward larger x and any other value
        /// toward smaller x, and through ref posX the caller gets the next free x. The start offset
        /// here is _layoutLoaction.b, while the gap between pipes is _layoutLoaction.e. Pipes with
        /// diameter 0 are skipped. Returns the last pipe built, or null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private RenvoRa.Section.AIPathSection.PipeSection SetPipeSection(int direction, List<FormPipe> pipes, double tagY, double baseY, string tagSystemType, ref double posX, int level = 0)
        {
            RenvoRa.Section.AIPathSection.PipeSection result = null;
            bool isFirst = true;
            RenvoRa.Section.AIPathSection.TagSection tagSection = null;
            // With posX 0, the row starts b in from the left for direction below 4, or b in from
            // passageWidth otherwise. A given posX is stepped b toward the row's growing side.
            if (posX == 0.0)
            {
                posX = ((direction < 4) ? ((double)this._layoutLoaction.b) : (this.passageWidth - (double)this._layoutLoaction.b));
            }
            else
            {
                posX = ((direction < 4) ? (posX + (double)this._layoutLoaction.b) : (posX - (double)this._layoutLoaction.b));
            }
            // forwardX serves larger-x pipes and posX serves smaller-x pipes. Larger-x pipes copy
            // forwardX into posX, but smaller-x pipes never move forwardX.
            double forwardX = posX;
            foreach (FormPipe formPipe in pipes)
            {
                if (formPipe.nPipeDimmer != 0)
                {
                    if (isFirst)
                    {
                        // The leader always starts at passageWidth, also when a direction below 4
                        // put the row start near the left.
                        tagSection = this.GetTagSection(this.passageWidth, this.GetPercent(baseY, formPipe.nPipeDimmer, this._layoutLoaction.c, formPipe.nHeatPreservation), posX, this.GetPercent(baseY, formPipe.nPipeDimmer, this._layoutLoaction.c, formPipe.nHeatPreservation), global::NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(816));
                        isFirst = false;
                    }
                    // nDirection 1 to 3 grows toward larger x; zero, negative values and 4 or more
                    // go toward smaller x.
                    if (formPipe.nDirection < 4 && formPipe.nDirection > 0)
                    {
                        forwardX += (double)(formPipe.nPipeDimmer / 2 + formPipe.nHeatPreservation);
                        RenvoRa.Section.AIPathSection.PipeSection pipeSection = this.CreatePipe(forwardX, this.GetPercent(baseY, formPipe.nPipeDimmer, this._layoutLoaction.c, formPipe.nHeatPreservation), formPipe.nPipeDimmer, formPipe.nPipeDimmer, formPipe.nHeatPreservation, ((FormBase)formPipe).strGuid, formPipe.strPipeSystemType);
                        // Convert.ToInt16 rounds and throws OverflowException outside the Int16
                        // range.
                        formPipe.nPipeLeft = (int)Convert.ToInt16(forwardX);
                        formPipe.nPipeTop = (int)Convert.ToInt16(this.GetPercent(baseY, formPipe.nPipeDimmer, this._layoutLoaction.c, formPipe.nHeatPreservation));
                        if (level == 0)
                        {
                            ((FormBase)formPipe).Level = 1;
                        }
                        else
                        {
                            ((FormBase)formPipe).Level = level;
                        }
                        if (tagSection != null)
                        {
                            pipeSection.tagGuids.Add(tagSection.TagGuid);
                        }
                        if (result != null)
                        {
                            // The end x is posX plus the half size. After a larger-x pipe, posX
                            // still holds this pipe's start edge, so here the tag ends at this
                            // pipe's centre.
                            tagSection = this.GetTagSection(result.Location.X / this.showScale - (double)result.WDiameter / this.showScale / 2.0 - (double)result.HeatPreservation / this.showScale, result.Location.Y / this.showScale, posX + (double)(formPipe.nPipeDimmer / 2 + formPipe.nHeatPreservation), result.Location.Y / this.showScale, global::NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(1110));
                            if (tagSection != null)
                            {
                                pipeSection.tagGuids.Add(tagSection.TagGuid);
                            }
                            if (result != null && tagSection != null)
                            {
                                result.tagGuids.Add(tagSection.TagGuid);
                            }
                        }
                        result = pipeSection;
                        if (formPipe.strPipeSystemType == tagSystemType)
                        {
                            // Vertical tag at the centre for the chosen system, carried to the
                            // next pipe.
                            tagSection = this.GetTagSection(forwardX, this.GetPercent(baseY, formPipe.nPipeDimmer, this._layoutLoaction.c, formPipe.nHeatPreservation) - formPipe.nPipeDimmer / 2 - formPipe.nHeatPreservation, forwardX, tagY, global::NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(744));
                            if (tagSection != null)
                            {
                                pipeSection.tagGuids.Add(tagSection.TagGuid);
                            }
                        }
                        forwardX += (double)(formPipe.nPipeDimmer / 2 + formPipe.nHeatPreservation);
                        forwardX += (double)this._layoutLoaction.e;
                        // Passes the next free x to posX for later smaller-x pipes and for the
                        // caller.
                        posX = forwardX;
                    }
                    else
                    {
                        // Smaller-x pipes move posX to the centre first, then past the far half
                        // and the gap e.
                        posX -= (double)(formPipe.nPipeDimmer / 2 + formPipe.nHeatPreservation);
                        RenvoRa.Section.AIPathSection.PipeSection pipeSection2 = this.CreatePipe(posX, this.GetPercent(baseY, formPipe.nPipeDimmer, this._layoutLoaction.c, formPipe.nHeatPreservation), formPipe.nPipeDimmer, formPipe.nPipeDimmer, formPipe.nHeatPreservation, ((FormBase)formPipe).strGuid, formPipe.strPipeSystemType);
                        formPipe.nPipeLeft = (int)Convert.ToInt16(posX);
                        formPipe.nPipeTop = (int)Convert.ToInt16(this.GetPercent(baseY, formPipe.nPipeDimmer, this._layoutLoaction.c, formPipe.nHeatPreservation));
                        if (level == 0)
                        {
                            ((FormBase)formPipe).Level = 1;
                        }
                        else
                        {
                            ((FormBase)formPipe).Level = level;
                        }
                        if (tagSection != null)
                        {
                            pipeSection2.tagGuids.Add(tagSection.TagGuid);
                        }
                        if (result != null)
                        {
                            // Pair tag from the previous pipe's smaller-x insulated edge to this
                            // pipe's larger-x insulated edge.
                            tagSection = this.GetTagSection(result.Location.X / this.showScale - (double)result.WDiameter / this.showScale / 2.0 - (double)result.HeatPreservation / this.showScale, result.Location.Y / this.showScale, posX + (double)(formPipe.nPipeDimmer / 2 + formPipe.nHeatPreservation), result.Location.Y / this.showScale, global::NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(1110));
                            if (tagSection != null)
                            {
                                pipeSection2.tagGuids.Add(tagSection.TagGuid);
                            }
                            if (result != null && tagSection != null)
                            {
                                result.tagGuids.Add(tagSection.TagGuid);
                            }
                        }
                        result = pipeSection2;
                        if (formPipe.strPipeSystemType == tagSystemType)
                        {
                            // The vertical tag sits at posX, which is this pipe's centre at this
                            // point.
                            tagSection = this.GetTagSection(posX, this.GetPercent(baseY, formPipe.nPipeDimmer, this._layoutLoaction.c, formPipe.nHeatPreservation) - formPipe.nPipeDimmer / 2 - formPipe.nHeatPreservation, posX, tagY, global::NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(744));
                            if (tagSection != null)
                            {
                                pipeSection2.tagGuids.Add(tagSection.TagGuid);
                            }
                        }
                        // Leaves posX one gap e beyond this pipe's smaller-x insulated edge.
                        posX -= (double)(formPipe.nPipeDimmer / 2 + formPipe.nHeatPreservation);
                        posX -= (double)this._layoutLoaction.e;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Splits a room's ducts, pipes and cable trays into sections, each holding what fits
        /// across a row no wider than passageWidth. The list holds full duct rows first, then the
        /// first row, then the second row. Last comes one section with every tray that fit nowhere.
        /// Rows left empty are not returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<RoomInfoSeciton> CutListData(RoomInfoSeciton room)
        {
            List<RoomInfoSeciton> list = new List<RoomInfoSeciton>();
            // currentSection fills with ducts. firstSection and secondSection are the two rows
            // that pipes and trays go into, and overflowSection gathers the trays that fit neither
            // row.
            RoomInfoSeciton currentSection = new RoomInfoSeciton();
            RoomInfoSeciton overflowSection = new RoomInfoSeciton();
            RoomInfoSeciton secondSection = new RoomInfoSeciton();
            RoomInfoSeciton firstSection = new RoomInfoSeciton();
            firstSection.init();
            secondSection.init();
            overflowSection.init();
            currentSection.init();
            // Each duct adds its width plus _layoutLoaction.j on top of a starting _layoutLoaction.b.
            // Example with passageWidth 3000, b 100, j 200 and three 800 ducts: the widths run 1100,
            // 2100, then 3100. That is not below 3000, so the third duct opens a new section at
            // 100 + 800 + 200 = 1100.
            double ductRowWidth = (double)this._layoutLoaction.b;
            foreach (FormDuct formDuct in room.lstDuct)
            {
                // A duct wider than passageWidth goes into no section.
                if ((double)formDuct.nDuctDimmerOrWidth <= this.passageWidth)
                {
                    ductRowWidth += (double)(formDuct.nDuctDimmerOrWidth + this._layoutLoaction.j);
                    // The check is strict, so a duct that would bring the width to exactly
                    // passageWidth already opens a new section.
                    if (this.passageWidth > ductRowWidth)
                    {
                        currentSection.lstDuct.Add(formDuct);
                    }
                    else
                    {
                        // If the very first duct does not fit, the still-empty currentSection is
                        // added here, so the list can start with a section that holds nothing.
                        list.Add(currentSection);
                        ductRowWidth = (double)this._layoutLoaction.b + (double)formDuct.nDuctDimmerOrWidth + (double)this._layoutLoaction.j;
                        currentSection = new RoomInfoSeciton();
                        currentSection.init();
                        currentSection.lstDuct.Add(formDuct);
                    }
                }
            }
            double secondRowWidth = 0.0;
            double firstRowWidth = 0.0;
            // The last, partly filled duct row shares a row with what follows only in two cases:
            // pipes but no trays, where the first pipe plus e still fits after it, or trays but no
            // pipes, where the first tray plus i fits. firstSection then refers to the same object
            // as currentSection, so pipes or trays added later join those ducts.
            if (currentSection.lstDuct.Count > 0)
            {
                if (room.lstPipe.Count > 0 && room.lstCableTray.Count == 0 && ductRowWidth + (double)System.Linq.Enumerable.First<FormPipe>(room.lstPipe).nPipeDimmer + (double)this._layoutLoaction.e < this.passageWidth)
                {
                    firstRowWidth = ductRowWidth;
                    firstSection = currentSection;
                }
                else if (room.lstPipe.Count == 0 && room.lstCableTray.Count > 0 && ductRowWidth + (double)System.Linq.Enumerable.First<FormCableTray>(room.lstCableTray).nCableTrayWidth + (double)this._layoutLoaction.i < this.passageWidth)
                {
                    firstRowWidth = ductRowWidth;
                    firstSection = currentSection;
                }
                else
                {
                    // Otherwise the duct row becomes a section of its own, which also happens when
                    // the room has both pipes and trays, or neither.
                    list.Add(currentSection);
                    currentSection = new RoomInfoSeciton();
                    currentSection.init();
                }
            }
            // pipeIndex counts every pipe, so the last one can be added without a trailing e.
            int pipeIndex = 0;
            foreach (FormPipe formPipe in room.lstPipe)
            {
                pipeIndex++;
                // A width of 0 means the row holds nothing yet, so it starts at _layoutLoaction.d. When
                // the duct row was kept, pipes continue from its width instead.
                if (firstRowWidth == 0.0)
                {
                    firstRowWidth += (double)this._layoutLoaction.d;
                }
                // The fit test always includes e, even for the last pipe, and is strict. Example
                // with passageWidth 3000, d 100, e 50 and three 1000 pipes: the first row grows to
                // 1150, then 2200. The third pipe would need 3250, so it opens the second row,
                // where as the last pipe it adds only 1000 to reach 1100.
                if (firstRowWidth + (double)formPipe.nPipeDimmer + (double)this._layoutLoaction.e < this.passageWidth)
                {
                    if (pipeIndex == room.lstPipe.Count)
                    {
                        firstRowWidth += (double)formPipe.nPipeDimmer;
                    }
                    else
                    {
                        firstRowWidth += (double)(formPipe.nPipeDimmer + this._layoutLoaction.e);
                    }
                    firstSection.lstPipe.Add(formPipe);
                }
                else
                {
                    if (secondRowWidth == 0.0)
                    {
                        secondRowWidth += (double)this._layoutLoaction.d;
                    }
                    // A pipe that fits neither row is left out of every section. Each later pipe
                    // still tries the first row again before the second.
                    if (secondRowWidth + (double)formPipe.nPipeDimmer + (double)this._layoutLoaction.e < this.passageWidth)
                    {
                        if (pipeIndex == room.lstPipe.Count)
                        {
                            secondRowWidth += (double)formPipe.nPipeDimmer;
                        }
                        else
                        {
                            secondRowWidth += (double)(formPipe.nPipeDimmer + this._layoutLoaction.e);
                        }
                        secondSection.lstPipe.Add(formPipe);
                    }
                }
            }
            bool hasOverflowTrays = false;
            if (room.lstCableTray.Count > 0)
            {
                // On a row that already holds something, trays start after _layoutLoaction.i. Every row
                // also adds _layoutLoaction.g, so an empty second row starts at g.
                if (firstRowWidth > 0.0)
                {
                    // A row's width is also above 0 when d was added for a pipe that then went to
                    // the other row, so such a row adds i before its trays as well.
                    firstRowWidth += (double)this._layoutLoaction.i;
                }
                if (secondRowWidth > 0.0)
                {
                    secondRowWidth += (double)this._layoutLoaction.i;
                }
                firstRowWidth += (double)this._layoutLoaction.g;
                secondRowWidth += (double)this._layoutLoaction.g;
                int firstRowTrayCount = 0;
                int secondRowTrayCount = 0;
                // Example with passageWidth 3000, a first row at 2200, i 100, g 50 and h 50: the
                // first row starts trays at 2350. A 600 tray fits there, reaching 2950. A
                // following 300 tray would need 3300, so it goes to the second row, which starts
                // at g and reaches 350.
                foreach (FormCableTray formCableTray in room.lstCableTray)
                {
                    // The first tray on a row needs no gap, and later ones add _layoutLoaction.h. The
                    // counts cover trays only, so ducts or pipes already in the row do not bring
                    // in h. Trays use <=, so unlike ducts and pipes a tray may fill the row
                    // exactly.
                    if (firstRowTrayCount == 0 && firstRowWidth + (double)formCableTray.nCableTrayWidth <= this.passageWidth)
                    {
                        firstRowWidth += (double)formCableTray.nCableTrayWidth;
                        firstSection.lstCableTray.Add(formCableTray);
                        firstRowTrayCount++;
                    }
                    else if (firstRowTrayCount != 0 && firstRowWidth + (double)formCableTray.nCableTrayWidth + (double)this._layoutLoaction.h <= this.passageWidth)
                    {
                        firstRowWidth += (double)(formCableTray.nCableTrayWidth + this._layoutLoaction.h);
                        firstSection.lstCableTray.Add(formCableTray);
                        firstRowTrayCount++;
                    }
                    else if (secondRowTrayCount == 0 && secondRowWidth + (double)formCableTray.nCableTrayWidth <= this.passageWidth)
                    {
                        secondRowWidth += (double)formCableTray.nCableTrayWidth;
                        secondSection.lstCableTray.Add(formCableTray);
                        secondRowTrayCount++;
                    }
                    else if (secondRowTrayCount != 0 && secondRowWidth + (double)formCableTray.nCableTrayWidth + (double)this._layoutLoaction.h <= this.passageWidth)
                    {
                        secondRowWidth += (double)(formCableTray.nCableTrayWidth + this._layoutLoaction.h);
                        secondSection.lstCableTray.Add(formCableTray);
                        secondRowTrayCount++;
                    }
                    else
                    {
                        // Overflow trays are collected without any width check, so this section
                        // can be wider than passageWidth.
                        overflowSection.lstCableTray.Add(formCableTray);
                        hasOverflowTrays = true;
                    }
                }
            }
            // A row is returned only if it holds something. When firstSection is the kept duct
            // row, it always has ducts.
            if (firstSection.lstCableTray.Count > 0 || firstSection.lstDuct.Count > 0 || firstSection.lstPipe.Count > 0)
            {
                list.Add(firstSection);
            }
            if (secondSection.lstCableTray.Count > 0 || secondSection.lstDuct.Count > 0 || secondSection.lstPipe.Count > 0)
            {
                list.Add(secondSection);
            }
            // Overflow trays come last, as one section regardless of their total width.
            if (hasOverflowTrays)
            {
                list.Add(overflowSection);
            }
            return list;
        }
    }
}
