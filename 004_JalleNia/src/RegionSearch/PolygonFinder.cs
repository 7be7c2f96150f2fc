/*
 * Builds closed polygons from line strings and groups those that touch or overlap. TryFindPolygons
 * optionally nodes the lines through LineStringUnion, feeds them to a fresh NTS Polygonizer and
 * keeps the polygon results. It then merges touching or overlapping pairs through TryUnion and
 * sorts the merged set by area, largest first. TryGetConvexHull separately wraps all lines in one
 * collection and takes its hull, and both methods report failure by returning false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Geometries;
using NetTopologySuite.Operation.Polygonize;
using IGeometry = NetTopologySuite.Geometries.Geometry;

namespace RegionSearch
{
    internal class PolygonFinder
    {
        private Polygonizer m_polygonizer;

        public PolygonFinder()
        {
            m_polygonizer = new Polygonizer();
        }

        internal bool TryFindPolygons(List<LineString> lstLines, out List<Polygon> lstAllPolygons, out List<Polygon> lstMergedPolygons, bool ifUnionLines = false)
        {
            lstAllPolygons = new List<Polygon>();
            lstMergedPolygons = new List<Polygon>();
            try
            {
                // A new polygonizer per call keeps lines added in an earlier call out of this
                // result, since a polygonizer accumulates every geometry added to it.
                m_polygonizer = new Polygonizer();

                List<IGeometry> lstGeometries = new List<IGeometry>();
                // Polygonizer closes rings only where lines are noded, so unioning first splits
                // lines at their crossings; without it, lines that cross without sharing endpoints
                // form no polygon.
                lstLines = ifUnionLines ? LineTools.LineStringUnion.UnionLines(lstLines, false) : lstLines;
                foreach (LineString line in lstLines)
                {
                    lstGeometries.Add(line);
                }
                m_polygonizer.Add(lstGeometries);

                // 过滤polygon
                lstAllPolygons = m_polygonizer.GetPolygons()
                             .Where(n => n != null && n is Polygon)
                             .Select(n => n as Polygon)
                             .ToList();

                // 合并相交/相切的多边形，按面积从大到小排序
                lstMergedPolygons = MergeIntersectingPolygons(lstAllPolygons);
                // Negating the area sorts descending: areas 2, 5 and 3 come out as 5, 3, 2.
                lstMergedPolygons = lstMergedPolygons.OrderBy(k => -k.Area).ToList();
                return true;
            }
            catch (Exception)
            {
                lstAllPolygons = new List<Polygon>();
                return false;
            }
        }

        internal bool TryGetConvexHull(List<LineString> lstLines, out Polygon hull)
        {
            try
            {
                List<IGeometry> lstGeometries = new List<IGeometry>();
                foreach (LineString line in lstLines)
                {
                    lstGeometries.Add(line);
                }
                GeometryCollection collection = new GeometryCollection(lstGeometries.ToArray());
                // The hull is a polygon only when the points span an area; collinear or
                // single-point input gives a line or point, the cast yields null and the method
                // returns false.
                hull = collection.ConvexHull() as Polygon;
                return null != (IGeometry)hull;
            }
            catch (Exception)
            {
                hull = null;
                return false;
            }
        }

        private List<Polygon> MergeIntersectingPolygons(List<Polygon> lstInput)
        {
            List<Polygon> lstResult = new List<Polygon>();

            // 相交/相切
            List<Polygon> lstWork = new List<Polygon>();
            lstWork.AddRange(lstInput);
            Polygon merged = null;
            lstResult.AddRange(lstInput);
            // After a merge both polygons leave the work list and their union is appended, so it
            // can merge again later; i-- cancels the loop increment so the polygon that shifted
            // into slot i is tested next. With A, B, C where A touches B, work becomes C, AB, and
            // C is then compared with AB.
            for (int i = 0; i < lstWork.Count; i++)
            {
                merged = null;
                for (int j = i + 1; j < lstWork.Count; j++)
                {
                    merged = TryUnion(lstWork[i], lstWork[j]);
                    if (null != (IGeometry)merged)
                    {
                        RemoveIfContains(ref lstResult, lstWork[i]);
                        RemoveIfContains(ref lstResult, lstWork[j]);
                        lstWork.RemoveAt(i);
                        j--;
                        lstWork.RemoveAt(j);
                        i--;
                        j--;
                        lstWork.Add(merged);
                        lstResult.Add(merged);
                        break;
                    }
                }
            }
            return lstResult;
        }

        private void RemoveIfContains(ref List<Polygon> lstPolygons, Polygon polygon)
        {
            if (lstPolygons.Contains(polygon))
            {
                lstPolygons.Remove(polygon);
            }
        }

        private Polygon TryUnion(Polygon first, Polygon second)
        {
            Polygon result = null;

            IntersectionMatrix matrix = null;
            // Pairs whose relate call fails or that are disjoint are not merged; pairs that only
            // touch still go on to the union.
            if (!ZalreNor.TopologySuite.BaseRelateOperater.TryRelateGeometry(first, second, out matrix) || matrix.IsDisjoint())
            {
                return null;
            }
            IGeometry unionGeometry = null;
            // A union that is not a single Polygon, such as a MultiPolygon, counts as no merge and
            // leaves both inputs separate.
            if (!ZalreNor.TopologySuite.BaseBooleanOperater.TryOverlayGeometry(first, second, ZalreNor.TopologySuite.BooleanOperatorKindEnum.Union, out unionGeometry) || null == unionGeometry || !(unionGeometry is Polygon))
            {
                return null;
            }
            result = unionGeometry as Polygon;
            return result;
        }
    }
}
