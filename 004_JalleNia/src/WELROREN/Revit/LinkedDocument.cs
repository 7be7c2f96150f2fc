namespace WELROREN.Revit
{
    using System.Collections.Generic;
    using System.Linq;
    using Autodesk.Revit.DB;

    /// <summary>
    /// 关联模型
    /// </summary>
    public class LinkedDocument
    {
        /// <summary>
        /// Gets 链接模型实例
        /// </summary>
        public RevitLinkInstance RevitLinkInstance { get; private set; }

        /// <summary>
        /// Gets 链接模型的文档
        /// </summary>
        public Document Document
        {
            get
            {
                // GetLinkDocument returns null while the link is unloaded, and BoundingBox and
                // both GetSelectedElement overloads read this property.
                return this.RevitLinkInstance.GetLinkDocument();
            }
        }

        /// <summary>
        /// Gets 边界框
        /// </summary>
        public BoundingBoxXYZ BoundingBox
        {
            get
            {
                // The box is taken for the link document's active view, not a host view.
                return this.RevitLinkInstance.get_BoundingBox(this.Document.ActiveView);
            }
        }

        /// <summary>
        /// Gets 坐标变换
        /// </summary>
        public Transform Transform
        {
            get { return this.RevitLinkInstance.GetTotalTransform(); }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="linkInstance">关联模型</param>
        public LinkedDocument(RevitLinkInstance linkInstance)
        {
            this.RevitLinkInstance = linkInstance;
        }

        /// <summary>
        /// 获取所选择的点所对应的在链接模型上的实际点
        /// </summary>
        /// <param name="ptOnInstance">选择的点</param>
        /// <returns>实际的点</returns>
        public XYZ GetPointInDocument(XYZ ptOnInstance)
        {
            // Applies the inverse of the link's total transform, undoing both its rotation and
            // its offset. With origin (10,0,0) and no rotation, a picked point (12,3,0) maps to (2,3,0).
            return this.Transform.Inverse.OfPoint(ptOnInstance);
        }

        /// <summary>
        /// 获取所选择的点所对应的在链接模型上的实际点
        /// </summary>
        /// <param name="ptOnInstance">选择的点</param>
        /// <returns>实际的点</returns>
        public XYZ GetPointInLinkDocument(XYZ ptOnInstance)
        {
            // The reverse mapping: (2,3,0) with origin (10,0,0) and no rotation gives (12,3,0).
            return this.Transform.OfPoint(ptOnInstance);
        }
        
        /// <summary>
        /// 按照Bounding-box筛选构件
        /// </summary>
        /// <typeparam name="T">构件类别</typeparam>
        /// <param name="document">文档</param>
        /// <param name="searchPoint">搜素点</param>
        /// <param name="searchBoxLength">搜素框大小</param>
        /// <returns>构件</returns>
        public IList<Element> GetElements<T>(Document document, XYZ searchPoint, double searchBoxLength)
        {
            // Builds a cube of side searchBoxLength centred on searchPoint. Point (1,1,1) with
            // length 0.05 gives min (0.975,0.975,0.975) and max (1.025,1.025,1.025). Elements
            // whose boxes overlap or touch the cube pass.
            double halfLength = searchBoxLength / 2.0;
            XYZ min = new XYZ(searchPoint.X - halfLength, searchPoint.Y - halfLength, searchPoint.Z - halfLength);
            XYZ max = new XYZ(searchPoint.X + halfLength, searchPoint.Y + halfLength, searchPoint.Z + halfLength);

            Outline outline = new Outline(min, max);
            BoundingBoxIntersectsFilter boxFilter = new BoundingBoxIntersectsFilter(outline);
            // T is handed to OfClass, so it must be an Element class that the collector can filter
            // on.
            return new FilteredElementCollector(document).OfClass(typeof(T)).WherePasses(boxFilter).ToElements();
        }

        /// <summary>
        /// 按照Bounding-box筛选构件
        /// </summary>
        /// <param name="document">文档</param>
        /// <param name="searchPoint">搜素点</param>
        /// <param name="searchBoxLength">搜素框大小</param>
        /// <returns>构件</returns>
        public static IEnumerable<Element> GetElementsOfAnyClass(Document document, XYZ searchPoint, double searchBoxLength)
        {
            var halfLength = searchBoxLength / 2.0;
            var min = new XYZ(searchPoint.X - halfLength, searchPoint.Y - halfLength, searchPoint.Z - halfLength);
            var max = new XYZ(searchPoint.X + halfLength, searchPoint.Y + halfLength, searchPoint.Z + halfLength);

            var outline = new Outline(min, max);
            var boxFilter = new BoundingBoxIntersectsFilter(outline);
            // No class filter is applied, so any element whose box meets the cube can be returned.
            return new FilteredElementCollector(document).WherePasses(boxFilter).ToElements();
        }

        /// <summary>
        /// 获取被选中的元素
        /// </summary>
        /// <param name="pickedPoint">被选中的点</param>
        /// <param name="searchLength">搜索框大小</param>
        /// <returns>被选择的Element</returns>
        public WELROREN.Plumbing.SelectedElement GetSelectedElement(XYZ pickedPoint, double searchLength = 0.05)
        {
            var point = this.GetPointInDocument(pickedPoint);
            var selectedElement = new WELROREN.Plumbing.SelectedElement();
            selectedElement.SelectedPoint = point;
            // Element is null when nothing lies in the cube. Which element comes first is left to
            // the collector's order.
            selectedElement.Element = GetElementsOfAnyClass(this.Document, point, searchLength).FirstOrDefault();
            return selectedElement;
        }

        /// <summary>
        /// 获取被选中的元素
        /// </summary>
        /// <typeparam name="T">构件类型</typeparam>
        /// <param name="pickedPoint">被选中的构件</param>
        /// <param name="searchLength">搜素构件大小</param>
        /// <returns>被选中的元素</returns>
        public WELROREN.Plumbing.SelectedElement GetSelectedElement<T>(XYZ pickedPoint, double searchLength = 0.05)
        {
            var point = this.GetPointInDocument(pickedPoint);
            var selectedElement = new WELROREN.Plumbing.SelectedElement();
            selectedElement.SelectedPoint = point;
            selectedElement.Element = this.GetElements<T>(this.Document, point, searchLength).FirstOrDefault();
            return selectedElement;
        }

        /// <summary>
        /// 判断是否包含点
        /// </summary>
        /// <param name="point">点坐标</param>
        /// <returns>是否包含</returns>
        public bool ContainsPoint(XYZ point)
        {
            bool isBigger = !JalleNia.CloudFamily.Utils.CommonHelp.IsBiggerThan(this.BoundingBox.Min, point);
            bool isSmaller = !JalleNia.CloudFamily.Utils.CommonHelp.IsLessThan(this.BoundingBox.Max, point);

            return isBigger && isSmaller;
        }

        /// <summary>
        /// 是否相交
        /// </summary>
        /// <param name="bottomLeft">最左下的坐标点</param>
        /// <param name="topRight">最右上角的坐标点</param>
        /// <returns>是否相交</returns>
        public bool IsIntersectWithBox(XYZ bottomLeft, XYZ topRight)
        {
            // The boxes overlap when their extents overlap on every axis.
            var linkBox = this.BoundingBox;
            return bottomLeft.X <= linkBox.Max.X && topRight.X >= linkBox.Min.X
                && bottomLeft.Y <= linkBox.Max.Y && topRight.Y >= linkBox.Min.Y
                && bottomLeft.Z <= linkBox.Max.Z && topRight.Z >= linkBox.Min.Z;
        }

        /// <summary>
        /// 是否相交
        /// </summary>
        /// <param name="box">boundingBox</param>
        /// <returns>是否相交</returns>
        public bool IsIntersectWithBox(BoundingBoxXYZ box)
        {
            return this.IsIntersectWithBox(box.Min, box.Max);
        }
    }
}
