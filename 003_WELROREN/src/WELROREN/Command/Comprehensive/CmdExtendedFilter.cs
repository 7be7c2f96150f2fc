/*
 * Revit command that gates on the user check and the usage registration. It then clears the
 * current selection, lets the user draw a rectangle to pick elements, and hands the picked list to
 * FilterManager.ExtendedFilter. Any exception in that sequence is caught and reported as Failed,
 * and this includes the one Revit raises when the user cancels the pick.
 */
namespace WELROREN.Command.Comprehensive
{
    using Autodesk.Revit.Attributes;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using Autodesk.Revit.UI.Selection;
    using WELROREN.ExtendedFilter;
    using JalleNia.CloudFamily.Command;
    using JalleNia.Until;
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    [Transaction(TransactionMode.Manual)]
    public class CmdExtendedFilter : IExternalCommand
    {
        public Autodesk.Revit.UI.Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elems)
        {
            if (!CheckingUser.CheckUser())
            {
                MessageBox.Show("您没有插件的使用权限，请联系管理员！欢迎您 ");
                return Autodesk.Revit.UI.Result.Failed;
            }
            if (!UrlManage.SetUserUsedId(0x1d))
            {
                MessageBox.Show("加载过期，请重启插件！");
                return Autodesk.Revit.UI.Result.Failed;
            }
            try
            {
                UIApplication application = cmdData.Application;
                Selection selection = application.ActiveUIDocument.Selection;
                selection.SetElementIds(new List<ElementId>());
                IList<Element> elements = new List<Element>();
                // Blocks until the user finishes or cancels the rectangle, and the list returned
                // here is what reaches the filter.
                elements = selection.PickElementsByRectangle("请框选您要过滤的管线 ");
                new FilterManager(cmdData).ExtendedFilter(elements);
                return Autodesk.Revit.UI.Result.Succeeded;
            }
            catch (Exception)
            {
                // The exception is dropped without setting the message, so Revit shows no error
                // text of its own.
                return Autodesk.Revit.UI.Result.Failed;
            }
        }

        public CmdExtendedFilter()
        {
        }
    }
}
