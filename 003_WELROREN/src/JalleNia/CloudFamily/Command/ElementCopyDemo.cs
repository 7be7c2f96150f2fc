/*
 * Lets the user pick one element and copies it, offset by (10, 10, 0), inside a single
 * transaction.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace JalleNia.CloudFamily.Command
{
    /// <summary>
    /// 图元复制
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class ElementCopyDemo : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document doc = uidoc.Document;
            Selection sel = uidoc.Selection;
            // Pick an object
            // 注意筛选只能选择基本图元（线、墙、门），选不中组！！！
            Reference ref1 = sel.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, "Please select an object");
            // Pressing Esc during the pick makes PickObject throw OperationCanceledException
            // before any transaction starts.
            Element elem = doc.GetElement(ref1);
            using (Transaction trans = new Transaction(doc))
            {
                trans.Start("复制图元");
                //以（0,0,0）为参考原点，创建一个移动向量为10，10，0的图元复制操作，且生成新的图元在原图元的上方10个单位，朝x轴正方向偏移10个单位
                ElementTransformUtils.CopyElement(doc, elem.Id, new XYZ(10, 10, 0));
                // The offset is in feet, so the copy lands about 3.048 m away along both X and Y.
                // The ids of the new elements returned by CopyElement are discarded.
                trans.Commit();
            }
            return Result.Succeeded;
        }
    }
}
