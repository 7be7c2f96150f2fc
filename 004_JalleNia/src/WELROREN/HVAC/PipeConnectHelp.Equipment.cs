// Members PipeConnectHelp.ParallelPipes calls but the decompiled pieces do not hold, written from their
// callers; they stand beside ParallelPipes because they reach members of ParallelPipes and EquipmentToPipes.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using JalleNia.CloudFamily.Utils.MepCurveHelp;

namespace WELROREN.HVAC
{
    public partial class PipeConnectHelp
    {
        /// <summary>Of the two halves of a split pipe, the one on the side of the source point.</summary>
        private Pipe ConnectTwoPipes(List<Pipe> halves, XYZ sourcePoint)
        {
            return JudgeSortRightLine(halves, sourcePoint).First();
        }

        /// <summary>Perpendicular runs are joined as on level pipes; the rise ratio does not change the route.</summary>
        private Pipe ConnectTwoPerpendicularPipes(Pipe curPipe, Pipe targetPipe, XYZ sourcePoint, ref string errorInfo, double runHeightRatio, bool beReginerate = false, List<FamilySymbol> symbols = null)
        {
            return ConnectTwoPerpendicularPipesEX(curPipe, targetPipe, sourcePoint, ref errorInfo, beReginerate, symbols);
        }

        private IList<PipeExtend<Pipe>> GetConnectorDict(IList<Connector> connectors, IList<Pipe> pipes, Document doc, int equipmentType)
        {
            return ConnectEquipmentToPipes(connectors, pipes, doc, equipmentType);
        }

        private bool newAndConnectEquipment(IList<PipeExtend<Pipe>> ps, Document doc, ref IList<Pipe> pipes, bool needregenerate, double vangle, Dictionary<PipeExtend<Pipe>, List<FamilySymbol>> typesDic)
        {
            return NewSection(ps, doc, ref pipes, needregenerate, vangle, typesDic);
        }
    }
}
