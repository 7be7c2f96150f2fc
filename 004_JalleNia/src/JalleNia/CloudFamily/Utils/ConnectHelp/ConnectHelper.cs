/*
 * Geometry and placement helpers for Revit MEP work: checking and flipping air terminal
 * orientation, finding connection points and text note sizes, building millimetre-spaced point
 * grids for terminals and sprinklers, placing family instances, and building AutoConnectParameter
 * or FanCoilParameter records by projecting elements onto a main duct or pipe. A connection run
 * typically calls InitHYElement or InitHYPipe, then OrderByDistanceOfEnd to set DistanceOfEnd and
 * IndexOfDuct or IndexOfPipe, OrderByOfVector to group by side, then PositionAssign and
 * IsElementAlign, which read those fields. The class has no fields, so state lives in the
 * arguments, the records they change and the document. Methods that create, move or rotate
 * elements need an open transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using JalleNia.CloudFamily.DataModel;
using JalleNia.CloudFamily.RevitAPI2016;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using FamilyInstanceCreationData = Autodesk.Revit.Creation.FamilyInstanceCreationData;

namespace JalleNia.CloudFamily.Utils.ConnectHelp
{
    /// <summary>
    /// Holds static orientation helpers and instance helpers for layout and connection; with no
    /// fields, an instance carries no state, and its methods depend only on their arguments and the
    /// document.
    /// </summary>
    public class ConnectHelper
    {
        #region 风管末端翻转前判断
        /// <summary>
        /// Compares the base connector's outward axis with the vertical direction toward the other
        /// connector: 0 when they agree, otherwise 1 if the axis points straight up, 2 if straight
        /// down and 3 for any other axis. Example: a base at Z 3 facing down with the other
        /// connector at Z 1 gives 0; the same base facing up gives 1.
        /// </summary>
        public static int CheckPositionBetweenElement(Connector connBase,Connector conn)
        {
            int ResultFlag = 0;

            // Only the Z coordinates survive, so VectorTwo is (0,0,1) or (0,0,-1) depending on
            // which connector is higher; any plan offset between the two connectors is ignored.
            XYZ vectorBase = new XYZ(0, 0, connBase.Origin.Z);
            XYZ vector = new XYZ(0, 0, conn.Origin.Z);
            XYZ VectorTwo = (vector - vectorBase).Normalize();
            
            // The default IsAlmostEqualTo tolerance applies, so a slightly tilted axis still
            // counts as facing the other connector.
            if (connBase.CoordinateSystem.BasisZ.Normalize().IsAlmostEqualTo(VectorTwo))
            {
                ResultFlag = 0;
            }
            else
            {
                // Reached when the base connector does not face the other one; the up, down and
                // sideways cases are told apart by comparing BasisZ with the world Z axis and its
                // negation.
                if (connBase.CoordinateSystem.BasisZ.IsAlmostEqualTo(new XYZ(0, 0, 1)))
                {
                    ResultFlag = 1;
                }
                else if (connBase.CoordinateSystem.BasisZ.IsAlmostEqualTo(new XYZ(0, 0, -1)))
                {
                    ResultFlag = 2;
                }
                else
                {
                    ResultFlag = 3;
                }
            }

            return ResultFlag;
        }
        /// <summary>
        /// 风口检测是否非法
        /// 0：非法
        /// 1：合法
        /// </summary>
        /// <param name="terminalConn"></param>
        /// <param name="ductConnector"></param>
        /// <returns></returns>
        public static int CheckTerminalLocation(Connector terminalConn,Connector ductConnector)
        {
            // The connector axis must be horizontal, with a Z component within 0.01 of zero; a
            // terminal whose connector faces up or down returns 0 without the duct being looked
            // at.
            XYZ basisZ = terminalConn.CoordinateSystem.BasisZ;
            if (Math.Abs(basisZ.Z - 0) < 0.01)
            {
                XYZ terminalPoint = terminalConn.Origin;
                //获取风管
                Duct duct = ductConnector.Owner as Duct;
                //将风管延伸
                PipeExtend<Duct> pipeExtend = new PipeExtend<Duct>(duct);
                //获取风管投影点
                XYZ projectPoint = pipeExtend.GetProject(terminalPoint);
                //计算方向
                XYZ vector = (terminalPoint - projectPoint).Normalize();
                // Passes when the connector axis matches, within 0.01, the unit vector from the
                // duct point returned by GetProject to the terminal origin, so the terminal faces
                // away from the duct. Example: duct point (0,0,3) and terminal (2,0,3) give
                // (1,0,0); BasisZ (1,0,0) returns 1 and (-1,0,0) returns 0.
                if (basisZ.IsAlmostEqualTo(vector, 0.01))
                {
                    return 1;
                }
            }

            return 0;
        }
        /// <summary>
        /// Turns the terminal's family instance half a turn about an axis through its insertion
        /// point and perpendicular to the connector axis, which reverses the connector direction
        /// while the instance stays in place. The connector's owner must be a point-based
        /// FamilyInstance, and the call must run inside an open transaction.
        /// </summary>
        public static void RotateTerminal(Connector terminalConn)
        {
            Document doc = terminalConn.Owner.Document;
            FamilyInstance fi = terminalConn.Owner as FamilyInstance;
            XYZ location = (fi.Location as LocationPoint).Point;

            XYZ facingOri = fi.FacingOrientation.Normalize();

            XYZ basisZ = terminalConn.CoordinateSystem.BasisZ;

            XYZ p2 = new XYZ();

            // When FacingOrientation is parallel or opposite to the connector axis their cross
            // product would be zero, so HandOrientation supplies the axis instead; either way p2
            // ends up perpendicular to BasisZ.
            if (facingOri.IsAlmostEqualTo(basisZ, 0.001) || facingOri.IsAlmostEqualTo(-basisZ, 0.001))
            {
                XYZ handOri = fi.HandOrientation.Normalize();
                p2 = handOri.CrossProduct(basisZ).Normalize();
            }
            else
            {
                p2 = facingOri.CrossProduct(basisZ).Normalize();
            }

            // The bound line only fixes a point and a direction for RotateElement; its unit length
            // places no limit on the rotation.
            Line axis = Line.CreateBound(location, location + p2);

            // Math.PI radians is a half turn, so the connector's BasisZ becomes its own negation.
            ElementTransformUtils.RotateElement(doc, fi.Id, axis, Math.PI);

            // Regenerating lets code that reads connector origins or orientations later in the
            // same transaction see the rotated geometry instead of the old values.
            doc.Regenerate();
        }
        #endregion

        #region 计算连接信息点位置

        /// <summary>
        /// 获得连接信息点坐落方向的坐标
        /// </summary>
        /// <param name="duct">映射管道</param>
        /// <param name="pickPoint">用户鼠标点选的点</param>
        /// <param name="connFace">管道面Face</param>
        /// <returns>管道连接点坐标</returns>
        public static XYZ GetConnPointOnDuct(Duct duct, XYZ pickPoint, PlanarFace connFace, int connType, ref XYZ faceVector)
        {
            XYZ xyz = null;
            PipeExtend<Duct> pipeExtend = new PipeExtend<Duct>(duct);
            double tol = 0.0001;
            // connType selects how the point is found: 11 uses the face origin, 22 and 33 project
            // the picked point onto the duct's location line, and any other value returns null and
            // leaves faceVector as the caller passed it.
            switch (connType)
            {
                case 11://I型
                    xyz = connFace.Origin;
                    XYZ start = pipeExtend.StartConnector.Origin;
                    XYZ end = pipeExtend.EndConnector.Origin;
                    // The connector positions are moved to the face origin's height so that the
                    // test below compares plan positions only.
                    start = new XYZ(start.X, start.Y, xyz.Z);
                    end = new XYZ(end.X, end.Y, xyz.Z);
                    // With a tolerance of 0.0001, the face counts as the start face only when its
                    // origin coincides with the start connector in plan; every other face,
                    // including one matching neither end, takes the end connector's axis.
                    if (xyz.IsAlmostEqualTo(start, tol))
                    {
                        faceVector = pipeExtend.StartConnector.Connector.CoordinateSystem.BasisZ;
                    }
                    else
                    {
                        faceVector = pipeExtend.EndConnector.Connector.CoordinateSystem.BasisZ;
                    }
                    break;
                case 22://L型
                case 33://T型
                    // Both L and T types build a LineExtend between the two ends of the duct's
                    // location curve and take its GetProject point for the picked point, while the
                    // direction comes from the face normal instead of a connector.
                    Curve curve = pipeExtend.GetLocationCurve();
                    LineExtend lineExtend = new LineExtend(curve.GetEndPoint(0), curve.GetEndPoint(1));
                    xyz = lineExtend.GetProject(pickPoint);
                    faceVector = connFace.FaceNormal;
                    break;
                default:
                    break;
            }
            return xyz;
        }
        #endregion

        #region 布置有向族实例
        /// <summary>
        /// 计算布置点的位置
        /// </summary>
        /// <param name="basePoint">风管线上的垂足点</param>
        /// <param name="vector">方向坐标系，根据方向正确选择坐标</param>
        /// <param name="distance">布置的距离</param>
        public static XYZ CalLayPoint(XYZ basePoint, XYZ vector, double distance)
        {
            XYZ laypoint = null;
            //布置点的位置
            //毫米单位距离转换为公制,distance为毫米单位
            distance = UnitConvert.CovertToAPI(distance, DisplayUnitType.DUT_MILLIMETERS);
            // distance now holds internal units, so the result is basePoint moved that far along
            // vector; vector is used as given, so a non-unit vector scales the offset by its
            // length. Example: 500 mm along (1,0,0) moves the point 500 mm in X.
            laypoint = basePoint.Add(distance * vector);
            return laypoint;
        }

        //创建TextNote
        public static TextNote CreatTextNote(Document doc, string textNoteStr, XYZ layPoint)
        {
            // GetTextNoteType may create a new TextNoteType when neither known style exists, so
            // this call, as well as the note creation, needs an open transaction.
            TextNote textNote = null;
            //获取TextNoteType
            TextNoteType textNoteType = GetTextNoteType(doc);
            textNote = RevitToolsHelp.HYCreatTextNote(doc, textNoteStr, layPoint, textNoteType);

            return textNote;
        }

        /// <summary>
        /// Measures a note holding tagText by creating it at the origin inside a SubTransaction and
        /// rolling it back, so the document ends unchanged; an enclosing transaction must already
        /// be open for the SubTransaction to start.
        /// </summary>
        public static void GetTagTextWidthAndHeight(string tagText, Document doc, ref double width, ref double height)
        {
            SubTransaction subTransaction = new SubTransaction(doc);
            try
            {
                subTransaction.Start();
                XYZ pt = new XYZ(0, 0, 0);
                TextNoteType textNoteType = GetTextNoteType(doc);
                TextNote textNote = RevitToolsHelp.HYCreatTextNote(doc, tagText, pt, textNoteType);
                doc.Regenerate();
                // Width is converted from feet to millimetres only, while height is also
                // multiplied by the active view's scale. Example: scale 100 and a Height of 0.01
                // give 0.01 × 100 × 304.8 = 304.8.
                double scale = doc.ActiveView.Scale * 304.8;
                width = RevitToolsHelp.GetTextNoteWidth(doc, textNote) * 304.8;
                height = textNote.Height * scale;
                // Rolling back discards the temporary note and any text type GetTextNoteType
                // created during the measurement.
                subTransaction.RollBack();
            }
            catch (Exception ex)
            {
                // The exception is swallowed after a still-started sub-transaction is rolled back,
                // so width and height keep whatever values they held before the failure and the
                // caller gets no signal.
                string message = ex.Message;
                if (subTransaction != null && subTransaction.GetStatus() == TransactionStatus.Started)
                    subTransaction.RollBack();
            }
        }

        /// <summary>
        /// 获取TextNote类型信息
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        private static TextNoteType GetTextNoteType(Document doc)
        {
            // Returns the first TextNoteType in collector order whose name matches either of the
            // two named styles; only when none matches is a new type made by duplicating the first
            // type and setting its font, size and display parameters.
            FilteredElementCollector textNoteTypeCollector = new FilteredElementCollector(doc);
            ICollection<Element> noteTypes = textNoteTypeCollector.OfClass(typeof(TextNoteType)).ToElements();
            foreach (Element element in noteTypes)
            {
                if (element.Name.Equals("2.0mm-宋体-红色线宽3"))
                {
                    return element as TextNoteType;
                }
                if (element.Name.Equals("2.0mm-宋体-黑色-线宽3"))
                {
                    return element as TextNoteType;
                }
            }
            string textNoteStyle = "2.0mm-宋体-红色线宽3";
            // First() throws when the document has no TextNoteType at all. Duplicating needs an
            // open transaction, and the new type takes the first style name, so later calls find
            // it in the loop instead of creating another.
            TextNoteType textNoteType = (noteTypes.First() as TextNoteType).Duplicate(textNoteStyle) as TextNoteType;
            textNoteType.get_Parameter(BuiltInParameter.TEXT_FONT).Set("宋体");
            // Sizes are in the API's internal units, and on/off parameters such as background, box
            // visibility, border and bold are set through their integer values.
            textNoteType.get_Parameter(BuiltInParameter.TEXT_SIZE).Set(0.00984251968503937);
            textNoteType.get_Parameter(BuiltInParameter.LEADER_OFFSET_SHEET).Set(0);
            textNoteType.get_Parameter(BuiltInParameter.TEXT_BACKGROUND).Set(0);
            textNoteType.get_Parameter(BuiltInParameter.LINE_COLOR).Set(0);
            textNoteType.get_Parameter(BuiltInParameter.TEXT_BOX_VISIBILITY).Set(0);
            textNoteType.get_Parameter(BuiltInParameter.TEXT_WIDTH_SCALE).Set(0.7);
            textNoteType.get_Parameter(BuiltInParameter.TEXT_SHOW_PROPERTIES_BORDER).Set(0);
            textNoteType.get_Parameter(BuiltInParameter.TEXT_STYLE_BOLD).Set(1);

            return textNoteType;
        }
        #endregion

        #region 风口/风管长宽判断
        /// <summary>
        /// 检查偏移量是否合法：通过对距离的判断，不合法返回false，合法返回true
        /// </summary>
        /// <param name="xyzs"></param>
        /// <param name="offSet"></param>
        /// <param name="angle"></param>
        /// <returns></returns>
        public static bool CheckOffSet(IList<XYZ> xyzs, double offSet, double angle)
        {
            // Returns false for a null list or fewer than two points; otherwise only the first two
            // points matter, and the check fails when twice |offSet / tan(angle)| reaches their
            // distance. Example: offSet 1 and angle π/4 give 1, so points 2 apart fail and points
            // 3 apart pass.
            bool result = true;
            if (xyzs == null || xyzs.Count < 2)
                return false;
            // angle is in radians, as Math.Tan expects; any tangent below 0.0001, including every
            // negative one, counts as zero, which makes the run zero so only coincident points
            // fail.
            double tan = Math.Tan(angle);
            if (tan < 0.0001)
                tan = 0;
            double sin = 0;
            if (0 != tan)
            {
                sin = Math.Abs(offSet / tan);
            }

            if (Math.Abs(sin) < 0.0001)
                sin = 0;

            if ((sin * 2) >= xyzs[0].DistanceTo(xyzs[1]))
            {
                result = false;
            }
            return result;
        }
        #endregion
        #region 风口布置

        /// <summary>
        /// 给定一个正南方向和坐落点布置族实例
        /// </summary>
        /// <param name="dataList">布置的参数对象</param>
        /// <param name="doc"></param>
        public ElementSet LayFamilyInstance(List<FamilyInstanceCreationData> dataList, Document doc)
        {
            // Batch creation goes through RevitToolsHelp.HYNewFamilyInstances; the overloads that
            // build FamilyInstanceCreationData lists funnel into this one.
            ElementSet set = RevitToolsHelp.HYNewFamilyInstances(doc, dataList);
            return set;
        }

        /// <summary>
        /// 布置有向族实例
        /// </summary>
        /// <param name="xyzList">布置点的XYZ坐标</param>
        /// <param name="familySymbol">布置的族</param>
        /// <param name="structuralType">类型None</param>
        /// <param name="doc"></param>
        public ElementSet LayFamilyInstance(List<XYZ> xyzList, FamilySymbol familySymbol, StructuralType structuralType, Document doc)
        {
            // Places instances one at a time with NewFamilyInstance, taking for each point the
            // level that RevitToolsHelp.GetLevelClose returns for the active view's GenLevel, and
            // collects the non-null results.
            List<FamilyInstanceCreationData> dataList = new List<FamilyInstanceCreationData>();
            ElementSet set = new ElementSet();
            foreach (XYZ xyz in xyzList)
            {
                // A family symbol has to be active before instances of it are placed; Activate
                // runs only while IsActive is false, so later passes through the loop cost just
                // the check.
                if (!familySymbol.IsActive)
                {
                    familySymbol.Activate();
                }
                Level level = RevitToolsHelp.GetLevelClose(doc.ActiveView.GenLevel, xyz, doc);
                FamilyInstance fi = doc.Create.NewFamilyInstance(xyz, familySymbol, level, StructuralType.NonStructural);
                if (fi != null)
                {
                    set.Insert(fi);
                }
            }
            if (set != null || set.Size > 0)
                return set;
            else
                return null;
        }

        /// <summary>
        /// 布置有向族实例
        /// </summary>
        /// <param name="xyzList">布置点的XYZ坐标</param>
        /// <param name="familySymbol">布置的族</param>
        /// <param name="level">布置标高</param>
        /// <param name="structuralType">类型None</param>
        /// <param name="doc"></param>
        public ElementSet LayFamilyInstance(List<XYZ> xyzList, FamilySymbol familySymbol, Level level, StructuralType structuralType, Document doc)
        {
            // Null points are skipped and the rest go as one batch to the dataList overload with
            // the given level and structural type; an empty or all-null list returns null without
            // touching the document.
            List<FamilyInstanceCreationData> dataList = new List<FamilyInstanceCreationData>();
            foreach (XYZ xyz in xyzList)
            {
                if (xyz != null)
                {
                    FamilyInstanceCreationData data = new FamilyInstanceCreationData(xyz, familySymbol, level, structuralType);
                    if (data != null)
                    {
                        dataList.Add(data);
                    }
                }
            }
            if (dataList.Count > 0)
            {
                return LayFamilyInstance(dataList, doc);
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// 布置有向族实例
        /// </summary>
        /// <param name="dic">布置族实例与族类型的对应字典</param>
        /// <param name="level">布置标高</param>
        /// <param name="structuralType">类型None</param>
        /// <param name="doc"></param>
        public ElementSet LayFamilyInstance(Dictionary<XYZ, FamilySymbol> dic, Level level, StructuralType structuralType, Document doc)
        {
            // Each key point is paired with its own symbol, so one call can place several types;
            // an empty dictionary returns null without creating anything.
            List<FamilyInstanceCreationData> dataList = new List<FamilyInstanceCreationData>();
            foreach (KeyValuePair<XYZ, FamilySymbol> kvp in dic)
            {
                FamilyInstanceCreationData data = new FamilyInstanceCreationData(kvp.Key, kvp.Value, level, structuralType);
                if (data != null)
                {
                    dataList.Add(data);
                }
            }
            if (dataList.Count > 0)
            {
                return LayFamilyInstance(dataList, doc);
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// 沿着平面布置族实例
        /// </summary>
        /// <param name="xyzList">坐落点坐标集合</param>
        /// <param name="face">坐落面</param>
        /// <param name="familySymbol">族类型</param>
        /// <param name="doc"></param>
        public ElementSet LayFamilyInstance(List<XYZ> xyzList, Autodesk.Revit.DB.Reference face, FamilySymbol familySymbol, Document doc)
        {
            // Places a face-hosted instance at each point on the referenced face with (1,0,0) as
            // reference direction, so all instances share the same in-face orientation; the
            // returned set may be empty but is never null.
            ElementSet set = new ElementSet();
            List<FamilyInstanceCreationData> dataList = new List<FamilyInstanceCreationData>();
            XYZ vector = new XYZ(1, 0, 0);
            foreach (XYZ item in xyzList)
            {
                if (!familySymbol.IsActive)
                {
                    familySymbol.Activate();
                }
                FamilyInstance fi = doc.Create.NewFamilyInstance(face, item, vector, familySymbol) as FamilyInstance;
                if (fi != null)
                {
                    set.Insert(fi);
                }
            }
            return set;
        }
        /// <summary>
        /// 沿着平面布置族实例（根据面法向量确定族实例方向））
        /// </summary>
        /// <param name="xyz">坐落点坐标</param>
        /// <param name="face">坐落面</param>
        /// <param name="familySymbol">族类型</param>
        /// <param name="doc"></param>
        public ElementSet LayFamilyInstance(XYZ xyz, Autodesk.Revit.DB.Reference face, FamilySymbol familySymbol, Document doc)
        {
            // Single-point form of the face-hosted placement: same reference direction (1,0,0),
            // symbol activated first, and an empty set when creation returns null.
            ElementSet set = new ElementSet();
            XYZ vector = new XYZ(1, 0, 0);
            if (!familySymbol.IsActive)
            {
                familySymbol.Activate();
            }
            Element elem = doc.Create.NewFamilyInstance(face, xyz, vector, familySymbol) as Element;
            if (elem != null)
            {
                set.Insert(elem);
            }
            return set;
        }

        /// <summary>
        /// 均匀长方形布置风口点位置
        /// </summary>
        /// <param name="min">最小点</param>
        /// <param name="max">最大点</param>
        /// <param name="rowDistance">长边风口间距</param>
        /// <param name="colDistance">短边风口间距</param>
        /// <param name="offSet">标高</param>
        public List<XYZ> CalculateLayFamilyInstanceXYZ(XYZ min, XYZ max, double rowDistance, double colDistance, double offSet)
        {
            // rowDistance and colDistance arrive in millimetres; dividing by 1000 before
            // UnitConvert.LengthToStd gives spacings in the same units as min and max. Rows step
            // along Y by rowDistance and columns along X by colDistance.
            double ViewSover = offSet;
            List<XYZ> xyzList = new List<XYZ>();
            if (min == null || max == null || rowDistance <= 0 || colDistance <= 0)
                throw new Exception("参数不符合要求，请检查！");
            //两侧的边距
            double rowDistanceSide = 0;
            double colDistanceSide = 0;
            //行列间距
            double xdist = UnitConvert.LengthToStd(rowDistance / 1000);
            double ydist = UnitConvert.LengthToStd(colDistance / 1000);
            // Throws when the X extent is below one column spacing or the Y extent is below one
            // row spacing.
            if (Math.Abs(max.X - min.X) < ydist || Math.Abs(max.Y - min.Y) < xdist)
                throw new Exception("风口布置区域过小，请调整风口坐落区域重新布置！");
            double vDist = 0;
            double hDist = 0;
            int rowCount = 0;
            int colCount = 0;
            //计算长宽
            vDist = max.X - min.X;
            hDist = max.Y - min.Y;
            //计算行列个数
            rowCount = (int)Math.Ceiling(Math.Abs(hDist / xdist));
            colCount = (int)Math.Ceiling(Math.Abs(vDist / ydist));
            //计算左右边距、上下边距
            colDistanceSide = (vDist - (colCount - 1) * ydist) / 2.0;
            rowDistanceSide = (hDist - (rowCount - 1) * xdist) / 2.0;
            double x = min.X;
            double y = min.Y;
            // Z is the offSet argument itself, not min.Z or max.Z, so the caller sets the
            // elevation of every point.
            double z = ViewSover;
            for (int i = 0; i < rowCount; i++)
            {
                // The i == 0 branch gives the same value as the general formula at i = 0; points
                // are emitted row by row, and within a row by column, in order of growing offset
                // from min.
                if (i == 0)
                {
                    y = min.Y + rowDistanceSide;
                }
                else
                {
                    y = min.Y + xdist * i + rowDistanceSide;
                }
                for (int j = 0; j < colCount; j++)
                {
                    if (j == 0)
                    {
                        x = min.X + colDistanceSide;
                    }
                    else
                    {
                        x = min.X + ydist * j + colDistanceSide;
                    }
                    xyzList.Add(new XYZ(x, y, z));
                }
            }
            return xyzList;
        }

        /// <summary>
        /// 均匀长方形布置风口点位置（错位布置）
        /// </summary>
        /// <param name="offSet"></param>
        /// <returns></returns>
        public List<XYZ> CalculateLayFamilyInstanceForLingXingXYZ(XYZ min, XYZ max, int rowCount, int colCount, double ratio, double offSet, int N)
        {
            // Staggered layout; invalid input returns an empty list instead of throwing. Along X
            // the spacing is vDist/(colCount−1+ratio) and rowDist is ratio times that spacing;
            // even rows start at rowDist/4 and odd rows at 3·rowDist/4, so odd rows shift by half
            // of rowDist.
            double ViewSover = offSet;
            List<XYZ> xyzList = new List<XYZ>();
            if (min == null || max == null || rowCount < 1 || colCount < 1 || ratio < 0)
            {
                return xyzList;
            }
            double colDist = 0;
            double rowDist = 0;
            double colSpace = 0;
            double rowSpace = 0;
            double vDist = 0;
            double hDist = 0;
            //计算长宽
            vDist = max.X - min.X;
            hDist = max.Y - min.Y;
            // A single column has no spacing, and its offset becomes vDist × ratio before the
            // quarter shifts below are applied.
            if (colCount == 1)
            {
                rowDist = vDist * ratio;
                colSpace = 0;
            }
            else
            {
                //计算间距
                rowDist = vDist * ratio / (colCount - 1 + ratio);
                // Example: vDist 10, colCount 3 and ratio 1 give spacing and rowDist of 3.333;
                // even rows sit at 0.833, 4.167, 7.5 and odd rows at 2.5, 5.833, 9.167, all inside
                // the extent of 10.
                colSpace = vDist / (colCount - 1 + ratio);
                //对齐距离到N的整数倍
                if (N > 0)
                {
                    // N is an increment in millimetres and N/304.8 turns it into feet, so the X
                    // spacing is floored to a whole multiple of N mm and rowDist absorbs the whole
                    // remainder. Example: a spacing of 1016 mm with N 100 becomes 1000 mm, and
                    // rowDist becomes vDist minus two such spacings.
                    double n = N / 304.8;
                    double mod = colSpace % n;
                    colSpace = colSpace - mod;
                    rowDist = vDist - (colCount - 1) * colSpace;
                }
            }
            if (rowCount == 1)
            {
                colDist = hDist * ratio;
                rowSpace = 0;
            }
            else
            {
                //计算间距
                colDist = hDist * ratio / (rowCount - 1 + 2 * ratio);
                rowSpace = hDist / (rowCount - 1 + 2 * ratio);
                //对齐距离到N的整数倍
                if (N > 0)
                {
                    double n = N / 304.8;
                    double mod = rowSpace % n;
                    rowSpace = rowSpace - mod;
                    colDist = (hDist - (rowCount - 1) * rowSpace) / 2.0;
                }
            }
            double x = min.X;
            double y = min.Y;
            double z = ViewSover;
            for (int i = 0; i < rowCount; i++)
            {
                if (i == 0)
                {
                    y = min.Y + colDist;
                }
                else
                {
                    y = min.Y + rowSpace * i + colDist;
                }
                for (int j = 0; j < colCount; j++)
                {
                    // i == 0 is already covered by i % 2 == 0, so the test simply selects even
                    // rows.
                    if (i == 0 || i % 2 == 0)
                    {
                        x = min.X + colSpace * j + rowDist / 4;
                    }
                    else
                    {
                        x = min.X + colSpace * j + rowDist * 3 / 4;
                    }
                    xyzList.Add(new XYZ(x, y, z));
                }
            }
            return xyzList;
        }
        /// <summary>
        /// 根据个数均匀长方形布置风口点位置（间距对齐）
        /// </summary>
        /// <param name="offSet"></param>
        /// <returns></returns>
        public List<XYZ> CalculateLayFamilyInstanceXYZ(XYZ min, XYZ max, int rowCount, int colCount, double ratio, double offSet, int N)
        {
            // Throws on invalid input. On each axis the spacing is extent/(count−1+2·ratio) and
            // the margin on both sides is ratio times the spacing. Example: vDist 10, colCount 3,
            // ratio 0.5 give spacing 3.333 and margin 1.667, so X offsets 1.667, 5, 8.333. rowDist
            // holds the X margin and colDist the Y margin.
            double ViewSover = offSet;
            List<XYZ> xyzList = new List<XYZ>();
            if (min == null || max == null || rowCount < 1 || colCount < 1 || ratio < 0)
            {
                throw new Exception("参数不符合要求，请检查！");
            }
            //两侧的边距
            double colDist = 0;
            double rowDist = 0;
            double colSpace = 0;
            double rowSpace = 0;
            double vDist = 0;
            double hDist = 0;
            //计算长宽
            vDist = max.X - min.X;
            hDist = max.Y - min.Y;

            if (colCount == 1)
            {
                // With one column the point sits vDist × ratio from min, so ratio 0.5 centres it.
                rowDist = vDist * ratio;
                colSpace = 0;
            }
            else
            {
                //计算间距
                rowDist = vDist * ratio / (colCount - 1 + 2 * ratio);
                colSpace = vDist / (colCount - 1 + 2 * ratio);
                //对齐距离到N的整数倍
                if (N > 0)
                {
                    // After the spacing is floored to a multiple of N millimetres, the margins are
                    // recomputed as half of what the shortened grid leaves, which keeps the grid
                    // centred.
                    double n = N / 304.8;
                    double mod = colSpace % n;
                    colSpace = colSpace - mod;
                    rowDist = (vDist - (colCount - 1) * colSpace) / 2.0;
                }
            }
            if (rowCount == 1)
            {
                colDist = hDist * ratio;
                rowSpace = 0;
            }
            else
            {
                //计算间距
                colDist = hDist * ratio / (rowCount - 1 + 2 * ratio);
                rowSpace = hDist / (rowCount - 1 + 2 * ratio);
                //对齐距离到N的整数倍
                if (N > 0)
                {
                    double n = N / 304.8;
                    double mod = rowSpace % n;
                    rowSpace = rowSpace - mod;
                    colDist = (hDist - (rowCount - 1) * rowSpace) / 2.0;
                }
            }
            double x = min.X;
            double y = min.Y;
            double z = ViewSover;
            for (int i = 0; i < rowCount; i++)
            {
                if (i == 0)
                {
                    y = min.Y + colDist;
                }
                else
                {
                    y = min.Y + rowSpace * i + colDist;
                }
                for (int j = 0; j < colCount; j++)
                {
                    if (j == 0)
                    {
                        x = min.X + rowDist;
                    }
                    else
                    {
                        x = min.X + colSpace * j + rowDist;
                    }
                    xyzList.Add(new XYZ(x, y, z));
                }
            }
            return xyzList;
        }

        /// <summary>
        /// 根据个数均匀长方形布置风口点位置
        /// </summary>
        /// <param name="min">最小点</param>
        /// <param name="max">最大点</param>
        /// <param name="rowCount">长边风口的个数</param>
        /// <param name="colCount">短边风口的个数</param>
        /// <param name="offSet">标高</param>
        public List<XYZ> CalculateLayFamilyInstanceXYZ(XYZ min, XYZ max, int rowCount, int colCount, double ratio, double offSet)
        {
            // Same symmetric layout without spacing alignment. With ratio 0, as the margin-based
            // overload passes, the margins vanish and the outer points lie on min and max.
            // Example: vDist 9, colCount 4, ratio 0 give X offsets 0, 3, 6, 9; one column with
            // ratio 0 sits on min.X.
            double ViewSover = offSet;
            List<XYZ> xyzList = new List<XYZ>();
            if (min == null || max == null || rowCount < 1 || colCount < 1 || ratio < 0)
            {
                throw new Exception("参数不符合要求，请检查！");
            }
            //两侧的边距
            double colDist = 0;
            double rowDist = 0;
            double colSpace = 0;
            double rowSpace = 0;
            double vDist = 0;
            double hDist = 0;
            //计算长宽
            vDist = max.X - min.X;
            hDist = max.Y - min.Y;

            if (colCount == 1)
            {
                rowDist = vDist * ratio;
                colSpace = 0;
            }
            else
            {
                //计算间距
                rowDist = vDist * ratio / (colCount - 1 + 2 * ratio);
                colSpace = vDist / (colCount - 1 + 2 * ratio);
            }
            if (rowCount == 1)
            {
                colDist = hDist * ratio;
                rowSpace = 0;
            }
            else
            {
                //计算间距
                colDist = hDist * ratio / (rowCount - 1 + 2 * ratio);
                rowSpace = hDist / (rowCount - 1 + 2 * ratio);
            }
            double x = min.X;
            double y = min.Y;
            double z = ViewSover;
            for (int i = 0; i < rowCount; i++)
            {
                if (i == 0)
                {
                    y = min.Y + colDist;
                }
                else
                {
                    y = min.Y + rowSpace * i + colDist;
                }
                for (int j = 0; j < colCount; j++)
                {
                    if (j == 0)
                    {
                        x = min.X + rowDist;
                    }
                    else
                    {
                        x = min.X + colSpace * j + rowDist;
                    }
                    xyzList.Add(new XYZ(x, y, z));
                }
            }
            return xyzList;
        }

        /// <summary>
        /// 根据个数均匀长方形布置风口点位置（夹角布置）
        /// </summary>
        /// <param name="pt1"></param>
        /// <param name="pt2"></param>
        /// <param name="rowCount"></param>
        /// <param name="colCount"></param>
        /// <param name="ratio"></param>
        /// <param name="offSet"></param>
        /// <returns></returns>
        public List<XYZ> CalculateLayFamilyInstanceXYZ(XYZ pt1, XYZ pt2, XYZ pt3, int rowCount, int colCount, double ratio, double offSet)
        {
            // Grid inside the strip bounded by the edge pt1→pt2 and the line through pt3 parallel
            // to it; colCount points run along the edge and rowCount rows step across toward pt3,
            // with the same ratio-based margins as the rectangular overloads. pt1 and pt2 must
            // differ in plan for the perpendicular to exist, and each point gets Z = offSet.
            List<XYZ> xyzList = new List<XYZ>();
            if (pt1 == null || pt2 == null || pt3 == null || rowCount < 1 || colCount < 1 || ratio < 0)
            {
                throw new Exception("参数不符合要求，请检查！");
            }
            //两侧的边距
            double colDist = 0;
            double rowDist = 0;
            double colSpace = 0;
            double rowSpace = 0;
            double vDist = 0;
            double hDist = 0;

            XYZ vector = (pt2 - pt1).Normalize();
            XYZ basisZ = new XYZ(0, 0, 1);
            // Crossing world Z with the edge direction gives the horizontal perpendicular along
            // which rows step.
            XYZ vector2 = basisZ.CrossProduct(vector).Normalize();
            //将点3延长
            LineExtend le = new LineExtend(pt3, pt3 + 100 * vector);
            le.MakeUnBound();
            pt3 = le.GetProject(pt2);
            //计算长宽
            vDist = pt1.DistanceTo(pt2);
            hDist = pt3.DistanceTo(pt2);

            XYZ story = pt2 + vector2 * hDist;
            // If the perpendicular points more than 90° away from pt3 it is reversed, so rows
            // advance toward the pt3 side of the edge.
            if ((story - pt2).AngleTo(pt3 - pt2) > Math.PI / 2)
            {
                vector2 = -vector2;
            }
            pt3 = pt2 + hDist * vector2;

            if (colCount == 1)
            {
                colDist = vDist * ratio;
                colSpace = 0;
            }
            else
            {
                //计算间距
                colDist = vDist * ratio / (colCount - 1 + 2 * ratio);
                colSpace = vDist / (colCount - 1 + 2 * ratio);
            }
            if (rowCount == 1)
            {
                rowDist = hDist * ratio;
                rowSpace = 0;
            }
            else
            {
                //计算间距
                rowDist = hDist * ratio / (rowCount - 1 + 2 * ratio);
                rowSpace = hDist / (rowCount - 1 + 2 * ratio);
            }
            XYZ temp = null;
            for (int i = 0; i < rowCount; i++)
            {
                if (i == 0)
                {
                    temp = pt1 + rowDist * vector2;
                }
                else
                {
                    temp = pt1 + (rowSpace * i + rowDist) * vector2;
                }
                for (int j = 0; j < colCount; j++)
                {
                    XYZ xyz = null;
                    if (j == 0)
                    {
                        xyz = temp + colDist * vector;
                    }
                    else
                    {
                        xyz = temp + (colSpace * j + colDist) * vector;
                    }

                    xyzList.Add(new XYZ(xyz.X, xyz.Y, offSet));
                }
            }
            return xyzList;
        }

        /// <summary>
        /// 根据间距均匀长方形布置风口点位置（夹角布置）
        /// </summary>
        /// <param name="pt1"></param>
        /// <param name="pt2"></param>
        /// <param name="offSet"></param>
        /// <returns></returns>
        public List<XYZ> CalculateLayFamilyInstanceXYZ(XYZ pt1, XYZ pt2, XYZ pt3, double colDistance, double rowDistance, double rowDistanceSide, double colDistanceSide, double offSet)
        {
            // Spacing-driven form of the strip grid; distances come in millimetres and are
            // converted as in the rectangular overloads. Rows step along the edge pt1→pt2 by
            // rowDistance from rowDistanceSide, columns step across toward pt3 by colDistance from
            // colDistanceSide, and null is returned when either count is below one.
            double ViewSover = offSet;
            List<XYZ> xyzList = new List<XYZ>();
            if (pt1 == null || pt2 == null || pt3 == null || rowDistance <= 0 || colDistance <= 0)
                throw new Exception("参数不符合要求，请检查！");
            //行列间距
            double xdist = UnitConvert.LengthToStd(rowDistance / 1000);
            double ydist = UnitConvert.LengthToStd(colDistance / 1000);
            double xdistSide = UnitConvert.LengthToStd(rowDistanceSide / 1000);
            double ydistSide = UnitConvert.LengthToStd(colDistanceSide / 1000);
            int rowCount = 0;
            int colCount = 0;
            double vDist = 0;
            double hDist = 0;

            XYZ vector = (pt2 - pt1).Normalize();
            XYZ basisZ = new XYZ(0, 0, 1);
            XYZ vector2 = basisZ.CrossProduct(vector).Normalize();
            //将点3延长
            LineExtend le = new LineExtend(pt3, pt3 + 100 * vector);
            le.MakeUnBound();
            pt3 = le.GetProject(pt2);
            //计算长宽
            vDist = pt1.DistanceTo(pt2);
            hDist = pt3.DistanceTo(pt2);

            XYZ story = pt2 + vector2 * hDist;
            if ((story - pt2).AngleTo(pt3 - pt2) > Math.PI / 2)
            {
                vector2 = -vector2;
            }
            pt3 = pt2 + hDist * vector2;

            //计算行列个数
            if (ydist <= 0.01)
                colCount = 1;
            else
                colCount = Convert.ToInt32(Math.Floor((hDist - ydistSide) / ydist + 1));
            // Both counts take floor((extent − leading margin)/spacing + 1), columns over the
            // strip width hDist and rows over the edge length vDist; only the starting margin is
            // reserved, so the last point may reach the far edge. Example: extent 10, margin 1,
            // spacing 3 give 4 points at 1, 4, 7, 10. A spacing of 0.01 or less gives a single
            // point.
            if (xdist <= 0.01)
                rowCount = 1;
            else
                rowCount = Convert.ToInt32(Math.Floor((vDist - xdistSide) / xdist + 1));
            if (rowCount < 1 || colCount < 1)
            {
                return null;
            }

            XYZ temp = null;
            for (int i = 0; i < rowCount; i++)
            {
                if (i == 0)
                {
                    temp = pt1 + xdistSide * vector;
                }
                else
                {
                    temp = pt1 + (xdist * i + xdistSide) * vector;
                }
                for (int j = 0; j < colCount; j++)
                {
                    XYZ xyz = null;
                    if (j == 0)
                    {
                        xyz = temp + ydistSide * vector2;
                    }
                    else
                    {
                        xyz = temp + (ydist * j + ydistSide) * vector2;
                    }

                    xyzList.Add(new XYZ(xyz.X, xyz.Y, offSet));
                }
            }
            return xyzList;
        }

        /// <summary>
        /// 根据指定间距均匀长方形布置风口点位置
        /// </summary>
        /// <param name="min">最小点</param>
        /// <param name="max">最大点</param>
        /// <param name="rowDistance">长边风口间距</param>
        /// <param name="colDistance">短边风口间距</param>
        /// <param name="rowDistanceSide">长边边距</param>
        /// <param name="colDistanceSide">短边边距</param>
        /// <param name="offSet">标高</param>
        public List<XYZ> CalculateLayFamilyInstanceXYZ(XYZ min, XYZ max, double rowDistance, double colDistance, double rowDistanceSide, double colDistanceSide, double offSet)
        {
            // Throws unless both spacings are positive and min and max share a Z within 0.001.
            // Columns run along X by colDistance from colDistanceSide, rows along Y by rowDistance
            // from rowDistanceSide, with counts floor((extent − margin)/spacing + 1); null comes
            // back when a count falls below one, which happens when a margin exceeds its extent.
            double ViewSover = offSet;
            List<XYZ> xyzList = new List<XYZ>();
            if (min == null || max == null || rowDistance <= 0 || colDistance <= 0 || Math.Abs(min.Z - max.Z) > 0.001)
                throw new Exception("参数不符合要求，请检查！");
            //行列间距
            double xdist = UnitConvert.LengthToStd(rowDistance / 1000);
            double ydist = UnitConvert.LengthToStd(colDistance / 1000);
            double xdistSide = UnitConvert.LengthToStd(rowDistanceSide / 1000);
            double ydistSide = UnitConvert.LengthToStd(colDistanceSide / 1000);
            int rowCount = 0;
            int colCount = 0;
            double vDist = Math.Abs(max.X - min.X);
            double hDist = Math.Abs(max.Y - min.Y);
            //计算行列个数
            if (ydist <= 0.01)
                colCount = 1;
            else
                colCount = Convert.ToInt32(Math.Floor((vDist - ydistSide) / ydist + 1));
            if (xdist <= 0.01)
                rowCount = 1;
            else
                rowCount = Convert.ToInt32(Math.Floor((hDist - xdistSide) / xdist + 1));

            //此处处理当最大点与最小点先后顺序不同时，所布置的行列间距与预想相反问题
            if (max.X - min.X < 0)
            {
                // Negating spacing and margin when max lies left of min, and likewise below it for
                // Y, makes points march from min toward max. Example: min.X 10, max.X 0, spacing
                // 2, margin 1 give 5 columns at X 9, 7, 5, 3, 1.
                ydist = -ydist;
                ydistSide = -ydistSide;
            }
            if (max.Y - min.Y < 0)
            {
                xdist = -xdist;
                xdistSide = -xdistSide;
            }
            double x = min.X;
            double y = min.Y;
            double z = ViewSover;
            if (rowCount < 1 || colCount < 1)
            {
                return null;
            }
            for (int i = 0; i < rowCount; i++)
            {
                if (i == 0)
                {
                    y = min.Y + xdistSide;
                }
                else
                {
                    y = min.Y + xdist * i + xdistSide;
                }
                for (int j = 0; j < colCount; j++)
                {
                    if (j == 0)
                    {
                        x = min.X + ydistSide;
                    }
                    else
                    {
                        x = min.X + ydist * j + ydistSide;
                    }
                    xyzList.Add(new XYZ(x, y, z));
                }
            }
            return xyzList;
        }

        /// <summary>
        /// 根据指定边距布置风口点位置（找一个与给定边距差不多的边距值）
        /// </summary>
        /// <param name="min">最小点</param>
        /// <param name="max">最大点</param>
        /// <param name="rowCount">长边风口个数</param>
        /// <param name="colCount">短边风口个数</param>
        /// <param name="leftDistance">左边距</param>
        /// <param name="rightDistance">右边距</param>
        /// <param name="topDistance">上边距</param>
        /// <param name="bottomDistance">下边距</param>
        /// <param name="offSet">标高</param>
        public List<XYZ> CalculateLayFamilyInstanceXYZ(XYZ min, XYZ max, int rowCount, int colCount, double leftDistance, double rightDistance,
            double topDistance, double bottomDistance, double offSet)
        {
            // The four millimetre margins shrink the rectangle with left at the smaller X, right
            // at the larger X, top at the larger Y and bottom at the smaller Y, whichever corners
            // min and max are; the shrunken corners go to the ratio overload with ratio 0, so the
            // outer points land on the inner edges.
            double ViewSover = offSet;
            List<XYZ> xyzList = new List<XYZ>();
            if (topDistance < 0 || bottomDistance < 0 || leftDistance < 0 || rightDistance < 0)
                throw new Exception("参数不符合要求，请检查！");
            //转换为公制
            double xdistSide = UnitConvert.LengthToStd(leftDistance / 1000);
            double xdistSide2 = UnitConvert.LengthToStd(rightDistance / 1000);
            double ydistSide = UnitConvert.LengthToStd(topDistance / 1000);
            double ydistSide2 = UnitConvert.LengthToStd(bottomDistance / 1000);
            XYZ maxTemp = null;
            XYZ minTemp = null;
            // Throws when the margins on either axis leave less than 0.0001 of the extent; this
            // also catches min and max sharing an X or a Y, which the corner branches below would
            // otherwise treat as the reversed case.
            if (Math.Abs(max.X - min.X) - xdistSide - xdistSide2 < 0.0001 ||
                Math.Abs(max.Y - min.Y) - ydistSide - ydistSide2 < 0.0001)
            {
                throw new Exception("风口布置区域过小，请调整风口坐落区域重新布置！");
            }
            //求相对于边距的最大最小点
            if (max.X > min.X)
            {
                if (max.Y > min.Y)
                {
                    maxTemp = new XYZ(max.X - xdistSide2, max.Y - ydistSide, max.Z);
                    minTemp = new XYZ(min.X + xdistSide, min.Y + ydistSide2, min.Z);
                }
                else
                {
                    maxTemp = new XYZ(max.X - xdistSide2, max.Y + ydistSide2, max.Z);
                    minTemp = new XYZ(min.X + xdistSide, min.Y - ydistSide, min.Z);
                }
            }
            else
            {
                if (max.Y > min.Y)
                {
                    maxTemp = new XYZ(max.X + xdistSide, max.Y - ydistSide, max.Z);
                    minTemp = new XYZ(min.X - xdistSide2, min.Y + ydistSide2, min.Z);
                }
                else
                {
                    maxTemp = new XYZ(max.X + xdistSide, max.Y + ydistSide2, max.Z);
                    minTemp = new XYZ(min.X - xdistSide2, min.Y - ydistSide, min.Z);
                }
            }
            // rowCount and colCount are passed straight through, so counts below one make the
            // called overload throw.
            xyzList = CalculateLayFamilyInstanceXYZ(minTemp, maxTemp, rowCount, colCount, 0, offSet);
            return xyzList;
        }

        #endregion

        #region 撒水头的均匀布置
        /// <summary>
        /// 均匀铺撒水头
        /// </summary>
        /// <param name="min">最小点</param>
        /// <param name="max">最大点</param>
        /// <param name="rowDistance">行间距（一般小于列间距）</param>
        /// <param name="colDistance">列间距（一般大于行间距）</param>
        /// <param name="rowDistanceSide">行边距</param>
        /// <param name="colDistanceSide">列边距</param>
        /// <param name="offSet">标高</param>
        /// <param name="N">间距增量</param>
        public List<XYZ> CalculateLaySprinklersXYZ(XYZ min, XYZ max, double rowDistance, double colDistance, double rowDistanceSide, double colDistanceSide, double lessDistance, double offSet, int N)
        {
            // Works in whole millimetres: distances come in mm, extents are truncated to integer
            // mm, and conversion to feet happens only when points are built. Rows step along Y and
            // columns along X; with N > 0 each axis searches spacings from the requested value
            // downward by N to lessDistance, and if a search finds nothing an exception is thrown.
            List<XYZ> xyzList = new List<XYZ>();
            double xdist = rowDistance;
            double ydist = colDistance;
            double xdistSide = rowDistanceSide;
            double ydistSide = colDistanceSide;
            // Truncating the extents to whole millimetres keeps the % tests in the searches on
            // integer-valued numbers.
            double hDist = (int)(Math.Abs(min.Y - max.Y) * 304.8);
            double vDist = (int)(Math.Abs(min.X - max.X) * 304.8);
            //计算行列个数
            int rowCount = (int)Math.Ceiling((hDist - xdistSide * 2) / xdistSide) + 1;
            int colCount = (int)Math.Ceiling((vDist - ydistSide * 2) / ydistSide) + 1;
            if (rowCount <= 0 || colCount <= 0)
                throw new Exception("风口布置区域过小，无法布置风口！");

            bool rowSetOk = false;
            bool colSetOk = false;

            //行优先布置
            if (N > 0)
            {
                // Tries rowDistance, rowDistance−N, and so on down to lessDistance, keeping the
                // first spacing that divides the span between margins exactly or leaves a leftover
                // whose half lies between 100 mm and the requested margin; that half becomes the
                // margin. Example: extent 10000, margin 500, spacing 3600, N 100, lessDistance
                // 2000: 3600 to 3300 fail, 3200 leaves 400, giving margin 200 and 4 rows.
                for (int i = (int)rowDistance; i >= lessDistance; i -= N)
                {
                    //如果均按照边距布置正好没有余数
                    if ((hDist - xdistSide * 2) % i == 0)
                    {
                        rowCount = (int)Math.Ceiling((hDist - xdistSide * 2) / i) + 1;
                        rowSetOk = true;
                        xdist = i;
                        break;
                    }
                    else if (((hDist - xdistSide * 2) % i) > 0)
                    {
                        int newRowCount = (int)Math.Ceiling((hDist - xdistSide * 2) / i);
                        // The count is rounded up, so newRowCount × i can exceed the whole extent;
                        // such spacings are rejected here and the search moves on to a smaller
                        // one.
                        if ((hDist - newRowCount * i) > 0)
                        {
                            //调整边距重新计算
                            if ((((hDist - newRowCount * i) / 2) <= xdistSide) && (((hDist - newRowCount * i) / 2)) >= 100)
                            {
                                rowSetOk = true;
                                xdist = i;
                                xdistSide = (hDist - newRowCount * i) / 2;
                                rowCount = newRowCount + 1;
                                //消除边距浮动问题
                                for (int j = i - N; j >= lessDistance; j -= N)
                                {
                                    // Continuing the example: each further step of N shortens the
                                    // grid by newRowCount × N, so half of that is added to the
                                    // margin while it stays within rowDistanceSide. 3 × 100 / 2 =
                                    // 150 takes the margin from 200 to 350 at 3100 and to 500 at
                                    // 3000; 650 would exceed 500, leaving rows at 500, 3500, 6500,
                                    // 9500.
                                    if ((newRowCount * N / 2 + xdistSide) <= rowDistanceSide)
                                    {
                                        xdistSide = newRowCount * N / 2 + xdistSide;
                                        xdist = j;
                                    }
                                    else
                                        break;
                                }
                                break;
                            }

                        }
                    }
                }
            }
            else
            {
                // Without an increment the requested margin is kept and the spacing stretches to
                // fit: the span between margins is cut into ceil(span/rowDistance) equal parts.
                // Example: extent 10000, margin 500, spacing 4000 give 3 parts of 3000 and 4 rows.
                if ((hDist - xdistSide * 2) % rowDistance == 0)
                {
                    rowCount = (int)Math.Ceiling((hDist - xdistSide * 2) / rowDistance) + 1;
                    rowSetOk = true;
                    xdist = rowDistance;
                }
                else
                {
                    int newRowCount = (int)Math.Ceiling((hDist - xdistSide * 2) / rowDistance);
                    rowSetOk = true;
                    xdistSide = rowDistanceSide;
                    rowCount = newRowCount + 1;
                    xdist = (hDist - xdistSide * 2) / newRowCount;
                }
            }

            if (N > 0)
            {
                //列优先布置
                for (int i = (int)colDistance; i >= lessDistance; i -= N)
                {
                    if ((vDist - ydistSide * 2) % i == 0)
                    {
                        colCount = (int)Math.Ceiling((vDist - ydistSide * 2) / i) + 1;
                        colSetOk = true;
                        ydist = i;
                        break;
                    }
                    else if (((vDist - ydistSide * 2) % i) > 0)
                    {
                        int newColCount = (int)Math.Ceiling((vDist - ydistSide * 2) / i);
                        if ((vDist - newColCount * i) > 0)
                        {
                            if ((((vDist - newColCount * i) / 2) <= ydistSide) && (((vDist - newColCount * i) / 2)) >= 100)
                            {
                                colSetOk = true;
                                ydist = i;
                                ydistSide = (vDist - newColCount * i) / 2;
                                colCount = newColCount + 1;
                                N = N > 0 ? N : 1;
                                //消除边距浮动问题
                                if (N > 0)
                                {
                                    for (int j = i - N; j >= lessDistance; j -= N)
                                    {
                                        if ((newColCount * N / 2 + ydistSide) <= colDistanceSide)
                                        {
                                            ydistSide = newColCount * N / 2 + ydistSide;
                                            ydist = j;
                                        }
                                        else
                                            break;
                                    }
                                }
                                break;

                            }
                        }
                    }
                }
            }
            else
            {
                if ((vDist - ydistSide * 2) % colDistance == 0)
                {
                    colCount = (int)Math.Ceiling((vDist - ydistSide * 2) / colDistance) + 1;
                    colSetOk = true;
                    ydist = colDistance;
                }
                else
                {
                    int newColCount = (int)Math.Ceiling((vDist - ydistSide * 2) / colDistance);
                    colSetOk = true;
                    ydistSide = colDistanceSide;
                    colCount = newColCount + 1;
                    ydist = (vDist - ydistSide * 2) / newColCount;
                }
            }

            // Both axes must have found a spacing; then signs are flipped for reversed corners and
            // every mm value is divided by 304.8 to get feet before the grid is built from min
            // with Z = offSet.
            if (rowSetOk & colSetOk)
            {
                double x = min.X;
                double y = min.Y;
                double z = offSet;
                //此处处理当最大点与最小点先后顺序不同时，所布置的行列间距与预想相反问题
                if (max.X - min.X < 0)
                {
                    ydist = -ydist;
                    ydistSide = -ydistSide;
                }
                if (max.Y - min.Y < 0)
                {
                    xdist = -xdist;
                    xdistSide = -xdistSide;
                }
                xdist = xdist / 304.8;
                ydist = ydist / 304.8;
                xdistSide = xdistSide / 304.8;
                ydistSide = ydistSide / 304.8;

                for (int i = 0; i < rowCount; i++)
                {
                    if (i == 0)
                    {
                        y = min.Y + xdistSide;
                    }
                    else
                    {
                        y = min.Y + xdist * i + xdistSide;
                    }
                    for (int j = 0; j < colCount; j++)
                    {
                        if (j == 0)
                        {
                            x = min.X + ydistSide;
                        }
                        else
                        {
                            x = min.X + ydist * j + ydistSide;
                        }
                        xyzList.Add(new XYZ(x, y, z));
                    }
                }
            }
            else
            {
                throw new Exception("风口布置区域过小，无法布置风口！");
            }
            return xyzList;
        }

        //竖直布置
        public List<XYZ> CalculateVerticalLaySprinklers(XYZ min, XYZ max, XYZ end, double rowDistance, double rowDistanceSide, double lessDistance, double offSet, int N)
        {
            // Single run of points stepping from min along world +Y or −Y, chosen by the sign of
            // max.Y − min.Y, over the truncated mm distance from min to max; only that Y direction
            // is used for the points. The spacing search matches the row search of the grid
            // version.
            List<XYZ> xyzList = new List<XYZ>();
            double xdist = rowDistance;
            double xdistSide = rowDistanceSide;
            LineExtend line = new LineExtend(min, max);
            line.MakeUnBound();
            //原来长与现在的长
            double olDist = (int)(min.DistanceTo(max) * 304.8);
            double curDist = (int)(min.DistanceTo(max) * 304.8);
            //计算行列个数
            int rowCount = (int)Math.Ceiling((curDist - xdistSide * 2) / rowDistance) + 1;
            XYZ normal = new XYZ();
            if (max.Y - min.Y > 0)
            {
                normal = new XYZ(0, 1, 0);
            }
            else
            {
                normal = new XYZ(0, -1, 0);
            }
            XYZ Z = new XYZ(0, 0, 1);
            XYZ vector = Z.CrossProduct(normal).Normalize();
            XYZ compare = max + vector * curDist;
            if ((compare - max).AngleTo(end - max) > Math.PI / 2)
            {
                vector = -vector;
            }
            bool rowSetOk = false;
            XYZ basePoint;
            //行优先布置
            if (N > 0)
            {
                for (int i = (int)rowDistance; i >= lessDistance; i -= N)
                {
                    //如果均按照边距布置正好没有余数
                    if ((curDist - xdistSide * 2) % i == 0)
                    {
                        rowCount = (int)Math.Ceiling((curDist - xdistSide * 2) / i) + 1;
                        rowSetOk = true;
                        xdist = i;
                        break;
                    }
                    else if (((curDist - xdistSide * 2) % i) > 0)
                    {
                        int newRowCount = (int)Math.Ceiling((curDist - xdistSide * 2) / i);
                        if ((curDist - newRowCount * i) > 0)
                        {
                            //调整边距重新计算
                            if ((((curDist - newRowCount * i) / 2) <= xdistSide) && (((curDist - newRowCount * i) / 2)) >= 100)
                            {
                                rowSetOk = true;
                                xdist = i;
                                xdistSide = (curDist - newRowCount * i) / 2;
                                rowCount = newRowCount + 1;
                                //消除边距浮动问题
                                for (int j = i - N; j >= lessDistance; j -= N)
                                {
                                    if ((newRowCount * N / 2 + xdistSide) <= rowDistanceSide)
                                    {
                                        xdistSide = newRowCount * N / 2 + xdistSide;
                                        xdist = j;
                                    }
                                    else
                                        break;
                                }
                                break;
                            }

                        }
                    }
                }
            }
            else
            {
                if ((curDist - xdistSide * 2) % rowDistance == 0)
                {
                    rowCount = (int)Math.Ceiling((curDist - xdistSide * 2) / rowDistance) + 1;
                    rowSetOk = true;
                    xdist = rowDistance;
                }
                else
                {
                    int newRowCount = (int)Math.Ceiling((curDist - xdistSide * 2) / rowDistance);
                    rowSetOk = true;
                    xdistSide = rowDistanceSide;
                    rowCount = newRowCount + 1;
                    xdist = (curDist - xdistSide * 2) / newRowCount;
                }
            }
            XYZ temp = null;
            //消除边距浮动问题
            UnitsConversion(ref xdistSide, N);
            // The margin has just been rounded by UnitsConversion to the nearest multiple of N mm,
            // while the spacing is not rounded; a single point instead goes to the middle of the
            // run.
            if (rowCount == 1)
            {
                xdistSide = curDist / 2;
            }
            basePoint = min;
            for (int i = 0; i < rowCount; i++)
            {
                if (i == 0)
                {
                    // Offsets are converted from mm to feet where used, and Z is forced to offSet.
                    temp = basePoint + ((xdistSide / 304.8) * normal);
                }
                else
                {
                    temp = basePoint + ((xdist / 304.8 * i) + xdistSide / 304.8) * normal;
                }
                xyzList.Add(new XYZ(temp.X, temp.Y, offSet));
            }
            return xyzList;
        }

        public List<XYZ> CalculateWidthLessLaySprinklers(XYZ min, XYZ max, XYZ end, double rowDistance, double colDistance, double rowDistanceSide, double colDistanceSide, double lessDistance, double offSet, int N, int type)
        {
            // Single line of sprinklers. type 0 runs along ±Y, by the sign of end.Y − min.Y, from
            // the midpoint of min and max over the distance max→end; type 1 runs along ±X, by the
            // sign of end.X − min.X, from the midpoint of min and (min.X, end.Y) over the distance
            // max→min. Any other type returns an empty list. Distances are truncated to whole mm.
            List<XYZ> xyzList = new List<XYZ>();
            double xdist = rowDistance;
            double ydist = colDistance;
            double xdistSide = rowDistanceSide;
            double ydistSide = colDistanceSide;
            XYZ vector = new XYZ();
            double maxDist = (int)(max.DistanceTo(min) * 304.8);
            double endDist = (int)(max.DistanceTo(end) * 304.8);

            if (type == 0)
            {
                if (end.Y - min.Y > 0)
                {
                    vector = new XYZ(0, 1, 0);
                }
                else
                {
                    vector = new XYZ(0, -1, 0);
                }
                // There is no success flag here, so a failed N search leaves this first count, the
                // requested spacing and the requested margin in use.
                int rowCount = (int)Math.Ceiling((endDist - xdistSide * 2) / rowDistance) + 1;
                if (N > 0)
                {
                    //行优先布置
                    for (int i = (int)rowDistance; i >= lessDistance; i -= N)
                    {
                        //如果均按照边距布置正好没有余数
                        if ((endDist - xdistSide * 2) % i == 0)
                        {
                            rowCount = (int)Math.Ceiling((endDist - xdistSide * 2) / i) + 1;
                            xdist = i;
                            break;
                        }
                        else if (((endDist - xdistSide * 2) % i) > 0)
                        {
                            int newRowCount = (int)Math.Ceiling((endDist - xdistSide * 2) / i);
                            if ((endDist - newRowCount * i) > 0)
                            {
                                //调整边距重新计算
                                if ((((endDist - newRowCount * i) / 2) <= xdistSide) && (((endDist - newRowCount * i) / 2)) >= 100)
                                {
                                    xdist = i;
                                    xdistSide = (endDist - newRowCount * i) / 2;
                                    rowCount = newRowCount + 1;
                                    //消除边距浮动问题
                                    for (int j = i - N; j >= lessDistance; j -= N)
                                    {
                                        if ((newRowCount * N / 2 + xdistSide) <= rowDistanceSide)
                                        {
                                            xdistSide = newRowCount * N / 2 + xdistSide;
                                            xdist = j;
                                        }
                                        else
                                            break;
                                    }
                                    break;
                                }

                            }
                        }
                    }
                }
                else
                {
                    if ((endDist - xdistSide * 2) % rowDistance == 0)
                    {
                        rowCount = (int)Math.Ceiling((endDist - xdistSide * 2) / rowDistance) + 1;
                        xdist = rowDistance;
                    }
                    else
                    {
                        int newRowCount = (int)Math.Ceiling((endDist - xdistSide * 2) / rowDistance);
                        xdistSide = rowDistanceSide;
                        rowCount = newRowCount + 1;
                        xdist = (endDist - xdistSide * 2) / newRowCount;
                    }
                }
                XYZ temp = null;
                //消除边距浮动问题
                UnitsConversion(ref xdistSide, N);
                // The run starts at the midpoint of min and max, and the first point sits one
                // rounded margin from it along vector.
                temp = (min + max) / 2;
                for (int i = 0; i < rowCount; i++)
                {
                    XYZ xyz = null;
                    if (i == 0)
                    {
                        xyz = temp + ((xdistSide / 304.8) * vector);
                    }
                    else
                    {
                        xyz = temp + ((xdist / 304.8 * i) + xdistSide / 304.8) * vector;
                    }

                    xyzList.Add(new XYZ(xyz.X, xyz.Y, offSet));
                }
            }
            if (type == 1)
            {
                if (end.X - min.X > 0)
                {
                    vector = new XYZ(1, 0, 0);
                }
                else
                {
                    vector = new XYZ(-1, 0, 0);
                }
                int colCount = (int)Math.Ceiling((maxDist - ydistSide * 2) / colDistance) + 1;
                if (N > 0)
                {
                    //列优先布置
                    for (int i = (int)colDistance; i >= lessDistance; i -= N)
                    {
                        if ((maxDist - ydistSide * 2) % i == 0)
                        {
                            colCount = (int)Math.Ceiling((maxDist - ydistSide * 2) / i) + 1;
                            ydist = i;
                            break;
                        }
                        else if (((maxDist - ydistSide * 2) % i) > 0)
                        {
                            int newColCount = (int)Math.Ceiling((maxDist - ydistSide * 2) / i);
                            if ((maxDist - newColCount * i) > 0)
                            {
                                if ((((maxDist - newColCount * i) / 2) <= ydistSide) && (((maxDist - newColCount * i) / 2)) >= 100)
                                {
                                    ydist = i;
                                    ydistSide = (maxDist - newColCount * i) / 2;
                                    colCount = newColCount + 1;
                                    N = N > 0 ? N : 1;
                                    //消除边距浮动问题
                                    if (N > 0)
                                    {
                                        for (int j = i - N; j >= lessDistance; j -= N)
                                        {
                                            if ((newColCount * N / 2 + ydistSide) <= colDistanceSide)
                                            {
                                                ydistSide = newColCount * N / 2 + ydistSide;
                                                ydist = j;
                                            }
                                            else
                                                break;
                                        }
                                    }
                                    break;

                                }
                            }
                        }
                    }
                }
                else
                {
                    if ((maxDist - ydistSide * 2) % colDistance == 0)
                    {
                        colCount = (int)Math.Ceiling((maxDist - ydistSide * 2) / colDistance) + 1;
                        ydist = colDistance;
                    }
                    else
                    {
                        int newColCount = (int)Math.Ceiling((maxDist - ydistSide * 2) / colDistance);
                        ydistSide = colDistanceSide;
                        colCount = newColCount + 1;
                        ydist = (maxDist - ydistSide * 2) / newColCount;
                    }
                }

                XYZ temp = null;
                UnitsConversion(ref ydistSide, N);
                // The type 1 start is the midpoint between min and a point with min's X and end's
                // Y and Z.
                XYZ endpoint = new XYZ(min.X, end.Y, end.Z);
                temp = (min + endpoint) / 2;
                for (int i = 0; i < colCount; i++)
                {
                    XYZ xyz = null;
                    if (i == 0)
                    {
                        xyz = temp + ((ydistSide / 304.8) * vector);
                    }
                    else
                    {
                        xyz = temp + ((ydist / 304.8 * i) + ydistSide / 304.8) * vector;
                    }

                    xyzList.Add(new XYZ(xyz.X, xyz.Y, offSet));
                }
            }
            return xyzList;
        }

        /// <summary>
        /// 均匀铺撒水头(任意长方向)
        /// </summary>
        /// <param name="min">最小点</param>
        /// <param name="max">最大点</param>
        /// <param name="rowDistance">行间距（一般小于列间距）</param>
        /// <param name="colDistance">列间距（一般大于行间距）</param>
        /// <param name="rowDistanceSide">行边距</param>
        /// <param name="colDistanceSide">列边距</param>
        /// <param name="offSet">标高</param>
        /// <param name="N">间距增量</param>
        public List<XYZ> CalculateLaySprinklersXYZ(XYZ min, XYZ max, XYZ end, double rowDistance, double colDistance, double rowDistanceSide, double colDistanceSide, double lessDistance, double offSet, int N, bool bl)
        {
            // Grid aligned with an arbitrary edge: layVector runs along min→max and normal is the
            // horizontal perpendicular turned toward end. Columns step along the edge over olDist,
            // the truncated mm edge length, and rows along normal over curDist, the truncated mm
            // distance from end to its GetProject point on the unbounded edge line. No success
            // flags are checked, so a failed search keeps the requested spacing, margin and first
            // count.
            List<XYZ> xyzList = new List<XYZ>();
            double xdist = rowDistance;
            double ydist = colDistance;
            double xdistSide = rowDistanceSide;
            double ydistSide = colDistanceSide;
            LineExtend line = new LineExtend(min, max);
            line.MakeUnBound();
            //原来长与现在的长
            double olDist = (int)(min.DistanceTo(max) * 304.8);
            double curDist = (int)(line.GetProject(end).DistanceTo(end) * 304.8);
            //计算行列个数
            int rowCount = (int)Math.Ceiling((curDist - xdistSide * 2) / rowDistance) + 1;
            int colCount = (int)Math.Ceiling((olDist - ydistSide * 2) / colDistance) + 1;
            XYZ layVector = (max - min).Normalize();
            XYZ Z = new XYZ(0, 0, 1);
            XYZ normal = Z.CrossProduct(layVector).Normalize();
            XYZ compare = max + normal * curDist;
            // Reversing normal when it points more than 90° away from end keeps the rows on the
            // end side of the edge.
            if ((compare - max).AngleTo(end - max) > Math.PI / 2)
            {
                normal = -normal;
            }
            bool rowSetOk = false;
            bool colSetOk = false;
            XYZ basePoint;
            //行优先布置
            if (N > 0)
            {
                for (int i = (int)rowDistance; i >= lessDistance; i -= N)
                {
                    //如果均按照边距布置正好没有余数
                    if ((curDist - xdistSide * 2) % i == 0)
                    {
                        rowCount = (int)Math.Ceiling((curDist - xdistSide * 2) / i) + 1;
                        rowSetOk = true;
                        xdist = i;
                        break;
                    }
                    else if (((curDist - xdistSide * 2) % i) > 0)
                    {
                        int newRowCount = (int)Math.Ceiling((curDist - xdistSide * 2) / i);
                        if ((curDist - newRowCount * i) > 0)
                        {
                            //调整边距重新计算
                            if ((((curDist - newRowCount * i) / 2) <= xdistSide) && (((curDist - newRowCount * i) / 2)) >= 100)
                            {
                                rowSetOk = true;
                                xdist = i;
                                xdistSide = (curDist - newRowCount * i) / 2;
                                rowCount = newRowCount + 1;
                                //消除边距浮动问题
                                for (int j = i - N; j >= lessDistance; j -= N)
                                {
                                    if ((newRowCount * N / 2 + xdistSide) <= rowDistanceSide)
                                    {
                                        xdistSide = newRowCount * N / 2 + xdistSide;
                                        xdist = j;
                                    }
                                    else
                                        break;
                                }
                                break;
                            }

                        }
                    }
                }
            }
            else
            {
                if ((curDist - xdistSide * 2) % rowDistance == 0)
                {
                    rowCount = (int)Math.Ceiling((curDist - xdistSide * 2) / rowDistance) + 1;
                    rowSetOk = true;
                    xdist = rowDistance;
                }
                else
                {
                    int newRowCount = (int)Math.Ceiling((curDist - xdistSide * 2) / rowDistance);
                    rowSetOk = true;
                    xdistSide = rowDistanceSide;
                    rowCount = newRowCount + 1;
                    xdist = (curDist - xdistSide * 2) / newRowCount;
                }
            }
            if (N > 0)
            {
                //列优先布置
                for (int i = (int)colDistance; i >= lessDistance; i -= N)
                {
                    if ((olDist - ydistSide * 2) % i == 0)
                    {
                        colCount = (int)Math.Ceiling((olDist - ydistSide * 2) / i) + 1;
                        colSetOk = true;
                        ydist = i;
                        break;
                    }
                    else if (((olDist - ydistSide * 2) % i) > 0)
                    {
                        int newColCount = (int)Math.Ceiling((olDist - ydistSide * 2) / i);
                        if ((olDist - newColCount * i) > 0)
                        {
                            if ((((olDist - newColCount * i) / 2) <= ydistSide) && (((olDist - newColCount * i) / 2)) >= 100)
                            {
                                colSetOk = true;
                                ydist = i;
                                ydistSide = (olDist - newColCount * i) / 2;
                                colCount = newColCount + 1;
                                N = N > 0 ? N : 1;
                                //消除边距浮动问题
                                if (N > 0)
                                {
                                    for (int j = i - N; j >= lessDistance; j -= N)
                                    {
                                        if ((newColCount * N / 2 + ydistSide) <= colDistanceSide)
                                        {
                                            ydistSide = newColCount * N / 2 + ydistSide;
                                            ydist = j;
                                        }
                                        else
                                            break;
                                    }
                                }
                                break;

                            }
                        }
                    }
                }
            }
            else
            {
                if ((olDist - ydistSide * 2) % colDistance == 0)
                {
                    colCount = (int)Math.Ceiling((olDist - ydistSide * 2) / colDistance) + 1;
                    colSetOk = true;
                    ydist = colDistance;
                }
                else
                {
                    int newColCount = (int)Math.Ceiling((olDist - ydistSide * 2) / colDistance);
                    colSetOk = true;
                    ydistSide = colDistanceSide;
                    colCount = newColCount + 1;
                    ydist = (olDist - ydistSide * 2) / newColCount;
                }
            }
            XYZ temp = null;
            //消除边距浮动问题
            UnitsConversion(ref xdistSide, N);
            UnitsConversion(ref ydistSide, N);
            // Margins were just rounded to multiples of N mm; a single row or column is then
            // centred by replacing its margin with half the distance.
            if (rowCount == 1)
            {
                xdistSide = curDist / 2;
            }
            if (colCount == 1)
            {
                ydistSide = olDist / 2;
            }
            if (bl)
            {
                // With bl set, a zero row or column count adds one run of points along the edge
                // from min; the main loop below then adds nothing for the zero dimension.
                if (rowCount == 0)
                {
                    basePoint = min;
                    for (int i = 0; i < colCount; i++)
                    {
                        if (i == 0)
                        {
                            temp = basePoint + ((ydistSide / 304.8) * layVector);
                        }
                        else
                        {
                            temp = basePoint + ((ydist / 304.8 * i) + ydistSide / 304.8) * layVector;
                        }
                        xyzList.Add(new XYZ(temp.X, temp.Y, offSet));
                    }
                }
                if (colCount == 0)
                {
                    basePoint = min;
                    for (int i = 0; i < rowCount; i++)
                    {
                        if (i == 0)
                        {
                            temp = basePoint + ((xdistSide / 304.8) * layVector);
                        }
                        else
                        {
                            temp = basePoint + ((xdist / 304.8 * i) + xdistSide / 304.8) * layVector;
                        }
                        xyzList.Add(new XYZ(temp.X, temp.Y, offSet));
                    }
                }
            }
            //假设方向为南，绘制直线
            for (int i = 0; i < rowCount; i++)
            {
                if (i == 0)
                {

                    // Row i starts at min plus margin and i spacings along normal, and each column
                    // adds its own offset along layVector, with all mm values divided by 304.8.
                    basePoint = min + ((xdistSide / 304.8) * normal);
                }
                else
                {
                    basePoint = min + ((xdist / 304.8 * i) + xdistSide / 304.8) * normal;
                }
                for (int j = 0; j < colCount; j++)
                {
                    XYZ xyz = null;
                    if (j == 0)
                    {
                        xyz = basePoint + ((ydistSide / 304.8) * layVector);
                    }
                    else
                    {
                        xyz = basePoint + ((ydist / 304.8 * j) + ydistSide / 304.8) * layVector;
                    }

                    xyzList.Add(new XYZ(xyz.X, xyz.Y, offSet));
                }
            }
            return xyzList;
        }

        /// <summary>
        /// Rounds a millimetre value to the nearest multiple of N after truncating it to an int; a
        /// remainder above N/2, in integer division, rounds up, so exactly half rounds down.
        /// Example with N 100: 349 → 300, 351 → 400, 350 → 300. N of zero or less leaves the value
        /// unchanged, fraction included.
        /// </summary>
        private void UnitsConversion(ref double dis, int N)
        {
            if (N <= 0)
                return;
            int temp_dis = (int)dis;
            // C# gives % the sign of the dividend, so negative values never pass the round-up test
            // and are cut toward zero: −349 and −351 both become −300.
            int 余数 = temp_dis % N;
            if (余数 > N / 2)
            {
                temp_dis = temp_dis + N - 余数;
            }
            else
            {
                temp_dis = temp_dis - 余数;
            }
            dis = temp_dis;
        }
        /// <summary>
        /// 均匀铺撒水头（错位布置）
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <param name="rowDistance"></param>
        /// <param name="colDistance"></param>
        /// <param name="rowDistanceSide"></param>
        /// <param name="colDistanceSide"></param>
        /// <param name="offSet"></param>
        /// <returns></returns>
        public List<XYZ> CalculateLaySprinklersForLingXingXYZ(XYZ min, XYZ max, double rowDistance, double colDistance, double rowDistanceSide, double colDistanceSide, double lessDistance, double offSet, int N)
        {
            // Staggered sprinkler grid. Rows along Y use the plain grid's search. Along X the
            // margin starts at 4/3 of colDistanceSide and is counted once, not twice; even rows
            // start at a quarter of the final margin and odd rows at three quarters. If either
            // search fails, or the first counts are not positive, an empty list comes back instead
            // of an exception.
            List<XYZ> xyzList = new List<XYZ>();
            double xdist = rowDistance;
            double ydist = colDistance;
            double xdistSide = rowDistanceSide;
            double ydistSide = colDistanceSide * 4 / 3;
            double hDist = (int)(Math.Abs(min.Y - max.Y) * 304.8);
            double vDist = (int)(Math.Abs(min.X - max.X) * 304.8);
            //计算行列个数
            int rowCount = (int)Math.Ceiling((hDist - xdistSide * 2) / rowDistance) + 1;
            int colCount = (int)Math.Ceiling((vDist - ydistSide) / colDistance) + 1;
            if (rowCount <= 0 || colCount <= 0)
            {
                return xyzList;
            }
            bool rowSetOk = false;
            bool colSetOk = false;

            //行优先布置
            if (N > 0)
            {
                for (int i = (int)rowDistance; i >= lessDistance; i -= N)
                {
                    //如果均按照边距布置正好没有余数
                    if ((hDist - xdistSide * 2) % i == 0)
                    {
                        rowCount = (int)Math.Ceiling((hDist - xdistSide * 2) / i) + 1;
                        rowSetOk = true;
                        xdist = i;
                        break;
                    }
                    else if (((hDist - xdistSide * 2) % i) > 0)
                    {
                        int newRowCount = (int)Math.Ceiling((hDist - xdistSide * 2) / i);
                        if ((hDist - newRowCount * i) > 0)
                        {
                            //调整边距重新计算
                            if ((((hDist - newRowCount * i) / 2) <= xdistSide) && (((hDist - newRowCount * i) / 2)) >= 100)
                            {
                                rowSetOk = true;
                                xdist = i;
                                xdistSide = (hDist - newRowCount * i) / 2;
                                rowCount = newRowCount + 1;
                                //消除边距浮动问题
                                for (int j = i - N; j >= lessDistance; j -= N)
                                {
                                    if ((newRowCount * N / 2 + xdistSide) <= rowDistanceSide)
                                    {
                                        xdistSide = newRowCount * N / 2 + xdistSide;
                                        xdist = j;
                                    }
                                    else
                                        break;
                                }
                                break;
                            }

                        }
                    }
                }
            }
            else
            {
                if ((hDist - xdistSide * 2) % rowDistance == 0)
                {
                    rowCount = (int)Math.Ceiling((hDist - xdistSide * 2) / rowDistance) + 1;
                    rowSetOk = true;
                    xdist = rowDistance;
                }
                else
                {
                    int newRowCount = (int)Math.Ceiling((hDist - xdistSide * 2) / rowDistance);
                    rowSetOk = true;
                    xdistSide = rowDistanceSide;
                    rowCount = newRowCount + 1;
                    xdist = (hDist - xdistSide * 2) / newRowCount;
                }
            }
            if (N > 0)
            {
                //列优先布置
                for (int i = (int)colDistance; i >= lessDistance; i -= N)
                {
                    if ((vDist - ydistSide) % i == 0)
                    {
                        colCount = (int)Math.Ceiling((vDist - ydistSide) / i) + 1;
                        colSetOk = true;
                        ydist = i;
                        break;
                    }
                    else if (((vDist - ydistSide) % i) > 0)
                    {
                        int newColCount = (int)Math.Ceiling((vDist - ydistSide) / i);
                        // A column spacing is accepted when the whole leftover fits within the
                        // starting margin and a quarter of it is at least 100 mm, and the leftover
                        // becomes the margin. Example: extent 10000, colDistanceSide 600 (margin
                        // 800), colDistance 3000, N 100, lessDistance 2000: 2500 and above fail,
                        // 2400 leaves 400, giving 5 columns.
                        if ((vDist - newColCount * i) > 0)
                        {
                            if (((vDist - newColCount * i) <= ydistSide) && (((vDist - newColCount * i) / 4)) >= 100)
                            {
                                colSetOk = true;
                                ydist = i;
                                ydistSide = (vDist - newColCount * i);
                                colCount = newColCount + 1;
                                //消除边距浮动问题
                                for (int j = i - N; j >= lessDistance; j -= N)
                                {
                                    // Continuing: one step of N adds newColCount × N to the margin
                                    // while it stays within 4/3 of colDistanceSide, so 2300 gives
                                    // margin 800; even rows then start at 200 and odd rows at 600,
                                    // ending at 9400 and 9800.
                                    if ((newColCount * N + ydistSide) <= (colDistanceSide * 4 / 3))
                                    {
                                        ydistSide = newColCount * N + ydistSide;
                                        ydist = j;
                                    }
                                    else
                                        break;
                                }
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                if ((vDist - ydistSide) % colDistance == 0)
                {
                    colCount = (int)Math.Ceiling((vDist - ydistSide) / colDistance) + 1;
                    colSetOk = true;
                    ydist = colDistance;
                }
                else
                {
                    int newColCount = (int)Math.Ceiling((vDist - ydistSide) / colDistance);
                    colSetOk = true;
                    ydist = (vDist - ydistSide) / newColCount;
                    colCount = newColCount + 1;
                }
            }

            if (rowSetOk & colSetOk)
            {
                double x = min.X;
                double y = min.Y;
                double z = offSet;
                //此处处理当最大点与最小点先后顺序不同时，所布置的行列间距与预想相反问题
                if (max.X - min.X < 0)
                {
                    ydist = -ydist;
                    ydistSide = -ydistSide;
                }
                if (max.Y - min.Y < 0)
                {
                    xdist = -xdist;
                    xdistSide = -xdistSide;
                }
                xdist = xdist / 304.8;
                ydist = ydist / 304.8;
                // Rounding happens after the sign flip, so a negated margin is cut toward zero;
                // the spacings are already divided by 304.8 and are not rounded.
                UnitsConversion(ref xdistSide, N);
                UnitsConversion(ref ydistSide, N);
                xdistSide = xdistSide / 304.8;
                ydistSide = ydistSide / 304.8;

                for (int i = 0; i < rowCount; i++)
                {
                    if (i == 0)
                    {
                        y = min.Y + xdistSide;
                    }
                    else
                    {
                        y = min.Y + xdist * i + xdistSide;
                    }
                    for (int j = 0; j < colCount; j++)
                    {
                        //每行交错半个撒水头布置
                        if (i == 0 || i % 2 == 0)
                        {
                            x = min.X + ydist * j + ydistSide / 4;
                        }
                        else
                        {
                            x = min.X + ydist * j + ydistSide * 3 / 4;
                        }
                        xyzList.Add(new XYZ(x, y, z));
                    }
                }
            }
            return xyzList;
        }
        #endregion

        #region 拉线投影
        /// <summary>
        /// 基于曲线拉线投影
        /// </summary>
        /// <param name="point"></param>
        /// <param name="curve"></param>
        /// <param name="deviation"></param>
        /// <returns></returns>
        public XYZ Project(XYZ point, Curve curve, double deviation = 0.0001)
        {
            // Returns the point Curve.Project finds, or null when there is no result or, on a
            // bound curve, when that point lies within deviation of either end. The nearest point
            // on a bound curve is an end whenever the foot falls beyond it, so points outside the
            // curve's span also give null; unbound curves return any result.
            IntersectionResult ir = new IntersectionResult();
            ir = curve.Project(point);
            //判断垂足是否存在，存在返回垂足
            if (ir != null && ir.XYZPoint != null)
            {
                if (curve.IsBound)
                {
                    if (curve.GetEndPoint(0).DistanceTo(ir.XYZPoint) < deviation ||
                        curve.GetEndPoint(1).DistanceTo(ir.XYZPoint) < deviation)
                    {
                        return null;
                    }
                }

                return ir.XYZPoint;
            }
            return null;
        }

        /// <summary>
        /// 基于曲线拉线投影，获取风口适配参数
        /// </summary>
        /// <param name="duct"></param>
        /// <param name="listElement"></param>
        /// <returns></returns>
        public IList<AutoConnectParameter> InitHYElement(Duct duct, IList<Element> listElement)
        {
            // Builds one record per element with no filtering. The first End connector of the duct
            // supplies the face height, and GetDuctConnectorEnd(duct)[0] throws if there is none.
            // PointOnDuct is null when the element projects beyond the duct or within 0.33 of an
            // end; VectorToDuct then stays unset until OrderByDistanceOfEnd fills it.
            IList<AutoConnectParameter> result = new List<AutoConnectParameter>();
            Connector connEnd = GetDuctConnectorEnd(duct)[0];
            foreach (Element elem in listElement)
            {
                AutoConnectParameter item = new AutoConnectParameter();
                item.ElementId = elem.Id;
                item.Connector = RevitToolsHelp.GetElementConnector(Domain.DomainHvac, elem);
                item.LocationPoint = GetLocationPoint(elem);
                item.PointOnDuct = GetProjectOnDuct(duct, elem, 0.33);
                // Elements must be point-based: PointOnFace is the location point moved to the
                // duct connector's height, and a missing LocationPoint fails here.
                item.PointOnFace = new XYZ(item.LocationPoint.Point.X, item.LocationPoint.Point.Y, connEnd.Origin.Z);
                if (item.PointOnDuct != null)
                {
                    item.VectorToDuct = item.PointOnDuct - item.PointOnFace;
                }
                result.Add(item);
            }
            return result;

        }
        /// <summary>
        /// 基于曲线拉线投影，获取风口适配参数（一个风管对应多个风口）
        /// </summary>
        /// <param name="pipe"></param>
        /// <param name="listElement"></param>
        /// <returns></returns>
        public IList<AutoConnectParameter> InitHYElement(Pipe pipe, IList<Element> listElement)
        {
            // Same as the duct version against a pipe, using the element's first connector of any
            // domain and an end tolerance of 0.03 for the projection.
            IList<AutoConnectParameter> result = new List<AutoConnectParameter>();
            Connector connEnd = GetPipeConnectorEnd(pipe)[0];
            foreach (Element elem in listElement)
            {
                AutoConnectParameter item = new AutoConnectParameter();
                item.ElementId = elem.Id;
                item.Connector = GetHYElementConnector(elem);
                item.LocationPoint = GetLocationPoint(elem);
                item.PointOnDuct = GetProjectOnPipe(pipe, elem, 0.03);
                item.PointOnFace = new XYZ(item.LocationPoint.Point.X, item.LocationPoint.Point.Y, connEnd.Origin.Z);
                if (item.PointOnDuct != null)
                {
                    item.VectorToDuct = item.PointOnDuct - item.PointOnFace;
                }
                result.Add(item);
            }
            return result;

        }
        /// <summary>
        /// 过滤与选取管道匹配的族
        /// </summary>
        /// <param name="pipe"></param>
        /// <param name="listElement"></param>
        /// <returns></returns>
        public IList<AutoConnectParameter> InitHYElement(Pipe pipe, IList<Element> listElement, double pinoutLength)
        {
            // Keeps only elements with an unconnected piping connector found by
            // GetMatchedConnector and projects from that connector's origin. The two-argument
            // GetProjectOnPipe overload is the one chosen, which projects onto the unbounded line
            // through the pipe ends and has no end check.
            IList<AutoConnectParameter> result = new List<AutoConnectParameter>();
            Connector connEnd = GetPipeConnectorEnd(pipe)[0];
            foreach (Element elem in listElement)
            {
                AutoConnectParameter item = new AutoConnectParameter();
                Connector conn = GetMatchedConnector(connEnd, elem as FamilyInstance);
                if (conn == null)
                    continue;
                item.ElementId = elem.Id;
                item.Connector = conn;
                item.LocationPoint = GetLocationPoint(elem);
                item.PointOnDuct = GetProjectOnPipe(pipe, conn.Origin);
                item.PointOnFace = new XYZ(conn.Origin.X, conn.Origin.Y, connEnd.Origin.Z);
                if (item.PointOnDuct != null)
                {
                    item.VectorToDuct = item.PointOnDuct - item.PointOnFace;
                }
                // ExtendPoint is the connector origin pushed pinoutLength out along the connector
                // axis, and its projection is stored as ExtendPointOnDuct.
                item.ExtendPoint = conn.CoordinateSystem.BasisZ * pinoutLength + conn.Origin;
                item.ExtendPointOnDuct = GetProjectOnPipe(pipe, item.ExtendPoint);
                item.ReDirection = ValidityCheck(pipe, conn);
                result.Add(item);
            }
            return result;

        }

        /// <summary>
        /// 根据需求过滤风机盘管
        /// </summary>
        /// <param name="pipe"></param>
        /// <returns></returns>
        public IList<FanCoilParameter> InitHYElement(Pipe pipe, double pinoutLength, IList<Element> listElement)
        {
            // Fan coil records; elements without an unconnected matching piping connector are
            // skipped. PointOnPipe is ExtendPoint projected onto the unbounded pipe line and
            // PointOnFace is its plan position at the connector's height, so HorizontalVector and
            // VerticalVector add up to the run from ExtendPoint to PointOnPipe, and VerticalVector
            // is purely vertical.
            IList<FanCoilParameter> result = new List<FanCoilParameter>();
            Connector connEnd = GetPipeConnectorEnd(pipe)[0];
            foreach (Element elem in listElement)
            {
                FanCoilParameter item = new FanCoilParameter();
                Connector conn = GetMatchedConnector(connEnd, elem as FamilyInstance);
                if (conn == null || conn.IsConnected)
                    continue;
                item.ElementId = elem.Id;
                item.Connector = conn;
                item.ConnPoint = conn.Origin;
                item.ExtendPoint = conn.CoordinateSystem.BasisZ * pinoutLength + conn.Origin;
                item.PointOnPipe = GetProjectOnPipe(pipe, item.ExtendPoint);
                item.PointOnFace = new XYZ(item.PointOnPipe.X, item.PointOnPipe.Y, conn.Origin.Z);
                item.HorizontalVector = item.PointOnFace.Subtract(item.ExtendPoint);
                item.VerticalVector = item.PointOnPipe.Subtract(item.PointOnFace);
                item.ReDirection = ValidityCheck(pipe, conn);
                result.Add(item);
            }
            return result;

        }

        /// <summary>
        /// 基于拉线自动连接适配管道信息
        /// </summary>
        /// <param name="pipe"></param>
        /// <param name="listElement"></param>
        /// <returns></returns>
        public IList<AutoConnectParameter> InitHYPipe(Pipe pipe, IList<Element> listElement)
        {
            // Records for branch pipes: each element must be a Pipe, since its ConnectorManager is
            // read through an unchecked cast. The first connector from its iterator is taken, and
            // PointOnDuct projects that connector's origin onto the main pipe curve with end
            // tolerance 0.03.
            IList<AutoConnectParameter> result = new List<AutoConnectParameter>();
            Connector connEnd = GetPipeConnectorEnd(pipe)[0];
            foreach (Element elem in listElement)
            {
                AutoConnectParameter item = new AutoConnectParameter();
                item.ElementId = elem.Id;

                //取得族实例的连接件
                ConnectorSetIterator conItor = null;
                ConnectorManager connMgr = (elem as Pipe).ConnectorManager;
                conItor = connMgr.Connectors.ForwardIterator();
                while (conItor.MoveNext())
                {
                    Connector conn = conItor.Current as Connector;
                    item.Connector = conn;
                    break;
                }
                //求拉线管段投影点
                Pipe p = elem as Pipe;
                PipeExtend<Pipe> pipeE = new PipeExtend<Pipe>(p);
                // PipePoint, the midpoint of the branch's start and end connectors, is what
                // OrderByDistanceOfEnd falls back on when neither PointOnDuct nor LocationPoint is
                // set.
                item.PipePoint = (pipeE.StartConnector.Origin + pipeE.EndConnector.Origin) / 2;
                //求风管投影
                LocationCurve locCurve = pipe.Location as LocationCurve;
                item.PointOnDuct = Project(item.Connector.Origin, locCurve.Curve, 0.03);
                item.PointOnFace = new XYZ(item.Connector.Origin.X, item.Connector.Origin.Y, connEnd.Origin.Z);
                if (item.PointOnDuct != null)
                {
                    item.VectorToDuct = item.PointOnDuct - item.PointOnFace;
                }
                result.Add(item);
            }
            return result;

        }

        /// <summary>
        /// 获得风管风口连接点
        /// </summary>
        /// <param name="duct">风管对象</param>
        /// <param name="deviation">误差，默认值=0.0001</param>
        /// <returns>投影点</returns>
        public XYZ GetProjectOnDuct(Duct duct, Element elem, double deviation = 0.0001)
        {
            // Projects the element's location point onto the duct's location curve; like Project,
            // it gives null beyond or near the ends.
            LocationCurve locCurve = duct.Location as LocationCurve;
            LocationPoint locPoint = GetLocationPoint(elem);
            return Project(locPoint.Point, locCurve.Curve, deviation);
        }

        /// <summary>
        /// 获得水管风口连接点
        /// </summary>
        /// <param name="pipe">管道对象</param>
        /// <param name="deviation">误差，默认值=0.001</param>
        /// <returns>投影点</returns>
        public XYZ GetProjectOnPipe(Pipe pipe, XYZ point, double deviation = 0.001)
        {
            // Projects a given point onto the pipe's location curve with an end tolerance, giving
            // null beyond or near the ends.
            LocationCurve locCurve = pipe.Location as LocationCurve;
            return Project(point, locCurve.Curve, deviation);
        }

        /// <summary>
        /// 获取连接件的匹配
        /// </summary>
        /// <param name="pipeConn"></param>
        /// <param name="fi"></param>
        /// <returns></returns>
        public Connector GetMatchedConnector(Connector pipeConn, FamilyInstance fi)
        {
            // && binds tighter than ||, so a connector matches when its system type equals the
            // pipe's, or when it is OtherPipe and the pipe is neither SupplyHydronic nor
            // ReturnHydronic. Example: a SupplyHydronic pipe accepts only SupplyHydronic
            // connectors, while a Sanitary pipe also accepts OtherPipe. The first unconnected
            // match wins; a null instance or no match gives null.
            Connector findConn = null;
            IList<Connector> listConn = GetHYElementConnector(fi, Domain.DomainPiping);
            foreach (var item in listConn)
            {
                //如果是风机盘管的情况筛选，闭环类型连接件
                if (item.PipeSystemType == pipeConn.PipeSystemType
                    || item.PipeSystemType == PipeSystemType.OtherPipe
                    && pipeConn.PipeSystemType != PipeSystemType.SupplyHydronic
                    && pipeConn.PipeSystemType != PipeSystemType.ReturnHydronic)
                {
                    //未连接
                    if (!item.IsConnected)
                    {
                        findConn = item;
                        break;
                    }
                }
            }
            return findConn;
        }

        /// <summary>
        /// 验证链接件合法性
        /// </summary>
        /// <param name="conn"></param>
        /// <returns>方向性 0表示方向向上，1表示方向向下，2表示方向向平行</returns>
        private int ValidityCheck(Pipe pipe, Connector conn)
        {
            // Compares the connector axis with the pipe's plan direction, taken from the end
            // connector toward the start at the start's height: 0 when parallel or opposite within
            // 0.0001 radians, 1 when perpendicular, 2 for any other angle. XYZ.AngleTo returns
            // values from 0 to π, so a downward connector on a horizontal pipe gives 1.
            int result = 0;
            PipeExtend<Pipe> pipeExtend = new PipeExtend<Pipe>(pipe);
            XYZ pipeTop = new XYZ(pipeExtend.EndConnector.Origin.X, pipeExtend.EndConnector.Origin.Y,
                pipeExtend.StartConnector.Origin.Z);
            XYZ pipeBottom = pipeExtend.StartConnector.Origin;
            XYZ vectorPipe = pipeBottom.Subtract(pipeTop).Normalize();
            XYZ vectorConn = conn.CoordinateSystem.BasisZ;
            double angle = vectorPipe.AngleTo(vectorConn);
            if (angle <= 0.0001 || Math.Abs(angle - Math.PI) <= 0.0001)
            {
                result = 0;
            }
            else if (Math.Abs(angle - Math.PI / 2) <= 0.0001 || Math.Abs(angle - Math.PI * 3 / 2) <= 0.0001)
            {
                result = 1;
            }
            else
            {
                result = 2;
            }

            return result;
        }

        /// <summary>
        /// 自动连接风管、管道与风口管道投影线
        /// </summary>
        /// <param name="pipe"></param>
        /// <param name="elem"></param>
        /// <returns></returns>
        public XYZ GetProjectOnPipe(Pipe pipe, Element elem, double deviation = 0.0001)
        {
            LocationCurve locCurve = pipe.Location as LocationCurve;
            LocationPoint locPoint = GetLocationPoint(elem);
            return Project(locPoint.Point, locCurve.Curve, deviation);
        }

        /// <summary>
        /// 获得与风管拉线的交点，改良，用unboundLine.project返回一个intersectionresult已经带了交点这个信息
        /// </summary>
        /// <param name="pipe"></param>
        /// <param name="connPoint"></param>
        /// <returns></returns>
        public XYZ GetProjectOnPipe(Pipe pipe, XYZ connPoint)
        {
            // Projects onto the unbounded line through the pipe's start and end connectors, so
            // points beyond the pipe still get a point on its extension.
            LocationCurve locCurve = pipe.Location as LocationCurve;
            PipeExtend<Pipe> pipeExtend = new PipeExtend<Pipe>(pipe);
            LineExtend lineExtend = new LineExtend(pipeExtend.StartConnector.Origin, pipeExtend.EndConnector.Origin);
            lineExtend.MakeUnBound();
            return lineExtend.GetProject(connPoint);

        }

        /// <summary>
        /// 获得族实例的位置信息
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        public LocationPoint GetLocationPoint(Element elem)
        {
            // Returns null for elements located by a curve or without a location.
            return elem.Location as LocationPoint;
        }

        /// <summary>
        /// 获取族实例的连接件信息
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        public Connector GetHYElementConnector(Element elem)
        {
            // Returns the first connector the family instance's MEPModel reports, whatever its
            // domain; any element that is not a FamilyInstance gives null.
            ConnectorSetIterator connItor = null;
            Connector findConn = null;
            if (elem is FamilyInstance)
            {
                connItor = ((FamilyInstance)elem).MEPModel.ConnectorManager.Connectors.ForwardIterator();
                while (connItor.MoveNext())
                {
                    Connector itConn = connItor.Current as Connector;
                    if (itConn != null)
                    {
                        findConn = itConn;
                        break;
                    }
                }
            }
            return findConn;
        }

        /// <summary>
        /// 带条件的获取连接件
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="domain"></param>
        /// <returns></returns>
        public IList<Connector> GetHYElementConnector(FamilyInstance elem, Domain domain)
        {
            // Collects every connector of the given domain in iteration order; a null instance
            // gives an empty list.
            ConnectorSetIterator connItor = null;
            IList<Connector> findConn = new List<Connector>();

            if (elem != null)
            {
                connItor = elem.MEPModel.ConnectorManager.Connectors.ForwardIterator();
                while (connItor.MoveNext())
                {
                    Connector itConn = connItor.Current as Connector;
                    if (itConn != null)
                    {
                        if (itConn.Domain == domain)
                        {
                            findConn.Add(itConn);
                        }
                    }
                }
            }
            return findConn;
        }

        /// <summary>
        /// 获取三通管件的主连接件
        /// </summary>
        /// <param name="fi"></param>
        /// <returns></returns>
        public Connector GetTeeMainConnector(FamilyInstance fi)
        {
            // Returns the connector whose axis is world −X; with no break the last such connector
            // wins, null comes back when none faces −X, and the result depends on how the fitting
            // is turned in the model.
            ConnectorSetIterator connItor = null;
            Connector findConn = null;
            if (fi != null)
            {
                connItor = fi.MEPModel.ConnectorManager.Connectors.ForwardIterator();
                while (connItor.MoveNext())
                {
                    Connector itConn = connItor.Current as Connector;
                    if ((itConn != null) && itConn.CoordinateSystem.BasisZ
                        .IsAlmostEqualTo(new XYZ(-1, 0, 0)))
                    {
                        findConn = itConn;
                    }
                }
            }
            return findConn;
        }

        /// <summary>
        /// 通过向量获取出口
        /// </summary>
        /// <param name="fi"></param>
        /// <param name="vector"></param>
        /// <returns></returns>
        public Connector GetTeeOutConnector(FamilyInstance fi, XYZ vector)
        {
            // Returns the last connector whose axis is opposite to vector, or null when none is.
            ConnectorSetIterator connItor = null;
            Connector findConn = null;
            if (fi != null)
            {
                connItor = fi.MEPModel.ConnectorManager.Connectors.ForwardIterator();
                while (connItor.MoveNext())
                {
                    Connector itConn = connItor.Current as Connector;
                    if ((itConn != null) && itConn.CoordinateSystem.BasisZ
                        .IsAlmostEqualTo(-vector))
                    {
                        findConn = itConn;
                    }
                }
            }
            return findConn;
        }

        /// <summary>
        /// Returns the last connector whose axis is neither along nor against vector, or null when
        /// every connector lies on that line.
        /// </summary>
        public Connector GetTeeSideConnector(FamilyInstance fi, XYZ vector)
        {
            ConnectorSetIterator connItor = null;
            Connector findConn = null;
            if (fi != null)
            {
                connItor = fi.MEPModel.ConnectorManager.Connectors.ForwardIterator();
                while (connItor.MoveNext())
                {
                    Connector itConn = connItor.Current as Connector;
                    if ((itConn != null)
                        && !itConn.CoordinateSystem.BasisZ.IsAlmostEqualTo(-vector)
                        && !itConn.CoordinateSystem.BasisZ.IsAlmostEqualTo(vector))
                    {
                        findConn = itConn;
                    }
                }
            }
            return findConn;
        }

        /// <summary>
        /// Returns the instance's connector nearest the given connector's origin; ties keep the
        /// earlier one, and a null connector gives null.
        /// </summary>
        public Connector GetNearConnector(FamilyInstance fi, Connector connector)
        {
            ConnectorSetIterator connItor = null;
            Connector findConn = null;
            if (fi != null)
            {
                connItor = fi.MEPModel.ConnectorManager.Connectors.ForwardIterator();
                while (connItor.MoveNext())
                {
                    Connector itConn = connItor.Current as Connector;
                    if ((itConn != null) && (connector != null))
                    {
                        if (findConn != null)
                        {
                            if (itConn.Origin.DistanceTo(connector.Origin) < findConn.Origin.DistanceTo(connector.Origin))
                            {
                                findConn = itConn;
                            }
                        }
                        else
                        {
                            findConn = itConn;
                        }

                    }
                }
            }
            return findConn;
        }

        /// <summary>
        /// 基于插入风口距离风管端点的距离排序
        /// </summary>
        /// <param name="point">风管端点</param>
        /// <param name="listParam">待排序的风口集</param>
        /// <returns></returns>
        public IList<AutoConnectParameter> OrderByDistanceOfEnd(XYZ point, XYZ endPoint, IList<AutoConnectParameter> listParam)
        {
            // Sets DistanceOfEnd as the distance from point to PointOnDuct; a null PointOnDuct is
            // first filled from the unbounded line point→endPoint using LocationPoint, or else
            // PipePoint, and VectorToDuct is recomputed. The items are changed in place and then
            // returned as a new list sorted by ascending distance.
            foreach (AutoConnectParameter item in listParam)
            {
                if (item.PointOnDuct != null)
                {
                    item.DistanceOfEnd = item.PointOnDuct.DistanceTo(point);
                }
                else
                {
                    XYZ xyz = null;
                    if (item.LocationPoint != null)
                    {
                        xyz = item.LocationPoint.Point;
                    }
                    else
                    {
                        xyz = item.PipePoint;
                    }
                    LineExtend le = new LineExtend(point, endPoint);
                    le.MakeUnBound();
                    item.PointOnDuct = le.GetProject(xyz);
                    item.DistanceOfEnd = item.PointOnDuct.DistanceTo(point);
                    if (item.PointOnFace != null && item.PointOnDuct != null)
                    {
                        item.VectorToDuct = item.PointOnDuct - item.PointOnFace;
                    }
                }
            }
            // OrderBy is stable, so items with equal distances keep their input order.
            var result = listParam.OrderBy<AutoConnectParameter, double>(c => { return c.DistanceOfEnd; }).ToList();
            int index = 1;
            for (int i = 0; i < result.Count; i++)
            {
                if (i == 0)
                {
                    result[i].IndexOfDuct = index;
                }
                else
                {
                    // Neighbours in sorted order closer than 0.33 share an index, and each item is
                    // compared only with the one before it. Example: distances 0, 0.2, 0.4, 1.0
                    // give indexes 1, 1, 1, 2, although 0 and 0.4 differ by more than 0.33.
                    if (Math.Abs(result[i].DistanceOfEnd - result[i - 1].DistanceOfEnd) < 0.33)
                    {
                        result[i].IndexOfDuct = index;
                    }
                    else
                    {
                        index++;
                        result[i].IndexOfDuct = index;
                    }
                }
            }
            return result;

        }

        /// <summary>
        /// 根据需求排序风机盘管集
        /// </summary>
        /// <param name="point"></param>
        /// <param name="listParam"></param>
        /// <returns></returns>
        public IList<FanCoilParameter> OrderByDistanceOfEnd(XYZ point, IList<FanCoilParameter> listParam)
        {
            // Only items with PointOnPipe get a new DistanceOfEnd; the rest are sorted by the
            // value they already carry. Grouping below uses a fixed tolerance of about 0.0328 in
            // the API's length units.
            foreach (FanCoilParameter item in listParam)
            {
                if (item.PointOnPipe != null)
                {
                    item.DistanceOfEnd = item.PointOnPipe.DistanceTo(point);
                }
            }
            var result = listParam.OrderBy<FanCoilParameter, double>(c => { return c.DistanceOfEnd; }).ToList();
            int index = 1;
            for (int i = 0; i < result.Count; i++)
            {
                if (i == 0)
                {
                    result[i].IndexOfPipe = index;
                }
                else
                {
                    if (Math.Abs(result[i].DistanceOfEnd - result[i - 1].DistanceOfEnd) < 0.03280839895013123)
                    {
                        result[i].IndexOfPipe = index;
                    }
                    else
                    {
                        index++;
                        result[i].IndexOfPipe = index;
                    }
                }
            }
            return result;

        }

        /// <summary>
        /// Moves a point-based element in plan so its location, taken at the line's height, lands
        /// on the unbounded line point→endPoint; the move is the GetDistance offset toward the
        /// GetProject point. Returns true only when it moved, that is when the offset exceeded
        /// 0.001.
        /// </summary>
        public bool AlignElement(XYZ point, XYZ endPoint, Element elem)
        {
            bool result = false;
            LineExtend le = new LineExtend(point, endPoint);
            Location loc = elem.Location;
            XYZ xyz = (loc as LocationPoint).Point;
            XYZ xyz2 = new XYZ(xyz.X, xyz.Y, point.Z);
            le.MakeUnBound();
            XYZ retXYZ = le.GetProject(xyz2);
            double offset = le.GetDistance(xyz2);
            if (offset > 0.001)
            {
                XYZ vector = offset * (retXYZ - xyz2).Normalize();
                loc.Move(vector);
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Same alignment driven by the fan coil's stored ExtendPoint; the element moves, but
        /// fcParam.ExtendPoint and the other stored points keep their old values.
        /// </summary>
        public bool AlignElement(XYZ point, XYZ endPoint, FanCoilParameter fcParam, Document doc)
        {
            bool result = false;
            LineExtend le = new LineExtend(point, endPoint);
            Location loc = doc.GetElement(fcParam.ElementId).Location;
            XYZ xyz = fcParam.ExtendPoint;
            XYZ xyz2 = new XYZ(xyz.X, xyz.Y, point.Z);
            le.MakeUnBound();
            XYZ retXYZ = le.GetProject(xyz2);
            double offset = le.GetDistance(xyz2);
            if (offset > 0.001)
            {
                XYZ vector = offset * (retXYZ - xyz2).Normalize();
                loc.Move(vector);
                result = true;
            }
            return result;
        }

        /// <summary>
        /// 重载 将点对齐（旧的，不是很准）
        /// </summary>
        /// <param name="point">参考起始点</param>
        /// <param name="endPoint">参考结束点</param>
        /// <param name="elem">需对齐族</param>
        /// <param name="elem2">对齐到的族</param>
        /// <returns>当族存在于参考线时，返回true</returns>
        public bool AlignElement(XYZ point, XYZ endPoint, Element elem, Element elem2)
        {
            // Slides elem along the line so its projection matches elem2's projection; any
            // perpendicular offset remains, and true is returned in every case.
            bool result = false;
            LineExtend le = new LineExtend(point, endPoint);
            Location loc = elem.Location;
            XYZ curXYZ = (loc as LocationPoint).Point;

            Location loc2 = elem2.Location;
            XYZ xyz2 = (loc2 as LocationPoint).Point;
            XYZ toAlignXYZ = new XYZ(xyz2.X, xyz2.Y, point.Z);

            le.MakeUnBound();
            XYZ retCurXYZ = le.GetProject(curXYZ);
            XYZ retXYZ = le.GetProject(xyz2);
            double offset = retCurXYZ.DistanceTo(retXYZ);
            XYZ vector = offset * (retXYZ - retCurXYZ).Normalize();
            loc.Move(vector);
            result = true;
            return result;
        }

        /// <summary>
        /// 重载 将点对齐（旧的，不是很准）
        /// </summary>
        /// <param name="point">参考起始点</param>
        /// <param name="endPoint">参考结束点</param>
        /// <param name="elems">需对齐的族，第一个为基准</param>
        /// <returns></returns>
        public bool AlignElement(XYZ point, XYZ endPoint, List<Element> elems)
        {
            // Takes the first element as reference and slides each other element along the line
            // until its projection matches the reference's. Curve-based elements whose curve is a
            // Line use Line.Origin as their position; fewer than two elements returns false
            // without moving anything.
            bool result = false;
            if (elems == null || elems.Count < 2)
            {
                return result;
            }
            LineExtend le = new LineExtend(point, endPoint);
            le.MakeUnBound();
            Location loc = elems[0].Location;
            XYZ xyz = new XYZ();

            if (null == (loc as LocationPoint))
            {
                xyz = ((loc as LocationCurve).Curve as Line).Origin;
            }
            else
            {
                xyz = (loc as LocationPoint).Point;
            }
            //将第一个点当做基准对齐
            XYZ curXYZ = new XYZ(xyz.X, xyz.Y, point.Z);

            for (int i = 1; i < elems.Count; i++)
            {
                Location loc2 = elems[i].Location;
                XYZ xyz2 = new XYZ();
                if (null == (loc2 as LocationPoint))
                {
                    xyz2 = ((loc2 as LocationCurve).Curve as Line).Origin;
                }
                else
                {
                    xyz2 = (loc2 as LocationPoint).Point;
                }
                XYZ toAlignXYZ = new XYZ(xyz2.X, xyz2.Y, point.Z);

                XYZ retCurXYZ = le.GetProject(xyz);
                XYZ retXYZ = le.GetProject(xyz2);
                double offset = retCurXYZ.DistanceTo(retXYZ);
                XYZ vector = offset * (retCurXYZ - retXYZ).Normalize();
                loc2.Move(vector);
            }
            result = true;
            return result;
        }

        /// <summary>
        /// List form driven by stored ExtendPoint values with the first record as reference;
        /// ExtendPoint values are not refreshed after the moves, so a repeated call works from the
        /// pre-move positions.
        /// </summary>
        public bool AlignElement(XYZ point, XYZ endPoint, List<FanCoilParameter> fcParams, Document doc)
        {
            bool result = false;
            if (fcParams == null || fcParams.Count < 2)
            {
                return result;
            }
            LineExtend le = new LineExtend(point, endPoint);
            le.MakeUnBound();
            Location loc = doc.GetElement(fcParams[0].ElementId).Location;
            //将第一个点当做基准对齐
            XYZ xyz = fcParams[0].ExtendPoint;
            XYZ curXYZ = new XYZ(xyz.X, xyz.Y, point.Z);

            for (int i = 1; i < fcParams.Count; i++)
            {
                Location loc2 = doc.GetElement(fcParams[i].ElementId).Location;
                XYZ xyz2 = fcParams[i].ExtendPoint;
                XYZ toAlignXYZ = new XYZ(xyz2.X, xyz2.Y, point.Z);
                //将所有点拉线到某线上，保证它们距离不偏移
                XYZ retCurXYZ = le.GetProject(xyz);
                XYZ retXYZ = le.GetProject(xyz2);
                double offset = retCurXYZ.DistanceTo(retXYZ);
                XYZ vector = offset * (retCurXYZ - retXYZ).Normalize();
                loc2.Move(vector);
            }
            result = true;
            return result;
        }
        #endregion

        #region 风管/风口参数获得
        /// <summary>
        /// 获得风管连接件信息
        /// </summary>
        public IList<Connector> GetDuctConnector(Duct duct)
        {
            // Returns every connector the duct reports, which can include connectors that are not
            // of End type; GetDuctConnectorEnd keeps only End ones.
            IList<Connector> findConn = new List<Connector>();
            ConnectorSetIterator connItor = ((MEPCurve)duct).ConnectorManager.Connectors.ForwardIterator();
            while (connItor.MoveNext())
            {
                Connector itConn = connItor.Current as Connector;
                if (itConn != null)
                {
                    findConn.Add(itConn);
                }
            }
            return findConn;


        }

        /// <summary>
        /// 获取风管端头connector类型1
        /// </summary>
        /// <param name="duct"></param>
        public IList<Connector> GetDuctConnectorEnd(Duct duct)
        {
            // Only End connectors are kept, so the callers' [0] index picks a connector at one of
            // the duct's ends.
            IList<Connector> findConn = new List<Connector>();
            ConnectorSetIterator connItor = ((MEPCurve)duct).ConnectorManager.Connectors.ForwardIterator();
            while (connItor.MoveNext())
            {
                Connector itConn = connItor.Current as Connector;
                if ((itConn != null) && itConn.ConnectorType == ConnectorType.End)
                {
                    findConn.Add(itConn);
                }
            }
            return findConn;
        }

        /// <summary>
        /// Same End-connector filter for a flexible duct.
        /// </summary>
        public IList<Connector> GetFlexDuctConnectorEnd(FlexDuct flexDuct)
        {
            IList<Connector> findConn = new List<Connector>();
            ConnectorSetIterator connItor = ((MEPCurve)flexDuct).ConnectorManager.Connectors.ForwardIterator();
            while (connItor.MoveNext())
            {
                Connector itConn = connItor.Current as Connector;
                if ((itConn != null) && itConn.ConnectorType == ConnectorType.End)
                {
                    findConn.Add(itConn);
                }
            }
            return findConn;
        }

        /// <summary>
        /// Same End-connector filter for a pipe; the InitHYElement, InitHYPipe and ValidityCheck
        /// callers take the first entry for the pipe's height.
        /// </summary>
        public IList<Connector> GetPipeConnectorEnd(Pipe pipe)
        {
            IList<Connector> findConn = new List<Connector>();
            ConnectorSetIterator connItor = ((MEPCurve)pipe).ConnectorManager.Connectors.ForwardIterator();
            while (connItor.MoveNext())
            {
                Connector itConn = connItor.Current as Connector;
                if ((itConn != null) && itConn.ConnectorType == ConnectorType.End)
                {
                    findConn.Add(itConn);
                }
            }
            return findConn;
        }
        #endregion

        #region 将风口相同方向的靠前放置
        /// <summary>
        /// 将相反方向的风口排序
        /// </summary>
        /// <param name="listParam"></param>
        /// <returns></returns>
        public IList<AutoConnectParameter> OrderByOfVector(IList<AutoConnectParameter> listParam)
        {
            // Groups records by the direction of VectorToDuct and drops those without one. Within
            // a direction an item goes before the first stored item that is shorter, or after the
            // last same-direction item, so each direction's run is longest first; a new direction
            // starts a run at the end. Directions are compared with the default IsAlmostEqualTo
            // tolerance.
            IList<AutoConnectParameter> result = new List<AutoConnectParameter>();
            XYZ xyz = new XYZ();
            double lengh = 0;
            foreach (var item in listParam)
            {
                if (item.VectorToDuct != null)
                {
                    bool blFlag = false;
                    xyz = item.VectorToDuct.Normalize();
                    lengh = item.VectorToDuct.GetLength();
                    if (result.Count < 1)
                    {
                        result.Add(item);
                        blFlag = true;
                    }
                    else
                    {
                        AutoConnectParameter temp = null;
                        foreach (var result_item in result)
                        {
                            if (result_item.VectorToDuct.Normalize().IsAlmostEqualTo(xyz))
                            {
                                if (result_item.VectorToDuct.GetLength() < lengh)
                                {
                                    // The loop breaks right after inserting, so the enumeration
                                    // never continues over the changed list.
                                    result.Insert(result.IndexOf(result_item), item);
                                    blFlag = true;
                                    break;
                                }
                                else
                                {
                                    temp = result_item;
                                }
                            }
                        }
                        if (!blFlag)
                        {
                            if (temp == null)
                            {
                                result.Add(item);
                            }
                            else
                            {
                                result.Insert(result.IndexOf(temp) + 1, item);
                            }
                        }
                    }

                }
            }
            // IndexOfElement counts positions within each run of one direction and restarts at 1
            // when the direction changes. Example: directions A, A, B, B, B give 1, 2, 1, 2, 3.
            int index = 1;
            for (int i = 0; i < result.Count; i++)
            {
                if (i == 0)
                {
                    result[i].IndexOfElement = index;
                }
                else if (i > 0)
                {
                    if (result[i].VectorToDuct != null)
                    {
                        if (result[i].VectorToDuct.Normalize().IsAlmostEqualTo(result[i - 1].VectorToDuct.Normalize()))
                        {
                            result[i].IndexOfElement = index;
                        }
                        else
                        {
                            index = 1;
                            result[i].IndexOfElement = index;
                        }
                    }
                }
                index++;
            }
            return result;
        }

        /// <summary>
        /// 将相反方向的风口盘管排序
        /// </summary>
        /// <param name="listParam"></param>
        /// <returns></returns>
        public IList<FanCoilParameter> OrderByOfVector(IList<FanCoilParameter> listParam)
        {
            // Same grouping and numbering for fan coil records, using HorizontalVector in place of
            // VectorToDuct.
            IList<FanCoilParameter> result = new List<FanCoilParameter>();
            XYZ xyz = new XYZ();
            double lengh = 0;
            foreach (var item in listParam)
            {
                if (item.HorizontalVector != null)
                {
                    bool blFlag = false;
                    xyz = item.HorizontalVector.Normalize();
                    lengh = item.HorizontalVector.GetLength();
                    if (result.Count < 1)
                    {
                        result.Add(item);
                        blFlag = true;
                    }
                    else
                    {
                        FanCoilParameter temp = null;
                        foreach (var result_item in result)
                        {
                            if (result_item.HorizontalVector.Normalize().IsAlmostEqualTo(xyz))
                            {
                                if (result_item.HorizontalVector.GetLength() < lengh)
                                {
                                    result.Insert(result.IndexOf(result_item), item);
                                    blFlag = true;
                                    break;
                                }
                                else
                                {
                                    temp = result_item;
                                }
                            }
                        }
                        if (!blFlag)
                        {
                            if (temp == null)
                            {
                                result.Add(item);
                            }
                            else
                            {
                                result.Insert(result.IndexOf(temp) + 1, item);
                            }
                        }
                    }

                }
            }
            int index = 1;
            for (int i = 0; i < result.Count; i++)
            {
                if (i == 0)
                {
                    result[i].IndexOfElement = index;
                }
                else if (i > 0)
                {
                    if (result[i].HorizontalVector != null)
                    {
                        if (result[i].HorizontalVector.Normalize().IsAlmostEqualTo(result[i - 1].HorizontalVector.Normalize()))
                        {
                            result[i].IndexOfElement = index;
                        }
                        else
                        {
                            index = 1;
                            result[i].IndexOfElement = index;
                        }
                    }
                }
                index++;
            }
            return result;
        }

        /// <summary>
        /// 根据相同方向的风机盘管集合
        /// </summary>
        /// <param name="listParam"></param>
        /// <returns></returns>
        public IList<List<FanCoilParameter>> OrderByFanCoilOfVector(IList<FanCoilParameter> listParam)
        {
            // Splits records into two lists: those whose HorizontalVector direction matches the
            // first usable record's, and all the rest, whatever their directions. Each list is
            // kept longest first by inserting before the first shorter entry, numbered 1 to n in
            // IndexOfElement, and added only when non-empty, the matching list first.
            IList<List<FanCoilParameter>> result = new List<List<FanCoilParameter>>();
            XYZ xyz = null;
            double lengh = 0;
            List<FanCoilParameter> editResult = new List<FanCoilParameter>();
            List<FanCoilParameter> resultTrue = new List<FanCoilParameter>();
            int index = 1;
            foreach (var item in listParam)
            {
                bool check = false;
                if (null == item.HorizontalVector)
                    continue;
                if (null == xyz)
                    xyz = item.HorizontalVector.Normalize();
                lengh = item.HorizontalVector.GetLength();
                if (editResult.Count < 1)
                {
                    editResult.Add(item);
                }
                else
                {
                    // The reference direction comes from the first record with a HorizontalVector
                    // and never changes, and the tolerance here is 0.01 rather than the default.
                    if (xyz.IsAlmostEqualTo(item.HorizontalVector.Normalize(), 0.01))
                    {
                        //排序
                        foreach (var result_item in editResult)
                        {
                            if (result_item.HorizontalVector.GetLength() < lengh)
                            {
                                editResult.Insert(editResult.IndexOf(result_item), item);
                                check = true;
                                break;
                            }
                        }
                        if (!check)
                        {
                            editResult.Add(item);
                        }
                    }
                    else
                    {
                        //集合1中没有，就存在resultTrue中
                        if (resultTrue.Count < 1)
                        {
                            resultTrue.Add(item);
                        }
                        else
                        {
                            foreach (var result_item in resultTrue)
                            {
                                if (result_item.HorizontalVector.GetLength() < lengh)
                                {
                                    resultTrue.Insert(resultTrue.IndexOf(result_item), item);
                                    check = true;
                                    break;
                                }
                            }
                            if (!check)
                            {
                                resultTrue.Add(item);
                            }
                        }
                    }
                }
            }
            index = 1;
            for (int i = 0; i < editResult.Count; i++)
            {
                editResult[i].IndexOfElement = index;
                index++;
            }
            index = 1;
            for (int i = 0; i < resultTrue.Count; i++)
            {
                resultTrue[i].IndexOfElement = index;
                index++;
            }
            if (editResult.Count > 0)
            {
                result.Add(editResult);
            }
            if (resultTrue.Count > 0)
            {
                result.Add(resultTrue);
            }
            return result;
        }

        /// <summary>
        /// 基于位置对风口布置设置位置索引，位置偏管道起点(两列布置)
        /// </summary>
        /// <param name="listParam"></param>
        /// <param name="point"></param>
        /// <param name="endPoint"></param>
        /// <returns></returns>
        public IList<AutoConnectParameter> PositionAssign(IList<AutoConnectParameter> listParam, XYZ point, XYZ endPoint)
        {
            // Reads VectorToDuct and DistanceOfEnd, so it belongs after OrderByDistanceOfEnd. Flag
            // 2 marks no vector, or a terminal nearly on the duct line within 0.33 of either end;
            // flag 1 is nearly on the line elsewhere; flag 3 is offset by 0.33 or more. The end
            // test compares DistanceOfEnd with 0 and with the point→endPoint length.
            double disDuct = point.DistanceTo(endPoint);
            foreach (var item in listParam)
            {
                if (item.VectorToDuct == null)
                {
                    item.PositionFlag = 2;
                }
                else if (item.VectorToDuct.GetLength() < 0.33)
                {
                    item.PositionFlag = 1;
                    if (item.DistanceOfEnd < 0.33 || Math.Abs(item.DistanceOfEnd - disDuct) < 0.33)
                    {
                        item.PositionFlag = 2;
                    }

                }
                else
                {
                    item.PositionFlag = 3;
                }
            }
            return listParam;
        }

        /// <summary>
        /// Fan coil version using fixed tolerances of about 0.0656 for the horizontal offset and
        /// 0.164 for the end distance, in the API's length units; HorizontalVector must be set on
        /// every record.
        /// </summary>
        public IList<FanCoilParameter> PositionAssign(IList<FanCoilParameter> listParam, XYZ point, XYZ endPoint)
        {
            double disDuct = point.DistanceTo(endPoint);
            foreach (var item in listParam)
            {
                if (item.HorizontalVector.GetLength() < 0.06561679790026247)
                {
                    item.PositionFlag = 1;
                    if (item.DistanceOfEnd < 0.16404199475065617 || Math.Abs(item.DistanceOfEnd - disDuct) < 0.16404199475065617)
                    {
                        item.PositionFlag = 2;
                    }

                }
                else
                {
                    if (item.DistanceOfEnd < 0.16404199475065617 || Math.Abs(item.DistanceOfEnd - disDuct) < 0.16404199475065617)
                    {
                        item.PositionFlag = 2;
                    }
                    item.PositionFlag = 3;
                }
            }
            return listParam;
        }

        /// <summary>
        /// 风口对齐
        /// </summary>
        /// <param name="listParam"></param>
        /// <returns></returns>
        public bool IsElementAlign(IList<AutoConnectParameter> listParam)
        {
            // True when the largest pairwise difference of DistanceOfEnd is at most 0.0001, so all
            // records project to the same spot along the duct; empty and single-item lists count
            // as aligned. Every pair is compared, so cost grows with the square of the count.
            bool result = true;
            double maxDistance = 0;
            for (int i = 0; i < listParam.Count; i++)
            {
                if (i + 1 >= listParam.Count)
                {
                    break;
                }
                for (int j = i + 1; j < listParam.Count; j++)
                {
                    if (Math.Abs(listParam[i].DistanceOfEnd - listParam[j].DistanceOfEnd) > maxDistance)
                    {
                        maxDistance = Math.Abs(listParam[i].DistanceOfEnd - listParam[j].DistanceOfEnd);
                    }
                }
            }
            if (maxDistance > 0.0001)
            {
                result = false;
            }
            return result;
        }

        public bool IsElementAlign(IList<FanCoilParameter> listParam)
        {
            bool result = true;
            double maxDistance = 0;
            for (int i = 0; i < listParam.Count; i++)
            {
                if (i + 1 >= listParam.Count)
                {
                    break;
                }
                for (int j = i + 1; j < listParam.Count; j++)
                {
                    if (Math.Abs(listParam[i].DistanceOfEnd - listParam[j].DistanceOfEnd) > maxDistance)
                    {
                        maxDistance = Math.Abs(listParam[i].DistanceOfEnd - listParam[j].DistanceOfEnd);
                    }
                }
            }
            if (maxDistance > 0.0001)
            {
                result = false;
            }
            return result;
        }

        #endregion
        //风口和风管是否支持风口连接
        public bool IsSupportConnect(Connector ductConn, Connector terminalConn)
        {
            // Accepts only non-null connectors of equal, valid, non-oval shape, so matching round
            // pairs or matching rectangular pairs return true.
            if (ductConn == null || terminalConn == null)
            {
                return false;
            }
            if (ductConn.Shape == ConnectorSharp.Oval)
            {
                return false;
            }
            if (ductConn.Shape != terminalConn.Shape)
            {
                return false;
            }
            if (ductConn.Shape == ConnectorSharp.Invalid || terminalConn.Shape == ConnectorSharp.Invalid)
            {
                return false;
            }
            return true;
        }
    }
}
