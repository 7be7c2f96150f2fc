// Stands in for Autodesk.Revit.UI's application side (RevitAPIUI.dll): UIApplication, UIControlledApplication, UIDocument,
// UIView, ExternalCommandData and the add-in interfaces. Simplified: one window; the active document is UIHost.ActiveDocument;
// a view's zoom is two stored corners and its window a fixed 1280x800 rectangle; a view opens showing 64 x 40 m about the
// origin, so one pixel is 50 mm and a picked point on that grid is hovered without rounding.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RevitAPIUI;
using ApplicationServices = Autodesk.Revit.ApplicationServices;

namespace Autodesk.Revit.UI
{
    /// <summary>
    /// UI objects keep shared state in UIHost (the active document, registered dockable panes, one
    /// UIDocument per document, the pick queue and a log), while ribbon tabs and panels go into the
    /// Autodesk.Windows component manager.
    /// </summary>
    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public enum Tab { AddIns = 0, Analyze = 1 }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application) { Application = application; }
        public UIApplication Application { get; }
        public View View => Application.ActiveUIDocument?.ActiveView;
    }

    public class UIApplication
    {
        public UIApplication(ApplicationServices.Application application) { Application = application; }
        public ApplicationServices.Application Application { get; }
        public UIDocument ActiveUIDocument => UIHost.ActiveDocument == null ? null : UIDocument.Of(UIHost.ActiveDocument);
        /// <summary>
        /// Always zero in this stub, whereas Revit returns the handle of its main window.
        /// </summary>
        public IntPtr MainWindowHandle => IntPtr.Zero;
        public AddInId ActiveAddInId { get; set; }

        public UIDocument OpenAndActivateDocument(string fileName)
        {
            UIHost.ActiveDocument = Application.OpenDocumentFile(fileName);
            return ActiveUIDocument;
        }

        public DockablePane GetDockablePane(DockablePaneId id)
        {
            if (!UIHost.Panes.TryGetValue(id.Guid, out DockablePane pane))
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The dockable pane has not been registered.");
            return pane;
        }
    }

    public class UIControlledApplication
    {
        const string AddInsTab = "Add-Ins";
        public UIControlledApplication(ApplicationServices.ControlledApplication controlledApplication, AddInId activeAddInId)
        {
            ControlledApplication = controlledApplication;
            ActiveAddInId = activeAddInId;
        }
        public ApplicationServices.ControlledApplication ControlledApplication { get; }
        public AddInId ActiveAddInId { get; }
        /// <summary>
        /// Also zero here; Revit gives the handle of its main window.
        /// </summary>
        public IntPtr MainWindowHandle => IntPtr.Zero;

        public void CreateRibbonTab(string tabName)
        {
            if (string.IsNullOrEmpty(tabName)) throw new Autodesk.Revit.Exceptions.ArgumentException("tabName is empty.");
            if (FindTab(tabName) != null) throw new Autodesk.Revit.Exceptions.ArgumentException("Tab " + tabName + " already exists.");
            AddTab(tabName);
        }

        public RibbonPanel CreateRibbonPanel(string panelName) => CreateRibbonPanel(AddInsTab, panelName, true);
        public RibbonPanel CreateRibbonPanel(Tab tab, string panelName) => CreateRibbonPanel(tab == Tab.AddIns ? AddInsTab : "Analyze", panelName, true);
        public RibbonPanel CreateRibbonPanel(string tabName, string panelName) => CreateRibbonPanel(tabName, panelName, false);

        // Revit's own tabs (Add-Ins, Analyze) are made on first use.
        RibbonPanel CreateRibbonPanel(string tabName, string panelName, bool builtIn)
        {
            Autodesk.Windows.RibbonTab tab = FindTab(tabName) ?? (builtIn ? AddTab(tabName) : null);
            if (tab == null) throw new Autodesk.Revit.Exceptions.ArgumentException("Tab " + tabName + " does not exist.");
            if (tab.Panels.Any(p => p.Source.Name == panelName)) throw new Autodesk.Revit.Exceptions.ArgumentException("Panel " + panelName + " already exists.");
            var native = new Autodesk.Windows.RibbonPanel();
            native.Source.Id = native.Source.Name = native.Source.Title = native.Source.AutomationName = panelName;
            tab.Panels.Add(native);
            return new RibbonPanel(native);
        }

        public List<RibbonPanel> GetRibbonPanels() => GetRibbonPanels(AddInsTab);
        public List<RibbonPanel> GetRibbonPanels(string tabName)
        {
            Autodesk.Windows.RibbonTab tab = FindTab(tabName) ?? throw new Autodesk.Revit.Exceptions.ArgumentException("Tab " + tabName + " does not exist.");
            return tab.Panels.Select(RibbonPanel.Of).Where(p => p != null).ToList();
        }

        public void RegisterDockablePane(DockablePaneId id, string title, IDockablePaneProvider provider)
        {
            if (UIHost.Panes.ContainsKey(id.Guid)) throw new Autodesk.Revit.Exceptions.ArgumentException("The dockable pane is already registered.");
            var data = new DockablePaneProviderData();
            provider.SetupDockablePane(data);
            UIHost.Panes[id.Guid] = new DockablePane(id, title, data);
        }

        static Autodesk.Windows.RibbonTab FindTab(string name) => Autodesk.Windows.ComponentManager.Ribbon.FindTab(name);
        static Autodesk.Windows.RibbonTab AddTab(string name)
        {
            var tab = new Autodesk.Windows.RibbonTab { Id = name, Name = name, Title = name };
            Autodesk.Windows.ComponentManager.Ribbon.Tabs.Add(tab);
            return tab;
        }
    }

    public class UIDocument
    {
        readonly Dictionary<int, UIView> views = new Dictionary<int, UIView>();
        public UIDocument(Document document) { Document = document; Selection = new Selection.Selection(this); }
        internal static UIDocument Of(Document doc)
        {
            if (!UIHost.UIDocuments.TryGetValue(doc, out UIDocument ui)) UIHost.UIDocuments[doc] = ui = new UIDocument(doc);
            return ui;
        }
        public Document Document { get; }
        public Selection.Selection Selection { get; }
        public UIApplication Application => new UIApplication(Document.Application);
        public View ActiveView { get => Document.ActiveView; set => Document.ActiveView = value; }

        public IList<UIView> GetOpenUIViews()
        {
            View v = ActiveView;
            if (v == null) return new List<UIView>();
            if (!views.TryGetValue(v.Id.IntegerValue, out UIView ui)) views[v.Id.IntegerValue] = ui = new UIView(v.Id);
            return new List<UIView> { ui };
        }

        public void ShowElements(ElementId elementId) => ShowElements(new List<ElementId> { elementId });
        public void ShowElements(Element element) => ShowElements(element.Id);
        public void ShowElements(ElementSet elements) => ShowElements(elements.Cast<Element>().Select(e => e.Id).ToList());
        /// <summary>
        /// Only writes the ids to the log and leaves the view as it was, where Revit zooms the view
        /// to show the elements.
        /// </summary>
        public void ShowElements(ICollection<ElementId> elementIds) => UIHost.Log("[ShowElements] " + string.Join(",", elementIds.Select(i => i.IntegerValue)));

        // Places one instance at each point at the head of the pick queue; no point there is Esc at once.
        public void PromptForFamilyInstancePlacement(FamilySymbol familySymbol)
        {
            if (UIHost.Picks.Count == 0 || !UIHost.Picks.Peek().IsPoint) throw new Autodesk.Revit.Exceptions.OperationCanceledException("The user aborted the pick operation.");
            using (var t = new Transaction(Document, "Place " + familySymbol.Name))
            {
                t.Start();
                if (!familySymbol.IsActive) familySymbol.Activate();
                while (UIHost.Picks.Count > 0 && UIHost.Picks.Peek().IsPoint)
                {
                    XYZ p = UIHost.Picks.Dequeue().Point;
                    UIHost.Log("[pick] place " + familySymbol.Name + " -> point " + p);
                    Document.Create.NewFamilyInstance(p, familySymbol, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                }
                t.Commit();
            }
        }
    }

    // The view's zoom region keeps the window's 1280x800 aspect ratio, as Revit fits a zoom rectangle into the window.
    public class UIView
    {
        const double Aspect = 1280.0 / 800.0;
        XYZ min = new XYZ(-32000 / 304.8, -20000 / 304.8, 0), max = new XYZ(32000 / 304.8, 20000 / 304.8, 0);
        public UIView(ElementId viewId) { ViewId = viewId; }
        public ElementId ViewId { get; }
        public IList<XYZ> GetZoomCorners() => new List<XYZ> { min, max };
        public Autodesk.Revit.DB.Rectangle GetWindowRectangle() => new Autodesk.Revit.DB.Rectangle(0, 0, 1280, 800);

        public void ZoomAndCenterRectangle(XYZ viewCorner1, XYZ viewCorner2)
        {
            XYZ c = (viewCorner1 + viewCorner2) / 2;
            double w = Math.Abs(viewCorner2.X - viewCorner1.X), h = Math.Abs(viewCorner2.Y - viewCorner1.Y);
            if (w < h * Aspect) w = h * Aspect; else h = w / Aspect;
            min = new XYZ(c.X - w / 2, c.Y - h / 2, Math.Min(viewCorner1.Z, viewCorner2.Z));
            max = new XYZ(c.X + w / 2, c.Y + h / 2, Math.Max(viewCorner1.Z, viewCorner2.Z));
        }
    }

    // The Revit 2013 name of the window rectangle; GetWindowRectangle's DB.Rectangle converts to it.
    public class Rectangle
    {
        public Rectangle(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public int Left { get; }
        public int Top { get; }
        public int Right { get; }
        public int Bottom { get; }
        public static implicit operator Rectangle(Autodesk.Revit.DB.Rectangle r) => new Rectangle(r.Left, r.Top, r.Right, r.Bottom);
    }
}
