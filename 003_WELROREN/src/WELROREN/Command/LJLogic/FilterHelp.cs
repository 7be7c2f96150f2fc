// Written from its caller (LogicRoundBeamUseHand.PushElements, the hand-drawn round-beam command): pushes the
// stretch of a run between two picked points aside by the window's height and angle, each run type through
// the same offset helper the automatic round-beam command (LogicAutoRoundBeam) uses for it. The window's SJORPY
// tells 升降 (directions 1 and 2, up and down: "ED1C7B") from 平移 (directions 3 and 4, sideways: "FF0000");
// each helper names those two modes in its own words, so Model passes it on in the helper's words.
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

        /// <summary>
        /// The offset helper's mode for the window's SJORPY. Up or down is "UseRelativeCoordinates" for
        /// pipes, 垂直 for ducts and "centet" for cable trays and conduits; sideways is the other mode.
        /// </summary>
        public static string Model(string SJORPY, Element element)
        {
            bool vertical = SJORPY == "ED1C7B";
            if (element is Pipe)
                return vertical ? "UseRelativeCoordinates" : "UseAbsoluteCoordinates";
            if (element is Duct)
                return vertical ? "垂直" : "平行";
            return vertical ? "centet" : "line";
        }

        public void MovePipe(Element element, FormRoundBeamUseHand form, Document doc, XYZ xyz1, XYZ xyz2)
        {
            new PipeConnectHelp().NewPipePIANYI(element as Pipe, xyz1, xyz2, form.distance, form.angle, Model(form.SJORPY, element), false, true);
        }

        public void MoveDuct(Element element, FormRoundBeamUseHand form, Document doc, XYZ xyz1, XYZ xyz2)
        {
            new AlignmentMep().NewPipePIANYI(element as Duct, xyz1, xyz2, form.distance, form.angle, Model(form.SJORPY, element), false);
        }

        public void MoveConduit(Element element, FormRoundBeamUseHand form, Document doc, XYZ xyz1, XYZ xyz2)
        {
            new HYCableTrayRoundBeam().NewPipePIANYI(element as Conduit, xyz1, xyz2, form.distance, form.angle, Model(form.SJORPY, element), false);
        }

        public void MoveCableTray(Element element, FormRoundBeamUseHand form, Document doc, XYZ xyz1, XYZ xyz2)
        {
            new HYCableTrayRoundBeam().NewPipePIANYI(element as CableTray, xyz1, xyz2, form.distance, form.angle, Model(form.SJORPY, element), false);
        }
    }
}
