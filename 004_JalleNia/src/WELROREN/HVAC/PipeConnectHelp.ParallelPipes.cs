/*
 * Part of the PipeConnectHelp partial class: it joins pipes in a Revit document to an equipment
 * instance's piping connectors and to other pipes by placing elbows, tees and crosses.
 * ConnectPipeToTargetPipe flattens both pipes onto the XY plane and picks a strategy from the
 * target's slope and whether the two pipes are parallel in plan. Each strategy projects a
 * connection point onto the unbounded target line and measures the offset there. A near-zero
 * offset gets a direct joint, a large offset gets a riser or sloped run, and an offset in between
 * is refused. Where the projection sits well inside the target, the target is split and teed;
 * otherwise an elbow meets the target's end. All edits happen in the caller's open transaction,
 * and new pipes are regenerated before fittings are attached to their connectors.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using System.Runtime.CompilerServices;
using JalleNia.CloudFamily.Utils.ConnectHelp;
using Autodesk.Revit.DB.Structure;
using System.Drawing;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using JalleNia.CloudFamily.Utils.FamilyHelp;
using JalleNia.CloudFamily.Utils;


namespace WELROREN.HVAC
{
    /// <summary>
    /// 管道连接设施/机电设备 工具类
    /// </summary>
    public partial class PipeConnectHelp
    {

        #region Public method 



        /// <summary>
        /// 将NewPipe管道连接到设施、机电设施-设备上
        /// </summary>
        /// <param name="familyInstance"> 选择的设施 族实例（泵 冷却塔之类的） </param>
        /// <param name="pipes">  选择的管道  </param>
        /// <param name="equipmentType">  选择的设备类型：  泵、冷却塔之类 </param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool NewBeatchPipeEquipment(FamilyInstance familyInstance, ref IList<Pipe> pipes, int equipmentType = 0)
        {
            var result = false;
            // Stays null until the sub-transaction is created, so the finally block rolls back
            // only one that actually exists.
            SubTransaction subtrans = null;

            try
            {
                // The exception names "pipes or equipmentType", but the check covers pipes and
                // familyInstance; equipmentType is passed on unchecked.
                if (pipes == null || pipes.Count < 1 || familyInstance == null)
                {
                    throw new ArgumentNullException("pipes or equipmentType", "参数为空");
                }
                // Every later edit and the sub-transaction use the first pipe's document.
                Document doc = pipes[0].Document;


                ConnectHelper connectHelper = new ConnectHelper();
                // Only the instance's connectors in the piping domain are collected; these are the
                // candidates the pipes get attached to.
                IList<Connector> conns = connectHelper.GetHYElementConnector(familyInstance, Domain.DomainPiping); //获取设施上的连接件


                IList<PipeExtend<Pipe>> list_pip = new List<PipeExtend<Pipe>>();
                // Revit only lets a SubTransaction start inside a Transaction that is already open
                // on the same document, so the caller must have one running.
                subtrans = new SubTransaction(doc);
                subtrans.Start();
                //获取 此设备  连接的 链接信息     他的连接件类型
                list_pip = GetConnectorDict(conns, pipes,  doc, equipmentType);
                if (list_pip == null) return false;
                // pipes is passed by ref, so any list newAndConnectEquipment puts in its place
                // reaches this method's caller.
                result = newAndConnectEquipment(list_pip, doc, ref pipes, false, 0, null);
                subtrans.Commit();
                return result;
            }
            catch (Exception ex)
            {
                result = false;
                throw ex;
            }
            finally
            {
                if (subtrans != null)
                {
                    if (TransactionStatus.Committed != subtrans.GetStatus())
                    {
                        subtrans.RollBack();
                    }
                }
            }

        }



        #endregion

        #region  PrivateMethod

        /// <summary>
        ///  获取族实例 的坐标原点
        /// </summary>
        /// <param name="equipment"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private XYZ getOrigin(FamilyInstance equipment)
        {
            XYZ reValue = null;

            // Instances placed by a curve, or with no location, are not a LocationPoint, so the
            // method returns null for them.
            LocationPoint p = equipment.Location as LocationPoint;
            if (p != null)
            {
                reValue = p.Point;
            }

            return reValue;
        }

        /// <summary>
        ///  获取 没有被链接 的链接件
        /// </summary>
        /// <param name="conns"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<Connector> getNonConnectedConn(IList<Connector> conns)
        {
            List<Connector> reValue = new List<Connector>();
            // Input order is kept; an empty list gives an empty result, and a null list throws
            // from the foreach.
            foreach (Connector item in conns)
            {
                // Null entries and connectors that already have a partner are both skipped, so
                // only free connectors are returned.
                if (item == null) continue;
                else if (item.IsConnected)
                {
                    continue;
                }
                reValue.Add(item);
            }
            return reValue;
        }

        /// <summary>
        /// 根据给定坐标和管段，生成连接
        /// </summary>
        /// <param name="pipeA">管段A</param>
        /// <param name="pipeB">管段B</param>
        /// <param name="pipeC">管段C</param>
        /// <param name="sourcePoint">给定坐标点</param>
        /// <param name="errorInfo">错误信息</param>
        /// <returns>返回管段</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Pipe ConnectTwoParallelPipes(Pipe pipeA, Pipe pipeB, ref Pipe pipeC, XYZ sourcePoint, ref string errorInfo)
        {
            // Pipes A and B form a collinear main and pipe C is a level branch perpendicular to
            // it; the method joins them with a cross, a tee or a riser. Each refusal returns null
            // and explains why in errorInfo.
            Pipe result = null;
            Document doc = pipeA.Document;
            PipeExtend<Pipe> pipeExA = new PipeExtend<Pipe>(pipeA);
            PipeExtend<Pipe> pipeExB = new PipeExtend<Pipe>(pipeB);
            PipeExtend<Pipe> pipeExC = new PipeExtend<Pipe>(pipeC);

            double diaNamterA = pipeExA.GetDiameter();
            double diaNamterB = pipeExB.GetDiameter();
            double diaNamterC = pipeExC.GetDiameter();


            // Only a positive slope is rejected, so a level pipe C passes this check.
            if (GetPipeSlope(pipeC) > 0)
            {
                errorInfo = "管段C有坡度!";
                return result;
            }
            if (pipeExA.IsPipingOnLine(pipeExB.Piping) == false)
            {
                errorInfo = "管段A、B不在同一条直线上!";
                return result;
            }

            // lineC runs from C's end connector to its start; the projection below does not depend
            // on which way the line points.
            LineExtend lineA = new LineExtend(pipeExA.StartConnector.Origin, pipeExA.EndConnector.Origin);
            LineExtend lineC = new LineExtend(pipeExC.EndConnector.Origin, pipeExC.StartConnector.Origin);
            if (lineC.IsVertical(lineA.Line) == false)
            {
                errorInfo = "管段A与管段C不垂直!";
                return result;
            }
            // Unbounding lets the projection land beyond C's physical ends, so a main that lies
            // past C is still found.
            lineC.MakeUnBound();

            // Both points share X and Y, so distanceii is purely the height gap between the main's
            // level and C. Example: projection at Z 10 ft with A's start at Z 12 ft gives 2 ft.
            XYZ intersectionPoint = lineC.GetProject(lineA.StartPoint);
            XYZ insertPoint = new XYZ(intersectionPoint.X, intersectionPoint.Y, lineA.StartPoint.Z);
            double distanceii = intersectionPoint.DistanceTo(insertPoint);//距离
            List<Pipe> retPipe = null;
            IList<Pipe> connPipes = new List<Pipe>();
            RotateFamilyHelp rotateFamilyHelp = new RotateFamilyHelp();

            // Revit works in feet, so 5.0/304.8 (about 0.0164 ft) is 5 mm. Within that gap, A/B
            // and C count as the same level and are joined without a riser.
            if (distanceii < 5.0 / 304.8)
            {
                // C is split only when the projection lies on C and more than 1.5 diameters from
                // each end. Example: with C's diameter at 0.2 ft, each side needs over 0.3 ft,
                // which leaves room for the fitting.
                if (lineC.IsPointOnLine(intersectionPoint) && lineC.StartPoint.DistanceTo(intersectionPoint) > diaNamterC * 1.5 && lineC.EndPoint.DistanceTo(intersectionPoint) > diaNamterC * 1.5)
                {
                    // In this split case result becomes whichever half ConnectTwoPipes
                    // returns for sourcePoint.
                    retPipe = pipeExC.Separate(intersectionPoint);
                    rotateFamilyHelp.MovePiping(retPipe[0]);
                    rotateFamilyHelp.MovePiping(retPipe[1]);
                    // Regenerating after the split and moves updates the new pieces' connector
                    // positions before the cross looks for them.
                    doc.Regenerate();
                    result = ConnectTwoPipes(retPipe, sourcePoint);
                    connPipes = new List<Pipe>();
                    connPipes.Add(retPipe[0]);
                    connPipes.Add(retPipe[1]);
                    connPipes.Add(pipeExA.Piping);
                    connPipes.Add(pipeExB.Piping);
                    // The two halves of C plus A and B make four pipes, so a four-way cross joins
                    // them at one point.
                    NewCrossFitting(ref connPipes, true);
                }
                else
                {
                    // When C cannot be split, its end meets the main and a tee joins A, B and C.
                    connPipes = new List<Pipe>();
                    connPipes.Add(pipeExA.Piping);
                    connPipes.Add(pipeExB.Piping);
                    connPipes.Add(pipeExC.Piping);
                    NewTeeFitting(ref connPipes, true);
                    result = pipeC;
                }
            }
            else if (distanceii > (diaNamterA + diaNamterC) * 1.5)
            {
                if (lineC.IsPointOnLine(intersectionPoint) && lineC.StartPoint.DistanceTo(intersectionPoint) > diaNamterC * 1.5 && lineC.EndPoint.DistanceTo(intersectionPoint) > diaNamterC * 1.5)
                {
                    retPipe = pipeExC.Separate(intersectionPoint);
                    rotateFamilyHelp.MovePiping(retPipe[0]);
                    rotateFamilyHelp.MovePiping(retPipe[1]);
                    doc.Regenerate();
                    result = ConnectTwoPipes(retPipe, sourcePoint);
                    // The riser is a vertical pipe from the main's level down or up to C's level.
                    // It is created from pipeA's settings and sized to A's diameter.
                    Pipe runpipe = RevitToolsHelp.NewPipe(pipeA, insertPoint, intersectionPoint);
                    SetPipeDiameter(runpipe, diaNamterA);
                    rotateFamilyHelp.MovePiping(runpipe);
                    connPipes = new List<Pipe>();
                    connPipes.Add(retPipe[0]);
                    connPipes.Add(retPipe[1]);
                    connPipes.Add(runpipe);
                    // The first tee sits on C's split halves with the riser as branch; the second
                    // tee below joins the riser to A and B at the main.
                    NewTeeFitting(ref connPipes, true);
                    connPipes = new List<Pipe>();
                    connPipes.Add(pipeExA.Piping);
                    connPipes.Add(pipeExB.Piping);
                    connPipes.Add(runpipe);
                    bool bret = NewTeeFitting(ref connPipes, true);
                }
                else
                {
                    // C's end is too close to the projection to split, so the riser meets C
                    // through an elbow instead of a tee.
                    Pipe retPipeA = RevitToolsHelp.NewPipe(pipeA, insertPoint, intersectionPoint);
                    SetPipeDiameter(retPipeA, diaNamterA);
                    rotateFamilyHelp.MovePiping(retPipeA);
                    connPipes = new List<Pipe>();
                    connPipes.Add(retPipeA);
                    connPipes.Add(pipeExC.Piping);
                    NewElbowFitting(connPipes, true);
                    result = pipeC;
                    connPipes = new List<Pipe>();
                    connPipes.Add(pipeExA.Piping);
                    connPipes.Add(pipeExB.Piping);
                    connPipes.Add(retPipeA);
                    NewTeeFitting(ref connPipes, true);
                }
            }
            else
            {
                // Gap too large for a direct joint and too small for a riser: nothing is created,
                // and pipeC is returned unchanged.
                result = pipeC;
            }
            // pipeC receives result through ref. In the two tee-only branches no split happens and
            // result is pipeC itself, so the caller keeps its reference there.
            pipeC = result;
            return result;
        }


        /// <summary>
        /// 根据目标管段坡度及两管段方向，选择连接方式
        /// </summary>
        /// <param name="curPipe">基准管段</param>
        /// <param name="targetPipe">需要连接的管段（返回连接后的管段）</param>
        /// <param name="sourcePoint">给定坐标点</param>
        /// <param name="errorInfo">错误信息</param>
        /// <param name="runHeightRatio">走线高度的比例</param>
        /// <param name="beReginerate"></param>
        /// <param name="symbols">三通，四通异径规格</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConnectPipeToTargetPipe(Pipe curPipe, ref Pipe targetPipe, XYZ sourcePoint, ref string errorInfo, double runHeightRatio, bool beReginerate = false, List<FamilySymbol> symbols = null)
        {
            // Either pipe being null ends the call with errorInfo set and targetPipe untouched.
            if (curPipe == null || targetPipe == null)
            {
                errorInfo = "参数不能为空";
                return;
            }
            PipeExtend<Pipe> CurPipeEx = new PipeExtend<Pipe>(curPipe);
            PipeExtend<Pipe> TargetPipeEx = new PipeExtend<Pipe>(targetPipe);
            XYZ sPoint = CurPipeEx.StartConnector.Origin;
            XYZ ePoint = CurPipeEx.EndConnector.Origin;
            XYZ tsPoint = TargetPipeEx.StartConnector.Origin;
            XYZ tePoint = TargetPipeEx.EndConnector.Origin;

            // Z is dropped so that parallelism is judged in plan only; a sloped target can
            // therefore count as parallel to a level pipe.
            XYZ CurPipeStartPoint = new XYZ(sPoint.X, sPoint.Y, 0);
            XYZ CurPipeEndPoint = new XYZ(ePoint.X, ePoint.Y, 0);
            XYZ TargetPipeStartPoint = new XYZ(tsPoint.X, tsPoint.Y, 0);
            XYZ TargetPipeEndPoint = new XYZ(tePoint.X, tePoint.Y, 0);

            LineExtend CurlinePipeEx = new LineExtend(CurPipeStartPoint, CurPipeEndPoint);
            LineExtend TargetlinePipeEx = new LineExtend(TargetPipeStartPoint, TargetPipeEndPoint);
            // The slope is tested for exact zero, so any nonzero slope sends the target to the
            // slope-aware strategies.
            double Slope = GetPipeSlope(targetPipe);
            if (Slope == 0)
            {
                // Directions within 0.0001 count as parallel; targetPipe is replaced with whatever
                // pipe the chosen strategy returns, often one half of a split target.
                if (TargetlinePipeEx.IsParallel(CurlinePipeEx.Line, 0.0001))
                    targetPipe = ConnectTwoParallelPipesEX(CurPipeEx, TargetPipeEx, sourcePoint, ref errorInfo, beReginerate, symbols);
                else
                    targetPipe = ConnectTwoPerpendicularPipesEX(CurPipeEx.Piping, TargetPipeEx.Piping, sourcePoint, ref errorInfo, beReginerate, symbols);
            }
            else
            {
                // runHeightRatio becomes the slopeValue that decides how far the connecting run
                // drops over its horizontal length.
                if (TargetlinePipeEx.IsParallel(CurlinePipeEx.Line, 0.0001))
                    targetPipe = ConnectTwoParallelPipesBySlope(CurPipeEx, TargetPipeEx, sourcePoint, ref errorInfo, runHeightRatio, beReginerate, symbols);
                else
                    targetPipe = ConnectTwoPerpendicularPipes(CurPipeEx.Piping, TargetPipeEx.Piping, sourcePoint, ref errorInfo, runHeightRatio, beReginerate, symbols);
            }
        }


        /// <summary>
        /// 根据距离判断转换弯头 三通连接方法 （平行状态）
        /// </summary>
        /// <param name="CurPipeEx"></param>
        /// <param name="TargetPipeEx"></param>
        /// <param name="sourcePoint"></param>
        /// <param name="errorInfo"></param>
        /// <param name="beReginerate"></param>
        /// <param name="symbols"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Pipe ConnectTwoParallelPipesEX(PipeExtend<Pipe> CurPipeEx, PipeExtend<Pipe> TargetPipeEx, XYZ sourcePoint, ref string errorInfo, bool beReginerate = false, List<FamilySymbol> symbols = null)
        {
            // Defaults to the target itself, so a refusal or an unsplit elbow joint still gives
            // the caller a valid pipe.
            Pipe RetPipe = TargetPipeEx.Piping;
            XYZ ConnPoint = null;
            Document doc = CurPipeEx.Piping.Document;

            // The free end of the current pipe is the connection point: its start if unconnected,
            // otherwise its end, even when the end is connected too.
            if (CurPipeEx.StartConnector.Connector.IsConnected == false)
            {
                ConnPoint = CurPipeEx.StartConnector.Origin;
            }
            else
            {
                ConnPoint = CurPipeEx.EndConnector.Origin;
            }
            double diaNamterA = CurPipeEx.GetDiameter();
            double diaNamterB = TargetPipeEx.GetDiameter();
            LineExtend TargetlinePipeEx = new LineExtend(TargetPipeEx.StartConnector.Origin, TargetPipeEx.EndConnector.Origin);
            TargetlinePipeEx.MakeUnBound();
            // The target is parallel to the current pipe in plan, so this projection is the foot
            // of the perpendicular. The branch built from ConnPoint therefore meets the target
            // square on.
            XYZ intersectionPoint = TargetlinePipeEx.GetProject(ConnPoint);
            XYZ insertPoint = new XYZ(intersectionPoint.X, intersectionPoint.Y, ConnPoint.Z);
            // Same XY for both points, so this is the vertical gap between the free end and the
            // target line.
            double distanceii = intersectionPoint.DistanceTo(insertPoint);//距离
            List<Pipe> retPipe = null;
            IList<Pipe> connPipes = new List<Pipe>();
            RotateFamilyHelp rotateFamilyHelp = new RotateFamilyHelp();

            // This method compares with <= and >= at both thresholds, so a gap of exactly 5 mm or
            // exactly 1.5 × (dA + dB) takes the nearer branch.
            if (distanceii <= 5.0 / 304.8)
            {
                // The run goes straight from the free end to the target line, sized to the current
                // pipe; the elbow below turns the current pipe into it.
                Pipe RunPipe = RevitToolsHelp.NewPipe(CurPipeEx.Piping, ConnPoint, intersectionPoint);
                SetPipeDiameter(RunPipe, diaNamterA);
                doc.Regenerate();
                connPipes.Add(RunPipe);
                connPipes.Add(CurPipeEx.Piping);
                NewElbowFitting2(connPipes);
                // Same split rule as ConnectTwoParallelPipes, but at least 1.5 target diameters
                // from each end; a split target gets a tee, otherwise an elbow meets its end.
                if (TargetlinePipeEx.IsPointOnLine(intersectionPoint) && TargetlinePipeEx.StartPoint.DistanceTo(intersectionPoint) >= diaNamterB * 1.5 && TargetlinePipeEx.EndPoint.DistanceTo(intersectionPoint) >= diaNamterB * 1.5)
                {
                    retPipe = TargetPipeEx.Separate(intersectionPoint);
                    rotateFamilyHelp.MovePiping(retPipe[0]);
                    rotateFamilyHelp.MovePiping(retPipe[1]);
                    rotateFamilyHelp.MovePiping(RunPipe);
                    doc.Regenerate();
                    RetPipe = ConnectTwoPipes(retPipe, sourcePoint);
                    connPipes = new List<Pipe>();
                    connPipes.Add(retPipe[0]);
                    connPipes.Add(retPipe[1]);
                    connPipes.Add(RunPipe);
                    NewTeeFitting(ref connPipes, true);
                }
                else
                {
                    connPipes = new List<Pipe>();
                    connPipes.Add(TargetPipeEx.Piping);
                    connPipes.Add(RunPipe);
                    NewElbowFitting2(connPipes);
                }
            }
            else if (distanceii >= (diaNamterA + diaNamterB) * 1.5)
            {
                // Large gap: a horizontal run at the current pipe's level reaches the point above
                // or below the projection, then curpipe2 drops or rises vertically to the target.
                // An elbow sits at each turn.
                Pipe RunPipe = RevitToolsHelp.NewPipe(CurPipeEx.Piping, ConnPoint, insertPoint);
                SetPipeDiameter(RunPipe, diaNamterA);
                doc.Regenerate();
                connPipes.Add(RunPipe);
                connPipes.Add(CurPipeEx.Piping);
                NewElbowFitting2(connPipes);
                Pipe curpipe2 = RevitToolsHelp.NewPipe(CurPipeEx.Piping, insertPoint, intersectionPoint);
                SetPipeDiameter(curpipe2, diaNamterA);
                doc.Regenerate();
                connPipes = new List<Pipe>();
                connPipes.Add(RunPipe);
                connPipes.Add(curpipe2);
                rotateFamilyHelp.MovePiping(curpipe2);
                NewElbowFitting2(connPipes);
                if (TargetlinePipeEx.IsPointOnLine(intersectionPoint) && TargetlinePipeEx.StartPoint.DistanceTo(intersectionPoint) >= diaNamterB * 1.5 && TargetlinePipeEx.EndPoint.DistanceTo(intersectionPoint) >= diaNamterB * 1.5)
                {
                    retPipe = TargetPipeEx.Separate(intersectionPoint);
                    rotateFamilyHelp.MovePiping(retPipe[0]);
                    rotateFamilyHelp.MovePiping(retPipe[1]);
                    rotateFamilyHelp.MovePiping(curpipe2);
                    doc.Regenerate();
                    RetPipe = ConnectTwoPipes(retPipe, sourcePoint);
                    connPipes = new List<Pipe>();
                    connPipes.Add(retPipe[0]);
                    connPipes.Add(retPipe[1]);
                    connPipes.Add(curpipe2);
                    NewTeeFitting(ref connPipes, true);
                }
                else
                {
                    connPipes = new List<Pipe>();
                    connPipes.Add(TargetPipeEx.Piping);
                    connPipes.Add(curpipe2);
                    NewElbowFitting2(connPipes);
                }
            }
            else
            {
                // Gaps between 5 mm and 1.5 × (dA + dB) are refused with nothing created, and the
                // target is returned unchanged.
                errorInfo = "两管段距离过大";
                return RetPipe;
            }
            return RetPipe;
        }

        /// <summary>
        /// 根据高差判断转换弯头 三通连接方法 （平行状态，带坡度）
        /// </summary>
        /// <param name="CurPipeEx"></param>
        /// <param name="TargetPipeEx"></param>
        /// <param name="sourcePoint"></param>
        /// <param name="errorInfo"></param>
        /// <param name="slopeValue">坡度值</param>
        /// <param name="beReginerate"></param>
        /// <param name="symbols"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Pipe ConnectTwoParallelPipesBySlope(PipeExtend<Pipe> CurPipeEx, PipeExtend<Pipe> TargetPipeEx, XYZ sourcePoint, ref string errorInfo, double slopeValue, bool beReginerate = false, List<FamilySymbol> symbols = null)
        {
            // As in ConnectTwoParallelPipesEX, the target is the fallback return and the
            // connection point is the current pipe's free end.
            Pipe RetPipe = TargetPipeEx.Piping;
            XYZ ConnPoint = null;
            Document doc = CurPipeEx.Piping.Document;

            if (CurPipeEx.StartConnector.Connector.IsConnected == false)
            {
                ConnPoint = CurPipeEx.StartConnector.Origin;
            }
            else
            {
                ConnPoint = CurPipeEx.EndConnector.Origin;
            }
            double diaNamterA = CurPipeEx.GetDiameter();
            double diaNamterB = TargetPipeEx.GetDiameter();
            LineExtend TargetlinePipeEx = new LineExtend(TargetPipeEx.StartConnector.Origin, TargetPipeEx.EndConnector.Origin);
            TargetlinePipeEx.MakeUnBound();
            XYZ intersectionPoint = TargetlinePipeEx.GetProject(ConnPoint);
            XYZ insertPoint = new XYZ(intersectionPoint.X, intersectionPoint.Y, ConnPoint.Z);
            // passPoint sits in plan at the projection but lowered by the slope over the run.
            // Example: ConnPoint at Z 10 ft, 4 ft away horizontally, slopeValue 0.01 gives a drop
            // of 0.04 ft, so Z is 9.96 ft.
            XYZ passPoint = GetPassPointByNumAndZ(ConnPoint, insertPoint, slopeValue);
            // Positive means the sloped run would end above the target line; negative means it
            // would already be below it.
            double heightDiff = passPoint.Z - intersectionPoint.Z;//高差
            List<Pipe> retPipe = null;
            IList<Pipe> connPipes = new List<Pipe>();
            RotateFamilyHelp rotateFamilyHelp = new RotateFamilyHelp();

            // If the sloped end lands within half the sum of the diameters of the target, one run
            // goes straight to the projection. Example: dA 0.3 ft and dB 0.5 ft give 0.4 ft.
            if (Math.Abs(heightDiff) <= (diaNamterA + diaNamterB) / 2)
            {
                Pipe RunPipe = RevitToolsHelp.NewPipe(CurPipeEx.Piping, ConnPoint, intersectionPoint);
                SetPipeDiameter(RunPipe, diaNamterA);
                doc.Regenerate();
                connPipes.Add(RunPipe);
                connPipes.Add(CurPipeEx.Piping);
                NewElbowFitting2(connPipes);
                if (TargetlinePipeEx.IsPointOnLine(intersectionPoint) && TargetlinePipeEx.StartPoint.DistanceTo(intersectionPoint) >= diaNamterB * 1.5 && TargetlinePipeEx.EndPoint.DistanceTo(intersectionPoint) >= diaNamterB * 1.5)
                {
                    retPipe = TargetPipeEx.Separate(intersectionPoint);
                    rotateFamilyHelp.MovePiping(retPipe[0]);
                    rotateFamilyHelp.MovePiping(retPipe[1]);
                    doc.Regenerate();
                    RetPipe = ConnectTwoPipes(retPipe, sourcePoint);
                    connPipes = new List<Pipe>();
                    connPipes.Add(retPipe[0]);
                    connPipes.Add(retPipe[1]);
                    connPipes.Add(RunPipe);
                    NewTeeFitting(ref connPipes, true);
                }
                else
                {
                    connPipes = new List<Pipe>();
                    connPipes.Add(TargetPipeEx.Piping);
                    connPipes.Add(RunPipe);
                    NewElbowFitting2(connPipes);
                }
            }
            else
            {
                // A run ending below the target cannot drop into it, so the call stops here with
                // errorInfo set and nothing built.
                if (heightDiff < 0)
                {
                    errorInfo = "车库处理";
                    return RetPipe;
                }
                // Only a height gap of at least 1.5 × (dA + dB) leaves room for two elbows. The
                // sloped run ends at passPoint and RunPipe2 drops vertically to the target.
                if (heightDiff >= (diaNamterA + diaNamterB) * 1.5)
                {
                    Pipe RunPipe = RevitToolsHelp.NewPipe(CurPipeEx.Piping, ConnPoint, passPoint);
                    SetPipeDiameter(RunPipe, diaNamterA);
                    doc.Regenerate();
                    connPipes.Add(RunPipe);
                    connPipes.Add(CurPipeEx.Piping);
                    NewElbowFitting2(connPipes);
                    Pipe RunPipe2 = RevitToolsHelp.NewPipe(CurPipeEx.Piping, passPoint, intersectionPoint);
                    SetPipeDiameter(RunPipe2, diaNamterA);
                    doc.Regenerate();
                    connPipes = new List<Pipe>();
                    connPipes.Add(RunPipe);
                    connPipes.Add(RunPipe2);
                    NewElbowFitting2(connPipes);
                    if (TargetlinePipeEx.IsPointOnLine(intersectionPoint) && TargetlinePipeEx.StartPoint.DistanceTo(intersectionPoint) >= diaNamterB * 1.5 && TargetlinePipeEx.EndPoint.DistanceTo(intersectionPoint) >= diaNamterB * 1.5)
                    {
                        retPipe = TargetPipeEx.Separate(intersectionPoint);
                        rotateFamilyHelp.MovePiping(retPipe[0]);
                        rotateFamilyHelp.MovePiping(retPipe[1]);
                        doc.Regenerate();
                        RetPipe = ConnectTwoPipes(retPipe, sourcePoint);
                        connPipes = new List<Pipe>();
                        connPipes.Add(retPipe[0]);
                        connPipes.Add(retPipe[1]);
                        connPipes.Add(RunPipe2);
                        NewTeeFitting(ref connPipes, true);
                    }
                    else
                    {
                        connPipes = new List<Pipe>();
                        connPipes.Add(TargetPipeEx.Piping);
                        connPipes.Add(RunPipe2);
                        NewElbowFitting2(connPipes);
                    }
                }
                else
                {
                    // Gaps above the half-diameter tolerance but below the two-elbow minimum are
                    // refused the same way, with no pipes created.
                    errorInfo = "车库处理";
                    return RetPipe;
                }
            }
            return RetPipe;
        }

        /// <summary>
        /// 同一坐标下根据坡度构造两个点
        /// </summary>
        /// <param name="primitivePoint">基准点</param>
        /// <param name="passPoint">要用来计算坡度代表点</param>
        /// <param name="slopeValue">坡度值（>0）</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private XYZ GetPassPointByNumAndZ(XYZ primitivePoint, XYZ passPoint, double slopeValue)
        {
            XYZ result = null;
            // The drop is the distance times the slope. The full 3D distance is used, which equals
            // the horizontal distance when both points share Z, as the callers here make sure.
            double tanNum = primitivePoint.DistanceTo(passPoint) * slopeValue;
            // The drop is subtracted from the base point's Z, so a positive slopeValue always
            // lowers the point below primitivePoint.
            result = new XYZ(passPoint.X, passPoint.Y, primitivePoint.Z - tanNum);//Z方向朝下
            return result;
        }

        /// <summary>
        /// 根据距离判断转换弯头 连接垂直连接管（转换弯头 或者 斜三通）直接连接
        /// </summary>
        /// <param name="CurPipe"></param>
        /// <param name="targetPipe"></param>
        /// <param name="sourcePoint"></param>
        /// <param name="errorInfo"></param>
        /// <param name="beReginerate"></param>
        /// <param name="symbols"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Pipe ConnectTwoPerpendicularPipesEX(Pipe CurPipe, Pipe targetPipe, XYZ sourcePoint, ref string errorInfo, bool beReginerate = false, List<FamilySymbol> symbols = null)
        {
            // The target is the fallback return value; it changes only when the target is split.
            Pipe RetPipe = targetPipe;
            PipeExtend<Pipe> CurPipeEx = new PipeExtend<Pipe>(CurPipe);
            PipeExtend<Pipe> TargetPipeEx = new PipeExtend<Pipe>(targetPipe);
            Document doc = CurPipe.Document;
            double diaNamterA = CurPipeEx.GetDiameter();
            double diaNamterB = TargetPipeEx.GetDiameter();
            LineExtend TargetlinePipeEx = new LineExtend(TargetPipeEx.StartConnector.Origin, TargetPipeEx.EndConnector.Origin);
            TargetlinePipeEx.MakeUnBound();
            LineExtend CurlinePipeEx = new LineExtend(CurPipeEx.StartConnector.Origin, CurPipeEx.EndConnector.Origin);
            // GetConnectPoint chooses the point on the current pipe that the branch starts from,
            // and the unbounded target line is projected from it.
            XYZ ConnPoint = GetConnectPoint(CurPipeEx, TargetPipeEx);
            XYZ intersectionPoint = TargetlinePipeEx.GetProject(ConnPoint);
            XYZ insertPoint = new XYZ(intersectionPoint.X, intersectionPoint.Y, ConnPoint.Z);
            double distanceii = intersectionPoint.DistanceTo(insertPoint);//距离
            List<Pipe> retPipe = null;
            IList<Pipe> connPipes = new List<Pipe>();
            RotateFamilyHelp rotateFamilyHelp = new RotateFamilyHelp();

            if (distanceii <= 5.0 / 304.8)
            {
                Pipe branchPipe = CurPipeEx.Piping;
                // Unless IsPointOnCurveLine places the projection on the current pipe's own line,
                // an extension pipe and an elbow carry the branch over to it. Otherwise the
                // current pipe itself is the branch.
                if (!CurlinePipeEx.IsPointOnCurveLine(intersectionPoint))
                {
                    Pipe newPipe = RevitToolsHelp.NewPipe(CurPipeEx.Piping, ConnPoint, intersectionPoint);
                    SetPipeDiameter(newPipe, diaNamterA);
                    doc.Regenerate();
                    connPipes = new List<Pipe>();
                    connPipes.Add(branchPipe);
                    connPipes.Add(newPipe);
                    NewElbowFitting2(connPipes);
                    branchPipe = newPipe;
                }
                // A well-inside projection splits the target and tees the branch in; otherwise the
                // branch meets the target's end through an elbow.
                if (TargetlinePipeEx.IsPointOnLine(intersectionPoint) && TargetlinePipeEx.StartPoint.DistanceTo(intersectionPoint) >= diaNamterB * 1.5 && TargetlinePipeEx.EndPoint.DistanceTo(intersectionPoint) >= diaNamterB * 1.5)
                {
                    retPipe = TargetPipeEx.Separate(intersectionPoint);
                    rotateFamilyHelp.MovePiping(retPipe[0]);
                    rotateFamilyHelp.MovePiping(retPipe[1]);
                    rotateFamilyHelp.MovePiping(branchPipe);
                    doc.Regenerate();
                    RetPipe = ConnectTwoPipes(retPipe, sourcePoint);
                    connPipes = new List<Pipe>();
                    connPipes.Add(retPipe[0]);
                    connPipes.Add(retPipe[1]);
                    connPipes.Add(branchPipe);
                    NewTeeFitting(ref connPipes, true);
                }
                else
                {
                    connPipes = new List<Pipe>();
                    connPipes.Add(TargetPipeEx.Piping);
                    connPipes.Add(branchPipe);
                    NewElbowFitting2(connPipes);
                }
            }
            else if (distanceii > (diaNamterA + diaNamterB) * 1.5)
            {
                Pipe branchPipe = CurPipeEx.Piping;
                // The horizontal leg, when needed, ends above or below the projection at the
                // current pipe's level, and RunPipe then covers the vertical gap.
                if (!CurlinePipeEx.IsPointOnCurveLine(insertPoint))
                {
                    Pipe newPipe = RevitToolsHelp.NewPipe(CurPipeEx.Piping, ConnPoint, insertPoint);
                    SetPipeDiameter(newPipe, diaNamterA);
                    doc.Regenerate();
                    connPipes = new List<Pipe>();
                    connPipes.Add(branchPipe);
                    connPipes.Add(newPipe);
                    NewElbowFitting2(connPipes);
                    branchPipe = newPipe;
                }
                Pipe RunPipe = RevitToolsHelp.NewPipe(CurPipeEx.Piping, insertPoint, intersectionPoint);
                SetPipeDiameter(RunPipe, diaNamterA);
                doc.Regenerate();
                rotateFamilyHelp.MovePiping(RunPipe);
                connPipes = new List<Pipe>();
                connPipes.Add(branchPipe);
                connPipes.Add(RunPipe);
                NewElbowFitting2(connPipes);
                if (TargetlinePipeEx.IsPointOnLine(intersectionPoint) && TargetlinePipeEx.StartPoint.DistanceTo(intersectionPoint) >= diaNamterB * 1.5 && TargetlinePipeEx.EndPoint.DistanceTo(intersectionPoint) >= diaNamterB * 1.5)
                {
                    retPipe = TargetPipeEx.Separate(intersectionPoint);
                    rotateFamilyHelp.MovePiping(retPipe[0]);
                    rotateFamilyHelp.MovePiping(retPipe[1]);
                    rotateFamilyHelp.MovePiping(RunPipe);
                    doc.Regenerate();
                    RetPipe = ConnectTwoPipes(retPipe, sourcePoint);
                    connPipes = new List<Pipe>();
                    connPipes.Add(retPipe[0]);
                    connPipes.Add(retPipe[1]);
                    connPipes.Add(RunPipe);
                    NewTeeFitting(ref connPipes, true);
                }
                else
                {
                    connPipes = new List<Pipe>();
                    connPipes.Add(TargetPipeEx.Piping);
                    connPipes.Add(RunPipe);
                    NewElbowFitting2(connPipes);
                }
            }
            else
            {
                // In this refused case errorInfo is set, no pipe is created, and the unchanged
                // target is returned.
                errorInfo = "两管段距离过大";
            }
            return RetPipe;
        }


        /// <summary>
        /// 转换弯头连接
        /// </summary>
        /// <param name="pipes"></param>
        /// <param name="beReginerate"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool WindPlateConnNewElbowFitting(IList<Pipe> pipes, bool beReginerate = true)
        {
            bool result = false;

            try
            {
                // Fewer than two pipes throws ArgumentNullException, and a null list throws as
                // well. The catch below replaces either with a plain Exception.
                if (pipes.Count < 2)
                {
                    throw new ArgumentNullException("pipeExs", "参数为空");
                }

                Document doc = pipes[0].Document;
                PipeExtend<Pipe> pipex = new PipeExtend<Pipe>(pipes[0]);
                PipeExtend<Pipe> pipex2 = new PipeExtend<Pipe>(pipes[1]);

                // The two pipes' lines are intersected within a 0.03 tolerance; no intersection
                // means no elbow and a false result.
                XYZ xYZ = pipex.IntersectionPoint(pipex2.Piping, 0.03);
                if (xYZ != null)
                {
                    Connector conn1 = null;
                    Connector conn2 = null;

                    // The first pipe uses its free end, its end connector when the start is taken.
                    // The second pipe's connector is picked by GetAppropriateConnector from the
                    // intersection point.
                    if (pipex.StartConnector.Connector.IsConnected)
                    {
                        conn1 = pipex.EndConnector.Connector;
                    }
                    else
                    {
                        conn1 = pipex.StartConnector.Connector;
                    }

                    conn2 = pipex2.GetAppropriateConnector(xYZ);

                    // Revit needs two free connectors to place an elbow, so an already joined
                    // connector on either pipe leaves the result false.
                    if (conn1 != null && conn2 != null && !conn1.IsConnected && !conn2.IsConnected)
                    {
                        doc.Create.NewElbowFitting(conn1, conn2);
                        result = true;
                    }
                }
                // Regeneration is on by default so the new elbow's geometry updates at once;
                // callers placing several fittings can turn it off.
                if (beReginerate)
                {
                    doc.Regenerate();
                }

                return result;
            }
            catch (Exception ex)
            {
                result = false;
                // Any failure, including the argument checks above, comes out as one generic
                // exception, and the first exception is dropped.
                throw new Exception("连接出错");
            }
        }

        #endregion

    }
}
