/*
 * Lets the user pick one element and rotates it 45 degrees about the vertical axis through the
 * origin, inside a single transaction.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;

namespace JalleNia.CloudFamily.Command
{
    /// <summary>
    /// 图元旋转
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class ElementRotateDemo : IExternalCommand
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
                trans.Start("旋转图元");
                Line axis = Line.CreateUnbound(new XYZ(0, 0, 0), new XYZ(0, 0, 1)); //绕原点处的Z轴旋转
                double angle = Math.PI / 4; //旋转45度
                // The angle is in radians and turns counterclockwise when seen from +Z. For
                // example, a point at (10, 0, 0) moves to about (7.07, 7.07, 0).
                ElementTransformUtils.RotateElement(doc, elem.Id, axis, angle);
                trans.Commit();
            }

            return Result.Succeeded;
        }
    }
}
