// Stands in for Autodesk.Revit.UI.TaskDialog: nothing is shown; the text is printed to the host's log and the dialog
// answers its default button (DefaultButton, else the first command link, else the first common button, else Close).
using System.Collections.Generic;
using System.Linq;
using RevitAPIUI;

namespace Autodesk.Revit.UI
{
    public enum TaskDialogResult { None = 0, Ok = 1, Cancel = 2, Retry = 4, Yes = 6, No = 7, Close = 8, CommandLink1 = 1001, CommandLink2 = 1002, CommandLink3 = 1003, CommandLink4 = 1004 }

    [System.Flags]
    public enum TaskDialogCommonButtons { None = 0, Ok = 1, Yes = 2, No = 4, Cancel = 8, Retry = 16, Close = 32 }

    public enum TaskDialogCommandLinkId { CommandLink1 = 1001, CommandLink2 = 1002, CommandLink3 = 1003, CommandLink4 = 1004 }

    public class TaskDialog
    {
        readonly List<TaskDialogCommandLinkId> links = new List<TaskDialogCommandLinkId>();
        public TaskDialog(string title) { Title = title; }
        public string Title { get; set; }
        public string MainInstruction { get; set; }
        public string MainContent { get; set; }
        public string ExpandedContent { get; set; }
        public string FooterText { get; set; }
        public TaskDialogCommonButtons CommonButtons { get; set; }
        public TaskDialogResult DefaultButton { get; set; }

        public void AddCommandLink(TaskDialogCommandLinkId id, string mainInstruction) => links.Add(id);
        public void AddCommandLink(TaskDialogCommandLinkId id, string mainInstruction, string supportingText) => links.Add(id);

        public TaskDialogResult Show()
        {
            string text = "[TaskDialog] " + Title + ": " + string.Join(" ", new[] { MainInstruction, MainContent }.Where(s => !string.IsNullOrEmpty(s)));
            UIHost.TaskDialogs.Add(text);
            UIHost.Log(text);
            if (DefaultButton != TaskDialogResult.None) return DefaultButton;
            if (links.Count > 0) return (TaskDialogResult)links[0];
            foreach (var (b, r) in new[] { (TaskDialogCommonButtons.Ok, TaskDialogResult.Ok), (TaskDialogCommonButtons.Yes, TaskDialogResult.Yes), (TaskDialogCommonButtons.No, TaskDialogResult.No), (TaskDialogCommonButtons.Cancel, TaskDialogResult.Cancel), (TaskDialogCommonButtons.Retry, TaskDialogResult.Retry), (TaskDialogCommonButtons.Close, TaskDialogResult.Close) })
                if (CommonButtons.HasFlag(b)) return r;
            return TaskDialogResult.Close;
        }

        public static TaskDialogResult Show(string title, string mainInstruction) => new TaskDialog(title) { MainInstruction = mainInstruction }.Show();
        public static TaskDialogResult Show(string title, string mainInstruction, TaskDialogCommonButtons buttons) => new TaskDialog(title) { MainInstruction = mainInstruction, CommonButtons = buttons }.Show();
    }
}
