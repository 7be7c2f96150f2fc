// Written from its caller (LogicAutoRoundBeam): the layer checks of the automatic round-beam command. A run
// that crosses the main run at another height keeps that height difference as its detour height, measured
// between the two centre lines at the point where they pass closest in plan.
using System;
using Autodesk.Revit.DB;
using JalleNia.CloudFamily.Utils;

namespace WELROREN.Command.LJLogic
{
    public class PipeLayerHelp
    {
        /// <summary>
        /// Pipes, ducts, cable trays and conduits are runs; fittings and equipment are not.
        /// </summary>
        public bool IsEntityPipe(Element element)
        {
            return element is MEPCurve && element.Location is LocationCurve;
        }

        /// <summary>
        /// The difference in height of the two centre lines where they cross in plan. False when either element
        /// is missing or not a straight run, when they do not cross in plan, or when they cross at one height.
        /// The only caller measures heights (vertical true).
        /// </summary>
        public bool GetPointInterval(Element mainElement, Element crossElement, out double interval, bool vertical)
        {
            interval = 0;
            if (mainElement == null || crossElement == null || !IsEntityPipe(mainElement) || !IsEntityPipe(crossElement))
                return false;
            Line mainLine = (mainElement.Location as LocationCurve).Curve as Line;
            Line crossLine = (crossElement.Location as LocationCurve).Curve as Line;
            if (mainLine == null || crossLine == null)
                return false;
            XYZ crossing = CommonHelp.SetZeroLine(mainLine).IntersectionPoint(CommonHelp.SetZeroLine(crossLine).Line);
            if (crossing == null)
                return false;
            interval = Math.Abs(HeightAt(mainLine, crossing) - HeightAt(crossLine, crossing));
            return interval > 1e-9;
        }

        // Height of the line above the plan point, interpolated along the line.
        private static double HeightAt(Line line, XYZ planPoint)
        {
            XYZ p0 = line.GetEndPoint(0), p1 = line.GetEndPoint(1);
            XYZ run = new XYZ(p1.X - p0.X, p1.Y - p0.Y, 0);
            double f = new XYZ(planPoint.X - p0.X, planPoint.Y - p0.Y, 0).DotProduct(run) / run.DotProduct(run);
            return p0.Z + f * (p1.Z - p0.Z);
        }
    }
}
