/*
 * Defines Revit external commands that share one gate: each calls CheckingUser.CheckUser and then
 * UrlManage.SetUserUsedId with its own id, and shows a message and returns Failed if either
 * returns false. After the gate, each command takes the active UIApplication and document and
 * passes the work to a form or a logic class. The tasks are room and parking analysis with room
 * colouring, a family browser with a placement loop, a collision check, saving picked history
 * locations, openings, tag marks, family replacement and a batch update of family files. Three
 * command classes keep Revit's main window handle in a static field so their logic and forms can
 * use it as owner. Only the family manager and collision commands open transactions here.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using WELROREN.Command.FormCmd;
using WELROREN.Command.LJLogic;
using WELROREN.Units;
using WELROREN.Utils;
using JalleNia.CloudFamily.Command.Preview;
using JalleNia.CloudFamily.DataModel;
using JalleNia.CloudFamily.Utils;
using JalleNia.Until;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace WELROREN.Command.Comprehensive
{
    /// <summary>
    /// Manual transaction mode means Revit opens no transaction around Execute, so any edit must
    /// come from a Transaction the code starts itself.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class HeightAnalysis : IExternalCommand
    {
      
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // The same gate opens every command in this namespace: a failed user check shows the
            // message for key 23322 and stops before any Revit data is touched.
            if (!JalleNia.CloudFamily.Command.CheckingUser.CheckUser())
            {
                MessageBox.Show(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(23322)); return Result.Failed;
            }
            // Each command passes its own id here (18 here, 30, 19, 32, 33, 20, 23, 25 and 26 in
            // the others); a false return blocks the command with the message for key 23366.
            if (!UrlManage.SetUserUsedId(18))
            {
                MessageBox.Show(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(23366)); return Result.Failed;
            }
            UIApplication uiapp = commandData.Application;
            UIDocument uidoc = uiapp.ActiveUIDocument;
            Document doc = uidoc.Document;
            //获取主体项目所有房间
              
             if (!JalleNia.CloudFamily.Utils.RevitToolsHelp.ViewChecking(doc))
            {
                // When ViewChecking rejects the document's view, the command fails before
                // collecting anything, because the collectors below are scoped to doc.ActiveView.
                MessageBox.Show(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(23396));
                return Result.Failed;
            }
           
            // A collector built with the active view id returns only elements visible in that
            // view, so rooms hidden in the view are not analysed.
            FilteredElementCollector collect = new FilteredElementCollector(doc, doc.ActiveView.Id);
            List<Element> lstRoom = collect.OfCategory(BuiltInCategory.OST_Rooms).ToElements().ToList();
            // A second collector is needed because OfCategory narrows a FilteredElementCollector
            // in place, so the first one cannot be reused for another category.
            FilteredElementCollector collect1 = new FilteredElementCollector(doc, doc.ActiveView.Id);
            // OfClass(FamilyInstance) keeps the placed parking instances and drops their family
            // types, which share the same category.
            List<Element> lstWin = collect1.OfCategory(BuiltInCategory.OST_Parking).OfClass(typeof(FamilyInstance)).ToElements().ToList();
            LogicBeamHeight beam = new LogicBeamHeight(uiapp);
            // The form receives both lists; its lstInfo result is read only after OK.
            FormRoomAndParkAnalysis f = new FormRoomAndParkAnalysis(uiapp, lstRoom, lstWin);
            // On Cancel the command still returns Succeeded, but no colours are applied.
            if (f.ShowDialog() == DialogResult.OK)
            {
                LogicSetRoomColor setColor = new LogicSetRoomColor(uiapp, f.lstInfo);
                setColor.Excute();
            }
            return Result.Succeeded;
        }
    }
    [Transaction(TransactionMode.Manual)]
    public class cmdFamilyManager : IExternalCommand
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            if (!JalleNia.CloudFamily.Command.CheckingUser.CheckUser())
            {
                MessageBox.Show(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(23322)); return Result.Failed;
            }
            if (!UrlManage.SetUserUsedId(30))
            {
                MessageBox.Show(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(23366)); return Result.Failed;
            }
            //导入族
            Document doc = commandData.Application.ActiveUIDocument.Document;
            Autodesk.Revit.UI.Selection.Selection uidoc = commandData.Application.ActiveUIDocument.Selection;
            // The root tree node is created once, outside the loop, so each new FormFamilyManager
            // built in the loop receives the same node.
            TreeNode nodeTree = new TreeNode(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(23446)); 
            // GetRevitVersion turns Revit's version string into the integer the form takes.
            int VersionNumber = RevitHelper.GetRevitVersion(commandData.Application.Application.VersionNumber);
            string account = "";
            ProjectInfos projectInfos = null;
            // The form is reopened after each successful placement; the loop ends on Cancel, on
            // any other result, on a missing file, or when placement returns false.
            while (true)
            {
                try
                {
                    FormFamilyManager familyManageForm = new FormFamilyManager(nodeTree, commandData, commandData.Application, VersionNumber, account, projectInfos);
                    DialogResult dialogResult = familyManageForm.ShowDialog();

                    if (dialogResult == DialogResult.OK)
                    {
                        // OK with a path that does not exist on disk falls through to the break
                        // below and ends the command.
                        if (System.IO.File.Exists(familyManageForm.FamilyFilePath))
                        {
                            FamilySymbol familySymbol = null;
                            // Loading and activating run in their own transaction, which is
                            // committed before the placement prompt, because Revit does not allow
                            // PromptForFamilyInstancePlacement while a transaction is open.
                            using (Transaction trans2 = new Transaction(doc, NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(23454)))
                            {
                                trans2.Start();

                                string familyFilePath = familyManageForm.FamilyFilePath;
                                familySymbol = FamilyHelper.GetFamilySymbol(doc, familyManageForm.FamilyName, familyFilePath);

                                // An inactive symbol must be activated before instances of it can
                                // be placed; a null symbol skips activation and placement.
                                if (familySymbol != null && !familySymbol.IsActive)
                                {
                                    familySymbol.Activate();
                                }

                                trans2.Commit();
                            }

                            if (familySymbol != null)
                            {
                                // A true result from the helper returns to the top of the loop and
                                // shows the family form again; false ends the loop.
                                if (FamilyHelper.PromptForFamilyInstancePlacement(commandData.Application.ActiveUIDocument, familySymbol))
                                {
                                    continue;
                                }
                            }
                        }
                        break;
                    }
                    else if (dialogResult == DialogResult.Abort)
                    {
                        // Abort from the family form opens the project form instead, with 0 as its
                        // third argument.
                        FormMyProject frm1 = new FormMyProject(commandData, doc, 0);
                        if (frm1.ShowDialog() == DialogResult.OK)
                        {
                            if (frm1.FamilyName != null)
                            {
                                // The file path is mTmpFamilyDir plus FamilyName plus the
                                // extension string for key 10326, the same key cmdFamilyUpdate
                                // uses to filter selected files.
                                string strpath = Path.Combine(frm1.mTmpFamilyDir, frm1.FamilyName + NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(10326));
                                if (File.Exists(strpath))
                                {
                                    FamilySymbol result = null;
                                    using (Transaction trans2 = new Transaction(doc, NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(23454)))
                                    {
                                        trans2.Start();
                                        result = FamilyHelper.GetFamilySymbol(doc, frm1.FamilyName, strpath);
                                        if (result != null && !result.IsActive)
                                        {
                                            result.Activate();
                                        }
                                        trans2.Commit();
                                    }

                                    if (result != null)
                                    {
                                        FamilyHelper.PromptForFamilyInstancePlacement(commandData.Application.ActiveUIDocument, result);
                                    }
                                    // Unlike the OK branch, this branch loops back whether or not
                                    // placement succeeded or a symbol was found.
                                    continue;
                                }
                                else
                                {

                                    // A temporary family file that is absent ends the command.
                                    break;
                                }

                            }
                            // A null FamilyName after OK also ends the command.
                            break;
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                catch (OperationCanceledException)
                {
                    continue;
                }
                catch (Exception ex)
                {
                    // Any other exception is reported through MyMessageBox and ends the command
                    // with Failed.
                    MyMessageBox.Information(ex.Message);
                    return Result.Failed;
                }
            }

            return Result.Succeeded;
        }
    }
    [Transaction(TransactionMode.Manual)]
    public class cmdCollide : IExternalCommand
    {
        /// <summary>
        /// The handle is static, so it is filled on the first run and kept for every later run of
        /// this command in the same process.
        /// </summary>
        public static WindowHandle wndRevit = null;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            if (!JalleNia.CloudFamily.Command.CheckingUser.CheckUser())
            {
                MessageBox.Show(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(23322)); return Result.Failed;
            }
            if (!UrlManage.SetUserUsedId(19))
            {
                MessageBox.Show(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(23366)); return Result.Failed;
            }
            UIApplication uiapp = commandData.Application;
            UIDocument uidoc = uiapp.ActiveUIDocument;
            Document doc = uidoc.Document;
            // The view is switched to 3D before the form opens.
            RevitHelper.SwitchTo3DView(uidoc);
            Autodesk.Revit.UI.Selection.Selection sel = uiapp.ActiveUIDocument.Selection;

            if (wndRevit == null)
            {
                // MainWindowHandle of the current process is Revit's main window; it becomes the
                // owner of the modeless result form.
                Process ps = Process.GetCurrentProcess();
                IntPtr windowPtr = ps.MainWindowHandle;
                wndRevit = new WindowHandle(windowPtr);
            }
            // Setting an empty id list clears any existing selection.
            sel.SetElementIds(new List<ElementId>());
            FilteredElementCollector allCol = new FilteredElementCollector(uidoc.Document);
            // OR-ing "is not a type" with "is a type" matches every element, so both instances and
            // types reach the form; the collector needs a filter before ToElements can run.
            allCol.WherePasses(new LogicalOrFilter(new ElementIsElementTypeFilter(false), new ElementIsElementTypeFilter(true)));
            IList<Element> allElements = allCol.ToElements();
            FormCollide f = new FormCollide(uiapp, allElements);
            // The transaction is started before the dialog opens, so document changes made while
            // the form is open are kept on OK and undone by RollBack on Cancel.
            Transaction t = new Transaction(doc, NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(640));
            t.Start();
            if (f.ShowDialog() == DialogResult.OK)
            {
                FormCollideInfo fci = new FormCollideInfo(commandData, f.lstOut1, f.lstOut2);
                // Show with an owner is modeless: the info form stays open over Revit while
                // Execute commits and returns.
                fci.Show(wndRevit);
                t.Commit();
                return Result.Succeeded;
            }
            else
            {
                // Cancel rolls back but still reports Succeeded.
                t.RollBack();
                return Result.Succeeded;
            }
        }
    }
    [Transaction(TransactionMode.Manual)]
    public class cmdHistoryLocation : IExternalCommand
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            if (!JalleNia.CloudFamily.Command.CheckingUser.CheckUser())
            {
                MessageBox.Show(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(23322)); return Result.Failed;
            }
            if (!UrlManage.SetUserUsedId(32))
            {
                MessageBox.Show(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(23366)); return Result.Failed;
            }
            UIApplication uiapp = commandData.Application;
            UIDocument uidoc = uiapp.ActiveUIDocument;
            Document doc = uidoc.Document;
            Autodesk.Revit.UI.Selection.Selection sel = uiapp.ActiveUIDocument.Selection;
            // Clearing the selection first leaves nothing preselected when PickObject runs.
            sel.SetElementIds(new List<ElementId>());
            // One SqlLiteHelp instance serves every save made in this session of the loop.
            SqlLiteHelp sqlLiteHelp = new SqlLiteHelp();
            // Each OK asks for one element and saves one record; the loop ends only when the form
            // closes with a result other than OK.
            while (true)
            {
                FormLocation formLocation = new FormLocation(uiapp);
                if (formLocation.ShowDialog() == DialogResult.OK)
                {
                    string name = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(23484);
                    // PickObject waits for the user to click one element, shown with the prompt
                    // for key 23484, which is the same prompt the add-history command uses.
                    Autodesk.Revit.DB.Reference reference = uiapp.ActiveUIDocument.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, name);
                    Element element = doc.GetElement(reference);
                    // The record stores the picked element's integer id, which identifies the
                    // element only within this document.
                    formLocation.infoAdd.SelectId = element.Id.IntegerValue;
                    sqlLiteHelp.InsertUserHistoryData(formLocation.infoAdd);
                }
                else
                {
                    break;
                }
            }
            return Result.Succeeded;
        }
    }
    [Transaction(TransactionMode.Manual)]
    public class cmdAddsHistoryLocation : IExternalCommand
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            if (!JalleNia.CloudFamily.Command.CheckingUser.CheckUser())
            {
                MessageBox.Show(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(23322)); return Result.Failed;
            }
            if (!UrlManage.SetUserUsedId(33))
            {
                MessageBox.Show(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(23366)); return Result.Failed;
            }
            UIApplication uiapp = commandData.Application;
            UIDocument uidoc = uiapp.ActiveUIDocument;
            Document doc = uidoc.Document;
            Autodesk.Revit.UI.Selection.Selection sel = uiapp.ActiveUIDocument.Selection;
            sel.SetElementIds(new List<ElementId>());
            // Records are written through the same SqlLiteHelp call as in cmdHistoryLocation, so
            // both commands add to the same kind of user history data.
            SqlLiteHelp sqlLiteHelp = new SqlLiteHelp();
            while (true)
            {
                FormAddHistory formAddHistory = new FormAddHistory(doc);
                if (formAddHistory.ShowDialog() == DialogResult.OK)
                {
                    // The empty catch swallows any failure in picking, saving or the message, and
                    // the loop reopens the form.
                    try
                    {
                        string name = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(23484);
                        Autodesk.Revit.DB.Reference reference = uiapp.ActiveUIDocument.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, name);
                        Element element = doc.GetElement(reference);
                        formAddHistory.infoAdd.SelectId = element.Id.IntegerValue;
                        sqlLiteHelp.InsertUserHistoryData(formAddHistory.infoAdd);
                        // The confirmation joins the record's Locationname with the suffix for key
                        // 23508.
                        MessageBox.Show((formAddHistory.infoAdd.Locationname + NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(23508)));
                    }
                    catch
                    {

                    }

                }
                else
                {
                    break;
                }
            }
            return Result.Succeeded;
        }
    }
    [Transaction(TransactionMode.Manual)]
    public class cmdCreateOpening : IExternalCommand
    {
        public static WindowHandle wndRevit = null;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            if (!JalleNia.CloudFamily.Command.CheckingUser.CheckUser())
            {
                MessageBox.Show(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(23322)); return Result.Failed;
            }
            if (!UrlManage.SetUserUsedId(20))
            {
                MessageBox.Show(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(23366)); return Result.Failed;
            }
            UIApplication uiapp = commandData.Application;
            UIDocument uidoc = uiapp.ActiveUIDocument;
            Document doc = uidoc.Document;
           // The handle is cached once per process in this class's own static field, separate from
           // the fields of the other commands.
           if (wndRevit == null)
            {
                Process ps = Process.GetCurrentProcess();
                IntPtr windowPtr = ps.MainWindowHandle;
                wndRevit = new WindowHandle(windowPtr);
            }
           //核心代码，进行开洞操作
            LogicOpening logicOpening = new LogicOpening(uiapp);
            
            // LogicOpening receives the main window handle so its windows can be owned by Revit.
            logicOpening.Excute(wndRevit);
           
            return Result.Succeeded;
        }
    }
    [Transaction(TransactionMode.Manual)]
    public class cmdQuickSign : IExternalCommand
    {
        public static WindowHandle wndRevit = null;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            if (!JalleNia.CloudFamily.Command.CheckingUser.CheckUser())
            {
                MessageBox.Show(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(23322)); return Result.Failed;
            }
            if (!UrlManage.SetUserUsedId(23))
            {
                MessageBox.Show(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(23366)); return Result.Failed;
            }
            // The handle is cached before the view check, so it is filled even when the check then
            // fails.
            if (wndRevit == null)
            {
                Process ps = Process.GetCurrentProcess();
                IntPtr windowPtr = ps.MainWindowHandle;
                wndRevit = new WindowHandle(windowPtr);
            }
            UIApplication uiapp = commandData.Application;
            Document doc = uiapp.ActiveUIDocument.Document;
            // The same view check as HeightAnalysis runs before tagging, with the same message on
            // failure.
            if (!RevitToolsHelp.ViewChecking(doc))
            {
                MessageBox.Show(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(23396));
                return Result.Failed;
            }
            LogicTagMark logicTmark32 = new LogicTagMark(uiapp);
           logicTmark32.Excute(wndRevit);
            return Result.Succeeded;
        }
    }
    [Transaction(TransactionMode.Manual)]
    public class cmdFamilyReplace : IExternalCommand
     {
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            if (!JalleNia.CloudFamily.Command.CheckingUser.CheckUser())
            {
                MessageBox.Show(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(23322)); return Result.Failed;
            }
            if (!UrlManage.SetUserUsedId(25))

            {
                MessageBox.Show(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(23366)); return Result.Failed;
            }
            UIApplication uiapp = commandData.Application;
            // After the gate, all family replacement work is done by LogicFamilyReplace.
            LogicFamilyReplace logicTmark32 = new LogicFamilyReplace(uiapp);
            logicTmark32.Excute();
            return Result.Succeeded;
        }
    }
    [Transaction(TransactionMode.Manual)]
    public class cmdFamilyUpdate : IExternalCommand
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            if (!JalleNia.CloudFamily.Command.CheckingUser.CheckUser())
            {
                MessageBox.Show(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(23322)); return Result.Failed;
            }
            if (!UrlManage.SetUserUsedId(26))
            {
                MessageBox.Show(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(23366)); return Result.Failed;
            }
            UIApplication uiapp = commandData.Application;
            // The dialog allows several files at once and uses the filter string for key 23524.
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(23524);
            ofd.Multiselect = true;
            List<string> stringList = new List<string>();
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                string[] files = ofd.FileNames;
                // The output location is derived from the folder of the first selected file, since
                // one dialog selection comes from a single folder.
                var savePath = Path.GetDirectoryName(files[0]);
                for (int i = 0; i < files.Length; i++)
                {
                    // Contains matches the two key strings anywhere in the full path, not only at
                    // its end; files matching neither are skipped silently.
                    if (files[i].Contains(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(10326)) || files[i].Contains(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(23554)))
                    {
                        stringList.Add(files[i]);
                    }
                }
                // The output folder is savePath joined with the string for key 23566 and Revit's
                // VersionName, so each Revit version writes to its own folder beside the source
                // files.
                string saveFolder = savePath + NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(23566) + commandData.Application.Application.VersionName;
                if (!Directory.Exists(saveFolder))
                {
                    Directory.CreateDirectory(saveFolder);
                }
                // The progress bar is sized to the filtered count, not to the number of files
                // picked, and one step is taken per filtered file.
                WELROREN.Utils.ProgressBar.FormProgressBar formProgressBar = new WELROREN.Utils.ProgressBar.FormProgressBar(stringList.Count, NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(6728));
                formProgressBar.Show();
                foreach (var item in stringList)
                {
                    try
                    {
                        // The step is added before the update, so a file that throws still
                        // advances the bar.
                        formProgressBar.AddStep();
                        FileInfo fileInfo = new FileInfo(item);
                        // UpdateRFA gets the running Application, the source file and the target
                        // folder; any exception skips that file and the loop goes on to the next
                        // one.
                        FamilyHelper.UpdateRFA(commandData.Application.Application, fileInfo, saveFolder);
                    }
                    catch { }
                }
                // The final message appears after the loop whether any file failed or not.
                MessageBox.Show(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(23590));
            }
            return Result.Succeeded;
        }
    }
}
