/*
 * Connects an air terminal's HVAC connector to a duct inside a Revit sub-transaction.
 * CheckRelatePosition supplies a numeric position code, a connector and reference points, and a
 * switch on that code either sets a failure message or builds the joint. A joint can be a takeoff,
 * an elbow, a tee, a transition, a direct connection, or new connecting ducts with fittings at
 * each end. Ducts touched by a successful branch go into connDucts. The sub-transaction is
 * committed only when result stays true, and otherwise rolled back, so the caller must already
 * have an open Transaction on the duct's document.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using JalleNia.CloudFamily.Utils.FamilyHelp;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using System;
using System.Collections.Generic;

namespace JalleNia.CloudFamily.Utils.ConnectHelp
{
    public partial class DuctConnectHelp
    {
        /// <summary>
        /// Returns true when the terminal was joined and the sub-transaction committed. On false,
        /// connMSG holds the reason and nothing from this call remains in the model. connDucts is
        /// always replaced with a new list once a connector lookup has run, so what the caller
        /// passed in is discarded.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool ConnectVerticalTerminal(FamilyInstance terminal1, Duct duct, ref string connMSG,
            ref List<Duct> connDucts)
        {
            // Starts as true because several branches set it only on failure. The commit step
            // reads it after the switch.
            var result = true;
            var doc = duct.Document;
            // Replaced by CheckRelatePosition's return value. Its PositionType selects the branch,
            // and its Connector, PointOnDuct, PointOnFace and ConnDuct fields feed the fitting
            // calls.
            ConnVerticalTerminal createResult = new ConnVerticalTerminal();

            Connector connector = null;
            Duct newPiping = null;
            Duct newPiping2 = null;
            // pipeExtend and pipeExtend2 wrap ducts created in this call so their end connectors
            // can be found by point. pe wraps the original duct.
            PipeExtend<Duct> pipeExtend = null;
            PipeExtend<Duct> pipeExtend2 = null;
            var connRotateHelp = new RotateFamilyHelp();

            // All edits below happen in this sub-transaction, so a failed branch can be undone
            // without touching the caller's outer transaction.
            SubTransaction t = new SubTransaction(doc);

            var pe = new PipeExtend<Duct>(duct);
            // Separate from duct because cases 111, 112, 115, 116 and 118 pass it by ref to
            // ChangeDuctLine. After that it may refer to a different element, and connDucts
            // reports that one.
            Duct modiPiping = duct;

            // newPipes, endPoints and joinStatus are filled by PointOnPipingAndCurve and then
            // consumed by the tee helpers in cases 212 and 216.
            IList<Duct> newPipes = new List<Duct>();

            IList<XYZ> endPoints = new List<XYZ>();

            string joinStatus = "";

            try
            {
                // Must start before any document change so the finally block has something to roll
                // back.
                t.Start();
                // With a null terminal, connector stays null and the method returns false.
                if (terminal1 != null)
                    connector = RevitToolsHelp.GetElementConnector(Domain.DomainHvac, terminal1);


                // Reset before any branch runs, so the caller never sees stale entries from a
                // previous call.
                connDucts = new List<Duct>();
                // A null connector returns false from inside try. The finally block still runs and
                // rolls back the started sub-transaction.
                if (connector != null)
                {
                    createResult = CheckRelatePosition(terminal1, duct);
                    switch (createResult.PositionType)
                    {
                        // Codes -1, 0, 200 and 219 only report a failure and create nothing.
                        case -1:
                            connMSG = "连接失败，没找到连接件或执行过程中发生异常！";
                            result = false;
                            break;
                        case 0:
                            connMSG = "连接失败，缺少分支对象！";
                            result = false;
                            break;
                        case 200:
                            connMSG = "连接失败，没找到可连接的风管管线，或者各对象之间超过了允许连接的范围！";
                            result = false;
                            break;
                        case 211:
                            // The tolerance is one third of the value GetDuctWidthOrHeight(0)
                            // returns. For example, 0.6 gives a tolerance of 0.2, so the branch is
                            // taken only when PointOnDuct lies within 0.2 of the duct's curve.
                            if (pe.IsPointOnPipingCurve(createResult.PointOnDuct, pe.GetDuctWidthOrHeight(0) / 3))
                            {
                                // A takeoff goes straight from the terminal connector into the
                                // side of the duct, with no new duct segment.
                                doc.Create.NewTakeoffFitting(createResult.Connector, pe.Piping);
                                result = true;
                                // Regenerates so the new fitting's geometry is current before the
                                // duct is reported back.
                                doc.Regenerate();
                                connDucts.Add(modiPiping);
                            }
                            else
                            {
                                connMSG = "连接失败，请确认是否未在风管管线中间开孔！";
                                result = false;
                            }

                            break;
                        case 212:
                            // Near the curve, the duct is split and joined with a tee. Otherwise
                            // the terminal is joined by an elbow to the duct end nearest
                            // PointOnDuct.
                            if (pe.IsPointOnPipingCurve(createResult.PointOnDuct, pe.GetDuctWidthOrHeight(0) / 3))
                            {
                                // Fills newPipes, endPoints and joinStatus for NewTeeFittingT.
                                // newPipes[0] and newPipes[1] are read below as the two duct
                                // pieces.
                                PointOnPipingAndCurve(pe.Piping, pe.Piping, createResult.ConnDuct,
                                    ref newPipes, ref endPoints, ref joinStatus, 0);

                                // Reports failure only through connMSG, which is why result is
                                // derived from whether the message is empty.
                                NewTeeFittingT(newPipes, endPoints, joinStatus, ref connMSG);
                                if (string.IsNullOrEmpty(connMSG))
                                {
                                    result = true;
                                    doc.Regenerate();
                                }
                                else
                                    result = false;

                                connDucts.Add(newPipes[0]);
                                connDucts.Add(newPipes[1]);
                            }
                            else
                            {
                                // GetCloseConnector picks the duct end connector closest to
                                // PointOnDuct for the elbow.
                                doc.Create.NewElbowFitting(createResult.Connector,
                                    pe.GetCloseConnector(createResult.PointOnDuct, false));
                                result = true;
                                doc.Regenerate();
                                connDucts.Add(modiPiping);
                            }

                            break;
                        case 219:
                            connMSG = "连接失败，风管与设备在立面上无法进行连接！";
                            result = false;
                            break;
                        // Draws a new duct from PointOnFace to PointOnDuct and elbows it to the
                        // terminal. It is then teed into the middle of the duct when PointOnDuct
                        // is on the curve, or elbowed to the duct's nearest end otherwise.
                        case 216:
                            if (pe.IsPointOnPipingCurve(createResult.PointOnDuct, pe.GetDuctWidthOrHeight(0) / 3))
                            {
                                newPiping = RevitToolsHelp.NewDuct(duct, createResult.PointOnFace, createResult.PointOnDuct);
                                CreateConnect(newPiping, createResult.Connector);
                                // Called on every newly drawn duct before regeneration, in every
                                // branch that creates one.
                                connRotateHelp.MovePiping(newPiping);
                                doc.Regenerate();
                                pipeExtend2 = new PipeExtend<Duct>(newPiping);
                                // This elbow joins the new duct's PointOnFace end to the terminal
                                // connector, so the new duct must be connected and regenerated
                                // first.
                                doc.Create.NewElbowFitting(pipeExtend2.GetCloseConnector(createResult.PointOnFace, false), createResult.Connector);
                                result = true;

                                // The new duct is passed as the branch curve, so the tee joins it
                                // to the two pieces of the split original duct.
                                PointOnPipingAndCurve(pe.Piping, pe.Piping, newPiping,
                                    ref newPipes, ref endPoints, ref joinStatus, 0);

                                // Differs from case 212 by using NewTeeFittingHT with false as its
                                // last argument. Here connDucts gets the pieces only on success.
                                NewTeeFittingHT(newPipes, endPoints, joinStatus, ref connMSG, false);
                                if (string.IsNullOrEmpty(connMSG))
                                {
                                    result = true;
                                    doc.Regenerate();
                                    connDucts.Add(newPipes[0]);
                                    connDucts.Add(newPipes[1]);
                                }
                                else
                                    result = false;

                                doc.Regenerate();
                            }
                            else
                            {
                                // Off the curve, two elbows are made: one from the new duct to the
                                // original duct's end near PointOnFace, and one from the new duct
                                // to the terminal.
                                newPiping = RevitToolsHelp.NewDuct(duct, createResult.PointOnFace, createResult.PointOnDuct);
                                CreateConnect(newPiping, createResult.Connector);
                                connRotateHelp.MovePiping(newPiping);
                                doc.Regenerate();
                                pipeExtend2 =
                                    new PipeExtend<Duct>(newPiping);
                                doc.Create.NewElbowFitting(pipeExtend2.GetCloseConnector(createResult.PointOnDuct, false),
                                    pe.GetCloseConnector(createResult.PointOnFace, false));
                                doc.Create.NewElbowFitting(pipeExtend2.GetCloseConnector(createResult.PointOnFace, false),
                                    createResult.Connector);
                                result = true;
                                doc.Regenerate();
                                connDucts.Add(modiPiping);
                            }

                            break;
                        // Codes 213 and 218 share one path, and both need PointOnDuct on the
                        // duct's curve, otherwise they fail.
                        case 213:
                        case 218:


                            if (pe.IsPointOnPipingCurve(createResult.PointOnDuct, pe.GetDuctWidthOrHeight(0) / 3))
                            {
                                // Takes X and Y from the terminal connector and Z from the duct
                                // point. With a connector at (10, 5, 3) and PointOnDuct at (10, 8,
                                // 2), pointOnFace is (10, 5, 2), so the new duct runs level with
                                // the duct and ends directly below the connector.
                                XYZ pointOnFace = new XYZ(createResult.Connector.Origin.X,
                                    createResult.Connector.Origin.Y,
                                    createResult.PointOnDuct.Z);
                                newPiping = RevitToolsHelp.NewDuct(duct, pointOnFace, createResult.PointOnDuct);
                                CreateConnect(newPiping, createResult.Connector);
                                connRotateHelp.MovePiping(newPiping);
                                doc.Regenerate();
                                pipeExtend2 = new PipeExtend<Duct>(newPiping);
                                // The new duct's end at PointOnDuct is taken off the side of the
                                // original duct.
                                doc.Create.NewTakeoffFitting(pipeExtend2.GetCloseConnector(createResult.PointOnDuct, false), pe.Piping);
                                // A transition, not an elbow, bridges the new duct's other end to
                                // the terminal connector.
                                doc.Create.NewTransitionFitting(pipeExtend2.GetCloseConnector(pointOnFace, false), createResult.Connector);
                                result = true;
                                doc.Regenerate();
                                connDucts.Add(modiPiping);
                            }
                            else
                            {
                                connMSG = "连接失败，请确认是否未在风管管线中间开孔！";
                                result = false;
                            }

                            break;
                        case 217:
                        case 220:


                            // The helper reports its outcome through connMSG, which sets result
                            // for cases 217 and 220.
                            doc.Delete(createResult.ConnDuct.Id);
                            // Deletes the ConnDuct from CheckRelatePosition first, then lets the
                            // takeoff helper join the original duct to the terminal.
                            DuctConnectAirTerminalTakeOff(modiPiping, terminal1, ref connMSG);
                            result = string.IsNullOrEmpty(connMSG);
                            connDucts.Add(modiPiping);


                            break;
                        // Codes 214 and 215 share the on-curve path of a new duct, a takeoff and
                        // an elbow. Off the curve, only 215 proceeds, using two elbows, while 214
                        // fails.
                        case 214:
                        case 215:
                            if (pe.IsPointOnPipingCurve(createResult.PointOnDuct, pe.GetDuctWidthOrHeight(0) / 3))
                            {
                                newPiping = RevitToolsHelp.NewDuct(duct, createResult.PointOnFace, createResult.PointOnDuct);
                                CreateConnect(newPiping, createResult.Connector);
                                connRotateHelp.MovePiping(newPiping);
                                doc.Regenerate();
                                pipeExtend2 = new PipeExtend<Duct>(newPiping);
                                doc.Create.NewTakeoffFitting(pipeExtend2.GetCloseConnector(createResult.PointOnDuct, false), pe.Piping);
                                doc.Create.NewElbowFitting(pipeExtend2.GetCloseConnector(createResult.PointOnFace, false),
                                    createResult.Connector);
                                result = true;
                                doc.Regenerate();
                                connDucts.Add(modiPiping);
                            }
                            else
                            {
                                if (createResult.PositionType == 215)
                                {
                                    newPiping = RevitToolsHelp.NewDuct(duct, createResult.PointOnFace,
                                        createResult.PointOnDuct);
                                    CreateConnect(newPiping, createResult.Connector);
                                    connRotateHelp.MovePiping(newPiping);
                                    doc.Regenerate();
                                    pipeExtend2 = new PipeExtend<Duct>(newPiping);
                                    doc.Create.NewElbowFitting(pipeExtend2.GetCloseConnector(createResult.PointOnDuct, false), pe.GetCloseConnector(createResult.PointOnFace, false));
                                    doc.Create.NewElbowFitting(pipeExtend2.GetCloseConnector(createResult.PointOnFace, false),
                                        createResult.Connector);
                                    result = true;
                                    doc.Regenerate();
                                    connDucts.Add(modiPiping);
                                }
                                else
                                {
                                    connMSG = "连接失败，请确认是否未在风管管线中间开孔！";
                                    result = false;
                                }
                            }

                            break;
                        // Builds two new ducts: one from PointOnDuct to PointOnFace, and one from
                        // the connector origin to PointOnFace. Three elbows then chain the
                        // original duct, the first new duct, the second new duct and the terminal
                        // connector in that order.
                        case 121:
                            newPiping = RevitToolsHelp.NewDuct(duct, createResult.PointOnDuct, createResult.PointOnFace);
                            CreateConnect(newPiping, createResult.Connector);
                            connRotateHelp.MovePiping(newPiping);
                            doc.Regenerate();
                            pipeExtend = new PipeExtend<Duct>(newPiping);
                            doc.Create.NewElbowFitting(pe.GetCloseConnector(createResult.Connector.Origin, false), pipeExtend.GetCloseConnector(createResult.PointOnDuct, false));
                            // Both new ducts meet at PointOnFace. GetCloseConnector uses that
                            // point below to pick their facing ends for the middle elbow.
                            newPiping2 = RevitToolsHelp.NewDuct(duct, createResult.Connector.Origin, createResult.PointOnFace);
                            CreateConnect(newPiping2, createResult.Connector);
                            connRotateHelp.MovePiping(newPiping2);
                            doc.Regenerate();
                            pipeExtend2 = new PipeExtend<Duct>(newPiping2);
                            doc.Create.NewElbowFitting(pipeExtend2.GetCloseConnector(createResult.PointOnFace, false), pipeExtend.GetCloseConnector(createResult.PointOnFace, false));
                            doc.Create.NewElbowFitting(pipeExtend2.GetCloseConnector(createResult.Connector.Origin, false),
                                createResult.Connector);
                            doc.Regenerate();
                            connDucts.Add(modiPiping);
                            result = true;
                            break;
                        // Uses the ConnDuct that CheckRelatePosition returned instead of drawing a
                        // duct, and hands it with the original duct to NewLHWFitting. The helper
                        // reports failure only through connMSG.
                        case 122:
                            newPipes = new List<Duct>();
                            connRotateHelp.MovePiping(createResult.ConnDuct);
                            newPipes.Add(createResult.ConnDuct);
                            newPipes.Add(modiPiping);
                            // The list order matters to the helper: ConnDuct first, then the
                            // original duct. The original duct's direction is passed alongside
                            // them.
                            NewLHWFitting(newPipes, true, FindElementDirection(modiPiping), ref connMSG);
                            doc.Regenerate();
                            connDucts.Add(modiPiping);
                            result = string.IsNullOrEmpty(connMSG);
                            break;
                        // Codes 100, 113, 117, 119 and 120 fail because the duct and the terminal
                        // connector do not lie in one plane.
                        case 113:
                        case 100:
                        case 119:
                        case 120:
                        case 117:
                            connMSG = "连接失败，请确认风管与设备的接口是否在同一个平面上！";
                            result = false;
                            break;

                        // One new duct runs from the connector origin to PointOnDuct. An elbow
                        // joins its far end to the original duct, and another joins its near end
                        // to the terminal.
                        case 114:

                            newPiping = RevitToolsHelp.NewDuct(duct, createResult.Connector.Origin, createResult.PointOnDuct);
                            CreateConnect(newPiping, createResult.Connector);
                            connRotateHelp.MovePiping(newPiping);
                            doc.Regenerate();
                            pipeExtend = new PipeExtend<Duct>(newPiping);
                            doc.Create.NewElbowFitting(pe.GetCloseConnector(createResult.Connector.Origin, false), pipeExtend.GetCloseConnector(createResult.PointOnDuct, false));
                            doc.Create.NewElbowFitting(pipeExtend.GetCloseConnector(createResult.Connector.Origin, false),
                                createResult.Connector);
                            connDucts.Add(modiPiping);

                            doc.Regenerate();
                            result = true;
                            break;

                        // ChangeDuctLine moves the duct's line to end at PointOnDuct, and a
                        // transition then joins its nearest end to the terminal connector.
                        case 112:
                        case 115:
                        case 116:
                        case 118:
                            RevitToolsHelp.ChangeDuctLine(ref modiPiping, createResult.PointOnDuct);
                            // pe is rebuilt because modiPiping may now be a different element or
                            // have different geometry, and the old wrapper would return stale
                            // connectors.
                            pe = new PipeExtend<Duct>(modiPiping);

                            doc.Create.NewTransitionFitting(createResult.Connector, pe.GetCloseConnector(createResult.Connector.Origin, false));
                            connDucts.Add(modiPiping);
                            result = true;
                            break;
                        // Like 112, but the reshaped duct's end is connected directly with
                        // ConnectTo and no fitting is created.
                        case 111:
                            RevitToolsHelp.ChangeDuctLine(ref modiPiping, createResult.PointOnDuct);
                            pe = new PipeExtend<Duct>(modiPiping);

                            pe.GetCloseConnector(createResult.PointOnDuct, false).ConnectTo(createResult.Connector);
                            connDucts.Add(modiPiping);
                            doc.Regenerate();
                            result = true;
                            break;
                        // Listed codes and any unknown code fall through with result still true
                        // and nothing created, so the empty sub-transaction is committed and
                        // connDucts stays empty.
                        case 101:
                        case 102:
                        case 103:
                        case 104:
                        case 105:
                        case 106:
                        case 107:
                        case 108:
                        case 109:
                        case 110:
                        case 201:
                        case 202:
                        case 203:
                        case 204:
                        case 205:
                        case 206:
                        case 207:
                        case 208:
                        case 209:
                        case 210:
                        default:
                            break;
                    }

                }
                else
                    return false;
                // Cases that set result to false are not committed, so the finally block rolls
                // back anything created before the message was set.
                if (result)
                    t.Commit();
            }
            catch (Exception)
            {
                // Any exception from a helper or Revit call ends here. The return still passes
                // through finally, which rolls back whatever was created.
                connMSG = "连接失败，没找到连接件或执行过程中发生异常！";
                result = false;
                return result;
            }
            finally
            {
                // Reads the actual status instead of trusting result, so every exit path that did
                // not commit is undone, including the early return and the catch.
                TransactionStatus status = new TransactionStatus();
                status = t.GetStatus();
                if (TransactionStatus.Committed != status)
                {
                    // Rolls back only a started, uncommitted sub-transaction. A committed one is
                    // left as it is.
                    t.RollBack();
                }
            }

            // Reached only after normal completion of the switch. It returns true when the
            // sub-transaction was committed and false when it was rolled back.
            return result;
        }
    }
}
