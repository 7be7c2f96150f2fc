/*
 * Fills in the size and angle parameters of cross (four-way) duct fitting family instances, and
 * creates Revit cross fittings from four ducts. NewCrossFitting, the public entry, sorts the ducts
 * and finds where two of them meet. It then splits or pairs them so each side of the crossing has
 * its own duct end, and asks Revit for a cross fitting inside a sub-transaction, resizing it when
 * no direction is given. The private helpers copy a duct's diameter, or its width and height, into
 * named fitting parameters picked by a direction number, and write angles into named angle
 * parameters, returning integer status codes. FamilySetParameter instead derives the angle from
 * two connectors and can throw when no writable angle parameter exists for a non-right angle.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using JalleNia.CloudFamily.RevitAPI2016;

namespace JalleNia.CloudFamily.Utils.ConnectHelp
{
    public partial class DuctConnectHelp
    {
        #region 交叉风管管件相关

        /// <summary>
        /// 给交头族实例赋值Revit交叉风管管件参数
        /// </summary>
        /// <param name="crossFeed">交头族实例</param>
        /// <param name="duct">风管</param>
        /// <param name="way">交头的方向</param>
        /// <param name="twoVice">中上方向分叉是否为22</param>
        /// <param name="tenVice">中左方向分叉是否为22</param>
        /// <returns>圆形赋值成功返回0，矩形赋值成功返回1，风管参数不正确返回-1，赋值操作失败返回-2，交头族类型读取失败返回-3</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int SetCrossFittingParameter(FamilyInstance crossFeed, Duct duct, int way, bool twoVice = false, bool tenVice = false)
        {
            // A null instance or duct is reported as -1 before any parameter is read; an unknown
            // way is not checked here and only shows up later as -3.
            if (crossFeed == null || duct == null)
            {
                return -1;
            }
            Parameter size = duct.GetParameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM);
            Parameter width = null;
            Parameter height = null;
            // With neither flag set, the variable named height holds the duct's width and width
            // holds its height, so below the duct width goes to a 宽度 parameter and the duct height
            // to a 高度 parameter. With either flag set the pair is swapped: a duct 400 wide by 200
            // high then writes 200 to the 宽度 parameter and 400 to the 高度 parameter.
            if (twoVice)
            {
                width = duct.GetParameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM);
                height = duct.GetParameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM);
            }
            else if (tenVice)
            {
                width = duct.GetParameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM);
                height = duct.GetParameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM);
            }
            else
            {
                width = duct.GetParameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM);
                height = duct.GetParameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM);
            }
            Parameter size1 = null;
            Parameter height1 = null;
            Parameter width1 = null;
            // flag carries the result of the most recent Set call through all three blocks, and it
            // also gates the 高度 block further down.
            bool flag = false;
            // Round case: needs a diameter parameter that is writable and has a value. If the Set
            // succeeds the method returns 0 at once; otherwise flag stays false and control falls
            // through to the rectangular case.
            if (size != null && !size.IsReadOnly && size.HasValue)
            {
                // Ways 3 and 4 both target 中下直径, and way 5 targets 中下直径1; any way outside 1 to 5
                // leaves flag false.
                switch (way)
                {
                    case 1: size1 = crossFeed.GetParameter("中左直径"); if (size1 != null && !size1.IsReadOnly) { flag = size1.Set(size.AsDouble()); } break;
                    case 2: size1 = crossFeed.GetParameter("中上直径"); if (size1 != null && !size1.IsReadOnly) { flag = size1.Set(size.AsDouble()); } break;
                    case 3: size1 = crossFeed.GetParameter("中下直径"); if (size1 != null && !size1.IsReadOnly) { flag = size1.Set(size.AsDouble()); } break;
                    case 4: size1 = crossFeed.GetParameter("中下直径"); if (size1 != null && !size1.IsReadOnly) { flag = size1.Set(size.AsDouble()); } break;
                    case 5: size1 = crossFeed.GetParameter("中下直径1"); if (size1 != null && !size1.IsReadOnly) { flag = size1.Set(size.AsDouble()); } break;
                    default: break;
                }
                if (flag)
                {
                    return 0;
                }
            }
            // Rectangular case, first half: writes the value held in height into the chosen side's
            // 宽度 parameter and leaves its success in flag.
            if (height != null && !height.IsReadOnly && height.HasValue)
            {
                switch (way)
                {
                    case 1: size1 = crossFeed.GetParameter("左宽度"); if (size1 != null && !size1.IsReadOnly) { flag = size1.Set(height.AsDouble()); } break;
                    case 2: size1 = crossFeed.GetParameter("上宽度"); if (size1 != null && !size1.IsReadOnly) { flag = size1.Set(height.AsDouble()); } break;
                    case 3: size1 = crossFeed.GetParameter("下宽度"); if (size1 != null && !size1.IsReadOnly) { flag = size1.Set(height.AsDouble()); } break;
                    case 4: size1 = crossFeed.GetParameter("下宽度"); if (size1 != null && !size1.IsReadOnly) { flag = size1.Set(height.AsDouble()); } break;
                    case 5: size1 = crossFeed.GetParameter("下宽度1"); if (size1 != null && !size1.IsReadOnly) { flag = size1.Set(height.AsDouble()); } break;
                    default: break;
                }
            }
            // The second half runs only if the 宽度 write succeeded; flag then reflects the 高度
            // write, giving 1 on success or -2 on failure.
            if (width != null && !width.IsReadOnly && width.HasValue && flag)
            {
                switch (way)
                {
                    case 1: width1 = crossFeed.GetParameter("左高度"); if (width1 != null && !width1.IsReadOnly) { flag = width1.Set(width.AsDouble()); } break;
                    case 2: width1 = crossFeed.GetParameter("上高度"); if (width1 != null && !width1.IsReadOnly) { flag = width1.Set(width.AsDouble()); } break;
                    case 3: width1 = crossFeed.GetParameter("下高度"); if (width1 != null && !width1.IsReadOnly) { flag = width1.Set(width.AsDouble()); } break;
                    case 4: width1 = crossFeed.GetParameter("下高度"); if (width1 != null && !width1.IsReadOnly) { flag = width1.Set(width.AsDouble()); } break;
                    case 5: width1 = crossFeed.GetParameter("下高度1"); if (width1 != null && !width1.IsReadOnly) { flag = width1.Set(width.AsDouble()); } break;
                    default: break;
                }
                if(flag)
                {
                    return 1;
                }
                else
                {
                    return -2;
                }
            }
            // -3 is reached when the 宽度 write was skipped or failed, or when a needed duct or
            // fitting parameter is missing, read-only or lacks a value. For example, way 7 on any
            // duct ends here, because no Set is ever called.
            return -3;
        }

        /// <summary>
        /// （弯头、斜交叉）设置交叉管件方向角度参数
        /// </summary>
        /// <param name="crossFitting">交头族实例</param>
        /// <param name="angle">角度</param>
        /// <param name="way">方向 下(1)、上(2)、左(3)</param>
        /// <param name="direction">是否斜交叉  0:否  1:是</param>
        /// <returns>成功返回0，参数不正确返回-1，赋值失败返回-2</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int SetCrossFittingAngleParameter(FamilyInstance crossFitting, double angle, int way, int direction = 1)
        {
            // A non-positive angle is rejected as -1. The value goes to Set unchanged, so it must
            // already be in Revit's internal units (radians for angles).
            if (crossFitting == null || angle <= 0)
            {
                return -1;
            }
            Parameter angle1 = null;
            // This overload is reached only when direction is passed explicitly, because C# binds
            // a three-argument call to the overload that has no optional parameters. Ways 5 and 6
            // pick 左角度 and 右角度 whatever direction is, the same names as ways 3 and 4.
            switch (way)
            {
                case 1: angle1 = crossFitting.GetParameter("下角度"); break;
                case 2: angle1 = crossFitting.GetParameter("上角度"); break;
                case 3: angle1 = crossFitting.GetParameter("左角度"); break;
                case 4: angle1 = crossFitting.GetParameter("右角度"); break;
                case 5:
                        if (direction == 0)
                        {
                            angle1 = crossFitting.GetParameter("左角度");
                        }
                        else
                        {
                            angle1 = crossFitting.GetParameter("左角度");
                        }
                        break;
                case 6:
                        if (direction == 0)
                        {
                            angle1 = crossFitting.GetParameter("右角度");
                        }
                        else
                        {
                            angle1 = crossFitting.GetParameter("右角度");
                        }
                        break;
                default: break;
            }
            bool flag = false;
            // An unknown way leaves angle1 null, so it ends as -2, the same as a read-only
            // parameter or a failed Set.
            if (angle1 != null && !angle1.IsReadOnly)
            {
                flag = angle1.Set(angle);
            }
            if (flag)
            {
                return 0;
            }
            else
            {
                return -2;
            }
        }

        /// <summary>
        /// 设置交叉管件方向角度参数
        /// </summary>
        /// <param name="crossFitting">交头族实例</param>
        /// <param name="angle">角度</param>
        /// <param name="way">方向 下(1)、上(2)</param>
        /// <returns>成功返回0，参数不正确返回-1，赋值失败返回-2</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int SetCrossFittingAngleParameter(FamilyInstance crossFitting, double angle, int way)
        {
            if (crossFitting == null || angle <= 0)
            {
                return -1;
            }
            Parameter angle1 = null;
            // Ways 1 and 2 target 角度 and 角度1, and ways 3 to 5 the left, right and upper angles;
            // any other way gives -2 because angle1 stays null.
            switch (way)
            {
                case 1: angle1 = crossFitting.GetParameter("角度"); break;
                case 2: angle1 = crossFitting.GetParameter("角度1"); break;
                case 3: angle1 = crossFitting.GetParameter("左角度"); break;
                case 4: angle1 = crossFitting.GetParameter("右角度"); break;
                case 5: angle1 = crossFitting.GetParameter("上角度"); break;
                default: break;
            }
            bool flag = false;
            if (angle1 != null && !angle1.IsReadOnly)
            {
                flag = angle1.Set(angle);
            }
            if (flag)
            {
                return 0;
            }
            else
            {
                return -2;
            }
        }

        /// <summary>
        /// 风管比较得到较大尺寸的风管
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private double GetBigDiameter(Duct piping1, Duct piping2)
        {
            double size = 0;
            PipeExtend<Duct> pipe1 = new PipeExtend<Duct>(piping1);
            PipeExtend<Duct> pipe2 = new PipeExtend<Duct>(piping2);
            double pipe1WidthSize = pipe1.GetWeightOrDiameter();
            double pipe1HeightSize = pipe1.GetHeightOrDiameter();
            double pipe2WidthSize = pipe2.GetWeightOrDiameter();
            double pipe2HeightSize = pipe2.GetHeightOrDiameter();
            // The larger width-or-diameter and the larger height-or-diameter are taken separately,
            // then the larger of those two. So values of 400 and 200 for the first duct and 300
            // and 500 for the second give max(400, 500) = 500.
            double pipeWidthSize = pipe1WidthSize >= pipe2WidthSize ? pipe1WidthSize : pipe2WidthSize;
            double pipeHeightSize = pipe1HeightSize >= pipe2HeightSize ? pipe1HeightSize : pipe2HeightSize;
            size = pipeWidthSize >= pipeHeightSize ? pipeWidthSize : pipeHeightSize;
            return size;
        }

        /// <summary>
        ///（弯头）设置交叉管件方向角度参数
        /// </summary>
        /// <param name="crossFitting">交头族实例</param>
        /// <param name="angle">角度</param>
        /// <returns>成功返回0，参数不正确返回-1，赋值失败返回-2</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int SetCrossFittingAngleParameter(FamilyInstance crossFitting, double angle)
        {
            if (crossFitting == null || angle <= 0)
            {
                return -1;
            }
            Parameter angle1 = null;
            // Only the single F2角度 parameter is written; the result codes match the other angle
            // overloads.
            angle1 = crossFitting.GetParameter("F2角度");
            bool flag = false;
            if (angle1 != null && !angle1.IsReadOnly)
            {
                flag = angle1.Set(angle);
            }
            if (flag)
            {
                return 0;
            }
            else
            {
                return -2;
            }
        }

        /// <summary>
        /// Copies pipeExtend1's duct size into the middle-left (number 1) or middle-up (number 2)
        /// parameters of fittingInstance, and sets the matching angle from the connectors
        /// pipeExtend finds towards that duct. Any other number changes nothing, and the result of
        /// each Set is not checked.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FamilySetParameter(FamilyInstance fittingInstance, PipeExtend<Duct> pipeExtend, PipeExtend<Duct> pipeExtend1, int number)
        {
             // With fewer than two connectors the angle stays 0 and no angle parameter is written.
             IList<Connector> connectors = pipeExtend.GetAppropriateConnector(pipeExtend1.Piping);
            double crossFitting = 0;
            if (connectors != null && connectors.Count > 1)
            {
                // Opposite-facing connectors, as on a straight run, give exactly 0. Otherwise
                // AngleTo gives the angle in radians, from 0 to π, between the first connector's
                // direction and the reverse of the second's; connectors at a right angle give π/2,
                // about 1.5708.
                if (connectors[0].CoordinateSystem.BasisZ.IsAlmostEqualTo(-connectors[1].CoordinateSystem.BasisZ))
                {
                    crossFitting = 0;
                }
                else
                {
                    crossFitting = connectors[0].CoordinateSystem.BasisZ.AngleTo(-connectors[1].CoordinateSystem.BasisZ);
                }
            }

            Parameter pipeSize = pipeExtend1.Piping.GetParameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM);     //风管的尺寸
            Parameter pipeWidth = pipeExtend1.Piping.GetParameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM);       //风管的宽度
            Parameter pipeHeight = pipeExtend1.Piping.GetParameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM);    //风管高度
            // A non-null diameter parameter selects the diameter write; otherwise the duct's width
            // and height are copied to the width and height parameters.
            if (1 == number)
            {
                if (pipeSize != null)
                {
                    Parameter size = fittingInstance.GetParameter("中左直径");
                    if (size != null && !size.IsReadOnly)
                    {
                        size.Set(pipeSize.AsDouble());
                    }
                }
                else
                {
                    Parameter width = fittingInstance.GetParameter("中左宽度");
                    if (width != null && !width.IsReadOnly)
                    {
                        width.Set(pipeWidth.AsDouble());
                    }
                    Parameter height = fittingInstance.GetParameter("中左高度");
                    if (height != null && !height.IsReadOnly)
                    {
                        height.Set(pipeHeight.AsDouble());
                    }
                }
                // Angles up to 0.0001 rad count as straight and write nothing. A larger angle goes
                // to 左角度; if that parameter is missing or read-only, only a right angle (within
                // 0.0001 of π/2) is accepted and any other angle throws.
                if (crossFitting > 0.0001)
                {
                    Parameter fittingAngle = fittingInstance.GetParameter("左角度");
                    if(fittingAngle!= null && !fittingAngle.IsReadOnly)
                    {
                        fittingAngle.Set(crossFitting);
                    }
                    else if(Math.Abs(crossFitting - Math.PI/2) > 0.0001)
                    {
                        throw new Exception("角度参数不匹配错误");
                    }
                }
            }
            else if (2 == number)
            {
                if (pipeSize != null)
                {
                    Parameter size = fittingInstance.GetParameter("中上直径");
                    if (size != null && !size.IsReadOnly)
                    {
                        size.Set(pipeSize.AsDouble());
                    }
                }
                else
                {
                    Parameter width = fittingInstance.GetParameter("中上宽度");
                    if (width != null && !width.IsReadOnly)
                    {
                        width.Set(pipeWidth.AsDouble());
                    }
                    Parameter height = fittingInstance.GetParameter("中上高度");
                    if (height != null && !height.IsReadOnly)
                    {
                        height.Set(pipeHeight.AsDouble());
                    }
                }
                // Same angle rule as for number 1, applied to 上角度.
                if (crossFitting > 0.0001)
                {
                    Parameter fittingAngle = fittingInstance.GetParameter("上角度");
                    if (fittingAngle != null && !fittingAngle.IsReadOnly)
                    {
                        fittingAngle.Set(crossFitting);
                    }
                    else if (Math.Abs(crossFitting - Math.PI / 2) > 0.0001)
                    {
                        throw new Exception("角度参数不匹配错误");
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// 新建四通
        /// </summary>
        /// <param name="ducts">待放置的四根风管</param>
        /// <param name="direction">四通的方向，空值表示按Revit默认放置</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool NewCrossFitting(IList<Duct> ducts, XYZ direction = null)
        {
            bool flag = false;
            SubTransaction subTransaction = null;
            try
            {
                // This exception, like any other failure in the try block, is replaced by the
                // catch below with a general exception carrying a fixed message, so callers see
                // neither the original type nor its message.
                if (ducts.Count < 4)
                {
                    throw new ArgumentNullException("风管数量不过关", "必须是4根风管");
                }
                Document doc = ducts[0].Document;
                IList<Duct> ductLists = new List<Duct>();
                // SortPipingByLength fixes which ducts become pipe1 to pipe4, and any ducts past
                // the fourth are ignored. The code below pairs pipe1 with pipe2 as one run and
                // pipe3 with pipe4 as the other.
                ductLists = SortPipingByLength(ducts);
                PipeExtend<Duct> pipe1 = new PipeExtend<Duct>(ductLists[0]);
                PipeExtend<Duct> pipe2 = new PipeExtend<Duct>(ductLists[1]);
                PipeExtend<Duct> pipe3 = new PipeExtend<Duct>(ductLists[2]);
                PipeExtend<Duct> pipe4 = new PipeExtend<Duct>(ductLists[3]);
                PipeExtend<Duct> left = null;               //取到相交的一对中的某根
                PipeExtend<Duct> right = null;              //取到相交的一对中的某根
                // Everything from here on, including duct splits, happens in one sub-transaction,
                // which the finally block rolls back unless it was committed.
                subTransaction = new SubTransaction(doc);
                subTransaction.Start();
                // crossPt is where pipe1 meets pipe3's duct. If there is no such point nothing is
                // created, yet the sub-transaction is still committed and false is returned.
                XYZ crossPt = pipe1.IntersectionPoint(pipe3.Piping);       //计算交头某一段风管的始末端点交点
                if (crossPt != null)
                {
                    // The same duct in both slots means one duct runs through the crossing: it is
                    // split at crossPt and the second returned piece becomes the partner. A
                    // distinct collinear duct is used as it is; otherwise left stays null and no
                    // fitting is made.
                    if (pipe1.Piping.UniqueId == pipe2.Piping.UniqueId)      //第一根风管分割过
                    {
                        IList<Duct> pipeList = new List<Duct>();
                        pipeList = pipe1.Separate(crossPt);
                        left = new PipeExtend<Duct>(pipeList[1]);
                    }
                    else if (pipe1.IsPipingOnLine(pipe2.Piping))
                    {
                        left = new PipeExtend<Duct>(pipe2.Piping);
                    }

                    // Same pairing rule for the second run: split pipe3 at crossPt when it fills
                    // both slots, or take a collinear pipe4.
                    if (pipe3.Piping.UniqueId == pipe4.Piping.UniqueId)                     //第二根风管分割过
                    {
                        IList<Duct> pipeList = new List<Duct>();
                        pipeList = pipe3.Separate(crossPt);
                        right = new PipeExtend<Duct>(pipeList[1]);
                    }
                    else if (pipe3.IsPipingOnLine(pipe4.Piping))
                    {
                        right = new PipeExtend<Duct>(pipe4.Piping);
                    }

                    if (left != null && right != null)
                    {
                        // Each of the four ducts supplies its connector at crossPt. All four must
                        // exist and be unconnected, or no fitting is created and flag stays false.
                        Connector connector1 = pipe1.GetAppropriateConnector(crossPt);
                        Connector connector2 = left.GetAppropriateConnector(crossPt);
                        Connector connector3 = pipe3.GetAppropriateConnector(crossPt);
                        Connector connector4 = right.GetAppropriateConnector(crossPt);

                        if (connector1 != null && !connector1.IsConnected && connector2 != null && !connector2.IsConnected
                            && connector3 != null && !connector3.IsConnected && connector4 != null && !connector4.IsConnected)
                        {
                            // With a direction, KnowAdjecentAndOppsing reorders the four
                            // connectors before creation, and ResizeFitting is not called. Without
                            // one, pipe1 and left are passed as the first pair and pipe3 and right
                            // as the second, and the new fitting is then resized.
                            if (direction != null)
                            {
                                List<Connector> connectors = new List<Connector> { connector1, connector2, connector3, connector4 };
                                List<Connector> newConnectors = KnowAdjecentAndOppsing(connectors, direction);
                                doc.Create.NewCrossFitting(newConnectors[0], newConnectors[1], newConnectors[2], newConnectors[3]);
                                flag = true;
                            }
                            else
                            {
                                FamilyInstance fComponent = doc.Create.NewCrossFitting(connector1, connector2, connector3, connector4);
                                ResizeFitting(fComponent);  //调整机械接头族的尺寸大小
                                flag = true;
                            }
                        }
                    }
                }
                // Regenerate and Commit run even when flag is false, so a split made above stays
                // in the document.
                doc.Regenerate();
                subTransaction.Commit();
                return flag;
            }
            catch (Exception)
            {
                flag = false;
                throw new Exception("出现错误了");
            }
            finally
            {
                // Runs on every exit. A sub-transaction left uncommitted by an exception is rolled
                // back, so its partial splits or fittings do not remain.
                if(subTransaction != null)
                {
                    if (TransactionStatus.Committed != subTransaction.GetStatus())
                    {
                        subTransaction.RollBack();
                    }
                }
            }
        }
    }
}
