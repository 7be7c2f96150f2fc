/*
 * Joins three ducts with a tee fitting placed where the first duct's line meets the third's, all
 * inside one Revit sub-transaction. NewTeeFittingF first checks the ducts and their geometry, and
 * splits the third duct at the meeting point when the second and third are the same element. It
 * then loads the named family symbol, places and rotates an instance, and connects duct 1 to its
 * main connector and the other two ducts to its outlets, adding transition fittings where a direct
 * join is not possible. Any rejection sets connMSG and returns null, and the finally block rolls
 * back everything not yet committed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using JalleNia.CloudFamily.Utils.FamilyHelp;
using JalleNia.CloudFamily.Utils.MepCurveHelp;

namespace JalleNia.CloudFamily.Utils.ConnectHelp
{
    public partial class DuctConnectHelp
    {
        /// <summary>
        /// Returns the placed tee, or null with a reason in connMSG. ducts and xyzs must each hold
        /// three items paired by index, and order matters: duct 1 meets the main connector, while
        /// ducts 2 and 3 meet the two outlets.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FamilyInstance NewTeeFittingF(IList<Duct> ducts, IList<XYZ> xyzs, string fittingName, ref string connMSG)
        {
            FamilyInstance retfitting = null;
            SubTransaction sta = null;
            // Every failure return hands back inssym, which stays null throughout.
            FamilyInstance inssym = null;
            Document doc = null;
            try
            {
                // This is checked first because the three PipeExtend wrappers below index both
                // lists at 0 to 2.
                if (ducts.Count != 3 || xyzs.Count != 3)
                {
                    connMSG = "管道数量与连接点数量不一致";
                    return inssym;
                }

                doc = ducts[0].Document;
                PipeExtend<Duct> ductExtend1 = new PipeExtend<Duct>(ducts[0], xyzs[0]);
                PipeExtend<Duct> ductExtend2 = new PipeExtend<Duct>(ducts[1], xyzs[1]);
                PipeExtend<Duct> ductExtend3 = new PipeExtend<Duct>(ducts[2], xyzs[2]); ;

                PipeExtend<Duct> pe = null;
                // Only an empty name is rejected here; a null name passes this check and reaches
                // GetFamilySymbol.
                if (fittingName=="")
                {
                    connMSG = "变径类型不能为空";
                    return inssym;
                }
                ////3个Id全相同
                if (ductExtend1.Piping.Id.Equals(ductExtend2.Piping.Id) && ductExtend1.Piping.Id.Equals(ductExtend3.Piping.Id))
                {
                    connMSG = "链接管道不能为同一个族实例";
                    return inssym;
                }

                // Duct 1 must differ from both other ducts, but ducts 2 and 3 may be the same
                // element, which is handled by splitting further down.
                if (ductExtend1.Piping.Id.Equals(ductExtend3.Piping.Id))
                {
                    connMSG = "不能选择连续的管道，需按底-中-高的顺序";
                    return inssym;
                }
               
                if (ductExtend1.Piping.Id.Equals(ductExtend2.Piping.Id))
                {
                    connMSG = "链接管道应在同一水平线";
                    return inssym;
                }

                // Each line runs between a duct's start and end connector origins, so the checks
                // use the connector ends.
                XYZ st1 = ductExtend1.StartConnector.Origin;
                XYZ ed1 = ductExtend1.EndConnector.Origin;
                LineExtend Line1 = new LineExtend(st1, ed1);

                XYZ st2 = ductExtend2.StartConnector.Origin;
                XYZ ed2 = ductExtend2.EndConnector.Origin;
                Line Line2 = Line.CreateBound(st2, ed2);

                XYZ st3 = ductExtend3.StartConnector.Origin;
                XYZ ed3 = ductExtend3.EndConnector.Origin;
                LineExtend Line3 = new LineExtend(st3, ed3);

                // Both checks compare against duct 1 only; the alignment of ducts 2 and 3 is
                // tested later through their connector directions.
                if (!Line1.IsVertical(Line3.Line))
                {
                    connMSG = "管道1与管道3应垂直";
                    return inssym;
                }
                if (!Line1.IsVertical(Line2))
                {
                    connMSG = "管道1与管道2应垂直";
                    return inssym;
                }

                //交点
                XYZ intePoint = RevitToolsHelp.GetDLineP(st3, ed3, st1, ed1);

                // GetDLineP is called in both argument orders. intePoint is used for placement and
                // for picking connectors, and fitp is the split point. A null from either call
                // means no usable meeting point, so the call is refused.
                XYZ fitp = RevitToolsHelp.GetDLineP(st1, ed1, st3, ed3);
                if (intePoint == null || fitp == null)
                {
                    connMSG = "获取两管道相交的点为空间点，计算不支持";
                    return inssym;
                }

                // feil only matters when ducts 2 and 3 are one element, because the split point
                // must lie on that duct for Separate to cut it.
                bool feil = Line3.IsPointOnLine(fitp);
                //重复管道
                if (ductExtend3.Piping.UniqueId == ductExtend2.Piping.UniqueId)
                {
                    if (!feil)
                    {
                        connMSG = "选择的管道与交点在同一条线上";
                        return inssym;
                    }
                    IList<Duct> des = new List<Duct>();
                    // The split is made inside the sub-transaction so a later rejection undoes it.
                    sta = new SubTransaction(doc);
                    sta.Start();
                    des = ductExtend3.Separate(fitp);
                    // Separate returns two halves: des[1] becomes the middle duct pe and des[0]
                    // replaces duct 3, both wrapped with duct 2's GlobalPoint.
                    pe = new PipeExtend<Duct>(des[1], ductExtend2.GlobalPoint);
                    ductExtend3 = new PipeExtend<Duct>(des[0], ductExtend2.GlobalPoint);
                    
                    // Regenerating lets the halves' new connector origins be read by
                    // GetCloseConnector below.
                    doc.Regenerate();
                }
                else { pe = new PipeExtend<Duct>(ductExtend2.Piping, ductExtend2.GlobalPoint); }
                
                 // From here on, pe stands for duct 2 or its split-off half, and each connector is
                 // the end of its duct nearest intePoint.
                 Connector ductCn =ductExtend1.GetCloseConnector(intePoint, false);
                Connector pipeCn2 =pe.GetCloseConnector(intePoint, false);
                Connector pipeCn3 =ductExtend3.GetCloseConnector(intePoint, false);

                // Ducts 2 and 3 pass straight through the tee, so their facing ends must point in
                // opposite directions, within a tolerance of 0.0005.
                if (!pipeCn3.CoordinateSystem.BasisZ.IsAlmostEqualTo(-1 * pipeCn2.CoordinateSystem.BasisZ, 0.0005))
                {  
                    connMSG = "管道3与管道2的法向量非相反.";
                    return inssym;
                }

                //检查管道的大小关系
                string sym = fittingName;
                // A result of -1 from CheckDuctsRelation for ducts 1 and 3 stops the call before
                // anything is placed.
                int cr = ductExtend1.CheckDuctsRelation(ductExtend1.Piping, ductExtend3.Piping);
                if (cr == -1)
                {
                    connMSG = "请检测管道的大小关系，接口加载时会出现不沿着Z旋转.";
                    return inssym;
                }

                //寻找变径族
                string msg = "";
                ConnectDuctManage ct = new ConnectDuctManage();
                // GetFamilySymbol may return null with or without a message; its own message is
                // preferred over the generic one.
                FamilySymbol fs = ct.GetFamilySymbol(sym, doc, ref msg);
                if (fs == null)
                {
                    if (!string.IsNullOrEmpty(msg))
                    {
                        connMSG = msg;
                        return inssym;
                    }
                    connMSG = "变径族加载失败~~~ 检测族管理类_橙子Pipe_ ";
                    return inssym;
                }

                //如果没报错继续
                ConnectHelper cth = new ConnectHelper();
                
                //开启子事务
                if (sta == null)
                {
                    // The sub-transaction is opened here only if the split branch has not already
                    // opened it. One sub-transaction then covers both the split and the placement,
                    // so a single rollback in finally undoes both.
                    sta = new SubTransaction(doc);
                    sta.Start();
                }
                RotateFamilyHelp rh = new RotateFamilyHelp();
                // A family symbol must be active before NewFamilyInstance can place it.
                if (!fs.IsActive)
                {
                    fs.Activate();
                }
                Level le = RevitToolsHelp.GetLevelClose(doc.ActiveView.GenLevel, intePoint, doc);
                FamilyInstance symIns = doc.Create.NewFamilyInstance(intePoint, fs, le, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                // Regenerating makes the new instance's connectors available before they are
                // checked.
                doc.Regenerate();
                // CheckFittingConnector runs for slots 1, 2 and 3 against duct 1, pe and duct 3 in
                // turn; only 0 or 1 lets placement continue.
                int px = CheckFittingConnector(symIns, ductExtend1.Piping, 1, false, false);
                if (px != 0 && px != 1)
                {
                    connMSG = "管道与变径无法连接此错误可忽略";
                    return inssym;
                }
                px = CheckFittingConnector(symIns, pe.Piping, 2, false, false);
                if (px != 0 && px != 1)
                {
                    connMSG = "此错误可忽略~~~ 管道与变径异常 请检查链接管道与中间的管道的管径大小是否相同..";
                    return inssym;
                }
                px = CheckFittingConnector(symIns, ductExtend3.Piping, 3, false, false);
                if (px != 0 && px != 1)
                {
                    connMSG = "管道与变径无法连接此错误可忽略";
                    return inssym;
                }

                // The outlets are picked by the directions passed in: cnOut1 for (0,-1,0) and
                // cnOut2 for (0,1,0), later matched to ducts 2 and 3.
                Connector cnMain = cth.GetTeeMainConnector(symIns);
                Connector cnOut1 = cth.GetTeeOutConnector(symIns, new XYZ(0, -1, 0));
                Connector cnOut2 = cth.GetTeeOutConnector(symIns, new XYZ(0, 1, 0));
                //移动相应的变径族实例，防止已经安装好的管道防止
                rh.MoveFamilyInstance(symIns, cnMain.CoordinateSystem.BasisZ * 0.05);

                // The rotation axis is an unbound vertical line through intePoint, so every
                // rotation below stays in plan.
                Line axis = Line.CreateBound(intePoint, intePoint + new XYZ(0, 0, 1));
                axis.MakeUnbound();

                double angle1 = 0;
                if (cnMain != null && ductCn != null)
                {
                    // angle1 stays 0, and nothing is rotated, when either connector is null or the
                    // main connector already faces duct 1.
                    if (!cnMain.CoordinateSystem.BasisZ.IsAlmostEqualTo(-ductCn.CoordinateSystem.BasisZ))
                    {
                        angle1 = ductCn.CoordinateSystem.BasisZ.AngleTo(-cnMain.CoordinateSystem.BasisZ);
                    }
                }
                // AngleTo returns an unsigned angle, so the first turn may go the wrong way. The
                // second turn of 2π − 2·angle1 brings the total to 2π − angle1, the same as
                // turning −angle1. For example, with angle1 = π/2 the fitting turns 90°, then 180°
                // more, ending at 270°, which equals −90°.
                if (angle1 > 0.0001)
                {
                    ElementTransformUtils.RotateElement(doc, symIns.Id, axis, angle1);
                    doc.Regenerate();
                    if (!ductCn.CoordinateSystem.BasisZ.IsAlmostEqualTo(-cnMain.CoordinateSystem.BasisZ))
                    {
                        ElementTransformUtils.RotateElement(doc, symIns.Id, axis, 2 * Math.PI - 2 * angle1);
                        doc.Regenerate();
                    }
                }
                // On the success path nothing above writes connMSG, so a non-empty value here
                // comes from the caller and ends the call before any connection is made.
                if (!string.IsNullOrEmpty(connMSG))
                {
                    return inssym;
                }
                // Any result other than 0 or 1 first tries Rotateafamilyinstance. An empty result
                // list ends the call; otherwise rs[0], rs[1] and rs[2] replace the main connector,
                // cnOut1 and cnOut2.
                int poi2 = ductExtend1.CheckConnLocation(cnOut2, pipeCn3);
                if (poi2 != 1 && poi2 != 0)
                {
                    IList<Connector> rs = Rotateafamilyinstance(cnMain, pipeCn2, pipeCn3, ref symIns);
                    if (!(rs.Count > 0))
                    {
                        connMSG = "管道3能链接使用族反转，程序反转失败.";
                        return inssym;
                    }

                    cnOut1 = rs[1];
                    cnMain = rs[0];
                    cnOut2 = rs[2];
                }
                // The check is repeated on the possibly replaced cnOut2. Results -1 and -2 end the
                // call, and only 1 can lead to a direct join for duct 3.
                poi2 = ductExtend1.CheckConnLocation(cnOut2, pipeCn3);
                if (poi2 == -1)
                {
                    connMSG = "程序旋转时出错管道3和管道2的连接处管径不一致.";
                    return inssym;
                }
                if (poi2 == -2)
                {
                    connMSG = "程序无法判断管道3变径接口断开处.";
                    return inssym;
                }
                Connector pc2 = null;
                Duct duBack = null;
                FamilyInstance tfit = null;
                Connector conN1 = null;
                Connector conN2 = null;

                //不论哪一个管道，此处先链接管道1-->3变径主出口的管道，先进行管道1->3的被动变径链接
                ductCn.ConnectTo(cnMain);
                // Regenerating applies the duct 1 join in the model before MovePiping and
                // SetDuctReduceFitting act on the three ducts.
                doc.Regenerate();
                rh.MovePiping(ductExtend1.Piping);
                List<Duct> ds = new List<Duct>();
                ds.Add(ductExtend1.Piping);
                ds.Add(ductExtend3.Piping);
                ds.Add(pe.Piping);
                ct.SetDuctReduceFitting(ds);
                if (poi2 == 1)
                {   //由下往上3-2管道 变径的时候
                    // Even when poi2 is 1, a direct join needs CanConnectDirectly; otherwise the
                    // same transition route as the else branch is used.
                    if (CanConnectDirectly(cnOut2, pipeCn3))
                    {
                        pipeCn3.ConnectTo(cnOut2);
                    }
                    else
                    {   //检查两个管道的管径大小
                        // GetClosingConnector returns a connector from pe.Piping near cnOut2 and
                        // hands back a duct through duBack. A transition fitting is made from that
                        // connector to duct 3's end, and duBack is deleted. The tee and the
                        // transition are then joined at the connectors SearchConnectorLocation
                        // finds, and stay unjoined if either is null.
                        pc2 = GetClosingConnector(pe.Piping, cnOut2, ref duBack);
                        tfit = doc.Create.NewTransitionFitting(pc2, pipeCn3);
                        doc.Delete(duBack.Id);
                        doc.Regenerate();
                        conN1 = SearchConnectorLocation(symIns, pipeCn3);
                        conN2 = SearchConnectorLocation(tfit, cnOut2);
                        if (conN1 != null && conN2 != null)
                        {
                            conN1.ConnectTo(conN2);
                        }
                    }
                }
                else
                {
                    // This is the same transition route, taken for a poi2 of 0 or for any other
                    // value not rejected above.
                    pc2 = GetClosingConnector(pe.Piping, cnOut2, ref duBack);
                    tfit = doc.Create.NewTransitionFitting(pc2, pipeCn3);
                    doc.Delete(duBack.Id);
                    doc.Regenerate();
                    conN1 = SearchConnectorLocation(symIns, pipeCn3);
                    conN2 = SearchConnectorLocation(tfit, cnOut2);
                    if (conN1 != null && conN2 != null)
                    {
                        conN1.ConnectTo(conN2);
                    }
                }
                //管道2的变径后端连接
                int poi = ductExtend1.CheckConnLocation(pipeCn2, cnOut1);
                // Duct 2 is treated the same way on cnOut1: 1 joins directly, 0 goes through a
                // transition fitting, and anything else ends the call so the finally block rolls
                // back.
                if (poi == 1)
                {
                    pipeCn2.ConnectTo(cnOut1);
                }
                else if (poi == 0)
                {
                    pc2 = GetClosingConnector(pe.Piping, cnOut1, ref duBack);
                    tfit = doc.Create.NewTransitionFitting(pc2, pipeCn2);
                    doc.Delete(duBack.Id);
                    doc.Regenerate();
                    conN1 = SearchConnectorLocation(symIns, pipeCn2);
                    conN2 = SearchConnectorLocation(tfit, cnOut1);
                    if (conN1 != null && conN2 != null) { conN1.ConnectTo(conN2); }
                }
                else
                {
                    connMSG = "程序无法判断管道2与变径的连接位置.";
                    return inssym;
                }

                // The tee's location value is taken from duct 3 and pe.
                SetLocationValue(symIns, GetLocationValue(ductExtend3.Piping, pe.Piping));

                //变径族参数的设置
                double f1 = ductExtend3.GetDiameter() / 2;
                // Radii are half of GetDiameter. Slots 1 and 2 take duct 3's radius and slot 3
                // takes duct 1's; for example, a duct 3 diameter of 0.5 gives 0.25 on slots 1 and
                // 2.
                double f2 = ductExtend1.GetDiameter() / 2;
                SetConnectorRadius(symIns, f1, 1);
                SetConnectorRadius(symIns, f1, 2);
                SetConnectorRadius(symIns, f2, 3);
                // MovePiping runs on all three ducts after resizing, and one Regenerate follows
                // before the commit.
                rh.MovePiping(ductExtend1.Piping);
                rh.MovePiping(ductExtend3.Piping);
                rh.MovePiping(pe.Piping);
                doc.Regenerate();

                // The commit is the only step that keeps the work; after it, the finally block
                // sees Committed and skips the rollback.
                retfitting = symIns;
                ////释放子事务
                sta.Commit();
                return retfitting;

            }
            catch (Exception ex)
            {
                // The exception is rethrown, and the finally block still rolls back any
                // uncommitted sub-transaction.
                retfitting = null;
                throw ex;
            }
            finally
            {
                //事务回滚
                if (inssym != null)
                {
                    doc.Delete(inssym.Id);
                }
                // Every early return after the sub-transaction starts reaches this point with it
                // still open. The split, the placed instance, the rotations and any transition
                // fittings are then rolled back together. sta is null if the call failed before
                // any sub-transaction started.
                if (sta != null)
                {
                    TransactionStatus t = sta.GetStatus();
                    if (TransactionStatus.Committed != t)
                    {
                        sta.RollBack();
                    }
                }
            }
          

        }

        
    }
}
