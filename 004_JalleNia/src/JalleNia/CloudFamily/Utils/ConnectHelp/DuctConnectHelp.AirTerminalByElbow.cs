/*
 * Connects a duct to an air-terminal connector through an elbow, or through a straight duct when
 * the two already line up, and reports why a connection is refused through a message string.
 * ConnectAirTerminalByElbow does the main geometry checks: it intersects the main duct axis with a
 * line from the terminal connector, creates a short branch duct to that point, sizes it with
 * QuotePipingSize, and joins it to the main duct with an elbow fitting. CreateFlexDuctToConnector
 * and CreateElbowDuctToConnector build a short branch off the connector's Z axis and join it to
 * the terminal with a flex duct or a placed elbow family. The private helpers pick fitting
 * connectors by direction, orient and size the placed elbow, and copy connector sizes and level
 * onto a new duct. Document.Regenerate is called between creating elements and reading their
 * connectors, so the connector geometry matches the new elements.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using JalleNia.CloudFamily.RevitAPI2016;
using JalleNia.CloudFamily.Utils.FamilyHelp;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using static System.Net.Mime.MediaTypeNames;

namespace JalleNia.CloudFamily.Utils.ConnectHelp
{
    /// <summary>
    /// 使用风管连接工艺设备
    /// </summary>
    public partial class DuctConnectHelp
    {
        /// <summary>
        /// 使用弯头连接风口箱
        /// </summary>
        /// <param name="duct"></param>
        /// <param name="airTerminal"></param>
        /// <param name="connMSG"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ConnectAirTerminalByElbow(Duct duct, FamilyInstance airTerminal, ref string connMSG)
        {
            // Stays false until an elbow or straight duct has been created; every refusal returns
            // early with connMSG set.
            var result = false;
            try
            {
                // Any exception inside the try, from the Revit API or a null result, ends in the
                // catch, which returns false and leaves connMSG unchanged.
                var doc = duct.Document;
                var conn = GetValidConnector(airTerminal);
                PipeExtend<Duct> pipe = new PipeExtend<Duct>(duct);
                IList<XYZ> pts = new List<XYZ>();
                // pts[0] is the terminal connector origin and pts[1] is a second point on the
                // terminal side; together they give the line the branch must follow.
                pts.Add(conn.Origin);
                pts.Add(GetAirTerminalEdgePoint(conn));
                Curve c1 = Line.CreateBound(pts[0], pts[1]);
                // Axis of the main duct, taken between its two end connectors rather than from its
                // location curve.
                Curve newc1 = Line.CreateBound(pipe.StartConnector.Origin, pipe.EndConnector.Origin);
                // Point where the main duct axis and the terminal line meet, with 0.01 as the
                // tolerance; the later checks treat null as no usable meeting point.
                XYZ p = GetHorIntersectPtBy2Line(newc1, c1, 0.01);
                //找管道开口连接点
                XYZ pipeDir = null;
                //设置入口风管与出口竖直风管成三维弯曲
                if (conn.CoordinateSystem.BasisZ.IsAlmostEqualTo(new XYZ(0, 0, 1), 0.0001) || conn.CoordinateSystem.BasisZ.IsAlmostEqualTo(new XYZ(0, 0, -1), 0.0001))
                {
                    //成弯曲只能在连接器的轴线上打点
                    if (p == null)
                    {
                        connMSG = "未找到开口管道连接点，该风口不能连接";
                        return result;
                    }
                    // An occupied terminal connector cannot take a second branch, so the method
                    // stops before creating anything.
                    if (conn.IsConnected)
                    {
                        connMSG = "风机盘管设备对应管道已连接";
                        return result;
                    }
                    // Direction from the terminal connector to the meeting point. For a connector
                    // facing up (BasisZ = (0,0,1)), p must lie straight above the connector for
                    // the check below to pass.
                    pipeDir = p.Subtract(conn.Origin).Normalize();
                    // An elbow is only built when the branch runs exactly along the connector's
                    // own axis (1E-3 tolerance); any sideways offset is refused.
                    if (!pipeDir.IsAlmostEqualTo(conn.CoordinateSystem.BasisZ, 0.001))
                    {
                        connMSG = "不能创建三维正交弯曲";
                        return result;
                    }
                    // New branch from the meeting point on the main duct to the terminal
                    // connector, created from the main duct's settings.
                    var interduct = RevitToolsHelp.NewDuct(pipe.Piping, p, conn.Origin);
                    QuotePipingSize(conn, interduct, false);
                    // Regenerate so that the new duct's size and connector positions are current
                    // before they are rotated and queried.
                    doc.Regenerate();
                    //设置两个设备是否在一个高度
                    IndicateMechanicalRotation(conn, interduct);
                    var interductPipe = new PipeExtend<Duct>(interduct);
                    // Both connectors are taken at p: the main duct end nearest p and the branch
                    // end at p. The elbow joins these two.
                    Connector mainCon = pipe.GetCloseConnector(p, false);
                    Connector camcon2 = interductPipe.GetCloseConnector(p, false);
                    // The main duct's connector must be free; an occupied end cannot take the
                    // elbow.
                    if (mainCon == null || mainCon.IsConnected)
                    {
                        connMSG = "风机盘管设备对应管道已连接";
                        return result;
                    }

                    if (camcon2 == null)
                    {
                        connMSG = "水系统管道对应管道已连接";
                        return result;
                    }
                    // NewElbowFitting links the two connectors with an elbow chosen from the
                    // routing preferences; result becomes true only after it succeeds.
                    doc.Create.NewElbowFitting(mainCon, camcon2);
                    result = true;
                }
                //新增垂直风管和带高度水平风管的情况
                else
                {
                    // Non-vertical terminal: compares the main duct offset with the connector's Z.
                    // Both values are in Revit internal feet, and 3/304.8 is 3 mm. A 0.005 ft gap
                    // (about 1.5 mm) passes; a 0.02 ft gap (about 6 mm) is refused.
                    var maincheight = pipe.GetOffSet();
                    var conheight = conn.Origin.Z;
                    if (Math.Abs(maincheight - conheight) > (3 / 304.8))
                    {
                        connMSG = "不能创建正交弯曲，请采用铰链或者软管";
                        return result;
                    }
                    LineExtend lineExtend1 = new LineExtend(pts[0], pts[1]);
                    LineExtend lineExtend2 = new LineExtend(pipe.StartConnector.Origin, pipe.EndConnector.Origin);
                    // When the terminal line and the duct axis are collinear, a straight duct is
                    // enough and no elbow is placed.
                    if (lineExtend1.IsLineOnLine(lineExtend2.Line))
                    {
                        if (Math.Abs(maincheight - conheight) != 0)
                        {
                            connMSG = "不能创建正交弯曲，请采用铰链或者软管";
                            return result;
                        }
                        // The main duct connector nearest the terminal must face the terminal
                        // connector head-on, meaning its BasisZ is the exact negative of the
                        // terminal's.
                        var camInterCon = pipe.GetCloseConnector(conn.Origin, false);
                        if (!conn.CoordinateSystem.BasisZ.IsAlmostEqualTo(camInterCon.CoordinateSystem.BasisZ * (-1), 0.001))
                        {
                            connMSG = "不能创建三维正交弯曲";
                            return result;
                        }
                        // Straight duct between the two facing connectors; the method returns true
                        // here without joining connectors or placing a fitting.
                        var inDuct = RevitToolsHelp.NewDuct(pipe.Piping, conn.Origin, camInterCon.Origin);
                        QuotePipingSize(conn, inDuct, false);
                        result = true;
                        return result;
                    }
                    // The remaining path matches the vertical branch above: check the direction,
                    // create and size a branch to p, regenerate, rotate, then place the elbow.
                    pipeDir = p.Subtract(conn.Origin).Normalize();
                    //入口竖直，出口水平
                    if (!pipeDir.IsAlmostEqualTo(conn.CoordinateSystem.BasisZ, 0.001))
                    {
                        connMSG = "不能创建三维正交弯曲";
                        return result;
                    }
                    var tempduct = RevitToolsHelp.NewDuct(pipe.Piping, p, conn.Origin);
                    QuotePipingSize(conn, tempduct, false);
                    doc.Regenerate();
                    //设置两个设备是否在一个高度
                    IndicateMechanicalRotation(conn, tempduct);
                    PipeExtend<Duct> tempductpipe = new PipeExtend<Duct>(tempduct);
                    Connector tempcon = pipe.GetCloseConnector(p, false);
                    Connector tempcon2 = tempductpipe.GetCloseConnector(p, false);

                    if (tempcon == null || tempcon.IsConnected)
                    {
                        connMSG = "风机盘管设备对应管道已连接";
                        return result;
                    }

                    if (tempcon2 == null)
                    {
                        connMSG = "水系统管道对应管道已连接";
                        return result;
                    }
                    doc.Create.NewElbowFitting(tempcon, tempcon2);
                    result = true;
                }
            }
            catch (Exception)
            {

                // All failures are reported only as false; the exception message is discarded.
                result = false;
                return result;
            }
            return result;
        }

        /// <summary>
        /// 使用软风道连接风机盘管与水管连接
        /// </summary>
        /// <param name="doc">doc</param>
        /// <param name="p">内支管点</param>
        /// <param name="conn">风口开口方向</param>
        /// <param name="pipe">插入风管</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        Duct CreateFlexDuctToConnector(Document doc, XYZ p, Connector conn, PipeExtend<Duct> pipe)
        {
            // Vertical branch stub that is returned to the caller. The flex duct joins its lower
            // end to the terminal connector.
            Duct interduct = null;
            var isRotate = false;
            //设置间隔
            var interVal = UnitConvert.CovertToAPI(100, DisplayUnitType.DUT_MILLIMETERS);
            //生成内支风管直到高于水平面一段距离，再采用软管连接弯曲
            XYZ downPoint = conn.Origin + conn.CoordinateSystem.BasisZ * interVal;
            //部分类型可以直接生成水平风管,有可能是风机盘管水平放置了
            if (pipe.Shape == ConnectorProfileType.Rectangular &&
               conn.Shape == ConnectorProfileType.Round)
            {
                var sysid = pipe.Piping.GetParameter(BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM).AsElementId();
                var typeid = pipe.Piping.GetParameter(BuiltInParameter.ELEM_TYPE_PARAM).AsElementId();
                var levelid = pipe.Piping.GetParameter(BuiltInParameter.RBS_START_LEVEL_PARAM).AsElementId();
                ElementClassFilter f1typefilter = new ElementClassFilter(typeof(DuctType));
                FilteredElementCollector typesDuctCollector = new FilteredElementCollector(doc);
                FilteredElementCollector typeductcollector = typesDuctCollector.WherePasses(f1typefilter);
                foreach (DuctType ductType in typeductcollector)
                {
                    String typeName = ductType.FamilyName + " : " + ductType.Name;
                    if (typeName.Contains("Cylinder") && !typeName.Contains("风帽"))
                    {
                        typeid = ductType.Id;
                        break;
                    }
                }
                interduct = Duct.Create(doc, sysid, typeid, levelid, p, downPoint);
            }
            else
            {
                // Otherwise the stub copies the main duct's settings.
                interduct = RevitToolsHelp.NewDuct(pipe.Piping, p, downPoint);
            }
            QuotePipingSize(conn, interduct, false);
            var ipipe = new PipeExtend<Duct>(interduct);
            // isRotate records the 90 degree turn so that NewDuctSize receives the same orientation
            // for the flex duct.
            if (ipipe.BeRotateDuct(conn.Owner as FamilyInstance))
            {
                ipipe.Rotate(Math.PI / 2);
                isRotate = true;
            }
            doc.Regenerate();
            // Flex duct type: the first flex duct type whose name contains the connector's shape
            // name.
            var ducts = FamilyHelper.GetElementByCategory(doc, typeof(ElementType), BuiltInCategory.OST_FlexDuctCurves);
            var flexType = RevitToolsHelp.GetContainNameElement(ducts, RevitToolsHelp.GetConnectorSharpName(conn)) as FlexDuctType;
            var points = new List<XYZ>();
            points.Add(conn.Origin);
            points.Add(downPoint);
            // 创建软管
            var flexduct = doc.Create.NewFlexDuct(points, flexType);
            NewDuctSize(conn, flexduct, isRotate);
            var fpipe = new PipeExtend<FlexDuct>(flexduct);
            doc.Regenerate();
            // The stub end nearest the terminal joins the flex duct end chosen with the true flag;
            // the other flex end, chosen with false, joins the terminal connector itself.
            Connector ipipeconn = ipipe.GetCloseConnector(conn.Origin, false);
            Connector flconn = fpipe.GetCloseConnector(conn.Origin, true);
            //合并管道
            ipipeconn.ConnectTo(flconn);
            Connector flconn2 = fpipe.GetCloseConnector(conn.Origin, false);
            flconn2.ConnectTo(conn);
            // Regenerate before moving, so the moves act on the connected network.
            doc.Regenerate();
            RotateFamilyHelp rotateHelp = new RotateFamilyHelp();
            //移动管道
            rotateHelp.MovePiping(interduct);
            //移动设备
            rotateHelp.MovePiping(conn.Owner, -conn.CoordinateSystem.BasisZ);
            return interduct;
        }

        /// <summary>
        /// 使用弯头连接风机盘管与风管
        /// </summary>
        /// <param name="doc">doc</param>
        /// <param name="p">内支管点</param>
        /// <param name="conn">风口开口方向</param>
        /// <param name="pipe">插入风管</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        Duct CreateElbowDuctToConnector(Document doc, XYZ p, Connector conn, PipeExtend<Duct> pipe)
        {
            Duct interduct = null;
            //开启子事务
            SubTransaction subTransaction = new SubTransaction(doc);
            try
            {
                subTransaction.Start();
                // 50 mm stub length in API units; the same value is later written into the elbow's
                // offset parameter.
                var interVal = UnitConvert.CovertToAPI(50, DisplayUnitType.DUT_MILLIMETERS);
                XYZ downPoint = conn.Origin + conn.CoordinateSystem.BasisZ * interVal;
                XYZ downPoint2 = conn.Origin + conn.CoordinateSystem.BasisZ * interVal * 2;
                //部分类型可以直接生成水平风管,有可能是风机盘管水平放置了
                if (pipe.Shape == ConnectorProfileType.Rectangular &&
               conn.Shape == ConnectorProfileType.Round)
                {
                    var sysid = pipe.Piping.GetParameter(BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM).AsElementId();
                    var typeid = pipe.Piping.GetParameter(BuiltInParameter.ELEM_TYPE_PARAM).AsElementId();
                    var levelid = pipe.Piping.GetParameter(BuiltInParameter.RBS_START_LEVEL_PARAM).AsElementId();
                    ElementClassFilter f1typefilter = new ElementClassFilter(typeof(DuctType));
                    FilteredElementCollector typesDuctCollector = new FilteredElementCollector(doc);
                    FilteredElementCollector typeductcollector = typesDuctCollector.WherePasses(f1typefilter);
                    foreach (DuctType ductType in typeductcollector)
                    {
                        String ductTypeName = ductType.FamilyName + " : " + ductType.Name;
                        if (ductTypeName.Contains("Cylinder") && !ductTypeName.Contains("风帽"))
                        {
                            typeid = ductType.Id;
                            break;
                        }
                    }
                    interduct = Duct.Create(doc, sysid, typeid, levelid, p, downPoint);
                }
                else
                {
                    interduct = RevitToolsHelp.NewDuct(pipe.Piping, p, downPoint);
                }
                doc.Regenerate();

                QuotePipingSize(conn, interduct, false);
                var ipipe = new PipeExtend<Duct>(interduct);
                // When the main duct is not along the Y axis, the stub is turned by π minus the
                // main duct's X-axis angle, so its cross-section lines up with the main duct.
                if (!pipe.IsYAxis())
                {
                    //外管弯折与内管平行
                    var ang = pipe.GetXAxisAngle();
                    ipipe.Rotate(Math.PI - ang);
                }
                //判断是否需要-90度旋转
                var closecon = ipipe.GetCloseConnector(conn.Origin, false);
                // If the stub connector's Y axis is neither parallel nor antiparallel to the
                // terminal connector's Y axis, a further 90° turn aligns the rectangular sections.
                if (!JudgeOnLine(conn, closecon))
                {
                    ipipe.Rotate(Math.PI * 0.5);
                }
                doc.Regenerate();

                //同心弯管
                var typeName = string.Empty;
                FamilySymbol wgtype = null;
                if (conn.Shape == ConnectorProfileType.Round)
                {
                    // Elbow family lookup: a round connector uses the round elbow symbol, and any
                    // other shape uses the square one.
                    wgtype = RevitToolsHelp.GetFamilySymbolByName("风管管件", "上部弯头-圆", doc, ref typeName);
                }
                else
                {
                    wgtype = RevitToolsHelp.GetFamilySymbolByName("风管管件", "上部弯头-方", doc, ref typeName);
                }
                // The lookup reports failure through typeName, and any non-empty text is thrown as
                // the exception message.
                if (!string.IsNullOrEmpty(typeName))
                {
                    throw new Exception(typeName);
                }
                // A family symbol must be active before NewFamilyInstance can place it.
                if (wgtype != null && !wgtype.IsActive)
                {
                    wgtype.Activate();
                }
                // Level nearest the connector origin, starting from the active view's level, so
                // the elbow is hosted at the terminal's height.
                var inlevel = RevitToolsHelp.GetLevelClose(doc.ActiveView.GenLevel, conn.Origin, doc);
                var wg = doc.Create.NewFamilyInstance(conn.Origin, wgtype, inlevel,
                       Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                doc.Regenerate();
                // Size and offset parameters are set before the elbow is rotated, because the
                // orientation code reads the elbow's resized connectors.
                SetWGElbowParameter(conn, wg, interVal);
                AdjustWGElbowDirection(wg, conn, doc);
                // Commit comes before the connectors are joined, so the joins below belong to the
                // outer transaction and are kept even if a later step throws.
                subTransaction.Commit();
                // The elbow connector facing against the terminal goes to the terminal, and the
                // one facing the same way goes to the stub.
                Connector wgcon1 = GetConnectorToOtherDirection(wg, conn);


                //管件放入设备
                //获取弯管连接
                Connector wgcon2 = GetConnerctToDiameterPipe(wg, conn);
                wgcon1.ConnectTo(conn);
                //连接弯管与竖直管道
                wgcon2.ConnectTo(closecon);
                doc.Regenerate();
                return interduct;
            }
            catch (Exception ex)
            {
                // Any failure is rethrown to the caller after the finally block has run.
                throw ex;
            }
            finally
            {
                // Rolls back every status other than Committed, including an exception thrown
                // before Commit.
                var st = subTransaction.GetStatus();
                if (subTransaction != null)
                {
                    if (TransactionStatus.Committed != st)
                    {
                        subTransaction.RollBack();
                    }
                }
            }
        }
        #region 公用调用方法

        /// <summary>
        /// 设置同心异径弯头参数，依据风机盘管的参数
        /// </summary>
        /// <param name="coil">风机盘管的连接器</param>
        /// <param name="target">目标弯头</param>
        /// <param name="z">高差值</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetWGElbowParameter(Connector coil, FamilyInstance target, double z)
        {
            // Fills the elbow's size parameters from the terminal connector, setting each only
            // when the instance has that parameter.
            var conns = RevitToolsHelp.GetElementConnector(target, Domain.DomainHvac);
            if (coil.Shape == ConnectorProfileType.Round)
            {
                // Radius doubled into a diameter: a 0.5 ft radius gives 1.0 ft.
                var diameter = coil.Radius;//弯头直径
                if (target.GetParameter("同心圆直径") != null)
                {
                    RevitToolsHelp.GetParameter(target, "同心圆直径").Set(diameter * 2);
                }
            }
            else
            {
                // Rectangular connector: its width and height go straight into the elbow's width
                // and first height parameters.
                var diameter1 = coil.Width;//弯头直径
                var diameter2 = coil.Height;//弯头直径

                if (target.GetParameter("风道宽度") != null)
                {
                    RevitToolsHelp.GetParameter(target, "风道宽度").Set(diameter1);
                }
                if (target.GetParameter("风管高度1") != null)
                {
                    RevitToolsHelp.GetParameter(target, "风管高度1").Set(diameter2);
                }


            }
            // Offset parameter receives the stub length passed in, which is 50 mm from
            // CreateElbowDuctToConnector.
            if (target.GetParameter("管道偏移") != null)
            {
                RevitToolsHelp.GetParameter(target, "管道偏移").Set(z);
            }
        }

        /// <summary>
        /// 获取连接到管径的方向
        /// </summary>
        /// <param name="instance1">待判断的构件</param>
        /// <param name="conn">设备连接器</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Connector GetConnerctToDiameterPipe(FamilyInstance instance1, Connector conn)
        {
            // Picks the first elbow connector whose axis points the same way as the terminal's;
            // until one is found, the connector farthest from the terminal origin is kept. With
            // two connectors at 0.1 ft and 0.8 ft and none parallel, the 0.8 ft one is returned.
            // An empty list gives null.
            Connector result = null;
            double max = -1;
            var xyz1 = conn.Origin;
            var dir1 = conn.CoordinateSystem.BasisZ;
            var conns = RevitToolsHelp.GetElementConnector(instance1, Domain.DomainHvac);
            foreach (var connector in conns)
            {
                //平行时找到
                if (dir1.IsAlmostEqualTo(connector.CoordinateSystem.BasisZ, 1E-3))
                {
                    result = connector;
                    break;
                }
                else if (connector.Origin.DistanceTo(xyz1) > max)
                {
                    max = connector.Origin.DistanceTo(xyz1);
                    result = connector;
                }
            }
            return result;
        }

        /// <summary>
        /// 获取竖直方向的连接件
        /// </summary>
        /// <param name="instance1"></param>
        /// <param name="conn"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Connector GetConnectorToOtherDirection(FamilyInstance instance1, Connector conn)
        {
            // Mirror of GetConnerctToDiameterPipe: the first connector pointing opposite to the
            // terminal's axis, otherwise the nearest one to its origin.
            Connector result = null;
            var xyz1 = conn.Origin;
            var dir1 = conn.CoordinateSystem.BasisZ;
            double min = double.MaxValue;
            var conns = RevitToolsHelp.GetElementConnector(instance1, Domain.DomainHvac);
            foreach (var connector in conns)
            {
                //反向平行时找到
                if (dir1.IsAlmostEqualTo(-connector.CoordinateSystem.BasisZ, 1E-3))
                {
                    result = connector;
                    break;
                }
                else if (connector.Origin.DistanceTo(xyz1) < min)
                {
                    min = connector.Origin.DistanceTo(xyz1);
                    result = connector;
                }
            }
            return result;
        }

        /// <summary>
        /// 调整下部弯头角度
        /// </summary>
        /// <param name="wg"></param>
        /// <param name="conn"></param>
        /// <param name="doc"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AdjustWGElbowDirection(FamilyInstance wg, Connector conn, Document doc)
        {
            // Reference connector on the elbow that should face the terminal.
            var wgtempconn = GetConnectorToOtherDirection(wg, conn);
            var wgdir = wgtempconn.CoordinateSystem.BasisZ.Normalize();
            var dir1 = conn.CoordinateSystem.BasisZ.Normalize();

            // Signed angle from -wgdir to the terminal's axis, measured about their cross product.
            // Rotating by it makes the elbow connector point against the terminal.
            var ang = RevitToolsHelp.GetTwoVectorAngle(-wgdir, dir1, -wgdir.CrossProduct(dir1));
            var angdu = ang * 180 / Math.PI;
            // At exactly 0° or 180° the cross product is zero, so no rotation axis could be built;
            // the rotation is skipped in those two cases.
            if (angdu != 0 && angdu != 180)
            {
                var line = Line.CreateBound(conn.Origin, conn.Origin.Add((-wgdir.CrossProduct(dir1)).Normalize()));
                ElementTransformUtils.RotateElement(doc, wg.Id, line, ang);
            }

            //再次调整方向
            var ang1 = RevitToolsHelp.GetTwoVectorAngle(-wgtempconn.CoordinateSystem.BasisY, conn.CoordinateSystem.BasisY, -conn.CoordinateSystem.BasisZ);
            var angdu1 = ang1 * 180 / Math.PI;
            if (angdu1 != 0 && angdu1 != 180)
            {
                // Rotation axis runs along the terminal connector's Z, through its origin.
                var ct = conn.Origin + conn.CoordinateSystem.BasisZ * 100;
                var line1 = Line.CreateBound(conn.Origin, ct);
                ElementTransformUtils.RotateElement(doc, wg.Id, line1, -ang1);
            }
            RotateFamilyHelp help = new RotateFamilyHelp();
            // After both rotations the elbow is moved with the terminal connector's axis
            // direction.
            help.MovePiping(wg, dir1);
        }


        /// <summary>
        /// 判断设备连接器与风管连接器的Y轴是否平行
        /// </summary>
        /// <param name="coil">风机盘管设备连接器</param>
        /// <param name="elementInstanceconn1">设备风口连接管道的连接器</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool JudgeOnLine(Connector coil, Connector elementInstanceconn1)
        {
            // AngleTo returns a value in [0, π], so testing against 0 and π (1E-3 rad) covers both
            // the same-direction and opposite-direction cases.
            var ang = coil.CoordinateSystem.BasisY.AngleTo(elementInstanceconn1.CoordinateSystem.BasisY);
            if (Math.Abs(ang - 0) < 1E-3 || Math.Abs(ang - Math.PI) < 1E-3)
            {
                return true;
            }
            return false;
        }

        #endregion


        /// <summary>
        /// 依据连接器设置风管尺寸和标高
        /// </summary>
        /// <param name="duct"></param>
        /// <param name="conn"></param>
        /// <param name="inDuct"></param>
        /// <param name="isYAxis"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetDuctSizeByConnector(Duct duct, Connector conn, Duct inDuct, bool isYAxis = false)
        {
            // Copies the connector's size and its owner's level onto inDuct. For a rectangle,
            // width and height start swapped, and the horizontal case below may swap them back.
            if (conn.Shape == ConnectorSharp.Rect)
            {
                var width = conn.Height;
                var height = conn.Width;
                //根据风机盘管的旋转决定宽度和高度互换
                PipeExtend<Duct> oncepipe = new PipeExtend<Duct>(inDuct);
                // Only a horizontal inDuct (ends within 0.01 ft in Z) follows the main duct's
                // proportions. Example: a 400×200 connector gives width=200 and height=400. If the
                // main duct is at least as wide as high, these stay and the duct becomes 400 wide,
                // 200 high. If the main duct is taller, they swap and the duct becomes 200 wide,
                // 400 high.
                if (Math.Abs(oncepipe.StartConnector.Origin.Z - oncepipe.EndConnector.Origin.Z) < 0.01)
                {
                    //宽边长度过长时，交换长度方向
                    if (duct.GetParameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM).AsDouble() >= duct.GetParameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM).AsDouble())
                    {
                        if (height < width)
                        {
                            height = conn.Height;
                            width = conn.Width;
                        }
                    }
                    else
                    {
                        if (height > width)
                        {
                            height = conn.Height;
                            width = conn.Width;
                        }
                    }
                }

                ElementId levelid = null;
                // Level comes from GetHYLevel when it returns one, otherwise from the owner's
                // family level parameter.
                if (conn.Owner.GetHYLevel() != null)
                {
                    levelid = conn.Owner.GetHYLevel().Id;
                }
                else
                {
                    var levelparam = conn.Owner.GetParameter(BuiltInParameter.FAMILY_LEVEL_PARAM);
                    levelid = levelparam.AsElementId();
                }
                // A rectangular duct gets width and height. A duct without both parameters is
                // treated as round and takes the width value as its diameter.
                if (oncepipe.Piping.GetParameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM) != null && oncepipe.Piping.GetParameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM) != null)
                {
                    var pHeight = oncepipe.Piping.GetParameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM);
                    var pWidth = oncepipe.Piping.GetParameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM);

                    if (isYAxis)
                    {
                        pHeight.Set(width);
                        pWidth.Set(height);
                    }
                    else
                    {
                        pHeight.Set(width);
                        pWidth.Set(height);
                    }
                }
                else
                {
                    var dwidth = oncepipe.Piping.GetParameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM);
                    dwidth.Set(width);
                }

                var startLevelParam = oncepipe.Piping.GetParameter(BuiltInParameter.RBS_START_LEVEL_PARAM);
                startLevelParam.Set(levelid);

            }
            //如果是圆形后续将进行升级
            else if (conn.Shape == ConnectorSharp.Round)
            {
                // Round connector: diameter is twice the radius. A duct without a diameter
                // parameter gets that value for both height and width.
                var radius = conn.Radius;
                ElementId levelid = null;
                if (conn.Owner.GetHYLevel() != null)
                {
                    levelid = conn.Owner.GetHYLevel().Id;
                }
                else
                {
                    var levelparam = conn.Owner.GetParameter(BuiltInParameter.FAMILY_LEVEL_PARAM);
                    levelid = levelparam.AsElementId();
                }
                if (inDuct.GetParameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM) != null)
                {
                    var pwidth = inDuct.GetParameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM);
                    pwidth.Set(radius * 2);
                }
                else
                {
                    var pHeight = inDuct.GetParameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM);
                    pHeight.Set(radius * 2);
                    var pWidth = inDuct.GetParameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM);
                    pWidth.Set(radius * 2);
                }

                var startLevelParam = inDuct.GetParameter(BuiltInParameter.RBS_START_LEVEL_PARAM);
                startLevelParam.Set(levelid);

            }


        }
    }


}
