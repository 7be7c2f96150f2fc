/*
 * Lets the user box-select grids and places one linear dimension across them in the active view.
 * GridsFilter limits the rectangle pick to Grid elements, and every picked grid becomes a
 * reference of the dimension. The dimension line starts a fixed distance along the first picked
 * grid and is dropped perpendicular onto the line of the second picked grid. GetDimensionType
 * finds the first dimension type in the document, and getEndPoint gives a point set back from a
 * line's end.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using JalleNia.CloudFamily.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalleNia.CloudFamily.Command
{
    /// <summary>
    /// 轴网标注示例
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class DimensionGridDemo : IExternalCommand
    {
        //参考
        //如何创建标注：https://forums.autodesk.com/t5/revit-api-forum/how-do-you-create-a-new-dimension-across-gridlines-revitapi/td-p/12094640
        //Revit中程序化创建与轴网相交标注 - CSDN文库：https://wenku.csdn.net/column/65dmi5b594s/52185517
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            //获取当前闼洛的Document对象
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document doc = uidoc.Document;

            //执行图元框选,同时设置ISelectionFilter只能识别轴网
            GridsFilter gridsFilter = new GridsFilter();
            IList<Element> selection = uidoc.Selection.PickElementsByRectangle(gridsFilter, "请选择需要标注的轴网");
            //如果过选择元素数量少于两个则提示用户
            if (selection.Count <= 1)
            {
                // Fewer than two grids leave nothing to measure between, so the command ends as
                // cancelled.
                TaskDialog.Show("提示", "请选择至少两条轴网");
                return Result.Cancelled;
            }
            // In Revit's internal units this is one foot.
            double offset = 1; //设置标注线从左侧轴网的偏移值；
            //创建reference对象集合
            ReferenceArray references = new ReferenceArray();
            foreach (Element e in selection)
            {
                // Each reference points at the whole grid element, so the dimension measures
                // between the grids themselves.
                references.Append(new Reference(e));
            }

            //获取选择集合中第一条与第二条轴网
            Curve curve_grid1 = (selection[0] as Grid).Curve;
            // Which grids count as first and second follows the order of the returned selection;
            // the casts hold because the filter admits only grids.
            Curve curve_grid2 = (selection[1] as Grid).Curve;

            //依据第一条与第二条轴网获取测量线起始点
            XYZ start_point = getStartPoint(Line.CreateBound(curve_grid1.GetEndPoint(0), curve_grid1.GetEndPoint(1)), offset);
            // The dimension line runs from the point 1 ft along the first grid straight across to
            // the second grid, so it crosses every grid between them.
            XYZ grid2_origin = curve_grid2.GetEndPoint(0);
            XYZ grid2_direct = (curve_grid2.GetEndPoint(1) - grid2_origin).Normalize();
            // Projects start_point onto the second grid's line. Example: origin (0,10,0),
            // direction (1,0,0), start (1,0,0) gives dot 1 and end point (1,10,0).
            XYZ end_point = grid2_origin + grid2_direct.DotProduct(start_point - grid2_origin) * grid2_direct;
            Line line = Line.CreateBound(start_point, end_point);

            //开启事物处理并创建标注
            Transaction trans = new Transaction(doc, "创建标注");
            trans.Start();
            // Draws the dimension in the active view, measuring between all referenced grids along
            // the built line.
            doc.Create.NewDimension(doc.ActiveView, line, references);
            trans.Commit();

            return Result.Succeeded;
        }

        /// <summary>
        /// Returns the first DimensionType the collector yields, or null when the document has
        /// none.
        /// </summary>
        public DimensionType GetDimensionType(Document doc)
        {
            DimensionType dimensionType = null;

            FilteredElementCollector collector = new FilteredElementCollector(doc);
            IList<Element> elems = collector.OfClass(typeof(DimensionType)).ToElements();
            if (elems.Count > 0)
                dimensionType = elems.FirstOrDefault() as DimensionType;

            return dimensionType;
        }
        //获取起始点
        public static XYZ getStartPoint(Line line, double length)
        {
            // Moves length along the line's direction from its start, e.g. start (0,0,0),
            // direction (0,1,0), length 1 gives (0,1,0).
            XYZ start_point = line.GetEndPoint(0);
            XYZ direct = line.Direction;
            XYZ startPoint = start_point + length * direct;

            return startPoint;
        }

        //获取结束点
        public static XYZ getEndPoint(Line line, double length)
        {
            // Moves back from the line's end by length against its direction.
            XYZ end_point = line.GetEndPoint(1);
            XYZ direct = line.Direction;
            XYZ endPoint = end_point - length * direct;

            return endPoint;
        }
    }

    internal class GridsFilter : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            if (elem is Grid)
            {
                return true;
            }
            else
                return false;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            // Returning false refuses sub-element picks such as faces or edges, leaving selection
            // to AllowElement.
            return false;
        }
    }
}
