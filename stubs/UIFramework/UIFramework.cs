// Stands in for UIFramework.dll: RevitRibbonControl hands out the one ribbon of AdWindows' ComponentManager;
// QuickAccessToolBarService's undo/redo calls the handler the host installs (no handler: nothing happens).
using System;

namespace UIFramework
{
    public static class RevitRibbonControl
    {
        public static Autodesk.Windows.RibbonControl RibbonControl => Autodesk.Windows.ComponentManager.Ribbon;
    }
}

namespace UIFrameworkServices
{
    public static class QuickAccessToolBarService
    {
        public static Action<bool, int> UndoRedoHandler { get; set; }
        public static void performMultipleUndoRedoOperations(bool isUndo, int count) => UndoRedoHandler?.Invoke(isUndo, count);
    }
}
