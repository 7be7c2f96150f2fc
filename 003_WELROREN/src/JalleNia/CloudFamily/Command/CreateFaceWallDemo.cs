/*
 * Creates a sloped face-based wall on a plane through the origin, using the first wall type in the
 * document. The sketch plane and the wall share one transaction. If FaceWall.Create throws, the
 * message is shown and the transaction is disposed without a commit, which also undoes the sketch
 * plane. The command returns Succeeded on every path.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;

namespace JalleNia.CloudFamily.Command
{
    [Transaction(TransactionMode.Manual)]
    public class CreateFaceWallDemo : IExternalCommand
    {
        public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            Autodesk.Revit.DB.Document doc = commandData.Application.ActiveUIDocument.Document;

            //定义草图上一个面
            XYZ xyz = new XYZ(-1, 0, 1).Normalize();
            Plane plane = new Plane(xyz, new XYZ(0, 0, 0));
            //获取墙类型
            ElementClassFilter elementClassFilter = new ElementClassFilter(typeof(WallType));
            FilteredElementCollector filteredElementCollector = new FilteredElementCollector(doc);
            filteredElementCollector.WherePasses(elementClassFilter);
            WallType wallType = null;
            foreach (WallType walltype in filteredElementCollector)
            {
                wallType = walltype;
                break;
            }
            if (wallType != null)
            {
                using (Transaction transaction = new Transaction(doc))
                {
                    transaction.Start("创建斜墙体");
                    SketchPlane sketchPlane = SketchPlane.Create(doc, plane);
                    try
                    {
                        // The wall is built on the new sketch plane's reference, with its core
                        // exterior line on that face.
                        FaceWall faceWall = FaceWall.Create(doc, wallType.Id, WallLocationLine.CoreExterior, sketchPlane.GetPlaneReference());
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        TaskDialog.Show("create wall", ex.Message);
                    }
                }
            }
            return Autodesk.Revit.UI.Result.Succeeded;
        }

    }
}
