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
            return ducts.Select(d => new PipeExtend<Duct>(d)).ToList();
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
            familySymbol = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).OfCategory(BuiltInCategory.OST_DuctFitting).Cast<FamilySymbol>().FirstOrDefault(s => s.FamilyName.Contains("弯头"));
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
            Parameter size = fitting.GetParameter("分支管直径" + index);
            if (diameter != null && size != null && !size.IsReadOnly)
            {
                size.Set(diameter.AsDouble());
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
            if (fittingEnd.Shape == ConnectorProfileType.Round)
            {
                newDuct.GetParameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM)?.Set(fittingEnd.Radius * 2);
            }
            else
            {
                newDuct.GetParameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM)?.Set(fittingEnd.Width);
                newDuct.GetParameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM)?.Set(fittingEnd.Height);
            }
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
            Parameter parameter = fitting.GetParameter("Offset" + index);
            if (parameter != null && !parameter.IsReadOnly)
            {
                parameter.Set(offset);
            }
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
        // The vertical-to-horizontal tee (NewTeeFittingT's twin) names the same steps otherwise.
        private IList<Duct> UpdateDuctListSP(IList<Duct> pieces, XYZ point) => GetPipeInOrder(pieces, point);

        private int CheckFamilyConnLocation(FamilyInstance fitting, Duct duct, int index, bool isRiser, bool isRectPT) => SetDuctParFromHpp(fitting, duct, index, isRiser, isRectPT);

        private int RotateFamilyByAngle(FamilyInstance fitting, double angle, int way, int direction) => SetTeeAngle(fitting, angle, way, direction);

        private List<Connector> UpdateD3ArrayByOrret(Connector main, Connector outEnd, Connector branchEnd, ref FamilyInstance fitting) => AdjustConnLocation(main, outEnd, branchEnd, ref fitting);

        private Connector ChangeDuct(Duct duct, Connector fittingEnd, ref Duct newDuct) => GetTransition(duct, fittingEnd, ref newDuct);

        private Connector GetPolyPointConnectors(FamilyInstance fitting, Connector near) => GetFreeConnector(fitting, near);

        private bool IsAppDistance(Connector end, Connector other) => CheckDuctEquals(end, other);

        private void SetOutSetPosByRissterFitting(FamilyInstance fitting, double offset, int index) => SetDuctOffset(fitting, offset, index);
        // The cross (NewCrossFitting with a family name) names the same steps otherwise.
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
            Parameter parameter = fitting.GetParameter("管道偏移");
            if (parameter != null && !parameter.IsReadOnly)
            {
                parameter.Set(offset);
            }
        }
    }
}
