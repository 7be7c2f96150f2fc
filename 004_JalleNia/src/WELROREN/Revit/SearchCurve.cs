/*
 * Builds a tree of CurveElementNode objects from a starting line element and start point,
 * following connected model lines depth first. Each node's chosen continuation goes into Next, and
 * any other lines meeting at its exit end become SubElementNodes, each searched in turn. Every
 * line reached is recorded, so reaching one a second time raises an exception, which the public
 * DoSearch turns into a false result. GetListRoot then returns the root node.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace WELROREN.Revit
{
    /// <summary>
    /// 查找基于族关联的线及线的节点
    /// </summary>
    public class SearchCurve
    {
        /// <summary>
        /// Every element passed to HaveSearchCe so far; kept across calls, so it is not cleared
        /// between searches.
        /// </summary>
        List<Element> ce2Ser;
        Element elem;
        CurveElementNode curveNodeRoot;
        XYZ point;
        double deviation;
        /// <param name="elem">族</param>
        /// <param name="point">起点</param>
        /// <param name="deviation">误差范围 到获取曲线的距离</param>
        public SearchCurve(Element elem, XYZ point, double deviation = 0.03280839895013123)
        {
            ce2Ser = new List<Element>();
            this.elem = null;
            this.curveNodeRoot = null;
            this.point = null;
            this.deviation = 0.03280839895013123;
            this.elem = elem;
            this.point = point;
            this.deviation = deviation;
        }

        /// <summary>
        /// A null element throws to the caller; any exception during the search itself is caught
        /// and reported as false.
        /// </summary>
        public bool DoSearch()
        {
            if (elem == null)
            {
                throw new Exception("没有族传入");
            }
            bool isSucc =false;
            try
            {
                SearchEle();
                isSucc = true;
                return isSucc;
            }
            catch (Exception)
            {
                isSucc = false;
                return isSucc;
            }
        }

        private void SearchEle()
        {
            // The root is built only once, so later calls search from the same root node.
            if(curveNodeRoot == null)
            {
                curveNodeRoot = new CurveElementNode(elem, point, deviation);
            }
            DoSearch(curveNodeRoot);
        }

        private void DoSearch(CurveElementNode cenode)
        {
            // Stops at a dead end: -1 or 0 means no other line meets this node's exit point.
            if (cenode.LineCount <= 0)
            {
                return;
            }
            //检查分线情况
            CurveElement ce = cenode.GetOutCurveElement();
            if (HaveSearchCe(ce))
            {
                throw new Exception($"存在循环：{1}");
            }
            CurveElementNode nextCE = new CurveElementNode(ce, cenode.PointOut, deviation);
            cenode.Next = nextCE;
            nextCE.PreView = cenode;
            DoSearch(nextCE);
            // Only nodes with several neighbours have SubElementNodes allocated, which this guard
            // matches.
            if (cenode.LineCount > 1) 
            {
                foreach (CurveElement onece in cenode.SubCurveElems)
                {
                   
                    // Skips the line already followed as Next.
                    if (onece.Id.IntegerValue.Equals(nextCE.CurveElement.Id.IntegerValue))
                        continue;
                    if (HaveSearchCe(onece))
                    {
                        throw new Exception($"存在循环：{1}");
                    }
                    // Branch nodes start at the shared exit point, so each is oriented away from
                    // this junction.
                    CurveElementNode oncenn=new CurveElementNode(onece, cenode.PointOut, deviation);
                    cenode.SubElementNodes.Add(oncenn);
                }
                // Branch nodes get PreView set but are not placed in any Next link, so the chain
                // walkers never reach them.
                foreach(CurveElementNode ceNode in cenode.SubElementNodes)
                {
                    ceNode.PreView = cenode;
                    DoSearch(ceNode);
                }
            }
        }

        /// <summary>
        /// 判断是否已经计算过
        /// </summary>
        /// <param name="ce"></param>
        /// <returns></returns>
        private bool HaveSearchCe(Element ce)
        {
            foreach(Element onece in ce2Ser)
            {
                if (onece.Id == ce.Id)
                {
                    return true;
                }
            }
            ce2Ser.Add(ce);
            return false;
        }

        public CurveElementNode GetListRoot()
        {
            return curveNodeRoot;
        }
    }
}
