/*
 * Groups Revit elements into selectable filter entries: flat lists keyed by type name or by a
 * property name and value, and categories that hold per-family entries. Every entry answers three
 * calls through ItemData: the elements it has selected, all of its elements, and a change to its
 * selected flag. A category builds its family entries as elements are added one by one through
 * AddElement, and answers the three calls by asking each family in turn. Copy constructors share
 * the source's list object rather than cloning it, so a change made through either copy shows in
 * both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using WELROREN.HVAC;

namespace WELROREN.ExtendedFilter
{
    public abstract class ItemData
    {
        /// <summary>
        /// The flat entries ignore filterType and return either their whole list or nothing; the
        /// category entry passes it down to each family.
        /// </summary>
        public abstract List<Element> GetSelectElements(FilterType filterType);
        // 获取全部物体
        public abstract List<Element> GetAllElements();
        // 设置是否选中
        public abstract void SetSelected(bool selected);
        // 生成Unique的物体簇
        protected List<Element> Unique(List<Element> elements)
        {
            List<Element> root = new List<Element>();
            // Distinct keeps the first occurrence of each element in input order, using Element's
            // default equality, and the loop copies the result into a new list that does not alias
            // the input.
            var li = elements.Select(l => l).Distinct();
            foreach (var ele in li)
            {
                root.Add(ele);
            }
            return root;
        }
    }
    /// <summary>
    /// 按照类型名字归类的物体数据
    /// </summary>
    public class TypeItemData : ItemData
    {
        private string m_Name;
        private bool m_Selected;
        /// <summary>
        /// Holds the caller's list itself, so AddElement and outside code change the same list.
        /// </summary>
        private List<Element> m_TypeItems;

        /// <summary>
        /// Assigns rhs's list reference, so elements added through either object appear in both.
        /// </summary>
        public TypeItemData(TypeItemData rhs)
        {
            m_Selected = true;
            m_TypeItems = new List<Element>();
            this.m_Name = rhs.m_Name;
            this.m_Selected = rhs.m_Selected;
            this.m_TypeItems = rhs.m_TypeItems;
        }

        /// <summary>
        /// A new entry always starts selected, and the given elements list is kept as is rather
        /// than copied.
        /// </summary>
        public TypeItemData(string name, List<Element> elements)
        {
            m_Selected = true;
            m_TypeItems = new List<Element>();
            this.m_Name = name;
            this.m_Selected = true;
            this.m_TypeItems = elements;
        }

        public string TheName
        {
            get { return this.m_Name; }
        }

        public bool Selected
        {
            get { return this.m_Selected; }
        }

        public List<Element> Elements
        {
            get { return this.m_TypeItems; }
        }

        public void AddElement(Element ele)
        {
            this.m_TypeItems.Add(ele);
        }

        public override List<Element> GetSelectElements(FilterType filterType)
        {
            if (m_Selected)
            {
                // Returns the live backing list, not a copy, so callers that modify the result
                // also modify this entry.
                return this.m_TypeItems;
            }
            return new List<Element>();
        }

        public override List<Element> GetAllElements()
        {
            // Returns every element whatever the selected flag is.
            return this.Elements;
        }

        public override void SetSelected(bool selected)
        {
            this.m_Selected = selected;
        }
    }

    /// <summary>
    /// 按照属性类归的类
    /// </summary>
    public class GroupingDataByProperty : ItemData
    {
        private string m_Name;
        private bool m_Selected;
        private string m_Value;
        /// <summary>
        /// Like TypeItemData, the elements list belongs to whoever passed it in, and it is shared
        /// with any copies.
        /// </summary>
        private List<Element> m_DataPars;

        public GroupingDataByProperty(GroupingDataByProperty rhs)
        {
            m_Selected = true;
            m_DataPars = new List<Element>();
            this.m_Name = rhs.m_Name;
            this.m_Selected = rhs.m_Selected;
            this.m_Value = rhs.m_Value;
            // Shares rhs's list, so both objects see the same elements from then on.
            this.m_DataPars = rhs.m_DataPars;
        }

        public GroupingDataByProperty(string name, string value, List<Element> elements)
        {
            m_Selected = true;
            m_DataPars = new List<Element>();
            this.m_Name = name;
            this.m_Selected = true;
            this.m_Value = value;
            this.m_DataPars = elements;
        }

        public string TheName
        {
            get { return this.m_Name; }
        }

        public bool Selected
        {
            get { return this.m_Selected; }
        }

        public string TheValue
        {
            get { return this.m_Value; }
        }

        public List<Element> Elements
        {
            get { return this.m_DataPars; }
        }

        public void AddElement(Element ele)
        {
            this.m_DataPars.Add(ele);
        }

        public override List<Element> GetSelectElements(FilterType filterType)
        {
            if (m_Selected)
            {
                // filterType is not consulted; when selected the live list is returned, otherwise
                // a fresh empty list.
                return this.m_DataPars;
            }
            return new List<Element>();
        }

        public override List<Element> GetAllElements()
        {
            return this.Elements;
        }

        public override void SetSelected(bool selected)
        {
            this.m_Selected = selected;
        }
    }

    /// <summary>
    /// 类别数据类
    /// </summary>
    public class CategoryItemData : ItemData
    {
        private Category m_Category;

        private bool m_Selected;

        /// <summary>
        /// Filled by AddElement, which creates one FamilyItemData per distinct family name.
        /// </summary>
        private List<FamilyItemData> m_FamilyItemList;

        /// <summary>
        /// 复制构造函数
        /// </summary>
        /// <param name="rhs"></param>
        public CategoryItemData(CategoryItemData rhs)
        {
            m_Selected = true;
            m_FamilyItemList = new List<FamilyItemData>();
            this.m_Category = rhs.m_Category;
            this.m_Selected = rhs.m_Selected;
            // The family list is shared with rhs, so families added to either object show in both.
            this.m_FamilyItemList = rhs.m_FamilyItemList;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="category"></param>
        /// <param name="familyItemList"></param>
        public CategoryItemData(Category category, List<FamilyItemData> familyItemList)
        {
            m_Selected = true;
            m_FamilyItemList = new List<FamilyItemData>();
            this.m_Category = category;
            this.m_Selected = true;
            this.m_FamilyItemList = familyItemList;
        }

        /// <summary>
        /// 按名称的字母顺序排序
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        internal static int CompareByName(CategoryItemData a, CategoryItemData b)
        {
            // Names are compared only by the bucket their first character falls in, so "Ducts" and
            // "Cable Trays" compare equal (C and D both map to "D").
            string aCmpStr = a.m_Category.Name;
            string bCmpStr = b.m_Category.Name;

            // An empty name on a is checked first, so two empty names give -1 rather than 0.
            if(aCmpStr.Length == 0)
                return -1;
            if(bCmpStr.Length == 0)
                return 1;

            string aKeyStr = GetCharacterOrder(aCmpStr.Substring(0, 1));
            string bKeyStr = GetCharacterOrder(bCmpStr.Substring(0, 1));

            int ret = string.Compare(aKeyStr, bKeyStr);

            if(ret > 0)
                return 1;
            else if(ret < 0)
                return -1;
            else
                return 0;
        }

        // 根据首字母获取排序方式
        private static string GetCharacterOrder(string ch)
        {
            // Walks the ranges in order and returns one bucket letter for each range, for example
            // "C" fails the checks against "A" and "C" and passes "E", so it gives "D", the same
            // as "D" itself; characters that sort before "A" and those past the last range are
            // returned unchanged.
            if (ch.CompareTo("A") < 0)
                return ch;
            else if (ch.CompareTo("C") < 0)
                return "B";
            else if (ch.CompareTo("E") < 0)
                return "D";
            else if (ch.CompareTo("G") < 0)
                return "F";
            else if (ch.CompareTo("H") < 0)
                return "G";
            else if (ch.CompareTo("J") < 0)
                return "I";
            else if (ch.CompareTo("L") < 0)
                return "K";
            else if (ch.CompareTo("N") < 0)
                return "M";
            else if (ch.CompareTo("O") < 0)
                return "N";
            else if (ch.CompareTo("Q") < 0)
                return "P";
            else if (ch.CompareTo("S") < 0)
                return "R";
            else if (ch.CompareTo("U") < 0)
                return "T";
            else if (ch.CompareTo("W") < 0)
                return "V";
            else if (ch.CompareTo("Y") < 0)
                return "X";
            else if (ch.CompareTo("Z") < 0)
                return "Y";
            else if (ch.CompareTo("a") < 0)
                return "Z";
            else if (ch.CompareTo("c") < 0)
                return "b";
            else if (ch.CompareTo("e") < 0)
                return "d";
            else if (ch.CompareTo("g") < 0)
                return "f";
            else if (ch.CompareTo("h") < 0)
                return "g";
            else if (ch.CompareTo("i") < 0)
                return "h";
            else if (ch.CompareTo("k") < 0)
                return "j";
            else if (ch.CompareTo("m") < 0)
                return "l";
            else if (ch.CompareTo("o") < 0)
                return "n";
            else if (ch.CompareTo("q") < 0)
                return "p";
            else if (ch.CompareTo("s") < 0)
                return "r";
            else if (ch.CompareTo("u") < 0)
                return "t";
            else if (ch.CompareTo("w") < 0)
                return "v";
            else if (ch.CompareTo("y") < 0)
                return "x";
            else return ch;

        }
        public Category TheCategory
        {
            get { return this.m_Category; }
        }

        public bool Selected
        {
            get { return this.m_Selected; }
        }

        public List<FamilyItemData> FamilyItemList
        {
            get { return this.m_FamilyItemList; }
        }

        private int GetFamilyItemIndex(string familyName)
        {
            // Returns -1 when no family name compares equal, which AddElement uses to decide
            // whether to create a new family.
            int idx = m_FamilyItemList.FindIndex(value => value.TheName.CompareTo(familyName) == 0);
            // 返回检索值
            return idx;
        }

        public void AddElement(Document doc, Element ele)
        {
            // The element's category name is the fallback family name and is read first, so an
            // element whose Category is null fails here.
            string familyName    = ele.Category.Name;
            // When the element has a "Family Name" parameter, the first one's display string
            // replaces the category name.
            if(ele.GetParameters("Family Name").Count != 0)
            {
                familyName = ele.GetParameters("Family Name").First().AsValueString();
            } 
            int idx              = GetFamilyItemIndex(familyName);
            // A new family takes its property list from this first element only; later elements of
            // the same family add no new property names.
            if ( -1 == idx )
            {
                List<TypeItemData>  types = new List<TypeItemData>();
                List<PropertyInfo>  pars  = new List<PropertyInfo>();

                // Read-only parameters are skipped, and each remaining name is kept once, judged
                // by PropertyInfo.IsEquals.
                foreach (Parameter par in ele.Parameters)
                {
                    if(par.IsReadOnly)
                    {
                        continue;
                    }
                    string tmpName = par.Definition.Name;
                    PropertyInfo parInfo = new PropertyInfo(tmpName, false);
                    // 检测是否存在
                    int index = pars.FindIndex(value => value.IsEquals(parInfo));
                    // 如果不存在， 则加入到列表中
                    if (-1 == index)
                    {
                        pars.Add(parInfo);
                    }
                }
                // 属性按照A到z排序
                pars.Sort(new PropertyInfoComparer());
                // The type list starts empty; FamilyItemData.AddElement is expected to fill it as
                // elements arrive.
                FamilyItemData item = new FamilyItemData(familyName, types, pars);
                // 添加物体
                item.AddElement(doc, ele);
                // 添加对象
                this.m_FamilyItemList.Add(item);
            }
            else
            {
                // 添加物体
                m_FamilyItemList[idx].AddElement(doc, ele);
            }
        }
        /// <summary>
        /// Concatenates each family's selection in family order, and the category's own selected
        /// flag is not consulted here.
        /// </summary>
        public override List<Element> GetSelectElements(FilterType filterType)
        {
            List<Element> root = new List<Element>();
            // 遍历族
            foreach (FamilyItemData fam in m_FamilyItemList)
            {
                root.AddRange(fam.GetSelectElements(filterType));
            }
            return root;

        }

        /// <summary>
        /// Gathers every element of every family regardless of selection, and does not remove
        /// duplicates.
        /// </summary>
        public override List<Element> GetAllElements()
        {
            List<Element> root = new List<Element>();
            // 遍历族
            foreach (FamilyItemData fam in m_FamilyItemList)
            {
                root.AddRange(fam.GetAllElements());
            }
            return root;
        }

        /// <summary>
        /// Sets the category flag and pushes the same value down to every family, so a later
        /// GetSelectElements reflects it through the families.
        /// </summary>
        public override void SetSelected(bool selected)
        {
            this.m_Selected = selected;
            // 设置族状态
            foreach (FamilyItemData fam in m_FamilyItemList)
            {
                fam.SetSelected(selected);
            }
        }
    }

}
