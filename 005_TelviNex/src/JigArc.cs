/*
 * Draws a detail arc from a center, a start point and an end point, picked in that order through
 * XArcJig. Each pick receives the earlier points, and a null result disposes the jig and ends with
 * no change. The curve is not built here; the jig's CreateCurves builds it inside the transaction,
 * after the picks.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

//20230710 跟踪创建内部圆弧
namespace TelviNex
{
    [Regeneration(RegenerationOption.Manual)]
    [Transaction(TransactionMode.Manual)]
    public class JigArc : IExternalCommand
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Result Execute(ExternalCommandData cmdData, ref string message, ElementSet elements)
        {
            UIDocument uidoc = cmdData.Application.ActiveUIDocument;
            ViewAssist.ViewValidating(uidoc.Document, uidoc.ActiveView);

            XArcJig xArcJig = new XArcJig(uidoc);

            var centerPoint = xArcJig.PickCenterPoint("选择圆心");
            if (centerPoint == null)
            {
                xArcJig.Dispose();
                return Result.Succeeded;
            }

            var startPoint = xArcJig.PickStartPoint(centerPoint, "输入起点");
            if (startPoint == null)
            {
                xArcJig.Dispose();  
                return Result.Succeeded;
            }

            var endPoint = xArcJig.PickEndPoint(centerPoint, startPoint, "输入端点");
            if (endPoint == null)
            {
                xArcJig.Dispose();
                return Result.Succeeded;
            }

            Transaction trans = new Transaction(uidoc.Document);

            trans.Start("创建 线");
            // This call depends on the points the jig kept from the three picks, so it must come
            // after them. Only the first curve in the returned list is added.
            var curves = xArcJig.CreateCurves();

            uidoc.Document.Create.NewDetailCurve(uidoc.ActiveView, curves[0]);
            trans.Commit();

            xArcJig.Dispose();

            return Result.Succeeded;
        }
    }
}
