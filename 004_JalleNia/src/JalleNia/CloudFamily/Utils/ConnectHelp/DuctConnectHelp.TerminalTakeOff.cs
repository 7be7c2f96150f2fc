/*
 * Connects air terminals to a main Revit duct and resizes ducts to match terminal connectors. The
 * public entry points first skip a terminal that is already connected, then either join it
 * straight to the duct or build temporary ducts, sized by ModifyMEPCurve, so the Revit creation
 * API can place take-off, elbow or transition fittings. Where only the fitting is kept, the
 * temporary duct is deleted afterwards. UpdateDuctForAirTerminalPosition may move the terminal
 * onto a duct face, and that result decides which take-off path is used. All geometry is in Revit
 * internal feet, and new ducts are regenerated before their connectors are read back.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using JalleNia.CloudFamily.RevitAPI2016;
using JalleNia.CloudFamily.Utils.FamilyHelp;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using System;
using System.Collections.Generic;
using System.IO;

namespace JalleNia.CloudFamily.Utils.ConnectHelp
{
    public partial class DuctConnectHelp
    {
        #region -- 风管模型修改 --
        /// <summary>
        /// 修改风管尺寸
        /// </summary>
        /// <param name="hostConn">主管连接件</param>
        /// <param name="mepCurve">修改尺寸风管</param>
        /// <param name="isClearance">TRUE = 清底;FALSE = 平齐风管顶面 </param>
        /// <returns></returns>
        private void ModifyMEPCurve(Connector hostConn, Duct mepCurve, bool isClearance = false)
        {
            // Rectangular host: the duct takes the connector's width and height, possibly swapped,
            // and the level of the connector's owner.
            if (hostConn.Shape == ConnectorSharp.Rect)
            {
                double height = hostConn.Height;
                double width = hostConn.Width;
                PipeExtend<Duct> hDuct = new PipeExtend<Duct>(mepCurve);
                // Only a duct whose two ends lie within 0.01 ft of each other in Z (a horizontal
                // duct) gets the side swap. A sloped or vertical duct takes the connector sizes
                // unchanged.
                if (Math.Abs(hDuct.StartConnector.Origin.Z - hDuct.EndConnector.Origin.Z) < 0.01)
                {
                    // The swap keeps the wider side where the duct already had it. Example: a duct
                    // 500 wide by 300 high and a connector 200 wide by 400 high give width 400 and
                    // height 200. For a duct taller than it is wide, the opposite swap applies.
                    if (mepCurve.GetParameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM).AsDouble() > mepCurve.GetParameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM).AsDouble())
                    {
                        if (width < height)
                        {
                            width = hostConn.Height;
                            height = hostConn.Width;
                        }
                    }
                    else
                    {
                        if (width > height)
                        {
                            width = hostConn.Height;
                            height = hostConn.Width;
                        }
                    }
                }
                // The level comes from the owner's GetHYLevel result when there is one, otherwise
                // from the owner's reference level parameter. It is written to the duct's start
                // level at the end.
                ElementId levelId = null;
                if (hostConn.Owner.GetHYLevel() != null) levelId = hostConn.Owner.GetHYLevel().Id;
                else
                {
                    Parameter piecePram = (hostConn.Owner).GetParameter(BuiltInParameter.INSTANCE_REFERENCE_LEVEL_PARAM);
                    levelId = piecePram.AsElementId();
                }
                // A duct that exposes a height parameter gets both sides. Otherwise it is treated
                // as round, and its diameter takes the connector height.
                if (mepCurve.GetParameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM) != null)
                {
                    Parameter highPram = mepCurve.GetParameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM);
                    Parameter widthPram = mepCurve.GetParameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM);
                    if (isClearance)
                    {
                        highPram.Set(height);
                        widthPram.Set(width);
                    }
                    else
                    {
                        highPram.Set(height);
                        widthPram.Set(width);
                    }
                }
                else
                {
                    Parameter diaPram = mepCurve.GetParameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM);
                    diaPram.Set(height);
                }
                Parameter levelPram = mepCurve.GetParameter(BuiltInParameter.RBS_START_LEVEL_PARAM);
                levelPram.Set(levelId);
            }
            else if (hostConn.Shape == ConnectorSharp.Round)
            {
                // Round host: the diameter is twice the connector radius, so radius 0.5 ft gives 1
                // ft. A duct without a diameter parameter gets that value as both height and
                // width, which makes it square.
                double radius = hostConn.Radius;
                ElementId levelId = null;
                if (hostConn.Owner.GetHYLevel() != null) levelId = hostConn.Owner.GetHYLevel().Id;
                else
                {
                    Parameter piecePram = (hostConn.Owner).GetParameter(BuiltInParameter.INSTANCE_REFERENCE_LEVEL_PARAM);
                    levelId = piecePram.AsElementId();
                }
                if (mepCurve.GetParameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM) != null)
                {
                    Parameter diaPram = mepCurve.GetParameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM);
                    diaPram.Set(radius * 2);
                }
                else
                {
                    Parameter highPram = mepCurve.GetParameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM);
                    highPram.Set(radius * 2);
                    Parameter widthPram = mepCurve.GetParameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM);
                    widthPram.Set(radius * 2);
                }
                Parameter levelPram = mepCurve.GetParameter(BuiltInParameter.RBS_START_LEVEL_PARAM);
                levelPram.Set(levelId);
            }
        }

        /// <summary>
        /// 修改文件属性和尺寸
        /// </summary>
        /// <param name="mepCurve">修改尺寸连接设备</param>
        /// <param name="hostConn">主管道风管连接件</param>
        private void ModifyConnMEPCurve(Duct mepCurve, Connector hostConn)
        {
            // Unlike ModifyMEPCurve, this copies the connector sizes as they are, with no side
            // swap and no level change. It does nothing for shapes other than rectangular or
            // round.
            if (hostConn.Shape == ConnectorSharp.Rect)
            {
                double height = hostConn.Height;
                double width = hostConn.Width;
                Parameter highPram;
                highPram = mepCurve.GetParameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM);
                highPram.Set(height);
                Parameter widthPram;
                widthPram = mepCurve.GetParameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM);
                widthPram.Set(width);
            }
            else if (hostConn.Shape == ConnectorSharp.Round)
            {
                double radius = hostConn.Radius;
                Parameter diaPram;
                diaPram = mepCurve.GetParameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM);
                diaPram.Set(radius * 2);
            }
        }
        #endregion



        #region -- 距离计算 --
        /// <summary>在Revit内部,单位是英尺,将mm转成英尺</summary>
        /// <returns></returns>
        private static double ConvertMM2Feet(double mm)
        {
            // 304.8 mm make one foot, so 609.6 mm gives 2.0.
            return mm / 304.8;
        }

        /// <summary>
        /// 计算直线中心线距离,判断c是否与ab重合
        /// 在应用范围内三点共线情况下,三点距离线中心最大的偏移距离是max,如果要取消应用max距离引起的共线问题.需要
        /// 先判断c-与ab的关系,不大于max需要偏移
        /// </summary>
        /// <param name="duct"></param>
        /// <param name="con"></param>
        private bool UpdateDuctForAirTerminalPosition(Duct duct, Connector con)
        {
            // Returns true when the terminal connector ends up on a face of a rectangular duct,
            // either because it already sat there or because its owner was moved there. Round
            // ducts return false and are left in place, as do connectors at least half the sum of
            // the duct's sides from its location curve.
            bool isRepeat = false;
            XYZ conPoint = con.Origin;
            XYZ conDir = con.CoordinateSystem.BasisZ;
            PipeExtend<Duct> hDuct = new PipeExtend<Duct>(duct);
            XYZ dir = (hDuct.StartConnector.Origin - hDuct.EndConnector.Origin).Normalize();
            XYZ locationPoint = hDuct.GetProject(conPoint);
            //单位都是英尺, 百分比下 直线垂直的向量是0 //不是百分比,一秒的偏移误差不处理
            if (Math.Abs(conDir.DotProduct(dir)) > 0.0001)
            {
                //风管和风口设备不垂直,报错
                throw new Exception("风管和风口设备不垂直,报错");
            }
            if (hDuct.Shape == ConnectorSharp.Rect)
            {
                double distance = hDuct.GetLocationCurve().Distance(conPoint);
                double height = hDuct.Piping.Height;
                double width = hDuct.Piping.Width;
                // Example: height 1 ft and width 2 ft give a limit of 1.5 ft. A connector 1.2 ft
                // from the location curve is handled; one at 1.6 ft is not.
                if (distance < (height + width) / 2)
                {
                    XYZ move = null;
                    // An upward-facing connector belongs on the bottom face. It counts as already
                    // there if it lies half the height (within 0.001 ft) from the curve and below
                    // the duct start. Otherwise the target is half the height below the point
                    // GetProject returned.
                    if (conDir.IsAlmostEqualTo(XYZ.BasisZ))
                    {
                        if (Math.Abs(distance - height / 2) < 0.001 && conPoint.Z < hDuct.StartConnector.Origin.Z)
                        {
                            isRepeat = true;
                        }
                        else
                        {
                            move = locationPoint - (height / 2) * XYZ.BasisZ;
                        }
                    }
                    else if (conDir.IsAlmostEqualTo(-XYZ.BasisZ))
                    {
                        // A downward-facing connector mirrors this against the top face: it must
                        // lie above the duct start, or it is sent half the height above the
                        // projected point.
                        if (Math.Abs(distance - height / 2) < 0.001 && conPoint.Z > hDuct.StartConnector.Origin.Z)
                        {
                            isRepeat = true;
                        }
                        else
                        {
                            move = locationPoint + (height / 2) * XYZ.BasisZ;
                        }
                    }
                    else if (conDir.DotProduct(dir) < 0.0001)
                    {
                        // Any other perpendicular direction is treated as horizontal. The
                        // connector is on a side face when it lies half the width from the curve.
                        // Otherwise it is pushed out half the width, along the flattened XY
                        // direction from the projected point toward the connector.
                        if (Math.Abs(distance - width / 2) < 0.001)
                        {
                            isRepeat = true;
                        }
                        else
                        {
                            XYZ moveDir = (new XYZ(conPoint.X, conPoint.Y, 0) - new XYZ(locationPoint.X, locationPoint.Y, 0)).Normalize();
                            move = locationPoint + (width / 2) * moveDir;
                        }
                    }
                    // The owner is shifted by the difference between the face point and the
                    // connector origin, so the connector lands on the face, and the result is
                    // reported as true.
                    if (!isRepeat && move != null)
                    {
                        Autodesk.Revit.DB.Location location = con.Owner.Location;
                        XYZ moveVectorXYZ = move - conPoint;
                        location.Move(moveVectorXYZ);
                        isRepeat = true;
                    }
                }
            }
            return isRepeat;
        }
        #endregion



        #region -- 风口接管 --
        /// <summary>
        /// 从族中获取风管管件的类型
        /// </summary>
        /// <param name="document"></param>
        /// <param name="typeName"></param>
        private FamilySymbol GetTakeFittingTypeByName(Document document, string typeName)
        {
            // Returns the first loaded duct fitting type whose family name equals typeName.
            // Otherwise it loads typeName.rfa from the Equipment_AirTerminal folder under
            // Product.FamilyLocation and returns its first non-null symbol, or null when loading
            // fails.
            bool isLoad = false;
            List<Element> elementTakeoffFittings = FamilyHelper.GetElementByCategory(document, typeof(FamilySymbol), BuiltInCategory.OST_DuctFitting);
            FamilySymbol fittingSymbol = null;
            foreach (Element item in elementTakeoffFittings)
            {
                // Matching is on the family name, so whichever type of that family comes first in
                // the collected list is returned.
                if ((item as FamilySymbol).Family.Name == typeName)
                {
                    isLoad = true;
                    fittingSymbol = item as FamilySymbol;
                    break;
                }
            }
            if (!isLoad)
            {
                Family family = null;
                string loadPath = System.IO.Path.Combine(
                    Product.FamilyLocation,
                    "ProductVersion",
                    "Equipment_AirTerminal",
                    $"{typeName}.rfa");
                bool isLoads = document.LoadFamily(loadPath, out family);
                if (isLoads)
                {
                    List<FamilySymbol> familySymbols = family.GetSymbols();
                    foreach (FamilySymbol item in familySymbols)
                    {
                        if (item != null)
                        {
                            fittingSymbol = item;
                            break;
                        }
                    }
                }
            }

            return fittingSymbol;
        }

        /// <summary>
        /// 主管分枝连接 - 风管与空气终端
        /// </summary>
        /// <param name="duct">主管</param>
        /// <param name="airTerminal">空气终端</param>
        /// <param name="connMSG">属性反馈消息</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool DuctConnectAirTerminalTakeOff(Duct duct, Autodesk.Revit.DB.FamilyInstance airTerminal, ref string connMSG)
        {
            // Returns true once a fitting links the terminal to the duct. An already connected
            // terminal returns false with a message, and any exception is rethrown to the caller.
            bool isConn = false;
            try
            {
                Document doc = duct.Document;
                Connector airConn = GetValidConnector(airTerminal);
                if (airConn != null && airConn.IsConnected)
                {
                    connMSG = "过滤已经连接的空气终端";
                    return false;
                }
                //拿到空气终端风口面的所有点
                IList<XYZ> airTerminalPoints = new List<XYZ> { airConn.Origin, GetConnectorEndPoint(airConn) };
                PipeExtend<Duct> hDuct = new PipeExtend<Duct>(duct);
                //风口和管道对齐判断代码
                if (RevitToolsHelp.GetParameter(duct, BuiltInParameter.RBS_OFFSET_PARAM).AsDouble() != RevitToolsHelp.GetParameter(airTerminal, BuiltInParameter.RBS_OFFSET_PARAM).AsDouble())
                {
                    XYZ top = RevitToolsHelp.GetDLineP(
                        airTerminalPoints[0],
                        airTerminalPoints[1],
                        hDuct.StartConnector.Origin,
                        hDuct.EndConnector.Origin);
                    XYZ bottom = RevitToolsHelp.GetDLineP(
                        hDuct.StartConnector.Origin,
                        hDuct.EndConnector.Origin,
                        airTerminalPoints[0],
                        airTerminalPoints[1]
                        );
                    if (bottom.DistanceTo(top) >= hDuct.GetWeightOrDiameter())
                    {
                        connMSG = "风管和空气终端没有相交";
                        return false;
                    }
                }
                // Both lines are made unbound, so an intersection beyond the duct ends or the
                // terminal segment still counts. A null result, when the terminal is not on a duct
                // face, leads to the two-duct branch.
                Line airTerminalLine = Line.CreateBound(airTerminalPoints[0], airTerminalPoints[1]);
                Line hDuctLine = Line.CreateBound(hDuct.StartConnector.Origin, hDuct.EndConnector.Origin);
                airTerminalLine.MakeUnbound();
                hDuctLine.MakeUnbound();
                XYZ projectPoint = GetUnboundIntersection(airTerminalLine, hDuctLine);//无界直线相交点,进入处理
                // This call may move the terminal or throw, so it must run before the branch
                // choice. A terminal on a duct face takes the direct take-off path.
                bool isRepeat = UpdateDuctForAirTerminalPosition(duct, airConn);
                if (isRepeat)//可以直接连接到空气终端上
                {
                    //创建添头风管
                    bool isFirst = false;
                    // The branch take-off type is looked up by family name among loaded duct
                    // fittings.
                    List<Element> elementTakeoffFittings = FamilyHelper.GetElementByCategory(doc, typeof(FamilySymbol), BuiltInCategory.OST_DuctFitting);
                    FamilySymbol fittingTakeoffSymbol = null;
                    foreach (Element item in elementTakeoffFittings)
                    {
                        if ((item as FamilySymbol).Family.Name == "HY_JJ_主管分支连接")
                        {
                            isFirst = true;
                            fittingTakeoffSymbol = item as FamilySymbol;
                            break;
                        }
                    }
                    if (!isFirst)
                    {
                        Family family = null;
                        // When the family is not loaded, it is loaded from
                        // RevitVersionExtension.GetTakeOffFittingPath(). If that fails, the symbol
                        // stays null.
                        bool isLoad = doc.LoadFamily(RevitVersionExtension.GetTakeOffFittingPath() + @"\HY_JJ_主管分支连接.rfa", out family);
                        if (isLoad)
                        {
                            //族类型
                            List<FamilySymbol> familySymbols = family.GetSymbols();
                            foreach (FamilySymbol item in familySymbols)
                            {
                                if (item != null)
                                {
                                    fittingTakeoffSymbol = item;
                                    break;
                                }
                            }
                        }
                    }
                    if (!hDuct.CheckFirstTakeOff("HY_JJ_主管分支连接"))
                    {
                        hDuct.ChangeFirstTakeOff(fittingTakeoffSymbol);
                    }
                    //从族文件中拿出了管件
                    XYZ startPoint = GetOffsetPoint(airConn, -1);
                    Duct newDuct = RevitToolsHelp.NewDuct(hDuct.Piping, startPoint, airConn.Origin);
                    ModifyMEPCurve(airConn, newDuct);
                    doc.Regenerate();//刷新才能拿到
                    ConnectToNewMEPCurve(airConn, newDuct);
                    PipeExtend<Duct> newHDuct = new PipeExtend<Duct>(newDuct);
                    Autodesk.Revit.DB.FamilyInstance takeoff = doc.Create.NewTakeoffFitting(newHDuct.GetAppropriateConnector(airConn.Origin), hDuct.Piping);
                    // Once the take-off exists, the temporary duct is deleted. The take-off's
                    // unconnected connector, found by GetElementUnConnector, is then joined to the
                    // terminal, and the take-off type is set to the branch family last.
                    doc.Delete(newDuct.Id);
                    Connector takeoffConn = RevitToolsHelp.GetElementUnConnector(takeoff);
                    takeoffConn.ConnectTo(airConn);
                    takeoff.Symbol = fittingTakeoffSymbol;
                    isConn = true;
                }
                else if (projectPoint != null)
                {
                    //创建一个管件连接
                    Duct newDuct = RevitToolsHelp.NewDuct(hDuct.Piping, projectPoint, airConn.Origin);
                    ModifyMEPCurve(airConn, newDuct);
                    doc.Regenerate();//刷新才能拿到
                    ConnectToNewMEPCurve(airConn, newDuct);
                    PipeExtend<Duct> newHDuct = new PipeExtend<Duct>(newDuct);
                    if (hDuct.IsYAxis() == false)
                    {
                        double angle = hDuct.GetXAxisAngle();
                        newHDuct.Rotate((Math.PI / 2) - angle);
                    }
                    // The take-off is placed at the branch end nearest the intersection point.
                    doc.Create.NewTakeoffFitting(newHDuct.GetAppropriateConnector(projectPoint), hDuct.Piping);
                    isConn = true;
                }
                else
                {
                    // Without an intersection, GetTwoPointFlange supplies the points. Two ducts
                    // are built only when angle stays 1 and at least two points come back:
                    // result[0] to result[1], and result[1] to the terminal. An elbow joins them
                    // at result[1], and a take-off taps the main duct at result[0].
                    int angle = 1;
                    IList<XYZ> result = GetTwoPointFlange(airTerminalPoints[0], airTerminalPoints[1], hDuct, ref angle);
                    if (angle == 1 && result != null && result.Count > 1)
                    {
                        //管道结合最近的结果,开始生成两段风管
                        Duct newDuct = RevitToolsHelp.NewDuct(hDuct.Piping, result[1], airConn.Origin);
                        ModifyMEPCurve(airConn, newDuct);
                        Duct newDuct2 = RevitToolsHelp.NewDuct(hDuct.Piping, result[0], result[1]);
                        ModifyMEPCurve(airConn, newDuct2);
                        doc.Regenerate();
                        ConnectToNewMEPCurve(airConn, newDuct);
                        PipeExtend<Duct> newHDuct = new PipeExtend<Duct>(newDuct);
                        PipeExtend<Duct> newHDuct2 = new PipeExtend<Duct>(newDuct2);
                        if (hDuct.IsYAxis() == false)
                        {
                            double angles = hDuct.GetXAxisAngle();
                            newHDuct.Rotate((Math.PI / 2) - angles);
                        }
                        // A rectangular second duct lying along X is turned by Rotate90 before the
                        // fittings are made.
                        if (newHDuct2.IsXAxis() && newHDuct2.IsRect())
                        {
                            newHDuct2.Rotate90();
                        }
                        doc.Create.NewElbowFitting(newHDuct.GetAppropriateConnector(result[1]), newHDuct2.GetAppropriateConnector(result[1]));
                        doc.Create.NewTakeoffFitting(newHDuct2.GetAppropriateConnector(result[0]), hDuct.Piping);
                        isConn = true;
                    }
                    else
                    {
                        connMSG = "添加成功!";
                    }
                }
            }
            catch (Exception e)
            {
                isConn = false;
                throw e;
            }
            return isConn;
        }
        #endregion



        #region -- 侧送方风口 --
        /// <summary>
        /// 主管分枝连接 - 风管与侧送风口
        /// </summary>
        /// <param name="duct">主风管</param>
        /// <param name="sideTerminal">空气终端</param>
        /// <param name="connMSG">属性反馈消息</param>
        /// <param name="connType">11为端头,22,33为侧送长宽方向</param>
        /// <param name="isNozzle">侧回风口类型,FALSE为顶部,TRUE为侧面</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool DuctConnSideTerminalTakeOff(Duct duct, FamilyInstance sideTerminal, ref string connMSG, int connType, bool isNozzle = false)
        {
            // connType selects the layout: 11 joins the terminal at the duct end, and 22 or 33 at
            // a side face. Any other value creates nothing and returns false without setting
            // connMSG.
            bool isConn = false;
            try
            {
                Document doc = duct.Document;
                // The terminal's HVAC connector is checked first, so an already linked terminal is
                // skipped with a message.
                Connector sideConn = RevitToolsHelp.GetElementConnector(Domain.DomainHvac, sideTerminal);
                if (sideConn != null && sideConn.IsConnected)
                {
                    connMSG = "过滤已经连接的空气终端";
                    return false;
                }
                PipeExtend<Duct> hDuct = new PipeExtend<Duct>(duct);
                //选择的连接类型不同,情况也不同
                switch (connType)
                {
                    case 11:
                        ConnEndFaceTerminal(sideTerminal, hDuct);
                        isConn = true;
                        break;
                    case 22:
                    case 33:
                        ConnSideFaceTerminal(sideTerminal, hDuct, connType, isNozzle);
                        isConn = true;
                        break;
                }
            }
            catch (Exception e)
            {
                isConn = false;
                throw e;
            }
            return isConn;
        }

        /// <summary>
        /// 端面连接方形侧送风口
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<Element> ConnEndFaceTerminal(FamilyInstance sideTerminal, PipeExtend<Duct> hyDuct)
        {
            // Returns the transition fitting it created, or an empty list when the terminal could
            // be connected directly.
            List<Element> elements = new List<Element>();
            Document doc = hyDuct.Piping.Document;
            Connector connSideConn = RevitToolsHelp.GetElementConnector(Domain.DomainHvac, sideTerminal);
            // The duct connector nearest the terminal connector is taken from GetCloseConnector.
            // CheckConnectorAlignment then decides whether the two can be joined without extra
            // parts.
            Connector connPoint = hyDuct.GetCloseConnector(connSideConn.Origin, false);
            bool pushDis = CheckConnectorAlignment(connPoint, connSideConn);
            RotateFamilyHelp familyHelp = new RotateFamilyHelp();
            if (pushDis == true)
            {
                //可以连接的情况
                XYZ vector = connPoint.Origin.Subtract(connSideConn.Origin);
                // Aligned case: the terminal is moved by the gap between the two origins and then
                // connected.
                familyHelp.MoveElem(vector, sideTerminal);
                connPoint.ConnectTo(connSideConn);
            }
            else
            {
                //需要生成风管联通
                LineExtend lineInd = new LineExtend(connPoint.Origin, connPoint.Origin.Add(connPoint.CoordinateSystem.BasisZ));
                lineInd.MakeUnBound();
                XYZ project = lineInd.GetProject(connSideConn.Origin);//包括上下距离的情况
                XYZ vector = project.Subtract(connSideConn.Origin);
                // A temporary duct is drawn at the main duct's start elevation, from the terminal
                // connector to the point GetXYZForward gives for 1.5 ft (457.2 mm). It is sized to
                // the terminal connector so NewTransitionFitting can bridge the two different
                // sizes or shapes.
                double sourceZAxis = hyDuct.StartConnector.Origin.Z;//根据原来方的Z轴绘制风管进行过渡连接
                familyHelp.MoveElem(vector, sideTerminal);
                XYZ newSidePoint = connSideConn.Origin;
                newSidePoint = new XYZ(newSidePoint.X, newSidePoint.Y, sourceZAxis);
                XYZ newHyPoint = GetXYZForward(connSideConn, 1.5);
                newHyPoint = new XYZ(newHyPoint.X, newHyPoint.Y, sourceZAxis);
                Duct newDuct = RevitToolsHelp.NewDuct(hyDuct.Piping, newSidePoint, newHyPoint);
                ModifyMEPCurve(connSideConn, newDuct);//确定这样的顺序
                doc.Regenerate();
                PipeExtend<Duct> newDuctHeyi = new PipeExtend<Duct>(newDuct);
                List<Duct> conDucts = new List<Duct>();//2个不一样形状的管道的转换采用过渡来处理
                conDucts.Add(hyDuct.Piping);
                conDucts.Add(newDuct);
                FamilyInstance transtion = NewTransitionFitting(conDucts);
                doc.Regenerate();//刷新才能获取正确的变径坐标
                elements.Add(transtion);
                // After the second regenerate, the temporary duct's connected end leads, through
                // GetConnectConnector, to the transition's connector. The duct is then deleted,
                // and the terminal is moved onto that connector's origin and connected, leaving
                // the transition between the main duct and the terminal.
                Connector transitionConn = newDuctHeyi.StartConnector.Connector.IsConnected == true ? newDuctHeyi.StartConnector.Connector : newDuctHeyi.EndConnector.Connector;
                Connector connConn = RevitToolsHelp.GetConnectConnector(transitionConn);
                doc.Delete(newDuct.Id);
                XYZ newvector = connConn.Origin.Subtract(connSideConn.Origin);
                familyHelp.MoveElem(newvector, sideTerminal);
                connConn.ConnectTo(connSideConn);
            }
            return elements;
        }
        #endregion
    }
}
