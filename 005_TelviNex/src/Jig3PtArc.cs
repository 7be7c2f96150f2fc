/*
 * Draws one detail arc in the active view from three picks taken in order through XArc3PtJig: a
 * start point, an end point, then a point the arc passes through. Cancelling any pick disposes the
 * jig and ends the command as succeeded, with no change to the model. A single transaction adds
 * the arc only after all three points exist.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

//20180720 3点创建弧
namespace TelviNex
{
    [Regeneration(RegenerationOption.Manual)]
    [Transaction(TransactionMode.Manual)]
    public class Jig3PtArc : IExternalCommand
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Result Execute(ExternalCommandData cmdData, ref string message, ElementSet elements)
        {
            UIDocument uidoc = cmdData.Application.ActiveUIDocument;
            // Gives a plan or section view a sketch plane before picking. The returned bool is
            // ignored, so other view types still go on to the picks.
            ViewAssist.ViewValidating(uidoc.Document, uidoc.ActiveView);

            XArc3PtJig xArcJig = new XArc3PtJig(uidoc);

            var startPoint = xArcJig.PickStartPoint("输入起点");
            if (startPoint == null)
            {
                xArcJig.Dispose();
                return Result.Succeeded;
            }

            var endPoint = xArcJig.PickEndPoint(startPoint, "输入端点");
            if (endPoint == null)
            {
                xArcJig.Dispose();
                return Result.Succeeded;
            }

            var point = xArcJig.PickOnCurvePoint(startPoint, endPoint, "顶层点");
            if (point == null)
            {
                xArcJig.Dispose();
                return Result.Succeeded;
            }

            Transaction trans = new Transaction(uidoc.Document);

            trans.Start("创建 线");

            // The third argument is a point on the arc, so it sets the bulge between the two end
            // points.
            Arc arc = Arc.Create(startPoint, endPoint, point);

            uidoc.Document.Create.NewDetailCurve(uidoc.ActiveView, arc);
            trans.Commit();

            xArcJig.Dispose();

            return Result.Succeeded;
        }
    }
}
