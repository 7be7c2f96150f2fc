/*
 * A Windows Forms dialog lets the user pick two groups of element categories for a collision check
 * in Revit. On construction it asks the active view which of a fixed set of category names have at
 * least one element, and on load it fills both list views with those names. Buttons change the
 * check marks in either list. On run, the checked names are copied into two public lists, and the
 * dialog closes with OK only when each side has at least one name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using WELROREN.PluginRevitAPI;

namespace WELROREN.Command.FormCmd
{
    public partial class FormCollide : System.Windows.Forms.Form
    {
        /// <summary>
        /// Names that passed the active-view check in the constructor, in the order of the
        /// constructor's list; read once by FormCollide_Load.
        /// </summary>
        List<string> m_listChecks = new List<string>();
        UIApplication m_uiApp;
        IList<Element> m_lstElems;
        Document m_document;
        /// <summary>
        /// Public outputs filled by btnRun_Click from listViewA and listViewB, so they can be read
        /// from outside the form after it closes with OK.
        /// </summary>
        public List<string> lstOut1 = new List<String>();
        public List<string> lstOut2 = new List<String>();

        public FormCollide(UIApplication m_uiApp, IList<Element> m_lstElems)
        {
            // Runs before InitializeComponent, so the check happens before any control is built.
            PluginRevitAPIUtils.AuthorizationHelper.PluginAuthorizationCheck();

            InitializeComponent();
            this.m_uiApp = m_uiApp;
            // The document is stored before GetAvailableCategories runs, because every collector
            // there is built from m_document and its active view.
            this.m_document = m_uiApp.ActiveUIDocument.Document;
            this.m_lstElems = m_lstElems;

            List<string> categoryNames = new List<string>
            {
                "墙",
                "楼板",
                "结构柱",
                "结构框架",
                "风管",
                "电力桥架",
                "给排水管道",
                "电气",
                "管道"
            };
            // Only names whose category has elements in the active view survive, so a view with
            // nothing of a category never offers it in either list.
            m_listChecks = GetAvailableCategories(categoryNames);
        }

        /// <summary>
        /// Walks the given names in order and adds a name when a FilteredElementCollector scoped to
        /// the active view finds at least one element of the BuiltInCategory tied to that name. For
        /// example, a view holding only walls and pipe curves yields the names tied to OST_Walls
        /// and OST_PipeCurves, in that order. A name with no matching branch is dropped.
        /// </summary>
        private List<string> GetAvailableCategories(List<string> categoryNames)
        {
            List<string> list = new List<string>();
            foreach (string item in categoryNames)
            {
                if (item.Equals("墙"))
                {
                    // Passing the view id limits the collector to elements visible in the active
                    // view, not the whole document.
                    FilteredElementCollector filteredElementCollector = new FilteredElementCollector(m_document, m_document.ActiveView.Id);
                    List<Element> source = filteredElementCollector.OfCategory(BuiltInCategory.OST_Walls).ToElements().ToList();
                    if (source.Count > 0)
                    {
                        list.Add(item);
                    }
                }
                if (item.Equals("楼板"))
                {
                    FilteredElementCollector filteredElementCollector2 = new FilteredElementCollector(m_document, m_document.ActiveView.Id);
                    List<Element> source2 = filteredElementCollector2.OfCategory(BuiltInCategory.OST_Floors).ToElements().ToList();
                    if (source2.Count > 0)
                    {
                        list.Add(item);
                    }
                }
                if (item.Equals("结构柱"))
                {
                    FilteredElementCollector filteredElementCollector3 = new FilteredElementCollector(m_document, m_document.ActiveView.Id);
                    List<Element> source3 = filteredElementCollector3.OfCategory(BuiltInCategory.OST_StructuralColumns).ToElements().ToList();
                    if (source3.Count > 0)
                    {
                        list.Add(item);
                    }
                }
                // Counts structural columns and OST_Columns together, so either kind is enough to
                // keep the name.
                if (item.Equals("柱"))
                {
                    FilteredElementCollector filteredElementCollector4 = new FilteredElementCollector(m_document, m_document.ActiveView.Id);
                    List<Element> list2 = filteredElementCollector4.OfCategory(BuiltInCategory.OST_StructuralColumns).ToElements().ToList();
                    FilteredElementCollector filteredElementCollector5 = new FilteredElementCollector(m_document, m_document.ActiveView.Id);
                    List<Element> collection = filteredElementCollector5.OfCategory(BuiltInCategory.OST_Columns).ToElements().ToList();
                    list2.AddRange(collection);
                    if (list2.Count > 0)
                    {
                        list.Add(item);
                    }
                }
                if (item.Equals("电力桥架"))
                {
                    FilteredElementCollector filteredElementCollector6 = new FilteredElementCollector(m_document, m_document.ActiveView.Id);
                    List<Element> source5 = filteredElementCollector6.OfCategory(BuiltInCategory.OST_CableTray).ToElements().ToList();
                    if (source5.Count > 0)
                    {
                        list.Add(item);
                    }
                }
                if (item.Equals("给排水管道"))
                {
                    FilteredElementCollector filteredElementCollector7 = new FilteredElementCollector(m_document, m_document.ActiveView.Id);
                    List<Element> source6 = filteredElementCollector7.OfCategory(BuiltInCategory.OST_PipeCurves).ToElements().ToList();
                    if (source6.Count > 0)
                    {
                        list.Add(item);
                    }
                }
                if (item.Equals("电气"))
                {
                    FilteredElementCollector filteredElementCollector8 = new FilteredElementCollector(m_document, m_document.ActiveView.Id);
                    List<Element> source7 = filteredElementCollector8.OfCategory(BuiltInCategory.OST_CableTray).ToElements().ToList();
                    if (source7.Count > 0)
                    {
                        list.Add(item);
                    }
                }
                if (item.Equals("管道"))
                {
                    FilteredElementCollector filteredElementCollector9 = new FilteredElementCollector(m_document, m_document.ActiveView.Id);
                    List<Element> source8 = filteredElementCollector9.OfCategory(BuiltInCategory.OST_MechanicalEquipment).ToElements().ToList();
                    if (source8.Count > 0)
                    {
                        list.Add(item);
                    }
                }
                if (item.Equals("结构框架"))
                {
                    FilteredElementCollector filteredElementCollector10 = new FilteredElementCollector(m_document, m_document.ActiveView.Id);
                    List<Element> source9 = filteredElementCollector10.OfCategory(BuiltInCategory.OST_StructuralFraming).ToElements().ToList();
                    if (source9.Count > 0)
                    {
                        list.Add(item);
                    }
                }
            }
            return list;
        }

        private void FormCollide_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\u001b')
            {
                Close();
            }
        }

        /// <summary>
        /// Mode 1 checks every unchecked item and leaves checked ones alone, so every item ends up
        /// checked. Modes 2 and 3 both flip each item: checked becomes unchecked and unchecked
        /// becomes checked. Any other value of c changes nothing.
        /// </summary>
        private void SetItemChecks(ListView lv, int c)
        {
            foreach (ListViewItem item in lv.Items)
            {
                if (item.Checked)
                {
                    if (c == 1)
                    {
                        // Skips to the next item, so an item that is already checked stays checked
                        // in mode 1.
                        continue;
                    }
                    if (c == 2)
                    {
                        item.Checked = false;
                    }

                    if (c == 3)
                    {
                        item.Checked = false;
                    }
                }
                else
                {
                    if (c == 1)
                    {
                        item.Checked = true;
                    }

                    if (c == 2)
                    {
                        item.Checked = true;
                    }

                    if (c == 3)
                    {
                        item.Checked = true;
                    }
                }
            }
        }

        private void btnSelectAllA_Click(object sender, EventArgs e)
        {
            SetItemChecks(listViewA, 1);
        }
        private void btnToggleA_Click(object sender, EventArgs e)
        {
            SetItemChecks(listViewA, 2);
        }
        private void btnInvertA_Click(object sender, EventArgs e)
        {
            SetItemChecks(listViewA, 3);
        }

        private void btnSelectAllB_Click(object sender, EventArgs e)
        {
            SetItemChecks(listViewB, 1);
        }

        private void btnToggleB_Click(object sender, EventArgs e)
        {
            SetItemChecks(listViewB, 2);
        }

        private void btnInvertB_Click(object sender, EventArgs e)
        {
            SetItemChecks(listViewB, 3);
        }
        private void FormCollide_Load(object sender, EventArgs e)
        {
            // Removes duplicate names while keeping the first-seen order, so each category shows
            // up once per list.
            List<string> list = new List<string>();
            foreach (string item in m_listChecks)
            {
                if (!list.Contains(item))
                {
                    list.Add(item);
                }
            }

            foreach (string item2 in list)
            {
                // Both list views get the same names in the same order, so either side can pick
                // any available category.
                listViewA.Items.Add(item2);
                listViewB.Items.Add(item2);
            }
        }

        private void btnRun_Click(object sender, EventArgs e)
        {
            // Clearing first means pressing Run again after the warning rebuilds the outputs
            // rather than adding to the old ones.
            lstOut1.Clear();
            lstOut2.Clear();
            foreach (ListViewItem item in listViewA.Items)
            {
                if (item.Checked)
                {
                    lstOut1.Add(item.Text);
                }
            }

            foreach (ListViewItem item2 in listViewB.Items)
            {
                if (item2.Checked)
                {
                    lstOut2.Add(item2.Text);
                }
            }

            // The collision check needs a category on each side; with an empty side the form stays
            // open and shows the message so the user can keep choosing.
            if (lstOut1.Count == 0 || lstOut2.Count == 0)
            {
                System.Windows.Forms.MessageBox.Show("至少各选择一个碰撞对象");
            }
            else
            {
                // Setting DialogResult before Close makes a ShowDialog call return OK, which marks
                // lstOut1 and lstOut2 as filled.
                DialogResult = System.Windows.Forms.DialogResult.OK;
                Close();
            }
        }
    }
}
