/*
 * Static Revit API helpers covering several jobs: collecting elements and tags from the active
 * view and from linked documents; plane geometry such as rotated bounding rectangles,
 * point-in-polygon, line intersection and XY angles; finding and joining MEP connectors; cloning
 * pipes and ducts onto new end points; reordering routing preference rules; and choosing levels
 * and Z ranges for plan views. The class keeps no state, but many methods read doc.ActiveView, so
 * their results follow the active view. Methods that start a SubTransaction or change the model
 * need an open Transaction. GetArrayByAllCurves, GetAllCloseCurves and GetOutCurves form one
 * pipeline, and GetInstanceBoundingBox drives the copy-rotate-measure-rotate-back helpers below
 * it.
 */
using WELROREN.Utils;
using JalleNia.CloudFamily.RevitAPI2016;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Electrical;

namespace JalleNia.CloudFamily.Utils
{
    /// <summary>
    /// Every member is static and works on the documents, elements and points passed in. None of
    /// them opens or commits a Transaction of its own; they only use SubTransactions inside one
    /// that is already running.
    /// </summary>
    public class RevitToolsHelp
    {
        /// <summary>
        /// Asks the user to drag a directional box and turns its two corners into a world-aligned
        /// box. X and Y come from the picked corners, while Z always runs from 0 up to a fixed
        /// constant, whatever the view's own level.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BoundingBoxXYZ getBoundingBox(Selection selection, string str)
        {
            PickedBox pickedBox = selection.PickBox(PickBoxStyle.Directional, str);

            XYZ minPoint = pickedBox.Min;
            XYZ maxPoint = pickedBox.Max;
            // Min and Max are taken from the picked corners without assuming any order, so each
            // axis is sorted here: corners (5,2) and (1,8) yield Min (1,2) and Max (5,8).
            double[] xValues = new double[] { minPoint.X, maxPoint.X };
            double[] yValues = new double[] { minPoint.Y, maxPoint.Y };

            XYZ minXYZ = new XYZ(xValues.Min(), yValues.Min(), 0);
            XYZ maxXYZ = new XYZ(xValues.Max(), yValues.Max(), 13.123359580052494);
            // With the identity transform, whoever uses the box reads Min and Max directly as
            // model coordinates.
            Transform pTransform = Transform.Identity;
            pTransform.Origin = XYZ.Zero;
            pTransform.BasisX = XYZ.BasisX;
            pTransform.BasisY = XYZ.BasisY;
            pTransform.BasisZ = XYZ.BasisZ;

            BoundingBoxXYZ BoxXYZ = new BoundingBoxXYZ();
            BoxXYZ.Transform = pTransform;
            BoxXYZ.Min = minXYZ;
            BoxXYZ.Max = maxXYZ;

            return BoxXYZ;
        }

        /// <summary>
        /// 获取所有元素
        /// </summary>
        /// <param name="commandData"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ElementSet GetAllElement(ExternalCommandData commandData)
        {
            // Gathers into one ElementSet the elements of a fixed list of classes and categories
            // that CanBeHidden in the active view. Each SetCateElem call is independent and only
            // adds to the shared set.
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Selection selection = uidoc.Selection;
            View view = uidoc.Document.ActiveView;
            // SubTransaction.Start works only while a Transaction is open on the document, so the
            // caller must already have one. Nothing is modified between Start and Commit.
            var subTransaction = new SubTransaction(uidoc.Document);
            subTransaction.Start();
            ElementSet set1 = new ElementSet();
            // Link instances are matched by both the base Instance class and the RVT links
            // category; the class filter alone would also match ordinary family instances.
            SetCateElem(set1, uidoc, typeof(Instance), BuiltInCategory.OST_RvtLinks);
            // No category is given here, so every FamilyInstance in the document is considered,
            // including ones whose categories appear again below.
            SetCateElem(set1, uidoc, typeof(FamilyInstance));
            SetCateElem(set1, uidoc, typeof(Duct), BuiltInCategory.OST_DuctCurves);
            SetCateElem(set1, uidoc, typeof(Pipe), BuiltInCategory.OST_PipeCurves);
            SetCateElem(set1, uidoc, typeof(Wall), BuiltInCategory.OST_Walls);
            // A null type makes SetCateElem filter by category only. This lets system elements
            // such as floors, ceilings and rooms through, whatever their class.
            SetCateElem(set1, uidoc, null, BuiltInCategory.OST_Floors);
            SetCateElem(set1, uidoc, null, BuiltInCategory.OST_Columns);
            SetCateElem(set1, uidoc, null, BuiltInCategory.OST_StructuralColumns);
            SetCateElem(set1, uidoc, null, BuiltInCategory.OST_Ceilings);
            SetCateElem(set1, uidoc, null, BuiltInCategory.OST_GenericModel);
            SetCateElem(set1, uidoc, null, BuiltInCategory.OST_StairsRailing);
            SetCateElem(set1, uidoc, null, BuiltInCategory.OST_Stairs);
            SetCateElem(set1, uidoc, null, BuiltInCategory.OST_FlexDuctCurves);
            SetCateElem(set1, uidoc, null, BuiltInCategory.OST_CableTray);
            SetCateElem(set1, uidoc, null, BuiltInCategory.OST_RoofSoffit);
            SetCateElem(set1, uidoc, null, BuiltInCategory.OST_Conduit);
            SetCateElem(set1, uidoc, null, BuiltInCategory.OST_Lines);
            SetCateElem(set1, uidoc, null, BuiltInCategory.OST_RoomSeparationLines);
            SetCateElem(set1, uidoc, null, BuiltInCategory.OST_Wire);
            SetCateElem(set1, uidoc, null, BuiltInCategory.OST_Rooms);
            SetCateElem(set1, uidoc, null, BuiltInCategory.OST_RoomTags);
            SetCateElem(set1, uidoc, null, BuiltInCategory.OST_MEPSpaces);
            SetCateElem(set1, uidoc, null, BuiltInCategory.OST_MEPSpaceTags);
            subTransaction.Commit();
            return set1;
        }

        /// <summary>
        /// 获取所有元素 分类过滤
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetCateElem(ElementSet elementSet, UIDocument uiDoc, Type type)
        {

            // Adds every element of exactly the given class that CanBeHidden reports as hideable
            // in the active view; the rest are left out.
            FilteredElementCollector collector = new FilteredElementCollector(uiDoc.Document);
            collector.OfClass(type);
            foreach (Element elem in collector)
            {
                if (elem.CanBeHidden(uiDoc.ActiveView))
                {
                    elementSet.Insert(elem);
                }
            }
        }

        /// <summary>
        /// 获取所有图元
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetCateElem(ElementSet elementSet, UIDocument uiDoc, Type type, BuiltInCategory builtInCate)
        {
            // Works like the class-only overload but adds a category. A non-null type narrows the
            // result to that class within the category, while a null type keeps the whole
            // category.
            FilteredElementCollector collector = new FilteredElementCollector(uiDoc.Document);
            if (type != null)
                collector.OfClass(type).OfCategory(builtInCate);
            else collector.OfCategory(builtInCate);
            foreach (Element elem in collector)
            {
                if (elem.CanBeHidden(uiDoc.ActiveView))
                {
                    elementSet.Insert(elem);
                }
            }
        }

        /// <summary>
        /// 视图类型判定
        /// 返回值 :false跳过，true不跳过
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ViewChecking(Document doc)
        {
            // Returns false for elevation and 3D views and true for every other view type, so
            // plans, sections, drafting views and sheets all pass.
            if (doc.ActiveView.ViewType == ViewType.Elevation)
            {
                return false;
            }
            else if (doc.ActiveView.ViewType == ViewType.ThreeD)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 视图类型专项判断，只支持剖面
        /// 返回值 :false跳过，true不跳过
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ViewChecking(Document doc, bool bl)
        {
            // Returns true only when the active view is a section; plans, elevations, 3D views and
            // every other type give false.
            if (doc.ActiveView.ViewType == ViewType.Section)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 创建文字
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Createtext(Document doc, XYZ pt, string str)
        {
            // Places a text note at pt in the active view using the document's default text note
            // type. The new note is not returned to the caller.
            var id = doc.GetDefaultElementTypeId(ElementTypeGroup.TextNoteType);

            TextNote text = TextNote.Create(doc, doc.ActiveView.Id, pt, str, id);
        }

        /// <summary>
        /// 创建线
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CreateLine(Document doc, XYZ pt1, XYZ pt2)
        {
        }

        /// <summary>
        /// 创建详图线
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="sPoint"></param>
        /// <param name="ePoint"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DetailLine DrawDetailLine(Document doc, XYZ sPoint, XYZ ePoint)
        {
            // Line.CreateBound needs two distinct points, so sPoint and ePoint must be farther
            // apart than Revit's short-curve tolerance.
            Curve curve = Line.CreateBound(sPoint, ePoint);
            // The detail curve is drawn in the active view, which must be a view that accepts
            // detail lines, such as a plan or section.
            DetailLine detailLine = doc.Create.NewDetailCurve(doc.ActiveView, curve) as DetailLine;
            ElementSet elemSet = new ElementSet();
            elemSet.Insert(detailLine);
            // If the new line is hidden in the active view, it is unhidden through an ElementSet
            // holding just that line.
            if (detailLine.IsHidden(doc.ActiveView))
            {
                doc.ActiveView.UnHideElements(elemSet);
            }
            return detailLine;
        }

        /// <summary>
        /// 获取所有标记
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ICollection<Element> GetAllTag(Document doc, BuiltInCategory builtInCategory)
        {
            // Collects the IndependentTag elements of one category that are owned by the active
            // view. Tags placed in other views are not returned.
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            ElementOwnerViewFilter elemOwnQuipFilter = new ElementOwnerViewFilter(doc.ActiveView.Id);
            ICollection<Element> collection = collector.WherePasses(elemOwnQuipFilter).
                OfCategory(builtInCategory).
                OfClass(typeof(IndependentTag)).ToList();
            return collection;

        }

        /// <summary>
        /// Deletes the active view's tags of the given category that point at elem, choosing by
        /// name. With bName true, only the tags named szName are deleted; with bName false, every
        /// tag of elem except those named szName is deleted. It then removes groups tied to elem
        /// through the three-argument overload.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DeleteTagOfElement(Document doc, BuiltInCategory builtInCategory, Element elem, string szName, bool bName)
        {
            // GetAllTag returns a materialized list, so deleting tags inside the loop does not
            // disturb the enumeration.
            ICollection<Element> collection = GetAllTag(doc, builtInCategory);
            foreach (var ele in collection)
            {
                IndependentTag independentTag = ele as IndependentTag;
                if (independentTag == null)
                    continue;
                // Example: tag A is named szName and tag B has another name, and both tag elem.
                // bName true deletes only A; bName false deletes only B.
                if (bName)
                {
                    if (independentTag.TaggedLocalElementId.IntegerValue == elem.Id.IntegerValue
                        && independentTag.Name == szName)
                    {
                        doc.DeleteElement(independentTag);
                    }
                }
                else
                {
                    if (independentTag.TaggedLocalElementId.IntegerValue == elem.Id.IntegerValue
                    && independentTag.Name != szName)
                    {
                        doc.DeleteElement(independentTag);
                    }
                }
            }
            // Afterwards, every Group in the document is checked for mark data that points at
            // elem.
            DeleteTagOfElement(doc, BuiltInCategory.OST_IOSDetailGroups, elem);
        }
        /// <summary>
        /// 删除所有标记
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DeleteTagOfElement(Document doc, BuiltInCategory builtInCategory, Element elem)
        {
            // Deletes each Group whose mark data from LogicHelp.GetMarkInfoFromElement has a
            // ProductElementId entry equal to elem's id as text. Groups without mark data are
            // skipped.
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            ICollection<Element> collection = collector.OfClass(typeof(Group)).ToElements();
            foreach (var ele in collection)
            {
                var parm = LogicHelp.GetMarkInfoFromElement(ele);
                if (parm == null)
                    continue;
                // The match compares text against elem.Id.ToString(), so the stored value must be
                // written in that same form.
                var strElemID = parm.FirstOrDefault(q => q.Key == "ProductElementId").Value;
                if (strElemID == elem.Id.ToString())
                    doc.DeleteElement(ele);
            }

        }


        #region    获取实例边界点信息
        /// <summary>
        /// 获取实例边界点信息
        /// </summary>
        /// <param name="instance"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<XYZ> GetInstanceBoundingBox(FamilyInstance instance)
        {
            // Computes the four plan corners of the instance's tight bounding rectangle, aligned
            // with its facing direction rather than the world axes. It does this by measuring a
            // rotated copy and rotating the corners back. Returns null if anything throws.
            List<LineExtend> listBoxlineExtend = new List<LineExtend>();
            Document doc = instance.Document;
            View curView = doc.ActiveView;
            // The copy and its rotation are made inside this SubTransaction and rolled back, so
            // the model ends up as it was. An outer Transaction must be open for the
            // SubTransaction to start.
            SubTransaction subTransaction = new SubTransaction(doc);

            try
            {
                subTransaction.Start();

                //插入实例
                FamilyInstance newIns = GetCopyIns(instance);

                // The pivot is the XY centre of the original instance's box at Z 0. The same pivot
                // is used to turn the copy and later to turn the corners back.
                XYZ rotatePoint = GetPoint(instance);
                double angle = 0;
                // Turns the copy so its FacingOrientation points along +Y. angle receives the turn
                // in degrees; for example, a facing of +X gives 90.
                RotateInstanceToFacingOrientation(newIns, ref angle, rotatePoint);


                //获取旋转后的实例包围盒中心点
                XYZ centerPoint = null;

                // With the facing along +Y, the copy's view-aligned box matches its own axes, so
                // the box corners are its true extents.
                List<XYZ> lstPoints = GetBoundingBoxLineExtend(ref centerPoint, newIns);

                List<XYZ> lstReturnXyz = new List<XYZ>();

                // Corners are flattened to Z 0 before they are rotated back, so the result is a
                // plan outline only.
                foreach (var item in lstPoints)
                    lstReturnXyz.Add(CommonHelp.SetZValue(item, 0));
                // Rotating counter-clockwise by 360 − angle undoes the earlier turn. With angle 90
                // the corners turn by 270°, which is the same as −90°, returning them to the
                // instance's real orientation.
                lstReturnXyz = GetRotatePoints(lstReturnXyz, 360 - angle, rotatePoint, false);


                // Rolling back removes the temporary copy. The returned points are plain XYZ
                // values and keep their coordinates afterwards.
                subTransaction.RollBack();

                return lstReturnXyz;

            }
            catch (Exception ex)
            {
                string strMessge = ex.ToString();



                // On failure the copy is also rolled back and the method falls through to return
                // null. The exception text is not passed on.
                subTransaction.RollBack();
            }

            return null;
        }

        /// <summary>
        /// 获取旋转后点的位置
        /// </summary>
        /// <param name="lstPts"></param>
        /// <param name="Angle"></param>
        /// <param name="BasePt"></param>
        /// <param name="blClockWise"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<XYZ> GetRotatePoints(List<XYZ> lstPts, double Angle, XYZ BasePt, bool blClockWise)
        {
            // Rotates each point in XY about BasePt by Angle degrees, counter-clockwise unless
            // blClockWise is set; Z is kept. Example: (1,0,5) about the origin by 90 gives
            // (0,1,5), and with blClockWise it gives (0,−1,5).
            if (blClockWise)  // rotate clockwise
                Angle = -Angle;
            // Converts degrees to radians after any sign flip, so 90 becomes π/2, or −π/2 for
            // clockwise.
            Angle = Angle * Math.PI / 180.0;

            List<XYZ> ptsPt = new List<XYZ>();

            foreach (XYZ pt in lstPts)
            {
                // rotate a point
                double x = (pt.X - BasePt.X) * Math.Cos(Angle) - (pt.Y - BasePt.Y) * Math.Sin(Angle) + BasePt.X;
                // This is the standard 2D rotation about BasePt: shift to the pivot, apply the
                // cos/sin matrix, then shift back.
                double y = (pt.X - BasePt.X) * Math.Sin(Angle) + (pt.Y - BasePt.Y) * Math.Cos(Angle) + BasePt.Y;

                ptsPt.Add(new XYZ(x, y, pt.Z));
            }

            return ptsPt;
        }

        /// <summary>
        /// 获取实例包围盒点位置相对BaseLine坐标
        /// </summary>
        /// <param name="centerPoint"></param>
        /// <param name="instance"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<XYZ> GetBoundingBoxLineExtend(ref XYZ centerPoint, FamilyInstance instance)
        {
            // Returns the four corners of the instance's active-view box in the order Max, Min
            // projected onto the facing line through Max, Min, and Min projected onto the hand
            // line through Max, so consecutive points trace the rectangle. centerPoint receives
            // the box centre.
            List<LineExtend> listBoxlineExtend = new List<LineExtend>();
            Document doc = instance.Document;
            View curView = doc.ActiveView;


            BoundingBoxXYZ boundingBoxXYZ = instance.get_BoundingBox(curView);//获取要素最小包围盒；

            // Lines through Max along the facing and hand directions are made unbounded, so
            // projecting Min onto them is never clamped to a short segment.
            LineExtend lineFacingOrientation = new LineExtend(boundingBoxXYZ.Max, boundingBoxXYZ.Max.Add(instance.FacingOrientation));

            lineFacingOrientation.MakeUnBound();

            LineExtend lineHandOrientation = new LineExtend(boundingBoxXYZ.Max, boundingBoxXYZ.Max.Add(instance.HandOrientation));
            lineHandOrientation.MakeUnBound();

            // Projecting Min onto those lines gives the other two corners. Example: Max (4,3), Min
            // (0,0) and facing +Y give (4,0) on the facing line and (0,3) on the hand line.
            XYZ pointProjFacingToMin = lineFacingOrientation.GetProject(boundingBoxXYZ.Min);
            XYZ pointProjHandToMin = lineHandOrientation.GetProject(boundingBoxXYZ.Min);
            // The centre uses the full 3D box, so its Z lies midway between the box's bottom and
            // top.
            centerPoint = (boundingBoxXYZ.Max.Add(boundingBoxXYZ.Min)) / 2;

            LineExtend lineMaxPointFacing = new LineExtend(CommonHelp.SetZValue(boundingBoxXYZ.Max, 0), CommonHelp.SetZValue(pointProjFacingToMin, 0));
            LineExtend lineMaxPointHand = new LineExtend(CommonHelp.SetZValue(boundingBoxXYZ.Max, 0), CommonHelp.SetZValue(pointProjHandToMin, 0));
            LineExtend lineMinPointFacing = new LineExtend(CommonHelp.SetZValue(boundingBoxXYZ.Min, 0), CommonHelp.SetZValue(pointProjFacingToMin, 0));
            LineExtend lineMinPointHand = new LineExtend(CommonHelp.SetZValue(boundingBoxXYZ.Min, 0), CommonHelp.SetZValue(pointProjHandToMin, 0));
            // The points keep their original Z values; GetInstanceBoundingBox flattens them
            // afterwards.
            List<XYZ> lstPoints = new List<XYZ>() { boundingBoxXYZ.Max, pointProjFacingToMin, boundingBoxXYZ.Min, pointProjHandToMin };






            return lstPoints;
        }

        /// <summary>
        /// 获取实例变换点
        /// </summary>
        /// <param name="fi"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static XYZ GetPoint(FamilyInstance fi)
        {
            // Returns the XY centre of the instance's box in the active view at Z 0. Example: Min
            // (0,0,1) and Max (4,2,3) give (2,1,0).
            Document doc = fi.Document;
            View curView = doc.ActiveView;
            BoundingBoxXYZ boundingBoxXYZ = fi.get_BoundingBox(curView);//获取要素最小包围盒
            return CommonHelp.SetZValue(boundingBoxXYZ.Max, 0).Add(CommonHelp.SetZValue(boundingBoxXYZ.Min, 0)) / 2;
        }

        /// <summary>
        /// 旋转实例到源方向
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="angle"></param>
        /// <param name="rotatePoint"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RotateInstanceToFacingOrientation(FamilyInstance instance, ref double angle, XYZ rotatePoint)
        {
            Document doc = instance.Document;
            XYZ vector = instance.FacingOrientation;


            // AngleOnPlaneTo gives the counter-clockwise angle in radians from the facing to +Y
            // about +Z, from 0 up to 2π. Here it is converted to degrees, and rotating by it turns
            // the facing onto +Y.
            angle = GetAngleOnPlaneTo(vector, new XYZ(0, 1, 0), new XYZ(0, 0, 1)) * 180.0 / Math.PI;
            // The rotation changes the element in the document, so a Transaction must be open.
            RotateElem(doc, instance, angle, rotatePoint);
        }

        /// <summary>
        /// 元素旋转
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="fi"></param>
        /// <param name="degree"></param>
        /// <param name="rotatePoint"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string RotateElem(Document doc, FamilyInstance fi, double degree, XYZ rotatePoint)
        {
            // Returns an empty string on success and an error message when fi is null. Callers
            // must inspect the string to learn the outcome, because no exception is raised for a
            // missing instance.
            string info = "";

            if (fi == null)
            {
                info = "错误 未能找到旋转构件";
                return info;
            }

            // The axis is vertical through rotatePoint, so the element turns in plan around that
            // point.
            Line axis = getRotateLine(doc, rotatePoint);
            // Converts degrees to radians, which RotateElements expects. A positive value turns
            // counter-clockwise when seen from above along the upward axis.
            double ddegree = (degree / 180.0) * Math.PI;
            ICollection<ElementId> eleSet = new List<ElementId>();
            eleSet.Add(fi.Id);

            ElementTransformUtils.RotateElements(doc, eleSet, axis, ddegree);

            return info;

        }

        /// <summary>
        /// 创建旋转线
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="rotatePoint"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static Line getRotateLine(Document doc, XYZ rotatePoint)//创建旋转线
        {
            Line line = null;
            XYZ point1 = rotatePoint;
            // An unbounded line along +Z through rotatePoint serves as the vertical rotation axis.
            line = Line.CreateUnbound(point1, new XYZ(0, 0, 1));


            return line;
        }


        /// <summary>
        /// 获取复制的构件
        /// </summary>
        /// <param name="instance"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static FamilyInstance GetCopyIns(FamilyInstance instance)//得到复制的构件
        {
            Document doc = instance.Document;
            ICollection<ElementId> span = new List<ElementId>();
            span.Add(instance.Id);//复制的时候将选择的构件加入容器；
            // Copies the instance in place with a zero offset, so the copy starts with the same
            // type, parameters and placement as the original.
            ICollection<ElementId> copy = ElementTransformUtils.CopyElements(doc, span, new XYZ(0, 0, 0));
            // Only the first copied id is used, cast to FamilyInstance; if that element is not a
            // family instance, the result is null.
            return doc.GetElement(copy.First()) as FamilyInstance;
        }
        #endregion


        /// <summary>
        /// 获取版本号
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetVersionNumber(Document doc)
        {
            // VersionNumber belongs to the running application, not to the file being edited.
            return doc.Application.VersionNumber;
        }


        /// <summary>
        /// Returns the names of every element of the given class, in collector order; null entries
        /// are skipped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<string> GetElementNameByClass(Type type, Document doc)
        {
            List<Element> elements = GetElementByClass(type, doc);
            List<string> names = new List<string>();
            foreach (Element elem in elements)
            {
                if (elem == null)
                    continue;
                names.Add(elem.Name);
            }
            return names;
        }

        /// <summary>
        /// Orders two points into a min corner and a max corner in XY, both at Z 0. Example:
        /// (3,1,9) and (1,4,2) give (1,1,0) and (3,4,0).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static XYZ[] CompareXYZ(XYZ xyz1, XYZ xyz2)
        {
            XYZ[] pts = new XYZ[2];
            double maxX = 0;
            double minX = 0;
            double maxY = 0;
            double minY = 0;
            if (xyz1.X > xyz2.X)
            {
                minX = xyz2.X;
                maxX = xyz1.X;
            }
            else
            {
                maxX = xyz2.X;
                minX = xyz1.X;
            }

            if (xyz1.Y > xyz2.Y)
            {
                minY = xyz2.Y;
                maxY = xyz1.Y;
            }
            else
            {
                maxY = xyz2.Y;
                minY = xyz1.Y;
            }
            pts[0] = new XYZ(minX, minY, 0); ;
            pts[1] = new XYZ(maxX, maxY, 0); ;
            return pts;
        }


        /// <summary>
        /// Builds an Outline whose XY extents come from the two points in either order and whose Z
        /// runs from viewRanges[0] to viewRanges[1], such as the pair returned by
        /// GetViewRangeToNextLevel or GetRealViewRange. viewRanges needs at least two entries.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Outline CreatOutLine(double[] viewRanges, XYZ point1, XYZ point2)
        {
            Outline resultLine = null;
            XYZ[] pts = CompareXYZ(point1, point2);
            XYZ outPoint1 = new XYZ(pts[0].X, pts[0].Y, viewRanges[0]);
            XYZ outPoint2 = new XYZ(pts[1].X, pts[1].Y, viewRanges[1]);
            resultLine = new Outline(outPoint1, outPoint2);
            return resultLine;
        }


        /// <summary>
        /// For a plan view, returns [bottom, top] in feet. Bottom is the height of the view's
        /// level, read from its parameter named 立面. Top is 5 mm below the next higher level.
        /// Returns null for any non-plan view.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double[] GetViewRangeToNextLevel(View view, bool beConnFixtures = false)
        {
            if (view is ViewPlan == false)
            {
                return null;
            }
            var doc = view.Document;
            double[] viewRanges = new double[2];
            //获取左下角标高点的高度。
            if (view.GenLevel.GetParameter("立面") != null)
            {
                // If the level lacks that parameter, bottom stays 0.
                var value = view.GenLevel.GetParameter("立面");
                viewRanges[0] = value.AsDouble();
            }

            SystemElementFilter filter = new SystemElementFilter(doc);
            var collector = filter.GetElementsByBICategory(BuiltInCategory.OST_Levels).ToList();
            // A SortedSet keeps the heights ascending and drops duplicates, so levels at the same
            // height count once and the walk below meets them in order.
            SortedSet<double> lstHight = new SortedSet<double>();
            foreach (var item in collector)
            {
                if (item is Level && item.GetParameter("立面") != null)
                {
                    var value = item.GetParameter("立面");
                    lstHight.Add(value.AsDouble());
                }
            }
            bool isFondMin = false;
            // The walk finds the height equal to bottom and takes the one right after it. Example:
            // heights 0, 10 and 20 ft with bottom 10 give top 20 − 5/304.8 ≈ 19.984 ft.
            foreach (var item in lstHight)
            {
                if (isFondMin)
                {
                    viewRanges[1] = item - 5.0 / 304.8;
                    break;
                }
                // Exact double equality is used here; bottom was read from the same parameter, so
                // the view's own level matches itself.
                if (item == viewRanges[0])
                {
                    isFondMin = true;
                }

            }
            // If no higher level was found, top is still 0 or does not exceed bottom, and the
            // range falls back to bottom + 3000 mm, about 9.843 ft.
            if (viewRanges[1] <= viewRanges[0])
            {
                viewRanges[1] = viewRanges[0] + 3000.0 / 304.8;
            }
            // beConnFixtures lowers bottom by 1500 mm (about 4.921 ft) after top is fixed, so the
            // range is widened downward only.
            if (beConnFixtures)
            {
                viewRanges[0] = viewRanges[0] - 1500.0 / 304.8;
            }
            return viewRanges;
        }

        #region 获取所有链接模型的方法

        /// <summary>
        /// 获取当前文档中所有导入的模型
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Element> GetElements(Document document)
        {
            // Returns every RevitLinkInstance element in the document.
            return new FilteredElementCollector(document)
                .OfClass(typeof(RevitLinkInstance))
                .ToElements()
                .ToList();
        }
        /// <summary>
        /// 得到链接模型的Document集合
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<Document> GetLinkDocuments(Document document)
        {
            // The collector already filters by this class; the type check only narrows the static
            // type for the list.
            List<Element> elements = GetElements(document);
            List<RevitLinkInstance> instances = new List<RevitLinkInstance>();
            foreach (var element in elements)
            {
                if (element is RevitLinkInstance)
                {
                    instances.Add(element as RevitLinkInstance);
                }
            }
            // Returns null when the document has no link instances, otherwise one document per
            // instance. GetLinkDocument yields null for a link that is not loaded, which is why
            // callers skip null entries. The Select is lazy, so the documents are fetched each
            // time the result is enumerated.
            return instances != null && elements.Any()
                ? instances.Select(ins => ins.GetLinkDocument())
                : null;
        }
        /// <summary>
        /// 得到相交的元素集合
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Element> GetLinkIntersectsElemet(Document doc, BoundingBoxIntersectsFilter filter)
        {
            List<Element> elements = new List<Element>();
            // Runs the same filter in every loaded linked document and concatenates the hits.
            var docs = GetLinkDocuments(doc);
            if (docs != null)
            {
                foreach (var linkDocument in docs)
                {
                    if (linkDocument == null) continue;

                    var lisetFilter = GetElementsFormLinkedDoc(linkDocument, filter);
                    elements.AddRange(lisetFilter);
                }
            }
            return elements;
        }

        /// <summary>
        /// 得到相交的元素集合
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="elem"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Element> GetIntersectsElement(Document doc, Element elem)
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            // With inverted set to false, the filter keeps elements whose geometry intersects
            // elem. elem itself is then excluded.
            ElementIntersectsElementFilter filter = new ElementIntersectsElementFilter(elem, false);
            collector.WherePasses(filter);
            ICollection<ElementId> excludeids = new List<ElementId>() { elem.Id };
            return collector.Excluding(excludeids).ToElements().ToList();
        }
        /// <summary>
        /// 得到相交的元素集合
        /// </summary> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Element> GetIntersectsElementForLinkDoc(Document doc, Element elem)
        {
            List<Element> elements = new List<Element>();
            // Runs the same intersection test against each loaded linked document and collects the
            // hits from all of them.
            var docs = GetLinkDocuments(doc);
            if (docs != null)
            {
                foreach (var linkDocument in docs)
                {
                    if (linkDocument == null) continue;
                    FilteredElementCollector collector = new FilteredElementCollector(linkDocument);
                    ElementIntersectsElementFilter filter = new ElementIntersectsElementFilter(elem, false);
                    collector.WherePasses(filter);
                    ICollection<ElementId> excludeids = new List<ElementId>() { elem.Id };
                    elements.AddRange(collector.Excluding(excludeids).ToElements().ToList());
                }
            }
            return elements;
        }

        /// <summary>
        /// Applies any ElementFilter to the whole given document and returns the matches; the link
        /// helpers above call it once per linked document.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<Element> GetElementsFormLinkedDoc(Document doc, ElementFilter filter)
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            return collector.WherePasses(filter).ToElements();
        }


        #endregion

        #region 判断点是否位于线的下方点

        /// <summary>
        /// 判断给定的线是否在给定的点的上方
        /// 
        /// </summary>
        /// <param name="pipeline">空间线</param>
        /// <param name="point">要检验的目标点</param>
        /// <returns>如果改点的值大于等于线的值，返回true;反之返回false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool judgePointIsAnotherLine(Line pipeline, XYZ point)
        {
            #region
            bool result = false;
            // Tells whether point lies on the positive side of the line in plan: above it in Y for
            // horizontal or sloped lines, and to its right in X for vertical ones. Only X and Y
            // are used, and a point exactly on the line gives false.
            XYZ start = pipeline.GetEndPoint(0);
            XYZ end = pipeline.GetEndPoint(1);

            Line targetLine = Line.CreateBound(start, end);
            //判断点是否在该直线的上方
            if (Math.Abs(start.Y - end.Y) < 0.000001)
            {
                // Horizontal case, where the end Y values agree within 1e-6. Example: for a line
                // at Y 2, a point at Y 3 gives true and a point at Y 1 gives false.
                if (point.Y > start.Y)
                    result = true;
                else if (point.Y < start.Y)
                    result = false;
            }
            else if (Math.Abs(start.X - end.X) < 0.0000001)
            {
                // Vertical case, where the end X values agree within 1e-7: true when the point has
                // the larger X.
                if (start.X > point.X)
                    result = false;
                else if (start.X < point.X)
                    result = true;
            }
            else if (start.Y != end.Y && start.X != end.X)
            {
                // Both slope branches call isAnotherSite, so the sign of the slope does not change
                // the test.
                if (lookForK(start, end) < 0.000001)
                {
                    result = isAnotherSite(start, end, point);

                }
                else if (lookForK(start, end) > 0.000001)
                {
                    result = isAnotherSite(start, end, point);
                }


            }
            return result;
            #endregion
        }

        /// <summary>
        /// True when point lies strictly above the infinite line through p1 and p2, measured in Y
        /// at the point's X. Example: p1 (0,0), p2 (2,2) and point (0,1) give 1 − 0 − 1·(0 − 0) = 1
        /// &gt; 0, so true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool isAnotherSite(XYZ p1, XYZ p2, XYZ point)
        {
            #region
            bool result = false;
            double k = lookForK(p1, p2);

            if ((point.Y - p1.Y - k * (point.X - p1.X)) > 0)
                result = true;

            return result;
            #endregion
        }


        /// <summary>
        /// Returns the plan slope dy/dx of the segment. A vertical segment divides by zero;
        /// judgePointIsAnotherLine screens those out before calling this.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double lookForK(XYZ start, XYZ end)
        {
            #region
            double sx = start.X;
            double ex = end.X;
            double sy = start.Y;
            double ey = end.Y;

            double k = 0;


            //求K
            k = ((ey - sy) / (ex - sx));
            return k;
            #endregion
        }
        #endregion

        #region 查找管线的直径

        /// <summary>
        /// 查找管线的直径或矩形管的宽度
        /// </summary>
        /// <param name="elem">管线</param>
        /// <returns>从管线的ConnectorManager得到</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double getDiameterOrWitdh(Element elem)
        {
            // Returns a horizontal size in feet: pipe diameter, the duct value from
            // PipeExtend.GetWeightOrDiameter, conduit diameter or cable tray width. Any other
            // element gives 0.
            double diameter = 0;

            if (elem is Pipe)
            {
                PipeExtend<Pipe> pipe = new PipeExtend<Pipe>(elem as Pipe);
                diameter = pipe.GetDiameter();
            }
            else if (elem is Duct)
            {
                PipeExtend<Duct> duct = new PipeExtend<Duct>(elem as Duct);
                diameter = duct.GetWeightOrDiameter();
            }
            // This is a separate if chain, so pipes and ducts pass through it unchanged, while
            // conduits and trays overwrite the 0 default.
            if (elem is Conduit)
            {
                Conduit conduit = elem as Conduit;
                diameter = conduit.GetParameter(BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM).AsDouble();
            }
            else if (elem is CableTray)
            {
                CableTray cableTray = elem as CableTray;
                diameter = cableTray.GetParameter(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM).AsDouble();
            }

            return diameter;
        }


        /// <summary>
        /// 查找管线的直径或者矩形管道的高度
        /// </summary>
        /// <param name="elem">管线</param>
        /// <returns>从管线的参数里得到</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double getDiameterOrHeight(Element elem)
        {
            // Vertical counterpart of getDiameterOrWitdh: pipe diameter, the duct value from
            // PipeExtend.GetHeightOrDiameter, conduit diameter or cable tray height. Any other
            // element gives 0.
            double diameter = 0;

            if (elem is Pipe)
            {
                PipeExtend<Pipe> pipe = new PipeExtend<Pipe>(elem as Pipe);
                diameter = pipe.GetDiameter();
            }
            else if (elem is Duct)
            {
                PipeExtend<Duct> duct = new PipeExtend<Duct>(elem as Duct);
                diameter = duct.GetHeightOrDiameter();
            }
            if (elem is Conduit)
            {
                Conduit conduit = elem as Conduit;
                diameter = conduit.GetParameter(BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM).AsDouble();
            }
            else if (elem is CableTray)
            {
                CableTray cableTray = elem as CableTray;
                diameter = cableTray.GetParameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM).AsDouble();
            }
            return diameter;
        }

        #endregion

        /// <summary>
        /// Classifies ducts by the shape of each duct's start connector. Returns 1 when all are
        /// round and 2 when all are rectangular. Returns −1 for a null or empty list, for a first
        /// shape that is neither of those, or for any mix, so oval ducts give −1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int CheckDuctShape(List<Duct> ductList)
        {
            if (ductList == null || ductList.Count < 1)
                return -1;

            var ductFirst = new PipeExtend<Duct>(ductList[0]);
            // Shape names come from GetConnectorSharpName, so these literals must match the
            // strings it returns.
            string dfirstConnectorName = GetConnectorSharpName(ductFirst.StartConnector.Connector);
            if (dfirstConnectorName != "矩形" && dfirstConnectorName != "圆形")
                return -1;

            foreach (var item in ductList)
            {
                var ductTemp = new PipeExtend<Duct>(item);
                string connectorName = GetConnectorSharpName(ductTemp.StartConnector.Connector);

                if (connectorName != dfirstConnectorName)
                    return -1;
            }
            // Only the round name can remain here, since every other shape already returned −1.
            if (dfirstConnectorName != "矩形")
                return 1;
            return 2;
        }

        /// <summary>
        /// Turns a duct's LevelOffset into the offset of its top (1), centre (2) or bottom (3) by
        /// adding or subtracting half the height from PipeExtend. Any other number returns 0.
        /// Example: offset 10 ft and height 2 ft give 11, 10 and 9.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetDuctOffset(Duct duct, int alignTypeNum)
        {
            var ductInfoLH = new PipeExtend<Duct>(duct);
            double height = 0;

            switch (alignTypeNum)
            {
                case 1:
                    height = ductInfoLH.GetHeightOrDiameter() / 2 + duct.LevelOffset;
                    break;
                case 2:
                    height = duct.LevelOffset;
                    break;
                case 3:
                    height = duct.LevelOffset - ductInfoLH.GetHeightOrDiameter() / 2;
                    break;
            }
            return height;
        }

        /// <summary>
        /// 获取管道的的连接件
        /// </summary>
        /// <param name="mepCurve"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Connector> GetCurveEndConnectors(MEPCurve mepCurve)
        {
            // Returns only the End connectors of the curve, leaving out Curve-type connectors
            // along its body.
            List<Connector> endconns = new List<Connector>();
            ConnectorSetIterator conns = mepCurve.ConnectorManager.Connectors.ForwardIterator();
            while (conns.MoveNext())
            {
                Connector conn = conns.Current as Connector;
                if (null != conn)
                {
                    if (ConnectorType.End == conn.ConnectorType)
                    {
                        endconns.Add(conn);
                    }
                }
            }
            return endconns;
        }

        /// <summary>
        /// 获取构件上方最近的标高
        /// </summary>
        /// <param name="doc">文档</param>
        /// <param name="dCurElevation">构件原本标高</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetNearTopElevation(Document doc, double dCurElevation)
        {
            // Finds the lowest level strictly above dCurElevation, using CommonHelp's tolerance
            // comparisons. Example: with levels at 0, 10 and 20 ft, a height of 12 ft gives 20. A
            // height of 25 ft finds none and returns 25 + 3000 mm, about 34.84 ft.
            IList<Element> levels = new FilteredElementCollector(doc).OfClass(typeof(Level)).ToElements();

            double dElevation = 0;
            Level levelCur = null;
            double diff = Double.MaxValue;
            for (int i = 0; i < levels.Count; i++)
            {
                dElevation = ((levels[i] as Level).Elevation);
                // Levels at or below the current height, within tolerance, are skipped, so a level
                // exactly at dCurElevation is never returned.
                if (CommonHelp.Lessthan_Or_Equal(dElevation, dCurElevation))
                    continue;

                double dDiff = dElevation - dCurElevation;
                // Keeps the smallest positive gap seen so far together with its level.
                if (CommonHelp.LessThan(dDiff, diff))
                {
                    levelCur = levels[i] as Level;
                    diff = dDiff;
                }
            }
            // If diff is still MaxValue, no level qualified, including when the document has no
            // levels, and the fallback is 3000 mm above the input.
            if (!CommonHelp.IsEqual(diff, Double.MaxValue))
                return levelCur.Elevation;
            else
                return dCurElevation + 3000 / 304.8;
        }



        /// <summary>
        /// Returns the plan outline at Z 0 of the instance's footprint as four edges. When the hand
        /// direction is axis-aligned, this is the bounding box's own rectangle; otherwise it is the
        /// rotated rectangle inscribed in the box with its corners on the box edges. Returns null
        /// for a box under 1 mm in X or Y, or when no direction fits.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<LineExtend> GetFamilyInstanceBox(FamilyInstance fi)
        {
            Document doc = fi.Document;
            View view = doc.ActiveView;

            List<LineExtend> lsRet = new List<LineExtend>();

            var dirHand = fi.HandOrientation.Normalize();
            var dirFacing = fi.FacingOrientation;

            BoundingBoxXYZ bbConn = fi.get_BoundingBox(view);//获取要素最小包围盒

            // A box thinner than 1 mm in either plan axis is treated as having no usable
            // footprint.
            if (Math.Abs(bbConn.Max.X - bbConn.Min.X) < 1.0 / 304.8 ||
                Math.Abs(bbConn.Max.Y - bbConn.Min.Y) < 1.0 / 304.8)
                return null;

            double width = bbConn.Max.X - bbConn.Min.X;
            double height = bbConn.Max.Y - bbConn.Min.Y;

            var outLines = new List<LineExtend>();
            // p0 is top-left, p1 top-right, p2 bottom-right and p3 bottom-left, all at Z 0; the
            // outline runs p0→p1→p2→p3→p0.
            XYZ p0 = new XYZ(bbConn.Min.X, bbConn.Max.Y, 0);
            XYZ p1 = CommonHelp.SetZValue(bbConn.Max, 0);         // up
            XYZ p2 = new XYZ(bbConn.Max.X, bbConn.Min.Y, 0);
            XYZ p3 = CommonHelp.SetZValue(bbConn.Min, 0);         // bottom

            outLines.Add(new LineExtend(p0, p1));
            outLines.Add(new LineExtend(p1, p2));
            outLines.Add(new LineExtend(p2, p3));
            outLines.Add(new LineExtend(p3, p0));

            // 如果是标准方向的矩形，就不进行旋转的变换处理了
            if (dirHand.IsAlmostEqualTo(XYZ.BasisX) || dirHand.IsAlmostEqualTo(-1 * XYZ.BasisX) ||
                dirHand.IsAlmostEqualTo(XYZ.BasisY) || dirHand.IsAlmostEqualTo(-1 * XYZ.BasisY))
            {
                // With the hand direction along ±X or ±Y, the box already matches the footprint,
                // so its rectangle is returned as is.
                return outLines;
            }
            // 否则需要计算出偏移了的点。
            XYZ dir = null;
            // dir is made to point right and down (X > 0, Y < 0). The hand direction is used when
            // it lies strictly in the second or fourth quadrant, otherwise the facing direction,
            // negated where needed.
            if (dirHand.X < 0 && dirHand.Y > 0)
                dir = -1 * dirHand;
            else if (dirHand.X > 0 && dirHand.Y < 0)
                dir = dirHand;
            else if (dirFacing.X < 0 && dirFacing.Y > 0)
                dir = -1 * dirFacing;
            else if (dirFacing.X > 0 && dirFacing.Y < 0)
                dir = dirFacing;

            // If neither direction lies strictly in those quadrants, the rotated construction
            // cannot be set up, and the method returns null.
            if (dir == null)
            {
                return null;
            }

            // This is the counter-clockwise angle from dir to +X. Since dir lies below the X axis,
            // it equals the tilt of the rectangle's side along dir, between 0 and π/2.
            double angle = GetAngleOnPlaneTo(dir, XYZ.BasisX, XYZ.BasisZ);

            // 下面公式，一切看在数学的份上。
            double distance_1 = (Math.Tan(angle) * height - width) / (Math.Pow(Math.Tan(angle), 2) - 1);
            // distance_1 is the horizontal run of the side along dir and distance_2 is its drop.
            // Example: a 4 × 2 rectangle tilted 30° has a 4.464 × 3.732 box. Then distance_1 =
            // (0.5774·3.732 − 4.464)/(0.3333 − 1) ≈ 3.464 and distance_2 ≈ 2.0, and 3.464² + 2² =
            // 4², the side length.
            double distance_2 = distance_1 * Math.Tan(angle);

            //矩形顶点偏移的点：左上顶点p4   偏移到竖边上点p5
            XYZ p4 = p0.Add((p1.Subtract(p0)).Normalize() * (width - distance_1));
            // p4 lies on the top edge, width − distance_1 in from the left (1.0 in the example).
            // p5 lies on the right edge, distance_2 down from the top-right corner (2.0). So p4→p5
            // is the side along dir.
            XYZ p5 = p1.Add((p2.Subtract(p1)).Normalize() * distance_2);

            //矩形顶点偏移的点：右下顶点p7 偏移到底边上点p8
            XYZ p7 = p2.Add((p3.Subtract(p2)).Normalize() * (width - distance_1));
            // p7 and p8 mirror p4 and p5 on the bottom and left edges, giving the opposite corners
            // of the rotated rectangle.
            XYZ p8 = p3.Add((p0.Subtract(p3)).Normalize() * distance_2);

            // The edges run p4→p5→p7→p8→p4, a closed loop in the same clockwise sense as the box
            // outline.
            lsRet.Add(new LineExtend(p4, p5));
            lsRet.Add(new LineExtend(p5, p7));
            lsRet.Add(new LineExtend(p7, p8));
            lsRet.Add(new LineExtend(p8, p4));

            return lsRet;
        }

        /// <summary>
        /// 获取视图的范围（相当于Z轴上可以操作的范围）。
        /// </summary>
        /// <param name="view">视图</param>
        /// <returns>视图范围。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double[] GetRealViewRange(View view)
        {
            // For a plan view, returns [bottom, top] from the view range: top is the cut plane
            // height and bottom is the bottom clip plane height. Returns null for non-plan views.
            if (view is ViewPlan == false)
            {
                return null;
            }
            var doc = view.Document;
            double[] viewRanges = new double[2];

            ViewPlan curViewPlan = view as ViewPlan;
            //获取视图图形中所有的方式点标高
            PlanViewRange viewRange = curViewPlan.GetViewRange();

            ElementId id = viewRange.GetLevelId(PlanViewPlane.TopClipPlane);  //视图中的顶部标高
            // 30.0 is the top used when the cut plane's level id does not resolve to a Level.
            double cutDepth = 30.0;

            //剖切面标高
            ElementId viewDepthElementIdPrimary = viewRange.GetLevelId(PlanViewPlane.CutPlane);  //获取视图中的剖切面标高
            if (viewDepthElementIdPrimary != null && doc.GetElement(viewDepthElementIdPrimary) is Level)
            {
                Level levelPrimary = (doc.GetElement(viewDepthElementIdPrimary) as Level);
                // The cut height is the level's elevation plus the cut plane offset; for example,
                // level 10 ft with offset 4 ft gives 14 ft.
                cutDepth = levelPrimary.Elevation + viewRange.GetOffset(PlanViewPlane.CutPlane);//得到剖切面的高度。

            }
            viewRanges[1] = cutDepth;
            // A non-positive level id means the cut plane has no level, and top becomes
            // Int32.MaxValue, leaving the range open upward.
            if (viewDepthElementIdPrimary.IntegerValue <= 0)
            {
                viewRanges[1] = Int32.MaxValue;
            }

            //底标高
            ElementId bottoomId = viewRange.GetLevelId(PlanViewPlane.BottomClipPlane);
            // Likewise, a bottom clip plane without a level gives Int32.MinValue. Otherwise bottom
            // is that level's elevation plus the plane's offset.
            if (bottoomId.IntegerValue <= 0)
            {
                viewRanges[0] = Int32.MinValue;
            }
            else
            {
                double offET = viewRange.GetOffset(PlanViewPlane.BottomClipPlane); //获取视图中下标高的偏移量
                Level levelET = (doc.GetElement(bottoomId) as Level);
                double leveETValue = levelET.Elevation;
                viewRanges[0] = leveETValue + offET;
            }

            return viewRanges;
        }



        /// <summary>
        /// 根据管线的标高差将管线分为从上到下两段
        /// </summary>
        /// <param name="list">管线列表</param>
        /// <returns>高的管线存第一个中，低的管线存第二个中</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Pipe> judgeWhitchPipeIsHigh(List<Pipe> list)
        {
            // Orders the first two pipes higher-first by comparing the sum of each pipe's two end
            // Z values. On a tie within 1e-7, the second pipe is put first. The list needs at
            // least two curve-based pipes; extra ones are ignored.
            List<Pipe> listResult = new List<Pipe>();
            double h1 = (list.ElementAt(0).Location as LocationCurve).Curve.GetEndPoint(0).Z + (list.ElementAt(0).Location as LocationCurve).Curve.GetEndPoint(1).Z;
            double h2 = (list.ElementAt(1).Location as LocationCurve).Curve.GetEndPoint(0).Z + (list.ElementAt(1).Location as LocationCurve).Curve.GetEndPoint(1).Z;
            // Example: pipe A ends at Z 3 and 5 (sum 8) and pipe B at Z 2 and 4 (sum 6), so A goes
            // first.
            Pipe hightPipeline = (h1 - h2) >= 0.0000001 ? list.ElementAt(0) : list.ElementAt(1);
            Pipe lowPipeline = (h1 - h2) < 0.0000001 ? list.ElementAt(0) : list.ElementAt(1);
            listResult.Add(hightPipeline);
            listResult.Add(lowPipeline);

            return listResult;
        }

        /// <summary>
        /// 判断某一点是否在一个封闭图形内部
        /// </summary>
        /// <param name="pt">要判断的点</param>
        /// <param name="lstPts">多边形点的集合</param>
        /// <returns>在多边形内部为true，在多边形外部为false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Contains(XYZ pt, List<XYZ> lstPts)
        {
            //利用射线法判断此点是否在多边形内部
            int intersectionCount = 0;
            // Uses ray casting in +Y: it counts polygon edges crossed directly above the point,
            // and an odd count means inside. Fewer than three points is never inside. The points
            // form a closed loop, with the last joined back to the first.
            if (lstPts.Count < 3) return false;
            for (int i = 0; i < lstPts.Count; i++)
            {
                // This branch runs the same test for the closing edge from the last vertex back to
                // the first.
                if (i == lstPts.Count - 1)
                {
                    double k = (lstPts[0].Y - lstPts[i].Y) / (lstPts[0].X - lstPts[i].X);
                    // The half-open X interval counts a vertex shared by two edges only once. A
                    // vertical edge, whose two X values are equal, never satisfies it.
                    bool c1 = lstPts[i].X <= pt.X && pt.X < lstPts[0].X;
                    bool c2 = lstPts[0].X <= pt.X && pt.X < lstPts[i].X;
                    // c3 checks that the edge's Y at the point's X lies above the point, meaning
                    // the upward ray hits this edge.
                    bool c3 = pt.Y < (k * (pt.X - lstPts[i].X) + lstPts[i].Y);

                    if ((c1 || c2) && c3)
                    {
                        intersectionCount++;
                    }
                    continue;
                }
                else
                {
                    double k = (lstPts[i + 1].Y - lstPts[i].Y) / (lstPts[i + 1].X - lstPts[i].X);
                    bool c1 = lstPts[i].X <= pt.X && pt.X < lstPts[i + 1].X;
                    bool c2 = lstPts[i + 1].X <= pt.X && pt.X < lstPts[i].X;
                    bool c3 = pt.Y < (k * (pt.X - lstPts[i].X) + lstPts[i].Y);

                    if ((c1 || c2) && c3)
                    {
                        intersectionCount++;
                    }
                }
            }
            // Example: for the square (0,0), (2,0), (2,2), (0,2), the point (1,1) crosses only the
            // top edge, count 1, so it is inside. The point (3,1) crosses nothing, so it is
            // outside.
            return (intersectionCount % 2) != 0;
        }

        /// <summary>
        /// 获取水平向量在XY平面内的垂直向量
        /// </summary>
        /// <param name="hVector">水平向量</param>
        /// <returns>垂直向量</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ GetVectorByHorizontal(XYZ hVector)
        {
            XYZ vector = new XYZ();
            XYZ basisZ = new XYZ(0, 0, 1);
            // Z × hVector turns a horizontal vector 90° counter-clockwise in plan without
            // normalizing: (1,0,0) gives (0,1,0) and (2,0,0) gives (0,2,0).
            vector = basisZ.CrossProduct(hVector);
            return vector;
        }

        /// <summary>
        /// 获取指定高度上方最近的标高
        /// </summary>
        /// <param name="doc">文档</param>
        /// <param name="dElevation">高度</param>
        /// <returns>标高</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Level GetUpLevelByElevation(Document doc, double dElevation)
        {
            Level level = null;
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            List<Level> levels = collector.OfClass(typeof(Level)).Cast<Level>().ToList();
            // Levels are keyed by their distance above dElevation, so the first key is the closest
            // level above. Levels at or below are ignored, and the result is null when none is
            // above.
            SortedDictionary<double, Level> dicLevels = new SortedDictionary<double, Level>();
            foreach (Level item in levels)
            {
                if (item.Elevation > dElevation)
                {
                    double diff = Math.Abs(item.Elevation - dElevation);
                    // Two levels at the same distance would share a key, so only the first one met
                    // is kept.
                    if (!dicLevels.ContainsKey(diff))
                    {
                        dicLevels.Add(diff, item);
                    }
                }
            }
            if (dicLevels.Count > 0)
            {
                level = dicLevels.First().Value;
            }
            return level;
        }

        /// <summary>
        /// 获取当前视图标高的高度
        /// </summary>
        /// <param name="doc">文档</param>
        /// <returns>高度</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetCurrentdElevation(Document doc)
        {
            // Reads the active view's GenLevel, so the active view must have an associated level,
            // such as a plan.
            return doc.ActiveView.GenLevel.ProjectElevation;
        }

        /// <summary>
        /// 获取文本的宽度
        /// </summary>
        /// <param name="doc">文档</param>
        /// <param name="txtNote">文本</param>
        /// <returns>宽度</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetTextNoteWidth(Document doc, TextNote txtNote)
        {
            double txtWidth = 0;

            // Multiplies the note's width by the view scale; for example, a width of 0.01 ft in a
            // 1:100 view gives 1 ft.
            txtWidth = txtNote.Width * doc.ActiveView.Scale;
            return txtWidth;
        }

        #region 创建注释文字

        /// <summary>
        /// 创建一个注释文字
        /// </summary>
        /// <param name="doc">文档</param>
        /// <param name="strTextNode">文字内容</param>
        /// <param name="startPoint">插入点点</param>
        /// <param name="textNoteType">文字类型</param>
        /// <returns>文字对象</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static TextNote HYCreatTextNote(Document doc, string strTextNode, XYZ startPoint, TextNoteType textNoteType)
        {
            TextNote txtNote = null;

            // Setting LEADER_OFFSET_SHEET to 1 changes the text type itself, and therefore every
            // note of that type. The parameter must exist on the type.
            Parameter parm = textNoteType.GetParameter(BuiltInParameter.LEADER_OFFSET_SHEET);
            parm.Set(1);// 调整偏移距离
            View view = doc.ActiveView;

            txtNote = TextNote.Create(doc, view.Id, startPoint, strTextNode, textNoteType.Id);

            return txtNote;
        }
        #endregion

        /// <summary>
        /// Returns level when one is given; otherwise falls back to the nearest level at or below
        /// xyz via GetLevelCloses.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Level GetLevelClose(Level level, XYZ xyz, Document doc)
        {
            if (level != null)
                return level;
            else
                return GetLevelCloses(xyz, doc);
        }

        /// <summary>
        /// 求向量1到向量2，在以 planeNormal 为法线的平面上的投影夹角（弧度）
        /// </summary>
        /// <param name="vectorStart">向量1</param>
        /// <param name="vectorEnd">向量2</param>
        /// <param name="planeNormal">平面的法线</param>  
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetAngleOnPlaneTo(XYZ vectorStart, XYZ vectorEnd, XYZ planeNormal)
        {
            // AngleOnPlaneTo measures counter-clockwise about planeNormal and returns radians from
            // 0 up to 2π. For example, +X to +Y about +Z is π/2, and +Y to +X is 3π/2.
            return vectorStart.AngleOnPlaneTo(vectorEnd, planeNormal);
        }

        /// <summary>
        /// 根据族名称得到族类型
        /// </summary>
        /// <param name="FolderName"></param>
        /// <param name="fsName"></param>
        /// <param name="doc"></param>
        /// <param name="loadMSG"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FamilySymbol GetFamilySymbolByName(string FolderName, string fsName, Document doc, ref string loadMSG)
        {
            FamilySymbol fs = null;
            // Finds a family symbol by name, loading it if needed, and reports problems through
            // loadMSG. An empty name or a missing .rfa file sets a message and returns null.
            if (string.IsNullOrEmpty(fsName))
            {
                loadMSG = "绑定的族名称为空，请检查POM设置";
                return fs;
            }

            // A symbol already in the document is returned directly, without reading any file.
            fs = FamilyHelper.GetFamilySymbol(fsName, doc);

            if (fs == null)
            {
                // The path starts with InstallLocation immediately followed by "Data", then
                // Family, the folder and the name plus .rfa. InstallLocation therefore has to end
                // with a path separator.
                string path = Path.Combine(Product.InstallLocation + "Data", "Family", FolderName, fsName + ".rfa");

                if (!File.Exists(path))
                {
                    loadMSG = "未找到对应族文件，请检查POM设置";
                    return fs;
                }

                // The load runs in a SubTransaction, so an outer Transaction must be open.
                var suTransact = new SubTransaction(doc);
                suTransact.Start();

                Family fy = null;
                doc.LoadFamily(path, out fy);
                // When LoadFamily produces no family, the load is rolled back and null is returned
                // without setting loadMSG.
                if (fy == null)
                {
                    suTransact.RollBack();
                    return null;
                }
                // The symbol is looked up by name again after loading. It is null if the loaded
                // family has no type with that name.
                fs = FamilyHelper.GetFamilySymbol(fsName, doc);
                suTransact.Commit();
            }

            return fs;
        }

        /// <summary>
        /// 获取连接的连接器
        /// connector和connected是一对管道链接件
        /// </summary>
        /// <param name="connector"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Connector GetConnectConnector(Connector connector)
        {
            Connector connected = null;
            // An unconnected connector returns null straight away.
            if (connector.IsConnected)
            {
                ConnectorSet connectedConnectorSet = connector.AllRefs;
                ConnectorSetIterator connectedConnectorSetIterator = connectedConnectorSet.ForwardIterator();
                while (connectedConnectorSetIterator.MoveNext())
                {
                    Connector conn2 = connectedConnectorSetIterator.Current as Connector;
                    // Connectors owned by the same element, compared by UniqueId, are skipped, so
                    // only a partner on another element is returned.
                    if (null != conn2 && conn2.Owner.UniqueId != connector.Owner.UniqueId)
                    {
                        // Only End, Curve and MasterSurface partners count, and the first match
                        // wins.
                        if (conn2.ConnectorType == ConnectorType.End || conn2.ConnectorType == ConnectorType.Curve ||
                            conn2.ConnectorType == ConnectorType.MasterSurface)
                        {
                            connected = conn2;
                            break;
                        }
                    }
                }
            }
            return connected;
        }



        /// <summary>
        /// 设置族的偏移属性
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="builtInParam"></param>
        /// <param name="value"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetFamilyInstanceOffsetParam(Element elem,
            BuiltInParameter builtInParam, double value)
        {
            Parameter para = GetParameter(elem, builtInParam);
            // Missing or read-only parameters are skipped silently, so the call has no effect on
            // those elements.
            if (para != null && !para.IsReadOnly)
            {
                para.Set(value);
            }
        }


        /// <summary>
        /// 得到相连的元素
        /// </summary>
        /// <param name="connector"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Element GetConnected(Connector connector)
        {
            // Follows connector to the element on the other side. Ducts, pipes and cable trays are
            // returned directly. A transition fitting is walked through to its other connector, so
            // a run broken by transitions still reaches the next straight segment. Any other
            // neighbour gives null.
            if (connector == null)
            {
                return null;
            }

            Connector connected = connector.GetConnectedConnector();

            if (connected == null || connected.Owner == null)
            {
                return null;
            }

            if (connected.Owner is Duct || connected.Owner is Pipe ||
                connected.Owner is CableTray)
            {
                return connected.Owner;
            }
            else if (connected.Owner is FamilyInstance)
            {
                if ((connected.Owner as FamilyInstance).MEPModel != null)
                {
                    MechanicalFitting mf = (connected.Owner as FamilyInstance).MEPModel
                        as MechanicalFitting;
                    // Only MechanicalFitting transitions are walked through; other fittings, such
                    // as elbows or tees, end the search with null.
                    if (mf != null && mf.PartType == PartType.Transition)
                    {
                        foreach (Connector conn in
                            (connected.Owner as FamilyInstance).MEPModel.ConnectorManager.Connectors)
                        {
                            // The fitting's connector just arrived at, or one at the same origin
                            // within 1e-6, is skipped. The first other connector continues the
                            // walk recursively.
                            if (conn == connected || conn.Origin.IsAlmostEqualTo(connected.Origin, 0.000001)) { }
                            else
                                return GetConnected(conn);
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// 获取Fitting连接器
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Connector> GetElementAllConnector(Element elem)
        {
            ConnectorSetIterator iter = null;
            List<Connector> lstConn = new List<Connector>();
            // Returns all connectors of a family instance's MEP model; elements that are not
            // family instances give an empty list.
            if (elem is FamilyInstance)
            {
                ConnectorManager conMag = (elem as FamilyInstance).MEPModel.ConnectorManager;
                // A family instance without a connector manager also gives an empty list.
                if (conMag == null) return lstConn;
                iter = conMag.Connectors.ForwardIterator();

                while (iter.MoveNext())
                {
                    Connector conn = iter.Current as Connector;
                    if (conn != null)
                    {
                        lstConn.Add(conn);
                    }
                }
            }
            return lstConn;
        }



        /// <summary>
        /// 获取软风管的连接器
        /// </summary>
        /// <param name="flexDuct"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Connector> GetConnectorAll(FlexDuct flexDuct)
        {
            List<Connector> endconns = new List<Connector>();
            ConnectorSetIterator conns = flexDuct.ConnectorManager.Connectors.ForwardIterator();
            while (conns.MoveNext())
            {
                Connector conn = conns.Current as Connector;
                if (null != conn)
                {
                    // Both End and Curve connectors are kept, unlike in GetCurveEndConnectors.
                    if (ConnectorType.End == conn.ConnectorType ||
                        ConnectorType.Curve == conn.ConnectorType)
                    {
                        endconns.Add(conn);
                    }
                }
            }
            return endconns;
        }

        /// <summary>
        /// 获取风管的连接器
        /// </summary>
        /// <param name="duct"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Connector> GetConnectorAll(Duct duct)
        {
            List<Connector> endconns = new List<Connector>();
            ConnectorSetIterator conns = duct.ConnectorManager.Connectors.ForwardIterator();
            while (conns.MoveNext())
            {
                Connector conn = conns.Current as Connector;
                if (null != conn)
                {
                    // End and Curve connectors are both kept, so connectors along the duct body
                    // are included.
                    if (ConnectorType.End == conn.ConnectorType ||
                        ConnectorType.Curve == conn.ConnectorType)
                    {
                        endconns.Add(conn);
                    }
                }
            }
            return endconns;
        }


        /// <summary>
        /// 获取线管配件的连接器
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Connector> GetConduitFittingConnectors(Element element)
        {
            List<Connector> lsRetConnectors = new List<Connector>();
            var fi = element as FamilyInstance;
            // Elements that are not family instances give an empty list. Otherwise every connector
            // of the fitting is returned, with no filter on type or domain.
            if (fi == null)
            {
                return lsRetConnectors;
            }

            ConnectorSetIterator iter = fi.MEPModel.ConnectorManager.Connectors.ForwardIterator();

            while (iter.MoveNext())
            {
                Connector connector = iter.Current as Connector;

                lsRetConnectors.Add(connector);
            }
            return lsRetConnectors;
        }



        /// <summary>
        /// 设置族的Level属性
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="builtInParam"></param>
        /// <param name="levelId"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetFamilyInstanceLevelParam(Element elem,
            BuiltInParameter builtInParam, ElementId levelId)
        {
            Parameter para = GetParameter(elem, builtInParam);

            // Missing or read-only parameters are skipped without notice.
            if (para != null && !para.IsReadOnly)
            {
                para.Set(levelId);
            }
        }

        /// <summary>
        /// 元素特殊参数获取
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="parameterId"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Parameter GetParameter(Element elem, BuiltInParameter parameterId)
        {
            // get_Parameter returns null when the element lacks that built-in parameter, which the
            // Set helpers above check for.
            return elem.get_Parameter(parameterId);
        }

        /// <summary>
        /// 获取起始点，终止点，与距离，建立的终止点。
        /// </summary>
        /// <param name="startXYZ">起始</param>
        /// <param name="endXYZ">终止点</param>
        /// <param name="distance">距离</param>
        /// <returns>终止点以起始点为方向，与距离距离的点。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ GetXYZByDistance(XYZ startXYZ, XYZ endXYZ, double distance)
        {
            // Extends the segment beyond endXYZ: the direction from start to end is normalized,
            // then distance is added along it from endXYZ. Example: start (0,0,0), end (10,0,0)
            // and distance 2 give (12,0,0); a negative distance moves back toward the start.
            XYZ directionXYZ = (endXYZ - startXYZ).Normalize();
            XYZ newEndXYZ = endXYZ + distance * directionXYZ;

            return newEndXYZ;
        }

        #region 获取Connector



        /// <summary>
        /// 获取Fitting连接器
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="elem"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Connector GetElementConnector(Domain domain, Element elem)
        {
            ConnectorSetIterator iter = null;
            Connector lstConn = null;
            // Returns the first connector of a family instance in the requested domain, or null
            // when none matches or elem is not a family instance.
            if (elem is FamilyInstance)
            {
                ConnectorManager conMag = (elem as FamilyInstance).MEPModel.ConnectorManager;
                if (conMag == null) return null;
                iter = conMag.Connectors.ForwardIterator();
                while (iter.MoveNext())
                {
                    Connector conn = iter.Current as Connector;
                    if (conn != null && domain == conn.Domain)
                    {
                        lstConn = conn;
                        break;
                    }
                }
            }
            return lstConn;
        }




        /// <summary>
        /// 获取Fitting连接器
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="domain"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Connector> GetElementConnector(FamilyInstance elem, Domain domain)
        {
            ConnectorSetIterator iter = null;
            List<Connector> ret_connectorLst = new List<Connector>();
            // Returns every connector of the instance in the given domain, in iteration order; a
            // null instance gives an empty list.
            if (elem != null)
            {
                iter = elem.MEPModel.ConnectorManager.Connectors.ForwardIterator();
                while (iter.MoveNext())
                {
                    Connector conn = iter.Current as Connector;
                    if (conn != null)
                    {
                        if (conn.Domain == domain)
                        {
                            ret_connectorLst.Add(conn);
                        }
                    }
                }
            }
            return ret_connectorLst;
        }

        #endregion



        /// <summary>
        /// 创建软风管
        /// </summary>
        /// <param name="sourceFlexDuct">参考软风管</param>
        /// <param name="startXYZ">参考起点</param>
        /// <param name="endXYZ">参考终点</param>
        /// <returns>创建的软风管</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FlexDuct NewFlexDuct(FlexDuct sourceFlexDuct, XYZ startXYZ, XYZ endXYZ)
        {
            FlexDuct newFlexDuct = null;

            // Clones sourceFlexDuct in place and reshapes the clone to run from startXYZ to
            // endXYZ, so it keeps the source's type and parameters. Any null argument returns
            // null.
            if (sourceFlexDuct == null || startXYZ == null || endXYZ == null)
                return null;

            Document doc = sourceFlexDuct.Document;
            ICollection<ElementId> copyEles = ElementTransformUtils.CopyElement(doc, sourceFlexDuct.Id, new XYZ(0, 0, 0));

            // The copy returns the new ids, and the last one that is a flex duct ends up in
            // newFlexDuct.
            foreach (ElementId eleID in copyEles)
            {
                newFlexDuct = doc.GetElement(eleID) as FlexDuct;
            }

            // Regenerating before and after the location change makes the document reflect first
            // the copy, then the new end points, before the method returns.
            doc.Regenerate();

            if (newFlexDuct != null)
            {
                Line newLine = Line.CreateBound(startXYZ, endXYZ);
                LocationCurve location = newFlexDuct.Location as LocationCurve;
                location.Curve = newLine;
            }
            doc.Regenerate();
            return newFlexDuct;
        }

        /// <summary>
        /// Creates a flex duct directly from two points with the given type, then regenerates.
        /// Returns null when either point is null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FlexDuct NewFlexDuct(XYZ startXYZ, XYZ endXYZ, FlexDuctType flexDuctType, Document doc)
        {
            FlexDuct newFlexDuct = null;

            if (startXYZ == null || endXYZ == null)
                return null;
            IList<XYZ> pts = new List<XYZ>() { startXYZ, endXYZ };
            newFlexDuct = doc.Create.NewFlexDuct(pts, flexDuctType);

            doc.Regenerate();

            return newFlexDuct;
        }

        #region 求交点
        /// <summary>
        /// 得到空间两直线的交点
        /// </summary>
        /// <param name="pA"></param>
        /// <param name="pB"></param>
        /// <param name="pC"></param>
        /// <param name="pD"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ GetDLineP(XYZ pA, XYZ pB, XYZ pC, XYZ pD)
        {
            // Returns the point on line CD (through pC and pD) closest to line AB, which is their
            // intersection when the lines cross. With v1 = B − A and v2 = D − C, the vector (u,
            // −v, w) is v1 × (v1 × v2), the normal of the plane that holds AB and the common
            // perpendicular. t places the point of CD on that plane.
            double x0 = pA.X;
            double y0 = pA.Y;
            double z0 = pA.Z;
            double x1 = pB.X;
            double y1 = pB.Y;
            double z1 = pB.Z;
            double x2 = pC.X;
            double y2 = pC.Y;
            double z2 = pC.Z;
            double x3 = pD.X;
            double y3 = pD.Y;
            double z3 = pD.Z;
            double x = 0;
            double y = 0;
            double z = 0;
            double va1 = x1 - x0, vb1 = y1 - y0, vc1 = z1 - z0;
            double va2 = x3 - x2, vb2 = y3 - y2, vc2 = z3 - z2;
            double a0 = x0;
            double b0 = y0;
            double c0 = z0;
            double a1 = x2;
            double b1 = y2;
            double c1 = z2;
            double u = va1 * vb1 * vb2 - vb1 * vb1 * va2 - vc1 * vc1 * va2
                       + va1 * vc1 * vc2;
            double v = va1 * va1 * vb2 - va1 * vb1 * va2 - vb1 * vc1 * vc2
                       + vc1 * vc1 * vb2;
            double w = va1 * vc1 * va2 - va1 * va1 * vc2 - vb1 * vb1 * vc2
                       + vb1 * vc1 * vb2;
            // p is minus the dot product of that normal with A, so the numerator below works out
            // to the normal dotted with (A − C).
            double p = -a0 * u + b0 * v - c0 * w;
            double t;
            // A denominator near zero means the lines are parallel; t then falls back to 0 and pC
            // itself is returned.
            if (Math.Abs(u * va2 - v * vb2 + w * vc2) < 1e-6)
            {
                t = 0;
            }
            else
                t = (v * b1 - u * a1 - w * c1 - p) / (u * va2 - v * vb2 + w * vc2);
            // Example: A (0,0,0), B (1,0,0), C (2,−1,0), D (2,1,0) give u = 0, v = 2, w = 0 and p
            // = 0. Then t = (2·(−1))/(−2·2) = 0.5, giving (2,0,0).
            x = va2 * t + a1;
            y = vb2 * t + b1;
            z = vc2 * t + c1;
            return new XYZ(x, y, z);
        }
        #endregion
        /// <summary>
        /// 判断的某一参考平面是否竖直
        /// </summary>
        /// <param name="pipe1"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool isRiserPiping(Element pipe1)
        {
            bool flag = false;
            // Elements without a curve location are never risers.
            if (pipe1.Location is LocationCurve)
            {
                XYZ pipeStartPoint1 = (pipe1.Location as LocationCurve).Curve.GetEndPoint(0);
                XYZ pipeEndPoint1 = (pipe1.Location as LocationCurve).Curve.GetEndPoint(1);
                // The element counts as vertical when its ends agree in X and Y within 0.001 and
                // differ in Z by more than 0.005. This is looser than isRiserPipe, which uses
                // 0.0001 and 0.015.
                if (Math.Abs(pipeStartPoint1.X - pipeEndPoint1.X) < 0.001 && Math.Abs(pipeStartPoint1.Y - pipeEndPoint1.Y) < 0.001 && Math.Abs(pipeStartPoint1.Z - pipeEndPoint1.Z) > 0.005)
                {
                    flag = true;
                }
            }
            return flag;
        }

        /// <summary>
        /// 求两点之间的距离
        /// </summary>
        /// <param name="xyz1"></param>
        /// <param name="xyz2"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double DistanceTwoXYZ(XYZ xyz1, XYZ xyz2)
        {
            return xyz1.DistanceTo(xyz2);
        }

        /// <summary>
        /// 判断风管是否竖直
        /// </summary>
        /// <param name="duct"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsRiserDuct(Duct duct)
        {
            bool flag = false;
            XYZ ductStartPoint = (duct.Location as LocationCurve).Curve.GetEndPoint(0);
            XYZ ductEndPoint = (duct.Location as LocationCurve).Curve.GetEndPoint(1);
            // Uses the same tolerances as isRiserPipe: XY within 0.0001 and a Z difference over
            // 0.015. The location must be a curve.
            if (Math.Abs(ductStartPoint.X - ductEndPoint.X) < 0.0001 && Math.Abs(ductStartPoint.Y - ductEndPoint.Y) < 0.0001 && Math.Abs(ductStartPoint.Z - ductEndPoint.Z) > 0.015)
            {
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// 获取元素的第一个连接器
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Connector GetElementConnector(Element elem)
        {
            ConnectorSetIterator iter = null;
            Connector connector = null;
            // Returns the first connector of a family instance's MEP model, or null for other
            // elements or instances without connectors.
            if (elem is FamilyInstance)
            {
                iter = (elem as FamilyInstance).MEPModel.ConnectorManager.Connectors.ForwardIterator();
                while (iter.MoveNext())
                {
                    Connector conn = iter.Current as Connector;
                    if (conn != null)
                    {
                        connector = conn;
                        break;
                    }
                }
            }
            return connector;
        }

        /// <summary>
        /// 获取风管类型指定分组的布管规则
        /// </summary>
        /// <param name="pipeType"></param>
        /// <param name="num"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<RoutingPreferenceRule> GetSegmentRuleFitting(DuctType pipeType, int num)
        {
            RoutingPreferenceManager routingPreferenceManager = pipeType.RoutingPreferenceManager;
            RoutingPreferenceRuleGroupType groupType = RoutingPreferenceRuleGroupType.Undefined;
            // num picks the rule group: 0 segments, 1 elbows, 2 junctions, 3 crosses, 4
            // transitions, 5 rectangular-to-round transitions, and 6 junctions again. Any other
            // number gives an empty list.
            switch (num)
            {
                case 0:
                    groupType = RoutingPreferenceRuleGroupType.Segments;
                    break;
                case 1:
                    groupType = RoutingPreferenceRuleGroupType.Elbows;
                    break;
                case 2:
                    groupType = RoutingPreferenceRuleGroupType.Junctions;
                    break;
                case 3:
                    groupType = RoutingPreferenceRuleGroupType.Crosses;
                    break;
                case 4:
                    groupType = RoutingPreferenceRuleGroupType.Transitions;
                    break;
                case 5:
                    groupType = RoutingPreferenceRuleGroupType.TransitionsRectangularToRound;
                    break;
                case 6:
                    groupType = RoutingPreferenceRuleGroupType.Junctions;
                    break;
            }
            List<RoutingPreferenceRule> ruleList = new List<RoutingPreferenceRule>();
            // Rules are copied in priority order, index 0 first.
            if (groupType != RoutingPreferenceRuleGroupType.Undefined)
            {
                for (int i = 0; i < routingPreferenceManager.GetNumberOfRules(groupType); i++)
                {
                    ruleList.Add(routingPreferenceManager.GetRule(groupType, i));
                }
            }
            return ruleList;
        }

        /// <summary>
        /// 设置管道类型指定分组的布管规则
        /// </summary>
        /// <param name="pipeType"></param>
        /// <param name="num"></param>
        /// <param name="ruleList"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SetSegmentRuleFitting(PipeType pipeType, int num, IList<RoutingPreferenceRule> ruleList)
        {
            RoutingPreferenceManager routingPreferenceManager = pipeType.RoutingPreferenceManager;
            RoutingPreferenceRuleGroupType groupType = RoutingPreferenceRuleGroupType.Undefined;
            // Uses the same numbering as the getters, but only 0 to 4 for pipes. Other numbers add
            // nothing, and the method returns true in every case.
            switch (num)
            {
                case 0:
                    groupType = RoutingPreferenceRuleGroupType.Segments;
                    break;
                case 1:
                    groupType = RoutingPreferenceRuleGroupType.Elbows;
                    break;
                case 2:
                    groupType = RoutingPreferenceRuleGroupType.Junctions;
                    break;
                case 3:
                    groupType = RoutingPreferenceRuleGroupType.Crosses;
                    break;
                case 4:
                    groupType = RoutingPreferenceRuleGroupType.Transitions;
                    break;
            }
            if (groupType != RoutingPreferenceRuleGroupType.Undefined)
            {
                // New rules are appended after the group's existing rules, which are kept.
                foreach (RoutingPreferenceRule rule in ruleList)
                {
                    routingPreferenceManager.AddRule(groupType, rule);
                }
            }
            return true;
        }

        /// <summary>
        /// 设置风管类型指定分组的布管规则（先清空原有规则）
        /// </summary>
        /// <param name="ductType"></param>
        /// <param name="num"></param>
        /// <param name="ruleList"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SetSegmentRuleFitting(DuctType ductType, int num, IList<RoutingPreferenceRule> ruleList)
        {
            RoutingPreferenceManager routingPreferenceManager = ductType.RoutingPreferenceManager;
            RoutingPreferenceRuleGroupType groupType = RoutingPreferenceRuleGroupType.Undefined;
            switch (num)
            {
                case 0:
                    groupType = RoutingPreferenceRuleGroupType.Segments;
                    break;
                case 1:
                    groupType = RoutingPreferenceRuleGroupType.Elbows;
                    break;
                case 2:
                    groupType = RoutingPreferenceRuleGroupType.Junctions;
                    break;
                case 3:
                    groupType = RoutingPreferenceRuleGroupType.Crosses;
                    break;
                case 4:
                    groupType = RoutingPreferenceRuleGroupType.Transitions;
                    break;
                case 5:
                    groupType = RoutingPreferenceRuleGroupType.TransitionsRectangularToRound;
                    break;
                case 6:
                    groupType = RoutingPreferenceRuleGroupType.Junctions;
                    break;
            }
            // For ducts the group is emptied first, removing from the last index down so the
            // remaining indexes do not shift. ruleList is then added in order. The numbering
            // matches the duct getter, 0 to 6.
            for (int i = routingPreferenceManager.GetNumberOfRules(groupType) - 1; i >= 0; i--)
            {
                routingPreferenceManager.RemoveRule(groupType, i);
            }
            if (groupType != RoutingPreferenceRuleGroupType.Undefined)
            {
                foreach (RoutingPreferenceRule rule in ruleList)
                {
                    routingPreferenceManager.AddRule(groupType, rule);
                }
            }
            return true;
        }

        /// <summary>
        /// 获取管道类型指定分组的布管规则
        /// </summary>
        /// <param name="pipeType"></param>
        /// <param name="num"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<RoutingPreferenceRule> GetSegmentRuleFitting(PipeType pipeType, int num)
        {
            RoutingPreferenceManager routingPreferenceManager = pipeType.RoutingPreferenceManager;
            RoutingPreferenceRuleGroupType groupType = RoutingPreferenceRuleGroupType.Undefined;
            // Pipe groups use 0 to 4 only; 5 and 6, which the duct version accepts, give an empty
            // list here.
            switch (num)
            {
                case 0:
                    groupType = RoutingPreferenceRuleGroupType.Segments;
                    break;
                case 1:
                    groupType = RoutingPreferenceRuleGroupType.Elbows;
                    break;
                case 2:
                    groupType = RoutingPreferenceRuleGroupType.Junctions;
                    break;
                case 3:
                    groupType = RoutingPreferenceRuleGroupType.Crosses;
                    break;
                case 4:
                    groupType = RoutingPreferenceRuleGroupType.Transitions;
                    break;
            }
            List<RoutingPreferenceRule> ruleList = new List<RoutingPreferenceRule>();
            if (groupType != RoutingPreferenceRuleGroupType.Undefined)
            {
                for (int i = 0; i < routingPreferenceManager.GetNumberOfRules(groupType); i++)
                {
                    ruleList.Add(routingPreferenceManager.GetRule(groupType, i));
                }
            }
            return ruleList;
        }

        /// <summary>
        /// 获取族实例的所有平面
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="fi"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<PlanarFace> GetFamilyInstanceSurface(Document doc, FamilyInstance fi)
        {
            List<PlanarFace> lstFaces = new List<PlanarFace>();
            // ComputeReferences attaches a Reference to each face, and Options.View makes the
            // geometry match what the active view shows.
            Options options = new Options();
            options.ComputeReferences = true;
            options.View = doc.ActiveView;
            GeometryElement geoElem = fi.get_Geometry(options);
            List<GeometryObject> geoObjects = new List<GeometryObject>();
            IEnumerator<GeometryObject> enumerator = geoElem.GetEnumerator();
            while (enumerator.MoveNext())
            {
                geoObjects.Add(enumerator.Current);
            }
            // Top-level solids add their planar faces directly, and nested GeometryInstance
            // objects are expanded recursively. Curved faces and other geometry kinds are skipped.
            for (int i = 0; i < geoObjects.Count; i++)
            {
                GeometryObject geoObject = geoObjects[i];
                if (geoObject is GeometryInstance)
                {
                    GetGeometryInstanceFaces(geoObject, ref lstFaces);
                }
                else if (geoObject is Solid)
                {
                    Solid solid = geoObject as Solid;
                    lstFaces.AddRange(solid.Faces.OfType<PlanarFace>());
                }
            }
            return lstFaces;
        }

        /// <summary>
        /// 递归获取几何实例中的所有平面
        /// </summary>
        /// <param name="geoObject"></param>
        /// <param name="lstFaces"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void GetGeometryInstanceFaces(object geoObject, ref List<PlanarFace> lstFaces)
        {
            GeometryInstance geoInstance = geoObject as GeometryInstance;
            List<GeometryObject> geoObjects = new List<GeometryObject>();
            // GetInstanceGeometry returns the nested geometry already placed in model coordinates,
            // and deeper instances are unpacked the same way.
            IEnumerator<GeometryObject> enumerator = geoInstance.GetInstanceGeometry().GetEnumerator();
            while (enumerator.MoveNext())
            {
                geoObjects.Add(enumerator.Current);
            }
            foreach (object item in geoObjects)
            {
                if (item is GeometryInstance)
                {
                    GetGeometryInstanceFaces(item, ref lstFaces);
                }
                else if (item is Solid)
                {
                    Solid solid = item as Solid;
                    lstFaces.AddRange(solid.Faces.OfType<PlanarFace>());
                }
            }
        }

        /// <summary>
        /// 获取平面的单位法向量
        /// </summary>
        /// <param name="face"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ GetPlanarFaceNormal(PlanarFace face)
        {
            XYZ normal = XYZ.Zero;
            // A null face gives the zero vector; otherwise the face normal from
            // RevitVersionExtension is scaled to unit length.
            if (null == face)
            {
                return normal;
            }
            normal = RevitVersionExtension.FaceNormal(face).Normalize();
            return normal;
        }

        /// <summary>
        /// 获取风管的所有平面
        /// </summary>
        /// <param name="duct"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<PlanarFace> GetDuctSurface(Duct duct)
        {
            IList<PlanarFace> lstFaces = new List<PlanarFace>();
            Options options = new Options();
            options.View = duct.Document.ActiveView;
            options.ComputeReferences = true;
            GeometryElement geoElem = duct.get_Geometry(options);
            // Only planar faces of top-level solids are collected.
            IEnumerator<GeometryObject> enumerator = geoElem.GetEnumerator();
            enumerator.Reset();
            while (enumerator.MoveNext())
            {
                GeometryObject geoObject = enumerator.Current;
                if (geoObject is Solid)
                {
                    Solid solid = geoObject as Solid;
                    FaceArray faces = solid.Faces;
                    foreach (Face face in faces)
                    {
                        if (face is PlanarFace)
                        {
                            lstFaces.Add(face as PlanarFace);
                        }
                    }
                }
            }
            return lstFaces;
        }

        /// <summary>
        /// 获取风管的所有边
        /// </summary>
        /// <param name="duct"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<Edge> GetDuctEdges(Duct duct)
        {
            IList<Edge> lstEdges = new List<Edge>();
            Options options = new Options();
            options.View = duct.Document.ActiveView;
            options.ComputeReferences = true;
            GeometryElement geoElem = duct.get_Geometry(options);
            IEnumerator<GeometryObject> enumerator = geoElem.GetEnumerator();
            enumerator.Reset();
            while (enumerator.MoveNext())
            {
                GeometryObject geoObject = enumerator.Current;
                if (geoObject is Solid)
                {
                    Solid solid = geoObject as Solid;
                    // Collects every edge of every top-level solid, straight or curved.
                    EdgeArray edges = solid.Edges;
                    foreach (Edge edge in edges)
                    {
                        lstEdges.Add(edge);
                    }
                }
            }
            return lstEdges;
        }

        /// <summary>
        /// 获取元素的定位点
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ GetLoctaionPoint(Element elem)
        {
            // Assumes a point-based element; elements with a curve location or no location fail
            // the cast.
            return (elem.Location as LocationPoint).Point;
        }

        /// <summary>
        /// 得到刚刚创建的构件，并将结果进行返回
        /// </summary>
        /// <param name="sourceDuct"></param>
        /// <param name="startXYZ"></param>
        /// <param name="endXYZ"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Duct NewDuct(Duct sourceDuct, XYZ startXYZ, XYZ endXYZ)
        {
            Duct newDuct = null;

            if (sourceDuct == null || startXYZ == null || endXYZ == null)
                return null;

            Document doc = sourceDuct.Document;
            // Uses the same cloning approach as NewFlexDuct: copy the source duct in place, then
            // replace its location curve, so the type and sizes carry over.
            ICollection<ElementId> copyEles = ElementTransformUtils.CopyElement(doc, sourceDuct.Id, new
                XYZ(0, 0, 0));

            foreach (ElementId eleID in copyEles)
            {
                newDuct = doc.GetElement(eleID) as Duct;
            }

            doc.Regenerate();

            if (newDuct != null)
            {
                Line newLine = Line.CreateBound(startXYZ, endXYZ);
                LocationCurve location = newDuct.Location as LocationCurve;
                location.Curve = newLine;
            }
            doc.Regenerate();
            return newDuct;
        }

        /// <summary>
        /// 联系两管线的高低
        /// </summary>
        /// <param name="pipe1">管线1</param>
        /// <param name="pipe2">管线2</param>
        /// <returns>返回高的管线放在返回列表的第0个元素，返回低的管线放在返回列表的第一个元素</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Pipe> TwoPipesOneisRightAndOneIsNot(Pipe pipe1, Pipe pipe2)
        {
            List<Pipe> listResult = new List<Pipe>();
            // Puts the riser first when exactly one of the two pipes is vertical by isRiserPipe.
            // If both or neither are, the list comes back empty.
            if (RevitToolsHelp.isRiserPipe(pipe1) && !RevitToolsHelp.isRiserPipe(pipe2))
            {
                listResult.Add(pipe1);
                listResult.Add(pipe2);
            }
            else if (RevitToolsHelp.isRiserPipe(pipe2) && !RevitToolsHelp.isRiserPipe(pipe1))
            {
                listResult.Add(pipe2);
                listResult.Add(pipe1);
            }
            return listResult;
        }

        /// <summary>
        /// 创建元素的过滤器
        /// </summary>
        /// <param name="doc">文档</param>
        /// <param name="type">元素类型</param>
        /// <param name="bic">元素枚举类型</param>
        /// <returns>过滤器</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FilteredElementCollector GetElementsOfType(Document doc, Type type, BuiltInCategory bic)
        {
            // Returns a collector narrowed to the category and then the class. Nothing is
            // evaluated until the caller enumerates it.
            FilteredElementCollector collecor = new FilteredElementCollector(doc);
            collecor.OfCategory(bic);
            collecor.OfClass(type);
            return collecor;
        }
        /// <summary>
        /// Disconnects a pipe from its neighbour when exactly one of its connectors is connected,
        /// and returns the neighbour's connector. Pipes with no connected ends or with more than
        /// one are left alone and give null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Connector SeparatePipeEndPoint(Pipe pipe)
        {
            ConnectorManager conManager = pipe.ConnectorManager;
            Connector con = null;
            int i = 0;
            // con ends up as the last connected connector, and i counts how many were connected.
            foreach (Connector cons in conManager.Connectors)
            {
                if (cons.IsConnected)
                {
                    i++;
                    con = cons;
                }
            }
            Connector connToNeedDisConnect = null;

            if (i == 1)
            {
                connToNeedDisConnect = GetConnectConnector(con);

                // DisconnectFrom changes the model, so a Transaction must be open.
                con.DisconnectFrom(connToNeedDisConnect);
                return connToNeedDisConnect;
            }
            return null;
        }

        /// <summary>
        /// True when elem2 passes an intersection filter built from elem1's geometry, meaning their
        /// solids overlap.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsElementIntersectsElement(Element elem1, Element elem2)
        {
            bool flag = false;
            ElementIntersectsElementFilter filter = new ElementIntersectsElementFilter(elem1);
            flag = filter.PassesFilter(elem2);
            return flag;
        }
        /// <summary>
        /// 判断的某一参考平面是否竖直
        /// </summary>
        /// <param name="pipe1"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool isRiserPipe(Pipe pipe1)
        {
            bool flag = false;
            XYZ pipeStartPoint1 = (pipe1.Location as LocationCurve).Curve.GetEndPoint(0);
            XYZ pipeEndPoint1 = (pipe1.Location as LocationCurve).Curve.GetEndPoint(1);
            if (Math.Abs(pipeStartPoint1.X - pipeEndPoint1.X) < 0.0001 && Math.Abs(pipeStartPoint1.Y - pipeEndPoint1.Y) < 0.0001 && Math.Abs(pipeStartPoint1.Z - pipeEndPoint1.Z) > 0.015)
            {
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// 判断的某一参考构件是否竖直
        /// </summary>
        /// <param name="pipe1"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool isRiserElement(Element pipe1)
        {
            bool flag = false;
            // Uses the same tolerances as isRiserPipe, for any element with a curve location.
            XYZ pipeStartPoint1 = (pipe1.Location as LocationCurve).Curve.GetEndPoint(0);
            XYZ pipeEndPoint1 = (pipe1.Location as LocationCurve).Curve.GetEndPoint(1);
            if (Math.Abs(pipeStartPoint1.X - pipeEndPoint1.X) < 0.0001 && Math.Abs(pipeStartPoint1.Y - pipeEndPoint1.Y) < 0.0001 && Math.Abs(pipeStartPoint1.Z - pipeEndPoint1.Z) > 0.015)
            {
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// 判断矢量是垂直于两点的向量
        /// </summary>
        /// <param name="vector">指定矢量</param>
        /// <param name="point1">指定坐标点1</param>
        /// <param name="point2">指定坐标点2</param>
        /// <returns>垂直为true，不垂直为false</returns>

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsPlumbVector(XYZ vector, XYZ point1, XYZ point2)
        {
            bool flag = false;
            // Only the point difference is normalized, so vector should be a unit vector for the
            // 0.0001 bound to act as a cosine limit. point1 and point2 must differ.
            XYZ vector2 = (point1 - point2).Normalize();
            double dotProduct = vector.DotProduct(vector2);
            // Example: vector (1,0,0) with points (0,0,0) and (0,5,0) gives a dot product of 0, so
            // the result is true.
            if (Math.Abs(dotProduct) < 0.0001)
            {
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// 计算XY平面下的两向量的角度
        /// </summary>
        /// <param name="vector1">指定矢量1</param>
        /// <param name="vector2">指定矢量2</param>
        /// <returns>两向量之间的角度，角度范围：0~2π</returns>

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetTwoXYVectorAngle(XYZ vector1, XYZ vector2)
        {
            double angle = 0;

            // Both vectors are flattened onto XY, and the angle is measured counter-clockwise from
            // vector1 to vector2.
            XYZ v1 = new XYZ(vector1.X, vector1.Y, 0);
            XYZ v2 = new XYZ(vector2.X, vector2.Y, 0);
            XYZ normal = v1.CrossProduct(v2).Normalize();
            angle = v1.AngleTo(v2);
            // A cross product not along +Z means vector2 lies clockwise from vector1, so the angle
            // is taken the long way round. Example: +X to +Y gives π/2, and +Y to +X gives 3π/2.
            if (!normal.IsAlmostEqualTo(XYZ.BasisZ))
            {
                angle = 2 * Math.PI - v1.AngleTo(v2);
            }
            return angle;
        }
        /// <summary>
        /// 获取障碍物边上的点
        /// </summary>
        /// <param name="startPnt"></param>
        /// <param name="endPnt"></param>
        /// <param name="pnt"></param>
        /// <returns></returns>

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetEndValue(XYZ startPnt, XYZ endPnt, XYZ pnt)
        {
            // Scales the Z rise from startPnt to pnt up to the full plan length of the segment,
            // heightDiff · L1 / L2. pnt must differ from startPnt in plan. Example: with the end
            // 10 ft away in plan and pnt 5 ft along at 1 ft above the start, the result is 2.
            double value = 0;
            XYZ sPnt = new XYZ(startPnt.X, startPnt.Y, 0);
            XYZ ePnt = new XYZ(endPnt.X, endPnt.Y, 0);
            XYZ pt = new XYZ(pnt.X, pnt.Y, 0);
            double lineLength1 = sPnt.DistanceTo(ePnt);
            double lineLength2 = pt.DistanceTo(sPnt);
            double heightDiff = pnt.Z - startPnt.Z;
            value = heightDiff * lineLength1 / lineLength2;
            return value;
        }
        /// <summary>
        /// 判断哪一边的管线的中心竖值较大进行排序大的在前小的在后
        /// </summary>
        /// <param name="pipe"></param>
        /// <param name="pnt"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<XYZ> GetSlopPoint(Pipe pipe, XYZ pnt)
        {
            IList<XYZ> pntsList = new List<XYZ>();
            // A null pipe or point returns null rather than an empty list.
            if (pipe == null || pnt == null)
            {
                return null;
            }
            XYZ xyz1 = GetElementCurve(pipe, 0);
            XYZ xyz2 = GetElementCurve(pipe, 1);
            XYZ tempxyz = null;
            // The ends are swapped if needed so that xyz1 is the lower one.
            if (xyz1.Z > xyz2.Z)
            {
                tempxyz = xyz1;
                xyz1 = xyz2;
                xyz2 = tempxyz;
            }

            // zSlop is the rise over the whole pipe implied by pnt's height above the lower end,
            // computed by GetEndValue.
            double zSlop = GetEndValue(xyz1, xyz2, pnt);

            pntsList.Add(xyz1);
            // The upper end keeps its XY but takes the lower end's Z plus that rise, so the line
            // passes through pnt's height. Example: lower end at Z 0, plan length 10, and pnt 5
            // along at Z 1 give an upper Z of 2.
            xyz2 = new XYZ(xyz2.X, xyz2.Y, xyz1.Z + zSlop);
            pntsList.Add(xyz2);
            return pntsList;
        }

        /// <summary>
        /// 获取管道已连接的连接器
        /// </summary>
        /// <param name="pipe">目标管道</param>
        /// <returns>管道的连接器列表</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Connector> GetPipeConnConnector(Pipe pipe)
        {
            ConnectorSetIterator iter = null;
            List<Connector> conList = new List<Connector>();
            iter = pipe.ConnectorManager.Connectors.ForwardIterator();
            while (iter.MoveNext())
            {
                Connector conn = iter.Current as Connector;
                // Returns connected connectors in iteration order; a pipe with nothing connected
                // gives an empty list.
                if (conn.IsConnected)
                {
                    conList.Add(conn);
                }
            }
            return conList;
        }

        /// <summary>
        /// 用到抬高高程
        /// 判断节点的坐标点离哪个端点最近
        /// </summary>
        /// <param name="pipe">管道</param>
        /// <param name="xyz">节点的坐标轴</param>
        /// <param name="doc">当前文档</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Pipe getNewPipe(Pipe pipe, XYZ xyz, Document doc)
        {
            Pipe newPipe = null;
            LocationCurve lc = pipe.Location as LocationCurve;
            Line line = lc.Curve as Line;
            XYZ point = line.GetEndPoint(0);
            XYZ point1 = line.GetEndPoint(1);
            // The end nearer xyz is replaced by xyz and the farther end is kept. Example: ends
            // (0,0,0) and (10,0,0) with xyz (8,1,0) give (0,0,0)→(8,1,0). When both ends are
            // equally far, the pipe is not changed. The same pipe object is returned.
            if (point.DistanceTo(xyz) < point1.DistanceTo(xyz))
            {
                Line newLine = Line.CreateBound(point1, xyz);
                lc.Curve = newLine;
            }
            else if (point.DistanceTo(xyz) > point1.DistanceTo(xyz))
            {
                Line newLine = Line.CreateBound(point, xyz);
                lc.Curve = newLine;
            }
            return newPipe = pipe;
        }

        /// <summary>
        /// 用到抬高高程
        /// 直线的向量由线远离某点所在的方向构成
        /// </summary>
        /// <param name="elem">元素</param>
        /// <param name="xyz">节点的坐标轴</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ getLocationCurveDirectionfarAwayfromXYZ(Element elem, XYZ xyz)
        {
            XYZ responceXyz = null;
            if (elem.Location is LocationCurve)
            {
                LocationCurve lc = elem.Location as LocationCurve;
                Line line = lc.Curve as Line;
                XYZ point = line.GetEndPoint(0);
                XYZ point1 = line.GetEndPoint(1);
                // Points from the end nearer xyz toward the farther end, so the direction leads
                // away from xyz; on a tie it runs from start to end. Example: ends (0,0,0) and
                // (10,0,0) with xyz (1,0,0) give (1,0,0).
                responceXyz = (line.GetEndPoint(0).DistanceTo(xyz) > line.GetEndPoint(1).DistanceTo(xyz) ? (point - point1) : (point1 - point));
            }
            return responceXyz.Normalize();
        }
        /// <summary>
        /// 获取破口边上的点
        /// </summary>
        /// <param name="startPnt"></param>
        /// <param name="endPnt"></param>
        /// <param name="intersectionPnt"></param>
        /// <returns></returns>

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetSlopValue(XYZ startPnt, XYZ endPnt, XYZ intersectionPnt)
        {
            // Interpolates the Z rise at intersectionPnt as heightDiff · L2 / L1, the share of the
            // run reached. Distances are measured from startPnt flattened to Z 0, so
            // intersectionPnt should be given at Z 0 as well. Example: start Z 0, end Z 2, plan
            // length 10, and an intersection 5 along give 1.
            double value = 0;
            XYZ sPnt = new XYZ(startPnt.X, startPnt.Y, 0);
            XYZ ePnt = new XYZ(endPnt.X, endPnt.Y, 0);
            double lineLength1 = sPnt.DistanceTo(ePnt);
            double lineLength2 = intersectionPnt.DistanceTo(sPnt);
            double heightDiff = endPnt.Z - startPnt.Z;
            value = heightDiff * lineLength2 / lineLength1;
            return value;
        }

        /// <summary>
        /// 判断那个点是起点，哪个点是终点
        /// 离焦点远的值为起点
        /// </summary>
        /// <param name="pipe"></param>
        /// <param name="intersectionPnt"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<XYZ> OrderPipePoint(Pipe pipe, XYZ intersectionPnt)
        {
            IList<XYZ> pntsList = new List<XYZ>();
            XYZ xyz1 = GetElementCurve(pipe, 0);
            XYZ xyz2 = GetElementCurve(pipe, 1);
            XYZ tempxyz = null;
            // The end farther from intersectionPnt comes first; on a tie the original start stays
            // first.
            if (intersectionPnt.DistanceTo(xyz1) < intersectionPnt.DistanceTo(xyz2))
            {
                tempxyz = xyz1;
                xyz1 = xyz2;
                xyz2 = tempxyz;
            }
            pntsList.Insert(0, xyz1);
            pntsList.Insert(1, xyz2);
            return pntsList;
        }

        /// <summary>
        /// 获取构件定位线的起点和终点（投影到XY平面）。
        /// </summary>
        /// <param name="elem">构件</param>
        /// <returns>构件定位线的起点和终点。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<XYZ> GetElementEndPoint(Element elem)
        {
            IList<XYZ> pntsList = new List<XYZ>();

            LocationCurve curve = elem.Location as LocationCurve;
            XYZ xyz1 = curve.Curve.GetEndPoint(0);
            XYZ xyz2 = curve.Curve.GetEndPoint(1);
            // Both ends are flattened to Z 0; the location must be a curve.
            pntsList.Insert(0, new XYZ(xyz1.X, xyz1.Y, 0));
            pntsList.Insert(1, new XYZ(xyz2.X, xyz2.Y, 0));
            return pntsList;
        }

        /// <summary>
        /// 得到经过line1的线并与line2有交点的直线的片段
        /// </summary>
        /// <param name="line1"></param>
        /// <param name="line2"></param>
        /// <returns></returns>

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Line getIntersectLine(Line line1, Line line2)
        {
            Line line = null;
            // Takes line2's plan position at the height of line1's start point; line1 contributes
            // only that Z.
            double height = line1.GetEndPoint(0).Z;
            XYZ xyz1 = line2.GetEndPoint(0);
            XYZ xyz2 = line2.GetEndPoint(1);
            XYZ pnt1 = new XYZ(xyz1.X, xyz1.Y, height);
            XYZ pnt2 = new XYZ(xyz2.X, xyz2.Y, height);
            line = Line.CreateBound(pnt1, pnt2);
            return line;
        }
        /// <summary>
        /// 得到管线的Line信息
        /// </summary>
        /// <param name="duct">管线</param>
        /// <returns>管线的line信息</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Line getDuctOrPipeLine(Pipe duct)
        {
            XYZ xyz1 = (duct.Location as LocationCurve).Curve.GetEndPoint(0);
            XYZ xyz2 = (duct.Location as LocationCurve).Curve.GetEndPoint(1);
            return Line.CreateBound(xyz1, xyz2);
        }
        /// <summary>
        /// 得到管线的Line信息
        /// </summary>
        /// <param name="duct">管线</param>
        /// <returns>管线的line信息</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Line getDuctOrPipeLine(Duct duct)
        {
            XYZ xyz1 = (duct.Location as LocationCurve).Curve.GetEndPoint(0);
            XYZ xyz2 = (duct.Location as LocationCurve).Curve.GetEndPoint(1);
            return Line.CreateBound(xyz1, xyz2);
        }

        /// <summary>
        /// 将管线的两个连接件进行匹配连接
        /// </summary>
        /// <param name="conn">当前想连接的构件</param>
        /// <param name="elem2">待连接的构件</param>
        /// <returns>是否匹配成功</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ConnectTwoElement(Connector conn, Pipe elem2)
        {
            // Joins conn to the first free connector of the pipe that sits at the same origin and
            // faces it, and returns whether a join was made.
            bool flag = false;
            var connlist = GetConnectorAll(elem2);
            foreach (Connector conn2 in connlist)
            {
                // The connectors face each other when the Z axes of their frames point in opposite
                // directions. Both must also be unconnected before ConnectTo is called.
                if (conn.Origin.IsAlmostEqualTo(conn2.Origin) && conn.CoordinateSystem.BasisZ.IsAlmostEqualTo(-conn2.CoordinateSystem.BasisZ))
                {
                    if (!conn.IsConnected && !conn2.IsConnected)
                    {
                        conn.ConnectTo(conn2);
                        flag = true;
                        break;
                    }
                }
            }
            return flag;
        }

        /// <summary>
        /// Returns the End and Curve connectors of the pipe; the ConnectTwoElement overloads use
        /// them as candidates.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Connector> GetConnectorAll(Pipe pipe)
        {
            List<Connector> endconns = new List<Connector>();
            ConnectorSetIterator conns = pipe.ConnectorManager.Connectors.ForwardIterator();
            while (conns.MoveNext())
            {
                Connector conn = conns.Current as Connector;
                if (null != conn)
                {
                    if (ConnectorType.End == conn.ConnectorType || ConnectorType.Curve == conn.ConnectorType)
                    {
                        endconns.Add(conn);
                    }
                }
            }
            return endconns;
        }

        /// <summary>
        /// 将管线的两个连接件进行匹配连接
        /// </summary>
        /// <param name="elem1"></param>
        /// <param name="elem2"></param>
        /// <returns>是否匹配成功</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ConnectTwoElement(Element elem1, Pipe elem2)
        {
            bool flag = false;
            var connlist1 = GetElementAllConnector(elem1);
            var connlist2 = GetConnectorAll(elem2);
            foreach (Connector conn in connlist1)
            {
                foreach (Connector conn2 in connlist2)
                {
                    // This overload is looser than the single-connector one: origins and opposite
                    // axes need only match within 0.01.
                    if (conn.Origin.IsAlmostEqualTo(conn2.Origin, 0.01) &&
                        conn.CoordinateSystem.BasisZ.IsAlmostEqualTo(-conn2.CoordinateSystem.BasisZ, 0.01))
                    {
                        if (!conn.IsConnected && !conn2.IsConnected)
                        {
                            conn.ConnectTo(conn2);
                            flag = true;
                            break;
                        }
                    }
                }
                // The outer loop stops as soon as one pair is joined, so at most one connection is
                // made.
                if (flag)
                {
                    break;
                }
            }
            return flag;
        }


        /// <summary>
        /// 将设备与管道的连接件进行匹配连接
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="pipe"></param>
        /// <returns>是否匹配成功</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ConnectPipeToEquipment(FamilyInstance elem, Pipe pipe)
        {
            bool flag = false;
            PipeExtend<Pipe> pipeLH = new PipeExtend<Pipe>(pipe);

            // Only the equipment's piping-domain connectors are considered.
            var connlist1 = GetElementConnector(elem, Domain.DomainPiping);

            foreach (Connector conn in connlist1)
            {
                // The first equipment connector whose pipe system type matches the pipe's start
                // connector is joined. It goes to the pipe's start when their origins coincide,
                // and to the pipe's end otherwise.
                if (conn.PipeSystemType == pipeLH.StartConnector.Connector.PipeSystemType)
                {
                    if (conn.Origin.IsAlmostEqualTo(pipeLH.StartConnector.Origin))
                    {
                        conn.ConnectTo(pipeLH.StartConnector.Connector);
                    }
                    else
                    {
                        conn.ConnectTo(pipeLH.EndConnector.Connector);
                    }
                    flag = true;
                    break;
                }
            }
            return flag;
        }


        /// <summary>
        /// 判断该管道是否需要设置高程
        /// </summary>
        /// <param name="pipe"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool BeSlopePipe(Pipe pipe)
        {
            // The slope is read as a raw double, so any non-zero value, however small, counts as
            // sloped.
            double SLOPE = pipe.get_Parameter(BuiltInParameter.RBS_PIPE_SLOPE).AsDouble();
            if (SLOPE != 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 管段设置坡度
        /// </summary>
        /// <param name="pipe"></param>
        /// <param name="startPnt"></param>
        /// <param name="endPnt"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ChangePipeSlop(ref Pipe pipe, XYZ startPnt, XYZ endPnt)
        {

            LocationCurve lc = pipe.Location as LocationCurve;
            Document doc = pipe.Document;
            Line line = Line.CreateBound(startPnt, endPnt);
            // Replaces the location line with startPnt→endPnt, so the slope comes from the
            // difference between the two points' Z values.
            lc.Curve = line;
        }

        /// <summary>
        /// 得到两点中点向一侧偏移的点
        /// </summary>
        /// <param name="xyz1"></param>
        /// <param name="xyz2"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ getNewXYZDeriction(XYZ xyz1, XYZ xyz2)
        {
            XYZ xyzResult = null;
            // Returns the midpoint of the two points shifted 200 internal units to the left of the
            // direction from xyz1 to xyz2. The shift is in X when the points share an X, and in Y
            // only otherwise.
            if (Math.Abs(xyz1.X - xyz2.X) < 0.0000001)
            {
                if (xyz1.Y > xyz2.Y)
                {
                    xyzResult = new XYZ((xyz1.X + xyz2.X) / 2 + 200, (xyz1.Y + xyz2.Y) / 2, (xyz1.Z + xyz2.Z) / 2);
                }
                else
                {
                    xyzResult = new XYZ((xyz1.X + xyz2.X) / 2 - 200, (xyz1.Y + xyz2.Y) / 2, (xyz1.Z + xyz2.Z) / 2);
                }
            }
            else
            {
                // Example: (0,0,0) to (10,2,0) has xyz1.X < xyz2.X, so the result is (5, 201, 0).
                if (xyz1.X > xyz2.X)
                {
                    xyzResult = new XYZ((xyz1.X + xyz2.X) / 2, (xyz1.Y + xyz2.Y) / 2 - 200, (xyz1.Z + xyz2.Z) / 2);
                }
                else
                {
                    xyzResult = new XYZ((xyz1.X + xyz2.X) / 2, (xyz1.Y + xyz2.Y) / 2 + 200, (xyz1.Z + xyz2.Z) / 2);
                }
            }
            return xyzResult;
        }

        /// <summary>
        /// 根据参考管道创建新管道
        /// </summary>
        /// <param name="sourcePipe">原始节点</param>
        /// <param name="startXYZ">起始节点</param>
        /// <param name="endXYZ">终点节点</param>
        /// <returns>节点</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Pipe NewPipe(Pipe sourcePipe, XYZ startXYZ, XYZ endXYZ)
        {
            Pipe newPipe = null;

            if (sourcePipe == null || startXYZ == null || endXYZ == null)
                return null;

            Document doc = sourcePipe.Document;
            // Clones the source pipe in place and reshapes it, so type, system, diameter and other
            // parameters come with the copy.
            ICollection<ElementId> copyEles = ElementTransformUtils.CopyElement(doc, sourcePipe.Id, new XYZ(0, 0, 0));

            foreach (ElementId eleID in copyEles)
            {
                newPipe = doc.GetElement(eleID) as Pipe;
            }

            doc.Regenerate();

            if (newPipe != null)
            {
                Line newLine = Line.CreateBound(startXYZ, endXYZ);
                LocationCurve location = newPipe.Location as LocationCurve;
                location.Curve = newLine;
            }
            doc.Regenerate();
            // The pipe is moved by 0.001 ft in each axis and straight back, so its final position
            // is unchanged. The two moves run after the last Regenerate.
            ElementTransformUtils.MoveElement(newPipe.Document, newPipe.Id, new XYZ(1 / 1000.0, 1 / 1000.0, 1 / 1000.0));
            ElementTransformUtils.MoveElement(newPipe.Document, newPipe.Id, -1 * new XYZ(1 / 1000.0, 1 / 1000.0, 1 / 1000.0));
            return newPipe;
        }


        /// <summary>
        /// 将指定族名称的规则移到首位
        /// </summary>
        /// <param name="routingPreferenceManager">布管管理器</param>
        /// <param name="ruleType">规则分组</param>
        /// <param name="fsName">族名称</param>
        /// <param name="doc">文档</param>
        /// <returns>替换成功返回true 失败false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool ReplaceRoutingPreference(RoutingPreferenceManager routingPreferenceManager, RoutingPreferenceRuleGroupType ruleType, string fsName, Document doc)
        {
            bool flag = false;
            // An empty name counts as success as long as the group has at least one rule. With no
            // rules it falls through to the loop, which finds nothing, and returns false.
            if ("" == fsName)
            {
                if (routingPreferenceManager.GetNumberOfRules(ruleType) > 0)
                {
                    return true;
                }
            }
            for (int i = 0; i < routingPreferenceManager.GetNumberOfRules(ruleType); i++)
            {
                RoutingPreferenceRule item = routingPreferenceManager.GetRule(ruleType, i);
                // Rules without a part, shown by a negative MEPPartId, are skipped.
                if (null == item || routingPreferenceManager.GetRule(ruleType, i).MEPPartId.IntegerValue < 0)
                    continue;
                // The rule's part id is resolved to a FamilySymbol, and its family's name is
                // compared with fsName.
                Element element = (doc.GetElement(routingPreferenceManager.GetRule(ruleType, i).MEPPartId) as FamilySymbol).Family;
                if (element == null)
                {
                    flag = false;
                }
                else if (element.Name == fsName)
                {
                    // The matching rule is removed and reinserted at index 0, making it the
                    // group's first choice; only the first match is moved. Example: rules [A, B,
                    // C], where B's family is named fsName, become [B, A, C].
                    routingPreferenceManager.RemoveRule(ruleType, i);
                    routingPreferenceManager.AddRule(ruleType, item, 0);
                    flag = true;
                    break;
                }
            }
            return flag;
        }


        /// <summary>
        /// 替换指定名称的连接件
        /// </summary>
        /// <param name="duct">风管</param>
        /// <param name="fsName">替换构件名称</param>
        /// <returns>替换成功返回true 失败false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckDuctSetFittingTakeOff(Duct duct, string fsName)
        {
            bool flag = false;
            RoutingPreferenceManager routingPreferenceManager = duct.DuctType.RoutingPreferenceManager;
            // Moves the junction rule whose family is named fsName to the top of the duct type's
            // junction group. Returns true when one is found, or when fsName is empty and the
            // group has rules.
            if (ReplaceRoutingPreference(routingPreferenceManager, RoutingPreferenceRuleGroupType.Junctions, fsName, duct.Document))
            {
                flag = true;
            }
            return flag;
        }




        /// <summary>
        /// 是否与向量平行
        /// </summary>
        /// <param name="vec1"></param>
        /// <param name="vec2"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsParallelTo(XYZ vec1, XYZ vec2)
        {
            XYZ a = vec1.Normalize();
            XYZ b = vec2.Normalize();

            // True for parallel vectors pointing either way, using IsAlmostEqualTo's default
            // tolerance on the normalized vectors.
            return a.IsAlmostEqualTo(b) || a.IsAlmostEqualTo(b.Negate());
        }

        /// <summary>
        /// Moves the end of the duct nearer to point onto point and keeps the farther end, then
        /// regenerates. Example: ends (0,0,0) and (10,0,0) with point (12,0,0) give
        /// (0,0,0)→(12,0,0). On a tie the second end is kept.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ChangeDuctLine(ref Duct duct, XYZ point)
        {
            Document doc = duct.Document;
            LocationCurve lc = duct.Location as LocationCurve;
            XYZ xyz1 = lc.Curve.GetEndPoint(0);
            XYZ xyz2 = lc.Curve.GetEndPoint(1);
            XYZ otherPoint = (point.DistanceTo(xyz1) > point.DistanceTo(xyz2)) ? xyz1 : xyz2;

            Line line = Line.CreateBound(otherPoint, point);
            lc.Curve = line;
            doc.Regenerate();
        }


        /// <summary>
        /// 替换指定名称的三通
        /// </summary>
        /// <param name="duct">风管</param>
        /// <param name="fsName">替换构件名称</param>
        /// <returns>替换成功返回true 失败false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckDuctSetFittingTee(Duct duct, string fsName)
        {
            bool flag = false;
            RoutingPreferenceManager routingPreferenceManager = duct.DuctType.RoutingPreferenceManager;
            // Works on the same junction group as CheckDuctSetFittingTakeOff, so both promote
            // whichever junction family has that name.
            if (ReplaceRoutingPreference(routingPreferenceManager, RoutingPreferenceRuleGroupType.Junctions, fsName, duct.Document))
            {
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// 设置风管三通
        /// </summary>
        /// <param name="ductType">风管类型</param>
        /// <param name="fs">快捷构件类型</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DuctSetFittingTee(DuctType ductType, FamilySymbol fs)
        {
            bool flag = false;
            RoutingPreferenceManager routingPreferenceManager = ductType.RoutingPreferenceManager;
            // Makes fs the first rule of the duct type's junction group with description STRAIGHT,
            // and always returns true.
            SetFirstRoutingPreferenceRule(routingPreferenceManager, RoutingPreferenceRuleGroupType.Junctions, fs, "STRAIGHT");
            flag = true;
            return flag;
        }

        /// <summary>
        /// 设置风管弯头
        /// </summary>
        /// <param name="ductType"></param>
        /// <param name="fs"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DuctSetFittingElbow(DuctType ductType, FamilySymbol fs)
        {
            bool flag = false;
            RoutingPreferenceManager routingPreferenceManager = ductType.RoutingPreferenceManager;
            // Makes fs the first rule of the elbow group with description STRAIGHT, and always
            // returns true.
            SetFirstRoutingPreferenceRule(routingPreferenceManager, RoutingPreferenceRuleGroupType.Elbows, fs, "STRAIGHT");
            flag = true;
            return flag;
        }

        /// <summary>
        /// 替换指定名称的弯头
        /// </summary>
        /// <param name="duct">风管</param>
        /// <param name="fsName">替换构件名称</param>
        /// <returns>替换成功返回true 失败false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckDuctSetFittingElbow(Duct duct, string fsName)
        {
            bool flag = false;
            RoutingPreferenceManager routingPreferenceManager = duct.DuctType.RoutingPreferenceManager;
            // Moves the elbow rule whose family is named fsName to the top of the group.
            if (ReplaceRoutingPreference(routingPreferenceManager, RoutingPreferenceRuleGroupType.Elbows, fsName, duct.Document))
            {
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// 设置风管四通
        /// </summary>
        /// <param name="ductType"></param>
        /// <param name="fs"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DuctSetFittingCross(DuctType ductType, FamilySymbol fs)
        {
            bool flag = false;
            RoutingPreferenceManager routingPreferenceManager = ductType.RoutingPreferenceManager;
            // Makes fs the first rule of the cross group with description CROSS, and always
            // returns true.
            SetFirstRoutingPreferenceRule(routingPreferenceManager, RoutingPreferenceRuleGroupType.Crosses, fs, "CROSS");
            flag = true;
            return flag;
        }

        /// <summary>
        /// 将族类型的规则设为指定分组的首条规则
        /// </summary>
        /// <param name="routingPreferenceManager">布管管理器</param>
        /// <param name="ruleType">规则分组</param>
        /// <param name="fs">族类型</param>
        /// <param name="description">规则描述</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SetFirstRoutingPreferenceRule(RoutingPreferenceManager routingPreferenceManager, RoutingPreferenceRuleGroupType ruleType, FamilySymbol fs, string description)
        {
            // Removes only the first existing rule that uses fs, then inserts a new rule for fs at
            // index 0. Example: [A, fs, B] becomes [fs, A, B].
            for (int i = 0; i < routingPreferenceManager.GetNumberOfRules(ruleType); i++)
            {
                if (fs.Id == routingPreferenceManager.GetRule(ruleType, i).MEPPartId)
                {
                    routingPreferenceManager.RemoveRule(ruleType, i);
                    break;
                }
            }
            // The new rule is built from the part id and the description text alone, with no added
            // criteria.
            routingPreferenceManager.AddRule(ruleType, new RoutingPreferenceRule(fs.Id, description), 0);
        }

        /// <summary>
        /// 替换指定名称的四通
        /// </summary>
        /// <param name="duct">风管</param>
        /// <param name="fsName">替换构件名称</param>
        /// <returns>替换成功返回true 失败false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckDuctSetFittingCross(Duct duct, string fsName)
        {
            bool flag = false;
            RoutingPreferenceManager routingPreferenceManager = duct.DuctType.RoutingPreferenceManager;
            // Moves the cross rule whose family is named fsName to the top of the group.
            if (ReplaceRoutingPreference(routingPreferenceManager, RoutingPreferenceRuleGroupType.Crosses, fsName, duct.Document))
            {
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// 判断点"judgePoint"位于点lPointOne和点lPointTwo形成的直线的哪一侧。
        /// 可以使用UCS为标准
        /// </summary>
        /// <param name="judgePoint">需要判断的点</param>
        /// <param name="lPointOne">形成直线的点1</param>
        /// <param name="lPointTwo">形成直线的点2</param>
        /// <returns>位置描述：左上、线上或右。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string JudgePointLineSite(XYZ judgePoint, XYZ lPointOne, XYZ lPointTwo)
        {
            //Site表示返回位置状态
            string Site = "右";
            // e is the negated 2D cross product of (lPointTwo − lPointOne) and (judgePoint −
            // lPointOne), using X and Y only. Example: for the line (0,0)→(1,0), point (0,−1)
            // gives e = 1 and the first label, while point (0,1) gives e = −1 and the last label.
            double e = (lPointTwo.Y - lPointOne.Y) * judgePoint.X + (lPointOne.X - lPointTwo.X) * judgePoint.Y + (lPointTwo.X * lPointOne.Y - lPointOne.X * lPointTwo.Y);

            if (e > 0)
            {
                Site = "左上";
            }
            else if (e == 0)
            {
                // The comparison is exact, so only points giving an e of exactly 0 get this label.
                Site = "线上";
            }
            else if (e < 0)
            {
                Site = "右";
            }

            return Site;
        }

        /// <summary>
        /// 获取风管的宽度或直径
        /// </summary>
        /// <param name="duct"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetDuctWidthorDiameter(Duct duct)
        {
            double value = 0;
            // Every connector is visited, and the last one with a matched shape sets the value.
            // Oval and rectangular ducts give width, round ducts give diameter, and any other
            // shape leaves 0.
            foreach (Connector c in duct.ConnectorManager.Connectors)
            {
                Parameter param = null;
                if (c.Shape == ConnectorSharp.Oval)
                {
                    param = duct.get_Parameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM);
                    if (param != null)
                        value = param.AsDouble();
                }
                else if (c.Shape == ConnectorSharp.Rect)
                {
                    param = duct.get_Parameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM);
                    value = param.AsDouble();
                }
                else if (c.Shape == ConnectorSharp.Round)
                {
                    param = duct.get_Parameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM);
                    value = param.AsDouble();
                }
            }
            return value;
        }

        /// <summary>
        /// 获取风管的高度（圆形风管为0）
        /// </summary>
        /// <param name="duct"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetDuctHeightorDiameter(Duct duct)
        {
            double value = 0;
            foreach (Connector c in duct.ConnectorManager.Connectors)
            {
                Parameter param = null;
                if (c.Shape == ConnectorSharp.Oval)
                {
                    param = duct.get_Parameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM);
                    if (param != null)
                        value = param.AsDouble();
                }
                else if (c.Shape == ConnectorSharp.Rect)
                {
                    param = duct.get_Parameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM);
                    value = param.AsDouble();
                }
                else if (c.Shape == ConnectorSharp.Round)
                {
                    param = duct.get_Parameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM);
                    // Round ducts report 0 rather than their diameter.
                    value = 0;
                }
            }
            return value;
        }

        /// <summary>
        /// 修改风管的高度和宽度
        /// </summary>
        /// <param name="duct"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ModifyDuctWidthHeight(Duct duct, int width, int height)
        {
            try
            {
                Parameter param = null;
                bool bRet = false;
                // width and height are millimetres, converted by dividing by 304.8. Round ducts
                // take width as the diameter and ignore height.
                foreach (Connector c in duct.ConnectorManager.Connectors)
                {
                    if (c.Shape == ConnectorSharp.Oval ||
                        c.Shape == ConnectorSharp.Rect)
                    {
                        param = duct.get_Parameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM);
                        bRet = param.Set(width / 304.8);

                        // A failed width set returns false at once, before height is tried.
                        if (bRet == false)
                            return false;

                        param = duct.get_Parameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM);
                        bRet = param.Set(height / 304.8);
                    }
                    else if (c.Shape == ConnectorSharp.Round)
                    {
                        param = duct.get_Parameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM);
                        bRet = param.Set(width / 304.8);
                    }

                }
                // The result is the outcome of the last Set for the last connector visited; a duct
                // with no connectors returns false.
                return bRet;
            }
            catch (Exception)
            {
                // Exceptions are rethrown unchanged.
                throw;
            }
        }
        /// <summary>
        /// 根据元素的的类型得到所有该类型元素
        /// </summary>
        /// <param name="type"></param>
        /// <param name="doc"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Element> GetElementByClass(Type type, Document doc)
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            // Returns all elements of exactly that class in the document.
            return collector.OfClass(type).ToElements().ToList();
        }
        /// <summary>
        /// 求管线标高最近的标高。
        /// 先求管线所处的两个标高哪个更加接近然后挑选小的标高返回。
        /// </summary>
        /// <param name="xyz">要求的管线的某一点。</param>
        /// <param name="doc">当前的文档</param>
        /// <returns>返回管线的最接近的Elevation。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Level GetLevelCloses(XYZ xyz, Document doc)
        {
            Level level = null;
            List<Element> elements = GetElementByClass(typeof(Level), doc);
            var listLevel = elements.Cast<Level>().ToList();
            // Sorts the levels by elevation and returns the level at or below xyz. A point below
            // all levels gets the lowest, a point at or above the top level gets the highest, and
            // no levels gives null. Example: with levels 0, 10 and 20, Z 15 gives 10, Z −5 gives 0
            // and Z 25 gives 20.
            listLevel = listLevel.OrderBy(c => c.Elevation).ToList();

            int iCount = listLevel.Count;
            for (int i = 0; i < iCount; i++)
            {
                // Checked only at the first level: a point below everything snaps up to the lowest
                // level.
                if (i == 0 && listLevel[i].Elevation > xyz.Z)
                {
                    level = listLevel[i];
                    break;
                }
                else if (i == iCount - 1)
                {
                    // Reaching the last level means no earlier interval held the point, so the
                    // highest level is returned; a single level is always returned.
                    level = listLevel[i];
                    break;
                }
                else if (listLevel[i].Elevation <= xyz.Z && xyz.Z < listLevel[i + 1].Elevation)
                {
                    level = listLevel[i];
                    break;
                }
            }
            return level;
        }

        /// <summary>
        /// 求向量1到向量2的角度
        /// </summary>
        /// <param name="vector1">向量1</param>
        /// <param name="vector2">向量2</param>
        /// <param name="direction">参考法向</param>
        /// <returns>角度</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetTwoVectorAngle(XYZ vector1, XYZ vector2, XYZ direction)
        {
            double angle = 0;
            // The direction of the cross product decides the sense: when it matches direction, the
            // plain angle is used, otherwise 2π minus it. Example: +X to +Y with direction +Z
            // gives π/2, and with direction −Z gives 3π/2.
            XYZ vector3 = vector1.CrossProduct(vector2).Normalize();
            if (vector3.IsAlmostEqualTo(direction.Normalize()))
            {
                angle = vector1.AngleTo(vector2);
            }

            if (!vector3.IsAlmostEqualTo(direction.Normalize()))
            {
                angle = 2 * Math.PI - vector1.AngleTo(vector2);
            }

            return angle;
        }

        #region 获取线的一端的坐标
        /// <summary>
        /// 获取元素的两个端点
        /// </summary>
        /// <param name="elem">元素</param>
        /// <param name="index">首端点：0，其他为尾端点</param>
        /// <returns>线的某一端的坐标</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ GetElementCurve(Element elem, int index)
        {
            LocationCurve l1 = elem.Location as LocationCurve;
            // index goes straight to GetEndPoint, so only 0 (start) and 1 (end) are meaningful;
            // the location must be a curve.
            return l1.Curve.GetEndPoint(index);
        }

        #endregion

        #region 获取元素指定的参数
        /// <summary>
        /// 获取元素指定的参数
        /// </summary>
        /// <param name="elem">元素</param>
        /// <param name="paramName">参数名</param>
        /// <returns>返回元素指定的参数</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Parameter GetParameter(Element elem, string paramName)
        {
            Parameter param = null;

            // LookupParameter matches by parameter name and returns the first parameter with that
            // name, or null.
            param = elem.LookupParameter(paramName);

            return param;
        }



        /// <summary>
        /// 获取族名称包含指定字符的元素
        /// </summary>
        /// <param name="collection">元素列表</param>
        /// <param name="name">用于判断的字符串</param>
        /// <returns>返回元素</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Element GetContainNameElement(ICollection<Element> collection, string name)
        {
            Element el = null;
            foreach (Element e in collection)
            {
                if (e != null)
                {
                    // Reads each element's family-name parameter. The test is a case-sensitive
                    // substring match, and the first element found is returned, or null.
                    Parameter typeP = e.get_Parameter(BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM);
                    if (typeP.AsString().Contains(name))
                    {
                        el = e;
                        break;
                    }
                }
            }

            return el;
        }
        #endregion

        /// <summary>
        /// 根据连接件获取连接件形状的名称
        /// </summary>
        /// <param name="conn">连接件</param>
        /// <returns>连接件形状名称</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetConnectorSharpName(Connector conn)
        {
            string name = "";
            // Each test accepts either the ConnectorSharp value or the ConnectorProfileType value,
            // and unmatched shapes give an empty string. CheckDuctShape and the two symbol methods
            // below rely on these exact strings.
            if (conn.Shape == ConnectorSharp.Rect || conn.Shape == ConnectorProfileType.Rectangular)
            {
                name = "矩形";
            }
            else if (conn.Shape == ConnectorSharp.Round || conn.Shape == ConnectorProfileType.Round)
            {
                name = "圆形";
            }
            else if (conn.Shape == ConnectorSharp.Oval || conn.Shape == ConnectorProfileType.Oval)
            {
                name = "椭圆";
            }
            else if (conn.Shape == ConnectorSharp.Invalid || conn.Shape == ConnectorProfileType.Invalid)
            {
                name = "未知";
            }

            return name;
        }

        /// <summary>GetConnectorSharpName's name of a rectangular duct.</summary>
        public static string RectDuctSymbol()
        {
            // Must stay identical to the rectangular string in GetConnectorSharpName for string
            // comparisons to match.
            return "矩形";
        }

        /// <summary>GetConnectorSharpName's name of a round duct.</summary>
        public static string RoundDuctSymbol()
        {
            // Must stay identical to the round string in GetConnectorSharpName for string
            // comparisons to match.
            return "圆形";
        }

        /// <summary>
        /// The curves of a room's or space's outer boundary loop; empty when it is unplaced or unbounded.
        /// </summary>
        public static List<Curve> GetSpaceOrRoomBoundaryCurve(Element elem)
        {
            // Uses default boundary options; the element must be a SpatialElement, such as a room
            // or space, or the call fails.
            IList<IList<BoundarySegment>> loops = (elem as SpatialElement).GetBoundarySegments(new SpatialElementBoundaryOptions());
            // Later loops are ignored, and the curves of loop 0 are returned in segment order.
            return loops.Count == 0 ? new List<Curve>() : loops[0].Select(seg => seg.GetCurve()).ToList();
        }

        #region 查找元素未连接的连接器

        /// <summary>
        /// 获取元素未连接的连接器
        /// </summary>
        /// <param name="elem">连接器的归属</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Connector GetElementUnConnector(Element elem)
        {
            ConnectorSetIterator iter = null;
            Connector conn = null;
            if (elem is FamilyInstance)
            {
                iter = (elem as FamilyInstance).MEPModel.ConnectorManager.Connectors.ForwardIterator();

                while (iter.MoveNext())
                {
                    Connector c = iter.Current as Connector;
                    // Returns the first unconnected connector of a family instance, or null when
                    // all are connected or the element is not a family instance.
                    if (c != null && c.IsConnected == false)
                    {
                        conn = c;
                        break;
                    }
                }
            }

            return conn;
        }

        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ActivateFamilySymbol(FamilySymbol fs)
        {
            // A symbol must be active before instances of it can be placed. Activate changes the
            // document, so a Transaction must be open, and it is only called when the symbol is
            // inactive.
            if (!fs.IsActive)
            {
                fs.Activate();
            }
        }

        /// <summary>
        /// 创建族实例
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="dataList"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ElementSet HYNewFamilyInstances(Document doc, List<Autodesk.Revit.Creation.FamilyInstanceCreationData> dataList)
        {
            ElementSet eleSet = new ElementSet();
            // Creates all instances in one batch. Ids that are null or −1 are skipped, so eleSet
            // can hold fewer elements than dataList had entries.
            List<ElementId> ids = doc.Create.NewFamilyInstances2(dataList).ToList();
            foreach (ElementId id in ids)
            {
                if (null != id && id.IntegerValue != -1)
                {
                    eleSet.Insert(doc.GetElement(id));
                }
            }

            return eleSet;
        }


        /// <summary>
        /// 获取BuiltInCategory  管段
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BuiltInCategory GetPipeSegments()
        {
            BuiltInCategory bc = BuiltInCategory.INVALID;
            bc = BuiltInCategory.OST_PipeSegments;//管段

            return bc;
        }

        /// <summary>
        /// 设置风管天圆地方
        /// </summary>
        /// <param name="ductType">风管类型</param>
        /// <param name="fs">快捷构件类型</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DuctSetFittingTYDF(DuctType ductType, FamilySymbol fs)
        {
            bool flag = false;
            RoutingPreferenceManager routingPreferenceManager = ductType.RoutingPreferenceManager;
            // Makes fs the first rule of the rectangular-to-round transition group with
            // description STANDARD, and always returns true.
            SetFirstRoutingPreferenceRule(routingPreferenceManager, RoutingPreferenceRuleGroupType.TransitionsRectangularToRound, fs, "STANDARD");

            flag = true;

            return flag;
        }

        /// <summary>
        /// 替换指定名称的天圆地方
        /// </summary>
        /// <param name="duct">风管</param>
        /// <param name="fsName">替换构件名称</param>
        /// <returns>替换成功返回true 失败false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckDuctSetFittingTYDF(Duct duct, string fsName)
        {
            bool flag = false;
            RoutingPreferenceManager routingPreferenceManager = duct.DuctType.RoutingPreferenceManager;
            // Moves the rectangular-to-round transition rule whose family is named fsName to the
            // top of its group.
            if (ReplaceRoutingPreference(routingPreferenceManager, RoutingPreferenceRuleGroupType.TransitionsRectangularToRound, fsName, duct.Document))
            {
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// 替换指定名称的过渡件
        /// </summary>
        /// <param name="duct">风管</param>
        /// <param name="fsName">替换构件名称</param>
        /// <returns>替换成功返回true 失败false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckDuctSetFittingTrans(Duct duct, string fsName)
        {
            bool flag = false;
            RoutingPreferenceManager routingPreferenceManager = duct.DuctType.RoutingPreferenceManager;
            // Moves the transition rule whose family is named fsName to the top of its group.
            if (ReplaceRoutingPreference(routingPreferenceManager, RoutingPreferenceRuleGroupType.Transitions, fsName, duct.Document))
            {
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// 设置风管连接件
        /// </summary>
        /// <param name="ductType"></param>
        /// <param name="fs"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DuctSetFittingTakeOff(DuctType ductType, FamilySymbol fs)
        {
            bool flag = false;
            RoutingPreferenceManager routingPreferenceManager = ductType.RoutingPreferenceManager;

            // This writes to the same junction group as DuctSetFittingTee, so whichever of the two
            // runs last ends up first.
            SetFirstRoutingPreferenceRule(routingPreferenceManager, RoutingPreferenceRuleGroupType.Junctions, fs, "STRAIGHT");

            flag = true;

            return flag;
        }

        /// <summary>
        /// 设置风管过渡件
        /// </summary>
        /// <param name="ductType"></param>
        /// <param name="fs"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DuctSetFittingTrans(DuctType ductType, FamilySymbol fs)
        {
            bool flag = false;
            RoutingPreferenceManager routingPreferenceManager = ductType.RoutingPreferenceManager;

            // Makes fs the first transition rule with description STRAIGHT, and always returns
            // true.
            SetFirstRoutingPreferenceRule(routingPreferenceManager, RoutingPreferenceRuleGroupType.Transitions, fs, "STRAIGHT");

            flag = true;

            return flag;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Curve> GetRectList(Element elem)
        {
            return null;
        }

        /// <summary>
        /// 获取所有封闭图形中与点击点相切的那一个边框
        /// </summary>
        /// <param name="lstTempMerge">点击点坐标集合</param>
        /// <param name="lstlstTempMerge">所有封闭的集合</param>
        /// <returns>边框图形集合</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Curve> GetOutCurves(List<Curve> lstTempMerge, List<List<Curve>> lstlstTempMerge)
        {

            List<Curve> temp = new List<Curve>();
            List<XYZ> lstXyz = new List<XYZ>();
            // Collects both ends of every picked curve and finds their top-left point. It then
            // returns the first loop for which XYZUtilityMethod.PointInPloygon returns 0 for that
            // point, or an empty list when no loop does.
            foreach (var item in lstTempMerge)
            {
                lstXyz.Add(item.GetEndPoint(0));
                lstXyz.Add(item.GetEndPoint(1));
            }
            XYZ LeftUpPoint = RevitToolsHelp.GetLeftTopPoint(lstXyz);
            foreach (var item in lstlstTempMerge)
            {
                if (XYZUtilityMethod.PointInPloygon(item, LeftUpPoint) == 0)
                {
                    return item;
                }
            }
            return temp;
        }

        /// <summary>
        /// 获取点击点上方，
        /// 若同个y值，获取最左边，
        /// 所有点中最左点
        /// </summary>
        /// <param name="lst"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ GetLeftTopPoint(List<Curve> lst)
        {
            List<XYZ> tempxyz = new List<XYZ>();
            foreach (var item in lst)
            {
                tempxyz.Add(item.GetEndPoint(0));
                tempxyz.Add(item.GetEndPoint(1));
            }
            // Gathers both ends of every curve and passes them to the point overload.
            return RevitToolsHelp.GetLeftTopPoint(tempxyz);
        }

        /// <summary>
        /// 获取点击点上方，
        /// 若同个y值，获取最左边，
        /// 所有点中最左点
        /// </summary>
        /// <param name="lstPoint"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ GetLeftTopPoint(List<XYZ> lstPoint)
        {
            // The first pass finds the point with the highest Y; the list must not be empty.
            XYZ point = lstPoint[0];
            foreach (var item in lstPoint)
            {
                if (item.Y > point.Y)
                {
                    point = item;
                }
            }
            foreach (var item in lstPoint)
            {
                // The second pass keeps the smallest X among points whose Y matches the highest Y
                // after rounding to two decimals. Example: (3,5.001), (1,5) and (0,4) give (1,5).
                if (Math.Round(item.Y, 2) == Math.Round(point.Y, 2))
                {
                    if (item.X < point.X)
                    {
                        point = item;
                    }
                }

            }
            return point;
        }

        /// <summary>
        /// 获取所有封闭区域集合
        /// </summary>
        /// <param name="allPointValue">所有点坐标集合</param>
        /// <param name="allCloseZones">分割集合</param>
        /// <returns>边框图形集合</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<List<Curve>> GetAllCloseCurves(List<double> allPointValue, List<int> allCloseZones)
        {
            // Rebuilds closed loops from a flat list. Each segment takes four values (start X,
            // start Y, end X, end Y), and allCloseZones gives the segment count of each loop, so
            // the counts times four must add up to the number of values. Example: zones [2, 1]
            // with 12 values give a loop of two lines from values 0–7 and a loop of one line from
            // values 8–11.
            List<List<Curve>> returnResult =
                new List<List<Curve>>();
            int nCloseZoneIndex = 0;
            int indexOffSet = 0;
            List<Curve> lst = new List<Curve>();
            int i = 0;
            while (i < allPointValue.Count)
            {
                // Reads one segment while i is still inside the current zone, which ends count × 4
                // values past indexOffSet.
                if (i < allCloseZones[nCloseZoneIndex] * 4 + indexOffSet)
                {
                    // Segments are built as lines at Z 0 from two consecutive XY pairs.
                    XYZ xyz1 = new XYZ(allPointValue[i], allPointValue[i + 1], 0);
                    XYZ xyz2 = new XYZ(allPointValue[i + 2], allPointValue[i + 3], 0);
                    lst.Add(new LineExtend(xyz1, xyz2).Line);
                    i = i + 4;
                }

                // At the end of a zone, the offset moves past it, the finished loop is stored and
                // a new list starts; a zone count of 0 stores an empty loop.
                if (i == allCloseZones[nCloseZoneIndex] * 4 + indexOffSet)
                {
                    indexOffSet = indexOffSet + allCloseZones[nCloseZoneIndex] * 4;
                    nCloseZoneIndex += 1;
                    returnResult.Add(lst);
                    lst = new List<Curve>();
                }
            }
            return returnResult;
        }

        /// <summary>
        /// 将集合转为线数组
        /// </summary>
        /// <param name="listPointsArray">待转为线数组的集合</param>
        /// <returns>线数组</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double[] GetArrayByLis(List<double> listPointsArray)
        {
            // Copies the list into an array of the same length and order.
            double[] allpointvalue = new double[listPointsArray.Count];
            for (int i = 0; i < listPointsArray.Count; i++)
            {
                allpointvalue[i] = listPointsArray[i];
            }
            return allpointvalue;
        }

        /// <summary>
        /// 将图形拆到线数组里
        /// </summary>
        /// <param name="allRoomBoundary"></param>
        /// <returns>4个一组，组内顺序为：
        /// 起点，终点坐标</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<double> GetArrayByAllCurves(List<Curve> allRoomBoundary)
        {
            List<double> allPointValue = new List<double>();
            // Writes four values per curve in the order start X, start Y, end X, end Y, the layout
            // GetAllCloseCurves reads; Z is dropped.
            foreach (Curve curve in allRoomBoundary)
            {
                XYZ start = curve.GetEndPoint(0);
                XYZ end = curve.GetEndPoint(1);
                allPointValue.Add(start.X);
                allPointValue.Add(start.Y);
                allPointValue.Add(end.X);
                allPointValue.Add(end.Y);
            }
            return allPointValue;
        }

        /// <summary>
        /// 根据取边，获取到当前的边中间的点和另一个点
        /// 并连成另一条线
        /// </summary>
        /// <param name="curve"></param>
        /// <returns>过中点的垂线</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Curve GetUnBoundCurve(LineExtend curve)
        {
            // Builds a line from the curve's midpoint along its plan perpendicular; Z × direction
            // turns the direction 90° counter-clockwise. Example: (0,0,0)→(2,0,0) gives a line
            // from (1,0,0) to (1,2,0).
            XYZ dir = curve.EndPoint - curve.StartPoint;
            XYZ dirMid = curve.StartPoint.Add(dir / 2);
            XYZ dirBasic = new XYZ(0, 0, 1);
            XYZ dirResult = dirBasic.CrossProduct(dir);
            XYZ dirResultmid = dirMid.Add(dirResult);
            LineExtend lineResult = new LineExtend(dirMid, dirResultmid);
            return lineResult.Line;
        }
        /// <summary>
        /// 获取过直线中点的无限长垂线
        /// </summary>
        /// <param name="curve">直线</param>
        /// <returns>无限长垂线</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Curve GetMidUnboundCurve(Curve curve)
        {
            // The curve must be a Line for the cast. The perpendicular from GetUnBoundCurve is
            // then made unbounded so it can meet an arc on either side of the chord.
            LineExtend curveline = new LineExtend(curve as Autodesk.Revit.DB.Line);
            Curve curveStStart = GetUnBoundCurve(curveline);
            LineExtend curveMidLine = new LineExtend(curveStStart as Autodesk.Revit.DB.Line);
            curveMidLine.MakeUnBound();
            return curveMidLine.Line;
        }
        /// <summary>
        /// 将弧形边替换为多段线
        /// </summary>
        /// <param name="lstCurves">
        /// 待修正的路由边框直线集合
        /// </param>
        /// <returns>去掉弧形的所有路由边框</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Curve> FilterOutArcCurves(List<Curve> lstCurves)
        {
            List<Curve> lstCurv = new List<Curve>();
            foreach (var item in lstCurves)
            {
                // Lines pass through unchanged. Arcs become four straight segments through points
                // on the arc, and any other curve is replaced by its chord.
                if (item is Line)
                {
                    lstCurv.Add(item);
                }
                else
                {
                    XYZ xyzOne = item.GetEndPoint(0);
                    XYZ xyzSecond = item.GetEndPoint(1);
                    Curve curveLine = Line.CreateBound(xyzOne, xyzSecond);
                    if (item is Arc)
                    {
                        // The chord's perpendicular bisector meets the arc at its middle, where
                        // the arc is split.
                        Curve MidUnboundCurve = GetMidUnboundCurve(curveLine);
                        Arc arc = item as Arc;
                        IntersectionResultArray outArray =
      new Autodesk.Revit.DB.IntersectionResultArray();
                        SetComparisonResult enumInsertCurveResult =
                          arc.Intersect(MidUnboundCurve, out outArray);

                        // If the bisector misses the arc, nothing is added for that arc.
                        if (!(Autodesk.Revit.DB.SetComparisonResult.Disjoint == enumInsertCurveResult))
                        {
                            XYZ interSectionXyz = outArray[0].XYZPoint;
                            Curve one = Line.CreateBound(xyzOne, interSectionXyz);
                            Curve two = Line.CreateBound(interSectionXyz, xyzSecond);
                            IntersectionResultArray outArrayOne = new Autodesk.Revit.DB.IntersectionResultArray();
                            IntersectionResultArray outArrayTwo = new Autodesk.Revit.DB.IntersectionResultArray();
                            // The same bisector step on each half-chord finds the quarter points;
                            // if one misses, the middle point stands in for it.
                            Curve oneMidUnboundCurve = GetMidUnboundCurve(one);
                            Curve twoMidUnboundCurve = GetMidUnboundCurve(two);

                            SetComparisonResult enumInsertCurveResultOne =
                              arc.Intersect(oneMidUnboundCurve, out outArrayOne);
                            SetComparisonResult enumInsertCurveResultTwo =
                              arc.Intersect(twoMidUnboundCurve, out outArrayTwo);
                            XYZ interOne = interSectionXyz;
                            if (!(Autodesk.Revit.DB.SetComparisonResult.Disjoint == enumInsertCurveResultOne))
                            {
                                interOne = outArrayOne[0].XYZPoint;
                            }
                            XYZ interTwo = interSectionXyz;
                            if (!(Autodesk.Revit.DB.SetComparisonResult.Disjoint == enumInsertCurveResultTwo))
                            {
                                interTwo = outArrayTwo[0].XYZPoint;
                            }
                            // The result runs start → first quarter point → middle → second
                            // quarter point → end, as four lines that follow the arc.
                            Curve curveStart = Line.CreateBound(xyzOne, interOne);
                            Curve end = Line.CreateBound(interOne, interSectionXyz);
                            Curve midOne = Line.CreateBound(interSectionXyz, interTwo);
                            Curve midStart = Line.CreateBound(interTwo, xyzSecond);
                            lstCurv.Add(curveStart);
                            lstCurv.Add(end);
                            lstCurv.Add(midOne);
                            lstCurv.Add(midStart);
                        }
                    }
                    else
                    {
                        // Non-arc curves, such as splines, are replaced by the straight chord
                        // between their ends.
                        lstCurv.Add(curveLine);
                    }
                }
            }
            return lstCurv;
        }

        /// <summary>
        /// 根据楼层名称获取标高Id
        /// </summary>
        /// <param name="doc">当前文档</param>
        /// <param name="strPipeBelongFloorName">楼层的名字</param>
        /// <returns>标高Id</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ElementId GetLevelId(Document doc, string strPipeBelongFloorName)
        {
            ElementId elemId = null;
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            var levels = collector.OfClass(typeof(Level)).Cast<Level>().ToList();
            foreach (var item in levels)
            {
                // Uses an exact, case-sensitive name match and returns the first level with that
                // name, or null.
                if (item.Name == strPipeBelongFloorName)
                {
                    elemId = item.Id;
                    break;
                }
            }
            return elemId;
        }

        /// <summary>
        /// 查找点所在的标高
        /// 
        /// </summary>
        /// <param name="xyz"></param>
        /// <param name="doc"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Level GetLevelClose(XYZ xyz, Document doc)
        {
            // Runs the same nearest-level-at-or-below search as GetLevelCloses: the lowest level
            // for points below all levels, the highest for points at or above the top one, and
            // null when there are no levels.
            Level level = null;
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            var collection = collector.OfClass(typeof(Level)).ToElements();
            var listLevel = collection.Cast<Level>().ToList();
            listLevel = listLevel.OrderBy(c => c.Elevation).ToList();

            int iCount = listLevel.Count;


            for (int i = 0; i < iCount; i++)
            {
                if (i == 0 && listLevel[i].Elevation > xyz.Z)
                {
                    level = listLevel[i];
                    break;
                }
                else if (i == iCount - 1)
                {
                    level = listLevel[i];
                    break;
                }
                else if (listLevel[i].Elevation <= xyz.Z && xyz.Z < listLevel[i + 1].Elevation)
                {
                    level = listLevel[i];
                    break;
                }
            }
            return level;
        }

        // Written from its callers (PipeExtend): millimetres to feet, Revit's internal length unit.
        public static double MillimeterToFeetSharp(double millimeter)
        {
            return CommonHelp.MMToFeet(millimeter);
        }
    }
}
