/*
 * Realigns ducts and pipes in a Revit document by moving their curves, cutting and bridging them,
 * and rebuilding their fittings. The two duct offset routines follow the same path. They project
 * picked points onto a duct, split it there and move one piece. New ducts bridge the gap, are
 * turned to match the run, and are joined with elbows, all inside one SubTransaction that is
 * committed or rolled back as a unit. Branch alignment starts at a picked duct and walks the
 * network with SearchBranch and ElementNode. It collects the fittings to rebuild, deletes each
 * one, moves or re-levels the ducts that were attached, and then reconnects them with an elbow,
 * transition, takeoff, tee or cross chosen by the deleted fitting's PartType. The pipe routines
 * either change offsets or translate curves in plan. The class keeps no state of its own, and
 * because SubTransaction and element edits need an open Transaction, every editing method must run
 * inside one started by the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using WELROREN.HVAC;
using WELROREN.Revit;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Utils.ConnectHelp;
using JalleNia.CloudFamily.Utils.FamilyHelp;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using DuctFilter = JalleNia.CloudFamily.Utils.FilterElement.DuctOnlySelectionFilterHelp;

namespace WELROREN.Utils.ConnectHelp
{
    /// <summary>
    /// Holds no fields; each call builds its own PipeExtend, LineExtend and connect helpers around
    /// the elements it is given, so calls do not depend on one another.
    /// </summary>
    public class AlignmentMep
    {
        /// <summary>
        /// 弹窗提示是否选择对齐
        /// </summary>
        /// <returns></returns>
        private DialogResult PopTheCross(string strCrossType)
        {
            // Shows a Yes/No/Cancel box whose text is the caller's message followed by what each
            // button means, and hands the pressed button back unchanged.
            DialogResult dr = MessageBox.Show(strCrossType + "，是：继续对齐\r\n否：重新选择对齐管道\r\n取消：结束对齐", "选择对齐", MessageBoxButtons.YesNoCancel,MessageBoxIcon.Question);
            return dr;
        }

        /// <summary>
        /// 计算风管移动量
        /// </summary>
        /// <param name="uiDoc">uidoucument</param>
        /// <param name="mep">风管</param>
        /// <param name="ptJigStart">对齐点</param>
        /// <param name="vecTrans">计算结果，移动方向</param>
        /// <param name="dTransDis">计算结果，移动里</param>
        /// <returns></returns>
        public static bool GetMepMoveDirAndDis(UIDocument uiDoc, MEPCurve mep, XYZ ptJigStart, ref XYZ vecTrans, ref double dTransDis)
        {
            return true;
        }

        /// <summary>
        /// Returns the average of the location curve's two end points, which for a straight duct is
        /// its centre; the two-point offset uses it to tell which split piece lies between the cut
        /// points.
        /// </summary>
        private XYZ getDuctCenterPoint(Duct a)
        {
            // Assumes the duct's Location is a LocationCurve; any other location makes the cast
            // null and the call throws.
            XYZ p1 = (a.Location as LocationCurve).Curve.GetEndPoint(0);
            XYZ p2 = (a.Location as LocationCurve).Curve.GetEndPoint(1);

            return new XYZ((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2, (p1.Z + p2.Z) / 2);
        }

        /// <summary>
        /// Offsets the part of a duct that lies on the xyzDirection side of xyz1. The duct is split
        /// at the projection of xyz1 and that piece is moved by distance. A new sloped or square
        /// bridge duct joins it back to the fixed piece with two elbows. Returns true only if the
        /// whole sequence finishes; on any exception the subtransaction is rolled back and false is
        /// returned.
        /// </summary>
        public bool NewPipePIANYI(Duct pipe, XYZ xyz1,  double distance, double angle,string model,XYZ xyzDirection)
        {
            ElementId id = pipe.Id;
            bool isSucess = false;
            Document doc = pipe.Document;

            // Turns the pick direction into its horizontal normal by mapping (x, y) to (-y, x) and
            // dropping Z; for example a direction of (1, 0, 0) gives (0, 1, 0), the side the "平行"
            // mode moves toward.
            XYZ vectorZheng = (xyzDirection - xyz1).Normalize();

            vectorZheng = new XYZ(-vectorZheng.Y, vectorZheng.X, 0);
            vectorZheng = vectorZheng.Normalize();

            // Enforces a minimum offset of three duct sizes, using the height for "垂直" and the
            // width for the other mode, and keeps the sign; with a height of 0.5 a distance of 1.0
            // becomes 1.5 and -0.2 becomes -1.5, while zero becomes +1.5.
            if (model == "垂直")
            {
                if (Math.Abs(distance) < 3 * RevitToolsHelp.getDiameterOrHeight(pipe))
                {
                    if (distance < 0)
                        distance = -3 * RevitToolsHelp.getDiameterOrHeight(pipe);
                    else
                        distance = 3 * RevitToolsHelp.getDiameterOrHeight(pipe);
                }
            }
            else
            {
                if (Math.Abs(distance) < 3 * RevitToolsHelp.getDiameterOrWitdh(pipe))
                {
                    if (distance < 0)
                        distance = -3 * RevitToolsHelp.getDiameterOrWitdh(pipe);
                    else
                        distance = 3 * RevitToolsHelp.getDiameterOrWitdh(pipe);
                }
            }

            // All edits below sit in one SubTransaction, so a failure or a retry can undo the
            // split, move and new ducts without touching the caller's outer transaction.
            SubTransaction sub = new SubTransaction(doc);
            try
            {
                sub.Start();

                PipeExtend<Duct> pipeExtend = new PipeExtend<Duct>(pipe);

                XYZ dir = pipeExtend.StartConnector.Connector.CoordinateSystem.BasisX.Normalize();
                XYZ point = pipeExtend.StartConnector.Connector.Origin + dir * 10;

                if (!RevitToolsHelp.judgePointIsAnotherLine(pipeExtend.GetLocationCurve() as Line, point))
                {
                    dir = -1 * dir.Normalize();
                }

                // zhengPoint1 is the cut point on the duct's centreline; zhengPoint2, the
                // projection of the direction point, only serves to tell which piece gets moved
                // and which way an angled bridge leans.
                XYZ zhengPoint1 = pipeExtend.GetProject(xyz1);

                XYZ zhengPoint2 = pipeExtend.GetProject(xyzDirection,true);

                List<Duct> segments = new List<Duct>();
                // Separate is expected to return two ducts; the indexing below reads elements 0
                // and 1 and throws if fewer come back.
                segments = pipeExtend.Separate(zhengPoint1);

                // Regenerates so the split pieces have up-to-date geometry before the on-curve
                // test reads them.
                doc.Regenerate();
                Duct outDuct = null;
                Duct wanqu = null;

                PipeExtend<Duct> ductExtend0 = new PipeExtend<Duct>(segments.ElementAt(0));
                PipeExtend<Duct> ductExtend1 = new PipeExtend<Duct>(segments.ElementAt(1));

                // The piece containing zhengPoint2 becomes wanqu, the one that is shifted; the
                // other piece, outDuct, stays in place and later serves as the source for the
                // bridge duct.
                if (ductExtend1.IsPointOnPipingCurve(zhengPoint2, 1e-06))
                {
                    outDuct = segments.ElementAt(0);
                    wanqu = segments.ElementAt(1);
                }
                else
                {
                    outDuct = segments.ElementAt(1);
                    wanqu = segments.ElementAt(0);
                }

                XYZ directionDuct = null;

                // "平行" moves sideways along the horizontal normal and "垂直" moves up or down, with
                // the sign of distance choosing the side; any other model leaves directionDuct
                // null, the move below then throws, and the catch rolls everything back.
                if (model == "平行")
                {
                    if (distance > 0)
                        directionDuct = vectorZheng;
                    else
                        directionDuct = -1 * vectorZheng;

                }

                if (model == "垂直")
                {
                    if (distance > 0)
                        directionDuct = new XYZ(0, 0, 1);
                    else
                        directionDuct = new XYZ(0, 0, -1);


                }



                PipeExtend<Duct> extendWanqu = new PipeExtend<Duct>(wanqu);
                // Keeps the signed value for the retry call, because distance is turned into its
                // absolute value on the next line.
                double signedDistance = distance;
                distance = Math.Abs(distance);
                doc.Regenerate();
                // Translates the whole moved piece, so its cut end goes from zhengPoint1 to
                // zhengPoint1 + directionDuct·|distance|.
                ElementTransformUtils.MoveElement(doc, wanqu.Id, directionDuct * Math.Abs(distance));
                doc.Regenerate();

                Duct ductMid = null;
                XYZ xyz2 = null;
                // The exact comparison with π/2 picks a square bridge that runs straight along
                // directionDuct. Any other angle adds a run of |distance|/tan(angle) toward
                // zhengPoint2. For example, with |distance| = 3 and angle = π/4 the bridge ends 3
                // across and 3 along, and with angle = π/3 it ends about 1.73 along.
                if (angle == Math.PI / 2)
                {
                    xyz2 = zhengPoint1 + directionDuct * Math.Abs(distance);
                    // Creates the bridge from the cut point on the fixed piece to xyz2, passing
                    // outDuct as the duct the new one is based on.
                    ductMid = RevitToolsHelp.NewDuct(outDuct, zhengPoint1, xyz2);
                    doc.Regenerate();
                }
                else
                {
                    xyz2 = zhengPoint1 + directionDuct * Math.Abs(distance) + Math.Abs(distance) / Math.Tan(angle) * (zhengPoint2-zhengPoint1).Normalize();
                    ductMid = RevitToolsHelp.NewDuct(outDuct, zhengPoint1, xyz2);
                    doc.Regenerate();
                }


                PipeExtend<Duct> ductMidExtend = new PipeExtend<Duct>(ductMid);

                PipeExtend<Duct> conductMidConnect = new PipeExtend<Duct>(wanqu);

                PipeExtend<Duct> ductWhole;

                // A vertical rectangular bridge is turned about its axis to face the moved piece.
                // It is turned 90° when that piece runs along X, and by π/2 minus the piece's
                // angle to X when the piece is neither on X nor on Y. A piece along Y needs no
                // turn.
                if (ductMidExtend.IsZAxis() && ductMidExtend.IsRect() && conductMidConnect.IsXAxis())
                {
                    ductMidExtend.Rotate90();
                }
                else if (ductMidExtend.IsZAxis() && ductMidExtend.IsRect() && !conductMidConnect.IsYAxis())
                {
                    double angleConduct = conductMidConnect.GetXAxisAngle();
                    ductMidExtend.Rotate(Math.PI / 2-angleConduct);

                }
                doc.Regenerate();
                
                ductWhole = new PipeExtend<Duct>(wanqu);

                // An angled bridge can end beyond the moved piece. In that case the whole
                // subtransaction is undone and the method calls itself with a right angle, using
                // the signed distance and the original duct id, which is valid again after the
                // rollback. The square bridge ends exactly where the moved cut end was placed.
                if (!ductWhole.IsPointOnPipingCurve(xyz2))
                {
                    sub.RollBack();
                    doc.Regenerate();
                    // When the retry returns, the finally block below finds this subtransaction
                    // already rolled back and leaves it alone; the retry's own subtransaction
                    // holds the result.
                    return NewPipePIANYI(doc.GetElement(id) as Duct, xyz1, signedDistance, Math.PI/2,model,xyzDirection);
                }

                var connHelp = new DuctConnectHelp();

                doc.Regenerate();

                // Joins the fixed piece to the bridge at the cut point, then the bridge's end at
                // xyz2 to the moved piece's connector nearest the original cut point, which is its
                // shifted cut end.
                NewElbowFittingPIANYI(outDuct, ductMid, zhengPoint1, zhengPoint1);
                NewElbowFittingPIANYI(ductMid, wanqu, xyz2, zhengPoint1);


                doc.Regenerate();
                isSucess = true;
            }
            catch (Exception)
            {
                // On failure, rolls back if still started; the finally block then sees a
                // rolled-back status and does nothing more.
                SubTransactionRollBack(sub, false);
                
            }
            finally
            {
                // On success, this commits the started subtransaction; if it is already rolled
                // back or committed, the status check inside makes this call do nothing.
                SubTransactionRollBack(sub, true);
                
            }

            return isSucess;
        }

        /// <summary>
        /// Offsets the stretch of duct between the projections of xyz1 and xyz2 and leaves both
        /// outer pieces in place. Two cuts isolate the middle piece, which is moved by distance.
        /// Two bridge ducts and four elbows reconnect it. isDirect skips the three-size minimum so
        /// the distance is used as given.
        /// </summary>
        public bool NewPipePIANYI(Duct pipe, XYZ xyz1, XYZ xyz2, double distance, double angle, string model, bool isDirect = false)
        {
            bool isSucess = false;
            Document doc = pipe.Document;

            XYZ vectorZheng = (xyz2 - xyz1).Normalize();

            vectorZheng = new XYZ(-vectorZheng.Y, vectorZheng.X, 0);
            vectorZheng = vectorZheng.Normalize();

            // Both branches clamp against the width: any |distance| below three widths is raised
            // to three widths with its sign kept, so width 0.4 turns 0.5 into 1.2.
            if (!isDirect)
            {
                if (model == "垂直")
                {
                    if (Math.Abs(distance) < 3 * RevitToolsHelp.getDiameterOrWitdh(pipe))
                    {
                        if (distance < 0)
                            distance = -3 * RevitToolsHelp.getDiameterOrWitdh(pipe);
                        else
                            distance = 3 * RevitToolsHelp.getDiameterOrWitdh(pipe);
                    }
                }
                else
                {
                    if (Math.Abs(distance) < 3 * RevitToolsHelp.getDiameterOrWitdh(pipe))
                    {
                        if (distance < 0)
                            distance = -3 * RevitToolsHelp.getDiameterOrWitdh(pipe);
                        else
                            distance = 3 * RevitToolsHelp.getDiameterOrWitdh(pipe);
                    }
                }
            }

            SubTransaction sub = new SubTransaction(doc);
            try
            {
                sub.Start();

                PipeExtend<Duct> pipeExtend = new PipeExtend<Duct>(pipe);

                XYZ dir = pipeExtend.StartConnector.Connector.CoordinateSystem.BasisX.Normalize();
                XYZ point = pipeExtend.StartConnector.Connector.Origin + dir * 10;

                if (!RevitToolsHelp.judgePointIsAnotherLine(pipeExtend.GetLocationCurve() as Line, point))
                {
                    dir = -1 * dir.Normalize();
                }

                XYZ zhengPoint1 = pipeExtend.GetProject(xyz1);
                XYZ zhengPoint2 = pipeExtend.GetProject(xyz2);

                // The first cut at zhengPoint1 leaves one outer piece; the piece that still
                // contains zhengPoint2 is cut again there, giving the middle stretch and the
                // second outer piece.
                List<Duct> segments = pipeExtend.Separate(zhengPoint1);
                doc.Regenerate();

                Duct outDuct = null;
                Duct midDuct = null;
                Duct outDuct2 = null;
                Duct wanqu = null;

                PipeExtend<Duct> ductExtend1 = new PipeExtend<Duct>(segments.ElementAt(1));
                if (ductExtend1.IsPointOnPipingCurve(zhengPoint2, 1e-06))
                {
                    outDuct = segments.ElementAt(0);
                    wanqu = segments.ElementAt(1);
                }
                else
                {
                    outDuct = segments.ElementAt(1);
                    wanqu = segments.ElementAt(0);
                }

                PipeExtend<Duct> wanquExtend = new PipeExtend<Duct>(wanqu);
                List<Duct> wanquSegments = wanquExtend.Separate(zhengPoint2);
                doc.Regenerate();

                // The middle stretch is the piece whose centre has the smaller summed distance to
                // both cut points. With cuts at x = 4 and x = 6 on a duct from 4 to 10, the piece
                // from 4 to 6 has centre 5 and a sum of 2. The piece from 6 to 10 has centre 8 and
                // a sum of 6, so the first piece is the middle one.
                XYZ center0 = getDuctCenterPoint(wanquSegments.ElementAt(0));
                XYZ center1 = getDuctCenterPoint(wanquSegments.ElementAt(1));
                if (center0.DistanceTo(zhengPoint2) + center0.DistanceTo(zhengPoint1) > center1.DistanceTo(zhengPoint2) + center1.DistanceTo(zhengPoint1))
                {
                    outDuct2 = wanquSegments.ElementAt(0);
                    midDuct = wanquSegments.ElementAt(1);
                }
                else
                {
                    outDuct2 = wanquSegments.ElementAt(1);
                    midDuct = wanquSegments.ElementAt(0);
                }

                XYZ directionDuct = null;

                // In "平行" mode the move always goes along the positive horizontal normal of
                // xyz1→xyz2, whatever the sign of distance; only "垂直" reads the sign, to choose up
                // or down.
                if (model == "平行")
                {
                    directionDuct = vectorZheng;
                }

                if (model == "垂直")
                {
                    if (distance > 0)
                        directionDuct = new XYZ(0, 0, 1);
                    else
                        directionDuct = new XYZ(0, 0, -1);
                }

                distance = Math.Abs(distance);
                doc.Regenerate();
                // Moves only the middle stretch; the two outer pieces keep their positions.
                ElementTransformUtils.MoveElement(doc, midDuct.Id, directionDuct * distance);
                doc.Regenerate();

                XYZ xyzMid1 = null;
                XYZ xyzMid2 = null;
                // With a right angle both bridges are square risers or jogs. Otherwise each inner
                // end is pulled toward the other cut point by distance/tan(angle), giving a
                // trapezoid. With distance 2 and angle π/4 each moved end sits 2 inward from its
                // cut point.
                if (angle == Math.PI / 2)
                {
                    xyzMid1 = zhengPoint1 + directionDuct * distance;
                    xyzMid2 = zhengPoint2 + directionDuct * distance;
                }
                else
                {
                    xyzMid1 = zhengPoint1 + directionDuct * distance + distance / Math.Tan(angle) * (zhengPoint2 - zhengPoint1).Normalize();
                    xyzMid2 = zhengPoint2 + directionDuct * distance + distance / Math.Tan(angle) * (zhengPoint1 - zhengPoint2).Normalize();
                }
                // Both bridge ducts are created with outDuct as the source duct; each runs from a
                // cut point on an outer piece to the matching end on the moved middle stretch.
                Duct ductMid1 = RevitToolsHelp.NewDuct(outDuct, zhengPoint1, xyzMid1);
                Duct ductMid2 = RevitToolsHelp.NewDuct(outDuct, zhengPoint2, xyzMid2);
                doc.Regenerate();

                PipeExtend<Duct> ductMid1Extend = new PipeExtend<Duct>(ductMid1);
                PipeExtend<Duct> midExtend = new PipeExtend<Duct>(midDuct);
                PipeExtend<Duct> ductMid2Extend = new PipeExtend<Duct>(ductMid2);

                // Applies the same rectangular-riser turn as the single-point offset to both
                // bridges, and judges it only from the middle stretch's direction.
                if (ductMid1Extend.IsZAxis() && ductMid1Extend.IsRect() && midExtend.IsXAxis())
                {
                    ductMid1Extend.Rotate90();
                    ductMid2Extend.Rotate90();
                }
                else if (ductMid1Extend.IsZAxis() && ductMid1Extend.IsRect() && !midExtend.IsYAxis())
                {
                    double angleConduct = midExtend.GetXAxisAngle();
                    ductMid1Extend.Rotate(Math.PI / 2 - angleConduct);
                    ductMid2Extend.Rotate(Math.PI / 2 - angleConduct);
                }
                doc.Regenerate();

                doc.Regenerate();
                // The elbows chain outer piece → first bridge → middle stretch → second bridge →
                // second outer piece. Each call picks, on each duct, the connector nearest the
                // point given for it.
                NewElbowFittingPIANYI(outDuct, ductMid1, zhengPoint1, zhengPoint1);
                NewElbowFittingPIANYI(ductMid1, midDuct, xyzMid1, zhengPoint1);
                NewElbowFittingPIANYI(midDuct, ductMid2, zhengPoint2, xyzMid2);
                NewElbowFittingPIANYI(ductMid2, outDuct2, zhengPoint2, zhengPoint2);

                doc.Regenerate();
                isSucess = true;
            }
            catch (Exception)
            {
                SubTransactionRollBack(sub, false);
            }
            finally
            {
                SubTransactionRollBack(sub, true);
            }

            return isSucess;
        }

        /// <summary>
        /// Creates an elbow between the connector of pipe1 nearest globalPoint1 and the connector
        /// of pipe2 nearest globalPoint2. Any exception from the creation call reaches the calling
        /// method's catch.
        /// </summary>
        private void NewElbowFittingPIANYI(Duct pipe1, Duct pipe2, XYZ globalPoint1, XYZ globalPoint2)
        {
            
            PipeExtend<Duct> ductExtend1 = new PipeExtend<Duct>(pipe1);
            PipeExtend<Duct> ductExtend2 = new PipeExtend<Duct>(pipe2);

            pipe1.Document.Create.NewElbowFitting(ductExtend1.GetCloseConnector(globalPoint1, false), ductExtend2.GetCloseConnector(globalPoint2, false));


        }

        /// <summary>
        /// Ends a subtransaction by its status. A started one is committed when istrue is set and
        /// rolled back otherwise. One in error is always rolled back. Committed or rolled-back ones
        /// are left as they are, so calling this twice is harmless.
        /// </summary>
        private void SubTransactionRollBack(SubTransaction transaction, bool istrue)
        {
            if (transaction == null) return;
            TransactionStatus transactionStatus = TransactionStatus.Uninitialized;
            transactionStatus = transaction.GetStatus();
            if (transactionStatus == TransactionStatus.Started)
            {
                if (istrue) transaction.Commit();
                else transaction.RollBack(); ;
            }
            else if (transactionStatus == TransactionStatus.Error)
            {
                transaction.RollBack();
            }
        }

        /// <summary> 
        /// 将风管移动到对齐基线
        /// </summary> 
        /// <param name="startDuct">需要移动的风管</param>
        /// <param name="pickPoint">对齐点</param>
        /// <param name="baseLine">对齐基线</param>
        /// <param name="strMsgException">错误信息</param>
        /// <returns>true：成功</returns>
        private bool MoveDuctToLine(Duct startDuct, XYZ pickPoint, LineExtend baseLine, ref string strMsgException)
        {
            // Moves a duct in plan so that the line through pickPoint along the duct's axis lands
            // on the base line. Ducts that are neither parallel to the base line nor lying on it
            // are refused with a message and left where they are. The result is whatever
            // LocationCurve.Move reports. Exceptions are turned into false plus a message.
            SubTransaction subTrans = null;
            try
            {
                Document doc = startDuct.Document;
                PipeExtend<Duct> pipeStart = new PipeExtend<Duct>(startDuct);
                XYZ sPoint = pipeStart.StartConnector.Origin;
                XYZ ePoint = pipeStart.EndConnector.Origin;

                LineExtend hyLine = new LineExtend(sPoint, ePoint);
                if (!(hyLine.IsParallel(baseLine.Line, 0.0001)) && !(hyLine.IsLineOnLine(baseLine.Line)))
                {
                    strMsgException = "风管与对齐基线不平行";
                    return false;
                }

                // The subtransaction starts only after the parallel check, so an early refusal
                // leaves subTrans null and the finally block skips it.
                subTrans = new SubTransaction(doc);
                subTrans.Start();
                //调整管道方向
                XYZ normal = sPoint.Subtract(ePoint).Normalize();

                // Builds a unit-length line through the pick point parallel to the duct, so the
                // plan distance to the base line is measured from the picked side of the duct and
                // not from its axis.
                LineExtend vLine = new LineExtend(pickPoint, pickPoint.Add(normal));
                double dLens = vLine.GetXYDistance(baseLine.Line);
                XYZ dir = baseLine.GetXYVector(vLine.Line).Normalize();

                // The translation is the plan distance from GetXYDistance times the unit vector
                // from GetXYVector; the subtransaction is then committed in finally whether Move
                // returned true or false.
                return (pipeStart.Piping.Location as LocationCurve).Move(dLens * dir);
            }
            catch (Exception ex)
            {
                strMsgException = ex.Message;
                return false;
            }
            finally
            {
                if (subTrans != null)
                {
                    TransactionStatus status = subTrans.GetStatus();
                    if (status == TransactionStatus.Started)
                    {
                        subTrans.Commit();
                    }
                    else if (status == TransactionStatus.Error)
                    {
                        subTrans.RollBack();
                    }
                }
            }
        }

        /// <summary>
        /// Maps a connection style to its resource string. BackForth and BackForthRound reuse the
        /// arc-elbow names, CircleSquare maps to strDefaultVariable, and any style without a case
        /// gives an empty string.
        /// </summary>
        public string GetFittingName(ConnectDuctStyle connStyle)
        {
            string connName = "";
            switch (connStyle)
            {
                case ConnectDuctStyle.TShapeTee:
                    connName = Properties.Resources.strTShapeTee;
                    break;
                case ConnectDuctStyle.RoundAngleTee:
                    connName = Properties.Resources.strRoundAngleTee;
                    break;
                case ConnectDuctStyle.RightAngleTee:
                    connName = Properties.Resources.strRightAngleTee;
                    break;
                case ConnectDuctStyle.IntubationTee:
                    connName = Properties.Resources.strIntubationTee;
                    break;
                case ConnectDuctStyle.YShapeTee:
                    connName = Properties.Resources.strYShapeTee;
                    break;
                case ConnectDuctStyle.CommonTee:
                    connName = Properties.Resources.strCommonTee;
                    break;
                case ConnectDuctStyle.DiversionElbow:
                    connName = Properties.Resources.strDiversionElbow;
                    break;
                case ConnectDuctStyle.SilencingElbow:
                    connName = Properties.Resources.strSilencingElbow;
                    break;
                case ConnectDuctStyle.ArcElbow:
                    connName = Properties.Resources.strArcElbow;
                    break;
                case ConnectDuctStyle.RoundAngleCross:
                    connName = Properties.Resources.strRoundAngleCross;
                    break;
                case ConnectDuctStyle.RightAngleCross:
                    connName = Properties.Resources.strRightAngleCross;
                    break;
                case ConnectDuctStyle.IntubationCross:
                    connName = Properties.Resources.strIntubationCross;
                    break;
                case ConnectDuctStyle.Side:
                    connName = Properties.Resources.strSide;
                    break;
                case ConnectDuctStyle.Variable:
                    connName = Properties.Resources.strVariable;
                    break;
                case ConnectDuctStyle.BackForth:
                    connName = Properties.Resources.strArcElbow;
                    break;
                case ConnectDuctStyle.CircleSquare:
                    connName = Properties.Resources.strDefaultVariable;
                    break;
                case ConnectDuctStyle.RightAngleTeeRound:
                    connName = Properties.Resources.strRightAngleTeeRound;
                    break;
                case ConnectDuctStyle.SlantingTeeRound:
                    connName = Properties.Resources.strSlantingTeeRound;
                    break;
                case ConnectDuctStyle.CommonTeeRound:
                    connName = Properties.Resources.strCommonTeeRound;
                    break;
                case ConnectDuctStyle.ArcElbowRound:
                    connName = Properties.Resources.strArcElbowRound;
                    break;
                case ConnectDuctStyle.ShrimpElbowRound:
                    connName = Properties.Resources.strShrimpElbowRound;
                    break;
                case ConnectDuctStyle.RoundAngleCorssRound:
                    connName = Properties.Resources.strRoundAngleCorssRound;
                    break;
                case ConnectDuctStyle.IntubationCrossRound:
                    connName = Properties.Resources.strIntubationCrossRound;
                    break;
                case ConnectDuctStyle.SlantingCrossRound:
                    connName = Properties.Resources.strSlantingCrossRound;
                    break;
                case ConnectDuctStyle.SideRound:
                    connName = Properties.Resources.strSideRound;
                    break;
                case ConnectDuctStyle.VariableRound:
                    connName = Properties.Resources.strVariableRound;
                    break;
                case ConnectDuctStyle.BackForthRound:
                    connName = Properties.Resources.strArcElbowRound;
                    break;
                
                default:
                    break;
            }

            return connName;
        }

        /// <summary> 
        /// 对齐MEP管线（分支管）
        /// </summary> 
        /// <param name="startDuct">对齐基准管，不是起始管</param>
        /// <param name="pickPoint">对齐基准点</param>
        /// <param name="baseLine">进行对齐的参考线</param>
        /// <param name="lstELement">需要对齐的管道</param>
        /// <returns>true：成功</returns>
        public bool AlignBranchDuctsToLine(Duct startDuct, XYZ pickPoint, LineExtend baseLine, ref IList<Element> lstELement)
        {
            // Aligns a network of branch ducts to a base line. The search starts from the
            // startDuct connector nearest the pick point. If no fittings are collected, only
            // startDuct itself is moved. Otherwise each collected fitting is deleted, the branch
            // ducts parallel to the base line are moved onto it, and the ducts are reconnected by
            // the fitting's PartType. The method returns true in every path that does not throw.
            Document doc = startDuct.Document;
            var ductconnectors = RevitToolsHelp.GetConnectorAll(startDuct);

            // Assumes at least two connectors; on a tie in distance the first connector is used as
            // the search root.
            Connector connector = ductconnectors[0].Origin.DistanceTo(pickPoint) >
                                  ductconnectors[1].Origin.DistanceTo(pickPoint)
                ? ductconnectors[1]
                : ductconnectors[0];
            ElementNode rootNode = new ElementNode(startDuct, connector);
            string strMsg = "";
            List<ElementNode> fittingNodes = new List<ElementNode>();
            GetBranchMepFitting(rootNode, ref fittingNodes);
            if (fittingNodes == null || fittingNodes.Count == 0)
            {
                MoveDuctToLine(startDuct, pickPoint, baseLine, ref strMsg);
            }
            else
            {
                // The first elbow's type found among the collected fittings is reused for every
                // elbow rebuilt below; it is null when none of them is an elbow.
                FamilySymbol unionFailySym = getRiserSymbol(fittingNodes);
                PipeExtend<Duct> vPipe = new PipeExtend<Duct>(startDuct);
                // All three points are flattened to Z = 0 so the side vector is horizontal. For a
                // duct along X at y = 0 picked at (5, 2), the projection is (5, 0) and adjVec is
                // (0, 1, 0), which means branch ducts are aligned by their +Y faces.
                XYZ ptVDuctS = CommonHelp.SetZValue(vPipe.StartConnector.Origin, 0);
                XYZ ptVDuctE = CommonHelp.SetZValue(vPipe.EndConnector.Origin, 0);
                pickPoint = CommonHelp.SetZValue(pickPoint, 0);
                LineExtend vLine = new LineExtend(ptVDuctS, ptVDuctE);
                vLine.MakeUnBound();
                XYZ inParkPnt = vLine.GetProject(pickPoint);
                var adjVec = pickPoint.Subtract(inParkPnt).Normalize();

                foreach (ElementNode tmp in fittingNodes)
                {
                    var curElement = tmp.Element;
                    // Deleting one fitting also deletes the duct fittings attached to it, so later
                    // nodes in the list may already be gone; those are skipped.
                    if (!curElement.IsValidObject) continue;
                    
                    // Assumes every collected node is a family instance carrying a
                    // MechanicalFitting model; other elements would make these casts null and
                    // throw.
                    FamilyInstance curFamilyInstance =
                   curElement as FamilyInstance;
                    MechanicalFitting mf =
                    curFamilyInstance.MEPModel as MechanicalFitting;

                    PartType pt = mf.PartType;

                    // Location, attached ducts and family name are all read before the fitting is
                    // deleted, because the element can no longer be read afterwards.
                    var point = (curElement.Location as LocationPoint).Point;

                    List<Duct> branchsDuct = GetConnectDuct(curElement);

                    FamilyInstance rootFamilyInstance =
                    tmp.Element as FamilyInstance;
                    var orgType = rootFamilyInstance.Symbol.Family.Name;

                    deleteOldFitting(curElement);

                    // The endpoint of each branch duct nearest the old fitting is captured before
                    // the ducts move and is handed to the rebuild step as its reference point.
                    var ptBranchDucts = GetDuctMidPoints(branchsDuct, point);
                    MoveBranchDuctsToLine(baseLine, branchsDuct, adjVec, ref strMsg);
                    AlignBranchDuctsToLine(branchsDuct, ptBranchDucts, point, tmp, unionFailySym, orgType, pt);


                }
            }

            return true;
        }

        /// <summary>
        /// 将与基线平行的支管移动到基线
        /// </summary>
        /// <param name="baseLine">对齐基线</param>
        /// <param name="ducts">支管</param>
        /// <param name="adjVec">偏移方向</param>
        /// <param name="strMsg">错误信息</param>
        /// <returns></returns>
        private bool MoveBranchDuctsToLine(LineExtend baseLine, List<Duct> ducts, XYZ adjVec, ref string strMsg)
        {
            // Reads the document from the first duct, so the list must not be empty. Ducts that
            // are neither parallel to the base line nor lying on it are skipped and stay where
            // they are.
            Document doc = ducts[0].Document;
            foreach (Duct duct in ducts)
            {
                PipeExtend<Duct> pipeExtend = new PipeExtend<Duct>(duct);
                XYZ sPoint = CommonHelp.SetZValue(pipeExtend.StartConnector.Origin, 0);
                XYZ ePoint = CommonHelp.SetZValue(pipeExtend.EndConnector.Origin, 0);
                LineExtend hyLine = new LineExtend(sPoint, ePoint);
                if (!hyLine.IsParallel(baseLine.Line, 0.0001) && !hyLine.IsLineOnLine(baseLine.Line))
                {
                    continue;
                }

                // The alignment point is on the duct's face toward adjVec. With a width of 1.0, a
                // midpoint of (5, 0) and adjVec (0, 1), it is (5, 0.5), so that face, not the
                // centreline, ends up on the base line.
                XYZ midPoint = sPoint.Add(ePoint) / 2;
                double halfWidth = pipeExtend.GetWeightOrDiameter() / 2;
                XYZ alignPoint = midPoint.Add(halfWidth * adjVec);
                MoveDuctToLine(duct, alignPoint, baseLine, ref strMsg);
                // Regenerates after each move so the next duct's connectors reflect any changes
                // caused by the previous move.
                doc.Regenerate();
            }

            return true;
        }

        /// <summary>
        /// Returns a unit-length line through point running along the duct's own direction (start
        /// minus end), not across it.
        /// </summary>
        private LineExtend GetBranchVerticalLine(Duct mDuct, XYZ point)
        {
            LineExtend aLine = null;
            PipeExtend<Duct> pipeExtend = new PipeExtend<Duct>(mDuct);
            XYZ standardDir =
                pipeExtend.StartConnector.Origin.Subtract(pipeExtend.EndConnector.Origin).Normalize();
            aLine = new LineExtend(point, point.Add(standardDir));
            return aLine;
        }

        /// <summary>
        /// 选择两个对齐的风管并且返回对齐基线
        /// </summary>
        /// <param name="uiDoc"></param>
        /// <param name="hyLine"></param>
        /// <param name="firstPickPnt"></param>
        /// <param name="firstDuct"></param>
        /// <param name="baseDuct"></param>
        /// <param name="globalPoint"></param>
        /// <param name="pickPoint"></param>
        /// <returns></returns>
        public bool SelectAlignSideDucts(UIDocument uiDoc, ref LineExtend hyLine, XYZ firstPickPnt, Duct firstDuct, ref Duct baseDuct, ref XYZ globalPoint, ref XYZ pickPoint)
        {
            // Clears the selection and records the first pick's line. It then asks for a target
            // pick until the picked element is a duct, and returns whether the two duct lines are
            // parallel within 0.0001, showing a message when they are not. A cancelled pick throws
            // from PickObject.
            Document doc = uiDoc.Document;
            Selection objSel = uiDoc.Selection;
            objSel.SetElementIds(new List<ElementId>());
            hyLine = GetBranchVerticalLine(firstDuct, firstPickPnt);
            globalPoint = firstPickPnt;
            ///选择风管
            Reference objRef = objSel.PickObject(ObjectType.PointOnElement, Properties.Resources.strSelectDestDuct);
            pickPoint = objRef.GlobalPoint;
            baseDuct = doc.GetElement(objRef) as Duct;
            while (baseDuct == null)
            {
                objRef = objSel.PickObject(ObjectType.PointOnElement, Properties.Resources.StrReSelectDestDuct);
                pickPoint = objRef.GlobalPoint;
                baseDuct = doc.GetElement(objRef) as Duct;
            }



            LineExtend vLine = GetBranchVerticalLine(baseDuct, pickPoint);

            if (hyLine.IsParallel(vLine.Line, 0.0001)) return true;
            MessageBox.Show(Properties.Resources.strNotParllels);
            return false;
        }

        /// <summary>
        /// 获取连接件另一端的风管（中间可隔一个两通管件）
        /// </summary>
        /// <param name="connector"></param>
        /// <returns></returns>
        private Duct GetLinkedDuct(Connector connector)
        {
            // Follows a connector to the element on the other side. That element is returned if it
            // is a duct. If it is a fitting with exactly two connectors, the method steps through
            // it to a duct beyond. Every other case gives null.
            Duct duct = null;
            Connector linkedConnector = RevitToolsHelp.GetConnectConnector(connector);
            if (linkedConnector == null)
            {
                return null;
            }

            if (linkedConnector.Owner is Duct)
            {
                duct = linkedConnector.Owner as Duct;
            }
            else
            {
                List<Connector> ownerConnectors = RevitToolsHelp.GetElementAllConnector(linkedConnector.Owner);
                if (ownerConnectors == null || ownerConnectors.Count != 2)
                {
                    return null;
                }

                // Takes whichever of the fitting's two connectors is not the one reached, so that
                // the walk continues out the other side.
                Connector otherConnector = ownerConnectors[0] == linkedConnector ? ownerConnectors[1] : ownerConnectors[0];
                Connector nextConnector = RevitToolsHelp.GetConnectConnector(otherConnector);
                if (nextConnector == null)
                {
                    return null;
                }

                Element owner = nextConnector.Owner;
                if (owner is Duct)
                {
                    duct = owner as Duct;
                }
            }

            return duct;
        }

        /// <summary>
        /// 收集需要重新连接的风管管件节点
        /// </summary>
        /// <param name="node"></param>
        /// <param name="fittingNodes"></param>
        /// <param name="onlyStraight">只收集直通管件</param>
        private void CollectFittingNodes(ElementNode node, ref List<ElementNode> fittingNodes, bool onlyStraight = false)
        {
            // Walks the node tree depth first through Next and every SubElementNode, and collects
            // the duct fittings that the alignment rebuilds. Elements that are not duct fittings
            // are never collected, but their children are still visited.
            if (node == null)
            {
                return;
            }

            BuiltInCategory category = (BuiltInCategory)node.Element.Category.Id.IntegerValue;
            if (category == BuiltInCategory.OST_DuctFitting)
            {
                List<Connector> connectors = RevitToolsHelp.GetElementAllConnector(node.Element);
                foreach (Connector conn in connectors)
                {
                    // Finding any connector whose Z axis points upward by more than 1e-05 ends the
                    // whole call for this node, so neither the fitting nor anything below it in
                    // the tree is collected.
                    if (conn.CoordinateSystem.BasisZ.Z > 1e-05)
                    {
                        return;
                    }
                }

                PipeConnectHelp pipeConnectHelp = new PipeConnectHelp();
                int count = connectors.Count;
                bool isBend = true;
                bool isStraight = false;
                // isBend starts true, so a fitting that is not a two-connector fitting connected
                // at both ends keeps isBend and is collected in the normal mode whatever its
                // connector count.
                if (count == 2 && connectors[0].IsConnected && connectors[1].IsConnected)
                {
                    XYZ dir0 = connectors[0].CoordinateSystem.BasisZ;
                    XYZ dir1 = connectors[1].CoordinateSystem.BasisZ;
                    // Two connectors facing exactly opposite ways mean a straight-through fitting;
                    // it counts as straight only when ducts sit directly on both sides.
                    if (dir0.IsAlmostEqualTo(dir1 * -1, 0.0001))
                    {
                        isBend = false;
                    }

                    if (!isBend)
                    {
                        if (RevitToolsHelp.GetConnectConnector(connectors[0]).Owner is Duct && RevitToolsHelp.GetConnectConnector(connectors[1]).Owner is Duct)
                        {
                            isStraight = true;
                        }
                    }

                    if (isBend)
                    {
                        Duct duct0 = GetLinkedDuct(connectors[0]);
                        Duct duct1 = GetLinkedDuct(connectors[1]);
                        // A bend is kept only when ducts are found on both sides, allowing one
                        // intervening two-port fitting, and neither of them is a riser; otherwise
                        // the fitting is not treated as a bend.
                        if (!(duct0 != null && duct1 != null && !RevitToolsHelp.IsRiserDuct(duct0)) || RevitToolsHelp.IsRiserDuct(duct1))
                        {
                            isBend = false;
                        }
                    }
                }

                // onlyStraight collects straight fittings only; the normal mode collects tees and
                // crosses (three or four connectors), bends and straight fittings.
                if (onlyStraight)
                {
                    if (isStraight)
                    {
                        fittingNodes.Add(node);
                    }
                }
                else
                {
                    if ((count == 3 || count == 4) | isBend | isStraight)
                    {
                        fittingNodes.Add(node);
                    }
                }
            }

            if (node.Next != null)
            {
                CollectFittingNodes(node.Next, ref fittingNodes, onlyStraight);
            }

            if (node.SubElementNode != null)
            {
                foreach (ElementNode subNode in node.SubElementNode)
                {
                    CollectFittingNodes(subNode, ref fittingNodes, onlyStraight);
                }
            }
        }

        /// <summary>
        /// The search must run first: DoSearch fills the Next and SubElementNode links of the root
        /// node, and the collector only walks those links.
        /// </summary>
        private void GetBranchMepFitting(ElementNode rootNode, ref List<ElementNode> fittingNodes, bool onlyStraight = false)
        {
            SearchBranch searchBranch = new SearchBranch(rootNode);
            searchBranch.DoSearch();
            CollectFittingNodes(rootNode, ref fittingNodes, onlyStraight);
        }

        /// <summary>
        /// 获取管件中第一个弯头的类型
        /// </summary>
        /// <param name="fittingNodes"></param>
        /// <returns></returns>
        private FamilySymbol getRiserSymbol(List<ElementNode> fittingNodes)
        {
            // Returns the symbol of the first fitting whose part type is Elbow, or null; each node
            // is assumed to be a family instance with a MechanicalFitting model.
            FamilySymbol symbol = null;
            foreach (ElementNode node in fittingNodes)
            {
                FamilyInstance fi = node.Element as FamilyInstance;
                MechanicalFitting mf = fi.MEPModel as MechanicalFitting;
                if (mf.PartType == PartType.Elbow)
                {
                    symbol = fi.Symbol;
                    break;
                }
            }

            return symbol;
        }

        /// <summary>
        /// 按标高对齐风管
        /// </summary>
        /// <param name="alignOffset">对齐标高</param>
        /// <param name="ducts">风管</param>
        /// <param name="alignTypeNum">1：顶对齐 2：中对齐 3：底对齐</param>
        /// <param name="alignMSG">错误信息</param>
        /// <returns></returns>
        public bool AlignNotConnedDucts(double alignOffset, IList<Duct> ducts, int alignTypeNum, ref string alignMSG)
        {
            // Sets each duct's offset so that its top, centre or bottom sits at alignOffset, then
            // passes each duct to RotateFamilyHelp.MovePiping. An empty or null list fails with a
            // message, and exceptions are reported through alignMSG.
            SubTransaction subTrans = null;
            try
            {
                alignMSG = "";
                if (ducts == null || ducts.Count < 1)
                {
                    alignMSG = "没有需要对齐的风管";
                    return false;
                }

                Document doc = ducts[0].Document;
                PipeExtend<Duct>[] pipeExtends = new PipeExtend<Duct>[ducts.Count];
                for (int i = 0; i < ducts.Count; i++)
                {
                    pipeExtends[i] = new PipeExtend<Duct>(ducts[i]);
                }

                subTrans = new SubTransaction(doc);
                subTrans.Start();
                // offset lives outside the loop, so an alignTypeNum other than 1–3 leaves it at 0
                // for the first duct and at the previous duct's value after that.
                double offset = 0;
                foreach (PipeExtend<Duct> pipeExtend in pipeExtends)
                {
                    double halfHeight = pipeExtend.GetHeightOrDiameter() / 2;
                    // With alignOffset 10 and a duct height of 2, top alignment (1) sets the
                    // centre offset to 9, centre alignment (2) to 10, and bottom alignment (3) to
                    // 11.
                    switch (alignTypeNum)
                    {
                        case 1:
                            offset = alignOffset - halfHeight;
                            break;
                        case 2:
                            offset = alignOffset;
                            break;
                        case 3:
                            offset = alignOffset + halfHeight;
                            break;
                    }

                    pipeExtend.SetOffSet(offset);
                }

                RotateFamilyHelp rotateHelp = new RotateFamilyHelp();
                foreach (Duct duct in ducts)
                {
                    rotateHelp.MovePiping(duct);
                }

                return true;
            }
            catch (Exception ex)
            {
                alignMSG = ex.Message;
                return false;
            }
            finally
            {
                // Commits a still-started subtransaction even after a caught exception, and rolls
                // it back only when its status is Error.
                if (subTrans != null)
                {
                    TransactionStatus status = subTrans.GetStatus();
                    if (status == TransactionStatus.Started)
                    {
                        subTrans.Commit();
                    }
                    else if (status == TransactionStatus.Error)
                    {
                        subTrans.RollBack();
                    }
                }
            }
        }

        /// <summary>
        /// 删除管件及与其相连的风管管件
        /// </summary>
        /// <param name="element"></param>
        private void deleteOldFitting(Element element)
        {
            // Deletes a fitting together with any duct fittings connected directly to it. The
            // attached ducts themselves are kept. Every target is gathered before the first
            // delete, because deleting breaks the connector links.
            Document doc = element.Document;
            List<Element> deleteElements = new List<Element>();
            deleteElements.Add(element);
            List<Connector> connectors = RevitToolsHelp.GetElementAllConnector(element);
            foreach (Connector conn in connectors)
            {
                Connector linkedConnector = RevitToolsHelp.GetConnectConnector(conn);
                if (linkedConnector == null)
                {
                    continue;
                }

                Element owner = linkedConnector.Owner;
                if (owner is FamilyInstance)
                {
                    BuiltInCategory category = (BuiltInCategory)owner.Category.Id.IntegerValue;
                    if (category == BuiltInCategory.OST_DuctFitting)
                    {
                        deleteElements.Add(owner);
                    }
                }
            }

            foreach (Element ele in deleteElements)
            {
                doc.Delete(ele.Id);
            }
        }

        /// <summary>
        /// 获取与管件相连的风管（中间可隔一个管件）
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        private List<Duct> GetConnectDuct(Element element)
        {
            // Collects the ducts attached to each connector of the element. Where a non-duct
            // element sits in between, it goes one step further out through every other connector
            // of that element, whatever its connector count. Open connectors are skipped.
            List<Connector> connectors = RevitToolsHelp.GetElementAllConnector(element);
            List<Duct> ducts = new List<Duct>();
            foreach (Connector conn in connectors)
            {
                Connector linkedConnector = RevitToolsHelp.GetConnectConnector(conn);
                if (linkedConnector == null)
                {
                    continue;
                }

                if (linkedConnector.Owner is Duct)
                {
                    ducts.Add(linkedConnector.Owner as Duct);
                }
                else
                {
                    List<Connector> ownerConnectors = RevitToolsHelp.GetElementAllConnector(linkedConnector.Owner);
                    foreach (Connector ownerConnector in ownerConnectors)
                    {
                        if (ownerConnector == linkedConnector)
                        {
                            continue;
                        }

                        Connector nextConnector = RevitToolsHelp.GetConnectConnector(ownerConnector);
                        if (nextConnector == null)
                        {
                            continue;
                        }

                        Element owner = nextConnector.Owner;
                        if (owner is Duct)
                        {
                            ducts.Add(owner as Duct);
                        }
                    }
                }
            }

            return ducts;
        }

        /// <summary>
        /// 获取每根风管靠近管件的端点
        /// </summary>
        /// <param name="ducts"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        private List<XYZ> GetDuctMidPoints(List<Duct> ducts, XYZ point)
        {
            // Returns, per duct and in the same order, the end connector origin nearest point (the
            // start on a tie); these are the duct ends that faced the old fitting.
            List<XYZ> points = new List<XYZ>();
            foreach (Duct duct in ducts)
            {
                PipeExtend<Duct> pipeExtend = new PipeExtend<Duct>(duct);
                XYZ sPoint = pipeExtend.StartConnector.Origin;
                XYZ ePoint = pipeExtend.EndConnector.Origin;
                double sDistance = sPoint.DistanceTo(point);
                double eDistance = ePoint.DistanceTo(point);
                XYZ closePoint = sDistance > eDistance ? ePoint : sPoint;
                points.Add(closePoint);
            }

            return points;
        }

        /// <summary>
        /// 按标高对齐分支风管
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="startDuct">起始风管</param>
        /// <param name="globalPoint">选择点</param>
        /// <param name="alignTypeNum">1：顶对齐 2：中对齐 3：底对齐</param>
        /// <param name="alignOffset">对齐标高</param>
        /// <param name="lstELement"></param>
        /// <param name="oLine">范围，为空时不限制</param>
        /// <returns></returns>
        public bool AlignBranchDucts(Document doc, Duct startDuct, XYZ globalPoint, int alignTypeNum, double alignOffset, ref IList<Element> lstELement, Outline oLine = null)
        {
            // Levels a branch network to one elevation. The fittings are found the same way as in
            // the base-line alignment. Fittings outside oLine (tolerance 1e-07) are skipped. A
            // fitting with one attached duct only re-levels that duct and keeps the fitting. One
            // with two or more is deleted, its ducts are levelled and then reconnected. Always
            // returns true once the loop ends.
            Document startDoc = startDuct.Document;
            var ductconnectors = RevitToolsHelp.GetConnectorAll(startDuct);
            Connector connector = ductconnectors[0].Origin.DistanceTo(globalPoint) >
                                  ductconnectors[1].Origin.DistanceTo(globalPoint)
                ? ductconnectors[1]
                : ductconnectors[0];
            ElementNode rootNode = new ElementNode(startDuct, connector);
            string strMsg = "";
            List<ElementNode> fittingNodes = new List<ElementNode>();
            GetBranchMepFitting(rootNode, ref fittingNodes);
            // With no fittings found, only the start duct is levelled.
            if (fittingNodes == null || fittingNodes.Count == 0)
            {
                List<Duct> ducts = new List<Duct>();
                ducts.Add(startDuct);
                AlignNotConnedDucts(alignOffset, ducts, alignTypeNum, ref strMsg);
            }
            else
            {
                FamilySymbol unionFailySym = getRiserSymbol(fittingNodes);
                foreach (ElementNode tmp in fittingNodes)
                {
                    Element curElement = tmp.Element;
                    if (!curElement.IsValidObject) continue;
                    FamilyInstance curFamilyInstance = curElement as FamilyInstance;
                    MechanicalFitting mf = curFamilyInstance.MEPModel as MechanicalFitting;
                    PartType pt = mf.PartType;
                    XYZ point = (curElement.Location as LocationPoint).Point;
                    if (oLine != null && !oLine.Contains(point, 1e-07))
                    {
                        continue;
                    }

                    List<Duct> branchsDuct = GetConnectDuct(curElement);
                    int count = branchsDuct.Count;
                    if (count < 1)
                    {
                        continue;
                    }

                    if (count < 2)
                    {
                        AlignNotConnedDucts(alignOffset, branchsDuct, alignTypeNum, ref strMsg);
                    }
                    else
                    {
                        FamilyInstance rootFamilyInstance = tmp.Element as FamilyInstance;
                        string orgType = rootFamilyInstance.Symbol.Family.Name;
                        deleteOldFitting(curElement);
                        List<XYZ> ptBranchDucts = GetDuctMidPoints(branchsDuct, point);
                        AlignNotConnedDucts(alignOffset, branchsDuct, alignTypeNum, ref strMsg);
                        // Reconnection uses the pre-move end points captured above, the elbow type
                        // shared by the whole network and the deleted fitting's family name and
                        // part type.
                        AlignBranchDuctsToLine(branchsDuct, ptBranchDucts, point, tmp, unionFailySym, orgType, pt);
                        doc.Regenerate();
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// 对齐支管集合
        /// </summary>
        /// <param name="ducts"></param>
        /// <param name="points"></param>
        /// <param name="element"></param>
        /// <param name="fittingType"></param>
        private void AlignBranchDuctsToLine(List<Duct> ducts, List<XYZ> points, XYZ ptDuctBranch, ElementNode element, FamilySymbol unionFailySym, string fittingType, PartType pt)
        {
            // Picks the rebuild by the deleted fitting's part type; any other part type creates
            // nothing, so those ducts stay unconnected after the deletion.
            switch (pt)
            {
                case PartType.TapPerpendicular:
                    ConnectTakeoffDucts(ducts, ptDuctBranch);
                    break;
                case PartType.Elbow:
                case PartType.Transition:
                    ConnectElbowDucts(ducts, ptDuctBranch, unionFailySym);
                    break;
                case PartType.Tee:
                    AlignTeeDucts(ducts, points, element, fittingType);
                    break;
                case PartType.Cross:
                    AlignCrossDucts(ducts, points, element, fittingType);
                    break;
            }
        }

        /// <summary>
        /// Returns the duct one node upstream of this fitting, or two nodes upstream when a
        /// non-duct sits in between; null if neither is a duct. A missing upstream node throws.
        /// </summary>
        private Duct getRootDuWhichCanMove(ElementNode node)
        {
            Duct duct = null;
            Element previous = node.Preview.Element;
            if (previous is Duct)
            {
                duct = previous as Duct;
            }
            else
            {
                Element element = node.Preview.Preview.Element;
                if (element is Duct)
                {
                    duct = element as Duct;
                }
            }

            return duct;
        }

        /// <summary>
        /// 将来源风管排在首位
        /// </summary>
        /// <param name="ducts"></param>
        /// <param name="points"></param>
        /// <param name="node"></param>
        /// <returns></returns>
        private List<PipeExtend<Duct>> OrderDuctsByRoot(List<Duct> ducts, List<XYZ> points, ElementNode node)
        {
            // Wraps each duct with its reference point and moves the upstream duct to the front
            // while the others keep their order; the stored point is later read back as
            // GlobalPoint.
            List<PipeExtend<Duct>> pipeExtends = new List<PipeExtend<Duct>>();
            Duct rootDuct = getRootDuWhichCanMove(node);
            PipeExtend<Duct> rootPipe = null;
            for (int i = 0; i < ducts.Count; i++)
            {
                PipeExtend<Duct> pipe = new PipeExtend<Duct>(ducts[i], points[i]);
                if (pipe.Piping.Id.IntegerValue != rootDuct.Id.IntegerValue)
                {
                    pipeExtends.Add(pipe);
                }
                else
                {
                    rootPipe = pipe;
                }
            }

            if (rootPipe != null)
            {
                pipeExtends.Insert(0, rootPipe);
            }

            return pipeExtends;
        }

        /// <summary>
        /// 对齐四通
        /// </summary>
        /// <param name="ducts"></param>
        /// <param name="points"></param>
        /// <param name="element"></param>
        /// <param name="fittingType"></param>
        private void AlignCrossDucts(List<Duct> ducts, List<XYZ> points, ElementNode element, string fittingType)
        {
            // Rebuilds a cross from four ducts. Shape type 1 always uses the IntubationCrossRound
            // name. Shape type 2 keeps the original style when it was RightAngleCross or
            // IntubationCross and otherwise falls back to RoundAngleCross. Other shape types, or a
            // duct count other than four, create nothing.
            int shapeType = RevitToolsHelp.CheckDuctShape(ducts);
            if (shapeType != 1 && shapeType != 2)
            {
                return;
            }

            List<PipeExtend<Duct>> tmpducts = OrderDuctsByRoot(ducts, points, element);
            // After sorting, the upstream duct's collinear partner sits in the first pair, so the
            // fitting call receives the run pair first and the two branches after it.
            tmpducts = SortCrossDucts(tmpducts);
            if (tmpducts == null) return;
            List<Duct> duct4ds = null;
            List<XYZ> dpoints = null;
            getDuctsFromPipeExtends(tmpducts, ref duct4ds, ref dpoints);

            string FittingType = "";
            DuctConnectHelp connHalp = new DuctConnectHelp();
            string strMsg = "";
            ConnectDuctStyle connState = ConnectDuctStyle.RightAngleTee;
            ConnectDuctManage manage = new ConnectDuctManage();
            ConnectDuctStyle styleConn = manage.GetConnDuctStyle(fittingType);

            switch (shapeType)
            {
                case 1:
                    connState = ConnectDuctStyle.IntubationCrossRound;
                    FittingType = manage.GetFittingName(connState);
                    connHalp.NewCrossFitting(duct4ds, dpoints, FittingType, ref strMsg);
                    break;
                case 2:
                    if (styleConn == ConnectDuctStyle.RightAngleCross || styleConn == ConnectDuctStyle.IntubationCross)
                    {
                        FittingType = manage.GetConnFittingName(styleConn);
                        connState = styleConn;
                    }
                    else
                    {
                        FittingType = manage.GetConnFittingName(ConnectDuctStyle.RoundAngleCross);
                        connState = ConnectDuctStyle.RoundAngleCross;
                    }
                    connHalp.NewCrossFitting(duct4ds, dpoints, FittingType, ref strMsg);
                    break;
            }
        }

        /// <summary>
        /// 四通风管排序：与首管共线的一对中较大的在前
        /// </summary>
        private List<PipeExtend<Duct>> OrderCrossPair(PipeExtend<Duct> pipe1, PipeExtend<Duct> pipe2,
            PipeExtend<Duct> pipe3, PipeExtend<Duct> pipe4)
        {
            // Expects pipe1 and pipe2 to be the collinear pair and puts the one with the larger
            // equivalent diameter first; on a tie pipe1 stays first, and pipe3 and pipe4 always
            // follow in the order given.
            var ductList = new List<PipeExtend<Duct>>();
            if (pipe1.GetDuctEQDiameter() < pipe2.GetDuctEQDiameter())
            {
                ductList.Add(pipe2);
                ductList.Add(pipe1);
                ductList.Add(pipe3);
                ductList.Add(pipe4);
            }
            else
            {
                ductList.Add(pipe1);
                ductList.Add(pipe2);
                ductList.Add(pipe3);
                ductList.Add(pipe4);
            }

            return ductList;
        }

        /// <summary>
        /// Requires exactly four ducts; the first of the remaining three that is parallel to or on
        /// the line of the first duct becomes its pair, and when none is, the original order is
        /// returned.
        /// </summary>
        private List<PipeExtend<Duct>> SortCrossDucts(List<PipeExtend<Duct>> pipeExtends)
        {
            if (pipeExtends == null || pipeExtends.Count != 4)
            {
                return null;
            }

            var ductList = new List<PipeExtend<Duct>>();
            PipeExtend<Duct> pipe1 = pipeExtends[0];
            PipeExtend<Duct> pipe2 = pipeExtends[1];
            PipeExtend<Duct> pipe3 = pipeExtends[2];
            PipeExtend<Duct> pipe4 = pipeExtends[3];
            if (pipe1.IsParallel(pipe2.Piping) || pipe1.IsPipingOnLine(pipe2.Piping))
            {
                ductList = OrderCrossPair(pipe1, pipe2, pipe3, pipe4);
            }
            else if (pipe1.IsParallel(pipe3.Piping) || pipe1.IsPipingOnLine(pipe3.Piping))
            {
                ductList = OrderCrossPair(pipe1, pipe3, pipe2, pipe4);
            }
            else if (pipe1.IsParallel(pipe4.Piping) || pipe1.IsPipingOnLine(pipe4.Piping))
            {
                ductList = OrderCrossPair(pipe1, pipe4, pipe2, pipe3);
            }
            else
            {
                ductList.Add(pipe1);
                ductList.Add(pipe2);
                ductList.Add(pipe3);
                ductList.Add(pipe4);
            }

            return ductList;
        }

        /// <summary>
        /// Requires three ducts and a known upstream duct. It puts the upstream duct first and
        /// keeps the other two in their original order. It returns null when either requirement
        /// fails, and num then stays at the caller's value.
        /// </summary>
        private List<PipeExtend<Duct>>
            getTwoDuctPointsForElement(List<Duct> ducts, List<XYZ> points, ElementNode node,
                ref int num)
        {
            if (ducts.Count != 3)
            {
                return null;
            }

            Duct orgDuct = getRootDuWhichCanMove(node);

            if (orgDuct == null)
            {
                return null;
            }

            PipeExtend<Duct> pipe1 = new PipeExtend<Duct>(ducts[0], points[0]);
            PipeExtend<Duct> pipe2 = new PipeExtend<Duct>(ducts[1], points[1]);
            PipeExtend<Duct> pipe3 = new PipeExtend<Duct>(ducts[2], points[2]);

            if (pipe1.Piping.Id.IntegerValue == orgDuct.Id.IntegerValue)
            {
                return AdjustDuctByOrder(pipe1, pipe2, pipe3, ref num);
            }
            else if (pipe2.Piping.Id.IntegerValue == orgDuct.Id.IntegerValue)
            {
                return AdjustDuctByOrder(pipe2, pipe1, pipe3, ref num);
            }
            else
            {
                return AdjustDuctByOrder(pipe3, pipe1, pipe2, ref num);
            }
        }

        /// <summary>
        /// 根据顺序调整风管顺序 形成一个异形件的顺寻为：经验上来讲较长两根风管方向是连接在一起
        /// </summary>
        /// <param name="pipe1"></param>
        /// <param name="pipe2"></param>
        /// <param name="pipe3"></param>
        /// <param name="num"></param>
        /// <returns></returns>
        private List<PipeExtend<Duct>> AdjustDuctByOrder(PipeExtend<Duct> pipe1, PipeExtend<Duct> pipe2,
            PipeExtend<Duct> pipe3, ref int num)
        {
            // Sorts a tee and reports its shape in num. 1 means the root has a straight partner
            // and the third duct is perpendicular, ordered root, partner, branch. 2 means both
            // other ducts are perpendicular to the root. 3 covers every other case. A straight
            // partner whose third duct is not perpendicular returns null and leaves num at -1.
            var ductList = new List<PipeExtend<Duct>>();

            num = -1;

            double dWei1 = pipe1.GetDuctEQDiameter();
            double dWei2 = pipe2.GetDuctEQDiameter();
            double dWei3 = pipe3.GetDuctEQDiameter();


            if (pipe1.IsPipingOnLine(pipe2.Piping) || pipe1.IsParallel(pipe2.Piping))
            {
                if (!pipe1.IsVertical(pipe3.Piping))
                {
                    return null;
                }
                ductList.Add(pipe1);
                ductList.Add(pipe2);
                ductList.Add(pipe3);
                num = 1;
            }
            else if (pipe1.IsPipingOnLine(pipe3.Piping) || pipe1.IsParallel(pipe3.Piping))
            {
                if (!pipe1.IsVertical(pipe2.Piping))
                {
                    return null;
                }
                ductList.Add(pipe1);
                ductList.Add(pipe3);
                ductList.Add(pipe2);
                num = 1;
            }
            else if (pipe1.IsVertical(pipe3.Piping) && pipe1.IsVertical(pipe2.Piping))
            {
                ductList.Add(pipe1);
                ductList.Add(pipe2);
                ductList.Add(pipe3);
                num = 2;
            }
            else
            {
                ductList.Add(pipe1);
                ductList.Add(pipe2);
                ductList.Add(pipe3);
                num = 3;
            }
            return ductList;
        }

        /// <summary>
        /// 从list<pipeextend<duct>>返回list<duct>和list<xyz>
        /// </summary>
        /// <param name="pipeExtends"></param>
        /// <param name="ducts"></param>
        /// <param name="points"></param>
        private void getDuctsFromPipeExtends(List<PipeExtend<Duct>> pipeExtends, ref List<Duct> ducts,
            ref List<XYZ> points)
        {
            // Replaces both output lists and fills them in step, so index i of ducts and points
            // always describe the same duct.
            ducts = new List<Duct>();
            points = new List<XYZ>();

            foreach (PipeExtend<Duct> tmp in pipeExtends)
            {
                ducts.Add(tmp.Piping);
                points.Add(tmp.GlobalPoint);
            }
        }

        /// <summary>
        /// 对齐三通
        /// </summary>
        /// <param name="ducts"></param>
        /// <param name="points"></param>
        /// <param name="element"></param>
        /// <param name="fittingType"></param>
        private void AlignTeeDucts(List<Duct> ducts, List<XYZ> points, ElementNode element, string fittingType)
        {
            // Rebuilds a tee from three ducts. The ordering step gives the layout class, and
            // together with the shape type this chooses the fitting name and the DuctConnectHelp
            // call. Shape type 1 always uses round tee names. Shape type 2 uses the deleted
            // fitting's style where that style is one the branch accepts.
            int shapeType = RevitToolsHelp.CheckDuctShape(ducts);
            if (shapeType != 1 && shapeType != 2)
            {
                return;
            }

            int num = -1;
            List<PipeExtend<Duct>> tmpducts = getTwoDuctPointsForElement(ducts, points, element, ref num);
            if (tmpducts == null) return;
            List<Duct> duct3ds = null;
            List<XYZ> dpoints = null;
            getDuctsFromPipeExtends(tmpducts, ref duct3ds, ref dpoints);

            string FittingType = "";
            DuctConnectHelp connHalp = new DuctConnectHelp();
            string strMsg = "";
            ConnectDuctStyle connState = ConnectDuctStyle.RightAngleTee;
            ConnectDuctManage manage = new ConnectDuctManage();
            ConnectDuctStyle styleConn = manage.GetConnDuctStyle(fittingType);

            switch (shapeType)
            {
                case 1:
                    switch (num)
                    {
                        case 1: //(1/)形状
                            {
                                connState = ConnectDuctStyle.RightAngleTeeRound;
                                FittingType = manage.GetFittingName(connState);
                                connHalp.NewTeeFittingT(duct3ds, dpoints, FittingType, ref strMsg);
                                break;
                            }
                        case 2: //(\)形状
                            {
                                connState = ConnectDuctStyle.RightAngleTeeRound;
                                FittingType = manage.GetFittingName(connState);
                                // For the perpendicular-branch layout the ducts are passed as the
                                // two branches first and the upstream duct last, while dpoints
                                // keeps the original order.
                                List<Duct> d3d = new List<Duct>();
                                d3d.Add(duct3ds[1]);
                                d3d.Add(duct3ds[2]);
                                d3d.Add(duct3ds[0]);
                                connHalp.IsConnecteddByYShapeTee(d3d, dpoints, FittingType, ref strMsg);
                                break;
                            }
                        case 3: //(y)形状
                            {
                                connState = ConnectDuctStyle.CommonTeeRound;
                                FittingType = manage.GetFittingName(connState);
                                connHalp.NewTeeFittingY(duct3ds, dpoints, FittingType, ref strMsg);
                                break;
                            }
                    }

                    break;
                case 2:
                    switch (num)
                    {
                        case 1: //(1/)形状
                            {
                                if (styleConn == ConnectDuctStyle.RightAngleTee || styleConn == ConnectDuctStyle.IntubationTee)
                                {
                                    FittingType = manage.GetConnFittingName(styleConn);
                                    FittingType = "";
                                }
                                else
                                {
                                    FittingType = manage.GetConnFittingName(ConnectDuctStyle.RoundAngleTee);
                                }
                                connHalp.IsConnecteddByRoundAngleTee(duct3ds, dpoints, FittingType, ref strMsg);
                                break;
                            }
                        case 2: //(\)形状
                            {
                                // A TShapeTee original keeps its own style; every other original
                                // is rebuilt as a YShapeTee.
                                if (styleConn == ConnectDuctStyle.TShapeTee)
                                    FittingType = manage.GetConnFittingName(styleConn);
                                else
                                    FittingType = manage.GetConnFittingName(ConnectDuctStyle.YShapeTee);
                                connHalp.IsConnecteddByYShapeTee(duct3ds, dpoints, FittingType, ref strMsg);
                                break;
                            }
                        case 3: //(y)形状
                            {
                                connState = ConnectDuctStyle.CommonTee;
                                FittingType = manage.GetConnFittingName(connState);
                                connHalp.NewTeeFittingY(duct3ds, dpoints, FittingType, ref strMsg);
                                break;
                            }
                    }
                    break;
            }
        }

        /// <summary>
        /// 用弯头或变径连接两根风管
        /// </summary>
        /// <param name="ducts"></param>
        /// <param name="point">管件位置</param>
        /// <param name="elbowSymbol">弯头类型</param>
        private void ConnectElbowDucts(List<Duct> ducts, XYZ point, FamilySymbol elbowSymbol)
        {
            // Reconnects exactly two ducts at their connectors nearest the old fitting location.
            // Parallel ducts get a transition, and all others get an elbow switched to the shared
            // elbow type when one was found. Any other count does nothing.
            if (ducts == null || ducts.Count != 2)
            {
                return;
            }

            Document doc = ducts[0].Document;
            PipeExtend<Duct> pipe1 = new PipeExtend<Duct>(ducts[0]);
            PipeExtend<Duct> pipe2 = new PipeExtend<Duct>(ducts[1]);
            Connector conn1 = pipe1.GetCloseConnector(point, false);
            Connector conn2 = pipe2.GetCloseConnector(point, false);
            if (pipe1.IsParallel(pipe2.Piping))
            {
                doc.Create.NewTransitionFitting(conn1, conn2);
            }
            else
            {
                FamilyInstance elbow = doc.Create.NewElbowFitting(conn1, conn2);
                if (elbowSymbol != null)
                {
                    elbow.Symbol = elbowSymbol;
                }
            }
        }

        /// <summary>
        /// 用侧接连接两根风管
        /// </summary>
        /// <param name="ducts"></param>
        /// <param name="point">管件位置</param>
        private void ConnectTakeoffDucts(List<Duct> ducts, XYZ point)
        {
            // Reconnects exactly two ducts with a takeoff. The duct whose nearest connector is
            // closer to the fitting point is the branch, with conn1 winning a tie, and the other
            // duct's body is used as the main. Any other count does nothing.
            if (ducts == null || ducts.Count != 2)
            {
                return;
            }

            Document doc = ducts[0].Document;
            PipeExtend<Duct> pipe1 = new PipeExtend<Duct>(ducts[0]);
            PipeExtend<Duct> pipe2 = new PipeExtend<Duct>(ducts[1]);
            Connector conn1 = pipe1.GetCloseConnector(point, false);
            Connector conn2 = pipe2.GetCloseConnector(point, false);
            Connector branchConnector = null;
            PipeExtend<Duct> mainPipe = null;
            if (conn1.Origin.DistanceTo(point) > conn2.Origin.DistanceTo(point))
            {
                branchConnector = conn2;
                mainPipe = pipe1;
            }
            else
            {
                branchConnector = conn1;
                mainPipe = pipe2;
            }

            doc.Create.NewTakeoffFitting(branchConnector, mainPipe.Piping);
        }

        /// <summary>
        /// 选择需要对齐的风管
        /// </summary>
        /// <param name="uiDoc"></param>
        /// <param name="baseDuct"></param>
        /// <param name="startDuct"></param>
        /// <param name="globalPoint"></param>
        /// <param name="beUser"></param>
        public void SelectDuctAlignDucts(UIDocument uiDoc, Duct baseDuct, ref Duct startDuct, ref XYZ globalPoint, bool beUser = false)
        {
            // Clears the selection and asks for one duct through the duct-only filter, returning
            // it and its picked point. A cancelled pick throws from PickObject.
            Document doc = uiDoc.Document;
            Selection objSelection = uiDoc.Selection;
            objSelection.SetElementIds(new List<ElementId>());
            ISelectionFilter selFilter = new DuctFilter();
            Reference objRef = null;
            string strMessage = "请选择需要对齐的风管";
            objRef = objSelection.PickObject(ObjectType.Element, selFilter, strMessage);
            globalPoint = objRef.GlobalPoint;
            startDuct = doc.GetElement(objRef) as Duct;
        }

        /// <summary>
        /// 水管对齐
        /// </summary>
        /// <param name="pipe1">基准管</param>
        /// <param name="pipe2">需要对齐的管</param>
        /// <param name="style">对齐方式</param>
        /// <returns></returns>
        public bool PipeAlignments(Pipe pipe1, Pipe pipe2, string style)
        {
            // Chooses the alignment by pipe orientation. Two risers are aligned side by side in
            // plan using style as the direction. Two non-vertical pipes follow the named style,
            // and an unknown name returns false. One riser with one run moves pipe2 in plan until
            // they meet. Any exception returns false.
            bool isSucess = false;
            try
            {
                Document doc = pipe1.Document;
                if (IsVerticalPipe(pipe1) && IsVerticalPipe(pipe2))
                {
                    isSucess = AlignVerticalPipes(pipe1, pipe2, style);
                }
                else if (!IsVerticalPipe(pipe1) && !IsVerticalPipe(pipe2))
                {
                    if (style == "坡度对齐")
                    {
                        isSucess = AlignSlopePipes(pipe1, pipe2, doc);
                    }
                    else if (style == "中心对齐")
                    {
                        isSucess = PipeAlignmentMiddle(pipe1, pipe2);
                    }
                    else if (style == "顶部对齐")
                    {
                        isSucess = PipeAlignmentTop(pipe1, pipe2);
                    }
                    else if (style == "底部对齐")
                    {
                        isSucess = PipeAlignmentBottom(pipe1, pipe2);
                    }
                }
                else if ((!IsVerticalPipe(pipe1) && IsVerticalPipe(pipe2)) || (IsVerticalPipe(pipe1) && !IsVerticalPipe(pipe2)))
                {
                    isSucess = AlignPipeToVertical(pipe1, pipe2);
                }

                doc.Regenerate();
                return isSucess;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 立管平面对齐
        /// </summary>
        /// <param name="pipe1">基准立管</param>
        /// <param name="pipe2">需要对齐的立管</param>
        /// <param name="direction">对齐方向</param>
        /// <returns></returns>
        private bool AlignVerticalPipes(Pipe pipe1, Pipe pipe2, string direction)
        {
            // Aligns one face of pipe2 with the same face of the base riser. The temporary run's
            // axis is used as a guide, so the result is face to face and not centre to centre.
            // direction must be one of "上", "下", "左" or "右".
            Document doc = pipe1.Document;
            bool isSucess = false;
            if (IsVerticalPipe(pipe1) && IsVerticalPipe(pipe2))
            {
                Line baseLine = (pipe1.Location as LocationCurve).Curve as Line;
                XYZ basePoint = baseLine.GetEndPoint(0);
                PipeExtend<Pipe> baseExtend = new PipeExtend<Pipe>(pipe1);
                PipeExtend<Pipe> moveExtend = new PipeExtend<Pipe>(pipe2);
                Pipe tempPipe = null;
                XYZ up = new XYZ(0, 1, 0);
                XYZ down = new XYZ(0, -1, 0);
                XYZ left = new XYZ(-1, 0, 0);
                XYZ right = new XYZ(1, 0, 0);
                // The temporary pipe is moved out by 1e-05 in each axis and straight back, so its
                // final position is unchanged.
                XYZ nudge = new XYZ(1e-05, 1e-05, 1e-05);
                if (direction == "上")
                {
                    // The guide is a 20-unit horizontal pipe tangent to the base riser on the +Y
                    // side. pipe2's axis is moved onto it in plan and then moved back by pipe2's
                    // own radius. With a base diameter of 0.5 the guide is at y0 + 0.25, and a
                    // pipe2 radius of 0.1 places its centre at y0 + 0.15, so both +Y faces sit at
                    // y0 + 0.25.
                    XYZ start = basePoint + baseExtend.GetOuterDiameter() / 2 * up + 10 * left;
                    XYZ end = basePoint + baseExtend.GetOuterDiameter() / 2 * up + 10 * right;
                    tempPipe = RevitToolsHelp.NewPipe(pipe1, start, end);
                    ElementTransformUtils.MoveElement(doc, tempPipe.Id, nudge);
                    ElementTransformUtils.MoveElement(doc, tempPipe.Id, -1 * nudge);
                    AlignPipeToVertical(tempPipe, pipe2);
                    (pipe2.Location as LocationCurve).Move(moveExtend.GetOuterDiameter() / 2 * down.Normalize());
                    isSucess = true;
                }
                else if (direction == "下")
                {
                    XYZ start = basePoint + baseExtend.GetOuterDiameter() / 2 * down + 10 * left;
                    XYZ end = basePoint + baseExtend.GetOuterDiameter() / 2 * down + 10 * right;
                    tempPipe = RevitToolsHelp.NewPipe(pipe1, start, end);
                    ElementTransformUtils.MoveElement(doc, tempPipe.Id, nudge);
                    ElementTransformUtils.MoveElement(doc, tempPipe.Id, -1 * nudge);
                    AlignPipeToVertical(tempPipe, pipe2);
                    (pipe2.Location as LocationCurve).Move(moveExtend.GetOuterDiameter() / 2 * up.Normalize());
                    isSucess = true;
                }
                else if (direction == "左")
                {
                    XYZ start = basePoint + baseExtend.GetOuterDiameter() / 2 * left + 10 * down;
                    XYZ end = basePoint + baseExtend.GetOuterDiameter() / 2 * left + 10 * up;
                    tempPipe = RevitToolsHelp.NewPipe(pipe1, start, end);
                    ElementTransformUtils.MoveElement(doc, tempPipe.Id, nudge);
                    ElementTransformUtils.MoveElement(doc, tempPipe.Id, -1 * nudge);
                    AlignPipeToVertical(tempPipe, pipe2);
                    (pipe2.Location as LocationCurve).Move(moveExtend.GetOuterDiameter() / 2 * right.Normalize());
                    isSucess = true;
                }
                else if (direction == "右")
                {
                    XYZ start = basePoint + baseExtend.GetOuterDiameter() / 2 * right + 10 * down;
                    XYZ end = basePoint + baseExtend.GetOuterDiameter() / 2 * right + 10 * up;
                    tempPipe = RevitToolsHelp.NewPipe(pipe1, start, end);
                    ElementTransformUtils.MoveElement(doc, tempPipe.Id, nudge);
                    ElementTransformUtils.MoveElement(doc, tempPipe.Id, -1 * nudge);
                    AlignPipeToVertical(tempPipe, pipe2);
                    (pipe2.Location as LocationCurve).Move(moveExtend.GetOuterDiameter() / 2 * left.Normalize());
                    isSucess = true;
                }

                // The temporary guide pipe is deleted once pipe2 has been positioned.
                doc.Delete(tempPipe.Id);
            }

            return isSucess;
        }

        /// <summary>
        /// 将管道平面移动到与另一根管道相交
        /// </summary>
        /// <param name="pipe1">基准管</param>
        /// <param name="pipe2">需要移动的管</param>
        /// <returns></returns>
        private bool AlignPipeToVertical(Pipe pipe1, Pipe pipe2)
        {
            // Translates pipe2 horizontally so that it meets pipe1 in plan. The translation uses
            // the point that RevitToolsHelp.GetDLineP returns for the two lines and always keeps
            // that point's Z, so the pipe's elevation is unchanged.
            Line line1 = (pipe1.Location as LocationCurve).Curve as Line;
            Line line2 = (pipe2.Location as LocationCurve).Curve as Line;
            XYZ p1Start = line1.GetEndPoint(0);
            XYZ p1End = line1.GetEndPoint(1);
            XYZ p2Start = line2.GetEndPoint(0);
            XYZ p2End = line2.GetEndPoint(1);
            bool isSucess = false;
            if (IsVerticalPipe(pipe1))
            {
                // When pipe1 is the riser, pipe2 moves by the vector from that point to pipe1's XY
                // at the same Z, bringing its line through the riser axis.
                XYZ footPoint = RevitToolsHelp.GetDLineP(p1Start, p1End, p2Start, p2End);
                XYZ target = new XYZ(p1Start.X, p1Start.Y, footPoint.Z);
                double distance = footPoint.DistanceTo(target);
                LocationCurve moveCurve = pipe2.Location as LocationCurve;
                XYZ vector = target - footPoint;
                moveCurve.Move(distance * vector.Normalize());
                isSucess = true;
            }
            else
            {
                // When pipe1 is the run, pipe2 (the riser) moves from its own XY to the returned
                // point at the same Z, placing the riser on the run's line.
                XYZ footPoint = RevitToolsHelp.GetDLineP(p2Start, p2End, p1Start, p1End);
                XYZ source = new XYZ(p2Start.X, p2Start.Y, footPoint.Z);
                double distance = footPoint.DistanceTo(source);
                LocationCurve moveCurve = pipe2.Location as LocationCurve;
                XYZ vector = footPoint - source;
                moveCurve.Move(distance * vector.Normalize());
                isSucess = true;
            }

            return isSucess;
        }

        /// <summary>
        /// 同坡度管道对齐
        /// </summary>
        /// <param name="pipe1">基准管</param>
        /// <param name="pipe2">需要对齐的管</param>
        /// <param name="doc"></param>
        /// <returns></returns>
        private bool AlignSlopePipes(Pipe pipe1, Pipe pipe2, Document doc)
        {
            // Aligns pipe2 to the base pipe's sloped line. It refuses slopes that differ by more
            // than 0.05. Otherwise it moves pipe2 in plan onto the base pipe's line and recomputes
            // both of pipe2's end heights along the base slope. Exceptions return false.
            bool isSucess = false;
            try
            {
                PipeExtend<Pipe> baseExtend = new PipeExtend<Pipe>(pipe1);
                PipeExtend<Pipe> moveExtend = new PipeExtend<Pipe>(pipe2);
                double slope1 = pipe1.get_Parameter(BuiltInParameter.RBS_PIPE_SLOPE).AsDouble();
                double slope2 = pipe2.get_Parameter(BuiltInParameter.RBS_PIPE_SLOPE).AsDouble();
                if (Math.Abs(slope1 - slope2) > 0.05)
                {
                    return false;
                }

                double distance = baseExtend.GetXYDistance(moveExtend.Piping);
                XYZ vector = baseExtend.GetXYVector(moveExtend.Piping);
                LocationCurve locationCurve = moveExtend.Piping.Location as LocationCurve;
                if (locationCurve != null)
                {
                    locationCurve.Move(distance * vector);
                    // The close and far ends are chosen relative to the other pipe's start
                    // connector, so the interpolation runs from the base pipe's far end toward its
                    // close end.
                    XYZ baseClose = baseExtend.GetCloseConnector(moveExtend.StartConnector.Origin, false).Origin;
                    XYZ baseFar = baseExtend.GetDistanceConnector(moveExtend.StartConnector.Origin).Origin;
                    XYZ moveClose = moveExtend.GetCloseConnector(baseExtend.StartConnector.Origin, false).Origin;
                    XYZ moveFar = moveExtend.GetDistanceConnector(baseExtend.StartConnector.Origin).Origin;
                    // Interpolates the height from distances: z = baseFar.Z + (baseClose.Z −
                    // baseFar.Z) · d(baseFar, p) / d(baseClose, baseFar). With baseFar at z 0,
                    // baseClose at z 1, a span of 10 and a point 5 from baseFar, z is 0.5.
                    double closeZ = (baseClose.Z - baseFar.Z) * baseFar.DistanceTo(moveClose) / baseClose.DistanceTo(baseFar) + baseFar.Z;
                    double farZ = (baseClose.Z - baseFar.Z) * baseFar.DistanceTo(moveFar) / baseClose.DistanceTo(baseFar) + baseFar.Z;
                    XYZ newStart = new XYZ(moveClose.X, moveClose.Y, closeZ);
                    XYZ newEnd = new XYZ(moveFar.X, moveFar.Y, farZ);
                    Line newLine = Line.CreateBound(newStart, newEnd);
                    locationCurve.Curve = newLine;
                }

                // Moves pipe2 out by 1e-05 in each axis and straight back, leaving its final
                // position unchanged.
                ElementTransformUtils.MoveElement(doc, pipe2.Id, new XYZ(1e-05, 1e-05, 1e-05));
                ElementTransformUtils.MoveElement(doc, pipe2.Id, -1 * new XYZ(1e-05, 1e-05, 1e-05));
                isSucess = true;
            }
            catch (Exception)
            {
                return false;
            }

            return isSucess;
        }

        /// <summary>
        /// 判断是否为立管
        /// </summary>
        /// <param name="pipe"></param>
        /// <returns></returns>
        private bool IsVerticalPipe(Pipe pipe)
        {
            // A pipe counts as a riser when its two end points differ by less than 0.0001 in both
            // X and Y; the curve is assumed to be a Line.
            bool isVertical = false;
            Line line = (pipe.Location as LocationCurve).Curve as Line;
            XYZ start = line.GetEndPoint(0);
            XYZ end = line.GetEndPoint(1);
            if (Math.Abs(start.X - end.X) < 0.0001 && Math.Abs(start.Y - end.Y) < 0.0001)
            {
                isVertical = true;
            }

            return isVertical;
        }

        /// <summary>
        /// Makes the tops coincide: the new centre offset is base offset + base radius − moved
        /// radius. With offset 10, base diameter 0.5 and moved diameter 0.3 the result is 10.1, and
        /// both tops sit at 10.25.
        /// </summary>
        public bool PipeAlignmentTop(Pipe pipe1, Pipe pipe2)
        {
            bool isSucess = false;
            SubTransaction subTrans = null;
            try
            {
                Document doc = pipe1.Document;
                subTrans = new SubTransaction(doc);
                subTrans.Start();
                PipeExtend<Pipe> baseExtend = new PipeExtend<Pipe>(pipe1);
                PipeExtend<Pipe> moveExtend = new PipeExtend<Pipe>(pipe2);
                double offset = baseExtend.GetOffSet();
                double baseDiameter = baseExtend.GetOuterDiameter();
                double moveDiameter = moveExtend.GetOuterDiameter();
                double newOffset = offset + baseDiameter / 2 - moveDiameter / 2;
                moveExtend.SetOffSet(newOffset);
                isSucess = true;
                subTrans.Commit();
                return isSucess;
            }
            catch (Exception)
            {
                isSucess = false;
                return isSucess;
            }
            finally
            {
                // After a caught exception a still-started subtransaction is rolled back; after
                // the commit its status is no longer Started, so nothing happens.
                if (TransactionStatus.Started == subTrans.GetStatus())
                {
                    subTrans.RollBack();
                }
            }
        }

        /// <summary>
        /// Gives pipe2 the base pipe's offset, so the two centrelines sit at the same offset
        /// whatever their diameters.
        /// </summary>
        public bool PipeAlignmentMiddle(Pipe pipe1, Pipe pipe2)
        {
            bool isSucess = false;
            SubTransaction subTrans = null;
            try
            {
                Document doc = pipe1.Document;
                subTrans = new SubTransaction(doc);
                subTrans.Start();
                PipeExtend<Pipe> baseExtend = new PipeExtend<Pipe>(pipe1);
                PipeExtend<Pipe> moveExtend = new PipeExtend<Pipe>(pipe2);
                double offset = baseExtend.GetOffSet();
                moveExtend.SetOffSet(offset);
                isSucess = true;
                subTrans.Commit();
                return isSucess;
            }
            catch (Exception)
            {
                isSucess = false;
                return isSucess;
            }
            finally
            {
                if (TransactionStatus.Started == subTrans.GetStatus())
                {
                    subTrans.RollBack();
                }
            }
        }

        /// <summary>
        /// Makes the bottoms coincide: new offset = base offset − base radius + moved radius. With
        /// offset 10, base diameter 0.5 and moved diameter 0.3 the result is 9.9, and both bottoms
        /// sit at 9.75.
        /// </summary>
        public bool PipeAlignmentBottom(Pipe pipe1, Pipe pipe2)
        {
            bool isSucess = false;
            SubTransaction subTrans = null;
            try
            {
                Document doc = pipe1.Document;
                subTrans = new SubTransaction(doc);
                subTrans.Start();
                PipeExtend<Pipe> baseExtend = new PipeExtend<Pipe>(pipe1);
                PipeExtend<Pipe> moveExtend = new PipeExtend<Pipe>(pipe2);
                double offset = baseExtend.GetOffSet();
                double baseDiameter = baseExtend.GetOuterDiameter();
                double moveDiameter = moveExtend.GetOuterDiameter();
                double newOffset = offset - baseDiameter / 2 + moveDiameter / 2;
                moveExtend.SetOffSet(newOffset);
                isSucess = true;
                subTrans.Commit();
                return isSucess;
            }
            catch (Exception)
            {
                isSucess = false;
                return isSucess;
            }
            finally
            {
                if (TransactionStatus.Started == subTrans.GetStatus())
                {
                    subTrans.RollBack();
                }
            }
        }

        /// <summary>
        /// Moves pipe2 in plan so that the line through xyz along pipe2's direction lands on the
        /// reference line. Both lines are flattened to Z = 0, so elevation is ignored and only the
        /// horizontal translation is applied. Move's result is returned after the commit.
        /// </summary>
        public bool PipeAlignmentReference(Line line, Pipe pipe2, XYZ xyz)
        {
            bool isSucess = false;
            SubTransaction subTrans = null;
            try
            {
                Document doc = pipe2.Document;
                subTrans = new SubTransaction(doc);
                subTrans.Start();
                PipeExtend<Pipe> pipeExtend = new PipeExtend<Pipe>(pipe2);
                XYZ dir = (pipeExtend.StartConnector.Origin - pipeExtend.EndConnector.Origin).Normalize();
                Line pipeLine = new LineExtend(xyz, xyz + 1 * dir).Line;
                LineExtend pipeLineExtend = new LineExtend(pipeLine.GetEndPoint(0), pipeLine.GetEndPoint(1));
                LineExtend refLineExtend = new LineExtend(line);
                XYZ pipeStart = pipeLineExtend.Line.GetEndPoint(0);
                XYZ pipeEnd = pipeLineExtend.Line.GetEndPoint(1);
                XYZ refStart = refLineExtend.Line.GetEndPoint(0);
                XYZ refEnd = refLineExtend.Line.GetEndPoint(1);
                LineExtend flatPipeLine = new LineExtend(new XYZ(pipeStart.X, pipeStart.Y, 0), new XYZ(pipeEnd.X, pipeEnd.Y, 0));
                LineExtend flatRefLine = new LineExtend(new XYZ(refStart.X, refStart.Y, 0), new XYZ(refEnd.X, refEnd.Y, 0));
                // The translation is the plan distance between the flattened pick line and the
                // reference line times the vector GetXYVector gives for that pair.
                double distance = flatPipeLine.GetXYDistance(flatRefLine.Line);
                XYZ vector = flatRefLine.GetXYVector(flatPipeLine.Line);
                LocationCurve locationCurve = pipeExtend.Piping.Location as LocationCurve;
                isSucess = locationCurve.Move(distance * vector);
                subTrans.Commit();
                return isSucess;
            }
            catch (Exception)
            {
                isSucess = false;
                return isSucess;
            }
            finally
            {
                if (TransactionStatus.Started == subTrans.GetStatus())
                {
                    subTrans.RollBack();
                }
            }
        }
    }
}
