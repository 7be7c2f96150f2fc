/*
 * Joins two parallel ducts by adding a bridging duct with elbows or a transition, and joins three
 * ducts with a tee. The three NewLHWFitting overloads share one pattern. Each places a temporary
 * instance of the supplied fitting symbol at the origin so it can compare that fitting's connector
 * shape with the ducts' shape. It then deletes that instance and applies ChangeFirstElbow. After
 * that it does all geometry edits inside a SubTransaction, which the finally block rolls back
 * unless it was committed. NewTeeFitting first reorders its input through SortDuct so that the
 * branch comes first and the two run ducts follow, and then builds one tee at the point where they
 * meet.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace JalleNia.CloudFamily.Utils.ConnectHelp
{
    public partial class DuctConnectHelp
    {
        #region 2 Duct

        /// <summary>
        /// Throwing variant: it uses the first two ducts, adds a duct between the projections of
        /// the midpoint of their facing connectors onto each duct, and puts an elbow at each end of
        /// it. The returned list is not filled here, so a non-null return is what marks success.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<FamilyInstance> NewLHWFitting(IList<Duct> ducts, bool resultFlag, FamilySymbol fs)
        {
            IList<FamilyInstance> result = new List<FamilyInstance>();
            Duct tmpDuct = null;
            Document doc = null;
            SubTransaction subStep = null;
            FamilyInstance familyTmpInst = null;
            try
            {
                // A list with two or more ducts passes this check, and only indexes 0 and 1 are
                // used.
                if (ducts.Count < 2)
                {
                    throw new ArgumentNullException(nameof(ducts), "记录数不能小于1");
                }
                doc = ducts[0].Document;
                PipeExtend<Duct> duct = new PipeExtend<Duct>(ducts[0]);
                PipeExtend<Duct> duct2 = new PipeExtend<Duct>(ducts[1]);
                //add start 临时放置族用于检查连接件的连接样式
                if (!fs.IsActive)
                    fs.Activate();
                // The temporary instance goes at the origin on the level that RevitToolsHelp picks
                // for the active view's level, and Regenerate follows so that its connectors can
                // be read.
                Level level = RevitToolsHelp.GetLevelClose(doc.ActiveView.GenLevel, new XYZ(0, 0, 0), doc);
                familyTmpInst = doc.Create.NewFamilyInstance(new XYZ(0, 0, 0), fs, level, StructuralType.NonStructural);
                doc.Regenerate();

                ConnectHelper connHelp = new ConnectHelper();
                //配件的两端连接符的连接样式
                Connector fittingConn = connHelp.GetHYElementConnector(familyTmpInst);
                //检查两种风管与配件的连接件之间连接样式是否一致
                if (duct.StartConnector.Connector.Shape != fittingConn.Shape ||
                    duct2.StartConnector.Connector.Shape != fittingConn.Shape)
                {
                    // The finally block still deletes the temporary instance and rolls back, so
                    // nothing from this attempt stays in the model.
                    throw new Exception("两个风管与配件的连接样式不一致");
                }
                //add end
                duct.ChangeFirstElbow(fs);
                duct2.ChangeFirstElbow(fs);
                doc.Regenerate();
                // ChangeFirstElbow and the temporary instance come before this point, so they are
                // outside the sub-transaction and its rollback does not undo them.
                subStep = new SubTransaction(doc);
                subStep.Start();
                PipeExtend<Duct> newDuct = null;
                // Fewer than two facing connectors means no bridge can be placed, and the else
                // branch throws.
                IList<Connector> connsGP = duct.GetAppropriateConnector(duct2.Piping);
                IList<Duct> ducts1 = new List<Duct>();
                if (connsGP != null && connsGP.Count > 1)
                {
                    // Example: facing connectors at (0,0,0) and (1,2,0) give v = (0.5,1,0). If
                    // duct runs along x at y=0 and duct2 along x at y=2, the projections are
                    // (0.5,0,0) and (0.5,2,0), so the new duct crosses straight between them.
                    XYZ v = (connsGP[0].Origin + connsGP[1].Origin) / 2;
                    XYZ pointP1 = duct.GetLineProject(v);
                    XYZ pointP2 = duct2.GetLineProject(v);
                    // The new duct copies the first duct's properties and runs from pointP1 to
                    // pointP2.
                    tmpDuct = RevitToolsHelp.NewDuct(duct.Piping, pointP1, pointP2);
                    newDuct = new PipeExtend<Duct>(tmpDuct);
                    newDuct.ChangeFirstElbow(fs);
                }
                else
                {
                    throw new Exception("两根风管垂直不平行，不需要插入垂直三通");
                }
                ducts1.Add(duct.Piping);
                ducts1.Add(newDuct.Piping);
                // Each original duct is joined to the bridge by its own NewElbowFitting call, and
                // ducts1 is cleared and reused between the two calls.
                NewElbowFitting(ducts1);
                ducts1.Clear();
                ducts1.Add(duct2.Piping);
                ducts1.Add(newDuct.Piping);
                NewElbowFitting(ducts1);
                doc.Regenerate();
                // Committing here makes the status check in finally skip the rollback.
                subStep.Commit();
                return result;
            }
            catch (Exception sazz)
            {
                result = null;
                throw sazz;
            }
            finally
            {
                // The temporary instance is deleted on every path, including exceptions, because
                // familyTmpInst is only set after doc has been assigned.
                if (familyTmpInst != null)
                    doc.Delete(familyTmpInst.Id);
                if (subStep != null)
                {
                    TransactionStatus statu = TransactionStatus.Uninitialized;
                    statu = subStep.GetStatus();
                    if (TransactionStatus.Committed != statu)
                    {
                        subStep.RollBack();
                    }
                }
            }
        }


        /// <summary>
        /// 填充垂直风管两端空档，不改变风管的标高和走向
        /// 增加此方法的原因是上一个方法有瑕疵--风管的走向和管道的标高发生了改变
        /// </summary>
        /// <param name="ducts"></param>
        /// <param name="resultFlag"></param>
        /// <param name="fs"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<FamilyInstance> NewLHWFitting(IList<Duct> ducts, bool resultFlag, FamilySymbol fs, ref string connMSG)
        {
            // Reporting variant: every validation failure writes a message to connMSG and returns
            // null instead of throwing. Unexpected exceptions are swallowed by the catch block,
            // which shows a dialog and leaves connMSG untouched.
            IList<FamilyInstance> result = new List<FamilyInstance>();
            Duct tmpDuct = null;
            Document doc = null;
            SubTransaction subStep = null;
            FamilyInstance familyTmpInst = null;
            try
            {
                // Exactly two ducts are required here, unlike the first overload, which accepts
                // two or more.
                if (ducts.Count != 2)
                {
                    connMSG = "风管数量必须为2个";
                    return null;
                }

                doc = ducts[0].Document;
                PipeExtend<Duct> duct = new PipeExtend<Duct>(ducts[0]);
                PipeExtend<Duct> duct2 = new PipeExtend<Duct>(ducts[1]);
                //两风管是同一个风管
                if (duct.Piping.UniqueId.Equals(duct2.Piping.UniqueId))
                {
                    connMSG = "两风管是同一个风管";
                    return null;
                }
                //两个风管的连接样式一致
                if (duct2.StartConnector.Connector.Shape != duct.StartConnector.Connector.Shape)
                {
                    connMSG = "两个风管的连接样式不一致";
                    return null;
                }
                //两根风管不在一条直线上
                if (duct.IsPipingOnLine(duct2.Piping))
                {
                    // The collinear check is followed by the parallel check, so only parallel
                    // ducts that are offset from each other reach the geometry below.
                    connMSG = "两根风管在一条直线上，需要使用直接连接";
                    return null;
                }
                //两个风管平行
                if (!duct.IsParallel(duct2.Piping))
                {
                    connMSG = "两个风管不平行";
                    return null;
                }
                //add start 临时放置族用于检查连接件的连接样式
                if (!fs.IsActive)
                    fs.Activate();
                Level level = RevitToolsHelp.GetLevelClose(doc.ActiveView.GenLevel, new XYZ(0, 0, 0), doc);
                familyTmpInst = doc.Create.NewFamilyInstance(new XYZ(0, 0, 0), fs, level, StructuralType.NonStructural);
                doc.Regenerate();

                ConnectHelper connHelp = new ConnectHelper();
                //配件的两端连接符的连接样式
                Connector fittingConn = connHelp.GetHYElementConnector(familyTmpInst);
                //检查两种风管与配件的连接件之间连接样式是否一致
                if (duct.StartConnector.Connector.Shape != fittingConn.Shape ||
                    duct2.StartConnector.Connector.Shape != fittingConn.Shape)
                {
                    // On this early return the temporary instance must be deleted here, because
                    // this overload's finally block does not delete it.
                    connMSG = "两风管的连接样式与提供的变径管道的连接样式不一致";
                    if (familyTmpInst != null)
                        doc.Delete(familyTmpInst.Id);
                    return null;
                }

                // On the success path the instance is removed before any edit, so it never remains
                // alongside the new fittings.
                if (familyTmpInst != null)
                    doc.Delete(familyTmpInst.Id);

                //add end
                bool flag = duct.ChangeFirstElbow(fs);
                bool flag2 = duct2.ChangeFirstElbow(fs);
                // If either duct rejects the elbow symbol, the method stops before the
                // sub-transaction starts.
                if (!flag || !flag2)
                {
                    connMSG = "加载直角连接件族文件失败";
                    return null;
                }
                doc.Regenerate();
                subStep = new SubTransaction(doc);
                // From this point, any early return leaves the sub-transaction uncommitted, and
                // finally rolls back every element created after Start.
                subStep.Start();
                IList<Connector> connsGP = new List<Connector>();
                //获取合适连接件
                connsGP = duct.GetAppropriateConnector(duct2.Piping);
                //检查两根风管之间的关系
                Connector PointA = null;
                Connector PointB = null;
                Connector PointLast = null;
                Connector PointC = null;
                //遍历得到每个连接件，判断他们的组合
                PointA = connsGP[0];
                // PointA is the facing connector of duct, and PointB is its other end, found by
                // testing whether PointA sits at duct's start. connsGP is indexed without a count
                // check, so a short list throws into the catch block.
                if (connsGP[0].Origin.IsAlmostEqualTo(duct.StartConnector.Origin))
                    PointB = duct.EndConnector.Connector;
                else
                    PointB = duct.StartConnector.Connector;
                PointLast = connsGP[1];
                // In the same way, PointLast is duct2's facing connector and PointC is duct2's far
                // end.
                if (connsGP[1].Origin.IsAlmostEqualTo(duct2.StartConnector.Origin))
                    PointC = duct2.EndConnector.Connector;
                else
                    PointC = duct2.StartConnector.Connector;

                // nor1d2 points along duct toward the gap, and nor2d2 points along duct2 away from
                // the gap. Both must match within 0.001, so the two ducts must run the same way,
                // like the two legs of a jog, and not face each other.
                XYZ nor1d2 = (connsGP[0].Origin - PointB.Origin).Normalize();
                XYZ nor2d2 = (PointC.Origin - connsGP[1].Origin).Normalize();
                if (!nor1d2.IsAlmostEqualTo(nor2d2, 0.001))
                {
                    connMSG = "错误：两个风管的走向不一致";
                    return null;
                }
                //创建直线
                XYZ nor3 = PointA.CoordinateSystem.BasisZ;//A点连接件的方向向量
                // norL is normal to the plane that holds PointA's connector direction and the gap
                // vector. dirA lies in that plane, perpendicular to nor3 and toward duct2's side.
                // Example: nor3 = (1,0,0) and gap = (0.5,1,0) give norL = (0,0,-1), dirA = (0,1,0)
                // and dirEnd = (0.707,0.707,0), which is a 45° diagonal.
                XYZ norL = (PointLast.Origin - PointA.Origin).CrossProduct(nor3).Normalize();
                XYZ dirA = nor3.CrossProduct(norL).Normalize();
                // The diagonal line from PointA is created 3 internal units long.
                XYZ dirEnd = nor3.Add(dirA).Normalize();
                //创建直线A对应的线
                Line lineOne = Line.CreateBound(PointA.Origin, PointA.Origin + dirEnd * 3);

                //创建直线PointLast对应的线
                Line lineTwo = Line.CreateBound(PointLast.Origin, PointC.Origin);
                // 2.创建线与线求交点  
                LineExtend lineExtend = new LineExtend(lineTwo);
                // This intersects the diagonal with duct2's centreline from PointLast to PointC at
                // a tolerance of 0.0003. Example: PointA at (0,0,0) and duct2 running along y=1
                // give pointP = (1,1,0).
                XYZ pointP = lineExtend.IntersectionPoint(lineOne, 0.0003);
                //判断此点是否在风管上
                if (pointP == null)
                {
                    connMSG = "点不在线上，提取直角连接失败";
                    return null;
                }
                // The intersection is rejected when it is farther from PointA than duct2's far
                // end. In the example, 1.414 is less than the distance to a PointC at (5,1,0), so
                // it passes.
                if (PointA.Origin.DistanceTo(pointP) > PointA.Origin.DistanceTo(PointC.Origin))
                {
                    connMSG = "交点不在风管上,需要直角加提升";
                    return null;
                }
                //提取变径与直角
                //1.判断风管高度是否有大于宽度
                //2.如果高度来大于宽度则在风管布线路线的位置定义一根新的风管，补齐间隙
                double dis1 = duct.GetDiameter();
                double dis2 = duct2.GetDiameter();
                double dis3 = duct.GetDistance(duct2.Piping);
                // Example: diameters of 0.5 and 0.4 give maxD = 0.5 and a threshold of 0.75. A
                // distance of 0.6 takes the transition branch, and 0.9 takes the two-elbow branch.
                double maxD = dis1 > dis2 ? dis1 : dis2;
                //水平距离不大于1.5倍最大直径时使用变径
                if (dis3 <= 1.5 * maxD)
                {
                    //1.得到要插入的新风管和风管F的共用点
                    if (PointA != null && !PointA.IsConnected && PointLast != null && !PointLast.IsConnected)
                    {
                        ConnectDuctManage connMg = new ConnectDuctManage();
                        ConnectDuctStyle csStyle = ConnectDuctStyle.Empty;
                        // Only shape codes 1 (rectangular) and 0 (round) map to a transition
                        // style. Any other value leaves Empty and aborts.
                        int ct = connMg.GetDuctShape(duct.Piping);
                        //1.矩形变径管道
                        if (ct == 1)
                        {
                            csStyle = ConnectDuctStyle.Variable;
                        }
                        //2.圆形变径管道
                        if (ct == 0)
                        {
                            csStyle = ConnectDuctStyle.VariableRound;
                        }
                        if (csStyle == ConnectDuctStyle.Empty)
                        {
                            connMSG = "不存在合适样式的变径管道";
                            return null;
                        }
                        string transition = connMg.GetFittingName(csStyle);
                        FamilySymbol tfs = connMg.GetFamilySymbol(transition, doc, ref connMSG);
                        // Failure is detected only by connMSG being non-empty, so this relies on
                        // connMSG being empty on entry. Any text passed in by the caller makes
                        // this return null even when the lookup succeeds.
                        if (!string.IsNullOrEmpty(connMSG))
                            return null;
                        bool resultDit = duct.ChangeFirstTransition(tfs);
                        // Regenerate runs after the transition symbol is applied to duct and
                        // before the fitting is created between PointA and PointLast.
                        doc.Regenerate();
                        result.Add(doc.Create.NewTransitionFitting(PointA, PointLast));
                    }
                    else
                    {
                        connMSG = "不存在合适的连接部位";
                        return null;
                    }

                }
                else
                {
                    //在风管A或者风管B处移动一根和风管A或者风管B一样大小的风管布线路线的位置定义一根新的风管，补齐间隙
                    //获得较小的那根
                    Duct movePiping = dis1 <= dis2 ? duct.Piping : duct2.Piping;
                    // The filler duct runs along the 45° diagonal from PointA to pointP.
                    tmpDuct = RevitToolsHelp.NewDuct(movePiping, PointA.Origin, pointP);
                    PipeExtend<Duct> newDuct = new PipeExtend<Duct>(tmpDuct);
                    Connector newDuctPointC = null;
                    Connector newDuctPointD = null;
                    Connector newDuctPointE = null;
                    Connector newDuctPointF = null;
                    // This matches the filler's ends to the gap. D is the filler end at PointA and
                    // F is the end at pointP, whichever of its start and end connectors they turn
                    // out to be.
                    if (connsGP[0].Origin.IsAlmostEqualTo(newDuct.StartConnector.Origin))
                    {
                        newDuctPointC = PointA;
                        newDuctPointD = newDuct.StartConnector.Connector;
                        newDuctPointE = PointLast;
                        newDuctPointF = newDuct.EndConnector.Connector;
                    }
                    else
                    {
                        newDuctPointC = PointA;
                        newDuctPointD = newDuct.EndConnector.Connector;
                        newDuctPointE = PointLast;
                        newDuctPointF = newDuct.StartConnector.Connector;
                    }
                    //2.添加两个垂直带弯头的肘形管
                    if (newDuctPointC != null && !newDuctPointC.IsConnected && newDuctPointD != null && !newDuctPointD.IsConnected && newDuctPointE != null && !newDuctPointE.IsConnected && newDuctPointF != null && !newDuctPointF.IsConnected)
                    {
                        // The first elbow joins duct's facing end to the filler, and the second
                        // joins duct2's facing end to the filler's far end. All four connectors
                        // must be free.
                        result.Add(doc.Create.NewElbowFitting(newDuctPointC, newDuctPointD));
                        result.Add(doc.Create.NewElbowFitting(newDuctPointE, newDuctPointF));
                    }
                    else
                    {
                        connMSG = "不存在合适的连接部位";
                        return null;
                    }
                }
                // result holds one transition or two elbows, depending on the branch taken.
                doc.Regenerate();
                subStep.Commit();
                return result;
            }
            catch (Exception sazz)
            {
                sazz.ToString();
                // Any exception, including one from indexing connsGP, ends up here. The dialog is
                // shown, null is returned, and finally rolls back the sub-transaction.
                TaskDialog.Show("提示", "两个空间不能共面，不能提取直角连接");
                return null;
            }
            finally
            {
                if (subStep != null)
                {
                    // Any status other than Committed, including the one left by an early return,
                    // triggers a rollback.
                    TransactionStatus statu = TransactionStatus.Uninitialized;
                    statu = subStep.GetStatus();
                    if (TransactionStatus.Committed != statu)
                    {
                        subStep.RollBack();
                    }
                }
            }
        }

        /// <summary>
        /// 风管时使用时使用5个参数，2个风管，变径族类型，直角族类型
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<FamilyInstance> NewLHWFitting(IList<Duct> ducts, bool resultFlag, FamilySymbol elbowFS, FamilySymbol reduceFS, ref string connMSG)
        {
            // The variant that takes two symbols builds the perpendicular bridge with elbowFS and
            // reports failures through connMSG. Exceptions that are not caught by these checks are
            // rethrown. The returned list is not filled, so a non-null return marks success.
            IList<FamilyInstance> result = new List<FamilyInstance>();
            Duct tmpDuct = null;
            Document doc = null;
            SubTransaction subStep = null;
            FamilyInstance familyTmpInst = null;
            try
            {
                if (ducts.Count != 2)
                {
                    connMSG = "风管数量必须为2个";
                    return null;
                }

                doc = ducts[0].Document;
                PipeExtend<Duct> duct = new PipeExtend<Duct>(ducts[0]);
                PipeExtend<Duct> duct2 = new PipeExtend<Duct>(ducts[1]);
                //两风管是同一个风管
                if (duct.Piping.UniqueId.Equals(duct2.Piping.UniqueId))
                {
                    connMSG = "两风管是同一个风管";
                    return null;
                }
                //两个风管的连接样式一致
                if (duct2.StartConnector.Connector.Shape != duct.StartConnector.Connector.Shape)
                {
                    connMSG = "两个风管的连接样式不一致";
                    return null;
                }

                //add start 临时放置族用于检查连接件的连接样式
                RevitToolsHelp.ActivateFamilySymbol(elbowFS);
                if (!elbowFS.IsActive)
                {
                    elbowFS.Activate();
                }

                Level level = RevitToolsHelp.GetLevelClose(doc.ActiveView.GenLevel, new XYZ(0, 0, 0), doc);
                familyTmpInst = doc.Create.NewFamilyInstance(new XYZ(0, 0, 0), elbowFS, level, StructuralType.NonStructural);
                doc.Regenerate();

                ConnectHelper connHelp = new ConnectHelper();
                //配件的两端连接符的连接样式
                Connector fittingConn = connHelp.GetHYElementConnector(familyTmpInst);
                //检查两种风管与配件的连接件之间连接样式是否一致
                if (duct.StartConnector.Connector.Shape != fittingConn.Shape ||
                    duct2.StartConnector.Connector.Shape != fittingConn.Shape)
                {
                    // The temporary instance is deleted on this early return, because this
                    // overload's finally block only handles the sub-transaction.
                    connMSG = "两风管的连接样式与提供的变径管道的连接样式不一致";
                    if (familyTmpInst != null)
                        doc.Delete(familyTmpInst.Id);
                    return null;
                }

                if (familyTmpInst != null)
                    doc.Delete(familyTmpInst.Id);

                //add end
                bool flag = duct.ChangeFirstElbow(elbowFS);
                bool flag2 = duct2.ChangeFirstElbow(elbowFS);
                if (!flag || !flag2)
                {
                    connMSG = "加载直角连接件族文件失败";
                    return null;
                }
                doc.Regenerate();
                subStep = new SubTransaction(doc);
                subStep.Start();
                PipeExtend<Duct> newDuct = null;
                IList<Connector> connsGP = duct.GetAppropriateConnector(duct2.Piping);
                //获取合适连接件
                if (connsGP == null || connsGP.Count != 2)
                {
                    connMSG = "合适的连接部位有问题";
                    return null;
                }
                double disss = duct.GetDistance(duct2.Piping);
                // This is the same construction as the first overload. The midpoint of the facing
                // connectors is projected onto each duct line, and a null projection from either
                // duct aborts.
                XYZ v = (connsGP[0].Origin + connsGP[1].Origin) / 2;
                XYZ pointP1 = duct.GetLineProject(v);
                XYZ pointP2 = duct2.GetLineProject(v);
                if (pointP1 == null || pointP2 == null)
                {
                    connMSG = "直线不平行，已垂直了，清使用直接连接";
                    return null;
                }

                //使用小尺寸的风管布置
                Duct ductTmp = duct.GetDiameter() <= duct2.GetDiameter() ? duct.Piping : duct2.Piping;
                // The bridge copies the smaller duct. With diameters of 0.5 and 0.4, the 0.4 duct
                // is the template, and on a tie the first duct is used.
                tmpDuct = RevitToolsHelp.NewDuct(ductTmp, pointP1, pointP2);
                newDuct = new PipeExtend<Duct>(tmpDuct);
                flag = newDuct.ChangeFirstElbow(elbowFS);
                if (!flag)
                {
                    connMSG = "加载直角连接件族文件失败";
                    return null;
                }

                // Each original duct gets its own elbow to the bridge. A false result from either
                // call returns null, and the sub-transaction is rolled back along with the bridge
                // duct.
                IList<Duct> ducts1 = new List<Duct>();
                ducts1.Add(duct.Piping);
                ducts1.Add(newDuct.Piping);
                bool resultNew = NewElbowFitting(ducts1, ref connMSG);
                if (!resultNew)
                    return null;

                ducts1.Clear();
                ducts1.Add(duct2.Piping);
                ducts1.Add(newDuct.Piping);
                resultNew = NewElbowFitting(ducts1, ref connMSG);
                if (!resultNew)
                    return null;
               
                doc.Regenerate();
               
                subStep.Commit();
                return result;
            }
            catch (Exception sazz)
            {
                // The rethrow happens after finally has rolled back the sub-transaction. Unlike
                // the other early exits, this path does not delete a temporary instance that is
                // still in the model.
                result = null;
                throw sazz;
            }
            finally
            {
                if (subStep != null)
                {
                    TransactionStatus statu = TransactionStatus.Uninitialized;
                    statu = subStep.GetStatus();
                    if (TransactionStatus.Committed != statu)
                    {
                        subStep.RollBack();
                    }
                }
            }
        }

        /// <summary>
        /// Builds one tee where the branch, which is the first duct after SortDuct, meets the run
        /// formed by the second and third ducts. It returns false, while still committing, when the
        /// lines do not meet or no suitable run is found.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool NewTeeFitting(IList<Duct> ducts)
        {
            bool result = false;
            SubTransaction subStep = null;
            try
            {
                // At least three ducts are required. A fourth is passed to SortDuct but ignored
                // afterwards.
                if (ducts.Count < 3)
                {
                    throw new ArgumentNullException(nameof(ducts), "记录数不能小于1");
                }
                Document doc = ducts[0].Document;
                IList<Duct> tmpDucts = new List<Duct>();
                // If SortDuct gets more than four ducts it returns an empty list, so indexing it
                // throws and the caller receives the generic failure exception.
                tmpDucts = SortDuct(ducts);
                PipeExtend<Duct> duct = new PipeExtend<Duct>(tmpDucts[0]);
                PipeExtend<Duct> duct2 = new PipeExtend<Duct>(tmpDucts[1]);
                PipeExtend<Duct> duct3 = new PipeExtend<Duct>(tmpDucts[2]);
                PipeExtend<Duct> duct4 = null;
                subStep = new SubTransaction(doc);
                subStep.Start();
                //检查风管1和风管2是否处于共线
                XYZ appropriatePoint = duct.IntersectionPoint(duct2.Piping);
                if (appropriatePoint != null)
                {
                    //如果风管1和风管2是同一条线，剩余风管3是另一条线，则修复三通
                    if (duct2.Piping.UniqueId == duct3.Piping.UniqueId)
                    {
                        // When the same duct is listed as both run entries, it is split at the
                        // intersection, and the piece at index 1 of the separated list becomes the
                        // second run duct.
                        IList<Duct> breakDuct = new List<Duct>();
                        breakDuct = duct2.Separate(appropriatePoint);
                        duct4 = new PipeExtend<Duct>(breakDuct[1]);
                    }
                    else if (duct2.IsPipingOnLine(duct3.Piping))
                    {
                        // Otherwise the third duct counts as the second run duct only if it is
                        // collinear with the second.
                        duct4 = new PipeExtend<Duct>(duct3.Piping);
                    }
                    //处理首部连接三通
                    if (duct4 != null)
                    {
                        // Each duct contributes its connector nearest the intersection, and the
                        // tee is built with conn3 and conn4 as the run and conn2 as the branch.
                        Connector conn2 = duct.GetAppropriateConnector(appropriatePoint);
                        Connector conn3 = duct2.GetAppropriateConnector(appropriatePoint);
                        Connector conn4 = duct4.GetAppropriateConnector(appropriatePoint);

                        // The branch connector must exist and be free. If it is not, nothing is
                        // created and result stays false.
                        if (conn2 != null && !conn2.IsConnected)
                        {
                            doc.Create.NewTeeFitting(conn3, conn4, conn2);
                            result = true;
                        }
                    }
                }
                // Commit happens even when no tee was made, so a split duct stays split.
                doc.Regenerate();
                subStep.Commit();
                return result;
            }
            catch (Exception)
            {
                // Every failure is replaced by one generic exception, after finally has rolled
                // back the sub-transaction.
                result = false;
                throw new Exception("提取T型连接失败");
            }
            finally
            {
                if (subStep != null)
                {
                    TransactionStatus statu = subStep.GetStatus();
                    if (TransactionStatus.Committed != statu)
                    {
                        subStep.RollBack();
                    }
                }
            }
        }

        /// <summary>
        /// 先做个排序，第一根和第二根相连，
        /// 第三根风管在最右边，T形连接结果过程
        /// </summary>
        /// <param name="tmpducts"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IList<Duct> SortDuct(IList<Duct> tmpducts)
        {
            IList<Duct> ducts = new List<Duct>();
            // All three wrappers are built before the count is checked, so fewer than three ducts
            // throw here.
            PipeExtend<Duct> duct1 = new PipeExtend<Duct>(tmpducts[0]);
            PipeExtend<Duct> duct2 = new PipeExtend<Duct>(tmpducts[1]);
            PipeExtend<Duct> duct3 = new PipeExtend<Duct>(tmpducts[2]);
            //通过点在直线上判断，如果在车头或者在最后，需要调整
            if (3 == tmpducts.Count)
            {
                // A duct that is collinear with or parallel to the first is treated as its run
                // partner, and the remaining duct moves to the front as the branch. Example: with
                // input (a, b, c), where a and b are parallel, the result is (c, a, b).
                if (duct1.IsPipingOnLine(duct2.Piping) || duct1.IsParallel(duct2.Piping))
                {
                    ducts.Add(duct3.Piping);
                    ducts.Add(duct1.Piping);
                    ducts.Add(duct2.Piping);
                }
                else if (duct1.IsPipingOnLine(duct3.Piping) || duct1.IsParallel(duct3.Piping))
                {
                    ducts.Add(duct2.Piping);
                    ducts.Add(duct1.Piping);
                    ducts.Add(duct3.Piping);
                }
                else
                {
                    // When the first duct pairs with neither of the others, the caller's own list
                    // is returned, not a copy. The first duct is then assumed to be the branch.
                    ducts = tmpducts;
                }
            }
            else if (4 == tmpducts.Count)
            {
                // For four ducts, the first duct's partner is moved to index 1 and the other two
                // follow in their original order.
                PipeExtend<Duct> duct4 = new PipeExtend<Duct>(tmpducts[3]);
                if (duct1.IsPipingOnLine(duct2.Piping) || duct1.IsParallel(duct2.Piping))
                {
                    ducts = tmpducts;
                }
                else if (duct1.IsPipingOnLine(duct3.Piping) || duct1.IsParallel(duct3.Piping))
                {
                    ducts.Add(duct1.Piping);
                    ducts.Add(duct3.Piping);
                    ducts.Add(duct2.Piping);
                    ducts.Add(duct4.Piping);
                }
                else if (duct1.IsPipingOnLine(duct4.Piping) || duct1.IsParallel(duct4.Piping))
                {
                    ducts.Add(duct1.Piping);
                    ducts.Add(duct4.Piping);
                    ducts.Add(duct2.Piping);
                    ducts.Add(duct3.Piping);
                }
                else
                {
                    ducts = tmpducts;
                }

            }
            // Counts other than three or four leave the list empty.
            return ducts;
        }

        #endregion
    }
}
