/*
 * A topmost tool window collects options for batch-creating openings and records the chosen action
 * in the public status field. The constructor loads opening-family parameters and the last
 * session's checkbox states from SqlLiteHelp, and the close handler writes those states back under
 * the same key. Each action button sets status and then calls ActivateRevitWindow, which messages
 * the window in cmdCreateOpening.wndRevit and sends key events. Other code can read the host
 * choices through GetOpenType and the numbering choices through GetTagInfo.
 */
using WELROREN.DataModel;
using WELROREN.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WELROREN.Command.Comprehensive;

namespace WELROREN.Command.FormCmd
{
	public class FormOpeningSet : Form
	{
		/// <summary>
		/// Holds the chosen action: 1 for btn1, 2 for btn2, 10 for the batch button. Closing the
		/// form resets it to 0.
		/// </summary>
		public int status;

		public bool isDuct;

		public bool isPipe;

		public bool isCable;

		public bool isWall;

		public bool isStruWall;

		public bool isBeam;

		public bool isFloor;

		public bool isMove;

		/// <summary>
		/// Holds the opening settings. lstPara is the list that the settings dialog edits and that
		/// gets saved.
		/// </summary>
		public OpneSetInfo m_info;

		private bool ifTrue;

		private IContainer components;

		private GroupBox groupBox3;

		private GroupBox groupBox5;

		private Label label2;

		private GroupBox groupBox2;

		private CheckBox chkFloor;

		private CheckBox chkBeam;

		private CheckBox chkWall;

		private CheckBox chkStruWall;

		private PictureBox btn2;

		private PictureBox btn1;

		private CheckBox chkSelX;

		private CheckBox chkSelB;

		private CheckBox chkSelRect;

		private Button btnOK;

		private Button btnCance;

		private ToolTip toolTip1;

		private CheckBox cbHole;

		private CheckBox cbTag;

		private TextBox tbTag;

		private Label label1;

		public CheckBox cbMove;

		[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SendMessageA")]
		public static extern int SendMessage(IntPtr hwnd, int wMsg, IntPtr wParam, IntPtr lParam);

		[System.Runtime.InteropServices.DllImport("user32.dll")]
		public static extern void keybd_event(
			byte bVk,
			byte bScan,
			int dwFlags,
			int dwExtraInfo
		);

		/// <summary>
		/// InitializeComponent has to run first, because it creates the checkboxes and sets Text,
		/// and Text is the key used to look up the history.
		/// </summary>
		public FormOpeningSet()
		{
			InitializeComponent();
			status = 0;
			isDuct = true;
			isPipe = true;
			isCable = true;
			isWall = true;
			isStruWall = true;
			isBeam = true;
			isFloor = true;
			isMove = true;
			ifTrue = false;
			m_info = new OpneSetInfo();
			m_info.nHDN = 30;
			m_info.isBw = false;
			m_info.isWallPz = false;
			m_info.isHbHole = false;
			m_info.nHbHoleDis = 100;
			m_info.isQzHole = true;
			m_info.nQzHoleDis = 100;
			// If the database returns no parameters, ten defaults are added in code: five line
			// categories each for the two host kinds. These defaults are only saved if the
			// settings dialog is later confirmed.
			m_info.lstPara = SqlLiteHelp.GetOpenPara();
			if (m_info.lstPara.Count == 0)
			{
				AddTypePara addTypePara = new AddTypePara();
				addTypePara.Familys = "风管矩形开洞";
				addTypePara.FamilyTypes = "矩形开洞";
				addTypePara.Opens = "幕墙";
				addTypePara.Lines = "风管";
				m_info.lstPara.Add(addTypePara);
				AddTypePara addTypePara2 = new AddTypePara();
				addTypePara2.Familys = "风管矩形开洞";
				addTypePara2.FamilyTypes = "矩形开洞";
				addTypePara2.Opens = "幕墙";
				addTypePara2.Lines = "线缆桥架";
				m_info.lstPara.Add(addTypePara2);
				AddTypePara addTypePara3 = new AddTypePara();
				addTypePara3.Familys = "风管圆形开洞";
				addTypePara3.FamilyTypes = "圆形开洞";
				addTypePara3.Opens = "幕墙";
				addTypePara3.Lines = "消防";
				m_info.lstPara.Add(addTypePara3);
				AddTypePara addTypePara4 = new AddTypePara();
				addTypePara4.Familys = "风管圆形开洞";
				addTypePara4.FamilyTypes = "圆形开洞";
				addTypePara4.Opens = "幕墙";
				addTypePara4.Lines = "管道";
				m_info.lstPara.Add(addTypePara4);
				AddTypePara addTypePara5 = new AddTypePara();
				addTypePara5.Familys = "风管矩形开洞";
				addTypePara5.FamilyTypes = "矩形开洞";
				addTypePara5.Opens = "幕墙";
				addTypePara5.Lines = "排水";
				m_info.lstPara.Add(addTypePara5);
				AddTypePara addTypePara6 = new AddTypePara();
				addTypePara6.Familys = "风管矩形开洞";
				addTypePara6.FamilyTypes = "矩形开洞";
				addTypePara6.Opens = "板";
				addTypePara6.Lines = "风管";
				m_info.lstPara.Add(addTypePara6);
				AddTypePara addTypePara7 = new AddTypePara();
				addTypePara7.Familys = "风管矩形开洞";
				addTypePara7.FamilyTypes = "矩形开洞";
				addTypePara7.Opens = "板";
				addTypePara7.Lines = "线缆桥架";
				m_info.lstPara.Add(addTypePara7);
				AddTypePara addTypePara8 = new AddTypePara();
				addTypePara8.Familys = "风管圆形开洞";
				addTypePara8.FamilyTypes = "圆形开洞";
				addTypePara8.Opens = "板";
				addTypePara8.Lines = "消防";
				m_info.lstPara.Add(addTypePara8);
				AddTypePara addTypePara9 = new AddTypePara();
				addTypePara9.Familys = "风管圆形开洞";
				addTypePara9.FamilyTypes = "圆形开洞";
				addTypePara9.Opens = "板";
				addTypePara9.Lines = "管道";
				m_info.lstPara.Add(addTypePara9);
				AddTypePara addTypePara10 = new AddTypePara();
				addTypePara10.Familys = "风管矩形开洞";
				addTypePara10.FamilyTypes = "矩形开洞";
				addTypePara10.Opens = "板";
				addTypePara10.Lines = "排水";
				m_info.lstPara.Add(addTypePara10);
			}
			ifTrue = false;
			List<string> history = SqlLiteHelp.GetHistory(base.Text);
			// The history is used only if it has exactly nine "是"/"否" entries, in the order that
			// FormOpeningSet_FormClosed writes them. Any other count leaves the designer defaults
			// in place. chkStruWall is not part of this list.
			if (history.Count == 9)
			{
				if (history[0] == "是")
				{
					chkWall.Checked = true;
				}
				else
				{
					chkWall.Checked = false;
				}
				if (history[1] == "是")
				{
					chkBeam.Checked = true;
				}
				else
				{
					chkBeam.Checked = false;
				}
				if (history[2] == "是")
				{
					chkFloor.Checked = true;
				}
				else
				{
					chkFloor.Checked = false;
				}
				if (history[3] == "是")
				{
					chkSelB.Checked = true;
				}
				else
				{
					chkSelB.Checked = false;
				}
				if (history[4] == "是")
				{
					chkSelX.Checked = true;
				}
				else
				{
					chkSelX.Checked = false;
				}
				if (history[5] == "是")
				{
					chkSelRect.Checked = true;
				}
				else
				{
					chkSelRect.Checked = false;
				}
				if (history[6] == "是")
				{
					cbHole.Checked = true;
				}
				else
				{
					cbHole.Checked = false;
				}
				if (history[7] == "是")
				{
					cbTag.Checked = true;
				}
				else
				{
					cbTag.Checked = false;
				}
				if (history[8] == "是")
				{
					cbMove.Checked = true;
				}
				else
				{
					cbMove.Checked = false;
				}
			}
			ifTrue = true;
		}

		/// <summary>
		/// Copies four of the host checkboxes into their public flags. Call this before reading
		/// isStruWall, isWall, isBeam or isFloor, because the flags keep their constructor value of
		/// true until then.
		/// </summary>
		public void GetOpenType()
		{
			if (chkStruWall.Checked)
			{
				isStruWall = true;
			}
			else
			{
				isStruWall = false;
			}
			if (chkWall.Checked)
			{
				isWall = true;
			}
			else
			{
				isWall = false;
			}
			if (chkBeam.Checked)
			{
				isBeam = true;
			}
			else
			{
				isBeam = false;
			}
			if (chkFloor.Checked)
			{
				isFloor = true;
			}
			else
			{
				isFloor = false;
			}
		}

		private void FrmSelectOpen_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == '\u001b')
			{
				Close();
			}
		}

		/// <summary>
		/// MouseLeave also fires when the pointer moves onto a child control. The client-rectangle
		/// test tells that case apart: inside the rectangle the form takes focus back, and outside
		/// it message 7 goes to the host window.
		/// </summary>
		private void FormOpeningSet_MouseLeave(object sender, EventArgs e)
		{
			if (!base.ClientRectangle.Contains(PointToClient(Cursor.Position)))
			{
				int uint_ = 7;
				if (cmdCreateOpening.wndRevit != null)
					SendMessage(cmdCreateOpening.wndRevit.Handle, uint_, IntPtr.Zero, IntPtr.Zero);
			}
			else
			{
				Focus();
			}
		}

		private void FormOpeningSet_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Builds the nine history entries in the same order the constructor reads them. If an
			// entry is added or reordered here, the count check and indexes in the constructor
			// must change too.
			List<string> list = new List<string>();
			if (chkWall.Checked)
			{
				list.Add("是");
			}
			else
			{
				list.Add("否");
			}
			if (chkBeam.Checked)
			{
				list.Add("是");
			}
			else
			{
				list.Add("否");
			}
			if (chkFloor.Checked)
			{
				list.Add("是");
			}
			else
			{
				list.Add("否");
			}
			if (chkSelB.Checked)
			{
				list.Add("是");
			}
			else
			{
				list.Add("否");
			}
			if (chkSelX.Checked)
			{
				list.Add("是");
			}
			else
			{
				list.Add("否");
			}
			if (chkSelRect.Checked)
			{
				list.Add("是");
			}
			else
			{
				list.Add("否");
			}
			if (cbHole.Checked)
			{
				list.Add("是");
			}
			else
			{
				list.Add("否");
			}
			if (cbTag.Checked)
			{
				list.Add("是");
			}
			else
			{
				list.Add("否");
			}
			if (cbMove.Checked)
			{
				list.Add("是");
			}
			else
			{
				list.Add("否");
			}
			SqlLiteHelp.WriteHistoryData(base.Text, list);
			// Closing always sets status back to 0, so any earlier button choice is lost once the
			// form is closed.
			status = 0;
			ActivateRevitWindow();
		}

		private void pictureBox1_Click_1(object sender, EventArgs e)
		{
			status = 1;
			ActivateRevitWindow();
		}

		private void pictureBox2_Click_1(object sender, EventArgs e)
		{
			status = 2;
			ActivateRevitWindow();
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			status = 10;
			ActivateRevitWindow();
		}

		/// <summary>
		/// Although this button is named as a cancel button, it opens the FormOpenSet settings
		/// dialog with the current m_info. Only a DialogResult.OK replaces m_info and writes the
		/// whole parameter list through UpdateAllData.
		/// </summary>
		private void btnCance_Click(object sender, EventArgs e)
		{
			FormOpenSet frmSelectOpenSet = new FormOpenSet(m_info);
			if (frmSelectOpenSet.ShowDialog() == DialogResult.OK)
			{
				m_info = frmSelectOpenSet.m_info;
				SqlLiteHelp.UpdateAllData(m_info.lstPara);
			}
		}

		/// <summary>
		/// Does nothing if no host window is registered. Otherwise it sends message 7 to that
		/// window and then calls keybd_event for key 27 twice, with flags 0 and then 2 (the
		/// key-down and key-up pair).
		/// </summary>
		private void ActivateRevitWindow()
		{
			if (cmdCreateOpening.wndRevit == null)
			{
				return;
			}
			byte b = 27;
			int dwFlags = 0;
			int dwExtraInfo = 2;
			int uint_ = 7;
			SendMessage(cmdCreateOpening.wndRevit.Handle, uint_, IntPtr.Zero, IntPtr.Zero);
			keybd_event(b, 0, dwFlags, 0);
			keybd_event(b, 0, dwExtraInfo, 0);
		}

		/// <summary>
		/// Keeps the prefix box editable only while cbTag is checked. The designer creates it
		/// disabled, with the text "SD".
		/// </summary>
		private void cbTag_CheckedChanged(object sender, EventArgs e)
		{
			if (cbTag.Checked)
			{
				tbTag.Enabled = true;
			}
			else
			{
				tbTag.Enabled = false;
			}
		}

		/// <summary>
		/// Returns exactly three items: the cbHole flag, the cbTag flag, and the prefix text. The
		/// text is returned even when tbTag is disabled, so callers should check the second item
		/// before using it.
		/// </summary>
		public List<string> GetTagInfo()
		{
			List<string> list = new List<string>();
			if (cbHole.Checked)
			{
				list.Add("是");
			}
			else
			{
				list.Add("否");
			}
			if (cbTag.Checked)
			{
				list.Add("是");
			}
			else
			{
				list.Add("否");
			}
			list.Add(tbTag.Text);
			return list;
		}

		/// <summary>
		/// Disposes the designer container, which owns toolTip1, before the base form releases its
		/// own resources.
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
		/// This is designer layout code. chkStruWall is placed at a negative x and hidden, but
		/// GetOpenType still reads its checked state, which starts as true.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.chkSelRect = new System.Windows.Forms.CheckBox();
			this.chkSelB = new System.Windows.Forms.CheckBox();
			this.chkSelX = new System.Windows.Forms.CheckBox();
			this.groupBox5 = new System.Windows.Forms.GroupBox();
			this.tbTag = new System.Windows.Forms.TextBox();
			this.cbTag = new System.Windows.Forms.CheckBox();
			this.cbHole = new System.Windows.Forms.CheckBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.chkFloor = new System.Windows.Forms.CheckBox();
			this.chkBeam = new System.Windows.Forms.CheckBox();
			this.chkWall = new System.Windows.Forms.CheckBox();
			this.chkStruWall = new System.Windows.Forms.CheckBox();
			this.btn2 = new System.Windows.Forms.PictureBox();
			this.btn1 = new System.Windows.Forms.PictureBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCance = new System.Windows.Forms.Button();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.cbMove = new System.Windows.Forms.CheckBox();
			this.groupBox3.SuspendLayout();
			this.groupBox5.SuspendLayout();
			this.groupBox2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.btn2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.btn1)).BeginInit();
			this.SuspendLayout();
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.chkSelRect);
			this.groupBox3.Controls.Add(this.chkSelB);
			this.groupBox3.Controls.Add(this.chkSelX);
			this.groupBox3.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
			this.groupBox3.Location = new System.Drawing.Point(13, 118);
			this.groupBox3.Margin = new System.Windows.Forms.Padding(4);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Padding = new System.Windows.Forms.Padding(4);
			this.groupBox3.Size = new System.Drawing.Size(381, 60);
			this.groupBox3.TabIndex = 15;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "选择方式：";
			// 
			// chkSelRect
			// 
			this.chkSelRect.AutoSize = true;
			this.chkSelRect.Checked = true;
			this.chkSelRect.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkSelRect.Location = new System.Drawing.Point(297, 27);
			this.chkSelRect.Name = "chkSelRect";
			this.chkSelRect.Size = new System.Drawing.Size(51, 21);
			this.chkSelRect.TabIndex = 2;
			this.chkSelRect.Text = "矩形";
			this.chkSelRect.UseVisualStyleBackColor = true;
			// 
			// chkSelB
			// 
			this.chkSelB.AutoSize = true;
			this.chkSelB.Checked = true;
			this.chkSelB.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkSelB.Location = new System.Drawing.Point(42, 27);
			this.chkSelB.Name = "chkSelB";
			this.chkSelB.Size = new System.Drawing.Size(51, 21);
			this.chkSelB.TabIndex = 1;
			this.chkSelB.Text = "梁板";
			this.chkSelB.UseVisualStyleBackColor = true;
			// 
			// chkSelX
			// 
			this.chkSelX.AutoSize = true;
			this.chkSelX.Checked = true;
			this.chkSelX.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkSelX.Location = new System.Drawing.Point(175, 27);
			this.chkSelX.Name = "chkSelX";
			this.chkSelX.Size = new System.Drawing.Size(51, 21);
			this.chkSelX.TabIndex = 0;
			this.chkSelX.Text = "管道";
			this.chkSelX.UseVisualStyleBackColor = true;
			// 
			// groupBox5
			// 
			this.groupBox5.Controls.Add(this.cbMove);
			this.groupBox5.Controls.Add(this.tbTag);
			this.groupBox5.Controls.Add(this.cbTag);
			this.groupBox5.Controls.Add(this.cbHole);
			this.groupBox5.Controls.Add(this.label2);
			this.groupBox5.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
			this.groupBox5.Location = new System.Drawing.Point(15, 186);
			this.groupBox5.Margin = new System.Windows.Forms.Padding(4);
			this.groupBox5.Name = "groupBox5";
			this.groupBox5.Padding = new System.Windows.Forms.Padding(4);
			this.groupBox5.Size = new System.Drawing.Size(379, 60);
			this.groupBox5.TabIndex = 18;
			this.groupBox5.TabStop = false;
			this.groupBox5.Text = "洞口编号：";
			// 
			// tbTag
			// 
			this.tbTag.Enabled = false;
			this.tbTag.Location = new System.Drawing.Point(304, 23);
			this.tbTag.Name = "tbTag";
			this.tbTag.Size = new System.Drawing.Size(52, 23);
			this.tbTag.TabIndex = 2;
			this.tbTag.Text = "SD";
			// 
			// cbTag
			// 
			this.cbTag.AutoSize = true;
			this.cbTag.Location = new System.Drawing.Point(181, 24);
			this.cbTag.Name = "cbTag";
			this.cbTag.Size = new System.Drawing.Size(75, 21);
			this.cbTag.TabIndex = 1;
			this.cbTag.Text = "洞口标识";
			this.cbTag.UseVisualStyleBackColor = true;
			this.cbTag.CheckedChanged += new System.EventHandler(this.cbTag_CheckedChanged);
			// 
			// cbHole
			// 
			this.cbHole.AutoSize = true;
			this.cbHole.Location = new System.Drawing.Point(100, 24);
			this.cbHole.Name = "cbHole";
			this.cbHole.Size = new System.Drawing.Size(75, 21);
			this.cbHole.TabIndex = 0;
			this.cbHole.Text = "留洞编号";
			this.cbHole.UseVisualStyleBackColor = true;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(262, 26);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(32, 17);
			this.label2.TabIndex = 3;
			this.label2.Text = "前缀";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
			this.label1.Location = new System.Drawing.Point(12, 9);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(168, 17);
			this.label1.TabIndex = 16;
			this.label1.Text = "label1";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.chkFloor);
			this.groupBox2.Controls.Add(this.chkBeam);
			this.groupBox2.Controls.Add(this.chkWall);
			this.groupBox2.Controls.Add(this.chkStruWall);
			this.groupBox2.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
			this.groupBox2.Location = new System.Drawing.Point(13, 48);
			this.groupBox2.Margin = new System.Windows.Forms.Padding(4);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Padding = new System.Windows.Forms.Padding(4);
			this.groupBox2.Size = new System.Drawing.Size(381, 62);
			this.groupBox2.TabIndex = 19;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "可见视图：";
			// 
			// chkFloor
			// 
			this.chkFloor.AutoSize = true;
			this.chkFloor.Checked = true;
			this.chkFloor.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkFloor.Location = new System.Drawing.Point(297, 27);
			this.chkFloor.Name = "chkFloor";
			this.chkFloor.Size = new System.Drawing.Size(39, 21);
			this.chkFloor.TabIndex = 3;
			this.chkFloor.Text = "板";
			this.chkFloor.UseVisualStyleBackColor = true;
			// 
			// chkBeam
			// 
			this.chkBeam.AutoSize = true;
			this.chkBeam.Checked = true;
			this.chkBeam.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkBeam.Location = new System.Drawing.Point(175, 27);
			this.chkBeam.Name = "chkBeam";
			this.chkBeam.Size = new System.Drawing.Size(39, 21);
			this.chkBeam.TabIndex = 2;
			this.chkBeam.Text = "梁";
			this.chkBeam.UseVisualStyleBackColor = true;
			// 
			// chkWall
			// 
			this.chkWall.AutoSize = true;
			this.chkWall.Checked = true;
			this.chkWall.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkWall.Location = new System.Drawing.Point(40, 27);
			this.chkWall.Name = "chkWall";
			this.chkWall.Size = new System.Drawing.Size(63, 21);
			this.chkWall.TabIndex = 1;
			this.chkWall.Text = "幕墙";
			this.chkWall.UseVisualStyleBackColor = true;
			// 
			// chkStruWall
			// 
			this.chkStruWall.AutoSize = true;
			this.chkStruWall.Checked = true;
			this.chkStruWall.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkStruWall.Location = new System.Drawing.Point(-52, 31);
			this.chkStruWall.Name = "chkStruWall";
			this.chkStruWall.Size = new System.Drawing.Size(63, 21);
			this.chkStruWall.TabIndex = 0;
			this.chkStruWall.Text = "结构墙";
			this.chkStruWall.UseVisualStyleBackColor = true;
			this.chkStruWall.Visible = false;
			// 
			// btn2
			// 
			this.btn2.Image = global::WELROREN.Command.Properties.Resources.自动开洞;
			this.btn2.Location = new System.Drawing.Point(362, 10);
			this.btn2.Name = "btn2";
			this.btn2.Size = new System.Drawing.Size(32, 32);
			this.btn2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.btn2.TabIndex = 21;
			this.btn2.TabStop = false;
			this.toolTip1.SetToolTip(this.btn2, "选开洞族");
			this.btn2.Click += new System.EventHandler(this.pictureBox2_Click_1);
			// 
			// btn1
			// 
			this.btn1.Image = global::WELROREN.Command.Properties.Resources.差洞;
			this.btn1.Location = new System.Drawing.Point(324, 10);
			this.btn1.Name = "btn1";
			this.btn1.Size = new System.Drawing.Size(32, 32);
			this.btn1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.btn1.TabIndex = 20;
			this.btn1.TabStop = false;
			this.toolTip1.SetToolTip(this.btn1, "批量差洞");
			this.btn1.Click += new System.EventHandler(this.pictureBox1_Click_1);
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(53, 255);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(114, 28);
			this.btnOK.TabIndex = 22;
			this.btnOK.Text = "批量开洞";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCance
			// 
			this.btnCance.Location = new System.Drawing.Point(230, 255);
			this.btnCance.Name = "btnCance";
			this.btnCance.Size = new System.Drawing.Size(114, 28);
			this.btnCance.TabIndex = 23;
			this.btnCance.Text = "设置";
			this.btnCance.UseVisualStyleBackColor = true;
			this.btnCance.Click += new System.EventHandler(this.btnCance_Click);
			// 
			// cbMove
			// 
			this.cbMove.AutoSize = true;
			this.cbMove.Location = new System.Drawing.Point(16, 24);
			this.cbMove.Name = "cbMove";
			this.cbMove.Size = new System.Drawing.Size(75, 21);
			this.cbMove.TabIndex = 4;
			this.cbMove.Text = "管线移位";
			this.cbMove.UseVisualStyleBackColor = true;
			// 
			// FormOpeningSet
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(412, 295);
			this.Controls.Add(this.btnCance);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox5);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.btn2);
			this.Controls.Add(this.btn1);
			this.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.KeyPreview = true;
			this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.MaximumSize = new System.Drawing.Size(430, 342);
			this.Name = "FormOpeningSet";
			this.Text = "批量开洞";
			this.TopMost = true;
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormOpeningSet_FormClosed);
			this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.FrmSelectOpen_KeyPress);
			this.MouseLeave += new System.EventHandler(this.FormOpeningSet_MouseLeave);
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.groupBox5.ResumeLayout(false);
			this.groupBox5.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.btn2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.btn1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
