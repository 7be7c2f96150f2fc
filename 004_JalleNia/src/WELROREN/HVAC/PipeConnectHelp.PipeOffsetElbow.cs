/*
 * Builds an offset jog in a Revit pipe. It splits the pipe at a point and shifts the far segment
 * sideways (model "电管") or vertically (model "水管"). It then draws a connecting pipe at the
 * requested angle and joins the three pieces with two elbows, all inside one sub-transaction. One
 * helper places each elbow from the connectors nearest given points, and another commits or rolls
 * back the sub-transaction according to its status. A recursive walk flattens an element node tree
 * into a list.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using WELROREN.Revit;
using WELROREN.Utils;
using JalleNia.CloudFamily.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using JalleNia.CloudFamily.Utils.MepCurveHelp;

namespace WELROREN.HVAC
{
    public partial class PipeConnectHelp
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool NewPipePIANYI(Pipe pipe, XYZ xyz1, double distance, double angle, string model, XYZ xyzDirection, bool bIsSJPY = true)
        {
            var Id = pipe.Id;
            bool bRes = false;
            var Doc = pipe.Document;
            // Turns the plan direction from xyz1 toward xyzDirection by 90 degrees and drops Z, so
            // (1,0,0) becomes (0,1,0).
            XYZ direction = (xyzDirection - xyz1).Normalize();
            direction = new XYZ(-direction.Y, direction.X, 0);
            direction = direction.Normalize();
            if (model == "水管")
            {
                // Offsets smaller than three times TOObtainDN are raised to that minimum and keep
                // their sign, so -0.1 with a value of 0.1 becomes -0.3; zero becomes the positive
                // minimum.
                if (Math.Abs(distance) < 3 * TOObtainDN(pipe))
                {
                    if (distance < 0)
                        distance = -3 * TOObtainDN(pipe);
                    else
                        distance = 3 * TOObtainDN(pipe);
                }
            }
            else
            {
                if (Math.Abs(distance) < 3 * TOObtainDN(pipe))
                {
                    if (distance < 0)
                        distance = -3 * TOObtainDN(pipe);
                    else
                        distance = 3 * TOObtainDN(pipe);
                }
            }
            SubTransaction subTrans = new SubTransaction(Doc);
            if (model == "水管")
            {
                // In "水管" mode a pipe with a positive slope is left untouched and false is
                // returned before the sub-transaction starts.
                var attr = pipe.get_Parameter(BuiltInParameter.RBS_PIPE_SLOPE);
                if (attr.StorageType == StorageType.Double && attr.AsDouble() > 0)
                {
                    return bRes;
                }
            }
            try
            {
                subTrans.Start();
                var temp = new PipeExtend<Pipe>(pipe);
                // Picks a fixed reference point, switching to a second one if the first lies on
                // the pipe's curve. Its offset from its projection at the same Z gives a
                // horizontal direction, opt.
                var judxyz = new XYZ(100, 100, 100);
                if (temp.IsPointOnPipingCurve(judxyz))
                {
                    judxyz = new XYZ(177, 258, 0);
                }
                var pro1 = temp.GetProject(judxyz, false);
                var pro2 = new XYZ(judxyz.X, judxyz.Y, pro1.Z);

                var opt = (pro2 - pro1).Normalize();

                XYZ judxyz1 = null;
                judxyz1 = temp.StartConnector.Connector.Origin + opt * 10d;
                // opt is reversed when CommonHelp.judgePointIsAnotherLine returns false for the
                // point 10 units from the start connector along opt.
                if (!CommonHelp.judgePointIsAnotherLine(temp.GetLocationCurve() as Line, judxyz1))
                {
                    opt = -1 * opt.Normalize();
                }
                // dir is the split point on the pipe, and dir2 is the projection of xyzDirection,
                // which marks the side that moves.
                var dir = temp.GetProject(xyz1);
                var dir2 = temp.GetProject(xyzDirection, true);
                List<Pipe> pipes = new List<Pipe>();
                pipes = temp.Separate(dir);
                Pipe p1 = null, p2 = null;
                PipeExtend<Pipe> pe1 = new PipeExtend<Pipe>(pipes.ElementAt(0));
                PipeExtend<Pipe> pe2 = new PipeExtend<Pipe>(pipes.ElementAt(1));
                // p2 is the piece containing dir2 within a tight tolerance and becomes the moved
                // segment; p1 stays in place.
                if (pe2.IsPointOnPipingCurve(dir2, 0.000001))
                {
                    p1 = pipes.ElementAt(0);
                    p2 = pipes.ElementAt(1);
                }
                else
                {
                    p1 = pipes.ElementAt(1);
                    p2 = pipes.ElementAt(0);
                }
                XYZ dirp2 = null;
                // Any model other than these two leaves dirp2 null.
                if (model == "电管")
                {
                    if (bIsSJPY)
                    {
                        dirp2 = direction;
                    }
                    else
                    {
                        if (distance > 0)
                            dirp2 = opt;
                        else
                            dirp2 = -1 * opt;
                    }
                }
                if (model == "水管")
                {
                    if (distance > 0)
                        dirp2 = new XYZ(0, 0, 1);
                    else
                        dirp2 = new XYZ(0, 0, -1);
                }

                // The offset grows by p1's TOObtainDN, so -0.3 with 0.1 becomes 0.4, applied
                // downward in "水管" mode.
                distance = Math.Abs(distance) + TOObtainDN(p1);
                ElementTransformUtils.MoveElement(Doc, p2.Id, dirp2 * Math.Abs(distance));

                Pipe p3 = null;
                XYZ pipeTargetPoint = null;
                // An exact right angle avoids taking tan(π/2), and the new pipe runs straight
                // across.
                if (angle == Math.PI / 2)
                {
                    pipeTargetPoint = dir + dirp2 * Math.Abs(distance);
                    p3 = RevitToolsHelp.NewPipe(p1, dir, pipeTargetPoint);
                }
                else
                {
                    // The end also advances toward dir2 by distance / tan(angle), so π/4 and 0.4
                    // give 0.4 across and 0.4 along.
                    pipeTargetPoint = dir + dirp2 * Math.Abs(distance) + Math.Abs(distance) / Math.Tan(angle) * (dir2 - dir).Normalize();
                    p3 = RevitToolsHelp.NewPipe(p1, dir, pipeTargetPoint);
                }
                var p4 = new PipeExtend<Pipe>(p2);
                // If the target point is not on the moved p2, everything in the sub-transaction is
                // undone and false is returned.
                if (!p4.IsPointOnPipingCurve(pipeTargetPoint))
                {
                    subTrans.RollBack();
                    return bRes;
                }
                PrivateNewElbowFitting(p1, p3, dir, dir);
                // p2's connector nearest dir is its moved inner end, which meets p3 at the target
                // point.
                PrivateNewElbowFitting(p3, p2, pipeTargetPoint, dir);

                subTrans.Commit();
                Doc.Regenerate();
                bRes = true;
            }
            catch (Exception ex)
            {
                // After a failure the sub-transaction is rolled back, so the finally call finds
                // nothing still started.
                PrivateRollback(subTrans, false);
            }
            finally
            {
                // Commits only if the sub-transaction is still Started; after a commit or rollback
                // it does nothing.
                PrivateRollback(subTrans, true);
            }
            return bRes;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PrivateNewElbowFitting(Pipe pipe1, Pipe pipe2, XYZ pipe1xyz, XYZ pipe2xyz)
        {
            // NewElbowFitting joins the connector of each pipe nearest its given point.
            var temp = new PipeExtend<Pipe>(pipe1);
            var temp2 = new PipeExtend<Pipe>(pipe2);
            pipe1.Document.Create.NewElbowFitting(temp.GetCloseConnector(pipe1xyz, false), temp2.GetCloseConnector(pipe2xyz, false));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PrivateRollback(SubTransaction subTrans, bool bIsCommit)
        {
            // Started is committed or rolled back according to bIsCommit, Error is rolled back,
            // and every other status is left as it is.
            if (subTrans != null)
            {
                TransactionStatus status = TransactionStatus.Uninitialized;
                status = subTrans.GetStatus();
                if (status == TransactionStatus.Started)
                {
                    if (bIsCommit)
                        subTrans.Commit();
                    else
                        subTrans.RollBack();
                }
                else if (status == TransactionStatus.Error)
                {
                    subTrans.RollBack();
                }
            }
        }
        /// <summary>
        /// Depth-first walk that adds the node first, then its whole Next chain, then each
        /// SubElementNode subtree. A null node leaves the list unchanged, and the same list passed
        /// by ref is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<ElementNode> AllSonsToWhere(ElementNode elementNode, ref List<ElementNode> elementNodes)
        {
            if (elementNode == null)
            {
                return elementNodes;
            }
            else
            {
                elementNodes.Add(elementNode);
                AllSonsToWhere(elementNode.Next, ref elementNodes);
                if (elementNode.SubElementNode != null)
                {
                    foreach (var item in elementNode.SubElementNode)
                    {
                        AllSonsToWhere(item, ref elementNodes);
                    }
                }

                return elementNodes;
            }

        }

    }
}
