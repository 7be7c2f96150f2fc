/*
 * Represents one model line in a chain of connected Revit lines, oriented so its entry end is the
 * endpoint nearest a given point and its exit end is the other. With a deviation, the constructor
 * also collects the other line elements touching the exit end, which the search uses to choose a
 * continuation and branches. Nodes link through PreView and Next into a doubly linked chain, with
 * extra branches held in SubElementNodes. GetRootNode and GetBottomNode walk that chain, and
 * AnalysisCurveNode folds consecutive same-direction nodes into one.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELROREN.Revit
{
    /// <summary>
    /// 线节点
    /// </summary>
    public class CurveElementNode
    {
        CurveElement curveElement;
        XYZ pointIn;
        XYZ pointOut;
        /// <summary>
        /// Lines found touching pointOut; stays null when the node is built without a deviation.
        /// </summary>
        IList<CurveElement> subCurveElems;
        /// <summary>
        /// Allocated only when more than one connected line is found, so it is null for plain chain
        /// nodes.
        /// </summary>
        IList<CurveElementNode> subElementNodes;
        CurveElementNode preView;
        CurveElementNode next;
        /// <summary>
        /// -1 until GetSubCENodes finds at least one element besides this one in its box; then the
        /// number of lines whose ends match the exit point, which may be 0.
        /// </summary>
        int lineCount;

        public CurveElementNode(Element element, XYZ point, double deviation)
        {
            curveElement = null;
            pointIn = null;
            pointOut = null;
            subCurveElems = null;
            subElementNodes = null;
            preView = null;
            next = null;
            lineCount = -1;
            curveElement = element as CurveElement;
            // Orientation must be set before the neighbour search, because that search runs at
            // pointOut.
            IList<XYZ> points = GetAllPoints();
            SetInOutPoints(points, point);
            SetSubCurveElems(pointOut, deviation);
        }

        /// <summary>
        /// Builds a node without any neighbour search, so SubCurveElems stays null and LineCount
        /// stays -1.
        /// </summary>
        public CurveElementNode(Element element, XYZ point)
        {
            curveElement = null;
            pointIn = null;
            pointOut = null;
            subCurveElems = null;
            subElementNodes = null;
            preView = null;
            next = null;
            lineCount = -1;
            curveElement = element as CurveElement;
            IList<XYZ> points = GetAllPoints();
            SetInOutPoints(points, point);
        }

        private void SetSubCurveElems(XYZ point, double deviation)
        {
            subCurveElems = GetSubCENodes(point, deviation);
        }

        /// <summary>
        /// 靠近起点的端点为进点，另一端为出点
        /// </summary>
        private void SetInOutPoints(IList<XYZ> points, XYZ point)
        {
            double dist0 = points[0].DistanceTo(point);
            double dist1 = points[1].DistanceTo(point);
            if (dist0 > dist1)
            {
                pointIn = points[1];
                pointOut = points[0];
            }
            else
            {
                pointIn = points[0];
                pointOut = points[1];
            }
        }

        /// <summary>
        /// Returns the two end points of the element's location curve, index 0 first; requires the
        /// element to have a LocationCurve.
        /// </summary>
        public IList<XYZ> GetAllPoints()
        {
            IList<XYZ> points = new List<XYZ>();
            LocationCurve lc = curveElement.Location as LocationCurve;
            points.Add(lc.Curve.GetEndPoint(0));
            points.Add(lc.Curve.GetEndPoint(1));
            return points;
        }

        /// <summary>
        /// 获取与点相连的线
        /// </summary>
        public IList<CurveElement> GetSubCENodes(XYZ point, double deviation)
        {
            IList<CurveElement> result = new List<CurveElement>();
            XYZ min = new XYZ(point.X - deviation / 2d, point.Y - deviation / 2d, point.Z - deviation / 2d);
            XYZ max = new XYZ(point.X + deviation / 2d, point.Y + deviation / 2d, point.Z + deviation / 2d);
            Outline outline = new Outline(min, max);
            BoundingBoxIntersectsFilter filter = new BoundingBoxIntersectsFilter(outline);
            FilteredElementCollector collector = new FilteredElementCollector(curveElement.Document);
            IList<Element> elems = collector.OfCategory(BuiltInCategory.OST_Lines).WherePasses(filter).ToElements();
            // A count of 1 can only be this node's own line, so LineCount is left at -1 and an
            // empty list is returned.
            if (elems.Count > 1)
            {
                foreach (Element onee in elems)
                {
                    // Excludes this node's own line, which always touches its own end point.
                    if (onee.Id.IntegerValue.Equals(curveElement.Id.IntegerValue))
                        continue;
                    CurveElement ce = onee as CurveElement;
                    LocationCurve lc = ce.Location as LocationCurve;
                    Curve curve = lc.Curve;
                    IList<XYZ> pts = curve.Tessellate();
                    if (pts.First().IsAlmostEqualTo(point, 0.0001) || pts.Last().IsAlmostEqualTo(point, 0.0001))
                    {
                        result.Add(ce);
                    }
                }
                lineCount = result.Count;
                if (result.Count > 1)
                {
                    subElementNodes = new List<CurveElementNode>();
                }
            }
            return result;
        }

        /// <summary>
        /// 获取出线
        /// </summary>
        public CurveElement GetOutCurveElement()
        {
            CurveElement outCe = null;
            if (subCurveElems == null)
            {
                return outCe;
            }
            if (subCurveElems.Count == 1)
            {
                outCe = subCurveElems[0];
            }
            else if (subCurveElems.Count > 1)
            {
                XYZ dir = pointIn.Subtract(pointOut).Normalize();
                foreach (CurveElement ce in subCurveElems)
                {
                    Curve curve = (ce.Location as LocationCurve).Curve;
                    XYZ ceDir = curve.GetEndPoint(0).Subtract(curve.GetEndPoint(1)).Normalize();
                    outCe = ce;
                    // Angle tolerance in radians shared by both comparisons below.
                    double tolerance = 0.08726646259971647;
                    if (Math.Abs(dir.AngleTo(ceDir) - 1.5707963267948966) < tolerance || Math.Abs(dir.AngleTo(-1d * ceDir) - 4.71238898038469) < tolerance)
                    {
                        outCe = ce;
                        break;
                    }
                }
            }
            return outCe;
        }

        /// <summary>
        /// Follows PreView links recursively from bottomNode and writes the first node that has no
        /// PreView into curveNode.
        /// </summary>
        public void GetRootNode(ref CurveElementNode curveNode, CurveElementNode bottomNode)
        {
            if (bottomNode.PreView != null)
            {
                curveNode = bottomNode.preView;
                GetRootNode(ref curveNode, curveNode);
            }
            else
            {
                curveNode = bottomNode;
            }
        }

        /// <summary>
        /// Follows Next links recursively, replacing curveNode with the last node of the chain.
        /// </summary>
        public void GetBottomNode(ref CurveElementNode curveNode)
        {
            if (curveNode.Next != null)
            {
                curveNode = curveNode.next;
                GetBottomNode(ref curveNode);
            }
        }

        /// <summary>
        /// 合并同方向的线节点
        /// </summary>
        public CurveElementNode AnalysisCurveNode(CurveElementNode rootNode)
        {
            if (rootNode == null)
            {
                return rootNode;
            }
            CurveElementNode node = rootNode;
            while (node != null && node.Next != null)
            {
                XYZ dir = node.PointOut.Subtract(node.PointIn).Normalize();
                CurveElementNode nextNode = node.Next;
                XYZ nextDir = nextNode.PointOut.Subtract(nextNode.PointIn).Normalize();
                if (!nextDir.IsAlmostEqualTo(dir, 0.0001))
                {
                    break;
                }
                // A copy of the point is stored, so later changes to the absorbed node's PointOut
                // do not reach this node.
                node.PointOut = new XYZ(nextNode.PointOut.X, nextNode.PointOut.Y, nextNode.PointOut.Z);
                if (nextNode.Next != null)
                {
                    node.Next = nextNode.Next;
                    nextNode.Next.PreView = node;
                }
                else
                {
                    // The absorbed node was last, so this node becomes the end of the chain and is
                    // returned.
                    node.Next = null;
                    return node;
                }
            }
            if (node.Next != null)
            {
                CurveElementNode nextNode = node.Next;
                AnalysisCurveNode(nextNode);
            }
            // Returns the node where merging stopped, which is not the root once any merge
            // happened.
            return node;
        }

        public CurveElement CurveElement
        {
            get { return curveElement; }
            set { curveElement = value; }
        }

        public XYZ PointIn
        {
            get { return pointIn; }
            set { pointIn = value; }
        }

        public XYZ PointOut
        {
            get { return pointOut; }
            set { pointOut = value; }
        }

        public IList<CurveElement> SubCurveElems
        {
            get { return subCurveElems; }
            set { subCurveElems = value; }
        }

        public IList<CurveElementNode> SubElementNodes
        {
            get { return subElementNodes; }
            set { subElementNodes = value; }
        }

        public CurveElementNode PreView
        {
            get { return preView; }
            set { preView = value; }
        }

        public CurveElementNode Next
        {
            get { return next; }
            set { next = value; }
        }

        public int LineCount
        {
            get { return lineCount; }
            set { lineCount = value; }
        }
    }
}
