/*
 * Wraps one cable tray or conduit element so other code can ask geometric questions about it and
 * edit it. Construction reads the element's End-type connectors into a start/end pair and its
 * Curve-type connectors into a tap list. Nearly every query then measures against those two cached
 * end positions, with a 0.0001 tolerance. Methods that take another element build a temporary
 * second wrapper for it and compare the two sets of ends. CheckPipingsPosition combines these
 * tests into numeric relation codes. Editing methods (Combine, the parameter copiers) open
 * SubTransactions, so the caller must already have a Transaction open, and Combine reloads the
 * cached connectors through SetCableTray after it moves the location curve.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using JalleNia.CloudFamily.Utils.MepCurveHelp;

namespace Model
{
    /// <summary>
    /// Generic wrapper over one element of any CableTrayConduitBase type. Instances are cheap, and
    /// many methods create one as a temporary view of "the other" element.
    /// </summary>
    public class CableTrayExtend<T> where T : CableTrayConduitBase
    {
        /// <summary>
        /// The wrapped element; only SetCableTray replaces it, and SetCableTray also reloads the
        /// connector fields.
        /// </summary>
        private T cableTray;
        /// <summary>
        /// First End-type connector met while iterating the element's connector set, so "start"
        /// follows iteration order, not the direction of the location curve.
        /// </summary>
        private HYConnector startConnector;
        /// <summary>
        /// Second End-type connector found; together with startConnector it forms the reference
        /// segment for every point-on-line test.
        /// </summary>
        private HYConnector endConnector;
        /// <summary>
        /// Set to false in both constructors and not changed anywhere else in this class; exposed
        /// through IsSeparate.
        /// </summary>
        private bool isSeparate;
        /// <summary>
        /// Optional reference point near the element, used by GetAppropriateConnector(XYZ) to
        /// choose a side and by GetGlobalEdge to find a solid edge; null unless supplied to the
        /// constructor or through GlobalPoint.
        /// </summary>
        private XYZ globalPoint;
        /// <summary>
        /// Curve-type connectors lying along the body rather than at an end; ConnectTakeoffPiping
        /// walks them as tap positions.
        /// </summary>
        private IList<Connector> otherConnectors;
        /// <summary>
        /// Snapshot of the start position taken in GetConnectors; its setter lets callers change it
        /// independently of the connector, and Rotate90 uses it as one end of its axis.
        /// </summary>
        private XYZ startXYZ;
        /// <summary>
        /// Snapshot of the end position, with the same rules as startXYZ.
        /// </summary>
        private XYZ endXYZ;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CableTrayExtend(T cableTray)
        {
            this.cableTray = null;
            startConnector = null;
            endConnector = null;
            globalPoint = null;
            otherConnectors = null;
            startXYZ = null;
            endXYZ = null;
            this.cableTray = cableTray;
            isSeparate = false;

            // Connectors are read immediately, so construction throws ArgumentOutOfRangeException
            // when the element has fewer than two End connectors.
            GetConnectors(cableTray);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CableTrayExtend(T cableTray, XYZ globalPoint)
        {
            this.cableTray = null;
            startConnector = null;
            endConnector = null;
            this.globalPoint = null;
            otherConnectors = null;
            startXYZ = null;
            endXYZ = null;
            this.cableTray = cableTray;
            isSeparate = false;
            // With globalPoint kept, GetAppropriateConnector(XYZ) uses its side test instead of
            // plain nearest-end selection.
            this.globalPoint = globalPoint;

            GetConnectors(cableTray);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetConnectors(T cableTray)
        {
            // Recreated on every call so that a reload through SetCableTray does not keep taps
            // from the old geometry.
            otherConnectors = new List<Connector>();
            IList<HYConnector> consList = new List<HYConnector>();
            ConnectorSetIterator connectorSetIter = cableTray.ConnectorManager.Connectors.ForwardIterator();
            while (connectorSetIter.MoveNext())
            {
                Connector item = connectorSetIter.Current as Connector;
                // Only End and Curve connectors are kept; connectors of any other type are
                // ignored.
                if (ConnectorType.End == item.ConnectorType)
                {
                    consList.Add(new HYConnector(item));
                }
                else if (ConnectorType.Curve == item.ConnectorType)
                {
                    otherConnectors.Add(item);
                }
            }

            // The first two End connectors in iteration order are used; a third would be ignored.
            startConnector = consList.ElementAt(0);
            endConnector = consList.ElementAt(1);
            // The positions are copied into the settable StartXYZ/EndXYZ fields; later movement of
            // the element shows up here only after GetConnectors runs again.
            startXYZ = startConnector.XYZ;
            endXYZ = endConnector.XYZ;
        }

        /// <summary>
        /// 得到与外界点的垂直投影点
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public XYZ GetProject(XYZ point, bool unBound)
        {
            // A PipeExtend is built from the two end positions and made unbound before projecting,
            // so the result may fall beyond either end.
            var pipeE = new PipeExtend(startConnector.XYZ, endConnector.XYZ);
            pipeE.MakeUnBound();
           return pipeE.GetProject(point);
        }

        /// <summary>
        /// 得到一点到直线的垂足
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public XYZ GetLineProject(XYZ point)
        {
            // Same computation as GetProject(XYZ, bool); unlike GetProject(XYZ) at the bottom of
            // the class, the line is made unbound first.
            var pipeE = new PipeExtend(startConnector.XYZ, endConnector.XYZ);
            pipeE.MakeUnBound();
            return pipeE.GetProject(point);
        }

        /// <summary>
        /// 得到离交点最近的管道链接件
        /// </summary>
        /// <param name="xyzIntersection">交点</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Connector GetCloseConnector(XYZ xyzIntersection)
        {
            Connector connector = null;
            // Ties go to the end connector because the comparison is strict. Example: ends (0,0,0)
            // and (10,0,0), point (5,0,0): 5 < 5 is false, so the end connector is returned.
            connector = DistanceTwoXYZ(xyzIntersection, startConnector.XYZ) < 
                DistanceTwoXYZ(xyzIntersection, endConnector.XYZ) ? startConnector.Connector : endConnector.Connector;
            return connector;
        }

        /// <summary>
        /// 两点的直线距离
        /// </summary>
        /// <param name="xyz1"></param>
        /// <param name="xyz2"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double DistanceTwoXYZ(XYZ xyz1, XYZ xyz2)
        {
            // Straight-line distance in the model's internal units.
            return xyz1.DistanceTo(xyz2);
        }

        /// <summary>
        /// 得到合适的管道链接件
        /// </summary>
        /// <param name="xyzIntersection">交点</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Connector GetAppropriateConnector(XYZ xyzIntersection)
        {
            Connector connector = null;
            // The extension test runs first, and it also accepts points exactly at either end, so
            // an intersection on an endpoint always takes this nearest-end branch.
            if (IsPointOnCableTrayCurveExtension(xyzIntersection))
            {
                // On the extension, the nearer end is the one facing the point. Ends (0,0,0) and
                // (10,0,0) with point (12,0,0) give distances 12 and 2, so the end connector is
                // returned.
                connector = xyzIntersection.DistanceTo(startConnector.XYZ) < 
                    xyzIntersection.DistanceTo(endConnector.XYZ) ? startConnector.Connector : endConnector.Connector;
                return connector;
            }
            // Reached only for points strictly inside the segment, because the ends were already
            // handled above.
            if (IsPointOnCableTrayCurve(xyzIntersection))
            {
                if (globalPoint != null)
                {
                    // distance1 is how far globalPoint is from lying on the stretch between the
                    // point and the start; it is zero when globalPoint lies on that stretch.
                    // distance2 measures the same toward the end.
                    double distance1 = Math.Abs(globalPoint.DistanceTo(xyzIntersection) + globalPoint.DistanceTo(startConnector.XYZ) 
                        - xyzIntersection.DistanceTo(startConnector.XYZ));
                    double distance2 = Math.Abs(globalPoint.DistanceTo(xyzIntersection) + globalPoint.DistanceTo(endConnector.XYZ) 
                        - xyzIntersection.DistanceTo(endConnector.XYZ));
                    // Picks the end on the side away from globalPoint. Trace: ends (0,0,0) and
                    // (10,0,0), point (4,0,0), globalPoint (7,0,0): distance1 = |3+7-4| = 6 and
                    // distance2 = |3+3-6| = 0, so the start connector is returned.
                    connector = distance1 > distance2 ? startConnector.Connector : endConnector.Connector;
                }
                else
                {
                    // Without globalPoint, the nearer end wins, and ties go to the end connector.
                    connector = xyzIntersection.DistanceTo(startConnector.XYZ) < xyzIntersection.DistanceTo(endConnector.XYZ) 
                        ? startConnector.Connector : endConnector.Connector;
                }
            }
            // Null when the point lies neither on the segment nor on its extension within 0.0001.
            return connector;
        }

        /// <summary>
        /// 得到当前CableTray链接件中与另一CableTray链接件最近的链接件集合
        /// </summary>
        /// <param name="otherCableTray"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<Connector> GetAppropriateConnector(T otherCableTray)
        {
            // Always filled with exactly two connectors: one of this element's ends first, then
            // one of the other element's.
            IList<Connector> connectors = new List<Connector>();
            // A temporary wrapper lets the other element's ends be read the same way as this
            // one's.
            CableTrayExtend<T> CableTrayExtend = new CableTrayExtend<T>(otherCableTray);
            // First picks the other element's end nearer to this start, then this element's end
            // nearer to that chosen end. Trace: this (0,0,0)-(10,0,0) and other (12,0,0)-(20,0,0):
            // 12 < 20 selects the other start, and 12 vs 2 selects this end, giving [this end,
            // other start].
            if (startConnector.XYZ.DistanceTo(CableTrayExtend.CustomConnectorStart.XYZ) < startConnector.XYZ.DistanceTo(CableTrayExtend.CustomConnectorEnd.XYZ))
            {
                if (startConnector.XYZ.DistanceTo(CableTrayExtend.CustomConnectorStart.XYZ) < endConnector.XYZ.DistanceTo(CableTrayExtend.CustomConnectorStart.XYZ))
                {
                    connectors.Add(startConnector.Connector);
                    connectors.Add(CableTrayExtend.CustomConnectorStart.Connector);
                }
                else
                {
                    connectors.Add(endConnector.Connector);
                    connectors.Add(CableTrayExtend.CustomConnectorStart.Connector);
                }
            }
            else
            {
                if (startConnector.XYZ.DistanceTo(CableTrayExtend.CustomConnectorEnd.XYZ) < endConnector.XYZ.DistanceTo(CableTrayExtend.CustomConnectorEnd.XYZ))
                {
                    connectors.Add(startConnector.Connector);
                    connectors.Add(CableTrayExtend.CustomConnectorEnd.Connector);
                }
                else
                {
                    connectors.Add(endConnector.Connector);
                    connectors.Add(CableTrayExtend.CustomConnectorEnd.Connector);
                }
            }
            return connectors;
        }

        /// <summary>
        /// 判断点是否在管道的轴曲线上
        /// </summary>
        /// <param name="xyz"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsPointOnDuctCurve(XYZ xyz)
        {
            bool isOn = false;
            // The point counts as on the segment when its distances to both ends add up to the
            // segment length within 0.0001; this is the same test as IsPointOnCableTrayCurve(XYZ).
            if (Math.Abs(xyz.DistanceTo(startConnector.XYZ) + xyz.DistanceTo(endConnector.XYZ) - startConnector.XYZ.DistanceTo(endConnector.XYZ)) < 0.0001)
            {
                isOn = true;
            }
            return isOn;
        }

        /// <summary>
        /// 判断cableTray是否在线上
        /// </summary>
        /// <param name="otherCableTray"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsCableTrayOnLine(T otherCableTray)
        {
            bool isOn = false;
            // The other element counts as on the line when both its ends pass
            // IsPointOnCableTrayLine, that is, when it is collinear with this one, whether or not
            // the two overlap.
            CableTrayExtend<T> CableTrayExtend = new CableTrayExtend<T>(otherCableTray);
            if (IsPointOnCableTrayLine(CableTrayExtend.CustomConnectorStart.XYZ) && IsPointOnCableTrayLine(CableTrayExtend.CustomConnectorEnd.XYZ))
            {
                isOn = true;
            }
            return isOn;
        }

        /// <summary>
        /// 判断点是否在线上
        /// </summary>
        /// <param name="xyz"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsPointOnCableTrayLine(XYZ xyz)
        {
            bool isOn = false;
            // Segment or extension: together the two tests cover the whole infinite line through
            // the two ends.
            if (IsPointOnCableTrayCurve(xyz) || IsPointOnCableTrayCurveExtension(xyz))
            {
                isOn = true;
            }
            return isOn;
        }

        /// <summary>
        /// 判断点是否在直线的延长线上
        /// </summary>
        /// <param name="xyz"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsPointOnCableTrayCurveExtension(XYZ xyz)
        {
            bool isOn = false;
            // Beyond an end, the distances to the two ends differ by exactly the segment length.
            // With ends (0,0,0) and (10,0,0): point (12,0,0) gives |12-2| = 10 and is accepted;
            // point (4,0,0) gives |4-6| = 2 and is rejected; the ends themselves give 10 and are
            // accepted.
            if (Math.Abs(Math.Abs(xyz.DistanceTo(startConnector.XYZ) - xyz.DistanceTo(endConnector.XYZ)) -
                startConnector.XYZ.DistanceTo(endConnector.XYZ)) < 0.0001)
            {
                isOn = true;
            }
            return isOn;
        }

        /// <summary>
        /// 判断点是否在管道的轴曲线上
        /// </summary>
        /// <param name="xyz"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsPointOnCableTrayCurve(XYZ xyz)
        {
            bool isOn = false;
            // Triangle test: distances to the ends sum to the segment length only on the segment.
            // On (0,0,0)-(10,0,0), point (4,0,0) gives 4+6-10 = 0 and is accepted, while (4,3,0)
            // gives 5+6.708-10 = 1.708 and is rejected. The ends themselves pass.
            if (Math.Abs(xyz.DistanceTo(startConnector.XYZ) + xyz.DistanceTo(endConnector.XYZ) -
                startConnector.XYZ.DistanceTo(endConnector.XYZ)) < 0.0001)
            {
                isOn = true;
            }
            return isOn;
        }

        /// <summary>
        /// 判断点是否在管道的轴曲线上
        /// </summary>
        /// <param name="xyz"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsPointOnCableTrayCurve(XYZ xyz, double deviation)
        {
            bool isOn = false;
            if (Math.Abs(xyz.DistanceTo(startConnector.XYZ) + xyz.DistanceTo(endConnector.XYZ) - startConnector.XYZ.DistanceTo(endConnector.XYZ)) < 0.0001)
            {
                // This overload also rejects points within deviation of either end, using strict
                // >. With deviation 1 on the segment above, (0.5,0,0) fails and (4,0,0) passes;
                // with deviation 0 only the exact ends are rejected.
                if (xyz.DistanceTo(startConnector.XYZ) > deviation && xyz.DistanceTo(endConnector.XYZ) > deviation)
                {
                    isOn = true;
                }
            }
            return isOn;
        }

        /// <summary>
        /// 两个直线是否存在交点
        /// </summary>
        /// <param name="cableTrayOther"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsIntersection(T cableTrayOther)
        {
            bool isIntersection = false;
            // Relies on IntersectionPoint, so two infinite lines that cross anywhere count, not
            // only lines whose physical segments cross.
            if (IntersectionPoint(cableTrayOther) != null)
            {
                isIntersection = true;
            }
            return isIntersection;
        }

        /// <summary>
        ///  获得两个管路是否有相交点
        /// </summary>
        /// <param name="otherCableTray"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public XYZ IntersectionPoint(T cableTrayOther)
        {
            XYZ insectionPoint = null;
            // Reads the location curves rather than the cached connectors, so the result reflects
            // the elements' current geometry.
            LocationCurve curve1 = cableTray.Location as LocationCurve;
            LocationCurve curve2 = cableTrayOther.Location as LocationCurve;
            IntersectionResultArray intersectionResults = new IntersectionResultArray();
            SetComparisonResult result;
            // Only the end points are kept, so a curved location is treated as its chord.
            Curve cableLine = Line.CreateBound(curve1.Curve.GetEndPoint(0), curve1.Curve.GetEndPoint(1));
            Curve cableTrayLine = Line.CreateBound(curve2.Curve.GetEndPoint(0), curve2.Curve.GetEndPoint(1));
            // Both lines are made unbound, so the intersection may lie outside both elements;
            // callers test containment themselves.
            cableLine.MakeUnbound();
            cableTrayLine.MakeUnbound();
            result = cableLine.Intersect(cableTrayLine, out intersectionResults);
            // Disjoint covers parallel non-coincident lines and skew lines, which return null;
            // otherwise only the first result point is read.
            if (SetComparisonResult.Disjoint != result)
            {
                if (intersectionResults != null && !intersectionResults.IsEmpty)
                {
                    insectionPoint = intersectionResults[0].XYZPoint;
                }
            }
            return insectionPoint;
        }

        /// <summary>
        /// 得到距离某点较远的连接件
        /// </summary>
        /// <param name="xyz"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Connector GetDistanceConnector(XYZ xyz)
        {
            Connector connector = null;
            // CustomConnectorEnd is the endConnector field, so this returns whichever end is
            // farther from xyz, with ties going to the end connector.
            connector = startConnector.XYZ.DistanceTo(xyz) > CustomConnectorEnd.XYZ.DistanceTo(xyz) ? 
                startConnector.Connector : CustomConnectorEnd.Connector;
            return connector;
        }

        /// <summary>
        /// Setting this changes the later results of GetAppropriateConnector(XYZ) and
        /// GetGlobalEdge.
        /// </summary>
        public XYZ GlobalPoint
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => globalPoint;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                globalPoint = value;
            }
        }
        public HYConnector CustomConnectorStart
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => startConnector;
        }
        public HYConnector CustomConnectorEnd
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => endConnector;
        }
        public bool IsSeparate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => isSeparate;
        }
        /// <summary>
        /// The setters change only the cached positions that Rotate90 uses; connector-based methods
        /// keep reading startConnector and endConnector.
        /// </summary>
        public XYZ StartXYZ
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => startXYZ;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                startXYZ = value;
            }
        }
        public XYZ EndXYZ
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => endXYZ;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                endXYZ = value;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetCableTray(T cableTray)
        {
            // Reloads both end connectors, the taps and StartXYZ/EndXYZ. Combine calls this after
            // moving the location curve and regenerating, so that later lookups match the new
            // ends.
            this.cableTray = cableTray;
            GetConnectors(this.cableTray);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConnectNewPipe(T cableTray)
        {
            // Expects cableTray to be an element that shares an end position with this one; at
            // most one existing connection is moved onto it.
            ConnectorSetIterator connectorSetIter = cableTray.ConnectorManager.Connectors.ForwardIterator();
            Connector connector1 = null;
            while (connectorSetIter.MoveNext())
            {
                Connector item = connectorSetIter.Current as Connector;
                if (item != null)
                {
                    // Matching is by position: the new element's connector sitting where this
                    // start was takes over whatever that start was joined to.
                    if (item.Origin.IsAlmostEqualTo(startConnector.XYZ))
                    {
                        connector1 = GetRelationConnector(startConnector.Connector);
                        if (connector1 != null)
                        {
                            // The disconnect comes first, so the neighbouring connector is free
                            // before it is attached to the new element.
                            startConnector.Connector.DisconnectFrom(connector1);
                            item.ConnectTo(connector1);
                            // The break stops after the first transferred connection, so only one
                            // end is moved even if both ends match.
                            break;
                        }
                    }
                    else if (item.Origin.IsAlmostEqualTo(endConnector.XYZ))
                    {
                        connector1 = GetRelationConnector(endConnector.Connector);
                        if (connector1 != null)
                        {
                            endConnector.Connector.DisconnectFrom(connector1);
                            item.ConnectTo(connector1);
                            break;
                        }
                    }
                }
            }
            // Afterwards, tap fittings that lie on the new element are reattached to it.
            ConnectTakeoffPiping(cableTray);
        }

        /// <summary>
        /// 判断管路是否在线上
        /// </summary>
        /// <param name="otherPiping"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsPipingOnLine(T otherPiping)
        {
            bool isOn = false;
            // Reads the other element's end positions from Connector.Origin rather than
            // HYConnector.XYZ; otherwise the test matches IsCableTrayOnLine.
            CableTrayExtend<T> CableTrayExtend = new CableTrayExtend<T>(otherPiping);
            if (IsPointOnCableTrayLine(CableTrayExtend.CustomConnectorStart.Connector.Origin) && IsPointOnCableTrayLine(CableTrayExtend.CustomConnectorEnd.Connector.Origin))
            {
                isOn = true;
            }
            return isOn;
        }

        /// <summary>
        /// Return codes: 10 for collinear elements; 11 or 21 for parallel elements, depending on
        /// whether they share a plan line; 12, 13 and 14 when the infinite lines meet, graded by
        /// how many segments contain the meeting point away from their ends; 22, 23 and 24 for the
        /// same grading on non-meeting pairs; 0 when none of these applies.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int CheckPipingsPosition(T otherPiping)
        {
            int result = 0;
            CableTrayExtend<T> CableTrayExtend = new CableTrayExtend<T>(otherPiping);
            // Computed before the branches because only the "lines meet" branch uses it; it is
            // null for parallel or skew pairs.
            var intersectionPoint = IntersectionPoint(CableTrayExtend.CableTray);
            // Used as the end margin in the containment tests. It stays 0 for any other element
            // kind, and then only the exact end points are excluded.
            double diameter = 0;
            if (this.cableTray is Conduit)
            {
                if (CableTray.get_Parameter(BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM) != null)
                {
                    diameter = CableTray.Diameter;
                }
            }
            else if (this.cableTray is Autodesk.Revit.DB.Electrical.CableTray)
            {
                // Cable trays have no diameter, so the mean of width and height is used instead:
                // width 0.5 and height 0.25 give 0.375.
                diameter = (CableTray.Width + CableTray.Height) / 2;
            }

            // Order matters: collinear pairs are also parallel, so this test must come before
            // IsParallel.
            if (IsPipingOnLine(CableTrayExtend.CableTray))
            {
                result = 10;
            }
            else if (IsParallel(CableTrayExtend.CableTray))
            {
                // Both elements are horizontal and at the same height, so they are parallel within
                // one horizontal plane, giving code 11.
                if (Math.Abs(CustomConnectorStart.Connector.Origin.Z - CustomConnectorEnd.Connector.Origin.Z) < 0.0001
                    && Math.Abs(CableTrayExtend.CustomConnectorStart.Connector.Origin.Z - CableTrayExtend.CustomConnectorEnd.Connector.Origin.Z) < 0.0001
                    && Math.Abs(CustomConnectorStart.Connector.Origin.Z - CableTrayExtend.CustomConnectorEnd.Connector.Origin.Z) < 0.0001)
                {
                    result = 11;
                }
                else
                {
                    // A null plan projection means that element's ends share X and Y, i.e. it is
                    // vertical; such pairs get 21.
                    if (this.GetXYProject() == null || CableTrayExtend.GetXYProject() == null)
                    {
                        if (AreParallelNotOnSameLine(CableTrayExtend) == 0)
                        {
                            result = 21;
                        }
                        else
                        {
                            result = 21;
                        }
                    }
                    else
                    {
                        // Otherwise the result is 11 when the plan projections lie on one line
                        // (one element directly above the other) and 21 when they do not.
                        if (GetXYProject().IsLineOnLine(CableTrayExtend.GetXYProject().Line))
                        {
                            result = 11;
                        }
                        else
                        {
                            result = 21;
                        }
                    }
                }
            }
            else if (intersectionPoint != null)//  in same plan
            {
                // 14 when both segments contain the intersection with more than diameter to spare
                // from their ends, 13 when only one does, and 12 when neither does.
                if (IsPointOnCableTrayCurve(intersectionPoint, diameter) && CableTrayExtend.IsPointOnCableTrayCurve(intersectionPoint, diameter))
                {
                    result = 14;
                }
                else if (IsPointOnCableTrayCurve(intersectionPoint, diameter) || CableTrayExtend.IsPointOnCableTrayCurve(intersectionPoint, diameter))
                {
                    result = 13;
                }
                else
                {
                    result = 12;
                }
            }
            else
            {
                // For non-parallel lines that do not meet, each side looks for a common point.
                // Both searches must succeed, or the result stays 0.
                XYZ xyzIntersection = GetDefferentPlaneInstersection(CableTrayExtend.CableTray);
                XYZ xyzIntersection1 = CableTrayExtend.GetDefferentPlaneInstersection(CableTray);
                if (xyzIntersection != null && xyzIntersection1 != null)
                {
                    // Same 24/23/22 grading, with each point checked against the element on whose
                    // line it was found.
                    if (IsPointOnCableTrayCurve(xyzIntersection, diameter) && CableTrayExtend.IsPointOnCableTrayCurve(xyzIntersection1, diameter))
                    {
                        result = 24;
                    }
                    else if (IsPointOnCableTrayCurve(xyzIntersection, diameter) || CableTrayExtend.IsPointOnCableTrayCurve(xyzIntersection1, diameter))
                    {
                        result = 23;
                    }
                    else
                    {
                        result = 22;
                    }
                }
            }
            return result;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public XYZ GetDefferentPlaneInstersection(T otherPiping)
        {
            XYZ intersection = null;
            CableTrayExtend<T> CableTrayExtend = new CableTrayExtend<T>(otherPiping);
            // Projects both ends of the other element onto this element's line, made unbound.
            XYZ projXYZ = GetProject(CableTrayExtend.CustomConnectorStart.Connector.Origin, true);
            XYZ projXYZ1 = GetProject(CableTrayExtend.CustomConnectorEnd.Connector.Origin, true);
            // Equal projections mean that moving along the other element does not move the foot
            // point on this line. That shared foot point is returned, except for parallel pairs.
            if (projXYZ.IsAlmostEqualTo(projXYZ1) && !IsParallel(otherPiping))
            {
                intersection = projXYZ;
            }
            return intersection;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public PipeExtend GetXYProject()
        {
            // Drops Z from both connector origins to get the element's plan line.
            XYZ xyz1 = new XYZ(CustomConnectorStart.Connector.Origin.X, CustomConnectorStart.Connector.Origin.Y, 0);
            XYZ xyz2 = new XYZ(CustomConnectorEnd.Connector.Origin.X, CustomConnectorEnd.Connector.Origin.Y, 0);
            PipeExtend pipeXY = null;
            // Null when the ends share X and Y, e.g. (1,2,0) and (1,2,5), so callers must check
            // before using the result.
            if (!xyz1.IsAlmostEqualTo(xyz2))
            {
                pipeXY = new PipeExtend(xyz1, xyz2);
            }
            return pipeXY;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int AreParallelNotOnSameLine(CableTrayExtend<T> CableTrayExtend)
        {
            int result = 0;
            double z = 0;
            double sortZ = 0;
            double z1 = 0;
            double sortZ1 = 0;
            // Sorts each element's end heights into a low value (sortZ or sortZ1) and a high value
            // (z or z1).
            if (CustomConnectorStart.Connector.Origin.Z > CustomConnectorEnd.Connector.Origin.Z)
            {
                sortZ = CustomConnectorEnd.Connector.Origin.Z;
                z = CustomConnectorStart.Connector.Origin.Z;
            }
            else
            {
                z = CustomConnectorEnd.Connector.Origin.Z;
                sortZ = CustomConnectorStart.Connector.Origin.Z;
            }
            if (CableTrayExtend.CustomConnectorStart.Connector.Origin.Z > CableTrayExtend.CustomConnectorEnd.Connector.Origin.Z)
            {
                sortZ1 = CableTrayExtend.CustomConnectorEnd.Connector.Origin.Z;
                z1 = CableTrayExtend.CustomConnectorStart.Connector.Origin.Z;
            }
            else
            {
                z1 = CableTrayExtend.CustomConnectorEnd.Connector.Origin.Z;
                sortZ1 = CableTrayExtend.CustomConnectorStart.Connector.Origin.Z;
            }
            // Returns 0 when the two height ranges do not overlap and 1 when they do. Example:
            // this at Z 0..3 and other at 4..6: z = 3 < sortZ1 = 4, so the result is 0.
            if (sortZ > z1)
            {
                result = 0;
            }
            else if (z < sortZ1)
            {
                result = 0;
            }
            else
            {
                result = 1;
            }
            return result;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConnectTakeoffPiping(T cableTray)
        {
            Document doc = cableTray.Document;
            // A wrapper over the target element, used only to test whether each tap position lies
            // on it.
            CableTrayExtend<T> CableTrayExtend = new CableTrayExtend<T>(cableTray);
            // Each Curve connector of this element, as read by the last GetConnectors call, is a
            // candidate tap.
            foreach (Connector pTConnector in otherConnectors)
            {
                // Taps outside the target element's segment are skipped.
                if (!CableTrayExtend.IsPointOnCableTrayCurve(pTConnector.Origin))
                    continue;
                // Any exception for one tap is caught and that tap is left as it is, so the loop
                // goes on to the next one.
                try
                {
                    // Reaches through the fitting at the tap to the connector of whatever is
                    // attached on its far side.
                    Connector oppconnector = AntiConnector(pTConnector);
                    if (oppconnector != null)
                    {
                        // Creates a takeoff on cableTray joined to that far connector, then gives
                        // it the old fitting's type and copies the old fitting's parameters onto
                        // it.
                        FamilyInstance takeoff = doc.Create.NewTakeoffFitting(oppconnector, cableTray);
                        takeoff.Symbol = (GetRelationConnector(pTConnector).Owner as FamilyInstance).Symbol;
                        FamilyInstanceParameterConvert(GetRelationConnector(pTConnector).Owner as FamilyInstance, takeoff, doc);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// 获取Connector的对立Connecotr
        /// </summary>
        /// <param name="con"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Connector AntiConnector(Connector con)
        {
            Connector connector = null;
            // con must be joined to another element; if it is not, relationConnector is null and
            // reading Owner throws NullReferenceException.
            Connector relationConnector = GetRelationConnector(con);
            Element owner = relationConnector.Owner;
            if (owner is FamilyInstance)
            {
                FamilyInstance familyInstance = owner as FamilyInstance;
                // Walks the fitting's own connectors to find one at a different position from the
                // joined one, i.e. its other side.
                ConnectorSetIterator connIter = familyInstance.MEPModel.ConnectorManager.Connectors.ForwardIterator();
                while (connIter.MoveNext())
                {
                    Connector connector1 = connIter.Current as Connector;
                    if (connector1 != null && connector1.Owner.UniqueId == relationConnector.Owner.UniqueId && !connector1.Origin.IsAlmostEqualTo(relationConnector.Origin))
                    {
                        // Returns what that other side is connected to, or null if it is free.
                        // Only the first such connector is tried.
                        connector = GetRelationConnector(connector1);
                        break;
                    }
                }
            }
            return connector;
        }
        /// <summary>
        /// 得到连接件关联的连接件
        /// </summary>
        /// <param name="con"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Connector GetRelationConnector(Connector con)
        {
            Connector connector = null;
            // An unconnected connector gives null without its references being examined.
            if (con.IsConnected)
            {
                ConnectorSet connectors = con.AllRefs;
                ConnectorSetIterator connectorSetIter = connectors.ForwardIterator();
                while (connectorSetIter.MoveNext())
                {
                    Connector item = connectorSetIter.Current as Connector;
                    // References owned by the same element as con are skipped, so only a
                    // neighbour's connector can be returned.
                    if (item != null && item.Owner.UniqueId != con.Owner.UniqueId)
                    {
                        // Only End, Curve and BlankEnd connectors qualify, and the first one found
                        // is returned.
                        if (item.ConnectorType == ConnectorType.End || item.ConnectorType == ConnectorType.Curve || item.ConnectorType == ConnectorType.BlankEnd)
                        {
                            connector = item;
                            break;
                        }
                    }
                }
            }
            return connector;
        }

        /// <summary>
        /// 转换参数
        /// </summary>
        /// <param name="sourceCableTray"></param>
        /// <param name="newCableTray"></param>
        /// <param name="document"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ParameterConvert(CableTray sourceCableTray, CableTray newCableTray, Document document)
        {
            // A SubTransaction needs a Transaction already open on document, which the caller must
            // provide.
            SubTransaction subTransaction = new SubTransaction(document);
            subTransaction.Start();
            // Copies each writable parameter of the new tray from the source by matching
            // Definition. This assumes the source has every definition the new tray has.
            foreach (Parameter item in newCableTray.Parameters)
            {
                switch (item.StorageType)
                {
                    case StorageType.Double:
                        if (item.IsReadOnly == false)
                        {
                            // The length parameter, under either of its two names, is not copied,
                            // so the new tray keeps its own length.
                            if (item.Definition.Name == "长度" || item.Definition.Name == "Length")
                                continue;
                            item.Set(sourceCableTray.get_Parameter(item.Definition).AsDouble());
                        }
                        break;
                    case StorageType.ElementId:
                        if (item.IsReadOnly == false)
                            item.Set(sourceCableTray.get_Parameter(item.Definition).AsElementId());
                        break;
                    case StorageType.Integer:
                        if (item.IsReadOnly == false)
                            item.Set(sourceCableTray.get_Parameter(item.Definition).AsInteger());
                        break;
                    case StorageType.String:
                        // String values are copied only for shared parameters.
                        if (item.IsReadOnly == false && item.IsShared)
                            item.Set(sourceCableTray.get_Parameter(item.Definition).AsString());
                        break;
                }
            }
            CableTrayExtend<CableTray> cableTrayCommon1 = new CableTrayExtend<CableTray>(newCableTray);
            // Height is written a second time after the loop, but only when the new tray is not
            // vertical.
            if (!cableTrayCommon1.IsZAxis())
            {
                Parameter pParameter = newCableTray.get_Parameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM);
                pParameter.Set(sourceCableTray.get_Parameter(pParameter.Definition).AsDouble());
            }
            // An Error status rolls back the sub-transaction, which undoes every copy made above.
            TransactionStatus status = subTransaction.Commit();
            if (status == TransactionStatus.Error)
            {
                subTransaction.RollBack();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FamilyInstanceParameterConvert(FamilyInstance sourcefi, FamilyInstance newfi, Document document)
        {
            // Needs an open Transaction on document, as ParameterConvert does.
            SubTransaction subTransaction = new SubTransaction(document);
            subTransaction.Start();
            foreach (Parameter item in newfi.Parameters)
            {
                switch (item.StorageType)
                {
                    case StorageType.Double:
                        // Unlike ParameterConvert, no parameter is skipped by name here.
                        if (item.IsReadOnly == false)
                            item.Set(sourcefi.get_Parameter(item.Definition).AsDouble());
                        break;
                    case StorageType.ElementId:
                        ElementId itemEid = item.AsElementId();
                        if (item.IsReadOnly == false)
                            item.Set(sourcefi.get_Parameter(item.Definition).AsElementId());
                        break;
                    case StorageType.Integer:
                        if (item.IsReadOnly == false)
                            item.Set(sourcefi.get_Parameter(item.Definition).AsInteger());
                        break;
                    case StorageType.String:
                        if (item.IsReadOnly == false && item.IsShared)
                            item.Set(sourcefi.get_Parameter(item.Definition).AsString());
                        break;
                }
            }
            // Level offset is copied again after the loop. Both instances must have this
            // parameter.
            Parameter pRotation = newfi.get_Parameter(BuiltInParameter.FAMILY_LEVEL_OFFSET_PARAM);
            pRotation.Set(sourcefi.get_Parameter(pRotation.Definition).AsDouble());
            TransactionStatus status = subTransaction.Commit();
            // On an Error status the whole copy is rolled back.
            if (status == TransactionStatus.Error)
            {
                subTransaction.RollBack();
            }
        }

        public T CableTray 
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => cableTray; 
               }

        /// <summary>Cuts the tray at point; returns this tray (start..point) and the new piece (point..end).</summary>
        public List<T> Separate(XYZ point)
        {
            // Delegates to PipeExtend<T>; the connectors cached by this wrapper are not reloaded
            // here.
            return new PipeExtend<T>(cableTray).Separate(point);
        }

        /// <summary>
        /// 得到当前CableTray定位曲线
        /// </summary>
        /// <returns>locationCurve</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Curve GetLocationCurve()
        {
            // Assumes the element has a LocationCurve, because the as-cast gives null otherwise.
            return (cableTray.Location as LocationCurve).Curve;
        }

        /// <summary>
        /// 与外界构件(cableTray)是否平行
        /// </summary>
        /// <param name="otherCableTray"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsParallel(T otherCableTray)
        {
            bool isParallel = false;
            CableTrayExtend<T> CableTrayExtend = new CableTrayExtend<T>(otherCableTray);
            // Direction vectors run from start to end. Start and end follow connector iteration
            // order, so opposite directions are accepted below.
            XYZ vector1 = endConnector.XYZ - startConnector.XYZ;
            XYZ vector2 = CableTrayExtend.CustomConnectorEnd.XYZ - CableTrayExtend.CustomConnectorStart.XYZ;
            double angle = vector1.AngleTo(vector2);
            // Parallel when the angle is under 0.0001 rad or within 0.0001 of π, which is the same
            // line direction reversed.
            if (Math.Abs(angle - Math.PI) < 0.0001 || angle < 0.0001)
            {
                isParallel = true;
            }
            return isParallel;
        }

        /// <summary>
        /// XY平面-它们是否平行
        /// </summary>
        /// <param name="otherCableTray"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsXYParallel(T otherCableTray)
        {
            bool isParallel = false;
            // The other element must be a Revit CableTray; the as-cast gives null for any other
            // type.
            CableTrayExtend<CableTray> CableTrayExtend = new CableTrayExtend<CableTray>(otherCableTray as CableTray);
            // Z is dropped, so elements at different heights or slopes can still be parallel in
            // plan.
            XYZ vector1 = new XYZ(endConnector.XYZ.X, endConnector.XYZ.Y, 0) - new XYZ(startConnector.XYZ.X, startConnector.XYZ.Y, 0);
            XYZ vector2 = new XYZ(CableTrayExtend.CustomConnectorEnd.XYZ.X, CableTrayExtend.CustomConnectorEnd.XYZ.Y, 0) 
                - new XYZ(CableTrayExtend.CustomConnectorStart.XYZ.X, CableTrayExtend.CustomConnectorStart.XYZ.Y, 0);
            double angle = vector1.AngleTo(vector2);
            if (Math.Abs(angle - Math.PI) < 0.0001 || angle < 0.0001)
            {
                isParallel = true;
            }
            return isParallel;
        }

        /// <summary>
        /// 与外界构件(cableTray)相距平面垂距
        /// </summary>
        /// <param name="otherCableTray"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetDistance(T otherCableTray)
        {
            // -1 means the elements are not parallel.
            double distance = -1;
            if (IsParallel(otherCableTray))
            {
                CableTrayExtend<CableTray> CableTrayExtend = new CableTrayExtend<CableTray>(otherCableTray as CableTray);
                Line line = Line.CreateBound(CableTrayExtend.CustomConnectorStart.XYZ, CableTrayExtend.CustomConnectorEnd.XYZ);
                line.MakeUnbound();
                // Perpendicular distance from this start to the other element's infinite line.
                // Example: this running along x at y = 3 and the other along x at y = 0 gives 3.
                distance = line.Distance(startConnector.XYZ);
            }
            return distance;
        }

        /// <summary>
        /// 得到全局点所在的边(Curve)
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Curve GetGlobalEdge()
        {
            Curve curve = null;
            Options options = new Options();
            options.ComputeReferences = true;
            List<GeometryObject> geometryObjectList = new List<GeometryObject>();
            // Reads the element's geometry with default view options; only top-level Solid objects
            // are examined.
            geometryObjectList = cableTray.get_Geometry(options).ToList();
            foreach (GeometryObject geomObj in geometryObjectList)
            {
                if (geomObj is Solid)
                {
                    Solid solid = geomObj as Solid;
                    EdgeArray edgeArray = solid.Edges;
                    foreach (Edge edge in edgeArray)
                    {
                        // The first edge of a solid within 0.0001 of globalPoint is taken. The
                        // break leaves only the edge loop, so a match in a later solid replaces an
                        // earlier one. globalPoint must be set, and the result is null if no edge
                        // matches.
                        if (edge.AsCurve().Distance(globalPoint) < 0.0001)
                        {
                            curve = edge.AsCurve();
                            break;
                        }
                    }
                }
            }
            return curve;
        }

        /// <summary>
        /// 得到点在中心线上的投影点
        /// </summary>
        /// <param name="gPoint"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public XYZ GetGlobalOnCenterLinePoint(XYZ gPoint)
        {
            XYZ xyz = null;
            if (gPoint != null)
            {
                Curve curve = GetLocationCurve();
                IntersectionResult result = new IntersectionResult();
                // Curve.Project on the bounded location curve gives its closest point, which is an
                // end point when gPoint lies beyond the ends.
                result = curve.Project(gPoint);
                xyz = result.XYZPoint;
            }
            return xyz;
        }

        /// <summary>
        /// 将cableTray沿着轴线旋转90度
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Rotate90()
        {
            Document doc = cableTray.Document;
            // The axis uses StartXYZ/EndXYZ, which may differ from the connectors if callers have
            // set them. The π/2 turn follows the right-hand rule about the start-to-end direction.
            Line axis = Line.CreateBound(startXYZ, endXYZ);
            ElementTransformUtils.RotateElement(doc, cableTray.Id, axis, Math.PI / 2);
        }

        /// <summary>
        /// 得到管路的轴线
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Line GetCableTrayAxis()
        {
            // Line.CreateBound throws when the two positions are too close together.
            return Line.CreateBound(startConnector.XYZ, endConnector.XYZ);
        }

        /// <summary>
        /// 判断管路是否平行于X轴
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsXAxis()
        {
            bool isZAxis = false;
            // The direction is compared with both +X and -X using the default IsAlmostEqualTo
            // tolerance, so connector order does not matter.
            if ((startConnector.XYZ - endConnector.XYZ).Normalize().IsAlmostEqualTo(new XYZ(1, 0, 0))
                || (startConnector.XYZ - endConnector.XYZ).Normalize().IsAlmostEqualTo(new XYZ(-1, 0, 0)))
            {
                isZAxis = true;
            }
            return isZAxis;
        }

        /// <summary>
        /// 判断管路是否平行于Y轴
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsYAxis()
        {
            bool isZAxis = false;
            // Checks the same way against +Y and -Y.
            if ((startConnector.XYZ - endConnector.XYZ).Normalize().IsAlmostEqualTo(new XYZ(0, 1, 0))
                || (startConnector.XYZ - endConnector.XYZ).Normalize().IsAlmostEqualTo(new XYZ(0, -1, 0)))
            {
                isZAxis = true;
            }
            return isZAxis;
        }

        /// <summary>
        /// 判断管路是否平行于Z轴
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsZAxis()
        {
            bool isZAxis = false;
            // Checks the same way against +Z and -Z; ParameterConvert uses this to decide whether
            // to copy height.
            if ((startConnector.XYZ - endConnector.XYZ).Normalize().IsAlmostEqualTo(new XYZ(0, 0, 1))
                || (startConnector.XYZ - endConnector.XYZ).Normalize().IsAlmostEqualTo(new XYZ(0, 0, -1)))
            {
                isZAxis = true;
            }
            return isZAxis;
        }

        /// <summary>
        /// 得到CableTray所属系统
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ElementId GetSystemElementId()
        {
            MEPSystem system = cableTray.MEPSystem;
            // Returns InvalidElementId when the element belongs to no system.
            return system != null ? system.Id : ElementId.InvalidElementId;
        }

        /// <summary>
        /// 判断是否属于同一平面
        /// </summary>
        /// <param name="otherCableTray"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsSamePlan(CableTray otherCableTray)
        {
            bool isIn = false;
            LocationCurve locationCurve = otherCableTray.Location as LocationCurve;
            Curve curve = locationCurve.Curve;
            // True only when this element is horizontal, the other is horizontal, and both sit at
            // the same Z, checked through this start and the other element's first location point.
            if (Math.Abs(startConnector.XYZ.Z - endConnector.XYZ.Z) < 0.0001
                && Math.Abs(startConnector.XYZ.Z - curve.GetEndPoint(0).Z) < 0.0001
                && Math.Abs(curve.GetEndPoint(0).Z - curve.GetEndPoint(1).Z) < 0.0001)
            {
                isIn = true;
            }
            return isIn;
        }

        /// <summary>
        /// 判断管路是否位于水平面内
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsXYPlan()
        {
            bool isIn = false;
            // Horizontal within 0.0001, whatever the element's direction in plan.
            if (Math.Abs(startConnector.XYZ.Z - endConnector.XYZ.Z) < 0.0001)
            {
                isIn = true;
            }
            return isIn;
        }

        /// <summary>
        /// 合并CableTrays
        /// </summary>
        /// <param name="otherCableTray"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Combine(T otherCableTray)
        {
            // Declared outside the try block so that the finally block can roll it back.
            SubTransaction subTransaction = null;
            try
            {
                Document doc = cableTray.Document;
                // The facing ends, [this end, other end]. If either is already connected, an
                // exception is thrown before any change is made.
                IList<Connector> closestEnds = GetAppropriateConnector(otherCableTray);
                if (closestEnds.Count > 1)
                {
                    if (closestEnds[0].IsConnected || closestEnds[1].IsConnected)
                    {
                        throw new Exception("无法组合连接件");
                    }
                }
                // Opened only after the checks above, inside the caller's transaction.
                subTransaction = new SubTransaction(doc);
                subTransaction.Start();
                bool isCombine = false;
                XYZ xyz1 = null;
                XYZ xyz2 = null;
                // The outer ends, one from each element, become the ends of the merged element.
                // Trace: this (0,0,0)-(10,0,0) and other (12,0,0)-(20,0,0) give this start and
                // other end.
                IList<Connector> connectors2 = GetDistanceConnector(otherCableTray);
                IList<Connector> relationConnector = new List<Connector>();
                foreach (Connector con in connectors2)
                {
                    if (con != null)
                    {
                        // An existing connection on an outer end is remembered and disconnected so
                        // the location curve can be moved; the partners are reattached below.
                        if (con.IsConnected)
                        {
                            Connector relationCon = GetRelationConnector(con);
                            relationConnector.Add(relationCon);
                            con.DisconnectFrom(relationCon);
                        }
                    }
                }
                if (connectors2 != null)
                {
                    if (connectors2.Count > 1)
                    {
                        xyz1 = connectors2[0].Origin;
                        xyz2 = connectors2[1].Origin;
                    }
                }
                if (xyz1 != null && xyz2 != null)
                {
                    // With the trace above, the new line runs from (0,0,0) to (20,0,0), so the gap
                    // is bridged and the other element's span is taken over. Collinearity is not
                    // checked here.
                    Line newLine = Line.CreateBound(xyz1, xyz2);
                    LocationCurve locationCurve = cableTray.Location as LocationCurve;
                    locationCurve.Curve = newLine;
                    // Regeneration comes before SetCableTray so that the connectors read back sit
                    // at the new line's ends.
                    doc.Regenerate();
                    SetCableTray(cableTray);
                    foreach (Connector rcon in relationConnector)
                    {
                        if (rcon != null)
                        {
                            // Reattachment is by position: each remembered partner goes back to
                            // whichever new end sits at its origin.
                            if (rcon.Origin.IsAlmostEqualTo(startConnector.XYZ))
                            {
                                startConnector.Connector.ConnectTo(rcon);
                            }
                            else if (rcon.Origin.IsAlmostEqualTo(endConnector.XYZ))
                            {
                                endConnector.Connector.ConnectTo(rcon);
                            }
                        }
                    }
                    isCombine = true;
                    // The other element is deleted only after this one has been extended over its
                    // span.
                    doc.Delete(otherCableTray.Id);
                    doc.Regenerate();
                }
                subTransaction.Commit();
                return isCombine;
            }
            catch (Exception ex1)
            {
                throw ex1;
            }
            finally
            {
                if (subTransaction != null)
                {
                    // On any path that did not commit, the sub-transaction is rolled back, so a
                    // failure leaves the document as it was before Combine.
                    var status = subTransaction.GetStatus();
                    if (status != TransactionStatus.Committed)
                    {
                        subTransaction.RollBack();
                    }
                }
            }
        }

        /// <summary>
        /// 得到当前管组与其它管道管组的可比较的距离合适的管段链接件和另一管段管组距离最近的连接件
        /// </summary>
        /// <param name="otherCableTray"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<Connector> GetDistanceConnector(T otherCableTray)
        {
            // Mirror of GetAppropriateConnector(T) with the comparisons reversed: it picks the
            // other element's end farther from this start, then this element's end farther from
            // that chosen end. Trace: this (0,0,0)-(10,0,0) and other (12,0,0)-(20,0,0) give [this
            // start, other end].
            CableTrayExtend<T> CableTrayExtend = new CableTrayExtend<T>(otherCableTray);
            IList<Connector> conns = new List<Connector>();
            Connector connector0 = null;
            Connector secondConnector = null;
            if (startConnector.XYZ.DistanceTo(CableTrayExtend.CustomConnectorStart.XYZ) > startConnector.XYZ.DistanceTo(CableTrayExtend.CustomConnectorEnd.XYZ))
            {
                if (startConnector.XYZ.DistanceTo(CableTrayExtend.CustomConnectorStart.XYZ) > endConnector.XYZ.DistanceTo(CableTrayExtend.CustomConnectorStart.XYZ))
                {
                    connector0 = startConnector.Connector;
                    secondConnector = CableTrayExtend.CustomConnectorStart.Connector;
                }
                else
                {
                    connector0 = endConnector.Connector;
                    secondConnector = CableTrayExtend.CustomConnectorStart.Connector;
                }
            }
            else
            {
                if (startConnector.XYZ.DistanceTo(CableTrayExtend.CustomConnectorEnd.XYZ) > endConnector.XYZ.DistanceTo(CableTrayExtend.CustomConnectorEnd.XYZ))
                {
                    connector0 = startConnector.Connector;
                    secondConnector = CableTrayExtend.CustomConnectorEnd.Connector;
                }
                else
                {
                    connector0 = endConnector.Connector;
                    secondConnector = CableTrayExtend.CustomConnectorEnd.Connector;
                }
            }
            // Both branches always set both variables, so the list always holds two connectors.
            if (connector0 != null && secondConnector != null)
            {
                conns.Add(connector0);
                conns.Add(secondConnector);
            }
            return conns;
        }

        /// <summary>
        /// 管路的第一段是否可以连接生成弯头
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CheckFirstElbow()
        {
            bool isElbow = false;
            // The element's type is read as a CableTrayType. The result is true only when both its
            // transition and its elbow fitting are set.
            FamilySymbol yisSymbol = ((cableTray.Document.GetElement(cableTray.GetTypeId()) as CableTrayType)).Transition;
            FamilySymbol wanSymbol = ((cableTray.Document.GetElement(cableTray.GetTypeId()) as CableTrayType)).Elbow;
            if (wanSymbol != null && yisSymbol != null)
            {
                isElbow = true;
            }
            return isElbow;
        }

        /// <summary>
        /// 得到与X轴的夹角
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetXAxisAngle()
        {
            XYZ xyz = null;
            // The vector used always points toward lower Y, running from the higher-Y end to the
            // lower-Y end.
            if (Math.Abs(startConnector.XYZ.Y - endConnector.XYZ.Y) > 0.0001)
            {
                if (startConnector.XYZ.Y > endConnector.XYZ.Y)
                {
                    xyz = endConnector.XYZ - startConnector.XYZ;
                }
                else
                {
                    xyz = startConnector.XYZ - endConnector.XYZ;
                }
            }
            else
            {
                // Ends with equal Y give an angle of 0.
                xyz = new XYZ(1, 0, 0);
            }
            // The result lies in [0, π], and the Z component affects it. Example: start (0,0,0),
            // end (1,1,0): start minus end is (-1,-1,0), giving 3π/4.
            return xyz.AngleTo(new XYZ(1, 0, 0));

        }

        /// <summary>
        /// 沿着轴线旋转
        /// </summary>
        /// <param name="angle"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Rotate(double angle)
        {
            // Only non-horizontal elements are rotated; horizontal ones are left unchanged.
            if (Math.Abs(startConnector.XYZ.Z - endConnector.XYZ.Z) > 0.0001)
            {
                Document doc = cableTray.Document;
                Line line = null;
                // The axis always runs from the lower end upward, so a given sign of angle means
                // the same turn whatever the connector order.
                if (startConnector.XYZ.Z < endConnector.XYZ.Z)
                {
                    line = Line.CreateBound(startConnector.XYZ, endConnector.XYZ);
                }
                else
                {
                    line = Line.CreateBound(endConnector.XYZ, startConnector.XYZ);
                }
                line.MakeUnbound();
                ElementTransformUtils.RotateElement(doc, cableTray.Id, line, angle);
            }
        }

        /// <summary>
        /// 得到与另一管路可连接的端点及其投影点
        /// </summary>
        /// <param name="otherPiping"></param>
        /// <param name="isFirstIntersection"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<XYZ> GetAppAndEndPoint(T otherPiping, ref bool isFirstIntersection)
        {
            // Tries four candidates in order (this start, this end, other start, other end), using
            // only unconnected ends, and stops at the first hit.
            IList<XYZ> xyzs = new List<XYZ>();
            bool isHit = false;
            CableTrayExtend<T> CableTrayExtend = new CableTrayExtend<T>(otherPiping);
            if (!CustomConnectorStart.Connector.IsConnected)
            {
                // Shifts this end by the plan vector times the plan distance, both taken from
                // PipeExtend, and takes Z from the other element. The end is accepted when that
                // point equals its projection onto the other element.
                var newXYZ = CustomConnectorStart.XYZ - GetXYVector(CableTrayExtend.CableTray) * GetXYDistance(CableTrayExtend.CableTray);
                XYZ newsynXYZ = new XYZ(newXYZ.X, newXYZ.Y, CableTrayExtend.CustomConnectorStart.XYZ.Z);
                XYZ project1 = CableTrayExtend.GetProject(CustomConnectorStart.XYZ);
                if (project1 != null)
                {
                    if (newsynXYZ.IsAlmostEqualTo(project1))
                    {
                        // For a hit on one of this element's ends, the list is [own end,
                        // projection on the other element].
                        xyzs.Add(CustomConnectorStart.XYZ);
                        xyzs.Add(project1);
                        isHit = true;
                    }
                }
            }
            if (!CustomConnectorEnd.Connector.IsConnected && !isHit)
            {
                var newXYZ = CustomConnectorEnd.XYZ - GetXYVector(CableTrayExtend.CableTray) * GetXYDistance(CableTrayExtend.CableTray);
                XYZ newsynXYZ = new XYZ(newXYZ.X, newXYZ.Y, CableTrayExtend.CustomConnectorEnd.XYZ.Z);
                XYZ project1 = CableTrayExtend.GetProject(CustomConnectorEnd.XYZ);
                if (project1 != null)
                {
                    if (newsynXYZ.IsAlmostEqualTo(project1))
                    {
                        xyzs.Add(CustomConnectorEnd.XYZ);
                        xyzs.Add(project1);
                        isHit = true;
                    }
                }
            }
            if (!CableTrayExtend.CustomConnectorStart.Connector.IsConnected && !isHit)
            {
                var newXYZ = CableTrayExtend.CustomConnectorStart.XYZ - CableTrayExtend.GetXYVector(CableTray) * CableTrayExtend.GetXYDistance(CableTray);
                XYZ newsynXYZ = new XYZ(newXYZ.X, newXYZ.Y, CustomConnectorStart.XYZ.Z);
                XYZ project1 = GetProject(CableTrayExtend.CustomConnectorStart.XYZ);
                if (project1 != null)
                {
                    if (newsynXYZ.IsAlmostEqualTo(project1))
                    {
                        // For a hit on one of the other element's ends, isFirstIntersection is set
                        // to false and the order is reversed: [projection on this element, other
                        // element's end]. The flag is never set to true, so otherwise the caller's
                        // value stays.
                        isFirstIntersection = false;
                        xyzs.Add(project1);
                        xyzs.Add(CableTrayExtend.CustomConnectorStart.XYZ);
                        isHit = true;
                    }
                }
            }
            if (!CableTrayExtend.CustomConnectorEnd.Connector.IsConnected && !isHit)
            {
                var newXYZ = CableTrayExtend.CustomConnectorEnd.XYZ - CableTrayExtend.GetXYVector(CableTray) * CableTrayExtend.GetXYDistance(CableTray);
                XYZ newsynXYZ = new XYZ(newXYZ.X, newXYZ.Y, CustomConnectorEnd.XYZ.Z);
                XYZ project1 = GetProject(CableTrayExtend.CustomConnectorEnd.XYZ);
                if (project1 != null)
                {
                    if (newsynXYZ.IsAlmostEqualTo(project1))
                    {
                        isFirstIntersection = false;
                        xyzs.Add(project1);
                        xyzs.Add(CableTrayExtend.CustomConnectorEnd.XYZ);
                        isHit = true;
                    }
                }
            }
            // Empty when no end qualifies.
            return xyzs;
        }

        /// <summary>
        /// 得到管段管组的直径
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetDiameter()
        {
            Parameter DiameterOrWidth = null;
            double Diameter = 0;
            // A diameter parameter is read only for ducts and pipes; for any other element, 0 is
            // returned.
            if (CableTray is Duct)
            {
                DiameterOrWidth = CableTray.get_Parameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM);
            }
            else if (CableTray is Pipe)
            {
                DiameterOrWidth = CableTray.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
            }
            if (DiameterOrWidth != null)
            {
                Diameter = DiameterOrWidth.AsDouble();
            }
            return Diameter;
        }

        /// <summary>
        /// 得到与另一管路在XY平面上的方向向量
        /// </summary>
        /// <param name="otherPiping"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public XYZ GetXYVector(T otherPiping)
        {
            XYZ xyz = new XYZ(0, 0, 0);
            CableTrayExtend<T> CableTrayExtend = new CableTrayExtend<T>(otherPiping);
            // Both lines are built from connector positions; the vector itself comes from
            // PipeExtend.GetXYVector.
            PipeExtend pipe = new PipeExtend(CustomConnectorStart.XYZ, CustomConnectorEnd.XYZ);
            PipeExtend pipeother = new PipeExtend(CableTrayExtend.CustomConnectorStart.XYZ, CableTrayExtend.CustomConnectorEnd.XYZ);
            xyz = pipe.GetXYVector(pipeother.Line);
            return xyz;
        }
        /// <summary>
        /// 两向量之间的距离
        /// </summary>
        /// <param name="otherPiping"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetXYDistance(T otherPiping)
        {
            double xyz = -1;
            CableTrayExtend<T> CableTrayExtend = new CableTrayExtend<T>(otherPiping);
            // Same construction as GetXYVector; the distance comes from PipeExtend.GetXYDistance.
            PipeExtend pipe = new PipeExtend(CustomConnectorStart.XYZ, CustomConnectorEnd.XYZ);
            PipeExtend pipeother = new PipeExtend(CableTrayExtend.CustomConnectorStart.XYZ, CableTrayExtend.CustomConnectorEnd.XYZ);
            xyz = pipe.GetXYDistance(pipeother.Line);
            return xyz;
        }
        /// <summary>
        /// 得到一点到直线的垂足
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public XYZ GetProject(XYZ point)
        {
            // Unlike GetProject(XYZ, bool) and GetLineProject, the PipeExtend is not made unbound
            // before projecting.
            PipeExtend pipe = new PipeExtend(CustomConnectorStart.XYZ, CustomConnectorEnd.XYZ);
            return pipe.GetProject(point);
        }
    }
}
