/*
 * Colours structural framing according to settings chosen in a dialog. After the two user checks
 * pass, it gathers every element in the Structural Framing category and shows the BeamAnalysis
 * form. On OK, it hands the form's dicColor map and those elements to LogicBeamHeight.Excute.
 */
using System.Collections.Generic;
using System.Linq;
using WELROREN.Common;
using WELROREN.Units;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Application = Autodesk.Revit.ApplicationServices.Application;
using twinsize = System.Drawing;
using WELROREN.Command.LJLogic;
using System.Windows.Forms;
using WELROREN.Command.FormCmd;
using JalleNia.CloudFamily.Command;
using JalleNia.Until;

namespace WELROREN.Command.Comprehensive
{
    /// <summary>
    /// 梁高度分析
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class BeamHeightAnalysis : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // Both checks run before the document is touched; a false result from either shows a
            // message and ends the command as Failed.
            if (!CheckingUser.CheckUser())
            {
                MessageBox.Show("没有使用权限");
                return Result.Failed;
            }
            if (!UrlManage.SetUserUsedId(35))
            {
                MessageBox.Show("错误提示3366");
                return Result.Failed;

            }

            UIApplication uiApp = commandData.Application;
            UIDocument uiDoc = uiApp.ActiveUIDocument;
            Document doc = uiDoc.Document;
            //框架结构 EC_Beam  EC_ConcreteBeam EC_SteelBeam
            ElementCategoryFilter filterBeam = new ElementCategoryFilter(BuiltInCategory.OST_StructuralFraming);
            FilteredElementCollector el = new FilteredElementCollector(doc);
            // The elements are gathered before the dialog opens, so the list reflects the model as
            // it was when the command started.
            List<Element> eles = el.WherePasses(filterBeam).ToElements().ToList();
            LogicBeamHeight logic = new LogicBeamHeight(uiApp);
            BeamAnalysis form = new BeamAnalysis();
            // Closing the form with anything but OK still returns Succeeded, and the model is left
            // unchanged.
            if (form.ShowDialog() == DialogResult.OK)
            {
                logic.Excute(form.dicColor, eles);
            }

            return Result.Succeeded;

        }
    }
}
