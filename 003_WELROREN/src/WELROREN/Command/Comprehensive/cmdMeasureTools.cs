/*
 * Starts the pipeline measuring tool. After the two user checks and a view check, it wraps Revit's
 * main window handle and passes it to LogicMeasureTools.Excute.
 */
using System;
using System.Diagnostics;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using WELROREN.Common;
using WELROREN.Units;
using Autodesk.Revit.UI.Selection;
using WELROREN.DataModel;
using System.Windows.Forms;
using WELROREN.Command.LJLogic;
using JalleNia.CloudFamily.Utils;
using JalleNia.Until;
namespace WELROREN.Command.Comprehensive
{
    /// <summary>
    /// 管线测量工具
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class cmdMeasureTools :IExternalCommand
    {
        /// <summary>
        /// Static, so the wrapped handle is created on the first run and reused by every later run
        /// in the same session.
        /// </summary>
        public static HYWindowHandle hWndRevit = null;
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            if (!JalleNia.CloudFamily.Command.CheckingUser.CheckUser())
            {
                MessageBox.Show("没有使用权限");
                return Result.Failed;
            }
            if (!UrlManage.SetUserUsedId(27))
            {
                MessageBox.Show("错误提示3366");
                return Result.Failed;

            }

            UIApplication uiApp = commandData.Application;
            Document doc = uiApp.ActiveUIDocument.Document;
            // Stops with a message when RevitToolsHelp.ViewChecking rejects the document's current
            // view.
            if ((!RevitToolsHelp.ViewChecking(doc)))
            {
                MessageBox.Show("当前视图下不可使用，请放置在机电样例图使用");
                return Result.Failed;
            }
            if (hWndRevit == null)
            {
                // The add-in runs inside Revit's process, so MainWindowHandle here is Revit's main
                // window.
                Process rvtProcess = Process.GetCurrentProcess();
                IntPtr parenthWnd = rvtProcess.MainWindowHandle;
                hWndRevit = new HYWindowHandle(parenthWnd);
            }
            LogicMeasureTools logic = new LogicMeasureTools(uiApp);
            logic.Excute(hWndRevit);
  
            return Result.Succeeded;
        }
    }
}
