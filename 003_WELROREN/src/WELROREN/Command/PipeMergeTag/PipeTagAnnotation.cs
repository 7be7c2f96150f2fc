// Written from its callers (PipeMergeTagMarker.CreatePipeAnnotation fills it; LogicTagMark, which named it
// GenIndependTagElevations.Tag4JumperVo1, places the tags from it): one pipe tag waiting to be placed, with the
// four corners of the range its text takes, the pipe, the tag point and the tag type.
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;

namespace WELROREN.Command.PipeMergeTag
{
    public class PipeTagAnnotation
    {
        private XYZ endPoint1, endPoint, markPoint, markPoint1, tagLocation;
        private Pipe pipe;
        private FamilySymbol symbol;

        public void SetEndPoint1(XYZ point) => endPoint1 = point;
        public XYZ GetEndPoint1() => endPoint1;
        public void SetEndPoint(XYZ point) => endPoint = point;
        public XYZ GetEndPoint() => endPoint;
        public void SetMarkPoint(XYZ point) => markPoint = point;
        public XYZ GetMarkPoint() => markPoint;
        public void SetMarkPoint1(XYZ point) => markPoint1 = point;
        public XYZ GetMarkPoint1() => markPoint1;
        public void SetPipe(Pipe value) => pipe = value;
        /// <summary>The tagged pipe, as the element the tag's reference is made from.</summary>
        public Element GetRef2D() => pipe;
        public void SetTagLocation(XYZ point) => tagLocation = point;
        public XYZ GetTagLocation() => tagLocation;
        public void SetSymbol(FamilySymbol value) => symbol = value;
        /// <summary>The tag type the placed tag is switched to.</summary>
        public FamilySymbol GetIndependentTag4Jumper() => symbol;
    }
}
