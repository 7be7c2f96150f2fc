/*
 * Builds the pipe, duct and cable-tray cross-section drawn on designPanel, and writes the computed
 * positions back into the form items. InitR merges the stored room lists with the temporary items
 * and sorts them by level. When a matching-value set exists, it lays out one or more tiers: each
 * tier gets a support, then pipe, duct and tray sections, and its elevation is added on top of the
 * tier before it. Each tier's elevation is recorded in BaseSection's static level fields. The last
 * section created in a tier is passed as the neighbour to CreateCableTraySection, which places
 * trays beside it and adds spacing and coordinate tags. MoreRightPlace runs the same pipe, duct
 * and tray chain from a given x and returns the left edge of what was placed.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;

using RenvoRa;
using RenvoRa.Section;
using RenvoRa.Section.AIPathSection;


using WELROREN.DataModel;
using WELROREN.Utils;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.WebSockets;
using System.Windows.Forms;

using Line = Autodesk.Revit.DB.Line;

namespace SolteRia.LineLayout
{
    public partial class FrmProjectLineLayout : System.Windows.Forms.Form
    {
        /// <summary>
        /// Places the given pipes, then the ducts, then the trays at realLevel starting from x.
        /// Returns the outer left edge of the last section that was actually created, in unzoomed
        /// units, or x itself when nothing was created.
        /// </summary>
        private double MoreRightPlace(int index, List<FormPipe> lstPipesol, List<FormDuct> lstDuctsol, List<FormCableTray> lstCableTraysol,double x, double realLevel )
        {
            PipeSection circleBaseSection = SetPipeSection(lstPipesol, 0,realLevel, "",  x, 0);

            // The pipe section, which may be null, is the neighbour the duct placement starts
            // from.
            RecDuctSection recBaseSection = SetRecDuctSection( circleBaseSection, lstDuctsol, 0, realLevel, "",  x, 0);

            CableTraySection temp = null;

            // Trays sit beside the duct section when one was made, otherwise beside the pipe
            // section; when both are null they start from x.
            if (recBaseSection != null)
            {
                temp = CreateCableTraySection(recBaseSection, lstCableTraysol, 0, realLevel, "",  x);
            }
            else
            {
                temp = CreateCableTraySection(circleBaseSection, lstCableTraysol, 0, realLevel, "",  x);
            }

            if (temp != null)
            {
                // Section locations and widths are stored multiplied by TdDrawingZoom, hence the
                // divisions. Example: X 1200, width 400, TdDrawingZoom 2 gives 600 - 100 = 500.
                x = temp.Location.X / TdDrawingZoom - temp.width / TdDrawingZoom / 2;
            }
            else if (recBaseSection != null)
            {
                // For a duct, the insulation thickness is subtracted as well, so the result is the
                // outer face of the insulation rather than the duct body.
                x = recBaseSection.Location.X / TdDrawingZoom - recBaseSection.width / TdDrawingZoom / 2 - recBaseSection.HeatPreservation / TdDrawingZoom;
            }
            else if (circleBaseSection != null)
            {
                // Pipes use WDiameter as their width; insulation is again subtracted.
                x = circleBaseSection.Location.X / TdDrawingZoom - circleBaseSection.WDiameter / TdDrawingZoom / 2 - circleBaseSection.HeatPreservation / TdDrawingZoom;
            }

            // If no section was created, x comes back unchanged.
            return x;
        }

        /// <summary>
        /// Rebuilds the cross-section from the stored room data plus the temporary items and
        /// returns the merged lists. With init false or no m_matchingValue, only the lists are
        /// rebuilt and the panel redrawn.
        /// </summary>
        private RoomInfoSeciton InitR(bool init = true)
        {
            List<FormPipe> lstPipesol = new List<FormPipe>();
            List<FormDuct> lstDuctsol = new List<FormDuct>();
            List<FormCableTray> lstCableTraysol = new List<FormCableTray>();
            RoomInfoSeciton sol = new RoomInfoSeciton();
            sol.init();

            // With no stored room data, only the temporary items end up in the result.
            if (allRoomInfo != null)
            {
                sol.lstCableTray.AddRange(allRoomInfo.lstCableTray);
                sol.lstDuct.AddRange(allRoomInfo.lstDuct);
                sol.lstPipe.AddRange(allRoomInfo.lstPipe);
            }

            // Runs before the temporary items are appended, so only the stored items pass through
            // it.
            EnsureUniqueGuids(sol);

            sol.lstPipe.AddRange(tempPipes);
            sol.lstDuct.AddRange(tempDucts);
            sol.lstCableTray.AddRange(tempCableTrays);

            // Sorting happens after the merge so that temporary items take their place by level;
            // the highest level comes first, and every later step receives the lists in that
            // order.
            sol.lstPipe = sol.lstPipe.OrderByDescending(h => h.nLevel).ToList();
            sol.lstDuct = sol.lstDuct.OrderByDescending(h => h.nDuctLevel).ToList();
            sol.lstCableTray = sol.lstCableTray.OrderByDescending(h => h.nCableTrayLevel).ToList();

            // An empty result returns before the panel refresh at the end, so the panel is not
            // redrawn in that case.
            if (sol.IsEmpty())
            {
                return sol;
            }

            // The value selects the layout: 1 draws a single tier, more than 1 draws one tier per
            // group from CutListData, and any other value draws nothing but still refreshes the
            // panel.
            int index = GetEquipmentTagNumber(sol);

            if (m_matchingValue != null && init)
            {
                List<BaseSection> lstSections = new List<BaseSection>();
                // The sections are copied into a local list first and then each one is refreshed
                // through the draw operator.
                if (designPanel._DrawInfoOperator!=null && designPanel._DrawInfoOperator.AllSections != null)
                {
                    lstSections.AddRange(designPanel._DrawInfoOperator.AllSections);
                    foreach (var item in lstSections)
                    {
                        designPanel._DrawInfoOperator.Refresh(item);
                    }
                }
                string strbase = "";
                // strbase is filled by GetDuctHeight and is later passed as the system type whose
                // trays receive a coordinate tag.
                double level = GetDuctHeight(sol.lstDuct, ref strbase);
                string str = strbase;
                // Example: with index 2, duct height 600, a 200 and c 100, the level is 600 + 200
                // + 50 = 850. With index 1 and a tray stand height of 400, it is 400 + 50 = 450.
                double realLevel = index != 1 ? (level + m_matchingValue.a + m_matchingValue.c / 2) : (GetCableTrayStandHeight(sol, ref str) + m_matchingValue.c / 2);
                // The static level state is reset here so that levels from a previous rebuild do
                // not carry over; FirstLevel is kept in zoomed units like the section coordinates.
                BaseSection.RefreshLevel();
                BaseSection.LevelList.Clear();
                BaseSection.FirstLevel = realLevel * TdDrawingZoom;

                if (index == 1)
                {
                    // Single tier: one support at realLevel with its tag, then pipes, ducts next
                    // to the pipes, and trays next to whichever of those two exists.
                    SupportSection supportSection1 = CreateSupport(realLevel, m_matchingValue.c);

                    CreateTag(supportSection1);

                    PipeSection circleBaseSection = SetPipeSection(sol.lstPipe, 0, realLevel, str, 0, 0);

                    RecDuctSection recBaseSection = SetRecDuctSection(circleBaseSection, sol.lstDuct, 0, realLevel, str, 0, 0);

                    if (recBaseSection != null)
                    {
                        CreateCableTraySection(recBaseSection, sol.lstCableTray, 0, realLevel, str, 0, 0);
                    }
                    else
                    {
                        CreateCableTraySection(circleBaseSection, sol.lstCableTray, 0, realLevel, str, 0, 0);
                    }
                }
                else if (index > 1)
                {

                    // FirstLevel is cleared so that the slot-filling step at the end of the loop
                    // assigns it from the first tier.
                    BaseSection.FirstLevel = 0;
                    // realLevelo carries the elevation of the previous tier into the next
                    // iteration; it starts at 0.
                    double realLevelo = 0;
                    int i = 1;
                    SupportSection supporto = null;
                    // Each entry is one tier, processed in the order CutListData returns them; i
                    // counts tiers from 1.
                    List<RoomInfoSeciton> lstr = CutListData(sol);

                    foreach (var item in lstr)
                    {
                        // A tier that holds ducts only.
                        if (item.lstDuct.Count > 0 && item.lstCableTray.Count == 0 && item.lstPipe.Count == 0)
                        {
                            double realLevelooo = 0;
                            if (i == 1)
                            {
                                // The first duct-only tier uses the level computed before the
                                // loop.
                                realLevelo = realLevel;
                            }
                            else
                            {
                                realLevelooo = realLevelo;
                                // Later duct-only tiers stack on the previous one. Example:
                                // previous 850, duct height 500, a 200, c 100 gives 500 + 200 +
                                // 850 + 100 = 1650.
                                realLevelo = GetDuctHeight(item.lstDuct, ref strbase) + m_matchingValue.a + realLevelo + m_matchingValue.c;
                            }
                            supporto = CreateSupport(realLevelo, m_matchingValue.c);
                            // oy is 0 on the first tier and otherwise the previous tier's level
                            // plus half of c; it is the lower end of any coordinate tag.
                            SetRecDuctSection(null, item.lstDuct, i == 1 ? 0 : realLevelooo+ m_matchingValue.c/2, realLevelo, strbase, 0, 0);
                           
                        }
                        else
                        {
                            string str1 = "";
                    
                            // Mixed tiers stack from realLevelo, which is still 0 on the first
                            // tier, so realLevel is not used here. Example: stand height 300 and c
                            // 100 give 400; a next mixed tier with stand height 200 gives 200 +
                            // 400 + 100 = 700.
                            double realLevelooo = realLevelo;                    


                            realLevelo = GetPipeStandHeight(item, ref str1) + realLevelo + m_matchingValue.c;

                            supporto = CreateSupport(realLevelo, m_matchingValue.c);


                            if (item.lstDuct.Count > 0)
                            {
                                if (item.lstPipe.Count > 0)
                                {
                                    // Pipes, then ducts beside the pipes, then trays beside the
                                    // duct section.
                                    PipeSection circleBaseSection = SetPipeSection(item.lstPipe, realLevelooo + m_matchingValue.c / 2, realLevelo, str1, 0, 0);

                                    // The duct oy is 0 on the first tier, while pipes and trays
                                    // use the previous level plus half of c even on the first
                                    // tier.
                                    RecDuctSection recBaseSection = SetRecDuctSection(circleBaseSection, item.lstDuct, i == 1 ? 0 : realLevelooo + m_matchingValue.c / 2, realLevelo, strbase, 0, 0);


                                    if (item.lstCableTray.Count > 0)
                                    {
                                        CreateCableTraySection(recBaseSection, item.lstCableTray, realLevelooo + m_matchingValue.c / 2, realLevelo, str1, 0, 0);
                                    }
                                }
                                else if (item.lstCableTray.Count > 0)
                                {
                                    // Without pipes, the ducts start with no neighbour and the
                                    // trays follow the duct section.
                                    RecDuctSection recBaseSection = SetRecDuctSection(null, item.lstDuct, i == 1 ? 0 : realLevelooo + m_matchingValue.c/2, realLevelo, strbase, 0, 0);
                                    CreateCableTraySection(recBaseSection, item.lstCableTray, realLevelooo + m_matchingValue.c / 2, realLevelo, str1, 0, 0);
                                }
                                else
                                {
                                    RecDuctSection recBaseSection = SetRecDuctSection(null, item.lstDuct, i == 1 ? 0 : realLevelooo + m_matchingValue.c/2, realLevelo, strbase, 0, 0);
                                
                                }
                            }
                            else if (item.lstPipe.Count > 0)
                            {
                                // A tier with pipes and no ducts; any trays are placed beside the
                                // pipe section.
                                PipeSection circleBaseSection = SetPipeSection(item.lstPipe, realLevelooo + m_matchingValue.c / 2, realLevelo, str1, 0, 0);

                                if (item.lstCableTray.Count > 0)
                                {
                                    CreateCableTraySection(circleBaseSection, item.lstCableTray, realLevelooo + m_matchingValue.c / 2, realLevelo, str1, 0, 0);
                                }


                            }
                            else
                            {
                          
                                if (item.lstCableTray.Count > 0)
                                {
                                    // Trays with no neighbour start from the default position on
                                    // the right side of the panel.
                                    CreateCableTraySection(null, item.lstCableTray, realLevelooo + m_matchingValue.c / 2, realLevelo, str1, 0, 0);
                                }

                            }
                           
                        }


                        // A value of zero marks a slot as unset, so each tier fills the first
                        // empty slot of the four. Tiers beyond the fourth are recorded only in
                        // LevelList. Example: with three tiers, First, Second and Third are set
                        // and Fourth stays 0.
                        if (BaseSection.FirstLevel == 0)
                        {
                            BaseSection.FirstLevel = realLevelo * TdDrawingZoom;
                        }
                        else if (BaseSection.SecondLevel == 0)
                        {
                            BaseSection.SecondLevel = realLevelo * TdDrawingZoom;
                        }
                        else if (BaseSection.ThirdLevel == 0)
                        {
                            BaseSection.ThirdLevel = realLevelo * TdDrawingZoom;
                        }
                        else if (BaseSection.FourthLevel == 0)
                        {
                            BaseSection.FourthLevel = realLevelo * TdDrawingZoom;
                        }

                        BaseSection.LevelList.Add(realLevelo * TdDrawingZoom);

                        i++;
                    }

                    // Only the support of the last tier gets a tag.
                    if (supporto != null)
                    {
                        CreateTag(supporto);
                    }

                }

                
            }

            // The panel is redrawn whether or not a layout was built, including when init is
            // false.
            designPanel.Refresh();
            designPanel.Invalidate();

            // The merged and sorted lists are returned on every path that gets this far.
            return sol;
        }

        /// <summary>
        /// Places trays to one side of an optional neighbour section. When index is above 4, trays
        /// go on the right side; otherwise they go on the left. It assigns each tray's position and
        /// level, links spacing and coordinate tags, and returns the last tray created.
        /// </summary>
        private CableTraySection CreateCableTraySection(int index, AIPathBaseSection sectionHistory, List<FormCableTray> cabletraysol, double oy, double height, string ysystemtype, double x = 0, int level = 0)
        {
            CableTraySection fbase = null;
            TagSection tagSection = null;
            bool first = true;
            // An x of 0 means there is no start point, so the default is margin b in from the
            // chosen edge; a non-zero x is moved by b toward the inside of that side.
            if (x == 0)
            {
                if (index > 4)
                {
                    x = GqDesignWidth - m_matchingValue.b;
                }
                else
                {
                    x = m_matchingValue.b;
                }
            }
            else
            {
                if (index > 4) x -= m_matchingValue.b;
                else x += m_matchingValue.b;
            }

            // A neighbour replaces that start with its facing outer edge plus clearance i.
            // Example: pipe X 2000, zoom 2, WDiameter 200, insulation 40, i 30 gives 1000 - 50 -
            // 20 - 30 = 900 when index is above 4, or 1100 otherwise.
            if (sectionHistory != null)
            {
                if (sectionHistory is PipeSection)
                {
                    if (index > 4)
                        x = sectionHistory.Location.X / TdDrawingZoom - ((PipeSection)sectionHistory).WDiameter / TdDrawingZoom / 2 - ((PipeSection)sectionHistory).HeatPreservation / TdDrawingZoom - m_matchingValue.i;
                    else
                        x = sectionHistory.Location.X / TdDrawingZoom + ((PipeSection)sectionHistory).WDiameter / TdDrawingZoom / 2 + ((PipeSection)sectionHistory).HeatPreservation / TdDrawingZoom + m_matchingValue.i;
                }
                else if (sectionHistory is RecDuctSection)
                {
                    if (index > 4)
                        x = sectionHistory.Location.X / TdDrawingZoom - ((RecDuctSection)sectionHistory).width / TdDrawingZoom / 2 - ((RecDuctSection)sectionHistory).HeatPreservation / TdDrawingZoom - m_matchingValue.i;
                    else
                        x = sectionHistory.Location.X / TdDrawingZoom + ((RecDuctSection)sectionHistory).width / TdDrawingZoom / 2 + ((RecDuctSection)sectionHistory).HeatPreservation / TdDrawingZoom + m_matchingValue.i;
                }
            }

            // Two independent cursors: historyCableTrayx advances rightward for directions 1 to 3,
            // and x moves leftward for all other directions. Here both start at the same point.
            double historyCableTrayx = x;
            foreach (FormCableTray item in cabletraysol)
            {
                // Only the first tray gets the spacing tag to the neighbouring section's facing
                // edge (its left edge above group 4, its right edge otherwise), or to the panel
                // edge when there is none.
                if (first)
                {
                    if (sectionHistory != null)
                    {
                        if (sectionHistory is PipeSection)
                        {
                            tagSection = SetTag(sectionHistory.Location.X / TdDrawingZoom + (index > 4 ? -1 : 1) * (((PipeSection)sectionHistory).HeatPreservation / TdDrawingZoom + ((PipeSection)sectionHistory).WDiameter / TdDrawingZoom / 2), TopLocation(height, item.nCableTrayHeight, m_matchingValue.c), x, TopLocation(height, item.nCableTrayHeight, m_matchingValue.c), "桥架");

                        }
                        else if (sectionHistory is RecDuctSection)
                        {
                            tagSection = SetTag(sectionHistory.Location.X / TdDrawingZoom + (index > 4 ? -1 : 1) * (((RecDuctSection)sectionHistory).HeatPreservation / TdDrawingZoom + ((RecDuctSection)sectionHistory).width / TdDrawingZoom / 2), TopLocation(height, item.nCableTrayHeight, m_matchingValue.c), x, TopLocation(height, item.nCableTrayHeight, m_matchingValue.c), "桥架");

                        }

                    }
                    else
                    {
                        // With no neighbour, the spacing tag starts at GqDesignWidth whatever the
                        // value of index.
                        tagSection = SetTag(GqDesignWidth, TopLocation(height, item.nCableTrayHeight, m_matchingValue.c), x, TopLocation(height, item.nCableTrayHeight, m_matchingValue.c), "桥架");

                    }
                    first = false;
                }


                if (item.nDirection < 4 && item.nDirection > 0)
                {
                    // The cursor is first moved to the tray centre; the spacing tag code reads
                    // Location as the centre and treats Location and width as zoomed values.
                    historyCableTrayx += item.nCableTrayWidth / 2;
                    CableTraySection sectionTemp = CreateCableTray(historyCableTrayx, TopLocation(height, item.nCableTrayHeight, m_matchingValue.c), item.nCableTrayWidth, item.nCableTrayHeight, item.strGuid, item.strCableTraySystemType);
                    // nCableTrayLeft receives the centre x. Convert.ToInt16 rounds to the nearest
                    // integer and throws OverflowException outside the short range.
                    item.nCableTrayLeft = Convert.ToInt16(historyCableTrayx);
                    item.nCableTrayTop = Convert.ToInt16(TopLocation(height, item.nCableTrayHeight, m_matchingValue.c));
                    // A level of 0 means the default, and the tray is stored as level 1.
                    if (level == 0)
                    {
                        item.Level = 1;
                     
                    }
                    else
                    {
                        item.Level = level;
                    }
                    // tagSection holds the most recently created tag: the first-tray spacing tag,
                    // or the last gap or coordinate tag from the previous tray. Whichever it is
                    // gets linked to this tray.
                    if (tagSection != null)
                    {
                        sectionTemp.tagGuids.Add(tagSection.TagGuid);
                    }

                    if (fbase != null)
                    {
                        // The tag spans the gap from the previous tray's right edge to this
                        // tray's left edge and is linked to both trays.
                        tagSection = SetTag(fbase.Location.X / TdDrawingZoom + fbase.width / TdDrawingZoom / 2, fbase.Location.Y / TdDrawingZoom, historyCableTrayx - item.nCableTrayWidth / 2, fbase.Location.Y / TdDrawingZoom, "桥架");
                     
                        if (tagSection != null)
                        {
                            sectionTemp.tagGuids.Add(tagSection.TagGuid);
                        }

                        if (fbase != null && tagSection != null)
                        {
                            fbase.tagGuids.Add(tagSection.TagGuid);
                        }
                        
                    }
                    fbase = sectionTemp;
                    // Trays of the requested system type get a vertical coordinate tag from their
                    // mid-height down to oy.
                    if (item.strCableTraySystemType == ysystemtype)
                    {
                        tagSection = SetTag(historyCableTrayx, TopLocation(height, item.nCableTrayHeight, m_matchingValue.c) - item.nCableTrayHeight / 2, historyCableTrayx, oy, "坐标");
                        if (tagSection != null)
                        {
                            fbase.tagGuids.Add(tagSection.TagGuid);
                        }
                    }

                    // Advances past the right half of the tray plus spacing h. Example: width 200
                    // and h 100 move the cursor 100 to the centre, then 200 more.
                    historyCableTrayx += item.nCableTrayWidth / 2;
                    historyCableTrayx += m_matchingValue.h;
                }
                else
                {
                    // Leftward placement: the centre lies half a width to the left of the cursor.
                    x -= item.nCableTrayWidth / 2;
                    CableTraySection sectionTemp = CreateCableTray(x, TopLocation(height, item.nCableTrayHeight, m_matchingValue.c), item.nCableTrayWidth, item.nCableTrayHeight, item.strGuid, item.strCableTraySystemType);
                    item.nCableTrayLeft = Convert.ToInt16(x);
                    item.nCableTrayTop = Convert.ToInt16(TopLocation(height, item.nCableTrayHeight, m_matchingValue.c));
                    if (level == 0)
                    {
                        item.Level = 1;
                      
                    }
                    else
                    {
                        item.Level = level;
                 
                    }

                    if (tagSection != null)
                    {
                        sectionTemp.tagGuids.Add(tagSection.TagGuid);
                    }

                    if (fbase != null)
                    {
                        // The gap tag runs from the previous tray's left edge to this tray's right
                        // edge and is linked to both trays.
                        tagSection = SetTag(fbase.Location.X / TdDrawingZoom - fbase.width / TdDrawingZoom / 2, fbase.Location.Y / TdDrawingZoom, x + item.nCableTrayWidth / 2, fbase.Location.Y / TdDrawingZoom, "桥架");

                        if (tagSection != null)
                        {
                            sectionTemp.tagGuids.Add(tagSection.TagGuid);
                        }

                        if (fbase != null && tagSection != null)
                        {
                            fbase.tagGuids.Add(tagSection.TagGuid);
                        }



                    }
                    fbase = sectionTemp;
                    if (item.strCableTraySystemType == ysystemtype)
                    {
                        tagSection = SetTag(x, TopLocation(height, item.nCableTrayHeight, m_matchingValue.c) - item.nCableTrayHeight / 2, x, oy, "坐标");
                        if (tagSection != null)
                        {
                            fbase.tagGuids.Add(tagSection.TagGuid);
                        }
                    }

                    // Moves past the left half of the tray plus spacing h, ready for the next
                    // leftward tray.
                    x -= item.nCableTrayWidth / 2;
                    x -= m_matchingValue.h;
                }
            }
            // The last tray placed, or null when the list is empty.
            return fbase;

        }

        /// <summary>
        /// Right-side variant. Its start and its neighbour edge match the other overload's
        /// right-side case, but it uses margin g, and its rightward cursor begins at g. The index
        /// parameter is not read.
        /// </summary>
        private CableTraySection CreateCableTraySection(AIPathBaseSection sectionHistory, List<FormCableTray> cabletraysol, double oy, double height, string ysystemtype, double x = 0, int level = 0, int index = 9)
        {
            CableTraySection fbase = null;
            TagSection tagSection = null;
            bool first = true;
            // With no start point, trays begin g in from the right panel edge; otherwise they
            // begin g left of x.
            if (x == 0)
            {
                x = GqDesignWidth - m_matchingValue.g;
            }
            else
            {
                x -= m_matchingValue.g;
            }

            // A neighbour sets the start to its outer left edge minus clearance i, with insulation
            // included, as in MoreRightPlace.
            if (sectionHistory != null)
            {
                if (sectionHistory is PipeSection)
                {
                    x = sectionHistory.Location.X / TdDrawingZoom - ((PipeSection)sectionHistory).WDiameter / TdDrawingZoom / 2 - ((PipeSection)sectionHistory).HeatPreservation / TdDrawingZoom - m_matchingValue.i;
                }
                else if (sectionHistory is RecDuctSection)
                {
                    x = sectionHistory.Location.X / TdDrawingZoom - ((RecDuctSection)sectionHistory).width / TdDrawingZoom / 2 - ((RecDuctSection)sectionHistory).HeatPreservation / TdDrawingZoom - m_matchingValue.i;
                }
            }

            // Trays with directions 1 to 3 stack rightward from the left margin, independent of x.
            // Example: g 50, width 200 and h 100 give a first centre at 150 and a next cursor at
            // 350.
            double historyCableTrayx = m_matchingValue.g;
            foreach (FormCableTray item in cabletraysol)
            {
                if (first)
                {
                    if (sectionHistory != null)
                    {
                        if (sectionHistory is PipeSection)
                        {
                            // The spacing tag runs from the neighbour's outer left face to the
                            // start x, at the first tray's top location.
                            tagSection = SetTag(sectionHistory.Location.X / TdDrawingZoom - ((PipeSection)sectionHistory).HeatPreservation / TdDrawingZoom - ((PipeSection)sectionHistory).WDiameter / TdDrawingZoom / 2, TopLocation(height, item.nCableTrayHeight, m_matchingValue.c), x, TopLocation(height, item.nCableTrayHeight, m_matchingValue.c), "桥架");

                        }
                        else if (sectionHistory is RecDuctSection)
                        {
                            tagSection = SetTag(sectionHistory.Location.X / TdDrawingZoom - ((RecDuctSection)sectionHistory).HeatPreservation / TdDrawingZoom - ((RecDuctSection)sectionHistory).width / TdDrawingZoom / 2, TopLocation(height, item.nCableTrayHeight, m_matchingValue.c), x, TopLocation(height, item.nCableTrayHeight, m_matchingValue.c), "桥架");

                        }

                    }
                    else
                    {
                        // With no neighbour, the spacing tag spans from the right panel edge to
                        // the start x.
                        tagSection = SetTag(GqDesignWidth, TopLocation(height, item.nCableTrayHeight, m_matchingValue.c), x, TopLocation(height, item.nCableTrayHeight, m_matchingValue.c), "桥架");

                    }
                    first = false;
                }


                // Directions 1 to 3 go rightward from the left cursor; every other direction goes
                // leftward from x.
                if (item.nDirection < 4 && item.nDirection > 0)
                {
                    historyCableTrayx += item.nCableTrayWidth / 2;
                    CableTraySection sectionTemp = CreateCableTray(historyCableTrayx, TopLocation(height, item.nCableTrayHeight, m_matchingValue.c), item.nCableTrayWidth, item.nCableTrayHeight, item.strGuid, item.strCableTraySystemType);
                    // The centre x and top are written back as shorts, and Convert.ToInt16 rounds
                    // them.
                    item.nCableTrayLeft = Convert.ToInt16(historyCableTrayx);
                    item.nCableTrayTop = Convert.ToInt16(TopLocation(height, item.nCableTrayHeight, m_matchingValue.c));
                    if (level == 0)
                    {
                        item.Level = 1;
                      
                    }
                    else
                    {
                        item.Level = level;
                 
                    }
                    // The latest tag, whether the spacing tag or one left over from the previous
                    // tray, is linked to this tray.
                    if (tagSection != null)
                    {
                        sectionTemp.tagGuids.Add(tagSection.TagGuid);
                    }

                    if (fbase != null)
                    {
                        // The gap tag runs from the previous tray's right edge to this tray's left
                        // edge, at the previous tray's height.
                        tagSection = SetTag(fbase.Location.X / TdDrawingZoom + fbase.width / TdDrawingZoom / 2, fbase.Location.Y / TdDrawingZoom, historyCableTrayx - item.nCableTrayWidth / 2, fbase.Location.Y / TdDrawingZoom, "桥架");

                        if (tagSection != null)
                        {
                            sectionTemp.tagGuids.Add(tagSection.TagGuid);
                        }

                        if (fbase != null && tagSection != null)
                        {
                            fbase.tagGuids.Add(tagSection.TagGuid);
                        }

                    }
                    fbase = sectionTemp;
                    // Only trays whose system type equals ysystemtype get a coordinate tag down to
                    // oy.
                    if (item.strCableTraySystemType == ysystemtype)
                    {
                        tagSection = SetTag(historyCableTrayx, TopLocation(height, item.nCableTrayHeight, m_matchingValue.c) - item.nCableTrayHeight / 2, historyCableTrayx, oy, "坐标");
                        if (tagSection != null)
                        {
                            fbase.tagGuids.Add(tagSection.TagGuid);
                        }
                    }

                    historyCableTrayx += item.nCableTrayWidth / 2;
                    historyCableTrayx += m_matchingValue.h;
                }
                else
                {
                    // Leftward: centre half a width left of x.
                    x -= item.nCableTrayWidth / 2;
                    CableTraySection sectionTemp = CreateCableTray(x, TopLocation(height, item.nCableTrayHeight, m_matchingValue.c), item.nCableTrayWidth, item.nCableTrayHeight, item.strGuid, item.strCableTraySystemType);
                    item.nCableTrayLeft = Convert.ToInt16(x);
                    item.nCableTrayTop = Convert.ToInt16(TopLocation(height, item.nCableTrayHeight, m_matchingValue.c));
                    if (level == 0)
                    {
                        item.Level = 1;
                       
                    }
                    else
                    {
                        item.Level = level;
                     
                    }

                    if (tagSection != null)
                    {
                        sectionTemp.tagGuids.Add(tagSection.TagGuid);
                    }

                    if (fbase != null)
                    {
                        // The gap tag runs from the previous tray's left edge to this tray's right
                        // edge.
                        tagSection = SetTag(fbase.Location.X / TdDrawingZoom - fbase.width / TdDrawingZoom / 2, fbase.Location.Y / TdDrawingZoom, x + item.nCableTrayWidth / 2, fbase.Location.Y / TdDrawingZoom, "桥架");


                        if (tagSection != null)
                        {

                            sectionTemp.tagGuids.Add(tagSection.TagGuid);
                        }

                        if (fbase != null && tagSection != null)
                        {
                            fbase.tagGuids.Add(tagSection.TagGuid);
                        }

                    }
                    fbase = sectionTemp;
                    if (item.strCableTraySystemType == ysystemtype)
                    {
                        // The coordinate tag is placed at this tray's centre x.
                        tagSection = SetTag(x, TopLocation(height, item.nCableTrayHeight, m_matchingValue.c) - item.nCableTrayHeight / 2, x, oy, "坐标");
                        if (tagSection != null)
                        {
                            fbase.tagGuids.Add(tagSection.TagGuid);
                        }
                    }

                    // Steps x past the tray's left half and spacing h.
                    x -= item.nCableTrayWidth / 2;
                    x -= m_matchingValue.h;
                }
            }
            // The last tray created, or null when no trays were given.
            return fbase;

        }

    }
}
