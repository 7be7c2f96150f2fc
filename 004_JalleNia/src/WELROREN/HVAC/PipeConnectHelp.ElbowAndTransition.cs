/*
 * Splits and joins sloped Revit pipes and places fittings between them. GetSlopConnStyle sorts a
 * pair of pipes by how the lines through their end points meet, and returns a Resource message for
 * the result. The tee and four-way methods find where two pipes cross. They re-slope one pipe
 * through that point with RevitToolsHelp.ChangePipeSlop, split the other (or both) with
 * PipeExtend.Separate, and return the pieces. The elbow and transition overloads pick connectors
 * near the meeting point and call Document.Create.NewElbowFitting or NewTransitionFitting, so a
 * caller must hold an open transaction. Overloads that take a ref string report refusals through
 * it and return null; the other overloads throw instead.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Policy;

using Autodesk.Revit;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using JalleNia.CloudFamily.Utils;

namespace WELROREN.HVAC
{
    public partial class PipeConnectHelp
    {
        /// <summary>
        /// 获取多个斜风管的三通风管
        /// </summary>
        /// <param name="pipes">斜风管数据</param>
        /// <returns></returns>

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<Pipe> GetSlopTeePipe(IList<Pipe> pipes)
        {
            // Holds the result in a fixed order: first the re-sloped pipe, then the two pieces of
            // the pipe that was split. Only pipes[0] and pipes[1] are read, so a list with fewer
            // than two entries throws on indexing.
            IList<Pipe> rdspipe = new List<Pipe>();

            Pipe pipeA = pipes[0];
            Pipe pipeB = pipes[1];

            Document doc = pipeA.Document;

            
            IList<XYZ> apoints1 = RevitToolsHelp.GetElementEndPoint(pipeA); //给定的管长上的两个点
            LineExtend lineExtA = new LineExtend(apoints1[0], apoints1[1]);
            IList<XYZ> apoints2 = RevitToolsHelp.GetElementEndPoint(pipeB); //给定的管长上的两个点
            LineExtend lineExtB = new LineExtend(apoints2[0], apoints2[1]);

            // The crossing is taken between A's extended line and a bounded line over B's end
            // points. The result is then tested against each pipe's own line to decide which pipe
            // the branch lands on.
            Autodesk.Revit.DB.Line bound1 = Autodesk.Revit.DB.Line.CreateBound(apoints2[0], apoints2[1]);

            XYZ temp = lineExtA.IntersectionPoint(bound1, true);
            Boolean bA = lineExtA.IsPointOnLine(temp);
            Boolean bB = lineExtB.IsPointOnLine(temp);
            XYZ pnt = null;
            PipeExtend<Pipe> pipeEx = null;
            IList<Pipe> bibPipe = new List<Pipe>();
            // A point on neither pipe gives null rather than an empty list, so callers must check
            // for null.
            if (!bA && !bB)
            {
                return null;
            }
            // When the point lies on A, A is the through pipe. The point is moved onto A, B is
            // re-sloped from the end chosen by OrderPipePoint to that point, and A is cut there.
            // The result is [pipeB, A piece 0, A piece 1].
            if (bA)
            {
                pnt = OnPipeIntersectionPoint(pipeA, temp);
                IList<XYZ> tempLPoint = JalleNia.CloudFamily.Utils.RevitToolsHelp.OrderPipePoint(pipeB, temp);

                // pipeB is passed by ref, so the entry added next is whatever the helper leaves in
                // the variable.
                JalleNia.CloudFamily.Utils.RevitToolsHelp.ChangePipeSlop(ref pipeB, tempLPoint[0], pnt);
                rdspipe.Add(pipeB);
                pipeEx = new PipeExtend<Pipe>(pipeA);

                // Indexes 0 and 1 are read, so Separate must return at least two pieces.
                bibPipe = pipeEx.Separate(pnt);
                rdspipe.Add(bibPipe[0]);
                rdspipe.Add(bibPipe[1]);
            }
            
            // This is an else. When the point lies on both lines only the branch above runs, and
            // the list holds three entries.
            else if (bB)
            {
                // Mirror of the branch above with the roles swapped; the result is [pipeA, B piece
                // 0, B piece 1].
                pnt = OnPipeIntersectionPoint(pipeB, temp);
                IList<XYZ> tempLPoint = RevitToolsHelp.OrderPipePoint(pipeA, temp);
                RevitToolsHelp.ChangePipeSlop(ref pipeA, tempLPoint[0], pnt);
                rdspipe.Add(pipeA);
                pipeEx = new PipeExtend<Pipe>(pipeB);
                bibPipe = pipeEx.Separate(pnt);
                rdspipe.Add(bibPipe[0]);
                rdspipe.Add(bibPipe[1]);
            }

            return rdspipe;

        }

        /// <summary>
        /// 获取在风管上连接点
        /// </summary>
        /// <param name="pipe"></param>
        /// <param name="interPipe"></param>
        /// <returns></returns>

        [MethodImpl(MethodImplOptions.NoInlining)]
        public XYZ OnPipeIntersectionPoint(Pipe pipe, XYZ interPipe)
        {
            XYZ pnt = null;
            // The line is built from the two ends of the pipe's curve (indexes 0 and 1).
            // GetVertial applied to interPipe gives the point that callers use as the cut point on
            // this pipe.
            LineExtend lineEx = new LineExtend(RevitToolsHelp.GetElementCurve(pipe, 0), RevitToolsHelp.GetElementCurve(pipe, 1));
            pnt = lineEx.GetVertial(interPipe);

            return pnt;


        }

        /// <summary>
        /// 获取最大直径
        /// </summary>
        /// <param name="listPipe"></param>
        /// <returns></returns>
        /// 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetMaxDiameter(IList<Pipe> listPipe)
        {
            // An empty list skips the loop, so the method returns 0. Values are the diameter
            // parameter as AsDouble returns it, in Revit internal units.
            double diamterMaxA = 0;
            int count = 0;
            double tempD = 0;
            Parameter tempP = null;

            foreach (Pipe tempPipe in listPipe)
            {
                // The first pipe seeds the maximum, and the comparison below then runs on it again
                // without effect. Example: diameters 0.5, 0.8, 0.3 give 0.5, then 0.8, and 0.8 is
                // returned.
                if (count == 0)
                {

                    diamterMaxA = tempPipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).AsDouble();
                    count++;
                }

                tempP = tempPipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
                tempD = tempP.AsDouble();
                diamterMaxA = tempD > diamterMaxA ? tempD : diamterMaxA;

            }

            return diamterMaxA;


        }

        /// <summary>
        /// 获取斜管 形成四通 A主风管，B 中间被隔开的端点在平斜平时A的端点。不能保证平的同时是主管道
        /// </summary>
        /// <param name="pipes"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        /// 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<Autodesk.Revit.DB.Plumbing.Pipe> GetSlopFourPipe(IList<Autodesk.Revit.DB.Plumbing.Pipe> pipes,int index)
        {
            IList<Autodesk.Revit.DB.Plumbing.Pipe> rdspipe = new List<Autodesk.Revit.DB.Plumbing.Pipe>();
            // index picks which of the first two pipes is the main pipe A; any value other than 0
            // or 1 returns null.
            if (index != 0 && index!=1)
            {
                return null;
            }
            int baindex = 0;
            // The other pipe is B: index 0 gives baindex 1, and index 1 gives baindex 0.
            if (index == 0) { baindex = 1; }
            Autodesk.Revit.DB.Plumbing.Pipe pipeA = pipes[index];
           
            Autodesk.Revit.DB.Plumbing.Pipe pipeB = pipes[baindex];

            Autodesk.Revit.DB.Document doc = pipeA.Document;
            bool noFlag = true;
            XYZ temp = null;
            IList<XYZ> apoints1 = RevitToolsHelp.GetElementEndPoint(pipeA); //给定的管长上的两个点
            LineExtend lineExtA = new LineExtend(apoints1[0], apoints1[1]);

            IList<XYZ> apoints2 = RevitToolsHelp.GetElementEndPoint(pipeB); //给定的管长上的两个点
            Autodesk.Revit.DB.Line bound1 =  Autodesk.Revit.DB.Line.CreateBound(apoints2[0], apoints2[1]);
            // This overload takes no flag. Null means the lines do not meet, and the method
            // returns null with nothing changed.
            temp = lineExtA.IntersectionPoint(bound1);
            if (temp == null)
            {
                return null;
            }
            
            // The cut point is moved onto A. GetSlopPoint then yields two points on B for that
            // point, and B is re-sloped between them so that both pipes can be cut at the same
            // place.
            XYZ pnt =OnPipeIntersectionPoint(pipeA, temp);
            IList<XYZ> tempLPoint = RevitToolsHelp.GetSlopPoint(pipeB, pnt);

            RevitToolsHelp.ChangePipeSlop(ref pipeB, tempLPoint[0], tempLPoint[1]);
            
            PipeExtend<Pipe >pipeEx = null;
            IList<Pipe>  bibPipe = new List<Pipe >();
            //pipeA分开
            pipeEx = new PipeExtend<Pipe>(pipeA);
            // A is split first, so the result is [A piece 0, A piece 1, B piece 0, B piece 1].
            bibPipe = pipeEx.Separate(pnt);

            rdspipe.Add(bibPipe[0]);
            rdspipe.Add(bibPipe[1]);
            //pipeB分开

            pipeEx = new PipeExtend<Pipe>(pipeB);
            // pipeB here is the variable as ChangePipeSlop left it through ref, not necessarily
            // the element that was passed in.
            bibPipe = pipeEx.Separate(pnt);
            rdspipe.Add(bibPipe[0]);
            rdspipe.Add(bibPipe[1]);
            return rdspipe;

        }

        /// <summary>
        /// 获取两根风管的连接类型 斜风管连接类型
        /// </summary>
        /// <param name="pipes"></param>
        /// <param name="pnt"></param>
        /// <returns></returns>
        /// 


        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetSlopConnStyle(IList<Pipe> pipes, ref XYZ pnt)
        {
            // When no test below matches, this initial value is returned unchanged.
            string conStrMsg = "";
            Autodesk.Revit.DB.Plumbing.Pipe pipeA = pipes[0];

            Autodesk.Revit.DB.Plumbing.Pipe pipeB = pipes[1];

            Autodesk.Revit.DB.Document doc = pipeA.Document;


            IList<XYZ> apoints1 = RevitToolsHelp.GetElementEndPoint(pipeA); //给定的管长上的两个点
            // A pipe whose end points lie within 0.001 internal units of each other has no
            // direction, so it is rejected before any line is built.
            if (apoints1[0].IsAlmostEqualTo(apoints1[1], 0.001))
            {
                conStrMsg = Resource.ChPipeLineIsPoint;
                return conStrMsg;
            }
            LineExtend lineExtA = new LineExtend(apoints1[0], apoints1[1]);
            Autodesk.Revit.DB.Line bound1 = Autodesk.Revit.DB.Line.CreateBound(apoints1[0], apoints1[1]);

            IList<XYZ> apoints2 = RevitToolsHelp.GetElementEndPoint(pipeB); //给定的管长上的两个点
            if (apoints2[0].IsAlmostEqualTo(apoints2[1], 0.001))
            {
                conStrMsg = Resource.ChPipeLineIsPoint;
                return conStrMsg;
            }
            LineExtend lineExtB = new LineExtend(apoints2[0], apoints2[1]);
            Autodesk.Revit.DB.Line bound2 = Autodesk.Revit.DB.Line.CreateBound(apoints2[0], apoints2[1]);

            // Tests run in a fixed order: collinear, parallel, bounded crossing, then crossings on
            // extended lines. A pair that would pass both of the first two tests gets
            // ChJioaCuanXian.
            bool isOnline = lineExtA.IsLineOnLine(bound2);
            if (isOnline)
            {
                return Resource.ChJioaCuanXian;


            }

            bool isbin = lineExtA.IsParallel(bound2, 0.0001);
            if (isbin)
            {

                return Resource.ChPipeLineParallel;
            }

            // pnt is a ref argument, so the caller receives the last point computed here, even on
            // paths that return a message.
            pnt = lineExtA.IntersectionPoint(bound2);

            if (pnt != null)
            {


                // A crossing near an end of both pipes gives ChTransFit, and near an end of one
                // pipe gives ChElbow. A crossing inside both pipes is retested below.
                if (lineExtA.IsNearEndPoint(pnt) && lineExtB.IsNearEndPoint(pnt)) return Resource.ChTransFit;
                else if (lineExtA.IsNearEndPoint(pnt) || lineExtB.IsNearEndPoint(pnt)) return Resource.ChElbow;
                else
                {
                    // The retest uses lines through the connector origins instead of the end
                    // points. No crossing there gives ChLineIsCrossBottom; a crossing gives
                    // ChPipesConnByTee.
                    PipeExtend<Pipe> tempA = new PipeExtend<Pipe>(pipeA);
                    LineExtend ln1 = new LineExtend(tempA.StartConnector.Origin, tempA.EndConnector.Origin);
                    PipeExtend<Pipe> tempB = new PipeExtend<Pipe>(pipeB);
                    LineExtend ln2 = new LineExtend(tempB.StartConnector.Origin, tempB.EndConnector.Origin);

                    XYZ aa = ln1.IntersectionPoint(ln2.Line);
                    if (aa == null)
                    {
                        return Resource.ChLineIsCrossBottom;

                    }
                    else
                        return Resource.ChPipesConnByTee;

                }
            };

            // Reached only when the bounded crossing is null; this overload passes the flag first.
            // A point near an end of A gives ChTransFit, and any other non-null point falls
            // through to ChElbow below.
            pnt = lineExtA.IntersectionPoint(true, bound2);
            if (pnt != null)
            {
                if (lineExtA.IsNearEndPoint(pnt)) return Resource.ChTransFit;
            }
            else
            {

                // Tried only when the A-side lookup found nothing; it swaps roles, using B's
                // extended line against A's bounded line.
                pnt = lineExtB.IntersectionPoint(true, bound1);
                if (pnt != null)
                {
                    if (lineExtB.IsNearEndPoint(pnt)) return Resource.ChTransFit;

                }
            }

            // Any point still set here came from one of the extended lookups but was not near the
            // tested pipe's end, and it is classed as ChElbow.
            if (pnt != null)
            {
                return Resource.ChElbow;

            }

            // Last fallback with the flag second: any point gives ChTransFit. Otherwise pnt is
            // null and the initial message is returned.
            pnt = lineExtA.IntersectionPoint(bound2, true);
            if (pnt != null)
            {
                return Resource.ChTransFit;

            }




            return conStrMsg;
        }

        /// <summary>
        /// 创建一个斜管弯头家族
        /// </summary>
        /// <param name="pipes"></param>
        /// <param name="xyzs"></param>
        /// <returns></returns>
        ///
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FamilyInstance NewElbowFitting(IList<Pipe> pipes, IList<XYZ> xyzs)
        {
            FamilyInstance result = null;
            try
            {
                // With fewer than two pipes or points this throws ArgumentNullException, with
                // ChCreateBendErr as the parameter name and ArgIsNull as the message.
                if (pipes.Count < 2 || xyzs.Count < 2)
                {
                    throw new ArgumentNullException(Resource.ChCreateBendErr, Resource.ArgIsNull);
                }
                Document doc = pipes[0].Document;
                // Pipes and points pair by index: xyzs[0] goes with pipes[0] and xyzs[1] with
                // pipes[1].
                PipeExtend<Pipe> pipeA = new PipeExtend<Pipe>(pipes[0], xyzs[0]);
                PipeExtend<Pipe> pipeB = new PipeExtend<Pipe>(pipes[1], xyzs[1]);
                // A null crossing, within tolerance 0.001, leaves result null, and null is
                // returned without any error.
                XYZ pnt = pipeA.IntersectionPoint(pipeB.Piping, 0.001);
                if (pnt != null)
                {
                    Connector connA = null;
                    Connector connB = null;
                    // connA and connB are filled by ref, and either one may stay null.
                    GetAppropriateConnectors(pipeA, pipeB, pnt, ref connA, ref connB);
                    // A missing connector and an already connected one both end in the same
                    // ChConnIsConnected exception.
                    if ((connA != null && connB != null) &&
                        (!connA.IsConnected && !connB.IsConnected))
                    {
                        result = doc.Create.NewElbowFitting(connA, connB);
                    }
                    else
                    {
                        throw new Exception(Resource.ChConnIsConnected);
                    }


                }
                return result;
            }
            catch (Exception ex)
            {
                result = null;
                throw ex;
            }


        }
        /// <summary>
        /// 创建一个弯头家族
        /// </summary>
        /// <param name="pipes"></param>
        /// <param name="xyzs"></param>
        /// <returns></returns>
        /// 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FamilyInstance NewElbowFitting(IList<Pipe> pipes, IList<XYZ> xyzs, ref string connMSG)
        {
            FamilyInstance result = null;
            try
            {
                // Checks in this overload report through connMSG and return null; only exceptions
                // raised inside the try are rethrown.
                if (pipes.Count < 2 || xyzs.Count < 2)
                {

                    connMSG = Resource.ChCreateBendErr;
                    return result;
                }
                Document doc = pipes[0].Document;
                PipeExtend<Pipe> pipeA = new PipeExtend<Pipe>(pipes[0], xyzs[0]);
                PipeExtend<Pipe> pipeB = new PipeExtend<Pipe>(pipes[1], xyzs[1]);
                // Tolerance 0.03 is looser than the 0.001 used in the other elbow overloads, so
                // pipes that only nearly meet are still joined.
                XYZ pnt = pipeA.IntersectionPoint(pipeB.Piping, 0.03);
                if (pnt == null)
                {
                    connMSG = Resource.ChToSmCross;
                    return result;

                }

                // Each pipe's connector is chosen relative to the same crossing point.
                Connector connA = pipeA.GetAppropriateConnector(pnt); ;
                Connector connB = pipeB.GetAppropriateConnector(pnt); ;
                if (connA == null || connB == null)
                {
                    connMSG = Resource.ChGetConnector;
                    return result;
                }

                // The angle between the two connectors' BasisZ directions is measured about their
                // normalized cross product and converted to degrees. Example: (1,0,0) against
                // (0,1,0) gives 90.
                XYZ basisZA = connA.CoordinateSystem.BasisZ;
                XYZ basisZB = connB.CoordinateSystem.BasisZ;

                double jiaoDu = JalleNia.CloudFamily.Utils.RevitToolsHelp.GetTwoVectorAngle(basisZA, basisZB, basisZA.CrossProduct(basisZB).Normalize()) * 180 / Math.PI;

                // Below 90 is refused with ChSmThanNine, between 175 and 180 (exclusive) with
                // ChBigThanNine, and exactly 180 with ChBigToDur. So 135 and 175 go on, while 178
                // stops.
                if (jiaoDu < 90)
                {

                    connMSG = Resource.ChSmThanNine;
                    return result;
                }
                if (jiaoDu > 175 && jiaoDu < 180)
                {

                    connMSG = Resource.ChBigThanNine;
                    return result;
                }
                if (jiaoDu == 180)
                {
                    connMSG = Resource.ChBigToDur;

                    return result;

                }
                // Connection state is checked only after the angle checks, so an occupied
                // connector at a refused angle reports the angle message.
                if (connA.IsConnected || connB.IsConnected)
                {
                    connMSG = Resource.ChConnIsConnected;
                    return result;
                }




                result = doc.Create.NewElbowFitting(connA, connB);

                return result;
            }
            catch (Exception ex)
            {
                result = null;
                throw ex;
            }


        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FamilyInstance NewElbowFitting(IList<Pipe> pipes, IList<XYZ> xyzs, string elbowName, ref string connMSG)
        {
            FamilyInstance result = null;
            try
            {
                if (pipes.Count < 2 || xyzs.Count < 2)
                {
                    connMSG = Resource.ChCreateBendErr;
                    return result;
                }
                Document doc = pipes[0].Document;
                PipeExtend<Pipe> pipeA = new PipeExtend<Pipe>(pipes[0], xyzs[0]);
                PipeExtend<Pipe> pipeB = new PipeExtend<Pipe>(pipes[1], xyzs[1]);
                // The crossing tolerance is 0.001 here, as in the throwing overload.
                XYZ pnt = pipeA.IntersectionPoint(pipeB.Piping, 0.001);
                if (pnt == null)
                {
                    connMSG = Resource.ChToSmCross;
                    return result;

                }

                Connector connA = pipeA.GetAppropriateConnector(pnt);
                Connector connB = pipeB.GetAppropriateConnector(pnt);
                if (connA == null || connB == null)
                {
                    connMSG = Resource.ChGetConnector;
                    return result;
                }
                XYZ basisZA = connA.CoordinateSystem.BasisZ;
                XYZ basisZB = connB.CoordinateSystem.BasisZ;

                double jiaoDu = JalleNia.CloudFamily.Utils.RevitToolsHelp.GetTwoVectorAngle(basisZA, basisZB, basisZA.CrossProduct(basisZB).Normalize()) * 180 / Math.PI;
                // An angle just under 90 within 0.0001 is let through, so 89.99995 continues while
                // 89.9 returns ChSmThanNine.
                if (jiaoDu < 90)
                {
                    if (Math.Abs(jiaoDu - 90) > 0.0001) 
                    {
                        connMSG = Resource.ChSmThanNine;
                        return result;

                    }
                    
                }
                else
                {
                    if (jiaoDu > 175 && jiaoDu < 180)
                    {

                        connMSG = Resource.ChBigThanNine;
                        return result;
                    }
                    if (jiaoDu == 180)
                    {
                        connMSG = Resource.ChBigToDur;

                        return result;

                    }
                }
                
                if (connA.IsConnected || connB.IsConnected)
                {
                    connMSG = Resource.ChConnIsConnected;
                    return result;
                }


                //实现弯头连接
                ConnectPipeManage cpm = new ConnectPipeManage();
                // With no elbow name, NewSomeConnect joins the pipes and null is returned whatever
                // it did; connMSG is not set on this path.
                if (string.IsNullOrEmpty(elbowName))
                {
                    NewSomeConnect(pipes);
                    return null;
                }


                // The check reads connMSG after the lookup. A message the caller passed in, and
                // that the lookup leaves in place, also ends the method here.
                FamilySymbol fs = cpm.GetFamilySymbolByName(elbowName, doc, ref connMSG);
                if (!string.IsNullOrEmpty(connMSG))
                {
                    return result;
                }

                if (fs != null)
                {
                    // The fitting is created with its default type and then switched to the named
                    // symbol. When fs is null no fitting is made, and null is returned.
                    result = doc.Create.NewElbowFitting(connA, connB);
                    result.Symbol = fs;
                }


                return result;
            }
            catch (Exception ex)
            {
                // Any exception is replaced by a new one carrying ChGetconnectorErr, and the
                // original is not attached.
                ex.ToString();
                result = null;
                throw new Exception(Resource.ChGetconnectorErr);
            }


        }






        /// <summary>
        /// 创建一个大小头
        /// </summary>
        /// <param name="pipes"></param>
        /// <returns></returns>
        /// 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool NewTransitionFitting(IList<Pipe> pipes, int beReginerate = 1)
        {
            Boolean result = false;
            try
            {
                // Fewer than two pipes throws ArgumentNullException; only the first two pipes are
                // used.
                if (pipes.Count < 2)
                {
                    throw new ArgumentNullException(Resource.ChCreareBigToSmColErr, Resource.ArgIsNull);
                }
                Document doc = pipes[0].Document;
                PipeExtend<Pipe> pipeA = new PipeExtend<Pipe>(pipes[0]);
                PipeExtend<Pipe> pipeB = new PipeExtend<Pipe>(pipes[1]);
                IList<Connector> connecotr = new List<Connector>();
                // Connectors are taken by matching pipe A against pipes[1]; the first two entries
                // of the returned list are joined.
                connecotr = pipeA.GetAppropriateConnector(pipes[1]);
                // Fewer than two connectors, a null one or one already connected leaves result
                // false without an exception.
                if (connecotr.Count > 1)
                {
                    if ((connecotr[0] != null && connecotr[1] != null) &&
                        (!connecotr[0].IsConnected && !connecotr[1].IsConnected))
                    {
                        doc.Create.NewTransitionFitting(connecotr[0], connecotr[1]);
                        result = true;
                    }

                }

                // Regeneration runs when beReginerate is 1 (the default), even if no fitting was
                // made. Any other value skips it, so a caller can regenerate once after several
                // calls.
                if (beReginerate == 1)
                {
                    doc.Regenerate();
                }


                return result;
            }
            catch (Exception ex)
            {
                result = false;
                throw ex;
            }


        }

        /// <summary>
        /// 创建一个大小头用来变换管径 2021.11.5增加
        /// </summary>
        /// <param name="pipes"></param>
        /// <param name="resultFlag"></param>
        /// <returns></returns>
        /// 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FamilyInstance NewTransitionFitting(IList<Pipe> pipes, bool resultFlag)
        {
            FamilyInstance result = null;
            try
            {
                if (pipes.Count < 2)
                {
                    throw new ArgumentNullException(Resource.ChCreareBigToSmColErr, Resource.ArgIsNull);
                }
                Document doc = pipes[0].Document;
                PipeExtend<Pipe> pipeA = new PipeExtend<Pipe>(pipes[0]);
                PipeExtend<Pipe> pipeB = new PipeExtend<Pipe>(pipes[1]);
                IList<Connector> connecotr = new List<Connector>();
                connecotr = pipeA.GetAppropriateConnector(pipes[1]);
                if (connecotr.Count > 1)
                {
                    if ((connecotr[0] != null && connecotr[1] != null) &&
                        (!connecotr[0].IsConnected && !connecotr[1].IsConnected))
                    {
                        // Equal connector radii need no transition, so null is returned without an
                        // exception. Example: 0.25 against 0.25 returns null.
                        if (connecotr[0].Radius == connecotr[1].Radius)
                        {
                            return null;
                        }

                        result = doc.Create.NewTransitionFitting(connecotr[0], connecotr[1]);

                    }
                    else
                    {
                        // A null or already connected connector throws ChConnIsConnected.
                        throw new Exception(Resource.ChConnIsConnected);
                    }

                }
                else
                {
                    // Fewer than two connectors throws ChGetconnectorErr.
                    throw new Exception(Resource.ChGetconnectorErr);
                }


                return result;
            }
            catch (Exception ex)
            {
                result = null;
                throw ex;
            }


        }

        /// <summary>
        /// 创建一个大小头用来变换管径 2022.7.29增加
        /// </summary>
        /// <param name="pipes"></param>
        /// <param name="connMSG"></param>
        /// <returns></returns>
        /// 
        [MethodImpl( MethodImplOptions.NoInlining)]
        public FamilyInstance NewTransitionFitting(IList<Pipe> pipes, ref string connMSG)
        {
            FamilyInstance result = null;
            try
            {
                // Exactly two pipes are required; any other count sets ChTwoPipesSelectErr.
                if (pipes.Count != 2)
                {

                    connMSG = Resource.ChTwoPipesSelectErr;
                    return result;
                }
                Document doc = pipes[0].Document;
                PipeExtend<Pipe> pipeA = new PipeExtend<Pipe>(pipes[0]);
                PipeExtend<Pipe> pipeB = new PipeExtend<Pipe>(pipes[1]);
                // Equal pipe diameters are refused up front with ChPipeDiamterMatch.
                if (pipeA.GetDiameter() == pipeB.GetDiameter())
                {
                    connMSG = Resource.ChPipeDiamterMatch;
                    return result;

                }
                // The pipes must be parallel and on one line, otherwise the method returns
                // ChTransIllterm.
                if (!pipeA.IsParallel(pipeB.Piping) || !pipeA.IsPipingOnLine(pipeB.Piping))
                {
                    connMSG = Resource.ChTransIllterm;
                    return result;
                }



                IList<Connector> connecotr = new List<Connector>();
                connecotr = pipeA.GetAppropriateConnector(pipes[1]);
                if (connecotr.Count > 1)
                {
                    if ((connecotr[0] != null && connecotr[1] != null) &&
                        (!connecotr[0].IsConnected && !connecotr[1].IsConnected))
                    {
                        // Equal connector radii return null with connMSG left as it was, unlike
                        // the diameter check above.
                        if (connecotr[0].Radius == connecotr[1].Radius)
                        {
                            return null;
                        }

                        result = doc.Create.NewTransitionFitting(connecotr[0], connecotr[1]);

                    }
                    else
                    {

                        // A null or connected connector is reported as ChConnIsConnected rather
                        // than thrown.
                        connMSG = Resource.ChConnIsConnected;
                        return result;
                    }

                }
                else
                {

                    // With fewer than two connectors the method returns ChGetconnectorErr and
                    // null.
                    connMSG = Resource.ChGetconnectorErr;
                    return result;
                }


                return result;
            }
            catch (Exception ex)
            {

                result = null;
                throw ex;
            }


        }

       







    }



}
