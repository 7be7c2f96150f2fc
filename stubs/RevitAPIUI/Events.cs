// Stands in for Autodesk.Revit.UI.Events: the ribbon combo box's event arguments.
using System;

namespace Autodesk.Revit.UI.Events
{
    public class ComboBoxCurrentChangedEventArgs : EventArgs
    {
        public ComboBoxCurrentChangedEventArgs(ComboBoxMember oldValue, ComboBoxMember newValue) { OldValue = oldValue; NewValue = newValue; }
        public ComboBoxMember OldValue { get; }
        public ComboBoxMember NewValue { get; }
    }

    public class ComboBoxDropDownClosedEventArgs : EventArgs { }
}
