/*
 * Joins a branch pipe to a riser inside one Revit sub-transaction and chooses the fitting layout
 * from the position codes that LineExtend returns for the two centrelines. When the code is 1, a
 * tee or an elbow goes at the intersection point. Otherwise a mid pipe is drawn between the points
 * p1 and p2 that RevitToolsHelp.GetDLineP gives, and it may be tilted to follow the branch pipe's
 * slope. If the mid pipe is at least a minimum length based on the diameters, it is tied in with
 * tees and elbows; if it is shorter, codes 2 to 4 replace it with a longer pipe that ends in an
 * elbow or a flexible pipe. Failures are reported through errorMSG, and anything not committed is
 * rolled back before the list of resulting pipes is returned.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace WELROREN.HVAC
{
    public partial class PipeConnectHelp
    {

        /// <summary>
        /// 横支管与立管连接
        /// </summary>
        /// <param name="riserPipe"></param>
        /// <param name="pipe"></param>
        /// <param name="doc"></param>
        /// <param name="errorMSG"></param>
        /// <param name="isHengguan">是否是横管和竖管立着连接</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<Pipe> TPipeConnectRPipe(Pipe riserPipe, Pipe pipe, Document doc, FamilySymbol fs, bool isSSTee, ref string errorMSG, bool isHengguan = false, double midPipeDiameter = 0)
        {
            // mainPipe is only passed as the first argument to RevitToolsHelp.NewPipe for the mid
            // pipe and the replacement pipes; isHengguan chooses the branch pipe instead of the
            // riser for that role.
            Pipe mainPipe = null;
            double toMidDiameter = 0;

            if (isHengguan)
            {
                mainPipe = pipe;
            }
            else
            {
                mainPipe = riserPipe;
            }

            // A nonzero midPipeDiameter is taken as millimetres and divided by 304.8 to get feet,
            // Revit's internal length unit; for example, 100 gives about 0.328. Zero means the new
            // pipe copies mainPipe's current diameter.
            if (midPipeDiameter != 0)
            {
                //实际宽度
                toMidDiameter = midPipeDiameter / 304.8;
            }
            else
            {
                toMidDiameter = mainPipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).AsDouble();
            }

            //探出实际的中管的直径

            using (var trans = new SubTransaction(doc))
            {
                // Collects the pipes handed back to the caller. Depending on the branch taken,
                // this is the two halves of a split pipe, the original branch pipe, or nothing.
                List<Pipe> pipes = new List<Pipe>();

                // Both pipes must have a straight LocationCurve. The "as" casts give null for
                // anything else, and the GetEndPoint calls would then throw inside the try-less
                // part of the method. line1 belongs to the riser and line2 to the branch pipe.
                var line1 = ((riserPipe.Location as LocationCurve).Curve) as Line;
                var line2 = ((pipe.Location as LocationCurve).Curve) as Line;
                var pt1Line1 = line1.GetEndPoint(0);
                var pt2Line1 = line1.GetEndPoint(1);
                var pt1Line2 = line2.GetEndPoint(0);
                var pt2Line2 = line2.GetEndPoint(1);
                // 获取横干管的直径
                var diameterLine2 = riserPipe.get_Parameter(BuiltInParameter.RBS_PIPE_OUTER_DIAMETER).AsDouble();
                // diameterLine2 is the riser's outer diameter and diameterLine1 is the branch
                // pipe's, which is the reverse of the line1/line2 numbering. The minimum-length
                // table below compares them in this sense.
                var diameterLine1 = pipe.get_Parameter(BuiltInParameter.RBS_PIPE_OUTER_DIAMETER).AsDouble();
                // 获取横支管的坡度信息
                var riserPipeslope = pipe.get_Parameter(BuiltInParameter.RBS_PIPE_SLOPE);
                // The slope is read from the branch pipe, not from the riser. A value of zero
                // turns off every tilt step further down.
                var originRiserPipeSlope = riserPipeslope.AsDouble();

                // intersectPoint is found by intersecting the branch pipe's line with the riser
                // line at a tolerance of 0.001. Only the position code 1 cases use it.
                LineExtend extendLine1 = new LineExtend(line2);
                LineExtend extendLine2 = new LineExtend(line1);
                var intersectPoint = extendLine1.IntersectionPoint(line1, 0.001);

                /**
                 * 非正交三通连接的距离宽度
                 */
                double distance = 0;
                // 如果边线的大小大于中线的大小则 2.26倍的边长
                if (diameterLine2 > diameterLine1)
                {
                    // distance is the minimum mid-pipe length needed to fit the fittings. Each
                    // case multiplies the riser diameter, and some also add half the branch
                    // diameter. For example, with riser 0.3 and branch 0.3 the equal case gives
                    // 2.65 × 0.3 = 0.795.
                    distance = 2.26 * diameterLine2;
                }
                // 如果边线的大小等于中线的距离 则是2.65倍的距离
                else if (diameterLine2 == diameterLine1)
                {
                    distance = 2.65 * diameterLine2;
                }
                // 大于边线的1.5倍，小于边线的2倍
                else if (diameterLine1 > 1.5 * diameterLine2 && diameterLine1 < 2 * diameterLine2)
                {
                    // This case only applies when the branch diameter lies strictly between 1.5
                    // and 2 times the riser's. For example, riser 0.3 and branch 0.5 give 0.675 +
                    // 0.25 = 0.925.
                    distance = 2.25 * diameterLine2 + 0.5 * diameterLine1;
                }
                // 大于边线的2倍， 小于边线的3倍
                else if (diameterLine1 > 2 * diameterLine2 && diameterLine1 < 3 * diameterLine2)
                {
                    distance = 2.7 * diameterLine2 + 0.5 * diameterLine1;
                }
                else
                {
                    // Every combination not matched above ends here. That includes a branch up to
                    // 1.5 times the riser, exactly 2 times, or 3 times and more. For example,
                    // riser 0.3 and branch 0.4 give 1.05 + 0.2 = 1.25.
                    distance = 3.5 * diameterLine2 + 0.5 * diameterLine1;
                }
                List<FamilyInstance> fitingFamilyInstances = new List<FamilyInstance>();
                try
                {
                    // A SubTransaction can only start while a Transaction is already open on doc,
                    // so the caller must have one running.
                    trans.Start();

                    // Each else-if calls judgeTwoLineRelativePosition again with the same
                    // arguments, so the chain relies on it returning the same code every time. For
                    // codes outside 1 to 5, nothing is created and the sub-transaction still
                    // commits.
                    if (LineExtend.judgeTwoLineRelativePosition(line1, line2, diameterLine2, diameterLine1) == 1)
                    {
                        // 横支管和立干管存在两个三通, 且多个三通的连接
                        if (LineExtend.judgeTwoLineTheirAreInTerst(line1, diameterLine2, line2, diameterLine1) == 2)
                        {
                            // 返回的是一个列表， 长度只会是2
                            List<Pipe> midPipes = new List<Pipe>();
                            // Code 2 means the lines cross. The branch pipe is cut at
                            // intersectPoint and the riser becomes the tee's third connector.
                            PipeExtend<Pipe> pipeExtendMidPipe = new PipeExtend<Pipe>(pipe);
                            midPipes = pipeExtendMidPipe.Separate(intersectPoint);
                            FamilyInstance famInstance = null;
                            // When isSSTee is true, NewTeeFittingY places the fitting with the
                            // supplied family symbol fs, using the pipes that GetTeePipes
                            // arranges. Otherwise Revit's own tee is used, with connectors picked
                            // as the ones nearest the split point.
                            if (!isSSTee)
                            {
                                famInstance = doc.Create.NewTeeFitting(
                             GetNearestConnector(midPipes[0], intersectPoint),
                             GetNearestConnector(midPipes[1], intersectPoint),
                             GetNearestConnector(riserPipe, intersectPoint));
                            }
                            else
                            {
                                famInstance
                                    = NewTeeFittingY(GetTeePipes(midPipes, riserPipe), fs, isSSTee);
                            }


                            // Both halves of the cut branch pipe are returned, not the original
                            // element.
                            pipes.AddRange(midPipes);
                            fitingFamilyInstances.Add(famInstance);
                        }
                        // 两个三通却不 相交，则会产生
                        else if (LineExtend.judgeTwoLineTheirAreInTerst(line1, diameterLine2, line2, diameterLine1) == 3
                                 || LineExtend.judgeTwoLineTheirAreInTerst(line1, diameterLine2, line2, diameterLine1) == 5)
                        {
                            // 中管替换成弯头
                            changePipeElbow(pipe);
                            // Codes 3 and 5 join the two pipes end to end. Both pipes go through
                            // changePipeElbow before the elbow is made between the connectors
                            // nearest intersectPoint.
                            changePipeElbow(riserPipe);
                            var famInstance = doc.Create.NewElbowFitting(GetNearestConnector(pipe, intersectPoint),
                                                          GetNearestConnector(riserPipe, intersectPoint));

                            pipes.Add(pipe);
                            fitingFamilyInstances.Add(famInstance);
                        }
                        else if (LineExtend.judgeTwoLineTheirAreInTerst(line1, diameterLine2, line2, diameterLine1) == 6)
                        {
                            // 中管替换成弯头
                            changePipeElbow(pipe);
                            // Code 6 runs exactly the same steps as codes 3 and 5.
                            changePipeElbow(riserPipe);
                            var famInstance = doc.Create.NewElbowFitting(GetNearestConnector(pipe, intersectPoint),
                                                         GetNearestConnector(riserPipe, intersectPoint));

                            pipes.Add(pipe);
                            fitingFamilyInstances.Add(famInstance);
                        }
                        else if (LineExtend.judgeTwoLineTheirAreInTerst(line1, diameterLine2, line2, diameterLine1) == 4)
                        {
                            List<Pipe> midPipes = new List<Pipe>();
                            // For code 4 the riser is cut with SeparateHoldSelf instead of
                            // Separate. The uncut branch pipe is the tee's third connector, and
                            // only it is returned.
                            PipeExtend<Pipe> pipeExtendMidPipe = new PipeExtend<Pipe>(riserPipe);
                            midPipes = pipeExtendMidPipe.SeparateHoldSelf(intersectPoint);

                            FamilyInstance famInstance = null;
                            if (!isSSTee)
                            {
                                famInstance = doc.Create.NewTeeFitting(
                             GetNearestConnector(midPipes[0], intersectPoint),
                             GetNearestConnector(midPipes[1], intersectPoint),
                             GetNearestConnector(pipe, intersectPoint));
                            }
                            else
                            {
                                famInstance
                                    = NewTeeFittingY(GetTeePipes(midPipes, pipe), fs, isSSTee);
                            }

                            pipes.Add(pipe);
                            fitingFamilyInstances.Add(famInstance);
                        }
                    }
                    /*当横支管与立干管处于一条直线时是另外一种情况*/
                    else if (LineExtend.judgeTwoLineRelativePosition(line1, line2, diameterLine2, diameterLine1) == 2)
                    {
                        // Set once the direct mid-pipe route has been built. While it stays false,
                        // the fallback block below takes over.
                        bool isDealConnect = false;
                        // Judging by their use below, p1 lies on the riser side (the riser is cut
                        // or joined there) and p2 on the branch side.
                        var p1 = RevitToolsHelp.GetDLineP(pt1Line2, pt2Line2, pt1Line1, pt2Line1);
                        var p2 = RevitToolsHelp.GetDLineP(pt1Line1, pt2Line1, pt1Line2, pt2Line2);

                        // The mid pipe is built from mainPipe and then resized to toMidDiameter
                        // before its end points are read.
                        Pipe midPipe = RevitToolsHelp.NewPipe(mainPipe, p1, p2);


                        //判断中管是坡向主管的方向还是背离主管的方向
                        midPipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).Set(toMidDiameter);
                        var pointPipeThreeZero = (((midPipe.Location as LocationCurve).Curve) as Line).GetEndPoint(0);
                        var pointPipeThreeOne = (((midPipe.Location as LocationCurve).Curve) as Line).GetEndPoint(1);

                        var locationCurve = (midPipe.Location as LocationCurve) as LocationCurve;
                        // distancePoints is measured before any tilt is applied. Both the length
                        // check and the fallback raise use this untilted value.
                        var distancePoints = pointPipeThreeZero.DistanceTo(pointPipeThreeOne);
                        // Tilting is skipped when the branch pipe has no slope, or when
                        // RevitToolsHelp.isRiserPipe reports the mid pipe itself.
                        if (originRiserPipeSlope != 0
                            && !RevitToolsHelp.isRiserPipe(midPipe))
                        {
                            #region 判断是坡向主管还是背向主管
                            // The end offset is length × sin(slope). For example, a length of 2.0
                            // with a slope of 0.02 gives an offset of about 0.04.
                            var raise = distancePoints * Math.Sin(originRiserPipeSlope);

                            // 则是表示断点是p1 p2 是终点

                            if (pointPipeThreeZero.DistanceTo(p1) < pointPipeThreeOne.DistanceTo(p1))
                            {
                                // The end nearer p1 is lowered and the curve is rebuilt from it to
                                // the other end. getNewPipe is called with the lowered point only
                                // in this position case.
                                var point = new XYZ(pointPipeThreeZero.X, pointPipeThreeZero.Y,
                                    pointPipeThreeZero.Z - raise);
                                RevitToolsHelp.getNewPipe(midPipe, point, doc);
                                var line = Line.CreateBound(point, pointPipeThreeOne);
                                locationCurve.Curve = line;
                            }
                            else
                            {
                                // When the far end is nearer p1, that end is lowered instead, and
                                // the new curve runs in the opposite direction from the original.
                                var point = new XYZ(pointPipeThreeOne.X, pointPipeThreeOne.Y,
                                    pointPipeThreeOne.Z - raise);
                                var line = Line.CreateBound(point, pointPipeThreeZero);
                                locationCurve.Curve = line;
                            }
                            // Moving the pipe there and back leaves no net displacement. It is
                            // done right after the curve is replaced, which is the step other
                            // cases label as refreshing the display state.
                            ElementTransformUtils.MoveElement(midPipe.Document, midPipe.Id, new XYZ(0.001, 0.001, 0.001));
                            ElementTransformUtils.MoveElement(midPipe.Document, midPipe.Id, -1 * new XYZ(0.001, 0.001, 0.001));
                            #endregion

                        }

                        // The direct route is used when the mid pipe reaches the minimum length: a
                        // tee on the riser at p1 and an elbow to the branch pipe at p2.
                        if (distancePoints >= distance)
                        {
                            // 相应的长度， 并且将分割后的硬管打断 
                            List<Pipe> riserPipes = new List<Pipe>();
                            // The riser is cut at p1 so its two halves and the mid pipe can share
                            // one tee.
                            PipeExtend<Pipe> pipeExtendriserPipe = new PipeExtend<Pipe>(riserPipe);
                            riserPipes = pipeExtendriserPipe.Separate(p1);
                            FamilyInstance famInstance1 = null;
                            if (!isSSTee)
                            {
                                famInstance1 = doc.Create.NewTeeFitting(
                                                         GetNearestConnector(riserPipes[0], p1),
                                                         GetNearestConnector(riserPipes[1], p1),
                                                         GetNearestConnector(midPipe, p1));
                            }
                            else
                            {
                                famInstance1
                                    = NewTeeFittingY(GetTeePipes(riserPipes, midPipe), fs, isSSTee);
                            }

                            // changePipeElbow is applied to both pipes before NewElbowFitting;
                            // every elbow in this method follows that same order.
                            changePipeElbow(pipe);
                            changePipeElbow(midPipe);
                            var famInstance2 = doc.Create.NewElbowFitting(GetNearestConnector(midPipe, p2),
                                                      GetNearestConnector(pipe, p2));
                            pipes.Add(pipe);
                            isDealConnect = true;
                            fitingFamilyInstances.Add(famInstance1);
                            fitingFamilyInstances.Add(famInstance2);
                        }


                        // The mid pipe is too short, so it is replaced by a longer pipe whose far
                        // end is moved along the branch pipe.
                        if (!isDealConnect)
                        {
                            doc.Delete(midPipe.Id);//先删除，防止抬升值的线段中的p2点与主管p1点的线段出现过短


                            // The raise is the leg of a right triangle whose hypotenuse is
                            // distance. If p1–p2 is perpendicular to the branch pipe, the new pipe
                            // comes out exactly distance long. For example, distance 1.25 and
                            // distancePoints 0.75 give sqrt(1.5625 − 0.5625) = 1.0. Since this
                            // block only runs when distancePoints < distance, the square root's
                            // argument is positive.
                            var raise = Math.Sqrt(distance * distance - distancePoints * distancePoints);

                            #region 找寻端点和终点

                            // upPoint is the branch pipe's end point farther from p2, which is the
                            // direction the new end point moves.
                            var upPoint = pt1Line2.DistanceTo(p2) > pt2Line2.DistanceTo(p2) ? pt1Line2 : pt2Line2;
                            var downPoint = pt1Line2.DistanceTo(p2) < pt2Line2.DistanceTo(p2) ? pt1Line2 : pt2Line2;
                            #endregion

                            // If the branch pipe has less than raise of length beyond p2, only
                            // errorMSG is set. The deleted mid pipe stays deleted, and the
                            // sub-transaction still commits.
                            if (upPoint.DistanceTo(p2) < raise)
                            {
                                errorMSG = Resource.MidPipe_RiserPipe_Distance_Short;
                            }
                            else
                            {
                                // The new end point sits raise along the branch pipe from p2,
                                // toward upPoint.
                                var lineNewPoint = p2 + raise * (upPoint - p2).Normalize();

                                // The replacement pipe starts at p1 on the riser and takes the mid
                                // diameter.
                                Pipe newPipe = RevitToolsHelp.NewPipe(mainPipe, p1, lineNewPoint);
                                newPipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).Set(toMidDiameter);


                                var riserPipes = new List<Pipe>();
                                PipeExtend<Pipe> pipeExtendriserPipe = new PipeExtend<Pipe>(riserPipe);
                                riserPipes = pipeExtendriserPipe.Separate(p1);
                                if (!isSSTee)
                                {
                                    doc.Create.NewTeeFitting(
                                    GetNearestConnector(riserPipes[0], p1),
                                    GetNearestConnector(riserPipes[1], p1),
                                    GetNearestConnector(newPipe, p1));
                                }
                                else
                                {
                                    NewTeeFittingY(GetTeePipes(riserPipes, newPipe), fs, isSSTee);
                                }

                                // The model is regenerated after the tee is placed so that the
                                // connectors read next reflect the new elements.
                                doc.Regenerate();


                                changePipeElbow(newPipe);
                                changePipeElbow(pipe);

                                Connector fromConnectror = GetNearestConnector(newPipe, lineNewPoint);
                                Connector toConnector = GetNearestConnector(pipe, lineNewPoint);
                                // The angle, converted to degrees, is taken between the Z axes of
                                // the two connectors that meet at lineNewPoint.
                                double angle = fromConnectror.CoordinateSystem.BasisZ.AngleTo(toConnector.CoordinateSystem.BasisZ) * 180 / Math.PI;
                                // Below 175° an elbow can be placed. At 175° and above the two
                                // ends face each other nearly head-on, so the code bridges them
                                // with a flexible pipe instead.
                                if (angle < 175)
                                {
                                    var famInstance = doc.Create.NewElbowFitting(fromConnectror, toConnector);

                                }
                                else
                                {
                                    // 如果判别出角度为180， 则是同一方向上

                                    // 重新修改坐标点
                                    // 第二点会乘以 0.3的距离， 则是临时的论证
                                    LocationCurve locationCurveTmp = (pipe.Location as LocationCurve) as LocationCurve;
                                    // The branch pipe is reshaped to run from upPoint to a point a
                                    // further 0.3 × raise along, which leaves a gap for the
                                    // flexible pipe. For example, with raise 1.0 the gap is 0.3.
                                    var pt2 = lineNewPoint + 0.3 * raise * (upPoint - p2).Normalize();
                                    var line = Line.CreateBound(upPoint, pt2);
                                    locationCurveTmp.Curve = line;

                                    toConnector = GetNearestConnector(pipe, pt2);
                                    // 链接两端
                                    var flexPipeTypes = GetElementByClass(typeof(FlexPipeType), doc);
                                    // The first FlexPipeType found in the document is used. If
                                    // there is none, ElementAt throws, and the catch below reports
                                    // a failed connection and rolls back.
                                    FlexPipeType fPT = flexPipeTypes.ElementAt(0) as FlexPipeType;
                                    var flexPipe = doc.Create.NewFlexPipe(fromConnectror, toConnector, fPT);
                                    // The flexible pipe takes the riser's outer diameter
                                    // (diameterLine2).
                                    flexPipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).Set(diameterLine2);
                                }
                                pipes.Add(pipe);
                            }
                            // Regeneration runs whether the fallback succeeded or stopped at the
                            // too-short error.
                            doc.Regenerate();
                        }

                    }
                    else if (LineExtend.judgeTwoLineRelativePosition(line1, line2, diameterLine2, diameterLine1) == 3)
                    {
                        // Code 3 uses the same p1/p2 mid pipe, but in this case it is joined to
                        // both pipes with elbows only and no pipe is cut.
                        var p1 = RevitToolsHelp.GetDLineP(pt1Line2, pt2Line2, pt1Line1, pt2Line1);
                        var p2 = RevitToolsHelp.GetDLineP(pt1Line1, pt2Line1, pt1Line2, pt2Line2);

                        Pipe midPipe = RevitToolsHelp.NewPipe(mainPipe, p1, p2);

                        midPipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).Set(toMidDiameter);
                        var pointPipeThreeZero = ((midPipe.Location as LocationCurve).Curve as Line).GetEndPoint(0);
                        var pointPipeThreeOne = ((midPipe.Location as LocationCurve).Curve as Line).GetEndPoint(1);

                        var secLocationCurve = (midPipe.Location as LocationCurve) as LocationCurve;
                        var distancePoints = pointPipeThreeZero.DistanceTo(pointPipeThreeOne);
                        bool isDealConnect = false;
                        if (originRiserPipeSlope != 0
                            && !RevitToolsHelp.isRiserPipe(midPipe))
                        {

                            // Unlike codes 2 and 5, the end nearer p1 is raised by the offset
                            // rather than lowered, and getNewPipe is not called.
                            var raise = distancePoints * Math.Sin(originRiserPipeSlope);

                            // 则是表示断点是p1 p2 是终点

                            if (pointPipeThreeZero.DistanceTo(p1) < pointPipeThreeOne.DistanceTo(p1))
                            {
                                var point = new XYZ(pointPipeThreeZero.X, pointPipeThreeZero.Y,
                                    pointPipeThreeZero.Z + raise);
                                var line = Line.CreateBound(point, pointPipeThreeOne);
                                secLocationCurve.Curve = line;
                            }
                            else
                            {
                                var point = new XYZ(pointPipeThreeOne.X, pointPipeThreeOne.Y,
                                    pointPipeThreeOne.Z + raise);
                                var line = Line.CreateBound(point, pointPipeThreeZero);
                                secLocationCurve.Curve = line;
                            }
                            #region 移动该动区域，以实现显示状态的更新

                            ElementTransformUtils.MoveElement(midPipe.Document, midPipe.Id, new XYZ(0.001, 0.001, 0.001));
                            ElementTransformUtils.MoveElement(midPipe.Document, midPipe.Id, -1 * new XYZ(0.001, 0.001, 0.001));

                            #endregion

                        }
                        // When the mid pipe is long enough, all three pipes go through
                        // changePipeElbow. Elbows are then placed at p2 (to the branch) and at p1
                        // (to the riser).
                        if (distancePoints >= distance)
                        {
                            changePipeElbow(pipe);
                            changePipeElbow(midPipe);
                            changePipeElbow(riserPipe);
                            var famInstance1 = doc.Create.NewElbowFitting(
                                                         GetNearestConnector(midPipe, p2),
                                                         GetNearestConnector(pipe, p2));
                            var famInstance2 = doc.Create.NewElbowFitting(
                                                         GetNearestConnector(midPipe, p1),
                                                         GetNearestConnector(riserPipe, p1));
                            pipes.Add(pipe);
                            isDealConnect = true;
                            fitingFamilyInstances.Add(famInstance1);
                            fitingFamilyInstances.Add(famInstance2);

                        }

                        if (!isDealConnect)
                        {
                            doc.Delete(midPipe.Id);//先删除，防止抬升值的线段中的p2点与主管p1点的线段出现过短


                            var raise = Math.Sqrt(distance * distance - distancePoints * distancePoints);
                            // Code 3 adds 10 % to the raise; for example, 1.0 becomes 1.1. Codes 2
                            // and 4 use the raise unscaled.
                            raise = 1.1 * raise;
                            #region 找寻端点和终点

                            // Here the new end point moves along the riser. upPoint is the riser
                            // end point farther from p1.
                            var upPoint = pt1Line1.DistanceTo(p1) > pt2Line1.DistanceTo(p1) ? pt1Line1 : pt2Line1;
                            var downPoint = pt1Line1.DistanceTo(p1) < pt2Line1.DistanceTo(p1) ? pt1Line1 : pt2Line1;
                            #endregion
                            // If the riser has less than raise of length beyond p1, only errorMSG
                            // is set and no replacement pipe is created.
                            if (upPoint.DistanceTo(p1) < raise)
                            {
                                errorMSG = Resource.MidPipe_RiserPipe_Distance_Short;
                            }
                            else
                            {
                                // The new end point sits raise along the riser from p1.
                                var lineNewPoint = p1 + raise * (upPoint - p1).Normalize();

                                // The replacement pipe runs from p2 on the branch side to the
                                // point moved along the riser.
                                Pipe newPipe = RevitToolsHelp.NewPipe(mainPipe, p2, lineNewPoint);
                                newPipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).Set(toMidDiameter);
                                changePipeElbow(pipe);
                                changePipeElbow(newPipe);
                                changePipeElbow(riserPipe);

                                // The replacement pipe meets the uncut branch pipe at p2 with an
                                // elbow.
                                var famInstance1 = doc.Create.NewElbowFitting(
                                                                     GetNearestConnector(newPipe, p2),
                                                                     GetNearestConnector(pipe, p2));


                                Connector fromConnectror = GetNearestConnector(newPipe, lineNewPoint);
                                // The connector on the riser is the one nearest p1, not the one
                                // nearest lineNewPoint.
                                Connector toConnector = GetNearestConnector(riserPipe, p1);

                                double angle = fromConnectror.CoordinateSystem.BasisZ.AngleTo(toConnector.CoordinateSystem.BasisZ) * 180 / Math.PI;
                                if (angle < 175)
                                {
                                    var faminstance = doc.Create.NewElbowFitting(fromConnectror, toConnector);
                                }
                                else
                                {
                                    //  修改参考点
                                    var riserLocationCurve = (riserPipe.Location as LocationCurve) as LocationCurve;
                                    // The riser is shortened to end 0.3 × raise past lineNewPoint,
                                    // seen from p1, so that the flexible pipe can span the gap.
                                    var p3 = lineNewPoint + 0.3 * raise * (upPoint - p1).Normalize();
                                    var line = Line.CreateBound(upPoint, p3);
                                    riserLocationCurve.Curve = line;

                                    toConnector = GetNearestConnector(riserPipe, p3);
                                    var flexPipeTypes = GetElementByClass(typeof(FlexPipeType), doc);
                                    FlexPipeType fPT = flexPipeTypes.ElementAt(0) as FlexPipeType;
                                    var flexPipe = doc.Create.NewFlexPipe(fromConnectror, toConnector, fPT);
                                    // The flexible pipe takes the riser's RBS_PIPE_DIAMETER_PARAM
                                    // value, whereas code 2 uses the riser's outer diameter.
                                    flexPipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).Set(riserPipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).AsDouble());

                                }


                                pipes.Add(pipe);
                            }
                            doc.Regenerate();
                        }
                    }
                    // 如果横支管位于竖管的下方
                    else if (LineExtend.judgeTwoLineRelativePosition(line1, line2, diameterLine2, diameterLine1) == 4)
                    {
                        // Code 4 ties the mid pipe into the branch pipe with a tee at p2 and into
                        // the riser with an elbow at p1.
                        var p1 = RevitToolsHelp.GetDLineP(pt1Line2, pt2Line2, pt1Line1, pt2Line1);
                        var p2 = RevitToolsHelp.GetDLineP(pt1Line1, pt2Line1, pt1Line2, pt2Line2);

                        Pipe midPipe = RevitToolsHelp.NewPipe(mainPipe, p1, p2);

                        midPipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).Set(toMidDiameter);
                        var pointPipeThreeZero = ((midPipe.Location as LocationCurve).Curve as Line).GetEndPoint(0);
                        var pointPipeThreeOne = ((midPipe.Location as LocationCurve).Curve as Line).GetEndPoint(1);
                        var secLocationCurve = (midPipe.Location as LocationCurve) as LocationCurve;
                        var distancePoints = pointPipeThreeZero.DistanceTo(pointPipeThreeOne);
                        bool isDealConnect = false;

                        if (originRiserPipeSlope != 0
                            && !RevitToolsHelp.isRiserPipe(midPipe))
                        {
                            // As in code 3, the end nearer p1 is raised by length × sin(slope).
                            var raise = distancePoints * Math.Sin(originRiserPipeSlope);

                            // 则是表示断点是p1 p2 是终点

                            if (pointPipeThreeZero.DistanceTo(p1) < pointPipeThreeOne.DistanceTo(p1))
                            {
                                var point = new XYZ(pointPipeThreeZero.X, pointPipeThreeZero.Y,
                                    pointPipeThreeZero.Z + raise);
                                var line = Line.CreateBound(point, pointPipeThreeOne);
                                secLocationCurve.Curve = line;
                            }
                            else
                            {
                                var point = new XYZ(pointPipeThreeOne.X, pointPipeThreeOne.Y,
                                    pointPipeThreeOne.Z + raise);
                                var line = Line.CreateBound(point, pointPipeThreeZero);
                                secLocationCurve.Curve = line;
                            }
                            #region 移动该动区域，以实现显示状态的更新

                            ElementTransformUtils.MoveElement(midPipe.Document, midPipe.Id, new XYZ(0.001, 0.001, 0.001));
                            ElementTransformUtils.MoveElement(midPipe.Document, midPipe.Id, -1 * new XYZ(0.001, 0.001, 0.001));

                            #endregion

                        }
                        if (distancePoints >= distance)
                        {
                            // 判别中管连接主管进行T型连接，还是连接立管

                            List<Pipe> linePipes = new List<Pipe>();
                            // The branch pipe is cut at p2, and its halves plus the mid pipe form
                            // the tee.
                            PipeExtend<Pipe> pipeExtendpipe = new PipeExtend<Pipe>(pipe);
                            linePipes = pipeExtendpipe.Separate(p2);

                            FamilyInstance famInstance = null;
                            if (!isSSTee)
                            {
                                famInstance = doc.Create.NewTeeFitting(
                             GetNearestConnector(linePipes[0], p2),
                             GetNearestConnector(linePipes[1], p2),
                             GetNearestConnector(midPipe, p2));
                            }
                            else
                            {
                                famInstance
                                    = NewTeeFittingY(GetTeePipes(linePipes, midPipe), fs, isSSTee);
                            }


                            changePipeElbow(midPipe);
                            changePipeElbow(riserPipe);
                            // The mid pipe reaches the riser through an elbow at p1, so the riser
                            // is not cut.
                            var famInstance2 = doc.Create.NewElbowFitting(GetNearestConnector(midPipe, p1),
                                                      GetNearestConnector(riserPipe, p1));

                            // The two halves of the branch pipe are returned.
                            pipes.AddRange(linePipes);
                            isDealConnect = true;
                            fitingFamilyInstances.Add(famInstance);
                            fitingFamilyInstances.Add(famInstance2);
                        }

                        if (!isDealConnect)
                        {
                            doc.Delete(midPipe.Id);//先删除，防止抬升值的线段中的p2点与主管p1点的线段出现过短

                            // The raise comes from the same right-triangle rule as code 2, without
                            // code 3's 10 % increase.
                            var raise = Math.Sqrt(distance * distance - distancePoints * distancePoints);
                            #region 找寻端点和终点

                            // The new end point moves along the riser, away from p1 toward its far
                            // end.
                            var upPoint = pt1Line1.DistanceTo(p1) > pt2Line1.DistanceTo(p1) ? pt1Line1 : pt2Line1;
                            var downPoint = pt1Line1.DistanceTo(p1) < pt2Line1.DistanceTo(p1) ? pt1Line1 : pt2Line1;
                            #endregion
                            if (upPoint.DistanceTo(p1) < raise)
                            {
                                errorMSG = Resource.MidPipe_RiserPipe_Distance_Short;
                            }
                            else
                            {
                                // The new end point sits raise along the riser from p1.
                                var lineNewPoint = p1 + raise * (upPoint - p1).Normalize();


                                // 创建新的线段
                                Pipe newPipe = RevitToolsHelp.NewPipe(mainPipe, p2, lineNewPoint);
                                // The replacement pipe runs from p2 on the branch side and takes
                                // the mid diameter.
                                newPipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).Set(toMidDiameter);


                                // 判别中管连接主管进行T型连接，还是连接立管
                                List<Pipe> linePipes = new List<Pipe>();
                                PipeExtend<Pipe> pipeExtendpipe = new PipeExtend<Pipe>(pipe);
                                // As in the long-enough case, the branch pipe is cut at p2 and
                                // joined to the replacement pipe by a tee.
                                linePipes = pipeExtendpipe.Separate(p2);

                                if (!isSSTee)
                                {
                                    doc.Create.NewTeeFitting(
                                GetNearestConnector(linePipes[0], p2),
                                GetNearestConnector(linePipes[1], p2),
                                GetNearestConnector(newPipe, p2));
                                }
                                else
                                {
                                    NewTeeFittingY(GetTeePipes(linePipes, newPipe), fs, isSSTee);
                                }



                                // The model is regenerated so that the connectors of the tee and
                                // the replacement pipe are current before the elbow or flexible
                                // pipe is made.
                                doc.Regenerate();


                                changePipeElbow(newPipe);
                                changePipeElbow(riserPipe);

                                Connector fromConnectror = GetNearestConnector(newPipe, lineNewPoint);
                                Connector toConnector = GetNearestConnector(riserPipe, p1);
                                double angle = fromConnectror.CoordinateSystem.BasisZ.AngleTo(toConnector.CoordinateSystem.BasisZ) * 180 / Math.PI;
                                // At 175° and above the ends face each other nearly head-on, so a
                                // flexible pipe is used instead of an elbow.
                                if (angle < 175)
                                {
                                    var famInstance = doc.Create.NewElbowFitting(fromConnectror, toConnector);
                                }
                                else
                                {
                                    //修改参数值
                                    var riserLocationCurve = (riserPipe.Location as LocationCurve) as LocationCurve;
                                    // The riser is reshaped to run from upPoint to 0.3 × raise
                                    // past lineNewPoint, which opens the gap the flexible pipe
                                    // spans.
                                    var p3 = lineNewPoint + 0.3 * raise * (upPoint - p1).Normalize();
                                    var line = Line.CreateBound(upPoint, p3);
                                    riserLocationCurve.Curve = line;

                                    toConnector = GetNearestConnector(riserPipe, p3);


                                    var flexPipeTypes = GetElementByClass(typeof(FlexPipeType), doc);
                                    FlexPipeType fPT = flexPipeTypes.ElementAt(0) as FlexPipeType;
                                    var flexPipe = doc.Create.NewFlexPipe(fromConnectror, toConnector, fPT);
                                    // The flexible pipe takes the riser's RBS_PIPE_DIAMETER_PARAM
                                    // value.
                                    flexPipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).Set(riserPipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).AsDouble());


                                }
                                // The branch pipe halves are added only when the replacement route
                                // was built; after the too-short error nothing is returned from
                                // this case.
                                pipes.AddRange(linePipes);
                            }
                            doc.Regenerate();
                        }
                    }
                    else if (LineExtend.judgeTwoLineRelativePosition(line1, line2, diameterLine2, diameterLine1) == 5)
                    {
                        // Code 5 lowers the end nearer p1 by the slope offset and, when the mid
                        // pipe is long enough, places tees on both pipes.
                        var p1 = RevitToolsHelp.GetDLineP(pt1Line2, pt2Line2, pt1Line1, pt2Line1);
                        var p2 = RevitToolsHelp.GetDLineP(pt1Line1, pt2Line1, pt1Line2, pt2Line2);

                        Pipe midPipe = RevitToolsHelp.NewPipe(mainPipe, p1, p2);

                        midPipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).Set(toMidDiameter);
                        var pointPipeThreeZero = ((midPipe.Location as LocationCurve).Curve as Line).GetEndPoint(0);
                        var pointPipeThreeOne = ((midPipe.Location as LocationCurve).Curve as Line).GetEndPoint(1);
                        var secLocationCurve = (midPipe.Location as LocationCurve) as LocationCurve;
                        var distancePoints = pointPipeThreeZero.DistanceTo(pointPipeThreeOne);
                        bool isDealConnect = false;

                        if (originRiserPipeSlope != 0
                            && !RevitToolsHelp.isRiserPipe(midPipe))
                        {
                            var raise = distancePoints * Math.Sin(originRiserPipeSlope);

                            // 则是表示断点是p1 p2 是终点

                            if (pointPipeThreeZero.DistanceTo(p1) < pointPipeThreeOne.DistanceTo(p1))
                            {
                                var point = new XYZ(pointPipeThreeZero.X, pointPipeThreeZero.Y,
                                    pointPipeThreeZero.Z - raise);
                                var line = Line.CreateBound(point, pointPipeThreeOne);
                                secLocationCurve.Curve = line;
                            }
                            else
                            {
                                var point = new XYZ(pointPipeThreeOne.X, pointPipeThreeOne.Y,
                                    pointPipeThreeOne.Z - raise);
                                var line = Line.CreateBound(point, pointPipeThreeZero);
                                secLocationCurve.Curve = line;
                            }
                            #region 移动该动区域，以实现显示状态的更新

                            ElementTransformUtils.MoveElement(midPipe.Document, midPipe.Id, new XYZ(0.001, 0.001, 0.001));
                            ElementTransformUtils.MoveElement(midPipe.Document, midPipe.Id, -1 * new XYZ(0.001, 0.001, 0.001));

                            #endregion

                        }
                        if (distancePoints >= distance)
                        {
                            // 相应的长度， 开始移动pipe 两端的点
                            List<Pipe> pipesTmp = new List<Pipe>();
                            PipeExtend<Pipe> pipeExtendpipe = new PipeExtend<Pipe>(pipe);
                            // The branch pipe is cut at p2 for the first tee, and the riser is cut
                            // at p1 for the second. The mid pipe is the third connector of both
                            // tees.
                            pipesTmp = pipeExtendpipe.Separate(p2);
                            FamilyInstance famInstance = null;

                            if (!isSSTee)
                            {
                                famInstance = doc.Create.NewTeeFitting(
                                                         GetNearestConnector(pipesTmp[0], p2),
                                                         GetNearestConnector(pipesTmp[1], p2),
                                                         GetNearestConnector(midPipe, p2));
                            }
                            else
                            {
                                famInstance
                                    = NewTeeFittingY(GetTeePipes(pipesTmp, midPipe), fs, isSSTee);
                            }
                            List<Pipe> riserPipes = new List<Pipe>();
                            PipeExtend<Pipe> pipeExtendriserpipe = new PipeExtend<Pipe>(riserPipe);
                            riserPipes = pipeExtendriserpipe.Separate(p1);
                            FamilyInstance famInstance1 = null;
                            if (!isSSTee)
                            {
                                famInstance1 = doc.Create.NewTeeFitting(
                                                         GetNearestConnector(riserPipes[0], p1),
                                                         GetNearestConnector(riserPipes[1], p1),
                                                         GetNearestConnector(midPipe, p1));
                            }
                            else
                            {
                                famInstance1
                                    = NewTeeFittingY(GetTeePipes(riserPipes, midPipe), fs, isSSTee);
                            }


                            // Only the branch pipe halves are returned; the riser halves are not
                            // added.
                            pipes.AddRange(pipesTmp);
                            isDealConnect = true;
                            fitingFamilyInstances.Add(famInstance);
                            fitingFamilyInstances.Add(famInstance1);
                        }

                        if (!isDealConnect)
                        {
                            // Code 5 has no replacement route. A short mid pipe is deleted and
                            // errorMSG is set, yet the sub-transaction still commits.
                            doc.Delete(midPipe.Id);//先删除，防止抬升值的线段中的p2点与主管p1点的线段出现过短
                            doc.Regenerate();
                            errorMSG = Resource.MidPipe_RiserPipe_Distance_Short;
                        }
                    }
                    doc.Regenerate();
                    // Because of the break, only the first returned pipe is nudged there and back.
                    // An empty list skips the nudge.
                    foreach (Pipe pipeTmp in pipes)
                    {
                        ElementTransformUtils.MoveElement(pipeTmp.Document, pipeTmp.Id, new XYZ(0.001, 0.001, 0.001));
                        ElementTransformUtils.MoveElement(pipeTmp.Document, pipeTmp.Id, -1 * new XYZ(0.001, 0.001, 0.001));
                        break;
                    }

                    // The commit happens even when errorMSG was set by a too-short case, so the
                    // geometry changes made up to that point are kept.
                    trans.Commit();
                }
                catch (Exception)
                {
                    // Any exception thrown inside the sub-transaction, including a failed fitting
                    // creation, is reported as a failed connection and rolled back in the finally
                    // block.
                    errorMSG = Resource.Resource_ConnectFailed;
                }
                finally
                {
                    //如果任务没有提交说明有问题
                    if (trans != null)
                    {
                        // Whatever did not reach Committed status, whether through an exception or
                        // a thrown commit, is rolled back here.
                        var tranStatus = TransactionStatus.Uninitialized;
                        tranStatus = trans.GetStatus();
                        if (tranStatus != TransactionStatus.Committed)
                        {
                            trans.RollBack();
                        }
                    }

                }

                // The list is returned in every case, even after a rollback or an error message.
                // errorMSG is only assigned on failure and never cleared, so the caller's earlier
                // value stays when all goes well.
                return pipes;
            }



        }
    }
}
