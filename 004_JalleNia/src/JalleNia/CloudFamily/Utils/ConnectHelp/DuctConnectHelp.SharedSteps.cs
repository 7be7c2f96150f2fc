// Members the decompiled DuctConnectHelp pieces call but do not hold, written from their callers.
// Where PipeConnectHelp holds the pipe counterpart, the duct member forwards to it.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using JalleNia.CloudFamily.RevitAPI2016;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using WELROREN.HVAC;

namespace JalleNia.CloudFamily.Utils.ConnectHelp
{
    public partial class DuctConnectHelp
    {
        /// <summary>Wraps each picked duct; NewSomeConnect joins them pair by pair in this order.</summary>
        private IList<PipeExtend<Duct>> FilterPipings(IList<Duct> ducts)
        {
            return PipeConnectHelp.InJoinPairs(ducts).Select(d => new PipeExtend<Duct>(d)).ToList();
        }

        /// <summary>Cross pieces in run order: items 0/1 lie on one line, 2/3 on the crossing line.</summary>
        private IList<Duct> SortPipingByLength(IList<Duct> ducts)
        {
            return PipeConnectHelp.MepCurveOrderByByY(ducts);
        }

        private IList<Duct> AdjustDirection(IList<Duct> ducts)
        {
            return PipeConnectHelp.MepCurveOrderByByY(ducts);
        }

        /// <summary>For a branch meeting inside a run: that run, so the tee gets it twice and splits it.</summary>
        private Duct GetReducerDuct(IList<Duct> ducts)
        {
            return PipeConnectHelp.CreateTransition(ducts);
        }

        /// <summary>The extension points that bring one parallel run over to the other (position 20).</summary>
        private IList<XYZ> Get20Point(IList<PipeExtend<Duct>> ducts)
        {
            return ducts[0].GetAppAndEndPoint(ducts[1].Piping);
        }

        /// <summary>Two skew runs: one riser of the first run's type between their common feet, given once for each run.</summary>
        private IList<PipeExtend<Duct>> GetReducerPiping(IList<PipeExtend<Duct>> ducts, Document doc)
        {
            PipeExtend<Duct> riser = new PipeExtend<Duct>(RevitToolsHelp.NewDuct(ducts[0].Piping, ducts[0].GetDefferentPlaneInstersection(ducts[1].Piping), ducts[1].GetDefferentPlaneInstersection(ducts[0].Piping)));
            return new List<PipeExtend<Duct>> { riser, riser };
        }

        /// <summary>
        /// The four cross ends as NewCrossFitting takes them: the end facing most along direction,
        /// the end opposite it, then the other pair.
        /// </summary>
        private List<Connector> KnowAdjecentAndOppsing(List<Connector> connectors, XYZ direction)
        {
            Connector first = connectors.OrderByDescending(c => c.CoordinateSystem.BasisZ.DotProduct(direction)).First();
            Connector opposite = connectors.Where(c => c != first).OrderBy(c => c.CoordinateSystem.BasisZ.DotProduct(first.CoordinateSystem.BasisZ)).First();
            return new List<Connector> { first, opposite }.Concat(connectors.Where(c => c != first && c != opposite)).ToList();
        }

        /// <summary>An elbow already loaded in the document, if any.</summary>
        private bool TryLoadElbowSymbol(Document doc, out FamilySymbol familySymbol)
        {
            familySymbol = RevitToolsHelp.GetContainNameElement(FamilyHelper.GetElementByCategory(doc, typeof(FamilySymbol), BuiltInCategory.OST_DuctFitting), "弯头") as FamilySymbol;
            return familySymbol != null;
        }

        /// <summary>Two collinear ducts merge into one only when their sections are the same.</summary>
        private bool BeConnected(PipeExtend<Duct> duct, PipeExtend<Duct> other)
        {
            return CompareDuctSize(duct, other);
        }

        /// <summary>The duct end and the fitting end face each other.</summary>
        private bool IsTrue(Connector ductEnd, Connector fittingEnd)
        {
            return PipeConnectHelp.IsOppositeConnector(ductEnd, fittingEnd);
        }

        /// <summary>A round branch duct's diameter goes to the Y tee's branch size 分支管直径{index}.</summary>
        private void ResetParameter(FamilyInstance fitting, PipeExtend<Duct> main, PipeExtend<Duct> branch, int index)
        {
            Parameter diameter = branch.Piping.GetParameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM);
            if (diameter != null)
            {
                SetWritable(fitting.GetParameter("分支管直径" + index), diameter.AsDouble());
            }
        }

        /// <summary>The pieces of a cut duct, the one nearest the point first.</summary>
        private IList<Duct> GetPipeInOrder(IList<Duct> pieces, XYZ point)
        {
            return pieces.OrderBy(d => ((LocationCurve)d.Location).Curve.Distance(point)).ToList();
        }

        /// <summary>
        /// Sizes the fitting's connector index like the duct's section (width and height swapped
        /// for a riser or a rectangular run along Y). 1 when set, 0 when the shapes differ, -1
        /// without that connector.
        /// </summary>
        private int SetDuctParFromHpp(FamilyInstance fitting, Duct duct, int index, bool isRiser = false, bool isRectPT = false)
        {
            Connector end = fitting.MEPModel.ConnectorManager.Lookup(index);
            Connector ductEnd = new PipeExtend<Duct>(duct).StartConnector.Connector;
            if (end == null)
            {
                return -1;
            }
            if (end.Shape != ductEnd.Shape)
            {
                return 0;
            }
            if (ductEnd.Shape == ConnectorProfileType.Round)
            {
                end.Radius = ductEnd.Radius;
            }
            else
            {
                bool swap = isRiser || isRectPT;
                end.Width = swap ? ductEnd.Height : ductEnd.Width;
                end.Height = swap ? ductEnd.Width : ductEnd.Height;
            }
            return 1;
        }

        /// <summary>The tee's branch angle, on the angle parameter SetCrossFittingAngleParameter names for way.</summary>
        private int SetTeeAngle(FamilyInstance fitting, double angle, int way, int direction)
        {
            return SetCrossFittingAngleParameter(fitting, angle, way, direction);
        }

        /// <summary>
        /// Slides the tee along its main axis until its side end lines up with the branch end.
        /// Returns the main, out and side ends; empty when the branch stays more than its own width
        /// off the side end.
        /// </summary>
        private List<Connector> AdjustConnLocation(Connector main, Connector outEnd, Connector branchEnd, ref FamilyInstance fitting)
        {
            ConnectHelper help = new ConnectHelper();
            XYZ axis = main.CoordinateSystem.BasisZ;
            Connector side = help.GetTeeSideConnector(fitting, axis);
            XYZ gap = branchEnd.Origin - side.Origin;
            ElementTransformUtils.MoveElement(fitting.Document, fitting.Id, axis * gap.DotProduct(axis));
            fitting.Document.Regenerate();
            main = help.GetTeeMainConnector(fitting);
            side = help.GetTeeSideConnector(fitting, main.CoordinateSystem.BasisZ);
            XYZ rest = branchEnd.Origin - side.Origin;
            double across = (rest - side.CoordinateSystem.BasisZ * rest.DotProduct(side.CoordinateSystem.BasisZ)).GetLength();
            if (across > (branchEnd.Shape == ConnectorProfileType.Round ? branchEnd.Radius * 2 : branchEnd.Width))
            {
                return new List<Connector>();
            }
            return new List<Connector> { main, help.GetTeeOutConnector(fitting, main.CoordinateSystem.BasisZ), side };
        }

        /// <summary>
        /// A short duct of the fitting end's section, laid out from that end along its axis, for
        /// a transition to the duct to start from; returns its far end. newDuct is the temporary duct.
        /// </summary>
        private Connector GetTransition(Duct duct, Connector fittingEnd, ref Duct newDuct)
        {
            XYZ axis = fittingEnd.CoordinateSystem.BasisZ;
            newDuct = RevitToolsHelp.NewDuct(duct, fittingEnd.Origin, fittingEnd.Origin + axis * 0.1);
            NewDuctSize(fittingEnd, newDuct, false);
            duct.Document.Regenerate();
            return new PipeExtend<Duct>(newDuct).GetCloseConnector(fittingEnd.Origin, true);
        }

        /// <summary>The fitting's free end nearest the given end.</summary>
        private Connector GetFreeConnector(FamilyInstance fitting, Connector near)
        {
            return fitting.MEPModel.ConnectorManager.Connectors.Cast<Connector>().Where(c => !c.IsConnected).OrderBy(c => c.Origin.DistanceTo(near.Origin)).FirstOrDefault();
        }

        /// <summary>Same shape and section.</summary>
        private bool CheckDuctEquals(Connector end, Connector other)
        {
            return end.Shape == other.Shape && (end.Shape == ConnectorProfileType.Round ? Math.Abs(end.Radius - other.Radius) < 1e-6 : Math.Abs(end.Width - other.Width) < 1e-6 && Math.Abs(end.Height - other.Height) < 1e-6);
        }

        /// <summary>The tee's offset parameter Offset{index}.</summary>
        private void SetDuctOffset(FamilyInstance fitting, double offset, int index)
        {
            SetWritable(fitting.GetParameter("Offset" + index), offset);
        }

        private int FamilyChangeHelp(FamilyInstance fitting, Duct duct, int index, bool isRiser, bool isRectPT)
        {
            return SetDuctParFromHpp(fitting, duct, index, isRiser, isRectPT);
        }

        /// <summary>The Y tee's side angle for way 5 (left) or 6 (right); 0 when set.</summary>
        private int RotateChange(FamilyInstance fitting, double angle, int way, int ductShape)
        {
            return SetCrossFittingAngleParameter(fitting, angle, way, 1);
        }

        private bool CheckConnDiameter(Connector end, Connector other)
        {
            return CheckDuctEquals(end, other);
        }

        private Connector GetDuctConnector(Duct duct, Connector fittingEnd, ref Duct newDuct)
        {
            return GetTransition(duct, fittingEnd, ref newDuct);
        }

        /// <summary>The fitting end that faces the given duct end.</summary>
        private Connector GetConnectorClosetTo(FamilyInstance fitting, Connector ductEnd)
        {
            return GetConnectorClosetTo(fitting, ductEnd.CoordinateSystem.BasisZ);
        }

        /// <summary>Both ducts run at one height.</summary>
        private bool IsEqualZ(Duct duct, Duct other)
        {
            return Math.Abs(((LocationCurve)duct.Location).Curve.GetEndPoint(0).Z - ((LocationCurve)other.Location).Curve.GetEndPoint(0).Z) < 1e-6;
        }

        /// <summary>
        /// Brings the ducts joined to the fitting up to date with its ends (regenerates the model;
        /// whether the branches are level makes no difference here).
        /// </summary>
        private void ReFlashPipe(FamilyInstance fitting, bool isLevel)
        {
            fitting.Document.Regenerate();
        }

        // The vertical-to-horizontal tee (TeeFittingHT) names the steps of NewTeeFittingT (TeeFittingT) otherwise.
        private IList<Duct> UpdateDuctListSP(IList<Duct> pieces, XYZ point) => GetPipeInOrder(pieces, point);

        private int CheckFamilyConnLocation(FamilyInstance fitting, Duct duct, int index, bool isRiser, bool isRectPT) => SetDuctParFromHpp(fitting, duct, index, isRiser, isRectPT);

        private int RotateFamilyByAngle(FamilyInstance fitting, double angle, int way, int direction) => SetTeeAngle(fitting, angle, way, direction);

        private List<Connector> UpdateD3ArrayByOrret(Connector main, Connector outEnd, Connector branchEnd, ref FamilyInstance fitting) => AdjustConnLocation(main, outEnd, branchEnd, ref fitting);

        private Connector ChangeDuct(Duct duct, Connector fittingEnd, ref Duct newDuct) => GetTransition(duct, fittingEnd, ref newDuct);

        private Connector GetPolyPointConnectors(FamilyInstance fitting, Connector near) => GetFreeConnector(fitting, near);

        private bool IsAppDistance(Connector end, Connector other) => CheckDuctEquals(end, other);

        private void SetOutSetPosByRissterFitting(FamilyInstance fitting, double offset, int index) => SetDuctOffset(fitting, offset, index);

        // The cross placed by family name (CrossFittingByName) names the tee's steps otherwise.
        private int SetPipSize(FamilyInstance fitting, Duct duct, int index, bool isRiser, bool isRectPT) => SetDuctParFromHpp(fitting, duct, index, isRiser, isRectPT);

        private bool CCIsConn(Connector end, Connector other) => CheckDuctEquals(end, other);

        private Connector PipeCto(Duct duct, Connector fittingEnd, ref Duct newDuct) => GetTransition(duct, fittingEnd, ref newDuct);

        private Connector GetConnectCTo(FamilyInstance fitting, Connector near) => GetFreeConnector(fitting, near);

        private void SetParameDoubleVal(FamilyInstance fitting, double offset, int index) => SetDuctOffset(fitting, offset, index);

        /// <summary>
        /// Turns the cross half a turn about its main axis, so its branches change sides, and
        /// returns its main, out and two branch ends as the caller looks them up; empty when one is missing.
        /// </summary>
        private List<Connector> CrossRotate(ref FamilyInstance fitting, Connector main, Connector outEnd, Connector branch, Connector otherBranch)
        {
            ElementTransformUtils.RotateElement(fitting.Document, fitting.Id, Line.CreateUnbound(main.Origin, main.CoordinateSystem.BasisZ), Math.PI);
            fitting.Document.Regenerate();
            ConnectHelper help = new ConnectHelper();
            main = help.GetTeeMainConnector(fitting);
            branch = help.GetTeeOutConnector(fitting, new XYZ(0, -1, 0));
            List<Connector> ends = new List<Connector> { main, help.GetTeeOutConnector(fitting, main.CoordinateSystem.BasisZ), branch, branch == null ? null : help.GetTeeOutConnector(fitting, branch.CoordinateSystem.BasisZ) };
            return ends.Contains(null) ? new List<Connector>() : ends;
        }

        /// <summary>How far the second crossing piece's axis lies off the first's.</summary>
        private double GetRouteMark(Duct piece, Duct otherPiece)
        {
            Curve axis = ((LocationCurve)piece.Location).Curve.Clone();
            axis.MakeUnbound();
            return axis.Distance(((LocationCurve)otherPiece.Location).Curve.GetEndPoint(0));
        }

        /// <summary>The cross's 管道偏移 (offset between the crossing pieces).</summary>
        private void SetParameVal(FamilyInstance fitting, double offset)
        {
            SetWritable(fitting.GetParameter("管道偏移"), offset);
        }

        /// <summary>Gives the duct the connector's section (width and height swapped with swap).</summary>
        private void NewDuctSize(Connector conn, MEPCurve duct, bool swap)
        {
            if (conn.Shape == ConnectorProfileType.Round)
            {
                SetWritable(duct.GetParameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM), conn.Radius * 2);
                return;
            }
            SetWritable(duct.GetParameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM), swap ? conn.Height : conn.Width);
            SetWritable(duct.GetParameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM), swap ? conn.Width : conn.Height);
        }

        private static void SetWritable(Parameter parameter, double value)
        {
            if (parameter != null && !parameter.IsReadOnly)
            {
                parameter.Set(value);
            }
        }

        // Air terminals: the branch duct runs along the terminal's axis to the main duct.
        private void QuotePipingSize(Connector conn, Duct duct, bool swap) => NewDuctSize(conn, duct, swap);

        private void ConnectTo(Connector conn, Duct duct, bool swap) => NewDuctSize(conn, duct, swap);

        /// <summary>Sizes the branch duct like the given connector (the main duct's end when the main is the smaller).</summary>
        private void ConnectDuctToConnector(Duct duct, Connector conn) => NewDuctSize(conn, duct, false);

        /// <summary>A second point on the terminal's axis, one foot out from its connector.</summary>
        private XYZ GetAirTerminalEdgePoint(Connector conn) => GetDuctTerminal2PipeCenterF(conn, 1);

        private XYZ TerminalDepthHeight(Connector conn) => GetAirTerminalEdgePoint(conn);

        /// <summary>Where two unbound lines meet, or null when they pass each other.</summary>
        private XYZ GetIntersectBy2Line(Curve line, Curve other)
        {
            XYZ onOther = FootOn(line, other);
            return onOther != null && FootOn(other, line).IsAlmostEqualTo(onOther) ? onOther : null;
        }

        /// <summary>The point on the second line that the first passes over in plan, within tolerance; else null.</summary>
        private XYZ GetHorIntersectPtBy2Line(Curve line, Curve other, double tolerance)
        {
            XYZ onOther = FootOn(line, other);
            XYZ onLine = FootOn(other, line);
            return onOther != null && new XYZ(onOther.X - onLine.X, onOther.Y - onLine.Y, 0).GetLength() < tolerance ? onOther : null;
        }

        /// <summary>
        /// For a terminal axis passing the main duct: the foot on the main duct and the corner on the
        /// terminal axis. type is 1 when the foot lies on the duct itself, 2 beyond its ends, 0 (no
        /// points) when the axis runs along the duct.
        /// </summary>
        private IList<XYZ> GetPipeProjectAndIntersectPoint(XYZ axisStart, XYZ axisEnd, PipeExtend<Duct> main, ref int type)
        {
            Line axis = Line.CreateBound(axisStart, axisEnd);
            Line run = Line.CreateBound(main.StartConnector.Origin, main.EndConnector.Origin);
            XYZ foot = FootOn(axis, run);
            if (foot == null)
            {
                type = 0;
                return null;
            }
            type = main.IsPointOnPipingCurve(foot) ? 1 : 2;
            return new List<XYZ> { foot, FootOn(run, axis) };
        }

        /// <summary>The point of the second line nearest the first (both unbound); null for parallel lines.</summary>
        private static XYZ FootOn(Curve line, Curve other)
        {
            XYZ a = line.GetEndPoint(0), b = line.GetEndPoint(1), c = other.GetEndPoint(0), d = other.GetEndPoint(1);
            return (b - a).CrossProduct(d - c).GetLength() < 1e-9 ? null : RevitToolsHelp.GetDLineP(a, b, c, d);
        }

        /// <summary>Turns the duct about its axis so its section's width runs as the terminal's does.</summary>
        private void IndicateMechanicalRotation(Connector conn, Duct duct)
        {
            Connector end = new PipeExtend<Duct>(duct).GetCloseConnector(conn.Origin, false);
            XYZ axis = end.CoordinateSystem.BasisZ;
            XYZ want = conn.CoordinateSystem.BasisX - axis * conn.CoordinateSystem.BasisX.DotProduct(axis);
            if (want.GetLength() < 1e-9)
            {
                return;
            }
            double angle = end.CoordinateSystem.BasisX.AngleOnPlaneTo(want.Normalize(), axis);
            if (angle > 1e-6)
            {
                ElementTransformUtils.RotateElement(duct.Document, duct.Id, Line.CreateUnbound(end.Origin, axis), angle);
            }
        }

        /// <summary>The two ends' sections run the same way (width along width); always for round ends.</summary>
        private bool IsConnectorDirectionMatch(Connector conn, Connector other)
        {
            return conn.Shape == ConnectorProfileType.Round || Math.Abs(conn.CoordinateSystem.BasisX.DotProduct(other.CoordinateSystem.BasisX)) > 1 - 1e-6;
        }

        private bool IsEqualConnectorDirection(Connector conn, Connector other) => IsConnectorDirectionMatch(conn, other);

        /// <summary>
        /// The two pieces from a terminal to a main duct it does not meet: ductUp runs from the
        /// corner (points[1]) to the terminal and is joined to it, ductDown from the foot on the main
        /// duct (points[0]) to the corner; both take the terminal's section.
        /// </summary>
        private void FittingDirectConnection(ref Duct ductUp, ref Duct ductDown, PipeExtend<Duct> main, Connector conn, IList<XYZ> points, int swap, int alignType)
        {
            ductUp = RevitToolsHelp.NewDuct(main.Piping, points[1], conn.Origin);
            ductDown = RevitToolsHelp.NewDuct(main.Piping, points[0], points[1]);
            QuotePipingSize(conn, ductUp, swap != 0);
            QuotePipingSize(conn, ductDown, swap != 0);
            main.Piping.Document.Regenerate();
            ConnectToNewMEPCurve(conn, ductUp);
        }

        /// <summary>An elbow between the two ducts' ends at the point.</summary>
        private FamilyInstance AddFittingBetweenDucts(PipeExtend<Duct> duct, PipeExtend<Duct> other, XYZ point, Document doc)
        {
            return doc.Create.NewElbowFitting(duct.GetCloseConnector(point, false), other.GetCloseConnector(point, false));
        }

        /// <summary>The branch takes the main duct's type, so the elbows that follow come from the same routing preferences.</summary>
        private void SetElbow(Duct main, Duct branch, int alignType)
        {
            branch.ChangeTypeId(main.GetTypeId());
        }

        // The slanted cross (CrossFittingY) names the cross steps otherwise.
        private int ConnectPipePointSupport(FamilyInstance fitting, Duct duct, int index, bool isRiser, bool isRectPT) => SetDuctParFromHpp(fitting, duct, index, isRiser, isRectPT);

        private int RotateFitting(FamilyInstance fitting, double angle, int way, int direction) => SetCrossFittingAngleParameter(fitting, angle, way, direction);

        private List<Connector> NewSTransition(ref FamilyInstance fitting, Connector main, Connector outEnd, Connector branch, Connector otherBranch) => CrossRotate(ref fitting, main, outEnd, branch, otherBranch);

        private double HDC(Duct piece, Duct otherPiece) => GetRouteMark(piece, otherPiece);

        private void Spet_Duct(FamilyInstance fitting, double offset) => SetParameVal(fitting, offset);

        private void SetPara(FamilyInstance fitting, double offset, int index) => SetDuctOffset(fitting, offset, index);

        // The round-branch tee (TeeFittingF) names the tee steps otherwise.
        private int CheckFittingConnector(FamilyInstance fitting, Duct duct, int index, bool isRiser, bool isRectPT) => SetDuctParFromHpp(fitting, duct, index, isRiser, isRectPT);

        private List<Connector> Rotateafamilyinstance(Connector main, Connector outEnd, Connector branchEnd, ref FamilyInstance fitting) => AdjustConnLocation(main, outEnd, branchEnd, ref fitting);

        private bool CanConnectDirectly(Connector end, Connector other) => CheckDuctEquals(end, other);

        private Connector GetClosingConnector(Duct duct, Connector fittingEnd, ref Duct newDuct) => GetTransition(duct, fittingEnd, ref newDuct);

        private Connector SearchConnectorLocation(FamilyInstance fitting, Connector near) => GetFreeConnector(fitting, near);

        private double GetLocationValue(Duct piece, Duct otherPiece) => GetRouteMark(piece, otherPiece);

        private void SetLocationValue(FamilyInstance fitting, double offset) => SetParameVal(fitting, offset);

        private void SetConnectorRadius(FamilyInstance fitting, double offset, int index) => SetDuctOffset(fitting, offset, index);

        // Side and end terminals (TerminalTakeOff, SideFaceTerminal) name the terminal steps otherwise.
        private XYZ GetConnectorEndPoint(Connector conn) => GetAirTerminalEdgePoint(conn);

        private XYZ GetOppositeConnectorPoint(Connector conn) => GetAirTerminalEdgePoint(conn);

        private XYZ GetUnboundIntersection(Curve line, Curve other) => GetIntersectBy2Line(line, other);

        private XYZ GetPipeInteremnt(Curve line, Curve other) => GetIntersectBy2Line(line, other);

        private IList<XYZ> GetTwoPointFlange(XYZ axisStart, XYZ axisEnd, PipeExtend<Duct> main, ref int type) => GetPipeProjectAndIntersectPoint(axisStart, axisEnd, main, ref type);

        private bool IsSameConnector(Connector conn, Connector other) => IsConnectorDirectionMatch(conn, other);

        private void AlignDuctWithConnector(Connector conn, Duct duct) => IndicateMechanicalRotation(conn, duct);

        private void ConnSideTerminalDuct(Connector conn, Duct duct, bool isNozzle) => QuotePipingSize(conn, duct, false);

        /// <summary>The point distance (feet) out along the connector's axis.</summary>
        private XYZ GetOffsetPoint(Connector conn, double distance) => GetDuctTerminal2PipeCenterF(conn, distance);

        private XYZ GetXYZForward(Connector conn, double distance) => GetOffsetPoint(conn, distance);

        /// <summary>The duct's end nearest the connector is joined to it.</summary>
        private void ConnectToNewMEPCurve(Connector conn, Duct duct)
        {
            new PipeExtend<Duct>(duct).GetCloseConnector(conn.Origin, false).ConnectTo(conn);
        }

        /// <summary>The duct end and the terminal face each other with the same section, so the terminal can be moved onto it.</summary>
        private bool CheckConnectorAlignment(Connector ductEnd, Connector terminal) => IsTrue(ductEnd, terminal) && CheckDuctEquals(ductEnd, terminal);

        /// <summary>A duct fitting family symbol whose family or type name holds the text.</summary>
        private FamilySymbol GetFittingSymbol(Document doc, string name)
        {
            return new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).OfCategory(BuiltInCategory.OST_DuctFitting).Cast<FamilySymbol>().FirstOrDefault(s => s.FamilyName.Contains(name) || s.Name.Contains(name));
        }

        /// <summary>
        /// A duct from the point to the terminal, with the terminal's section turned as the terminal
        /// is, joined to it.
        /// </summary>
        private Duct ConnDuctTerminalTakeOff(Document doc, XYZ point, Connector conn, PipeExtend<Duct> main)
        {
            Duct duct = RevitToolsHelp.NewDuct(main.Piping, point, conn.Origin);
            QuotePipingSize(conn, duct, false);
            doc.Regenerate();
            IndicateMechanicalRotation(conn, duct);
            ConnectToNewMEPCurve(conn, duct);
            return duct;
        }

        private Duct ConnDuctTerminalElbow(Document doc, XYZ corner, Connector conn, PipeExtend<Duct> main) => ConnDuctTerminalTakeOff(doc, corner, conn, main);
        // Two terminals on one main duct (AirTerminalCross) name the terminal steps otherwise.
        private XYZ GetLinesIntersectPoint(Curve line, Curve other) => GetIntersectBy2Line(line, other);

        private IList<XYZ> GetTestRTemps(XYZ axisStart, XYZ axisEnd, PipeExtend<Duct> main, ref int type) => GetPipeProjectAndIntersectPoint(axisStart, axisEnd, main, ref type);

        private void SetDuctSizeByConnector(Connector conn, Duct duct, bool swap) => NewDuctSize(conn, duct, swap);

        private void SetBranchDuctSize(Duct main, Connector conn, Duct duct, bool swap) => NewDuctSize(conn, duct, swap);

        private void ConnectDuctToConnector(Connector conn, Duct duct) => ConnectToNewMEPCurve(conn, duct);

        private FamilyInstance ConnectWithElbow(PipeExtend<Duct> duct, PipeExtend<Duct> other, XYZ point, Document doc) => AddFittingBetweenDucts(duct, other, point, doc);

        /// <summary>A cross where the two halves of the main duct meet, joining them and both branches.</summary>
        private FamilyInstance ConnectDuct_3_Ends(PipeExtend<Duct> half, PipeExtend<Duct> otherHalf, PipeExtend<Duct> branch, PipeExtend<Duct> otherBranch, string shapeName)
        {
            XYZ point = half.GetCloseConnector(otherHalf.GetCloseConnector(half.StartConnector.Origin).Origin).Origin;
            return half.Piping.Document.Create.NewCrossFitting(half.GetCloseConnector(point), otherHalf.GetCloseConnector(point), branch.GetCloseConnector(point), otherBranch.GetCloseConnector(point));
        }

        /// <summary>
        /// Raises or lowers the branch against the main duct as ConnectDuctsByFitting reads alignType:
        /// 0 tops flush, 1 centres level, 2 bottoms flush.
        /// </summary>
        private void AlignBranchDuct(Duct main, Duct branch, int alignType)
        {
            double rise = (SectionHeight(main) - SectionHeight(branch)) / 2;
            double z = alignType == 0 ? rise : alignType == 2 ? -rise : 0;
            XYZ mainZ = ((LocationCurve)main.Location).Curve.GetEndPoint(0), branchZ = ((LocationCurve)branch.Location).Curve.GetEndPoint(0);
            XYZ move = new XYZ(0, 0, mainZ.Z + z - branchZ.Z);
            if (!move.IsZeroLength())
            {
                ElementTransformUtils.MoveElement(branch.Document, branch.Id, move);
            }
        }

        /// <summary>A round duct's diameter, else its height.</summary>
        private static double SectionHeight(Duct duct) => (duct.GetParameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM) ?? duct.GetParameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM)).AsDouble();
        // Terminals taken one after another along a main duct (TerminalTeeDucts) name the terminal steps otherwise.
        private XYZ GetValidConnectorDirectionePoint(Connector conn) => GetAirTerminalEdgePoint(conn);

        private XYZ GetVerticalPoint(Curve line, Curve other) => GetIntersectBy2Line(line, other);

        private IList<XYZ> GetConnectPointByEnds(XYZ axisStart, XYZ axisEnd, PipeExtend<Duct> main, ref int type) => GetPipeProjectAndIntersectPoint(axisStart, axisEnd, main, ref type);

        private void SetByPassLock(Connector conn, Duct duct, bool swap) => QuotePipingSize(conn, duct, swap);

        private bool IsParllect(Connector conn, Connector other) => IsConnectorDirectionMatch(conn, other);

        private Duct NewBranchByTerminalDirection(Document doc, XYZ point, Connector conn, PipeExtend<Duct> main) => ConnDuctTerminalTakeOff(doc, point, conn, main);

        private Duct NewBranchDuctByTerminalDirection(Document doc, XYZ point, Connector conn, PipeExtend<Duct> main) => ConnDuctTerminalTakeOff(doc, point, conn, main);

        private FamilyInstance toTurnTee(PipeExtend<Duct> duct, PipeExtend<Duct> other, XYZ corner, Document doc) => AddFittingBetweenDucts(duct, other, corner, doc);

        private void CreaConnectDist(ref Duct ductUp, ref Duct ductDown, PipeExtend<Duct> main, Connector conn, IList<XYZ> points, int terminalConnType, int alignType) => FittingDirectConnection(ref ductUp, ref ductDown, main, conn, points, 0, alignType);

        /// <summary>The point lies on the second piece's side of the cut.</summary>
        private bool IsPointAtBranchTheOtherSide(Duct piece, Duct otherPiece, XYZ point)
        {
            return ((LocationCurve)otherPiece.Location).Curve.Distance(point) < ((LocationCurve)piece.Location).Curve.Distance(point);
        }

        /// <summary>Of the main duct's two pieces, the one running on towards endPoint, where the next terminal is taken from.</summary>
        private Duct JoinPipe(PipeExtend<Duct> piece, PipeExtend<Duct> otherPiece, ref XYZ endPoint)
        {
            XYZ end = endPoint;
            return new[] { piece, otherPiece }.OrderBy(p => ((LocationCurve)p.Piping.Location).Curve.Distance(end)).First().Piping;
        }

        private Duct JoinPipe(PipeExtend<Duct> main, ref XYZ endPoint) => main.Piping;
        // Equipment joined to ducts (DuctEquipment): family names in their plainest form, and the steps above under other names.
        private const string DefaultSquareTo90ElbowName = "矩形风管-弯头 - 常规";
        private const string DefaultCircleTo90ElbowName = "圆风管-弯头 - 常规";
        private const string DefaultTransferName = "Transfer";
        private const string DefaultTransferOffsetName = "TransferOffset";
        private const string DefaultTransferOffsetName1 = "TransferOffset1";
        private const string DefaultTransferPackageName = "Transfer";

        private bool SeachConnect(IList<PipeExtend<Duct>> pairs, Document doc) => ConnectMep(pairs, doc);

        private void SetConnectorInfo(Connector conn, FlexDuct flexDuct, bool swap) => NewDuctSize(conn, flexDuct, swap);

        private XYZ GetTransferConnectorPoint(Connector conn) => GetAirTerminalEdgePoint(conn);

        private XYZ GetPoint(Connector conn, double distance) => GetOffsetPoint(conn, distance);

        private bool IsOstDuctAndTransferType(Connector conn, Connector other) => CheckDuctEquals(conn, other);

        /// <summary>The equipment's 参照长度 (reference length) takes the flexible duct's length, where the family has one.</summary>
        private void ChangeFamilyInstanceParameter(FamilyInstance equipment, FlexDuct flexDuct)
        {
            SetWritable(equipment.GetParameter("参照长度"), flexDuct.GetParameter(BuiltInParameter.CURVE_ELEM_LENGTH)?.AsDouble() ?? 0);
        }

        private FamilySymbol GetFamilySymbol(string name, Document doc)
        {
            string message = string.Empty;
            return new ConnectDuctManage().GetFamilySymbol(name, doc, ref message);
        }

        /// <summary>The symbol of that name in the family of the package name, else any symbol of that name.</summary>
        private FamilySymbol GetFamilySymbolByDocument(string name, string packageName, Document doc)
        {
            List<FamilySymbol> symbols = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().Where(s => s.Name == name).ToList();
            return symbols.FirstOrDefault(s => s.FamilyName == packageName) ?? symbols.FirstOrDefault();
        }
        // Two terminals on a main duct with the project's cross and tee families (AirTerminalCrossExtend) name the steps otherwise.
        private XYZ GetCurveProject(Curve axis, Curve main) => GetIntersectBy2Line(axis, main);

        private IList<XYZ> GetCurveSplitPnt(XYZ axisStart, XYZ axisEnd, PipeExtend<Duct> main, ref int type) => GetPipeProjectAndIntersectPoint(axisStart, axisEnd, main, ref type);

        private Duct NewDuctAirTerminal(Document doc, XYZ point, Connector conn, PipeExtend<Duct> main) => ConnDuctTerminalTakeOff(doc, point, conn, main);

        private void ConnectCollention(Connector conn, Duct duct, bool swap) => QuotePipingSize(conn, duct, swap);

        private List<Connector> GetConnectorsByCrossLine(List<Connector> connectors, XYZ direction) => KnowAdjecentAndOppsing(connectors, direction);

        /// <summary>The picked point lies on the first piece's side of the cut.</summary>
        private bool GetPipeTransform(Duct piece, Duct otherPiece, XYZ point) => IsPointAtBranchTheOtherSide(otherPiece, piece, point);

        private Duct MovePiping(PipeExtend<Duct> piece, PipeExtend<Duct> otherPiece, ref XYZ endPoint) => JoinPipe(piece, otherPiece, ref endPoint);

        private Duct KRollPoint(PipeExtend<Duct> main, ref XYZ endPoint) => JoinPipe(main, ref endPoint);
        // Two terminals joined through a shared run (TerminalCrossDucts) name the terminal steps otherwise.
        private XYZ GetTerminalCPointInView(Connector conn) => GetAirTerminalEdgePoint(conn);

        private XYZ GetCurveIntersection(Curve line, Curve other) => GetIntersectBy2Line(line, other);

        private IList<XYZ> GetParallelPointsOnCurve(XYZ axisStart, XYZ axisEnd, PipeExtend<Duct> main, ref int type) => GetPipeProjectAndIntersectPoint(axisStart, axisEnd, main, ref type);

        private void ConnSetOffsLen(Connector conn, Duct duct, bool swap) => QuotePipingSize(conn, duct, swap);

        private void SetConnDuctLen(Duct main, Connector conn, Duct duct, bool swap) => NewDuctSize(conn, duct, swap);

        private void ConnectDuct(Connector conn, Duct duct) => ConnectToNewMEPCurve(conn, duct);

        private Duct CreateTerminalDuct(Document doc, XYZ point, Connector conn, PipeExtend<Duct> main) => ConnDuctTerminalTakeOff(doc, point, conn, main);

        private Duct GetAtOrthDuct(Document doc, XYZ point, Connector conn, PipeExtend<Duct> main) => ConnDuctTerminalTakeOff(doc, point, conn, main);

        private List<Connector> GetConnsFittingCross(List<Connector> connectors, XYZ direction) => KnowAdjecentAndOppsing(connectors, direction);

        private Duct SetDuctBySecDuct(PipeExtend<Duct> piece, PipeExtend<Duct> otherPiece, ref XYZ endPoint) => JoinPipe(piece, otherPiece, ref endPoint);

        private Duct SetDuctBySecDuct(PipeExtend<Duct> main, ref XYZ endPoint) => JoinPipe(main, ref endPoint);

        private bool IsDirection(Connector conn, Connector other) => IsConnectorDirectionMatch(conn, other);

        private FamilyInstance CreateElbowFitting(PipeExtend<Duct> duct, PipeExtend<Duct> other, XYZ corner, Document doc) => AddFittingBetweenDucts(duct, other, corner, doc);

        private bool IsInTheFirst(Duct piece, Duct otherPiece, XYZ point) => GetPipeTransform(piece, otherPiece, point);

        private void SetLocOffset(Duct main, Duct piece, int alignType) => AlignBranchDuct(main, piece, alignType);

        /// <summary>
        /// The pieces leaving the main duct (bevel pieces) are turned about their axes so their
        /// sections run as the main duct's end does; the terminal pieces are turned by the caller.
        /// </summary>
        private void ProcessFittingOrtate(PipeExtend<Duct> main, PipeExtend<Duct> terminalPiece, PipeExtend<Duct> otherTerminalPiece, PipeExtend<Duct> bevelPiece, PipeExtend<Duct> otherBevelPiece, int alignType)
        {
            IndicateMechanicalRotation(main.GetCloseConnector(bevelPiece.StartConnector.Origin), bevelPiece.Piping);
            IndicateMechanicalRotation(main.GetCloseConnector(otherBevelPiece.StartConnector.Origin), otherBevelPiece.Piping);
        }
    }
}
