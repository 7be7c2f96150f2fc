// Stands in for Autodesk.Revit.UI.TaskDialog, as the code calls it (TaskDialog.Show(title, mainInstruction)): nothing is
// shown; the text is printed to the host's log and the dialog answers its one button, Close.
using RevitAPIUI;

namespace Autodesk.Revit.UI
{
    public enum TaskDialogResult { None = 0, Ok = 1, Cancel = 2, Retry = 4, Yes = 6, No = 7, Close = 8, CommandLink1 = 1001, CommandLink2 = 1002, CommandLink3 = 1003, CommandLink4 = 1004 }

    public class TaskDialog
    {
        public static TaskDialogResult Show(string title, string mainInstruction)
        {
            string text = "[TaskDialog] " + title + ": " + mainInstruction;
            UIHost.TaskDialogs.Add(text);
            UIHost.Log(text);
            return TaskDialogResult.Close;
        }
    }
}
