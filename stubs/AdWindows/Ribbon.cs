// Stands in for AdWindows.dll (Autodesk.Windows ribbon): the ribbon as plain objects, no WPF control behind it.
// Simplified: tabs, panels and items are data only; nothing is drawn. Revit.UI's ribbon calls mirror into ComponentManager.Ribbon.
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Autodesk.Windows
{
    public static class ComponentManager
    {
        public static RibbonControl Ribbon { get; } = new RibbonControl();
        /// <summary>
        /// Nothing in this stub raises ItemExecuted, so its handlers never run; AdWindows raises it
        /// whenever a ribbon item is executed.
        /// </summary>
        public static event EventHandler<Autodesk.Internal.Windows.RibbonItemExecutedEventArgs> ItemExecuted;
    }

    public class RibbonControl
    {
        public RibbonTabCollection Tabs { get; } = new RibbonTabCollection();
        public RibbonTab FindTab(string id) => Tabs.FirstOrDefault(t => t.Id == id);
    }

    public class RibbonTabCollection : Collection<RibbonTab> { }

    public class RibbonTab
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public bool IsEnabled { get; set; } = true;
        public bool IsVisible { get; set; } = true;
        public Collection<RibbonPanel> Panels { get; } = new Collection<RibbonPanel>();
        public RibbonPanel FindPanel(string id) => Panels.FirstOrDefault(p => p.Source.Id == id || p.Source.Name == id);
    }

    public class RibbonPanel
    {
        public RibbonPanelSource Source { get; set; } = new RibbonPanelSource();
        public bool IsEnabled { get; set; } = true;
        public bool IsVisible { get; set; } = true;
    }

    public class RibbonPanelSource
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public string AutomationName { get; set; }
        public Collection<RibbonItem> Items { get; } = new Collection<RibbonItem>();
    }

    public class RibbonItem
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Text { get; set; }
        public string AutomationName { get; set; }
        public string Description { get; set; }
        public object ToolTip { get; set; }
        public object Tag { get; set; }
        public bool IsEnabled { get; set; } = true;
        public bool IsVisible { get; set; } = true;
    }

    public class RibbonButton : RibbonItem { }
    public class RibbonSeparator : RibbonItem { }

    public class RibbonListButton : RibbonButton
    {
        public Collection<RibbonItem> Items { get; } = new Collection<RibbonItem>();
    }

    public class RibbonSplitButton : RibbonListButton { }

    public class RibbonCombo : RibbonItem
    {
        public Collection<object> Items { get; } = new Collection<object>();
        public object Current { get; set; }
    }

    // ExpandedImage is a WPF ImageSource in AdWindows; kept as object so the stand-in loads under Mono without WPF.
    public class RibbonToolTip
    {
        public string Title { get; set; }
        public object Content { get; set; }
        public object ExpandedContent { get; set; }
        public Uri ExpandedVideo { get; set; }
        public object ExpandedImage { get; set; }
    }
}

namespace Autodesk.Internal.Windows
{
    public class RibbonItemExecutedEventArgs : EventArgs
    {
        public RibbonItemExecutedEventArgs(Autodesk.Windows.RibbonItem item) { Item = item; }
        public Autodesk.Windows.RibbonItem Item { get; }
    }
}

namespace Autodesk.Internal.InfoCenter
{
    public class ResultItem
    {
        public string Title { get; set; }
        public string Category { get; set; }
        public Uri Uri { get; set; }
    }
}
