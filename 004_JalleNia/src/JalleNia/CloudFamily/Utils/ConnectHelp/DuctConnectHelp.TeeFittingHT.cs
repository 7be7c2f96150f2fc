/*
 * Builds a duct tee fitting from three picked ducts and their pick points, inside a Revit
 * sub-transaction, and adds two thin wrappers that pass round-angle and Y-shaped tee requests to
 * ConnectDuctsByFitting with a fixed last argument of 1. NewTeeFittingHT first validates the
 * input, then finds an insertion point from the axes of duct 0 and duct 2. When the first two
 * picks hit the same duct, it splits that duct there. It picks a family name by the ducts'
 * relation state, places, rotates and moves the instance, then joins the three connector pairs
 * directly or through transition fittings. Failures come back as a null result plus text in
 * connMSG, and any exit before the commit lets the finally block roll back the sub-transaction.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Runtime.CompilerServices;

using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using DBTransform = Autodesk.Revit.DB.Transform;
using System.Linq;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using JalleNia.CloudFamily.Utils.FamilyHelp;

namespace JalleNia.CloudFamily.Utils.ConnectHelp
{
    public partial class DuctConnectHelp
    {
        /// <summary>
        /// 创建一个新风管三通。
        /// </summary>
        /// <param name="ducts">传入参数一</param>
        /// <param name="xyzs">传入参数二</param>
        /// <param name="listName">传入参数三</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FamilyInstance NewTeeFittingHT(IList<Duct> ducts, IList<XYZ> xyzs, List<String> listName, ref string connMSG)
        {
            FamilyInstance newInstance = null;
            // Declared outside the try so the finally block can still see the sub-transaction and
            // roll it back on any early return or exception.
            SubTransaction trans = null;
            // Stays null until the family is placed, so every early return before placement hands
            // back null.
            FamilyInstance HtemInstance = null;
            Document doc = null;
            try
            {
                // Inputs are index-paired: ducts[i] was picked at xyzs[i], so both lists must hold
                // exactly three entries.
                if (ducts.Count != 3 || xyzs.Count != 3)
                {
                    connMSG = "DuctConnect_WrongCount".GetAppStringByKeyOrDefault("参数个数不为三个无法解析。");
                    return HtemInstance;
                }
                doc = ducts[0].Document;
                //准确找到三根管道，分别赋值

                PipeExtend<Duct> HDuctEx0 = new PipeExtend<Duct>(ducts[0], xyzs[0]);
                PipeExtend<Duct> HDuctEx1 = new PipeExtend<Duct>(ducts[1], xyzs[1]);
                PipeExtend<Duct> HDuctEx2 = new PipeExtend<Duct>(ducts[2], xyzs[2]);

                PipeExtend<Duct> Hduct3 = null;
                // Of the possible duplicate picks, only ducts 0 and 1 being the same duct gets
                // past these checks; that case is split further down.
                if (HDuctEx0.Piping.Id.Equals(HDuctEx1.Piping.Id) && HDuctEx0.Piping.Id.Equals(HDuctEx2.Piping.Id))
                {
                    connMSG = "DuctConnect_NoOneToManay".GetAppStringByKeyOrDefault("三个点获取管道不能一样。");
                    return HtemInstance;
                }

                if (HDuctEx0.Piping.Id.Equals(HDuctEx2.Piping.Id))
                {
                    connMSG = "DuctConnect_ExistDuctOnly".GetAppStringByKeyOrDefault("只有两根管道可以创建三通。");
                    return HtemInstance;

                }
                if (HDuctEx1.Piping.Id.Equals(HDuctEx2.Piping.Id))
                {
                    connMSG = "DuctConnect_ExistDuctOnly".GetAppStringByKeyOrDefault("只有两根管道可以创建三通。");
                    return HtemInstance;

                }
                // With no name list, the ducts are passed to NewSomeConnect instead, and null is
                // returned even when that succeeds. For picks A, A, B the list becomes A, B
                // because the repeated second duct is skipped.
                if (listName == null)
                {
                    IList<Duct> connectDucts = new List<Duct>();
                    connectDucts.Add(ducts[0]);
                    if (ducts[0].Id != ducts[1].Id)
                    {
                        connectDucts.Add(ducts[1]);
                    }
                    connectDucts.Add(ducts[2]);
                    NewSomeConnect(connectDucts);
                    return null;
                }
                // Names are indexed by the relation state computed later, so indices 1 and 2 are
                // also read when that state is 1, 2 or any other non-negative value.
                if (listName.Count <= 0)
                {
                    connMSG = "DuctConnect_NoFittingName".GetAppStringByKeyOrDefault("没有三通族名称。");
                    return HtemInstance;
                }
                //找到横着的那根管道并更新。
                var HorizontalH0 = new LineExtend(HDuctEx0.StartConnector.Origin, HDuctEx0.EndConnector.Origin);
                var HorizontalH1 = new LineExtend(HDuctEx2.StartConnector.Origin, HDuctEx2.EndConnector.Origin);
                // The axes of duct 0 and duct 2 are compared here. The request continues when
                // IsVertical holds for them or when the first family name carries the
                // vertical-to-horizontal marker text.
                bool IsHesVertical = HorizontalH0.IsVertical(HorizontalH1.Line);
                if (!(IsHesVertical || listName[0].Contains("竖换横")))
                {
                    connMSG = "DuctConnect_IsHeVertical".GetAppStringByKeyOrDefault("是竖直桶不能创建竖转横三通。");
                    return HtemInstance;
                }
                XYZ HpoS = HDuctEx0.StartConnector.Origin;
                XYZ HpoE = HDuctEx0.EndConnector.Origin;
                // Axis of duct 0, used below to test whether the computed tee point lies on that
                // segment.
                LineExtend lineEx = new LineExtend(HpoS, HpoE);
                XYZ HpoS1 = HDuctEx2.StartConnector.Origin;
                XYZ HpoE1 = HDuctEx2.EndConnector.Origin;
                var l3 = Line.CreateBound(HDuctEx2.StartConnector.Origin, HDuctEx2.EndConnector.Origin);
                // Duct 0 and duct 1 form the run of the tee, so they must be parallel.
                if (!HDuctEx0.IsParallel(HDuctEx1.Piping))
                {
                    connMSG = "DuctConnect_NoParallelDoNot".GetAppStringByKeyOrDefault("两根管道不平行，无法创建三通。");
                    return HtemInstance;
                }
                // The insertion point is derived from the end points of duct 2 and duct 0. It is
                // used both as the family location and as the reference for choosing the nearest
                // connector on each duct.
                XYZ pTest = RevitToolsHelp.GetDLineP(HpoS1, HpoE1, HpoS, HpoE);
                if (pTest == null)
                {
                    connMSG = "DuctConnect_NoCenterPointDoNot".GetAppStringByKeyOrDefault("没找到管道的中心，无法创建三通。");
                    return HtemInstance;
                }
                RotateFamilyHelp rotate = new RotateFamilyHelp();
                // Used twice: to allow splitting a single duct, and to reject extension-line
                // placements when the run connectors do not face each other.
                var IsOnLine = lineEx.IsPointOnLine(pTest);
                //如果选中的是同一根管子，那么就打断 获取不同的两根管子信息
                if (HDuctEx0.Piping.UniqueId == HDuctEx1.Piping.UniqueId)
                {//如果不在线上得报出去不让创建
                    if (!IsOnLine)
                    {
                        connMSG = "DuctConnect_NoOnLineDoNot".GetAppStringByKeyOrDefault("选择的点不在管段上，无法创建三通。");
                        return HtemInstance;
                    }
                    //打断
                    IList<Duct> PipingList1 = new List<Duct>();
                    // The split yields two ducts. Both are moved and the document regenerated so
                    // UpdateDuctListSP sees their updated geometry when ordering them by the first
                    // pick point. Entry 0 becomes the main duct and entry 1 the third branch.
                    PipingList1 = HDuctEx0.Separate(pTest);
                    rotate.MovePiping(PipingList1[0]);
                    rotate.MovePiping(PipingList1[1]);
                    doc.Regenerate();
                    var ductList1 = UpdateDuctListSP(PipingList1, xyzs[0]);
                    HDuctEx0 = new PipeExtend<Duct>(ductList1[0]);
                    Hduct3 = new PipeExtend<Duct>(ductList1[1]);
                }
                else
                {
                    // Distinct ducts: duct 1 becomes the other run duct and keeps its own pick
                    // point.
                    Hduct3 = new PipeExtend<Duct>(HDuctEx1.Piping, HDuctEx1.GlobalPoint);
                }
                //开始计算值传进去
                Connector ConnnectorH0 = HDuctEx0.GetCloseConnector(pTest, false);
                Connector ConnnectorH1 = Hduct3.GetCloseConnector(pTest, false);
                Connector ConnnectorH2 = HDuctEx2.GetCloseConnector(pTest, false);
                // If the two run connectors are not opposite within 0.0005, a point outside duct
                // 0's segment is rejected. An off-segment point is only accepted when the run ends
                // face each other.
                if (!ConnnectorH0.CoordinateSystem.BasisZ.IsAlmostEqualTo(-1 * ConnnectorH1.CoordinateSystem.BasisZ, 0.0005))
                {//如果不是反方向接上去，
                    if (!IsOnLine)
                    {
                        connMSG = "DuctConnect_NoInationLineDo".GetAppStringByKeyOrDefault("选择的点不能在管段的延长线上，无法创建三通。");
                        return HtemInstance;
                    }
                }
                string name = "";
                // The state selects the family: -1 aborts, 0, 1 and 2 pick names 0, 1 and 2, and
                // any other value falls back to name 1.
                var checkState = HDuctEx0.CheckDuctsRelation(HDuctEx0.Piping, HDuctEx2.Piping);
                if (checkState == -1)
                {
                    connMSG = "DuctConnect_AllThreeDuctsNotTouch".GetAppStringByKeyOrDefault("所有管道不相连。");
                    return HtemInstance;
                }
                else if (checkState == 0) name = listName[0];
                else if (checkState == 1) name = listName[1];
                else if (checkState == 2) name = listName[2];
                else name = listName[1];
                string message = "";
                ConnectDuctManage HDuctConnect = new ConnectDuctManage();
                //名称  doc
                FamilySymbol svHtem = HDuctConnect.GetFamilySymbol(name, doc, ref message);
                if (svHtem == null)
                {
                    if (!string.IsNullOrEmpty(message))
                    {
                        connMSG = message;
                        return HtemInstance;
                    }
                    connMSG = "DuctConnect_NoUseThisName".GetAppStringByKeyOrDefault("没有找到这个族无法放置。");
                    return HtemInstance;
                }
                ConnectHelper sunConnnect3Help = new ConnectHelper();
                //使用subTransaction进行放置完成连接
                trans = new SubTransaction(doc);
                trans.Start();
                // Revit requires a symbol to be active before an instance of it can be created.
                if (!svHtem.IsActive) { svHtem.Activate(); }
                Level level = RevitToolsHelp.GetLevelClose(doc.ActiveView.GenLevel, pTest, doc);
                HtemInstance = doc.Create.NewFamilyInstance(pTest, svHtem, level, StructuralType.NonStructural);
                // Regenerating makes the new instance's connectors available with current
                // positions for the location checks that follow.
                doc.Regenerate();
                //将两根管子连接在对应的族上面
                int mNum = CheckFamilyConnLocation(HtemInstance, HDuctEx0.Piping, 1, false, false);
                if (mNum != 1 && mNum != 0)
                {
                    connMSG = "DuctConnect_DoNotHaoPutInEnd".GetAppStringByKeyOrDefault("风管不能放在风管末尾。");
                    return null;
                }
                mNum = CheckFamilyConnLocation(HtemInstance, HDuctEx2.Piping, 3, false, false);
                if (mNum != 1 && mNum != 0)
                {
                    connMSG = "DuctConnect_DoNotHaoPutInEnd".GetAppStringByKeyOrDefault("风管不能放在风管末尾。");
                    return null;
                }
                // The result is in degrees, from 0 to 180. For example, BasisZ (1,0,0) on duct 0
                // against (0,1,0) on duct 2 compares (1,0,0) with (0,-1,0), which gives 90.
                double agTest = ConnnectorH0.CoordinateSystem.BasisZ.AngleTo(-ConnnectorH2.CoordinateSystem.BasisZ) * (180 / Math.PI);
                // For the vertical-to-horizontal family, the angle must lie between 25 and 90
                // inclusive.
                if (name.Contains("竖换横") && (agTest > 90 || agTest < 25))
                {
                    connMSG = "DuctConnect_NoChuizhuan".GetAppStringByKeyOrDefault("创建竖转横三通角度不正确。");
                    return null;
                }
                //根据角度反向旋转两个风管建族的角度 设定转动角度  将建立的族进行旋转
                RotateFamilyByAngle(HtemInstance, agTest * Math.PI / 180, 2, 1);
                //移动族
                var cTest = sunConnnect3Help.GetTeeMainConnector(HtemInstance);
                var ToCconnectorTest = sunConnnect3Help.GetTeeOutConnector(HtemInstance, cTest.CoordinateSystem.BasisZ);
                var ToCconnect = sunConnnect3Help.GetTeeSideConnector(HtemInstance, cTest.CoordinateSystem.BasisZ);
                //主风管0.05
                rotate.MoveFamilyInstance(HtemInstance, cTest.CoordinateSystem.BasisZ * 0.050);
                //旋转得正对 
                Line RotateOutSide = Line.CreateBound(pTest, pTest + new XYZ(1, 0, 0));
                RotateOutSide.MakeUnbound();
                double dAngle = Math.PI;
                // A quarter turn, pi/2, about a horizontal X-direction axis through the tee point.
                ElementTransformUtils.RotateElement(doc, HtemInstance.Id, RotateOutSide, dAngle / 2);
                doc.Regenerate();
                //主管道方向有可能不对
                RotateOutSide = Line.CreateBound(pTest, pTest + new XYZ(0, 0, 1));
                RotateOutSide.MakeUnbound();
                dAngle = 0;
                if (cTest != null && ConnnectorH0 != null)
                {
                    if (!cTest.CoordinateSystem.BasisZ.IsAlmostEqualTo(-ConnnectorH0.CoordinateSystem.BasisZ))
                    {
                        dAngle = ConnnectorH0.CoordinateSystem.BasisZ.AngleTo(-cTest.CoordinateSystem.BasisZ);
                    }
                }
                // If the first turn by dAngle went the wrong way, the extra 2π−2·dAngle makes the
                // net turn −dAngle. For example, with dAngle 0.5 the total is 2π−0.5, which is the
                // same as −0.5.
                if (dAngle > 0.0001)
                {
                    ElementTransformUtils.RotateElement(doc, HtemInstance.Id, RotateOutSide, dAngle);
                    doc.Regenerate();
                    if (!ConnnectorH0.CoordinateSystem.BasisZ.IsAlmostEqualTo(-cTest.CoordinateSystem.BasisZ))
                    {
                        ElementTransformUtils.RotateElement(doc, HtemInstance.Id, RotateOutSide, 2 * Math.PI - 2 * dAngle);
                        doc.Regenerate();
                    }
                }
                // Also returns null when connMSG already held text on entry, since nothing in this
                // method sets it on the success path.
                if (!string.IsNullOrEmpty(connMSG)) { return null; }
                // When the side connector cannot meet duct 2's connector, UpdateD3ArrayByOrret
                // recomputes the connectors, and may replace the instance through ref. It returns
                // them in the order main, out, side.
                int mLocation = HDuctEx0.CheckConnLocation(ToCconnect, ConnnectorH2);
                if (mLocation != 1 && mLocation != 0)
                {
                    //更新为旋转后在调用一次
                    var connLists = UpdateD3ArrayByOrret(cTest, ConnnectorH1, ConnnectorH2, ref HtemInstance);
                    if (connLists.Count <= 0)
                    {
                        connMSG = "DuctConnect_NoConnectHtem".GetAppStringByKeyOrDefault("三通没有放到中间无法正常连接");
                        return null;
                    }
                    ToCconnectorTest = connLists[1];
                    cTest = connLists[0];
                    ToCconnect = connLists[2];
                }
                // The check is repeated because the connectors may have changed; -1 and -2 abort.
                mLocation = HDuctEx0.CheckConnLocation(ToCconnect, ConnnectorH2);
                if (mLocation == -1)
                {
                    connMSG = "DuctConnect_FamilyInRangHtem".GetAppStringByKeyOrDefault("三通没有连接补助风管规格无法正常连接");
                    return null;
                }
                if (mLocation == -2)
                {
                    connMSG = "DuctConnect_DuctNniInRangHtem".GetAppStringByKeyOrDefault("有风管已经连接");
                    return null;
                }

                Duct newDuct = null;
                FamilyInstance transInstance = null;
                Connector conector = null, conector_1 = null;

                // The main tee connector is always joined directly to duct 0's end, and then the
                // reduce-fitting settings are applied to all three ducts.
                ConnnectorH0.ConnectTo(cTest);
                var reduceDucts = new List<Duct> { HDuctEx0.Piping, HDuctEx2.Piping, Hduct3.Piping };
                HDuctConnect.SetDuctReduceFitting(reduceDucts);

                // Result 1 allows a direct joint. Otherwise a temporary duct from ChangeDuct
                // supplies a connector matching the tee side, and a transition is built between it
                // and duct 2.
                if (mLocation == 1)
                {
                    ConnnectorH2.ConnectTo(ToCconnect);
                }
                else
                {
                    conector = ChangeDuct(HDuctEx2.Piping, ToCconnect, ref newDuct);
                    transInstance = doc.Create.NewTransitionFitting(conector, ConnnectorH2);
                    // The temporary duct is deleted and the document regenerated before searching
                    // again. The tee and transition connectors found near each other are then
                    // joined, which closes the gap the deleted duct leaves.
                    doc.Delete(newDuct.Id);
                    doc.Regenerate();
                    conector = GetPolyPointConnectors(HtemInstance, ConnnectorH2);
                    conector_1 = GetPolyPointConnectors(transInstance, ToCconnect);
                    if (conector != null && conector_1 != null)
                    {
                        conector.ConnectTo(conector_1);
                    }
                }
                // The remaining run end uses the same scheme. Result 1 with IsAppDistance true
                // connects directly; result 1 otherwise, or result 0, goes through a transition;
                // any other result aborts.
                int mLocation1 = HDuctEx0.CheckConnLocation(ConnnectorH1, ToCconnectorTest);
                if (mLocation1 == 1)
                {
                    bool state = IsAppDistance(ConnnectorH1, ToCconnectorTest);
                    if (state)
                    {
                        ConnnectorH1.ConnectTo(ToCconnectorTest);
                    }
                    else
                    {
                        conector = ChangeDuct(HDuctEx0.Piping, ToCconnectorTest, ref newDuct);
                        transInstance = doc.Create.NewTransitionFitting(conector, ConnnectorH1);
                        doc.Delete(newDuct.Id);
                        doc.Regenerate();
                        conector = GetPolyPointConnectors(HtemInstance, ConnnectorH1);
                        conector_1 = GetPolyPointConnectors(transInstance, ToCconnectorTest);
                        if (conector != null && conector_1 != null)
                        {
                            conector.ConnectTo(conector_1);
                        }
                    }
                }
                else if (mLocation1 == 0)
                {
                    conector = ChangeDuct(HDuctEx0.Piping, ToCconnectorTest, ref newDuct);
                    transInstance = doc.Create.NewTransitionFitting(conector, ConnnectorH1);
                    doc.Delete(newDuct.Id);
                    doc.Regenerate();
                    conector = GetPolyPointConnectors(HtemInstance, ConnnectorH1);
                    conector_1 = GetPolyPointConnectors(transInstance, ToCconnectorTest);
                    if (conector != null && conector_1 != null)
                    {
                        conector.ConnectTo(conector_1);
                    }
                }
                else
                {
                    connMSG = "DuctConnect_NoMoveConnect".GetAppStringByKeyOrDefault("正在移动连接");
                    return null;
                }
                // Half the width or diameter of duct 2 is used for positions 1 and 2, and half of
                // duct 0's is used for position 3.
                double ipd = RevitToolsHelp.GetDuctWidthorDiameter(HDuctEx2.Piping) / 2;
                double ipd1 = RevitToolsHelp.GetDuctWidthorDiameter(HDuctEx0.Piping) / 2;
                SetOutSetPosByRissterFitting(HtemInstance, ipd, 1);
                SetOutSetPosByRissterFitting(HtemInstance, ipd, 2);
                SetOutSetPosByRissterFitting(HtemInstance, ipd1, 3);
                // All three ducts are moved and the document regenerated so the final geometry is
                // settled before the commit.
                rotate.MovePiping(HDuctEx0.Piping);
                rotate.MovePiping(HDuctEx2.Piping);
                rotate.MovePiping(Hduct3.Piping);
                doc.Regenerate();
                newInstance = HtemInstance;
                // After the commit, the finally block sees the Committed status and skips the
                // rollback.
                trans.Commit();
                return newInstance;
            }
            catch (Exception ex)
            {
                newInstance = null;
                // The exception propagates to the caller, and the finally block still rolls back
                // the uncommitted sub-transaction.
                throw ex;
            }
            finally
            {
                if (trans != null)
                {
                    //成功执行过直接销毁
                    TransactionStatus transactionStatus = trans.GetStatus();
                    // Only a sub-transaction that was started and not committed is rolled back; if
                    // trans was never created, there is nothing to undo.
                    if (TransactionStatus.Committed != transactionStatus)
                    {
                        trans.RollBack();
                    }
                }
            }
        }

        /// <summary>
        /// Delegates to ConnectDuctsByFitting, passing 1 as the extra final argument.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsConnecteddByRoundAngleTee(IList<Duct> ducts, IList<XYZ> xyzs, string fittingName, ref string connMSG)
        {
            ConnectDuctsByFitting connectDucts = new ConnectDuctsByFitting();
            return connectDucts.IsConnecteddByRoundAngleTee(ducts, xyzs, fittingName, ref connMSG, 1);
        }

        /// <summary>
        /// Same delegation for Y-shaped tees, also with 1 as the final argument.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsConnecteddByYShapeTee(IList<Duct> ducts, IList<XYZ> xyzs, string fittingName, ref string connMSG)
        {
            ConnectDuctsByFitting connectDucts = new ConnectDuctsByFitting();
            return connectDucts.IsConnecteddByYShapeTee(ducts, xyzs, fittingName, ref connMSG, 1);
        }
    }
}
