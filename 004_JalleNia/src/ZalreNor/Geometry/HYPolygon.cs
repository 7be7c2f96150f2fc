/*
 * Polygon made of a shell point list and optional hole lists, whose area, centroid and interior
 * point come from handing it to separate topology helpers.
 */
using System;
using System.Collections.Generic;
using NetTopologySuite.Geometries;

namespace ZalreNor.Geometry
{
    public class HYPolygon
    {
        private HYMulPointXYZ m_shellPoints;
        private List<HYMulPointXYZ> m_lstHolePoints;
        private double? m_area;

        public HYMulPointXYZ ShellPoints { get => m_shellPoints; private set => m_shellPoints = value; }

        public List<HYMulPointXYZ> LstHolPoints { get => m_lstHolePoints; private set => m_lstHolePoints = value; }

        public double? Area
        {
            get
            {
                // The area is computed once and cached, so points appended to the shell afterwards
                // do not change it; if the conversion throws, including when polygon is left null,
                // the area stays null and is retried on the next read.
                if (!m_area.HasValue)
                {
                    TopologyConvertTools.TopologyConvertHelper helper = TopologyConvertTools.TopologyConvertHelper.GetInstance();
                    Polygon polygon = null;
                    try
                    {
                        helper.TryUseHYPolygonToPolygon(this, out polygon, false);
                        m_area = polygon.Area;
                    }
                    catch (Exception)
                    {
                    }
                }
                return m_area;
            }
        }

        public HYPolygon(HYMulPointXYZ inputShell, List<HYMulPointXYZ> inputHoles = null)
        {
            m_shellPoints = null;
            m_lstHolePoints = null;
            m_area = null;
            m_shellPoints = inputShell;
            if (inputHoles != null)
            {
                // Holes are copied into a new list; with no holes the list stays null, so
                // LstHolPoints needs a null check before use.
                m_lstHolePoints = new List<HYMulPointXYZ>();
                m_lstHolePoints.AddRange(inputHoles);
            }
        }

        public bool TryGetCenterPoint(out HYPointXYZ centerPoint)
        {
            centerPoint = null;
            return TopologyCentroidTools.PolygonCentroidHelper.TryGetPolygonCentroid(this, out centerPoint);
        }

        public bool TryGetOneInnerPoint(out HYPointXYZ innerPoint)
        {
            innerPoint = null;
            return TopologyCentroidTools.PolygonCentroidHelper.TryGetPolygonInteriorPoint(this, out innerPoint, 3);
        }
    }
}
