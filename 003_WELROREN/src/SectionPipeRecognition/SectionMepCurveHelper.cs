/*
 * Collects pipes, ducts and cable trays from a Revit model near a section line the user draws. For
 * each one it records size, side offset and top offset in millimetres, and a numeric direction
 * code. GetSectionInfo fills these records and calls GetPipeDirection, which finds the
 * neighbouring runs through fittings with GetLeftRightElemetByConnector and lets Three turn their
 * sides into a code. MoveSectionElements later reads the records, moves each element to its target
 * position and deletes the family instances joined to it. The static helpers let the user pick a
 * rectangle with a jig and show it as a filled region inside a transaction they roll back. They
 * also gather vertical or horizontal runs inside a box built from the view range. Calls that
 * change the document need an open transaction, which PickRegionPoints opens for itself.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using static TelviNex.XUiJigBase;
using WELROREN.Common;
using WELROREN.DataModel;
using TelviNex;
using Microsoft.Win32;
using JalleNia.CloudFamily.RevitAPI2016;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SectionPipeRecognition
{
    /// <summary>
    /// Holds no instance state. The instance methods turn MEP elements into section records and
    /// move them, and the static methods pick regions, create filled regions and collect elements.
    /// </summary>
    class SectionMepCurveHelper
    {
        /// <summary>
        /// Yellow fill for the region drawn while picking. Its RGB values also form the default
        /// region type name, so later picks reuse the same type.
        /// </summary>
        private static Color regionColor = new Color(255, 255, 0);
        /// <summary>
        /// Builds one section record with separate lists for pipes, ducts and cable trays. Zvalue
        /// is the reference elevation in feet for the top offsets, and wid is how far the user line
        /// is shifted before side offsets are measured. Elements of any other class are read but
        /// produce no entry.
        /// </summary>
        public RoomInfoSeciton GetSectionInfo(double Zvalue, List<Element> lstElement, LineExtend lineUser, double wid)
        {
            RoomInfoSeciton info = new RoomInfoSeciton();
            List<FormPipe> lstPipe = new List<FormPipe>();
            List<FormDuct> lstDuct = new List<FormDuct>();
            List<FormCableTray> lstCableTray = new List<FormCableTray>();
            IList<XYZ> ptInts = new List<XYZ> { lineUser.StartPoint, lineUser.EndPoint };
            //重新构建一条和剖面偏移的线进行判断方位
            IList<XYZ> ptIntsIntended = new List<XYZ>();
            // The user line is shifted by -wid into ptIntsIntended, and every side offset below is
            // measured from this shifted line, not from the drawn one.
            CommonHelp.OffsetCurve(ptInts, -wid, out ptIntsIntended, 0);
            LineExtend lineIntended = new LineExtend(ptIntsIntended[0], ptIntsIntended[1]);
            // Unbounding lets GetProject find the perpendicular foot even when an element lies
            // beyond the ends of the drawn line.
            lineIntended.MakeUnBound();
            foreach (var item in lstElement)
            {
                // Each element needs a LocationCurve whose curve is a Line; the direction methods
                // repeat the same cast on neighbouring runs.
                LineExtend lineElem = new LineExtend((item.Location as LocationCurve).Curve as Line);
                // Elements for which IsVertical against the user line at tolerance 0.1 returns
                // true are left out of every list.
                if (lineElem.IsVertical(lineUser.Line, 0.1))
                {
                    continue;
                }
                // Projecting the start point and flattening both points to Z = 0 makes the offset
                // a plan distance, unaffected by the element's height.
                XYZ ptSet = CommonHelp.SetZValue(lineIntended.GetProject(lineElem.StartPoint), 0);
                // DistanceTo is never negative, so the left offset says how far the element's
                // start lies from the offset section line, not which side it is on. The value is
                // in millimetres, rounded to the nearest whole millimetre.
                double li = Math.Round(ptSet.DistanceTo(CommonHelp.SetZValue(lineElem.StartPoint, 0)) * 304.8);//投影点到左下角标高
                // Top offset in millimetres, positive when the element's start lies below Zvalue.
                // Example: Zvalue 10 ft and start Z 8 ft give 2 × 304.8 = 609.6, rounded to 610.
                double zs = Math.Round((Zvalue - lineElem.StartPoint.Z) * 304.8);//标高到左下角标高
                // The system type is looked up by its display name. When the element has no such
                // parameter, the name stays empty.
                Parameter dereferenceParam = item.LookupParameter("系统类型");
                string systemName = "";
                if (null != dereferenceParam)
                    systemName = dereferenceParam.AsValueString();


                // The three type checks are separate if statements, and each element class matches
                // at most one of them.
                if (item is Pipe)
                {
                    FormPipe line = new FormPipe();
                    // Revit lengths are in feet and 304.8 converts them to millimetres. The helper
                    // value is doubled to get the full size. The value is rounded to the nearest
                    // millimetre, so 0.164 ft gives 0.328 × 304.8 = 99.97, stored as 100.
                    line.nPipeDimmer = (int)Math.Round(CommonHelp.GetOffsetH(item) * 2 * 304.8);
                    line.nPipeLeft = (int)li;
                    line.nPipeTop = (int)zs;
                    line.strPipeSystemType = systemName;
                    line.strPipeType = "管材类型";
                    line.nHeatPreservation = 0;
                    line.elem = item;
                    // The code comes from GetPipeDirection and Three and lies between 1 and 9. It
                    // is 5 when neither end has a turning neighbour.
                    line.nDirection = GetPipeDirection(item, true);

                    lstPipe.Add(line);
                }
                if (item is Duct)
                {
                    FormDuct line = new FormDuct();
                    // For ducts the H helper gives diameter or width and the S helper gives
                    // height. Each is doubled and converted to millimetres as for pipes.
                    line.nDuctDimmerOrWidth = (int)Math.Round(CommonHelp.GetOffsetH(item) * 2 * 304.8);
                    line.nDuctHeight = (int)Math.Round(CommonHelp.GetOffsetS(item) * 2 * 304.8);
                    line.nDuctLeft = (int)li;
                    line.nDuctTop = (int)zs;
                    line.strDuctSystemType = systemName;
                    line.strDuctType = "管材类型";
                    line.elem = item;
                    line.nDirection = GetPipeDirection(item, true);
                    lstDuct.Add(line);
                }
                if (item is CableTray)
                {
                    FormCableTray line = new FormCableTray();
                    // Cable trays take height from the S helper and width from the H helper, the
                    // same pairing as ducts.
                    line.nCableTrayHeight = (int)Math.Round(CommonHelp.GetOffsetS(item) * 2 * 304.8);
                    line.nCableTrayWidth = (int)Math.Round(CommonHelp.GetOffsetH(item) * 2 * 304.8);
                    line.nCableTrayLeft = (int)li;
                    line.nCableTrayTop = (int)zs;
                    line.strCableTraySystemType = systemName;
                    line.elem = item;
                    line.nDirection = GetPipeDirection(item, true);

                    lstCableTray.Add(line);
                }


            }

            info = new RoomInfoSeciton();
            info.lstPipe = lstPipe;
            info.lstDuct = lstDuct;
            info.lstCableTray = lstCableTray;

            return info;

        }
        //传入连接件，找到两边的管线，然后排序：把左右和上下
        private void GetLeftRightElemetByConnector(Element elem, out Element left, out Element right)
        {
            // Goes from each connected end of elem through the fitting on that end to the runs it
            // joins. A single turning run is stored in left when the connector sits exactly on
            // elem's start point, and in right when it sits exactly on its end point. Otherwise
            // both stay null, and a later connector overwrites an earlier match.
            left = null;
            right = null;
            LineExtend selectLine = new LineExtend((elem.Location as LocationCurve).Curve as Line);
            // Unconnected connectors contribute nothing.
            foreach (Connector connector in elem.GetConnectors())
            {
                if (null != connector)
                {
                    //图层管道构件的连接件列表中查找对接状态下的管道连接件
                    if (connector.IsConnected == true)
                    {
                        //查询出对接状态下的管道连接件
                        Connector connInElem = RevitToolsHelp.GetConnectConnector(connector);
                        //找到电气线管上连接件的拥有者管道
                        Element e = connInElem.Owner;
                        //容器用来放置图层管道构件拥有者管道的所有连接件
                        List<Element> lstNeiber = new List<Element>();
                        //筛选器，用来限制连接管道的连接件的查找范围，该筛选器中是允许出现电气线管连接件的，（或者说该出现的连接件类型）
                        //筛选器筛选出线管类型的连接件，用来获取图层管道当前选定的连接件的拥有者管道
                        if (e is FamilyInstance)
                        {
                            // Only a family instance, such as a fitting, has its other connectors
                            // searched. A run joined straight to another run leaves the neighbour
                            // list empty and sets no side.
                            FamilyInstance fi = e as FamilyInstance;
                            //找到电力线管拥有者号管道的所有连接件，并存到容器列表中
                            List<Connector> lstCon = RevitToolsHelp.GetElementAllConnector(fi);
                            foreach (Connector con in lstCon)
                            {
                                Element elemM = RevitToolsHelp.GetConnected(con);
                                // Ids are compared as integers so elem is not counted as its own
                                // neighbour.
                                if (null != elemM && !(elemM.Id.IntegerValue == elem.Id.IntegerValue))
                                {
                                    lstNeiber.Add(elemM);
                                }

                            }

                        }
                        // Two other runs on the fitting, as at a tee, set neither side. Counts
                        // other than 1 and 2 are ignored too.
                        if (lstNeiber.Count == 2) //2通3通 满足直线段中间是3通和2通
                        {
                            continue;

                        }
                        else if (lstNeiber.Count == 1) //3通1端
                        {

                            // With exactly one other run, that run's location must also be a Line.
                            LineExtend lineTemp = new LineExtend((lstNeiber.First().Location as LocationCurve).Curve as Line);
                            //两个平行重合的
                            if (lineTemp.IsParallel(selectLine.Line,0.0001))
                            {
                                // A neighbour parallel within 0.0001 is skipped, so only a run
                                // that turns away at the fitting counts as a side.
                                continue;
                            }
                            // The ends are matched by exact zero distance, so a connector off the
                            // curve ends by any rounding sets neither side.
                            XYZ ptMain = connector.Origin;
                            //连接件是3通的点位，说明临界管线是上游管线
                            if (ptMain.DistanceTo(selectLine.EndPoint) == 0)
                            {
                                right = lstNeiber.First();
                                continue;
                            }
                            //连接件是1通的点位，说明临界管线是下游管线
                            if (ptMain.DistanceTo(selectLine.StartPoint) == 0)
                            {

                                left = lstNeiber.First();

                            }

                        }
                    }

                }

            }


        }

        //返回管线方位
        private int GetPipeDirection(Element elem, bool isSection)
        {

            // Chooses a first side, 1 or 3, from where the left and right runs lie, and passes it
            // to Three, which refines it into the final code. Returns 5 when neither end has a
            // turning neighbour.
            LineExtend mainLine = new LineExtend((elem.Location as LocationCurve).Curve as Line);
            Element leftElem = null, rightElem = null;
            List<Element> lstNeiber = new List<Element>();
            //传入连接件，找到两边的管线，然后排序：把左右和上下
            GetLeftRightElemetByConnector(elem, out leftElem, out rightElem);
            LineExtend leftLine = null, rightLine = null;
            if (null != leftElem)
                leftLine = new LineExtend((leftElem.Location as LocationCurve).Curve as Line);
            if (null != rightElem)
                rightLine = new LineExtend((rightElem.Location as LocationCurve).Curve as Line);


            int num = GetLevelFromLineSet(mainLine);

            if (num > 1)
            {
                //横走或者竖走
                return Three(elem, rightElem, leftElem, 2);
            }
            else if (null != rightElem && null == leftElem)
            {


                // With only a right run, the right run's midpoint is tested against elem's own
                // line: left gives 1, otherwise 3.
                if (CommonHelp.LeftOfLine(mainLine, (rightLine.StartPoint + rightLine.EndPoint) / 2, true))
                {

                    return Three(elem, rightElem, leftElem, 1);//向左倒流

                }
                else
                {

                    return Three(elem, rightElem, leftElem, 3);//向右倒流


                }

            }
            else if (null == rightElem && null != leftElem)
            {


                // With only a left run the test is reversed: elem's midpoint is tested against the
                // left run's line.
                if (CommonHelp.LeftOfLine(leftLine, (mainLine.StartPoint + mainLine.EndPoint) / 2, true))
                {
                    return Three(elem, rightElem, leftElem, 1);//向左倒流 朝右流

                }
                else
                {

                    return Three(elem, rightElem, leftElem, 3);//向右倒流朝左

                }
            }
            else if (null != rightElem && null != leftElem)
            {
                //找中点
                bool isLeft = CommonHelp.LeftOfLine(leftLine, (mainLine.StartPoint + mainLine.EndPoint) / 2, true);
                // With both runs present only the left run decides the first side, using the same
                // test as the left-only case.
                if (isLeft)//在小三角的左边，更新左边管线方向，目的管线方向
                {
                    return Three(elem, rightElem, leftElem, 1);

                }
                else
                {
                    return Three(elem, rightElem, leftElem, 3);

                }

            }
            else
                return 5;

        }

        private int GetLevelFromLineSet(LineExtend m)
        {
            return 0;

        }
      //返回管线方位
        private int Three(Element selectE, Element maxElem, Element minElem, int userDirection = 1)
        {
            // maxElem is the right run and minElem the left run from
            // GetLeftRightElemetByConnector. Three looks one run further out through the same
            // method and combines that side test with userDirection. The result is 1, 2 or 3 on
            // one side, 7, 8 or 9 on the other, or 4 or 6 in some userDirection 2 cases. A
            // userDirection outside 1 to 3, or no run on either side, ends at the final return of
            // 5.
            LineExtend lineMain = new LineExtend((selectE.Location as LocationCurve).Curve as Line);

            Element maxElemNext = null;
            Element minElemNext = null;
            if (null == maxElem && null != minElem)
            {

                // In the left-only case, the left run's own left neighbour comes back in
                // minElemNext and is the run tested next.
                GetLeftRightElemetByConnector(minElem, out minElemNext, out maxElemNext);
                LineExtend minNext = new LineExtend((minElem.Location as LocationCurve).Curve as Line);
                if (null != minElemNext)
                {
                    LineExtend minNext1 = new LineExtend((minElemNext.Location as LocationCurve).Curve as Line);
                    // The left run's midpoint is tested against the next run out. True keeps
                    // userDirection as the code; false adds 6, giving 7, 8 or 9.
                    if (CommonHelp.LeftOfLine(minNext1, (minNext.StartPoint + minNext.EndPoint) / 2, true)) //向上倒流 朝右
                    {
                        if (userDirection == 1)
                        {
                            return 1;

                        }
                        else if (userDirection == 2)
                        {
                            return 2;
                        }
                        else if (userDirection == 3)
                        {
                            return 3;
                        }

                    }
                    else//向下倒流 朝左
                    {
                        if (userDirection == 1)
                        {
                            return 7;//向下倒流 朝左

                        }
                        else if (userDirection == 2)
                        {
                            return 8;
                        }
                        else if (userDirection == 3)
                        {
                            return 9;
                        }
                    }
                }
                else
                {
                    // With no further left run, 1 stays 1 and 3 becomes 9. For 2, the side of
                    // elem's midpoint relative to the left run gives 2 or 8.
                    if (userDirection == 1)
                    {
                        return 1;

                    }
                    else if (userDirection == 2)
                    {
                        if (CommonHelp.LeftOfLine(minNext, (lineMain.StartPoint + lineMain.EndPoint) / 2, true))
                            return 2;
                        else
                            return 8;
                    }
                    else if (userDirection == 3)
                    {
                        return 9;
                    }






                }




            }
            if (null != maxElem && null == minElem)
            {

                // In the right-only case the outputs are read the other way: maxElemNext, the
                // right neighbour of the right run, is tested. Here minNext is built from maxElem.
                GetLeftRightElemetByConnector(maxElem, out minElemNext, out maxElemNext);
                LineExtend minNext = new LineExtend((maxElem.Location as LocationCurve).Curve as Line);
                if (null != maxElemNext)
                {
                    LineExtend minNext1 = new LineExtend((maxElemNext.Location as LocationCurve).Curve as Line);
                    // True gives 1 for userDirection 1 and 7 for 3; false gives 3 and 9. In either
                    // case userDirection 2 becomes 4 or 6, by the side of the right run's midpoint
                    // relative to elem.
                    if (CommonHelp.LeftOfLine(minNext, (minNext1.StartPoint + minNext1.EndPoint) / 2, true)) //向上倒流 朝右
                    {
                        if (userDirection == 1)
                        {
                            return 1;

                        }
                        else if (userDirection == 2)
                        {

                            if (CommonHelp.LeftOfLine(lineMain, (minNext.StartPoint + minNext.EndPoint) / 2, true))
                                return 4;
                            else
                                return 6;
                        }
                        else if (userDirection == 3)
                        {
                            return 7;
                        }

                    }
                    else//向下倒流 朝左
                    {
                        if (userDirection == 1)
                        {
                            return 3;//向下倒流 朝左

                        }
                        else if (userDirection == 2)
                        {
                            if (CommonHelp.LeftOfLine(lineMain, (minNext.StartPoint + minNext.EndPoint) / 2, true))
                                return 4;
                            else
                                return 6;
                        }
                        else if (userDirection == 3)
                        {
                            return 9;
                        }
                    }
                }
                else
                {
                    // With no further right run, 1 becomes 2 and 3 becomes 8. For 2, the same
                    // midpoint test against elem gives 4 or 6.
                    if (userDirection == 1)
                    {
                        return 2;

                    }
                    else if (userDirection == 2)
                    {

                        if (CommonHelp.LeftOfLine(lineMain, (minNext.StartPoint + minNext.EndPoint) / 2, true))
                            return 4;
                        else
                            return 6;
                    }
                    else if (userDirection == 3)
                    {
                        return 8;
                    }

                }

            }
            if (null != minElem && null != maxElem)
            {
                // With both sides present, only the right run's neighbours are fetched. The left
                // run's line is used only for the userDirection 2 test when there is no further
                // right run.
                GetLeftRightElemetByConnector(maxElem, out minElemNext, out maxElemNext);
                LineExtend minNextForMax = new LineExtend((maxElem.Location as LocationCurve).Curve as Line);
                LineExtend minNextForMin = new LineExtend((minElem.Location as LocationCurve).Curve as Line);

                if (null != maxElemNext)
                {

                    LineExtend minNext1 = new LineExtend((maxElemNext.Location as LocationCurve).Curve as Line);
                    // When the right run has a further neighbour, the right run's midpoint is
                    // tested against elem's line. True gives 1, 4 or 7 and false gives 3, 6 or 9
                    // for userDirection 1, 2 or 3.
                    if (CommonHelp.LeftOfLine(lineMain, (minNextForMax.StartPoint + minNextForMax.EndPoint) / 2, true)) //向上倒流 朝右
                    {

                        if (userDirection == 1)
                        {
                            return 1;

                        }
                        else if (userDirection == 2)
                        {
                            return 4;
                        }
                        else if (userDirection == 3)
                        {
                            return 7;
                        }

                    }
                    else//向下倒流 朝左
                    {

                        if (userDirection == 1)
                        {
                            return 3;//向下倒流 朝左

                        }
                        else if (userDirection == 2)
                        {
                            return 6;
                        }
                        else if (userDirection == 3)
                        {
                            return 9;
                        }
                    }
                }
                else
                {
                    // Without a further right run, 1 and 3 still use the right-run midpoint test,
                    // giving 1 or 3 and 7 or 9. For 2, elem's midpoint is tested against the left
                    // run, giving 2 or 8.
                    if (userDirection == 1)
                    {
                        if (CommonHelp.LeftOfLine(lineMain, (minNextForMax.StartPoint + minNextForMax.EndPoint) / 2, true))
                            return 1;
                        else
                            return 3;

                    }
                    else if (userDirection == 2)
                    {
                        if (CommonHelp.LeftOfLine(minNextForMin, (lineMain.StartPoint + lineMain.EndPoint) / 2, true))
                            return 2;
                        else
                            return 8;
                    }
                    else if (userDirection == 3)
                    {
                        if (CommonHelp.LeftOfLine(lineMain, (minNextForMax.StartPoint + minNextForMax.EndPoint) / 2, true))
                            return 7;
                        else
                            return 9;
                    }
                }
            }

            // Reached when neither run exists or when no branch above returns for the given
            // userDirection.
            return 5;
        }
        /// <summary>
        /// Moves every entry of a record from GetSectionInfo, ducts first, then pipes, then cable
        /// trays. Each move uses the entry's left and top offsets, with the same line and distance
        /// for every element. The caller needs an open transaction because each move changes the
        /// document.
        /// </summary>
        public void MoveSectionElements(Document doc, RoomInfoSeciton info, LineExtend line, double distance)
        {
            foreach (var item in info.lstDuct)
            {
                MoveElementToSection(doc, line, item.elem, item.nDuctLeft, item.nDuctTop, item.Level, distance);
            }
            foreach (var item in info.lstPipe)
            {
                MoveElementToSection(doc, line, item.elem, item.nPipeLeft, item.nPipeTop, item.Level, distance);
            }
            foreach (var item in info.lstCableTray)
            {
                MoveElementToSection(doc, line, item.elem, item.nCableTrayLeft, item.nCableTrayTop, item.Level, distance);
            }


        }
        /// <summary>
        /// Moves elem so its start point lands on a horizontal target line built from the section
        /// line. The line is shifted by -distance/2, then by left converted from millimetres to
        /// feet, and placed at upLevel minus top. Example: left 600 adds 600 / 304.8 ≈ 1.969 ft of
        /// shift.
        /// </summary>
        public void MoveElementToSection(Document doc, LineExtend line, Element elem, int left, int top, int level, double distance)
        {
            LineExtend lineElem = new LineExtend((elem.Location as LocationCurve).Curve as Line);

            IList<XYZ> ptInt = new List<XYZ>();
            IList<XYZ> ptInts = new List<XYZ>();

            double wid = CommonHelp.GetOffsetH(elem);
            double height = CommonHelp.GetOffsetS(elem);

            // The target height is measured down from the elevation of the level above the current
            // one, not from the Zvalue that GetSectionInfo used for top.
            double currentLevel = RevitToolsHelp.GetCurrentdElevation(doc);
            double upLevel = RevitToolsHelp.GetUpLevelByElevation(doc, currentLevel).Elevation;
            //左下角点
            IList<XYZ> pt = new List<XYZ> { line.StartPoint, line.EndPoint };
            CommonHelp.OffsetCurve(pt, -distance / 2, out ptInts, 0);
            // The second offset is applied to the already shifted points, so the two shifts add
            // up.
            CommonHelp.OffsetCurve(ptInts, left / 304.8, out ptInt, 0);
            //到平面的中点
            XYZ ptnnnn = CommonHelp.SetZValue(ptInt[0], lineElem.StartPoint.Z);
            XYZ ptnnnn1 = CommonHelp.SetZValue(ptInt[1], lineElem.StartPoint.Z);

            LineExtend lineXY = new LineExtend(ptnnnn, ptnnnn1);
            #region  管道截面中点到垂直线的投影

            // Example: upLevel 12 ft and top 610 give a target Z of 12 - 610 / 304.8 ≈ 9.999 ft.
            // Because of the exact inequality, any difference in start Z rebuilds the line at the
            // target height.
            if (lineElem.StartPoint.Z != (upLevel - top / 304.8))//如果右键点到做底线的投影和z值
            {
                double ddd = Math.Abs(lineElem.StartPoint.Z - (upLevel - top / 304.8));
                ptnnnn = CommonHelp.SetZValue(ptInt[0], (upLevel - top / 304.8));
                ptnnnn1 = CommonHelp.SetZValue(ptInt[1], (upLevel - top / 304.8));
                lineXY = new LineExtend(ptnnnn, ptnnnn1);



            }
            // Unbounded so the start point's projection lands on the infinite line even beyond the
            // picked ends.
            lineXY.MakeUnBound();
            XYZ ptPrj = lineXY.GetProject(lineElem.StartPoint);
            // Move vector from the start point to its projection. The line is horizontal, so its Z
            // part is the target height minus the start Z.
            XYZ ptV = ptPrj - lineElem.StartPoint;
            // An upward move keeps only its plan part. Elements above the target height are
            // lowered to it, while those below keep their height and move only in plan.
            if (ptV.Z > 0)
            {
                ptV = CommonHelp.SetZValue(ptV, 0);
            }
            List<ElementId> lstIds = new List<ElementId>();
            lstIds.Add(elem.Id);
            ElementTransformUtils.MoveElements(doc, lstIds, ptV);
            // Regenerating applies the move to the model before the element's connectors are read
            // for deletion.
            doc.Regenerate();
            DeleteConnectedFittings(doc, elem);
            #endregion
        }
        //管道移动时处理连接件
        private void DeleteConnectedFittings(Document doc, Element electricConduit)
        {

            // Deletes every family instance joined to any connector of the element, whether or not
            // it is a fitting. Connectors with no partner, or whose partner has no owner, are
            // skipped.
            foreach (Connector connector in electricConduit.GetConnectors())
            {
                Connector connInElem = RevitToolsHelp.GetConnectConnector(connector);
                if (null == connInElem)
                    continue;
                Element e = connInElem.Owner;
                if (null == e)
                    continue;
                if (e is FamilyInstance)
                    doc.Delete(e.Id);


            }
        }
        /// <summary>
        /// Lets the user pick a start and an end point with a jig. Returns the points in pick
        /// order: start, end, then the start point of each curve the jig made. All changes made
        /// while picking run in one transaction.
        /// </summary>
        public static List<XYZ> PickRegionPoints(UIApplication uiapp, WindowHandle windowHandle)
        {
            UIDocument uiDoc = uiapp.ActiveUIDocument;

            Document doc = uiDoc.Document;
            List<XYZ> lst = new List<XYZ>();
            List<ElementId> lstIds = new List<ElementId>();
            XYZ end = XYZ.Zero;
            bool mark = true;
            // One transaction is reused across retries. It is started only when not already
            // running, because a pass can end with it still open.
            Transaction ts = new Transaction(doc, "制作矩形族");
            PELineJig jig = null;
            while (true)
            {
                try
                {
                    if (ts.GetStatus() != TransactionStatus.Started)
                        ts.Start();
                    // A new jig is made on each pass and disposed before every restart or return
                    // inside the try block.
                    jig = new WELROREN.Common.PassageJigPolarAxis(uiDoc);
                    if (mark)
                    {
                        jig.StartPoint = null;
                        // A null start point ends picking. The returned list is then empty, and
                        // the still open transaction is committed after the loop.
                        end = jig.PickStartPoint("选择起点");

                        if (null == end)
                        {
                            jig.Dispose();
                            break;
                        }
                        lst.Add(end);
                    }

                    jig.DrawSize = true;
                    jig.EndPoint = null;
                    jig.ResetPoint = EResetPoint.Point;
                    // end is passed by reference, so the jig may change it while the end point is
                    // picked.
                    XYZ endPointResult = jig.PickEndPoint(ref end, "请移动鼠标确定终点位置,右击重新拾取起点");
                    // A null end point (right-click) restarts from a new start point. The points
                    // already added are discarded.
                    if (null == endPointResult)
                    {
                        jig.Dispose();
                        lst.Clear();
                        mark = true;
                        continue;
                    }
                    lst.Add(endPointResult);
                    List<Curve> curves = jig.CreateCurves();//结果为四条线，包扩重复的线
                    // Both the jig's stored curves and the newly created curves must be non-empty.
                    // Otherwise the points of this attempt are discarded and the pick restarts
                    // from a new start point.
                    if (null != jig.curves && jig.curves.Count != 0 && curves != null && curves.Count != 0)
                    {
                        // The filled region shows the picked rectangle, but the rollback below
                        // undoes it with every other change in this transaction. The document
                        // keeps nothing from a successful pick.
                        ElementId idFilledRegion = CreateFilledRegion(doc, jig.curves, regionColor);
                        foreach (var item in jig.curves)
                        {
                            // Each curve adds its start point, so lst holds the start, the end and
                            // one point per curve in the jig's order.
                            lst.Add(item.GetEndPoint(0));
                        }

                        end = endPointResult;
                        mark = false;


                        jig.Dispose();
                        ts.RollBack();
                        return lst;
                    }
                    else
                    {
                        jig.Dispose();
                        lst.Clear();
                        continue;
                    }

                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException ex)
                {
                    // Cancelling commits what the transaction holds and returns the points
                    // gathered so far, which may be only a start point.
                    ts.Commit();
                    return lst;
                }
                catch (Exception ex)
                {
                    // Any other error rolls back the transaction unless it has already ended, then
                    // leaves the loop and returns the points gathered so far.
                    if (ts.GetStatus() != TransactionStatus.Committed && ts.GetStatus() != TransactionStatus.RolledBack)
                    {
                        ts.RollBack();
                    }

                    break;
                }

            }
            // Reached after a null start point or an error. A transaction still running is
            // committed here.
            if (ts.GetStatus() != TransactionStatus.Committed && ts.GetStatus() != TransactionStatus.RolledBack)
            {
                ts.Commit();

            }
            return lst;
        }
        /// <summary>
        /// Joins lstCurve into one loop in list order, so each curve must start where the previous
        /// one ended for Append to accept it. colorInput selects or creates the region type.
        /// Returns the new region's id, or null when CreateRegion gives no region.
        /// </summary>
        public static ElementId CreateFilledRegion(Document doc, List<Curve> lstCurve, Color colorInput = null)
        {
            CurveLoop curveLoop = new CurveLoop();
            foreach (var item in lstCurve)
            {
                curveLoop.Append(item);
            }
            FilledRegionType filledRegionType = GetFilledRegionType(doc, colorInput);
            FilledRegion filledRegion = CreateRegion(doc, curveLoop, filledRegionType);
            if (null != filledRegion)
            {
                // The region gets a fixed text in its instance comments parameter.
                SetRegionComment(filledRegion);
                return filledRegion.Id;
            }
            return null;
        }
        private static ElementId GetLineStyleId(Document doc)
        {
            // Returns the first graphics style whose category name contains "电气线管", in collector
            // order, or null when none does.
            ElementId lineStyleElementId = null;
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            ICollection<Element> elementCollection = collector.OfClass(typeof(GraphicsStyle)).ToElements();
            foreach (Element element in elementCollection)
            {
                GraphicsStyle graphicsStyle = element as GraphicsStyle;

                if (graphicsStyle == null)
                    continue;

                Category category = graphicsStyle.GraphicsStyleCategory;

                if (category == null)
                    continue;

                if (category.Name.Contains("电气线管"))
                {
                    lineStyleElementId = graphicsStyle.Id;

                    break;
                }
            }

            return lineStyleElementId;



        }
        private static void SetRegionComment(FilledRegion filledRegion)
        {
            // The region must have an instance comments parameter; the text set is fixed.
            Parameter para = filledRegion.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
            para.Set("室内自动制作样本");
        }
        private static FilledRegion CreateRegion(Document doc, CurveLoop curveLoop, FilledRegionType filledRegionType)
        {
            // Creates the region in the active view from one loop. Any exception is caught and its
            // text discarded. A region made before a later step threw is still returned; otherwise
            // the result is null.
            FilledRegion filledRegionSY = null;
            List<CurveLoop> lstCurveLoops = new List<CurveLoop>();
            lstCurveLoops.Add(curveLoop);
            try
            {
                filledRegionSY = FilledRegion.Create(doc, filledRegionType.Id, doc.ActiveView.Id, lstCurveLoops);
                ElementId idLineStyle = GetLineStyleId(doc);
                // The line style is applied only when GetLineStyleId found one; otherwise the
                // region keeps the style it was created with.
                if (idLineStyle != null)
                {
                    filledRegionSY.SetLineStyleId(idLineStyle);
                }

            }
            catch (Exception e)
            {
                string cc = e.ToString();
            }

            return filledRegionSY;
        }
        /// <summary>
        /// 获得填充样式，如果没有固定一颜色创建颜色
        /// </summary>
        /// <param name="doc">document</param>
        /// <param name="c">要生成填充色的颜色规范</param>
        /// <param name="strName">要生成的对象的名字，可以不填，则已颜色的RGB值作为词类型名称</param>
        /// <returns></returns>
        public static FilledRegionType GetFilledRegionType(Document doc, Color c, string strName = "NULL")
        {

            // With no name given, the type name is the fixed prefix followed by the colour as
            // Red-Green-Blue, so (255, 255, 0) ends in 255-255-0. Each colour then maps to one
            // reusable type.
            if (strName == "NULL")
            {
                strName = @"pxGdbBJUQ@tKjdeI*MqtGxDUkfiIzsyU" + c.Red + "-" + c.Green + "-" + c.Blue;
            }
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            IList<Element> collection = collector.OfClass(typeof(FilledRegionType)).ToElements();
            // Names are compared exactly and case-sensitively. An existing type with that name is
            // returned without checking its colour.
            IEnumerable<FilledRegionType> regionTypes = from FilledRegionType pattern in collection where pattern.Name.Equals(strName) select pattern;
            if (regionTypes.Count() > 0)
            {
                return regionTypes.First();
            }
            else
            {
                collector = new FilteredElementCollector(doc);

                IList<Element> pats = collector.OfClass(typeof(FillPatternElement)).ToElements();
                // The solid pattern is found by its English or Chinese name. If neither exists,
                // null is returned and no type is made.
                IEnumerable<FillPatternElement> pats4 = from FillPatternElement patElement in pats where patElement.Name.Equals("Solid fill") || patElement.Name.Equals("实体填充") select patElement;
                if (pats4.Count() == 0)
                    return null;

                FillPatternElement fpe4 = pats4.First();
                // The first filled region type in the document is duplicated, so at least one must
                // exist. Duplicating changes the document and needs an open transaction.
                FilledRegionType frt = collection.First() as FilledRegionType;
                FilledRegionType newFrt = frt.Duplicate(strName) as FilledRegionType;
                RevitVersionExtension.FillPattern(ref newFrt, fpe4);
                // The colour is packed as Red + Green × 256 + Blue × 65536. For (255, 255, 0) that
                // is 255 + 65280 + 0 = 65535.
                int cc = c.Red + c.Green * 256 + c.Blue * 256 * 256;
                newFrt.get_Parameter(BuiltInParameter.LINE_COLOR).Set(cc);
                newFrt.get_Parameter(BuiltInParameter.FILL_PATTERN_BACKGROUND).Set(1);
                newFrt.SetFilledRegionBack();
                return newFrt;
            }
        }

        //找管线 垂直方向的管线
        public static List<Element> GetVerticalMepCurves(Document doc, BoundingBoxXYZ boundingBoxXYZ)
        {
            // Returns pipes, ducts and cable trays from the host and linked models whose boxes
            // meet an outline. The outline is built from boundingBoxXYZ's corners and the values
            // GetViewRangeToNextLevel gives for the active view.
            List<Element> lstElem = new List<Element>();
            double[] dou = RevitToolsHelp.GetViewRangeToNextLevel(doc.ActiveView, true);

            Outline outLine = RevitToolsHelp.CreatOutLine(dou, boundingBoxXYZ.Min, boundingBoxXYZ.Max);
            BoundingBoxIntersectsFilter filterB = new BoundingBoxIntersectsFilter(outLine);

            FilteredElementCollector col = new FilteredElementCollector(doc);
            List<Element> lstAlls = col.WherePasses(filterB).ToElements().ToList();
            // Linked elements are appended after host elements, so the list can hold both.
            List<Element> lstLink = RevitToolsHelp.GetLinkIntersectsElemet(doc, filterB);
            if (lstLink.Count > 0)
                lstAlls.AddRange(lstLink);


            foreach (var item in lstAlls)
            {
                if (item is Pipe || item is Duct || item is CableTray)
                {
                    LineExtend ssxxsdew = new LineExtend((item.Location as LocationCurve).Curve as Line);
                    // A run counts when its ends differ in height by more than 0.1 ft, about 30.5
                    // mm, so steep sloped runs pass as well.
                    if (Math.Abs(ssxxsdew.StartPoint.Z - ssxxsdew.EndPoint.Z) > 0.1)
                    {
                        lstElem.Add(item);
                    }


                }
            }
            return lstElem;
        }
        #region 找管线(管道幅面范围，墙等都可以用来找，看视口方向)
        //找管线 已经找到了点击l的线
        public static List<Element> GetHorizontalMepCurves(Document doc, LineExtend lineTrasient, double dis)
        {
            // Finds horizontal pipes, ducts and cable trays, from host and linked models, in a box
            // around the middle third of lineTrasient that is dis wide.
            List<Element> lstElem = new List<Element>();
            double currentLevelValue = RevitToolsHelp.GetCurrentdElevation(doc);
            Level upLevel = RevitToolsHelp.GetUpLevelByElevation(doc, currentLevelValue);
            //多边形四个点需要找到
            XYZ ptCenter = (lineTrasient.StartPoint + lineTrasient.EndPoint) / 2;
            XYZ sta = (lineTrasient.EndPoint - lineTrasient.StartPoint).Normalize();//找到终点到起点的向量
            // staPoint and endPoint cut a third off each end: for a 9 ft line they lie 3 ft and 6
            // ft from the start.
            XYZ staPoint = lineTrasient.StartPoint + sta * lineTrasient.Line.Length / 3;
            XYZ endPoint = lineTrasient.EndPoint + (-sta) * lineTrasient.Line.Length / 3;
            IList<XYZ> ptIntSta = new List<XYZ> { staPoint, endPoint };
            //实体线向上移动截面高度的一半
            IList<XYZ> ptIntA = new List<XYZ>();
            IList<XYZ> ptIntB = new List<XYZ>();
            // The two offsets place the middle third dis/2 to each side. The last argument is half
            // the height between the current level and the level above.
            CommonHelp.OffsetCurve(ptIntSta, dis / 2, out ptIntA, (upLevel.Elevation - currentLevelValue) / 2);
            CommonHelp.OffsetCurve(ptIntSta, -(dis / 2), out ptIntB, (upLevel.Elevation - currentLevelValue) / 2);

            double[] dou = RevitToolsHelp.GetViewRangeToNextLevel(doc.ActiveView, true);
            // ptIntA[0] and ptIntB[1] come from opposite sides and opposite ends, so together they
            // span the box.
            Outline otL = RevitToolsHelp.CreatOutLine(dou, ptIntA[0], ptIntB[1]);
            BoundingBoxIntersectsFilter filterB = new BoundingBoxIntersectsFilter(otL);
            FilteredElementCollector colll = new FilteredElementCollector(doc);
            List<Element> lstAlls = colll.WherePasses(filterB).ToElements().ToList();
            List<Element> lstLink = RevitToolsHelp.GetLinkIntersectsElemet(doc, filterB);
            if (lstLink.Count > 0)
                lstAlls.AddRange(lstLink);

            foreach (var item in lstAlls)
            {
                if (item is Pipe || item is Duct || item is CableTray)
                {
                    LineExtend ssxxsdew = new LineExtend((item.Location as LocationCurve).Curve as Line);
                    // Only runs whose ends are level within 0.001 ft are kept, so sloped runs are
                    // left out.
                    if (Math.Abs(ssxxsdew.StartPoint.Z - ssxxsdew.EndPoint.Z) < 0.001)
                    {
                        lstElem.Add(item);
                    }



                }
            }
            return lstElem;

        }
        #endregion
    }
}
