/*
 * Draws a rectangle of detail curves from three picks through XRectJig: a start point, a second
 * point, and an end point. A null pick at any step disposes the jig and exits with no change. The
 * jig then builds the curves from the points it kept, and one transaction adds all of them.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
// 20180720  创建矩形
namespace TelviNex
{
    [Regeneration(RegenerationOption.Manual)]
    [Transaction(TransactionMode.Manual)]
    public class JigRectangle : IExternalCommand
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Result Execute(ExternalCommandData cmdData, ref string message, ElementSet elements)
        {
            //用户界面文档,当前活动文档
            UIDocument uidoc = cmdData.Application.ActiveUIDocument;

            ViewAssist.ViewValidating(uidoc.Document, uidoc.ActiveView);

            XRectJig xRectJig = new XRectJig(uidoc);

            var startPoint = xRectJig.PickStartPoint("输入起点");
            if (startPoint == null)
            {
                xRectJig.Dispose();
                return Result.Succeeded;
            }

            // The second pick receives the start point and the third receives both earlier points,
            // so these calls must stay in this order.
            var point = xRectJig.PickRectAngle(startPoint, "纠正的点");
            if (point == null)
            {
                xRectJig.Dispose();
                return Result.Succeeded;
            }

            var endPoint = xRectJig.PickEndPoint(startPoint, point, "结束点");
            if (endPoint == null)
            {
                xRectJig.Dispose();
                return Result.Succeeded;
            }


            //构件记录操作
            Transaction trans = new Transaction(uidoc.Document);

            trans.Start("创建 线");

            // The jig decides how many curves there are; each one becomes a separate detail curve
            // in the active view.
            var cus = xRectJig.CreateCurves();

            foreach (var cu in cus)
            {
                uidoc.Document.Create.NewDetailCurve(uidoc.ActiveView, cu);
            }

            trans.Commit();

            xRectJig.Dispose();

            return Result.Succeeded;
        }
    }
}
