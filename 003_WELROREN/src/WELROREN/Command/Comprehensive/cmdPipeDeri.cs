// Start for LJLogic/LogicPipeDeri (with FormPipeDeriDraw and DrawPipeFromExistJig), which nothing in
// the first commit runs: a command like its neighbours (behind the same licence check), with a manifest entry.
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using WELROREN.Command.LJLogic;

namespace WELROREN.Command.Comprehensive
{
    /// <summary>
    /// 管道横向生成支线: draws branch pipes off picked parallel pipes.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class cmdPipeDeri : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            if (!JalleNia.CloudFamily.Command.CheckingUser.CheckUser())
            {
                System.Windows.Forms.MessageBox.Show("没有使用权限");
                return Result.Failed;
            }
            // The new pipes and their joins are made in one transaction, as the neighbouring commands do.
            Transaction tran = new Transaction(commandData.Application.ActiveUIDocument.Document, "管道横向生成支线");
            tran.Start();
            new LogicPipeDeri(commandData.Application).Excute();
            tran.Commit();
            return Result.Succeeded;
        }
    }
}
