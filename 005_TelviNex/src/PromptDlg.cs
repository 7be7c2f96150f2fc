/*
 * A borderless form, kept out of the taskbar, that floats over a parent window with an optional
 * prompt label and an input box that key presses fill with digits. Keys handed to OnKeyDown edit
 * the text through SetInputValue. The TextChanged handler then resizes the box and the form, and
 * makes the form opaque only while the text is non-blank. SetDlgState chooses which parts show and
 * lays the form out again. Focus changes passed to OnFocusChangeEvent show or hide the form, and
 * showing it hands mouse capture and keyboard focus back to the parent.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using NativeInterop;


namespace TelviNex
{
    //自定义的控件对象 显示文字+输入框
    public class PromptDlg : Form
    {
        public delegate void DoWhenMouseMove();
        public DoWhenMouseMove MouseMoveArgs;

        /// <summary>
        /// Set again each time the form is shown, so the first focus change after a show is ignored
        /// instead of hiding the form.
        /// </summary>
        private bool m_bFirstChange;
        /// <summary>
        /// Visibility flags copied from SetDlgState. Layout skips hidden parts, and the input
        /// getter and setter do nothing while m_bInput is false.
        /// </summary>
        private bool m_bPrompt;
        private bool m_bInput;
        private IntPtr m_hParentWnd;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label m_Prompt;
        private System.Windows.Forms.TextBox m_Input;


        /// <summary>
        /// Shows the form at once as a modeless window owned by the parent, then makes it fully
        /// transparent. It can then take text while staying invisible until non-blank input sets
        /// Opacity to 1. StartPosition is Manual, so the location set here is kept.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PromptDlg(IntPtr hWnd, Color bkColor)
        {
            m_bFirstChange = true;
            m_bPrompt = false;
            m_bInput = false;
            components = null;

            //在revit上创建对话框位置
            InitializeComponent();
            m_hParentWnd = hWnd;
            this.Location = new System.Drawing.Point(100, 100);
            this.BackColor = bkColor;
            Show(new JigWindowHandle(m_hParentWnd));
            this.Opacity = 0;
        }

        /// <summary>
        /// Returns null instead of the text while the input box is hidden.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetInputValue()
        {
            if (m_bInput)
            {
                return m_Input.Text;
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetInputValue(string strText)
        {
            if (m_bInput)
            {
                m_Input.Text = strText;
            }
        }

        /// <summary>
        /// Sets the text and the flags before layout, because ResizeFormToFitText reads both to
        /// work out widths.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetDlgState(string strPrompt, bool bShowPrompt, bool bShowInput)
        {
            m_Prompt.Text = strPrompt;
            this.m_Prompt.Visible = m_bPrompt = bShowPrompt;
            this.m_Input.Visible = m_bInput = bShowInput;
            ResizeFormToFitText(); //改变窗口大小
        }

        /// <summary>
        /// Also replaces the input text, which raises TextChanged, with its resize and opacity
        /// update, when the value differs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetDlgState(string strPrompt, bool bShowPrompt, string strInput, bool bShowInput)
        {
            m_Prompt.Text = strPrompt;
            this.m_Prompt.Visible = m_bPrompt = bShowPrompt;
            this.m_Input.Text = strInput;
            this.m_Input.Visible = m_bInput = bShowInput;
            ResizeFormToFitText();
        }


        //捕获的事件
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnFocusChangeEvent(object sender, bool bHadFocus)
        {
            // The first change after each show is only consumed; later changes show or hide the
            // form to match bHadFocus.
            if (m_bFirstChange)
            {
                m_bFirstChange = false;
            }
            else
            {
                DlgVisible(bHadFocus);
            }

        }

        /// <summary>
        /// Showing re-arms the first-change flag and gives the parent window mouse capture and
        /// keyboard focus, so input keeps going there; hiding releases the capture.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DlgVisible(bool bVisible)
        {
            this.Visible = bVisible;
            if (bVisible)
            {
                m_bFirstChange = true;
                NativeMethods.SetCapture(m_hParentWnd);
                NativeMethods.SetFocus(m_hParentWnd);
            }
            else
            {
                NativeMethods.ReleaseCapture();
            }
        }

        /// <summary>
        /// Edits the text only while the input box is shown. Top-row and keypad digits are
        /// appended, and Backspace drops the last character and does nothing on empty text. Every
        /// other key is ignored, so typing alone yields only digit strings.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnKeyDown(object sender, KeyEventArgs keyArg)
        {
            if (m_bInput)
            {
                if (((keyArg.KeyCode >= Keys.D0) && (keyArg.KeyCode <= Keys.D9)) || ((keyArg.KeyCode >= Keys.NumPad0) && (keyArg.KeyCode <= Keys.NumPad9)))
                {
                    string strInput = GetInputValue() + GetNumericKeyValue(keyArg);
                    SetInputValue(strInput);
                }
                else if (keyArg.KeyCode == Keys.Back)
                {
                    string strInput = GetInputValue();
                    if (!string.IsNullOrEmpty(strInput))
                    {
                        strInput = strInput.Substring(0, strInput.Length - 1);
                        SetInputValue(strInput);
                    }
                }
            }
        }

        /// <summary>
        /// Runs on every text change. Each digit or backspace resizes the layout when the measured
        /// width changed, and switches the form between transparent and opaque.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void m_Input_TextChanged(object sender, EventArgs e)
        {
            // Resize the textbox to the text size if it has changed
            if (GetTextBoxSize())
            {
                ResizeFormToFitText();
            }

            // If the box is empty, hide the prompt
            this.Opacity = string.IsNullOrWhiteSpace(GetInputValue()) ? 0 : 1;
        }

        /// <summary>
        /// Returns scale factors relative to 96 DPI, read from the screen device context; 144 DPI
        /// gives 1.5 on each axis. The values passed in are overwritten.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetWinFormXYDpi(ref double Xdpi, ref double Ydpi)
        {
            using (var gData = Graphics.FromHwnd(IntPtr.Zero))
            {
                Xdpi = gData.DpiX;
                Ydpi = gData.DpiY;
            }
            Xdpi = Xdpi / 96;
            Ydpi = Ydpi / 96;

        }

        /// Get the value of the key pressed if it is a number
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetNumericKeyValue(KeyEventArgs e)
        {
            // The digit keys are contiguous in both ranges, so the offset from D0 or NumPad0 is
            // the digit: NumPad7 gives "7". Other keys give null.
            int iValue = 0;
            if ((e.KeyCode >= Keys.D0) && (e.KeyCode <= Keys.D9))
            {
                iValue = (int)e.KeyCode - (int)Keys.D0;
            }
            else if ((e.KeyCode >= Keys.NumPad0) && (e.KeyCode <= Keys.NumPad9))
            {
                iValue = (int)e.KeyCode - (int)Keys.NumPad0;
            }
            else
            {
                return null;
            }
            return iValue.ToString();
        }


        /// <summary>
        /// Lays the visible parts out left to right from x=1. The prompt takes its measured text
        /// width plus a 2-pixel gap, then the input box takes its current width plus 1, and heights
        /// are scaled by DPI. At scale 1.5, with a 40-pixel caption and a 30-pixel box, the box
        /// sits at x=43 and the form becomes 74 by 24.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResizeFormToFitText()
        {
            // Resize the dialog
            double dPixelSizeX = 1, dPixelSizeY = 1;

            GetWinFormXYDpi(ref dPixelSizeX, ref dPixelSizeY);
            int iWidth = 1;
            if (m_bPrompt)
            {
                int iCaptionWidth = (int)m_Prompt.CreateGraphics().MeasureString(m_Prompt.Text, this.Font).Width;
                m_Prompt.Location = new System.Drawing.Point(iWidth, 2);
                m_Prompt.Size = new System.Drawing.Size(iCaptionWidth, 12);
                iWidth += iCaptionWidth + 2;
            }
            if (m_bInput)
            {
                int iInputWidth = m_Input.Width;
                m_Input.Location = new System.Drawing.Point(iWidth, 1);
                m_Input.Size = new System.Drawing.Size(Convert.ToInt32(iInputWidth), Convert.ToInt32(10 * dPixelSizeY));
                iWidth += iInputWidth + 1;
            }

            this.Size = new System.Drawing.Size(Convert.ToInt32(iWidth), Convert.ToInt32(16 * dPixelSizeY));

        }

        /// <summary>
        /// Grows the box to the measured text width, or shrinks it to that width but not below 30.
        /// It returns false only when the measured width equals the current one. A box already at
        /// 30 holding narrower text is set to 30 again and still returns true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool GetTextBoxSize()
        {
            int iMinSize = 30;
            int iWidth = (int)m_Input.CreateGraphics().MeasureString(m_Input.Text, this.Font).Width;

            // Increase the size to fit
            if (iWidth > m_Input.Width)
            {
                m_Input.Width = iWidth;
            }
                // Shrink the control to the minimum size needed but leave space for one letter
            else if (iWidth < m_Input.Width)
            {
                if (iWidth < iMinSize)
                {
                    m_Input.Width = iMinSize;
                }
                else
                {
                    m_Input.Width = iWidth;
                }
            }
            else
            {
                return false;
            }

            return true;
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }


        //初试成的GUI界面
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            this.m_Prompt = new System.Windows.Forms.Label();
            this.m_Input = new System.Windows.Forms.TextBox();
            this.SuspendLayout();

            // 
            // m_Prompt
            // 
            this.m_Prompt.AutoSize = true;
            this.m_Prompt.Location = new System.Drawing.Point(4, 3);
            this.m_Prompt.Name = "m_Prompt";
            this.m_Prompt.Size = new System.Drawing.Size(53, 12);
            this.m_Prompt.TabIndex = 1;
            this.m_Prompt.Text = "Prompt";
            // 
            // m_Input
            // 
            this.m_Input.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_Input.Location = new System.Drawing.Point(58, 3);
            this.m_Input.Name = "m_Input";
            this.m_Input.Size = new System.Drawing.Size(52, 14);
            this.m_Input.TabIndex = 0;
            this.m_Input.TextChanged += new System.EventHandler(this.m_Input_TextChanged);
            // 
            // PromptDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(171, 50);
            this.ControlBox = false;

            this.Controls.Add(this.m_Input);
            this.Controls.Add(this.m_Prompt);

            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PromptDlg";
            this.DoubleBuffered = true;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "PromptDlg";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
