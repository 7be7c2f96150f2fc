// Stands in for Autodesk.Revit.UI's external events and dockable panes. Raise queues the event; the host runs the
// handlers of raised events (UIHost.RunRaisedEvents) after a command, as Revit does when it idles. A pane is its
// provider's data and a shown flag; nothing is drawn.
using System;
using System.Windows;
using RevitAPIUI;

namespace Autodesk.Revit.UI
{
    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);
        string GetName();
    }

    public enum ExternalEventRequest { Accepted, Pending, Denied, TimedOut }

    public class ExternalEvent : IDisposable
    {
        ExternalEvent(IExternalEventHandler handler) { Handler = handler; }
        internal IExternalEventHandler Handler { get; }
        public bool IsPending { get; internal set; }
        bool disposed;

        public static ExternalEvent Create(IExternalEventHandler handler) => new ExternalEvent(handler ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException("handler"));

        public ExternalEventRequest Raise()
        {
            if (disposed) return ExternalEventRequest.Denied;
            if (IsPending) return ExternalEventRequest.Pending;
            IsPending = true;
            UIHost.RaisedEvents.Add(this);
            return ExternalEventRequest.Accepted;
        }

        public void Dispose()
        {
            disposed = true;
            IsPending = false;
            UIHost.RaisedEvents.Remove(this);
        }
    }

    public class DockablePaneId
    {
        public DockablePaneId(Guid value) { Guid = value; }
        public Guid Guid { get; }
    }

    public enum DockPosition { Top = 0, Left = 1, Right = 2, Bottom = 3, Tabbed = 4, Floating = 5 }

    public class DockablePaneState
    {
        public DockPosition DockPosition { get; set; } = DockPosition.Tabbed;
    }

    public interface IDockablePaneProvider
    {
        void SetupDockablePane(DockablePaneProviderData data);
    }

    // FrameworkElement is a WPF element in Revit; it is stored untyped so the class loads under Mono.
    public class DockablePaneProviderData
    {
        object element;
        public FrameworkElement FrameworkElement { get => (FrameworkElement)element; set => element = value; }
        public DockablePaneState InitialState { get; set; }
        public bool VisibleByDefault { get; set; } = true;
    }

    public class DockablePane
    {
        readonly string title;
        internal DockablePane(DockablePaneId id, string title, DockablePaneProviderData data) { Id = id; this.title = title; shown = data.VisibleByDefault; }
        bool shown;
        public DockablePaneId Id { get; }
        public bool IsShown() => shown;
        public void Show() { shown = true; UIHost.Log("[DockablePane] show " + title); }
    }
}
