/*
 * Places a tee, Y-shaped tee or cross duct fitting in a Revit document and connects three or four
 * selected ducts to it. Each public IsConnecteddBy method does the same steps in order. It
 * validates the selection and splits any duct picked for two slots at the point where the crossing
 * duct meets it. It then reduces the duct sizes to one vertical and one horizontal alignment,
 * loads and places the family at the main duct's end, and rotates it toward the ducts. Last,
 * inside a subtransaction, a Modify...Connect method writes size and offset parameters and joins
 * each duct to the fitting opening facing it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;
using JalleNia.CloudFamily.Utils.FamilyHelp;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using JalleNia.CloudFamily.RevitAPI2016;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;


namespace JalleNia.CloudFamily.Utils.ConnectHelp
{
    /// <summary>
    /// 根据管件给风管连接尺寸
    /// </summary>
    public class ConnectDuctsByFitting
    {
        #region 风管连接管件
        /// <summary>
        /// 圆弧形Tee
        /// </summary>
        /// <param name="ducts">3根风管</param>
        /// <param name="xyzs">用于确定是哪个风管</param>
        /// <param name="fittingName">族名称</param>
        /// <param name="connMsg">信息</param>
        /// <param name="alignType">对齐方式：居上（连接件中心+侧支管中心+主管下表面）；居中（连接件中心+侧支管中心+主管中心）；居下（连接件中心+侧支管中心+主管上表面）</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsConnecteddByRoundAngleTee(IList<Autodesk.Revit.DB.Mechanical.Duct> ducts, IList<XYZ> xyzs, string fittingName, ref string connMsg, int alignType = 1)
        {
            // Declared outside the try so the finally block can roll back the sizing
            // subtransaction when it was started but not committed. Like every SubTransaction in
            // this class, it needs a Transaction already open on the document.
            SubTransaction trans = null;
            // Filled by Validucts through ref from ducts[0].Document; it stays null when the count
            // check fails first.
            Document doc = null;
            try
            {
                // Validucts wants three ducts and three pick points in the order A, B, C. A and B
                // must be parallel, C must be perpendicular to A, and C must be a different
                // element from A and from B. A and B may be the same element.
                if (!Validucts(ducts, xyzs, ref doc, ref connMsg))
                {
                    return false;
                }

                //判断是哪两根一样大小的风管
                //将重叠在一起的两个风管，重新生成得到三个不重叠的风管，并进行校验
                List<Alignments> listAlignment = new List<Alignments>();
                // Keeps the caller's list unless a duct has to be split, in which case it is
                // replaced by the split pieces plus C.
                IList<Autodesk.Revit.DB.Mechanical.Duct> newDucts = ducts;
                // Equal UniqueIds in slots 0 and 1 mean one continuous duct was picked on both
                // sides of C. For example, ducts = [X, X, Y]: X is cut where Y's line meets it, so
                // the tee gets three separate ducts.
                if (ducts[0].UniqueId == ducts[1].UniqueId)
                {
                    // Alignment is taken from the unsplit ducts. ConstantVertical compares A
                    // (ducts[0]) with C (ducts[2]) vertically and always returns HorizontalMiddle
                    // as the horizontal part.
                    listAlignment = ConstantVertical(ducts, ref connMsg);
                    // Returns [piece nearer the first pick point, other piece, C]. Null means no
                    // intersection point was found, and connMsg already holds the reason.
                    newDucts = IdenticalDuctBreak(ducts, doc, xyzs, ref connMsg);
                    if (newDucts == null)
                    {
                        return false;
                    }
                }
                else
                {
                    // With three separate ducts, the vertical options of A against B and of A
                    // against C are intersected, and the horizontal option comes from A against B.
                    listAlignment = IdenticalDuctNotStay(newDucts, ref connMsg);
                }
                // CoveredAlignment can only use exactly one vertical plus one horizontal entry, so
                // any other count stops here.
                if (listAlignment.Count != 2)
                {
                    connMsg = $"当前连接方案不可用";
                    return false;
                }
                //放置族并连接风管
                PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipeA = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(newDucts[0]);//A->B
                // From here the list positions fix the roles: index 0 is A, 1 is B and 2 is C.
                // CreateTeeFitting and CheckMirroFitting read the same positions.
                PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipeB = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(newDucts[1]);//D->E
                PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipeC = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(newDucts[2]);//C->E
                // Each end is the duct's connector nearest another duct's start point: A's end
                // nearest C, C's end nearest A, and B's end nearest A. These three ends are the
                // openings the fitting will join.
                Connector connA = pipeA.GetCloseConnector(pipeC.StartConnector.Origin);
                Connector connC = pipeC.GetCloseConnector(pipeA.StartConnector.Origin);
                Connector connB = pipeB.GetCloseConnector(pipeA.StartConnector.Origin);
                // An end that already has a connection stops the method before anything is placed.
                // A message box is shown instead, and connMsg is left unchanged.
                if (connA.IsConnected || connC.IsConnected || connB.IsConnected)
                {
                    MessageBox.Show(AppString.Text002, AppString.Text005);
                    return false;
                }

                // Folds the [vertical, horizontal] pair into one of nine combinations. For
                // example, [Top, HorizontalMiddle] gives TopMiddle; unmatched pairs give None.
                NineAlignments nineAlignment = CoveredAlignment(listAlignment);
                string fsName = fittingName; //TeeRound
                // Mirroring is decided from directions alone. It is true when C's end faces along
                // the local X axis of A's end connector.
                bool isMirro = CheckMirroFitting(newDucts, nineAlignment);
                // Loads the family if needed and places it at A's end inside its own committed
                // subtransaction, so a later rollback of trans leaves the placed instance in
                // place.
                FamilyInstance fi = CreateTeeFitting(doc, newDucts, fsName, isMirro, ref connMsg);
                if (fi == null)
                {
                    connMsg = $"族实例为空";
                    return false;
                }

                //旋转和移动族实例
                RotateElementToAlignAllDucts(fi, connA, connB, connC, doc);
                //校验3根风管尺寸并进行连接

                trans = new SubTransaction(doc);
                // Started only after placement and rotation, so it covers just the parameter
                // writes, moves and connections made by ModifyTeeSizeConnect.
                trans.Start();
                // The A, B, C order is not kept. ModifyTeeSizeConnect rematches these ends to
                // fitting openings by direction and sorts them by fitting connector Id.
                var fittingAllConn = new List<Connector>() { connA, connB, connC };
                // alignType 0, 1 or 2 selects top, middle or bottom offsets. Any other value
                // leaves the alignment-dependent offsets at zero.
                ModifyTeeSizeConnect(fittingAllConn, fi, alignType);
                trans.Commit();

                return true;
            }
            catch (Exception ex)
            {
                // Any exception ends the method with false. connMsg is not written here, so it
                // keeps whatever an earlier step put in it, possibly nothing.
                ex.ToString();
                return false;
            }
            finally
            {
                // Runs on every exit path. trans is non-null only when execution reached the
                // sizing step.
                if (trans != null)
                {
                    Autodesk.Revit.DB.TransactionStatus status = trans.GetStatus();
                    // Only a committed subtransaction is left alone; a started but unfinished one
                    // is rolled back.
                    if (Autodesk.Revit.DB.TransactionStatus.Committed != status)
                    {
                        trans.RollBack();
                    }
                }
            }
        }
        /// <summary>
        /// Y型三通
        /// </summary>
        /// <param name="ducts">3根风管</param>
        /// <param name="xyzs">用于确定是哪个风管</param>
        /// <param name="fittingName">族名称</param>
        /// <param name="connMsg">信息</param>
        /// <param name="alignType">对齐方式：居上（连接件中心+侧支管中心+主管下表面）；居中（连接件中心+侧支管中心+主管中心）；居下（连接件中心+侧支管中心+主管上表面）</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsConnecteddByYShapeTee(IList<Autodesk.Revit.DB.Mechanical.Duct> ducts, IList<XYZ> xyzs, string fittingName, ref string connMsg, int alignType = 1)
        {
            SubTransaction trans = null;
            Document doc = null;
            try
            {
                // Validucts2 wants A first, followed by the two branches. Both B and C must be
                // perpendicular to A, and neither may be the same element as A. B and C may be one
                // element.
                if (!Validucts2(ducts, xyzs, ref doc, ref connMsg))
                {
                    return false;
                }

                //判断是哪两根一样大小的风管
                //将重叠在一起的两个风管，重新生成得到三个不重叠的风管，并进行校验
                List<Alignments> listAlignment = new List<Alignments>();
                IList<Autodesk.Revit.DB.Mechanical.Duct> newDucts = ducts;
                // Here the shared duct is the branch pair. Equal UniqueIds in slots 1 and 2 mean
                // one duct was picked for both B and C, so it is cut where A's line meets it.
                if (ducts[1].UniqueId == ducts[2].UniqueId)
                {
                    // Uses the same ConstantVertical as the tee, which compares ducts[0] (A) with
                    // ducts[2].
                    listAlignment = ConstantVertical(ducts, ref connMsg);
                    // Returns [A, piece nearer the second pick point, other piece], so A stays at
                    // index 0 as the later steps expect.
                    newDucts = IdenticalDuctBreak2(ducts, doc, xyzs, ref connMsg);
                    if (newDucts == null)
                    {
                        return false;
                    }
                }
                else
                {
                    // With three separate ducts, A is compared with B along A's end direction, and
                    // B with C across it.
                    listAlignment = IdenticalDuctNotStay2(newDucts, ref connMsg);
                }
                if (listAlignment.Count != 2)
                {
                    connMsg = $"当前连接方案不可用";
                    return false;
                }
                //放置族并连接风管
                PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipeA = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(newDucts[0]);//A->B
                PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipeB = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(newDucts[1]);//D->E
                PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipeC = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(newDucts[2]);//C->E
                // Ends are chosen as for the tee: the connectors of A, C and B nearest the other
                // ducts' start points.
                Connector connA = pipeA.GetCloseConnector(pipeC.StartConnector.Origin);
                Connector connC = pipeC.GetCloseConnector(pipeA.StartConnector.Origin);
                Connector connB = pipeB.GetCloseConnector(pipeA.StartConnector.Origin);
                if (connA.IsConnected || connC.IsConnected || connB.IsConnected)
                {
                    MessageBox.Show(AppString.Text002, AppString.Text005);
                    return false;
                }

                NineAlignments nineAlignment = CoveredAlignment(listAlignment);
                string fsName = fittingName; //YShapeTee
                // The Y-tee is always placed unmirrored; its orientation comes only from the
                // rotation step.
                bool isMirro = false;
                FamilyInstance fi = CreateTeeFitting(doc, newDucts, fsName, isMirro, ref connMsg);
                if (fi == null)
                {
                    connMsg = $"族实例为空";
                    return false;
                }

                //旋转和移动族实例
                RotateElementToAlignAllDucts(fi, connA, connB, connC, doc);
                //校验3根风管尺寸并进行连接

                trans = new SubTransaction(doc);
                trans.Start();
                var fittingAllConn = new List<Connector>() { connA, connB, connC };
                // Writes the Y-tee sizes and offsets, moves the branch opening onto the branch
                // duct's axis, then connects the openings that face their ducts.
                ModifyYTeeSizeConnect(fittingAllConn, fi, alignType);
                trans.Commit();

                return true;
            }
            catch (Exception ex)
            {
                ex.ToString();
                return false;
            }
            finally
            {
                if (trans != null)
                {
                    Autodesk.Revit.DB.TransactionStatus status = trans.GetStatus();
                    if (Autodesk.Revit.DB.TransactionStatus.Committed != status)
                    {
                        trans.RollBack();
                    }
                }
            }
        }
        /// <summary>
        /// 四通Cross
        /// </summary>
        /// <param name="ducts">4根风管</param>
        /// <param name="xyzs">用于确定是哪个风管</param>
        /// <param name="fittingName">族名称</param>
        /// <param name="connMsg">信息</param>
        /// <param name="alignType">对齐方式：居上（连接件中心+侧支管中心+主管下表面）；居中（连接件中心+侧支管中心+主管中心）；居下（连接件中心+侧支管中心+主管上表面）</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsConnecteddByCross(IList<Autodesk.Revit.DB.Mechanical.Duct> ducts, IList<XYZ> xyzs, string fittingName, ref string connMsg, int alignType = 1)
        {
            SubTransaction trans = null;
            Document doc = null;
            try
            {
                // Validucts3 wants four ducts in the order A, B, C, D. A must be parallel to B, C
                // parallel to D, and both C and D perpendicular to A. A may equal B and C may
                // equal D, but no duct of one pair may equal a duct of the other.
                if (!Validucts3(ducts, xyzs, ref doc, ref connMsg))
                {
                    return false;
                }

                //判断是哪两根一样大小的风管
                //将重叠在一起的两个风管，重新生成得到三个不重叠的风管，并进行校验
                List<Alignments> listAlignment = new List<Alignments>();
                IList<Autodesk.Revit.DB.Mechanical.Duct> newDucts = ducts;
                // Either pair may be one duct picked twice: [X, X, C, D], [A, B, Y, Y] or [X, X,
                // Y, Y]. Each such duct is cut where a duct of the other pair meets it.
                if (ducts[0].UniqueId == ducts[1].UniqueId || ducts[2].UniqueId == ducts[3].UniqueId)
                {
                    // Picks the alignment routine from the duplicate pattern and runs it on three
                    // of the four ducts.
                    listAlignment = IndentialBothDucts(ducts, ref connMsg);
                    // Returns four ducts in the order A-side, B-side, C-side, D-side, replacing
                    // only the pairs that were split.
                    newDucts = IdentialDuctsBreak(ducts, doc, xyzs, ref connMsg);
                    if (newDucts == null)
                    {
                        return false;
                    }
                }
                else
                {
                    // With four separate ducts, vertical options must agree across A-B, A-C and
                    // C-D, and horizontal options across A-B and C-D.
                    listAlignment = IdenticalDuctsNotStay(newDucts, ref connMsg);
                }
                if (listAlignment.Count != 2)
                {
                    connMsg = $"当前连接方案不可用";
                    return false;
                }
                //放置族并连接风管
                PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipeA = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(newDucts[0]);//A->B
                PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipeB = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(newDucts[1]);//D->E
                PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipeC = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(newDucts[2]);//C->E
                PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipeD = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(newDucts[3]);//C->E

                // Ends are chosen as for the tee; D's end is its connector nearest A's start.
                Connector connA = pipeA.GetCloseConnector(pipeC.StartConnector.Origin);
                Connector connC = pipeC.GetCloseConnector(pipeA.StartConnector.Origin);
                Connector connB = pipeB.GetCloseConnector(pipeA.StartConnector.Origin);
                Connector connD = pipeD.GetCloseConnector(pipeA.StartConnector.Origin);
                // Any end that already has a connection stops the method before a fitting is
                // placed.
                if (connA.IsConnected || connC.IsConnected || connB.IsConnected || connD.IsConnected)
                {
                    MessageBox.Show(AppString.Text002, AppString.Text005);
                    return false;
                }

                // Unlike the tees, the nine-way result here decides the vertical offset mode
                // passed to ModifyCrossSizeConnect.
                NineAlignments nineAlignment = CoveredAlignment(listAlignment);
                string fsName =fittingName;//CrossConnect
                bool isMirro = false;
                // The cross goes through the same CreateTeeFitting, so it is placed unmirrored at
                // A's end.
                FamilyInstance fi = CreateTeeFitting(doc, newDucts, fsName, isMirro, ref connMsg);
                if (fi == null)
                {
                    connMsg = $"族实例为空";
                    return false;
                }

                //旋转和移动族实例
                RotateElementToAlignAllDucts(fi, connA, connB, connC, doc);
                //校验4根风管尺寸并进行连接

                trans = new SubTransaction(doc);
                trans.Start();
                // D's end is added fourth. The rotation step used only A, B and C, so D's opening
                // is found afterwards by direction in GetFittingAllConn.
                var fittingAllConn = new List<Connector>() { connA, connB, connC, connD };
                // Overwrites the alignType argument. TopMiddle gives 0, MiddleMiddle 1 and
                // BottomMiddle 2; every other combination falls back to 1. For example, [Top,
                // HorizontalMiddle] becomes TopMiddle and then 0.
                switch (nineAlignment)
                {
                    case NineAlignments.TopMiddle:
                        alignType = 0;
                        break;
                    case NineAlignments.MiddleMiddle:
                        alignType = 1;
                        break;
                    case NineAlignments.BottomMiddle:
                        alignType = 2;
                        break;
                    default:
                        alignType = 1;
                        break;
                }
                ModifyCrossSizeConnect(fittingAllConn, fi, alignType);
                trans.Commit();

                return true;
            }
            catch (Exception ex)
            {
                ex.ToString();
                return false;
            }
            finally
            {
                if (trans != null)
                {
                    Autodesk.Revit.DB.TransactionStatus status = trans.GetStatus();
                    if (Autodesk.Revit.DB.TransactionStatus.Committed != status)
                    {
                        trans.RollBack();
                    }
                }
            }
        }       
       #endregion
        /// <summary>
        /// 修改管件尺寸并连接3根风管
        /// </summary>
        /// <param name="listConn"></param>
        /// <param name="fi"></param>

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ModifySizeAndConnect(List<Connector> listConn, FamilyInstance fi)
        {
            // iNum ensures only the first duct in the list fixes the fitting's position. For [A,
            // B, C], the fitting is moved once onto A's axis, then all three openings are sized
            // and connected.
            int iNum = 0;
            foreach (Connector connPre in listConn)
            {
                // The fitting opening for a duct is the one facing opposite the duct's end. If
                // several face that way the last one found is used; if none does, connCur is null.
                Connector connCur = GetConnectorByTheSameVector(fi, -connPre.CoordinateSystem.BasisZ);
                connCur.Width = connPre.Width;
                connCur.Height = connPre.Height;
                //判断是否为侧向管件
                XYZ zDir = new XYZ(0, 0, 1);
                // A family whose name contains "侧" and whose facing × hand normal is neither +Z
                // nor -Z (tolerance 0.001) is treated as standing on its side. The duct's width
                // and height are then copied crosswise.
                if ((fi.Symbol.Family).Name.Contains("侧") && (!(fi.FacingOrientation.CrossProduct(fi.HandOrientation).IsAlmostEqualTo(zDir, 0.001))
                    && !fi.FacingOrientation.CrossProduct(fi.HandOrientation).IsAlmostEqualTo(-zDir, 0.001)))
                {
                    connCur.Width = connPre.Height;
                    connCur.Height = connPre.Width;
                }

                // Only the first duct moves the fitting. Its opening is projected onto the unbound
                // line through the duct end along the duct's direction, and the whole instance is
                // shifted by the difference.
                if (iNum == 0)//第一根风管
                {
                    LineExtend line = new LineExtend(Autodesk.Revit.DB.Line.CreateUnbound(connPre.Origin, connPre.CoordinateSystem.BasisZ));
                    XYZ projP = line.GetProject(connCur.Origin);
                    XYZ move = projP - connCur.Origin;
                    ElementTransformUtils.MoveElement(fi.Document, fi.Id, move);
                    iNum++;
                }
                // Every duct is connected, including those whose opening was not moved onto its
                // axis.
                connPre.ConnectTo(connCur);
            }
        }
        /// <summary>
        /// tee 修改管件尺寸并连接3根风管
        /// </summary>
        /// <param name="listConn"></param>
        /// <param name="fi"></param>

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ModifyTeeSizeConnect(List<Connector> listConn, FamilyInstance fi, int alignType)
        {
            //获取3个连接口
            Dictionary<Connector, Connector> dicConn = GetFittingAllConn(fi, listConn);
            //获取相关尺寸
            Autodesk.Revit.DB.Parameter parWidth = fi.GetParameter("管件宽度");
            // Parameters are looked up by name on the instance. The -600 group is written from the
            // second duct in connector-Id order, the -500 group from the third, and 管道偏移 from the
            // main size.
            Autodesk.Revit.DB.Parameter parHeight = fi.GetParameter("管件高度");
            Autodesk.Revit.DB.Parameter parW_600 = fi.GetParameter("管道宽度-600");
            Autodesk.Revit.DB.Parameter parH_600 = fi.GetParameter("管道高度-600");
            Autodesk.Revit.DB.Parameter parW_500 = fi.GetParameter("管道宽度-500");
            Autodesk.Revit.DB.Parameter parH_500 = fi.GetParameter("管道高度-500");
            Autodesk.Revit.DB.Parameter parOffset600 = fi.GetParameter("管道偏移-600");
            Autodesk.Revit.DB.Parameter parOffset500 = fi.GetParameter("管道偏移-500");
            Autodesk.Revit.DB.Parameter parOffset = fi.GetParameter("管道偏移");
            //获取主管尺寸
            double mainWidth = (from s in dicConn where s.Key.Id == 1 select s).FirstOrDefault().Value.Width;
            // Main height is read from the duct paired with fitting connector Id 1; mainWidth is
            // read the same way just above.
            double mainHeight = (from s in dicConn where s.Key.Id == 1 select s).FirstOrDefault().Value.Height;
            XYZ zDir = new XYZ(0, 0, 1);
            double offset = 0.0;
            double offset2 = 0.0;
            double offset3 = 0.0;
            // GetFittingAllConn returns entries sorted by fitting connector Id, so listVALUE[0],
            // [1] and [2] are the ducts at the openings in ascending Id order. The parameter
            // writes below rely on that order.
            List<Connector> listKEY = new List<Connector>(dicConn.Keys);
            List<Connector> listVALUE = new List<Connector>(dicConn.Values);
            //根据族公式，判断主管尺寸怎么设置
            if ((fi.Symbol.Family).Name.Contains("侧") && (!(fi.FacingOrientation.CrossProduct(fi.HandOrientation).IsAlmostEqualTo(zDir, 0.001))
                    && !fi.FacingOrientation.CrossProduct(fi.HandOrientation).IsAlmostEqualTo(-zDir, 0.001)))
            {
                // The overall fitting size is written only when all three openings found a duct.
                if (dicConn.Count == 3)
                {
                    // Crosswise for a side-standing family: the duct's height goes to 管件宽度 and its
                    // width to 管件高度.
                    parWidth.Set(listVALUE[0].Height);
                    parHeight.Set( listVALUE[0].Width);
                }
                // On a side-standing family both branch offsets are half the main width, and
                // alignType only changes 管道偏移. For bottom (2) with main height 0.8 and second-duct
                // height 0.4: 0.8 − 0.2 = 0.6.
                offset = mainWidth / 2;
                offset2 = mainWidth / 2;
                if (alignType == 0)//top
                {
                    offset3 = listVALUE[1].Height / 2;
                }
                else if (alignType == 1)//middle
                {
                    offset3 = mainHeight / 2;
                }
                else if (alignType == 2)//buttom
                {
                    offset3 = mainHeight - listVALUE[1].Height / 2;
                }
                
                parOffset600.Set(offset);
                parOffset500.Set(offset2);
                parOffset.Set(offset3);

                // Branch sizes are also written crosswise: height into the width parameters and
                // width into the height parameters.
                parW_600.Set(listVALUE[1].Height);
                parH_600.Set(listVALUE[1].Width);
                parW_500.Set(listVALUE[2].Height);
                parH_500.Set(listVALUE[2].Width);
            }
            else
            {
                if (dicConn.Count == 3)
                {
                    // For a family lying flat, the first duct's width and height are copied
                    // unchanged.
                    parWidth.Set(listVALUE[0].Width);
                    parHeight.Set(listVALUE[0].Height);
                }
                // Top (0) places each branch centre half its own height below the main duct's
                // height. With main height 1.0 and branch heights 0.4 and 0.6, the offsets are 0.8
                // and 0.7. Middle gives 0.5 for both; bottom gives 0.2 and 0.3.
                if (alignType == 0)//top
                {
                    offset = mainHeight - listVALUE[1].Height / 2;
                    offset2 = mainHeight - listVALUE[2].Height / 2;
                    // In all three modes, 管道偏移 is half the main width.
                    offset3 = mainWidth / 2;
                }
                else if (alignType == 1)//middle
                {
                    offset = mainHeight / 2;
                    offset2 = mainHeight / 2;
                    offset3 = mainWidth / 2;
                }
                else if (alignType == 2)//butooms
                {
                    offset = listVALUE[1].Height / 2;
                    offset2 = listVALUE[2].Height / 2;
                    offset3 = mainWidth / 2;
                }
                
                parOffset600.Set(offset);
                parOffset500.Set(offset2);
                parOffset.Set(offset3);

                // Branch sizes are copied unswapped, second duct first.
                parW_600.Set(listVALUE[1].Width);
                parH_600.Set(listVALUE[1].Height);
                parW_500.Set(listVALUE[2].Width);
                parH_500.Set(listVALUE[2].Height);
            }


            //设置偏移 
            SetFittingParaOffset(dicConn, ref fi);
            //族布置好后进行连接
            foreach (KeyValuePair<Autodesk.Revit.DB.Connector, Autodesk.Revit.DB.Connector> kv in dicConn)
            {
                Connector fittingConn = kv.Key;
                Connector ductConn = kv.Value;
                // Only pairs that face exactly opposite, within IsAlmostEqualTo's default
                // tolerance, are connected. A pair that no longer faces after resizing and moving
                // is skipped without a message.
                if (ductConn.CoordinateSystem.BasisZ.IsAlmostEqualTo(-fittingConn.CoordinateSystem.BasisZ))
                {
                    ductConn.ConnectTo(fittingConn);
                }
            }
        }
        /// <summary>
        /// Y-tee 修改管件尺寸并连接3根风管
        /// </summary>
        /// <param name="listConn"></param>
        /// <param name="fi"></param>

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ModifyYTeeSizeConnect(List<Connector> listConn, FamilyInstance fi, int alignType)
        {
            //获取3个连接口
            Dictionary<Connector, Connector> dicConn = GetFittingAllConn(fi, listConn);
            //获取相关尺寸
            Autodesk.Revit.DB.Parameter parWidth = fi.GetParameter("管件宽度");
            // The parameter set is the same as the tee's. Here the family is never treated as
            // side-standing, and the overall size is written without checking how many openings
            // matched.
            Autodesk.Revit.DB.Parameter parHeight = fi.GetParameter("管件高度");
            
            Autodesk.Revit.DB.Parameter parW_600 = fi.GetParameter("管道宽度-600");
            Autodesk.Revit.DB.Parameter parH_600 = fi.GetParameter("管道高度-600");
            Autodesk.Revit.DB.Parameter parW_500 = fi.GetParameter("管道宽度-500");
            Autodesk.Revit.DB.Parameter parH_500 = fi.GetParameter("管道高度-500");
            
            Autodesk.Revit.DB.Parameter parOffset600 = fi.GetParameter("管道偏移-600");
            Autodesk.Revit.DB.Parameter parOffset500 = fi.GetParameter("管道偏移-500");
            Autodesk.Revit.DB.Parameter parOffset = fi.GetParameter("管道偏移");
            //获取主管和支管尺寸
            double mainHeight = (from s in dicConn where s.Key.Id == 1 select s).FirstOrDefault().Value.Height;
            // The Y-tee's 管道偏移 uses half the width of the duct at fitting connector Id 2, not the
            // main width.
            double branchWidth = (from s in dicConn where s.Key.Id == 2 select s).FirstOrDefault().Value.Width;
            double offset = 0.0;
            double offset2 = 0.0;
            double offset3 = 0.0;
            List<Connector> listKEY = new List<Connector>(dicConn.Keys);
            List<Connector> listVALUE = new List<Connector>(dicConn.Values);
            // The overall fitting size comes from the duct at the lowest connector Id.
            parWidth.Set(listVALUE[0].Width);
            parHeight.Set(listVALUE[0].Height);
            // Branch offsets follow the flat tee's rules. For example, bottom (2) with branch
            // heights 0.3 and 0.5 gives 0.15 and 0.25; top with main height 1.0 gives 0.85 and
            // 0.75.
            if (alignType == 0)//top
            {
                offset = mainHeight - listVALUE[1].Height / 2;
                offset2 = mainHeight - listVALUE[2].Height / 2;
                offset3 = branchWidth / 2;
            }
            else if (alignType == 1)//middle
            {
                offset = mainHeight / 2;
                offset2 = mainHeight / 2;
                offset3 = branchWidth / 2;
            }
            else if (alignType == 2)//butooms
            {
                offset = listVALUE[1].Height / 2;
                offset2 = listVALUE[2].Height / 2;
                offset3 = branchWidth / 2;
            }

            parOffset600.Set(offset);
            parOffset500.Set(offset2);
            parOffset.Set(offset3);

            parW_600.Set(listVALUE[1].Width);
            parH_600.Set(listVALUE[1].Height);
            parW_500.Set(listVALUE[2].Width);
            parH_500.Set(listVALUE[2].Height);

            //将支管连接口移动到风管轴线上
            Connector branchDuctConn = (from s in dicConn where s.Key.Id == 2 select s).FirstOrDefault().Value;
            // The fitting opening at connector Id 2 is paired with the branch duct end read just
            // above.
            Connector branchFittingConn = (from s in dicConn where s.Key.Id == 2 select s).FirstOrDefault().Key;
            LineExtend branchLine = new LineExtend(branchDuctConn.Origin, branchDuctConn.Origin.Add(branchDuctConn.CoordinateSystem.BasisZ * 0.2));
            // When the branch opening is off that axis, the whole fitting is moved by the vector
            // from the opening to its projection. After resizing, the opening then sits on the
            // branch duct's centre line.
            if (!branchLine.IsPointOnLine(branchFittingConn.Origin))
            {
                XYZ projP = branchLine.GetProject(branchFittingConn.Origin);
                XYZ move = projP - branchFittingConn.Origin;
                ElementTransformUtils.MoveElement(fi.Document, fi.Id, move);
            }
            // Regenerate refreshes connector positions after the parameter writes and the move.
            // The elevation step and the direction checks that follow read these positions.
            fi.Document.Regenerate();

            //设置偏移 
            SetFittingParaOffset(dicConn, ref fi);

            //判断连接方向是否一致才能连接，一致就连接
            foreach (KeyValuePair<Autodesk.Revit.DB.Connector, Autodesk.Revit.DB.Connector> kv in dicConn)
            {
                Connector fittingConn = kv.Key;
                Connector ductConn = kv.Value;
                if (ductConn.CoordinateSystem.BasisZ.IsAlmostEqualTo(-fittingConn.CoordinateSystem.BasisZ))
                {
                    ductConn.ConnectTo(fittingConn);
                }
            }
        }
        /// <summary>
        /// Cross 修改管件尺寸并连接4根风管
        /// </summary>
        /// <param name="listConn"></param>
        /// <param name="fi"></param>

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ModifyCrossSizeConnect(List<Connector> listConn, FamilyInstance fi, int alignType)
        {
            //获取4个连接口
            Dictionary<Connector, Connector> dicConn = GetFittingAllConn(fi, listConn);
            //获取相关尺寸
            Autodesk.Revit.DB.Parameter parWidth = fi.GetParameter("管件宽度");
            // The variables named _300 and _100 hold the -600 and -500 parameters. The fourth
            // opening uses 管道宽度 and 管道高度, and its offset goes to 偏移左-300.
            Autodesk.Revit.DB.Parameter parHeight = fi.GetParameter("管件高度");
            Autodesk.Revit.DB.Parameter parW_300 = fi.GetParameter("管道宽度-600");
            Autodesk.Revit.DB.Parameter parH_300 = fi.GetParameter("管道高度-600");
            Autodesk.Revit.DB.Parameter parW_100 = fi.GetParameter("管道宽度-500");
            Autodesk.Revit.DB.Parameter parH_100 = fi.GetParameter("管道高度-500");
            Autodesk.Revit.DB.Parameter parWX = fi.GetParameter("管道宽度");
            Autodesk.Revit.DB.Parameter parHX = fi.GetParameter("管道高度");

            Autodesk.Revit.DB.Parameter parOffset300 = fi.GetParameter("管道偏移-600");
            Autodesk.Revit.DB.Parameter parOffset100 = fi.GetParameter("管道偏移-500");
            Autodesk.Revit.DB.Parameter parOffsetX = fi.GetParameter("偏移左-300");
            Autodesk.Revit.DB.Parameter parOffset = fi.GetParameter("管道偏移");
            //获取主管尺寸
            double mainWidth = (from s in dicConn where s.Key.Id == 1 select s).FirstOrDefault().Value.Width;
            // Both main dimensions come from the duct paired with fitting connector Id 1.
            double mainHeight = (from s in dicConn where s.Key.Id == 1 select s).FirstOrDefault().Value.Height;
            double offset300 = 0.0;
            double offset100 = 0.0;
            double offsetX = 0.0;
            double offsetMain = 0.0;
            List<Connector> listKEY = new List<Connector>(dicConn.Keys);
            List<Connector> listVALUE = new List<Connector>(dicConn.Values);
            // The overall size is written only when all four openings found a duct.
            if (dicConn.Count == 4)
            {
                parWidth.Set(listVALUE[0].Width);
                parHeight.Set(listVALUE[0].Height);
            }
            
            // Each of the three non-main openings gets its own offset. Top is main height minus
            // half its height, bottom is half its height, and middle is half the main height. For
            // top with main 1.2 and heights 0.6, 0.4, 0.6, the offsets are 0.9, 1.0, 0.9.
            if (alignType == 0)//top
            {
                offset300 = mainHeight - listVALUE[1].Height / 2;
                offset100 = mainHeight - listVALUE[2].Height / 2;
                offsetX = mainHeight - listVALUE[3].Height / 2;
                // offsetMain is half the main width in every mode.
                offsetMain = mainWidth / 2;
            }
            else if (alignType == 1)//middle
            {
                offset300 = mainHeight / 2;
                offset100 = mainHeight / 2;
                offsetX = mainHeight / 2;
                offsetMain = mainWidth / 2;
            }
            else if(alignType == 2)//buttom
            {
                offset300 = listVALUE[1].Height / 2;
                offset100 = listVALUE[2].Height / 2;
                offsetX = listVALUE[3].Height / 2;
                offsetMain = mainWidth / 2;
            }
            parOffset300.Set(offset300);
            parOffset100.Set(offset100);
            parOffsetX.Set(offsetX);
            parOffset.Set(offsetMain);

            // Sizes are copied in connector-Id order: second duct to the -600 group, third to the
            // -500 group, fourth to the unsuffixed pair.
            parW_300.Set(listVALUE[1].Width);
            parH_300.Set(listVALUE[1].Height);
            parW_100.Set(listVALUE[2].Width);
            parH_100.Set(listVALUE[2].Height);
            parWX.Set(listVALUE[3].Width);
            parHX.Set(listVALUE[3].Height);
            //设置偏移 
            SetFittingParaOffset(dicConn, ref fi);
            //判断连接方向是否一致才能连接，一致就连接
            foreach (KeyValuePair<Autodesk.Revit.DB.Connector, Autodesk.Revit.DB.Connector> kv in dicConn)
            {
                Connector fittingConn = kv.Key;
                Connector ductConn = kv.Value;
                // As for the tees, only directly opposing pairs are connected.
                if (ductConn.CoordinateSystem.BasisZ.IsAlmostEqualTo(-fittingConn.CoordinateSystem.BasisZ))
                {
                    ductConn.ConnectTo(fittingConn);
                }
            }
        }
        /// <summary>
        /// 设置管件偏移尺寸
        /// </summary>
        /// <param name="dicConn"></param>
        /// <param name="fi"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void SetFittingParaOffset(Dictionary<Connector, Connector> dicConn, ref FamilyInstance fi)
        {
            // The target height is the origin of the duct end paired with fitting connector Id 1;
            // the first such entry is used.
            XYZ xyz = (from s in dicConn where s.Key.Id == 1 select s).FirstOrDefault().Value.Origin;
            Parameter paraOffset = fi.GetParameter(BuiltInParameter.INSTANCE_ELEVATION_PARAM);
            // The instance elevation is relative to its level, so the level's elevation is
            // subtracted. A duct end at Z = 10.5 on a level at 3.0 gives an offset of 7.5.
            ElementId levelId = fi.GetParameter(BuiltInParameter.FAMILY_LEVEL_PARAM).AsElementId();
            double pipeOffset = (fi.Document.GetElement(levelId) as Level).Elevation;
            // The offset is written only when the instance exposes that parameter. fi is passed by
            // ref but is only read.
            if (paraOffset !=null)
            {
                paraOffset.Set(xyz.Z - pipeOffset);
            }
        }
        /// <summary>
        /// 获取管件的所有端口
        /// </summary>
        /// <param name="fitting"></param>
        /// <param name="listConn"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Dictionary<Connector, Connector> GetFittingAllConn(FamilyInstance fitting, List<Connector> listConn)
        {
            // Pairs each fitting connector with the duct end facing it. A fitting connector
            // matches when its Z direction equals the reverse of the duct connector's Z direction.
            Dictionary<Connector, Connector> dicConn = new Dictionary<Connector, Connector>();
            // A null fitting yields an empty dictionary.
            if (fitting != null)
            {
                ConnectorSet connSet = fitting.MEPModel.ConnectorManager.Connectors;
                foreach (Connector ductConn in listConn)
                {
                    XYZ vector = -ductConn.CoordinateSystem.BasisZ;
                    foreach (Connector fitConn in connSet)
                    {
                        // Every match is added. A fitting connector matched by a second duct end
                        // makes Dictionary.Add throw, which the public callers turn into false.
                        if (fitConn != null && fitConn.CoordinateSystem.BasisZ.IsAlmostEqualTo(vector))
                        {
                            dicConn.Add(fitConn, ductConn);
                        }
                    }
                }
            }
            // Sorting by fitting connector Id gives the callers their index order, lowest Id
            // first. A new Dictionary is built from the sorted pairs.
            dicConn = dicConn.OrderBy(x => x.Key.Id).ToDictionary(x => x.Key, x => x.Value);
            return dicConn;
        }
        /// <summary>
        /// 获取方向与目标方向一致的风管的连接件
        /// </summary>
        /// <param name="fi"></param>
        /// <param name="vector"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Connector GetConnectorByTheSameVector(FamilyInstance fi, XYZ vector)
        {
            // Scans every connector of the instance and keeps the last one whose Z direction
            // matches vector. Returns null for a null instance or when nothing matches.
            ConnectorSetIterator iter = null;
            Connector tempConn = null;
            if (fi != null)
            {
                iter = fi.MEPModel.ConnectorManager.Connectors.ForwardIterator();
                while (iter.MoveNext())
                {
                    if (iter.Current is Connector connector)
                    {
                        if (connector.CoordinateSystem.BasisZ.IsAlmostEqualTo(vector))
                        {
                            tempConn = connector;
                        }
                    }
                }
            }
            return tempConn;
        }
        /// <summary>
        /// 对弯直三通校验
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool Validucts(IList<Autodesk.Revit.DB.Mechanical.Duct> ducts, IList<XYZ> xyzs, ref Document doc, ref string connMsg)
        {
            // Both counts must be exactly 3; a count of 2 or 4 is rejected.
            if (ducts.Count != 3 || !(xyzs.Count == 3))
            {
                connMsg = "请选择符合需求的3根风管";
                return false;
            }

            // Handed back through ref so the caller can place the fitting in the same document.
            doc = ducts[0].Document;
            // Each wrapper takes its pick point; the checks below use only element Ids and
            // directions.
            PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipeA = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(ducts[0], xyzs[0]);//A->B
            PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipeB = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(ducts[1], xyzs[1]);//D->E
            PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipeC = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(ducts[2], xyzs[2]);//C->E

            // The all-three-equal case is tested first so its message takes precedence over the
            // pairwise ones.
            if (pipeA.Piping.Id.Equals(pipeB.Piping.Id) && pipeA.Piping.Id.Equals(pipeC.Piping.Id))
            {
                connMsg = "3根风管完全重叠";
                return false;
            }

            if (pipeA.Piping.Id.Equals(pipeC.Piping.Id))
            {
                connMsg = "C管和AB管重叠";
                return false;
            }

            if (pipeB.Piping.Id.Equals(pipeC.Piping.Id))
            {
                connMsg = "C管和DE管重叠";
                return false;
            }

            // Direction checks come after the Id checks: C must be perpendicular to A, and B
            // parallel to A.
            if (!pipeA.IsVertical(ducts[2]))
            {
                connMsg = "确保选择C为主管";
                return false;
            }

            if (!pipeA.IsParallel(ducts[1]))
            {
                connMsg = $"请确认A和B平行";
                return false;
            }
            return true;
        }
        /// <summary>
        /// Y型三通校验
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool Validucts2(IList<Autodesk.Revit.DB.Mechanical.Duct> ducts, IList<XYZ> xyzs, ref Document doc, ref string connMsg)
        {
            // The same count rule as Validucts: exactly three ducts and three pick points.
            if (ducts.Count != 3 || !(xyzs.Count == 3))
            {
                connMsg = "请选择符合需求的3根风管";
                return false;
            }

            doc = ducts[0].Document;
            PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipeA = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(ducts[0], xyzs[0]);//A->B
            PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipeB = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(ducts[1], xyzs[1]);//D->E
            PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipeC = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(ducts[2], xyzs[2]);//C->E

            if (pipeA.Piping.Id.Equals(pipeB.Piping.Id) && pipeA.Piping.Id.Equals(pipeC.Piping.Id))
            {
                connMsg = "3根风管完全重叠";
                return false;
            }

            if (pipeA.Piping.Id.Equals(pipeC.Piping.Id))
            {
                connMsg = "C管和AB管重叠";
                return false;
            }

            // Unlike the tee, A sharing an element with B is rejected; B sharing with C is allowed
            // and handled later by splitting.
            if (pipeA.Piping.Id.Equals(pipeB.Piping.Id))
            {
                connMsg = "A管和BC管重叠";
                return false;
            }

            if (!pipeA.IsVertical(ducts[2]))
            {
                connMsg = "确保选择C为主管";
                return false;
            }

            // Both branches must be perpendicular to A; B is no longer required to be parallel to
            // A.
            if (!pipeA.IsVertical(ducts[1]))
            {
                connMsg = $"请确认A和B垂直";
                return false;
            }
            return true;
        }
        /// <summary>
        /// 四通校验
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool Validucts3(IList<Autodesk.Revit.DB.Mechanical.Duct> ducts, IList<XYZ> xyzs, ref Document doc, ref string connMsg)
        {
            // Four ducts and four pick points are required for the cross.
            if (ducts.Count != 4 || !(xyzs.Count == 4))
            {
                connMsg = "请选择符合需求的4根风管";
                return false;
            }

            doc = ducts[0].Document;
            PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipeA = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(ducts[0], xyzs[0]);//A->B
            PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipeB = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(ducts[1], xyzs[1]);//D->E
            PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipeC = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(ducts[2], xyzs[2]);//C->E
            PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipeD = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(ducts[3], xyzs[3]);//C->E

            // The all-four-equal case reports the same message text as the three-duct check.
            if (pipeA.Piping.Id.Equals(pipeB.Piping.Id) && pipeA.Piping.Id.Equals(pipeC.Piping.Id) && pipeA.Piping.Id.Equals(pipeD.Piping.Id))
            {
                connMsg = "3根风管完全重叠";
                return false;
            }

            // Cross-pair sharing is rejected in all four combinations. Same-pair sharing (A with
            // B, C with D) is left for splitting.
            if (pipeA.Piping.Id.Equals(pipeC.Piping.Id))
            {
                connMsg = "C管和AB管重叠";
                return false;
            }

            if (pipeA.Piping.Id.Equals(pipeD.Piping.Id))
            {
                connMsg = "D管和AB管重叠";
                return false;
            }

            if (pipeB.Piping.Id.Equals(pipeC.Piping.Id))
            {
                connMsg = "C管和DE管重叠";
                return false;
            }

            if (pipeB.Piping.Id.Equals(pipeD.Piping.Id))
            {
                connMsg = "D管和DE管重叠";
                return false;
            }

            // C and D must each be perpendicular to A; the pairs are then checked for parallelism.
            if (!pipeA.IsVertical(ducts[2]))
            {
                connMsg = "确保选择C为主管";
                return false;
            }

            if (!pipeA.IsVertical(ducts[3]))
            {
                connMsg = "确保选择D和C为主管";
                return false;
            }

            if (!pipeA.IsParallel(ducts[1]))
            {
                connMsg = $"请确认A和B平行";
                return false;
            }

            if (!pipeC.IsParallel(ducts[3]))
            {
                connMsg = $"请确认C和D平行";
                return false;
            }
            return true;
        }
        /// <summary>
        /// 将重叠在一起的两个风管重新生成得到三个不重叠的风管
        /// 对弯直三通
        /// </summary>
        /// <param name="ducts"></param>
        /// <param name="doc"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private IList<Autodesk.Revit.DB.Mechanical.Duct> IdenticalDuctBreak(IList<Autodesk.Revit.DB.Mechanical.Duct> ducts, Document doc, IList<XYZ> xyzs, ref string connMsg)
        {
            //1、先处理AB，得到AB1，AB2，C管
            IList<Autodesk.Revit.DB.Mechanical.Duct> newDucts = CallCalBreakTwoDcuts(ducts[0], ducts[2], xyzs[0], doc, ref connMsg);
            // The shared duct ducts[0] is cut where C's line meets it. xyzs[0], the pick for A,
            // decides which piece becomes A.
            if (newDucts == null)
            {
                return null;
            }
            //2、组合得到AB1 AB2 C管
            IList<Autodesk.Revit.DB.Mechanical.Duct> detalDucts = new List<Autodesk.Revit.DB.Mechanical.Duct>();
            // Result order is [A piece, B piece, C], the same positions the original list used.
            detalDucts.Add(newDucts[0]);
            detalDucts.Add(newDucts[1]);
            detalDucts.Add(ducts[2]);
            return detalDucts;
        }
        /// <summary>
        /// Y型三通 将重叠在一起的两个风管重新生成得到三个不重叠的风管
        /// </summary>
        /// <param name="ducts"></param>
        /// <param name="doc"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private IList<Autodesk.Revit.DB.Mechanical.Duct> IdenticalDuctBreak2(IList<Autodesk.Revit.DB.Mechanical.Duct> ducts, Document doc, IList<XYZ> xyzs, ref string connMsg)
        {
            //1、先处理BC，得到BC1，BC2，A管
            IList<Autodesk.Revit.DB.Mechanical.Duct> newDucts = CallCalBreakTwoDcuts(ducts[2], ducts[0], xyzs[1], doc, ref connMsg);
            // ducts[2] is the shared branch duct, cut where A's line meets it. xyzs[1], the pick
            // for B, decides which piece is B.
            if (newDucts == null)
            {
                return null;
            }
            //2、组合得到A BC1 BC2管
            IList<Autodesk.Revit.DB.Mechanical.Duct> detalDucts = new List<Autodesk.Revit.DB.Mechanical.Duct>();
            detalDucts.Add(ducts[0]);
            detalDucts.Add(newDucts[0]);
            detalDucts.Add(newDucts[1]);
            return detalDucts;
        }
        /// <summary>
        /// Cross 将重叠在一起的风管重新生成得到不重叠的风管
        /// 四通
        /// </summary>
        /// <param name="ducts"></param>
        /// <param name="doc"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private IList<Autodesk.Revit.DB.Mechanical.Duct> IdentialDuctsBreak(IList<Autodesk.Revit.DB.Mechanical.Duct> ducts, Document doc, IList<XYZ> xyzs, ref string connMsg)
        {
            // Both pairs are shared. The A/B duct is cut against ducts[3], which is the same
            // element as ducts[2].
            if (ducts[0].UniqueId == ducts[1].UniqueId && ducts[2].UniqueId == ducts[3].UniqueId)
            {
                IList<Autodesk.Revit.DB.Mechanical.Duct> newDucts = CallCalBreakTwoDcuts(ducts[0], ducts[3], xyzs[0], doc, ref connMsg);//A再分割
                if (newDucts == null)
                {
                    return null;
                }

                // The C/D duct is then cut against newDucts[0], the first A/B piece. xyzs[2]
                // orders its two pieces.
                IList<Autodesk.Revit.DB.Mechanical.Duct> newDucts2 = CallCalBreakTwoDcuts(ducts[3], newDucts[0], xyzs[2], doc, ref connMsg);//C再分割
                if (newDucts2 == null)
                {
                    return null;
                }

                IList<Autodesk.Revit.DB.Mechanical.Duct> detalDucts = new List<Autodesk.Revit.DB.Mechanical.Duct>();
                detalDucts.Add(newDucts[0]);
                detalDucts.Add(newDucts[1]);
                detalDucts.Add(newDucts2[0]);
                detalDucts.Add(newDucts2[1]);
                return detalDucts;
            }
            else if (ducts[0].UniqueId == ducts[1].UniqueId && ducts[2].UniqueId != ducts[3].UniqueId)
            {
                // Only A/B is shared; the C and D ducts pass through unchanged.
                IList<Autodesk.Revit.DB.Mechanical.Duct> newDucts = CallCalBreakTwoDcuts(ducts[0], ducts[3], xyzs[0], doc, ref connMsg);//A再分割
                if (newDucts == null)
                {
                    return null;
                }

                IList<Autodesk.Revit.DB.Mechanical.Duct> detalDucts = new List<Autodesk.Revit.DB.Mechanical.Duct>();
                detalDucts.Add(newDucts[0]);
                detalDucts.Add(newDucts[1]);
                detalDucts.Add(ducts[2]);
                detalDucts.Add(ducts[3]);
                return detalDucts;
            }
            else if (ducts[0].UniqueId != ducts[1].UniqueId && ducts[2].UniqueId == ducts[3].UniqueId)
            {
                // Only C/D is shared, and it is cut against A; A and B pass through unchanged.
                IList<Autodesk.Revit.DB.Mechanical.Duct> newDucts2 = CallCalBreakTwoDcuts(ducts[3], ducts[0], xyzs[2], doc, ref connMsg);//C再分割
                if (newDucts2 == null)
                {
                    return null;
                }

                IList<Autodesk.Revit.DB.Mechanical.Duct> detalDucts = new List<Autodesk.Revit.DB.Mechanical.Duct>();
                detalDucts.Add(ducts[0]);
                detalDucts.Add(ducts[1]);
                detalDucts.Add(newDucts2[0]);
                detalDucts.Add(newDucts2[1]);
                return detalDucts;
            }
            // No shared pair returns null, which the caller treats as failure.
            return null;
        }
        /// <summary>
        /// CrossConnect
        /// 处理重叠项
        /// 将ab和dc重新切割出两个风管
        /// 也可以是45度斜角的两根风管
        /// </summary>
        /// <param name="duct1"></param>
        /// <param name="duct2"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private IList<Autodesk.Revit.DB.Mechanical.Duct> CallCalBreakTwoDcuts(Autodesk.Revit.DB.Mechanical.Duct duct1, Autodesk.Revit.DB.Mechanical.Duct duct2, XYZ xyz, Document doc, ref string connMsg)
        {
            // Cuts duct1 where the line through duct2's end points meets the line through duct1's
            // end points, then orders the two pieces by the pick point.
            PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipe1 = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(duct1);
            PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipe2 = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(duct2);
            // duct2's end points are passed first, then duct1's. A null result means no
            // intersection point was found.
            XYZ p = RevitToolsHelp.GetDLineP(pipe2.StartConnector.Origin, pipe2.EndConnector.Origin, pipe1.StartConnector.Origin, pipe1.EndConnector.Origin);
            if (p == null)
            {
                connMsg = $"求交点失败";
                return null;
            }
            RotateFamilyHelp rotate = new RotateFamilyHelp();
            IList<Autodesk.Revit.DB.Mechanical.Duct> newDucts = new List<Autodesk.Revit.DB.Mechanical.Duct>();
            // Two pieces are expected from the separation, since only indexes 0 and 1 are read.
            newDucts = pipe1.Separate(p);
            rotate.MovePiping(newDucts[0]);
            rotate.MovePiping(newDucts[1]);

            // Puts the piece nearer xyz first, so callers can map pieces to pick slots by
            // position.
            return CheckNewDucts(newDucts, xyz);
        }
        /// <summary>
        ///风管对齐方式汇总
        ///不同大小
        /// </summary>
        /// <param name="ducts"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private List<Alignments> IdenticalDuctNotStay(IList<Autodesk.Revit.DB.Mechanical.Duct> ducts, ref string connMsg)
        {
            // The reference direction is the Z axis of A's end nearest B's start, so both vertical
            // comparisons look along A.
            PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipe1 = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(ducts[0]);//A->B
            PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipe2 = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(ducts[1]);//A->B
            Connector connPip1 = pipe1.GetCloseConnector(pipe2.StartConnector.Origin);//AB-->D

            //判断可选垂直方案
            DetermineTwoDuctsAlignment detmineVetrical = new DetermineTwoDuctsAlignment(connPip1.CoordinateSystem.BasisZ, ducts[0], ducts[1]);
            // Vertical options of A against B; an empty result stops with null and a message.
            List<Alignments> listVetrical = detmineVetrical.GetVerticalAlignmentsByTwoDucts();
            if (!(listVetrical.Count > 0))
            {
                connMsg = $"什么都没有获取到";
                return null;
            }
            DetermineTwoDuctsAlignment detmineVetrical2 = new DetermineTwoDuctsAlignment(connPip1.CoordinateSystem.BasisZ, ducts[0], ducts[2]);
            List<Alignments> listVetrical2 = detmineVetrical2.GetVerticalAlignmentsByTwoDucts();
            if (!(listVetrical2.Count > 0))
            {
                connMsg = $"什么都没有获取到";
                return null;
            }
            // Only vertical options valid for both pairs survive; Intersect also removes
            // duplicates.
            List<Alignments> listVetricalResult = listVetrical.Intersect(listVetrical2).ToList();
            if (!(listVetricalResult.Count > 0))
            {
                connMsg = $"未匹配垂直对齐方式";
                return null;
            }
            // Several surviving options collapse to VerticalMiddle. For example, [Top, Bottom]
            // becomes [VerticalMiddle].
            if (listVetricalResult.Count > 1)
            {
                listVetricalResult.Clear();
                listVetricalResult.Add(Alignments.VerticalMiddle);
            }
            //水平方向判断
            List<Alignments> listHorizontal = detmineVetrical.GetHorizontalAlignmentsByTwoDucts();
            if (!(listHorizontal.Count > 0))
            {
                connMsg = $"什么都没有获取到";
                return null;
            }
            // Horizontal options are collapsed the same way, to HorizontalMiddle.
            if (listHorizontal.Count > 1)
            {
                listHorizontal.Clear();
                listHorizontal.Add(Alignments.HorizontalMiddle);
            }
            //取得垂直和水平合并方案
            List<Alignments> listFinAlignments = listVetricalResult.Union(listHorizontal).ToList();
            // Union puts the single vertical entry before the single horizontal one, the order
            // CoveredAlignment depends on.
            return listFinAlignments;
        }
        /// <summary>
        /// Y型三通
        /// 风管对齐方式汇总
        /// </summary>
        /// <param name="ducts"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private List<Alignments> IdenticalDuctNotStay2(IList<Autodesk.Revit.DB.Mechanical.Duct> ducts, ref string connMsg)
        {
            // For the Y-tee, A's end nearest B's start gives the reference direction.
            PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipe1 = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(ducts[0]);//A->B
            PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipe2 = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(ducts[1]);//A->B
            Connector connPip1 = pipe1.GetCloseConnector(pipe2.StartConnector.Origin);//AB-->C

            //判断可选垂直方案
            DetermineTwoDuctsAlignment detmineVetrical = new DetermineTwoDuctsAlignment(connPip1.CoordinateSystem.BasisZ, ducts[0], ducts[1]);
            List<Alignments> listVetrical = detmineVetrical.GetVerticalAlignmentsByTwoDucts();
            if (!(listVetrical.Count > 0))
            {
                connMsg = $"什么都没有获取到";
                return null;
            }
            //侧支管垂直对齐
            DetermineTwoDuctsAlignment detmineVetrical2 = new DetermineTwoDuctsAlignment(-connPip1.CoordinateSystem.BasisX, ducts[1], ducts[2]);
            // The branch pair B, C is compared along the reverse of that end's local X axis, which
            // is perpendicular to A's end direction.
            List<Alignments> listVetrical2 = detmineVetrical2.GetVerticalAlignmentsByTwoDucts();
            if (!(listVetrical2.Count > 0))
            {
                connMsg = $"未获取到支管对齐方式";
                return null;
            }
            List<Alignments> listVetricalResult = listVetrical.Intersect(listVetrical2).ToList();
            if (!(listVetricalResult.Count > 0))
            {
                connMsg = $"未匹配垂直对齐方式";
                return null;
            }
            if (listVetricalResult.Count > 1)
            {
                listVetricalResult.Clear();
                listVetricalResult.Add(Alignments.VerticalMiddle);
            }
            //水平方向判断
            List<Alignments> listHorizontal = detmineVetrical2.GetHorizontalAlignmentsByTwoDucts();
            // The horizontal option comes from the B-C comparison, not from A-B as in the tee.
            if (!(listHorizontal.Count > 0))
            {
                connMsg = $"什么都没有获取到";
                return null;
            }
            if (listHorizontal.Count > 1)
            {
                listHorizontal.Clear();
                listHorizontal.Add(Alignments.HorizontalMiddle);
            }
            //取得垂直和水平合并方案
            List<Alignments> listFinAlignments = listVetricalResult.Union(listHorizontal).ToList();
            return listFinAlignments;
        }
        /// <summary>
        /// 重叠风管对齐方式
        /// 垂直方向按两根风管计算，水平方向居中
        /// </summary>
        /// <param name="ducts"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private List<Alignments> ConstantVertical(IList<Autodesk.Revit.DB.Mechanical.Duct> ducts, ref string connMsg)
        {
            // Compares ducts[0] with ducts[2] only, looking along the end of ducts[0] nearest
            // ducts[2]'s start; ducts[1] is not read.
            PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipe1 = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(ducts[0]);
            PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipe2 = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(ducts[2]);
            Connector connPip1 = pipe1.GetCloseConnector(pipe2.StartConnector.Origin);

            DetermineTwoDuctsAlignment detmineVetrical = new DetermineTwoDuctsAlignment(connPip1.CoordinateSystem.BasisZ, ducts[0], ducts[2]);
            List<Alignments> listVetrical = detmineVetrical.GetVerticalAlignmentsByTwoDucts();
            if (!(listVetrical.Count > 0))
            {
                connMsg = $"什么都没有获取到";
                return null;
            }
            // More than one vertical option collapses to VerticalMiddle.
            if (listVetrical.Count > 1)
            {
                listVetrical.Clear();
                listVetrical.Add(Alignments.VerticalMiddle);
            }
            // Horizontal is always middle here, so the result is [vertical, HorizontalMiddle].
            List<Alignments> listHorizontal = new List<Alignments>() { Alignments.HorizontalMiddle };
            List<Alignments> listFinAlignments = listVetrical.Union(listHorizontal).ToList();
            return listFinAlignments;
        }
        /// <summary>
        /// 四通
        /// 存在重叠风管时的对齐方式汇总
        /// </summary>
        /// <param name="ducts"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private List<Alignments> IndentialBothDucts(IList<Autodesk.Revit.DB.Mechanical.Duct> ducts, ref string connMsg)
        {
            // Both pairs shared: [A, A, D] goes to ConstantVertical, which compares A with D.
            if (ducts[0].UniqueId == ducts[1].UniqueId && ducts[2].UniqueId == ducts[3].UniqueId)
            {
                List<Autodesk.Revit.DB.Mechanical.Duct> threeDucts = new List<Autodesk.Revit.DB.Mechanical.Duct>() { ducts[0], ducts[1], ducts[3] };
                return ConstantVertical(threeDucts, ref connMsg);
            }
            else if (ducts[0].UniqueId == ducts[1].UniqueId && ducts[2].UniqueId != ducts[3].UniqueId)
            {
                // Only A/B shared: [A, C, D] goes to IdenticalDuctNotStay2, comparing A with C and
                // then C with D across A.
                List<Autodesk.Revit.DB.Mechanical.Duct> threeDucts = new List<Autodesk.Revit.DB.Mechanical.Duct>() { ducts[0], ducts[2], ducts[3] };
                return IdenticalDuctNotStay2(threeDucts, ref connMsg);
            }
            else if (ducts[0].UniqueId != ducts[1].UniqueId && ducts[2].UniqueId == ducts[3].UniqueId)
            {
                // Only C/D shared: [A, B, D] goes to IdenticalDuctNotStay, comparing A with B and
                // A with D.
                List<Autodesk.Revit.DB.Mechanical.Duct> threeDucts = new List<Autodesk.Revit.DB.Mechanical.Duct>() { ducts[0], ducts[1], ducts[3] };
                return IdenticalDuctNotStay(threeDucts, ref connMsg);
            }
            // Returns null when no pair is shared; IsConnecteddByCross calls this only when one
            // is.
            return null;
        }
        /// <summary>
        /// 四通
        /// 风管对齐方式汇总
        /// 不同大小
        /// </summary>
        /// <param name="ducts"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private List<Alignments> IdenticalDuctsNotStay(IList<Autodesk.Revit.DB.Mechanical.Duct> ducts, ref string connMsg)
        {
            // A's end nearest B's start sets the reference direction for the A-side comparisons.
            PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipe1 = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(ducts[0]);//A->B
            PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipe2 = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(ducts[1]);//A->B
            Connector connPip1 = pipe1.GetCloseConnector(pipe2.StartConnector.Origin);//AB-->C管

            //判断可选垂直方案,判断是否共面
            DetermineTwoDuctsAlignment detmineVetrical = new DetermineTwoDuctsAlignment(connPip1.CoordinateSystem.BasisZ, ducts[0], ducts[1]);
            List<Alignments> listVetrical = detmineVetrical.GetVerticalAlignmentsByTwoDucts();
            if (!(listVetrical.Count > 0))
            {
                connMsg = $"什么都没有获取到";
                return null;
            }
            DetermineTwoDuctsAlignment detmineVetrical2 = new DetermineTwoDuctsAlignment(connPip1.CoordinateSystem.BasisZ, ducts[0], ducts[2]);
            List<Alignments> listVetrical2 = detmineVetrical2.GetVerticalAlignmentsByTwoDucts();
            if (!(listVetrical2.Count > 0))
            {
                connMsg = $"什么都没有获取到";
                return null;
            }
            // Vertical options of A-B and A-C are intersected first.
            List<Alignments> listVetricalResult = listVetrical.Intersect(listVetrical2).ToList();
            if (!(listVetricalResult.Count > 0))
            {
                connMsg = $"未匹配垂直对齐方式";
                return null;
            }
            // C and D are compared along the reverse of that end's local X axis, across A.
            DetermineTwoDuctsAlignment detmineVetrical3 = new DetermineTwoDuctsAlignment(-connPip1.CoordinateSystem.BasisX, ducts[2], ducts[3]);
            List<Alignments> listVetrical3 = detmineVetrical3.GetVerticalAlignmentsByTwoDucts();
            if (!(listVetrical3.Count > 0))
            {
                connMsg = $"什么都没有获取到";
                return null;
            }
            //四通的CD管垂直对齐
            listVetricalResult = listVetricalResult.Intersect(listVetrical3).ToList();
            if (!(listVetricalResult.Count > 0))
            {
                connMsg = $"未匹配垂直对齐方式";
                return null;
            }
            // The three-way vertical agreement collapses to VerticalMiddle when more than one
            // option remains.
            if (listVetricalResult.Count > 1)
            {
                listVetricalResult.Clear();
                listVetricalResult.Add(Alignments.VerticalMiddle);
            }
            //水平方向判断
            List<Alignments> listHorizontal = detmineVetrical.GetHorizontalAlignmentsByTwoDucts();
            if (!(listHorizontal.Count > 0))
            {
                connMsg = $"什么都没有获取到";
                return null;
            }
            //水平方向判断
            List<Alignments> listHorizontal2 = detmineVetrical3.GetHorizontalAlignmentsByTwoDucts();
            if (!(listHorizontal2.Count > 0))
            {
                connMsg = $"什么都没有获取到";
                return null;
            }
            // Horizontal options of A-B and C-D must share at least one entry.
            listHorizontal = listHorizontal.Intersect(listHorizontal2).ToList();
            if (!(listHorizontal.Count > 0))
            {
                connMsg = $"未匹配水平对齐方式";
                return null;
            }
            if (listHorizontal.Count > 1)
            {
                listHorizontal.Clear();
                listHorizontal.Add(Alignments.HorizontalMiddle);
            }

            //取得垂直和水平合并方案
            List<Alignments> listFinAlignments = listVetricalResult.Union(listHorizontal).ToList();
            return listFinAlignments;
        }
        /// <summary>
        /// 分析可选的对齐方案
        /// </summary>
        /// <param name="alignments"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private NineAlignments CoveredAlignment(List<Alignments> alignments)
        {
            //1、最简单的两两对齐组合
            if (!(alignments.Count == 2))
            {
                // Expects [vertical, horizontal] in that order, as the alignment routines build it
                // with Union. A reversed order or any other count gives None.
                return NineAlignments.None;
            }
            Alignments one = alignments[0];
            Alignments two = alignments[1];
            // The vertical entry selects the row and the horizontal entry the column. For example,
            // [Bottom, Right] gives BottomRight and [VerticalMiddle, Left] gives MiddleLeft.
            if (one == Alignments.Top)
            {
                if (two == Alignments.Left) return NineAlignments.TopLeft;
                if (two == Alignments.Right) return NineAlignments.TopRight;
                if (two == Alignments.HorizontalMiddle) return NineAlignments.TopMiddle;
            }
            else if (one == Alignments.Bottom)
            {
                if (two == Alignments.Left) return NineAlignments.BottomLeft;
                if (two == Alignments.Right) return NineAlignments.BottomRight;
                if (two == Alignments.HorizontalMiddle) return NineAlignments.BottomMiddle;
            }
            else if (one == Alignments.VerticalMiddle)
            {
                if (two == Alignments.Left) return NineAlignments.MiddleLeft;
                if (two == Alignments.Right) return NineAlignments.MiddleRight;
                if (two == Alignments.HorizontalMiddle) return NineAlignments.MiddleMiddle;
            }
            return NineAlignments.None;
        }
        /// <summary>
        /// 判断是否需要镜像
        /// </summary>
        /// <param name="ducts"></param>
        /// <param name="nineAlignment"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool CheckMirroFitting(IList<Autodesk.Revit.DB.Mechanical.Duct> ducts, NineAlignments nineAlignment)
        {
            //1、比较AB，CD向量，判断是否需要镜像
            PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipeA = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(ducts[0]);//A->B
            // Reads only A (ducts[0]) and C (ducts[2]), choosing the same ends as the callers.
            PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipeB = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(ducts[2]);//C->E
            Connector connA = pipeA.GetCloseConnector(pipeB.StartConnector.Origin);
            Connector connC = pipeB.GetCloseConnector(pipeA.StartConnector.Origin);
            // True when C's end direction equals A's end local X axis within the default
            // tolerance. The opposite direction gives false.
            bool bl = connC.CoordinateSystem.BasisZ.IsAlmostEqualTo(connA.CoordinateSystem.BasisX);
            return bl;
        }
        /// <summary>
        /// 获取族名称
        /// </summary>
        /// <param name="listFittingNames"></param>
        /// <param name="nineAlignment"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetFittingNameString(List<string> listFittingNames, NineAlignments nineAlignment)
        {
            // listFittingNames needs nine names in the order TopLeft, TopRight, TopMiddle,
            // BottomLeft, BottomRight, BottomMiddle, MiddleLeft, MiddleRight, MiddleMiddle. None
            // returns an empty string.
            string fsName = "";
            switch (nineAlignment)
            {
                case NineAlignments.TopLeft:
                    fsName = listFittingNames[0];
                    break;
                case NineAlignments.TopRight:
                    fsName = listFittingNames[1];
                    break;
                case NineAlignments.TopMiddle:
                    fsName = listFittingNames[2];
                    break;
                case NineAlignments.BottomLeft:
                    fsName = listFittingNames[3];
                    break;
                case NineAlignments.BottomRight:
                    fsName = listFittingNames[4];
                    break;
                case NineAlignments.BottomMiddle:
                    fsName = listFittingNames[5];
                    break;
                case NineAlignments.MiddleLeft:
                    fsName = listFittingNames[6];
                    break;
                case NineAlignments.MiddleRight:
                    fsName = listFittingNames[7];
                    break;
                case NineAlignments.MiddleMiddle:
                    fsName = listFittingNames[8];
                    break;
            }
            return fsName;
        }
        /// <summary>
        /// 创建三通
        /// 需要镜像则镜像
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="ducts"></param>
        /// <param name="fsName"></param>
        /// <param name="isMirro"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private FamilyInstance CreateTeeFitting(Document doc, IList<Autodesk.Revit.DB.Mechanical.Duct> ducts, string fsName, bool isMirro, ref string loadMsg)
        {
            string loadMc = "";
            // May load the family from disk; any message it sets is passed on to the caller.
            FamilySymbol fs = GetFamilySymbol(fsName, doc, ref loadMc);//这个加载族
            if (fs == null)
            {
                // A null symbol with no message from the load step gets a generic error text.
                if (!string.IsNullOrEmpty(loadMc))
                {
                    loadMsg = loadMc;
                    return null;
                }
                else
                {
                    loadMsg = $"加载族或创建族实例出错！";
                    return null;
                }
            }
            PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipeA = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(ducts[0]);//A->B
            PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipeB = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(ducts[2]);//C->E
            // The insertion point is A's end nearest C's start, the same end the public methods
            // use as connA.
            Connector connA = pipeA.GetCloseConnector(pipeB.StartConnector.Origin);

            // Committed before returning, so the placed instance survives a rollback of the
            // caller's sizing subtransaction.
            SubTransaction trans = new SubTransaction(doc);
            trans.Start();
            // A family symbol must be active before Revit can place an instance of it.
            RevitToolsHelp.ActivateFamilySymbol(fs);
            // The level is chosen near the insertion point, starting from the active view's level.
            Autodesk.Revit.DB.Level lv = RevitToolsHelp.GetLevelClose(doc.ActiveView.GenLevel, connA.Origin, doc);
            FamilyInstance fi = doc.Create.NewFamilyInstance(connA.Origin, fs, lv, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
            // Regenerate brings the new instance's connectors up to date before the mirror step
            // reads its main connector.
            doc.Regenerate();
            //镜像TEE
            if (isMirro)
            {
                // The mirrored copy replaces fi; the original is deleted inside GetMirrorTee.
                fi = GetMirrorTee(fi);
            }
            trans.Commit();
            return fi;
        }
        /// <summary>
        /// 镜像三通
        /// </summary>
        /// <param name="teeFi"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public FamilyInstance GetMirrorTee(FamilyInstance teeFi)
        {
            Document doc = teeFi.Document;
            SystemElementFilterHelp fiQuary = new SystemElementFilterHelp(doc);
            RotateFamilyHelp rotateFi = new RotateFamilyHelp();
            // A snapshot of all duct fittings before mirroring lets the copy be found afterwards
            // as the one new fitting.
            IList<Autodesk.Revit.DB.Element> oldTees = fiQuary.GetAllDuctFitting();

            //对三通进行镜像
            ConnectHelper connTee = new ConnectHelper();
            Connector teeMain = connTee.GetTeeMainConnector(teeFi);
            // The mirror is built at the main connector origin from that connector's Z and Y axes.
            rotateFi.MirrorFamilyInstance(teeFi, teeMain.CoordinateSystem.BasisZ, teeMain.CoordinateSystem.BasisY, teeMain.Origin);
            // Regenerate makes the mirrored copy visible to the second fitting query.
            doc.Regenerate();

            IList<Autodesk.Revit.DB.Element> newTees = fiQuary.GetAllDuctFitting();
            FamilyInstance lastTee = fiQuary.GetNewDuctFitting(oldTees, newTees) as FamilyInstance;
            // Deletes the pre-mirror instance, so only the returned copy may be used afterwards.
            doc.Delete(teeFi.Id);//删除掉镜像前的族实例
            return lastTee;
        }
        /// <summary>
        /// 旋转元素,并定向|有一定的局限性
        /// </summary>
        /// <param name="connDuct">目标管道</param>
        /// <param name="ele">翻转后的族实例</param>
        /// <param name="connTee">族实例的主管端口</param>
        /// <param name="branchVector">第3根风管的方向向量</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RotateElementByBaseVactor(Connector connDuct, Autodesk.Revit.DB.Element ele, Connector connTee, XYZ branchVector)
        {
            //最理想的方向 -mainConnA  --> sunConnB,主管[sunConnB]作为此方向的参考，定向通过检查需要的
            XYZ reverseMainC = -connDuct.CoordinateSystem.BasisZ;
            //sunConnB.BasisZ 已知方向，主管[sunConnB]作为此方向的参考
            XYZ normalMainB = connTee.CoordinateSystem.BasisZ;
            // The rotation axis is normal to both the tee's main opening direction and the
            // reversed duct direction. When these are parallel the cross product is zero, and the
            // Z axis is used.
            XYZ normalBade = normalMainB.CrossProduct(reverseMainC).Normalize();
            if (normalBade.IsAlmostEqualTo(new XYZ(0, 0, 0)))
            {
                normalBade = new XYZ(0, 0, 1);
            }
            // The angle runs from the tee's main direction to the reversed duct direction,
            // measured in the plane normal to that axis.
            double rotateAngle = RevitToolsHelp.GetAngleOnPlaneTo(normalMainB, reverseMainC, normalBade);
            XYZ pIns = (ele.Location as LocationPoint).Point;
            // The axis passes through the instance's location point, so the instance turns in
            // place.
            Autodesk.Revit.DB.Line axisLine = Autodesk.Revit.DB.Line.CreateBound(pIns, pIns.Add(normalBade));
            ElementTransformUtils.RotateElement(ele.Document, ele.Id, axisLine, rotateAngle);
            ConnectHelper connTee2 = new ConnectHelper();
            Connector tempConn = connTee2.GetTeeOutConnector(ele as FamilyInstance, branchVector);
            // No outlet facing the branch direction after the turn triggers a further half turn (π
            // radians) about the same axis.
            if (tempConn == null)
            {
                ElementTransformUtils.RotateElement(ele.Document, ele.Id, axisLine, Math.PI);
            }

            //旋转居上或者居下的第3根风管对齐方式
            RotateFamilyHelp rotate2 = new RotateFamilyHelp();
            rotate2.MoveFamilyInstance(ele as FamilyInstance, new XYZ(0, 1, 0));
            ////2、主管关联连接口，拉伸+-自动设置主管口位置，对齐3根风管
            connTee = connTee2.GetTeeOutConnector(ele as FamilyInstance, -reverseMainC);
            // An unbound line through the duct end along the duct's own direction, since
            // -reverseMainC equals the duct connector's Z.
            LineExtend lineExtend = new LineExtend(Autodesk.Revit.DB.Line.CreateUnbound(connDuct.Origin, -reverseMainC));
            // The outlet facing along that direction is moved onto the line; the whole instance
            // shifts by the offset to its projection.
            if (!lineExtend.IsPointOnLine(connTee.Origin))
            {
                XYZ projP = lineExtend.GetProject(connTee.Origin);
                XYZ move = projP - connTee.Origin;
                ElementTransformUtils.MoveElement(ele.Document, ele.Id, move);
            }
        }
        /// <summary>
        /// 旋转三通到与所有风管对齐
        /// </summary>
        /// <param name="teeFi"></param>
        /// <param name="connA"></param>
        /// <param name="connB"></param>
        /// <param name="connC"></param>
        /// <param name="doc"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RotateElementToAlignAllDucts(FamilyInstance teeFi, Connector connA, Connector connB, Connector connC, Document doc)
        {
            // Finds the tee's main connector first; it is the reference opening for both rotation
            // steps.
            ConnectHelper conn = new ConnectHelper();
            Connector conntee = conn.GetTeeMainConnector(teeFi);
            //1、主管对齐，旋转三通的主要方向
            RotateElementByBaseVactor(connA, teeFi, conntee, connC.CoordinateSystem.BasisZ);

            //主管已经对齐之后，如果侧向的风管与族实例方向还未对齐，需要执行以下代码
            //连接口获取
            Connector teeSideConn = conn.GetTeeOutConnector(teeFi, connC.CoordinateSystem.BasisZ);
            // When no outlet faces C's direction after the main rotation, the side opening is
            // turned about the main axis.
            if (teeSideConn == null)
            {
                teeSideConn = TeeSideConnectByRotate(teeFi, connC, conn, conntee);
            }
        }
        /// <summary>
        /// 实例元件侧向元件对齐
        /// </summary>
        /// <param name="familyInstance"></param>
        /// <param name="sideConnector"></param>
        /// <param name="tongConn"></param>
        /// <param name="mainConnector"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Connector TeeSideConnectByRotate(FamilyInstance familyInstance, Connector sideConnector, ConnectHelper tongConn, Connector mainConnector)
        {
            //连接口获取
            Autodesk.Revit.DB.Connector teeSideConn;
            // The main opening's direction is the rotation axis, so the main alignment already
            // made is kept.
            XYZ mainVector = mainConnector.CoordinateSystem.BasisZ;
            teeSideConn = tongConn.GetTeeSideConnector(familyInstance, mainVector);
            XYZ teeConnVector = teeSideConn.CoordinateSystem.BasisZ;
            XYZ teeTmpVector = (-sideConnector.CoordinateSystem.BasisZ);
            // Angle from the tee's side opening direction to the reverse of C's direction,
            // measured around the main axis.
            double angle = RevitToolsHelp.GetTwoVectorAngle(teeConnVector, teeTmpVector, mainVector);
            RotateFamilyHelp rotate2 = new RotateFamilyHelp();
            // Converted from radians to degrees for the call; π/2 becomes 90.
            rotate2.RotateElem(familyInstance, mainConnector.Origin, mainVector, angle * 180 / Math.PI);
            // Returns the side connector as read before the rotation.
            return teeSideConn;
        }
        /// <summary>
        /// 获取FamilySymbol
        /// </summary>
        /// <param name="doc"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public FamilySymbol GetFamilySymbol(string fsName, Document doc, ref string loadMsg)
        {
            FamilySymbol fitFs = null;
            // An empty or null name returns null with a message, before any lookup.
            if (string.IsNullOrEmpty(fsName))
            {
                loadMsg = $"族名称为空";
                return fitFs;
            }

            // The document is searched first. Only when the symbol is missing is a file path built
            // from the family folder, two AppString segments, and the name plus an AppString
            // suffix.
            fitFs = FamilyHelper.GetFamilySymbol(fsName, doc);
            if (fitFs == null)
            {
                string familyOwnerName = fsName + AppString.Text008;
                string familyPath = Path.Combine(Product.FamilyLocation, AppString.Text006, AppString.Text007, familyOwnerName);
                // A missing file returns null with a message and no subtransaction.
                if (!File.Exists(familyPath))
                {
                    loadMsg = $"文件不存在";
                    return fitFs;
                }
                // Loading runs in its own subtransaction, which is rolled back when no family
                // comes back.
                SubTransaction tran = new SubTransaction(doc);
                tran.Start();
                Family fitFamily = null;
                doc.LoadFamily(familyPath, out fitFamily);
                if (fitFamily == null)
                {
                    tran.RollBack();
                    return null;
                }
                // The symbol is looked up again by the same name after loading. A loaded family
                // without a type of that name still commits and returns null.
                fitFs = FamilyHelper.GetFamilySymbol(fsName, doc);
                tran.Commit();
            }
            return fitFs;
        }
        /// <summary>
        /// 根据与拾取点的距离对分割后的2根风管排序
        /// </summary>
        /// <param name="ducts"></param>
        /// <param name="vector"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private IList<Autodesk.Revit.DB.Mechanical.Duct> CheckNewDucts(IList<Autodesk.Revit.DB.Mechanical.Duct> ducts, XYZ vector)
        {
            // Orders the two pieces by the distance from the pick point to its projection on each
            // piece. The nearer piece goes first, and a tie keeps the original order. For example,
            // distances 3.0 and 0.0 swap the pieces, while 0.0 and 2.5 keep them.
            IList<Autodesk.Revit.DB.Mechanical.Duct> newDucts = new List<Autodesk.Revit.DB.Mechanical.Duct>();
            PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipe1 = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(ducts[0]);
            PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipe2 = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(ducts[1]);
            double length1 = pipe1.GetProject(vector).DistanceTo(vector);
            double length2 = pipe2.GetProject(vector).DistanceTo(vector);
            if (length1 > length2)
            {
                newDucts.Add(ducts[1]);
                newDucts.Add(ducts[0]);
            }
            else
            {
                newDucts.Add(ducts[0]);
                newDucts.Add(ducts[1]);
            }
            return newDucts;
        }
    }
}
