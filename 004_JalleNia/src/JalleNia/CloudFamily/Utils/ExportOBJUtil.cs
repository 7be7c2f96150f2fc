/*
 * Groups a Revit document's elements by their "ShapeFileName" text parameter, makes the export
 * folder and reads the planar and cylindrical faces of each element's solids. GetAllElementsInDoc
 * collects the instance elements, and GetOBJElementDic sorts them into lists keyed by that
 * parameter using GetShapeFileName. GetDocModelName derives a model name from the document.
 * CreateOBJFloder makes a folder named after its docPath argument under a "Shapefile" subfolder.
 * GetModelFace reads each element's geometry through options built by setGeoOptions, at fine
 * detail with references computed.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace JalleNia.CloudFamily.Utils
{
    public class ExportOBJUtil
    {
        #region GetAllElementsInDoc(Document doc)
        /// <summary>
        /// 获取当前项目的所有单项构件
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        internal static IList<Element> GetAllElementsInDoc(Document doc)
        {
            var elmentsInDoc = new FilteredElementCollector(doc);
            // The filter narrows this same collector, so ToElements returns instances only, with
            // no family or element types.
            elmentsInDoc.WhereElementIsNotElementType();
            return elmentsInDoc.ToElements();
        }
        #endregion GetAllElementsInDoc(Document doc)
        #region GetOBJElementDic(List<Element> electhemdElementList)
        /// <summary>
        /// 按类别将构件存储于字典中
        /// </summary>
        /// <param name="electhemdElementList"></param>
        /// <returns></returns>
        internal static Dictionary<string, List<Element>> GetOBJElementDic(List<Element> electhemdElementList)
        {
            Dictionary<string, List<Element>> OBJElementDic = new Dictionary<string, List<Element>>();
            foreach (Element element in electhemdElementList)
            {
                // Elements without the parameter, or whose value comes back null, get a null name
                // and are left out of every group.
                string shapeFileName = GetShapeFileName(element);
                if (null == shapeFileName)
                {
                    continue;
                }
                else
                {
                    if (OBJElementDic.ContainsKey(shapeFileName))

                    {
                        OBJElementDic[shapeFileName].Add(element);
                    }
                    else
                    {
                        // The first element with a given name creates its list; later ones append,
                        // so each list keeps the input order.
                        OBJElementDic.Add(shapeFileName, new List<Element>());
                        OBJElementDic[shapeFileName].Add(element);
                    }
                }
            }
            return OBJElementDic;
        }
        #endregion GetOBJElementDic(List<Element> electhemdElementList)
        #region CreateOBJFloder(string folderPath, string docPath)
        /// <summary>
        /// 在当前文件目录下创建存储文件夹，用于导出并保存obj文件
        /// </summary>
        /// <param name="folderPath"></param>
        /// <param name="docPath"></param>
        internal static void CreateOBJFloder(string folderPath, string docPath)
        {
            // The path is built with backslashes as folderPath\Shapefile\docPath, and nothing
            // happens if it already exists.
            if (Directory.Exists(folderPath + "\\" + "Shapefile" + "\\" + docPath))
            {

            }
            else
            {
                // CreateDirectory also creates any missing parent folders, such as "Shapefile"
                // itself.
                Directory.CreateDirectory(folderPath + "\\" + "Shapefile" + "\\" + docPath);
            }
        }
        #endregion CreateOBJFloder(string folderPath, string docPath)
        #region GetDocModelName(Document doc)
        /// <summary>
        /// 获取活动文档名称
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        internal static string GetDocModelName(Document doc)
        {
            string docModelName = "";
            // A document that has never been saved has an empty PathName, so its Title is used
            // instead.
            if (string.IsNullOrEmpty(doc.PathName))
            {
                return doc.Title;
            }
            string[] docPathList = doc.PathName.Split('\\');
            // The last path segment loses its last four characters, meant for an extension like
            // ".rvt": "D:\\Work\\Tower.rvt" gives "Tower".
            docModelName = docPathList.Last().Substring(0, (docPathList.Last().Length - 4));
            return docModelName;
        }
        #endregion GetDocModelName(Document doc)
        #region GetModelFace(Element elem)
        /// <summary>
        /// 获取面片数据
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        internal static List<Face> GetModelFace(Element elem, Autodesk.Revit.ApplicationServices.Application app)
        {
            List<Face> faceList = new List<Face>();
            Autodesk.Revit.DB.Options ops = setGeoOptions(app);
            GeometryElement geoElem = elem.get_Geometry(ops);
            if (null == geoElem)
            {
                return faceList;
            }
            foreach (GeometryObject obj in geoElem)
            {
                // The exact type is compared, so only objects whose runtime type is Solid itself
                // are taken; curves, meshes and other objects are skipped.
                if (obj.GetType().Equals(typeof(Solid)))
                {
                    Solid solid = obj as Solid;
                    foreach (Face face in solid.Faces)
                    {
                        // Only planar and cylindrical faces are kept; a face of any other kind is
                        // dropped without notice.
                        if (face.GetType().Equals(typeof(PlanarFace)))
                        {
                            faceList.Add(face);
                        }
                        else if (face.GetType().Equals(typeof(CylindricalFace)))
                        {
                            faceList.Add(face);
                        }
                    }
                }
                else if (obj.GetType().Equals(typeof(GeometryInstance)))
                {
                    GeometryInstance geoIns = obj as GeometryInstance;
                    // GetInstanceGeometry yields the instance's geometry transformed into model
                    // coordinates. Only this one level is searched, so solids inside a further
                    // nested instance are not reached.
                    foreach (GeometryObject obj1 in geoIns.GetInstanceGeometry())
                    {
                        if (obj1.GetType().Equals(typeof(Solid)))
                        {
                            Solid solid = obj1 as Solid;
                            foreach (Face face in solid.Faces)
                            {
                                if (face.GetType().Equals(typeof(PlanarFace)))
                                {
                                    faceList.Add(face);
                                }
                                else if (face.GetType().Equals(typeof(CylindricalFace)))
                                {
                                    faceList.Add(face);
                                }
                            }
                        }
                    }

                }

            }
            return faceList;
        }
        #endregion GetModelFace(Element elem)
        #region setGeoOptions(Autodesk.Revit.ApplicationServices.Application app)
        /// <summary>
        /// 设置Geoption选项
        /// </summary>
        /// <param name="app"></param>
        /// <returns></returns>
        private static Autodesk.Revit.DB.Options setGeoOptions(Autodesk.Revit.ApplicationServices.Application app)
        {
            // Options come from the application's creation factory. ComputeReferences makes the
            // returned faces carry references. Fine detail asks for the most detailed geometry the
            // elements define.
            Autodesk.Revit.DB.Options ops = app.Create.NewGeometryOptions();
            ops.ComputeReferences = true;
            ops.DetailLevel = Autodesk.Revit.DB.ViewDetailLevel.Fine;
            return ops;
        }
        #endregion setGeoOptions(Autodesk.Revit.ApplicationServices.Application app)
        #region GetShapeFileName(Element elem)
        /// <summary>
        /// 获取当前构件的ShapeFileName
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        private static string GetShapeFileName(Element elem)
        {
            // The parameter is found by its visible name, so the first match by that name is used,
            // whether it is a shared, project or built-in parameter.
            if (null == elem.LookupParameter("ShapeFileName"))
            {
                return null;
            }
            else
            {
                return elem.LookupParameter("ShapeFileName").AsString();
            }
        }
        #endregion GetShapeFileName(Element elem)
    }
}
