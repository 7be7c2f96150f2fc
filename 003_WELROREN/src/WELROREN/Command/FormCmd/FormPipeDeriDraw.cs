/*
 * Shows a small dialog that asks for a pipe level and whether to keep the original offset or use a
 * new one. Pressing OK checks the offset text against a number pattern and parses the level. If
 * both are valid, the results go into the public fields and DialogResult becomes OK, so the caller
 * reads those fields after ShowDialog returns. The radio handlers also update the offset fields
 * while the dialog is open, and Esc closes it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using WELROREN.Command.LJLogic;

namespace WELROREN.Command.FormCmd
{
    public class FormPipeDeriDraw : Form
    {
        public double pipeLevel;

        /// <summary>
        /// Null when the original offset is chosen, otherwise the parsed new offset.
        /// </summary>
        public double? pipeOff;

        public DeriPipeOffSet pipeOffSet;

        private Regex numberRegex;

        private IContainer components;

        private GroupBox groupBoxOffset;

        private TextBox textBoxOffset;

        private RadioButton radioButtonNewOffset;

        private RadioButton radioButtonOriginal;

        private Button buttonOk;

        private Button buttonSign;

        private Label labelLevel;

        private TextBox textBoxLevel;

        public FormPipeDeriDraw()
        {
            // Accepts an optional leading minus, digits, and an optional fractional part, so
            // "-12.5" matches but "+3", ".5" and "1e3" do not.
            this.numberRegex = new Regex(@"^-?\d+(\.\d+)?$");
            this.components = null;
            this.InitializeComponent();
            // The handlers are already wired, so this raises radioButtonOriginal_CheckedChanged;
            // it validates the default "0" and sets pipeOffSet to OriginalPipeOff.
            this.radioButtonOriginal.Checked = true;
            this.textBoxOffset.Enabled = false;
        }

        private bool ValidateOffset()
        {
            bool flag = true;
            if (!this.numberRegex.IsMatch(this.textBoxOffset.Text.Trim()))
            {
                flag = false;
                this.textBoxOffset.Focus();
                MessageBox.Show("Please enter a valid offset.");
                this.textBoxOffset.SelectAll();
            }
            return flag;
        }

        private void buttonOk_Click(object a, EventArgs c)
        {
            // The offset text must pass even when Original is selected, because ValidateOffset is
            // called unconditionally.
            if (this.ValidateOffset())
            {
                if (this.radioButtonNewOffset.Checked)
                {
                    this.pipeOff = new double?(Convert.ToDouble(this.textBoxOffset.Text.Trim(), CultureInfo.InvariantCulture));
                    this.pipeOffSet = DeriPipeOffSet.NewPipeOff;
                }
                else
                {
                    this.pipeOff = null;
                    this.pipeOffSet = DeriPipeOffSet.OriginalPipeOff;
                }
                // Unlike the offset, the level is parsed with the current culture.
                bool flag = double.TryParse(this.textBoxLevel.Text.Trim(), out this.pipeLevel);
                if (!flag)
                {
                    MessageBox.Show("Please enter a valid level.");
                    this.textBoxLevel.Focus();
                    this.textBoxLevel.SelectAll();
                }
                else
                {
                    // Setting DialogResult on a modal form closes it and hands the result back to
                    // ShowDialog.
                    base.DialogResult = DialogResult.OK;
                }
            }
        }

        private void buttonSign_Click(object a, EventArgs c)
        {
            double num = 0.0;
            // Toggles the sign of the level: "2.5" becomes "-2.5" and "-2.5" becomes "2.5"; zero
            // is left unchanged.
            if (double.TryParse(this.textBoxLevel.Text, out num))
            {
                if (num > 0.0)
                {
                    this.textBoxLevel.Text = "-" + this.textBoxLevel.Text;
                }
                else if (num < 0.0)
                {
                    // Drops the first character, taken here to be the minus sign.
                    this.textBoxLevel.Text = this.textBoxLevel.Text.Substring(1, this.textBoxLevel.Text.Length - 1);
                }
            }
            else
            {
                MessageBox.Show("Please enter a valid level.");
                this.textBoxLevel.Focus();
                this.textBoxLevel.SelectAll();
            }
        }

        private void radioButtonNewOffset_CheckedChanged(object a, EventArgs c)
        {
            // The offset box is enabled only when its current text already passes validation.
            if (this.radioButtonNewOffset.Checked && this.ValidateOffset())
            {
                this.textBoxOffset.Enabled = true;
                this.pipeOff = new double?(Convert.ToDouble(this.textBoxOffset.Text, CultureInfo.InvariantCulture));
                this.pipeOffSet = DeriPipeOffSet.NewPipeOff;
            }
        }

        private void radioButtonOriginal_CheckedChanged(object a, EventArgs c)
        {
            if (this.radioButtonOriginal.Checked && this.ValidateOffset())
            {
                this.pipeOffSet = DeriPipeOffSet.OriginalPipeOff;
                this.textBoxOffset.Enabled = false;
            }
        }

        private void FormPipeDeriDraw_KeyPress(object a, KeyPressEventArgs c)
        {
            // Character 27 is Esc; KeyPreview lets the form see the key before the focused control
            // does.
            if (c.KeyChar == (char)27)
            {
                base.Close();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(FormPipeDeriDraw));
            this.groupBoxOffset = new GroupBox();
            this.buttonSign = new Button();
            this.textBoxLevel = new TextBox();
            this.textBoxOffset = new TextBox();
            this.radioButtonNewOffset = new RadioButton();
            this.radioButtonOriginal = new RadioButton();
            this.labelLevel = new Label();
            this.buttonOk = new Button();
            this.groupBoxOffset.SuspendLayout();
            base.SuspendLayout();
            this.groupBoxOffset.Controls.Add(this.buttonSign);
            this.groupBoxOffset.Controls.Add(this.textBoxLevel);
            this.groupBoxOffset.Controls.Add(this.textBoxOffset);
            this.groupBoxOffset.Controls.Add(this.radioButtonNewOffset);
            this.groupBoxOffset.Controls.Add(this.radioButtonOriginal);
            this.groupBoxOffset.Controls.Add(this.labelLevel);
            this.groupBoxOffset.Location = new Point(3, 4);
            this.groupBoxOffset.Margin = new Padding(3, 2, 3, 2);
            this.groupBoxOffset.Name = "groupBoxOffset";
            this.groupBoxOffset.Padding = new Padding(3, 2, 3, 2);
            this.groupBoxOffset.Size = new Size(359, 75);
            this.groupBoxOffset.TabIndex = 0;
            this.groupBoxOffset.TabStop = false;
            this.groupBoxOffset.Text = "Offset";
            this.buttonSign.BackColor = Color.White;
            this.buttonSign.BackgroundImage = (Image)componentResourceManager.GetObject("buttonSign.BackgroundImage");
            this.buttonSign.BackgroundImageLayout = ImageLayout.Zoom;
            this.buttonSign.Location = new Point(303, 39);
            this.buttonSign.Margin = new Padding(3, 2, 3, 2);
            this.buttonSign.Name = "buttonSign";
            this.buttonSign.Size = new Size(32, 32);
            this.buttonSign.TabIndex = 8;
            this.buttonSign.UseVisualStyleBackColor = false;
            this.buttonSign.Click += new EventHandler(this.buttonSign_Click);
            this.textBoxLevel.Location = new Point(173, 44);
            this.textBoxLevel.Margin = new Padding(3, 2, 3, 2);
            this.textBoxLevel.Name = "textBoxLevel";
            this.textBoxLevel.Size = new Size(124, 25);
            this.textBoxLevel.TabIndex = 6;
            this.textBoxLevel.Text = "0";
            this.textBoxOffset.Location = new Point(208, 15);
            this.textBoxOffset.Margin = new Padding(3, 2, 3, 2);
            this.textBoxOffset.Name = "textBoxOffset";
            this.textBoxOffset.Size = new Size(89, 25);
            this.textBoxOffset.TabIndex = 2;
            this.textBoxOffset.Text = "0";
            this.radioButtonNewOffset.AutoSize = true;
            this.radioButtonNewOffset.Location = new Point(107, 16);
            this.radioButtonNewOffset.Margin = new Padding(3, 2, 3, 2);
            this.radioButtonNewOffset.Name = "radioButtonNewOffset";
            this.radioButtonNewOffset.Size = new Size(90, 19);
            this.radioButtonNewOffset.TabIndex = 1;
            this.radioButtonNewOffset.TabStop = true;
            this.radioButtonNewOffset.Text = "New offset";
            this.radioButtonNewOffset.UseVisualStyleBackColor = true;
            this.radioButtonNewOffset.CheckedChanged += new EventHandler(this.radioButtonNewOffset_CheckedChanged);
            this.radioButtonOriginal.AutoSize = true;
            this.radioButtonOriginal.Location = new Point(27, 16);
            this.radioButtonOriginal.Margin = new Padding(3, 2, 3, 2);
            this.radioButtonOriginal.Name = "radioButtonOriginal";
            this.radioButtonOriginal.Size = new Size(58, 19);
            this.radioButtonOriginal.TabIndex = 0;
            this.radioButtonOriginal.TabStop = true;
            this.radioButtonOriginal.Text = "Original";
            this.radioButtonOriginal.UseVisualStyleBackColor = true;
            this.radioButtonOriginal.CheckedChanged += new EventHandler(this.radioButtonOriginal_CheckedChanged);
            this.labelLevel.AutoSize = true;
            this.labelLevel.Location = new Point(23, 48);
            this.labelLevel.Name = "labelLevel";
            this.labelLevel.Size = new Size(144, 15);
            this.labelLevel.TabIndex = 7;
            this.labelLevel.Text = "Pipe level:";
            this.buttonOk.BackColor = Color.White;
            this.buttonOk.BackgroundImage = (Image)componentResourceManager.GetObject("buttonOk.BackgroundImage");
            this.buttonOk.BackgroundImageLayout = ImageLayout.Zoom;
            this.buttonOk.Location = new Point(368, 27);
            this.buttonOk.Margin = new Padding(3, 2, 3, 2);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new Size(40, 40);
            this.buttonOk.TabIndex = 6;
            this.buttonOk.UseVisualStyleBackColor = false;
            this.buttonOk.Click += new EventHandler(this.buttonOk_Click);
            this.AutoScaleDimensions = new SizeF(8F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.ClientSize = new Size(414, 85);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.groupBoxOffset);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.KeyPreview = true;
            this.Margin = new Padding(3, 2, 3, 2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormPipeDeriDraw";
            this.Text = "Derived Pipe";
            this.KeyPress += new KeyPressEventHandler(this.FormPipeDeriDraw_KeyPress);
            this.groupBoxOffset.ResumeLayout(false);
            this.groupBoxOffset.PerformLayout();
            base.ResumeLayout(false);
        }
    }
}
