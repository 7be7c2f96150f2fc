/*
 * Sorts two to four pipes that meet at one junction and decides, per case, whether to merge them,
 * place a fitting or return a pair for further work. YesForPipe is the entry point: it branches on
 * the count of pipes, runs three-pipe cases through TeeAlgorithm, and handles four-pipe cases
 * itself by finding a collinear pair and its complement. When a collinear pair has equal diameter
 * (and, for three or four pipes, the same system), the two are combined; otherwise a transition,
 * tee or cross fitting is created. The pairs it returns can go to ConnectionMethod, which finds
 * the free connector of one pipe that lies straight above or below the other. IsReverseOrder and
 * GetPipeConnector reorder pipes and pick connectors for callers elsewhere in the class.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using System;
using System.Collections.Generic;

namespace WELROREN.HVAC
{
    /// <summary>
    /// 管件辅助类
    /// </summary>
    public partial class PipeConnectHelp
    {
        /// <summary>
        ///  获取两根管道的链接件
        /// </summary>
        /// <typeparam name="T"> 管道类型  风管和水管 </typeparam>
        /// <param name="large">  较粗的管道 </param>
        /// <param name="small">  较细的管道 </param>
        /// <param name="point">  生成管件的点 </param>
        /// <param name="bigConnector">  较粗管道的 连接件 </param>
        /// <param name="smallConnector">  较细管道的 连接件 </param>
        void GetPipeConnector<T>(PipeExtend<T> large, PipeExtend<T> small, XYZ point, ref Connector bigConnector, ref Connector smallConnector) where T : MEPCurve
        {
            // The branch only decides which wrapper feeds which ref parameter; both connectors are
            // taken at the same point.
            if (IsLargeThanSmall(large, small))
                {
                bigConnector = large.GetAppropriateConnector(point);
                smallConnector = small.GetAppropriateConnector(point);
            }
            else
                {
                // Reached when diameters are equal or the "large" argument is actually thinner, so
                // bigConnector comes from small. Example: diameters 0.5 and 0.5 give false from
                // IsLargeThanSmall, so bigConnector is small's connector.
                bigConnector = small.GetAppropriateConnector(point);
                smallConnector = large.GetAppropriateConnector(point);
            }
        }


        /// <summary>
        /// 判断较粗管道的直径是否大于较细管道的直径
        /// </summary>
        /// <param name="large">  较粗的管道 </param>
        /// <param name="small"> 较细的管道 </param>
        /// <returns>   true 较粗管道直径更大，false 不大于 </returns>
        bool IsLargeThanSmall<T>(PipeExtend<T> large, PipeExtend<T> small) where T : MEPCurve
        {
            // Strict comparison, so equal diameters return false and callers take their swapped
            // branch.
            return large.GetDiameter() > small.GetDiameter();
        }


        /// <summary>
        /// 哪一根管线和管线1在同一直线  进行排序
        /// </summary>
        /// <param name="reverseOrder">  排序序列    </param>
        /// <returns>   排序完成的序列    </returns>
        IList<T> IsReverseOrder<T>(IList<T> reverseOrder) where T : MEPCurve
            {
            // The result is either a new list in a changed order or the input list itself, so
            // callers that change the returned list may also change the argument.
            IList<T> Pipings = new List<T>();
            // Indexes 0 to 2 are read before the count is checked, so the input must hold at least
            // three elements or this throws.
            PipeExtend<T> line1 = new PipeExtend<T>(reverseOrder[0]);
            PipeExtend<T> line2 = new PipeExtend<T>(reverseOrder[1]);
            PipeExtend<T> line3 = new PipeExtend<T>(reverseOrder[2]);

            //三通
            if (3 == reverseOrder.Count)
                {
                if (line1.IsPipingOnLine(line2.Piping) || line1.IsXYParallel(line2.Piping))// 判断是否和管线1同一直线 :IsXYParallel 判断XY两个轴同一直线
                    {
                    // For three pipes the pipe not on line with line1 goes first and the matching
                    // pair goes last, e.g. input [A, B, C] with A on line with B gives [C, A, B].
                    Pipings.Add(line3.Piping); //交换连接位置  保证管线1可以同管线2连接
                    Pipings.Add(line1.Piping);
                    Pipings.Add(line2.Piping);
                }
                //判断是否和管线2同一直线 同上
                else if (line1.IsPipingOnLine(line3.Piping) || line1.IsXYParallel(line3.Piping))
                    {
                    // Same pattern with line3 as the partner: [A, B, C] with A on line with C
                    // gives [B, A, C].
                    Pipings.Add(line2.Piping); 
                    Pipings.Add(line1.Piping);
                    Pipings.Add(line3.Piping);
                }
                //两种情况都不满足
                else
                    {
                    // No partner for line1 means the input list is returned as is, not copied.
                    Pipings = reverseOrder;
                }
            }
            else if (4 == reverseOrder.Count)
                {
                // Only read in the four-pipe case, because a three-item list has no index 3.
                PipeExtend<T> line4 = new PipeExtend<T>(reverseOrder[3]);  // 多加一个线 用来处理四通
                if (line1.IsPipingOnLine(line2.Piping) || line1.IsXYParallel(line2.Piping))
                    {
                    // For four pipes the partner of line1 is kept in second place; here it is
                    // already there, so the input list is returned unchanged.
                    Pipings = reverseOrder;
                }
                else if (line1.IsPipingOnLine(line3.Piping) || line1.IsXYParallel(line3.Piping))
                    {
                    // Moves line1's partner into second place: [A, B, C, D] with A on line with C
                    // gives [A, C, B, D].
                    Pipings.Add(line1.Piping);
                    Pipings.Add(line3.Piping);
                    Pipings.Add(line2.Piping);
                    Pipings.Add(line4.Piping);
                }
                else if (line1.IsPipingOnLine(line4.Piping) || line1.IsXYParallel(line4.Piping))
                    {
                    // [A, B, C, D] with A on line with D gives [A, D, B, C], keeping B before C.
                    Pipings.Add(line1.Piping);
                    Pipings.Add(line4.Piping);
                    Pipings.Add(line2.Piping);
                    Pipings.Add(line3.Piping);
                }
                else
                    {
                    // No partner found: the input list itself is returned.
                    Pipings = reverseOrder;
                }
            }
            // Counts other than three or four leave Pipings as the new empty list.
            return Pipings;
        }

        /// <summary>
        /// 两端管线的 顺序排列
        /// </summary>
        /// <param name="pipings">   管线关系 </param>
        /// <returns>   顺序排列的管线 </returns>
        IList<PipeExtend<Pipe>> YesForPipe(IList<Pipe> pipings)
        {

            // Left empty when pipes are merged or a fitting is created inside this method, and
            // filled only when a pair still needs connecting; in case 3 it becomes whatever
            // TeeAlgorithm returns, which can be null.
            IList<PipeExtend<Pipe>> result = new List<PipeExtend<Pipe>>();
            switch (pipings.Count)
            {
                // One pipe throws here; zero and more than four fall to the default branch and
                // throw there.
                case 1:
                    throw new Exception("布管管线少于两根！");

                //两根管线相交处理
                case 2:
                    PipeExtend<Pipe> line1 = new PipeExtend<Pipe>(pipings[0]);
                    PipeExtend<Pipe> line2 = new PipeExtend<Pipe>(pipings[1]);
                    // Only collinear pipes are merged or joined by a transition; any other
                    // two-pipe case is returned for the caller to connect.
                    if (line1.IsPipingOnLine(line2.Piping))
                    {
                        IList<Pipe> pipes = new List<Pipe>();
                        // Exact equality of the Diameter doubles decides between Combine and a
                        // transition fitting; the system is not compared in this two-pipe case.
                        if (line1.Piping.Diameter == line2.Piping.Diameter)
                        {
                            line1.Combine(line2.Piping);
                        }
                        else
                        {
                            pipes.Add(line1.Piping);
                            pipes.Add(line2.Piping);
                            // The second argument is passed through unchanged, and in this
                            // collinear branch nothing is added to result, so the method returns
                            // an empty list.
                            NewTransitionFitting(pipes, 1);
                        }
                    }
                    else
                    {
                        // Non-collinear pipes come back in input order, which is the order
                        // ConnectionMethod later reads them.
                        result.Add(line1);
                        result.Add(line2);
                    }
                    break;

                //三根管线相交处理
                case 3:
                    PipeExtend<Pipe> l1 = new PipeExtend<Pipe>(pipings[0]);
                    PipeExtend<Pipe> l2 = new PipeExtend<Pipe>(pipings[1]);
                    PipeExtend<Pipe> l3 = new PipeExtend<Pipe>(pipings[2]);
                    result = TeeAlgorithm(l1, l2, l3);
                    break;

                //两个三通的特殊情况  放在了 四根管线等处理情况
                case 4:
                    IList<Pipe> list1 = new List<Pipe>();
                    // Encodes which pairs were combined: 1 for the collinear pair, 2 for the
                    // complementary pair, so 0 means neither, 1 only the first, 2 only the second,
                    // 3 both.
                    int result_num = 0;
                    PipeExtend<Pipe> l_1 = new PipeExtend<Pipe>(pipings[0]);
                    PipeExtend<Pipe> l_2 = new PipeExtend<Pipe>(pipings[1]);
                    PipeExtend<Pipe> l_3 = new PipeExtend<Pipe>(pipings[2]);
                    PipeExtend<Pipe> l_4 = new PipeExtend<Pipe>(pipings[3]);
                    //判断是否在同一条直线上 如不是直接负责四通
                    //主算法处理大体相同
                    if (l_1.IsPipingOnLine(l_2.Piping))
                    {
                        // A pair is combined only when it has the same diameter and the same
                        // system element id; the first wrapper of the pair stays in use
                        // afterwards.
                        if (l_1.Piping.Diameter == l_2.Piping.Diameter && l_1.GetSystemElementId() == l_2.GetSystemElementId())
                        {
                            l_1.Combine(l_2.Piping);
                            result_num++;
                        }
                        // l_3 and l_4 are the complement of the collinear pair (1,2); each later
                        // branch uses the complement of its own collinear pair in the same way.
                        if (l_3.Piping.Diameter == l_4.Piping.Diameter && l_3.GetSystemElementId() == l_4.GetSystemElementId())
                        {
                            l_3.Combine(l_4.Piping);
                            result_num = result_num + 2;
                        }
                        if (result_num == 0)
                        {
                            // Neither pair could be combined, so all four pipes in their input
                            // order go to the cross fitting; the list is passed by ref and can be
                            // replaced by the callee.
                            NewCrossFitting(ref pipings, true);
                        }
                        else if (1 == result_num)
                        {
                            //管线冗余的情况  需要新建一根管线来处理冗余
                            if (l_1.IsIntersection(l_3.Piping))
                            {
                                // Only the first pair was combined, so l_1 is entered twice in
                                // place of the pair, keeping four entries for the cross, followed
                                // by the uncombined pair.
                                list1.Add(l_1.Piping);
                                list1.Add(l_1.Piping);
                                list1.Add(l_3.Piping);
                                list1.Add(l_4.Piping);
                                NewCrossFitting(ref list1, true);
                            }
                            else
                            {
                                // Thrown when the combined pipe does not intersect the other pair,
                                // so no cross is built.
                                throw new Exception("已经生成了两根管线，但还是没有布成！");
                            }
                        }
                        else if (2 == result_num)
                        {
                            // Only the second pair was combined: the first pair stays as two
                            // entries and the combined l_3 fills the last two slots.
                            if (l_1.IsIntersection(l_3.Piping))
                            {
                                list1.Add(l_1.Piping);
                                list1.Add(l_2.Piping);
                                list1.Add(l_3.Piping);
                                list1.Add(l_3.Piping);
                                NewCrossFitting(ref list1, true);
                            }
                            else
                            {
                                throw new Exception("已经生成了两根管线，但还是没有布成！");
                            }
                        }
                        else if (3 == result_num)
                        {
                            // Both pairs were combined, so no fitting is made here; the two
                            // combined pipes are returned as a pair to be connected.
                            result.Add(l_1);
                            result.Add(l_3);
                        }
                    }
                    else if (l_1.IsPipingOnLine(l_3.Piping))
                    {
                        // Same steps as the (1,2) branch with collinear pair (1,3) and complement
                        // (2,4).
                        if (l_1.Piping.Diameter == l_3.Piping.Diameter && l_1.GetSystemElementId() == l_3.GetSystemElementId())
                        {
                            l_1.Combine(l_3.Piping);
                            result_num++;
                        }
                        if (l_2.Piping.Diameter == l_4.Piping.Diameter && l_2.GetSystemElementId() == l_4.GetSystemElementId())
                        {
                            l_2.Combine(l_4.Piping);
                            result_num = result_num + 2;
                        }
                        if (result_num == 0)
                        {
                            NewCrossFitting(ref pipings, true);
                        }
                        else if (1 == result_num)
                        {
                            // The intersection test is between the combined l_1 and l_2, the first
                            // pipe of the complementary pair.
                            if (l_1.IsIntersection(l_2.Piping))
                            {
                                list1.Add(l_1.Piping);
                                list1.Add(l_1.Piping);
                                list1.Add(l_2.Piping);
                                list1.Add(l_4.Piping);
                                NewCrossFitting(ref list1, true);
                            }
                            else
                            {
                                throw new Exception("已经生成了两根管线，但还是没有布成！");
                            }
                        }
                        else if (2 == result_num)
                        {
                            if (l_1.IsIntersection(l_2.Piping))
                            {
                                list1.Add(l_1.Piping);
                                list1.Add(l_3.Piping);
                                list1.Add(l_2.Piping);
                                list1.Add(l_2.Piping);
                                NewCrossFitting(ref list1, true);
                            }
                            else
                            {
                                throw new Exception("已经生成了两根管线，但还是没有布成！");
                            }
                        }
                        else if (3 == result_num)
                        {
                            result.Add(l_1);
                            result.Add(l_2);
                        }
                    }
                    else if (l_1.IsPipingOnLine(l_4.Piping))
                    {
                        // Collinear pair (1,4) with complement (2,3); the intersection test again
                        // uses l_1 and l_2.
                        if (l_1.Piping.Diameter == l_4.Piping.Diameter && l_1.GetSystemElementId() == l_4.GetSystemElementId())
                        {
                            l_1.Combine(l_4.Piping);
                            result_num++;
                        }
                        if (l_2.Piping.Diameter == l_3.Piping.Diameter && l_2.GetSystemElementId() == l_3.GetSystemElementId())
                        {
                            l_2.Combine(l_3.Piping);
                            result_num = result_num + 2;
                        }
                        if (result_num == 0)
                        {
                            NewCrossFitting(ref pipings, true);
                        }
                        else if (1 == result_num)
                        {
                            if (l_1.IsIntersection(l_2.Piping))
                            {
                                list1.Add(l_1.Piping);
                                list1.Add(l_1.Piping);
                                list1.Add(l_2.Piping);
                                list1.Add(l_3.Piping);
                                NewCrossFitting(ref list1, true);
                            }
                            else
                            {
                                throw new Exception("已经生成了两根管线，但还是没有布成！");
                            }
                        }
                        else if (2 == result_num)
                        {
                            if (l_1.IsIntersection(l_2.Piping))
                            {
                                list1.Add(l_1.Piping);
                                list1.Add(l_4.Piping);
                                list1.Add(l_2.Piping);
                                list1.Add(l_2.Piping);
                                NewCrossFitting(ref list1, true);
                            }
                            else
                            {
                                throw new Exception("已经生成了两根管线，但还是没有布成！");
                            }
                        }
                        else if (3 == result_num)
                        {
                            result.Add(l_1);
                            result.Add(l_2);
                        }
                    }
                    else if (l_2.IsPipingOnLine(l_3.Piping))
                    {
                        // Collinear pair (2,3) with complement (1,4), so l_2 is the combined pipe
                        // of the first pair and l_1 of the second.
                        if (l_2.Piping.Diameter == l_3.Piping.Diameter && l_2.GetSystemElementId() == l_3.GetSystemElementId())
                        {
                            l_2.Combine(l_3.Piping);
                            result_num++;
                        }
                        if (l_1.Piping.Diameter == l_4.Piping.Diameter && l_1.GetSystemElementId() == l_4.GetSystemElementId())
                        {
                            l_1.Combine(l_4.Piping);
                            result_num = result_num + 2;
                        }
                        if (result_num == 0)
                        {
                            NewCrossFitting(ref pipings, true);
                        }
                        else if (1 == result_num)
                        {
                            // Here l_2 is the combined collinear pipe and l_1 belongs to the
                            // complement, so the list starts with l_2 twice.
                            if(l_1.IsIntersection(l_2.Piping))
                            {
                                list1.Add(l_2.Piping);
                                list1.Add(l_2.Piping);
                                list1.Add(l_1.Piping);
                                list1.Add(l_4.Piping);
                                NewCrossFitting(ref list1, true);
                            }
                            else
                            {
                                throw new Exception("已经生成了两根管线，但还是没有布成！");
                            }
                        }
                        else if (2 == result_num)
                        {
                            if (l_1.IsIntersection(l_2.Piping))
                            {
                                list1.Add(l_2.Piping);
                                list1.Add(l_3.Piping);
                                list1.Add(l_1.Piping);
                                list1.Add(l_1.Piping);
                                NewCrossFitting(ref list1, true);
                            }
                            else
                            {
                                throw new Exception("已经生成了两根管线，但还是没有布成！");
                            }
                        }
                        else if (3 == result_num)
                        {
                            result.Add(l_1);
                            result.Add(l_2);
                        }

                    }
                    else if (l_2.IsPipingOnLine(l_4.Piping))
                    {
                        // Collinear pair (2,4) with complement (1,3); list order puts the l_2 pair
                        // first and the l_1 pair second.
                        if (l_2.Piping.Diameter == l_4.Piping.Diameter && l_2.GetSystemElementId() == l_4.GetSystemElementId())
                        {
                            l_2.Combine(l_4.Piping);
                            result_num++;
                        }
                        if (l_1.Piping.Diameter == l_3.Piping.Diameter && l_1.GetSystemElementId() == l_3.GetSystemElementId())
                        {
                            l_1.Combine(l_3.Piping);
                            result_num = result_num + 2;
                        }
                        if (result_num == 0)
                        {
                            NewCrossFitting(ref pipings, true);
                        }
                        else if (1 == result_num)
                        {
                            if (l_1.IsIntersection(l_2.Piping))
                            {
                                list1.Add(l_2.Piping);
                                list1.Add(l_2.Piping);
                                list1.Add(l_1.Piping);
                                list1.Add(l_3.Piping);
                                NewCrossFitting(ref list1, true);
                            }
                            else
                            {
                                throw new Exception("已经生成了两根管线，但还是没有布成！");
                            }
                        }
                        else if (2 == result_num)
                        {
                            if (l_1.IsIntersection(l_2.Piping))
                            {
                                list1.Add(l_2.Piping);
                                list1.Add(l_4.Piping);
                                list1.Add(l_1.Piping);
                                list1.Add(l_1.Piping);
                                NewCrossFitting(ref list1, true);
                            }
                            else
                            {
                                throw new Exception("已经生成了两根管线，但还是没有布成！");
                            }
                        }
                        else if (3 == result_num)
                        {
                            result.Add(l_1);
                            result.Add(l_2);
                        }
                    }
                    else if (l_3.IsPipingOnLine(l_4.Piping))
                    {
                        // Collinear pair (3,4) with complement (1,2); l_3 leads the list in the
                        // single-combine cases and l_1 is the second combined pipe.
                        if (l_3.Piping.Diameter == l_4.Piping.Diameter && l_3.GetSystemElementId() == l_4.GetSystemElementId())
                        {
                            l_3.Combine(l_4.Piping);
                            result_num++;
                        }
                        if (l_1.Piping.Diameter == l_2.Piping.Diameter && l_1.GetSystemElementId() == l_2.GetSystemElementId())
                        {
                            l_1.Combine(l_2.Piping);
                            result_num = result_num + 2;
                        }
                        if (result_num == 0)
                        {
                            NewCrossFitting(ref pipings, true);
                        }
                        else if (1 == result_num)
                        {
                            if (l_1.IsIntersection(l_3.Piping))
                            {
                                list1.Add(l_3.Piping);
                                list1.Add(l_3.Piping);
                                list1.Add(l_1.Piping);
                                list1.Add(l_2.Piping);
                                NewCrossFitting(ref list1, true);
                            }
                            else
                            {
                                throw new Exception("已经生成了两根管线，但还是没有布成！");
                            }
                        }
                        else if (2 == result_num)
                        {
                            if (l_1.IsIntersection(l_3.Piping))
                            {
                                list1.Add(l_3.Piping);
                                list1.Add(l_4.Piping);
                                list1.Add(l_1.Piping);
                                list1.Add(l_1.Piping);
                                NewCrossFitting(ref list1, true);
                            }
                            else
                            {
                                throw new Exception("已经生成了两根管线，但还是没有布成！");
                            }
                        }
                        else if (3 == result_num)
                        {
                            result.Add(l_1);
                            result.Add(l_3);
                        }
                    }
                    else
                    {
                        // No collinear pair among the four, so the first intersecting pair in the
                        // order (1,2), (1,3), (1,4), (2,3), (2,4), (3,4) is returned and the other
                        // two pipes are left out.
                        if (l_1.IsIntersection(l_2.Piping))
                        {
                            result.Add(l_1);
                            result.Add(l_2);
                        }
                        else if (l_1.IsIntersection(l_3.Piping))
                        {
                            result.Add(l_1);
                            result.Add(l_3);
                        }
                        else if (l_1.IsIntersection(l_4.Piping))
                        {
                            result.Add(l_1);
                            result.Add(l_4);
                        }
                        else if (l_2.IsIntersection(l_3.Piping))
                        {
                            result.Add(l_2);
                            result.Add(l_3);
                        }
                        else if (l_2.IsIntersection((l_4.Piping)))
                        {
                            result.Add(l_2);
                            result.Add(l_4);
                        }
                        else if (l_3.IsIntersection(l_4.Piping))
                        {
                            result.Add(l_3);
                            result.Add(l_4);
                        }
                        else
                        {
                            // With no intersecting pair either, l_1 and l_2 are returned as the
                            // default pair.
                            result.Add(l_1);
                            result.Add(l_2);
                        }
                    }
                    break;

                //以上都会出现的情况 即多根管线相交
                default:
                    // Covers zero pipes and more than four.
                    throw new Exception("布管出现不正常的情况！");
            }
            // Empty after a merge, transition or cross fitting; two wrappers when a pair still
            // needs connecting; null only from TeeAlgorithm in case 3.
            return result;
        }

        /// <summary>
        /// 顺序排列
        /// </summary>
        /// <param name="laPipe">    一号管线 </param>
        /// <param name="opPipe">    二号管线 </param>
        /// <param name="reciPipe">  递归管线 </param>
        /// <returns>   排序完成的管线 </returns>
        IList<PipeExtend<Pipe>> TeeAlgorithm(PipeExtend<Pipe> laPipe, PipeExtend<Pipe> opPipe, PipeExtend<Pipe> reciPipe)
        {
            // Returns two wrappers after a merge or when no pipes are collinear, and null after a
            // tee is created, so callers must check for null.
            IList<PipeExtend<Pipe>> result = new List<PipeExtend<Pipe>>();
            // Keeps the three pipes in argument order for NewTeeFitting, whichever pair turns out
            // to be collinear.
            IList<Pipe> newPipings = new List<Pipe>();
            newPipings.Add(laPipe.Piping);
            newPipings.Add(opPipe.Piping);
            newPipings.Add(reciPipe.Piping);
            //默认前两管线（1.3）相交或（2.3）相交
            if (laPipe.IsPipingOnLine(opPipe.Piping))
            {
                // Collinear pairs are tested in the order (la,op), (la,reci), (op,reci); the first
                // match decides and later pairs are not checked.
                if (laPipe.Piping.Diameter == opPipe.Piping.Diameter && laPipe.GetSystemElementId() == opPipe.GetSystemElementId())
                {
                    // The combined pipe comes first and the third pipe second, e.g. la and op
                    // merged gives [la, reci].
                    laPipe.Combine(opPipe.Piping);
                    result.Add(laPipe);
                    result.Add(reciPipe);
                }
                //以上条件都不成立，处理三通
                else
                {
                    // A collinear pair with a different diameter or system gets a tee over all
                    // three pipes instead of a merge.
                    NewTeeFitting(ref newPipings, true);
                    // Null tells the caller the junction has been handled by the tee and no pair
                    // is left to connect.
                    result = null;
                }
            }
            else if (laPipe.IsPipingOnLine(reciPipe.Piping))
            {
                if (laPipe.Piping.Diameter == reciPipe.Piping.Diameter && laPipe.GetSystemElementId() == reciPipe.GetSystemElementId())
                {
                    // la and reci merged gives [la, op].
                    laPipe.Combine(reciPipe.Piping);
                    result.Add(laPipe);
                    result.Add(opPipe);
                }
                else
                {
                    NewTeeFitting(ref newPipings, true);
                    result = null;
                }
            }
            else if (opPipe.IsPipingOnLine(reciPipe.Piping))
            {
                if (opPipe.Piping.Diameter == reciPipe.Piping.Diameter && opPipe.GetSystemElementId() == reciPipe.GetSystemElementId())
                {
                    // op and reci merged gives [la, op], with op now standing for the merged run.
                    opPipe.Combine(reciPipe.Piping);
                    result.Add(laPipe);
                    result.Add(opPipe);
                }
                else
                {
                    NewTeeFitting(ref newPipings, true);
                    result = null;
                }
            }
            else
            {
                // No collinear pair: the first intersecting pair in the order (la,op), (la,reci),
                // (op,reci) is returned, without a merge or fitting.
                if (laPipe.IsIntersection(opPipe.Piping))
                {
                    result.Add(laPipe);
                    result.Add(opPipe);
                }
                else if (laPipe.IsIntersection(reciPipe.Piping))
                {
                    result.Add(laPipe);
                    result.Add(reciPipe);
                }
                else if (opPipe.IsIntersection(reciPipe.Piping))
                {
                    // This pair is returned with reciPipe before opPipe, which decides which pipe
                    // ConnectionMethod reads as first.
                    result.Add(reciPipe);
                    result.Add(opPipe);
                }
                else
                {
                    // With no intersecting pair, la and op are returned as the default pair.
                    result.Add(laPipe);
                    result.Add(opPipe);
                }
            }
            return result;
        }





        /// <summary>
        ///连接方式 
        /// </summary>
        /// <param name="pipings">  进行排序的管线 </param>
        /// <returns>    连接方式 </returns>
        IList<XYZ> ConnectionMethod(IList<PipeExtend<Pipe>> pipings)
        {
            // Reads only the first two items, so the list must hold at least two. Returns either
            // an empty list or exactly two points: a free connector origin and its projection on
            // the other pipe.
            IList<XYZ> list = new List<XYZ>();
            PipeExtend<Pipe> pipeExtend = pipings[0];
            PipeExtend<Pipe> pipeExtend2 = pipings[1];
            // Set once a match is found so that later connectors are skipped and the list never
            // holds more than two points.
            bool yesornot = false;
            // Order of trial depends on diameter: when the first pipe is strictly thicker, the
            // thinner second pipe's free ends are tried first; otherwise, equal diameters
            // included, the first pipe's ends are tried first.
            if (pipeExtend.GetDiameter() > pipeExtend2.GetDiameter())
            {
                if (!pipeExtend2.StartConnector.Connector.IsConnected)
                {
                    // Target point keeps the connector's X and Y but takes Z from the other pipe's
                    // start connector; end connectors use the other pipe's end connector Z.
                    XYZ xyz2 = new XYZ(pipeExtend2.StartConnector.Origin.X, pipeExtend2.StartConnector.Origin.Y, pipeExtend.StartConnector.Origin.Z);
                    // Projects the free connector origin onto the thicker pipe; null is skipped,
                    // so that connector gives no point.
                    XYZ project = pipeExtend.GetProject(pipeExtend2.StartConnector.Origin);
                    if (project != null)
                    {
                        // Matches only when the projection lies at the same plan position at the
                        // other pipe's height. Example: origin (5,3,10), other start Z 0, target
                        // (5,3,0); if GetProject returns (5,3,0) the list becomes
                        // [(5,3,10),(5,3,0)].
                        if (xyz2.IsAlmostEqualTo(project))
                        {
                            list.Add(pipeExtend2.StartConnector.Origin);
                            list.Add(project);
                            yesornot = true;
                        }
                    }
                }
                // Tried only when the start connector gave no match; connected connectors are
                // never used.
                if (!pipeExtend2.EndConnector.Connector.IsConnected && !yesornot)
                {
                    XYZ xyz4 = new XYZ(pipeExtend2.EndConnector.Origin.X, pipeExtend2.EndConnector.Origin.Y, pipeExtend.EndConnector.Origin.Z);
                    XYZ project2 = pipeExtend.GetProject(pipeExtend2.EndConnector.Origin);
                    if (project2 != null)
                    {
                        if (xyz4.IsAlmostEqualTo(project2))
                        {
                            list.Add(pipeExtend2.EndConnector.Origin);
                            list.Add(project2);
                            yesornot = true;
                        }
                    }
                }
                // Falls back to the thicker pipe's own free ends, projected onto the thinner pipe,
                // with the same Z rule.
                if (!pipeExtend.StartConnector.Connector.IsConnected && !yesornot)
                {
                    XYZ xyz6 = new XYZ(pipeExtend.StartConnector.Origin.X, pipeExtend.StartConnector.Origin.Y, pipeExtend2.StartConnector.Origin.Z);
                    XYZ project3 = pipeExtend2.GetProject(pipeExtend.StartConnector.Origin);
                    if (project3 != null)
                    {
                        if (xyz6.IsAlmostEqualTo(project3))
                        {
                            list.Add(pipeExtend.StartConnector.Origin);
                            list.Add(project3);
                            yesornot = true;
                        }
                    }
                }
                if (!pipeExtend.EndConnector.Connector.IsConnected && !yesornot)
                {
                    XYZ xyz8 = new XYZ(pipeExtend.EndConnector.Origin.X, pipeExtend.EndConnector.Origin.Y, pipeExtend2.EndConnector.Origin.Z);
                    XYZ project4 = pipeExtend2.GetProject(pipeExtend.EndConnector.Origin);
                    if (project4 != null)
                    {
                        if (xyz8.IsAlmostEqualTo(project4))
                        {
                            list.Add(pipeExtend.EndConnector.Origin);
                            list.Add(project4);
                            yesornot = true;
                        }
                    }
                }
            }
            else
            {
                // Mirror of the first branch: the first pipe's start and end are projected onto
                // the second pipe, then the second pipe's ends onto the first.
                if (!pipeExtend.StartConnector.Connector.IsConnected)
                {
                    XYZ xyz10 = new XYZ(pipeExtend.StartConnector.Origin.X, pipeExtend.StartConnector.Origin.Y, pipeExtend2.StartConnector.Origin.Z);
                    XYZ project5 = pipeExtend2.GetProject(pipeExtend.StartConnector.Origin);
                    if (project5 != null)
                    {
                        if (xyz10.IsAlmostEqualTo(project5))
                        {
                            list.Add(pipeExtend.StartConnector.Origin);
                            list.Add(project5);
                            yesornot = true;
                        }
                    }
                }
                if (!pipeExtend.EndConnector.Connector.IsConnected && !yesornot)
                {
                    XYZ xyz12 = new XYZ(pipeExtend.EndConnector.Origin.X, pipeExtend.EndConnector.Origin.Y, pipeExtend2.EndConnector.Origin.Z);
                    XYZ project6 = pipeExtend2.GetProject(pipeExtend.EndConnector.Origin);
                    if (project6 != null)
                    {
                        if (xyz12.IsAlmostEqualTo(project6))
                        {
                            list.Add(pipeExtend.EndConnector.Origin);
                            list.Add(project6);
                            yesornot = true;
                        }
                    }
                }
                // Tried only if neither end of the first pipe matched, with Z taken from the first
                // pipe's start connector.
                if (!pipeExtend2.StartConnector.Connector.IsConnected && !yesornot)
                {
                    XYZ xyz14 = new XYZ(pipeExtend2.StartConnector.Origin.X, pipeExtend2.StartConnector.Origin.Y, pipeExtend.StartConnector.Origin.Z);
                    XYZ project7 = pipeExtend.GetProject(pipeExtend2.StartConnector.Origin);
                    if (project7 != null)
                    {
                        if (xyz14.IsAlmostEqualTo(project7))
                        {
                            list.Add(pipeExtend2.StartConnector.Origin);
                            list.Add(project7);
                            yesornot = true;
                        }
                    }
                }
                if (!pipeExtend2.EndConnector.Connector.IsConnected && !yesornot)
                {
                    XYZ xyz16 = new XYZ(pipeExtend2.EndConnector.Origin.X, pipeExtend2.EndConnector.Origin.Y, pipeExtend.EndConnector.Origin.Z);
                    XYZ project8 = pipeExtend.GetProject(pipeExtend2.EndConnector.Origin);
                    if (project8 != null)
                    {
                        if (xyz16.IsAlmostEqualTo(project8))
                        {
                            list.Add(pipeExtend2.EndConnector.Origin);
                            list.Add(project8);
                            yesornot = true;
                        }
                    }
                }
            }
            // An empty list means no free connector lies straight above or below the other pipe.
            return list;
        }

    }
}
