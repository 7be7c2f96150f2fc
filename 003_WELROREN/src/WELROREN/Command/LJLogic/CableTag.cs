/*
 * Places tags on the selected cable trays in the active view, and rewrites the text height inside
 * a project tag family. The constructor stores the app, its active document, the form values and
 * the settings panel, and later calls read all of these. cableTag filters the selection and loads
 * the tray tag family. For each tray it removes old tags, works out a tag point with
 * localCenterPoint_Electrical, picks a tag type from the panel flags and creates the tag. ModiFont
 * edits a family through EditFamily, which Revit does not allow while a transaction is open on the
 * project, while creating tags in cableTag needs one open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using WELROREN.Command.FormCmd;


using WELROREN.Utils.ProgressBar;
using WELROREN.Units;
using WELROREN.Utils;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using JalleNia.CloudFamily.RevitAPI2016;

namespace WELROREN.Command.LJLogic
{
    public class CableTag
    {
        private UIApplication m_uiApp;//用io接收获取到的app参数
        /// <summary>
        /// Taken from the UI document that is active when the object is built, so later calls act
        /// on that document even if the user switches views or files.
        /// </summary>
        private Document doc;
        //设置的偏移距离
        private double setOffset = 800;
        private FrmCableTagStruct mFrmStrcutData = null;
        /// <summary>
        /// Supplies the tag text length and height used to lay out the candidate tag points in
        /// localCenterPoint_Electrical.
        /// </summary>
        private MarkOperation markOper = new MarkOperation();
        //设置的面板
        private InfoSet mInfoSeta;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CableTag(UIApplication m_uiApp, FrmCableTagStruct mFrmStrcutData, InfoSet infoSeta)
        {
            this.m_uiApp = m_uiApp;
            doc = m_uiApp.ActiveUIDocument.Document;
            this.mFrmStrcutData = mFrmStrcutData;
            mInfoSeta = infoSeta;
        }
        // 获取字体相关信息
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CommonFont GetFontSetting()
        {
            // Every value is fixed except FontHeight, which comes from the form's nFontSize in
            // millimetres and is converted to feet only when written into the family.
            CommonFont commonFont = new CommonFont();

            string fontKey = "Font";

            commonFont.Font = "微软雅黑";
            commonFont.FontHeight = mFrmStrcutData.nFontSize;
            commonFont.FontGWRotia = 0.7;
            commonFont.Align = "右";
            commonFont.LeadRotia = 1.1;
            commonFont.Presice = "3mm";
            commonFont.LeadDistance = 2;
            commonFont.TubeDistance = 2;

            return commonFont;
        }
        // 修改字体高度
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ModiFont()
        {
            CommonFont commonFont = GetFontSetting();
            double fontHeight = commonFont.FontHeight;
            // Heights of 0.1 mm or less are treated as not set, and the families are left
            // untouched.
            if (fontHeight > 0.1)
            {
                ChangeDuctTagSize(doc, fontHeight);
            }
        }
        //出图标记字体大小
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ChangeDuctTagSize(Document doc, double fontHeight)
        {
            // Any exception from opening, editing or reloading the family is caught here, so a
            // failure ends the call without a message.
            try
            {
                List<string> FamilyName = new List<string>();
                // Only this one tag family is resized. A project that lacks it makes GetFamily
                // return null, and nothing is done.
                FamilyName.Add("CR-风管类型");

                ChangeFontSizeOfTag(FamilyName, doc, fontHeight);
            }
            catch (Exception)
            { }
        }
        /// <summary>
        /// 修改风管标记的字体大小
        /// </summary>
        /// <param name="FamilyName"></param>
        /// <param name="doc"></param>
        /// <param name="fontHeight"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ChangeFontSizeOfTag(List<string> FamilyName, Document doc, double fontHeight)
        {
            foreach (string name in FamilyName)
            {
                Family f = GetFamily(doc, name);

                if (f == null)
                {
                    continue;
                }

                // Opens a separate family document. Edits made in it reach the project only
                // through the LoadFamily call at the end of the loop.
                Document fDoc = f.Document.EditFamily(f);

                FilteredElementCollector fCollector = new FilteredElementCollector(fDoc);
                fCollector.OfClass(typeof(TextElement));

                // The transaction belongs to the family document, not the project, because the
                // text types being changed live inside the family.
                Transaction trans = new Transaction(fDoc, "修改字体大小");
                trans.Start();
                using (IEnumerator<Element> enumItor = fCollector.GetEnumerator())
                {
                    enumItor.Reset();
                    while (enumItor.MoveNext())
                    {
                        TextElement textelem = enumItor.Current as TextElement;
                        TextElementType tType = textelem.Symbol;

                        Parameter fsizePra = tType.GetParameter(BuiltInParameter.TEXT_SIZE);
                        if (fsizePra != null)
                        {
                            // TEXT_SIZE is stored in feet, so a 3 mm height becomes 3 / 304.8 ≈
                            // 0.00984 ft. Every text type in the family gets the same size.
                            fsizePra.Set(fontHeight / 304.8);
                        }
                    }
                }
                trans.Commit();
                // Reloads the edited family into the project, and the FamilyLoadOptions instance
                // decides how the existing copy is overwritten.
                fDoc.LoadFamily(f.Document, new FamilyLoadOptions());
            }
        }
        // 根据族名返回族，返回值为Family
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Family GetFamily(Document doc, string familyName)
        {
            FilteredElementCollector fCollector = new FilteredElementCollector(doc);
            fCollector.OfClass(typeof(Family));

            Family retFamily = null;

            using (IEnumerator<Element> enumItor = fCollector.GetEnumerator())
            {
                enumItor.Reset();
                while (enumItor.MoveNext())
                {
                    Family f = enumItor.Current as Family;
                    if (f == null)
                    {
                        continue;
                    }
                    // The match is exact and case-sensitive. The first family with that name wins,
                    // and null comes back when none matches.
                    if (f.Name == familyName)
                    {
                        retFamily = f;
                        break;
                    }
                }
            }

            return retFamily;
        }
        // 获取风管出图标记设置
        public DuctMarkSet GetDuctMarkSetting()
        {
            // Returns fixed values. Only TubeLength (1000 mm) is read in this class, as the length
            // below which localCenterPoint_Electrical gives up and returns null.
            DuctMarkSet retSet = new DuctMarkSet();

            string markMK = "出图标记";

            retSet.MarkContent = "风量|尺寸";
            retSet.OffsetPrefix = "上\n下\n无";
            retSet.OffsetSuffix = "-";
            retSet.Splite = "-";
            retSet.TubeLength = 1000;
            retSet.DuctSuffix = "-";
            retSet.DuctPrefix = "";
            retSet.UnitVisible = "否";
            retSet.PrefixSource = "系统类型名称";
            retSet.SignSource = "文字";
            retSet.SpliteSource = "ς";
            retSet.DrawMarkSign = "系统类型名称";

            return retSet;
        }
        // 创建桥架标注
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void cableTag(WindowHandle hwnd, List<Element> pLCollection2)
        {
            // An empty selection returns before the progress bar opens or the tag family loads.
            if (pLCollection2.Count == 0)
                return;
            List<CableTray> lstCable = new List<CableTray>();
            foreach (Element item in pLCollection2)
            {
                // Risers, as the helper judges them, are skipped even when they are cable trays.
                if (JalleNia.CloudFamily.Utils.RevitToolsHelp.isRiserPiping(item))
                {
                    continue;
                }
                else if (item is CableTray)
                {
                    LocationCurve local = (item.Location as LocationCurve);
                    Curve c = local.Curve;
                    // setOffset is in millimetres, so trays shorter than 800 / 304.8 ≈ 2.62 ft are
                    // dropped. Anything that is not a cable tray is dropped as well.
                    if (c.Length < setOffset / 304.8)
                    {
                        continue;
                    }
                    lstCable.Add(item as CableTray);
                }
            }

            CommonFont commonFont = GetFontSetting();
            // The bar's step count equals the number of trays kept, and each tray adds one step
            // inside its try block.
            FormProgressBar frmBar = new FormProgressBar(lstCable.Count, "桥架立干出图标记");//进度条


            frmBar.Text = "正在创建标注...";
            frmBar.ShowInTaskbar = false;
            frmBar.Show(hwnd);


            string ctTagName = "CJ-桥架编号";
            string folderName = "日常标注";
            // The tag family file is looked up under the product's family folder. The tag type is
            // later found by family and type name, not through the returned Family.
            string fieName = System.IO.Path.Combine(Product.FamilyLocation,
                "注释标记", folderName, ctTagName + ".rfa");

            Family fFamily = null;
            doc.LoadFamily(fieName, out fFamily);


            foreach (CableTray item in lstCable)
            {

                //先删除之前已经标记的文字
                RevitToolsHelp.DeleteTagOfElement(doc,
                    BuiltInCategory.OST_CableTrayTags,
                    item, ctTagName, false);

                //获取桥架偏移值
                double ducOffSet = CommonHelp.GetOffsetH(item);

                LocationCurve lc = item.Location as LocationCurve;
                Line l = lc.Curve as Line;
                // The midpoint of the tray's line is the fallback tag point. It is used when
                // localCenterPoint_Electrical returns null, for example for a 900 mm tray, which
                // passes the 800 mm filter but is under the 1000 mm TubeLength.
                XYZ pTag = (l.GetEndPoint(0) + l.GetEndPoint(1)) / 2.0;

                try
                {
                    frmBar.AddStep();

                    // The returned point is the midpoint shifted by the avoidance scan. The
                    // nSignLocation shift below is then added on top of it.
                    XYZ pt = localCenterPoint_Electrical(item, pTag);
                    if (pt == null)
                        pt = pTag;

                    // The later checks overwrite earlier ones, so the last matching check decides.
                    // With isSize=1, isSystem=1, isLevel=0, the name goes from the default to the
                    // system type and then to the framed system type. With all three flags at 0,
                    // the default stays.
                    string familySymbolName = "4~LineOffset";
                    //根据设置决定是否需要
                    if (mInfoSeta.info3.isSize == 1)
                    {
                        familySymbolName = "4~LineOffset";
                    }
                    if (mInfoSeta.info3.isSystem == 1)
                    {
                        familySymbolName = "Traffic CT带框（无单位）";
                    }
                    if (mInfoSeta.info3.isLevel == 1)
                    {
                        familySymbolName = "ld";
                    }
                    if (mInfoSeta.info3.isSize == 1 && mInfoSeta.info3.isSystem == 1 && mInfoSeta.info3.isLevel == 0)
                    {
                        familySymbolName = "带框系统";
                    }
                    if (mInfoSeta.info3.isSize == 1 && mInfoSeta.info3.isSystem == 0 && mInfoSeta.info3.isLevel == 1)
                    {
                        familySymbolName = "带框尺寸";
                    }
                    if (mInfoSeta.info3.isSize == 0 && mInfoSeta.info3.isSystem == 1 && mInfoSeta.info3.isLevel == 1)
                    {
                        familySymbolName = "带框楼层";
                    }
                    // Checked last, so when all three flags are 1, this combined type overrides
                    // every single-flag choice above it.
                    if (mInfoSeta.info3.isSize == 1 && mInfoSeta.info3.isSystem == 1 && mInfoSeta.info3.isLevel == 1)
                    {
                        familySymbolName = "带框尺寸 & 带框系统 & 带框楼层";
                    }

                    #region 长管处理逻辑
                    LineExtend lineExtend = new LineExtend(l);
                    XYZ direction = l.Direction;

                    //自动判断桥架的延伸方向
                    XYZ DriectionVertical = RevitToolsHelp.GetVectorByHorizontal(direction);//获取长管方向

                    double Distance = 3.2808398950131235;
                    // Distance is 1000 / 304.8 ≈ 3.281. The bracket gives (2 + 0.820 + 20) / 304.8
                    // ≈ 0.0749 ft, so the total shift below is the tray offset + 0.0749 + 1.640
                    // ft.
                    double finalDimension = (ducOffSet + (2d + 0.5 * Distance / 2 + 20d) / 304.8);//桥架上下标注延伸距离调整
                    // Value 0 moves the tag to the positive side of the perpendicular and 2 to the
                    // negative side. Any other value, such as 1, leaves the point where the
                    // avoidance scan put it.
                    if (mFrmStrcutData.nSignLocation == 0)
                    {
                        pt = pt + DriectionVertical * (finalDimension + Distance / 2);
                    }
                    else if (mFrmStrcutData.nSignLocation == 2)
                    {
                        pt = pt - DriectionVertical * (finalDimension + Distance / 2);
                    }
                    #endregion


                    //以族类型值去创建
                    FamilySymbol fs = FamilyHelper.GetFamilySymbol(ctTagName, familySymbolName, doc, BuiltInCategory.OST_CableTrayTags);
                    // The tag has no leader and is horizontal. If the named type is not found, the
                    // tag keeps the default type that Revit gives by category.
                    IndependentTag tag = RevitVersionExtension.NewTag(doc, doc.ActiveView, new Reference(item), false, TagMode.TM_ADDBY_CATEGORY, TagOrientation.Horizontal, pt);
                    // The try block covers each tray on its own, so a failure on one tray is
                    // caught and the loop moves on to the next.
                    if (fs != null)
                        tag.ChangeTypeId(fs.Id);

                    //标注已加
                    WELROREN.Utils.LogicHelp.WriteMarkInfoToElement(tag, WELROREN.Utils.MarkType.CJ_CableTag);
                }
                catch
                { }
            }
        }

        // 获取桥架标记类型
        public static ElementId GetLabelCircleStyle(Document doc)
        {
            // Matches on the name containing the text, not on the full name. The first element
            // type that matches is returned.
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(ElementType));

            string typeLabel = "类型引线 - 圆圈";

            foreach (Element e in collector.ToElements())
            {
                if (e.Name.Contains(typeLabel))
                {
                    return e.Id;
                }
            }

            // When nothing matches, the first element type the collector lists is returned
            // instead, whatever kind it is.
            ElementType et = collector.ToElements()[0] as ElementType;
            return et.Id;
        }
        // 获取实心符号 标记类型
        public static ElementId GetLabelArrowStyle(Document doc)
        {
            // Same search as GetLabelCircleStyle, with a different name fragment.
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(ElementType));

            string typeLabel = "类型引线 - 实心";

            foreach (Element e in collector.ToElements())
            {
                if (e.Name.Contains(typeLabel))
                {
                    return e.Id;
                }
            }

            ElementType et = collector.ToElements()[0] as ElementType;
            return et.Id;
        }
        /// <summary>
        /// 返回标注点
        /// </summary>
        /// <param name="ele"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private XYZ localCenterPoint_Electrical(CableTray ele, XYZ cencor)
        {
            #region 获取管线关键信息
            PipeExtend<CableTray> pipeExtend = new PipeExtend<CableTray>(ele);
            string preFix = "";

            // The direction comes from the connector origins, so it runs from the start connector
            // to the end connector.
            XYZ direction = (pipeExtend.EndConnector.Origin - pipeExtend.StartConnector.Origin).Normalize();

            //自动判断风管的延伸方向
            XYZ DriectionVertical = RevitToolsHelp.GetVectorByHorizontal(direction);//获取长管方向

            // Index 0 is used as the tag length along the tray and index 1 as its height across
            // it.
            List<double> textLenList = markOper.GetCreatTagLength(preFix, doc);//标记类型长 宽

            // Doubled here and halved again where it is used, so the gap from the centre line is
            // the tray offset plus 20 mm.
            double offset = CommonHelp.GetOffsetH(ele) * 2;

            // Makes the perpendicular point toward +Y. If stepping 2 units along it lowers Y, it
            // is flipped. For a tray along X with a perpendicular of (0,-1,0), it becomes (0,1,0).
            if (cencor.Y > (cencor + DriectionVertical * 2).Y && Math.Abs(cencor.Y - (cencor + DriectionVertical * 2).Y) > 0.00001)
            {
                DriectionVertical = -1 * DriectionVertical;
            }
            else if (Math.Abs(cencor.Y - (cencor + DriectionVertical * 2).Y) < 0.00001)
            {
                // When the perpendicular has no Y part, which happens for a tray along Y, it is
                // made to point toward -X. So (1,0,0) becomes (-1,0,0).
                if (DriectionVertical.X > 0)
                {
                    DriectionVertical = -1 * DriectionVertical;
                }
            }

            //判断风管方向
            LocationCurve lc = ele.Location as LocationCurve;
            Line l = lc.Curve as Line;
            DuctMarkSet markSet = GetDuctMarkSetting();
            // Trays shorter than 1000 mm get no placement at all, and cableTag falls back to the
            // midpoint.
            if (l.Length < markSet.TubeLength / 304.8)
            {
                return null;
            }

            List<XYZ> pTagList = new List<XYZ>();
            List<XYZ> nTagList = new List<XYZ>();
            List<XYZ> onTagList = new List<XYZ>();

            // Builds four candidate points on each side. The name and size points sit half a tag
            // length back and forward along the tray. Each shift point lies two tag heights
            // further out from the tray.
            XYZ pTag = cencor + DriectionVertical * (offset / 2 + 20 / 304.8);
            XYZ pNameTag = pTag + -1 * direction * textLenList[0] / 2;
            XYZ pSizeTag = pTag + direction * textLenList[0] / 2;
            XYZ pNameShift = pNameTag + DriectionVertical * textLenList[1] * 2;
            XYZ pSizeShift = pSizeTag + DriectionVertical * textLenList[1] * 2;
            nTagList.Add(pNameTag);
            nTagList.Add(pSizeTag);
            nTagList.Add(pSizeShift);
            nTagList.Add(pNameShift);

            XYZ noTag = cencor + -1 * DriectionVertical * (offset / 2 + 20 / 304.8);
            XYZ noNameTag = noTag + -1 * direction * textLenList[0] / 2;
            XYZ noSizeTag = noTag + direction * textLenList[0] / 2;
            XYZ noNameShift = noNameTag + -1 * DriectionVertical * textLenList[1] * 2;
            XYZ noSizeShift = noSizeTag + -1 * DriectionVertical * textLenList[1] * 2;
            onTagList.Add(noNameTag);
            onTagList.Add(noSizeTag);
            onTagList.Add(noSizeShift);
            onTagList.Add(noNameShift);

            //标注坐标
            if (mFrmStrcutData.nSignLocation == 0)//上下无
            {
                // Values 0 and 1 scan the positive side and 2 the negative side. Any other value
                // leaves the list empty.
                pTagList = nTagList;
            }
            if (mFrmStrcutData.nSignLocation == 2)
            {
                pTagList = onTagList;
            }
            if (mFrmStrcutData.nSignLocation == 1)
            {
                pTagList = nTagList;
            }
            TagAvoidance.TagPositionFinder ps = new TagAvoidance.TagPositionFinder(m_uiApp);
            // The candidate points are used only for the scan. Its result is an offset vector
            // added to the tray midpoint, not one of the listed points.
            XYZ retpos = ps.GetAxisScanOffset(pTagList, new List<Element>() { ele });

            // A null scan result leaves the midpoint unchanged, so it is still returned rather
            // than null.
            if (retpos != null)
            {
                if (retpos != null)
                {
                    cencor += retpos;
                }
            }
            #endregion
            return cencor;
        }
    }
}
