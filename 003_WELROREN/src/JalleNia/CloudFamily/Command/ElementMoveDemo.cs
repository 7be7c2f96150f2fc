/*
 * Lets the user pick one element and moves that same element by (10, 10, 0) in feet, inside a
 * single transaction.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace JalleNia.CloudFamily.Command
{
    /// <summary>
    /// 图元移动示例
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class ElementMoveDemo : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document doc = uidoc.Document;
            Selection sel = uidoc.Selection;
            // Pick an object
            Reference ref1 = sel.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, "Please select an object");
            Element elem = doc.GetElement(ref1);



            using (Transaction trans = new Transaction(doc))
            {
                trans.Start("移动图元");
                // The element itself is translated rather than copied, so a point at (0, 0, 0)
                // ends at (10, 10, 0), about 3.048 m along each axis.
                ElementTransformUtils.MoveElement(doc, elem.Id, new XYZ(10, 10, 0));
                trans.Commit();
            }

            return Result.Succeeded;
        }
    }
}
