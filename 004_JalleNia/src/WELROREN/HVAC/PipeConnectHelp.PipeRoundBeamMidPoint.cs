/*
 * Reroutes a single pipe over or under a beam by splitting it and inserting raised or lowered
 * segments joined with elbows, all inside one sub-transaction. PipeRoundBeam checks which of the
 * two given points project onto the pipe. If only one does, the pipe is split there and a sloped
 * leg plus an offset run are drawn out to the pipe end nearer the other point. If both do, the
 * stretch between them is replaced by a rise, an offset run and a drop. The midpoint helpers
 * supply the positions used to decide which split piece is kept.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace WELROREN.HVAC
{
    public partial class PipeConnectHelp
    {
        /// <summary>
        /// 获取两点中点
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        private XYZ GetMidPoint(XYZ a, XYZ b)
        {
            // Component-wise average of the two points, e.g. (0,0,0) and (2,4,6) give (1,2,3).
            var tp1 = new XYZ((a.X + b.X) / 2, (a.Y + b.Y) / 2, (a.Z + b.Z) / 2);
            return tp1;
        }

        /// <summary>
        /// 获取管道线的中点
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        private XYZ GetPipeMidPoint(Pipe a)
        {
            // The element's Location is cast to LocationCurve; a pipe without a curve location
            // makes the next line throw a NullReferenceException.
            var pipeCurve = a.Location as LocationCurve;
            var st = pipeCurve.Curve.GetEndPoint(0);
            var ed = pipeCurve.Curve.GetEndPoint(1);
            var tp2 = new XYZ((st.X + ed.X) / 2, (st.Y + ed.Y) / 2, (st.Z + ed.Z) / 2);
            return tp2;
        }

        /// <summary>
        /// 保留pipes[0]，在pipes[0]上添加管道和弯头绕开梁
        /// </summary>
        /// <param name="pipes">传入管道，第一根管道为：certainOne，第二根为：certainTwo</param>
        /// <param name="xyzs">传入点，用最近的转换点形成两个点</param>
        /// <param name="offSet">两侧的偏移量，-为向下，+为向上</param>
        /// <param name="angle">两管道的角度</param>
        /// <returns>执行结果</returns>
        public bool PipeRoundBeam(IList<Pipe> pipes,IList<XYZ> xyzs, double offSet, double angle)
        {
            var result = false;
            // Kept outside the try so the finally block can roll back whatever was done after
            // Start when an exception escapes.
            SubTransaction st = null;
            try
            {
                // Both lists need at least two entries; only the first two of each are read.
                if (pipes.Count < 2 || xyzs.Count < 2)
                {
                    throw new ArgumentNullException("参数没有传入完全");
                }
                // Both entries must be the same pipe element, since only pipes[0] is edited below.
                if (pipes[0].Id != pipes[1].Id)
                {
                    throw new ArgumentNullException("参数没有传入完全");
                }

                // A zero offset needs no detour, so the call succeeds without touching the model.
                if (0 == offSet)
                {
                    return true;
                }
                // Angle is in radians. Any tangent below 0.0001, negative ones included, is
                // treated as a vertical leg of zero horizontal length.
                var tanAngleVlaue = Math.Tan(angle);
                if (tanAngleVlaue < 0.0001)
                {
                    tanAngleVlaue = 0;
                }
                // Horizontal run of each sloped leg, length = |offSet / tan(angle)|; e.g. offSet
                // 0.5 with angle π/4 gives 0.5, while angle π/2 gives a value below 0.0001 that is
                // zeroed below.
                var length = 0.0;
                if (0 != tanAngleVlaue)
                {
                    length = Math.Abs(offSet / tanAngleVlaue);
                }
                if (Math.Abs(length) < 0.0001)
                {
                    length = 0;
                }
                // Room is needed for a rising and a falling leg between the two points; with
                // length 0.5 they must be more than 1.0 apart. This exit happens before any
                // transaction exists, so nothing needs undoing.
                if (length * 2 >= xyzs[0].DistanceTo(xyzs[1]))
                {
                    return false;
                }
                var doc = pipes[0].Document;
                var leftPipe = new PipeExtend<Pipe>(pipes[0]);
                st = new SubTransaction(doc);
                // Every split, creation and deletion from here on belongs to this sub-transaction,
                // committed only on a successful branch.
                st.Start();
                // GetProject is called with true for each point; if neither projection lies on the
                // pipe curve there is nothing to anchor the detour to.
                if (!leftPipe.IsPointOnPipingCurve(leftPipe.GetProject(xyzs[0], true))
                    && !leftPipe.IsPointOnPipingCurve(leftPipe.GetProject(xyzs[1], true)))
                {
                    throw new Exception("获取右侧接点失败！");
                }
                // Only xyzs[1] lies on the pipe, so the detour starts there and runs out to the
                // pipe end on the xyzs[0] side.
                if (!leftPipe.IsPointOnPipingCurve(leftPipe.GetProject(xyzs[0], true))
                    && leftPipe.IsPointOnPipingCurve(leftPipe.GetProject(xyzs[1], true)))
                {
                    var srcXyzOne = leftPipe.StartConnector.Origin;
                    var srcXyzTwo = leftPipe.EndConnector.Origin;
                    var pipeType = leftPipe.Piping.PipeType;
                    // Anchor point on the centre line where the pipe will be cut and the sloped
                    // leg begins.
                    var sameXyz = leftPipe.GetGlobalOnCenterLinePoint(xyzs[1]);
                    XYZ diffXyz = null;
                    // Picks the connector origin nearer xyzs[0]; the offset run ends above or
                    // below it.
                    if (xyzs[0].DistanceTo(srcXyzTwo) > xyzs[0].DistanceTo(srcXyzOne))
                    {
                        diffXyz = srcXyzOne;
                    }
                    else
                    {
                        diffXyz = srcXyzTwo;
                    }
                    // Unit vector along the pipe from the cut toward the chosen end, used both to
                    // place the sloped leg and as the axis for the side test below.
                    var direction = (diffXyz - sameXyz).Normalize();
                    var newPointOne = new XYZ();
                    var newPointTwo = new XYZ();
                    // Top of the sloped leg: length along the pipe, then offSet vertically
                    // (negative goes down).
                    newPointOne = sameXyz + direction * length + offSet * XYZ.BasisZ;
                    newPointTwo = diffXyz + offSet * XYZ.BasisZ;
                    // The pipe is split at the anchor; the code then uses the first two entries of
                    // the returned list as the pieces on either side.
                    var pipes1 = leftPipe.Separate(sameXyz);
                    // Regenerate so the split pieces have updated geometry before new pipes are
                    // drawn from them.
                    doc.Regenerate();
                    // First new pipe is the sloped leg, second the offset run; each is created
                    // from one split piece.
                    var connenctPipe1 = RevitToolsHelp.NewPipe(pipes1[0], sameXyz, newPointOne);
                    var connenctPipe2 = RevitToolsHelp.NewPipe(pipes1[1], newPointOne, newPointTwo);
                    // Each new pipe is then passed to PipeTypeChangeParaStrSet together with the
                    // split piece it was created from.
                    PipeTypeChangeParaStrSet(pipes1[0], connenctPipe1, doc);
                    PipeTypeChangeParaStrSet(pipes1[1], connenctPipe2, doc);
                    var pch = new PipeConnectHelp();
                    Pipe c = null, f = null;
                    var aSt = (GetPipeMidPoint(pipes1[0])
                        - (connenctPipe1.Location as LocationCurve).Curve.GetEndPoint(0)).DotProduct(direction);
                    var bSt = (GetPipeMidPoint(connenctPipe2)
                        - (connenctPipe1.Location as LocationCurve).Curve.GetEndPoint(0)).DotProduct(direction);
                    // aSt and bSt compare, along the pipe direction, the midpoints of pipes1[0] and of the new
                    // run against sameXyz. A negative product means they lie on opposite sides, so
                    // pipes1[0] is kept and pipes1[1] is deleted.
                    if (aSt * bSt < 0)
                    {
                        c = pipes1[0];
                        f = pipes1[1];
                    }
                    else
                    {
                        c = pipes1[1];
                        f = pipes1[0];
                    }
                    // Elbows join the kept piece to the sloped leg and the sloped leg to the
                    // offset run; the discarded piece, which lies beneath the offset run, is
                    // deleted afterwards.
                    pch.NewElbowFitting(new List<Pipe> { c, connenctPipe1 }, true);
                    pch.NewElbowFitting(new List<Pipe> { connenctPipe1, connenctPipe2 }, true);
                    var del = doc.Delete(f.Id);
                    st.Commit();
                    doc.Regenerate();
                    result = true;
                    return result;
                }
                // Mirror of the branch above with the roles swapped: xyzs[0] is the anchor on the
                // pipe and the offset run heads to the end nearer xyzs[1].
                if (leftPipe.IsPointOnPipingCurve(leftPipe.GetProject(xyzs[0], true))
                    && !leftPipe.IsPointOnPipingCurve(leftPipe.GetProject(xyzs[1], true)))
                {
                    var srcXyzOne = leftPipe.StartConnector.Origin;
                    var srcXyzTwo = leftPipe.EndConnector.Origin;
                    var pipeType = leftPipe.Piping.PipeType;
                    var sameXyz = leftPipe.GetGlobalOnCenterLinePoint(xyzs[0]);
                    XYZ diffXyz = null;
                    // When both distances are equal the end connector is chosen.
                    if (xyzs[1].DistanceTo(srcXyzTwo) > xyzs[1].DistanceTo(srcXyzOne))
                    {
                        diffXyz = srcXyzOne;
                    }
                    else
                    {
                        diffXyz = srcXyzTwo;
                    }
                    var direction = (diffXyz - sameXyz).Normalize();
                    var newPointOne = new XYZ();
                    var newPointTwo = new XYZ();
                    newPointOne = sameXyz + direction * length + offSet * XYZ.BasisZ;
                    newPointTwo = diffXyz + offSet * XYZ.BasisZ;
                    var pipes2 = leftPipe.Separate(sameXyz);
                    doc.Regenerate();
                    var connenctPipe1 = RevitToolsHelp.NewPipe(pipes2[0], sameXyz, newPointOne);
                    var connenctPipe2 = RevitToolsHelp.NewPipe(pipes2[1], newPointOne, newPointTwo);
                    PipeTypeChangeParaStrSet(pipes2[0], connenctPipe1, doc);
                    PipeTypeChangeParaStrSet(pipes2[1], connenctPipe2, doc);
                    var pch = new PipeConnectHelp();
                    Pipe c = null, f = null;
                    var aSt = (GetPipeMidPoint(pipes2[0])
                        - (connenctPipe1.Location as LocationCurve).Curve.GetEndPoint(0)).DotProduct(direction);
                    var bSt = (GetPipeMidPoint(connenctPipe2)
                        - (connenctPipe1.Location as LocationCurve).Curve.GetEndPoint(0)).DotProduct(direction);
                    // Same side test as in the previous branch: the piece on the opposite side of
                    // the anchor from the offset run is kept.
                    if (aSt * bSt < 0)
                    {
                        c = pipes2[0];
                        f = pipes2[1];
                    }
                    else
                    {
                        c = pipes2[1];
                        f = pipes2[0];
                    }
                    pch.NewElbowFitting(new List<Pipe> { c, connenctPipe1 }, true);
                    pch.NewElbowFitting(new List<Pipe> { connenctPipe1, connenctPipe2 }, true);
                    // Removing the piece under the offset run leaves the new run as the only path
                    // to that end.
                    var del = doc.Delete(f.Id);
                    st.Commit();
                    doc.Regenerate();
                    result = true;
                    return result;
                }
                // Both points lie on the pipe, so the stretch between them is replaced by a rise,
                // a run and a drop. The original connector origins are recorded to tell end pieces
                // from the middle one later.
                var srcPointOne = leftPipe.StartConnector.Origin;
                var srcPointTwo = leftPipe.EndConnector.Origin;
                var srcPipeType = leftPipe.Piping.PipeType;
                var onPointOne = leftPipe.GetGlobalOnCenterLinePoint(xyzs[0]);
                var onPointTwo = leftPipe.GetGlobalOnCenterLinePoint(xyzs[1]);
                // Direction from the first point to the second; the rise starts at onPointOne
                // going forward and the drop ends at onPointTwo coming back.
                var direct = (onPointTwo - onPointOne).Normalize();
                var newPointThree = new XYZ();
                var newPointFour = new XYZ();
                // With length 0.5 and offSet 1, newPointThree sits 0.5 past onPointOne and 1
                // higher, and newPointFour 0.5 before onPointTwo at the same height.
                newPointThree = onPointOne + direct * length + offSet * XYZ.BasisZ;
                newPointFour = onPointTwo - direct * length + offSet * XYZ.BasisZ;
                // First cut at onPointOne; which piece still holds onPointTwo decides which one
                // must be cut again.
                var pipes3 = leftPipe.Separate(onPointOne);
                doc.Regenerate();
                PipeExtend<Pipe> startPipe = null;
                PipeExtend<Pipe> endPipe = null;
                PipeExtend<Pipe> middlePipe = null;
                // If the original element still contains onPointTwo, pipes3[1] becomes the start
                // piece and the original element is cut a second time; otherwise pipes3[1] is cut
                // and pipes3[0] is the start piece.
                if (leftPipe.IsPointOnPipingCurve(onPointTwo))
                {
                    startPipe = new PipeExtend<Pipe>(pipes3[1]);
                    var pipes4 = leftPipe.Separate(onPointTwo);
                    doc.Regenerate();
                    // The middle piece lies between the two cuts and touches neither original end.
                    // If the element just cut still has an original end, pipes4[0] is taken as the
                    // end piece and pipes4[1] as the middle; otherwise the roles swap.
                    if (leftPipe.StartConnector.Origin.IsAlmostEqualTo(srcPointOne)
                        || leftPipe.StartConnector.Origin.IsAlmostEqualTo(srcPointTwo)
                        || leftPipe.EndConnector.Origin.IsAlmostEqualTo(srcPointOne)
                        || leftPipe.EndConnector.Origin.IsAlmostEqualTo(srcPointTwo))
                    {
                        endPipe = new PipeExtend<Pipe>(pipes4[0]);
                        middlePipe = new PipeExtend<Pipe>(pipes4[1]);
                    }
                    else
                    {
                        endPipe = new PipeExtend<Pipe>(pipes4[1]);
                        middlePipe = new PipeExtend<Pipe>(pipes4[0]);
                    }
                }
                else
                {
                    var otherPipe = new PipeExtend<Pipe>(pipes3[1]);
                    startPipe = new PipeExtend<Pipe>(pipes3[0]);
                    var pipes4 = otherPipe.Separate(onPointTwo);
                    doc.Regenerate();
                    // Same end-or-middle test as above, applied to the piece that was cut the
                    // second time.
                    if (otherPipe.StartConnector.Origin.IsAlmostEqualTo(srcPointOne)
                        || otherPipe.StartConnector.Origin.IsAlmostEqualTo(srcPointTwo)
                        || otherPipe.EndConnector.Origin.IsAlmostEqualTo(srcPointOne)
                        || otherPipe.EndConnector.Origin.IsAlmostEqualTo(srcPointTwo))
                    {
                        endPipe = new PipeExtend<Pipe>(pipes4[0]);
                        middlePipe = new PipeExtend<Pipe>(pipes4[1]);
                    }
                    else
                    {
                        endPipe = new PipeExtend<Pipe>(pipes4[1]);
                        middlePipe = new PipeExtend<Pipe>(pipes4[0]);
                    }
                }
                // The middle stretch under the beam is removed before the replacement segments are
                // drawn.
                doc.Delete(middlePipe.Piping.Id);
                doc.Regenerate();
                // All three new segments are created from the start piece, so all of them are
                // passed to PipeTypeChangeParaStrSet with that same piece.
                var connenctPipe31 = RevitToolsHelp.NewPipe(startPipe.Piping, onPointOne, newPointThree);
                var connenctPipe32 = RevitToolsHelp.NewPipe(startPipe.Piping, newPointThree, newPointFour);
                var connenctPipe33 = RevitToolsHelp.NewPipe(startPipe.Piping, newPointFour, onPointTwo);
                PipeTypeChangeParaStrSet(startPipe.Piping, connenctPipe31, doc);
                PipeTypeChangeParaStrSet(startPipe.Piping, connenctPipe32, doc);
                PipeTypeChangeParaStrSet(startPipe.Piping, connenctPipe33, doc);
                var pch3 = new PipeConnectHelp();
                // Four elbows chain start piece, rise, run, drop and end piece in that order.
                pch3.NewElbowFitting(new List<Pipe> { startPipe.Piping, connenctPipe31 }, true);
                pch3.NewElbowFitting(new List<Pipe> { connenctPipe31, connenctPipe32 }, true);
                pch3.NewElbowFitting(new List<Pipe> { connenctPipe32, connenctPipe33 }, true);
                pch3.NewElbowFitting(new List<Pipe> { connenctPipe33, endPipe.Piping }, true);
                // Commit first so the finally block sees a committed status and skips the
                // rollback.
                st.Commit();
                doc.Regenerate();
                result = true;
                return result;
            }
            catch (Exception ex)
            {
                // The exception is rethrown, so callers see the failure rather than this false
                // value.
                result = false;

                throw ex;
            }
            finally
            {
                // Any path that leaves after Start without committing, including thrown errors,
                // undoes the splits, new pipes and deletions made so far.
                if (st != null && st.GetStatus() != TransactionStatus.Committed)
                    st.RollBack();
            }
        }
    }
}
