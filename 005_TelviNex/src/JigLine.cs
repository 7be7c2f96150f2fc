/*
 * Draws a chain of detail lines. A LineJigForm is shown, owned by the Revit process's main window,
 * and XLineJig takes a start point. End points are then picked in a loop, and each new segment
 * starts where the last one ended. A null end point ends the chain, after which the jig is
 * disposed and the form is closed.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using TelviNex.Jig;
using System.Windows.Forms;

namespace TelviNex
{
    [Regeneration(RegenerationOption.Manual)]
    [Transaction(TransactionMode.Manual)]
    public class JigLine : IExternalCommand
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Result Execute(ExternalCommandData cmdData, ref string message, ElementSet elements)
        {
            UIDocument uidoc = cmdData.Application.ActiveUIDocument;
            ViewAssist.ViewValidating(uidoc.Document, uidoc.ActiveView);

            // The main window handle is wrapped so the form can be given an owner window.
            var process = System.Diagnostics.Process.GetCurrentProcess();
            var handle = process.MainWindowHandle;
            var myWindow = new WindowHandle(handle);
            LineJigForm HJF = new LineJigForm();
            // With no main window (handle 0) the form is shown unowned, as .NET does; Mono would
            // throw on the empty owner.
            HJF.Show(handle == System.IntPtr.Zero ? null : myWindow);

            XLineJig lineJig = new XLineJig(uidoc, HJF);

            var startPoint = lineJig.PickStartPoint("输入起点");
            if (startPoint == null)
            {
                lineJig.Dispose();
                HJF.Close();
                return Result.Succeeded;
            }
            // These settings change only after the first point, so they apply to the end-point
            // picks alone.
            lineJig.SetPromptState("", false, true);
            lineJig.DrawSize = true;

            while (true)
            {
                var endPoint = lineJig.PickEndPoint(startPoint, "输入端点");
                if (endPoint == null) break;

                // Each segment gets its own transaction. A segment that fails, such as two points
                // too close for Line.CreateBound, is rolled back without undoing earlier segments.
                Transaction trans = new Transaction(uidoc.Document);

                try
                {
                    trans.Start("创建 线");
                    Line line = Line.CreateBound(
                        startPoint, endPoint);
                    uidoc.Document.Create.NewDetailCurve(uidoc.ActiveView, line);
                    trans.Commit();
                }
                catch
                {
                    trans.RollBack();
                }
                // The chain moves on from this end point even when its segment failed.
                startPoint = endPoint;
            }
            lineJig.Dispose();
            HJF.Close();
            return Result.Succeeded;
        }
    }
}
