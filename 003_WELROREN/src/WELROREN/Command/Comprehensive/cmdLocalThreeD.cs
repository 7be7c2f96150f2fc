/*
 * Builds a local 3D view around a region the user boxes. After the two user checks, it clears the
 * selection, opens a transaction and reads a BoundingBoxXYZ from the box selection. It then
 * creates an isometric 3D view, clips it with that box as its section box, commits, and makes the
 * new view active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using WELROREN.Common;
using WELROREN.Units;
using Autodesk.Revit.UI.Selection;
using WELROREN.DataModel;
using System.Windows.Forms;
using WELROREN.Command.FormCmd;
using JalleNia.Until;
using JalleNia.CloudFamily.Command;
namespace WELROREN.Command.Comprehensive
{
    [Transaction(TransactionMode.Manual)]
    public class cmdLocalThreeD : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            if (!CheckingUser.CheckUser())
            {
                MessageBox.Show("没有使用权限");
                return Result.Failed;
            }
            if (!UrlManage.SetUserUsedId(35))
            {
                MessageBox.Show("错误提示3366");
                return Result.Failed;

            }
            UIApplication uiApp = commandData.Application;
            UIDocument uiDoc = uiApp.ActiveUIDocument;
            Document doc = uiDoc.Document;
            Selection sel = uiApp.ActiveUIDocument.Selection;
            sel.SetElementIds(new List<ElementId>());
            Transaction tran = new Transaction(doc, "creat");
            try
            {
                tran.Start();
                BoundingBoxXYZ boxXyz = JalleNia.CloudFamily.Utils.RevitToolsHelp.getBoundingBox(sel, "请按F9配置框选元素");
                // The view type is the first ViewFamilyType of the ThreeDimensional family; if
                // none exists, First throws and the catch rolls back and returns Failed.
                var threeD = View3D.CreateIsometric(uiDoc.Document, new FilteredElementCollector(uiDoc.Document).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().Where(x => x.ViewFamily == ViewFamily.ThreeDimensional).First().Id);
                threeD.SetSectionBox(boxXyz);
                tran.Commit();
                // The active view is switched only after Commit, because Revit does not allow
                // changing it while a transaction is open.
                uiDoc.ActiveView = threeD;
            }
            catch (Exception e)
            {
                tran.RollBack();
                return Result.Failed;
            }
            return Result.Succeeded;
        }
    }
}
