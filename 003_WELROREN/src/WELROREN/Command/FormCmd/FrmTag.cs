/*
 * Small WinForms dialog that takes a spacing value, with a checkbox that enables or disables the
 * text box. OK sets the dialog result to OK, parses the text into a static field, and closes the
 * form. Escape closes the form without setting OK, so a modal caller sees Cancel.
 */
namespace WELROREN.Command.FormCmd
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    public class FrmTag : Form
    {
        /// <summary>
        /// Static, so the value persists across dialog instances; the static constructor starts it
        /// at 200.
        /// </summary>
        private static double spacing;
        private IContainer components;
        private Button btnOk;
        private FileSystemWatcher fileSystemWatcher;
        public CheckBox checkBox1;
        public TextBox textBox1;

        public FrmTag()
        {
            this.components = null;
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.textBox1 = new TextBox();
            this.checkBox1 = new CheckBox();
            this.btnOk = new Button();
            this.fileSystemWatcher = new FileSystemWatcher();
            this.fileSystemWatcher.BeginInit();
            base.SuspendLayout();
            this.textBox1.Location = new Point(0x76, 13);
            this.textBox1.Margin = new Padding(4);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new Size(0x63, 0x19);
            this.textBox1.TabIndex = 7;
            this.textBox1.Text = "200";
            this.checkBox1.AutoSize = true;
            this.checkBox1.Checked = true;
            this.checkBox1.CheckState = CheckState.Checked;
            this.checkBox1.Location = new Point(0x11, 0x10);
            this.checkBox1.Margin = new Padding(4);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new Size(0x59, 0x13);
            this.checkBox1.TabIndex = 6;
            this.checkBox1.Text = "more space";
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.CheckedChanged += new EventHandler(this.checkBox1_CheckedChanged);
            this.btnOk.BackColor = Color.White;
            this.btnOk.BackgroundImage = WELROREN.Command.Properties.Resources.ConfirmImage();
            this.btnOk.BackgroundImageLayout = ImageLayout.Zoom;
            this.btnOk.Location = new Point(0xe1, 4);
            this.btnOk.Margin = new Padding(4);
            this.btnOk.Name = "button2";
            this.btnOk.Size = new Size(40, 40);
            this.btnOk.TabIndex = 4;
            this.btnOk.UseVisualStyleBackColor = false;
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            this.fileSystemWatcher.EnableRaisingEvents = true;
            this.fileSystemWatcher.SynchronizingObject = this;
            base.AutoScaleDimensions = new SizeF(8f, 15f);
            base.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            base.ClientSize = new Size(0x11f, 50);
            base.Controls.Add(this.textBox1);
            base.Controls.Add(this.checkBox1);
            base.Controls.Add(this.btnOk);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.KeyPreview = true;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "FrmTag";
            this.Text = "FrmTag";
            base.KeyPress += new KeyPressEventHandler(this.FrmTag_KeyPress);
            this.fileSystemWatcher.EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            // Unchecking only disables the box; the OK handler below still reads its text.
            this.textBox1.Enabled = this.checkBox1.Checked;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            try
            {
                // The text is parsed with the current culture. For example, "12.5" gives 12.5,
                // while any text that fails to parse, such as "abc", falls back to 200.
                spacing = Convert.ToDouble(this.textBox1.Text);
            }
            catch (Exception)
            {
                spacing = Convert.ToDouble(200);
            }
            this.Close();
        }

        private void FrmTag_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\x001b')
            {
                this.Close();
            }
        }

        static FrmTag()
        {
            spacing = 200.0;
        }
    }
}
