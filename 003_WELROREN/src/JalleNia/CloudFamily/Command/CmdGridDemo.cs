/*
 * Creates five parallel grid lines in one transaction. Each line is 30 ft long along X, the first
 * starts at the origin, and each next one is stepped 10 ft further along Y.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows.Forms;

namespace JalleNia.CloudFamily.Command
{
    [Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CmdGridDemo : IExternalCommand
    {
        public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            Autodesk.Revit.UI.UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Autodesk.Revit.DB.Document doc = uidoc.Document;
            using (Transaction t = new Transaction(doc))
            {
                t.Start("批量创建轴号");

                // Lengths are in Revit internal units (feet).
                double length = 30.0;
                double gap = 10.0;

                XYZ startPoint = XYZ.Zero;
                XYZ endPoint = startPoint.Add(XYZ.BasisX * length);

                for (int i = 0; i < 5; i++)
                {
                    // 水平线
                    Grid grid = Grid.Create(doc, Line.CreateBound(startPoint, endPoint));
                    // Both endpoints move by the same offset, so the lines stay parallel; the
                    // fifth line runs from (0,40,0) to (30,40,0).
                    startPoint = startPoint.Add(XYZ.BasisY * gap);
                    endPoint = endPoint.Add(XYZ.BasisY * gap);
                }
                t.Commit();
            }
            return Result.Succeeded;
        }

    }
}
