/*
 * A topmost tool window where the user picks an element category, an index direction and an
 * annotation line style, and exposes those choices through public fields for other code to read.
 * Each user action sets status to a code and calls QuickActive, which focuses the window in
 * cmdQuickSign.wndRevit and sends it an Escape key press. The constructor restores the last radio
 * choices from history keyed by the window title, and FormClosed writes them back in the same
 * three-entry order. isInit keeps the handlers from signalling while controls are being set up.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WELROREN.Command.Comprehensive;

using WELROREN.DataModel;
using WELROREN.Utils;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace WELROREN.Command.FormCmd
{
	public partial class FormOneKeyAnnnomation : Form
	{

		[DllImport("user32.dll", EntryPoint = "SendMessageA")]
		public static extern int SendMessage(IntPtr hwnd, int wMsg, IntPtr wParam, IntPtr lParam);


		/// <summary>
		/// Simulates a key event; QuickActive calls it twice to send an Escape key-down followed by
		/// a key-up.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "keybd_event")]
		public static extern void keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);

		/// <summary>
		/// Codes set in this form: 0 on close, 1 and 2 from the picture boxes, 3 from the start
		/// button, and 10 when the category or index direction changes.
		/// </summary>
		public int status;
		bool isInit;
		/// <summary>
		/// nSelectType is 0, 1 or 2 for duct, pipe or cable tray; nSelectMode is 0 for forward and
		/// 1 for reverse; nSelectLineType is 0, 1 or 2 for straight, lightning or leader.
		/// </summary>
		public int nSelectType, nSelectMode, nSelectLineType;
		public InfoSet infoSet;
		public int nSelectView;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FormOneKeyAnnnomation()
		{
			status = 0;
            isInit = false;
            InitializeComponent();
            ComponentInit();
            isInit = false;

            List<String> lst = SqlLiteHelp.GetHistory(Text);
            // Only a three-entry history is applied; any other count keeps the designer defaults
            // of duct, forward and straight.
            if (lst.Count() == 3)
            {
                if (lst[0] == "Type_1") rbDuct.Checked = true;
                if (lst[0] == "Type_2") rbPipe.Checked = true;
                if (lst[0] == "Type_3") rbCableTray.Checked = true;

                // Checking reverse fires its handler even while isInit is false, so if duct is
                // selected the warning appears here and forward is restored.
                if (lst[1] == "Type_1") rbForwardIndex.Checked = true;
                else rbReverseIndex.Checked = true;

                // The line-type handlers ignore changes until isInit is set, so nSelectLineType is
                // assigned directly for lightning and leader; straight keeps the default of 0.
                if (lst[2] == "Type_1") rbStraightLine.Checked = true;
                if (lst[2] == "Type_2") { rbLightningLine.Checked = true; nSelectLineType = 1; }
                if (lst[2] == "Type_3") { rbLeaderLine.Checked = true; nSelectLineType = 2; }

            }
            isInit = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void QuickActive()
		{

            // Does nothing when no host window has been recorded.
            if (cmdQuickSign.wndRevit != null)
			{
				byte VK_ESCAPE = 0x1B;
				int KEYEVENTF_EXTENDEDKEY = 0;
				int KEYEVENTF_KEYUP = 2;
				int WM_SETFOCUS = 0X0007;
				// The host gets focus first so that the Escape which follows reaches it.
				SendMessage(cmdQuickSign.wndRevit.Handle, WM_SETFOCUS, IntPtr.Zero, IntPtr.Zero);

                keybd_event(VK_ESCAPE, 0, KEYEVENTF_EXTENDEDKEY, 0);
                keybd_event(VK_ESCAPE, 0, KEYEVENTF_KEYUP, 0);
            }
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FormOneKeyAnnnomation_KeyPress(object sender, KeyPressEventArgs e)
		{
			// 27 is the Escape character.
			if (e.KeyChar == 27)
			{
				Close();
			}
		}
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FormOneKeyAnnnomation_MouseLeave(object sender, EventArgs e)
		{

			// MouseLeave also fires when the pointer moves onto a child control. This bounds check
			// tells a true exit, which returns focus to the host, apart from a move within the
			// form, which keeps focus here.
			if (!ClientRectangle.Contains(PointToClient(Control.MousePosition)))
			{
			
				int WM_SETFOCUS = 0X0007;
				if (cmdQuickSign.wndRevit != null)
					SendMessage(cmdQuickSign.wndRevit.Handle, WM_SETFOCUS, IntPtr.Zero, IntPtr.Zero);
			}
			else
			{
				Focus();
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        void ComponentInit()
        {
            // These are the default settings until the settings dialog returns OK and replaces the
            // whole infoSet.
            nSelectView = 0;
            DuctInfoSet info1 = new DuctInfoSet();
            info1.isSystem = 1;
            info1.isSystemSx = 1;
            info1.isSize = 1;
            info1.isDuctL = 1;
            info1.isDuctSpeed = 1;
            info1.isNum = 0;
            info1.isLevel = 1;
            info1.strLevel = 1;

            PipeInfoSet info2 = new PipeInfoSet();
            info2.isSystem = 0;
            info2.isSystemSx = 0;
            info2.isSize = 1;
            info2.isNum = 0;
            info2.isLevel = 0;
            info2.strLevel = 0;

            CableInfoSet info3 = new CableInfoSet();
            info3.isSystem = 1;
            info3.isSize = 1;
            info3.isYsStyle = 1;
            info3.isLevel = 1;
            info3.strLevel = 0;

            infoSet = new InfoSet();
            infoSet.info1 = info1;
            infoSet.info2 = info2;
            infoSet.info3 = info3;
            infoSet.nStyle = 1;
            infoSet.nFontSize = 3;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void button2_Click(object sender, EventArgs e)
		{
			FormOneKeyAnomationSet fqk = new FormOneKeyAnomationSet();
			// If the dialog is cancelled, infoSet stays as it was.
			if (fqk.ShowDialog() == DialogResult.OK)
			{
				infoSet = fqk.infoSet;
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void button1_Click(object sender, EventArgs e)
		{
			// This is the only place nSelectView becomes 1.
			nSelectView = 1;
			status = 3;
			QuickActive();

		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void rbStraightLine_CheckedChanged(object sender, EventArgs e)
		{
			if (rbStraightLine.Checked&&isInit)
				nSelectLineType = 0;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void rbLightningLine_CheckedChanged(object sender, EventArgs e)
		{
			if (rbLightningLine.Checked && isInit)
			{
				// Lightning lines are refused when duct or cable tray is combined with reverse
				// index. The fallback to straight runs the straight handler, which sets
				// nSelectLineType back to 0.
				if ((rbDuct.Checked || rbCableTray.Checked) && rbReverseIndex.Checked)
				{
					MessageBox.Show("风管和桥架不能设置反向索引标注！！");
					rbStraightLine.Checked = true;
				}
				else
					nSelectLineType = 1;
            }
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void rbLeaderLine_CheckedChanged(object sender, EventArgs e)
		{
			if (rbLeaderLine.Checked&&isInit)
				nSelectLineType = 2;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void pictureBox1_Click(object sender, EventArgs e)
		{
			status = 1;
			QuickActive();
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void pictureBox3_Click(object sender, EventArgs e)
		{
			status = 2;
			QuickActive();
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FormOneKeyAnnnomation_FormClosed(object sender, FormClosedEventArgs e)
        {

            // The list order must match what the constructor reads: category, then direction, then
            // line type.
            List<String> lstStr = new List<string>();

            if (rbDuct.Checked) lstStr.Add("Type_1");
            if (rbPipe.Checked) lstStr.Add("Type_2");
            if (rbCableTray.Checked) lstStr.Add("Type_3");

            if (rbForwardIndex.Checked) lstStr.Add("Type_1");
            else lstStr.Add("Type_2");

            if (rbStraightLine.Checked) lstStr.Add("Type_1");
            if (rbLightningLine.Checked) lstStr.Add("Type_2");
            if (rbLeaderLine.Checked) lstStr.Add("Type_3");

            SqlLiteHelp.WriteHistoryData(Text, lstStr);
            status = 0;
			QuickActive();
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void rbForwardIndex_CheckedChanged(object sender, EventArgs e)
		{
			// CheckedChanged fires for both the button losing the check and the one gaining it, so
			// only the checked side acts. Forward also enables the line-type group again.
			if (rbForwardIndex.Checked)
			{
				groupBox3.Enabled = true;

				nSelectMode = 0;
				status = 10;
				if (isInit)
					QuickActive();
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void rbReverseIndex_CheckedChanged(object sender, EventArgs e)
		{
			if (rbReverseIndex.Checked)
			{
				// Reverse is refused for duct. Checking forward again runs the forward handler,
				// which resets nSelectMode to 0 and status to 10.
				if (rbDuct.Checked)
				{
					MessageBox.Show("喷淋泵和定压补水装置不能设置逆索引标注！！");
					rbForwardIndex.Checked = true;
				}
				else
				{
					groupBox3.Enabled = false;
					nSelectMode = 1;
					status = 10;

					if (isInit)
						QuickActive();
                }
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void rbDuct_CheckedChanged(object sender, EventArgs e)
		{
			if (rbDuct.Checked)
				nSelectType = 0;
			// Unlike the index handlers, this part also runs for the button being unchecked.
			// Switching category therefore sends status 10 through QuickActive twice.
			if (isInit)
			{
				status = 10;
				QuickActive();
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void rbPipe_CheckedChanged(object sender, EventArgs e)
		{
			if (rbPipe.Checked)
				nSelectType = 1;
			if (isInit)
			{
				status = 10;
				QuickActive();
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void rbCableTray_CheckedChanged(object sender, EventArgs e)
		{
			if (rbCableTray.Checked)
				nSelectType = 2;


			if (isInit)
			{
				status = 10;
				QuickActive();
			}
		}
	}
}
