/*
 * Builds a category, family and type tree from a set of Revit elements, shows a filter dialog over
 * it, and turns the user's choices back into a Revit selection. If the element list passed to
 * FilterManager.ExtendedFilter is empty, the user is first asked to pick elements with a
 * rectangle. Each element is added to a CategoryItemData matched by category Id. FamilyItemData
 * groups one family's elements into TypeItemData entries by type name, and can also hold
 * property-based groups built by GroupingByProperties. FamilyItemData.GetSelectElements reads
 * either the type groups or the property groups, depending on the FilterType. ShowElement then
 * sets the selection and can zoom to it.
 */
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using System.Windows.Forms;
using System;
using JalleNia.CloudFamily.RevitAPI2016;

namespace WELROREN.ExtendedFilter
{
    /// <summary>
    /// item data class
    /// </summary>
    public class FamilyItemData : ItemData
    {
        //	item info member variables
        private String m_Name;
        /// <summary>
        /// Both constructors start this as true, and SetSelected passes any change down to every
        /// type entry.
        /// </summary>
        private bool m_Selected;
        /// <summary>
        /// Holds at most one entry per type name, because AddElement looks up the name before
        /// creating an entry.
        /// </summary>
        private List<TypeItemData> m_TypeItemList;
        /// <summary>
        /// Starts empty and is only replaced as a whole by ResetGroupingDataList. While it stays
        /// empty, a selected family returns all of its elements in property mode.
        /// </summary>
        private List<GroupingDataByProperty> m_GroupingDataList;
        /// <summary>
        /// Checked flags that ChangePropertyInfo sets by list position.
        /// </summary>
        private List<PropertyInfo> m_Properties;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="rhs">item data</param>
        public FamilyItemData(FamilyItemData rhs) 
        {
			// The new lists are overwritten right away. The copy ends up holding the same list
			// objects as rhs, so elements added through either object show up in both.
			m_Selected = true;
			m_TypeItemList = new List<TypeItemData>();
			m_GroupingDataList = new List<GroupingDataByProperty>();
            m_Name = rhs.m_Name;
            m_Selected = rhs.m_Selected;
            m_TypeItemList = rhs.m_TypeItemList;
            m_GroupingDataList = rhs.m_GroupingDataList;
            m_Properties = rhs.m_Properties;
		}

		/// <summary>
		/// The caller's type list is stored as is, not copied, and the grouping list starts empty.
		/// </summary>
		public FamilyItemData(string name, List<TypeItemData> typeItemList, List<PropertyInfo> properties)
		{
            m_Selected = true;
			m_TypeItemList = new List<TypeItemData>();
			m_GroupingDataList = new List<GroupingDataByProperty>();
            m_Name = name;
            m_Selected = true;
            m_TypeItemList = typeItemList;
            m_Properties = properties;
        }

        /// <summary>
        /// attribute functions
        /// </summary>
        public String TheName { get { return m_Name; } }
        public bool Selected { get { return m_Selected; } }
        public List<TypeItemData> TypeItemList { get { return m_TypeItemList; } }
        public List<PropertyInfo> ThePropertyInfo { get { return m_Properties; } }
        public List<GroupingDataByProperty> GroupingDataList { get { return m_GroupingDataList; } }

        /// <summary>
        /// Returns the index of the first type whose name compares equal to typeName, or -1 if
        /// there is none.
        /// </summary>
        public int FindTypeItemIndex(string typeName)
        {
            int index = m_TypeItemList.FindIndex(delegate(TypeItemData value)
            {
                return value.TheName.CompareTo(typeName) == 0;
            }
            );
            return index;
        }

        public void AddElement(Document doc, Element ele)
        {
            // If the type id does not resolve to an element, the category name is used as the
            // group name instead. For example, an untyped element in category "Walls" is filed
            // under "Walls". The element must have a category, which GetCategoryInfoFromElements
            // checks before calling this.
            Element type = doc.GetElement(ele.GetTypeId()) as Element;
            string typeName = ele.Category.Name;
            if (type != null)
            {
                typeName = type.Name;
            }
            
            // grouping by type name
            int index = FindTypeItemIndex(typeName);
            // The first element with a new type name creates a TypeItemData holding just that
            // element. Later elements with the same name are appended to it.
            if (-1 == index)
            {
                List<Element> elementList = new List<Element>();
                TypeItemData typeItemData = new TypeItemData(typeName, elementList);
                typeItemData.AddElement(ele);
                m_TypeItemList.Add(typeItemData);
            }
            else
            {
                m_TypeItemList[index].AddElement(ele);
            }
        }

        public void ResetGroupingDataList(List<GroupingDataByProperty> groupingDataList)
        {
            m_GroupingDataList = groupingDataList;
        }

        /// <summary>
        /// An index outside the list is ignored. With three properties, both -1 and 3 return
        /// without any change.
        /// </summary>
        public void ChangePropertyInfo(int index, bool isChecked)
        {
            if (index < 0 || index > m_Properties.Count - 1)
            {
                return;
            }
            m_Properties[index].Checked = isChecked;
        }

        /// <summary>
        /// In type mode, each type entry decides its own selected elements. In other modes, the
        /// property groups are combined. The result goes through Unique because
        /// GroupingByProperties can put one element into several groups, one for each checked
        /// property.
        /// </summary>
        public override List<Element> GetSelectElements(FilterType filterType)
        {
            List<Element> elements = new List<Element>();

            if (filterType == FilterType.FT_Type)
            {
                foreach (TypeItemData item in m_TypeItemList)
                {
                    elements.AddRange(item.GetSelectElements(filterType));
                }
            }
            else
            {
                // A selected family with no property groups returns every element directly,
                // without going through Unique.
                if (m_Selected && m_GroupingDataList.Count == 0)
                {
                    return GetAllElements();
                }

                foreach (GroupingDataByProperty item in m_GroupingDataList)
                {
                    elements.AddRange(item.GetSelectElements(filterType));
                }
            }

            List<Element> returnElement = Unique(elements);
            return returnElement;
        }

        /// <summary>
        /// Joins the elements of all type entries in list order, whatever their selection state and
        /// without removing duplicates.
        /// </summary>
        public override List<Element> GetAllElements()
        {
            List<Element> elements = new List<Element>();
            foreach (TypeItemData item in m_TypeItemList)
            {
                elements.AddRange(item.GetAllElements());
            }
            return elements;
        }

        /// <summary>
        /// Sets the family flag, then passes the same value to every type entry.
        /// </summary>
        public override void SetSelected(bool selected)
        {
            m_Selected = selected;
            foreach (TypeItemData item in m_TypeItemList)
            {
                item.SetSelected(selected);
            }
        }
    }

    /// <summary>
    /// A parameter name paired with a checked flag. GroupingByProperties only uses the entries that
    /// are checked.
    /// </summary>
    public class PropertyInfo
    {
        private String m_Name;
        private bool m_Checked;

        public PropertyInfo(PropertyInfo rhs)
        {
            m_Name = rhs.m_Name;
            m_Checked = rhs.m_Checked;
        }

        public PropertyInfo(string name, bool m_Checked)
        {
            this.m_Name = name;
            this.m_Checked = m_Checked;
        }

        public String TheName { get { return m_Name; } }
        public bool Checked { get { return m_Checked; } set { m_Checked = value; } }

        /// <summary>
        /// Two entries count as equal when their names compare equal; the Checked flag is ignored.
        /// </summary>
        public bool IsEquals(PropertyInfo other)
        {
            if (TheName.CompareTo(other.TheName) == 0)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Orders property entries by name using string CompareTo.
    /// </summary>
    public class PropertyInfoComparer : IComparer<PropertyInfo>
    {
        public PropertyInfoComparer() { }
        public int Compare(PropertyInfo lhv, PropertyInfo rhv)
        {
            return lhv.TheName.CompareTo(rhv.TheName);
        }
    }

    public class FilterManager
    {
        /// <summary>
        /// Every access to the active UI document, its selection and its document goes through this
        /// command data.
        /// </summary>
        ExternalCommandData m_CmdData = null;

        public FilterManager(ExternalCommandData cmdData)
        {
            m_CmdData = cmdData;
        }

        /// <summary>
        /// When the list is empty, a rectangle pick replaces the local list. If the pick fails or
        /// is cancelled, nothing further happens. The dialog's result is not acted on here.
        /// </summary>
        public void ExtendedFilter(IList<Element> lst)
        {
            if (lst.Count == 0)
            {
                if (!GetElementsByDrawingRectangle(ref lst))
                {
                    return;
                }
            }

            List<CategoryItemData> categories = new List<CategoryItemData>();
            if (!GetCategoryInfoFromElements(lst, ref categories)) // collect category data from elements
            {
                return;
            }

            // sort by name alphabetically
            categories.Sort(CategoryItemData.CompareByName);

            global::ExtendedFilter.ExtendedFilter.ExtendedFilterForm dlg = new global::ExtendedFilter.ExtendedFilter.ExtendedFilterForm(this, categories);
            if (dlg.ShowDialog() != DialogResult.OK)
            {

            }
        }

        /// <summary>
        /// The current selection is cleared before the pick. Any exception, including the one Revit
        /// raises when the user cancels the pick, makes this return false.
        /// </summary>
        private bool GetElementsByDrawingRectangle(ref IList<Element> selEle)
        {
            Selection sel = m_CmdData.Application.ActiveUIDocument.Selection;
            sel.SetElementIds(new List<ElementId>());
            try
            {
                selEle = sel.PickElementsByRectangle("Select elements from rectangle area");
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns false, with a message box, only when the list is empty. Otherwise it returns
        /// true, even if no element could be grouped.
        /// </summary>
        private bool GetCategoryInfoFromElements(IList<Element> ele, ref List<CategoryItemData> categories)
        {
            Document doc = m_CmdData.Application.ActiveUIDocument.Document;
            Selection selection = m_CmdData.Application.ActiveUIDocument.Selection;
            ICollection<ElementId> selEleIds = selection.GetElementIds();
            if (ele.Count == 0)
            {
                MessageBox.Show("no element selected.");
                return false;
            }
            // Elements without a category are skipped. An exception thrown for one element is
            // caught, so the remaining elements are still processed.
            foreach (Element item in ele)
            {
                try
                {
                    Element element = item as Element;
                    if (null == element)
                        continue;
                    if (null == element.Category)
                        continue;
                    if (null == element.GetType())continue;
                    {
                        // Categories are matched by Id. The first element of a category creates
                        // its entry, and later elements are added to that entry.
                        Category category = element.Category;
                        int index = categories.FindIndex(delegate(CategoryItemData value)
                        {
                            return value.TheCategory.Id.Equals(category.Id);
                        }
                        );
                        if (-1 == index)
                        {
                            List<FamilyItemData> elements = new List<FamilyItemData>();
                            CategoryItemData cate = new CategoryItemData(category, elements);
                            cate.AddElement(doc, element);
                            categories.Add(cate);
                        }
                        else
                        {
                            categories[index].AddElement(doc, element);
                        }
                    }
                }
                catch (Exception ex)
                {
                    string mesage = ex.Message;
                }
            }
            return true;
        }

        /// <summary>
        /// For each checked property, every element that has a parameter with that name goes into a
        /// group keyed by property name and value text. Elements without the parameter go into no
        /// group. New groups are appended to the groups already in grouingData, which is not
        /// cleared first. For example, two walls with Comments "A" and one with "B" produce
        /// (Comments,"A") with 2 elements and (Comments,"B") with 1.
        /// </summary>
        public void GroupingByProperties(List<Element> elements, List<PropertyInfo> propertiesInfo, ref List<GroupingDataByProperty> grouingData)
        {
            foreach (PropertyInfo proInfo in propertiesInfo)
            {
                if (!proInfo.Checked)
                {
                    continue;
                }

                foreach(Element item in elements)
                {
                    Parameter pa = item.LookupParameter(proInfo.TheName);
                    if (null == pa)
                    {
                        continue;
                    }

                    string value = "";
                    // String parameters use their raw text. Other storage types use AsValueString,
                    // which gives the value as formatted for display.
                    if (pa.StorageType == StorageType.String)
                    {
                        value = pa.AsString() as string;
                    }
                    else
                    {
                        value = pa.AsValueString() as string;
                    }

                    // A null value becomes "", so elements with an empty or unset value share one
                    // group.
                    if (null == value)
                    {
                        value = "";
                    }

                    // groping by name and value
                    int groupIndex = grouingData.FindIndex(delegate(GroupingDataByProperty data)
                    {
                        return data.TheName.CompareTo(proInfo.TheName) == 0 && data.TheValue.CompareTo(value) == 0;
                    }
                    );

                    if (-1 == groupIndex)
                    {
                        List<Element> eles = new List<Element>();
                        eles.Add(item);
                        GroupingDataByProperty groupData = new GroupingDataByProperty(proInfo.TheName, value, eles);
                        grouingData.Add(groupData);
                    }
                    else
                    {
                        grouingData[groupIndex].Elements.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// The selection is always replaced. Zooming happens only when it is requested and the list
        /// is not empty.
        /// </summary>
        public void ShowElement(List<Element> elements, bool zoomToElements)
        {
            SetSelection(elements);

            if (zoomToElements)
            {
                ElementSet showElement = new ElementSet();
                foreach (Element item in elements)
                {
                    showElement.Insert(item);
                }

                if (showElement.Size > 0)
                {
                    UIDocument uiDoc = m_CmdData.Application.ActiveUIDocument;
                    uiDoc.ShowElements(showElement);
                }
            }
        }

        private void SetSelection(List<Element> ele)
        {
            Selection sel = m_CmdData.Application.ActiveUIDocument.Selection;
            // The selection is set through the RevitVersionExtension helper rather than by calling
            // Selection directly.
            RevitVersionExtension.SetSelection(sel, ele);
        }
    }
}
