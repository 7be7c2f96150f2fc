/*
 * Draws a full circle as a detail curve: XCircleJig picks the center, then a radius measured from
 * it, and one transaction adds the circle.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;

//20180720 创建圆
namespace TelviNex
{
    [Regeneration(RegenerationOption.Manual)]
    [Transaction(TransactionMode.Manual)]
    public class JigCircle : IExternalCommand
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Result Execute(ExternalCommandData cmdData, ref string message, ElementSet elements)
        {
            UIDocument uidoc = cmdData.Application.ActiveUIDocument;
            ViewAssist.ViewValidating(uidoc.Document, uidoc.ActiveView);

            XCircleJig jig = new XCircleJig(uidoc);

            var centerPoint = jig.PickCenterPoint("输入圆心");
            if (centerPoint == null)
            {
                jig.Dispose();
                return Result.Succeeded;
            }

            var radius = jig.PickCircleRadius(centerPoint, "输入半径");
            // A radius of exactly 0 counts as a cancelled pick, so the command stops before
            // Arc.Create could get a zero radius.
            if (radius == 0)
            {
                jig.Dispose();
                return Result.Succeeded;
            }

            Transaction trans = new Transaction(uidoc.Document);
            trans.Start("创建 线");

            // Sweeping from 0 to 2π in the plane of the view's right and up directions closes the
            // circle flat in the view. With radius 3, the curve passes through the center plus 3
            // along RightDirection.
            Arc arc = Arc.Create(
                centerPoint, radius, 0, 2 * Math.PI, uidoc.ActiveView.RightDirection, uidoc.ActiveView.UpDirection);

            uidoc.Document.Create.NewDetailCurve(uidoc.ActiveView, arc);
            trans.Commit();

            jig.Dispose();

            return Result.Succeeded;
        }
    }
}
