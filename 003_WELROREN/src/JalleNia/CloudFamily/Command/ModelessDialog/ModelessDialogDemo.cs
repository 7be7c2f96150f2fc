using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows.Forms;

namespace JalleNia.CloudFamily.Command.ModelessDialog
{
    /// <summary>
    /// 无模式对话框：按钮请求外部事件画墙
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class ModelessDialogDemo : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // A modeless form may not change the model itself: its button raises the event, and Revit runs the
            // RequestHandler when it next idles.
            ExternalEvent exEvent = ExternalEvent.Create(new RequestHandler());
            Button button = new Button { Text = "画墙", Dock = DockStyle.Fill };
            button.Click += (sender, e) => exEvent.Raise();
            Form form = new Form { Text = "无模式对话框" };
            form.Controls.Add(button);
            form.FormClosed += (sender, e) => exEvent.Dispose();
            form.Show();
            return Result.Succeeded;
        }
    }
}
