/*
 * Wraps Revit's interactive point pick so that a preview jig is active while the user picks. Each
 * method creates a jig tied to the document, sets its stage and known points, calls
 * Selection.PickPoint and returns the clicked point. The jig exists only inside a using block, so
 * its event hooks are released whether PickPoint returns or throws. A cancelled pick is reported
 * by Revit as an exception, which is not caught here and reaches the caller.
 */
using System.Runtime.CompilerServices;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace TelviNex
{
    public static class RevitExtensionAPI
    {
        /// <summary>
        /// Uses the line jig with its end-point stage and ptBase as the fixed start.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ PickPoint(this Autodesk.Revit.UI.Selection.Selection selection, XYZ ptBase, UIDocument uiDoc, string statusPrompt = "单击选择点, 按 ESC 键退出。")
        {
            XYZ resultPoint = null;
            using (XLineJig lineJig = new XLineJig(uiDoc))
            {
                lineJig.StartPoint = ptBase;
                lineJig.JigStage = XLineJig.EStage.eEndPt;
                resultPoint = uiDoc.Selection.PickPoint(statusPrompt);
            }

            return resultPoint;
        }
        /// <summary>
        /// Does the same as PickPoint, but as a plain static method instead of an extension on
        /// Selection.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ PickOtherPoint(XYZ ptBase, UIDocument uiDoc, string statusPrompt = "单击选择点, 按 ESC 键退出。")
        {
            XYZ resultPoint = null;
            using (XLineJig lineJig = new XLineJig(uiDoc))
            {
                lineJig.JigStage = XLineJig.EStage.eEndPt;
                lineJig.StartPoint = ptBase;
                resultPoint = uiDoc.Selection.PickPoint(statusPrompt);
            }
            return resultPoint;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ PickRectOtherPoint(XYZ ptBase, UIDocument uiDoc, string statusPrompt = "单击选择点, 按 ESC 键退出。")
        {
            XYZ resultPoint = null;
            using (XRectJig xRectJig = new XRectJig(uiDoc))
            {
                xRectJig.JigStage = XRectJig.EStage.eEndPt;
                xRectJig.StartPoint = ptBase;
                // RightDirection is the view's horizontal, so the previewed rectangle's sides run
                // parallel to the screen edges.
                xRectJig.RectAngle = uiDoc.ActiveView.RightDirection;
                // PickPoint blocks until the click. While it waits, the jig's Draw reads
                // StartPoint and RectAngle to outline the rectangle whose opposite corner is the
                // cursor.
                resultPoint = uiDoc.Selection.PickPoint(statusPrompt);
            }

            return resultPoint;
        }

        /// <summary>
        /// Sets the three-point arc jig's start point, end point and on-curve stage, then returns
        /// the point clicked while that stage is active.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ PickArcMidPoint(XYZ ptStart, XYZ ptEnd,UIDocument uiDoc, string statusPrompt = "单击选择弧线上任意点, 按 ESC 键退出。")
        {
            XYZ resultPoint = null;
            using (XArc3PtJig arc3PtJig = new XArc3PtJig(uiDoc))
            {
                arc3PtJig.JigStage = XArc3PtJig.EStage.eOnCurvePt;
                arc3PtJig.StartPoint = ptStart;
                arc3PtJig.EndPoint = ptEnd;
                resultPoint = uiDoc.Selection.PickPoint(statusPrompt);
            }

            return resultPoint;
        }

        /// <summary>
        /// Works like PickArcMidPoint, but the arc jig is given a start point, a centre point and
        /// its end-point stage.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ PickArcEndPoint(XYZ ptStart, XYZ ptCenter,UIDocument uiDoc, string statusPrompt = "单击选择弧线终点, 按 ESC 键退出。")
        {
            XYZ resultPoint = null;
            using (XArcJig arcJig = new XArcJig(uiDoc))
            {
                arcJig.JigStage = XArcJig.EStage.ePtEnd;
                arcJig.StartPoint = ptStart;
                arcJig.CenterPoint = ptCenter;
                resultPoint = uiDoc.Selection.PickPoint(statusPrompt);
            }

            return resultPoint;
        }
    }
}
