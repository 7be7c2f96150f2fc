/*
 * Ordered list of points used as a polyline or ring, with enumeration passed straight to the list
 * and lookup of either endpoint by index 0 or 1.
 */
using System.Collections;
using System.Collections.Generic;
using ZalreNor.HYElement;

namespace ZalreNor.Geometry
{
    public class HYMulPointXYZ : HYCoreElement, IEnumerable<HYPointXYZ>
    {
        private List<HYPointXYZ> m_lstPoints;

        public int Size
        {
            get { if (m_lstPoints != null) { return m_lstPoints.Count; } else { return 0; } }
        }

        public HYMulPointXYZ(List<HYPointXYZ> lstInputPoints)
        {
            // The point references are copied into a list of its own, so later changes to the
            // caller's list do not reach it; a null argument gives an empty list.
            m_lstPoints = new List<HYPointXYZ>();
            if (lstInputPoints != null)
                LstPoints.AddRange(lstInputPoints);
        }

        public List<HYPointXYZ> LstPoints { get => m_lstPoints; private set => m_lstPoints = value; }

        public void Append(HYPointXYZ inputPoint)
        {
            if (inputPoint != null)
                LstPoints.Add(inputPoint);
        }

        public bool TryGetEndPoint(int inputEndPointIndex, out HYPointXYZ findPoint)
        {
            findPoint = null;
            // Only 0 (first point) and 1 (last point) are valid; any other index or an empty list
            // returns false, and a one-point list returns that point for both.
            if (!((0 == inputEndPointIndex) || (1 == inputEndPointIndex)) || LstPoints.Count == 0)
                return false;
            if (inputEndPointIndex == 0)
            {
                findPoint = LstPoints[0];
            }
            else
            {
                findPoint = LstPoints[LstPoints.Count - 1];
            }
            return true;
        }

        public IEnumerator<HYPointXYZ> GetEnumerator()
        {
            return LstPoints.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return LstPoints.GetEnumerator();
        }
    }
}
