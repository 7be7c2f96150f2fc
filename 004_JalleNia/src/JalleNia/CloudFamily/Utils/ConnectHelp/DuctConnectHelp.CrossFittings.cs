/*
 * Builds four-way cross fittings where two straight runs of Revit ducts meet, inside a
 * sub-transaction that is rolled back in the finally block whenever it was not committed. Each
 * overload wraps the four ducts in PipeExtend helpers and finds where the first and third ducts
 * intersect. Where one duct fills both slots of a pair, it is split at that point and the second
 * piece becomes the missing arm. The free connector of each arm at that point then goes to the
 * document's NewCrossFitting call. The ref overload writes the four arms back to the caller and
 * can reorder connectors through GetLimitConnectors or match sizes through ResizeFitting, while
 * the FamilySymbol overloads first check connector shape against a temporary instance and run
 * ChangeFirstCross on each duct, one throwing on failure and the other reporting through connMSG.
 */
#region 引用
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using JalleNia.CloudFamily.RevitAPI2016;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using System;
using System.Collections.Generic;
using System.Linq;
#endregion
namespace JalleNia.CloudFamily.Utils.ConnectHelp
{
    /// <summary>
    /// 风管连接帮助类
    /// </summary>
    /// <example>
    /// 风管连接事件处理
    /// <code> 
    /// DuctConnectHelp dch = new DuctConnectHelp();
    /// if (_cachedConnectDucts != null)
    /// {
    ///     if (_cachedConnectDucts.Count() == 3)
    ///     {
    ///         _cachedConnectDucts.Add(_ductModifyed);
    ///         dch.NewCrossFitting(ref _cachedConnectDucts);
    ///     }
    /// }
    /// else
    /// {
    ///     _cachedConnectDucts.Add(_ductModifyed);
    /// }
    /// </code>
    /// </example>
    public partial class DuctConnectHelp
    {
        /// <summary>
        /// 创建十字管阀
        /// </summary>
        /// <param name="ducts">已经连接好的四根管道</param>
        /// <param name="direction">管阀Z轴方向，用于确定管段順序</param>
        /// <returns>有没有十字管阀</returns>
        public bool NewCrossFitting(ref IList<Duct> ducts, XYZ direction = null)
        {
            // Stays false unless a fitting is actually created, so a committed split with no
            // fitting still returns false.
            bool hasCrossFitting = false;
            // Declared outside the try so the finally block can roll back whatever was started
            // when any step fails or returns early.
            SubTransaction subTransaction = null;
            try
            {
                // Fewer than four ducts is rejected; any entries past the fourth in the adjusted
                // list are not wrapped below.
                if (ducts.Count < 4)
                {
                    throw new ArgumentNullException("管道的数量", "管道的数量不正确,请选择四个风管并已经连接");
                }
                Document doc = ducts[0].Document;
                IList<Duct> ds = new List<Duct>();
                // The wrappers below treat entries 0 and 1 as one straight pair and entries 2 and
                // 3 as the crossing pair, so the list returned here must keep that order.
                ds = AdjustDirection(ducts);

                PipeExtend<Duct> h1 = new PipeExtend<Duct>(ds[0]);
                PipeExtend<Duct> h2 = new PipeExtend<Duct>(ds[1]);
                PipeExtend<Duct> v1 = new PipeExtend<Duct>(ds[2]);
                PipeExtend<Duct> v2 = new PipeExtend<Duct>(ds[3]);
                PipeExtend<Duct> newH2 = null;
                PipeExtend<Duct> newV2 = null;

                // Started only after the wrappers exist, so splitting a duct and creating the
                // fitting are committed or undone together.
                subTransaction = new SubTransaction(doc);
                subTransaction.Start();

                // A null intersection leaves newH2 and newV2 null, which sends control to the
                // early return false below.
                XYZ ip = h1.IntersectionPoint(v1.Piping);
                if (ip != null)
                {
                    // The same UniqueId means one duct runs straight through the crossing: it is
                    // split at ip, h1 keeps the first piece and plist[1] becomes the second arm.
                    if (h1.Piping.UniqueId == h2.Piping.UniqueId)
                    {
                        IList<Duct> plist = new List<Duct>();
                        plist = h1.Separate(ip);
                        newH2 = new PipeExtend<Duct>(plist[1]);
                    }
                    else if (h1.IsPipingOnLine(h2.Piping))
                    {
                        newH2 = new PipeExtend<Duct>(h2.Piping);
                    }

                    // Same pairing rule for the crossing run: split v1 when it fills both slots,
                    // else accept v2 only if it lies on v1's line.
                    if (v1.Piping.UniqueId == v2.Piping.UniqueId)
                    {
                        IList<Duct> plist = new List<Duct>();
                        plist = v1.Separate(ip);
                        newV2 = new PipeExtend<Duct>(plist[1]);
                    }
                    else if (v1.IsPipingOnLine(v2.Piping))
                    {
                        newV2 = new PipeExtend<Duct>(v2.Piping);
                    }
                    if (newH2 != null && newV2 != null)
                    {
                        // Each arm contributes the connector that GetAppropriateConnector picks
                        // for ip; all four must exist and be unconnected before a fitting is made.
                        Connector conh1 = h1.GetAppropriateConnector(ip);
                        Connector conh2 = newH2.GetAppropriateConnector(ip);
                        Connector conv1 = v1.GetAppropriateConnector(ip);
                        Connector conv2 = newV2.GetAppropriateConnector(ip);
                        if (conh1 != null && !conh1.IsConnected
                            && conh2 != null && !conh2.IsConnected
                            && conv1 != null && !conv1.IsConnected
                            && conv2 != null && !conv2.IsConnected)
                        {
                            // With a direction the connectors are reordered so the one facing
                            // against direction comes first; this path does not call
                            // ResizeFitting.
                            if (direction != null)
                            {
                                List<Connector> conlist = new List<Connector> { conh1, conh2, conv1, conv2 };
                                var conLimit = GetLimitConnectors(conlist, direction);
                                doc.Create.NewCrossFitting(conLimit[0], conLimit[1], conLimit[2], conLimit[3]);
                                hasCrossFitting = true;
                            }
                            else
                            {
                                // Without a direction the connectors go in pair order h1, newH2,
                                // v1, newV2, and the fitting's rectangular sizes are then
                                // adjusted.
                                FamilyInstance fi = doc.Create.NewCrossFitting(conh1, conh2, conv1, conv2);
                                ResizeFitting(fi);
                                hasCrossFitting = true;
                            }
                        }
                    }
                }
                // Returning here leaves the sub-transaction uncommitted, so the finally block
                // rolls back any split made above.
                if (newH2 == null || newV2 == null)
                {
                    return false;
                }
                // The caller's list is replaced by the four arms, so after a split it holds the
                // new piece instead of the original second entry.
                ducts.Clear();
                ducts.Add(h1.Piping);
                ducts.Add(newH2.Piping);
                ducts.Add(v1.Piping);
                ducts.Add(newV2.Piping);
                // Regenerates before committing so the split ducts and new fitting have updated
                // geometry for the caller.
                doc.Regenerate();
                subTransaction.Commit();
                return hasCrossFitting;
            }
            catch (Exception)
            {
                // Any failure, including the count check above, reaches the caller as one generic
                // exception; the finally block still rolls back.
                hasCrossFitting = false;
                throw new Exception("发生错误，请撤回操作并重新制作");
            }
            finally
            {
                // Rolls back whenever the sub-transaction was started but not committed, covering
                // both exceptions and early returns.
                if (subTransaction != null)
                {
                    TransactionStatus ts = subTransaction.GetStatus();
                    if (TransactionStatus.Committed != ts)
                    {
                        subTransaction.RollBack();
                    }
                }
            }
        }

        /// <summary>
        /// 调整为长边尺寸
        /// </summary>
        /// <param name="fi"></param>
        protected void ResizeFitting(FamilyInstance fi)
        {
            // Nothing to adjust when the instance or its MEP model is missing.
            if (fi == null || fi.MEPModel == null)
            {
                return;
            }
            // i counts rectangular connectors whose mated connector has the same width and height;
            // j counts those matched with width and height swapped. For example, a 400x200
            // connector mated to 400x200 adds to i, and one mated to 200x400 adds to j; a square
            // size adds to both.
            int i = 0;
            int j = 0;

            //计算拐角被连接风管的长边和短边连接个数
            foreach (Connector con in fi.MEPModel.ConnectorManager.Connectors)
            {
                //拐角的连接件连接对方
                Connector _conn = con.GetConnectedConnector();
                if (con.Shape == ConnectorProfileType.Rectangular)
                {
                    if (_conn.Width == con.Width && _conn.Height == con.Height)
                    {
                        i++;
                    }
                    if (_conn.Width == con.Height && _conn.Height == con.Width)
                    {
                        j++;
                    }
                }
            }
            //调整拐角的长宽一致
            foreach (Connector con in fi.MEPModel.ConnectorManager.Connectors)
            {
                //拐角的连接件连接对方
                Connector _conn = con.GetConnectedConnector();
                if (con.Shape == ConnectorProfileType.Rectangular)
                {
                    // When i wins, a connector that differs from its mate in both width and height
                    // takes the mate's size, so a 300x150 connector mated to 400x200 becomes
                    // 400x200; one differing in only one dimension is left alone.
                    if (i > j)
                    {
                        //如果长边与之相连比短边多，则以长边为准
                        if (_conn.Width != con.Width && _conn.Height != con.Height)
                        {
                            con.Width = _conn.Width;
                            con.Height = _conn.Height;
                        }
                    }
                    else if (j > i) 
                    {
                        //如果短边与之相连比长边多，则以短边为准
                        if (_conn.Width != con.Height && _conn.Height != con.Width)
                        {
                            con.Width = _conn.Height;
                            con.Height = _conn.Width;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 新建十字管阀
        /// </summary>
        /// <param name="ducts">四个风管</param>
        /// <param name="xyzs">最长管道的另一端定位点</param>
        /// <param name="fs">管件</param>
        /// <returns></returns>
        public FamilyInstance NewCrossFitting(IList<Duct> ducts, IList<XYZ> xyzs, FamilySymbol fs)
        {
            // Declared outside the try so the finally block can delete the temporary instance and
            // roll back the sub-transaction.
            FamilyInstance fi = null;
            SubTransaction subTransaction = null;
            FamilyInstance itemp = null;
            Document doc = null;
            try
            {
                if (ducts.Count < 4)
                {
                    throw new ArgumentNullException("管道的数量", "管道的数量不正确,请选择四个风管并已经连接");
                }
                doc = ducts[0].Document;
                // xyzs is indexed in step with ducts and must hold at least four points; each
                // point is handed to its duct's wrapper.
                PipeExtend<Duct> p1 = new PipeExtend<Duct>(ducts[0], xyzs[0]);
                PipeExtend<Duct> p2 = new PipeExtend<Duct>(ducts[1], xyzs[1]);
                PipeExtend<Duct> p3 = new PipeExtend<Duct>(ducts[2], xyzs[2]);
                PipeExtend<Duct> p4 = new PipeExtend<Duct>(ducts[3], xyzs[3]);
                PipeExtend<Duct> newp2 = null;
                PipeExtend<Duct> newp4 = null;

                // The symbol must be active before an instance of it can be placed.
                if (!fs.IsActive)
                {
                    fs.Activate();
                }
                // Places a temporary instance at the origin, on the level GetLevelClose returns,
                // only to read its connector shape. It is created outside the sub-transaction and
                // is deleted in the finally block.
                Level l = RevitToolsHelp.GetLevelClose(doc.ActiveView.GenLevel, new XYZ(0, 0, 0), doc);
                itemp = doc.Create.NewFamilyInstance(new XYZ(0, 0, 0), fs, l, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                doc.Regenerate();
                ConnectHelper ch = new ConnectHelper();
                Connector conTemp = ch.GetHYElementConnector(itemp);
                // Every duct's start connector must have the same profile shape as the fitting's
                // connector, for example all rectangular.
                if (p1.StartConnector.Connector.Shape != conTemp.Shape || p2.StartConnector.Connector.Shape != conTemp.Shape || p3.StartConnector.Connector.Shape != conTemp.Shape || p4.StartConnector.Connector.Shape != conTemp.Shape)
                {
                    throw new Exception("风管截面图形与十字管不一致");
                }
                // ChangeFirstCross runs before the sub-transaction starts, so its effects are
                // outside the rollback below, and its results are not checked here.
                p1.ChangeFirstCross(fs);
                p2.ChangeFirstCross(fs);
                p3.ChangeFirstCross(fs);
                p4.ChangeFirstCross(fs);
                doc.Regenerate();

                subTransaction = new SubTransaction(doc);
                subTransaction.Start();
                // If no intersection is found, the sub-transaction is committed with fi still
                // null, so the caller gets null without an exception.
                XYZ ip = p1.IntersectionPoint(p3.Piping, true);
                if (ip != null)
                {
                    if (p1.Piping.UniqueId == p2.Piping.UniqueId)
                    {
                        IList<Duct> plist = new List<Duct>();
                        plist = p1.Separate(ip);
                        newp2 = new PipeExtend<Duct>(plist[1], xyzs[1]);
                    }
                    else if (p1.IsPipingOnLine(p2.Piping) || p1.IsParallel(p2.Piping))
                    {
                        newp2 = new PipeExtend<Duct>(p2.Piping, xyzs[1]);
                    }

                    if (p3.Piping.UniqueId == p4.Piping.UniqueId)
                    {
                        IList<Duct> plist = new List<Duct>();
                        plist = p3.Separate(ip);
                        newp4 = new PipeExtend<Duct>(plist[1], xyzs[3]);
                    }
                    else if (p3.IsPipingOnLine(p4.Piping) || p3.IsParallel(p4.Piping))
                    {
                        newp4 = new PipeExtend<Duct>(p4.Piping, xyzs[3]);
                    }

                    if (newp2 != null && newp4 != null)
                    {
                        // GetCloseConnector picks each arm's connector for ip; all four must exist
                        // and be free, otherwise an exception triggers the rollback.
                        Connector con1 = p1.GetCloseConnector(ip, false);
                        Connector con2 = newp2.GetCloseConnector(ip, false);
                        Connector con3 = p3.GetCloseConnector(ip, false);
                        Connector con4 = newp4.GetCloseConnector(ip, false);

                        if (con1 != null && !con1.IsConnected
                            && con2 != null && !con2.IsConnected
                            && con3 != null && !con3.IsConnected
                            && con4 != null && !con4.IsConnected)
                        {
                            fi = doc.Create.NewCrossFitting(con1, con2, con3, con4);
                        }
                        else
                        {
                            throw new Exception("管段连接件错误");
                        }
                    }
                    else
                    {
                        throw new Exception("连接的管段不在一条直线上");
                    }
                }
                subTransaction.Commit();
                return fi;
            }
            catch (Exception ex)
            {
                fi = null;
                // Rethrows to the caller after the finally block has deleted the temporary
                // instance and rolled back.
                throw ex;
            }
            finally
            {
                // The temporary instance is removed on success and on failure alike.
                if (itemp != null)
                {
                    doc.Delete(itemp.Id);
                }
                if (subTransaction != null)
                {
                    TransactionStatus ts = subTransaction.GetStatus();
                    if (TransactionStatus.Committed != ts)
                    {
                        subTransaction.RollBack();
                    }
                }
            }
        }

        /// <summary>
        /// 新建十字管阀
        /// </summary>
        /// <param name="ducts">四个风管</param>
        /// <param name="xyzs">最长管道的另一端定位点</param>
        /// <param name="fs">管件</param>
        /// <returns></returns>
        public FamilyInstance NewCrossFitting(IList<Duct> ducts, IList<XYZ> xyzs, FamilySymbol fs, ref string connMSG)
        {
            FamilyInstance fi = null;
            SubTransaction subTransaction = null;
            FamilyInstance itemp = null;
            Document doc = null;
            try
            {
                // This overload needs exactly four ducts and reports problems through connMSG with
                // a null return instead of throwing.
                if (ducts.Count != 4)
                {
                    connMSG = "管道的数量不正确,请选择四个风管并已经连接";
                    return null;
                }
                doc = ducts[0].Document;
                PipeExtend<Duct> p1 = new PipeExtend<Duct>(ducts[0], xyzs[0]);
                PipeExtend<Duct> p2 = new PipeExtend<Duct>(ducts[1], xyzs[1]);
                PipeExtend<Duct> p3 = new PipeExtend<Duct>(ducts[2], xyzs[2]);
                PipeExtend<Duct> p4 = new PipeExtend<Duct>(ducts[3], xyzs[3]);
                PipeExtend<Duct> newp2 = null;
                PipeExtend<Duct> newp4 = null;

                if (!fs.IsActive)
                {
                    fs.Activate();
                }
                Level l = RevitToolsHelp.GetLevelClose(doc.ActiveView.GenLevel, new XYZ(0, 0, 0), doc);
                itemp = doc.Create.NewFamilyInstance(new XYZ(0, 0, 0), fs, l, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                doc.Regenerate();
                ConnectHelper ch = new ConnectHelper();
                Connector conTemp = ch.GetHYElementConnector(itemp);
                if (p1.StartConnector.Connector.Shape != conTemp.Shape || p2.StartConnector.Connector.Shape != conTemp.Shape || p3.StartConnector.Connector.Shape != conTemp.Shape || p4.StartConnector.Connector.Shape != conTemp.Shape)
                {
                    // The temporary instance is deleted right after the shape check on both paths,
                    // so it never exists when the sub-transaction starts.
                    connMSG = "风管截面图形与十字管不一致";
                    if (itemp != null)
                        doc.Delete(itemp.Id);
                    return null;
                }
                if (itemp != null)
                    doc.Delete(itemp.Id);

                bool cp1 = false;
                bool cp2 = false;
                bool cp3 = false;
                bool cp4 = false;
                // All four conversions must succeed. Whatever earlier calls changed happened
                // outside the sub-transaction and is not undone by the rollback.
                cp1 = p1.ChangeFirstCross(fs);
                cp2 = p2.ChangeFirstCross(fs);
                cp3 = p3.ChangeFirstCross(fs);
                cp4 = p4.ChangeFirstCross(fs);
                if (!cp1 || !cp2 || !cp3 || !cp4)
                {
                    connMSG = "风管转换为十字管异形管失败";
                    return null;
                }
                    
                doc.Regenerate();

                subTransaction = new SubTransaction(doc);
                subTransaction.Start();
                XYZ ip = p1.IntersectionPoint(p3.Piping, true);
                // Every null return from here on leaves the sub-transaction uncommitted, so the
                // finally block rolls back any split already made.
                if (ip == null)
                {
                    connMSG = "连接的管段不共线";
                    return null;
                }
                // Same pairing rule as the throwing overload: split p1 when it fills both slots,
                // else accept p2 if it lies on p1's line or runs parallel to it.
                if (p1.Piping.UniqueId == p2.Piping.UniqueId)
                {
                    IList<Duct> plist = new List<Duct>();
                    plist = p1.Separate(ip);
                    newp2 = new PipeExtend<Duct>(plist[1], xyzs[1]);
                }
                else if (p1.IsPipingOnLine(p2.Piping) || p1.IsParallel(p2.Piping))
                {
                    newp2 = new PipeExtend<Duct>(p2.Piping, xyzs[1]);
                }
                if(newp2 == null)
                {
                    connMSG = "拆分第二个风管失败";
                    return null;
                }
                // The crossing pair follows the same rule, using the fourth point for the new arm.
                if (p3.Piping.UniqueId == p4.Piping.UniqueId)
                {
                    IList<Duct> plist = new List<Duct>();
                    plist = p3.Separate(ip);
                    newp4 = new PipeExtend<Duct>(plist[1], xyzs[3]);
                }
                else if (p3.IsPipingOnLine(p4.Piping) || p3.IsParallel(p4.Piping))
                {
                    newp4 = new PipeExtend<Duct>(p4.Piping, xyzs[3]);
                }
                if (newp4 == null)
                {
                    connMSG = "拆分第四个风管失败";
                    return null;
                }
                Connector con1 = p1.GetCloseConnector(ip, false);
                Connector con2 = newp2.GetCloseConnector(ip, false);
                Connector con3 = p3.GetCloseConnector(ip, false);
                Connector con4 = newp4.GetCloseConnector(ip, false);
                // A missing connector is reported separately from connectors that are already
                // connected.
                if (con1 == null || con2 == null || con3 == null || con4 == null)
                {
                    connMSG = "连接管未找到";
                    return null;
                }
                if (!con1.IsConnected
                    && !con2.IsConnected
                    && !con3.IsConnected
                    && !con4.IsConnected)
                {
                    // The commit happens only on this path, right after the fitting is created.
                    fi = doc.Create.NewCrossFitting(con1, con2, con3, con4);
                    subTransaction.Commit();
                    return fi;
                    
                }
                else
                {
                    connMSG = "管段连接件错误";
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from Revit calls still propagate; the finally block rolls back before
                // the caller sees them.
                fi = null;
                throw ex;
            }
            finally
            {
                if (subTransaction != null)
                {
                    TransactionStatus ts = subTransaction.GetStatus();
                    if (TransactionStatus.Committed != ts)
                    {
                        subTransaction.RollBack();
                    }
                }
            }
        }

        /// <summary>
        /// 获取满足方向限制的连接件
        /// </summary>
        /// <param name="connectors">连接件</param>
        /// <param name="direction">方向,可为NULL</param>
        /// <returns></returns>
        private List<Connector> GetLimitConnectors(List<Connector> connectors, XYZ direction)
        {
            // A null direction returns the input list itself, unchanged.
            if (direction == null)
            {
                return connectors;
            }
            /*
            * 筛选连接件方向，面向方向为第一个连接件
            */
            List<Connector> conLimit = new List<Connector>(4);
            // Connectors whose Z axis points against direction go first, those pointing along it
            // go right after such a connector or to the front, and all others are appended in
            // input order. For input [a side, b along, c against, d side] the list grows [a],
            // [b,a], [c,b,a], [c,b,a,d].
            foreach (var con in connectors)
            {
                if (con.CoordinateSystem.BasisZ.IsAlmostEqualTo(-direction))
                {
                    conLimit.Insert(0, con);
                }
                else if (con.CoordinateSystem.BasisZ.IsAlmostEqualTo(direction))
                {
                    // If the front slot already holds an against-direction connector, the
                    // along-direction one is placed second so the against one stays first.
                    if (conLimit.Count > 0)
                    {
                        if (conLimit[0].CoordinateSystem.BasisZ.IsAlmostEqualTo(-direction))
                        {
                            conLimit.Insert(1, con);
                        }
                        else
                        {
                            conLimit.Insert(0, con);
                        }
                    }
                    else
                    {
                        conLimit.Insert(0, con);
                    }
                }
                else
                {
                    conLimit.Add(con);
                }
            }
            // The result holds the same connectors as the input, only reordered, so the caller can
            // still index four entries.
            return conLimit;
        }
    }
}
