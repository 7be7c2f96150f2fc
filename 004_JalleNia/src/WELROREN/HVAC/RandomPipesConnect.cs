/*
 * Joins two to four selected Revit pipes, or two to four ducts, by working out how their
 * centerlines lie to each other and then creating the matching fittings and short connecting
 * segments in the document. A caller fills listPipe or listDuct with IdentifyElements, validates
 * with Check, sets BaseElem when positions are to be adjusted, and then calls Execute.
 * JudgeRelationOfPipes and JudgeRelationOfDucts turn the geometry into a ConnTwoPipesRelation
 * value, and ConnTwoPipes, ConnDuctToDuct and ConnTwoDucts dispatch on it to the Conn* helpers
 * that create pipes, elbows, tees, crosses and transitions. The single-connector helpers build
 * temporary segments from a free connector toward a target pipe or duct and then hand the result
 * back to the same two-element dispatch. Failures are reported through strErrorHint, which
 * ConnMessage exposes. Every call that edits the model needs an open Revit transaction, and
 * nothing in this class starts one.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using JalleNia.CloudFamily.RevitAPI2016;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Utils.ConnectHelp;
using JalleNia.CloudFamily.Utils.FamilyHelp;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using System;
using System.Collections.Generic;
using System.Linq;
namespace WELROREN.HVAC
{
    /// <summary>
    /// All public entry points read the same instance fields: listPipe, listDuct and BaseElem
    /// describe the current selection, and strErrorHint holds the last message written by any
    /// helper. Execute clears strErrorHint only once, at its start, and each nested helper may
    /// overwrite it, so the message left after a call is the one written last. IdentifyElements has
    /// to run before Check and Execute, because both work only on the two lists.
    /// </summary>
    public class RandomPipesConnect
    {
        /// <summary>
        /// 当前操作文档
        /// </summary>
        private Document doc = null;
        /// <summary>
        /// 管道连接辅助类
        /// </summary>
        PipeConnectHelp pipeConnectHelp;
        /// <summary>
        /// 风管连接辅助类
        /// </summary>
        DuctConnectHelp ductConnectHelp;
        /// <summary>
        /// 错误提示信息
        /// </summary>
        private string strErrorHint;
        /// <summary>
        /// 返回错误提示信息
        /// </summary>
        public string ConnMessage { get { return strErrorHint; } }
        /// <summary>
        /// 选择的风管集合
        /// </summary>
        public List<Duct> listDuct;
        /// <summary>
        /// 选择的管道集合
        /// </summary>
        public List<Pipe> listPipe;
        /// <summary>
        /// 切图设备指定连接管道(风管)
        /// </summary>
        public FamilyInstance fiEquipment;
        /// <summary>
        /// 设置或获取基础构件
        /// </summary>
        public Element BaseElem { get; set; }

        /**
         * 方法名称:构造函数
         * 摘要:管道连接辅助类
         * @ param document：当前文档
         */
        public RandomPipesConnect(Document document)
        {
            // Both helper instances are created once here and reused by ConnDifferentPipe,
            // ConnCollineationPipe, ConnColliTeeDuct and other methods; ConnTwoPipes and the
            // relation judges create local helper instances of their own instead.
            pipeConnectHelp = new PipeConnectHelp();
            ductConnectHelp = new DuctConnectHelp();
            // The lists start empty, so calling Check before IdentifyElements fails with the 2~4
            // message, and Execute returns false without touching the document.
            listPipe = new List<Pipe>();
            listDuct = new List<Duct>();
            fiEquipment = null;
            doc = document;
        }

        /**
         * 方法名称:IdentifyElements
         * 摘要:辨识构件
         */
        public void IdentifyElements(IList<Element> listElem)
        {
            // New lists are allocated rather than cleared, so a list reference taken from the
            // public fields before this call keeps its old contents.
            listPipe = new List<Pipe>();
            listDuct = new List<Duct>();
            fiEquipment = null;
            // Selection order is preserved inside each list. For exactly two elements, the
            // relation judges treat the first entry as the initial element and the last as the
            // final one, so this order decides which element plays which role.
            foreach (Element elem in listElem)
            {
                // An element that is neither a Pipe nor a Duct is skipped without any message, so
                // a selection that includes fittings or equipment only lowers the counts that
                // Check validates.
                if (elem is Pipe)
                {
                    listPipe.Add(elem as Pipe);
                }
                if (elem is Duct)
                {
                    listDuct.Add(elem as Duct);
                }
            }
        }

        /**
         * 方法名称:Check
         * 摘要:检测
         */
        public bool Check()
        {
            // Mixing kinds is tested first, so it wins even when each count would be acceptable.
            // Examples: 2 ducts and 1 pipe give the mixed-kind message; 3 pipes pass; 1 pipe, 5
            // pipes or an empty selection all fall to the count message.
            if (listDuct.Count > 0 && listPipe.Count > 0)
            {
                strErrorHint = "无法直接连接风管与水管";
                return false;
            }
            else if ((listDuct.Count >= 2 && listDuct.Count <= 4 && listPipe.Count == 0) || (listDuct.Count == 0 && listPipe.Count >= 2 && listPipe.Count <= 4))
            {
                return true;
            }
            else
            {
                // This message also covers an empty selection, because 0 pipes and 0 ducts fail
                // both earlier tests.
                strErrorHint = "请选中2~4个构件";
                return false;
            }
        }

        /**
         * 方法名称:Execute
         * 摘要:执行连接
         * @ param beFirestConn:连接方式的参数：true表示先调整位置再连接，false表示直接连接
         */
        public bool Execute(bool beFirestConn)
        {
            // bl stays false when both lists are empty, so Execute reports failure without a
            // message in that case.
            bool bl = false;
            strErrorHint = "";
            // With the flag set, the non-base element is moved before the connection is attempted.
            // The Handle methods then depend on BaseElem being one of the selected elements of the
            // same kind.
            if (beFirestConn)
            {
                // Ducts are checked before pipes. Check rejects mixed selections, so at most one
                // of the two branches has work to do when Check has passed.
                if (listDuct.Count > 0)
                {
                    // HandleDucts may reorder listDuct, because JudgeRelationOfDucts rewrites the
                    // list it is given. ConnDuctToDuct then classifies the list a second time,
                    // after the move.
                    HandleDucts(listDuct);
                    bl = ConnDuctToDuct(listDuct);
                }
                else if (listPipe.Count > 0)
                {
                    HandlePipes(listPipe);
                    bl = ConnTwoPipes(listPipe);
                }
            }
            else
            {
                // Without the flag, nothing is moved, and the relation found for the selection as
                // it stands decides the fitting.
                if (listDuct.Count > 0)
                {
                    bl = ConnDuctToDuct(listDuct);
                }
                else if (listPipe.Count > 0)
                {
                    bl = ConnTwoPipes(listPipe);
                }
            }
            return bl;
        }

        /**
         * 方法名称:GetSlopeConn
         * 摘要:获取连接件沿其方向偏移后相对管线的位移向量
         * @ param conn：连接件
         * @ param lineExtend：管线的扩展类
         * @ return:返回位移向量
         */
        private XYZ GetSlopeConn(Connector conn, LineExtend lineExtend)
        {
            // The result is always a purely vertical vector. In every branch the two points
            // subtracted share X and Y and differ only in Z, so only the Z component can be
            // nonzero.
            XYZ vector = XYZ.Zero;
            XYZ startPoint = lineExtend.StartPoint;
            XYZ endPoint = lineExtend.EndPoint;
            // The offset is four times the connector's width or diameter. Example: a round
            // connector with radius 0.25 gives a diameter of 0.5, so the offset point lies 2.0
            // along the connector's outward direction.
            double offset = GetWidthOrHeight(conn) * 4;
            XYZ offsetPoint = conn.Origin.Add(conn.CoordinateSystem.BasisZ * offset);
            // MakeUnBound is called on the caller's LineExtend instance, so any change it makes to
            // that object remains after this method returns.
            lineExtend.MakeUnBound();

            // connLine is a bound line of length one along the connector direction. It serves only
            // the parallel and perpendicular tests below.
            Line connLine = Line.CreateBound(conn.Origin, conn.Origin.Add(conn.CoordinateSystem.BasisZ));
            LineExtend connLineExtend = new LineExtend(conn.Origin, conn.Origin.Add(conn.CoordinateSystem.BasisZ));
            connLineExtend.MakeUnBound();
            XYZ projectOrigin = null;
            // projectOrigin is used only in the perpendicular branch. projectOffset feeds the
            // other two branches.
            projectOrigin = lineExtend.GetProject(conn.Origin);
            XYZ projectOffset = lineExtend.GetProject(offsetPoint);
            // raisedPoint sits directly above or below projectOffset, at the offset point's
            // height, so the vector from projectOffset to it measures how far the offset point
            // lies above or below the pipe line.
            XYZ raisedPoint = new XYZ(projectOffset.X, projectOffset.Y, offsetPoint.Z);

            if (lineExtend.IsParallel(connLine, 0.0001))
            {
                vector = raisedPoint.Subtract(projectOffset);
            }
            else if (lineExtend.IsVertical(connLine))
            {
                // When the connector is perpendicular to the line, the vertical gap is measured at
                // the connector origin itself, not at the offset point.
                XYZ levelPoint = new XYZ(projectOrigin.X, projectOrigin.Y, conn.Origin.Z);
                vector = levelPoint.Subtract(projectOrigin);
            }
            else
            {
                vector = raisedPoint.Subtract(projectOffset);
            }

            return vector;
        }

        /**
         * 方法名称:ConnOneConnAndDifferentPipe
         * 摘要:处理单连接件与管道的连接
         * @ param oneConn:单连接件
         * @ param pipe:待连接的管道
         * @ return：信息
         */
        private bool ConnOneConnAndDifferentPipe(Connector oneConn, Pipe pipe)
        {
            // Nothing is created for a sloped target. The slope must stay within 0.0001 of zero
            // before any geometry is computed.
            bool blReturn = false;
            PipeExtend<Pipe> pipeExtend = new PipeExtend<Pipe>(pipe);
            if (Math.Abs(pipeExtend.Slope) > 0.0001)
            {
                blReturn = false;
                strErrorHint = "风管有坡度,无法直接连接";
                return blReturn;
            }
            // Only the direction of connLine matters here. It is compared against the target's
            // unbounded centerline to choose a routing strategy.
            Line connLine = Line.CreateBound(oneConn.Origin, oneConn.Origin.Add(oneConn.CoordinateSystem.BasisZ));
            LineExtend connLineExtend = new LineExtend(oneConn.Origin, oneConn.Origin.Add(oneConn.CoordinateSystem.BasisZ));
            connLineExtend.MakeUnBound();
            LineExtend pipeLine = pipeExtend.PipeLine;
            pipeLine.MakeUnBound();
            // Parallel and oblique connectors both go to ConnOneConnAndPipe. Only a connector
            // perpendicular to the pipe is routed by ConnPipeByVertical.
            if (pipeLine.IsParallel(connLine, 0.0001))
            {
                ConnOneConnAndPipe(oneConn, pipeExtend);
            }
            else if (pipeLine.IsVertical(connLine))
            {
                ConnPipeByVertical(oneConn, pipeExtend);
            }
            else
            {
                ConnOneConnAndPipe(oneConn, pipeExtend);
            }
            return blReturn;
        }

        /**
         * 方法名称:ConnOneConnAndPipe
         * 摘要:处理单连接件连接管道
         * @ param oneConn：单连接件
         * @ param pipeExtend：待连接管的扩展类
         * @ return：信息
         */
        private bool ConnOneConnAndPipe(Connector oneConn, PipeExtend<Pipe> pipeExtend)
        {
            // The perpendicular distance d from the connector origin to the pipe's unbounded
            // centerline picks one of three bands: d below the 2 mm constant means the connector
            // already sits on the line; d at least four times the sum of both radii leaves room to
            // route new pipe; anything in between is refused as too close.
            bool blReturn = false;
            LineExtend lineExtend = pipeExtend.PipeLine;
            lineExtend.MakeUnBound();
            XYZ pLine = lineExtend.GetProject(oneConn.Origin);
            // Example: connector radius 0.1 and target radius 0.1 give a routing threshold of (0.1
            // + 0.1) × 4 = 0.8. A distance of 0.5 then lands in the too-close band.
            double doubleRadius = (oneConn.Radius + pipeExtend.StartConnector.Connector.Radius) * 4;
            double doubleDistance = pLine.DistanceTo(oneConn.Origin);
            // 距离小于两毫米时重连
            if (doubleDistance < 0.0065616797900262466)
            {
                // With sameDirection false, the target end whose direction does not match
                // oneConn's is taken. This is the decision GetClostConnector makes from the
                // target's start connector alone.
                Connector closeConn = GetClostConnector(oneConn, pipeExtend, false);
                // An occupied target end cannot take another connection, so the method stops here
                // rather than create anything.
                if (closeConn.IsConnected)
                {
                    blReturn = false;
                    strErrorHint = "当前无可连接件可连接";
                    return blReturn;
                }
                // Radii that agree within 0.001 are joined directly. Otherwise a short stub is
                // created at the connector's size, and a transition fitting bridges the stub and
                // the target end.
                if (Math.Abs(oneConn.Radius - closeConn.Radius) < 0.001)
                {
                    oneConn.ConnectTo(closeConn);
                }
                else
                {
                    // 500d / 304.8 converts 500 mm into Revit's internal feet, so the stub is 500
                    // mm long and runs along the connector's outward direction.
                    XYZ EndLocation = oneConn.Origin.Add(oneConn.CoordinateSystem.BasisZ * 500d / 304.8);
                    // With doorTwo true, NewMoveTemporaryPipe also connects the stub to oneConn,
                    // so the transition below only has to join the stub's other end.
                    Pipe pipeNew = NewMoveTemporaryPipe(oneConn, EndLocation, pipeExtend.Piping, true);
                    PipeExtend<Pipe> pipeExtendNew = new PipeExtend<Pipe>(pipeNew);
                    Connector connectorNew = GetClostConnector(closeConn, pipeExtendNew, false);
                    // A null return is treated as failure and reported through strErrorHint. When
                    // it is not null, the method reports success.
                    Autodesk.Revit.DB.FamilyInstance famInstTransition = doc.Create.NewTransitionFitting(connectorNew, closeConn);
                    if (famInstTransition == null)
                    {
                        blReturn = false;
                        strErrorHint = "创建过渡件失败";
                    }
                    else
                    {
                        blReturn = true;
                    }
                }
            }
            else if (doubleDistance >= doubleRadius)
            {
                // Far band: a 500 mm stub leaves the connector, a new pipe runs from the stub's
                // far end toward the target, and ConnTwoPipes finally joins that pipe to the
                // target.
                XYZ EndLocation = oneConn.Origin.Add(oneConn.CoordinateSystem.BasisZ * 500d / 304.8);
                Pipe pipeNew = NewMoveTemporaryPipe(oneConn, EndLocation, pipeExtend.Piping, true);
                PipeExtend<Pipe> pipeExtendNew = new PipeExtend<Pipe>(pipeNew);
                // With sameDirection true, the stub end whose outward direction matches oneConn's
                // is chosen, which is the far end of a stub that leaves the connector along its
                // direction.
                Connector connectorNew = GetClostConnector(oneConn, pipeExtendNew, true);
                XYZ NewPLine = lineExtend.GetProject(connectorNew.Origin);
                XYZ pNew = lineExtend.GetProject(EndLocation);
                // distanceNew keeps the stub end's height but takes X and Y from the target line's
                // projection of the stub end, so the new pipe stays at the stub's elevation.
                XYZ distanceNew = new XYZ(pNew.X, pNew.Y, EndLocation.Z);
                XYZ distanceVector = distanceNew.Subtract(connectorNew.Origin).Normalize();
                Pipe newClosePipe = null;
                // The new pipe takes its type from the target pipe and runs from the stub's far
                // end to distanceNew.
                newClosePipe = RevitToolsHelp.NewPipe(pipeExtend.Piping, connectorNew.Origin, distanceNew);
                PipeExtend<Pipe> newClosePipeExtend = new PipeExtend<Pipe>(newClosePipe);
                // The angle between the connectors that face the meeting point of the stub and the
                // new pipe decides how those two are joined.
                XYZ intersectionPoint = pipeExtendNew.IntersectionPoint(false, newClosePipeExtend.Piping);
                Connector connector = pipeExtendNew.GetAppropriateConnector(intersectionPoint);
                Connector connectorNewPipe = newClosePipeExtend.GetAppropriateConnector(intersectionPoint);
                XYZ conn_ = connector.CoordinateSystem.BasisZ;
                XYZ conn_1 = connectorNewPipe.CoordinateSystem.BasisZ;
                // GetTwoVectorAngle's result is converted from radians to degrees here, so the
                // comparison below is against 90 degrees.
                double angle = RevitToolsHelp.GetTwoVectorAngle(conn_, conn_1, conn_.CrossProduct(conn_1).Normalize()) * 180 / Math.PI;
                // Below 90 degrees, the new pipe is resized to the stub's diameter, and
                // ConnPipePlanHaveAngle inserts a short link with two elbows. Otherwise the pipe
                // is rebuilt with an elbow at the stub end.
                if (angle < 90)
                {
                    Autodesk.Revit.DB.Parameter parameter = newClosePipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
                    parameter.Set(connectorNew.Radius * 2);
                    // Regenerating applies the new diameter before ConnPipePlanHaveAngle reads
                    // connector positions and sizes.
                    doc.Regenerate();
                    blReturn = ConnPipePlanHaveAngle(newClosePipeExtend, pipeExtendNew);
                }
                else
                {
                    // The first pipe is deleted and the document regenerated before the
                    // replacement is created, so the replacement does not meet a pipe already
                    // lying at the same spot.
                    doc.Delete(newClosePipe.Id);
                    doc.Regenerate();
                    // NewNormalTemporaryPipe sizes the replacement from connectorNew's radius and
                    // places an elbow between it and the stub end.
                    newClosePipe = NewNormalTemporaryPipe(connectorNew, distanceNew, pipeExtend.Piping, oneConn.Radius * 2);
                }
                // In both branches the last step classifies newClosePipe against the target, so
                // the final fitting depends on how the two end up lying: tee, elbow and so on.
                List<Pipe> listConnPipe = new List<Pipe>() { newClosePipe, pipeExtend.Piping };
                ConnTwoPipes(listConnPipe);
            }
            else
            {
                blReturn = false;
                strErrorHint = "两根管线距离太近！";
            }
            return blReturn;
        }

        /**
         * 方法名称:ConnOneConnAndDuct
         * 摘要：处理单连接件连接风管
         * @ param oneConn：单连接件
         * @ param ductExtend：待连接风管的扩展类
         * @ return：信息
         */
        private bool ConnOneConnAndDuct(Connector oneConn, PipeExtend<Duct> ductExtend)
        {
            // The structure matches ConnOneConnAndPipe. The distance bands use connector width or
            // diameter instead of radius, and the size comparison looks at shape as well as size.
            bool blReturn = false;
            LineExtend lineExtend = ductExtend.PipeLine;
            lineExtend.MakeUnBound();
            XYZ pLine = lineExtend.GetProject(oneConn.Origin);
            double doubleRadius = 0;
            // Example: a 0.5-wide connector and a 0.5-wide target give (0.5 + 0.5) × 2 = 2.0 as
            // the routing threshold. An unrecognized shape name counts as 0 in this sum.
            doubleRadius = (GetWidthOrHeight(oneConn) + GetWidthOrHeight(ductExtend.StartConnector.Connector)) * 2;
            double doubleDistance = pLine.DistanceTo(oneConn.Origin);
            // 距离小于两毫米时重连
            if (doubleDistance < 0.0065616797900262466)
            {
                // This is the target end facing away from oneConn's direction. An occupied end
                // stops the method.
                Connector closeConn = GetClostConnector(oneConn, ductExtend, false);
                if (closeConn.IsConnected)
                {
                    blReturn = false;
                    strErrorHint = "当前无可连接件可连接";
                    return blReturn;
                }
                // Shape and size are compared against the target's start connector, whichever end
                // closeConn turned out to be.
                if (JudgeConnSizeAndShape(oneConn, ductExtend.StartConnector.Connector))
                {
                    oneConn.ConnectTo(closeConn);
                }
                else
                {
                    // The stub is 500 mm long, converted to feet, and carries the connector's size
                    // through SetDuctParameter.
                    XYZ endLocation = oneConn.Origin.Add(oneConn.CoordinateSystem.BasisZ * 500d / 304.8);
                    Duct ductNew = NewMoveTemporaryDuct(oneConn, endLocation, ductExtend.Piping, true);
                    PipeExtend<Duct> ductExtendNew = new PipeExtend<Duct>(ductNew);
                    // The stub end chosen here is the one whose direction does not match
                    // closeConn's. The transition fitting is then created between that end and
                    // closeConn.
                    Connector connectorNew = GetClostConnector(closeConn, ductExtendNew, false);
                    FamilyInstance famInstTransition = doc.Create.NewTransitionFitting(connectorNew, closeConn);
                    if (famInstTransition == null)
                    {
                        blReturn = false;
                        strErrorHint = "创建过渡件失败";
                    }
                    else
                    {
                        blReturn = true;
                    }
                }
            }
            else if (doubleDistance >= doubleRadius)
            {
                // In the far band the stub length equals doubleRadius rather than a fixed 500 mm.
                // Example: with the 2.0 threshold above, the stub reaches 2.0 from the connector.
                XYZ endLocation = oneConn.Origin.Add(oneConn.CoordinateSystem.BasisZ * doubleRadius);
                // doorTwo true connects the stub to oneConn at once, so the later elbow and tee
                // only deal with the stub's far end.
                Duct ductNew = NewMoveTemporaryDuct(oneConn, endLocation, ductExtend.Piping, true);
                PipeExtend<Duct> ductExtendNew = new PipeExtend<Duct>(ductNew);
                XYZ projectPoint = lineExtend.GetProject(endLocation);

                // sameDirection true picks the stub end whose direction matches oneConn's, which
                // is the free end of the stub.
                Connector connectorNew = GetClostConnector(oneConn, ductExtendNew, true);
                // levelPoint keeps the stub end's height and takes X and Y from the target line's
                // projection of the stub end, so the next duct runs toward the target at the
                // stub's elevation.
                XYZ levelPoint = new XYZ(projectPoint.X, projectPoint.Y, connectorNew.Origin.Z);
                // doorTwo true on this call also places an elbow between the stub's free end and
                // the new duct.
                Duct ductNewClose = NewMoveNormalTemporaryDuct(connectorNew, levelPoint, ductExtend.Piping, true);

                // The two moves cancel out, so the duct ends where it started. Revit still
                // processes both moves on it before the regeneration that follows.
                ElementTransformUtils.MoveElement(doc, ductNewClose.Id, new XYZ(0.00001, 0.00001, 0.00001));
                ElementTransformUtils.MoveElement(doc, ductNewClose.Id, -1 * new XYZ(0.00001, 0.00001, 0.00001));
                doc.Regenerate();
                // bl true selects the tee style used when the relation between the target and the
                // new duct turns out to be a tee.
                ConnTwoDucts(new List<Duct>() { ductExtend.Piping, ductNewClose }, true);
            }
            else
            {
                blReturn = false;
                strErrorHint = "两根管线距离太近！";
            }
            return blReturn;
        }

        /**
         * 方法名称:GetWidthOrHeight
         * 摘要:获取风管连接件的宽或直径
         * @ param conn:连接件
         * @ return:返回宽或直径
         */
        private double GetWidthOrHeight(Connector conn)
        {
            // An unrecognized shape name returns 0. Any threshold or offset built from this value
            // then shrinks, for example GetSlopeConn's offset.
            double widthOrDiameter = 0;
            string strNameforSharpName = RevitToolsHelp.GetConnectorSharpName(conn);
            // Only the round name uses the radius. Example: radius 0.25 returns 0.5. The
            // rectangular name and the third name both return Width.
            switch (strNameforSharpName)
            {
                case "圆形风管（侧边）":
                    widthOrDiameter = conn.Radius * 2;
                    break;
                case "矩形风管（侧边）":
                case "环形风管（侧边）":
                    widthOrDiameter = conn.Width;
                    break;
            }
            return widthOrDiameter;
        }

        /**
         * 方法名称:JudgeConnSizeAndShape
         * 摘要:判断两个风管连接件的形状和尺寸是否一致
         * @ param conn1:连接件1
         * @ param conn2:连接件2
         * @ return:形状和尺寸是否一致
         */
        private bool JudgeConnSizeAndShape(Connector conn1, Connector conn2)
        {
            // Both shape and size must agree. Sizes are compared within 0.001, the same tolerance
            // the pipe branch uses for radii.
            bool blSame = false;
            if (conn1.Shape == conn2.Shape)
            {
                // The shape name comes from conn1 alone. This is enough because the Shape values
                // were already found equal.
                string sharpName = RevitToolsHelp.GetConnectorSharpName(conn1);
                switch (sharpName)
                {
                    case "圆形风管（侧边）":
                        if (Math.Abs(conn1.Radius - conn2.Radius) < 0.001)
                        {
                            blSame = true;
                        }
                        break;
                    case "矩形风管（侧边）":
                    case "环形风管（侧边）":
                        if (Math.Abs(conn1.Width - conn2.Width) < 0.001 && Math.Abs(conn1.Height - conn2.Height) < 0.001)
                        {
                            blSame = true;
                        }
                        break;
                }
            }
            else
            {
                blSame = false;
            }
            return blSame;
        }

        /**
         * 方法名称:ConnPipeByVertical
         * 摘要:处理单连接件指向管道方向连接管道
         * @ param oneConn：单连接件
         * @ param pipeExtend：待连接管的扩展类
         * @ return：信息
         */
        private bool ConnPipeByVertical(Connector oneConn, PipeExtend<Pipe> pipeExtend)
        {
            // The connector points across the pipe. The method finds where the connector's own
            // line passes the pipe, then routes straight in or with a dog-leg.
            bool blReturn = false;
            LineExtend lineExtend = pipeExtend.PipeLine;
            lineExtend.MakeUnBound();
            // pLine is the foot of the perpendicular from the connector origin to the pipe's
            // unbounded centerline.
            XYZ pLine = lineExtend.GetProject(oneConn.Origin);

            // The cross product is perpendicular to both the pipe and the connector direction. The
            // line through pLine along it is the set of points the connector could reach sideways
            // without leaving the pipe's cross-section plane.
            XYZ crossVector = lineExtend.LineVector.CrossProduct(oneConn.CoordinateSystem.BasisZ);
            LineExtend crossLine = new LineExtend(pLine, pLine.Add(crossVector));
            crossLine.MakeUnBound();
            // crossPoint is the projection of the connector origin onto that line. When the
            // connector points straight at the pipe, crossPoint coincides with pLine.
            XYZ crossPoint = crossLine.GetProject(oneConn.Origin);
            XYZ direction = crossPoint.Subtract(oneConn.Origin).Normalize();

            // The connector must point toward crossPoint, and crossPoint must be at least 1.5
            // radii away. Example: radius 0.1 and crossPoint 0.12 away fail, because 0.12 < 0.15.
            if (!direction.IsAlmostEqualTo(oneConn.CoordinateSystem.BasisZ, 0.001) || crossPoint.DistanceTo(oneConn.Origin) < oneConn.Radius * 1.5)
            {
                blReturn = false;
                strErrorHint = "管道已实现向垂直方向的最小连接";
                return blReturn;
            }

            // As in ConnOneConnAndPipe, four times the sum of both radii separates "too close"
            // from "room to route". The distance measured here is from crossPoint to pLine.
            double doubleRadius = (oneConn.Radius + pipeExtend.StartConnector.Connector.Radius) * 4;
            // doubleDistance measures how far the connector's line misses the pipe centerline.
            // Zero means it aims straight at it.
            double doubleDistance = crossPoint.DistanceTo(pLine);
            // 距离小于两毫米时重连
            if (doubleDistance < 0.0065616797900262466)
            {
                // The connector aims at the centerline within 2 mm, so one straight pipe to
                // crossPoint suffices, and ConnTwoPipes decides the fitting with the target.
                Pipe pipeNew = NewMoveTemporaryPipe(oneConn, crossPoint, pipeExtend.Piping);
                List<Pipe> listConnPipe = new List<Pipe> { pipeNew, pipeExtend.Piping };
                ConnTwoPipes(listConnPipe);
            }
            else if (doubleDistance >= doubleRadius)
            {
                // The connector misses the centerline by enough to route, so a pipe first runs out
                // to crossPoint, then a second pipe turns toward pLine with an elbow.
                Pipe pipeNew = NewMoveTemporaryPipe(oneConn, crossPoint, pipeExtend.Piping);
                PipeExtend<Pipe> pipeExtendNew = new PipeExtend<Pipe>(pipeNew);
                Connector connectorNew = GetClostConnector(oneConn, pipeExtendNew);
                // The turning pipe ends at pLine, on the target centerline, which lets
                // ConnTwoPipes classify it as meeting the target.
                Pipe pipeNormal = NewNormalTemporaryPipe(connectorNew, pLine, pipeExtend.Piping, oneConn.Radius * 2);
                List<Pipe> listConnPipe = new List<Pipe> { pipeNormal, pipeExtend.Piping };
                ConnTwoPipes(listConnPipe);
            }
            else
            {
                strErrorHint = "两根管线距离太近！";
                blReturn = false;
            }
            return blReturn;
        }

        /**
         * 方法名称:ConnDuctByVertical
         * 摘要:处理单连接件指向风管方向连接风管
         * @ param oneConn:单连接件
         * @ param ductExtend:待连接风管的扩展类
         * @ return:信息
         */
        private bool ConnDuctByVertical(Connector oneConn, PipeExtend<Duct> ductExtend)
        {
            // Two routings are handled. A vertical connector gets a riser, optionally a level leg
            // and a drop. A horizontal connector gets a straight duct or a level leg plus a riser.
            bool blReturn = false;
            LineExtend lineExtend = ductExtend.PipeLine;
            lineExtend.MakeUnBound();
            // pLine is the foot of the perpendicular from the connector origin to the duct's
            // unbounded centerline. The later branches build their points from it.
            XYZ pLine = lineExtend.GetProject(oneConn.Origin);

            // As in ConnPipeByVertical, crossPoint is the connector origin projected onto a line
            // through pLine that is perpendicular to both the duct and the connector.
            XYZ crossVector = lineExtend.LineVector.CrossProduct(oneConn.CoordinateSystem.BasisZ);
            LineExtend crossLine = new LineExtend(pLine, pLine.Add(crossVector));
            crossLine.MakeUnBound();
            XYZ crossPoint = crossLine.GetProject(oneConn.Origin);
            XYZ direction = crossPoint.Subtract(oneConn.Origin).Normalize();

            XYZ riserEnd = new XYZ();

            // 连接件方向为竖直方向
            if (RevitVersionExtension.IsParallelTo(oneConn.CoordinateSystem.BasisZ, XYZ.BasisZ))
            {
                // Same threshold formula as ConnOneConnAndDuct. Example: two 0.5-wide connectors
                // give 2.0.
                double doubleRadius = (GetWidthOrHeight(oneConn) + GetWidthOrHeight(ductExtend.StartConnector.Connector)) * 2;

                // A connector below the duct gets a riser up to the duct's height. Otherwise the
                // riser extends doubleRadius along the connector direction. Example: a connector
                // at Z 8 under a duct at Z 10 rises to Z 10. A connector at Z 12 pointing up with
                // threshold 4 rises to Z 16.
                if (oneConn.Origin.Z < lineExtend.EndPoint.Z)
                {
                    riserEnd = new XYZ(oneConn.Origin.X, oneConn.Origin.Y, lineExtend.EndPoint.Z);
                }
                else
                {
                    riserEnd = oneConn.Origin.Add(oneConn.CoordinateSystem.BasisZ * doubleRadius);
                }
                // The riser takes its size from the connector and its type from the target duct.
                // It is joined to oneConn just below, using the riser end whose direction differs
                // from the connector's.
                Duct riserDuct = NewTemporaryDuct(oneConn, oneConn.Origin, riserEnd, ductExtend.Piping);
                PipeExtend<Duct> riserExtend = new PipeExtend<Duct>(riserDuct);
                doc.Regenerate();
                // The regeneration just before this call makes the riser's connector positions
                // current before an end is picked.
                Connector riserConn = GetClostConnector(oneConn, riserExtend, false);
                a_ConnectTo(oneConn, riserConn);
                XYZ projectRiserEnd = lineExtend.GetProject(riserEnd);

                // The level leg starts at the riser's top or bottom. It ends above the duct
                // centerline, at the duct's height when the connector was below, or at the riser's
                // height when it was above.
                XYZ levelStart = riserEnd;
                XYZ levelEnd = new XYZ();
                // 分情况 判断连接件位于风管之下以及之上的情况
                if (oneConn.Origin.Z < lineExtend.EndPoint.Z)
                {
                    levelEnd = new XYZ(projectRiserEnd.X, projectRiserEnd.Y, lineExtend.EndPoint.Z);
                }
                else
                {
                    levelEnd = new XYZ(projectRiserEnd.X, projectRiserEnd.Y, riserEnd.Z);
                }
                // 立管末端已落在风管中心线上
                if (levelStart.IsAlmostEqualTo(levelEnd, 0.001))
                {
                    ConnTwoDucts(new List<Duct> { riserDuct, ductExtend.Piping }, false);
                    return true;
                }

                // crossPoint to pLine is the sideways miss of the connector line, the same measure
                // ConnPipeByVertical uses.
                double doubleDistance = crossPoint.DistanceTo(pLine);
                // 距离小于两毫米时重连
                if (doubleDistance < 0.0065616797900262466)
                {
                    // Near case: only the level duct is created and connected to the target as a
                    // tee. No elbow to the riser is made in this branch.
                    Duct levelDuct = NewTemporaryDuct(oneConn, levelStart, levelEnd, ductExtend.Piping);
                    ConnTwoDucts(new List<Duct> { levelDuct, ductExtend.Piping }, true);
                }
                else if (doubleDistance >= doubleRadius)
                {
                    // Far case: the level leg is joined to the riser with an elbow first, then
                    // taken to the target either directly or through an extra drop.
                    Duct levelDuct = NewTemporaryDuct(oneConn, levelStart, levelEnd, ductExtend.Piping);
                    PipeExtend<Duct> levelExtend = new PipeExtend<Duct>(levelDuct);
                    blReturn = ConnVerticalElbowDuct(levelExtend, riserExtend);

                    // From below, the level leg already lies at the duct's height, so it meets the
                    // target in the horizontal plane.
                    if (oneConn.Origin.Z < lineExtend.EndPoint.Z)
                    {
                        ConnTwoDucts(new List<Duct> { ductExtend.Piping, levelDuct }, true);
                    }
                    else
                    {
                        // From above, the level leg runs at the riser's height, so a vertical drop
                        // from levelEnd to the duct's Z closes the gap. It gets an elbow to the
                        // level leg and a tee-style connection to the target.
                        XYZ downStart = levelEnd;
                        XYZ downEnd = new XYZ(levelEnd.X, levelEnd.Y, lineExtend.EndPoint.Z);
                        Duct downDuct = NewTemporaryDuct(oneConn, downStart, downEnd, ductExtend.Piping);
                        PipeExtend<Duct> downExtend = new PipeExtend<Duct>(downDuct);

                        blReturn = ConnVerticalElbowDuct(levelExtend, downExtend);

                        ConnTwoDucts(new List<Duct> { downDuct, ductExtend.Piping }, false);
                    }
                }
                else
                {
                    strErrorHint = "两根管线距离太近！";
                    blReturn = false;
                }
            }
            // 连接件方向为水平方向
            else
            {
                // Horizontal connector: levelOrigin is the connector origin moved to the duct's
                // elevation, and toConnDirection is the plan direction from the duct centerline
                // toward the connector.
                XYZ connDirection = oneConn.CoordinateSystem.BasisZ;
                XYZ levelOrigin = new XYZ(oneConn.Origin.X, oneConn.Origin.Y, pLine.Z);
                XYZ toConnDirection = (levelOrigin - pLine).Normalize();
                // A connector whose direction equals that vector points away from the duct. This
                // case is rejected with the message shown.
                if (toConnDirection.IsAlmostEqualTo(connDirection, 0.001))
                {
                    strErrorHint = "两根管线距离太近！";
                    blReturn = false;
                }
                else if (toConnDirection.IsAlmostEqualTo(-connDirection, 0.001))
                {
                    // The connector points at the duct. If its height matches the duct's within
                    // 0.001, a single straight duct to pLine is enough. Otherwise a level leg at
                    // the connector's height is followed by a riser down or up to pLine.
                    if (Math.Abs(oneConn.Origin.Z - lineExtend.EndPoint.Z) < 0.001)
                    {
                        // The straight duct ends on the duct centerline at pLine. ConnTwoDucts
                        // then joins it to the target as a tee.
                        XYZ endPoint = pLine;
                        Duct newDuct = NewTemporaryDuct(oneConn, oneConn.Origin, endPoint, ductExtend.Piping);
                        PipeExtend<Duct> newDuctExtend = new PipeExtend<Duct>(newDuct);
                        Connector newConn = GetClostConnector(oneConn, newDuctExtend, false);
                        oneConn.ConnectTo(newConn);
                        // The target comes first in this list, so it is the initial element of the
                        // relation test.
                        ConnTwoDucts(new List<Duct> { ductExtend.Piping, newDuct }, true);
                    }
                    else
                    {
                        // levelEnd lies directly above or below pLine, at the connector's height.
                        XYZ levelEnd = new XYZ(pLine.X, pLine.Y, oneConn.Origin.Z);
                        Duct levelDuct = NewTemporaryDuct(oneConn, oneConn.Origin, levelEnd, ductExtend.Piping);
                        PipeExtend<Duct> levelExtend = new PipeExtend<Duct>(levelDuct);
                        Connector levelConn = GetClostConnector(oneConn, levelExtend, false);
                        oneConn.ConnectTo(levelConn);

                        XYZ riserStart = levelEnd;
                        XYZ riserEndPoint = pLine;
                        // The riser closes the vertical gap from levelEnd to pLine, using the
                        // connector's size.
                        Duct riserDuct = NewTemporaryDuct(oneConn, riserStart, riserEndPoint, ductExtend.Piping);
                        PipeExtend<Duct> riserExtend = new PipeExtend<Duct>(riserDuct);

                        blReturn = ConnVerticalElbowDuct(levelExtend, riserExtend);
                        // bl false selects the other tee style for the riser-to-target connection.
                        ConnTwoDucts(new List<Duct> { riserDuct, ductExtend.Piping }, false);
                        // As in ConnOneConnAndDuct, the level leg is moved by a tiny vector and
                        // back, a net displacement of zero, before the document regenerates.
                        ElementTransformUtils.MoveElement(doc, levelExtend.Piping.Id, new XYZ(0.00001, 0.00001, 0.00001));
                        ElementTransformUtils.MoveElement(doc, levelExtend.Piping.Id, -1 * new XYZ(0.00001, 0.00001, 0.00001));
                        doc.Regenerate();
                    }
                }
            }
            // A horizontal connector that is neither facing the duct nor pointing away from it in
            // plan matches no branch above, so nothing is created and the method returns false.
            return blReturn;
        }

        private static void a_ConnectTo(Connector conn, Connector other)
        {
            conn.ConnectTo(other);
        }

        /**
         * 方法名称:NewMoveTemporaryPipe
         * 摘要:生成临时管道
         * @ param conn:首连接件
         * @ param location:尾连接件位置
         * @ param temporaryPipeNow:用来创建同类型同直径的管
         * @ param doorTwo:指示是否将新管道与首连接件相连
         * @ return:返回新建的临时管道
         */
        private Pipe NewMoveTemporaryPipe(Connector conn, XYZ location, Pipe temporaryPipeNow, bool doorTwo = true)
        {
            // The new pipe takes its type from temporaryPipeNow but its diameter from the
            // connector, so it matches the connector it starts at rather than the template pipe.
            Pipe temporaryPipe = RevitToolsHelp.NewPipe(temporaryPipeNow, conn.Origin, location);
            Autodesk.Revit.DB.Parameter parameter = temporaryPipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
            parameter.Set(conn.Radius * 2);
            PipeExtend<Pipe> tempPipeExtend = new PipeExtend<Pipe>(temporaryPipe);
            // Regeneration applies the new diameter and updates connector positions before one of
            // them is picked for the connection.
            doc.Regenerate();
            if (doorTwo)
            {
                // With sameDirection false, the end whose direction does not match conn's is
                // taken. For a stub that leaves conn along its direction, this is the end lying at
                // conn.Origin.
                Connector connector = GetClostConnector(conn, tempPipeExtend, false);
                conn.ConnectTo(connector);
            }
            return temporaryPipe;
        }

        /**
         * 方法名称:NewMoveTemporaryDuct
         * 摘要:生成临时风管
         * @ param conn:首连接件
         * @ param location:尾连接件
         * @ param temporaryPipeNow:用来创建同类型临时风管的风管
         * @ param doorTwo:指示是否将新风管与首连接件相连
         * @ return:返回新建的临时风管
         */
        private Duct NewMoveTemporaryDuct(Connector conn, XYZ location, Duct temporaryPipeNow, bool doorTwo = true)
        {
            // The duct takes its type from temporaryPipeNow and its width, height or diameter from
            // conn through the Connector overload of SetDuctParameter.
            Duct temporaryDuct = RevitToolsHelp.NewDuct(temporaryPipeNow, conn.Origin, location);
            SetDuctParameter(temporaryDuct, conn);
            PipeExtend<Duct> tempDuctExtend = new PipeExtend<Duct>(temporaryDuct);
            doc.Regenerate();
            if (doorTwo)
            {
                Connector connector = GetClostConnector(conn, tempDuctExtend, false);
                conn.ConnectTo(connector);
                // A second regeneration follows the connection, so callers read connector state
                // that reflects it.
                doc.Regenerate();
            }
            return temporaryDuct;
        }

        /**
         * 方法名称:NewTemporaryDuct
         * 摘要:按起止点生成临时风管
         * @ param conn:用来确定尺寸的连接件
         * @ param startPoint:起点
         * @ param endPoint:终点
         * @ param temporaryDuctNow:用来创建同类型风管的风管
         * @ return:返回新建的临时风管
         */
        private Duct NewTemporaryDuct(Connector conn, XYZ startPoint, XYZ endPoint, Duct temporaryDuctNow)
        {
            // Unlike the other temporary builders, this one starts at an arbitrary point and
            // connects nothing. Callers join its ends themselves.
            Duct temporaryDuct = RevitToolsHelp.NewDuct(temporaryDuctNow, startPoint, endPoint);
            // The size comes from conn even when startPoint lies far from conn, so every leg of a
            // route keeps the connector's size.
            SetDuctParameter(temporaryDuct, conn);
            PipeExtend<Duct> tempDuctExtend = new PipeExtend<Duct>(temporaryDuct);
            doc.Regenerate();
            return temporaryDuct;
        }

        /**
         * 方法名称:NewNormalTemporaryPipe
         * 摘要:生成临时管道
         * @ param conn:首连接件
         * @ param location:尾连接件
         * @ param temporaryPipe:用来创建类型相同的管道
         * @ param thick:临时管的直径
         * @ param doorTwo:指示是否在首连接件处生成弯头
         * @ return:返回创建的临时管道
         */
        private Pipe NewNormalTemporaryPipe(Connector conn, XYZ location, Pipe temporaryPipe, double thick, bool doorTwo = true)
        {
            // The diameter is always set from conn's radius.
            Pipe pipe = RevitToolsHelp.NewPipe(temporaryPipe, conn.Origin, location);
            Autodesk.Revit.DB.Parameter parameter = pipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
            parameter.Set(conn.Radius * 2);
            doc.Regenerate();

            if (doorTwo)
            {
                PipeExtend<Pipe> tempPipeExtend = new PipeExtend<Pipe>(pipe);
                // GetCloseConnector is asked for the new pipe's connector at conn.Origin. The
                // elbow is then placed between conn and that connector.
                Connector connector = tempPipeExtend.GetCloseConnector(conn.Origin, false);
                // The elbow joins conn directly. No ConnectTo call is needed between the two.
                doc.Create.NewElbowFitting(conn, connector);
            }
            return pipe;
        }

        /**
         * 方法名称:NewMoveNormalTemporaryDuct
         * 摘要:生成临时风管
         * @ param conn:首连接件
         * @ param location:尾连接件位置
         * @ param temporaryPipeNow:用来创建同类型风管的风管
         * @ param doorTwo:指示是否在首连接件处生成弯头
         * @ return:返回创建的临时风管
         */
        private Duct NewMoveNormalTemporaryDuct(Connector conn, XYZ location, Duct temporaryPipeNow, bool doorTwo = true)
        {
            // Same pattern as NewNormalTemporaryPipe for ducts: size from conn, then an elbow at
            // conn when doorTwo is true, followed by a regeneration.
            Duct temporaryDuct = RevitToolsHelp.NewDuct(temporaryPipeNow, conn.Origin, location);
            SetDuctParameter(temporaryDuct, conn);
            doc.Regenerate();
            if (doorTwo)
            {
                PipeExtend<Duct> tempDuctExtend = new PipeExtend<Duct>(temporaryDuct);
                Connector connector = tempDuctExtend.GetCloseConnector(conn.Origin, false);
                doc.Create.NewElbowFitting(conn, connector);
                doc.Regenerate();
            }
            return temporaryDuct;
        }

        /**
         * 方法名称:ConnOneConnAndDifferentDuct
         * 摘要:处理单连接件与风管的连接
         * @ param oneConn:单连接件
         * @ param duct:待连接的风管
         * @ return：信息
         */
        private bool ConnOneConnAndDifferentDuct(Connector oneConn, Duct duct)
        {
            // The slope must be zero within 0.0001 before any routing starts.
            bool blReturn = false;
            PipeExtend<Duct> ductExtend = new PipeExtend<Duct>(duct);
            if (Math.Abs(ductExtend.Slope) > 0.0001)
            {
                blReturn = false;
                strErrorHint = "风管有坡度,无法直接连接";
                return blReturn;
            }
            Line connLine = Line.CreateBound(oneConn.Origin, oneConn.Origin.Add(oneConn.CoordinateSystem.BasisZ));
            LineExtend connLineExtend = new LineExtend(oneConn.Origin, oneConn.Origin.Add(oneConn.CoordinateSystem.BasisZ));
            connLineExtend.MakeUnBound();
            LineExtend ductLine = ductExtend.PipeLine;
            ductLine.MakeUnBound();
            // 判断是竖直方向连接还是同一个平面上连接
            if (ductLine.IsVertical(connLine))
            {
                // A connector perpendicular to the duct goes to ConnDuctByVertical. Parallel and
                // oblique connectors both take the ConnOneConnAndDuct route.
                ConnDuctByVertical(oneConn, ductExtend);
            }
            else
            {
                ConnOneConnAndDuct(oneConn, ductExtend);
            }
            return blReturn;
        }

        /// <summary>
        /// Keeps the connectors from _Conns that are still free and belong to the same domain as
        /// _Piping's start connector. Example: of three connectors, one already connected and one
        /// in another domain, only one is returned. An empty input gives an empty list.
        /// </summary>
        private System.Collections.Generic.List<Connector> GetClosEnd(System.Collections.Generic.List<Connector> _Conns, Pipe _Piping)
        {
            System.Collections.Generic.List<Connector> Conns = new System.Collections.Generic.List<Connector>();
            PipeExtend<Pipe> pEConnPiping = new PipeExtend<Pipe>(_Piping);
            foreach (Connector item in _Conns)
            {
                if (item.IsConnected)
                    continue;
                // The domain comes from the start connector of _Piping, which is read once per
                // call.
                if ((item).Domain != pEConnPiping.StartConnector.Connector.Domain)
                    continue;
                else Conns.Add(item);
            }
            return Conns;
        }
        /// <summary>
        /// Duct overload with the same filtering rule: free connectors in the duct's
        /// start-connector domain.
        /// </summary>
        private System.Collections.Generic.List<Connector> GetClosEnd(System.Collections.Generic.List<Connector> _Conns, Duct _Duct)
        {
            System.Collections.Generic.List<Connector> Conns = new System.Collections.Generic.List<Connector>();
            PipeExtend<Duct> pEConnPiping = new PipeExtend<Duct>(_Duct);
            foreach (Connector item in _Conns)
            {
                if (item.IsConnected)
                    continue;
                if ((item).Domain != pEConnPiping.StartConnector.Connector.Domain)
                    continue;
                else Conns.Add(item);
            }
            return Conns;
        }
        /**
         * 方法名称:HandlePipes
         * 摘要:连接前调整管道位置
         * @ param _Ps:管道列表
         */
        private void HandlePipes(System.Collections.Generic.List<Pipe> _Ps)
        {
            // Only four relations move anything. Side-by-side or differently placed horizontal
            // runs are brought to the base elevation, and riser-offset or sloped pairs are moved
            // along the common perpendicular. Every other relation leaves the geometry alone.
            switch (JudgeRelationOfPipes(_Ps))
            {
                // JudgeRelationOfPipes may reorder or rewrite _Ps, which is the same list Execute
                // later passes to ConnTwoPipes.
                case ConnTwoPipesRelation.PlaneParallel:
                case ConnTwoPipesRelation.PlaneDifferent:
                    HandleTilePipe(_Ps);
                    break;
                case ConnTwoPipesRelation.VerticalDifferent:
                case ConnTwoPipesRelation.SlopeDifferent:
                    HandleElevationPipe(_Ps);
                    break;
            }
        }

        /// <summary>
        /// 连接前调整风管位置
        /// </summary>
        /// <param name="_Ys">风管列表</param>
        private void HandleDucts(System.Collections.Generic.List<Duct> _Ys)
        {
            // Duct counterpart of HandlePipes, with the same four relations and the same two
            // movement strategies.
            switch (JudgeRelationOfDucts(_Ys))
            {
                case ConnTwoPipesRelation.PlaneParallel:
                case ConnTwoPipesRelation.PlaneDifferent:
                    HandleTileDuct(_Ys);
                    break;
                case ConnTwoPipesRelation.VerticalDifferent:
                case ConnTwoPipesRelation.SlopeDifferent:
                    HandleElevationDuct(_Ys);
                    break;
            }
        }

        /**
         * 方法名称:HandleElevationPipe
         * 摘要:将另一根管道移动到与基础管道中心线相交的位置
         * @ param _Ps:管道列表
         */
        private void HandleElevationPipe(System.Collections.Generic.List<Pipe> _Ps)
        {
            // BaseElem must be a Pipe, and the list must hold a pipe other than BaseElem.
            // Otherwise pipeSource or pipeT is null when its extension is built.
            Pipe pipeSource = BaseElem as Pipe;
            Pipe pipeT = GetOtherPipe(_Ps);
            PipeExtend<Pipe> pE = new PipeExtend<Pipe>(pipeSource);
            PipeExtend<Pipe> pipetwo = new PipeExtend<Pipe>(pipeT);
            // The two GetDLineP calls take the two pipes in opposite order, giving one point per
            // pipe. Their difference is the move applied to the non-base pipe.
            XYZ projection = RevitToolsHelp.GetDLineP(pipetwo.StartConnector.Origin, pipetwo.EndConnector.Origin, pE.StartConnector.Origin, pE.EndConnector.Origin);
            XYZ paraneteProjection = RevitToolsHelp.GetDLineP(pE.StartConnector.Origin, pE.EndConnector.Origin, pipetwo.StartConnector.Origin, pipetwo.EndConnector.Origin);
            // 两根管道中心线公垂线两端点的差值向量
            XYZ deltaVector = projection.Subtract(paraneteProjection);
            RotateFamilyHelp rotateFamilyHelp = new RotateFamilyHelp();
            // Only pipeT moves, so the base pipe keeps its position, and any fitting made
            // afterwards is placed relative to it.
            rotateFamilyHelp.MoveElement(deltaVector, pipeT);
        }

        /**
         * 方法名称:HandleElevationDuct
         * 摘要:将另一根风管移动到与基础风管中心线相交的位置
         * @ param list_:风管列表
         */
        private void HandleElevationDuct(System.Collections.Generic.List<Duct> list_)
        {
            // Duct version of HandleElevationPipe. BaseElem must be a Duct, and the list must hold
            // a second duct.
            Duct pipeSource = BaseElem as Duct;
            Duct pipeT = GetOtherDuct(list_);
            PipeExtend<Duct> pE = new PipeExtend<Duct>(pipeSource);
            PipeExtend<Duct> pipetwo = new PipeExtend<Duct>(pipeT);
            XYZ projection = RevitToolsHelp.GetDLineP(pipetwo.StartConnector.Origin, pipetwo.EndConnector.Origin, pE.StartConnector.Origin, pE.EndConnector.Origin);
            XYZ paraneteProjection = RevitToolsHelp.GetDLineP(pE.StartConnector.Origin, pE.EndConnector.Origin, pipetwo.StartConnector.Origin, pipetwo.EndConnector.Origin);
            // 两根风管中心线公垂线两端点的差值向量
            XYZ deltaVector = projection.Subtract(paraneteProjection);
            RotateFamilyHelp rotateFamilyHelp = new RotateFamilyHelp();
            rotateFamilyHelp.MoveElement(deltaVector, pipeT);
        }

        /**
         * 方法名称:HandleTilePipe
         * 摘要:将另一根管道移动到基础管道的标高
         * @ param _Ps:管道列表
         */
        private void HandleTilePipe(System.Collections.Generic.List<Pipe> _Ps)
        {
            // BaseElem must be a Pipe. The other pipe is moved vertically only, so its plan
            // position stays as it was.
            Pipe pipeSource = BaseElem as Pipe;
            Pipe pipeT = GetOtherPipe(_Ps);
            PipeExtend<Pipe> pipeExtendS = new PipeExtend<Pipe>(pipeSource);
            PipeExtend<Pipe> pipeExtendT = new PipeExtend<Pipe>(pipeT);
            // The heights come from the start connectors. Example: base start at Z 10, other start
            // at Z 8.5, so the other pipe moves up by 1.5. For a sloped pipe only the start point
            // is brought level.
            double deltaZ = pipeExtendS.StartConnector.Origin.Z - pipeExtendT.StartConnector.Origin.Z;
            RotateFamilyHelp rotateFamilyHelp = new RotateFamilyHelp();
            XYZ deltaVector = deltaZ * XYZ.BasisZ;
            rotateFamilyHelp.MoveElement(deltaVector, pipeT);
        }

        /**
        * 方法名称:HandleTileDuct
        * 摘要:将另一根风管移动到基础风管的标高
        * @ param _Ys:风管列表
        */
        private void HandleTileDuct(System.Collections.Generic.List<Duct> _Ys)
        {
            // Duct version of HandleTilePipe: the other duct is shifted vertically so its start
            // connector reaches the base duct's start height.
            Duct pipeSource = BaseElem as Duct;
            Duct pipeT = GetOtherDuct(_Ys);
            PipeExtend<Duct> pE = new PipeExtend<Duct>(pipeSource);
            PipeExtend<Duct> pipeExtendT = new PipeExtend<Duct>(pipeT);
            double deltaZ = pE.StartConnector.Origin.Z - pipeExtendT.StartConnector.Origin.Z;
            RotateFamilyHelp rotateFamilyHelp = new RotateFamilyHelp();
            XYZ deltaVector = deltaZ * XYZ.BasisZ;
            rotateFamilyHelp.MoveElement(deltaVector, pipeT);
        }

        /**
         * 方法名称:GetOtherPipe
         * 摘要:获取两个管道中除当前选择的首选管道之外的管道
         * @ param pipeList:管道列表
         * @ return:返回普通管道
         */
        private Autodesk.Revit.DB.Plumbing.Pipe GetOtherPipe(System.Collections.Generic.List<Pipe> _Ps)
        {
            // Returns the last pipe whose Id differs from BaseElem's. With more than two pipes the
            // earlier non-base ones are passed over. With no such pipe the result is null, and a
            // null BaseElem throws on the Id access.
            Pipe target = null;
            foreach (Pipe temp in _Ps)
            {
                if (temp.Id != BaseElem.Id)
                    target = temp;
            }
            return target;
        }

        /**
         * 方法名称:GetOtherDuct
         * 摘要:获取两个风管中除当前选择的首选风管之外的风管
         * @ param ductList:风管列表
         * @ return:返回普通风管
         */
        private Autodesk.Revit.DB.Mechanical.Duct GetOtherDuct(System.Collections.Generic.List<Duct> _Ys)
        {
            // Same selection rule as GetOtherPipe, applied to ducts.
            Autodesk.Revit.DB.Mechanical.Duct target = null;
            foreach (Autodesk.Revit.DB.Mechanical.Duct temp in _Ys)
            {
                if (temp.Id != BaseElem.Id)
                    target = temp;
            }
            return target;
        }

        /**
         * 方法名称:JudgeAngleOfPipes
         * 摘要:判断两根管道是否存在平面角度
         * @ param pipeList:管道列表
         * @ param angle:重新赋值的角度
         * @ return:两根管道是否存在平面角度
         */
        private bool JudgeAngleOfPipes<T>(System.Collections.Generic.IList<T> pipeList, ref double angle) where T : MEPCurve
        {
            // Only the first two entries are used. When the two centerlines have no intersection,
            // the method returns false and leaves angle unchanged.
            XYZ intersection = null;

            PipeExtend<T> firstExtend = new PipeExtend<T>(pipeList[0]);
            PipeExtend<T> secondExtend = new PipeExtend<T>(pipeList[1]);
            // The intersection found by PipeExtend for the two lines is used as the vertex of the
            // angle.
            intersection = firstExtend.IntersectionPoint(secondExtend.Piping);//相交点

            if (intersection == null) { return false; }

            XYZ firstStart = firstExtend.StartConnector.Origin;
            XYZ firstEnd = firstExtend.EndConnector.Origin;
            // The vector runs from the far end toward the near end, so it points at the
            // intersection. The second vector follows the same rule, so both point at the shared
            // vertex.
            XYZ firstVector = (firstStart.DistanceTo(intersection) > firstEnd.DistanceTo(intersection)) ? (firstEnd.Subtract(firstStart).Normalize()) : (firstStart.Subtract(firstEnd).Normalize());
            XYZ secondStart = secondExtend.StartConnector.Origin;
            XYZ secondEnd = secondExtend.EndConnector.Origin;
            XYZ secondVector = (secondStart.DistanceTo(intersection) > secondEnd.DistanceTo(intersection)) ? (secondEnd.Subtract(secondStart).Normalize()) : (secondStart.Subtract(secondEnd).Normalize());

            // The result is in radians. JudgePipesThreeDCross and JudgeRelationOfPipes compare it
            // with π/2 to within 0.0001.
            angle = RevitToolsHelp.GetTwoVectorAngle(firstVector, secondVector, firstVector.CrossProduct(secondVector));
            return true;
        }

        /**
         * 方法名称:JudgePipesThreeDCross
         * 摘要:给定管道集合，判断是否存在共线管道与另外两根管道两两垂直且相交于一点
         * @ param pipeList:管道集合
         * @ return:false表示不符合条件
         */
        public bool JudgePipesThreeDCross(List<Pipe> listPipe)
        {
            // The parameter listPipe hides the field of the same name, so only the list passed in
            // is read and, on success, reordered.
            Pipe pipeLine = null;
            Pipe pipePipe = null;
            // The search finds one collinear pair. The outer loop stops at the first pipe that has
            // a collinear partner, and within that pass the last matching partner is kept.
            foreach (Pipe temp in listPipe)
            {
                PipeExtend<Pipe> tempExtend = new PipeExtend<Pipe>(temp);

                foreach (Pipe temp1 in listPipe)
                {
                    if (temp.Id == temp1.Id) { continue; }
                    if (tempExtend.IsPipingOnLine(temp1))
                    {
                        pipeLine = temp;
                        pipePipe = temp1;
                    }
                }
                // As soon as a pair is found, the outer loop stops. Later pipes are then not
                // tested as pair members.
                if (pipeLine != null)
                {
                    break;
                }
            }
            // Without a collinear pair there can be no cross of this shape, so false is returned
            // with the list untouched.
            if (pipeLine == null)
            {
                return false;
            }

            Pipe pipeFirst = null;
            Pipe pipeLast = null;
            // 找出另外剩下的两个管道
            foreach (Pipe temp in listPipe)
            {
                // The first pipe outside the pair becomes pipeFirst. The next condition picks a
                // different pipe outside the pair as pipeLast.
                if (temp.Id != pipeLine.Id && temp.Id != pipePipe.Id && pipeFirst == null)
                {
                    pipeFirst = temp;
                }
                if (temp.Id != pipeLine.Id && temp.Id != pipePipe.Id && pipeFirst != null && temp.Id != pipeFirst.Id)
                {
                    pipeLast = temp;
                }
            }
            double angleFirst = 0d;
            double angleLast = 0d;
            double angleThree = 0d;
            // All three pairings must intersect. A single missing intersection makes the whole
            // test fail.
            if (!(JudgeAngleOfPipes(new List<Pipe> { pipeLine, pipeFirst }, ref angleFirst) &&
                JudgeAngleOfPipes(new List<Pipe> { pipeFirst, pipeLast }, ref angleLast) &&
                JudgeAngleOfPipes(new List<Pipe> { pipeLine, pipeLast }, ref angleThree)))
            {
                return false;
            }
            else
            {
                // All three angles must be within 0.0001 of π/2, so the collinear run and the two
                // other pipes are mutually perpendicular.
                if (Math.Abs(angleFirst - Math.PI / 2) < 0.0001 && Math.Abs(angleLast - Math.PI / 2) < 0.0001 && Math.Abs(angleThree - Math.PI / 2) < 0.0001)
                {
                    PipeExtend<Pipe> lineExtend = new PipeExtend<Pipe>(pipeLine);
                    PipeExtend<Pipe> firstExtend = new PipeExtend<Pipe>(pipeFirst);
                    PipeExtend<Pipe> lastExtend = new PipeExtend<Pipe>(pipeLast);
                    // 求交点，判断是否交于一点
                    XYZ pointLine = lineExtend.IntersectionPoint(firstExtend.Piping);
                    XYZ pointFirst = firstExtend.IntersectionPoint(lastExtend.Piping);
                    // The line/first intersection and the first/last intersection must agree
                    // within 0.001, which makes all of them meet in one point.
                    if ((pointLine != null && pointFirst != null) && pointLine.IsAlmostEqualTo(pointFirst, 0.001))
                    {
                        // On success the list is rewritten in place: the collinear pair first,
                        // then the two perpendicular pipes. The three-dimensional cross helper
                        // receives this order.
                        listPipe.Clear();
                        listPipe.Add(pipeLine);
                        listPipe.Add(pipePipe);
                        listPipe.Add(pipeFirst);
                        listPipe.Add(pipeLast);
                        return true;
                    }
                }
                return false;
            }
        }

        /**
         * 方法名称:JudgeRelationOfPipes
         * 摘要:判断管道与管道之间的关系
         * @ param pipeList:管道列表 
         * @ return:关系：①平面平行的平行管 ②平面不平行的平行管  
         * ③同中心线的管 ④竖直方向上的立管  
         * ⑤水平方向上的平行管 ⑥连接件无法找到暂时没有区分情况
         * ⑦直的管件
         */
        public ConnTwoPipesRelation JudgeRelationOfPipes(System.Collections.Generic.List<Pipe> listPipe)
        {
            // Invalid is the fallback relation for any shape the tests below do not recognize.
            ConnTwoPipesRelation relation = ConnTwoPipesRelation.Invalid;

            // Any count other than two first passes through SomeMEPCurveOrderBy. A null or empty
            // result is read as Connected, and the pipes are left as they are.
            if (listPipe.Count != 2)
            {
                PipeConnectHelp pipeConnectHelp = new PipeConnectHelp();
                var orderList = pipeConnectHelp.SomeMEPCurveOrderBy<Pipe>(listPipe);

                if (orderList == null || orderList.Count == 0)
                {
                    relation = ConnTwoPipesRelation.Connected;
                    return relation;
                }
                else
                {
                    // The caller's list is replaced by the ordered result, so its order, and
                    // possibly its count, changes for every later caller.
                    listPipe.Clear();

                    for (int i = 0; i < orderList.Count; i++)
                    {
                        listPipe.Add(orderList[i].Piping);
                    }
                }
            }
            // After ordering, three pipes are tested for a three-dimensional tee or cross and four
            // pipes for a three-dimensional cross. Any other count ends as Invalid.
            if (listPipe.Count != 2)
            {
                if (listPipe.Count == 3)
                {
                    double angleFist = 0d;
                    double angleSecond = 0d;
                    double angleThird = 0d;
                    // As in JudgePipesThreeDCross, all three pairings must intersect and be
                    // perpendicular to within 0.0001 radians.
                    if (!(JudgeAngleOfPipes(new List<Pipe> { listPipe[0], listPipe[1] }, ref angleFist) &&
                        JudgeAngleOfPipes(new List<Pipe> { listPipe[1], listPipe[2] }, ref angleSecond) &&
                        JudgeAngleOfPipes(new List<Pipe> { listPipe[0], listPipe[2] }, ref angleThird)))
                    {
                        return relation;
                    }
                    // Example: three pipes along X, Y and Z that meet at one point pass this test.
                    // If one pipe is tilted away from 90 degrees, the method returns Invalid.
                    if (Math.Abs(angleFist - Math.PI / 2) < 0.0001 && Math.Abs(angleSecond - Math.PI / 2) < 0.0001 && Math.Abs(angleThird - Math.PI / 2) < 0.0001)
                    {
                        PipeExtend<Pipe> first = new PipeExtend<Pipe>(listPipe[0]);
                        PipeExtend<Pipe> second = new PipeExtend<Pipe>(listPipe[1]);
                        PipeExtend<Pipe> third = new PipeExtend<Pipe>(listPipe[2]);

                        // The intersections of pipes 1 and 2 and of pipes 2 and 3 must agree
                        // within 0.001 for a single junction.
                        XYZ point1 = first.IntersectionPoint(second.Piping);
                        XYZ point2 = second.IntersectionPoint(third.Piping);
                        // Perpendicular pipes whose intersections are not at one point fall
                        // through to the count checks below and end as Invalid.
                        if (point1 != null && point2 != null && point1.IsAlmostEqualTo(point2, 0.001))
                        {
                            // A pipe that passes through the junction, with the point inside its
                            // own curve, is the through run, and it is moved to the front of the
                            // list.
                            if (first.IsPointOnPipingCurve(point1))
                            {
                                return ConnTwoPipesRelation.ThreeDCross;
                            }
                            else if (second.IsPointOnPipingCurve(point1))
                            {
                                // The list is reordered so that the through pipe comes first,
                                // matching the first branch.
                                listPipe.Clear();
                                listPipe.Add(second.Piping);
                                listPipe.Add(first.Piping);
                                listPipe.Add(third.Piping);
                                return ConnTwoPipesRelation.ThreeDCross;
                            }
                            else if (third.IsPointOnPipingCurve(point1))
                            {
                                listPipe.Clear();
                                listPipe.Add(third.Piping);
                                listPipe.Add(first.Piping);
                                listPipe.Add(second.Piping);
                                return ConnTwoPipesRelation.ThreeDCross;
                            }
                            else
                            {
                                // The junction lies on none of the curves, so every pipe ends near
                                // it, which makes this a three-dimensional tee.
                                return ConnTwoPipesRelation.ThreeDTee;
                            }
                        }
                    }
                    else
                    {
                        return relation;
                    }
                }
                // Four pipes count only as a three-dimensional cross. When that test fails, the
                // count check below returns Invalid.
                if (listPipe.Count == 4)
                {
                    if (JudgePipesThreeDCross(listPipe))
                    {
                        return ConnTwoPipesRelation.ThreeDCross;
                    }
                }
            }
            if (listPipe.Count != 2)
            {
                return relation;
            }
            // From here on exactly two pipes remain, the first being the initial pipe and the last
            // the final one.
            Pipe pipeInital = listPipe.First();
            Pipe pipeFinal = listPipe.Last();

            PipeExtend<Pipe> peInital = new PipeExtend<Pipe>(pipeInital);
            PipeExtend<Pipe> peFinal = new PipeExtend<Pipe>(pipeFinal);

            // Half of this sum is the tolerance used for the on-curve tests below. Example:
            // diameters 0.1 and 0.2 give a tolerance of 0.15.
            double extendDiameter = peInital.GetDiameter() + peFinal.GetDiameter();

            // For two non-riser pipes, any nonzero slope on either one gives SlopeDifferent,
            // tested with exact equality to 0. Example: two horizontal-in-plan pipes where one has
            // slope 0.01 give SlopeDifferent. Pairs with a riser skip this test.
            if (!peInital.IsRiserPipe && !peFinal.IsRiserPipe
                && !(peInital.Slope == 0 && peFinal.Slope == 0))
            {
                relation = ConnTwoPipesRelation.SlopeDifferent;
                return relation;
            }
            // The false flag is passed the same way at the later recomputation. The point is
            // reused by both riser branches.
            XYZ intersec = peInital.IntersectionPoint(false, peFinal.Piping);//初始判断点
            // Two risers are either on one vertical line or side by side. No fitting shape is
            // decided beyond that.
            if (peInital.IsRiserPipe && peFinal.IsRiserPipe)
            {
                if (peInital.IsPipingOnLine(peFinal.Piping))
                {
                    relation = ConnTwoPipesRelation.VerticalCollineation;
                }
                else
                {
                    relation = ConnTwoPipesRelation.VerticalParallel;
                }
            }
            else if (peInital.IsRiserPipe && !peFinal.IsRiserPipe)
            {
                // A riser and a horizontal pipe with no intersection point do not meet, so they
                // give VerticalDifferent, which HandlePipes treats as a candidate for moving.
                if (intersec != null)
                {
                    // The intersection is within the combined half-diameter of both curves for a
                    // cross, of one curve for a tee, and of neither for an elbow.
                    if (peInital.IsPointOnPipingCurve(intersec, extendDiameter / 2))
                    {
                        if (peFinal.IsPointOnPipingCurve(intersec, extendDiameter / 2))
                        {
                            relation = ConnTwoPipesRelation.VerticalCross;
                        }
                        else
                        {
                            relation = ConnTwoPipesRelation.VerticalTee;
                        }
                    }
                    else
                    {
                        if (peFinal.IsPointOnPipingCurve(intersec, extendDiameter / 2))
                        {
                            relation = ConnTwoPipesRelation.VerticalTee;
                        }
                        else
                        {
                            //交点不在任何一根管线上
                            relation = ConnTwoPipesRelation.VerticalElbow;
                        }
                    }
                }
                else
                {
                    relation = ConnTwoPipesRelation.VerticalDifferent;
                }
            }
            else if (!peInital.IsRiserPipe && peFinal.IsRiserPipe)
            {
                // Mirror of the previous branch with the riser as the final pipe. The order of the
                // tests and the tolerances are the same.
                if (intersec != null)
                {
                    if (peInital.IsPointOnPipingCurve(intersec, extendDiameter / 2))
                    {
                        if (peFinal.IsPointOnPipingCurve(intersec, extendDiameter / 2))
                        {
                            relation = ConnTwoPipesRelation.VerticalCross;
                        }
                        else
                        {
                            relation = ConnTwoPipesRelation.VerticalTee;
                        }
                    }
                    else
                    {
                        if (peFinal.IsPointOnPipingCurve(intersec, extendDiameter / 2))
                        {
                            relation = ConnTwoPipesRelation.VerticalTee;
                        }
                        else
                        {
                            relation = ConnTwoPipesRelation.VerticalElbow;
                        }
                    }
                }
                else
                {
                    relation = ConnTwoPipesRelation.VerticalDifferent;
                }
            }
            else
            {
                // Both pipes are non-risers and, by the slope test above, both level. Parallel
                // pairs are split by the direction between their mutual projections.
                if (peInital.IsParallel(peFinal.Piping))
                {
                    if (peInital.IsPipingOnLine(peFinal.Piping))
                    {
                        relation = ConnTwoPipesRelation.PlaneCollineation;
                    }
                    else
                    {
                        // Each pipe's start point is projected onto the other pipe's line. The
                        // direction between the two projected points tells how the parallel lines
                        // are offset.
                        XYZ pLineIncline = peFinal.GetProjectPoint(peInital.StartConnector.Origin, true);
                        XYZ pLineBeInclined = peInital.GetProjectPoint(peFinal.StartConnector.Origin, true);
                        XYZ vector = pLineBeInclined.Subtract(pLineIncline).Normalize();
                        // A flat direction means side by side at one height (PlanePlaneParallel);
                        // a vertical one means stacked (PlaneVerticalParallel); anything else
                        // means offset both ways (PlaneParallel). Example: a horizontal gap of 3
                        // and a vertical gap of 2 give Z ≈ 0.55, so the result is PlaneParallel.
                        if (Math.Abs(vector.Z) < 0.0001)
                        {
                            relation = ConnTwoPipesRelation.PlanePlaneParallel;
                        }
                        else if (vector.IsAlmostEqualTo(XYZ.BasisZ, 0.0001)
                            || vector.IsAlmostEqualTo(-1 * XYZ.BasisZ, 0.0001))
                        {
                            relation = ConnTwoPipesRelation.PlaneVerticalParallel;
                        }
                        else
                        {
                            relation = ConnTwoPipesRelation.PlaneParallel;
                        }
                    }
                }
                else
                {
                    // Non-parallel horizontal pipes use the same direction test. A flat direction
                    // means they lie in one horizontal plane and can meet, and anything else gives
                    // PlaneDifferent.
                    XYZ pLineIncline = peFinal.GetProjectPoint(peInital.StartConnector.Origin, true);
                    XYZ pLineBeInclined = peInital.GetProjectPoint(peFinal.StartConnector.Origin, true);
                    XYZ vector = pLineBeInclined.Subtract(pLineIncline).Normalize();
                    if (Math.Abs(vector.Z) < 0.0001)
                    {
                        // The intersection is computed again with the same arguments for the
                        // same-plane tests.
                        intersec = peInital.IntersectionPoint(false, peFinal.Piping);
                        // Lying on both curves within the tolerance makes a cross; lying on only
                        // one makes a tee; lying on neither sends the pair to the elbow sub-cases.
                        if (peInital.IsPointOnPipingCurve(intersec, extendDiameter / 2))
                        {
                            if (peFinal.IsPointOnPipingCurve(intersec, extendDiameter / 2))
                            {
                                // Only a perpendicular crossing counts as PlaneCross. Any other
                                // crossing angle gives PlaneCrossNoConn, which the dispatchers
                                // refuse.
                                if (peFinal.IsVertical(peInital.Piping))
                                {
                                    relation = ConnTwoPipesRelation.PlaneCross;
                                }
                                else
                                {
                                    relation = ConnTwoPipesRelation.PlaneCrossNoConn;
                                }
                            }
                            else
                            {
                                relation = ConnTwoPipesRelation.PlaneTee;
                            }
                        }
                        else
                        {
                            if (peFinal.IsPointOnPipingCurve(intersec, extendDiameter / 2))
                            {
                                relation = ConnTwoPipesRelation.PlaneTee;
                            }
                            else
                            {
                                //交点不在任何一根管线上
                                Connector firstNearestConn = peInital.GetAppropriateConnector(intersec);
                                // The connectors nearest the virtual corner decide the elbow type
                                // through the angle between their outward directions.
                                Connector secondNearestConn = peFinal.GetAppropriateConnector(intersec);
                                XYZ legalA = firstNearestConn.CoordinateSystem.BasisZ;
                                XYZ legalB = secondNearestConn.CoordinateSystem.BasisZ;
                                // The angle is converted to degrees for the ranges below.
                                double angle = RevitToolsHelp.GetTwoVectorAngle(legalA, legalB, legalA.CrossProduct(legalB).Normalize()) * 180 / Math.PI;
                                // Within 5 degrees of 0, 180 or 360 the result is PlaneOtherElbow;
                                // below 90 it is PlaneTwoElbow; otherwise PlaneElbow. Example: 60
                                // gives PlaneTwoElbow, 120 gives PlaneElbow, 178 gives
                                // PlaneOtherElbow. The ranges are open, so exactly 180 matches
                                // none and ends as PlaneElbow.
                                if ((angle > 175 && angle < 180) || (angle > 355 && angle < 360) || (angle > 0 && angle < 5) || (angle > 180 && angle < 185))
                                {
                                    relation = ConnTwoPipesRelation.PlaneOtherElbow;
                                }
                                else if (angle < 90)
                                {
                                    relation = ConnTwoPipesRelation.PlaneTwoElbow;
                                }
                                else
                                {
                                    relation = ConnTwoPipesRelation.PlaneElbow;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Non-parallel pipes at different heights cannot meet, so they are left to
                        // ConnDifferentPipe, or to HandlePipes when the positions are adjusted
                        // first.
                        relation = ConnTwoPipesRelation.PlaneDifferent;
                    }
                }
            }
            return relation;
        }

        /**
         * 方法名称:JudgeRelationOfDucts
         * 摘要:判断风管之间的布置关系
         * @ param ductList:风管列表 
         * @ return:关系：①平面平行的平行管 ②平面不平行的平行管
         * ③同中心线的管 ④竖直方向上的立管  
         * ⑤水平方向上的平行管 ⑥连接件无法找到暂时没有区分情况
         */
        public ConnTwoPipesRelation JudgeRelationOfDucts(System.Collections.Generic.List<Duct> listDuct)
        {
            // The duct judge follows the pipe judge, with two differences: there is no
            // three-dimensional tee or cross, and every slope test is exact.
            ConnTwoPipesRelation relation = ConnTwoPipesRelation.Invalid;

            // As for pipes, a count other than two is reordered through SomeMEPCurveOrderBy, and a
            // null or empty result is read as Connected.
            if (listDuct.Count != 2)
            {
                PipeConnectHelp ductConnectHelp = new PipeConnectHelp();
                var orderList = ductConnectHelp.SomeMEPCurveOrderBy<Duct>(listDuct);

                if (orderList == null || orderList.Count == 0)
                {
                    relation = ConnTwoPipesRelation.Connected;
                    return relation;
                }
                else
                {
                    listDuct.Clear();

                    for (int i = 0; i < orderList.Count; i++)
                    {
                        listDuct.Add(orderList[i].Piping);
                    }
                }
            }

            // Three or four ducts that remain after ordering always give Invalid.
            if (listDuct.Count != 2)
            {
                return relation;
            }
            Duct ductInital = listDuct.First();
            Duct ductFinal = listDuct.Last();
            PipeExtend<Duct> ductInitalExtend = new PipeExtend<Duct>(ductInital);
            PipeExtend<Duct> ductFinalExtend = new PipeExtend<Duct>(ductFinal);
            // Half of the summed diameters is the on-curve tolerance, as in the pipe judge.
            double extendDiameter = ductInitalExtend.GetDiameter() + ductFinalExtend.GetDiameter();

            // Any nonzero slope on either duct, compared exactly with 0, gives SlopeDifferent.
            // Unlike the pipe judge, risers are not exempt.
            if (ductInitalExtend.Slope != 0 || ductFinalExtend.Slope != 0)
            {
                relation = ConnTwoPipesRelation.SlopeDifferent;
            }
            else
            {
                // 两根风管首端相互投影点的连线方向
                XYZ inclinePoint = ductFinalExtend.GetProjectPoint(ductInitalExtend.StartConnector.Origin, true);
                // As in the pipe judge, each duct's start point is projected onto the other duct's
                // line. The normalized direction between the projections drives the later tests.
                XYZ beInclinedPoint = ductInitalExtend.GetProjectPoint(ductFinalExtend.StartConnector.Origin, true);

                // Because this vector is normalized, its length is 1 whenever the two projected
                // points differ. The riser branches' length test below can therefore pass only
                // when the points coincide.
                XYZ beInclinedSubtract = beInclinedPoint.Subtract(inclinePoint).Normalize();
                XYZ intersect = null;
                // Two vertical ducts are either collinear or parallel, as for pipes.
                if (ductInitalExtend.IsRiserPipe && ductFinalExtend.IsRiserPipe)//如果是管子竖直摆放
                {
                    if (ductInitalExtend.IsPipingOnLine(ductFinalExtend.Piping))
                    {
                        relation = ConnTwoPipesRelation.VerticalCollineation;
                    }
                    else
                    {
                        relation = ConnTwoPipesRelation.VerticalParallel;
                    }
                }
                else if (ductInitalExtend.IsRiserPipe && !ductFinalExtend.IsRiserPipe)//如果首风管竖直摆放
                {
                    //如果中线相交则考虑下一步关系
                    if (beInclinedSubtract.GetLength() < 0.016404199475065617)
                    {
                        // Same cross, tee and elbow decision as the pipe judge, using the combined
                        // half-diameter tolerance.
                        intersect = ductInitalExtend.IntersectionPoint(false, ductFinalExtend.Piping);
                        if (ductInitalExtend.IsPointOnPipingCurve(intersect, extendDiameter / 2))
                        {
                            if (ductFinalExtend.IsPointOnPipingCurve(intersect, extendDiameter / 2))
                            {
                                relation = ConnTwoPipesRelation.VerticalCross;
                            }
                            else
                            {
                                relation = ConnTwoPipesRelation.VerticalTee;
                            }
                        }
                        else
                        {
                            if (ductFinalExtend.IsPointOnPipingCurve(intersect, extendDiameter / 2))
                            {
                                relation = ConnTwoPipesRelation.VerticalTee;
                            }
                            else
                            {
                                //交点不在任何一根风管上
                                relation = ConnTwoPipesRelation.VerticalElbow;
                            }
                        }
                    }
                    else
                    {
                        // When the mutual projections do not coincide, the riser and the other
                        // duct do not meet, so the pair counts as VerticalDifferent.
                        relation = ConnTwoPipesRelation.VerticalDifferent;
                    }
                }
                else if (!ductInitalExtend.IsRiserPipe && ductFinalExtend.IsRiserPipe)//同上述另外一种情况
                {
                    // Mirror of the previous branch with the final duct as the riser.
                    if (beInclinedSubtract.GetLength() < 0.016404199475065617)
                    {
                        intersect = ductInitalExtend.IntersectionPoint(false, ductFinalExtend.Piping);
                        if (ductInitalExtend.IsPointOnPipingCurve(intersect, extendDiameter / 2))
                        {
                            if (ductFinalExtend.IsPointOnPipingCurve(intersect, extendDiameter / 2))
                            {
                                relation = ConnTwoPipesRelation.VerticalCross;
                            }
                            else
                            {
                                relation = ConnTwoPipesRelation.VerticalTee;
                            }
                        }
                        else
                        {
                            if (ductFinalExtend.IsPointOnPipingCurve(intersect, extendDiameter / 2))
                            {
                                relation = ConnTwoPipesRelation.VerticalTee;
                            }
                            else
                            {
                                relation = ConnTwoPipesRelation.VerticalElbow;
                            }
                        }
                    }
                    else
                    {
                        relation = ConnTwoPipesRelation.VerticalDifferent;
                    }
                }
                else//如果管子水平摆放
                {
                    // For level ducts the parallel and non-parallel cases follow the pipe judge
                    // branch by branch.
                    if (ductInitalExtend.IsParallel(ductFinalExtend.Piping))
                    {
                        if (ductInitalExtend.IsPipingOnLine(ductFinalExtend.Piping))
                        {
                            relation = ConnTwoPipesRelation.PlaneCollineation;
                        }
                        else
                        {
                            //经过投影之后的关系
                            if (Math.Abs(beInclinedSubtract.Z) < 0.0001)
                            {
                                relation = ConnTwoPipesRelation.PlanePlaneParallel;
                            }
                            else if (beInclinedSubtract.IsAlmostEqualTo(XYZ.BasisZ, 0.0001)
                            || beInclinedSubtract.IsAlmostEqualTo(-1 * XYZ.BasisZ, 0.0001))
                            {
                                relation = ConnTwoPipesRelation.PlaneVerticalParallel;
                            }
                            else
                            {
                                relation = ConnTwoPipesRelation.PlaneParallel;
                            }
                        }
                    }
                    else
                    {
                        // A flat projection direction means both ducts lie in one horizontal plane
                        // and their centerlines can meet.
                        if (Math.Abs(beInclinedSubtract.Z) < 0.0001)//如果投影点连线平行于XOY平面
                        {
                            intersect = ductInitalExtend.IntersectionPoint(false, ductFinalExtend.Piping);
                            if (ductInitalExtend.IsPointOnPipingCurve(intersect, extendDiameter / 2))
                            {
                                if (ductFinalExtend.IsPointOnPipingCurve(intersect, extendDiameter / 2))
                                {
                                    if (ductFinalExtend.IsVertical(ductInitalExtend.Piping))
                                    {
                                        relation = ConnTwoPipesRelation.PlaneCross;
                                    }
                                    else
                                    {
                                        relation = ConnTwoPipesRelation.PlaneCrossNoConn;
                                    }
                                }
                                else
                                {
                                    relation = ConnTwoPipesRelation.PlaneTee;
                                }
                            }
                            else
                            {
                                if (ductFinalExtend.IsPointOnPipingCurve(intersect, extendDiameter / 2))
                                {
                                    relation = ConnTwoPipesRelation.PlaneTee;
                                }
                                else
                                {
                                    //交点不在任何一根风管上
                                    Connector firstNearestConn = ductInitalExtend.GetAppropriateConnector(intersect);
                                    Connector secondNearestConn = ductFinalExtend.GetAppropriateConnector(intersect);

                                    XYZ legalA = firstNearestConn.CoordinateSystem.BasisZ;
                                    XYZ legalB = secondNearestConn.CoordinateSystem.BasisZ;
                                    // As in the pipe judge, the angle in degrees between the
                                    // connectors nearest the corner picks the elbow type.
                                    double angle = RevitToolsHelp.GetTwoVectorAngle(legalA, legalB, legalA.CrossProduct(legalB).Normalize()) * 180 / Math.PI;
                                    // Same ranges as in the pipe judge: near 0, 180 or 360 gives
                                    // PlaneOtherElbow, below 90 gives PlaneTwoElbow, and anything
                                    // else gives PlaneElbow.
                                    if ((angle > 175 && angle < 180) || (angle > 355 && angle < 360) || (angle > 0 && angle < 5) || (angle > 180 && angle < 185))
                                    {
                                        relation = ConnTwoPipesRelation.PlaneOtherElbow;
                                    }
                                    else if (angle < 90)
                                    {
                                        relation = ConnTwoPipesRelation.PlaneTwoElbow;
                                    }
                                    else
                                    {
                                        relation = ConnTwoPipesRelation.PlaneElbow;
                                    }
                                }
                            }
                        }
                        else//其他情况
                        {
                            // Non-parallel ducts at different heights are left to
                            // ConnDifferentDuct.
                            relation = ConnTwoPipesRelation.PlaneDifferent;
                        }
                    }
                }
            }
            return relation;
        }


        /**
         * 方法名称:ConnTwoDucts
         * 摘要:连接两个风管
         * @ param pipeList:风管列表
         * @ param bl:标记两根风管相互连接的样式
         * @ return 是否成功连接
         */
        public bool ConnTwoDucts(System.Collections.Generic.List<Duct> listDuct, bool bl = true)
        {
            // Used for the routes built from a single connector. It differs from ConnDuctToDuct
            // only in its tee case, which honors bl, and in writing no message for the
            // three-dimensional relations.
            bool connResult = false;
            // The relation is judged before the validity checks, and JudgeRelationOfDucts may
            // reorder listDuct, so the extensions below wrap the reordered first and last ducts.
            ConnTwoPipesRelation relation = JudgeRelationOfDucts(listDuct);
            PipeExtend<Duct> initalExtend = null;
            PipeExtend<Duct> finalExtend = null;
            // The extensions stay null unless the list holds at least two ducts and its first and
            // last are still valid elements.
            if (listDuct != null && listDuct.Count >= 2 && listDuct.First().IsValidObject && listDuct.Last().IsValidObject)
            {
                // 提取两个风管
                initalExtend = new PipeExtend<Duct>(listDuct.First());
                finalExtend = new PipeExtend<Duct>(listDuct.Last());
            }

            switch (relation)
            {
                // The relations refused without any attempt write their message here. Connected
                // returns false with no message.
                case ConnTwoPipesRelation.Invalid:
                    strErrorHint = "不符合连接规则!";
                    break;
                case ConnTwoPipesRelation.Connected:
                    break;
                case ConnTwoPipesRelation.VerticalCollineation:
                case ConnTwoPipesRelation.PlaneCollineation:
                    connResult = ConnCollineationDuct(initalExtend, finalExtend);
                    break;
                case ConnTwoPipesRelation.VerticalParallel:
                case ConnTwoPipesRelation.PlanePlaneParallel:
                    connResult = ConnParallelDuct(initalExtend, finalExtend);
                    break;
                case ConnTwoPipesRelation.VerticalElbow:
                case ConnTwoPipesRelation.PlaneElbow:
                    connResult = ConnVerticalElbowDuct(initalExtend, finalExtend);
                    break;
                case ConnTwoPipesRelation.VerticalCross:
                case ConnTwoPipesRelation.PlaneCross:
                    connResult = ConnCrossDuct(initalExtend, finalExtend);
                    break;
                // Ducts that do not meet, or that are stacked directly above each other, are
                // joined along their common perpendicular.
                case ConnTwoPipesRelation.VerticalDifferent:
                case ConnTwoPipesRelation.PlaneVerticalParallel:
                case ConnTwoPipesRelation.PlaneDifferent:
                    connResult = ConnDifferentDuct(initalExtend, finalExtend);
                    break;
                case ConnTwoPipesRelation.PlaneParallel:
                    connResult = ConnParallelPlaneDuct(initalExtend, finalExtend);
                    break;
                // Both elbow relations that cannot be joined by a single elbow are refused for
                // ducts.
                case ConnTwoPipesRelation.PlaneTwoElbow:
                case ConnTwoPipesRelation.PlaneOtherElbow:
                    connResult = false;
                    strErrorHint = "不符合连接规则!";
                    break;
                // Tee relations go to ConnDuctTeeWithStyle, and bl decides which duct is treated
                // as the run.
                case ConnTwoPipesRelation.VerticalTee:
                case ConnTwoPipesRelation.PlaneTee:
                    connResult = ConnDuctTeeWithStyle(initalExtend, finalExtend, bl);
                    break;
                case ConnTwoPipesRelation.SlopeDifferent:
                    connResult = false;
                    strErrorHint = "两个连接风管反向有坡度";
                    break;
                case ConnTwoPipesRelation.PlaneCrossNoConn:
                    connResult = false;
                    strErrorHint = "两根管线相交在垂线所在的竖直平面外，且垂直平面平行于XOY平面,无法使用四通件连接";
                    break;
                // The three-dimensional relations return false here with strErrorHint unchanged.
                case ConnTwoPipesRelation.ThreeDTee:
                    break;
                case ConnTwoPipesRelation.ThreeDCross:
                    break;
            }

            return connResult;

        }

        /**
         * 方法名称:ConnDuctTeeWithStyle
         * 摘要:按连接样式整理风管三通的连接数据
         * @ param initalExtend:首风管的扩展类
         * @ param finalExtend:尾风管的扩展类
         * @ param bl:标记两根风管相互连接的样式
         * @ return 是否成功连接
         */
        private bool ConnDuctTeeWithStyle(PipeExtend<Duct> initalExtend, PipeExtend<Duct> finalExtend, bool bl = true)
        {
            // bl swaps the roles of the two ducts in the lists built below.
            bool flag = false;
            List<Duct> tempList = new List<Duct>();
            List<XYZ> tempPointList = new List<XYZ>();
            // With bl true, the final duct is listed once and the initial duct twice, and the
            // points are the initial duct's midpoint followed by the final duct's two ends. With
            // bl false the roles are mirrored.
            if (bl)
            {
                tempList.Add(finalExtend.Piping);
                tempList.Add(initalExtend.Piping);
                tempList.Add(initalExtend.Piping);

                tempPointList.Add((initalExtend.StartConnector.Origin + initalExtend.EndConnector.Origin) / 2);
                tempPointList.Add(finalExtend.StartConnector.Origin);
                tempPointList.Add(finalExtend.EndConnector.Origin);
            }
            else
            {
                tempList.Add(initalExtend.Piping);
                tempList.Add(finalExtend.Piping);
                tempList.Add(finalExtend.Piping);

                tempPointList.Add((finalExtend.StartConnector.Origin + finalExtend.EndConnector.Origin) / 2);
                tempPointList.Add(initalExtend.StartConnector.Origin);
                tempPointList.Add(initalExtend.EndConnector.Origin);
            }

            DuctConnectHelp teeConnectHelp = new DuctConnectHelp();
            ConnectDuctManage connNET = new ConnectDuctManage();

            return flag;
        }

        /**
        * 方法名称:ConnDuctToDuct
        * 摘要:连接两个风管
        * @ param listDuct:风管列表
        * @ return:是否成功连接
        */
        public bool ConnDuctToDuct(System.Collections.Generic.List<Duct> listDuct)
        {
            // Entry point used by Execute for duct selections. It dispatches the judged relation
            // to the duct helpers and writes a message for every refused case.
            bool connResult = false;
            // listDuct here is the parameter, which hides the field. The judge may reorder it in
            // place.
            ConnTwoPipesRelation relation = JudgeRelationOfDucts(listDuct);
            PipeExtend<Duct> initalExtend = null;
            PipeExtend<Duct> finalExtend = null;
            if (listDuct != null && listDuct.Count >= 2 && listDuct.First().IsValidObject && listDuct.Last().IsValidObject)
            {
                // 提取两个风管
                initalExtend = new PipeExtend<Duct>(listDuct.First());
                finalExtend = new PipeExtend<Duct>(listDuct.Last());
            }
            switch (relation)
            {
                case ConnTwoPipesRelation.Invalid:
                    strErrorHint = "不符合连接规则!";
                    break;
                case ConnTwoPipesRelation.Connected:
                    break;
                case ConnTwoPipesRelation.VerticalCollineation:
                case ConnTwoPipesRelation.PlaneCollineation:
                    connResult = ConnCollineationDuct(initalExtend, finalExtend);
                    break;
                case ConnTwoPipesRelation.VerticalParallel:
                case ConnTwoPipesRelation.PlanePlaneParallel:
                    connResult = ConnParallelDuct(initalExtend, finalExtend);
                    break;
                case ConnTwoPipesRelation.VerticalElbow:
                case ConnTwoPipesRelation.PlaneElbow:
                    connResult = ConnVerticalElbowDuct(initalExtend, finalExtend);
                    break;
                case ConnTwoPipesRelation.VerticalCross:
                case ConnTwoPipesRelation.PlaneCross:
                    connResult = ConnCrossDuct(initalExtend, finalExtend);
                    break;
                case ConnTwoPipesRelation.VerticalDifferent:
                case ConnTwoPipesRelation.PlaneVerticalParallel:
                case ConnTwoPipesRelation.PlaneDifferent:
                    connResult = ConnDifferentDuct(initalExtend, finalExtend);
                    break;
                case ConnTwoPipesRelation.PlaneParallel:
                    connResult = ConnParallelPlaneDuct(initalExtend, finalExtend);
                    break;
                case ConnTwoPipesRelation.PlaneTwoElbow:
                case ConnTwoPipesRelation.PlaneOtherElbow:
                    connResult = false;
                    strErrorHint = "不符合连接规则!";
                    break;
                // Tees here use ConnColliTeeDuct, which splits whichever duct the centerline
                // intersection crosses.
                case ConnTwoPipesRelation.VerticalTee:
                case ConnTwoPipesRelation.PlaneTee:
                    connResult = ConnColliTeeDuct(initalExtend, finalExtend);
                    break;
                case ConnTwoPipesRelation.SlopeDifferent:
                    connResult = false;
                    strErrorHint = "两个连接风管反向有坡度";
                    break;
                case ConnTwoPipesRelation.PlaneCrossNoConn:
                    connResult = false;
                    strErrorHint = "两根管线相交在垂线所在的竖直平面外，且垂直平面平行于XOY平面,无法使用四通件连接";
                    break;
                // Three-dimensional duct relations are refused with a message.
                case ConnTwoPipesRelation.ThreeDTee:
                case ConnTwoPipesRelation.ThreeDCross:
                    connResult = false;
                    strErrorHint = "风管暂不支持三维三通或四通连接";
                    break;
            }

            return connResult;
        }

        /**
        * 方法名称:ConnTwoPipes
        * 摘要:连接两个管道
        * @ param pipeList:管道列表
        * @ return:是否成功连接
        */
        public bool ConnTwoPipes(System.Collections.Generic.List<Pipe> listPipe)
        {
            // Entry point for pipes, also reused by the single-connector routes. It dispatches the
            // judged relation to the pipe helpers.
            bool connResult = false;
            ConnTwoPipesRelation relation = JudgeRelationOfPipes(listPipe);
            PipeExtend<Pipe> initalExtend = null;
            PipeExtend<Pipe> finalExtend = null;
            if (listPipe != null && listPipe.Count >= 2 && listPipe.First().IsValidObject && listPipe.Last().IsValidObject)
            {
                // 提取两个管道
                initalExtend = new PipeExtend<Pipe>(listPipe.First());
                finalExtend = new PipeExtend<Pipe>(listPipe.Last());
            }

            // A fresh helper serves only the two three-dimensional cases. The other cases use the
            // shared pipeConnectHelp field inside the helpers.
            PipeConnectHelp pipeConnect = new PipeConnectHelp();
            switch (relation)
            {
                case ConnTwoPipesRelation.Invalid:
                    strErrorHint = "不符合连接规则!";
                    break;
                case ConnTwoPipesRelation.Connected:
                    break;
                case ConnTwoPipesRelation.VerticalCollineation:
                case ConnTwoPipesRelation.PlaneCollineation:
                    connResult = ConnCollineationPipe(initalExtend, finalExtend);
                    break;
                case ConnTwoPipesRelation.VerticalParallel:
                case ConnTwoPipesRelation.PlanePlaneParallel:
                    connResult = ConnParallelPipe(initalExtend, finalExtend);
                    break;
                case ConnTwoPipesRelation.VerticalElbow:
                case ConnTwoPipesRelation.PlaneElbow:
                    connResult = ConnVerticalElbowPipe(initalExtend, finalExtend);
                    break;
                case ConnTwoPipesRelation.VerticalTee:
                    connResult = ConnColliTeePipe(initalExtend, finalExtend);
                    break;
                case ConnTwoPipesRelation.VerticalCross:
                case ConnTwoPipesRelation.PlaneCross:
                    connResult = ConnCrossPipe(initalExtend, finalExtend);
                    break;
                case ConnTwoPipesRelation.VerticalDifferent:
                case ConnTwoPipesRelation.PlaneVerticalParallel:
                case ConnTwoPipesRelation.PlaneDifferent:
                    connResult = ConnDifferentPipe(initalExtend, finalExtend);
                    break;
                case ConnTwoPipesRelation.PlaneParallel:
                    connResult = ConnParallelPlanePipe(initalExtend, finalExtend);
                    break;
                // Pipes meeting at an acute virtual corner are joined with a short link pipe and
                // two elbows.
                case ConnTwoPipesRelation.PlaneTwoElbow:
                    connResult = ConnPipePlanHaveAngle(initalExtend, finalExtend);
                    break;
                case ConnTwoPipesRelation.PlaneOtherElbow:
                    connResult = false;
                    strErrorHint = "是管道中心线在XOY平面，但不相交则返回负一";
                    break;
                case ConnTwoPipesRelation.PlaneTee:
                    connResult = ConnColliTeePipe(initalExtend, finalExtend);
                    break;
                // Sloped pipes get their own routine. It receives the list as well, because the
                // slope helper works on the pipes themselves.
                case ConnTwoPipesRelation.SlopeDifferent:
                    connResult = ConnSlopePipes(initalExtend, finalExtend, listPipe);
                    break;
                case ConnTwoPipesRelation.PlaneCrossNoConn:
                    connResult = false;
                    strErrorHint = "两根管线相交在垂线所在的竖直平面外，且垂直平面平行于XOY平面,无法使用四通件连接";
                    break;
                // For the three-dimensional tee the judge has already reordered listPipe so that
                // the through pipe comes first.
                case ConnTwoPipesRelation.ThreeDTee:

                    pipeConnect.NewThreeDTeeFitting(listPipe, ref strErrorHint);

                    // Success is read from strErrorHint being null or empty after the call. Any
                    // text left in the field before the call therefore also gives false, unless
                    // the helper clears it.
                    if (string.IsNullOrEmpty(strErrorHint))
                    {
                        connResult = true;
                    }
                    break;
                case ConnTwoPipesRelation.ThreeDCross:
                    pipeConnect.NewThreeDCrossFitting(listPipe, ref strErrorHint);

                    if (string.IsNullOrEmpty(strErrorHint))
                    {
                        connResult = true;
                    }
                    break;
            }

            return connResult;
        }

        /**
         * 方法名称:ConnPipePlanHaveAngle
         * 摘要:连接管道在XY平面上存在夹角（没有平行也没有相交）的情况，自动生成连接管和两个弯头
         * @ param initalExtend:首管道的扩展类
         * @ param finalExtend:尾管道的扩展类
         * @ return:是否成功连接
         */
        private bool ConnPipePlanHaveAngle(PipeExtend<Pipe> initalExtend, PipeExtend<Pipe> finalExtend)
        {
            // Joins two pipes whose centerlines meet at an angle beyond both pipes' ends. A short
            // link pipe is placed across the corner, with one elbow to each pipe.
            bool connResult = false;
            try
            {
                // The intersection is the virtual corner. The connectors closest to it and
                // farthest from it on each pipe are taken, with the flag choosing which one.
                XYZ intersectionPoint = initalExtend.IntersectionPoint(finalExtend.Piping);
                Connector aaConn = initalExtend.GetCloseConnector(intersectionPoint, false);
                Connector aaeConn = initalExtend.GetCloseConnector(intersectionPoint, true);
                Connector beeConn = finalExtend.GetCloseConnector(intersectionPoint, false);
                Connector beeeConn = finalExtend.GetCloseConnector(intersectionPoint, true);
                // The angle between the two near connectors' outward directions, in radians, sets
                // how far along the bisector the link pipe sits.
                double angle = RevitToolsHelp.GetTwoVectorAngle(aaConn.CoordinateSystem.BasisZ, beeConn.CoordinateSystem.BasisZ, aaConn.CoordinateSystem.BasisZ.CrossProduct(beeConn.CoordinateSystem.BasisZ).Normalize());
                // The clearance is 1.5 times the sum of both diameters. Example: 0.1 and 0.1 give
                // 0.3.
                double diameter = (initalExtend.GetDiameter() + finalExtend.GetDiameter()) * 3 / 2;
                // The link's center lies at clearance / tan(angle / 2) from the corner. Example:
                // an angle of π/3 gives tan(π/6) ≈ 0.577, so 0.3 / 0.577 ≈ 0.52.
                double distance = diameter / Math.Tan(angle / 2);
                // t is the bisector of the far connectors' directions, n is the normal of the
                // plane of the two pipes, and s lies in that plane at right angles to t.
                XYZ t = aaeConn.CoordinateSystem.BasisZ.Add(beeeConn.CoordinateSystem.BasisZ).Normalize();
                XYZ n = aaConn.CoordinateSystem.BasisZ.CrossProduct(beeConn.CoordinateSystem.BasisZ).Normalize();
                XYZ s = n.CrossProduct(t).Normalize();
                XYZ change = intersectionPoint.Add(distance * t);
                // The link runs from change + clearance·s to change − clearance·s, so its length
                // is twice the clearance. Example: 0.6 for a clearance of 0.3.
                XYZ addPoint = change.Add(diameter * s);
                XYZ subtractPoint = change.Subtract(diameter * s);

                Pipe newPipe = RevitToolsHelp.NewPipe(finalExtend.Piping, addPoint, subtractPoint);
                // The link takes the smaller of the two diameters. Example: 0.1 and 0.2 give 0.1.
                double diameterTwo = initalExtend.GetDiameter() < finalExtend.GetDiameter() ? initalExtend.GetDiameter() : finalExtend.GetDiameter();
                Autodesk.Revit.DB.Parameter parameter = newPipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
                parameter.Set(diameterTwo);
                doc.Regenerate();
                PipeExtend<Pipe> pipeExtendNew = new PipeExtend<Pipe>(newPipe);
                // Which link end faces the initial pipe is decided by whether the link's start
                // lies on the initial pipe's line. Each end then gets an elbow to the matching
                // near connector.
                if (initalExtend.IsPointOnPipingLine(pipeExtendNew.StartConnector.Origin))
                {
                    doc.Create.NewElbowFitting(pipeExtendNew.StartConnector.Connector, aaConn);
                    doc.Create.NewElbowFitting(pipeExtendNew.EndConnector.Connector, beeConn);
                }
                else
                {
                    doc.Create.NewElbowFitting(pipeExtendNew.EndConnector.Connector, aaConn);
                    doc.Create.NewElbowFitting(pipeExtendNew.StartConnector.Connector, beeConn);
                }
                connResult = true;
            }
            catch (Exception)
            {
                // Exceptions propagate unchanged to the caller, so this method reports failure
                // only by throwing.
                throw;
            }
            return connResult;
        }

        /**
         * 方法名称:ConnDifferentPipe
         * 摘要:连接高低不同的管道，沿两管中心线公垂线新建连接管
         * @ param initalExtend:首管道的扩展类
         * @ param finalExtend:尾管道的扩展类
         * @ return:是否成功连接
         */
        private bool ConnDifferentPipe(PipeExtend<Pipe> initalExtend, PipeExtend<Pipe> finalExtend)
        {
            // Joins two pipes that do not meet with a link along their common perpendicular,
            // connected to each pipe by the shared helper.
            bool connResult = false;
            try
            {
                // 首末管道中心线公垂线的两个端点
                XYZ aMid = RevitToolsHelp.GetDLineP(initalExtend.StartConnector.Origin, initalExtend.EndConnector.Origin, finalExtend.StartConnector.Origin, finalExtend.EndConnector.Origin);
                // The two GetDLineP calls swap the pipe order and give the two ends of the link,
                // one per pipe.
                XYZ bMid = RevitToolsHelp.GetDLineP(finalExtend.StartConnector.Origin, finalExtend.EndConnector.Origin, initalExtend.StartConnector.Origin, initalExtend.EndConnector.Origin);
                double distance = aMid.DistanceTo(bMid);
                double diameter = finalExtend.GetDiameter() + initalExtend.GetDiameter();
                // Example: diameters 0.1 and 0.2 need a link at least 2 × 0.3 = 0.6 long. Anything
                // shorter is refused before any element is created.
                if (distance < diameter * 2)//设置长度需要长过两个管道直径之和的两倍
                {
                    connResult = false;
                    strErrorHint = "投影点之间的距离太短(小于两倍直径之和)，无法进行插入，请手动设置间距";
                    return connResult;
                }
                // The link takes the smaller diameter, so the fittings at both ends step down
                // toward it.
                double newDiameter = finalExtend.GetDiameter() < initalExtend.GetDiameter() ? finalExtend.GetDiameter() : initalExtend.GetDiameter();
                Pipe newPipe = RevitToolsHelp.NewPipe(finalExtend.Piping, aMid, bMid);
                Autodesk.Revit.DB.Parameter parameter = newPipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
                parameter.Set(newDiameter);
                doc.Regenerate();
                RotateFamilyHelp pipeRotateUtils = new RotateFamilyHelp();
                // MovePiping acts on the link after regeneration and before either connection is
                // made.
                pipeRotateUtils.MovePiping(newPipe);
                List<Pipe> listAData = new List<Pipe> { initalExtend.Piping, newPipe };
                List<Pipe> listBData = new List<Pipe> { finalExtend.Piping, newPipe };
                // && short-circuits, so the second connection is not attempted when the first one
                // fails.
                if (pipeConnectHelp.NewSomeConnect(listAData) && pipeConnectHelp.NewSomeConnect(listBData))
                {
                    connResult = true;
                }
                else
                {
                    connResult = false;
                    strErrorHint = "创建弯头失败！";
                }
            }
            catch (Exception ex)
            {
                connResult = false;
                strErrorHint = ex.Message;
            }
            return connResult;
        }

        /**
         * 方法名称:ConnDifferentDuct
         * 摘要:连接高低不同的风管，沿两风管中心线公垂线新建连接风管
         * @ param initalExtend:首风管的扩展类
         * @ param finalExtend:尾风管的扩展类
         * @ return:是否成功连接
         */
        private bool ConnDifferentDuct(PipeExtend<Duct> initalExtend, PipeExtend<Duct> finalExtend)
        {
            // Duct version of ConnDifferentPipe, with a common-perpendicular link and the same
            // length rule. There is no MovePiping step.
            bool connResult = false;
            try
            {
                // 首末风管中心线公垂线的两个端点
                XYZ dMid = RevitToolsHelp.GetDLineP(initalExtend.StartConnector.Origin, initalExtend.EndConnector.Origin, finalExtend.StartConnector.Origin, finalExtend.EndConnector.Origin);
                XYZ eMid = RevitToolsHelp.GetDLineP(finalExtend.StartConnector.Origin, finalExtend.EndConnector.Origin, initalExtend.StartConnector.Origin, initalExtend.EndConnector.Origin);
                double distance = dMid.DistanceTo(eMid);
                double diameter = finalExtend.GetDiameter() + initalExtend.GetDiameter();
                if (distance < diameter * 2)//设置长度需要长过两个风管直径之和的两倍
                {
                    connResult = false;
                    strErrorHint = "投影点之间的距离太短(小于两倍直径之和)，无法进行插入，请手动设置间距";
                    return connResult;
                }
                // The smaller duct by GetDiameter supplies the link's width and height, or its
                // diameter.
                PipeExtend<Duct> newPipeExtend = finalExtend.GetDiameter() < initalExtend.GetDiameter() ? finalExtend : initalExtend;
                Duct newPipe = RevitToolsHelp.NewDuct(finalExtend.Piping, dMid, eMid);

                SetDuctParameter(newPipe, newPipeExtend);
                doc.Regenerate();
                List<Duct> listAData = new List<Duct> { initalExtend.Piping, newPipe };
                List<Duct> listBData = new List<Duct> { finalExtend.Piping, newPipe };
                // As in the pipe version, the second connection runs only when the first one
                // succeeds.
                if (ductConnectHelp.NewSomeConnect(listAData) && ductConnectHelp.NewSomeConnect(listBData))
                {
                    connResult = true;
                }
                else
                {
                    connResult = false;
                    strErrorHint = "创建弯头失败！";
                }
            }
            catch (Exception ex)
            {
                connResult = false;
                strErrorHint = ex.Message;
            }
            return connResult;
        }

        /**
         * 方法名称:ConnParallelPlanePipe
         * 摘要:连接平面内平行但不同高的管道
         * @ param initalExtend:首管道的扩展类
         * @ param finalExtend:尾管道的扩展类
         * @ return:是否成功连接
         */
        private bool ConnParallelPlanePipe(PipeExtend<Pipe> initalExtend, PipeExtend<Pipe> finalExtend)
        {
            // Joins parallel pipes that are offset both sideways and in height. The vertical gap
            // must be large enough, and how their ends project onto each other picks the routing.
            bool connResult = false;
            try
            {
                // aProject is the point GetProjectPoint returns for the final pipe's start on the
                // initial pipe's line. The vertical through it is then used to split the offset.
                XYZ aProject = initalExtend.GetProjectPoint(finalExtend.StartConnector.Origin, true);
                LineExtend cLineExtend = new LineExtend(aProject, aProject.Add(new XYZ(0, 0, 1)));
                cLineExtend.MakeUnBound();
                //尾管道首端在过投影点竖直线上的投影点
                XYZ bProject = cLineExtend.GetProject(finalExtend.StartConnector.Origin);
                // 两投影点之间的竖直距离
                double distance = aProject.DistanceTo(bProject);
                //线线之间的水平距离
                double move = bProject.DistanceTo(finalExtend.StartConnector.Origin);
                // The vertical gap is checked against twice the summed diameters. Example: a gap
                // of 2 with diameters 0.1 and 0.1 passes, because 2 ≥ 0.4.
                double diameter = finalExtend.GetDiameter() + initalExtend.GetDiameter();
                // 判断设置长度是否足够
                if (distance < diameter * 2)
                {
                    // The method returns before creating anything, so a refusal leaves the
                    // document as it was.
                    connResult = false;
                    strErrorHint = "投影点之间的距离太短(小于两倍直径之和)，无法进行插入，请手动设置间距";
                    return connResult;
                }
                // moveTarget is the smaller diameter and becomes the size of every new pipe.
                double moveTarget = finalExtend.GetDiameter() < initalExtend.GetDiameter() ? finalExtend.GetDiameter() : initalExtend.GetDiameter();

                // Flag 0: one pipe's ends both project onto the other (ConnTStick). Flag 1: one
                // end of the final pipe projects onto the initial pipe (ConnTileTextTPipe). Flag
                // 2: neither (ConnMiddlePipe).
                switch (JudgeWhenPipeIntersec(initalExtend, finalExtend))
                {
                    case 0:
                        connResult = ConnTStick(moveTarget, initalExtend, finalExtend);
                        break;
                    case 1:
                        connResult = ConnTileTextTPipe(moveTarget, initalExtend, finalExtend);
                        break;
                    case 2:
                        connResult = ConnMiddlePipe(moveTarget, initalExtend, finalExtend);
                        break;
                }
            }
            catch (Exception)
            {
                throw;
            }
            return connResult;
        }

        /**
         * 方法名称:ConnParallelPlaneDuct
         * 摘要:连接平面内平行但不同高的风管
         * @ param initalExtend:首风管的扩展类
         * @ param finalExtend:尾风管的扩展类
         * @ return:是否成功连接
         */
        private bool ConnParallelPlaneDuct(PipeExtend<Duct> initalExtend, PipeExtend<Duct> finalExtend)
        {
            // Duct version of ConnParallelPlanePipe. Ducts must clear the limit both vertically
            // and sideways.
            bool connResult = false;
            try
            {
                XYZ aProject = initalExtend.GetProjectPoint(finalExtend.StartConnector.Origin, true);
                LineExtend cLineExtend = new LineExtend(aProject, aProject.Add(new XYZ(0, 0, 1)));
                cLineExtend.MakeUnBound();
                // bProject shares aProject's X and Y and has the final duct's start height, so
                // distance is the vertical gap and move is the horizontal gap.
                XYZ bProject = cLineExtend.GetProject(finalExtend.StartConnector.Origin);
                double distance = aProject.DistanceTo(bProject);
                double move = bProject.DistanceTo(finalExtend.StartConnector.Origin);
                double diameter = finalExtend.GetDiameter() + initalExtend.GetDiameter();
                if (distance < diameter * 2)
                {
                    connResult = false;
                    strErrorHint = "投影点之间的距离太短(小于两倍直径之和)，无法进行插入，请手动设置间距";
                    return connResult;
                }
                // Example: with widths summing to 1.0, both the vertical and the horizontal gap
                // must be at least 2.0.
                if (move < diameter * 2)
                {
                    connResult = false;
                    strErrorHint = "投影点之间的距离太短(小于两倍直径之和)，无法进行插入，请手动设置间距";
                    return connResult;
                }
                // The smaller duct supplies the size of every new duct in the chosen routing.
                PipeExtend<Duct> newPipeExtend = finalExtend.GetDiameter() < initalExtend.GetDiameter() ? finalExtend : initalExtend;
                // Same flag meanings as for pipes, each handled by a duct routine that builds a
                // single new duct with two elbows.
                switch (JudgeWhenDuctIntersec(initalExtend, finalExtend))
                {
                    case 0:
                        connResult = ConnTeeByZNewMoveDuct(initalExtend, finalExtend, newPipeExtend, true);
                        break;
                    case 1:
                        connResult = ConnTileTextDuct(initalExtend, finalExtend, newPipeExtend, true);
                        break;
                    case 2:
                        connResult = ConnClosestEndDuct(initalExtend, finalExtend, newPipeExtend, true);
                        break;
                }
            }
            catch (Exception)
            {
                throw;
            }
            return connResult;
        }

        /**
         * 方法名称:ConnCollineationPipe
         * 摘要:连接同中心线的管道
         * @ param initalExtend:首管道的扩展类
         * @ param finalExtend:尾管道的扩展类
         * @ return:是否成功连接
         */
        private bool ConnCollineationPipe(PipeExtend<Pipe> initalExtend, PipeExtend<Pipe> finalExtend)
        {
            // Collinear pipes are joined only when they do not overlap. Equal diameters are merged
            // into one pipe, and unequal ones get a transition.
            bool connResult = false;
            try
            {
                // Flag 0 means one pipe's ends both project onto the other, that is, they overlap
                // along the line. The method reports this and does nothing.
                switch (JudgeWhenPipeIntersec(initalExtend, finalExtend))
                {
                    case 0:
                        connResult = false;
                        strErrorHint = "两根管道已经连接";
                        break;
                    case 1:
                    case 2:
                        // 等径处理
                        if (Math.Abs(finalExtend.GetDiameter() - initalExtend.GetDiameter()) < 0.001)
                        {
                            // Diameters agreeing within 0.001 let Combine merge the final pipe
                            // into the initial one instead of adding a fitting.
                            initalExtend.Combine(finalExtend.Piping);
                            connResult = true;
                        }
                        else
                        {
                            // 异径处理
                            IList<Pipe> listElem = new List<Pipe>();
                            listElem.Add(initalExtend.Piping);
                            listElem.Add(finalExtend.Piping);
                            // The shared helper receives both pipes and reports its own failures
                            // through strErrorHint.
                            FamilyInstance fi = pipeConnectHelp.NewTransitionFitting(listElem, ref strErrorHint);
                            if (fi != null)
                            {
                                connResult = true;
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                connResult = false;
                strErrorHint = ex.Message;
            }
            return connResult;
        }

        /**
         * 方法名称:ConnCollineationDuct
         * 摘要:连接同中心线的风管
         * @ param initalExtend:首风管的扩展类
         * @ param finalExtend:尾风管的扩展类
         * @ return:是否成功连接
         */
        private bool ConnCollineationDuct(PipeExtend<Duct> initalExtend, PipeExtend<Duct> finalExtend)
        {
            // Duct version of ConnCollineationPipe. Merging also requires width and height, or
            // diameter, to match.
            bool connResult = false;
            try
            {
                switch (JudgeWhenDuctIntersec(initalExtend, finalExtend))
                {
                    case 0:
                        connResult = false;
                        strErrorHint = "两根管道已经连接";
                        break;
                    case 1:
                    case 2:
                        // 等径处理
                        if (Math.Abs(initalExtend.GetDiameter() - finalExtend.GetDiameter()) < 0.001)
                        {
                            // When GetDiameter matches but width or height differ, nothing is
                            // merged, and the method returns false without a message.
                            if (Math.Abs(initalExtend.GetWeightOrDiameter() - finalExtend.GetWeightOrDiameter()) < 0.001
                                && Math.Abs(initalExtend.GetHeightOrDiameter() - finalExtend.GetHeightOrDiameter()) < 0.001)
                            {
                                initalExtend.Combine(finalExtend.Piping);
                                connResult = true;
                            }
                        }
                        else
                        {
                            // 异径处理
                            IList<Duct> listElem = new List<Duct>();
                            listElem.Add(initalExtend.Piping);
                            listElem.Add(finalExtend.Piping);
                            // Differently sized ducts get a transition from the shared duct
                            // helper.
                            FamilyInstance fi = ductConnectHelp.NewTransitionFitting(listElem);
                            if (fi != null)
                            {
                                connResult = true;
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                connResult = false;
                strErrorHint = ex.Message;
            }
            return connResult;
        }

        /**
         * 方法名称:ConnVerticalElbowPipe
         * 摘要:用弯头连接两根管道
         * @ param initalExtend:首管道的扩展类
         * @ param finalExtend:尾管道的扩展类
         * @ return:是否成功连接
         */
        private bool ConnVerticalElbowPipe(PipeExtend<Pipe> initalExtend, PipeExtend<Pipe> finalExtend)
        {
            // Passes both pipes and their midpoints to the shared helper, which places the elbow.
            bool connResult = false;
            try
            {
                // The midpoints serve as pick points, one per pipe, in the same order as the pipe
                // list.
                IList<Pipe> pipeList = new List<Pipe> { initalExtend.Piping, finalExtend.Piping };
                IList<XYZ> pointList = new List<XYZ>
                {
                    initalExtend.StartConnector.Origin.Add(initalExtend.EndConnector.Origin) / 2,
                    finalExtend.StartConnector.Origin.Add(finalExtend.EndConnector.Origin) / 2
                };
                FamilyInstance fi = pipeConnectHelp.NewElbowFitting(pipeList, pointList, ref strErrorHint);
                if (fi != null)
                {
                    connResult = true;
                }
            }
            catch (Exception ex)
            {
                strErrorHint = ex.Message;
                connResult = false;
            }
            return connResult;
        }

        /**
         * 方法名称:ConnVerticalElbowDuct
         * 摘要:用弯头连接两根风管
         * @ param initalExtend:首风管的扩展类
         * @ param finalExtend:尾风管的扩展类
         * @ return:是否成功连接
         */
        private bool ConnVerticalElbowDuct(PipeExtend<Duct> initalExtend, PipeExtend<Duct> finalExtend)
        {
            // The shared duct helper creates the elbow from the two ducts alone and writes its
            // failure message into strErrorHint.
            bool connResult = false;
            try
            {
                IList<Duct> ductList = new List<Duct> { initalExtend.Piping, finalExtend.Piping };
                IList<XYZ> elbowPointList = new List<XYZ>
                {
                    initalExtend.StartConnector.Origin.Add(initalExtend.EndConnector.Origin) / 2,
                    finalExtend.StartConnector.Origin.Add(finalExtend.EndConnector.Origin) / 2
                };
                connResult = ductConnectHelp.NewElbowFitting(ductList, ref strErrorHint);
            }
            catch (Exception ex)
            {
                strErrorHint = ex.Message;
                connResult = false;
            }
            return connResult;
        }

        /**
         * 方法名称:ConnCrossPipe
         * 摘要:用四通连接相交且互相垂直的管线
         * @ param initalExtend:首管道的扩展类
         * @ param finalExtend:尾管道的扩展类
         * @ return:是否成功连接
         */
        private bool ConnCrossPipe(PipeExtend<Pipe> initalExtend, PipeExtend<Pipe> finalExtend)
        {
            // A cross needs the two pipes to be perpendicular. Any other crossing angle is refused
            // before anything is created.
            bool connResult = false;
            if (!initalExtend.IsVertical(finalExtend.Piping))
            {
                connResult = false;
                strErrorHint = "两根管线不共线";
                return connResult;
            }
            try
            {
                // Each pipe is listed twice with its midpoint twice, giving the helper four branch
                // entries for the four arms of the cross.
                IList<Pipe> listElem = new List<Pipe>();
                listElem.Add(initalExtend.Piping);
                listElem.Add(initalExtend.Piping);
                listElem.Add(finalExtend.Piping);
                listElem.Add(finalExtend.Piping);
                IList<XYZ> listPoint = new List<XYZ>();
                listPoint.Add(initalExtend.StartConnector.Origin.Add(initalExtend.EndConnector.Origin) / 2);
                listPoint.Add(initalExtend.StartConnector.Origin.Add(initalExtend.EndConnector.Origin) / 2);
                listPoint.Add(finalExtend.StartConnector.Origin.Add(finalExtend.EndConnector.Origin) / 2);
                listPoint.Add(finalExtend.StartConnector.Origin.Add(finalExtend.EndConnector.Origin) / 2);
                FamilyInstance fi = pipeConnectHelp.NewCrossFitting(listElem, listPoint, string.Empty, ref strErrorHint);
                if (fi != null)
                {
                    connResult = true;
                }
            }
            catch (Exception ex)
            {
                strErrorHint = ex.Message;
                connResult = false;
            }
            return connResult;
        }

        /**
         * 方法名称:ConnCrossDuct
         * 摘要:用四通连接相交且互相垂直的风管
         * @ param initalExtend:首风管的扩展类
         * @ param finalExtend:尾风管的扩展类
         * @ return:是否成功连接
         */
        private bool ConnCrossDuct(PipeExtend<Duct> initalExtend, PipeExtend<Duct> finalExtend)
        {
            // Duct cross: the same perpendicular check as for pipes. The helper receives each duct
            // twice and a null point.
            bool connResult = false;
            if (!initalExtend.IsVertical(finalExtend.Piping))
            {
                connResult = false;
                strErrorHint = "两根管线不共线";
                return connResult;
            }
            try
            {
                IList<Duct> listElem = new List<Duct>();
                listElem.Add(initalExtend.Piping);
                listElem.Add(initalExtend.Piping);
                listElem.Add(finalExtend.Piping);
                listElem.Add(finalExtend.Piping);
                IList<XYZ> listPoint = new List<XYZ>();
                listPoint.Add(initalExtend.StartConnector.Origin.Add(initalExtend.EndConnector.Origin) / 2);
                listPoint.Add(initalExtend.StartConnector.Origin.Add(initalExtend.EndConnector.Origin) / 2);
                listPoint.Add(finalExtend.StartConnector.Origin.Add(finalExtend.EndConnector.Origin) / 2);
                listPoint.Add(finalExtend.StartConnector.Origin.Add(finalExtend.EndConnector.Origin) / 2);
                connResult = ductConnectHelp.NewCrossFitting(listElem, (XYZ)null);
            }
            catch (Exception ex)
            {
                strErrorHint = ex.Message;
                connResult = false;
            }
            return connResult;
        }

        /**
         * 方法名称:ConnColliTeePipe
         * 摘要:用三通连接中心线相交的管道
         * @ param initalExtend:首管道的扩展类
         * @ param finalExtend:尾管道的扩展类
         * @ return:是否成功连接
         */
        private bool ConnColliTeePipe(PipeExtend<Pipe> initalExtend, PipeExtend<Pipe> finalExtend)
        {
            // The branch pipe ends at the other pipe's centerline. The run is split at the
            // intersection, and a tee joins the two halves and the branch.
            bool connResult = false;
            try
            {
                IList<Pipe> pLIst = new List<Pipe>();
                LineExtend eL1 = initalExtend.PipeLine;
                eL1.MakeUnBound();
                LineExtend eL2 = finalExtend.PipeLine;
                eL2.MakeUnBound();
                // P is the intersection of the two unbounded centerlines.
                XYZ P = eL1.IntersectionPoint(eL2.Line);
                // The initial pipe is split when P lies on it and not within 0.001 of either of
                // its ends. Otherwise the final pipe is split. Example: an initial pipe from x 0
                // to 10 and a final pipe along x = 5 give P at x = 5, inside the initial pipe.
                if (initalExtend.IsPointOnPipingCurve(P) && !P.IsAlmostEqualTo(initalExtend.StartConnector.Origin, 0.001) && !P.IsAlmostEqualTo(initalExtend.EndConnector.Origin, 0.001))
                {
                    // Separate returns the two halves. Together with the branch pipe they make the
                    // three-entry list the tee helper expects.
                    List<Pipe> separePipes = initalExtend.Separate(P);
                    pLIst.Add(separePipes[0]);
                    pLIst.Add(separePipes[1]);
                    pLIst.Add(finalExtend.Piping);
                }
                else
                {
                    List<Pipe> separePipes = finalExtend.Separate(P);
                    pLIst.Add(separePipes[0]);
                    pLIst.Add(separePipes[1]);
                    pLIst.Add(initalExtend.Piping);
                }

                // A fixed family name string is passed to the helper along with the three pipes.
                FamilyInstance fi = pipeConnectHelp.TeeFittingConnPipe(pLIst, "三线门弯", ref strErrorHint);
                if (fi != null)
                {
                    connResult = true;
                }
            }
            catch (Exception ex)
            {
                strErrorHint = ex.Message;
                connResult = false;
            }
            return connResult;
        }

        /**
         * 方法名称:ConnColliTeeDuct
         * 摘要:用三通连接中心线相交的风管
         * @ param initalExtend:首风管的扩展类
         * @ param finalExtend:尾风管的扩展类
         * @ return:是否成功连接
         */
        private bool ConnColliTeeDuct(PipeExtend<Duct> initalExtend, PipeExtend<Duct> finalExtend)
        {
            // Duct version of ConnColliTeePipe. The end test uses JudgePointIsMepCurveEnd, with
            // the same 0.001 tolerance.
            bool connResult = false;
            try
            {
                IList<Duct> listElem = new List<Duct>();
                LineExtend eL1 = initalExtend.PipeLine;
                eL1.MakeUnBound();
                LineExtend eL2 = finalExtend.PipeLine;
                eL2.MakeUnBound();
                XYZ p = eL1.IntersectionPoint(eL2.Line);

                if (initalExtend.IsPointOnPipingCurve(p) && !JudgePointIsMepCurveEnd(initalExtend, p))
                {
                    List<Duct> separePipes = initalExtend.Separate(p);
                    listElem.Add(separePipes[0]);
                    listElem.Add(separePipes[1]);
                    listElem.Add(finalExtend.Piping);
                }
                else
                {
                    List<Duct> separePipes = finalExtend.Separate(p);
                    listElem.Add(separePipes[0]);
                    listElem.Add(separePipes[1]);
                    listElem.Add(initalExtend.Piping);
                }
                // The shared duct helper builds the tee from the two halves and the branch.
                connResult = ductConnectHelp.NewTeeFitting(listElem);
            }
            catch (Exception ex)
            {
                strErrorHint = ex.Message;
                connResult = false;
            }
            return connResult;
        }

        /**
         * 方法名称:JudgePointIsMepCurveEnd
         * 摘要:判断点是否为管道的端点
         * @ param hyPipe:管道的扩展类
         * @ param point:点
         * @ return:是否为管道的端点
         */
        public bool JudgePointIsMepCurveEnd<T>(PipeExtend<T> hyPipe, XYZ point) where T : MEPCurve
        {
            // An end is any connector origin within 0.001 of the point. Points in the interior of
            // the curve return false.
            if (hyPipe.StartConnector.Origin.IsAlmostEqualTo(point, 0.001) || hyPipe.EndConnector.Origin.IsAlmostEqualTo(point, 0.001))
            {
                return true;
            }
            return false;
        }

        /**
         * 方法名称:ConnParallelPipe
         * 摘要:连接平行方向且水平不相交的管道
         * @ param initalExtend:首管道的扩展类
         * @ param finalExtend:尾管道的扩展类
         * @ return:是否成功连接
         */
        private bool ConnParallelPipe(PipeExtend<Pipe> initalExtend, PipeExtend<Pipe> finalExtend)
        {
            // Joins parallel pipes that lie side by side or stacked. The gap test uses the initial
            // pipe's start and the projection the final pipe's line gives for it.
            bool connResult = false;
            try
            {
                XYZ aProject = finalExtend.GetProjectPoint(initalExtend.StartConnector.Origin, true);
                double distance = aProject.DistanceTo(initalExtend.StartConnector.Origin);
                double diameter = finalExtend.GetDiameter() + initalExtend.GetDiameter();
                // Example: diameters 0.1 and 0.2 need a gap of at least 0.6.
                if (distance < diameter * 2)
                {
                    connResult = false;
                    strErrorHint = "投影点之间的距离太短(小于两倍直径之和)，无法进行插入，请手动设置间距";
                    return connResult;
                }
                // The smaller diameter becomes the size of the new pipe in every routing.
                double moveTarget = finalExtend.GetDiameter() < initalExtend.GetDiameter() ? finalExtend.GetDiameter() : initalExtend.GetDiameter();

                // Flag 1 passes the initial pipe as the "little" one and the final pipe as the
                // "big" one to ConnTileTextPipe.
                switch (JudgeWhenPipeIntersec(initalExtend, finalExtend))
                {
                    case 0:
                        connResult = ConnTeeByZNewMovePipe(initalExtend, finalExtend, moveTarget);
                        break;
                    case 1:
                        connResult = ConnTileTextPipe(initalExtend, finalExtend, moveTarget);
                        break;
                    case 2:
                        connResult = ConnClosestEndPipe(initalExtend, finalExtend, moveTarget);
                        break;
                }
                // Any false result is relabeled with this message, which replaces whatever the
                // routine or an earlier step had written.
                if (!connResult)
                {
                    strErrorHint = "两根管线空间上不相交！";
                }
            }
            catch (Exception ex)
            {
                strErrorHint = ex.Message;
                connResult = false;
            }
            return connResult;
        }

        /**
         * 方法名称:ConnParallelDuct
         * 摘要:连接平行方向且水平不相交的风管
         * @ param initalExtend:首风管的扩展类
         * @ param finalExtend:尾风管的扩展类
         * @ return:是否成功连接
         */
        private bool ConnParallelDuct(PipeExtend<Duct> initalExtend, PipeExtend<Duct> finalExtend)
        {
            // Duct version of ConnParallelPipe, with the same gap rule and the same relabeling of
            // failures.
            bool connResult = false;
            try
            {
                XYZ aProject = finalExtend.GetProjectPoint(initalExtend.StartConnector.Origin, true);
                double distance = aProject.DistanceTo(initalExtend.StartConnector.Origin);
                double diameter = finalExtend.GetDiameter() + initalExtend.GetDiameter();
                if (distance < diameter * 2)
                {
                    connResult = false;
                    strErrorHint = "投影点之间的距离太短(小于两倍直径之和)，无法进行插入，请手动设置间距";
                    return connResult;
                }
                // smallExtend, the smaller duct, supplies the size of the connecting duct.
                PipeExtend<Duct> smallExtend = finalExtend.GetDiameter() < initalExtend.GetDiameter() ? finalExtend : initalExtend;

                switch (JudgeWhenDuctIntersec(initalExtend, finalExtend))
                {
                    case 0:
                        connResult = ConnTeeByZDuct(initalExtend, finalExtend, smallExtend);
                        break;
                    case 1:
                        connResult = ConnTileTextDuctParallel(initalExtend, finalExtend, smallExtend);
                        break;
                    case 2:
                        connResult = ConnClosestEndDuctParallel(initalExtend, finalExtend, smallExtend);
                        break;
                }
                if (!connResult)
                {
                    strErrorHint = "两根管线空间上不相交！";
                }
            }
            catch (Exception ex)
            {
                strErrorHint = ex.Message;
                connResult = false;
            }
            return connResult;
        }

        /**
         * 方法名称:ConnTeeByZNewMovePipe
         * 摘要:在首管道空闲端与另一管道对应空闲端之间新建管道并用弯头连接
         * @ param pipeOne:首管道
         * @ param pipeTwo:另一管道
         * @ param diameter:新建管道的直径
         * @ return:处理是否成功
         */
        private bool ConnTeeByZNewMovePipe(PipeExtend<Pipe> pipeOne, PipeExtend<Pipe> pipeTwo, double diameter)
        {
            // The initial pipe's start end is tried first and its end only when the start cannot
            // be used. Each attempt needs the initial pipe's end and the other pipe's matching end
            // to be free.
            bool connResult = false;
            // 判断首管道首端是否空闲
            if (!pipeOne.StartConnector.Connector.IsConnected)
            {
                //另一管道上离首管道首端最近的连接件
                Connector beConnFirstConn = pipeTwo.GetCloseConnector(pipeOne.StartConnector.Connector.Origin, false);
                // GetCloseConnector picks the other pipe's connector for the initial pipe's start.
                // An occupied connector skips this attempt.
                if (!beConnFirstConn.IsConnected)
                {
                    // The new pipe runs from the initial pipe's end to the point GetProjectPoint
                    // gives on the other pipe's line, so it crosses the gap between the two lines.
                    XYZ interSection = pipeTwo.GetProjectPoint(pipeOne.StartConnector.Origin, true);
                    Pipe newPipe = RevitToolsHelp.NewPipe(pipeTwo.Piping, pipeOne.StartConnector.Origin, interSection);
                    Autodesk.Revit.DB.Parameter parameter = newPipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
                    // The size comes from the caller's diameter, the smaller of the two pipes.
                    parameter.Set(diameter);
                    doc.Regenerate();
                    PipeExtend<Pipe> tempPipeExtend = new PipeExtend<Pipe>(newPipe);
                    Connector firstNewConn = tempPipeExtend.GetCloseConnector(pipeOne.StartConnector.Origin, false);
                    Connector secondNewConn = tempPipeExtend.GetCloseConnector(beConnFirstConn.Origin, false);
                    // One elbow joins the new pipe to the initial pipe's end, and a second joins
                    // it to the other pipe's chosen connector.
                    doc.Create.NewElbowFitting(firstNewConn, pipeOne.StartConnector.Connector);
                    doc.Create.NewElbowFitting(secondNewConn, beConnFirstConn);
                    connResult = true;
                }
            }//首端处理成功就退出
            // A successful first attempt ends the method, so at most one connecting pipe is ever
            // created.
            if (connResult)
            {
                return connResult;
            }
            else
            {
                // Same steps for the initial pipe's end connector. When this end or its
                // counterpart is also occupied, the method returns false.
                if (!pipeOne.EndConnector.Connector.IsConnected)
                {
                    Connector end = pipeTwo.GetCloseConnector(pipeOne.EndConnector.Connector.Origin, false);
                    if (!end.IsConnected)
                    {
                        XYZ interSection = pipeTwo.GetProjectPoint(pipeOne.EndConnector.Origin, true);
                        Pipe newPipe = RevitToolsHelp.NewPipe(pipeTwo.Piping, pipeOne.EndConnector.Origin, interSection);
                        Autodesk.Revit.DB.Parameter parameter = newPipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
                        parameter.Set(diameter);
                        doc.Regenerate();
                        PipeExtend<Pipe> tempPipeExtend = new PipeExtend<Pipe>(newPipe);
                        Connector firstNewConn = tempPipeExtend.GetCloseConnector(pipeOne.EndConnector.Origin, false);
                        Connector secondNewConn = tempPipeExtend.GetCloseConnector(end.Origin, false);
                        doc.Create.NewElbowFitting(firstNewConn, pipeOne.EndConnector.Connector);
                        doc.Create.NewElbowFitting(secondNewConn, end);
                        connResult = true;
                    }
                }
                return connResult;
            }
        }

        /**
         * 方法名称:ConnTeeByZNewMoveDuct
         * 摘要:在首风管空闲端与另一风管对应空闲端之间新建风管并用弯头连接
         * @ param ductOne:首风管
         * @ param ductTwo:另一风管
         * @ param ductSmall:口径较小的风管的扩展类
         * @ param bl:连接样式标记
         * @ return:处理是否成功
         */
        private bool ConnTeeByZNewMoveDuct(PipeExtend<Duct> ductOne, PipeExtend<Duct> ductTwo, PipeExtend<Duct> ductSmall, bool bl)
        {
            // Duct version of ConnTeeByZNewMovePipe. ductSmall supplies the size, and bl is not
            // read.
            bool connResult = false;
            // 判断首风管首端是否空闲
            if (!ductOne.StartConnector.Connector.IsConnected)
            {
                Connector beConnFirstConn = ductTwo.GetCloseConnector(ductOne.StartConnector.Connector.Origin, false);
                if (!beConnFirstConn.IsConnected)
                {
                    XYZ interSection = ductTwo.GetProjectPoint(ductOne.StartConnector.Origin, true);
                    Duct newPipe = RevitToolsHelp.NewDuct(ductTwo.Piping, ductOne.StartConnector.Origin, interSection);
                    // Width and height, or diameter, are copied from the smaller duct through the
                    // PipeExtend overload of SetDuctParameter.
                    SetDuctParameter(newPipe, ductSmall);
                    doc.Regenerate();
                    PipeExtend<Duct> tempPipeExtend = new PipeExtend<Duct>(newPipe);
                    Connector firstNewConn = tempPipeExtend.GetCloseConnector(ductOne.StartConnector.Origin, false);
                    Connector secondNewConn = tempPipeExtend.GetCloseConnector(beConnFirstConn.Origin, false);
                    doc.Create.NewElbowFitting(firstNewConn, ductOne.StartConnector.Connector);
                    doc.Create.NewElbowFitting(secondNewConn, beConnFirstConn);
                    connResult = true;
                }
            }//首端处理成功就退出
            if (connResult)
            {
                return connResult;
            }
            else
            {
                if (!ductOne.EndConnector.Connector.IsConnected)
                {
                    Connector beConnFirstConn = ductTwo.GetCloseConnector(ductOne.EndConnector.Connector.Origin, false);
                    if (!beConnFirstConn.IsConnected)
                    {
                        XYZ interSection = ductTwo.GetProjectPoint(ductOne.EndConnector.Origin, true);
                        Duct newPipe = RevitToolsHelp.NewDuct(ductTwo.Piping, ductOne.EndConnector.Origin, interSection);
                        SetDuctParameter(newPipe, ductSmall);
                        doc.Regenerate();
                        PipeExtend<Duct> tempDuctExtend = new PipeExtend<Duct>(newPipe);
                        Connector firstNewConn = tempDuctExtend.GetCloseConnector(ductOne.EndConnector.Origin, false);
                        Connector secondNewConn = tempDuctExtend.GetCloseConnector(beConnFirstConn.Origin, false);
                        doc.Create.NewElbowFitting(firstNewConn, ductOne.EndConnector.Connector);
                        doc.Create.NewElbowFitting(secondNewConn, beConnFirstConn);
                        connResult = true;
                    }
                }
                return connResult;
            }
        }

        /**
         * 方法名称:ConnTeeByZDuct
         * 摘要:在首风管空闲端与另一风管对应空闲端之间新建风管并用弯头连接
         * @ param ductOne:首风管
         * @ param ductTwo:另一风管
         * @ param ductSmall:口径较小的风管的扩展类
         * @ return:处理是否成功
         */
        private bool ConnTeeByZDuct(PipeExtend<Duct> ductOne, PipeExtend<Duct> ductTwo, PipeExtend<Duct> ductSmall)
        {
            // Same two-attempt routine as ConnTeeByZNewMoveDuct, without the style flag.
            // ConnParallelDuct calls it for flag 0.
            bool connResult = false;
            // 判断首风管首端是否空闲
            if (!ductOne.StartConnector.Connector.IsConnected)
            {
                Connector beConnFirstConn = ductTwo.GetCloseConnector(ductOne.StartConnector.Connector.Origin, false);
                if (!beConnFirstConn.IsConnected)
                {
                    XYZ interSection = ductTwo.GetProjectPoint(ductOne.StartConnector.Origin, true);
                    Duct newPipe = RevitToolsHelp.NewDuct(ductTwo.Piping, ductOne.StartConnector.Origin, interSection);
                    SetDuctParameter(newPipe, ductSmall);
                    doc.Regenerate();
                    PipeExtend<Duct> tempPipeExtend = new PipeExtend<Duct>(newPipe);
                    Connector firstNewConn = tempPipeExtend.GetCloseConnector(ductOne.StartConnector.Origin, false);
                    Connector secondNewConn = tempPipeExtend.GetCloseConnector(beConnFirstConn.Origin, false);
                    doc.Create.NewElbowFitting(firstNewConn, ductOne.StartConnector.Connector);
                    doc.Create.NewElbowFitting(secondNewConn, beConnFirstConn);
                    connResult = true;
                }
            }//首端处理成功就退出
            if (connResult)
            {
                return connResult;
            }
            else
            {
                if (!ductOne.EndConnector.Connector.IsConnected)
                {
                    Connector beConnFirstConn = ductTwo.GetCloseConnector(ductOne.EndConnector.Connector.Origin, false);
                    if (!beConnFirstConn.IsConnected)
                    {
                        XYZ interSection = ductTwo.GetProjectPoint(ductOne.EndConnector.Origin, true);
                        Duct newPipe = RevitToolsHelp.NewDuct(ductTwo.Piping, ductOne.EndConnector.Origin, interSection);
                        SetDuctParameter(newPipe, ductSmall);
                        doc.Regenerate();
                        PipeExtend<Duct> tempPipeExtend = new PipeExtend<Duct>(newPipe);
                        Connector firstNewConn = tempPipeExtend.GetCloseConnector(ductOne.EndConnector.Origin, false);
                        Connector secondNewConn = tempPipeExtend.GetCloseConnector(beConnFirstConn.Origin, false);
                        doc.Create.NewElbowFitting(firstNewConn, ductOne.EndConnector.Connector);
                        doc.Create.NewElbowFitting(secondNewConn, beConnFirstConn);
                        connResult = true;
                    }
                }
                return connResult;
            }
        }

        /**
         * 方法名称:SetDuctParameter
         * 摘要:按风管扩展类设置临时风管的尺寸
         * @ param makeSureTwoPipe:要设置参数的风管
         * @ param makeSureConn:用来确保创建相同尺寸的风管
         */
        private void SetDuctParameter(Duct makeSureTwoPipe, PipeExtend<Duct> makeSureConn)
        {
            // The width parameter exists on rectangular ducts. When it is missing, the diameter
            // parameter takes GetWeightOrDiameter instead.
            Autodesk.Revit.DB.Parameter parameter = makeSureTwoPipe.get_Parameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM);
            if (parameter == null)
            {
                parameter = makeSureTwoPipe.get_Parameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM);
            }
            // The parameter is used without a null check, so a duct with neither a width nor a
            // diameter parameter throws here.
            parameter.Set(makeSureConn.GetWeightOrDiameter());
            Autodesk.Revit.DB.Parameter parameter2 = makeSureTwoPipe.get_Parameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM);
            if (parameter2 == null)
            {
                parameter2 = makeSureTwoPipe.get_Parameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM);
            }
            // On a round duct both lookups land on the diameter parameter, so this second Set
            // leaves GetHeightOrDiameter as the final diameter.
            parameter2.Set(makeSureConn.GetHeightOrDiameter());
        }

        /**
         * 方法名称:SetDuctParameter
         * 摘要:按连接件设置风管参数
         * @ param c_temporaryDuct:要设置参数的风管
         * @ param conn:连接件参数
         */
        private void SetDuctParameter(Duct c_temporaryDuct, Connector conn)
        {
            // Connector-based sizing. Width and height come from the connector when the duct has
            // those parameters, and the diameter comes from twice its radius otherwise.
            Autodesk.Revit.DB.Parameter parameter = c_temporaryDuct.get_Parameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM);
            // Each lookup is null-checked, so a duct lacking a parameter keeps its current value
            // instead of throwing.
            if (parameter != null)
            {
                parameter.Set(conn.Width);
            }
            else
            {
                parameter = c_temporaryDuct.get_Parameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM);
                if (parameter != null)
                {
                    parameter.Set(conn.Radius * 2);
                }
            }
            // For a round duct the diameter is set a second time to the same value, twice the
            // radius, so the result is unchanged.
            Autodesk.Revit.DB.Parameter parameter2 = c_temporaryDuct.get_Parameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM);
            if (parameter2 != null)
            {
                parameter2.Set(conn.Height);
            }
            else
            {
                parameter2 = c_temporaryDuct.get_Parameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM);
                if (parameter2 != null)
                {
                    parameter2.Set(conn.Radius * 2);
                }
            }
        }

        /**
         * 方法名称:ConnTStick
         * 摘要:两根管道平面投影互相覆盖时，用竖直管和水平管经三个弯头连接
         * @ param diameter:新建管道的直径
         * @ param pipetOne:首管道
         * @ param pipeTwo:另一根管道
         * @ return:是否成功连接
         */
        private bool ConnTStick(double diameter, PipeExtend<Pipe> pipetOne, PipeExtend<Pipe> pipeTwo)
        {
            // Parallel pipes at different heights whose ends both project onto each other: a
            // vertical pipe from the free end and a horizontal pipe to the other line, with three
            // elbows.
            bool connResult = false;
            // 首管道首端
            if (!pipetOne.StartConnector.Connector.IsConnected)
            {
                // Start end first. Both the initial pipe's start and the other pipe's matching
                // connector must be free.
                Connector beConnFirstConn = pipeTwo.GetCloseConnector(pipetOne.StartConnector.Connector.Origin, false);
                if (!beConnFirstConn.IsConnected)
                {
                    //管头在另一根管道延长线上的投影点
                    XYZ eConnOnPipeLine = pipeTwo.GetProjectPoint(pipetOne.StartConnector.Origin, true);
                    // A vertical line through the initial pipe's start carries the turning point,
                    // so the first new pipe is purely vertical.
                    LineExtend deflectionLine = new LineExtend(pipetOne.StartConnector.Origin, pipetOne.StartConnector.Origin.Add(new XYZ(0, 0, 1)));
                    deflectionLine.MakeUnBound();

                    //管头竖直线上的转折点
                    XYZ deflectionPoint = deflectionLine.GetProject(eConnOnPipeLine);
                    // deflectionPoint is the projection of the other line's point onto that
                    // vertical. Example: start at (0,0,10) and an other-line point at (0,3,12)
                    // give (0,0,12). The vertical pipe then runs from Z 10 to 12, and the
                    // horizontal one from (0,3,12) to (0,0,12).
                    Autodesk.Revit.DB.Plumbing.Pipe holdup = RevitToolsHelp.NewPipe(pipeTwo.Piping, pipetOne.StartConnector.Origin, deflectionPoint);
                    Autodesk.Revit.DB.Parameter holdupParaSet = holdup.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
                    holdupParaSet.Set(diameter);
                    // Both new pipes use the other pipe's type and the caller's diameter.
                    Autodesk.Revit.DB.Plumbing.Pipe flip = RevitToolsHelp.NewPipe(pipeTwo.Piping, eConnOnPipeLine, deflectionPoint);
                    Autodesk.Revit.DB.Parameter flipParaSet = flip.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
                    flipParaSet.Set(diameter);
                    doc.Regenerate();
                    PipeExtend<Pipe> holdupPipeExtend = new PipeExtend<Pipe>(holdup);
                    PipeExtend<Pipe> flipPipeExtend = new PipeExtend<Pipe>(flip);
                    Connector connOne = holdupPipeExtend.GetCloseConnector(deflectionPoint, false);
                    Connector connTwo = flipPipeExtend.GetCloseConnector(deflectionPoint, false);
                    // The first elbow joins the two new pipes at the turning point. The next two
                    // join them to the initial pipe's start and to the other pipe's connector.
                    doc.Create.NewElbowFitting(connOne, connTwo);
                    Connector connNew = holdupPipeExtend.GetCloseConnector(pipetOne.StartConnector.Origin, false);
                    Connector connNewTwo = flipPipeExtend.GetCloseConnector(beConnFirstConn.Origin, false);
                    doc.Create.NewElbowFitting(connNew, pipetOne.StartConnector.Connector);
                    doc.Create.NewElbowFitting(connNewTwo, beConnFirstConn);
                    connResult = true;
                }
            }
            if (connResult)
            {
                return connResult;
            }
            else
            {
                // 首管道尾端
                if (!pipetOne.EndConnector.Connector.IsConnected)
                {
                    Connector end = pipeTwo.GetCloseConnector(pipetOne.EndConnector.Connector.Origin, false);
                    if (!end.IsConnected)
                    {
                        XYZ eConnOnPipeLine = pipeTwo.GetProjectPoint(pipetOne.EndConnector.Origin, true);
                        LineExtend deflectionLine = new LineExtend(pipetOne.EndConnector.Origin, pipetOne.EndConnector.Origin.Add(new XYZ(0, 0, 1)));
                        deflectionLine.MakeUnBound();
                        XYZ deflectionPoint = deflectionLine.GetProject(eConnOnPipeLine);
                        Autodesk.Revit.DB.Plumbing.Pipe holdup = RevitToolsHelp.NewPipe(pipeTwo.Piping, pipetOne.EndConnector.Origin, deflectionPoint);
                        Autodesk.Revit.DB.Parameter holdupParaSet = holdup.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
                        holdupParaSet.Set(diameter);
                        // The end-connector branch regenerates after each new pipe, while the
                        // start branch regenerates once after both. The elbows are made the same
                        // way.
                        doc.Regenerate();
                        Autodesk.Revit.DB.Plumbing.Pipe flip = RevitToolsHelp.NewPipe(pipeTwo.Piping, eConnOnPipeLine, deflectionPoint);
                        Autodesk.Revit.DB.Parameter flipParaSet = flip.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
                        flipParaSet.Set(diameter);
                        doc.Regenerate();
                        PipeExtend<Pipe> holdupPipeExtend = new PipeExtend<Pipe>(holdup);
                        PipeExtend<Pipe> flipPipeExtend = new PipeExtend<Pipe>(flip);
                        Connector connOne = holdupPipeExtend.GetCloseConnector(deflectionPoint, false);
                        Connector connTwo = flipPipeExtend.GetCloseConnector(deflectionPoint, false);
                        doc.Create.NewElbowFitting(connOne, connTwo);
                        Connector connNew = holdupPipeExtend.GetCloseConnector(pipetOne.EndConnector.Origin, false);
                        Connector connNewTwo = flipPipeExtend.GetCloseConnector(end.Origin, false);
                        doc.Create.NewElbowFitting(connNew, pipetOne.EndConnector.Connector);
                        doc.Create.NewElbowFitting(connNewTwo, end);
                        connResult = true;
                    }
                }
                return connResult;
            }
        }

        /**
         * 方法名称:ConnTileTextPipe
         * 摘要:处理小管道首端（尾端）投影在大管道上的情况
         * @ param littleExtend:小管道的扩展类
         * @ param bigExtend:大管道的扩展类
         * @ param diameter:新建管道的直径
         * @ return:是否成功连接
         */
        private bool ConnTileTextPipe(PipeExtend<Pipe> littleExtend, PipeExtend<Pipe> bigExtend, double diameter)
        {
            // Joins the little pipe's first end whose projection falls on the big pipe, using one
            // new pipe and two elbows.
            bool connResult = false;
            // FindClosestEndPipe returns null when neither end projects onto the big pipe.
            // fn.Origin below then throws, and ConnParallelPipe's catch turns that into the
            // exception message.
            Connector fn = FindClosestEndPipe(littleExtend, bigExtend);
            Connector bcfn = bigExtend.GetCloseConnector(fn.Origin, false);
            // Both the little pipe's end and the big pipe's chosen connector must be free,
            // otherwise nothing is created.
            if (!fn.IsConnected && !bcfn.IsConnected)
            {
                // fo is the projection of fn onto the big pipe's line, so the new pipe spans the
                // gap between the two lines.
                XYZ fo = bigExtend.GetProjectPoint(fn.Origin, true);
                Autodesk.Revit.DB.Plumbing.Pipe p = RevitToolsHelp.NewPipe(bigExtend.Piping, fn.Origin, fo);
                Autodesk.Revit.DB.Parameter pp = p.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
                pp.Set(diameter);
                doc.Regenerate();
                PipeExtend<Pipe> pe = new PipeExtend<Pipe>(p);
                Connector pef = pe.GetCloseConnector(fn.Origin, false);
                Connector pebf = pe.GetCloseConnector(bcfn.Origin, false);
                // Elbows join the new pipe to the little pipe's end and to the big pipe's
                // connector nearest fn.
                doc.Create.NewElbowFitting(pef, fn);
                doc.Create.NewElbowFitting(pebf, bcfn);
                connResult = true;
            }
            return connResult;
        }

        /**
         * 方法名称:ConnTileTextDuct
         * 摘要:处理小风管首端（尾端）投影在大风管上的情况
         * @ param littleExtend:小风管的扩展类
         * @ param bigExtend:大风管的扩展类
         * @ param ductSmall:口径较小的风管的扩展类
         * @ param bl:连接样式标记
         * @ return:是否成功连接
         */
        private bool ConnTileTextDuct(PipeExtend<Duct> littleExtend, PipeExtend<Duct> bigExtend, PipeExtend<Duct> ductSmall, bool bl)
        {
            // Duct version of ConnTileTextPipe. ductSmall supplies the size, and bl is not read.
            bool connResult = false;
            Connector fn = FindClosestEndDuct(littleExtend, bigExtend);
            Connector bcfn = bigExtend.GetCloseConnector(fn.Origin, false);
            if (!fn.IsConnected && !bcfn.IsConnected)
            {
                XYZ fo = bigExtend.GetProjectPoint(fn.Origin, true);
                Duct p = RevitToolsHelp.NewDuct(bigExtend.Piping, fn.Origin, fo);
                SetDuctParameter(p, ductSmall);
                doc.Regenerate();
                PipeExtend<Duct> pe = new PipeExtend<Duct>(p);
                Connector pef = pe.GetCloseConnector(fn.Origin, false);
                Connector pebf = pe.GetCloseConnector(bcfn.Origin, false);
                doc.Create.NewElbowFitting(pef, fn);
                doc.Create.NewElbowFitting(pebf, bcfn);
                connResult = true;
            }
            return connResult;
        }

        /**
         * 方法名称:ConnTileTextDuctParallel
         * 摘要:处理小风管首端（尾端）投影在大风管上的情况
         * @ param littleExtend:小风管的扩展类
         * @ param bigExtend:大风管的扩展类
         * @ param ductSmall:口径较小的风管的扩展类
         * @ return:是否成功连接
         */
        private bool ConnTileTextDuctParallel(PipeExtend<Duct> littleExtend, PipeExtend<Duct> bigExtend, PipeExtend<Duct> ductSmall)
        {
            // Same routine as ConnTileTextDuct, without the style flag. ConnParallelDuct calls it
            // for flag 1.
            bool connResult = false;
            Connector fn = FindClosestEndDuct(littleExtend, bigExtend);
            Connector bcfn = bigExtend.GetCloseConnector(fn.Origin, false);
            if (!fn.IsConnected && !bcfn.IsConnected)
            {
                XYZ fo = bigExtend.GetProjectPoint(fn.Origin, true);
                Duct p = RevitToolsHelp.NewDuct(bigExtend.Piping, fn.Origin, fo);
                SetDuctParameter(p, ductSmall);
                doc.Regenerate();
                PipeExtend<Duct> pe = new PipeExtend<Duct>(p);
                Connector pef = pe.GetCloseConnector(fn.Origin, false);
                Connector pebf = pe.GetCloseConnector(bcfn.Origin, false);
                doc.Create.NewElbowFitting(pef, fn);
                doc.Create.NewElbowFitting(pebf, bcfn);
                connResult = true;
            }
            return connResult;
        }

        /**
         * 方法名称:ConnTileTextTPipe
         * 摘要:处理小管道端点投影在大管道上且两管不同高的情况
         * @ param diameter:新建管道的直径
         * @ param littleExtend:小管道的扩展类
         * @ param bigExtend:大管道的扩展类
         * @ return:是否成功连接
         */
        private bool ConnTileTextTPipe(double diameter, PipeExtend<Pipe> littleExtend, PipeExtend<Pipe> bigExtend)
        {
            // Like ConnTileTextPipe, but for pipes at different heights: a vertical pipe and then
            // a horizontal one, joined by three elbows.
            bool connResult = false;
            Connector fn = FindClosestEndPipe(littleExtend, bigExtend);
            Connector bcfn = bigExtend.GetCloseConnector(fn.Origin, false);
            if (!fn.IsConnected && !bcfn.IsConnected)
            {
                XYZ fo = bigExtend.GetProjectPoint(fn.Origin, true);
                // The vertical line through fn carries the turning point okok, which sits at the
                // height of fo.
                LineExtend lineok = new LineExtend(fn.Origin, fn.Origin.Add(new XYZ(0, 0, 1)));
                lineok.MakeUnBound();
                XYZ okok = lineok.GetProject(fo);
                // p1 is vertical, from fn to okok. p2 runs from okok to fo on the big pipe's line
                // at that height.
                Autodesk.Revit.DB.Plumbing.Pipe p1 = RevitToolsHelp.NewPipe(bigExtend.Piping, fn.Origin, okok);
                Autodesk.Revit.DB.Parameter pp1 = p1.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
                pp1.Set(diameter);
                Autodesk.Revit.DB.Plumbing.Pipe p2 = RevitToolsHelp.NewPipe(bigExtend.Piping, okok, fo);
                Autodesk.Revit.DB.Parameter pp2 = p2.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
                pp2.Set(diameter);
                doc.Regenerate();
                PipeExtend<Pipe> pe1 = new PipeExtend<Pipe>(p1);
                PipeExtend<Pipe> pe2 = new PipeExtend<Pipe>(p2);
                Connector pef1 = pe1.GetCloseConnector(okok, false);
                Connector pef2 = pe2.GetCloseConnector(okok, false);
                // The middle elbow joins p1 and p2 at okok. The other two join p1 to fn and p2 to
                // the big pipe's connector.
                doc.Create.NewElbowFitting(pef1, pef2);
                Connector pebf1 = pe1.GetCloseConnector(fn.Origin, false);
                Connector pebf2 = pe2.GetCloseConnector(bcfn.Origin, false);
                doc.Create.NewElbowFitting(pebf1, fn);
                doc.Create.NewElbowFitting(pebf2, bcfn);
                connResult = true;
            }
            return connResult;
        }

        /**
         * 方法名称:ConnClosestEndPipe
         * 摘要:从首管道离另一管道首端最近的端点引出管道连接另一管道
         * @ param pipeOne:首管道
         * @ param pipeTwo:另一管道
         * @ param diameter:新建管道的直径
         * @ return:是否成功连接
         */
        private bool ConnClosestEndPipe(PipeExtend<Pipe> pipeOne, PipeExtend<Pipe> pipeTwo, double diameter)
        {
            // The end of the first pipe nearest the second pipe's start is taken, and a single new
            // pipe is run across to the second pipe's line.
            bool connResult = false;
            // SelectClosestConnector compares only the distances to pipeTwo's start connector. On
            // a tie it takes the end connector.
            Connector fn = SelectClosestConnector(pipeOne, pipeTwo);
            Connector bcfn = pipeTwo.GetCloseConnector(fn.Origin, false);
            if (!fn.IsConnected && !bcfn.IsConnected)
            {
                XYZ fo = pipeTwo.GetProjectPoint(fn.Origin, true);
                Autodesk.Revit.DB.Plumbing.Pipe p = RevitToolsHelp.NewPipe(pipeTwo.Piping, fn.Origin, fo);
                Autodesk.Revit.DB.Parameter pp = p.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
                pp.Set(diameter);
                doc.Regenerate();
                PipeExtend<Pipe> pe = new PipeExtend<Pipe>(p);
                Connector pef = pe.GetCloseConnector(fn.Origin, false);
                Connector pebf = pe.GetCloseConnector(bcfn.Origin, false);
                doc.Create.NewElbowFitting(pef, fn);
                doc.Create.NewElbowFitting(pebf, bcfn);
                connResult = true;
            }
            return connResult;
        }

        /**
         * 方法名称:ConnClosestEndDuct
         * 摘要:从首风管离另一风管首端最近的端点引出风管连接另一风管
         * @ param ductOne:首风管
         * @ param ductTwo:另一风管
         * @ param ductSmall:口径较小的风管的扩展类
         * @ param bl:连接样式标记
         * @ return:是否成功连接
         */
        private bool ConnClosestEndDuct(PipeExtend<Duct> ductOne, PipeExtend<Duct> ductTwo, PipeExtend<Duct> ductSmall, bool bl)
        {
            // Duct version of ConnClosestEndPipe. bl is not read.
            bool connResult = false;
            Connector fn = SelectClosestConnector(ductOne, ductTwo);
            Connector bcfn = ductTwo.GetCloseConnector(fn.Origin, false);
            if (!fn.IsConnected && !bcfn.IsConnected)
            {
                XYZ fo = ductTwo.GetProjectPoint(fn.Origin, true);
                Duct p = RevitToolsHelp.NewDuct(ductTwo.Piping, fn.Origin, fo);
                SetDuctParameter(p, ductSmall);
                doc.Regenerate();
                PipeExtend<Duct> pe = new PipeExtend<Duct>(p);
                Connector pef = pe.GetCloseConnector(fn.Origin, false);
                Connector pebf = pe.GetCloseConnector(bcfn.Origin, false);
                doc.Create.NewElbowFitting(pef, fn);
                doc.Create.NewElbowFitting(pebf, bcfn);
                connResult = true;
            }
            return connResult;
        }

        /**
         * 方法名称:ConnClosestEndDuctParallel
         * 摘要:从首风管离另一风管首端最近的端点引出风管连接另一风管
         * @ param ductOne:首风管
         * @ param ductTwo:另一风管
         * @ param ductSmall:口径较小的风管的扩展类
         * @ return:是否成功连接
         */
        private bool ConnClosestEndDuctParallel(PipeExtend<Duct> ductOne, PipeExtend<Duct> ductTwo, PipeExtend<Duct> ductSmall)
        {
            // Same routine as ConnClosestEndDuct, without the style flag. ConnParallelDuct calls
            // it for flag 2.
            bool connResult = false;
            Connector fn = SelectClosestConnector(ductOne, ductTwo);
            Connector bcfn = ductTwo.GetCloseConnector(fn.Origin, false);
            if (!fn.IsConnected && !bcfn.IsConnected)
            {
                XYZ fo = ductTwo.GetProjectPoint(fn.Origin, true);
                Duct p = RevitToolsHelp.NewDuct(ductTwo.Piping, fn.Origin, fo);
                SetDuctParameter(p, ductSmall);
                doc.Regenerate();
                PipeExtend<Duct> pe = new PipeExtend<Duct>(p);
                Connector pef = pe.GetCloseConnector(fn.Origin, false);
                Connector pebf = pe.GetCloseConnector(bcfn.Origin, false);
                doc.Create.NewElbowFitting(pef, fn);
                doc.Create.NewElbowFitting(pebf, bcfn);
                connResult = true;
            }
            return connResult;
        }

        /**
         * 方法名称:ConnMiddlePipe
         * 摘要:在两管道最近端点之间的中点处新建连接管道
         * @ param diameter:新建管道的直径
         * @ param pipeOne:首管道
         * @ param pipeTwo:另一管道
         * @ return:是否成功连接
         */
        private bool ConnMiddlePipe(double diameter, PipeExtend<Pipe> pipeOne, PipeExtend<Pipe> pipeTwo)
        {
            // Pipes whose ends do not project onto each other are joined halfway between the
            // nearest ends, with a new pipe from the second line to the first and two elbows.
            bool connResult = false;
            Connector fn = SelectClosestConnector(pipeOne, pipeTwo);
            Connector bcfn = pipeTwo.GetCloseConnector(fn.Origin, false);
            if (!fn.IsConnected && !bcfn.IsConnected)
            {
                LineExtend lineExtendOne = pipeOne.PipeLine;//首管道线
                lineExtendOne.MakeUnBound();
                LineExtend lineExtendTwo = pipeTwo.PipeLine;//另外一条管道线
                lineExtendTwo.MakeUnBound();
                // case_Co is the second pipe's chosen connector projected onto the first pipe's
                // line.
                XYZ case_Co = lineExtendOne.GetProject(bcfn.Origin);
                //首管道上两个端点投影之间的中点
                XYZ m = case_Co.Add(fn.Origin) / 2;
                // Example: fn at (0,0,10), bcfn at (4,3,12), the first line along X at y 0, z 10,
                // and the second along X at y 3, z 12. This gives case_Co (4,0,10), m (2,0,10) and
                // move (2,3,12).
                XYZ move = lineExtendTwo.GetProject(m);
                // The new pipe runs from move on the second line to m on the first. The elbows
                // then connect it to fn and bcfn.
                Autodesk.Revit.DB.Plumbing.Pipe newPipe = RevitToolsHelp.NewPipe(pipeTwo.Piping, move, m);
                PipeExtend<Pipe> newPipeExtend = new PipeExtend<Pipe>(newPipe);
                Autodesk.Revit.DB.Parameter parameter = newPipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
                parameter.Set(diameter);
                doc.Regenerate();
                Connector firstNewConn = newPipeExtend.GetCloseConnector(fn.Origin, false);
                Connector secondNewConn = newPipeExtend.GetCloseConnector(bcfn.Origin, false);
                doc.Create.NewElbowFitting(firstNewConn, fn);
                doc.Create.NewElbowFitting(secondNewConn, bcfn);
                connResult = true;
            }
            return connResult;
        }

        /**
         * 方法名称:ConnSlopePipes
         * 摘要:连接有坡度的管道
         * @ param pipetOne:首管道
         * @ param pipeTwo:另一根管道
         * @ param listSlopePipe:管道列表
         * @ return:是否成功连接
         */
        private bool ConnSlopePipes(PipeExtend<Pipe> pipetOne, PipeExtend<Pipe> pipeTwo, System.Collections.Generic.List<Pipe> listSlopePipe)
        {
            // Joins pipes judged SlopeDifferent. The helper first names a connection style and a
            // reference point, then either the centerlines intersect or a new pipe bridges a large
            // enough height difference.
            bool connResult = false;
            try
            {
                Autodesk.Revit.DB.XYZ slopePoint = null;
                // 获取两段管道的连接方式字符串
                string connStyle = pipeConnectHelp.GetSlopConnStyle(listSlopePipe, ref slopePoint);
                // An empty style or "Invalid" means the helper found no usable pair of ends, and
                // the method stops before any change.
                if (connStyle == "Invalid" || string.IsNullOrEmpty(connStyle))
                {
                    strErrorHint = "风管找不到可以连接的接口";
                    connResult = false;
                    return connResult;
                }
                //连接件全部被占用时不处理
                if (JudgeIsConnec(listSlopePipe[0]) || JudgeIsConnec(listSlopePipe[1]))
                {
                    strErrorHint = "两根风管已经被连接";
                    connResult = false;
                    return connResult;
                }
                // firstPoint and secondPoint are the helper's points on each pipe for slopePoint.
                // They become the ends of the bridging pipe in the second case.
                XYZ firstPoint = pipeConnectHelp.OnPipeIntersectionPoint(listSlopePipe[0], slopePoint);
                XYZ secondPoint = pipeConnectHelp.OnPipeIntersectionPoint(listSlopePipe[1], slopePoint);
                // The height difference must exceed three times the larger diameter. Example: a
                // largest diameter of 0.1 needs a gap greater than 0.3.
                double diameter = 3 * pipeConnectHelp.GetMaxDiameter(listSlopePipe);

                // 首末管道中心线交点
                XYZ po = pipetOne.PipeLine.IntersectionPoint(pipeTwo.PipeLine.Line, 0.001);
                // When the centerlines meet within 0.001, the style name alone chooses elbow, tee
                // or cross. A style name matching none of the three cases leaves connResult false
                // with no new message.
                if (po != null)
                {
                    switch (connStyle)
                    {
                        case "Vertical":
                            connResult = ConnVerticalElbowPipe(pipetOne, pipeTwo);
                            if (connResult == false)
                            {
                                return connResult;
                            }
                            break;
                        case "VerticalExpansion":
                            connResult = ConnColliTeePipe(pipetOne, pipeTwo);
                            if (connResult == false)
                            {
                                return connResult;
                            }
                            break;
                        case "VerticalReduction":
                            connResult = ConnCrossPipe(pipetOne, pipeTwo);
                            if (connResult == false)
                            {
                                return connResult;
                            }
                            break;
                    }

                }
                else if (Math.Abs(secondPoint.Z - firstPoint.Z) > diameter)
                {
                    // 新建管道连接两根管道上的点
                    Pipe newPipe = RevitToolsHelp.NewPipe(pipetOne.Piping, firstPoint, secondPoint);
                    // The bridging pipe takes the first pipe's type and runs between the two
                    // helper points.
                    PipeExtend<Pipe> newPE = new PipeExtend<Pipe>(newPipe);
                    // A point strictly inside a pipe, away from both ends, gets a tee. A point at
                    // an end gets an elbow. The same rule is applied to both pipes in turn.
                    if (pipetOne.IsPointOnPipingCurve(firstPoint) && !JudgePointIsMepCurveEnd(pipetOne, firstPoint))
                    {
                        connResult = ConnColliTeePipe(pipetOne, newPE);
                        if (connResult == false)
                        {
                            strErrorHint = "不符合连接规则!";
                            return connResult;
                        }
                    }
                    else
                    {
                        connResult = ConnVerticalElbowPipe(pipetOne, newPE);
                        if (connResult == false)
                        {
                            strErrorHint = "不符合连接规则!";
                            return connResult;
                        }
                    }
                    // The second pipe is handled only after the first connection succeeded,
                    // because any failure above returns early.
                    if (pipeTwo.IsPointOnPipingCurve(secondPoint) && !JudgePointIsMepCurveEnd(pipeTwo, secondPoint))
                    {
                        connResult = ConnColliTeePipe(pipeTwo, newPE);
                        if (connResult == false)
                        {
                            strErrorHint = "不符合连接规则!";
                            return connResult;
                        }
                    }
                    else
                    {
                        connResult = ConnVerticalElbowPipe(pipeTwo, newPE);
                        if (connResult == false)
                        {
                            strErrorHint = "不符合连接规则!";
                            return connResult;
                        }
                    }
                }
                else
                {
                    // Pipes that neither intersect nor differ enough in height are refused without
                    // any change.
                    strErrorHint = "不符合连接规则!";
                    return connResult;
                }
            }
            catch (Exception ex)
            {
                strErrorHint = ex.Message;
                connResult = false;
            }
            return connResult;
        }

        /**
         * 方法名称:GetCenterPoints
         * 摘要:获取集合中每根管道的中点
         * @ param list:集合
         * @ return:返回中点集合
         */
        private IList<XYZ> GetCenterPoints(IList<Pipe> pipes)
        {
            // Returns each pipe's midpoint, the average of its two connector origins, in the order
            // of the input list. An empty list gives an empty result.
            IList<XYZ> centerPoints = new List<XYZ>();
            foreach (Pipe temp in pipes)
            {
                PipeExtend<Pipe> tempExtend = new PipeExtend<Pipe>(temp);
                centerPoints.Add((tempExtend.StartConnector.Origin.Add(tempExtend.EndConnector.Origin)) / 2);
            }
            return centerPoints;
        }

        /// <summary>
        /// Returns 0 when first is strictly lower than second and 1 otherwise, so equal heights
        /// give 1.
        /// </summary>
        private int CompareHeight(XYZ first, XYZ second)
        {
            int result = 0;
            if (first.Z < second.Z)
            {
                result = 0;
            }
            else
            {
                result = 1;
            }
            return result;
        }

        /**
         * 方法名称:JudgeIsConnec
         * 摘要:判断当前管道的所有接口是否都已连接
         * @ param pipe:当前管道
         * @ return:返回是否所有接口都已连接
         */
        private bool JudgeIsConnec(Pipe p)
        {
            // True only when every connector is connected. A pipe with no connectors also gives
            // true, since 0 equals 0.
            bool blIsConn = false;
            // The total is read once from the connector set, and the loop below counts the
            // connected entries in the same set.
            int intTotalNumber = ((MEPCurve)p).ConnectorManager.Connectors.Size;//得到管道所有接口的数量
            int intConnNumber = 0;
            //轮询管道接口
            foreach (Connector conn in ((MEPCurve)p).ConnectorManager.Connectors)
            {
                // 判断管道接口的连接情况
                if (conn.IsConnected)
                {
                    intConnNumber++;
                }
            }
            if (intTotalNumber == intConnNumber)
            {
                blIsConn = true;
            }
            return blIsConn;
        }

        /**
         * 方法名称:FindClosestEndPipe
         * 摘要:获取小管道上投影落在大管道上的一个端点
         * @ param littleExtend:小管道的扩展类
         * @ param bigPipeExtend:大管道的扩展类
         * @ return:返回管道连接件
         */
        private Connector FindClosestEndPipe(PipeExtend<Pipe> littleExtend, PipeExtend<Pipe> bigPipeExtend)
        {
            // The little pipe's start end is tested first, then its end. The first one whose
            // projection lies on the big pipe's curve is returned, and null is returned when
            // neither does.
            Connector result = null;
            XYZ pointOnPipe = bigPipeExtend.GetProjectPoint(littleExtend.StartConnector.Origin, true);
            if (bigPipeExtend.IsPointOnPipingCurve(pointOnPipe))
            {
                result = littleExtend.StartConnector.Connector;
                return result;
            }
            // The end end is checked only after the start end has failed.
            pointOnPipe = bigPipeExtend.GetProjectPoint(littleExtend.EndConnector.Origin, true);
            if (bigPipeExtend.IsPointOnPipingCurve(pointOnPipe))
            {
                result = littleExtend.EndConnector.Connector;
                return result;
            }
            return result;
        }

        /**
         * 方法名称:FindClosestEndDuct
         * 摘要:获取小风管上投影落在大风管上的一个端点
         * @ param littleExtend:小风管的扩展类
         * @ param bigPipeExtend:大风管的扩展类
         * @ return:返回风管连接件
         */
        private Connector FindClosestEndDuct(PipeExtend<Duct> littleExtend, PipeExtend<Duct> bigPipeExtend)
        {
            // Duct version of FindClosestEndPipe, with the same order and the same null result.
            Connector result = null;
            XYZ pointOnPipe = bigPipeExtend.GetProjectPoint(littleExtend.StartConnector.Origin, true);
            if (bigPipeExtend.IsPointOnPipingCurve(pointOnPipe))
            {
                result = littleExtend.StartConnector.Connector;
                return result;
            }
            pointOnPipe = bigPipeExtend.GetProjectPoint(littleExtend.EndConnector.Origin, true);
            if (bigPipeExtend.IsPointOnPipingCurve(pointOnPipe))
            {
                result = littleExtend.EndConnector.Connector;
                return result;
            }
            return result;
        }

        /**
         * 方法名称:SelectClosestConnector
         * 摘要:选择管道A两端中离管道B首端最近的连接件
         * @ param pipeExtendA:管道A的扩展类
         * @ param pipeExtendB:管道B的扩展类
         * @ return:返回最近的一个连接件
         */
        private Connector SelectClosestConnector(PipeExtend<Pipe> pipeExtendA, PipeExtend<Pipe> pipeExtendB)
        {
            // Example: pipe A's start 2 from B's start and its end 5 away gives A's start. Equal
            // distances give A's end, because the comparison is strict.
            double first = pipeExtendA.StartConnector.Origin.DistanceTo(pipeExtendB.StartConnector.Origin);
            double second = pipeExtendA.EndConnector.Origin.DistanceTo(pipeExtendB.StartConnector.Origin);
            Connector result = first < second ? pipeExtendA.StartConnector.Connector : pipeExtendA.EndConnector.Connector;
            return result;
        }

        /**
         * 方法名称:SelectClosestConnector
         * 摘要:选择风管A两端中离风管B首端最近的连接件
         * @ param ductExtendA:风管A的扩展类
         * @ param ductExtendB:风管B的扩展类
         * @ return:返回最近的一个连接件
         */
        private Connector SelectClosestConnector(PipeExtend<Duct> ductExtendA, PipeExtend<Duct> ductExtendB)
        {
            // Duct overload with the same rule: the end of A nearer to B's start, and A's end on a
            // tie.
            double first = ductExtendA.StartConnector.Origin.DistanceTo(ductExtendB.StartConnector.Origin);
            double second = ductExtendA.EndConnector.Origin.DistanceTo(ductExtendB.StartConnector.Origin);
            Connector result = first < second ? ductExtendA.StartConnector.Connector : ductExtendA.EndConnector.Connector;
            return result;
        }

        /**
         * 方法名称:GetClostConnector
         * 摘要:按连接件方向获取管道的首端或尾端连接件
         * @ param conn:参照连接件
         * @ param pipeExtend:管道的扩展类
         * @ param sameDirection:true取与参照连接件同向的连接件，false取另一端
         * @ return:管道的连接件对象
         */
        private Connector GetClostConnector(Connector conn, PipeExtend<Pipe> pipeExtend, bool sameDirection = true)
        {
            // The decision looks only at the start connector's outward direction. If it matches
            // conn's within 0.0001, sameDirection true returns the start and false returns the
            // end; otherwise the results are swapped. Example: conn pointing (1,0,0) and start
            // pointing (−1,0,0) give the end for true and the start for false.
            Connector result = null;
            if (sameDirection)
            {
                result = pipeExtend.StartConnector.Connector.CoordinateSystem.BasisZ.IsAlmostEqualTo(conn.CoordinateSystem.BasisZ, 0.0001)
                    ? pipeExtend.StartConnector.Connector : pipeExtend.EndConnector.Connector;
            }
            else
            {
                result = pipeExtend.StartConnector.Connector.CoordinateSystem.BasisZ.IsAlmostEqualTo(conn.CoordinateSystem.BasisZ, 0.0001)
                    ? pipeExtend.EndConnector.Connector : pipeExtend.StartConnector.Connector;
            }
            return result;
        }

        /**
         * 方法名称:GetClostConnector
         * 摘要:按连接件方向获取风管的首端或尾端连接件
         * @ param conn:参照连接件
         * @ param ductExtend:风管的扩展类
         * @ param sameDirection:true取与参照连接件同向的连接件，false取另一端
         * @ return:风管的连接件对象
         */
        private Connector GetClostConnector(Connector conn, PipeExtend<Duct> ductExtend, bool sameDirection = true)
        {
            // Duct overload with the same direction rule applied to the duct's start connector.
            Connector result = null;
            if (sameDirection)
            {
                result = ductExtend.StartConnector.Connector.CoordinateSystem.BasisZ.IsAlmostEqualTo(conn.CoordinateSystem.BasisZ, 0.0001)
                    ? ductExtend.StartConnector.Connector : ductExtend.EndConnector.Connector;
            }
            else
            {
                result = ductExtend.StartConnector.Connector.CoordinateSystem.BasisZ.IsAlmostEqualTo(conn.CoordinateSystem.BasisZ, 0.0001)
                    ? ductExtend.EndConnector.Connector : ductExtend.StartConnector.Connector;
            }
            return result;
        }

        /**
         * 方法名称:JudgeWhenPipeIntersec
         * 摘要:判断两根管道端点相互投影的覆盖情况
         * @ param pipeExtendA:一根管道
         * @ param pipeExtendB:另一根管道
         * @ return:返回标记，
         * 0：一根管道两端的投影都落在另一根管道上
         * 1：管道B只有一端的投影落在管道A上
         * 2：其他情况
         */
        private int JudgeWhenPipeIntersec(PipeExtend<Pipe> pipeExtendA, PipeExtend<Pipe> pipeExtendB)
        {
            // The tolerance is 2.5 times the 2 mm constant used elsewhere in this class, and it
            // applies to every on-curve test below.
            double dis = 0.016404199475065617;
            // All three branches assign a value, so −1 is never returned, and callers switch only
            // on 0, 1 and 2.
            int result = -1;
            XYZ interA = pipeExtendA.GetProjectPoint(pipeExtendB.StartConnector.Origin, true);
            XYZ interB = pipeExtendA.GetProjectPoint(pipeExtendB.EndConnector.Origin, true);
            XYZ interC = pipeExtendB.GetProjectPoint(pipeExtendA.StartConnector.Origin, true);
            XYZ interD = pipeExtendB.GetProjectPoint(pipeExtendA.EndConnector.Origin, true);
            // Flag 0: both of B's ends project onto A, or both of A's ends project onto B.
            // Example: A from x 0 to 10 and B from x 2 to 5 give 0. So does B from x 0 to 20 with
            // A from 5 to 8.
            if ((pipeExtendA.IsPointOnPipingCurve(interA, dis) && pipeExtendA.IsPointOnPipingCurve(interB, dis)) ||
                (pipeExtendB.IsPointOnPipingCurve(interC, dis) && pipeExtendB.IsPointOnPipingCurve(interD, dis)))
            {
                result = 0;
            }
            else if (pipeExtendA.IsPointOnPipingCurve(interA, dis) || pipeExtendA.IsPointOnPipingCurve(interB, dis))
            {
                // Flag 1 tests only B's ends against A. Example: A from x 0 to 10 and B from 8 to
                // 15 give 1, because only B's start projects onto A.
                result = 1;
            }
            else
            {
                // Example: A from x 0 to 10 and B from 12 to 15 have no end projecting onto the
                // other, so the flag is 2.
                result = 2;
            }
            return result;
        }

        /**
         * 方法名称:JudgeWhenDuctIntersec
         * 摘要:判断两根风管端点相互投影的覆盖情况
         * @ param ductExtendA:一根风管
         * @ param ductExtendB:另一根风管
         * @ return:返回标记，
         * 0：一根风管两端的投影都落在另一根风管上
         * 1：风管B只有一端的投影落在风管A上
         * 2：其他情况
         */
        private int JudgeWhenDuctIntersec(PipeExtend<Duct> ductExtendA, PipeExtend<Duct> ductExtendB)
        {
            // Duct version of JudgeWhenPipeIntersec, with the same tolerance and the same flag
            // meanings.
            double dis = 0.016404199475065617;
            int result = -1;
            XYZ interA = ductExtendA.GetProjectPoint(ductExtendB.StartConnector.Origin, true);
            XYZ interB = ductExtendA.GetProjectPoint(ductExtendB.EndConnector.Origin, true);
            XYZ interC = ductExtendB.GetProjectPoint(ductExtendA.StartConnector.Origin, true);
            XYZ interD = ductExtendB.GetProjectPoint(ductExtendA.EndConnector.Origin, true);
            if ((ductExtendA.IsPointOnPipingCurve(interA, dis) && ductExtendA.IsPointOnPipingCurve(interB, dis)) ||
                (ductExtendB.IsPointOnPipingCurve(interC, dis) && ductExtendB.IsPointOnPipingCurve(interD, dis)))
            {
                result = 0;
            }
            else if (ductExtendA.IsPointOnPipingCurve(interA, dis) || ductExtendA.IsPointOnPipingCurve(interB, dis))
            {
                result = 1;
            }
            else
            {
                result = 2;
            }
            return result;
        }
    }
}
