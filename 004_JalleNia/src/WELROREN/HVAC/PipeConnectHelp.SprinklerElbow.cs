/*
 * Connects pipes to sprinkler-type family instances and to each other in a Revit document.
 * PipeConnectHSprinklersElbow is the entry point: it runs a line out along the sprinkler's first
 * connector, meets it with the pipe's unbounded axis, draws a new pipe from that point to the
 * sprinkler, and joins the two pipes with an elbow. When the two pipe radii match, Revit's own
 * NewElbowFitting places the elbow. Otherwise HYNewElbowFitting places the first elbow from the
 * pipe type's routing preferences, sizes and angles it with SetTheElbowParameter, and turns it
 * with ElementMoveMEPHelp before extending both pipes onto it. The other helpers pair pipes by
 * system, find an intersected main pipe, and bridge pipes that do not meet.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using JalleNia.CloudFamily.RevitAPI2016;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Utils.ConnectHelp;
using JalleNia.CloudFamily.Utils.FamilyHelp;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
namespace WELROREN.HVAC
{
    /// <summary>
    /// 管道连接工具
    /// </summary>
    public partial class PipeConnectHelp
    {
        #region 辅助方法
        /// <summary>
        /// 两根异面管道之间生成连接管道
        /// </summary>
        /// <param name="pipes">两根管道</param>
        /// <param name="doc">文档</param>
        /// <returns>连接管道</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<PipeExtend<Pipe>> CreateDifferentPlaneConnectPipes(IList<PipeExtend<Pipe>> pipes, Document doc)
        {
            // The returned list always has two entries: index 0 is the pipe at the pipes[0] end
            // and index 1 is the pipe at the pipes[1] end, so callers can index both ends the same
            // way in every branch.
            List<PipeExtend<Pipe>> connectPipes = new List<PipeExtend<Pipe>>();
            XYZ firstPoint = pipes[0].GetDefferentPlaneInstersection(pipes[1].Piping);
            XYZ secondPoint = pipes[1].GetDefferentPlaneInstersection(pipes[0].Piping);
            // New pipes copy the smaller-diameter pipe; when the diameters are equal, pipes[1] is
            // used.
            Pipe basePipe = pipes[0].GetDiameter() < pipes[1].GetDiameter() ? pipes[0].Piping : pipes[1].Piping;
            Connector firstConnector = pipes[0].GetCloseConnector(firstPoint, false);
            Connector secondConnector = pipes[1].GetCloseConnector(secondPoint, false);
            // Taken when the end of pipes[0] nearest firstPoint is already connected and
            // firstPoint lies off that pipe's curve, so the bridge cannot start there and is
            // shifted along pipes[0] instead.
            if (firstConnector.IsConnected && !pipes[0].IsPointOnPipingCurve(firstPoint))
            {
                Connector distanceConnector = pipes[0].GetDistanceConnector(firstPoint);
                // Unit vector along pipes[0], pointing from the connector near firstPoint towards
                // the one GetDistanceConnector returns.
                XYZ direction = (distanceConnector.Origin - firstConnector.Origin).Normalize();
                // Example on the pipe's axis: close connector at 0, distance connector at 10,
                // firstPoint at -2; the distance is 12, and the point moves 12.3, to 10.3, which
                // is 0.3 past that connector.
                double length = distanceConnector.Origin.DistanceTo(firstPoint) + 0.3;
                XYZ firstOffsetPoint = firstPoint + direction * length;
                // Both points move by the same vector, so the offset pipe keeps the direction and
                // length of firstPoint–secondPoint.
                XYZ secondOffsetPoint = secondPoint + direction * length;
                Pipe offsetPipe = RevitToolsHelp.NewPipe(basePipe, firstOffsetPoint, secondOffsetPoint);
                // The branch pipe runs from secondPoint on pipes[1] to the shifted point, where
                // the elbow joins it to the offset pipe.
                Pipe branchPipe = RevitToolsHelp.NewPipe(basePipe, secondPoint, secondOffsetPoint);
                IList<Pipe> elbowPipes = new List<Pipe>();
                elbowPipes.Add(offsetPipe);
                elbowPipes.Add(branchPipe);
                NewElbowFitting(elbowPipes, true);
                connectPipes.Add(new PipeExtend<Pipe>(offsetPipe));
                connectPipes.Add(new PipeExtend<Pipe>(branchPipe));
            }
            else if (secondConnector.IsConnected && !pipes[1].IsPointOnPipingCurve(secondPoint))
            {
                // Mirror of the first branch, shifted along pipes[1] because its end near
                // secondPoint is connected.
                Connector distanceConnector = pipes[1].GetDistanceConnector(secondPoint);
                XYZ direction = (distanceConnector.Origin - secondConnector.Origin).Normalize();
                double length = distanceConnector.Origin.DistanceTo(secondPoint) + 0.3;
                XYZ firstOffsetPoint = firstPoint + direction * length;
                XYZ secondOffsetPoint = secondPoint + direction * length;
                Pipe offsetPipe = RevitToolsHelp.NewPipe(basePipe, firstOffsetPoint, secondOffsetPoint);
                Pipe branchPipe = RevitToolsHelp.NewPipe(basePipe, firstPoint, firstOffsetPoint);
                IList<Pipe> elbowPipes = new List<Pipe>();
                elbowPipes.Add(offsetPipe);
                elbowPipes.Add(branchPipe);
                NewElbowFitting(elbowPipes, true);
                // Order is reversed here so that index 0 still holds the pipe touching pipes[0]:
                // the branch pipe, which starts at firstPoint.
                connectPipes.Add(new PipeExtend<Pipe>(branchPipe));
                connectPipes.Add(new PipeExtend<Pipe>(offsetPipe));
            }
            else
            {
                // Neither end blocks the bridge, so a single straight pipe joins the two points.
                Pipe connectPipe = RevitToolsHelp.NewPipe(basePipe, firstPoint, secondPoint);
                PipeExtend<Pipe> connectPipeExtend = new PipeExtend<Pipe>(connectPipe);
                connectPipes.Add(connectPipeExtend);
                // The same wrapper is added twice to keep the two-entry contract.
                connectPipes.Add(connectPipeExtend);
            }
            return connectPipes;
        }

        /// <summary>
        /// 获取交点所在的主管
        /// </summary>
        /// <param name="pipes">两根管道</param>
        /// <returns>主管</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Pipe GetIntersectedMainPipe(IList<Pipe> pipes)
        {
            Pipe mainPipe = null;
            // Returns null unless exactly two pipes are given, their axes meet within the 0.03
            // tolerance, and the point lies on one pipe's curve; when the point is on both, the
            // first pipe wins.
            if (pipes.Count == 2)
            {
                PipeExtend<Pipe> firstPipe = new PipeExtend<Pipe>(pipes[0]);
                PipeExtend<Pipe> secondPipe = new PipeExtend<Pipe>(pipes[1]);
                XYZ intersectionPoint = firstPipe.IntersectionPoint(secondPipe.Piping, 0.03);
                if (intersectionPoint != null)
                {
                    if (firstPipe.IsPointOnPipingCurve(intersectionPoint))
                    {
                        mainPipe = firstPipe.Piping;
                    }
                    else if (secondPipe.IsPointOnPipingCurve(intersectionPoint))
                    {
                        mainPipe = secondPipe.Piping;
                    }
                }
            }
            return mainPipe;
        }

        /// <summary>
        /// 按系统把管道两两配对
        /// </summary>
        /// <param name="pipes">管道</param>
        /// <returns>同系统的成对管道</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IList<PipeExtend<Pipe>> GetSameSystemPipePairs(IList<Pipe> pipes)
        {
            IList<PipeExtend<Pipe>> sortedPipes = new List<PipeExtend<Pipe>>();
            IList<PipeExtend<Pipe>> pairedPipes = new List<PipeExtend<Pipe>>();
            int count;
            foreach (Pipe pipe in pipes)
            {
                sortedPipes.Add(new PipeExtend<Pipe>(pipe));
            }
            // Sorting by system id makes pipes of the same system adjacent, so pairs can be found
            // by comparing neighbours.
            sortedPipes = sortedPipes.OrderBy(p => p.GetSystemElementId().IntegerValue).ToList();
            count = sortedPipes.Count;
            // The result is flat: entries 2k and 2k+1 form a pair. Example ids [5,5,5,7,7]: i=0
            // pairs 0 and 1, the inner scan stops at j=2 (5≠7) and sets i=1, and the step moves to
            // 3, which pairs 3 and 4. The output holds pipes 0, 1, 3 and 4.
            for (int i = 0; i < count; i += 2)
            {
                if (i + 1 < count)
                {
                    if (sortedPipes[i].GetSystemElementId().IntegerValue == sortedPipes[i + 1].GetSystemElementId().IntegerValue)
                    {
                        pairedPipes.Add(sortedPipes[i]);
                        pairedPipes.Add(sortedPipes[i + 1]);
                        // Skips the rest of this system so that i+=2 lands on the first pipe of
                        // the next system (i = j−1, then +2 gives j+1).
                        for (int j = i + 1; j < count; j++)
                        {
                            if (j + 1 < count)
                            {
                                if (sortedPipes[j].GetSystemElementId().IntegerValue != sortedPipes[j + 1].GetSystemElementId().IntegerValue)
                                {
                                    i = j - 1;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // With the step of 2, this moves i forward by only one, so a lone pipe
                        // such as id 5 in [5,7,7] is dropped and the scan retries at index 1.
                        i--;
                    }
                }
            }
            return pairedPipes;
        }

        /// <summary>
        /// 获取末端的主连接件
        /// </summary>
        /// <param name="sprinklers">末端</param>
        /// <returns>连接件</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Connector SprinklersMainConnector(FamilyInstance sprinklers)
        {
            // The main connector is simply the first connector the iterator yields; the result is
            // null if the instance's connector set is empty.
            Connector mainConnector = null;
            ConnectorSetIterator connectors = sprinklers.MEPModel.ConnectorManager.Connectors.ForwardIterator();
            while (connectors.MoveNext())
            {
                Connector connector = connectors.Current as Connector;
                if (connector != null)
                {
                    mainConnector = connector;
                    break;
                }
            }
            return mainConnector;
        }

        /// <summary>
        /// 获取族实例的定位点
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private XYZ GetFamilyInstanceLocation(FamilyInstance instance)
        {
            // Works only for point-based instances; for any other Location type the cast gives
            // null and reading Point throws.
            XYZ location = (instance.Location as LocationPoint).Point;
            return location;
        }

        /// <summary>
        /// 沿连接件方向取终点
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private XYZ ConnectorEndPoint(Connector connector)
        {
            // Returns null for a null connector; otherwise the point is 0.1 internal length units
            // out along the connector's BasisZ, e.g. origin (0,0,0) with BasisZ (0,0,-1) gives
            // (0,0,-0.1).
            XYZ endPoint = null;
            if (connector != null)
            {
                Transform coordinateSystem = connector.CoordinateSystem;
                endPoint = connector.Origin + 0.1 * coordinateSystem.BasisZ;
            }
            return endPoint;
        }

        /// <summary>
        /// 沿连接件方向按长度取终点
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private XYZ ConnectorEndPoint(Connector connector, double length)
        {
            XYZ endPoint = null;
            if (connector != null)
            {
                Transform coordinateSystem = connector.CoordinateSystem;
                endPoint = connector.Origin + length * coordinateSystem.BasisZ;
            }
            return endPoint;
        }

        /// <summary>
        /// 沿连接件方向按长度取终点，可附加偏移（毫米）
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private XYZ ConnectorEndPoint(Connector connector, double length, bool addOffset, double offset)
        {
            // The offset is given in millimetres per the summary, divided by 1000 and passed
            // through UnitConvert.LengthToStd, then added along the same BasisZ as length.
            XYZ endPoint = null;
            if (connector != null)
            {
                Transform coordinateSystem = connector.CoordinateSystem;
                if (addOffset)
                {
                    endPoint = connector.Origin + length * coordinateSystem.BasisZ + UnitConvert.LengthToStd(offset / 1000) * coordinateSystem.BasisZ;
                }
                else
                {
                    endPoint = connector.Origin + length * coordinateSystem.BasisZ;
                }
            }
            return endPoint;
        }

        /// <summary>
        /// 沿连接件方向偏移（毫米）取点
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private XYZ ConnectorOffsetPoint(Connector connector, bool addOffset, double offset)
        {
            // Same rule as above, but it starts at the connector origin with no base length; when
            // addOffset is false, the origin itself is returned.
            XYZ offsetPoint = null;
            if (connector != null)
            {
                Transform coordinateSystem = connector.CoordinateSystem;
                if (addOffset)
                {
                    offsetPoint = connector.Origin + UnitConvert.LengthToStd(offset / 1000) * coordinateSystem.BasisZ;
                }
                else
                {
                    offsetPoint = connector.Origin;
                }
            }
            return offsetPoint;
        }

        /// <summary>
        /// 求两曲线交点
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private XYZ GetIntersectionPoint(Curve oldCurve, Curve newCurve)
        {
            XYZ intersectionPoint = null;
            IntersectionResultArray results;
            SetComparisonResult result = oldCurve.Intersect(newCurve, out results);
            // Disjoint means no intersection and gives null; otherwise only the first reported
            // point is used.
            if (result != SetComparisonResult.Disjoint)
            {
                if (!results.IsEmpty)
                {
                    intersectionPoint = results[0].XYZPoint;
                }
            }
            return intersectionPoint;
        }
        #endregion

        #region 构件与管道连接
        /// <summary>
        /// 构件与管道连接
        /// </summary>
        /// <param name="pipe">管道</param> 
        /// <param name="sprinklers">末端</param>
        /// <returns>是否连接成功</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool PipeConnectHSprinklersElbow(ref Pipe pipe, FamilyInstance sprinklers)
        {
            // All model changes run in a SubTransaction. It is committed only when the connection
            // succeeds; the finally block rolls back any status other than Committed, including
            // after an exception, which is turned into a false return.
            bool connect = false;
            SubTransaction transaction = null;
            try
            {
                Document doc = pipe.Document;
                Connector sprinklersConnector = this.SprinklersMainConnector(sprinklers);
                transaction = new SubTransaction(doc);
                transaction.Start();
                IList<XYZ> startAndEndPoint = new List<XYZ>();
                startAndEndPoint.Add(sprinklersConnector.Origin);
                // The sprinkler segment runs from its connector origin 0.1 along the connector's
                // direction; both lines are made unbound next, so the short lengths only fix the
                // directions.
                startAndEndPoint.Add(this.ConnectorEndPoint(sprinklersConnector));
                PipeExtend<Pipe> pipeExtend = new PipeExtend<Pipe>(pipe);
                Curve oldCurve = Line.CreateBound(startAndEndPoint[0], startAndEndPoint[1]);
                Curve newCurve = Line.CreateBound(pipeExtend.StartConnector.Origin, pipeExtend.EndConnector.Origin);
                oldCurve.MakeUnbound();
                newCurve.MakeUnbound();
                XYZ intersectionPoint = this.GetIntersectionPoint(oldCurve, newCurve);
                // This overload receives both segments' end points and may replace
                // intersectionPoint through ref before the null check below.
                ElementMoveMEPHelp(startAndEndPoint[0], startAndEndPoint[1],
                    pipeExtend.StartConnector.Origin, pipeExtend.EndConnector.Origin, ref intersectionPoint);
                if (intersectionPoint != null)
                {
                    // A sprinkler that is already connected is left alone and the method returns
                    // false.
                    if (!sprinklersConnector.IsConnected)
                    {
                        Pipe newPipe = RevitToolsHelp.NewPipe(pipe, intersectionPoint, sprinklersConnector.Origin);
                        // The new pipe takes the sprinkler connector's size before it is connected
                        // to it.
                        SetPipeSizeParameter(sprinklersConnector, newPipe);
                        RevitToolsHelp.ConnectTwoElement(sprinklersConnector, newPipe);
                        // Regenerating refreshes the new pipe and its connection before its
                        // connectors are looked up near the intersection.
                        doc.Regenerate();
                        PipeExtend<Pipe> newPipeExtend = new PipeExtend<Pipe>(newPipe);
                        Connector pipeCloseConnector = pipeExtend.GetAppropriateConnector(intersectionPoint);
                        Connector newPipeCloseConnector = newPipeExtend.GetAppropriateConnector(intersectionPoint);
                        // The elbow is made only if both pipes have a free connector at the
                        // intersection; otherwise nothing is committed.
                        if (pipeCloseConnector != null
                            && newPipeCloseConnector != null
                            && !pipeCloseConnector.IsConnected
                            && !newPipeCloseConnector.IsConnected)
                        {
                            // Radii are compared exactly; any difference leads to the custom elbow
                            // path.
                            if (pipeCloseConnector.Radius == newPipeCloseConnector.Radius)  //半径相同，直接加弯头
                            {
                                doc.Create.NewElbowFitting(pipeCloseConnector, newPipeCloseConnector);
                            }
                            else
                            {
                                RoutingPreferenceManager manager = pipe.PipeType.RoutingPreferenceManager;
                                RoutingPreferenceRuleGroupType groupType = RoutingPreferenceRuleGroupType.Elbows;
                                // Uses the first rule of the pipe type's elbow group; if the type
                                // has no elbow rule, the call throws and the method returns false
                                // after a rollback.
                                ElementId type = manager.GetRule(groupType, 0).MEPPartId;
                                FamilySymbol fs = pipe.Document.GetElement(type) as FamilySymbol;
                                HYNewElbowFitting(pipeExtend, newPipeExtend, fs, intersectionPoint);
                            }
                            doc.Regenerate();
                            connect = true;
                        }
                    }
                }
                if (connect)
                {
                    transaction.Commit();
                }
                return connect;
            }
            catch (Exception)
            {
                connect = false;
                return connect;
            }
            finally
            {
                if (transaction != null)
                {
                    TransactionStatus tansStatus = TransactionStatus.Uninitialized;
                    tansStatus = transaction.GetStatus();
                    if (tansStatus != TransactionStatus.Committed)
                    {
                        transaction.RollBack();
                    }
                }
            }
        }
        #endregion

        #region 构件管道连接弯头

        //生成弯头  myPipe开始用于生成弯头的，myPipe2 用于弯头连接的
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FamilyInstance HYNewElbowFitting(PipeExtend<Pipe> myPipe, PipeExtend<Pipe> myPipe2, FamilySymbol fs, XYZ intersectionPoint)
        {
            // Needs an open transaction on the document, since it creates, moves and edits an
            // element.
            FamilyInstance fm0 = null;   //生成弯头
            Document doc = myPipe.Piping.Document;
            Level level = doc.GetElement(myPipe.Piping.LevelId) as Level;
            // The symbol is activated before placement because an inactive family symbol cannot be
            // used to create an instance.
            RevitToolsHelp.ActivateFamilySymbol(fs);
            FamilyInstance my = doc.Create.NewFamilyInstance(intersectionPoint, fs, level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
            doc.Regenerate();
            //调整位置
            if ((my.Location as LocationPoint).Point.DistanceTo(intersectionPoint) > 0.001)
            {
                XYZ move = intersectionPoint - (my.Location as LocationPoint).Point;
                ElementTransformUtils.MoveElement(doc, my.Id, move);
            }    
            //根据管道大小，调整弯头尺寸
            SetTheElbowParameter(my, myPipe, myPipe2); 
            // Size and angle are set before the rotation, so the connector directions used for
            // alignment belong to the final elbow shape.
            ElementMoveMEPHelp(my, myPipe, myPipe2, intersectionPoint);
            doc.Regenerate();
            fm0 = my;
            return fm0;
        }

        //根据管道大小，调整弯头尺寸
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetTheElbowParameter(FamilyInstance my, PipeExtend<Pipe> myPipe, PipeExtend<Pipe> myPipe2)
        {
            #region 根据管道大小，设置弯头尺寸
            // The size comes from myPipe's diameter only; a pipe with no diameter parameter makes
            // this method throw.
            Parameter pa = myPipe.Piping.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
            if (pa != null)
            {
                // The first writable parameter among the three names is set: 管径1 takes half the
                // diameter, and 管径2 or 直径 takes the full value. If none is writable, the size is
                // left as it is.
                if ( my.GetParameter("管径1") != null &&  !my.GetParameter("管径1").IsReadOnly)
                {
                    my.GetParameter("管径1").Set(pa.AsDouble() / 2);
                }
                else if (my.GetParameter("管径2") != null &&  !my.GetParameter("管径2").IsReadOnly)
                {
                    my.GetParameter("管径2").Set(pa.AsDouble());
                }
                else if (my.GetParameter("直径") != null && !my.GetParameter("直径").IsReadOnly)
                {
                    my.GetParameter("直径").Set(pa.AsDouble());
                }
            }
            else
            {
                throw new Exception("主管未返现直径参数");
            }
            #endregion

            #region 设置弯头角度
            // The angle is read from the two connectors returned for myPipe2; with fewer than two,
            // it stays 0 and nothing is set.
            IList<Connector> myPipe2Connector = myPipe.GetAppropriateConnector(myPipe2.Piping);
            double angle = 0;
            if (myPipe2Connector != null && myPipe2Connector.Count > 1)
            {
                //判断两连接件是否正好反向
                if (myPipe2Connector[0].CoordinateSystem.BasisZ.IsAlmostEqualTo(-myPipe2Connector[1].CoordinateSystem.BasisZ))
                {
                    angle = 0;
                }
                else
                {
                    // Example: BasisZ (1,0,0) and (0,1,0) give the angle between (1,0,0) and
                    // (0,-1,0), which is π/2.
                    angle = myPipe2Connector[0].CoordinateSystem.BasisZ.AngleTo(-myPipe2Connector[1].CoordinateSystem.BasisZ);
                }
            }

            // A zero angle (connectors exactly opposite) leaves the family's own angle unchanged.
            if (angle > 0.0001)
            {
                Parameter elbowAngle = my.GetParameter("角度") as Parameter;
                if (elbowAngle != null && !elbowAngle.IsReadOnly)
                {
                    elbowAngle.Set(angle);
                }
                else
                {
                    // Without a writable 角度 parameter, only a 90° joint (within 0.0001 rad) is
                    // accepted; any other angle throws.
                    if (Math.Abs(angle - (Math.PI / 2)) > 0.0001)
                    {
                        throw new Exception("特殊风管连接不为90度,可选择其它弯头.");
                    }
                }
            }
            #endregion           
        }
        #endregion

        #region 弯头连接管道方向移动

        /// <summary>
        /// 按管道方向旋转弯头，并把两根管道延伸到弯头的连接件；
        /// myPipe：与弯头主连接件相连的管道；
        /// myPipe2：与弯头另一连接件相连的管道
        /// </summary>
        /// <param name="my">弯头</param>
        /// <param name="myPipe">管道</param>
        /// <param name="myPipe2">管道</param>
        /// <param name="intersectionPoint">交点</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ElementMoveMEPHelp(FamilyInstance my, PipeExtend<Pipe> myPipe, PipeExtend<Pipe> myPipe2, XYZ intersectionPoint)
        {
            ConnectHelper connectHelperModify = new ConnectHelper();
            // The elbow's other connector is the last one found whose origin differs from the main
            // connector's origin.
            Connector myElementMainConnector = connectHelperModify.GetTeeMainConnector(my);
            Connector myElementTypeConnector = null;
            ConnectorSetIterator myMEPModelConnectors = my.MEPModel.ConnectorManager.Connectors.ForwardIterator();
            while (myMEPModelConnectors.MoveNext())
            {
                Connector myConnector = myMEPModelConnectors.Current as Connector;
                if (!myConnector.Origin.IsAlmostEqualTo(myElementMainConnector.Origin))
                {
                    myElementTypeConnector = myConnector;
                }
            }

            //按弯头方向旋转
            Connector myPipe1Connector = myPipe.GetAppropriateConnector(intersectionPoint);
            Connector myPipe2Connector = myPipe2.GetAppropriateConnector (intersectionPoint);
            Connector myPlugPipeConnector = myPipe2.GetDistanceConnector(intersectionPoint);

            RotateFamilyHelp rotateElementHelp = new RotateFamilyHelp();
            double rotate = 0;
            // The first rotation turns the main connector's reversed direction onto myPipe's
            // connector direction; the axis is the normalised cross product of the two directions.
            XYZ direction = myPipe1Connector.CoordinateSystem.BasisZ.CrossProduct(-myElementMainConnector.CoordinateSystem.BasisZ).Normalize();
            rotate = 360 - (RevitToolsHelp.GetTwoVectorAngle(myPipe1Connector.CoordinateSystem.BasisZ, -myElementMainConnector.CoordinateSystem.BasisZ, direction) * 180/Math.PI);

            // Parallel directions give a zero cross product, so the Z axis is used as the rotation
            // axis instead.
            if (direction.IsAlmostEqualTo(new XYZ(0, 0, 0)))
            {
                direction = new XYZ(0, 0, 1);
            }
            rotateElementHelp.RotateElem(my, intersectionPoint, direction, rotate);

            //弯头绕管道方向调整
            direction = (myPipe.StartConnector.Origin - myPipe.EndConnector.Origin).Normalize();
            XYZ direction2;
            // The angle is measured about the cross product of myPipe2's far connector direction
            // and the elbow's other connector direction.
            direction2 = myPlugPipeConnector.CoordinateSystem.BasisZ.CrossProduct(myElementTypeConnector.CoordinateSystem.BasisZ).Normalize();

            int i = 0;
            // This runs at most three times, stopping once the elbow's other connector faces the
            // same way as myPipe2's far connector.
            while (!VectorDirection(myPlugPipeConnector, myElementTypeConnector) && i < 3)
            {
                rotate = RevitToolsHelp.GetTwoVectorAngle(myPlugPipeConnector.CoordinateSystem.BasisZ, myElementTypeConnector.CoordinateSystem.BasisZ, direction2) * 180 / Math.PI;
                if (direction2.IsAlmostEqualTo(new XYZ(0, 0, 0)))
                {
                    // A zero cross product while the directions still differ means they are
                    // opposite, so a half turn is used.
                    rotate = 180;     //调头
                }
                rotateElementHelp.RotateElem(my, intersectionPoint, direction, rotate);
                i++;
            }
            //连线
            myPipe.Extend(myElementMainConnector);
            // Extending both pipes onto the elbow connectors closes the joint; this relies on the
            // rotations above having aligned the connectors.
            myPipe2.Extend(myElementTypeConnector);
        }

        //判断向量方向
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool VectorDirection(Connector connector1, Connector connector2)
        {
            // True only when both connectors exist and their BasisZ vectors match both by
            // IsAlmostEqualTo and by an angle of at most 0.001 rad.
            bool direction = true;
            if (connector1 == null || connector2 == null)
            {
                return false;
            }
            double d1 = connector1.CoordinateSystem.BasisZ.AngleTo(connector2.CoordinateSystem.BasisZ);
            if (!connector1.CoordinateSystem.BasisZ.IsAlmostEqualTo(connector2.CoordinateSystem.BasisZ) || d1 > 0.001)
            {
                direction = false;
            }
            return direction;
        }
        #endregion

        #region 管道尺寸
        /// <summary>
        /// 按连接件尺寸设置管道尺寸
        /// </summary>
        /// <param name="connector">连接件</param>
        /// <param name="pipe">管道</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetPipeSizeParameter(Connector connector, Pipe pipe)
        {
            // Rectangular connectors copy height and width, and round ones copy the diameter. Any
            // other shape leaves the pipe's size unchanged.
            if (connector.Shape == ConnectorSharp.Rect)
            {
                double height = connector.Height;
                double width = connector.Width;
                Parameter heightParameter = pipe.get_Parameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM);
                heightParameter.Set(height);
                Parameter widthParameter = pipe.get_Parameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM);
                widthParameter.Set(width);
            }
            else if (connector.Shape == ConnectorSharp.Round)
            {
                double radius = connector.Radius;
                Parameter diameterParameter = pipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
                // The connector gives a radius while the pipe takes a diameter, e.g. radius 0.0833
                // sets 0.1667.
                diameterParameter.Set(radius * 2);
            }
        }

        /// <summary>
        /// 毫米转英尺
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static double MillimeterToFeet(double millimeter)
        {
            // There are 304.8 mm in a foot, so 152.4 returns 0.5.
            return millimeter / 304.8;
        }
        #endregion
    }
}
