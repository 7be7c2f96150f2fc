/*
 * Splits MEP curves into two direction columns and pairs them by system type. PositivePipe wraps
 * each curve, flattens its end points to Z = 0 and orders them so the start has the smaller X, or
 * the smaller Y when X ties, which gives a stable Vector. GroupPipe.Execute takes the pipe with
 * the smallest start X as the left reference and, among pipes not parallel to it, the one with the
 * largest end X as the right reference. It flags every pipe left or right by direction, then
 * matches left pipes (by start Y) to right pipes (by end X) and appends each pair to sortedPipes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;

namespace JalleNia.CloudFamily.Utils.ConnectHelp
{
    /// <summary>
    /// 带有正负信息的风管，用于分组
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class PositivePipe<T> where T: MEPCurve
    {
        /// <summary>
        /// 风管
        /// </summary>
        public T pipe; 
        /// <summary>
        /// 是否在Left
        /// </summary>
        public bool IsInLeft { get; set; }
        /// <summary>
        /// 是否在Right
        /// </summary>
        public bool IsInRight { get; set; }
        /// <summary>
        /// 是否已分组
        /// </summary>
        public bool IsGrouped { get; set; }
        /// <summary>
        /// 起点
        /// </summary>
        public XYZ StartPoint { get; set; }
        /// <summary>
        /// 终点
        /// </summary>
        public XYZ EndPoint { get; set; }
        /// <summary>
        /// 向量
        /// </summary>
        public XYZ Vector { get; set; }

        /// <summary>
        /// Absolute tolerance shared by GreaterThan, LessThan and IsEqual, so values within 1e-9 of
        /// each other count as equal.
        /// </summary>
        public const double _epsDouble = 1e-9;

        /// <summary>
        /// 求交点
        /// </summary>
        public XYZ intersection;

        /// <summary>
        /// 主构造函数
        /// </summary>
        /// <param name="wrappedPipe"></param>
        public PositivePipe(T wrappedPipe)
        {
            pipe = null;
            intersection = null;
            pipe = wrappedPipe;
            IsInLeft = false;
            IsInRight = false;
            IsGrouped = false;
            // Runs last so StartPoint, EndPoint and Vector are ready before any other member reads
            // them; with a null pipe they stay null.
            UnifyPipeDirection();
        }

        /// <summary>
        /// 统一风管起始&结束点排序，设置向量
        /// </summary>
        protected bool UnifyPipeDirection()
        {
            bool result = false;
            if (pipe != null)
            {
                // Reads the model line from the curve's LocationCurve; the points are then copied
                // with Z set to 0, so all later geometry works in plan.
                LineExtend pipeLineExtend = new LineExtend((pipe.Location as LocationCurve).Curve as Line);
                StartPoint = new XYZ(pipeLineExtend.StartPoint.X, pipeLineExtend.StartPoint.Y, 0);
                EndPoint = new XYZ(pipeLineExtend.EndPoint.X, pipeLineExtend.EndPoint.Y, 0);
                // Swap so the start has the smaller X, e.g. (5,2) to (1,3) becomes start (1,3),
                // end (5,2).
                if (StartPoint.X > EndPoint.X)
                {
                    XYZ temp = StartPoint;
                    StartPoint = EndPoint;
                    EndPoint = temp;
                }
                // When the X values are equal within tolerance, order by Y instead: (2,4) to (2,1)
                // becomes start (2,1). This makes pipes drawn in opposite directions get the same
                // Vector, pointing toward +X, or toward +Y for pipes running along Y.
                if (IsEqual(StartPoint.X, EndPoint.X))//处理torelance的IsEqual
                {
                    if (GreaterThan(StartPoint.Y, EndPoint.Y))
                    {
                        XYZ temp = StartPoint;
                        StartPoint = EndPoint;
                        EndPoint = temp;
                    }
                }
                Vector = (EndPoint - StartPoint).Normalize();
            }
            return result;
        }

        /// <summary>
        /// 创建法线直线
        /// </summary>
        /// <returns></returns>
        public Line GetNormalVecLine()
        {
            // The perpendicular is Z × vector = (-vy, vx, 0), which points left of the
            // start-to-end direction and has the pipe's plan length, e.g. vector (4,0,0) gives a
            // line from the midpoint to midpoint + (0,4,0).
            XYZ vector = EndPoint - StartPoint;
            XYZ middlePoint = GetMidllePoint(StartPoint, EndPoint);
            XYZ upVector = new XYZ(0, 0, 1);
            XYZ outerNormal = upVector.CrossProduct(vector);
            XYZ midPointOuter = middlePoint.Add(outerNormal);
            Line normalLine = Line.CreateBound(middlePoint, midPointOuter);
            return normalLine;
        }

        /// <summary>
        /// 获取SystemType Id
        /// </summary>
        /// <returns></returns>
        public ElementId GetSystemElementId()
        {
            // The built-in parameter is read only for Pipe elements; any other MEPCurve, or a pipe
            // without the parameter, yields null.
            Parameter lineParam = null;
            if (pipe is Pipe)
            {
                lineParam = pipe.get_Parameter(BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM);
            }
            if (lineParam!=null)
            { return lineParam.AsElementId(); }
            else { return null; }
        }

        /// <summary>
        /// 获取点和风管端点的关系
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public PositionType GetPositionType(XYZ point)
        {
            // Both end points lie at Z = 0, so a point's own Z raises both distances alike without
            // changing which one is shorter.
            double resultA = StartPoint.DistanceTo(point);
            double resultB = EndPoint.DistanceTo(point);
            if (LessThan(resultA, resultB))
            {
                return PositionType.StartNode;
            }
            else if (GreaterThan(resultA, resultB))
            {
                return PositionType.EndNode;
            }
            // Distances equal within 1e-9, as for a point at the pipe's plan midpoint, give
            // OtherPoint.
            return PositionType.OtherPoint;
        }

        /// <summary>
        /// 获取中点
        /// </summary>
        /// <param name="startPt"></param>
        /// <param name="endPt"></param>
        /// <returns></returns>
        protected XYZ GetMidllePoint(XYZ startPt, XYZ endPt)
        {
            XYZ vector = endPt - startPt;
            XYZ resultPt = startPt + vector / 2;
            return resultPt;
        }

        /// <summary>
        /// 是否大于
        /// </summary>
        /// <param name="val1"></param>
        /// <param name="val2"></param>
        /// <returns></returns>
        public static bool GreaterThan(double val1, double val2)
        {
            return (val1 - val2) > _epsDouble;
        }

        /// <summary>
        /// 是否相等
        /// </summary>
        /// <param name="val1"></param>
        /// <param name="val2"></param>
        /// <returns></returns>
        public static bool IsEqual(double val1,double val2)
        {
            // True when neither value is below the other by more than 1e-9, i.e. when |val1 -
            // val2| <= 1e-9.
            return !LessThan(val1, val2) && !LessThan(val2, val1);
        }

        /// <summary>
        /// 是否小于
        /// </summary>
        /// <param name="val1"></param>
        /// <param name="val2"></param>
        /// <returns></returns>
        public static bool LessThan(double val1,double val2)
        {
            return (val1 - val2) < -_epsDouble;
        }



    }

    /// <summary>
    /// 分组风管
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class GroupPipe<T> where T: MEPCurve
    {
        /// <summary>
        /// 主风管列表
        /// </summary>
        public IList<PositivePipe<T>> pipes;
        /// <summary>
        /// 排序风管列表
        /// </summary>
        public IList<PipeExtend<T>> sortedPipes;
        /// <summary>
        /// 主构造函数
        /// </summary>
        /// <param name="pipeList"></param>
        public GroupPipe(IList<T> pipeList)
        {
            pipes = new List<PositivePipe<T>>();
            sortedPipes = new List<PipeExtend<T>>();
            // Wrapping happens here, so every pipe is flattened and direction-ordered before
            // Execute runs.
            WrapPipe(pipeList);
        }

        /// <summary>
        /// 执行分组计算
        /// </summary>
        /// <returns></returns>
        public bool Execute()
        {
            bool result = false;
            
            PositivePipe<T> leftPipe = null, rightPipe = null;
            try
            {
                // If pipes is empty, left stays null and GetLeftAndRightPipes throws on
                // left.Vector; the catch below then makes Execute return false.
                GetLeftAndRightPipes(ref leftPipe, ref rightPipe);
                // Sets exactly one of IsInLeft or IsInRight per pipe when both references exist.
                // When every pipe is parallel to the left one, right is null, nothing is flagged
                // and no pairs are made.
                PutPipesIntoGroups(leftPipe, rightPipe);

                List<PositivePipe<T>> leftPipes = new List<PositivePipe<T>>();
                List<PositivePipe<T>> rightPipes = new List<PositivePipe<T>>();
                foreach (PositivePipe<T> inPipe in pipes)
                {
                    if (inPipe.IsInLeft) leftPipes.Add(inPipe);
                    if (inPipe.IsInRight) rightPipes.Add(inPipe);
                }
                // Left pipes are taken bottom to top by start Y and right pipes by end X; this
                // order decides which partner each left pipe gets.
                var sortedLeftPipes = leftPipes.OrderBy(a => a.StartPoint.Y).ToList();
                var sortedRightPipes = rightPipes.OrderBy(a => a.EndPoint.X).ToList();

                for (int l = 0; l < sortedLeftPipes.Count; l++)
                {
                    if (!sortedLeftPipes[l].IsGrouped)
                    {
                        // Each unpaired left pipe takes the first unpaired right pipe in that
                        // order whose system type id matches, then stops. A left pipe with no
                        // match is never added. E.g. left A, B and right C, D, all of one system,
                        // give the pairs (A,C) and (B,D).
                        for (int r = 0; r < sortedRightPipes.Count; r++)
                        {
                            if (!sortedRightPipes[r].IsGrouped)
                            {
                                if (sortedLeftPipes[l].GetSystemElementId() == sortedRightPipes[r].GetSystemElementId())
                                {
                                    sortedLeftPipes[l].IsGrouped = true;
                                    sortedRightPipes[r].IsGrouped = true;
                                    // Pairs are appended left then right, so sortedPipes holds
                                    // left pipes at even indices, each followed by its partner.
                                    // IsGrouped is never reset, so calling Execute again adds no
                                    // new pairs.
                                    sortedPipes.Add(new PipeExtend<T>(sortedLeftPipes[l].pipe));
                                    sortedPipes.Add(new PipeExtend<T>(sortedRightPipes[r].pipe));
                                    break;
                                }
                            }
                        }
                    }
                }
                result = true;
            }
            catch (Exception ex)
            {
                // The exception text is discarded. A failure only shows as a false return, and any
                // pairs added before it stay in sortedPipes.
                ex.ToString();
            }
            return result;
        }

        /// <summary>
        /// 计算后将编组存储在列表中
        /// </summary>
        protected void PutPipesIntoGroups(PositivePipe<T> leftPipe, PositivePipe<T> rightPipe)
        {
            if (leftPipe != null && rightPipe != null)
            {
  
                // Directions are recomputed from the flattened points and match each pipe's
                // Vector.
                XYZ leftPipeVector = leftPipe.EndPoint.Subtract(leftPipe.StartPoint).Normalize();
                XYZ rightPipeVector = rightPipe.EndPoint.Subtract(rightPipe.StartPoint).Normalize();

                foreach (PositivePipe<T> pipe in pipes)
                {
                    XYZ pipeVector = pipe.EndPoint.Subtract(pipe.StartPoint).Normalize();

                    XYZ refaultNorm = new XYZ(0, 0, -1);
                    // Each value is the difference between a reference's angle from +X and this
                    // pipe's angle, measured by RevitToolsHelp.GetTwoVectorAngle with -Z as the
                    // reference normal. It is then wrapped into [0, 2π) so the two can be
                    // compared.
                    double leftResult = RevitToolsHelp.GetTwoVectorAngle(XYZ.BasisX, leftPipeVector, refaultNorm) - RevitToolsHelp.GetTwoVectorAngle(XYZ.BasisX, pipeVector, refaultNorm);
                    double rightResult = RevitToolsHelp.GetTwoVectorAngle(XYZ.BasisX, rightPipeVector, refaultNorm) - RevitToolsHelp.GetTwoVectorAngle(XYZ.BasisX, pipeVector, refaultNorm);
                    leftResult = NormalizeAngle(leftResult);
                    rightResult = NormalizeAngle(rightResult);
                    // Exact direction matches are checked first, so the references land in their
                    // own columns. Any other pipe goes to the column with the smaller wrapped
                    // angle difference, and ties go left.
                    if (leftPipeVector.IsAlmostEqualTo(pipeVector, 0.0001))//如果基准风管和被检测风管平行归位左列
                    {
                        pipe.IsInLeft = true;
                    }
                    else if (rightPipeVector.IsAlmostEqualTo(pipeVector, 0.0001))//如果基准风管和被检测风管平行归位右列
                    {
                        pipe.IsInRight = true;
                    }
                    else if (leftResult <= rightResult)//如果差值比较小，归位左列
                    {
                        pipe.IsInLeft = true;
                    }
                    else//归位右列
                    {
                        pipe.IsInRight = true;
                    }
                }
            }
        }

        protected double NormalizeAngle(double angle)
        {
            // Subtracts whole turns, truncating toward zero, then lifts a negative remainder by
            // one turn. E.g. -π/2 gives n = 0 and a result of 3π/2; 5π gives n = 2 and a result of
            // π.
            int n = (int)(angle / (2 * Math.PI));
            double result = angle - n * (2 * Math.PI);
            if (result < 0)
            {
                result += 2 * Math.PI;
            }
            return result;
        }

        /// <summary>
        /// 法线和杆件中心线交交点
        /// </summary>
        /// <param name="normalLine"></param>
        /// <param name="isLeftList"></param>
        protected void IntersectWithNormal(Line normalLine, bool isLeftList)
        {
            // Each pipe whose flattened line meets normalLine, as LineExtend.IntersectionPoint
            // reports, records the point and is flagged on the given side. An earlier flag is not
            // cleared, so a pipe can end up in both columns.
            foreach (PositivePipe<T> pipe in pipes)
            {
                LineExtend pipeLine = new LineExtend(pipe.StartPoint, pipe.EndPoint);
                XYZ intersectionPt = pipeLine.IntersectionPoint(true, normalLine);
                if (intersectionPt != null)
                {
                    pipe.intersection = intersectionPt;
                    if (isLeftList)
                    {
                        pipe.IsInLeft = true;
                    }
                    else
                    {
                        pipe.IsInRight = true;
                    }
                }
            }
        }

        /// <summary>
        /// 移除重复风管
        /// </summary>
        /// <returns></returns>
        protected bool RemoveDuplicatePipes()
        {
            bool result = false;
            foreach (PositivePipe<T> pipe in pipes)
            {
                // A pipe in both columns keeps the left side when the stored intersection is
                // nearer its start, the right side when it is nearer its end, and both when the
                // distances are equal within 1e-9. This reads intersection, so it expects
                // IntersectWithNormal to have set it.
                if (pipe.IsInLeft && pipe.IsInRight)
                {
                    double lengthA = pipe.intersection.DistanceTo(pipe.StartPoint);
                    double lengthB = pipe.intersection.DistanceTo(pipe.EndPoint);
                    if (PositivePipe<T>.LessThan(lengthA,lengthB))
                    {
                        pipe.IsInLeft = true;
                        pipe.IsInRight = false;
                    }
                    if (PositivePipe<T>.GreaterThan(lengthA, lengthB))
                    {
                        pipe.IsInLeft = false;
                        pipe.IsInRight = true;
                    }
                  
                }
            }
             return result;
        }

        /// <summary>
        /// 通过Y排序
        /// </summary>
        /// <param name="pipeList"></param>
        protected void SortByY(IList<PositivePipe<T>> pipeList)
        { 
        }

        /// <summary>
        /// 包装成正负风管
        /// </summary>
        /// <param name="pipeList"></param>
        protected void WrapPipe(IList<T> pipeList)
        {
            // The order of pipeList is kept, and it decides ties in GetLeftAndRightPipes.
            foreach (T pipe in pipeList)
            {
                PositivePipe<T> tempPipe = new PositivePipe<T>(pipe);
                pipes.Add(tempPipe);
            }
        }

        /// <summary>
        /// 取得哪是最大X（Right）哪是最小X（Left）
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        protected bool GetLeftAndRightPipes(ref PositivePipe<T> left, ref PositivePipe<T> right)
        { 
            bool result = false;
            double xMin = Double.MaxValue;
            double xMax = Double.MinValue;
            foreach (PositivePipe<T> pipe in pipes)
            {
                // The strict comparison keeps the first pipe met among those with the same
                // smallest start X.
                if (pipe.StartPoint.X<xMin)//取得最小X的风管
                {
                    left = pipe;
                    xMin = pipe.StartPoint.X;
                }
            }

            foreach (PositivePipe<T> pipe in pipes)
            {
                // Pipes that RevitToolsHelp.IsParallelTo reports as parallel to the left reference
                // are skipped, so the right reference runs in another direction. If all are
                // skipped, right stays null.
                if (!RevitToolsHelp.IsParallelTo(left.Vector, pipe.Vector))//取得最大X的风管，平行规则
                {
                    if (pipe.EndPoint.X > xMax)
                    {
                        right = pipe;
                        xMax = pipe.EndPoint.X;
                    }
                }
            }
            return result;
        }
    }
}
