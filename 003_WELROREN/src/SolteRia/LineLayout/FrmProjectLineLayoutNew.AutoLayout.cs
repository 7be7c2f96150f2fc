/*
 * Lays out a room's pipes, ducts and cable trays as drawn sections and copies the placed sections
 * back into the form's records. initLayoutDesign is the entry point: it fills missing ids and
 * sorts each list largest first. When auto layout is on and _layoutLoaction is set, it also clears
 * the panel's sections, computes a base height and places items, either by a fixed sequence of
 * direction codes or group by group from HaveInterSectingSubsequence, with each group's height
 * bound built on the previous one. The AutoLayoutRedProjectLine overloads and
 * GetEquipmentPipeWidth pass a running X from one direction call to the next, each returning the
 * left edge of what it placed. The InitFigure overloads turn sections into scaled FormCableTray
 * and FormDuct records and move matching entries in allRoomInfo. Every conversion divides by
 * showScale, which Layout reads afresh while it resets the static BaseSection levels.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using static Tools.PropSetting;
using RenvoRa;
using System.Data.SqlClient;
using System.Data;
using RenvoRa.Section;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using RenvoRa.Section.AIPathSection;
using Autodesk.Revit.UI;
using WELROREN.DataModel;
using System.Data.OleDb;
using Color = System.Drawing.Color;
using Brushes = System.Drawing.Brushes;
using Rectangle = System.Drawing.Rectangle;
using Brush = System.Drawing.Brush;
using static SolteRia.Command.命令行.Command;
using SolteRia.Command.命令行;

using System.Security.Cryptography.X509Certificates;
using System.Security.Policy;

namespace SolteRia.LineLayout
{
    public partial class FrmProjectLineLayoutNew : Form
    {
        #region 事件
        /// <summary>
        /// Rebuilds tempCableTrays from the given sections in scaled form units and writes the same
        /// positions into allRoomInfo.lstCableTray. tempCableTrays is cleared first, so it holds
        /// only this call's trays. Example: a tray height of 600 with showScale 2 gives
        /// nCableTrayHeight 300.
        /// </summary>
        private void InitFigure(List<CableTraySection> lstCableTray)
        {
            tempCableTrays.Clear();
            // matchedTrays holds the allRoomInfo entries already moved in this call, so two
            // sections of the same size and system go to two different entries rather than both to
            // the first.
            var matchedTrays = new HashSet<FormCableTray>();

            // The order of lstCableTray decides which of several same-size, same-system entries
            // each section is paired with.
            foreach (var item in lstCableTray)
            {

                // Convert.ToInt32 rounds a double to the nearest integer, with ties going to the
                // even one, so 2.5 becomes 2 and 3.5 becomes 4. An item that is not HAlign gets
                // its X measured from passageWidth backwards: with passageWidth 5000 and a scaled X of
                // 1200, Xlocation is 3800.
                EquipmentData temp = new EquipmentData()
                {
                    ProjectGuid = item.Id,
                    LineType = "102",
                    Height = Convert.ToInt32(item.height / showScale),
                    Width = Convert.ToInt32(item.width / showScale),
                    HAlign = Convert.ToBoolean(item.IsHAlign),
                    Xlocation = Convert.ToBoolean(item.IsHAlign) ? Convert.ToInt32(item.Location.X / showScale) : Convert.ToInt32(passageWidth - item.Location.X / showScale),
                    Ylocation = Convert.ToInt32(item.Location.Y / showScale),
                    LineSystemName = item.SystemName,
                    projectID = 1,
                    SectionLevel = item.GetLevel(),
                    
                    
                };


                var jz = new FormCableTray();
                jz.nCableTrayHeight = temp.Height;
                jz.nCableTrayWidth = temp.Width;
                jz.strCableTraySystemType = temp.LineSystemName;
                jz.nCableTrayLeft = temp.Xlocation;
                jz.nCableTrayTop = temp.Ylocation;
                tempCableTrays.Add(jz);

                // The matching entry in allRoomInfo is found by width, height and system name, not
                // by id. Only the first hit not yet moved in this call is moved.
                foreach (var item2 in allRoomInfo.lstCableTray)
                {
                    // matchedTrays.Add is the last test, so an entry is marked only when size and
                    // system already match; Add returns false for an entry already in the set,
                    // which makes the loop skip it.
                    if (item2.nCableTrayWidth == temp.Width && item2.nCableTrayHeight == temp.Height &&
                        item2.strCableTraySystemType == temp.LineSystemName && matchedTrays.Add(item2)
                        )
                    {
                        // Only the position changes; the entry keeps its own size and system. A
                        // section with no matching entry exists only in tempCableTrays.
                        item2.nCableTrayLeft = temp.Xlocation;
                        item2.nCableTrayTop = temp.Ylocation;
                        break;
                    }
                }

            }
        }



        /// <summary>
        /// Does the same for rectangular ducts as the tray overload, filling tempDucts and moving
        /// matching entries in allRoomInfo.lstDuct. tempDucts is cleared first, and matchedDucts
        /// keeps two equal ducts from landing on the same entry.
        /// </summary>
        private void InitFigure(List<RecDuctSection> lstRecDuct)
        {
            tempDucts.Clear();
            var matchedDucts = new HashSet<FormDuct>();
            foreach (var item in lstRecDuct)
            {

                EquipmentData temp = new EquipmentData()
                {
                    ProjectGuid = item.Id,
                    LineType = "101",
                    Height = Convert.ToInt32(item.height / showScale),
                    Width = Convert.ToInt32(item.width / showScale),
                    HAlign = Convert.ToBoolean(item.IsHAlign),
                    Xlocation = Convert.ToBoolean(item.IsHAlign) ? Convert.ToInt32(item.Location.X / showScale) : Convert.ToInt32(passageWidth - item.Location.X / showScale),
                    Ylocation = Convert.ToInt32(item.Location.Y / showScale),
                    LineSystemName = item.SystemName,
                    projectID = 1,
                    HeatPreservation = Convert.ToInt32(item.HeatPreservation / showScale),
                    SectionLevel = item.GetLevel(),
                    
                };


                var jz = new FormDuct();
                jz.nDuctDimmerOrWidth = temp.Width;
                jz.nDuctHeight = temp.Height;
                jz.strDuctSystemType = temp.LineSystemName;
                // Every duct built here is tagged rectangular, since the input is RecDuctSection.
                jz.strDuctType = "矩形";
                jz.nDuctLeft = temp.Xlocation;
                jz.nDuctTop = temp.Ylocation;
                tempDucts.Add(jz);

                // As with trays, the match is by size and system name, and only the first matching
                // duct not yet updated in this call is updated.
                foreach (var item2 in allRoomInfo.lstDuct)
                {
                    if (item2.nDuctHeight == temp.Height && item2.nDuctDimmerOrWidth == temp.Width && item2.strDuctSystemType == temp.LineSystemName && matchedDucts.Add(item2))
                    {
                        item2.nDuctLeft = temp.Xlocation;
                        item2.nDuctTop = temp.Ylocation;
                        break;
                    }
                }



            }
        }
        /// <summary>
        /// Prepares a fresh layout: it resets shared level state, makes sure the panel has a draw
        /// manager, reads the scale, binds the room properties to dataGridView1 and then calls
        /// OtherDataInitGrid.
        /// </summary>
        private void Layout(object sender, EventArgs e)
        {
            // These level fields are static on BaseSection, so the reset affects every section,
            // not only those of this form.
            BaseSection.FirstLevel = 0;
            BaseSection.SecondLevel = 0;
            BaseSection.ThirdLevel = 0;
            BaseSection.FourthLevel = 0;
            // A new list is assigned rather than cleared, so anything still holding the old list
            // keeps its values.
            BaseSection.LevelList = new List<double>();

            // The DrawInfoManager is created and passed to designPanel only once, and later calls
            // reuse it.
            if (drawMana == null)
            {
                drawMana = new DrawInfoManager();
                drawMana.blMove = true;
                designPanel.InitUI(drawMana);
            }
            // The scale is read again on every layout. All sizes and positions are divided by
            // showScale, so it must not be zero.
            showScale = getScale();


            // The room heights, name, code and the passageWidth and frameHeight values are listed as
            // strings for the property grid.
            List<LinePropertyData> dataSource = new List<LinePropertyData>() {
                    new LinePropertyData(){PropertyName="处长·米",PropertyValue=_layoutLoaction.OpX+"",codeValue="RoomInfoLinkEntity.DBRoomInfo.OpX"},
                    new LinePropertyData(){PropertyName="处长·毫米",PropertyValue=_layoutLoaction.OpY+"",codeValue="RoomInfoLinkEntity.DBRoomInfo.OpY"  },
                    new LinePropertyData(){PropertyName="层底·米",PropertyValue=_layoutLoaction.MinZ+"",codeValue="RoomInfoLinkEntity.DBRoomInfo.MinZ"},
                    new LinePropertyData(){PropertyName="层底·毫米",PropertyValue=_layoutLoaction.BottomElevMm+"",codeValue="RoomInfoLinkEntity.DBRoomInfo.BottomElevMm"  },
                    new LinePropertyData(){PropertyName="净高·米",PropertyValue=_layoutLoaction.Height+"",codeValue="RoomInfoLinkEntity.DBRoomInfo.Height"},
                    new LinePropertyData(){PropertyName="净高·毫米",PropertyValue=_layoutLoaction.ClearHeightMm+"",codeValue="RoomInfoLinkEntity.DBRoomInfo.ClearHeightMm"  },
                    new LinePropertyData(){PropertyName="建筑净高·米",PropertyValue=_layoutLoaction.BuildingClearHeight+"",codeValue="RoomInfoLinkEntity.DBRoomInfo.BuildingClearHeight"},
                    new LinePropertyData(){PropertyName="建筑净高·毫米",PropertyValue=_layoutLoaction.BuildingClearHeightMm+"",codeValue="RoomInfoLinkEntity.DBRoomInfo.BuildingClearHeightMm"},
                    new LinePropertyData(){PropertyName="结构净高·米",PropertyValue=_layoutLoaction.StructClearHeightM+"",codeValue="RoomInfoLinkEntity.DBRoomInfo.StructClearHeightM"},
                    new LinePropertyData(){PropertyName="结构净高·毫米",PropertyValue=_layoutLoaction.StructClearHeightMm+"",codeValue="RoomInfoLinkEntity.DBRoomInfo.Height"},
                    new LinePropertyData(){PropertyName="机房名称",PropertyValue=_layoutLoaction.RoomName.ToString(),codeValue="RoomInfoLinkEntity.DBRoomInfo.RoomName"},
                    new LinePropertyData(){PropertyName="机房编码",PropertyValue=_layoutLoaction.RoomCode+"",codeValue="RoomInfoLinkEntity.DBRoomInfo.RoomCode"  },
                    new LinePropertyData(){PropertyName="长度",PropertyValue=this.passageWidth+"",codeValue="RoomInfoLinkEntity.DBRoomInfo.RoomCode"},
                    new LinePropertyData(){PropertyName="宽度",PropertyValue=this.frameHeight+"",codeValue="true"},



                };

            dataGridView1.DataSource = dataSource;

            OtherDataInitGrid();

        }


        /// <summary>
        /// Gives every pipe, duct and tray whose strGuid is null or empty a new random Guid and
        /// keeps existing ids. Two items that already share the same non-empty id are left as they
        /// are.
        /// </summary>
        private void EnsureUniqueGuids(RoomInfoSeciton roomInfo)
        {
            foreach (var pipe in roomInfo.lstPipe)
            {
                if (string.IsNullOrEmpty(pipe.strGuid))
                {
                    pipe.strGuid = Guid.NewGuid().ToString();//防止重复命名Id
                }
            }
            foreach (var duct in roomInfo.lstDuct)
            {
                if (string.IsNullOrEmpty(duct.strGuid))
                {
                    duct.strGuid = Guid.NewGuid().ToString();//防止重复命名Id
                }
            }
            foreach (var cableTray in roomInfo.lstCableTray)
            {
                if (string.IsNullOrEmpty(cableTray.strGuid))
                {
                    cableTray.strGuid = Guid.NewGuid().ToString();//防止重复命名Id
                }
            }
        }

        /// <summary>
        /// Works on the object passed in: the sorted lists replace those on pathRoomInfo, so the
        /// caller sees the new order even when no layout runs.
        /// </summary>
        public RoomInfoSeciton initLayoutDesign(bool isAutoLay, RoomInfoSeciton pathRoomInfo)
        {

            List<FormPipe> PipeSub = new List<FormPipe>();
            List<FormDuct> DuctSub = new List<FormDuct>();
            List<FormCableTray> CableTraySub = new List<FormCableTray>();

            var roomInfo = pathRoomInfo;


            EnsureUniqueGuids(roomInfo);
            // Sorts largest first: pipes by nBendSmall then diameter, and ducts and trays by
            // height then width. Example: ducts of height 400, 600 and 600 with widths 800, 1000
            // and 1200 come out as 600/1200, 600/1000, 400/800.
            roomInfo.lstPipe = roomInfo.lstPipe.OrderByDescending(a => a.nBendSmall)
                     .ThenByDescending(a => a.nCircleTubeDiameter).ToList();
            roomInfo.lstDuct = roomInfo.lstDuct.OrderByDescending(a => a.nDuctHeight)
                       .ThenByDescending(a => a.nDuctDimmerOrWidth).ToList();
            roomInfo.lstCableTray = roomInfo.lstCableTray.OrderByDescending(a => a.nCableTrayHeight)
                       .ThenByDescending(a => a.nCableTrayWidth).ToList();
            // The empty check runs after sorting and id filling, so an early return still hands
            // back sorted lists.
            if (roomInfo.IsEmpty())
            {
                return roomInfo;
            }

            // Path picks the branch below. A value of 1 uses the fixed direction sequence on the
            // whole room, a value above 1 uses intersecting groups, and a value below 1 only
            // clears the drawing and computes heights.
            var Path = IsPipeOrductOrBracket(roomInfo);

            // Without _layoutLoaction or with isAutoLay false, only the sorting above is applied.
            if (this._layoutLoaction != null && isAutoLay)
            {


                #region 清空DrawInfo的section 准备重新排

                List<BaseSection> secs = new List<BaseSection>();


                // Each existing section is passed to Refresh before new ones are made. Looping
                // over the copy in secs lets Refresh change AllSections without breaking the loop.
                if (designPanel._DrawInfoOperator != null)
                {
                    if (designPanel._DrawInfoOperator.AllSections != null)
                    {
                        secs.AddRange(designPanel._DrawInfoOperator.AllSections);
                        foreach (BaseSection item in secs)
                        {
                            designPanel._DrawInfoOperator.Refresh(item);
                        }
                    }
                }


                #endregion
                // minAssistDuct is filled by reference and then seeds minAssistCableTray, so on
                // Path 1 the tray lookup starts from the duct's value.
                string minAssistDuct = "";

                double FirstAssistDuctHeight = GetMinAssistOrDuctHeight(roomInfo.lstDuct, ref minAssistDuct);

                string minAssistCableTray = minAssistDuct;
                // For any Path other than 1, the base is the smallest duct height plus
                // BottomElevMm plus half of ClearHeightMm. For Path 1 it is the tray lookup plus
                // half of ClearHeightMm, without BottomElevMm. Example: duct 300, BottomElevMm
                // 2800 and ClearHeightMm 600 give 300 + 2800 + 300 = 3400.
                double FirstAssistCableTrayHeight = Path != 1 ? FirstAssistDuctHeight + this._layoutLoaction.BottomElevMm + this._layoutLoaction.ClearHeightMm / 2 : GetMinAssistOrCableTrayHeight(roomInfo, ref minAssistCableTray) + this._layoutLoaction.ClearHeightMm / 2;



                // Each call takes the X returned by the previous one. Directions 9 down to 4 share
                // one running X in section110 and directions 1 to 3 another in section220, and
                // both start at 0.
                if (Path == 1)
                {
                    double section110 = 0;
                    double section220 = 0;
                    section110 = AutoLayoutRedProjectLine(section110, roomInfo, 9, FirstAssistCableTrayHeight);
                    section110 = AutoLayoutRedProjectLine(section110, roomInfo, 8, FirstAssistCableTrayHeight);
                    section110 = AutoLayoutRedProjectLine(section110, roomInfo, 7, FirstAssistCableTrayHeight);
                    section110 = AutoLayoutRedProjectLine(section110, roomInfo, 6, FirstAssistCableTrayHeight);
                    section110 = AutoLayoutRedProjectLine(section110, roomInfo, 5, FirstAssistCableTrayHeight);
                    section110 = AutoLayoutRedProjectLine(section110, roomInfo, 4, FirstAssistCableTrayHeight);
                    section220 = AutoLayoutRedProjectLine(section220, roomInfo, 1, FirstAssistCableTrayHeight);
                    section220 = AutoLayoutRedProjectLine(section220, roomInfo, 2, FirstAssistCableTrayHeight);
                    section220 = AutoLayoutRedProjectLine(section220, roomInfo, 3, FirstAssistCableTrayHeight);
                }
                else if (Path > 1)
                {

                    double LastAssistCableTrayHeight = 0;
                    int index = 1;
                    // For groups, the primary keys are sorted ascending again, smallest bend value
                    // or height first, while the secondary key stays descending.
                    // HaveInterSectingSubsequence receives the room in this order and its groups
                    // are processed as returned.
                    roomInfo.lstPipe = roomInfo.lstPipe.OrderBy(a => a.nBendSmall)
                             .ThenByDescending(a => a.nCircleTubeDiameter).ToList();
                    roomInfo.lstDuct = roomInfo.lstDuct.OrderBy(a => a.nDuctHeight)
                               .ThenByDescending(a => a.nDuctDimmerOrWidth).ToList();
                    roomInfo.lstCableTray = roomInfo.lstCableTray.OrderBy(a => a.nCableTrayHeight)
                               .ThenByDescending(a => a.nCableTrayWidth).ToList();
                    List<RoomInfoSeciton> intersect = HaveInterSectingSubsequence(roomInfo);
                    foreach (var room1 in intersect)
                    {
                        // A group with only ducts is stacked by duct height. Any group that holds
                        // a pipe or a tray goes through the nine-direction pass instead.
                        if (room1.lstDuct.Count > 0 && room1.lstCableTray.Count == 0 && room1.lstPipe.Count == 0)
                        {
                            double secondLastDuctHeight = 0;
                            if (index == 1)
                            {
                                // The first group reuses the base computed above. A later group
                                // adds its smallest duct height, BottomElevMm and ClearHeightMm to
                                // the previous top. Example: with a previous top of 3400, duct
                                // 250, BottomElevMm 2800 and ClearHeightMm 600, the new top is
                                // 7050 and the group's lower value is 3400 + 300 = 3700.
                                LastAssistCableTrayHeight = FirstAssistCableTrayHeight;
                            }
                            else
                            {
                                secondLastDuctHeight = LastAssistCableTrayHeight;
                                LastAssistCableTrayHeight = GetMinAssistOrDuctHeight(room1.lstDuct, ref minAssistDuct) + this._layoutLoaction.BottomElevMm + LastAssistCableTrayHeight + this._layoutLoaction.ClearHeightMm;
                            }


                            // Within the group, ducts are placed largest first. The lower value is
                            // 0 when the group comes first, and LocationX starts at 0 for every
                            // duct-only group.
                            var newListDuct = room1.lstDuct
                            .OrderByDescending(a => a.nDuctHeight).ThenByDescending(a => a.nDuctDimmerOrWidth).ToList();
                            AutoLayoutRedProjectLine(null, newListDuct, index == 1 ? 0 : secondLastDuctHeight + this._layoutLoaction.ClearHeightMm / 2, LastAssistCableTrayHeight, minAssistDuct, 0, index);

                        }
                        else
                        {
                            string minAssistCableTray2 = "";
                            // LastAssistCableTrayHeight2 keeps the previous top as this group's
                            // lower value before the top is raised by the group's tray height plus
                            // ClearHeightMm. Before any group the top is 0, so a first mixed group
                            // with tray height 200 and ClearHeightMm 600 gets the values 0 and
                            // 800.
                            var LastAssistCableTrayHeight2 = LastAssistCableTrayHeight;
                            LastAssistCableTrayHeight = GetAssistCableTrayHeight(room1, ref minAssistCableTray2) + LastAssistCableTrayHeight + this._layoutLoaction.ClearHeightMm;
                            double section110 = 0;
                            double section220 = 0;
                            // X is chained as in the Path 1 branch, with both running X values
                            // reset to 0 for each group. Directions 8 and 9 match no case in this
                            // overload's filters, so those calls place nothing and return X
                            // unchanged.
                            section110 = AutoLayoutRedProjectLine(LastAssistCableTrayHeight2, LastAssistCableTrayHeight, room1, 9, section110, index);
                            section110 = AutoLayoutRedProjectLine(LastAssistCableTrayHeight2, LastAssistCableTrayHeight, room1, 8, section110, index);
                            section110 = AutoLayoutRedProjectLine(LastAssistCableTrayHeight2, LastAssistCableTrayHeight, room1, 7, section110, index);
                            section110 = AutoLayoutRedProjectLine(LastAssistCableTrayHeight2, LastAssistCableTrayHeight, room1, 6, section110, index);
                            section110 = AutoLayoutRedProjectLine(LastAssistCableTrayHeight2, LastAssistCableTrayHeight, room1, 5, section110, index);
                            section110 = AutoLayoutRedProjectLine(LastAssistCableTrayHeight2, LastAssistCableTrayHeight, room1, 4, section110, index);
                            section220 = AutoLayoutRedProjectLine(LastAssistCableTrayHeight2, LastAssistCableTrayHeight, room1, 1, section220, index);
                            section220 = AutoLayoutRedProjectLine(LastAssistCableTrayHeight2, LastAssistCableTrayHeight, room1, 2, section220, index);
                            section220 = AutoLayoutRedProjectLine(LastAssistCableTrayHeight2, LastAssistCableTrayHeight, room1, 3, section220, index);
                        }
                        // index counts groups of both kinds, so a duct-only group that follows a
                        // mixed group is not treated as the first.
                        index += 1;
                    }

                }
            }

            return roomInfo;
        }
        /// <summary>
        /// Filters each list with equipmentFilter for the direction and places them in one pass
        /// through GetEquipmentPipeWidth. It returns the X reported there as the start for the next
        /// direction.
        /// </summary>
        private double AutoLayoutRedProjectLine(double LocationX, RoomInfoSeciton roomInfo, int nDirection, double assist)
        {
            LocationX = GetEquipmentPipeWidth(nDirection, roomInfo.lstPipe.Where(e => equipmentFilter(e, nDirection)).ToList(), roomInfo.lstDuct.Where(e => equipmentFilter(e, nDirection)).ToList(), roomInfo.lstCableTray.Where(e => equipmentFilter(e, nDirection)).ToList(), LocationX, assist);
            return LocationX;
        }

        /// <summary>
        /// Selects the room's items for one direction code and places pipes, then ducts, then
        /// trays, each later kind receiving the earlier section. It returns the left edge of the
        /// placed section as the next starting X. lastHeight and assist are the two height values
        /// handed over by initLayoutDesign for the group.
        /// </summary>
        private double AutoLayoutRedProjectLine(double lastHeight, double assist, RoomInfoSeciton roomInfo, int nDirection, double LocationX, int index)
        {
            // The codes map to (value, layout direction, anchor) as follows: 1 is (1, I, 一), 2 is
            // (2, I, 一), 3 is (1, II, 一), 4 is (2, II, 一), 5 is (1, I, 四), 6 is (1, II, 四) and 7
            // is (2, II, 四). Pipes test nBendSmall for the value. Code 0 needs nBendSmall 0, an
            // angle within ±30 and anchor 一. Any other code matches nothing.
            Func<FormPipe, bool> pipeFilter = RedProjectPipe => nDirection switch
            {
                0 => RedProjectPipe.nBendSmall == 0 && RedProjectPipe.nSurroundingAngle >= -30 && RedProjectPipe.nSurroundingAngle <= 30 && RedProjectPipe.strAnchorLocationExtend == strAnchorLocation一,
                1 => RedProjectPipe.nBendSmall == 1 && RedProjectPipe.enmLayoutDirEx == LayoutDirection.I && RedProjectPipe.strAnchorLocationExtend == strAnchorLocation一,
                2 => RedProjectPipe.nBendSmall == 2 && RedProjectPipe.enmLayoutDirEx == LayoutDirection.I && RedProjectPipe.strAnchorLocationExtend == strAnchorLocation一,
                3 => RedProjectPipe.nBendSmall == 1 && RedProjectPipe.enmLayoutDirEx == LayoutDirection.II && RedProjectPipe.strAnchorLocationExtend == strAnchorLocation一,
                4 => RedProjectPipe.nBendSmall == 2 && RedProjectPipe.enmLayoutDirEx == LayoutDirection.II && RedProjectPipe.strAnchorLocationExtend == strAnchorLocation一,
                5 => RedProjectPipe.nBendSmall == 1 && RedProjectPipe.enmLayoutDirEx == LayoutDirection.I && RedProjectPipe.strAnchorLocationExtend == strAnchorLocation四,
                6 => RedProjectPipe.nBendSmall == 1 && RedProjectPipe.enmLayoutDirEx == LayoutDirection.II && RedProjectPipe.strAnchorLocationExtend == strAnchorLocation四,
                7 => RedProjectPipe.nBendSmall == 2 && RedProjectPipe.enmLayoutDirEx == LayoutDirection.II && RedProjectPipe.strAnchorLocationExtend == strAnchorLocation四,
                _ => false
            };

            // Ducts test DirectionOfDuct for the value. In case 0, && binds tighter than ||, so a
            // duct with nSurroundingAngle 90 or -90 matches whatever its DirectionOfDuct or
            // anchor, while a duct at 10 also needs DirectionOfDuct 0 and anchor 一.
            Func<FormDuct, bool> ductFilter = RedProjectDuct => nDirection switch
            {
                0 => RedProjectDuct.DirectionOfDuct == 0 && RedProjectDuct.nSurroundingAngle >= -30 && RedProjectDuct.nSurroundingAngle <= 30 && RedProjectDuct.strAnchorLocationExtend == strAnchorLocation一
                || RedProjectDuct.nSurroundingAngle >= 60 && RedProjectDuct.nSurroundingAngle <= 120 || RedProjectDuct.nSurroundingAngle >= -120 && RedProjectDuct.nSurroundingAngle <= -60,
                1 => RedProjectDuct.DirectionOfDuct == 1 && RedProjectDuct.enmLayoutDirEx == LayoutDirection.I
                && RedProjectDuct.strAnchorLocationExtend == strAnchorLocation一,
                2 => RedProjectDuct.DirectionOfDuct == 2 && RedProjectDuct.enmLayoutDirEx == LayoutDirection.I
                && RedProjectDuct.strAnchorLocationExtend == strAnchorLocation一,
                3 => RedProjectDuct.DirectionOfDuct == 1 && RedProjectDuct.enmLayoutDirEx == LayoutDirection.II
                && RedProjectDuct.strAnchorLocationExtend == strAnchorLocation一,
                4 => RedProjectDuct.DirectionOfDuct == 2 && RedProjectDuct.enmLayoutDirEx == LayoutDirection.II
                && RedProjectDuct.strAnchorLocationExtend == strAnchorLocation一,
                5 => RedProjectDuct.DirectionOfDuct == 1 && RedProjectDuct.enmLayoutDirEx == LayoutDirection.I
                && RedProjectDuct.strAnchorLocationExtend == strAnchorLocation四,
                6 => RedProjectDuct.DirectionOfDuct == 1 && RedProjectDuct.enmLayoutDirEx == LayoutDirection.II
                && RedProjectDuct.strAnchorLocationExtend == strAnchorLocation四,
                7 => RedProjectDuct.DirectionOfDuct == 2 && RedProjectDuct.enmLayoutDirEx == LayoutDirection.II
                && RedProjectDuct.strAnchorLocationExtend == strAnchorLocation四,
                _ => false
            };

            // Trays use the same codes as ducts, but case 0 checks only the angle and the anchor,
            // with no DirectionOfDuct test.
            Func<FormCableTray, bool> cableTrayFilter = RedProjectCableTray => nDirection switch
            {
                0 => RedProjectCableTray.nSurroundingAngle >= -30 && RedProjectCableTray.nSurroundingAngle <= 30 && RedProjectCableTray.strAnchorLocationExtend == strAnchorLocation一,
                1 => RedProjectCableTray.DirectionOfDuct == 1 && RedProjectCableTray.enmLayoutDirEx == LayoutDirection.I && RedProjectCableTray.strAnchorLocationExtend == strAnchorLocation一,
                2 => RedProjectCableTray.DirectionOfDuct == 2 && RedProjectCableTray.enmLayoutDirEx == LayoutDirection.I && RedProjectCableTray.strAnchorLocationExtend == strAnchorLocation一,
                3 => RedProjectCableTray.DirectionOfDuct == 1 && RedProjectCableTray.enmLayoutDirEx == LayoutDirection.II && RedProjectCableTray.strAnchorLocationExtend == strAnchorLocation一,
                4 => RedProjectCableTray.DirectionOfDuct == 2 && RedProjectCableTray.enmLayoutDirEx == LayoutDirection.II && RedProjectCableTray.strAnchorLocationExtend == strAnchorLocation一,
                5 => RedProjectCableTray.DirectionOfDuct == 1 && RedProjectCableTray.enmLayoutDirEx == LayoutDirection.I && RedProjectCableTray.strAnchorLocationExtend == strAnchorLocation四,
                6 => RedProjectCableTray.DirectionOfDuct == 1 && RedProjectCableTray.enmLayoutDirEx == LayoutDirection.II && RedProjectCableTray.strAnchorLocationExtend == strAnchorLocation四,
                7 => RedProjectCableTray.DirectionOfDuct == 2 && RedProjectCableTray.enmLayoutDirEx == LayoutDirection.II && RedProjectCableTray.strAnchorLocationExtend == strAnchorLocation四,
                _ => false
            };
            var PipeObjList = roomInfo.lstPipe.Where(pipeFilter).ToList();
            var CableTrayObjList = roomInfo.lstCableTray.Where(cableTrayFilter).ToList();
            var DuctObjList = roomInfo.lstDuct.Where(ductFilter).ToList();
            RenvoRa.Section.AIPathSection.PipeSection pipeObj = null;
            RenvoRa.Section.AIPathSection.RecDuctSection ductObj = null;
            RenvoRa.Section.AIPathSection.CableTraySection cableTrayObj = null;

            // Pipes and trays get lastHeight plus half of ClearHeightMm, while ducts get 0 on the
            // first group and that same value on later groups.
            if (DuctObjList.Count > 0)
            {
                if (PipeObjList.Count > 0)
                {
                    pipeObj = InitNewPipeSection(PipeObjList, lastHeight + this._layoutLoaction.ClearHeightMm / 2, assist, "", LocationX, index);
                    ductObj = AutoLayoutRedProjectLine(pipeObj, DuctObjList, index == 1 ? 0 : lastHeight + this._layoutLoaction.ClearHeightMm / 2, assist, "", LocationX, index);
                    if (CableTrayObjList.Count > 0)
                        cableTrayObj = AutoLayoutRedProjectLine(ductObj, CableTrayObjList, lastHeight + this._layoutLoaction.ClearHeightMm / 2, assist, "", LocationX, index, 9);
                }
                else if (CableTrayObjList.Count > 0)
                {
                    ductObj = AutoLayoutRedProjectLine(null, DuctObjList, index == 1 ? 0 : lastHeight + this._layoutLoaction.ClearHeightMm / 2, assist, "", LocationX, index);
                    cableTrayObj = AutoLayoutRedProjectLine(ductObj, CableTrayObjList, lastHeight + this._layoutLoaction.ClearHeightMm / 2, assist, "", LocationX, index, 9);
                }
                else
                {
                    ductObj = AutoLayoutRedProjectLine(null, DuctObjList, index == 1 ? 0 : lastHeight + this._layoutLoaction.ClearHeightMm / 2, assist, "", LocationX, index);
                }
            }

            else if (PipeObjList.Count > 0)
            {
                pipeObj = InitNewPipeSection(PipeObjList, lastHeight + this._layoutLoaction.ClearHeightMm / 2, assist, "", LocationX, index);
                if (CableTrayObjList.Count > 0)
                {
                    // With pipes but no ducts, trays follow the pipe section and start from X 0
                    // rather than from LocationX.
                    cableTrayObj = AutoLayoutRedProjectLine(pipeObj, CableTrayObjList, lastHeight + this._layoutLoaction.ClearHeightMm / 2, assist, "", 0, index, 9);
                }

            }
            else if (CableTrayObjList.Count > 0)
            {
                cableTrayObj = AutoLayoutRedProjectLine(null, CableTrayObjList, lastHeight + this._layoutLoaction.ClearHeightMm / 2, assist, "", LocationX, index, 9);
            }

            // The new X is the scaled centre minus half the scaled width, and for pipes and ducts
            // also minus the scaled insulation. Trays take precedence, then pipes, then ducts.
            // Example: a tray at X 6000 with width 400 and showScale 2 gives 3000 − 100 = 2900.
            // When nothing was placed, LocationX comes back unchanged.
            if (cableTrayObj != null)
            {
                LocationX = (cableTrayObj.Location.X / showScale) - ((cableTrayObj.width / showScale) / 2);
            }
            else if (pipeObj != null)
            {
                LocationX = (pipeObj.Location.X / showScale) - ((pipeObj.WDiameter / showScale) / 2) - (pipeObj.HeatPreservation / showScale);
            }
            else if (ductObj != null)
            {
                LocationX = (ductObj.Location.X / showScale) - ((ductObj.width / showScale) / 2) - (ductObj.HeatPreservation / showScale);
            }

            return LocationX;
        }

        /// <summary>
        /// Places all three kinds in a fixed chain: the pipe section first, ducts after it, then
        /// trays after the ducts or, when there is no duct section, after the pipe. Height and
        /// index are 0 in every call, so only assist and the running X differ between directions.
        /// </summary>
        private double GetEquipmentPipeWidth(int nDirection, List<FormPipe> PipeObjList, List<FormDuct> DuctObjList, List<FormCableTray> CableTrayObjList, double LocationX, double assist)
        {

            RenvoRa.Section.AIPathSection.PipeSection pipeObj = InitNewPipeSection(PipeObjList, 0, assist, "", LocationX, 0);
            RenvoRa.Section.AIPathSection.RecDuctSection ductObj = AutoLayoutRedProjectLine(pipeObj, DuctObjList, 0, assist, "", LocationX, 0);
            RenvoRa.Section.AIPathSection.CableTraySection cableTrayObj = null;
            if (ductObj != null)
            {
                cableTrayObj = AutoLayoutRedProjectLine(ductObj, CableTrayObjList, 0, assist, "", LocationX, 0, 9);

            }
            else
            {
                cableTrayObj = AutoLayoutRedProjectLine(pipeObj, CableTrayObjList, 0, assist, "", LocationX, 0, 9);
            }
            // Unlike the group overload, here the duct edge is chosen before the pipe edge when
            // there is no tray. Example: a duct at 4000 with width 600, insulation 40 and
            // showScale 2 gives 2000 − 150 − 20 = 1830.
            if (cableTrayObj != null)
            {
                LocationX = (cableTrayObj.Location.X / showScale) - ((cableTrayObj.width / showScale) / 2);
            }
            else if (ductObj != null)
            {
                LocationX = (ductObj.Location.X / showScale) - ((ductObj.width / showScale) / 2) - (ductObj.HeatPreservation / showScale);
            }
            else if (pipeObj != null)
            {
                LocationX = (pipeObj.Location.X / showScale) - ((pipeObj.WDiameter / showScale) / 2) - (pipeObj.HeatPreservation / showScale);

            }

            return LocationX;
        }

        #endregion
    }
}
