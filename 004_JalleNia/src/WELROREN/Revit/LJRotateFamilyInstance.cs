/*
 * Rotates and moves Revit elements through ElementTransformUtils, returning an error text or an
 * empty string. The rotation overloads turn a degree value into radians, build an unbound axis,
 * and rotate the target ids about it. The axis is either vertical through a family instance's
 * location point or through a given base point, or it is a caller-given line. The
 * "MovePiping"/"MoveCableTray" methods shift an element by 0.001 of a vector and then straight
 * back, so its position ends unchanged. Every method edits the document, so each call needs an
 * open transaction.
 */
namespace WELROREN.Revit
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Autodesk.Revit.DB;
    using JalleNia.CloudFamily.Utils.MepCurveHelp;

    /// <summary>
    /// 族的旋转
    /// </summary>
    public class LJRotateFamilyInstance
    {
        /// <summary>
        /// Is only filled by the one-argument constructor, and only the parameterless
        /// RotateElem(doc, degree) reads it; after the default constructor that overload fails when
        /// it iterates null.
        /// </summary>
        private IList<Element> selectedElements;

        /// <summary>
        /// ElementId的集合
        /// </summary>
        private ICollection<ElementId> icElemId;

        /// <summary>
        /// 构造函数
        /// </summary>
        public LJRotateFamilyInstance()
        {
            this.selectedElements = null;
            // The id collection is replaced, not appended to, by CheckSelectElems and by the
            // single-instance rotate overloads, so it only holds the ids of the latest call.
            this.icElemId = new List<ElementId>();
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="IlistElem">被选中构件的集合</param>
        public LJRotateFamilyInstance(IList<Element> IlistElem)
        {
            this.selectedElements = null;
            this.icElemId = new List<ElementId>();
            this.selectedElements = IlistElem;
        }

        /// <summary>
        /// Returns the last FamilyInstance in the selection, or null if there is none. It collects
        /// the id of every selected element, family instance or not, so all of them are rotated
        /// together.
        /// </summary>
        private Element CheckSelectElems()
        {
            Element elem = null;
            this.icElemId = new List<ElementId>();
            foreach (Element e in this.selectedElements)
            {
                if (e is FamilyInstance)
                {
                    elem = e;
                }

                // Runs for every element, not just for family instances.
                this.icElemId.Add(e.Id);
            }

            return elem;
        }

        /// <summary>
        /// Builds a vertical axis (direction 0,0,1) through the instance's location point, so the
        /// rotation spins it in plan about its insertion point; for any other element it returns
        /// null.
        /// </summary>
        private Line UnboundLine(Document doc, Element elem)
        {
            Line line = null;
            if (elem is FamilyInstance)
            {
                Location lp = elem.Location;
                LocationPoint lpoint = lp as LocationPoint;
                XYZ point = lpoint.Point;

                line = Line.CreateUnbound(point, new XYZ(0, 0, 1));
            }

            return line;
        }
        

        /// <summary>
        /// 族旋转
        /// </summary>
        /// <param name="doc">revit文档对象</param>
        /// <param name="degree">角度</param>
        /// <returns>错误信息,成功时为空</returns>
        public string RotateElem(Document doc, double degree)
        {
            string str = "";

            // 检验被选中的族是否可以被旋转,并将族类型元素加入到ICollection<ElementId>集合中
            Element elem = null;
            // Because of the loop order, with instances A then B selected, B's location point
            // becomes the axis for the whole set.
            elem = this.CheckSelectElems();
            if (elem == null)
            {
                str = "旋转对象不是族";
                return str;
            }
            
            Line unboundLine = this.UnboundLine(doc, elem);
            // Turns degrees into radians, e.g. 90 / 180 * π = π/2 ≈ 1.5708.
            double angle = degree / 180 * Math.PI;      // 角度转弧度数  
            ElementTransformUtils.RotateElements(doc, this.icElemId, unboundLine, angle);
            return str;
        }

        /// <summary>
        /// 旋转族
        /// </summary>
        /// <param name="doc">revit文档对象</param>
        /// <param name="fi">点击获取的FamilyInstance对象</param>
        /// <param name="degree">角度</param>
        /// <returns>错误信息,成功时为空</returns>
        public string RotateElem(Document doc, FamilyInstance fi, double degree)
        {
            string str = "";
            // Only null is rejected; no element type is checked.
            if (fi == null)
            {
                str = "旋转对象不是族";
                return str;
            }

            Line unboundLine = this.UnboundLine(doc, fi);
            double angle = degree / 180 * Math.PI;      // 角度转弧度数   
            // Replaces the shared id collection with just this instance.
            this.icElemId = new List<ElementId>();
            this.icElemId.Add(fi.Id);

            ElementTransformUtils.RotateElements(doc, this.icElemId, unboundLine, angle);
            return str;
        }

        /// <summary>
        /// 旋转族
        /// </summary>
        /// <param name="doc">revit文档对象</param>
        /// <param name="icElemId">族的集合</param>
        /// <param name="degree">角度</param>
        /// <param name="basePoint">族的插入点</param>
        /// <returns>错误信息,成功时为空</returns>
        public string RotateElem(Document doc, ICollection<ElementId> icElemId, double degree, XYZ basePoint)
        {
            string str = "";
            // An empty collection returns the error text before any axis is built.
            if (icElemId == null || icElemId.Count < 1)
            {
                str = "旋转的对象不是族";
                return str;
            }
            
            // A segment from basePoint to one unit above it, made unbound through LineExtend,
            // gives a vertical axis through basePoint.
            LineExtend line = new LineExtend(basePoint, basePoint.Add(new XYZ(0, 0, 1)));
            line.MakeUnBound();
            Line unboundLine = line.Line;

            double angle = degree / 180 * Math.PI;      // 角度转弧度数  
            ElementTransformUtils.RotateElements(doc, icElemId, unboundLine, angle);
            return str;
        }

        /// <summary>
        /// 旋转族
        /// </summary>
        /// <param name="fi">点击获取的FamilyInstance对象</param>
        /// <param name="basePnt">待旋转族的基点</param>
        /// <param name="vector">旋转轴,该矢量值是左手螺旋定律确定起</param>
        /// <param name="degree">角度值</param>
        /// <returns>错误信息,成功时为空</returns>
        public string RotateElem(FamilyInstance fi, XYZ basePnt, XYZ vector, double degree)
        {
            if (fi == null)
            {
                return "旋转对象不是族";
            }

            // The document comes from the instance itself, so this overload needs no Document
            // argument.
            Document doc = fi.Document;
            Line line = Line.CreateUnbound(basePnt, vector);
            // The caller's vector is the axis direction, and the degree value is converted to
            // radians, e.g. 45 gives π/4.
            double angle = degree / 180 * Math.PI;      // 角度转弧度数 
            this.icElemId = new List<ElementId>();
            this.icElemId.Add(fi.Id);
            ElementTransformUtils.RotateElements(doc, this.icElemId, line, angle);
            return string.Empty;
        }

        /// <summary>
        /// 旋转族
        /// </summary>
        /// <param name="fi">点击获取的FamilyInstance对象</param>
        /// <param name="basePnt">待旋转族的基点</param>
        /// <param name="vector">旋转轴,该矢量值是左手螺旋定律确定起</param>
        /// <param name="degree">弧度值</param>
        /// <returns>错误信息,成功时为空</returns>
        public string RotatesElem(FamilyInstance fi, XYZ basePnt, XYZ vector, double degree)
        {
            if (fi == null)
            {
                return "旋转对象不是族";
            }

            Document doc = fi.Document;
            Line line = Line.CreateUnbound(basePnt, vector);            
            // Unlike the other rotate overloads, degree is passed to Revit unconverted, so it must
            // already be in radians.
            ElementTransformUtils.RotateElement(doc, fi.Id, line, degree);
            return string.Empty;
        }

        /// <summary>
        /// 移动族
        /// </summary>
        /// <param name="fi">点击获取的FamilyInstance对象</param>
        /// <param name="moveToPoint">移动的终点位置</param>
        /// <returns>移动后的结果</returns>
        public string MoveElem(FamilyInstance fi, XYZ moveToPoint)
        {
            if (fi == null)
            {
                return "旋转对象不是族";
            }

            Document doc = fi.Document;
            // The current insertion point comes from the instance's LocationPoint.
            XYZ oldPt = (fi.Location as LocationPoint).Point;
            // The move vector is target minus current, e.g. an instance at (1,2,0) moved to
            // (4,2,0) moves by (3,0,0).
            XYZ realVec = moveToPoint.Subtract(oldPt);
            ElementTransformUtils.MoveElement(doc, fi.Id, realVec);
            return string.Empty;
        }

        /// <summary>
        /// 移动族
        /// </summary>
        /// <param name="moveVector">移动的向量</param>
        /// <param name="fi">点击获取的FamilyInstance对象</param>
        /// <returns>移动后的结果</returns>
        public string MoveElem(XYZ moveVector, FamilyInstance fi)
        {
            if (fi == null)
            {
                return "旋转对象不是族";
            }

            Document doc = fi.Document;
            // Here the vector is a relative offset, not a target point.
            ElementTransformUtils.MoveElement(doc, fi.Id, moveVector);
            return string.Empty;
        }

        /// <summary>
        /// 移动族
        /// </summary>
        /// <param name="fi">点击获取的FamilyInstance对象</param>
        /// <param name="moveToPoint">移动向量</param>
        /// <returns>移动后的结果</returns>
        public string MoveFamilyInstance(FamilyInstance fi, XYZ moveToPoint)
        {
            if (fi == null)
            {
                return "旋转对象不是族";
            }

            Document doc = fi.Document;
            ElementTransformUtils.MoveElement(doc, fi.Id, moveToPoint);
            // The second move exactly cancels the first, so the instance ends where it started.
            ElementTransformUtils.MoveElement(doc, fi.Id, -1 * moveToPoint);
            return string.Empty;
        }

        /// <summary>
        /// 管线轻微移动
        /// </summary>
        /// <param name="pipe">管线对象</param>
        public void MovePiping(Autodesk.Revit.DB.Plumbing.Pipe pipe)
        {
            Document doc = pipe.Document;
            PipeExtend<Autodesk.Revit.DB.Plumbing.Pipe> pipeExtend = new PipeExtend<Autodesk.Revit.DB.Plumbing.Pipe>(pipe);
            // The nudge direction is the X basis of the end connector's coordinate system, as
            // found through PipeExtend.
            XYZ moveVector = pipeExtend.EndConnector.Connector.CoordinateSystem.BasisX;
            // Moves 0.001 internal length units (feet in Revit) along the vector and straight
            // back, so the pipe's final position is unchanged.
            ElementTransformUtils.MoveElement(doc, pipe.Id, 0.001 * moveVector);
            ElementTransformUtils.MoveElement(doc, pipe.Id, -0.001 * moveVector);
        }

        /// <summary>
        /// 管线轻微移动
        /// </summary>
        /// <param name="pipe">管线对象</param>
        /// <param name="baseVector">基础向量</param>
        public void MovePiping(Autodesk.Revit.DB.Plumbing.Pipe pipe, XYZ baseVector)
        {
            Document doc = pipe.Document;
            PipeExtend<Autodesk.Revit.DB.Plumbing.Pipe> pipeExtend = new PipeExtend<Autodesk.Revit.DB.Plumbing.Pipe>(pipe);
            // The nudge follows the caller's vector instead of a connector axis.
            ElementTransformUtils.MoveElement(doc, pipe.Id, 0.001 * baseVector);
            ElementTransformUtils.MoveElement(doc, pipe.Id, -0.001 * baseVector);
        }

        /// <summary>
        /// 管线轻微移动
        /// </summary>
        /// <param name="duct">管线对象</param>
        public void MovePiping(Autodesk.Revit.DB.Mechanical.Duct duct)
        {
            Document doc = duct.Document;
            PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipeExtend = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(duct);
            XYZ moveVector = pipeExtend.EndConnector.Connector.CoordinateSystem.BasisX;
            ElementTransformUtils.MoveElement(doc, duct.Id, 0.001 * moveVector);
            ElementTransformUtils.MoveElement(doc, duct.Id, -0.001 * moveVector);
            // Unlike the pipe overloads, this one regenerates the document right after the two
            // moves.
            doc.Regenerate();
        }

        /// <summary>
        /// 管线轻微移动
        /// </summary>
        /// <param name="cableTray">桥架</param>
        public void MoveCableTray(Autodesk.Revit.DB.Electrical.CableTray cableTray)
        {
            Document doc = cableTray.Document;
            PipeExtend<Autodesk.Revit.DB.Electrical.CableTray> pipeExtend = new PipeExtend<Autodesk.Revit.DB.Electrical.CableTray>(cableTray);
            // Same connector-based direction as for pipes, here for a cable tray.
            XYZ moveVector = pipeExtend.EndConnector.Connector.CoordinateSystem.BasisX;
            ElementTransformUtils.MoveElement(doc, cableTray.Id, 0.001 * moveVector);
            ElementTransformUtils.MoveElement(doc, cableTray.Id, -0.001 * moveVector);
            doc.Regenerate();
        }

        /// <summary>
        /// 管线轻微移动
        /// </summary>
        /// <param name="elem">构件</param>
        /// <param name="vector">向量</param>
        public void MovePiping(Element elem, XYZ vector)
        {
            Document doc = elem.Document;
            // Works for any element; a zero vector gives two zero-length moves.
            ElementTransformUtils.MoveElement(doc, elem.Id, 0.001 * vector);
            ElementTransformUtils.MoveElement(doc, elem.Id, -0.001 * vector);
            doc.Regenerate();
        }

        /// <summary>
        /// 移动构件
        /// </summary>
        /// <param name="moveVector">移动的向量</param>
        /// <param name="listElem">被移动的构件集合</param>
        public void MoveElements(XYZ moveVector, IList<Element> listElem)
        {
            // Takes the document from the first element, so an empty list fails here before
            // anything moves, and all elements are treated as belonging to that document.
            Document doc = listElem[0].Document;
            List<ElementId> listElemId = new List<ElementId>();
            foreach (Element e in listElem)
            {
                listElemId.Add(e.Id);
            }

            // Moves all ids in one call by the same vector.
            ElementTransformUtils.MoveElements(doc, listElemId, moveVector);
        }

        /// <summary>
        /// 移动构件
        /// </summary>
        /// <param name="moveVector">移动的向量</param>
        /// <param name="elem">被移动的构件</param>
        public void MoveElement(XYZ moveVector, Element elem)
        {
            Document doc = elem.Document;
            List<ElementId> listElemId = new List<ElementId>();
            listElemId.Add(elem.Id);

            // Passes one id through the multi-element API, with the same effect as moving that
            // element alone.
            ElementTransformUtils.MoveElements(doc, listElemId, moveVector);
        }

        /// <summary>
        /// 移动文字
        /// </summary>
        /// <param name="text">TextNote</param>
        /// <param name="vector">XYZ</param>
        public void MoveTextNote(TextNote text, XYZ vector)
        {
            // A null note is skipped without any error.
            if (text != null)
            {
                Document doc = text.Document;
                // Moving by the vector and then by its negation leaves the note at its starting
                // position.
                ElementTransformUtils.MoveElement(doc, text.Id, vector);
                ElementTransformUtils.MoveElement(doc, text.Id, -vector);
            }
        }
    }
}
