/*
 * Opens the family update dialog after the two user checks; FormUpdateRfa receives the command
 * data and the UI application and carries out the update itself.
 */
using WELROREN.Common;
using WELROREN.Units;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Application = Autodesk.Revit.ApplicationServices.Application;
using JalleNia.Until;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Command;
using System.Windows.Forms;
using JalleNia.CloudFamily.Command.Preview;
using JalleNia.CloudFamily.RevitAPI2016;

namespace WELROREN.Command.Comprehensive
{
    /// <summary>
    /// 更新族
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class cmdUpdateFamily : IExternalCommand
    {
        public static WELROREN.Units.WindowHandle wndRevit = null;
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            if (!CheckingUser.CheckUser())
            {
                MessageBox.Show("没有使用权限");
                return Result.Failed;
            }
            // Both checks run before the dialog opens; failing either one shows a message and
            // returns Failed.
            if (!UrlManage.SetUserUsedId(20))
            {
                MessageBox.Show("错误提示3366");
                return Result.Failed;

            }
            UIApplication uiApp = commandData.Application;
            UIDocument uiDoc = uiApp.ActiveUIDocument;
            Document doc = uiDoc.Document;
            //根据三方的更新族
            FormUpdateRfa form = new FormUpdateRfa(commandData, commandData.Application);
            // The dialog's result is not checked, so closing it in any way ends the command as
            // Succeeded.
            form.ShowDialog();

            return Result.Succeeded;
        }
    }
}
