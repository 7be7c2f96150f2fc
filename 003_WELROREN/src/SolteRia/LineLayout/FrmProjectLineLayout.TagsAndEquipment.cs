/*
 * Draws leader tags between sections on the design panel and handles the equipment and line grids.
 * Section sizes and Locations are in drawing units, which are scaled by TdDrawingZoom. Every tag
 * endpoint is divided by TdDrawingZoom before it goes to SetTag, and each new tag's TagGuid is
 * added to the tagGuids of the sections it joins. Adding an element goes through three steps: the
 * detail dialog, a Form* object kept in a temp list, and DrawFormElement placing it on the panel.
 * The first element drawn also fixes BaseSection.FirstLevel. Deleting by guid clears the panel,
 * the grid source, the temp list and allRoomInfo. Double-clicking a grid row gathers the matching
 * Revit elements in the active view into lstTw and closes the form with Abort.
 */
using Autodesk.Revit.DB;
using RenvoRa;
using RenvoRa.Section;
using RenvoRa.Section.AIPathSection;
using WELROREN.Command.FormCmd;
using WELROREN.DataModel;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.RevitAPI2016;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace SolteRia.LineLayout
{
	/// <summary>
	/// 项目管线草绘图主窗体
	/// </summary>
	public partial class FrmProjectLineLayout : System.Windows.Forms.Form
	{
		/// <summary>
		/// 点位引出设备基类
		/// </summary>
		/// <param name="leaderSection">引注点位设备</param>
		/// <param name="outSection">引出设备</param>
		/// <param name="spacing">间距</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LeadOutSectionFromSection(AIPathBaseSection leaderSection, AIPathBaseSection outSection, double spacing)
		{
			// These half extents keep the leader outside both outlines, so the gap between the two
			// shapes comes out as exactly spacing.
			double leaderHalfWidth = 0.0;
			double outHalfWidth = 0.0;
			double targetX = 0.0;
			// Spacing is multiplied by TdDrawingZoom here so it matches Location; coordinates are
			// divided by TdDrawingZoom again when tags are created.
			spacing *= TdDrawingZoom;
			// A rectangle uses half its width. A pipe uses half its WDiameter plus
			// HeatPreservation, added once. For example, diameter 100 with insulation 10 gives 60.
			// Any other section is cast to CircleBaseSection and uses half its WDiameter.
			if (leaderSection is RectangleBaseSection)
			{
				leaderHalfWidth = ((RectangleBaseSection)leaderSection).width / 2f;
			}
			else if (leaderSection is PipeSection)
			{
				leaderHalfWidth = ((CircleBaseSection)(PipeSection)leaderSection).WDiameter / 2f + ((PipeSection)leaderSection).HeatPreservation;
			}
			else
			{
				leaderHalfWidth = ((CircleBaseSection)leaderSection).WDiameter / 2f;
			}
			// Same rule as for leaderSection, applied to the section that will be moved.
			if (outSection is RectangleBaseSection)
			{
				outHalfWidth = ((RectangleBaseSection)outSection).width / 2f;
			}
			else if (outSection is PipeSection)
			{
				outHalfWidth = ((CircleBaseSection)(PipeSection)outSection).WDiameter / 2f + ((PipeSection)outSection).HeatPreservation;
			}
			else
			{
				outHalfWidth = ((CircleBaseSection)outSection).WDiameter / 2f;
			}
			// This stays empty if SetTag returns null. MoveSection then receives an empty guid.
			string tagGuid = "";
			// No targetX is passed, so the callee computes it from spacing and both half widths.
			targetX = CreateLeaderBetweenSections(leaderSection, outSection, spacing, leaderHalfWidth, outHalfWidth, ref tagGuid);
			// Only X changes. For example, with the out section at X 500 and a computed target of
			// 870, offsetX is 370 and Y is untouched.
			double offsetX = targetX - outSection.Location.X;
			// The new tag's guid goes with the move, and EndMove is called only after MoveSection
			// has shifted the section.
			designPanel._DrawInfoOperator.MoveSection(outSection, offsetX, 0.0, tagGuid, false);
			outSection.EndMove();
		}

		/// <summary>
		/// 提示引出的线只能向四个方向引出
		/// </summary>
		/// <param name="leaderPoint">引注点位</param>
		/// <param name="outSection">引出设备</param>
		/// <param name="spacing">间距</param>
		/// <param name="tagGuid"></param>
		/// <param name="result"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private double CreateLeaderFromPoint(PointF leaderPoint, AIPathBaseSection outSection, double spacing, ref string tagGuid, double result = 0.0)
		{
			TagSection tag = null;
			double halfHeight = 0.0;
			// Half height comes from height for rectangles and HDiameter otherwise. Unlike the
			// width in LeadOutSectionFromSection, no insulation is added here.
			halfHeight = ((outSection is RectangleBaseSection) ? (((RectangleBaseSection)outSection).height / 2f) : (((CircleBaseSection)outSection).HDiameter / 2f));
			// Three cases by where the leader point is. If it is above the section's top edge (Y
			// less than Location.Y - halfHeight), a vertical tag is drawn at the section's X.
			// Otherwise, if it is left of the centre, a horizontal tag runs from X 0 to spacing
			// left of the section. Otherwise a horizontal tag runs from GqDesignWidth - 2 to
			// spacing right of the section.
			if (leaderPoint.Y < outSection.Location.Y - halfHeight)
			{
				// A section above FirstLevel gets a vertical tag starting half a m_matchingValue.c
				// above the nearest level below it. Otherwise the tag starts at 0.
				tag = ((!(outSection.Location.Y < BaseSection.FirstLevel)) ? SetTag(outSection.Location.X / TdDrawingZoom, GetLevelBelow(outSection.Location.Y) / TdDrawingZoom + m_matchingValue.c / 2, outSection.Location.X / TdDrawingZoom, (outSection.Location.Y - halfHeight) / TdDrawingZoom) : SetTag(outSection.Location.X / TdDrawingZoom, 0.0, outSection.Location.X / TdDrawingZoom, (outSection.Location.Y - halfHeight) / TdDrawingZoom));
			}
			else if (leaderPoint.X < outSection.Location.X)
			{
				// Spacing was not multiplied by TdDrawingZoom in this method, so callers must pass
				// it already in Location units.
				tag = SetTag(0.0, outSection.Location.Y / TdDrawingZoom, (outSection.Location.X - spacing) / TdDrawingZoom, outSection.Location.Y / TdDrawingZoom);
			}
			else
			{
				// The last argument is the distance from the tag's right end point to
				// GqDesignWidth. For example, with GqDesignWidth 1000, Location.X 780, spacing 20
				// and zoom 2, the end X is 400 and the argument is 600.
				tag = SetTag(GqDesignWidth - 2.0, outSection.Location.Y / TdDrawingZoom, (outSection.Location.X + spacing) / TdDrawingZoom, outSection.Location.Y / TdDrawingZoom, Convert.ToInt32(GqDesignWidth - (outSection.Location.X + spacing) / TdDrawingZoom));
			}
			// Only outSection records the guid. There is no leader section here.
			if (tag != null)
			{
				tagGuid = tag.TagGuid;
				outSection.tagGuids.Add(tag.TagGuid);
			}
			// Returns the result argument unchanged, so callers get 0.0 unless they supply a
			// value.
			return result;
		}

		/// <summary>
		/// 转化为标高弧形
		/// </summary>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private double GetLevelBelow(double y)
		{
			// The descending sort is written back to the shared BaseSection.LevelList, so every
			// other user of the list sees it in this order from now on.
			BaseSection.LevelList = BaseSection.LevelList.OrderByDescending((double level) => level).ToList();
			// Returns the first level strictly below y, which is the largest such level. For
			// example, with levels {0, 300, 600}: y 450 gives 300, and y 600 gives 300 because the
			// test is strict.
			foreach (double item in BaseSection.LevelList)
			{
				if (item < y)
				{
					return item;
				}
			}
			// When no level is below y, the smallest level is returned, since it is last after the
			// descending sort.
			return BaseSection.LevelList.Last();
		}

		/// <summary>
		/// 提示引出的线只能向四个方向引出2
		/// </summary>
		/// <param name="leaderPoint">引注点位</param>
		/// <param name="outSection">引出设备</param>
		/// <param name="unused"></param>
		/// <param name="splitX"></param>
		/// <param name="spacing">间距</param>
		/// <param name="tagGuid"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CreateSideLeaderFromPoint(PointF leaderPoint, AIPathBaseSection outSection, float unused, float splitX, double spacing, ref string tagGuid)
		{
			TagSection tag = null;
			double halfHeight = 0.0;
			halfHeight = ((outSection is RectangleBaseSection) ? (((RectangleBaseSection)outSection).height / 2f) : (((CircleBaseSection)outSection).HDiameter / 2f));
			// No tag is made when the leader point lies below the section's bottom edge (Y greater
			// than Location.Y + halfHeight).
			if (!(leaderPoint.Y > outSection.Location.Y + halfHeight))
			{
				// splitX, not the section centre, picks the side. Points left of splitX get a tag
				// from X 0, and points at or right of it get a tag from GqDesignWidth - 2, with
				// the same distance argument as in CreateLeaderFromPoint.
				tag = ((!(leaderPoint.X < splitX)) ? SetTag(GqDesignWidth - 2.0, outSection.Location.Y / TdDrawingZoom, (outSection.Location.X + spacing) / TdDrawingZoom, outSection.Location.Y / TdDrawingZoom, Convert.ToInt32(GqDesignWidth - (outSection.Location.X + spacing) / TdDrawingZoom)) : SetTag(0.0, outSection.Location.Y / TdDrawingZoom, (outSection.Location.X - spacing) / TdDrawingZoom, outSection.Location.Y / TdDrawingZoom));
				if (tag != null)
				{
					tagGuid = tag.TagGuid;
					outSection.tagGuids.Add(tag.TagGuid);
				}
			}
		}

		/// <summary>
		/// 提示引出的线只能向四个方向引出的方法3
		/// </summary>
		/// <param name="leaderSection">引注点位</param>
		/// <param name="outSection">引线设备</param>
		/// <param name="spacing">间距</param>
		/// <param name="leaderHalfWidth"></param>
		/// <param name="outHalfWidth"></param>
		/// <param name="tagGuid"></param>
		/// <param name="targetX"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private double CreateLeaderBetweenSections(AIPathBaseSection leaderSection, AIPathBaseSection outSection, double spacing, double leaderHalfWidth, double outHalfWidth, ref string tagGuid, double targetX = 0.0)
		{
			TagSection tag = null;
			// Equal X values fall to the else branch, which places outSection to the right. The
			// tag is horizontal at the leader section's Y.
			if (leaderSection.Location.X > outSection.Location.X)
			{
				// A targetX of 0.0 means no target was given. A non-zero caller value is kept as
				// it is, so the gap is then not forced to spacing.
				if (targetX == 0.0)
				{
					// Example: leader X 1000, spacing 20, half widths 60 and 50 give a target of
					// 870.
					targetX = leaderSection.Location.X - (spacing + leaderHalfWidth + outHalfWidth);
				}
				// The tag runs from the leader's left edge (940 in the example) to the out
				// section's right edge (870 + 50 = 920). That leaves a gap of 20, equal to
				// spacing, before both ends are divided by TdDrawingZoom.
				tag = SetTag((leaderSection.Location.X - leaderHalfWidth) / TdDrawingZoom, leaderSection.Location.Y / TdDrawingZoom, (targetX + outHalfWidth) / TdDrawingZoom, leaderSection.Location.Y / TdDrawingZoom);
			}
			else
			{
				if (targetX == 0.0)
				{
					targetX = leaderSection.Location.X + (spacing + leaderHalfWidth + outHalfWidth);
				}
				tag = SetTag((leaderSection.Location.X + leaderHalfWidth) / TdDrawingZoom, leaderSection.Location.Y / TdDrawingZoom, (targetX - outHalfWidth) / TdDrawingZoom, leaderSection.Location.Y / TdDrawingZoom);
			}
			// Both sections record the same tag guid, so each one knows about the shared leader.
			if (tag != null)
			{
				tagGuid = tag.TagGuid;
				leaderSection.tagGuids.Add(tag.TagGuid);
				outSection.tagGuids.Add(tag.TagGuid);
			}
			// targetX is returned even when SetTag gave null, so the caller still moves the
			// section.
			return targetX;
		}

		/// <summary>
		/// 删除选中图元
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BtnDeleteSelected_Click(object sender, EventArgs e)
		{
			// Any answer other than OK leaves everything unchanged.
			if (System.Windows.Forms.MessageBox.Show(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(1280), "", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
			{
				return;
			}
			string sectionType = "";
			string guid = string.Empty;
			// A pipe, rectangular duct or cable tray selected on the canvas takes priority over
			// the grid. Other section types fall through to the grid checks. The category strings
			// set here must equal the grid's column 0 values, because the cleanup below compares
			// against them.
			if (designPanel._DrawInfoOperator.CurrentSection != null && (designPanel._DrawInfoOperator.CurrentSection is PipeSection || designPanel._DrawInfoOperator.CurrentSection is RecDuctSection || designPanel._DrawInfoOperator.CurrentSection is CableTraySection))
			{
				guid = ((AIPathBaseSection)designPanel._DrawInfoOperator.CurrentSection).Id;
				if (designPanel._DrawInfoOperator.CurrentSection is PipeSection)
				{
					sectionType = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(566);
				}
				else if (designPanel._DrawInfoOperator.CurrentSection is RecDuctSection)
				{
					sectionType = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(558);
				}
				else if (designPanel._DrawInfoOperator.CurrentSection is CableTraySection)
				{
					sectionType = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(574);
				}
			}
			else if (dgvEquipment.SelectedRows != null && dgvEquipment.SelectedRows.Count > 0)
			{
				DataGridViewRow row = dgvEquipment.SelectedRows[0];
				guid = row.Cells[4].Value.ToString();
				sectionType = row.Cells[0].Value.ToString();
			}
			else if (dgvEquipment.SelectedCells != null && dgvEquipment.SelectedCells.Count > 0)
			{
				int index = dgvEquipment.SelectedCells[0].RowIndex;
				guid = dgvEquipment.Rows[index].Cells[4].Value.ToString();
				sectionType = dgvEquipment.Rows[index].Cells[0].Value.ToString();
			}
			// With an empty guid, nothing is deleted anywhere.
			if (!string.IsNullOrEmpty(guid))
			{
				// The section is removed from the panel and the panel redrawn before the grid row
				// and the stored form objects are dropped.
				designPanel.DeleteSectionByGuid(guid);
				designPanel.Refresh();
				designPanel.Invalidate();
				RemoveEquipmentRowByGuid(guid);
				// The category picks which temp list and which allRoomInfo list to clean. In each
				// list only the first item with a matching guid is removed.
				if (sectionType == NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(566))
				{
					if (tempPipes.Any((FormPipe item) => item.strGuid == guid))
					{
						tempPipes.Remove(tempPipes.Where((FormPipe item) => item.strGuid == guid).First());
					}
					if (allRoomInfo.lstPipe.Any((FormPipe item) => item.strGuid == guid))
					{
						allRoomInfo.lstPipe.Remove(allRoomInfo.lstPipe.Where((FormPipe item) => item.strGuid == guid).First());
					}
				}
				else if (sectionType == NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(558))
				{
					if (tempDucts.Any((FormDuct item) => item.strGuid == guid))
					{
						tempDucts.Remove(tempDucts.Where((FormDuct item) => item.strGuid == guid).First());
					}
					if (allRoomInfo.lstDuct.Any((FormDuct item) => item.strGuid == guid))
					{
						allRoomInfo.lstDuct.Remove(allRoomInfo.lstDuct.Where((FormDuct item) => item.strGuid == guid).First());
					}
				}
				else if (sectionType == NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(574))
				{
					if (tempCableTrays.Any((FormCableTray item) => item.strGuid == guid))
					{
						tempCableTrays.Remove(tempCableTrays.Where((FormCableTray item) => item.strGuid == guid).First());
					}
					if (allRoomInfo.lstCableTray.Any((FormCableTray item) => item.strGuid == guid))
					{
						allRoomInfo.lstCableTray.Remove(allRoomInfo.lstCableTray.Where((FormCableTray item) => item.strGuid == guid).First());
					}
				}
			}
		}

		/// <summary>
		/// 根据元件删除Datagridview控件对应行数据
		/// </summary>
		/// <param name="guid"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RemoveEquipmentRowByGuid(string guid)
		{
			// The DataSource must be a List<EquipmentInfo>, or the cast throws. Working on a copy
			// and assigning a new list instance makes the grid bind to a different list object.
			List<EquipmentInfo> list = new List<EquipmentInfo>();
			list.AddRange((List<EquipmentInfo>)dgvEquipment.DataSource);
			if (list != null && list.Count > 0)
			{
				foreach (EquipmentInfo item in list)
				{
					if (item.PipeGuid == guid)
					{
						// The break right after Remove ends the loop before the enumerator
						// advances, which would throw once the list has changed.
						list.Remove(item);
						break;
					}
				}
			}
			dgvEquipment.DataSource = list;
		}

		/// <summary>
		/// 添加图元
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BtnAddElement_Click(object sender, EventArgs e)
		{
			// Any exception, such as non-numeric text reaching Convert.ToInt32 or a null
			// SelectedItem, ends in a single message box. Nothing is drawn after it, but any list
			// add that already ran is kept.
			try
			{
				FrmElementDetail frmElementDetail = new FrmElementDetail(_doc);
				if (frmElementDetail.ShowDialog() != DialogResult.OK)
				{
					return;
				}
				// If no radio button is checked, obj stays null. DrawFormElement then places no
				// section and only redraws.
				object obj = null;
				if (frmElementDetail.radioButton1.Checked)
				{
					FormPipe pipe = new FormPipe();
					pipe.strPipeSystemType = frmElementDetail.cboPipeSystem.SelectedItem.ToString();
					pipe.strPipeType = frmElementDetail.cboPipeMaterial.SelectedItem.ToString();
					// Empty text boxes fall back to defaults. For a pipe these are diameter 100
					// and insulation 10. For a duct they are 100 by 100 with insulation 0. For a
					// cable tray they are 100 by 100.
					pipe.nPipeDimmer = ((!string.IsNullOrEmpty(frmElementDetail.textBox1.Text)) ? Convert.ToInt32(frmElementDetail.textBox1.Text) : 100);
					pipe.nHeatPreservation = ((!string.IsNullOrEmpty(frmElementDetail.textBox3.Text)) ? Convert.ToInt32(frmElementDetail.textBox3.Text) : 10);
					pipe.strGuid = frmElementDetail.strGuid;
					obj = pipe;
					tempPipes.Add((FormPipe)obj);
				}
				else if (frmElementDetail.radioButton2.Checked)
				{
					FormDuct duct = new FormDuct();
					duct.strDuctSystemType = frmElementDetail.cboDuctSystem.SelectedItem.ToString();
					duct.strDuctType = frmElementDetail.cboDuctSystem.SelectedItem.ToString();
					duct.nDuctDimmerOrWidth = ((!string.IsNullOrEmpty(frmElementDetail.textBox1.Text)) ? Convert.ToInt32(frmElementDetail.textBox1.Text) : 100);
					duct.nDuctHeight = ((!string.IsNullOrEmpty(frmElementDetail.textBox2.Text)) ? Convert.ToInt32(frmElementDetail.textBox2.Text) : 100);
					duct.nHeatPreservation = ((!string.IsNullOrEmpty(frmElementDetail.textBox3.Text)) ? Convert.ToInt32(frmElementDetail.textBox3.Text) : 0);
					duct.strGuid = frmElementDetail.strGuid;
					obj = duct;
					tempDucts.Add((FormDuct)obj);
				}
				else if (frmElementDetail.radioButton3.Checked)
				{
					FormCableTray cableTray = new FormCableTray();
					cableTray.strCableTraySystemType = frmElementDetail.cboCTSystem.SelectedItem.ToString();
					cableTray.nCableTrayWidth = ((!string.IsNullOrEmpty(frmElementDetail.textBox1.Text)) ? Convert.ToInt32(frmElementDetail.textBox1.Text) : 100);
					cableTray.nCableTrayHeight = ((!string.IsNullOrEmpty(frmElementDetail.textBox2.Text)) ? Convert.ToInt32(frmElementDetail.textBox2.Text) : 100);
					cableTray.strGuid = frmElementDetail.strGuid;
					obj = cableTray;
					tempCableTrays.Add((FormCableTray)obj);
				}
				List<EquipmentInfo> list = new List<EquipmentInfo>();
				UpdateTagList(list, false);
				DrawFormElement(obj);
			}
			catch (Exception)
			{
				System.Windows.Forms.MessageBox.Show(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(1300));
			}
		}

		/// <summary>
		/// Places one Form* object on the panel. num is the first level in tag units. When no level
		/// exists yet, it is derived from the element's height, twice its insulation for pipes and
		/// ducts, a clearance and half of m_matchingValue.c. The centre X is 50 plus half the width
		/// plus insulation. For example, a pipe 100 wide with insulation 10 is centred at 110.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DrawFormElement(object formElement)
		{
			double num = BaseSection.FirstLevel / TdDrawingZoom;
			if (formElement is FormPipe)
			{
				FormPipe pipe = (FormPipe)formElement;
				if (num == 0.0)
				{
					// Example: diameter 100 with insulation 10 gives 120 + m_matchingValue.a +
					// m_matchingValue.c / 2.
					num = pipe.nPipeDimmer + pipe.nHeatPreservation * 2 + m_matchingValue.a + m_matchingValue.c / 2;
				}
				CreatePipe((double)(50 + pipe.nPipeDimmer / 2 + pipe.nHeatPreservation), GetPercent(num, pipe.nPipeDimmer, m_matchingValue.c, pipe.nHeatPreservation), pipe.nPipeDimmer, pipe.nPipeDimmer, pipe.nHeatPreservation, pipe.strGuid, pipe.strPipeSystemType);
			}
			else if (formElement is FormDuct)
			{
				FormDuct duct = (FormDuct)formElement;
				if (num == 0.0)
				{
					// A duct uses its height, not its width, together with twice its insulation.
					num = duct.nDuctHeight + duct.nHeatPreservation * 2 + m_matchingValue.a + m_matchingValue.c / 2;
				}
				CreateRecDuct((double)(50 + duct.nDuctDimmerOrWidth / 2 + duct.nHeatPreservation), GetPercent(num, duct.nDuctHeight, m_matchingValue.c, duct.nHeatPreservation), duct.nDuctDimmerOrWidth, duct.nDuctHeight, duct.nHeatPreservation, duct.strGuid, duct.strDuctSystemType);
			}
			else if (formElement is FormCableTray)
			{
				FormCableTray cableTray = (FormCableTray)formElement;
				if (num == 0.0)
				{
					// The clearance is m_matchingValue.rf when the system type contains key 1218, and
					// m_matchingValue.qf otherwise.
					if (cableTray.strCableTraySystemType.Contains(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(1218)))
					{
						num = cableTray.nCableTrayHeight + m_matchingValue.rf + m_matchingValue.c / 2;
					}
					else
					{
						num = cableTray.nCableTrayHeight + m_matchingValue.qf + m_matchingValue.c / 2;
					}
				}
				CreateCableTray((double)(50 + cableTray.nCableTrayWidth / 2), TopLocation(num, cableTray.nCableTrayHeight, m_matchingValue.c), cableTray.nCableTrayWidth, cableTray.nCableTrayHeight, cableTray.strGuid, cableTray.strCableTraySystemType);
			}
			// Only the element drawn while FirstLevel is 0 sets it, converted back to Location
			// units by TdDrawingZoom. That same call adds one support and its tag. Later elements
			// reuse the stored level.
			if (BaseSection.FirstLevel == 0.0 && num > 0.0)
			{
				BaseSection.FirstLevel = num * TdDrawingZoom;
				SupportSection supportSection = CreateSupport(num, m_matchingValue.c);
				CreateTag(supportSection);
			}
			designPanel.Refresh();
			designPanel.Invalidate();
		}

		/// <summary>
		/// 定位图元
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DgvEquipment_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			int index = e.RowIndex;
			// Header clicks report a RowIndex of -1 and are ignored.
			if (index < 0)
			{
				return;
			}
			DataGridViewRow row = dgvEquipment.Rows[index];
			string category = row.Cells[0].Value.ToString();
			string typeName = row.Cells[1].Value.ToString();
			row.Cells[3].Value.ToString();
			List<Element> list = new List<Element>();
			// Only elements in the active view are collected. A category other than duct, pipe or
			// cable tray leaves the list empty, so the form stays open.
			FilteredElementCollector collector = new FilteredElementCollector(_doc, _doc.ActiveView.Id);
			if (category.Equals(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(558)))
			{
				list = collector.OfCategory(BuiltInCategory.OST_DuctCurves).ToElements().ToList();
			}
			if (category.Equals(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(566)))
			{
				list = collector.OfCategory(BuiltInCategory.OST_PipeCurves).ToElements().ToList();
			}
			if (category.Equals(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(574)))
			{
				list = collector.OfCategory(BuiltInCategory.OST_CableTray).ToElements().ToList();
			}
			lstTw = new List<ElementId>();
			foreach (Element item in list)
			{
				// Each element's element-id parameter is resolved to its type element, and the
				// type's Name must equal the row's column 1 text exactly.
				Parameter parameter = item.GetParameter(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(1328));
				ElementId typeId = parameter.AsElementId();
				Element typeElement = _doc.GetElement(typeId);
				string text = typeElement.Name;
				if (text.Equals(typeName))
				{
					lstTw.Add(item.Id);
				}
			}
			// lstTw is rebuilt on every double-click, so it holds only this row's matches when the
			// form closes with Abort.
			if (lstTw.Count != 0)
			{
				base.DialogResult = DialogResult.Abort;
				Close();
			}
		}

		/// <summary>
		/// 选中图元对应的theSection
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DgvEquipment_SelectionChanged(object sender, EventArgs e)
		{
			// The guid comes from column 4 of the first selected cell's row, and the matching
			// section is selected on the panel.
			if (dgvEquipment.SelectedCells != null && dgvEquipment.SelectedCells.Count > 0)
			{
				DataGridViewCell cell = dgvEquipment.SelectedCells[0];
				int index = cell.RowIndex;
				DataGridViewRow row = dgvEquipment.Rows[index];
				string theGuid = row.Cells[4].Value.ToString();
				designPanel.OnSectionSelectedByGuid(theGuid);
			}
		}

		/// <summary>
		/// 清空设备列表
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BtnClearEquipment_Click(object sender, EventArgs e)
		{
			// After OK, only the tag list is replaced with an empty one. This handler does not
			// delete any section from the panel.
			if (System.Windows.Forms.MessageBox.Show(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(1340), "", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
			{
				UpdateTagList(new List<EquipmentInfo>());
			}
		}

		/// <summary>
		/// 选中图元
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DgvSection_SelectionChanged(object sender, EventArgs e)
		{
			// Grid-to-canvas selection is skipped while isSelecting is set. This grid keeps the
			// guid in column 2, not 4.
			if (dgvLines.SelectedCells != null && dgvLines.SelectedCells.Count > 0 && !isSelecting)
			{
				DataGridViewCell cell = dgvLines.SelectedCells[0];
				int index = cell.RowIndex;
				DataGridViewRow row = dgvLines.Rows[index];
				string theGuid = row.Cells[2].Value.ToString();
				designPanel.OnSectionSelectedByGuid(theGuid);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FrmProjectLineLayout_KeyDown(object sender, KeyEventArgs e)
		{
		}

		/// <summary>
		/// 程序关闭的时候
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FrmProjectLineLayout_FormClosed(object sender, FormClosedEventArgs e)
		{
		}

		/// <summary>
		/// 释放资源
		/// </summary>
		/// <param name="disposing"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			// components is disposed before the base form releases its controls.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			// The base form is always disposed, even when disposing is false or components is
			// null.
			base.Dispose(disposing);
		}
	}
}
