/*
 * Places a structural column at each distinct point where two grids in the document cross. Execute
 * first collects grid crossing points, with IsPtsExisted removing duplicates. It then takes the
 * lowest and highest levels from GetSortedLevels as the column base and top. Inside one
 * transaction it gets the column type through GetFamilySymbol, which loads a family file and
 * otherwise falls back to GetFamilySymbolByType to search families already in the document. It
 * activates that type and creates and sets up one instance per point, rolling back if no type is
 * found while there are points to place.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using JalleNia.CloudFamily.Utils;
using System.Collections.Generic;
using System.Linq;

namespace JalleNia.CloudFamily.Command
{
    /// <summary>
    /// 通过轴网交点创建柱子
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class CreateColumnByGridDemo : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Document doc = commandData.Application.ActiveUIDocument.Document;
            FilteredElementCollector gridCollector = new FilteredElementCollector(doc);
            List<Grid> grids = gridCollector.OfClass(typeof(Grid)).Cast<Grid>().ToList();
            //7.1.获取轴网交点坐标
            List<XYZ> pts = new List<XYZ>();
            // Every grid is tested against every grid, itself included, so each crossing is met
            // from both sides; IsPtsExisted keeps only one copy of it.
            foreach (Grid gridX in grids)
            {
                Grid gridX1 = gridX;
                foreach (Grid gridY in grids)
                {
                    IntersectionResultArray results = null;
                    SetComparisonResult interRst = gridX1.Curve.Intersect(gridY.Curve, out results);
                    if (results != null)
                    {
                        // Only the first intersection point is taken whenever Revit returns a
                        // result array.
                        IntersectionResult pt = results[0];
                        if (!IsPtsExisted(pts, pt.XYZPoint))
                        {
                            pts.Add(pt.XYZPoint);
                        }
                    }
                }
            }
            //7.2.获取标高
            IList<Level> levels = GetSortedLevels(doc);
            FamilySymbol columnType = null;
            Level levelStart = null;
            Level levelEnd = null;
            // Revit lengths are in feet, so 100 / 304.8 turns 100 mm into about 0.328 ft; the same
            // value serves as base and top offset.
            double offsetStart = 100 / 304.8;
            double offsetEnd = 100 / 304.8;
            // With fewer than two levels the command fails only when there are points to place;
            // with no points it carries on and the placement loop does nothing.
            if (levels.Count >= 2)
            {
                levelStart = levels.FirstOrDefault();
                levelEnd = levels.LastOrDefault();
            }
            else if (pts.Count > 0)
            {
                message = "至少需要两个标高";
                return Result.Failed;
            }

            //7.3.创建柱子
            string filePath = "Z:\\公司创建的族\\Y轴S[400X400]_KFXS_20240311\\Y轴S[400X400]_KFXS_20240311.rfa"; //设置中心线矩形柱的路径及名称
            string familyName = "S[400X400]_KFXS";
            string columnTypeName = "中心线矩形柱";
            Transaction trans = new Transaction(doc, "创建柱子");
            trans.Start();
            // Called inside the transaction because loading a family changes the document.
            columnType = GetFamilySymbol(doc, filePath, familyName, columnTypeName);
            // A symbol has to be active before instances of it can be placed.
            if (columnType != null && !columnType.IsActive) { columnType.Activate(); }
            if (columnType == null && pts.Count > 0)
            {
                trans.RollBack();
                message = "未找到柱类型";
                return Result.Failed;
            }
            foreach (XYZ pt in pts)
            {
                // Each column is placed on the lowest level, then its top is tied to the highest
                // level, and both ends get the 100 mm offset.
                FamilyInstance column = doc.Create.NewFamilyInstance(pt, columnType, levelStart, StructuralType.Column);
                column.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM).Set(offsetEnd);//顶部偏移
                column.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM).Set(levelEnd.Id);//顶部标高
                column.get_Parameter(BuiltInParameter.INSTANCE_ELEVATION_PARAM).Set(offsetStart);//底部偏移

            }
            trans.Commit();

            return Result.Succeeded;
        }

        //判断点是否重合
        private bool IsPtsExisted(List<XYZ> pts, XYZ pt)
        {
            // A linear scan using XYZ.IsAlmostEqualTo, so points within Revit's tolerance count as
            // the same; an empty list gives false.
            bool rst = false;
            foreach (XYZ ptt in pts)
            {
                if (ptt.IsAlmostEqualTo(pt))
                {
                    rst = true;
                    break;
                }
            }
            return rst;
        }

        //排序标高
        private IList<Level> GetSortedLevels(Document doc)
        {
            FilteredElementCollector collectorLevel = new FilteredElementCollector(doc);
            IList<Level> levels = collectorLevel.OfClass(typeof(Level)).Cast<Level>().ToList();
            // Ascending elevation puts the lowest level first and the highest last, which Execute
            // relies on.
            return levels.OrderBy(x => x.Elevation).ToList();
        }

        /// <summary>
        /// Returns the symbol named familySymbolName from the family loaded out of familyPath. When
        /// LoadFamily hands back no family, it searches the document's families by familyName
        /// instead. Returns null when nothing matches.
        /// </summary>
        public FamilySymbol GetFamilySymbol(Document doc, string familyPath, string familyName, string familySymbolName)
        {
            Family loadedFamily = null;
            FamilySymbol symbolToActivate = null;

            // 首先，尝试加载族文件到Revit文档中
            bool isLoaded = doc.LoadFamily(familyPath, new FamilyLoadOptions(), out loadedFamily);

            // 如果成功加载了族文件
            if (loadedFamily != null)
            {
                // 遍历所有族类型，查找匹配的族类型
                foreach (ElementId symbolId in loadedFamily.GetFamilySymbolIds())
                {
                    Element elem = doc.GetElement(symbolId);
                    if (elem != null)
                    {
                        // 使用as操作符来安全地转换类型
                        FamilySymbol symbol = elem as FamilySymbol;
                        // Names are compared exactly and the first match wins.
                        if (symbol != null && symbol.Name == familySymbolName)
                        {
                            symbolToActivate = symbol;
                            break; // 找到匹配项后退出循环
                        }
                    }
                }
            }
            else
            {
                // 如果直接加载族文件失败，尝试使用现有族类型
                symbolToActivate = GetFamilySymbolByType(doc, familyName, familySymbolName);
            }

            return symbolToActivate;
        }

        private FamilySymbol GetFamilySymbolByType(Document doc, string familyName, string familySymbolName)
        {
            // 收集所有族
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            FilteredElementIterator iterator = collector.OfClass(typeof(Family)).GetElementIterator();

            iterator.Reset();
            while (iterator.MoveNext())
            {
                Element elem = iterator.Current;
                // Exact type comparison on top of the class filter, so only plain Family elements
                // are considered.
                if (elem.GetType() == typeof(Family))
                {
                    if (elem.Name == familyName)
                    {
                        Family family = (Family)elem;
                        foreach (ElementId symbolId in family.GetFamilySymbolIds())
                        {
                            FamilySymbol symbol = (FamilySymbol)doc.GetElement(symbolId);
                            // Returns the first symbol whose name matches in the first family with
                            // the right name; null is returned only after all families are
                            // checked.
                            if (symbol.Name == familySymbolName)
                            {
                                return symbol;
                            }
                        }
                    }
                }
            }
            return null;
        }
    }
}
