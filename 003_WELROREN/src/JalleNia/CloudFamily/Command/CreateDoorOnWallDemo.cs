/*
 * Builds a 10 ft straight wall along X on the first level found. If the document has any door
 * type, it also inserts one door at the wall's midpoint, hosted by that wall. The wall type is the
 * first whose family name contains "Basic Wall", or otherwise the first wall type of any kind. The
 * wall and the door are created in one transaction, so they form a single undo step.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using System;
using System.Linq;

namespace JalleNia.CloudFamily.Command
{
    [Transaction(TransactionMode.Manual)]
    public class CreateDoorOnWallDemo : IExternalCommand
    {
        public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {

            Autodesk.Revit.DB.Document doc = commandData.Application.ActiveUIDocument.Document;

            //获取墙类型
            ElementClassFilter elementClassFilter = new ElementClassFilter(typeof(WallType));
            FilteredElementCollector filteredElementCollector = new FilteredElementCollector(doc);
            filteredElementCollector.WherePasses(elementClassFilter);
            WallType wallType = null;
            foreach (WallType walltype in filteredElementCollector)
            {
                // Substring match on the family name, not the type name, so any type of that
                // family qualifies.
                if (walltype.FamilyName.Contains("Basic Wall"))
                {
                    wallType = walltype;
                    break;
                }
            }
            // Fallback when no family name matches: reuse the same collector and take its first
            // wall type.
            if (wallType == null && filteredElementCollector.Count() > 0)
            {
                wallType = filteredElementCollector.FirstOrDefault() as WallType;
            }
            //获取级别
            Level wallLeve = null;
            //Level
            ElementClassFilter elementClassFilter1 = new ElementClassFilter(typeof(Level));
            FilteredElementCollector filteredElementCollector1 = new FilteredElementCollector(doc);
            filteredElementCollector1 = filteredElementCollector1.WherePasses(elementClassFilter1);
            // No ordering is applied, so "first" is whatever order the collector yields.
            foreach (Level level in filteredElementCollector1)
            {
                wallLeve = level;
                break;
            }

            //获取门族
            FamilySymbol door = null;
            FilteredElementCollector filteredElementCollector2 = new FilteredElementCollector(doc);
            // Restricting to FamilySymbol leaves out placed door instances, so only door types
            // remain.
            filteredElementCollector2 = filteredElementCollector2.OfCategory(BuiltInCategory.OST_Doors).OfClass(typeof(FamilySymbol));
            foreach (FamilySymbol element in filteredElementCollector2)
            {
                door = element;
                break;
            }
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("构建墙体");
                // Arguments: height 10 ft, base offset 0, not flipped, not structural.
                Autodesk.Revit.DB.Wall wall = Autodesk.Revit.DB.Wall.Create(doc, Line.CreateBound(new XYZ(0, 0, 0), new XYZ(10, 0, 0)), wallType.Id, wallLeve.Id, 10, 0, false, false);
                if (door != null)
                {
                    if (!(door.IsActive))
                    {
                        //这一步一定要执行，不然doc.Create.NewFamilyInstance,doc.Create.NewFamilyInstance等都不起作用
                        door.Activate();
                    }
                    //其他类型请以参数查询。点击方法（Create.NewFamilyInstance）
                    FamilyInstance familyInstance = doc.Create.NewFamilyInstance(new XYZ(5, 0, 0), door, wall, wallLeve, StructuralType.NonStructural);
                }
                transaction.Commit();
            }
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
