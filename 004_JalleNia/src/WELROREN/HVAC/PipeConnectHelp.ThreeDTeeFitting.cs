/*
 * Joins Revit pipes with a fitting family instance at the point where their runs meet.
 * NewCrossFitting takes four pipes, two on one run and two on a crossing run, and works inside a
 * SubTransaction. It checks how the pipes lie and meet, splits any run given as a single pipe,
 * places and sizes a cross at the intersection, then rotates it and connects it, adding transition
 * fittings where radii differ. NewThreeDTeeFitting does the same for three pipes with a tee chosen
 * from the pipe type name, but opens no SubTransaction of its own. Both rely on Regenerate after
 * each placement or rotation so connector positions are current before they are tested.
 */
namespace WELROREN.HVAC
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Mechanical;
    using Autodesk.Revit.DB.Plumbing;
    using Autodesk.Revit.DB.Structure;
    using JalleNia.CloudFamily.Utils;
    using JalleNia.CloudFamily.Utils.ConnectHelp;
    using JalleNia.CloudFamily.Utils.FamilyHelp;
    using JalleNia.CloudFamily.Utils.MepCurveHelp;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;

    public partial class PipeConnectHelp
    {
        /// <summary>
        /// Returns the placed cross, or null with connMSG set when a check fails. pipes[0] and
        /// pipes[1] form the "down" run, pipes[2] and pipes[3] the crossing run, and xyzs[i] is the
        /// point passed with pipes[i]. An empty crossName leaves the pipes to NewSomeConnect
        /// instead of placing a family.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FamilyInstance NewCrossFitting(IList<Pipe> pipes, IList<XYZ> xyzs, string crossName, ref string connMSG)
        {
            FamilyInstance fi = null;
            SubTransaction subTrans = null;
            try
            {
                // The count check comes before the SubTransaction is created, so this return
                // leaves subTrans null and the finally block does nothing.
                if (pipes.Count != 4)
                {
                    connMSG = kxn4IMPeecYAL9pHUd5._32332;
                    return null;
                }
                Document doc = pipes[0].Document;
                PipeExtend<Pipe> pipeDown = new PipeExtend<Pipe>(pipes[0], xyzs[0]);
                PipeExtend<Pipe> pipeDownRight = new PipeExtend<Pipe>(pipes[1], xyzs[1]);
                PipeExtend<Pipe> pipeNorth = new PipeExtend<Pipe>(pipes[2], xyzs[2]);
                PipeExtend<Pipe> pipeSouth = new PipeExtend<Pipe>(pipes[3], xyzs[3]);
                PipeExtend<Pipe> pipeDownRightPart = null, pipeSouthRight = null;
                // Revit only lets a SubTransaction start inside an open Transaction, so the caller
                // must hold one. From here on, every return that skips Commit is undone by the
                // rollback in the finally block.
                subTrans = new SubTransaction(doc);
                subTrans.Start();

                // One element cannot be both the down run and the crossing run, so these cases are
                // rejected before any geometry is tested.
                if (pipeDown.Piping.UniqueId == pipeNorth.Piping.UniqueId)
                {
                    connMSG = kxn4IMPeecYAL9pHUd5._32156;
                    return fi;
                }
                if (pipeDown.Piping.UniqueId == pipeSouth.Piping.UniqueId)
                {
                    connMSG = kxn4IMPeecYAL9pHUd5._32362;
                    return fi;
                }
                // 对管道延长
                LineExtend lineDown = new LineExtend(
                    pipeDown.StartConnector.Origin, pipeDown.EndConnector.Origin);//向下流动方向水管延长线
                LineExtend lineDownRight = new LineExtend(
                    pipeDownRight.StartConnector.Origin, pipeDownRight.EndConnector.Origin);
                LineExtend lineNorth = new LineExtend(
                    pipeNorth.StartConnector.Origin, pipeNorth.EndConnector.Origin);
                LineExtend lineSouth = new LineExtend(
                    pipeSouth.StartConnector.Origin, pipeSouth.EndConnector.Origin);
                // Both ends of the second down pipe must lie on the unbounded line through
                // pipeDown, so the two down pipes are collinear. The same test is then applied to
                // the crossing run.
                if (!lineDown.IsPointOnCurveLine(pipeDownRight.StartConnector.Origin) ||
                    !lineDown.IsPointOnCurveLine(pipeDownRight.EndConnector.Origin))
                {
                    connMSG = kxn4IMPeecYAL9pHUd5._32406;
                    return fi;
                }
                if (!lineNorth.IsPointOnCurveLine(pipeSouth.StartConnector.Origin) ||
                    !lineNorth.IsPointOnCurveLine(pipeSouth.EndConnector.Origin))
                {
                    connMSG = kxn4IMPeecYAL9pHUd5._32456;
                    return fi;
                }
                // lineDown must pass IsVertical against both crossing lines before the runs are
                // accepted as crossing.
                if (!lineDown.IsVertical(lineNorth.Line))
                {
                    connMSG = kxn4IMPeecYAL9pHUd5._32506;
                    return fi;
                }
                if (!lineDown.IsVertical(lineSouth.Line))
                {
                    connMSG = kxn4IMPeecYAL9pHUd5._32548;
                    return fi;
                }
                // Every down pipe must reach every crossing pipe within a tolerance. The north
                // pair uses the larger tolerance and the south pair the smaller one.
                if (pipeDown.IntersectionPoint(pipeNorth.Piping, 0.016404199475065617) == null ||
                    pipeDown.IntersectionPoint(pipeSouth.Piping, 0.00984251968503937) == null ||
                    pipeDownRight.IntersectionPoint(pipeNorth.Piping, 0.016404199475065617) == null ||
                    pipeDownRight.IntersectionPoint(pipeSouth.Piping, 0.00984251968503937) == null)
                {
                    connMSG = kxn4IMPeecYAL9pHUd5._32590;
                    return fi;
                }

                // With no cross family named, the distinct pipes are gathered and passed to
                // NewSomeConnect, and the work is committed. A run given twice is added once; for
                // example, pipes 0 and 1 being the same element gives a list of three.
                if (string.IsNullOrEmpty(crossName))
                {
                    IList<Pipe> somePipes = new List<Pipe>();
                    somePipes.Add(pipes[0]);
                    if (pipes[0].Id != pipes[1].Id)
                    {
                        somePipes.Add(pipes[1]);
                    }
                    somePipes.Add(pipes[2]);
                    if (pipes[2].Id != pipes[3].Id)
                    {
                        somePipes.Add(pipes[3]);
                    }
                    NewSomeConnect(somePipes);
                    subTrans.Commit();
                    return null;
                }

                // xyz is the point where the cross is placed and where each pipe's connector is
                // looked up. It is taken from the down and north pipes only.
                XYZ xyz = pipeDown.IntersectionPoint(pipeNorth.Piping, 0.016404199475065617);
                if (xyz == null)
                {
                    connMSG = kxn4IMPeecYAL9pHUd5._32590;
                    return fi;
                }
                RotateFamilyHelp help = new RotateFamilyHelp();
                //若水管为一根 则分割水管 并在分割处放置四通
                if (pipeDown.Piping.UniqueId == pipeDownRight.Piping.UniqueId)
                {
                    if (!pipeDown.IsPointOnPipingCurve(xyz))
                    {
                        connMSG = kxn4IMPeecYAL9pHUd5._32590;
                        return fi;
                    }
                    IList<Pipe> pipelines = new List<Pipe>();
                    pipelines = pipeDown.Separate(xyz);
                    pipeDownRightPart = new PipeExtend<Pipe>(pipelines[1], xyzs[1]);
                    help.MovePiping(pipeDown.Piping);
                    help.MovePiping(pipeDownRightPart.Piping);
                    IList<Pipe> p1s = JudgeSortRightLine(pipelines, xyzs[0]);
                    pipeDown = new PipeExtend<Pipe>(p1s[0]);
                    pipeDownRightPart = new PipeExtend<Pipe>(p1s[1]);
                }
                else if (pipeDown.IsPipingOnLine(pipeDownRight.Piping))
                {
                    pipeDownRightPart = new PipeExtend<Pipe>(pipeDownRight.Piping, xyzs[1]);
                }
                // The crossing run gets the same treatment, with pieces ordered against xyzs[2].
                if (pipeNorth.Piping.UniqueId == pipeSouth.Piping.UniqueId)
                {
                    if (!pipeNorth.IsPointOnPipingCurve(xyz))
                    {
                        connMSG = kxn4IMPeecYAL9pHUd5._32590;
                        return fi;
                    }
                    IList<Pipe> pipelines = new List<Pipe>();
                    pipelines = pipeNorth.Separate(xyz);
                    pipeSouthRight = new PipeExtend<Pipe>(pipelines[1], xyzs[3]);
                    help.MovePiping(pipeNorth.Piping);
                    help.MovePiping(pipeSouthRight.Piping);
                    IList<Pipe> p1s = JudgeSortRightLine(pipelines, xyzs[2]);
                    pipeNorth = new PipeExtend<Pipe>(p1s[0]);
                    pipeSouthRight = new PipeExtend<Pipe>(p1s[1]);
                }
                else if (pipeNorth.IsPipingOnLine(pipeSouth.Piping))
                {
                    pipeSouthRight = new PipeExtend<Pipe>(pipeSouth.Piping, xyzs[3]);
                }

                if (pipeDownRightPart == null || pipeSouthRight == null)
                {
                    connMSG = kxn4IMPeecYAL9pHUd5._32640;
                    return fi;
                }

                // Each of the four pipes supplies the connector it offers at xyz. These are the
                // pipe ends that the cross's connectors will join.
                Connector c1 = pipeDown.GetAppropriateConnector(xyz);
                Connector c2 = pipeDownRightPart.GetAppropriateConnector(xyz);
                Connector c3 = pipeNorth.GetAppropriateConnector(xyz);
                Connector c4 = pipeSouthRight.GetAppropriateConnector(xyz);
                double c1r = pipeDown.GetDiameter();
                double c2r = pipeDownRightPart.GetDiameter();
                double c3r = pipeNorth.GetDiameter();
                double c4r = pipeSouthRight.GetDiameter();
                //四通的主管和支管
                Pipe mainPipe = c1r > c2r ? pipeDown.Piping : pipeDownRightPart.Piping;
                Pipe outPipe = c3r > c4r ? pipeNorth.Piping : pipeSouthRight.Piping;
                //判断是否有水管未连接
                if (c1 == null || c2 == null || c3 == null || c4 == null)
                {
                    connMSG = kxn4IMPeecYAL9pHUd5._32658;
                    return fi;
                }
                // 判断下游水管是否未连接
                if (c1.IsConnected || c2.IsConnected || c3.IsConnected || c4.IsConnected)
                {
                    connMSG = kxn4IMPeecYAL9pHUd5._32076;
                    return fi;
                }
                ConnectPipeManage cpm = new ConnectPipeManage();
                //放置四通族
                FamilySymbol fs = cpm.GetFamilySymbolByName(crossName, doc, ref connMSG);
                if (fs == null) return fi;
                Level levelActive = doc.ActiveView.GenLevel;
                Level lv = RevitToolsHelp.GetLevelClose(levelActive, xyz, doc);//获取靠近连接点的标高
                RevitToolsHelp.ActivateFamilySymbol(fs);
                // A level-hosted instance takes its height relative to the level, so the level
                // elevation is subtracted from Z. For example, xyz.Z = 12 on a level at elevation
                // 10 places the instance 2 above that level.
                fi = doc.Create.NewFamilyInstance(new XYZ(xyz.X, xyz.Y, xyz.Z - lv.Elevation), fs, lv, StructuralType.NonStructural);
                doc.Regenerate();
                ConnectHelper ch = new ConnectHelper();//获取四通四个连接器
                // The cross connectors are picked by direction in the freshly placed, unrotated
                // family. ct2 is found along ct1's own BasisZ, and ct3 and ct4 along -Y and +Y.
                Connector ct1 = ch.GetTeeMainConnector(fi);
                Connector ct2 = ch.GetTeeOutConnector(fi, ct1.CoordinateSystem.BasisZ);
                Connector ct3 = ch.GetTeeOutConnector(fi, -1 * new XYZ(0, 1, 0));
                Connector ct4 = ch.GetTeeOutConnector(fi, new XYZ(0, 1, 0));
                // Fitting sizes are set by index, 0 and 1 from mainPipe and 3 and 4 from outPipe.
                // This happens before rotating and connecting.
                SetFitttingRadius(fi, mainPipe, 0);
                SetFitttingRadius(fi, mainPipe, 1);
                SetFitttingRadius(fi, outPipe, 3);
                SetFitttingRadius(fi, outPipe, 4);
                help.MoveFamilyInstance(fi, ct1.CoordinateSystem.BasisZ);
                //旋转四通至与主管方向一致
                XYZ rotateVec = null;
                Line rotateLine = null;
                double rolVal = 0;
                // Mating connectors must face each other, so the cross is turned until ct1 points
                // opposite c1. When the two are parallel or antiparallel (AngleTo gives 0 or π),
                // the cross product is zero, so the vertical axis is used instead.
                if (!IsConnect(c1, ct1))
                {
                    double angleRotate = c1.CoordinateSystem.BasisZ.AngleTo(ct1.CoordinateSystem.BasisZ);
                    if (angleRotate == 0 || angleRotate == Math.PI)
                    {
                        rotateVec = new XYZ(0, 0, 1);
                    }
                    else rotateVec = c1.CoordinateSystem.BasisZ.CrossProduct(-1 * ct1.CoordinateSystem.BasisZ);
                    rotateLine = Line.CreateBound(xyz, xyz + rotateVec * 3);
                    rolVal = RevitToolsHelp.GetTwoVectorAngle(c1.CoordinateSystem.BasisZ, -1 * ct1.CoordinateSystem.BasisZ, rotateVec);
                    // Rotations of 0.0001 radians or less are skipped as negligible.
                    if (rolVal > 0.0001)
                    {
                        ElementTransformUtils.RotateElement(doc, fi.Id, rotateLine, rolVal);
                        doc.Regenerate();
                        // If the first turn went the wrong way, a further turn of 2π − 2·rolVal
                        // gives a net turn of −rolVal. For example, rolVal 0.5 followed by 2π −
                        // 1.0 totals 2π − 0.5, which equals a turn of −0.5.
                        if (!c1.CoordinateSystem.BasisZ.IsAlmostEqualTo(-ct1.CoordinateSystem.BasisZ))
                        {
                            ElementTransformUtils.RotateElement(doc, fi.Id, rotateLine, 2 * Math.PI - 2 * rolVal);
                            doc.Regenerate();
                        }
                    }
                }
                // A second alignment spins the cross about c1's direction through xyz. This keeps
                // ct1 where it is while bringing ct3 onto c3.
                rotateVec = c1.CoordinateSystem.BasisZ;
                rotateLine = Line.CreateBound(xyz, xyz + rotateVec * 3);
                int num1 = 0;
                // The angle is converted to degrees for RotateElem, and the loop stops after at
                // most 11 turns even if the 0.03 match is never reached.
                while (!IsConnect(c3, ct3, 0.03))
                {
                    rolVal = RevitToolsHelp.GetTwoXYVectorAngle(c3.CoordinateSystem.BasisZ, -1 * ct3.CoordinateSystem.BasisZ) * 180 / Math.PI;
                    if (rotateVec.IsAlmostEqualTo(new XYZ(0, 0, 0))) rolVal = 180;//两管道互为水平垂直 不能用叉乘获取旋转方向
                    help.RotateElem(fi, xyz, rotateVec, rolVal);
                    doc.Regenerate();
                    num1++;
                    if (num1 > 10) break;
                }

                // The four pipes that meet the cross are passed to SetPipeReduceFitting before any
                // connection is made.
                List<Pipe> pipeDelete = new List<Pipe>();
                pipeDelete.Add(pipeDown.Piping);
                pipeDelete.Add(pipeNorth.Piping);
                pipeDelete.Add(pipeDownRightPart.Piping);
                pipeDelete.Add(pipeSouthRight.Piping);
                cpm.SetPipeReduceFitting(pipeDelete);//增加零件
                                                     //连接四通两侧管道 握手连接
                c1.ConnectTo(ct1);
                Connector c1Middle = null;
                FamilyInstance transFitting = null;
                Connector cf1 = null;
                Connector cf2 = null;
                // Equal radii connect directly. Otherwise GetMiddlePipe builds a temporary pipe at
                // ct2 so NewTransitionFitting has a connector to work from. That pipe is then
                // deleted, and the fitting's free end is joined to the cross connector facing c2.
                if (c2.Radius == ct2.Radius)
                {
                    c2.ConnectTo(ct2);
                }
                else
                {
                    Pipe p = null;
                    c1Middle = GetMiddlePipe(pipeDown.Piping, ct2, ref p);//delete p
                    transFitting = doc.Create.NewTransitionFitting(c1Middle, c2);
                    doc.Delete(p.Id);
                    doc.Regenerate();
                    cf2 = GetAppropriateConnectorSouth(fi, c2);//四通
                    cf1 = GetAppropriateConnectorSouth(transFitting, ct2);
                    if (cf1 != null && cf2 != null)
                    {
                        cf2.ConnectTo(cf1);
                    }
                }

                c3.ConnectTo(ct3);
                Connector c3Middle = null;
                // The same direct-or-transition choice is made for the fourth pipe against ct4.
                if (c4.Radius == ct4.Radius)
                {
                    c4.ConnectTo(ct4);
                }
                else
                {
                    Pipe p = null;
                    c3Middle = GetMiddlePipe(pipeNorth.Piping, ct4, ref p);
                    transFitting = doc.Create.NewTransitionFitting(c3Middle, c4);
                    doc.Delete(p.Id);
                    doc.Regenerate();
                    cf2 = GetAppropriateConnectorSouth(fi, c4);
                    cf1 = GetAppropriateConnectorSouth(transFitting, ct4);
                    if (cf1 != null && cf2 != null)
                    {
                        cf2.ConnectTo(cf1);
                    }
                }
                // Each of the four pipes is passed to MovePiping once all connections exist.
                help.MovePiping(pipeDown.Piping);
                help.MovePiping(pipeDownRightPart.Piping);
                help.MovePiping(pipeNorth.Piping);
                help.MovePiping(pipeSouthRight.Piping);
                fi = fi as FamilyInstance;
                // Committing here is the only path that keeps the changes, because the finally
                // block rolls back any other status.
                subTrans.Commit();
                return fi;
            }
            catch (Exception ex)
            {
                fi = null;
                throw ex;
            }
            finally
            {
                if (subTrans != null)
                {
                    TransactionStatus status = subTrans.GetStatus();
                    if (TransactionStatus.Committed != status)
                    {
                        subTrans.RollBack();
                    }
                }
            }
        }

        /// <summary>
        /// 水管 三通连接
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FamilyInstance NewThreeDTeeFitting(IList<Pipe> pipes, ref string connMSG)
        {
            // Without a SubTransaction, an early return after the tee is placed leaves the
            // instance and any rotations in the caller's transaction.
            FamilyInstance fi = null;
            try
            {
                // pipes[0] is the down pipe, pipes[1] the right branch and pipes[2] the left
                // branch. Exactly three are required.
                if (pipes.Count != 3)
                {
                    connMSG = kxn4IMPeecYAL9pHUd5._32092;
                    return fi;
                }
                Document doc = pipes[0].Document;

                PipeExtend<Pipe> pipeDown = new PipeExtend<Pipe>(pipes[0]);
                PipeExtend<Pipe> pipeRight = new PipeExtend<Pipe>(pipes[1]);
                PipeExtend<Pipe> pipeOutL = new PipeExtend<Pipe>(pipes[2]);
                PipeExtend<Pipe> pipeOutR = null;
                // 对管道延长
                XYZ p1 = pipeDown.StartConnector.Origin, p2 = pipeDown.EndConnector.Origin;
                LineExtend linePipeDown = new LineExtend(p1, p2);//向下流动方向水管延长线
                XYZ p3 = pipeOutL.StartConnector.Origin, p4 = pipeOutL.EndConnector.Origin;
                Line oldLineUpL = Line.CreateBound(pipeOutL.StartConnector.Origin, pipeOutL.EndConnector.Origin);

                if (pipeDown.Piping.UniqueId == pipeOutL.Piping.UniqueId)
                {
                    connMSG = kxn4IMPeecYAL9pHUd5._32156;
                    return fi;
                }
                // The tee point is where the unbounded lines of the down and left pipes meet
                // within the tolerance. Null means they do not meet, and the method stops.
                XYZ xyz = pipeDown.PipeLine.IntersectionPoint(pipeOutL.PipeLine.Line, 0.016404199475065617);
                if (xyz == null)
                {
                    connMSG = kxn4IMPeecYAL9pHUd5._32200;
                    return fi;//不相交
                }
                //创建旋转族方法
                RotateFamilyHelp help = new RotateFamilyHelp();
                pipeOutR = new PipeExtend<Pipe>(pipeRight.Piping);
                // For each pipe, GetCloseConnector gives the connector near xyz and
                // GetDistanceConnector the far one. Only the near ones (c1, c3, c5) are tested and
                // connected.
                Connector c1 = pipeDown.GetCloseConnector(xyz, false);
                Connector c2 = pipeDown.GetDistanceConnector(xyz);
                Connector c3 = pipeOutR.GetCloseConnector(xyz, false);
                Connector c4 = pipeOutR.GetDistanceConnector(xyz);
                Connector c5 = pipeOutL.GetCloseConnector(xyz, false);
                Connector c6 = pipeOutL.GetDistanceConnector(xyz);
                // Any near end that is already connected aborts the method before a family is
                // placed.
                if (c1.IsConnected || c3.IsConnected || c5.IsConnected)
                {
                    connMSG = kxn4IMPeecYAL9pHUd5._32076;
                    return null;//水管已连接
                }

                ConnectPipeManage cpm = new ConnectPipeManage();
                //设置默认水管族
                string str1 = pipeDown.Piping.PipeType.Name;
                string threeName = kxn4IMPeecYAL9pHUd5._32678;
                if (str1.Contains(kxn4IMPeecYAL9pHUd5._32696))
                {
                    threeName = kxn4IMPeecYAL9pHUd5._32704;
                }
                else if (str1.Contains(kxn4IMPeecYAL9pHUd5._32722))
                {
                    threeName = kxn4IMPeecYAL9pHUd5._32732;
                }
                FamilySymbol fs = cpm.GetFamilySymbolByName(threeName, doc, ref connMSG);
                if (fs == null) return fi;
                Level levelActive = doc.ActiveView.GenLevel;
                Level lv = RevitToolsHelp.GetLevelClose(levelActive, xyz, doc);//获取靠近连接点的标高
                RevitToolsHelp.ActivateFamilySymbol(fs);
                fi = doc.Create.NewFamilyInstance(new XYZ(xyz.X, xyz.Y, xyz.Z - lv.Elevation), fs, lv, StructuralType.NonStructural);
                doc.Regenerate();
                ConnectHelper ch = new ConnectHelper();
                // The tee connectors are picked in the unrotated family along -Z, -X and +Y. ct1
                // is meant for the down pipe, and ct2 and ct3 for the two branches.
                Connector ct1 = ch.GetTeeOutConnector(fi, -1 * XYZ.BasisZ);
                Connector ct2 = ch.GetTeeOutConnector(fi, -1 * XYZ.BasisX);
                Connector ct3 = ch.GetTeeOutConnector(fi, 1 * XYZ.BasisY);
                if (c1 == null || ct1 == null)
                {
                    connMSG = kxn4IMPeecYAL9pHUd5._32312;
                    return fi;
                }
                XYZ rotateVec = null;
                Line rotateLine = null;
                double rolVal = 0;
                // This is the same face-to-face alignment as in the cross, except that the
                // rotation axis uses ct1 as it is rather than negated.
                if (!IsConnect(c1, ct1, 0.03))
                {
                    double angleRotate = c1.CoordinateSystem.BasisZ.AngleTo(ct1.CoordinateSystem.BasisZ);
                    if (angleRotate == 0 || angleRotate == Math.PI)
                    {
                        rotateVec = new XYZ(0, 0, 1);
                    }
                    else
                    {
                        rotateVec = c1.CoordinateSystem.BasisZ.CrossProduct(ct1.CoordinateSystem.BasisZ);
                    }
                    rotateLine = Line.CreateBound(xyz, xyz + rotateVec);
                    rolVal = RevitToolsHelp.GetTwoVectorAngle(c1.CoordinateSystem.BasisZ, -1 * ct1.CoordinateSystem.BasisZ, rotateVec);
                    if (rolVal > 0.0001)
                    {
                        ElementTransformUtils.RotateElement(doc, fi.Id, rotateLine, rolVal);
                        doc.Regenerate();
                        // 未选择与X正负轴平行的向量 不做判断 会造成方向差180度
                        if (!c1.CoordinateSystem.BasisZ.IsAlmostEqualTo(-ct1.CoordinateSystem.BasisZ))
                        {
                            ElementTransformUtils.RotateElement(doc, fi.Id, rotateLine, 2 * Math.PI - 2 * rolVal);
                            doc.Regenerate();
                        }
                    }
                }

                // The tee spins about c1's direction until ct2 meets the right branch, for at most
                // 11 turns.
                rotateVec = c1.CoordinateSystem.BasisZ;
                rotateLine = Line.CreateBound(xyz, xyz + rotateVec * 3);
                int num1 = 0;
                while (!IsConnect(c3, ct2, 0.03))
                {
                    rolVal = RevitToolsHelp.GetTwoXYVectorAngle(c3.CoordinateSystem.BasisZ, -1 * ct2.CoordinateSystem.BasisZ) * 180 / Math.PI;
                    if (rotateVec.IsAlmostEqualTo(new XYZ(0, 0, 0))) rolVal = 180;//两管道互为水平垂直 不能用叉乘获取旋转方向
                    help.RotateElem(fi, xyz, rotateVec, rolVal);
                    doc.Regenerate();
                    num1++;
                    if (num1 > 10) break;
                }
                //若另一操作管道Right 与Left在三通方向不一致（即从当前连接方式无法连接), 旋转三通90度
                bool isRightLine = true;
                num1 = 0;
                // If the left branch misses ct3, the tee is turned in 90° steps, up to five of
                // them, or a turn and a quarter in total. A match in swapped order sets
                // isRightLine false. If neither order matches, isRightLine stays true.
                if (!IsConnect(c5, ct3, 0.03))
                {
                    while (true)
                    {
                        rolVal = 90;
                        help.RotateElem(fi, xyz, rotateVec, rolVal);
                        doc.Regenerate();
                        if (IsConnect(c3, ct2, 0.03) &&
                            IsConnect(c5, ct3, 0.03))
                        {
                            break;//Left 水管正常
                        }
                        if (IsConnect(c3, ct3, 0.03) &&
                            IsConnect(c5, ct2, 0.03))
                        {
                            isRightLine = false;
                            break;//Right有问题， 需用反向连接定位 
                        }
                        num1++;
                        if (num1 > 4) break;
                    }
                }

                // Only the down and right pipes go to SetPipeReduceFitting; the left pipe is not
                // included.
                List<Pipe> pipeDelete = new List<Pipe>();//零促件删除
                pipeDelete.Add(pipeDown.Piping);
                pipeDelete.Add(pipeOutR.Piping);
                cpm.SetPipeReduceFitting(pipeDelete);
                #region 支路管的连接处理
                // Each tee connector takes its pipe's radius before connecting, so the fitting
                // matches the pipe rather than the family default.
                ct1.Radius = c1.Radius;//调整三通主管大小 以适应水管的大小(防止lineDowm 族直径小于水管）
                ct1.ConnectTo(c1);//三通与水管主管 连接
                if (isRightLine)
                {
                    ct2.Radius = c3.Radius;
                    ct2.ConnectTo(c3);//三通和水管分管 连接
                    ct3.Radius = c5.Radius;//三通与另一侧水管 连接
                    ct3.ConnectTo(c5);
                }
                else
                {
                    ct2.Radius = c5.Radius;
                    ct2.ConnectTo(c5);
                    ct3.Radius = c3.Radius;
                    ct3.ConnectTo(c3);
                }
                #endregion
                fi = fi as FamilyInstance;
                // The tee is moved by a tiny offset, then each of the three pipes is passed to
                // MovePiping. A final Regenerate refreshes the document.
                help.MoveFamilyInstance(fi, new XYZ(0.0001, 0.0001, 0.0001));//画布变动一下 确保变动
                help.MovePiping(pipeDown.Piping);
                help.MovePiping(pipeOutL.Piping);
                help.MovePiping(pipeOutR.Piping);
                doc.Regenerate();//文档刷新
                return fi;
            }
            catch (Exception ex)
            {
                fi = null;
                throw ex;
            }
        }
    }
}
