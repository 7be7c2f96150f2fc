/*
 * Lays out pipes, ducts and cable trays in a design section and maps the resulting drawing
 * sections back onto form-level items. On load, the form resets the static level data on
 * BaseSection, creates the drawing manager once, sets TdDrawingZoom and fills the parameter grid
 * from m_matchingValue. initLayoutDesign gives every item a guid and sorts the lists. It then
 * places direction groups either in one row or segment by segment, each segment stacked above the
 * previous one. The Refresh methods divide section sizes and positions by TdDrawingZoom and
 * rebuild the temp lists. They also copy positions onto allRoomInfo items whose guid matches the
 * section Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using RenvoRa;
using RenvoRa.Section;
using RenvoRa.Section.AIPathSection;
using WELROREN.DataModel;

namespace SolteRia.LineLayout
{
    public partial class FrmProjectLineLayout : Form
    {
        /// <summary>
        /// Rebuilds tempPipes from the laid-out pipe sections and writes their new positions back
        /// onto allRoomInfo. Sizes and coordinates are divided by TdDrawingZoom. Convert.ToInt32
        /// rounds halves to even, so 2.5 becomes 2. A zero TdDrawingZoom makes these conversions
        /// throw.
        /// </summary>
        private void RefreshTempLinkData(List<PipeSection> sectionAIPipe)
        {
            // tempPipes is rebuilt on every call, so it holds only the pipes in sectionAIPipe and
            // drops entries from an earlier call. An empty list leaves it empty and leaves
            // allRoomInfo untouched.
            this.tempPipes.Clear();
            foreach (PipeSection item in sectionAIPipe)
            {
                // When IsHAlign is false, X is measured from the far side. For example, with
                // TdDrawingZoom = 2, Location.X = 300 and GqDesignWidth = 1000, Xlocation = 1000 - 150 =
                // 850.
                var temp = new EquipmentData()
                {
                    ProjectGuid = item.Id,
                    LineType = "管道",
                    Height = Convert.ToInt32(item.HDiameter / TdDrawingZoom),
                    Width = Convert.ToInt32(item.WDiameter / TdDrawingZoom),
                    HAlign = Convert.ToBoolean(item.IsHAlign),
                    Xlocation = Convert.ToBoolean(item.IsHAlign) ? Convert.ToInt32(item.Location.X / TdDrawingZoom) : Convert.ToInt32(GqDesignWidth - item.Location.X / TdDrawingZoom),
                    Ylocation = Convert.ToInt32(item.Location.Y / TdDrawingZoom),
                    LineSystemName = item.SystemName,
                    projectID = 1,
                    HeatPreservation = Convert.ToInt32(item.HeatPreservation / TdDrawingZoom),
                    SectionLevel = item.GetLevel()
                };
                // Only the width, system name and position carry over to the FormPipe. The width
                // is stored as nPipeDimmer, and the pipe type is a fixed string.
                var tempPipe = new FormPipe();
                tempPipe.nPipeDimmer = temp.Width;
                tempPipe.strPipeSystemType = temp.LineSystemName;
                tempPipe.strPipeType = "刚性";
                tempPipe.nPipeLeft = temp.Xlocation;
                tempPipe.nPipeTop = temp.Ylocation;
                // The FormPipe is added whether or not a pipe with that guid exists in
                // allRoomInfo.lstPipe.
                this.tempPipes.Add(tempPipe);
                // The pipe whose guid is the section's Id is moved, so pipes with the same size
                // and system each keep their own position.
                foreach (var tempallList in allRoomInfo.lstPipe)
                {
                    if (tempallList.strGuid == temp.ProjectGuid)
                    {
                        tempallList.nPipeLeft = temp.Xlocation;
                        tempallList.nPipeTop = temp.Ylocation;
                        // Only the first item with that guid is moved. EnsureUniqueGuids fills in
                        // empty guids but keeps repeated non-empty ones, so any later copy keeps
                        // its old position.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Cable tray counterpart of RefreshTempLinkData. It has no insulation term and matches on
        /// the guid.
        /// </summary>
        private void RefreshTempLinkDataCab(List<CableTraySection> sectionAICab)
        {
            // As with pipes, the tray list is rebuilt from scratch, so it reflects only the
            // sections passed in.
            this.tempCableTrays.Clear();
            foreach (CableTraySection item in sectionAICab)
            {
                // X is mirrored against GqDesignWidth when IsHAlign is false, and the division
                // runs before the subtraction. Location.X 600 with zoom 2 and width 1000 gives
                // 1000 - 300 = 700.
                var temp = new EquipmentData()
                {
                    ProjectGuid = item.Id,
                    LineType = "桥架",
                    Height = Convert.ToInt32(item.height / TdDrawingZoom),
                    Width = Convert.ToInt32(item.width / TdDrawingZoom),
                    HAlign = Convert.ToBoolean(item.IsHAlign),
                    Xlocation = Convert.ToBoolean(item.IsHAlign) ? Convert.ToInt32(item.Location.X / TdDrawingZoom) : Convert.ToInt32(GqDesignWidth - item.Location.X / TdDrawingZoom),
                    Ylocation = Convert.ToInt32(item.Location.Y / TdDrawingZoom),
                    LineSystemName = item.SystemName,
                    projectID = 1,
                    SectionLevel = item.GetLevel()
                };
                // Unlike the pipe case, both height and width reach the FormCableTray.
                var tempPipe = new FormCableTray();
                tempPipe.nCableTrayHeight = temp.Height;
                tempPipe.nCableTrayWidth = temp.Width;
                tempPipe.strCableTraySystemType = temp.LineSystemName;
                tempPipe.nCableTrayLeft = temp.Xlocation;
                tempPipe.nCableTrayTop = temp.Ylocation;
                this.tempCableTrays.Add(tempPipe);
                // The tray whose guid is the section's Id is updated.
                foreach (var tempallList in allRoomInfo.lstCableTray)
                {
                    if (tempallList.strGuid == temp.ProjectGuid)
                    {
                        tempallList.nCableTrayLeft = temp.Xlocation;
                        tempallList.nCableTrayTop = temp.Ylocation;
                        // Only the first tray with the matching guid is updated. A section without
                        // a match still appears in tempCableTrays.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Rectangular duct counterpart of RefreshTempLinkData. It matches on the guid.
        /// </summary>
        private void RefreshTempLinkDataDuct(List<RecDuctSection> sectionAIPipe)
        {
            this.tempDucts.Clear();
            foreach (RecDuctSection item in sectionAIPipe)
            {
                var temp = new EquipmentData()
                {
                    ProjectGuid = item.Id,
                    LineType = "风管",
                    Height = Convert.ToInt32(item.height / TdDrawingZoom),
                    Width = Convert.ToInt32(item.width / TdDrawingZoom),
                    HAlign = Convert.ToBoolean(item.IsHAlign),
                    Xlocation = Convert.ToBoolean(item.IsHAlign) ? Convert.ToInt32(item.Location.X / TdDrawingZoom) : Convert.ToInt32(GqDesignWidth - item.Location.X / TdDrawingZoom),
                    Ylocation = Convert.ToInt32(item.Location.Y / TdDrawingZoom),
                    LineSystemName = item.SystemName,
                    projectID = 1,
                    HeatPreservation = Convert.ToInt32(item.HeatPreservation / TdDrawingZoom),
                    SectionLevel = item.GetLevel()
                };
                // The width goes to nDuctDimmerOrWidth and the height to nDuctHeight. The duct
                // type is a fixed string.
                var tempPipe = new FormDuct();
                tempPipe.nDuctDimmerOrWidth = temp.Width;
                tempPipe.nDuctHeight = temp.Height;
                tempPipe.strDuctSystemType = temp.LineSystemName;
                tempPipe.strDuctType = "矩形";
                tempPipe.nDuctLeft = temp.Xlocation;
                tempPipe.nDuctTop = temp.Ylocation;
                this.tempDucts.Add(tempPipe);
                // The duct whose guid is the section's Id is updated.
                foreach (var tempallList in allRoomInfo.lstDuct)
                {
                    if (tempallList.strGuid == temp.ProjectGuid)
                    {
                        tempallList.nDuctLeft = temp.Xlocation;
                        tempallList.nDuctTop = temp.Ylocation;
                        // Only the first duct with the matching guid is moved.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 初始化排布界面及参数列表
        /// </summary>
        private void FrmProjectLineLayout_Load(object sender, EventArgs e)
        {
            // These level fields are static and shared by every section. They are zeroed and
            // LevelList is replaced before any layout, so levels from an earlier load do not carry
            // over.
            BaseSection.FirstLevel = 0;
            BaseSection.SecondLevel = 0;
            BaseSection.ThirdLevel = 0;
            BaseSection.FourthLevel = 0;
            BaseSection.LevelList = new List<double>();

            // The drawing manager and the panel's InitUI call happen only on the first load. Later
            // loads keep the existing instance.
            if (td_Drawing == null)
            {
                td_Drawing = new DrawInfoManager();
                designPanel.InitUI(td_Drawing);
            }

            // Every size and position conversion in this file divides by TdDrawingZoom. Those
            // conversions depend on the value set here.
            TdDrawingZoom = xs();

            // The grid gets fourteen rows with empty names. Their values come from m_matchingValue
            // in the order a, b, d, g, e, h, i, c, qf, rf, j, k, followed by the design width and
            // height. m_matchingValue must be non-null here, or reading its fields throws a
            // NullReferenceException.
            List<LinePropertyData> properties = new List<LinePropertyData>()
            {
                new LinePropertyData() { PropertyName = "", PropertyValue = m_matchingValue.a.ToString(), codeValue = "" },
                new LinePropertyData() { PropertyName = "", PropertyValue = m_matchingValue.b.ToString(), codeValue = "" },
                new LinePropertyData() { PropertyName = "", PropertyValue = m_matchingValue.d.ToString(), codeValue = "" },
                new LinePropertyData() { PropertyName = "", PropertyValue = m_matchingValue.g.ToString(), codeValue = "" },
                new LinePropertyData() { PropertyName = "", PropertyValue = m_matchingValue.e.ToString(), codeValue = "" },
                new LinePropertyData() { PropertyName = "", PropertyValue = m_matchingValue.h.ToString(), codeValue = "" },
                new LinePropertyData() { PropertyName = "", PropertyValue = m_matchingValue.i.ToString(), codeValue = "" },
                new LinePropertyData() { PropertyName = "", PropertyValue = m_matchingValue.c.ToString(), codeValue = "" },
                new LinePropertyData() { PropertyName = "", PropertyValue = m_matchingValue.qf.ToString(), codeValue = "" },
                new LinePropertyData() { PropertyName = "", PropertyValue = m_matchingValue.rf.ToString(), codeValue = "" },
                new LinePropertyData() { PropertyName = "", PropertyValue = m_matchingValue.j.ToString(), codeValue = "" },
                new LinePropertyData() { PropertyName = "", PropertyValue = m_matchingValue.k.ToString(), codeValue = "" },
                new LinePropertyData() { PropertyName = "", PropertyValue = GqDesignWidth.ToString(), codeValue = "" },
                new LinePropertyData() { PropertyName = "", PropertyValue = GqDesignHeight.ToString(), codeValue = "" }
            };
            dgvLines.DataSource = properties;

            // The equipment list loads last, after the zoom and the grid have been set.
            LoadEquipmentList();
        }

        /// <summary>
        /// 初始化排布数据区
        /// </summary>
        public RoomInfoSeciton initLayoutDesign(bool isAutoLay, RoomInfoSeciton pathRoomInfo)
        {
            List<FormPipe> sectionAIPipe = new List<FormPipe>();
            List<FormDuct> sectionAIDuct = new List<FormDuct>();
            List<FormCableTray> sectionAICab = new List<FormCableTray>();

            // roomInfo1 is the same object as pathRoomInfo. The guid filling, sorting and
            // placement below therefore change the caller's data, and the returned value is that
            // same instance.
            RoomInfoSeciton roomInfo1 = pathRoomInfo;

            // Guids are filled in before the empty check, so every item has one even when the
            // method returns early. The Refresh methods match sections to items by these guids.
            EnsureUniqueGuids(roomInfo1);

            // OrderByDescending is a stable sort, so items of equal size keep their input order.
            // Trays are ordered by height and then by width.
            roomInfo1.lstPipe = roomInfo1.lstPipe.OrderByDescending(v => v.nPipeDimmer).ThenByDescending(v => v.nPipeDimmer).ToList();
            roomInfo1.lstDuct = roomInfo1.lstDuct.OrderByDescending(v => v.nDuctDimmerOrWidth).ThenByDescending(v => v.nDuctDimmerOrWidth).ToList();
            roomInfo1.lstCableTray = roomInfo1.lstCableTray.OrderByDescending(v => v.nCableTrayHeight).ThenByDescending(v => v.nCableTrayWidth).ToList();

            // An empty room comes back sorted but with nothing placed.
            if (roomInfo1.IsEmpty())
            {
                return roomInfo1;
            }

            // A depth of 1 places everything in one row, and a depth above 1 places it segment by
            // segment. Any other value places nothing.
            int _branchDepth = GetEquipmentTagNumber(roomInfo1);

            // Without auto layout, or with no m_matchingValue, the sorted data comes back unplaced.
            if (m_matchingValue != null && isAutoLay)
            {
                var itemSection = new List<BaseSection>();

                // The existing sections are copied into itemSection and refreshed one at a time
                // before any new section is built.
                if (designPanel._DrawInfoOperator != null && designPanel._DrawInfoOperator.AllSections != null)
                {
                    itemSection.AddRange(designPanel._DrawInfoOperator.AllSections);
                    foreach (BaseSection item in itemSection)
                    {
                        designPanel._DrawInfoOperator.Refresh(item);
                    }
                }

                // 初始化排布参数

                string ductLabelMsg = "";
                // GetDuctHeight runs on all ducts whatever the depth. Its message is copied into
                // dToRoomDuctLableMsg for the tray stand height call.
                var ductHeight = GetDuctHeight(roomInfo1.lstDuct, ref ductLabelMsg);
                string dToRoomDuctLableMsg = ductLabelMsg;
                double firstLineY;
                // For depth other than 1: ductHeight 400, a 100 and c 200 give 400 + 100 + 100 =
                // 600. For depth 1, the tray stand height plus c / 2 is used instead.
                firstLineY = _branchDepth != 1 ? ductHeight + m_matchingValue.a + m_matchingValue.c / 2 : GetCableTrayStandHeight(roomInfo1, ref dToRoomDuctLableMsg) + m_matchingValue.c / 2;

                if (_branchDepth == 1)
                {
                    // Directions 9 down to 4 share one running X and directions 1 to 3 share
                    // another. Each call's returned X is where the next group starts, so changing
                    // the call order changes the placement.
                    double upperX = 0, lowerX = 0;

                    upperX = LayoutByDirection(upperX, roomInfo1, 9, firstLineY);
                    upperX = LayoutByDirection(upperX, roomInfo1, 8, firstLineY);
                    upperX = LayoutByDirection(upperX, roomInfo1, 7, firstLineY);
                    upperX = LayoutByDirection(upperX, roomInfo1, 6, firstLineY);
                    upperX = LayoutByDirection(upperX, roomInfo1, 5, firstLineY);
                    upperX = LayoutByDirection(upperX, roomInfo1, 4, firstLineY);

                    lowerX = LayoutByDirection(lowerX, roomInfo1, 1, firstLineY);
                    lowerX = LayoutByDirection(lowerX, roomInfo1, 2, firstLineY);
                    lowerX = LayoutByDirection(lowerX, roomInfo1, 3, firstLineY);

                }
                else if (_branchDepth > 1)
                {
                    double typeInterval = 0;
                    int index = 1;

                    // The lists are re-sorted by left position and then by size before CutListData
                    // splits them into segments.
                    roomInfo1.lstPipe = roomInfo1.lstPipe.OrderBy(v => v.nPipeLeft).ThenByDescending(v => v.nPipeDimmer).ToList();
                    roomInfo1.lstDuct = roomInfo1.lstDuct.OrderBy(v => v.nDuctLeft).ThenByDescending(v => v.nDuctDimmerOrWidth).ToList();
                    roomInfo1.lstCableTray = roomInfo1.lstCableTray.OrderBy(v => v.nCableTrayLeft).ThenByDescending(v => v.nCableTrayHeight).ToList();

                    List<RoomInfoSeciton> layoutList = CutListData(roomInfo1);
                    foreach (var item1 in layoutList)
                    {
                        // A segment holding only ducts takes this path. Any segment with a pipe or
                        // a tray goes to the else branch.
                        if (item1.lstDuct.Count > 0 && item1.lstCableTray.Count==0 && item1.lstPipe.Count==0)
                        {
                            double nInitNextDuctDistanceTemp = 0;

                            if (index == 1)
                            {
                                // The first duct-only segment sits at firstLineY.
                                typeInterval = firstLineY;
                            }
                            else
                            {
                                nInitNextDuctDistanceTemp = typeInterval;
                                // Example: previous typeInterval 600, segment duct height 300, a
                                // 100 and c 200 give 300 + 100 + 600 + 200 = 1200. The start
                                // passed below is 600 + 100 = 700. ductLabelMsg is overwritten
                                // through ref.
                                typeInterval = GetDuctHeight(item1.lstDuct, ref ductLabelMsg) + m_matchingValue.a + typeInterval + m_matchingValue.c;
                            }

                            // Within the segment, ducts are ordered by height and then by width,
                            // both descending.
                            List<FormDuct> listDuctTemp = item1.lstDuct.OrderByDescending(v => v.nDuctHeight).ThenByDescending(v => v.nDuctDimmerOrWidth).ToList();

                            // The first segment's ducts start at 0 instead of a value derived from
                            // the previous segment.
                            RecDuctSection recDuctSectionOutput = SetRecDuctSection(
                                null,
                                listDuctTemp,
                                (index == 1 ? 0 : nInitNextDuctDistanceTemp + m_matchingValue.c / 2),
                                typeInterval,
                                ductLabelMsg,
                                0
                                , index);
                        }
                        else
                        {
                            string branchMsg = "";

                            // The previous typeInterval becomes this segment's lower bound. If the
                            // first segment is mixed, that bound is still 0 and firstLineY is not
                            // used.
                            double firstPointHasUpLine = typeInterval;

                            // Example: stand height 500, previous 1200 and c 200 give 1900.
                            typeInterval = GetPipeStandHeight(item1, ref branchMsg) + typeInterval + m_matchingValue.c;

                            // The running X counters restart at 0 for every segment.
                            double upperX = 0, lowerX = 0;

                            upperX = LayoutBranchByDirection(firstPointHasUpLine, typeInterval, item1, 9, upperX, index);
                            upperX = LayoutBranchByDirection(firstPointHasUpLine, typeInterval, item1, 8, upperX, index);
                            upperX = LayoutBranchByDirection(firstPointHasUpLine, typeInterval, item1, 7, upperX, index);
                            upperX = LayoutBranchByDirection(firstPointHasUpLine, typeInterval, item1, 6, upperX, index);
                            upperX = LayoutBranchByDirection(firstPointHasUpLine, typeInterval, item1, 5, upperX, index);
                            upperX = LayoutBranchByDirection(firstPointHasUpLine, typeInterval, item1, 4, upperX, index);

                            lowerX = LayoutBranchByDirection(firstPointHasUpLine, typeInterval, item1, 1, lowerX, index);
                            lowerX = LayoutBranchByDirection(firstPointHasUpLine, typeInterval, item1, 2, lowerX, index);
                            lowerX = LayoutBranchByDirection(firstPointHasUpLine, typeInterval, item1, 3, lowerX, index);

                        }
                        // index counts every segment, duct-only or mixed, so the index == 1 tests
                        // in the callees refer to the first segment overall.
                        index++;
                    }

                }
            }

            return roomInfo1;
        }

        /// <summary>
        /// 按方向排布
        /// </summary>
        /// <param name="diametersX"></param>
        /// <param name="roomInfo1"></param>
        /// <param name="d"></param>
        /// <param name="typeInterval"></param>
        /// <returns></returns>
        private double LayoutByDirection(double diametersX, RoomInfoSeciton roomInfo1, int d, double typeInterval)
        {
            // The filters keep the earlier sort order. A direction with no items still calls
            // MoreRightPlace with the current X.
            var pipeList = roomInfo1.lstPipe.Where(v => v.nDirection == d).ToList();
            List<FormCableTray> cabList = roomInfo1.lstCableTray.Where(v => v.nDirection == d).ToList();

            List<FormDuct> ductList = roomInfo1.lstDuct.Where(v => v.nDirection == d).ToList();

            // The X returned here is the starting X of the next direction group.
            diametersX = MoreRightPlace(d, pipeList, ductList, cabList, diametersX, typeInterval);
            return diametersX;
        }

        /// <summary>
        /// 按方向排布分支
        /// </summary>
        /// <param name="firstPointHasUpLine"></param>
        /// <param name="typeInterval"></param>
        /// <param name="roomInfo1"></param>
        /// <param name="direction"></param>
        /// <param name="odlY"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private double LayoutBranchByDirection(double firstPointHasUpLine, double typeInterval, RoomInfoSeciton roomInfo1, int direction, double odlY, int index)
        {
            var pipeList = roomInfo1.lstPipe.Where(v => v.nDirection == direction).ToList();
            List<FormCableTray> cabList = roomInfo1.lstCableTray.Where(v => v.nDirection == direction).ToList();

            List<FormDuct> ductList = roomInfo1.lstDuct.Where(v => v.nDirection == direction).ToList();

            CableTraySection cableTraySection = null;
            PipeSection pipeSection = null;
            RecDuctSection recDuctSection = null;

            // Example: a previous bound of 1200 with c 200 gives startX 1300.
            double startX = firstPointHasUpLine + m_matchingValue.c / 2;

            // When ducts are present, pipes are placed first, ducts are chained after the pipe
            // section and trays after the duct section. Without pipes, trays chain directly after
            // the ducts.
            if (ductList.Count > 0)
            {
                if (pipeList.Count > 0)
                {
                    pipeSection = SetPipeSection(pipeList, startX, typeInterval, "", odlY, index);
                    // In the first segment, ducts get 0 rather than startX.
                    recDuctSection = SetRecDuctSection(pipeSection, ductList, index == 1 ? 0 : startX, typeInterval, "", odlY, index);

                    if (cabList.Count > 0)
                    {
                        cableTraySection = CreateCableTraySection(recDuctSection, cabList, startX, typeInterval, "", odlY, index, 9);
                    }
                }
                else if (cabList.Count > 0)
                {
                    recDuctSection = SetRecDuctSection(null, ductList, index == 1 ? 0 : startX, typeInterval, "", odlY, index);
                    cableTraySection = CreateCableTraySection(recDuctSection, cabList, startX, typeInterval, "", odlY, index, 9);
                }
                else
                {
                    recDuctSection = SetRecDuctSection(null, ductList, index == 1 ? 0 : startX, typeInterval, "", odlY, index);
                }
            }
            else if (pipeList.Count > 0)
            {
                pipeSection = SetPipeSection(pipeList, startX, typeInterval, "", odlY, index);

                if (cabList.Count > 0)
                {
                    // A tray following pipes receives 0 in the slot where the other branches pass
                    // odlY.
                    cableTraySection = CreateCableTraySection(pipeSection, cabList, startX, typeInterval, "", 0, index, 9);
                }
            }
            else if (cabList.Count > 0)
            {
                cableTraySection = CreateCableTraySection(null, cabList, startX, typeInterval, "", odlY, index, 9);
            }

            // odlY takes its value from the tray section if one was built, otherwise from the pipe
            // section, otherwise from the duct section. With none built, it comes back unchanged.
            // The value is an X position obtained by subtracting half the width from Location.X.
            if (cableTraySection != null)
            {
                // Example: Location.X 3000, width 600 and zoom 2 give 1500 - 150 = 1350. Trays
                // have no insulation term.
                odlY = cableTraySection.Location.X / TdDrawingZoom - cableTraySection.width / TdDrawingZoom / 2;
            }
            else if (pipeSection != null)
            {
                // Example: Location.X 2000, WDiameter 400, insulation 0 and TdDrawingZoom 2 give 1000
                // - 100 = 900.
                odlY = pipeSection.Location.X / TdDrawingZoom - pipeSection.WDiameter / TdDrawingZoom / 2 - pipeSection.HeatPreservation / TdDrawingZoom;
            }
            else if (recDuctSection != null)
            {
                // Example: Location.X 2400, width 800, insulation 50 and zoom 2 give 1200 - 200 -
                // 25 = 975.
                odlY = recDuctSection.Location.X / TdDrawingZoom - recDuctSection.width / TdDrawingZoom / 2 - recDuctSection.HeatPreservation / TdDrawingZoom;
            }

            return odlY;
        }

        /// <summary>
        /// Gives a fresh guid to every pipe, duct and tray whose strGuid is null or empty.
        /// Non-empty guids are kept even when repeated. All three lists must be non-null.
        /// </summary>
        private void EnsureUniqueGuids(RoomInfoSeciton roomInfo)
        {
            foreach (var pipe in roomInfo.lstPipe)
            {
                if (string.IsNullOrEmpty(pipe.strGuid))
                {
                    pipe.strGuid = Guid.NewGuid().ToString();
                }
            }
            foreach (var duct in roomInfo.lstDuct)
            {
                if (string.IsNullOrEmpty(duct.strGuid))
                {
                    duct.strGuid = Guid.NewGuid().ToString();
                }
            }
            foreach (var cab in roomInfo.lstCableTray)
            {
                if (string.IsNullOrEmpty(cab.strGuid))
                {
                    cab.strGuid = Guid.NewGuid().ToString();
                }
            }
        }
    }
}
