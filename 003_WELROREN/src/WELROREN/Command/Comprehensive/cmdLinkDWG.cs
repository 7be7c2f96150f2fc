// Start for LJLogic/LinkDWGToRevit, which nothing in the first commit runs: a command like
// its neighbour cmdLinkRevit (behind the same licence check), with a manifest entry.
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using WELROREN.Command.LJLogic;

namespace WELROREN.Command.Comprehensive
{
    /// <summary>
    /// 链接CAD文件: links one chosen DWG into the active view.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class cmdLinkDWG : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            if (!JalleNia.CloudFamily.Command.CheckingUser.CheckUser())
            {
                MessageBox.Show("没有使用权限");
                return Result.Failed;
            }
            Document doc = commandData.Application.ActiveUIDocument.Document;
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "CAD file(*.dwg)|*.dwg";
            if (openFileDialog.ShowDialog() != DialogResult.OK)
            {
                return Result.Cancelled;
            }
            return new LinkDWGToRevit(doc, openFileDialog.FileName).DoWork() ? Result.Succeeded : Result.Failed;
        }
    }
}
