/*
 * Links one or more Revit files into the active document at a point the user picks. Two permission
 * checks run first, then a file dialog gathers .rvt paths and the user clicks a placement point.
 * LinkRvtToRevit receives the document, the paths and the point, and does the linking in DoWork.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using WELROREN.Common;
using WELROREN.Units;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Application = Autodesk.Revit.ApplicationServices.Application;
using twinsize = System.Drawing;
using WELROREN.Command.RevitLink;
using JalleNia.Until;
namespace WELROREN.Command.Comprehensive
{
    /// <summary>
    /// 链接Revit文件
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class cmdLinkRevit : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // Both checks must pass before any UI appears; either failure shows a message and ends
            // the command as Failed.
            if (!JalleNia.CloudFamily.Command.CheckingUser.CheckUser())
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
            Document activeDoc = uiDoc.Document;
            //链接Revit文件
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Multiselect = true;
            openFileDialog.Filter = "Revit file(*.rvt)|*.rvt";

            // Cancelling the dialog skips all linking but still returns Succeeded.
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                List<string> allFileName = new List<string>();
                // Copies the dialog's paths into the list form that LinkRvtToRevit takes.
                foreach (var item in openFileDialog.FileNames)
                {
                    allFileName.Add(item);
                }
                if (allFileName.Count > 0)
                {
                    try
                    {
                        Selection sel1 = uiDoc.Selection;

                        // If the user cancels the pick, Revit throws, and the catch below turns
                        // that into Failed.
                        XYZ point = sel1.PickPoint("请选择放置位置");
                        LinkRvtToRevit operCopyRevit = new LinkRvtToRevit(activeDoc, allFileName);
                        // offset must be set before DoWork, which places the files at
                        // that point.
                        operCopyRevit.offset = point;

                        // A false result from DoWork maps to Failed, as does any exception caught
                        // below, and neither case shows a message here.
                        if (!operCopyRevit.DoWork())
                            return Result.Failed;
                    }
                    catch
                    {
                        return Result.Failed;
                    }
                }
            }

            // Reached when linking succeeds or when no files were chosen.
            return Result.Succeeded;
        }
    }
}
