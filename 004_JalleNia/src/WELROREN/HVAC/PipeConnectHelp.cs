/*
 * Joins two Revit pipes, riserPipe and pipe, with tee or elbow fittings and, where needed, a new
 * middle pipe between them. TPipeConnectRPipe may first move one pipe sideways so the two axes
 * meet, and then re-reads both lines. Inside a SubTransaction it classifies their relative
 * position with the LineExtend helpers. For each case it splits pipes and places fittings with the
 * helper methods of this partial class. Every fitting placed is then nudged and the
 * sub-transaction is committed, while any exception leads to a rollback in the finally block.
 * Problems are reported through errorMSG, and the returned list holds the pipes handed back to the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using WELROREN.HVAC;
using WELROREN.Revit;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using MepCurveHelp = JalleNia.CloudFamily.Utils.MepCurveHelp;

namespace WELROREN.HVAC
{
    public partial class PipeConnectHelp
    {
        /// <summary>
        /// model chooses which pipe the pre-move may shift: 1 moves pipe, 2 moves riserPipe, 3
        /// moves the one with the smaller outer diameter, and any other value moves nothing.
        /// isHengguan picks pipe instead of riserPipe as the template for a middle pipe. A nonzero
        /// midPipeDiameter, in millimetres, overrides that middle pipe's diameter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<Pipe> TPipeConnectRPipe(Pipe riserPipe, Pipe pipe, FamilySymbol fs, int model, ref string errorMSG ,bool isHengguan = false, double midPipeDiameter =0)
        {
            // curePipe is the template that RevitToolsHelp.NewPipe copies for the middle pipe in
            // positions 2 to 5, and it supplies the default diameter D1.
            Pipe curePipe = null;
            double D1 = 0;
            if (isHengguan)
            {
                curePipe = pipe;
            }
            else
            {
                curePipe = riserPipe;
            }
            // A midPipeDiameter of zero means "use the template's own diameter". Otherwise
            // millimetres are divided by 304.8 to get Revit's internal feet, e.g. 100 mm gives
            // about 0.328 ft.
            if (midPipeDiameter != 0)
            {
                D1 = midPipeDiameter / 304.8;
            }
            else
            {
                D1 = curePipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).AsDouble();
            }
            
            Autodesk.Revit.DB.Document doc = riserPipe.Document;
            bool model_revit = true;
            // A SubTransaction needs a Transaction already open on doc. It is only started later
            // inside the try block, so the pre-move below happens outside it.
            SubTransaction tran = new SubTransaction(doc);
            // isCommit becomes true only when the pre-move actually shifted a pipe. The same-plane
            // branch (position 1) connects nothing without it.
            bool isCommit = false;
            List<Pipe> crePipe = new List<Pipe>();
            // Both location curves are read as straight Lines, and their end points feed the
            // intersection helpers below.
            Line l_Line2 = riserPipe.Location as Autodesk.Revit.DB.LocationCurve != null ? ((Autodesk.Revit.DB.LocationCurve)riserPipe.Location).Curve as Line : null;
            Line l_Line = pipe.Location as Autodesk.Revit.DB.LocationCurve != null ? ((Autodesk.Revit.DB.LocationCurve)pipe.Location).Curve as Line : null;
            //计算点
            Autodesk.Revit.DB.XYZ l_XYZ_BEGIN = l_Line2.GetEndPoint(0);
            Autodesk.Revit.DB.XYZ l_XYZ_END = l_Line2.GetEndPoint(1);
            Autodesk.Revit.DB.XYZ l_XYZ_BEGIN1 = l_Line.GetEndPoint(0);
            Autodesk.Revit.DB.XYZ l_XYZ_END1 = l_Line.GetEndPoint(1);

            //构件的直径;
            double d1 = riserPipe.get_Parameter(BuiltInParameter.RBS_PIPE_OUTER_DIAMETER).AsDouble();
            double d2 = pipe.get_Parameter(BuiltInParameter.RBS_PIPE_OUTER_DIAMETER).AsDouble();
            //判断阈值
            double det = 19.68503937007874;
            //判断点
            XYZ p1 = RevitToolsHelp.GetDLineP(l_XYZ_BEGIN, l_XYZ_END, l_XYZ_BEGIN1, l_XYZ_END1);
            double dis1 = p1.DistanceTo(new XYZ(l_XYZ_BEGIN.X, l_XYZ_BEGIN.Y, p1.Z));
            // p2 mirrors p1: it comes from the pipe pair against the riser pair and is treated as
            // a point on riserPipe's line. dis2 is its distance to p1 taken at p2's height.
            XYZ p2 = RevitToolsHelp.GetDLineP(l_XYZ_BEGIN1, l_XYZ_END1, l_XYZ_BEGIN, l_XYZ_END);
            double dis2 = p2.DistanceTo(new XYZ(p1.X, p1.Y, p2.Z));

            #region 移动部分
            // Moving pipe by dis1 along the unit vector from p1 to the target puts p1 on the
            // target. E.g. p1 (10,0,3) and riser start (10,2,0) give target (10,2,3), dis1 2, and
            // a move of (0,2,0).
            if (model == 1)
            {
                //垂直pipe移动
                if (dis1 <= det)
                {
                    ((Autodesk.Revit.DB.LocationCurve)pipe.Location).Move((dis1) * (new XYZ(l_XYZ_BEGIN.X, l_XYZ_BEGIN.Y, p1.Z) - p1).Normalize());
                    isCommit = true;
                }
            }
            else if (model == 2)
            {
                //垂直riserPipe移动
                if (dis2 <= det)
                {
                    ((Autodesk.Revit.DB.LocationCurve)riserPipe.Location).Move((dis2) * (new XYZ(p1.X, p1.Y, p2.Z) - p2).Normalize());
                    isCommit = true;
                }
            }
            else if (model == 3)
            {
                //垂直pipe移动
                if (d1 > d2)
                {
                    if (dis1 <= det)
                    {
                        ((Autodesk.Revit.DB.LocationCurve)pipe.Location).Move((dis1) * (new XYZ(l_XYZ_BEGIN.X, l_XYZ_BEGIN.Y, p1.Z) - p1).Normalize());
                        isCommit = true;
                    }
                }
                else
                {
                    //垂直riserPipe移动
                    if (dis2 <= det)
                    {
                        ((Autodesk.Revit.DB.LocationCurve)riserPipe.Location).Move((dis2) * (new XYZ(p1.X, p1.Y, p2.Z) - p2).Normalize());
                        isCommit = true;
                    }
                }
            }
            //更新实际点位
            l_Line2 = riserPipe.Location as Autodesk.Revit.DB.LocationCurve != null ? ((Autodesk.Revit.DB.LocationCurve)riserPipe.Location).Curve as Line : null;
            l_Line = pipe.Location as Autodesk.Revit.DB.LocationCurve != null ? ((Autodesk.Revit.DB.LocationCurve)pipe.Location).Curve as Line : null;
            l_XYZ_BEGIN = l_Line2.GetEndPoint(0);
            l_XYZ_END = l_Line2.GetEndPoint(1);
            l_XYZ_BEGIN1 = l_Line.GetEndPoint(0);
            l_XYZ_END1 = l_Line.GetEndPoint(1);
            #endregion

            #region 连接部分
            MepCurveHelp.LineExtend lineExtend = new MepCurveHelp.LineExtend(l_Line);
            MepCurveHelp.LineExtend lineExtend1 = new MepCurveHelp.LineExtend(l_Line2);
            //两点联合最恰恰的点
            XYZ point = lineExtend.IntersectionPoint(l_Line2, 0.001);
            // d3 is pipe's slope. A nonzero value makes the middle pipe tilt by length * sin(d3)
            // below.
            var jianJuD1 = pipe.get_Parameter(BuiltInParameter.RBS_PIPE_SLOPE);
            var d3 = jianJuD1.AsDouble();
            var jianJu = 0.0;

            // jianJu is the shortest middle pipe allowed before fittings are placed, derived from
            // the two outer diameters. E.g. d1 = d2 = 0.5 gives 1.325. d1 0.3 with d2 0.5 gives
            // 2.25*0.3 + 0.25 = 0.925. d2 exactly 3*d1 falls into the last branch.
            if (d1 > d2)
            {
                jianJu = 2.26 * d1;
            }
            else if (d1 == d2)
            {
                jianJu = 2.65 * d1;
            }
            //当中间管的直径大于主管直径且不大于2倍主管直径
            else if (d2 > d1 && d2 <= 2 * d1)
            {
                jianJu = 2.25 * d1 + 0.5 * d2;
            }
            //当中间管的直径大于二倍主管直径且小于3倍主管直径
            else if (d2 > 2 * d1 && d2 < 3 * d1)
            {
                jianJu = 2.7 * d1 + 0.5 * d2;
            }
            else
            {
                jianJu = 3.5 * d1 + 0.5 * d2;
            }
            //存放放置族的列表
            List<FamilyInstance> fis = new List<FamilyInstance>();
            try
            {
                try
                {
                    // The sub-transaction starts inside the try block, so the finally block can
                    // roll back whatever is done from here on.
                    tran.Start();
                    // The classifier is called again for each else-if with the same inputs. Result
                    // 1 joins the pipes directly at point. Results 2 to 5 build a middle pipe from
                    // p21 to p22. Any other result places nothing, sets no message, and still
                    // commits.
                    if (MepCurveHelp.LineExtend.judgeTwoLineRelativePosition(l_Line2, l_Line, d1, d2) == 1)
                    {
                        //主管和连接管在一个平面上
                        //阔的+
                        //断开
                        if (MepCurveHelp.LineExtend.judgeTwoLineTheirAreInTerst(l_Line2, d1, l_Line, d2) == 2)
                        {   //交点不在任意一方
                            //判断是否沿主管自动延长
                            if (isCommit)
                            {
                                //分隔主管
                                List<Pipe> newPs = new List<Pipe>();
                                //沿交点分割成两条管子
                                MepCurveHelp.PipeExtend<Pipe> zhiPipe = new MepCurveHelp.PipeExtend<Autodesk.Revit.DB.Plumbing.Pipe>(pipe);
                                // Separate returns the pieces of pipe split at point. Both pieces
                                // become tee inputs and are returned to the caller.
                                newPs = zhiPipe.Separate(point);
                                FamilyInstance FI = null;
                                if (!model_revit)
                                {
                                    FI = doc.Create.NewTeeFitting(FirstConnectDirectionNotConnected(newPs[0], point), FirstConnectDirectionNotConnected(newPs[1], point), FirstConnectDirectionNotConnected(riserPipe, point));

                                }
                                else
                                {
                                    // NewTeeFittingY builds the tee with family symbol fs from the
                                    // pipes that NewAdd gathers from the split pieces and
                                    // riserPipe.
                                    FI = NewTeeFittingY(NewAdd(newPs, riserPipe), fs, model_revit);

                                }
                                fis.Add(FI);
                                crePipe.AddRange(newPs);
                            }
                            else
                            {
                                // The message asks the user to first move the main pipe into the
                                // connection position, because the intersection lies at neither
                                // pipe's ends.
                                errorMSG = ("请先将主管合适距离移动到连接位置，再执行操作！该点不在主管任意一方，连接方式存在交点不在线段两端——————点击不可操作选项");
                            }
                        }
                        //不阔的2 4 5 6
                        else if (MepCurveHelp.LineExtend.judgeTwoLineTheirAreInTerst(l_Line2, d1, l_Line, d2) == 3 || MepCurveHelp.LineExtend.judgeTwoLineTheirAreInTerst(l_Line2, d1, l_Line, d2) == 5 || MepCurveHelp.LineExtend.judgeTwoLineTheirAreInTerst(l_Line2, d1, l_Line, d2) == 6)
                        {//当交点在主管的某端并且连接管的某端距离大于二者的管径之和时是一种不阔的２的情况，在阈值内是另一种
                         //当交点在连接管的某一端并且主管没有延长使交点在主管里面是一种不阔的４的情况
                         //当交点在连接管的某端并且主管切割使交点在主管里面是一种不阔的５的情况
                         //当交点在主管的一端并且不满足管径条件时是一种不阔的６情况，在阈值内是另一种。

                            //判断是否沿主管自动延长
                            if (isCommit)
                            {
                                // changePipeElbow runs on both pipes before NewElbowFitting. The
                                // elbow takes the connector that FirstConnectDirectionNotConnected
                                // returns for each pipe near point.
                                changePipeElbow(pipe);
                                changePipeElbow(riserPipe);
                                FamilyInstance FI = doc.Create.NewElbowFitting(FirstConnectDirectionNotConnected(pipe, point), FirstConnectDirectionNotConnected(riserPipe, point));
                                crePipe.Add(pipe);
                                fis.Add(FI);
                            }
                            else
                            {
                                errorMSG = ("请先将主管合适距离移动到连接位置，再执行操作！该点不在主管任意一方，连接方式存在交点不在线段两端——————点击不可操作选项");
                            }
                        }
                        //阔的2 4 5 6
                        else if (MepCurveHelp.LineExtend.judgeTwoLineTheirAreInTerst(l_Line2, d1, l_Line, d2) == 4)
                        {//当交点在连接管的某一端并且主管没有延长使交点在主管里面是一种不阔的４的情况
                            //判断是否沿主管自动延长
                            if (isCommit)
                            {
                                //分隔连接管
                                List<Pipe> newPs = new List<Pipe>();
                                //沿交点分割成两条管子
                                MepCurveHelp.PipeExtend<Pipe> zhiPipe = new MepCurveHelp.PipeExtend<Autodesk.Revit.DB.Plumbing.Pipe>(riserPipe);
                                newPs = zhiPipe.Separate(point);
                                FamilyInstance FI = null;
                                if (!model_revit)
                                {
                                    FI = doc.Create.NewTeeFitting(FirstConnectDirectionNotConnected(newPs[0], point), FirstConnectDirectionNotConnected(newPs[1], point), FirstConnectDirectionNotConnected(pipe, point));
                                }
                                else
                                {
                                    FI = NewTeeFittingY(NewAdd(newPs, pipe), fs, model_revit);
                                }

                                crePipe.Add(pipe);
                                fis.Add(FI);
                            }
                            else
                            {
                                errorMSG = ("请先将主管合适距离移动到连接位置，再执行操作！该点不在主管任意一方，连接方式存在交点不在线段两端——————点击不可操作选项");
                            }
                        }
                    }
                    else if (MepCurveHelp.LineExtend.judgeTwoLineRelativePosition(l_Line2, l_Line, d1, d2) == 2)
                    {
                        bool isYY = false;
                        // p21 and p22 repeat the p2 and p1 calls on the moved lines. Later
                        // branches split riserPipe at p21 and pipe at p22, so p21 is taken as
                        // lying on the riser line and p22 on the pipe line.
                        XYZ p21 = RevitToolsHelp.GetDLineP(l_XYZ_BEGIN1, l_XYZ_END1, l_XYZ_BEGIN, l_XYZ_END);
                        XYZ p22 = RevitToolsHelp.GetDLineP(l_XYZ_BEGIN, l_XYZ_END, l_XYZ_BEGIN1, l_XYZ_END1);
                        Pipe newP = RevitToolsHelp.NewPipe(curePipe, p21, p22);
                        newP.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).Set(D1);

                        LocationCurve lc = newP.Location as Autodesk.Revit.DB.LocationCurve;
                        XYZ xyz1= (newP.Location as Autodesk.Revit.DB.LocationCurve).Curve.GetEndPoint(0);
                        XYZ xyz2 = (newP.Location as Autodesk.Revit.DB.LocationCurve).Curve.GetEndPoint(1);

                        // length is measured before any tilt, so the jianJu test below uses the
                        // untilted span.
                        var length = xyz1.DistanceTo(xyz2);
                        // The tilt applies only when pipe has a slope and newP is not a riser per
                        // isRiserPipe. h = length * sin(d3), e.g. length 2 and d3 0.01 give h ≈
                        // 0.02. Here the end near p21 is lowered by h.
                        if (d3 !=0&& !RevitToolsHelp.isRiserPipe(newP))
                        {
                            double h = length * Math.Sin(d3);
                            
                            // The end of newP nearer p21 is the one shifted. In both branches the
                            // new bound line starts at that shifted end and finishes at the
                            // unchanged end.
                            if (xyz1.DistanceTo(p21) < xyz2.DistanceTo(p21))
                            {
                                XYZ xyz11 = new XYZ(xyz1.X, xyz1.Y, xyz1.Z -h);
                                RevitToolsHelp.getNewPipe(newP, xyz11, doc);
                                Curve _curve = Line.CreateBound(xyz11, xyz2);

                                lc.Curve = _curve;
                               
                            }
                            else
                            {
                                XYZ xyz12 = new XYZ(xyz2.X, xyz2.Y, xyz2.Z - h);
                                Curve _curve = Line.CreateBound(xyz12, xyz1);

                                lc.Curve = _curve;
                            }
                            // Moving newP by 0.001 on each axis and straight back leaves no net
                            // displacement, but makes Revit handle a move of the element after its
                            // curve was replaced.
                            ElementTransformUtils.MoveElement(newP.Document, newP.Id, new XYZ(0.001, 0.001, 0.001));
                            ElementTransformUtils.MoveElement(newP.Document, newP.Id, -1 * new XYZ(0.001, 0.001, 0.001));
                        }
                        // A middle pipe at least jianJu long gets its fittings. A shorter one is
                        // deleted, and the message says the distance is below the two diameters'
                        // sum and asks the user to offset the larger pipe first.
                        if (length >= jianJu)
                        {
                            List<Pipe> newPs = new List<Pipe>();
                            //沿交点分割成两条管子
                            MepCurveHelp.PipeExtend<Pipe> zhiPipe = new MepCurveHelp.PipeExtend<Autodesk.Revit.DB.Plumbing.Pipe>(riserPipe);
                            // riserPipe is split at p21, where newP starts its branch.
                            newPs = zhiPipe.Separate(p21);
                            FamilyInstance FI = null;
                            if (!model_revit)
                            {
                                FI = doc.Create.NewTeeFitting(FirstConnectDirectionNotConnected(newPs[0], p21), FirstConnectDirectionNotConnected(newPs[1], p21), FirstConnectDirectionNotConnected(newP, p21));
                            }
                            else
                            {
                                FI = NewTeeFittingY(NewAdd(newPs, newP), fs, model_revit);

                            }
                            // After the tee, an elbow at p22 joins newP to pipe. Only pipe is
                            // returned, not the riser pieces or newP.
                            changePipeElbow(pipe);
                            changePipeElbow(newP);
                            FamilyInstance FI2 = doc.Create.NewElbowFitting(FirstConnectDirectionNotConnected(newP, p22), FirstConnectDirectionNotConnected(pipe, p22));

                            crePipe.Add(pipe);
                            isYY = true;
                            fis.Add(FI);
                            fis.Add(FI2);
                        }
                        else
                        {
                            if (!isYY)
                            {
                                // Deleting newP removes the middle pipe. The pre-move, made
                                // outside the sub-transaction, stays, and the regeneration runs
                                // before the message is set.
                                doc.Delete(newP.Id);
                                doc.Regenerate();
                                errorMSG = ("距离小于两管径和不可操作选项，请点击一下两管中较大管，在点击左上角偏移进行偏移然后再生成模型");
                            }
                        }


                    }
                    else if (MepCurveHelp.LineExtend.judgeTwoLineRelativePosition(l_Line2, l_Line, d1, d2) == 3)
                    {
                        XYZ p21 = RevitToolsHelp.GetDLineP(l_XYZ_BEGIN1, l_XYZ_END1, l_XYZ_BEGIN, l_XYZ_END);
                        XYZ p22 = RevitToolsHelp.GetDLineP(l_XYZ_BEGIN, l_XYZ_END, l_XYZ_BEGIN1, l_XYZ_END1);
                        Pipe newP = RevitToolsHelp.NewPipe(curePipe, p21, p22);
                        newP.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).Set(D1);

                        XYZ xyz1 = (newP.Location as Autodesk.Revit.DB.LocationCurve).Curve.GetEndPoint(0);
                        XYZ xyz2 = (newP.Location as Autodesk.Revit.DB.LocationCurve).Curve.GetEndPoint(1);
                        LocationCurve lc = newP.Location as Autodesk.Revit.DB.LocationCurve;
                        var length = xyz1.DistanceTo(xyz2);
                        bool isYY = false;
                        if (d3 != 0&& !RevitToolsHelp.isRiserPipe(newP))
                        {
                            double h = length * Math.Sin(d3);
                            if (xyz1.DistanceTo(p21) < xyz2.DistanceTo(p21))
                            {
                                XYZ xyz11 = new XYZ(xyz1.X, xyz1.Y, xyz1.Z + h);
                                Curve _curve = Line.CreateBound(xyz11, xyz2);
                                lc.Curve = _curve;
                            }
                            else
                            {
                                XYZ xyz12 = new XYZ(xyz2.X, xyz2.Y, xyz2.Z + h);
                                Curve _curve = Line.CreateBound( xyz12,xyz1);
                                lc.Curve = _curve;
                            }
                            ElementTransformUtils.MoveElement(newP.Document, newP.Id, new XYZ(0.001, 0.001, 0.001));
                            ElementTransformUtils.MoveElement(newP.Document, newP.Id, -1 * new XYZ(0.001, 0.001, 0.001));
                        }
                        if (length >= jianJu)
                        {

                            // changePipeElbow runs on all three pipes because each of them takes
                            // part in an elbow below.
                            changePipeElbow(pipe);
                            changePipeElbow(newP);
                            changePipeElbow(riserPipe);
                            FamilyInstance FI = doc.Create.NewElbowFitting(FirstConnectDirectionNotConnected(newP, p22), FirstConnectDirectionNotConnected(pipe, p22));
                            FamilyInstance FI1 = doc.Create.NewElbowFitting(FirstConnectDirectionNotConnected(newP, p21), FirstConnectDirectionNotConnected(riserPipe, p21));
                            crePipe.Add(pipe);
                            isYY = true;
                            fis.Add(FI);
                            fis.Add(FI1);
                        }
                        else
                        {
                            if (!isYY)
                            {
                                doc.Delete(newP.Id);
                                doc.Regenerate();
                                errorMSG = ("距离小于两管径和不可操作选项，请点击一下两管中较大管，在点击左上角偏移进行偏移然后再生成模型");
                            }
                        }
                    }
                    else if (MepCurveHelp.LineExtend.judgeTwoLineRelativePosition(l_Line2, l_Line, d1, d2) == 4)
                    {
                        XYZ p21 = RevitToolsHelp.GetDLineP(l_XYZ_BEGIN1, l_XYZ_END1, l_XYZ_BEGIN, l_XYZ_END);
                        XYZ p22 = RevitToolsHelp.GetDLineP(l_XYZ_BEGIN, l_XYZ_END, l_XYZ_BEGIN1, l_XYZ_END1);
                        Pipe newP = RevitToolsHelp.NewPipe(curePipe, p21, p22);
                        newP.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).Set(D1);

                        XYZ xyz1 = (newP.Location as Autodesk.Revit.DB.LocationCurve).Curve.GetEndPoint(0);
                        XYZ xyz2 = (newP.Location as Autodesk.Revit.DB.LocationCurve).Curve.GetEndPoint(1);
                        LocationCurve lc = newP.Location as Autodesk.Revit.DB.LocationCurve;
                        var length = xyz1.DistanceTo(xyz2);
                        bool isYY = false;
                        if (d3 != 0 && !RevitToolsHelp.isRiserPipe(newP))
                        {
                            double h = length * Math.Sin(d3);
                            if (xyz1.DistanceTo(p21) < xyz2.DistanceTo(p21))
                            {
                                XYZ xyz11 = new XYZ(xyz1.X, xyz1.Y, xyz1.Z + h);
                                Curve _curve = Line.CreateBound(xyz11, xyz2);
                                lc.Curve = _curve;
                            }
                            else
                            {
                                XYZ xyz12 = new XYZ(xyz2.X, xyz2.Y, xyz2.Z + h);
                                Curve _curve = Line.CreateBound( xyz12, xyz1);
                                lc.Curve = _curve;
                            }
                            ElementTransformUtils.MoveElement(newP.Document, newP.Id, new XYZ(0.001, 0.001, 0.001));
                            ElementTransformUtils.MoveElement(newP.Document, newP.Id, -1 * new XYZ(0.001, 0.001, 0.001));
                        }
                        if (length >= jianJu)
                        {
                            //分隔主管
                            List<Pipe> newPs = new List<Pipe>();
                            //沿交点分割成两条管子
                            MepCurveHelp.PipeExtend<Pipe> zhiPipe = new MepCurveHelp.PipeExtend<Autodesk.Revit.DB.Plumbing.Pipe>(pipe);
                            // pipe, not riserPipe, is split here, so the tee sits on the pipe line
                            // at p22.
                            newPs = zhiPipe.Separate(p22);
                            FamilyInstance FI = null;
                            if (!model_revit)
                            {
                                FI = doc.Create.NewTeeFitting(FirstConnectDirectionNotConnected(newPs[0], p22), FirstConnectDirectionNotConnected(newPs[1], p22), FirstConnectDirectionNotConnected(newP, p22));
                            }
                            else
                            {
                                FI = NewTeeFittingY(NewAdd(newPs, newP), fs, model_revit);

                            }

                            changePipeElbow(newP);
                            changePipeElbow(riserPipe);
                            FamilyInstance FI2 = doc.Create.NewElbowFitting(FirstConnectDirectionNotConnected(newP, p21), FirstConnectDirectionNotConnected(riserPipe, p21));
                            // Both pieces of the split pipe are returned.
                            crePipe.AddRange(newPs);
                            isYY = true;
                            fis.Add(FI);
                            fis.Add(FI2);
                        }
                        else
                        {
                            if (!isYY)
                            {
                                doc.Delete(newP.Id);
                                doc.Regenerate();
                                errorMSG = ("距离小于两管径和不可操作选项，请点击一下两管中较大管，在点击左上角偏移进行偏移然后再生成模型");
                            }
                        }
                    }
                    else if (MepCurveHelp.LineExtend.judgeTwoLineRelativePosition(l_Line2, l_Line, d1, d2) == 5)
                    {
                        XYZ p21 = RevitToolsHelp.GetDLineP(l_XYZ_BEGIN1, l_XYZ_END1, l_XYZ_BEGIN, l_XYZ_END);
                        XYZ p22 = RevitToolsHelp.GetDLineP(l_XYZ_BEGIN, l_XYZ_END, l_XYZ_BEGIN1, l_XYZ_END1);
                        Pipe newP = RevitToolsHelp.NewPipe(curePipe, p21, p22);
                        newP.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).Set(D1);
                        XYZ xyz1 = (newP.Location as Autodesk.Revit.DB.LocationCurve).Curve.GetEndPoint(0);
                        XYZ xyz2 = (newP.Location as Autodesk.Revit.DB.LocationCurve).Curve.GetEndPoint(1);
                        LocationCurve lc = newP.Location as Autodesk.Revit.DB.LocationCurve;
                        var length = xyz1.DistanceTo(xyz2);
                        bool isYY = false;
                        if (d3 != 0 && !RevitToolsHelp.isRiserPipe(newP))
                        {
                            double h = length * Math.Sin(d3);
                            if (xyz1.DistanceTo(p21) < xyz2.DistanceTo(p21))
                            {
                                XYZ xyz11 = new XYZ(xyz1.X, xyz1.Y, xyz1.Z - h);
                                Curve _curve = Line.CreateBound(xyz11, xyz2);
                                lc.Curve = _curve;
                            }
                            else
                            {
                                XYZ xyz12 = new XYZ(xyz2.X, xyz2.Y, xyz2.Z - h);
                                Curve _curve = Line.CreateBound(xyz12,xyz1);
                                lc.Curve = _curve;
                            }
                            ElementTransformUtils.MoveElement(newP.Document, newP.Id, new XYZ(0.001, 0.001, 0.001));
                            ElementTransformUtils.MoveElement(newP.Document, newP.Id, -1 * new XYZ(0.001, 0.001, 0.001));
                        }
                        if (length >= jianJu)
                        {
                            //分隔主管
                            List<Pipe> newPs1 = new List<Pipe>();
                            //沿交点分割成两条管子
                            MepCurveHelp.PipeExtend<Pipe> zhiPipe1 = new MepCurveHelp.PipeExtend<Autodesk.Revit.DB.Plumbing.Pipe>(pipe);
                            newPs1 = zhiPipe1.Separate(p22);
                            FamilyInstance FI = null;
                            if (!model_revit)
                            {
                                FI = doc.Create.NewTeeFitting(FirstConnectDirectionNotConnected(newPs1[0], p22), FirstConnectDirectionNotConnected(newPs1[1], p22), FirstConnectDirectionNotConnected(newP, p22));
                            }
                            else
                            {
                                FI = NewTeeFittingY(NewAdd(newPs1, newP), fs, model_revit);

                            }

                            //分隔连接管
                            List<Pipe> newPs = new List<Pipe>();
                            //沿交点分割成两条管子
                            MepCurveHelp.PipeExtend<Pipe> zhiPipe = new MepCurveHelp.PipeExtend<Autodesk.Revit.DB.Plumbing.Pipe>(riserPipe);
                            // The second split reuses newP, which already has one end joined by
                            // the first tee.
                            newPs = zhiPipe.Separate(p21);
                            FamilyInstance FI2 = null;
                            if (!model_revit)
                            {
                                FI2 = doc.Create.NewTeeFitting(FirstConnectDirectionNotConnected(newPs[0], p21), FirstConnectDirectionNotConnected(newPs[1], p21), FirstConnectDirectionNotConnected(newP, p21));
                            }
                            else
                            {
                                FI2 = NewTeeFittingY(NewAdd(newPs, newP), fs, model_revit);
                            }
                            // Only the pieces of pipe are returned, not the riser pieces.
                            crePipe.AddRange(newPs1);
                            isYY = true;
                            fis.Add(FI);
                            fis.Add(FI2);
                        }
                        else
                        {
                            if (!isYY)
                            {
                                doc.Delete(newP.Id);
                                doc.Regenerate();
                                errorMSG = ("距离小于两管径和不可操作选项，请点击一下两管中较大管，在点击左上角偏移进行偏移然后再生成模型");
                            }
                        }

                    }

                    // The document regenerates so the fittings exist in place before each one in
                    // fis is nudged by 0.001 on each axis through LJRotateFamilyInstance. It
                    // regenerates again before the commit.
                    doc.Regenerate();
                    LJRotateFamilyInstance rota = new LJRotateFamilyInstance();
                    foreach (FamilyInstance ele3 in fis)
                    {
                        rota.MoveFamilyInstance(ele3, new XYZ(0.001, 0.001, 0.001));
                    }
                    doc.Regenerate();
                    // The commit is the last step in the try block, so any exception above skips
                    // it.
                    tran.Commit();
                }
                catch (System.Exception)
                {
                    // Every exception is caught and reported as this fixed code. Pipes already
                    // added to crePipe stay in the returned list.
                    errorMSG = ("存在异常代码：" + 20390);
                }
            }
            finally
            {
                // Any status other than Committed is rolled back, which undoes the splits, new
                // pipes and fittings made after Start. The pre-move made before Start is not
                // undone.
                if (tran != null)
                {
                    var sta = TransactionStatus.Committed;
                    sta = tran.GetStatus();
                    if (TransactionStatus.Committed != sta)
                    {
                        tran.RollBack();
                    }
                }
            }
            #endregion
            // crePipe is empty when no branch placed a connection, and in that case errorMSG says
            // why if a message was set.
            return crePipe;
        }


    }
}
