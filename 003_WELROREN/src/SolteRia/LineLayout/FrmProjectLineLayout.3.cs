using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;

using RenvoRa;
using RenvoRa.Section;
using RenvoRa.Section.AIPathSection;

using HYViewModel;

using WELROREN.DataModel;
using WELROREN.DataModel.Extensions;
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
        /// Builds the pipe, duct and cable tray sections of one group, working in from the right.
        /// Returns the left edge, in layout units, of the last section built, so the caller can
        /// place the next group past it. If nothing is built, x comes back unchanged.
        /// </summary>
        private double MoreRightPlace(int index, List<FormPipe> lstPipesol, List<FormDuct> lstDuctsol, List<FormCableTray> lstCableTraysol,double x, double realLevel )
        {
            PipeSection circleBaseSection = CreatePipeSection(lstPipesol, 0,realLevel, "",  x, 0);

            // The ducts are anchored on the pipe section, so they start past the pipes' outer
            // edge. The trays then anchor on whichever of the two was built last.
            RecDuctSection recBaseSection = CreateRecDuctSection( circleBaseSection, lstDuctsol, 0, realLevel, "",  x, 0);

            CableTraySection temp = null;

            if (recBaseSection != null)
            {
                // With six arguments this resolves to the overload with level 0 and index 9, which
                // places trays from the right.
                temp = CreateCableTraySection(recBaseSection, lstCableTraysol, 0, realLevel, "",  x);
            }
            else
            {
                temp = CreateCableTraySection(circleBaseSection, lstCableTraysol, 0, realLevel, "",  x);
            }

            if (temp != null)
            {
                // Section locations and widths are stored multiplied by scale, hence the
                // divisions. Example: X 1200, width 400, scale 2 gives 600 - 100 = 500.
                x = temp.Location.X / scale - temp.width / scale / 2;
            }
            else if (recBaseSection != null)
            {
                // Insulation thickness counts toward the edge, so the next item clears it.
                x = recBaseSection.Location.X / scale - recBaseSection.width / scale / 2 - recBaseSection.HeatPreservation / scale;
            }
            else if (circleBaseSection != null)
            {
                x = circleBaseSection.Location.X / scale - circleBaseSection.WDiameter / scale / 2 - circleBaseSection.HeatPreservation / scale;
            }

            return x;
        }

        /// <summary>
        /// Rebuilds the cross-section from the stored room data plus the temporary items and
        /// returns the merged lists. With init false or no layoutLocation, only the lists are
        /// rebuilt and the panel redrawn.
        /// </summary>
        private RoomInfoSeciton InitR(bool init = true)
        {
            List<FormPipe> lstPipesol = new List<FormPipe>();
            List<FormDuct> lstDuctsol = new List<FormDuct>();
            List<FormCableTray> lstCableTraysol = new List<FormCableTray>();
            RoomInfoSeciton sol = new RoomInfoSeciton();
            sol.init();

            if (allRoomInfo != null)
            {
                sol.lstCableTray.AddRange(allRoomInfo.lstCableTray);
                sol.lstDuct.AddRange(allRoomInfo.lstDuct);
                sol.lstPipe.AddRange(allRoomInfo.lstPipe);
            }

            // This runs before the temporary items are appended, so only the items from
            // allRoomInfo pass through it here.
            EraseList(sol);

            sol.lstPipe.AddRange(tempPipes);
            sol.lstDuct.AddRange(tempDucts);
            sol.lstCableTray.AddRange(tempCableTrays);

            // OrderByDescending is stable, so items on the same level keep their insertion order.
            sol.lstPipe = sol.lstPipe.OrderByDescending(h => h.nLevel).ToList();
            sol.lstDuct = sol.lstDuct.OrderByDescending(h => h.nDuctLevel).ToList();
            sol.lstCableTray = sol.lstCableTray.OrderByDescending(h => h.nCableTrayLevel).ToList();

            // An empty set returns here, without redrawing the panel.
            if (sol.IsEmpty())
            {
                return sol;
            }

            int index = GetMaxLevel(sol);

            if (layoutLocation != null && init)
            {
                List<BaseSection> lstSections = new List<BaseSection>();
                if (designPanel1._DrawInfoOperator!=null && designPanel1._DrawInfoOperator.AllSections != null)
                {
                    lstSections.AddRange(designPanel1._DrawInfoOperator.AllSections);
                    foreach (var item in lstSections)
                    {
                        designPanel1._DrawInfoOperator.Refresh(item);
                    }
                }
                string strbase = "";
                double level = GetBaseLevel(sol.lstDuct, ref strbase);
                string str = strbase;
                // With several layers, the first height comes from the duct base plus spacing a
                // and half of c. A single layer uses GetFirstLevel instead. Example: base 400, a
                // 100, c 50 gives 525.
                double realLevel = index != 1 ? (level + layoutLocation.a + layoutLocation.c / 2) : (GetFirstLevel(sol, ref str) + layoutLocation.c / 2);
                // The level fields on BaseSection are static and shared by every section, so they
                // are cleared before new levels are recorded.
                BaseSection.RefreshLevel();
                BaseSection.LevelList.Clear();
                BaseSection.FirstLevel = realLevel * scale;

                if (index == 1)
                {
                    SupportSection supportSection1 = CreateSupportSection(realLevel, layoutLocation.c);

                    AddSupportSection(supportSection1);

                    PipeSection circleBaseSection = CreatePipeSection(sol.lstPipe, 0, realLevel, str, 0, 0);

                    RecDuctSection recBaseSection = CreateRecDuctSection(circleBaseSection, sol.lstDuct, 0, realLevel, str, 0, 0);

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

                    // Reset so that the chain at the end of the loop puts the first layer's height
                    // into FirstLevel.
                    BaseSection.FirstLevel = 0;
                    double realLevelo = 0;
                    int i = 1;
                    SupportSection supporto = null;
                    // Each entry is one layer. realLevelo carries the previous layer's height
                    // forward, so the order of this list sets the stacking order.
                    List<RoomInfoSeciton> lstr = GetStructList(sol);

                    foreach (var item in lstr)
                    {
                        if (item.lstDuct.Count > 0 && item.lstCableTray.Count == 0 && item.lstPipe.Count == 0)
                        {
                            double realLevelooo = 0;
                            if (i == 1)
                            {
                                realLevelo = realLevel;
                            }
                            else
                            {
                                realLevelooo = realLevelo;
                                // Later duct-only layers stack on the previous one. Example:
                                // previous 525, duct base 300, a 100, c 50 gives 300 + 100 + 525 +
                                // 50 = 975. Their bottom reference becomes 525 + 25 = 550.
                                realLevelo = GetBaseLevel(item.lstDuct, ref strbase) + layoutLocation.a + realLevelo + layoutLocation.c;
                            }
                            supporto = CreateSupportSection(realLevelo, layoutLocation.c);
                            // The first layer's ducts measure from 0; later ones measure from the
                            // previous height plus half of c.
                            CreateRecDuctSection(null, item.lstDuct, i == 1 ? 0 : realLevelooo+ layoutLocation.c/2, realLevelo, strbase, 0, 0);
                           
                        }
                        else
                        {
                            string str1 = "";
                    
                            double realLevelooo = realLevelo;                    


                            // Mixed layers add no spacing a. On the first pass realLevelo is still
                            // 0, so the height is the structure base plus c.
                            realLevelo = GetStructBase(item, ref str1) + realLevelo + layoutLocation.c;

                            supporto = CreateSupportSection(realLevelo, layoutLocation.c);


                            if (item.lstDuct.Count > 0)
                            {
                                if (item.lstPipe.Count > 0)
                                {
                                    PipeSection circleBaseSection = CreatePipeSection(item.lstPipe, realLevelooo + layoutLocation.c / 2, realLevelo, str1, 0, 0);

                                    // Ducts here take strbase, the value last written by
                                    // GetBaseLevel, while pipes and trays take str1.
                                    RecDuctSection recBaseSection = CreateRecDuctSection(circleBaseSection, item.lstDuct, i == 1 ? 0 : realLevelooo + layoutLocation.c / 2, realLevelo, strbase, 0, 0);


                                    if (item.lstCableTray.Count > 0)
                                    {
                                        CreateCableTraySection(recBaseSection, item.lstCableTray, realLevelooo + layoutLocation.c / 2, realLevelo, str1, 0, 0);
                                    }
                                }
                                else if (item.lstCableTray.Count > 0)
                                {
                                    RecDuctSection recBaseSection = CreateRecDuctSection(null, item.lstDuct, i == 1 ? 0 : realLevelooo + layoutLocation.c/2, realLevelo, strbase, 0, 0);
                                    CreateCableTraySection(recBaseSection, item.lstCableTray, realLevelooo + layoutLocation.c / 2, realLevelo, str1, 0, 0);
                                }
                                else
                                {
                                    RecDuctSection recBaseSection = CreateRecDuctSection(null, item.lstDuct, i == 1 ? 0 : realLevelooo + layoutLocation.c/2, realLevelo, strbase, 0, 0);
                                
                                }
                            }
                            else if (item.lstPipe.Count > 0)
                            {
                                PipeSection circleBaseSection = CreatePipeSection(item.lstPipe, realLevelooo + layoutLocation.c / 2, realLevelo, str1, 0, 0);

                                if (item.lstCableTray.Count > 0)
                                {
                                    CreateCableTraySection(circleBaseSection, item.lstCableTray, realLevelooo + layoutLocation.c / 2, realLevelo, str1, 0, 0);
                                }


                            }
                            else
                            {
                          
                                if (item.lstCableTray.Count > 0)
                                {
                                    CreateCableTraySection(null, item.lstCableTray, realLevelooo + layoutLocation.c / 2, realLevelo, str1, 0, 0);
                                }

                            }
                           
                        }


                        // Only the first four layers get a named slot. A slot holding 0 counts as
                        // empty, so a layer at height 0 leaves its slot to the next layer. Every
                        // layer still goes into LevelList.
                        if (BaseSection.FirstLevel == 0)
                        {
                            BaseSection.FirstLevel = realLevelo * scale;
                        }
                        else if (BaseSection.SecondLevel == 0)
                        {
                            BaseSection.SecondLevel = realLevelo * scale;
                        }
                        else if (BaseSection.ThirdLevel == 0)
                        {
                            BaseSection.ThirdLevel = realLevelo * scale;
                        }
                        else if (BaseSection.FourthLevel == 0)
                        {
                            BaseSection.FourthLevel = realLevelo * scale;
                        }

                        BaseSection.LevelList.Add(realLevelo * scale);

                        i++;
                    }

                    if (supporto != null)
                    {
                        AddSupportSection(supporto);
                    }

                }

                
            }

            // Runs on every non-empty call, including when nothing was rebuilt.
            designPanel1.Refresh();
            designPanel1.Invalidate();

            return sol;
        }

        /// <summary>
        /// Lays out one row of trays for group index. Above 4 the row starts at the right edge less
        /// margin b; otherwise it starts at the left edge plus b. A nonzero x is instead moved by b
        /// toward the inside.
        /// </summary>
        private CableTraySection CreateCableTraySection(int index, AIPathBaseSection sectionHistory, List<FormCableTray> cabletraysol, double oy, double height, string ysystemtype, double x = 0, int level = 0)
        {
            CableTraySection fbase = null;
            TagSection tagSection = null;
            bool first = true;
            if (x == 0)
            {
                if (index > 4)
                {
                    x = panelWidth - layoutLocation.b;
                }
                else
                {
                    x = layoutLocation.b;
                }
            }
            else
            {
                if (index > 4) x -= layoutLocation.b;
                else x += layoutLocation.b;
            }

            // Next to an existing pipe or duct, the start moves past its outer edge, insulation
            // included, plus gap i. It goes to the left of it on the right side and to the right
            // of it otherwise.
            if (sectionHistory != null)
            {
                if (sectionHistory is PipeSection)
                {
                    if (index > 4)
                        x = sectionHistory.Location.X / scale - ((PipeSection)sectionHistory).WDiameter / scale / 2 - ((PipeSection)sectionHistory).HeatPreservation / scale - layoutLocation.i;
                    else
                        x = sectionHistory.Location.X / scale + ((PipeSection)sectionHistory).WDiameter / scale / 2 + ((PipeSection)sectionHistory).HeatPreservation / scale + layoutLocation.i;
                }
                else if (sectionHistory is RecDuctSection)
                {
                    if (index > 4)
                        x = sectionHistory.Location.X / scale - ((RecDuctSection)sectionHistory).width / scale / 2 - ((RecDuctSection)sectionHistory).HeatPreservation / scale - layoutLocation.i;
                    else
                        x = sectionHistory.Location.X / scale + ((RecDuctSection)sectionHistory).width / scale / 2 + ((RecDuctSection)sectionHistory).HeatPreservation / scale + layoutLocation.i;
                }
            }

            // Trays with nDirection 1 to 3 advance rightward from here; all others advance
            // leftward from x. The two cursors move independently.
            double historyCableTrayx = x;
            foreach (FormCableTray item in cabletraysol)
            {
                // Only the first tray gets the spacing tag to the neighbouring section, or to the
                // panel edge when there is none.
                if (first)
                {
                    if (sectionHistory != null)
                    {
                        if (sectionHistory is PipeSection)
                        {
                            tagSection = CreateSpaSection(sectionHistory.Location.X / scale - ((PipeSection)sectionHistory).HeatPreservation / scale - ((PipeSection)sectionHistory).WDiameter / scale / 2, TopLocation(height, item.nCableTrayHeight, layoutLocation.c), x, TopLocation(height, item.nCableTrayHeight, layoutLocation.c), "桥架");

                        }
                        else if (sectionHistory is RecDuctSection)
                        {
                            tagSection = CreateSpaSection(sectionHistory.Location.X / scale - ((RecDuctSection)sectionHistory).HeatPreservation / scale - ((RecDuctSection)sectionHistory).width / scale / 2, TopLocation(height, item.nCableTrayHeight, layoutLocation.c), x, TopLocation(height, item.nCableTrayHeight, layoutLocation.c), "桥架");

                        }

                    }
                    else
                    {
                        tagSection = CreateSpaSection(panelWidth, TopLocation(height, item.nCableTrayHeight, layoutLocation.c), x, TopLocation(height, item.nCableTrayHeight, layoutLocation.c), "桥架");

                    }
                    first = false;
                }


                // Example of leftward placement: x 1000, widths 200 and 300, h 50 put the centres
                // at 900 and 600 and leave x at 400.
                if (item.nDirection < 4 && item.nDirection > 0)
                {
                    historyCableTrayx += item.nCableTrayWidth / 2;
                    CableTraySection sectionTemp = AddCableTraySection(historyCableTrayx, TopLocation(height, item.nCableTrayHeight, layoutLocation.c), item.nCableTrayWidth, item.nCableTrayHeight, item.strGuid, item.strCableTraySystemType);
                    // Convert.ToInt16 rounds to the nearest value, ties to even, and throws
                    // OverflowException outside -32768 to 32767.
                    item.nCableTrayLeft = Convert.ToInt16(historyCableTrayx);
                    item.nCableTrayTop = Convert.ToInt16(TopLocation(height, item.nCableTrayHeight, layoutLocation.c));
                    // Level 0 means none was given and is stored as 1.
                    if (level == 0)
                    {
                        item.Level = 1;
                     
                    }
                    else
                    {
                        item.Level = level;
                    }
                    // tagSection still holds the last tag made for the previous tray, so that tag
                    // is linked to this tray as well.
                    if (tagSection != null)
                    {
                        sectionTemp.tagGuids.Add(tagSection.TagGuid);
                    }

                    if (fbase != null)
                    {
                        // The tag spans from the previous tray's left edge to this tray's right
                        // edge and is linked to both trays.
                        tagSection = CreateSpaSection(fbase.Location.X / scale - fbase.width / scale / 2, fbase.Location.Y / scale, historyCableTrayx + item.nCableTrayWidth / 2, fbase.Location.Y / scale, "桥架");
                     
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
                    // Only trays of the given system type get a "坐标" tag, running from the tray to
                    // oy.
                    if (item.strCableTraySystemType == ysystemtype)
                    {
                        tagSection = CreateSpaSection(historyCableTrayx, TopLocation(height, item.nCableTrayHeight, layoutLocation.c) - item.nCableTrayHeight / 2, historyCableTrayx, oy, "坐标");
                        if (tagSection != null)
                        {
                            fbase.tagGuids.Add(tagSection.TagGuid);
                        }
                    }

                    historyCableTrayx += item.nCableTrayWidth / 2;
                    historyCableTrayx += layoutLocation.h;
                }
                else
                {
                    x -= item.nCableTrayWidth / 2;
                    CableTraySection sectionTemp = AddCableTraySection(x, TopLocation(height, item.nCableTrayHeight, layoutLocation.c), item.nCableTrayWidth, item.nCableTrayHeight, item.strGuid, item.strCableTraySystemType);
                    item.nCableTrayLeft = Convert.ToInt16(x);
                    item.nCableTrayTop = Convert.ToInt16(TopLocation(height, item.nCableTrayHeight, layoutLocation.c));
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
                        tagSection = CreateSpaSection(fbase.Location.X / scale - fbase.width / scale / 2, fbase.Location.Y / scale, x + item.nCableTrayWidth / 2, fbase.Location.Y / scale, "桥架");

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
                        tagSection = CreateSpaSection(x, TopLocation(height, item.nCableTrayHeight, layoutLocation.c) - item.nCableTrayHeight / 2, x, oy, "坐标");
                        if (tagSection != null)
                        {
                            fbase.tagGuids.Add(tagSection.TagGuid);
                        }
                    }

                    x -= item.nCableTrayWidth / 2;
                    x -= layoutLocation.h;
                }
            }
            // Returns the last tray placed, or null for an empty list.
            return fbase;

        }

        /// <summary>
        /// Variant that always starts from the right: at the panel width less margin g, or g inside
        /// a given x.
        /// </summary>
        private CableTraySection CreateCableTraySection(AIPathBaseSection sectionHistory, List<FormCableTray> cabletraysol, double oy, double height, string ysystemtype, double x = 0, int level = 0, int index = 9)
        {
            CableTraySection fbase = null;
            TagSection tagSection = null;
            bool first = true;
            if (x == 0)
            {
                x = panelWidth - layoutLocation.g;
            }
            else
            {
                x -= layoutLocation.g;
            }

            if (sectionHistory != null)
            {
                if (sectionHistory is PipeSection)
                {
                    x = sectionHistory.Location.X / scale - ((PipeSection)sectionHistory).WDiameter / scale / 2 - ((PipeSection)sectionHistory).HeatPreservation / scale - layoutLocation.i;
                }
                else if (sectionHistory is RecDuctSection)
                {
                    x = sectionHistory.Location.X / scale - ((RecDuctSection)sectionHistory).width / scale / 2 - ((RecDuctSection)sectionHistory).HeatPreservation / scale - layoutLocation.i;
                }
            }

            // Rightward trays (nDirection 1 to 3) start from margin g at the left here, whatever x
            // is.
            double historyCableTrayx = layoutLocation.g;
            foreach (FormCableTray item in cabletraysol)
            {
                if (first)
                {
                    if (sectionHistory != null)
                    {
                        if (sectionHistory is PipeSection)
                        {
                            tagSection = CreateSpaSection(sectionHistory.Location.X / scale - ((PipeSection)sectionHistory).HeatPreservation / scale - ((PipeSection)sectionHistory).WDiameter / scale / 2, TopLocation(height, item.nCableTrayHeight, layoutLocation.c), x, TopLocation(height, item.nCableTrayHeight, layoutLocation.c), "桥架");

                        }
                        else if (sectionHistory is RecDuctSection)
                        {
                            tagSection = CreateSpaSection(sectionHistory.Location.X / scale - ((RecDuctSection)sectionHistory).HeatPreservation / scale - ((RecDuctSection)sectionHistory).width / scale / 2, TopLocation(height, item.nCableTrayHeight, layoutLocation.c), x, TopLocation(height, item.nCableTrayHeight, layoutLocation.c), "桥架");

                        }

                    }
                    else
                    {
                        tagSection = CreateSpaSection(panelWidth, TopLocation(height, item.nCableTrayHeight, layoutLocation.c), x, TopLocation(height, item.nCableTrayHeight, layoutLocation.c), "桥架");

                    }
                    first = false;
                }


                if (item.nDirection < 4 && item.nDirection > 0)
                {
                    historyCableTrayx += item.nCableTrayWidth / 2;
                    CableTraySection sectionTemp = AddCableTraySection(historyCableTrayx, TopLocation(height, item.nCableTrayHeight, layoutLocation.c), item.nCableTrayWidth, item.nCableTrayHeight, item.strGuid, item.strCableTraySystemType);
                    item.nCableTrayLeft = Convert.ToInt16(historyCableTrayx);
                    item.nCableTrayTop = Convert.ToInt16(TopLocation(height, item.nCableTrayHeight, layoutLocation.c));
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
                        tagSection = CreateSpaSection(fbase.Location.X / scale - fbase.width / scale / 2, fbase.Location.Y / scale, historyCableTrayx + item.nCableTrayWidth / 2, fbase.Location.Y / scale, "桥架");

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
                        tagSection = CreateSpaSection(historyCableTrayx, TopLocation(height, item.nCableTrayHeight, layoutLocation.c) - item.nCableTrayHeight / 2, historyCableTrayx, oy, "坐标");
                        if (tagSection != null)
                        {
                            fbase.tagGuids.Add(tagSection.TagGuid);
                        }
                    }

                    historyCableTrayx += item.nCableTrayWidth / 2;
                    historyCableTrayx += layoutLocation.h;
                }
                else
                {
                    x -= item.nCableTrayWidth / 2;
                    CableTraySection sectionTemp = AddCableTraySection(x, TopLocation(height, item.nCableTrayHeight, layoutLocation.c), item.nCableTrayWidth, item.nCableTrayHeight, item.strGuid, item.strCableTraySystemType);
                    item.nCableTrayLeft = Convert.ToInt16(x);
                    item.nCableTrayTop = Convert.ToInt16(TopLocation(height, item.nCableTrayHeight, layoutLocation.c));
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
                        tagSection = CreateSpaSection(fbase.Location.X / scale - fbase.width / scale / 2, fbase.Location.Y / scale, x + item.nCableTrayWidth / 2, fbase.Location.Y / scale, "桥架");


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
                        tagSection = CreateSpaSection(x, TopLocation(height, item.nCableTrayHeight, layoutLocation.c) - item.nCableTrayHeight / 2, x, oy, "坐标");
                        if (tagSection != null)
                        {
                            fbase.tagGuids.Add(tagSection.TagGuid);
                        }
                    }

                    x -= item.nCableTrayWidth / 2;
                    x -= layoutLocation.h;
                }
            }
            return fbase;

        }

    }
}
