/*
 * Wraps one Revit pipe or duct to answer geometric and connection questions, and to split, merge,
 * extend or rotate it or change its type's default fittings. The constructor reads its connectors:
 * two End connectors become the cached start and end, body Curve connectors are kept for
 * rebuilding takeoffs, and the shape and a horizontal, vertical or sloped code follow from them.
 * Nearly every query works from those cached end origins, and methods comparing two runs wrap the
 * other element in a temporary instance. Edits that move the location curve call ReLocation
 * afterwards; edits that write to the model need an open transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using JalleNia.CloudFamily.RevitAPI2016;

using System;
using System.Collections.Generic;
using System.Linq;
namespace JalleNia.CloudFamily.Utils.MepCurveHelp
{
    /// <summary>
    /// Generic over MEPCurve so the same code serves Pipe and Duct. Type tests on the wrapped
    /// element (is Pipe, is Duct) pick which parameters to read, and every method that takes a
    /// second run requires it to be the same T.
    /// </summary>
    public class PipeExtend<T> where T : MEPCurve
    {
        #region
        /// <summary>
        /// The wrapped element; ReLocation reassigns it, and Separate, Combine and Extend call
        /// ReLocation after moving its curve.
        /// </summary>
        T pipingMain;

        /// <summary>
        /// The first End connector found while iterating the element's connectors, wrapped together
        /// with its origin. Every "first" or "start" result in this class comes from it, and only
        /// ReLocation re-reads it from the element.
        /// </summary>
        HYConnector siderPointFirst;

        /// <summary>
        /// The second End connector; it is paired with the first for lengths, projections and
        /// nearest-end choices.
        /// </summary>
        HYConnector siderPointLast;

        /// <summary>
        /// False until Separate has split the run.
        /// </summary>
        bool isSeparate;

        /// <summary>
        /// Optional reference point supplied by the second constructor or the GlobalPoint setter.
        /// When it is null, GetAppropriateConnector(XYZ) falls back to nearest-end logic and
        /// BeMiddlePointDuct returns true, while GetGlobalEdge and getPipingReferenceLine need it
        /// to be set.
        /// </summary>
        XYZ globalPoint;

        /// <summary>
        /// Curve-type connectors on the body of the run, which are side connections rather than the
        /// two ends. They are collected at construction, and SetTakeOffHasHole uses them to rebuild
        /// takeoffs on the piece that Separate produces.
        /// </summary>
        IList<Connector> connectorOtherSystem;

        /// <summary>
        /// 风管类型
        /// </summary>
        private ConnectorProfileType ShapeType = ConnectorSharp.Rect;

        /// <summary>
        /// 存储风管管道的位置（垂直，横向转弯，纵向转弯）
        /// </summary>
        private int positionType = 0;
        #endregion

        /// <summary>
        /// Unit vector pointing from the end connector toward the start connector, because start
        /// minus end is normalized; a start at (10,0,0) and an end at (0,0,0) give (1,0,0).
        /// </summary>
        public XYZ PipeVector
        {
            get
            {
                return this.StartConnector.Origin.Subtract(this.EndConnector.Origin).Normalize();
            }
        }

        /// <summary>
        /// Returns double.MaxValue for anything that is not a Pipe, so a duct never compares as
        /// smaller than a real outer diameter.
        /// </summary>
        public double PipeOutDiameter
        {
            get
            {
                if (this.pipingMain is Pipe)
                {
                    return this.pipingMain.get_Parameter(BuiltInParameter.RBS_PIPE_OUTER_DIAMETER).AsDouble();
                }
                else
                {
                    return double.MaxValue;
                }
            }
        }

        /// <summary>
        /// Reads the reference insulation thickness. The parameter must exist on the element, since
        /// AsDouble is called on the result without a null check.
        /// </summary>
        public double InsulationThickness
        {
            get
            {
                return this.pipingMain.get_Parameter(BuiltInParameter.RBS_REFERENCE_INSULATION_THICKNESS).AsDouble();
            }
        }

        /// <summary>
        /// Perpendicular distance from the model origin to the run's infinite axis, measured to the
        /// foot point that SpecProjectPoint computes.
        /// </summary>
        public double DistanceToSpecProPoint
        {
            get
            {
                return new XYZ(0, 0, 0).DistanceTo(SpecProjectPoint);
            }
        }

        /// <summary>
        /// Foot of the perpendicular dropped from the model origin onto the axis line, extended
        /// past both ends.
        /// </summary>
        public XYZ SpecProjectPoint
        {
            get
            {
                return GetProjectPoint(new XYZ(0, 0, 0),true);
            }
        }

        /// <summary>
        /// Stays 0 for an MEPCurve that is neither a Pipe nor a Duct; each branch reads the slope
        /// parameter of its own kind.
        /// </summary>
        public double Slope
        {
            get
            {
                double slope = 0;

                if (this.pipingMain is Pipe)
                {
                    slope = (this.pipingMain as Pipe).GetParameter(BuiltInParameter.RBS_PIPE_SLOPE).AsDouble();
                }
                if (this.pipingMain is Duct)
                {
                    slope = (this.pipingMain as Duct).GetParameter(BuiltInParameter.RBS_DUCT_SLOPE).AsDouble();
                }
                return slope;
            }
        }

        /// <summary>
        /// Builds a fresh LineExtend from the start origin to the end origin on each access, so it
        /// follows the cached ends as they are at that moment.
        /// </summary>
        public LineExtend PipeLine
        {
            get
            {
                return new LineExtend(this.StartConnector.Origin, this.EndConnector.Origin);
            }
        }

        /// <summary>
        /// Riser detection is passed to RevitToolsHelp.isRiserPiping with the wrapped element.
        /// </summary>
        public bool IsRiserPipe
        {
            get
            {
                return RevitToolsHelp.isRiserPiping(this.pipingMain);
            }
        }

        #region Constructure
        /// <summary>
        /// Clears every field, then stores the element and reads its connectors. Because no
        /// reference point is given, nearest-end logic is used wherever GlobalPoint would otherwise
        /// matter.
        /// </summary>
        public PipeExtend(T piping)
        {
            this.pipingMain = null;
            this.siderPointFirst = null;
            this.siderPointLast = null;
            this.globalPoint = null;
            this.connectorOtherSystem = null;

            this.pipingMain = piping;
            this.isSeparate = false;

            GetBothSidesPointConnector(piping);

        }
        /// <summary>
        /// Same as the single-argument constructor, except that the reference point is stored
        /// before the connectors are read. GetAppropriateConnector(XYZ) and BeMiddlePointDuct
        /// therefore use it from the start.
        /// </summary>
        public PipeExtend(T piping, XYZ globalPoint)
        {
            this.pipingMain = null;
            this.siderPointFirst = null;
            this.siderPointLast = null;
            this.globalPoint = null;
            this.connectorOtherSystem = null;

            this.pipingMain = piping;
            this.isSeparate = false;
            this.globalPoint = globalPoint;

            GetBothSidesPointConnector(piping);
        }
        #endregion

        #region MEP_Method
        /// <summary>
        /// Rebuilds every cached connector field from the element. End connectors go to a temporary
        /// list, Curve connectors go to connectorOtherSystem, and other connector types are
        /// ignored. At least two End connectors are required, because ElementAt(1) throws
        /// otherwise; when there are more than two, only the first two in iteration order are kept.
        /// </summary>
        private void GetBothSidesPointConnector(T targetPiping)
        {
            // The list is replaced rather than added to, so a call from ReLocation drops the body
            // connectors of the earlier geometry.
            connectorOtherSystem = new List<Connector>();
            IList<HYConnector> hyconnectors = new List<HYConnector>();

            ConnectorSetIterator connectorSetIterator = (targetPiping as MEPCurve).ConnectorManager.Connectors.ForwardIterator();

            while (connectorSetIterator.MoveNext())
            {
                Connector _connector = connectorSetIterator.Current as Connector;
                if (ConnectorType.End == _connector.ConnectorType)
                {
                    hyconnectors.Add(new HYConnector(_connector));
                }
                else if (ConnectorType.Curve == _connector.ConnectorType)
                {
                    connectorOtherSystem.Add(_connector);
                }
            }

            this.siderPointFirst = hyconnectors.ElementAt(0);
            this.siderPointLast = hyconnectors.ElementAt(1);

            // The shape of the whole run is taken from the first end connector only.
            this.ShapeType = siderPointFirst.Connector.Shape;

            //存储管道的位置
            if (Math.Abs(siderPointFirst.Origin.Z - siderPointLast.Origin.Z) < 0.0001)
            {
                // Horizontal: both ends share Z within 0.0001. The next test gives 1 when X and Y
                // both match (vertical), and anything else gives 2. Ends (0,0,0)-(5,0,0) give 0,
                // (1,2,0)-(1,2,3) give 1, and (0,0,0)-(5,0,1) give 2.
                this.positionType = 0;
            }
            else if (Math.Abs(siderPointFirst.Origin.X - siderPointLast.Origin.X) < 0.0001 &&
                Math.Abs(siderPointFirst.Origin.Y - siderPointLast.Origin.Y) < 0.0001)
            {
                this.positionType = 1;
            }
            else
            {
                this.positionType = 2;
            }
        }

        /// <summary>
        /// Compares the point's distance to each end and returns the nearer end, or the farther one
        /// when beFar is true. The strict comparisons send a tie to the last end in both modes:
        /// with ends at 0 and 10 on X and a point at 5, either mode returns the last connector.
        /// </summary>
        public Connector GetCloseConnector(XYZ xyzIntersection, bool beFar = false)
        {
            Connector connectorFirst = null;
            if (beFar)
            {
                connectorFirst = RevitToolsHelp.DistanceTwoXYZ(xyzIntersection, this.siderPointFirst.Origin) > RevitToolsHelp.DistanceTwoXYZ(xyzIntersection, this.siderPointLast.Origin) ?
              this.siderPointFirst.Connector : this.siderPointLast.Connector;
            }
            else
            {
                connectorFirst = RevitToolsHelp.DistanceTwoXYZ(xyzIntersection, this.siderPointFirst.Origin) < RevitToolsHelp.DistanceTwoXYZ(xyzIntersection, this.siderPointLast.Origin) ?
                 this.siderPointFirst.Connector : this.siderPointLast.Connector;
            }
            return connectorFirst;
        }

        /// <summary>
        /// 判断偏移点是否在该风管连接件平行直线上
        /// </summary>
        public bool BeMiddlePointDuct()
        {
            // A missing reference point counts as lying in the middle.
            XYZ point = this.GlobalPoint;
            if (point == null)
            {
                return true;
            }
            double distanceFirst = this.StartConnector.Origin.DistanceTo(point);
            double distanceEnd = this.EndConnector.Origin.DistanceTo(point);


            // True when the reference point is almost equidistant from both ends, that is, near
            // the plane that bisects the run at right angles. With ends (0,0,0) and (10,0,0), the
            // point (5,3,0) gives equal distances and returns true, while (4,3,0) gives 5 against
            // about 6.7 and returns false.
            if (Math.Abs(distanceFirst - distanceEnd) < 0.00984251968503937)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 得到离点最近的连接件
        /// </summary>
        public Connector GetNearConnectorToPoint(XYZ xyzIntersection)
        {
            // Makes the same choice as GetCloseConnector with beFar false; equal distances return
            // the last end.
            Connector ccSelf = null;


            double dis1 = RevitToolsHelp.DistanceTwoXYZ(xyzIntersection, this.siderPointFirst.Origin);
            double dis2 = RevitToolsHelp.DistanceTwoXYZ(xyzIntersection, this.siderPointLast.Origin);
            ccSelf = dis1 < dis2 ? this.siderPointFirst.Connector : this.siderPointLast.Connector;
            return ccSelf;
        }

        /// <summary>
        /// Picks the end connector to work from at an intersection point. A point off the run's
        /// line gives null. On the extension, or exactly at an end (which the first test also
        /// accepts), the nearer end wins. Inside the segment with a reference point g, each end
        /// gets the detour |g-x| + |g-end| - |x-end|. The detour is near zero when g lies between x
        /// and that end, and the end with the larger detour, on the side away from g, is chosen.
        /// </summary>
        public Connector GetAppropriateConnector(XYZ xyzIntersection)
        {
            Connector ccSelf = null;
            if (IsPointOnPipingCurveExtension(xyzIntersection))
            {
                ccSelf = RevitToolsHelp.DistanceTwoXYZ(xyzIntersection, this.siderPointFirst.Origin) <
                    RevitToolsHelp.DistanceTwoXYZ(xyzIntersection, this.siderPointLast.Origin) ?
                    this.siderPointFirst.Connector : this.siderPointLast.Connector;
            }
            else if (IsPointOnPipingCurve(xyzIntersection))
            {
                if (globalPoint != null)
                {
                    // Example: first end (0,0,0), last end (10,0,0), intersection (5,0,0) and
                    // reference (2,0,0). distanceOld = 3+2-5 = 0 and distanceNew = 3+8-5 = 6, so
                    // the last end, opposite the reference point, is returned.
                    double distanceOld = Math.Abs(RevitToolsHelp.DistanceTwoXYZ(globalPoint, xyzIntersection) + RevitToolsHelp.DistanceTwoXYZ(globalPoint, this.siderPointFirst.Origin)
                        - RevitToolsHelp.DistanceTwoXYZ(xyzIntersection, this.siderPointFirst.Origin));
                    double distanceNew = Math.Abs(RevitToolsHelp.DistanceTwoXYZ(globalPoint, xyzIntersection) + RevitToolsHelp.DistanceTwoXYZ(globalPoint, this.siderPointLast.Origin)
                         - RevitToolsHelp.DistanceTwoXYZ(xyzIntersection, this.siderPointLast.Origin));

                    ccSelf = distanceOld > distanceNew ? this.siderPointFirst.Connector : this.siderPointLast.Connector;
                }
                else
                {
                    // Without a reference point the end nearer the intersection is used, and a tie
                    // returns the last end.
                    ccSelf = RevitToolsHelp.DistanceTwoXYZ(xyzIntersection, this.siderPointFirst.Origin) <
                        RevitToolsHelp.DistanceTwoXYZ(xyzIntersection, this.siderPointLast.Origin) ?
                        this.siderPointFirst.Connector : this.siderPointLast.Connector;
                }



            }
            return ccSelf;
        }

        /// <summary>
        /// Classifies two connectors. The result is -2 if either is null and -1 if their Z axes are
        /// not opposite within 0.001. It is 1 if the line joining their origins runs along the
        /// first normal (angle 0 or pi), and 0 if they face each other but are offset sideways.
        /// Conn1 at (0,0,0) facing +X and conn2 at (5,0,0) facing -X give 1; moving conn2 to
        /// (5,2,0) makes the angle about 0.38 and gives 0.
        /// </summary>
        public int CheckConnLocation(Connector conn1, Connector conn2)
        {
            if (conn1 == null || conn2 == null)
                return -2;
            var normalFirst = conn1.CoordinateSystem.BasisZ;
            var normalEnd = conn2.CoordinateSystem.BasisZ;
            if (!normalFirst.IsAlmostEqualTo(-1 * normalEnd, 0.001)) return -1;
            XYZ sourceLocation = conn1.Origin;
            XYZ targetLocation = conn2.Origin;
            XYZ vectorLoc = targetLocation.Subtract(sourceLocation).Normalize();
            double angle = normalFirst.AngleTo(vectorLoc);

            if (angle < 0.0001 || Math.Abs(angle - Math.PI) < 0.0001) return 1;
            else return 0;
        }

        /// <summary>
        /// Tests equal height, then equal width, then equal diameter, each within 0.005, and
        /// returns 1, 0 or 2 for the first match. It returns -2 when none match and -1 for a null
        /// duct, so two ducts with equal height and equal width report 1. All three size parameters
        /// are read from both ducts before any test.
        /// </summary>
        public int CheckDuctsRelation(Duct duct1, Duct duct2)
        {
            if (duct1 == null || duct2 == null) return -1;

            double width1 = duct1.get_Parameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM).AsDouble();
            double height1 = duct1.get_Parameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM).AsDouble();
            double diameter1 = duct1.get_Parameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM).AsDouble();

            double width2 = duct2.get_Parameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM).AsDouble();
            double height2 = duct2.get_Parameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM).AsDouble();
            double diameter2 = duct2.get_Parameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM).AsDouble();

            if (Math.Abs(height1 - height2) < 0.005) return 1;
            else if (Math.Abs(width1 - width2) < 0.005) return 0;
            else if (Math.Abs(diameter1 - diameter2) < 0.005) return 2;
            else return -2;
        }

        /// <summary>
        /// Relies on the fact that, for a point on the infinite line outside the segment, the two
        /// end distances differ by exactly the length. With ends (0,0,0) and (10,0,0), the point
        /// (12,0,0) gives |12-2| - 10 = 0, which is true, and (4,0,0) gives |4-6| - 10 = -8, which
        /// is false. The ends themselves also pass.
        /// </summary>
        public bool IsPointOnPipingCurveExtension(XYZ xyz)
        {
            bool bResult = false;
            if (Math.Abs(Math.Abs(RevitToolsHelp.DistanceTwoXYZ(xyz, this.siderPointFirst.Origin) - RevitToolsHelp.DistanceTwoXYZ(xyz, this.siderPointLast.Origin))
                - RevitToolsHelp.DistanceTwoXYZ(this.siderPointFirst.Origin, this.siderPointLast.Origin)) < 0.0001)
            {
                bResult = true;
            }
            return bResult;
        }

        /// <summary>
        /// 点是否在该风管曲线上
        /// </summary>
        public bool IsPointOnPipingCurve(XYZ xyz)
        {
            // By the triangle inequality, the two end distances add up to the length only for
            // points on the segment, ends included. With ends (0,0,0) and (10,0,0), the point
            // (4,0,0) gives 4+6-10 = 0, which is true, and (4,1,0) gives about 4.12+6.08-10 = 0.2,
            // which is false.
            bool bResult = false;

            if (Math.Abs(RevitToolsHelp.DistanceTwoXYZ(xyz, this.siderPointFirst.Origin) + RevitToolsHelp.DistanceTwoXYZ(xyz, this.siderPointLast.Origin)
                - RevitToolsHelp.DistanceTwoXYZ(this.siderPointFirst.Origin, this.siderPointLast.Origin)) < 0.0001)
            {
                bResult = true;
            }
            return bResult;
        }

        /// <summary>
        /// 得到适当的连接件（存在于其他系统中,且符合空间位置的连接件）
        /// </summary>
        /// <returns></returns>
        public IList<Connector> GetAppropriateConnector(T othePiping)
        {
            // Finds the facing pair of ends between this run and another. It first takes the other
            // run's end nearer this run's first end, then this run's end nearer that chosen other
            // end. The list always holds two connectors, this run's first, and Combine uses it to
            // refuse a merge when either facing end is connected.
            IList<Connector> connectors = new List<Connector>();
            PipeExtend<T> pipeExtendOther = new PipeExtend<T>(othePiping);

            if (RevitToolsHelp.DistanceTwoXYZ(this.siderPointFirst.Origin, pipeExtendOther.StartConnector.Origin) < RevitToolsHelp.DistanceTwoXYZ(this.siderPointFirst.Origin, pipeExtendOther.EndConnector.Origin))
            {
                if (RevitToolsHelp.DistanceTwoXYZ(this.siderPointFirst.Origin, pipeExtendOther.StartConnector.Origin) < RevitToolsHelp.DistanceTwoXYZ(this.siderPointLast.Origin, pipeExtendOther.StartConnector.Origin))
                {
                    connectors.Add(this.siderPointFirst.Connector);
                    connectors.Add(pipeExtendOther.StartConnector.Connector);
                }
                else
                {
                    connectors.Add(this.siderPointLast.Connector);
                    connectors.Add(pipeExtendOther.StartConnector.Connector);
                }
            }
            else
            {
                if (RevitToolsHelp.DistanceTwoXYZ(this.siderPointFirst.Origin, pipeExtendOther.EndConnector.Origin) < RevitToolsHelp.DistanceTwoXYZ(this.siderPointLast.Origin, pipeExtendOther.EndConnector.Origin))
                {
                    connectors.Add(this.siderPointFirst.Connector);
                    connectors.Add(pipeExtendOther.EndConnector.Connector);
                }
                else
                {
                    connectors.Add(this.siderPointLast.Connector);
                    connectors.Add(pipeExtendOther.EndConnector.Connector);
                }
            }
            return connectors;
        }

        /// <summary>
        /// The code set in GetBothSidesPointConnector: 0 horizontal, 1 vertical, 2 sloped.
        /// </summary>
        public int PipingPositionType
        {
            get { return this.positionType; }
        }

        /// <summary>
        /// Setting the point changes which end GetAppropriateConnector(XYZ) chooses, and what
        /// BeMiddlePointDuct, GetGlobalEdge and getPipingReferenceLine compute.
        /// </summary>
        public XYZ GlobalPoint
        {
            get
            {
                return this.globalPoint;
            }

            set
            {
                globalPoint = value;
            }
        }

        /// <summary>
        /// The first cached end; after a geometry edit it matches the element only once ReLocation
        /// has run.
        /// </summary>
        public HYConnector StartConnector
        {
            get
            {
                return siderPointFirst;
            }
        }

        public HYConnector EndConnector
        {
            get
            {
                return siderPointLast;
            }
        }

        /// <summary>
        /// Becomes true only through Separate.
        /// </summary>
        public bool IsSeparate
        {
            get
            {
                return isSeparate;
            }
        }

        /// <summary>
        /// Profile of the first end connector, read when the connectors were last loaded.
        /// </summary>
        public ConnectorProfileType Shape
        {
            get
            {
                return this.ShapeType;
            }
        }

        /// <summary>
        /// 该Duct真实的处于otherDuct（管道本身的直线内）中
        /// </summary>
        public bool IsPipingOnLine(T otherPiping)
        {
            // Both ends of the other run must lie on this run's infinite line, so the runs are
            // collinear; they do not need to overlap.
            bool bResult = false;

            PipeExtend<T> pipeExtendOther = new PipeExtend<T>(otherPiping);

            if (this.IsPointOnPipingLine(pipeExtendOther.StartConnector.Origin) && this.IsPointOnPipingLine(pipeExtendOther.EndConnector.Origin))
            {
                bResult = true;
            }

            return bResult;
        }

        /// <summary>
        /// 点是否在Pipe的无限延长线上
        /// </summary>
        public bool IsPointOnPipingLine(XYZ xyz)
        {
            // Union of the segment test and the extension test, which covers the whole infinite
            // line within 0.0001.
            bool bResult = false;

            if (this.IsPointOnPipingCurve(xyz) || this.IsPointOnPipingCurveExtension(xyz))
            {
                bResult = true;
            }

            return bResult;
        }

        /// <summary>
        /// 点是否在管道曲线上
        /// </summary>
        /// <param name="xyz">定位点</param>
        /// <param name="deviation">偏差范围</param>
        /// <returns></returns>
        public bool IsPointOnPipingCurve(XYZ xyz, double deviation)
        {
            // Interior test: the point must be on the segment by the distance-sum rule and more
            // than deviation away from both ends. With ends 10 apart and a deviation of 1, a point
            // 0.5 from the start is rejected and a point at 5 is accepted. CheckPipingsPosition
            // passes the run's diameter as the deviation.
            bool bResult = false;

            if (Math.Abs(xyz.DistanceTo(this.StartConnector.Origin) + xyz.DistanceTo(this.EndConnector.Origin)
                - this.StartConnector.Origin.DistanceTo(this.EndConnector.Origin)) < 0.0001)
            {
                if (xyz.DistanceTo(this.StartConnector.Origin) > deviation && xyz.DistanceTo(this.EndConnector.Origin) > deviation)
                {
                    bResult = true;
                }
            }

            return bResult;
        }

        /// <summary>
        /// 两条管道是否相交
        /// </summary>
        /// <param name="otherPiping">另一条管道</param>
        /// <returns></returns>
        public bool IsIntersection(T otherPiping)
        {
            // True whenever IntersectionPoint(T) yields a point. That overload extends both lines
            // without limit, so segments that would only meet once lengthened still count.
            bool bResult = false;

            if (this.IntersectionPoint(otherPiping) != null)
            {
                bResult = true;
            }

            return bResult;
        }

        /// <summary>
        /// Decides whether the vertical duct newDuct is turned relative to this rectangular duct.
        /// It returns false when this duct is not rectangular, when newDuct is not a riser, or when
        /// this duct's width and height differ by less than a fixed tolerance. Otherwise it takes a
        /// long edge (when width exceeds height) or a short edge of each duct's end face. It
        /// returns true when those edges are not parallel or when either edge cannot be found.
        /// </summary>
        public bool BeRotateDuct(Duct newDuct)
        {
            // Built before the early returns because its start connector's BasisX is the vector
            // passed to MoveElement below.
            PipeExtend<Duct> newDuctPipeExtend = new PipeExtend<Duct>(newDuct);
            if (this.Shape != ConnectorProfileType.Rectangular || !RevitToolsHelp.IsRiserDuct(newDuct))
            {
                return false;
            }
            double thisDistance = this.GetWeightOrDiameter();
            double thisHeight = this.GetHeightOrDiameter();
            if (Math.Abs(thisDistance - thisHeight) < 0.0032808398950131233)
            {
                return false;
            }
            bool beWidth = thisDistance > thisHeight;
            LineExtend lineExtend = this.RotateGetLine(this.Piping as Duct, beWidth);

            // MoveElement is called with BasisX and then with its negation, followed by
            // Regenerate, before newDuct's face geometry is read. All of this requires an open
            // transaction.
            JalleNia.CloudFamily.Utils.FamilyHelp.RotateFamilyHelp rotateFamilyHelp = new FamilyHelp.RotateFamilyHelp();
            XYZ basisX = newDuctPipeExtend.StartConnector.Connector.CoordinateSystem.BasisX;
            rotateFamilyHelp.MoveElement(basisX, newDuct);
            rotateFamilyHelp.MoveElement(-1 * basisX, newDuct);
            this.Piping.Document.Regenerate();

            LineExtend lineExtendNew = this.RotateGetLine(newDuct, beWidth);

            // A missing edge counts as rotated, in the same way as edges that are not parallel.
            if (lineExtend == null || lineExtendNew == null)
            {
                return true;
            }
            else if (!lineExtend.IsParallel(lineExtendNew.Line, 0.0001))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs the test of BeRotateDuct(Duct) with the roles swapped. This duct must be a
        /// rectangular riser, and the terminal's connector supplies both the width/height
        /// comparison and the reference edge. It returns true when the edge found on the terminal
        /// and the edge found on this duct are not parallel, or when either is missing.
        /// </summary>
        public bool BeRotateDuct(FamilyInstance terminal)
        {
            if (this.Shape != ConnectorProfileType.Rectangular || !RevitToolsHelp.IsRiserDuct(this.Piping as Duct))
            {
                return false;
            }
            Connector terminalConn = RevitToolsHelp.GetElementConnector(terminal);
            if (terminalConn.Shape != ConnectorProfileType.Rectangular)
            {
                return false;
            }
            // A near-square connector has no distinct long side, so it reports not rotated.
            if (Math.Abs(terminalConn.Width - terminalConn.Height) < 0.0032808398950131233)
            {
                return false;
            }
            // Chooses the longest edge when the connector is wider than it is tall, and the
            // shortest edge otherwise.
            bool beWidth = terminalConn.Width > terminalConn.Height;

            LineExtend lineExtend = this.RotateGetLine(terminal, beWidth);
            JalleNia.CloudFamily.Utils.FamilyHelp.RotateFamilyHelp rotateFamilyHelp = new FamilyHelp.RotateFamilyHelp();
            XYZ basisX = this.StartConnector.Connector.CoordinateSystem.BasisX;
            Duct pipingDuct = this.Piping as Duct;
            rotateFamilyHelp.MoveElement(basisX, pipingDuct);
            rotateFamilyHelp.MoveElement(-1 * basisX, pipingDuct);
            this.Piping.Document.Regenerate();
            LineExtend lineExtendNew = this.RotateGetLine(pipingDuct, beWidth);

            if (lineExtend == null || lineExtendNew == null)
            {
                return true;
            }
            else if (!lineExtend.IsParallel(lineExtendNew.Line, 0.0001))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same as BeRotateDuct(FamilyInstance) without the riser requirement: only this duct's
        /// shape, the terminal connector's shape and its proportions gate the edge comparison.
        /// </summary>
        public bool BeRotate(FamilyInstance terminal)
        {
            if (this.Shape != ConnectorProfileType.Rectangular)
            {
                return false;
            }

            Connector terminalConn = RevitToolsHelp.GetElementConnector(terminal);
            if (terminalConn.Shape != ConnectorProfileType.Rectangular)
            {
                return false;
            }
            if (Math.Abs(terminalConn.Width - terminalConn.Height) < 0.0032808398950131233)
            {
                return false;
            }

            bool beWidth = terminalConn.Width > terminalConn.Height;

            LineExtend lineExtend = this.RotateGetLine(terminal, beWidth);
            JalleNia.CloudFamily.Utils.FamilyHelp.RotateFamilyHelp rotateFamilyHelp = new FamilyHelp.RotateFamilyHelp();
            XYZ basisX = this.StartConnector.Connector.CoordinateSystem.BasisX;
            Duct pipingDuct = this.Piping as Duct;
            rotateFamilyHelp.MoveElement(basisX, pipingDuct);
            rotateFamilyHelp.MoveElement(-1 * basisX, pipingDuct);
            this.Piping.Document.Regenerate();
            LineExtend lineExtendNew = this.RotateGetLine(pipingDuct, beWidth);

            if (lineExtend == null || lineExtendNew == null)
            {
                return true;
            }
            else if (!lineExtend.IsParallel(lineExtendNew.Line, 0.0001))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Finds the terminal face that matches its HVAC connector, meaning an area equal to width
        /// times height within 0.0001 and a normal equal to the connector's Z axis. It returns that
        /// face's longest edge when beWidth is true and its shortest edge otherwise, as a
        /// LineExtend between the edge's end points. It returns null when fewer than two planar
        /// faces are found or none matches.
        /// </summary>
        private LineExtend RotateGetLine(FamilyInstance terminal, bool beWidth)
        {
            LineExtend lineExtendNew = null;
            Document document = terminal.Document;

            IList<PlanarFace> pfList = RevitToolsHelp.GetFamilyInstanceSurface(document, terminal);
            Connector terminalConn = RevitToolsHelp.GetElementConnector(Domain.DomainHvac, terminal);
            PlanarFace facePP = null;
            if (2 > pfList.Count)
            {
                return lineExtendNew;
            }
            double faceArea = terminalConn.Width * terminalConn.Height;
            XYZ faceNormal = terminalConn.CoordinateSystem.BasisZ.Normalize();
            foreach (PlanarFace pf in pfList)
            {
                if (Math.Abs(pf.Area - faceArea) < 0.0001 && RevitToolsHelp.GetPlanarFaceNormal(pf).IsAlmostEqualTo(faceNormal))
                {
                    facePP = pf;
                    break;
                }
            }

            if (facePP == null)
            {
                return lineExtendNew;
            }

            // On ties the first edge seen is kept, because the comparisons are strict. A 1.0 by
            // 0.5 face with edges 1.0, 0.5, 1.0, 0.5 returns its first 1.0 edge when beWidth is
            // true.
            Edge eLine = null;
            double lineMax = 0;

            Autodesk.Revit.DB.Edge currEdge = null;
            foreach (EdgeArray ear in facePP.EdgeLoops)
            {
                if (1 > ear.Size)
                {
                    continue;
                }
                for (int i = 0; i < ear.Size; ++i)
                {
                    currEdge = ear[i];
                    if (eLine == null)
                    {
                        eLine = currEdge;
                        lineMax = currEdge.ApproximateLength;

                        continue;
                    }
                    if (beWidth)
                    {
                        if (currEdge.ApproximateLength > lineMax)
                        {
                            eLine = currEdge;
                            lineMax = currEdge.ApproximateLength;
                        }
                    }
                    else
                    {
                        if (currEdge.ApproximateLength < lineMax)
                        {
                            eLine = currEdge;
                            lineMax = currEdge.ApproximateLength;
                        }
                    }
                }
            }
            if (eLine != null)
            {
                Curve curve = eLine.AsCurve() as Curve;
                lineExtendNew = new LineExtend(curve.GetEndPoint(0), curve.GetEndPoint(1));
            }
            return lineExtendNew;
        }

        /// <summary>
        /// Duct counterpart of the terminal version. The face chosen is the first whose normal is
        /// parallel or anti-parallel to the start connector's Z axis within 0.0001, which is an end
        /// cap, and the same longest/shortest edge rule applies. It returns null when the duct has
        /// no planar faces.
        /// </summary>
        private LineExtend RotateGetLine(Duct currentDuct, bool beWidth)
        {
            LineExtend lineExtendNew = null;
            PipeExtend<Duct> newDuctPipeExtend = new PipeExtend<Duct>(currentDuct);
            IList<PlanarFace> pfList = RevitToolsHelp.GetDuctSurface(currentDuct);
            PlanarFace facePP = null;
            if (0 >= pfList.Count)
            {
                return lineExtendNew;
            }
            XYZ normalz = newDuctPipeExtend.StartConnector.Connector.CoordinateSystem.BasisZ;
            foreach (PlanarFace pf in pfList)
            {
                XYZ pfNromal = pf.FaceNormal;
                if (pfNromal.IsAlmostEqualTo(normalz, 0.0001)
                    || pfNromal.IsAlmostEqualTo(-1 * normalz, 0.0001))
                {
                    facePP = pf;
                    break;
                }
            }

            Edge eLine = null;
            double lineMax = 0;

            Autodesk.Revit.DB.Edge currEdge = null;
            foreach (EdgeArray ear in facePP.EdgeLoops)
            {
                if (1 > ear.Size)
                {
                    continue;
                }
                for (int i = 0; i < ear.Size; ++i)
                {
                    currEdge = ear[i];
                    if (eLine == null)
                    {
                        eLine = currEdge;
                        lineMax = currEdge.ApproximateLength;

                        continue;
                    }
                    if (beWidth)
                    {
                        if (currEdge.ApproximateLength > lineMax)
                        {
                            eLine = currEdge;
                            lineMax = currEdge.ApproximateLength;
                        }
                    }
                    else
                    {
                        if (currEdge.ApproximateLength < lineMax)
                        {
                            eLine = currEdge;
                            lineMax = currEdge.ApproximateLength;
                        }
                    }
                }
            }
            if (eLine != null)
            {
                Curve curve = eLine.AsCurve() as Curve;
                lineExtendNew = new LineExtend(curve.GetEndPoint(0), curve.GetEndPoint(1));
            }

            return lineExtendNew;
        }

        /// <summary>
        /// Projects each end of this run onto the other run's infinite axis and returns the
        /// projection whose source end lies closer to it, which is the projection of the end nearer
        /// the other line. With this run from (0,0,1) to (0,5,4) and the other run along X at Z=0,
        /// the first end projects to (0,0,0) at a distance of 1 and that point is returned.
        /// </summary>
        public XYZ IntersectionPoint(T pipingOther, bool deviation)
        {
            XYZ result = null;

            PipeExtend<T> pointPipeExtend = new PipeExtend<T>(pipingOther);
            XYZ aVXYZ = pointPipeExtend.GetProject(this.siderPointFirst.Origin, true);
            XYZ bendVXYZ = pointPipeExtend.GetProject(this.siderPointLast.Origin, true);
            result = aVXYZ.DistanceTo(this.siderPointFirst.Origin) < bendVXYZ.DistanceTo(this.siderPointLast.Origin) ? aVXYZ : bendVXYZ;

            return result;
        }

        /// <summary>
        /// Intersects the plan (XY) projections of both runs and lifts the crossing to the Z of
        /// this run's first end. The crossing is accepted only when that first end and the other
        /// run's start differ in Z by no more than deviation. Because deviation is an int, a value
        /// of 0 demands identical heights. The result is null when the plan lines do not meet.
        /// </summary>
        public XYZ IntersectionPoint(T pipingOther,int deviation)
        {
            XYZ result = null;
            PipeExtend<T> pointPipeExtend = new PipeExtend<T>(pipingOther);

            LineExtend lineExtend = pointPipeExtend.GetXYProject();
            LineExtend lineExtendV = this.GetXYProject();

            XYZ aInterPoint = lineExtendV.IntersectionPoint(lineExtend.Line, true);
            if (aInterPoint != null && Math.Abs(this.siderPointFirst.Origin.Z - pointPipeExtend.StartConnector.Origin.Z) <= deviation)
            {
                result = new XYZ(aInterPoint.X, aInterPoint.Y, this.siderPointFirst.Origin.Z);
            }
            return result;
        }

        /// <summary>
        /// Calls RevitToolsHelp.GetDLineP with the two axes in both orders. It returns the second
        /// result only when the two returned points lie within deviation of each other, and null
        /// otherwise.
        /// </summary>
        public XYZ IntersectionPoint(T pipingOther, double deviation)
        {
            XYZ result = null;

            PipeExtend<T> pointPipeExtend = new PipeExtend<T>(pipingOther);
            XYZ vP1 = RevitToolsHelp.GetDLineP(this.siderPointFirst.Origin, this.siderPointLast.Origin, pointPipeExtend.StartConnector.Origin, pointPipeExtend.EndConnector.Origin);

            XYZ vP2 = RevitToolsHelp.GetDLineP(pointPipeExtend.StartConnector.Origin, pointPipeExtend.EndConnector.Origin, this.siderPointFirst.Origin, this.siderPointLast.Origin);

            result = vP1.DistanceTo(vP2) > deviation ? null : vP2;

            return result;
        }

        /// <summary>
        /// Rebuilds both location curves as straight lines between their end points, makes both
        /// unbounded and intersects them, returning the first result point. Lines that do not meet
        /// give Disjoint and a null result. Both elements must have a LocationCurve.
        /// </summary>
        public XYZ IntersectionPoint(T pipingOther)
        {
            XYZ iPoint = null;
            LocationCurve lCurveV = (this.pipingMain.Location as LocationCurve);
            LocationCurve lCurveOtherDuct = (pipingOther.Location as LocationCurve);

            IntersectionResultArray output = new IntersectionResultArray();
            Line lineV = Line.CreateBound(lCurveV.Curve.GetEndPoint(0), lCurveV.Curve.GetEndPoint(1));
            Line lineOtherDuct = Line.CreateBound(lCurveOtherDuct.Curve.GetEndPoint(0), lCurveOtherDuct.Curve.GetEndPoint(1));

            //使无限长线m延长，目的是为了让他们相交
            lineV.MakeUnbound();
            lineOtherDuct.MakeUnbound();

            SetComparisonResult setResult = lineV.Intersect(lineOtherDuct, out output);

            if (setResult != SetComparisonResult.Disjoint)
            {
                if (output != null && !output.IsEmpty)
                {
                    iPoint = output[0].XYZPoint;
                }
            }

            return iPoint;
        }

        /// <summary>
        /// 使两条线相交
        /// </summary>
        /// <param name="pipingOther"></param>
        /// <param name="beOnPipe">点是否必须在线上</param>
        /// <returns></returns>
        public XYZ IntersectionPoint(bool beOnPipe, T pipingOther)
        {
            XYZ iPoint = null;
            LocationCurve lCurveV = (this.pipingMain.Location as LocationCurve);
            LocationCurve lCurveOtherDuct = (pipingOther.Location as LocationCurve);

            IntersectionResultArray output = new IntersectionResultArray();
            Line lineV = Line.CreateBound(lCurveV.Curve.GetEndPoint(0), lCurveV.Curve.GetEndPoint(1));
            Line lineOtherDuct = Line.CreateBound(lCurveOtherDuct.Curve.GetEndPoint(0), lCurveOtherDuct.Curve.GetEndPoint(1));

            if (!beOnPipe)
            {
                //使无限长线m延长，目的是为了让他们相交
                lineV.MakeUnbound();
                lineOtherDuct.MakeUnbound();
            }
            else
            {
                lineOtherDuct.MakeUnbound();
            }

            SetComparisonResult setResult = lineV.Intersect(lineOtherDuct, out output);

            if (setResult != SetComparisonResult.Disjoint)
            {
                if (output != null && !output.IsEmpty)
                {
                    iPoint = output[0].XYZPoint;
                }
            }

            return iPoint;
        }

        /// <summary>
        /// Reassigns the element and rebuilds all cached connector data from it. Edit methods call
        /// it after changing the location curve so that later distance and connection checks use
        /// the new ends.
        /// </summary>
        private void ReLocation(T p)
        {
            pipingMain = p;
            GetBothSidesPointConnector(pipingMain);
        }

        /// <summary>
        /// The parameter whose value spaces pipes apart: the outer diameter. Callers take the mean
        /// of two as the clearance between axes and four times it as the offset.
        /// </summary>
        public static readonly BuiltInParameter BestPracticesSistanceID = BuiltInParameter.RBS_PIPE_OUTER_DIAMETER;

        /// <summary>
        /// Origin of the cached first end.
        /// </summary>
        public XYZ GetStartPoint()
        {
            return siderPointFirst.Origin;
        }

        /// <summary>
        /// Cuts this run at point: the element keeps start..point, a copy takes point..end and what
        /// was connected at the end. Returns both, the element first. Needs an open transaction.
        /// </summary>
        public List<T> Separate(XYZ point)
        {
            Document document = pipingMain.Document;
            // The copy is placed with a zero offset, so until its curve is reset it overlaps the
            // original. Its curve then spans from point to the old last end, and the original is
            // cut back to run from the start to point.
            T newPiping = document.GetElement(ElementTransformUtils.CopyElement(document, pipingMain.Id, XYZ.Zero).First()) as T;
            (newPiping.Location as LocationCurve).Curve = Line.CreateBound(point, siderPointLast.Origin);
            (pipingMain.Location as LocationCurve).Curve = Line.CreateBound(siderPointFirst.Origin, point);
            // Must run before ReLocation: SetAppropriateConn finds the copy's connector by
            // matching the old last-end origin, which the cached fields still hold at this point.
            SetAppropriateConn(newPiping);
            ReLocation(pipingMain);
            isSeparate = true;
            return new List<T> { pipingMain, newPiping };
        }

        public List<T> SeparateHoldSelf(XYZ point)
        {
            // Same as Separate; the original element keeps the start side here as well.
            return Separate(point);
        }

        /// <summary>
        /// Hands connections over to t. The first of t's connectors that sits on one of the cached
        /// end origins and has a neighbour there takes that neighbour over, after the neighbour is
        /// disconnected from the original end. Only one transfer happens. Afterwards, the body
        /// takeoffs that lie on t are rebuilt.
        /// </summary>
        private void SetAppropriateConn(T t)
        {
            ConnectorSetIterator connIt = t.ConnectorManager.Connectors.ForwardIterator();
            Connector resultConn = null;

            while (connIt.MoveNext())
            {
                Connector currConn = connIt.Current as Connector;
                if (currConn == null)
                {
                    continue;
                }
                if (currConn.Origin.IsAlmostEqualTo(this.siderPointFirst.Origin))
                {
                    resultConn = GetSecondLastConn(this.siderPointFirst.Connector);
                    if (resultConn == null)
                    {
                        continue;
                    }
                    this.siderPointFirst.Connector.DisconnectFrom(resultConn);
                    currConn.ConnectTo(resultConn);
                    break;
                }
                if (currConn.Origin.IsAlmostEqualTo(this.siderPointLast.Origin))
                {
                    resultConn = GetSecondLastConn(this.siderPointLast.Connector);
                    if (resultConn == null)
                    {
                        continue;
                    }
                    this.siderPointLast.Connector.DisconnectFrom(resultConn);
                    currConn.ConnectTo(resultConn);
                    break;
                }
            }
            SetTakeOffHasHole(t);
        }

        /// <summary>
        /// Handles each body connector collected from the original run that now lies on t's
        /// segment. For each one it finds what the connector fed, creates a takeoff fitting on t
        /// from that connector, then copies the old fitting's type and parameters onto the new one.
        /// An exception for one connector only skips that connector.
        /// </summary>
        private void SetTakeOffHasHole(T t)
        {
            Document document = t.Document;
            PipeExtend<T> piping = new PipeExtend<T>(t);

            foreach (Connector connInCollection in this.connectorOtherSystem)
            {
                if (!piping.IsPointOnPipingCurve(connInCollection.Origin))
                {
                    continue;
                }
                try
                {
                    Connector createTeeConn = GetAppropriateConn(connInCollection);
                    if (createTeeConn == null)
                    {
                        continue;
                    }
                    FamilyInstance teeFi = document.Create.NewTakeoffFitting(createTeeConn, t);
                    // The old fitting is reached as the owner of the body connector's neighbour.
                    // Its symbol is copied first so that the parameter copy works on the same
                    // type.
                    teeFi.Symbol = (GetSecondLastConn(connInCollection).Owner as FamilyInstance).Symbol;
                    FamilyInstanceParameterConvert(GetSecondLastConn(connInCollection).Owner as FamilyInstance, teeFi, document);
                }
                catch (Exception) { continue; }



            }
        }

        /// <summary>
        /// Starts from a connector on the run's body and steps to the fitting attached there. It
        /// then moves to that fitting's connector at a different origin and returns that
        /// connector's neighbour, which is the element beyond the fitting. It returns null when the
        /// attached element is not a FamilyInstance or when no such connector has a neighbour.
        /// </summary>
        private Connector GetAppropriateConn(Connector appConn)
        {
            Connector onPipeConn = null;
            Connector allRefConn = GetSecondLastConn(appConn);
            Element element = allRefConn.Owner;
            if (element is FamilyInstance)
            {
                FamilyInstance familyInstance = element as FamilyInstance;
                ConnectorSetIterator connIt = familyInstance.MEPModel.ConnectorManager.Connectors.ForwardIterator();
                while (connIt.MoveNext())
                {
                    Connector currConn = connIt.Current as Connector;
                    if (currConn == null)
                    {
                        continue;
                    }
                    if (currConn.Owner.UniqueId == allRefConn.Owner.UniqueId && !currConn.Origin.IsAlmostEqualTo(allRefConn.Origin))
                    {
                        onPipeConn = GetSecondLastConn(currConn);
                        break;
                    }
                }
                return onPipeConn;
            }
            else
            {
                return onPipeConn;
            }
        }

        /// <summary>
        /// Returns the first connector joined to this one that belongs to a different element and
        /// is of type End, Curve or MasterSurface; other connector types in AllRefs are skipped. It
        /// returns null when the connector is unconnected or none qualifies.
        /// </summary>
        private Connector GetSecondLastConn(Connector connector)
        {
            Connector resultConn = null;
            if (connector.IsConnected)
            {
                ConnectorSet cs = connector.AllRefs;
                ConnectorSetIterator csIt = cs.ForwardIterator();
                while (csIt.MoveNext())
                {
                    Connector allRefConn = csIt.Current as Connector;
                    if (allRefConn == null)
                    {
                        continue;
                    }
                    if (allRefConn.Owner.UniqueId != connector.Owner.UniqueId)
                    {
                        if (allRefConn.ConnectorType == ConnectorType.End ||
                            allRefConn.ConnectorType == ConnectorType.Curve ||
                            allRefConn.ConnectorType == ConnectorType.MasterSurface)
                        {
                            resultConn = allRefConn;
                            break;
                        }
                    }
                }
            }
            return resultConn;
        }

        /// <summary>
        /// Copies every writable parameter of newPiping from the same definition on sourcePiping,
        /// by storage type, inside a SubTransaction, so an open transaction must already exist.
        /// Each writable parameter on the target is expected to exist on the source. The two size
        /// parameters named in the Double case are skipped, and strings are copied only for shared
        /// parameters.
        /// </summary>
        public void ParameterConvert(T sourcePiping, T newPiping, Document document)
        {
            SubTransaction subT = new SubTransaction(document);
            subT.Start();

            // Iterates the target's parameters, so only definitions that the target has are
            // considered.
            foreach (Parameter param in newPiping.Parameters)
            {
                switch (param.StorageType)
                {
                    case StorageType.Double:
                        if (!param.IsReadOnly)
                        {
                            if (param.Definition.Name == "尺寸" ||
                                param.Definition.Name == "尺寸标注")
                            {
                                break;
                            }
                            param.Set(sourcePiping.get_Parameter(param.Definition).AsDouble());
                        }
                        break;
                    case StorageType.ElementId:
                        if (!param.IsReadOnly)
                        {
                            param.Set(sourcePiping.get_Parameter(param.Definition).AsElementId());
                        }
                        break;
                    case StorageType.Integer:
                        if (!param.IsReadOnly)
                        {
                            param.Set(sourcePiping.get_Parameter(param.Definition).AsInteger());
                        }
                        break;
                    case StorageType.String:
                        if (!param.IsReadOnly && param.IsShared)
                        {
                            param.Set(sourcePiping.get_Parameter(param.Definition).AsString());
                        }
                        break;
                }
            }

            //修正
            PipeExtend<T> pipeExtend = new PipeExtend<T>(newPiping);
            // The offset is written again last, after all the other writes, so it ends up equal to
            // the source value; vertical runs are left out.
            if (!pipeExtend.IsZAxis())
            {
                Parameter midLevelOffsetPara = newPiping.get_Parameter(BuiltInParameter.RBS_OFFSET_PARAM);
                midLevelOffsetPara.Set(sourcePiping.get_Parameter(midLevelOffsetPara.Definition).AsDouble());
            }

            // A commit that comes back Pending is rolled back so the subtransaction does not stay
            // open.
            TransactionStatus tranS = subT.Commit();
            if (tranS == TransactionStatus.Pending)
            {
                subT.RollBack();
            }
        }

        /// <summary>
        /// Family-instance counterpart of ParameterConvert, which SetTakeOffHasHole uses for
        /// rebuilt takeoff fittings. All writable doubles, element ids and integers are copied,
        /// strings only when shared, and the free-host offset is copied last. The source must carry
        /// each copied definition and the offset parameter.
        /// </summary>
        public void FamilyInstanceParameterConvert(FamilyInstance sourcefi, FamilyInstance newfi, Document document)
        {
            SubTransaction subT = new SubTransaction(document);
            subT.Start();

            foreach (Parameter param in newfi.Parameters)
            {
                switch (param.StorageType)
                {
                    case StorageType.Double:
                        if (!param.IsReadOnly)
                        {
                            param.Set(sourcefi.get_Parameter(param.Definition).AsDouble());
                        }
                        break;
                    case StorageType.ElementId:
                        ElementId eid = param.AsElementId();
                        if (!param.IsReadOnly)
                        {
                            param.Set(sourcefi.get_Parameter(param.Definition).AsElementId());
                        }
                        break;
                    case StorageType.Integer:
                        if (!param.IsReadOnly)
                        {
                            param.Set(sourcefi.get_Parameter(param.Definition).AsInteger());
                        }
                        break;
                    case StorageType.String:
                        if (!param.IsReadOnly && param.IsShared)
                        {
                            param.Set(sourcefi.get_Parameter(param.Definition).AsString());
                        }
                        break;
                }
            }

            Parameter paramOffSet = newfi.get_Parameter(BuiltInParameter.INSTANCE_FREE_HOST_OFFSET_PARAM);
            paramOffSet.Set(sourcefi.get_Parameter(paramOffSet.Definition).AsDouble());

            TransactionStatus tranS = subT.Commit();
            if (tranS == TransactionStatus.Pending)
            {
                subT.RollBack();
            }
        }

        /// <summary>
        /// The live element; after Separate or Combine it is the same object with a changed curve.
        /// </summary>
        public T Piping
        {
            get
            {
                return pipingMain;
            }
        }

        /// <summary>
        /// Assumes a curve-based location; any other location kind makes the cast null.
        /// </summary>
        public Curve GetLocationCurve()
        {
            return (this.pipingMain.Location as LocationCurve).Curve;
        }

        /// <summary>
        /// True when the angle between the two directions is within 0.009 radians of a right angle.
        /// The sign of a direction does not matter because the test is symmetric about pi/2.
        /// (1,0,0) against (0,1,0) gives pi/2, which is true.
        /// </summary>
        public bool IsVertical(T otherPiping)
        {
            PipeExtend<T> otherPipeExtend = new PipeExtend<T>(otherPiping);
            XYZ vecotrV = this.siderPointFirst.Origin - this.siderPointLast.Origin;
            XYZ vecotBend = otherPipeExtend.EndConnector.Origin - otherPipeExtend.StartConnector.Origin;
            double degrees = vecotrV.AngleTo(vecotBend);
            if (Math.Abs(degrees - (Math.PI / 2)) < 0.009 || Math.Abs(degrees - (3 * (Math.PI / 2))) < 0.009)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 该管件和另一个管件是否平行
        /// </summary>
        public bool IsParallel(T otherPiping)
        {
            // An angle of 0 or pi within 0.0001 both count, so the opposite direction conventions
            // used for the two vectors do not affect the result.
            bool bResult = false;
            PipeExtend<T> otherPipeExtend = new PipeExtend<T>(otherPiping);
            XYZ vecotrV = this.siderPointFirst.Origin - this.siderPointLast.Origin;
            XYZ vecotBend = otherPipeExtend.EndConnector.Origin - otherPipeExtend.StartConnector.Origin;
            double degrees = vecotrV.AngleTo(vecotBend);

            if (Math.Abs(degrees - Math.PI) < 0.0001 || degrees < 0.0001)
            {
                bResult = true;
            }
            return bResult;
        }

        public bool IsXYParallel(T otherPiping)
        {
            bool bResult = false;
            //垂直于该管道不进行XY计算
            PipeExtend<T> otherPipeExtend = new PipeExtend<T>(otherPiping);
            // A riser has no plan direction, so the result is false as soon as exactly one of the
            // two runs is a riser.
            if (this.IsRiserPipe && !RevitToolsHelp.isRiserPiping(otherPiping) || !this.IsRiserPipe && RevitToolsHelp.isRiserPiping(otherPiping))
                return false;

            // Both vectors are flattened to Z=0 before the angle test, so runs that differ only in
            // slope still compare as parallel.
            XYZ vecotrV = new XYZ(this.siderPointLast.Origin.X, this.siderPointLast.Origin.Y, 0) - new XYZ(this.siderPointFirst.Origin.X, this.siderPointFirst.Origin.Y, 0);
            XYZ vecotBend = new XYZ(otherPipeExtend.EndConnector.Origin.X, otherPipeExtend.EndConnector.Origin.Y, 0) - new XYZ(otherPipeExtend.StartConnector.Origin.X, otherPipeExtend.StartConnector.Origin.Y, 0);
            double degrees = vecotrV.AngleTo(vecotBend);

            if (Math.Abs(degrees - Math.PI) < 0.0001 || degrees < 0.0001)
            {
                bResult = true;
            }
            return bResult;
        }

        /// <summary>
        /// Returns -1 when the runs are not parallel. Otherwise it returns the perpendicular
        /// distance from this run's first end to the other run's infinite line; parallel runs along
        /// X at Y=0 and Y=3 give 3.
        /// </summary>
        public double GetDistance(T otherPiping)
        {
            double dResult = -1;
            if (this.IsParallel(otherPiping))
            {
                PipeExtend<T> otherPipeExtend = new PipeExtend<T>(otherPiping);
                Line lineOther = Line.CreateBound(otherPipeExtend.StartConnector.Origin, otherPipeExtend.EndConnector.Origin);
                lineOther.MakeUnbound();
                dResult = lineOther.Distance(this.siderPointFirst.Origin);
            }
            return dResult;
        }

        /// <summary>
        /// Sum of the distances from the point to both ends. It equals the run length only for
        /// points on the segment and grows as the point moves away.
        /// </summary>
        public double GetDistanceSumEnd(XYZ point)
        {
            double dResult = -1;
            dResult = this.siderPointFirst.Origin.DistanceTo(point) + this.siderPointLast.Origin.DistanceTo(point);
            return dResult;
        }

        /// <summary>
        /// Delegates to LineExtend.GetXYDistance with both axes at their real heights.
        /// </summary>
        public double GetXYDistance(T otherPiping)
        {
            double dResult = -1;
            PipeExtend<T> otherPipeExtend = new PipeExtend<T>(otherPiping);
            LineExtend vLineExtend = new LineExtend(this.siderPointFirst.Origin, this.siderPointLast.Origin);
            LineExtend otherLineExtend = new LineExtend(otherPipeExtend.StartConnector.Origin, otherPipeExtend.EndConnector.Origin);
            dResult = vLineExtend.GetXYDistance(otherLineExtend.Line);
            return dResult;
        }

        /// <summary>
        /// Makes the same call as GetXYDistance, but both axes are flattened to Z=0 first.
        /// </summary>
        public double GetXYTouYingDistance(T otherPiping)
        {
            double dResult = -1;

            PipeExtend<T> otherPipeExtend = new PipeExtend<T>(otherPiping);
            LineExtend vLineExtend = new LineExtend(new XYZ(this.siderPointFirst.Origin.X, this.siderPointFirst.Origin.Y, 0), new XYZ(this.siderPointLast.Origin.X, this.siderPointLast.Origin.Y, 0));
            LineExtend otherLineExtend = new LineExtend(new XYZ(otherPipeExtend.StartConnector.Origin.X, otherPipeExtend.StartConnector.Origin.Y, 0),
                new XYZ(otherPipeExtend.siderPointLast.Origin.X, otherPipeExtend.siderPointLast.Origin.Y, 0));
            dResult = vLineExtend.GetXYDistance(otherLineExtend.Line);
            return dResult;
        }

        /// <summary>
        /// Delegates to LineExtend.GetDPLineDistance on the two 3D axes.
        /// </summary>
        public double GetDPPipeDistance(T otherPiping)
        {
            double dResult = -1;
            PipeExtend<T> otherPipeExtend = new PipeExtend<T>(otherPiping);
            LineExtend vLineExtend = new LineExtend(this.siderPointFirst.Origin, this.siderPointLast.Origin);
            LineExtend otherLineExtend = new LineExtend(otherPipeExtend.StartConnector.Origin, otherPipeExtend.EndConnector.Origin);
            dResult = vLineExtend.GetDPLineDistance(otherLineExtend.Line);
            return dResult;
        }

        /// <summary>
        /// Delegates to LineExtend.GetXYVector on the two 3D axes; the zero vector is only the
        /// starting value.
        /// </summary>
        public XYZ GetXYVector(T otherPiping)
        {
            XYZ xyzResult = new XYZ(0, 0, 0);
            PipeExtend<T> otherPipeExtend = new PipeExtend<T>(otherPiping);
            LineExtend vLineExtend = new LineExtend(this.siderPointFirst.Origin, this.siderPointLast.Origin);
            LineExtend otherLineExtend = new LineExtend(otherPipeExtend.StartConnector.Origin, otherPipeExtend.EndConnector.Origin);
            xyzResult = vLineExtend.GetXYVector(otherLineExtend.Line);
            return xyzResult;
        }

        /// <summary>
        /// 得到当前向量指向点的向量
        /// </summary>
        public XYZ GetVectorPoint(XYZ point)
        {
            // Unit vector from the point toward its foot on the infinite axis. An axis along X and
            // the point (3,2,0) give the foot (3,0,0) and the vector (0,-1,0).
            XYZ vResult = new XYZ();

            XYZ pPoint = this.GetLineProject(point);

            vResult = (pPoint - point).Normalize();

            return vResult;
        }

        /// <summary>
        /// Searches the solid edges of the element's geometry for one passing within
        /// MillimeterToFeetSharp(0.1) of the reference point, which must be set. The break exits
        /// only the current solid's edges, so when several solids have such an edge, the match in
        /// the last solid is returned. It returns null when no edge matches.
        /// </summary>
        public Curve GetGlobalEdge()
        {
            Curve cResult = null;
            Options options = new Options();
            options.ComputeReferences = true;
            List<GeometryObject> geoList = this.Piping.get_Geometry(options).ToList();
            foreach (var geoO in geoList)
            {
                if (geoO is Solid)
                {
                    Solid sl = geoO as Solid;
                    EdgeArray edgeArray = sl.Edges;
                    foreach (Edge edge in edgeArray)
                    {
                        if (edge.AsCurve().Distance(this.globalPoint) < RevitToolsHelp.MillimeterToFeetSharp(0.1))
                        {
                            cResult = edge.AsCurve();
                            break;
                        }
                    }
                }
            }
            return cResult;
        }

        /// <summary>
        /// Round ducts return the diameter whatever the argument. Rectangular ducts take the start
        /// connector's BasisX (0) or BasisY (1) and return the length of the first edge whose
        /// direction, from its first tessellation point to its second, matches that axis. An edge
        /// tessellated in the other direction does not match. Other shapes, or no match, give -1.
        /// </summary>
        public double GetDuctWidthOrHeight(int widthOrHeight)
        {
            double dResult = -1;
            if (this.Shape == ConnectorSharp.Round)
            {
                dResult = (this.Piping as Duct).get_Parameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM).AsDouble();
            }
            if (this.Shape == ConnectorSharp.Rect)
            {
                IList<Edge> edges = RevitToolsHelp.GetDuctEdges(this.Piping as Duct);
                XYZ v1 = this.siderPointFirst.Connector.CoordinateSystem.BasisX;
                switch (widthOrHeight)
                {
                    case 0:
                        v1 = this.siderPointFirst.Connector.CoordinateSystem.BasisX;
                        break;
                    case 1:
                        v1 = this.siderPointFirst.Connector.CoordinateSystem.BasisY;
                        break;
                }
                foreach (Edge e in edges)
                {
                    Edge ev = e as Edge;
                    if (ev == null)
                    {
                        continue;
                    }
                    Curve cv = ev.AsCurve();
                    IList<XYZ> xyzS = cv.Tessellate();
                    XYZ v2 = xyzS[0].Subtract(xyzS[1]).Normalize();
                    if (v2.IsAlmostEqualTo(v1, RevitToolsHelp.MillimeterToFeetSharp(0.1)))
                    {
                        dResult = ev.ApproximateLength;
                        break;
                    }
                }

            }

            return dResult;
        }

        /// <summary>
        /// Finds an element joined directly to both runs by comparing the neighbour owners at each
        /// end. The pairs are tested in the order this-first/other-start, this-first/other-end,
        /// this-last/other-start, this-last/other-end. The first pair with the same Id gives the
        /// shared element plus the two run connectors involved. The result is null when the shapes
        /// differ or nothing is shared.
        /// </summary>
        public BetweenConnector GetConnectElement(T otherPiping)
        {
            BetweenConnector connectElements = null;
            PipeExtend<T> pipeExtendOther = new PipeExtend<T>(otherPiping);

            if (this.siderPointFirst.Connector.Shape != pipeExtendOther.siderPointFirst.Connector.Shape)
            {
                return null;
            }

            Element eV1 = this.GetSecondLastConn(this.siderPointFirst.Connector) == null ? null : this.GetSecondLastConn(this.siderPointFirst.Connector).Owner;
            Element eV2 = this.GetSecondLastConn(this.siderPointLast.Connector) == null ? null : this.GetSecondLastConn(this.siderPointLast.Connector).Owner;
            Element eO1 = pipeExtendOther.GetSecondLastConn(pipeExtendOther.StartConnector.Connector) == null ? null : pipeExtendOther.GetSecondLastConn(pipeExtendOther.StartConnector.Connector).Owner;
            Element eO2 = pipeExtendOther.GetSecondLastConn(pipeExtendOther.EndConnector.Connector) == null ? null : pipeExtendOther.GetSecondLastConn(pipeExtendOther.EndConnector.Connector).Owner;

            if (eV1 != null && eO1 != null && eV1.Id == eO1.Id)
            {
                connectElements = new BetweenConnector();
                connectElements.Element = eV1;
                connectElements.StartConnector = this.siderPointFirst.Connector;
                connectElements.EndConnector = pipeExtendOther.StartConnector.Connector;
            }
            else if (eV1 != null && eO2 != null && eV1.Id == eO2.Id)
            {
                connectElements = new BetweenConnector();
                connectElements.Element = eV1;
                connectElements.StartConnector = this.siderPointFirst.Connector;
                connectElements.EndConnector = pipeExtendOther.EndConnector.Connector;
            }
            else if (eV2 != null && eO1 != null && eV2.Id == eO1.Id)
            {
                connectElements = new BetweenConnector();
                connectElements.Element = eV2;
                connectElements.StartConnector = this.siderPointLast.Connector;
                connectElements.EndConnector = pipeExtendOther.StartConnector.Connector;
            }
            else if (eV2 != null && eO2 != null && eV2.Id == eO2.Id)
            {
                connectElements = new BetweenConnector();
                connectElements.Element = eV2;
                connectElements.StartConnector = this.siderPointLast.Connector;
                connectElements.EndConnector = pipeExtendOther.EndConnector.Connector;
            }

            return connectElements;
        }

        /// <summary>
        /// Projects the point onto the bound location curve, so the result is the nearest point on
        /// the run itself; a null input gives null.
        /// </summary>
        public XYZ GetGlobalOnCenterLinePoint(XYZ gPoint)
        {
            XYZ result = null;
            if (gPoint != null)
            {
                Curve localCurve = this.GetLocationCurve();
                IntersectionResult projectRT = new IntersectionResult();
                projectRT = localCurve.Project(gPoint);
                result = projectRT.XYZPoint;
            }
            return result;
        }

        /// <summary>
        /// Treated as rectangular when both the width and height parameters exist on the element.
        /// </summary>
        public bool IsRect()
        {
            bool bResult = false;
            Parameter paraWidth = this.pipingMain.get_Parameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM);
            Parameter paraHeight = this.pipingMain.get_Parameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM);

            if (paraHeight != null && paraWidth != null)
            {
                bResult = true;
            }
            return bResult;

        }

        /// <summary>
        /// Swaps the width and height values, reading both before either is set, and then
        /// regenerates, so 0.8 by 0.4 becomes 0.4 by 0.8. It returns false when the element lacks
        /// either parameter, and it needs an open transaction.
        /// </summary>
        public bool Rotate90()
        {
            bool bResult = false;
            Document dc = this.Piping.Document;
            Parameter paraWidth = this.Piping.get_Parameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM);
            Parameter paraHeight = this.Piping.get_Parameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM);

            if (paraHeight != null && paraWidth != null)
            {
                double dWidth = paraWidth.AsDouble();
                double dHeight = paraHeight.AsDouble();
                paraWidth.Set(dHeight);
                paraHeight.Set(dWidth);
                dc.Regenerate();
                bResult = true;
            }

            return bResult;
        }

        /// <summary>
        /// Bound line between the cached end origins, so the two ends must not coincide.
        /// </summary>
        public Line GetPipingAxis()
        {
            return Line.CreateBound(this.siderPointFirst.Origin, this.siderPointLast.Origin);
        }

        /// <summary>
        /// 判断该管道是否在x轴上
        /// </summary>
        public bool IsXAxis()
        {
            // The direction is compared with +X and -X using the default tolerance of
            // IsAlmostEqualTo.
            bool bResult = false;

            if ((this.siderPointFirst.Origin - this.siderPointLast.Origin).Normalize().IsAlmostEqualTo(new XYZ(1.0, 0.0, 0.0)) ||
                (this.siderPointFirst.Origin - this.siderPointLast.Origin).Normalize().IsAlmostEqualTo(new XYZ(-1.0, 0.0, 0.0)))
            {
                bResult = true;
            }

            return bResult;
        }

        /// <summary>
        /// Same test against +Y and -Y.
        /// </summary>
        public bool IsYAxis()
        {
            bool bResult = false;

            if ((this.siderPointFirst.Origin - this.siderPointLast.Origin).Normalize().IsAlmostEqualTo(new XYZ(0.0, 1.0, 0.0)) ||
                (this.siderPointFirst.Origin - this.siderPointLast.Origin).Normalize().IsAlmostEqualTo(new XYZ(0.0, -1.0, 0.0)))
            {
                bResult = true;
            }

            return bResult;
        }

        /// <summary>
        /// Same test against +Z and -Z; ParameterConvert uses it to skip the offset copy for
        /// vertical runs.
        /// </summary>
        public bool IsZAxis()
        {
            bool bResult = false;

            if ((this.siderPointFirst.Origin - this.siderPointLast.Origin).Normalize().IsAlmostEqualTo(new XYZ(0.0, 0.0, 1.0)) ||
                (this.siderPointFirst.Origin - this.siderPointLast.Origin).Normalize().IsAlmostEqualTo(new XYZ(0.0, 0.0, -1.0)))
            {
                bResult = true;
            }
            return bResult;
        }

        /// <summary>
        /// Chooses which face of this duct a pick point refers to, and reports the kind through
        /// faceType: 11 for an end face, 22 for the bottom, 33 for a side. Non-ducts return null
        /// and leave faceType unchanged. The pick is first projected onto the infinite axis. With
        /// beCheckEnd, a foot within endPointDevision of an end selects that end face. Otherwise a
        /// plan distance from axis to pick of at most a quarter of the width selects the bottom,
        /// and anything farther selects the nearer side.
        /// </summary>
        public PlanarFace GetDuctConnFace(XYZ pickPoint, double endPointDevision, ref int faceType,bool beCheckEnd = false)
        {
            PlanarFace faceResult = null;
            if (!(this.pipingMain is Duct))
            {
                return faceResult;
            }

            Duct thisDuct = this.pipingMain as Duct;
            IList<PlanarFace> pfList = RevitToolsHelp.GetDuctSurface(thisDuct);
            // A quarter of the width or diameter: a duct 0.8 wide gives 0.2, so a pick within 0.2
            // of the axis in plan counts as on the bottom.
            double thisRadius = this.GetWeightOrDiameter() / 4;

            XYZ lineP = this.GetLineProject(pickPoint);
            double startpointDistance = this.StartConnector.Origin.DistanceTo(lineP);
            double endpointDistance = this.EndConnector.Origin.DistanceTo(lineP);

            if (beCheckEnd)
            {
                if (startpointDistance <= endPointDevision)
                {
                    faceResult = this.GetStartFace(pfList, this.StartConnector.Origin);
                    faceType = 11;
                }
                else if (endpointDistance <= endPointDevision)
                {
                    faceResult = this.GetStartFace(pfList, this.EndConnector.Origin);
                    faceType = 11;
                }
                else if (this.GetDistancePoint(lineP, pickPoint) <= thisRadius)
                {
                    faceResult = this.GetFacePlanarFaceBottom(pfList);
                    faceType = 22;
                }
                else
                {
                    faceResult = this.GetFacePlanarFace(pfList, pickPoint);
                    faceType = 33;
                }
                return faceResult;
            }
            else
            {
                if (this.GetDistancePoint(lineP, pickPoint) <= thisRadius)
                {
                    faceResult = this.GetFacePlanarFaceBottom(pfList);
                    faceType = 22;
                }
                else
                {
                    faceResult = this.GetFacePlanarFace(pfList, pickPoint);
                    faceType = 33;
                }
                return faceResult;
            }

        }

        /// <summary>
        /// Horizontal distance: the second point is moved to the first point's height before
        /// measuring.
        /// </summary>
        private double GetDistancePoint(XYZ xyzP, XYZ xyzNormal)
        {
            double result = 0;
            xyzNormal = new XYZ(xyzNormal.X, xyzNormal.Y, xyzP.Z);
            result = xyzP.DistanceTo(xyzNormal);
            return result;
        }

        /// <summary>
        /// Keeps faces whose normal lies neither along the run's plan direction (end faces) nor
        /// vertically (top and bottom), and onto which relativePoint projects. With exactly two
        /// such side faces it returns the nearer one; otherwise it returns null. The plan direction
        /// uses the first face's origin height for both ends, so a sloped run is judged by its plan
        /// direction. pfs must not be empty.
        /// </summary>
        private PlanarFace GetFacePlanarFace(IList<PlanarFace> pfs, XYZ relativePoint)
        {
            PlanarFace pfResult = null;
            IList<PlanarFace> rSides = new List<PlanarFace>();
            double rDistance = 0.0001;
            // Faces whose normal is this +Z vector or its negation are the top and bottom, and are
            // skipped along with the end faces.
            XYZ startPoint = new XYZ(0, 0, 1);
            XYZ startConn = new XYZ(this.StartConnector.Origin.X, this.StartConnector.Origin.Y, pfs[0].Origin.Z);
            XYZ endConn = new XYZ(this.EndConnector.Origin.X, this.EndConnector.Origin.Y, pfs[0].Origin.Z);
            XYZ newV = (endConn - startConn).Normalize();

            foreach (PlanarFace pf in pfs)
            {
                if (RevitVersionExtension.FaceNormal(pf).IsAlmostEqualTo(newV, rDistance) ||
                    RevitVersionExtension.FaceNormal(pf).IsAlmostEqualTo((newV * -1), rDistance) ||
                    RevitVersionExtension.FaceNormal(pf).IsAlmostEqualTo(startPoint, rDistance) ||
                    RevitVersionExtension.FaceNormal(pf).IsAlmostEqualTo(-1 * startPoint, rDistance))
                {
                    continue;
                }
                else if (pf.Project(relativePoint) != null)
                {
                    rSides.Add(pf);
                }
            }

            // Any count other than two side faces, for example when the pick projects onto neither
            // side, yields null.
            if (rSides.Count != 2)
            {
                return pfResult;
            }
            double distanceFirst = rSides[0].Project(relativePoint).Distance;

            double distancLast = rSides[1].Project(relativePoint).Distance;

            pfResult = distanceFirst < distancLast ? rSides[0] : rSides[1];

            return pfResult;
        }

        /// <summary>
        /// Keeps faces whose normal runs along the run's plan direction in either sense, which are
        /// the two end faces. With exactly two it returns the one nearer relativePoint, or the
        /// first on a tie; otherwise it returns null.
        /// </summary>
        private PlanarFace GetStartFace(IList<PlanarFace> pfs, XYZ relativePoint)
        {
            PlanarFace face = null;
            IList<PlanarFace> rFace = new List<PlanarFace>();

            XYZ startConn = new XYZ(this.StartConnector.Origin.X, this.StartConnector.Origin.Y, pfs[0].Origin.Z);
            XYZ endConn = new XYZ(this.EndConnector.Origin.X, this.EndConnector.Origin.Y, pfs[0].Origin.Z);
            XYZ newV = (endConn - startConn).Normalize();

            foreach (PlanarFace pf in pfs)
            {
                XYZ faceO = pf.Origin;

                if (RevitVersionExtension.FaceNormal(pf).IsAlmostEqualTo(newV, 0.001) ||
                    RevitVersionExtension.FaceNormal(pf).IsAlmostEqualTo(newV * -1, 0.001))
                {
                    rFace.Add(pf);
                }
            }
            if (rFace == null || rFace.Count != 2)
            {
                return face;
            }

            double distanceFirst = rFace[0].Project(relativePoint).Distance;

            double distancLast = rFace[1].Project(relativePoint).Distance;

            face = distanceFirst > distancLast ? rFace[1] : rFace[0];

            return face;
        }

        /// <summary>
        /// Returns the first face whose normal points straight down within 0.001, or null when no
        /// face qualifies.
        /// </summary>
        private PlanarFace GetFacePlanarFaceBottom(IList<PlanarFace> pfs)
        {
            PlanarFace pfResult = null;
            XYZ downPoint = new XYZ(0, 0, -1);
            foreach (PlanarFace pf in pfs)
            {
                if (RevitVersionExtension.FaceNormal(pf).IsAlmostEqualTo(downPoint, 0.001))
                {
                    pfResult = pf;
                    break;
                }
            }
            return pfResult;
        }
        /// <summary>
        /// 获取系统单元Id
        /// </summary>
        public ElementId GetSystemElementId()
        {
            // Reads the duct or pipe system-type parameter; it returns null for other elements or
            // when the parameter is missing.
            Parameter pResult = null;
            if (this.pipingMain is Duct)
            {
                pResult = this.pipingMain.get_Parameter(BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM);
            }
            else if (this.pipingMain is Pipe)
            {
                pResult = this.pipingMain.get_Parameter(BuiltInParameter.RBS_PIPE_SYSTEM_TYPE_PARAM);
            }
            if (pResult != null)
            {
                return pResult.AsElementId();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 得到投影在XY面的线
        /// </summary>
        public LineExtend GetXYProject()
        {
            // Drops Z from both ends. A riser, whose ends coincide in plan, has no plan line and
            // returns null.
            XYZ startP = new XYZ(this.siderPointFirst.Origin.X, this.siderPointFirst.Origin.Y, 0);
            XYZ endp = new XYZ(this.siderPointLast.Origin.X, this.siderPointLast.Origin.Y, 0);
            LineExtend line = null;
            if (!startP.IsAlmostEqualTo(endp))
            {
                line = new LineExtend(startP, endp);
            }
            return line;
        }

        /// <summary>
        /// 得到管道头尾点(按大小排序)
        /// </summary>
        /// <returns></returns>
        public List<XYZ> GetSlopPipeEndPoint()
        {
            // Lower end first; equal heights put the end connector first.
            List<XYZ> xyzs = new List<XYZ>();
            if (this.StartConnector.Origin.Z < this.EndConnector.Origin.Z)
            {
                xyzs.Insert(0, this.StartConnector.Origin);
                xyzs.Insert(1, this.EndConnector.Origin);
            }
            else
            {
                xyzs.Insert(0, this.EndConnector.Origin);
                xyzs.Insert(1, this.StartConnector.Origin);
            }
            return xyzs;
        }

        /// <summary>
        /// 处理管道的位置(MEPCurve)
        /// </summary>
        /// <returns></returns>
        public int CheckPipingsPosition(T otherPiping)
        {
            // Returns a relation code: 10 for collinear runs. Parallel runs give 11 when both are
            // horizontal at one height or their plan lines coincide, and 21 otherwise.
            // Non-parallel runs whose unbounded lines meet give 14, 13 or 12 when the point is
            // interior to both runs, one run or neither. Skew runs give 24, 23 or 22 by the same
            // rule, using each run's closest point. The code is 0 when none of these applies.
            // Interior means more than diameterThis from each end.
            int iResult = 0;
            PipeExtend<T> otherPipeExtend = new PipeExtend<T>(otherPiping);

            XYZ pointIn = this.IntersectionPoint(otherPipeExtend.Piping);
            // Size used as the end margin: the Diameter when the diameter parameter exists,
            // otherwise the mean of width and height, so a 0.8 by 0.4 duct uses 0.6.
            double diameterThis = 0;
            if (this.pipingMain is Duct && this.pipingMain.get_Parameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM) != null)
            {
                diameterThis = this.pipingMain.Diameter;
            }
            else if (this.pipingMain is Pipe && this.pipingMain.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM) != null)
            {
                diameterThis = this.pipingMain.Diameter;
            }
            else
            {
                diameterThis = (this.pipingMain.Width + this.pipingMain.Height) / 2;
            }


            // Collinearity is checked before parallelism, because collinear runs are also
            // parallel.
            if (this.IsPipingOnLine(otherPipeExtend.Piping))
            {
                iResult = 10;
                return iResult;
            }
            if (this.IsParallel(otherPipeExtend.Piping))
            {

                if (Math.Abs(this.siderPointFirst.Origin.Z - this.siderPointLast.Origin.Z) < 0.0001 && Math.Abs(otherPipeExtend.siderPointFirst.Origin.Z - otherPipeExtend.siderPointLast.Origin.Z) < 0.0001 &&
                    Math.Abs(this.siderPointFirst.Origin.Z - otherPipeExtend.siderPointFirst.Origin.Z) < 0.0001)
                {
                    iResult = 11;
                    return iResult;
                }

                //已处理两管道位置相交
                if (this.GetXYProject() == null || otherPipeExtend.GetXYProject() == null)
                {
                    // A vertical run has no plan line, so plan collinearity cannot be tested, and
                    // this branch gives 21.
                    if (this.JudgeMinHeight(otherPipeExtend) == 0)
                    {
                        iResult = 21;
                    }
                    else
                    {
                        //处理管道的相对位置问题，须同时得距离值与平行值
                        iResult = 21;
                    }
                }
                else if (this.GetXYProject().IsLineOnLine(otherPipeExtend.GetXYProject().Line))
                {
                    iResult = 11;
                }
                else
                {
                    iResult = 21;
                }
                return iResult;
            }
            else
            {
                //任一点为空时return
                if (pointIn != null)
                {
                    // An intersection closer than diameterThis to an end counts as lying at that
                    // end rather than inside the run.
                    if (this.IsPointOnPipingCurve(pointIn, diameterThis) && otherPipeExtend.IsPointOnPipingCurve(pointIn, diameterThis))
                    {
                        iResult = 14;
                    }
                    else if (this.IsPointOnPipingCurve(pointIn, diameterThis) || otherPipeExtend.IsPointOnPipingCurve(pointIn, diameterThis))
                    {
                        iResult = 13;
                    }
                    else
                    {
                        iResult = 12;
                    }
                    return iResult;
                }

                // Skew case: on each run, the point is where the other run's two ends project to a
                // single point.
                XYZ pT = this.GetDefferentPlaneInstersection(otherPipeExtend.Piping);
                XYZ otherPT = otherPipeExtend.GetDefferentPlaneInstersection(this.pipingMain);
                if (pT != null && otherPT != null)
                {
                    if (this.IsPointOnPipingCurve(pT, diameterThis) && otherPipeExtend.IsPointOnPipingCurve(otherPT, diameterThis))
                    {
                        iResult = 24;
                    }
                    else if (this.IsPointOnPipingCurve(pT, diameterThis) || otherPipeExtend.IsPointOnPipingCurve(otherPT, diameterThis))
                    {
                        iResult = 23;
                    }
                    else
                    {
                        iResult = 22;
                    }
                }

            }
            return iResult;
        }

        /// <summary>
        /// Returns 0 when the two runs' height ranges do not overlap and 1 when they do. This run
        /// spanning 0..2 and the other 3..5 give 0; this run spanning 0..4 and the other 3..5 give
        /// 1.
        /// </summary>
        private int JudgeMinHeight(PipeExtend<T> otherPipeExtend)
        {
            int iResult = 0;
            //得到大小管道起始点
            double minThisZ = 0;
            double maxThisZ = 0;
            double minOtherZ = 0;
            double maxOtherZ = 0;
            if (this.siderPointFirst.Origin.Z > this.siderPointLast.Origin.Z)
            {
                minThisZ = this.siderPointLast.Origin.Z;
                maxThisZ = this.siderPointFirst.Origin.Z;
            }
            else
            {
                maxThisZ = this.siderPointLast.Origin.Z;
                minThisZ = this.siderPointFirst.Origin.Z;
            }

            if (otherPipeExtend.StartConnector.Origin.Z > otherPipeExtend.EndConnector.Origin.Z)
            {
                minOtherZ = otherPipeExtend.EndConnector.Origin.Z;
                maxOtherZ = otherPipeExtend.StartConnector.Origin.Z;
            }
            else
            {
                maxOtherZ = otherPipeExtend.EndConnector.Origin.Z;
                minOtherZ = otherPipeExtend.StartConnector.Origin.Z;
            }

            if (minThisZ > maxOtherZ)
            {
                iResult = 0;
            }
            else if (maxThisZ < minOtherZ)
            {
                iResult = 0;
            }
            else
            {
                iResult = 1;
            }
            return iResult;
        }

        /// <summary>
        /// 得到两条线在不同平面的相交的点（一条线的点在另一条的线延长在，点到线的距离）
        /// </summary>
        /// <returns></returns>
        public XYZ GetDefferentPlaneInstersection(T otherPiping)
        {
            // Projects both ends of the other run onto this run's infinite axis. The two
            // projections coincide only when the other run is perpendicular to this axis, and that
            // shared foot is returned unless the runs are parallel. For this run along X and the
            // other from (3,1,5) to (3,4,2), both ends project to (3,0,0).
            XYZ intersectionOnOtherPoint = null;
            PipeExtend<T> otherPipeExtend = new PipeExtend<T>(otherPiping);

            XYZ projectPointStart = this.GetProject(otherPipeExtend.StartConnector.Origin, true);
            XYZ projectPointEnd = this.GetProject(otherPipeExtend.EndConnector.Origin, true);

            if (projectPointStart.IsAlmostEqualTo(projectPointEnd) && !this.IsParallel(otherPiping))
            {
                intersectionOnOtherPoint = projectPointStart;
            }
            return intersectionOnOtherPoint;
        }

        /// <summary>
        /// True only when this run is horizontal, the other run is horizontal, and both sit at the
        /// same height within 0.0001.
        /// </summary>
        public bool IsSamePlan(T otherPiping)
        {
            bool bResult = false;
            Curve c = (otherPiping.Location as LocationCurve).Curve;
            if (Math.Abs(this.siderPointFirst.Origin.Z - this.siderPointLast.Origin.Z) < 0.0001 && Math.Abs(this.siderPointFirst.Origin.Z - c.GetEndPoint(0).Z) < 0.0001 && Math.Abs(c.GetEndPoint(0).Z - c.GetEndPoint(1).Z) < 0.0001)
            {
                bResult = true;
            }
            return bResult;
        }

        /// <summary>
        /// Looks for a free (unconnected) end of one run that lines up with the other run. The end
        /// is offset by the XY vector and distance to the other run and placed at the other run's
        /// height, and it must coincide with the end's projection onto the other run. The method
        /// returns that end and its projection, or an empty list. Ends of the smaller-diameter run
        /// are tried first; on equal diameters this run's ends go first.
        /// </summary>
        public IList<XYZ> GetAppAndEndPoint(T otherPiping)
        {
            IList<XYZ> result = new List<XYZ>();
            bool beResult = false;
            PipeExtend<T> otherPipeExtend = new PipeExtend<T>(otherPiping);

            if (this.GetDiameter() > otherPipeExtend.GetDiameter())
            {
                if (!otherPipeExtend.StartConnector.Connector.IsConnected)
                {
                    // The end is shifted by the XY unit vector times the XY distance and then
                    // given this run's height; it must land on the end's projection onto this run.
                    XYZ lineOPoint = otherPipeExtend.StartConnector.Origin - otherPipeExtend.GetXYVector(this.pipingMain) * otherPipeExtend.GetXYDistance(this.pipingMain);
                    XYZ lineOPointMidP = new XYZ(lineOPoint.X, lineOPoint.Y, this.siderPointFirst.Origin.Z);

                    // Projects onto the bounded axis; ends for which no projection is returned are
                    // skipped by the null check.
                    XYZ projectPoint = this.GetProject(otherPipeExtend.siderPointFirst.Origin);

                    if (projectPoint != null)
                    {
                        if (lineOPointMidP.IsAlmostEqualTo(projectPoint))
                        {
                            result.Add(otherPipeExtend.StartConnector.Origin);
                            result.Add(projectPoint);
                            beResult = true;
                        }
                    }
                }
                if (!otherPipeExtend.EndConnector.Connector.IsConnected && !beResult)
                {
                    XYZ lineOPoint = otherPipeExtend.EndConnector.Origin - otherPipeExtend.GetXYVector(this.pipingMain) * otherPipeExtend.GetXYDistance(this.pipingMain);
                    XYZ lineOPointMidP = new XYZ(lineOPoint.X, lineOPoint.Y, this.siderPointLast.Origin.Z);

                    XYZ projectPoint = this.GetProject(otherPipeExtend.EndConnector.Origin);

                    if (projectPoint != null)
                    {
                        if (lineOPointMidP.IsAlmostEqualTo(projectPoint))
                        {
                            result.Add(otherPipeExtend.EndConnector.Origin);
                            result.Add(projectPoint);
                            beResult = true;
                        }
                    }
                }
                if (!this.siderPointFirst.Connector.IsConnected && !beResult)
                {
                    XYZ lineOPoint = this.siderPointFirst.Origin - this.GetXYVector(otherPipeExtend.Piping) * this.GetXYDistance(otherPipeExtend.Piping);
                    XYZ lineOPointMidP = new XYZ(lineOPoint.X, lineOPoint.Y, otherPipeExtend.StartConnector.Origin.Z);

                    XYZ projectPoint = otherPipeExtend.GetProject(this.StartConnector.Origin);
                    if (projectPoint != null)
                    {
                        if (lineOPointMidP.IsAlmostEqualTo(projectPoint))
                        {
                            result.Add(this.siderPointFirst.Origin);
                            result.Add(projectPoint);
                            beResult = true;
                        }
                    }
                }
                if (!this.siderPointLast.Connector.IsConnected && !beResult)
                {
                    XYZ lineOPoint = this.siderPointLast.Origin - this.GetXYVector(otherPipeExtend.Piping) * this.GetXYDistance(otherPipeExtend.Piping);
                    XYZ lineOPointMidP = new XYZ(lineOPoint.X, lineOPoint.Y, otherPipeExtend.EndConnector.Origin.Z);

                    XYZ projectPoint = otherPipeExtend.GetProject(this.siderPointLast.Origin);
                    if (projectPoint != null)
                    {
                        if (lineOPointMidP.IsAlmostEqualTo(projectPoint))
                        {
                            result.Add(this.siderPointLast.Origin);
                            result.Add(projectPoint);
                            beResult = true;
                        }
                    }
                }

            }
            else
            {
                if (!this.siderPointFirst.Connector.IsConnected)
                {
                    XYZ lineOPoint = this.siderPointFirst.Origin - this.GetXYVector(otherPipeExtend.Piping) * this.GetXYDistance(otherPipeExtend.Piping);
                    XYZ lineOPointMidP = new XYZ(lineOPoint.X, lineOPoint.Y, otherPipeExtend.siderPointFirst.Origin.Z);

                    XYZ projectPoint = otherPipeExtend.GetProject(this.siderPointFirst.Origin);
                    if (projectPoint != null)
                    {
                        if (lineOPointMidP.IsAlmostEqualTo(projectPoint))
                        {
                            result.Add(this.siderPointFirst.Origin);
                            result.Add(projectPoint);
                            beResult = true;
                        }
                    }
                }
                if (!this.siderPointLast.Connector.IsConnected && !beResult)
                {
                    XYZ lineOPoint = this.siderPointLast.Origin - this.GetXYVector(otherPipeExtend.Piping) * this.GetXYDistance(otherPipeExtend.Piping);
                    XYZ lineOPointMidP = new XYZ(lineOPoint.X, lineOPoint.Y, otherPipeExtend.EndConnector.Origin.Z);

                    XYZ projectPoint = otherPipeExtend.GetProject(this.siderPointLast.Origin);

                    if (projectPoint != null)
                    {
                        if (lineOPointMidP.IsAlmostEqualTo(projectPoint))
                        {
                            result.Add(this.siderPointLast.Origin);
                            result.Add(projectPoint);
                            beResult = true;
                        }
                    }
                }
                if (!otherPipeExtend.StartConnector.Connector.IsConnected && !beResult)
                {
                    XYZ lineOPoint = otherPipeExtend.StartConnector.Origin - otherPipeExtend.GetXYVector(this.pipingMain) * otherPipeExtend.GetXYDistance(this.pipingMain);
                    XYZ lineOPointMidP = new XYZ(lineOPoint.X, lineOPoint.Y, this.siderPointFirst.Origin.Z);

                    XYZ projectPoint = this.GetProject(otherPipeExtend.siderPointFirst.Origin);

                    if (projectPoint != null)
                    {
                        if (lineOPointMidP.IsAlmostEqualTo(projectPoint))
                        {
                            result.Add(otherPipeExtend.StartConnector.Origin);
                            result.Add(projectPoint);
                            beResult = true;
                        }
                    }
                }
                if (!otherPipeExtend.EndConnector.Connector.IsConnected && !beResult)
                {
                    XYZ lineOPoint = otherPipeExtend.EndConnector.Origin - otherPipeExtend.GetXYVector(this.pipingMain) * otherPipeExtend.GetXYDistance(this.pipingMain);
                    XYZ lineOPointMidP = new XYZ(lineOPoint.X, lineOPoint.Y, this.siderPointLast.Origin.Z);

                    XYZ projectPoint = this.GetProject(otherPipeExtend.EndConnector.Origin);

                    if (projectPoint != null)
                    {
                        if (lineOPointMidP.IsAlmostEqualTo(projectPoint))
                        {
                            result.Add(otherPipeExtend.EndConnector.Origin);
                            result.Add(projectPoint);
                            beResult = true;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 得到次管道对于该管道的投影点
        /// </summary>
        public XYZ GetProject(XYZ point)
        {
            // Projection onto the segment between the cached ends, as LineExtend.GetProject
            // computes it, without unbounding the line.
            LineExtend lineExtend = new LineExtend(this.siderPointFirst.Origin, this.siderPointLast.Origin);
            return lineExtend.GetProject(point);
        }
        /// <summary>
        /// 得到次管道对于该管道的投影点
        /// </summary>
        public XYZ GetProjectPoint(XYZ point, bool unBound = true)
        {
            // Same as GetProject(XYZ) when unBound is false; otherwise the line is unbounded
            // first, as in GetLineProject.
            LineExtend lineExtend = new LineExtend(this.siderPointFirst.Origin, this.siderPointLast.Origin);
            if(unBound) lineExtend.MakeUnBound();
            return lineExtend.GetProject(point);
        }

        /// <summary>
        /// Projects the instance's location point onto the bounded axis.
        /// </summary>
        public XYZ GetProject(FamilyInstance fi)
        {
            XYZ loctionPoint = RevitToolsHelp.GetLoctaionPoint(fi);
            return this.GetProject(loctionPoint);
        }

        /// <summary>
        /// 得到延长线上的投影点
        /// </summary>
        public XYZ GetProject(XYZ point, bool unBound)
        {
            // Projects onto the axis after unbounding it, as GetLineProject does.
            LineExtend lineExtend = new LineExtend(this.siderPointFirst.Origin, this.siderPointLast.Origin);
            lineExtend.MakeUnBound();

            return lineExtend.GetProject(point);
        }

        /// <summary>
        /// Projects the instance's location point onto the unbounded axis.
        /// </summary>
        public XYZ GetProject(FamilyInstance fi, bool unBound)
        {
            XYZ loctionPoint = RevitToolsHelp.GetLoctaionPoint(fi);
            return this.GetProject(loctionPoint, true);
        }

        /// <summary>
        /// Foot of the perpendicular from point onto the axis line, extended past both ends.
        /// </summary>
        public XYZ GetLineProject(XYZ point)
        {
            LineExtend lineExtend = new LineExtend(this.siderPointFirst.Origin, this.siderPointLast.Origin);
            lineExtend.MakeUnBound();

            return lineExtend.GetProject(point);
        }

        /// <summary>
        /// Pipes only; ducts, and pipes lacking the parameter, give 0.
        /// </summary>
        public double GetOuterDiameter()
        {
            Parameter outerDiameterPara = null;
            double resultD = 0;
            if (this.pipingMain is Pipe)
            {
                outerDiameterPara = this.pipingMain.get_Parameter(BuiltInParameter.RBS_PIPE_OUTER_DIAMETER);
            }

            if (outerDiameterPara != null)
            {
                resultD = outerDiameterPara.AsDouble();
            }
            return resultD;
        }

        /// <summary>
        /// Nominal diameter of a duct or pipe, or 0 when the element has no such parameter.
        /// </summary>
        public double GetDiameter()
        {
            Parameter diameterPara = null;
            double resultD = 0;
            if (this.pipingMain is Duct)
            {
                diameterPara = this.pipingMain.get_Parameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM);
            }
            else if (this.pipingMain is Pipe)
            {
                diameterPara = this.pipingMain.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
            }

            if (diameterPara != null)
            {
                resultD = diameterPara.AsDouble();
            }
            return resultD;
        }

        /// <summary>
        /// The argument is divided by 304.8, the number of millimetres in a foot, so callers pass
        /// millimetres while the parameter stores Revit's internal feet. It returns false when the
        /// parameter is missing or the set fails.
        /// </summary>
        public bool SetDiameter(double diameter)
        {
            Parameter diameterPara = null;
            bool beResult = false;
            if (this.pipingMain is Duct)
            {
                diameterPara = this.pipingMain.get_Parameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM);
            }
            else if (this.pipingMain is Pipe)
            {
                diameterPara = this.pipingMain.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
            }

            if (diameterPara != null)
            {
                if (diameterPara.Set(diameter / 304.8))
                {
                    beResult = true;
                }
            }
            return beResult;
        }

        /// <summary>
        /// Both branches write the start-level parameter; other MEPCurve kinds return false.
        /// </summary>
        public bool SetLevel(ElementId elementId)
        {
            Parameter levelPara = null;
            bool beResult = false;
            if (this.pipingMain is Duct)
            {
                levelPara = this.pipingMain.get_Parameter(BuiltInParameter.RBS_START_LEVEL_PARAM);
            }
            else if (this.pipingMain is Pipe)
            {
                levelPara = this.pipingMain.get_Parameter(BuiltInParameter.RBS_START_LEVEL_PARAM);
            }

            if (levelPara != null)
            {
                if (levelPara.Set(elementId))
                {
                    beResult = true;
                }
            }
            return beResult;
        }

        /// <summary>
        /// Only the field matching the element kind is filled from the start connector; the other
        /// field keeps its default.
        /// </summary>
        public HYPipingSystemType GetConnectorPipingSystemType()
        {
            HYPipingSystemType hyPST;
            hyPST = new HYPipingSystemType();

            if (this.pipingMain is Duct)
            {
                hyPST.ductSystemType = this.StartConnector.Connector.DuctSystemType;
            }
            else if (this.pipingMain is Pipe)
            {
                hyPST.pipeSystemType = this.StartConnector.Connector.PipeSystemType;
            }


            return hyPST;
        }

        /// <summary>
        /// 管道合并
        /// </summary>
        public bool Combine(T otherPiping)
        {
            // Merges another run into this one. It refuses when either facing end is connected.
            // Inside a SubTransaction it then stretches this element from its outer end to the
            // other run's outer end, moves the connections on those outer ends over, and deletes
            // the other element. It needs an open transaction, and the finally block rolls back
            // whenever the commit was not reached.
            SubTransaction subT = null;
            try
            {
                Document document = this.pipingMain.Document;
                IList<Connector> connectors = new List<Connector>();
                connectors = this.GetAppropriateConnector(otherPiping);
                if (connectors.Count > 1)
                {
                    // Facing ends that already carry a fitting stop the merge with an exception
                    // before any change is made.
                    if (connectors[0].IsConnected || connectors[1].IsConnected)
                    {
                        throw new Exception("连接件处存在过渡段，暂时无法合并管道");
                    }
                }

                subT = new SubTransaction(document);
                subT.Start();
                bool beCombine = false;

                XYZ newStart = null;
                XYZ newEnd = null;
                // The outermost pair: this run's end far from the other run, and the other run's
                // end far from this one. For this run (0,0,0)-(5,0,0) and the other
                // (6,0,0)-(10,0,0) they are (0,0,0) and (10,0,0), which become the new curve.
                IList<Connector> newPipingConnList = this.GetDistanceConnector(otherPiping);
                //存储若有过渡段的连接件
                List<Connector> connectorsB = new List<Connector>();
                // Neighbours of those outer ends are detached and remembered before the curve is
                // reset, then reattached below to whichever new end lies on their origin.
                foreach (Connector conn in newPipingConnList)
                {
                    if (conn == null)
                    {
                        continue;
                    }
                    if (conn.IsConnected)
                    {
                        Connector secondLast = this.GetSecondLastConn(conn);
                        connectorsB.Add(secondLast);
                        conn.DisconnectFrom(secondLast);
                    }
                }
                if (newPipingConnList != null)
                {
                    if (newPipingConnList.Count > 1)
                    {
                        newStart = newPipingConnList[0].Origin;

                        newEnd = newPipingConnList[1].Origin;
                    }
                }

                if (newStart != null && newEnd != null)
                {
                    Line newLocationC = Line.CreateBound(newStart, newEnd);

                    LocationCurve lc = this.pipingMain.Location as LocationCurve;
                    lc.Curve = newLocationC;
                    document.Regenerate();

                    // Refreshes the cached ends so that the origin matching below compares against
                    // the stretched run.
                    this.ReLocation(this.pipingMain);

                    foreach (Connector conn in connectorsB)
                    {
                        if (conn == null)
                        {
                            continue;
                        }
                        if (conn.Origin.IsAlmostEqualTo(this.siderPointFirst.Origin))
                        {
                            // A remembered neighbour is reattached to the end on its origin; one
                            // matching neither end stays disconnected.
                            this.siderPointFirst.Connector.ConnectTo(conn);
                        }
                        else if (conn.Origin.IsAlmostEqualTo(this.siderPointLast.Origin))
                        {
                            this.siderPointLast.Connector.ConnectTo(conn);
                        }
                    }


                    beCombine = true;
                    // The other run is deleted only after its outer neighbour has been moved onto
                    // this element.
                    document.Delete((otherPiping as Element).Id);
                    document.Regenerate();
                }

                subT.Commit();
                return beCombine;
            }
            catch (Exception ex)
            {
                // Rethrowing leaves the rollback to the finally block.
                throw ex;
            }
            finally
            {
                // Runs on success and on failure; anything not committed, including after an
                // exception from Delete or ConnectTo, is rolled back.
                if (subT != null)
                {
                    TransactionStatus tranS = subT.GetStatus();
                    if (tranS != TransactionStatus.Committed)
                    {
                        subT.RollBack();
                    }
                }
            }

        }

        /// <summary>
        /// 管道合并
        /// </summary>
        public bool Combine(T otherPiping, ref Pipe thisPipe)
        {
            // Performs the same merge as Combine(T): the facing-end check, the outer-end stretch
            // inside a SubTransaction, reconnection, deletion of the other run, and rollback on
            // failure.
            SubTransaction subT = null;
            try
            {
                Document document = this.pipingMain.Document;
                IList<Connector> connectors = new List<Connector>();
                connectors = this.GetAppropriateConnector(otherPiping);
                if (connectors.Count > 1)
                {
                    if (connectors[0].IsConnected || connectors[1].IsConnected)
                    {
                        throw new Exception("连接件处存在过渡段，暂时无法合并管道");
                    }
                }

                subT = new SubTransaction(document);
                subT.Start();
                bool beCombine = false;

                XYZ newStart = null;
                XYZ newEnd = null;
                IList<Connector> newPipingConnList = this.GetDistanceConnector(otherPiping);
                //存储若有过渡段的连接件
                List<Connector> connectorsB = new List<Connector>();
                foreach (Connector conn in newPipingConnList)
                {
                    if (conn == null)
                    {
                        continue;
                    }
                    if (conn.IsConnected)
                    {
                        Connector secondLast = this.GetSecondLastConn(conn);
                        connectorsB.Add(secondLast);
                        conn.DisconnectFrom(secondLast);
                    }
                }
                if (newPipingConnList != null)
                {
                    if (newPipingConnList.Count > 1)
                    {
                        newStart = newPipingConnList[0].Origin;

                        newEnd = newPipingConnList[1].Origin;
                    }
                }

                if (newStart != null && newEnd != null)
                {
                    Line newLocationC = Line.CreateBound(newStart, newEnd);

                    LocationCurve lc = this.pipingMain.Location as LocationCurve;
                    lc.Curve = newLocationC;
                    document.Regenerate();

                    this.ReLocation(this.pipingMain);

                    foreach (Connector conn in connectorsB)
                    {
                        if (conn == null)
                        {
                            continue;
                        }
                        if (conn.Origin.IsAlmostEqualTo(this.siderPointFirst.Origin))
                        {
                            this.siderPointFirst.Connector.ConnectTo(conn);
                        }
                        else if (conn.Origin.IsAlmostEqualTo(this.siderPointLast.Origin))
                        {
                            this.siderPointLast.Connector.ConnectTo(conn);
                        }
                    }


                    beCombine = true;
                    document.Delete((otherPiping as Element).Id);
                    document.Regenerate();
                }

                subT.Commit();
                return beCombine;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (subT != null)
                {
                    TransactionStatus tranS = subT.GetStatus();
                    if (tranS != TransactionStatus.Committed)
                    {
                        subT.RollBack();
                    }
                }
            }

        }

        /// <summary>
        /// Returns the outer pair that Combine uses: the other run's end farther from this run's
        /// first end, then this run's end farther from that other end. The list holds this run's
        /// connector first, and ties fall to the else branches.
        /// </summary>
        public List<Connector> GetDistanceConnector(T otherPiping)
        {
            PipeExtend<T> otherPipeExtend = new PipeExtend<T>(otherPiping);
            List<Connector> connectors = new List<Connector>();
            Connector newStartConn = null;
            Connector newEndConn = null;


            if (this.siderPointFirst.Origin.DistanceTo(otherPipeExtend.StartConnector.Origin) > this.siderPointFirst.Origin.DistanceTo(otherPipeExtend.EndConnector.Origin))
            {
                if (this.siderPointFirst.Origin.DistanceTo(otherPipeExtend.StartConnector.Origin) > this.siderPointLast.Origin.DistanceTo(otherPipeExtend.StartConnector.Origin))
                {
                    newStartConn = this.siderPointFirst.Connector;
                    newEndConn = otherPipeExtend.StartConnector.Connector;
                }
                else
                {
                    newStartConn = this.siderPointLast.Connector;
                    newEndConn = otherPipeExtend.StartConnector.Connector;
                }
            }
            else
            {
                if (this.siderPointFirst.Origin.DistanceTo(otherPipeExtend.EndConnector.Origin) > this.siderPointLast.Origin.DistanceTo(otherPipeExtend.EndConnector.Origin))
                {
                    newStartConn = this.siderPointFirst.Connector;
                    newEndConn = otherPipeExtend.EndConnector.Connector;
                }
                else
                {
                    newStartConn = this.siderPointLast.Connector;
                    newEndConn = otherPipeExtend.EndConnector.Connector;
                }
            }


            if (newStartConn != null && newEndConn != null)
            {
                connectors.Add(newStartConn);
                connectors.Add(newEndConn);
            }
            return connectors;
        }

        /// <summary>
        /// Returns the end farther from the point; a tie returns the last end.
        /// </summary>
        public Connector GetDistanceConnector(XYZ xyz)
        {
            Connector newConn = null;

            newConn = this.siderPointFirst.Origin.DistanceTo(xyz) > this.siderPointLast.Origin.DistanceTo(xyz) ?
                this.siderPointFirst.Connector : this.siderPointLast.Connector;

            return newConn;
        }

        /// <summary>
        /// 改变管道的第一三通
        /// </summary>
        public bool ChangeFirstTee(FamilySymbol fs)
        {
            // Writes the default tee on the type, so every run of that PipeType or DuctType is
            // affected. Ducts go through RevitToolsHelp.DuctSetFittingTee. Pipes set the type's
            // default-tee parameter to the symbol's Id and report whether Set succeeded.
            bool bResult = false;
            Parameter paramResult = null;
            if (this.Piping is Duct)
            {
                return RevitToolsHelp.DuctSetFittingTee((this.Piping as Duct).DuctType, fs);
            }
            else if (this.Piping is Pipe)
            {
                paramResult = (this.Piping as Pipe).PipeType.get_Parameter(BuiltInParameter.RBS_CURVETYPE_DEFAULT_TEE_PARAM);
            }

            if (paramResult != null)
            {
                if (paramResult.Set(fs.Id))
                {
                    bResult = true;
                }
            }
            return bResult;
        }

        public bool CheckFirstTee(string fsName)
        {
            // Pipes compare the family name of the type's default tee with fsName. Ducts return
            // true when the helper does and otherwise fall through to false.
            bool beCheck = false;
            Parameter paramResult = null;
            if (this.Piping is Duct)
            {
                if (RevitToolsHelp.CheckDuctSetFittingTee(this.Piping as Duct, fsName)) return true;
            }
            else if (this.Piping is Pipe)
            {
                paramResult = (this.Piping as Pipe).PipeType.get_Parameter(BuiltInParameter.RBS_CURVETYPE_DEFAULT_TEE_PARAM);
            }

            if (paramResult != null)
            {
                FamilySymbol fitting = this.Piping.Document.GetElement(paramResult.AsElementId()) as FamilySymbol;
                if (fitting != null && fitting.Family.Name == fsName)
                {
                    beCheck = true;
                }
            }
            return beCheck;
        }

        public bool CheckFirstTeeIsNull()
        {
            // True when no default tee is set: for ducts, when the helper does not match an empty
            // name; for pipes, when the parameter holds InvalidElementId.
            bool beCheck = false;
            Parameter paramResult = null;
            if (this.Piping is Duct)
            {
                if (!RevitToolsHelp.CheckDuctSetFittingTee(this.Piping as Duct, "")) return true;
            }
            else if (this.Piping is Pipe)
            {
                paramResult = (this.Piping as Pipe).PipeType.get_Parameter(BuiltInParameter.RBS_CURVETYPE_DEFAULT_TEE_PARAM);
            }

            if (paramResult != null)
            {
                if (paramResult.AsElementId() == ElementId.InvalidElementId)
                {
                    beCheck = true;
                }
            }
            return beCheck;
        }

        /// <summary>
        /// 改变管道的第一弯头
        /// </summary>
        public bool ChangeFirstElbow(FamilySymbol fs)
        {
            // Elbow counterpart of ChangeFirstTee; it also changes the shared type.
            bool bResult = false;
            Parameter paramResult = null;
            if (this.Piping is Duct)
            {
                return RevitToolsHelp.DuctSetFittingElbow((this.Piping as Duct).DuctType, fs);
            }
            else if (this.Piping is Pipe)
            {
                paramResult = (this.Piping as Pipe).PipeType.get_Parameter(BuiltInParameter.RBS_CURVETYPE_DEFAULT_ELBOW_PARAM);
            }

            if (paramResult != null)
            {
                if (paramResult.Set(fs.Id))
                {
                    bResult = true;
                }
            }
            return bResult;
        }

        public bool CheckFirstElbow(string fsName)
        {
            // Pipes compare the default elbow's family name with fsName; ducts return the helper's
            // answer directly.
            bool beCheck = false;
            Parameter paramResult = null;
            if (this.Piping is Duct)
            {
                return RevitToolsHelp.CheckDuctSetFittingElbow(this.Piping as Duct, fsName);
            }
            else if (this.Piping is Pipe)
            {
                paramResult = (this.Piping as Pipe).PipeType.get_Parameter(BuiltInParameter.RBS_CURVETYPE_DEFAULT_ELBOW_PARAM);
            }

            if (paramResult != null)
            {
                FamilySymbol fitting = this.Piping.Document.GetElement(paramResult.AsElementId()) as FamilySymbol;
                if (fitting != null && fitting.Family.Name == fsName)
                {
                    beCheck = true;
                }
            }
            return beCheck;
        }

        public bool CheckFirstElbowIsNull()
        {
            // True when no default elbow is set, by the same rules as CheckFirstTeeIsNull.
            bool beCheck = false;
            Parameter paramResult = null;
            if (this.Piping is Duct)
            {

                if (!RevitToolsHelp.CheckDuctSetFittingElbow(this.Piping as Duct, ""))
                {
                    return true;
                }
            }
            else if (this.Piping is Pipe)
            {
                paramResult = (this.Piping as Pipe).PipeType.get_Parameter(BuiltInParameter.RBS_CURVETYPE_DEFAULT_ELBOW_PARAM);
            }

            if (paramResult != null)
            {
                if (paramResult.AsElementId() == ElementId.InvalidElementId)
                {
                    beCheck = true;
                }
            }
            return beCheck;
        }

        /// <summary>
        /// 改变管道的第一四通
        /// </summary>
        public bool ChangeFirstCross(FamilySymbol fs)
        {
            // Cross counterpart of ChangeFirstTee; it changes the shared type.
            bool bResult = false;
            Parameter paramResult = null;
            if (this.Piping is Duct)
            {
                return RevitToolsHelp.DuctSetFittingCross((this.Piping as Duct).DuctType, fs);
            }
            else if (this.Piping is Pipe)
            {
                paramResult = (this.Piping as Pipe).PipeType.get_Parameter(BuiltInParameter.RBS_CURVETYPE_DEFAULT_CROSS_PARAM);
            }

            if (paramResult != null)
            {
                if (paramResult.Set(fs.Id))
                {
                    bResult = true;
                }
            }
            return bResult;
        }

        public bool CheckFirstCross(string fsName)
        {
            // Cross counterpart of CheckFirstElbow.
            bool beCheck = false;
            Parameter paramResult = null;
            if (this.Piping is Duct)
            {
                return RevitToolsHelp.CheckDuctSetFittingCross(this.Piping as Duct, fsName);
            }
            else if (this.Piping is Pipe)
            {
                paramResult = (this.Piping as Pipe).PipeType.get_Parameter(BuiltInParameter.RBS_CURVETYPE_DEFAULT_CROSS_PARAM);
            }

            if (paramResult != null)
            {
                FamilySymbol fitting = this.Piping.Document.GetElement(paramResult.AsElementId()) as FamilySymbol;
                if (fitting != null && fitting.Family.Name == fsName)
                {
                    beCheck = true;
                }
            }
            return beCheck;
        }

        public bool CheckFirstCrossIsNull()
        {
            // Cross counterpart of CheckFirstTeeIsNull.
            bool beCheck = false;
            Parameter paramResult = null;
            if (this.Piping is Duct)
            {
                if (!RevitToolsHelp.CheckDuctSetFittingCross(this.Piping as Duct, ""))
                {
                    return true;
                }
            }
            else if (this.Piping is Pipe)
            {
                paramResult = (this.Piping as Pipe).PipeType.get_Parameter(BuiltInParameter.RBS_CURVETYPE_DEFAULT_CROSS_PARAM);
            }

            if (paramResult != null)
            {
                if (paramResult.AsElementId() == ElementId.InvalidElementId)
                {
                    beCheck = true;
                }
            }
            return beCheck;
        }

        /// <summary>
        /// 改变首过渡
        /// </summary>
        public bool ChangeFirstTransition(FamilySymbol fs)
        {
            // Transition counterpart of ChangeFirstTee; it changes the shared type.
            bool bResult = false;
            Parameter paramResult = null;
            if (this.Piping is Duct)
            {
                return RevitToolsHelp.DuctSetFittingTrans((this.Piping as Duct).DuctType, fs);
            }
            else if (this.Piping is Pipe)
            {
                paramResult = (this.Piping as Pipe).PipeType.get_Parameter(BuiltInParameter.RBS_CURVETYPE_DEFAULT_TRANSITION_PARAM);
            }

            if (paramResult != null)
            {
                if (paramResult.Set(fs.Id))
                {
                    bResult = true;
                }
            }
            return bResult;
        }

        public bool CheckFirstTransition(string fsName)
        {
            // Transition counterpart of CheckFirstElbow.
            bool beCheck = false;
            Parameter paramResult = null;
            if (this.Piping is Duct)
            {
                return RevitToolsHelp.CheckDuctSetFittingTrans(this.Piping as Duct, fsName);
            }
            else if (this.Piping is Pipe)
            {
                paramResult = (this.Piping as Pipe).PipeType.get_Parameter(BuiltInParameter.RBS_CURVETYPE_DEFAULT_TRANSITION_PARAM);
            }

            if (paramResult != null)
            {
                FamilySymbol fitting = this.Piping.Document.GetElement(paramResult.AsElementId()) as FamilySymbol;
                if (fitting != null && fitting.Family.Name == fsName)
                {
                    beCheck = true;
                }
            }
            return beCheck;
        }

        public bool CheckFirstTransitionIsNull()
        {
            // Transition counterpart of CheckFirstTeeIsNull.
            bool beCheck = false;
            Parameter paramResult = null;
            if (this.Piping is Duct)
            {
                if (!RevitToolsHelp.CheckDuctSetFittingTrans(this.Piping as Duct, ""))
                {
                    return true;
                }
            }
            else if (this.Piping is Pipe)
            {
                paramResult = (this.Piping as Pipe).PipeType.get_Parameter(BuiltInParameter.RBS_CURVETYPE_DEFAULT_TRANSITION_PARAM);
            }

            if (paramResult != null)
            {
                if (paramResult.AsElementId() == ElementId.InvalidElementId)
                {
                    beCheck = true;
                }
            }
            return beCheck;
        }

        public bool ChangeFirstTakeOff(FamilySymbol fs)
        {
            // Takeoff counterpart of ChangeFirstTee; it changes the shared type.
            bool bResult = false;
            Parameter paramResult = null;
            if (this.Piping is Duct)
            {
                return RevitToolsHelp.DuctSetFittingTakeOff((this.Piping as Duct).DuctType, fs);
            }
            else if (this.Piping is Pipe)
            {
                paramResult = (this.Piping as Pipe).PipeType.get_Parameter(BuiltInParameter.RBS_CURVETYPE_DEFAULT_TAKEOFF_PARAM);
            }

            if (paramResult != null)
            {
                if (paramResult.Set(fs.Id))
                {
                    bResult = true;
                }
            }
            return bResult;
        }

        public bool CheckFirstTakeOff(string fsName)
        {
            // Takeoff counterpart of CheckFirstElbow.
            bool beCheck = false;
            Parameter paramResult = null;
            if (this.Piping is Duct)
            {
                return RevitToolsHelp.CheckDuctSetFittingTakeOff(this.Piping as Duct, fsName);
            }
            else if (this.Piping is Pipe)
            {
                paramResult = (this.Piping as Pipe).PipeType.get_Parameter(BuiltInParameter.RBS_CURVETYPE_DEFAULT_TAKEOFF_PARAM);
            }

            if (paramResult != null)
            {
                FamilySymbol fitting = this.Piping.Document.GetElement(paramResult.AsElementId()) as FamilySymbol;
                if (fitting != null && fitting.Family.Name == fsName)
                {
                    beCheck = true;
                }
            }
            return beCheck;
        }

        public bool CheckFirstTakeOffIsNull()
        {
            // Takeoff counterpart of CheckFirstTeeIsNull.
            bool beCheck = false;
            Parameter paramResult = null;
            if (this.Piping is Duct)
            {
                if (!RevitToolsHelp.CheckDuctSetFittingTakeOff(this.Piping as Duct, ""))
                {
                    return true;
                }
            }
            else if (this.Piping is Pipe)
            {
                paramResult = (this.Piping as Pipe).PipeType.get_Parameter(BuiltInParameter.RBS_CURVETYPE_DEFAULT_TAKEOFF_PARAM);
            }

            if (paramResult != null)
            {
                if (paramResult.AsElementId() == ElementId.InvalidElementId)
                {
                    beCheck = true;
                }
            }
            return beCheck;
        }

        public bool ChangeFirstTYDF(FamilySymbol fs)
        {
            // Ducts only; pipes and other curves return false without making changes.
            if (this.Piping is Duct)
            {
                return RevitToolsHelp.DuctSetFittingTYDF((this.Piping as Duct).DuctType, fs);
            }
            return false;
        }

        public bool CheckFirstTYDF(string fsName)
        {
            // Ducts only; other curves return false.
            if (this.Piping is Duct)
            {
                return RevitToolsHelp.CheckDuctSetFittingTYDF(this.Piping as Duct, fsName);
            }
            return false;
        }

        public bool CheckFirstTYDFIsNull()
        {
            // Ducts only: true when the helper does not match an empty name; other curves return
            // false.
            if (this.Piping is Duct)
            {
                if (!RevitToolsHelp.CheckDuctSetFittingTYDF(this.Piping as Duct, ""))
                {
                    return true;
                }
            }
            return false;
        }

        public double GetOffSet()
        {
            // The offset parameter must exist, since there is no null check.
            return this.pipingMain.get_Parameter(BuiltInParameter.RBS_OFFSET_PARAM).AsDouble();
        }

        public double GetHeightOrDiameter()
        {
            // Returns the duct height, or the diameter when the duct has no height parameter; for
            // a pipe, the nominal diameter; 0 otherwise.
            double resultD = 0;
            if (this.pipingMain is Duct)
            {
                if ((this.pipingMain as Duct).get_Parameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM) != null)
                {
                    resultD = (this.pipingMain as Duct).get_Parameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM).AsDouble();
                }
                else
                {
                    resultD = (this.pipingMain as Duct).get_Parameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM).AsDouble();
                }

            }
            else if (this.pipingMain is Pipe)
            {
                resultD = (this.pipingMain as Pipe).get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).AsDouble();
            }
            return resultD;
        }

        public Line getPipingReferenceLine()
        {
            // Builds, in plan at Z=0, a unit-length line parallel to the run on the side facing
            // the reference point. The line is offset from the centreline by half the run's width,
            // its diameter, or the pipe's outer diameter. The result is null when no reference
            // point is set.
            Line pipingReferenceLine = null;
            if (this.globalPoint != null)
            {
                XYZ xyzNormal = new XYZ(this.globalPoint.X, this.globalPoint.Y, 0);
                double radius = 0;
                Line pipingLine = ((this.pipingMain.Location as LocationCurve).Curve as Line);
                XYZ pipeStartP = new XYZ(pipingLine.GetEndPoint(0).X, pipingLine.GetEndPoint(0).Y, 0);
                XYZ pipeEndP = new XYZ(pipingLine.GetEndPoint(1).X, pipingLine.GetEndPoint(1).Y, 0);
                Line pipeReferenceLine = new LineExtend(pipeStartP, pipeEndP).Line as Line;
                XYZ pipeOutVector = (pipeStartP - pipeEndP).Normalize();

                LineExtend lineExtend = new LineExtend(pipeReferenceLine);
                XYZ projectPoint = lineExtend.GetProject(xyzNormal);
                XYZ vectorPoint = (xyzNormal - projectPoint).Normalize();

                //确保radius有值
                if (this.pipingMain is Duct)
                {
                    if ((this.pipingMain as Duct).get_Parameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM) != null)
                    {
                        radius = (this.pipingMain as Duct).get_Parameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM).AsDouble();
                    }
                    else
                    {
                        radius = (this.pipingMain as Duct).get_Parameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM).AsDouble();
                    }

                }
                else if (this.pipingMain is Pipe)
                {
                    radius = (this.pipingMain as Pipe).get_Parameter(BuiltInParameter.RBS_PIPE_OUTER_DIAMETER).AsDouble();
                }

                // Example: a run from (0,0) to (10,0) in plan, reference point (4,3) and width
                // 0.8. The foot is (4,0) and the side vector (0,1), giving the point (4,0.4). The
                // line runs from there to (3,0.4), along start minus end.
                XYZ globalMidP = projectPoint + radius / 2 * vectorPoint;

                pipingReferenceLine = new LineExtend(globalMidP, globalMidP + 1 * pipeOutVector).Line;
            }


            return pipingReferenceLine;
        }

        public double GetWeightOrDiameter()
        {
            // Returns the duct width, or the diameter when there is no width parameter; for a
            // pipe, the nominal diameter; 0 otherwise.
            double resultD = 0;
            if (this.pipingMain is Duct)
            {
                if ((this.pipingMain as Duct).get_Parameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM) != null)
                {
                    resultD = (this.pipingMain as Duct).get_Parameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM).AsDouble();
                }
                else
                {
                    resultD = (this.pipingMain as Duct).get_Parameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM).AsDouble();
                }
            }
            else if (this.pipingMain is Pipe)
            {
                resultD = (this.pipingMain as Pipe).get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).AsDouble();
            }
            return resultD;
        }

        public double GetDuctEQDiameter()
        {
            // Equivalent diameter of a duct when the parameter exists; 0 for pipes.
            double resultD = 0;
            if (this.pipingMain is Duct)
            {
                if ((this.pipingMain as Duct).get_Parameter(BuiltInParameter.RBS_EQ_DIAMETER_CALC) != null)
                {
                    resultD = (this.pipingMain as Duct).get_Parameter(BuiltInParameter.RBS_EQ_DIAMETER_CALC).AsDouble();
                }

            }
            return resultD;
        }

        public bool SetOffSet(double offSet)
        {
            // The parameter must exist; the return value tells whether Set succeeded.
            Parameter param = this.pipingMain.get_Parameter(BuiltInParameter.RBS_OFFSET_PARAM);
            return param.Set(offSet);

        }

        public double GetXAxisAngle()
        {
            // Angle in radians between +X and the run direction, with the direction chosen so that
            // its Y component is negative; runs level in Y return 0. Ends (0,0,0) and (1,1,0) give
            // the vector (-1,-1,0) and an angle of 3pi/4. Any height difference between the ends
            // also enters the angle.
            XYZ vector = null;

            if (Math.Abs(this.siderPointFirst.Origin.Y - this.siderPointLast.Origin.Y) > 0.0001)
            {
                if (this.siderPointFirst.Origin.Y > this.siderPointLast.Origin.Y)
                {
                    vector = this.siderPointLast.Origin - this.siderPointFirst.Origin;
                }
                else
                {
                    vector = this.siderPointFirst.Origin - this.siderPointLast.Origin;
                }
            }
            else
            {
                vector = new XYZ(1.0, 0.0, 0.0);
            }

            return vector.AngleTo(new XYZ(1.0, 0.0, 0.0));
        }

        public void Rotate(double angle)
        {
            // Horizontal runs, with ends within 0.0001 in Z, are left alone. Any other run turns
            // by angle about its own unbounded axis, oriented from the lower end to the higher
            // end, which fixes the sense of a positive angle. It needs an open transaction.
            if (Math.Abs(this.siderPointFirst.Origin.Z - this.siderPointLast.Origin.Z) > 0.0001)
            {
                Document dc = this.pipingMain.Document;
                Line line = null;
                if (this.siderPointFirst.Origin.Z < this.siderPointLast.Origin.Z)
                {
                    line = Line.CreateBound(this.siderPointFirst.Origin, this.siderPointLast.Origin);
                }
                else
                {
                    line = Line.CreateBound(this.siderPointLast.Origin, this.siderPointFirst.Origin);
                }

                line.MakeUnbound();

                ElementTransformUtils.RotateElement(dc, this.pipingMain.Id, line, angle);

            }
        }

        /// <summary>
        /// 延长Piping对象
        /// </summary>
        public bool Extend(Connector conn)
        {
            // Moves the end nearer conn onto conn's origin and connects it there, keeping the far
            // end in place. Example: for a run (0,0,0)-(5,0,0) and conn at (8,0,0), the first end
            // is farther, so the curve becomes (0,0,0)-(8,0,0) and the last end connects to conn.
            // The far end's neighbour is detached while the curve changes and reattached by
            // matching origins afterwards. It returns false only for a null connector.
            bool bResult = false;
            Connector connResult = null;
            if (conn == null)
            {
                return false;
            }

            XYZ connIntersect = null;

            double dDistanceFirst = this.siderPointFirst.Origin.DistanceTo(conn.Origin);
            double dDistanceSecond = this.siderPointLast.Origin.DistanceTo(conn.Origin);
            if (dDistanceFirst > dDistanceSecond)
            {
                connIntersect = this.siderPointFirst.Origin;

                connResult = this.GetSecondLastConn(this.siderPointFirst.Connector);

                if (connResult != null)
                {
                    connResult.DisconnectFrom(this.siderPointFirst.Connector);
                }
            }
            else
            {
                connIntersect = this.siderPointLast.Origin;

                connResult = this.GetSecondLastConn(this.siderPointLast.Connector);

                if (connResult != null)
                {
                    connResult.DisconnectFrom(this.siderPointLast.Connector);
                }
            }
            // When the kept end already sits on conn, neither the curve nor the cached ends are
            // touched.
            if (!connIntersect.IsAlmostEqualTo(conn.Origin))
            {
                LocationCurve pipeLocationC = this.pipingMain.Location as LocationCurve;
                Line newPipeLocationC = Line.CreateBound(connIntersect, conn.Origin);

                pipeLocationC.Curve = newPipeLocationC;
                conn.Owner.Document.Regenerate();

                this.ReLocation(this.pipingMain);
            }

            if (connResult != null)
            {
                if (this.siderPointFirst.Origin.IsAlmostEqualTo(connResult.Origin))
                {
                    this.siderPointFirst.Connector.ConnectTo(connResult);
                }
                else
                {
                    this.siderPointLast.Connector.ConnectTo(connResult);
                }
            }

            // conn is attached to whichever end now lies on its origin.
            if (this.siderPointFirst.Origin.IsAlmostEqualTo(conn.Origin))
            {
                this.siderPointFirst.Connector.ConnectTo(conn);
            }
            else
            {
                this.siderPointLast.Connector.ConnectTo(conn);
            }

            bResult = true;
            return bResult;
        }

        /// <summary>
        /// 重新绘制管道的两个点，退出后重新设置
        /// </summary>
        public T Extend(XYZ startP, XYZ endP)
        {
            // Redraws the run between two new points and returns the same element. A connected end
            // is detached, and later reattached by ConnectCloseConnector, only when it currently
            // coincides with startP or endP. Ends connected elsewhere stay connected.
            T newPipingMain = null;
            Connector connA = null;
            Connector connB = null;

            double tolerance = 0.0001;

            if (this.siderPointFirst.Connector.IsConnected)
            {

                if (!this.siderPointFirst.Origin.IsAlmostEqualTo(startP, tolerance) &&
                    !this.siderPointFirst.Origin.IsAlmostEqualTo(endP, tolerance))
                {
                }
                else
                {
                    connA = this.GetSecondLastConn(this.siderPointFirst.Connector);
                    this.siderPointFirst.Connector.DisconnectFrom(connA);
                }

            }

            if (this.siderPointLast.Connector.IsConnected)
            {

                if (!this.siderPointLast.Origin.IsAlmostEqualTo(startP, tolerance) &&
                    !this.siderPointLast.Origin.IsAlmostEqualTo(endP, tolerance))
                {
                }
                else
                {
                    connB = this.GetSecondLastConn(this.siderPointLast.Connector);
                    this.siderPointLast.Connector.DisconnectFrom(connB);
                }

            }


            // Regenerates after disconnecting and again after setting the curve. It then refreshes
            // the cached ends so that ConnectCloseConnector compares against the new positions.
            this.pipingMain.Document.Regenerate();

            Line newLocationC = Line.CreateBound(startP, endP);
            LocationCurve lc = this.pipingMain.Location as LocationCurve;
            lc.Curve = newLocationC;

            this.pipingMain.Document.Regenerate();

            this.ReLocation(this.pipingMain);

            if (connA != null)
            {
                this.ConnectCloseConnector(connA);
            }
            if (connB != null)
            {
                this.ConnectCloseConnector(connB);
            }

            newPipingMain = this.pipingMain;
            return newPipingMain;

        }

        public void ConnectCloseConnector(Connector conn)
        {
            // Connects to whichever free end sits within 0.0001 of the connector's origin,
            // preferring the first end. Nothing happens when neither end matches or the matching
            // end is already connected.
            if (conn != null)
            {
                double tolerance = 0.0001;

                if (this.siderPointFirst.Origin.IsAlmostEqualTo(conn.Origin, tolerance) && !this.siderPointFirst.Connector.IsConnected)
                {
                    this.siderPointFirst.Connector.ConnectTo(conn);
                }
                else if (this.siderPointLast.Origin.IsAlmostEqualTo(conn.Origin, tolerance) && !this.siderPointLast.Connector.IsConnected)
                {
                    this.siderPointLast.Connector.ConnectTo(conn);
                }
            }
        }

        /// <summary>
        /// 从点到管道的XY向量（共面 XY）
        /// </summary>
        public XYZ GetXYVectorPointToPiping(XYZ point)
        {
            // Works only for horizontal runs, with ends within 0.001 in Z; others return null. It
            // projects the point and the run to Z=0 and returns the unit vector from the point
            // toward its foot on the unbounded plan line.
            XYZ xyzResult = null;
            if (Math.Abs(this.siderPointFirst.Origin.Z - this.siderPointLast.Origin.Z) < 0.001)
            {
                LineExtend lineExend = this.GetXYProject();
                XYZ newPoint = new XYZ(point.X, point.Y, 0);
                lineExend.MakeUnBound();
                XYZ pPoint = lineExend.GetProject(newPoint);

                xyzResult = (pPoint - newPoint).Normalize();
            }
            return xyzResult;
        }

        /// <summary>
        /// 得到离该点最远的管道连接件的点
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public XYZ GetDistancePoint(XYZ point)
        {
            // Returns the end farther from the point; equal distances return the first end, and a
            // null point gives null.
            XYZ xyzResult = null;
            if (point != null)
            {
                if (point.DistanceTo(this.siderPointFirst.Origin) < point.DistanceTo(this.siderPointLast.Origin))
                {
                    xyzResult = this.siderPointLast.Origin;
                }
                else
                {
                    xyzResult = this.siderPointFirst.Origin;
                }
            }
            return xyzResult;
        }
        #endregion
    }
}
