/*
 * Exports every element instance of the active document that carries a ShapeFileName value,
 * writing one OBJ file per distinct value. Execute groups elements with
 * ExportOBJUtil.GetOBJElementDic, derives a folder from the document's path and name, and creates
 * it. It then writes each group's faces as triangles in the same vertex layout ExportObj uses. Any
 * exception is shown in a message box and rethrown, so Succeeded is returned only when every file
 * was written.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using JalleNia.CloudFamily.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace WELROREN.Test
{
    /// <summary>
    /// Manual transaction mode is declared, but the command only reads the model and writes to
    /// disk, so no transaction is opened.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    [Journaling(JournalingMode.NoCommandData)]

    class ObjExportCommand : IExternalCommand
    {
        private delegate void MyDelegate();

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                #region 获取当前应用程序  Autodesk.Revit.ApplicationServices.Application
                Autodesk.Revit.ApplicationServices.Application app = commandData.Application.Application;
                #endregion 获取当前应用程序

                #region 获UIdoc
                UIDocument uiDoc = commandData.Application.ActiveUIDocument;

                Document doc = uiDoc.Document;
                #endregion 获取UIdoc

                #region 批量导出模型

       
                var settings = new FilteredElementCollector(doc).WhereElementIsNotElementType().ToList();
               

                Dictionary<string, List<Element>> OBJElementDic = ExportOBJUtil.GetOBJElementDic(settings);
                //文件路径
                string docPath = ExportOBJUtil.GetDocModelName(doc);
                // GetDirectoryName and GetDocModelName both rely on doc.PathName, so the document
                // must be saved. For C:\Models\Tower.rvt, output goes to
                // C:\Models\Shapefile\Tower.
                string folderPath = Path.GetDirectoryName(doc.PathName);
                ExportOBJUtil.CreateOBJFloder(folderPath, docPath);
                /////////////////创建物理模型///////////////////////////
                double dataGridViewCount = 0;
                double db_count = OBJElementDic.Count;


                foreach (var item in OBJElementDic)
                {
                    // The file is named after the group key: key Door01 gives
                    // ...\Shapefile\Tower\Door01.obj. An existing file of that name is replaced.
                    string ObjName = (folderPath + "\\" + "Shapefile" + "\\" + docPath + "\\" + item.Key + ".obj");
                    if (File.Exists(ObjName))
                    {
                        File.Delete(ObjName);
                    }
                    FileStream fs = new FileStream(ObjName, FileMode.CreateNew);
                    StreamWriter stw = new StreamWriter(fs);
                    string objectId = "o " + item.Key;
                    stw.WriteLine(objectId);

                    // vCount restarts at zero for each file because OBJ face indices are 1-based
                    // and count from the start of the file. All elements of a group share one
                    // counter and one o line.
                    int vCount = 0;
                    double processBarCount = 0;
                    double processBarNum = item.Value.Count;
                    foreach (var element in item.Value)
                    {
                        List<Face> faceList = ExportOBJUtil.GetModelFace(element, app);
                        foreach (var face in faceList)
                        {
                            Mesh mesh = face.Triangulate();
                            if (null == mesh)
                            {
                                continue;
                            }
                            else
                            {
                                for (int j = 0; j < mesh.NumTriangles; j++)
                                {
                                    string tri = "f ";
                                    MeshTriangle mt = mesh.get_Triangle(j);
                                    for (int k = 0; k < 3; k++)
                                    {
                                        XYZ v = mt.get_Vertex(k);
                                        string tmp = string.Format("v {0} {1} {2}",
                  -Math.Round(v.X, 2), Math.Round(v.Z, 2), Math.Round(v.Y, 2));
                                        stw.WriteLine(tmp);
                                        vCount++;
                                        tri += vCount + " ";
                                    }
                                    tri = tri.Substring(0, tri.Length - 1);
                                    stw.WriteLine(tri);
                                }
                            }
                        }
                        // Flushing after each element pushes that element's lines to disk before
                        // the next element's geometry is read.
                        stw.Flush();
                    }
                    stw.Close();
                }
                #endregion 批量导出模型
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
                throw;
            }
            return Result.Succeeded;
        }
    }

}
