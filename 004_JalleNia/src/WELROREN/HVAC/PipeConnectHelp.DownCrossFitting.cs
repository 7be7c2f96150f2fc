/*
 * Builds pipe junction fittings in a Revit document: a tee that joins three pipes, and a four-way
 * fitting family placed where two collinear pipes meet two branch pipes. Both public entry points
 * first reorder or rebuild the selected pipes so that the collinear pair sits at known indices.
 * They then make their model edits inside a SubTransaction, which the finally block rolls back
 * whenever Commit was not reached. The tee path asks Revit to create the tee from three free
 * connectors near the intersection. The four-way path places the family instance at the computed
 * point, sets branch sizes and angles through named instance parameters, rotates and moves the
 * instance, and then connects and extends each pipe to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using JalleNia.CloudFamily.Utils.ConnectHelp;
using JalleNia.CloudFamily.Utils;
using Autodesk.Revit.DB.Structure;
using System.Windows.Media.Media3D;
using JalleNia.CloudFamily.Utils.FamilyHelp;
using JalleNia.CloudFamily.RevitAPI2016;


namespace WELROREN.HVAC
{
    public partial class PipeConnectHelp
    {
        /// <summary>
        /// 3根/4根修整链接
        /// </summary>
        /// <param name="pipes"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private IList<Pipe> getLinePipes(IList<Pipe> pipes, ref IList<XYZ> pts)
        {
            // Reorders the pipes and their pick points together so that the collinear or parallel
            // pipes land at known indices, and hands the new point order back through pts. Both
            // lists need at least three entries, because the first three are wrapped before the
            // count is checked. With any count other than 3 or 4, empty lists are returned.
            IList<Pipe> retPipes = new List<Pipe>();
            IList<XYZ> retPts = new List<XYZ>();
            PipeExtend<Pipe> pipe1 = new PipeExtend<Pipe>(pipes[0], pts[0]);
            PipeExtend<Pipe> pipe2 = new PipeExtend<Pipe>(pipes[1], pts[1]);
            PipeExtend<Pipe> pipe3 = new PipeExtend<Pipe>(pipes[2], pts[2]);

            // Three pipes: the pair found collinear or parallel moves to indices 1 and 2, and the
            // remaining pipe goes first. For example, if pipe1 and pipe3 line up, the order A,B,C
            // becomes B,A,C. If pipe1 lines up with neither, the input order is kept, which
            // already fits the case where pipe2 and pipe3 are the pair.
            if (pipes.Count == 3)
            {
                //1根分叉
                if (pipe1.IsPipingOnLine(pipe2.Piping) || pipe1.IsParallel(pipe2.Piping))
                {
                    retPipes.Add(pipe3.Piping);
                    retPipes.Add(pipe1.Piping);
                    retPipes.Add(pipe2.Piping);
                    retPts.Add(pipe3.GlobalPoint);
                    retPts.Add(pipe1.GlobalPoint);
                    retPts.Add(pipe2.GlobalPoint);
                }
                else if (pipe1.IsPipingOnLine(pipe3.Piping) || pipe1.IsParallel(pipe3.Piping))
                {
                    retPipes.Add(pipe2.Piping);
                    retPipes.Add(pipe1.Piping);
                    retPipes.Add(pipe3.Piping);
                    retPts.Add(pipe2.GlobalPoint);
                    retPts.Add(pipe1.GlobalPoint);
                    retPts.Add(pipe3.GlobalPoint);
                }
                else
                {
                    // The caller's own lists are handed back here, not new lists.
                    retPipes = pipes;
                    retPts = pts;
                }
            }
            else if (pipes.Count  == 4)
            {
                PipeExtend<Pipe> pipe4 = new PipeExtend<Pipe>(pipes[3]);

                if (pipe1.IsPipingOnLine(pipe2.Piping))
                {
                    retPipes = pipes;
                    retPts = pts;
                }
                else if (pipe1.IsPipingOnLine(pipe3.Piping))
                {
                    retPipes.Add(pipe1.Piping);
                    retPipes.Add(pipe3.Piping);
                    retPipes.Add(pipe2.Piping);
                    retPipes.Add(pipe4.Piping);
                    retPts.Add(pipe1.GlobalPoint);
                    retPts.Add(pipe3.GlobalPoint);
                    retPts.Add(pipe2.GlobalPoint);
                    retPts.Add(pipe4.GlobalPoint);
                }
                else if (pipe1.IsPipingOnLine(pipe4.Piping))
                {
                    retPipes.Add(pipe1.Piping);
                    retPipes.Add(pipe4.Piping);
                    retPipes.Add(pipe2.Piping);
                    retPipes.Add(pipe3.Piping);
                    retPts.Add(pipe1.GlobalPoint);
                    retPts.Add(pipe4.GlobalPoint);
                    retPts.Add(pipe2.GlobalPoint);
                    retPts.Add(pipe3.GlobalPoint);
                }
                else
                {
                    retPipes = pipes;
                    retPts = pts;
                }
            }

            // Replaces the caller's point list so that it stays index-aligned with the returned
            // pipes.
            pts = retPts;
            return retPipes;
        }

        /// <summary>
        /// TEE
        /// </summary>
        /// <param name="pipes"></param>
        /// <param name="xyzs"></param>
        /// <param name="fs"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public FamilyInstance NewTeeFitting(IList<Pipe> pipes, IList<XYZ> xyzs, FamilySymbol fs)
        {
            // Creates a tee where the branch pipe meets an in-line pipe. If those two pipes do not
            // intersect within tolerance, nothing is created, the subtransaction is still
            // committed and null is returned.
            FamilyInstance result = null;
            SubTransaction st = null;
            try
            {
                #region Check
                // Fewer than three pipes or points is rejected. With four pipes, the four-pipe
                // reordering runs, but only the first three pipes are used afterwards.
                if (pipes.Count < 3 || xyzs.Count < 3)
                {
                    throw new ArgumentNullException("pipe error", "请选择3个管道");
                }
                //整理3根管道,中间的放在pipes[1]和pts[1]里
                Document doc = pipes[0].Document;
                IList<Pipe> linePipes = new List<Pipe>();
                // In the three-pipe case, the branch pipe is now at index 0 and the in-line pair
                // at 1 and 2, and xyzs has been reordered through ref to match.
                linePipes = getLinePipes(pipes, ref xyzs);
                pipes = linePipes;
                #endregion

                #region 解析
                PipeExtend<Pipe> pipe1 = new PipeExtend<Pipe>(pipes[0], xyzs[0]);
                PipeExtend<Pipe> pipe2 = new PipeExtend<Pipe>(pipes[1], xyzs[1]);
                PipeExtend<Pipe> pipe3 = new PipeExtend<Pipe>(pipes[2], xyzs[2]);
                PipeExtend<Pipe> newPipe = null;

                //将在上面时会改变未知的pipe管件都改成正确的，避免异常
                pipe1.ChangeFirstTee(fs);
                pipe2.ChangeFirstTee(fs);
                pipe3.ChangeFirstTee(fs);
                #endregion

                // Edits from here on run in a subtransaction of the caller's open transaction, so
                // an exception thrown after Start lets the finally block undo them.
                st = new SubTransaction(doc);
                st.Start();
                #region 创建
                // Intersection of the branch and the first in-line pipe, with a 0.001 tolerance in
                // Revit internal units (feet). A null result skips creation entirely.
                XYZ newPipePoint = pipe1.IntersectionPoint(pipe2.Piping, 0.001);

                if (newPipePoint != null)
                {

                    // The same pipe appears at indices 1 and 2. It is split at the intersection,
                    // and the second piece serves as the other run, keeping pick point xyzs[2].
                    if (pipes[1].UniqueId == pipes[2].UniqueId)
                    {
                        IList<Pipe> splitPipes = new List<Pipe>();
                        splitPipes = pipe2.Separate(newPipePoint);
                        newPipe = new PipeExtend<Pipe>(splitPipes[1], xyzs[2]);
                    }
                    else if (pipe2.IsPipingOnLine(pipes[2]))
                    {
                        // Two distinct in-line pipes are used as they are. If the two are neither
                        // the same pipe nor collinear, newPipe stays null and the method throws
                        // below.
                        newPipe = new PipeExtend<Pipe>(pipes[2], xyzs[2]);
                    }
                    if (newPipe != null)
                    {
                        // Each connector is the one that pipe selects for the intersection point.
                        // All three must exist and be unconnected, or an exception is thrown.
                        Connector pipe1C = pipe1.GetAppropriateConnector(newPipePoint);
                        Connector pipe2C = pipe2.GetAppropriateConnector(newPipePoint);
                        Connector newPipeC = newPipe.GetAppropriateConnector(newPipePoint);
                        if (pipe1C != null && !pipe1C.IsConnected && pipe2C != null && !pipe2C.IsConnected && newPipeC != null && !newPipeC.IsConnected)
                        {
                            // Revit's NewTeeFitting takes the two run connectors first and the
                            // branch connector last, which is why pipe2C and newPipeC come before
                            // pipe1C.
                            result = doc.Create.NewTeeFitting(pipe2C, newPipeC, pipe1C);
                        }
                        else
                        {
                            throw new Exception("无法创建三通");
                        }
                    }
                    else
                    {
                        throw new Exception("无法判断新建管道对象");
                    }
                }
                #endregion
                st.Commit();
                return result;
            }
            catch (Exception ex)
            {
                result = null;
                throw ex;
            }
            finally
            {
                // Runs after both success and failure: any status other than Committed, including
                // an exception thrown after Start, leads to RollBack.
                if (st != null)
                {
                    TransactionStatus status = st.GetStatus();
                    if (TransactionStatus.Committed != status)
                    {
                        st.RollBack();
                    }
                }
            }
        }

        /// <summary>
        /// 获取回路中的交点
        /// </summary>
        /// <param name="pipes">管道</param>
        /// <param name="xyz">若error为“”，则返回值为交点</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private String getIntersectionPoint(IList<Pipe> pipes, ref IList<XYZ> xyz)
        {
            // Validates a four-pipe cross and returns its meeting point or points through xyz. The
            // return value is an empty string on success and an error message otherwise. Pipes are
            // taken in the given order, so pipes 0 and 1 must already be the collinear run.
            if (pipes.Count != 4) return "回路数应该为4";
            PipeExtend<Pipe> pipe1 = new PipeExtend<Pipe>(pipes[0]);
            PipeExtend<Pipe> pipe2 = new PipeExtend<Pipe>(pipes[1]);
            PipeExtend<Pipe> pipe3 = new PipeExtend<Pipe>(pipes[2]);
            PipeExtend<Pipe> pipe4 = new PipeExtend<Pipe>(pipes[3]);

            if (!pipe1.IsPipingOnLine(pipe2.Piping)) return "3根回路,1,2不在一条直线上";

            // Each branch is intersected with pipe 1 using a 0.02 tolerance, looser than the 0.001
            // used on the tee path.
            XYZ pt1 = pipe1.IntersectionPoint(pipe3.Piping, 0.02);
            if(pt1 == null) return "3根回路，3和1交点1没获取到";
            XYZ pt2 = pipe1.IntersectionPoint(pipe4.Piping, 0.02);
            if(pt2 == null) return "3根回路，4和1交点1没获取到";
            // Both branches must meet the run at the same plan position, with X and Y within
            // 0.0001; only Z may differ. For example, (5,2,10) and (5,2,12) pass and yield two
            // points, while (5,2,10) and (5.1,2,10) fail.
            if (Math.Abs(pt1.X - pt2.X) > 0.0001 || Math.Abs(pt1.Y - pt2.Y) > 0.0001) return "两个交点，x不一致";
            xyz = new List<XYZ>();
            // Equal heights give one shared point. Different heights give two, with the pipe-3
            // point first, and the caller picks index 0 when isRist is true.
            if (Math.Abs(pt1.Z - pt2.Z) < 0.0001)
            {
                xyz.Add(pt1);
            }
            else
            {
                xyz.Add(pt1);
                xyz.Add(pt2);
            }
            return "";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private IList<Pipe> getLinePipes(IList<Pipe> pipes, bool isRist, ref XYZ xyz)
        {
            // Rebuilds the four pipes around the cross point and returns them in input order, with
            // xyz receiving the chosen point. When there are two points, isRist true selects the
            // pipe-3 point. When isRist is false, xyz keeps the caller's value, and the method
            // returns null if that value is null.
            IList<Pipe> retPipes = new List<Pipe>();
            IList<XYZ> ptList = new List<XYZ>();
            string rest = getIntersectionPoint(pipes, ref ptList);
            // Any validation message from getIntersectionPoint becomes an exception here.
            if (!String.IsNullOrEmpty(rest)) throw new Exception(rest);
            if (ptList.Count == 1)
            {
                xyz = ptList[0];
            }
            else if (ptList.Count == 2 && isRist)
            {
                xyz = ptList[0];
            }
            if (xyz == null) return null;



            Document document = pipes[0].Document;
            // The same steps repeat for all four pipes. Each gets a pipe from getNewPipe for the
            // cross point, asks SeparatePipeEndPoint for a connector and, if one comes back,
            // passes it to ConnectCloseConnector.
            Pipe pipe = RevitToolsHelp.getNewPipe(pipes[0], xyz, document);
            Connector connector = RevitToolsHelp.SeparatePipeEndPoint(pipe);

            if (connector != null)
            {
                PipeExtend<Pipe> pipeExtend1 = new PipeExtend<Pipe>(pipe);
                pipeExtend1.ConnectCloseConnector(connector);
            }
            retPipes.Add(pipe);
            pipe = RevitToolsHelp.getNewPipe(pipes[1], xyz, document);
            connector = RevitToolsHelp.SeparatePipeEndPoint(pipe);
            if (connector != null)
            {
                PipeExtend<Pipe> pipeExtend1 = new PipeExtend<Pipe>(pipe);
                pipeExtend1.ConnectCloseConnector(connector);
            }
            retPipes.Add(pipe);
            pipe = RevitToolsHelp.getNewPipe(pipes[2], xyz, document);
            connector = RevitToolsHelp.SeparatePipeEndPoint(pipe);
            if (connector != null)
            {
                PipeExtend<Pipe> pipeExtend1 = new PipeExtend<Pipe>(pipe);
                pipeExtend1.ConnectCloseConnector(connector);
            }
            retPipes.Add(pipe);
            pipe = RevitToolsHelp.getNewPipe(pipes[3], xyz, document);
            connector = RevitToolsHelp.SeparatePipeEndPoint(pipe);
            if (connector != null)
            {
                PipeExtend<Pipe> pipeExtend1 = new PipeExtend<Pipe>(pipe);
                pipeExtend1.ConnectCloseConnector(connector);
            }
            retPipes.Add(pipe);
            // Regenerates so that the rebuilt pipes' curves are current before the caller reads
            // their end points.
            document.Regenerate();
            return retPipes;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<Pipe> NewDownCrossFitting(IList<Pipe> pipes, FamilySymbol fs)
        {
            // Places the four-way fitting at the point where the collinear run meets the two
            // branches, shapes and orients it, and connects all four pipes. The returned list
            // holds the pipes the caller passed in, not the rebuilt ones from getLinePipes.
            List<Pipe> resultPipes = new List<Pipe>();
            SubTransaction st = null;
            FamilyInstance result = null;
            Document doc = null;
            try
            {
                #region Check
                // Exactly four pipes are required, and getIntersectionPoint additionally expects
                // pipes 0 and 1 to be collinear.
                if (pipes.Count != 4) throw new ArgumentNullException("pipe error", "管道数应该为4");
                doc = pipes[0].Document;
                #endregion
                st = new SubTransaction(doc);
                st.Start();
                #region
                XYZ newPipePoint = null;
                // With isRist true and a successful check, newPipePoint is always set, to pipe 3's
                // meeting point when the branches meet the run at two heights.
                IList<Pipe> linePipes = getLinePipes(pipes, true, ref newPipePoint);
                if (linePipes == null || linePipes.Count < 1) throw new Exception("连接点获取失败");
                // A FamilySymbol must be active before Revit can place an instance of it.
                RevitToolsHelp.ActivateFamilySymbol(fs);
                result = doc.Create.NewFamilyInstance(newPipePoint, fs, StructuralType.NonStructural);

                // Regenerates so that the new instance and the rebuilt pipes have current geometry
                // before directions are measured.
                doc.Regenerate();
                // Unit directions from the cross point to the end point that getPipeNotCenter
                // selects on the run pipe and on each branch pipe.
                XYZ xyz1 = getPipeNotCenter(linePipes[0], newPipePoint);
                XYZ dir1 = (xyz1.Subtract(newPipePoint)).Normalize();

                XYZ xyz2 = getPipeNotCenter(linePipes[2], newPipePoint);
                XYZ dir2 = (xyz2.Subtract(newPipePoint)).Normalize();

                XYZ xyz3 = getPipeNotCenter(linePipes[3], newPipePoint);
                XYZ dir3 = (xyz3.Subtract(newPipePoint)).Normalize();
                // Slots 0 and 1 both take linePipes[0]'s diameter; linePipes[1] is not read for
                // sizing.
                SetLocationExtension(result, linePipes[0], 0, 0);
                SetLocationExtension(result, linePipes[0], 0, 1);

                // Each branch's angle from the run is measured about the normal of the plane the
                // two directions span, then converted to degrees. SetLocationExtension converts it
                // back to radians. linePipes[2] drives slot 3 and linePipes[3] drives slot 2.
                double ang = RevitToolsHelp.GetTwoVectorAngle(dir2, dir1, (dir2.CrossProduct(dir1)).Normalize()) / Math.PI * 180;
                SetLocationExtension(result, linePipes[2], ang, 3);
                ang = RevitToolsHelp.GetTwoVectorAngle(dir3, dir1, (dir3.CrossProduct(dir1)).Normalize()) / Math.PI * 180;
                SetLocationExtension(result, linePipes[3], ang, 2);
                // Regenerates so that the new parameter values reshape the instance before it is
                // rotated.
                doc.Regenerate();
                xyz1 = getPipeNotCenter(linePipes[1], newPipePoint);
                dir1 = xyz1.Subtract(newPipePoint);
                ang = RevitToolsHelp.GetTwoVectorAngle(newPipePoint.Add(XYZ.BasisX), dir1, new Autodesk.Revit.DB.XYZ(0, 1, 0)) / Math.PI * 180;

                RotateFamilyHelp rotateFamilyHelp = new RotateFamilyHelp();
                // Turns the instance by 270 about a Y-direction axis through the cross point.
                rotateFamilyHelp.RotateElem(result, newPipePoint, new XYZ(0, 1, 0), 270);

                // The pipe-2 end point and the cross point are both flattened to Z = 0. The next
                // angle is therefore the plan angle between -Y and that branch's plan direction,
                // and it drives the second rotation.
                xyz1 = getPipeNotCenter(linePipes[2], newPipePoint);
                dir1 = new XYZ(0, -1, 0);
                xyz1 = new XYZ(xyz1.X, xyz1.Y, 0);
                dir3 = (xyz1.Subtract(new XYZ(newPipePoint.X, newPipePoint.Y, 0))).Normalize();
                ang = RevitToolsHelp.GetTwoXYVectorAngle(dir1, dir3) / Math.PI * 180;
                rotateFamilyHelp.RotateElem(doc, result, ang);

                // Puts the instance on the cross point once both rotations are done.
                rotateFamilyHelp.MoveElem(result, newPipePoint);
                doc.Regenerate();

                // Each pipe is connected and extended to the fitting. The first failure throws,
                // and the subtransaction is rolled back.
                IfConnect(result, linePipes[0]);
                IfConnect(result, linePipes[1]);
                IfConnect(result, linePipes[3]);
                IfConnect(result, linePipes[2]);
                doc.Regenerate();

                // The input pipes are copied into the result list.
                foreach (Pipe item in pipes)
                {
                    resultPipes.Add(item);
                }

                #endregion
                st.Commit();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (st != null)
                {
                    TransactionStatus status = st.GetStatus();
                    if (TransactionStatus.Committed != status)
                    {
                        st.RollBack();
                    }
                }
            }
            return resultPipes;
        }

        /// <summary>
        /// 是否能连接上
        /// </summary>
        /// <param name="fi"></param>
        /// <param name="pipe"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void IfConnect(FamilyInstance fi, Pipe pipe)
        {
            // Requires the instance to have a LocationPoint. The pipe connector closest to that
            // point is paired with the instance connector nearest the one returned by
            // GetDistanceConnector.
            XYZ fiPipe = (fi.Location as LocationPoint).Point;
            PipeExtend<Pipe> pipeExtend = new PipeExtend<Pipe>(pipe);
            Connector ipc = pipeExtend.GetCloseConnector(fiPipe, false);


            Connector distanc = pipeExtend.GetDistanceConnector(fiPipe);

            //找到管道FamilyInstance上的类型最近的管线
            ConnectHelper ch = new ConnectHelper();
            Connector fic = ch.GetNearConnector(fi, distanc);
            bool b = Connectimpl(ipc, fic);
            // A failed connection throws, and the caller's rollback undoes the fitting.
            if (!b)
            {
                throw new Exception("连接失败");
            }
            // The pipe is extended to the fitting connector only after the connection has
            // succeeded.
            pipeExtend.Extend(fic);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SetLocationExtension(FamilyInstance fi, Pipe pipe, double ang, int pipeCno)
        {

            // The angle arrives in degrees and is stored in radians, the internal unit Revit uses
            // for angles; for example, 90 becomes about 1.5708.
            ang = ang / 180 * Math.PI;
            // Every slot copies this pipe's diameter into an inner-diameter parameter, and slots 2
            // and 3 also set their angle. Missing or read-only parameters are skipped without
            // error, and a slot number outside 0 to 3 changes nothing.
            Parameter pipeDaiJ = pipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
            Parameter daiJIn = null;
            Parameter daiJOut = null;
            switch (pipeCno)
            {
                case 0:
                    daiJIn = fi.GetParameter("管道1内径");
                    if ((daiJIn != null) && (!daiJIn.IsReadOnly))
                    {
                        daiJIn.Set(pipeDaiJ.AsDouble());
                    }
                    break;
                case 1:
                    daiJIn = fi.GetParameter("管道2内径");
                    if ((daiJIn != null) && (!daiJIn.IsReadOnly))
                    {
                        daiJIn.Set(pipeDaiJ.AsDouble());
                    }
                    break;
                case 2:
                    daiJIn = fi.GetParameter("旋转角度2内管径");
                    if ((daiJIn != null) && (!daiJIn.IsReadOnly))
                    {
                        daiJIn.Set(pipeDaiJ.AsDouble());
                    }
                    daiJOut = fi.GetParameter("旋转角度2");
                    if ((daiJOut != null) && (!daiJOut.IsReadOnly))
                    {
                        daiJOut.Set(ang);
                    }
                    break;
                case 3:
                    daiJIn = fi.GetParameter("旋转角度3内管径");
                    if ((daiJIn != null) && (!daiJIn.IsReadOnly))
                    {
                        daiJIn.Set(pipeDaiJ.AsDouble());
                    }
                    daiJOut = fi.GetParameter("旋转角度3");
                    if ((daiJOut != null) && (!daiJOut.IsReadOnly))
                    {
                        daiJOut.Set(ang);
                    }
                    break;
            }

        }

        /// <summary>
        /// 获取不是原点的xyz，作为垂直的dir
        /// </summary>
        /// <param name="pipe"></param>
        /// <param name="loc"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private XYZ getPipeNotCenter(Pipe pipe, XYZ loc)
        {
            // Returns the pipe curve's start point, unless that start point is almost equal to the
            // model origin (0,0,0), in which case the end point is returned. The pipe's Location
            // must be a LocationCurve.
            XYZ result = new XYZ(0, 0, 0);
            LocationCurve lc = pipe.Location as LocationCurve;
            XYZ xyz0 = lc.Curve.GetEndPoint(0);
            XYZ xyz1 = lc.Curve.GetEndPoint(1);
            if (xyz0.IsAlmostEqualTo(result)) result = xyz1;
            else result = xyz0;
            return result;
        }
    }
}
