// Members pieces TeeFittingHF, AirTerminalElbow and VerticalTerminal call but do not hold, written from their callers. Most are the
// same steps the other pieces already hold under other names, and forward to them.
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using JalleNia.CloudFamily.RevitAPI2016;
using JalleNia.CloudFamily.Utils.MepCurveHelp;

namespace JalleNia.CloudFamily.Utils.ConnectHelp
{
    public partial class DuctConnectHelp
    {
        // The third tee family (TeeFittingHF) names the steps of the round-branch tee (TeeFittingF) otherwise.
        private List<Connector> GenFamilyInstance(Connector main, Connector outEnd, Connector branchEnd, ref FamilyInstance fitting) => AdjustConnLocation(main, outEnd, branchEnd, ref fitting);

        private bool IsSameConnectorSize(Connector end, Connector other) => CheckDuctEquals(end, other);

        private Connector CreateTempDuctConnector(Duct duct, Connector fittingEnd, ref Duct newDuct) => GetTransition(duct, fittingEnd, ref newDuct);

        private Connector FindConnector(FamilyInstance fitting, Connector near) => GetFreeConnector(fitting, near);

        private double GetMaxDiameter(Duct piping1, Duct piping2) => GetBigDiameter(piping1, piping2);

        /// <summary>The tee's 族接管类型 takes the largest duct size, where the family has that parameter.</summary>
        private void SetFittingDuctType(FamilyInstance fitting, double maxDiameter)
        {
            SetWritable(fitting.GetParameter(DuctFittingParameterNames.DuctType), maxDiameter);
        }

        // Terminals in one shaft (AirTerminalElbow, VerticalTerminal): the ducts, midpoints and tee family FittingsPathNameT
        // (VerticalTerminalPaths) collects, and the terminal steps above under other names.
        private void CollectConnectorInfo(Duct duct, Duct duct1, Duct duct2, ref IList<Duct> pipings, ref IList<XYZ> points, ref string fittingName, int isSingle) => FittingsPathNameT(duct, duct1, duct2, ref pipings, ref points, ref fittingName, isSingle);

        private void CollectConnectorInfo(Duct duct, Duct duct1, Duct duct2, Duct duct3, ref IList<Duct> pipings, ref IList<XYZ> points, ref string fittingName, int isSingle) => FittingsPathNameT(duct, duct1, duct2, duct3, ref pipings, ref points, ref fittingName, isSingle);

        private void PointOnPipingAndCurve(Duct duct, Duct duct1, Duct duct2, ref IList<Duct> pipings, ref IList<XYZ> points, ref string fittingName, int isSingle) => FittingsPathNameT(duct, duct1, duct2, ref pipings, ref points, ref fittingName, isSingle);

        private XYZ GetTerminalDirectionPoint(Connector conn) => GetDuctTerminal2PipeCenter(conn);

        private void SetDuctSize(Connector conn, Duct duct, bool swap) => NewDuctSize(conn, duct, swap);

        private void SetDuctSizeF(Duct duct, Connector conn) => NewDuctSize(conn, duct, false);

        private void CreateConnect(Duct duct, Connector conn) => NewDuctSize(conn, duct, false);

        private bool IsTheSameDirection(Connector conn, Connector other) => IsConnectorDirectionMatch(conn, other);

        private Duct NewDuctF(Document doc, XYZ point, Connector conn, PipeExtend<Duct> main) => ConnDuctTerminalTakeOff(doc, point, conn, main);

        private Duct NewTerminalDuct(Document doc, XYZ point, Connector conn, PipeExtend<Duct> main) => ConnDuctTerminalTakeOff(doc, point, conn, main);

        /// <summary>The elbow for the duct's shape.</summary>
        private FamilySymbol FindElementDirection(Duct duct) => GetDuctSystemSymbol(duct);
    }
}
