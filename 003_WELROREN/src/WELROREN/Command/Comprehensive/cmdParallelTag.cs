/*
 * Runs the parallel tagging logic. After the two user checks, it tests the current view with
 * RevitToolsHelp.ViewChecking and, if the view is accepted, hands the application to
 * LogicParallelTag.Excute; it opens no transaction itself.
 */
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using WELROREN.Common;
using WELROREN.Units;
using Autodesk.Revit.UI.Selection;
using WELROREN.DataModel;
using JalleNia.Until;
using JalleNia.CloudFamily.Utils;
using WELROREN.Command.LJLogic;
using JalleNia.CloudFamily.Command;
namespace WELROREN.Command.Comprehensive
{
    [Transaction(TransactionMode.Manual)]
    public class cmdParallelTag : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            if (!CheckingUser.CheckUser())
            {
                MessageBox.Show("没有使用权限");
                return Result.Failed;
            }
            if (!UrlManage.SetUserUsedId(31))
            {
                MessageBox.Show("错误提示3366");
                return Result.Failed;

            }
           


            UIApplication uiApp = commandData.Application;
            UIDocument uiDoc = uiApp.ActiveUIDocument;
            Document doc = uiDoc.Document;
            // A rejected view shows a message asking for the command to be used in an MEP sample
            // view, and the command returns Failed.
            if ((!RevitToolsHelp.ViewChecking(doc)))
            {
                MessageBox.Show("当前视图下不可使用，请放置在机电样例图使用");
                return Result.Failed;
            }
            LogicParallelTag logic = new LogicParallelTag(uiApp);
            logic.Excute();
            // Succeeded is returned whenever Excute completes without throwing.
            return Result.Succeeded;
        }
    }
}
