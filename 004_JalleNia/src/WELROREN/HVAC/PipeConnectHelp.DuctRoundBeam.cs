/*
 * Reroutes part of a straight duct so that it rises by a given height, replacing a straight
 * section with new sloped and raised ducts joined by elbows. All of this happens inside one
 * sub-transaction that is rolled back if the work does not finish. DuctRoundBeam picks one of
 * three layouts, depending on which of the two located points project onto the duct. It splits the
 * duct through the PipeExtend wrapper, builds the new segments with RevitToolsHelp.NewDuct, and
 * copies parameters onto them through CopyDuctAllParameter. Rectangular vertical pieces are turned
 * to match the raised run before DuctConnectHelp places the elbows. The remaining helpers read
 * duct and pipe sizes, copy pipe parameters, and decide whether a pipe can meet another pipe as it
 * is or needs a stub and an elbow.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using JalleNia.CloudFamily.RevitAPI2016;
using System.Collections.Generic;
using JalleNia.CloudFamily.Utils.ConnectHelp;
using JalleNia.CloudFamily.Utils;
using System.Linq;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using Autodesk.Revit.DB.Plumbing;
using Pipe = Autodesk.Revit.DB.Plumbing.Pipe;

namespace WELROREN.HVAC
{
    public partial class PipeConnectHelp
    {

        /// <summary>
        /// 风管垂直偏移连接
        /// </summary>
        /// <param name="ducts">两个风管</param>
        /// <param name="xyzs">垂直定位点</param>
        /// <param name="offSet">垂直偏移高度</param>
        /// <param name="angle">偏移角度</param>
        public bool DuctRoundBeam(IList<Duct> ducts, IList<XYZ> xyzs, double offSet, double angle)
        {
            bool isSuccess = false;
            // Declared outside the try so the finally block can roll back a sub-transaction that
            // was started but not committed; it stays null on the early returns that happen before
            // it is started.
            SubTransaction subTransaction = null;

            try
            {
                //错误检查
                if (ducts.Count < 2 || xyzs.Count < 2)
                {
                    // Fewer than two ducts or fewer than two points is rejected before any change
                    // is made to the model.
                    throw new ArgumentNullException("传入参数不合法，需要两条相连风管和两个垂直偏移坐标点");
                }

                //检查一下传入的两个风管是否为同一根风管
                if (ducts[0].Id != ducts[1].Id)
                {
                    // Both entries must carry the same id, or the same exception is thrown;
                    // everything after this works on ducts[0] only.
                    throw new ArgumentNullException("传入参数不合法，需要两条相连风管和两个垂直偏移坐标点");
                }

                if (0 == offSet)
                {
                    // A zero offset is reported as success without touching the model.
                    return true;
                }

                // angle is taken in radians, as Math.Tan expects; for example π/4 gives a tangent
                // of 1.
                double tanAngle = Math.Tan(angle);
                //避免计算机后数太小，导致水平位移太大
                if (tanAngle < 0.0001)
                {
                    // Any tangent below 0.0001, negative ones included, becomes zero, which gives
                    // xLength 0 and makes the sloped segments vertical instead of dividing by a
                    // tiny value.
                    tanAngle = 0;
                }

                double xLength = 0;
                if (0 != tanAngle)
                {
                    // xLength is the run of each sloped segment along the duct: offSet 1 with
                    // angle π/4 gives |1/1| = 1, and with angle π/6 the tangent is about 0.577,
                    // giving about 1.732.
                    xLength = Math.Abs(offSet / tanAngle);
                }

                if (Math.Abs(xLength) < 0.0001)
                {
                    xLength = 0;
                }

                //如果weizhi点和垂直偏移长度选择错误，则退出
                if (xLength * 2 >= xyzs[0].DistanceTo(xyzs[1]))
                {
                    // The two sloped segments together need 2·xLength of room between the points;
                    // with xLength 1 and points 1.5 apart, 2 ≥ 1.5, so the method returns false
                    // with nothing changed.
                    return false;
                }

                Document doc = ducts[0].Document;
                // All splitting and on-duct tests below go through this wrapper of ducts[0].
                PipeExtend<Duct> hyDuct = new PipeExtend<Duct>(ducts[0]);
                //开启事务
                subTransaction = new SubTransaction(doc);
                // Every model change from here on happens inside this sub-transaction, and the
                // finally block rolls it back unless one of the three branches commits it.
                subTransaction.Start();

                //如果定位点不在主管道上
                if (!hyDuct.IsPointOnPipingCurve(hyDuct.GetProject(xyzs[0], true))
                    && !hyDuct.IsPointOnPipingCurve(hyDuct.GetProject(xyzs[1], true)))
                {
                    // When neither projected point lies on the duct, the exception passes through
                    // the catch and the finally block rolls back the sub-transaction that was just
                    // started.
                    throw new Exception("请选择定位点位于主管线上的定位点！");
                }

                //判断树立点两个点是否在一个管线上，一端在一端不在
                if (!hyDuct.IsPointOnPipingCurve(hyDuct.GetProject(xyzs[0], true)) && hyDuct.IsPointOnPipingCurve(hyDuct.GetProject(xyzs[1], true)))
                {
                    // Branch where only xyzs[1] projects onto the duct: the reroute is cut in
                    // there, rises by offSet, and runs on to one end of the duct.
                    XYZ startXYZ = hyDuct.StartConnector.Origin;
                    XYZ endXYZ = hyDuct.EndConnector.Origin;
                    DuctType ductType = hyDuct.Piping.DuctType;
                    XYZ centerPoint = hyDuct.GetGlobalOnCenterLinePoint(xyzs[1]);

                    XYZ xLengthEndXYZ = null;
                    // The raised run heads toward the connector nearer the point that lies off the
                    // duct and ends above that end of the original duct.
                    if (xyzs[0].DistanceTo(endXYZ) > xyzs[0].DistanceTo(startXYZ))
                    {
                        xLengthEndXYZ = startXYZ;
                    }
                    else
                    {
                        xLengthEndXYZ = endXYZ;
                    }
                    // vec2 is the direction along the duct from the cut point toward the chosen
                    // end. It places the top of the slope and is also used later to compare the
                    // positions of the pieces.
                    XYZ vec2 = (xLengthEndXYZ - centerPoint).Normalize();
                    XYZ xLengthCenterPoint = new XYZ();
                    XYZ xLengthEndCenterPoint = new XYZ();
                    // The top of the sloped segment lies xLength along vec2 and offSet up; with
                    // xLength 1 and offSet 1 it is 1 along from centerPoint and 1 above it.
                    xLengthCenterPoint = centerPoint + vec2 * xLength + offSet * XYZ.BasisZ;
                    // The raised run goes from the slanted segment's top to above the chosen
                    // end, parallel to the original duct and offSet higher.
                    xLengthEndCenterPoint = xLengthEndXYZ + offSet * XYZ.BasisZ;

                    //在定位点处分割风管
                    IList<Duct> ducts1 = hyDuct.Separate(centerPoint);
                    // The regenerate updates the model after the split, before the new pieces'
                    // locations are used to build ducts from.
                    doc.Regenerate();
                    // Each new duct is modelled on one split piece: the sloped duct on ducts1[0]
                    // and the raised duct on ducts1[1].
                    Duct interDuct = RevitToolsHelp.NewDuct(ducts1[0], centerPoint, xLengthCenterPoint);
                    Duct interDuct1 = RevitToolsHelp.NewDuct(ducts1[1], xLengthCenterPoint, xLengthEndCenterPoint);

                    // Parameter values are copied from those same pieces onto the new ducts after
                    // creation.
                    CopyDuctAllParameter(ducts1[0], interDuct, doc);
                    CopyDuctAllParameter(ducts1[1], interDuct1, doc);

                    PipeExtend<Duct> ductExtend = new PipeExtend<Duct>(interDuct);
                    PipeExtend<Duct> ductExtend1 = new PipeExtend<Duct>(interDuct1);
                    // A vertical rectangular slope is turned to line up with the raised run. It
                    // turns by 90° when the run lies along X, by π/2 minus the run's angle to X
                    // when the run lies along neither axis (a run at π/6 gives π/3), and not at
                    // all when the run lies along Y.
                    if (ductExtend.IsZAxis() && ductExtend.IsRect() && ductExtend1.IsXAxis())
                    {
                        ductExtend.Rotate90();
                    }
                    else if (ductExtend.IsZAxis() && ductExtend.IsRect() && !ductExtend1.IsYAxis())
                    {
                        double xAxisAngle = ductExtend1.GetXAxisAngle();
                        ductExtend.Rotate(Math.PI / 2 - xAxisAngle);
                    }

                    DuctConnectHelp connectHelp = new DuctConnectHelp();
                    Duct xIs0Duct = null;
                    Duct xNoIs0Duct = null;

                    // Positions are compared along the raised run's direction. A negative product
                    // means the first piece's midpoint and the raised run lie on opposite sides of
                    // the slanted segment's start, so ducts1[0] is kept and ducts1[1] is deleted.
                    // Otherwise ducts1[1] is kept instead.
                    double firstX =
                        (((LocationCurve)((Duct)ducts1[0]).Location).Curve.GetEndPoint(0) / 2
                        + ((LocationCurve)((Duct)ducts1[0]).Location).Curve.GetEndPoint(1) / 2
                        - ((LocationCurve)((Duct)interDuct).Location).Curve.GetEndPoint(0)).DotProduct(vec2);
                    double secondX =
                        (((LocationCurve)((Duct)interDuct1).Location).Curve.GetEndPoint(0) / 2
                        + ((LocationCurve)((Duct)interDuct1).Location).Curve.GetEndPoint(1) / 2
                        - ((LocationCurve)((Duct)interDuct).Location).Curve.GetEndPoint(0)).DotProduct(vec2);

                    if ((firstX * secondX) < 0)
                    {
                        xIs0Duct = ducts1[0];
                        xNoIs0Duct = ducts1[1];
                    }
                    else
                    {
                        xIs0Duct = ducts1[1];
                        xNoIs0Duct = ducts1[0];
                    }

                    // Elbows join the kept piece to the slope and the slope to the raised run; the
                    // other split piece, now covered by the raised run, is then deleted.
                    connectHelp.NewElbowFitting(new List<Duct>() { xIs0Duct, interDuct });
                    connectHelp.NewElbowFitting(new List<Duct>() { interDuct, interDuct1 });
                    doc.Delete(xNoIs0Duct.Id);
                    // The commit comes before the return so that the finally block does not roll
                    // this branch back.
                    subTransaction.Commit();
                    doc.Regenerate();
                    isSuccess = true;
                    return isSuccess;
                }

                //判断树立点两个点是否在一个管线上，一端在一端不在
                if (hyDuct.IsPointOnPipingCurve(hyDuct.GetProject(xyzs[0], true)) && !hyDuct.IsPointOnPipingCurve(hyDuct.GetProject(xyzs[1], true)))
                {
                    // Mirror of the branch above with the two points swapped: xyzs[0] is the cut
                    // point on the duct, and xyzs[1] chooses the end that the raised run heads
                    // toward.
                    XYZ startXYZ = hyDuct.StartConnector.Origin;
                    XYZ endXYZ = hyDuct.EndConnector.Origin;
                    DuctType ductType = hyDuct.Piping.DuctType;
                    XYZ centerPoint = hyDuct.GetGlobalOnCenterLinePoint(xyzs[0]);

                    XYZ xLengthEndXYZ = null;
                    if (xyzs[1].DistanceTo(endXYZ) > xyzs[1].DistanceTo(startXYZ))
                    {
                        xLengthEndXYZ = startXYZ;
                    }
                    else
                    {
                        xLengthEndXYZ = endXYZ;
                    }
                    XYZ vec2 = (xLengthEndXYZ - centerPoint).Normalize();
                    XYZ xLengthCenterPoint = new XYZ();
                    XYZ xLengthEndCenterPoint = new XYZ();
                    xLengthCenterPoint = centerPoint + vec2 * xLength + offSet * XYZ.BasisZ;
                    xLengthEndCenterPoint = xLengthEndXYZ + offSet * XYZ.BasisZ;

                    //在定位点处分割风管
                    IList<Duct> ducts1 = hyDuct.Separate(centerPoint);
                    doc.Regenerate();

                    Duct interDuct = RevitToolsHelp.NewDuct(ducts1[0], centerPoint, xLengthCenterPoint);
                    Duct interDuct1 = RevitToolsHelp.NewDuct(ducts1[1], xLengthCenterPoint, xLengthEndCenterPoint);
                    CopyDuctAllParameter(ducts1[0], interDuct, doc);
                    CopyDuctAllParameter(ducts1[1], interDuct1, doc);

                    PipeExtend<Duct> ductExtend = new PipeExtend<Duct>(interDuct);
                    PipeExtend<Duct> ductExtend1 = new PipeExtend<Duct>(interDuct1);
                    if (ductExtend.IsZAxis() && ductExtend.IsRect() && ductExtend1.IsXAxis())
                    {
                        ductExtend.Rotate90();
                    }
                    else if (ductExtend.IsZAxis() && ductExtend.IsRect() && !ductExtend1.IsYAxis())
                    {
                        double xAxisAngle = ductExtend1.GetXAxisAngle();
                        ductExtend.Rotate(Math.PI / 2 - xAxisAngle);
                    }

                    DuctConnectHelp connectHelp = new DuctConnectHelp();
                    Duct xIs0Duct = null;
                    Duct xNoIs0Duct = null;

                    // Same side test as in the first branch: a negative product keeps ducts1[0],
                    // and otherwise ducts1[1] is kept; the other piece is deleted.
                    double firstX =
                        (((LocationCurve)((Duct)ducts1[0]).Location).Curve.GetEndPoint(0) / 2
                        + ((LocationCurve)((Duct)ducts1[0]).Location).Curve.GetEndPoint(1) / 2
                        - ((LocationCurve)((Duct)interDuct).Location).Curve.GetEndPoint(0)).DotProduct(vec2);
                    double secondX =
                        (((LocationCurve)((Duct)interDuct1).Location).Curve.GetEndPoint(0) / 2
                        + ((LocationCurve)((Duct)interDuct1).Location).Curve.GetEndPoint(1) / 2
                        - ((LocationCurve)((Duct)interDuct).Location).Curve.GetEndPoint(0)).DotProduct(vec2);

                    if ((firstX * secondX) < 0)
                    {
                        xIs0Duct = ducts1[0];
                        xNoIs0Duct = ducts1[1];
                    }
                    else
                    {
                        xIs0Duct = ducts1[1];
                        xNoIs0Duct = ducts1[0];
                    }

                    connectHelp.NewElbowFitting(new List<Duct>() { xIs0Duct, interDuct });
                    connectHelp.NewElbowFitting(new List<Duct>() { interDuct, interDuct1 });
                    doc.Delete(xNoIs0Duct.Id);
                    subTransaction.Commit();
                    doc.Regenerate();
                    isSuccess = true;
                    return isSuccess;
                }

                //如果两个点在同一根管线上
                XYZ startXYZ1 = hyDuct.StartConnector.Origin;
                XYZ endXYZ1 = hyDuct.EndConnector.Origin;
                DuctType ductType1 = hyDuct.Piping.DuctType;
                XYZ centerPoint1 = hyDuct.GetGlobalOnCenterLinePoint(xyzs[0]);
                XYZ centerPoint2 = hyDuct.GetGlobalOnCenterLinePoint(xyzs[1]);

                XYZ vec = (centerPoint2 - centerPoint1).Normalize();
                XYZ firCenter = new XYZ();
                XYZ secCenter = new XYZ();
                // With the points 10 apart, xLength 1 and offSet 1, firCenter lies 1 along from
                // centerPoint1 and 1 up, and secCenter lies 1 back from centerPoint2 and 1 up, so
                // the raised duct spans 8.
                firCenter = centerPoint1 + vec * xLength + offSet * XYZ.BasisZ;
                secCenter = centerPoint2 - vec * xLength + offSet * XYZ.BasisZ;

                // The first cut is made at centerPoint1; the second cut, at centerPoint2, is made
                // on whichever piece still holds that point.
                IList<Duct> ducts2 = hyDuct.Separate(centerPoint1);
                doc.Regenerate();

                PipeExtend<Duct> firstSep = null;
                PipeExtend<Duct> secondSep = null;
                PipeExtend<Duct> thirdSep = null;

                // If centerPoint2 still tests as on hyDuct after the first cut, hyDuct is cut
                // again and ducts2[1] becomes the first outer piece. Otherwise ducts2[1] is cut
                // and ducts2[0] becomes the first outer piece.
                if (hyDuct.IsPointOnPipingCurve(centerPoint2))
                {
                    firstSep = new PipeExtend<Duct>(ducts2[1]);
                    IList<Duct> ducts3 = hyDuct.Separate(centerPoint2);
                    doc.Regenerate();
                    // The test is whether the cut duct still has a connector at one of the
                    // original end points. It decides which piece of ducts3 becomes secondSep,
                    // which the new route is joined to, and which becomes thirdSep, which is
                    // deleted.
                    if (hyDuct.StartConnector.Origin.IsAlmostEqualTo(startXYZ1) ||
                        hyDuct.StartConnector.Origin.IsAlmostEqualTo(endXYZ1) ||
                        hyDuct.EndConnector.Origin.IsAlmostEqualTo(startXYZ1) ||
                        hyDuct.EndConnector.Origin.IsAlmostEqualTo(endXYZ1))
                    {
                        secondSep = new PipeExtend<Duct>(ducts3[0]);
                        thirdSep = new PipeExtend<Duct>(ducts3[1]);
                    }
                    else
                    {
                        secondSep = new PipeExtend<Duct>(ducts3[1]);
                        thirdSep = new PipeExtend<Duct>(ducts3[0]);
                    }

                }
                else
                {
                    PipeExtend<Duct> temSep = new PipeExtend<Duct>(ducts2[1]);
                    firstSep = new PipeExtend<Duct>(ducts2[0]);
                    IList<Duct> ducts3 = temSep.Separate(centerPoint2);
                    doc.Regenerate();
                    // Same choice as above, made on the ducts2[1] piece that was cut at
                    // centerPoint2.
                    if (temSep.StartConnector.Origin.IsAlmostEqualTo(startXYZ1) ||
                        temSep.StartConnector.Origin.IsAlmostEqualTo(endXYZ1) ||
                        temSep.EndConnector.Origin.IsAlmostEqualTo(startXYZ1) ||
                        temSep.EndConnector.Origin.IsAlmostEqualTo(endXYZ1))
                    {
                        secondSep = new PipeExtend<Duct>(ducts3[0]);
                        thirdSep = new PipeExtend<Duct>(ducts3[1]);
                    }
                    else
                    {
                        secondSep = new PipeExtend<Duct>(ducts3[1]);
                        thirdSep = new PipeExtend<Duct>(ducts3[0]);
                    }

                }

                // thirdSep is removed and the model regenerated before the replacement ducts are
                // placed.
                doc.Delete(thirdSep.Piping.Id);
                doc.Regenerate();
                // All three new ducts take their type, size and copied parameters from firstSep.
                Duct firstDuct = RevitToolsHelp.NewDuct(firstSep.Piping, centerPoint1, firCenter);
                Duct secondDuct = RevitToolsHelp.NewDuct(firstSep.Piping, firCenter, secCenter);
                Duct thirdDuct = RevitToolsHelp.NewDuct(firstSep.Piping, secCenter, centerPoint2);

                CopyDuctAllParameter(firstSep.Piping, firstDuct, doc);
                CopyDuctAllParameter(firstSep.Piping, secondDuct, doc);
                CopyDuctAllParameter(firstSep.Piping, thirdDuct, doc);

                doc.Regenerate();
                PipeExtend<Duct> firstPipe = new PipeExtend<Duct>(firstDuct);
                PipeExtend<Duct> secondPipe = new PipeExtend<Duct>(secondDuct);
                PipeExtend<Duct> thirdPipe = new PipeExtend<Duct>(thirdDuct);

                // Only the two sloped ducts are turned, by the same rules as in the single-point
                // branches, and both by the raised duct's angle to X.
                if (firstPipe.IsZAxis() && firstPipe.IsRect() && secondPipe.IsXAxis())
                {
                    firstPipe.Rotate90();
                    thirdPipe.Rotate90();
                }
                else if (firstPipe.IsZAxis() && firstPipe.IsRect() && !secondPipe.IsYAxis())
                {
                    double xAxisAngle = secondPipe.GetXAxisAngle();
                    firstPipe.Rotate(Math.PI / 2 - xAxisAngle);
                    thirdPipe.Rotate(Math.PI / 2 - xAxisAngle);
                }

                doc.Regenerate();
                DuctConnectHelp connectHelp1 = new DuctConnectHelp();
                // Four elbows link, in order: firstSep, the rising duct, the raised duct, the
                // falling duct and secondSep.
                connectHelp1.NewElbowFitting(new List<Duct>() { firstSep.Piping, firstPipe.Piping });
                connectHelp1.NewElbowFitting(new List<Duct>() { firstPipe.Piping, secondPipe.Piping });
                connectHelp1.NewElbowFitting(new List<Duct>() { secondPipe.Piping, thirdPipe.Piping });
                connectHelp1.NewElbowFitting(new List<Duct>() { thirdPipe.Piping, secondSep.Piping });
                doc.Regenerate();
                // Committing here is what stops the finally block from undoing all the splits and
                // new ducts.
                subTransaction.Commit();
                doc.Regenerate();
                isSuccess = true;
                return isSuccess;
            }
            catch (Exception ex)
            {
                isSuccess = false;
                // Any failure is passed on to the caller, and the finally block still rolls back
                // the uncommitted sub-transaction.
                throw ex;
            }
            finally
            {
                if (subTransaction != null)
                {
                    // Early returns made before the start leave subTransaction null, and branches
                    // that committed skip the rollback.
                    if (subTransaction.GetStatus() != TransactionStatus.Committed)
                    {
                        subTransaction.RollBack();
                    }
                }
            }
        }

        /// <summary>
        /// 将风管的所有属性拷贝给目标风管
        /// </summary>
        private void CopyDuctAllParameter(Duct prototype, Duct target, Document doc)
        {
            // Runs in its own sub-transaction, which nests inside the caller's open one. For each
            // writable parameter of target, it reads the parameter with the same definition from
            // prototype and sets it using the matching storage type.
            SubTransaction subTransaction = new SubTransaction(doc);
            subTransaction.Start();
            foreach (Parameter item in target.Parameters)
            {
                switch (item.StorageType)
                {
                    case StorageType.Double:
                        // The elbow rise angle parameter is skipped, so target keeps its own
                        // value.
                        if (item.Id.IntegerValue == (int)BuiltInParameter.RELBOW_RISE_ANGLE)
                        {
                            continue;
                        }
                        if (!item.IsReadOnly)
                        {
                            item.Set(prototype.get_Parameter(item.Definition).AsDouble());
                        }
                        break;
                    case StorageType.ElementId:
                        ElementId elementId1 = item.AsElementId();
                        if (!item.IsReadOnly)
                        {
                            item.Set(prototype.get_Parameter(item.Definition).AsElementId());
                        }
                        break;
                    case StorageType.Integer:
                        if (!item.IsReadOnly)
                        {
                            item.Set(prototype.get_Parameter(item.Definition).AsInteger());
                        }
                        break;
                    case StorageType.String:
                        // String parameters are copied only when they are both writable and
                        // shared; other string parameters keep target's values.
                        if (!item.IsReadOnly && item.IsShared)
                        {
                            item.Set(prototype.get_Parameter(item.Definition).AsString());
                        }
                        break;
                    default:
                        break;
                }
            }
            TransactionStatus transactionStatus = subTransaction.Commit();
            if (transactionStatus == TransactionStatus.RolledBack)
            {
                subTransaction.RollBack();
            }
        }

        /// <summary>
        /// 获取管的偏移高度
        /// </summary>
        private double GetPipeOffsetHeight(Pipe pipe)
        {
            double hyHeight = 0;
            // The offset is read as a raw double, in Revit's internal length unit of feet.
            hyHeight = pipe.get_Parameter(BuiltInParameter.RBS_OFFSET_PARAM).AsDouble();
            return hyHeight;
        }

        /// <summary>
        /// 获取风管的高度（圆形风管为直径）
        /// </summary>
        private double GetDuctElevation(Duct duct)
        {
            double elevation = 0;
            PipeExtend<Duct> hyDuct = new PipeExtend<Duct>(duct);
            // The shape comes from the start connector: a round connector gives the diameter, and
            // any other shape gives the height.
            if (hyDuct.StartConnector.Connector.Shape == ConnectorSharp.Round)
            {
                elevation = duct.Diameter;
            }
            else
            {
                double height = duct.Height;
                elevation = height;
            }
            return elevation;
        }

        /// <summary>
        /// 获取风管的宽度（圆形风管为直径）
        /// </summary>
        private double GetDuctWidth(Duct duct)
        {
            double elevation = 0;
            PipeExtend<Duct> hyDuct = new PipeExtend<Duct>(duct);
            // Same shape test as GetDuctElevation, but a non-round duct gives its width.
            if (hyDuct.StartConnector.Connector.Shape == ConnectorSharp.Round)
            {
                elevation = duct.Diameter;
            }
            else
            {
                double height = duct.Width;
                elevation = height;
            }
            return elevation;
        }

        /// <summary>
        /// 将管道的所有属性拷贝给目标管道
        /// </summary>
        private void CopyPipeAllParameter(Pipe hyPipe, Pipe createPipe, Document doc)
        {
            // Same copy rules as CopyDuctAllParameter, applied to pipes: values are read from
            // hyPipe and written onto createPipe.
            SubTransaction subTransaction = new SubTransaction(doc);
            subTransaction.Start();
            foreach (Parameter item in createPipe.Parameters)
            {
                switch (item.StorageType)
                {
                    case StorageType.Double:
                        if (item.Id.IntegerValue == (int)BuiltInParameter.RELBOW_RISE_ANGLE)
                        {
                            continue;
                        }
                        if (!item.IsReadOnly)
                        {
                            item.Set(hyPipe.get_Parameter(item.Definition).AsDouble());
                        }
                        break;
                    case StorageType.ElementId:
                        ElementId elementId1 = item.AsElementId();
                        if (!item.IsReadOnly)
                        {
                            item.Set(hyPipe.get_Parameter(item.Definition).AsElementId());
                        }
                        break;
                    case StorageType.Integer:
                        if (!item.IsReadOnly)
                        {
                            item.Set(hyPipe.get_Parameter(item.Definition).AsInteger());
                        }
                        break;
                    case StorageType.String:
                        if (!item.IsReadOnly && item.IsShared)
                        {
                            item.Set(hyPipe.get_Parameter(item.Definition).AsString());
                        }
                        break;
                    default:
                        break;
                }
            }
            TransactionStatus transactionStatus = subTransaction.Commit();
            if (transactionStatus == TransactionStatus.RolledBack)
            {
                subTransaction.RollBack();
            }
        }

        /// <summary>
        /// 检查管道的角度是否小于90度或者是可以相连
        /// </summary>
        public PipeExtend<Pipe> CheckPipingsAngleOrCanConnect(PipeExtend<Pipe> hyPipe, PipeExtend<Pipe> hyPipe1, Document doc, ref bool canConn)
        {
            // canConn reports whether hyPipe1 can meet hyPipe. The returned wrapper is the pipe to
            // connect from: either hyPipe1 itself or a new stub.
            PipeExtend<Pipe> canConnPipeExtend = null;
            //如果是平行管道，可以连接
            if (hyPipe.IsParallel(hyPipe1.Piping))
            {
                // Parallel pipes are reported as connectable as they are.
                canConn = true;
                return hyPipe1;
            }

            // xyz is the origin of hyPipe1's free connector, or of the last one if several are
            // free; xyz1 is the other end, taken from whichever connector is not at xyz.
            XYZ xyz = GetConnectorOrigin(((MEPCurve)hyPipe1.Piping).ConnectorManager.UnusedConnectors);
            XYZ xyz1 = hyPipe1.EndConnector.Origin;
            if (xyz1.IsAlmostEqualTo(xyz))
            {
                xyz1 = hyPipe1.StartConnector.Origin;
            }

            //计算非轴点到长边的垂直点
            XYZ projectPoint = hyPipe.GetProject(xyz, true);
            // The projection onto hyPipe is brought to xyz's height, so the vector from xyz toward
            // hyPipe is horizontal.
            XYZ noAxisPointXYZ = new XYZ(projectPoint.X, projectPoint.Y, xyz.Z);
            // AngleTo gives a value from 0 to π between the way toward hyPipe and the way back
            // along hyPipe1.
            double angle = (noAxisPointXYZ - xyz).AngleTo(xyz1 - xyz);
            if (Math.Abs(180 - angle / Math.PI * 180) < 0.1)
            {
                // An angle within 0.1° of 180° means hyPipe1 already points straight at hyPipe, so
                // it can connect as it is.
                canConn = true;
                return hyPipe1;
            }

            if (angle / Math.PI * 180 >= 0 && angle / Math.PI * 180 < 89.9999998)
            {
                // Angles below just under 90°, such as 60°, are reported as not connectable, and
                // nothing is built.
                canConn = false;
                return hyPipe1;
            }

            //不小于90度时构造成90度连接
            canConn = true;
            // From 90° up to just under 180°, a stub ten diameters long is drawn from the free end
            // toward hyPipe; with a diameter of 0.1 the stub is 1 long.
            XYZ movePoint = xyz + hyPipe1.GetDiameter() * (noAxisPointXYZ - xyz).Normalize() * 10;
            Pipe pipe = RevitToolsHelp.NewPipe(hyPipe1.Piping, xyz, movePoint);
            doc.Regenerate();
            // The move and the move back leave the stub where it was placed, with a regenerate
            // before and after.
            ElementTransformUtils.MoveElement(doc, pipe.Id, new XYZ(0.00001, 0.00001, 0.00001));
            ElementTransformUtils.MoveElement(doc, pipe.Id, -1 * new XYZ(0.00001, 0.00001, 0.00001));
            doc.Regenerate();
            PipeExtend<Pipe> hyPipe3 = new PipeExtend<Pipe>(pipe);

            // The elbow joins the connectors of hyPipe1 and of the stub that lie nearest the free
            // end.
            doc.Create.NewElbowFitting(hyPipe1.GetCloseConnector(xyz, false), hyPipe3.GetCloseConnector(xyz, false));
            canConnPipeExtend = new PipeExtend<Pipe>(pipe);
            return canConnPipeExtend;
        }

        /// <summary>
        /// 获取连接器上的唯一点
        /// </summary>
        public XYZ GetConnectorOrigin(ConnectorSet cs)
        {
            // Returns the origin of the last connector the set yields, or null if the set is
            // empty.
            XYZ xyz = null;
            foreach (Connector item in cs)
            {
                xyz = item.Origin;
            }
            return xyz;
        }
    }
}
