/*
 * Draws a single detail line between two points picked directly through Selection, with no jig
 * preview. Any exception, including a cancelled pick, is swallowed, and the command still reports
 * success.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

//20180724 Create Detail Line Jig Revit 2018
namespace TelviNex
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class PickPoint : IExternalCommand
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Result Execute(ExternalCommandData cmdData, ref string message, ElementSet elements)
        {
            try
            {
                //用户界面文档,当前活动文档
                var uidoc = cmdData.Application.ActiveUIDocument;

                ViewAssist.ViewValidating(uidoc.Document, uidoc.ActiveView);

                XYZ start = uidoc.Selection.PickPoint("Pick start point");
                // The second pick is given the start point and the UI document.
                XYZ end = uidoc.Selection.PickPoint(start, uidoc, "Pick end point");

                Transaction trans = new Transaction(uidoc.Document);
                trans.Start("创建 线");
                // Points too close together make Line.CreateBound throw, and the empty catch
                // absorbs that.
                Line line = Line.CreateBound(start, end);
                uidoc.Document.Create.NewDetailCurve(
                    uidoc.ActiveView, line);
                trans.Commit();
            }
            catch
            {
            }
            return Result.Succeeded;
        }
    }
}
