/*
 * Builds pipe fittings between Revit pipes that are already placed: a reducer between two
 * collinear pipes of different diameter, two elbows joined by a new pipe between two parallel
 * pipes, a two-elbow return bend across an offset, and a tee where one pipe meets a run. Each
 * builder wraps its inputs in PipeExtend and asks it for nearest connectors, intersections or
 * alignment. It then passes free connectors to the document's Create methods. The elbow and
 * return-bend builders work inside a SubTransaction and roll it back in finally whenever it was
 * not committed, so a failure partway leaves no half-built pipes. The tee builders first reorder
 * their input through Bubbing, and report back by rewriting the caller's pipe list.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI.Selection;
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
        /// 新建两个管道之间的过渡管件。
        /// 如果未找到对应族，那么返回错误处理文本信息，并且返回 null 。
        /// </summary>
        /// <param name="pipes"> 必须输入的两个 Pipe 元素 </param>
        /// <param name="fsName"> 族名称</param>
        /// <param name="connMSG"> 运行信息 </param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FamilyInstance NewTransitionFitting(IList<Pipe> pipes, string fsName, ref string connMSG)
        {
            // Stays null on every early exit; only the creation call near the end assigns it.
            FamilyInstance retunrElement = null;
            try
            {
                // Exactly two pipes are accepted; any other count sets connMSG and returns null
                // without touching the model.
                if (2 != pipes.Count)
                {
                    connMSG = "必须输入两个管道！";
                    return retunrElement;
                }
                // 初始化需要的族类型名称
                Document document = pipes[0].Document;
                // The PipeExtend wrappers supply the diameter, alignment and connector queries
                // used by every check below.
                PipeExtend<Pipe> pipeFirst = new PipeExtend<Pipe>(pipes[0]);
                PipeExtend<Pipe> pipeEnd = new PipeExtend<Pipe>(pipes[1]);
                // 管径相同的时候不闭合
                if (pipeFirst.GetDiameter() == pipeEnd.GetDiameter())
                {
                    // Equal pipe diameters need no reducer, so the method reports this and returns
                    // null before any model change.
                    connMSG = "两个管道的直径相同，无需连接过渡!";
                    return retunrElement;
                }
                // 管道的连接处必须在一个平面上
                if (pipeFirst.IsParallel(pipeEnd.Piping) && pipeFirst.IsPipingOnLine(pipeEnd.Piping))
                {
                    // 管件是否有族类型输入，如果没有那么新建管道类型并且不闭合。
                    ConnectPipeManage connectPipeManage = new ConnectPipeManage();
                    // With no family name given, the pipes go to NewSomeConnect and null is
                    // returned, so the result alone does not show whether anything was created.
                    if (string.IsNullOrEmpty(fsName))
                    {
                        NewSomeConnect(pipes);
                        return null;
                    }
                    // A failed lookup writes to connMSG through the ref argument and leaves fs
                    // null, which blocks creation further down instead of ending the method here.
                    FamilySymbol fs = connectPipeManage.GetFamilySymbolByName(fsName, document, ref connMSG);

                    // 用于记录合适的连接件
                    IList<Connector> connectors = new List<Connector>();
                    // 返回合适的连接头
                    connectors = pipeFirst.GetAppropriateConnector(pipes[1]);
                    // 如果能返回合适的连接头
                    if (connectors.Count > 1)
                    {
                        // These two connectors become the ends of the reducer; if either is null
                        // or already joined to something, no reducer is attempted.
                        Connector connector01 = connectors[0];
                        Connector connector02 = connectors[1];
                        // 如果连接头是有效的，并且未连接
                        if (null != connector01 && null != connector02 && !connector01.IsConnected && !connector02.IsConnected)
                        {
                            // Compares the chosen connectors' radii rather than the pipe diameters
                            // checked earlier; matching radii end the method with null and leave
                            // connMSG unchanged.
                            if (connector01.Radius == connector02.Radius)
                            {
                                return null;
                            }
                            else
                            {
                                if (null != fs)
                                {
                                    // The symbol found above is not passed to this call; it only
                                    // decides whether the call runs.
                                    retunrElement = document.Create.NewTransitionFitting(connector01, connector02);
                                }
                            }
                        }
                        else
                        {
                            // Reached when a connector is null or already connected.
                            connMSG = "没有选择足够的可连接的管道！";
                            return retunrElement;
                        }
                    }
                    else
                    {
                        // Fewer than two candidate connectors means the pipes offer no usable
                        // pair.
                        connMSG = "没有找到连接的过渡件！";
                        return retunrElement;
                    }
                }
                else
                {
                    // Non-parallel pipes, and parallel pipes that are offset from each other, both
                    // end here.
                    connMSG = "两个管道不在一条直线上，无法连接过渡!";
                    return retunrElement;
                }
                // Reached after creation, or with null when fs was not found.
                return retunrElement;
            }
            catch (System.Exception ex)
            {
                // The exception goes on to the caller; nothing is written to connMSG on this path.
                retunrElement = null;
                throw ex;
            }
        }

        /// <summary>
        /// 检查两个平行管道距离最近的那一段，进行到油。但是不检查距离是否接近。
        /// <para>连接最近的那端，非最近的管道不动。</para>
        /// </summary>
        /// <param name="pipes"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool NewLHWFitting(IList<Pipe> pipes)
        {
            // Set to true only when both elbows are created; if the connectors are not all free,
            // the new pipe is still committed and false is returned.
            bool returnResult = false;

            #region 初始化
            Pipe newPipe = null;
            Document document = null;
            // Declared outside try so that finally can read its status and roll it back.
            SubTransaction subRransaction = null;
            #endregion

            try
            {
                #region 参数检查。
                // Only the first two entries are used; a longer list is accepted and the rest are
                // ignored.
                if (pipes.Count < 2)
                {
                    // Thrown inside try, so the catch below replaces it with the generic failure
                    // message.
                    throw new ArgumentNullException("存在空管道!", "NewLHWFitting(IList<Pipe> pipes)");
                }
                #endregion

                document = pipes[0].Document;
                PipeExtend<Pipe> piping01 = new PipeExtend<Pipe>(pipes[0]);
                PipeExtend<Pipe> piping02 = new PipeExtend<Pipe>(pipes[1]);

                // All model changes below happen inside this subtransaction, which Revit only
                // allows while the caller already has a Transaction open on the document.
                subRransaction = new SubTransaction(document);
                subRransaction.Start();

                // 记录最近的两段
                IList<Connector> sortConnectors = new List<Connector>();
                // Only the first two returned connectors are read; if fewer come back, the
                // indexing throws and the catch reports a failed connection.
                sortConnectors = piping01.GetAppropriateConnector(piping02.Piping);

                // 创建新的相连的管道
                newPipe = JalleNia.CloudFamily.Utils.RevitToolsHelp.NewPipe(piping01.Piping, sortConnectors[0].Origin, sortConnectors[1].Origin);
                // The new pipe is built from the first pipe and spans the two nearest connector
                // origins, so its own end connectors sit on those points.
                PipeExtend<Pipe> pipeExtend = new PipeExtend<Pipe>(newPipe);
                Connector connector01 = null;
                Connector connector02 = null;
                Connector connector03 = null;
                Connector connector04 = null;

                // NewPipe may orient the new pipe either way, so the new end lying on
                // sortConnectors[0] is paired with it. Example: sortConnectors[0] at (0,0,0) and
                // [1] at (0,2,0); if the new pipe starts at (0,2,0), this test fails, its end at
                // (0,0,0) pairs with [0] and its start pairs with [1].
                if (sortConnectors[0].Origin.IsAlmostEqualTo(pipeExtend.StartConnector.Origin))
                {
                    // 选择方向调整
                    connector01 = sortConnectors[0];
                    connector02 = (Connector)pipeExtend.StartConnector.Connector;
                    connector03 = sortConnectors[1];
                    connector04 = (Connector)pipeExtend.EndConnector.Connector;
                }
                else
                {
                    connector01 = sortConnectors[0];
                    connector02 = (Connector)pipeExtend.EndConnector.Connector;
                    connector03 = sortConnectors[1];
                    connector04 = (Connector)pipeExtend.StartConnector.Connector;
                }

                // All four connectors must exist and be free; otherwise no elbow is made, but the
                // new pipe is still kept by the commit below.
                if (null != connector01 && !connector01.IsConnected
                    && null != connector02 && !connector02.IsConnected
                    && null != connector03 && !connector03.IsConnected
                    && null != connector04 && !connector04.IsConnected)
                {
                    // Each call joins an existing pipe end to the matching end of the new pipe,
                    // giving the chain pipe, elbow, new pipe, elbow, pipe.
                    document.Create.NewElbowFitting(connector01, connector02);
                    document.Create.NewElbowFitting(connector03, connector04);
                    returnResult = true;
                }
                // The model is regenerated before commit so the new pipe and elbows are up to date
                // for any following queries.
                document.Regenerate();
                subRransaction.Commit();
                return returnResult;
            }
            catch (Exception)
            {
                // Every failure, including the argument check, becomes this single generic
                // exception, and finally rolls back the subtransaction.
                returnResult = false;
                throw new Exception("两个管道无法连接！");
            }
            finally
            {
                if (null != subRransaction)
                {
                    TransactionStatus transactionStatus = new TransactionStatus();
                    transactionStatus = subRransaction.GetStatus();
                    // Anything not committed, including a subtransaction left running by an
                    // exception, is rolled back, which removes the new pipe and any elbows.
                    if (TransactionStatus.Committed != transactionStatus)
                    {
                        subRransaction.RollBack();
                    }
                }
            }
        }

        /// <summary>
        /// 检查两个平行管道距离最近的那一段，进行到油。但是不检查距离是否接近。
        /// <para>连接最近的那端，非最近的管道不动。</para>
        /// </summary>
        /// <param name="pipes">两根管道</param>
        /// <param name="resultFlag">是否会新建一根管道</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<FamilyInstance> NewLHWFitting(IList<Pipe> pipes, bool resultFlag)
        {
            // Holds the two elbows in creation order: the first joins sortConnectors[0] to the new
            // pipe, the second joins sortConnectors[1].
            IList<FamilyInstance> returnResult = new List<FamilyInstance>();

            #region 初始化
            Pipe newPipe = null;
            Document document = null;
            SubTransaction subRransaction = null;
            #endregion

            try
            {
                #region 参数检查。
                if (pipes.Count < 2)
                {
                    throw new ArgumentNullException("存在空管道!", "NewLHWFitting(IList<Pipe> pipes)");
                }
                #endregion

                document = pipes[0].Document;
                PipeExtend<Pipe> piping01 = new PipeExtend<Pipe>(pipes[0]);
                PipeExtend<Pipe> piping02 = new PipeExtend<Pipe>(pipes[1]);

                subRransaction = new SubTransaction(document);
                subRransaction.Start();

                // 记录最近的两段
                IList<Connector> sortConnectors = new List<Connector>();
                // The connector selection and new-pipe construction match the bool-returning
                // overload.
                sortConnectors = piping01.GetAppropriateConnector(piping02.Piping);

                // 创建新的相连的管道
                newPipe = JalleNia.CloudFamily.Utils.RevitToolsHelp.NewPipe(piping01.Piping, sortConnectors[0].Origin, sortConnectors[1].Origin);
                PipeExtend<Pipe> pipeExtend = new PipeExtend<Pipe>(newPipe);
                // 创建变量：使用到的四个连接头。
                Connector connector01 = null;
                Connector connector02 = null;
                Connector connector03 = null;
                Connector connector04 = null;

                // Same pairing rule as the other overload: the new pipe end lying on
                // sortConnectors[0] is elbowed to it.
                if (sortConnectors[0].Origin.IsAlmostEqualTo(pipeExtend.StartConnector.Origin))
                {
                    // 选择方向调整
                    connector01 = sortConnectors[0];
                    connector02 = (Connector)pipeExtend.StartConnector.Connector;
                    connector03 = sortConnectors[1];
                    connector04 = (Connector)pipeExtend.EndConnector.Connector;
                }
                else
                {
                    connector01 = sortConnectors[0];
                    connector02 = (Connector)pipeExtend.EndConnector.Connector;
                    connector03 = sortConnectors[1];
                    connector04 = (Connector)pipeExtend.StartConnector.Connector;
                }

                if (null != connector01 && !connector01.IsConnected
                    && null != connector02 && !connector02.IsConnected
                    && null != connector03 && !connector03.IsConnected
                    && null != connector04 && !connector04.IsConnected)
                {
                    returnResult.Add(document.Create.NewElbowFitting(connector01, connector02));
                    returnResult.Add(document.Create.NewElbowFitting(connector03, connector04));
                }
                else
                {
                    // Here an unusable connector throws; because the subtransaction is then not
                    // committed, finally also discards the new pipe.
                    throw new Exception("没有选择足够的可连接的管道！");
                }
                subRransaction.Commit();
                return returnResult;
            }
            catch (Exception ex)
            {
                // The exception reaches the caller after finally has rolled back the
                // subtransaction.
                returnResult = null;
                throw ex;
            }
            finally
            {
                if (null != subRransaction)
                {
                    TransactionStatus transactionStatus = new TransactionStatus();
                    transactionStatus = subRransaction.GetStatus();
                    if (TransactionStatus.Committed != transactionStatus)
                    {
                        subRransaction.RollBack();
                    }
                }
            }
        }

        /// <summary>
        /// 连接两个管道， A 端 90 度转弯，B 端尽量到油。
        /// 这个方法是给返回弯使用的。
        /// </summary>
        /// <param name="pipes"> 需要连接的两个管道（连个管道中的一个会新建）</param>
        /// <param name="connMSG"> 返回的消息字符 </param>
        /// <returns> 返回的过度件 </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<FamilyInstance> NewBackFitting(IList<Pipe> pipes, ref string connMSG)
        {
            // Filled with two elbows on success; every failure path returns null instead of a
            // partial list.
            IList<FamilyInstance> returnResult = new List<FamilyInstance>();
            #region 初始化
            Pipe newPipe = null;
            Document document = null;
            SubTransaction subRransaction = null;
            #endregion

            try
            {
                // The shape checks below run before the subtransaction starts, so their early
                // returns change nothing in the model.
                if (2 != pipes.Count)
                {
                    connMSG = "必须输入两个管道！";
                    return null;
                }

                // 初始化需要的族类型名称
                document = pipes[0].Document;
                // 管材处理
                PipeExtend<Pipe> pipeFirst = new PipeExtend<Pipe>(pipes[0]);
                PipeExtend<Pipe> pipeEnd = new PipeExtend<Pipe>(pipes[1]);
                // Collinear pipes cannot form a return bend and are rejected before the parallel
                // check.
                if (pipeFirst.IsPipingOnLine(pipeEnd.Piping))
                {
                    connMSG = "两个管道在一条线上，返回管道不可连接!";
                    return null;
                }
                if (!pipeFirst.IsParallel(pipeEnd.Piping))
                {
                    connMSG = "两个管道不平行，无法连接!";
                    return null;
                }
                // Everything from here on is undone in finally unless the commit at the end is
                // reached, and that includes every early return below.
                subRransaction = new SubTransaction(document);
                subRransaction.Start();

                IList<Connector> connectors = new List<Connector>();
                connectors = pipeFirst.GetAppropriateConnector(pipeEnd.Piping);
                // connectors[0] is treated as the first pipe's near end and connector02 as its
                // opposite end; the same pattern gives connector03 and connector04 on the second
                // pipe.
                Connector connector01 = connectors[0];
                Connector connector02 = null;
                if (connectors[0].Origin.IsAlmostEqualTo(pipeFirst.StartConnector.Origin))
                    connector02 = pipeFirst.EndConnector.Connector;
                else
                    connector02 = pipeFirst.StartConnector.Connector;

                Connector connector03 = connectors[1];
                Connector connector04 = null;
                if (connectors[1].Origin.IsAlmostEqualTo(pipeEnd.StartConnector.Origin))
                    connector04 = pipeEnd.EndConnector.Connector;
                else
                    connector04 = pipeEnd.StartConnector.Connector;

                // 计算四个连接头中，两个连接头的方向和角度
                XYZ disXYZ01 = connector01.Origin.Subtract(connector02.Origin).Normalize();
                // disXYZ01 points from the first pipe's far end to its near end, and disXYZ02 from
                // the second pipe's near end to its far end. Example: first pipe far (0,0,0), near
                // (1,0,0) gives (1,0,0); second near (1,1,0), far (3,1,0) gives (1,0,0), so the
                // check passes.
                XYZ disXYZ02 = connector04.Origin.Subtract(connector03.Origin).Normalize();

                // 比较两个点的方向（向量）
                if (!disXYZ01.IsAlmostEqualTo(disXYZ02))
                {
                    // Reached when the pipes do not continue in the same direction across the gap,
                    // for instance when both far ends point the same way from their near ends.
                    connMSG = "两个弯头使用需要两侧相同！";
                    return null;
                }
                // 不相等：计算第一个连接头的Z坐标方向、第一个连接头到第二个连接头的方向、两个方向叉乘的方向。 

                XYZ basisZ = connector01.CoordinateSystem.BasisZ;
                // scric01 is perpendicular to both the connector axis and the offset towards
                // connector03. Crossing basisZ with it gives scric02, the unit sideways part of
                // that offset. Example: basisZ (1,0,0), connector01 at the origin, connector03 at
                // (1,1,0): scric01 = (0,0,-1), scric02 = (0,1,0).
                XYZ scric01 = connector03.Origin.Subtract(connector01.Origin).CrossProduct(basisZ).Normalize();
                // 第一个Z坐标方面，与前面方向再次叉乘得到新的方向。
                XYZ scric02 = basisZ.CrossProduct(scric01).Normalize();
                // 以上任何向量叉乘方向与引导线可能情况（90度、45度），其实在这里可以去掉 45 度的可能。
                // 连接两个朝向时候方向的可能（90度、45度）
                // 目前闭合处理只有 90 度弯头的朝向可能。
                XYZ directZ = basisZ.Add(scric02).Normalize();
                // directZ lies halfway between the axis and the sideways direction, a 45 degree
                // guide; in the example above it is (1,1,0)/√2, and the guide line runs 3 internal
                // units from connector01.
                Line line01 = Line.CreateBound(connector01.Origin, connector01.Origin + directZ * 3);
                // This line follows the second pipe's axis from its near end to its far end.
                Line lien02 = Line.CreateBound(connector03.Origin, connector04.Origin);

                // 以上方向得到的交点需要判断。
                // 首先检查第二个管道是否与引导线平行，如果平行那么不闭合。
                LineExtend lineExtendLineBased = new LineExtend(lien02);
                // The point where the 45 degree guide meets the second pipe's axis, within 0.0003,
                // becomes the far end of the new pipe.
                XYZ point = lineExtendLineBased.IntersectionPoint(line01, 0.0003);
                if (null == point)
                {
                    connMSG = "第一个管道的方向不是第二个管道或相反！";
                    return null;
                }
                //  检查交点与弯头连接处的下侧是否：是在对端点的后面，如果是后面那么表示走错了方向（引导线的方向）
                if (connector01.Origin.DistanceTo(point) > connector01.Origin.DistanceTo(connector04.Origin))
                {
                    // Reached when the meeting point is farther from connector01 than the second
                    // pipe's far end, which puts it beyond that pipe.
                    connMSG = "方向错啦！";
                    return null;
                }
                // 确定新建管道是在短管道上，并且需要在短管道上添加 135.0 弯头。
                ConnectPipeManage connectPipeManage = new ConnectPipeManage();
                // 重命名族，根据族类型需要进行不同处理。
                string familySymbolName = connectPipeManage.GetFamilySymbolName(ConnectPipeStyle.Elbow);
                connectPipeManage.SetPipeElbowFitting(pipes, familySymbolName);

                double pipeD01 = pipeFirst.GetDiameter();
                double pipeD02 = pipeEnd.GetDiameter();
                double maxD = pipeD01 > pipeD02 ? pipeD01 : pipeD02;
                // Rejects the pair when the distance between the pipes is under 1.5 times the
                // larger diameter. Example: diameters 0.1 and 0.2 give a limit of 0.3, so pipes
                // 0.25 apart stop here.
                if (pipeFirst.GetDistance(pipeEnd.Piping) < 1.5 * maxD)
                {
                    connMSG = "两个管道距离太远无法使用的返回弯管件！";
                    return null;
                }
                // The new pipe is based on the smaller-diameter pipe; with equal diameters the
                // first pipe is used.
                Pipe newPipingPipeing = pipeD01 > pipeD02 ? pipeEnd.Piping : pipeFirst.Piping;
                // It runs from the first pipe's near end to the meeting point on the second pipe's
                // axis.
                newPipe = JalleNia.CloudFamily.Utils.RevitToolsHelp.NewPipe(newPipingPipeing, connector01.Origin, point);
                // 第一个返回弯连接到第二个返回弯上
                // 如果当前点击管道是第一个选择管道不相同，那么需要按照第二根管道距离最近的点进行连接。
                PipeExtend<Pipe> newPipeExtend = new PipeExtend<Pipe>(newPipe);
                // As in NewLHWFitting, the new pipe end lying on connector01 pairs with it, and
                // the other end pairs with the second pipe's near connector, replacing
                // connector04.
                Connector newconnector03 = null;
                Connector newconnector04 = null;
                // 对于新建管道的起点进行匹配
                if (connectors[0].Origin.IsAlmostEqualTo(newPipeExtend.StartConnector.Origin))
                {
                    // 选择方向调整
                    newconnector03 = connector01;
                    newconnector04 = newPipeExtend.StartConnector.Connector;
                    connector03 = connector03;
                    connector04 = newPipeExtend.EndConnector.Connector;
                }
                else
                {
                    newconnector03 = connector01;
                    newconnector04 = newPipeExtend.EndConnector.Connector;
                    connector03 = connector03;
                    connector04 = newPipeExtend.StartConnector.Connector;
                }
                if (null != newconnector03 && !newconnector03.IsConnected
                    && null != newconnector04 && !newconnector04.IsConnected
                    && null != connector03 && !connector03.IsConnected
                    && null != connector04 && !connector04.IsConnected)
                {
                    // Both elbows are created first and switched afterwards to the elbow symbol
                    // looked up by name.
                    returnResult.Add(document.Create.NewElbowFitting(newconnector03, newconnector04));
                    returnResult.Add(document.Create.NewElbowFitting(connector03, connector04));
                    FamilySymbol fs = connectPipeManage.GetFamilySymbolByName(familySymbolName, document, ref connMSG);
                    // Both elbows receive the same symbol, found by the name from
                    // GetFamilySymbolName.
                    returnResult[0].Symbol = fs;
                    returnResult[1].Symbol = fs;
                }
                else
                {
                    // Returning without a commit means finally also rolls back the new pipe.
                    connMSG = "没有选择足够的可连接的管道！";
                    return null;
                }
                subRransaction.Commit();
                return returnResult;
            }
            catch (Exception ex)
            {
                returnResult = null;
                throw ex;
            }
            finally
            {
                TransactionStatus transactionStatus = new TransactionStatus();
                if (null != subRransaction)
                {
                    transactionStatus = subRransaction.GetStatus();
                    if (TransactionStatus.Committed != transactionStatus)
                    {
                        // This covers both exceptions and every early return after Start, so only
                        // a fully successful call leaves changes in the model.
                        subRransaction.RollBack();
                    }
                }
            }
        }


        /// <summary>
        ///  在管道之间添加三通使用。
        ///  该管件不建议连接两个接近管道的连接头。
        /// </summary>
        /// <param name="pipes"> 确保后两个是互相连接的 </param>
        /// <param name="beReginerate"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool NewTeeFitting(ref IList<Pipe> pipes, bool beReginerate = true)
        {
            // An empty list returns false before pipes[0] is read for the document.
            if (0 == pipes.Count)
            {
                return false;
            }
            Document document = pipes[0].Document;
            bool returnResult = false;
            SubTransaction subRransaction = null;
            try
            {
                #region 参数检查。
                // Three pipes are needed; with four, Bubbing still reorders them and only the
                // first three after reordering take part.
                if (pipes.Count < 3)
                {
                    throw new ArgumentNullException("存在空管道!", "NewLHWFitting(IList<Pipe> pipes)");
                }
                #endregion

                // 对管道进行冒泡
                IList<Pipe> temp = new List<Pipe>();
                // Copied into a new list because Bubbing can return the caller's own list, which
                // is cleared and refilled below while temp is still read.
                temp = new List<Pipe>(Bubbing(pipes));
                // When Bubbing finds an aligned pair, temp[0] is the pipe that meets the run and
                // temp[1] and temp[2] are the aligned run pipes.
                PipeExtend<Pipe> pipeExtendStart = new PipeExtend<Pipe>(temp[0]);
                PipeExtend<Pipe> pipeExtendBranch = new PipeExtend<Pipe>(temp[1]);
                PipeExtend<Pipe> pipeExtendEnd = new PipeExtend<Pipe>(temp[2]);
                PipeExtend<Pipe> useTempPipe = null;
                // 已经存在的管道的闭合件不可修改。

                if (beReginerate)
                {
                    // When beReginerate is false, no subtransaction opens: the changes join the
                    // caller's transaction and are not regenerated at the end.
                    subRransaction = new SubTransaction(document);
                    subRransaction.Start();
                }

                // 获得两个管道相交的位置。如果相交那么相交处理。
                XYZ newPoint = pipeExtendStart.IntersectionPoint(pipeExtendBranch.Piping, 0.03);
                // With no meeting point within 0.03, nothing is built, the caller's list stays as
                // given, and false is returned after the commit.
                if (null != newPoint)
                {
                    // 检查 first、branch 管道 角度是否大于10°
                    // 只要大于 10 度  那么按照 90 度请求管道添加的处理。
                    // 处理方法：调用 90 度弯头的方法调用。
                    XYZ xyz01 = pipeExtendStart.PipeLine.EndPoint - pipeExtendStart.PipeLine.StartPoint;
                    // Direction vectors of the crossing pipe and the run pipe, each taken from its
                    // line's start to its end.
                    XYZ xyz02 = pipeExtendBranch.PipeLine.EndPoint - pipeExtendBranch.PipeLine.StartPoint;
                    // The angle comes back in radians, measured about the normal of the two
                    // directions, and is converted to degrees.
                    double disdeg = JalleNia.CloudFamily.Utils.RevitToolsHelp.GetTwoVectorAngle(xyz01, xyz02, xyz01.CrossProduct(xyz02).Normalize()) * 180 / Math.PI;

                    // Angles from 80 to 100 degrees continue to the tee path below; anything else,
                    // for example 45 degrees (|45 - 90| = 35), is handed to TeeFittingConnPipe
                    // instead.
                    if (Math.Abs(disdeg - 90.0) > 10)
                    {
                        // The caller's list is reordered as run, run, crossing pipe before being
                        // handed to a new PipeConnectHelp, and the method then reports true.
                        pipes.Clear();
                        pipes.Add(temp[1]);
                        pipes.Add(temp[2]);
                        pipes.Add(temp[0]);
                        string connMSG = "";
                        string fileName = System.IO.Path.Combine(Product.FamilyLocation, "PipeConnectivity", "MechanicalTools", "MechanicalTools.rfa");
                        FamilySymbol symbol = FamilyHelper.GetFamilySymbolByName(fileName, "Cross tee 103", document);
                        PipeConnectHelp pipeConnectHelp = new PipeConnectHelp();
                        FamilyInstance familyInstance = pipeConnectHelp.TeeFittingConnPipe(pipes, "三通管件", ref connMSG);
                        // Null when beReginerate is false, in which case there is nothing to
                        // commit here.
                        if (null != subRransaction)
                        {
                            subRransaction.Commit();
                        }
                        returnResult = true;
                        return returnResult;
                    }

                    // 分支管道不应该相交叉，视为同一根管道分开处理
                    if (pipeExtendBranch.Piping.UniqueId == pipeExtendEnd.Piping.UniqueId)
                    {
                        // When the branch and end entries are the same pipe, it is split at the
                        // meeting point and the second piece becomes the third tee leg.
                        IList<Pipe> tempPipes = new List<Pipe>();
                        tempPipes = pipeExtendBranch.Separate(newPoint);

                        useTempPipe = new PipeExtend<Pipe>(tempPipes[1] as Pipe);
                    }

                    // 必须是分支管道叉生出新的管道时候 才调用新的管件使用
                    else if (pipeExtendBranch.IsPipingOnLine(pipeExtendEnd.Piping))
                    {
                        // A separate pipe in line with the branch serves directly as the third
                        // leg.
                        useTempPipe = new PipeExtend<Pipe>(pipeExtendEnd.Piping);
                    }
                    // If neither case applies, no tee is made, but the list is still rewritten
                    // below.
                    if (null != useTempPipe)
                    {
                        // 三通连接件不能和距离太近的管件连接。
                        // 相交连接仅支持管件连接处于相交点附近的连接。
                        // 不相邻点就好像没有连接一样。
                        Connector connector01 = pipeExtendStart.GetCloseConnector(newPoint, false);
                        // connector01 is the crossing pipe's connector closest to the meeting
                        // point.
                        Connector connector02 = null;
                        Connector connector03 = null;

                        // PipeConnectorsUsed fills connector02 and connector03 from the two run
                        // pipes around newPoint.
                        PipeConnectorsUsed(pipeExtendBranch, useTempPipe, newPoint, ref connector02, ref connector03);
                        if (null != connector01 && !connector01.IsConnected)
                        {
                            // Revit's NewTeeFitting takes the two run connectors first and the
                            // branch connector last, so the crossing pipe becomes the branch of
                            // the tee.
                            document.Create.NewTeeFitting(connector02, connector03, connector01);
                            returnResult = true;
                        }
                    }

                    // The caller's list becomes crossing pipe, branch pipe, third leg, so after a
                    // split it holds the new piece instead of the old end entry.
                    pipes.Clear();
                    pipes.Add(pipeExtendStart.Piping);
                    pipes.Add(pipeExtendBranch.Piping);
                    pipes.Add(null != useTempPipe ? useTempPipe.Piping : pipeExtendEnd.Piping);
                }
                if (beReginerate)
                {
                    // Regenerate and commit run only for the subtransaction opened above.
                    document.Regenerate();
                    subRransaction.Commit();
                }
                return returnResult;
            }
            catch (Exception ex)
            {
                returnResult = false;
                // Any failure is reported as one generic exception, and finally rolls back an
                // uncommitted subtransaction.
                throw new Exception("两个管道无法连接！");
            }
            finally
            {
                if (null != subRransaction)
                {
                    TransactionStatus transactionStatus = new TransactionStatus();
                    transactionStatus = subRransaction.GetStatus();
                    if (TransactionStatus.Committed != transactionStatus)
                    {
                        subRransaction.RollBack();
                    }
                }
            }
        }

        /// <summary>
        /// 根据点获取与两个管道的交点的。
        /// 其中的 point 是当前三个管道的交点。
        /// </summary>
        /// <param name="pipes"></param>
        /// <param name="listPoints"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FamilyInstance NewTeeFitting(ref IList<Pipe> pipes, IList<XYZ> listPoints)
        {
            // Holds the created tee, or null when there is no meeting point or no third leg.
            FamilyInstance returnResult = null;
            SubTransaction subRransaction = null;
            try
            {
                #region 参数检查。
                if (pipes.Count < 3)
                {
                    throw new ArgumentNullException("存在空管道!", "NewLHWFitting(IList<Pipe> pipes)");
                }
                #endregion

                Document document = pipes[0].Document;

                // 对管道进行冒泡
                IList<Pipe> temp = new List<Pipe>();
                // The Bubbing result is used directly here, so it may be the caller's own list;
                // the PipeExtend wrappers are built from it before that list is cleared.
                temp = Bubbing(pipes);
                PipeExtend<Pipe> pipeExtendStart = new PipeExtend<Pipe>(temp[0]);
                PipeExtend<Pipe> pipeExtendBranch = new PipeExtend<Pipe>(temp[1]);
                PipeExtend<Pipe> pipeExtendEnd = new PipeExtend<Pipe>(temp[2]);
                PipeExtend<Pipe> useTempPipe = null;
                // 已经存在的管道的闭合件不可修改。

                // 获得两个管道相交的位置。如果相交那么相交处理。
                XYZ newPoint = pipeExtendStart.IntersectionPoint(pipeExtendBranch.Piping, 0.03);
                // Follows the same split-or-collinear logic as the overload above, without the 90
                // degree angle test.
                if (null != newPoint)
                {
                    // 分支管道不应该相交叉，视为同一根管道分开处理
                    if (pipeExtendBranch.Piping.UniqueId == pipeExtendEnd.Piping.UniqueId)
                    {
                        IList<Pipe> tempPipes = new List<Pipe>();
                        tempPipes = pipeExtendBranch.Separate(newPoint);

                        useTempPipe = new PipeExtend<Pipe>(tempPipes[1] as Pipe);
                    }

                    // 必须是分支管道叉生出新的管道时候 才调用新的管件使用
                    else if (pipeExtendBranch.IsPipingOnLine(pipeExtendEnd.Piping))
                    {
                        useTempPipe = new PipeExtend<Pipe>(pipeExtendEnd.Piping);
                    }
                    if (null != useTempPipe)
                    {
                        // 三通连接件不能和距离太近的管件连接。
                        // 相交连接仅支持管件连接处于相交点附近的连接。
                        // 不相邻点就好像没有连接一样。
                        Connector connector01 = pipeExtendStart.GetCloseConnector(newPoint, false);
                        Connector connector02 = null;
                        Connector connector03 = null;

                        PipeConnectorsUsed(pipeExtendBranch, useTempPipe, newPoint, ref connector02, ref connector03);
                        if (null != connector01 && !connector01.IsConnected)
                        {
                            // Run connectors first, branch connector last, as in the overload
                            // above.
                            returnResult = document.Create.NewTeeFitting(connector02, connector03, connector01);
                        }
                    }

                    // The caller's list ends up as crossing pipe, branch pipe, third leg.
                    pipes.Clear();
                    pipes.Add(pipeExtendStart.Piping);
                    pipes.Add(pipeExtendBranch.Piping);
                    pipes.Add(null != useTempPipe ? useTempPipe.Piping : pipeExtendEnd.Piping);
                }
                return returnResult;
            }
            catch (Exception ex)
            {
                ex.ToString();
                returnResult = null;
                // Any failure is replaced by the generic message.
                throw new Exception("两个管道无法连接！");
            }
            finally
            {
                // subRransaction is never assigned in this overload, so this block does nothing
                // and the tee stays in the caller's transaction.
                if (null != subRransaction)
                {
                    TransactionStatus transactionStatus = new TransactionStatus();
                    transactionStatus = subRransaction.GetStatus();
                    if (TransactionStatus.Committed != transactionStatus)
                    {
                        subRransaction.RollBack();
                    }
                }
            }
        }

        /// <summary>
        /// 三通管道/管道连接的冒泡处理
        /// </summary>
        /// <param name="pipes"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IList<Pipe> Bubbing(IList<Pipe> pipes)
        {
            // At least three pipes are required because pipes[2] is read first; with five or more
            // pipes the result is an empty list.
            IList<Pipe> returnPipe = new List<Pipe>();
            PipeExtend<Pipe> pipeExtend01 = new PipeExtend<Pipe>(pipes[0]);
            PipeExtend<Pipe> pipeExtend02 = new PipeExtend<Pipe>(pipes[1]);
            PipeExtend<Pipe> pipeExtend03 = new PipeExtend<Pipe>(pipes[2]);

            // For three pipes, "aligned" means on one line or IsXYParallel with pipes[0]; the pipe
            // that is not aligned goes first, then the aligned pair. Example: if pipes[0] and
            // pipes[1] are collinear, the result is [pipes[2], pipes[0], pipes[1]].
            if (3 == pipes.Count)
            {
                // 第一个是主管，后两个是分支
                if (pipeExtend01.IsPipingOnLine(pipeExtend02.Piping) || pipeExtend01.IsXYParallel(pipeExtend02.Piping))
                {
                    returnPipe.Add(pipeExtend03.Piping);
                    returnPipe.Add(pipeExtend01.Piping);
                    returnPipe.Add(pipeExtend02.Piping);
                }
                // 第二个是主管，第一个，三个是分支
                else if (pipeExtend01.IsPipingOnLine(pipeExtend03.Piping) || pipeExtend01.IsXYParallel(pipeExtend03.Piping))
                {
                    // pipes[0] aligned with pipes[2] puts pipes[1] first as the crossing pipe.
                    returnPipe.Add(pipeExtend02.Piping);
                    returnPipe.Add(pipeExtend01.Piping);
                    returnPipe.Add(pipeExtend03.Piping);
                }
                // 此刻假设的是返回弯，或者U型弯的时候
                else
                {
                    // With no aligned pair, the input list itself is returned, not a copy.
                    returnPipe = pipes;
                }
            }
            else if (4 == pipes.Count)
            {
                PipeExtend<Pipe> pipeExtend04 = new PipeExtend<Pipe>(pipes[3]);
                // For four pipes, pipes[0] and the pipe aligned with it come first, then the
                // remaining two in their original order.
                if (pipeExtend01.IsPipingOnLine(pipeExtend02.Piping) || pipeExtend01.IsXYParallel(pipeExtend02.Piping))
                {
                    // Already in that order, so the input list itself is returned.
                    returnPipe = pipes;
                }
                else if (pipeExtend01.IsPipingOnLine(pipeExtend03.Piping) || pipeExtend01.IsXYParallel(pipeExtend03.Piping))
                {
                    returnPipe.Add(pipeExtend01.Piping);
                    returnPipe.Add(pipeExtend03.Piping);
                    returnPipe.Add(pipeExtend02.Piping);
                    returnPipe.Add(pipeExtend04.Piping);
                }
                else if (pipeExtend01.IsPipingOnLine(pipeExtend04.Piping) || pipeExtend01.IsXYParallel(pipeExtend04.Piping))
                {
                    returnPipe.Add(pipeExtend01.Piping);
                    returnPipe.Add(pipeExtend04.Piping);
                    returnPipe.Add(pipeExtend02.Piping);
                    returnPipe.Add(pipeExtend03.Piping);
                }
                else
                {
                    // With no pipe aligned with pipes[0], the input list itself is returned
                    // unchanged.
                    returnPipe = pipes;
                }
            }
            return returnPipe;
        }
    }
}
