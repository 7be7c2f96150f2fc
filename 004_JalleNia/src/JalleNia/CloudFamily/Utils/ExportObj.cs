/*
 * Writes the planar and cylindrical faces of one element to a Wavefront OBJ file as unshared
 * triangles. The constructor captures the Revit application, the active UI document and its
 * document from the command data. OutObj then passes that application to
 * ExportOBJUtil.GetModelFace and names the OBJ object after the document's active view.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;

namespace JalleNia.CloudFamily.Utils
{
    public class ExportObj
    {
        private Autodesk.Revit.ApplicationServices.Application app;
        //活动UI
        private UIDocument uiDoc;
        //当前文档
        private Document doc;
        #region ExportObj 构造
        public ExportObj(ExternalCommandData commandData)
        {
            #region 获取当前应用程序  Autodesk.Revit.ApplicationServices.Application
            app = commandData.Application.Application;
            #endregion 获取当前应用程序

            #region 获取活动UI
            uiDoc = commandData.Application.ActiveUIDocument;
            #endregion 获取活动UI

            #region  获取当前文档
            doc = uiDoc.Document;
            #endregion 获取当前文档
        }
        #endregion ExportObj 构造
        #region OutObj
        /// <summary>
        /// 外部导出Obj
        /// </summary>
        /// <param name="folderPath"></param>
        /// <param name="elem"></param>
        public void OutObj(string folderPath, Element elem)
        {
            // The folderPath argument is used as the full output file path. Any existing file
            // there is deleted first so that FileMode.CreateNew does not fail.
            if (System.IO.File.Exists(folderPath))
            {
                System.IO.File.Delete(folderPath);
            }
            int vCount = 0;
            System.IO.FileStream fs
          = new System.IO.FileStream(folderPath, System.IO.FileMode.CreateNew);
            System.IO.StreamWriter stw = new System.IO.StreamWriter(fs);

            string objName = "o " + doc.ActiveView.Name;
            stw.WriteLine(objName);
            List<Face> faceList = ExportOBJUtil.GetModelFace(elem, app);
            foreach (var face in faceList)
            {
                Mesh mesh = face.Triangulate();
                if (null == mesh)
                {
                    continue;
                }
                else
                {
                    // Each triangle writes its own three v lines, then an f line pointing at them
                    // by 1-based index, so no vertex is shared. With vCount at 6 before a
                    // triangle, its face line is f 7 8 9.
                    for (int j = 0; j < mesh.NumTriangles; j++)
                    {
                        string tri = "f ";
                        MeshTriangle mt = mesh.get_Triangle(j);
                        for (int k = 0; k < 3; k++)
                        {
                            XYZ v = mt.get_Vertex(k);
                            // X is negated and Y and Z are swapped to turn Revit's Z-up axes into
                            // a Y-up frame; the two flips together keep the handedness. Values
                            // stay in Revit internal units, rounded to two decimals.
                            string tmp = string.Format("v {0} {1} {2}",
                          - System.Math.Round(v.X, 2), System.Math.Round(v.Z, 2), System.Math.Round(v.Y, 2));
                            stw.WriteLine(tmp);
                            vCount++;
                            tri += vCount + " ";
                        }
                        // Drops the trailing space left after the third index.
                        tri = tri.Substring(0, tri.Length - 1);
                        stw.WriteLine(tri);
                    }
                }
            }
            stw.Flush();
            stw.Close();
            stw.Dispose();
        }
        #endregion OutObj

    }
}
