/*
 * Connects two sprinklers to a main pipe in Revit. It finds where a line through each sprinkler
 * connector meets the pipe's line, then creates branch pipes, splits the pipe and inserts cross,
 * elbow or tee fittings inside a SubTransaction that is rolled back unless it was committed. The
 * bool overload only reports success. The list overload returns the two branch pipes and, through
 * its ref parameters, hands back which main-pipe segment to continue from and an end point snapped
 * onto it. The remaining helpers do the supporting geometry: extending a pipe so it reaches
 * terminal projections, finding the nearest terminal or pipe end, matching a pipe by system type,
 * measuring a terminal's distance from the pipe start, and testing whether two sprinklers face
 * each other across a pipe.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using MepCurveHelp = JalleNia.CloudFamily.Utils.MepCurveHelp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace WELROREN.HVAC
{
    /// <summary>
    /// 专门用于处理 例如 喷淋与喷淋 连接 是生成十字管件 还是弯通管件 等 逻辑计算
    /// </summary>
    public partial class PipeConnectHelp
    {
        /// <summary>
        /// 喷淋头连接成十字，并且连接管段
        /// </summary>
        /// <param name="pipe">指定管段</param>
        /// <param name="hSprinklers">喷淋A</param>
        /// <param name="hSprinklers2">喷淋B</param>
        /// <returns>成功 or 失败</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool PipeConnectHSprinklersCross(Pipe pipe, FamilyInstance hSprinklers, FamilyInstance hSprinklers2)
        {
            // 返回值
            bool result = false;

            // The SubTransaction is declared outside the try so the finally block can roll it back
            // whenever the method ends without committing, including when an exception is thrown.
            SubTransaction subTransaction = null;
            try
            {
                var doc = pipe.Document;
                // Both sprinkler connectors are read before the subtransaction starts, and their
                // Origin is used unconditionally further down.
                var hcon = GetHSprinklersConn(hSprinklers);
                var hcon2 = GetHSprinklersConn(hSprinklers2);

                subTransaction = new SubTransaction(doc);
                subTransaction.Start();

                #region 接口是否连接？

                // Occupancy is checked only when both connectors exist; if either is already
                // connected, the exception goes to the catch, which rethrows it, and the finally
                // block rolls back.
                if (hcon != null && hcon2 != null)
                {
                    if (hcon.IsConnected || hcon2.IsConnected)
                    {
                        throw new Exception("请检查接口是否已经和其他图元连接过了");
                    }
                }

                #endregion

                #region 将喷淋的 接口开口方向、管段连接方向存到List中

                // Each list holds two points: index 0 is the connector origin and index 1 is the
                // point returned by GetConnectDir. Together they define a line through the
                // sprinkler connector.
                IList<XYZ> hcons = new List<XYZ>();
                IList<XYZ> hcons2 = new List<XYZ>();

                hcons.Add(hcon.Origin);
                hcons.Add(GetConnectDir(hcon));

                hcons2.Add(hcon2.Origin);
                hcons2.Add(GetConnectDir(hcon2));

                #endregion

                // Wraps the main pipe so its end connectors, splitting and point-based connector
                // lookup are available; the same wrapper is still used for one half after the
                // split.
                MepCurveHelp.PipeExtend<Pipe> pipeExtend = new MepCurveHelp.PipeExtend<Pipe>(pipe);

                Curve cur1 = Line.CreateBound(hcons[0], hcons[1]);
                Curve cur2 = Line.CreateBound(pipeExtend.StartConnector.Origin, pipeExtend.EndConnector.Origin);
                Curve cur3 = Line.CreateBound(hcons2[0], hcons2[1]);

                // Making the three lines unbound turns them into infinite lines, so an
                // intersection is found even when it lies beyond a connector or a pipe end.
                cur1.MakeUnbound();
                cur2.MakeUnbound();
                cur3.MakeUnbound();

                XYZ project1 = GetIntersectionPoint(cur1, cur2);
                XYZ project2 = GetIntersectionPoint(cur3, cur2);
                // Case one: both sprinkler lines hit the pipe line at the same point. For example,
                // lines running along Y through x=2 and a pipe along X at y=0 both give (2,0,z),
                // and a single cross joins everything there.
                if (project1 != null && project2 != null && project1.IsAlmostEqualTo(project2))
                {
                    // Each branch pipe runs from the shared point to a sprinkler origin, is sized
                    // from that sprinkler's connector, and is then connected to it.
                    Pipe p1 = RevitToolsHelp.NewPipe(pipe, project1, hcon.Origin);

                    SetPipeSize(hcon, p1);
                    RevitToolsHelp.ConnectTwoElement(hcon, p1);

                    Pipe p2 = RevitToolsHelp.NewPipe(pipe, project1, hcon2.Origin);

                    SetPipeSize(hcon2, p2);
                    RevitToolsHelp.ConnectTwoElement(hcon2, p2);

                    MepCurveHelp.PipeExtend<Pipe> pipeExtend1 = new MepCurveHelp.PipeExtend<Pipe>(p1);
                    MepCurveHelp.PipeExtend<Pipe> pipeExtend2 = new MepCurveHelp.PipeExtend<Pipe>(p2);

                    // Separate splits the main pipe at the shared point, and ps[1] is taken as the
                    // second segment. Regenerate brings the model up to date so that
                    // GetAppropriateConnector finds connectors at their new positions.
                    var ps = pipeExtend.Separate(project1);
                    doc.Regenerate();

                    if (ps != null)
                    {
                        MepCurveHelp.PipeExtend<Pipe> pipeExtend4 = new MepCurveHelp.PipeExtend<Pipe>(ps[1]);

                        // Passes the two main-pipe halves first and the two branch pipes last,
                        // each connector picked as the one at the shared point.
                        doc.Create.NewCrossFitting(
                              pipeExtend.GetAppropriateConnector(project1),
                              pipeExtend4.GetAppropriateConnector(project1),
                              pipeExtend1.GetAppropriateConnector(project1),
                              pipeExtend2.GetAppropriateConnector(project1)
                            );
                        result = true;
                    }
                    else
                    {
                        // A null split creates no fitting and leaves result false, so the branch
                        // pipes already made are discarded by the rollback.
                        result = false;
                    }

                }
                else if (project1 == null && project2 == null)
                {
                    // Case two: GetIntersectionPoint gave null for both lines. Each connector line
                    // is instead handed to GetProjectLinePoint, with ref counters starting at 1.
                    // When only one of project1 and project2 is null, neither branch runs and
                    // result stays false.
                    int pc1 = 1, pc2 = 1;
                    var intersectPoint = GetProjectLinePoint(hcons[0], hcons[1], pipeExtend, ref pc1);
                    var intersectPoint2 = GetProjectLinePoint(hcons2[0], hcons2[1], pipeExtend, ref pc2);

                    // Both point lists need at least two entries. Index 0 is used as the point on
                    // the main pipe and index 1 as the corner where the sprinkler's path turns
                    // toward the pipe.
                    if (intersectPoint != null && intersectPoint.Count > 1 &&
                        intersectPoint2 != null && intersectPoint2.Count > 1)
                    {
                        // The cross is built only when both sprinklers map to the same point on
                        // the main pipe; otherwise result stays false and nothing is committed.
                        if (intersectPoint[0].IsAlmostEqualTo(intersectPoint2[0]))
                        {
                            // Each sprinkler gets an L of two pipes: one from the corner to the
                            // sprinkler, connected to it, and one from the main-pipe point to the
                            // corner. p2 is sized from hcon and p4 from hcon2.
                            Pipe p1 = RevitToolsHelp.NewPipe(pipe, intersectPoint[1], hcon.Origin);

                            SetPipeSize(hcon, p1);
                            RevitToolsHelp.ConnectTwoElement(hcon, p1);

                            Pipe p2 = RevitToolsHelp.NewPipe(pipeExtend.Piping, intersectPoint[0], intersectPoint[1]);

                            SetPipeSize(hcon, p2);

                            Pipe p3 = RevitToolsHelp.NewPipe(pipe, intersectPoint2[1], hcon2.Origin);

                            SetPipeSize(hcon2, p3);
                            RevitToolsHelp.ConnectTwoElement(hcon2, p3);

                            Pipe p4 = RevitToolsHelp.NewPipe(pipeExtend.Piping, intersectPoint2[0], intersectPoint2[1]);

                            SetPipeSize(hcon2, p4);

                            // Regenerate runs before the new pipes are wrapped so that their
                            // connectors exist at the corner points for the elbow lookups.
                            doc.Regenerate();

                            MepCurveHelp.PipeExtend<Pipe> pipeExtend1 = new MepCurveHelp.PipeExtend<Pipe>(p1);
                            MepCurveHelp.PipeExtend<Pipe> pipeExtend2 = new MepCurveHelp.PipeExtend<Pipe>(p2);
                            MepCurveHelp.PipeExtend<Pipe> pipeExtend3 = new MepCurveHelp.PipeExtend<Pipe>(p3);
                            MepCurveHelp.PipeExtend<Pipe> pipeExtend4 = new MepCurveHelp.PipeExtend<Pipe>(p4);

                            doc.Create.NewElbowFitting(
                                pipeExtend1.GetAppropriateConnector(intersectPoint[1]),
                                pipeExtend2.GetAppropriateConnector(intersectPoint[1])
                                );

                            doc.Create.NewElbowFitting(
                                pipeExtend3.GetAppropriateConnector(intersectPoint2[1]),
                                pipeExtend4.GetAppropriateConnector(intersectPoint2[1])
                                );

                            // The main pipe is split at the shared point, and the cross then joins
                            // its two halves with the pipe-side legs p2 and p4.
                            var ps = pipeExtend.Separate(intersectPoint[0]);

                            doc.Regenerate();

                            if (ps != null)
                            {
                                MepCurveHelp.PipeExtend<Pipe> pipeExtend0 = new MepCurveHelp.PipeExtend<Pipe>(ps[1]);
                                doc.Create.NewCrossFitting(
                                    pipeExtend.GetAppropriateConnector(intersectPoint[0]),
                                    pipeExtend0.GetAppropriateConnector(intersectPoint[0]),
                                    pipeExtend2.GetAppropriateConnector(intersectPoint[0]),
                                    pipeExtend4.GetAppropriateConnector(intersectPoint[0])
                                    );
                                result = true;
                            }
                            else
                            {
                                result = false;
                            }
                        }
                    }
                }
                // Commit runs only when result is true, so pipes created before a null Separate
                // are rolled back in the finally block.
                if (result)
                {
                    subTransaction.Commit();
                }
                return result;
            }
            catch (Exception ex)
            {
                result = false;
                // The caller still receives the exception, and the finally block rolls back
                // everything created.
                throw ex;
            }
            finally
            {
                if (subTransaction != null)
                {
                    var status = subTransaction.GetStatus();
                    // Any status other than Committed, such as a started subtransaction after a
                    // false result, triggers a rollback, so a failed attempt leaves no new pipes
                    // or fittings in the model.
                    if (status != TransactionStatus.Committed)
                    {
                        subTransaction.RollBack();
                    }
                }
            }
        }


        /// <summary>
        /// Chooses one of two pipe halves by comparing, for each half, the sum of the distances
        /// from point to its two ends; then it moves point to the nearer end of the chosen half.
        /// The second half wins unless the first half's sum is larger by at least 0.0001. Example:
        /// with point at x=0, half one from 0 to 4 (sum 4) and half two from 4 to 10 (sum 16), 4−16
        /// &lt; 0.0001 selects half two, and point becomes its start at x=4.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Pipe SetPipeMaxPipe(MepCurveHelp.PipeExtend<Pipe> pipeExtend1, MepCurveHelp.PipeExtend<Pipe> pipeExtend2, ref XYZ point)
        {
            Pipe result = null;

            double length = pipeExtend1.StartConnector.Origin.DistanceTo(point) + pipeExtend1.EndConnector.Origin.DistanceTo(point);
            double length1 = pipeExtend2.StartConnector.Origin.DistanceTo(point) + pipeExtend2.EndConnector.Origin.DistanceTo(point);
            if (length - length1 < 0.0001)
            {
                result = pipeExtend2.Piping;
                // The nearer end is taken here; when both distances are equal, the start connector
                // is used.
                if (pipeExtend2.StartConnector.Origin.DistanceTo(point) > pipeExtend2.EndConnector.Origin.DistanceTo(point))
                {
                    point = pipeExtend2.EndConnector.Origin;
                }
                else
                {
                    point = pipeExtend2.StartConnector.Origin;
                }
            }
            else
            {
                result = pipeExtend1.Piping;
                if (pipeExtend1.StartConnector.Origin.DistanceTo(point) > pipeExtend1.EndConnector.Origin.DistanceTo(point))
                {
                    point = pipeExtend1.EndConnector.Origin;
                }
                else
                {
                    point = pipeExtend1.StartConnector.Origin;
                }
            }
            return result;
        }


        /// <summary>
        /// Keeps the given pipe unchanged and snaps point to its nearer end, with ties going to the
        /// end connector; the tee case uses it because the main pipe is not split there.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Pipe SetPipe(MepCurveHelp.PipeExtend<Pipe> pipeExtend1, ref XYZ point)
        {
            Pipe result = null;
            result = pipeExtend1.Piping;
            if (pipeExtend1.StartConnector.Origin.DistanceTo(point) < pipeExtend1.EndConnector.Origin.DistanceTo(point))
            {
                point = pipeExtend1.StartConnector.Origin;
            }
            else
            {
                point = pipeExtend1.EndConnector.Origin;
            }
            return result;
        }


        /// <summary>
        /// 喷淋头连接成十字，并且连接管段
        /// </summary>
        /// <param name="pipe">指定管段</param>
        /// <param name="hSprinklers">喷淋A</param>
        /// <param name="hSprinklers2">喷淋B</param>
        /// <returns>成功连接十字 返回两根管</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<Pipe> PipeConnectHSprinklersCross(ref Pipe pipe, FamilyInstance hSprinklers, FamilyInstance hSprinklers2, ref XYZ endPoint)
        {
            // 返回值
            IList<Pipe> pipes = new List<Pipe>();

            // Repeats the bool overload's geometry, but it does not check whether the connectors
            // are already connected. It commits whenever no exception occurs, even when no case
            // matched (returning an empty list) or the split failed (returning null). Any
            // exception yields null after a rollback.
            SubTransaction subTransaction = null;
            try
            {
                var doc = pipe.Document;
                var hcon = GetHSprinklersConn(hSprinklers);
                var hcon2 = GetHSprinklersConn(hSprinklers2);

                subTransaction = new SubTransaction(doc);
                subTransaction.Start();

                #region 将喷淋的 接口开口方向、管段连接方向存到List中

                // Index 0 of each list is the connector origin and index 1 the GetConnectDir
                // point; the same layout as the bool overload.
                IList<XYZ> hcons = new List<XYZ>();
                IList<XYZ> hcons2 = new List<XYZ>();

                hcons.Add(hcon.Origin);
                hcons.Add(GetConnectDir(hcon));

                hcons2.Add(hcon2.Origin);
                hcons2.Add(GetConnectDir(hcon2));

                #endregion

                MepCurveHelp.PipeExtend<Pipe> pipeExtend = new MepCurveHelp.PipeExtend<Pipe>(pipe);

                Curve cur1 = Line.CreateBound(hcons[0], hcons[1]);
                Curve cur2 = Line.CreateBound(pipeExtend.StartConnector.Origin, pipeExtend.EndConnector.Origin);
                Curve cur3 = Line.CreateBound(hcons2[0], hcons2[1]);

                cur1.MakeUnbound();
                cur2.MakeUnbound();
                cur3.MakeUnbound();

                XYZ project1 = GetIntersectionPoint(cur1, cur2);
                XYZ project2 = GetIntersectionPoint(cur3, cur2);
                if (project1 != null && project1.IsAlmostEqualTo(project2))
                {
                    Pipe p1 = RevitToolsHelp.NewPipe(pipe, project1, hcon.Origin);

                    SetPipeSize(hcon, p1);
                    RevitToolsHelp.ConnectTwoElement(hcon, p1);

                    Pipe p2 = RevitToolsHelp.NewPipe(pipe, project1, hcon2.Origin);

                    SetPipeSize(hcon2, p2);
                    RevitToolsHelp.ConnectTwoElement(hcon2, p2);

                    MepCurveHelp.PipeExtend<Pipe> pipeExtend1 = new MepCurveHelp.PipeExtend<Pipe>(p1);
                    MepCurveHelp.PipeExtend<Pipe> pipeExtend2 = new MepCurveHelp.PipeExtend<Pipe>(p2);

                    var ps = pipeExtend.Separate(project1);
                    doc.Regenerate();

                    if (ps != null)
                    {
                        MepCurveHelp.PipeExtend<Pipe> pipeExtend4 = new MepCurveHelp.PipeExtend<Pipe>(ps[1]);

                        doc.Create.NewCrossFitting(
                              pipeExtend.GetAppropriateConnector(project1),
                              pipeExtend4.GetAppropriateConnector(project1),
                              pipeExtend1.GetAppropriateConnector(project1),
                              pipeExtend2.GetAppropriateConnector(project1)
                            );
                        // On success the two branch pipes are returned. The ref pipe becomes
                        // whichever of the original and the new segment SetPipeMaxPipe picks, and
                        // endPoint is moved onto that segment's end.
                        pipes.Add(pipeExtend1.Piping);
                        pipes.Add(pipeExtend2.Piping);
                        pipe = SetPipeMaxPipe(pipeExtend, pipeExtend4, ref endPoint);
                    }
                    else
                    {
                        pipes = null;
                    }

                }
                else if (project1 == null && project2 == null)
                {
                    // num and num1 start at 1 and are passed by ref; their values after projection
                    // decide between a cross and a tee.
                    int num = 1, num1 = 1;
                    var intersectPoint = GetProjectLinePoint(hcons[0], hcons[1], pipeExtend, ref num);
                    var intersectPoint2 = GetProjectLinePoint(hcons2[0], hcons2[1], pipeExtend, ref num1);

                    if (intersectPoint != null && intersectPoint.Count > 1 &&
                        intersectPoint2 != null && intersectPoint2.Count > 1)
                    {
                        if (intersectPoint[0].IsAlmostEqualTo(intersectPoint2[0]))
                        {
                            Pipe p1 = RevitToolsHelp.NewPipe(pipe, intersectPoint[1], hcon.Origin);

                            SetPipeSize(hcon, p1);
                            RevitToolsHelp.ConnectTwoElement(hcon, p1);

                            Pipe p2 = RevitToolsHelp.NewPipe(pipeExtend.Piping, intersectPoint[0], intersectPoint[1]);

                            SetPipeSize(hcon, p2);

                            Pipe p3 = RevitToolsHelp.NewPipe(pipe, intersectPoint2[1], hcon2.Origin);

                            SetPipeSize(hcon2, p3);
                            RevitToolsHelp.ConnectTwoElement(hcon2, p3);

                            Pipe p4 = RevitToolsHelp.NewPipe(pipeExtend.Piping, intersectPoint2[0], intersectPoint2[1]);

                            SetPipeSize(hcon2, p4);

                            doc.Regenerate();

                            MepCurveHelp.PipeExtend<Pipe> pipeExtend1 = new MepCurveHelp.PipeExtend<Pipe>(p1);
                            MepCurveHelp.PipeExtend<Pipe> pipeExtend2 = new MepCurveHelp.PipeExtend<Pipe>(p2);
                            MepCurveHelp.PipeExtend<Pipe> pipeExtend3 = new MepCurveHelp.PipeExtend<Pipe>(p3);
                            MepCurveHelp.PipeExtend<Pipe> pipeExtend4 = new MepCurveHelp.PipeExtend<Pipe>(p4);

                            doc.Create.NewElbowFitting(
                                pipeExtend1.GetAppropriateConnector(intersectPoint[1]),
                                pipeExtend2.GetAppropriateConnector(intersectPoint[1])
                                );

                            doc.Create.NewElbowFitting(
                                pipeExtend3.GetAppropriateConnector(intersectPoint2[1]),
                                pipeExtend4.GetAppropriateConnector(intersectPoint2[1])
                                );

                            // A cross is built only when both counters are still 1. Any other
                            // value leaves the main pipe whole and joins it with a tee instead.
                            if (num == 1 && num1 == 1)
                            {
                                var ps = pipeExtend.Separate(intersectPoint[0]);

                                doc.Regenerate();

                                if (ps != null)
                                {
                                    MepCurveHelp.PipeExtend<Pipe> pipeExtend0 = new MepCurveHelp.PipeExtend<Pipe>(ps[1]);
                                    doc.Create.NewCrossFitting(
                                        pipeExtend.GetAppropriateConnector(intersectPoint[0]),
                                        pipeExtend0.GetAppropriateConnector(intersectPoint[0]),
                                        pipeExtend2.GetAppropriateConnector(intersectPoint[0]),
                                        pipeExtend4.GetAppropriateConnector(intersectPoint[0])
                                        );
                                    pipes.Add(pipeExtend2.Piping);
                                    pipes.Add(pipeExtend4.Piping);
                                    pipe = SetPipeMaxPipe(pipeExtend, pipeExtend0, ref endPoint);
                                }
                                else
                                {
                                    pipes = null;
                                }
                            }
                            else
                            {
                                // The pipe-side legs p2 and p4 are given as the first two
                                // connectors and the main pipe as the third. SetPipe then keeps
                                // the unsplit main pipe and snaps endPoint to its nearer end.
                                doc.Create.NewTeeFitting(
                                        pipeExtend2.GetAppropriateConnector(intersectPoint[0]),
                                        pipeExtend4.GetAppropriateConnector(intersectPoint[0]),
                                        pipeExtend.GetAppropriateConnector(intersectPoint[0])
                                        );
                                pipes.Add(pipeExtend2.Piping);
                                pipes.Add(pipeExtend4.Piping);
                                pipe = SetPipe(pipeExtend, ref endPoint);
                            }
                        }
                    }
                }
                subTransaction.Commit();
                return pipes;
            }
            catch (Exception )
            {

                // Every exception becomes a null result. Because the status is not Committed, the
                // finally block rolls back whatever was created.
                pipes = null;
                return pipes;
            }
            finally
            {
                if (subTransaction != null)
                {
                    var status = subTransaction.GetStatus();
                    if (status != TransactionStatus.Committed)
                    {
                        subTransaction.RollBack();
                    }
                }
            }
        }


        /// <summary>
        /// 检测管段连接的点位，并延长管段
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Pipe CheckPipeLength(Pipe pipe, IList<Element> listTermianl)
        {
            // Takes one point per terminal: the midpoint of a pipe terminal or the location point
            // of any other element. Each point is projected with both GetProject and
            // GetLineProject. Line projections that match no GetProject result are collected, and
            // the pipe ends are pushed out to reach them. With none collected, the original pipe
            // is returned unchanged.
            Pipe result = null;
            MepCurveHelp.PipeExtend<Pipe> pipeExtend = new MepCurveHelp.PipeExtend<Pipe>(pipe);

            List<XYZ> project = new List<XYZ>();
            List<XYZ> pipeCenterpProject = new List<XYZ>();
            List<XYZ> projectResult = new List<XYZ>();

            foreach (var item in listTermianl)
            {
                XYZ point = null;
                if (item is Pipe)
                {
                    MepCurveHelp.PipeExtend<Pipe> pipeExtendItem = new MepCurveHelp.PipeExtend<Pipe>(item as Pipe);
                    point = (pipeExtendItem.StartConnector.Origin + pipeExtendItem.EndConnector.Origin) / 2;
                }
                else
                {
                    point = RevitToolsHelp.GetLoctaionPoint(item);
                }
                project.Add(pipeExtend.GetProject(point));
                pipeCenterpProject.Add(pipeExtend.GetLineProject(point));
            }

            bool re = false;
            // A line projection is kept only when it equals none of the GetProject results from
            // any terminal, not just its own.
            foreach (var pipeCenterpProjectIt in pipeCenterpProject)
            {
                re = false;
                foreach (var projectIt in project)
                {
                    if (projectIt.IsAlmostEqualTo(pipeCenterpProjectIt))
                    {
                        re = true;
                    }
                }
                if (!re)
                {
                    projectResult.Add(pipeCenterpProjectIt);
                }
            }

            if (projectResult.Count > 0)
            {
                var startPoint = pipeExtend.StartConnector.Origin;
                var endPoint = pipeExtend.EndConnector.Origin;
                var vecP = (endPoint - startPoint).Normalize();
                foreach (var projectResultIt in projectResult)
                {
                    // Each kept point is tested against the nearer end. Example: for a pipe from
                    // (0,0,0) to (10,0,0), vecP is (1,0,0). For (−2,0,0), start−point normalizes
                    // to (1,0,0), so start moves to −2. For (3,0,0), it gives (−1,0,0), so nothing
                    // changes.
                    if (startPoint.DistanceTo(projectResultIt) < endPoint.DistanceTo(projectResultIt))
                    {
                        if ((startPoint - projectResultIt).Normalize().IsAlmostEqualTo(vecP))
                        {
                            startPoint = projectResultIt;
                        }
                    }
                    else
                    {
                        // Near the end, the end moves only when point−end runs along vecP, meaning
                        // the point lies beyond the current end; later points are compared against
                        // the already moved ends.
                        if ((projectResultIt - endPoint).Normalize().IsAlmostEqualTo(vecP))
                        {
                            endPoint = projectResultIt;
                        }
                    }
                }
                result = pipeExtend.Extend(startPoint, endPoint);
            }
            else
            {
                result = pipe;
            }

            return result;
        }


        /// <summary>
        /// 获得交点最近的Terminal
        /// </summary>
        /// <param name="terminals">Terminal 集合</param>
        /// <param name="pipe">管段元素</param>
        /// <returns>最近交点的Terminal</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Element GetNearestTerminalOfPipe(IList<Element> terminals, Pipe pipe)
        {
            // Measures the distance from each terminal's point (the midpoint of a pipe terminal or
            // its LocationPoint) to that point's GetProject result on the pipe. It returns the
            // terminal with the smallest distance.
            MepCurveHelp.PipeExtend<Pipe> pipeExtend = new MepCurveHelp.PipeExtend<Pipe>(pipe);

            List<double> length = new List<double>();
            for (int i = 0; i < terminals.Count; i++)
            {
                double distance = 0;
                XYZ point = null;
                if (terminals[i] is Pipe)
                {
                    MepCurveHelp.PipeExtend<Pipe> TermianlExtend = new MepCurveHelp.PipeExtend<Pipe>(terminals[i] as Pipe);
                    point = (TermianlExtend.StartConnector.Origin + TermianlExtend.EndConnector.Origin) / 2;
                }
                else
                {
                    point = (terminals[i].Location as LocationPoint).Point;
                }
                distance = point.DistanceTo(pipeExtend.GetProject(point));
                length.Add(distance);
            }

            // Because min starts at 99999 and index at 0, ties keep the earliest terminal and
            // distances of 99999 or more leave the first terminal selected. terminals[0] is read,
            // so at least one terminal is required.
            double min = 99999;
            int index = 0;

            // 计算收集好的最小值和 他的下标
            for (int i = 0; i < length.Count; i++)
            {
                if (min > length[i])
                {
                    min = length[i];
                    index = i;
                }
            }

            return terminals[index];
        }


        /// <summary>
        /// 获得管段之间 连接点位
        /// </summary>
        /// <param name="pipe">Pipe 管段</param>
        /// <param name="point">当前点击点位</param>
        /// <returns>点位</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public XYZ GetEndPointOfPipe(Pipe pipe, XYZ point)
        {
            // Returns the origin, among the first two connectors from GetPipeConnectorEnd, that is
            // nearer to point, with ties going to index 0. The initial XYZ is always overwritten.
            XYZ result = new XYZ();


            JalleNia.CloudFamily.Utils.ConnectHelp.ConnectHelper connectHelper = new JalleNia.CloudFamily.Utils.ConnectHelp.ConnectHelper();
            var pipeArray = connectHelper.GetPipeConnectorEnd(pipe);

            // 比较谁最近设置谁
            if (pipeArray[0].Origin.DistanceTo(point) > pipeArray[1].Origin.DistanceTo(point))
            {
                result = pipeArray[1].Origin;
            }
            else
            {
                result = pipeArray[0].Origin;
            }

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private MepCurveHelp.PipeExtend<Pipe> GetPipeExtendSystemType(IList<MepCurveHelp.PipeExtend<Pipe>> pipeExtends, Connector connector)
        {
            // Returns the first wrapper whose start connector has the same PipeSystemType as
            // connector, or null when none matches or the list is empty.
            MepCurveHelp.PipeExtend<Pipe> result = null;
            foreach (var pipeExtend in pipeExtends)
            {
                if (pipeExtend.StartConnector.Connector.PipeSystemType == connector.PipeSystemType)
                {
                    result = pipeExtend;
                    break;
                }
            }
            return result;
        }


        /// <summary>
        /// 获得Terminal 和 Pipe 间的距离
        /// </summary>
        /// <param name="terminal">Terminal</param>
        /// <param name="pipeExtend">MepCurveHelp.PipeExtend  Pipe</param>
        /// <returns>距离</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private double GetTerminalToPipeDistance(FamilyInstance terminal, MepCurveHelp.PipeExtend<Pipe> pipeExtend)
        {
            // Projects the terminal's location with GetProject(point, true) and returns the
            // distance from the pipe's start connector origin to that projection.
            double result = 0;
            var vec1 = pipeExtend.GetProject((terminal.Location as LocationPoint).Point, true);
            result = RevitToolsHelp.DistanceTwoXYZ(pipeExtend.StartConnector.Origin, vec1);
            return result;
        }


        /// <summary>
        /// 判断喷头是否在一个管上
        /// </summary>
        /// <param name="hSprinkler1">喷头1</param>
        /// <param name="hSprinkler2">喷头2</param>
        /// <param name="pipeExtend1">管段1</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsOnePipe(FamilyInstance hSprinkler1, FamilyInstance hSprinkler2, MepCurveHelp.PipeExtend<Pipe> pipeExtend1)
        {
            // Returns true only if three tests pass. First, the connector pairs with matching
            // system types, where sprinkler 1's connector points toward sprinkler 2 and sprinkler
            // 2's points back, must total exactly the number of sprinkler 1's connectors. Second,
            // the sprinkler-to-sprinkler vector must be perpendicular to the pipe within 0.0001
            // radians. Third, the segment between the sprinklers must intersect the pipe line.
            bool result = false;
            var d1 = pipeExtend1.StartConnector.Origin - pipeExtend1.EndConnector.Origin;
            var p1 = (hSprinkler1.Location as LocationPoint).Point;
            var p2 = (hSprinkler2.Location as LocationPoint).Point;

            // p11 and p22 are moved to the pipe start's elevation for the intersection test. p12
            // still uses the original points, so a height difference affects the facing and angle
            // tests.
            var p11 = new XYZ(p1.X, p1.Y, pipeExtend1.StartConnector.Origin.Z);
            var p22 = new XYZ(p2.X, p2.Y, pipeExtend1.StartConnector.Origin.Z);

            var p12 = p1 - p2;

            var conn1List = RevitToolsHelp.GetElementConnector(hSprinkler1, Domain.DomainPiping);
            var conn2List = RevitToolsHelp.GetElementConnector(hSprinkler2, Domain.DomainPiping);
            int flag = 0;
            foreach (var conn1 in conn1List)
            {
                foreach (var conn2 in conn2List)
                {
                    if (conn1.PipeSystemType == conn2.PipeSystemType)
                    {
                        // p12 is p1−p2, so −p12 points from sprinkler 1 to sprinkler 2. Example:
                        // with p1=(0,1,0) and p2=(0,−1,0), conn1 must point along (0,−1,0) and
                        // conn2 along (0,1,0).
                        if (conn1.CoordinateSystem.BasisZ.IsAlmostEqualTo(-p12.Normalize()) &&
                            conn2.CoordinateSystem.BasisZ.IsAlmostEqualTo(p12.Normalize()))
                        {
                            flag++;
                        }
                    }
                }
            }
            // If sprinkler 1 has no piping connectors, flag and the count are both 0, so this test
            // passes.
            if (flag == conn1List.Count)
            {
                if (Math.Abs(p12.AngleTo(d1) - Math.PI / 2) < 0.0001)
                {
                    MepCurveHelp.LineExtend lineExtend1 = new MepCurveHelp.LineExtend(p11, p22);
                    MepCurveHelp.LineExtend lineExtend2 = new MepCurveHelp.LineExtend(pipeExtend1.StartConnector.Origin, pipeExtend1.EndConnector.Origin);
                    if (lineExtend1.IntersectionPoint(lineExtend2.Line) != null)
                    {
                        result = true;
                    }
                }
            }


            return result;
        }

    }
}
