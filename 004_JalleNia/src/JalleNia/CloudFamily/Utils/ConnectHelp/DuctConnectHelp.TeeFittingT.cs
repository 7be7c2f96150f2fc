/*
 * Joins three picked ducts with a tee family instance inside a Revit sub-transaction, and returns
 * the placed fitting, or null with a reason written to connMSG. NewTeeFittingT validates the
 * selection and finds the junction from the third duct's line against the first. It can split one
 * through duct at that point, then places, sizes and turns the tee about a vertical axis, and
 * joins each duct directly or through a transition fitting. NewTeeFittingHT uses the same checks
 * and placement, but stands the tee up with a quarter turn about the X direction and joins all
 * three ducts directly. Both need an open Transaction for their sub-transaction, and they roll it
 * back on any exit that comes after Start but before Commit.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Utils.FamilyHelp;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using System;
using System.Collections.Generic;
using JalleNia.CloudFamily.RevitAPI2016;

namespace JalleNia.CloudFamily.Utils.ConnectHelp
{
    public partial class DuctConnectHelp
    {
        /// <summary>
        /// ducts[0] and ducts[1] are the two through ducts and ducts[2] is the branch, with xyzs
        /// holding the matching pick points. When the first two are the same element, that duct is
        /// split at the junction. Every failure returns null with a message, while a null
        /// fittingName hands the ducts to NewSomeConnect and returns null with no message.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public FamilyInstance NewTeeFittingT(IList<Duct> ducts, IList<XYZ> xyzs, string fittingName, ref string connMSG)
        {
            // newTap is set only just before Commit, and familyInstance is never assigned in the
            // body, so every early return gives null.
            FamilyInstance newTap = null;
            // Declared outside the try so the finally block can roll back a sub-transaction that
            // was started but not committed.
            SubTransaction m_SubTransaction = null;
            FamilyInstance familyInstance = null;
            Document doc = null;
            try
            {
                #region 判断
                // Both lists must hold exactly three entries, because the index reads below depend
                // on it.
                if (ducts.Count != 3 || xyzs.Count != 3)
                {
                    connMSG = "管道错误,请检测该连接所选管道数量是否为3";
                    return familyInstance;
                }
                doc = ducts[0].Document;
                PipeExtend<Duct> d1 = new PipeExtend<Duct>(ducts[0], xyzs[0]);
                PipeExtend<Duct> d2 = new PipeExtend<Duct>(ducts[1], xyzs[1]);
                PipeExtend<Duct> d3 = new PipeExtend<Duct>(ducts[2], xyzs[2]);
                PipeExtend<Duct> newPipe2 = null;
                // All three being one element is rejected, while first equal to second alone is
                // allowed and handled later as a split of one duct.
                if (d1.Piping.Id.Equals(d2.Piping.Id) && d1.Piping.Id.Equals(d3.Piping.Id))
                {
                    connMSG = "同一管道无效连接";
                    return familyInstance;
                }
                if (d1.Piping.Id.Equals(d3.Piping.Id))
                {
                    connMSG = "第一管道不能与第三管道相同";
                    return familyInstance;
                }
                if (d2.Piping.Id.Equals(d3.Piping.Id))
                {
                    connMSG = "第二管道不能与第三管道相同";
                    return familyInstance;
                }
                #endregion

                // With no fitting name, no tee is built here. The ducts go to NewSomeConnect, with
                // the second left out when it is the same element as the first, and connMSG is
                // left as it came in.
                if (fittingName == null)
                {
                    IList<Duct> someDucts = new List<Duct>();
                    someDucts.Add(ducts[0]);
                    if (ducts[0].Id != ducts[1].Id)
                    {
                        someDucts.Add(ducts[1]);
                    }
                    someDucts.Add(ducts[2]);
                    NewSomeConnect(someDucts);
                    return null;
                }

                // The first and third duct lines are compared: when IsVertical returns false, the
                // call goes on only if the fitting name contains 等径三通.
                LineExtend l1 = new LineExtend(d1.StartConnector.Origin, d1.EndConnector.Origin);
                LineExtend l3 = new LineExtend(d3.StartConnector.Origin, d3.EndConnector.Origin);
                if (!l1.IsVertical(l3.Line) && !fittingName.Contains("等径三通"))
                {
                    connMSG = "第一管道与第三管道垂直,但是连接类型不为等径三通";
                    return familyInstance;
                }
                //直管
                XYZ p1 = d1.StartConnector.Origin;
                XYZ p2 = d1.EndConnector.Origin;
                LineExtend l12 = new LineExtend(p1, p2);

                XYZ p3 = d3.StartConnector.Origin;
                XYZ p4 = d3.EndConnector.Origin;
                Line l3n = Line.CreateBound(d3.StartConnector.Origin, d3.EndConnector.Origin);

                //检测直管是否平行
                if (!d1.IsParallel(d2.Piping))
                {
                    connMSG = "连接至直通的管道不平行";
                    return familyInstance;
                }

                // GetDLineP takes the branch's two end points and the first duct's two end points
                // and yields the junction point, and a null result ends the call.
                XYZ newXYZ = RevitToolsHelp.GetDLineP(p3, p4, p1, p2);
                if (newXYZ == null)
                {
                    connMSG = "无法获取确切连接以连接三个管道";
                    return familyInstance;
                }
                // The Z is replaced by the first duct's start elevation, so the tee is placed at
                // the level of the through duct.
                newXYZ = new XYZ(newXYZ.X, newXYZ.Y, p1.Z);

                RotateFamilyHelp pHelp = new RotateFamilyHelp();
                // Computed once, before any split, and reused both by the split check and by the
                // offset check further on.
                bool isOnTeePoint = l12.IsPointOnLine(newXYZ);
                //如果第一管道和第二管道ID相同则为同一管道拆分:
                if (d1.Piping.UniqueId == d2.Piping.UniqueId)
                {
                    //检查拆分点是否在管道上
                    if (!isOnTeePoint)
                    {
                        connMSG = "该连接的第一管道与第二管道为相同管道,需要点击与第三管道连接点";
                        return familyInstance;
                    }
                    //拆分管道
                    var pipes = d1.Separate(newXYZ);
                    // Separate splits the first duct at newXYZ into two pieces. Each piece goes
                    // through MovePiping and the document is regenerated before their connectors
                    // are read.
                    pHelp.MovePiping(pipes[0]);
                    pHelp.MovePiping(pipes[1]);
                    doc.Regenerate();
                    //这里存在拆分后哪个点为连接点的问题
                    var newPipes = GetPipeInOrder(pipes, xyzs[0]);
                    // GetPipeInOrder orders the two pieces against the first pick point: the first
                    // piece becomes the new d1, built without a pick point, and the second takes
                    // the role of the second duct.
                    d1 = new PipeExtend<Duct>(newPipes[0]);
                    newPipe2 = new PipeExtend<Duct>(newPipes[1]);
                }
                else
                {
                    // Separate ducts: the second keeps its own element and pick point.
                    newPipe2 = new PipeExtend<Duct>(d2.Piping, d2.GlobalPoint);
                }
                //获取管道与三通的连接点
                Connector conn1 = d1.GetCloseConnector(newXYZ, false);
                // For each duct, the connector nearest newXYZ is taken as the end that will face
                // the tee.
                Connector conn2 = newPipe2.GetCloseConnector(newXYZ, false);
                Connector conn3 = d3.GetCloseConnector(newXYZ, false);

                //如果第一段与第二段不在同一直线上,则说明第一段或者第二段偏移了
                if (!conn1.CoordinateSystem.BasisZ.IsAlmostEqualTo(-1 * conn2.CoordinateSystem.BasisZ, 0.0005))
                {
                    // Facing connectors of the two through ducts that are not opposite within
                    // 0.0005 mean one of them is offset. This is accepted only when newXYZ lies on
                    // the first duct, and the call goes on.
                    if (!isOnTeePoint)
                    {
                        connMSG = "该连接三通管道不在同一垂线时,连接点位置出现问题";
                        return familyInstance;
                    }
                    /* 这里不返回,产生偏移量 */
                }
                //获取见面方向的族类型
                string familyName = fittingName;
                //获取管道反向
                int connDirection = d1.CheckDuctsRelation(d1.Piping, d3.Piping);
                // -1 aborts, and the values 0, 1 and 2 decide below how the side outlet size is
                // set.
                if (connDirection == -1)
                {
                    connMSG = "第一段风管与主风管连接方向出现错误,请检测是否为末端连接";
                    return familyInstance;
                }

                string familySymbolMSG = "";
                ConnectDuctManage connManage = new ConnectDuctManage();
                // GetFamilySymbol may leave its own text in familySymbolMSG, and that text is used
                // before the generic not-found message.
                FamilySymbol type = connManage.GetFamilySymbol(familyName, doc, ref familySymbolMSG);
                if (type == null)
                {
                    if (!string.IsNullOrEmpty(familySymbolMSG))
                    {
                        connMSG = familySymbolMSG;
                        return familyInstance;
                    }
                    connMSG = "找不到对应的家族类型";
                    return familyInstance;
                }

                ConnectHelper cHelp = new ConnectHelper();
                //用于回退管接头放置
                m_SubTransaction = new SubTransaction(doc);
                // From here on, every early return leaves the sub-transaction uncommitted, so the
                // finally block rolls back the placed tee along with any sizing already done.
                m_SubTransaction.Start();
                // A family symbol has to be active before an instance of it can be created.
                if (!type.IsActive)
                    type.Activate();
                // The level is chosen by GetLevelClose from the active view's level and the
                // junction point.
                Level level = RevitToolsHelp.GetLevelClose(doc.ActiveView.GenLevel, newXYZ, doc);
                FamilyInstance newFitting = doc.Create.NewFamilyInstance(newXYZ, type, level, StructuralType.NonStructural);

                // Regenerating makes the new instance's parameters and connectors available before
                // they are read.
                doc.Regenerate();

                #region 更新直连与侧接管径
                // Parameters are looked up by name on the tee family, which is expected to define
                // all three, since Set is called on each.
                var par1 = newFitting.GetParameter("MainSize1");
                var par2 = newFitting.GetParameter("SideOutletSize");
                var par3 = newFitting.GetParameter("OutletSize");

                var pipePar1 = d1.Piping.GetParameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM);
                // The branch size is its width, or its diameter when the duct has no width
                // parameter, as for a round duct.
                var pipePar3 = d3.Piping.GetParameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM) ?? d3.Piping.GetParameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM);
                double size1 = 0, size2 = 0;

                // Both sizes come from the first duct's width, and a duct with no width parameter
                // leaves them at 0. For a width of 1.0, OutletSize and MainSize1 become 0.5.
                if (pipePar1 != null)
                {
                    size1 = pipePar1.AsDouble();
                    size2 = pipePar1.AsDouble();
                }
                par3.Set(size1 / 2);
                par1.Set(size2 / 2);

                if (connDirection == 0)
                {
                    // Computed as size2 minus half the branch width. With a first width of 1.0 and
                    // a branch width of 0.6, this is 1.0 - 0.3 = 0.7. Directions 0 and 2 read the
                    // branch width, or the diameter of a round branch.
                    par2.Set(size2 - pipePar3.AsDouble() / 2);
                }
                else if (connDirection == 1)
                {
                    // Direction 1 gives the side outlet the main's half-width, 0.5 for a width of
                    // 1.0.
                    par2.Set(size2 / 2);
                }
                else if (connDirection == 2)
                {
                    // Direction 2 uses half the branch size alone, 0.3 for a 0.6 branch.
                    par2.Set(pipePar3.AsDouble() / 2);
                }
                #endregion

                // Sizes are pushed per connector index, 1 for the first duct and 3 for the branch.
                // Results 0 and 1 pass, and any other value aborts with the tee rolled back.
                var rst = SetDuctParFromHpp(newFitting, d1.Piping, 1);
                if (rst != 0 && rst != 1)
                {
                    connMSG = "HPP设置错误";
                    return familyInstance;
                }
                rst = SetDuctParFromHpp(newFitting, d3.Piping, 3);
                if (rst != 0 && rst != 1)
                {
                    connMSG = "HPP设置错误";
                    return familyInstance;
                }

                //调整夹角大小,大于90度或小于25度的等径三通为无效连接
                double angleValue = conn1.CoordinateSystem.BasisZ.AngleTo(-1 * conn3.CoordinateSystem.BasisZ) * 180 / Math.PI;
                // The angle lies between the first duct's facing direction and the reversed branch
                // direction, in degrees from 0 to 180. For names containing 等径三通, 90 passes while
                // 100 or 20 fail.
                if (familyName.Contains("等径三通") && (angleValue > 90 || angleValue < 25))
                {
                    connMSG = "该三通连接有问题,请检测连接方向是否正确~";
                    return familyInstance;
                }

                // The angle is converted back to radians for SetTeeAngle, so 45 degrees becomes
                // about 0.785.
                SetTeeAngle(newFitting, angleValue * Math.PI / 180, 2, 1);

                // The out and side connectors are found relative to the main connector's
                // direction, so the main one must be read first.
                Connector nfc1 = cHelp.GetTeeMainConnector(newFitting);
                Connector nfc2 = cHelp.GetTeeOutConnector(newFitting, nfc1.CoordinateSystem.BasisZ);
                Connector nfc3 = cHelp.GetTeeSideConnector(newFitting, nfc1.CoordinateSystem.BasisZ);

                //向上抬,增加误差
                pHelp.MoveFamilyInstance(newFitting, nfc1.CoordinateSystem.BasisZ * 0.05);

                //请把移动纳入精密计算,以保证两次移动是绝对相同的向量
                pHelp.MoveFamilyInstance(newFitting, conn1.Origin - nfc1.Origin);

                //旋转
                Line line = Line.CreateBound(newXYZ, newXYZ + new XYZ(0, 0, 1));
                // The tee is first nudged 0.05 along its main direction and then moved onto conn1.
                // It is then turned about this vertical line through newXYZ, made unbound so it
                // acts as an infinite axis.
                line.MakeUnbound();
                double angle = 0;
                // A turn is measured only while the main connectors are not yet opposite. AngleTo
                // gives an unsigned value from 0 to π, so the first turn may go the wrong way.
                if (nfc1 != null && conn1 != null && !nfc1.CoordinateSystem.BasisZ.IsAlmostEqualTo(-conn1.CoordinateSystem.BasisZ))
                {
                    angle = conn1.CoordinateSystem.BasisZ.AngleTo(-nfc1.CoordinateSystem.BasisZ);
                }
                if (angle > 0.0001)
                {
                    ElementTransformUtils.RotateElement(doc, newFitting.Id, line, angle);
                    doc.Regenerate();
                    // After a wrong-way first turn, a further 2π − 2θ gives a net turn of −θ. For
                    // θ = 0.5 the total is 2π − 0.5, the same as −0.5.
                    if (!conn1.CoordinateSystem.BasisZ.IsAlmostEqualTo(-nfc1.CoordinateSystem.BasisZ))
                    {
                        ElementTransformUtils.RotateElement(doc, newFitting.Id, line, 2 * Math.PI - 2 * angle);
                        doc.Regenerate();
                    }
                }
                // connMSG is a ref parameter, so a message already present on entry also stops the
                // call here, after placement, and the rollback removes the tee.
                if (!string.IsNullOrEmpty(connMSG))
                {
                    return familyInstance;
                }
                //连接管道

                int switchValue = d1.CheckConnLocation(nfc3, conn3);
                //离得太近调整为:1方向完全相同,0方向相反,-1超过0-90度,-2互相垂直
                if (switchValue != 1 && switchValue != 0)
                {
                    // When the side and branch connectors are neither same- nor opposite-facing,
                    // AdjustConnLocation may replace newFitting through ref and returns its
                    // connectors as main, out, side. An empty list means the offset is too large.
                    var flist = AdjustConnLocation(nfc1, conn2, conn3, ref newFitting);
                    if (flist.Count <= 0)
                    {
                        connMSG = "由于相贯连接偏移量过大,忽略创建该三通";
                        return familyInstance;
                    }
                    nfc2 = flist[1];
                    nfc1 = flist[0];
                    nfc3 = flist[2];
                }
                // The check is repeated on the tee as it now stands, and -1 or -2 stop the call.
                switchValue = d1.CheckConnLocation(nfc3, conn3);
                if (switchValue == -1)
                {
                    connMSG = "第三段风管方向过于相反,请检测";
                    return familyInstance;
                }
                if (switchValue == -2)
                {
                    connMSG = "第三段风管方向过于垂直,请检测";
                    return familyInstance;
                }



                Connector transition = null;
                Duct newDuct = null;
                FamilyInstance fitting = null;
                Connector freeCon1 = null;
                Connector freeCon2 = null;

                // The main connector is joined and the document regenerated before MovePiping on
                // the first duct and the size changes below.
                conn1.ConnectTo(nfc1);
                doc.Regenerate();
                pHelp.MovePiping(d1.Piping);

                //设置相应的管径
                List<Duct> dList = new List<Duct>();
                dList.Add(d1.Piping);
                dList.Add(d3.Piping);
                dList.Add(newPipe2.Piping);
                // The three ducts are passed in the order first, branch, second.
                connManage.SetDuctReduceFitting(dList);


                // Result 1 joins the branch directly. Otherwise GetTransition makes a temporary
                // duct at nfc3, returned through newDuct, whose connector lets
                // NewTransitionFitting build a transition to conn3. The temporary duct is then
                // deleted and the transition's free end is joined to the tee's free end.
                if (switchValue == 1)
                {
                    conn3.ConnectTo(nfc3);
                }
                else
                {

                    transition = GetTransition(d3.Piping, nfc3, ref newDuct);
                    fitting = doc.Create.NewTransitionFitting(transition, conn3);
                    doc.Delete(newDuct.Id);
                    doc.Regenerate();
                    freeCon1 = GetFreeConnector(newFitting, conn3);
                    freeCon2 = GetFreeConnector(fitting, nfc3);
                    if (freeCon1 != null && freeCon2 != null)
                    {
                        freeCon1.ConnectTo(freeCon2);
                    }
                }

                // For the second duct, result 1 with matching sizes from CheckDuctEquals joins
                // directly. Result 1 with different sizes, or result 0, goes through a transition,
                // and any other value aborts.
                int compareSwitch = d1.CheckConnLocation(conn2, nfc2);
                if (compareSwitch == 1)
                {
                    if (CheckDuctEquals(conn2, nfc2))
                    {
                        conn2.ConnectTo(nfc2);
                    }
                    else
                    {
                        transition = GetTransition(d1.Piping, nfc2, ref newDuct);
                        fitting = doc.Create.NewTransitionFitting(transition, conn2);
                        doc.Delete(newDuct.Id);
                        doc.Regenerate();
                        freeCon1 = GetFreeConnector(newFitting, conn2);
                        // With no transition fitting, the second duct's sizes go to tee connector
                        // 2 and the tee's free connector is joined straight to conn2.
                        if (fitting == null)
                        {
                            rst = SetDuctParFromHpp(newFitting, newPipe2.Piping, 2);
                            if (rst != 0 && rst != 1)
                            {
                                connMSG = "HPP设置错误";
                                return familyInstance;
                            }
                            freeCon1.ConnectTo(conn2);
                        }
                        else
                        {
                            freeCon2 = GetFreeConnector(fitting, nfc2);
                            if (freeCon1 != null && freeCon2 != null)
                            {
                                freeCon1.ConnectTo(freeCon2);
                            }
                        }
                    }
                }
                else if (compareSwitch == 0)
                {
                    transition = GetTransition(d1.Piping, nfc2, ref newDuct);
                    fitting = doc.Create.NewTransitionFitting(transition, conn2);
                    doc.Delete(newDuct.Id);
                    doc.Regenerate();
                    freeCon1 = GetFreeConnector(newFitting, conn2);
                    // Same fallback as in the same-direction case: size connector 2 from the
                    // second duct, then join directly.
                    if (fitting == null)
                    {
                        rst = SetDuctParFromHpp(newFitting, newPipe2.Piping, 2);
                        if (rst != 0 && rst != 1)
                        {
                            connMSG = "HPP设置错误";
                            return familyInstance;
                        }
                        freeCon1.ConnectTo(conn2);
                    }
                    else
                    {
                        freeCon2 = GetFreeConnector(fitting, nfc2);
                        if (freeCon1 != null && freeCon2 != null)
                        {
                            freeCon1.ConnectTo(freeCon2);
                        }
                    }
                }
                else
                {
                    connMSG = "第二段风管方向出现错误,请检测连接是否为管段中部";
                    return familyInstance;
                }
                //调节三通管接头Offset1和Offset3
                double dia1 = RevitToolsHelp.GetDuctWidthorDiameter(d3.Piping) / 2, dia3 = RevitToolsHelp.GetDuctWidthorDiameter(d1.Piping) / 2;
                // Offsets 1 and 2 get half the branch size and offset 3 gets half the first duct's
                // size, so a 0.6 branch sets 0.3 on the first two.
                SetDuctOffset(newFitting, dia1, 1);
                SetDuctOffset(newFitting, dia1, 2);
                SetDuctOffset(newFitting, dia3, 3);
                // Each duct goes through MovePiping, followed by a single regenerate before the
                // commit.
                pHelp.MovePiping(d1.Piping);
                pHelp.MovePiping(d3.Piping);
                pHelp.MovePiping(newPipe2.Piping);
                doc.Regenerate();
                newTap = newFitting;
                // Once committed, the finally block skips the rollback.
                m_SubTransaction.Commit();
                return newTap;

            }
            catch (Exception e)
            {
                // The exception is rethrown, and the finally block still rolls back an uncommitted
                // sub-transaction.
                newTap = null;
                throw e;
            }
            finally
            {
                //放置管接头过程要另起事务,以至于会出现失败情况,需要删除
                if (familyInstance != null)
                {
                    doc.Delete(familyInstance.Id);
                }
                // Runs on every exit: a started but uncommitted sub-transaction, left by an early
                // return or an exception, is rolled back along with everything placed inside it.
                if (m_SubTransaction != null && m_SubTransaction.GetStatus() != TransactionStatus.Committed)
                {
                    m_SubTransaction.RollBack();
                }
            }
        }

        /// <summary>
        /// Has an empty body, so calling it changes nothing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void BeginRiserSection()
        {
        }
        /// <summary>
        /// HT-开始执行竖管部分
        /// </summary>
        /// <param name="ducts"></param>
        /// <param name="xyzs"></param>
        /// <param name="familySymbolName"></param>
        /// <param name="connMSG"></param>
        /// <param name="IsConnRiser"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public FamilyInstance NewTeeFittingHT(IList<Duct> ducts, IList<XYZ> xyzs, string familySymbolName, ref string connMSG, bool IsConnRiser = false)
        {
            // Same selection rules and result contract as NewTeeFittingT. No split is made even
            // when the first two ducts are one element, newXYZ keeps the Z from GetDLineP, and
            // IsConnRiser goes to the sizing of connectors 1 and 2.
            FamilyInstance newTap = null;
            SubTransaction m_SubTransaction = null;
            FamilyInstance familyInstance = null;
            Document doc = null;
            try
            {
                #region 判断
                // Exactly three ducts and three points are required for the index reads that
                // follow.
                if (ducts.Count != 3 || xyzs.Count != 3)
                {
                    connMSG = "管道错误,请检测该连接所选管道数量是否为3";
                    return familyInstance;
                }
                doc = ducts[0].Document;
                PipeExtend<Duct> d1 = new PipeExtend<Duct>(ducts[0], xyzs[0]);
                PipeExtend<Duct> d2 = new PipeExtend<Duct>(ducts[1], xyzs[1]);
                PipeExtend<Duct> d3 = new PipeExtend<Duct>(ducts[2], xyzs[2]);
                if (d1.Piping.Id.Equals(d2.Piping.Id) && d1.Piping.Id.Equals(d3.Piping.Id))
                {
                    connMSG = "同一管道无效连接";
                    return familyInstance;
                }
                if (d1.Piping.Id.Equals(d3.Piping.Id))
                {
                    connMSG = "第一管道不能与第三管道相同";
                    return familyInstance;
                }
                if (d2.Piping.Id.Equals(d3.Piping.Id))
                {
                    connMSG = "第二管道不能与第三管道相同";
                    return familyInstance;
                }
                #endregion

                LineExtend l1 = new LineExtend(d1.StartConnector.Origin, d1.EndConnector.Origin);
                LineExtend l3 = new LineExtend(d3.StartConnector.Origin, d3.EndConnector.Origin);
                if (!l1.IsVertical(l3.Line) && !familySymbolName.Contains("等径三通"))
                {
                    connMSG = "第一管道与第三管道垂直,但是连接类型不为等径三通";
                    return familyInstance;
                }
                //直管
                XYZ p1 = d1.StartConnector.Origin;
                XYZ p2 = d1.EndConnector.Origin;
                LineExtend l12 = new LineExtend(p1, p2);

                XYZ p3 = d3.StartConnector.Origin;
                XYZ p4 = d3.EndConnector.Origin;

                //检测直管是否平行
                if (!d1.IsParallel(d2.Piping))
                {
                    connMSG = "连接至直通的管道不平行";
                    return familyInstance;
                }

                // The junction point is used as returned, without resetting Z, so the tee sits at
                // the height that GetDLineP yields.
                XYZ newXYZ = RevitToolsHelp.GetDLineP(p3, p4, p1, p2);
                if (newXYZ == null)
                {
                    connMSG = "无法获取确切连接以连接三个管道";
                    return familyInstance;
                }
                //获取管道与三通的连接点
                Connector conn1 = d1.GetCloseConnector(newXYZ, false);
                // Connectors come straight from the three ducts as given, since nothing is split
                // here.
                Connector conn2 = d2.GetCloseConnector(newXYZ, false);
                Connector conn3 = d3.GetCloseConnector(newXYZ, false);

                //获取见面方向的族类型
                string familyName = familySymbolName;

                string familySymbolMSG = "";
                ConnectDuctManage connManage = new ConnectDuctManage();
                FamilySymbol type = connManage.GetFamilySymbol(familyName, doc, ref familySymbolMSG);
                if (type == null)
                {
                    if (!string.IsNullOrEmpty(familySymbolMSG))
                    {
                        connMSG = familySymbolMSG;
                        return familyInstance;
                    }
                    connMSG = "找不到对应的家族类型";
                    return familyInstance;
                }

                ConnectHelper cHelp = new ConnectHelper();
                //用于回退管接头放置
                m_SubTransaction = new SubTransaction(doc);
                // After Start, every early return is undone by the rollback in the finally block.
                m_SubTransaction.Start();


                if (!type.IsActive)
                    type.Activate();

                Level level = RevitToolsHelp.GetLevelClose(doc.ActiveView.GenLevel, newXYZ, doc);
                FamilyInstance newFitting = doc.Create.NewFamilyInstance(newXYZ, type, level, StructuralType.NonStructural);
                doc.Regenerate();
                // All three tee connectors are sized from their ducts before any rotation.
                // IsConnRiser applies to indexes 1 and 2, and false is passed for 3.
                var rst = SetDuctParFromHpp(newFitting, d1.Piping, 1, IsConnRiser);
                if (rst != 0 && rst != 1)
                {
                    connMSG = "HPP设置错误";
                    return familyInstance;
                }
                rst = SetDuctParFromHpp(newFitting, d2.Piping, 2, IsConnRiser);
                if (rst != 0 && rst != 1)
                {
                    connMSG = "连接标准风管管件,设置管径发生错误,请检测管径是否正确";
                    return familyInstance;
                }
                // IsRectPT is true only for a first duct that lies along the Y axis and is
                // rectangular, and it is passed with the branch sizing.
                bool IsRectPT = false;
                if (d1.IsYAxis() && d1.IsRect())
                {
                    IsRectPT = true;
                }
                rst = SetDuctParFromHpp(newFitting, d3.Piping, 3, false, IsRectPT);
                if (rst != 0 && rst != 1)
                {
                    connMSG = "连接标准风管管件,设置管径发生错误,请检测管径是否正确";
                    return familyInstance;
                }
                //调整夹角大小,大于90度或小于25度的等径三通为无效连接
                double angleValue = conn1.CoordinateSystem.BasisZ.AngleTo(-1 * conn3.CoordinateSystem.BasisZ) * 180 / Math.PI;
                // Same 25 to 90 degree limit as NewTeeFittingT for names containing 等径三通.
                if (familyName.Contains("等径三通") && (angleValue > 90 || angleValue < 25))
                {
                    connMSG = "该三通连接有问题,请检测连接方向是否正确~";
                    return familyInstance;
                }

                SetTeeAngle(newFitting, angleValue * Math.PI / 180, 2, 1);

                RotateFamilyHelp pHelp = new RotateFamilyHelp();

                //旋转前先设置一下,以确定侧接口方向
                Connector nfc1 = cHelp.GetTeeMainConnector(newFitting);
                // The connector objects are read once here and checked again after each rotation
                // below.
                Connector nfc2 = cHelp.GetTeeOutConnector(newFitting, nfc1.CoordinateSystem.BasisZ);
                Connector nfc3 = cHelp.GetTeeSideConnector(newFitting, nfc1.CoordinateSystem.BasisZ);

                //不这样会造成连接处过于扭曲,直连接头埋入管道内部等情况发生,更改高度进行调整
                pHelp.MoveFamilyInstance(newFitting, nfc1.CoordinateSystem.BasisZ * 0.05);
                //绕X轴旋转90度
                Line liney = Line.CreateBound(newXYZ, newXYZ + new XYZ(1, 0, 0));
                // A quarter turn, π/2, about an unbound X-direction line through newXYZ stands the
                // tee up before it is turned about the vertical.
                liney.MakeUnbound();
                double angley = Math.PI;
                ElementTransformUtils.RotateElement(doc, newFitting.Id, liney, angley / 2);
                doc.Regenerate();

                //绕Z轴旋转,使主接口对准第一管道
                Line linez = Line.CreateBound(newXYZ, newXYZ + new XYZ(0, 0, 1));
                linez.MakeUnbound();
                double anglez = 0;
                // Same vertical alignment as NewTeeFittingT, including the 2π − 2θ correction when
                // the first turn goes the wrong way.
                if (nfc1 != null && conn1 != null && !nfc1.CoordinateSystem.BasisZ.IsAlmostEqualTo(-conn1.CoordinateSystem.BasisZ))
                {
                    anglez = conn1.CoordinateSystem.BasisZ.AngleTo(-nfc1.CoordinateSystem.BasisZ);
                }
                if (anglez > 0.0001)
                {
                    ElementTransformUtils.RotateElement(doc, newFitting.Id, linez, anglez);
                    doc.Regenerate();
                    if (!conn1.CoordinateSystem.BasisZ.IsAlmostEqualTo(-nfc1.CoordinateSystem.BasisZ))
                    {
                        ElementTransformUtils.RotateElement(doc, newFitting.Id, linez, 2 * Math.PI - 2 * anglez);
                        doc.Regenerate();
                    }
                }


                // When the tee's side connector faces the same way as the branch connector within
                // 0.0001, the tee is spun 180 degrees about a line through newXYZ along the first
                // duct's connector direction, which flips the side outlet over.
                if (conn3.CoordinateSystem.BasisZ.IsAlmostEqualTo(nfc3.CoordinateSystem.BasisZ, 0.0001))
                {
                    Line line = Line.CreateBound(newXYZ, newXYZ + conn1.CoordinateSystem.BasisZ);
                    ElementTransformUtils.RotateElement(doc, newFitting.Id, line, Math.PI);
                    doc.Regenerate();
                }
                // A message present on entry through the ref parameter also ends the call here,
                // and the rollback removes the tee.
                if (!string.IsNullOrEmpty(connMSG))
                {
                    return familyInstance;
                }
                //连接管道
                conn1.ConnectTo(nfc1);
                // All three ducts join the tee directly, with no transition fittings and no
                // location checks.
                conn2.ConnectTo(nfc2);
                conn3.ConnectTo(nfc3);


                // Each duct goes through MovePiping, followed by one regenerate and then the
                // commit.
                pHelp.MovePiping(d1.Piping);
                pHelp.MovePiping(d2.Piping);
                pHelp.MovePiping(d3.Piping);
                doc.Regenerate();
                newTap = newFitting;
                m_SubTransaction.Commit();
                return newTap;

            }
            catch (Exception e)
            {
                // The exception is rethrown, and the finally block still undoes an uncommitted
                // sub-transaction.
                newTap = null;
                throw e;
            }
            finally
            {
                //放置管接头过程要另起事务,以至于会出现失败情况,需要删除
                if (familyInstance != null)
                {
                    doc.Delete(familyInstance.Id);
                }
                // Rolls back whenever the sub-transaction was started and Commit was not reached.
                if (m_SubTransaction != null && m_SubTransaction.GetStatus() != TransactionStatus.Committed)
                {
                    m_SubTransaction.RollBack();
                }
            }
        }

    }
}
