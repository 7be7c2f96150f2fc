/*
 * Creates a sheet from the first title block type found and places the first view found onto it.
 * Sheet creation and viewport placement run in two separate transactions, each rolled back if it
 * throws. The command returns Failed when no sheet was created or no view exists.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;

namespace JalleNia.CloudFamily.Command
{
    /// <summary>
    /// 视图，图纸创建示例
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class CreateViewSheetDemo : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document doc = uidoc.Document;
            var collector = new FilteredElementCollector(doc);
            //随机获取一个图纸族
            collector = collector.OfCategory(BuiltInCategory.OST_TitleBlocks).OfClass(typeof(FamilySymbol));
            // FirstElement returns null when the document has no title block types, so vs stays
            // null and the command returns Failed.
            FamilySymbol titleBlock = collector.FirstElement() as FamilySymbol;
            ViewSheet vs = null;
            //创建图纸
            if (titleBlock != null)
            {
                using (Transaction transaction = new Transaction(doc))
                {
                    transaction.Start("创建图纸");
                    try
                    {
                        vs = ViewSheet.Create(doc, titleBlock.Id);
                        if (vs == null)
                        {
                            // Throwing here sends control to the catch block, which rolls the
                            // sheet transaction back.
                            throw new Exception("新建图纸为null，出现错误，放弃当前操作。");

                        }
                        transaction.Commit();
                    }
                    catch (Exception)
                    {
                        transaction.RollBack();
                    }
                }
            }

            //查找可用的视图
            var viewCollector = new FilteredElementCollector(doc);
            viewCollector.OfClass(typeof(View)).OfCategory(BuiltInCategory.OST_Views);
            View view = viewCollector.FirstElement() as View;

            // IsValidObject guards against a sheet reference that no longer points to a live
            // element.
            if (vs == null || !vs.IsValidObject || view == null)
            {
                return Result.Failed;
            }

            //图纸上定位置创建视图控件
            UV point = new UV((vs.Outline.Max.U - vs.Outline.Min.U) / 2, (vs.Outline.Max.V - vs.Outline.Min.V) / 2);
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("创建视图到图纸");
                try
                {
                    // Any exception here rolls the viewport transaction back, yet the command
                    // still returns Succeeded.
                    Viewport vp = Viewport.Create(doc, vs.Id, view.Id, new XYZ(point.U, point.V, 0));
                    transaction.Commit();
                }
                catch
                {
                    transaction.RollBack();
                }
            }


            return Result.Succeeded;
        }
    }
}
