// Members the decompiled PipeConnectHelp pieces call but do not hold, written from their callers:
// sorting picked pieces into runs, picking the ends that meet, testing whether two connectors face
// each other, and the pipe and duct sizes read from their parameters.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Utils.ConnectHelp;
using JalleNia.CloudFamily.Utils.MepCurveHelp;

namespace WELROREN.HVAC
{
    public partial class PipeConnectHelp
    {
        /// <summary>
        /// Two pieces on one line, or one piece given twice, form a run. Three pieces come back as
        /// the branch and then the run; four as the first run found and then the other pair.
        /// Without a run the order is kept.
        /// </summary>
        internal static IList<T> MepCurveOrderByByY<T>(IList<T> pipes) where T : MEPCurve
        {
            List<T> rest = pipes.ToList();
            List<T> run = new List<T>();
            for (int i = 0; i < rest.Count && run.Count == 0; i++)
            {
                for (int j = i + 1; j < rest.Count; j++)
                {
                    if (rest[i].Id == rest[j].Id || new PipeExtend<T>(rest[i]).IsPipingOnLine(rest[j]))
                    {
                        run.Add(rest[i]);
                        run.Add(rest[j]);
                        rest.RemoveAt(j);
                        rest.RemoveAt(i);
                        break;
                    }
                }
            }
            return pipes.Count == 3 ? rest.Concat(run).ToList() : run.Concat(rest).ToList();
        }

        /// <summary>The end of each piece of a run nearest the crossing point.</summary>
        private void GetTeeConnectors<T>(PipeExtend<T> pipe, PipeExtend<T> otherPipe, XYZ point, ref Connector connector, ref Connector otherConnector) where T : MEPCurve
        {
            connector = pipe.GetCloseConnector(point, false);
            otherConnector = otherPipe.GetCloseConnector(point, false);
        }
    
        /// <summary>Cross pieces in run order: items 0/1 lie on one line, 2/3 on the crossing line.</summary>
        private IList<Pipe> SortCrossPipes(IList<Pipe> pipes)
        {
            return MepCurveOrderByByY(pipes);
        }

        /// <summary>The curve's connector nearest the point.</summary>
        private Connector GetNearestConnector(MEPCurve curve, XYZ point)
        {
            return curve.ConnectorManager.Connectors.Cast<Connector>().OrderBy(c => c.Origin.DistanceTo(point)).FirstOrDefault();
        }

        /// <summary>The curve's free connector nearest the point, or null when every end is taken.</summary>
        private Connector FirstConnectDirectionNotConnected(MEPCurve curve, XYZ point)
        {
            return curve.ConnectorManager.Connectors.Cast<Connector>().Where(c => !c.IsConnected).OrderBy(c => c.Origin.DistanceTo(point)).FirstOrDefault();
        }

        /// <summary>True when the two connectors face each other, so they can be joined as they stand.</summary>
        private bool XYZIsEqual(Connector connector, Connector other, double tolerance = 1e-9)
        {
            return connector.CoordinateSystem.BasisZ.IsAlmostEqualTo(-other.CoordinateSystem.BasisZ, tolerance);
        }

        private bool IsAlmostEqual(Connector connector, Connector other, double tolerance = 1e-9)
        {
            return XYZIsEqual(connector, other, tolerance);
        }

        private bool IsConnect(Connector connector, Connector other, double tolerance = 1e-9)
        {
            return XYZIsEqual(connector, other, tolerance);
        }

        private bool ConnectorIsAlmostEqualTo(Connector connector, Connector other, double tolerance = 1e-9)
        {
            return XYZIsEqual(connector, other, tolerance);
        }

        private XYZ Mid_Line(XYZ start, XYZ end)
        {
            return GetMidPoint(start, end);
        }

        private double getDiameterParameter(Pipe pipe)
        {
            return CommonHelp.getPipeDiameter(pipe);
        }

        private double getHeightParameter(Duct duct)
        {
            return duct.get_Parameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM).AsDouble();
        }

        /// <summary>The duct's middle elevation above its level.</summary>
        private double getElevationParameter(Duct duct)
        {
            return duct.get_Parameter(BuiltInParameter.RBS_OFFSET_PARAM).AsDouble();
        }

        private double GetPipeSlope(Pipe pipe)
        {
            return pipe.get_Parameter(BuiltInParameter.RBS_PIPE_SLOPE).AsDouble();
        }

        private void SetPipeDiameter(Pipe pipe, double diameter)
        {
            pipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).Set(diameter);
        }

        private void SetPipeSize(Connector connector, Pipe pipe)
        {
            SetPipeSizeParameter(connector, pipe);
        }

        /// <summary>Commits or rolls back the subtransaction if it is still open.</summary>
        private void EndSubTransaction(SubTransaction subTransaction, bool commit)
        {
            if (subTransaction == null || subTransaction.GetStatus() != TransactionStatus.Started)
            {
                return;
            }
            if (commit)
            {
                subTransaction.Commit();
            }
            else
            {
                subTransaction.RollBack();
            }
        }
    
        private void SetCloseConnector(PipeExtend<Pipe> pipe, PipeExtend<Pipe> otherPipe, XYZ point, ref Connector connector, ref Connector otherConnector)
        {
            GetTeeConnectors(pipe, otherPipe, point, ref connector, ref otherConnector);
        }

        private void PipeConnectorsUsed(PipeExtend<Pipe> pipe, PipeExtend<Pipe> otherPipe, XYZ point, ref Connector connector, ref Connector otherConnector)
        {
            GetTeeConnectors(pipe, otherPipe, point, ref connector, ref otherConnector);
        }

        /// <summary>The end of each pipe on the side of its picked point, toward the crossing.</summary>
        private void GetAppropriateConnectors(PipeExtend<Pipe> pipe, PipeExtend<Pipe> otherPipe, XYZ point, ref Connector connector, ref Connector otherConnector)
        {
            connector = pipe.GetAppropriateConnector(point);
            otherConnector = otherPipe.GetAppropriateConnector(point);
        }

        /// <summary>Joins a pipe end to a fitting port when both are free.</summary>
        private bool Connectimpl(Connector pipeConnector, Connector fittingConnector)
        {
            if (pipeConnector == null || fittingConnector == null || pipeConnector.IsConnected || fittingConnector.IsConnected)
            {
                return false;
            }
            pipeConnector.ConnectTo(fittingConnector);
            return true;
        }

        /// <summary>Sizes the fitting port with the given connector id to the pipe.</summary>
        private void ChangeMepcurveSize(FamilyInstance fitting, Pipe pipe, int connectorId)
        {
            Connector port = fitting.MEPModel.ConnectorManager.Lookup(connectorId);
            if (port != null)
            {
                port.Radius = pipe.Diameter / 2;
            }
        }

        private void SetFitttingRadius(FamilyInstance fitting, Pipe pipe, int connectorId)
        {
            ChangeMepcurveSize(fitting, pipe, connectorId);
        }

        /// <summary>Sets the tee's branch angle where the family has the parameter.</summary>
        private void SetTeeSize(FamilyInstance tee, double angle)
        {
            Parameter parameter = tee.LookupParameter(ExternalParameter.HVAC_PAT.PatConstant.HVAC_CROSS.hookupAngle);
            if (parameter != null && !parameter.IsReadOnly)
            {
                parameter.Set(angle);
            }
        }

        /// <summary>The fitting's port nearest the connector.</summary>
        private Connector GetTransConnetors(FamilyInstance fitting, Connector connector)
        {
            return new ConnectHelper().GetNearConnector(fitting, connector);
        }

        /// <summary>
        /// Lays a short piece of the pipe's type out of the tee port, sized to it, so that a
        /// transition can be made against its far end; the caller deletes the piece afterwards.
        /// </summary>
        private Connector GetPipConnetor(Pipe pipe, Connector port, ref Pipe piece)
        {
            XYZ end = port.Origin + port.CoordinateSystem.BasisZ * (port.Radius * 4);
            piece = RevitToolsHelp.NewPipe(pipe, port.Origin, end);
            SetPipeDiameter(piece, port.Radius * 2);
            return GetNearestConnector(piece, end);
        }
    
        /// <summary>NewSection (and the duct ConnectMep) join pairs: three pieces (branch, run, run) go as the run's two pieces, then the branch with the run.</summary>
        internal static IList<T> InJoinPairs<T>(IList<T> curves) where T : MEPCurve
        {
            if (curves.Count != 3) return curves;
            IList<T> ordered = MepCurveOrderByByY(curves);
            return new[] { ordered[1], ordered[2], ordered[0], ordered[1] };
        }

        private IList<PipeExtend<Pipe>> createPipeExtends(IList<Pipe> pipes)
        {
            return InJoinPairs(pipes).Select(p => new PipeExtend<Pipe>(p)).ToList();
        }

        /// <summary>Joins the pieces pair by pair (NewSection); pipes becomes what the joins leave.</summary>
        private bool connectPipe(IList<PipeExtend<Pipe>> ps, Document doc, ref IList<Pipe> pipes, bool needregenerate, double vangle, Dictionary<PipeExtend<Pipe>, List<FamilySymbol>> typesDic)
        {
            return NewSection(ps, doc, ref pipes, needregenerate, vangle, typesDic);
        }

        private void makefitting(Pipe pipe1, XYZ point1, Pipe pipe2, XYZ point2, Document doc, Pipe referencePipe, XYZ referencePoint)
        {
            createElbowByProjection(pipe1, point1, pipe2, point2, doc, referencePipe, referencePoint);
        }

        private bool ExistIntersection(IList<Pipe> pipes)
        {
            return new PipeExtend<Pipe>(pipes[0]).IntersectionPoint(pipes[1]) != null;
        }

        /// <summary>A 45° bridge needs two runs that are not parallel.</summary>
        private bool CanConnect45Elbow(IList<Pipe> pipes)
        {
            return !new PipeExtend<Pipe>(pipes[0]).IsParallel(pipes[1]);
        }

        /// <summary>Each run's end nearer the other run, where the bridge starts.</summary>
        private List<XYZ> Get45ConnectPoints(IList<Pipe> pipes)
        {
            PipeExtend<Pipe> first = new PipeExtend<Pipe>(pipes[0]);
            PipeExtend<Pipe> second = new PipeExtend<Pipe>(pipes[1]);
            return new List<XYZ> { first.GetCloseConnector(second.GetProject(first.StartConnector.Origin, true)).Origin, second.GetCloseConnector(first.GetProject(second.StartConnector.Origin, true)).Origin };
        }

        /// <summary>
        /// For a crossing inside one run: returns that run, so the tee helper gets it twice and
        /// splits it where the other pipe meets it.
        /// </summary>
        internal static T CreateTransition<T>(IList<T> pipes) where T : MEPCurve
        {
            PipeExtend<T> first = new PipeExtend<T>(pipes[0]);
            PipeExtend<T> second = new PipeExtend<T>(pipes[1]);
            XYZ point = first.IntersectionPoint(second.Piping);
            if (point == null)
            {
                return null;
            }
            return first.IsPointOnPipingCurve(point, first.GetDiameter()) ? first.Piping : second.IsPointOnPipingCurve(point, second.GetDiameter()) ? second.Piping : null;
        }

        /// <summary>The extension points that bring one parallel run over to the other (as for position 11).</summary>
        private IList<XYZ> GetAppropriateConnectorOrigin4(IList<PipeExtend<Pipe>> pipes)
        {
            return pipes[0].GetAppAndEndPoint(pipes[1].Piping);
        }

        /// <summary>
        /// Two parallel runs at other heights: the first run's end nearer the second, the foot of
        /// that end on the second run's line, and the corner above that foot at the first run's height.
        /// </summary>
        private IList<XYZ> Vertical2PipingConnect(IList<PipeExtend<Pipe>> pipes)
        {
            XYZ end = pipes[0].GetCloseConnector(pipes[1].GetProject(pipes[0].StartConnector.Origin, true)).Origin;
            XYZ foot = pipes[1].GetProject(end, true);
            return new List<XYZ> { end, foot, new XYZ(foot.X, foot.Y, end.Z) };
        }

        /// <summary>
        /// Two skew runs: one riser of the first run's type between their common feet, given once
        /// for each run.
        /// </summary>
        private IList<PipeExtend<Pipe>> NoParallelWithRise(IList<PipeExtend<Pipe>> pipes, Document doc)
        {
            XYZ foot = pipes[0].GetDefferentPlaneInstersection(pipes[1].Piping);
            XYZ otherFoot = pipes[1].GetDefferentPlaneInstersection(pipes[0].Piping);
            PipeExtend<Pipe> riser = new PipeExtend<Pipe>(RevitToolsHelp.NewPipe(pipes[0].Piping, foot, otherFoot));
            return new List<PipeExtend<Pipe>> { riser, riser };
        }
    
        /// <summary>The two pieces of the split run, then the branch, as NewTeeFittingY takes them.</summary>
        private IList<Pipe> GetTeePipes(IList<Pipe> runPieces, Pipe branch)
        {
            return new List<Pipe>(runPieces) { branch };
        }

        private IList<Pipe> NewAdd(IList<Pipe> runPieces, Pipe branch)
        {
            return GetTeePipes(runPieces, branch);
        }

        /// <summary>Gives a new pipe the parameters of the piece it continues.</summary>
        private void CopyPipeParameter(Pipe source, Pipe target, Document doc)
        {
            new PipeExtend<Pipe>(source).ParameterConvert(source, target, doc);
        }

        private void PipeTypeChangeParaStrSet(Pipe source, Pipe target, Document doc)
        {
            CopyPipeParameter(source, target, doc);
        }

        /// <summary>Joins the two pipes by an elbow at their free ends nearest the given points.</summary>
        private void ConnectPipes(Pipe pipe, Pipe otherPipe, XYZ point, XYZ otherPoint)
        {
            Connector connector = FirstConnectDirectionNotConnected(pipe, point);
            Connector otherConnector = FirstConnectDirectionNotConnected(otherPipe, otherPoint);
            if (connector != null && otherConnector != null)
            {
                pipe.Document.Create.NewElbowFitting(connector, otherConnector);
            }
        }

        private void GetMainDirection(FamilyInstance fitting, PipeExtend<Pipe> runPipe, PipeExtend<Pipe> branchPipe, int n)
        {
            SetCrossBranchParameters(fitting, runPipe, branchPipe, n);
        }

        private double GetRotateAngle(XYZ axis, XYZ from, XYZ to)
        {
            return AngleThreeVector(axis, from, to);
        }

        private void UpdateTFitting(FamilyInstance fitting, Pipe pipe, int connectorId)
        {
            ChangeMepcurveSize(fitting, pipe, connectorId);
        }

        private bool InitialCheckTConn(Connector pipeConnector, Connector fittingConnector, FamilyInstance fitting, XYZ point, out string message)
        {
            return XYZIsEqual(pipeConnector, fittingConnector, fitting, point, out message);
        }

        private bool InitialCheckTConn(Connector mainConnector, Connector pipeConnector, Connector fittingConnector, FamilyInstance fitting, XYZ point, out string message)
        {
            return XYZIsEqual(mainConnector, pipeConnector, fittingConnector, fitting, point, out message);
        }

        /// <summary>Tees on sloped pipes are laid as on level ones.</summary>
        private FamilyInstance EngineRoomConn(List<PipeExtend<Pipe>> pipes, FamilySymbol fs, XYZ point, ref string message)
        {
            return NormalFittingConn(pipes, fs, point, ref message);
        }

        /// <summary>
        /// The three picked pipes as the tee takes them: the two run pieces (on one line, or one
        /// pipe given twice), then the branch; null with a message when no two lie on one line.
        /// </summary>
        private IList<Pipe> BeVaildPipes(IList<Pipe> pipes, out string message)
        {
            IList<Pipe> ordered = MepCurveOrderByByY(pipes);
            if (ordered[1].Id != ordered[2].Id && !new PipeExtend<Pipe>(ordered[1]).IsPipingOnLine(ordered[2]))
            {
                message = "T管连接需要两根管段在同一直线上。";
                return null;
            }
            message = "";
            return new List<Pipe> { ordered[1], ordered[2], ordered[0] };
        }

        /// <summary>
        /// Turns the tee about its insertion point so its through port points along runDirection,
        /// then about that axis so its side port points along branchDirection.
        /// </summary>
        private void RotateTFitting(FamilyInstance fitting, XYZ runDirection, XYZ branchDirection)
        {
            Document doc = fitting.Document;
            XYZ origin = (fitting.Location as LocationPoint).Point;
            ConnectHelper helper = new ConnectHelper();
            Connector main = helper.GetTeeMainConnector(fitting);
            XYZ through = helper.GetTeeOutConnector(fitting, main.CoordinateSystem.BasisZ).CoordinateSystem.BasisZ;
            XYZ axis = through.CrossProduct(runDirection);
            if (axis.IsAlmostEqualTo(XYZ.Zero))
            {
                axis = XYZ.BasisZ;
            }
            double angle = RevitToolsHelp.GetTwoVectorAngle(through, runDirection, axis.Normalize());
            if (angle > 0.0001)
            {
                ElementTransformUtils.RotateElement(doc, fitting.Id, Line.CreateBound(origin, origin + axis.Normalize()), angle);
                doc.Regenerate();
            }
            main = helper.GetTeeMainConnector(fitting);
            XYZ side = helper.GetTeeSideConnector(fitting, main.CoordinateSystem.BasisZ).CoordinateSystem.BasisZ;
            angle = RevitToolsHelp.GetTwoVectorAngle(side, branchDirection, runDirection);
            if (angle > 0.0001)
            {
                ElementTransformUtils.RotateElement(doc, fitting.Id, Line.CreateBound(origin, origin + runDirection), angle);
                doc.Regenerate();
            }
        }
    
        /// <summary>The pipe's nominal size (DN): its diameter.</summary>
        private double TOObtainDN(Pipe pipe)
        {
            return GetPipeDiameter(pipe);
        }

        private void ChangePipeSCH(Pipe pipe, double diameter)
        {
            SetPipeDiameter(pipe, diameter);
        }

        /// <summary>The branch's bottom point lifted to the least rise the branch must keep above the main.</summary>
        private XYZ RevisedConnectZ(XYZ mainPoint, XYZ bottomPoint, double minDistance)
        {
            return new XYZ(bottomPoint.X, bottomPoint.Y, mainPoint.Z + minDistance);
        }

        private bool ExtendToConnectedPipes(IList<PipeExtend<Pipe>> ps, Document doc, ref IList<Pipe> pipes, bool needregenerate, double vangle, Dictionary<PipeExtend<Pipe>, List<FamilySymbol>> typesDic)
        {
            return NewSection(ps, doc, ref pipes, needregenerate, vangle, typesDic);
        }

        /// <summary>
        /// Draws the pipe's end nearest the point out to it, then joins that end to the other
        /// pipe's free end nearest otherPoint by an elbow.
        /// </summary>
        private void UpdatePipeBranchConn(Pipe pipe, Pipe otherPipe, XYZ point, XYZ otherPoint)
        {
            Connector end = GetNearestConnector(pipe, point);
            if (!end.Origin.IsAlmostEqualTo(point))
            {
                end.Origin = point;
            }
            Connector otherEnd = FirstConnectDirectionNotConnected(otherPipe, otherPoint);
            if (!end.IsConnected && otherEnd != null)
            {
                pipe.Document.Create.NewElbowFitting(end, otherEnd);
            }
        }
    
        /// <summary>The pieces ordered by nearness to the picked point: the picked piece first.</summary>
        private IList<Pipe> JudgeSortRightLine(IList<Pipe> pieces, XYZ pickPoint)
        {
            return pieces.OrderBy(p => ((LocationCurve)p.Location).Curve.Distance(pickPoint)).ToList();
        }

        private Connector GetMiddlePipe(Pipe pipe, Connector port, ref Pipe piece)
        {
            return GetPipConnetor(pipe, port, ref piece);
        }

        private Connector GetAppropriateConnectorSouth(FamilyInstance fitting, Connector connector)
        {
            return GetTransConnetors(fitting, connector);
        }

        /// <summary>
        /// Where the sprinkler axis (a0, a1) misses the pipe axis (b0, b1), the point becomes the
        /// foot of the sprinkler's outer point on the pipe axis.
        /// </summary>
        private void ElementMoveMEPHelp(XYZ a0, XYZ a1, XYZ b0, XYZ b1, ref XYZ intersectionPoint)
        {
            if (intersectionPoint == null)
            {
                intersectionPoint = Line.CreateUnbound(b0, b1 - b0).Project(a1).XYZPoint;
            }
        }

        private Connector GetOneConnector(FamilyInstance sprinkler)
        {
            return SprinklersMainConnector(sprinkler);
        }

        private Connector GetHSprinklersConn(FamilyInstance sprinkler)
        {
            return SprinklersMainConnector(sprinkler);
        }

        private XYZ GetPoint2(Connector connector)
        {
            return ConnectorEndPoint(connector);
        }

        private XYZ GetConnectDir(Connector connector)
        {
            return ConnectorEndPoint(connector);
        }

        private XYZ GetIntsP(Curve curve, Curve otherCurve)
        {
            return GetIntersectionPoint(curve, otherCurve);
        }

        private IList<XYZ> GetProjectLinePoint(XYZ p1, XYZ p2, PipeExtend<Pipe> pipeExtend, ref int type)
        {
            return intspoint2(p1, p2, pipeExtend, ref type);
        }

        private void JudgeElbow(Connector connector, Pipe pipe)
        {
            SetPipeSizeParameter(connector, pipe);
        }

        /// <summary>
        /// After a split for a sprinkler, the batch goes on along the piece nearer its end point;
        /// the end point becomes that piece's end nearest it.
        /// </summary>
        private Pipe RePonitArray(PipeExtend<Pipe> piece, PipeExtend<Pipe> otherPiece, ref XYZ endPoint)
        {
            XYZ target = endPoint;
            PipeExtend<Pipe> next = piece.GetLocationCurve().Distance(target) <= otherPiece.GetLocationCurve().Distance(target) ? piece : otherPiece;
            return RePontArray2(next, ref endPoint);
        }

        private Pipe RePontArray2(PipeExtend<Pipe> piece, ref XYZ endPoint)
        {
            endPoint = piece.GetCloseConnector(endPoint, false).Origin;
            return piece.Piping;
        }
    }

    /// <summary>The product's message table keyed by number (RevitMessages), by the name PipeConnectHelp.MainBranchConnection uses.</summary>
    internal static class Lib
    {
        internal static string GetNewStrByID(int id, string group)
        {
            return RevitMessages.Instance.GetMessage(id);
        }
    }
}
