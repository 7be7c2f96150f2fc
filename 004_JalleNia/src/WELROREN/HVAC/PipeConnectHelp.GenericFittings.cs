/*
 * Joins two to four Revit pipes or ducts, choosing a strategy by how many runs are given and how
 * they lie. Collinear runs of equal size are merged with Combine; in the four-run case they must
 * also share a system id. Collinear two-run pairs of different size get a transition fitting, and
 * crossing groups get a tee or a cross. SomeMEPCurveOrderBy is the entry point: it hands three
 * runs to SomeMEPCurve3Connect and calls NewTransitionFitting or NewCrossFitting directly, and
 * every merge decision uses the size test in CompareTwoPipingSize. NewTeeFitting and
 * NewCrossFitting sort their input with MepCurveOrderByByY, can wrap their work in a
 * SubTransaction, and rewrite the caller's list through the ref parameter.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using JalleNia.CloudFamily.RevitAPI2016;
using JalleNia.CloudFamily.Utils.MepCurveHelp;

namespace WELROREN.HVAC
{
    /// <summary>
    /// 连接管道辅助类
    /// </summary>
    public partial class PipeConnectHelp
    {
        #region 连接管道

        /// <summary>
        /// 根据传入管线的数量进行管件插入
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="pipes"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<PipeExtend<T>> SomeMEPCurveOrderBy<T>(IList<T> pipes) where T : MEPCurve
        {
            // This list can come back empty, for example after the two-run case merges or places a
            // transition. The three-run case can replace it with null after a tee is placed, so
            // callers must handle both an empty list and null.
            IList<PipeExtend<T>> failedPipings = new List<PipeExtend<T>>();
            // A count of 1 throws, and so does any count outside 2 to 4, including 0. Counts 2, 3
            // and 4 each have their own joining strategy below.
            switch (pipes.Count)
            {
                case 1:
                {
                    throw new Exception("只有一个管线");
                }
                case 2:
                {
                    PipeExtend<T> pipe0 = new PipeExtend<T>(pipes[0]);
                    PipeExtend<T> pipe1 = new PipeExtend<T>(pipes[1]);
                    // Two runs are only joined when they are collinear. Otherwise both wrappers
                    // are returned and the model is not changed.
                    if (pipe0.IsPipingOnLine(pipe1.Piping))
                    {
                        IList<T> pipingElements = new List<T>();
                        // Here size alone decides between merging and a transition fitting. System
                        // ids are not compared, unlike in the four-run case.
                        if (CompareTwoPipingSize(pipe0, pipe1))
                        {
                            // After Combine, pipe0 holds the joined run and nothing is added to
                            // the result, so an empty list is returned.
                            pipe0.Combine(pipe1.Piping);
                        }
                        else
                        {
                            pipingElements.Add(pipe0.Piping);
                            pipingElements.Add(pipe1.Piping);
                            // The sizes differ, so a transition fitting joins the two ends. Its
                            // bool result is ignored, and with the default argument
                            // NewTransitionFitting regenerates the document.
                            NewTransitionFitting(pipingElements);
                        }
                    }
                    else
                    {
                        failedPipings.Add(pipe0);
                        failedPipings.Add(pipe1);
                    }
                    break;
                }
                case 3:
                {
                    PipeExtend<T> pipe0 = new PipeExtend<T>(pipes[0]);
                    PipeExtend<T> pipe1 = new PipeExtend<T>(pipes[1]);
                    // The three wrappers go to SomeMEPCurve3Connect, and its result replaces the
                    // empty list, including null when a tee was placed.
                    PipeExtend<T> pipe2 = new PipeExtend<T>(pipes[2]);
                    //情况1和2:如果有共线的情况，先连接共线的管线，再用三通连接共线的管线。
                    failedPipings = SomeMEPCurve3Connect(pipe0, pipe1, pipe2);
                    break;
                }
                case 4:
                {
                    IList<T> pipingElements = new List<T>();
                    // Records which merges happened: 1 for the first collinear pair checked and 2
                    // for the opposite pair, so 3 means both. For example, merging pipe0+pipe1 but
                    // not pipe2+pipe3 leaves 1.
                    int combineCount = 0;
                    PipeExtend<T> pipe0 = new PipeExtend<T>(pipes[0]);
                    PipeExtend<T> pipe1 = new PipeExtend<T>(pipes[1]);
                    PipeExtend<T> pipe2 = new PipeExtend<T>(pipes[2]);
                    PipeExtend<T> pipe3 = new PipeExtend<T>(pipes[3]);
                    //如果是风管需要保证形状一致才进行十字三通连接
                    if (pipes[0] is Duct)
                    {
                        // All four ducts must share the profile shape of their start connectors.
                        // One mismatch throws before anything in the model is changed.
                        if (!(pipe0.StartConnector.Connector.Shape == pipe1.StartConnector.Connector.Shape &&
                              pipe0.StartConnector.Connector.Shape == pipe2.StartConnector.Connector.Shape &&
                              pipe0.StartConnector.Connector.Shape == pipe3.StartConnector.Connector.Shape))
                        {
                            throw new Exception("形状不同的风管不能进行实质连接");
                        }
                    }

                    // When IsPipesOnPlane fails, all four wrappers are returned in input order and
                    // no fitting or merge is attempted.
                    if (!IsPipesOnPlane(pipes))
                    {
                        failedPipings.Add(pipe0);
                        failedPipings.Add(pipe1);
                        failedPipings.Add(pipe2);
                        failedPipings.Add(pipe3);
                    }
                    else
                    {
                        // The six pairs are tried in a fixed order: 0-1, 0-2, 0-3, 1-2, 1-3, 2-3.
                        // Only the first collinear pair picks the branch, and that branch then
                        // treats the two leftover runs as the opposite pair.
                        if (pipe0.IsPipingOnLine(pipe1.Piping))
                        {
                            //如果line0和line1满足合并条件则合并
                            if (CompareTwoPipingSize(pipe0, pipe1) &&
                                pipe0.GetSystemElementId() == pipe1.GetSystemElementId())
                            {
                                // A merge needs collinearity, equal size and the same system
                                // element id. Afterwards pipe0 stands for the whole joined run.
                                pipe0.Combine(pipe1.Piping);
                                combineCount += 1;
                            }

                            //如果line2和line3满足合并条件则合并
                            if (pipe2.IsPipingOnLine(pipe3.Piping))
                            {
                                // The opposite pair is only tried when it is collinear too, so it
                                // adds 2 to the count only after passing the same three tests.
                                if (CompareTwoPipingSize(pipe2, pipe3) &&
                                    pipe2.GetSystemElementId() == pipe3.GetSystemElementId())
                                {
                                    pipe2.Combine(pipe3.Piping);
                                    combineCount += 2;
                                }
                            }
                            // Nothing merged, so the caller's own list goes to NewCrossFitting by
                            // ref. When a crossing is found, that list is cleared and refilled
                            // with the resulting pieces.
                            if (combineCount == 0)
                            {
                                //十字连接
                                NewCrossFitting(ref pipes);
                            }
                            else if (1 == combineCount)
                            {
                                // With only the first pair merged, the merged run must cross
                                // pipe2. Collinear pairs that do not cross are treated as an error
                                // and throw instead of being returned.
                                if (pipe0.IsIntersection(pipe2.Piping))
                                {
                                    // The merged run is listed twice. NewCrossFitting splits at
                                    // the crossing point any run whose UniqueId appears in both
                                    // its first and second, or third and fourth, ordered slots.
                                    pipingElements.Add(pipe0.Piping);
                                    pipingElements.Add(pipe0.Piping);
                                    pipingElements.Add(pipe2.Piping);
                                    pipingElements.Add(pipe3.Piping);
                                    NewCrossFitting(ref pipingElements);
                                }
                                else
                                {
                                    throw new Exception("收集器连接器方法出问题了");
                                }
                            }
                            else if (2 == combineCount)
                            {
                                // Only the opposite pair merged (count 2): pipe0 and pipe1 stay
                                // separate, and the merged pipe2 run is the entry listed twice.
                                if (pipe0.IsIntersection(pipe2.Piping))
                                {
                                    pipingElements.Add(pipe0.Piping);
                                    pipingElements.Add(pipe1.Piping);
                                    pipingElements.Add(pipe2.Piping);
                                    pipingElements.Add(pipe2.Piping);
                                    NewCrossFitting(ref pipingElements);
                                }
                                else
                                {
                                    throw new Exception("收集器连接器方法出问题了");
                                }
                            }
                            else if (3 == combineCount)
                            {
                                // Both pairs merged into two long runs. No cross is placed here,
                                // and the two merged runs pipe0 and pipe2 are returned for the
                                // caller.
                                failedPipings.Add(pipe0);
                                failedPipings.Add(pipe2);
                            }
                        }
                        else if (pipe0.IsPipingOnLine(pipe2.Piping))
                        {
                            //如果line0和line2满足合并条件则合并
                            if (CompareTwoPipingSize(pipe0, pipe2) &&
                                pipe0.GetSystemElementId() == pipe2.GetSystemElementId())
                            {
                                // Same scheme with pipe0+pipe2 as the first pair and pipe1+pipe3
                                // as the opposite pair.
                                pipe0.Combine(pipe2.Piping);
                                combineCount += 1;
                            }

                            //如果line1和line3满足合并条件则合并
                            if (pipe1.IsPipingOnLine(pipe3.Piping))
                            {
                                if (CompareTwoPipingSize(pipe1, pipe3) &&
                                    pipe1.GetSystemElementId() == pipe3.GetSystemElementId())
                                {
                                    pipe1.Combine(pipe3.Piping);
                                    combineCount += 2;
                                }
                            }
                            if (combineCount == 0)
                            {
                                //十字连接
                                NewCrossFitting(ref pipes);
                            }
                            else if (1 == combineCount)
                            {
                                // In this branch and the next three, the crossing is tested
                                // between pipe0 and pipe1, which belong to different pairs.
                                if (pipe0.IsIntersection(pipe1.Piping))
                                {
                                    pipingElements.Add(pipe0.Piping);
                                    pipingElements.Add(pipe0.Piping);
                                    pipingElements.Add(pipe1.Piping);
                                    pipingElements.Add(pipe3.Piping);
                                    NewCrossFitting(ref pipingElements);
                                }
                                else
                                {
                                    throw new Exception("收集器连接器方法出问题了");
                                }
                            }
                            else if (2 == combineCount)
                            {
                                if (pipe0.IsIntersection(pipe1.Piping))
                                {
                                    pipingElements.Add(pipe0.Piping);
                                    pipingElements.Add(pipe2.Piping);
                                    pipingElements.Add(pipe1.Piping);
                                    pipingElements.Add(pipe1.Piping);
                                    NewCrossFitting(ref pipingElements);
                                }
                                else
                                {
                                    throw new Exception("收集器连接器方法出问题了");
                                }
                            }
                            else if (3 == combineCount)
                            {
                                // Both merged: pipe0 holds 0+2 and pipe1 holds 1+3, so these two
                                // runs are returned.
                                failedPipings.Add(pipe0);
                                failedPipings.Add(pipe1);
                            }
                        }
                        else if (pipe0.IsPipingOnLine(pipe3.Piping))
                        {
                            //如果line0和line3满足合并条件则合并
                            if (CompareTwoPipingSize(pipe0, pipe3) &&
                                pipe0.GetSystemElementId() == pipe3.GetSystemElementId())
                            {
                                // Branch for pipe0 collinear with pipe3, with pipe1+pipe2 as the
                                // opposite pair. For example, merging only 0+3 gives a count of 1
                                // and a cross list of pipe0, pipe0, pipe1, pipe2.
                                pipe0.Combine(pipe3.Piping);
                                combineCount += 1;
                            }

                            //如果line1和line2满足合并条件则合并
                            if (pipe1.IsPipingOnLine(pipe2.Piping))
                            {
                                if (CompareTwoPipingSize(pipe1, pipe2) &&
                                    pipe1.GetSystemElementId() == pipe2.GetSystemElementId())
                                {
                                    pipe1.Combine(pipe2.Piping);
                                    combineCount += 2;
                                }
                            }
                            if (combineCount == 0)
                            {
                                //十字连接
                                NewCrossFitting(ref pipes);
                            }
                            else if (1 == combineCount)
                            {
                                if (pipe0.IsIntersection(pipe1.Piping))
                                {
                                    pipingElements.Add(pipe0.Piping);
                                    pipingElements.Add(pipe0.Piping);
                                    pipingElements.Add(pipe1.Piping);
                                    pipingElements.Add(pipe2.Piping);
                                    NewCrossFitting(ref pipingElements);
                                }
                                else
                                {
                                    throw new Exception("收集器连接器方法出问题了");
                                }
                            }
                            else if (2 == combineCount)
                            {
                                if (pipe0.IsIntersection(pipe1.Piping))
                                {
                                    pipingElements.Add(pipe0.Piping);
                                    pipingElements.Add(pipe3.Piping);
                                    pipingElements.Add(pipe1.Piping);
                                    pipingElements.Add(pipe1.Piping);
                                    NewCrossFitting(ref pipingElements);
                                }
                                else
                                {
                                    throw new Exception("收集器连接器方法出问题了");
                                }
                            }
                            else if (3 == combineCount)
                            {
                                failedPipings.Add(pipe0);
                                failedPipings.Add(pipe1);
                            }
                        }
                        else if (pipe1.IsPipingOnLine(pipe2.Piping))
                        {
                            //如果line1和line2满足合并条件则合并
                            if (CompareTwoPipingSize(pipe1, pipe2) &&
                                pipe1.GetSystemElementId() == pipe2.GetSystemElementId())
                            {
                                // Here the first pair is pipe1+pipe2, so pipe1 is the run that may
                                // be listed twice, and pipe0+pipe3 is the opposite pair.
                                pipe1.Combine(pipe2.Piping);
                                combineCount += 1;
                            }

                            //如果line0和line3满足合并条件则合并
                            if (pipe0.IsPipingOnLine(pipe3.Piping))
                            {
                                if (CompareTwoPipingSize(pipe0, pipe3) &&
                                    pipe0.GetSystemElementId() == pipe3.GetSystemElementId())
                                {
                                    pipe0.Combine(pipe3.Piping);
                                    combineCount += 2;
                                }
                            }
                            if (combineCount == 0)
                            {
                                //十字连接
                                NewCrossFitting(ref pipes);
                            }
                            else if (1 == combineCount)
                            {
                                if (pipe0.IsIntersection(pipe1.Piping))
                                {
                                    pipingElements.Add(pipe1.Piping);
                                    pipingElements.Add(pipe1.Piping);
                                    pipingElements.Add(pipe0.Piping);
                                    pipingElements.Add(pipe3.Piping);
                                    NewCrossFitting(ref pipingElements);
                                }
                                else
                                {
                                    throw new Exception("收集器连接器方法出问题了");
                                }
                            }
                            else if (2 == combineCount)
                            {
                                if (pipe0.IsIntersection(pipe1.Piping))
                                {
                                    pipingElements.Add(pipe1.Piping);
                                    pipingElements.Add(pipe2.Piping);
                                    pipingElements.Add(pipe0.Piping);
                                    pipingElements.Add(pipe0.Piping);
                                    NewCrossFitting(ref pipingElements);
                                }
                                else
                                {
                                    throw new Exception("收集器连接器方法出问题了");
                                }
                            }
                            else if (3 == combineCount)
                            {
                                failedPipings.Add(pipe0);
                                failedPipings.Add(pipe1);
                            }
                        }
                        else if (pipe1.IsPipingOnLine(pipe3.Piping))
                        {
                            //如果line1和line3满足合并条件则合并
                            if (CompareTwoPipingSize(pipe1, pipe3) &&
                                pipe1.GetSystemElementId() == pipe3.GetSystemElementId())
                            {
                                // pipe1+pipe3 is the first pair and pipe0+pipe2 the opposite one.
                                // With a count of 2, the merged pipe0 run is listed twice after
                                // pipe1 and pipe3.
                                pipe1.Combine(pipe3.Piping);
                                combineCount += 1;
                            }

                            //如果line0和line2满足合并条件则合并
                            if (pipe0.IsPipingOnLine(pipe2.Piping))
                            {
                                if (CompareTwoPipingSize(pipe0, pipe2) &&
                                    pipe0.GetSystemElementId() == pipe2.GetSystemElementId())
                                {
                                    pipe0.Combine(pipe2.Piping);
                                    combineCount += 2;
                                }
                            }
                            if (combineCount == 0)
                            {
                                //十字连接
                                NewCrossFitting(ref pipes);
                            }
                            else if (1 == combineCount)
                            {
                                if (pipe0.IsIntersection(pipe1.Piping))
                                {
                                    pipingElements.Add(pipe1.Piping);
                                    pipingElements.Add(pipe1.Piping);
                                    pipingElements.Add(pipe0.Piping);
                                    pipingElements.Add(pipe2.Piping);
                                    NewCrossFitting(ref pipingElements);
                                }
                                else
                                {
                                    throw new Exception("收集器连接器方法出问题了");
                                }
                            }
                            else if (2 == combineCount)
                            {
                                if (pipe0.IsIntersection(pipe1.Piping))
                                {
                                    pipingElements.Add(pipe1.Piping);
                                    pipingElements.Add(pipe3.Piping);
                                    pipingElements.Add(pipe0.Piping);
                                    pipingElements.Add(pipe0.Piping);
                                    NewCrossFitting(ref pipingElements);
                                }
                                else
                                {
                                    throw new Exception("收集器连接器方法出问题了");
                                }
                            }
                            else if (3 == combineCount)
                            {
                                failedPipings.Add(pipe0);
                                failedPipings.Add(pipe1);
                            }
                        }
                        else if (pipe2.IsPipingOnLine(pipe3.Piping))
                        {
                            //如果line2和line3满足合并条件则合并
                            if (CompareTwoPipingSize(pipe2, pipe3) &&
                                pipe2.GetSystemElementId() == pipe3.GetSystemElementId())
                            {
                                // Last collinear branch: pipe2+pipe3 is the first pair,
                                // pipe0+pipe1 the opposite pair, and the crossing is tested
                                // between pipe0 and pipe2.
                                pipe2.Combine(pipe3.Piping);
                                combineCount += 1;
                            }

                            //如果line0和line1满足合并条件则合并
                            if (pipe0.IsPipingOnLine(pipe1.Piping))
                            {
                                if (CompareTwoPipingSize(pipe0, pipe1) &&
                                    pipe0.GetSystemElementId() == pipe1.GetSystemElementId())
                                {
                                    pipe0.Combine(pipe1.Piping);
                                    combineCount += 2;
                                }
                            }
                            if (combineCount == 0)
                            {
                                //十字连接
                                NewCrossFitting(ref pipes);
                            }
                            else if (1 == combineCount)
                            {
                                if (pipe0.IsIntersection(pipe2.Piping))
                                {
                                    pipingElements.Add(pipe2.Piping);
                                    pipingElements.Add(pipe2.Piping);
                                    pipingElements.Add(pipe0.Piping);
                                    pipingElements.Add(pipe1.Piping);
                                    NewCrossFitting(ref pipingElements);
                                }
                                else
                                {
                                    throw new Exception("收集器连接器方法出问题了");
                                }
                            }
                            else if (2 == combineCount)
                            {
                                if (pipe0.IsIntersection(pipe2.Piping))
                                {
                                    pipingElements.Add(pipe2.Piping);
                                    pipingElements.Add(pipe3.Piping);
                                    pipingElements.Add(pipe0.Piping);
                                    pipingElements.Add(pipe0.Piping);
                                    NewCrossFitting(ref pipingElements);
                                }
                                else
                                {
                                    throw new Exception("收集器连接器方法出问题了");
                                }
                            }
                            else if (3 == combineCount)
                            {
                                failedPipings.Add(pipe0);
                                failedPipings.Add(pipe2);
                            }
                        }
                        else
                        {
                            // No two runs are collinear, so no fitting is attempted. Only the
                            // first intersecting pair in the order 0-1, 0-2, 0-3, 1-2, 1-3, 2-3 is
                            // returned, or pipe0 and pipe1 when none intersect.
                            if (pipe0.IsIntersection(pipe1.Piping))
                            {
                                failedPipings.Add(pipe0);
                                failedPipings.Add(pipe1);
                            }
                            else if (pipe0.IsIntersection(pipe2.Piping))
                            {
                                failedPipings.Add(pipe0);
                                failedPipings.Add(pipe2);
                            }
                            else if (pipe0.IsIntersection(pipe3.Piping))
                            {
                                failedPipings.Add(pipe0);
                                failedPipings.Add(pipe3);
                            }
                            else if (pipe1.IsIntersection(pipe2.Piping))
                            {
                                failedPipings.Add(pipe1);
                                failedPipings.Add(pipe2);
                            }
                            else if (pipe1.IsIntersection(pipe3.Piping))
                            {
                                failedPipings.Add(pipe1);
                                failedPipings.Add(pipe3);
                            }
                            else if (pipe2.IsIntersection(pipe3.Piping))
                            {
                                failedPipings.Add(pipe2);
                                failedPipings.Add(pipe3);
                            }
                            else
                            {
                                failedPipings.Add(pipe0);
                                failedPipings.Add(pipe1);
                            }
                        }
                    }

                    break;
                }
                default:
                {
                    throw new Exception("请输入2到4跟管道");
                }
            }

            return failedPipings;
        }

        /// <summary>
        /// 放置过渡件方法
        /// </summary>
        /// <param name="pipes"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool NewTransitionFitting<T>(IList<T> pipes, int beReginerate = 1) where T : MEPCurve
        {
            bool result = false;
            try
            {
                // At least two runs are needed. Only the first two are used and any further
                // entries are ignored.
                if (pipes.Count < 2)
                {
                    throw new ArgumentNullException("管制数小于2", "管制数量太少了");
                }

                // The fitting is created in the document of the first run. Revit only allows this
                // inside an open transaction, and this method does not start one itself.
                Document doc = pipes[0].Document;

                //PipeDuct0为主线，PipeDuct1为被连接线
                PipeExtend<T> pipe0 = new PipeExtend<T>(pipes[0]);
                PipeExtend<T> pipe1 = new PipeExtend<T>(pipes[1]);
                IList<Connector> nearConnectors = new List<Connector>();
                // GetAppropriateConnector supplies the connector pair for the fitting. Fewer than
                // two results leaves the result false without any error.
                nearConnectors = pipe0.GetAppropriateConnector(pipes[1]);
                if (nearConnectors.Count > 1)
                {
                    // Both connectors must exist and be free. An end that is already connected
                    // makes the method return false without creating anything.
                    if (nearConnectors[0] != null && nearConnectors[1] != null && !nearConnectors[0].IsConnected &&
                        !nearConnectors[1].IsConnected)
                    {
                        doc.Create.NewTransitionFitting(nearConnectors[0], nearConnectors[1]);
                        result = true;
                    }
                }

                // Any value other than 1 skips regeneration and leaves it to the caller.
                if (beReginerate == 1)
                {
                    doc.Regenerate();
                }

                return result;
            }
            catch (Exception e)
            {
                result = false;
                throw e;
            }
        }

        /// <summary>
        /// Tells whether two runs have the same cross-section, judged by the type of a. Ducts
        /// compare their start connectors' shape and dimensions, pipes compare Diameter, and any
        /// other MEPCurve returns false. All comparisons use exact double equality, so values that
        /// differ only by rounding count as different.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CompareTwoPipingSize<T>(PipeExtend<T> a, PipeExtend<T> b) where T : MEPCurve
        {
            if (a.Piping is Duct)
            {
                //风管大小判断
                bool result = false;
                // Different profile shapes never match; for example, a round duct and a
                // rectangular duct return false here.
                if (!(a.StartConnector.Connector.Shape == b.StartConnector.Connector.Shape))
                {
                    return result;
                }

                // If b is round, Radius alone is compared. Otherwise both Width and
                // Height must match.
                if (b.StartConnector.Connector.Shape == ConnectorProfileType.Round)
                {
                    if (b.StartConnector.Connector.Radius == a.StartConnector.Connector.Radius)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                }
                else
                {
                    // Width is compared with width, so a 400x200 duct and a 200x400 duct are not
                    // equal in size. Every non-round profile, oval included, is tested here.
                    if (b.StartConnector.Connector.Width == a.StartConnector.Connector.Width &&
                        b.StartConnector.Connector.Height == a.StartConnector.Connector.Height)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                }

                return result;
            }
            else if (a.Piping is Pipe)
            {//管道直径判断
                // Only the type of a is checked, and b is read as the same kind of curve. Diameter
                // is taken from both through MEPCurve.
                if (((Autodesk.Revit.DB.MEPCurve)a.Piping).Diameter == ((Autodesk.Revit.DB.MEPCurve)b.Piping).Diameter)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 连接三根管线，共线且可合并时合并，否则放置三通
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="c"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IList<PipeExtend<T>> SomeMEPCurve3Connect<T>(PipeExtend<T> a, PipeExtend<T> b, PipeExtend<T> c)
            where T : MEPCurve
        {
            // Result rules: after a merge, two wrappers are returned, the merged run first except
            // in the b+c branch, which returns a and then the merged b. After a tee is placed the
            // result is null. When no pair is collinear, all three are returned in intersection
            // order.
            IList<PipeExtend<T>> failedPipings = new List<PipeExtend<T>>();
            // The three elements are kept in a plain list for NewTeeFitting, which takes it by ref
            // and may rewrite it.
            IList<T> pipes = new List<T>();
            pipes.Add(a.Piping);
            pipes.Add(b.Piping);
            pipes.Add(c.Piping);
            if (a.Piping is Duct)
            {
                // For ducts, all three profile shapes must agree before anything is changed. Pipes
                // get no shape test.
                if (a.StartConnector.Connector.Shape != b.StartConnector.Connector.Shape ||
                    b.StartConnector.Connector.Shape != c.StartConnector.Connector.Shape)
                {
                    throw new Exception("风管形状不一样，不能进行三通连接");
                }
            }

            // Pairs are tried in the order a-b, a-c, b-c, and only the first collinear pair is
            // handled.
            if (a.IsPipingOnLine(b.Piping))
            {
                // A merge needs equal size and the same system id. If either differs, the three
                // runs are joined with a tee instead.
                if (CompareTwoPipingSize(a, b) && a.GetSystemElementId() == b.GetSystemElementId())
                {
                    a.Combine(b.Piping);
                    failedPipings.Add(a);
                    failedPipings.Add(c);
                }
                else
                {
                    // NewTeeFitting receives all three runs, not just the collinear pair. Its bool
                    // result is ignored, so null is returned whether or not a fitting was actually
                    // created.
                    NewTeeFitting(ref pipes);
                    failedPipings = null;
                }
            }
            else if (a.IsPipingOnLine(c.Piping))
            {
                if (CompareTwoPipingSize(a, c) && a.GetSystemElementId() == c.GetSystemElementId())
                {
                    a.Combine(c.Piping);
                    failedPipings.Add(a);
                    failedPipings.Add(b);
                }
                else
                {
                    NewTeeFitting(ref pipes);
                    failedPipings = null;
                }
            }
            else if (b.IsPipingOnLine(c.Piping))
            {
                if (CompareTwoPipingSize(b, c) && b.GetSystemElementId() == c.GetSystemElementId())
                {
                    b.Combine(c.Piping);
                    failedPipings.Add(a);
                    failedPipings.Add(b);
                }
                else
                {
                    NewTeeFitting(ref pipes);
                    failedPipings = null;
                }
            }
            else
            {
                // No collinear pair, so nothing is modified. The first intersecting pair (a-b,
                // then a-c, then b-c) goes first in the list; for example, if only b and c cross,
                // the order is c, b, a.
                if (a.IsIntersection(b.Piping))
                {
                    failedPipings.Add(a);
                    failedPipings.Add(b);
                    failedPipings.Add(c);
                }
                else if (a.IsIntersection(c.Piping))
                {
                    failedPipings.Add(a);
                    failedPipings.Add(c);
                    failedPipings.Add(b);
                }
                else if (b.IsIntersection(c.Piping))
                {
                    failedPipings.Add(c);
                    failedPipings.Add(b);
                    failedPipings.Add(a);
                }
                else
                {
                    failedPipings.Add(a);
                    failedPipings.Add(b);
                    failedPipings.Add(c);
                }
            }

            return failedPipings;
        }

        /// <summary>
        /// 放置三通方法
        /// </summary>
        /// <param name="pipes"></param>
        /// <param name="beReginerate"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool NewTeeFitting<T>(ref IList<T> pipes, bool beReginerate = true) where T : MEPCurve
        {
            bool result = false;
            // The SubTransaction is opened only when beReginerate is true, and Revit requires an
            // enclosing open Transaction for it. The finally block rolls it back unless it was
            // committed, so a failure undoes any partial split or fitting.
            SubTransaction sub = null;

            try
            {
                // Three runs are required, and entries beyond the third are not used.
                if (pipes.Count < 3)
                {
                    throw new ArgumentNullException("管道数小于3", "输入的管线数量不正确");
                }

                Document doc = pipes[0].Document;
                IList<T> resultPipes = new List<T>();
                // Positions below refer to the order returned by MepCurveOrderByByY, not the
                // caller's order. Slot 0 supplies the third connector of the tee, and slots 1 and
                // 2 form the through run.
                resultPipes = MepCurveOrderByByY(pipes);
                PipeExtend<T> pipe0 = new PipeExtend<T>(resultPipes[0]);
                PipeExtend<T> pipe1 = new PipeExtend<T>(resultPipes[1]);
                PipeExtend<T> pipe2 = new PipeExtend<T>(resultPipes[2]);
                PipeExtend<T> teePip = null;
                if (beReginerate)
                {
                    sub = new SubTransaction(doc);
                    sub.Start();
                }

                // Looks for the crossing point of the first two ordered runs, using the tolerance
                // argument 0.03. With no crossing, no fitting is made, the list is left unchanged
                // and false is returned.
                var pipeIntersect = pipe0.IntersectionPoint(pipe1.Piping, 0.03);
                if (pipeIntersect != null)
                {
                    // The same element in slots 1 and 2 means one continuous run passes the
                    // crossing. Separate cuts it at the point, and the second returned piece
                    // becomes the other half of the through run.
                    if (pipe1.Piping.UniqueId == pipe2.Piping.UniqueId)
                    {
                        IList<T> newPipes = new List<T>();
                        newPipes = pipe1.Separate(pipeIntersect);
                        teePip = new PipeExtend<T>(newPipes[1]);
                    }
                    else if (pipe1.IsPipingOnLine(pipe2.Piping))
                    {
                        // Two distinct collinear runs need no cut, so pipe2 is used as the second
                        // half unchanged.
                        teePip = new PipeExtend<T>(pipe2.Piping);
                    }

                    if (teePip != null)
                    {
                        // The end of pipe0 nearest the crossing is passed as the third connector.
                        // The tee is created only when that end exists and is free; the two run
                        // connectors filled by GetTeeConnectors are passed without a null check.
                        Connector mainConnector = pipe0.GetCloseConnector(pipeIntersect, false);
                        Connector tee1Connector = null;
                        Connector tee2Connector = null;
                        GetTeeConnectors(pipe1, teePip, pipeIntersect, ref tee1Connector, ref tee2Connector);
                        if (mainConnector != null && !mainConnector.IsConnected)
                        {
                            doc.Create.NewTeeFitting(tee1Connector, tee2Connector, mainConnector);
                            result = true;
                        }
                    }

                    // The caller's list is replaced with pipe0, pipe1 and the second half. One of
                    // the two branches above must have set teePip, otherwise reading its Piping
                    // throws and surfaces as the generic exception.
                    pipes.Clear();
                    pipes.Add(pipe0.Piping);
                    pipes.Add(pipe1.Piping);
                    pipes.Add(teePip.Piping);
                }

                if (beReginerate)
                {
                    // Regenerate runs, then Commit. With beReginerate false neither step runs, so
                    // the caller must regenerate and control the transaction.
                    doc.Regenerate();
                    sub.Commit();
                }

                return result;
            }
            catch (Exception)
            {
                result = false;
                // Any failure, including the count check above, is replaced by this exception, and
                // the original is not attached as its inner exception.
                throw new Exception("十字方法出现异常");
            }
            finally
            {
                // Runs after both a normal return and the rethrow. A sub-transaction still left
                // open, for example after an exception, is rolled back here.
                if (sub != null)
                {
                    var status = sub.GetStatus();
                    if (TransactionStatus.Committed != status)
                    {
                        sub.RollBack();
                    }
                }
            }
        }
        /// <summary>
        /// 放置十字三通方法
        /// </summary>
        /// <param name="pipes"></param>
        /// <param name="beReginerate"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool NewCrossFitting<T>(ref IList<T> pipes, bool beReginerate = true) where T : MEPCurve
        {
            // As in NewTeeFitting, every failure is rethrown as a plain Exception, and false means
            // only that the four ends were not free. The SubTransaction is rolled back only when
            // one was started.
            bool result = false;
            SubTransaction sub = null;
            try
            {
                // Four entries are needed. A run listed twice counts as two entries and is split
                // below.
                if (pipes.Count < 4)
                {
                    throw new ArgumentNullException("管道数小于4", "输入的管线数量不正确");
                }

                Document doc = pipes[0].Document;
                IList<T> resultPipes = new List<T>();
                // After ordering, slots 0 and 1 are treated as one straight run and slots 2 and 3
                // as the other. The crossing is searched between slot 0 and slot 2.
                resultPipes = MepCurveOrderByByY(pipes);

                PipeExtend<T> pipe0 = new PipeExtend<T>(resultPipes[0]);
                PipeExtend<T> pipe1 = new PipeExtend<T>(resultPipes[1]);
                PipeExtend<T> pipe2 = new PipeExtend<T>(resultPipes[2]);
                PipeExtend<T> pipe3 = new PipeExtend<T>(resultPipes[3]);

                PipeExtend<T> tee0 = null;
                PipeExtend<T> tee2 = null;
                if (beReginerate)
                {
                    sub = new SubTransaction(doc);
                    sub.Start();
                }

                var pipeIntersect = pipe0.IntersectionPoint(pipe2.Piping, 0.03);
                if (pipeIntersect != null)
                {
                    // The same UniqueId in slots 0 and 1 means one continuous run crosses the
                    // other, so it is split at the point and the second piece stands for the far
                    // arm. Distinct collinear runs are used unchanged.
                    if (pipe0.Piping.UniqueId == pipe1.Piping.UniqueId)
                    {
                        IList<T> newPipes = new List<T>();
                        newPipes = pipe0.Separate(pipeIntersect);
                        tee0 = new PipeExtend<T>(newPipes[1]);
                    }
                    else if (pipe0.IsPipingOnLine(pipe1.Piping))
                    {
                        tee0 = new PipeExtend<T>(pipe1.Piping);
                    }

                    // The same split-or-reuse choice is made for the second run, from slots 2 and
                    // 3.
                    if (pipe2.Piping.UniqueId == pipe3.Piping.UniqueId)
                    {
                        IList<T> newPipes = new List<T>();
                        newPipes = pipe2.Separate(pipeIntersect);
                        tee2 = new PipeExtend<T>(newPipes[1]);
                    }
                    else if (pipe2.IsPipingOnLine(pipe3.Piping))
                    {
                        tee2 = new PipeExtend<T>(pipe3.Piping);
                    }

                    // Both far arms must be resolved before connectors are fetched. If either pair
                    // is neither one element nor collinear, no fitting is made, and the list
                    // refill below fails on the missing arm.
                    if (tee0 != null && tee2 != null)
                    {
                        Connector tee0Connector0 = null;
                        Connector tee0Connector1 = null;
                        Connector tee2Connector0 = null;
                        Connector tee2Connector1 = null;
                        GetTeeConnectors(pipe0, tee0, pipeIntersect, ref tee0Connector0, ref tee0Connector1);
                        GetTeeConnectors(pipe2, tee2, pipeIntersect, ref tee2Connector0, ref tee2Connector1);
                        // Each run's size is the larger GetDiameter of its two pieces. If run 0-1
                        // is smaller, for example 100 against 150, the connector pairs are
                        // recomputed with the roles swapped so the larger run fills the first two
                        // slots. On a tie, run 0-1 stays first.
                        if (GetDiameterOrSize(pipe0, tee0) < GetDiameterOrSize(pipe2, tee2))
                        {
                            GetTeeConnectors(pipe2, tee2, pipeIntersect, ref tee0Connector0, ref tee0Connector1);
                            GetTeeConnectors(pipe0, tee0, pipeIntersect, ref tee2Connector0, ref tee2Connector1);
                        }

                        if (tee0Connector0 != null && !tee0Connector0.IsConnected && tee0Connector1 != null &&
                            !tee0Connector1.IsConnected && tee2Connector0 != null && !tee2Connector0.IsConnected &&
                            tee2Connector1 != null && !tee2Connector1.IsConnected)
                        {
                            // The second run's connectors are passed in reverse order,
                            // tee2Connector1 before tee2Connector0, as the third and fourth
                            // arguments.
                            var cross = doc.Create.NewCrossFitting(tee0Connector0, tee0Connector1, tee2Connector1,
                                tee2Connector0);
                            // Only ducts are resized. ResizeFitting then aligns the cross's
                            // rectangular ends with the sizes of the ducts connected to them.
                            if (pipe0.Piping is Duct)
                            {
                                ResizeFitting(cross);
                            }

                            result = true;
                        }
                    }

                    // The caller's list becomes pipe0, the first run's far piece, pipe2 and the
                    // second run's far piece, so later calls see the split pieces instead of the
                    // original duplicates.
                    pipes.Clear();
                    pipes.Add(pipe0.Piping);
                    pipes.Add(tee0.Piping);
                    pipes.Add(pipe2.Piping);
                    pipes.Add(tee2.Piping);
                }

                if (beReginerate)
                {
                    doc.Regenerate();
                    sub.Commit();
                }

                return result;
            }
            catch (Exception)
            {
                result = false;
                throw new Exception("十字方法出现异常");
            }
            finally
            {
                if (sub != null)
                {
                    var status = sub.GetStatus();
                    if (TransactionStatus.Committed != status)
                    {
                        sub.RollBack();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the larger GetDiameter of the two pieces of a run; for example, 0.5 and 0.3 give
        /// 0.5, and on a tie the shared value is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private double GetDiameterOrSize<T>(PipeExtend<T> pipe0, PipeExtend<T> pipe1) where T : MEPCurve
        {
            var result = pipe0.GetDiameter() > pipe1.GetDiameter() ? pipe0.GetDiameter() : pipe1.GetDiameter();
            return result;
        }

        /// <summary>
        /// 根据相连风管的尺寸调整管件矩形连接件的宽高
        /// </summary>
        /// <param name="fi"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void ResizeFitting(FamilyInstance fi)
        {
            // A null instance, or one without an MEPModel, is left untouched.
            if (fi != null && fi.MEPModel != null)
            {
                // Two counters vote on orientation. contSameWidth counts rectangular ends that
                // match their connected end as they are, and contSameHeight counts ends that match
                // it turned by 90 degrees; a square end counts in both.
                int contSameWidth = 0, contSameHeight = 0;
                foreach (Connector connector2 in fi.MEPModel.ConnectorManager.Connectors)
                {
                    var connector = connector2.GetConnectedConnector();
                    if (connector2.Shape == ConnectorProfileType.Rectangular)
                    {
                        if (connector.Width == connector2.Width && connector.Height == connector2.Height)
                        {
                            contSameWidth++;
                        }

                        if (connector.Width == connector2.Height && connector.Height == connector2.Width)
                        {
                            contSameHeight++;
                        }
                    }
                }

                // The second pass applies the winning orientation. On a tie, for example 2 and 2
                // or both zero, no connector is changed.
                foreach (Connector connector2 in fi.MEPModel.ConnectorManager.Connectors)
                {
                    var connector = connector2.GetConnectedConnector();
                    if (connector2.Shape == ConnectorProfileType.Rectangular)
                    {
                        if (contSameWidth > contSameHeight)
                        {
                            // Only ends that differ in both width and height are rewritten; a
                            // 400x200 end joined to a 400x300 duct keeps its size because its
                            // width already matches. For example, if three ends match directly and
                            // one does not, the vote is 3 to 0, and that one end takes its
                            // connected duct's width and height.
                            if (connector.Width != connector2.Width && connector.Height != connector2.Height)
                            {
                                connector2.Width = connector.Width;
                                connector2.Height = connector.Height;
                            }
                        }
                        else if (contSameHeight > contSameWidth)
                        {
                            // Rotated case: the end takes the connected height as its width and
                            // the connected width as its height.
                            if (connector.Width != connector2.Height && connector.Height != connector2.Width)
                            {
                                connector2.Width = connector.Height;
                                connector2.Height = connector.Width;
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }
}
