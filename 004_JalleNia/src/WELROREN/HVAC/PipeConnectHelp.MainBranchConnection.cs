/*
 * Joins pipes in a Revit model with fittings. It connects a branch to a main with a tee or an
 * elbow, and adds a vertical riser when the branch sits far enough below the main's connection
 * height. It also joins two pipes whose plan projections cross, using an elbow, a re-sloped pipe
 * or a new linking pipe. Geometry goes through the PipeExtend and LineExtend wrappers, and model
 * edits go through RevitToolsHelp and fitting helpers of this partial class. doc.Regenerate runs
 * between creating or moving pipes and fitting them, so each fitting step sees updated connector
 * positions. A failure sets connMSG from a string lookup and returns early.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.ApplicationServices;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using JalleNia.CloudFamily.Utils.FamilyHelp;
using JalleNia.CloudFamily.RevitAPI2016;
namespace WELROREN.HVAC
{
    public partial class PipeConnectHelp
    {
        /// <summary>
        /// 生成管道主管与支管间连接
        /// </summary>
        /// <returns></returns>
        private Pipe CreateMainBranchConnection(Pipe pipe1, Pipe pipe2, XYZ pickPoint, ref string connMSG, double branchMinDistance, bool isTee = false, List<FamilySymbol> symList = null)
        {
            // Defaults to the branch passed in. It is replaced only when the branch is split for a
            // tee, so every early return hands back pipe2 itself.
            Pipe outPipe = pipe2;
            var pe1 = new PipeExtend<Pipe>(pipe1);
            var pe2 = new PipeExtend<Pipe>(pipe2);
            Document doc = pipe1.Document;
            double baseSCH = pe1.GetDiameter();
            double refSCH = pe2.GetDiameter();
            // Unbounding the branch axis lets GetProject return the foot of the perpendicular even
            // when it lies beyond the branch's ends.
            LineExtend refLine = new LineExtend(pe2.StartConnector.Origin, pe2.EndConnector.Origin);
            refLine.MakeUnBound();
            LineExtend mainLine = new LineExtend(pe1.StartConnector.Origin, pe1.EndConnector.Origin);

            //确认连接点位置
            XYZ ownerConnPos = GetConnectPoint(pe1, pe2);

            //确认支管底高
            XYZ pipeProject = refLine.GetProject(ownerConnPos);
            // Takes the point on the branch axis and lifts it to the connection height. branchRtDZ
            // is the vertical gap from the branch axis to the corrected point, positive when that
            // point is above the branch.
            XYZ pipeButtomPoint = new XYZ(pipeProject.X, pipeProject.Y, ownerConnPos.Z);
            XYZ pipeRevisedBottomPoint = RevisedConnectZ(ownerConnPos, pipeButtomPoint, branchMinDistance);
            double branchRtDZ = pipeRevisedBottomPoint.Z - pipeProject.Z;
            List<Pipe> updatelist;
            IList<Pipe> newPipes = new List<Pipe>();
            RotateFamilyHelp rotateFamilyHelper = new RotateFamilyHelp();

            //主管向下
            double maxSCH = (double)((baseSCH + refSCH) / 2.0);
            XYZ mainLineStartPoint = pe1.StartConnector.Origin;
            XYZ mainLineEndPoint = pe1.EndConnector.Origin;
            // Rebuilds the main's line with both ends at the connection height, so the on-line
            // test below works in that horizontal plane.
            mainLine = new LineExtend(new XYZ(mainLineStartPoint.X, mainLineStartPoint.Y, ownerConnPos.Z), new XYZ(mainLineEndPoint.X, mainLineEndPoint.Y, ownerConnPos.Z));
            if (Math.Abs(branchRtDZ) <= maxSCH)
            {
                //主管和支管同高
                Pipe mainMaster = pe1.Piping;
                // If the point above the branch is not on the main's flattened line, a new pipe is
                // drawn from the main's end to the branch projection. The main's own diameter is
                // reapplied, the two are joined with an elbow, and the new pipe becomes the piece
                // the branch fitting attaches to.
                if (!mainLine.IsPointOnCurveLine(pipeButtomPoint))
                {
                    //出现超过最大管高的情况
                    Pipe newMainPipe = RevitToolsHelp.NewPipe(pe1.Piping, ownerConnPos, pipeProject);    //生成高的管道
                    ChangePipeSCH(mainMaster, baseSCH);                                                  //原管道的
                    doc.Regenerate();
                    newPipes = new List<Pipe>();
                    newPipes.Add(mainMaster);                                                                //主管
                    newPipes.Add(newMainPipe);                                                               //新生成的高管
                    NewElbowFitting2(newPipes);                                                             //生成弯头
                    mainMaster = newMainPipe;                                                                //重定向源管道为新生成的高管
                }

                // 支管
                if (refLine.IsPointOnLine(pipeProject) && refLine.StartPoint.DistanceTo(pipeProject) >= refSCH * 1.5 && refLine.EndPoint.DistanceTo(pipeProject) >= refSCH * 1.5)
                {
                    // 如果支管投影点在两管道有效区间内，正常打断生成三通
                    updatelist = pe2.Separate(pipeProject);
                    // The branch was split at the projection point only when that point lies on it
                    // and is at least 1.5 branch diameters from each end, for example 0.15 ft for
                    // a 0.1 ft branch. That leaves room on both halves for the tee. Each half is
                    // then moved with MovePiping before regenerating.
                    rotateFamilyHelper.MovePiping(updatelist[0]);
                    rotateFamilyHelper.MovePiping(updatelist[1]);
                    doc.Regenerate();
                    // The returned pipe is the half whose midpoint is farthest from pickPoint.
                    outPipe = getMainPipe(updatelist, pickPoint);
                    newPipes = new List<Pipe>();
                    newPipes.Add(updatelist[0]);
                    newPipes.Add(updatelist[1]);
                    newPipes.Add(mainMaster);
                    // The tee takes the two branch halves plus the main piece, in that order.
                    NewTeeFitting(ref newPipes, true);
                }
                else
                {
                    // 如果支管投影点在两管道有之外，走弯管连接
                    newPipes = new List<Pipe>();
                    // When the projection is off the branch or too close to an end, the whole
                    // branch is joined to the main piece with an elbow instead of a tee.
                    newPipes.Add(pe2.Piping);
                    newPipes.Add(mainMaster);
                    NewElbowFitting2(newPipes);
                }
            }
            else
            {
                // Outside the same-level band, a negative gap means the corrected point lies below
                // the branch axis. Nothing is drawn and only the message is set.
                if (branchRtDZ < 0) // 支管过低
                {
                    connMSG = Lib.GetNewStrByID(33646, "SPMATCH");
                    return outPipe;
                }
                else
                {
                    // A riser is drawn only when the gap is at least 1.5 times the sum of the
                    // diameters. For 0.1 and 0.2 ft that is 0.45 ft; gaps between 0.15 and 0.45 ft
                    // end at the message below.
                    if (branchRtDZ >= (baseSCH + refSCH) * 1.5) // 正常绘制立管
                    {
                        XYZ hightPoint = pipeButtomPoint;
                        Pipe mainMaster = pe1.Piping;
                        Pipe newSubMainPipe;
                        // Same extension as in the same-level case, but the new main piece ends at
                        // the corrected point at connection height instead of at the branch
                        // projection.
                        if (!mainLine.IsPointOnCurveLine(pipeButtomPoint))
                        {
                            // 出现超过最大管高的情况
                            hightPoint = RevisedConnectZ(ownerConnPos, pipeButtomPoint, branchMinDistance);
                            Pipe newMainPipe = RevitToolsHelp.NewPipe(pe1.Piping, ownerConnPos, hightPoint);            // 生成高的管道
                            ChangePipeSCH(mainMaster, baseSCH);                                                         // 原管道的
                            doc.Regenerate();
                            newPipes = new List<Pipe>();
                            newPipes.Add(mainMaster);                                                                       // 主管
                            newPipes.Add(newMainPipe);                                                                      // 新生成的高管
                            NewElbowFitting2(newPipes);                                                                     // 生成弯头
                            mainMaster = newMainPipe;                                                                       // 重定向源管道为新生成的高管
                        }
                        //生成支立管 
                        newSubMainPipe = RevitToolsHelp.NewPipe(pe1.Piping, hightPoint, pipeProject);  // 新生成的立管管道
                        // The riser runs from hightPoint to the branch projection. It is created
                        // from the main's pipe, resized to the main's diameter, and moved before
                        // regenerating. It is then joined to the main piece with an elbow.
                        ChangePipeSCH(newSubMainPipe, baseSCH);                                                        // 调整口径
                        rotateFamilyHelper.MovePiping(newSubMainPipe);                                                 // 立管偏移
                        doc.Regenerate();
                        newPipes = new List<Pipe>();
                        newPipes.Add(mainMaster);                                                                          // 主管
                        newPipes.Add(newSubMainPipe);
                        NewElbowFitting2(newPipes);
                        // 支管
                        if (refLine.IsPointOnLine(pipeProject) && refLine.StartPoint.DistanceTo(pipeProject) >= refSCH * 1.5 &&
                            refLine.EndPoint.DistanceTo(pipeProject) >= refSCH * 1.5)
                        {
                            // 如果支管投影点在两管道有效区间内，正常打断生成三通
                            updatelist = pe2.Separate(pipeProject);
                            // Same tee rule as the same-level case: the branch was split at the
                            // projection, and here the riser takes the main's place as the tee's
                            // third pipe.
                            rotateFamilyHelper.MovePiping(updatelist[0]);
                            rotateFamilyHelper.MovePiping(updatelist[1]);
                            doc.Regenerate();

                            outPipe = getMainPipe(updatelist, pickPoint);

                            newPipes = new List<Pipe>();
                            newPipes.Add(updatelist[0]);
                            newPipes.Add(updatelist[1]);
                            newPipes.Add(newSubMainPipe);
                            NewTeeFitting(ref newPipes, true);
                        }
                        else
                        {
                            // 如果支管投影点在两管道有之外，走弯管连接
                            newPipes = new List<Pipe>();
                            // Branch projection unusable for a tee, so the riser and the branch
                            // are joined with an elbow.
                            newPipes.Add(pe2.Piping);
                            newPipes.Add(newSubMainPipe);
                            NewElbowFitting2(newPipes);
                        }
                    }
                    else // 主管道无法打断，支管道无法爬升至主管标高
                    {
                        connMSG = Lib.GetNewStrByID(33614, "SPMATCH");//支管无法爬升至主管道底高
                        return outPipe;
                    }
                }
            }
            return outPipe;
        }

        /// <summary>
        /// 获取主管道端点作为连接点
        /// </summary>
        /// <param name="pipe1"></param>
        /// <param name="pipe2"></param>
        /// <returns></returns>
        private XYZ GetConnectPoint(PipeExtend<Pipe> pipe1, PipeExtend<Pipe> pipe2)
        {
            // Picks whichever end of the main lies closer to the branch's unbounded axis; a tie
            // goes to EndPoint. For example, if the start is 2 ft from the axis and the end 5 ft,
            // the start is returned.
            XYZ pickPoint = null;

            LineExtend ownerLine = new LineExtend(pipe1.StartConnector.Origin, pipe1.EndConnector.Origin);
            LineExtend otherLine = new LineExtend(pipe2.StartConnector.Origin, pipe2.EndConnector.Origin);
            otherLine.MakeUnBound();
            pickPoint = otherLine.GetDistance(ownerLine.EndPoint) > otherLine.GetDistance(ownerLine.StartPoint) ? ownerLine.StartPoint : ownerLine.EndPoint;
            return pickPoint;
        }

        //获取管道直径
        private double GetPipeDiameter(Pipe pipe)
        {
            // Reads the built-in diameter parameter in Revit's internal length units (feet).
            double res = 0.0;
            Document doc = pipe.Document;
            Parameter para = pipe.get_Parameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM);
            res = para.AsDouble();
            return res;
        }

        /// <summary>
        /// 获取距离连接点最远的管道
        /// </summary>
        /// <param name="pipes"></param>
        /// <param name="pickPoint"></param>
        /// <returns></returns>
        private Pipe getMainPipe(List<Pipe> pipes, XYZ pickPoint)
        {
            // Keeps the pipe whose midpoint is farthest from pickPoint. The strict comparison
            // keeps the first of tied pipes, and the result is null for an empty list or when
            // every midpoint coincides with pickPoint.
            Pipe outPipe = null;
            double length = 0.0;
            foreach (Pipe p in pipes)
            {
                var pe = new PipeExtend<Pipe>(p);
                XYZ midpoint = (pe.StartConnector.Origin.Add(pe.EndConnector.Origin)).Divide(2.0);
                if (midpoint.DistanceTo(pickPoint) > length)
                {
                    length = midpoint.DistanceTo(pickPoint);
                    outPipe = p;
                }
            }
            return outPipe;
        }

        /// <summary>
        /// 根据主管道的线选择待绘制方向
        /// </summary>
        /// <param name="ownerPipe"></param>
        /// <param name="otherPipe"></param>
        /// <param name="pickPoint"></param>
        /// <returns></returns>
        private Pipe GetDrawDirectionPipe(Pipe ownerPipe, Pipe otherPipe, XYZ pickPoint)
        {
            // Gathers the pipes reached from both inputs through ExtendToConnectedPipes. It keeps
            // those parallel or antiparallel to otherPipe within a 0.0001 tolerance, excluding
            // ownerPipe itself.
            Pipe outPipe = null;
            IList<Pipe> pipes = new List<Pipe>();
            List<PipeExtend<Pipe>> outList = new List<PipeExtend<Pipe>>();
            PipeExtend<Pipe> otherPE = new PipeExtend<Pipe>(otherPipe);
            XYZ otherP = (otherPE.StartConnector.Origin.Subtract(otherPE.EndConnector.Origin)).Normalize();
            outList.Add(new PipeExtend<Pipe>(ownerPipe));
            outList.Add(new PipeExtend<Pipe>(otherPipe));
            ExtendToConnectedPipes(outList, otherPipe.Document, ref pipes, false, 0.0, null);
            List<PipeExtend<Pipe>> findPipe = new List<PipeExtend<Pipe>>();
            PipeExtend<Pipe> owner = new PipeExtend<Pipe>(ownerPipe);
            foreach (Pipe p in pipes)
            {
                PipeExtend<Pipe> pipeExtend = new PipeExtend<Pipe>(p);
                XYZ pipex = (pipeExtend.StartConnector.Origin.Subtract(pipeExtend.EndConnector.Origin)).Normalize();
                if (pipex.IsAlmostEqualTo(otherP, 0.0001) || pipex.IsAlmostEqualTo(-1 * otherP, 0.0001))
                {
                    if (owner.Piping.UniqueId != pipeExtend.Piping.UniqueId)
                    {
                        findPipe.Add(pipeExtend);
                    }
                }
            }
            // Only exactly two parallel candidates give a direction. Of those, the one whose
            // midpoint is farther from pickPoint is returned, and a tie returns the second; fewer
            // or more candidates return null.
            if (findPipe.Count <= 1)
            {
                outPipe = null;
            }
            else
            {
                if (findPipe.Count == 2)
                {
                    XYZ m1 = findPipe[0].StartConnector.Origin.Add(findPipe[0].EndConnector.Origin).Divide(2.0);
                    XYZ m2 = findPipe[1].StartConnector.Origin.Add(findPipe[1].EndConnector.Origin).Divide(2.0);
                    outPipe = pickPoint.DistanceTo(m1) > m2.DistanceTo(pickPoint) ? findPipe[0].Piping : findPipe[1].Piping;
                }
                else
                {
                    outPipe = null;
                }
            }
            return outPipe;
        }

        /// <summary>
        /// Three-pipe form of the search above: the direction comes from pipe3, both pipe1 and
        /// pipe2 are excluded from the candidates, and the same exactly-two rule picks the one
        /// farther from pickPoint.
        /// </summary>
        private Pipe GetDrawDirectionPipe(Pipe pipe1, Pipe pipe2, Pipe pipe3, XYZ pickPoint)
        {
            Pipe outPipe = null;
            IList<Pipe> pipes = new List<Pipe>();
            List<PipeExtend<Pipe>> outList = new List<PipeExtend<Pipe>>();
            PipeExtend<Pipe> otherPE = new PipeExtend<Pipe>(pipe3);
            XYZ otherP = (otherPE.StartConnector.Origin.Subtract(otherPE.EndConnector.Origin)).Normalize();
            outList.Add(new PipeExtend<Pipe>(pipe1));
            outList.Add(new PipeExtend<Pipe>(pipe2));
            outList.Add(new PipeExtend<Pipe>(pipe3));
            ExtendToConnectedPipes(outList, pipe3.Document, ref pipes, false, 0.0, null);
            List<PipeExtend<Pipe>> findPipe = new List<PipeExtend<Pipe>>();
            PipeExtend<Pipe> owner = new PipeExtend<Pipe>(pipe1);
            PipeExtend<Pipe> owner2 = new PipeExtend<Pipe>(pipe2);
            foreach (Pipe p in pipes)
            {
                PipeExtend<Pipe> pipeExtend = new PipeExtend<Pipe>(p);
                XYZ pipex = (pipeExtend.StartConnector.Origin.Subtract(pipeExtend.EndConnector.Origin)).Normalize();
                if (pipex.IsAlmostEqualTo(otherP, 0.0001) || pipex.IsAlmostEqualTo(-1 * otherP, 0.0001))
                {
                    if (owner.Piping.UniqueId != pipeExtend.Piping.UniqueId && owner2.Piping.UniqueId != pipeExtend.Piping.UniqueId)
                    {
                        findPipe.Add(pipeExtend);
                    }
                }
            }
            if (findPipe.Count <= 1)
            {
                outPipe = null;
            }
            else
            {
                if (findPipe.Count == 2)
                {
                    XYZ m1 = findPipe[0].StartConnector.Origin.Add(findPipe[0].EndConnector.Origin).Divide(2.0);
                    XYZ m2 = findPipe[1].StartConnector.Origin.Add(findPipe[1].EndConnector.Origin).Divide(2.0);
                    outPipe = pickPoint.DistanceTo(m1) > m2.DistanceTo(pickPoint) ? findPipe[0].Piping : findPipe[1].Piping;
                }
                else
                {
                    outPipe = null;
                }
            }
            return outPipe;
        }

        /// <summary>
        /// 新建管道
        /// </summary>
        /// <param name="master"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        private Pipe NewSizedPipe(Pipe master, XYZ p1, XYZ p2, double sch)
        {
            // Creates a pipe between the two points from the master pipe, then sets its diameter
            // to sch.
            Pipe newPipe = RevitToolsHelp.NewPipe(master, p1, p2);
            ChangePipeSCH(newPipe, sch);
            return newPipe;
        }
        /// <summary>
        /// 管道自动抬升连接
        /// </summary>
        /// <param name="pipe1">竖向支管</param>
        /// <param name="pipe2">横向主管</param>
        /// <param name="connMSG">连接消息</param>
        /// <returns></returns>
        public IList<Pipe> ElbowSlopePipeConnector(Pipe pipe1, Pipe pipe2, ref string connMSG)
        {
            // Null stays the result on every failure; only a connection that is drawn returns a
            // list.
            IList<Pipe> outList = null; //return
            if (pipe1 == null || pipe2 == null)
            { // 数据无效
                connMSG = Lib.GetNewStrByID(33730, "SPMATCH");//数据无效
                return outList;
            }
            Document doc = pipe1.Document;
            // 提取管道端点数据
            var pe1 = new PipeExtend<Pipe>(pipe1);
            XYZ p1startPoint = pe1.StartConnector.Origin;
            XYZ p1endPoint = pe1.EndConnector.Origin;
            var pe2 = new PipeExtend<Pipe>(pipe2);
            XYZ p2startPoint = pe2.StartConnector.Origin;
            XYZ p2endPoint = pe2.EndConnector.Origin;
            // 判断管道投影面求交
            LineExtend p1Line = new LineExtend(new XYZ(p1startPoint.X, p1startPoint.Y, 0), new XYZ(p1endPoint.X, p1endPoint.Y, 0));
            // Both axes are flattened to Z = 0 and unbounded, so they can meet in plan even when
            // the pipes stop short of each other. The intersection tolerance 10 / 304.8 is 10 mm
            // in feet.
            p1Line.MakeUnBound();
            LineExtend p2Line = new LineExtend(new XYZ(p2startPoint.X, p2startPoint.Y, 0), new XYZ(p2endPoint.X, p2endPoint.Y, 0));
            p2Line.MakeUnBound();
            XYZ interPoint = p1Line.IntersectionPoint(p2Line.Line, 10 / 304.8);
            if (interPoint == null)
            {
                connMSG = Lib.GetNewStrByID(33752, "SPMATCH");//管道没有平面投影交点，无法绘制
                return outList;
            }
            LineExtend p1LineReal = new LineExtend(p1startPoint, p1endPoint);
            p1LineReal.MakeUnBound();
            LineExtend p2LineReal = new LineExtend(p2startPoint, p2endPoint);
            p2LineReal.MakeUnBound();
            // Projecting the plan crossing back onto each real 3D axis gives the point on each
            // pipe above or below the crossing. dDist is the distance between those two points.
            XYZ p1projectPoint = p1LineReal.GetProject(interPoint);
            XYZ p2projectPoint = p2LineReal.GetProject(interPoint);
            // 求交点，判断是否无需连接/弯头/斜管连接
            double dDist = p1projectPoint.DistanceTo(p2projectPoint);
            // Each pipe uses its end nearer the crossing. If pipe1's start is 3 ft from its
            // projected point and its end is 1 ft away, the end connector is used.
            Autodesk.Revit.DB.Connector conn1 = p1startPoint.DistanceTo(p1projectPoint) > p1endPoint.DistanceTo(p1projectPoint) ? pe1.EndConnector.Connector : pe1.StartConnector.Connector;
            Autodesk.Revit.DB.Connector conn2 = p2startPoint.DistanceTo(p2projectPoint) > p2endPoint.DistanceTo(p2projectPoint) ? pe2.EndConnector.Connector : pe2.StartConnector.Connector;
            double pipe1Diameter = pe1.GetDiameter();
            double pipe2Diameter = pe2.GetDiameter();
            // Within 5 mm the two near-end connectors are joined directly with an elbow.
            if (dDist <= 5 / 304.8)
            {
                doc.Create.NewElbowFitting(conn1, conn2);
                outList = new List<Pipe>();
                outList.Add(pipe1);
                outList.Add(pipe2);
                return outList;
            }
            else if (dDist <= pipe1Diameter / 2 + pipe2Diameter / 2)
            {
                // When the gap is no more than half the sum of the diameters (0.15 ft for 0.1 and
                // 0.2 ft pipes), pipe1 is re-sloped. Its far end stays put and its near end moves
                // to the point on pipe2, which it then joins through UpdatePipeBranchConn.
                XYZ pick = p1startPoint.DistanceTo(p1projectPoint) > p1endPoint.DistanceTo(p1projectPoint) ? p1startPoint : p1endPoint;
                RevitToolsHelp.ChangePipeSlop(ref pipe1, pick, p2projectPoint);
                doc.Regenerate();
                UpdatePipeBranchConn(pipe1, pipe2, p2projectPoint, p2projectPoint);   //向主管延伸
                outList = new List<Pipe>();
                outList.Add(pipe1);
                outList.Add(pipe2);
                return outList;
            }
            else if (dDist <= pipe1Diameter + pipe2Diameter)
            {
                // A gap between half and the full sum of the diameters leaves no room for either
                // re-sloping or a linking pipe, so only the message is set and the model is
                // untouched.
                connMSG = Lib.GetNewStrByID(33792, "SPMATCH");//管道平面投影交点附件，无法绘制弯头可能性
                return outList;
            }
            else
            {
                // 生成新管道
                Pipe newPipe = RevitVersionExtension.CreatPipe(doc, GetPipingSystemType(pipe1), GetPipeType(pipe1), doc.ActiveView.GenLevel, p1projectPoint, p2projectPoint, pipe1Diameter);
                doc.Regenerate();
                UpdatePipeBranchConn(newPipe, pipe1, p1projectPoint, p1projectPoint);   //向主管延伸
                UpdatePipeBranchConn(newPipe, pipe2, p2projectPoint, p2projectPoint);   //向主管延伸
                outList = new List<Pipe>();
                outList.Add(pipe1);
                outList.Add(pipe2);
                return outList;
            }
        }

        /// <summary>
        /// 管道自动抬升连接
        /// </summary>
        /// <param name="pipe1">竖向支管</param>
        /// <param name="pipe2">横向主管</param>
        /// <param name="connMSG">连接消息</param>
        /// <returns></returns>
        public IList<Pipe> TeeSlopePipeConnector(Pipe pipe1, Pipe pipe2, Pipe pipe3, ref string connMSG)
        {
            // Collects the three pipes and the tee family symbol named by ConnectPipeManage for
            // the tee style. The symbol lookup and NewTeeFittingConn can each set connMSG.
            IList<Pipe> outList = null; //return
            IList<Pipe> newPipes = new List<Pipe>();
            newPipes.Add(pipe1);
            newPipes.Add(pipe2);
            newPipes.Add(pipe3);
            ConnectPipeManage connectPipeManage = new ConnectPipeManage();
            string symbolName = connectPipeManage.GetFamilySymbolName(ConnectPipeStyle.Tee);
            var symbol = connectPipeManage.GetFamilySymbolByName(symbolName, pipe1.Document, ref connMSG);
            NewTeeFittingConn(newPipes, symbol, ref connMSG);

            return outList;
        }

        private PipingSystemType GetPipingSystemType(Pipe pipe)
        {
            // The system type is looked up through the type id of the pipe's MEP system.
            PipingSystemType pst = null;
            PipingSystem system = pipe.MEPSystem as PipingSystem;
            pst = pipe.Document.GetElement(system.GetTypeId()) as PipingSystemType;
            return pst;
        }

        private PipeType GetPipeType(Pipe pipe)
        {
            return pipe.PipeType;
        }

        /// <summary>
        /// 获取管道与族连接管道系统匹配类型
        /// </summary>
        /// <param name="pipe"></param>
        /// <param name="fi"></param>
        /// <returns></returns>
        public PipeSystemType GetConnPipeSystemType(Pipe pipe, FamilyInstance fi)
        {
            // Uses the pipe's first end connector, in connector-set order, as the sample for
            // system type. Undefined is returned when the family has no matching free connector.
            Connector conn1 = getPipeConnectors(pipe)[0];
            Connector mConn = GetMatchedConnector(conn1, fi);
            if (mConn == null)
            {
                return PipeSystemType.UndefinedSystemType;
            }
            else
            {
                return mConn.PipeSystemType;
            }
        }

        /// <summary>
        /// 获取匹配的族连接件
        /// </summary>
        /// <param name="pipeConn"></param>
        /// <param name="fi"></param>
        /// <returns></returns>
        public Connector GetMatchedConnector(Connector pipeConn, FamilyInstance fi)
        {
            Connector outConn = null;
            IList<Connector> fiConns = getFiConnectors(fi, Domain.DomainPiping);
            foreach (var fiConn in fiConns)
            {
                // By operator precedence, a family connector matches on an equal system type, or
                // on OtherPipe when the pipe is neither hydronic supply nor hydronic return. In
                // both cases the connector must also be unconnected, and the first match in
                // iteration order wins.
                if ((fiConn.PipeSystemType == pipeConn.PipeSystemType || fiConn.PipeSystemType == PipeSystemType.OtherPipe && pipeConn.PipeSystemType != PipeSystemType.SupplyHydronic && pipeConn.PipeSystemType != PipeSystemType.ReturnHydronic) && !fiConn.IsConnected)
                {
                    outConn = fiConn;
                    break;
                }
            }
            return outConn;
        }

        /// <summary>
        /// 获取族管道连接件的集合
        /// </summary>
        /// <param name="fi"></param>
        /// <param name="dm"></param>
        /// <returns></returns>
        private IList<Connector> getFiConnectors(FamilyInstance fi, Domain dm)
        {
            // A null instance yields an empty list. Otherwise only connectors of the requested
            // domain are kept, in iteration order.
            ConnectorSetIterator cSetInter = null;
            IList<Connector> outList = new List<Connector>();
            if (fi != null)
            {
                cSetInter = fi.MEPModel.ConnectorManager.Connectors.ForwardIterator();
                while (cSetInter.MoveNext())
                {
                    Connector conn = cSetInter.Current as Connector;
                    if (conn != null)
                    {
                        if (conn.Domain == dm)
                        {
                            outList.Add(conn);
                        }
                    }
                }
            }
            return outList;
        }

        /// <summary>
        /// 获取管道端点连接件的集合
        /// </summary>
        /// <param name="pipe"></param>
        /// <returns></returns>
        private IList<Connector> getPipeConnectors(Pipe pipe)
        {
            // Only End connectors are kept, so the list holds the pipe's open ends in
            // connector-set order.
            IList<Connector> conns = new List<Connector>();
            ConnectorSetIterator cSetInter = pipe.ConnectorManager.Connectors.ForwardIterator();
            while (cSetInter.MoveNext())
            {
                Connector conn = cSetInter.Current as Connector;
                if (conn != null && conn.ConnectorType == ConnectorType.End)
                {
                    conns.Add(conn);
                }
            }
            return conns;
        }
    }
}
