/*
 * Wraps Revit API calls in static helpers for parameter filter rules, text note creation and text
 * type lookup, project unit queries, and reading planar faces and edges from family instances,
 * ducts and cable trays. It also edits routing preference rules on pipe and duct types and the
 * size tables of pipe segments. No state is kept between calls; methods work on the document
 * objects passed in and return Revit objects or plain values. Routing methods pick a rule group
 * from an integer code through a switch, and a code one method accepts may be ignored by another.
 * Methods that change the document need an open Revit transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Plumbing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB.Mechanical;

namespace JalleNia.CloudFamily.RevitAPI
{
    /// <summary>
    /// Holds only static methods and no fields. Every method carries MethodImplOptions.NoInlining,
    /// so the JIT compiles it as its own body and never folds it into a caller. A Revit API member
    /// that cannot be resolved at run time then fails only when that method itself is called, not
    /// when a method that calls it is compiled.
    /// </summary>
    public class RevitVersionHelper
    {
        /// <summary>
        /// Builds one ElementParameterFilter per rule and joins them in a LogicalOrFilter, so an
        /// element passes when any single rule matches. Example: rules "width = 200" and "width =
        /// 300" let elements of either width through. In SetParameterFilterMatchingAllRules, by
        /// contrast, every rule must hold.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetParameterFilterRules(ParameterFilterElement parameterFilterElement, List<FilterRule> filterRules)
        {
            IList<ElementFilter> elementFilters = new List<ElementFilter>();
            foreach (FilterRule item in filterRules)
            {
                ElementParameterFilter filter = new ElementParameterFilter(item);
                elementFilters.Add(filter);
            }
            LogicalOrFilter allPointElementFliter = new LogicalOrFilter(elementFilters);
            // SetElementFilter replaces whatever filter the element held before, so earlier rules
            // are dropped rather than combined with these.
            parameterFilterElement.SetElementFilter(allPointElementFliter);
        }

        /// <summary>
        /// Wraps the whole rule list in a single ElementParameterFilter, which requires every rule
        /// to match (logical AND). It returns the same ParameterFilterElement that came in, so the
        /// call can be chained.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ParameterFilterElement SetParameterFilterMatchingAllRules(
            ParameterFilterElement parameterFilterElement, List<FilterRule> ruleList)
        {
            ElementFilter elementFilter = new ElementParameterFilter(ruleList);
            bool suc = parameterFilterElement.SetElementFilter(elementFilter);
            return parameterFilterElement;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void BreakPipe(Document doc, Pipe p, XYZ breakPt)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void BreakDuct(Document doc, Duct d, XYZ breakPt)
        {
        }

        /// <summary>
        /// Revit rejects placing instances of an inactive FamilySymbol, so callers run this before
        /// creating instances. Activate changes the document and needs an open transaction; the
        /// IsActive test skips that change when the symbol is already active.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ActivateFamilySymbol(FamilySymbol fs)
        {
            if (!fs.IsActive)
            {
                fs.Activate();
            }
        }

        /// <summary>
        /// 获取项目地址
        /// </summary>
        /// <param name="proLocation"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SiteLocation GetSiteLocation(ProjectLocation proLocation)
        {
            return proLocation.GetSiteLocation();
        }

        /// <summary>
        /// 填充区域前景按背景处理
        /// </summary>
        /// <param name="filledRegionType"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetFilledRegionBack(FilledRegionType filledRegionType)
        {
            // get_Parameter returns null when the type has no FILL_BACKGROUND parameter, and Set
            // then throws a NullReferenceException. The value is written on the type, so every
            // filled region of that type is affected.
            filledRegionType.get_Parameter(BuiltInParameter.FILL_BACKGROUND).Set(0);
        }

        /// <summary>
        /// 创建文字
        /// </summary>
        /// <param name="doc"></param>
        /// 文字族
        /// <param name="textFontName">字型名称</param>
        /// <param name="strTextNode">信息文字</param>
        /// <param name="startPoint">文字起始点</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static TextNote HYCreatTextNote(Document doc, string textFontName, string strTextNode, XYZ startPoint)
        {
            TextNote oTextNode = null;
            // When no type name contains the font name, GetTextNoteTypeByFont falls back to the first
            // TextNoteType in the document, so the note can come out in a type that belongs to
            // another font.
            TextNoteType noteType = GetTextNoteTypeByFont(doc, textFontName);

            // These writes change the TextNoteType itself, not the new note, so every text note
            // already using this type picks up the border visibility as well.
            Parameter p = noteType.get_Parameter(BuiltInParameter.TEXT_BOX_VISIBILITY);
            p.Set(1);
            // Writing textFontName onto the type makes the new note show the requested font even
            // when the type was a fallback. Every other note of that type switches to this font
            // too.
            p = noteType.get_Parameter(BuiltInParameter.TEXT_FONT);
            p.Set(textFontName);

            // The note goes into the document's active view, and TextNote.Create throws if that
            // view does not accept annotations. Callers must make a suitable view active first.
            View activeView = doc.ActiveView;

            // startPoint is in model coordinates and becomes the note's insertion point.
            oTextNode = TextNote.Create(doc, activeView.Id,
                                     startPoint, strTextNode, noteType.Id);
            return oTextNode;
        }

        /// <summary>
        /// 创建文字
        /// </summary>
        /// <param name="doc"></param>
        /// 文字族
        /// <param name="strTextNode">信息文字</param>
        /// <param name="startPoint">文字起始点</param>
        /// <param name="textNoteType">文字样式</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static TextNote HYCreatTextNote(Document doc, string strTextNode, XYZ startPoint, TextNoteType textNoteType)
        {
            // Unlike the font overload, this uses the caller's type as given. Only its border
            // visibility is switched on; font, size and other settings stay untouched. The border
            // change still applies to every note of that type.
            TextNote oTextNode = null;

            Parameter p = textNoteType.get_Parameter(BuiltInParameter.TEXT_BOX_VISIBILITY);
            p.Set(1);

            View activeView = doc.ActiveView;

            oTextNode = TextNote.Create(doc, activeView.Id,
                                     startPoint, strTextNode, textNoteType.Id);
            return oTextNode;
        }

        /// <summary>
        /// 获取文字的宽度
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="txtNote"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetTextNoteWidth(Document doc, TextNote txtNote)
        {
            double width = 0;
            // TextNote.Width is measured on paper, so multiplying by the view scale turns it into
            // model length. Example: a width of 0.02 ft in a 1:100 active view gives 2.0 ft. The
            // scale comes from the active view, so the result only fits notes placed in that view
            // or in one of the same scale.
            width = txtNote.Width * doc.ActiveView.Scale;
            return width;
        }

        /// <summary>
        /// 获取文本类型
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="fontName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static TextNoteType GetTextNoteTypeByFont(Document doc, string fontName)
        {
            // Collects every TextNoteType in the document, which the loop below visits in
            // collector order.
            FilteredElementCollector filter = new FilteredElementCollector(doc);
            filter.OfClass(typeof(TextNoteType));
            TextNoteType textNoteType = null;
            foreach (TextNoteType tnt in filter)
            {
                // Substring test, case-sensitive: with fontName "Arial", a type named "3.5mm
                // Arial" matches and "3.5mm arial" does not. The first match in collector order
                // wins, even if a later type matches more closely.
                if (tnt.Name.Contains(fontName))
                {
                    textNoteType = tnt;
                    break;
                }
            }

            if (textNoteType == null)
            {
                // FirstElement returns null when the document has no TextNoteType at all, so null
                // is the result in that case.
                textNoteType = filter.FirstElement() as TextNoteType;
            }

            return textNoteType;
        }

        /// <summary>
        /// 获得TextNoteType 无线多个参数的过滤器
        /// </summary>
        /// <param name="document"></param>
        /// <param name="textHeight">字高(mm)</param>
        /// <param name="widthFactor">宽度系数 (min 0.2, max 1.1)</param>
        /// <param name="fontName">字体类型</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static TextNoteType GetTextNoteType(Document document, double textHeight, double widthFactor, string fontName)
        {
            // Builds the name that marks a type made by this method. Example: textHeight 3.5 and
            // fontName "Arial" give "3.5xxArial". double.ToString follows the current culture, so
            // under a comma-decimal culture the same call looks for "3,5xxArial" and creates a
            // separate type.
            string typeName = textHeight.ToString() + "xx" + fontName;
            TextNoteType oTextNoteType = null;
            // First, try to find an existing matching TextNoteType:
            FilteredElementCollector filter = new FilteredElementCollector(document);
            filter.OfClass(typeof(TextNoteType));
            FilteredElementIterator iterator = filter.GetElementIterator();
            iterator.Reset();
            // Tracks the last non-null TextNoteType seen. When no name matches, it ends as the
            // last type in the document and serves as the template for Duplicate.
            TextNoteType simpleTextType = null;
            while (iterator.MoveNext())
            {
                TextNoteType tmpTextNoteType = iterator.Current as TextNoteType;
                if (tmpTextNoteType != null)
                {
                    simpleTextType = tmpTextNoteType;
                }
                // Exact, case-sensitive name match. The loop stops at the first hit.
                if (tmpTextNoteType.Name == typeName)
                {
                    oTextNoteType = tmpTextNoteType;
                    break;
                }
            }

            // If not found create a new one...
            if (oTextNoteType == null && simpleTextType != null)
            {
                // Duplicate copies every setting of the template into a new type called typeName.
                // The name cannot clash, since the scan found no type with it. This adds an
                // element, so a transaction must be open.
                oTextNoteType = simpleTextType.Duplicate(typeName) as TextNoteType;
            }

            // Reached only when the document holds no TextNoteType to copy from.
            if (oTextNoteType == null)
            {
                return null;
            }

            // Set parameters
            oTextNoteType.get_Parameter(BuiltInParameter.TEXT_SIZE).Set(textHeight / 304.8);
            oTextNoteType.get_Parameter(BuiltInParameter.TEXT_WIDTH_SCALE).Set(widthFactor);
            oTextNoteType.get_Parameter(BuiltInParameter.TEXT_BACKGROUND).Set(0.0);
            oTextNoteType.get_Parameter(BuiltInParameter.TEXT_BOX_VISIBILITY).Set(1);
            oTextNoteType.get_Parameter(BuiltInParameter.TEXT_FONT).Set(fontName);

            return oTextNoteType;
        }

        /// <summary>
        /// 获取整个项目或者族文件的unit单位内容
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="unitType"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DisplayUnitType GetDisplayUnitType(Document doc, UnitType unitType)
        {
            // Reads the document's unit settings. GetFormatOptions gives the display format for
            // the unit type, and DisplayUnits is the unit shown to users, independent of the
            // feet-based internal values.
            Units units = doc.GetUnits();
            FormatOptions formatOption = units.GetFormatOptions(unitType);
            return formatOption.DisplayUnits;
        }

        /// <summary>
        /// 获取整个项目的unit单位内容
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="unitType"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetFormatOptionsName(Document doc, UnitType unitType)
        {
            Units units = doc.GetUnits();
            // Same lookup as GetDisplayUnitType, returned as the enum member's name, for example
            // "DUT_MILLIMETERS".
            return units.GetFormatOptions(unitType).DisplayUnits.ToString();
        }

        //获得族实例的四周边界
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BoundingBoxXYZ GetFamilyInstanceBox(FamilyInstance fi)
        {
            // Geometry is taken as it appears in the active view, so that view's visibility and
            // detail level shape the box. The result can therefore differ from the element's own
            // get_BoundingBox.
            BoundingBoxXYZ box = null;
            Options op = new Options();
            op.View = fi.Document.ActiveView;
            op.ComputeReferences = true;
            GeometryElement ge = fi.get_Geometry(op);
            box = ge.GetBoundingBox();
            return box;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<XYZ> GetPlanarFacePoints(PlanarFace pFace)
        {
            IList<XYZ> vertexs = new List<XYZ>();
            // Triangulating the face yields a Mesh whose Vertices are the face's corner points
            // plus any points added to approximate curved edges.
            Mesh m = pFace.Triangulate();
            vertexs = m.Vertices;
            return vertexs;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<Edge> GetPlanarFaceEdges(PlanarFace pFace)
        {
            IList<Edge> edges = new List<Edge>();
            // EdgeLoops holds the outer boundary and any inner hole loops. Flattening them into
            // one list loses which loop each edge came from.
            EdgeArrayArray eaa = pFace.EdgeLoops;
            foreach (EdgeArray ea in eaa)
            {
                foreach (Edge e in ea)
                {
                    edges.Add(e);
                }
            }
            return edges;
        }

        /// <summary>
        /// 获取族实例的法向特殊表面集合
        /// </summary>
        /// <param name="fi"></param>
        /// <param name="beHandOrientation">是否是法向特征</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<PlanarFace> GetFamilyInstanceSpecialSurface(Document doc,
            FamilyInstance fi, bool beHandOrientation)
        {
            List<PlanarFace> sufaces = new List<PlanarFace>();
            // Faces come from GetFamilyInstanceSurface, which reads instance geometry in model
            // coordinates. They can therefore be compared directly with HandOrientation, which is
            // also in model coordinates.
            IList<PlanarFace> pSufaes = GetFamilyInstanceSurface(doc, fi);
            XYZ handOrient = fi.HandOrientation;

            foreach (PlanarFace pFace in pSufaes)
            {
                if (beHandOrientation)
                {
                    // A face counts when its normal points along the hand direction either way,
                    // within 0.0001 per component. Example: hand (1,0,0) keeps faces with normals
                    // (1,0,0) and (-1,0,0) and drops one with (0,1,0).
                    XYZ normDir = pFace.FaceNormal;

                    //判断这个面是不是 “法向 ”
                    if (normDir.IsAlmostEqualTo(handOrient, 0.0001) ||
                       normDir.IsAlmostEqualTo(-1 * handOrient, 0.0001))
                    {
                        sufaces.Add(pFace);
                    }
                }
                else
                {
                    // With beHandOrientation false, every planar face is returned unfiltered.
                    sufaces.Add(pFace);
                }
            }
            return sufaces;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ GetPlanarFaceNormal(PlanarFace face)
        {
            XYZ normVector = XYZ.Zero;
            // A null face yields the zero vector instead of an exception, so callers should test
            // for XYZ.Zero before using the result as a direction.
            if (null == face)
            {
                return normVector;
            }

            // Normalize returns a unit-length vector along the face normal.
            normVector = face.FaceNormal.Normalize();
            return normVector;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<PlanarFace> GetFamilyInstanceSurface(Document doc, FamilyInstance fi)
        {
            List<PlanarFace> sufaces = new List<PlanarFace>();
            // View-based options make the geometry match what the active view shows.
            // ComputeReferences gives each face a Reference that can later be used for dimensions
            // or placement.
            Options op = new Options();
            op.ComputeReferences = true;
            op.View = doc.ActiveView;
            GeometryElement geoE = fi.get_Geometry(op);

            List<GeometryObject> geoLs = new List<GeometryObject>();
            // The enumerator is drained into a list first so the loop below can index it.
            IEnumerator<GeometryObject> geoIelt = geoE.GetEnumerator();
            while (geoIelt.MoveNext())
            {
                geoLs.Add(geoIelt.Current);
            }

            for (int i = 0; i < geoLs.Count; i++)
            {
                GeometryObject tmpEle = geoLs[i];
                // Nested family geometry arrives wrapped in GeometryInstance and goes through
                // AddFaceToList, while Solids at the top level are read here. Curves, meshes and
                // other geometry types are ignored.
                if (tmpEle is GeometryInstance)
                {
                    AddFaceToList(tmpEle, ref sufaces);
                }
                else if (tmpEle is Solid)
                {
                    Solid solid = tmpEle as Solid;
                    // Curved faces are skipped, as GetDuctSurface does.
                    foreach (PlanarFace face in solid.Faces.OfType<PlanarFace>())
                    {
                        sufaces.Add(face);
                    }
                }
            }
            return sufaces;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        //递归调用
        private static void AddFaceToList(object tmpEle, ref List<PlanarFace> sufaces)
        {
            // Precondition: tmpEle must be a GeometryInstance, since any other object makes the
            // as-cast null and the next call throw. GetInstanceGeometry returns geometry already
            // transformed into model coordinates, so faces from any nesting depth share one
            // coordinate system.
            GeometryInstance geometryInstance = tmpEle as GeometryInstance;
            List<GeometryObject> geoLs = new List<GeometryObject>();
            IEnumerator<GeometryObject> geoIelt = geometryInstance.
                GetInstanceGeometry().GetEnumerator();
            while (geoIelt.MoveNext())
            {
                geoLs.Add(geoIelt.Current);
            }

            foreach (var item in geoLs)
            {
                if (item is GeometryInstance)
                {
                    // Recurses into instances nested inside instances to any depth, and faces from
                    // all levels go into the same list.
                    AddFaceToList(item, ref sufaces);
                    continue;
                }
                else if (item is Solid)
                {
                    Solid solid = item as Solid;
                    foreach (PlanarFace face in solid.Faces.OfType<PlanarFace>())
                    {
                        sufaces.Add(face);
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<PlanarFace> GetDuctSurface(Duct duct)
        {
            IList<PlanarFace> surfaces = new List<PlanarFace>();
            Options op = new Options();
            // Geometry is read as the active view shows it, with references computed so the faces
            // can be used for dimensions.
            op.View = duct.Document.ActiveView;
            op.ComputeReferences = true;
            GeometryElement geoE = duct.get_Geometry(op);

            IEnumerator<GeometryObject> geoLs = geoE.GetEnumerator();
            geoLs.Reset();
            while (geoLs.MoveNext())
            {
                GeometryObject tmpEle = geoLs.Current;
                // Only Solids at the top level are read; geometry inside a GeometryInstance is not
                // visited. Curved faces are dropped, so a round duct yields only whatever flat
                // faces its solid has.
                if (tmpEle is Solid)
                {
                    Solid sld = tmpEle as Solid;
                    FaceArray faceArr = sld.Faces;
                    foreach (Face face in faceArr)
                    {
                        if (face is PlanarFace)
                        {
                            surfaces.Add(face as PlanarFace);
                        }
                    }
                }
            }
            return surfaces;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<PlanarFace> GetCableTraySurface(CableTray cableTray)
        {
            // Same steps as GetDuctSurface, applied to a cable tray: top-level Solids only, planar
            // faces only, geometry as shown in the active view.
            IList<PlanarFace> surfaces = new List<PlanarFace>();
            Options op = new Options();
            op.View = cableTray.Document.ActiveView;
            op.ComputeReferences = true;
            GeometryElement geoE = cableTray.get_Geometry(op);

            IEnumerator<GeometryObject> geoLs = geoE.GetEnumerator();
            geoLs.Reset();
            while (geoLs.MoveNext())
            {
                GeometryObject tmpEle = geoLs.Current;
                if (tmpEle is Solid)
                {
                    Solid sld = tmpEle as Solid;
                    FaceArray faceArr = sld.Faces;
                    foreach (Face face in faceArr)
                    {
                        if (face is PlanarFace)
                        {
                            surfaces.Add(face as PlanarFace);
                        }
                    }
                }
            }
            return surfaces;
        }

        /// <summary>
        /// 获取风管的直线段
        /// </summary>
        /// <param name="duct"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<Edge> GetDuctEdges(Duct duct)
        {
            // Every edge of each top-level solid is collected, whatever its curve type, in the
            // solid's edge order. Edges inside GeometryInstances are not visited.
            IList<Edge> edges = new List<Edge>();
            Options op = new Options();
            op.View = duct.Document.ActiveView;
            op.ComputeReferences = true;
            GeometryElement geoE = duct.get_Geometry(op);

            IEnumerator<GeometryObject> geoLs = geoE.GetEnumerator();
            geoLs.Reset();
            while (geoLs.MoveNext())
            {
                GeometryObject tmpEle = geoLs.Current;
                if (tmpEle is Solid)
                {
                    Solid sld = tmpEle as Solid;
                    EdgeArray edgeArray = sld.Edges;
                    foreach (Edge edge in edgeArray)
                    {
                        edges.Add(edge);
                    }
                }
            }
            return edges;
        }

        /// <summary>
        /// 获取元素图形截面填充颜色
        /// </summary>
        /// <param name="view"></param>
        /// <param name="elem"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Autodesk.Revit.DB.Color GetElementFillColor(Autodesk.Revit.DB.View view, Element elem)
        {
            ICollection<Autodesk.Revit.DB.ElementId> elemIds =
                new List<Autodesk.Revit.DB.ElementId>();
            elemIds.Add(elem.Id);

            Autodesk.Revit.DB.Color oricolor = null;

            return oricolor;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Reference GetReference(ReferencePlane refPlane)
        {
            Reference ret = null;
            ret = refPlane.GetReference();
            return ret;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<double> GetDuctTerminalTagSize()
        {
            // Returns a new list on each call, holding 260 and then 670, in that order.
            List<double> sizeList = new List<double>();

            sizeList.Add(260);
            sizeList.Add(670);
            return sizeList;
        }

        /// <summary>
        /// 获取系统图相关尺寸dist -> 折线系统图的矩形宽度高度
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<double> GetSystemDiagramDrawSize()
        {
            // Returns a new list on each call, holding these two values in this order.
            List<double> sizeList = new List<double>();

            sizeList.Add(0.00984251968503937);
            sizeList.Add(0.00557742782152231);

            return sizeList;
        }

        /// <summary>
        /// 获取元素图几何投影图截面颜色
        /// </summary>
        /// <param name="view"></param>
        /// <param name="elem"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Autodesk.Revit.DB.Color GetElementProjectColor(Autodesk.Revit.DB.View view, Element elem)
        {
            ICollection<Autodesk.Revit.DB.ElementId> elemIds =
                new List<Autodesk.Revit.DB.ElementId>();
            elemIds.Add(elem.Id);

            Autodesk.Revit.DB.Color oricolor = null;

            return oricolor;
        }

        /// <summary>
        /// 设置元素图形填充颜色
        /// </summary>
        /// <param name="view"></param>
        /// <param name="elem"></param>
        /// <param name="color"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetElementFillColor(Autodesk.Revit.DB.View view, Element elem,
            Autodesk.Revit.DB.Color color)
        {
            ICollection<Autodesk.Revit.DB.ElementId> elemIds =
                new List<Autodesk.Revit.DB.ElementId>();
            elemIds.Add(elem.Id);
        }

        /// <summary>
        /// 根据是否有面积 饭店标志的情况设定文字长度
        /// </summary>
        /// <param name="withArea"></param>
        /// <param name="withFloor"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetTextLength(bool withArea, bool withFloor)
        {
            // Picks a length from the two flags: 1800 when both are set, 1350 when exactly one is
            // set, 1000 when neither is. Example: withArea true and withFloor false take the third
            // branch and return 1350.
            double tmpLen = 1100;
            if (withArea && withFloor)
            {
                tmpLen = 1800;
            }
            else if (!withArea && withFloor)
            {
                tmpLen = 1350;
            }
            else if (withArea && !withFloor)
            {
                tmpLen = 1350;
            }
            else if (!withArea && !withFloor)
            {
                tmpLen = 1000;
            }
            return tmpLen;
        }

        /// <summary>
        /// 根据是否有面积 饭店标志的情况设定文字水平偏移
        /// </summary>
        /// <param name="withArea"></param>
        /// <param name="withFloor"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetTextXOffsetHori(bool withArea, bool withFloor)
        {
            // Follows the same flag pattern as GetTextLength: 910 when both are set, 750 when
            // exactly one is, 460 when neither is. The same pair of flags selects matching values
            // in GetTextLength, this method and GetTextYOffsetVert.
            double tmpXOffset = 550;
            if (withArea && withFloor)//55 91
            {
                tmpXOffset = 910;
            }
            else if (!withArea && withFloor)//55 75
            {
                tmpXOffset = 750;
            }
            else if (withArea && !withFloor)//55 75
            {
                tmpXOffset = 750;
            }
            else if (!withArea && !withFloor)//55 46
            {
                tmpXOffset = 460;
            }
            return tmpXOffset;
        }

        /// <summary>
        /// 根据是否有面积 饭店标志的情况设定文字垂直偏移
        /// </summary>
        /// <param name="withArea"></param>
        /// <param name="withFloor"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetTextYOffsetVert(bool withArea, bool withFloor)
        {
            // Returns 900 when both flags are set, 740 when exactly one is, 600 when neither is.
            // Example: withArea false and withFloor true return 740.
            double tmpYOffset = 540;
            if (withArea && withFloor)//54 90
            {
                tmpYOffset = 900;
            }
            else if (!withArea && withFloor)//54 74
            {
                tmpYOffset = 740;
            }
            else if (withArea && !withFloor)//54 74
            {
                tmpYOffset = 740;
            }
            else if (!withArea && !withFloor)//54 60
            {
                tmpYOffset = 600;
            }
            return tmpYOffset;
        }

        /// <summary>
        /// 设置元素图几何投影图截面颜色
        /// </summary>
        /// <param name="view"></param>
        /// <param name="elem"></param>
        /// <param name="color"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetElementProjectColor(Autodesk.Revit.DB.View view, Element elem,
            Autodesk.Revit.DB.Color color)
        {
            ICollection<Autodesk.Revit.DB.ElementId> elemIds =
                new List<ElementId>();
            elemIds.Add(elem.Id);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BuiltInCategory GetAreaAreaSeparationLines()
        {
            return Autodesk.Revit.DB.BuiltInCategory.OST_AreaSchemeLines;
        }

        /// <summary>
        /// 获取面积墙
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="segment"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Element GetBoundarySegmentElement(Document doc, BoundarySegment segment)
        {
            Element element = null;

            // Resolves the segment's ElementId in doc only, and GetElement gives null for an
            // invalid id. When the segment comes from a linked model, its ElementId belongs to the
            // linked document, and GetBoundarySegmentLinkElementId supplies the link instance to
            // resolve it through.
            element = doc.GetElement(segment.ElementId);
            return element;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ElementId GetBoundarySegmentLinkElementId(BoundarySegment segment)
        {
            return segment.LinkElementId;
        }

        /// <summary>
        /// 生成新的构件
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="dataList"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ElementSet HYNewFamilyInstances(Document doc, List<Autodesk.Revit.Creation.FamilyInstanceCreationData> dataList)
        {
            ElementSet eleSet = new ElementSet();

            // NewFamilyInstances2 creates all instances in one batch and returns their ids. Ids
            // that are null or equal to -1 (InvalidElementId) are skipped, so the returned set can
            // hold fewer elements than dataList.
            List<ElementId> faIdList = doc.Create.NewFamilyInstances2(dataList).ToList();

            foreach (ElementId faInstanceId in faIdList)
            {
                if (null != faInstanceId && -1 != faInstanceId.IntegerValue)
                {
                    eleSet.Insert(doc.GetElement(faInstanceId));
                }
            }

            return eleSet;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DuctSet(RoutingPreferenceManager manager, RoutingPreferenceRuleGroupType group,
            FamilySymbol symbol, string desc)
        {
            // Removes the first rule already pointing at this symbol, then inserts a new rule for
            // it at index 0, the highest priority, so the symbol appears once and on top. Example:
            // rules [A, B, C] with symbol B become [B, A, C], with B now carrying desc. The break
            // matters, because RemoveRule shifts later rules down.
            for (int i = 0; i < manager.GetNumberOfRules(group); i++)
            {
                if (symbol.Id == manager.GetRule(group, i).MEPPartId)
                {
                    manager.RemoveRule(group, i);
                    break;
                }
            }
            manager.AddRule(group, new RoutingPreferenceRule(symbol.Id, desc), 0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool JudgeCustomAlgorithmofTransitions(RoutingPreferenceManager manager, RoutingPreferenceRuleGroupType group,
            string s, Document doc)
        {
            // An empty s stands for the "none" choice. It only reports whether the group has any
            // rule at all and reorders nothing.
            bool ret = false;
            //选择了"无"
            if ("" == s)
            {
                if (manager.GetNumberOfRules(group) > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            // Rules with a negative part id are skipped before the lookup. For the others, the
            // part's family name is compared with s exactly and case-sensitively.
            for (int i = 0; i < manager.GetNumberOfRules(group); i++)
            {
                RoutingPreferenceRule routingPreferenceRule = manager.GetRule(group, i);
                if (null == routingPreferenceRule)
                {
                    continue;
                }
                if (manager.GetRule(group, i).MEPPartId.IntegerValue < 0)
                {
                    continue;
                }

                Element ele = (doc.GetElement(manager.GetRule(group, i).MEPPartId) as FamilySymbol).Family;

                // A symbol without a family leaves ret false, and the scan moves on to the next
                // rule.
                if (null == ele)
                {
                    ret = false;
                }
                else if (ele.Name == s)
                {
                    // The matched rule is moved, not rebuilt: the same rule object, criteria
                    // included, goes back in at index 0. Example: [A (family "X"), B (family "Y")]
                    // with s "Y" becomes [B, A] and returns true. The loop stops right after,
                    // since the indices have shifted.
                    manager.RemoveRule(group, i);
                    manager.AddRule(group, routingPreferenceRule, 0);
                    ret = true;
                    break;
                }
            }
            return ret;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ICollection<MEPSize> GetAllMepSize(PipeType pipeType)
        {
            ICollection<MEPSize> meps = null;
            // Only the first rule of the Segments group is read, and its part id resolves to the
            // PipeSegment whose size table is returned. Other segment rules of the pipe type are
            // not consulted.
            RoutingPreferenceManager routingPref = pipeType.RoutingPreferenceManager;
            RoutingPreferenceRule routingRule = routingPref.GetRule(RoutingPreferenceRuleGroupType.Segments, 0);
            PipeSegment ps = pipeType.Document.GetElement(routingRule.MEPPartId) as PipeSegment;
            meps = ps.GetSizes();
            return meps;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DeleteMepSize(PipeType pipeType, double nominalDiameter)
        {
            bool ret = false;

            try
            {

                RoutingPreferenceManager routingPref = pipeType.RoutingPreferenceManager;
                RoutingPreferenceRule routingRule = routingPref.GetRule(RoutingPreferenceRuleGroupType.Segments, 0);
                PipeSegment ps = pipeType.Document.GetElement(routingRule.MEPPartId) as PipeSegment;

                // Sizes are compared within 1e-6 in internal units, so a diameter that went
                // through unit conversion still matches. When no size matches, nothing is removed
                // and the method still returns true.
                bool needDelete = false;
                foreach (MEPSize me in ps.GetSizes())
                {
                    if (Math.Abs(me.NominalDiameter - nominalDiameter) < 0.000001)
                    {
                        needDelete = true;
                        break;
                    }
                }
                if (needDelete)
                    ps.RemoveSize(nominalDiameter);
                ret = true;
            }
            catch (Exception)
            {
                // Every exception is rethrown, so callers see the Revit error itself, and a normal
                // return is always true.
                ret = false;
                throw;
            }

            return ret;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool AddMepSize(PipeType pipeType, double nominalDiameter, double innerDiameter,
            double outDiameter)
        {
            bool ret = false;

            try
            {

                RoutingPreferenceManager routingPref = pipeType.RoutingPreferenceManager;
                RoutingPreferenceRule routingRule = routingPref.GetRule(RoutingPreferenceRuleGroupType.Segments, 0);
                PipeSegment ps = pipeType.Document.GetElement(routingRule.MEPPartId) as PipeSegment;


                // The two true flags mark the size as used in size lists and in sizing. Diameters
                // are in Revit internal units (feet), and the size goes into the first segment
                // only, the same one GetAllMepSize reads.
                MEPSize meS = new MEPSize(nominalDiameter, innerDiameter, outDiameter, true, true);
                ps.AddSize(meS);
                ret = true;
            }
            catch (Exception)
            {
                ret = false;
                throw;
            }

            return ret;
        }

        /// <summary>
        /// 管线的segments
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BuiltInCategory GetPipeSegments()
        {
            BuiltInCategory bic = BuiltInCategory.INVALID;
            bic = BuiltInCategory.OST_PipeSegments;
            return bic;
        }

        /// <summary>
        /// 清楚管段里面的构件
        /// </summary>
        /// <param name="pipeType"></param>
        /// <param name="groupCode"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ClearSegmentFitting(PipeType pipeType, int groupCode)
        {
            // Group codes map as follows: 0 Segments, 1 Elbows, 2 Junctions, 3 Crosses, 4
            // Transitions, 5 Unions, 10 Caps. Any other code leaves rprgt Undefined, and the
            // method does nothing.
            RoutingPreferenceManager manager = pipeType.RoutingPreferenceManager;

            RoutingPreferenceRuleGroupType rprgt = RoutingPreferenceRuleGroupType.Undefined;
            switch (groupCode)
            {
                case 0:
                    rprgt = RoutingPreferenceRuleGroupType.Segments;
                    break;
                case 1:
                    rprgt = RoutingPreferenceRuleGroupType.Elbows;
                    break;
                case 2:
                    rprgt = RoutingPreferenceRuleGroupType.Junctions;
                    break;
                case 3:
                    rprgt = RoutingPreferenceRuleGroupType.Crosses;
                    break;
                case 4:
                    rprgt = RoutingPreferenceRuleGroupType.Transitions;
                    break;
                case 5:
                    rprgt = RoutingPreferenceRuleGroupType.Unions;
                    break;
                case 10:
                    rprgt = RoutingPreferenceRuleGroupType.Caps;
                    break;
            }
            if (rprgt != RoutingPreferenceRuleGroupType.Undefined)
            {
                // Removing from the last index down keeps the remaining indices valid; counting up
                // would shift rules under the loop and leave some behind. Example: three rules are
                // removed at indices 2, 1, then 0.
                for (int i = manager.GetNumberOfRules(rprgt) - 1; i >= 0; i--)
                {
                    manager.RemoveRule(rprgt, i);
                }
            }
        }

        /// <summary>
        /// 获取管段中构件的集合
        /// </summary>
        /// <param name="pipeType"></param>
        /// <param name="groupCode"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<ElementId> GetSegmentFitting(PipeType pipeType, int groupCode)
        {
            IList<ElementId> eids = new List<ElementId>();
            RoutingPreferenceManager manager = pipeType.RoutingPreferenceManager;
            RoutingPreferenceRuleGroupType rprgt = RoutingPreferenceRuleGroupType.Undefined;

            // Accepts codes 0 to 4 only. Codes 5 and 10, which ClearSegmentFitting and
            // SetSegmentFitting accept, return an empty list here.
            switch (groupCode)
            {
                case 0:
                    rprgt = RoutingPreferenceRuleGroupType.Segments;
                    break;
                case 1:
                    rprgt = RoutingPreferenceRuleGroupType.Elbows;
                    break;
                case 2:
                    rprgt = RoutingPreferenceRuleGroupType.Junctions;
                    break;
                case 3:
                    rprgt = RoutingPreferenceRuleGroupType.Crosses;
                    break;
                case 4:
                    rprgt = RoutingPreferenceRuleGroupType.Transitions;
                    break;

            }
            if (rprgt != RoutingPreferenceRuleGroupType.Undefined)
            {
                for (int i = 0; i < manager.GetNumberOfRules(rprgt); i++)
                {
                    ElementId jElementId = manager.GetRule(rprgt, i).MEPPartId;
                    // Rules whose part id is null or negative are left out, so the result can be
                    // shorter than the rule count. Order follows rule priority.
                    if (jElementId == null || jElementId.IntegerValue < 0)
                    {
                        continue;
                    }
                    eids.Add(jElementId);
                }
            }
            return eids;
        }

        /// <summary>
        /// 设置管段构件
        /// </summary>
        /// <param name="pipeType"></param>
        /// <param name="groupCode"></param>
        /// <param name="elemId"></param>
        /// <param name="description"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SetSegmentFitting(PipeType pipeType, int groupCode, ElementId elemId, string description)
        {
            bool suc = false;
            RoutingPreferenceManager manager = pipeType.RoutingPreferenceManager;
            RoutingPreferenceRuleGroupType rprgt = RoutingPreferenceRuleGroupType.Undefined;

            switch (groupCode)
            {
                case 0:
                    rprgt = RoutingPreferenceRuleGroupType.Segments;
                    break;
                case 1:
                    rprgt = RoutingPreferenceRuleGroupType.Elbows;
                    break;
                case 2:
                    rprgt = RoutingPreferenceRuleGroupType.Junctions;
                    break;
                case 3:
                    rprgt = RoutingPreferenceRuleGroupType.Crosses;
                    break;
                case 4:
                    rprgt = RoutingPreferenceRuleGroupType.Transitions;
                    break;
                case 5:
                    rprgt = RoutingPreferenceRuleGroupType.Unions;
                    break;
                case 10:
                    rprgt = RoutingPreferenceRuleGroupType.Caps;
                    break;
            }
            if (rprgt != RoutingPreferenceRuleGroupType.Undefined)
            {
                // As in DuctSet, an existing rule for elemId is removed, then a new rule goes in
                // at index 0, the top priority. An unmapped group code returns false and leaves
                // the manager unchanged.
                for (int i = 0; i < manager.GetNumberOfRules(rprgt); i++)
                {
                    if (elemId == manager.GetRule(rprgt, i).MEPPartId)
                    {
                        manager.RemoveRule(rprgt, i);
                        break;
                    }
                }
                manager.AddRule(rprgt, new RoutingPreferenceRule(elemId, description), 0);
                suc = true;
            }
            return suc;
        }

        /// <summary>
        /// 设置管段构件
        /// </summary>
        /// <param name="pipeType"></param>
        /// <param name="groupCode"></param>
        /// <param name="elemId"></param>
        /// <param name="description"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SetSegmentFittingNotFirst(PipeType pipeType, int groupCode, ElementId elemId, string description)
        {
            bool suc = false;
            RoutingPreferenceManager manager = pipeType.RoutingPreferenceManager;
            RoutingPreferenceRuleGroupType rprgt = RoutingPreferenceRuleGroupType.Undefined;

            switch (groupCode)
            {
                case 0:
                    rprgt = RoutingPreferenceRuleGroupType.Segments;
                    break;
                case 1:
                    rprgt = RoutingPreferenceRuleGroupType.Elbows;
                    break;
                case 2:
                    rprgt = RoutingPreferenceRuleGroupType.Junctions;
                    break;
                case 3:
                    rprgt = RoutingPreferenceRuleGroupType.Crosses;
                    break;
                case 4:
                    rprgt = RoutingPreferenceRuleGroupType.Transitions;
                    break;
                case 5:
                    rprgt = RoutingPreferenceRuleGroupType.Unions;
                    break;
                case 10:
                    rprgt = RoutingPreferenceRuleGroupType.Caps;
                    break;
            }
            if (rprgt != RoutingPreferenceRuleGroupType.Undefined)
            {
                for (int i = 0; i < manager.GetNumberOfRules(rprgt); i++)
                {
                    if (elemId == manager.GetRule(rprgt, i).MEPPartId)
                    {
                        manager.RemoveRule(rprgt, i);
                        break;
                    }
                }
                // AddRule without an index appends, so the part ends up with the lowest priority.
                // Example: rules [A, B, C] set with B become [A, C, B].
                manager.AddRule(rprgt, new RoutingPreferenceRule(elemId, description));
                suc = true;
            }
            return suc;
        }

        /// <summary>
        /// 获取管线构件
        /// </summary>
        /// <param name="pipeType"></param>
        /// <param name="groupCode"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<RoutingPreferenceRule> GetSegmentRuleFitting(PipeType pipeType, int groupCode)
        {
            // Returns the rule objects themselves in priority order. Codes 0 to 4 map as in
            // GetSegmentFitting, and any other code gives an empty list.
            RoutingPreferenceManager manager = pipeType.RoutingPreferenceManager;
            RoutingPreferenceRuleGroupType rprgt = RoutingPreferenceRuleGroupType.Undefined;
            switch (groupCode)
            {
                case 0:
                    rprgt = RoutingPreferenceRuleGroupType.Segments;
                    break;
                case 1:
                    rprgt = RoutingPreferenceRuleGroupType.Elbows;
                    break;
                case 2:
                    rprgt = RoutingPreferenceRuleGroupType.Junctions;
                    break;
                case 3:
                    rprgt = RoutingPreferenceRuleGroupType.Crosses;
                    break;
                case 4:
                    rprgt = RoutingPreferenceRuleGroupType.Transitions;
                    break;
            }
            List<RoutingPreferenceRule> rules = new List<RoutingPreferenceRule>();

            if (rprgt != RoutingPreferenceRuleGroupType.Undefined)
            {
                for (int i = 0; i < manager.GetNumberOfRules(rprgt); i++)
                {
                    rules.Add(manager.GetRule(rprgt, i));
                }
            }
            return rules;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<RoutingPreferenceRule> GetSegmentRuleFitting(DuctType pipeType, int groupCode)
        {
            RoutingPreferenceManager manager = pipeType.RoutingPreferenceManager;
            RoutingPreferenceRuleGroupType rprgt = RoutingPreferenceRuleGroupType.Undefined;
            switch (groupCode)
            {
                case 0:
                    rprgt = RoutingPreferenceRuleGroupType.Segments;
                    break;
                case 1:
                    rprgt = RoutingPreferenceRuleGroupType.Elbows;
                    break;
                case 2:
                    rprgt = RoutingPreferenceRuleGroupType.Junctions;
                    break;
                case 3:
                    rprgt = RoutingPreferenceRuleGroupType.Crosses;
                    break;
                case 4:
                    rprgt = RoutingPreferenceRuleGroupType.Transitions;
                    break;
                case 5:
                    rprgt = RoutingPreferenceRuleGroupType.TransitionsRectangularToRound;
                    break;
                // The duct codes add 5 for rectangular-to-round transitions. Code 6 maps to
                // Junctions just like code 2, so both return the same rules.
                case 6:
                    rprgt = RoutingPreferenceRuleGroupType.Junctions;   //偏移连接件
                    break;
            }
            List<RoutingPreferenceRule> rules = new List<RoutingPreferenceRule>();

            if (rprgt != RoutingPreferenceRuleGroupType.Undefined)
            {
                for (int i = 0; i < manager.GetNumberOfRules(rprgt); i++)
                {
                    rules.Add(manager.GetRule(rprgt, i));
                }
            }
            return rules;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SetSegmentRuleFitting(
            PipeType pipeType, int groupCode, IList<RoutingPreferenceRule> ruleList)
        {
            RoutingPreferenceManager manager = pipeType.RoutingPreferenceManager;
            RoutingPreferenceRuleGroupType rprgt = RoutingPreferenceRuleGroupType.Undefined;

            switch (groupCode)
            {
                case 0:
                    rprgt = RoutingPreferenceRuleGroupType.Segments;
                    break;
                case 1:
                    rprgt = RoutingPreferenceRuleGroupType.Elbows;
                    break;
                case 2:
                    rprgt = RoutingPreferenceRuleGroupType.Junctions;
                    break;
                case 3:
                    rprgt = RoutingPreferenceRuleGroupType.Crosses;
                    break;
                case 4:
                    rprgt = RoutingPreferenceRuleGroupType.Transitions;
                    break;
            }

            if (rprgt != RoutingPreferenceRuleGroupType.Undefined)
            {
                // Rules are appended after the existing ones without clearing the group, so the
                // existing rules keep their higher priority; call ClearSegmentFitting first to
                // replace the list. True is returned even for a code outside 0 to 4, where nothing
                // is added.
                foreach (var item in ruleList)
                {
                    manager.AddRule(rprgt, item);                  
                }
            }

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SetSegmentRuleFitting(
            DuctType ductType, int groupCode, IList<RoutingPreferenceRule> ruleList)
        {
            RoutingPreferenceManager manager = ductType.RoutingPreferenceManager;
            RoutingPreferenceRuleGroupType rprgt = RoutingPreferenceRuleGroupType.Undefined;

            switch (groupCode)
            {
                case 0:
                    rprgt = RoutingPreferenceRuleGroupType.Segments;
                    break;
                case 1:
                    rprgt = RoutingPreferenceRuleGroupType.Elbows;
                    break;
                case 2:
                    rprgt = RoutingPreferenceRuleGroupType.Junctions;
                    break;
                case 3:
                    rprgt = RoutingPreferenceRuleGroupType.Crosses;
                    break;
                case 4:
                    rprgt = RoutingPreferenceRuleGroupType.Transitions;
                    break;
                case 5:
                    rprgt = RoutingPreferenceRuleGroupType.TransitionsRectangularToRound;
                    break;     
                case 6:     //偏移连接件
                    rprgt = RoutingPreferenceRuleGroupType.Junctions;
                    break;
            }

            if (rprgt != RoutingPreferenceRuleGroupType.Undefined)
            {
                // The duct overload first removes every rule in the group, last index first, then
                // appends the list in order. The list's order becomes the new priority order, and
                // an empty list leaves the group empty. Codes 2 and 6 both target Junctions, so
                // writing one replaces what the other wrote.
                for (int i = manager.GetNumberOfRules(rprgt) - 1; i >= 0; i--)
                {
                    manager.RemoveRule(rprgt, i);
                }
            }

            if (rprgt != RoutingPreferenceRuleGroupType.Undefined)
            {
                foreach (var item in ruleList)
                {
                    manager.AddRule(rprgt, item);
                }
            }
            return true;
        }
        /// <summary>
        /// 设置风管弯头构件
        /// </summary>
        /// <param name="ductType"></param>
        /// <param name="fs"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DuctSetFittingElbow(DuctType ductType, FamilySymbol fs)
        {
            bool suc = false;
            RoutingPreferenceManager manager = ductType.RoutingPreferenceManager;
            // Delegates to DuctSet, so the symbol becomes the top-priority elbow. The result is
            // always true.
            DuctSet(manager, RoutingPreferenceRuleGroupType.Elbows, fs, "弯头");
            suc = true;
            return suc;
        }

        /// <summary>
        /// 设置视图底标高
        /// </summary>
        /// <param name="viewPlan"></param>
        /// <param name="offSet"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SetViewBottomDepth(ViewPlan viewPlan, double offSet)
        {
            return false;
        }

        /// <summary>
        /// 判断罚弯默认参数
        /// </summary>
        /// <param name="duct"></param>
        /// <param name="fsName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckDuctSetFittingElbow(Duct duct, string fsName)
        {
            bool ret = false;
            // Uses the routing preferences of the duct's own type. A match also moves that rule to
            // the top of the Elbows group, so this call changes the type and needs an open
            // transaction.
            RoutingPreferenceManager manager = duct.DuctType.RoutingPreferenceManager;
            //找到欲查找的弯头 并放到第一个
            if (JudgeCustomAlgorithmofTransitions(manager, RoutingPreferenceRuleGroupType.Elbows, fsName, duct.Document))
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// 设置风管三通构件
        /// </summary>
        /// <param name="ductType"></param>
        /// <param name="fs"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DuctSetFittingTee(DuctType ductType, FamilySymbol fs)
        {
            bool suc = false;
            RoutingPreferenceManager manager = ductType.RoutingPreferenceManager;
            // Tees and take-offs (DuctSetFittingTakeOff) both write to Junctions, so whichever
            // call runs last holds the top rule.
            DuctSet(manager, RoutingPreferenceRuleGroupType.Junctions, fs, "三通");
            suc = true;
            return suc;
        }

        /// <summary>
        /// 判断三通默认参数
        /// </summary>
        /// <param name="duct"></param>
        /// <param name="fsName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckDuctSetFittingTee(Duct duct, string fsName)
        {
            // Works like CheckDuctSetFittingElbow but on the Junctions group, moving a matching
            // family's rule to the top of it.
            bool ret = false;
            RoutingPreferenceManager manager = duct.DuctType.RoutingPreferenceManager;

            //找到欲查找的三通 并放到第一个
            if (JudgeCustomAlgorithmofTransitions(manager, RoutingPreferenceRuleGroupType.Junctions, fsName, duct.Document))
            {
                ret = true;
            }
            return ret;
        }


        /// <summary>
        /// 设置风管四通构件
        /// </summary>
        /// <param name="ductType"></param>
        /// <param name="fs"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DuctSetFittingCross(DuctType ductType, FamilySymbol fs)
        {
            bool suc = false;
            RoutingPreferenceManager manager = ductType.RoutingPreferenceManager;
            // Puts the symbol at the top of the Crosses group.
            DuctSet(manager, RoutingPreferenceRuleGroupType.Crosses, fs, "四通");
            suc = true;
            return suc;
        }

        /// <summary>
        /// 判断四通默认参数
        /// </summary>
        /// <param name="duct"></param>
        /// <param name="fsName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckDuctSetFittingCross(Duct duct, string fsName)
        {
            bool ret = false;
            RoutingPreferenceManager manager = duct.DuctType.RoutingPreferenceManager;

            //找到欲查找的四通 并放到第一个
            if (JudgeCustomAlgorithmofTransitions(manager, RoutingPreferenceRuleGroupType.Crosses, fsName, duct.Document))
            {
                ret = true;
            }
            return ret;
        }


        /// <summary>
        /// 设置风管接头构件
        /// </summary>
        /// <param name="ductType"></param>
        /// <param name="fs"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DuctSetFittingTakeOff(DuctType ductType, FamilySymbol fs)
        {
            bool suc = false;
            RoutingPreferenceManager manager = ductType.RoutingPreferenceManager;
            // Writes to the same Junctions group as tees, with its own description text.
            DuctSet(manager, RoutingPreferenceRuleGroupType.Junctions, fs, "接头");
            suc = true;
            return suc;
        }

        /// <summary>
        /// 判断接头默认参数
        /// </summary>
        /// <param name="duct"></param>
        /// <param name="fsName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckDuctSetFittingTakeOff(Duct duct, string fsName)
        {
            bool ret = false;
            RoutingPreferenceManager manager = duct.DuctType.RoutingPreferenceManager;

            //找到欲查找的接头 并放到第一个
            if (JudgeCustomAlgorithmofTransitions(manager, RoutingPreferenceRuleGroupType.Junctions, fsName, duct.Document))
            {
                ret = true;
            }
            return ret;
        }


        /// <summary>
        /// 设置风管过渡件构件
        /// </summary>
        /// <param name="ductType"></param>
        /// <param name="fs"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DuctSetFittingTrans(DuctType ductType, FamilySymbol fs)
        {
            bool suc = false;
            RoutingPreferenceManager manager = ductType.RoutingPreferenceManager;
            // Puts the symbol at the top of the Transitions group.
            DuctSet(manager, RoutingPreferenceRuleGroupType.Transitions, fs, "过渡件");
            suc = true;
            return suc;
        }

        /// <summary>
        /// 判断过渡件默认参数
        /// </summary>
        /// <param name="duct"></param>
        /// <param name="fsName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckDuctSetFittingTrans(Duct duct, string fsName)
        {
            bool ret = false;
            RoutingPreferenceManager manager = duct.DuctType.RoutingPreferenceManager;
            //找到欲查找的过渡件 并放到第一个
            if (JudgeCustomAlgorithmofTransitions(manager, RoutingPreferenceRuleGroupType.Transitions
                , fsName, duct.Document))
            {
                ret = true;
            }
            return ret;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DuctSetFittingTYDF(DuctType ductType, FamilySymbol fs)
        {
            bool suc = false;
            RoutingPreferenceManager manager = ductType.RoutingPreferenceManager;
            // Writes into the TransitionsRectangularToRound group with its own description.
            DuctSet(manager, RoutingPreferenceRuleGroupType.TransitionsRectangularToRound, fs, "调节阀");
            suc = true;
            return suc;
        }

        /// <summary>
        /// 判断调节阀默认参数
        /// </summary>
        /// <param name="duct"></param>
        /// <param name="fsName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckDuctSetFittingTYDF(Duct duct, string fsName)
        {
            bool ret = false;
            RoutingPreferenceManager manager = duct.DuctType.RoutingPreferenceManager;

            //找到欲查找的过渡件 并放到第一个
            if (JudgeCustomAlgorithmofTransitions(manager, RoutingPreferenceRuleGroupType.TransitionsRectangularToRound,
                fsName, duct.Document))
            {
                ret = true;
            }
            return ret;
        }

        #region 几何相关API
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Definition GetDefinition(DefinitionGroup sharedParameterGroup, string name, ParameterType type,
            bool visible, bool ifModify = true)
        {
            Definition ret = null;
            // Builds the options from name and ParameterType and creates a new definition in the
            // group on every call, without looking for an existing definition of that name.
            // Definitions.Create writes it to the shared parameter file that holds the group. User
            // changes are allowed by default.
            ExternalDefinitionCreationOptions exop = new ExternalDefinitionCreationOptions(name, type);
            exop.Visible = visible;
            exop.UserModifiable = ifModify;
            ret = sharedParameterGroup.Definitions.Create(exop);

            return ret;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Plane CreatePlane(XYZ norm, XYZ origin)
        {
            Plane ret = null;
            ret = Plane.CreateByNormalAndOrigin(norm, origin);
            return ret;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static NurbSpline CreateNurbSpline(IList<XYZ> controlPoints, IList<double> weights)
        {
            NurbSpline nur = null;
            // Expects one weight per control point. CreateCurve returns a Curve, and the as-cast
            // gives null when the result is not a NurbSpline.
            nur = Autodesk.Revit.DB.NurbSpline.CreateCurve(controlPoints, weights) as NurbSpline;
            return nur;
        }

        /// <summary>
        /// 创建形体
        /// </summary>
        /// <param name="document"></param>
        /// <param name="categoryId"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Element CreateDirectShapeElement(Document document, ElementId categoryId)
        {
            Element ele = null;
            // DirectShape.CreateElement makes an element in the given category that has no
            // geometry yet. Shapes are added afterwards with SetShape, and a transaction must be
            // open.
            ele = DirectShape.CreateElement(document, categoryId);
            return ele;
        }
        #endregion
    }
}
