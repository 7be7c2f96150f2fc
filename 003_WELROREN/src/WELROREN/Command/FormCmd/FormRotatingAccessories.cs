/*
 * Runs a dialog for rotation options: direction, angle and single or multiple selection, restored
 * from and saved to history stored under the form's Text. Changing an option or clicking either
 * picture box writes a code to status and hands focus back to the Revit window through
 * ActivateRevit. GetData turns the current radio buttons into Angle, IsNor and IsSelectSigle, so
 * callers should call it before reading those fields. Closing saves the choices in the same
 * four-entry order the constructor reads, resets status to 0 and refocuses Revit.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Linq;
using WELROREN.Utils;
namespace WELROREN.Command.FormCmd
{
    public partial class FormRotatingAccessories : Form
    {
        public FormRotatingAccessories()
        {
            // Defaults apply when no usable history exists; they are overwritten only by GetData,
            // not by the restore below.
            Angle = 90;
            IsNor = true;
            IsSelectSigle = true;
            status = 0;
            // isLoaded stays false while InitializeComponent and the restore set radio states, so
            // the CheckedChanged handlers do not set status or activate Revit during loading.
            isLoaded = false;
            InitializeComponent();
            isLoaded = false;
            var lstHistory = SqlLiteHelp.GetHistory(Text);
            // History is applied only when exactly four entries come back, in the order direction,
            // angle choice, angle text, selection mode written by Form_FormClosed.
            if (lstHistory.Count() == 4)
            {
                if (lstHistory[0] == NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(10374)) radioButtonNormal.Checked = true; else radioButtonReverse.Checked = true;
                if (lstHistory[1] == NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(10374)) radioButton30.Checked = true;
                if (lstHistory[1] == NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(12342)) radioButton45.Checked = true;
                if (lstHistory[1] == NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(12348)) radioButton90.Checked = true;
                if (lstHistory[1] == NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(12354)) radioButtonCustom.Checked = true;
                textBoxAngle.Text = lstHistory[2];
                // Set explicitly because radioButtonCustom_CheckedChanged does nothing while
                // isLoaded is false.
                textBoxAngle.Enabled = radioButtonCustom.Checked;
                if (lstHistory[3] == NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(10374)) radioButtonSingle.Checked = true; else radioButtonMultiple.Checked = true;
            }
            isLoaded = true;
        }
        /// <summary>
        /// Read by code outside the form after GetData; in reverse mode it holds the negated angle.
        /// </summary>
        public int Angle;
        public bool IsNor;
        public bool IsSelectSigle;
        /// <summary>
        /// 0 after closing, 1 after a left picture click, 2 after a right picture click, 3 after a
        /// direction or selection-mode change.
        /// </summary>
        public int status;
        public void GetData()
        {
            if (radioButton30.Checked) Angle = 30;
            if (radioButton45.Checked) Angle = 45;
            if (radioButton90.Checked) Angle = 90;
            // A custom angle is taken from the text box as an integer.
            if (radioButtonCustom.Checked) Angle = Int32.Parse(textBoxAngle.Text);
            if (radioButtonNormal.Checked) IsNor = true;
            else
            {
                IsNor = false;
                // Reverse direction is expressed by the sign, e.g. 45 in reverse gives Angle = -45
                // with IsNor false.
                Angle = -Angle;
            }
            if (radioButtonSingle.Checked)
            {
                IsSelectSigle = true;
            }
            else
            {
                IsSelectSigle = false;
            }
        }

        private bool isLoaded;
        [DllImport("user32.dll", EntryPoint = "SendMessageA")]
        public static extern int SendMessage(IntPtr hwnd, int wMsg, IntPtr wParam, IntPtr lParam);
        /// <summary>
        /// revit获取焦点事件
        /// </summary>
        private void ActivateRevit()
        {
            if (Comprehensive.cmdRemote.wndRevit != null)
            {
                // WM_SETFOCUS, sent directly to the Revit window handle.
                int WM_SETFOCUS = 0x7;
                SendMessage(Comprehensive.cmdRemote.wndRevit.Handle, WM_SETFOCUS, IntPtr.Zero, IntPtr.Zero);
                const byte VK_ESCAPE = 0x1B;
                const int KEYEVENTF_EXTENDEDKEY = 0;
                const int KEYEVENTF_KEYUP = 2;
                // The Escape key is pressed and then released, so Revit receives a complete
                // keystroke after being given focus.
                keybd_event(VK_ESCAPE, 0, KEYEVENTF_EXTENDEDKEY, 0);//次函数从按键盘上说明的键。 
                keybd_event(VK_ESCAPE, 0, KEYEVENTF_KEYUP, 0);//次函数释放键盘上的按键。
            }
        }
        /// <summary>
        /// 键盘事件
        /// </summary>
        /// <param name="bVk"></param>
        /// <param name="bScan"></param>
        /// <param name="dwFlags"></param>
        /// <param name="dwExtraInfo"></param>
        [DllImport("user32.dll", EntryPoint = "keybd_event")]
        public static extern void keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);
        private void Form_MouseLeave(object a, EventArgs c)
        {
            // MouseLeave also fires when the cursor moves onto a child control, so focus is handed
            // to Revit only when the cursor is truly outside the client area; no Escape is sent
            // here.
            if (!ClientRectangle.Contains(PointToClient(Cursor.Position)))
            {
                int WM_SETFOCUS = 0x7;
                if (Comprehensive.cmdRemote.wndRevit != null)
                    SendMessage(Comprehensive.cmdRemote.wndRevit.Handle, WM_SETFOCUS, IntPtr.Zero, IntPtr.Zero);
            }
            else
            {
                // The cursor is still over the form, so the form keeps focus.
                Focus();
            }
        }
        private void radioButtonNormal_CheckedChanged(object a, EventArgs c)
        {
            // Only the button becoming checked acts, so one switch between the paired buttons
            // yields a single status update.
            if (radioButtonNormal.Checked && isLoaded)
            {
                status = 3;
                ActivateRevit();
            }
        }
        private void radioButtonReverse_CheckedChanged(object a, EventArgs c)
        {
            if (radioButtonReverse.Checked && isLoaded)
            {
                status = 3;
                ActivateRevit();
            }
        }
        private void radioButtonCustom_CheckedChanged(object a, EventArgs c)
        {
            // Outside loading, the angle box is editable only while the custom option is selected.
            if (isLoaded)
            {
                if (radioButtonCustom.Checked)
                {
                    textBoxAngle.Enabled = true;
                }
                else
                {
                    textBoxAngle.Enabled = false;
                }
            }
        }
        private void radioButtonSingle_CheckedChanged(object a, EventArgs c)
        {
            // The hint text is updated even during loading, since this line comes before the
            // isLoaded check.
            labelHint.Text = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(22022);
            if (radioButtonSingle.Checked && isLoaded)
            {
                status = 3;
                ActivateRevit();
            }
        }
        private void radioButtonMultiple_CheckedChanged(object a, EventArgs c)
        {
            labelHint.Text = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(22058);
            if (radioButtonMultiple.Checked && isLoaded)
            {
                status = 3;
                ActivateRevit();
            }
        }
        private void pictureBoxLeft_Click(object a, EventArgs c)
        {
            // Unlike the option handlers, the picture clicks act regardless of isLoaded.
            status = 1;
            ActivateRevit();
        }
        private void pictureBoxRight_Click(object a, EventArgs c)
        {
            status = 2;
            ActivateRevit();
        }
        /// <summary>
        /// 表单退出事件
        /// </summary>
        /// <param name="a"></param>
        /// <param name="e"></param>
        private void Form_KeyPress(object a, KeyPressEventArgs e)
        {
            // Character 27 is Escape, which closes the form and so runs Form_FormClosed.
            if (e.KeyChar == 27) { Close(); }
        }
        /// <summary>
        /// 判断输入角度是否为数字
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textBoxAngle_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // The parse is used only as a test; when it throws, the text is replaced with a
                // fixed string.
                int a = int.Parse(textBoxAngle.Text);
            }
            catch
            {
                textBoxAngle.Text = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(22094);
            }
        }
        private void Form_FormClosed(object a, FormClosedEventArgs e)
        {
            List<string> lstHistory = new List<string>();
            // Entries are added in the order the constructor reads them; if no angle button is
            // checked only three entries are stored, and the next load skips the restore.
            if (radioButtonNormal.Checked) lstHistory.Add(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(10374)); else lstHistory.Add(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(12342));
            if (radioButton30.Checked) lstHistory.Add(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(10374));
            if (radioButton45.Checked) lstHistory.Add(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(12342));
            if (radioButton90.Checked) lstHistory.Add(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(12348));
            if (radioButtonCustom.Checked) lstHistory.Add(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(12354));
            lstHistory.Add(textBoxAngle.Text);
            if (radioButtonSingle.Checked) lstHistory.Add(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(10374)); else lstHistory.Add(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(12342));
            SqlLiteHelp.WriteHistoryData(Text, lstHistory);
            // Status 0 marks the dialog as closed before focus returns to Revit.
            status = 0;
            ActivateRevit();
        }
    }
}
