/*
 * Shows a Revit element filter dialog over category data supplied by the caller, drawn as a check
 * tree of categories, then families, then either types or property groupings, depending on which
 * radio button is checked. Each tree node's Tag holds its index in the matching list, so
 * GetItemData can walk from a node back to its data object and record check changes there. Each
 * change ends by recounting the selected elements through GetFilteredElements. Each rebuild
 * through ShowData is followed by ReselectNode, which restores the selection. The show buttons
 * pass the selected elements and the zoom check box to the FilterManager.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using WELROREN.Command.LJLogic;
using System.Drawing;
using WELROREN.ExtendedFilter;

namespace ExtendedFilter.ExtendedFilter
{
    /// <summary>
    /// The form to control the extended filter
    /// </summary>
    public class ExtendedFilterForm : System.Windows.Forms.Form
    {
                #region Form's private properties

        /// <summary>
        /// Receives the selected elements for display and regroups a family's elements by its
        /// checked properties.
        /// </summary>
        private FilterManager m_FilterManager = null;
        /// <summary>
        /// Root of all data the tree shows; each node's Tag is an index into this list or into one
        /// of its nested lists.
        /// </summary>
        private List<CategoryItemData> m_SelectCategoryList = new List<CategoryItemData>();

        /// <summary>
        /// Last node the user selected; ShowData discards every node, so ReselectNode must re-point
        /// this to the matching new node or null it.
        /// </summary>
        private TreeListViewItem m_CurrentSelectTreeViewItem = null;
        /// <summary>
        /// Stays true until the Load handler has built the tree, so the check and radio events
        /// raised during setup are ignored.
        /// </summary>
        private bool m_Loading = true;
        /// <summary>
        /// Replaced by a new instance on each hover over a long item name.
        /// </summary>
        private ToolTip m_ToolTip = new ToolTip();

                #endregion

                #region Form's public properties

        /// <summary>
        /// Zoom the view onto the selected elements or not
        /// </summary>
        public bool ZoomToElements
        {
            // Read by both show handlers and passed to FilterManager.ShowElement.
            get
            {
                // Mirrors checkBox1, which the designer sets checked by default.
                return checkBox1.Checked;
            }
        }

                #endregion

                #region Form's event handle function

        /// <summary>
        /// Show the ExtendedFilter form when loading the form
        /// </summary>
        /// <param name="sender">None</param>
        /// <param name="e">None</param>
        private void ExtendedFilterForm_Load(object sender, EventArgs e)
        {
            // Show data
            ShowData();

            // Show the total number
            ShowTotalNumber();

            // Finish loading
            m_Loading = false;
        }

        /// <summary>
        /// Handle the form closed event
        /// </summary>
        /// <param name="sender">None</param>
        /// <param name="e">The form closed event args</param>
        private void ExtendedFilterForm_FormClosed(object sender, FormClosedEventArgs e)
        {
        }

        /// <summary>
        /// Select all items in tree view
        /// </summary>
        /// <param name="sender">None</param>
        /// <param name="e">None</param>
        private void buttonAll_Click(object sender, EventArgs e)
        {
            foreach (TreeListViewItem treeItem in treeListView1.Items)
            {
                // Clearing the check first makes the final assignment a real change even for items
                // already checked, so ItemChecked fires and records the selection on each root
                // item.
                treeItem.Checked = false;
                treeItem.Checked = true;
            }
        }

        /// <summary>
        /// Nonselect all items in tree view
        /// </summary>
        /// <param name="sender">None</param>
        /// <param name="e">None</param>
        private void buttonNone_Click(object sender, EventArgs e)
        {
            foreach (TreeListViewItem treeItem in treeListView1.Items)
            {
                // Same off-on trick in reverse: setting true first makes the final false a real
                // change, so ItemChecked fires for every root item.
                treeItem.Checked = true;
                treeItem.Checked = false;
            }
        }

        /// <summary>
        /// Expand all items in tree view
        /// </summary>
        /// <param name="sender">None</param>
        /// <param name="e">None</param>
        private void buttonExpand_Click(object sender, EventArgs e)
        {
            treeListView1.ExpandAll();
        }

        /// <summary>
        /// Collapse all items in tree view
        /// </summary>
        /// <param name="sender">None</param>
        /// <param name="e">None</param>
        private void buttonCollapse_Click(object sender, EventArgs e)
        {
            treeListView1.CollapseAll();
        }

        /// <summary>
        /// Redo the group of selected family propertys
        /// </summary>
        /// <param name="sender">None</param>
        /// <param name="e">None</param>
        private void buttonRedo_Click(object sender, EventArgs e)
        {
            // No family property info exists
            if (m_DataGridView.RowCount == 0 || null == m_CurrentSelectTreeViewItem)
            {
                // Needs a selected node and a filled property grid, because the regrouping uses
                // the property flags that the grid edits.
                return;
            }

            // Check the tree node is family node or not
            if (1 != m_CurrentSelectTreeViewItem.Level)
            {
                // Only family nodes (level 1) own property info; category and child nodes leave
                // the grouping unchanged.
                return;
            }

            // The family item data
            TreeListViewItem treeItem = m_CurrentSelectTreeViewItem;
            // A level-1 node resolves through the category and family Tags to a FamilyItemData, so
            // the cast below yields the family.
            ItemData data = GetItemData(treeItem);
            FamilyItemData family = data as FamilyItemData;

            // Re-group the elements
            List<Element> elements = family.GetAllElements();
            // These PropertyInfo entries carry the Checked flags set in
            // m_DataGridView_CellValueChanged, so they decide which properties the grouping uses.
            List<PropertyInfo> properyInfos = family.ThePropertyInfo;
            List<GroupingDataByProperty> proertyElementLists = new List<GroupingDataByProperty>();
            // The list passed by ref is then handed to ResetGroupingDataList, so the family's
            // groupings are replaced with the manager's result before the tree is rebuilt.
            m_FilterManager.GroupingByProperties(elements, properyInfos, ref proertyElementLists);
            family.ResetGroupingDataList(proertyElementLists);

            // Create tree view
            ShowData();

            // Show total number
            ShowTotalNumber();

            // Reselect the node
            ReselectNode();
        }

        /// <summary>
        /// Reselect the item in the tree view
        /// </summary>
        private void ReselectNode()
        {
            // Find the node
            if (null == m_CurrentSelectTreeViewItem)
            {
                // With nothing previously selected there is no node to restore.
                return;
            }

            // Find the select node
            bool findNode = false;
            // Only visible nodes are searched, so a node whose parent is collapsed is not found
            // and the selection is cleared.
            TreeListViewItemCollection visibleItems = treeListView1.GetVisibleItems();
            // Tags hold integer indexes; they are compared as strings, so tag 3 matches "3".
            string currentTag = m_CurrentSelectTreeViewItem.Tag.ToString();
            foreach (TreeListViewItem tItem in visibleItems)
            {
                // A node matches only at the same depth and with equal indexes along its whole
                // ancestor chain.
                if (tItem.Level == m_CurrentSelectTreeViewItem.Level)
                {
                    // Check the level is root node or not
                    if (0 == tItem.Level)
                    {
                        // Not equal continue
                        if (0 != currentTag.CompareTo(tItem.Tag.ToString()))
                        {
                            continue;
                        }
                    }
                    else if (1 == tItem.Level)
                    {
                        // Family indexes restart at 0 in every category, so the parent category's
                        // index must match as well.
                        string parentTag = m_CurrentSelectTreeViewItem.Parent.Tag.ToString();
                        // Not equal continue
                        if (0 != currentTag.CompareTo(tItem.Tag.ToString()) || 0 != parentTag.CompareTo(tItem.Parent.Tag.ToString()))
                        {
                            continue;
                        }
                    }
                    else
                    {
                        // Child indexes restart within each family, so category, family and own
                        // index must all match.
                        string grandTag = m_CurrentSelectTreeViewItem.Parent.Parent.Tag.ToString();
                        string parentTag = m_CurrentSelectTreeViewItem.Parent.Tag.ToString();
                        // Not equal continue
                        if (0 != currentTag.CompareTo(tItem.Tag.ToString()) || 0 != parentTag.CompareTo(tItem.Parent.Tag.ToString())
                            || 0 != grandTag.CompareTo(tItem.Parent.Parent.Tag.ToString()))
                        {
                            continue;
                        }
                    }

                    // Select the node
                    m_CurrentSelectTreeViewItem = tItem;
                    tItem.Selected = true;
                    findNode = true;
                    break;
                }
            }

            // If not find any node, set the CurrentSeclectNode is null
            if (!findNode)
            {
                // Leaves the handlers that check for null to treat the form as having no
                // selection.
                m_CurrentSelectTreeViewItem = null;
            }
        }

        /// <summary>
        /// Zoom the view onto the filtered element
        /// </summary>
        /// <param id="sender">None</param>
        /// <param id="e">None</param>
        private void buttonShow_Click(object sender, EventArgs e)
        {
            // Find filtered elements
            List<Element> elements = GetFilteredElements();

            // Show the elements.
            m_FilterManager.ShowElement(elements, ZoomToElements);
        }

        /// <summary>
        /// Cancel the operation
        /// </summary>
        /// <param id="sender">None</param>
        /// <param id="e"></param>
        private void buttonCancel_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Show filtered element
        /// </summary>
        /// <param id="sender">None</param>
        /// <param id="e">None</param>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Find filtered elements
            List<Element> elements = GetFilteredElements();

            // Show the elements.
            m_FilterManager.ShowElement(elements, ZoomToElements);
        }

        /// <summary>
        /// Show all filter information when the filter setting is changed
        /// </summary>
        /// <param id="sender">None</param>
        /// <param id="e">None</param>
        private void radioButton1_CheckedChanged(object sender, EventArgs e)
        {
            // The constructor checks radioButton2 before Load, which raises this handler; the
            // guard prevents building the tree twice.
            if (m_Loading)
            {
                return;
            }

            // Show data
            ShowData();

            // Show total number
            ShowTotalNumber();

            // Reselect the node
            ReselectNode();
        }

        /// <summary>
        /// Record the checked state of the item
        /// </summary>
        /// <param id="sender">None</param>
        /// <param id="e">None</param>
        private void treeListView1_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            // Do not need to response when is loading the form
            if (m_Loading)
            {
                // Skips check events raised while the tree is first filled during Load.
                return;
            }

            // Get the item data
            TreeListViewItem checkItem = e.Item as TreeListViewItem;
            ItemData data = GetItemData(checkItem);

            // Record the selected or not
            if (null != data)
            {
                // Only a full check counts as selected; an indeterminate state is recorded as not
                // selected.
                data.SetSelected(checkItem.CheckStatus == CheckState.Checked);
            }

            // Show the total number
            ShowTotalNumber();
        }

        /// <summary>
        /// Select item in tree view
        /// </summary>
        /// <param id="sender">None</param>
        /// <param id="e">None</param>
        private void treeListView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Return use cancle the select the tree item
            if (0 == treeListView1.SelectedItems.Count)
            {
                // An emptied selection keeps the previous node in m_CurrentSelectTreeViewItem.
                return;
            }

            // Get the select item
            m_CurrentSelectTreeViewItem = treeListView1.SelectedItems[0];

            // Show the selected number of the bottom label
            ShowTotalNumber();

            // If choose the type filter, do not need to change the family data information,
            // so just return
            if (radioButton2.Checked)
            {
                // In type mode the property grid is not refreshed and keeps its previous rows.
                return;
            }

            // Check tree node is family element or not
            if (1 != m_CurrentSelectTreeViewItem.Level)
            {
                // Category and child nodes pass the -1 sentinel, which clears the grid.
                ShowDataGridViewByTreeNode(-1, -1);
            }
            else
            {
                // The family item data
                int categoryIndex = 0;
                try
                {
                    // The parent's Tag is the category index; if it cannot be converted, the grid
                    // keeps its previous rows.
                    categoryIndex = Convert.ToInt32(m_CurrentSelectTreeViewItem.Parent.Tag);
                }
                catch (Exception)
                {
                    return;
                }
                int familyIndex = 0;
                try
                {
                    familyIndex = Convert.ToInt32(m_CurrentSelectTreeViewItem.Tag);
                }
                catch (Exception)
                {
                    return;
                }
                // Show Datagridview
                ShowDataGridViewByTreeNode(categoryIndex, familyIndex);
            }
        }

        /// <summary>
        /// Update the show items.
        /// </summary>
        private void ShowData()
        {
            // Clear all nodes
            treeListView1.Items.Clear();

            // Loop show every category
            for (int categoryIndex = 0; categoryIndex < m_SelectCategoryList.Count; categoryIndex++)
            {
                // Get the category data
                CategoryItemData categoryData = m_SelectCategoryList[categoryIndex];

                // Add the category node
                TreeListViewItem categoryNode = TreeListViewEditor.AddRootItem(categoryData.TheCategory.Name, 0,
                    categoryData.Selected, treeListView1);
                // The second column shows the category's total element count, whatever is checked.
                TreeListViewEditor.AddColumnItem(categoryData.GetAllElements().Count.ToString(), categoryNode);

                // Add the num of the category
                categoryNode.Tag = categoryIndex;
                // Loop family data each category
                for (int familyIndex = 0; familyIndex < categoryData.FamilyItemList.Count; familyIndex++)
                {
                    // Nested loops give the tree three levels: category at 0, family at 1, type or
                    // grouping at 2.
                    FamilyItemData familyData = categoryData.FamilyItemList[familyIndex];

                    // Add sub node
                    TreeListViewItem familyNode = TreeListViewEditor.AddItem(familyData.TheName, 0, familyData.Selected, categoryNode);
                    // Family count column, taken from all of the family's elements.
                    TreeListViewEditor.AddColumnItem(familyData.GetAllElements().Count.ToString(), familyNode);

                    // Save the num of the list into the Tag
                    familyNode.Tag = familyIndex;

                    // Add Type map
                    if (radioButton2.Checked)
                    {
                        // Type mode: the third level lists the family's TypeItemList entries.
                        for (int typeIndex = 0; typeIndex < familyData.TypeItemList.Count; typeIndex++)
                        {
                            TypeItemData typeData = familyData.TypeItemList[typeIndex];

                            // Each node's check box starts from the data object's Selected flag,
                            // so checks made before a rebuild survive it.
                            TreeListViewItem tItem = TreeListViewEditor.AddItem(typeData.TheName, 0,
                                typeData.Selected, familyNode);

                            // Save the num of the list into the Tag
                            tItem.Tag = typeIndex;

                            // Count column for this type's elements.
                            TreeListViewEditor.AddColumnItem(typeData.Elements.Count.ToString(), tItem);
                        }
                    }
                    else // Add property map
                    {
                        // Property mode: the third level lists GroupingDataList entries, labeled
                        // "name : value".
                        for (int typeIndex = 0; typeIndex < familyData.GroupingDataList.Count; typeIndex++)
                        {
                            // The Tag index is what GetItemData uses later to reach this grouping.
                            GroupingDataByProperty propertyData = familyData.GroupingDataList[typeIndex];

                            // Add sub node
                            TreeListViewItem tItem = TreeListViewEditor.AddItem(propertyData.TheName + " : " + propertyData.TheValue, 0,
                                propertyData.Selected, familyNode);

                            // Save the num of the list into the Tag
                            tItem.Tag = typeIndex;

                            // Count column for elements sharing this property value.
                            TreeListViewEditor.AddColumnItem(propertyData.Elements.Count.ToString(), tItem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// According the tree node to show the property information
        /// </summary>
        /// <param name="categoryIndex">The category index</param>
        /// <param name="familyIndex"> The family tree item</param>
        private void ShowDataGridViewByTreeNode(int categoryIndex, int familyIndex)
        {
            // If not find, clear the info
            m_DataGridView.Rows.Clear();
            // Either index at -1 means the node is not a family, so the grid is left empty.
            if (-1 == categoryIndex || -1 == familyIndex)
            {
                return;
            }

            // Get the datas and shwo to the datagridview
            List<PropertyInfo> propertyInfos = m_SelectCategoryList[categoryIndex].FamilyItemList[familyIndex].ThePropertyInfo;
            // Rows are added in list order, so a row index is also the PropertyInfo index that
            // m_DataGridView_CellValueChanged passes to ChangePropertyInfo.
            foreach (PropertyInfo info in propertyInfos)
            {
                DataGridViewRow row = new DataGridViewRow();
                // First column is checkbox
                DataGridViewCheckBoxCell cell1 = new DataGridViewCheckBoxCell();
                // The check box starts from the property's stored flag; the designer makes this
                // column editable.
                cell1.Value = info.Checked;
                row.Cells.Add(cell1);
                // Second column is parameter name
                DataGridViewTextBoxCell cell2 = new DataGridViewTextBoxCell();
                cell2.Value = info.TheName;
                row.Cells.Add(cell2);
                // Each row has exactly two cells, matching the check box column and the read-only
                // Property column.
                m_DataGridView.Rows.Add(row);
            }
        }

        /// <summary>
        /// Show the selected element number
        /// </summary>
        private void ShowTotalNumber()
        {
            // Recomputes the full selected-element list each time and displays only its count.
            int totalNumber = GetFilteredElements().Count;
            string numStr = totalNumber.ToString();
            m_LabelTotalNum.Text = "Total Number: " + numStr;
        }

        /// <summary>
        /// The type filter type.
        /// </summary>
        /// <returns>Get the filter type</returns>
        private FilterType GetFilterType()
        {
            // Defaults to type filtering; property filtering applies whenever radioButton2 is
            // unchecked.
            FilterType filterType = WELROREN.ExtendedFilter.FilterType.FT_Type;
            if (!radioButton2.Checked)
            {
                filterType = WELROREN.ExtendedFilter.FilterType.FT_Proporty;
            }
            return filterType;
        }

        /// <summary>
        /// Get the item data of the tree item
        /// </summary>
        /// <returns></returns>
        private ItemData GetItemData(TreeListViewItem item)
        {
            // Get selected family item data
            ItemData itemData = null;
            // Depth decides how many parent Tags are read: none for a category, one for a family,
            // two for a child.
            if (0 == item.Level)// Category item
            {
                // Get the node index and Get the category data
                int categoryIndex = Convert.ToInt32(item.Tag);
                // For example a category node with Tag 2 yields m_SelectCategoryList[2].
                itemData = m_SelectCategoryList[categoryIndex];
            }
            else if (1 == item.Level)// Family item
            {
                // Get the node index
                int categoryIndex = Convert.ToInt32(item.Parent.Tag);
                // A family node with Tag 0 under category Tag 2 yields
                // m_SelectCategoryList[2].FamilyItemList[0].
                int familyIndex = Convert.ToInt32(item.Tag);

                // Get the category data
                itemData = m_SelectCategoryList[categoryIndex].FamilyItemList[familyIndex];
            }
            else // Type or grouping item
            {
                // Get the node index
                int categoryIndex = Convert.ToInt32(item.Parent.Parent.Tag);
                // The grandparent gives the category and the parent gives the family.
                int familyIndex = Convert.ToInt32(item.Parent.Tag);

                // Get the category data
                if (radioButton2.Checked)
                {
                    // The child Tag is read by the current radio state, which matches the tree
                    // because a radio change rebuilds it through ShowData.
                    int typeIndex = Convert.ToInt32(item.Tag);
                    itemData = m_SelectCategoryList[categoryIndex].FamilyItemList[familyIndex].TypeItemList[typeIndex];
                }
                else
                {
                    // Property mode: Tag 3 under family 0 of category 2 reads GroupingDataList[3]
                    // of that family.
                    int typeIndex = Convert.ToInt32(item.Tag);
                    if (0 == m_SelectCategoryList[categoryIndex].FamilyItemList[familyIndex].GroupingDataList.Count)
                    {
                        itemData = null;
                    }
                    itemData = m_SelectCategoryList[categoryIndex].FamilyItemList[familyIndex].GroupingDataList[typeIndex];
                }
            }

            // The result is a category, family, type or grouping object, depending on depth and
            // mode.
            return itemData;
        }

        /// <summary>
        /// Get the filtered element
        /// </summary>
        /// <returns></returns>
        public List<Element> GetFilteredElements()
        {
            // Elements from all categories in list order; an empty category list yields an empty
            // result.
            List<Element> elements = new List<Element>();

            // The same radio state that shaped the tree decides how each category picks its
            // selected elements.
            FilterType filterType = GetFilterType();
            foreach (CategoryItemData categoryItemData in m_SelectCategoryList)
            {
                elements.AddRange(categoryItemData.GetSelectElements(filterType));
            }
            return elements;
        }

        /// <summary>
        /// In the datagridview, when change one check, this function will be called to change the property info
        /// </summary>
        /// <param name="sender">None</param>
        /// <param name="e">None</param>
        private void m_DataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Check the current family is exist or not
            if (null == m_CurrentSelectTreeViewItem)
            {
                // Grid edits have no effect until a tree node has been selected.
                return;
            }

            // The family item data
            TreeListViewItem treeItem = null;
            // A family node is used as it is; for any other node its parent is taken as the
            // family.
            if (1 == m_CurrentSelectTreeViewItem.Level)
            {
                treeItem = m_CurrentSelectTreeViewItem;
            }
            else
            {
                treeItem = m_CurrentSelectTreeViewItem.Parent;
            }
            ItemData data = GetItemData(treeItem);
            // Level-1 nodes resolve to FamilyItemData, so the cast gives the owning family.
            FamilyItemData family = data as FamilyItemData;

            // Change the property info
            int rowIndex = m_DataGridView.CurrentCell.RowIndex;
            DataGridViewCheckBoxCell boolCell = m_DataGridView.CurrentCell as DataGridViewCheckBoxCell;
            // The check box value goes through its string form and is parsed back to a bool.
            bool selestState = System.Convert.ToBoolean(boolCell.Value.ToString());
            // Stores the flag on the family; the groups change only when buttonRedo_Click
            // regroups.
            family.ChangePropertyInfo(rowIndex, selestState);
        }

        /// <summary>
        /// The tooltip event
        /// </summary>
        /// <param name="sender">None</param>
        /// <param name="e">None</param>
        private void treeListView1_ItemMouseHover(object sender, ListViewItemMouseHoverEventArgs e)
        {
            // Measure the string if exceed the length
            Graphics g = this.CreateGraphics();
            // Text is measured with a 9-point font; names wider than 150 units get a tooltip.
            float strLength = g.MeasureString(e.Item.Text, new System.Drawing.Font("Aril", 9)).Width;
            if (strLength > 150)
            {
                // The previous tooltip is disposed and a fresh one created before the full text is
                // shown over the tree.
                m_ToolTip.Dispose();
                m_ToolTip = new ToolTip();
                m_ToolTip.Show(e.Item.Text.ToString(), treeListView1);
                m_ToolTip.ShowAlways = true;
            }
            else
            {
                // Short names hide any tooltip still showing.
                m_ToolTip.Hide(treeListView1);
            }

        }

        /// <summary>
        /// Clear the tooltip event 
        /// </summary>
        /// <param name="sender">None</param>
        /// <param name="e">None</param>
        private void treeListView1_MouseLeave(object sender, EventArgs e)
        {
            // Leaving the tree disposes the current tooltip so it does not stay on screen.
            if (null != m_ToolTip)
                m_ToolTip.Dispose();
        }

        /// <summary>
        /// if user enter esc, form should be closed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExtendedFilterForm_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Character 27 is Escape; the designer sets KeyPreview, so the form sees this key even
            // when a child control has focus.
            if (e.KeyChar == 27)
                Close();
        }

                #endregion

                #region Disponse Component

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            // components holds the ImageList created in InitializeComponent.
            if( disposing && null != components )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

                #endregion

                # region Initialize  the form

        /// <summary>
        /// Initialize the form.
        /// </summary>
        /// <param name="manager"> The filter manager</param>
        /// <param name="selectCategoryList">The selected categories</param>
        public ExtendedFilterForm(FilterManager manager, List<CategoryItemData> selectCategoryList)
        {
            // Stored, not copied: selection flags written through SetSelected land on the caller's
            // data objects.
            m_FilterManager = manager;
            m_SelectCategoryList = selectCategoryList;

            // Controls must exist before the radio button and tree view are set below.
            InitializeComponent();

            // Selects type mode; the CheckedChanged event this raises is ignored because m_Loading
            // is still true, and Load builds the tree.
            radioButton2.Checked = true;

            // Set the listview
            treeListView1.HideSelection = false;
        }


        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// The IContainer class.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExtendedFilterForm));
            System.Windows.Forms.TreeListViewItemCollection.TreeListViewItemCollectionComparer treeListViewItemCollectionComparer1 = new System.Windows.Forms.TreeListViewItemCollection.TreeListViewItemCollectionComparer();
            this.m_LabelTotalNum = new System.Windows.Forms.Label();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.btnAll = new System.Windows.Forms.Button();
            this.btnCancleAll = new System.Windows.Forms.Button();
            this.btnShow = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.m_ShowButton = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnExpand = new System.Windows.Forms.Button();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.m_ImageList = new System.Windows.Forms.ImageList(this.components);
            this.treeListView1 = new System.Windows.Forms.TreeListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.m_DataGridView = new System.Windows.Forms.DataGridView();
            this.dataGridViewCheckBoxColumn1 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.btnZoomAndOK = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.m_DataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // m_LabelTotalNum
            // 
            this.m_LabelTotalNum.AutoSize = true;
            this.m_LabelTotalNum.Location = new System.Drawing.Point(980, 218);
            this.m_LabelTotalNum.Name = "m_LabelTotalNum";
            this.m_LabelTotalNum.Size = new System.Drawing.Size(77, 12);
            this.m_LabelTotalNum.TabIndex = 1;
            this.m_LabelTotalNum.Text = "Total Number: ";
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.Checked = true;
            this.checkBox1.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox1.Location = new System.Drawing.Point(981, 244);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(108, 16);
            this.checkBox1.TabIndex = 2;
            this.checkBox1.Text = "Zoom to Element";
            this.checkBox1.UseVisualStyleBackColor = true;
            // 
            // btnAll
            // 
            this.btnAll.BackColor = System.Drawing.Color.White;
            this.btnAll.Font = new System.Drawing.Font("Times New Roman", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnAll.Location = new System.Drawing.Point(8, 469);
            this.btnAll.Name = "btnAll";
            this.btnAll.Size = new System.Drawing.Size(75, 30);
            this.btnAll.TabIndex = 4;
            this.btnAll.Text = "&Select All";
            this.btnAll.UseVisualStyleBackColor = false;
            this.btnAll.Click += new System.EventHandler(this.buttonAll_Click);
            // 
            // btnCancleAll
            // 
            this.btnCancleAll.BackColor = System.Drawing.Color.White;
            this.btnCancleAll.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancleAll.Font = new System.Drawing.Font("Times New Roman", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnCancleAll.Location = new System.Drawing.Point(489, 469);
            this.btnCancleAll.Name = "btnCancleAll";
            this.btnCancleAll.Size = new System.Drawing.Size(75, 30);
            this.btnCancleAll.TabIndex = 6;
            this.btnCancleAll.Text = "Cancel";
            this.btnCancleAll.UseVisualStyleBackColor = false;
            this.btnCancleAll.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // btnShow
            // 
            this.btnShow.BackColor = System.Drawing.Color.White;
            this.btnShow.Font = new System.Drawing.Font("Times New Roman", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnShow.Location = new System.Drawing.Point(409, 469);
            this.btnShow.Name = "btnShow";
            this.btnShow.Size = new System.Drawing.Size(75, 30);
            this.btnShow.TabIndex = 7;
            this.btnShow.Text = "Sho&w";
            this.btnShow.UseVisualStyleBackColor = false;
            this.btnShow.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(951, 400);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 8;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.buttonRedo_Click);
            // 
            // m_ShowButton
            // 
            this.m_ShowButton.BackColor = System.Drawing.Color.White;
            this.m_ShowButton.Font = new System.Drawing.Font("Times New Roman", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.m_ShowButton.Location = new System.Drawing.Point(88, 469);
            this.m_ShowButton.Name = "m_ShowButton";
            this.m_ShowButton.Size = new System.Drawing.Size(75, 30);
            this.m_ShowButton.TabIndex = 9;
            this.m_ShowButton.Text = "Select &None";
            this.m_ShowButton.UseVisualStyleBackColor = false;
            this.m_ShowButton.Click += new System.EventHandler(this.buttonNone_Click);
            // 
            // btnOK
            // 
            this.btnOK.BackColor = System.Drawing.Color.White;
            this.btnOK.Font = new System.Drawing.Font("Times New Roman", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnOK.Location = new System.Drawing.Point(168, 469);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 30);
            this.btnOK.TabIndex = 10;
            this.btnOK.Text = "&Expand";
            this.btnOK.UseVisualStyleBackColor = false;
            this.btnOK.Click += new System.EventHandler(this.buttonExpand_Click);
            // 
            // btnExpand
            // 
            this.btnExpand.BackColor = System.Drawing.Color.White;
            this.btnExpand.Font = new System.Drawing.Font("Times New Roman", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnExpand.Location = new System.Drawing.Point(248, 469);
            this.btnExpand.Name = "btnExpand";
            this.btnExpand.Size = new System.Drawing.Size(75, 30);
            this.btnExpand.TabIndex = 11;
            this.btnExpand.Text = "&Collapse";
            this.btnExpand.UseVisualStyleBackColor = false;
            this.btnExpand.Click += new System.EventHandler(this.buttonCollapse_Click);
            // 
            // radioButton1
            // 
            this.radioButton1.AutoSize = true;
            this.radioButton1.Checked = true;
            this.radioButton1.Location = new System.Drawing.Point(7, 44);
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.Size = new System.Drawing.Size(59, 16);
            this.radioButton1.TabIndex = 1;
            this.radioButton1.TabStop = true;
            this.radioButton1.Text = "Filter 2";
            this.radioButton1.UseVisualStyleBackColor = true;
            // 
            // radioButton2
            // 
            this.radioButton2.AutoSize = true;
            this.radioButton2.Location = new System.Drawing.Point(7, 20);
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.Size = new System.Drawing.Size(59, 16);
            this.radioButton2.TabIndex = 0;
            this.radioButton2.Text = "Filter 1";
            this.radioButton2.UseVisualStyleBackColor = true;
            this.radioButton2.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // m_ImageList
            // 
            this.m_ImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("m_ImageList.ImageStream")));
            this.m_ImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.m_ImageList.Images.SetKeyName(0, "Category");
            this.m_ImageList.Images.SetKeyName(1, "FamilyAndType");
            // 
            // treeListView1
            // 
            this.treeListView1.BackColor = System.Drawing.Color.White;
            this.treeListView1.CheckBoxes = System.Windows.Forms.CheckBoxesTypes.Recursive;
            this.treeListView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            treeListViewItemCollectionComparer1.Column = 0;
            treeListViewItemCollectionComparer1.SortOrder = System.Windows.Forms.SortOrder.None;
            this.treeListView1.Comparer = treeListViewItemCollectionComparer1;
            this.treeListView1.Font = new System.Drawing.Font("Times New Roman", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.treeListView1.HideSelection = false;
            this.treeListView1.Location = new System.Drawing.Point(8, 32);
            this.treeListView1.MultiSelect = false;
            this.treeListView1.Name = "treeListView1";
            this.treeListView1.Size = new System.Drawing.Size(552, 431);
            this.treeListView1.SmallImageList = this.m_ImageList;
            this.treeListView1.Sorting = System.Windows.Forms.SortOrder.None;
            this.treeListView1.TabIndex = 14;
            this.treeListView1.UseCompatibleStateImageBehavior = false;
            this.treeListView1.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.treeListView1_ItemChecked);
            this.treeListView1.ItemMouseHover += new System.Windows.Forms.ListViewItemMouseHoverEventHandler(this.treeListView1_ItemMouseHover);
            this.treeListView1.SelectedIndexChanged += new System.EventHandler(this.treeListView1_SelectedIndexChanged);
            this.treeListView1.MouseLeave += new System.EventHandler(this.treeListView1_MouseLeave);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Categories/Families/Types";
            this.columnHeader1.Width = 458;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Number";
            this.columnHeader2.Width = 262;
            // 
            // m_DataGridView
            // 
            this.m_DataGridView.AllowUserToAddRows = false;
            this.m_DataGridView.AllowUserToOrderColumns = true;
            this.m_DataGridView.BackgroundColor = System.Drawing.Color.White;
            this.m_DataGridView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.m_DataGridView.ColumnHeadersHeight = 24;
            this.m_DataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.m_DataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewCheckBoxColumn1,
            this.dataGridViewTextBoxColumn1});
            this.m_DataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.m_DataGridView.GridColor = System.Drawing.SystemColors.ControlLight;
            this.m_DataGridView.Location = new System.Drawing.Point(933, 187);
            this.m_DataGridView.MultiSelect = false;
            this.m_DataGridView.Name = "m_DataGridView";
            this.m_DataGridView.RowHeadersVisible = false;
            this.m_DataGridView.RowTemplate.Height = 20;
            this.m_DataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.m_DataGridView.Size = new System.Drawing.Size(166, 236);
            this.m_DataGridView.StandardTab = true;
            this.m_DataGridView.TabIndex = 15;
            this.m_DataGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.m_DataGridView_CellValueChanged);
            // 
            // dataGridViewCheckBoxColumn1
            // 
            this.dataGridViewCheckBoxColumn1.HeaderText = "";
            this.dataGridViewCheckBoxColumn1.Name = "dataGridViewCheckBoxColumn1";
            this.dataGridViewCheckBoxColumn1.Width = 25;
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.HeaderText = "Property";
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            this.dataGridViewTextBoxColumn1.Width = 135;
            // 
            // btnZoomAndOK
            // 
            this.btnZoomAndOK.BackColor = System.Drawing.Color.White;
            this.btnZoomAndOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnZoomAndOK.Font = new System.Drawing.Font("Times New Roman", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnZoomAndOK.Location = new System.Drawing.Point(328, 469);
            this.btnZoomAndOK.Name = "btnZoomAndOK";
            this.btnZoomAndOK.Size = new System.Drawing.Size(75, 30);
            this.btnZoomAndOK.TabIndex = 5;
            this.btnZoomAndOK.Text = "Show and Redo";
            this.btnZoomAndOK.UseVisualStyleBackColor = false;
            this.btnZoomAndOK.Click += new System.EventHandler(this.buttonShow_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Times New Roman", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label1.Location = new System.Drawing.Point(4, 7);
            this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(156, 17);
            this.label1.TabIndex = 16;
            this.label1.Text = "Set Filter for Selecting Revit Elements by category";
            // 
            // ExtendedFilterForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.btnCancleAll;
            this.ClientSize = new System.Drawing.Size(570, 509);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.m_DataGridView);
            this.Controls.Add(this.treeListView1);
            this.Controls.Add(this.btnExpand);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.m_ShowButton);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnShow);
            this.Controls.Add(this.btnCancleAll);
            this.Controls.Add(this.btnZoomAndOK);
            this.Controls.Add(this.btnAll);
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this.m_LabelTotalNum);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(588, 554);
            this.MinimizeBox = false;
            this.Name = "ExtendedFilterForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Revit Element Filter";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ExtendedFilterForm_FormClosed);
            this.Load += new System.EventHandler(this.ExtendedFilterForm_Load);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ExtendedFilterForm_KeyPress);
            ((System.ComponentModel.ISupportInitialize)(this.m_DataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        /// <summary>
        /// Updated by ShowTotalNumber with the selected element count.
        /// </summary>
        private System.Windows.Forms.Label m_LabelTotalNum;
        /// <summary>
        /// Starts checked and is read through ZoomToElements.
        /// </summary>
        private CheckBox checkBox1;
        /// <summary>
        /// Labeled "Select All"; runs buttonAll_Click.
        /// </summary>
        private Button btnAll;
        /// <summary>
        /// Form's CancelButton with DialogResult Cancel; its Click handler is empty, so the
        /// DialogResult is what closes the form.
        /// </summary>
        private Button btnCancleAll;
        /// <summary>
        /// Labeled "Show"; runs buttonOK_Click, which passes the selected elements to the manager.
        /// </summary>
        private Button btnShow;
        /// <summary>
        /// Labeled "Cancel" but its Click runs buttonRedo_Click, which regroups the selected
        /// family.
        /// </summary>
        private Button btnCancel;
        /// <summary>
        /// Labeled "Select None"; runs buttonNone_Click.
        /// </summary>
        private Button m_ShowButton;
        /// <summary>
        /// Labeled "Expand"; runs buttonExpand_Click.
        /// </summary>
        private Button btnOK;
        /// <summary>
        /// Labeled "Collapse"; runs buttonCollapse_Click.
        /// </summary>
        private Button btnExpand;
        /// <summary>
        /// Labeled "Filter 2" and checked in the designer, but the constructor checks radioButton2
        /// instead; this button has no handler of its own.
        /// </summary>
        private RadioButton radioButton1;
        /// <summary>
        /// Labeled "Filter 1"; its CheckedChanged event rebuilds the tree, and while it is checked
        /// the tree and filter use types.
        /// </summary>
        private RadioButton radioButton2;
        private ImageList m_ImageList;
        /// <summary>
        /// Recursive check boxes and single selection, so SelectedItems[0] is the only selected
        /// node.
        /// </summary>
        private TreeListView treeListView1;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        /// <summary>
        /// Check box column first and read-only property name second, matching the cells built in
        /// ShowDataGridViewByTreeNode.
        /// </summary>
        private DataGridView m_DataGridView;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn1;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        /// <summary>
        /// Labeled "Show and Redo" with DialogResult OK; runs buttonShow_Click before the dialog
        /// result applies.
        /// </summary>
        private System.Windows.Forms.Button btnZoomAndOK;
        /// <summary>
        /// Static heading above the tree.
        /// </summary>
        private System.Windows.Forms.Label label1;
        #endregion
    }
}
