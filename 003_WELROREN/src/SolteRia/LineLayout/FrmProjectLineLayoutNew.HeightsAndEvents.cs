/*
 * Sizes and arranges the services of one cross-section for the line-layout form, and handles its
 * grid and canvas events. seprarteRoom divides a section's ducts, pipes and cable trays between
 * two rooms. The stand-height methods and GetLJ then reduce each room to a tallest-group height
 * with its system type, and to a layer count of 1 to 3. They use the spacings held in
 * _layoutLoaction and the shared passageWidth. Editing the grid writes frameHeight, passageWidth
 * or a _layoutLoaction property. Tagging starts in btn_choosePipe_Click, which stores a FrmTag and
 * sets designPanel.isPick; the panel's draw-completed event then creates, reuses or places tags,
 * shifting sections and the BaseSection level values by showScale.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using WELROREN.DataModel;
using WELROREN.Command.FormCmd;
using LJ.PluginRevitAPI;
using RenvoRa;
using RenvoRa.Section;
using RenvoRa.Section.AIPathSection;
using System.Linq;
using static System.Windows.Forms.VisualStyles.VisualStyleElement;
using System.Reflection;

namespace SolteRia.LineLayout
{
    public partial class FrmProjectLineLayoutNew : Form
    {

        /// <summary>
        /// Splits one section's services into two rooms and always returns exactly two, room_1
        /// first. Ducts fill room_1 while the running width stays under passageWidth. Cable trays
        /// always go to room_2. Pipes are split by system type.
        /// </summary>
        private List<WELROREN.DataModel.RoomInfoSeciton> seprarteRoom(WELROREN.DataModel.RoomInfoSeciton r)
        {
            List<WELROREN.DataModel.RoomInfoSeciton> result = new List<WELROREN.DataModel.RoomInfoSeciton>();
            WELROREN.DataModel.RoomInfoSeciton room_1 = new WELROREN.DataModel.RoomInfoSeciton();
            WELROREN.DataModel.RoomInfoSeciton room_2 = new WELROREN.DataModel.RoomInfoSeciton();
            room_1.init();
            room_2.init();

            // The running width starts at one DuctInterval, and each duct adds its width plus
            // another interval. A duct stays in room_1 only while the total is strictly under
            // passageWidth. Example: interval 100, passageWidth 1000, ducts 300 then 400. The
            // first gives 500 and stays in room_1; the second gives 1000 and goes to room_2. The
            // total also counts ducts already sent to room_2.
            double DuctLayoutDimension = _layoutLoaction.DuctInterval;
            foreach (FormDuct duct in r.lstDuct)
            {
                DuctLayoutDimension += duct.nDuctDimmerOrWidth + _layoutLoaction.DuctInterval;
                if (passageWidth > DuctLayoutDimension)
                {
                    room_1.lstDuct.Add(duct);
                }
                else
                {
                    room_2.lstDuct.Add(duct);
                }
            }
            // Every cable tray is copied to room_2 whatever its type, so room_1 never holds a
            // tray.
            room_2.lstCableTray.AddRange(r.lstCableTray);
            // An exact "CPRR" type anywhere in the section selects this rule. Pipes whose type
            // contains "CPR" or "CPS" go to room_2, and every other pipe goes to room_1.
            if (r.lstPipe.Where(x => x.strPipeSystemType == "CPRR").Any())
            {
                foreach (FormPipe pipe in r.lstPipe)
                {
                    if ((pipe.strPipeSystemType.Contains("CPR")
                        || pipe.strPipeSystemType.Contains("CPS"))
                        || pipe.strPipeSystemType.Contains("CPRJ"))
                    {
                        room_2.lstPipe.Add(pipe);
                    }
                    else
                    {
                        room_1.lstPipe.Add(pipe);
                    }
                }
            }
            else
            {
                // Without "CPRR", an exact "PDRK" type sends every pipe to room_2. Otherwise only
                // pipes whose type contains "CPRk" stay in room_1, and string.Contains matches
                // that case-sensitively.
                if (r.lstPipe.Where(x => x.strPipeSystemType == "PDRK").Any())
                {
                    room_2.lstPipe.AddRange(r.lstPipe);
                }
                else
                {
                    foreach (FormPipe pipe in r.lstPipe)
                    {
                        if (!pipe.strPipeSystemType.Contains("CPRk"))
                        {
                            room_2.lstPipe.Add(pipe);
                        }
                        else
                        {
                            room_1.lstPipe.Add(pipe);
                        }
                    }
                }
            }

            result.Add(room_1);
            result.Add(room_2);
            return result;
        }

        /// <summary>
        /// Subtracts half of lay, half of pipeheight and the whole of cableheight from roomheight.
        /// Example: 3000, 200, 100 and 150 give 3000 - 100 - 50 - 150 = 2700.
        /// </summary>
        private double GetPercent(double roomheight,double lay, double pipeheight, double cableheight)
        {
            return  roomheight - lay/2- pipeheight/2- cableheight;
        }

        /// <summary>
        /// Takes half of pipeheight and half of cableheight from roomheight. Example: 3000, 100 and
        /// 150 give 3000 - 50 - 75 = 2875.
        /// </summary>
        private double TopLocation(double roomheight, double pipeheight, double cableheight)
        {
            return  roomheight - pipeheight / 2 - cableheight/2;
        }


        /// <summary>
        /// Finds the tallest of four groups in a room: pipes, "BYT" cable trays, other cable trays
        /// and ducts, each with its own spacing added. It returns that height and writes the
        /// winning group's system type into str. Groups are keyed by the type string of their
        /// tallest member, so two groups reporting the same type make Dictionary.Add throw
        /// ArgumentException. On equal heights the group added earlier wins, since
        /// OrderByDescending keeps input order for ties.
        /// </summary>
        private double GetCableTrayStandHeight(RoomInfoSeciton room, ref string str)
        {
            double max = 0;
            string str1 = "";
            // Here pipes are measured over all system types by outside width. GetPipeStandHeight instead
            // filters by type through GetMaxHeightPipe. Each nonzero maximum gets its layer
            // spacing added, and an empty group contributes nothing.
            double pipeMax = GetMaxWidthPipe(room.lstPipe, ref str1)>0?GetMaxWidthPipe(room.lstPipe, ref str1)+_layoutLoaction.LayerInterval:0;
            string str3 = "";
            double ductMax = GetMaxHeightDuct(room.lstDuct, ref str3) > 0 ? GetMaxHeightDuct(room.lstDuct, ref str3) + _layoutLoaction.LayerInterval : 0;
            string str2 = "";
            double cableTrayMax = GetMaxHeightCabletray(room.lstCableTray, ref str2) > 0 ? GetMaxHeightCabletray(room.lstCableTray, ref str2) + _layoutLoaction.CableLayerInterval : 0;
            string str4 = "";
            double multiMax = GetMaxHeightMultiCabletray(room.lstCableTray, ref str4) > 0 ? GetMaxHeightMultiCabletray(room.lstCableTray, ref str4) + _layoutLoaction.MultiCableInterval: 0;
            Dictionary<string, double> Dic = new Dictionary<string, double>();
            if (!string.IsNullOrEmpty(str1))
            {
                Dic.Add(str1, pipeMax);
            }
      
            if (!string.IsNullOrEmpty(str2))
            {
                Dic.Add(str2, cableTrayMax);
            }
            if (!string.IsNullOrEmpty(str4))
            {
                Dic.Add(str4, multiMax);
            }
            if (!string.IsNullOrEmpty(str3))
            {
                Dic.Add(str3, ductMax);
            }

            Dic = Dic.OrderByDescending(p => p.Value).ToDictionary(p => p.Key, o => o.Value);
            // If every list is empty, Dic is empty and First() throws InvalidOperationException.
            // GetPipeStandHeight returns 0 in that case instead.
            max = Dic.First().Value;
            str = Dic.First().Key;
            return max;
        }

        /// <summary>
        /// Makes the same choice as GetCableTrayStandHeight, but pipes are counted only through the
        /// type filters of GetMaxHeightPipe. With nothing of nonzero height, str stays as the
        /// caller passed it. Example: a tallest pipe of 150 with CableLayerInterval 50 gives 200.
        /// Ducts of 180 with LayerInterval 30 give 210, so the method returns 210 with the duct's
        /// type.
        /// </summary>
        private double GetPipeStandHeight(RoomInfoSeciton room, ref string str)
        {
            double max = 0;
            string str1 = "";
            // Pipes here get CableLayerInterval added, not LayerInterval as in GetCableTrayStandHeight.
            double pipeMax = GetMaxHeightPipe(room.lstPipe, ref str1) > 0 ? GetMaxHeightPipe(room.lstPipe, ref str1) + _layoutLoaction.CableLayerInterval : 0;
            string str2 = "";
            double cableTrayMax = GetMaxHeightCabletray(room.lstCableTray, ref str2) > 0 ? GetMaxHeightCabletray(room.lstCableTray, ref str2) + _layoutLoaction.CableLayerInterval : 0;
            string str3 = "";
            double multiMax = GetMaxHeightMultiCabletray(room.lstCableTray, ref str3) > 0 ? GetMaxHeightMultiCabletray(room.lstCableTray, ref str3) + _layoutLoaction.MultiCableInterval : 0;
            string str4 = "";
            double ductMax = GetMaxHeightDuct(room.lstDuct, ref str4) > 0 ? GetMaxHeightDuct(room.lstDuct, ref str4) + _layoutLoaction.LayerInterval : 0;
            Dictionary<string, double> Dic = new Dictionary<string, double>();
            if (!string.IsNullOrEmpty(str1))
            {
                Dic.Add(str1, pipeMax);
            }

            if (!string.IsNullOrEmpty(str2))
            {
                Dic.Add(str2, cableTrayMax);
            }
            if (!string.IsNullOrEmpty(str3))
            {
                Dic.Add(str3, multiMax);
            }
            if (!string.IsNullOrEmpty(str4))
            {
                Dic.Add(str4, ductMax);
            }
            if (Dic.Count == 0)
            {
                return max;
            }
            Dic = Dic.OrderByDescending(p => p.Value).ToDictionary(p => p.Key, o => o.Value);
            max = Dic.First().Value;
            str = Dic.First().Key;
            return max;
        }


        /// <summary>
        /// Measures each pipe as nPipeDimmer plus insulation on both sides and keeps the largest,
        /// setting str to that pipe's type. Which pipes count depends on the exact types present.
        /// With any "PDRK", only types containing "CPR" or "CPS" count; else with any "CPR", every
        /// type not containing "CPRk" counts; else every pipe counts. Example: diameter 100 with
        /// insulation 25 measures 150. The strict &gt; keeps the first of equal maxima. With no
        /// qualifying pipe it returns 0 and leaves str untouched.
        /// </summary>
        private double GetMaxHeightPipe(List<FormPipe> lstPipe, ref string str)
        {
            double max = 0;
          
            if (lstPipe.Where(x => x.strPipeSystemType == "PDRK").Any())
            {
                foreach (var pipe in lstPipe)
                {
                    if (pipe.nPipeDimmer + pipe.nHeatPreservation * 2 > max&&((pipe.strPipeSystemType.Contains("CPR")
                        || pipe.strPipeSystemType.Contains("CPS")) || pipe.strPipeSystemType.Contains("CPRJ")))
                    {
                        max = pipe.nPipeDimmer + pipe.nHeatPreservation * 2;
                        str = pipe.strPipeSystemType;
                    }
                }
            }
            else
            {
                if (lstPipe.Where(x => x.strPipeSystemType == "CPR").Any())
                {
                    foreach (var pipe in lstPipe)
                    {
                        if (pipe.nPipeDimmer + pipe.nHeatPreservation * 2 > max && !pipe.strPipeSystemType.Contains("CPRk"))
                        {
                            max = pipe.nPipeDimmer + pipe.nHeatPreservation*2;
                            str = pipe.strPipeSystemType;
                        }
                    }
                }
                else
                {
                    foreach (var pipe in lstPipe)
                    {
                        if (pipe.nPipeDimmer + pipe.nHeatPreservation * 2 > max)
                        {
                            max = pipe.nPipeDimmer + pipe.nHeatPreservation * 2;
                            str = pipe.strPipeSystemType;
                        }
                    }
                }
            }
            return max;
        }

        /// <summary>
        /// A duct's height includes insulation on top and bottom, so height 400 with insulation 50
        /// measures 500. As in the other max helpers, str changes only when a duct exceeds the
        /// running maximum, which starts at 0.
        /// </summary>
        private double GetMaxHeightDuct(List<FormDuct> lstDuct, ref string str )
        {
            double max = 0;
            foreach (var duct in lstDuct)
            {
                if (duct.nDuctHeight + duct.nHeatPreservation * 2 > max)
                {
                    max = duct.nDuctHeight + duct.nHeatPreservation * 2;
                    str = duct.strDuctSystemType;
                }
            }
            return max;
        }

        /// <summary>
        /// Counts only trays whose type contains "BYT", and GetMaxHeightMultiCabletray counts the
        /// rest, so each tray falls in exactly one of the two. Tray heights are taken as they are,
        /// with no insulation added.
        /// </summary>
        private double GetMaxHeightCabletray(List<FormCableTray> lstCableTray,  ref string str )
        {
            double max = 0;
            foreach (var cableTray in lstCableTray)
            {
                if (cableTray.nCableTrayHeight > max && cableTray.strCableTraySystemType.Contains("BYT"))
                {
                    max = cableTray.nCableTrayHeight;
                    str = cableTray.strCableTraySystemType;
                }
            }
            return max;
        }

        /// <summary>
        /// Takes the trays whose type does not contain "BYT", the complement of
        /// GetMaxHeightCabletray, and returns 0 with str unchanged when there are none.
        /// </summary>
        private double GetMaxHeightMultiCabletray(List<FormCableTray> lstCableTray,  ref string str )
        {
            double max = 0;
            foreach (var cableTray in lstCableTray)
            {
                if (cableTray.nCableTrayHeight > max && !cableTray.strCableTraySystemType.Contains("BYT"))
                {
                    max = cableTray.nCableTrayHeight;
                    str = cableTray.strCableTraySystemType;
                }
            }
            return max;
        }


        /// <summary>
        /// Uses the same outside measure as GetMaxHeightPipe, diameter plus twice the insulation,
        /// but over every pipe with no type filter.
        /// </summary>
        private double GetMaxWidthPipe(List<FormPipe> lstPipe,ref string str  )
        {
            double max = 0;
            foreach (var pipe in lstPipe)
            {
                if (pipe.nPipeDimmer + pipe.nHeatPreservation * 2 > max)
                {
                    max = pipe.nPipeDimmer + pipe.nHeatPreservation * 2;
                    str = pipe.strPipeSystemType;
                }
            }
            return max;
        }

        /// <summary>
        /// Estimates layers as 1, 2 or 3, never more. Needed space is width plus heighorigin. At or
        /// under passageWidth it is 1 layer, at or under twice that it is 2, and above that it is 3.
        /// Example: limit 2000 and a total of 3500 give 2.
        /// </summary>
        private int GetLJ(RoomInfoSeciton room)
        {
            int result = 1;
            double spaceheight = 0;
            // The extra spaceheight is added only when the room holds both pipes and ducts.
            if (room.lstPipe.Count>0 &&room.lstDuct.Count>0)
            {
                spaceheight += _layoutLoaction.spaceheight;
            }
            // heighorigin adds both column allowances, that optional gap and Heightorigin. A room
            // holding only ducts drops all of these except Heightorigin.
            double heighorigin = _layoutLoaction.PlumbColumn + _layoutLoaction.DuctColumn + spaceheight + _layoutLoaction.Heightorigin;
            if (room.lstDuct.Count > 0 && room.lstPipe.Count == 0&&room.lstCableTray.Count==0)
            {
                heighorigin = _layoutLoaction.Heightorigin;
            }

            // Width sums bare sizes without insulation. Pipes and ducts get one interval between
            // neighbours (count - 1), while cable trays get one interval per tray. Example: pipes
            // of 100 and 150 with PipeInterval 50 add 300. Two trays of 200 with CableInterval 100
            // add 600.
            double width = 0;
            if (room.lstPipe!=null)
            {
                if (room.lstPipe.Count>0)
                {
                    foreach (var pipe in room.lstPipe)
                    {
                        width += pipe.nPipeDimmer;
                    }
                    width += room.lstPipe.Count > 0 ? (room.lstPipe.Count - 1) * _layoutLoaction.PipeInterval : 0;
                }
            }

            if (room.lstDuct != null)
            {
                if (room.lstDuct.Count > 0)
                {
                    foreach (var room_1 in room.lstDuct)
                    {
                        width += room_1.nDuctDimmerOrWidth;
                    }
                    width += room.lstDuct.Count > 0 ? (room.lstDuct.Count - 1) * _layoutLoaction.DuctInterval : 0;
                }
            }
            if (room.lstCableTray != null)
            {
                if (room.lstCableTray.Count > 0)
                {
                    foreach (var cableTray in room.lstCableTray)
                    {
                        width += cableTray.nCableTrayWidth;
                    }
                    width += room.lstCableTray.Count * _layoutLoaction.CableInterval;
                }
            }
            if (((width + heighorigin) > passageWidth) && (width + heighorigin) <= passageWidth * 2)
            {
                result = 2;
            }
            else if ((width + heighorigin) > passageWidth * 2)
            {
                result = 3;
            }
            return result;
        }

        /// <summary>
        /// Reads the edited row as a key in Column4 and a value in Column3. Both must be non-empty;
        /// otherwise the prompt box is shown and nothing changes.
        /// </summary>
        private void dataGrid_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
 
            string str = Convert.ToString(dataGridView1.Rows[e.RowIndex].Cells["Column3"].Value);
            string str2 = Convert.ToString(dataGridView1.Rows[e.RowIndex].Cells["Column4"].Value);
            if (!string.IsNullOrEmpty(str)&&!string.IsNullOrEmpty(str2))
            {
                try
                {
                    // A "BYT" key only stores frameHeight and returns before
                    // frmProjectLineLayoutNew_e is called.
                    if (str2 == "BYT")
                    {
                        frameHeight = Convert.ToDouble(str);
                        return;
                    }
                    if (str2!= "BHX")
                    {
                        // Any other key names an int property of _layoutLoaction. A missing name, a
                        // non-int property or non-integer text throws and lands in the catch.
                        Type type = _layoutLoaction.GetType();
                        PropertyInfo pro = type.GetProperty(str2);
                        pro.SetValue(_layoutLoaction, Convert.ToInt32(str), null);
                    }
                    else
                    {
                        // A "BHX" key sets passageWidth as a double and recomputes showScale from
                        // EachHeight right away, so the call below sees both new values.
                        passageWidth = Convert.ToDouble(str);
                        showScale = EachHeight(); 
                    }

                    frmProjectLineLayoutNew_e(true);
                }
                catch (Exception ex)
                {

                    // Any exception from the conversions, the reflection calls or the follow-up
                    // calls shows the same prompt as empty input.
                    MessageBox.Show("请输入一个区域和可用宽度");
                }
            }
            else
            {
                MessageBox.Show("请输入一个区域和可用宽度");
            }
        

        
        }

        /// <summary>
        /// Returns the current section's location rounded to whole units, or (0, 0) when there is
        /// no current section. The zoom buttons use it as the centre of scaling.
        /// </summary>
        private Point getPoint()
        {

            Point point = new Point(0, 0);
            if (designPanel._DrawInfoOperator.CurrentSection != null)
            {
                PointF pointSource = designPanel._DrawInfoOperator.CurrentSection.Location;
                point = new Point(Convert.ToInt32(pointSource.X), Convert.ToInt32(pointSource.Y));
            }
            return point;
        }

        private void CmdScaleCut_Click(object sender, EventArgs e)
        {
            // Each click scales by a fixed step of 0.1, negative here and positive in
            // CmdScaleBig_Click.
            designPanel.OnScaling(-0.1, getPoint());
        }

        private void CmdScaleBig_Click(object sender, EventArgs e)
        {
            designPanel.OnScaling(0.1, getPoint());
        }


        private void btn_choosePipe_Click(object sender, EventArgs e)
        {
            // The dialog is kept in frmTag because the draw-completed handler later reads its
            // checkbox and textBox1.
            frmTag = new FrmTag();
            // Picking starts only when the dialog returns OK. Cancelling leaves the cursor and
            // isPick unchanged, though frmTag has already been replaced.
            if (frmTag.ShowDialog() == DialogResult.OK)
            {
                designPanel.Cursor = Cursors.Cross;
                onPickPoint();
            }
        }

        /// <summary>
        /// Sets designPanel.isPick and always returns true.
        /// </summary>
        private bool onPickPoint()
        {
            designPanel.isPick = true;
            return true;

        }

        /// <summary>
        /// Handles the panel's draw-completed event, which gives a source and a target end; either
        /// end may have no section. With frmTag checked, textBox1 supplies the text offset. Two
        /// sections reuse a tag through UseOldTag, one section gets a new tag toward the other
        /// end's point, and no section ends the handler before the cursor reset.
        /// </summary>
        private void DesignPanel_OnObjectDrawCompleted(AIPathBaseSection sectionSource, AIPathBaseSection sectionTarget, PointF pointSource, PointF pointTarget)
        {
            try
            {
                if (frmTag != null&& frmTag.checkBox1.Checked)
                {
                    if (sectionSource!=null&&sectionTarget!=null)
                    {
                        UseOldTag(sectionSource, sectionTarget, Convert.ToDouble(frmTag.textBox1.Text));
                    }
                    else if (sectionSource == null && sectionTarget == null)
                    {
                        return;
                    }
                    else
                    {
                        AIPathBaseSection section = null;
                        PointF pointf = new PointF();
                        if (sectionSource!=null)
                        {
                            section = sectionSource;
                            pointf = pointTarget;
                        }
                        else
                        {
                            section = sectionTarget;
                            pointf = pointSource;
                        }
                        CreateNewTag(section, pointf, Convert.ToDouble(frmTag.textBox1.Text));
                    }
                }
                else
                {
                  
                        // With the checkbox off or no dialog shown, each section's half width is
                        // computed, with insulation added for ducts and pipes. Example: a
                        // RecDuctSection 400 wide with insulation 30 gives 230, and a PipeSection
                        // of WDiameter 100 with insulation 20 gives 70.
                        if (sectionSource != null && sectionTarget != null)
                        {
                            double x1 = 0;
                            double x2 = 0;
                            // A section that is not a RectangleBaseSection is read as a circle. A
                            // shape that is neither makes the as cast yield null, and the
                            // exception ends in the catch below.
                            if (sectionSource is RectangleBaseSection)
                            {
                                if (sectionSource is RecDuctSection)
                                {
                                    x1 = (sectionSource as RectangleBaseSection).width / 2 + (sectionSource as RecDuctSection).HeatPreservation;
                                }
                                else
                                {
                                    x1 = (sectionSource as RectangleBaseSection).width / 2;
                                }
                            }
                            else
                            {
                                if (sectionSource is PipeSection)
                                {
                                    x1 = (sectionSource as PipeSection).WDiameter / 2 + (sectionSource as PipeSection).HeatPreservation;
                                }
                                else
                                {
                                    x1 = (sectionSource as CircleBaseSection).WDiameter / 2;
                                }
                            }
                            if (sectionTarget is RectangleBaseSection)
                            {
                                if (sectionTarget is RecDuctSection)
                                {
                                    x2 = (sectionTarget as RectangleBaseSection).width / 2 + (sectionTarget as RecDuctSection).HeatPreservation;
                                }
                                else
                                {
                                    x2 = (sectionTarget as RectangleBaseSection).width / 2;
                                }
                            }
                            else
                            {
                                if (sectionTarget is PipeSection)
                                {
                                    x2 = (sectionTarget as PipeSection).WDiameter / 2 + (sectionTarget as PipeSection).HeatPreservation;
                                }
                                else
                                {
                                    x2 = (sectionTarget as CircleBaseSection).WDiameter / 2;
                                }
                            }
                            string s = "";
                            CreateNewTagLeave(sectionSource, sectionTarget, 0, x1, x2, ref s, sectionTarget.Location.X);
                        }
                        else
                        {
                            // With one section hit, the other end's point is where
                            // CreateCableLeaveTag places the tag, and the section's half width
                            // goes with it.
                            AIPathBaseSection section = null;
                            PointF pointf = new PointF();
                            double x = 0;
                            if (sectionSource != null)
                            {
                                section = sectionSource;
                                pointf = pointTarget;
                            }
                            else
                            {
                                section = sectionTarget;
                                pointf = pointSource;
                            }

                            if (section is RectangleBaseSection)
                            {
                                if (section is RecDuctSection)
                                {
                                    x = (section as RectangleBaseSection).width / 2 + (section as RecDuctSection).HeatPreservation;
                                }
                                else
                                {
                                    x = (section as RectangleBaseSection).width / 2;
                                }
                            }
                            else
                            {
                                if (section is PipeSection)
                                {
                                    x = (section as CircleBaseSection).WDiameter / 2 + (section as PipeSection).HeatPreservation;
                                }
                                else
                                {
                                    x = (section as CircleBaseSection).WDiameter / 2;
                                }
                            }
                            string s = "";
                            CreateCableLeaveTag(pointf, section, x, ref s, section.Location.X);
                        }
                    
                }
                // Restores the cross cursor set in btn_choosePipe_Click once the pick has been
                // handled. Any exception above skips this and is discarded by the catch.
                if (designPanel.Cursor != Cursors.Default)
                {
                    designPanel.Cursor = Cursors.Default;
                }
            }
            catch (Exception ex)
            {

            }

        }

        /// <summary>
        /// Tags one section toward pointf, using textsite as the gap between the tag text and the
        /// section. y is the half height and y1 the half width, each with insulation added for
        /// ducts and pipes.
        /// </summary>
        private void CreateNewTag(AIPathBaseSection section, PointF pointf ,double textsite)
        {
            double y = 0;
            double y1 = 0;
            if (section is RectangleBaseSection)
            {
                if (section is RecDuctSection)
                {
                    y = (section as RectangleBaseSection).height / 2 + (section as RecDuctSection).HeatPreservation;
                }
                else
                {
                    y = (section as RectangleBaseSection).height / 2;
                }
            }
            else
            {
                if (section is PipeSection)
                {
                    y = (section as CircleBaseSection).HDiameter / 2 + (section as PipeSection).HeatPreservation;
                }
                else
                {
                    y = (section as CircleBaseSection).HDiameter / 2;
                }
            }
            if (section is RectangleBaseSection)
            {
                if (section is RecDuctSection)
                {
                    y1 = (section as RectangleBaseSection).width / 2 + (section as RecDuctSection).HeatPreservation;
                }
                else
                {
                    y1 = (section as RectangleBaseSection).width / 2;
                }
            }
            else
            {
                if (section is PipeSection)
                {
                    y1 = (section as CircleBaseSection).WDiameter / 2 + (section as PipeSection).HeatPreservation;
                }
                else
                {
                    y1 = (section as CircleBaseSection).WDiameter / 2;
                }
            }
            // A point with smaller Y than the section's top edge (Location.Y - y) gets a vertical
            // tag and moves sections vertically. Any other point gets a side tag and moves only
            // this section horizontally.
            if (pointf.Y < section.Location.Y - y)
            {
                TagSection tag = null;
                // Whether only second-level sections or all sections move depends on whether the
                // section's centre Y lies past FirstLevel.
                if (section.Location.Y > BaseSection.FirstLevel)
                {
                    // Shifts second-level sections so this section's centre lands at FirstLevel +
                    // (TagHeight/2 + textsite) * showScale + y. Example: FirstLevel 500,
                    // TagHeight 40, textsite 10, scale 2 and y 60 give Mid 620. At Location.Y 700,
                    // diffOne is -80.
                    double Mid = BaseSection.FirstLevel + (_layoutLoaction.TagHeight / 2+ textsite) * showScale + y;
                    double diffOne = Mid - section.Location.Y;
                    designPanel._DrawInfoOperator.MoveSecondLevelSection(0, diffOne);
                    designPanel._DrawInfoOperator.DeleteSecondLevelTagSection();
                    // This is built after the move, so Location is read at its shifted value.
                    // Coordinates are divided by showScale to leave drawing scale.
                    tag = CreateTagSection(section.Location.X / showScale, BaseSection.FirstLevel / showScale + _layoutLoaction.TagHeight / 2, section.Location.X / showScale, (section.Location.Y - y) / showScale);
              
                    // SecondLevel follows the shifted sections, so later comparisons against it
                    // use the new position.
                    BaseSection.SecondLevel += diffOne;
                    section.tagGuids.Add(tag.TagGuid);
                }
                else
                {
                    // A section above FirstLevel moves everything so its centre sits textsite *
                    // showScale + y from zero. All tags are rebuilt and both levels shift by the
                    // same amount.
                    double allMid = textsite * showScale + y;
                    double diffAll = allMid - section.Location.Y;
                    designPanel._DrawInfoOperator.MoveAllSection(0, diffAll);
                    designPanel._DrawInfoOperator.DeleteAllTagSection();
                    tag = CreateTagSection(section.Location.X / showScale, 0, section.Location.X / showScale, (section.Location.Y - y) / showScale);
                    BaseSection.FirstLevel += diffAll;
                    BaseSection.SecondLevel += diffAll;
                    section.tagGuids.Add(tag.TagGuid);
                }
            }
            else
            {
                // For a side tag, a point left of the centre puts the section's left edge textsite
                // * showScale from zero. Otherwise its right edge goes the same distance inside
                // passageWidth * showScale. Example: textsite 10, scale 2 and y1 30 give 50. With
                // passageWidth 2000 the right-hand case gives 4000 - 50 = 3950.
                double xxx = 0;
                // The X from before the move is kept and passed to CreateLeaveTag together with
                // the section's Y.
                float oldsx = section.Location.X;
                if (pointf.X < section.Location.X)
                {
                    xxx = textsite * showScale + y1;
                }
                else
                {
                    xxx = passageWidth * showScale - (textsite * showScale + y1);
                }

                double XMid = xxx - section.Location.X;
                designPanel._DrawInfoOperator.MoveSection(section, XMid, 0, "", false);
                // EndMove is called on the section right after MoveSection and before
                // CreateLeaveTag reads its location.
                section.EndMove();
                string str = "";
                CreateLeaveTag(pointf, section, section.Location.Y, oldsx, y1, ref str);
            }
        }
    }
}
