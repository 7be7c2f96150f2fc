/*
 * Joins HVAC air terminals to ducts in a Revit document, as one part of the partial
 * DuctConnectHelp class. For a single terminal, the terminal connector's axis is matched against
 * the duct's centre line, a branch duct is laid from that point to the terminal, and an elbow
 * joins the branch to the main duct. For two terminals, CheckRelatePosition classifies each one
 * against a reference duct, and the pair of position codes picks take-off, tee, cross or elbow
 * fittings. Terminals that sit too far apart along the duct are connected one after another
 * through recursive calls. Two of the public methods wrap their work in a SubTransaction that the
 * finally block rolls back unless it was committed, so an early return or an exception discards
 * the elements created. doc.Regenerate is called between creating elements and the steps that read
 * the new geometry.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using JalleNia.CloudFamily.RevitAPI2016;
using JalleNia.CloudFamily.Utils.FamilyHelp;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace JalleNia.CloudFamily.Utils.ConnectHelp
{
    public partial class DuctConnectHelp
    {
        #region Private Method
        /// <summary>
        /// 返回风道头的宽度变量
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        private double GetTerminalConnWidthOrDiameter(Connector c)
        {
            // Gives the connector's size across its face: Width for a rectangular connector, or
            // twice the Radius for a round one (radius 0.25 ft gives 0.5 ft). Any other shape
            // leaves 0, which puts the callers' offsets at the connector origin.
            double width = 0;
            if (c.Shape == ConnectorSharp.Rect)
            {
                width = c.Width;
            }
            else if (c.Shape == ConnectorSharp.Round)
            {
                width = 2 * c.Radius;
            }
            return width;
        }

        /// <summary>
        /// Returns a point pushed out from the connector origin along its local Z axis by factor
        /// times the connector's width or diameter. For a 0.5 ft connector and the default factor
        /// 2, the point lies 1 ft from the origin. A null connector yields null.
        /// </summary>
        private XYZ GetDuctTerminal2PipeCenter(Connector c, int factor = 2)
        {
            XYZ p = null;
            if (c != null)
            {
                Transform tf = c.CoordinateSystem;
                p = c.Origin + factor * GetTerminalConnWidthOrDiameter(c) * tf.BasisZ;
            }
            return p;
        }

        /// <summary>
        /// Same offset along the connector's local Z axis, but factor is the distance itself in
        /// internal units rather than a multiple of the connector size. A null connector yields
        /// null.
        /// </summary>
        private XYZ GetDuctTerminal2PipeCenterF(Connector c, double factor)
        {
            XYZ p = null;
            if (c != null)
            {
                Transform tf = c.CoordinateSystem;
                p = c.Origin + factor * tf.BasisZ;
            }
            return p;
        }

        /// <summary>
        /// Wraps the ducts, sorts them by the integer part of their start Z, and walks the list two
        /// at a time, copying an adjacent pair into the result when both share a system id. Trace
        /// for sorted ids A,A,B,C,C: at i=0 the pair matches and items 0 and 1 are added; the inner
        /// scan finds A≠B at j=1 and sets i=0, so next i=2. B≠C steps i back to 1, so next i=3. C=C
        /// adds items 3 and 4. The result is A,A,C,C.
        /// </summary>
        private IList<PipeExtend<Duct>> CollectColseDuct(IList<Duct> ducts)
        {
            IList<PipeExtend<Duct>> outDucts = new List<PipeExtend<Duct>>();
            IList<PipeExtend<Duct>> tempDucts = new List<PipeExtend<Duct>>();
            foreach (Duct f in ducts)
            {
                tempDucts.Add(new PipeExtend<Duct>(f));
            }

            //按置标高排序
            tempDucts = tempDucts.OrderBy(x => (int)x.GetStartPoint().Z).ToList();


            // The (int) cast truncates Z toward zero, so ducts within the same one-foot band sort
            // as equal and keep their input order, because OrderBy is stable.
            int tempDuctsCount = tempDucts.Count;
            for (int i = 0; i < tempDuctsCount; i += 2)
            {
                if (i + 1 < tempDuctsCount)
                {
                    if (tempDucts[i].GetSystemElementId().IntegerValue == tempDucts[i + 1].GetSystemElementId().IntegerValue)
                    {
                        outDucts.Add(tempDucts[i]);
                        outDucts.Add(tempDucts[i + 1]);
                        // The inner scan looks for the next change of system id after the matched
                        // pair. If none is found before the end, i is left as it was and the outer
                        // loop moves two places on within the same run.
                        for (int j = i + 1; j < tempDuctsCount; j++)
                        {
                            if (j + 1 < tempDuctsCount)
                            {
                                if (tempDucts[j].GetSystemElementId().IntegerValue !=
                                    tempDucts[j + 1].GetSystemElementId().IntegerValue)
                                {
                                    // Setting i to j-1 makes the outer i += 2 land on j+1, the
                                    // first duct after the change of system.
                                    i = j - 1;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Stepping back one makes the outer i += 2 advance a single place, so the
                        // second duct of a mismatched pair is tried as the start of the next pair.
                        i -= 1;
                    }
                }
            }
            return outDucts;
        }

        /// <summary>
        /// Returns the first point from c1.Intersect(c2), or null when the curves are disjoint or
        /// the result array is null or empty.
        /// </summary>
        private XYZ IntersectionPoint(Curve c1, Curve c2)
        {
            XYZ retXYZ = new XYZ();
            retXYZ = null;
            IntersectionResultArray rs = new IntersectionResultArray();
            // Intersect fills rs through the out parameter. Any result other than Disjoint goes on
            // to the array check, and only index 0 is read.
            SetComparisonResult sresult = c1.Intersect(c2, out rs);
            if (!(sresult == SetComparisonResult.Disjoint))
            {
                if (rs != null && !rs.IsEmpty)
                {
                    retXYZ = rs.get_Item(0).XYZPoint;
                }
            }

            return retXYZ;
        }

        /// <summary>
        /// Takes the point that RevitToolsHelp.GetDLineP computes from the endpoints of both
        /// segments. The point is accepted only if it lies within num of the infinite line through
        /// c1; otherwise the method returns null.
        /// </summary>
        private XYZ GetDuctTerminal2PipeCenterFro(Curve c1, Curve c2, double num)
        {
            XYZ retXYZ = new XYZ();
            retXYZ = null;
            XYZ p = RevitToolsHelp.GetDLineP(c1.GetEndPoint(0), c1.GetEndPoint(1), c2.GetEndPoint(0),
                c2.GetEndPoint(1));
            // MakeUnbound turns c1 into an unbounded line in place, so the distance test ignores
            // where the c1 segment ends, and the caller's curve object is changed. Callers pass
            // 1E-3, which is a thousandth of a foot in Revit's internal units.
            c1.MakeUnbound();
            var dis = c1.Distance(p);
            if (dis <= num)
            {
                retXYZ = p;
            }

            return retXYZ;
        }
        #endregion

        #region 风管与风口的连接

        /// <summary>
        /// 新建弯头
        ///    风管连接风口
        /// </summary>
        /// <param name="duct"></param>
        /// <param name="airTerminal"></param>
        /// <returns></returns>
        public bool DuctConnectAirTerminalElbow(Duct duct, FamilyInstance airTerminal, int terminalConnType)
        {
            // Lays a branch duct from the point where the terminal's axis meets the main duct's
            // line to the terminal connector, then joins the branch and the main duct with an
            // elbow. Returns true only when the elbow is created. terminalConnType 0 builds,
            // sizes, orients and connects the branch here; any other value hands the branch to
            // NewDuctF. When no elbow is made but no exception occurs, the sub-transaction is
            // still committed, so a branch duct already created stays in the model.
            bool result = false;
            SubTransaction ath = null;

            try
            {
                Document doc = duct.Document;
                Connector terminalConn = GetValidConnector(airTerminal);

                ath = new SubTransaction(doc);
                ath.Start();

                // The terminal axis runs from the connector origin to the point
                // GetTerminalDirectionPoint returns. The duct axis runs between the duct's two end
                // connectors.
                IList<XYZ> termialPs = new List<XYZ>();
                termialPs.Add(terminalConn.Origin);
                termialPs.Add(GetTerminalDirectionPoint(terminalConn));
                PipeExtend<Duct> ductRef = new PipeExtend<Duct>(duct);
                Curve curve1 = Line.CreateBound(termialPs[0], termialPs[1]);
                Curve curve2 = Line.CreateBound(ductRef.StartConnector.Origin, ductRef.EndConnector.Origin);
                // A null pOnCurve skips every creation step, and the method commits an empty
                // sub-transaction and returns false. An already connected terminal is likewise
                // left alone.
                XYZ pOnCurve = GetDuctTerminal2PipeCenterFro(curve1, curve2, 1E-3);
                if (pOnCurve != null)
                {
                    if (terminalConn.IsConnected == false)
                    {
                        Duct newDuctT = null;
                        if (terminalConnType == 0)
                        {
                            // The branch is created from pOnCurve to the terminal origin, with the
                            // main duct passed to NewDuct.
                            newDuctT = RevitToolsHelp.NewDuct(ductRef.Piping, pOnCurve, terminalConn.Origin);
                            SetDuctSize(terminalConn, newDuctT, false);
                            // Regenerating after sizing makes the branch's connectors current
                            // before it is rotated and its connectors are read.
                            doc.Regenerate();
                            PipeExtend<Duct> newDuct = new PipeExtend<Duct>(newDuctT);
                            // When the main duct does not run along Y, the branch is rotated by π
                            // minus the angle GetXAxisAngle reports for the main duct.
                            if (!ductRef.IsYAxis())
                            {
                                double angle = ductRef.GetXAxisAngle();
                                newDuct.Rotate(Math.PI - angle);
                            }

                            Connector newDuctTConn = newDuct.GetCloseConnector(terminalConn.Origin, false);
                            // If the branch connector nearest the terminal still differs in
                            // direction from the terminal connector, a further quarter turn is
                            // applied before the two are connected.
                            if (!IsTheSameDirection(terminalConn, newDuctTConn))
                            {
                                newDuct.Rotate(Math.PI / 2);
                            }

                            newDuctTConn.ConnectTo(terminalConn);
                            doc.Regenerate();
                        }
                        else
                        {
                            newDuctT = NewDuctF(doc, pOnCurve, terminalConn, ductRef);
                        }

                        PipeExtend<Duct> newDuctTpipe = new PipeExtend<Duct>(newDuctT);
                        // Both connectors are looked up nearest to pOnCurve, so the elbow forms at
                        // the junction, using whichever end of the main duct is closer to that
                        // point.
                        Connector ductConn = ductRef.GetCloseConnector(pOnCurve, false); //主管
                        Connector newDuctTpipeConn = newDuctTpipe.GetCloseConnector(pOnCurve, false); //支管
                        if (ductConn != null && newDuctTpipeConn != null)
                        {
                            // NewElbowFitting gets two free connectors here. If either connector
                            // is missing or already connected, no fitting is made and result stays
                            // false.
                            if (!ductConn.IsConnected && !newDuctTpipeConn.IsConnected)
                            {
                                doc.Create.NewElbowFitting(ductConn, newDuctTpipeConn);
                                result = true;
                            }
                        }
                    }
                }

                ath.Commit();
                return result;
            }
            catch (Exception e)
            {
                result = false;
                return result;
            }
            finally
            {
                // Any status other than Committed, whether from an exception or an exit before
                // Commit, is rolled back here.
                TransactionStatus state = TransactionStatus.Uninitialized;
                state = ath.GetStatus();
                if (state != TransactionStatus.Committed)
                {
                    ath.RollBack();
                }
            }
        }

        /// <summary>
        /// Runs the same branch-and-elbow sequence as the overload above but opens no
        /// sub-transaction of its own, so it needs a transaction already open on the document, and
        /// its changes share that transaction's outcome. For a nonzero terminalConnType the branch
        /// comes from NewTerminalDuct, and SetDuctSize is applied to the branch for both types.
        /// </summary>
        public bool DuctConnectAirTerminalElbow(Duct duct, FamilyInstance airTerminal, int terminalConnType,
            ref string connMSG)
        {
            bool result = false;

            try
            {
                Document doc = duct.Document;
                Connector terminalConn = GetValidConnector(airTerminal);

                IList<XYZ> termialPs = new List<XYZ>();
                termialPs.Add(terminalConn.Origin);
                termialPs.Add(GetTerminalDirectionPoint(terminalConn));
                PipeExtend<Duct> ductRef = new PipeExtend<Duct>(duct);
                Curve curve1 = Line.CreateBound(termialPs[0], termialPs[1]);
                Curve curve2 = Line.CreateBound(ductRef.StartConnector.Origin, ductRef.EndConnector.Origin);
                XYZ pOnCurve = GetDuctTerminal2PipeCenterFro(curve1, curve2, 1E-3);
                if (pOnCurve != null)
                {
                    if (terminalConn.IsConnected == false)
                    {
                        Duct newDuctT = null;
                        if (terminalConnType == 0)
                        {
                            newDuctT = RevitToolsHelp.NewDuct(ductRef.Piping, pOnCurve, terminalConn.Origin);
                        }
                        else
                        {
                            newDuctT = NewTerminalDuct(doc, pOnCurve, terminalConn, ductRef);
                        }

                        // Sizing from the terminal connector followed by Regenerate makes the
                        // branch's connector positions current before the nearest-connector
                        // lookups.
                        SetDuctSize(terminalConn, newDuctT, false);
                        doc.Regenerate();

                        PipeExtend<Duct> newDuctTpipe = new PipeExtend<Duct>(newDuctT);
                        Connector ductConn = ductRef.GetCloseConnector(pOnCurve, false); //主管
                        Connector newDuctTpipeConn = newDuctTpipe.GetCloseConnector(pOnCurve, false); //支管
                        if (ductConn != null && newDuctTpipeConn != null)
                        {
                            if (!ductConn.IsConnected && !newDuctTpipeConn.IsConnected)
                            {
                                doc.Create.NewElbowFitting(ductConn, newDuctTpipeConn);
                                result = true;
                            }
                        }
                    }
                }

                return result;
            }
            catch (Exception e)
            {
                // Exceptions anywhere above, such as a missing connector or a failed fitting, are
                // caught and give false. Elements created before the failure are not rolled back
                // by this method.
                result = false;
                return result;
            }
        }
        #endregion

        #region 同一竖井两个端口连接

        /// <summary>
        /// 同一竖井两个端口连接
        /// </summary>
        /// <param name="terminal1"></param>
        /// <param name="terminal2"></param>
        /// <param name="duct">连接的参考管道</param>
        /// <returns></returns>
        public bool ConnectVerticalTerminal(FamilyInstance terminal1, FamilyInstance terminal2, Duct duct,
            ref string connMSG,ref  List<Duct> connDucts)
        {
            // Connects two terminals that share one vertical run to the reference duct, choosing
            // fittings from the pair of position codes that CheckRelatePosition returns, and fills
            // connDucts with the duct the terminals were attached to. True is returned only after
            // Commit. Every false return, from a check, a fitting error reported through connMSG,
            // or an exception, passes through the finally block, which rolls back what the
            // sub-transaction created. connMSG is left untouched when either terminal has no HVAC
            // connector.
            bool result = true;
            Document doc = duct.Document;
            ConnVerticalTerminal t1Info = new ConnVerticalTerminal();
            ConnVerticalTerminal t2Info = new ConnVerticalTerminal();

            Connector t1Conn = null;
            Connector t2Conn = null;
            Duct newDuct = null;
            PipeExtend<Duct> newDuctSharp = null;
            RotateFamilyHelp rotateFamily = new RotateFamilyHelp();
            SubTransaction ath = new SubTransaction(doc);

            PipeExtend<Duct> ductSharp = new PipeExtend<Duct>(duct);

            // prepareConnDuct stays the reference duct, and it is what connDucts reports in the
            // branches that do not recurse.
            Duct prepareConnDuct = duct;
            IList<Duct> newlyConnDucts = new List<Duct>();
            IList<XYZ> ps = new List<XYZ>();
            string motifyInfo = "";

            FamilyInstance fi = null;
            try
            {
                ath.Start();
                if (terminal1 != null)
                {
                    t1Conn = RevitToolsHelp.GetElementConnector(Domain.DomainHvac, terminal1);
                }

                if (terminal2 != null)
                {
                    t2Conn = RevitToolsHelp.GetElementConnector(Domain.DomainHvac, terminal2);
                }

                // connDucts is replaced with a new list once the sub-transaction has started, so
                // entries from an earlier call never survive. A missing connector on either
                // terminal returns false before any position check.
                connDucts = new List<Duct>();
                if (t1Conn != null && t2Conn != null)
                {
                    t1Info = CheckRelatePosition(terminal1, duct);
                    t2Info = CheckRelatePosition(terminal2, duct);
                    // 5/304.8 converts 5 mm to feet, Revit's internal length unit. Connector
                    // heights that differ by more than that are refused.
                    if (Math.Abs(t1Info.Connector.Origin.Z - t2Info.Connector.Origin.Z) > 5 / 304.8)
                    {
                        connMSG = "ミ★.sℊSℯℛviℭeuℜ.五四7.cℴⅯミ电缆桥架层高不对应，不予连接";
                        return false;
                    }

                    // A position code below 200 on either terminal leads to the refusal in the
                    // outer else.
                    if (t1Info.PositionType >= 200 && t2Info.PositionType >= 200)
                    {
                        // The two points on the duct must lie within 3 mm (3/304.8 ft) of each
                        // other for the combined fittings below. Otherwise the terminals are
                        // connected one at a time in the else branch.
                        if (t1Info.PointOnDuct.DistanceTo(t2Info.PointOnDuct) <= 3 / 304.8)
                        {
                            #region 1、210和210，说明两个风口位置垂直，同一管道

                            if ((t1Info.PositionType == 210 || t1Info.PositionType == 211) &&
                                (t2Info.PositionType == 210 || t2Info.PositionType == 211))
                            {
                                // A point counts as on the reference duct's curve within a third
                                // of GetDuctWidthOrHeight(0). On the curve, both terminals get
                                // take-off fittings directly on that duct. Off it, the duct and
                                // both terminals' ConnDuct are gathered for a tee built by
                                // NewTeeFittingF.
                                if (ductSharp.IsPointOnPipingCurve(t1Info.PointOnDuct, ductSharp.GetDuctWidthOrHeight(0) / 3))
                                {
                                    doc.Create.NewTakeoffFitting(t2Info.Connector, ductSharp.Piping);
                                    doc.Create.NewTakeoffFitting(t1Info.Connector, ductSharp.Piping);
                                    result = true;
                                    doc.Regenerate();
                                    connDucts.Add(prepareConnDuct);
                                }
                                else
                                {
                                    CollectConnectorInfo(ductSharp.Piping, t1Info.ConnDuct, t2Info.ConnDuct, ref newlyConnDucts, ref ps, ref motifyInfo,1);
                                    NewTeeFittingF(newlyConnDucts, ps, motifyInfo,ref connMSG);
                                    // NewTeeFittingF reports failure only through connMSG, so an
                                    // empty message means success. connMSG must therefore come in
                                    // null or empty, because a leftover message would be read as a
                                    // failure.
                                    if (string.IsNullOrEmpty(connMSG))
                                    {
                                        result = true;
                                        doc.Regenerate();
                                        connDucts.Add(prepareConnDuct);
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                            }

                            #endregion

                            #region 2、212和212，说明两个风口位置垂直,不同主管

                            else if (t1Info.PositionType == 212 && t2Info.PositionType == 212)
                            {
                                // On the curve, the reference duct is passed twice, together with
                                // both terminals' ConnDuct, to NewCrossFitting. Off the curve, the
                                // same tee path as the previous case is used.
                                if (ductSharp.IsPointOnPipingCurve(t1Info.PointOnDuct, ductSharp.GetDuctWidthOrHeight(0) / 3))
                                {
                                    CollectConnectorInfo(ductSharp.Piping, ductSharp.Piping, t1Info.ConnDuct, t2Info.ConnDuct, ref newlyConnDucts, ref ps,
                                        ref motifyInfo, 2);
                                    NewCrossFitting(newlyConnDucts, ps, motifyInfo,ref connMSG);
                                    if (!string.IsNullOrEmpty(connMSG))
                                    {
                                        return false;
                                    }
                                    result = true;
                                    doc.Regenerate();
                                    connDucts.Add(prepareConnDuct);
                                }
                                else
                                {
                                    CollectConnectorInfo(ductSharp.Piping, t1Info.ConnDuct, t2Info.ConnDuct, ref newlyConnDucts, ref ps, ref motifyInfo, 1);
                                    NewTeeFittingF(newlyConnDucts, ps, motifyInfo, ref connMSG);
                                    if (string.IsNullOrEmpty(connMSG))
                                    {
                                        result = true;
                                        doc.Regenerate();
                                        connDucts.Add(prepareConnDuct);
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                            }

                            #endregion


                            else if ((t1Info.PositionType == 213 && t2Info.PositionType == 213) ||
                                (t1Info.PositionType == 214 && t2Info.PositionType == 214) ||
                                (t1Info.PositionType == 215 && t2Info.PositionType == 215) ||
                                (t1Info.PositionType == 218 && t2Info.PositionType == 218))
                            {
                                #region 3、213和213  214和214  说明两个风口不在同一竖直线上，但竖向管道偏移量小于3英寸 同一管道

                                //3、213和213，说明两个风口不在同一竖直线上，但竖向管道偏移量小于3英寸 安三点来处理
                                //先创建一个通用性的风管，根据通用性的大小去画三通，如果通用的风管是圆的就创立圆三通，矩形就矩形三通，三通后连接四通或者三通
                                newDuct = RevitToolsHelp.NewDuct(duct, t1Info.PointOnFace, t1Info.PointOnDuct);
                                // A connecting duct has just been laid from terminal 1's
                                // PointOnFace to its PointOnDuct. It is sized from terminal 1's
                                // connector and moved by MovePiping, and the model is regenerated
                                // before its shape is read.
                                SetDuctSizeF(newDuct, t1Info.Connector);
                                rotateFamily.MovePiping(newDuct);
                                doc.Regenerate();
                                newDuctSharp = new PipeExtend<Duct>(newDuct);
                                // A round connecting duct gets a tee from NewTeeFittingHT, with
                                // mode 0 and the new duct passed last. A rectangular one gets
                                // NewTeeFittingHF, with mode 1 and the new duct first. A duct of
                                // any other shape skips both.
                                if (newDuctSharp.Shape == ConnectorSharp.Round)
                                {
                                    CollectConnectorInfo(t1Info.ConnDuct, t2Info.ConnDuct, newDuctSharp.Piping, ref newlyConnDucts,
                                        ref ps, ref motifyInfo, 0);
                                    NewTeeFittingHT(newlyConnDucts, ps, motifyInfo,ref connMSG, false);
                                    if (!string.IsNullOrEmpty(connMSG))
                                    {
                                        return false;
                                    }
                                }

                                if (newDuctSharp.Shape == ConnectorSharp.Rect)
                                {
                                    CollectConnectorInfo(newDuctSharp.Piping, t1Info.ConnDuct, t2Info.ConnDuct, ref newlyConnDucts,
                                        ref ps, ref motifyInfo, 1);
                                    NewTeeFittingHF(newlyConnDucts, ps, motifyInfo,ref connMSG);
                                    if (!string.IsNullOrEmpty(connMSG))
                                    {
                                        return false;
                                    }
                                }

                                // The connecting duct then joins the reference duct with a
                                // take-off fitting if the point lies on the reference curve, or
                                // else with an elbow between the nearest connectors of both ducts.
                                // A null fitting refuses the pair.
                                if (ductSharp.IsPointOnPipingCurve(t1Info.PointOnDuct, ductSharp.GetDuctWidthOrHeight(0) / 3))
                                {
                                    fi = doc.Create.NewTakeoffFitting(
                                        newDuctSharp.GetCloseConnector(t1Info.PointOnDuct, false), ductSharp.Piping);
                                    if (fi == null)
                                    {
                                        connMSG = "ミ★.sℊSℯℛviℭeuℜ.五四7.cℴⅯミ两个风口不在同一竖直线上，不予连接";
                                        return false;
                                    }
                                }
                                else
                                {
                                    fi = doc.Create.NewElbowFitting(newDuctSharp.GetCloseConnector(t1Info.PointOnDuct, false),
                                        ductSharp.GetCloseConnector(t1Info.PointOnDuct, false));
                                    if (fi == null)
                                    {
                                        connMSG = "ミ★.sℊSℯℛviℭeuℜ.五四7.cℴⅯミ两个风口不在同一竖直线上，不予连接";
                                        return false;
                                    }
                                }

                                doc.Regenerate();
                                connDucts.Add(prepareConnDuct);
                                #endregion
                            }
                            else if ((t1Info.PositionType == 216 && t2Info.PositionType == 216))
                            {
                                #region 4、216和216，说明两个风口不在同一竖直线上,风口方向不是竖直的,,管道偏移量小于floorOffset
                                // This follows the 213–218 branch up to the tee at the terminals;
                                // only the junction with the reference duct differs.
                                newDuct = RevitToolsHelp.NewDuct(duct, t1Info.PointOnFace, t1Info.PointOnDuct);
                                SetDuctSizeF(newDuct, t1Info.Connector);
                                rotateFamily.MovePiping(newDuct);
                                doc.Regenerate();
                                newDuctSharp = new PipeExtend<Duct>(newDuct);
                                if (newDuctSharp.Shape == ConnectorSharp.Round)
                                {
                                    CollectConnectorInfo(t1Info.ConnDuct, t2Info.ConnDuct, newDuctSharp.Piping, ref newlyConnDucts,
                                        ref ps, ref motifyInfo, 0);
                                    NewTeeFittingHT(newlyConnDucts, ps, motifyInfo,ref connMSG, false);
                                    if (!string.IsNullOrEmpty(connMSG))
                                    {
                                        return false;
                                    }
                                }

                                if (newDuctSharp.Shape == ConnectorSharp.Rect)
                                {
                                    CollectConnectorInfo(newDuctSharp.Piping, t1Info.ConnDuct, t2Info.ConnDuct, ref newlyConnDucts,
                                        ref ps, ref motifyInfo, 1);
                                    NewTeeFittingHF(newlyConnDucts, ps, motifyInfo, ref connMSG);
                                    if (!string.IsNullOrEmpty(connMSG))
                                    {
                                        return false;
                                    }
                                }

                                // On the reference curve, the junction is a tee built from the
                                // reference duct given twice plus the connecting duct, instead of
                                // a take-off fitting. Off the curve it is an elbow, as before.
                                if (ductSharp.IsPointOnPipingCurve(t1Info.PointOnDuct, ductSharp.GetDuctWidthOrHeight(0) / 3))
                                {
                                    CollectConnectorInfo(ductSharp.Piping, ductSharp.Piping, newDuctSharp.Piping, ref newlyConnDucts,
                                        ref ps, ref motifyInfo, 0);
                                    NewTeeFittingHT(newlyConnDucts, ps, motifyInfo, ref connMSG, false);
                                    if (!string.IsNullOrEmpty(connMSG))
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    fi = doc.Create.NewElbowFitting(newDuctSharp.GetCloseConnector(t1Info.PointOnDuct, false),
                                        ductSharp.GetCloseConnector(t1Info.PointOnDuct, false));
                                    if (fi == null)
                                    {
                                        connMSG = "ミ★.sℊSℯℛviℭeuℜ.五四7.cℴⅯミ两个风口不在同一竖直线上，不予连接";
                                        return false;
                                    }
                                }

                                doc.Regenerate();
                                connDucts.Add(prepareConnDuct);
                                #endregion
                            }
                            else
                            {
                                // Any other pair of codes at or above 200, including mixed codes,
                                // is refused.
                                connMSG = "ミ★.sℊSℯℛviℭeuℜ.五四7.cℴⅯミ两个风口不在同一竖直线上，不予连接";
                                return false;
                            }
                        }
                        else
                        {
                            // Terminal 1 is connected alone to the reference duct first. connDucts
                            // is then read to choose the duct that terminal 2 will join.
                            if (!ConnectVerticalTerminal(terminal1, duct,ref connMSG,  ref connDucts))
                            {
                                return false;
                            }
                            Duct prepareConnDuct1 = null;
                            // With one duct, that duct is used directly. With two, the one whose
                            // midpoint (the average of its end connector origins) is nearer
                            // terminal 2's connector is chosen, and ties go to connDucts[0]. For
                            // example, midpoints 2 ft and 1.5 ft away pick connDucts[1].
                            if (connDucts != null && connDucts.Count > 0)
                            {
                                if (connDucts.Count == 1)
                                {
                                    prepareConnDuct1 = connDucts[0];
                                }
                                else if (connDucts.Count == 2)
                                {
                                    PipeExtend<Duct> newDuct1 = new PipeExtend<Duct>(connDucts[0]);
                                    PipeExtend<Duct> newDuct2 = new PipeExtend<Duct>(connDucts[1]);
                                    XYZ midPoint1 = newDuct1.StartConnector.Origin.Add(newDuct1.EndConnector.Origin)/2;
                                    XYZ midPoint2 = newDuct2.StartConnector.Origin.Add(newDuct2.EndConnector.Origin) / 2;
                                    prepareConnDuct1 = midPoint1.DistanceTo(RevitToolsHelp.GetElementConnector(Domain.DomainHvac,terminal2).Origin )>
                                                       midPoint2.DistanceTo(RevitToolsHelp.GetElementConnector(Domain.DomainHvac,terminal2).Origin) ? connDucts[1]:connDucts[0];
                                }
                            }

                            // An empty list, a null list or more than two ducts leave
                            // prepareConnDuct1 null, and the pair is refused.
                            if (prepareConnDuct1 != null)
                            {
                                // Terminal 2 connects to the chosen duct, and connDucts is passed
                                // on again so that it ends up holding that call's result.
                                if (!ConnectVerticalTerminal(terminal2, prepareConnDuct1, ref connMSG, ref connDucts))
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                connMSG = "两个风口竖向位置偏移大于风口宽度，且竖直走线的管道有多个，不予连接";
                                return false;
                            }
                        }
                    }
                    else
                    {
                        connMSG = "ミ★.sℊSℯℛviℭeuℜ.五四7.cℴⅯミ存在未知定位类型风口，不予连接";
                        return false;
                    }
                }
                else
                {
                    return false;
                }

                // This is the only Commit; result still holds its initial true here.
                ath.Commit();
            }
            catch (Exception e)
            {
                // Any exception replaces connMSG with a general failure message and returns false,
                // and the finally block then rolls back.
                connMSG = "ミ★.sℊSℯℛviℭeuℜ.五四7.cℴⅯミ连接失败-连接风口或侧送方法出错";
                result = false;
                return result;
            }
            finally
            {
                // The finally block runs after every exit, so the early returns inside the try
                // reach this rollback as well.
                TransactionStatus state = TransactionStatus.Uninitialized;
                state = ath.GetStatus();
                if (state != TransactionStatus.Committed)
                {
                    ath.RollBack();
                }
            }

            // This line is reached only after Commit, so a true result always comes with committed
            // changes.
            return result;
        }
        #endregion

    }
}
