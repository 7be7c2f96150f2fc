/*
 * Places comprehensive section annotations on pipelines. If RevitToolsHelp.ViewChecking rejects
 * the active view, the user chooses a section view by name, and that view is made active.
 * FormPipeSection must then be confirmed, after which OpearComprhsivPipelineSec.Execute runs
 * inside one transaction. Cancelling the pipe dialog or the operation counts as success;
 * cancelling the view choice or any other error counts as failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELROREN.Common;
using WELROREN.Units;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Application = Autodesk.Revit.ApplicationServices.Application;
using MessageBox = System.Windows.Forms.MessageBox;
using DialogResult = System.Windows.Forms.DialogResult;
using twinsize = System.Drawing;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.RevitAPI2016;
using JalleNia.Until;
using JalleNia.CloudFamily.Command;
using WELROREN.HVAC;
using WELROREN.Command.FormCmd;

namespace WELROREN.Command.Comprehensive
{
    /// <summary>
    /// 综合标注
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class cmdMark : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            if (!CheckingUser.CheckUser())
            {
                MessageBox.Show("没有使用权限");
                return Result.Failed;
            }
            if (!UrlManage.SetUserUsedId(24))
            {
                MessageBox.Show("错误提示3366");
                return Result.Failed;

            }
			
			
			
            UIDocument activeUiDoc = commandData.Application.ActiveUIDocument;
            Document activeDoc = activeUiDoc.Document;
            // Declared outside the try block so that the finally block can inspect its status.
            Transaction tran = null;

            
            if (RevitToolsHelp.ViewChecking(activeDoc, true) == false)
            {

                var viewCollector = new FilteredElementCollector(activeDoc);
                viewCollector.OfCategory(BuiltInCategory.OST_Views);
                List<string> allName = new List<string>();
                // Only views of type Section are offered; if there are none, the command stops
                // with a message.
                foreach (var view in viewCollector)
                {
                    if ((view as View).ViewType == ViewType.Section)
                        allName.Add((view as View).GetViewName());
                }
                if (allName.Count() == 0)
                {
                    MessageBox.Show("当前项目没有可用的三位视图");
                    return Result.Failed;
                }
                FormSelectType form = new FormSelectType(allName);
                if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The chosen name is matched against every view again, and the first view with
                    // that name becomes active, so duplicate names resolve to whichever one the
                    // collector returns first.
                    foreach (var view in viewCollector)
                    {
                        string strViewName = (view as View).GetViewName();
                        if (form.strSelectInfo == strViewName)
                        {
                            activeUiDoc.ActiveView = (view as View);
                            break;
                        }
                    }
                }
                else
                {
                    return Result.Failed;
                }
            }
            FormPipeSection form1 = new FormPipeSection();
            DialogResult drr = form1.ShowDialog();
            // A dialog closed without OK ends the command as Succeeded, unlike a cancelled view
            // choice above.
            if (drr != DialogResult.OK)
            {
                return Result.Succeeded;
            }

            OpearComprhsivPipelineSec opearComprehensivePipeLineSection = new OpearComprhsivPipelineSec(activeDoc, commandData);
            try
            {
                tran = new Transaction(activeDoc, "综合截面标注");
                tran.Start();

                opearComprehensivePipeLineSection.Execute();

                tran.Commit();

                return Result.Succeeded;

            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException e)
            {
                // Revit raises OperationCanceledException when the user cancels an interaction,
                // and this is treated as a normal end.
                return Result.Succeeded;
            }
            catch (Exception e)
            {

                // Other exceptions return Failed without a message, and the finally block undoes
                // any partial work.
                return Result.Failed;
            }
            finally
            {
                // Runs on every exit path and rolls back a transaction that was started but
                // neither committed nor rolled back, for example after an exception from Execute.
                if (tran != null && tran.GetStatus() != TransactionStatus.Committed
                    && tran.GetStatus() != TransactionStatus.RolledBack)
                {
                    tran.RollBack();
                }
            }
        }
    }
}
