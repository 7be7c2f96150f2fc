/*
 * Creates and sizes Revit ducts, riser pipes and cable trays in a document. Type lookups go
 * through GetElementByClass and then GetSameNameElement, which falls back to the first element of
 * the class when no name matches. DrawDuctVer builds a duct by copying an existing one through
 * NewDuct, moving the copy onto a new line, then setting its size and its system type from
 * Get_DuctSystemType. CreateDuctStruct instead creates a new duct and sets its parameters by their
 * Chinese or English display names. Duct sizes are divided by 304.8 to turn millimetres into
 * Revit's internal feet, and every drawing method changes the document, which Revit allows only
 * inside an open transaction.
 */
using JalleNia.CloudFamily.RevitAPI2016;
using WELROREN.DataModel;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELROREN.Utils.ConnectHelp
{
    public class CreateMepCurve
    {
        /// <summary>
        /// Document used by the methods that take no document argument; GetElementByClass and
        /// CreateDuctStruct use the one passed to them.
        /// </summary>
        private Document m_doc;

        public CreateMepCurve(Document m_doc)
        {
            this.m_doc = m_doc;
        }
        //从document中获取所需类型的所有图元
        public List<Element> GetElementByClass(Type type, Document doc)
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            // Returns every element of that exact class, with nothing filtered by name or
            // category.
            return collector.OfClass(type).ToElements().ToList();
        }
        //中文转换英文
        public string GetDuctSystemTypeUS(string enumName)
        {
            string type = "";
            // Maps Chinese system names to MEPSystemClassification member names; any other text
            // passes through unchanged, so English names such as "SupplyAir" also work later in
            // Enum.Parse.
            switch (enumName)
            {
                case "风道送风": type = "SupplyAir"; break;
                case "风道回风": type = "ReturnAir"; break;
                case "风道排风": type = "ExhaustAir"; break;
                case "其他": type = "Other"; break;
                case "风道新风": type = "OtherAir"; break;

                default: type = enumName; break;
            }
            return type;
        }

        //获取风管系统类型
        public MechanicalSystemType Get_DuctSystemType(string ductSystemTypeName)
        {
            //获取document中所有风道
            ICollection<Element> collection = GetElementByClass(typeof(MechanicalSystemType), m_doc);
            //获取名称一致的风道
            MechanicalSystemType DuctSystemType = GetSameNameElement(collection, ductSystemTypeName) as MechanicalSystemType;
            //如果没有风管系统类型，就按名称创建风管系统类型
            if (DuctSystemType == null || DuctSystemType.Name != ductSystemTypeName)
            {
                // Reached when the collection is empty or holds no exact match, since
                // GetSameNameElement otherwise returns some other type; Enum.Parse ignores case
                // and throws if the mapped name is not a MEPSystemClassification member.
                MEPSystemClassification MEPtype = (MEPSystemClassification)Enum.Parse(typeof(MEPSystemClassification), GetDuctSystemTypeUS(ductSystemTypeName), true);
                MechanicalSystemType mechanicalSystemType = MechanicalSystemType.Create(m_doc, MEPtype, ductSystemTypeName);
                // The new type's flow direction parameter is set to the text "进".
                mechanicalSystemType.get_Parameter(BuiltInParameter.RBS_FLOW_DIRECTION_PARAM).Set("进");
                DuctSystemType = mechanicalSystemType;
            }
            return DuctSystemType;
        }
        //获取同名的类型
        public Element GetSameNameElement(ICollection<Element> collection, string name)
        {
            Element element = null;
            foreach (Element Element in collection)
            {
                if (Element != null)
                {
                    if (Element.Name == name)
                    {
                        element = Element;
                        break;
                    }
                }
            }
            // A caller gets a non-matching element instead of null whenever the class has any
            // element, so only an empty collection yields null; callers that need an exact match
            // must compare Name themselves.
            if (element == null && collection.Count > 0)
                return collection.First();
            else
                return element;
        }
        //绘制竖风道，高度为0时为圆形，否则为矩形
        public void DrawDuctVer(XYZ start, XYZ end, Autodesk.Revit.DB.Mechanical.Duct ductOld, FormDuct ductInfo)
        {
            //获取风道类型
            MechanicalSystemType DuctSystemType = Get_DuctSystemType(ductInfo.strDuctSystemType);
            Autodesk.Revit.DB.Mechanical.Duct duct = null;
            // NewDuct returns null when ductOld, start or end is null, and the sizing below is
            // then skipped.
            duct = NewDuct(ductOld, start, end);
            if (duct != null)
            {
                Parameter ductSizeParam = null;
                // A height of 0 marks a round duct, so only the diameter is set; e.g. 400 mm
                // becomes 400 / 304.8 ≈ 1.312 ft.
                if (ductInfo.nDuctHeight == 0)
                {
                    ductSizeParam = duct.GetParameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM);
                    ductSizeParam.Set(ductInfo.nDuctDimmerOrWidth / 304.8);
                }
                else
                {
                    Parameter ductWidthParam = duct.GetParameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM);
                    Parameter ductHeightParam = duct.GetParameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM);
                    ductWidthParam.Set(ductInfo.nDuctDimmerOrWidth / 304.8);
                    ductHeightParam.Set(ductInfo.nDuctHeight / 304.8);
                }
                Parameter ductSystemTypeparam = duct.GetParameter(BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM);
                // The system type is set after sizing, using the type looked up or created at the
                // top of the method.
                ductSystemTypeparam.Set(DuctSystemType.Id);
            }
        }
        //布新线
        public Autodesk.Revit.DB.Mechanical.Duct NewDuct(Autodesk.Revit.DB.Mechanical.Duct sourceDuct, XYZ startXYZ, XYZ endXYZ)
        {
            Autodesk.Revit.DB.Mechanical.Duct outDuct = null;
            if (sourceDuct == null || startXYZ == null || endXYZ == null)
            {
                return null;
            }
            Document doc = sourceDuct.Document;
            //复制已有ductId,返回复制完成的ductId
            ICollection<ElementId> copyDuctId = ElementTransformUtils.CopyElement(doc, sourceDuct.Id, new XYZ(0, 0, 0));
            foreach (ElementId id in copyDuctId)
            {
                outDuct = doc.GetElement(id) as Autodesk.Revit.DB.Mechanical.Duct;
            }
            // Regenerates so the copy is fully in the model before its location curve is replaced.
            doc.Regenerate();

            //新投影
            if (outDuct != null)
            {
                // The new path is the Line that LineExtend builds from the two points.
                LineExtend extend = new LineExtend(startXYZ, endXYZ);
                Line newLine = extend.Line;

                //设置构件的定位线
                MEPCurve newMepCurve = outDuct;
                LocationCurve lc = newMepCurve.Location as LocationCurve;
                // Replacing the location curve moves the copy onto the new path while it keeps the
                // source duct's type, size and other parameters.
                lc.Curve = newLine;


            }
            doc.Regenerate();
            // Moving by 0.001 ft on each axis and straight back leaves no net displacement, so the
            // duct stays on the line set above.
            ElementTransformUtils.MoveElement(doc, outDuct.Id, new XYZ(0.001, 0.001, 0.001));
            ElementTransformUtils.MoveElement(doc, outDuct.Id, -1 * new XYZ(0.001, 0.001, 0.001));

            return outDuct;
        }


        public Autodesk.Revit.DB.Mechanical.Duct CreateDuctStruct(Document doc, FormDuct cs, double offset)//cs是风管所具备的属性
        {
            // id1 holds the level, id2 the MEP system type and id3 the duct type.
            ElementId id1 = ElementId.InvalidElementId, id2 = ElementId.InvalidElementId, id3 = ElementId.InvalidElementId;
            ElementClassFilter levelFilter = new ElementClassFilter(typeof(Level));//创建收集器
            FilteredElementCollector levelcollector = new FilteredElementCollector(doc);
            levelcollector = levelcollector.WherePasses(levelFilter);
            // Uses the active view's level, or the first level in the document if the view has
            // none.
            id1 = doc.ActiveView.GenLevel != null ? doc.ActiveView.GenLevel.Id : levelcollector.FirstElementId();
            if (id1 == ElementId.InvalidElementId) throw (new Exception("no levels found"));
            ElementClassFilter systemtypeFilter = new ElementClassFilter(typeof(MEPSystemType));//创建收集器
            FilteredElementCollector systemtypecollector = new FilteredElementCollector(doc);
            systemtypecollector = systemtypecollector.WherePasses(systemtypeFilter);
            List<MEPSystemType> al = new List<MEPSystemType>();
            // Each system type name is compared by the text before its first space, so names
            // with a suffix compare equal to the plain name.
            foreach (MEPSystemType mst in systemtypecollector)
            {
                string s = mst.Name;
                //截取风管类型名称空格前的部分
                if (mst.Name.Contains(" "))
                {
                    s = mst.Name.Substring(0, mst.Name.IndexOf(' '));
                }

                if (s.Equals(cs.strDuctSystemType))
                {
                    id2 = mst.Id;
                    break;
                }
            }
            if (id2 == ElementId.InvalidElementId)
            {
                // With no match the first MEP system type is used; First throws when the document
                // has none.
                id2 = systemtypecollector.First().Id;
            }
            ElementClassFilter ductTypeFilter = new ElementClassFilter(typeof(DuctType));//创建收集器
            FilteredElementCollector ductTypeCollector = new FilteredElementCollector(doc);
            ductTypeCollector = ductTypeCollector.WherePasses(ductTypeFilter);
            // Duct types are matched by family name.
            foreach (DuctType dt in ductTypeCollector)
            {
                string s = dt.FamilyName;
                if (s.Equals(cs.strDuctType))
                {
                    id3 = dt.Id;
                    break;
                }
            }
            if (id3 == ElementId.InvalidElementId)
            {
                // With no matching family name, the first duct type in the document is used.
                id3 = ductTypeCollector.First().Id;
            }
            // The duct runs from the origin to 100 ft along X on level id1; only its parameters
            // are adjusted below.
            Autodesk.Revit.DB.Mechanical.Duct d = Autodesk.Revit.DB.Mechanical.Duct.Create(doc, id2, id3, id1, new XYZ(0, 0, 0), new XYZ(100, 0, 0));//创建风管

            // Parameters are matched by display name in Chinese or English, and read-only ones are
            // skipped; the AsDouble reads are overwritten right away.
            foreach (Parameter p in d.Parameters)
            {
                if ((p.Definition.Name == "直径" || p.Definition.Name == "Diameter") && !p.IsReadOnly)
                {
                    double i = p.AsDouble();
                    i = cs.nDuctDimmerOrWidth / 304.8;
                    p.Set(i);
                }
                if ((p.Definition.Name == "高度" || p.Definition.Name == "Height") && !p.IsReadOnly)
                {
                    double i = p.AsDouble();
                    i = cs.nDuctHeight / 304.8;
                    p.Set(i);
                }
                if ((p.Definition.Name == "宽度" || p.Definition.Name == "Width") && !p.IsReadOnly)
                {
                    double j = p.AsDouble();
                    j = cs.nDuctDimmerOrWidth / 304.8;
                    p.Set(j);
                }
                if ((p.Definition.Name == "底部高程" || p.Definition.Name == "升高或降低" || p.Definition.Name == "偏移量") && !p.IsReadOnly)
                {
                    double j = p.AsDouble();
                    // Sets 300 mm (≈ 0.984 ft) minus offset, so offset is taken in feet; e.g.
                    // offset 0.5 gives ≈ 0.484 ft.
                    j = 300 / 304.8 - offset;
                    p.Set(j);
                }
                if ((p.Definition.Name == "起点处风道附件"
                  || p.Definition.Name == "Upstream Fitting")
                  && !p.IsReadOnly)
                {
                    // Both fitting parameters on the duct's ends are set to 0.
                    p.Set(0);
                }
                if ((p.Definition.Name == "终点处风道附件"
                   || p.Definition.Name == "Downstream Fitting")
                   && !p.IsReadOnly)
                {
                    p.Set(0);
                }
            }
            // Makes the chosen duct type the document default for later duct creation.
            doc.SetDefaultElementTypeId(ElementTypeGroup.DuctType, id3);
            return d;
        }
        private PipeType GetExactPipeType(Document doc, string name)
        {
            ICollection<Element> collection = GetElementByClass(typeof(PipeType), doc);
            // The same first-element fallback applies, so a missing name still yields a pipe type
            // when any exists.
            return GetSameNameElement(collection, name) as PipeType;
        }
        private PipingSystemType GetExactPipeSystemType(Document doc, string name)
        {
            ICollection<Element> collection = GetElementByClass(typeof(PipingSystemType), doc);
            return GetSameNameElement(collection, name) as PipingSystemType;
        }
        public void DrawRiserPipe(XYZ start, XYZ end, FormPipe pipeInfo, string lable)
        {
            PipeType pTy = GetExactPipeType(m_doc, pipeInfo.strPipeType);
            PipingSystemType pSY = GetExactPipeSystemType(m_doc, pipeInfo.strPipeSystemType);
            // The level comes from the active view; GenLevel can be null for views not tied to a
            // level.
            Level l = m_doc.ActiveView.GenLevel;
            Autodesk.Revit.DB.Plumbing.Pipe pipe = RevitVersionExtension.CreatPipe(m_doc, pSY, pTy, l, start, end, pipeInfo.nPipeDimmer);
            // ALL_MODEL_MARK is the Mark parameter, so lable is written to Mark.
            Parameter commentsParam = pipe.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
            commentsParam.Set(lable);
            // A 0.00001 ft move and its reverse leave the pipe where it was created, before the
            // document regenerates.
            ElementTransformUtils.MoveElement(pipe.Document, pipe.Id, new XYZ(0.00001, 0.00001, 0.00001));
            ElementTransformUtils.MoveElement(pipe.Document, pipe.Id, -1 * new XYZ(0.00001, 0.00001, 0.00001));
            m_doc.Regenerate();
        }
        public void DrawRiserCableTray(XYZ start, XYZ end, FormCableTray cableInfo)
        {
            //获取电缆桥架类型
            ICollection<Element> collection = GetElementByClass(typeof(CableTrayType), m_doc);
            // Tray type is found by name with the first-element fallback; the cast yields null if
            // the first element is not a CableTrayType.
            CableTrayType CableTraySystemType = GetSameNameElement(collection, cableInfo.strCableTraySystemType) as CableTrayType;
            // The tray is placed on the active view's level.
            CableTray cableTray = CableTray.Create(m_doc, CableTraySystemType.Id, start, end, m_doc.ActiveView.GenLevel.Id);
            // Passing null as the target skips copying a start level.
            SetCableTray(cableInfo.strCableTraySystemType, cableInfo.nCableTrayWidth, cableInfo.nCableTrayHeight, cableTray, null);
            m_doc.Regenerate();
        }
        private void SetCableTray(string strCableTraySystemType, double CableTrayWidth, double CableTrayHeight, CableTray refCableTray, CableTray targetCableTray)
        {
            // The service type text is set to the same name used to look up the tray type.
            refCableTray.get_Parameter(BuiltInParameter.RBS_CTC_SERVICE_TYPE).Set(strCableTraySystemType);
            // Unlike duct sizes, width and height are set with no 304.8 division, so they must
            // already be in feet.
            refCableTray.get_Parameter(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM).Set(CableTrayWidth);
            refCableTray.get_Parameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM).Set(CableTrayHeight);
            if (targetCableTray != null)
            {
                // Copies the target tray's start level id onto this tray, aligning both on one
                // level.
                refCableTray.get_Parameter(BuiltInParameter.RBS_START_LEVEL_PARAM).Set(targetCableTray.GetParameter(BuiltInParameter.RBS_START_LEVEL_PARAM).AsElementId());
            }
        }
    }
}
