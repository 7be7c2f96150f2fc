/*
 * Places a tee or Y fitting family instance in Revit where three pipes meet: a main pipe, the pipe
 * that continues it, and a branch. Each public method validates the pipe list and opens a
 * SubTransaction, which Revit only allows inside an already open Transaction. It then finds where
 * the main and branch centerlines cross and, when the first two entries are the same element, cuts
 * that pipe there. Next it places and sizes the fitting, turns it until its connectors face the
 * pipe ends, and joins them. Any path that skips the commit leaves the finally block to roll the
 * sub-transaction back, so the document keeps none of its partial edits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using Autodesk.Revit.DB;
using JalleNia.CloudFamily.Utils;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using JalleNia.CloudFamily.Utils.ConnectHelp;

using WELROREN.Revit;
using Autodesk.Revit.DB.Mechanical;
using JalleNia.CloudFamily.RevitAPI2016;
using JalleNia.CloudFamily.Utils.FamilyHelp;

namespace WELROREN.HVAC
{
    public partial class PipeConnectHelp
    {
        /// <summary>
        /// 創建Y 接頭，用於鍋爐廠
        /// </summary>
        /// <param name="pipes">集合元素一次排序為 主管頂頭</param>
        /// <param name="fs"></param>
        /// <param name="IsSailingTee"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FamilyInstance NewTeeFittingY(IList<Pipe> pipes, FamilySymbol fs,Boolean IsSailingTee ) {
            // Stays null until the family instance is created, so a failure before placement has
            // no fitting to discard.
            FamilyInstance fitting = null;
            //1.初始化
            SubTransaction subTrans = null;
            Document doc = null;
            try {

                // Only the first three entries are used; a shorter list fails before any document
                // change or sub-transaction exists.
                if ( pipes.Count < 3)
                {
                    throw new ArgumentNullException("集合","集合沒有完整的管徑");
                }
                doc = pipes[0].Document;
                // Default roles follow list order: index 0 is the main pipe, index 1 its
                // continuation, index 2 the branch.
                PipeExtend<Pipe> pipe1 = new PipeExtend<Pipe>(pipes[0]);
                PipeExtend<Pipe> pipe2 = new PipeExtend<Pipe>(pipes[1]);
                PipeExtend<Pipe> pipe3 = new PipeExtend<Pipe>(pipes[2]);
                PipeExtend<Pipe> pipe2_separated = null;
                // Both casts assume straight pipes; a pipe whose location curve is not a Line
                // yields a null Line here.
                LineExtend line1 = new LineExtend((pipes[0].Location as LocationCurve).Curve as Line);
                LineExtend line3 = new LineExtend((pipes[2].Location as LocationCurve).Curve as Line);


                // A sailing tee swaps the first two roles, so pipes[1] becomes the main pipe and
                // pipes[0] the continuation. The main line used for the intersection is rebuilt
                // from pipes[1]; the branch line is unchanged.
                if(IsSailingTee)
                {
                    pipe1 = new PipeExtend<Pipe>(pipes[1]);
                    pipe2 = new PipeExtend<Pipe>(pipes[0]);
                    line1 = new LineExtend((pipes[1].Location as LocationCurve).Curve as Line);
                }
                ConnectHelper helper = new ConnectHelper();
                // The sub-transaction starts only after the list and geometry are read, so the
                // early argument failure needs no rollback.
                subTrans = new SubTransaction(doc);
                subTrans.Start();
               
                // The fitting is placed at this crossing of the main and branch centerlines; a
                // null result means they do not meet, which ends in the exception in the else
                // branch.
                XYZ centerPoint = line1.IntersectionPoint(line3.Line, false);//交点用于定位
                if(centerPoint != null)
                {
                    Level level = null;
                    //管的分割
                    if ( pipe1.Piping.UniqueId == pipe2.Piping.UniqueId)
                    {
                        IList<Pipe> separatedPipes = new List<Pipe>();
                        separatedPipes  =  pipe1.Separate(centerPoint);
                        pipe2_separated = new PipeExtend<Pipe>(separatedPipes[1],pipe2.GlobalPoint);
                        doc.Regenerate();
                    }else
                    {
                        pipe2_separated = new PipeExtend<Pipe>(pipe2.Piping, pipe2.GlobalPoint);
                    }
                    // Views without an associated level, such as 3D views, return null here, so
                    // the level nearest the center point is used instead.
                    if (doc.ActiveView.GenLevel != null)
                    {
                        level = doc.ActiveView.GenLevel;
                    }
                    else {
                        level = RevitToolsHelp.GetLevelClose(centerPoint, doc);
                    }

                    // Revit refuses to place an instance of an inactive family symbol, so
                    // activation must come before NewFamilyInstance.
                    RevitToolsHelp.ActivateFamilySymbol(fs);
                    fitting = doc.Create.NewFamilyInstance(centerPoint, fs, level, StructuralType.NonStructural);
                    doc.Regenerate();
                    //确保新建T管中心点正确，以免后续计算出错
                    if (((fitting.Location as LocationPoint).Point.DistanceTo(centerPoint) > 0.001))
                    {
                        XYZ vector = centerPoint - (fitting.Location as LocationPoint).Point;
                        ElementTransformUtils.MoveElement(doc, fitting.Id, vector);
                    }
                    //类型参数赋值
                    if (RevitVersionExtension.GetParameter(fitting, RevitFamilyConstants.TEE_SIZE) == null)
                    {
                        subTrans.RollBack();
                        subTrans = null;
                    }
                    //取得主管参数，赋值给tee
                    Parameter p = pipe1.Piping.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
                    if (p != null)
                    {
                        if (!p.IsReadOnly)
                        {
                            RevitVersionExtension.GetParameter(fitting, RevitFamilyConstants.TEE_SIZE).Set(p.AsDouble());
                        }
                    }
                    else
                    {
                        throw new Exception("<MULTI_SIZE_TEE>请给管设置直径参数。");
                    }
                
                    //连接管道
                    GetMainDirection(fitting, pipe1, pipe3,2);
                    GetMainDirection(fitting, pipe1, pipe2_separated,1);
                    
                    // Regenerate so the fitting location and connector frames read next reflect
                    // the changes above.
                    doc.Regenerate();
                    LJRotateFamilyInstance lJRotate = new LJRotateFamilyInstance();
                    // The fitting origin is the reference point for choosing which end of each
                    // pipe is near it (to be joined) and which is far.
                    XYZ fittingOrigin = (fitting.Location as LocationPoint).Point;
                    //准备连接点
                    Connector line1_LinkConn = pipe1.GetCloseConnector(fittingOrigin, false);
                    Connector line1_FarConn = pipe1.GetDistanceConnector(fittingOrigin);
                    Connector line2_LinkConn = pipe2_separated.GetCloseConnector(fittingOrigin, false);
                    Connector line2_FarConn = pipe2_separated.GetDistanceConnector(fittingOrigin);
                    Connector fitting_Conn1, fitting_Conn2, fitting_Conn3;
                    // The side and out connectors are found relative to the main connector's
                    // BasisZ, so the main connector must be identified first.
                    fitting_Conn1 = helper.GetTeeMainConnector(fitting);
                    fitting_Conn2 = helper.GetTeeOutConnector(fitting, fitting_Conn1.CoordinateSystem.BasisZ);
                    fitting_Conn3 = helper.GetTeeSideConnector(fitting, fitting_Conn1.CoordinateSystem.BasisZ);
                    //管线1旋转至与主管平行
                    double rt_Angle = 0.0;
                    // Rotation is needed only when the fitting's main connector does not already
                    // point straight against the main pipe's near connector. The axis is the cross
                    // product of the two directions, and the angle is converted to degrees for
                    // RotateElem.
                    if (fitting_Conn1 != null && line1_LinkConn != null && (!fitting_Conn1.CoordinateSystem.BasisZ.IsAlmostEqualTo(-line1_LinkConn.CoordinateSystem.BasisZ)))
                    {
                        XYZ xAxis = line1_LinkConn.CoordinateSystem.BasisZ.CrossProduct(-fitting_Conn1.CoordinateSystem.BasisZ).Normalize();

                        // Worked example: if GetTwoVectorAngle returns π/2, the rotation is 360 −
                        // 90 = 270 degrees about xAxis.
                        rt_Angle = 360 - RevitToolsHelp.GetTwoVectorAngle(line1_LinkConn.CoordinateSystem.BasisZ, -fitting_Conn1.CoordinateSystem.BasisZ, xAxis) * 180 / Math.PI;

                        // Parallel directions give a zero cross product, which cannot serve as an
                        // axis, so the vertical axis is used instead.
                        if (xAxis.IsAlmostEqualTo(new XYZ(0, 0, 0)))
                        {
                            xAxis = new XYZ(0, 0, 1);//保证工件是竖直的
                        }
                        lJRotate.RotateElem(fitting, fittingOrigin, xAxis, rt_Angle);
                        doc.Regenerate();
                    }
                    
                    Connector line3_LinkConn = pipe3.GetCloseConnector(fittingOrigin, false);
                    Connector line3_FarConn = pipe3.GetDistanceConnector(fittingOrigin);
                    // Tolerance handed to ConnectorIsAlmostEqualTo for deciding when the branch
                    // connector lines up with the branch pipe.
                    double dAngle = 0.008;
                    int i = 0;
                    // Axis along the main run, from the continuation's far end to the main pipe's
                    // near end. Spinning about it turns the side outlet around the main pipe
                    // without undoing the main alignment above.
                    var axleZ = (line1_LinkConn.Origin - line2_FarConn.Origin).Normalize();
                    // Each pass rotates by the angle from GetRotateAngle (radians, converted to
                    // degrees) and regenerates. The counter breaks after the eleventh rotation, so
                    // a branch that never aligns ends the loop without an error.
                    while (!ConnectorIsAlmostEqualTo(line3_LinkConn, fitting_Conn3, dAngle))//判断支管是否与对应的连接口平行
                    {
                        double rad = GetRotateAngle(fitting_Conn2.CoordinateSystem.BasisZ,
                            fitting_Conn3.CoordinateSystem.BasisZ,
                            -1 * line3_LinkConn.CoordinateSystem.BasisZ);
                        var degree = rad * 180 / Math.PI;
                        lJRotate.RotateElem(fitting, centerPoint, axleZ, degree);
                        doc.Regenerate();

                        i++;
                        if (i > 10)
                        {
                            break;
                        }
                    }
                    // The rotations moved the fitting's connectors, so the main and branch
                    // connectors are picked again as the ones nearest each pipe's far end;
                    // fitting_Conn2 keeps its earlier pick.
                    fitting_Conn1 = helper.GetNearConnector(fitting, line1_FarConn);
                    line3_FarConn = pipe3.GetDistanceConnector(fittingOrigin);
                    fitting_Conn3 = helper.GetNearConnector(fitting, line3_FarConn);
                    //帮助刷新冲突管道，以便于确保一开始连接是正确的
                    ConnectMainDirection(pipe1, fitting_Conn1);
                    ConnectMainDirection(pipe3, fitting_Conn3);
                    ConnectMainDirection(pipe2_separated, fitting_Conn2);
                    doc.Regenerate();
                    // The branch pipe is moved by a tiny vector and straight back, so its net
                    // position is unchanged while Revit still processes a move of the joined pipe.
                    ElementTransformUtils.MoveElement(pipe3.Piping.Document, pipe3.Piping.Id, new XYZ(0.00001, 0.00001, 0.00001));
                    ElementTransformUtils.MoveElement(pipe3.Piping.Document, pipe3.Piping.Id, -1 * new XYZ(0.00001, 0.00001, 0.00001));
                }
                else
                {
                    throw new Exception("管线不相交,无法生成指定三通");
                }

                // Reached only when every step succeeded; returning the committed fitting is the
                // single success exit.
                subTrans.Commit();
                return fitting;
            }
            catch ( Exception e )
            {
                
                fitting = null;
                throw e;
            }
         finally
            {
                // A null reference means there is nothing to undo. Otherwise any status other than
                // Committed, including after an exception, is rolled back so the document keeps no
                // partial fitting or split pipe.
                if (subTrans != null)
                {
                    var status = subTrans.GetStatus();
                    if (TransactionStatus.Committed != status)
                    {
                        subTrans.RollBack();
                    }
                }
            }

        }

        /// <summary>
        /// 寻找一条管的主方向连接口，并与给定连接口连接
        /// </summary>
        /// <param name="mainPipe"></param>
        /// <param name="connector"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConnectMainDirection(PipeExtend<Pipe> mainPipe, Connector connector)
        {
            // For riser pipes the end is chosen by the vertical sign of the connector directions.
            // The pipe end whose BasisZ.Z has the opposite sign to the fitting connector's is
            // joined, start end checked first. When neither end qualifies, for example when all Z
            // components are zero, nothing is connected.
            if (RevitToolsHelp.isRiserPipe(mainPipe.Piping))
            {
                if (connector.CoordinateSystem.BasisZ.Z > 0 && mainPipe.StartConnector.Connector.CoordinateSystem.BasisZ.Z < 0||
                    connector.CoordinateSystem.BasisZ.Z < 0 && mainPipe.StartConnector.Connector.CoordinateSystem.BasisZ.Z > 0)
                {
                    mainPipe.StartConnector.Connector.ConnectTo(connector);
                }else if (connector.CoordinateSystem.BasisZ.Z > 0 && mainPipe.EndConnector.Connector.CoordinateSystem.BasisZ.Z < 0 ||
                    connector.CoordinateSystem.BasisZ.Z < 0 && mainPipe.EndConnector.Connector.CoordinateSystem.BasisZ.Z > 0)
                {
                    mainPipe.EndConnector.Connector.ConnectTo(connector);
                }
                return;
            }
            // For other pipes, the angle in degrees between the fitting connector's direction and
            // each pipe end's direction picks the end. The end that points more nearly against the
            // fitting connector is joined.
            double startDegree = connector.CoordinateSystem.BasisZ.AngleTo(mainPipe.StartConnector.Connector.CoordinateSystem.BasisZ) * 180 / Math.PI;
            double stopDegree = connector.CoordinateSystem.BasisZ.AngleTo(mainPipe.EndConnector.Connector.CoordinateSystem.BasisZ) * 180 / Math.PI;
            // Example: start at 170° and end at 10° joins the start. A tie goes to the end
            // connector.
            if (startDegree > stopDegree)
            { 
                mainPipe.StartConnector.Connector.ConnectTo(connector);
                return;
            }
            mainPipe.EndConnector.Connector.ConnectTo(connector);
        }
        /// <summary>
        /// 创建Y 接头，用于精装
        /// </summary>
        /// <param name="pipes"></param>
        /// <param name="xyzs"></param>
        /// <param name="fs"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FamilyInstance NewTeeFittingY(IList<Pipe> pipes, IList<XYZ> xyzs, FamilySymbol fs)
        {
            // Variant driven by caller-supplied points: each pipe is paired with the XYZ at the
            // same index, which PipeExtend keeps as that pipe's GlobalPoint.
            FamilyInstance fitting = null;
            //1.初始化
            SubTransaction subTrans = null;
            Document doc = null;
            try
            {

                // Both lists need at least three entries, since pipes and points are paired by
                // index 0–2.
                if (pipes.Count < 3 || xyzs.Count < 3)
                {
                    throw new ArgumentNullException("集合", "集合沒有完整的管徑");
                }
                doc = pipes[0].Document;
                PipeExtend<Pipe> pipextend1 = new PipeExtend<Pipe>(pipes[0], xyzs[0]);
                PipeExtend<Pipe> pipextend2 = new PipeExtend<Pipe>(pipes[1], xyzs[1]);
                PipeExtend<Pipe> pipextend3 = new PipeExtend<Pipe>(pipes[2], xyzs[2]);
                PipeExtend<Pipe> pipextend2_separated = null;
                ConnectHelper helper = new ConnectHelper();

                subTrans = new SubTransaction(doc);
                subTrans.Start();
                // Intersection of the main pipe with the branch pipe; null means no meeting point
                // and ends in the exception at the bottom.
                XYZ origin = pipextend1.IntersectionPoint(pipextend3.Piping, 1);
                if (origin != null)
                {
                    //管的分割
                    if (pipextend1.Piping.UniqueId == pipextend2.Piping.UniqueId)
                    {
                        IList<Pipe> separatedPipes = new List<Pipe>();
                        separatedPipes = pipextend1.Separate(origin);
                        pipextend2_separated = new PipeExtend<Pipe>(separatedPipes[1], pipextend2.GlobalPoint);
                        doc.Regenerate();
                    }
                    else
                    {
                        pipextend2_separated = new PipeExtend<Pipe>(pipextend2.Piping, pipextend2.GlobalPoint);
                    }
                    RevitToolsHelp.ActivateFamilySymbol(fs);
                    // This placement passes no level, unlike the first overload.
                    fitting = doc.Create.NewFamilyInstance(origin, fs, StructuralType.NonStructural);
                    doc.Regenerate();

                    //类型参数赋值
                    if (RevitVersionExtension.GetParameter(fitting, RevitFamilyConstants.TEE_SIZE) == null)
                    {
                        subTrans.RollBack();
                        subTrans = null;
                        return NewTeeFitting(pipes, xyzs, fs);
                    }
                    //取得主管参数，赋值给tee
                    Parameter p = pipextend1.Piping.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
                    if (p != null)
                    {
                        if (!p.IsReadOnly)
                        {
                            RevitVersionExtension.GetParameter(fitting, RevitFamilyConstants.TEE_SIZE).Set(p.AsDouble());
                        }
                    }
                    else
                    {
                        throw new Exception("<MULTI_SIZE_TEE>请给管设置直径参数。");
                    }
                    //连接管道
                    GetMainDirection(fitting, pipextend1, pipextend3,2);
                    GetMainDirection(fitting, pipextend1, pipextend2_separated,1);
                   
                    doc.Regenerate();
                    XYZ fittingOrigin = (fitting.Location as LocationPoint).Point;
                    //准备连接点
                    Connector line1_LinkConn = pipextend1.GetCloseConnector(fittingOrigin, false);
                    Connector fitting_Conn1;
                    fitting_Conn1 = helper.GetTeeMainConnector(fitting);

                    double rt_Angle = 0;
                    // An unbound vertical line through the fitting origin; the alignment rotations
                    // below turn the fitting in plan only, with angles in radians.
                    Line zAxis = Line.CreateBound(fittingOrigin, fittingOrigin + new XYZ(0,0,1));
                    zAxis.MakeUnbound();
                    // AngleTo gives an unsigned angle from 0 to π, so the required direction of
                    // rotation is not known in advance.
                    if (fitting_Conn1 != null && line1_LinkConn != null && !fitting_Conn1.CoordinateSystem.BasisZ.IsAlmostEqualTo(-line1_LinkConn.CoordinateSystem.BasisZ))
                    {
                        rt_Angle = line1_LinkConn.CoordinateSystem.BasisZ.AngleTo(-fitting_Conn1.CoordinateSystem.BasisZ);
                    }
                    //经过计算发现不会相等，所以测试计算实际距离发现两个向量夹角实际为0.0034，故当大于0.0001时进行实际的角度计算
                    if(rt_Angle > 0.0001)
                    {
                        ElementTransformUtils.RotateElement(doc, fitting.Id, zAxis, rt_Angle);
                        doc.Regenerate();
                        //比较角度试图使两向量相等以减小误差
                        if(!line1_LinkConn.CoordinateSystem.BasisZ.IsAlmostEqualTo(-fitting_Conn1.CoordinateSystem.BasisZ))
                        {
                            // A wrong guess of direction is corrected by a second turn that makes
                            // the total 2π − rt_Angle, the same magnitude the other way. Example:
                            // rt_Angle = 0.5 first turns +0.5, then 2π − 1.0, ending at 2π − 0.5,
                            // equivalent to −0.5.
                            ElementTransformUtils.RotateElement(doc, fitting.Id, zAxis, 2*Math.PI - 2*rt_Angle);
                            doc.Regenerate();
                        }
                    }
                    //旋转到位后主管、辅管已经平行。但是根据向量夹角和空间位置可能出现主管交叉(当支管空间位置接近面时)或者辅管交叉(当支管在上或下时)现象
                    //寻找不交叉的方法，可以通过Connector重构Line

                    Connector line3_LinkConn = pipextend3.GetCloseConnector(fittingOrigin, false);
                    Connector line3_FarConn = pipextend3.GetDistanceConnector(fittingOrigin);
                    Connector fitting_Conn3 = helper.GetNearConnector(fitting, line3_FarConn);
                    // If the branch outlet points away from the branch pipe, the fitting is
                    // flipped 180° about the line from its origin through the main connector. The
                    // main connector stays on its axis while the outlet swaps sides.
                    if (!ConnectorIsAlmostEqualTo(line3_LinkConn, fitting_Conn3))
                    {
                        Line reverseLine = Line.CreateBound(fittingOrigin, fitting_Conn1.Origin);
                        reverseLine.MakeUnbound();
                        ElementTransformUtils.RotateElement(doc, fitting.Id, reverseLine, Math.PI);
                    }
                    // Connector positions must be current before the three checks below compare
                    // them.
                    doc.Regenerate();
                    // Despite its name, this far connector is taken from the main pipe; the
                    // fitting connector nearest it must line up with the main pipe's near
                    // connector.
                    Connector line2_FarConn = pipextend1.GetDistanceConnector(fittingOrigin);
                    Connector fitting_Conn2 = helper.GetNearConnector(fitting, line2_FarConn);
                    if (!ConnectorIsAlmostEqualTo(line1_LinkConn, fitting_Conn2))
                    {
                        throw new Exception("error");
                    }
                    // The continuation piece must line up with the fitting connector nearest its
                    // far end, or the method aborts and rolls back.
                    Connector line2_LinkConn = pipextend2_separated.GetCloseConnector(fittingOrigin, false);
                    Connector line2_FarConn_Old = pipextend2_separated.GetDistanceConnector(fittingOrigin);
                    Connector fitting_Conn3_Old = helper.GetNearConnector(fitting, line2_FarConn_Old);
                    if (!ConnectorIsAlmostEqualTo(line2_LinkConn, fitting_Conn3_Old))
                    {
                        throw new Exception("error");
                    }
                    // The branch connector is picked again after regeneration, because the flip
                    // above may have moved it.
                    line3_FarConn = pipextend3.GetDistanceConnector(fittingOrigin);
                    fitting_Conn3 = helper.GetNearConnector(fitting, line3_FarConn);
                    if (!ConnectorIsAlmostEqualTo(line3_LinkConn, fitting_Conn3))
                    {
                        throw new Exception("error");
                    }
                    //帮助刷新冲突管道，以便于确保一开始连接是正确的
                    pipextend1.Extend(fitting_Conn2);
                    pipextend3.Extend(fitting_Conn3);
                    pipextend2_separated.Extend(fitting_Conn3_Old);
                    doc.Regenerate();
                }
                else
                {
                    throw new Exception("管线不相交");
                }
                subTrans.Commit();
                return fitting;
            }
            catch (Exception e)
            {
                fitting = null;
                throw e;
            }
            finally
            {
                if (subTrans != null)
                {
                    var status = subTrans.GetStatus();
                    if (TransactionStatus.Committed != status)
                    {
                        subTrans.RollBack();
                    }
                }
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FamilyInstance NewTeeFittingConn(IList<Pipe> pipes, FamilySymbol fs,ref string connMSG)
        {
            //1.初始化
            SubTransaction subTrans = null;
            FamilyInstance fitting = null;
            Document doc = null;
            // Holds the pipe list returned by BeVaildPipes, which replaces the caller's list from
            // here on.
            IList<Pipe> vPipes = new List<Pipe>();
            string msg= "";
            try
            {
                //判断管段数
                if ( pipes.Count != 3)
                {
                    msg = "T管连接需要三根管段。";
                    return null;
                }
                doc = pipes[0].Document;
                //验证管段的合法性
                vPipes = BeVaildPipes(pipes, out msg);
                if (vPipes == null) throw new Exception(msg);
                PipeExtend<Pipe> pipe1Extend = new PipeExtend<Pipe>(vPipes[0]);
                PipeExtend<Pipe> pipe2Extend = new PipeExtend<Pipe>(vPipes[1]);
                PipeExtend<Pipe> pipe3Extend = new PipeExtend<Pipe>(vPipes[2]);
                PipeExtend<Pipe> pipe2Extend_separated = null;
                Line line1 = (vPipes[0].Location as LocationCurve).Curve as Line;
                LineExtend line1Extend = new LineExtend(line1);
                LineExtend line3Extend = new LineExtend((vPipes[2].Location as LocationCurve).Curve as Line);
                ConnectHelper helper = new ConnectHelper();
                //找交点
                XYZ intersectionPoint = line1Extend.IntersectionPoint(line3Extend.Line, 0.016404199475065617);
                // Returns before the sub-transaction starts, so there is nothing to roll back.
                if (intersectionPoint == null)
                {
                    //人工提交会出现此情况
                    msg = "三个管段的空间位置的XY坐标必须包含重复部分。";
                    return null;
                }

                subTrans = new SubTransaction(doc);
                subTrans.Start();

                //管段分割
                if (pipe1Extend.Piping.UniqueId == pipe2Extend.Piping.UniqueId)
                {
                    IList<Pipe> separatedPipes = new List<Pipe>();
                    separatedPipes = pipe2Extend.Separate(intersectionPoint);
                    pipe1Extend = new PipeExtend<Pipe>(separatedPipes[0]);
                    pipe2Extend_separated = new PipeExtend<Pipe>(separatedPipes[1]);
                }
                else {
                    pipe2Extend_separated = new PipeExtend<Pipe>(pipe2Extend.Piping);
                }


                List<PipeExtend<Pipe>> valPipeExtend = new List<PipeExtend<Pipe>>();
                valPipeExtend.Add(pipe1Extend);
                valPipeExtend.Add(pipe2Extend_separated);
                valPipeExtend.Add(pipe3Extend);
                // Only when none of the three pipes is sloped is the ordinary placement used; any
                // sloped pipe sends all three to EngineRoomConn.
                if (!RevitToolsHelp.BeSlopePipe(pipe1Extend.Piping)
                    && !RevitToolsHelp.BeSlopePipe(pipe3Extend.Piping)
                    && !RevitToolsHelp.BeSlopePipe(pipe2Extend_separated.Piping))

                {
                    // A null result returns from inside the try, so the finally block rolls back
                    // the uncommitted sub-transaction, including any pipe split done above.
                    fitting = NormalFittingConn(valPipeExtend, fs, intersectionPoint, ref connMSG);
                    if (fitting == null) return null;
                }
                else
                {
                    fitting = EngineRoomConn(valPipeExtend, fs, intersectionPoint, ref connMSG);
                    if (fitting == null) return null;
                }

                subTrans.Commit();
            }
            catch ( Exception ee)
            {
                throw ee;

            }
            finally
            {
                if (subTrans != null)
                {
                    var status = subTrans.GetStatus();
                    if (TransactionStatus.Committed != status)
                    {
                        subTrans.RollBack();
                    }
                }
            }
            // Null when no fitting was produced; otherwise the fitting created inside the
            // committed sub-transaction.
            return fitting;
        }
        /// <summary>
        /// 法向情况下对连接进行排序
        /// </summary>
        /// <param name="valPipeExtend"></param>
        /// <param name="fs"></param>
        /// <param name="pickPoint"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private FamilyInstance NormalFittingConn(List<PipeExtend<Pipe>> valPipeExtend, FamilySymbol fs, XYZ pickPoint, ref string msg)
        {
            // Runs inside the caller's sub-transaction; a null return or an exception leads the
            // caller to roll everything back.
            FamilyInstance fitting = null;
            try
            {
                //帮助对象
                Document doc = valPipeExtend[0].Piping.Document;
                PipeExtend<Pipe> pipe1Extend = valPipeExtend[0];
                PipeExtend<Pipe> pipe2Extend = valPipeExtend[1];
                PipeExtend<Pipe> pipe3Extend = valPipeExtend[2];
                // Near and far ends of each pipe are judged from the intersection point: near ends
                // get joined, far ends give each pipe's outward direction.
                Connector pipe1_LinkConn = pipe1Extend.GetCloseConnector(pickPoint, false);
                Connector pipe1_FarConn = pipe1Extend.GetDistanceConnector(pickPoint);
                Connector pipe2_LinkConn = pipe2Extend.GetCloseConnector(pickPoint, false);
                Connector pipe2_FarConn = pipe2Extend.GetDistanceConnector(pickPoint);
                Connector pipe3_LinkConn = pipe3Extend.GetCloseConnector(pickPoint, false);
                Connector pipe3_FarConn = pipe3Extend.GetDistanceConnector(pickPoint);
                // Any near end already connected makes the tee impossible, and a message explains
                // why instead of an exception.
                if (pipe1_LinkConn.IsConnected || pipe2_LinkConn.IsConnected || pipe3_LinkConn.IsConnected)
                {
                    msg = "管段连接口已被占用，无法生成T管。";
                    return null;
                }
                //创建T接头
                RevitToolsHelp.ActivateFamilySymbol(fs);
                fitting = doc.Create.NewFamilyInstance(pickPoint, fs, StructuralType.NonStructural);
                doc.Regenerate();

                // Unit vectors from near end to far end for the continuation and the branch, which
                // RotateTFitting uses to orient the fitting.
                XYZ element0Reverse = pipe2_FarConn.Origin.Subtract(pipe2_LinkConn.Origin).Normalize();
                XYZ element0Reverse2 = pipe3_FarConn.Origin.Subtract(pipe3_LinkConn.Origin).Normalize();

                RotateTFitting(fitting, element0Reverse, element0Reverse2);

                ConnectHelper helper = new ConnectHelper();
                // The fitting's connectors are read after the rotation, so they reflect its final
                // orientation.
                Connector fitting_Conn1 = helper.GetTeeMainConnector(fitting);
                Connector fitting_Conn2 = helper.GetTeeOutConnector(fitting, fitting_Conn1.CoordinateSystem.BasisZ);
                Connector fitting_Conn3 = helper.GetTeeSideConnector(fitting, fitting_Conn1.CoordinateSystem.BasisZ);

                // The indexes 0, 1 and 2 match the main, continuation and branch roles used
                // throughout.
                UpdateTFitting(fitting, pipe1Extend.Piping, 0);
                UpdateTFitting(fitting, pipe2Extend.Piping, 1);
                UpdateTFitting(fitting, pipe3Extend.Piping, 2);
                //先进行检查判定是否可以连接
                bool IsPass = false;
                string connMSG = "";
                //检查连接
                IsPass = InitialCheckTConn(pipe1_LinkConn, fitting_Conn1, fitting, pickPoint, out connMSG);
                if (!IsPass)
                {
                    msg = connMSG;
                    return null;
                }
                IsPass = InitialCheckTConn(pipe1_LinkConn, pipe3_LinkConn, fitting_Conn3, fitting, pickPoint, out connMSG);
                if (!IsPass)
                {
                    msg = connMSG;
                    return null;
                }
                //主管连接
                pipe1_LinkConn.ConnectTo(fitting_Conn1);
                //辅管连接
                pipe2_LinkConn.ConnectTo(fitting_Conn2);
                //支管连接
                pipe3_LinkConn.ConnectTo(fitting_Conn3);
                // Each connected pipe is passed to MovePiping, then the document is regenerated so
                // the joined geometry is current before returning.
                RotateFamilyHelp rotateFamilyHelp = new RotateFamilyHelp();
                rotateFamilyHelp.MovePiping(pipe1Extend.Piping);
                rotateFamilyHelp.MovePiping(pipe3Extend.Piping);
                rotateFamilyHelp.MovePiping(pipe2Extend.Piping);
                doc.Regenerate();
            }
            catch (Exception e)
            {
                fitting = null;
                throw e;
            }
            return fitting;
        }
    }
}
