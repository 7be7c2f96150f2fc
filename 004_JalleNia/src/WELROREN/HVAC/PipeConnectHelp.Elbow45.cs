/*
 * Connects Revit pipes with fittings, as part of the partial PipeConnectHelp class.
 * NewCrossFitting joins two pipe pairs that cross at one point with a single cross fitting,
 * working inside a sub-transaction that is rolled back on every exit that does not commit.
 * NewSection takes pipe wrappers two at a time, sorts each pair by a numeric position code, and
 * connects the pair with elbows, tees, transitions, crosses or new bridging pipes, collecting
 * pipes into the caller's result list. connect45Elbow bridges two pipes with a new short pipe of
 * the smaller diameter and fits both ends through makefitting, after changePipeElbow has swapped
 * the elbow type on each pipe. The methods change the document directly and call Regenerate
 * between fittings, so later connector and geometry lookups work on the updated model.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.RevitAPI2016;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using JalleNia.CloudFamily.Utils.MepCurveHelp;

namespace WELROREN.HVAC
{
    public partial class PipeConnectHelp
    {
        /// <summary>
        /// 同一轴线4个连接点,，连接直接横三通或横四通，
        /// </summary>
        /// <param name="pipes">四根管段</param>
        /// <param name="xyzs">管段优先级从高到低的ID，父项方法已对长度排序，默认最长的在第一个</param>
        /// <param name="connMSG"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FamilyInstance NewCrossFitting(IList<Pipe> pipes, IList<XYZ> xyzs, ref string connMSG)
        {             
            // Stays null on every early return, so the caller gets null with connMSG holding the
            // reason.
            FamilyInstance fam = null;
            // Declared outside the try block so the finally block can check its status and roll it
            // back.
            SubTransaction tran = null;
            try
            {
                // Only the pipe count is checked, but xyzs is read at indexes 0 to 3 below, so it
                // must also hold at least four points, in step with pipes.
                if (pipes.Count != 4)
                {
                    connMSG = "生成管路交叉配件出错,提供四根管线";
                    return null;
                }
                // The sub-transaction and the new fitting are both created in the first pipe's
                // document.
                Document doc = pipes[0].Document;
                PipeExtend<Pipe> p1 = new PipeExtend<Pipe>(pipes[0], xyzs[0]);
                PipeExtend<Pipe> p2 = null;
                PipeExtend<Pipe> p3 = null;
                PipeExtend<Pipe> p4 = null;
                // Started before any pipe is split, so a split made by Separate is undone by the
                // finally block whenever the method leaves without committing.
                tran = new SubTransaction(doc);
                tran.Start();
                //判断是不是同一个管
                p2 = new PipeExtend<Pipe>(pipes[1], xyzs[1]);
                p3 = new PipeExtend<Pipe>(pipes[2], xyzs[2]);
                p4 = new PipeExtend<Pipe>(pipes[3], xyzs[3]);

                // The crossing point is taken from the first and third pipes only, with a
                // tolerance of 0.001 in internal units. The second and fourth pipes are tested
                // later against the lines of these two, and connectors are chosen relative to this
                // point.
                XYZ middlePoint = p1.IntersectionPoint(p3.Piping, 0.001);
                if (middlePoint == null)
                {
                    connMSG = "两个管段不同一条线上，无法进行交叉生成配件";
                    return fam;
                }


                PipeExtend<Pipe> q1 = null;
                PipeExtend<Pipe> q2 = null;
                // When the second entry is the same element as the first, one pipe runs straight
                // through the crossing. It is split at the crossing point and the piece at index 1
                // becomes the opposite branch. Otherwise p2 is used only if it lies on p1's line,
                // and q1 stays null if it does not.
                if (p1.Piping.UniqueId == p2.Piping.UniqueId)
                {
                    IList<Pipe> newpipes = new List<Pipe>();
                    newpipes = p1.Separate(middlePoint);
                    q1 = new PipeExtend<Pipe>(newpipes[1], xyzs[1]);

                }
                else
                {
                    if (p1.IsPipingOnLine(p2.Piping)) q1 = new PipeExtend<Pipe>(p2.Piping, xyzs[1]);
                }
                // Same handling for the second run: p3 is split when p4 is the same element, and
                // the split piece is paired with xyzs[3].
                if (p3.Piping.UniqueId == p4.Piping.UniqueId)
                {
                    IList<Pipe> newpipes = new List<Pipe>();
                    newpipes = p3.Separate(middlePoint);
                    q2 = new PipeExtend<Pipe>(newpipes[1], xyzs[3]);
                }
                else
                {
                    if (p3.IsPipingOnLine(p4.Piping)) q2 = new PipeExtend<Pipe>(p4.Piping, xyzs[3]);
                }
                // Checks again that the branch pieces lie on their runs' lines, which also covers
                // a piece produced by Separate.
                if (q1 != null && !p1.IsPipingOnLine(q1.Piping)) { connMSG = "两个管段不同一条线上，无法进行交叉生成配件"; return fam; };
                if (q2 != null && !p3.IsPipingOnLine(q2.Piping)) { connMSG = "两个管段不同一条线上，无法进行交叉生成配件"; return fam; };

                // A null q1 or q2 means a run has no valid opposite pipe, so no cross fitting is
                // attempted.
                if (q1 != null && q2 != null)
                {
                    // On each of the four pipes, the connector chosen is the one fitting the
                    // crossing point.
                    Connector c1 = p1.GetAppropriateConnector(middlePoint);
                    Connector c2 = q1.GetAppropriateConnector(middlePoint);
                    Connector c3 = p3.GetAppropriateConnector(middlePoint);
                    Connector c4 = q2.GetAppropriateConnector(middlePoint);
                    // All four connectors must exist and be free; one already connected to
                    // something else makes the method give up with a message.
                    if (c1 != null && !c1.IsConnected && c2 != null && !c2.IsConnected && c3 != null && !c3.IsConnected && c4 != null && !c4.IsConnected)
                    {
                        // BasisZ is the connector's facing direction. The two runs must meet at a
                        // right angle within 1e-5 rad: for example c1 facing +X and c3 facing +Y
                        // gives π/2 and passes.
                        XYZ c1BasisZ = c1.CoordinateSystem.BasisZ;
                        XYZ c3BasisZ = c3.CoordinateSystem.BasisZ;
                        XYZ c13 = c1BasisZ.CrossProduct(c3BasisZ);
                        if (Math.Abs(RevitToolsHelp.GetTwoVectorAngle(c1BasisZ, c3BasisZ, c13) - Math.PI / 2) > 0.00001)
                        {
                            connMSG = "坐标方向出现问题，无法直接生成";
                            return fam;
                        }
                        else
                        {

                            // Connectors are passed as the first run (c1, c2) followed by the
                            // second run (c3, c4).
                            fam = doc.Create.NewCrossFitting(c1, c2, c3, c4);
                        }
                    }
                    else
                    {
                        connMSG = "管连接点为空或已有其他连接";
                        return fam;
                    }
                }
                else
                {

                    connMSG = "算法分离与连接管段出错，暂不处理";
                    return fam;
                }
                // Commit happens only after the fitting is created; every earlier return leaves
                // the transaction uncommitted.
                tran.Commit();

                return fam;
            }
            catch (Exception ex)
            {
                fam = null;
                // The exception is rethrown; the finally block still runs and rolls back the
                // uncommitted sub-transaction.
                throw ex;
            }
            finally
            {
                if (tran != null)
                {
                    // Any status other than Committed, such as one left by an early return or an
                    // exception, leads to RollBack.
                    TransactionStatus status = tran.GetStatus();
                    if (TransactionStatus.Committed != status)
                    {
                        tran.RollBack();
                    }
                }
            }
        }

        /// <summary>
        /// 应用范围：同上下游管道连接，路由一根和多根管道连接，多个主管道交叉
        /// </summary>
        /// <param name="ps"></param>
        /// <param name="doc"></param>
        /// <param name="results"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool NewSection(IList<PipeExtend<Pipe>> ps, Document doc, ref IList<Pipe> results, bool needregenerate = false,double vangle= 0, Dictionary<PipeExtend<Pipe>, List<FamilySymbol>> typesDic = null)
        {
            // The loop always runs at least once, because Count is above one here, and this flag
            // is set to true after each pair. So the method either returns true or throws.
            bool result = false;
            // Cleared once at the start and then added to across all pairs, so the list
            // accumulates output from every pair.
            results.Clear();
            var ls = ps;
            if (ls.Count > 1)//两俩连接
            {
                try
                {


                    IList<Pipe> pipings = new List<Pipe>();
                    // Entries are taken in pairs (0,1), (2,3) and so on; a last odd entry is left
                    // as it is.
                    for (int i = 0; i + 1 < ls.Count; i += 2)
                    {
                        // Read from typesDic using the pair's first wrapper as the key; stays null
                        // when the dictionary is null, empty or lacks that key.
                        List<FamilySymbol> types = null;
                        if (typesDic != null)
                        {
                            if (typesDic.Count > 0)
                            {
                                if (typesDic.ContainsKey(ls[i]))
                                {
                                    types = typesDic[ls[i]];
                                }
                            }
                        }
                        // New wrappers are built from the bare pipes, without the points the input
                        // wrappers may carry.
                        PipeExtend<Pipe> p1 = new PipeExtend<Pipe>(ls[i].Piping);
                        PipeExtend<Pipe> p2 = new PipeExtend<Pipe>(ls[i + 1].Piping);

                        // The working list is reset for each pair; results is not.
                        pipings.Clear();
                        IList<PipeExtend<Pipe>> newpipes = new List<PipeExtend<Pipe>>();
                        newpipes.Add(p1);
                        newpipes.Add(p2);
                        List<PipeExtend<Pipe>> newpipes2 = null;
                        // The position code selects the connection shape. A code with no case
                        // below does nothing, and the pair still counts as handled.
                        switch (p1.CheckPipingsPosition(p2.Piping))
                        {
                            case 10://管道在同一水平位置，主管弯折或等径三通连接：

                                // Diameters are compared exactly as doubles, so any tiny
                                // difference takes the transition branch.
                                if (p1.Piping.Diameter == p2.Piping.Diameter)//同径
                                {
                                    // Equal diameters: p2 is merged into p1, and only p1 is
                                    // reported.
                                    p1.Combine(p2.Piping);
                                    results.Add(p1.Piping);



                                }
                                else//大小异径
                                {
                                    pipings.Add(p1.Piping);
                                    pipings.Add(p2.Piping);
                                    // Unequal diameters get a transition fitting; the document is
                                    // regenerated before both pipes are added to results.
                                    NewTransitionFitting(pipings, 1);
                                    doc.Regenerate();
                                    foreach (Pipe pp in pipings) { results.Add(pp); }
                                }
                                break;
                            case 11://主干管段与支管不在同一水平位置，||总管位置更低：有可能是 1.横三通支设 2.45°连接 这个不可能跟变径连10这个情况一起
                                // Returns the start and end points of a new connecting segment, or
                                // null or empty when none is found.
                                IList<XYZ> xyzs = p1.GetAppAndEndPoint(p2.Piping);
                                if (xyzs != null && xyzs.Count > 0)
                                {
                                    //主干管段延长前后的延长点
                                    Pipe p = null;
                                    // The pipe whose curve holds the second point is the main pipe
                                    // and gets the tee. The other pipe gets a new segment and an
                                    // elbow.
                                    if (p1.IsPointOnPipingCurve(xyzs[1]))
                                    {
                                        // New segment created from p2, running from the first
                                        // point to the point on p1; it is elbowed to p2 and then
                                        // teed into p1.
                                        p = RevitToolsHelp.NewPipe(p2.Piping, xyzs[0], xyzs[1]);
                                        pipings.Add(p); pipings.Add(p2.Piping);
                                        NewElbowFitting(pipings, true);
                                        results.Add(p2.Piping);
                                        pipings.Clear();
                                        // The main pipe is placed twice in the tee list, the same
                                        // layout used for every tee call in this method.
                                        pipings.Add(p);pipings.Add(p1.Piping);
                                        pipings.Add(p1.Piping);
                                        NewTeeFitting( ref pipings, true);
                                    }
                                    else
                                    {
                                        // Mirror of the branch above, with roles swapped: the new
                                        // segment comes from p1 and the tee goes into p2.
                                        p = RevitToolsHelp.NewPipe(p1.Piping, xyzs[0], xyzs[1]);
                                        pipings.Add(p);pipings.Add(p1.Piping);
                                        NewElbowFitting(pipings, true);
                                        results.Add(p1.Piping);
                                        pipings.Clear();
                                        pipings.Add(p); pipings.Add(p2.Piping);
                                        pipings.Add(p2.Piping);
                                        NewTeeFitting( ref pipings, true);
                                    }

                                }
                                else
                                {
                                    // Fallback when no segment points are found: take the pair's
                                    // nearest connectors and bridge through their midpoint. For
                                    // example, origins (0,0,0) and (2,0,2) give the center
                                    // (1,0,1), which is then projected onto each pipe.
                                    IList<Connector> connectors = p1.GetAppropriateConnector(p2.Piping);
                                    if (connectors != null && connectors.Count > 1)
                                    {
                                        XYZ center = (connectors[0].Origin + connectors[1].Origin) / 2;
                                        XYZ xyz1 = p1.GetProject(center, true);
                                        XYZ xyz2 = p2.GetProject(center, true);
                                        // A bridge pipe between the two projections, built from
                                        // p1. Each original pipe is joined to it with its own
                                        // elbow, and the document is regenerated after each elbow.
                                        Pipe p = RevitToolsHelp.NewPipe(p1.Piping, xyz1, xyz2);
                                        PipeExtend<Pipe> p3 = new PipeExtend<Pipe>(p);
                                        pipings.Add(p1.Piping); pipings.Add( p3.Piping);
                                        NewElbowFitting(pipings, true);
                                        doc.Regenerate();
                                        foreach (Pipe p4 in pipings)
                                        {
                                            results.Add(p4);
                                        }
                                        pipings.Clear();
                                        pipings.Add(p2.Piping);pipings.Add(p3.Piping);
                                        NewElbowFitting(pipings, true);
                                        doc.Regenerate();
                                    }

                                }
                                break;
                            case 12://管道同水平方向：并行
                                pipings.Add(p1.Piping);
                                pipings.Add(p2.Piping);
                                XYZ vp = p1.IntersectionPoint(p2.Piping);
                                // Pipes that already intersect get one elbow directly. Otherwise
                                // the two 45° connect points are computed and connect45Elbow
                                // builds a short bridge pipe between them.
                                if (ExistIntersection(pipings))//有交点45°相交
                                {
                                    NewElbowFitting(pipings, true);//直接创建管件
                                }
                                else//无交点，转换调整距离后连接
                                {
                                    // Raises an error instead of connecting when the pair cannot
                                    // take a 45° elbow; NewSection's catch rethrows it to the
                                    // caller.
                                    if (!CanConnect45Elbow(pipings))
                                    {
                                        throw new Exception("管段无法进行45°弯头连接");
                                    }
                                    List<XYZ> connectPoints = Get45ConnectPoints(pipings);
                                    connect45Elbow(pipings[0], connectPoints[0], pipings[1], connectPoints[1], doc);
                                }
                                break;
                            case 13://两根管道处于同一轴线上，生成三通：
                                pipings.Add(p1.Piping); pipings.Add(p2.Piping);
                                // May return null; when it returns a pipe, that pipe is added as
                                // the third tee member.
                                Pipe p32 = CreateTransition(pipings);
                                XYZ vp2 = p1.IntersectionPoint(p2.Piping);
                                if (p32 != null) pipings.Add(p32);
                                NewTeeFitting( ref pipings, true);
                                break;
                            case 14://两根管道处于同一轴线上，生成四通：
                                // Each pipe is listed twice for the list-based cross overload,
                                // which is a different method from the connector-based one above.
                                pipings.Add(p1.Piping); pipings.Add(p1.Piping);
                                pipings.Add(p2.Piping); pipings.Add(p2.Piping);
                                NewCrossFitting(ref pipings, true);
                                break;
                            #region  20系列：存在两个符号方向连接，主要为弯折连接+三通连接
                            case 20://管道在同一水平位置，主管弯折+三通连接：
                                
                                // Same shape as code 11, except that the pipes left in the tee
                                // list are also added to results.
                                IList<XYZ> cs = GetAppropriateConnectorOrigin4(newpipes);
                                //将另一根管道进行延长后与最近小口径弯折连接,同时最近小口径与主管生成三通
                                if (cs != null && cs.Count > 0)
                                {
                                    Pipe p2P1 = null;
                                    if (p1.IsPointOnPipingCurve(cs[1]))//同polinecurve   
                                    {
                                        ////过小口径中点，其中一根延长线的垂线进行三通和弯折连接
                                        p2P1 = RevitToolsHelp.NewPipe(p2.Piping, cs[0], cs[1]);
                                        pipings.Add(p2P1);pipings.Add(p2.Piping);
                                        NewElbowFitting(pipings, true);
                                        results.Add(p2.Piping);

                                        pipings.Clear();
                                        pipings.Add(p2P1);pipings.Add(p1.Piping);
                                        pipings.Add(p1.Piping);
                                        NewTeeFitting( ref pipings, true);
                                        foreach (Pipe p in pipings) { results.Add(p); }

                                    }
                                    else
                                    {
                                        p2P1 = RevitToolsHelp.NewPipe(p1.Piping, cs[0], cs[1]);
                                        pipings.Add(p2P1);pipings.Add(p1.Piping);
                                        NewElbowFitting(pipings, true);
                                        results.Add(p1.Piping);

                                        pipings.Clear();
                                        pipings.Add(p2P1); pipings.Add(p2.Piping);
                                        pipings.Add(p2.Piping);
                                        NewTeeFitting(ref pipings, true);
                                         foreach (Pipe p in pipings) { results.Add(p); }
                                    }
                                }
                                else
                                {
                                    // Same midpoint-bridge fallback as code 11, but here p1 is
                                    // reported after the first elbow and both pipes from the
                                    // second elbow list are reported.
                                    IList<Connector> connectors = p1.GetAppropriateConnector(p2.Piping);
                                    if (connectors != null && connectors.Count > 1)
                                    {
                                        XYZ center = (connectors[0].Origin + connectors[1].Origin) / 2;
                                        XYZ xyz1 = p1.GetProject(center, true);
                                        XYZ xyz2 = p2.GetProject(center, true);
                                        Pipe p = RevitToolsHelp.NewPipe(p1.Piping, xyz1, xyz2);
                                        PipeExtend<Pipe> p3 = new PipeExtend<Pipe>(p); 
                                        pipings.Add(p1.Piping); pipings.Add(p3.Piping);
                                        NewElbowFitting(pipings, true);
                                        doc.Regenerate();
                                        results.Add(p1.Piping);
                                        pipings.Clear();
                                        pipings.Add(p2.Piping);pipings.Add(p3.Piping);
                                        NewElbowFitting(pipings, true);
                                        doc.Regenerate();
                                        foreach (Pipe p4 in pipings)
                                        {
                                            results.Add(p4);
                                        }

                                    }
                                }

                                break;
                            case 21://主干管段与支管不在同一个水平位置总管垂直+三通连接：
                                IList<XYZ> xyzsv = p1.GetAppAndEndPoint(p2.Piping);
                                //大风口是下端连接的时候p1为上风口，p2为下风口
                                if (xyzsv != null && xyzsv.Count > 0)
                                {
                                    // Corner point with the plan position of the second point and
                                    // the height of the first. For example, (0,0,3) and (5,2,0)
                                    // give (5,2,3).
                                    XYZ np = new XYZ(xyzsv[1].X, xyzsv[1].Y, xyzsv[0].Z);
                                    if (p1.IsPointOnPipingCurve(xyzsv[1]))//同polinecurve   
                                    {
                                        // Two new segments from p2 meet at the corner point: the
                                        // first runs level from the first point, the second from
                                        // the point on p1. They are joined with two elbows, and
                                        // the second segment is then teed into p1.
                                        Pipe p2p = RevitToolsHelp.NewPipe(p2.Piping, xyzsv[0], np);

                                        Pipe p2p2 = RevitToolsHelp.NewPipe(p2.Piping, xyzsv[1], np);
                                        pipings.Add(p2.Piping); pipings.Add(p2p);
                                        NewElbowFitting(pipings, true);
                                        doc.Regenerate();
                                        results.Add(p2.Piping);
                                        pipings.Clear();
                                        pipings.Add(p2p);pipings.Add(p2p2);
                                        NewElbowFitting(pipings, true);
                                        doc.Regenerate();
                                        results.Add(p2p2);
                                        pipings.Clear();
                                        pipings.Add(p1.Piping);
                                        pipings.Add(p1.Piping);
                                        pipings.Add(p2p2);
                                        NewTeeFitting( ref pipings, true);
                                    }
                                    else
                                    {
                                        // Mirror of the branch above: the new segments are built
                                        // from p1, and the tee goes into p2.
                                        Pipe p1p = RevitToolsHelp.NewPipe(p1.Piping, xyzsv[0], np);

                                        Pipe p1p2 = RevitToolsHelp.NewPipe(p1.Piping, xyzsv[1], np);
                                        pipings.Add(p1.Piping); pipings.Add(p1p);
                                        NewElbowFitting(pipings, true);
                                        doc.Regenerate();
                                        results.Add(p1.Piping);
                                        pipings.Clear();
                                        pipings.Add(p1p); pipings.Add(p1p2);
                                        NewElbowFitting(pipings, true);
                                        doc.Regenerate();
                                        results.Add(p1p2);
                                        pipings.Clear();
                                        pipings.Add(p2.Piping);
                                        pipings.Add(p2.Piping);
                                        pipings.Add(p1p2);
                                        NewTeeFitting(ref pipings, true);
                                        foreach (Pipe p in pipings) { results.Add(p); }
                                    }

                                }
                                else
                                {
                                    // Fallback that yields three points: one start point per pipe,
                                    // plus a shared corner at index 2.
                                    IList<XYZ> xyz3 = Vertical2PipingConnect(newpipes);
                                    if (xyz3 != null && xyz3.Count > 0)
                                    {
                                        // Both bridging segments use p1 as their source, whichever
                                        // pipe they later join.
                                        Pipe p1c = RevitToolsHelp.NewPipe(p1.Piping, xyz3[0],  xyz3[2]);
                                        Pipe p2c = RevitToolsHelp.NewPipe(p1.Piping, xyz3[1], xyz3[2]);
                                        // Whether the first point lies on p1's line decides which
                                        // segment p1 meets. The chain runs p1, then its segment,
                                        // then the other segment, then p2, with an elbow and a
                                        // regenerate at each joint.
                                        if (p1.IsPointOnPipingLine(xyz3[0]))
                                        {
                                            pipings.Add(p1.Piping);pipings.Add(p1c);
                                            NewElbowFitting(pipings, true);
                                            doc.Regenerate();
                                            results.Add(p1.Piping);

                                            pipings.Clear();
                                            pipings.Add(p1c);pipings.Add(p2c);
                                            NewElbowFitting(pipings, true);

                                            doc.Regenerate();
                                            results.Add(p1c);

                                            pipings.Clear();
                                            pipings.Add(p2c);pipings.Add( p2.Piping);
                                            NewElbowFitting(pipings, true);
                                            doc.Regenerate();
                                            foreach (Pipe p in pipings) { results.Add(p); }
                                        }
                                        else
                                        {
                                            pipings.Add(p1.Piping);pipings.Add(p2c);
                                            NewElbowFitting(pipings, true);
                                            doc.Regenerate();
                                            results.Add(p1.Piping);

                                            pipings.Clear();
                                            pipings.Add(p1c);pipings.Add(p2c);
                                            NewElbowFitting(pipings, true);

                                            doc.Regenerate();
                                            results.Add(p2c);

                                            pipings.Clear();
                                            pipings.Add(p1c);pipings.Add(p2.Piping);
                                            NewElbowFitting(pipings, true);
                                            doc.Regenerate();
                                            foreach (Pipe p in pipings) { results.Add(p); }
                                        }
                                    }
                                }
                                break;
                            case 22:
                                // Returns two wrapped segments, the first joined to p1 and the
                                // second to p2, each by an elbow.
                                IList<PipeExtend<Pipe>> vz2 = NoParallelWithRise(newpipes, doc);
                                pipings.Add(p1.Piping);pipings.Add(vz2[0].Piping);
                                NewElbowFitting(pipings, true);
                                results.Add(p1.Piping);
                                pipings.Clear();
                                pipings.Add(p2.Piping);pipings.Add(vz2[1].Piping);
                                NewElbowFitting(pipings, true);
                                break;
                            case 23://不同连11种情况有部分（垂直相交）和最后交点情况
                                // Tee or elbow on p1 depends on whether either end of the first
                                // segment lies on p1's curve; p2 then gets the other kind of
                                // fitting.
                                IList<PipeExtend<Pipe>> vz = NoParallelWithRise(newpipes, doc);
                                if (p1.IsPointOnPipingCurve(vz[0].StartConnector.Origin) || p1.IsPointOnPipingCurve(vz[0].EndConnector.Origin))
                                {
                                    pipings.Add(p1.Piping);pipings.Add(p1.Piping);pipings.Add(vz[0].Piping);
                                    NewTeeFitting(ref pipings, true);
                                    foreach (Pipe p in pipings) { results.Add(p); }
                                    pipings.Clear();
                                    pipings.Add(p2.Piping); pipings.Add(vz[1].Piping);
                                    NewElbowFitting(pipings, true);
                                    doc.Regenerate();
                                }
                                else
                                {
                                    pipings.Add(p1.Piping);pipings.Add(vz[0].Piping);
                                    NewElbowFitting(pipings, true);
                                    pipings.Clear();
                                    pipings.Add(p2.Piping); pipings.Add(p2.Piping);pipings.Add(vz[1].Piping);
                                    NewTeeFitting(ref pipings, true);
                                }
                                break;
                            case 24://不同连11种情况有部分（垂直相交）和最后交点情况
                                // Both pipes get a tee, each taking its segment from
                                // NoParallelWithRise.
                                IList<PipeExtend<Pipe>> vn = NoParallelWithRise(newpipes, doc);
                                pipings.Add(p1.Piping); pipings.Add(p1.Piping);pipings.Add(vn[0].Piping);
                                NewTeeFitting(ref pipings, true);
                                foreach (Pipe p in pipings) { results.Add(p); }
                                pipings.Clear();
                                pipings.Add(p2.Piping); pipings.Add(p2.Piping);pipings.Add(vn[1].Piping);
                                NewTeeFitting(ref pipings, true);
                                break;
                            #endregion
                        }
                        // Set after every pair, including pairs whose code has no case.
                        result = true;
                    }
                }
                catch (Exception ex)
                {
                    // Rethrown unchanged, so callers see the errors raised in the cases, such as
                    // the 45° one above.
                    throw ex;
                }
            }
            else
            {
                // Fewer than two entries cannot form a pair, so the call fails instead of
                // returning false.
                throw new Exception("管段的连接数量不合规");
            }
            return result;
        }

        /// <summary>
        /// 修正pipe1方向适应pipe2的fitting生成
        /// </summary>
        /// <param name="pipe1"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void changePipeElbow(Pipe pipe1)
        {
            string temp = "";
            // Looks up the named elbow symbol; temp receives a message when the lookup has one to
            // report.
            FamilySymbol GB3329elbow = FamilyHelper.GetFamilySymbolByName("标准弯头-GB3329", "标准弯头-GB3329", pipe1.Document, ref temp);
            // The pipe's first elbow is changed only when the lookup wrote no message into temp.
            PipeExtend<Pipe> p1 = new PipeExtend<Pipe>(pipe1); if (temp == "") p1.ChangeFirstElbow(GB3329elbow);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void connect45Elbow(Pipe pipe1, XYZ xyz1, Pipe pipe2, XYZ xyz2, Document doc)
        {
            // When this check yields two or more items, or when either pipe is a riser, the method
            // only regenerates and returns, and no bridge pipe is made.
            if (RevitToolsHelp.TwoPipesOneisRightAndOneIsNot(pipe1, pipe2).Count >= 2) { doc.Regenerate(); return; }
            if (RevitToolsHelp.isRiserPipe(pipe1) || RevitToolsHelp.isRiserPipe(pipe2))
            {
                doc.Regenerate();
                return;
            }

            //调整圆管方向
            Line l1, l2;
            // Both pipes must have a line as their location curve; their end points are used below
            // to find the facing ends.
            l1 = (pipe1.Location as LocationCurve).Curve as Line; ;
            l2 = (pipe2.Location as LocationCurve).Curve as Line; ;
            XYZ p1s, p1e, p2s, p2e;
            p1s = l1.GetEndPoint(0); p1e = l1.GetEndPoint(1);
            p2s = l2.GetEndPoint(0); p2e = l2.GetEndPoint(1);
            LineExtend l21 = new LineExtend(l1);
            XYZ middlePoint = l21.IntersectionPoint(l2, false);
            // The bridge pipe takes the smaller diameter and is created from the smaller pipe; on
            // equal diameters pipe2 is used.
            double diameter = pipe1.Diameter < pipe2.Diameter ? pipe1.Diameter : pipe2.Diameter;//小的管径
            Pipe p = pipe1.Diameter < pipe2.Diameter ? pipe1 : pipe2;//保留小的管模型，进行设置距离

            double vangle = RevitToolsHelp.GetTwoXYVectorAngle(l1.Direction, l2.Direction);
            // Elbow types on both pipes are changed before any new fitting is placed.
            changePipeElbow(pipe1); changePipeElbow(pipe2);//对两个管是同三通连接的时候，进行弯头定义转换

            //判断从哪里距离最近开始进行计算切割值
            XYZ d1, d2;
            // Each direction points toward the end of its pipe that lies nearer the other line.
            // For example, pipe1 from (0,0,0) to (10,0,0), with l2 passing close to x = 12, gives
            // d1 = (1,0,0).
            d1 = (p1s - p1e).Normalize();
            if (l2.Distance(p1e) < l2.Distance(p1s)) d1 = (p1e - p1s).Normalize();
            d2 = (p2s - p2e).Normalize();
            if (l1.Distance(p2e) < l1.Distance(p2s)) d2 = (p2e - p2s).Normalize();
            // The angle between the two facing directions replaces the earlier plan-angle value
            // and is the one used for the offset below.
            vangle = d1.AngleTo(d2);

            double distance = 0;
            // Both branches give three times the smaller diameter. The offset is then divided by
            // sin(vangle/2): a diameter of 0.5 at 90° gives 1.5 / 0.7071 ≈ 2.12.
            if (Math.Abs(pipe1.Diameter - pipe2.Diameter) < 0.0001)
            {
                distance = diameter * 3.0;//转化为mm距离。距离需要测算
            }
            else
            {
                distance = diameter * 3.0;

            }
            ///后面加工定参数
            distance = distance / Math.Sin(vangle / 2);
            // Offset points are computed along each line from the supplied connect points, each
            // measured against the other line.
            XYZ newxYZ1 = LineExtend.get45NewXYZ(l1, l2, distance, xyz1);//xyz1
            XYZ newxYZ2 = LineExtend.get45NewXYZ(l2, l1, distance, xyz2);//xyz1
            // The bridge pipe runs between the two offset points, and its diameter parameter is
            // then set to the smaller diameter.
            Pipe p33 = RevitToolsHelp.NewPipe(p, newxYZ1, newxYZ2);
            p33.GetParameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).Set(diameter);
            // Regenerated so the new pipe's geometry and connectors exist before fittings are made
            // on it.
            doc.Regenerate();
            // The smaller pipe, or pipe1 on a tie, is fitted to the bridge first, followed by the
            // larger one.
            if (pipe1.Diameter <= pipe2.Diameter)
            {
                makefitting(pipe1, xyz1, p33, newxYZ1, doc, pipe2, xyz2);
                makefitting(pipe2, xyz2, p33, newxYZ2, doc, pipe1, xyz1);
            }
            else
            {
                makefitting(pipe2, xyz2, p33, newxYZ2, doc, pipe1, xyz1);
                makefitting(pipe1, xyz1, p33, newxYZ1, doc, pipe2, xyz2);
            }

            // Final regenerate, so callers see both fittings in the model.
            doc.Regenerate();

        }        
    }
}
