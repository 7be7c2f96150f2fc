/*
 * Finds the first pair of intersecting pipes or ducts in a list and sends one of them around the
 * other. The element sent around is the pipe when a pipe meets a duct, the smaller-diameter pipe
 * when two pipes meet, and the lower-height duct when two ducts meet. For that pair,
 * AutoPipeRoundBeam takes the point where the moved element's centerline meets the line from
 * RevitToolsHelp.getIntersectLine. It widens the user offset by half the two sizes and derives a
 * distance along the line from the offset and the bend angle. After two size checks, it passes the
 * moved element twice, the points from GetLineXYZList and the adjusted offset to PipeRoundBeam or
 * DuctRoundBeam, then stops searching.
 */
namespace WELROREN.HVAC
{
    using JalleNia.CloudFamily.Utils;
    using MepCurveHelp = JalleNia.CloudFamily.Utils.MepCurveHelp;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Mechanical;
    using Autodesk.Revit.DB.Plumbing;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    public partial class PipeConnectHelp
    {
        /// <summary>
        /// 定位碰撞点并起拉伸管道
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AutoPipeRoundBeam(IList<Element> listElement,double newangle,double offset) 
        {
          
            // Outer index i picks the first element of a candidate pair; only the first
            // intersecting pair found is handled, because each handled branch pushes both loop
            // indexes to Count.
            for (int i = 0;  i < listElement.Count; i++)
            {
                MepCurveHelp.LineExtend line1 = null;
                if(listElement.ElementAt(i) is Pipe)
                {
                    Pipe pipe= listElement.ElementAt(i) as Pipe;
                    line1 = new MepCurveHelp.LineExtend((pipe.Location as LocationCurve).Curve.GetEndPoint(0), (pipe.Location as LocationCurve).Curve.GetEndPoint(1));
                }
                if (listElement.ElementAt(i) is Duct)
                {
                    Duct duct = listElement.ElementAt(i) as Duct;
                    line1 = new MepCurveHelp.LineExtend((duct.Location as LocationCurve).Curve.GetEndPoint(0),(duct.Location as LocationCurve).Curve.GetEndPoint(1));
                }
                int stratindex= i;
                // j starts at 1 for every i, so pairs are tried in list order and an element may
                // also be compared with itself when i equals j; elements that are neither Pipe nor
                // Duct match none of the branches below and are passed over.
                for (int j = 1; j < listElement.Count; j++)
                {
                    Line line2 = null;
                    if (listElement.ElementAt(j) is Pipe)
                    {
                        Pipe pipe = listElement.ElementAt(j) as Pipe;
                        line2 = (pipe.Location as LocationCurve).Curve as Line;
                    }
                    if (listElement.ElementAt(j) is Duct)
                    {
                        Duct duct = listElement.ElementAt(j) as Duct;
                        line2 = (duct.Location as LocationCurve).Curve as Line;
                    }
                    XYZ point1 = null;
                    //  判断两根管道是否相交
                    if (RevitToolsHelp.IsElementIntersectsElement(listElement.ElementAt(i), listElement.ElementAt(j)))
                    {
                        // Pipe meets duct: the pipe (element i) is always the one rerouted around
                        // the duct (element j), whatever their sizes.
                        if (listElement.ElementAt(i) is Pipe && listElement.ElementAt(j) is Duct)
                        {
                            MepCurveHelp.LineExtend line = new MepCurveHelp.LineExtend(RevitToolsHelp.getDuctOrPipeLine(listElement.ElementAt(i) as Pipe));
                            //  得出第一根pipe和duct相交点
                            point1 = line.IntersectionPoint(RevitToolsHelp.getIntersectLine(RevitToolsHelp.getDuctOrPipeLine(listElement.ElementAt(i) as Pipe), RevitToolsHelp.getDuctOrPipeLine(listElement.ElementAt(j) as Duct)));
                            // PipeRoundBeam is called on this fresh helper instance rather than on
                            // the current object.
                            PipeConnectHelp pipeConnectHelp = new PipeConnectHelp();
                           
                            IList<XYZ> motifdyList = new List<XYZ>();
                            IList<Pipe> pipes = new List<Pipe>();
                            // Half the duct's elevation value feeds into the distance num below,
                            // and num is checked against the full elevation value.
                            double elevation1 = getElevationParameter(listElement.ElementAt(j) as Duct);
                            double duct1_height = getHeightParameter(listElement.ElementAt(j) as Duct);
                            double duct2_height = getDiameterParameter(listElement.ElementAt(i) as Pipe);
                            double pipe_thickness= (listElement.ElementAt(j) as Duct).Width + 2*getDiameterParameter(listElement.ElementAt(i) as Pipe)  ;
                         
                            #region 调整offset值进行加减
                            // The same pipe is added twice to the list passed to PipeRoundBeam.
                            pipes.Add(listElement.ElementAt(i) as Pipe);
                            pipes.Add(listElement.ElementAt(i) as Pipe);
                            // Widens the offset away from zero by half the sum of the two sizes,
                            // keeping its sign; e.g. offset 500, duct height 400, pipe diameter
                            // 100 gives 500 + 250 = 750, and -500 gives -750. A zero offset stays
                            // zero and is then rejected by the size check further down.
                            if (offset > 0)
                            {
                                offset += (duct1_height + duct2_height) / 2;
                            }
                            else if (offset < 0)
                                offset -= (duct1_height + duct2_height) / 2;
                            #endregion
                            double num = 0;
                            #region 判断角度是否为90度
                            // Only an angle exactly equal to Math.PI/2 takes this branch, where
                            // num = elevation1 / 2 + duct2_height and the offset plays no part;
                            // e.g. elevation1 3000 and pipe 100 give 1600.
                            if (newangle==Math.PI/2 )
                            {
                                num = (elevation1 + 2 * duct2_height) / 2;
                            }
                            else
                            {
                                // For other angles the horizontal run of the sloped segment,
                                // |offset| / tan(angle), is added; e.g. offset 750 at PI/4 (tan
                                // 1), elevation1 3000, pipe 100 gives 750 + 1500 + 100 = 2350.
                                num = Math.Abs(offset) / Math.Tan(newangle) + elevation1 / 2 + duct2_height;
                            }
                            #endregion
                            // Rejects a distance shorter than the obstacle's elevation value; both
                            // worked numbers above (1600 and 2350 against 3000) would stop here
                            // with a message and no model change.
                            if (num < elevation1)
                            {
                                MessageBox.Show("偏移值过小，请重新设置");
                                return;
                            }
                            // The adjusted offset must reach the obstacle's height; since it was
                            // widened by half the two sizes, this holds when the raw |offset| is
                            // at least (duct1_height - duct2_height) / 2. E.g. heights 400 and
                            // 100: raw 150 gives 400 and passes, raw 100 gives 350 and is
                            // rejected.
                            if (Math.Abs(offset) < duct1_height)
                            {
                                MessageBox.Show("提示 : \n偏移值必须大于管径大小总和的一半，请重新设置");
                                return;
                            }
                            #region 将点偏移到管道外面
                            // Turns the intersection point and the distance num into the point
                            // list that the reroute is built from.
                            motifdyList = line.GetLineXYZList(point1, num);
                            #endregion
                            // The offset passed here is the widened value, not the one the caller
                            // supplied.
                            pipeConnectHelp.PipeRoundBeam(pipes, motifdyList, offset, newangle);
                            // Setting both indexes to Count ends the inner and outer loops, so at
                            // most one pair is rerouted per call.
                            i = listElement.Count;
                            j = listElement.Count;
                        }
                        else if (listElement.ElementAt(i) is Duct && listElement.ElementAt(j) is Pipe)
                        {
                            // Duct meets pipe with the roles reversed: the pipe is now element j,
                            // and it is still the pipe's centerline that is intersected and
                            // rerouted.
                            MepCurveHelp.LineExtend line = new MepCurveHelp.LineExtend(RevitToolsHelp.getDuctOrPipeLine(listElement.ElementAt(j) as Pipe));
                            point1 = line.IntersectionPoint(RevitToolsHelp.getIntersectLine(RevitToolsHelp.getDuctOrPipeLine(listElement.ElementAt(j) as Pipe), RevitToolsHelp.getDuctOrPipeLine(listElement.ElementAt(i) as Duct)));
                            PipeConnectHelp pipeConnectHelp = new PipeConnectHelp();
                           
                            IList<XYZ> motifdyList = new List<XYZ>();
                            IList<Pipe> pipes = new List<Pipe>();
                            // Obstacle values come from the duct at index i here, mirroring the
                            // pipe-then-duct branch.
                            double elevation1 = getElevationParameter(listElement.ElementAt(i) as Duct);
                            double duct1_height = getHeightParameter(listElement.ElementAt(i) as Duct);
                            double duct2_height = getDiameterParameter(listElement.ElementAt(j) as Pipe);
                            double duct_diameter = (listElement.ElementAt(i) as Duct).Width + 2*getDiameterParameter(listElement.ElementAt(j) as Pipe);
                            
                            // As before, the pipe to reroute goes into the list twice.
                            pipes.Add(listElement.ElementAt(j) as Pipe);
                            pipes.Add(listElement.ElementAt(j) as Pipe);
                            #region 调整offset值进行加减
                            // Same widening as in the pipe-then-duct branch: positive offsets
                            // grow, negative ones grow in magnitude, zero is left unchanged.
                            if (offset > 0)
                            {
                                offset += (duct1_height + duct2_height) / 2;
                            }
                            else if (offset < 0) 
                                offset -= (duct1_height + duct2_height) / 2;
                            #endregion
                            double num = 0;
                            #region 判断角度是否为90度
                            // Exact-equality test on the angle; every other value uses the tangent
                            // formula below.
                            if(newangle == Math.PI/2)
                            {
                                num = (elevation1 + 2 * duct2_height) / 2;
                            }
                            else
                            {
                                num = Math.Abs(offset) / Math.Tan(newangle) + elevation1 / 2 + duct2_height;
                            }
                            #endregion
                            // Stops with a message before any reroute when the derived distance is
                            // below the duct's elevation value.
                            if (num < elevation1)
                            {
                                MessageBox.Show("偏移值过小，请重新设置");
                                return;
                            }
                            // The offset checked here was already widened, so the raw-offset
                            // example above applies unchanged.
                            if (Math.Abs(offset) < duct1_height)
                            {
                                MessageBox.Show("提示 : \n偏移值必须大于管径大小总和的一半，请重新设置");
                                return;
                            }
                            #region 将点偏移到管道外面
                            motifdyList = line.GetLineXYZList(point1, num);
                            #endregion
                            // Returns control through the loop exit below once the pipe has been
                            // rerouted.
                            pipeConnectHelp.PipeRoundBeam(pipes, motifdyList, offset, newangle);
                            i = listElement.Count;
                            j = listElement.Count;
                        }
                        else if (listElement.ElementAt(i) is Pipe && listElement.ElementAt(j) is Pipe)
                        {
                            // Two pipes: the one with the smaller diameter is rerouted; on equal
                            // diameters element i is chosen.
                            if (getDiameterParameter(listElement.ElementAt(i) as Pipe) <= getDiameterParameter(listElement.ElementAt(j) as Pipe))
                            {
                                MepCurveHelp.LineExtend line = new MepCurveHelp.LineExtend(RevitToolsHelp.getDuctOrPipeLine(listElement.ElementAt(i) as Pipe));
                                point1 = line.IntersectionPoint(RevitToolsHelp.getIntersectLine(RevitToolsHelp.getDuctOrPipeLine(listElement.ElementAt(i) as Pipe), RevitToolsHelp.getDuctOrPipeLine(listElement.ElementAt(j) as Pipe)));
                                PipeConnectHelp pipeConnectHelp = new PipeConnectHelp();
                               
                                IList<XYZ> motifdyList = new List<XYZ>();
                                IList<Pipe> pipes = new List<Pipe>();
                                // For a pipe obstacle, elevation1 and duct1_height both take the
                                // larger pipe's diameter, so the distance check compares num with
                                // that diameter instead of an elevation value.
                                double elevation1 = getDiameterParameter(listElement.ElementAt(j) as Pipe);
                                double duct1_height = getDiameterParameter(listElement.ElementAt(j) as Pipe);
                                double duct2_height = getDiameterParameter(listElement.ElementAt(i) as Pipe);
                                double duct_diameter = getDiameterParameter(listElement.ElementAt(j) as Pipe) + 2 * getDiameterParameter(listElement.ElementAt(i) as Pipe);
                                // The smaller pipe is listed twice for PipeRoundBeam.
                                pipes.Add(listElement.ElementAt(i) as Pipe);
                                pipes.Add(listElement.ElementAt(i) as Pipe);
                                #region 调整offset值进行加减
                                // With two pipes the widening is half the sum of both diameters;
                                // e.g. diameters 200 and 100 with offset 300 give 300 + 150 = 450.
                                if (offset > 0)
                                {
                                    offset += (duct1_height + duct2_height) / 2;
                                }
                                else if(offset < 0)
                                    offset  -= (duct1_height + duct2_height) / 2;
                                #endregion
                                double num = 0;
                                #region 判断角度是否为90度
                                // At exactly PI/2 this gives num = big / 2 + small; e.g. 200 and
                                // 100 give 200, which equals the larger diameter and so passes the
                                // next check.
                                if (newangle == Math.PI/2)
                                {
                                    num = (elevation1 + 2 * duct2_height) / 2;
                                }
                                else
                                {
                                    num = Math.Abs(offset) / Math.Tan(newangle) + elevation1 / 2 + duct2_height;
                                }
                                #endregion
                                // num must reach the larger pipe's diameter; in the right-angle
                                // case this needs the smaller diameter to be at least half the
                                // larger one.
                                if (num < elevation1)
                                {
                                    MessageBox.Show("偏移值过小，请重新设置");
                                    return;
                                }
                                // The widened offset must reach the larger pipe's diameter; e.g.
                                // diameters 200 and 100 need a raw |offset| of at least 50.
                                if (Math.Abs(offset) < duct1_height)
                                {
                                    MessageBox.Show("提示 : \n偏移值必须大于管径大小总和的一半，请重新设置");
                                    return;
                                }
                                #region 将点偏移到管道外面
                                motifdyList = line.GetLineXYZList(point1, num);
                                #endregion
                                // Reroutes the smaller pipe around the larger one and then ends
                                // the search.
                                pipeConnectHelp.PipeRoundBeam(pipes, motifdyList, offset, newangle);
                                i = listElement.Count;
                                j = listElement.Count;
                            }
                            else
                            {
                                // Mirror case: element j has the smaller diameter, so its
                                // centerline is intersected and it becomes the pipe that moves.
                                MepCurveHelp.LineExtend line = new MepCurveHelp.LineExtend(RevitToolsHelp.getDuctOrPipeLine(listElement.ElementAt(j) as Pipe));
                                point1 = line.IntersectionPoint(RevitToolsHelp.getIntersectLine(RevitToolsHelp.getDuctOrPipeLine(listElement.ElementAt(j) as Pipe), RevitToolsHelp.getDuctOrPipeLine(listElement.ElementAt(i) as Pipe)));
                                PipeConnectHelp pipeConnectHelp = new PipeConnectHelp();
                                
                                IList<XYZ> motifdyList = new List<XYZ>();
                                IList<Pipe> pipes = new List<Pipe>();
                                // Obstacle values now come from pipe i, the larger one.
                                double elevation1 = getDiameterParameter(listElement.ElementAt(i) as Pipe);
                                double duct1_height = getDiameterParameter(listElement.ElementAt(i) as Pipe);
                                double duct2_height = getDiameterParameter(listElement.ElementAt(j) as Pipe);
                                double duct_diameter = getDiameterParameter(listElement.ElementAt(i) as Pipe) + 2 * getDiameterParameter(listElement.ElementAt(j) as Pipe);
                                // Pipe j goes into the list twice.
                                pipes.Add(listElement.ElementAt(j) as Pipe);
                                pipes.Add(listElement.ElementAt(j) as Pipe);
                                #region 调整offset值进行加减
                                if (offset > 0)
                                {
                                    offset += (duct1_height + duct2_height) / 2;
                                }
                                else if (offset < 0)
                                    offset -= (duct1_height + duct2_height) / 2;
                                #endregion
                                double num = 0;
                                #region 判断角度是否为90度
                                if (newangle == Math.PI/2)
                                {
                                    num = (elevation1 + 2 * duct2_height) / 2;
                                }
                                else
                                {
                                    num = Math.Abs(offset) / Math.Tan(newangle) + elevation1 / 2 + duct2_height;
                                }
                                #endregion
                                if (num < elevation1)
                                {
                                    MessageBox.Show("偏移值过小，请重新设置");
                                    return;
                                }
                                if (Math.Abs(offset) < duct1_height)
                                {
                                    MessageBox.Show("提示 : \n偏移值必须大于管径大小总和的一半，请重新设置");
                                    return;
                                }
                                #region 将点偏移到管道外面
                                motifdyList = line.GetLineXYZList(point1, num);
                                #endregion
                                pipeConnectHelp.PipeRoundBeam(pipes, motifdyList, offset, newangle);
                                i = listElement.Count;
                                j = listElement.Count;
                            }
                        }
                        else if (listElement.ElementAt(i) is Duct && listElement.ElementAt(j) is Duct)
                        {
                            // Two ducts: the one with the lower height is rerouted, and on equal
                            // heights element i is chosen; unlike the pipe branches, the current
                            // object's DuctRoundBeam is called instead of a new helper's method.
                            if (getHeightParameter(listElement.ElementAt(i) as Duct) <= getHeightParameter(listElement.ElementAt(j) as Duct))
                            {
                                MepCurveHelp.LineExtend line = new MepCurveHelp.LineExtend(RevitToolsHelp.getDuctOrPipeLine(listElement.ElementAt(i) as Duct));
                                point1 = line.IntersectionPoint(RevitToolsHelp.getIntersectLine(RevitToolsHelp.getDuctOrPipeLine(listElement.ElementAt(i) as Duct), RevitToolsHelp.getDuctOrPipeLine(listElement.ElementAt(j) as Duct)));
                               
                                IList<XYZ> motifdyList = new List<XYZ>();
                                IList<Duct> ducts = new List<Duct>();
                                // The obstacle duct's elevation and height drive the distance and
                                // offset checks, exactly as in the mixed branches.
                                double elevation1 = getElevationParameter(listElement.ElementAt(j) as Duct);
                                double duct1_height = getHeightParameter(listElement.ElementAt(j) as Duct);
                                double duct2_height = getHeightParameter(listElement.ElementAt(i) as Duct);
                                
                                double duct_diameter = (listElement.ElementAt(j) as Duct).Width + 2*getHeightParameter(listElement.ElementAt(i) as Duct);
                                // The lower duct is added twice for DuctRoundBeam.
                                ducts.Add(listElement.ElementAt(i) as Duct);
                                ducts.Add(listElement.ElementAt(i) as Duct);
                                #region 调整offset值进行加减
                                // Widens by half the two duct heights; e.g. heights 500 and 300
                                // with offset -400 give -400 - 400 = -800.
                                if (offset > 0)
                                {
                                    offset += (duct1_height + duct2_height) / 2;
                                }
                                else if (offset < 0)
                                    offset -= (duct1_height + duct2_height) / 2;
                                #endregion
                                double num = 0;
                                #region 判断角度是否为90度
                                if (newangle == Math.PI/2)
                                {
                                    // Right-angle distance: half the obstacle's elevation value
                                    // plus the moving duct's height.
                                    num = (elevation1 + 2 * duct2_height) / 2;
                                }
                                else
                                {
                                    num = Math.Abs(offset) / Math.Tan(newangle) + elevation1 / 2 + duct2_height;
                                }
                                #endregion
                                // Distance too short for the obstacle's elevation value: message
                                // and return, nothing is drawn.
                                if (num < elevation1)
                                {
                                    MessageBox.Show("偏移值过小，请重新设置");
                                    return;
                                }
                                // With heights 500 and 300, a raw |offset| of at least 100 is
                                // needed to pass this check.
                                if (Math.Abs(offset) < duct1_height)
                                {
                                    MessageBox.Show("提示 : \n偏移值必须大于管径大小总和的一半，请重新设置");
                                    return;
                                }
                                #region 将点偏移到管道外面
                                motifdyList = line.GetLineXYZList(point1, num);
                                #endregion
                                // DuctRoundBeam receives the widened offset and the points derived
                                // along the lower duct's centerline.
                                DuctRoundBeam(ducts, motifdyList, offset, newangle);
                                i = listElement.Count;
                                j = listElement.Count;
                            }
                            else
                            {
                                // Mirror case: duct j is lower, so its centerline supplies the
                                // intersection point and it is the duct that moves.
                                MepCurveHelp.LineExtend line = new MepCurveHelp.LineExtend(RevitToolsHelp.getDuctOrPipeLine(listElement.ElementAt(j) as Duct));
                                point1 = line.IntersectionPoint(RevitToolsHelp.getIntersectLine(RevitToolsHelp.getDuctOrPipeLine(listElement.ElementAt(j) as Duct), RevitToolsHelp.getDuctOrPipeLine(listElement.ElementAt(i) as Duct)));
                               
                                IList<XYZ> motifdyList = new List<XYZ>();
                                IList<Duct> ducts = new List<Duct>();
                                // Obstacle values now come from duct i, the higher one.
                                double elevation1 = getElevationParameter(listElement.ElementAt(i) as Duct);
                                double duct1_height = getHeightParameter(listElement.ElementAt(i) as Duct);
                                double duct2_height = getHeightParameter(listElement.ElementAt(j) as Duct);
                                double duct_diameter = (listElement.ElementAt(i) as Duct).Width + 2*getHeightParameter(listElement.ElementAt(j) as Duct);
                                // Duct j is added twice for DuctRoundBeam.
                                ducts.Add(listElement.ElementAt(j) as Duct);
                                ducts.Add(listElement.ElementAt(j) as Duct);
                                #region 调整offset值进行加减
                                if (offset > 0)
                                {
                                    offset += (duct1_height + duct2_height) / 2;
                                }
                                else if (offset < 0)
                                    offset -= (duct1_height + duct2_height) / 2;
                                #endregion
                                double num = 0;
                                #region 判断角度是否为90度
                                if (newangle == Math.PI/2)
                                {
                                    num = (elevation1 + 2 * duct2_height) / 2;
                                }
                                else
                                {
                                    num = Math.Abs(offset) / Math.Tan(newangle) + elevation1 / 2 + duct2_height;
                                }
                                #endregion
                                if (num < elevation1)
                                {
                                    MessageBox.Show("偏移值过小，请重新设置");
                                    return;
                                }
                                // Same rule as the other branches: after widening, |offset| must
                                // reach the obstacle duct's height.
                                if (Math.Abs(offset) < duct1_height)
                                {
                                    MessageBox.Show("提示 : \n偏移值必须大于管径大小总和的一半，请重新设置");
                                    return;
                                }
                                #region 将点偏移到管道外面
                                motifdyList = line.GetLineXYZList(point1, num);
                                #endregion
                                // After this reroute the loop indexes are pushed to Count, so no
                                // further pairs are examined.
                                DuctRoundBeam(ducts, motifdyList, offset, newangle);
                                i = listElement.Count;
                                j = listElement.Count;
                            }
                        }
                    }
                }
            }
            
        }

}
}
