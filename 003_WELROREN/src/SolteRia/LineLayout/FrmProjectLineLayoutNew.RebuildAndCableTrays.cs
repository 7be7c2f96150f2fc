/*
 * Lays out a room's pipes, ducts and cable trays as drawn cross-section runs on designPanel.
 * RefreshRoomInfoSection merges the stored and temporary lists and sorts them by Level. It then
 * groups them into one or more stacked floors and works out each floor's height from its tallest
 * run plus the _layoutLoaction gaps. It calls the support, pipe, duct and tray drawing helpers in
 * that order, so each run starts beside the section drawn before it. The two tray methods place
 * trays rightward or leftward from a start edge, write each tray's position and Level back into
 * its FormCableTray, and link neighbouring trays with tag sections whose guids both trays record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using RenvoRa;
using RenvoRa.Section;
using RenvoRa.Section.AIPathSection;
using WELROREN.DataModel;

namespace SolteRia.LineLayout
{
    public partial class FrmProjectLineLayoutNew : System.Windows.Forms.Form
    {
        /// <summary>
        /// Rebuilds the room's runs from allRoomInfo (missing ids filled by EnsureUniqueGuids) and the
        /// temp lists, then lays them out floor by floor. The returned section holds the merged,
        /// sorted lists even when no layout runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private RoomInfoSeciton RefreshRoomInfoSection(bool isRefreshLayout = true)
        {
            // A fresh section is built on every call, so runs added by earlier calls are not
            // carried over except through allRoomInfo and the temp lists.
            RoomInfoSeciton roomInfo = new RoomInfoSeciton();
            roomInfo.init();

            if (allRoomInfo != null)
            {
                roomInfo.lstCableTray.AddRange(allRoomInfo.lstCableTray);
                roomInfo.lstDuct.AddRange(allRoomInfo.lstDuct);
                roomInfo.lstPipe.AddRange(allRoomInfo.lstPipe);
            }

            // Only the items copied from allRoomInfo pass through EnsureUniqueGuids; the temp
            // items are appended afterwards and reach the layout with their ids unchanged.
            EnsureUniqueGuids(roomInfo);

            roomInfo.lstPipe.AddRange(tempPipes);
            roomInfo.lstDuct.AddRange(tempDucts);
            roomInfo.lstCableTray.AddRange(tempCableTrays);

            //排序
            roomInfo.lstPipe = roomInfo.lstPipe.OrderByDescending(m => m.Level).ToList();
            // OrderByDescending is a stable sort, so items with equal Level keep their insertion
            // order, with allRoomInfo items ahead of temp items.
            roomInfo.lstDuct = roomInfo.lstDuct.OrderByDescending(m => m.Level).ToList();
            roomInfo.lstCableTray = roomInfo.lstCableTray.OrderByDescending(m => m.Level).ToList();


            // An empty room returns here, before GetLJ and before designPanel is refreshed or
            // invalidated.
            if (roomInfo.IsEmpty())
            {
                return roomInfo;
            }


            // When this is zero or less, neither layout branch below runs, but the panel is still
            // refreshed at the end.
            var systemFloors = GetLJ(roomInfo); //堆叠层


            // Layout runs only with _layoutLoaction set and isRefreshLayout true. Otherwise the lists
            // are still rebuilt and the panel refreshed.
            if (_layoutLoaction != null && isRefreshLayout)
            {
                List<BaseSection> allDesignSection = new List<BaseSection>();


                // The sections are copied into allDesignSection first, and each is then passed to
                // Refresh, so the loop walks the copy rather than AllSections itself.
                if (designPanel._DrawInfoOperator != null)
                {
                    if (designPanel._DrawInfoOperator.AllSections != null)
                    {
                        allDesignSection.AddRange(designPanel._DrawInfoOperator.AllSections);

                        foreach (var s in allDesignSection)
                        {
                            designPanel._DrawInfoOperator.Refresh(s);
                        }
                    }
                }

                var sectionType = "";
                // floorFloor, the tallest duct height, feeds only the multi-floor formula below;
                // sectionType receives that duct's type.
                var floorFloor = GetMaxHeightDuct(roomInfo.lstDuct, ref sectionType);

                var firstSectionType = sectionType;

                // With one floor, the height is GetCableTrayStandHeight plus half of _layoutLoaction.c. With several,
                // it is the duct height from GetMaxHeightDuct plus _layoutLoaction.a plus half of c, e.g. 300
                // + 100 + 50/2 = 425. firstSectionType starts as the duct type, and GetCableTrayStandHeight may
                // overwrite it.
                double firstLayerHigh = systemFloors == 1 ? GetCableTrayStandHeight(roomInfo, ref firstSectionType) + _layoutLoaction.c / 2 : floorFloor + _layoutLoaction.a + _layoutLoaction.c / 2;
                // Level state is reset before any run is drawn, so the drawing helpers below start
                // from an empty LevelList.
                BaseSection.RefreshLevel();
                BaseSection.LevelList.Clear();
                // Layout heights are multiplied by showScale for BaseSection levels; section
                // coordinates are divided by it when read back.
                BaseSection.FirstLevel = firstLayerHigh * showScale;
                // With a single floor, every run starts from 0 and shares firstLayerHigh and
                // firstSectionType.
                if(systemFloors==1)
                {
                    var suppSect = IDrawSupportTrunk(firstLayerHigh, _layoutLoaction.c); //绘制第一层系统
                    // With one floor, the support goes to SupportStandDim before any run is drawn.
                    SupportStandDim(suppSect);
                    // Pipes are drawn first and their last section is handed to the ducts, so
                    // ducts start beside the pipes; SetRecDuctSection also receives null-free
                    // input only when pipes were drawn.
                    var pipSect = SetPipeSection(roomInfo.lstPipe, 0d, firstLayerHigh, firstSectionType); 
                    var ductSect = SetRecDuctSection(pipSect, roomInfo.lstDuct, 0d, firstLayerHigh, firstSectionType);
                    // Trays follow the ducts when any were drawn, else the pipes. If both are
                    // null, DrawCableTrays starts from passageWidth.
                    if(ductSect!=null)
                    {
                        DrawCableTrays(ductSect, roomInfo.lstCableTray, 0d, firstLayerHigh, firstSectionType);
                    }
                    else
                    {
                        DrawCableTrays(pipSect, roomInfo.lstCableTray, 0d, firstLayerHigh, firstSectionType);
                    }
                }
                else if(systemFloors>1)
                {
                    // FirstLevel is cleared so that the first floor of the loop fills it with its
                    // own height instead of firstLayerHigh.
                    BaseSection.FirstLevel = 0;
                    double itemHeight = 0;
                    // itemLevel counts floors from 1; it decides whether ducts start from 0 or
                    // from the floor below.
                    var itemLevel = 1;




                    SupportSection supSect = null;


                    // Each returned section holds the runs of one floor, and the loop stacks them
                    // bottom-up, each height building on the previous itemHeight.
                    List<RoomInfoSeciton> floorRoomInfoList = CutListData(roomInfo);
                    foreach (var item in floorRoomInfoList)
                    {
                        // A floor with ducts and no pipes or trays takes this branch; its height
                        // comes from its tallest duct rather than from GetPipeStandHeight.
                        if (item.lstDuct.Count > 0 && item.lstCableTray.Count == 0 && item.lstPipe.Count == 0)
                        {
                            // Stays 0 on the first floor, where the ducts start at 0.
                            var lastitemheight = 0d;
                            if (itemLevel == 1)
                            {
                                // On the first floor, a duct-only floor keeps the height and
                                // sectionType computed before the loop.
                                itemHeight = firstLayerHigh;
                            }
                            else
                            {
                                lastitemheight = itemHeight;
                                // A duct-only floor above the first stacks on the one below: duct
                                // height plus _layoutLoaction.a plus the previous height plus c, e.g.
                                // 300 + 100 + 425 + 50 = 875. The call also overwrites
                                // sectionType, which later floors pass on to their ducts.
                                itemHeight = GetMaxHeightDuct(item.lstDuct, ref sectionType) + _layoutLoaction.a + itemHeight + _layoutLoaction.c;
                            }

                            // Overwritten on every floor; only the last floor's section reaches
                            // SupportStandDim after the loop.
                            supSect= IDrawSupportTrunk(itemHeight, _layoutLoaction.c);
                            SetRecDuctSection(null, item.lstDuct, itemLevel == 1 ? 0 : lastitemheight + _layoutLoaction.c / 2, itemHeight, sectionType); //绘制主风管
                        }
                        else
                        {
                            // floorSectionType is per floor and goes to pipes and trays; the ducts
                            // on this floor still use the shared sectionType.
                            var floorSectionType = "";
                            var previousHeight = itemHeight;
                            // Height stacks on the floor below, e.g. a stand height of 400 over a
                            // previous height of 425 with c 50 gives 875. If the first floor is
                            // not duct-only, itemHeight is still 0 here, so its height is the
                            // stand height plus c alone and firstLayerHigh is not used.
                            itemHeight = GetPipeStandHeight(item, ref floorSectionType) + itemHeight + _layoutLoaction.c;
                            supSect= IDrawSupportTrunk(itemHeight, _layoutLoaction.c);
                            //绘制个专业系统 风管主风管
                            if (item.lstDuct.Count > 0)
                            {
                                if (item.lstPipe.Count > 0)
                                {
                                    // Pipes and trays always start at previousHeight plus half of
                                    // c, which is c/2 on the first floor; ducts start at 0 on the
                                    // first floor instead.
                                    var pipeSect = SetPipeSection(item.lstPipe, previousHeight + _layoutLoaction.c / 2, itemHeight, floorSectionType);
                                    // The ducts receive the pipe section, so they are laid beside
                                    // the pipes, and the trays then follow the ducts.
                                    var ductSect = SetRecDuctSection(pipeSect, item.lstDuct, itemLevel == 1 ? 0 : previousHeight + _layoutLoaction.c / 2, itemHeight, sectionType);
                                    if(item.lstCableTray.Count > 0)
                                    {
                                        DrawCableTrays(ductSect, item.lstCableTray, previousHeight + _layoutLoaction.c / 2, itemHeight, floorSectionType);
                                    }
                                }
                                else
                                {
                                    if (item.lstCableTray.Count > 0)
                                    {
                                        // Without pipes, the ducts start from the edge (null) and
                                        // the trays follow the last duct.
                                        var ductSect = SetRecDuctSection(null, item.lstDuct, itemLevel == 1 ? 0 : previousHeight + _layoutLoaction.c / 2, itemHeight, sectionType);
                                        DrawCableTrays(ductSect, item.lstCableTray, previousHeight + _layoutLoaction.c / 2, itemHeight, floorSectionType);
                                    }
                                    else
                                    {
                                        var ductSect = SetRecDuctSection(null, item.lstDuct, itemLevel == 1 ? 0 : previousHeight + _layoutLoaction.c / 2, itemHeight, sectionType);
                                    }

                                }
                            }
                            else
                            {
                                if (item.lstPipe.Count > 0)
                                {
                                    var pipeSect = SetPipeSection(item.lstPipe, previousHeight + _layoutLoaction.c / 2, itemHeight, floorSectionType);
                                    if (item.lstCableTray.Count > 0)
                                    {
                                        DrawCableTrays(pipeSect, item.lstCableTray, previousHeight + _layoutLoaction.c / 2, itemHeight, floorSectionType);
                                    }
                                }
                                else
                                {
                                    if (item.lstCableTray.Count > 0)
                                    {
                                        // With no pipe or duct before them, the trays start from
                                        // passageWidth.
                                        DrawCableTrays(null, item.lstCableTray, previousHeight + _layoutLoaction.c / 2, itemHeight, floorSectionType);
                                    }
                                }
                            }
                        }

                        // Each floor writes its scaled height into the first of the four level
                        // fields still at zero. For example, with showScale 10, floors of 425 and
                        // 875 fill FirstLevel with 4250 and SecondLevel with 8750. Once all four
                        // are set, later floors write none.
                        if(BaseSection.FirstLevel==0)
                        {
                            BaseSection.FirstLevel =  itemHeight* showScale;
                        }
                        else if(BaseSection.SecondLevel == 0)
                        {
                            BaseSection.SecondLevel = itemHeight * showScale;
                        }
                        else if(BaseSection.ThirdLevel == 0)
                        {
                            BaseSection.ThirdLevel = itemHeight * showScale;
                        }
                        else if(BaseSection.FourthLevel == 0)
                        {
                            BaseSection.FourthLevel = itemHeight * showScale;
                        }

                        itemLevel++;

                    }

                    // supSect stays null only when CutListData returned no floors.
                    if(supSect!=null)
                    {
                        SupportStandDim(supSect); //绘制最上层支架
                    }


                }


            }

            // Reached on every non-empty call, whether or not a layout ran.
            designPanel.Refresh();
            designPanel.Invalidate();
            return roomInfo;
        }


        /// <summary>
        /// Lays out trays along one floor and returns the last tray created, or null for an empty
        /// list. dir decides only the start edge. Each tray's own nDirection picks its side: 1 to 3
        /// go rightward from currentX, and any other value goes leftward from init_X. Each tray's
        /// centre, top and Level are written back into its FormCableTray.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private CableTraySection DrawCableTraysByDirection(int dir, AIPathBaseSection cableLastSection, List<FormCableTray> tempTrayList, double trayCircleLimit, double trayCircleTop, string currentType, double init_X = 0, int level = 0)
        {
            // tempTray is the previous tray in list order, of either direction, and it becomes the
            // result; tempTag is the last tag made and is carried into the next pass.
            CableTraySection tempTray = null;
            TagSection tempTag = null;
            var istrayFirst = true;
            // Zero means no start given, so a real start at x = 0 cannot be passed. A dir above 4
            // starts _layoutLoaction.b in from passageWidth; other values start b from the left.
            if (init_X == 0)
            {
                if (dir > 4)
                {
                    init_X = passageWidth - _layoutLoaction.b;
                }
                else
                {
                    init_X = _layoutLoaction.b;
                }
            }
            else
            {
                if (dir > 4)
                {
                    init_X = init_X - _layoutLoaction.b;
                }
                else
                {
                    init_X = init_X + _layoutLoaction.b;
                }
            }

            // A pipe or rectangular duct before the trays overrides the start above: its outer
            // edge, insulation included, plus _layoutLoaction.i. For dir above 4, X 6000, diameter
            // 1000, insulation 300, showScale 10 and i 20 give 600 - 50 - 30 - 20 = 500. Other
            // section types keep the edge start.
            if (cableLastSection != null)
            {
                if(cableLastSection is PipeSection)
                {
                    if (dir > 4)
                    {
                        init_X = (((PipeSection)cableLastSection).Location.X / showScale) - (((PipeSection)cableLastSection).WDiameter / showScale)/2d - (((PipeSection)cableLastSection).HeatPreservation / showScale) -
                           _layoutLoaction.i;
                    }
                    else
                    {
                        init_X = (((PipeSection)cableLastSection).Location.X / showScale) + (((PipeSection)cableLastSection).WDiameter / showScale) / 2d + (((PipeSection)cableLastSection).HeatPreservation / showScale) +
                           _layoutLoaction.i;
                    }
                }
                else if (cableLastSection is RecDuctSection)
                {
                    if (dir > 4)
                    {
                        init_X = (((RecDuctSection)cableLastSection).Location.X / showScale) - (((RecDuctSection)cableLastSection).width / showScale) / 2d - (((RecDuctSection)cableLastSection).HeatPreservation / showScale) -
                           _layoutLoaction.i;
                    }
                    else
                    {
                        init_X = (((RecDuctSection)cableLastSection).Location.X / showScale) + (((RecDuctSection)cableLastSection).width / showScale) / 2d + (((RecDuctSection)cableLastSection).HeatPreservation / showScale) +
                           _layoutLoaction.i;
                    }
                }
            }


            // Here the rightward cursor starts at the computed init_X, unlike DrawCableTrays,
            // which starts it at _layoutLoaction.g.
            double currentX = init_X;
            foreach (var item in tempTrayList)
            {
                // The leader is built once, using the first tray's height for its y.
                if(istrayFirst)
                {


                    // Only the first tray gets this leader. It runs from the previous section's
                    // left outer edge, or from passageWidth when there is none, across to init_X at
                    // the tray's height.
                    if (cableLastSection != null )
                    {
                        // If the previous section is neither a pipe nor a rectangular duct, no
                        // leader is made and tempTag stays null for the first tray.
                        if (cableLastSection is PipeSection)
                        {
                            tempTag = GetTagSection((((PipeSection)cableLastSection).Location.X / showScale) - (((PipeSection)cableLastSection).HeatPreservation / showScale) - (((PipeSection)cableLastSection).WDiameter / showScale) / 2d, TopLocation(trayCircleTop, item.nCableTrayHeight, _layoutLoaction.c), init_X, TopLocation(trayCircleTop, item.nCableTrayHeight, _layoutLoaction.c),
                                NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(960));
                        }
                        else if (cableLastSection is RecDuctSection)
                        {
                            tempTag = GetTagSection((((RecDuctSection)cableLastSection).Location.X / showScale) - (((RecDuctSection)cableLastSection).HeatPreservation / showScale) - (((RecDuctSection)cableLastSection).width / showScale) / 2d, TopLocation(trayCircleTop, item.nCableTrayHeight, _layoutLoaction.c), init_X, TopLocation(trayCircleTop, item.nCableTrayHeight, _layoutLoaction.c),
                                NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(960));
                        }
                    }
                    else
                    {
                        
                            // With no previous section the leader runs from passageWidth whatever
                            // dir is.
                            tempTag = GetTagSection(passageWidth, TopLocation(trayCircleTop, item.nCableTrayHeight, _layoutLoaction.c), init_X, TopLocation(trayCircleTop, item.nCableTrayHeight, _layoutLoaction.c),
                               NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(852));
                        
                    }

                    istrayFirst = false;
                }
                // For example, with init_X 100, width 200 and _layoutLoaction.h 50, the centre is
                // at 200 and the cursor moves to 350.
                if (item.nDirection < 4 && item.nDirection > 0)
                {
                    currentX = currentX + item.nCableTrayWidth / 2;
                    var currentTray = CreateCableTray(currentX, TopLocation(trayCircleTop, item.nCableTrayHeight, _layoutLoaction.c), item.nCableTrayWidth, item.nCableTrayHeight, item.strGuid, item.strCableTraySystemType);
                    // Convert.ToInt16 rounds to the nearest whole number, with halves going to
                    // even, and throws OverflowException for positions outside the Int16 range.
                    item.nCableTrayLeft = Convert.ToInt16(currentX);
                    item.nCableTrayTop = Convert.ToInt16(TopLocation(trayCircleTop, item.nCableTrayHeight, _layoutLoaction.c));
                    // level defaults to 0, so trays laid out without a level are stored as Level
                    // 1.
                    if (level == 0)
                    {
                        item.Level = 1;
                    }
                    else
                    {
                        item.Level = level;
                    }
                    // tempTag still holds the tag made last: the leader on the first pass, else
                    // the previous pass's joint line or circle-limit line. The current tray
                    // records that guid as well.
                    if (tempTag != null)
                    {
                        currentTray.tagGuids.Add(tempTag.TagGuid);
                    }
                    // The joint tag runs at the previous tray's height, from the previous tray's
                    // left edge to the current tray's right edge, with section coordinates divided
                    // by showScale back into layout units. Both trays record it.
                    if (tempTray != null) // 标注转折线
                    {
                        tempTag = GetTagSection((((RectangleBaseSection)tempTray).Location.X / showScale) - ((RectangleBaseSection)tempTray).width / showScale / 2d,
                            ((RectangleBaseSection)tempTray).Location.Y / showScale, currentX + item.nCableTrayWidth / 2, ((RectangleBaseSection)tempTray).Location.Y / showScale,NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(926));
                        if (tempTag != null)
                        {
                            currentTray.tagGuids.Add(tempTag.TagGuid);
                        }

                        if (tempTray != null && tempTag != null)
                        {
                            tempTray.tagGuids.Add(tempTag.TagGuid);
                        }
                    }

                    tempTray = currentTray;
                    // Trays of the caller's current type also get a line from half a tray height
                    // off their top position to trayCircleLimit, which the callers set to the
                    // floor below (0 on the first floor).
                    if (item.strCableTraySystemType == currentType)
                    {
                        tempTag = GetTagSection(currentX, TopLocation(trayCircleTop, item.nCableTrayHeight, _layoutLoaction.c) - item.nCableTrayHeight / 2, currentX, trayCircleLimit,NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(1182));

                        if (tempTag != null)
                        {
                            tempTray.tagGuids.Add(tempTag.TagGuid);
                        }
                    }
                    // The cursor moves past the tray's right half and then the gap h to the next
                    // tray's left edge.
                    currentX = currentX + item.nCableTrayWidth / 2;
                    currentX = currentX + _layoutLoaction.h;
                }
                else
                {
                    // For example, init_X 500, width 200 and _layoutLoaction.h 50 put the centre at 400
                    // and the next start at 250.
                    init_X = init_X - item.nCableTrayWidth / 2;
                    var currentTray = CreateCableTray(init_X, TopLocation(trayCircleTop, item.nCableTrayHeight, _layoutLoaction.c), item.nCableTrayWidth, item.nCableTrayHeight, item.strGuid, item.strCableTraySystemType);

                    // The stored position is the tray's centre, not its left edge, with the same
                    // Int16 rounding and range as the rightward branch.
                    item.nCableTrayLeft = Convert.ToInt16(init_X);
                    item.nCableTrayTop = Convert.ToInt16(TopLocation(trayCircleTop, item.nCableTrayHeight, _layoutLoaction.c));
                    if (level == 0)
                    {
                        item.Level = 1;
                    }
                    else
                    {
                        item.Level = level;
                    }
                    // As in the rightward branch, the tag carried over from the previous pass is
                    // recorded on this tray.
                    if (tempTag != null)
                    {
                        currentTray.tagGuids.Add(tempTag.TagGuid);
                    }

                    // The same joint line as on the rightward side, ending at this tray's right
                    // edge, init_X plus half its width.
                    if (tempTray != null) // 标注转折线
                    {
                        tempTag = GetTagSection((((RectangleBaseSection)tempTray).Location.X / showScale) - ((RectangleBaseSection)tempTray).width / showScale / 2d,
                            ((RectangleBaseSection)tempTray).Location.Y / showScale, init_X + item.nCableTrayWidth / 2, ((RectangleBaseSection)tempTray).Location.Y / showScale, NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(926));
                        if (tempTag != null)
                        {
                            currentTray.tagGuids.Add(tempTag.TagGuid);
                        }

                        if (tempTray != null && tempTag != null)
                        {
                            tempTray.tagGuids.Add(tempTag.TagGuid);
                        }
                    }

                    tempTray = currentTray;
                    // The circle-limit line drops from this tray's centre at init_X.
                    if (item.strCableTraySystemType == currentType)
                    {
                        tempTag = GetTagSection(init_X, TopLocation(trayCircleTop, item.nCableTrayHeight, _layoutLoaction.c) - item.nCableTrayHeight / 2, init_X, trayCircleLimit, NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(1182));

                        if (tempTag != null)
                        {
                            tempTray.tagGuids.Add(tempTag.TagGuid);
                        }
                    }
                    // init_X moves past the tray's left half and the gap h, so the next leftward
                    // tray ends h to the left of this one.
                    init_X = init_X - item.nCableTrayWidth / 2;
                    init_X = init_X - _layoutLoaction.h;
                }





            }
            // The caller passes this last tray on only when it chains further drawing from it;
            // RefreshRoomInfoSection ignores it.
            return tempTray;


        }


        /// <summary>
        /// Same placement and tagging as DrawCableTraysByDirection, but the leftward start is
        /// always _layoutLoaction.g in from passageWidth, or the previous section's left outer edge, never
        /// its right.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private CableTraySection DrawCableTrays(AIPathBaseSection pipeLastSection, List<FormCableTray> tempTrayList, double trayCircleLimit, double trayCircleTop, string currentType, double init_X = 0, int level = 0, int econDistance = 9)
        {

            // As in DrawCableTraysByDirection, tempTray is the previous tray in list order and
            // tempTag the last tag made, carried between passes.
            CableTraySection tempTray = null;
            TagSection tempTag = null;
            var istrayFirst = true;
            // With passageWidth 3000 and g 150, a zero init_X starts the leftward trays at 2850; a
            // given init_X of 2000 starts them at 1850.
            if (init_X == 0)
            {
                init_X = passageWidth - _layoutLoaction.g;
            }
            else
            {
                init_X = init_X - _layoutLoaction.g;
            }
            // A pipe or rectangular duct moves the start to its left outer edge, insulation
            // included, less _layoutLoaction.i; other section types keep the edge start.
            if (pipeLastSection != null)
            {
                // For example, a pipe at X 20000 with diameter 1000 and insulation 300, showScale
                // 10 and i 20 gives 2000 - 50 - 30 - 20 = 1900.
                if (pipeLastSection is PipeSection)
                {
                    init_X = (((PipeSection)pipeLastSection).Location.X / showScale) - (((PipeSection)pipeLastSection).WDiameter / showScale) / 2d - (((PipeSection)pipeLastSection).HeatPreservation / showScale) -
                        _layoutLoaction.i;
                }
                else if (pipeLastSection is RecDuctSection)
                {
                    init_X = (((RecDuctSection)pipeLastSection).Location.X / showScale) - (((RecDuctSection)pipeLastSection).width / showScale) / 2d - (((RecDuctSection)pipeLastSection).HeatPreservation / showScale) -
                            _layoutLoaction.i;
                }
            }
            // The rightward cursor starts at _layoutLoaction.g whatever init_X holds, so trays of
            // directions 1 to 3 do not start from the previous section.
            double currentX = _layoutLoaction.g;
            // A null or empty list draws nothing and returns null.
            foreach (var item in tempTrayList)
            {
                // The leader to the start edge is made once, at the first tray's height; with a
                // previous section of another type, tempTag stays null.
                if (istrayFirst)
                {
                    if (pipeLastSection != null)
                    {
                        if (pipeLastSection is PipeSection)
                        {
                            tempTag = GetTagSection((((PipeSection)pipeLastSection).Location.X / showScale) - (((PipeSection)pipeLastSection).HeatPreservation / showScale) - (((PipeSection)pipeLastSection).WDiameter / showScale) / 2d, TopLocation(trayCircleTop, item.nCableTrayHeight, _layoutLoaction.c), init_X, TopLocation(trayCircleTop, item.nCableTrayHeight, _layoutLoaction.c),
                                NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(960));
                        }
                        else if (pipeLastSection is RecDuctSection)
                        {
                            tempTag = GetTagSection((((RecDuctSection)pipeLastSection).Location.X / showScale) - (((RecDuctSection)pipeLastSection).HeatPreservation / showScale) - (((RecDuctSection)pipeLastSection).width / showScale) / 2d, TopLocation(trayCircleTop, item.nCableTrayHeight, _layoutLoaction.c), init_X, TopLocation(trayCircleTop, item.nCableTrayHeight, _layoutLoaction.c),
                                NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(960));
                        }
                    }
                    else
                    {
                        tempTag = GetTagSection(passageWidth, TopLocation(trayCircleTop, item.nCableTrayHeight, _layoutLoaction.c), init_X, TopLocation(trayCircleTop, item.nCableTrayHeight, _layoutLoaction.c),
                            NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(852));
                    }

                    istrayFirst = false;
                }
                // For example, with g 150, width 200 and h 50, the first rightward tray is centred
                // at 250 and the cursor moves to 400.
                if (item.nDirection < 4 && item.nDirection > 0)
                {
                    currentX = currentX + item.nCableTrayWidth / 2;
                    var currentTray = CreateCableTray(currentX, TopLocation(trayCircleTop, item.nCableTrayHeight, _layoutLoaction.c), item.nCableTrayWidth, item.nCableTrayHeight, item.strGuid, item.strCableTraySystemType);
                    // Convert.ToInt16 rounds halves to even and throws OverflowException outside
                    // the Int16 range.
                    item.nCableTrayLeft = Convert.ToInt16(currentX);
                    item.nCableTrayTop = Convert.ToInt16(TopLocation(trayCircleTop, item.nCableTrayHeight, _layoutLoaction.c));
                    if (level == 0)
                    {
                        item.Level = 1;
                    }
                    else
                    {
                        item.Level = level;
                    }
                    // The tag carried from the previous pass, the leader on the first pass, is
                    // also recorded on this tray.
                    if (tempTag != null)
                    {
                        currentTray.tagGuids.Add(tempTag.TagGuid);
                    }

                    // The joint line runs at the previous tray's height from its left edge to this
                    // tray's right edge; both trays record its guid.
                    if (tempTray != null) // 标注转折线
                    {
                        tempTag = GetTagSection((((RectangleBaseSection)tempTray).Location.X / showScale) - ((RectangleBaseSection)tempTray).width / showScale / 2d,
                            ((RectangleBaseSection)tempTray).Location.Y / showScale, currentX + item.nCableTrayWidth / 2, ((RectangleBaseSection)tempTray).Location.Y / showScale, NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(926));
                        if (tempTag != null)
                        {
                            currentTray.tagGuids.Add(tempTag.TagGuid);
                        }

                        if (tempTray != null && tempTag != null)
                        {
                            tempTray.tagGuids.Add(tempTag.TagGuid);
                        }
                    }

                    tempTray = currentTray;
                    // Only trays whose system type equals currentType get the line down to
                    // trayCircleLimit.
                    if (item.strCableTraySystemType == currentType)
                    {
                        tempTag = GetTagSection(currentX, TopLocation(trayCircleTop, item.nCableTrayHeight, _layoutLoaction.c) - item.nCableTrayHeight / 2, currentX, trayCircleLimit, NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(1182));

                        if (tempTag != null)
                        {
                            tempTray.tagGuids.Add(tempTag.TagGuid);
                        }
                    }
                    currentX = currentX + item.nCableTrayWidth / 2;
                    currentX = currentX + _layoutLoaction.h;
                }
                else
                {
                    // For example, with init_X 1900, width 200 and h 50, the tray is centred at
                    // 1800 and the next one ends at 1650.
                    init_X = init_X - item.nCableTrayWidth / 2;
                    var currentTray = CreateCableTray(init_X, TopLocation(trayCircleTop, item.nCableTrayHeight, _layoutLoaction.c), item.nCableTrayWidth, item.nCableTrayHeight, item.strGuid, item.strCableTraySystemType);

                    // The centre, not the left edge, is stored as nCableTrayLeft.
                    item.nCableTrayLeft = Convert.ToInt16(init_X);
                    item.nCableTrayTop = Convert.ToInt16(TopLocation(trayCircleTop, item.nCableTrayHeight, _layoutLoaction.c));
                    if (level == 0)
                    {
                        item.Level = 1;
                    }
                    else
                    {
                        item.Level = level;
                    }
                    if (tempTag != null)
                    {
                        currentTray.tagGuids.Add(tempTag.TagGuid);
                    }

                    // The previous tray may have been placed on the other side; the joint line
                    // still links it to this one.
                    if (tempTray != null) // 标注转折线
                    {
                        tempTag = GetTagSection((((RectangleBaseSection)tempTray).Location.X / showScale) - ((RectangleBaseSection)tempTray).width / showScale / 2d,
                            ((RectangleBaseSection)tempTray).Location.Y / showScale, init_X + item.nCableTrayWidth / 2, ((RectangleBaseSection)tempTray).Location.Y / showScale, NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(926));
                        if (tempTag != null)
                        {
                            currentTray.tagGuids.Add(tempTag.TagGuid);
                        }

                        if (tempTray != null && tempTag != null)
                        {
                            tempTray.tagGuids.Add(tempTag.TagGuid);
                        }
                    }

                    tempTray = currentTray;
                    // The circle-limit line drops from this tray's centre at init_X.
                    if (item.strCableTraySystemType == currentType)
                    {
                        tempTag = GetTagSection(init_X, TopLocation(trayCircleTop, item.nCableTrayHeight, _layoutLoaction.c) - item.nCableTrayHeight / 2, init_X, trayCircleLimit, NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(1182));

                        if (tempTag != null)
                        {
                            tempTray.tagGuids.Add(tempTag.TagGuid);
                        }
                    }
                    init_X = init_X - item.nCableTrayWidth / 2;
                    init_X = init_X - _layoutLoaction.h;
                }



            }
            // The last tray created, of either direction, is returned.
            return tempTray;
        }
    }
}
