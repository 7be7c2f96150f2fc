/*
 * Lifts part of one Revit pipe by a vertical offset and reroutes it through new sloped and raised
 * pipes joined by elbows. PipeRoundBeam first checks the input and works out how far each sloped
 * leg runs horizontally from offSet and angle. It then branches on which of the two picked points
 * project onto the pipe, splits the pipe at those points, deletes the piece being bypassed and
 * builds the replacement route. When copyElem is not empty, a centred gap is also cut in the
 * raised run, the given elements are moved so the first one sits at the gap's midpoint, and they
 * are handed to NewDuctAccessory with the two open pipe ends. All model edits happen inside one
 * SubTransaction, which is committed on success and rolled back in the finally block otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using Autodesk.Revit.DB.Plumbing;
using System.Runtime.CompilerServices;

namespace WELROREN.HVAC
{
    public partial class PipeConnectHelp
    {
        /// <summary>
        /// 管道的引出线（圆管）
        /// </summary>
        /// <param name="pipes">管道</param>
        /// <param name="xyzs">引出端点，第一个点优先</param>
        /// <param name="offSet">Z方向的偏移量</param>
        /// <param name="angle">角度</param>
        /// <param name="copyElem">复制的构件 要再一条管道上选点</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool PipeRoundBeam(IList<Pipe> pipes, IList<XYZ> xyzs, double offSet, double angle, ICollection<ElementId> copyElem)
        {
            bool result = false;
            // Declared outside the try so the finally block can see it; it stays null until after
            // the geometry checks, so a return before it is created leaves nothing to roll back.
            SubTransaction Tran = null;
            try
            {
                // Both lists need at least two entries, and only the first two of each are read.
                if (pipes.Count < 2 || xyzs.Count < 2)
                {
                    throw new ArgumentNullException("数据输入有误");
                }
                // Both pipe entries must be the same element, because the method works on a single
                // pipe picked twice. Beyond this check, pipes[1] is never used.
                if (pipes[0].Id != pipes[1].Id)
                {
                    throw new ArgumentNullException("数据输入有误");
                }
                // A zero offset returns true at once, without opening a sub-transaction or
                // changing the model.
                if (0 == offSet)
                {
                    return true;
                }
                // Math.Tan takes the angle in radians. Any tangent below 0.0001, including every
                // negative tangent, is forced to 0.
                double m = Math.Tan(angle);
                if (m < 0.0001)
                {
                    m = 0;
                }
                double xd = 0;
                // xd is the horizontal distance each sloped leg covers: offSet 2 at 45° gives m 1
                // and xd 2. When m is 0, xd stays 0 and the legs are vertical.
                if (0 != m)
                {
                    xd = Math.Abs(offSet / m);
                }
                if (Math.Abs(xd) < 0.0001)
                {
                    xd = 0;
                }
                // Room for two sloped legs must fit between the picked points: with points 5
                // apart, xd 2 passes (4 < 5) but xd 3 returns false with the model untouched. The
                // same 2·xd test applies to the one-point branches, which build only one sloped
                // leg.
                if (xd * 2 >= xyzs[0].DistanceTo(xyzs[1]))
                {
                    return false;
                }
                Document doc = pipes[0].Document;
                PipeExtend<Pipe> ojbs = new PipeExtend<Pipe>(pipes[0]);
                // A SubTransaction can only start inside a Transaction that is already open on
                // doc, so the caller must have started one.
                Tran = new SubTransaction(doc);
                Tran.Start();
                // Each point is projected onto the pipe before testing. If neither projection lies
                // on the pipe, the exception is thrown after Start, so the finally block rolls the
                // sub-transaction back.
                if (!ojbs.IsPointOnPipingCurve(ojbs.GetProject(xyzs[0], true)) && !ojbs.IsPointOnPipingCurve(ojbs.GetProject(xyzs[1], true)))
                {
                    throw new Exception("所选点不在指定的管道上，重新选择");
                }
                // Only the second point lies on the pipe: the route rises from that point and runs
                // toward the pipe end nearer the first, off-pipe point.
                if (!ojbs.IsPointOnPipingCurve(ojbs.GetProject(xyzs[0], true)) && ojbs.IsPointOnPipingCurve(ojbs.GetProject(xyzs[1], true)))
                {
                    XYZ StartPoint = ojbs.StartConnector.Origin;
                    XYZ EndPoint = ojbs.EndConnector.Origin;
                    PipeType sourcePipeType = ojbs.Piping.PipeType;
                    XYZ PipePoint10 = ojbs.GetGlobalOnCenterLinePoint(xyzs[1]);
                    XYZ PipePoint20 = null;
                    // Chooses the connector nearer xyzs[0]. If xyzs[0] is farther from the end
                    // connector, the start connector is used; a tie picks the end connector.
                    if (xyzs[0].DistanceTo(EndPoint) > xyzs[0].DistanceTo(StartPoint))
                    {
                        PipePoint20 = StartPoint;
                    }
                    else
                    {
                        PipePoint20 = EndPoint;
                    }
                    // Unit vector along the pipe from the split point toward the chosen end. It
                    // sets which way the sloped leg leans and is used later to sort the split
                    // pieces.
                    XYZ direction = (PipePoint20 - PipePoint10).Normalize();
                    XYZ pointMid1 = new XYZ();
                    XYZ pointMid2 = new XYZ();
                    // The first raised point is shifted by xd along the direction; both are
                    // raised by offSet in Z, so the raised run ends above the pipe end.
                    pointMid1 = PipePoint10 + direction * xd + offSet * XYZ.BasisZ;
                    pointMid2 = PipePoint20 + offSet * XYZ.BasisZ;
                    // Splits the original pipe at the rise point. Regenerate makes the two pieces'
                    // geometry readable before they serve as type templates and before their
                    // midpoints are measured.
                    IList<Pipe> vs9 = ojbs.Separate(PipePoint10);
                    doc.Regenerate();
                    // The sloped leg is modelled on vs9[0] and the raised run on vs9[1].
                    // CopyPipeParameter then copies each template's parameters onto its new pipe.
                    Pipe pipeFirst = RevitToolsHelp.NewPipe(vs9[0], PipePoint10, pointMid1);
                    Pipe pipe2 = RevitToolsHelp.NewPipe(vs9[1], pointMid1, pointMid2);
                    CopyPipeParameter(vs9[0], pipeFirst, doc);
                    CopyPipeParameter(vs9[1], pipe2, doc);
                    PipeConnectHelp PipeConnectMethod = new WELROREN.HVAC.PipeConnectHelp();
                    Pipe Pipe1 = null;
                    Pipe Pipe2 = null;
                    // This decides which split piece is kept. It projects each piece's midpoint,
                    // taken relative to the ramp's start, onto the ramp direction. A negative
                    // product means vs9[0] lies on the other side from the raised run, so vs9[0]
                    // is kept and vs9[1] is deleted. A product of zero takes the else branch.
                    double FirstPoint = (GetPipeMidPoint(vs9[0]) - (pipeFirst.Location as LocationCurve).Curve.GetEndPoint(0)).DotProduct(direction);
                    double ThirdPoint = (GetPipeMidPoint(pipe2) - (pipeFirst.Location as LocationCurve).Curve.GetEndPoint(0)).DotProduct(direction);
                    if ((FirstPoint * ThirdPoint) < 0)
                    {
                        Pipe1 = vs9[0];
                        Pipe2 = vs9[1];
                    }
                    else
                    {
                        Pipe1 = vs9[1];
                        Pipe2 = vs9[0];
                    }
                    // Elbows join the kept piece to the sloped leg and the sloped leg to the
                    // raised run. This happens before the piece under the run is deleted.
                    PipeConnectMethod.NewElbowFitting(new List<Pipe>() { Pipe1, pipeFirst }, true);
                    PipeConnectMethod.NewElbowFitting(new List<Pipe>() { pipeFirst, pipe2 }, true);
                    // Removes the piece of the original pipe that the raised route now replaces.
                    doc.Delete(Pipe2.Id);
                    // The raised run pipe2 is the pipe that gets the accessory gap below.
                    PipeExtend<Pipe> SereatePipeMethod = new PipeExtend<Pipe>(pipe2);
                    // The gap cutting and element placement below run only when elements were
                    // supplied.
                    if (copyElem.Count > 0)
                    {
                        XYZ PipePointA = SereatePipeMethod.GetLocationCurve().GetEndPoint(0);
                        XYZ PipePointB = SereatePipeMethod.GetLocationCurve().GetEndPoint(1);
                        XYZ InterisectionPoint = Mid_Line(PipePointA, PipePointB);
                        XYZ PointM = Mid_Line(PipePointA, InterisectionPoint);
                        XYZ PointN = Mid_Line(PipePointB, InterisectionPoint);
                        // Splitting at M gives an outer piece A–M, whose midpoint lies 3L/8 from
                        // I, and an inner piece M–B, whose midpoint lies L/8 from I. The L/4
                        // threshold therefore tells them apart, whatever order Separate returns
                        // them in.
                        var PipeCutMethod = SereatePipeMethod.Separate(PointM);
                        doc.Regenerate();
                        PipeExtend<Pipe> Pipe_1 = null;
                        PipeExtend<Pipe> Pipe_2 = null;
                        Pipe Pipe_3 = null;
                        // Piece 0 is the outer A-side piece, so it is kept as Pipe_1 and piece 1
                        // is split again at N.
                        if (GetPipeMidPoint(PipeCutMethod.ElementAt(0)).DistanceTo(InterisectionPoint) > ((PipePointA).DistanceTo(PipePointB) / 4))
                        {
                            Pipe_1 = new PipeExtend<Pipe>(PipeCutMethod.ElementAt(0));
                            PipeExtend<Pipe> PipeN = new PipeExtend<Pipe>(PipeCutMethod.ElementAt(1));
                            var PipeCutMethod2 = PipeN.Separate(PointN);
                            doc.Regenerate();
                            // The second split gives N–B, with its midpoint 3L/8 from I (kept as
                            // Pipe_2), and M–N, with its midpoint on I (Pipe_3, to be deleted).
                            if (GetPipeMidPoint(PipeCutMethod2.ElementAt(0)).DistanceTo(InterisectionPoint) > ((PipePointA).DistanceTo(PipePointB) / 4))
                            {
                                Pipe_2 = new PipeExtend<Pipe>(PipeCutMethod2.ElementAt(0));
                                Pipe_3 = PipeCutMethod2.ElementAt(1);
                            }
                            else
                            {
                                Pipe_2 = new PipeExtend<Pipe>(PipeCutMethod2.ElementAt(1));
                                Pipe_3 = PipeCutMethod2.ElementAt(0);
                            }
                        }
                        else if (GetPipeMidPoint(PipeCutMethod.ElementAt(0)).DistanceTo(InterisectionPoint) < ((PipePointA).DistanceTo(PipePointB) / 4))
                        {
                            Pipe_1 = new PipeExtend<Pipe>(PipeCutMethod.ElementAt(1));
                            PipeExtend<Pipe> PipeN = new PipeExtend<Pipe>(PipeCutMethod.ElementAt(0));
                            var PipeCutMethod2 = PipeN.Separate(PointN);
                            doc.Regenerate();
                            if (GetPipeMidPoint(PipeCutMethod2.ElementAt(0)).DistanceTo(InterisectionPoint) < ((PipePointA).DistanceTo(PipePointB) / 4))
                            {
                                Pipe_2 = new PipeExtend<Pipe>(PipeCutMethod2.ElementAt(1));
                                Pipe_3 = PipeCutMethod2.ElementAt(0);
                            }
                            else
                            {
                                Pipe_2 = new PipeExtend<Pipe>(PipeCutMethod2.ElementAt(0));
                                Pipe_3 = PipeCutMethod2.ElementAt(1);
                            }
                        }
                        List<PipeExtend<Pipe>> elbowJoint = new List<PipeExtend<Pipe>>();
                        elbowJoint.Add(Pipe_1);
                        elbowJoint.Add(Pipe_2);
                        // Deleting the middle piece leaves a gap of half the run, centred on I:
                        // from 2 to 6 for a run of length 8.
                        doc.Delete(Pipe_3.Id);
                        doc.Regenerate();
                        XYZ Xyz_Delete = new XYZ(-100, -100, -100);
                        ElementTransformUtils.MoveElements(doc, copyElem, Xyz_Delete);
                        doc.Regenerate();
                        ElementTransformUtils.MoveElements(doc, copyElem, new XYZ(0, 0, offSet));
                        doc.Regenerate();
                        XYZ coprPoint = null;
                        // Both branches compute the same vector from the first element's
                        // LocationPoint alone; that element must have a point location.
                        if (copyElem.Count == 1)
                        {
                            coprPoint = new XYZ(InterisectionPoint.X - ((doc.GetElement(copyElem.ElementAt(0)).Location as LocationPoint).Point.X), InterisectionPoint.Y - ((doc.GetElement(copyElem.ElementAt(0)).Location as LocationPoint).Point.Y), InterisectionPoint.Z - ((doc.GetElement(copyElem.ElementAt(0)).Location as LocationPoint).Point.Z));
                        }
                        else
                        {
                            coprPoint = new XYZ(InterisectionPoint.X - ((doc.GetElement(copyElem.ElementAt(0)).Location as LocationPoint).Point.X), InterisectionPoint.Y - ((doc.GetElement(copyElem.ElementAt(0)).Location as LocationPoint).Point.Y), InterisectionPoint.Z - ((doc.GetElement(copyElem.ElementAt(0)).Location as LocationPoint).Point.Z));
                        }
                        doc.Regenerate();
                        ElementTransformUtils.MoveElements(doc, copyElem, coprPoint);
                        // Passes the two outer pieces, the gap midpoint and the moved elements on
                        // to NewDuctAccessory.
                        PipeConnectMethod.NewDuctAccessory(elbowJoint, InterisectionPoint, copyElem, doc);
                    }
                    // Committing before the return lets the finally block see Committed and skip
                    // the rollback.
                    Tran.Commit();
                    doc.Regenerate();
                    result = true;
                    return result;
                }
                // Only the first point lies on the pipe: the same steps as above with the roles of
                // the points swapped, so the route rises at xyzs[0] and runs toward the end nearer
                // xyzs[1].
                if (ojbs.IsPointOnPipingCurve(ojbs.GetProject(xyzs[0], true)) && !ojbs.IsPointOnPipingCurve(ojbs.GetProject(xyzs[1], true)))
                {
                    XYZ StartPoint = ojbs.StartConnector.Origin;
                    XYZ EndPoint = ojbs.EndConnector.Origin;
                    PipeType sourcePipeType = ojbs.Piping.PipeType;
                    XYZ PipePoint1 = ojbs.GetGlobalOnCenterLinePoint(xyzs[0]);
                    XYZ PipePoint2 = null;
                    // Chooses the connector nearer xyzs[1], with a tie again picking the end
                    // connector.
                    if (xyzs[1].DistanceTo(EndPoint) > xyzs[1].DistanceTo(StartPoint))
                    {
                        PipePoint2 = StartPoint;
                    }
                    else
                    {
                        PipePoint2 = EndPoint;
                    }
                    XYZ direction = (PipePoint2 - PipePoint1).Normalize();
                    XYZ pointMid1 = new XYZ();
                    XYZ pointMid2 = new XYZ();
                    // The sloped leg leaves the pipe xd along direction and offSet up; the raised
                    // run ends directly above the chosen pipe end.
                    pointMid1 = PipePoint1 + direction * xd + offSet * XYZ.BasisZ;
                    pointMid2 = PipePoint2 + offSet * XYZ.BasisZ;
                    IList<Pipe> vs9 = ojbs.Separate(PipePoint1);
                    doc.Regenerate();
                    Pipe pipeFirst = RevitToolsHelp.NewPipe(vs9[0], PipePoint1, pointMid1);
                    Pipe pipe2 = RevitToolsHelp.NewPipe(vs9[1], pointMid1, pointMid2);
                    CopyPipeParameter(vs9[0], pipeFirst, doc);
                    CopyPipeParameter(vs9[1], pipe2, doc);
                    PipeConnectHelp PipeConnectMethod = new WELROREN.HVAC.PipeConnectHelp();
                    Pipe Pipe1 = null;
                    Pipe Pipe2 = null;
                    // Same test as in the branch above: a negative product keeps vs9[0] and
                    // deletes vs9[1], while zero or positive does the reverse.
                    double FirstPoint = (GetPipeMidPoint(vs9[0]) - (pipeFirst.Location as LocationCurve).Curve.GetEndPoint(0)).DotProduct(direction);
                    double ThirdPoint = (GetPipeMidPoint(pipe2) - (pipeFirst.Location as LocationCurve).Curve.GetEndPoint(0)).DotProduct(direction);

                    if((FirstPoint * ThirdPoint) < 0)
                    {
                        Pipe1 = vs9[0];
                        Pipe2 = vs9[1];
                    }
                    else
                    {
                        Pipe1 = vs9[1];
                        Pipe2 = vs9[0];
                    }
                    // Elbows are made before the bypassed piece is deleted on the next step.
                    PipeConnectMethod.NewElbowFitting(new List<Pipe>() { Pipe1, pipeFirst }, true);
                    PipeConnectMethod.NewElbowFitting(new List<Pipe>() { pipeFirst, pipe2 }, true);
                    doc.Delete(Pipe2.Id);
                    PipeExtend<Pipe> SereatePipeMethod = new PipeExtend<Pipe>(pipe2);
                    if (copyElem.Count > 0)
                    {
                        // Same gap cutting as above, applied to this branch's raised run pipe2.
                        XYZ PipePointA = SereatePipeMethod.GetLocationCurve().GetEndPoint(0);
                        XYZ PipePointB = SereatePipeMethod.GetLocationCurve().GetEndPoint(1);
                        XYZ InterisectionPoint = Mid_Line(PipePointA, PipePointB);
                        XYZ PointM = Mid_Line(PipePointA, InterisectionPoint);
                        XYZ PointN = Mid_Line(PipePointB, InterisectionPoint);
                        var PipeCutMethod = SereatePipeMethod.Separate(PointM);
                        doc.Regenerate();
                        PipeExtend<Pipe> Pipe_1 = null;
                        PipeExtend<Pipe> Pipe_2 = null;
                        Pipe Pipe_3 = null;
                        if (GetPipeMidPoint(PipeCutMethod.ElementAt(0)).DistanceTo(InterisectionPoint) > ((PipePointA).DistanceTo(PipePointB) / 4))
                        {
                            Pipe_1 = new PipeExtend<Pipe>(PipeCutMethod.ElementAt(0));
                            PipeExtend<Pipe> PipeN = new PipeExtend<Pipe>(PipeCutMethod.ElementAt(1));
                            var PipeCutMethod2 = PipeN.Separate(PointN);
                            doc.Regenerate();
                            if (GetPipeMidPoint(PipeCutMethod2.ElementAt(0)).DistanceTo(InterisectionPoint) > ((PipePointA).DistanceTo(PipePointB) / 4))
                            {
                                Pipe_2 = new PipeExtend<Pipe>(PipeCutMethod2.ElementAt(0));
                                Pipe_3 = PipeCutMethod2.ElementAt(1);
                            }
                            else
                            {
                                Pipe_2 = new PipeExtend<Pipe>(PipeCutMethod2.ElementAt(1));
                                Pipe_3 = PipeCutMethod2.ElementAt(0);
                            }
                        }
                        else if (GetPipeMidPoint(PipeCutMethod.ElementAt(0)).DistanceTo(InterisectionPoint) < ((PipePointA).DistanceTo(PipePointB) / 4))
                        {
                            Pipe_1 = new PipeExtend<Pipe>(PipeCutMethod.ElementAt(1));
                            PipeExtend<Pipe> PipeN = new PipeExtend<Pipe>(PipeCutMethod.ElementAt(0));
                            var PipeCutMethod2 = PipeN.Separate(PointN);
                            doc.Regenerate();
                            if (GetPipeMidPoint(PipeCutMethod2.ElementAt(0)).DistanceTo(InterisectionPoint) < ((PipePointA).DistanceTo(PipePointB) / 4))
                            {
                                Pipe_2 = new PipeExtend<Pipe>(PipeCutMethod2.ElementAt(1));
                                Pipe_3 = PipeCutMethod2.ElementAt(0);
                            }
                            else
                            {
                                Pipe_2 = new PipeExtend<Pipe>(PipeCutMethod2.ElementAt(0));
                                Pipe_3 = PipeCutMethod2.ElementAt(1);
                            }
                        }
                        List<PipeExtend<Pipe>> elbowJoint = new List<PipeExtend<Pipe>>();
                        elbowJoint.Add(Pipe_1);
                        elbowJoint.Add(Pipe_2);
                        // Removes the middle half of the run, leaving Pipe_1 and Pipe_2 as the
                        // open ends for the accessory.
                        doc.Delete(Pipe_3.Id);
                        doc.Regenerate();
                        XYZ Xyz_Delete = new XYZ(-100, -100, -100);
                        ElementTransformUtils.MoveElements(doc, copyElem, Xyz_Delete);
                        doc.Regenerate();
                        ElementTransformUtils.MoveElements(doc, copyElem, new XYZ(0, 0, offSet));
                        doc.Regenerate();
                        XYZ coprPoint = null;
                        if (copyElem.Count == 1)
                        {
                            coprPoint = new XYZ(InterisectionPoint.X - ((doc.GetElement(copyElem.ElementAt(0)).Location as LocationPoint).Point.X), InterisectionPoint.Y - ((doc.GetElement(copyElem.ElementAt(0)).Location as LocationPoint).Point.Y), InterisectionPoint.Z - ((doc.GetElement(copyElem.ElementAt(0)).Location as LocationPoint).Point.Z));
                        }
                        else
                        {
                            coprPoint = new XYZ(InterisectionPoint.X - ((doc.GetElement(copyElem.ElementAt(0)).Location as LocationPoint).Point.X), InterisectionPoint.Y - ((doc.GetElement(copyElem.ElementAt(0)).Location as LocationPoint).Point.Y), InterisectionPoint.Z - ((doc.GetElement(copyElem.ElementAt(0)).Location as LocationPoint).Point.Z));
                        }
                        doc.Regenerate();
                        ElementTransformUtils.MoveElements(doc, copyElem, coprPoint);
                        PipeConnectMethod.NewDuctAccessory(elbowJoint, InterisectionPoint, copyElem, doc);
                    }
                    // Commit before returning so the finally block does not roll back.
                    Tran.Commit();
                    doc.Regenerate();
                    result = true;
                    return result;
                }
                // Reached only when both projected points lie on the pipe, since the other cases
                // have either thrown or returned.
                XYZ StartPoint1 = ojbs.StartConnector.Origin;
                XYZ EndPoint1 = ojbs.EndConnector.Origin;
                PipeType sourcePipeType1 = ojbs.Piping.PipeType;
                XYZ PipePoint10well = ojbs.GetGlobalOnCenterLinePoint(xyzs[0]);
                XYZ PipePoint21 = ojbs.GetGlobalOnCenterLinePoint(xyzs[1]);
                // Direction from the first picked point toward the second along the pipe's centre
                // line.
                XYZ direction1 = (PipePoint21 - PipePoint10well).Normalize();
                XYZ pointMid11 = new XYZ();
                XYZ pointMid21 = new XYZ();
                // The up-leg ends xd past the first point and the down-leg starts xd before the
                // second. With points 10 apart and xd 3, the raised run spans 3 to 7, a length of
                // 4; the 2·xd check keeps this length positive.
                pointMid11 = PipePoint10well + direction1 * xd + offSet * XYZ.BasisZ;
                pointMid21 = PipePoint21 - direction1 * xd + offSet * XYZ.BasisZ;
                // First split, at the first point; the second split depends on which piece now
                // holds the second point.
                IList<Pipe> pip1 = ojbs.Separate(PipePoint10well);
                doc.Regenerate();
                PipeExtend<Pipe> pipe1 = null;
                PipeExtend<Pipe> pipeSource = null;
                PipeExtend<Pipe> pipe3 = null;
                // After Separate, ojbs still wraps one piece. If that piece contains the second
                // point it is split there; otherwise pip1[1] is split. The piece not split again
                // becomes pipeSource.
                if (ojbs.IsPointOnPipingCurve(PipePoint21))
                {
                    pipeSource = new PipeExtend<Pipe>(pip1[1]);
                    IList<Pipe> twoPipe = ojbs.Separate(PipePoint21);
                    doc.Regenerate();
                    // StartPoint1 and EndPoint1 were captured before any split. If the split pipe
                    // still touches one of the original ends, twoPipe[0] is kept and twoPipe[1]
                    // deleted; otherwise the roles swap.
                    if (ojbs.StartConnector.Origin.IsAlmostEqualTo(StartPoint1) || ojbs.StartConnector.Origin.IsAlmostEqualTo(EndPoint1) || ojbs.EndConnector.Origin.IsAlmostEqualTo(StartPoint1) || ojbs.EndConnector.Origin.IsAlmostEqualTo(EndPoint1))
                    {
                        pipe1 = new PipeExtend<Pipe>(twoPipe[0]);
                        pipe3 = new PipeExtend<Pipe>(twoPipe[1]);
                    }
                    else
                    {
                        pipe1 = new PipeExtend<Pipe>(twoPipe[1]);
                        pipe3 = new PipeExtend<Pipe>(twoPipe[0]);
                    }
                }
                else
                {
                    PipeExtend<Pipe> pipeMethod2 = new PipeExtend<Pipe>(pip1[1]);
                    pipeSource = new PipeExtend<Pipe>(pip1[0]);
                    IList<Pipe> twoPipe = pipeMethod2.Separate(PipePoint21);
                    doc.Regenerate();
                    // Same end test, made on pipeMethod2, the piece that was just split.
                    if (pipeMethod2.StartConnector.Origin.IsAlmostEqualTo(StartPoint1) || pipeMethod2.StartConnector.Origin.IsAlmostEqualTo(EndPoint1) || pipeMethod2.EndConnector.Origin.IsAlmostEqualTo(StartPoint1) || pipeMethod2.EndConnector.Origin.IsAlmostEqualTo(EndPoint1))
                    {
                        pipe1 = new PipeExtend<Pipe>(twoPipe[0]);
                        pipe3 = new PipeExtend<Pipe>(twoPipe[1]);
                    }
                    else
                    {
                        pipe1 = new PipeExtend<Pipe>(twoPipe[1]);
                        pipe3 = new PipeExtend<Pipe>(twoPipe[0]);
                    }
                }
                // Deleting pipe3 removes the stretch being bypassed. Regenerate settles the model
                // before the new pipes are created.
                doc.Delete(pipe3.Piping.Id);
                doc.Regenerate();
                // All three new pipes (up-leg, raised run, down-leg) use pipeSource as their type
                // template and parameter source.
                Pipe pipeFirst1 = RevitToolsHelp.NewPipe(pipeSource.Piping, PipePoint10well, pointMid11);
                Pipe pipe21 = RevitToolsHelp.NewPipe(pipeSource.Piping, pointMid11, pointMid21);
                Pipe pipe31 = RevitToolsHelp.NewPipe(pipeSource.Piping, pointMid21, PipePoint21);
                CopyPipeParameter(pipeSource.Piping, pipeFirst1, doc);
                CopyPipeParameter(pipeSource.Piping, pipe21, doc);
                CopyPipeParameter(pipeSource.Piping, pipe31, doc);
                PipeConnectHelp pipeConnectMethod1 = new WELROREN.HVAC.PipeConnectHelp();
                // The four elbows chain the route in order: pipeSource, up-leg, raised run,
                // down-leg, pipe1.
                pipeConnectMethod1.NewElbowFitting(new List<Pipe>() { pipeSource.Piping, pipeFirst1 }, true);
                pipeConnectMethod1.NewElbowFitting(new List<Pipe>() { pipeFirst1, pipe21 }, true);
                pipeConnectMethod1.NewElbowFitting(new List<Pipe>() { pipe21, pipe31 }, true);
                pipeConnectMethod1.NewElbowFitting(new List<Pipe>() { pipe31, pipe1.Piping }, true);
                // The gap for the accessory is cut in the raised run pipe21.
                PipeExtend<Pipe> SereatePipeMethod1 = new PipeExtend<Pipe>(pipe21);
                if (copyElem.Count > 0)
                {
                    XYZ PipePointA = SereatePipeMethod1.GetLocationCurve().GetEndPoint(0);
                    XYZ PipePointB = SereatePipeMethod1.GetLocationCurve().GetEndPoint(1);
                    XYZ InterisectionPoint = Mid_Line(PipePointA, PipePointB);
                    XYZ PointM = Mid_Line(PipePointA, InterisectionPoint);
                    XYZ PointN = Mid_Line(PipePointB, InterisectionPoint);
                    var PipeCutMethod = SereatePipeMethod1.Separate(PointM);
                    doc.Regenerate();
                    PipeExtend<Pipe> Pipe_1 = null;
                    PipeExtend<Pipe> Pipe_2 = null;
                    Pipe Pipe_3 = null;
                    if (GetPipeMidPoint(PipeCutMethod.ElementAt(0)).DistanceTo(InterisectionPoint) > ((PipePointA).DistanceTo(PipePointB) / 4))
                    {
                        Pipe_1 = new PipeExtend<Pipe>(PipeCutMethod.ElementAt(0));
                        PipeExtend<Pipe> PipeN = new PipeExtend<Pipe>(PipeCutMethod.ElementAt(1));
                        var PipeCutMethod2 = PipeN.Separate(PointN);
                        doc.Regenerate();
                        if (GetPipeMidPoint(PipeCutMethod2.ElementAt(0)).DistanceTo(InterisectionPoint) > ((PipePointA).DistanceTo(PipePointB) / 4))
                        {
                            Pipe_2 = new PipeExtend<Pipe>(PipeCutMethod2.ElementAt(0));
                            Pipe_3 = PipeCutMethod2.ElementAt(1);
                        }
                        else
                        {
                            Pipe_2 = new PipeExtend<Pipe>(PipeCutMethod2.ElementAt(1));
                            Pipe_3 = PipeCutMethod2.ElementAt(0);
                        }
                    }
                    else if (GetPipeMidPoint(PipeCutMethod.ElementAt(0)).DistanceTo(InterisectionPoint) < ((PipePointA).DistanceTo(PipePointB) / 4))
                    {
                        Pipe_1 = new PipeExtend<Pipe>(PipeCutMethod.ElementAt(1));
                        PipeExtend<Pipe> PipeN = new PipeExtend<Pipe>(PipeCutMethod.ElementAt(0));
                        var PipeCutMethod2 = PipeN.Separate(PointN);
                        doc.Regenerate();
                        if (GetPipeMidPoint(PipeCutMethod2.ElementAt(0)).DistanceTo(InterisectionPoint) < ((PipePointA).DistanceTo(PipePointB) / 4))
                        {
                            Pipe_2 = new PipeExtend<Pipe>(PipeCutMethod2.ElementAt(1));
                            Pipe_3 = PipeCutMethod2.ElementAt(0);
                        }
                        else
                        {
                            Pipe_2 = new PipeExtend<Pipe>(PipeCutMethod2.ElementAt(0));
                            Pipe_3 = PipeCutMethod2.ElementAt(1);
                        }
                    }
                    List<PipeExtend<Pipe>> elbowJoint = new List<PipeExtend<Pipe>>();
                    elbowJoint.Add(Pipe_1);
                    elbowJoint.Add(Pipe_2);
                    // Deletes the middle piece between M and N.
                    doc.Delete(Pipe_3.Id);
                    doc.Regenerate();
                    XYZ Xyz_Delete = new XYZ(-100, -100, -100);
                    ElementTransformUtils.MoveElements(doc, copyElem, Xyz_Delete);
                    doc.Regenerate();
                    ElementTransformUtils.MoveElements(doc, copyElem, new XYZ(0, 0, offSet));
                    doc.Regenerate();
                    XYZ coprPoint = null;
                    if (copyElem.Count == 1)
                    {
                        coprPoint = new XYZ(InterisectionPoint.X - ((doc.GetElement(copyElem.ElementAt(0)).Location as LocationPoint).Point.X), InterisectionPoint.Y - ((doc.GetElement(copyElem.ElementAt(0)).Location as LocationPoint).Point.Y), InterisectionPoint.Z - ((doc.GetElement(copyElem.ElementAt(0)).Location as LocationPoint).Point.Z));
                    }
                    else
                    {
                        coprPoint = new XYZ(InterisectionPoint.X - ((doc.GetElement(copyElem.ElementAt(0)).Location as LocationPoint).Point.X), InterisectionPoint.Y - ((doc.GetElement(copyElem.ElementAt(0)).Location as LocationPoint).Point.Y), InterisectionPoint.Z - ((doc.GetElement(copyElem.ElementAt(0)).Location as LocationPoint).Point.Z));
                    }
                    doc.Regenerate();
                    ElementTransformUtils.MoveElements(doc, copyElem, coprPoint);
                    // Passes the two outer pieces, the midpoint and the moved elements on to
                    // NewDuctAccessory.
                    pipeConnectMethod1.NewDuctAccessory(elbowJoint, InterisectionPoint, copyElem, doc);
                }
                // Committing here marks the sub-transaction done, so the finally block leaves it
                // alone.
                Tran.Commit();
                doc.Regenerate();
                result = true;
                return result;

            }
            catch (Exception e)
            {
                // The exception is rethrown, so callers see the failure rather than a false
                // return; false is only returned by the early length check.
                result = false;
                throw e;
            }
            finally
            {
                // Rolls back any sub-transaction that was started but not committed, undoing every
                // split, new pipe, elbow and move after any exception thrown once Start has run.
                if (Tran!=null)
                {
                    if (Tran.GetStatus() != TransactionStatus.Committed)
                    {
                        Tran.RollBack();
                    }
                }
            }
        }
    }
}
