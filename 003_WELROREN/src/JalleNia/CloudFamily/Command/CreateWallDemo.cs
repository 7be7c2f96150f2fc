/*
 * Duplicates a "Basic Wall" type, builds a 10 ft wall along X on the first level found using the
 * copy, and shows the new wall's id. All work runs in one manually managed transaction. Any
 * exception stores its message, rolls back and returns Failed. If no wall type's family name
 * matches, nothing is created, but the empty transaction is still committed.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Linq;
using System.Windows.Forms;

namespace JalleNia.CloudFamily.Command
{
    [Transaction(TransactionMode.Manual)]
    public class CreateWallDemo : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Autodesk.Revit.DB.Document doc = commandData.Application.ActiveUIDocument.Document;
            // Started before the try so that the catch block can always roll it back.
            Transaction transaction = new Transaction(doc, "tran");
            transaction.Start();
            try
            {
                //获取墙类型
                ElementClassFilter elementClassFilter = new ElementClassFilter(typeof(WallType));
                FilteredElementCollector filteredElementCollector = new FilteredElementCollector(doc);
                filteredElementCollector.WherePasses(elementClassFilter);
                WallType wallType = null;
                foreach (WallType walltype in filteredElementCollector)
                {
                    if (walltype.FamilyName.Contains("Basic Wall"))
                    {
                        wallType = walltype;
                        break;
                    }
                }
                //获取级别
                Level wallLeve = null;
                //Level
                ElementClassFilter elementClassFilter1 = new ElementClassFilter(typeof(Level));
                FilteredElementCollector filteredElementCollector1 = new FilteredElementCollector(doc);
                filteredElementCollector1 = filteredElementCollector1.WherePasses(elementClassFilter1);
                foreach (Level level in filteredElementCollector1)
                {
                    wallLeve = level;
                    break;
                }
                //定义新的 类型
                if (wallType != null)
                {
                    //复制一个 wallType
                    Autodesk.Revit.DB.ElementType newWallType = wallType.Duplicate(wallType.Name + "_copy_by_demo");
                    //定义墙的 高度
                    Parameter para = wallType.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM);
                    if (para != null && para.StorageType == StorageType.Double && !para.IsReadOnly)
                    {
                        para.Set(2.0);
                    }
                    // Height 10 ft, base offset 0, not flipped, not structural.
                    Autodesk.Revit.DB.Wall wall = Autodesk.Revit.DB.Wall.Create(doc, Line.CreateBound(new XYZ(0, 0, 0), new XYZ(10, 0, 0)), newWallType.Id, wallLeve.Id, 10, 0, false, false);
                    TaskDialog.Show("create wall", "new wall created id: " + wall.Id);
                }
                transaction.Commit();
            }
            catch (Exception ex)
            {
                // message is the ref parameter Revit shows to the user when Failed is returned.
                message = ex.Message;
                transaction.RollBack();
                return Autodesk.Revit.UI.Result.Failed;
            }
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
