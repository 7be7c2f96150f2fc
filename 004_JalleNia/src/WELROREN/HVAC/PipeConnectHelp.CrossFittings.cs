/*
 * Builds pipe tee and cross fittings in a Revit model and supports them with ordering,
 * connector-matching and parameter helpers. The cross path works in a fixed order. It finds where
 * the first pipe meets the third. Where a pipe is listed twice, it splits that pipe at the
 * crossing so each side of the junction has its own segment. It then picks the free connector
 * nearest the crossing on each of the four segments and asks the document to create the cross. The
 * splitting and the fitting are wrapped in a SubTransaction, which is rolled back on any failure.
 * SetCrossBranchParameters copies a branch pipe's diameter and hookup angle onto a fitting's
 * family parameters.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using JalleNia.CloudFamily.RevitAPI2016;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace WELROREN.HVAC
{
    public partial class PipeConnectHelp
    {
        /// <summary>
        /// 将三根管排序
        /// 第二根为垂直直径
        /// </summary>
        /// <param name="pipes"></param>
        /// <param name="hasNormalPipe"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IList<Pipe> SortTeePipes(IList<Pipe> pipes, out string hasNormalPipe)
        {
            IList<Pipe> newPipes = new List<Pipe>();
            hasNormalPipe = "";
            // Anything other than exactly three pipes yields null, with the reason in
            // hasNormalPipe. On success hasNormalPipe stays empty.
            if (pipes.Count != 3)
            {
                hasNormalPipe = "不是三根管";
                return null;
            }
            var firstPipe = new PipeExtend<Pipe>(pipes[0]);
            var secondPipe = new PipeExtend<Pipe>(pipes[1]);
            var thirdPipe = new PipeExtend<Pipe>(pipes[2]);
            // Pairs are tried in the order (0,1), (0,2), (1,2), and the first pair that is on one
            // line or XY-parallel wins. That pair goes first and second in the result, and the
            // remaining pipe goes last. For example, if only pipes[1] and pipes[2] match, the
            // result is [pipes[1], pipes[2], pipes[0]].
            if (firstPipe.IsPipingOnLine(secondPipe.Piping) || firstPipe.IsXYParallel(secondPipe.Piping))
            {
                newPipes.Add(firstPipe.Piping);
                newPipes.Add(secondPipe.Piping);
                newPipes.Add(thirdPipe.Piping);
            }
            else if (firstPipe.IsPipingOnLine(thirdPipe.Piping) || firstPipe.IsXYParallel(thirdPipe.Piping))
            {
                newPipes.Add(firstPipe.Piping);
                newPipes.Add(thirdPipe.Piping);
                newPipes.Add(secondPipe.Piping);
            }
            else if (secondPipe.IsPipingOnLine(thirdPipe.Piping) || secondPipe.IsXYParallel(thirdPipe.Piping))
            {
                newPipes.Add(secondPipe.Piping);
                newPipes.Add(thirdPipe.Piping);
                newPipes.Add(firstPipe.Piping);
            }
            else
            {
                hasNormalPipe = "没有一根水平管线垂直于另外两根";
                return null;
            }
            return newPipes;
        }

        /// <summary>
        /// 判断两个Connectior是否反向对接，并且半径相同
        /// </summary>
        /// <param name="conA"></param>
        /// <param name="conB"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsOppositeConnector(Connector conA, Connector conB)
        {
            bool result = true;
            if (conA == null || conB == null)
            {
                return false;
            }
            // AngleTo returns radians. The 0.005 bound allows about a third of a degree of
            // misalignment between one connector's Z axis and the reversed Z axis of the other.
            var angle = conA.CoordinateSystem.BasisZ.AngleTo(-(conB.CoordinateSystem.BasisZ));
            // Both the IsAlmostEqualTo test and the angle bound must pass. Only then are the radii
            // compared, with a tolerance of 0.001 in Revit's internal length units.
            if (!conA.CoordinateSystem.BasisZ.IsAlmostEqualTo(-(conB.CoordinateSystem.BasisZ)) || angle > 0.005)
            {
                result = false;
            }
            else if (Math.Abs(conA.Radius - conB.Radius) > 0.001)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 可以调整角度的方向判断
        /// </summary>
        /// <param name="conA"></param>
        /// <param name="conB"></param>
        /// <param name="angle"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsOppositeConnectorWithinAngle(Connector conA, Connector conB, double angle)
        {
            bool result = true;
            if (conA == null || conB == null)
            {
                return false;
            }
            // This is the same direction test as IsOppositeConnector, but the caller supplies the
            // angle bound and radii are not compared.
            var newAngle = conA.CoordinateSystem.BasisZ.AngleTo(-(conB.CoordinateSystem.BasisZ));
            // The result is true only when IsAlmostEqualTo holds and the angle is no larger than
            // the caller's bound.
            if (!conA.CoordinateSystem.BasisZ.IsAlmostEqualTo(-(conB.CoordinateSystem.BasisZ)) ||
                newAngle > angle)
            {
                result = false;
            }  
            return result;
        }

        /// <summary>
        /// n selects which family parameter set receives the branch data: 1 writes closingSize and
        /// hookupAngle, 2 writes closingSize1 and hookupAngle1. Any other value writes nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetCrossBranchParameters(FamilyInstance familyInstance, PipeExtend<Pipe> aboardPipeExtend, PipeExtend<Pipe> branchPipeExtend, int n)
        {
            // These are the connectors of the abord pipe that are matched against the branch pipe.
            // The angle is read only when at least two are returned; otherwise it stays 0 and no
            // angle is written.
            IList<Connector> connectors = aboardPipeExtend.GetAppropriateConnector(branchPipeExtend.Piping);
            double angle = 0;
            if(connectors != null &&  connectors.Count > 1)
            {
                // Connectors facing exactly opposite give angle 0, so no hookup angle is set.
                if (connectors[0].CoordinateSystem.BasisZ.IsAlmostEqualTo(-(connectors[1].CoordinateSystem.BasisZ)))
                {
                    angle = 0;
                }
                else
                {
                    // This is the deviation from straight-through, in radians. For example,
                    // perpendicular connectors give PI/2, about 1.5708.
                    angle = connectors[0].CoordinateSystem.BasisZ.AngleTo(-(connectors[1].CoordinateSystem.BasisZ));
                }
            }
            //管道直径
            var diapara = branchPipeExtend.Piping.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
            //直径
            if (1 == n)
            {
                if (diapara != null)
                {
                    // The branch pipe's nominal diameter is copied as a raw double in internal
                    // units, and only into a writable parameter.
                    Parameter paraClosingSize = familyInstance.GetParameter(ExternalParameter.HVAC_PAT.PatConstant.HVAC_CROSS.closingSize);
                    if (paraClosingSize != null && !paraClosingSize.IsReadOnly)
                    {
                        paraClosingSize.Set(diapara.AsDouble());
                    }
                }
                // Angles of 0.0001 rad or less are treated as straight and leave the angle
                // parameter untouched.
                if (angle > 0.0001)
                {
                    Parameter parafeta_Diam = familyInstance.GetParameter(ExternalParameter.HVAC_PAT.PatConstant.HVAC_CROSS.hookupAngle);
                    //设置一个角度接管套
                    if (parafeta_Diam != null && !parafeta_Diam.IsReadOnly)
                    {
                        parafeta_Diam.Set(angle);
                    }
                    else if (Math.Abs(angle - Math.PI / 2) > 0.0001)
                    {
                        // This is reached only when the angle parameter is missing or read-only
                        // and the angle is not PI/2 within 0.0001. At exactly 90 degrees a missing
                        // parameter is accepted silently.
                        throw new Exception("四通出现交管90度，无法设置");
                    }
                }
            }
            else if (2 == n)
            {
                //直径
                if (diapara != null)
                {
                    // The second branch uses the closingSize1 parameter instead of closingSize.
                    Parameter parafeta_Diam = familyInstance.GetParameter(ExternalParameter.HVAC_PAT.PatConstant.HVAC_CROSS.closingSize1);
                    if (parafeta_Diam != null && !parafeta_Diam.IsReadOnly)
                    {
                        parafeta_Diam.Set(diapara.AsDouble());
                    }
                }
                if (angle > 0.0001)
                {
                    var para = familyInstance.GetParameter(ExternalParameter.HVAC_PAT.PatConstant.HVAC_CROSS.hookupAngle1);
                    if (para == null || para.AsDouble().ToString() == null)
                    {
                        // When the family has no hookupAngle1, the second branch falls back to the
                        // shared hookupAngle parameter.
                        para = familyInstance.GetParameter(ExternalParameter.HVAC_PAT.PatConstant.HVAC_CROSS.hookupAngle);
                    }

                    if (para != null && !para.IsReadOnly)
                    {
                        para.Set(angle);
                    }
                    else if (Math.Abs(angle - Math.PI / 2) > 0.0001)
                    {
                        // This follows the same rule as the first branch: a missing or read-only
                        // angle parameter is tolerated only at 90 degrees.
                        throw new Exception("四通出现交管90度，无法设置");
                    }
                }
            }
        }

        /// <summary>
        /// 处理一个四通,这里用于计算的管线必须为全管
        /// </summary>
        /// <param name="pipes"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool NewCrossFitting(ref IList<Pipe> pipes, bool beReginerate = true)
        {
            // Any exception in the body is swallowed and reported as false. Callers get no reason
            // for the failure.
            Boolean result = false;
            SubTransaction trans = null;
            try
            {
                // With fewer than four pipes this throws, which the catch below turns into a false
                // result.
                if (pipes.Count < 4)
                {
                    throw new ArgumentNullException("管截的数量小于4,无法创建四通", "faceReferences");
                }
                var doc = pipes[0].Document;
                IList<Pipe> list = new List<Pipe>();
                // The code then treats list[0] and list[1] as the two halves of one run, and
                // list[2] and list[3] as the other run. An entry is repeated when a run is still a
                // single unsplit pipe.
                list = SortCrossPipes(pipes);
                // Each PipeExtend wraps one pipe so its geometry helpers can be used. The wrappers
                // for the first and third pipes are reused after any split.
                var firstPipe = new PipeExtend<Pipe>(list[0]);
                var secondPipe = new PipeExtend<Pipe>(list[1]);
                var thirdPipe = new PipeExtend<Pipe>(list[2]);
                var fourthPipe = new PipeExtend<Pipe>(list[3]);
                PipeExtend<Pipe> newSecondPipe = null;
                PipeExtend<Pipe> newFourthPipe = null;
                //开启事务给管道分段
                if (beReginerate)
                {
                    // When beReginerate is false, no SubTransaction is opened here. The changes
                    // then rely on a transaction the caller already has open, and nothing is
                    // rolled back on failure.
                    trans = new SubTransaction(doc);
                    trans.Start();
                }
                //判断两根是否相交,计算出相交点
                XYZ insectionPoint = firstPipe.IntersectionPoint(thirdPipe.Piping, 0.03);
                // The first and third pipes are intersected with a tolerance of 0.03. If they do
                // not meet, nothing is created, the transaction still commits, and false is
                // returned.
                if (insectionPoint != null)
                {
                    //判断是同一根管，还是相交的管
                    if (firstPipe.Piping.UniqueId == secondPipe.Piping.UniqueId)
                    {
                        // A run given as the same pipe twice is cut at the crossing. Index 1 of
                        // the split result becomes the second segment, while firstPipe keeps
                        // wrapping the original element.
                        IList<Pipe> newSeconds = new List<Pipe>();
                        newSeconds = firstPipe.Separate(insectionPoint);
                        newSecondPipe = new PipeExtend<Pipe>(newSeconds[1]);
                    }
                    else
                    {
                        // Two distinct pipes form a run only if they lie on one line. Otherwise
                        // newSecondPipe stays null and no fitting is made.
                        if (firstPipe.IsPipingOnLine(secondPipe.Piping))
                        {
                            newSecondPipe = new PipeExtend<Pipe>(secondPipe.Piping);
                        }
                    }
                    // The third/fourth run gets the same split-or-collinear handling as the
                    // first/second run.
                    if (thirdPipe.Piping.UniqueId == fourthPipe.Piping.UniqueId)
                    {
                        IList<Pipe> newThirds = new List<Pipe>();
                        newThirds = thirdPipe.Separate(insectionPoint);
                        newFourthPipe = new PipeExtend<Pipe>(newThirds[1]);
                    }
                    else
                    {
                        if (thirdPipe.IsPipingOnLine(fourthPipe.Piping))
                        {
                            newFourthPipe = new PipeExtend<Pipe>(fourthPipe.Piping);
                        }
                    }
                    // A fitting is attempted only when both runs have their second segment.
                    if (newSecondPipe != null && newFourthPipe != null)
                    {
                        Connector connectorFirst = null, connectorThird = null, connectorSecond = null, connectorFourth = null;

                        // GetConnectors returns, for each run, the connector nearest the crossing
                        // on each segment, with the larger-diameter segment's connector first.
                        GetConnectors(firstPipe, newSecondPipe, insectionPoint, out connectorFirst, out connectorSecond);
                        GetConnectors(thirdPipe, newFourthPipe, insectionPoint, out connectorThird, out connectorFourth);

                        //原则上将直径大的的管做基准管线
                        //因为之前两根管的四个端点未必分别分布在十字交叉的位置
                        if (GetLargeDiameter(firstPipe, newSecondPipe) < GetLargeDiameter(thirdPipe, newFourthPipe))
                        {
                            //交换两根管的连接点
                            GetConnectors(thirdPipe, newFourthPipe, insectionPoint, out connectorFirst, out connectorSecond);
                            // When the third/fourth run has the larger diameter, the two runs swap
                            // roles. The fatter run's connectors are then passed as the first pair
                            // to NewCrossFitting.
                            GetConnectors(firstPipe, newSecondPipe, insectionPoint, out connectorThird, out connectorFourth);
                        }
                        // The cross is created only if all four connectors exist and none is
                        // already connected. Otherwise result stays false, but any split made
                        // above is kept.
                        if (connectorFirst != null && connectorThird != null && connectorSecond != null && connectorFourth != null &&
                            !connectorFirst.IsConnected && !connectorSecond.IsConnected && !connectorThird.IsConnected && !connectorFourth.IsConnected)
                        {
                            // The connector order is first and second from one run, then fourth
                            // and third from the other run.
                            doc.Create.NewCrossFitting(connectorFirst, connectorSecond, connectorFourth, connectorThird);
                            result = true;
                        }
                    }
                    // The caller's list is cleared and refilled in place whenever both runs
                    // resolved, even if the fitting itself was not created. The list then holds
                    // the split segments in run order.
                    if (newSecondPipe != null && newFourthPipe != null)
                    {
                        pipes.Clear();
                        pipes.Add(firstPipe.Piping);
                        pipes.Add(newSecondPipe.Piping);
                        pipes.Add(thirdPipe.Piping);
                        pipes.Add(newFourthPipe.Piping);
                    }
                }
                // Regenerate runs before commit so the new fitting and split pipes are up to date
                // for the caller.
                if (beReginerate)
                {
                    doc.Regenerate();
                    trans.Commit();
                }
                return result;
            }
            catch (Exception)
            {
                result = false;
                return result;
            }
            finally
            {
                // Only a transaction this method opened is checked. If it did not commit, for
                // example after an exception, the rollback also undoes any pipe splits.
                if (trans != null)
                {
                    TransactionStatus transactionStatus = trans.GetStatus();
                    if (TransactionStatus.Committed != transactionStatus)
                    {
                        trans.RollBack();
                    }
                }
            }
        }

        /// <summary>
        /// 获取相交过的（可能进行过分割）线段的较大直径
        /// </summary>
        /// <param name="firstPipeEx"></param>
        /// <param name="secondPipeEx"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private double GetLargeDiameter(PipeExtend<Pipe> firstPipeEx, PipeExtend<Pipe> secondPipeEx)
        {
            // Returns the larger of the two segments' diameters; on a tie the second segment's
            // value is returned.
            return firstPipeEx.GetDiameter() > secondPipeEx.GetDiameter() ? firstPipeEx.GetDiameter() : secondPipeEx.GetDiameter();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsEcondPipeMuch(PipeExtend<Pipe> firstPipeExt, PipeExtend<Pipe> secondPipeExt)
        {
            // True only when the first diameter is strictly larger, so equal diameters count as
            // false.
            return firstPipeExt.GetDiameter() > secondPipeExt.GetDiameter();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetConnectors(PipeExtend<Pipe> firstPipeExt, PipeExtend<Pipe> secondPipeExt, XYZ insertPoint, out Connector newConnectorFirst, out Connector newConnectorSecond)
        {
        
            // newConnectorFirst always comes from the segment whose diameter is not smaller, and
            // on a tie from the second segment. For example, diameters 0.3 and 0.5 put the second
            // segment's connector first.
            if (IsEcondPipeMuch(firstPipeExt, secondPipeExt))
            {
                newConnectorFirst = firstPipeExt.GetAppropriateConnector(insertPoint);
                newConnectorSecond = secondPipeExt.GetAppropriateConnector(insertPoint);
            }
            else
            {
                newConnectorSecond = firstPipeExt.GetAppropriateConnector(insertPoint);
                newConnectorFirst = secondPipeExt.GetAppropriateConnector(insertPoint);
            }
        }

        /// <summary>
        /// 根据对应点求得四通位置
        /// </summary>
        /// <param name="pipes"></param>
        /// <param name="xyzs"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FamilyInstance NewCrossFitting(IList<Pipe> pipes, IList<XYZ> xyzs)
        {
            // Unlike the bool overload, this version rethrows failures and does not re-sort the
            // pipes. Callers must pass them already in run order, with xyzs holding at least four
            // points aligned one-to-one with pipes.
            FamilyInstance result = null;
            SubTransaction trans = null;
            try
            {
                // This throw happens before the transaction exists, so the finally block has
                // nothing to roll back.
                if (pipes.Count < 4)
                {
                    throw new ArgumentNullException("管截的数量小于4,无法创建四通", "faceReferences");
                }
                var doc = pipes[0].Document;

                // Each wrapper is built with its matching point from xyzs. Point i belongs to pipe
                // i.
                PipeExtend<Pipe> firstPipeEx = new PipeExtend<Pipe>(pipes[0], xyzs[0]);
                PipeExtend<Pipe> secondPipeEx = new PipeExtend<Pipe>(pipes[1], xyzs[1]);
                PipeExtend<Pipe> thirdPipeEx = new PipeExtend<Pipe>(pipes[2], xyzs[2]);
                PipeExtend<Pipe> fourthPipeEx = new PipeExtend<Pipe>(pipes[3], xyzs[3]);

                PipeExtend<Pipe> newSecondPipeEx = null;
                PipeExtend<Pipe> newFourthPipeEx = null;
                //开启事务给管道分段
                trans = new SubTransaction(doc);
                // The SubTransaction is always opened here, so the method needs an enclosing
                // Transaction from the caller.
                trans.Start();
                //判断两根是否相交,计算出相交点
                XYZ insectionPoint = firstPipeEx.IntersectionPoint(thirdPipeEx.Piping, 0.001);
                // The intersection uses a tolerance of 0.001, which is tighter than the 0.03 used
                // by the bool overload. With no intersection, the transaction commits unchanged
                // and null is returned.
                if (insectionPoint != null)
                {
                    //判断是同一根管，还是相交的管
                    if (firstPipeEx.Piping.UniqueId == secondPipeEx.Piping.UniqueId)
                    {
                        IList<Pipe> newSeconds = new List<Pipe>();
                        newSeconds = firstPipeEx.Separate(insectionPoint);
                        // The new second segment reuses xyzs[1] as its point, and the new fourth
                        // segment reuses xyzs[3].
                        newSecondPipeEx = new PipeExtend<Pipe>(newSeconds[1], xyzs[1]);
                    }
                    else
                    {
                        if (firstPipeEx.IsPipingOnLine(secondPipeEx.Piping))
                        {
                            newSecondPipeEx = new PipeExtend<Pipe>(secondPipeEx.Piping, xyzs[1]);
                        }
                    }
                    if (thirdPipeEx.Piping.UniqueId == fourthPipeEx.Piping.UniqueId)
                    {
                        IList<Pipe> newThirds = new List<Pipe>();
                        newThirds = thirdPipeEx.Separate(insectionPoint);
                        newFourthPipeEx = new PipeExtend<Pipe>(newThirds[1], xyzs[3]);
                    }
                    else
                    {
                        if (thirdPipeEx.IsPipingOnLine(fourthPipeEx.Piping))
                        {
                            newFourthPipeEx = new PipeExtend<Pipe>(fourthPipeEx.Piping, xyzs[3]);
                        }
                    }
                    // If either run cannot be resolved, the method throws instead of returning
                    // null. The rollback in finally then undoes any split already made.
                    if (newSecondPipeEx != null && newFourthPipeEx != null)
                    {
                        // Connectors are passed to NewCrossFitting in list order (first, second,
                        // third, fourth) with no diameter-based swap.
                        Connector xcon = firstPipeEx.GetAppropriateConnector(insectionPoint);
                        Connector ycon = newSecondPipeEx.GetAppropriateConnector(insectionPoint);
                        Connector zcon = thirdPipeEx.GetAppropriateConnector(insectionPoint);
                        Connector dcon = newFourthPipeEx.GetAppropriateConnector(insectionPoint);
                        if (xcon != null && !xcon.IsConnected && ycon != null && !ycon.IsConnected &&
                            zcon != null && !zcon.IsConnected && dcon != null && !dcon.IsConnected)
                        {
                            // Each connector must exist and be free before the fitting is created;
                            // otherwise the method throws and everything is rolled back.
                            result = doc.Create.NewCrossFitting(xcon, ycon, zcon, dcon);
                        }
                        else
                        {
                            throw new Exception("三根或者四根管至少有一根管是已经连接的，四通创建失败");
                        }
                    }
                    else
                    {
                        throw new Exception("没有一根管与其他管垂直，四通无法创建");
                    }
                }
                // Commit is reached only without an exception, and the finally block then leaves
                // the transaction alone.
                trans.Commit();
            }
            catch (Exception e)
            {
                result = null;
                // The exception propagates to the caller after the finally block has rolled back
                // the split and fitting work.
                throw e;
            }
            finally
            {
                if (trans != null)
                {
                    // A status other than Committed means the body failed after Start. The
                    // rollback keeps the model unchanged by this call.
                    TransactionStatus transactionStatus = trans.GetStatus();
                    if (TransactionStatus.Committed != transactionStatus)
                    {
                        trans.RollBack();
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// 处理一个四通,这里用于计算的管线必须为全管
        /// </summary>
        /// <param name="pipes"></param>
        /// <param name="xyzs"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FamilyInstance NewCrossFitting(ref IList<Pipe> pipes, IList<XYZ> xyzs)
        {
            // This behaves like the overload above, but on success also replaces the caller's
            // pipes with the resolved segments.
            FamilyInstance result = null;
            SubTransaction trans = null;
            try
            {
                if (pipes.Count < 4)
                {
                    throw new ArgumentNullException("管截的数量小于4,无法创建四通", "faceReferences");
                }
                var doc = pipes[0].Document;
                // This is a fresh list, so the caller's reference is replaced rather than the
                // original list being modified.
                List<Pipe> newPipes = new List<Pipe>();
                PipeExtend<Pipe> firstPipeEx = new PipeExtend<Pipe>(pipes[0], xyzs[0]);
                PipeExtend<Pipe> secondPipeEx = new PipeExtend<Pipe>(pipes[1], xyzs[1]);
                PipeExtend<Pipe> thirdPipeEx = new PipeExtend<Pipe>(pipes[2], xyzs[2]);
                PipeExtend<Pipe> fourthPipeEx = new PipeExtend<Pipe>(pipes[3], xyzs[3]);

                PipeExtend<Pipe> newSecondPipeEx = null;
                PipeExtend<Pipe> newFourthPipeEx = null;
                //开启事务给管道分段
                trans = new SubTransaction(doc);
                // The split and the fitting share this SubTransaction, so a failure later in the
                // method also reverses the split.
                trans.Start();
                //判断两根是否相交,计算出相交点
                XYZ insectionPoint = firstPipeEx.IntersectionPoint(thirdPipeEx.Piping, 0.001);
                // When the pipes do not meet, pipes is left as passed in and null is returned
                // after commit.
                if (insectionPoint != null)
                {
                    //判断是同一根管，还是相交的管
                    if (firstPipeEx.Piping.UniqueId == secondPipeEx.Piping.UniqueId)
                    {
                        IList<Pipe> newSeconds = new List<Pipe>();
                        newSeconds = firstPipeEx.Separate(insectionPoint);
                        newSecondPipeEx = new PipeExtend<Pipe>(newSeconds[1], xyzs[1]);
                    }
                    else
                    {
                        if (firstPipeEx.IsPipingOnLine(secondPipeEx.Piping))
                        {
                            newSecondPipeEx = new PipeExtend<Pipe>(secondPipeEx.Piping, xyzs[1]);
                        }
                    }
                    if (thirdPipeEx.Piping.UniqueId == fourthPipeEx.Piping.UniqueId)
                    {
                        IList<Pipe> newThirds = new List<Pipe>();
                        newThirds = thirdPipeEx.Separate(insectionPoint);
                        newFourthPipeEx = new PipeExtend<Pipe>(newThirds[1], xyzs[3]);
                    }
                    else
                    {
                        if (thirdPipeEx.IsPipingOnLine(fourthPipeEx.Piping))
                        {
                            newFourthPipeEx = new PipeExtend<Pipe>(fourthPipeEx.Piping, xyzs[3]);
                        }
                    }
                    if (newSecondPipeEx != null && newFourthPipeEx != null)
                    {
                        Connector xcon = firstPipeEx.GetAppropriateConnector(insectionPoint);
                        Connector ycon = newSecondPipeEx.GetAppropriateConnector(insectionPoint);
                        Connector zcon = thirdPipeEx.GetAppropriateConnector(insectionPoint);
                        Connector dcon = newFourthPipeEx.GetAppropriateConnector(insectionPoint);
                        if (xcon != null && !xcon.IsConnected && ycon != null && !ycon.IsConnected &&
                            zcon != null && !zcon.IsConnected && dcon != null && !dcon.IsConnected)
                        {
                            // The pipes list is updated only after the fitting is created. If that
                            // call throws, the caller's list is left untouched.
                            result = doc.Create.NewCrossFitting(xcon, ycon, zcon, dcon);
                            newPipes.Add(firstPipeEx.Piping);
                            newPipes.Add(newSecondPipeEx.Piping);
                            newPipes.Add(thirdPipeEx.Piping);
                            newPipes.Add(newFourthPipeEx.Piping);
                            // After this assignment the caller's list reads first, new second
                            // segment, third, new fourth segment, ready for later steps that need
                            // the split pieces.
                            pipes = newPipes;
                        }
                        else
                        {
                            throw new Exception("三根或者四根管至少有一根管是已经连接的，四通创建失败");
                        }
                    }
                    else
                    {
                        throw new Exception("没有一根管与其他管垂直，四通无法创建");
                    }
                }
                // The commit happens even when no intersection was found, in which case the
                // transaction holds no changes.
                trans.Commit();
            }
            catch (Exception e)
            {
                result = null;
                // The exception is rethrown, so the caller sees the failure reason, while the
                // finally block restores the model.
                throw e;
            }
            finally
            {
                if (trans != null)
                {
                    TransactionStatus transactionStatus = trans.GetStatus();
                    if (TransactionStatus.Committed != transactionStatus)
                    {
                        trans.RollBack();
                    }
                }
            }
            return result;
        }
    }
}
