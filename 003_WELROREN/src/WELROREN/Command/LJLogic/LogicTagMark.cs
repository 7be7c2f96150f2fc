/*
 * Runs an interactive session that places annotation tags on ducts, pipes or cable trays in the
 * active Revit view, driven by settings on a modeless form. Excute(WindowHandle) shows the form,
 * opens one TransactionGroup and loops: each pass reads the form's element type, scope and line
 * options, packs them into a per-type parameter struct, and dispatches to TagDuct, TagPipe or
 * TagCable. Each dispatcher chooses between a whole-view pass, which collects elements of one
 * category from the active view, and a pass over a rectangle selection. Each pass runs in its own
 * Transaction inside the group. The infoSet field is copied from the form before every dispatch
 * and read by the cable and pipe taggers.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using WELROREN.Command.FormCmd;
using WELROREN.Command.PipeMergeTag;
using WELROREN.Units;
using WELROREN.Utils;
using WELROREN.Utils.ProgressBar;
using JalleNia.CloudFamily.RevitAPI2016;
using JalleNia.CloudFamily.Utils.FilterElement;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using UIFrameworkServices;
using Point = Autodesk.Revit.DB.Point;
using RadioButton = System.Windows.Forms.RadioButton;

namespace WELROREN.Command.LJLogic
{
    /// <summary>
    /// Tag 注释类
    /// </summary>
    public class LogicTagMark
    {
        #region Globals
        /// <summary>
        /// Application handle kept for the whole session; the tagging methods read the active
        /// document and selection from it again rather than using moDoc and moSelection.
        /// </summary>
        private UIApplication moApp; // 参数对象
        private Document moDoc; // 文档对象
        private Selection moSelection;// 选区
        /// <summary>
        /// Null until Excute copies form.infoSet into it before the first dispatch; CableTag and
        /// PipeMergeTagMarker are built from this field, so it must be assigned before any tagging
        /// method runs.
        /// </summary>
        private InfoSet infoSet;
        #endregion

        #region Constructor
        /// <summary>
        /// 构造函数
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public LogicTagMark(UIApplication suiApp)
        {
            // The document and selection are captured once, when the command object is built.
            moApp = suiApp;
            moDoc = moApp.ActiveUIDocument.Document;
            moSelection = moApp.ActiveUIDocument.Selection;

        }
        #endregion

        #region 新方法
        /// <summary>
        /// Main entry: the form is shown modeless so the user can change options between picks, and
        /// the loop keeps picking until a cancel with the right form status, or a whole-view pass,
        /// ends it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Excute(WindowHandle wndRevit)
        {
            Reference pickobject = null;
            // The group wraps every per-pass Transaction, so the whole session can be kept with
            // one Commit or discarded with one RollBack.
            TransactionGroup t = new TransactionGroup(moDoc);
            FormOneKeyAnnnomation form = new FormOneKeyAnnnomation();
            form.Show(wndRevit);
            // Started only after the form is shown; the group must be open before the first
            // per-pass Transaction starts.
            t.Start();
            while (true)
            {
                // Clears any current selection so each rectangle pick starts from an empty set.
                moSelection.SetElementIds(new List<ElementId>());

                try
                {
                    ISelectionFilter filter = new DuctOnlySelectionFilterHelp();
                    ISelectionFilter filter2 = new PipeOnlySelectionFilterHelp();
                    ISelectionFilter filter3 = new CableTrayOnlySelectionFilterHelp();

                    IList<Autodesk.Revit.DB.Element> selectionElements = new List<Autodesk.Revit.DB.Element>();
                    // nSelectType picks the element kind by the struct built in each branch: 0
                    // duct, 1 pipe, 2 cable tray. Inside each branch nSelectView 0 means a
                    // rectangle pick and 1 means the whole active view, in which case
                    // selectionElements stays an empty list.
                    if (form.nSelectType == 0)
                    {
                        if (form.nSelectView == 0)
                        {
                            // Pressing Esc during the pick throws OperationCanceledException,
                            // which is handled below by form.status; an empty rectangle shows a
                            // message and goes back to picking.
                            selectionElements = moSelection.PickElementsByRectangle(filter, "请框选风管");
                            if (selectionElements.Count == 0)
                            { MessageBox.Show("没有获取到风管无法标记添加图元标记"); continue; }
                        }
                        // Assigned before dispatch because the taggers read the field, not the
                        // form.
                        infoSet = form.infoSet;
                        // nSelectLineType becomes one-hot flags: for example a value of 2 gives
                        // nLineUp 0, nLineOn 0, nLineDown 1. Whole-view mode sets both
                        // nLineOptimize and nCurrentView to 1; wall and grid distances are fixed
                        // at 0.
                        FrmDuctTagStruct parameter = new FrmDuctTagStruct
                        {
                            nSystem = form.infoSet.info1.isSystem,
                            nBlowingRate = form.infoSet.info1.isDuctL, //系统要求风量
                            nSize = form.infoSet.info1.isSize,  //风管规格
                            nWindSpeed = form.infoSet.info1.isDuctSpeed,  //风速
                            

                            nLevel = form.infoSet.info1.isLevel,
                            nLevelLocation = form.infoSet.info1.strLevel,


                            nLineUp = form.nSelectLineType == 0 ? 1: 0,
                            nLineOn = form.nSelectLineType==1 ? 1:0,
                            nLineDown = form.nSelectLineType == 2 ? 1 : 0,
                            nLineOptimize = form.nSelectView == 1 ? 1 : 0,
                            nWallDis = 0,
                            nGridDis = 0,
                            dGridWindGapDis = 0,

                            nCurrentView = form.nSelectView == 1 ? 1 : 0,
                            nFontSize = form.infoSet.nFontSize


                        };
                        TagDuct(parameter, selectionElements);
                        // A whole-view pass tags everything in one go, so the session ends here:
                        // the group is committed and the form closed instead of looping.
                        if (parameter.nCurrentView == 1) { t.Commit(); form.Close(); return; }
                    }

                    if (form.nSelectType == 1)
                    {
                        if (form.nSelectView == 0)
                        {
                            // The pipe branch differs from the duct branch only in the selection
                            // filter and the parameter struct it builds.
                            selectionElements = moSelection.PickElementsByRectangle(filter2, "请框选风管");
                            if (selectionElements.Count == 0)
                            { MessageBox.Show("没有获取到风管无法标记添加图元标记"); continue; }
                        }

                        infoSet = form.infoSet;
                        // nSignStyle is 1 when nSelectMode is 0; TagPipeMutil and TagPipeOne use
                        // nSignStyle 1 to take the jumper-tag path and anything else to take the
                        // merged-annotation path.
                        FrmPipeTagStruct parameter = new FrmPipeTagStruct
                        {
                            nSignLocation = form.nSelectLineType,
                            nSignStyle = form.nSelectMode==0 ? 1 :0,
                            nSignPre = 0,
                            strSignTxt = "",
                            nSignPreStyle = 2,

                            nCurrentView = (form.nSelectView ==1 ? 1 :0),
                            nFontSize = form.infoSet.nFontSize,

                            nLevelShow = form.infoSet.info2.isLevel,
                            nSystem = form.infoSet.info2.isSystem,
                        };

                        // Collapses the line type to two positions: 0 stays 0, and any other
                        // value, such as 1 or 2, becomes 1.
                        if (form.nSelectLineType == 0) parameter.nSignLocation = 0;
                        else parameter.nSignLocation = 1;

                        TagPipe(parameter, selectionElements);

                        // Same end-of-session rule as the duct branch: whole-view mode commits the
                        // group and closes the form.
                        if (parameter.nCurrentView == 1) { t.Commit(); form.Close(); return; }
                    }

                    if (form.nSelectType == 2)
                    {
                        if (form.nSelectView == 0)
                        {
                            selectionElements = moSelection.PickElementsByRectangle(filter3, "请框选风管");
                            if (selectionElements.Count == 0)
                            { MessageBox.Show("没有获取到风管无法标记添加图元标记"); continue; }
                        }

                        infoSet = form.infoSet;
                        // Unlike the pipe branch, the cable struct keeps nSelectLineType as it is
                        // and also carries nSelectMode.
                        FrmCableTagStruct parameter = new FrmCableTagStruct
                        {
                            nSelectMode = form.nSelectMode,
                            nSignLocation = form.nSelectLineType, //1为上 0 为下

                            nSystem = form.infoSet.info3.isSystem,
                            nSize = form.infoSet.info3.isSize,
                            nYc = form.infoSet.info3.isYsStyle,

                            nLevel = form.infoSet.info3.isLevel,
                            nLevelLocation = form.infoSet.info3.strLevel,

                            nFontSize = form.infoSet.nFontSize,

                            nCurrentView = (form.nSelectView == 1 ? 1: 0)
                        };

                        // The cable tagger also receives the form's InfoSet, on top of the infoSet
                        // field set just above.
                        TagCable(parameter, selectionElements, form.infoSet);
                        if (parameter.nCurrentView == 1) { t.Commit(); form.Close(); return; }
                    }

                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    // Cancel handling depends on form.status: 0 commits the group and ends the
                    // session; 1 resets status and runs an undo/redo operation before picking
                    // again; 2 discards every pass of the session and reopens the group; 3 resets
                    // status and picks again; 10 picks again without resetting status; any other
                    // value leaves the loop.
                    if (form.status == 0)
                    {
                        t.Commit();
                        form.Close();
                        break;
                    }
                    if (form.status == 1)
                    {
                        form.status = 0;
                        // Runs through Revit's quick access toolbar service while the
                        // TransactionGroup is still open.
                        QuickAccessToolBarService.performMultipleUndoRedoOperations(true, 1);
                        continue;
                    }
                    if (form.status == 2)
                    {
                        // Rolling back throws away every committed pass of this session so far;
                        // the group is restarted at once so later passes still run inside a group.
                        t.RollBack();
                        t.Start();
                        form.status = 0;
                        continue;
                    }
                    if (form.status == 3)
                    {
                        form.status = 0;
                        continue;
                    }
                    if (form.status == 10) 
                    {
                        continue;
                    }
                    break;
                }
                catch (Exception)
                {
                    // Any other failure goes straight back to picking. Whole-view mode makes no
                    // pick, so it would repeat the failing pass without end: it ends the session
                    // as its branches do.
                    if (form.nSelectView == 1) { t.Commit(); form.Close(); return; }
                    continue;
                }

            }

        }

        /// <summary>
        /// 桥架标记
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="selectionElements"></param>
        /// <param name="info"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void TagCable(FrmCableTagStruct parameter, IList<Autodesk.Revit.DB.Element> selectionElements, InfoSet info)
        {
            // nCurrentView 1 tags all cable trays in the active view and ignores
            // selectionElements; otherwise only the picked elements are tagged.
            if (parameter.nCurrentView == 1)
            {
                TagCableOne(parameter);
            }
            else
            {
                TagCableMutil(parameter, selectionElements);
            }
        }

        /// <summary>
        /// 对选中的桥架按要求标记
        /// </summary>
        /// <param name="parameter">集合了窗体上所有参数对象</param>
        /// <param name="selectionElements">选中的桥架</param>
        /// <returns>操作是否成功</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool TagCableMutil(FrmCableTagStruct parameter, IList<Autodesk.Revit.DB.Element> selectionElements)
        {
            // The Revit main window handle is taken from the current process and passed to the
            // tagger as owner window.
            Process currentProcess = Process.GetCurrentProcess();
            IntPtr mainWindowHandle = currentProcess.MainWindowHandle;
            WindowHandle h = new WindowHandle(mainWindowHandle);

            Document doc = moApp.ActiveUIDocument.Document;
            Selection selection = moApp.ActiveUIDocument.Selection;
            DuctTagFilter myFilter = new DuctTagFilter();

            // All tag creation for this pass happens in this one Transaction; any exception rolls
            // back the whole pass.
            Transaction transFor = new Transaction(doc, "Mark None First Pipe");

            try
            {
                transFor.Start();

                CableTag juncobTagA;
                juncobTagA = new CableTag(moApp, parameter, infoSet);

                juncobTagA.cableTag(h, selectionElements.ToList());

                transFor.Commit();
                // ModiFont runs after Commit, outside this pass's Transaction but still inside the
                // session group.
                juncobTagA.ModiFont();

            }
            catch (Exception)
            {
                transFor.RollBack();
            }
            // Returns true whether the pass committed or rolled back.
            return true;
        }

        /// <summary>
        /// 对当前视图直接框选按要求标记-桥架
        /// </summary>
        /// <param name="parameter">集合了窗体上所有参数对象</param>
        /// <returns>操作是否成功</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool TagCableOne(FrmCableTagStruct parameter)
        {
            Process currentProcess = Process.GetCurrentProcess();
            IntPtr mainWindowHandle = currentProcess.MainWindowHandle;
            WindowHandle h = new WindowHandle(mainWindowHandle);

            Document doc = moApp.ActiveUIDocument.Document;

            Transaction transFor = new Transaction(doc, "Mark None First Pipe");
            try
            {
                transFor.Start();
                // The collector is scoped to the active view id, so only cable trays visible in
                // that view are gathered.
                FilteredElementCollector collector = new FilteredElementCollector(doc, doc.ActiveView.Id);
                List<Autodesk.Revit.DB.Element> collection = collector.OfCategory(BuiltInCategory.OST_CableTray).ToElements().ToList();
                // No cable trays: a message, a rollback of the empty Transaction and false. Excute
                // still commits the group and closes the form because the pass was whole-view.
                if (collection.Count == 0)
                {
                    MessageBox.Show("当前视图下没有桥架！");
                    transFor.RollBack();
                    return false;
                }

                CableTag juncobTagA;
                    juncobTagA = new CableTag(moApp, parameter, infoSet);

                juncobTagA.cableTag(h, collection);

                transFor.Commit();
                juncobTagA.ModiFont();

            }
            catch (Exception)
            {
                transFor.RollBack();
                return false;
            }
            return true;
        }

        /// <summary>
        /// 按钮点击事件。很简单的入口纯粹为添加方法预留空间
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Excute()
        {
            // Shows FrmTag modally; nothing happens on OK, whatever the dialog returns.
            FrmTag fTag = new FrmTag();

            if (fTag.ShowDialog() == DialogResult.OK)
            {

            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool TagDuct(FrmDuctTagStruct data, IList<Autodesk.Revit.DB.Element> elementSelection)
        {

            bool errn = false;

            // nCurrentView 1 tags every duct in the active view; otherwise only elementSelection
            // is used. The result of either path is passed back unchanged.
            if (data.nCurrentView == 1)
                errn = TagDuctOne(moApp, data);
            else
                errn = TagDuctMutil(moApp, data, elementSelection);

            return errn;
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void TagPipe(FrmPipeTagStruct data, IList<Autodesk.Revit.DB.Element> elementSelection)
        {
            // Same routing as TagDuct; neither pipe method returns a result.
            if (data.nCurrentView == 1)
                TagPipeOne(moApp, data);
            else
                TagPipeMutil(moApp, data, elementSelection);

        }

        /// <summary>
        /// 对选中的风管按要求标记
        /// </summary>
        /// <param name="parameter">集合了窗体上所有参数对象</param>
        /// <param name="selectionElements">选中的风管</param>
        /// <returns>操作是否成功</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool TagDuctMutil(UIApplication a, FrmDuctTagStruct parameter, IList<Autodesk.Revit.DB.Element> selectionElements)
        {
            Process currentProcess = Process.GetCurrentProcess();
            IntPtr mainWindowHandle = currentProcess.MainWindowHandle;
            WindowHandle h = new WindowHandle(mainWindowHandle);

            Document doc = a.ActiveUIDocument.Document;
            Selection sel = a.ActiveUIDocument.Selection;
            DuctTagFilter myFilter = new DuctTagFilter();

            Transaction transFor = new Transaction(doc, "Mark None First Pipe");

            try
            {
                transFor.Start();

                List<Element> airs = new List<Element>();
                List<Element> ducts = new List<Element>();

                // Sorts the selection: air terminals by category go to airs, Duct instances to
                // ducts, and anything else is dropped. For example a pick of two ducts, one
                // terminal and a fitting gives ducts 2 and airs 1.
                foreach (var item in selectionElements)
                {

                    // item.Category is read with no null check, so an element without a category
                    // throws here and rolls back the pass.
                    if (item.Category.Id.IntegerValue == (int)BuiltInCategory.OST_DuctTerminal)
                    {
                        airs.Add(item);
                    }
                    else if (item is Duct)
                    {
                        ducts.Add(item);
                    }
                    else
                    {
                        continue;
                    }
                }

                DuctTag juncobTagA = new DuctTag(a,parameter);
                // Ducts are tagged first, then LinkWind receives both the terminals and the ducts.
                juncobTagA.TagAllDuct(h, ducts);
                juncobTagA.LinkWind(airs, ducts);

                transFor.Commit();
                juncobTagA.ModiFont();

            }
            catch (Exception)
            {
                transFor.RollBack();
            }
            // Returns true even when the catch rolled the pass back.
            return true;
        }

        /// <summary>
        /// 对当前视图直接框选按要求标记
        /// </summary>
        /// <param name="parameter">集合了窗体上所有参数对象</param>
        /// <returns>操作是否成功</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool TagDuctOne(UIApplication a, FrmDuctTagStruct parameter)
        {
            Process currentProcess = Process.GetCurrentProcess();
            IntPtr mainWindowHandle = currentProcess.MainWindowHandle;
            WindowHandle h = new WindowHandle(mainWindowHandle);

            Document doc = a.ActiveUIDocument.Document;

            Transaction transFor = new Transaction(doc, "Mark None First Pipe");
            try
            {
                transFor.Start();
                FilteredElementCollector collector = new FilteredElementCollector(doc, doc.ActiveView.Id);
                // Gathers duct curves visible in the active view; terminals are not collected in
                // this mode.
                List<Element> collection = collector.OfCategory(BuiltInCategory.OST_DuctCurves).ToElements().ToList();
                if (collection.Count == 0)
                {
                    MessageBox.Show("当前视图下没有风管！");
                    transFor.RollBack();
                    return false;
                }

                DuctTag juncobTagA = new DuctTag(a, parameter);

                juncobTagA.TagAllDuct(h, collection);
                // Whole-view mode has no separate terminal list, so LinkWind is given null for
                // both lists.
                juncobTagA.LinkWind(null, null);

                transFor.Commit();
                juncobTagA.ModiFont();
                
            }
            catch (Exception)
            {
                transFor.RollBack();
                return false;
            }
            return true;
        }

        /// <summary>
        /// 对选中的管道按要求标记
        /// </summary>
        /// <param name="parameter">集合了窗体上所有参数对象</param>
        /// <param name="selectionElements">选中的管道</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void TagPipeMutil(UIApplication a, FrmPipeTagStruct parameter, IList<Autodesk.Revit.DB.Element> selectionElements)
        {
            Process currentProcess = Process.GetCurrentProcess();
            IntPtr mainWindowHandle = currentProcess.MainWindowHandle;
            WindowHandle h = new WindowHandle(mainWindowHandle);

            Document doc = a.ActiveUIDocument.Document;
            Selection sel = a.ActiveUIDocument.Selection;
            PipeTagFilter myFilter = new PipeTagFilter();

            // One marker serves every group of this pass. JumperVos collects jumper-tag
            // placements, CollideInfos collects merged annotations, and CollideTextInfos is shared
            // by all groups for both styles.
            PipeMergeTagMarker juncobTagA = new PipeMergeTagMarker(a, parameter, infoSet);

            IList<AnnotationInfo<Pipe>> CollideInfos = new List<AnnotationInfo<Pipe>>();
            IList<RangeAnnotation> CollideTextInfos = new List<RangeAnnotation>();

            IList<PipeTagAnnotation> JumperVos = new List<PipeTagAnnotation>();

            int nRest = 0;


            Transaction transFor = new Transaction(doc, "Mark None First Pipe");
            try
            {
                transFor.Start();

                List<Element> airs = new List<Element>();
                List<Element> ducts = new List<Element>();

                // Only Pipe instances are kept; the list named ducts holds pipes.
                foreach (var item in selectionElements)
                {

                    if (item is Pipe)
                    {

                        ducts.Add(item);
                    }
                    else
                    {
                        continue;
                    }
                }

                //针对管道破拆处理
                AlphabetService aServ = new AlphabetService(doc);
                // Auto-break is turned off and the alphabet dictionary built before grouping; the
                // dictionary is built again just before Commit, after all tags exist.
                aServ.DisactiveAutoBreak();
                aServ.CreateAlphabetDict();

                MarkOperation markOperation = new MarkOperation();
                // GetParallel splits the pipes into groups; each inner list is one annotation unit
                // and also one progress step.
                List<List<Autodesk.Revit.DB.Element>> DoubleAnnotationList = markOperation.GetParallel(doc, ducts.ToList());

                FormProgressBar bar = null;
                if (DoubleAnnotationList.Count != 0)
                {
                    // Steps are one per group plus three for the final stages (multi-line, done,
                    // complete); for example 4 groups gives 7 steps.
                    bar = new FormProgressBar(DoubleAnnotationList.Count + 3);
                    bar.Text = "标记添加进度";
                    bar.ShowInTaskbar = false;
                    bar.Show(h);

                    // Jumper style: a group of more than one pipe goes to Init, a single pipe to
                    // MarkPipe, and both append placements to JumperVos; the tags themselves are
                    // created together in the loop after.
                    if (parameter.nSignStyle == 1)
                    {
                        IndependentTag markAll;
                        foreach (IList<Autodesk.Revit.DB.Element> DoubleAnnotation in DoubleAnnotationList)
                        {
                            bar.Text = "标记计算中";
                            bar.AddStep();

                            if (DoubleAnnotation.Count > 1)
                            {
                                juncobTagA.Init(DoubleAnnotation.ToList(), JumperVos, CollideTextInfos, false);
                            }
                            else
                            {
                                juncobTagA.MarkPipe(DoubleAnnotation.First(), JumperVos, CollideTextInfos, false);
                            }

                        }

                        markAll = null;
                        foreach (var item in JumperVos)
                        {
                            // Each jumper tag is created by category at its computed location,
                            // horizontal, then switched to the jumper tag type and stamped as a
                            // TagMark.
                            markAll = RevitVersionExtension.NewTag(doc, doc.ActiveView, new Reference(item.GetRef2D()), false, TagMode.TM_ADDBY_CATEGORY, TagOrientation.Horizontal, item.GetTagLocation());
                            markAll.ChangeTypeId(item.GetIndependentTag4Jumper().Id);

                            LogicHelp.WriteMarkInfoToElement(markAll, MarkType.TagMark);
                        }

                        doc.Regenerate();
                    }
                    else
                    {

                        // Merged style: MarkMergedPipes only records annotation data into
                        // CollideInfos; leaders, lines, tags and groups are drawn afterwards in
                        // doAnnotation.
                        foreach (IList<Autodesk.Revit.DB.Element> ajuncoPipes in DoubleAnnotationList)
                        {
                            bar.Text = "标记计算中";
                            bar.AddStep();

                            juncobTagA.MarkMergedPipes(ajuncoPipes.ToList(), CollideInfos, CollideTextInfos);
                            nRest++;
                        }
                        doAnnotation(juncobTagA, doc, CollideInfos);
                    }
                }
                // bar stays null only when GetParallel found no groups; the pass is rolled back,
                // which also undoes the AlphabetService changes, and nothing is reported.
                if (bar == null)
                {
                    transFor.RollBack();
                    return;
                }
                bar.Text = "多线标注处理";
                bar.AddStep();

                aServ.CreateAlphabetDict();
                transFor.Commit();

                bar.Text = "处理完成";
                bar.AddStep();

                // Pipe size fonts are reset after Commit, outside this pass's Transaction.
                juncobTagA.ResetPipeSizeFont();

                bar.Text = "标记完成";
                bar.AddStep();
            }
            catch
            {
                transFor.RollBack();
            }
        }

        /// <summary>
        /// 对当前视图的管道按要求标记
        /// </summary>
        /// <param name="parameter">集合了窗体上所有参数对象</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void TagPipeOne(UIApplication a, FrmPipeTagStruct parameter)
        {
            // Same flow as TagPipeMutil but over every pipe in the active view, with GetParallel
            // run before the AlphabetService setup rather than after it.
            Process currentProcess = Process.GetCurrentProcess();
            IntPtr mainWindowHandle = currentProcess.MainWindowHandle;
            WindowHandle h = new WindowHandle(mainWindowHandle);

            PipeMergeTagMarker juncobTagA = new PipeMergeTagMarker(a, parameter, infoSet);
            Document doc = a.ActiveUIDocument.Document;

            int nRest = 0;

            Transaction transFor = new Transaction(doc, "Mark None First Pipe");
            try
            {
                IList<AnnotationInfo<Pipe>> CollideInfos = new List<AnnotationInfo<Pipe>>();
                IList<RangeAnnotation> CollideTextInfos = new List<RangeAnnotation>();
                IList<PipeTagAnnotation> JumperVos = new List<PipeTagAnnotation>();

                transFor.Start();
                FilteredElementCollector collector = new FilteredElementCollector(doc, doc.ActiveView.Id);
                // Collects only pipe curves visible in the active view.
                List<Element> collection = collector.OfCategory(BuiltInCategory.OST_PipeCurves).ToElements().ToList();

                MarkOperation markOperation = new MarkOperation();
                List<List<Autodesk.Revit.DB.Element>> DoubleAnnotationList = markOperation.GetParallel(doc, collection.ToList());

                //针对管道破拆处理
                AlphabetService aServ = new AlphabetService(doc);
                aServ.DisactiveAutoBreak();
                aServ.CreateAlphabetDict();

                // With no groups this path commits, keeping the AlphabetService changes, and still
                // resets fonts; TagPipeMutil rolls back in the same case.
                if (DoubleAnnotationList.Count == 0)
                {
                    transFor.Commit();
                    juncobTagA.ResetPipeSizeFont();
                    return;
                }

                // Step count follows the same rule as in TagPipeMutil: groups plus three.
                FormProgressBar bar = new FormProgressBar(DoubleAnnotationList.Count + 3);
                bar.Text = "标记添加进度";
                bar.ShowInTaskbar = false;
                bar.Show(h);

                if (parameter.nSignStyle == 1)
                {
                    IndependentTag markAll;
                    foreach (IList<Autodesk.Revit.DB.Element> DoubleAnnotation in DoubleAnnotationList)
                    {
                        bar.Text = "标记计算中";
                        bar.AddStep();

                        if (DoubleAnnotation.Count > 1)
                        {
                            juncobTagA.Init(DoubleAnnotation.ToList(), JumperVos, CollideTextInfos, false);
                        }
                        else
                        {
                            juncobTagA.MarkPipe(DoubleAnnotation.First(), JumperVos, CollideTextInfos, false);
                        }
                    }

                    markAll = null;
                    foreach (var item in JumperVos)
                    {
                        markAll = RevitVersionExtension.NewTag(doc, doc.ActiveView, new Reference(item.GetRef2D()), false, TagMode.TM_ADDBY_CATEGORY, TagOrientation.Horizontal, item.GetTagLocation());
                        markAll.ChangeTypeId(item.GetIndependentTag4Jumper().Id);

                        LogicHelp.WriteMarkInfoToElement(markAll, MarkType.TagMark);
                    }

                    doc.Regenerate();
                }
                else
                {
                    foreach (IList<Autodesk.Revit.DB.Element> ajuncoPipes in DoubleAnnotationList)
                    {
                        bar.Text = "标记计算中";
                        bar.AddStep();

                        juncobTagA.MarkMergedPipes(ajuncoPipes.ToList(), CollideInfos, CollideTextInfos);
                        nRest++;
                    }
                    doAnnotation(juncobTagA, doc, CollideInfos);
                }

                bar.Text = "多线标注处理";
                bar.AddStep();

                aServ.CreateAlphabetDict();
                transFor.Commit();

                bar.Text = "处理完成";
                bar.AddStep();

                juncobTagA.ResetPipeSizeFont();

                bar.Text = "标记完成";
                bar.AddStep();
            }
            catch (Exception ex)
            {
                transFor.RollBack();
                // The exception text is kept in a local only; nothing is shown to the user.
                string strMessage = ex.ToString();
            }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void doAnnotation(PipeMergeTagMarker juncobTagA, Document doc, IList<AnnotationInfo<Pipe>> infos)
        {
            // Draws one merged annotation per entry, then bundles everything it created into a
            // Revit group.
            foreach (AnnotationInfo<Pipe> info2 in infos)
            {
                // CreatedElements is reset for each annotation so the group built at the end holds
                // only this annotation's elements; the drawing and tag-creation calls are expected
                // to add to it.
                juncobTagA.CreatedElements = new ElementSet();
                XYZ vector = info2.vVector;
                XYZ tagLocation = info2.TagLocation;
                DirectionVector directionVector = info2.DirectionVector;
                // vector is passed by ref, so DrawLeaderLines may update it.
                juncobTagA.DrawLeaderLines(info2.MaxPoint, info2.TrueInstances, true, ref vector);
                // tagLocation and directionVector are passed by ref and may be changed; the
                // updated directionVector is what CreatePipeTags receives below.
                List<Autodesk.Revit.DB.Line> lines = LogicHelp.DrawMutilSelectLeadWire(doc.ActiveView, info2.EndPoint1, info2.MarkPoint, ref tagLocation, ref directionVector, info2.LineExtend, info2.vVector, info2.Elements, info2.lineLenght, info2.fontHigtht, info2.leadDistance);

                // Half of ToleranceOffset turned from millimetres to feet (304.8 mm per foot): for
                // example an offset of 100 gives 50 mm, about 0.164 ft.
                double num = info2.ToleranceOffset / 2.0 / 304.8;
                // Adds the line from MaxPoint to EndPoint1 to the lines returned by
                // DrawMutilSelectLeadWire.
                lines.Add(item: Autodesk.Revit.DB.Line.CreateBound(info2.MaxPoint, info2.EndPoint1));
                // When MaxPoint and MinPoint nearly coincide the second line is skipped:
                // Line.CreateBound rejects a line that short, and the direction vector would be
                // zero. Otherwise the line runs from MaxPoint to past MinPoint, extended by num
                // along the MaxPoint-to-MinPoint direction.
                if (!info2.MaxPoint.IsAlmostEqualTo(info2.MinPoint, 0.0001))
                {
                    lines.Add(item: Autodesk.Revit.DB.Line.CreateBound(info2.MaxPoint, info2.MinPoint + (info2.MinPoint - info2.MaxPoint).Normalize() * num));
                }

                juncobTagA.DrawDetailLines(lines, doc);

                // Tag parameters come from the last element of the annotation, cast to Pipe.
                PipeTagParamter pipeTagParamter = juncobTagA.GetPipeTagParameter(info2.Elements.Last() as Pipe);
                List<IndependentTag> newTags = juncobTagA.CreatePipeTags(info2.TrueInstances, pipeTagParamter, info2.EndPoint1, directionVector);

                Autodesk.Revit.DB.Group group = juncobTagA.CreateGroup(juncobTagA.CreatedElements, doc);

                // The group is stamped as a TagMark with the first element's id as text, which
                // ties the group to its pipes.
                LogicHelp.WriteMarkInfoToElement(group, MarkType.TagMark, info2.Elements.First().Id.ToString());

            }
        }

        #endregion
    }

}
