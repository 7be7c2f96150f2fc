/*
 * Lays out pipes, ducts and cable trays in a room cross-section on this form, and reacts to the
 * user editing settings, zooming and picking sections. The height getters each pick the tallest
 * element of one kind, counting insulation on both sides. The stand-height methods that take a
 * room compare those candidates, each plus a clearance from m_matchingValue, and return the
 * largest along with its system type. SortRoomSectionBywall and GetEquipmentTagNumber use
 * GqDesignWidth to split contents between two walls or to count how many room widths they need.
 * The grid edit handler writes GqDesignHeight, GqDesignWidth or an m_matchingValue property, then
 * rebuilds through UpdateTagList. Picking runs in order: pickButton_Click opens FrmTag into
 * DrawTag and turns on designPanel picking, then OnPickEvent either hands the picked sections and
 * the dialog's height to LeadOutSectionFromSection or SectionChange, or draws leaders, shifting
 * the shared BaseSection levels.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.Eventing.Reader;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using RenvoRa;
using RenvoRa.Section;
using RenvoRa.Section.AIPathSection;
using WELROREN.Command.FormCmd;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Data.SqlTypes;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Electrical;
using WELROREN.DataModel;
using System.Xml.Linq;
using System.Data.Common;
using Point = System.Drawing.Point;

namespace SolteRia.LineLayout
{
    public partial class FrmProjectLineLayout : System.Windows.Forms.Form
    {
        #region 方法

        /// <summary>
        /// Splits one room section into a new left and right section, returned in that order, so
        /// contents can be placed against two walls. The input's lists are only read, never
        /// changed. Ducts are split by running width, cable trays all go right, and pipes are split
        /// by words in their system type.
        /// </summary>
        private List<RoomInfoSeciton> SortRoomSectionBywall(RoomInfoSeciton roomInfoSeciton)
        {
            List<RoomInfoSeciton> _rooms = new List<RoomInfoSeciton>();
            RoomInfoSeciton roomleft = new RoomInfoSeciton();
            RoomInfoSeciton roomRight = new RoomInfoSeciton();
            roomleft.init();
            roomRight.init();
            // Ducts are laid out from the left, with a gap of j before each one. Once the running
            // edge reaches GqDesignWidth, that duct and every later one go right, because the length
            // only grows for non-negative widths. Example: j 100, widths 300 and 400, room 800
            // gives edges 500 and 1000, so the first goes left and the second right.
            double _leftlength = m_matchingValue.j;
            foreach (var i in roomInfoSeciton.lstDuct)
            {
                _leftlength = _leftlength + i.nDuctDimmerOrWidth + m_matchingValue.j;
                if (GqDesignWidth > _leftlength)
                {
                    roomleft.lstDuct.Add(i);
                }
                else
                {
                    roomRight.lstDuct.Add(i);
                }
            }
            // Every cable tray goes to the right half, whatever its type or width.
            roomRight.lstCableTray.AddRange(roomInfoSeciton.lstCableTray);

            // The electrical rule comes first: when any pipe's type contains "电气", "强电" or "弱电",
            // those pipes go right and all others go left, regardless of other words such as "供暖".
            if (roomInfoSeciton.lstPipe.Where(x => (x.strPipeSystemType.Contains("电气") || x.strPipeSystemType.Contains("强电") || x.strPipeSystemType.Contains("弱电"))).Any())
            {
                foreach (var i in roomInfoSeciton.lstPipe)
                {
                    if (i.strPipeSystemType.Contains("电气") ||
                        i.strPipeSystemType.Contains("强电") ||
                        i.strPipeSystemType.Contains("弱电"))
                    {
                        roomRight.lstPipe.Add(i);
                    }
                    else
                    {
                        roomleft.lstPipe.Add(i);
                    }
                }
            }
            else
            {
                // With no electrical pipe, a single pipe containing "供暖" sends the whole pipe list
                // right, leaving the left half with no pipes.
                if (roomInfoSeciton.lstPipe.Where(x => x.strPipeSystemType.Contains("供暖")).Any())
                {
                    roomRight.lstPipe.AddRange(roomInfoSeciton.lstPipe);
                }
                else
                {
                    // Otherwise only pipes whose type contains "给排水" stay on the left, and every
                    // other pipe, including one with an empty type, goes right.
                    foreach (var i in roomInfoSeciton.lstPipe)
                    {
                        if (!i.strPipeSystemType.Contains("给排水"))
                        {
                            roomRight.lstPipe.Add(i);
                        }
                        else
                        {
                            roomleft.lstPipe.Add(i);
                        }
                    }
                }
            }

            // Index 0 is always the left half and index 1 the right, and both are present even
            // when empty.
            _rooms.Add(roomleft);
            _rooms.Add(roomRight);
            return _rooms;
        }

        /// <summary>
        /// 主管上翻时获取支路管线起始标高值
        /// </summary>
        private double GetPipeStandHeight(double _height, double _pipeheight, double _ductheight, double _trayheight)
        {
            // Subtracts half the pipe height and half the duct height, but the full tray height,
            // from _height. Example: 3000, pipe 100, duct 400, tray 200 gives 3000 - 50 - 200 -
            // 200 = 2550.
            return _height - _pipeheight / 2 - _ductheight / 2 - _trayheight;
        }
        /// <summary>
        /// Same as the numeric GetPipeStandHeight without the tray term. Example: 3000, pipe 100,
        /// duct 400 gives 3000 - 50 - 200 = 2750.
        /// </summary>
        private double GetDuctStandHeight(double _height, double _pipeheight, double _ductheight)
        {
            return _height - _pipeheight / 2 - _ductheight / 2;
        }
        /// <summary>
        /// Returns the largest of four candidates and writes that candidate's system type into
        /// systemtype: tallest pipe plus a, tallest duct plus a, trays whose type contains "弱电"
        /// plus rf, and other trays plus qf. Example: pipe 150 with a 100 gives 250, and a weak
        /// tray of 100 with rf 300 gives 400, so 400 and the tray's type are returned.
        /// </summary>
        private double GetCableTrayStandHeight(RoomInfoSeciton roomInfoSeciton, ref string systemtype)
        {
            double dHeight = 0;

            string _pipesystemtype = "";
            // Each getter is called twice, once to test and once for the value, and the second
            // call writes the same type again. A kind with nothing taller than zero contributes 0
            // and leaves its type empty.
            double _pipelength = GetMaxPipeHeight(roomInfoSeciton.lstPipe, ref _pipesystemtype) > 0 ? GetMaxPipeHeight(roomInfoSeciton.lstPipe, ref _pipesystemtype) + m_matchingValue.a : 0;

            string _ductsystemtype = "";
            double _ductheight = GetDuctHeight(roomInfoSeciton.lstDuct, ref _ductsystemtype) > 0 ? GetDuctHeight(roomInfoSeciton.lstDuct, ref _ductsystemtype) + m_matchingValue.a : 0;

            string _systemtypehight = "";
            // The K getter keeps trays whose type contains "弱电" and takes clearance rf; the R
            // getter below keeps the rest and takes qf.
            double _trayheight = GetCableTray_KHight(roomInfoSeciton.lstCableTray, ref _systemtypehight) > 0 ? GetCableTray_KHight(roomInfoSeciton.lstCableTray, ref _systemtypehight) + m_matchingValue.rf : 0;

            string _systemtypeheight = "";
            double _trayheight_2 = GetCableTray_RHight(roomInfoSeciton.lstCableTray, ref _systemtypeheight) > 0 ? GetCableTray_RHight(roomInfoSeciton.lstCableTray, ref _systemtypeheight) + m_matchingValue.qf : 0;

            // Candidates are keyed by system type, and a kind whose type came back empty is left
            // out, so only kinds that found an element compete.
            Dictionary<string, double> _dictory = new Dictionary<string, double>();
            if (!string.IsNullOrEmpty(_pipesystemtype))
            {
                _dictory.Add(_pipesystemtype, _pipelength);
            }
            if (!string.IsNullOrEmpty(_systemtypehight))
            {
                _dictory.Add(_systemtypehight, _trayheight);
            }

            if (!string.IsNullOrEmpty(_systemtypeheight))
            {
                _dictory.Add(_systemtypeheight, _trayheight_2);
            }

            if (!string.IsNullOrEmpty(_ductsystemtype))
            {
                _dictory.Add(_ductsystemtype, _ductheight);
            }

            // After sorting by value in descending order, the first entry is taken as the largest
            // candidate and supplies both the height and the type.
            _dictory = _dictory.OrderByDescending(x => x.Value).ToDictionary(x => x.Key, x => x.Value);
            dHeight = _dictory.First().Value;
            systemtype = _dictory.First().Key;

            return dHeight;
        }
        /// <summary>
        /// Works like GetCableTrayStandHeight with two differences. The pipe candidate uses
        /// GetPipeHeight, which can exclude pipes by type, and takes clearance rf instead of a.
        /// When no candidate has a type, it returns 0 and leaves systemtype as the caller passed
        /// it.
        /// </summary>
        private double GetPipeStandHeight(RoomInfoSeciton roomInfoSeciton, ref string systemtype)
        {
            double dHeight = 0;

            string pipesystemtype = "";
            // Example: an electrical pipe of 50 with insulation 10 among larger water pipes
            // measures 70, so only 70 + rf competes for the pipes.
            double _pipelength = GetPipeHeight(roomInfoSeciton.lstPipe, ref pipesystemtype) > 0 ? GetPipeHeight(roomInfoSeciton.lstPipe, ref pipesystemtype) + m_matchingValue.rf : 0;

            string _systemtypehight = "";
            double _trayheight = GetCableTray_KHight(roomInfoSeciton.lstCableTray, ref _systemtypehight) > 0 ? GetCableTray_KHight(roomInfoSeciton.lstCableTray, ref _systemtypehight) + m_matchingValue.rf : 0;

            string _systemtypeheight = "";
            double _trayheight_2 = GetCableTray_RHight(roomInfoSeciton.lstCableTray, ref _systemtypeheight) > 0 ? GetCableTray_RHight(roomInfoSeciton.lstCableTray, ref _systemtypeheight) + m_matchingValue.qf : 0;

            string _systemtypesduct = "";
            double _ductlength = GetDuctHeight(roomInfoSeciton.lstDuct, ref _systemtypesduct) > 0 ? GetDuctHeight(roomInfoSeciton.lstDuct, ref _systemtypesduct) + m_matchingValue.a : 0;

            Dictionary<string, double> _dictory = new Dictionary<string, double>();
            if (!string.IsNullOrEmpty(pipesystemtype))
            {
                _dictory.Add(pipesystemtype, _pipelength);
            }
            if (!string.IsNullOrEmpty(_systemtypehight))
            {
                _dictory.Add(_systemtypehight, _trayheight);
            }
            if (!string.IsNullOrEmpty(_systemtypeheight))
            {
                _dictory.Add(_systemtypeheight, _trayheight_2);
            }
            if (!string.IsNullOrEmpty(_systemtypesduct))
            {
                _dictory.Add(_systemtypesduct, _ductlength);
            }
            if (_dictory.Count == 0)
            {
                return dHeight;
            }
            _dictory = _dictory.OrderByDescending(x => x.Value).ToDictionary(x => x.Key, x => x.Value);

            dHeight = _dictory.First().Value;
            systemtype = _dictory.First().Key;
            return dHeight;
        }
        /// <summary>
        /// Measures a pipe as nPipeDimmer plus insulation on both sides and returns the largest
        /// such size among the pipes the type rules let through, writing that pipe's type to
        /// _systemtype. Only a strictly larger size replaces the current one, so the first of equal
        /// pipes wins. With no pipes, or all sizes zero, it returns 0 and leaves _systemtype
        /// unchanged.
        /// </summary>
        private double GetPipeHeight(List<FormPipe> _pipes, ref string _systemtype)
        {
            double dHeight = 0;

            // When any pipe names an electrical category, only those electrical pipes are
            // measured, so other pipes add nothing.
            if (_pipes.Where(x => (x.strPipeSystemType.Contains("电气") || x.strPipeSystemType.Contains("强电") || x.strPipeSystemType.Contains("弱电"))).Any())
            {
                foreach (var pipe in _pipes)
                {
                    if ((pipe.nHeatPreservation * 2 + pipe.nPipeDimmer) > dHeight &&
                       (pipe.strPipeSystemType.Contains("电气") ||
                        pipe.strPipeSystemType.Contains("强电") ||
                        pipe.strPipeSystemType.Contains("弱电")))
                    {
                        dHeight = (pipe.nHeatPreservation * 2 + pipe.nPipeDimmer);
                        _systemtype = pipe.strPipeSystemType;
                    }
                }
            }
            else
            {
                // With no electrical pipe but at least one "供暖" pipe, pipes whose type contains
                // "给排水" are skipped. Example: a 200 "给排水" pipe and a 100 "供暖" pipe give 100.
                if (_pipes.Where(x => x.strPipeSystemType.Contains("供暖")).Any())
                {
                    foreach (FormPipe pipe in _pipes)
                    {
                        if ((pipe.nHeatPreservation * 2 + pipe.nPipeDimmer) > dHeight)
                        {
                            if (!pipe.strPipeSystemType.Contains("给排水"))
                            {
                                dHeight = (pipe.nHeatPreservation * 2 + pipe.nPipeDimmer);
                                _systemtype = pipe.strPipeSystemType;
                            }
                        }
                    }
                }
                else
                {
                    // Without either marker every pipe counts, as in GetMaxPipeHeight.
                    foreach (FormPipe pipe in _pipes)
                    {
                        if ((pipe.nHeatPreservation * 2 + pipe.nPipeDimmer) > dHeight)
                        {
                            dHeight = (pipe.nHeatPreservation * 2 + pipe.nPipeDimmer);
                            _systemtype = pipe.strPipeSystemType;
                        }

                    }
                }
            }

            return dHeight;
        }
        /// <summary>
        /// Measures a duct as nDuctHeight plus insulation on both sides, so a 300-high duct with 25
        /// insulation counts as 350. The largest wins and sets _systemtype.
        /// </summary>
        private double GetDuctHeight(List<FormDuct> _pipes, ref string _systemtype)
        {
            double dHeight = 0;
            foreach (FormDuct pipe in _pipes)
            {
                if ((pipe.nDuctHeight + pipe.nHeatPreservation * 2) > dHeight)
                {
                    dHeight = (pipe.nDuctHeight + pipe.nHeatPreservation * 2);
                    _systemtype = pipe.strDuctSystemType;
                }
            }
            return dHeight;
        }
        /// <summary>
        /// Considers only trays whose type lacks "弱电", using the bare nCableTrayHeight with no
        /// insulation. Together with GetCableTray_KHight it covers every tray.
        /// </summary>
        private double GetCableTray_RHight(List<FormCableTray> _pipes, ref string _systemtype)
        {
            double dHeight = 0;

            foreach (FormCableTray tray in _pipes)
            {
                if (tray.nCableTrayHeight > dHeight && !tray.strCableTraySystemType.Contains("弱电"))
                {
                    dHeight = tray.nCableTrayHeight;
                    _systemtype = tray.strCableTraySystemType;
                }
            }

            return dHeight;
        }
        /// <summary>
        /// Mirror of GetCableTray_RHight for trays whose type contains "弱电".
        /// </summary>
        private double GetCableTray_KHight(List<FormCableTray> _pipes, ref string _systemtype)
        {
            double dHeight = 0;

            foreach (FormCableTray tray in _pipes)
            {
                if (tray.nCableTrayHeight > dHeight && tray.strCableTraySystemType.Contains("弱电"))
                {
                    dHeight = tray.nCableTrayHeight;
                    _systemtype = tray.strCableTraySystemType;
                }
            }

            return dHeight;
        }
        /// <summary>
        /// Takes the largest pipe size over all pipes with no type filtering, unlike GetPipeHeight.
        /// </summary>
        private double GetMaxPipeHeight(List<FormPipe> _pipes, ref string _systemtype)
        {
            double dHeight = 0;

            foreach (FormPipe pipe in _pipes)
            {
                if ((pipe.nPipeDimmer + pipe.nHeatPreservation * 2) > dHeight)
                {
                    dHeight = (pipe.nPipeDimmer + pipe.nHeatPreservation * 2);
                    _systemtype = pipe.strPipeSystemType;
                }
            }
            return dHeight;
        }
        /// <summary>
        /// Returns how many room widths the section's contents need: 1 up to GqDesignWidth, 2 up to
        /// twice it, 3 beyond. The demand is the summed widths with gaps plus a wall allowance.
        /// Example: GqDesignWidth 3000; pipes 100 and 150 with e 50 give 300; one duct 800 gives
        /// 800; a tray 300 with h 100 gives 400; an allowance of 500 brings the total to 2000, so
        /// the result is 1.
        /// </summary>
        private int GetEquipmentTagNumber(RoomInfoSeciton roomInfoSeciton)
        {
            int i = 1;
            double _singPipeHorizontal = 0;

            // The allowance is d + g + b, plus i when both pipes and ducts are present. A room
            // with ducts only and no pipes or trays uses b alone.
            if (roomInfoSeciton.lstPipe.Count > 0 && roomInfoSeciton.lstDuct.Count > 0)
            {
                _singPipeHorizontal = _singPipeHorizontal + m_matchingValue.i;
            }
            double _wallHeght = m_matchingValue.d + m_matchingValue.g + _singPipeHorizontal + m_matchingValue.b;
            if (roomInfoSeciton.lstDuct.Count > 0 && roomInfoSeciton.lstPipe.Count == 0 && roomInfoSeciton.lstCableTray.Count == 0)
            {
                _wallHeght = m_matchingValue.b;
            }

            double _width = 0;
            if (roomInfoSeciton.lstPipe != null && roomInfoSeciton.lstPipe.Count > 0)
            {
                foreach (var pipe in roomInfoSeciton.lstPipe)
                {
                    // Pipe widths here are the bare nPipeDimmer, with no insulation.
                    _width += pipe.nPipeDimmer;
                }

                // n pipes get n - 1 gaps of e, and ducts likewise get n - 1 gaps of j, while trays
                // below get one gap of h per tray.
                _width += roomInfoSeciton.lstPipe.Count > 0 ? (roomInfoSeciton.lstPipe.Count - 1) * m_matchingValue.e : 0;
            }
            if (roomInfoSeciton.lstDuct != null && roomInfoSeciton.lstDuct.Count > 0)
            {
                foreach (var duct in roomInfoSeciton.lstDuct)
                {
                    _width += duct.nDuctDimmerOrWidth;
                }

                _width += roomInfoSeciton.lstDuct.Count > 0 ? (roomInfoSeciton.lstDuct.Count - 1) * m_matchingValue.j : 0;
            }
            if (roomInfoSeciton.lstCableTray != null && roomInfoSeciton.lstCableTray.Count > 0)
            {
                foreach (var tray in roomInfoSeciton.lstCableTray)
                {
                    _width += tray.nCableTrayWidth;
                }

                _width += roomInfoSeciton.lstCableTray.Count * m_matchingValue.h;
            }

            // Exactly twice GqDesignWidth still counts as 2; only a total above it gives 3.
            if ((_width + _wallHeght) > GqDesignWidth && (_width + _wallHeght) <= 2 * GqDesignWidth)
            {
                i = 2;
            }
            else if ((_width + _wallHeght) > 2 * GqDesignWidth)
            {
                i = 3;
            }

            return i;
        }
        #endregion

        #region 事件
        /// <summary>
        /// Applies one edited grid row to the layout settings. The cell in column "名称" supplies the
        /// number and the cell in column "值" names which setting it is. If either is empty, a
        /// message is shown and nothing changes.
        /// </summary>
        private void DgvSection_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            string cellValue = Convert.ToString(dgvLines.Rows[e.RowIndex].Cells["名称"].Value);
            string head = Convert.ToString(dgvLines.Rows[e.RowIndex].Cells["值"].Value);
            if (string.IsNullOrEmpty(cellValue) || string.IsNullOrEmpty(head))
            {
                MessageBox.Show("请输入可用值");
                return;
            }

            try
            {
                // A room height edit only stores GqDesignHeight and returns before UpdateTagList,
                // so nothing is redrawn for it.
                if (head == "房间标高(米)")
                {
                    GqDesignHeight = Convert.ToDouble(cellValue);
                    return;
                }

                if (head == "房间大小(米)")
                {
                    GqDesignWidth = Convert.ToDouble(cellValue);
                    // A new room size changes the drawing TdDrawingZoom, so the layout is rebuilt below.
                    TdDrawingZoom = xs();
                }
                else
                {
                    Type _layoutLocationType = m_matchingValue.GetType();
                    // Any other name is matched to a m_matchingValue property by reflection. An unknown
                    // name or a non-integer value throws, and the catch shows the message.
                    PropertyInfo propertyInfo = _layoutLocationType.GetProperty(head);
                    propertyInfo.SetValue(m_matchingValue, Convert.ToInt32(cellValue), null);
                }


                // Reached after a room width or reflected setting change, and rebuilds with an
                // empty equipment list.
                UpdateTagList(new List<EquipmentInfo>());
            }
            catch (Exception)
            {
                // Conversion failures in any branch, including the room height, end here with the
                // same message and leave the old value in place.
                MessageBox.Show("请输入可用值");
            }


        }

        /// <summary>
        /// Returns the current section's location rounded to whole pixels with Convert.ToInt32, or
        /// (0, 0) when no section is current, as the anchor for zooming.
        /// </summary>
        private Point GetSectionLocation()
        {
            Point _point = new Point(0, 0);

            if (designPanel._DrawInfoOperator.CurrentSection != null)
            {
                var _po = designPanel._DrawInfoOperator.CurrentSection.Location;
                _point = new Point(Convert.ToInt32(_po.X), Convert.ToInt32(_po.Y));

            }

            return _point;
        }

        /// <summary>
        /// Zoom out and zoom in pass steps of -0.1 and +0.1 to OnScaling about the current section,
        /// or about (0, 0) when none is current.
        /// </summary>
        private void BtnZoomOut_Click(object sender, EventArgs e)
        {
            designPanel.OnScaling(-0.1, GetSectionLocation());

        }

        private void BtnZoomIn_Click(object sender, EventArgs e)
        {
            designPanel.OnScaling(0.1, GetSectionLocation());
        }


        /// <summary>
        /// Starts a pick. A new FrmTag replaces DrawTag each time, and only OK switches the panel
        /// to a cross cursor and picking mode. Cancel still leaves DrawTag pointing at the
        /// cancelled dialog.
        /// </summary>
        private void pickButton_Click(object sender, EventArgs e)
        {
            DrawTag = new FrmTag();

            if (DrawTag.ShowDialog() == DialogResult.OK)
            {
                designPanel.Cursor = System.Windows.Forms.Cursors.Cross;

                onPickPoint();

            }
        }

        /// <summary>
        /// Turns on picking in designPanel. The result is always true, and pickButton_Click ignores
        /// it.
        /// </summary>
        private bool onPickPoint()
        {

            designPanel.isPick = true;

            return true;
        }
        /// <summary>
        /// Handles the end of a pick, given the sections under each end, either of which may be
        /// null. With DrawTag's checkbox ticked, the height typed in textBox1 is applied: two
        /// sections go to LeadOutSectionFromSection, and one goes to SectionChange with the other
        /// end's point. Unticked, leaders are drawn instead. Any exception, such as non-numeric
        /// text in textBox1, is swallowed and skips the cursor reset.
        /// </summary>
        private void OnPickEvent(RenvoRa.Section.AIPathSection.AIPathBaseSection firstsection, RenvoRa.Section.AIPathSection.AIPathBaseSection lastsection, PointF firstPoint, PointF lastPoint)
        {
            try
            {
                if (DrawTag != null && DrawTag.checkBox1.Checked)
                {
                    if (firstsection != null && lastsection != null)
                    {
                        LeadOutSectionFromSection(firstsection, lastsection, Convert.ToDouble(DrawTag.textBox1.Text));


                    }
                    else if (firstsection != null || lastsection != null)
                    {
                        AIPathBaseSection aIPathBaseSection = null;
                        PointF dpoint = new PointF();
                        // With one section, the point from the opposite end is used, so the pick
                        // may start or end on empty space.
                        if (firstsection != null)
                        {
                            aIPathBaseSection = firstsection;
                            dpoint = lastPoint;
                        }
                        else
                        {
                            aIPathBaseSection = lastsection;
                            dpoint = firstPoint;
                        }

                        SectionChange(aIPathBaseSection, dpoint, Convert.ToDouble((DrawTag.textBox1.Text)));

                    }
                    else
                    {
                        // Picking no section returns before the cursor reset at the end, so the
                        // cross cursor stays.
                        return;
                    }
                }
                else if (firstsection != null && lastsection != null)
                {
                    // Each offset is the section's horizontal half extent: half the width or
                    // WDiameter, plus HeatPreservation for ducts and pipes. Example: a
                    // RecDuctSection 400 wide with 25 insulation gives 225.
                    double _firstOffSet = 0;
                    double _lastOffset = 0;

                    if (firstsection is RectangleBaseSection)
                    {
                        if (firstsection is RecDuctSection _duct)
                        {
                            _firstOffSet = _duct.width / 2f + _duct.HeatPreservation;
                        }
                        else
                        {
                            _firstOffSet = ((RectangleBaseSection)firstsection).width / 2f;
                        }
                    }
                    else if (firstsection is PipeSection _pipesection)
                    {
                        _firstOffSet = _pipesection.WDiameter / 2f + _pipesection.HeatPreservation;
                    }
                    else
                    {
                        _firstOffSet = ((CircleBaseSection)firstsection).WDiameter / 2f;
                    }

                    if (lastsection is RectangleBaseSection)
                    {
                        if (lastsection is RecDuctSection _duct)
                        {
                            _lastOffset = _duct.width / 2f + _duct.HeatPreservation;
                        }
                        else
                        {
                            _lastOffset = ((RectangleBaseSection)lastsection).width / 2f;
                        }
                    }
                    else if (lastsection is PipeSection _pipesection)
                    {
                        _lastOffset = _pipesection.WDiameter / 2f + _pipesection.HeatPreservation;
                    }
                    else
                    {
                        _lastOffset = ((CircleBaseSection)lastsection).WDiameter / 2f;
                    }
                    string systemtype = "";
                    // The final argument is the last section's X location; the systemtype written
                    // back is not used here.
                    CreateLeaderBetweenSections(firstsection, lastsection, 0, _firstOffSet, _lastOffset, ref systemtype, lastsection.Location.X);
                }
                else if (firstsection != null || lastsection != null)
                {
                    // When only one end hit a section, the leader runs from that section to the
                    // other end's point, using the same horizontal half extent as above.
                    AIPathBaseSection aIPathBaseSection = null;
                    PointF dpoint = new PointF();
                    if (firstsection != null)
                    {
                        aIPathBaseSection = firstsection;
                        dpoint = lastPoint;
                    }
                    else
                    {
                        aIPathBaseSection = lastsection;
                        dpoint = firstPoint;
                    }
                    double _Offset = 0;
                    if (aIPathBaseSection is RectangleBaseSection)
                    {
                        if (aIPathBaseSection is RecDuctSection _duct)
                        {
                            _Offset = _duct.width / 2f + _duct.HeatPreservation;
                        }
                        else
                        {
                            _Offset = ((RectangleBaseSection)aIPathBaseSection).width / 2f;
                        }
                    }
                    else if (aIPathBaseSection is PipeSection _pipesection)
                    {
                        _Offset = _pipesection.WDiameter / 2f + _pipesection.HeatPreservation;
                    }
                    else
                    {
                        _Offset = ((CircleBaseSection)aIPathBaseSection).WDiameter / 2f;
                    }

                    string systemtype = "";
                    CreateLeaderFromPoint(dpoint, aIPathBaseSection, _Offset, ref systemtype, aIPathBaseSection.Location.X);

                }

                // Returns to the default cursor once a pick has been handled, ending the cross
                // cursor set in pickButton_Click.
                if (designPanel.Cursor != System.Windows.Forms.Cursors.Default)
                {
                    designPanel.Cursor = System.Windows.Forms.Cursors.Default;
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Moves the picked section so it sits dHeight, in layout units, from a level or wall
        /// chosen by where _dpoint lies, then tags it. _firstOffSet is the vertical half extent
        /// (height or HDiameter) and _lastOffset the horizontal one (width or WDiameter), each plus
        /// HeatPreservation for ducts and pipes.
        /// </summary>
        private void SectionChange(AIPathBaseSection aIPathBaseSection, PointF _dpoint, double dHeight)
        {
            double _firstOffSet = 0;
            double _lastOffset = 0;

            // Example: a RecDuctSection 300 high and 500 wide with insulation 20 gives offsets of
            // 170 and 270.
            if (aIPathBaseSection is RectangleBaseSection)
            {
                if (aIPathBaseSection is RecDuctSection _duct)
                {
                    _firstOffSet = _duct.height / 2f + _duct.HeatPreservation;
                }
                else
                {
                    _firstOffSet = ((RectangleBaseSection)aIPathBaseSection).height / 2f;
                }
            }
            else
            {
                if (aIPathBaseSection is PipeSection _pipesection)
                {
                    _firstOffSet = _pipesection.HDiameter / 2f + _pipesection.HeatPreservation;
                }
                else
                {
                    _firstOffSet = ((CircleBaseSection)aIPathBaseSection).HDiameter / 2f;
                }
            }

            if (aIPathBaseSection is RectangleBaseSection)
            {
                if (aIPathBaseSection is RecDuctSection _duct)
                {
                    _lastOffset = _duct.width / 2f + _duct.HeatPreservation;
                }
                else
                {
                    _lastOffset = ((RectangleBaseSection)aIPathBaseSection).width / 2f;
                }
            }
            else
            {
                if (aIPathBaseSection is PipeSection _pipesection)
                {
                    _lastOffset = _pipesection.WDiameter / 2f + _pipesection.HeatPreservation;
                }
                else
                {
                    _lastOffset = ((CircleBaseSection)aIPathBaseSection).WDiameter / 2f;
                }
            }
            TagSection tagSection = null;
            // A point with a smaller Y than the section's near edge moves sections vertically; any
            // other point moves this section horizontally toward a wall.
            if (_dpoint.Y < (aIPathBaseSection.Location.Y - _firstOffSet))
            {
                // A section whose Y is above FirstLevel is handled as second level: only
                // second-level sections move, and only their tags are removed.
                if (aIPathBaseSection.Location.Y > BaseSection.FirstLevel)
                {
                    // Target centre sits dHeight above the first level, plus half of m_matchingValue.c,
                    // scaled to the drawing, plus the section's half height. Example: FirstLevel
                    // 100, c 200, dHeight 300, TdDrawingZoom 0.5, offset 25 gives 100 + 400 * 0.5 + 25 =
                    // 325.
                    double _secondLine = BaseSection.FirstLevel + (m_matchingValue.c / 2 + dHeight) * TdDrawingZoom + _firstOffSet;

                    // The distance is how far the section's centre must travel to land on
                    // _secondLine, and it is passed to MoveSecondLevelSection as a Y shift.
                    double fdiscanceHeight = _secondLine - aIPathBaseSection.Location.Y;
                    designPanel._DrawInfoOperator.MoveSecondLevelSection(0, fdiscanceHeight);
                    designPanel._DrawInfoOperator.DeleteSecondLevelTagSection();

                    // Tag endpoints are divided by the TdDrawingZoom to turn drawing units back into
                    // layout units. The tag runs from half of c above the first level down to the
                    // section's near edge.
                    tagSection = SetTag(aIPathBaseSection.Location.X / TdDrawingZoom,
                                    (BaseSection.FirstLevel) / TdDrawingZoom + m_matchingValue.c / 2,
                                    aIPathBaseSection.Location.X / TdDrawingZoom,
                                    (aIPathBaseSection.Location.Y - _firstOffSet) / TdDrawingZoom);
                    // SecondLevel follows the same shift, while FirstLevel is left as it was.
                    BaseSection.SecondLevel = BaseSection.SecondLevel + fdiscanceHeight;

                    // The new tag's TagGuid is stored on the section, linking the two.
                    aIPathBaseSection.tagGuids.Add(tagSection.TagGuid);

                }
                else
                {
                    // Here the target is measured from zero rather than from FirstLevel, and all
                    // sections move. Example: dHeight 300, TdDrawingZoom 0.5 and offset 25 give
                    // 175; a section at Y 100 moves by 75, and both levels rise by 75.
                    double _secondLine = dHeight * TdDrawingZoom + _firstOffSet;

                    double fdiscanceHeight = _secondLine - aIPathBaseSection.Location.Y;
                    designPanel._DrawInfoOperator.MoveAllSection(0, fdiscanceHeight);
                    designPanel._DrawInfoOperator.DeleteAllTagSection();

                    tagSection = SetTag(aIPathBaseSection.Location.X / TdDrawingZoom,
                                    (0) / TdDrawingZoom,
                                    aIPathBaseSection.Location.X / TdDrawingZoom,
                                    (aIPathBaseSection.Location.Y - _firstOffSet) / TdDrawingZoom);
                    // Both levels shift, because every section moved by the same distance.
                    BaseSection.FirstLevel = BaseSection.FirstLevel + fdiscanceHeight;
                    BaseSection.SecondLevel = BaseSection.SecondLevel + fdiscanceHeight;

                    aIPathBaseSection.tagGuids.Add(tagSection.TagGuid);

                }
            }
            else
            {
                double _xdicanceHeight = 0;
                // The X before the move is kept and passed to CreateSideLeaderFromPoint after the
                // move.
                var _x = aIPathBaseSection.Location.X;

                // A point to the left measures from the left wall at zero. Otherwise it measures
                // back from the right wall at GqDesignWidth times the TdDrawingZoom. Example: GqDesignWidth 4,
                // TdDrawingZoom 100, dHeight 0.5, half width 20 puts the centre at 400 - (50 + 20) = 330.
                if (_dpoint.X < aIPathBaseSection.Location.X)
                {
                    _xdicanceHeight = dHeight * TdDrawingZoom + _lastOffset;
                }
                else
                {
                    _xdicanceHeight = GqDesignWidth * TdDrawingZoom - (dHeight * TdDrawingZoom + _lastOffset);
                }

                double fxdiscanceHeight = _xdicanceHeight - aIPathBaseSection.Location.X;
                // Only this section moves sideways, by the difference between its target centre
                // and its current X, and EndMove follows right after.
                designPanel._DrawInfoOperator.MoveSection(aIPathBaseSection, fxdiscanceHeight, 0);
                aIPathBaseSection.EndMove();

                string systemtype = "";
                CreateSideLeaderFromPoint(_dpoint, aIPathBaseSection, aIPathBaseSection.Location.Y, _x, _lastOffset, ref systemtype);

            }
        }
        #endregion
    }
}
