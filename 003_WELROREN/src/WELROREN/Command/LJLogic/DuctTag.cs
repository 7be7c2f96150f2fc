/*
 * Tags ducts in the active Revit document and builds dimension chains for air terminals that line
 * up along ducts. TagAllDuct filters ducts by length and picks a tag point for each one: the
 * midpoint, a midpoint shifted by a TagPositionFinder scan in FindTheRightPoint, or a marker
 * result. It then hands the duct to a DuctIndependent instance that shares one FrmDuctIndependent
 * form, preset from the FrmDuctTagStruct settings. Ducts given the marker result are tagged
 * afterwards as parallel groups with staggered offsets. LinkWind groups terminals by the duct they
 * sit along, orders them, fits a reference line, collects crossing walls and grids from the host
 * and linked documents, and passes everything to ManageDimensionMark.
 */
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Mechanical;
using System.Windows.Forms;
using WELROREN.Command.FormCmd;
using WELROREN.Utils.FamilyHelp;
using Autodesk.Revit.DB.Plumbing;
using System.Windows;
using Autodesk.Revit.UI.Selection;
using RvtSelection = Autodesk.Revit.UI.Selection.Selection;
using Autodesk.Revit.DB.ExtensibleStorage;
using System.Collections;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI.Events;
using WELROREN;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.Analysis;
using Line = Autodesk.Revit.DB.Line;
using JalleNia.CloudFamily.RevitAPI2016;

namespace WELROREN.Command.LJLogic
{
    /// <summary>
    /// 标注风管
    /// </summary>
    public class DuctTag
    {
        private UIApplication m_uiApp;//界面UIApplication对象
        private Document m_doc;//文档对象
        /// <summary>
        /// Held in millimetres; TagAllDuct divides it by 304.8 to get feet, so ducts shorter than
        /// 800 mm (about 2.62 ft) are dropped before tagging.
        /// </summary>
        private double searchDistance = 800; //搜索距离，单位mm

        /// <summary>
        /// Settings source read by nearly every method. It must be non-null, because
        /// GetFontSetting, TagAllDuct, FindTheRightPoint and DrawLineWithTag dereference it without
        /// checks.
        /// </summary>
        private FormCmd.FrmDuctTagStruct mFrmCot = null;//单管标注对象

        /// <summary>
        /// Shared helper, used for parallel-duct grouping, tag size lookup by tag name, and the
        /// farthest-point search.
        /// </summary>
        private MarkOperation markOperation = new MarkOperation();

        /// <summary>
        /// Tolerance in feet used by ZLine, HorionLine and InclineLine to decide whether points fit
        /// a line. The constructor sets it to 200 mm, about 0.656 ft.
        /// </summary>
        double spanDistance;//点到直线的距离容差

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="m_uiApp">界面UIApplication对象</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DuctTag(UIApplication m_uiApp, WELROREN.Command.FormCmd.FrmDuctTagStruct mFrmStrcutData)
        {

            this.m_uiApp = m_uiApp;
            // The document is cached once here, and all later collectors, transactions and tags in
            // this object work on it.
            this.m_doc = m_uiApp.ActiveUIDocument.Document;
            mFrmCot = mFrmStrcutData;

            spanDistance = NumbericTools.mmToFeet(200);
        }

        /// <summary>
        /// 获得字体样式
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CommonFont GetFontSetting()
        {
            // Only FontHeight comes from the settings; the other values are fixed. TagAllDuct
            // reads LeadDistance and TubeDistance, and ModiFont reads FontHeight.
            CommonFont font = new CommonFont();
            font.Font = "黑体";

            font.FontHeight = mFrmCot.nFontSize;
            font.FontGWRotia = 0.7;
            font.Align = "居左";
            font.LeadRotia = 1.1;
            font.Presice = "1";
            font.LeadDistance = 2;
            font.TubeDistance = 2;
            return font;
        }

        /// <summary>
        /// 获得引线或管线放大之后的距离
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetTansferDistance(double oriDistance, int factor = 30)
        {
            // Plain multiplication, e.g. a LeadDistance of 2 with the default factor 30 gives 60.
            return oriDistance * factor;
        }

        //----V1.1.6
        /// <summary>
        /// 标注风管
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TagAllDuct(WELROREN.Units.WindowHandle _wndRevit, List<Element> listElem)
        {
            // An empty selection returns before the progress bar is created or shown.
            if (listElem.Count == 0)
                return;
            List<Duct> allDuct = new List<Duct>();
            double disRange = searchDistance;//风管长度应大于800mm，否则不标注

            //筛选符合条件的风管
            foreach (Element elem in listElem)
            {
                // Risers fall into this empty branch, so they are neither tagged nor counted by
                // the progress bar.
                if (RevitToolsHelp.isRiserPiping(elem))
                {
                }

                else if (elem is Duct)
                {
                    LocationCurve lc = elem.Location as LocationCurve;
                    Curve cv = lc.Curve;
                    // Curve length is in feet, so the 800 mm threshold becomes 800 / 304.8 ≈ 2.62
                    // ft.
                    if (cv.Length < disRange / 304.8)
                        continue; //风管长度应大于800mm，否则不标注
                    allDuct.Add(elem as Duct);
                }
            }

            CommonFont font = GetFontSetting();

            //进度条
            WELROREN.Utils.ProgressBar.FormProgressBar processBar = new WELROREN.Utils.ProgressBar.FormProgressBar(allDuct.Count, "LJTagDuct");
            processBar.Text = "风管标注";
            processBar.ShowInTaskbar = false;
            processBar.Show(_wndRevit);

            // The null selection and the single elemSetID are passed to every DuctIndependent
            // created below, so the element set is shared across all of them.
            Autodesk.Revit.UI.Selection.Selection select = null;
            UIDocument uidoc = m_uiApp.ActiveUIDocument;
            ElementSet elemSetID = new ElementSet();
            double jushi = 1;//标注间距
            double jushiVerticle = 1;//标注间距

            // One form instance is configured here and shared by every DuctIndependent. Any
            // radio-button change made during the loop carries over to later ducts unless it is
            // restored.
            WelviVio.HVAC.FrmDuctIndependent frmCot = new WelviVio.HVAC.FrmDuctIndependent();
            frmCot.chbCode.Checked = mFrmCot.nSystem == 1 ? true : false;
            frmCot.chbAir.Checked = mFrmCot.nBlowingRate == 1 ? true : false;
            frmCot.chbSize.Checked = mFrmCot.nSize == 1 ? true : false;
            frmCot.chbSpeed.Checked = mFrmCot.nWindSpeed == 1 ? true : false;
            frmCot.chbLevel.Checked = mFrmCot.nLevel == 1 ? true : false;


            frmCot.cbmLevel.SelectedIndex = mFrmCot.nLevelLocation;

            frmCot.rboSingle.Checked = true;
            frmCot.rboNoLine.Checked = true;
            frmCot.rboUpLine.Checked = mFrmCot.nLineUp == 1 ? true : false;
            frmCot.rboOnLine.Checked = mFrmCot.nLineOn == 1 ? true : false;
            frmCot.rboDownLine.Checked = mFrmCot.nLineDown == 1 ? true : false;
            // The scaled distances go onto the shared form's font, e.g. 2 × 30 = 60 for both lead
            // and tube distance.
            frmCot.commFont.LeadDistance = GetTansferDistance(font.LeadDistance);
            frmCot.commFont.TubeDistance = GetTansferDistance(font.TubeDistance);

            // Holds ducts for which FindTheRightPoint returned the marker (10000,0,0) in optimize
            // mode; they are tagged later as parallel groups.
            List<Duct> ductOverSetLength = new List<Duct>();
            foreach (Duct theDuct in allDuct)
            {

                LocationCurve lc = theDuct.Location as LocationCurve;
                Line locLine = lc.Curve as Line;
                // The tag anchor is the midpoint of the duct's location line.
                XYZ locPoint = (locLine.GetEndPoint(0) + locLine.GetEndPoint(1)) / 2;

                // Any exception for one duct is swallowed by the empty catch, so the remaining
                // ducts are still processed; the progress step is counted before the work.
                try
                {
                    processBar.AddStep();

                    DuctIndependent duct_algorism = new DuctIndependent(m_doc, select, m_uiApp, uidoc, frmCot, locPoint, elemSetID, jushi, jushiVerticle);
                    XYZ result = null;
                    // In on-line mode the tag goes at the midpoint and no collision search is
                    // done.
                    if (frmCot.rboOnLine.Checked)
                    {
                        result = locPoint;
                    }
                    else
                    {
                        // Returns null when the duct is too short, the origin when the scan found
                        // a zero offset with optimize off, (10000,0,0) for a zero offset with
                        // optimize on, and otherwise a shifted point.
                        result = FindTheRightPoint(theDuct, locPoint, ref duct_algorism);
                    }
                    if (result != null)
                    {
                        duct_algorism.GlobalPoint = result;
                        // The origin result means no free space was found on the chosen side, so
                        // the tag is placed at the midpoint with the leader side flipped: up
                        // becomes down, and anything else becomes up.
                        if (mFrmCot.nLineOptimize == 0 && result.DistanceTo(new XYZ(0, 0, 0)) == 0)
                        {
                            duct_algorism.GlobalPoint = locPoint;
                            bool wasUp = duct_algorism.frm.rboUpLine.Checked;
                            bool wasDown = duct_algorism.frm.rboDownLine.Checked;

                            if (frmCot.rboUpLine.Checked)
                            {
                                duct_algorism.frm.rboDownLine.Checked = true;
                                duct_algorism.frm.rboUpLine.Checked = false;
                            }
                            else
                            {
                                duct_algorism.frm.rboDownLine.Checked = false;
                                duct_algorism.frm.rboUpLine.Checked = true;
                            }
                            // The finally block restores the shared form's buttons, so the flip
                            // applies only to this duct even if SetDuctTag throws.
                            try
                            {
                                duct_algorism.SetDuctTag(theDuct, result);
                            }
                            finally
                            {
                                duct_algorism.frm.rboUpLine.Checked = wasUp;
                                duct_algorism.frm.rboDownLine.Checked = wasDown;
                            }
                            continue;

                        }
                        else if (mFrmCot.nLineOptimize == 1 && result.DistanceTo(new XYZ(10000, 0, 0)) == 0)
                        {

                            // Deferred ducts are not tagged in this loop; the parallel pass below
                            // handles them.
                            ductOverSetLength.Add(theDuct);
                            continue;
                        }
                    }
                    else
                    {
                        continue;
                    }
                    // Reached only for a non-null result with no special case; GlobalPoint already
                    // holds the chosen point and null is passed as the tag point.
                    duct_algorism.SetDuctTag(theDuct, null);
                }
                catch
                {

                }
            }

            //长度不同风管平行线处理
            if (mFrmCot.nLineOptimize == 1 && ductOverSetLength.Count > 0) //如果有平行风管
            {
                // Splits the deferred ducts into lists of parallel ducts; empty lists are skipped
                // below.
                List<List<Element>> parallelDuct = markOperation.GetParallelDuct(m_doc, ductOverSetLength.ToList<Element>());
                foreach (List<Element> eachList in parallelDuct)
                {
                    if (eachList.Count == 0)
                        continue;
                    // The first duct of each group supplies the DuctIndependent, the width and the
                    // cross direction used for every duct in the group.
                    Duct dontChange = eachList.First() as Duct;
                    LocationCurve lc = dontChange.Location as LocationCurve;
                    Line locLine = lc.Curve as Line;
                    XYZ locPoint = (locLine.GetEndPoint(0) + locLine.GetEndPoint(1)) / 2;
                    DuctIndependent duct_algorism = new DuctIndependent(m_doc, select, m_uiApp, uidoc, frmCot, locPoint, elemSetID, jushi, jushiVerticle);
                    duct_algorism.GlobalPoint = locPoint;
                    duct_algorism.ListDuct = new List<Duct>() { dontChange };

                    PipeExtend<Duct> pp = new PipeExtend<Duct>(dontChange);
                    double radius = pp.GetWeightOrDiameter();


                    XYZ ductVec = (pp.EndConnector.Origin - pp.StartConnector.Origin).Normalize();
                    XYZ ductCrossVec = RevitToolsHelp.GetVectorByHorizontal(ductVec);
                    // Orients the cross vector so its Y component is not negative. When Y is about
                    // zero, it points toward -X. For example, (0,-1,0) becomes (0,1,0), and
                    // (1,0,0) becomes (-1,0,0).
                    if (locPoint.Y > (locPoint + ductCrossVec * 2).Y && Math.Abs(locPoint.Y - (locPoint + ductCrossVec * 2).Y) > 0.00001)
                    {
                        ductCrossVec = -1 * ductCrossVec;
                    }
                    else if (Math.Abs(locPoint.Y - (locPoint + ductCrossVec * 2).Y) < 0.00001)
                    {
                        if (ductCrossVec.X > 0)
                        {
                            ductCrossVec = -1 * ductCrossVec;
                        }
                    }


                    // Count starts at the group size and drops by one per duct, so the first duct
                    // is pushed farthest out. With 3 ducts the extra offsets are 600×3, 600×2 and
                    // 600×1 mm, so the tags do not overlap.
                    int count = eachList.Count;

                    foreach (Element ductHere in eachList)
                    {
                        // Each duct's own midpoint and start-to-end direction are used, so the 300
                        // mm shift along the duct follows that duct, while the sideways offset
                        // uses the first duct's width.
                        XYZ locPointNow = ((ductHere.Location as LocationCurve).Curve as Line).GetEndPoint(0).Add(((ductHere.Location as LocationCurve).Curve as Line).GetEndPoint(1)) / 2;
                        ductVec = (((ductHere.Location as LocationCurve).Curve as Line).GetEndPoint(1) - ((ductHere.Location as LocationCurve).Curve as Line).GetEndPoint(0)).Normalize();
                        // GlobalPoint is the unshifted midpoint, and the shifted point is passed
                        // as the tag position.
                        duct_algorism.GlobalPoint = locPointNow;
                        if (frmCot.rboUpLine.Checked)
                        {
                            locPointNow += ductCrossVec * (radius / 2 + 600 * count / 304.8);
                            locPointNow += ductVec * NumbericTools.mmToFeet(300);
                        }
                        if (frmCot.rboDownLine.Checked)
                        {
                            locPointNow += -ductCrossVec * (radius / 2 + 600 * count / 304.8);
                            locPointNow += ductVec * NumbericTools.mmToFeet(300);
                        }
                        // Sets the line option on the shared form before each tag in this pass; it
                        // is not reset afterwards.
                        frmCot.rboLine.Checked = true;
                        frmCot.rboLine.Enabled = true;
                        duct_algorism.SetDuctTag(ductHere as Duct, locPointNow);
                        count -= 1;
                    }
                }
            }
        }

        /// <summary>
        /// 查找管道附近的其他图元，以避免与引线相交
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private XYZ FindTheRightPoint(Duct theDuct, XYZ locPoint, ref DuctIndependent duct_algorism)
        {
            // Builds a rectangle beside the duct where the tag would sit, on the side chosen by
            // the settings. A TagPositionFinder scan of that rectangle, excluding the duct itself,
            // gives the offset that turns into a tag point or one of the marker results that
            // TagAllDuct branches on.
            PipeExtend<Duct> pp = new PipeExtend<Duct>(theDuct);
            String tagName = duct_algorism.GetTagNameNew(theDuct);
            XYZ vec = (pp.EndConnector.Origin - pp.StartConnector.Origin).Normalize();
            XYZ crossVec = RevitToolsHelp.GetVectorByHorizontal(vec);
            // By its use below, ll[0] is the extent along the duct (split half on each side of the
            // midpoint) and ll[1] is doubled for the extent outward from the duct.
            List<double> ll = markOperation.GetCreatTagLength(tagName, m_doc);
            double radius = pp.GetWeightOrDiameter();
            // Same orientation rule as in the parallel pass of TagAllDuct: the cross vector ends
            // up with non-negative Y, or points toward -X when Y is about zero.
            if (locPoint.Y > (locPoint + crossVec * 2).Y && Math.Abs(locPoint.Y - (locPoint + crossVec * 2).Y) > 0.00001)
            {
                crossVec = -1 * crossVec;
            }
            else if (Math.Abs(locPoint.Y - (locPoint + crossVec * 2).Y) < 0.00001)//等于0
            {
                if (crossVec.X > 0)
                {
                    crossVec = -1 * crossVec;
                }
            }

            //判断风管长度
            LocationCurve lc = theDuct.Location as LocationCurve;
            Line locLine = lc.Curve as Line;

            DuctMarkSet pipeSet = GetDuctMarkSetting();

            // TubeLength is a fixed 1000 mm, so a duct of 900 mm passes TagAllDuct's 800 mm filter
            // but returns null here and gets no tag.
            if (locLine.Length < pipeSet.TubeLength / 304.8)
                return null;

            List<XYZ> listCheck = new List<XYZ>();
            List<XYZ> listUp = new List<XYZ>();
            List<XYZ> listDown = new List<XYZ>();


            // The upper rectangle starts 20 mm beyond half the duct width, is ll[0] wide and
            // centred on the midpoint, and reaches 2×ll[1] outward; its corners are listed in loop
            // order.
            XYZ startPointUp = locPoint + crossVec * (radius / 2 + NumbericTools.mmToFeet(20));
            XYZ endPointUp = startPointUp + -vec * ll[0] / 2;
            XYZ startPointDown = startPointUp + vec * ll[0] / 2;


            XYZ tempPointUp = endPointUp + crossVec * ll[1] * 2;
            XYZ tempPointDown = startPointDown + crossVec * ll[1] * 2;

            listUp.Add(endPointUp);
            listUp.Add(startPointDown);
            listUp.Add(tempPointDown);
            listUp.Add(tempPointUp);

            // Mirror image of the upper rectangle on the -crossVec side.
            XYZ startPointUpDown = locPoint + -crossVec * (radius / 2 + NumbericTools.mmToFeet(20));
            XYZ endPointUpDown = startPointUpDown + -vec * ll[0] / 2;
            XYZ startPointDownDown = startPointUpDown + vec * ll[0] / 2;

            //设置下方引线端点
            XYZ endPointUpTemp = endPointUpDown + -crossVec * (ll[1]) * 2;
            XYZ startPointDownTemp = startPointDownDown + -crossVec * (ll[1]) * 2;

            listDown.Add(endPointUpDown);
            listDown.Add(startPointDownDown);
            listDown.Add(startPointDownTemp);
            listDown.Add(endPointUpTemp);

            //点引线方式设置
            if (mFrmCot.nLineUp == 1)
            {
                listCheck = listUp;
            }
            if (mFrmCot.nLineDown == 1)
            {
                listCheck = listDown;
            }
            if (mFrmCot.nLineOn == 1)
            {
                listCheck = listUp;
            }

            TagAvoidance.TagPositionFinder vv = new TagAvoidance.TagPositionFinder(m_uiApp);
            XYZ offset = vv.GetAxisScanOffset(listCheck, new List<Element>() { theDuct });


            // A null offset keeps the midpoint. An offset shorter than 0.001 ft gives a marker
            // chosen by nLineOptimize, and any other offset shifts the midpoint.
            if (offset != null)
            {
                if (mFrmCot.nLineOptimize == 1 && offset.DistanceTo(new XYZ(0, 0, 0)) < 0.001)
                    return new XYZ(10000, 0, 0);
                else if (mFrmCot.nLineOptimize == 0 && offset.DistanceTo(new XYZ(0, 0, 0)) < 0.001)
                    return new XYZ(0, 0, 0);
                else if (offset != null)
                {
                    locPoint = locPoint + offset;
                }
            }
            return locPoint;
        }

        //----V1.1.6
        /// <summary>
        /// 风管连接引线
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LinkWind(List<Element> elems = null, List<Element> elemsWind = null)
        {
            //获得分组的风管
            List<List<Element>> listGroup = GetParallelSysistemDuct(elems, elemsWind);
            // Null means no terminals were found in the view. Single-element groups are skipped,
            // and the empty catch drops a failing group without stopping the others.
            if (listGroup == null)
                return;
            foreach (List<Element> eachList in listGroup)
            {
                if (eachList.Count == 1)
                    continue;

                try
                {
                    //计算并生成
                    DrawLineWithTag(eachList);
                }
                catch (Exception ex)
                {

                }
            }
        }

        //----V1.1.6
        /// <summary>
        /// 根据用户选择确定水平、铅直或倾斜线
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<XYZ> GetLocationAndZplane(List<Element> eachList)
        {
            List<XYZ> pts = new List<XYZ>();
            // Every point is flattened to the first element's Z. Each element must be a
            // FamilyInstance with a LocationPoint, or the foreach cast and the property access
            // fail.
            double z = ((eachList.First().Location as LocationPoint).Point).Z;

            foreach (FamilyInstance f in eachList)
            {
                XYZ tempPt = ((f as FamilyInstance).Location as LocationPoint).Point;
                pts.Add(new XYZ(tempPt.X, tempPt.Y, z));
            }
            return pts;
        }

        //----V1.1.6
        /// <summary>
        /// 判断是否为铅直面
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Line ZLine(List<XYZ> pts)
        {
            // Accepts the points only if each lies within spanDistance of an unbound line along X
            // through the first point. For example, (0,0) and (10,0.3) ft give a distance of 0.3,
            // which is below 0.656, so the line is returned.
            XYZ oriPt = pts.FirstOrDefault();
            Line line = Line.CreateUnbound(oriPt, new XYZ(1, 0, 0));
            foreach (XYZ varPt in pts)
            {
                if (line.Distance(varPt) > spanDistance)
                {
                    return null;
                }
            }
            return Line.CreateUnbound(oriPt, new XYZ(1, 0, 0));
        }

        //----V1.1.6
        /// <summary>
        /// 判断是否为水平面
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Line HorionLine(List<XYZ> pts)
        {
            // Same test as ZLine, but with the line along Y through the first point.
            XYZ oriPt = pts.FirstOrDefault();
            Line line = Line.CreateUnbound(oriPt, new XYZ(0, 1, 0));
            foreach (XYZ varPt in pts)
            {
                if (line.Distance(varPt) > spanDistance)
                {
                    return null;
                }
            }
            return Line.CreateUnbound(oriPt, new XYZ(0, 1, 0));
        }

        //----V1.1.6
        /// <summary>
        /// 判断是否为倾斜面
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Line InclineLine(List<XYZ> pts)
        {
            // Fallback fit: an unbound line through the first and last points, accepted when every
            // point is within spanDistance of it.
            XYZ oriPt = pts.FirstOrDefault();
            XYZ endPt = pts.Last();
            Line line = Line.CreateUnbound(oriPt, endPt - oriPt);
            foreach (XYZ varPt in pts)
            {
                if (line.Distance(varPt) > spanDistance)
                {
                    return null;
                }
            }
            return Line.CreateUnbound(oriPt, endPt - oriPt);
        }

        //----V1.1.6
        /// <summary>
        /// 获取指定的结构
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Line GetTheRightLine(List<Element> eachList)
        {
            // Tries the X-direction line, then the Y-direction line, then the first-to-last line,
            // and returns the first that fits. It returns null when none fits.
            List<XYZ> pts = GetLocationAndZplane(eachList);
            if (ZLine(pts) != null)
            {
                return ZLine(pts);
            }
            else if (HorionLine(pts) != null)
            {
                return HorionLine(pts);
            }
            else if (InclineLine(pts) != null)
            {
                return InclineLine(pts);
            }
            return null;
        }

        //----V1.1.6
        /// <summary>
        /// 获取直径的最大值
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private double GetMaxDiamater(List<Element> eachList)
        {
            // The result is never below 800 mm in feet, and non-Duct items are skipped. For groups
            // of view-collected terminals, which are FamilyInstances rather than Ducts, it returns
            // exactly 800 mm.
            double minDuct = NumbericTools.mmToFeet(800);
            foreach (Element ductHere in eachList)
            {
                if (!(ductHere is Duct))
                    continue;
                PipeExtend<Duct> ductExtend = new PipeExtend<Duct>(ductHere as Duct);
                if (ductExtend.GetWeightOrDiameter() > minDuct)
                {
                    minDuct = ductExtend.GetWeightOrDiameter();
                }
            }
            return minDuct;
        }

        //----V1.1.6
        /// <summary>
        /// 画线
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DrawLineWithTag(List<Element> eachList)
        {
            double maxWidth = NumbericTools.mmToFeet(800);

            maxWidth = GetMaxDiamater(eachList);

            // The first and last elements of the ordered group, flattened to Z=0, give the span
            // direction, and dirc is a horizontal vector perpendicular to it.
            XYZ elemLoc1 = CommonHelp.SetZValue((eachList.First().Location as LocationPoint).Point, 0);
            XYZ elemLoc2 = CommonHelp.SetZValue((eachList.Last().Location as LocationPoint).Point, 0);
            XYZ jushiDis = (elemLoc2 - elemLoc1).Normalize();
            XYZ dirc = RevitToolsHelp.GetVectorByHorizontal(jushiDis);
            //找出移动方向
            List<double> ll = markOperation.GetCreatTagLength("风管引出1-水平", m_doc);   //（水平、倾斜引线都适用）
            //先测试出方向（上方还是下方）
            XYZ pp = elemLoc1 + dirc * (ll[1] * 2 + maxWidth / 2);
            XYZ pp2 = elemLoc2 + dirc * (ll[1] * 2 + maxWidth / 2);

            TagAvoidance.TagPositionFinder vv = new TagAvoidance.TagPositionFinder(m_uiApp);
            // Probes the rectangle between the two terminals and their offset points. If anything
            // is hit, the dimension side flips to the opposite direction.
            List<Element> ductUp = vv.GetHitElements(new List<XYZ>() { elemLoc1, elemLoc2, pp2, pp }, m_doc, true);

            if (ductUp.Count > 0)
            {
                dirc = -dirc;
            }
            //水平
            XYZ elemLoc1Horizontal = ((eachList.First().Location as LocationPoint).Point);
            // The second point takes the first point's Z, so lineTo is horizontal at the first
            // terminal's elevation.
            XYZ elemLoc2Horizontal = CommonHelp.SetZValue((eachList.Last().Location as LocationPoint).Point, elemLoc1Horizontal.Z);
            //判断在哪个面投影
            Line line = GetTheRightLine(eachList);

            //获得引线上的点
            XYZ ptCenter1 = elemLoc1 + dirc * (ll[1] * 2 + maxWidth / 2);
            XYZ line1Project = line.Project(ptCenter1).XYZPoint;
            // A horizontal vector from the reference line to the offset point; both ends share Z,
            // so its Z component is zero.
            XYZ vecModelAndLeadLine = ptCenter1 - new XYZ(line1Project.X, line1Project.Y, ptCenter1.Z);

            bool DrawReferPlane = mFrmCot.nWallDis == 1 ? true : false;
            bool DrawGrid = mFrmCot.nGridDis == 1 ? true : false;
            string disValue = mFrmCot.dGridWindGapDis.ToString();

            List<Element> listTobeDims = new List<Element> { };

            Line lineTo = Line.CreateBound(elemLoc1Horizontal, elemLoc2Horizontal);

            // The group's span flattened to Z=0. Walls and grids are kept when their flattened
            // lines give a non-null intersection with it.
            LineExtend lineExtend = new LineExtend(GetZ0Line(lineTo));

            var linkInstances = WELROREN.Utils.LogicHelp.GetLinkedDocuments(m_doc).Select(l => l.Document);

            //提取墙
            if (DrawReferPlane == true)
            {
                // Host walls are limited to the active view and need a straight location line.
                // Walls in linked documents come from the whole document, and failures there are
                // skipped by the catch.
                FilteredElementCollector elementCollector = new FilteredElementCollector(m_doc, m_doc.ActiveView.Id);
                List<Element> referencePlane = elementCollector.OfCategory(BuiltInCategory.OST_Walls).ToElements().ToList();
                foreach (Element element in referencePlane)
                {
                    LocationCurve lcCurve = element.Location as LocationCurve;
                    Line line1 = lcCurve.Curve as Line;
                    if (line1 != null && lineExtend.IntersectionPoint(GetZ0Line(line1)) != null)
                        listTobeDims.Add(element);
                }
                foreach (Document linkDoc in linkInstances)
                {
                    List<Wall> referenceP = GetElementsFromCurrentView<Wall>(linkDoc);
                    foreach (Wall r in referenceP)
                    {
                        try
                        {

                            LocationCurve lcCurve = r.Location as LocationCurve;
                            Line line1 = lcCurve.Curve as Line;
                            if (lineExtend.IntersectionPoint(GetZ0Line(line1)) != null)
                                listTobeDims.Add(r);

                        }
                        catch
                        {

                        }


                    }
                }

            }
            //提取轴网
            if (DrawGrid == true)
            {
                // Grids follow the same rule as walls: host grids come from the active view, and
                // linked grids come from the whole linked document.
                FilteredElementCollector elementCollector = new FilteredElementCollector(m_doc, m_doc.ActiveView.Id);
                List<Element> gridList = elementCollector.OfCategory(BuiltInCategory.OST_Grids).ToElements().ToList();
                foreach (Element element in gridList)
                {
                    Line line1 = (element as Grid).Curve as Line;
                    if (lineExtend.IntersectionPoint(GetZ0Line(line1)) != null)
                        listTobeDims.Add(element);
                }
                foreach (Document linkDoc in linkInstances)
                {
                    List<Grid> grid = GetElementsFromCurrentView<Grid>(linkDoc);
                    foreach (Grid r in grid)
                    {

                        Line line1 = r.Curve as Line;
                        if (lineExtend.IntersectionPoint(GetZ0Line(line1)) != null)
                            listTobeDims.Add(r);

                    }
                }
            }
            //尺寸标注
            ManageDimensionMark dimSet = new ManageDimensionMark(m_uiApp.ActiveUIDocument, false);
            List<FamilyInstance> tempExtend = new List<FamilyInstance>();

            //将风管添加到listElements中
            foreach (Element e in eachList)
            {
                // Terminals are appended after any walls and grids, so listTobeDims lists walls,
                // then grids, then terminals, while tempExtend holds only the terminals.
                tempExtend.Add(e as FamilyInstance);
                listTobeDims.Add(e);

            }
            dimSet.SetElementsDimension(listTobeDims, DrawReferPlane, line, tempExtend, NumbericTools.mmToFeet(Convert.ToDouble(disValue) * 1000), vecModelAndLeadLine);
        }

        //----V1.1.6
        /// <summary>
        /// 提取文档中指定类型的元素
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<T> GetElementsFromCurrentView<T>(Document theDoc)
        {
            // No view filter is applied, so every element of class T in the document is returned.
            // T must be a Revit element class accepted by OfClass.
            Type typeTemp = typeof(T);
            FilteredElementCollector elementCollector = new FilteredElementCollector(theDoc);
            elementCollector.OfClass(typeTemp);
            return elementCollector.Cast<T>().ToList();
        }

        //----V1.1.6
        /// <summary>
        /// 获取zero高度平面的线
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Line GetZ0Line(Line theLine)
        {
            // Drops Z from both ends. A vertical line collapses to a single point, which
            // Line.CreateBound rejects.
            XYZ startPt = CommonHelp.SetZValue((theLine as Curve).GetEndPoint(0), 0);
            XYZ endPt = CommonHelp.SetZValue((theLine as Curve).GetEndPoint(1), 0);
            return Line.CreateBound(startPt, endPt);
        }

        //----V1.1.6
        /// <summary>
        /// 获取同系统管段的点合集
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<List<Element>> GetParallelSysistemDuct(List<Element> elems = null, List<Element> elemsWind = null)
        {
            List<Element> sourcesDN = new List<Element>();
            List<Element> sourcesDuctTerminal = new List<Element>();
            // With no arguments, air terminals from the active view go into sourcesDN and duct
            // curves into sourcesDuctTerminal; with no terminals the result is null. Otherwise the
            // two arguments are used as given.
            if (elems == null && elemsWind == null)
            {
                FilteredElementCollector collector = new FilteredElementCollector(m_doc, m_doc.ActiveView.Id);
                sourcesDN = collector.OfCategory(BuiltInCategory.OST_DuctTerminal).ToElements().ToList();
                if (sourcesDN.Count == 0)
                {
                    return null;
                }
                FilteredElementCollector collectorOST_DuctTerminal = new FilteredElementCollector(m_doc, m_doc.ActiveView.Id);
                sourcesDuctTerminal = collectorOST_DuctTerminal.OfCategory(BuiltInCategory.OST_DuctCurves).ToElements().ToList();
            }
            else
            {
                sourcesDN = elems;
                sourcesDuctTerminal = elemsWind;
            }

            //获取连接的，分组
            List<List<Element>> parallelDuct = markOperation.GetParallelDuct(m_doc, sourcesDuctTerminal);

            //开始分组
            List<List<Element>> retSource = new List<List<Element>>();
            // Holds the ids of terminals already claimed, so each terminal joins only the first
            // duct group that reaches it.
            List<int> haveContain = new List<int>();
            //判断是否在管线路径上，找到离直线距离最近的一个
            foreach (List<Element> varList in parallelDuct)
            {
                List<Element> listOfEach = new List<Element>();
                foreach (Element ele in varList)
                {
                    LineExtend line1 = new LineExtend((((ele.Location as LocationCurve).Curve) as Line));
                    LineExtend projectLine = new LineExtend(CommonHelp.SetZValue(line1.StartPoint, 0), CommonHelp.SetZValue(line1.EndPoint, 0));
                    PipeExtend<Duct> pp = new PipeExtend<Duct>(ele as Duct);
                    // The threshold is the full width plus 100 mm, e.g. a 400 mm duct admits
                    // terminals within 500 mm (about 1.64 ft) of its flattened line.
                    double radius = pp.GetWeightOrDiameter() + NumbericTools.mmToFeet(100);
                    foreach (Element varEle in sourcesDN)
                    {
                        //防止重复添加
                        if (haveContain.Contains(varEle.Id.IntegerValue))
                            continue;
                        //判断（投影到z=0平面）是否在直径+100mm范围以内
                        XYZ curPoint = CommonHelp.SetZValue((varEle.Location as LocationPoint).Point, 0);
                        //包含入
                        if (projectLine.GetDistance(curPoint) < radius)
                        {
                            haveContain.Add(varEle.Id.IntegerValue);
                            listOfEach.Add(varEle);
                        }
                    }
                }
                if (listOfEach.Count > 0)
                {
                    // Only groups that claimed at least one terminal are kept, each ordered by
                    // GetLeftEach.
                    retSource.Add(GetLeftEach(listOfEach));
                }
            }
            return retSource;
        }

        //----V1.1.6
        /// <summary>
        /// 管线的顺序连接
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<Element> GetLeftEach(List<Element> sources)
        {
            // One or two elements need no ordering and are returned unchanged.
            if (sources.Count == 2 || sources.Count == 1)
            {
                return sources;
            }
            List<Element> retList = new List<Element>();
            List<XYZ> ptList = new List<XYZ>();
            foreach (Element varEle in sources)
            {
                XYZ tempPt = CommonHelp.SetZValue((varEle.Location as LocationPoint).Point, 0);
                ptList.Add(tempPt);
            }
            //查找最远的两个点（首尾相连）
            List<XYZ> pairPoints = markOperation.GetFarestTwoPoints(ptList);
            // The start element is the one within 0.001 ft of the first of the two farthest
            // points, and minDis starts at the distance between those two points.
            double minDis = 0;
            XYZ startPt = null;
            foreach (Element varEle in sources) //先找到起始点
            {
                startPt = CommonHelp.SetZValue((varEle.Location as LocationPoint).Point, 0);
                if (startPt.DistanceTo(pairPoints[0]) < 0.001)
                {
                    retList.Add(varEle);
                    minDis = pairPoints[0].DistanceTo(pairPoints[1]);
                    break;
                }
            }
            // Each pass adds the unadded element nearest to the start point, then resets minDis.
            // Points at 0, 5 and 2 along a line come out as 0, 2, 5; running one pass per source
            // gives enough passes to place every element.
            foreach (Element varEle in sources)   //再找到下一个离他最近的点，开始逐层外推
            {
                Element templementEle = retList.Last();
                foreach (Element innerEle in sources)
                {
                    if (retList.Contains(innerEle))
                        continue;
                    XYZ innerPt = CommonHelp.SetZValue((innerEle.Location as LocationPoint).Point, 0);
                    double tempDis = innerPt.DistanceTo(startPt);
                    XYZ tempVec = (innerPt - startPt).Normalize();
                    if (tempDis <= minDis)  //==判断临界，防止为最远点
                    {
                        templementEle = innerEle;
                        minDis = tempDis;
                    }
                }
                if (!retList.Contains(templementEle))
                {
                    retList.Add(templementEle);
                    minDis = pairPoints[0].DistanceTo(pairPoints[1]);
                }
            }
            return retList;
        }

        //----V1.1.6
        /// <summary>
        /// 计算一组管线的半径最大值
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private double GetMaxRadius(List<XYZ> listPt)
        {
            // Returns 0 for no points or no duct hits; otherwise the largest width or diameter
            // among the ducts hit inside the polygon.
            if (listPt.Count == 0)
                return 0;
            TagAvoidance.TagPositionFinder vv = new TagAvoidance.TagPositionFinder(m_uiApp);
            List<Element> justCheckID = vv.GetHitElements(listPt, m_doc, false);

            List<double> disters = new List<double>();
            foreach (Element ee in justCheckID)
            {
                if (ee is Duct)
                {
                    Duct varDuct = ee as Duct;
                    PipeExtend<Duct> disExtend = new PipeExtend<Duct>(varDuct);
                    double dis = disExtend.GetWeightOrDiameter();
                    disters.Add(dis);
                }
            }
            //选出最大的
            if (disters.Count > 0)
            {
                disters.Sort();
                return disters.Last();
            }
            return 0;
        }

        //----V1.1.6
        /// <summary>
        /// 上下轮廓点
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<XYZ> GetCorePoints(XYZ StartPoint, XYZ EndPoint)
        {
            // Offsets the two-point segment by ±800 mm and returns the corners in loop order
            // (upper start, upper end, lower end, lower start), forming a band 1600 mm wide.
            double boxLength = NumbericTools.mmToFeet(800);
            IList<XYZ> zSetUp = new List<XYZ>();
            IList<XYZ> zSetDown = new List<XYZ>();
            List<XYZ> sourceList = new List<XYZ>();
            sourceList.Add(StartPoint);
            sourceList.Add(EndPoint);
            CommonHelp.OffsetCurve(sourceList, boxLength, out zSetUp, 0);
            CommonHelp.OffsetCurve(sourceList, -boxLength, out zSetDown, 0);
            List<XYZ> listRetGrid = new List<XYZ>() { zSetUp[0], zSetUp[1], zSetDown[1], zSetDown[0] };
            return listRetGrid;


        }

        //----V1.1.6
        /// <summary>
        /// 修改字体尺寸
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ModiFont()
        {
            CommonFont fonTemp = GetFontSetting();

            double fontHeight = fonTemp.FontHeight;
            // Sizes of 0.1 or below are ignored; the value is passed on as millimetres.
            if (fontHeight > 0.1)
            {
                DoAddTextTypeParameter(m_doc, fontHeight);
            }
        }

        //----V1.1.6
        /// <summary>
        /// 向textstyle族中添加字体参数，value以mm单位
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DoAddTextTypeParameter(Document doc, double valueMm)
        {
            // Any exception from editing or reloading the family is caught and dropped.
            try
            {
                List<string> listFam = new List<string>();
                listFam.Add("LJ_TextStyle_大字");
                ModifyTextTypeParams(listFam, doc, valueMm);
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        //----V1.1.6
        /// <summary>
        /// 修改族属性
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ModifyTextTypeParams(List<string> listFam, Document doc, double valueMm)
        {
            foreach (string famName in listFam)
            {
                Family fam = GetOneFamilyByName(doc, famName);
                if (fam == null)
                    continue;
                // EditFamily opens the family for editing and cannot run while the project
                // document has an open transaction, so ModiFont must be called outside one.
                Document newDoc = fam.Document.EditFamily(fam);   //在族里面修改
                FilteredElementCollector collector = new FilteredElementCollector(newDoc);
                collector.OfClass(typeof(TextElement));
                Transaction trans = new Transaction(newDoc, "Modify text size");
                trans.Start();
                using (IEnumerator<Element> iter = collector.GetEnumerator())
                {

                    iter.Reset();

                    while (iter.MoveNext())
                    {
                        TextElement curTextInstance = iter.Current as TextElement;
                        TextElementType curTextType = curTextInstance.Symbol;
                        Parameter param = curTextType.GetParameter(BuiltInParameter.TEXT_SIZE);
                        if (param != null)   //字体参数存在
                        {
                            // Converts millimetres to feet, e.g. 3.5 mm → about 0.0115 ft, and
                            // writes it to the type of every text element in the family.
                            param.Set(valueMm / 304.8);
                        }
                    }
                }
                trans.Commit();
                // Reloads the edited family into the project that owns it, with the given load
                // options.
                newDoc.LoadFamily(fam.Document, new FamilyLoadOptions());
            }
        }

        //----V1.1.6
        /// <summary>
        /// 根据名称获取项目中指定的单个族
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Family GetOneFamilyByName(Document doc, string famName)
        {
            // Returns the first family whose name matches exactly, or null when none does.
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(Family));
            Family retFamily = null;

            using (IEnumerator<Element> iter = collector.GetEnumerator())
            {
                iter.Reset();
                while (iter.MoveNext())
                {
                    Family f = iter.Current as Family;
                    if (f == null)
                        continue;
                    if (f.Name == famName)
                    {
                        retFamily = f;
                        break;
                    }
                }
            }
            return retFamily;
        }

        //----V1.1.6
        /// <summary>
        /// 获得线段单位的风管字体，单位mm
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DuctMarkSet GetDuctMarkSetting()
        {
            // Fixed values; within this class only TubeLength (1000 mm) is read, by
            // FindTheRightPoint's length check.
            DuctMarkSet ductSet = new DuctMarkSet();


            ductSet.MarkContent = "D";
            ductSet.OffsetPrefix = "-";
            ductSet.OffsetSuffix = "*1000mm";
            ductSet.Splite = "+";
            ductSet.TubeLength = 1000;
            ductSet.DuctSuffix = "mm";
            ductSet.DuctPrefix = "-";
            ductSet.UnitVisible = "是";
            ductSet.PrefixSource = "默认";
            ductSet.SignSource = "默认";
            ductSet.SpliteSource = "默认";
            ductSet.DrawMarkSign = "是";

            return ductSet;
        }
    }

}
