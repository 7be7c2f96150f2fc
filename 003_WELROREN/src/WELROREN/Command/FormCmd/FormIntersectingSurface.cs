/*
 * Runs a Windows Forms dialog in a Revit add-in where the user places pipes, cable trays and ducts
 * on a rectangular cross-section and sees them drawn to scale. The constructor fills the system
 * and type lists from the Revit document. It then draws the section rectangle and builds a tree
 * with one category node per kind. Each add button reads the form fields, appends a record to
 * lstPipes, lstCables or lstDucts, adds a matching tree child, and draws the shape with two
 * dimension tags. Finishing copies the drawn positions back into those records and closes with OK.
 * The context menu deletes one record from the tree, its list and the drawing together.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using RenvoRa;
using RenvoRa.Section;
using RenvoRa.Section.AIPathSection;
using RenvoRa.Types;
using WELROREN.DataModel;
using WELROREN.Utils;
using JalleNia.CloudFamily.Utils;
using Color = System.Drawing.Color;
using Form = System.Windows.Forms.Form;
using Point = System.Drawing.Point;

namespace WELROREN.Command.FormCmd
{
	public class FormIntersectingSurface : Form
	{
		/// <summary>
		/// Revit document the constructor reads pipe, duct and cable tray types from.
		/// </summary>
		private Document m_Doc;

		/// <summary>
		/// Colour of every dimension tag the add buttons draw.
		/// </summary>
		private Color m_rectColor = Color.FromArgb(0, 255, 0);

		/// <summary>
		/// Drawing list handed to the design panel by InitShowRectObject, which creates it when it
		/// is still null.
		/// </summary>
		public DrawInfoManager DrawInfoOperator = null;

		/// <summary>
		/// Case name and integer height and width of the section. ShowIntersectSurface refreshes
		/// it, and every pipe, duct and cable tray record is given this same instance as its
		/// Surface.
		/// </summary>
		public FormISClass InersectSurFace = new FormISClass();

		/// <summary>
		/// Root tree node for the current case; the add buttons and the delete menu find its three
		/// category children by their text.
		/// </summary>
		private TreeNode m_NodeSurface = null;

		/// <summary>
		/// Records added by the pipe button; lstDucts and lstCables work the same way. The nth
		/// record pairs with the nth child of its category node, and the delete menu relies on that
		/// pairing.
		/// </summary>
		public List<FormPipe> lstPipes = new List<FormPipe>();

		public List<FormDuct> lstDucts = new List<FormDuct>();

		public List<FormCableTray> lstCables = new List<FormCableTray>();

		/// <summary>
		/// Ratio of panel units to section units from ComputeScaleFactor; ShowIntersectSurface sets
		/// it, and every drawn shape is given it.
		/// </summary>
		private double scaleFactor = 1.0;

		/// <summary>
		/// Distance in section units from the drawing origin to the section's top edge (m_W_TtagPos
		/// is the same for the left edge). The add buttons add it to the typed offsets so those
		/// offsets are measured from the section's edges.
		/// </summary>
		private int m_H_TtagPos = 0;

		private int m_W_TtagPos = 0;

		private IContainer components = null;

		private GroupBox Basicparametergroup;

		private Label label4;

		private Label label3;

		private Label label2;

		private Label label1;

		private TextBox textheight;

		private TextBox textwidth;

		private Button BtnRefresh;

		private GroupBox Pipeparametergroup;

		private Label label11;

		private ComboBox TypeComboBox;

		private Button button6;

		private Label label10;

		private Label label9;

		private TextBox textBox1;

		private Label label8;

		private ComboBox SystemType;

		private Label label7;

		private Label label6;

		private Label label5;

		private TextBox Lx_Coordinate;

		private Label label31;

		private TextBox Lx_Coordinate_text;

		private GroupBox Ductparametergroup;

		private Label label22;

		private Label label21;

		private TextBox Width_Size_text;

		private Label label20;

		private ComboBox Duct_Type;

		private Button button5;

		private Label label12;

		private Label label13;

		private TextBox Hight_Size_text;

		private Label label14;

		private ComboBox Duct_SystemType;

		private Label label15;

		private Label label16;

		private Label label17;

		private TextBox Dy_Coordinate;

		private Label label18;

		private TextBox Dy_Coordinate_text;

		private GroupBox groupBox1;

		private Label label23;

		private Label label19;

		private TextBox Width_Size;

		private Button button1;

		private Label label24;

		private Label label25;

		private TextBox Height_Size;

		private Label label26;

		private ComboBox CaleTray_SystemType;

		private Label label27;

		private Label label28;

		private Label label29;

		private TextBox Dx_Coordinate;

		private Label label30;

		private TextBox Dx_Coordinate_text;

		private GroupBox groupBox2;

		private ListBox FormsList;

		private TreeView Intersectiontree;

		private TextBox CaseTextBox;

		private Label label32;

		private Button DeleteBtn;

		private Button nodeButton;

		private ContextMenuStrip contextMenuStrip1;

		private ToolStripMenuItem toolStripMenuItem1;

		/// <summary>
		/// Canvas that shows every shape; its _DrawInfoOperator holds all drawn sections.
		/// </summary>
		private DesignPanel m_rectDesignPanel;

		/// <summary>
		/// height and width are truncated for the size boxes, so 1999.7 becomes "1999".
		/// ComputeScaleFactor and ShowIntersectSurface later read these boxes back with int.Parse.
		/// </summary>
		public FormIntersectingSurface(Document m_Doc, double height, double width)
		{
			// Must come first, because the controls filled below are created here.
			InitializeComponent();
			textwidth.Text = ((int)width).ToString();
			textheight.Text = ((int)height).ToString();
			this.m_Doc = m_Doc;
			List<string> elementNameByClass = RevitToolsHelp.GetElementNameByClass(typeof(PipingSystemType), this.m_Doc);
			foreach (string item in elementNameByClass)
			{
				SystemType.Items.Add(item);
			}
			// Each combo box selects its first entry only when the document has one; otherwise
			// SelectedIndex stays -1 and Text stays empty.
			if (SystemType.Items.Count > 0)
			{
				SystemType.SelectedIndex = 0;
			}
			List<string> elementNameByClass2 = RevitToolsHelp.GetElementNameByClass(typeof(PipeType), this.m_Doc);
			foreach (string item2 in elementNameByClass2)
			{
				TypeComboBox.Items.Add(item2);
			}
			if (TypeComboBox.Items.Count > 0)
			{
				TypeComboBox.SelectedIndex = 0;
			}
			List<Autodesk.Revit.DB.Mechanical.MechanicalSystemType> lst_MechanicalSystemType = GetLst_MechanicalSystemType(this.m_Doc);
			foreach (Autodesk.Revit.DB.Mechanical.MechanicalSystemType item3 in lst_MechanicalSystemType)
			{
				Duct_SystemType.Items.Add(item3.Name);
			}
			if (Duct_SystemType.Items.Count > 0)
			{
				Duct_SystemType.SelectedIndex = 0;
			}
			ElementClassFilter filter = new ElementClassFilter(typeof(Autodesk.Revit.DB.Mechanical.DuctType));
			IEnumerator<Element> enumerator4 = new FilteredElementCollector(this.m_Doc).WherePasses(filter).GetEnumerator();
			// num keeps the index of the last duct type whose text contains "圆形", so a round type
			// is preselected; with none it stays 0. Types listed as rectangular, round, round give
			// num = 2.
			int num = 0;
			int num2 = 0;
			while (enumerator4.MoveNext())
			{
				Element current = enumerator4.Current;
				// Entries read "family:type", the same text DuctButton_Click stores and tests for
				// "圆形".
				string text = ((ElementType)current).FamilyName + @":" + current.Name;
				Duct_Type.Items.Add(text);
				if (text.Contains("圆形"))
				{
					num = num2;
				}
				num2++;
			}
			if (Duct_Type.Items.Count > 0)
			{
				// Moving the index off -1 raises SelectedIndexChanged, so
				// comboBox1_SelectedIndexChanged sets the size label and the height box for the
				// chosen type.
				Duct_Type.SelectedIndex = num;
			}
			foreach (Element item4 in new FilteredElementCollector(this.m_Doc).OfClass(typeof(Autodesk.Revit.DB.Electrical.CableTrayType)).ToElements())
			{
				CaleTray_SystemType.Items.Add(item4.Name);
			}
			if (CaleTray_SystemType.Items.Count > 0)
			{
				CaleTray_SystemType.SelectedIndex = 0;
			}
			// InitShowRectObject runs first so the panel has its drawing list before
			// ShowIntersectSurface clears and fills it.
			InitShowRectObject();
			ShowIntersectSurface();
		}

		/// <summary>
		/// Creates the DrawInfoManager only once and passes it to the design panel through InitUI.
		/// </summary>
		private void InitShowRectObject()
		{
			if (DrawInfoOperator == null)
			{
				DrawInfoOperator = new DrawInfoManager();
			}
			m_rectDesignPanel.InitUI(DrawInfoOperator);
		}

		/// <summary>
		/// OfClass already narrows the elements; the pattern match casts each one to
		/// MechanicalSystemType so the caller can read its Name.
		/// </summary>
		private List<Autodesk.Revit.DB.Mechanical.MechanicalSystemType> GetLst_MechanicalSystemType(Document doc)
		{
			ICollection<Element> collection = new FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.Mechanical.MechanicalSystemType)).ToElements();
			List<Autodesk.Revit.DB.Mechanical.MechanicalSystemType> list = new List<Autodesk.Revit.DB.Mechanical.MechanicalSystemType>();
			foreach (Element item in collection)
			{
				if (!(item is Autodesk.Revit.DB.Mechanical.MechanicalSystemType t))
				{
					continue;
				}
				list.Add(t);
			}
			return list;
		}

		/// <summary>
		/// Runs on every change of Duct_Type, including the selection the constructor makes.
		/// </summary>
		private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
		{
			string text = Duct_Type.Text;
			// A type counts as rectangular only if it contains "矩形" and not "圆形". The height
			// box is disabled only for round ("圆形") types, whose diameter DuctButton_Click also
			// takes as the height.
			if (text.Contains("矩形") && !text.Contains("圆形"))
			{
				label21.Text = "长";
				Hight_Size_text.Enabled = true;
				label13.Enabled = true;
			}
			else
			{
				label21.Text = "直径";
				// A type text with neither word falls here, so the label reads as a diameter while
				// the height box stays enabled.
				Hight_Size_text.Enabled = !text.Contains("圆形");
				label13.Enabled = !text.Contains("圆形");
			}
		}

		/// <summary>
		/// Handler of the finish button. Sorts every drawn shape by kind; the TagSection dimension
		/// tags match none of the three kinds and are skipped.
		/// </summary>
		private void btn_addPipeInfo(object sender, EventArgs e)
		{
			List<RecDuctSection> list = new List<RecDuctSection>();
			List<PipeSection> lstPipe = new List<PipeSection>();
			List<CableTraySection> lstCableTray = new List<CableTraySection>();
			foreach (BaseSection lstSection in m_rectDesignPanel._DrawInfoOperator.AllSections)
			{
				if (lstSection is RecDuctSection item)
				{
					list.Add(item);
				}
				else if (lstSection is PipeSection item2)
				{
					lstPipe.Add(item2);
				}
				else if (lstSection is CableTraySection item3)
				{
					lstCableTray.Add(item3);
				}
			}
			// Each list writes its sections' positions back into lstDucts, lstPipes and lstCables.
			SaveEquipemnt(list);
			SaveEquipemnt(lstPipe);
			SaveEquipemnt(lstCableTray);
			// A caller that sees OK can then read the updated lstPipes, lstDucts and lstCables.
			base.DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Divides each drawn pipe's size and location by ComputeScaleFactor's result and rounds
		/// with Convert.ToInt32. It writes the position into the first lstPipes record with the
		/// same diameter and system name. A match needs the rounded size to equal the typed
		/// integer; a pipe with no match changes nothing.
		/// </summary>
		private void SaveEquipemnt(List<PipeSection> lstPipe)
		{
			// Section width, used when IsHAlign is false to measure X from the right edge: a
			// scaled X of 300 with width 2000 gives an Xlocation of 1700.
			double width = double.Parse(textwidth.Text);
			double num = ComputeScaleFactor();
			foreach (PipeSection item in lstPipe)
			{
				EquipmentData equipinfo = new EquipmentData
				{
					ProjectGuid = item.Id,
					LineType = "管道",
					Height = Convert.ToInt32(item.HDiameter / num),
					Width = Convert.ToInt32(item.WDiameter / num),
					HAlign = Convert.ToBoolean(item.IsHAlign),
					Xlocation = Convert.ToBoolean(item.IsHAlign) ? Convert.ToInt32(item.Location.X / num) : Convert.ToInt32(width - item.Location.X / num),
					Ylocation = Convert.ToInt32(item.Location.Y / num),
					LineSystemName = item.SystemName,
					projectID = 1,
					HeatPreservation = Convert.ToInt32(item.HeatPreservation / num),
					SectionLevel = item.GetLevel()
				};
				foreach (FormPipe lstPipe2 in lstPipes)
				{
					if (lstPipe2.nPipeDimmer == equipinfo.Width && lstPipe2.nPipeDimmer == equipinfo.Height && lstPipe2.strPipeSystemType == equipinfo.LineSystemName)
					{
						lstPipe2.nPipeLeft = equipinfo.Xlocation;
						lstPipe2.nPipeTop = equipinfo.Ylocation;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Same conversion for cable trays, matched on width, height and system name; unlike the
		/// other two, it sets no HeatPreservation.
		/// </summary>
		private void SaveEquipemnt(List<CableTraySection> lstCableTray)
		{
			double width = double.Parse(textwidth.Text);
			double num = ComputeScaleFactor();
			foreach (CableTraySection item in lstCableTray)
			{
				EquipmentData equipinfo = new EquipmentData
				{
					ProjectGuid = item.Id,
					LineType = "电缆桥架",
					Height = Convert.ToInt32(item.height / num),
					Width = Convert.ToInt32(item.width / num),
					HAlign = Convert.ToBoolean(item.IsHAlign),
					Xlocation = Convert.ToBoolean(item.IsHAlign) ? Convert.ToInt32(item.Location.X / num) : Convert.ToInt32(width - item.Location.X / num),
					Ylocation = Convert.ToInt32(item.Location.Y / num),
					LineSystemName = item.SystemName,
					projectID = 1,
					SectionLevel = item.GetLevel()
				};
				foreach (FormCableTray lstCable in lstCables)
				{
					if (lstCable.nCableTrayWidth == equipinfo.Width && lstCable.nCableTrayHeight == equipinfo.Height && lstCable.strCableTraySystemType == equipinfo.LineSystemName)
					{
						lstCable.nCableTrayLeft = equipinfo.Xlocation;
						lstCable.nCableTrayTop = equipinfo.Ylocation;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Same conversion for ducts drawn as rectangles.
		/// </summary>
		private void SaveEquipemnt(List<RecDuctSection> lstDuct)
		{
			double width = double.Parse(textwidth.Text);
			double num = ComputeScaleFactor();
			foreach (RecDuctSection item in lstDuct)
			{
				EquipmentData equipinfo = new EquipmentData
				{
					ProjectGuid = item.Id,
					LineType = "风管",
					Height = Convert.ToInt32(item.height / num),
					Width = Convert.ToInt32(item.width / num),
					HAlign = Convert.ToBoolean(item.IsHAlign),
					Xlocation = Convert.ToBoolean(item.IsHAlign) ? Convert.ToInt32(item.Location.X / num) : Convert.ToInt32(width - item.Location.X / num),
					Ylocation = Convert.ToInt32(item.Location.Y / num),
					LineSystemName = item.SystemName,
					projectID = 1,
					HeatPreservation = Convert.ToInt32(item.HeatPreservation / num),
					SectionLevel = item.GetLevel()
				};
				foreach (FormDuct lstDuct2 in lstDucts)
				{
					// Matches on height, width and system name. Only the first match is updated.
					if (lstDuct2.nDuctHeight == equipinfo.Height && lstDuct2.nDuctDimmerOrWidth == equipinfo.Width && lstDuct2.strDuctSystemType == equipinfo.LineSystemName)
					{
						lstDuct2.nDuctLeft = equipinfo.Xlocation;
						lstDuct2.nDuctTop = equipinfo.Ylocation;
						break;
					}
				}
			}
		}

		private void btn_cancel(object sender, EventArgs e)
		{
			base.DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// Returns the smaller of 490/height and 490/width so the whole section fits within 490
		/// panel units each way. For height 2000 and width 1000 these are 0.245 and 0.49, so 0.245
		/// is returned. int.Parse throws on non-integer text, and a zero size gives an infinite
		/// ratio.
		/// </summary>
		private double ComputeScaleFactor()
		{
			double num = int.Parse(textheight.Text);
			double num2 = int.Parse(textwidth.Text);
			double num3 = 490.0 / num;
			double num4 = 490.0 / num2;
			if (num3 > num4)
			{
				return num4;
			}
			return num3;
		}

		/// <summary>
		/// Rebuilds the case from the size boxes. It clears the drawing, the tree and the case
		/// list, recreates the root with its three category nodes, recomputes scaleFactor and draws
		/// the section rectangle.
		/// </summary>
		private void ShowIntersectSurface()
		{
			m_rectDesignPanel._DrawInfoOperator.Clear();
			Intersectiontree.Nodes.Clear();
			FormsList.Items.Clear();
			InersectSurFace.strCaseName = CaseTextBox.Text;
			InersectSurFace.nHeight = int.Parse(textheight.Text);
			InersectSurFace.nWidth = int.Parse(textwidth.Text);
			Intersectiontree.Nodes.Clear();
			TreeNode treeNode = (m_NodeSurface = new TreeNode(InersectSurFace.strCaseName + @":" + InersectSurFace.nHeight + @"*" + InersectSurFace.nWidth));
			// These texts are the keys the add buttons and the delete menu search for.
			treeNode.Nodes.Add("管道");
			treeNode.Nodes.Add("电缆桥架");
			treeNode.Nodes.Add("风管");
			Intersectiontree.Nodes.Add(treeNode);
			FormsList.Items.Add(InersectSurFace.strCaseName);
			scaleFactor = ComputeScaleFactor();
			// The location is 250/scaleFactor in section units, so with scaleFactor applied the
			// section's centre sits at 250 panel units.
			RecDuctSection xSection = new RecDuctSection(new PointF((float)(250.0 / scaleFactor), (float)(250.0 / scaleFactor)), InersectSurFace.nWidth, InersectSurFace.nHeight, 0.0, scaleFactor, Color.White);
			m_rectDesignPanel._DrawInfoOperator.Add(xSection);
			m_rectDesignPanel.Refresh();
			m_rectDesignPanel.Invalidate();
			// Top edge in section units, 250/scaleFactor − nHeight/2. For 2000 × 2000, scaleFactor
			// is 0.245, so (250 − 1000 × 0.245) / 0.245 ≈ 20.4 is stored as 20. nHeight/2 is
			// integer division, so an odd size drops its half.
			m_H_TtagPos = (int)((250.0 - (double)(InersectSurFace.nHeight / 2) * scaleFactor) / scaleFactor);
			m_W_TtagPos = (int)((250.0 - (double)(InersectSurFace.nWidth / 2) * scaleFactor) / scaleFactor);
			m_NodeSurface.ExpandAll();
		}

		/// <summary>
		/// Handler of BtnRefresh, which the designer keeps hidden.
		/// </summary>
		private void BtnRefresh_Click(object sender, EventArgs e)
		{
			ShowIntersectSurface();
		}

		/// <summary>
		/// Reads the pipe fields, adds a tree child under the pipe category, then draws the pipe
		/// with tags to its top and left offsets. A non-integer field makes int.Parse throw before
		/// anything is added.
		/// </summary>
		private void PipeButton_Click(object sender, EventArgs e)
		{
			FormPipe formPipe = new FormPipe();
			formPipe.Surface = InersectSurFace;
			formPipe.nPipeTop = int.Parse(Lx_Coordinate_text.Text);
			formPipe.nPipeLeft = int.Parse(Lx_Coordinate.Text);
			formPipe.strPipeSystemType = SystemType.Text;
			formPipe.strPipeType = TypeComboBox.Text;
			formPipe.nPipeDimmer = int.Parse(textBox1.Text);
			formPipe.LstSection = new List<BaseSection>();
			string text = @"(" + formPipe.strPipeSystemType + ":" + formPipe.strPipeType + ":" + formPipe.nPipeDimmer;
			TreeNode treeNode = new TreeNode(text);
			// Nothing is added while no case root exists.
			if (m_NodeSurface == null)
			{
				MessageBox.Show("先添加曲面信息");
				return;
			}
			foreach (TreeNode node in m_NodeSurface.Nodes)
			{
				if (node.Text.Equals("管道"))
				{
					node.Nodes.Add(treeNode);
				}
			}
			// Centre = offset + half the size + edge position. A top offset of 20, a diameter of
			// 20 and m_H_TtagPos of 20 give y = 50; diameter/2 is integer division.
			int num = formPipe.nPipeTop + formPipe.nPipeDimmer / 2 + m_H_TtagPos;
			int num2 = formPipe.nPipeLeft + formPipe.nPipeDimmer / 2 + m_W_TtagPos;
			PipeSection item = new PipeSection(new PointF(num2, num), formPipe.nPipeDimmer, formPipe.nPipeDimmer, 0.0, scaleFactor, Color.Black);
			// SaveEquipemnt finds the form's pipe by diameter and system name.
			item.SystemName = formPipe.strPipeSystemType;
			// In that example the top tag runs from the pipe's top edge at y = 40 up by nPipeTop
			// to the section's top edge at y = 20; the left tag does the same horizontally.
			TagSection pPipe_Top_TagSection = new TagSection(new PointF(num2, num - formPipe.nPipeDimmer / 2), new PointF(num2, num - formPipe.nPipeDimmer / 2 - formPipe.nPipeTop), scaleFactor, formPipe.nPipeTop.ToString(), 10, m_rectColor);
			TagSection pPipe_Left_TagSection = new TagSection(new PointF(num2 - formPipe.nPipeDimmer / 2, num), new PointF(num2 - formPipe.nPipeDimmer / 2 - formPipe.nPipeLeft, num), scaleFactor, formPipe.nPipeLeft.ToString(), 10, m_rectColor);
			m_rectDesignPanel._DrawInfoOperator.Add(pPipe_Top_TagSection);
			m_rectDesignPanel._DrawInfoOperator.Add(pPipe_Left_TagSection);
			m_rectDesignPanel._DrawInfoOperator.Add(item);
			m_rectDesignPanel.Refresh();
			m_rectDesignPanel.Invalidate();
			// The record keeps the shape and both tags so the delete menu can remove all three
			// from the panel.
			formPipe.LstSection.Add(item);
			formPipe.LstSection.Add(pPipe_Top_TagSection);
			formPipe.LstSection.Add(pPipe_Left_TagSection);
			// The record is appended just as its tree child was, so both sit at the same index.
			lstPipes.Add(formPipe);
			m_NodeSurface.ExpandAll();
		}

		/// <summary>
		/// Same steps as PipeButton_Click for a cable tray, which has a separate width and height.
		/// </summary>
		private void CaleTrayButton_Click(object sender, EventArgs e)
		{
			FormCableTray formCableTray = new FormCableTray();
			formCableTray.Surface = InersectSurFace;
			formCableTray.nCableTrayTop = int.Parse(Dx_Coordinate_text.Text);
			formCableTray.nCableTrayLeft = int.Parse(Dx_Coordinate.Text);
			formCableTray.strCableTraySystemType = CaleTray_SystemType.Text;
			formCableTray.nCableTrayWidth = int.Parse(Width_Size.Text);
			formCableTray.nCableTrayHeight = int.Parse(Height_Size.Text);
			formCableTray.LstSection = new List<BaseSection>();
			string text = @"(" + formCableTray.strCableTraySystemType + ":" + formCableTray.nCableTrayHeight + @"*" + formCableTray.nCableTrayWidth;
			TreeNode treeNode = new TreeNode(text);
			if (m_NodeSurface == null)
			{
				MessageBox.Show("先添加曲面信息");
				return;
			}
			foreach (TreeNode node in m_NodeSurface.Nodes)
			{
				if (node.Text.Equals("电缆桥架"))
				{
					node.Nodes.Add(treeNode);
				}
			}
			int num = formCableTray.nCableTrayTop + formCableTray.nCableTrayHeight / 2 + m_H_TtagPos;
			int num2 = formCableTray.nCableTrayLeft + formCableTray.nCableTrayWidth / 2 + m_W_TtagPos;
			CableTraySection item = new CableTraySection(new PointF(num2, num), formCableTray.nCableTrayWidth, formCableTray.nCableTrayHeight, scaleFactor, Color.Black);
			item.SystemName = formCableTray.strCableTraySystemType;
			TagSection pCaleTray_Top_TagSection = new TagSection(new PointF(num2, num - formCableTray.nCableTrayHeight / 2), new PointF(num2, num - formCableTray.nCableTrayHeight / 2 - formCableTray.nCableTrayTop), scaleFactor, formCableTray.nCableTrayTop.ToString(), 10, m_rectColor);
			TagSection pCaleTray_Left_TagSection = new TagSection(new PointF(num2 - formCableTray.nCableTrayWidth / 2, num), new PointF(num2 - formCableTray.nCableTrayWidth / 2 - formCableTray.nCableTrayLeft, num), scaleFactor, formCableTray.nCableTrayLeft.ToString(), 10, m_rectColor);
			m_rectDesignPanel._DrawInfoOperator.Add(pCaleTray_Top_TagSection);
			m_rectDesignPanel._DrawInfoOperator.Add(pCaleTray_Left_TagSection);
			m_rectDesignPanel._DrawInfoOperator.Add(item);
			m_rectDesignPanel.Refresh();
			m_rectDesignPanel.Invalidate();
			formCableTray.LstSection.Add(item);
			formCableTray.LstSection.Add(pCaleTray_Top_TagSection);
			formCableTray.LstSection.Add(pCaleTray_Left_TagSection);
			lstCables.Add(formCableTray);
			m_NodeSurface.ExpandAll();
		}

		/// <summary>
		/// Same steps for a duct: round types are drawn as a circle of the typed diameter, others
		/// as a width × height rectangle.
		/// </summary>
		private void DuctButton_Click(object sender, EventArgs e)
		{
			FormDuct formDuct = new FormDuct();
			formDuct.Surface = InersectSurFace;
			formDuct.nDuctTop = int.Parse(Dy_Coordinate_text.Text);
			formDuct.nDuctLeft = int.Parse(Dy_Coordinate.Text);
			formDuct.strDuctSystemType = Duct_SystemType.Text;
			formDuct.strDuctType = Duct_Type.Text;
			formDuct.nDuctHeight = int.Parse(Hight_Size_text.Text);
			formDuct.nDuctDimmerOrWidth = int.Parse(Width_Size_text.Text);
			formDuct.LstSection = new List<BaseSection>();
			string text = @"(" + formDuct.strDuctSystemType + ":" + formDuct.strDuctType + ":" + formDuct.nDuctHeight + @"*" + formDuct.nDuctDimmerOrWidth;
			TreeNode treeNode = new TreeNode(text);
			if (m_NodeSurface == null)
			{
				MessageBox.Show("先添加曲面信息");
				return;
			}
			foreach (TreeNode node in m_NodeSurface.Nodes)
			{
				if (node.Text.Equals("风管"))
				{
					node.Nodes.Add(treeNode);
				}
			}
			// flag stays true for type texts without "圆形", which take the rectangle branch below.
			bool flag = true;
			// For round ("圆形") types the height box is disabled, so the diameter is copied into
			// the height. The tags and centre below then use the circle's size.
			if (formDuct.strDuctType.Contains("圆形"))
			{
				formDuct.nDuctHeight = formDuct.nDuctDimmerOrWidth;
				flag = false;
			}
			int num = formDuct.nDuctTop + formDuct.nDuctHeight / 2 + m_H_TtagPos;
			int num2 = formDuct.nDuctLeft + formDuct.nDuctDimmerOrWidth / 2 + m_W_TtagPos;
			if (flag)
			{
				if (formDuct.strDuctType.Contains("圆形"))
				{
					PipeSection item = new PipeSection(new PointF(num2, num), formDuct.nDuctDimmerOrWidth, formDuct.nDuctDimmerOrWidth, 0.0, scaleFactor, Color.Brown);
					item.SystemName = formDuct.strDuctSystemType;
					m_rectDesignPanel._DrawInfoOperator.Add(item);
					formDuct.LstSection.Add(item);
				}
				else
				{
					RecDuctSection item2 = new RecDuctSection(new PointF(num2, num), formDuct.nDuctDimmerOrWidth, formDuct.nDuctHeight, 0.0, scaleFactor, Color.Brown);
					item2.SystemName = formDuct.strDuctSystemType;
					m_rectDesignPanel._DrawInfoOperator.Add(item2);
					formDuct.LstSection.Add(item2);
				}
			}
			else
			{
				PipeSection item3 = new PipeSection(new PointF(num2, num), formDuct.nDuctDimmerOrWidth, formDuct.nDuctHeight, 0.0, scaleFactor, Color.Brown);
				item3.SystemName = formDuct.strDuctSystemType;
				m_rectDesignPanel._DrawInfoOperator.Add(item3);
				formDuct.LstSection.Add(item3);
			}
			TagSection pDuct_Top_TagSection = new TagSection(new PointF(num2, num - formDuct.nDuctHeight / 2), new PointF(num2, num - formDuct.nDuctHeight / 2 - formDuct.nDuctTop), scaleFactor, formDuct.nDuctTop.ToString(), 10, m_rectColor);
			TagSection pDuct_Left_TagSection = new TagSection(new PointF(num2 - formDuct.nDuctDimmerOrWidth / 2, num), new PointF(num2 - formDuct.nDuctDimmerOrWidth / 2 - formDuct.nDuctLeft, num), scaleFactor, formDuct.nDuctLeft.ToString(), 10, m_rectColor);
			m_rectDesignPanel._DrawInfoOperator.Add(pDuct_Top_TagSection);
			m_rectDesignPanel._DrawInfoOperator.Add(pDuct_Left_TagSection);
			m_rectDesignPanel.Refresh();
			m_rectDesignPanel.Invalidate();
			formDuct.LstSection.Add(pDuct_Top_TagSection);
			formDuct.LstSection.Add(pDuct_Left_TagSection);
			lstDucts.Add(formDuct);
			m_NodeSurface.ExpandAll();
		}

		/// <summary>
		/// Left and middle clicks are ignored, and a right click over empty space selects nothing.
		/// </summary>
		private void Intersectiontree_MouseClick(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Right)
			{
				return;
			}
			Point point = new Point(e.X, e.Y);
			TreeNode nodeAt = Intersectiontree.GetNodeAt(point);
			if (nodeAt != null)
			{
				switch (nodeAt.Name)
				{
				case "@ductText":
					nodeAt.ContextMenuStrip = contextMenuStrip1;
					break;
				}
				// The delete menu acts on SelectedNode, so a right-click must select the node
				// under the mouse.
				Intersectiontree.SelectedNode = nodeAt;
			}
		}

		/// <summary>
		/// Handler of the delete menu item. Any exception, such as having no selected node or an
		/// index past the list end, is swallowed, so the click then does nothing.
		/// </summary>
		private void toolStripMenuItem1_Click(object sender, EventArgs e)
		{
			try
			{
				// Only an item node (level 2, under its category node) stands for a list entry;
				// the case and category nodes are left as they are. The category is its parent's
				// text, and the node's Index within its category selects the matching list entry.
				if (Intersectiontree.SelectedNode.Level != 2)
				{
					return;
				}
				string category = Intersectiontree.SelectedNode.Parent.Text;
				int index = Intersectiontree.SelectedNode.Index;
				if (category.Equals("管道"))
				{
					foreach (BaseSection lstSection in lstPipes[index].LstSection)
					{
						m_rectDesignPanel._DrawInfoOperator.Delete(lstSection);
					}
					lstPipes.RemoveAt(index);
				}
				if (category.Equals("风管"))
				{
					foreach (BaseSection lstSection2 in lstDucts[index].LstSection)
					{
						m_rectDesignPanel._DrawInfoOperator.Delete(lstSection2);
					}
					lstDucts.RemoveAt(index);
				}
				if (category.Equals("电缆桥架"))
				{
					foreach (BaseSection lstSection3 in lstCables[index].LstSection)
					{
						m_rectDesignPanel._DrawInfoOperator.Delete(lstSection3);
					}
					lstCables.RemoveAt(index);
				}
				m_rectDesignPanel.Refresh();
				m_rectDesignPanel.Invalidate();
				// Removing the node shifts its later siblings down by one, as RemoveAt did to the
				// list, so tree and list indices stay paired.
				Intersectiontree.SelectedNode.Remove();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Wired to the tree's double-click and has no body; listBox1_MouseLeave is wired to the
		/// tree's mouse-leave the same way.
		/// </summary>
		private void listBox1_MouseDoubleClick(object sender, MouseEventArgs e)
		{
		}

		private void listBox1_MouseLeave(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// components includes the context menu, which is built with it in InitializeComponent.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds, places and wires the controls. The Duct_Type selection change goes to
		/// comboBox1_SelectedIndexChanged, the three add buttons to their handlers, the finish
		/// button to btn_addPipeInfo and the tree's menu item to the delete handler. The size boxes
		/// are disabled; BtnRefresh and DeleteBtn are hidden, and DeleteBtn is wired to btn_cancel.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			Basicparametergroup = new System.Windows.Forms.GroupBox();
			CaseTextBox = new System.Windows.Forms.TextBox();
			label32 = new System.Windows.Forms.Label();
			label4 = new System.Windows.Forms.Label();
			label3 = new System.Windows.Forms.Label();
			label2 = new System.Windows.Forms.Label();
			label1 = new System.Windows.Forms.Label();
			textheight = new System.Windows.Forms.TextBox();
			textwidth = new System.Windows.Forms.TextBox();
			BtnRefresh = new System.Windows.Forms.Button();
			Pipeparametergroup = new System.Windows.Forms.GroupBox();
			label11 = new System.Windows.Forms.Label();
			TypeComboBox = new System.Windows.Forms.ComboBox();
			button6 = new System.Windows.Forms.Button();
			label10 = new System.Windows.Forms.Label();
			label9 = new System.Windows.Forms.Label();
			textBox1 = new System.Windows.Forms.TextBox();
			label8 = new System.Windows.Forms.Label();
			SystemType = new System.Windows.Forms.ComboBox();
			label7 = new System.Windows.Forms.Label();
			label6 = new System.Windows.Forms.Label();
			label5 = new System.Windows.Forms.Label();
			Lx_Coordinate = new System.Windows.Forms.TextBox();
			label31 = new System.Windows.Forms.Label();
			Lx_Coordinate_text = new System.Windows.Forms.TextBox();
			Ductparametergroup = new System.Windows.Forms.GroupBox();
			label22 = new System.Windows.Forms.Label();
			label21 = new System.Windows.Forms.Label();
			Width_Size_text = new System.Windows.Forms.TextBox();
			label20 = new System.Windows.Forms.Label();
			Duct_Type = new System.Windows.Forms.ComboBox();
			button5 = new System.Windows.Forms.Button();
			label12 = new System.Windows.Forms.Label();
			label13 = new System.Windows.Forms.Label();
			Hight_Size_text = new System.Windows.Forms.TextBox();
			label14 = new System.Windows.Forms.Label();
			Duct_SystemType = new System.Windows.Forms.ComboBox();
			label15 = new System.Windows.Forms.Label();
			label16 = new System.Windows.Forms.Label();
			label17 = new System.Windows.Forms.Label();
			Dy_Coordinate = new System.Windows.Forms.TextBox();
			label18 = new System.Windows.Forms.Label();
			Dy_Coordinate_text = new System.Windows.Forms.TextBox();
			groupBox1 = new System.Windows.Forms.GroupBox();
			label23 = new System.Windows.Forms.Label();
			label19 = new System.Windows.Forms.Label();
			Width_Size = new System.Windows.Forms.TextBox();
			button1 = new System.Windows.Forms.Button();
			label24 = new System.Windows.Forms.Label();
			label25 = new System.Windows.Forms.Label();
			Height_Size = new System.Windows.Forms.TextBox();
			label26 = new System.Windows.Forms.Label();
			CaleTray_SystemType = new System.Windows.Forms.ComboBox();
			label27 = new System.Windows.Forms.Label();
			label28 = new System.Windows.Forms.Label();
			label29 = new System.Windows.Forms.Label();
			Dx_Coordinate = new System.Windows.Forms.TextBox();
			label30 = new System.Windows.Forms.Label();
			Dx_Coordinate_text = new System.Windows.Forms.TextBox();
			groupBox2 = new System.Windows.Forms.GroupBox();
			FormsList = new System.Windows.Forms.ListBox();
			Intersectiontree = new System.Windows.Forms.TreeView();
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			DeleteBtn = new System.Windows.Forms.Button();
			nodeButton = new System.Windows.Forms.Button();
			m_rectDesignPanel = new RenvoRa.DesignPanel();
			Basicparametergroup.SuspendLayout();
			Pipeparametergroup.SuspendLayout();
			Ductparametergroup.SuspendLayout();
			groupBox1.SuspendLayout();
			groupBox2.SuspendLayout();
			this.contextMenuStrip1.SuspendLayout();
			base.SuspendLayout();
			Basicparametergroup.BackColor = System.Drawing.Color.White;
			Basicparametergroup.Controls.Add(CaseTextBox);
			Basicparametergroup.Controls.Add(label32);
			Basicparametergroup.Controls.Add(label4);
			Basicparametergroup.Controls.Add(label3);
			Basicparametergroup.Controls.Add(label2);
			Basicparametergroup.Controls.Add(label1);
			Basicparametergroup.Controls.Add(textheight);
			Basicparametergroup.Controls.Add(textwidth);
			Basicparametergroup.Controls.Add(BtnRefresh);
			Basicparametergroup.Location = new System.Drawing.Point(3, 6);
			Basicparametergroup.Margin = new System.Windows.Forms.Padding(4);
			Basicparametergroup.Name = "Basicparametergroup";
			Basicparametergroup.Padding = new System.Windows.Forms.Padding(4);
			Basicparametergroup.Size = new System.Drawing.Size(211, 145);
			Basicparametergroup.TabIndex = 1;
			Basicparametergroup.TabStop = false;
			Basicparametergroup.Text = "基本参数";
			CaseTextBox.Location = new System.Drawing.Point(63, 30);
			CaseTextBox.Margin = new System.Windows.Forms.Padding(4);
			CaseTextBox.Name = "CaseTextBox";
			CaseTextBox.Size = new System.Drawing.Size(113, 25);
			CaseTextBox.TabIndex = 8;
			CaseTextBox.Text = "Case I";
			label32.AutoSize = true;
			label32.Location = new System.Drawing.Point(13, 33);
			label32.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label32.Name = "label32";
			label32.Size = new System.Drawing.Size(45, 15);
			label32.TabIndex = 7;
			label32.Text = "方案：";
			label4.AutoSize = true;
			label4.Location = new System.Drawing.Point(180, 84);
			label4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label4.Name = "label4";
			label4.Size = new System.Drawing.Size(23, 15);
			label4.TabIndex = 6;
			label4.Text = "mm";
			label3.AutoSize = true;
			label3.Location = new System.Drawing.Point(180, 54);
			label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label3.Name = "label3";
			label3.Size = new System.Drawing.Size(23, 15);
			label3.TabIndex = 5;
			label3.Text = "mm";
			label2.AutoSize = true;
			label2.Location = new System.Drawing.Point(24, 94);
			label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(30, 15);
			label2.TabIndex = 4;
			label2.Text = "长：";
			label1.AutoSize = true;
			label1.Location = new System.Drawing.Point(24, 66);
			label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(30, 15);
			label1.TabIndex = 3;
			label1.Text = "宽：";
			textheight.Enabled = false;
			textheight.Location = new System.Drawing.Point(63, 91);
			textheight.Margin = new System.Windows.Forms.Padding(4);
			textheight.Name = "textheight";
			textheight.Size = new System.Drawing.Size(113, 25);
			textheight.TabIndex = 2;
			textheight.Text = "2000";
			textwidth.Enabled = false;
			textwidth.Location = new System.Drawing.Point(63, 61);
			textwidth.Margin = new System.Windows.Forms.Padding(4);
			textwidth.Name = "textwidth";
			textwidth.Size = new System.Drawing.Size(113, 25);
			textwidth.TabIndex = 1;
			textwidth.Text = "2000";
			BtnRefresh.Location = new System.Drawing.Point(136, 109);
			BtnRefresh.Margin = new System.Windows.Forms.Padding(4);
			BtnRefresh.Name = "BtnRefresh";
			BtnRefresh.Size = new System.Drawing.Size(67, 29);
			BtnRefresh.TabIndex = 0;
			BtnRefresh.Text = "生成";
			BtnRefresh.UseVisualStyleBackColor = true;
			BtnRefresh.Visible = false;
			BtnRefresh.Click += new System.EventHandler(BtnRefresh_Click);
			Pipeparametergroup.Controls.Add(label11);
			Pipeparametergroup.Controls.Add(TypeComboBox);
			Pipeparametergroup.Controls.Add(button6);
			Pipeparametergroup.Controls.Add(label10);
			Pipeparametergroup.Controls.Add(label9);
			Pipeparametergroup.Controls.Add(textBox1);
			Pipeparametergroup.Controls.Add(label8);
			Pipeparametergroup.Controls.Add(SystemType);
			Pipeparametergroup.Controls.Add(label7);
			Pipeparametergroup.Controls.Add(label6);
			Pipeparametergroup.Controls.Add(label5);
			Pipeparametergroup.Controls.Add(Lx_Coordinate);
			Pipeparametergroup.Controls.Add(label31);
			Pipeparametergroup.Controls.Add(Lx_Coordinate_text);
			Pipeparametergroup.Location = new System.Drawing.Point(4, 159);
			Pipeparametergroup.Margin = new System.Windows.Forms.Padding(4);
			Pipeparametergroup.Name = "Pipeparametergroup";
			Pipeparametergroup.Padding = new System.Windows.Forms.Padding(4);
			Pipeparametergroup.Size = new System.Drawing.Size(209, 209);
			Pipeparametergroup.TabIndex = 2;
			Pipeparametergroup.TabStop = false;
			Pipeparametergroup.Text = "管道";
			label11.AutoSize = true;
			label11.Location = new System.Drawing.Point(4, 118);
			label11.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label11.Name = "label11";
			label11.Size = new System.Drawing.Size(75, 15);
			label11.TabIndex = 16;
			label11.Text = "管道类型：";
			TypeComboBox.FormattingEnabled = true;
			TypeComboBox.Location = new System.Drawing.Point(84, 114);
			TypeComboBox.Margin = new System.Windows.Forms.Padding(4);
			TypeComboBox.Name = "TypeComboBox";
			TypeComboBox.Size = new System.Drawing.Size(116, 23);
			TypeComboBox.TabIndex = 15;
			button6.Location = new System.Drawing.Point(133, 174);
			button6.Margin = new System.Windows.Forms.Padding(4);
			button6.Name = "button6";
			button6.Size = new System.Drawing.Size(67, 29);
			button6.TabIndex = 14;
			button6.Text = "生成";
			button6.UseVisualStyleBackColor = true;
			button6.Click += new System.EventHandler(PipeButton_Click);
			label10.AutoSize = true;
			label10.Location = new System.Drawing.Point(179, 149);
			label10.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label10.Name = "label10";
			label10.Size = new System.Drawing.Size(23, 15);
			label10.TabIndex = 13;
			label10.Text = "mm";
			label9.AutoSize = true;
			label9.Location = new System.Drawing.Point(3, 148);
			label9.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label9.Name = "label9";
			label9.Size = new System.Drawing.Size(75, 15);
			label9.TabIndex = 12;
			label9.Text = "管道直径：";
			textBox1.Location = new System.Drawing.Point(84, 144);
			textBox1.Margin = new System.Windows.Forms.Padding(4);
			textBox1.Name = "textBox1";
			textBox1.Size = new System.Drawing.Size(92, 25);
			textBox1.TabIndex = 11;
			textBox1.Text = "20";
			label8.AutoSize = true;
			label8.Location = new System.Drawing.Point(4, 88);
			label8.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label8.Name = "label8";
			label8.Size = new System.Drawing.Size(75, 15);
			label8.TabIndex = 10;
			label8.Text = "系统类型：";
			SystemType.FormattingEnabled = true;
			SystemType.Location = new System.Drawing.Point(84, 84);
			SystemType.Margin = new System.Windows.Forms.Padding(4);
			SystemType.Name = "SystemType";
			SystemType.Size = new System.Drawing.Size(116, 23);
			SystemType.TabIndex = 9;
			label7.AutoSize = true;
			label7.Location = new System.Drawing.Point(179, 54);
			label7.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label7.Name = "label7";
			label7.Size = new System.Drawing.Size(23, 15);
			label7.TabIndex = 8;
			label7.Text = "mm";
			label6.AutoSize = true;
			label6.Location = new System.Drawing.Point(179, 20);
			label6.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label6.Name = "label6";
			label6.Size = new System.Drawing.Size(23, 15);
			label6.TabIndex = 7;
			label6.Text = "mm";
			label5.AutoSize = true;
			label5.Location = new System.Drawing.Point(3, 52);
			label5.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label5.Name = "label5";
			label5.Size = new System.Drawing.Size(75, 15);
			label5.TabIndex = 6;
			label5.Text = "左部坐标：";
			Lx_Coordinate.Location = new System.Drawing.Point(84, 49);
			Lx_Coordinate.Margin = new System.Windows.Forms.Padding(4);
			Lx_Coordinate.Name = "Lx_Coordinate";
			Lx_Coordinate.Size = new System.Drawing.Size(92, 25);
			Lx_Coordinate.TabIndex = 5;
			Lx_Coordinate.Text = "20";
			label31.AutoSize = true;
			label31.Location = new System.Drawing.Point(3, 19);
			label31.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label31.Name = "label31";
			label31.Size = new System.Drawing.Size(75, 15);
			label31.TabIndex = 4;
			label31.Text = "顶部坐标：";
			Lx_Coordinate_text.Location = new System.Drawing.Point(84, 16);
			Lx_Coordinate_text.Margin = new System.Windows.Forms.Padding(4);
			Lx_Coordinate_text.Name = "Lx_Coordinate_text";
			Lx_Coordinate_text.Size = new System.Drawing.Size(92, 25);
			Lx_Coordinate_text.TabIndex = 2;
			Lx_Coordinate_text.Text = "20";
			Ductparametergroup.Controls.Add(label22);
			Ductparametergroup.Controls.Add(label21);
			Ductparametergroup.Controls.Add(Width_Size_text);
			Ductparametergroup.Controls.Add(label20);
			Ductparametergroup.Controls.Add(Duct_Type);
			Ductparametergroup.Controls.Add(button5);
			Ductparametergroup.Controls.Add(label12);
			Ductparametergroup.Controls.Add(label13);
			Ductparametergroup.Controls.Add(Hight_Size_text);
			Ductparametergroup.Controls.Add(label14);
			Ductparametergroup.Controls.Add(Duct_SystemType);
			Ductparametergroup.Controls.Add(label15);
			Ductparametergroup.Controls.Add(label16);
			Ductparametergroup.Controls.Add(label17);
			Ductparametergroup.Controls.Add(Dy_Coordinate);
			Ductparametergroup.Controls.Add(label18);
			Ductparametergroup.Controls.Add(Dy_Coordinate_text);
			Ductparametergroup.Location = new System.Drawing.Point(5, 601);
			Ductparametergroup.Margin = new System.Windows.Forms.Padding(4);
			Ductparametergroup.Name = "Ductparametergroup";
			Ductparametergroup.Padding = new System.Windows.Forms.Padding(4);
			Ductparametergroup.Size = new System.Drawing.Size(209, 258);
			Ductparametergroup.TabIndex = 3;
			Ductparametergroup.TabStop = false;
			Ductparametergroup.Text = "风管";
			label22.AutoSize = true;
			label22.Location = new System.Drawing.Point(180, 160);
			label22.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label22.Name = "label22";
			label22.Size = new System.Drawing.Size(23, 15);
			label22.TabIndex = 19;
			label22.Text = "mm";
			label21.AutoSize = true;
			label21.Location = new System.Drawing.Point(3, 160);
			label21.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label21.Name = "label21";
			label21.Size = new System.Drawing.Size(75, 15);
			label21.TabIndex = 18;
			label21.Text = "直径";
			Width_Size_text.Location = new System.Drawing.Point(84, 156);
			Width_Size_text.Margin = new System.Windows.Forms.Padding(4);
			Width_Size_text.Name = "Width_Size_text";
			Width_Size_text.Size = new System.Drawing.Size(92, 25);
			Width_Size_text.TabIndex = 17;
			Width_Size_text.Text = "100";
			label20.AutoSize = true;
			label20.Location = new System.Drawing.Point(4, 128);
			label20.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label20.Name = "label20";
			label20.Size = new System.Drawing.Size(75, 15);
			label20.TabIndex = 16;
			label20.Text = "管道类型：";
			Duct_Type.FormattingEnabled = true;
			Duct_Type.Location = new System.Drawing.Point(84, 124);
			Duct_Type.Margin = new System.Windows.Forms.Padding(4);
			Duct_Type.Name = "Duct_Type";
			Duct_Type.Size = new System.Drawing.Size(116, 23);
			Duct_Type.TabIndex = 15;
			Duct_Type.SelectedIndexChanged += new System.EventHandler(comboBox1_SelectedIndexChanged);
			button5.Location = new System.Drawing.Point(133, 219);
			button5.Margin = new System.Windows.Forms.Padding(4);
			button5.Name = "button5";
			button5.Size = new System.Drawing.Size(67, 29);
			button5.TabIndex = 14;
			button5.Text = "生成";
			button5.UseVisualStyleBackColor = true;
			button5.Click += new System.EventHandler(DuctButton_Click);
			label12.AutoSize = true;
			label12.Location = new System.Drawing.Point(179, 189);
			label12.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label12.Name = "label12";
			label12.Size = new System.Drawing.Size(23, 15);
			label12.TabIndex = 13;
			label12.Text = "mm";
			label13.AutoSize = true;
			label13.Location = new System.Drawing.Point(3, 190);
			label13.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label13.Name = "label13";
			label13.Size = new System.Drawing.Size(75, 15);
			label13.TabIndex = 12;
			label13.Text = "风管高度：";
			Hight_Size_text.Location = new System.Drawing.Point(84, 185);
			Hight_Size_text.Margin = new System.Windows.Forms.Padding(4);
			Hight_Size_text.Name = "Hight_Size_text";
			Hight_Size_text.Size = new System.Drawing.Size(92, 25);
			Hight_Size_text.TabIndex = 11;
			Hight_Size_text.Text = "400";
			label14.AutoSize = true;
			label14.Location = new System.Drawing.Point(4, 98);
			label14.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label14.Name = "label14";
			label14.Size = new System.Drawing.Size(75, 15);
			label14.TabIndex = 10;
			label14.Text = "系统类型：";
			Duct_SystemType.FormattingEnabled = true;
			Duct_SystemType.Location = new System.Drawing.Point(84, 94);
			Duct_SystemType.Margin = new System.Windows.Forms.Padding(4);
			Duct_SystemType.Name = "Duct_SystemType";
			Duct_SystemType.Size = new System.Drawing.Size(116, 23);
			Duct_SystemType.TabIndex = 9;
			label15.AutoSize = true;
			label15.Location = new System.Drawing.Point(179, 62);
			label15.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label15.Name = "label15";
			label15.Size = new System.Drawing.Size(23, 15);
			label15.TabIndex = 8;
			label15.Text = "mm";
			label16.AutoSize = true;
			label16.Location = new System.Drawing.Point(179, 29);
			label16.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label16.Name = "label16";
			label16.Size = new System.Drawing.Size(23, 15);
			label16.TabIndex = 7;
			label16.Text = "mm";
			label17.AutoSize = true;
			label17.Location = new System.Drawing.Point(3, 62);
			label17.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label17.Name = "label17";
			label17.Size = new System.Drawing.Size(75, 15);
			label17.TabIndex = 6;
			label17.Text = "左部坐标：";
			Dy_Coordinate.Location = new System.Drawing.Point(84, 59);
			Dy_Coordinate.Margin = new System.Windows.Forms.Padding(4);
			Dy_Coordinate.Name = "Dy_Coordinate";
			Dy_Coordinate.Size = new System.Drawing.Size(92, 25);
			Dy_Coordinate.TabIndex = 5;
			Dy_Coordinate.Text = "20";
			label18.AutoSize = true;
			label18.Location = new System.Drawing.Point(3, 29);
			label18.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label18.Name = "label18";
			label18.Size = new System.Drawing.Size(75, 15);
			label18.TabIndex = 4;
			label18.Text = "顶部坐标：";
			Dy_Coordinate_text.Location = new System.Drawing.Point(84, 25);
			Dy_Coordinate_text.Margin = new System.Windows.Forms.Padding(4);
			Dy_Coordinate_text.Name = "Dy_Coordinate_text";
			Dy_Coordinate_text.Size = new System.Drawing.Size(92, 25);
			Dy_Coordinate_text.TabIndex = 2;
			Dy_Coordinate_text.Text = "20";
			groupBox1.Controls.Add(label23);
			groupBox1.Controls.Add(label19);
			groupBox1.Controls.Add(Width_Size);
			groupBox1.Controls.Add(button1);
			groupBox1.Controls.Add(label24);
			groupBox1.Controls.Add(label25);
			groupBox1.Controls.Add(Height_Size);
			groupBox1.Controls.Add(label26);
			groupBox1.Controls.Add(CaleTray_SystemType);
			groupBox1.Controls.Add(label27);
			groupBox1.Controls.Add(label28);
			groupBox1.Controls.Add(label29);
			groupBox1.Controls.Add(Dx_Coordinate);
			groupBox1.Controls.Add(label30);
			groupBox1.Controls.Add(Dx_Coordinate_text);
			groupBox1.Location = new System.Drawing.Point(4, 374);
			groupBox1.Margin = new System.Windows.Forms.Padding(4);
			groupBox1.Name = "groupBox1";
			groupBox1.Padding = new System.Windows.Forms.Padding(4);
			groupBox1.Size = new System.Drawing.Size(209, 226);
			groupBox1.TabIndex = 4;
			groupBox1.TabStop = false;
			groupBox1.Text = "电缆桥架";
			label23.AutoSize = true;
			label23.Location = new System.Drawing.Point(179, 164);
			label23.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label23.Name = "label23";
			label23.Size = new System.Drawing.Size(23, 15);
			label23.TabIndex = 17;
			label23.Text = "mm";
			label19.AutoSize = true;
			label19.Location = new System.Drawing.Point(3, 164);
			label19.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label19.Name = "label19";
			label19.Size = new System.Drawing.Size(75, 15);
			label19.TabIndex = 16;
			label19.Text = "电缆桥架：";
			Width_Size.Location = new System.Drawing.Point(84, 160);
			Width_Size.Margin = new System.Windows.Forms.Padding(4);
			Width_Size.Name = "Width_Size";
			Width_Size.Size = new System.Drawing.Size(92, 25);
			Width_Size.TabIndex = 15;
			Width_Size.Text = "100";
			button1.Location = new System.Drawing.Point(135, 191);
			button1.Margin = new System.Windows.Forms.Padding(4);
			button1.Name = "button1";
			button1.Size = new System.Drawing.Size(67, 29);
			button1.TabIndex = 14;
			button1.Text = "生成";
			button1.UseVisualStyleBackColor = true;
			button1.Click += new System.EventHandler(CaleTrayButton_Click);
			label24.AutoSize = true;
			label24.Location = new System.Drawing.Point(179, 130);
			label24.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label24.Name = "label24";
			label24.Size = new System.Drawing.Size(23, 15);
			label24.TabIndex = 13;
			label24.Text = "mm";
			label25.AutoSize = true;
			label25.Location = new System.Drawing.Point(3, 130);
			label25.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label25.Name = "label25";
			label25.Size = new System.Drawing.Size(75, 15);
			label25.TabIndex = 12;
			label25.Text = "桥架宽度：";
			Height_Size.Location = new System.Drawing.Point(84, 126);
			Height_Size.Margin = new System.Windows.Forms.Padding(4);
			Height_Size.Name = "Height_Size";
			Height_Size.Size = new System.Drawing.Size(92, 25);
			Height_Size.TabIndex = 11;
			Height_Size.Text = "20";
			label26.AutoSize = true;
			label26.Location = new System.Drawing.Point(4, 98);
			label26.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label26.Name = "label26";
			label26.Size = new System.Drawing.Size(75, 15);
			label26.TabIndex = 10;
			label26.Text = "系统类型：";
			CaleTray_SystemType.FormattingEnabled = true;
			CaleTray_SystemType.Location = new System.Drawing.Point(84, 94);
			CaleTray_SystemType.Margin = new System.Windows.Forms.Padding(4);
			CaleTray_SystemType.Name = "CaleTray_SystemType";
			CaleTray_SystemType.Size = new System.Drawing.Size(116, 23);
			CaleTray_SystemType.TabIndex = 9;
			label27.AutoSize = true;
			label27.Location = new System.Drawing.Point(179, 62);
			label27.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label27.Name = "label27";
			label27.Size = new System.Drawing.Size(23, 15);
			label27.TabIndex = 8;
			label27.Text = "mm";
			label28.AutoSize = true;
			label28.Location = new System.Drawing.Point(179, 29);
			label28.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label28.Name = "label28";
			label28.Size = new System.Drawing.Size(23, 15);
			label28.TabIndex = 7;
			label28.Text = "mm";
			label29.AutoSize = true;
			label29.Location = new System.Drawing.Point(3, 62);
			label29.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label29.Name = "label29";
			label29.Size = new System.Drawing.Size(75, 15);
			label29.TabIndex = 6;
			label29.Text = "左部坐标：";
			Dx_Coordinate.Location = new System.Drawing.Point(84, 59);
			Dx_Coordinate.Margin = new System.Windows.Forms.Padding(4);
			Dx_Coordinate.Name = "Dx_Coordinate";
			Dx_Coordinate.Size = new System.Drawing.Size(92, 25);
			Dx_Coordinate.TabIndex = 5;
			Dx_Coordinate.Text = "20";
			label30.AutoSize = true;
			label30.Location = new System.Drawing.Point(3, 29);
			label30.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label30.Name = "label30";
			label30.Size = new System.Drawing.Size(75, 15);
			label30.TabIndex = 4;
			label30.Text = "顶部坐标：";
			Dx_Coordinate_text.Location = new System.Drawing.Point(84, 25);
			Dx_Coordinate_text.Margin = new System.Windows.Forms.Padding(4);
			Dx_Coordinate_text.Name = "Dx_Coordinate_text";
			Dx_Coordinate_text.Size = new System.Drawing.Size(92, 25);
			Dx_Coordinate_text.TabIndex = 2;
			Dx_Coordinate_text.Text = "20";
			groupBox2.Controls.Add(FormsList);
			groupBox2.Controls.Add(Intersectiontree);
			groupBox2.Location = new System.Drawing.Point(221, 639);
			groupBox2.Margin = new System.Windows.Forms.Padding(4);
			groupBox2.Name = "groupBox2";
			groupBox2.Padding = new System.Windows.Forms.Padding(4);
			groupBox2.Size = new System.Drawing.Size(671, 220);
			groupBox2.TabIndex = 5;
			groupBox2.TabStop = false;
			groupBox2.Text = "所有方案";
			FormsList.FormattingEnabled = true;
			FormsList.ItemHeight = 15;
			FormsList.Location = new System.Drawing.Point(11, 19);
			FormsList.Margin = new System.Windows.Forms.Padding(4);
			FormsList.Name = "listBox1";
			FormsList.Size = new System.Drawing.Size(159, 199);
			FormsList.TabIndex = 1;
			Intersectiontree.ContextMenuStrip = contextMenuStrip1;
			Intersectiontree.Location = new System.Drawing.Point(175, 19);
			Intersectiontree.Margin = new System.Windows.Forms.Padding(4);
			Intersectiontree.Name = "treeView1";
			Intersectiontree.Size = new System.Drawing.Size(485, 196);
			Intersectiontree.TabIndex = 0;
			Intersectiontree.MouseClick += new System.Windows.Forms.MouseEventHandler(Intersectiontree_MouseClick);
			Intersectiontree.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(listBox1_MouseDoubleClick);
			Intersectiontree.MouseLeave += new System.EventHandler(listBox1_MouseLeave);
			this.contextMenuStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[1]
			{
				this.toolStripMenuItem1
			});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.Size = new System.Drawing.Size(109, 28);
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			this.toolStripMenuItem1.Size = new System.Drawing.Size(108, 24);
			this.toolStripMenuItem1.Text = "删除";
			this.toolStripMenuItem1.Click += new System.EventHandler(toolStripMenuItem1_Click);
			DeleteBtn.Location = new System.Drawing.Point(516, 861);
			DeleteBtn.Margin = new System.Windows.Forms.Padding(4);
			DeleteBtn.Name = "DeleteBtn";
			DeleteBtn.Size = new System.Drawing.Size(100, 29);
			DeleteBtn.TabIndex = 6;
			DeleteBtn.Text = "删除选中曲面";
			DeleteBtn.UseVisualStyleBackColor = true;
			DeleteBtn.Visible = false;
			DeleteBtn.Click += new System.EventHandler(btn_cancel);
			nodeButton.Location = new System.Drawing.Point(821, 861);
			nodeButton.Margin = new System.Windows.Forms.Padding(4);
			nodeButton.Name = "nodeButton";
			nodeButton.Size = new System.Drawing.Size(74, 29);
			nodeButton.TabIndex = 7;
			nodeButton.Text = "完成";
			nodeButton.UseVisualStyleBackColor = true;
			nodeButton.Click += new System.EventHandler(btn_addPipeInfo);
			m_rectDesignPanel.ActiveTool = DrawToolType.Select;
			m_rectDesignPanel.AllowDrop = true;
			m_rectDesignPanel.AutoScroll = true;
			m_rectDesignPanel.BackColor = System.Drawing.SystemColors.ButtonHighlight;
			m_rectDesignPanel.CanNotEdit = false;
			m_rectDesignPanel.CanvasDeltaX = 0f;
			m_rectDesignPanel.CanvasDeltaY = 0f;
			m_rectDesignPanel.CurrentPoint = new System.Drawing.Point(0, 0);
			m_rectDesignPanel.Cursor = System.Windows.Forms.Cursors.Default;
			m_rectDesignPanel.DesignAreaOffsetX = 0;
			m_rectDesignPanel.DesignAreaOffsetY = 0;
			m_rectDesignPanel.DesignStatus = DesignStatusType.None;
			m_rectDesignPanel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9f);
			m_rectDesignPanel.LastUpdatedSection = null;
			m_rectDesignPanel.Location = new System.Drawing.Point(228, 6);
			m_rectDesignPanel.Margin = new System.Windows.Forms.Padding(5);
			m_rectDesignPanel.MouseOffsetX = 0f;
			m_rectDesignPanel.MouseOffsetY = 0f;
			m_rectDesignPanel.Name = "m_rectDesignPanel";
			m_rectDesignPanel.Size = new System.Drawing.Size(667, 625);
			m_rectDesignPanel.TabIndex = 8;
			m_rectDesignPanel.ZoomFactor = 1f;
			base.AutoScaleDimensions = new System.Drawing.SizeF(8f, 15f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.BackColor = System.Drawing.Color.White;
			base.ClientSize = new System.Drawing.Size(901, 892);
			base.Controls.Add(m_rectDesignPanel);
			base.Controls.Add(nodeButton);
			base.Controls.Add(DeleteBtn);
			base.Controls.Add(groupBox2);
			base.Controls.Add(groupBox1);
			base.Controls.Add(Ductparametergroup);
			base.Controls.Add(Pipeparametergroup);
			base.Controls.Add(Basicparametergroup);
			base.Margin = new System.Windows.Forms.Padding(4);
			base.Name = "FormIntersectingSurface";
			base.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			Text = "添加曲面信息";
			Basicparametergroup.ResumeLayout(false);
			Basicparametergroup.PerformLayout();
			Pipeparametergroup.ResumeLayout(false);
			Pipeparametergroup.PerformLayout();
			Ductparametergroup.ResumeLayout(false);
			Ductparametergroup.PerformLayout();
			groupBox1.ResumeLayout(false);
			groupBox1.PerformLayout();
			groupBox2.ResumeLayout(false);
			this.contextMenuStrip1.ResumeLayout(false);
			base.ResumeLayout(false);
		}
	}
}
