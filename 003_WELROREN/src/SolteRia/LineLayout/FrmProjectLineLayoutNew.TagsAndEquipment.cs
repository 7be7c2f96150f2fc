/*
 * Keeps the layout canvas, the equipment grid and the in-memory element lists in step, and draws
 * dimension tags between sections, passage edges and levels. Canvas locations are scaled by
 * showScale, so tag calls divide them by it, while moves and the shared BaseSection.FirstLevel
 * stay scaled. PlaceSectionBeside asks CreateSpacingTag for a target X and then moves the section
 * there, so the tag and the move share one value. Adding goes from OnAddClick to DrawAddedElement,
 * which sets the first level and support on the first element. Deleting removes by guid from the
 * canvas, the grid and the element lists, and a grid double-click fills lstTw from the active
 * Revit view before closing the form.
 */
using System;
using RenvoRa;
using RenvoRa.Base;
using RenvoRa.Section;
using WELROREN.DataModel;
using LJ.Jig;
using LJ.PluginRevitAPI;
using WELROREN.Utils;
using LJAPControls.BaseDataModel;
using Microsoft.VisualBasic;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using RenvoRa.Section.AIPathSection;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Security.Policy;
using RenvoRa.Base.PipeFun;
using System.Runtime.CompilerServices;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using JalleNia.CloudFamily.Utils;
using Newtonsoft.Json.Linq;
using Value = System.Int32;
namespace SolteRia.LineLayout;

public partial class FrmProjectLineLayoutNew : System.Windows.Forms.Form
{
	/// <summary>
	/// Moves movedSection sideways so that its outer edge sits spacing away from the facing edge of
	/// anchorSection, and tags that gap. Half widths come from width for rectangles, WDiameter / 2
	/// plus HeatPreservation for pipes, and WDiameter / 2 for any other section, which is cast to
	/// CircleBaseSection. CreateSpacingTag returns the target X, and MoveSection then gets the
	/// difference from the current X together with the new tag guid before EndMove runs.
	/// </summary>
	[MethodImp(MethodImplOptions.NoInlining)]
	private void PlaceSectionBeside(AIPathBaseSection anchorSection, AIPathBaseSection movedSection, double spacing)
	{
		double anchorHalfWidth = 0.0;
		double movedHalfWidth = 0.0;
		double targetX = 0.0;
		// Scaled to match Location, which the tag calls divide back by showScale.
		spacing *= showScale;
		switch (anchorSection)
		{
		case RectangleBaseSection rectangleBaseSection:
			anchorHalfWidth = (double)rectangleBaseSection.width / 2f;
			break;
		case PipeSection pipeSection:
			// Insulation counts once per side here, so a pipe with WDiameter 100 and
			// HeatPreservation 10 has a half width of 60.
			anchorHalfWidth = (double)pipeSection.WDiameter / 2f + pipeSection.HeatPreservation;
			break;
		default:
			anchorHalfWidth = (double)((CircleBaseSection)anchorSection).WDiameter / 2f;
			break;
		}
		switch (movedSection)
		{
		case RectangleBaseSection rectangleBaseSection:
			movedHalfWidth = (double)rectangleBaseSection.width / 2f;
			break;
		default:
		{
			if (movedSection is PipeSection movedPipe)
			{
				movedHalfWidth = (double)movedPipe.WDiameter / 2f + movedPipe.HeatPreservation;
			}
			else
			{
				movedHalfWidth = (double)((CircleBaseSection)movedSection).WDiameter / 2f;
			}
			break;
		}
		}
		string empty = string.Empty;
		// targetX is left at its default of 0, so CreateSpacingTag computes it, and empty receives
		// the guid of the drawn tag.
		targetX = CreateSpacingTag(anchorSection, movedSection, spacing, anchorHalfWidth, movedHalfWidth, ref empty);
		// MoveSection takes a relative offset, so the absolute target becomes a delta: a target of
		// 320 with the section at 200 moves it by 120, and the Y offset of 0 keeps it on its row.
		double offsetX = targetX - ((BaseSection)movedSection).Location.X;
		designPanel._DrawInfoOperator.MoveSection(movedSection, offsetX, 0.0, empty, false);
		movedSection.EndMove();
	}

	/// <summary>
	/// Adds a dimension tag from the section to a reference chosen by where point lies. A point
	/// under the bottom edge gives a vertical tag. A point left of the centre gives a tag from x =
	/// 0, and any other point gives a tag to passageWidth - 2. Returns result unchanged.
	/// </summary>
	[MethodImp(MethodImplOptions.NoInlining)]
	private double CreateSectionTag(PointF point, AIPathBaseSection section, double offset, ref string tagGuid, double result = 0.0)
	{
		TagSection tagSection = null;
		double halfHeight = 0.0;
		// halfHeight uses height for rectangles and HDiameter for any other section cast to
		// CircleBaseSection, with no insulation added, unlike the widths in PlaceSectionBeside.
		switch (section)
		{
		case RectangleBaseSection rectangleBaseSection:
			halfHeight = (double)rectangleBaseSection.height / 2f;
			break;
		default:
			halfHeight = (double)((CircleBaseSection)section).HDiameter / 2f;
			break;
		}
		if ((double)point.Y < ((BaseSection)section).Location.Y - halfHeight)
		{
			// Sections under FirstLevel are measured from 0. Others are measured from the level
			// below plus _layoutLoaction.c / 2.
			tagSection = ((((BaseSection)section).Location.Y < BaseSection.FirstLevel) ? DrawTextLine(((BaseSection)section).Location.X / showScale, 0.0, ((BaseSection)section).Location.X / showScale, (((BaseSection)section).Location.Y - halfHeight) / showScale) : DrawTextLine(((BaseSection)section).Location.X / showScale, GetLevelBelow(((BaseSection)section).Location.Y) / showScale + _layoutLoaction.c / 2, ((BaseSection)section).Location.X / showScale, (((BaseSection)section).Location.Y - halfHeight) / showScale));
		}
		else if ((double)point.X < section.Location.X)
		{
			tagSection = DrawTextLine(0.0, section.Location.Y / showScale, (section.Location.X - offset) / showScale, section.Location.Y / showScale);
		}
		else
		{
			// The last argument is the remaining unscaled distance to the passage edge, rounded by
			// Convert.ToInt32 to the nearest integer with halves going to even. With showScale
			// 0.1, X + offset = 150 and passageWidth 2000, it is 2000 - 1500 = 500.
			tagSection = DrawMTextLine(passageWidth - 2.0, section.Location.Y / showScale, (section.Location.X + offset) / showScale, section.Location.Y / showScale, Convert.ToInt32(passageWidth - (section.Location.X + offset) / showScale));
		}
		// If the draw call returns null, tagGuid keeps the value passed in and section.tagGuids is
		// not changed.
		if (tagSection != null)
		{
			tagGuid = tagSection.TagGuid;
			section.tagGuids.Add(tagSection.TagGuid);
		}
		return result;
	}

	/// <summary>
	/// Returns the highest level strictly below y, or the lowest level when none is below. The sort
	/// writes a descending list back into the shared BaseSection.LevelList, so later readers see
	/// that order. With levels 300, 100, 500 and y = 250, the list becomes 500, 300, 100 and 100 is
	/// returned. With y = 50 nothing is below, and 100 is still returned. An empty list makes Last
	/// throw InvalidOperationException. y and the levels share one scale, and CreateSectionTag
	/// passes a scaled Y and divides the result by showScale.
	/// </summary>
	[MethodImp(MethodImplOptions.NoInlining)]
	private double GetLevelBelow(double y)
	{
		BaseSection.LevelList = (from n in BaseSection.LevelList
			orderby n descending
			select n).ToList();
		foreach (double item in BaseSection.LevelList)
		{
			if (item < y)
			{
				return item;
			}
		}
		return BaseSection.LevelList.Last();
	}

	/// <summary>
	/// Works like CreateSectionTag, but left or right is chosen by comparing the point with splitX
	/// instead of the section centre. A point above the top edge draws nothing. Left tags run from
	/// x = 0 to X minus offset. Right tags run from passageWidth - 2 to X plus offset, labelled
	/// with the remaining unscaled distance. tagGuid and section.tagGuids change only when a tag
	/// was drawn.
	/// </summary>
	[MethodImp(MethodImplOptions.NoInlining)]
	private void CreateSideTag(PointF point, AIPathBaseSection section, float leftX, float splitX, double offset, ref string tagGuid)
	{
		TagSection tagSection = null;
		double halfHeight = 0.0;
		switch (section)
		{
		case RectangleBaseSection rectangleBaseSection:
			halfHeight = (double)rectangleBaseSection.height / 2f;
			break;
		default:
			halfHeight = (double)((CircleBaseSection)section).HDiameter / 2f;
			break;
		}
		// Points with Y beyond Location.Y + halfHeight land in this empty branch, so tagSection
		// stays null and tagGuid is left untouched.
		if ((double)point.Y > ((BaseSection)section).Location.Y + halfHeight)
		{
		}
		else if ((double)point.X < splitX)
		{
			tagSection = DrawTextLine(0.0, ((BaseSection)section).Location.Y / showScale, (((BaseSection)section).Location.X - offset) / showScale, ((BaseSection)section).Location.Y / showScale);
		}
		else
		{
			tagSection = DrawMTextLine(passageWidth - 2.0, ((BaseSection)section).Location.Y / showScale, (((BaseSection)section).Location.X + offset) / showScale, ((BaseSection)section).Location.Y / showScale, Convert.ToInt32(passageWidth - (((BaseSection)section).Location.X + offset) / showScale));
		}
		if (tagSection != null)
		{
			tagGuid = tagSection.TagGuid;
			section.tagGuids.Add(tagSection.TagGuid);
		}
	}

	/// <summary>
	/// Places the moved section on the side of the anchor it already occupies and draws a
	/// horizontal tag at the anchor's Y between the two facing edges. The target centre is the
	/// anchor X shifted by spacing plus both half widths, so the gap between outer edges equals
	/// spacing. A non-zero targetX is used as given, and 0 means compute it. Both sections record
	/// the tag guid, and the returned target is in scaled units.
	/// </summary>
	[MethodImp(MethodImplOptions.NoInlining)]
	private double CreateSpacingTag(AIPathBaseSection anchorSection, AIPathBaseSection movedSection, double spacing, double anchorHalfWidth, double movedHalfWidth, ref string tagGuid, double targetX = 0.0)
	{
		TagSection tagSection = null;
		// Equal X values take the else branch, which places the moved section to the right.
		if (((BaseSection)anchorSection).Location.X > ((BaseSection)movedSection).Location.X)
		{
			if (targetX == 0.0)
			{
				// Example: anchor at 500 with half width 50, moved half width 30 and spacing 100
				// give 500 - 180 = 320. The tag runs from 450 to 350, exactly 100 long.
				targetX = ((BaseSection)anchorSection).Location.X - (spacing + anchorHalfWidth + movedHalfWidth);
			}
			tagSection = DrawTextLine((((BaseSection)anchorSection).Location.X - anchorHalfWidth) / showScale, ((BaseSection)anchorSection).Location.Y / showScale, (targetX + movedHalfWidth) / showScale, ((BaseSection)anchorSection).Location.Y / showScale);
		}
		else
		{
			if (targetX == 0.0)
			{
				targetX = ((BaseSection)anchorSection).Location.X + (spacing + anchorHalfWidth + movedHalfWidth);
			}
			tagSection = DrawTextLine((((BaseSection)anchorSection).Location.X + anchorHalfWidth) / showScale, ((BaseSection)anchorSection).Location.Y / showScale, (targetX - movedHalfWidth) / showScale, ((BaseSection)anchorSection).Location.Y / showScale);
		}
		if (tagSection != null)
		{
			tagGuid = tagSection.TagGuid;
			anchorSection.tagGuids.Add(tagSection.TagGuid);
			movedSection.tagGuids.Add(tagSection.TagGuid);
		}
		return targetX;
	}

	/// <summary>
	/// After confirmation, takes the guid and type from the canvas's current section if it is a
	/// PipeSection, RecDuctSection or CableTraySection. Otherwise it reads them from columns 4 and
	/// 0 of the equipment grid's first selected row, or of the row of its first selected cell. The
	/// section is then deleted from the canvas and the grid list, and the first entry with that
	/// guid is removed from the temp list and the allRoomInfo list of its type. If no guid is
	/// found, nothing is removed.
	/// </summary>
	[MethodImp(MethodImplOptions.NoInlining)]
	private void OnDeleteClick(object sender, EventArgs e)
	{
		if (MessageBox.Show(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(1280), "", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
		{
			string sectionType = "";
			string guid = string.Empty;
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
			else
			{
				if (dgv_CostSearch.SelectedRows != null && dgv_CostSearch.SelectedRows.Count > 0)
				{
					DataGridViewRow dataGridViewRow = dgv_CostSearch.SelectedRows[0];
					guid = dataGridViewRow.Cells[4].Value.ToString();
					sectionType = dataGridViewRow.Cells[0].Value.ToString();
				}
				else if (dgv_CostSearch.SelectedCells != null && dgv_CostSearch.SelectedCells.Count > 0)
				{
					DataGridViewCell dataGridViewCell = dgv_CostSearch.SelectedCells[0];
					int rowIndex = dataGridViewCell.RowIndex;
					guid = dgv_CostSearch.Rows[rowIndex].Cells[4].Value.ToString();
					sectionType = dgv_CostSearch.Rows[rowIndex].Cells[0].Value.ToString();
				}
			}
			if (!string.IsNullOrEmpty(guid))
			{
				designPanel.DeleteSectionByGuid(guid);
				designPanel.Refresh();
				designPanel.Invalidate();
				RemoveEquipmentByGuid(guid);
				// The type is matched against the same looked-up strings assigned above, so a grid
				// row must carry exactly that text for the element lists to be updated. Any other
				// text leaves the lists untouched.
				if (sectionType == NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(566))
				{
					// Only the first entry with the guid is removed, so any duplicates of that
					// guid stay in the list.
					if ((from pipe in tempPipes
						where pipe.strGuid == guid
						select pipe).Any())
					{
						tempPipes.Remove((from pipe in tempPipes
							where pipe.strGuid == guid
							select pipe).First());
					}
					if ((from pipe in allRoomInfo.lstPipe
						where pipe.strGuid == guid
						select pipe).Any())
					{
						allRoomInfo.lstPipe.Remove((from pipe in allRoomInfo.lstPipe
							where pipe.strGuid == guid
							select pipe).First());
					}
				}
				else if (sectionType == NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(558))
				{
					if ((from duct in tempDucts
						where duct.strGuid == guid
						select duct).Any())
					{
						tempDucts.Remove((from duct in tempDucts
							where duct.strGuid == guid
							select duct).First());
					}
					if ((from duct in allRoomInfo.lstDuct
						where duct.strGuid == guid
						select duct).Any())
					{
						allRoomInfo.lstDuct.Remove((from duct in allRoomInfo.lstDuct
							where duct.strGuid == guid
							select duct).First());
					}
				}
				else if (sectionType == NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(574))
				{
					if ((from tray in tempCableTrays
						where tray.strGuid == guid
						select tray).Any())
					{
						tempCableTrays.Remove((from tray in tempCableTrays
							where tray.strGuid == guid
							select tray).First());
					}
					if ((from tray in allRoomInfo.lstCableTray
						where tray.strGuid == guid
						select tray).Any())
					{
						allRoomInfo.lstCableTray.Remove((from tray in allRoomInfo.lstCableTray
							where tray.strGuid == guid
							select tray).First());
					}
				}
			}
		}
	}

	/// <summary>
	/// Copies the grid's bound list, drops the first EquipmentInfo whose PipeGuid equals guid, and
	/// binds the grid to the copy. DataSource is cast to List&lt;EquipmentInfo&gt;, so it must hold
	/// that type. The break ends the loop right after Remove, because enumerating a List&lt;T&gt;
	/// after it changes throws InvalidOperationException. With no match, the grid is rebound to an
	/// equal copy.
	/// </summary>
	[MethodImp(MethodImplOptions.NoInlining)]
	private void RemoveEquipmentByGuid(string guid)
	{
		List<EquipmentInfo> list = new List<EquipmentInfo>();
		list.AddRange((List<EquipmentInfo>)dgv_CostSearch.DataSource);
		if (list != null && list.Count > 0)
		{
			foreach (EquipmentInfo item in list)
			{
				if (item.PipeGuid == guid)
				{
					list.Remove(item);
					break;
				}
			}
		}
		dgv_CostSearch.DataSource = list;
	}

	/// <summary>
	/// Shows the element dialog and, on OK, builds a pipe, duct or cable tray according to the
	/// checked radio button, adds it to its temp list and draws it. Empty boxes fall back to
	/// defaults: pipe size 100 with insulation 10, duct 100 by 100 with no insulation, and tray 100
	/// by 100. Non-numeric text makes Convert.ToInt32 throw. That or any other exception shows one
	/// message box, and an element already added to its temp list stays there undrawn. With no
	/// radio button checked, newElement stays null and only a refresh happens.
	/// </summary>
	[MethodImp(MethodImplOptions.NoInlining)]
	private void OnAddClick(object sender, EventArgs e)
	{
		try
		{
			WELROREN.Command.FormCmd.FrmElementDetail frmElementDetail = new WELROREN.Command.FormCmd.FrmElementDetail(doc);
			if (frmElementDetail.ShowDialog() == DialogResult.OK)
			{
				object newElement = null;
				if (frmElementDetail.radioButton1.Checked)
				{
					FormPipe formPipe = new FormPipe
					{
						strPipeSystemType = frmElementDetail.cboPipeSystem.SelectedItem.ToString(),
						strPipeType = frmElementDetail.cboPipeMaterial.SelectedItem.ToString()
					};
					formPipe.nPipeDimmer = ((!string.IsNullOrEmpty(frmElementDetail.textBox1.Text)) ? Convert.ToInt32(frmElementDetail.textBox1.Text) : 100);
					formPipe.nHeatPreservation = ((!string.IsNullOrEmpty(frmElementDetail.textBox3.Text)) ? Convert.ToInt32(frmElementDetail.textBox3.Text) : 10);
					formPipe.strGuid = frmElementDetail.strGuid;
					newElement = formPipe;
					tempPipes.Add((FormPipe)newElement);
				}
				else if (frmElementDetail.radioButton2.Checked)
				{
					FormDuct formDuct = new FormDuct
					{
						strDuctSystemType = frmElementDetail.cboDuctSystem.SelectedItem.ToString(),
						strDuctType = frmElementDetail.cboDuctSystem.SelectedItem.ToString()
					};
					formDuct.nDuctDimmerOrWidth = ((!string.IsNullOrEmpty(frmElementDetail.textBox1.Text)) ? Convert.ToInt32(frmElementDetail.textBox1.Text) : 100);
					formDuct.nDuctHeight = ((!string.IsNullOrEmpty(frmElementDetail.textBox2.Text)) ? Convert.ToInt32(frmElementDetail.textBox2.Text) : 100);
					formDuct.nHeatPreservation = ((!string.IsNullOrEmpty(frmElementDetail.textBox3.Text)) ? Convert.ToInt32(frmElementDetail.textBox3.Text) : 0);
					formDuct.strGuid = frmElementDetail.strGuid;
					newElement = formDuct;
					tempDucts.Add((FormDuct)newElement);
				}
				else if (frmElementDetail.radioButton3.Checked)
				{
					FormCableTray formCableTray = new FormCableTray
					{
						strCableTraySystemType = frmElementDetail.cboCTSystem.SelectedItem.ToString()
					};
					formCableTray.nCableTrayWidth = ((!string.IsNullOrEmpty(frmElementDetail.textBox1.Text)) ? Convert.ToInt32(frmElementDetail.textBox1.Text) : 100);
					formCableTray.nCableTrayHeight = ((!string.IsNullOrEmpty(frmElementDetail.textBox2.Text)) ? Convert.ToInt32(frmElementDetail.textBox2.Text) : 100);
					formCableTray.strGuid = frmElementDetail.strGuid;
					newElement = formCableTray;
					tempCableTrays.Add((FormCableTray)newElement);
				}
				List<EquipmentInfo> equipmentList = new List<EquipmentInfo>();
				GetBaseLineInfo(equipmentList, false);
				DrawAddedElement(newElement);
			}
		}
		catch (Exception)
		{
			MessageBox.Show(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(1300));
		}
	}

	/// <summary>
	/// Draws one new element 50 units in from the left, with its Y from GetPercent or TopLocation
	/// based on the first level. Only an element drawn while BaseSection.FirstLevel is 0 sets that
	/// level and draws the support trunk and its dimension, and later elements reuse the stored
	/// level. Any other object only refreshes the panel.
	/// </summary>
	[MethodImp(MethodImplOptions.NoInlining)]
	private void DrawAddedElement(object element)
	{
		// FirstLevel is stored scaled by showScale and is unscaled here.
		double firstLevel = BaseSection.FirstLevel / showScale;
		if (element is FormPipe)
		{
			FormPipe formPipe = (FormPipe)element;
			if (firstLevel == 0.0)
			{
				// With no first level yet, one is derived from the element's height plus
				// insulation on both sides. Pipe 100, insulation 10 gives 120 + _layoutLoaction.a +
				// _layoutLoaction.c / 2.
				firstLevel = formPipe.nPipeDimmer + formPipe.nHeatPreservation * 2 + _layoutLoaction.a + _layoutLoaction.c / 2;
			}
			// The centre X is 50 plus half the outer width: a 100 pipe with 10 insulation sits at
			// 50 + 50 + 10 = 110. The diameter is passed as both width and height.
			CreatePipe(50 + formPipe.nPipeDimmer / 2 + formPipe.nHeatPreservation, GetPercent(firstLevel, formPipe.nPipeDimmer, _layoutLoaction.c, formPipe.nHeatPreservation), formPipe.nPipeDimmer, formPipe.nPipeDimmer, formPipe.nHeatPreservation, formPipe.strGuid, formPipe.strPipeSystemType);
		}
		else if (element is FormDuct)
		{
			FormDuct formDuct = (FormDuct)element;
			if (firstLevel == 0.0)
			{
				firstLevel = formDuct.nDuctHeight + formDuct.nHeatPreservation * 2 + _layoutLoaction.a + _layoutLoaction.c / 2;
			}
			CreateDuct(50 + formDuct.nDuctDimmerOrWidth / 2 + formDuct.nHeatPreservation, GetPercent(firstLevel, formDuct.nDuctHeight, _layoutLoaction.c, formDuct.nHeatPreservation), formDuct.nDuctDimmerOrWidth, formDuct.nDuctHeight, formDuct.nHeatPreservation, formDuct.strGuid, formDuct.strDuctSystemType);
		}
		else if (element is FormCableTray)
		{
			FormCableTray formCableTray = (FormCableTray)element;
			if (firstLevel == 0.0)
			{
				// Without a stored level, cable trays use rf or qf in place of a, depending on
				// whether the system type contains a looked-up string, and they add no insulation.
				if (formCableTray.strCableTraySystemType.Contains(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(1218)))
				{
					firstLevel = formCableTray.nCableTrayHeight + _layoutLoaction.rf + _layoutLoaction.c / 2;
				}
				else
				{
					firstLevel = formCableTray.nCableTrayHeight + _layoutLoaction.qf + _layoutLoaction.c / 2;
				}
			}
			CreateCableTray(50 + formCableTray.nCableTrayWidth / 2, TopLocation(firstLevel, formCableTray.nCableTrayHeight, _layoutLoaction.c), formCableTray.nCableTrayWidth, formCableTray.nCableTrayHeight, formCableTray.strGuid, formCableTray.strCableTraySystemType);
		}
		// The derived level is scaled back by showScale so that it matches how it is read at the
		// top, and the support is drawn only on this transition from 0.
		if (BaseSection.FirstLevel == 0.0 && firstLevel > 0.0)
		{
			BaseSection.FirstLevel = firstLevel * showScale;
			SupportSection supportSection = IDrawSupportTrunk(firstLevel, _layoutLoaction.c);
			SupportStandDim(supportSection);
		}
		designPanel.Refresh();
		designPanel.Invalidate();
	}

	/// <summary>
	/// Collects into lstTw the ids of elements in the active Revit view whose category matches
	/// column 0. Each element's system, read through a looked-up parameter as an ElementId, must
	/// also have the name in column 1. A header click has RowIndex -1 and is ignored. When at least
	/// one id is found, the form closes with DialogResult.Abort and lstTw stays filled. Otherwise
	/// the form stays open with lstTw empty.
	/// </summary>
	[MethodImp(MethodImplOptions.NoInlining)]
	private void OnEquipmentCellDoubleClick(object sender, DataGridViewCellEventArgs e)
	{
		int rowIndex = e.RowIndex;
		if (rowIndex < 0)
		{
			return;
		}
		DataGridViewRow dataGridViewRow = dgv_CostSearch.Rows[rowIndex];
		string category = dataGridViewRow.Cells[0].Value.ToString();
		string systemName = dataGridViewRow.Cells[1].Value.ToString();
		string info = dataGridViewRow.Cells[3].Value.ToString();
		List<Autodesk.Revit.DB.Element> elements = new List<Autodesk.Revit.DB.Element>();
		Autodesk.Revit.DB.FilteredElementCollector filteredElementCollector = new Autodesk.Revit.DB.FilteredElementCollector(doc, doc.ActiveView.Id);
		// A category matching none of the three strings leaves elements empty, so lstTw ends up
		// empty and the method returns.
		if (category.Equals(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(558)))
		{
			elements = (from n in filteredElementCollector.OfCategory(BuiltInCategory.OST_DuctCurves).ToElements()
				select n).ToList();
		}
		if (category.Equals(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(566)))
		{
			elements = (from n in filteredElementCollector.OfCategory(BuiltInCategory.OST_PipeCurves).ToElements()
				select n).ToList();
		}
		if (category.Equals(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(574)))
		{
			elements = (from n in filteredElementCollector.OfCategory(BuiltInCategory.OST_CableTray).ToElements()
				select n).ToList();
		}
		lstTw = new List<Autodesk.Revit.DB.ElementId>();
		foreach (Autodesk.Revit.DB.Element item in elements)
		{
			Autodesk.Revit.DB.Parameter parameter = item.GetParameter(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(1328));
			// The parameter and the element it points to are used without checks, so every element
			// of the category must carry that parameter with a resolvable id.
			Autodesk.Revit.DB.ElementId id = parameter.AsElementId();
			string name = doc.GetElement(id).Name;
			if (name.Equals(systemName))
			{
				lstTw.Add(item.Id);
			}
		}
		if (lstTw.Count == 0)
		{
			return;
		}
		DialogResult = DialogResult.Abort;
		Close();
	}

	/// <summary>
	/// Highlights on the canvas the section whose guid is in column 4 of the row of the first
	/// selected cell.
	/// </summary>
	[MethodImp(MethodImplOptions.NoInlining)]
	private void OnEquipmentSelectionChanged(object sender, EventArgs e)
	{
		if (dgv_CostSearch.SelectedCells != null && dgv_CostSearch.SelectedCells.Count > 0)
		{
			DataGridViewCell dataGridViewCell = dgv_CostSearch.SelectedCells[0];
			int rowIndex = dataGridViewCell.RowIndex;
			DataGridViewRow dataGridViewRow = dgv_CostSearch.Rows[rowIndex];
			string text = dataGridViewRow.Cells[4].Value.ToString();
			designPanel.OnSectionSelectedByGuid(text);
		}
	}

	/// <summary>
	/// After confirmation, calls RefreshRoomInfoSection with true. Cancelling changes nothing.
	/// </summary>
	[MethodImp(MethodImplOptions.NoInlining)]
	private void OnResetClick(object sender, EventArgs e)
	{
		if (MessageBox.Show(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(1340), "", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
		{
			RefreshRoomInfoSection(true);
		}
	}

	[MethodImp(MethodImplOptions.NoInlining)]
	private void OnSectionSelectionChanged(object sender, EventArgs e)
	{
		// The section grid keeps its guid in column 2, not column 4. Nothing is selected on the
		// canvas while isRefreshMode is set.
		if (dataGridView1.SelectedCells != null && dataGridView1.SelectedCells.Count > 0 && !isRefreshMode)
		{
			DataGridViewCell dataGridViewCell = dataGridView1.SelectedCells[0];
			int rowIndex = dataGridViewCell.RowIndex;
			DataGridViewRow dataGridViewRow = dataGridView1.Rows[rowIndex];
			// Column 2 of this grid holds the section guid passed to the canvas.
			string text = dataGridViewRow.Cells[2].Value.ToString();
			designPanel.OnSectionSelectedByGuid(text);
		}
	}

	[MethodImp(MethodImplOptions.NoInlining)]
	private void OnFormKeyDown(object sender, KeyEventArgs e)
	{
		if (e.KeyCode == Keys.Escape)
		{
		}
	}

	[MethodImp(MethodImplOptions.NoInlining)]
	private void OnFormClosed(object sender, FormClosedEventArgs e)
	{
		if (lstTw == null || lstTw.Count == 0)
		{
		}
	}

	/// <summary>
	/// Disposes the designer's components container only on an explicit dispose. base.Dispose still
	/// has to run so the form releases its own handle and child controls.
	/// </summary>
	[MethodImp(MethodImplOptions.NoInlining)]
	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}
}
