/*
 * Decides how two to four selected ducts are joined where they meet. Collinear ducts that are
 * connected are merged through Combine, and other collinear sets get a transition, tee or cross
 * fitting. Ducts that are not collinear are returned as a pair of PipeExtend wrappers.
 * NewConnectFittings dispatches on the count and hands the three-duct case to ThreePipingHandle.
 * For a pair of ducts, NewElbowXyz finds a free end lying directly above or below the other duct,
 * and IsElbow builds one or two new ducts between the pair's intersection points, with an elbow
 * when there are two. GetDeifferentDuct picks which of two ducts carries their intersection point,
 * and GetFcuTransXYZ reads an instance's location point.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Mechanical;
using JalleNia.CloudFamily.Utils.ConnectHelp;
using Point = Autodesk.Revit.DB.Point;
using Stream = System.IO.Stream;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using JalleNia.CloudFamily.Utils.FamilyHelp;

namespace JalleNia.CloudFamily.Utils.ConnectHelp
{
    /// <summary>
    /// 创建风管
    /// </summary>
    public partial class DuctConnectHelp
    {
        /// <summary>
        /// 在连接处连接
        /// </summary>
        /// <param name="ducts">两个及以上相连风管图元</param>
        private IList<PipeExtend<Duct>> NewConnectFittings(IList<Duct> ducts)
        {
            // Stays empty when the ducts are joined here by a merge or a fitting. It is filled
            // only with the pair of wrappers still left to be joined, and the three-duct case may
            // replace it with null.
            IList<PipeExtend<Duct>> newSourceDucts = new List<PipeExtend<Duct>>();
            // Dispatches on the selection size: one duct throws, two to four ducts are handled
            // below, and a count of 0 or above 4 falls to the default branch and throws.
            switch (ducts.Count)
            {
                case 1:
                    throw new Exception("请选至少2条风管!");
                case 2:
                    // Wrappers are built from the raw ducts so that their connectors, curve and
                    // shape can be compared. The wrappers themselves are what gets returned when
                    // no fitting is made.
                    PipeExtend<Duct> d1 = new PipeExtend<Duct>(ducts[0]);
                    PipeExtend<Duct> d2 = new PipeExtend<Duct>(ducts[1]);
                    
                    // Only collinear ducts are joined in place. Two ducts that are not on one line
                    // are returned as a pair, so the list then holds exactly two entries.
                    if (d1.IsPipingOnLine(d2.Piping))
                    {
                        IList<Duct> duct = new List<Duct>();
                        // Shape is compared through the start connectors alone, so each duct is
                        // taken to have one profile along its length. Matching shapes may be
                        // merged, while differing shapes always go to a transition.
                        if (d1.StartConnector.Connector.Shape == d2.StartConnector.Connector.Shape)
                        {
                            // Unlike the three- and four-duct cases, no system id match is
                            // required here; BeConnected alone decides between Combine and a
                            // transition fitting.
                            if (BeConnected(d1, d2))
                            {
                                // Combine is called on d1 with d2's duct. Nothing is added to the
                                // result, so an empty list is returned.
                                d1.Combine(d2.Piping);
                            }
                            else
                            {
                                duct.Add(d1.Piping);
                                duct.Add(d2.Piping);
                                // A transition fitting is created between the two collinear ducts,
                                // again leaving the result empty.
                                NewTransitionFitting(duct);
                            }
                        }
                        else
                        {
                            duct.Add(d1.Piping);
                            duct.Add(d2.Piping);
                            // Different profiles, for example a round and a rectangular duct,
                            // always take this path, even when BeConnected would report true.
                            NewTransitionFitting(duct);
                        }

                    }
                    else
                    {
                        newSourceDucts.Add(d1);
                        newSourceDucts.Add(d2);
                    }
                    break;
                case 3:
                    PipeExtend<Duct> d11 = new PipeExtend<Duct>(ducts[0]);
                    PipeExtend<Duct> d22 = new PipeExtend<Duct>(ducts[1]);
                    PipeExtend<Duct> d33 = new PipeExtend<Duct>(ducts[2]);
                    // The three-duct case is delegated as a whole. Its result, which is null after
                    // a tee fitting, is returned unchanged.
                    newSourceDucts = ThreePipingHandle(d11, d22, d33);
                    break;
                case 4:
                    // l collects the ducts for a cross fitting after one pair has been merged.
                    // sums records which pairs were merged: 1 for the collinear pair of a branch,
                    // 2 for the opposite pair, and 3 for both.
                    IList<Duct> l = new List<Duct>();
                    int sums = 0;
                    PipeExtend<Duct> d111 = new PipeExtend<Duct>(ducts[0]);
                    PipeExtend<Duct> d222 = new PipeExtend<Duct>(ducts[1]);
                    PipeExtend<Duct> d333 = new PipeExtend<Duct>(ducts[2]);
                    PipeExtend<Duct> d333333 = new PipeExtend<Duct>(ducts[3]);
                    // The start-connector shapes of all four ducts must equal d111's before any
                    // pairing is tried; one mismatch throws.
                    if (d111.StartConnector.Connector.Shape != d222.StartConnector.Connector.Shape || d111.StartConnector.Connector.Shape != d333.StartConnector.Connector.Shape
                        || d111.StartConnector.Connector.Shape != d333333.StartConnector.Connector.Shape)
                    {
                        throw new Exception("风管形状不一致！");
                    }
                    // Each branch tests one candidate collinear pair, in this order: d111 with
                    // d222, d333 and d333333, then d222 with d333 and d333333, then d333 with
                    // d333333. The first collinear pair found fixes the pairing, and the two
                    // remaining ducts form the opposite pair.
                    if (d111.IsPipingOnLine(d222.Piping))
                    {
                        // A pair is merged only when BeConnected reports true and both ducts have
                        // the same system element id. Otherwise the pair stays as two separate
                        // ducts.
                        if (BeConnected(d111, d222) && d111.GetSystemElementId() == d222.GetSystemElementId())
                        {
                            d111.Combine(d222.Piping);
                            sums++;
                        }
                        // The opposite pair is tested whether or not the first pair merged, and it
                        // is never checked for being collinear.
                        if (BeConnected(d333, d333333) && d333.GetSystemElementId() == d333333.GetSystemElementId())
                        {
                            d333.Combine(d333333.Piping);
                            sums += 2;
                        }
                        // When neither pair merged, the four original ducts go to NewCrossFitting
                        // in their selection order.
                        if (sums == 0)
                        {
                            NewCrossFitting(ducts);
                        }
                        else if (1 == sums)
                        {
                            // After only the collinear pair merged, the merged duct must intersect
                            // the other pair for a cross to be built. If it does not, the
                            // selection is rejected as not lying in one plane.
                            if (d111.IsIntersection(d333.Piping))
                            {
                                // The merged d111 is added twice so that it fills two of the four
                                // positions, followed by d333 and d333333. For example, ducts A
                                // and B merged into A give the list A, A, C, D.
                                l.Add(d111.Piping);
                                l.Add(d111.Piping);
                                l.Add(d333.Piping);
                                l.Add(d333333.Piping);
                                NewCrossFitting(l);
                            }
                            else
                            {
                                throw new Exception("管道不再同一平面上不能创建");
                            }
                        }
                        else if (2 == sums)
                        {
                            // When only the opposite pair merged, the list mirrors the case above:
                            // d111 and d222 come first, then the merged d333 twice.
                            if (d111.IsIntersection(d333.Piping))
                            {
                                l.Add(d111.Piping);
                                l.Add(d222.Piping);
                                l.Add(d333.Piping);
                                l.Add(d333.Piping);
                                NewCrossFitting(l);
                            }
                            else
                            {
                                throw new Exception("管道不再同一平面上不能创建");
                            }
                        }
                        else if (3 == sums)
                        {
                            // When both pairs merged, no fitting is made here, and the two merged
                            // ducts are returned so that the result holds exactly two entries.
                            newSourceDucts.Add(d111);
                            newSourceDucts.Add(d333);
                        }

                    }
                    else if (d111.IsPipingOnLine(d333.Piping))
                    {
                        // This branch follows the same scheme with d111 and d333 as the collinear
                        // pair and d222 with d333333 as the opposite pair. The plane test then
                        // checks d111 against d222.
                        if (BeConnected(d111, d333) && d111.GetSystemElementId() == d333.GetSystemElementId())
                        {
                            d111.Combine(d333.Piping);
                            sums++;
                        }
                        if (BeConnected(d222, d333333) && d222.GetSystemElementId() == d333333.GetSystemElementId())
                        {
                            d222.Combine(d333333.Piping);
                            sums += 2;
                        }
                        if (sums == 0)
                        {
                            NewCrossFitting(ducts);
                        }
                        else if (1 == sums)
                        {
                            if (d111.IsIntersection(d222.Piping))
                            {
                                l.Add(d111.Piping);
                                l.Add(d111.Piping);
                                l.Add(d222.Piping);
                                l.Add(d333333.Piping);
                                NewCrossFitting(l);
                            }
                            else
                            {
                                throw new Exception("管道不再同一平面上不能创建");

                            }

                        }
                        else if (2 == sums)
                        {
                            if (d111.IsIntersection(d222.Piping))
                            {
                                l.Add(d111.Piping);
                                l.Add(d333.Piping);
                                l.Add(d222.Piping);
                                l.Add(d222.Piping);
                                NewCrossFitting(l);
                            }
                            else
                            {
                                throw new Exception("管道不再同一平面上不能创建");

                            }

                        }
                        else if (3 == sums)
                        {
                            newSourceDucts.Add(d111);
                            newSourceDucts.Add(d222);
                        }

                    }
                    else if (d111.IsPipingOnLine(d333333.Piping))
                    {
                        // Pairing d111 with d333333 leaves d222 and d333 as the opposite pair. The
                        // fitting lists below keep the same order as in the earlier branches.
                        if (BeConnected(d111, d333333) && d111.GetSystemElementId() == d333333.GetSystemElementId())
                        {
                            d111.Combine(d333333.Piping);
                            sums++;

                        }
                        if (BeConnected(d222, d333) && d222.GetSystemElementId() == d333.GetSystemElementId())
                        {
                            d222.Combine(d333.Piping);
                            sums += 2;

                        }
                        if (sums == 0)
                        {
                            NewCrossFitting(ducts);
                        }
                        else if (1 == sums)
                        {
                            if (d111.IsIntersection(d222.Piping))
                            {
                                l.Add(d111.Piping);
                                l.Add(d111.Piping);
                                l.Add(d222.Piping);
                                l.Add(d333.Piping);
                                NewCrossFitting(l);
                            }
                            else
                            {
                                throw new Exception("管道不再同一平面上不能创建");

                            }

                        }
                        else if (2 == sums)
                        {
                            if (d111.IsIntersection(d222.Piping))
                            {
                                l.Add(d111.Piping);
                                l.Add(d333333.Piping);
                                l.Add(d222.Piping);
                                l.Add(d222.Piping);
                                NewCrossFitting(l);
                            }
                            else
                            {
                                throw new Exception("管道不再同一平面上不能创建");

                            }

                        }
                        else if (3 == sums)
                        {
                            newSourceDucts.Add(d111);
                            newSourceDucts.Add(d222);
                        }
                    }
                    else if (d222.IsPipingOnLine(d333.Piping))
                    {
                        // From this branch on, d111 is not collinear with any other duct. It is
                        // therefore always part of the opposite pair, and it is the duct added
                        // twice when that pair merges.
                        if (BeConnected(d222, d333) && d222.GetSystemElementId() == d333.GetSystemElementId())
                        {
                            d222.Combine(d333.Piping);
                            sums++;

                        }
                        if (BeConnected(d111, d333333) && d111.GetSystemElementId() == d333333.GetSystemElementId())
                        {
                            d111.Combine(d333333.Piping);
                            sums += 2;

                        }
                        if (sums == 0)
                        {
                            NewCrossFitting(ducts);
                        }
                        else if (1 == sums)
                        {
                            // The plane test checks d111 against d222 here, taking one duct from
                            // each pair.
                            if (d111.IsIntersection(d222.Piping))
                            {
                                l.Add(d222.Piping);
                                l.Add(d222.Piping);
                                l.Add(d111.Piping);
                                l.Add(d333333.Piping);
                                NewCrossFitting(l);
                            }
                            else
                            {
                                throw new Exception("管道不再同一平面上不能创建");

                            }

                        }
                        else if (2 == sums)
                        {
                            if (d111.IsIntersection(d222.Piping))
                            {
                                l.Add(d222.Piping);
                                l.Add(d333.Piping);
                                l.Add(d111.Piping);
                                l.Add(d111.Piping);
                                NewCrossFitting(l);
                            }
                            else
                            {
                                throw new Exception("管道不再同一平面上不能创建");

                            }

                        }
                        else if (3 == sums)
                        {
                            newSourceDucts.Add(d111);
                            newSourceDucts.Add(d222);
                        }

                    }
                    else if (d222.IsPipingOnLine(d333333.Piping))
                    {
                        if (BeConnected(d222, d333333) && d222.GetSystemElementId() == d333333.GetSystemElementId())
                        {
                            d222.Combine(d333333.Piping);
                            sums++;

                        }
                        if (BeConnected(d111, d333) && d111.GetSystemElementId() == d333.GetSystemElementId())
                        {
                            d111.Combine(d333.Piping);
                            sums += 2;

                        }
                        if (sums == 0)
                        {
                            NewCrossFitting(ducts);
                        }
                        else if (1 == sums)
                        {
                            if (d111.IsIntersection(d222.Piping))
                            {
                                l.Add(d222.Piping);
                                l.Add(d222.Piping);
                                l.Add(d111.Piping);
                                l.Add(d333.Piping);
                                NewCrossFitting(l);
                            }
                            else
                            {
                                throw new Exception("管道不再同一平面上不能创建");

                            }

                        }
                        else if (2 == sums)
                        {
                            if (d111.IsIntersection(d222.Piping))
                            {
                                l.Add(d222.Piping);
                                l.Add(d333333.Piping);
                                l.Add(d111.Piping);
                                l.Add(d111.Piping);
                                NewCrossFitting(l);
                            }
                            else
                            {
                                throw new Exception("管道不再同一平面上不能创建");

                            }

                        }
                        else if (3 == sums)
                        {
                            newSourceDucts.Add(d111);
                            newSourceDucts.Add(d222);
                        }

                    }
                    else if (d333.IsPipingOnLine(d333333.Piping))
                    {
                        // This is the last collinear candidate. The opposite pair is d111 and
                        // d222, and the plane test checks d111 against d333.
                        if (BeConnected(d333, d333333) && d333.GetSystemElementId() == d333333.GetSystemElementId())
                        {
                            d333.Combine(d333333.Piping);
                            sums++;

                        }
                        if (BeConnected(d111, d222) && d222.GetSystemElementId() == d111.GetSystemElementId())
                        {
                            d111.Combine(d222.Piping);
                            sums += 2;

                        }
                        if (sums == 0)
                        {
                            NewCrossFitting(ducts);
                        }
                        else if (1 == sums)
                        {
                            if (d111.IsIntersection(d333.Piping))
                            {
                                l.Add(d333.Piping);
                                l.Add(d333.Piping);
                                l.Add(d111.Piping);
                                l.Add(d222.Piping);
                                NewCrossFitting(l);
                            }
                            else
                            {
                                throw new Exception("管道不再同一平面上不能创建");

                            }

                        }
                        else if (2 == sums)
                        {
                            if (d111.IsIntersection(d333.Piping))
                            {
                                l.Add(d333.Piping);
                                l.Add(d333333.Piping);
                                l.Add(d111.Piping);
                                l.Add(d111.Piping);
                                NewCrossFitting(l);
                            }
                            else
                            {
                                throw new Exception("管道不再同一平面上不能创建");

                            }

                        }
                        else if (3 == sums)
                        {
                            newSourceDucts.Add(d111);
                            newSourceDucts.Add(d333);
                        }

                    }
                    else
                    {
                        // No two ducts are collinear. The first intersecting pair, in the order
                        // d111-d222, d111-d333, d111-d333333, d222-d333, d222-d333333,
                        // d333-d333333, is returned, and the other two ducts are left out of the
                        // result.
                        if (d111.IsIntersection(d222.Piping))
                        {
                            newSourceDucts.Add(d111);
                            newSourceDucts.Add(d222);
                        }
                        else if (d111.IsIntersection(d333.Piping))
                        {
                            newSourceDucts.Add(d111);
                            newSourceDucts.Add(d333);
                        }
                        else if (d111.IsIntersection(d333333.Piping))
                        {
                            newSourceDucts.Add(d111);
                            newSourceDucts.Add(d333333);
                        }
                        else if (d222.IsIntersection(d333.Piping))
                        {
                            newSourceDucts.Add(d222);
                            newSourceDucts.Add(d333);
                        }
                        else if (d222.IsIntersection(d333333.Piping))
                        {
                            newSourceDucts.Add(d222);
                            newSourceDucts.Add(d333333);
                        }
                        else if (d333.IsIntersection(d333333.Piping))
                        {
                            newSourceDucts.Add(d333);
                            newSourceDucts.Add(d333333);
                        }
                        else
                        {
                            // If no pair intersects, d111 and d222 are returned anyway, so this
                            // branch always yields two entries.
                            newSourceDucts.Add(d111);
                            newSourceDucts.Add(d222);
                        }
                    }

                    break;
                default:
                    throw new Exception("目前不支持4个以上风管图元连接!");
            }
            // The result is empty when a fitting or merge was made in the two- or four-duct case,
            // holds two wrappers when a pair remains, or is whatever ThreePipingHandle returned.
            return newSourceDucts;
        }

        /// <summary>
        /// 处理三个风管图元
        /// </summary>
        /// <returns></returns>
        private IList<PipeExtend<Duct>> ThreePipingHandle(PipeExtend<Duct> duct1
            , PipeExtend<Duct> duct2, PipeExtend<Duct> duct3)
        {
            // Returns null after a tee fitting is created; otherwise it returns a pair of
            // wrappers, one of which may be a merged duct.
            IList<PipeExtend<Duct>> newSourceDucts = new List<PipeExtend<Duct>>();
            // The raw ducts are gathered in argument order up front, so that any tee branch can
            // pass all three to NewTeeFitting.
            IList<Duct> ducts = new List<Duct>();
            ducts.Add(duct1.Piping);
            ducts.Add(duct2.Piping);
            ducts.Add(duct3.Piping);
            // Shapes are compared along the chain duct1-duct2-duct3, which is enough to require
            // that all three match.
            if (duct1.StartConnector.Connector.Shape != duct2.StartConnector.Connector.Shape
                || duct2.StartConnector.Connector.Shape != duct3.StartConnector.Connector.Shape)
            {
                throw new Exception("风管形状不一致！");
            }
            // The first collinear pair found among duct1-duct2, duct1-duct3 and duct2-duct3
            // decides the branch, and the third duct is treated as the branch off that line.
            if (duct1.IsPipingOnLine(duct2.Piping))
            {
                // When the collinear pair is connected and in one system, it is merged. The merged
                // duct and the third duct are then returned as a pair, and no tee is built here.
                if (BeConnected(duct1, duct2) && duct1.GetSystemElementId() == duct2.GetSystemElementId())
                {
                    duct1.Combine(duct2.Piping);
                    newSourceDucts.Add(duct1);
                    newSourceDucts.Add(duct3);
                }
                else
                {
                    // Otherwise a tee is built from all three ducts, and null replaces the list;
                    // NewConnectFittings passes that null on unchanged.
                    NewTeeFitting(ducts);
                    newSourceDucts = null;
                }
            }
            else if (duct1.IsPipingOnLine(duct3.Piping))
            {
                if (BeConnected(duct1, duct3) && duct1.GetSystemElementId() == duct3.GetSystemElementId())
                {
                    duct1.Combine(duct3.Piping);
                    newSourceDucts.Add(duct1);
                    newSourceDucts.Add(duct2);
                }
                else
                {
                    NewTeeFitting(ducts);
                    newSourceDucts = null;
                }
            }
            else if (duct2.IsPipingOnLine(duct3.Piping))
            {
                if (BeConnected(duct2, duct3) && duct2.GetSystemElementId() == duct3.GetSystemElementId())
                {
                    // The merged duct2 is returned together with duct1, the duct left over.
                    duct2.Combine(duct3.Piping);
                    newSourceDucts.Add(duct1);
                    newSourceDucts.Add(duct2);
                }
                else
                {
                    NewTeeFitting(ducts);
                    newSourceDucts = null;
                }
            }
            else
            {
                // With no collinear pair, the first intersecting pair is returned and the third
                // duct is dropped. If no pair intersects, duct1 and duct2 are returned by default.
                if (duct1.IsIntersection(duct2.Piping))
                {
                    newSourceDucts.Add(duct1);
                    newSourceDucts.Add(duct2);
                }
                else if (duct1.IsIntersection(duct3.Piping))
                {
                    newSourceDucts.Add(duct1);
                    newSourceDucts.Add(duct3);
                }
                else if (duct2.IsIntersection(duct3.Piping))
                {
                    // For this pair, duct3 comes first in the returned list.
                    newSourceDucts.Add(duct3);
                    newSourceDucts.Add(duct2);
                }
                else
                {
                    newSourceDucts.Add(duct1);
                    newSourceDucts.Add(duct2);
                }
            }
            return newSourceDucts;
        }

        /// <summary>
        /// 创建弯头连接
        /// </summary>
        /// <param name="ducts"></param>
        /// <returns></returns>
        private IList<XYZ> NewElbowXyz(IList<PipeExtend<Duct>> ducts)
        {
            // Returns either no points or exactly two: a free connector origin on one duct,
            // followed by the point it projects to on the other duct.
            IList<XYZ> xyzs = new List<XYZ>();
            // Only the first two entries are read, so the list must hold at least two.
            PipeExtend<Duct> duct1 = ducts[0];
            PipeExtend<Duct> duct2 = ducts[1];
            // b marks that a matching pair of points was found. Later checks are then skipped, so
            // at most one pair is added.
            bool b = false;
            // The smaller duct's connectors are tried first against the larger duct. When the
            // diameters are equal, the else branch tries duct1's connectors first against duct2.
            if (duct1.GetDiameter() > duct2.GetDiameter())
            {
                // Only an end whose connector is not yet connected is considered.
                if (!duct2.StartConnector.Connector.IsConnected)
                {
                    // c1 keeps this end's X and Y but takes the Z of duct1's start connector. For
                    // example, an end at (10, 4, 3) with duct1's start at Z 9 gives (10, 4, 9).
                    XYZ c1 = new XYZ(duct2.StartConnector.Origin.X, duct2.StartConnector.Origin.Y, duct1.StartConnector.Origin.Z);
                    XYZ p = duct1.GetProject(duct2.StartConnector.Origin);
                    if (p != null)
                    {
                        // The projection counts only when it lands on c1 within Revit's tolerance,
                        // that is, directly above or below the end at duct1's height. A null from
                        // GetProject also skips this end.
                        if (c1.IsAlmostEqualTo(p))
                        {
                            xyzs.Add(duct2.StartConnector.Origin);
                            xyzs.Add(p);
                            b = true;
                        }
                    }

                }
                if (!duct2.EndConnector.Connector.IsConnected && !b)
                {
                    // For the end connectors, Z comes from the other duct's end connector rather
                    // than its start, which gives a different height only when that duct slopes.
                    XYZ c2 = new XYZ(duct2.EndConnector.Origin.X, duct2.EndConnector.Origin.Y, duct1.EndConnector.Origin.Z);
                    XYZ p = duct1.GetProject(duct2.EndConnector.Origin);
                    if (p != null)
                    {
                        if (c2.IsAlmostEqualTo(p))
                        {
                            xyzs.Add(duct2.EndConnector.Origin);
                            xyzs.Add(p);
                            b = true;
                        }
                    }
                }
                if (!duct1.StartConnector.Connector.IsConnected && !b)
                {
                    XYZ c3 = new XYZ(duct1.StartConnector.Origin.X, duct1.StartConnector.Origin.Y, duct2.StartConnector.Origin.Z);
                    XYZ p = duct2.GetProject(duct1.StartConnector.Origin);
                    if (p != null)
                    {
                        if (c3.IsAlmostEqualTo(p))
                        {
                            xyzs.Add(duct1.StartConnector.Origin);
                            xyzs.Add(p);
                            b = true;
                        }
                    }

                }
                // The last candidate does not set b, because no check follows it.
                if (!duct1.EndConnector.Connector.IsConnected && !b)
                {
                    XYZ c4 = new XYZ(duct1.EndConnector.Origin.X, duct1.EndConnector.Origin.Y, duct2.EndConnector.Origin.Z);
                    XYZ p = duct2.GetProject(duct1.EndConnector.Origin);
                    if (p != null)
                    {
                        if (c4.IsAlmostEqualTo(p))
                        {
                            xyzs.Add(duct1.EndConnector.Origin);
                            xyzs.Add(p);
                        }
                    }
                }

            }
            else
            {
                // This branch runs the same four checks with the roles of duct1 and duct2 swapped.
                if (!duct1.StartConnector.Connector.IsConnected)
                {
                    XYZ c1 = new XYZ(duct1.StartConnector.Origin.X, duct1.StartConnector.Origin.Y, duct2.StartConnector.Origin.Z);
                    XYZ p = duct2.GetProject(duct1.StartConnector.Origin);
                    if (p != null)
                    {
                        if (c1.IsAlmostEqualTo(p))
                        {
                            xyzs.Add(duct1.StartConnector.Origin);
                            xyzs.Add(p);
                            b = true;
                        }
                    }

                }
                if (!duct1.EndConnector.Connector.IsConnected && !b)
                {
                    XYZ c2 = new XYZ(duct1.EndConnector.Origin.X, duct1.EndConnector.Origin.Y, duct2.EndConnector.Origin.Z);
                    XYZ p = duct2.GetProject(duct1.EndConnector.Origin);
                    if (p != null)
                    {
                        if (c2.IsAlmostEqualTo(p))
                        {
                            xyzs.Add(duct1.EndConnector.Origin);
                            xyzs.Add(p);
                            b = true;
                        }
                    }
                }
                if (!duct2.StartConnector.Connector.IsConnected && !b)
                {
                    XYZ c3 = new XYZ(duct2.StartConnector.Origin.X, duct2.StartConnector.Origin.Y, duct1.StartConnector.Origin.Z);
                    XYZ p = duct1.GetProject(duct2.StartConnector.Origin);
                    if (p != null)
                    {
                        if (c3.IsAlmostEqualTo(p))
                        {
                            xyzs.Add(duct2.StartConnector.Origin);
                            xyzs.Add(p);
                            b = true;
                        }
                    }

                }
                if (!duct2.EndConnector.Connector.IsConnected && !b)
                {
                    XYZ c4 = new XYZ(duct2.EndConnector.Origin.X, duct2.EndConnector.Origin.Y, duct1.EndConnector.Origin.Z);
                    XYZ p = duct1.GetProject(duct2.EndConnector.Origin);
                    if (p != null)
                    {
                        if (c4.IsAlmostEqualTo(p))
                        {
                            xyzs.Add(duct2.EndConnector.Origin);
                            xyzs.Add(p);
                        }
                    }
                }
            }
            return xyzs;
        }
        /// <summary>
        /// 判断是否在不同直线上
        /// </summary>
        /// <param name="ducts"></param>
        /// <param name="doc"></param>
        private List<PipeExtend<Duct>> IsElbow(IList<PipeExtend<Duct>> ducts, Document doc)
        {
            // Returns two wrappers: either two new ducts joined by an elbow, or the same single
            // new duct twice when one straight duct is built.
            List<PipeExtend<Duct>> pipes = new List<PipeExtend<Duct>>();
            RotateFamilyHelp rotateFamilyHelp = new RotateFamilyHelp();
            // p1 and p2 come from calling GetDefferentPlaneInstersection on each duct against the
            // other, giving one point per duct. The new ducts are laid out from these two points.
            XYZ p1 = ducts[0].GetDefferentPlaneInstersection(ducts[1].Piping);
            XYZ p2 = ducts[1].GetDefferentPlaneInstersection(ducts[0].Piping);
            // The new ducts copy the smaller-diameter duct, and ducts[1] is used when the
            // diameters are equal. The wrapper built from it decides below whether each new duct
            // is rotated.
            Duct refDuct = ducts[0].GetDiameter() < ducts[1].GetDiameter() ? ducts[0].Piping : ducts[1].Piping;
            PipeExtend<Duct> pipeExtend = new PipeExtend<Duct>(refDuct);
            // Each duct's connector nearest its point is looked up, to test whether that end is
            // already connected.
            Connector connector1 = ducts[0].GetCloseConnector(p1, false);
            Connector connector2 = ducts[1].GetCloseConnector(p2, false);
            // When duct 0's near connector is connected and p1 lies off its curve, the new duct is
            // not drawn from p1 directly. Instead, both points are shifted along duct 0 past its
            // far connector.
            if (connector1.IsConnected &&!ducts[0].IsPointOnPipingCurve(p1))
            {
                Connector connector3 = ducts[0].GetDistanceConnector(p1);
                // d points from the near connector toward the far connector of duct 0.
                XYZ d = (connector3.Origin - connector1.Origin).Normalize();
                // The shift is the far connector's distance from p1 plus 0.3 internal units, which
                // are feet in the Revit API. For example, a distance of 5 gives 5.3, which places
                // p3 0.3 past the far connector when p1 lies on duct 0's line.
                double lenght = connector3.Origin.DistanceTo(p1) + 0.3;
                XYZ p3 = p1 + d * lenght;
                XYZ p4 = p2 + d * lenght;

                // Two ducts are drawn: p3-p4, parallel to the line from p1 to p2, and p2-p4,
                // running along the shift direction from duct 1's point.
                Duct duct1 = RevitToolsHelp.NewDuct(refDuct, p3, p4);
                Duct duct2 = RevitToolsHelp.NewDuct(refDuct, p2, p4);

                // Regenerate runs before MovePiping and the rotation checks, so the new ducts'
                // geometry is current when those read it.
                doc.Regenerate();
                rotateFamilyHelp.MovePiping(duct1);

                rotateFamilyHelp.MovePiping(duct2);
                // Each new duct is turned by Rotate90 only when BeRotateDuct on the reference
                // wrapper reports true for it.
                if (pipeExtend.BeRotateDuct(duct1))
                {
                    new PipeExtend<Duct>(duct1).Rotate90();
                }
                if (pipeExtend.BeRotateDuct(duct2))
                {
                    new PipeExtend<Duct>(duct2).Rotate90();
                }
                IList<Duct> duct = new List<Duct>();
                duct.Add(duct1);
                duct.Add(duct2);
                // The elbow is built between the two new ducts, and the wrappers are returned with
                // the p3-p4 duct first.
                NewElbowFitting(duct);
                pipes.Add(new PipeExtend<Duct>(duct1));
                pipes.Add(new PipeExtend<Duct>(duct2));

            }
            else if (connector2.IsConnected && !ducts[1].IsPointOnPipingCurve(p2))
            {

                // This is the mirror case for duct 1. The shift follows duct 1's direction from
                // its near to its far connector, and the second new duct runs from p1 to p3
                // instead.
                Connector connector3 = ducts[1].GetDistanceConnector(p2);
                XYZ d = (connector3.Origin - connector2.Origin).Normalize();
                double lenght = connector3.Origin.DistanceTo(p2) + 0.3;
                XYZ p3 = p1 + d * lenght;
                XYZ p4 = p2 + d * lenght;

                Duct duct1 = RevitToolsHelp.NewDuct(refDuct, p3, p4);
                Duct duct2 = RevitToolsHelp.NewDuct(refDuct, p1, p3);

                doc.Regenerate();
                rotateFamilyHelp.MovePiping(duct1);

                rotateFamilyHelp.MovePiping(duct2);
                if (pipeExtend.BeRotateDuct(duct1))
                {
                    new PipeExtend<Duct>(duct1).Rotate90();
                }
                if (pipeExtend.BeRotateDuct(duct2))
                {
                    new PipeExtend<Duct>(duct2).Rotate90();
                }
                IList<Duct> duct = new List<Duct>();
                duct.Add(duct1);
                duct.Add(duct2);
                NewElbowFitting(duct);
                // Here the p1-p3 duct is returned first, ahead of the p3-p4 duct.
                pipes.Add(new PipeExtend<Duct>(duct2));
                pipes.Add(new PipeExtend<Duct>(duct1));
            }
            else
            {
                // With neither end blocked, one duct joins p1 and p2 directly. In this branch
                // MovePiping runs before Regenerate.
                Duct duct = RevitToolsHelp.NewDuct(refDuct, p1, p2);
                rotateFamilyHelp.MovePiping(duct);
                doc.Regenerate();
                PipeExtend<Duct> newPipeExtend = new PipeExtend<Duct>(duct);
                if (pipeExtend.BeRotateDuct(newPipeExtend.Piping))
                {
                    newPipeExtend.Rotate90();
                }
                // The same wrapper is added twice, so the list has two entries as in the other
                // branches.
                pipes.Add(newPipeExtend);
                pipes.Add(newPipeExtend);
                return pipes;
            }

            return pipes;
        }
        /// <summary>
        /// 获取相连点Z值达到一致
        /// </summary>
        /// <param name="ducts"></param>
        /// <returns></returns>
        private Duct GetDeifferentDuct(IList<Duct> ducts)
        {
            // Returns null unless exactly two ducts are given, their intersection point exists,
            // and that point lies on one of their curves.
            Duct duct = null;
            // Both wrappers are built before the count check, so the list must hold at least two
            // ducts.
            PipeExtend<Duct> pipeExtend1 = new PipeExtend<Duct>(ducts[0]);
            PipeExtend<Duct> pipeExtend2 = new PipeExtend<Duct>(ducts[1]);
            if (ducts.Count == 2)
            {

                XYZ xyz = pipeExtend1.IntersectionPoint(pipeExtend2.Piping);
                if (xyz != null)
                {
                    // When the point lies on both curves, ducts[0] wins because it is tested
                    // first.
                    if (pipeExtend1.IsPointOnPipingCurve(xyz))
                    {
                        duct = pipeExtend1.Piping;
                    }
                    else if (pipeExtend2.IsPointOnPipingCurve(xyz))
                    {
                        duct = pipeExtend2.Piping;
                    }
                }

            }

            return duct;
        }
        /// <summary>
        /// 平移风机盘管
        /// </summary>
        /// <param name="equipment"></param>
        private XYZ GetFcuTransXYZ(FamilyInstance equipment)
        {
            // Location must be a LocationPoint. For any other location the as-cast gives null, and
            // reading Point then throws. The point is returned without any offset.
            XYZ xyz = (equipment.Location as LocationPoint).Point;
            return xyz;
        }

    }
}
