/*
 * A fixed, topmost dialog that shows progress toward a maximum given at construction. Callers call
 * AddStep once per unit of work; it counts steps in i and hands the count to UpdateUi. UpdateUi
 * moves to the form's UI thread when called from another thread, then updates the label and bar.
 * The form closes when the count reaches the maximum, and any extra step closes it if it is not
 * already disposed.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;

namespace WELROREN.Utils.ProgressBar
{
    public class FormProgressBar : System.Windows.Forms.Form
    {
        private delegate void UpdateUiDelegate(int value);
        private int maximum = 0;
        private int i = 0;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label label1;

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public FormProgressBar(int max,string info = "正在生成...")
        {
            // 此调用是 Windows 窗体设计器所必需的。
            InitializeComponent();
            maximum = max;
            // Minimum stays at the default 0, so with max 5 each step moves the bar one fifth.
            this.progressBar1.Maximum = max;
            this.Text = info;
            
        }
        
        
        
        private void UpdateUi(int a)
        {	
            // 调用InvokeRequired属性
            if (InvokeRequired)
            {
                // Invoke blocks the calling thread until the UI thread has run this same method,
                // where InvokeRequired is then false.
                UpdateUiDelegate update = UpdateUi;	// 声明委托UpdateUiDelegate对象 , 指向  UpdateUi();
                Invoke(update, new object[] { a});	// 主线程执行方法指向对象 （实现） 并传参
            }
            else
            {
                // With maximum 10, after the third step the label shows its prefix followed by
                // 3/10.
                this.label1.Text = "已完成..." + a.ToString() + "/" + maximum;
                progressBar1.Value = Convert.ToInt32(a);
                if (a == maximum)
                {
                    this.Close();
                }
            }
        }
        
        public void AddStep()
        {
            i++;
            // Past the last step UpdateUi is skipped, so Value is never set above Maximum. With
            // max 0, the first call already closes the form.
            if (maximum < i)
            {
                if (!this.IsDisposed)
                    this.Close();
                return;
            }
            this.UpdateUi(i);
        }
        
        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        private void InitializeComponent()
        {
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(4, 12);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(526, 30);
            this.progressBar1.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 56);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(91, 15);
            this.label1.TabIndex = 1;
            this.label1.Text = "正在生成中....";
            // 
            // FormProgressBar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(536, 83);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.progressBar1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormProgressBar";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "正在生成中....";
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
