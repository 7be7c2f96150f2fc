/*
 * Presents a list of strings in a small window and reports the one the user picks through
 * strSelectInfo. The constructor fills the list view and preselects the first entry, so
 * strSelectInfo already has a value before any click. The select button overwrites it with the
 * highlighted item and closes with DialogResult.OK. Escape closes without setting OK.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Mechanical;
using WELROREN.DataModel;
using WELROREN.Utils;
using System.Windows.Media;

namespace WELROREN.Command.FormCmd
{
    public class FormSelectType : System.Windows.Forms.Form
    {
        /// <summary>
        /// 返回的选择信息
        /// </summary>
        public string strSelectInfo;

        #region 控件部分

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ListView lvClassify;
        private System.Windows.Forms.Button btnSetFeatures;

        #endregion

        #region 方法部分

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="lstType">代选择字符串列表</param>
        public FormSelectType(List<string> lstType)
        {
            InitializeComponent();
            foreach (string pstr in lstType)
            {
                lvClassify.Items.Add(pstr);
            }
            // With an empty list nothing is preselected and strSelectInfo stays null, so a caller
            // must handle null even after OK.
            if (lstType.Count > 0)
            {
                lvClassify.Items[0].Selected = true;
                strSelectInfo = lstType[0];
            }
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FormRuleRecord_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Character 27 is Escape. KeyPreview lets the form see it even while the list view has
            // focus. Closing here does not set DialogResult to OK.
            if (e.KeyChar == (char)27)
            {
                this.Close();
            }
        }

        /// <summary>
        /// 资源释放
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void btnSelect_Click(object sender, EventArgs e)
        {
            // If the user cleared the selection, the earlier value (the first entry, or null) is
            // kept.
            if (lvClassify.SelectedItems.Count > 0)
            {
                this.strSelectInfo = lvClassify.SelectedItems[0].Text;
            }
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }

        #endregion

        #region 窗体设计代码
        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.lvClassify = new System.Windows.Forms.ListView();
            this.btnSetFeatures = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lvClassify
            // 
            this.lvClassify.Location = new System.Drawing.Point(12, 12);
            this.lvClassify.MaximumSize = new System.Drawing.Size(240, 295);
            this.lvClassify.MinimumSize = new System.Drawing.Size(240, 295);
            this.lvClassify.Name = "lvClassify";
            this.lvClassify.Size = new System.Drawing.Size(240, 295);
            this.lvClassify.TabIndex = 0;
            this.lvClassify.UseCompatibleStateImageBehavior = false;
            this.lvClassify.View = System.Windows.Forms.View.List;
            // 
            // btnSelect
            // 
            this.btnSetFeatures.Location = new System.Drawing.Point(195, 313);
            this.btnSetFeatures.Name = "btnSelect";
            this.btnSetFeatures.Size = new System.Drawing.Size(57, 23);
            this.btnSetFeatures.TabIndex = 1;
            this.btnSetFeatures.Text = "选 择";
            this.btnSetFeatures.UseVisualStyleBackColor = true;
            this.btnSetFeatures.Click += new System.EventHandler(this.btnSelect_Click);
            // 
            // FormDXFRelation
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(264, 341);
            this.Controls.Add(this.btnSetFeatures);
            this.Controls.Add(this.lvClassify);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.KeyPreview = true;
            this.MaximumSize = new System.Drawing.Size(280, 380);
            this.MinimumSize = new System.Drawing.Size(280, 380);
            this.Name = "FormDXFRelation";
            this.Text = "选择类型";
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.FormRuleRecord_KeyPress);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
