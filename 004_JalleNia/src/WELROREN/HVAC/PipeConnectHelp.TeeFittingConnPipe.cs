/*
 * Joins three selected pipes with a tee fitting in a Revit document: entries 0 and 1 are the run,
 * which must lie on one line, and entry 2 is the branch. Both TeeFittingConnPipe overloads find
 * where the run meets the branch, split the run pipe when the same element was picked twice, and
 * reject the selection when a near end is already connected or the two run ends do not face each
 * other. With no family name the pipes go to NewSomeConnect; otherwise a tee is placed at the
 * intersection, sized, rotated until its ports face the pipe ends, and connected, with a
 * transition fitting when the opposite run end's radius differs from the tee's out port. The ref
 * overload places the tee without a level and writes the resulting pipes back to the caller's
 * list, while the other places it on a level from GetLevelClose and leaves the list alone.
 * AngleThreeVector supplies the twist angle used to line up the side port.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Utils.ConnectHelp;
using JalleNia.CloudFamily.Utils.FamilyHelp;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using Line = Autodesk.Revit.DB.Line;


namespace WELROREN.HVAC

{

    /// <summary>
    /// 管道处理
    /// </summary>
    public partial class PipeConnectHelp
    {

        /// <summary>
        /// t三通连接
        /// </summary>
        public FamilyInstance TeeFittingConnPipe(ref IList<Pipe> pipes, string fsName, ref string connMSG)
        {
            // teeFitting stays null until the instance is created, so each check before that
            // returns null with its reason in connMSG.
            var teeFitting = (FamilyInstance)null;
            try
            {
                // 首先判断是否已经存在明确的分流和合流管
                if (pipes.Count != 3)
                {
                    // Three pipes are required because positions 0 and 1 are read as the run and
                    // position 2 as the branch; any other count stops here.
                    connMSG = "选择的管道数量必须为3根！";
                    return teeFitting;
                }

                // Filled only on the success path; it replaces the caller's list at the end.
                List<Pipe> pipList = new List<Pipe>();
                // 1.连接T形管件
                var doc = pipes[0].Document;

                // 主管
                var mainPip = new PipeExtend<Pipe>(pipes[0]);
                // pip may be the same element as mainPip, which the split below handles.
                var pip = new PipeExtend<Pipe>(pipes[1]);

                // 分支管
                var otherPip = new PipeExtend<Pipe>(pipes[2]);
                
                // Ends up as the run segment on the far side of the intersection from mainPip.
                PipeExtend<Pipe> sepPip = null;
                XYZ p1_1 = mainPip.StartConnector.Origin;
                XYZ p1_2 = mainPip.EndConnector.Origin;
                LineExtend mainLine = new LineExtend(p1_1, p1_2);

                XYZ p3_1 = otherPip.StartConnector.Origin;
                XYZ p3_2 = otherPip.EndConnector.Origin;
                Line lineMo = Line.CreateBound(otherPip.StartConnector.Origin, otherPip.EndConnector.Origin);
                // 2.是判断pipList中的三根管，那两根是在一条直线上的
                if (!mainPip.IsPipingOnLine(pip.Piping))
                {
                    connMSG = "前两根管道不在一条直线上！";
                    return teeFitting;
                }
                
                // A branch that is the same element as the first run pipe is rejected before any
                // intersection search.
                if (mainPip.Piping.UniqueId == otherPip.Piping.UniqueId)
                {
                    connMSG = "分支管道不能与主管道相同！";
                    return teeFitting;

                }
               
       

                // 是否又交点
                var insterPoint = mainPip.IntersectionPoint(otherPip.Piping);
                // A null point means no intersection between run and branch was found, so nothing
                // is placed.
                if(insterPoint==null)
                {
                    connMSG = "没有找到交点！";
                    return teeFitting;

                }
          
                // One helper instance serves the post-split moves, the tee move along its main
                // port, the side-port twist and the final pipe moves.
                RotateFamilyHelp rotateHelp = new RotateFamilyHelp();

               
                // The same element in positions 0 and 1 means one straight pipe passes through the
                // junction; it is cut at the intersection so the tee gets two open run ends.
                if(mainPip.Piping.UniqueId ==pip.Piping.UniqueId )
                {
                    // The cut is attempted only when the intersection lies on the pipe's own
                    // curve, not on its extension.
                    if(!mainPip.IsPointOnPipingCurve( insterPoint))
                    {
                        connMSG = "交点不在管道的曲线上！";
                        return teeFitting;

                    }



                    // 将此管道根据父点分开
                    IList<Pipe> sepPips = new List<Pipe>();
                    // Piece 0 becomes the new main run and piece 1 the opposite run, replacing the
                    // wrappers built from the original selection.
                    sepPips = pip.Separate(insterPoint);

                    mainPip = new PipeExtend<Pipe>(sepPips[0]);
                    sepPip = new PipeExtend<Pipe>(sepPips[1]);


                    // Both new segments go through MovePiping before their connectors are read.
                    rotateHelp.MovePiping(mainPip.Piping);
                    rotateHelp.MovePiping(sepPip.Piping);
                }
                else
                {
                    // When the run is two separate pipes, the second entry serves directly as the
                    // opposite run.
                    sepPip = new PipeExtend<Pipe>(pip.Piping);
                }

                // The connector nearest the intersection on each pipe is the end that will be
                // joined to the tee.
                var connectorCloseMain = mainPip.GetCloseConnector(insterPoint);
                var connectorOutMain = mainPip.GetDistanceConnector(insterPoint);

                var connectorCloseOther = sepPip.GetCloseConnector(insterPoint);
                var connectorOutOther = sepPip.GetDistanceConnector(insterPoint);

                var connectorCloseSide = otherPip.GetCloseConnector(insterPoint);
                var connectorOutSide = otherPip.GetDistanceConnector(insterPoint);

             
                // 连接情况：分支管和主管不能有连接
                if (connectorCloseMain.IsConnected || connectorCloseOther.IsConnected || connectorCloseSide.IsConnected)
                {
                    // An already connected near end means the junction is occupied, so the whole
                    // operation returns null.
                    connMSG = "主管和支管可以有连接，但分支管和主管不能连接";
                    return null;

                }

                // 分支管和主管要正对着连接
                if (!(connectorCloseMain.CoordinateSystem.BasisZ
                                 .IsAlmostEqualTo(-1 * connectorCloseOther.CoordinateSystem.BasisZ, 0.005)))
                {
                    // The two run ends must point in opposite directions within 0.005: near-end
                    // BasisZ (1,0,0) on one half and (-1,0,0) on the other passes, a kink beyond
                    // the tolerance does not.
                    connMSG = "分支管和主管未正对着交汇！";
                    return teeFitting;

                }

           

                // Used for the family lookup here and the reducer handling after the main port is
                // joined.
                var ps = new ConnectPipeManage();
                // A null or empty family name skips tee placement: the pipes go to NewSomeConnect
                // in the order main, branch, opposite run, and null is returned whatever that call
                // does.
                if (string.IsNullOrEmpty(fsName))
                {
                    IList<Pipe> pips=new List<Pipe>();
                    pips.Add(mainPip.Piping);
                    pips.Add(otherPip.Piping);
                    pips.Add(sepPip.Piping);
                    NewSomeConnect(pips);
                    return null;
                }
                // GetFamilySymbolByName writes its own failure text into connMSG, so a null symbol
                // just returns.
                var fs = ps.GetFamilySymbolByName(fsName, doc, ref connMSG);
                if (fs == null) return teeFitting;
                

                // 提前激活族
                RevitToolsHelp.ActivateFamilySymbol(fs);
                // Placed at the intersection with no host level; this and the write-back of the
                // pipe list are what set this overload apart.
                teeFitting = doc.Create.NewFamilyInstance(insterPoint, fs, StructuralType.NonStructural);

                // Regenerate so the new instance's connectors have current positions before they
                // are read.
                doc.Regenerate();


                // 计算出会存在的夹角
                double angle = Math.PI - connectorCloseMain.CoordinateSystem.BasisZ.AngleTo(connectorCloseSide.CoordinateSystem.BasisZ);
                // 获取T型管件的主口分支口
                var helper = new ConnectHelper();

                // The angle just computed for SetTeeSize is PI minus the angle between the main
                // and branch near-end directions; a perpendicular branch gives PI - PI/2 = PI/2.
                // teeMain is found first because the out and side ports are picked relative to its
                // BasisZ.
                var teeMain = helper.GetTeeMainConnector(teeFitting);
                var side1 = helper.GetTeeOutConnector(teeFitting, teeMain.CoordinateSystem.BasisZ);
                var side2 = helper.GetTeeSideConnector(teeFitting, teeMain.CoordinateSystem.BasisZ);

                // 设置尺寸

                SetTeeSize(teeFitting, angle);
              
                // These are diameters despite the variable names; the larger original run pipe
                // sizes tee ports 0 and 1, with pip chosen on a tie because the test is strict,
                // and the branch sizes port 2.
                var mainRadius = mainPip.GetDiameter();
                var otherRadius = pip.GetDiameter();
                var bigPipe = mainRadius > otherRadius ? mainPip.Piping : pip.Piping;

                ChangeMepcurveSize(teeFitting, bigPipe, 0);
                ChangeMepcurveSize(teeFitting, bigPipe, 1);
                ChangeMepcurveSize(teeFitting, otherPip.Piping, 2);

                // 隔热层整理
                rotateHelp.MoveFamilyInstance(teeFitting, teeMain.CoordinateSystem.BasisZ); 
                // Regenerate after the tee is shifted along its main port direction so the port
                // frames are current before the rotations.
                doc.Regenerate();




                // 调整方向
                if (connectorCloseMain == null || teeMain == null)
                {
                    connMSG = "没有找到主管的连接口或者三通的连接口！";
                    return teeFitting;
                }

                // main_insPoint is reused as a rotation axis direction, first to align the main
                // port and then as the out port axis for the twist.
                XYZ main_insPoint = null;
                Line baseLine = null;
                double rotateAngle = 0;
                // 不平行的时候
                if (!(IsAlmostEqual(connectorCloseMain, teeMain)))
                {


                    // Exactly parallel or opposite directions give a zero cross product, so the
                    // vertical Z axis replaces it as the rotation axis.
                    var angleMain = connectorCloseMain.CoordinateSystem.BasisZ.AngleTo(teeMain.CoordinateSystem.BasisZ);
                    if (angleMain == 0 || angleMain == Math.PI)
                    {
                        main_insPoint = new XYZ(0, 0, 1);
                    }
                    else
                    {
                        main_insPoint = connectorCloseMain.CoordinateSystem.BasisZ.CrossProduct(teeMain.CoordinateSystem.BasisZ);
                    }

                    // The axis runs through the intersection, which is also the tee's insertion
                    // point, so rotating keeps the tee at the junction.
                    baseLine = Line.CreateBound(insterPoint, insterPoint + main_insPoint);
                    // The goal is for the tee main port to face against the pipe's near end, hence
                    // the negated teeMain direction, measured around main_insPoint.
                    rotateAngle = RevitToolsHelp.GetTwoVectorAngle(connectorCloseMain.CoordinateSystem.BasisZ, -1 * teeMain.CoordinateSystem.BasisZ,
                        main_insPoint);
                    // Angles up to 0.0001 rad count as already aligned and cause no rotation.
                    if (rotateAngle > 0.0001)
                    {
                        ElementTransformUtils.RotateElement(doc, teeFitting.Id, baseLine, rotateAngle);
                        doc.Regenerate();
                        // If the ports still do not face each other, the first turn went the wrong
                        // way.
                        if (!connectorCloseMain.CoordinateSystem.BasisZ.IsAlmostEqualTo(-teeMain.CoordinateSystem.BasisZ))
                        {
                            // A second turn of 2PI - 2a brings the total to 2PI - a, the same as
                            // turning -a; for a = PI/3 the total is PI/3 + 4PI/3 = 5PI/3.
                            ElementTransformUtils.RotateElement(doc, teeFitting.Id, baseLine, 2 * Math.PI - 2 * rotateAngle);
                            doc.Regenerate();
                        }
                    }
                }


                // 调整分支口的方向
                main_insPoint = side1.CoordinateSystem.BasisZ;
                // Turning about the out port direction leaves the main and out ports on their line
                // while the side port swings round.
                baseLine = Line.CreateBound(insterPoint, insterPoint + main_insPoint);
                var angleTreeSide = 0;
                // AngleThreeVector gives radians, converted to degrees for RotateElem; the counter
                // breaks after the eleventh rotation, and the code goes on to connect even if the
                // side port is still off by more than 0.008.
                while (!IsAlmostEqual(connectorCloseSide, side2, 0.008d))
                {
                    rotateAngle = AngleThreeVector(
                        side1.CoordinateSystem.BasisZ, side2.CoordinateSystem.BasisZ,
                        -1 * connectorCloseSide.CoordinateSystem.BasisZ);
                    rotateHelp.RotateElem(teeFitting, insterPoint, main_insPoint, rotateAngle * 180 / Math.PI);
                    doc.Regenerate();
                    angleTreeSide++;
                    if (angleTreeSide > 10)
                    {
                        break;
                    }
                }
                // 三个管道之间进行连接
                connectorCloseMain.ConnectTo(teeMain);
                // After the main end joins the tee main port, both run segments are passed to
                // SetPipeReduceFitting.
                IList<Pipe> pips2 = new List<Pipe>();
                pips2.Add(mainPip.Piping);  
                pips2.Add(sepPip.Piping);
                ps.SetPipeReduceFitting(pips2);

                // 设置之前，首先判断一下主管是否经历了变径，如果主管出现了变径，
                // 那么将分支和管的主变径部分进行先去除和再添加变径
              
                if (connectorCloseOther.Radius == side1.Radius)
                {
                    // Equal radii allow the opposite run end to join the out port directly.
                    connectorCloseOther.ConnectTo(side1);
                }
                else
                {
                    // GetPipConnetor returns a connector and a temporary pipe through transPip;
                    // the transition is built between that connector and the opposite run end, the
                    // temporary pipe is deleted, and the connectors GetTransConnetors picks on the
                    // tee and the transition are joined only when both are found.
                    Pipe transPip = null;
                    var mainPipCon = GetPipConnetor(mainPip.Piping, side1, ref transPip);
                    var tranFamily = doc.Create.NewTransitionFitting(mainPipCon, connectorCloseOther);
                    doc.Delete(transPip.Id);
                    doc.Regenerate();
                    var tranCon = GetTransConnetors(teeFitting, connectorCloseOther);
                    var mainPipCon1 = GetTransConnetors(tranFamily, side1);
                    if (tranCon != null && mainPipCon1 != null)
                    {
                        tranCon.ConnectTo(mainPipCon1);
                    }


                }
              
                // The branch end joins the side port last, after the twist loop has turned the
                // side port toward it.
                connectorCloseSide.ConnectTo(side2);

                // All three pipes go through MovePiping once connected.
                rotateHelp.MovePiping(mainPip.Piping);
                rotateHelp.MovePiping(otherPip.Piping);
                rotateHelp.MovePiping(sepPip.Piping);
                doc.Regenerate();
                // The caller's list becomes main run, opposite run, branch; after a split the
                // first two are the new segments, not the pipes originally passed in.
                pipList.Add(mainPip.Piping);
                pipList.Add(sepPip.Piping);
                pipList.Add(otherPip.Piping);
                pipes = pipList;

            }
            catch (Exception ex)
            {
                // Any exception clears teeFitting and is rethrown, so a failed run yields no
                // return value to the caller.
                teeFitting = null;
                throw ex;
            }
            // On success this is the placed tee, and the caller's list has been replaced.
            return teeFitting;
        }


        /// <summary>
        /// 三通连接，管件放在最近的标高上
        /// </summary>
        /// <param name="pipes"></param>
        /// <param name="fsName"></param>
        /// <param name="connMSG"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FamilyInstance TeeFittingConnPipe(IList<Pipe> pipes, string fsName, ref string connMSG)
        {
            // Runs the same checks and steps as the ref overload; only the level-based placement
            // and the untouched caller's list differ.
            var teeFitting = (FamilyInstance)null;
            try
            {
                // 首先判断是否已经存在明确的分流和合流管
                if (pipes.Count != 3)
                {
                    connMSG = "选择的管道数量必须为3根！";
                    return teeFitting;
                }

                // 1.连接T形管件
                var doc = pipes[0].Document;

                // 主管
                var mainPip = new PipeExtend<Pipe>(pipes[0]);
                var pip = new PipeExtend<Pipe>(pipes[1]);

                // 分支管
                var otherPip = new PipeExtend<Pipe>(pipes[2]);


                PipeExtend<Pipe> sepPip = null;
                XYZ p1_1 = mainPip.StartConnector.Origin;
                XYZ p1_2 = mainPip.EndConnector.Origin;
                LineExtend mainLine = new LineExtend(p1_1, p1_2);

                XYZ p3_1 = otherPip.StartConnector.Origin;
                XYZ p3_2 = otherPip.EndConnector.Origin;
                Line lineMo = Line.CreateBound(otherPip.StartConnector.Origin, otherPip.EndConnector.Origin);
                // 2.是判断pipList中的三根管，那两根是在一条直线上的
                if (!mainPip.IsPipingOnLine(pip.Piping))
                {
                    connMSG = "前两根管道不在一条直线上！";
                    return teeFitting;
                }

                if (mainPip.Piping.UniqueId == otherPip.Piping.UniqueId)
                {
                    connMSG = "分支管道不能与主管道相同！";
                    return teeFitting;

                }



                // 是否又交点
                var insterPoint = mainPip.IntersectionPoint(otherPip.Piping);
                if (insterPoint == null)
                {
                    connMSG = "没有找到交点！";
                    return teeFitting;

                }

                RotateFamilyHelp rotateHelp = new RotateFamilyHelp();


                // Same-element run pipes are split at the intersection exactly as in the ref
                // overload.
                if (mainPip.Piping.UniqueId == pip.Piping.UniqueId)
                {
                    if (!mainPip.IsPointOnPipingCurve(insterPoint))
                    {
                        connMSG = "交点不在管道的曲线上！";
                        return teeFitting;

                    }



                    // 将此管道根据父点分开
                    IList<Pipe> sepPips = new List<Pipe>();
                    sepPips = pip.Separate(insterPoint);

                    mainPip = new PipeExtend<Pipe>(sepPips[0]);
                    sepPip = new PipeExtend<Pipe>(sepPips[1]);


                    rotateHelp.MovePiping(mainPip.Piping);
                    rotateHelp.MovePiping(sepPip.Piping);
                }
                else
                {
                    sepPip = new PipeExtend<Pipe>(pip.Piping);
                }

                var connectorCloseMain = mainPip.GetCloseConnector(insterPoint);
                var connectorOutMain = mainPip.GetDistanceConnector(insterPoint);

                var connectorCloseOther = sepPip.GetCloseConnector(insterPoint);
                var connectorOutOther = sepPip.GetDistanceConnector(insterPoint);

                var connectorCloseSide = otherPip.GetCloseConnector(insterPoint);
                var connectorOutSide = otherPip.GetDistanceConnector(insterPoint);


                // 连接情况：分支管和主管不能有连接
                if (connectorCloseMain.IsConnected || connectorCloseOther.IsConnected || connectorCloseSide.IsConnected)
                {
                    connMSG = "主管和支管可以有连接，但分支管和主管不能连接";
                    return null;

                }

                // 分支管和主管要正对着连接
                if (!(connectorCloseMain.CoordinateSystem.BasisZ
                                 .IsAlmostEqualTo(-1 * connectorCloseOther.CoordinateSystem.BasisZ, 0.005)))
                {
                    connMSG = "分支管和主管未正对着交汇！";
                    return teeFitting;

                }



                var ps = new ConnectPipeManage();



                // With no family name, NewSomeConnect handles the pipes and the method returns
                // null.
                if (string.IsNullOrEmpty(fsName))
                {
                    IList<Pipe> pips = new List<Pipe>();
                    pips.Add(mainPip.Piping);
                    pips.Add(otherPip.Piping);
                    pips.Add(sepPip.Piping);
                    NewSomeConnect(pips);
                    return null;
                }
                var fs = ps.GetFamilySymbolByName(fsName, doc, ref connMSG);
                if (fs == null) return teeFitting;

                // The active view's GenLevel is the starting level given to GetLevelClose together
                // with the intersection point.
                var level = doc.ActiveView.GenLevel;
                var newLevel = RevitToolsHelp.GetLevelClose(level, insterPoint, doc);
                // 提前激活族
                RevitToolsHelp.ActivateFamilySymbol(fs);
                // The Z passed in is the intersection height minus the level elevation: an
                // intersection at Z = 12.0 with a level at 10.0 is placed at 2.0 on that level.
                teeFitting = doc.Create.NewFamilyInstance(new XYZ(insterPoint.X, insterPoint.Y, insterPoint.Z - newLevel.Elevation), fs, newLevel, StructuralType.NonStructural);

                doc.Regenerate();


                // 计算出会存在的夹角
                double angle = Math.PI - connectorCloseMain.CoordinateSystem.BasisZ.AngleTo(connectorCloseSide.CoordinateSystem.BasisZ);
                // 获取T型管件的主口分支口
                var helper = new ConnectHelper();

                var teeMain = helper.GetTeeMainConnector(teeFitting);
                var side1 = helper.GetTeeOutConnector(teeFitting, teeMain.CoordinateSystem.BasisZ);
                var side2 = helper.GetTeeSideConnector(teeFitting, teeMain.CoordinateSystem.BasisZ);

                // 设置尺寸

                SetTeeSize(teeFitting, angle);

                var mainRadius = mainPip.GetDiameter();
                var otherRadius = pip.GetDiameter();
                // Ports 0 and 1 take the larger run pipe's size, port 2 the branch's.
                var bigPipe = mainRadius > otherRadius ? mainPip.Piping : pip.Piping;

                ChangeMepcurveSize(teeFitting, bigPipe, 0);
                ChangeMepcurveSize(teeFitting, bigPipe, 1);
                ChangeMepcurveSize(teeFitting, otherPip.Piping, 2);

                // 隔热层整理
                rotateHelp.MoveFamilyInstance(teeFitting, teeMain.CoordinateSystem.BasisZ);
                doc.Regenerate();




                // 调整方向
                if (connectorCloseMain == null || teeMain == null)
                {
                    connMSG = "没有找到主管的连接口或者三通的连接口！";
                    return teeFitting;
                }

                XYZ main_insPoint = null;
                Line baseLine = null;
                double rotateAngle = 0;
                // 不平行的时候
                if (!(IsAlmostEqual(connectorCloseMain, teeMain)))
                {


                    var angleMain = connectorCloseMain.CoordinateSystem.BasisZ.AngleTo(teeMain.CoordinateSystem.BasisZ);
                    if (angleMain == 0 || angleMain == Math.PI)
                    {
                        main_insPoint = new XYZ(0, 0, 1);
                    }
                    else
                    {
                        main_insPoint = connectorCloseMain.CoordinateSystem.BasisZ.CrossProduct(teeMain.CoordinateSystem.BasisZ);
                    }

                    baseLine = Line.CreateBound(insterPoint, insterPoint + main_insPoint);
                    rotateAngle = RevitToolsHelp.GetTwoVectorAngle(connectorCloseMain.CoordinateSystem.BasisZ, -1 * teeMain.CoordinateSystem.BasisZ,
                        main_insPoint);
                    if (rotateAngle > 0.0001)
                    {
                        ElementTransformUtils.RotateElement(doc, teeFitting.Id, baseLine, rotateAngle);
                        doc.Regenerate();
                        if (!connectorCloseMain.CoordinateSystem.BasisZ.IsAlmostEqualTo(-teeMain.CoordinateSystem.BasisZ))
                        {
                            // Corrects a wrong-way first turn, as in the ref overload.
                            ElementTransformUtils.RotateElement(doc, teeFitting.Id, baseLine, 2 * Math.PI - 2 * rotateAngle);
                            doc.Regenerate();
                        }
                    }
                }


                // 调整分支口的方向
                main_insPoint = side1.CoordinateSystem.BasisZ;
                baseLine = Line.CreateBound(insterPoint, insterPoint + main_insPoint);
                var angleTreeSide = 0;
                // Bounded to eleven rotations, then connection proceeds regardless.
                while (!IsAlmostEqual(connectorCloseSide, side2, 0.008d))
                {
                    rotateAngle = AngleThreeVector(
                        side1.CoordinateSystem.BasisZ, side2.CoordinateSystem.BasisZ,
                        -1 * connectorCloseSide.CoordinateSystem.BasisZ);
                    rotateHelp.RotateElem(teeFitting, insterPoint, main_insPoint, rotateAngle * 180 / Math.PI);
                    doc.Regenerate();
                    angleTreeSide++;
                    if (angleTreeSide > 10)
                    {
                        break;
                    }
                }
                // 三个管道之间进行连接
                connectorCloseMain.ConnectTo(teeMain);
                IList<Pipe> pips2 = new List<Pipe>();
                pips2.Add(mainPip.Piping);
                pips2.Add(sepPip.Piping);
                ps.SetPipeReduceFitting(pips2);

                // 设置之前，首先判断一下主管是否经历了变径，如果主管出现了变径，
                // 那么将分支和管的主变径部分进行先去除和再添加变径

                if (connectorCloseOther.Radius == side1.Radius)
                {
                    connectorCloseOther.ConnectTo(side1);
                }
                else
                {
                    Pipe transPip = null;
                    var mainPipCon = GetPipConnetor(mainPip.Piping, side1, ref transPip);
                    // The transition bridges the size difference between the opposite run end and
                    // the tee's out port.
                    var tranFamily = doc.Create.NewTransitionFitting(mainPipCon, connectorCloseOther);
                    doc.Delete(transPip.Id);
                    doc.Regenerate();
                    var tranCon = GetTransConnetors(teeFitting, connectorCloseOther);
                    var mainPipCon1 = GetTransConnetors(tranFamily, side1);
                    if (tranCon != null && mainPipCon1 != null)
                    {
                        tranCon.ConnectTo(mainPipCon1);
                    }


                }

                connectorCloseSide.ConnectTo(side2);

                rotateHelp.MovePiping(mainPip.Piping);

                rotateHelp.MovePiping(otherPip.Piping);

                rotateHelp.MovePiping(sepPip.Piping);


                // The caller's list is left as passed in, so after a split it does not hold the
                // new segments.
                doc.Regenerate();
            }
            catch (Exception ex)
            {
                teeFitting = null;
                throw ex;
            }
            return teeFitting;
        }









        /// <summary>
        /// 给你三个相同的向量，求出第三个向量通过绕着第一个向量旋转到第二个位置的时候
        /// 经过的角度
        /// </summary>
        /// <returns></returns>
        private double AngleThreeVector(XYZ v1, XYZ v2, XYZ v3)
        {
            // Returns the angle, in radians, between the parts of v2 and v3 that lie across v1,
            // which the twist loop uses as the turn about the out port axis.
            var Angle_V = 0.0;
            // 首先将其转化到一个平面

            var angle = RevitToolsHelp.GetTwoVectorAngle(v1, v2, v1.CrossProduct(v2));

            // When the angle reported for v1 and v2 is the true angle a between unit vectors,
            // dividing by cos a makes v2's component along v1 equal to 1, so subtracting v1 leaves
            // only its part across v1: v1 = (0,0,1), v2 = (1,0,1)/√2 gives a = 45°, v2/cos a =
            // (1,0,1), minus v1 = (1,0,0).
            XYZ V2_trans =1 / Math.Cos(angle) * v2 - v1;
            var angle2 = RevitToolsHelp.GetTwoVectorAngle(v1, v3, v1.CrossProduct(v3));

            // The same reduction applied to v3 leaves its part across v1.
            XYZ V3_trans = 1 / Math.Cos(angle2) * v3 - v1;

            // The angle between the two reduced vectors is measured about their own cross product.
            Angle_V = RevitToolsHelp.GetTwoVectorAngle(V2_trans, V3_trans, V2_trans.CrossProduct(V3_trans));
          
            return Angle_V;
        }
    }
}
