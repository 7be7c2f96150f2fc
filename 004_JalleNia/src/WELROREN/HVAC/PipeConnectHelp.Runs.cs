// Written from the callers in PipeConnectHelp.15 (NewTeeFitting, NewCrossFitting), which the
// decompiled pieces call but do not hold: sorting the picked pieces into runs and taking the run
// ends that meet at the crossing.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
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
        private IList<T> MepCurveOrderByByY<T>(IList<T> pipes) where T : MEPCurve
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
    }
}
