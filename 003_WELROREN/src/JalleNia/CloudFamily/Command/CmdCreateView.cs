/*
 * Finds the level whose name matches the literal, or creates a new level when none matches. It
 * then creates one plan view on that level for each view family type in the document whose family
 * is floor plan or structural plan. Level creation and each view creation run in their own
 * committed transactions, so the level exists before any view refers to its id.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace JalleNia.CloudFamily.Command
{
    [Transaction(TransactionMode.Manual)]
    public class CmdCreateView : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Autodesk.Revit.UI.UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document doc = uidoc.Document;


            List<Autodesk.Revit.DB.Level>levels=new FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.Level)).Cast<Level>().ToList();
            Level level = null;
            foreach (Autodesk.Revit.DB.Level level2 in new FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.Level)))
            {
                if (level2.Name == "标高 1")
                {
                    level = level2;
                    break;
                }
            }
            if (level == null)
            {
                //没找到，新建
                using (Transaction t = new Transaction(doc))
                {
                    t.Start("挖掘时候异常");
                    // Revit stores lengths in decimal feet, so the 10000 mm elevation becomes
                    // about 32.81 feet (10000 / 304.8) before it is passed to Level.Create.
                    double elevationFeet = UnitUtils.Convert(10000, DisplayUnitType.DUT_MILLIMETERS, DisplayUnitType.DUT_DECIMAL_FEET);
                    level = Level.Create(doc, elevationFeet);
                    t.Commit();
                }


            }
            //获取视图类型构建View
            ElementClassFilter filter = new ElementClassFilter(typeof(ViewFamilyType));
            FilteredElementCollector filteredElements = new FilteredElementCollector(doc);
            filteredElements = filteredElements.WherePasses(filter);
            using (Transaction item = new Transaction(doc))
            {
                foreach (Autodesk.Revit.DB.ViewFamilyType item2 in filteredElements.ToList())
                {
                    // Other view families, such as ceiling plans or sections, are skipped. If two
                    // types match, two separate views are created on the same level.
                    if (item2.ViewFamily == ViewFamily.StructuralPlan || item2.ViewFamily == ViewFamily.FloorPlan)
                    {
                        // The same Transaction object is started and committed once for each
                        // matching type, so each new view is its own undo step.
                        item.Start("视图创建： " + item2.ViewFamily);
                        Autodesk.Revit.DB.ViewPlan plan = Autodesk.Revit.DB.ViewPlan.Create(doc, item2.Id, level.Id);
                        item.Commit();
                    }
                }
            }
            return Result.Succeeded;

        }
    }
}
