/*
 * Connects side-mounted terminals and air terminal units to an existing duct in a Revit document.
 * ConnSideFaceTerminal builds a short temporary duct out of the terminal connector, aligns it with
 * the original duct and uses it to place a takeoff. It then deletes that duct and moves the
 * terminal onto the takeoff's open connector. DuctConnectAirTerminalTakeOff and
 * DuctConnectAirTerminalTee both intersect the terminal's connector line with the duct axis. When
 * the two lines meet, one branch duct is drawn; otherwise GetProjectPoint supplies a corner, and a
 * two-segment route joined by an elbow is built. Both work inside a SubTransaction that is rolled
 * back unless committed, so the caller must already hold an open Revit transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Electrical;
using System.Windows;
using System.Runtime.CompilerServices;
using JalleNia.CloudFamily.Utils.FamilyHelp;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.IFC;
using JalleNia.CloudFamily.RevitAPI2016;

namespace JalleNia.CloudFamily.Utils.ConnectHelp
{
    /// <summary>
    /// 风管连接族相关函数库
    /// </summary>
    public partial class DuctConnectHelp
    {
        #region 【跨系统之——侧排风机与风管连接方法】

        /// <summary>
        /// Returns a list holding only the takeoff fitting that now joins the terminal to hyDuct.
        /// The order matters: the stub must exist and be connected before it can be aligned and
        /// used for the takeoff, and it can only be deleted once the takeoff exists. connType is
        /// only checked for the value 33, and isNozzle is passed straight on to
        /// ConnSideTerminalDuct.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<Element> ConnSideFaceTerminal(FamilyInstance sideTerminal, PipeExtend<Duct> hyDuct, int connType, bool isNozzle = false)
        {
            IList<Element> elems = new List<Element>();
            var doc = hyDuct.Piping.Document;
            // 风机的连接件
            var currTerminalConnector = RevitToolsHelp.GetElementConnector(Domain.DomainHvac, sideTerminal);

            // 创建新风管
            // 根据风机位置和轴向来计算新风管的两个连接点位置
            XYZ xyz = currTerminalConnector.Origin;
            // End point is 50 mm along the connector's Z axis; dividing by 304.8 converts
            // millimetres to Revit's internal feet, so the stub is about 0.164 ft long.
            XYZ endPoint = currTerminalConnector.Origin + currTerminalConnector.CoordinateSystem.BasisZ * 50.0 / 304.8;

            // 根据风管类型不同使用不同的方法创建新风管
            // 因为风机的连接件可能是圆形或方形的，所以创建风管时要分情况
            Duct newDuct = null;
            // Round connectors get a stub built from hyDuct's system, type and level, with the
            // type swapped for a matching named DuctType when one exists; other shapes go through
            // RevitToolsHelp.NewDuct.
            if (currTerminalConnector.Shape == ConnectorProfileType.Round)
            {
                var systemtypeid = hyDuct.Piping.GetParameter(BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM).AsElementId();
                // Stays hyDuct's own type when no DuctType name matches in the loop below.
                var ducttypeid = hyDuct.Piping.GetParameter(BuiltInParameter.ELEM_TYPE_PARAM).AsElementId();
                var levelId = hyDuct.Piping.GetParameter(BuiltInParameter.RBS_START_LEVEL_PARAM).AsElementId();

                var collect = new FilteredElementCollector(doc);
                collect = collect.WherePasses(new ElementClassFilter(typeof(DuctType)));
                foreach (DuctType elem in collect)
                {
                    // The match runs on "FamilyName-Name", so the search text may span both parts;
                    // the first match wins, and names containing the tag text are skipped.
                    string famtypname = elem.FamilyName + "-" + elem.Name;

                    if (famtypname.Contains("跨系统新风-镀锌钢板圆形风管") && !famtypname.Contains("标记"))//此处更改新风管的族类型名字
                    {
                        ducttypeid = elem.Id;
                        break;
                    }

                }

                // 用这些参数创建新风管
                newDuct = Duct.Create(doc, systemtypeid, ducttypeid, levelId, xyz, endPoint);
            }
            else
            {
                // 这里通过LineBased方式创建风管
                newDuct = RevitToolsHelp.NewDuct(hyDuct.Piping, xyz, endPoint);
            }

            // Regenerate so the stub's connectors are current before RotateSideTerminal rotates it
            // and the terminal.
            doc.Regenerate();

            //检查风机(侧面风机或喷口)的朝向和风管的方向是否一致
            //如果不一致则旋转风机
            RotateSideTerminal(sideTerminal, hyDuct, newDuct, doc);

            // 连接风机和新风管
            ConnSideTerminalDuct(currTerminalConnector, newDuct, isNozzle);
            // Regenerate again so the connector positions read below reflect the rotation and the
            // new connection.
            doc.Regenerate();

            var newPipeExtend = new PipeExtend<Duct>(newDuct);

            //调整扩展风管的方向的至原风管方向
            RotateToSameNewDuct(hyDuct, newDuct);

            // 分开原本的风管
            var ducts = new List<Duct>();
            // ducts and cutPoints are paired by index for TakeOffFitting: hyDuct with its start
            // connector, and the stub with its start connector.
            ducts.Add(hyDuct.Piping);
            ducts.Add(newPipeExtend.Piping);
            var cutPoints = new List<XYZ>();
            cutPoints.Add(hyDuct.StartConnector.Origin);
            cutPoints.Add(newPipeExtend.StartConnector.Origin);

            // The fitting family is picked from the stub's profile: round stubs get the round
            // elbow symbol, and every other shape gets the rectangular one.
            string str = "矩形风管弯头";
            if (newPipeExtend.Shape == ConnectorProfileType.Round)
            {
                str = "圆形风管弯头";
            }

            var fitting = GetFittingSymbol(doc, str);

            FamilyInstance elem3 = null;
            //第一次连接使用小接头连接
            elem3 = TakeOffFitting(ducts, cutPoints, fitting);

            //四通单接头  风机套管风口加强
            if (connType == 33
                && (elem3.HandOrientation.Normalize().IsAlmostEqualTo(XYZ.BasisZ)
                || elem3.HandOrientation.Normalize().IsAlmostEqualTo(-XYZ.BasisZ))
                )
            {

                // Only when connType is 33 and the takeoff's hand points straight up or down:
                // rotate it by the angle between global X and the terminal's hand. The angle
                // becomes PI minus itself when the hand is more than 90 degrees from Z. Example: a
                // hand 30 degrees from X in the XY plane is exactly 90 degrees from Z, so 30 is
                // kept and passed to RotateElem in degrees.
                var rotateHelp = new RotateFamilyHelp();
                double angle = XYZ.BasisX.Normalize().AngleTo(sideTerminal.HandOrientation.Normalize());
                angle = sideTerminal.HandOrientation.Normalize().AngleTo(XYZ.BasisZ.Normalize()) > Math.PI / 2 ? Math.PI - angle : angle;
                rotateHelp.RotateElem(doc, elem3, angle * 180 / Math.PI);
            }

            // The stub was only scaffolding for placing the takeoff; deleting it leaves a takeoff
            // connector open, and GetElementUnConnector is used to fetch that connector.
            doc.Delete(newDuct.Id);
            var remainConn = RevitToolsHelp.GetElementUnConnector(elem3);
            //移动风机接口的坐标到风管接口
            var delatXYZ = remainConn.Origin.Subtract(currTerminalConnector.Origin);
            RotateFamilyHelp rotateHelp1 = new RotateFamilyHelp();
            rotateHelp1.MoveElem(delatXYZ, sideTerminal);//移动风机接口的坐标到风管接口(用风管等级去限定)
            remainConn.ConnectTo(currTerminalConnector);
            elem3.Symbol = fitting;
            elems.Add(elem3);

            return elems;
        }

        //新风管调整至原风管的方向
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RotateToSameNewDuct(PipeExtend<Duct> oldPipe, Duct newPipe)
        {
            // The original duct's axis is unbounded so a stub start lying beyond its ends still
            // projects onto it.
            var oldLine = new LineExtend(oldPipe.StartConnector.Origin, oldPipe.EndConnector.Origin);
            oldLine.MakeUnBound();
            PipeExtend<Duct> newPipeExtend = new PipeExtend<Duct>(newPipe);
            XYZ newStartPoint = newPipeExtend.StartConnector.Origin;
            // The direction runs from the end to the start; only the line it defines matters for
            // the projection below.
            XYZ newPipeDirection = newPipeExtend.StartConnector.Origin.Subtract(newPipeExtend.EndConnector.Origin).Normalize();

            //通过找出原风管上一个离新风管 的起点最近的点，之后在这个点加上一个新风管方向的单位向量 形成一个新的点  以这个新的点和新风管的风管起点进行映射 ，这样使得新风管和原风管在同一方向（原风管的方向） 
            XYZ p1 = oldLine.GetProject(newStartPoint);

            var newLine = new LineExtend(p1, p1.Add(newPipeDirection));
            newLine.MakeUnBound();
            // Projecting the stub start onto the line through p1 along the stub's direction
            // removes the stub-direction part of the offset. newMove is therefore the sideways
            // shift that brings the stub onto the original axis without turning it. Example:
            // original axis along X through the origin, stub along Y starting at (2,1,0.5): p1 is
            // (2,0,0), p3 is (2,1,0), and the move is (0,0,-0.5).
            XYZ p3 = newLine.GetProject(newStartPoint);

            XYZ newMove = p3.Subtract(newStartPoint);

            // Offsets under 0.0001 ft are treated as already aligned and nothing is moved.
            if (newMove == null || newMove.IsAlmostEqualTo(new XYZ(0, 0, 0), 0.0001))
            {
                return;
            }

            var terminalMove = new RotateFamilyHelp();
            terminalMove.MoveElement(newMove, newPipe);
        }

        //判断风机（侧排风机或喷口）之上的管道方向和风管的方向时候一致，如若不一致，则旋转风机
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RotateSideTerminal(FamilyInstance sideTerminal, PipeExtend<Duct> hyDuct, Duct newDuct, Document doc)
        {
            //终端风机或喷口的z方向
            if (sideTerminal.HandOrientation.Normalize().IsAlmostEqualTo(XYZ.BasisZ)
                || sideTerminal.HandOrientation.Normalize().IsAlmostEqualTo(-XYZ.BasisZ)
                )
            {

                // Only terminals whose hand direction is vertical, and whose duct has a straight
                // location line, are rotated; all others return unchanged.
                PipeExtend<Duct> hymepipe = hyDuct;
                if ((hymepipe.Piping.Location as LocationCurve) != null)
                {
                    if ((hymepipe.Piping.Location as LocationCurve).Curve as Line != null)
                    {

                        //获取风机之上的管道方向
                        XYZ hyLineDirection = (((hymepipe.Piping.Location as LocationCurve).Curve as Line).Direction);
                        //调整至风机之上的管道方向
                        var rotateHelp = new RotateFamilyHelp();
                        // Angle from the view's right direction to the duct, flipped to PI minus
                        // itself when the duct points more than 90 degrees from the view's up
                        // direction. Example: a duct 45 degrees below right is 135 degrees from
                        // up, so it gives 135 degrees; a duct along the view's left stays at 180.
                        double angle = doc.ActiveView.RightDirection.Normalize().AngleTo(hyLineDirection);
                        angle = hyLineDirection.AngleTo(doc.ActiveView.UpDirection) > Math.PI / 2 ? Math.PI - angle : angle;
                        // RotateElem takes degrees, hence the conversion.
                        rotateHelp.RotateElem(doc, sideTerminal, angle * 180 / Math.PI);


                        //调整风管靠近风机的方向
                        List<ElementId> moveTerminal = new List<ElementId> { newDuct.Id };

                        // Vertical axis through the terminal's insertion point; the stub turns
                        // around it by a quarter turn plus the terminal's angle, so it follows the
                        // terminal.
                        var locationCurveArray = Line.CreateBound(((sideTerminal.Location) as LocationPoint).Point, ((sideTerminal.Location) as LocationPoint).Point + XYZ.BasisZ);
                        if (locationCurveArray != null)
                        {
                            ElementTransformUtils.RotateElements(doc, moveTerminal, locationCurveArray, Math.PI / 2 + angle);
                        }

                        // Regenerate so the rotated stub is current for ConnSideTerminalDuct in
                        // the caller.
                        doc.Regenerate();
                    }
                }
            }

        }

        //判断两个连接件形状和规格是否一致
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CheckConnector(Connector connector1, Connector connector2)
        {
            // Returns true only when both connectors share a shape and match within 0.001 ft: the
            // same radius for round, or the same width and height for rectangular. Every other
            // shape returns false.
            bool isSame = false;

            double tolerance = 0.001;

            if (connector1.Shape != connector2.Shape)
                return false;

            switch (connector1.Shape)
            {
                //圆形
                case ConnectorProfileType.Round:
                    if (Math.Abs(connector1.Radius - connector2.Radius) < tolerance)
                    {
                        isSame = true;
                    }
                    break;
                //矩形
                case ConnectorProfileType.Rectangular:
                    if (Math.Abs(connector1.Width - connector2.Width) < tolerance
                        && Math.Abs(connector1.Height - connector2.Height) < tolerance)
                    {
                        isSame = true;
                    }
                    break;
                default:
                    isSame = false;
                    break;
            }

            return isSame;
        }

        #endregion


        #region 【风管室外空调机组与风管连接函数】
        /// <summary>
        /// 风管连接族（新风管，新风管接口，新风管接口衍生出来的连接件，风管接口的衍生连接件） 
        /// </summary>
        /// <param name="duct"></param>
        /// <param name="airTerminal"></param> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Duct DuctConnectAirTerminalTakeOff(Duct duct, FamilyInstance airTerminal, bool connectBatch, int terminalConnType)
        {
            // Returns the branch that ends on the original duct, or null when a step throws.
            // Exceptions are swallowed, and the sub-transaction is rolled back in finally. With
            // terminalConnType 0, the branch is drawn and connected to the terminal here; any
            // other value hands the work to ConnDuctTerminalTakeOff or ConnDuctTerminalElbow.
            Duct elemDuct = null;
            SubTransaction ts = null;
            try
            {
                var doc = duct.Document;
                var connector = GetValidConnector(airTerminal);
                ts = new SubTransaction(doc);
                ts.Start();

                //创建一条直线 通过空调机组和风管两根线计算出交点(交点就是风管需要断开的地方) 
                IList<XYZ> pts = new List<XYZ>();
                pts.Add(connector.Origin);
                // pts[0] and pts[1] define the terminal-side line that is intersected with the
                // duct axis below.
                pts.Add(GetOppositeConnectorPoint(connector));
                PipeExtend<Duct> line = new PipeExtend<Duct>(duct);


                //原来的程序只能在相交在风管内部  那么就是在风管的两点范围内部 会相交在一点  
                Curve curve1 = Line.CreateBound(pts[0], pts[1]);
                Curve curve2 = Line.CreateBound(line.StartConnector.Origin, line.EndConnector.Origin);
                // Both lines are unbounded so a meeting point outside either segment is still
                // returned.
                curve1.MakeUnbound();
                curve2.MakeUnbound();


                XYZ ret1 = GetPipeInteremnt(curve1, curve2);


                // When GetPipeInteremnt yields a point, a single branch from that point to the
                // terminal is enough. Otherwise the route bends at points produced by
                // GetProjectPoint.
                if (ret1 != null)
                {
                    Duct baseNewNewDuct = null;
                    //整个风管连接族  新风管（用在空调机组和原本的风管之间的风管）
                    if (terminalConnType == 0)
                    {
                        baseNewNewDuct = RevitToolsHelp.NewDuct(line.Piping, ret1, connector.Origin);
                        ConnSideTerminalDuct(connector, baseNewNewDuct, false);
                        doc.Regenerate();
                        var baseNewNewDuct_pe = new PipeExtend<Duct>(baseNewNewDuct);
                        //主要是修正扩展风管方向砸风管接口的垂直方向上 ，而不是刚好在风管接口方向上  ，即使角度接近90 °
                        if (!line.IsYAxis())
                        {
                            var angletoX = line.GetXAxisAngle();
                            baseNewNewDuct_pe.Rotate(Math.PI - angletoX);
                        }

                        var connectorNewNew = baseNewNewDuct_pe.GetCloseConnector(connector.Origin);
                        // A further quarter turn is applied when IsSameConnector reports a
                        // mismatch; ConnectTo runs only after that adjustment.
                        if (!IsSameConnector(connector, connectorNewNew))
                        {
                            baseNewNewDuct_pe.Rotate(Math.PI / 2);
                        }
                        connectorNewNew.ConnectTo(connector);
                        doc.Regenerate();
                    }
                    else//非逻辑连接点的扩展风管
                    {
                        baseNewNewDuct = ConnDuctTerminalTakeOff(doc, ret1, connector, line);
                    }
                    var baseNewNewDuctOriginal_pe = new PipeExtend<Duct>(baseNewNewDuct);

                    //扩展风管的另一端应该与原本风管相连接
                    doc.Create.NewTakeoffFitting(baseNewNewDuctOriginal_pe.GetAppropriateConnector(ret1), line.Piping);//line做主族  baseNewNewDuct负族  
                    elemDuct = baseNewNewDuctOriginal_pe.Piping;
                }
                else
                {
                    //多一个类型参数判断，   0     当点选的风管靠近 新连接的通风管道，将新建的通风管道靠近风机的一端 ；   1    当点选的风管靠近空调机组，将新建的通风管道靠近原本的通风管道的一端
                    int type = 1;
                    // type is overwritten by GetProjectPoint. With 1, the second segment ends in a
                    // takeoff on the original duct; with 0, it ends in an elbow to the original
                    // duct's own connector at points[0].
                    IList<XYZ> points = GetProjectPoint(pts[0], pts[1], line, ref type);
                    // Both the projection point and the corner are needed; with fewer points
                    // nothing is built, the sub-transaction still commits, and null is returned.
                    if (points != null && points.Count > 1)
                    {
                        Duct baseNewNewDuct2 = null;
                        Duct baseOldNewDuct3 = null;


                        //空调机组与风管主要通过两根风管连接而成，其余折叠方式主要是通过两个弯头
                        //同一中心线 ，新风管和原本的风管进行连接

                        //整个风管连接族  新风管（用在空调机组和原本的风管之间的风管）
                        if (terminalConnType == 0)
                        {
                            baseNewNewDuct2 = RevitToolsHelp.NewDuct(line.Piping, points[1], connector.Origin);
                            ConnSideTerminalDuct(connector, baseNewNewDuct2, false);
                            doc.Regenerate();
                            var baseNewNewDuct2_pe = new PipeExtend<Duct>(baseNewNewDuct2);
                            var connectorNewNew = baseNewNewDuct2_pe.GetCloseConnector(connector.Origin);
                            if (!IsSameConnector(connector, connectorNewNew))
                            {
                                baseNewNewDuct2_pe.Rotate(Math.PI / 2);
                            }
                            connectorNewNew.ConnectTo(connector);
                            doc.Regenerate();
                        }
                        else //非逻辑连接点的扩展风管
                        {
                            baseNewNewDuct2 = ConnDuctTerminalElbow(doc, points[1], connector, line);
                        }

                        // Second segment runs from points[0] on the original duct to the corner at
                        // points[1], where the elbow below joins it to the terminal branch.
                        baseOldNewDuct3 = RevitToolsHelp.NewDuct(line.Piping, points[0], points[1]);
                        ConnSideTerminalDuct(connector, baseOldNewDuct3, false);
                        doc.Regenerate();

                        var baseNewNewDuct2_pe2 = new PipeExtend<Duct>(baseNewNewDuct2);
                        var baseOldNewDuct3_pe = new PipeExtend<Duct>(baseOldNewDuct3);


                        //直接采取拐角方式，断开风管后，采用弯头连接
                        //扩展风管扭正         

                        if (!line.IsYAxis())//主要是修正扩展风管方向砸风管接口的垂直方向上 ，而不是刚好在风管接口方向上  ，即使角度接近90 °
                        {
                            var angletoX = line.GetXAxisAngle();
                            baseNewNewDuct2_pe2.Rotate(Math.PI - angletoX);
                        }

                        // Each duct's end at the shared corner points[1] is picked with
                        // GetAppropriateConnector.
                        doc.Create.NewElbowFitting(baseNewNewDuct2_pe2.GetAppropriateConnector(points[1]), baseOldNewDuct3_pe.GetAppropriateConnector(points[1]));

                        if (type == 1)
                        {
                            doc.Create.NewTakeoffFitting(baseOldNewDuct3_pe.GetAppropriateConnector(points[0]), line.Piping);
                        }
                        else
                        {
                            doc.Create.NewElbowFitting(baseOldNewDuct3_pe.GetAppropriateConnector(points[0]),
                                line.GetAppropriateConnector(points[0]));
                        }

                        elemDuct = baseOldNewDuct3_pe.Piping;
                    }
                }
                ts.Commit();
                doc.Regenerate();
                return elemDuct;

            }
            catch (Exception)
            {
                // A failure anywhere above gives null to the caller instead of an exception.
                elemDuct = null;
                return elemDuct;
            }
            finally
            {
                // Rollback runs whenever the sub-transaction did not reach Committed, including
                // after a caught exception.
                var ss = TransactionStatus.Uninitialized;
                ss = ts.GetStatus();

                if (TransactionStatus.Committed != ss)
                {
                    ts.RollBack();
                }
            }
        }

        //获取风管的延长线中的交点  （空调机组风管）
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IList<XYZ> GetProjectPoint(XYZ pt1, XYZ pt2, PipeExtend<Duct> exDuct, ref int type)
        {
            // points[0] is the projection of pt2 onto the duct's location curve. When the lines
            // meet, points[1] is where the terminal line crosses a line through points[0] that is
            // perpendicular to both the duct and the terminal line. type is 1 only if that
            // projection equals the projection onto the unbounded axis and lies more than 0.01 ft
            // from both end connectors; otherwise it is 0.
            IList<XYZ> points = new List<XYZ>();

            //风机风管影射
            IntersectionResult res = exDuct.GetLocationCurve().Project(pt2);

            //原有风管影射
            Curve curve = Line.CreateBound(exDuct.StartConnector.Origin, exDuct.EndConnector.Origin);
            curve.MakeUnbound();
            IntersectionResult res2 = curve.Project(pt2);
            points.Add(res.XYZPoint);

            //原有风管
            Line oldLine = curve as Line;

            Line newLine = Line.CreateBound(pt1, pt2);

            XYZ oldDir = oldLine.Direction;
            XYZ newDir = newLine.Direction;

            // Example: a duct along X from (0,0,0) to (10,0,0) and a terminal line from (5,3,2) to
            // (5,3,1). res is (5,0,0), tempDir is X cross -Z, which is +Y, and the lines meet at
            // (5,3,0). So points is [(5,0,0), (5,3,0)] and type becomes 1.
            var tempDir = oldDir.CrossProduct(newDir);

            var line3 = Line.CreateBound(res.XYZPoint, res.XYZPoint + tempDir);

            newLine.MakeUnbound();
            line3.MakeUnbound();
            IntersectionResultArray ira = new IntersectionResultArray();
            // ira is filled only when the unbounded lines meet. If they do not, points keeps one
            // entry, and both callers then skip building the route.
            SetComparisonResult scr = newLine.Intersect(line3, out ira);


            if (SetComparisonResult.Disjoint != scr && !ira.IsEmpty)
            {
                points.Add(ira[0].XYZPoint);
            }

            XYZ projectPoint = res.XYZPoint;

            //首先判断是否交点在两根管道的交点
            if (projectPoint.IsAlmostEqualTo(res2.XYZPoint))
            {
                if (!projectPoint.IsAlmostEqualTo(exDuct.StartConnector.Origin)
                    && !projectPoint.IsAlmostEqualTo(exDuct.EndConnector.Origin)
                    && !(projectPoint.DistanceTo(exDuct.StartConnector.Origin) < 0.01)
                    && !(projectPoint.DistanceTo(exDuct.EndConnector.Origin) < 0.01)
                    )

                {
                    type = 1;
                }
                else
                {
                    type = 0;
                }

            }
            else
            {
                type = 0;
            }

            return points;
        }

        //连接断开的风口点  与 中心的 分开风管  满足大部分怀形管道和通风管道
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool DuctConnectAirTerminalTee(Duct duct, FamilyInstance airTerminal)
        {

            // Returns true when the branch and tee were placed. Unlike the takeoff variant, this
            // one splits the original duct and rethrows failures after rolling back. A terminal
            // connector that is already connected aborts with an exception before anything is
            // built.
            bool isSuc = false;

            SubTransaction ts = null;
            try
            {
                var doc = duct.Document;
                var connector = GetValidConnector(airTerminal);
                ts = new SubTransaction(doc);

                ts.Start();
                //如果设备还没连网，防止重复处理
                if (connector != null && connector.IsConnected)
                {
                    throw new Exception("风口设备已经与管网链接");
                }

                //创建一条直线 通过空调机组和风管两根线计算出交点(交点就是风管需要断开的地方)
                IList<XYZ> pts = new List<XYZ>();
                pts.Add(connector.Origin);
                pts.Add(GetOppositeConnectorPoint(connector));
                PipeExtend<Duct> line = new PipeExtend<Duct>(duct);


                //原来的程序只能在相交在风管内部  那么就是在风管的两点范围内部 会相交在一点  
                Curve curve1 = Line.CreateBound(pts[0], pts[1]);
                Curve curve2 = Line.CreateBound(line.StartConnector.Origin, line.EndConnector.Origin);
                curve1.MakeUnbound();
                curve2.MakeUnbound();


                XYZ ret1 = GetPipeInteremnt(curve1, curve2);

                //创建一个新的风管 （横副管，与圆弧风管的形式不一样）
                if (ret1 != null)
                {
                    // The branch runs from the split point ret1 to the terminal connector and is
                    // connected, regenerated and then aligned with the connector.
                    Duct newelem1 = RevitToolsHelp.NewDuct(line.Piping, ret1, connector.Origin);
                    ConnSideTerminalDuct(connector, newelem1, false);
                    doc.Regenerate();
                    AlignDuctWithConnector(connector, newelem1);

                    var newPipeExtend = new PipeExtend<Duct>(newelem1);

                    // The duct is split at ret1, and the tee joins the end at ret1 taken from
                    // line, the one from elems[1], and the branch.
                    IList<Duct> elems = line.Separate(ret1);

                    doc.Regenerate();

                    //主管与横副管之间的连接关系
                    if (elems != null)
                    {
                        var mePipeExtend1 = new PipeExtend<Duct>(elems[1]);
                        doc.Create.NewTeeFitting(line.GetAppropriateConnector(ret1), mePipeExtend1.GetAppropriateConnector(ret1), newPipeExtend.GetAppropriateConnector(ret1));
                        isSuc = true;
                    }
                    else
                    {
                        isSuc = false;
                    }


                }
                else
                {
                    //多一个类型参数判断，当点选的风管靠近空调机组的连接通风管道，将新建的通风管道靠近空调机组的一端
                    //多一个类型参数判断，当点选的风管靠近原本的通风管道的连接通风管道，将新建的通风管道靠近原本风管的一端（大多都是下矩形的设备）

                    int type = 1;
                    IList<XYZ> points = GetProjectPoint(pts[0], pts[1], line, ref type);
                    // Only type 1 is handled here: a projection outside the duct, or at one of its
                    // ends, raises the exception below instead of falling back to an elbow.
                    if (type == 1 && points != null && points.Count > 1)
                    {
                        Duct newelem = RevitToolsHelp.NewDuct(line.Piping, points[1], connector.Origin);
                        ConnSideTerminalDuct(connector, newelem, false);
                        Duct oldNewElem = RevitToolsHelp.NewDuct(line.Piping, points[0], points[1]);
                        ConnSideTerminalDuct(connector, oldNewElem, false);
                        doc.Regenerate();
                        AlignDuctWithConnector(connector, newelem);

                        //通风管道切割的重定位   通过影射的平面找出新的切割点，使得切割个的点都是垂直干主管于设备的主管

                        var newNewPipeExtend = new PipeExtend<Duct>(newelem);
                        var oldNewPipeExtend = new PipeExtend<Duct>(oldNewElem);

                        //原来的平行关系
                        if (oldNewPipeExtend.IsXAxis() && oldNewPipeExtend.IsRect())
                        {
                            oldNewPipeExtend.Rotate90();
                        }
                        doc.Create.NewElbowFitting(newNewPipeExtend.GetAppropriateConnector(points[1]), oldNewPipeExtend.GetAppropriateConnector(points[1]));

                        // Here the split is at points[0], where the second segment meets the duct,
                        // rather than at the terminal line.
                        IList<Duct> elems = line.Separate(points[0]);
                        doc.Regenerate();
                        if (elems != null)
                        {
                            var mePipeExtend1 = new PipeExtend<Duct>(elems[1]);
                            doc.Create.NewTeeFitting(line.GetAppropriateConnector(points[0]), mePipeExtend1.GetAppropriateConnector(points[0]), oldNewPipeExtend.GetAppropriateConnector(points[0])
                                );
                            isSuc = true;
                        }
                        else
                        {
                            isSuc = false;
                        }

                    }
                    else
                    {
                        throw new Exception("需要添加的预留通风管道，被原本的空调机组与原来的通风管道中的连接件给堵住，请重新手动添加！");
                    }
                }
                ts.Commit();
                return isSuc;

            }
            catch (Exception e)
            {
                isSuc = false;
                // The failure is rethrown to the caller, and finally still rolls back the
                // uncommitted sub-transaction.
                throw e;
            }
            finally
            {
                var ss = ts.GetStatus();

                if (ts != null)
                {
                    if (TransactionStatus.Committed != ss)
                    {
                        ts.RollBack();
                    }
                }
                
            }
        }

        #endregion




    }
}
