// Written from its caller (LogicRoundBeamUseHand.PushElements, the hand-drawn round-beam command): pushes the
// stretch of a run between two picked points aside by the window's height and angle, each run type through
// the same offset helper the automatic round-beam command (LogicAutoRoundBeam) uses for it.
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using WELROREN.Command.FormCmd;
using WELROREN.HVAC;
using WELROREN.Utils.ConnectHelp;

namespace WELROREN.Command.LJLogic
{
    public class FilterHelp
    {
        /// <summary>
        /// Only unpinned runs with a location line can be pushed.
        /// </summary>
        public bool CanMove(Element element)
        {
            return !element.Pinned && element.Location is LocationCurve;
        }

        public void MovePipe(Element element, FormRoundBeamUseHand form, Document doc, XYZ xyz1, XYZ xyz2)
        {
            new PipeConnectHelp().NewPipePIANYI(element as Pipe, xyz1, xyz2, form.distance, form.angle, form.SJORPY, false, true);
        }

        public void MoveDuct(Element element, FormRoundBeamUseHand form, Document doc, XYZ xyz1, XYZ xyz2)
        {
            new AlignmentMep().NewPipePIANYI(element as Duct, xyz1, xyz2, form.distance, form.angle, form.SJORPY, false);
        }

        public void MoveConduit(Element element, FormRoundBeamUseHand form, Document doc, XYZ xyz1, XYZ xyz2)
        {
            new HYCableTrayRoundBeam().NewPipePIANYI(element as Conduit, xyz1, xyz2, form.distance, form.angle, form.SJORPY, false);
        }

        public void MoveCableTray(Element element, FormRoundBeamUseHand form, Document doc, XYZ xyz1, XYZ xyz2)
        {
            new HYCableTrayRoundBeam().NewPipePIANYI(element as CableTray, xyz1, xyz2, form.distance, form.angle, form.SJORPY, false);
        }
    }
}
