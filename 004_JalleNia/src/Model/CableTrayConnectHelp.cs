/*
 * Connects Revit cable trays with fittings: an elbow for two trays, a tee for three, a cross for
 * four, and also straight merges, size transitions and short link trays between offset runs. Trays
 * are wrapped in CableTrayExtend for geometry queries. A fitting comes either from Document.Create
 * or from a placed family instance whose ports are found by axis, turned about the vertical and
 * connected one by one. NewTeeFitting, NewCrossFitting, NewPlanarConnection and NewYZWFitting run
 * inside a SubTransaction that is rolled back in finally unless committed, so callers must already
 * hold an open Transaction. NewSomeConnect sorts a selection in HandlerCableTray and passes the
 * pairs that remain to ConnectAnyCableTray.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Visual;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Structure;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.RevitAPI2016;

namespace Model
{
    /// <summary>
    /// Holds no fields. Every method works only on the trays and document passed in, so one
    /// instance can be reused across calls and documents.
    /// </summary>
    public class CableTrayConnectHelp
    {
        #region 桥架弯头
        /// <summary>
        /// 生成桥架弯头和等径直通
        /// </summary>
        /// <param name="cableTrays"></param>
        /// <exception cref="ArgumentNullException"></exception>
        /// <seealso cref="Document.Create.NewElbowFitting(Connector, Connector)"/>
        public void NewElbowFitting(IList<CableTray> cableTrays)
        {
            Document doc = null;
            try
            {
                // Fewer than two trays ends with ArgumentNullException even when the list is not
                // null. Only entries 0 and 1 are used, and any extra trays are ignored.
                if (cableTrays.Count < 2)
                {
                   throw new ArgumentNullException(nameof(cableTrays), $"{nameof(cableTrays)}不允许为空!");
                }
                // Every fitting is created in the document of the first tray, so both trays must
                // belong to that document.
                doc =cableTrays[0].Document;
               CableTrayExtend<CableTray> cableTray1 = new CableTrayExtend<CableTray>(cableTrays[0]);
               CableTrayExtend<CableTray> cableTray2 = new CableTrayExtend<CableTray>(cableTrays[1]);

                // A non-null point leads to Revit's own elbow or the family route chosen below. A
                // null point skips the port checks and goes straight to the family route.
                XYZ pt = cableTray1.IntersectionPoint(cableTray2.CableTray);
                if (pt != null) 
                {
                   // Each tray gives the connector GetAppropriateConnector picks for the shared
                   // point, and the elbow is built between these two.
                   Connector connector1 = cableTray1.GetAppropriateConnector(pt);
                   Connector connector2 = cableTray2.GetAppropriateConnector(pt);

                    Transform t1 = connector1.CoordinateSystem;

                    Transform t2 = connector2.CoordinateSystem;

                    // Both ports must exist and be free. A port already joined to something makes
                    // the whole call throw instead of stacking a second fitting on it.
                    if (connector1 != null && connector2 != null && !connector1.IsConnected && !connector2.IsConnected)
                    {
                        // Coplanar trays go straight to Revit's elbow. When exactly one tray
                        // reports IsXYPlan, the connectors' X axes decide: parallel or opposite X
                        // axes still allow Revit's elbow, and any other orientation uses the
                        // family route. When neither or both report it and the trays are not
                        // coplanar, nothing is created and no error is raised.
                        if (cableTray1.IsSamePlan(cableTray2.CableTray))
                        {
                            doc.Create.NewElbowFitting(connector1, connector2);
                        }
                        else if (cableTray1.IsXYPlan() && !cableTray2.IsXYPlan())
                        {
                            if (t1.BasisX.IsAlmostEqualTo(t2.BasisX) || t1.BasisX.IsAlmostEqualTo(-t2.BasisX))
                            {
                                doc.Create.NewElbowFitting(connector1, connector2);
                            }
                            else
                            {
                                NewElbowTeeFittingVertical(doc, cableTray1, cableTray2);
                            }
                        }
                        else if (cableTray2.IsXYPlan() && !cableTray1.IsXYPlan())
                        {
                            if (t1.BasisX.IsAlmostEqualTo(t2.BasisX) || t1.BasisX.IsAlmostEqualTo(-t2.BasisX))
                            {
                                doc.Create.NewElbowFitting(connector1, connector2);
                            }
                            else
                            {
                                NewElbowTeeFittingVertical(doc, cableTray1, cableTray2);
                            }
                        }
                    }
                    else
                    {
                        throw new Exception($"桥架的端口已连接或者接口为空");
                    }
                }
                else
                {
                   // With no intersection point the family route is tried. It does nothing unless
                   // exactly one of the two trays reports IsXYPlan.
                   NewElbowTeeFittingVertical(doc,cableTray1, cableTray2);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 垂直桥架的弯头三通
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="cableTray1"></param>
        /// <param name="cableTray2"></param>
        private void NewElbowTeeFittingVertical(Document doc, CableTrayExtend<CableTray> cableTray1, CableTrayExtend<CableTray> cableTray2)
        {
            // Sorts the pair by IsXYPlan: the tray for which it is true is held as
            // cableTrayVertical and the other as cableTrayOther. If both or neither report it,
            // both stay null and the method returns without touching the document.
            CableTrayExtend<CableTray> cableTrayVertical = null;
            CableTrayExtend<CableTray> cableTrayOther = null;
            if (cableTray1.IsXYPlan() && !cableTray2.IsXYPlan())
            {
                cableTrayVertical = cableTray1;
                cableTrayOther = cableTray2;
            }
            else if (cableTray2.IsXYPlan() && !cableTray1.IsXYPlan())
            {
                cableTrayVertical = cableTray2;
                cableTrayOther = cableTray1;
            }

            if (cableTrayVertical != null && cableTrayOther != null)
            {
                // The list from GetAppropriateConnector is read as [port on cableTrayVertical,
                // port on cableTrayOther] and handed on in that order, so it must hold at least
                // two entries.
                IList<Connector> list = cableTrayVertical.GetAppropriateConnector(cableTrayOther.CableTray);
                NewElbowTeeFittingVertical(doc, cableTrayVertical, cableTrayOther, list[0], list[1]);
            }
        }

        /// <summary>
        /// 垂直桥架的弯头三通
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="cableTrayVertical"></param>
        /// <param name="cableTrayOther"></param>
        /// <param name="connVertical"></param>
        /// <param name="connOther"></param>
        private void NewElbowTeeFittingVertical(Document doc, CableTrayExtend<CableTray> cableTrayVertical, CableTrayExtend<CableTray> cableTrayOther, Connector connVertical, Connector connOther)
        {
            // Builds a family-based elbow or tee between a tray pair meeting at a right angle. The
            // fitting is placed at a projection point, regenerated, turned, moved and sized, then
            // both trays are redrawn to meet its ports and are connected. Each Regenerate is
            // placed so that connector origins read afterwards reflect the edit before it. A pair
            // that is not at a right angle returns with no change.
            VerticalCableTrayFittingType vTeeType;
            // connVerticalOrigin is cableTrayOther's far end, the end away from connOther. Its
            // height compared with connVertical picks the downward or upward elbow variant.
            Connector connVerticalOrigin = this.GetPlaneVerticalConnector(cableTrayOther, connOther);
            if (IsVerticalIntersection(cableTrayVertical, cableTrayOther))
            {
                // The fitting is placed where cableTrayOther's EndXYZ projects onto
                // cableTrayVertical's line.
                XYZ pointXYZ = cableTrayVertical.GetLineProject(cableTrayOther.EndXYZ);

                // A far end above connVertical passes true, which gives a DownSide elbow from
                // GetVTeeType. Level or lower gives an UpSide one.
                if (connVerticalOrigin.Origin.Z > connVertical.Origin.Z)
                {
                    vTeeType = GetVTeeType(connVertical, connOther, true);
                }
                else
                {
                     vTeeType = GetVTeeType(connVertical, connOther, false);
                }

                FamilySymbol fam = null;
                if (fam == null)
                {
                    throw new Exception($"REVIT软件自带的桥架弯头族没有加载到项目中");
                }

                //获取水平桥架方向向量
                Connector vectorConnector = GetPlaneVerticalConnector(cableTrayOther, connOther);
                // Unit vector from cableTrayOther's far end toward connOther. GetVerticalConnector
                // later accepts either sign of it, so only its axis matters.
                XYZ vector = (connOther.Origin - vectorConnector.Origin).Normalize();
                //获取垂直桥架的Z坐标
                double connectorZvalue = vectorConnector.Origin.Z;

                //放置族
                JalleNia.CloudFamily.Utils.RevitToolsHelp.ActivateFamilySymbol(fam);
                // The placement is NonStructural at the projection point. The fitting's connectors
                // have no reliable positions until the Regenerate that follows.
                FamilyInstance familyInstance = doc.Create.NewFamilyInstance(pointXYZ, fam, StructuralType.NonStructural);

                doc.Regenerate();

                // Turns the fitting about the vertical so that its horizontal port lines up with
                // the direction from connVertical toward cableTrayVertical's far end.
                ChangeVerticalTeeDirection(cableTrayVertical, connVertical, familyInstance);

                // cableTrayOther is slid onto the fitting's vertical port only while its far end
                // is still free, so a tray already joined elsewhere is not dragged.
                if (!connVerticalOrigin.IsConnected)
                {
                    MoveFamilyVerticalLocation(connVertical, connOther, cableTrayOther, familyInstance);
                }

                doc.Regenerate();

                #region 将属性赋值给族实例
                // Down-side elbows get the 小 width and height parameters from cableTrayVertical,
                // and every other type gets the 大 pair. The bend radius is then copied from the
                // same tray's RBS_CURVE_DIAMETER_PARAM.
                if (vTeeType == VerticalCableTrayFittingType.LeftDownSideElbow || vTeeType == VerticalCableTrayFittingType.RightDownSideElbow)
                {
                    familyInstance.GetParameter("横截面宽度小").Set(cableTrayVertical.CableTray.Width);
                    familyInstance.GetParameter("横截面高度小").Set(cableTrayVertical.CableTray.Height);
                }
                else
                {
                    familyInstance.GetParameter("横截面宽度大").Set(cableTrayVertical.CableTray.Width);
                    familyInstance.GetParameter("横截面高度大").Set(cableTrayVertical.CableTray.Height);
                }

                familyInstance.get_Parameter(BuiltInParameter.ELECTRICAL_CABLETRAY_BEND_RADIUS).Set(cableTrayVertical.CableTray.get_Parameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM).AsDouble());
                #endregion

                doc.Regenerate();

                //垂直桥架的走向
                XYZ vectorW = (GetPlaneVerticalConnector(cableTrayVertical, connVertical).Origin - connVertical.Origin).Normalize();
                // wConn is the fitting port whose Z axis is parallel or opposite to the direction
                // from connVertical toward cableTrayVertical's far end. It is null if no port has
                // that axis.
                Connector wConn = GetVerticalConnector(familyInstance,vectorW);

                // cableTrayVertical is redrawn from that port to its own far end, so its near end
                // now sits on the fitting and its far end stays where it was.
                Line lineW = Line.CreateBound(wConn.Origin, GetPlaneVerticalConnector(cableTrayVertical, connVertical).Origin);
                LocationCurve lc = cableTrayVertical.CableTray.Location as LocationCurve;
                lc.Curve = lineW;

                doc.Regenerate();

                //如果垂直方向的桥架的另一端为空，则调整桥架的起点
                if (!vectorConnector.IsConnected)
                {
                    // Only when cableTrayOther's far end is free: its curve is rebuilt from the
                    // fitting port facing along it to the same X and Y at connectorZvalue, the
                    // height its far end had before anything moved. Example: a port at (10,4,3)
                    // and a recorded Z of 12 give a line from (10,4,3) to (10,4,12).
                    Connector connEnd = GetVerticalConnector(familyInstance, vector);
                    XYZ originPoint = connEnd.Origin;
                    XYZ moveVector = new XYZ(connEnd.Origin.X, connEnd.Origin.Y, connectorZvalue);
                    Line newLine = null;

                    newLine = Line.CreateBound(originPoint, moveVector);
                    LocationCurve lct = cableTrayOther.CableTray.Location as LocationCurve;
                    lct.Curve = newLine;

                    doc.Regenerate();
                }

                double h;
                /**
                 * 由于revit生成的三通会以中心点的位置进行放置，为了避免偏移和形成错误的连接需要在桥架连接之前将垂直桥架进行偏移，
                 * 在垂直桥架连接完成之后再进行偏移
                 */
                h = cableTrayOther.CableTray.Height;

                // cableTrayOther takes cableTrayVertical's width and height only for the
                // connection step. Afterwards just the height is written back from h, so the width
                // change remains.
                cableTrayOther.CableTray.GetParameter(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM).Set(cableTrayVertical.CableTray.Width);
                cableTrayOther.CableTray.GetParameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM).Set(cableTrayVertical.CableTray.Height);
                doc.Regenerate();

                // Ports are looked up again after the curve edits, so the pair used for connecting
                // reflects the trays' current ends and not the ones passed in.
                IList<Connector> conns = cableTrayVertical.GetAppropriateConnector(cableTrayOther.CableTray);

                connVertical = conns[0];
                connOther = conns[1];

                // Fitting ports whose Z axis is vertical are joined to connOther, and every other
                // port is joined to connVertical.
                List<Connector> connList = RevitToolsHelp.GetConduitFittingConnectors(familyInstance);
                //连接水平桥架
                foreach (var item in connList)
                {
                    if (item.CoordinateSystem.BasisZ.IsAlmostEqualTo(XYZ.BasisZ) || item.CoordinateSystem.BasisZ.IsAlmostEqualTo(-XYZ.BasisZ))
                    {
                        item.ConnectTo(connOther);
                    }
                    else
                    {
                        item.ConnectTo(connVertical);
                    }
                }
               
                //设置回原始值
                doc.Regenerate();
                cableTrayOther.CableTray.GetParameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM).Set(h);
                doc.Regenerate();

            }

        }

        /// <summary>
        /// 得到管件上与指定方向平行的接口
        /// </summary>
        /// <param name="familyInstance"></param>
        /// <param name="vector"></param>
        /// <returns></returns>
        private Connector GetVerticalConnector(FamilyInstance familyInstance, XYZ vector)
        {
            // Returns the first fitting port whose normalized Z axis matches vector or its
            // opposite, or null when none does. vector must already be unit length, because
            // IsAlmostEqualTo compares the vectors directly.
            Connector conn = null;
            List<Connector> connList = RevitToolsHelp.GetConduitFittingConnectors(familyInstance);
            foreach (var item in connList)
            {
                if (item.CoordinateSystem.BasisZ.Normalize().IsAlmostEqualTo(-vector) || item.CoordinateSystem.BasisZ.Normalize().IsAlmostEqualTo(vector))
                {
                    conn = item;
                    break;
                }
            }
            return conn;
        }

        #region 修改族实例的参数

        /// <summary>
        /// 更改垂直的三通方向
        /// </summary>
        /// <param name="cableTray"></param>
        /// <param name="tempConnector"></param>
        /// <param name="familyInstance"></param>
        private void ChangeVerticalTeeDirection(CableTrayExtend<CableTray> cableTray, Connector tempConnector, FamilyInstance familyInstance)
        {
            // vector runs from tempConnector to the tray's far end. The loop keeps the last
            // fitting port whose Z axis is not vertical. The fitting is then turned about a
            // vertical line through its location point by the plane angle from that port's Z axis
            // to vector. AngleOnPlaneTo projects both vectors onto the plane and measures
            // counterclockwise about Z in [0, 2π), so a port facing +X and a tray running toward
            // +Y give π/2.
            Connector horizontalConn = null;
            XYZ vector = (GetPlaneVerticalConnector(cableTray, tempConnector).Origin - tempConnector.Origin).Normalize();
            //得到三通上的水平接头
            List<Connector> connList = RevitToolsHelp.GetConduitFittingConnectors(familyInstance);

            foreach (var item in connList)
            {
                if (!item.CoordinateSystem.BasisZ.IsAlmostEqualTo(XYZ.BasisZ) && !item.CoordinateSystem.BasisZ.IsAlmostEqualTo(-XYZ.BasisZ))
                {
                    horizontalConn = item;
                }
            }

            if (horizontalConn != null)
            {
                //计算桥架方向和水平接头的Z轴夹角，用来确定三通的方向
                double angle = 0;
                angle = horizontalConn.CoordinateSystem.BasisZ.AngleOnPlaneTo(vector, XYZ.BasisZ);

                // Only an exact zero skips the turn. Tiny angles left by rounding still rotate the
                // fitting by that small amount.
                if (angle != 0)
                {
                    Line rotateLine = Line.CreateUnbound((familyInstance.Location as LocationPoint).Point, XYZ.BasisZ);
                    familyInstance.Location.Rotate(rotateLine, angle);
                }
            }
        }

        
		/// <summary>
        /// 改变族实例的位置
        /// </summary>
        /// <param name="tempConnector"></param>
        /// <param name="connector"></param>
        /// <param name="cableTray"></param>
        /// <param name="familyInstance"></param>
        private void MoveFamilyVerticalLocation(Connector tempConnector, Connector connector, CableTrayExtend<CableTray> cableTray, FamilyInstance familyInstance)
        {
            // Moves cableTray by the offset from connector to the first fitting port whose Z axis
            // is ±Z, which leaves connector on that port's origin. Nothing moves when no port is
            // vertical. Example: a port at (2,0,5) and connector at (2,0,3) move the tray by
            // (0,0,2).
            List<Connector> connList = RevitToolsHelp.GetConduitFittingConnectors(familyInstance);

            foreach (var item in connList)
            {
                if (item.CoordinateSystem.BasisZ.IsAlmostEqualTo(new XYZ(0, 0, 1)) || item.CoordinateSystem.BasisZ.IsAlmostEqualTo(new XYZ(0, 0, -1)))
                {
                    cableTray.CableTray.Location.Move(item.Origin - connector.Origin);
                    break;
                }
            }
        }


        /// <summary>
        /// 得到三通的类型
        /// </summary>
        /// <param name="connectorVertical"></param>
        /// <param name="connectorOther"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        private VerticalCableTrayFittingType GetVTeeType(Connector connectorVertical, Connector connectorOther, bool b)
        {
            // Works in plan. Both origins are dropped to Z=0, a line is laid through
            // connectorVertical along its Z axis, and newV points from the foot of the
            // perpendicular to connectorOther. The counterclockwise angle from -BasisZ to newV
            // picks Left near π/2 and Right near 3π/2, with a tolerance of 0.001 rad. Any other
            // angle also ends as Right through the fallback below. b picks Down over Up.
            VerticalCableTrayFittingType vTeeType = VerticalCableTrayFittingType.Undefined;
            XYZ originPoint = new XYZ(connectorOther.Origin.X, connectorOther.Origin.Y, 0);
            XYZ projectPoint = new XYZ(connectorVertical.Origin.X, connectorVertical.Origin.Y, 0);

            XYZ vector = -connectorVertical.CoordinateSystem.BasisZ;

            XYZ originY = -vector;
            Line line = Line.CreateUnbound(projectPoint, originY);
            XYZ normal = line.Project(originPoint).XYZPoint;

            XYZ newV = (originPoint - normal).Normalize();

            // Example: a BasisZ of (1,0,0) makes vector (-1,0,0). With connectorOther at (0,5)
            // relative to connectorVertical, newV is (0,1,0). Turning counterclockwise from 180°
            // to 90° takes 270°, so pAngle is 3π/2 and the result is a Right elbow.
            double pAngle = vector.AngleOnPlaneTo(newV, XYZ.BasisZ);

            if (Math.Abs(Math.PI / 2 - pAngle) < 0.001)
            {
                if (b)
                {
                    vTeeType = VerticalCableTrayFittingType.LeftDownSideElbow;
                }
                else
                {
                    vTeeType = VerticalCableTrayFittingType.LeftUpSideElbow;
                }
            }
            else if (Math.Abs(3 * Math.PI / 2 - pAngle) < 0.001)
            {
                if (b)
                {
                    vTeeType = VerticalCableTrayFittingType.RightDownSideElbow;
                }
                else
                {
                    vTeeType = VerticalCableTrayFittingType.RightUpSideElbow;
                }
            }

            // The fallback means this method never returns Undefined, so callers always get a
            // concrete elbow type.
            if (vTeeType == VerticalCableTrayFittingType.Undefined)
            {
                if (b)
                {
                    vTeeType = VerticalCableTrayFittingType.RightDownSideElbow;
                }
                else
                {
                    vTeeType = VerticalCableTrayFittingType.RightUpSideElbow;
                }
            }

            return vTeeType;
        }

        /// <summary>
        /// 垂直桥架的三通类型
        /// </summary>
        /// <param name="b"></param>
        /// <param name="connector1"></param>
        /// <param name="connector2"></param>
        /// <returns></returns>
        private VerticalCableTrayFittingType GetVerticalTeeType(bool b, Connector connector1, Connector connector2)
        {
            // Compares connector1's X and Y axes with connector2's Z axis. A parallel X axis gives
            // a side tee, a parallel Y axis gives a straight tee, and anything else falls back to
            // a side tee. b true picks the Down variant. Undefined is never returned.
            VerticalCableTrayFittingType vTeeType = VerticalCableTrayFittingType.Undefined;

            XYZ originX = connector1.CoordinateSystem.BasisX;
            XYZ originY = connector1.CoordinateSystem.BasisY;
            XYZ yzVector = connector2.CoordinateSystem.BasisZ;

            if (connector2.CoordinateSystem.BasisZ.IsAlmostEqualTo(yzVector) || connector2.CoordinateSystem.BasisZ.IsAlmostEqualTo(-yzVector))
            {
                if (originX.IsAlmostEqualTo(yzVector) || originX.IsAlmostEqualTo(-yzVector))
                {
                    if (b)
                    {
                        vTeeType = VerticalCableTrayFittingType.VerticalDownSideTee;
                    }
                    else
                    {
                        vTeeType = VerticalCableTrayFittingType.VerticalUpSideTee;
                    }
                }
                else if (originY.IsAlmostEqualTo(yzVector) || originY.IsAlmostEqualTo(-yzVector))
                {
                    if (b)
                    {
                        vTeeType = VerticalCableTrayFittingType.VerticalDownTee;
                    }
                    else
                    {
                        vTeeType = VerticalCableTrayFittingType.VerticalUpTee;
                    }
                }
            }

            if (vTeeType == VerticalCableTrayFittingType.Undefined)
            {
                if (b)
                {
                    vTeeType = VerticalCableTrayFittingType.VerticalDownSideTee;
                }
                else
                {
                    vTeeType = VerticalCableTrayFittingType.VerticalUpSideTee;
                }
            }

            return vTeeType;

        }

        #endregion


        /// <summary>
        /// 垂直桥架的小三通类型和大三通
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        private VerticalCableTrayFittingType GetVerticalCornerTeeType(bool b)
        {
            // True maps to VerticalDownCornerTee and false to VerticalUpCornerTee. Undefined is
            // never returned.
            VerticalCableTrayFittingType vTeeType = VerticalCableTrayFittingType.Undefined;
            if (b)
            {
                vTeeType = VerticalCableTrayFittingType.VerticalDownCornerTee;
            }
            else
            {
                vTeeType = VerticalCableTrayFittingType.VerticalUpCornerTee;
            }
            return vTeeType;
        }

        /// <summary>
        /// 连接水平方向桥架
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="cableTray"></param>
        /// <param name="cableTrayOther"></param>
        /// <param name="connectorV"></param>
        /// <param name="connector"></param>
        /// <param name="conn"></param>
        /// <param name="familyInstance"></param>
        private void ConnectHorizontalTray(Document doc, CableTrayExtend<CableTray> cableTray, CableTrayExtend<CableTray> cableTrayOther, Connector connectorV, Connector connector, Connector conn, FamilyInstance familyInstance)
        {
            // Each fitting port is matched by its Z axis. A port equal to the direction from
            // connector toward cableTray's far end joins connector, and one equal to the direction
            // along cableTrayOther joins conn. Any other port joins connectorV. Matching needs the
            // exact direction, so a port facing the opposite way also goes to connectorV.
            List<Connector> connList = RevitToolsHelp.GetConduitFittingConnectors(familyInstance);
            XYZ vector1 = GetOriginVector(doc, cableTray, connector);
            XYZ vector2 = GetOriginVector(doc, cableTrayOther, conn);

            foreach (var item in connList)
            {
                if (item.CoordinateSystem.BasisZ.IsAlmostEqualTo(vector1))
                {
                    connector.ConnectTo(item);
                }
                else if (item.CoordinateSystem.BasisZ.IsAlmostEqualTo(vector2))
                {
                    conn.ConnectTo(item);
                }
                else
                {
                    connectorV.ConnectTo(item);
                }
            }
        }

        /// <summary>
        /// 桥架宽度是否一致
        /// </summary>
        /// <param name="cableTray"></param>
        /// <param name="cableTrayOther"></param>
        /// <returns></returns>
        private bool IsVerticalWidthCableTray(CableTrayExtend<CableTray> cableTray, CableTrayExtend<CableTray> cableTrayOther)
        {
            // Only the start connectors' widths are compared, within 0.0001 feet in Revit internal
            // units. Heights are ignored, so trays of equal width but different height still count
            // as matching.
            bool isVertical = false;
            if (Math.Abs(cableTrayOther.CustomConnectorStart.Connector.Width - cableTray.CustomConnectorStart.Connector.Width) < 0.0001)
            {
                isVertical = true;
            }
            else
            {
                isVertical = false;
            }

            return isVertical;
        }

        /// <summary>
        /// 是否为垂直桥架交叉
        /// </summary>
        /// <param name="cableTray"></param>
        /// <param name="cableTrayOther"></param>
        /// <returns></returns>
        public bool IsVerticalIntersection(CableTrayExtend<CableTray> cableTray, CableTrayExtend<CableTray> cableTrayOther)
        {
            // Uses each location curve's end-minus-start vector. AngleTo returns 0 to π and π/2 is
            // its own mirror, so trays running opposite ways test the same. The result is true
            // only within 0.001 rad of π/2, so skewed crossings return false.
            bool isVertical = false;

            Curve line1 = cableTray.GetLocationCurve();
            Curve line2 = cableTrayOther.GetLocationCurve();

            XYZ vector1 = line1.GetEndPoint(1) - line1.GetEndPoint(0);
            XYZ vector2 = line2.GetEndPoint(1) - line2.GetEndPoint(0);
            double pAngle = vector1.AngleTo(vector2);

            if (Math.Abs(Math.PI / 2 - pAngle) < 0.001)
            {
                isVertical = true;
            }

            return isVertical;
        }

        #endregion

        #region 桥架三通
        /// <summary>
        /// 生成桥架三通
        /// </summary>
        /// <param name="cableTrays"></param>
        public void NewTeeFitting(IList<CableTray> cableTrays)
        {
            // Builds a tee from three trays, read from the first three entries after
            // ArrangeTempCableTray reorders them. All-coplanar trays use Revit's NewTeeFitting.
            // When exactly one tray reports IsXYPlan, a family-based straight tee is tried. Mixed
            // planes make the sloped or vertical tray the branch for a straight, side or corner
            // tee. Everything after the count check runs in a SubTransaction that finally rolls
            // back unless committed.
            SubTransaction subTransaction = null;
            Document doc = null;
            try
            {
                // Fewer than three trays throws before the sub-transaction starts, so there is
                // nothing to roll back in that case.
                if (cableTrays.Count < 3)
                {
                   throw new ArgumentNullException(nameof(cableTrays), $"{nameof(cableTrays)}不允许为空!");
                }
                doc =cableTrays[0].Document;
               IList<CableTray> tempCableTrays = new List<CableTray>();
                // ArrangeTempCableTray moves the tray that is outside any collinear or parallel
                // pair with the first entry to the front. Index 0 is then the branch, and indices
                // 1 and 2 form the run.
                tempCableTrays = ArrangeTempCableTray(cableTrays);
               CableTrayExtend<CableTray> cableTray1 = new CableTrayExtend<CableTray>(tempCableTrays[0]);
                CableTrayExtend<CableTray> cableTray2 = new CableTrayExtend<CableTray>(tempCableTrays[1]);
                CableTrayExtend<CableTray> cableTray3 = new CableTrayExtend<CableTray>(tempCableTrays[2]);
                CableTrayExtend<CableTray> tempCableTray = null;

                subTransaction = new SubTransaction(doc);
                subTransaction.Start();

                // All three coplanar: the junction is where the branch meets tray 2. No fitting is
                // made and no error is raised if IntersectionPoint returns null.
                if (cableTray1.IsSamePlan(tempCableTrays[1]) && cableTray1.IsSamePlan(tempCableTrays[2]))
                {
                   XYZ pt = cableTray1.IntersectionPoint(cableTray2.CableTray);
                    if (pt != null)
                    {
                        // The same tray listed twice is split with Separate at the junction, and
                        // item 1 of the result becomes the third leg. Callers rely on this by
                        // passing one run tray twice.
                        if (cableTray2.CableTray.UniqueId == cableTray3.CableTray.UniqueId)
                        {
                           IList<CableTray> shortCableTray = new List<CableTray>();
                            shortCableTray = cableTray2.Separate(pt);
                            tempCableTray = new CableTrayExtend<CableTray>(shortCableTray[1]);
                        }
                        else 
                        {
                            // Distinct run trays are accepted only when collinear or parallel with
                            // tray 2. Otherwise tempCableTray stays null and the call throws
                            // below.
                            if(cableTray2.IsCableTrayOnLine(cableTray3.CableTray)|| cableTray2.IsParallel(cableTray3.CableTray))
                            {
                                tempCableTray = new CableTrayExtend<CableTray>(cableTray3.CableTray);
                            }
                        }

                        if (tempCableTray != null)
                        {
                            // GetCloseConnector picks each tray's port nearest the junction. All
                            // three ports must exist and be free before Revit is asked for the
                            // tee.
                            Connector connector1 = cableTray1.GetCloseConnector(pt);
                            Connector connector2 = cableTray2.GetCloseConnector(pt);
                            Connector connector3 = tempCableTray.GetCloseConnector(pt);
                            

                            if (connector1 != null && connector2 != null && connector3 != null)
                            {
                                if (!connector1.IsConnected && !connector2.IsConnected && !connector3.IsConnected)
                                {
                                    // Revit's NewTeeFitting takes the two run connectors first and
                                    // the branch connector last.
                                    doc.Create.NewTeeFitting(connector2, connector3, connector1);
                                }
                                else
                                {
                                    throw new Exception($"桥架的端口已连接或者接口为空");
                                }
                            }
                            else
                            {
                                throw new Exception($"接口中出现了非桥架形成的连接,中断连接");
                            }
                        }
                        else
                        {
                            throw new Exception($"接口中出现了非桥架形成的连接,中断连接");
                        }
                    }
                }
                else if (cableTray1.IsXYPlan() && !cableTray2.IsXYPlan() && !cableTray3.IsXYPlan() ||
                    cableTray2.IsXYPlan() && !cableTray1.IsXYPlan() && !cableTray3.IsXYPlan() ||
                    cableTray3.IsXYPlan() && !cableTray2.IsXYPlan() && !cableTray1.IsXYPlan())
                {
                   List<CableTrayExtend<CableTray>> list = GetDifferentPlanCableTray(cableTray1,cableTray2,cableTray3);
                    if (list.Count == 2)
                    {
                        // The two sloped or vertical trays become trays 2 and 3. Tray 1 is
                        // reassigned to whichever input is neither of them, compared by integer
                        // element id.
                        cableTray2 = list[0];
                        cableTray3 = list[1];
                        if (cableTray1.CableTray.Id.IntegerValue != cableTray2.CableTray.Id.IntegerValue && cableTray1.CableTray.Id.IntegerValue != cableTray3.CableTray.Id.IntegerValue)
                        {
                            cableTray1 = cableTray1;
                        }
                        else if(tempCableTrays[1].Id.IntegerValue != cableTray2.CableTray.Id.IntegerValue && tempCableTrays[1].Id.IntegerValue != cableTray3.CableTray.Id.IntegerValue)
                        {
                            cableTray1 = new CableTrayExtend<CableTray>(tempCableTrays[1]);
                        }
                        else
                        {
                            cableTray1 = new CableTrayExtend<CableTray>(tempCableTrays[2]);
                        }
                        // The junction is tray 1's EndXYZ projected onto tray 2's line.
                        XYZ pos = cableTray2.GetLineProject(cableTray1.EndXYZ);
                        if (pos != null)
                        {
                            if (cableTray2.CableTray.UniqueId == cableTray3.CableTray.UniqueId)
                            {
                                IList<CableTray> shortCableTray = new List<CableTray>();
                                shortCableTray = cableTray2.Separate(pos);
                                tempCableTray = new CableTrayExtend<CableTray>(shortCableTray[1]);
                            }
                            else
                            {
                                tempCableTray = new CableTrayExtend<CableTray>(cableTray3.CableTray);
                            }
                            if (tempCableTray != null)
                            {
                                Connector connector1 = cableTray1.GetCloseConnector(pos);
                                Connector connector2 = cableTray2.GetCloseConnector(pos);
                                Connector connector3 = tempCableTray.GetCloseConnector(pos);
                                // connectorV is tray 1's far end. vector points from it toward the
                                // junction, and originV keeps its position for redrawing tray 1
                                // later.
                                Connector connectorV = GetPlaneVerticalConnector(cableTray1, connector1);
                                XYZ vector = (connector1.Origin - connectorV.Origin).Normalize();
                                XYZ originV = connectorV.Origin;

                                // All three ports must exist and be free. Otherwise the call
                                // throws and finally rolls back the sub-transaction, including any
                                // split made above.
                                if (connector1 != null && !connector1.IsConnected && connector2 != null&&!connector2.IsConnected&&connector3 != null&&!connector3.IsConnected)
                                {
                                    // Only a collinear tray 2 and third leg lead to a fitting
                                    // here. Other pairs place nothing and raise no error.
                                    if (cableTray2.IsCableTrayOnLine(tempCableTray.CableTray))
                                    {
                                        // The connector overload compares the direction from
                                        // connector1 to connectorV with connector2's Y axis: equal
                                        // gives VerticalUpTee, opposite gives VerticalDownTee, and
                                        // any other direction gives Undefined, which skips the
                                        // fitting.
                                        VerticalCableTrayFittingType vTeeType = GetVerticalTeeType(connector2, connector1, connectorV);
                                        if (vTeeType != VerticalCableTrayFittingType.Undefined)
                                        {
                                            FamilySymbol fam = null;

                                            if (fam == null)
                                            {
                                                throw new Exception($"{nameof(fam)}没有加载到项目中");
                                            }

                                            JalleNia.CloudFamily.Utils.RevitToolsHelp.ActivateFamilySymbol(fam);

                                            FamilyInstance familyInstance = doc.Create.NewFamilyInstance(pos, fam, StructuralType.NonStructural);
                                            doc.Regenerate();

                                            // Turns the placed tee so that its vertical port lines
                                            // up with connector2's Y axis, then tips it a quarter
                                            // turn about that port's X axis.
                                            RotateVerticalTee(doc, familyInstance, vTeeType, connector2);

                                            // Tray 1 is slid onto the tee's horizontal port only
                                            // when the far ends of both run trays are free.
                                            if (!GetPlaneVerticalConnector(cableTray2, connector2).IsConnected && !GetPlaneVerticalConnector(tempCableTray, connector3).IsConnected)
                                            {
                                                MoveFamilyVerticalLocation(cableTray1, connector1, familyInstance);
                                            }

                                            // Joins each tee port by the direction it faces. A
                                            // port matching neither run direction goes to
                                            // connector1.
                                            ConnectHorizontalTray(doc, cableTray2, tempCableTray, connector1, connector2, connector3, familyInstance);

                                            // Up tees get the 大 width and height from tray 2, and
                                            // Down tees get the 小 pair.
                                            if (vTeeType == VerticalCableTrayFittingType.VerticalUpTee)
                                            {
                                                familyInstance.GetParameter("横截面宽度大").Set(cableTray2.CableTray.Width);
                                                familyInstance.GetParameter("横截面高度大").Set(cableTray2.CableTray.Height);
                                            }
                                            else if (vTeeType == VerticalCableTrayFittingType.VerticalDownTee)
                                            {
                                                familyInstance.GetParameter("横截面宽度小").Set(cableTray2.CableTray.Width);
                                                familyInstance.GetParameter("横截面高度小").Set(cableTray2.CableTray.Height);
                                            }

                                            doc.Regenerate();

                                            // When tray 1's far end is free, tray 1 is redrawn
                                            // between the tee port facing along it and originV's X
                                            // and Y at that port's height. Up tees start the line
                                            // at the originV point, and Down tees start it at the
                                            // port.
                                            if (!connectorV.IsConnected)
                                            {
                                                Connector connEnd = GetVerticalConnector(familyInstance, vector);
                                                XYZ originPoint = connEnd.Origin;
                                                XYZ moveVector = new XYZ(originV.X, originV.Y, originPoint.Z);
                                                Line newLine = null;
                                                if (vTeeType == VerticalCableTrayFittingType.VerticalUpTee)
                                                {
                                                    newLine = Line.CreateBound(moveVector, originPoint);
                                                }
                                                else if (vTeeType == VerticalCableTrayFittingType.VerticalDownTee)
                                                {
                                                    newLine = Line.CreateBound(originPoint, moveVector);
                                                }

                                                LocationCurve lct = cableTray1.CableTray.Location as LocationCurve;
                                                lct.Curve = newLine;
                                                doc.Regenerate();
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    throw new Exception($"桥架的端口已连接或者接口为空");
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Reached when neither the all-coplanar case nor the single-IsXYPlan case
                    // holds. Some pair must then share a plane while the remaining tray does not,
                    // or the call throws.
                    if (cableTray1.IsSamePlan(tempCableTrays[1]) && !cableTray1.IsSamePlan(tempCableTrays[2]) ||
                       cableTray1.IsSamePlan(tempCableTrays[2]) && !cableTray1.IsSamePlan(tempCableTrays[1]) ||
                       cableTray2.IsSamePlan(tempCableTrays[2]) && !cableTray2.IsSamePlan(tempCableTrays[0]))
                    {
                       // GetCableTray returns the first tray whose ends differ in height, or tray
                       // 1 when none do. That tray is swapped into slot 1, and the tray it
                       // replaces moves into the slot it left.
                       CableTrayExtend<CableTray> tempCableTray2 = GetCableTray(new CableTrayExtend<CableTray>[]{ cableTray1, cableTray2, cableTray3 });
                        if (tempCableTray2.CableTray.Id.IntegerValue == cableTray1.CableTray.Id.IntegerValue)
                        {
                            cableTray1 = tempCableTray2;
                        }
                        else if(tempCableTray2.CableTray.Id.IntegerValue == cableTray2.CableTray.Id.IntegerValue)
                        {
                            cableTray2 = cableTray1;
                            cableTray1 = tempCableTray2;
                        }
                        else
                        {
                            cableTray3 = cableTray1;
                            cableTray1 = tempCableTray2;
                        }

                        // The junction is tray 1's EndXYZ projected onto tray 2's line. A null
                        // projection skips all work, and the commit still runs.
                        XYZ pt = cableTray2.GetLineProject(cableTray1.EndXYZ);
                        if (pt != null)
                        {
                            if (cableTray2.CableTray.UniqueId == cableTray3.CableTray.UniqueId)
                            {
                               IList<CableTray> shortCableTray = new List<CableTray>();
                                shortCableTray = cableTray2.Separate(pt);
                                tempCableTray = new CableTrayExtend<CableTray>(shortCableTray[1]);
                            }
                            else
                            {
                                tempCableTray = new CableTrayExtend<CableTray>(cableTray3.CableTray);
                            }

                            if (tempCableTray != null)
                            {
                                Connector connector1 = cableTray1.GetCloseConnector(pt);
                                Connector connector2 = cableTray2.GetCloseConnector(pt);
                                Connector connector3 = tempCableTray.GetCloseConnector(pt);
                                Connector connectorV = GetPlaneVerticalConnector(cableTray1, connector1);
                                XYZ vector = (connector1.Origin - connectorV.Origin).Normalize();
                                // zValue keeps tray 1's far-end height before anything moves. c is
                                // true when connector2 sits below that far end, which selects the
                                // Down variants. Equal heights count as Up.
                                double zValue = connectorV.Origin.Z;
                                bool c = false;
                                if (connector2.Origin.Z < connectorV.Origin.Z)
                                {
                                    c = true;
                                }
                                else
                                {
                                    c = false;
                                }

                                if (connector1 != null && !connector1.IsConnected && connector2 != null && !connector2.IsConnected && connector3 != null && !connector3.IsConnected)
                                {
                                    XYZ cableTrayV1X = null;
                                    XYZ cableTrayV1Y = null;
                                    XYZ cableTrayV2X = null;
                                    XYZ cableTrayV3Y = null;
                                    FamilyInstance familyInstance = null;
                                    FamilySymbol fam = null;
                                    VerticalCableTrayFittingType vTeeType = VerticalCableTrayFittingType.Undefined;

                                    // A collinear run gets a straight or side tee. A run meeting
                                    // at a right angle with matching widths gets a corner tee at
                                    // the run trays' intersection. Anything else leaves vTeeType
                                    // Undefined and skips the sizing and redrawing below.
                                    if (cableTray2.IsCableTrayOnLine(tempCableTray.CableTray))
                                    {
                                        // The bool overload reads connector1's axes against
                                        // connector2's Z axis, so the branch tray's orientation
                                        // decides between straight and side tees.
                                        vTeeType = GetVerticalTeeType(c, connector1, connector2);
                                        fam = null;

                                        if (fam == null)
                                        {
                                            throw new Exception($"{nameof(fam)}没有加载到项目中");
                                        }

                                        JalleNia.CloudFamily.Utils.RevitToolsHelp.ActivateFamilySymbol(fam);
                                        familyInstance = doc.Create.NewFamilyInstance(pt, fam, StructuralType.NonStructural);
                                        doc.Regenerate();

                                        // HandleFamly turns the tee about the vertical to match
                                        // connector2's axes before any tray is moved.
                                        HandleFamly(connector2, familyInstance, vTeeType, connector1);
                                        // Tray 1 is turned and moved onto the tee's vertical port
                                        // only while its far end is free.
                                        if (!connectorV.IsConnected)
                                        {
                                            ChangeVerticalTeeDirection(cableTray2, cableTray1, connector1, vTeeType, familyInstance, pt);
                                        }

                                        doc.Regenerate();

                                        // When the run trays differ in size, tray 2's
                                        // start-connector X and Y axes are recorded before
                                        // connecting, so they can be compared with the axes read
                                        // after the regenerate.
                                        if (!PipingIsCommonDefinition(cableTray2, tempCableTray))
                                        {
                                            Transform transform = cableTray2.CustomConnectorStart.Connector.CoordinateSystem;
                                            cableTrayV1X = transform.BasisX;
                                            cableTrayV1Y = transform.BasisY;
                                        }

                                        ConnectHorizontalAndVertical(doc, cableTray2, tempCableTray, connector1, connector2, connector3, familyInstance);

                                    }
                                    else if (cableTray2.IsIntersection(tempCableTray.CableTray))
                                    {
                                        // Corner tees use the run trays' intersection as the
                                        // placement point and need both run trays to match tray
                                        // 1's width.
                                        if (IsVerticalIntersection(cableTray2, tempCableTray))
                                        {
                                            pt = cableTray2.IntersectionPoint(tempCableTray.CableTray);
                                            if (IsVerticalWidthCableTray(cableTray1, cableTray2) && IsVerticalWidthCableTray(cableTray1, tempCableTray))
                                            {
                                                vTeeType = GetVerticalCornerTeeType(c);
                                                fam = null;
                                                if (fam == null)
                                                {
                                                    throw new Exception($"{nameof(fam)}没有加载到项目中");
                                                }

                                                JalleNia.CloudFamily.Utils.RevitToolsHelp.ActivateFamilySymbol(fam);

                                                familyInstance = doc.Create.NewFamilyInstance(pt, fam, StructuralType.NonStructural);
                                                doc.Regenerate();

                                                // The branch tray is turned and moved onto the
                                                // fitting's vertical port only while its far end is
                                                // free.
                                                if (!GetPlaneVerticalConnector(cableTray1, connector1).IsConnected)
                                                {
                                                    AlignVerticalCableTray(cableTray2, cableTray1, connector1, vTeeType, familyInstance);
                                                }

                                                // Turns the corner tee so that its two horizontal
                                                // ports face along tray 2 and the third leg.
                                                RotateCornerTee(cableTray2, connector2, tempCableTray, connector3, familyInstance, vTeeType);

                                                // Size mismatch records both run trays' start axes,
                                                // which turns on the two-tray comparison further
                                                // down.
                                                if (!PipingIsCommonDefinition(cableTray2, tempCableTray))
                                                {
                                                    Transform transform1 = cableTray2.CustomConnectorStart.Connector.CoordinateSystem;
                                                    Transform transform2 = tempCableTray.CustomConnectorStart.Connector.CoordinateSystem;
                                                    cableTrayV1X = transform1.BasisX;
                                                    cableTrayV1Y = transform1.BasisY;
                                                    cableTrayV2X = transform2.BasisX;
                                                    cableTrayV3Y = transform2.BasisY;
                                                }

                                                ConnectHorizontalAndVertical(doc, cableTray2, tempCableTray, connector1, connector2, connector3, familyInstance);
                                            }
                                        }
                                    }

                                    // Side tees get both widths and the 大 height from tray 2, Down
                                    // tees get the 小 pair, and Up tees and both corner tees get
                                    // the 大 pair. The bend radius comes from tray 2's
                                    // RBS_CURVE_DIAMETER_PARAM.
                                    if (!vTeeType.Equals(VerticalCableTrayFittingType.Undefined))
                                    {
                                        #region 修改族实例的参数

                                        if (vTeeType == VerticalCableTrayFittingType.VerticalDownSideTee || vTeeType == VerticalCableTrayFittingType.VerticalUpSideTee)
                                        {
                                            familyInstance.GetParameter("横截面宽度大").Set(cableTray2.CableTray.Width);
                                            familyInstance.GetParameter("横截面宽度小").Set(cableTray2.CableTray.Width);
                                            familyInstance.GetParameter("横截面高度大").Set(cableTray2.CableTray.Height);
                                        }
                                        else if (vTeeType == VerticalCableTrayFittingType.VerticalDownTee)
                                        {
                                            familyInstance.GetParameter("横截面宽度小").Set(cableTray2.CableTray.Width);
                                            familyInstance.GetParameter("横截面高度小").Set(cableTray2.CableTray.Height);
                                        }
                                        else if (vTeeType == VerticalCableTrayFittingType.VerticalUpTee || vTeeType == VerticalCableTrayFittingType.VerticalUpCornerTee || vTeeType == VerticalCableTrayFittingType.VerticalDownCornerTee)
                                        {
                                            familyInstance.GetParameter("横截面宽度大").Set(cableTray2.CableTray.Width);
                                            familyInstance.GetParameter("横截面高度大").Set(cableTray2.CableTray.Height);
                                        }

                                        familyInstance.get_Parameter(BuiltInParameter.ELECTRICAL_CABLETRAY_BEND_RADIUS).Set(cableTray2.CableTray.get_Parameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM).AsDouble());

                                        #endregion

                                        doc.Regenerate();

                                        // Axes are read again after the regenerate and compared
                                        // with those recorded before connecting. A match of the
                                        // kind tested calls Rotate90 on that tray. Only tray 2 is
                                        // checked after a straight or side tee, and both run trays
                                        // after a corner tee.
                                        Transform t1 = cableTray2.CustomConnectorStart.Connector.CoordinateSystem;
                                        Transform t2 = tempCableTray.CustomConnectorStart.Connector.CoordinateSystem;

                                        //旋转方向桥架
                                        if (cableTrayV1X != null && cableTrayV1Y != null && cableTrayV2X == null && cableTrayV3Y == null)
                                        {
                                            if (t1.BasisX.IsAlmostEqualTo(cableTrayV1Y) || (t1.BasisX.IsAlmostEqualTo(-cableTrayV1Y) && t1.BasisY.IsAlmostEqualTo(cableTrayV1X)) || t1.BasisY.IsAlmostEqualTo(-cableTrayV1X))
                                            {
                                                cableTray2.Rotate90();
                                            }
                                        }
                                        else if (cableTrayV1X != null && cableTrayV1Y != null && cableTrayV2X != null && cableTrayV3Y != null)
                                        {
                                            if (t1.BasisX.IsAlmostEqualTo(cableTrayV1Y) || (t1.BasisX.IsAlmostEqualTo(-cableTrayV1Y) && t1.BasisY.IsAlmostEqualTo(cableTrayV1X)) || t1.BasisY.IsAlmostEqualTo(-cableTrayV1X))
                                            {
                                                cableTray2.Rotate90();
                                            }

                                            if (t2.BasisX.IsAlmostEqualTo(cableTrayV3Y) || (t2.BasisX.IsAlmostEqualTo(-cableTrayV3Y) && t2.BasisY.IsAlmostEqualTo(cableTrayV2X)) || t2.BasisY.IsAlmostEqualTo(-cableTrayV2X))
                                            {
                                                tempCableTray.Rotate90();
                                            }
                                        }


                                        // If tray 1's far end is still free, the tray from
                                        // GetCableTray is redrawn between the fitting port facing
                                        // along it and the same X and Y at zValue. Down types
                                        // start at the port and Up types end there. Example: a
                                        // port at (3,1,8) with zValue 2 gives (3,1,8) to (3,1,2)
                                        // for a Down tee.
                                        if (!connectorV.IsConnected)
                                        {
                                            Connector connEnd1 = GetVerticalConnector(familyInstance, vector);
                                            XYZ originPoint1 = connEnd1.Origin;
                                            XYZ moveVector1 = new XYZ(connEnd1.Origin.X, connEnd1.Origin.Y, zValue);
                                            Line newLine = null;
                                            if (vTeeType == VerticalCableTrayFittingType.VerticalDownSideTee || vTeeType == VerticalCableTrayFittingType.VerticalDownTee || vTeeType == VerticalCableTrayFittingType.VerticalDownCornerTee)
                                            {
                                                newLine = Line.CreateBound(originPoint1, moveVector1);
                                            }
                                            else
                                            {
                                                newLine = Line.CreateBound(moveVector1, originPoint1);
                                            }

                                            LocationCurve lct = tempCableTray2.CableTray.Location as LocationCurve;
                                            lct.Curve = newLine;

                                            doc.Regenerate();
                                        }
                                    }
                                }
                                else
                                {
                                    throw new Exception($"桥架的端口已连接或者接口为空");
                                }
                            }
                            else
                            {
                                throw new Exception($"接口中出现了非桥架形成的连接,中断连接");
                            }
                        }
                    }
                    else
                    {
                        throw new Exception($"接口中出现了非桥架形成的连接,中断连接");
                    }
                }

                // The commit keeps every edit above. Any throw skips it, and finally then rolls
                // the sub-transaction back.
                doc.Regenerate();
                subTransaction.Commit();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (subTransaction != null)
                {
                   // The status is read rather than tracked, so any state other than Committed,
                   // including a commit that did not reach it, leads to RollBack.
                   TransactionStatus ts = subTransaction.GetStatus();
                    if (ts != TransactionStatus.Committed)
                    {
                        subTransaction.RollBack();
                    }
                }
            }
        }

        /// <summary>
        /// 桥架垂直三通类型
        /// </summary>
        /// <param name="connector"></param>
        /// <param name="connector1"></param>
        /// <param name="connector2"></param>
        /// <returns></returns>
        private VerticalCableTrayFittingType GetVerticalTeeType(Connector connector, Connector connector1, Connector connector2)
        {
            // normal is the unit direction from connector1 to connector2. Matching connector's Y
            // axis gives VerticalUpTee, and the reverse gives VerticalDownTee. Any other direction
            // stays Undefined. Example: connector1 at (0,0,0), connector2 at (0,0,4) and a Y axis
            // of (0,0,1) give VerticalUpTee.
            VerticalCableTrayFittingType vTeeType = VerticalCableTrayFittingType.Undefined;

            XYZ normal = (connector2.Origin - connector1.Origin).Normalize();
            if (normal.IsAlmostEqualTo(connector.CoordinateSystem.BasisY))
            {
                vTeeType = VerticalCableTrayFittingType.VerticalUpTee;
            }
            else if (normal.IsAlmostEqualTo(-connector.CoordinateSystem.BasisY))
            {
                vTeeType = VerticalCableTrayFittingType.VerticalDownTee;
            }
            return vTeeType;
        }

        /// <summary>
        /// 旋转垂直三通，使其与水平桥架对齐
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="familyInstance"></param>
        /// <param name="vTeeType"></param>
        /// <param name="connector"></param>
        private void RotateVerticalTee(Document doc, FamilyInstance familyInstance, VerticalCableTrayFittingType vTeeType, Connector connector)
        {
            // Works in two stages. First the fitting turns about the vertical through its location
            // point by the negated plane angle, which brings its vertical port's Y axis onto
            // connector's Y axis. After a regenerate it gets a quarter turn about a horizontal
            // axis along that port's X axis: +π/2 for Down tees and -π/2 for Up tees. Other types
            // get neither turn.
            XYZ point = (familyInstance.Location as LocationPoint).Point;
            List<Connector> connList = RevitToolsHelp.GetConduitFittingConnectors(familyInstance);
            Connector zConn = null;
            foreach (var item in connList)
            {
                // The fitting must have a port whose Z axis is ±Z, because zConn is read unchecked
                // below.
                if (item.CoordinateSystem.BasisZ.Normalize().IsAlmostEqualTo(new XYZ(0, 0, 1)) || item.CoordinateSystem.BasisZ.Normalize().IsAlmostEqualTo(new XYZ(0, 0, -1)))
                {
                    zConn = item;
                    break;
                }
            }

            double angle = 0;
            if (vTeeType == VerticalCableTrayFittingType.VerticalDownTee || vTeeType == VerticalCableTrayFittingType.VerticalUpTee)
            {
                angle = -connector.CoordinateSystem.BasisY.AngleOnPlaneTo(zConn.CoordinateSystem.BasisY, XYZ.BasisZ);
            }

            if (angle != 0)
            {
                Line rotateLine = Line.CreateUnbound(point, XYZ.BasisZ);
                familyInstance.Location.Rotate(rotateLine, angle);
            }

            doc.Regenerate();

            // Ports are fetched again after the regenerate so that the tipping axis uses positions
            // after the first turn. The loop keeps the last vertical port it finds.
            connList = RevitToolsHelp.GetConduitFittingConnectors(familyInstance);
            foreach (var item in connList)
            {
                if (item.CoordinateSystem.BasisZ.Normalize().IsAlmostEqualTo(new XYZ(0, 0, 1)) || item.CoordinateSystem.BasisZ.Normalize().IsAlmostEqualTo(new XYZ(0, 0, -1)))
                {
                    zConn = item;
                }
            }

            Line axis = Line.CreateBound(point, point + zConn.CoordinateSystem.BasisX * 5);
            if (vTeeType == VerticalCableTrayFittingType.VerticalDownTee)
            {
                ElementTransformUtils.RotateElement(doc, familyInstance.Id, axis, Math.PI / 2);
            }
            else if (vTeeType == VerticalCableTrayFittingType.VerticalUpTee)
            {
                ElementTransformUtils.RotateElement(doc, familyInstance.Id, axis, -Math.PI / 2);
            }
        }

        /// <summary>
        /// 旋转三通方向
        /// </summary>
        /// <param name="connector1"></param>
        /// <param name="familyInstance"></param>
        /// <param name="vTeeType"></param>
        /// <param name="connector"></param>
        private void HandleFamly(Connector connector1, FamilyInstance familyInstance, VerticalCableTrayFittingType vTeeType, Connector connector)
        {
            // Turns the fitting about a vertical axis through its location. Straight tees align
            // the vertical connector's X axis with connector1's X axis, and side tees align it
            // with connector1's Z axis. Straight tees then get a half turn when that connector's Y
            // axis faces against connector's. Other types are not turned.
            Transform t2 = connector1.CoordinateSystem;
            Connector basisZConn = null;
            List<Connector> connList = RevitToolsHelp.GetConduitFittingConnectors(familyInstance);

            foreach (var item in connList)
            {
                if (item.CoordinateSystem.BasisZ.IsAlmostEqualTo(new XYZ(0, 0, 1)) || item.CoordinateSystem.BasisZ.IsAlmostEqualTo(new XYZ(0, 0, -1)))
                {
                    basisZConn = item;
                    break;
                }
            }

            double angle = 0;
            // A fitting with no port whose Z axis is ±Z leaves basisZConn null, so such a fitting
            // cannot pass this point.
            Transform t1 = basisZConn.CoordinateSystem;

            if (vTeeType == VerticalCableTrayFittingType.VerticalDownTee || vTeeType == VerticalCableTrayFittingType.VerticalUpTee)
            {
                angle = t1.BasisX.AngleOnPlaneTo(t2.BasisX, XYZ.BasisZ);
            }
            else if (vTeeType == VerticalCableTrayFittingType.VerticalDownSideTee || vTeeType == VerticalCableTrayFittingType.VerticalUpSideTee)
            {
                angle = t1.BasisX.AngleOnPlaneTo(t2.BasisZ, XYZ.BasisZ);
            }

            if (angle != 0)
            {
                Line rotateLine = Line.CreateUnbound((familyInstance.Location as LocationPoint).Point, XYZ.BasisZ);
                familyInstance.Location.Rotate(rotateLine, angle);
            }

            if (vTeeType == VerticalCableTrayFittingType.VerticalDownTee || vTeeType == VerticalCableTrayFittingType.VerticalUpTee)
            {
                foreach (var item in connList)
                {
                    if (item.CoordinateSystem.BasisZ.IsAlmostEqualTo(new XYZ(0, 0, 1)) || item.CoordinateSystem.BasisZ.IsAlmostEqualTo(new XYZ(0, 0, -1)))
                    {
                        angle = item.CoordinateSystem.BasisY.AngleOnPlaneTo(connector.CoordinateSystem.BasisY, XYZ.BasisZ);
                        // A half turn is added only when the plane angle between the port's Y axis
                        // and connector's Y axis is within 0.001 rad of π.
                        if (Math.Abs(angle - Math.PI) < 0.001)
                        {
                            Line rotateLine2 = Line.CreateUnbound((familyInstance.Location as LocationPoint).Point, XYZ.BasisZ);
                            familyInstance.Location.Rotate(rotateLine2, Math.PI);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 旋转并移动方向桥架，使其与三通的垂直接口对齐
        /// </summary>
        /// <param name="cableTrayOther"></param>
        /// <param name="cableTray"></param>
        /// <param name="tempConnector"></param>
        /// <param name="vTeeType"></param>
        /// <param name="familyInstance"></param>
        /// <param name="point"></param>
        private void ChangeVerticalTeeDirection(CableTrayExtend<CableTray> cableTrayOther, CableTrayExtend<CableTray> cableTray, Connector tempConnector, VerticalCableTrayFittingType vTeeType, FamilyInstance familyInstance, XYZ point)
        {
            // Turns the branch tray about a vertical line through its StartXYZ so that
            // tempConnector's X axis lines up with an axis of cableTrayOther's start connector. X
            // is used for straight, corner and cross types, and Z for side tees. The tray is then
            // moved so that tempConnector lands on the fitting's vertical port, and it gets a half
            // turn when its Y axis is opposite that port's.
            Transform t1 = cableTrayOther.CustomConnectorStart.Connector.CoordinateSystem;
            Transform t2 = tempConnector.CoordinateSystem;
            double angle = 0;

            if (vTeeType == VerticalCableTrayFittingType.VerticalDownTee || vTeeType == VerticalCableTrayFittingType.VerticalUpTee)
            {
                angle = t2.BasisX.AngleOnPlaneTo(t1.BasisX, XYZ.BasisZ);
            }
            else if (vTeeType == VerticalCableTrayFittingType.VerticalDownSideTee || vTeeType == VerticalCableTrayFittingType.VerticalUpSideTee)
            {
                angle = t2.BasisX.AngleOnPlaneTo(t1.BasisZ, XYZ.BasisZ);
            }
            else if (vTeeType == VerticalCableTrayFittingType.VerticalUpCornerTee)
            {
                angle = t2.BasisX.AngleOnPlaneTo(t1.BasisX, XYZ.BasisZ);
            }
            else if (vTeeType == VerticalCableTrayFittingType.VerticalUpCornerCross)
            {
                angle = t2.BasisX.AngleOnPlaneTo(t1.BasisX, XYZ.BasisZ);
            }

            // Side-tee angles of π or more are reduced by π, so the turn stays within [0, π).
            // Example: 3π/2 becomes π/2.
            if (vTeeType == VerticalCableTrayFittingType.VerticalDownSideTee || vTeeType == VerticalCableTrayFittingType.VerticalUpSideTee)
            {
                if (angle >= Math.PI)
                {
                    angle -= Math.PI;
                }
            }

            // The axis is fixed at the tray's start before any move, and the half turn below
            // reuses this same line after the move.
            Line rotateLine = Line.CreateUnbound(cableTray.StartXYZ, XYZ.BasisZ);

            if (angle != 0)
            {
                cableTray.CableTray.Location.Rotate(rotateLine, angle);
            }

            List<Connector> connList = RevitToolsHelp.GetConduitFittingConnectors(familyInstance);

            foreach (var item in connList)
            {
                if (item.CoordinateSystem.BasisZ.IsAlmostEqualTo(new XYZ(0, 0, 1)) || item.CoordinateSystem.BasisZ.IsAlmostEqualTo(new XYZ(0, 0, -1)))
                {
                    // The move is the offset from tempConnector to the vertical port, so
                    // tempConnector ends on that port's origin. Only the first vertical port is
                    // used.
                    cableTray.CableTray.Location.Move(item.Origin - tempConnector.Origin);
                    if (tempConnector.CoordinateSystem.BasisY.IsAlmostEqualTo(-item.CoordinateSystem.BasisY))
                    {
                        cableTray.CableTray.Location.Rotate(rotateLine, Math.PI);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// 旋转并移动方向桥架到管件的垂直接口
        /// </summary>
        /// <param name="cableTrayOther"></param>
        /// <param name="cableTray"></param>
        /// <param name="tempConnector"></param>
        /// <param name="vTeeType"></param>
        /// <param name="familyInstance"></param>
        private void AlignVerticalCableTray(CableTrayExtend<CableTray> cableTrayOther, CableTrayExtend<CableTray> cableTray, Connector tempConnector, VerticalCableTrayFittingType vTeeType, FamilyInstance familyInstance)
        {
            // Follows the six-argument ChangeVerticalTeeDirection without reducing side-tee
            // angles. It also handles VerticalDownCornerTee, and an angle of exactly 0 or π skips
            // the first turn, leaving any half turn to the Y-axis test after the move.
            Transform t1 = cableTrayOther.CustomConnectorStart.Connector.CoordinateSystem;
            Transform t2 = tempConnector.CoordinateSystem;
            double angle = 0;

            if (vTeeType == VerticalCableTrayFittingType.VerticalDownTee || vTeeType == VerticalCableTrayFittingType.VerticalUpTee)
            {
                angle = t2.BasisX.AngleOnPlaneTo(t1.BasisX, XYZ.BasisZ);
            }
            else if (vTeeType == VerticalCableTrayFittingType.VerticalDownSideTee || vTeeType == VerticalCableTrayFittingType.VerticalUpSideTee)
            {
                angle = t2.BasisX.AngleOnPlaneTo(t1.BasisZ, XYZ.BasisZ);
            }
            else if (vTeeType == VerticalCableTrayFittingType.VerticalUpCornerTee || vTeeType == VerticalCableTrayFittingType.VerticalDownCornerTee)
            {
                angle = t2.BasisX.AngleOnPlaneTo(t1.BasisX, XYZ.BasisZ);
            }
            else if (vTeeType == VerticalCableTrayFittingType.VerticalUpCornerCross)
            {
                angle = t2.BasisX.AngleOnPlaneTo(t1.BasisX, XYZ.BasisZ);
            }

            Line rotateLine = Line.CreateUnbound(cableTray.StartXYZ, XYZ.BasisZ);

            if (angle != 0 && angle != Math.PI)
            {
                cableTray.CableTray.Location.Rotate(rotateLine, angle);
            }

            List<Connector> connList = RevitToolsHelp.GetConduitFittingConnectors(familyInstance);

            foreach (var item in connList)
            {
                if (item.CoordinateSystem.BasisZ.IsAlmostEqualTo(new XYZ(0, 0, 1)) || item.CoordinateSystem.BasisZ.IsAlmostEqualTo(new XYZ(0, 0, -1)))
                {
                    cableTray.CableTray.Location.Move(item.Origin - tempConnector.Origin);
                    if (tempConnector.CoordinateSystem.BasisY.IsAlmostEqualTo(-item.CoordinateSystem.BasisY))
                    {
                        cableTray.CableTray.Location.Rotate(rotateLine, Math.PI);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// 移动桥架到管件的水平接口
        /// </summary>
        /// <param name="cableTray"></param>
        /// <param name="connector"></param>
        /// <param name="familyInstance"></param>
        private void MoveFamilyVerticalLocation(CableTrayExtend<CableTray> cableTray, Connector connector, FamilyInstance familyInstance)
        {
            // Moves cableTray by the offset from connector to the first fitting port whose Z axis
            // is not vertical. With several horizontal ports, the connector list order decides
            // which one is used.
            List<Connector> connList = RevitToolsHelp.GetConduitFittingConnectors(familyInstance);

            foreach (var item in connList)
            {
                if (!item.CoordinateSystem.BasisZ.IsAlmostEqualTo(new XYZ(0, 0, 1)) && !item.CoordinateSystem.BasisZ.IsAlmostEqualTo(new XYZ(0, 0, -1)))
                {
                    cableTray.CableTray.Location.Move(item.Origin - connector.Origin);
                    break;
                }
            }
        }

        /// <summary>
        /// 旋转转角三通，使其接口与两段水平桥架方向一致
        /// </summary>
        /// <param name="cableTray"></param>
        /// <param name="connector"></param>
        /// <param name="cableTrayOther"></param>
        /// <param name="connectorOther"></param>
        /// <param name="familyInstance"></param>
        /// <param name="vTeeType"></param>
        private void RotateCornerTee(CableTrayExtend<CableTray> cableTray, Connector connector, CableTrayExtend<CableTray> cableTrayOther, Connector connectorOther, FamilyInstance familyInstance, VerticalCableTrayFittingType vTeeType)
        {
            // Aligns a corner or side tee with two run trays. VerticalUpCornerTee reads its
            // vectors with GetCornerTeeVectors, and every other type, VerticalDownCornerTee
            // included, uses GetSideTeeVectors. The first turn about a vertical line through the
            // center is the unsigned AngleTo between vector1 and direction1, so it can land the
            // wrong way round.
            XYZ center = null;
            XYZ vector1 = null;
            XYZ vector2 = null;
            if (vTeeType == VerticalCableTrayFittingType.VerticalUpCornerTee)
            {
                GetCornerTeeVectors(familyInstance, ref center, ref vector1, ref vector2);
            }
            else
            {
                GetSideTeeVectors(familyInstance, ref center, ref vector1, ref vector2);
            }

            // direction1 and direction2 point from each run tray's port near the fitting toward
            // that tray's far end.
            XYZ direction1 = (GetPlaneVerticalConnector(cableTray, connector).Origin - connector.Origin).Normalize();
            XYZ direction2 = (GetPlaneVerticalConnector(cableTrayOther, connectorOther).Origin - connectorOther.Origin).Normalize();

            double angle = vector1.Normalize().AngleTo(direction1);
            Line rotateLine = Line.CreateUnbound(center, XYZ.BasisZ);
            familyInstance.Location.Rotate(rotateLine, angle);

            if (vTeeType == VerticalCableTrayFittingType.VerticalUpCornerTee)
            {
                GetCornerTeeVectors(familyInstance, ref center, ref vector1, ref vector2);
            }
            else
            {
                GetSideTeeVectors(familyInstance, ref center, ref vector1, ref vector2);
            }

            // If vector2 still misses direction2, up to four quarter turns are tried. The loop
            // stops once both vectors match the two directions within 0.1 rad in either pairing.
            // Four quarter turns make a full circle, so if no turn matches, the fitting ends where
            // the first turn left it.
            angle = vector2.Normalize().AngleTo(direction2.Normalize());
            if (angle != 0)
            {
                for (int i = 0; i < 4; i++)
                {
                    rotateLine = Line.CreateUnbound(center, XYZ.BasisZ);
                    familyInstance.Location.Rotate(rotateLine, Math.PI / 2);

                    if (vTeeType == VerticalCableTrayFittingType.VerticalUpCornerTee)
                    {
                        GetCornerTeeVectors(familyInstance, ref center, ref vector1, ref vector2);
                    }
                    else
                    {
                        GetSideTeeVectors(familyInstance, ref center, ref vector1, ref vector2);
                    }

                    double angle11 = vector1.Normalize().AngleTo(direction1);
                    double angle12 = vector1.Normalize().AngleTo(direction2);
                    double angle22 = vector2.Normalize().AngleTo(direction2);
                    double angle21 = vector2.Normalize().AngleTo(direction1);
                    if ((angle11 < 0.1 && angle22 < 0.1) || (angle12 < 0.1 && angle21 < 0.1))
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 得到转角三通的中心点和两个水平接口的方向
        /// </summary>
        /// <param name="familyInstance"></param>
        /// <param name="center"></param>
        /// <param name="vector1"></param>
        /// <param name="vector2"></param>
        private void GetCornerTeeVectors(FamilyInstance familyInstance, ref XYZ center, ref XYZ vector1, ref XYZ vector2)
        {
            // center is the first vertical port's origin, or port 0 when none is vertical. That
            // port is removed, and vector1 and vector2 run horizontally from center to the first
            // two remaining ports, using each port's own Z. Example: center (0,0,5) and a port at
            // (2,0,3) give (2,0,0).
            int index = 0;
            List<Connector> connList = RevitToolsHelp.GetConduitFittingConnectors(familyInstance);
            for (int i = 0; i < connList.Count; i++)
            {
                if (connList[i].CoordinateSystem.BasisZ.IsAlmostEqualTo(new XYZ(0, 0, 1)) || connList[i].CoordinateSystem.BasisZ.IsAlmostEqualTo(new XYZ(0, 0, -1)))
                {
                    index = i;
                    break;
                }
            }

            center = connList[index].Origin;
            connList.RemoveAt(index);
            vector1 = connList[0].Origin - new XYZ(center.X, center.Y, connList[0].Origin.Z);
            vector2 = connList[1].Origin - new XYZ(center.X, center.Y, connList[1].Origin.Z);
        }

        /// <summary>
        /// 得到侧三通的中心点和两个水平接口的方向
        /// </summary>
        /// <param name="familyInstance"></param>
        /// <param name="center"></param>
        /// <param name="vector1"></param>
        /// <param name="vector2"></param>
        private void GetSideTeeVectors(FamilyInstance familyInstance, ref XYZ center, ref XYZ vector1, ref XYZ vector2)
        {
            // Only a port facing +Z counts as the vertical port here. outConn is the remaining
            // port whose Z axis points away from that vertical port in plan. center is the last
            // port projected onto the line from outConn toward the vertical port, and the vectors
            // run from center to outConn and to that last port.
            Connector zConn = null;
            List<Connector> connList = RevitToolsHelp.GetConduitFittingConnectors(familyInstance);
            for (int i = 0; i < connList.Count; i++)
            {
                if (connList[i].CoordinateSystem.BasisZ.IsAlmostEqualTo(new XYZ(0, 0, 1)))
                {
                    zConn = connList[i];
                    break;
                }
            }

            connList.Remove(zConn);

            Connector outConn = null;
            for (int i = 0; i < connList.Count; i++)
            {
                XYZ direction = (connList[i].Origin - new XYZ(zConn.Origin.X, zConn.Origin.Y, connList[i].Origin.Z)).Normalize();
                if (direction.IsAlmostEqualTo(connList[i].CoordinateSystem.BasisZ))
                {
                    outConn = connList[i];
                    break;
                }
            }

            connList.Remove(outConn);

            Line line = Line.CreateBound(outConn.Origin, new XYZ(zConn.Origin.X, zConn.Origin.Y, outConn.Origin.Z));
            XYZ projectPoint = line.Project(connList[0].Origin).XYZPoint;
            center = projectPoint;
            vector1 = outConn.Origin - new XYZ(center.X, center.Y, outConn.Origin.Z);
            vector2 = connList[0].Origin - new XYZ(center.X, center.Y, connList[0].Origin.Z);
        }

        /// <summary>
        /// 连接水平桥架和垂直桥架
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="cableTray"></param>
        /// <param name="cableTrayOther"></param>
        /// <param name="connectorV"></param>
        /// <param name="connector"></param>
        /// <param name="conn"></param>
        /// <param name="familyInstance"></param>
        private void ConnectHorizontalAndVertical(Document doc, CableTrayExtend<CableTray> cableTray, CableTrayExtend<CableTray> cableTrayOther, Connector connectorV, Connector connector, Connector conn, FamilyInstance familyInstance)
        {
            // Works like ConnectHorizontalTray, with both run directions computed first. A port
            // equal to cableTray's direction joins connector, one equal to cableTrayOther's joins
            // conn, and every other port joins connectorV, the vertical one included.
            XYZ vector1 = GetOriginVector(doc, cableTray, connector);
            XYZ vector2 = GetOriginVector(doc, cableTrayOther, conn);
            List<Connector> connList = RevitToolsHelp.GetConduitFittingConnectors(familyInstance);

            foreach (Connector item in connList)
            {
                if (item.CoordinateSystem.BasisZ.IsAlmostEqualTo(vector1))
                {
                    connector.ConnectTo(item);
                }
                else if (item.CoordinateSystem.BasisZ.IsAlmostEqualTo(vector2))
                {
                    conn.ConnectTo(item);
                }
                else
                {
                    connectorV.ConnectTo(item);
                }
            }
        }

        /// <summary>
        /// 得到原始连接方向的单位向量
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="cableTray"></param>
        /// <param name="connector"></param>
        /// <returns></returns>
        private XYZ GetOriginVector(Document doc, CableTrayExtend<CableTray> cableTray, Connector connector)
        {
            // Unit direction from connector toward the tray's other end. Example: connector at
            // (0,0,0) and far end at (0,8,0) give (0,1,0).
            XYZ end = GetPlaneVerticalConnector(cableTray, connector).Origin;
            Line line = Line.CreateBound(connector.Origin, end);
            return line.Direction.Normalize();
        }

        /// <summary>
        /// 得到特定桥架的接口，非正中间的接口
        /// </summary>
        /// <param name="cableTrayVertical"></param>
        /// <param name="connector"></param>
        /// <returns></returns>
        private Connector GetPlaneVerticalConnector(CableTrayExtend<CableTray> cableTrayVertical, Connector connector)
        {
            // Returns the end connector that is not at connector's origin: the start connector
            // unless it coincides, and then the end connector. If connector sits at neither end,
            // the start connector is returned.
            Connector conn = null;
            if (!cableTrayVertical.CustomConnectorStart.Connector.Origin.IsAlmostEqualTo(connector.Origin))
            {
                conn = cableTrayVertical.CustomConnectorStart.Connector;
            }
            else
            {
                conn = cableTrayVertical.CustomConnectorEnd.Connector;
            }
            return conn;
        }

        #endregion

        #region 桥架四通

        /// <summary>
        /// 生成桥架四通
        /// </summary>
        /// <param name="cableTrays"></param>
        public void NewCrossFitting(IList<CableTray> cableTrays)
        {
            // Builds a four-way fitting. If pairs (1,2) and (3,4) are coplanar and meet at one
            // point, Revit's NewCrossFitting is used. Otherwise, when some pair is collinear, the
            // sloped or vertical tray is taken out and a family-based cross joins it to three
            // coplanar trays. The work after the count check runs in a SubTransaction that finally
            // rolls back unless committed. Only the first four entries are read.
            SubTransaction subTransaction = null;
            Document doc = null;
            try
            {
                // Fewer than four trays throws before the sub-transaction exists.
                if (cableTrays.Count < 4)
                {
                   throw new ArgumentNullException(nameof(cableTrays), $"{nameof(cableTrays)}不允许为空!");
                }
                doc =cableTrays[0].Document;
               IList<CableTray> tempCableTrays = new List<CableTray>();
                // ArrangeTempCableTray moves tray 1's collinear partner into slot 2 so that pairs
                // (1,2) and (3,4) are runs. With no partner among trays 3 and 4, the input order
                // stays.
                tempCableTrays = ArrangeTempCableTray(cableTrays);
               CableTrayExtend<CableTray> cableTray1 = new CableTrayExtend<CableTray>(tempCableTrays[0]);
               CableTrayExtend<CableTray> cableTray2 = new CableTrayExtend<CableTray>(tempCableTrays[1]);
                CableTrayExtend<CableTray> cableTray3 = new CableTrayExtend<CableTray>(tempCableTrays[2]);
                CableTrayExtend<CableTray> cableTray4 = new CableTrayExtend<CableTray>(tempCableTrays[3]);
                CableTrayExtend<CableTray> tempCableTray1 = null;
                CableTrayExtend<CableTray> tempCableTray2 = null;

                subTransaction = new SubTransaction(doc);
                subTransaction.Start();

                #region 生成四通
                // Revit's cross is tried only when both pairs are coplanar and tray 3 also shares
                // tray 2's plane.
                if (cableTray1.IsSamePlan(tempCableTrays[1]) && cableTray3.IsSamePlan(tempCableTrays[3]) && cableTray3.IsSamePlan(tempCableTrays[1]))
                {
                    try
                    {
                        // The crossing point is taken between the first tray of each run.
                        XYZ pt = cableTray1.IntersectionPoint(cableTray3.CableTray);
                        if (pt != null)
                        {
                            // A run listed as the same tray twice is split at the crossing, and
                            // item 1 of Separate's result becomes the second leg. Distinct trays
                            // must be collinear or parallel.
                            if (cableTray1.CableTray.UniqueId == cableTray2.CableTray.UniqueId)
                            {
                                IList<CableTray> shortCableTray = new List<CableTray>();
                                shortCableTray = cableTray1.Separate(pt);
                                tempCableTray1 = new CableTrayExtend<CableTray>(shortCableTray[1]);
                            }
                            else
                            {
                                if(cableTray1.IsCableTrayOnLine(cableTray2.CableTray)|| cableTray1.IsParallel(cableTray2.CableTray))
                                {
                                    tempCableTray1 = new CableTrayExtend<CableTray>(cableTray2.CableTray);
                                }
                            }

                            if (cableTray3.CableTray.UniqueId == cableTray4.CableTray.UniqueId)
                            {
                                IList<CableTray> shortCableTray = new List<CableTray>();
                                shortCableTray = cableTray3.Separate(pt);
                                tempCableTray2 = new CableTrayExtend<CableTray>(shortCableTray[1]);
                            }
                            else
                            {
                                if (cableTray3.IsCableTrayOnLine(cableTray4.CableTray) || cableTray3.IsParallel(cableTray4.CableTray))
                                {
                                    tempCableTray2 = new CableTrayExtend<CableTray>(cableTray4.CableTray);
                                }
                            }

                            if (tempCableTray1 != null && tempCableTray2 != null)
                            {
                                // Each leg supplies the port GetAppropriateConnector picks for the
                                // crossing. All four must exist and be free.
                                Connector connector1 = cableTray1.GetAppropriateConnector(pt);
                                Connector connector2 = tempCableTray1.GetAppropriateConnector(pt);
                                Connector connector3 = cableTray3.GetAppropriateConnector(pt);
                                Connector connector4 = tempCableTray2.GetAppropriateConnector(pt);

                                if (connector1 != null && !connector1.IsConnected && connector2 != null && !connector2.IsConnected && connector3 != null && !connector3.IsConnected && connector4 != null && !connector4.IsConnected)
                                {
                                    doc.Create.NewCrossFitting(connector1, connector2, connector3, connector4);
                                }
                                else
                                {
                                    throw new Exception($"桥架的端口已连接或者接口为空");
                                }
                            }
                            else
                            {
                                throw new Exception($"接口中出现了非桥架形成的连接,中断连接");
                            }
                        }
                    }
                    catch (Exception)
                    {
                        throw new Exception($"桥架的端口已连接或者接口为空");
                    }

                }
                else if (cableTray1.IsCableTrayOnLine(tempCableTrays[1]) || cableTray1.IsCableTrayOnLine(tempCableTrays[2]) || cableTray1.IsCableTrayOnLine(tempCableTrays[3]) ||
                    cableTray2.IsCableTrayOnLine(tempCableTrays[2]) || cableTray2.IsCableTrayOnLine(tempCableTrays[3]) || cableTray3.IsCableTrayOnLine(tempCableTrays[3]))
                {
                    // The vertical or sloped tray, or tray 1 when none slopes, becomes tray 1 and
                    // is removed from the caller's own list, so the cableTrays passed in is
                    // changed by this call. The three left are reordered into trays 2 to 4.
                    CableTrayExtend<CableTray> newCableTray = GetCableTray(new CableTrayExtend<CableTray>[]{ cableTray1,cableTray2,cableTray3,cableTray4});
                    cableTray1 = newCableTray;

                    cableTrays.Remove(newCableTray.CableTray);
                    tempCableTrays = ArrangeTempCableTray(cableTrays);
                    cableTray2 = new CableTrayExtend<CableTray>(tempCableTrays[0]);
                    cableTray3 = new CableTrayExtend<CableTray>(tempCableTrays[1]);
                    cableTray4 = new CableTrayExtend<CableTray>(tempCableTrays[2]);
                    tempCableTray1 = null;

                    // Continues only when tray 1 is off tray 2's plane and trays 2, 3 and 4 share
                    // one plane. Otherwise it throws.
                    if (!cableTray1.IsSamePlan(cableTray2.CableTray) && cableTray2.IsSamePlan(cableTray3.CableTray) && cableTray3.IsSamePlan(cableTray4.CableTray))
                    {
                        // pos is where trays 2 and 3 meet. A null point skips all work, and the
                        // empty sub-transaction is still committed.
                        XYZ pos = cableTray2.IntersectionPoint(cableTray3.CableTray);

                        if (pos != null)
                        {
                            if (cableTray3.CableTray.UniqueId == cableTray4.CableTray.UniqueId)
                            {
                                IList<CableTray> shortCableTray = new List<CableTray>();
                                shortCableTray = cableTray3.Separate(pos);
                                tempCableTray1 = new CableTrayExtend<CableTray>(shortCableTray[1]);
                            }
                            else
                            {
                                if (cableTray3.IsCableTrayOnLine(cableTray4.CableTray) || cableTray3.IsParallel(cableTray4.CableTray))
                                {
                                    tempCableTray1 = new CableTrayExtend<CableTray>(cableTray4.CableTray);
                                }
                            }

                            if (tempCableTray1 != null)
                            {
                                Connector connector1 = cableTray1.GetCloseConnector(pos);
                                Connector connector2 = cableTray2.GetCloseConnector(pos);
                                Connector connector3 = cableTray3.GetCloseConnector(pos);
                                Connector connector4 = tempCableTray1.GetCloseConnector(pos);
                                // conn is tray 1's far end. vector points from it to the junction,
                                // and zValue keeps its height for the redraw at the end.
                                Connector conn = GetPlaneVerticalConnector(cableTray1, connector1);
                                XYZ vector = (connector1.Origin - conn.Origin).Normalize();
                                double zValue = conn.Origin.Z;
                                // A vertical tray whose far end is above tray 2's port is
                                // rejected. Only a far end at or below that port continues.
                                if (connector2.Origin.Z < conn.Origin.Z)
                                {
                                    throw new Exception($"接口中出现了非桥架形成的连接,中断连接");
                                }
                                if (connector1 != null && !connector1.IsConnected && connector2 != null && !connector2.IsConnected && connector3 != null && !connector3.IsConnected && connector4 != null && !connector4.IsConnected)
                                {
                                    // The family route needs tray 1 at a right angle to the fourth
                                    // leg, tray 3 collinear with that leg, trays 2, 3 and the leg
                                    // of one size, and tray 1 as wide as tray 2. If any check
                                    // fails, nothing is placed and no error is raised.
                                    if (IsVerticalIntersection(cableTray1, tempCableTray1) &&cableTray3.IsCableTrayOnLine(tempCableTray1.CableTray))
                                    {
                                        if(PipingIsCommonDefinition(cableTray2, cableTray3) && PipingIsCommonDefinition(cableTray3, tempCableTray1) && IsVerticalWidthCableTray(cableTray1, cableTray2))
                                        {
                                            FamilySymbol fam = null;
                                            if (fam == null)
                                            {
                                                throw new Exception($"{nameof(fam)}没有加载到项目中");
                                            }
                                            JalleNia.CloudFamily.Utils.RevitToolsHelp.ActivateFamilySymbol(fam);

                                            FamilyInstance familyInstance = doc.Create.NewFamilyInstance(pos, fam, StructuralType.NonStructural);
                                            doc.Regenerate();

                                            // HandleCrossFamily turns the cross so that its ports
                                            // line up with the run before any tray is moved.
                                            HandleCrossFamily(cableTray2, connector2, connector4, familyInstance);

                                            // The vertical tray is aligned to the cross's vertical
                                            // port only while its far end is free, using the
                                            // VerticalUpCornerCross rules.
                                            if (!GetPlaneVerticalConnector(cableTray1, connector1).IsConnected)
                                            {
                                                AlignVerticalCableTray(cableTray2, cableTray1, connector1, VerticalCableTrayFittingType.VerticalUpCornerCross, familyInstance);
                                            }

                                            // Each fitting port is matched against the direction
                                            // from a run tray's port toward that tray's far end. A
                                            // port matching none of the three joins connector1.
                                            XYZ vector1 = GetOriginVector(doc, cableTray2, connector2);
                                            XYZ vector2 = GetOriginVector(doc, cableTray3, connector3);
                                            XYZ vector3 = GetOriginVector(doc, tempCableTray1, connector4);

                                            List<Connector> connList = RevitToolsHelp.GetConduitFittingConnectors(familyInstance);
                                            foreach (Connector item in connList)
                                            {
                                                if (item.CoordinateSystem.BasisZ.IsAlmostEqualTo(vector1))
                                                {
                                                    connector2.ConnectTo(item);
                                                }
                                                else if (item.CoordinateSystem.BasisZ.IsAlmostEqualTo(vector2))
                                                {
                                                    connector3.ConnectTo(item);
                                                }
                                                else if (item.CoordinateSystem.BasisZ.IsAlmostEqualTo(vector3))
                                                {
                                                    connector4.ConnectTo(item);
                                                }
                                                else
                                                {
                                                    connector1.ConnectTo(item);
                                                }
                                            }
                                            // Only the 小 width and the 大 height are set, both from
                                            // tray 2. The bend radius is copied as in the tee
                                            // builders.
                                            familyInstance.GetParameter("横截面宽度小").Set(cableTray2.CableTray.Width);
                                            familyInstance.GetParameter("横截面高度大").Set(cableTray2.CableTray.Height);
                                            familyInstance.get_Parameter(BuiltInParameter.ELECTRICAL_CABLETRAY_BEND_RADIUS).Set(cableTray2.CableTray.get_Parameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM).AsDouble());

                                            doc.Regenerate();

                                            // If tray 1's far end is free, tray 1 is redrawn from
                                            // its original height zValue to the cross port facing
                                            // along it. Example: a port at (4,2,9) with zValue 1
                                            // gives a line from (4,2,1) to (4,2,9).
                                            if (!conn.IsConnected)
                                            {
                                                Connector connEnd = GetVerticalConnector(familyInstance, vector);
                                                XYZ originPoint = connEnd.Origin;
                                                XYZ moveVector = new XYZ(connEnd.Origin.X, connEnd.Origin.Y, zValue);
                                                Line newLine = null;

                                                newLine = Line.CreateBound(moveVector, originPoint);

                                                LocationCurve lct = newCableTray.CableTray.Location as LocationCurve;
                                                lct.Curve = newLine;

                                                doc.Regenerate();
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    throw new Exception($"桥架的端口已连接或者接口为空");
                                }
                            }
                        }
                    }
                    else
                    {
                        throw new Exception($"接口中出现了非桥架形成的连接,中断连接");
                    }
                }
                else
                {
                    throw new Exception($"接口中出现了非桥架形成的连接,中断连接");
                }

                #endregion

                // Reached only when no branch threw. The commit keeps the split, the fitting and
                // the redraws together.
                subTransaction.Commit();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (subTransaction != null)
                {
                   TransactionStatus ts = subTransaction.GetStatus();
                    if (ts != TransactionStatus.Committed)
                    {
                        subTransaction.RollBack();
                    }
                }
            }
        }

        /// <summary>
        /// 旋转四通方向
        /// </summary>
        /// <param name="cableTray"></param>
        /// <param name="connector"></param>
        /// <param name="tempConnector"></param>
        /// <param name="familyInstance"></param>
        private void HandleCrossFamily(CableTrayExtend<CableTray> cableTray, Connector connector, Connector tempConnector, FamilyInstance familyInstance)
        {
            // First turns the fitting about a vertical line through its vertical port, by the
            // plane angle from that port's X axis to tempConnector's Z axis. It then looks for a
            // horizontal port whose X axis is parallel to the vertical port's. If the direction
            // from connector toward cableTray's far end is opposite that port's Z axis, the
            // fitting gets a half turn. With no such port there is no half turn.
            Connector basisZConn = null;
            List<Connector> connList = RevitToolsHelp.GetConduitFittingConnectors(familyInstance);

            foreach (var item in connList)
            {
                if (item.CoordinateSystem.BasisZ.IsAlmostEqualTo(new XYZ(0, 0, 1)) || item.CoordinateSystem.BasisZ.IsAlmostEqualTo(new XYZ(0, 0, -1)))
                {
                    basisZConn = item;
                    break;
                }
            }

            Transform t2 = tempConnector.CoordinateSystem;
            Transform t1 = basisZConn.CoordinateSystem;
            double angle = t1.BasisX.AngleOnPlaneTo(t2.BasisZ, XYZ.BasisZ);

            if (angle != 0)
            {
                Line rotateLine = Line.CreateUnbound(basisZConn.Origin, XYZ.BasisZ);
                familyInstance.Location.Rotate(rotateLine, angle);
            }

            t1 = basisZConn.CoordinateSystem;

            Connector sameAxisConn = null;
            connList.Remove(basisZConn);
            foreach (var item in connList)
            {
                Transform t3 = item.CoordinateSystem;
                if (t1.BasisX.IsAlmostEqualTo(t3.BasisX) || t1.BasisX.IsAlmostEqualTo(-t3.BasisX))
                {
                    sameAxisConn = item;
                    break;
                }
            }

            if (sameAxisConn != null)
            {
                t1 = sameAxisConn.CoordinateSystem;
                Connector vectorConn = GetPlaneVerticalConnector(cableTray, connector);
                XYZ vector = (vectorConn.Origin - connector.Origin).Normalize();
                if (vector.IsAlmostEqualTo(-t1.BasisZ))
                {
                    Line rotateLine2 = Line.CreateUnbound(basisZConn.Origin, XYZ.BasisZ);
                    familyInstance.Location.Rotate(rotateLine2, Math.PI);
                }
            }
        }

        #endregion

        #region 桥架连接

        /// <summary>
        /// 得到不在水平面上的桥架
        /// </summary>
        /// <param name="myCustomCableTrays"></param>
        /// <returns></returns>
        private List<CableTrayExtend<CableTray>> GetDifferentPlanCableTray(params CableTrayExtend<CableTray>[] myCustomCableTrays)
        {
            // Keeps, in input order, each tray whose start and end heights differ by 0.0001 feet
            // or more. Flat trays are dropped, so the result can be empty.
            List<CableTrayExtend<CableTray>> tempCableTrays = new List<CableTrayExtend<CableTray>>();

            foreach (var item in myCustomCableTrays)
            {
                if (!(Math.Abs(item.CustomConnectorStart.XYZ.Z - item.CustomConnectorEnd.XYZ.Z) < 0.0001))
                {
                    tempCableTrays.Add(item);
                }
            }

            return tempCableTrays;
        }

        /// <summary>
        /// 得到三段桥架中的垂直桥架
        /// </summary>
        /// <param name="myCustomCableTrays"></param>
        /// <returns></returns>
        private CableTrayExtend<CableTray> GetCableTray(params CableTrayExtend<CableTray>[] myCustomCableTrays)
        {
            // Returns the first tray whose start and end heights are at least 0.0001 feet apart,
            // or the first tray in the array when none are. An empty array throws
            // IndexOutOfRangeException on that fallback.
            foreach (var cableTrayItem in myCustomCableTrays)
            {
                if (!(Math.Abs( cableTrayItem.CustomConnectorStart.XYZ.Z - cableTrayItem.CustomConnectorEnd.XYZ.Z) < 0.0001))
                {
                    return cableTrayItem;
                }
            }
            return myCustomCableTrays[0];
        }

        /// <summary>
        /// 两个桥架的连接
        /// </summary>
        /// <param name="cableTrays"></param>
        /// <returns></returns>
        public bool NewPlanarConnection(IList<CableTray> cableTrays)
        {
            // Joins two trays by the position code from CheckPipingsPosition. Code 10 merges trays
            // of identical size or adds a transition fitting, and code 11 builds a link with two
            // elbows through NewYZWFitting. Any other code changes nothing, still commits and
            // returns false. Every exception, the count check included, becomes false, and finally
            // rolls back the sub-transaction if it was started.
            SubTransaction subTransaction = null;
            bool isSucceed = false;
            try
            {
                if (cableTrays.Count < 2)
                {
                   throw new ArgumentNullException(nameof(cableTrays), $"{nameof(cableTrays)}不允许为空!");
                }
               Document doc =cableTrays[0].Document;
               CableTrayExtend<CableTray> cableTray1 = new CableTrayExtend<CableTray>(cableTrays[0]);
               CableTrayExtend<CableTray> cableTray2 = new CableTrayExtend<CableTray>(cableTrays[1]);
                IList<CableTray> tempCableTrays = new List<CableTray>();

                subTransaction = new SubTransaction(doc);
                subTransaction.Start();
                switch (cableTray1.CheckPipingsPosition(cableTray2.CableTray))
                {
                    case 10:
                        bool b = true;
                        // Width and height are compared exactly, not within a tolerance. Any
                        // difference sends the pair to NewTransitionFitting.
                        if (cableTray1.CustomConnectorStart.Connector.Width == cableTray2.CustomConnectorStart.Connector.Width && cableTray1.CustomConnectorStart.Connector.Height == cableTray2.CustomConnectorStart.Connector.Height)
                        {
                            b = true;
                        }
                        else
                        {
                            b = false;
                        }

                        if (b)
                        {
                            // isSucceed follows Combine's return value. A transition counts as
                            // success only when a fitting instance comes back.
                            if (cableTray1.Combine(cableTray2.CableTray))
                                isSucceed = true;
                        }
                        else
                        {
                            tempCableTrays.Add(cableTray1.CableTray);
                            tempCableTrays.Add(cableTray2.CableTray);
                            if (NewTransitionFitting(tempCableTrays) != null)
                                isSucceed = true;
                        }
                        break;
                    case 11:
                        // NewYZWFitting opens its own SubTransaction nested in this one and
                        // reports failure as false, so an error there leaves isSucceed false
                        // without throwing here.
                        if (NewYZWFitting(cableTrays))
                            isSucceed = true;
                        break;
                }

                doc.Regenerate();

                subTransaction.Commit();

                return isSucceed;

            }
            catch (Exception)
            {
                isSucceed = false;
                return isSucceed;
            }
            finally 
            {
                if (subTransaction != null)
                {
                   TransactionStatus ts = subTransaction.GetStatus();
                    if (ts != TransactionStatus.Committed)
                    {
                        subTransaction.RollBack();
                    }
                }
            }
        }

        #endregion

        #region 任意桥架连接

        /// <summary>
        /// 与接口无关的连接方式，只判断两段桥架的位置来处理,暂不处理垂直桥架调整大三通小三通
        /// </summary>
        /// <param name="cableTrayCustoms"></param>
        /// <param name="doc"></param>
        /// <returns></returns>
        private bool ConnectAnyCableTray(IList<CableTrayExtend<CableTray>> cableTrayCustoms, Document doc)
        {
            // Treats the list as consecutive pairs (0,1), (2,3) and so on. In each pair,
            // CheckPipingsPosition's code chooses the recipe: merge or transition, link trays with
            // elbows and tees, elbow, tee, cross, or links between different planes. Returns true
            // once the loop finishes, whatever codes came back. Failures surface only as
            // exceptions from the builders. A list of one or none throws.
            bool isSucceed = false;
            if (cableTrayCustoms.Count > 1)
            {
                IList<CableTray> tempCableTrays = new List<CableTray>();

                for (int i = 0; i < cableTrayCustoms.Count; i += 2)
                {
                    CableTrayExtend<CableTray> cableTray1 = null, tempCableTray1 = null;

                    // The tray with the larger RBS_CURVE_DIAMETER_PARAM becomes cableTray1.
                    // Example: 0.5 against 0.3 keeps index i first, and equal values put index i+1
                    // first.
                    if (cableTrayCustoms[i].CableTray.get_Parameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM).AsDouble() > cableTrayCustoms[i + 1].CableTray.get_Parameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM).AsDouble())
                    {
                        //大小判断一下
                        cableTray1 = new CableTrayExtend<CableTray>(cableTrayCustoms[i].CableTray);
                        tempCableTray1 = new CableTrayExtend<CableTray>(cableTrayCustoms[i + 1].CableTray);
                    }
                    else
                    {
                        cableTray1 = new CableTrayExtend<CableTray>(cableTrayCustoms[i + 1].CableTray);
                        tempCableTray1 = new CableTrayExtend<CableTray>(cableTrayCustoms[i].CableTray);
                    }
                    // tempCableTrays is reused by every recipe and cleared between fitting calls,
                    // because each builder reads its entries by position.
                    tempCableTrays.Clear();
                    IList<CableTrayExtend<CableTray>> tempCableTrayExtends = new List<CableTrayExtend<CableTray>>();
                    tempCableTrayExtends.Add(cableTray1);
                    tempCableTrayExtends.Add(tempCableTray1);

                    switch (cableTray1.CheckPipingsPosition(tempCableTray1.CableTray))
                    {
                        // Exact width and height equality merges with Combine. Otherwise a
                        // transition fitting is tried, and a null result on failure is ignored.
                        case 10:
                            bool b = true;
                            if (cableTray1.CustomConnectorStart.Connector.Width == tempCableTray1.CustomConnectorStart.Connector.Width && cableTray1.CustomConnectorStart.Connector.Height == tempCableTray1.CustomConnectorStart.Connector.Height)
                            {
                                b = true;
                            }
                            else
                            {
                                b = false;
                            }
                            if (b)
                            {
                                cableTray1.Combine(tempCableTray1.CableTray);
                            }
                            else
                            {
                                tempCableTrays.Add(cableTray1.CableTray);
                                tempCableTrays.Add(tempCableTray1.CableTray);
                                NewTransitionFitting(tempCableTrays);
                                doc.Regenerate();
                            }
                            break;
                        case 11:
                            bool b2 = true;
                            // GetAppAndEndPoint fills a pair of points and a flag. A false flag
                            // swaps the points, so xyzList[1] is always the point tested against
                            // each tray below.
                            IList<XYZ> xyzList = cableTray1.GetAppAndEndPoint(tempCableTray1.CableTray,ref b2);
                            if (xyzList != null && xyzList.Count > 0)
                            {
                                if (!b2)
                                {
                                    XYZ temp = xyzList[0];
                                    xyzList[0] = xyzList[1];
                                    xyzList[1] = temp;
                                }
                                //生成桥架
                                Autodesk.Revit.DB.Electrical.CableTray newCableTray = null;
                                // If xyzList[1] lies on cableTray1's curve strictly between its
                                // ends, a link copied from tempCableTray1 runs from xyzList[0] to
                                // that point, elbows onto tempCableTray1 and tees into cableTray1.
                                // cableTray1 is listed twice so that NewTeeFitting can split it
                                // with Separate.
                                if (cableTray1.IsPointOnCableTrayCurve(xyzList[1]) && !cableTray1.CustomConnectorStart.XYZ.IsAlmostEqualTo(xyzList[1]) && !cableTray1.CustomConnectorEnd.XYZ.IsAlmostEqualTo(xyzList[1]))
                                {
                                    /**
                                     * 判断混线点是否在第一个桥架上,原第一个桥架不动，生成垂直桥架，生成第二个提取点桥架，以上为生成弯头；以下生成三通接头
                                     */
                                    newCableTray = NewCableTray(tempCableTray1.CableTray, xyzList[0], xyzList[1]);
                                    tempCableTrays.Add(newCableTray);
                                    tempCableTrays.Add(tempCableTray1.CableTray);
                                    NewElbowFitting(tempCableTrays);

                                    tempCableTrays.Clear();
                                    tempCableTrays.Add(newCableTray);
                                    tempCableTrays.Add(cableTray1.CableTray);
                                    tempCableTrays.Add(cableTray1.CableTray);
                                    NewTeeFitting(tempCableTrays);
                                }
                                else if (tempCableTray1.IsPointOnCableTrayCurve(xyzList[1]) && !tempCableTray1.CustomConnectorStart.XYZ.IsAlmostEqualTo(xyzList[1]) && !tempCableTray1.CustomConnectorEnd.XYZ.IsAlmostEqualTo(xyzList[1]))
                                {
                                    /**
                                     * 判断混线点是否在第二个桥架上
                                     */
                                    newCableTray = NewCableTray(cableTray1.CableTray, xyzList[0], xyzList[1]);
                                    // Mirror case: the point lies inside tempCableTray1, so the
                                    // link is copied from cableTray1, elbows onto it and tees into
                                    // tempCableTray1, which is listed twice.
                                    tempCableTrays.Add(newCableTray);
                                    tempCableTrays.Add(cableTray1.CableTray);
                                    NewElbowFitting(tempCableTrays);

                                    tempCableTrays.Clear();
                                    tempCableTrays.Add(newCableTray);
                                    tempCableTrays.Add(tempCableTray1.CableTray);
                                    tempCableTrays.Add(tempCableTray1.CableTray);
                                    NewTeeFitting(tempCableTrays);
                                }
                                else
                                {
                                    /**
                                     * 两者都不位于桥架轴线上，生成两个垂直桥架的弯头
                                     */
                                    newCableTray = NewCableTray(cableTray1.CableTray, xyzList[0], xyzList[1]);
                                    // The point is inside neither tray: the link copied from
                                    // cableTray1 gets an elbow at each end, one per tray.
                                    tempCableTrays.Add(newCableTray);
                                    tempCableTrays.Add(cableTray1.CableTray);
                                    NewElbowFitting(tempCableTrays);

                                    tempCableTrays.Clear();
                                    tempCableTrays.Add(newCableTray);
                                    tempCableTrays.Add(tempCableTray1.CableTray);
                                    NewElbowFitting(tempCableTrays);
                                }
                            }
                            else
                            {
                                /**
                                 * 判断是否存在公共点，用公共点做连接点
                                 */
                                IList<Connector> conns = cableTray1.GetAppropriateConnector(tempCableTray1.CableTray);
                                // No point pair: the midpoint of the two ports from
                                // GetAppropriateConnector is projected onto each tray's line, and
                                // a link between the projections gets an elbow at each end.
                                // Example: ports at (0,0,0) and (4,2,0) give a midpoint of
                                // (2,1,0).
                                if (conns != null && conns.Count > 1)
                                {
                                    XYZ pt = (conns[0].Origin + conns[1].Origin) / 2;

                                    XYZ firstPt = cableTray1.GetLineProject(pt);
                                    XYZ secondPt = tempCableTray1.GetLineProject(pt);
                                    Autodesk.Revit.DB.Electrical.CableTray newCableTray = NewCableTray(cableTray1.CableTray, firstPt, secondPt);

                                    CableTrayExtend<CableTray> tempCableTray3 = new CableTrayExtend<CableTray>(newCableTray);

                                    tempCableTrays.Add(cableTray1.CableTray);
                                    tempCableTrays.Add(tempCableTray3.CableTray);
                                    NewElbowFitting(tempCableTrays);

                                    // The regenerate between the two elbows puts the first fitting
                                    // into the model before the second is built on the same link.
                                    doc.Regenerate();

                                    tempCableTrays.Clear();
                                    tempCableTrays.Add(tempCableTray1.CableTray);
                                    tempCableTrays.Add(tempCableTray3.CableTray);
                                    NewElbowFitting(tempCableTrays);

                                    doc.Regenerate();
                                }
                            }
                            break;
                        case 12:
                            // An elbow straight between the two trays, with no link tray.
                            tempCableTrays.Add(cableTray1.CableTray);
                            tempCableTrays.Add(tempCableTray1.CableTray);
                            NewElbowFitting(tempCableTrays);
                            break;
                        case 13:
                            // Tee from the two trays plus whichever one has their intersection
                            // point on its curve, added a second time so that the tee splits it.
                            // If neither has it, only two entries reach NewTeeFitting, which then
                            // throws for too few trays.
                            tempCableTrays.Add(cableTray1.CableTray);
                            tempCableTrays.Add(tempCableTray1.CableTray);
                            Autodesk.Revit.DB.Electrical.CableTray tempCableTray = GetCommonCableTray(tempCableTrays);
                            if (tempCableTray != null)
                            {
                                tempCableTrays.Add(tempCableTray);
                            }
                            NewTeeFitting(tempCableTrays);
                            break;
                        case 14:
                            // Each tray is listed twice so that NewCrossFitting can split both at
                            // their crossing with Separate.
                            tempCableTrays.Add(cableTray1.CableTray);
                            tempCableTrays.Add(cableTray1.CableTray);
                            tempCableTrays.Add(tempCableTray1.CableTray);
                            tempCableTrays.Add(tempCableTray1.CableTray);
                            NewCrossFitting(tempCableTrays);
                            break;
                        case 21:
                            bool b1 = true;
                            IList<XYZ> listXYZ = cableTray1.GetAppAndEndPoint(tempCableTray1.CableTray, ref b1);

                            if (listXYZ != null && listXYZ.Count > 0)
                            {
                                // v has listXYZ[1]'s X and Y at listXYZ[0]'s height. For (0,0,10)
                                // and (5,3,4) it is (5,3,10). Two links, listXYZ[0] to v and
                                // listXYZ[1] to v, are elbowed to each other and to one tray.
                                XYZ v = new XYZ(listXYZ[1].X, listXYZ[1].Y, listXYZ[0].Z);
                                // b1 decides which tray the links are copied from and which end
                                // gets the last elbow-or-tee test. True copies tempCableTray1 and
                                // tests listXYZ[1] against it; false copies cableTray1 and tests
                                // listXYZ[0]. A point within 0.1 feet of that tray's end gets an
                                // elbow, and any other point gets a tee.
                                if (b1)
                                {
                                    Autodesk.Revit.DB.Electrical.CableTray newCableTray1 = NewCableTray(tempCableTray1.CableTray, listXYZ[0], v);
                                    Autodesk.Revit.DB.Electrical.CableTray newCableTray2 = NewCableTray(tempCableTray1.CableTray, listXYZ[1], v);

                                    tempCableTrays.Add(cableTray1.CableTray);
                                    tempCableTrays.Add(newCableTray1);
                                    NewElbowFitting(tempCableTrays);

                                    doc.Regenerate();

                                    tempCableTrays.Clear();
                                    tempCableTrays.Add(newCableTray1);
                                    tempCableTrays.Add(newCableTray2);
                                    NewElbowFitting(tempCableTrays);

                                    doc.Regenerate();

                                    tempCableTrays.Clear();
                                    if (IsEndPointOnCableTray(tempCableTray1, listXYZ[1]))
                                    {
                                        tempCableTrays.Add(tempCableTray1.CableTray);
                                        tempCableTrays.Add(newCableTray2);
                                        NewElbowFitting(tempCableTrays);
                                    }
                                    else
                                    {
                                        tempCableTrays.Add(tempCableTray1.CableTray);
                                        tempCableTrays.Add(tempCableTray1.CableTray);
                                        tempCableTrays.Add(newCableTray2);
                                        NewTeeFitting(tempCableTrays);
                                    }
                                }
                                else
                                {
                                    Autodesk.Revit.DB.Electrical.CableTray newCableTray1 = NewCableTray(cableTray1.CableTray, listXYZ[0], v);
                                    Autodesk.Revit.DB.Electrical.CableTray newCableTray2 = NewCableTray(cableTray1.CableTray, listXYZ[1], v);

                                    tempCableTrays.Add(tempCableTray1.CableTray);
                                    tempCableTrays.Add(newCableTray2);
                                    NewElbowFitting(tempCableTrays);

                                    doc.Regenerate();

                                    tempCableTrays.Clear();
                                    tempCableTrays.Add(newCableTray1);
                                    tempCableTrays.Add(newCableTray2);
                                    NewElbowFitting(tempCableTrays);

                                    doc.Regenerate();

                                    tempCableTrays.Clear();
                                    if (IsEndPointOnCableTray(cableTray1, listXYZ[0]))
                                    {
                                        tempCableTrays.Add(cableTray1.CableTray);
                                        tempCableTrays.Add(newCableTray1);
                                        NewElbowFitting(tempCableTrays);
                                    }
                                    else
                                    {
                                        tempCableTrays.Add(cableTray1.CableTray);
                                        tempCableTrays.Add(cableTray1.CableTray);
                                        tempCableTrays.Add(newCableTray1);
                                        NewTeeFitting(tempCableTrays);
                                    }
                                }
                            }
                            else
                            {
                                // No point pair: GetCrossPoints gives each tray's projected point
                                // and a corner at the first point's height. Both links are
                                // created, but fittings are made only when the first point lies on
                                // cableTray1's line, as three elbows along cableTray1, link, link,
                                // tempCableTray1.
                                IList<XYZ> lists = GetCrossPoints(tempCableTrayExtends);
                                if (lists != null && lists.Count > 0)
                                {
                                    Autodesk.Revit.DB.Electrical.CableTray newCableTray1 = NewCableTray(cableTray1.CableTray, lists[0], lists[2]);
                                    Autodesk.Revit.DB.Electrical.CableTray newCableTray2 = NewCableTray(cableTray1.CableTray, lists[1], lists[2]);

                                    /**
                                     * 判断两个点是否在某一条直线上，如果在某一条直线上则生成四段桥架，否则生成三段桥架
                                     */
                                    if (cableTray1.IsPointOnCableTrayLine(lists[0]))
                                    {
                                        tempCableTrays.Add(cableTray1.CableTray);
                                        tempCableTrays.Add(newCableTray1);
                                        NewElbowFitting(tempCableTrays);

                                        doc.Regenerate();

                                        tempCableTrays.Clear();
                                        tempCableTrays.Add(newCableTray1);
                                        tempCableTrays.Add(newCableTray2);
                                        NewElbowFitting(tempCableTrays);

                                        doc.Regenerate();

                                        tempCableTrays.Clear();
                                        tempCableTrays.Add(newCableTray2);
                                        tempCableTrays.Add(tempCableTray1.CableTray);
                                        NewElbowFitting(tempCableTrays);
                                        doc.Regenerate();
                                    }
                                }
                            }
                            break;
                        case 22:
                            IList<CableTrayExtend<CableTray>> tempList = new List<CableTrayExtend<CableTray>>();
                            // ArrangeDifferentPlanCableTray returns the links between the two
                            // planes. Entry 0 is elbowed to cableTray1 and entry 1 to
                            // tempCableTray1. When it returns one link twice, that link serves
                            // both ends.
                            tempList = ArrangeDifferentPlanCableTray(tempCableTrayExtends, doc);

                            tempCableTrays.Add(cableTray1.CableTray);
                            tempCableTrays.Add(tempList[0].CableTray);
                            NewElbowFitting(tempCableTrays);

                            tempCableTrays.Clear();
                            tempCableTrays.Add(tempCableTray1.CableTray);
                            tempCableTrays.Add(tempList[1].CableTray);
                            NewElbowFitting(tempCableTrays);
                            break;
                        case 23:
                            IList<CableTrayExtend<CableTray>> tempList1 = new List<CableTrayExtend<CableTray>>();
                            // If either end of the first link lies on cableTray1's curve,
                            // cableTray1 gets a tee there and tempCableTray1 an elbow. Otherwise
                            // cableTray1 gets the elbow and tempCableTray1 the tee.
                            tempList1 = ArrangeDifferentPlanCableTray(tempCableTrayExtends, doc);

                            if (cableTray1.IsPointOnCableTrayCurve(tempList1[0].CustomConnectorStart.XYZ) || cableTray1.IsPointOnCableTrayCurve(tempList1[0].CustomConnectorEnd.XYZ))
                            {
                                tempCableTrays.Add(cableTray1.CableTray);
                                tempCableTrays.Add(cableTray1.CableTray);
                                tempCableTrays.Add(tempList1[0].CableTray);
                                NewTeeFitting(tempCableTrays);

                                tempCableTrays.Clear();
                                tempCableTrays.Add(tempCableTray1.CableTray);
                                tempCableTrays.Add(tempList1[1].CableTray);
                                NewElbowFitting(tempCableTrays);
                            }
                            else
                            {
                                tempCableTrays.Add(cableTray1.CableTray);
                                tempCableTrays.Add(tempList1[0].CableTray);
                                NewElbowFitting(tempCableTrays);

                                tempCableTrays.Clear();
                                tempCableTrays.Add(tempCableTray1.CableTray);
                                tempCableTrays.Add(tempCableTray1.CableTray);
                                tempCableTrays.Add(tempList1[1].CableTray);
                                NewTeeFitting(tempCableTrays);
                            }
                            break;
                        case 24:
                            IList<CableTrayExtend<CableTray>> tempList2 = new List<CableTrayExtend<CableTray>>();
                            // Both trays are joined to their links by tees, each tray listed twice
                            // so that it is split where the link meets it.
                            tempList2 = ArrangeDifferentPlanCableTray(tempCableTrayExtends, doc);
                            tempCableTrays.Add(cableTray1.CableTray);
                            tempCableTrays.Add(cableTray1.CableTray);
                            tempCableTrays.Add(tempList2[0].CableTray);
                            NewTeeFitting(tempCableTrays);

                            tempCableTrays.Clear();
                            tempCableTrays.Add(tempCableTray1.CableTray);
                            tempCableTrays.Add(tempCableTray1.CableTray);
                            tempCableTrays.Add(tempList2[1].CableTray);
                            NewTeeFitting(tempCableTrays);
                            break;
                    }
                    isSucceed = true;
                }
            }
            else
            {
                // A list of one or none ends here with an exception instead of returning false.
                throw new Exception("你选择了多个桥架,但是却不是我们生成桥架弯三通四通的类型");
            }
            return isSucceed;
        }


        /// <summary>
        /// 判断点是否靠近桥架的起始点或者终止点
        /// </summary>
        /// <param name="cableTray1"></param>
        /// <param name="xyz"></param>
        /// <returns></returns>
        private bool IsEndPointOnCableTray(CableTrayExtend<CableTray> cableTray1, XYZ xyz)
        {
            // True when xyz is within 0.1 feet of either EndXYZ or StartXYZ. For example, 0.05
            // feet from the start counts and 0.2 does not.
            bool b = false;
            if (cableTray1.EndXYZ.DistanceTo(xyz) < 0.1 || cableTray1.StartXYZ.DistanceTo(xyz) < 0.1)
            {
                b = true;
            }
            return b;
        }

        /// <summary>
        /// 得到两个桥架的交叉点，以及另一个桥架的点
        /// </summary>
        /// <param name="tempCableTrays"></param>
        private IList<XYZ> GetCrossPoints(IList<CableTrayExtend<CableTray>> tempCableTrays)
        {
            // Picks a reference point from the two ports GetAppropriateConnector returns. It is
            // their midpoint when both are free; otherwise it is the connector
            // GetDistanceConnector gives for the tray whose port is joined, the first tray when
            // both are. pt1 and pt2 are GetProject results on each tray, and pt3 takes pt2's X and
            // Y at pt1's height. The list is [pt1, pt2, pt3], or empty when there is no port pair.
            IList<XYZ> xyzs = new List<XYZ>();

            IList<Connector> conns = tempCableTrays[0].GetAppropriateConnector(tempCableTrays[1].CableTray);
            XYZ pt = null;
            if (conns != null && conns.Count > 1)
            {
                if (!conns[0].IsConnected && !conns[1].IsConnected)
                {
                    pt = (conns[0].Origin + conns[1].Origin) / 2;
                }
                else if (conns[0].IsConnected)
                {
                    pt = tempCableTrays[0].GetDistanceConnector(conns[0].Origin).Origin;
                }
                else
                {
                    pt = tempCableTrays[1].GetDistanceConnector(conns[1].Origin).Origin;
                }
            }


            if (pt != null)
            {
                XYZ pt1 = tempCableTrays[0].GetProject(pt, true);
                XYZ pt2 = tempCableTrays[1].GetProject(pt, true);
                XYZ pt3 = new XYZ(pt2.X, pt2.Y, pt1.Z);

                xyzs.Add(pt1);
                xyzs.Add(pt2);
                xyzs.Add(pt3);
            }

            return xyzs;
        }

        /// <summary>
        /// 生成连接不在一个平面桥架的桥架
        /// </summary>
        /// <param name="tempCustomCableTrays"></param>
        /// <param name="doc"></param>
        /// <returns></returns>
        private List<CableTrayExtend<CableTray>> ArrangeDifferentPlanCableTray(IList<CableTrayExtend<CableTray>> tempCustomCableTrays, Document doc)
        {
            // Links two trays that lie in different planes. point1 and point2 come from
            // GetDefferentPlaneInstersection on each tray. Links are copied from the tray with the
            // smaller GetDiameter, the second tray on ties. Entry 0 of the result is the link
            // meant for the first tray and entry 1 for the second.
            List<CableTrayExtend<CableTray>> cableTrays = new List<CableTrayExtend<CableTray>>();

            XYZ point1 = tempCustomCableTrays[0].GetDefferentPlaneInstersection(tempCustomCableTrays[1].CableTray);
            XYZ point2 = tempCustomCableTrays[1].GetDefferentPlaneInstersection(tempCustomCableTrays[0].CableTray);

            Autodesk.Revit.DB.Electrical.CableTray tempCableTray1 = tempCustomCableTrays[0].GetDiameter() < tempCustomCableTrays[1].GetDiameter() ? tempCustomCableTrays[0].CableTray : tempCustomCableTrays[1].CableTray;

            Connector conn1 = tempCustomCableTrays[0].GetAppropriateConnector(point1);
            Connector conn2 = tempCustomCableTrays[1].GetAppropriateConnector(point2);
            // When a tray's port near its point is joined and the point is off that tray's curve,
            // both points are pushed along that tray and two elbowed links are made. Otherwise a
            // single link from point1 to point2 fills both entries.
            if (conn1.IsConnected && !tempCustomCableTrays[0].IsPointOnCableTrayCurve(point1))
            {
                Connector conn = tempCustomCableTrays[0].GetDistanceConnector(point1);
                XYZ vector = (conn.Origin - conn1.Origin).Normalize();
                // Example: a far connector 2 feet from point1 gives dis = 2.3, so both points move
                // 2.3 feet along the unit vector from conn1 toward that connector.
                double dis = conn.Origin.DistanceTo(point1) + 0.3;

                XYZ point11 = point1 + vector * dis;
                XYZ point22 = point2 + vector * dis;

                Autodesk.Revit.DB.Electrical.CableTray newCableTray1 = NewCableTray(tempCableTray1, point11, point22);
                Autodesk.Revit.DB.Electrical.CableTray newCableTray2 = NewCableTray(tempCableTray1, point2, point22);

                IList<Autodesk.Revit.DB.Electrical.CableTray> tempCableTrays = new List<Autodesk.Revit.DB.Electrical.CableTray>();
                tempCableTrays.Add(newCableTray1);
                tempCableTrays.Add(newCableTray2);
                NewElbowFitting(tempCableTrays);

                cableTrays.Add(new CableTrayExtend<Autodesk.Revit.DB.Electrical.CableTray>(newCableTray1));
                cableTrays.Add(new CableTrayExtend<Autodesk.Revit.DB.Electrical.CableTray>(newCableTray2));
            }
            else if (conn2.IsConnected && !tempCustomCableTrays[1].IsPointOnCableTrayCurve(point2))
            {
                Connector conn = tempCustomCableTrays[1].GetDistanceConnector(point2);
                XYZ vector = (conn.Origin - conn2.Origin).Normalize();
                double dis2 = conn.Origin.DistanceTo(point2) + 0.3;


                XYZ point11 = point1 + vector * dis2;
                XYZ point22 = point2 + vector * dis2;

                Autodesk.Revit.DB.Electrical.CableTray newCableTray1 = NewCableTray(tempCableTray1, point11, point22);
                Autodesk.Revit.DB.Electrical.CableTray newCableTray2 = NewCableTray(tempCableTray1, point1, point11);

                IList<Autodesk.Revit.DB.Electrical.CableTray> tempCableTrays = new List<Autodesk.Revit.DB.Electrical.CableTray>();
                tempCableTrays.Add(newCableTray1);
                tempCableTrays.Add(newCableTray2);
                NewElbowFitting(tempCableTrays);

                cableTrays.Add(new CableTrayExtend<Autodesk.Revit.DB.Electrical.CableTray>(newCableTray2));
                cableTrays.Add(new CableTrayExtend<Autodesk.Revit.DB.Electrical.CableTray>(newCableTray1));
            }
            else
            {
                Autodesk.Revit.DB.Electrical.CableTray newCableTray = NewCableTray(tempCableTray1, point1, point2);
                CableTrayExtend<CableTray> newCustomCableTray = new CableTrayExtend<CableTray>(newCableTray);
                cableTrays.Add(newCustomCableTray);
                cableTrays.Add(newCustomCableTray);
            }

            return cableTrays;
        }

        /// <summary>
        /// 没有选择起始图元
        /// </summary>
        /// <param name="cableTrays"></param>
        /// <returns></returns>
        public bool NewSomeConnect(IList<CableTray> cableTrays)
        {
            // Returns true without further work when HandlerCableTray has already done the
            // connecting or left fewer than two trays. Otherwise it returns ConnectAnyCableTray's
            // result. A null list, fewer than two trays and any failure below all surface as
            // exceptions, not false.
            bool isSucceed = true;
            try
            {
                if (cableTrays == null || cableTrays.Count < 2)
                {
                    throw new Exception("选择的图元为空或者小于两个图元");
                }
                Document doc = cableTrays[0].Document;
                IList<CableTrayExtend<CableTray>> tempCableTrayCts = new List<CableTrayExtend<CableTray>>();
                // HandlerCableTray may already merge trays or build fittings, so the document can
                // change even when nothing is returned.
                tempCableTrayCts = HandlerCableTray(cableTrays);

                if (tempCableTrayCts != null && tempCableTrayCts.Count > 1)
                {
                    isSucceed = ConnectAnyCableTray(tempCableTrayCts, doc);
                }

                return isSucceed;
            }
            catch (Exception ex)
            {
                isSucceed = false;
                throw ex;
            }
        }

        /// <summary>
        /// 对多个桥架进行预处理，求出图元的个数
        /// </summary>
        /// <param name="cableTrays"></param>
        /// <returns></returns>
        private IList<CableTrayExtend<CableTray>> HandlerCableTray(IList<CableTray> cableTrays)
        {
            // Does what can be done directly and returns the trays still to be paired. Two trays
            // are merged or given a transition when collinear, and are returned otherwise. Three
            // go to JudgeCableTray. Four are handled through their first collinear pair, checked
            // against the other two. One tray throws, and any count outside one to four throws
            // from the default case.
            IList<CableTrayExtend<CableTray>> tempCableTrayCts = new List<CableTrayExtend<CableTray>>();
            switch (cableTrays.Count)
            {
                case 1:
                    throw new Exception("选择图元过少");
                case 2:
                    CableTrayExtend<CableTray> cableTray1 = new CableTrayExtend<CableTray>(cableTrays[0]);
                    CableTrayExtend<CableTray> cableTray2 = new CableTrayExtend<CableTray>(cableTrays[1]);
                    // Collinear pairs return an empty list, which tells NewSomeConnect that no
                    // further pairing is needed.
                    if (cableTray1.IsPipingOnLine(cableTray2.CableTray))
                    {
                        IList<CableTray> tempCableTrays = new List<CableTray>();
                        if (PipingIsCommonDefinition(cableTray1, cableTray2))
                        {
                            cableTray1.Combine(cableTray2.CableTray);
                        }
                        else
                        {
                            tempCableTrays.Add(cableTray1.CableTray);
                            tempCableTrays.Add(cableTray2.CableTray);
                            NewTransitionFitting(tempCableTrays);

                        }
                    }
                    else
                    {
                        tempCableTrayCts.Add(cableTray1);
                        tempCableTrayCts.Add(cableTray2);
                    }
                    break;
                case 3:
                    CableTrayExtend<CableTray> cableTray21 = new CableTrayExtend<CableTray>(cableTrays[0]);
                    CableTrayExtend<CableTray> cableTray22 = new CableTrayExtend<CableTray>(cableTrays[1]);
                    CableTrayExtend<CableTray> cableTray23 = new CableTrayExtend<CableTray>(cableTrays[2]);
                    tempCableTrayCts = JudgeCableTray(cableTray21, cableTray22, cableTray23);
                    break;
                case 4:
                    IList<CableTray> tempCableTraysl = new List<CableTray>();
                    // j records merges as bits: 1 when the collinear pair was merged and 2 when
                    // the other two were. Example: only the second pair merged gives 2, and both
                    // give 3.
                    int j = 0;
                    CableTrayExtend<CableTray> cableTray31 = new CableTrayExtend<CableTray>(cableTrays[0]);
                    CableTrayExtend<CableTray> cableTray32 = new CableTrayExtend<CableTray>(cableTrays[1]);
                    CableTrayExtend<CableTray> cableTray33 = new CableTrayExtend<CableTray>(cableTrays[2]);
                    CableTrayExtend<CableTray> cableTray34 = new CableTrayExtend<CableTray>(cableTrays[3]);
                    // The collinear pair leads the checks. With no merge, the four original trays
                    // go to NewCrossFitting. With one merge, the merged tray is listed twice
                    // beside the other two so that NewCrossFitting splits it, provided the two
                    // trays tested intersect. With both merged, the two long trays are returned.
                    // The following branches repeat this for the remaining pairings.
                    if (cableTray31.IsPipingOnLine(cableTray32.CableTray))
                    {
                        if (PipingIsCommonDefinition(cableTray31, cableTray32))
                        {
                            cableTray31.Combine(cableTray32.CableTray);
                            j += 1;
                        }

                        if (PipingIsCommonDefinition(cableTray33, cableTray34))
                        {
                            cableTray33.Combine(cableTray34.CableTray);
                            j += 2;
                        }

                        if (j == 0)
                        {
                            // Errors from this call reach the caller, as in the other branches.
                            try
                            {
                                NewCrossFitting(cableTrays);
                            }
                            catch (Exception)
                            {
                                throw;
                            }
                        }
                        else if (1 == j)
                        {
                            if (cableTray31.IsIntersection(cableTray33.CableTray))
                            {
                                tempCableTraysl.Add(cableTray31.CableTray);
                                tempCableTraysl.Add(cableTray31.CableTray);
                                tempCableTraysl.Add(cableTray33.CableTray);
                                tempCableTraysl.Add(cableTray34.CableTray);
                                NewCrossFitting(tempCableTraysl);
                            }
                            else
                            {
                                throw new Exception("选择图元过少");
                            }
                        }
                        else if (2 == j)
                        {
                            if (cableTray31.IsIntersection(cableTray33.CableTray))
                            {
                                tempCableTraysl.Add(cableTray31.CableTray);
                                tempCableTraysl.Add(cableTray32.CableTray);
                                tempCableTraysl.Add(cableTray33.CableTray);
                                tempCableTraysl.Add(cableTray33.CableTray);
                                NewCrossFitting(tempCableTraysl);
                            }
                            else
                            {
                                throw new Exception("选择图元过少");
                            }
                        }
                        else if (3 == j)
                        {
                            tempCableTrayCts.Add(cableTray31);
                            tempCableTrayCts.Add(cableTray33);
                        }
                    }
                    else if (cableTray31.IsPipingOnLine(cableTray33.CableTray))
                    {
                        if (PipingIsCommonDefinition(cableTray31, cableTray33))
                        {
                            cableTray31.Combine(cableTray33.CableTray);
                            j += 1;
                        }

                        if (PipingIsCommonDefinition(cableTray32, cableTray34))
                        {
                            cableTray32.Combine(cableTray34.CableTray);
                            j += 2;
                        }
                        if (j == 0)
                        {
                            NewCrossFitting(cableTrays);
                        }
                        else if (1 == j)
                        {
                            if (cableTray31.IsIntersection(cableTray32.CableTray))
                            {
                                tempCableTraysl.Add(cableTray31.CableTray);
                                tempCableTraysl.Add(cableTray31.CableTray);
                                tempCableTraysl.Add(cableTray32.CableTray);
                                tempCableTraysl.Add(cableTray34.CableTray);
                                NewCrossFitting(tempCableTraysl);
                            }
                            else
                            {
                                throw new Exception("选择图元过少");
                            }
                        }
                        else if (2 == j)
                        {
                            if (cableTray31.IsIntersection(cableTray32.CableTray))
                            {
                                tempCableTraysl.Add(cableTray31.CableTray);
                                tempCableTraysl.Add(cableTray33.CableTray);
                                tempCableTraysl.Add(cableTray32.CableTray);
                                tempCableTraysl.Add(cableTray32.CableTray);
                                NewCrossFitting(tempCableTraysl);
                            }
                            else
                            {
                                throw new Exception("选择图元过少");
                            }
                        }
                        else if (3 == j)
                        {
                            tempCableTrayCts.Add(cableTray31);
                            tempCableTrayCts.Add(cableTray32);
                        }
                    }
                    else if (cableTray31.IsPipingOnLine(cableTray34.CableTray))
                    {
                        if (PipingIsCommonDefinition(cableTray31, cableTray34))
                        {
                            cableTray31.Combine(cableTray34.CableTray);
                            j += 1;
                        }

                        if (PipingIsCommonDefinition(cableTray32, cableTray33))
                        {
                            cableTray32.Combine(cableTray33.CableTray);
                            j += 2;
                        }
                        if (j == 0)
                        {
                            NewCrossFitting(cableTrays);
                        }
                        else if (1 == j)
                        {
                            if (cableTray31.IsIntersection(cableTray32.CableTray))
                            {
                                tempCableTraysl.Add(cableTray31.CableTray);
                                tempCableTraysl.Add(cableTray31.CableTray);
                                tempCableTraysl.Add(cableTray32.CableTray);
                                tempCableTraysl.Add(cableTray33.CableTray);
                                NewCrossFitting(tempCableTraysl);
                            }
                            else
                            {
                                throw new Exception("选择图元过少");
                            }
                        }
                        else if (2 == j)
                        {
                            if (cableTray31.IsIntersection(cableTray32.CableTray))
                            {
                                tempCableTraysl.Add(cableTray31.CableTray);
                                tempCableTraysl.Add(cableTray33.CableTray);
                                tempCableTraysl.Add(cableTray32.CableTray);
                                tempCableTraysl.Add(cableTray32.CableTray);
                                NewCrossFitting(tempCableTraysl);
                            }
                            else
                            {
                                throw new Exception("选择图元过少");
                            }
                        }
                        else if (3 == j)
                        {
                            tempCableTrayCts.Add(cableTray31);
                            tempCableTrayCts.Add(cableTray32);
                        }
                    }
                    else if (cableTray32.IsPipingOnLine(cableTray33.CableTray))
                    {
                        if (PipingIsCommonDefinition(cableTray32, cableTray33))
                        {
                            cableTray32.Combine(cableTray33.CableTray);
                            j += 1;
                        }
                        if (PipingIsCommonDefinition(cableTray31, cableTray34))
                        {
                            cableTray31.Combine(cableTray34.CableTray);
                            j += 2;
                        }
                        if (j == 0)
                        {
                            NewCrossFitting(cableTrays);
                        }
                        else if (1 == j)
                        {
                            if (cableTray31.IsIntersection(cableTray32.CableTray))
                            {
                                tempCableTraysl.Add(cableTray32.CableTray);
                                tempCableTraysl.Add(cableTray32.CableTray);
                                tempCableTraysl.Add(cableTray31.CableTray);
                                tempCableTraysl.Add(cableTray34.CableTray);
                                NewCrossFitting(tempCableTraysl);
                            }
                            else
                            {
                                throw new Exception("选择图元过少");
                            }
                        }
                        else if (2 == j)
                        {
                            if (cableTray31.IsIntersection(cableTray32.CableTray))
                            {
                                tempCableTraysl.Add(cableTray32.CableTray);
                                tempCableTraysl.Add(cableTray33.CableTray);
                                tempCableTraysl.Add(cableTray31.CableTray);
                                tempCableTraysl.Add(cableTray31.CableTray);
                                NewCrossFitting(tempCableTraysl);
                            }
                            else
                            {
                                throw new Exception("选择图元过少");
                            }
                        }
                        else if (3 == j)
                        {
                            tempCableTrayCts.Add(cableTray31);
                            tempCableTrayCts.Add(cableTray32);
                        }
                    }
                    else if (cableTray32.IsPipingOnLine(cableTray34.CableTray))
                    {
                        if (PipingIsCommonDefinition(cableTray32, cableTray34))
                        {
                            cableTray32.Combine(cableTray34.CableTray);
                            j += 1;
                        }
                        if (PipingIsCommonDefinition(cableTray31, cableTray33))
                        {
                            cableTray31.Combine(cableTray33.CableTray);
                            j += 2;
                        }
                        if (j == 0)
                        {
                            NewCrossFitting(cableTrays);
                        }
                        else if (1 == j)
                        {
                            if (cableTray31.IsIntersection(cableTray32.CableTray))
                            {
                                tempCableTraysl.Add(cableTray32.CableTray);
                                tempCableTraysl.Add(cableTray32.CableTray);
                                tempCableTraysl.Add(cableTray31.CableTray);
                                tempCableTraysl.Add(cableTray33.CableTray);
                                NewCrossFitting(tempCableTraysl);
                            }
                            else
                            {
                                throw new Exception("选择图元过少");
                            }
                        }
                        else if (2 == j)
                        {
                            if (cableTray31.IsIntersection(cableTray32.CableTray))
                            {
                                tempCableTraysl.Add(cableTray32.CableTray);
                                tempCableTraysl.Add(cableTray34.CableTray);
                                tempCableTraysl.Add(cableTray31.CableTray);
                                tempCableTraysl.Add(cableTray31.CableTray);
                                NewCrossFitting(tempCableTraysl);
                            }
                            else
                            {
                                throw new Exception("选择图元过少");
                            }
                        }
                        else if (3 == j)
                        {
                            tempCableTrayCts.Add(cableTray31);
                            tempCableTrayCts.Add(cableTray32);
                        }
                    }
                    else if (cableTray33.IsPipingOnLine(cableTray34.CableTray))
                    {
                        if (PipingIsCommonDefinition(cableTray33, cableTray34))
                        {
                            cableTray33.Combine(cableTray34.CableTray);
                            j += 1;
                        }
                        if (PipingIsCommonDefinition(cableTray31, cableTray32))
                        {
                            cableTray31.Combine(cableTray32.CableTray);
                            j += 2;
                        }
                        if (j == 0)
                        {
                            NewCrossFitting(cableTrays);
                        }
                        else if (1 == j)
                        {
                            if (cableTray31.IsIntersection(cableTray33.CableTray))
                            {
                                tempCableTraysl.Add(cableTray33.CableTray);
                                tempCableTraysl.Add(cableTray33.CableTray);
                                tempCableTraysl.Add(cableTray31.CableTray);
                                tempCableTraysl.Add(cableTray32.CableTray);
                                NewCrossFitting(tempCableTraysl);
                            }
                            else
                            {
                                throw new Exception("选择图元过少");
                            }
                        }
                        else if (2 == j)
                        {
                            if (cableTray31.IsIntersection(cableTray33.CableTray))
                            {
                                tempCableTraysl.Add(cableTray33.CableTray);
                                tempCableTraysl.Add(cableTray34.CableTray);
                                tempCableTraysl.Add(cableTray31.CableTray);
                                tempCableTraysl.Add(cableTray31.CableTray);
                                NewCrossFitting(tempCableTraysl);
                            }
                            else
                            {
                                throw new Exception("选择图元过少");
                            }
                        }
                        else if (3 == j)
                        {
                            tempCableTrayCts.Add(cableTray31);
                            tempCableTrayCts.Add(cableTray33);
                        }
                    }
                    else
                    {
                        // No collinear pair: the first intersecting pair in the order (1,2),
                        // (1,3), (1,4), (2,3), (2,4), (3,4) is returned, or trays 1 and 2 when
                        // none intersect.
                        if (cableTray31.IsIntersection(cableTray32.CableTray))
                        {
                            tempCableTrayCts.Add(cableTray31);
                            tempCableTrayCts.Add(cableTray32);
                        }
                        else if (cableTray31.IsIntersection(cableTray33.CableTray))
                        {
                            tempCableTrayCts.Add(cableTray31);
                            tempCableTrayCts.Add(cableTray33);
                        }
                        else if (cableTray31.IsIntersection(cableTray34.CableTray))
                        {
                            tempCableTrayCts.Add(cableTray31);
                            tempCableTrayCts.Add(cableTray34);
                        }
                        else if (cableTray32.IsIntersection(cableTray33.CableTray))
                        {
                            tempCableTrayCts.Add(cableTray32);
                            tempCableTrayCts.Add(cableTray33);
                        }
                        else if (cableTray32.IsIntersection(cableTray34.CableTray))
                        {
                            tempCableTrayCts.Add(cableTray32);
                            tempCableTrayCts.Add(cableTray34);
                        }
                        else if (cableTray33.IsIntersection(cableTray34.CableTray))
                        {
                            tempCableTrayCts.Add(cableTray33);
                            tempCableTrayCts.Add(cableTray34);
                        }
                        else
                        {
                            tempCableTrayCts.Add(cableTray31);
                            tempCableTrayCts.Add(cableTray32);
                        }
                    }
                    break;
                default:
                    throw new Exception("所选桥架超过限制");
            }

            return tempCableTrayCts;
        }

        /// <summary>
        /// 得到相交的桥架
        /// </summary>
        /// <param name="tempCustomCableTray"></param>
        /// <returns></returns>
        private Autodesk.Revit.DB.Electrical.CableTray GetCommonCableTray(IList<Autodesk.Revit.DB.Electrical.CableTray> tempCustomCableTray)
        {
            // Only a list of exactly two is examined. The tray whose curve holds their
            // IntersectionPoint is returned, the first tray checked first, or null otherwise. Both
            // wrappers are built before the count check, so fewer than two entries throws.
            Autodesk.Revit.DB.Electrical.CableTray cableTray = null;

            CableTrayExtend<CableTray> cableTray1 = new CableTrayExtend<CableTray>(tempCustomCableTray[0]);
            CableTrayExtend<CableTray> cableTray2 = new CableTrayExtend<CableTray>(tempCustomCableTray[1]);

            if (tempCustomCableTray.Count == 2)
            {
                XYZ pt = cableTray1.IntersectionPoint(cableTray2.CableTray);
                if (pt != null)
                {
                    if (cableTray1.IsPointOnCableTrayCurve(pt))
                    {
                        cableTray = cableTray1.CableTray;
                    }
                    else if (cableTray2.IsPointOnCableTrayCurve(pt))
                    {
                        cableTray = cableTray2.CableTray;
                    }
                }
            }

            return cableTray;
        }

        /// <summary>
        /// 判断桥架尺寸是否一致
        /// </summary>
        /// <param name="cableTray"></param>
        /// <param name="tempCableTray"></param>
        /// <returns></returns>
        private bool PipingIsCommonDefinition(CableTrayExtend<CableTray> cableTray, CableTrayExtend<CableTray> tempCableTray)
        {
            // Width and height of the start connectors must each agree within 0.0001 feet. End
            // connectors are not read.
            bool b = false;

            if (Math.Abs(tempCableTray.CustomConnectorStart.Connector.Width - cableTray.CustomConnectorStart.Connector.Width) < 0.0001 && Math.Abs(tempCableTray.CustomConnectorStart.Connector.Height - cableTray.CustomConnectorStart.Connector.Height) < 0.0001)
            {
                b = true;
            }
            else
            {
                b = false;
            }

            return b;
        }

        /// <summary>
        /// 对于桥架的垂直处理
        /// </summary>
        /// <param name="cableTray1"></param>
        /// <param name="cableTray2"></param>
        /// <param name="cableTray3"></param>
        /// <returns></returns>
        private IList<CableTrayExtend<CableTray>> JudgeCableTray(CableTrayExtend<CableTray> cableTray1, CableTrayExtend<CableTray> cableTray2, CableTrayExtend<CableTray> cableTray3)
        {
            // The first collinear pair found is merged when sizes agree and returned with the
            // third tray. When sizes differ, a tee is tried, any error from it is passed on, and
            // otherwise null is returned so the caller stops. tempCableTrays is filled before any merge and
            // holds the original three.
            IList<CableTrayExtend<CableTray>> cableTrayCts = new List<CableTrayExtend<CableTray>>();
            IList<CableTray> tempCableTrays = new List<CableTray>();
            tempCableTrays.Add(cableTray1.CableTray);
            tempCableTrays.Add(cableTray2.CableTray);
            tempCableTrays.Add(cableTray3.CableTray);

            if (cableTray1.IsPipingOnLine(cableTray2.CableTray))
            {
                if (PipingIsCommonDefinition(cableTray1, cableTray2))
                {
                    cableTray1.Combine(cableTray2.CableTray);
                    cableTrayCts.Add(cableTray1);
                    cableTrayCts.Add(cableTray3);
                }
                else
                {
                    try
                    {
                        NewTeeFitting(tempCableTrays);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                    cableTrayCts = null;
                }
            }
            else if (cableTray1.IsPipingOnLine(cableTray3.CableTray))
            {
                if (PipingIsCommonDefinition(cableTray1, cableTray3))
                {
                    cableTray1.Combine(cableTray3.CableTray);
                    cableTrayCts.Add(cableTray1);
                    cableTrayCts.Add(cableTray2);

                }
                else
                {
                    try
                    {
                        NewTeeFitting(tempCableTrays);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                    cableTrayCts = null;
                }
            }
            else if (cableTray2.IsPipingOnLine(cableTray3.CableTray))
            {
                if (PipingIsCommonDefinition(cableTray2, cableTray3))
                {
                    cableTray2.Combine(cableTray3.CableTray);
                    cableTrayCts.Add(cableTray1);
                    cableTrayCts.Add(cableTray2);
                }
                else
                {
                    try
                    {
                        NewTeeFitting(tempCableTrays);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                    cableTrayCts = null;
                }
            }
            else
            {
                // No collinear pair: the first intersecting pair is returned, or trays 1 and 2
                // when none intersect. The (2,3) pair comes back as tray 3 then tray 2.
                if (cableTray1.IsIntersection(cableTray2.CableTray))
                {
                    cableTrayCts.Add(cableTray1);
                    cableTrayCts.Add(cableTray2);
                }
                else if (cableTray1.IsIntersection(cableTray3.CableTray))
                {
                    cableTrayCts.Add(cableTray1);
                    cableTrayCts.Add(cableTray3);
                }
                else if (cableTray2.IsIntersection(cableTray3.CableTray))
                {
                    cableTrayCts.Add(cableTray3);
                    cableTrayCts.Add(cableTray2);
                }
                else
                {
                    cableTrayCts.Add(cableTray1);
                    cableTrayCts.Add(cableTray2);
                }
            }

            return cableTrayCts;
        }
        #endregion

        #region 桥架Y,Z,W
        /// <summary>
        /// 桥架的Y,Z,W连接图
        /// </summary>
        /// <param name="cableTrays"></param>
        /// <returns></returns>
        public bool NewYZWFitting(IList<CableTray> cableTrays)
        {
            // Joins two trays through a new link between the connectors from
            // GetAppropriateConnector, copied from the first tray, with an elbow at each end. If
            // either elbow fails, the link is deleted and the call returns false after rollback,
            // as do other exceptions.
            bool isSucceed = false;
            CableTray f1 = null;
            SubTransaction subTransaction = null;
            Document doc = null;
            try
            {
                if (cableTrays.Count < 2)
                {
                   throw new ArgumentNullException(nameof(cableTrays), $"{nameof(cableTrays)}不允许为空!");
                }
                doc =cableTrays[0].Document;
               CableTrayExtend<CableTray> cableTray1 = new CableTrayExtend<CableTray>(cableTrays[0]);
               CableTrayExtend<CableTray> cableTray2 = new CableTrayExtend<CableTray>(cableTrays[1]);

                subTransaction = new SubTransaction(doc);
                subTransaction.Start();

                // 连接两段桥架的接口
                CableTrayExtend<CableTray> tempCableTray1 = null;

                // Needs a pair of ports. f1 is a copy of the first tray stretched between their
                // origins, so it has that tray's type and size.
                IList<Connector> conns = cableTray1.GetAppropriateConnector(cableTray2.CableTray);
                if (conns != null && conns.Count > 1)
                {
                    f1 = NewCableTray(cableTray1.CableTray, conns[0].Origin, conns[1].Origin);
                    tempCableTray1 = new CableTrayExtend<CableTray>(f1);
                }
                else
                {
                    throw new Exception("两段布置接口为空，无法生成三通");
                }

                try
                {
                    IList<CableTray> lists = new List<CableTray>();
                    lists.Add(cableTray1.CableTray);
                    lists.Add(tempCableTray1.CableTray);
                    NewElbowFitting(lists);
                    lists.Clear();

                    lists.Add(cableTray2.CableTray);
                    lists.Add(tempCableTray1.CableTray);
                    NewElbowFitting(lists);
                }
                catch (Exception)
                {
                    // The link is deleted and the error passed on, so nothing is committed.
                    doc.Delete(f1.Id);
                    throw;
                }
                isSucceed = true;

                doc.Regenerate();
                subTransaction.Commit();

                return isSucceed;

            }
            catch (Exception)
            {
                isSucceed = false;
                return isSucceed;
            }
            finally
            {
                if (subTransaction != null)
                {
                   TransactionStatus transactionStatus = new TransactionStatus();
                    transactionStatus = subTransaction.GetStatus();
                    if (transactionStatus != TransactionStatus.Committed)
                    {
                        subTransaction.RollBack();
                    }
                }
            }
        }

        #endregion

        #region 方法库

        /// <summary>
        /// 生成同位置桥架
        /// </summary>
        /// <param name="sourceCableTray"></param>
        /// <param name="startXYZ"></param>
        /// <param name="endXYZ"></param>
        /// <returns></returns>
        public static Autodesk.Revit.DB.Electrical.CableTray NewCableTray(Autodesk.Revit.DB.Electrical.CableTray sourceCableTray,XYZ startXYZ, XYZ endXYZ)
        {
            // Returns null for any null argument. The source is copied in place with CopyElement
            // at zero offset. The last id in the returned collection is kept, and its location
            // curve is replaced by a bound line from startXYZ to endXYZ. The copy keeps the
            // source's type and parameters, so the new tray matches it in size.
            Autodesk.Revit.DB.Electrical.CableTray cableTray = null;

            if (sourceCableTray == null || startXYZ == null || endXYZ == null)
            {
                return null;
            }

           Document doc =sourceCableTray.Document;

           ICollection<ElementId> collectionId =ElementTransformUtils.CopyElement(doc, sourceCableTray.Id, new XYZ(0, 0, 0));
            foreach (ElementId item in collectionId)
            {
                cableTray = doc.GetElement(item) as Autodesk.Revit.DB.Electrical.CableTray;
            }
            // Regenerates after the copy so the new element is in the model before its curve is
            // replaced.
            doc.Regenerate();

            if (cableTray != null)
            {
               Line line = Line.CreateBound(startXYZ, endXYZ);
               LocationCurve lcm = cableTray.Location as LocationCurve;
                lcm.Curve = line;
            }
            doc.Regenerate();

            return cableTray;
        }


        /// <summary>
        /// 生成缩放连接件，桥架大小不一致以及管段宽度/直径和高度不相同会创建失败
        /// </summary>
        /// <param name="cableTrays"></param>
        /// <exception cref="ArgumentNullException"></exception>
        /// <seealso cref="Document.Create.NewTransitionFitting(Connector, Connector)"/>
        public FamilyInstance NewTransitionFitting(IList<CableTray> cableTrays)
        {
            // Builds Revit's transition between the ports GetAppropriateConnector picks for the
            // first two trays. Null comes back when fewer than two ports are found, either port is
            // null or connected, or anything throws, the count check included. No sub-transaction
            // is opened, so a caller's transaction holds the edit.
            FamilyInstance transitionFamilyInstance = null;
            try
            {
                if (cableTrays.Count < 2)
                {
                   throw new ArgumentNullException(nameof(cableTrays), $"{nameof(cableTrays)}不允许为空!");
                }
               Document doc =cableTrays[0].Document;

               CableTrayExtend<CableTray> cableTray = new CableTrayExtend<CableTray>(cableTrays[0]);
               IList<Connector> connectors = new List<Connector>();
                connectors = cableTray.GetAppropriateConnector(cableTrays[1]);

                if (connectors.Count > 1)
                {
                    if (connectors[0] != null && connectors[1] != null && !connectors[0].IsConnected && !connectors[1].IsConnected)
                    {
                        transitionFamilyInstance = doc.Create.NewTransitionFitting(connectors[0], connectors[1]);
                    }
                }
                // The regenerate runs even when no fitting was made, as long as nothing threw
                // before it.
                doc.Regenerate();

                return transitionFamilyInstance;
            }
            catch (Exception)
            {
                transitionFamilyInstance = null;
                return transitionFamilyInstance;
            }
        }

        /// <summary>
        /// 整理后的桥架
        /// </summary>
        private IList<Autodesk.Revit.DB.Electrical.CableTray> ArrangeTempCableTray(IList<Autodesk.Revit.DB.Electrical.CableTray> cableTrays)
        {
            // For three trays: if tray 1 runs with tray 2 (collinear or parallel), the order
            // becomes 3,1,2; if it runs with tray 3, 2,1,3; otherwise the list is returned as
            // given. For four trays, tray 1's collinear partner moves to slot 2, giving 1,3,2,4 or
            // 1,4,2,3. Lists not rebuilt are the caller's own list object. The first three entries
            // are read before the count is checked.
            IList<Autodesk.Revit.DB.Electrical.CableTray> tempCableTrays = new List<Autodesk.Revit.DB.Electrical.CableTray>();

            CableTrayExtend<CableTray> cableTray1 = new CableTrayExtend<CableTray>(cableTrays[0]);
            CableTrayExtend<CableTray> cableTray2 = new CableTrayExtend<CableTray>(cableTrays[1]);
            CableTrayExtend<CableTray> cableTray3 = new CableTrayExtend<CableTray>(cableTrays[2]);

            if (3 == cableTrays.Count)
            {
                if (cableTray1.IsCableTrayOnLine(cableTray2.CableTray) || cableTray1.IsParallel(cableTray2.CableTray))
                {
                    tempCableTrays.Add(cableTray3.CableTray);
                    tempCableTrays.Add(cableTray1.CableTray);
                    tempCableTrays.Add(cableTray2.CableTray);
                }
                else if (cableTray1.IsCableTrayOnLine(cableTray3.CableTray) || cableTray1.IsCableTrayOnLine(cableTray3.CableTray))
                {
                    tempCableTrays.Add(cableTray2.CableTray);
                    tempCableTrays.Add(cableTray1.CableTray);
                    tempCableTrays.Add(cableTray3.CableTray);
                }
                else
                {
                    tempCableTrays = cableTrays;
                }
            }
            else if (4 == cableTrays.Count)
            {
                CableTrayExtend<CableTray> cableTray4 = new CableTrayExtend<CableTray>(cableTrays[3]);

                if (cableTray1.IsCableTrayOnLine(cableTray2.CableTray))
                {
                    tempCableTrays = cableTrays;
                }
                else if (cableTray1.IsCableTrayOnLine(cableTray3.CableTray))
                {
                    tempCableTrays.Add(cableTray1.CableTray);
                    tempCableTrays.Add(cableTray3.CableTray);
                    tempCableTrays.Add(cableTray2.CableTray);
                    tempCableTrays.Add(cableTray4.CableTray);
                }
                else if (cableTray1.IsCableTrayOnLine(cableTray4.CableTray))
                {
                    tempCableTrays.Add(cableTray1.CableTray);
                    tempCableTrays.Add(cableTray4.CableTray);
                    tempCableTrays.Add(cableTray2.CableTray);
                    tempCableTrays.Add(cableTray3.CableTray);
                }
                else
                {
                    tempCableTrays = cableTrays;
                }

            }
            return tempCableTrays;
        }
        #endregion

        /// <summary>
        /// Shapes the family-based fittings can take. Undefined (-1) marks that no shape was
        /// chosen, which makes the tee path skip sizing and redrawing.
        /// </summary>
        public enum VerticalCableTrayFittingType
        {
            Undefined = -1,
            LeftDownSideElbow = 0,
            RightDownSideElbow = 1,
            LeftUpSideElbow = 2,
            RightUpSideElbow = 3,
            VerticalUpTee = 4,
            VerticalDownTee = 5,
            VerticalUpSideTee = 6,
            VerticalDownSideTee = 7,
            VerticalUpCornerTee = 8,
            VerticalDownCornerTee = 9,
            VerticalUpCornerCross = 10,
        }
    }
}
