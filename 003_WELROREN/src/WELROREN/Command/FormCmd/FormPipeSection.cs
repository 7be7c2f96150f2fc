/*
 * Shows a small fixed-size dialog with three rows of three radio buttons, one row each for pipe,
 * duct and cable tray. On OK, it writes the chosen button's caption string for each row into a
 * FormPipeSectionData object held by the form. That object is built in the constructor with
 * defaults that match the buttons checked at startup, so a caller reading it without OK sees the
 * same choices the form first displays. Escape closes the dialog without touching the data. The
 * newest instance is also exposed through the static S field.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace WELROREN.Command.FormCmd
{
    public class FormPipeSection : Form
    {
        /// <summary>
        /// Created once per form and written field by field only when OK is clicked; callers read
        /// it after the dialog closes.
        /// </summary>
        public FormPipeSectionData f_FormPipeSectionData;

        /// <summary>
        /// Overwritten by each new form, so it refers to the last one constructed, even after that
        /// form has closed.
        /// </summary>
        public static FormPipeSection S;

        public FormPipeSection()
        {
            f_FormPipeSectionData = new FormPipeSectionData();
            components = null;
            InitializeComponent();
            S = this;
        }

        private void FormPipeSection_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                Keys keyCode = e.KeyCode;
                // KeyPreview is set true in InitializeComponent, so this handler sees Escape even
                // when a radio button or OK has focus, and other keys do nothing. Closing here
                // leaves DialogResult unset and the data object unchanged.
                if (keyCode != Keys.Escape)
                {
                }
                else
                    Close();
            }
            catch
            {
            }
        }

        private void OK_Button_Click(object sender, EventArgs e)
        {
            var objs = new string[3];
            var pipeLevelType = "";
            var ductLevelType = "";
            var cableTrayLevelType = "";

            // Each value comes from the same lookup call as that button's Text, so the stored
            // string equals the caption shown. Radio buttons in one panel are exclusive, so at
            // most one branch matches, and if none is checked the value stays empty. With the
            // startup state, pipeRadioButton2 is checked, so PipeLevelType gets the key 3528
            // string.
            if (pipeRadioButton1.Checked)
                pipeLevelType = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(3522);
            else if (pipeRadioButton2.Checked)
                pipeLevelType = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(3528);
            else if (pipeRadioButton3.Checked)
                pipeLevelType = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(3534);
            objs[0] = pipeLevelType;
            f_FormPipeSectionData.PipeLevelType = pipeLevelType;


            if (ductRadioButton1.Checked)
                ductLevelType = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(3522);
            else if (ductRadioButton2.Checked)
                ductLevelType = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(3528);
            else if (ductRadioButton3.Checked)
                ductLevelType = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(3534);
            objs[1] = ductLevelType;
            f_FormPipeSectionData.DuctLevelType = ductLevelType;

            if (cableTrayRadioButton1.Checked)
                cableTrayLevelType = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(3522);
            else if (cableTrayRadioButton2.Checked)
                cableTrayLevelType = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(3528);
            else if (cableTrayRadioButton3.Checked)
                cableTrayLevelType = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(3534);
            objs[2] = cableTrayLevelType;
            f_FormPipeSectionData.CableTrayLevelType = cableTrayLevelType;

            // Setting OK before Close is what tells a ShowDialog caller that the data object was
            // updated.
            DialogResult = DialogResult.OK;
            DialogResult = DialogResult.OK;
            Close();
        }


        /// <summary>
        /// components is only ever assigned null here, so the base disposal does the real work.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private IContainer components = null;


        /// <summary>
        /// At startup the checked buttons are pipe 2, duct 1 and cable tray 1. The pipe buttons are
        /// added in reverse order, which does not change which one is checked.
        /// </summary>
        private void InitializeComponent()
        {
            cableTrayPanel = new System.Windows.Forms.Panel();
            cableTrayRadioButton1 = new System.Windows.Forms.RadioButton();
            cableTrayRadioButton2 = new System.Windows.Forms.RadioButton();
            cableTrayRadioButton3 = new System.Windows.Forms.RadioButton();
            cableTrayLabel = new System.Windows.Forms.Label();
            ductPanel = new System.Windows.Forms.Panel();
            ductRadioButton1 = new System.Windows.Forms.RadioButton();
            ductRadioButton2 = new System.Windows.Forms.RadioButton();
            ductRadioButton3 = new System.Windows.Forms.RadioButton();
            ductLabel = new System.Windows.Forms.Label();
            pipePanel = new System.Windows.Forms.Panel();
            pipeRadioButton3 = new System.Windows.Forms.RadioButton();
            pipeRadioButton2 = new System.Windows.Forms.RadioButton();
            pipeRadioButton1 = new System.Windows.Forms.RadioButton();
            pipeLabel = new System.Windows.Forms.Label();
            OK_Button = new System.Windows.Forms.Button();
            System.Windows.Forms.GroupBox groupBox = new System.Windows.Forms.GroupBox();
            groupBox.SuspendLayout();
            cableTrayPanel.SuspendLayout();
            ductPanel.SuspendLayout();
            pipePanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox
            // 
            groupBox.Controls.Add(cableTrayPanel);
            groupBox.Controls.Add(ductPanel);
            groupBox.Controls.Add(pipePanel);
            groupBox.Font = new System.Drawing.Font(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(3768), 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            groupBox.Location = new System.Drawing.Point(4, 3);
            groupBox.Name = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(1368);
            groupBox.Size = new System.Drawing.Size(272, 164);
            groupBox.TabIndex = 5;
            groupBox.TabStop = false;
            groupBox.Text = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(20790);
            // 
            // cableTrayPanel
            // 
            cableTrayPanel.Controls.Add(cableTrayRadioButton1);
            cableTrayPanel.Controls.Add(cableTrayRadioButton2);
            cableTrayPanel.Controls.Add(cableTrayRadioButton3);
            cableTrayPanel.Controls.Add(cableTrayLabel);
            cableTrayPanel.Font = new System.Drawing.Font(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(3836), 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            cableTrayPanel.Location = new System.Drawing.Point(6, 116);
            cableTrayPanel.Name = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(20802);
            cableTrayPanel.Size = new System.Drawing.Size(262, 40);
            cableTrayPanel.TabIndex = 36;
            // 
            // cableTrayRadioButton1
            // 
            cableTrayRadioButton1.AutoSize = true;
            cableTrayRadioButton1.Checked = true;
            cableTrayRadioButton1.Font = new System.Drawing.Font(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(3836), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            cableTrayRadioButton1.Location = new System.Drawing.Point(93, 8);
            cableTrayRadioButton1.Name = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(20818);
            cableTrayRadioButton1.Size = new System.Drawing.Size(38, 21);
            cableTrayRadioButton1.TabIndex = 37;
            cableTrayRadioButton1.TabStop = true;
            cableTrayRadioButton1.Text = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(3522);
            cableTrayRadioButton1.UseVisualStyleBackColor = true;
            // 
            // cableTrayRadioButton2
            // 
            cableTrayRadioButton2.AutoSize = true;
            cableTrayRadioButton2.Font = new System.Drawing.Font(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(3836), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            cableTrayRadioButton2.Location = new System.Drawing.Point(147, 9);
            cableTrayRadioButton2.Name = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(20870);
            cableTrayRadioButton2.Size = new System.Drawing.Size(38, 21);
            cableTrayRadioButton2.TabIndex = 36;
            cableTrayRadioButton2.Text = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(3528);
            cableTrayRadioButton2.UseVisualStyleBackColor = true;
            // 
            // cableTrayRadioButton3
            // 
            cableTrayRadioButton3.AutoSize = true;
            cableTrayRadioButton3.Font = new System.Drawing.Font(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(3836), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            cableTrayRadioButton3.Location = new System.Drawing.Point(200, 9);
            cableTrayRadioButton3.Name = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(20916);
            cableTrayRadioButton3.Size = new System.Drawing.Size(38, 21);
            cableTrayRadioButton3.TabIndex = 35;
            cableTrayRadioButton3.Text = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(3534);
            cableTrayRadioButton3.UseVisualStyleBackColor = true;
            // 
            // cableTrayLabel
            // 
            cableTrayLabel.AutoSize = true;
            cableTrayLabel.Font = new System.Drawing.Font(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(3836), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            cableTrayLabel.Location = new System.Drawing.Point(1, 9);
            cableTrayLabel.Name = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(2458);
            cableTrayLabel.Size = new System.Drawing.Size(80, 17);
            cableTrayLabel.TabIndex = 34;
            cableTrayLabel.Text = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(20962);
            // 
            // ductPanel
            // 
            ductPanel.Controls.Add(ductRadioButton1);
            ductPanel.Controls.Add(ductRadioButton2);
            ductPanel.Controls.Add(ductRadioButton3);
            ductPanel.Controls.Add(ductLabel);
            ductPanel.Font = new System.Drawing.Font(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(3836), 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            ductPanel.Location = new System.Drawing.Point(6, 69);
            ductPanel.Name = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(20978);
            ductPanel.Size = new System.Drawing.Size(262, 41);
            ductPanel.TabIndex = 35;
            // 
            // ductRadioButton1
            // 
            ductRadioButton1.AutoSize = true;
            ductRadioButton1.Checked = true;
            ductRadioButton1.Font = new System.Drawing.Font(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(3836), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            ductRadioButton1.Location = new System.Drawing.Point(93, 8);
            ductRadioButton1.Name = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(20994);
            ductRadioButton1.Size = new System.Drawing.Size(38, 21);
            ductRadioButton1.TabIndex = 37;
            ductRadioButton1.TabStop = true;
            ductRadioButton1.Text = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(3522);
            ductRadioButton1.UseVisualStyleBackColor = true;
            // 
            // ductRadioButton2
            // 
            ductRadioButton2.AutoSize = true;
            ductRadioButton2.Font = new System.Drawing.Font(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(3836), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            ductRadioButton2.Location = new System.Drawing.Point(147, 9);
            ductRadioButton2.Name = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(21042);
            ductRadioButton2.Size = new System.Drawing.Size(38, 21);
            ductRadioButton2.TabIndex = 36;
            ductRadioButton2.Text = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(3528);
            ductRadioButton2.UseVisualStyleBackColor = true;
            // 
            // ductRadioButton3
            // 
            ductRadioButton3.AutoSize = true;
            ductRadioButton3.Font = new System.Drawing.Font(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(3836), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            ductRadioButton3.Location = new System.Drawing.Point(200, 9);
            ductRadioButton3.Name = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(21084);
            ductRadioButton3.Size = new System.Drawing.Size(38, 21);
            ductRadioButton3.TabIndex = 35;
            ductRadioButton3.Text = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(3534);
            ductRadioButton3.UseVisualStyleBackColor = true;
            // 
            // ductLabel
            // 
            ductLabel.AutoSize = true;
            ductLabel.Font = new System.Drawing.Font(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(3836), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            ductLabel.Location = new System.Drawing.Point(1, 9);
            ductLabel.Name = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(2506);
            ductLabel.Size = new System.Drawing.Size(80, 17);
            ductLabel.TabIndex = 34;
            ductLabel.Text = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(21126);
            // 
            // pipePanel
            // 
            pipePanel.Controls.Add(pipeRadioButton3);
            pipePanel.Controls.Add(pipeRadioButton2);
            pipePanel.Controls.Add(pipeRadioButton1);
            pipePanel.Controls.Add(pipeLabel);
            pipePanel.Font = new System.Drawing.Font(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(3836), 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            pipePanel.Location = new System.Drawing.Point(6, 22);
            pipePanel.Name = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(21142);
            pipePanel.Size = new System.Drawing.Size(262, 41);
            pipePanel.TabIndex = 34;
            // 
            // pipeRadioButton3
            // 
            pipeRadioButton3.AutoSize = true;
            pipeRadioButton3.Font = new System.Drawing.Font(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(3836), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            pipeRadioButton3.Location = new System.Drawing.Point(202, 9);
            pipeRadioButton3.Name = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(21158);
            pipeRadioButton3.Size = new System.Drawing.Size(38, 21);
            pipeRadioButton3.TabIndex = 34;
            pipeRadioButton3.Text = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(3534);
            pipeRadioButton3.UseVisualStyleBackColor = true;
            // 
            // pipeRadioButton2
            // 
            pipeRadioButton2.AutoSize = true;
            pipeRadioButton2.Checked = true;
            pipeRadioButton2.Font = new System.Drawing.Font(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(3836), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            pipeRadioButton2.Location = new System.Drawing.Point(149, 8);
            pipeRadioButton2.Name = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(21200);
            pipeRadioButton2.Size = new System.Drawing.Size(38, 21);
            pipeRadioButton2.TabIndex = 33;
            pipeRadioButton2.TabStop = true;
            pipeRadioButton2.Text = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(3528);
            pipeRadioButton2.UseVisualStyleBackColor = true;
            // 
            // pipeRadioButton1
            // 
            pipeRadioButton1.AutoSize = true;
            pipeRadioButton1.Font = new System.Drawing.Font(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(3836), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            pipeRadioButton1.Location = new System.Drawing.Point(95, 8);
            pipeRadioButton1.Name = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(21242);
            pipeRadioButton1.Size = new System.Drawing.Size(38, 21);
            pipeRadioButton1.TabIndex = 32;
            pipeRadioButton1.Text = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(3522);
            pipeRadioButton1.UseVisualStyleBackColor = true;
            // 
            // pipeLabel
            // 
            pipeLabel.AutoSize = true;
            pipeLabel.Font = new System.Drawing.Font(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(3836), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            pipeLabel.Location = new System.Drawing.Point(3, 9);
            pipeLabel.Name = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(2482);
            pipeLabel.Size = new System.Drawing.Size(80, 17);
            pipeLabel.TabIndex = 31;
            pipeLabel.Text = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(21290);
            // 
            // OK_Button
            // 
            OK_Button.BackColor = System.Drawing.Color.Gainsboro;
            OK_Button.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            OK_Button.Font = new System.Drawing.Font(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(3836), 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            OK_Button.Location = new System.Drawing.Point(219, 166);
            OK_Button.Margin = new System.Windows.Forms.Padding(2);
            OK_Button.Name = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(4380);
            OK_Button.Size = new System.Drawing.Size(56, 32);
            OK_Button.TabIndex = 6;
            OK_Button.Text = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(4394);
            OK_Button.UseVisualStyleBackColor = false;
            OK_Button.Click += new System.EventHandler(OK_Button_Click);
            // 
            // FormPipeSection
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.Color.White;
            ClientSize = new System.Drawing.Size(280, 198);
            Controls.Add(OK_Button);
            Controls.Add(groupBox);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            KeyPreview = true;
            Margin = new System.Windows.Forms.Padding(2);
            MaximizeBox = false;
            MaximumSize = new System.Drawing.Size(326, 260);
            MinimizeBox = false;
            Name = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(21306);
            Text = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(2996);
            KeyDown += new System.Windows.Forms.KeyEventHandler(FormPipeSection_KeyDown);
            groupBox.ResumeLayout(false);
            cableTrayPanel.ResumeLayout(false);
            cableTrayPanel.PerformLayout();
            ductPanel.ResumeLayout(false);
            ductPanel.PerformLayout();
            pipePanel.ResumeLayout(false);
            pipePanel.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        private System.Windows.Forms.Panel cableTrayPanel;
        private System.Windows.Forms.RadioButton cableTrayRadioButton1;
        private System.Windows.Forms.RadioButton cableTrayRadioButton2;
        private System.Windows.Forms.RadioButton cableTrayRadioButton3;
        private System.Windows.Forms.Label cableTrayLabel;
        private System.Windows.Forms.Panel ductPanel;
        private System.Windows.Forms.RadioButton ductRadioButton1;
        private System.Windows.Forms.RadioButton ductRadioButton2;
        private System.Windows.Forms.RadioButton ductRadioButton3;
        private System.Windows.Forms.Label ductLabel;
        private System.Windows.Forms.Panel pipePanel;
        private System.Windows.Forms.RadioButton pipeRadioButton3;
        private System.Windows.Forms.RadioButton pipeRadioButton2;
        private System.Windows.Forms.RadioButton pipeRadioButton1;
        private System.Windows.Forms.Label pipeLabel;
        private System.Windows.Forms.Button OK_Button;
    }

    public class FormPipeSectionData
    {
        private string pipeLevelType;
        private string ductLevelType;
        private string cableTrayLevelType;

        public string PipeLevelType
        {
            get { return pipeLevelType; }
            set { pipeLevelType = value; }
        }

        public string DuctLevelType
        {
            get { return ductLevelType; }
            set { ductLevelType = value; }
        }

        public string CableTrayLevelType
        {
            get { return cableTrayLevelType; }
            set { cableTrayLevelType = value; }
        }

        public FormPipeSectionData()
        {
            // The same lookup keys as the startup-checked buttons (pipe 2, duct 1, cable tray 1)
            // keep the data and the display in agreement before OK is clicked.
            pipeLevelType = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(3528);
            ductLevelType = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(3522);
            cableTrayLevelType = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(3522);
        }
    }
}
