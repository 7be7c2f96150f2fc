/*
 * A Revit dialog that collects a project name, level and description for a new location entry and
 * lists previously saved entries. The constructor takes the active document and loads the saved
 * entries once into m_Locations. On load, the form fills the level list and project name, then
 * builds the project combo box. Choosing a project in that combo box refills the grid from
 * m_Locations. Each grid row carries an element id in column 4, which the click, highlight and
 * delete handlers parse back out. Confirming copies the inputs into the public infoAdd and closes
 * with DialogResult.OK.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using WELROREN.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace WELROREN.Command.FormCmd
{
    public partial class FormLocation : Form
    {
        public FormLocation(UIApplication m_uiApp)
        {
            InitializeComponent();
            // 初始化类
            this.m_uiApp = m_uiApp;
            // The form needs an active UI document here; both the level query and the saved-entry
            // lookup work from its Document.
            UIDocument uiDoc = m_uiApp.ActiveUIDocument;
            m_Doc = uiDoc.Document;
            // 初始化 共享 
            infoAdd = new LocationInfo();
            SqlLiteHelp sqlLiteHelp = new SqlLiteHelp();
            // The helper is passed the document title. The resulting list is not reloaded later,
            // so deletions below change only the grid and the helper's store, not m_Locations.
            m_Locations = sqlLiteHelp.GetLocationInfo(m_Doc.Title);
        }


        private UIApplication m_uiApp;
        private Document m_Doc;
        List<LocationInfo> m_Locations;
        /// <summary>
        /// Public so the code that opens the dialog can read the entered values after it closes
        /// with OK.
        /// </summary>
        public LocationInfo infoAdd;
        #region 窗体的事件处理
        /// <summary>
        /// 按下Esc退出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FormLocation_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)27)
            {
                this.Close();
            }
        }
        /// <summary>
        /// 确认并返回输入的信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pictureBox1_Click(object sender, EventArgs e)
        {
            // 获取输入信息
            infoAdd.ProjectName = this.textBox_ProjectName.Text;
            // The combo box Text is used, so a typed value is taken as well as a listed level
            // name.
            infoAdd.LevelName = this.comboBox_LevelName.Text;
            infoAdd.Describe = this.textBox_Describe.Text;
         

            this.DialogResult = DialogResult.OK;
            this.Close();
        }
        /// <summary>
        /// 删除数据库数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void panel_del_Click(object sender, EventArgs e)
        {
            // CurrentRow is null when the grid has no rows or no current cell, so there is nothing
            // to delete.
            if (this.dataGridView1.CurrentRow == null)
                return;
            // 获取选中的行
            int curRowindex = this.dataGridView1.CurrentRow.Index;
            if (curRowindex >= 0)
            {
                // 获取数据流水号
                int id = int.Parse(this.dataGridView1.Rows[curRowindex].Cells[4].Value.ToString());
                SqlLiteHelp sqlLiteHelp = new SqlLiteHelp();
                // This removes only the stored entry. The Revit element with this id is left in
                // the model, unlike button_ModelDel_Click.
                sqlLiteHelp.DelUserHistoryData(id);
                this.dataGridView1.Rows.RemoveAt(curRowindex);
            }
        }
        /// <summary>
        /// 获取 level 的信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Form1_Load(object sender, EventArgs e)
        {
            FilteredElementCollector fc = new FilteredElementCollector(m_Doc);
            // OfClass(typeof(Level)) keeps only Level elements, so the cast in the loop always
            // succeeds.
            ICollection<Element> levels = fc.OfClass(typeof(Level)).ToElements().ToList();
            foreach (Element ele in levels)
            {
                var level = ele as Level;
                this.comboBox_LevelName.Items.Add(level.Name);
            }
            if (this.comboBox_LevelName.Items.Count > 0)
                this.comboBox_LevelName.SelectedIndex = 0;
            // 将项目名称更新
            this.textBox_ProjectName.Text = m_Doc.Title;
            // This runs after the title is set, and it selects that title in the project combo box
            // when a saved entry has the same name.
            FillitemText();
        }
        /// <summary>
        /// 填充已有得项目名称
        /// </summary>
        private void FillitemText()
        {
            int selectIndex = 0;
            List<string> projectName = new List<string>();
            foreach (var item in m_Locations)
            {
                // Each project name is added once. For example, saved names A, B, A give the combo
                // box items A and B.
                if (!projectName.Contains(item.ProjectName))
                {
                    projectName.Add(item.ProjectName);
                    this.comboBox_project.Items.Add(item.ProjectName);
                    if (item.ProjectName.Equals(m_Doc.Title))
                    {
                        // projectName and the combo box items grow in step, so Count - 1 is the
                        // combo index of the name just added. In the A, B, A example, a title B
                        // selects index 1. If no name matches, index 0 is used.
                        selectIndex = projectName.Count() - 1;
                    }
                }
            }
            // Setting SelectedIndex raises comboBox_project_SelectedIndexChanged, which fills the
            // grid for the first time.
            if(projectName.Count > 0)
                this.comboBox_project.SelectedIndex = selectIndex;
        }
        /// <summary>
        /// 根据选择进行填充
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBox_project_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.dataGridView1.Rows.Clear();
            string curProjectName = this.comboBox_project.Text;
            int index = 1;
            foreach (var item in m_Locations)
            {
                if (curProjectName.Equals(item.ProjectName))
                {
                    // The columns are a display counter starting at 1, the project name,
                    // description, level and SelectId. Column 4 is the id the other handlers read.
                    object[] row = { index, item.ProjectName, item.Describe, item.LevelName, item.SelectId };
                    this.dataGridView1.Rows.Add(row);
                    index++;
                }
            }
        }
        /// <summary>
        /// 取消放置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pictureBox2_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
        /// <summary>
        /// 选择并显示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridView1_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // 获取选中行
            int rowIndex = e.RowIndex;
            if (rowIndex >= 0)
            {
                // Clicks on the header row give RowIndex -1 and are skipped by the check above.
                int id = int.Parse(this.dataGridView1.Rows[rowIndex].Cells[4].Value.ToString());
                Element ele = this.m_Doc.GetElement(new ElementId(id));
                // The highlight runs only when the stored id still resolves to a live element in
                // this document.
                if (ele != null && ele.IsValidObject)
                {
                    // 高亮显示
                    OutImageRevit.SetUiView(m_uiApp, new List<ElementId>() { new ElementId(id) });
                }
            }
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_ModelDel_Click(object sender, EventArgs e)
        {
            if (this.dataGridView1.CurrentRow == null)
                return;
            // 获取选中的行
            int curRowindex = this.dataGridView1.CurrentRow.Index;
            if (curRowindex >= 0)
            {
                // 获取数据流水号
                int id = int.Parse(this.dataGridView1.Rows[curRowindex].Cells[4].Value.ToString());

                MessageBoxButtons messButton = MessageBoxButtons.OKCancel;
                DialogResult dr = System.Windows.Forms.MessageBox.Show("确认删除？", "提示", messButton);

                if (dr == DialogResult.OK)
                {
                    // Revit allows model changes only inside a started transaction, so the delete
                    // is wrapped in one.
                    Transaction trans = new Transaction(m_Doc, $"删除 {id}");
                    try
                    {
                        trans.Start();
                        this.m_Doc.Delete(new ElementId(id));
                        trans.Commit();

                    }
                    catch
                    {
                        // Any exception from Start, Delete or Commit lands here and rolls back,
                        // leaving the model unchanged. No message is shown.
                        trans.RollBack();
                    }


                }
                // A Cancel answer returns here, so neither the stored entry nor the grid row is
                // touched.
                if (dr != DialogResult.OK)
                    return;
                // 在数据库中删除
                SqlLiteHelp sqlLiteHelp = new SqlLiteHelp();
                // This runs once the delete is confirmed, whether or not the model delete was
                // committed.
                sqlLiteHelp.DelUserHistoryData(id);
                // Rows after the removed one keep their original counter values in column 0.
                this.dataGridView1.Rows.RemoveAt(curRowindex);
               
              
            }
        }
        #endregion
    }
}
