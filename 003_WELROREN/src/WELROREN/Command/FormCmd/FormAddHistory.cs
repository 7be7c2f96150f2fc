/*
 * Shows a small dialog for recording a named location against the open Revit document. The
 * constructor fills the level list from the document's levels. Confirming copies the project
 * title, name, level and description into infoAdd, sets DialogResult to OK and closes, so a caller
 * reads infoAdd only after an OK result.
 */
using Autodesk.Revit.DB;
using WELROREN.Utils;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace WELROREN.Command.FormCmd
{
    public class FormAddHistory : System.Windows.Forms.Form
    {
        /// <summary>
        /// Created in the constructor but filled only on confirm, so after Esc its fields keep
        /// LocationInfo's defaults.
        /// </summary>
        public LocationInfo infoAdd;
        Autodesk.Revit.DB.Document doc=null;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label labelLevel;
        private System.Windows.Forms.PictureBox pictureBoxRemoveJig;
        private System.Windows.Forms.PictureBox pictureBoxConfirmJig;
        private System.Windows.Forms.ComboBox comboBoxLevel;
        private System.Windows.Forms.TextBox txtDescribe;
        private System.Windows.Forms.Label labelDescribe;
        private System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.Label labelName;
        private System.Windows.Forms.Button buttonConfirm;

        public FormAddHistory(Autodesk.Revit.DB.Document doc)
        {
            InitializeComponent();
            this.doc = doc;
            this.infoAdd = new LocationInfo();
            //获取楼层信息
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            // Each level is listed by name in collector order, so levels sharing a name appear
            // more than once.
            var levels = collector.OfClass(typeof(Level)).ToElements().ToList();
            foreach (var level in levels)
            {
                var z_level = level as Level;
                comboBoxLevel.Items.Add(z_level.Name);
            }
            // With no levels nothing is selected and LevelName is whatever the user types,
            // possibly empty.
            if (comboBoxLevel.Items.Count > 0) comboBoxLevel.SelectedIndex = 0;
        }

        private void pictureBoxConfirmJig_Click(object sender, EventArgs e)
        {
            
            infoAdd.ProjectName = doc.Title;
            infoAdd.Locationname = txtName.Text;
            // Text is read instead of SelectedItem because the default DropDown style allows typed
            // values outside the list.
            infoAdd.LevelName = comboBoxLevel.Text;
            infoAdd.Describe = txtDescribe.Text;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void pictureBoxRemoveJig_Click(object sender, EventArgs e)
        {
        }



        private void FormDraw_KeyPress(object sender, KeyPressEventArgs e)
        {
            // 27 is Escape; KeyPreview lets the form see it even while a text box has focus, and
            // closing a modal form this way returns Cancel rather than OK.
            if (e.KeyChar == 27)
            {
                this.Close();
            }
        }

        private void buttonConfirm_Click(object sender, EventArgs e)
        {
            infoAdd.ProjectName = doc.Title;
            infoAdd.Locationname = txtName.Text;
            infoAdd.LevelName = comboBoxLevel.Text;
            infoAdd.Describe = txtDescribe.Text;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both picture boxes are hidden, leaving buttonConfirm and Escape as the visible ways to
        /// end the dialog.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormAddHistory));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.labelLevel = new System.Windows.Forms.Label();
            this.pictureBoxRemoveJig = new System.Windows.Forms.PictureBox();
            this.pictureBoxConfirmJig = new System.Windows.Forms.PictureBox();
            this.comboBoxLevel = new System.Windows.Forms.ComboBox();
            this.txtDescribe = new System.Windows.Forms.TextBox();
            this.labelDescribe = new System.Windows.Forms.Label();
            this.txtName = new System.Windows.Forms.TextBox();
            this.labelName = new System.Windows.Forms.Label();
            this.buttonConfirm = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRemoveJig)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxConfirmJig)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.buttonConfirm);
            this.groupBox1.Controls.Add(this.labelLevel);
            this.groupBox1.Controls.Add(this.pictureBoxRemoveJig);
            this.groupBox1.Controls.Add(this.pictureBoxConfirmJig);
            this.groupBox1.Controls.Add(this.comboBoxLevel);
            this.groupBox1.Controls.Add(this.txtDescribe);
            this.groupBox1.Controls.Add(this.labelDescribe);
            this.groupBox1.Controls.Add(this.txtName);
            this.groupBox1.Controls.Add(this.labelName);
            this.groupBox1.Location = new System.Drawing.Point(11, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(382, 152);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "";
            // 
            // labelLevel
            // 
            this.labelLevel.AutoSize = true;
            this.labelLevel.Location = new System.Drawing.Point(22, 102);
            this.labelLevel.Name = "labelLevel";
            this.labelLevel.Size = new System.Drawing.Size(29, 12);
            this.labelLevel.TabIndex = 5;
            this.labelLevel.Text = "";
            // 
            // pictureBoxRemoveJig
            // 
            this.pictureBoxRemoveJig.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxRemoveJig.Image")));
            this.pictureBoxRemoveJig.Location = new System.Drawing.Point(6, 121);
            this.pictureBoxRemoveJig.Name = "pictureBoxRemoveJig";
            this.pictureBoxRemoveJig.Size = new System.Drawing.Size(20, 20);
            this.pictureBoxRemoveJig.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBoxRemoveJig.TabIndex = 15;
            this.pictureBoxRemoveJig.TabStop = false;
            this.pictureBoxRemoveJig.Visible = false;
            this.pictureBoxRemoveJig.Click += new System.EventHandler(this.pictureBoxRemoveJig_Click);
            // 
            // pictureBoxConfirmJig
            // 
            this.pictureBoxConfirmJig.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxConfirmJig.Image")));
            this.pictureBoxConfirmJig.Location = new System.Drawing.Point(40, 121);
            this.pictureBoxConfirmJig.Name = "pictureBoxConfirmJig";
            this.pictureBoxConfirmJig.Size = new System.Drawing.Size(20, 20);
            this.pictureBoxConfirmJig.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBoxConfirmJig.TabIndex = 16;
            this.pictureBoxConfirmJig.TabStop = false;
            this.pictureBoxConfirmJig.Visible = false;
            this.pictureBoxConfirmJig.Click += new System.EventHandler(this.pictureBoxConfirmJig_Click);
            // 
            // comboBoxLevel
            // 
            this.comboBoxLevel.FormattingEnabled = true;
            this.comboBoxLevel.Location = new System.Drawing.Point(66, 99);
            this.comboBoxLevel.Name = "comboBoxLevel";
            this.comboBoxLevel.Size = new System.Drawing.Size(301, 20);
            this.comboBoxLevel.TabIndex = 4;
            // 
            // txtDescribe
            // 
            this.txtDescribe.Location = new System.Drawing.Point(66, 43);
            this.txtDescribe.Multiline = true;
            this.txtDescribe.Name = "txtDescribe";
            this.txtDescribe.Size = new System.Drawing.Size(301, 53);
            this.txtDescribe.TabIndex = 3;
            // 
            // labelDescribe
            // 
            this.labelDescribe.AutoSize = true;
            this.labelDescribe.Location = new System.Drawing.Point(7, 47);
            this.labelDescribe.Name = "labelDescribe";
            this.labelDescribe.Size = new System.Drawing.Size(53, 12);
            this.labelDescribe.TabIndex = 2;
            this.labelDescribe.Text = "";
            // 
            // txtName
            // 
            this.txtName.Location = new System.Drawing.Point(66, 16);
            this.txtName.Name = "txtName";
            this.txtName.Size = new System.Drawing.Size(301, 21);
            this.txtName.TabIndex = 1;
            // 
            // labelName
            // 
            this.labelName.AutoSize = true;
            this.labelName.Location = new System.Drawing.Point(7, 20);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(53, 12);
            this.labelName.TabIndex = 0;
            this.labelName.Text = "";
            // 
            // buttonConfirm
            // 
            this.buttonConfirm.Location = new System.Drawing.Point(304, 123);
            this.buttonConfirm.Name = "buttonConfirm";
            this.buttonConfirm.Size = new System.Drawing.Size(75, 23);
            this.buttonConfirm.TabIndex = 17;
            this.buttonConfirm.Text = "";
            this.buttonConfirm.UseVisualStyleBackColor = true;
            this.buttonConfirm.Click += new System.EventHandler(this.buttonConfirm_Click);
            // 
            // FormAddHistory
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(404, 175);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(420, 214);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(420, 214);
            this.Name = "FormAddHistory";
            this.Text = "";
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.FormDraw_KeyPress);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRemoveJig)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxConfirmJig)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
