/*
 * Connects a Revit collision-check dockable pane to the model and carries out actions the pane
 * requests. At startup DockForm registers the pane content under a fixed GUID and subscribes to
 * DocumentChanged. Each model change passes the document and the changed pipes, ducts, cable
 * trays, conduits and walls to the pane, then has it refresh its table. cmdDockablePaneCollide
 * shows that pane by the same GUID string, so the two strings must match. Pane actions go through
 * RequestHandler: Raise stores an element id and an action code, and Revit later calls Execute in
 * API context to zoom to, delete or export the element with whatever intersects it.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using WELROREN.Utils;
using JalleNia.CloudFamily.Utils;
using OutWordS;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;

namespace DockablePaneCollide
{
    [Regeneration(RegenerationOption.Manual)]
    [Journaling(JournalingMode.UsingCommandData)]
    [Transaction(TransactionMode.Manual)]
    public class cmdDockablePaneCollide : IExternalCommand
    {
        private Document rootDoc;
        public Result Execute(
      ExternalCommandData commandData,
      ref string message,
      ElementSet elements)
        {
            // Must equal the GUID passed to RegisterDockablePane in DockForm.OnStartup, because
            // GetDockablePane finds the pane by this id.
            string dockablePaneGuidString = "D557F95F-58B8-4AB1-B2EB-34659C39B0FB";
            Guid dockablePaneGuid = new Guid(dockablePaneGuidString);
            DockablePaneId dockablePaneId = new DockablePaneId(dockablePaneGuid);
            DockablePane pane = commandData.Application.GetDockablePane(dockablePaneId);
            pane.Show();
            return Result.Succeeded;
        }
    }


    [Regeneration(RegenerationOption.Manual)]
    [Journaling(JournalingMode.UsingCommandData)]
    [Transaction(TransactionMode.Manual)]
    public class DockForm : IExternalApplication
    {
        private static string _assemblyLocation;
        /// <summary>
        /// Pane content created in OnStartup and reused by every DocumentChanged call, so the
        /// handler depends on OnStartup having run.
        /// </summary>
        private WELROREN.Command.VerticalMenu.CollideMenu collideMenu;
        static DockForm()
        {
            // Runs once, before DockForm is first used.
            _assemblyLocation = typeof(DockForm).Assembly.Location;
        }

        /// <summary>
        /// OnShutdown
        /// </summary>
        /// <param name="application"></param>
        /// <returns></returns>
        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }

        /// <summary>
        /// Init module & DockablePaneProvider 
        /// </summary>
        /// <param name="application"></param>
        /// <returns></returns>
        public Result OnStartup(UIControlledApplication application)
        {
            application.ControlledApplication.DocumentChanged += ControlledApplication_DocumentChanged;
            string dockablePaneGuidString = "D557F95F-58B8-4AB1-B2EB-34659C39B0FB";
            Guid dockablePaneGuid = new Guid(dockablePaneGuidString);
            DockablePaneId dockablePaneId = new DockablePaneId(dockablePaneGuid);
            collideMenu = new WELROREN.Command.VerticalMenu.CollideMenu();
            // Revit accepts dockable pane registration only during startup, which is why it
            // happens here and not in the command.
            application.RegisterDockablePane(dockablePaneId, "碰撞检查", collideMenu);
            return Result.Succeeded;
        }

        /// <summary>
        /// Fires after each committed model change and forwards the relevant changes to the pane.
        /// </summary>
        private void ControlledApplication_DocumentChanged(object sender, DocumentChangedEventArgs e)
        {
          
            List<Element> modifiedElements = new List<Element>();
            List<Element> addElements = new List<Element>();
            List<ElementId> deleteElementIds = new List<ElementId>(); 
            Document doc = e.GetDocument();
            // The document is handed over before the element lists, so the pane works against the
            // document that just changed.
            collideMenu.SetDocument(doc);
            ICollection<ElementId> modifiedElementIds = e.GetModifiedElementIds();
            foreach (ElementId modifElementId in modifiedElementIds)
            {
                Element element = doc.GetElement(modifElementId);
                // Only these five element classes are forwarded. Ids whose lookup returns null
                // fail every type test and are dropped as well.
                if (element is Pipe || element is Duct || element is CableTray || element is Conduit || element is Wall)
                {
                    modifiedElements.Add(element);
                }
            }

            ICollection<ElementId> addElementIds = e.GetAddedElementIds();
            foreach (var addElement in addElementIds)
            {
                Element element = doc.GetElement(addElement);
                if (element is Pipe || element is Duct || element is CableTray | element is Conduit || element is Wall)
                {
                    addElements.Add(element);
                }
            }
            // Deleted elements can no longer be fetched, so their ids are copied as they are, with
            // no type filter.
            ICollection<ElementId> deleteElementIdsTmp = e.GetDeletedElementIds();
            foreach (var deleteElementId in deleteElementIdsTmp)
            {
                deleteElementIds.Add(deleteElementId);
            }
            collideMenu.SetElement(modifiedElements, addElements, deleteElementIds);
            // Runs after SetElement so the refresh sees this change's lists.
            collideMenu.UpdateTable();
        }
    }


    public class RequestHandler : ExternalEventWrapper<int, int>
    {
        /// <summary>
        /// 执行方法 1 查看 2 删除 3 输出碰撞
        /// </summary>
        /// <param name="app"></param>
        /// <param name="args1"></param>
        /// <param name="args2"></param>
        public override void Execute(UIApplication app, int args1, int args2)
        {
            // Assumes a document is active when Revit dispatches the event.
            var uIDocument = app.ActiveUIDocument;
            var document = uIDocument.Document;
            // args1 is read as an integer element id. The element is null if no such id exists.
            Element element = document.GetElement(new ElementId(args1));
            // args2 selects the action: 1 shows the element in the view, 2 deletes it, 3 exports
            // its collisions. Any other value does nothing.
            switch (args2)
            {
                case 1:
                    OutImageRevit.SetUiView(app, new List<ElementId> { new ElementId(args1) });
                    break;
                case 2:
                    // The command classes use manual transaction mode, so deletion needs its own
                    // transaction. It is committed even when nothing was deleted.
                    Transaction transaction = new Transaction(document, "删除图形");
                    transaction.Start();
                    if (element != null && element.IsValidObject)
                    {
                        document.Delete(element.Id);
                    }
                    transaction.Commit();
                    break;
                case 3:
                    ExportCollide(element, app);
                    break;
            }
        }

        /// <summary>
        /// 输出碰撞
        /// </summary>
        private void ExportCollide(Element element, UIApplication uiApplication)
        {
            var uIDocument = uiApplication.ActiveUIDocument;
            var document = uIDocument.Document;
            // Holds at most one entry: the given element mapped to the elements it intersects.
            Dictionary<Element, List<Element>> left2ColloideRight = new Dictionary<Element, List<Element>>();

            FilteredElementCollector filteredElementCollector = new FilteredElementCollector(document);
            // Keeps elements whose solid geometry intersects the given element. The element itself
            // is excluded next so it does not count as its own collision.
            ElementIntersectsElementFilter elementIntersectsElementFilter = new ElementIntersectsElementFilter(element, false);
            filteredElementCollector.WherePasses(elementIntersectsElementFilter);
            List<ElementId> excludeIds = new List<ElementId>();
            excludeIds.Add(element.Id);
            filteredElementCollector.Excluding(excludeIds);
            // With no intersections the method returns silently, before any dialog is shown.
            if (filteredElementCollector.Count() == 0) return;
            left2ColloideRight.Add(element, filteredElementCollector.ToElements().ToList());
            //导出word
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "Word文档 (*.doc;*.docx)|*.doc;*.docx";
            saveFileDialog.FilterIndex = 0;
            saveFileDialog.RestoreDirectory = true;
            saveFileDialog.Title = "请选择合适的路径输出Word文档";
            saveFileDialog.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory);
            // Default name such as "碰撞Word_2024-05-01 14_30_00". Underscores stand in for colons,
            // which file names cannot contain.
            saveFileDialog.FileName = string.Format("{0}_{1}", "碰撞Word", DateTime.Now.ToString("yyyy-MM-dd HH_mm_ss"));

            DialogResult dr = saveFileDialog.ShowDialog();
            if (dr != System.Windows.Forms.DialogResult.OK) //判断是否选择输出文件
            {
                return;
            }

            // Images go in a subfolder of the dialog's initial directory (the desktop), not the
            // folder the user picked. CreateDirectory does nothing if the folder already exists.
            string tempDir = Path.Combine(saveFileDialog.InitialDirectory, "碰撞图片");

            Directory.CreateDirectory(tempDir);

            // Colon-separated time shown inside the report text, unlike the file-name timestamp.
            string timeStr = DateTime.Now.ToString("HH:mm:ss");

            try
            {
                // The returned collection decides later whether screenshots are taken for the
                // entries.
                var to3d = CommonHelp.HideElement(document);// 导出word前 隐藏模型图形
                                               //图片
                WELROREN.Utils.ProgressBar.FormProgressBar formProgressBar = new WELROREN.Utils.ProgressBar.FormProgressBar(left2ColloideRight.Count, "");

                List<WordCollideStruct> wordCollide1s = new List<WordCollideStruct>();
                int index = 1;
                foreach (var item in left2ColloideRight)
                {
                    //进度条
                    formProgressBar.AddStep();
                    WordCollideStruct wordCollide1 = new WordCollideStruct
                    {
                        strId = index.ToString()
                    };
                    // An integer value of -1 is an invalid ElementId, meaning the element has no
                    // level. The start-level parameter that MEP curves carry is used instead.
                    if (item.Key.LevelId.IntegerValue == -1)
                    {
                        wordCollide1.strLocation = item.Key.get_Parameter(BuiltInParameter.RBS_START_LEVEL_PARAM).AsValueString();
                    }
                    else
                    {
                        wordCollide1.strLocation = (document.GetElement(item.Key.LevelId) as Level).Name;
                    }
                    wordCollide1.strName = document.Title;
                    wordCollide1.strTime = timeStr;

                    List<ElementId> elementIdsSimg = new List<ElementId>();
                    elementIdsSimg.Add(item.Key.Id);
                    // The key element comes first and each intersecting element is appended after
                    // "、". A key element with two hits gives three segments.
                    string strCollide = $"碰撞3D：构件类型：{item.Key.Category.Name}，详细类型：{CollideName(item.Key)}，元素ID：{item.Key.Id.IntegerValue}";
                    foreach (var value in item.Value)
                    {
                        strCollide += $"、碰撞3D：构件类型：{value.Category.Name}，详细类型：{CollideName(value)}，元素ID：{value.Id.IntegerValue}";
                        elementIdsSimg.Add(value.Id);
                    }
                    wordCollide1.strInfo = strCollide;

                    // Without elements from HideElement, entries are written with no image path.
                    if (to3d != null && to3d.Count > 0)
                    {
                        OutImageRevit.SetUiView(uiApplication, elementIdsSimg);
                        // The PNG is named by the key element id, so exporting the same element
                        // again overwrites its image.
                        string elementName = Path.Combine(tempDir, $"{item.Key.Id.IntegerValue}.png");
                        OutImageRevit.OutRevitImage(uiApplication, elementIdsSimg, elementName);       //保存png
                        wordCollide1.strImageDir = elementName;
                    }
                    wordCollide1s.Add(wordCollide1);
                }
                // The Word template folder and the Word helper library are both resolved under
                // Product.DataLocation.
                string wordTemplateFolder = Path.Combine(Product.DataLocation, "導出模型撞箱報錯Word");  //获取word文档模板存放文件夹路径
                string wordUtility = Path.Combine(Product.DataLocation, "LkWindDuctCad");                  //获取Word操作工具dll
                OutWordS.OutWordCollide outWordCollide = new OutWordS.OutWordCollide(wordTemplateFolder, tempDir, wordUtility, saveFileDialog.FileName);//实例化模型冲撞输出Word类
                outWordCollide.ExcuteOutWordCollide(wordCollide1s);
                System.Windows.MessageBox.Show("输出Word完成!");
            }
            catch (Exception ex)
            {
                // Any failure in image or Word output is only reported in a message box, and files
                // written before the failure remain.
                System.Windows.MessageBox.Show(ex.Message);
            }

        }
        /// <summary>
        /// Returns the type's family name for walls, ducts and pipes, and the element name for
        /// cable trays and family instances. For anything else, conduits included, it returns an
        /// empty string.
        /// </summary>
        private string CollideName(Element element)
        {
            if (element is Wall)
            {
                return (element as Wall).WallType.FamilyName;
            }
            else if (element is Duct)
            {
                return (element as Duct).DuctType.FamilyName;
            }
            else if (element is Pipe)
            {
                return (element as Pipe).PipeType.FamilyName;
            }
            else if (element is CableTray)
            {
                return (element as CableTray).Name;
            }
            else if (element is FamilyInstance)
            {
                return (element as FamilyInstance).Name;
            }
            return "";

        }
    }

    /// <summary>
    /// Wrapped Revit ExternalEvent
    /// </summary>
    public abstract class ExternalEventWrapper<T1, T2> : IExternalEventHandler
    {
        #region private members
        /// <summary>
        /// Separate locks guard each stored argument between Raise, on the caller's thread, and
        /// Execute, on Revit's thread.
        /// </summary>
        object _lockT1 = null;    //lock object
        object _lockT2 = null;    //lock object
        T1 _value1 = default(T1);
        T2 _value2 = default(T2);
        #endregion
        /// <summary>
        /// Created in the constructor and bound to this handler, so each subclass instance owns one
        /// ExternalEvent.
        /// </summary>
        private ExternalEvent _exEvent = null;

        #region properties
        /// <summary>
        /// Parameter 1 of the event which would be raised
        /// </summary>
        /// <remarks>the value would be reset to default type value after used</remarks>
        private T1 Value1
        {
            // Reading the value also resets it to default. An Execute with no new Raise therefore
            // receives default(T1), which is 0 for int.
            get
            {
                T1 t1 = default(T1);
                lock (_lockT1)
                {
                    t1 = _value1;
                    _value1 = default(T1);
                }
                return t1;
            }
        }

        /// <summary>
        /// Parameter 2 of the event which would be raised
        /// </summary>
        /// <remarks>the value would be reset to default type value after used</remarks>
        private T2 Value2
        {
            // Same read-and-reset as Value1, under its own lock.
            get
            {
                T2 t2 = default(T2);
                lock (_lockT2)
                {
                    t2 = _value2;
                    _value2 = default(T2);
                }
                return t2;
            }
        }
        #endregion


        /// <summary>
        /// Public constructor
        /// </summary>
        public ExternalEventWrapper()
        {
            // The event is bound before the locks are created. Raise and Execute must not run
            // until the constructor has finished.
            _exEvent = ExternalEvent.Create(this);
            _lockT1 = new object();
            _lockT2 = new object();
        }


        #region implement of IExternalEventHandler


        /// <summary>
        /// Execute method called by Revit
        /// </summary>
        public void Execute(UIApplication app)
        {
            // Each stored argument is taken and cleared in one step, then handed to the subclass's
            // typed Execute.
            Execute(app, Value1, Value2);
        }


        /// <summary>
        /// Execute with the parameters of the raised event
        /// </summary>
        /// <param name="app"></param>
        /// <param name="args1"></param>
        /// <param name="args2"></param>
        public abstract void Execute(UIApplication app, T1 args1, T2 args2);


        /// <summary>
        /// Return the name of the implemented
        /// External Event Handler.
        /// </summary>
        public string GetName()
        {
            // Revit uses this name to identify the handler, so it is the runtime subclass name,
            // such as RequestHandler.
            return this.GetType().Name;
        }

        /// <summary>
        /// Raise the external event with the incoming parameters
        /// </summary>
        /// <param name="args1"></param>
        /// <param name="args2"></param>
        public void Raise(T1 args1, T2 args2)
        {
            // Both values are stored before the event is raised, so Execute sees this call's
            // arguments. A second Raise before Revit dispatches overwrites them, and only the
            // later pair is run.
            lock (_lockT1)
            {
                _value1 = args1;
            }
            lock (_lockT2)
            {
                _value2 = args2;
            }

            // This only queues the request. Revit calls Execute(UIApplication) later, when the API
            // is available.
            _exEvent.Raise();
        }
        #endregion
    }
}
