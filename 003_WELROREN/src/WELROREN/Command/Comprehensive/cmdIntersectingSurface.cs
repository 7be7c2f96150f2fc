// Start for FormIntersectingSurface, which nothing in the first commit opens: a command like
// its neighbours (behind the same licence check), with a manifest entry.
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using JalleNia.CloudFamily.Utils;
using WELROREN.Command.FormCmd;

namespace WELROREN.Command.Comprehensive
{
    /// <summary>
    /// 管线穿越截面: sketches the pipes, ducts and cable trays through an opening as wide as two
    /// picked points and as high as the storey.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class cmdIntersectingSurface : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            if (!JalleNia.CloudFamily.Command.CheckingUser.CheckUser())
            {
                System.Windows.Forms.MessageBox.Show("没有使用权限");
                return Result.Failed;
            }
            UIDocument uiDoc = commandData.Application.ActiveUIDocument;
            Document doc = uiDoc.Document;
            XYZ first = uiDoc.Selection.PickPoint("选择洞口起点");
            XYZ second = uiDoc.Selection.PickPoint("选择洞口终点");
            double elevation = RevitToolsHelp.GetCurrentdElevation(doc);
            double height = RevitToolsHelp.GetUpLevelByElevation(doc, elevation).Elevation - elevation;
            using (FormIntersectingSurface form = new FormIntersectingSurface(doc, height * 304.8, first.DistanceTo(second) * 304.8))
            {
                return form.ShowDialog() == System.Windows.Forms.DialogResult.OK ? Result.Succeeded : Result.Cancelled;
            }
        }
    }
}
