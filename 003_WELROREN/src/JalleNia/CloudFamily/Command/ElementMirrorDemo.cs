/*
 * Lets the user pick one element and creates a mirrored copy of it about a fixed vertical plane,
 * inside one transaction.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace JalleNia.CloudFamily.Command
{
    /// <summary>
    /// 图元镜像
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class ElementMirrorDemo : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document doc = uidoc.Document;

            Selection sel = uidoc.Selection;
            // Pick an object
            // 注意筛选只能选择基本图元（线、墙、门），选不中组！！！
            Reference ref1 = sel.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, "Please select an object");
            Element elem = doc.GetElement(ref1);

            using (Transaction trans = new Transaction(doc))
            {
                trans.Start("镜像图元");
                // The plane's normal is +X and it passes through x = −20 ft, so a point at x maps
                // to −40 − x. For example, x = 10 maps to x = −50.
                Plane plane = new Plane(new XYZ(1, 0, 0), new XYZ(-20, 0, 0)); //在-20，0，0位置镜像,平面正方向为x轴正方向
                // MirrorElement keeps the original and adds the mirrored copy.
                ElementTransformUtils.MirrorElement(doc, elem.Id, plane);
                trans.Commit();
            }

            return Result.Succeeded;
        }
    }
}
