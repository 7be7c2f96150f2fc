/*
 * Wraps an element found during a search together with the link instance it came from and the
 * chain of outer link instances above it. The constructor captures integer ids, using -1 when the
 * element or link is null. Equals and GetHashCode look only at those two ids, so results can be
 * deduplicated in hash sets or dictionary keys. GetTotalTransform multiplies the link's transform
 * by each outer link's transform to give one combined transform.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace VelbeNex.ElementSearchUtility.LinkDocumentSuite
{
    public class BaseLinkDocumentResultBean
    {
        private Element m_useElement;

        private RevitLinkInstance m_useLinkeInstance;

        /// <summary>
        /// Stays -1 when no element was supplied, and is half of the equality key.
        /// </summary>
        private int m_elementId;

        /// <summary>
        /// Stays -1 for an element that did not come through a link, and is the other half of the
        /// equality key.
        /// </summary>
        private int m_linkeInstanceId;

        /// <summary>
        /// Outer link instances, walked in list order by GetTotalTransform.
        /// </summary>
        private List<RevitLinkInstance> m_lstParentRevitLinkInstance;

        /// <summary>
        /// 返回的构件
        /// </summary>
        public Element UseElement
        {
            get
            {
                return m_useElement;
            }
            private set
            {
                m_useElement = value;
            }
        }

        /// <summary>
        /// 链接实例
        /// </summary>
        public RevitLinkInstance UseLinkeInstance
        {
            get
            {
                return m_useLinkeInstance;
            }
            private set
            {
                m_useLinkeInstance = value;
            }
        }

        /// <summary>
        /// 元素ID
        /// </summary>
        public int ElementId
        {
            get
            {
                return m_elementId;
            }
            private set
            {
                m_elementId = value;
            }
        }

        /// <summary>
        /// 连接实例ID
        /// </summary>
        public int LinkeInstanceId
        {
            get
            {
                return m_linkeInstanceId;
            }
            private set
            {
                m_linkeInstanceId = value;
            }
        }
        /// <summary>
        /// 嵌套连接实例
        /// </summary>
        public List<RevitLinkInstance> LstParentRevitLinkInstance
        {
            get
            {
                return m_lstParentRevitLinkInstance;
            }
            private set
            {
                m_lstParentRevitLinkInstance = value;
            }
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="input"></param>
        /// <param name="inputLink"></param>
        /// <param name="lstParentLinkInstance"></param>
        public BaseLinkDocumentResultBean(Element input, RevitLinkInstance inputLink = null, List<RevitLinkInstance> lstParentLinkInstance = null)
        {
            // Set before the parent-list check, so the list is empty rather than null when no
            // parents are passed; the foreach in GetTotalTransform relies on that.
            m_lstParentRevitLinkInstance = new List<RevitLinkInstance>();
            // -1 marks an absent element or link. Each id keeps this value unless the matching
            // object is non-null.
            ElementId = -1;
            LinkeInstanceId = -1;
            UseElement = input;
            UseLinkeInstance = inputLink;
            if (UseElement != null)
            {
                ElementId = UseElement.Id.IntegerValue;
            }
            if (UseLinkeInstance != null)
            {
                LinkeInstanceId = UseLinkeInstance.Id.IntegerValue;
            }
            // A null argument leaves the empty list from the first step in place. A non-null list
            // is stored by reference, so later edits the caller makes to it show up here.
            if (lstParentLinkInstance == null)
            {
                lstParentLinkInstance = new List<RevitLinkInstance>();
            }
            else
            {
                LstParentRevitLinkInstance = lstParentLinkInstance;
            }
        }
        /// <summary>
        /// 得到链接实例变化矩阵
        /// </summary>
        /// <returns></returns>
        public Transform GetTotalTransform()
        {
            // Starting from identity means a result with no link and no parents yields identity.
            Transform transform = Transform.Identity;
            if (UseLinkeInstance != null)
            {
                transform = UseLinkeInstance.GetTotalTransform();
            }

            // Each outer link's total transform is multiplied on the right in list order. For link
            // L and parents [P1, P2] the result is L·P1·P2.
            foreach (RevitLinkInstance parentLinkInstance in LstParentRevitLinkInstance)
            {
                if (transform == null)
                {
                    transform = parentLinkInstance.GetTotalTransform();
                }
                else
                {
                    transform = transform.Multiply(parentLinkInstance.GetTotalTransform());
                }
            }
            return transform;
        }

        /// <summary>
        /// 比较函数
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Null and any object of another type compare unequal.
            if (!(obj is BaseLinkDocumentResultBean))
            {
                return false;
            }

            BaseLinkDocumentResultBean baseLinkDocumentResultBean = obj as BaseLinkDocumentResultBean;
            // Only the two ids are compared. Two results wrapping different Element objects with
            // the same id through the same link are equal, whatever their parent chains.
            if (baseLinkDocumentResultBean.ElementId == ElementId && baseLinkDocumentResultBean.LinkeInstanceId == LinkeInstanceId)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 重载比较函数
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Mixes the same two ids Equals uses, so equal results hash alike. For example,
            // ElementId 5 and LinkeInstanceId 2 give 5 ^ 794 = 799.
            return ElementId.GetHashCode() ^ (LinkeInstanceId.GetHashCode() * 397);
        }
    }
}
