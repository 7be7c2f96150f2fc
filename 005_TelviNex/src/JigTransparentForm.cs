/*
 * A borderless 20×20 form whose background color is its transparency key and whose window gets the
 * layered and transparent extended styles, so only non-background painting shows and mouse input
 * passes through to windows beneath.
 */
using System;
using System.Windows.Forms;
using NativeInterop;

namespace TelviNex
{
    /// <summary>
    /// JigForm透明画布
    /// </summary>
    public class JigTransparentForm : Form
    {
        private const int GWL_EXSTYLE = -20;
        private const uint WS_EX_TRANSPARENT = 0x20;
        private const uint WS_EX_LAYERED = 0x80000;

        private System.ComponentModel.IContainer components = null;

        public JigTransparentForm()
        {
            InitializeComponent();
            TransparencyKey = BackColor;
            // Reading Handle creates the native window, so the style bits are OR-ed onto the
            // window's existing extended style.
            var flag = NativeMethods.GetWindowLong(Handle, GWL_EXSTYLE);
            flag |= WS_EX_TRANSPARENT | WS_EX_LAYERED;
            NativeMethods.SetWindowLong(Handle, GWL_EXSTYLE, new IntPtr(flag));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            // 
            // JigTransparentForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(20, 20);
            ControlBox = false;
            Cursor = Cursors.No;
            DoubleBuffered = true;
            FormBorderStyle = FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "JigTransparentForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            ResumeLayout(false);
        }
    }
}
