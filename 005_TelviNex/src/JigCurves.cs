/*
 * Copies detail curves by dragging. The user selects elements and picks a base point, and
 * XCurvesJig previews the curves following the cursor. The dropped point minus the base point
 * becomes a translation that is applied to each selected curve. The originals stay, and one
 * transaction adds the translated copies as new detail curves.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using Autodesk.Revit.UI.Selection;

namespace TelviNex
{
    [Regeneration(RegenerationOption.Manual)]
    [Transaction(TransactionMode.Manual)]
    public class JigCurves : IExternalCommand
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Result Execute(ExternalCommandData cmdData, ref string message, ElementSet elements)
        {
            UIDocument uidoc = cmdData.Application.ActiveUIDocument;

            ViewAssist.ViewValidating(uidoc.Document, uidoc.ActiveView);

            //要拖动的线
            XYZ point = null;
            List<Curve> curves = new List<Curve>();

            // PickObjects and PickPoint throw when the user cancels, so the catch turns a
            // cancelled selection or base pick into a silent exit.
            try
            {
                IList<Reference> refElements = uidoc.Selection.PickObjects(
                    ObjectType.Element);

                foreach (Reference item in refElements)
                {
                    // Elements that are not detail curves are skipped. If none remain, the drag
                    // still runs and nothing is created.
                    if (uidoc.Document.GetElement(item) is DetailCurve dc)
                    {
                        curves.Add(dc.GeometryCurve);
                    }
                }
                point = uidoc.Selection.PickPoint("选择要拖动的基点");
            }
            catch
            {
                return Result.Succeeded;
            }

            XCurvesJig xCurvesJig = new XCurvesJig(uidoc, false);

            var NEWbarPoint = xCurvesJig.DragCurves(
                 curves, point, "输入起始点");

            if (NEWbarPoint == null)
            {
                xCurvesJig.Dispose();
                return Result.Succeeded;
            }

            //拖动获得的插入点和要拷贝的基点的矢量
            Transform T = Transform.CreateTranslation(NEWbarPoint - point);

            Transaction trans = new Transaction(uidoc.Document);

            trans.Start("创建 线");

            // With base point (0,0,0) and dropped point (10,5,0), each copy is shifted by
            // (10,5,0).
            foreach (var curve in curves)
            {
                //根据偏移矢量复制原线的几何体
                Curve cur = curve.CreateTransformed(T);

                uidoc.Document.Create.NewDetailCurve(uidoc.ActiveView, cur);
            }
            trans.Commit();

            xCurvesJig.Dispose();

            return Result.Succeeded;
        }
    }
}
