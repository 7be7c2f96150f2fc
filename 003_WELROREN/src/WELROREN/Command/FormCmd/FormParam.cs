// The cloud family's details (FormMyProject opens it on a double-clicked family); the first commit
// calls it but ships no file, so it is written from that caller: the family record the list item
// carries (name, category, uploader, Revit version, parameters, introduction) in a property list.
using System.Windows.Forms;
using Autodesk.Revit.UI;
using JalleNia.CloudFamily.DataModel;
using Form = System.Windows.Forms.Form;

namespace JalleNia.CloudFamily.Command.Preview
{
    public class FormParam : Form
    {
        public FormParam(ListViewItem item, string familyDir, UIApplication uiApp, ProjectInfos projectInfos)
        {
            Text = item.Text;
            ClientSize = new System.Drawing.Size(360, 400);
            Controls.Add(new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = item.Tag, HelpVisible = false, ToolbarVisible = false });
        }
    }
}
