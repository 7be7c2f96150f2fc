/*
 * Lets the user pick one element and deletes it inside a single transaction.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace JalleNia.CloudFamily.Command
{
    /// <summary>
    /// 图元删除
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class ElementDeleteDemo : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document doc = uidoc.Document;

            Selection sel = uidoc.Selection;
            // Pick an object
            // 注意筛选只能选择基本图元（线、墙、门），选不中组！！！
            Reference ref1 = sel.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, "Please select an object");
            // Cancelling the pick throws before any transaction is opened, so nothing is deleted.
            Element elem = doc.GetElement(ref1);

            using (Transaction trans = new Transaction(doc))
            {
                trans.Start("删除图元");
                // Delete also removes elements that depend on the picked one, and the returned id
                // collection is discarded.
                doc.Delete(elem.Id); //doc.Delete()可以删除几乎所有图元，包括墙、楼板、梁等
                trans.Commit();
            }
            return Result.Succeeded;
        }
    }
}
