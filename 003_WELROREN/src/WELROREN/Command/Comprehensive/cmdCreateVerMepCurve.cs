/*
 * Revit command that checks the user, registers this command's use, checks the view type, and then
 * runs LogicCreateVerMepCurve with the command data and the Revit window handle. When the user
 * check fails, it shows a message and also runs LoginCmd.Execute with the same arguments. The
 * command still returns Failed after that login step, so the user must start the command again.
 */
namespace WELROREN.Command.Comprehensive
{
    using Autodesk.Revit.Attributes;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using WELROREN.Command.LJLogic;
    using WELROREN.Units;
    using JalleNia.CloudFamily.Command;
    using JalleNia.CloudFamily.Utils;
    using JalleNia.Until;
    using System;
    using System.Diagnostics;
    using System.Windows.Forms;

    [Transaction(TransactionMode.Manual)]
    public class cmdCreateVerMepCurve : IExternalCommand
    {
        /// <summary>
        /// Static, so it is filled from the current process's main window on the first run and
        /// reused afterwards.
        /// </summary>
        public static WindowHandle wndRevit;

        public cmdCreateVerMepCurve()
        {
        }

        public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            if (!CheckingUser.CheckUser())
            {
                MessageBox.Show("您没有插件的使用权限，请联系管理员！欢迎您 ");
                // The login command's result is ignored; the Failed return below happens whatever
                // it returns.
                new WELROREN.Command.Login.LoginCmd().Execute(commandData, ref message, elements);
                return Autodesk.Revit.UI.Result.Failed;
            }
            if (!UrlManage.SetUserUsedId(8))
            {
                MessageBox.Show("加载过期，请重启插件！");
                return Autodesk.Revit.UI.Result.Failed;
            }
            UIApplication application = commandData.Application;
            Document document = application.ActiveUIDocument.Document;
            // The view is checked only after the usage registration, so a view failure still
            // counts as a registered use.
            if (!RevitToolsHelp.ViewChecking(document))
            {
                MessageBox.Show("此功能不支持在此视图使用，只能在平面视图、三维视图、天花板视图、立面视图和剖面视图操作！");
                return Autodesk.Revit.UI.Result.Failed;
            }
            if (wndRevit == null)
            {
                Process currentProcess = Process.GetCurrentProcess();
                IntPtr mainWindowHandle = currentProcess.MainWindowHandle;
                wndRevit = new WindowHandle(mainWindowHandle);
            }
            new LogicCreateVerMepCurve(commandData).Excute(wndRevit);
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
