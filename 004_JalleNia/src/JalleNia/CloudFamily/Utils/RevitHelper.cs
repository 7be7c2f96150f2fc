/*
 * Provides Revit helpers for Autodesk Revit data: a string-to-string map in extensible storage,
 * duct system types and sizes, parking-space outlines, connectors, room walls, IFC export, and a
 * circular floor opening where a duct crosses a slab. The clearance measurement is the longest
 * chain: GetHeightElement closes the caller's curves into a loop and extrudes it up to the next
 * level. It then calls IntersectsSolid, which gathers overlapping elements from the host and its
 * links through GetLinkDocs and FindIntersectsElements. For each element it asks GetTopElement and
 * ElementTopZ for the lowest overlapping point, using solids from GetElementSolids. The parking
 * chain runs GetParkingCurves, then GetParkingFourPoints, then GetParaDouble and getParameter.
 * Lengths are in Revit internal feet, and results meant as millimetres are multiplied by 304.8.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.MEP;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using JalleNia.CloudFamily.RevitAPI2016;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace JalleNia.CloudFamily.Utils
{
    /// <summary>
    /// Holds no state; most helpers are static, but CreateOpening and its three helpers are
    /// instance methods, so only they need an object of this class.
    /// </summary>
    public class RevitHelper
    {
        /// <summary>
        /// 写入扩展存储数据
        /// </summary>
        /// <param name="element">赋值元素Element</param>
        /// <param name="data">扩展存储数据</param>
        /// <param name="guid">扩展存储的GUID</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteExtData(Element element, IDictionary<string,string>data,Guid guid)
        {
            // Schema.Lookup finds a schema already registered in the session, so the schema is
            // built only the first time this GUID is written.
            Schema schema = Schema.Lookup(guid);
            if (schema == null)
            {
                SchemaBuilder schemaBuilder = new SchemaBuilder(guid);
                schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
                schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
                schemaBuilder.SetVendorId("JalleNia");
                // The only field is a string-to-string map named CloudWalkData; GetExtData reads
                // the field by that same name, so the two methods must keep it identical.
                schemaBuilder.AddMapField("CloudWalkData", typeof(string), typeof(string));
                schemaBuilder.SetSchemaName("CloudWalkData");
                schema = schemaBuilder.Finish();
            }
            // A new entity replaces any entity of this schema already on the element, so the whole
            // map is overwritten, not merged; SetEntity changes the document and needs an open
            // transaction.
            Entity entity = new Entity(schema);
            Field field = schema.GetField("CloudWalkData");
            entity.Set(field, data);
            element.SetEntity(entity);
        }
        /// <summary>
        /// 获取扩展存储数据
        /// </summary>
        /// <param name="element">获取元素Element</param>
        /// <param name="guid">扩展存储的GUID</param>
        /// <returns>扩展数据</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IDictionary<string,string> GetExtData(Element element,Guid guid)
        {
            Schema schema = Schema.Lookup(guid);
            // 判断对应数据不存在
            if (schema == null)
            {
                // Null here means no data was ever written under this GUID in the session, not an
                // empty map.
                return null;
            }
            // 获取Schema中字段CloudWalkData对应的数据
            Entity entity = element.GetEntity(schema);
            // GetEntity gives back an entity with a null Schema when the element holds none, so
            // callers get null for elements that were never written, too.
            if (entity.Schema == null)
            {
                return null;
            }
            var filetrContent = entity.Get<IDictionary<string,string>>("CloudWalkData");
            return filetrContent;
        }
        /// <summary>
        /// 计算管道(风管)的保温层厚度
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double CalcInsulationThickness(Element elem)
        {
            double result = 0;
            // Any element other than a pipe or a duct yields 0 without reading parameters.
            if (!(elem is Pipe) && !(elem is Duct))
            {
                return result;
            }
            //管道,风管都有保温参数
            Parameter param = elem.get_Parameter(BuiltInParameter.RBS_REFERENCE_INSULATION_THICKNESS);
            //管道，管件，管路附件，软管可以取到值
            if (param != null && param.HasValue)
            {
                // The thickness is counted on both sides of the run: a 0.1 ft insulation parameter
                // gives 0.2 ft, still in internal units.
                result = param.AsDouble() * 2;
            }
            return result;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CreateDuctSystem(Document doc,string strSystemName, string strSystemType,string strSystemTypeAbb)
        {
            List<MechanicalSystemType> systemTypes = Get_MechanicalSystemType(doc);
            List<ElementId> systemTypeElementIdlist = new List<ElementId>();
            // Matching is by exact, case-sensitive name; if a system type with that name exists,
            // nothing is created and its abbreviation is left as it is.
            IEnumerable<MechanicalSystemType> test = systemTypes.Where(r=>r.Name==strSystemName);
            if (test.Count() == 0)
            {
                //获取系统分类string并转枚举
                MEPSystemClassification type = (MEPSystemClassification)Enum.Parse(typeof(MEPSystemClassification), GetDuctSystemTypeUS(strSystemType), true);
                MechanicalSystemType mechanicalSystemType = MechanicalSystemType.Create(doc, type, strSystemName);
                // The abbreviation is written only on a newly created type.
                mechanicalSystemType.get_Parameter(BuiltInParameter.RBS_DUCT_SYSTEM_ABBREVIATION).Set(strSystemTypeAbb);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetDuctSystemTypeUS(string enumName)
        {
            string sName = "";
            // Five fixed labels map to enum names; any other text passes through unchanged, so a
            // caller can also give "SupplyAir" or "supplyair" and still reach a valid member.
            switch (enumName)
            {
                case "管道通风系统":
                    sName = "SupplyHydronic";
                    break;
                case "机械通风系统":
                    sName = "SupplyAir";
                    break;
                case "排风":
                    sName = "ReturnAir";
                    break;
                case "冷却水":
                    sName = "CoolingHydronic";
                    break;
                case "冷冻水":
                    sName = "CoolingHydronicSupply";
                    break;
                default:
                    sName = enumName;
                    break;
            }
            return sName;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MechanicalSystemType> Get_MechanicalSystemType(Document document)
        {

            // OfClass already restricts the collector to MechanicalSystemType, so the as-cast
            // below never produces null entries.
            var collector = new FilteredElementCollector(document);
            ICollection<Element> systemTypeElements = collector
                .OfClass(typeof(MechanicalSystemType))
                .ToElements();

            List<MechanicalSystemType> systemTypes = new List<MechanicalSystemType>();

            foreach (Element element in systemTypeElements)
            {
                MechanicalSystemType type = element as MechanicalSystemType;
                systemTypes.Add(type);
            }
            return systemTypes;
        }
        /// <summary>
        ///判断当前是否是3d视图，若不是转换为3d视图 
        /// </summary>
        /// <param name="uidoc"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SwitchTo3DView(UIDocument uidoc)
        {
            Document doc = uidoc.Document;
            Type type = doc.ActiveView.GetType();
            // The runtime type is compared exactly, so only a View3D counts; a plan, section or
            // sheet triggers the switch.
            if (!typeof(View3D).Equals(type))
            {
                View3D view3d = null;
                FilteredElementCollector collector = new FilteredElementCollector(doc)
                    .OfClass(typeof(View3D));
                foreach (View3D view in collector)
                {
                    // The first 3D view with the exact name "{3D}" is reused before any new view
                    // is created.
                    if ("{3D}".Equals(view.Name))
                    {
                        view3d = view;
                        break;
                    }
                }
                // 获取3d视图类型
                if (null == view3d)
                {
                    ElementId viewfamilytypeId = new ElementId(0);
                    FilteredElementCollector fec = new FilteredElementCollector(doc)
                        .OfClass(typeof(ViewFamilyType));
                    List<Element> elements = fec.ToList<Element>();
                    // The first view family type that matches by name or by its 3D family is used,
                    // and the loop stops after one view is made.
                    foreach (ViewFamilyType v in elements)
                    {
                        // The view family type is matched by its exact name or by its 3D view family.
                        if ("三维视图".Equals(v.Name) || v.ViewFamily == ViewFamily.ThreeDimensional)
                        {
                            // The method opens its own transaction, so it must be called while no
                            // other transaction is open on the document; the commit keeps the new
                            // view.
                            Transaction tr = new Transaction(doc, "new tran");
                            tr.Start("aa");
                            view3d = View3D.CreateIsometric(doc, v.Id);
                            tr.Commit();
                            break;
                        }
                    }
                }
                // view3d is null here only when no view named "{3D}" exists and no 3D view family
                // type was found.
                uidoc.ActiveView = view3d;
            }
        }
        /// <summary>
        /// 获取traydata高度
        /// </summary>
        /// <param name="m_UiApp"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetHeightElement(UIApplication m_UiApp, List<Curve> lstCurves, bool bl)
        {
            UIDocument uidoc = m_UiApp.ActiveUIDocument;
            Document doc = uidoc.Document;

            //获取链接进来的doc
            List<Document> docs = GetLinkDocs(doc);

            // CurveLoop.Append needs each curve to start where the last ended, so lstCurves must
            // be ordered end to end, as GetParkingCurves produces them.
            List<CurveLoop> curves = new List<CurveLoop>();
            CurveLoop loop = new CurveLoop();
            foreach (var c in lstCurves)
            {
                loop.Append(c);
            }
            curves.Add(loop);

            // This fallback is what the method returns when the extrusion fails or anything inside
            // the try block throws.
            var height = 1500.0;
            // A SubTransaction needs a Transaction already started by the caller; it is rolled
            // back on every path, so the regenerate leaves no change behind.
            using (SubTransaction sub = new SubTransaction(doc))
            {
                sub.Start();
                try
                {
                    // The extrusion height in feet is the elevation of the level found above the
                    // active view's level minus that level's own elevation; a view with no
                    // GenLevel throws, which the catch turns into the fallback.
                    var heightV = RevitToolsHelp.GetUpLevelByElevation(doc, doc.ActiveView.GenLevel.Elevation).Elevation
                        - doc.ActiveView.GenLevel.Elevation;
                    // The outline is extruded straight up along +Z from its own elevation, forming
                    // the probe solid used by IntersectsSolid.
                    Solid solid = GeometryCreationUtilities.CreateExtrusionGeometry(curves, XYZ.BasisZ, heightV);
                    if (null == solid)
                    {
                        sub.RollBack();
                        return height;
                    }
                    doc.Regenerate();
                    // The reference height is the Z of the first curve's start point converted to
                    // millimetres: a loop at 10 ft gives 3048.
                    var z = 0.0;
                    foreach (var c in curves[0])
                    {
                        z = c.GetEndPoint(0).Z;
                        z *= 304.8;
                        break;
                    }
                    height = IntersectsSolid(m_UiApp, doc, docs, solid, z);
                    sub.RollBack();
                }
                catch (Exception)
                {
                    sub.RollBack();
                }
            }

            // Rounding to two decimals applies to the fallback, the measured value and the
            // MaxValue or infinity cases alike.
            return Math.Round(height, 2);
        }
        /// <summary>
        /// 获取traydata高度
        /// </summary>
        /// <param name="m_UiApp"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetHeightElement(UIApplication m_UiApp, List<Curve> lstCurves)
        {
            UIDocument uidoc = m_UiApp.ActiveUIDocument;
            Document doc = uidoc.Document;

            //获取链接进来的doc
            List<Document> docs = GetLinkDocs(doc);

            List<CurveLoop> curves = new List<CurveLoop>();
            CurveLoop loop = new CurveLoop();
            foreach (var c in lstCurves)
            {
                loop.Append(c);
            }
            curves.Add(loop);

            var height = 1500.0;
            // Unlike the other overload, this one opens its own Transaction, so it must be called
            // with no transaction open; the rollback still discards everything done inside.
            using (Transaction sub = new Transaction(doc,"aa"))
            {
                sub.Start();
                try
                {

                    var heightV = RevitToolsHelp.GetUpLevelByElevation(doc, doc.ActiveView.GenLevel.Elevation).Elevation
                        - doc.ActiveView.GenLevel.Elevation;
                    Solid solid = GeometryCreationUtilities.CreateExtrusionGeometry(curves, XYZ.BasisZ, heightV);
                    if (null == solid)
                    {
                        sub.RollBack();
                        return height;
                    }
                    doc.Regenerate();
                    var z = 0.0;
                    foreach (var c in curves[0])
                    {
                        z = c.GetEndPoint(0).Z;
                        z *= 304.8;
                        break;
                    }
                    // Same measurement as the other overload; only the transaction kind differs.
                    height = IntersectsSolid(m_UiApp, doc, docs, solid, z);
                    sub.RollBack();
                }
                catch (Exception)
                {
                    sub.RollBack();
                }
            }

            return Math.Round(height, 2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Document> GetLinkDocs(Document doc)
        {
            var docs = new List<Document>();
            try
            {
                FilteredElementCollector collector = new FilteredElementCollector(doc);
                IList<RevitLinkInstance> revitLinks  = collector.OfClass(typeof(RevitLinkInstance))
                    .Cast<RevitLinkInstance>()
                    .ToList();

                foreach (RevitLinkInstance link in revitLinks)
                {
                    // GetLinkDocument returns null for a link that is not loaded; such nulls stay
                    // in the list and IntersectsSolid skips them.
                    docs.Add(link.GetLinkDocument());
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }

            return docs;
        }
        /// <summary>
        /// 查找与实体相交的元素
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="solid"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<Element> FindIntersectsElements(Document doc,Solid solid)
        {
            List<int> builtInCategories = new List<int>();

            FilteredElementCollector collector_ = new FilteredElementCollector(doc);
            // Every element of the document whose geometry meets the solid is collected, with no
            // category, class or instance-versus-type restriction.
            var filter = new ElementIntersectsSolidFilter(solid);
            var list = collector_.WherePasses(filter).ToElements();
            List<Element> ceilings = new List<Element>();
            foreach (var e in list)
            {
                ceilings.Add(e);
            }
            return ceilings;
        }

        /// <summary>
        /// 找相交最近板与bim模型红色包围框底的距离
        /// </summary>
        /// <param name="m_UiApp"></param>
        /// <param name="doc"></param>
        /// <param name="docs"></param>
        /// <param name="solid"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static double IntersectsSolid(UIApplication m_UiApp,Document doc,List<Document> docs, Solid solid,double height)
        {
            List<Element> lstElements = new List<Element>();
            double heightMin = 0.00001;

            List<Element> ceilings = new List<Element>();
            // Host elements come first, then the hits from each linked document are appended to
            // the same list.
            ceilings = FindIntersectsElements(doc, solid);

            foreach (Document doc_ in docs)
            {
                if (null == doc_) continue;
                List<Element> lstElementsTopList = new List<Element>();
                lstElementsTopList = FindIntersectsElements(doc_, solid);
                ceilings.AddRange(lstElementsTopList);
            }

            var h1West = double.MaxValue;
            // With nothing overlapping, the clearance is the full gap to the next level in
            // millimetres: levels at 0 and 12 ft give 3657.6.
            if (ceilings.Count == 0)
            {
                var topLevel = RevitToolsHelp.GetUpLevelByElevation(doc, doc.ActiveView.GenLevel.Elevation);
                return (topLevel.Elevation - doc.ActiveView.GenLevel.Elevation) * 304.8;
            }

            foreach (var floor in ceilings)
            {
                // Each element's lowest overlapping Z arrives in h, already in millimetres;
                // elements flagged with -1 have no solids and are skipped.
                var category = GetTopElement(m_UiApp, floor, solid, out var h);
                if ((int)category == -1)
                {
                    continue;
                }
                // k is the distance from the outline's own height to the element's lowest
                // overlapping point; with the outline at 3048 and a slab underside at 3657.6, k is
                // 609.6, and the smallest k over all elements wins.
                var k = h - height;
                if (h1West > k)
                {
                    h1West = k;
                }

            }

            // If every element was skipped, the result stays double.MaxValue.
            return h1West;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static BuiltInCategory GetTopElement(UIApplication m_UiApp, Element element, Solid ceilingSolid, out double z)
        {
            BuiltInCategory category = (BuiltInCategory)(-1);
            z = 0;

            // The category is taken from the element before geometry is read, so an element
            // without a category would throw here.
            category = (BuiltInCategory)element.Category.Id.IntegerValue;

            // Elements that yield no solids are flagged with -1 so IntersectsSolid leaves them
            // out; z is 0 in that case.
            if (!ElementTopZ(m_UiApp, element, ceilingSolid,out  z))
                return (BuiltInCategory)(-1);

            return category;
        }
        /// <summary>
        /// 获取元素实体
        /// </summary>
        /// <param name="m_UiApp"></param>
        /// <param name="element"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<Solid> GetElementSolids(UIApplication m_UiApp, Element element)
        {
            // Fine detail and non-visible objects are both requested, so hidden geometry also
            // takes part in the overlap test.
            Options option = m_UiApp.Application.Create.NewGeometryOptions();
            option.DetailLevel = ViewDetailLevel.Fine;
            option.IncludeNonVisibleObjects = true;

            GeometryElement geo = null;
            // Only an exact FamilyInstance takes this branch: its original geometry is read in the
            // family's frame, then moved into model coordinates with the instance transform.
            if (element.GetType() == typeof(FamilyInstance))
            {
                FamilyInstance fi = element as FamilyInstance;
                geo = fi.GetOriginalGeometry(option);
                geo = geo.GetTransformed(fi.GetTransform());

            }
            else
            {
                geo = element.get_Geometry(option);
            }
            List<Solid> lstSolid = new List<Solid>();
            if (null == geo)
            {
                return lstSolid;
            }
            var lstGeometryObjects = geo.GetEnumerator();
            while (lstGeometryObjects.MoveNext())
            {
                // Only top-level Solid objects are kept; nested geometry instances and other
                // object kinds are passed over, not expanded.
                if (lstGeometryObjects.Current.GetType() != typeof(Solid))
                {
                    continue;
                }
                Solid solid = lstGeometryObjects.Current as Solid;
                if (solid != null)
                {
                    // Solids under 0.0009 cubic feet are dropped: a volume of 0.0005 gives
                    // -0.0005, which is below -0.0001, so it is skipped, while 0.001 gives 0 and
                    // is kept.
                    if (solid.Volume - 0.001 < -0.0001) continue;
                    lstSolid.Add(solid);
                }
            }
            return lstSolid;
        }

        /// <summary>
        /// 获取package框高度
        /// </summary>
        /// <param name="m_UiApp"></param>
        /// <param name="element"></param>
        /// <param name="solid"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool ElementTopZ(UIApplication m_UiApp, Element element, Solid solid, out double height)
        {
            height = 0;
            List<Solid> lstSolids = new List<Solid>();
            lstSolids = GetElementSolids(m_UiApp, element);
            // False is returned only when the element yields no solids at all; an element whose
            // solids miss the probe still returns true.
            if (lstSolids.Count < 1) return false;
            double dHeight = double.MaxValue;
            try
            {
                foreach (Solid lstSolid in lstSolids)
                {
                    if (null == lstSolid) continue;
                    // Each element solid is intersected with the probe extrusion, so only the part
                    // of the element inside the outline's column is measured.
                    Solid interSolid = BooleanOperationsUtils.ExecuteBooleanOperation(solid, lstSolid,
                  BooleanOperationsType.Intersect);
                    if (null == interSolid) continue;
                    FaceArray face = interSolid.Faces;
                    foreach (Face f in face)//get vertices including all triangle_
                    {
                        if (null == f) continue;
                        // Every face of the overlap is triangulated and every vertex is scanned,
                        // so dHeight ends as the minimum Z of the overlapping region, that is, its
                        // underside.
                        Mesh m = f.Triangulate(0.5);//0.5->tolerance
                        for (int i = 0; i < m.NumTriangles; i++)
                        {
                            List<XYZ> triangleVertices = new List<XYZ>();
                            MeshTriangle t = m.get_Triangle(i);
                            for (var j = 0; j < 3; j++)
                            {
                                var vertici = t.get_Vertex(j);
                                if (vertici.Z < dHeight)
                                    dHeight = vertici.Z;
                            }
                        }
                    }
                }
                
            }
            catch (Exception ex)
            {
                // A failure in the boolean step or in triangulation ends the scan but keeps the
                // minimum found so far.
                var n = 0;
            }
            // The value is converted from feet to millimetres at one decimal; when no solid
            // overlapped, dHeight is still double.MaxValue, the product becomes positive infinity,
            // and that never lowers IntersectsSolid's minimum.
            height = Math.Round(dHeight * 304.8, 1);
            return true;
        }
        /// <summary>
        /// 在屏幕上绘制指定的文字
        /// </summary>
        /// <param name="doc">Document</param>
        /// <param name="point">图纸上的位置</param>
        /// <param name="Sign">文字标注</param>
        /// <returns>绘制的TextNote对象</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static TextNote DrawText(Document doc, XYZ point, string Sign)
        {
            // The helper places the note in the active view with X and Y as its direction vectors,
            // a size of 0.16 and left-top alignment; creating a note changes the document and
            // needs an open transaction.
            TextNote text = RevitVersionExtension.GetTextNode(doc, doc.ActiveView, point, new XYZ(1, 0, 0),
                new XYZ(0, 1, 0), 0.16, TextAlignFlags.TEF_ALIGN_LEFT | TextAlignFlags.TEF_ALIGN_TOP, Sign);
            return text;
        }
        /// <summary>
        /// 获取车位的左下，右下，右上，左上四个点的坐标
        /// </summary>
        /// <param name="parking">车位族实例Element元素</param>
        /// <returns> Curve车位矩形数据</returns>
        //#################################################################
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Curve> GetParkingCurves(FamilyInstance parking)
        {
            List<XYZ> points = GetParkingFourPoints(parking);
            List<Curve> listCurves = new List<Curve>();
            // Without exactly four corners, an empty list comes back, and the caller's curve loop
            // then has no curves.
            if (!(points.Count == 4))
            {
                return listCurves;
            }
            // The four lines run from point 0 to 1, 1 to 2, 2 to 3 and back from 3 to 0, giving
            // the closed, end-to-end order that GetHeightElement needs for its CurveLoop.
            Curve line1 = Line.CreateBound(points[0], points[1]);
            Curve line2 = Line.CreateBound(points[1], points[2]);
            Curve line3 = Line.CreateBound(points[2], points[3]);
            Curve line4 = Line.CreateBound(points[3], points[0]);
            listCurves.Add(line1);
            listCurves.Add(line2);
            listCurves.Add(line3);
            listCurves.Add(line4);
            return listCurves;
        }
        /// <summary>
        /// 获取车位的左下，右下，右上，左上四个点的坐标
        /// </summary>
        /// <param name="parking">车位族实例Element元素</param>
        /// <returns>车位左下，右下，右上，左上四个点的坐标集合</returns> 
        //#################################################################
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<XYZ> GetParkingFourPoints(FamilyInstance parking)
        {
            List<XYZ> points = new List<XYZ>();
            List<double> para = GetParaDouble(parking);
            try
            {
                // para[0] is the length value from GetParaDouble and is laid along Y here, while
                // para[1], the width value, is laid along X.
                double width = para[0];
                double length = para[1];

                // The rectangle is centred on the origin, and no instance location or rotation is
                // applied.
                XYZ oCoordinatePoint = new XYZ(0, 0, 0);
                XYZ pointLeftBottomP = oCoordinatePoint - XYZ.BasisX * length* 0.5;
                pointLeftBottomP = pointLeftBottomP + XYZ.BasisY * width *0.5;//左上角点

                XYZ pointRightTopP = pointLeftBottomP + XYZ.BasisX * length;//右上角点

                XYZ pointRightBottomP = pointRightTopP - XYZ.BasisY * width;//右下角点

                XYZ pointLeftBottomP2 = pointLeftBottomP - XYZ.BasisY * width;//左下角点
                // The points go top-left, bottom-left, bottom-right, top-right: with para [5, 2.5]
                // they are (-1.25, 2.5), (-1.25, -2.5), (1.25, -2.5) and (1.25, 2.5).
                points.Add(pointLeftBottomP);
                points.Add(pointLeftBottomP2);
                points.Add(pointRightBottomP);
                points.Add(pointRightTopP);
            }
            catch (Exception ex)
            {
                string str = ex.ToString();

            }
            return points;
        }
        /// <summary>
        /// 获取车位长宽
        /// </summary>
        /// <param name="drant"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<double> GetParaDouble(FamilyInstance drant)
        {
            string strChangDu = "长度";
            string strKuanDu = "宽度";
            List<double> strPara = new List<double>();
            double dKuan = 0;
            double dChang = 0;
            Parameter realHson = drant.GetParameter(strChangDu);
            Parameter realHDiameter_realH = drant.GetParameter(strKuanDu);
            // Instance parameters are searched first, each with a primary name and then a second
            // name; matching is by substring in getParameter.
            realHson = getParameter(drant.Parameters, strChangDu);
            if (realHson == null)
            {
                realHson = getParameter(drant.Parameters, "车位长度");
            }
            realHDiameter_realH = getParameter(drant.Parameters, strKuanDu);
            if (realHDiameter_realH == null)
            {
                realHDiameter_realH = getParameter(drant.Parameters, "车位宽度"); ;
            }
            // If either value is missing on the instance, both are read again from the type's
            // parameters, so the pair always comes from one source.
            if (null == realHson || null == realHDiameter_realH)
            {
                 var paramMissed  = drant.Symbol.Parameters;
                realHson = getParameter(paramMissed, strChangDu);
                if(realHson == null)
                {
                    realHson = getParameter(paramMissed, "车位长度");
                }
                realHDiameter_realH = getParameter(paramMissed, strKuanDu);
                if(realHDiameter_realH == null)
                {
                    realHDiameter_realH = getParameter(paramMissed, "车位宽度"); ;
                }
                if(realHson != null && realHDiameter_realH != null)
                {
                    dChang = realHson.AsDouble();
                    dKuan = realHDiameter_realH.AsDouble();
                }

                // A zero or missing value falls back to parsing the element name as length x width
                // in millimetres.
                if (dChang == 0 || dKuan == 0)
                {
                    var s = drant.Name;
                    if (s.Contains(@"x"))
                    {
                        try
                        {
                            // The name is split on a lowercase x and parsed with the current
                            // culture: "5300x2400" gives about 17.39 ft and 7.87 ft.
                            var strN = s.Split('x');
                            dChang = Double.Parse(strN[0]) / 304.8;
                            dKuan = Double.Parse(strN[1]) / 304.8;
                        }
                        catch
                        {
                            // Name parts that are not numbers reset both values to 0.
                            dKuan = 0;
                            dChang = 0;
                        }
                    }
                }
            }
            else
            {
                dChang = realHson.AsDouble();
                dKuan = realHDiameter_realH.AsDouble();
            }
            // The list always has two entries, length then width, in feet; both are 0 when no
            // source gave values.
            strPara.Add(dChang);
            strPara.Add(dKuan);
            return strPara;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Parameter getParameter(ParameterSet parameterSet, string parameterName)
        {
            Parameter param = null;
            // Every parameter is scanned and the last match in iteration order wins; because
            // Contains is used, a short name also matches any longer name that holds it.
            foreach (Parameter item in parameterSet)
            {
                if (item.Definition.Name.Contains(parameterName))
                {
                    param = item;
                }

            }
            return param;
        }

        /// <summary>
        /// 取得两个管件的夹角
        /// </summary>
        /// <param name="connector"></param>
        /// <param name="connectorOther"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetAngleTo(Connector connector, Connector connectorOther)
        {
            // A connector's BasisZ is the direction it faces; AngleTo returns radians from 0 to π,
            // so two connectors facing each other give π.
            var dirBasisZ = connector.CoordinateSystem.BasisZ;
            var dirBasisZOther = connectorOther.CoordinateSystem.BasisZ;

            return dirBasisZ.AngleTo(dirBasisZOther);
        }

        /// <summary>
        /// 导出当前视图为IFC
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ExportIFC(UIDocument uidoc, String name, String directory)
        {
            // Base quantities are exported, only elements visible in the active view are written,
            // and the file uses the IFC2x3 schema.
            IFCExportOptions exportOption = new IFCExportOptions
            {
                ExportBaseQuantities = true,
                FilterViewId = uidoc.ActiveView.Id,
                FileVersion = Autodesk.Revit.DB.IFCVersion.IFC2x3
            };
            exportOption.AddOption("ExportIFCCommonPropertySets", true.ToString());
            exportOption.AddOption("ExportInternalRevitPropertySets", true.ToString());

            // These AddOption entries are passed to the IFC exporter as name-value strings.
            exportOption.AddOption("TessellationLevelOfDetail", "5");
            exportOption.AddOption("ActivePhaseId", uidoc.ActiveView.Id.ToString());
            // The export writes a file with the given name under the given directory.
            uidoc.Document.Export(directory, name, exportOption);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetRevitVersion(string revitVersion)
        {
            // "2019" gives 2019, a null string gives 0, and text that is not a number throws
            // FormatException.
            return (Convert.ToInt32(revitVersion));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetVersionByRvtFile(string filePath)
        {
            // An out argument is always assigned by the callee, so the 2016 start value never
            // reaches the return.
            int version = 2016;
            RevitVersionExtension.GetRevitVersionByNotOpenFile(filePath, out version);
            return version;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<Connector> GetAllConnectors(MEPCurve mep)
        {
            IList<Connector> listConn = new List<Connector>();
            // Entries of the connector set that are not Connector objects are skipped.
            ConnectorSetIterator csi = mep.ConnectorManager.Connectors.ForwardIterator();
            while (csi.MoveNext())
            {
                Connector conn = csi.Current as Connector;
                if (null == conn)
                    continue;
                listConn.Add(conn);

            }
            return listConn;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<Connector> GetAllConnectors(FamilyInstance fInstance)
        {
            IList<Connector> listConn = new List<Connector>();
            MEPModel mepModel= fInstance.MEPModel;
            // The instance must have an MEP model with a connector manager, otherwise this line
            // throws NullReferenceException.
            ConnectorSetIterator csi = mepModel.ConnectorManager.Connectors.ForwardIterator();
            while (csi.MoveNext())
            {
                Connector conn = csi.Current as Connector;
                if (null == conn)
                    continue;
                listConn.Add(conn);

            }
            return listConn;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<Connector> GetAllRefsByConnector(Connector connector)
        {
            IList<Connector> listConn = new List<Connector>();
            // AllRefs holds the connectors this connector refers to, which gives the neighbours
            // across the joint.
            ConnectorSetIterator csi = connector.AllRefs.ForwardIterator();
            while (csi.MoveNext())
            {
                Connector conn = csi.Current as Connector;
                if (null == conn)
                    continue;
                listConn.Add(conn);

            }
            return listConn;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<Wall> GetWallsOfRoom(Document doc,Room room)
        {
            IList<Wall> wallList = new List<Wall>();
            // Default boundary options are used here, unlike GetElements, which measures at wall
            // centres.
            IList<IList<Autodesk.Revit.DB.BoundarySegment>> segsList = room.GetBoundarySegments(new SpatialElementBoundaryOptions());
            foreach(IList<Autodesk.Revit.DB.BoundarySegment> segList in segsList)
            {
                foreach(Autodesk.Revit.DB.BoundarySegment seg in segList)
                {
                    // Segment ids that do not resolve to a Wall in this document are skipped; a
                    // wall bordering the room along several segments is added once per segment, so
                    // the list can hold duplicates.
                    Wall wall = doc.GetElement(seg.ElementId) as Wall;
                    if(wall != null)
                    {
                        wallList.Add(wall);
                    }
                }
            }
            return wallList;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<Element> GetElements(Document doc,Room room)
        {
            SpatialElementBoundaryOptions options = new SpatialElementBoundaryOptions();
            // Measuring the boundary at wall centres makes the room solid reach into the bounding
            // walls, so they pass the intersection filter.
            options.SpatialElementBoundaryLocation = SpatialElementBoundaryLocation.Center;
            var calculator = new SpatialElementGeometryCalculator(doc, options);
            var calculationResult = calculator.CalculateSpatialElementGeometry(room);
            var solid = calculationResult?.GetGeometry();
            // Only element instances are collected, and the returned list holds every intersecting
            // element, walls and everything else alike.
            var elements = new FilteredElementCollector(doc)
                .WhereElementIsNotElementType()
                .WherePasses(new ElementIntersectsSolidFilter(solid))
                .ToList();
            IList<Wall> wallList = new List<Wall>();
            foreach (var element in elements)
            {
                Wall wall=element as Wall;
                if (wall != null)
                {
                    wallList.Add(wall);
                }
            }
            return elements;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<Material> GetAllMaterial(Document doc,Wall wall)
        {
            IList<Material> originalMaterials = new List<Material>();
            ICollection<ElementId> materials = wall.GetMaterialIds(true);
            WallType type = wall.WallType;
            // The wall type must have a compound structure; materials are gathered in layer order.
            CompoundStructure structure = type.GetCompoundStructure();
            IList<CompoundStructureLayer> layers = structure.GetLayers();
            foreach (CompoundStructureLayer layer in layers)
            {
                // A layer with no material resolves to null, so the list keeps one entry per
                // layer, nulls included.
                var material = doc.GetElement(layer.MaterialId) as Material;
                originalMaterials.Add(material);
            }
            return originalMaterials;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IDictionary<DuctShape, IList<double>> GetSizeDuctting(Document doc)
        {
            IDictionary<DuctShape, IList<double>> dict = new Dictionary<DuctShape,
            IList<double>>();

            // 使用 DuctSettings 获取管道尺寸设置
            //
            DuctSettings settings = DuctSettings.GetDuctSettings(doc);
            // This writes a document setting, so the call needs an open transaction.
            settings.FittingAnnotationSize = 10;

            // 使用 DuctSizeSettings获取按照管件的标注大小
            //
            DuctSizeSettings sizingSettings = DuctSizeSettings.GetDuctSizeSettings(doc);

            DuctSizeSettingIterator ductSizeIter = (DuctSizeSettingIterator)sizingSettings.GetDuctSizeSettingIterator();
            while (ductSizeIter.MoveNext())
            {
                KeyValuePair<DuctShape, DuctSizes> pair = ductSizeIter.Current;
                DuctShape shape = pair.Key;
                // Only round duct sizes are gathered, so the dictionary holds at most the Round
                // key.
                if (shape == DuctShape.Round)
                {
                    IList<double> sizeList = new List<double>();
                    DuctSizes sizelist = pair.Value;
                    DuctSizeIterator sizeIter = sizelist.GetDuctSizeIterator();
                    while (sizeIter.MoveNext())
                    {
                        Autodesk.Revit.DB.MEPSize size = sizeIter.Current;
                        // Nominal diameters are in internal feet.
                        sizeList.Add(size.NominalDiameter);
                    }
                    dict.Add(shape, sizeList);
                }
            }

            return dict;
        }

        /// <summary>
        ///创建开洞
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="selection"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CreateOpening(Document doc, Selection selection)
        {
            //选择楼板
            Reference selectedCeilingEle = selection.PickObject(ObjectType.Element, new CeilingAndFloorFilter(), "选择楼板");
            // The pick must be a CeilingAndFloor for the face search below to receive a non-null
            // argument.
            Element selectedCeiling = doc.GetElement(selectedCeilingEle);
            //找到楼板的上表面
            Face ceilingUpSurface = FindCeilingAndFloorFace(selectedCeiling as CeilingAndFloor);
            //找到暖通元素的主线
            Curve selectedElemntLocationCurve = FindElemntLocationCurve(doc);
            //求相交点
            XYZ intersectionPoint = CaculateIntersection(ceilingUpSurface, selectedElemntLocationCurve);
            CurveArray curveArray = new CurveArray();
            // Two half circles of radius Math.PI feet, centred on the crossing point in the XY
            // plane, span 0 to π and π to 2π and together close a full circle; the duct curve must
            // actually cross the face, or the centre is null.
            Arc arc1 = Arc.Create(intersectionPoint, Math.PI, 0, Math.PI, XYZ.BasisX, XYZ.BasisY);
            Arc arc2 = Arc.Create(intersectionPoint, Math.PI, Math.PI, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY);
            curveArray.Append(arc1);
            curveArray.Append(arc2);
            //开洞
            doc.Create.NewOpening(selectedCeiling, curveArray, true);

        }
        //#################################################################
        /// <summary>
        /// 计算线段与面的相交点
        /// </summary>
        /// <param name="face">面</param>
        /// <param name="curve">线</param>
        /// <returns>相交点</returns>
        //#################################################################
        [MethodImpl(MethodImplOptions.NoInlining)]
        public XYZ CaculateIntersection(Autodesk.Revit.DB.Face face, Curve curve)
        {
            XYZ result = null;
            IntersectionResultArray intersectionResultArray = new IntersectionResultArray(); //相交点数组没有初始化，返回参数不能使用，必须先初始化，才能作为返回参数输入
            SetComparisonResult setComparisonResult = face.Intersect(curve, out intersectionResultArray);
            // A disjoint result or an empty array yields null; otherwise only the first
            // intersection point is returned.
            if (SetComparisonResult.Disjoint != setComparisonResult)
            {
                if (!intersectionResultArray.IsEmpty)
                {
                    result = intersectionResultArray.get_Item(0).XYZPoint;
                }
            }
            return result;
        }
        //#################################################################
        /// <summary>
        /// 找出暖通管的主线
        /// </summary>
        /// <param name="doc">Document</param>
        /// <returns>暖通管主线</returns>
        //#################################################################
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Curve FindElemntLocationCurve(Document doc)
        {
            FilteredElementCollector MEPCurves = new FilteredElementCollector(doc);
            MEPCurves.OfClass(typeof(MEPCurve));
            ICollection<Element> heatingObjects = MEPCurves.ToElements();
            LocationCurve locationCurve = null;
            // The loop overwrites on every pass, so the curve comes from the last MEP curve the
            // collector yields; a document with none throws at the return.
            foreach (Element Eachduct in heatingObjects)
            {
                locationCurve = Eachduct.Location as LocationCurve;
            }
            return locationCurve.Curve;
        }
        //#################################################################
        /// <summary>
        /// 找出楼板的上表面
        /// </summary>
        /// <param name="ceilingAndFloor">楼板</param>
        /// <returns>楼板的上的面</returns>
        //#################################################################
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Face FindCeilingAndFloorFace(CeilingAndFloor ceilingAndFloor)
        {
            Options opt = new Options();
            // References are computed and fine detail is requested before the slab's geometry is
            // read.
            opt.ComputeReferences = true;
            opt.DetailLevel = ViewDetailLevel.Fine;
            GeometryElement geomElem = ceilingAndFloor.get_Geometry(opt);
            Face ceilingFace = null;
            // The break leaves only the face loop, so a later solid can overwrite the result; the
            // face returned is the first horizontal one of the last solid that has one, and since
            // -Z also matches, it may be the bottom face.
            foreach (GeometryObject geomObj in geomElem)
            {
                Solid geomSolid = geomObj as Solid;
                if (null != geomSolid)
                {
                    if (geomSolid.Faces.Size > 0)
                    {
                        foreach (Autodesk.Revit.DB.Face face in geomSolid.Faces)
                        {
                            PlanarFace geomPlanarFace = face as PlanarFace;
                            if (null != geomPlanarFace)
                            {
                                if (geomPlanarFace.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ) ||
                                   geomPlanarFace.FaceNormal.IsAlmostEqualTo(-XYZ.BasisZ))
                                {
                                    ceilingFace = face;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return ceilingFace;
        }
    }
}
