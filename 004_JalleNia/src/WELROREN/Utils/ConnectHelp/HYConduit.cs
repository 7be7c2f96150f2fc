/*
 * Wraps one Revit conduit for connection tools. Construction caches its first two End connectors
 * as start and end, plus its Curve-type branch connectors, and the point-on-line and parallel
 * tests compare those cached end positions against 0.0001. Separate splits the conduit at a point
 * inside a subtransaction. It copies the conduit twice, trims each copy to one half, moves
 * neighbour connections and branch takeoffs onto the copies, then deletes the old takeoff fittings
 * and the original. Finally it rebinds the wrapper to the first copy. The parameter-copy methods
 * move writable values between elements in their own subtransactions.
 */
using System;
using System.Linq;

using System.Collections.Generic;
using Autodesk.Revit.DB;

using JalleNia.CloudFamily.Utils.MepCurveHelp;
using JalleNia.CloudFamily.RevitAPI2016;
using Autodesk.Revit.DB.Electrical;

namespace WELROREN.Utils.ConnectHelp
{
    /// <summary>
    /// 电缆槽
    /// </summary>
    public class HYConduit
    {
        //静态属性
        private Conduit self;

        //动态属性
        //端点0
        private HYConnector connectorStart;
        //端点1
        private HYConnector connectorEnd;

        // 是否已分离
        private bool separated;

        /// <summary>
        /// Optional reference point, set by the second constructor or the GlobalPoint setter. Only
        /// GetAppropriateConnector(XYZ) reads it, to choose an end when the intersection lies on
        /// the conduit itself.
        /// </summary>
        private XYZ globalPoint; // 全局坐标点

        // 曲线类型的连接件（分支）
        private IList<Connector> sourceConnectorsList;

        /// <summary>
        /// Start position stored by Init and freely settable afterwards. The geometric methods read
        /// connectorStart directly, so changing StartXYZ does not move what they test against.
        /// </summary>
        private XYZ startXyz;

        /// <summary>
        /// Counterpart of startXyz for the end connector. It is refreshed whenever Init runs again,
        /// as it does after Separate rebinds the wrapper to a copy.
        /// </summary>
        private XYZ endXyz;

        /// <summary>
        /// 电缆槽以创建方式进入工具
        /// </summary>
        public HYConduit(Conduit cableTray)
        {
            self = null;
            connectorStart = null;
            connectorEnd = null;
            globalPoint = null;
            sourceConnectorsList = null;
            startXyz = null;
            endXyz = null;
            self = cableTray; // 电缆槽
            separated = false; // 已分离

            // Init does the real work, and the assignments above only give every field a defined
            // value first. The conduit must carry at least two End connectors, because Init reads
            // the first two by position.
            this.Init(cableTray);
        }

        /// <summary>
        /// 电缆槽以创建方式进入工具
        /// </summary>
        public HYConduit(Conduit cableTray, XYZ globalPoint)
        {
            self = null;
            connectorStart = null;
            connectorEnd = null;
            this.globalPoint = null;
            sourceConnectorsList = null;
            startXyz = null;
            endXyz = null;
            self = cableTray;
            separated = false;
            // globalPoint is stored before Init, which does not read it. It only matters later, in
            // GetAppropriateConnector(XYZ).
            this.globalPoint = globalPoint;
            this.Init(cableTray);
        }

        /// <summary>
        /// 初始化构件
        /// </summary>
        private void Init(Conduit cableTray)
        {
            // A new list is made on every call. When SetSelf re-runs Init after a split, the
            // original conduit's branch connectors are dropped and replaced by those of the new
            // conduit.
            sourceConnectorsList = new List<Connector>();

            // 找机械连接器
            IList<HYConnector> hyConnectors = new List<HYConnector>(); // 机械连接集合
            // Connectors are sorted by type only. End connectors become start/end candidates,
            // Curve connectors (branch points along the body) go to sourceConnectorsList, and any
            // other type is ignored.
            ConnectorSetIterator connectorIterator = cableTray.ConnectorManager.Connectors.ForwardIterator(); // 连接集合迭代器
            while (connectorIterator.MoveNext())
            {
                Connector connector = connectorIterator.Current as Connector;
                if (ConnectorType.End == connector.ConnectorType)
                {
                    hyConnectors.Add(new HYConnector(connector));
                }
                else if (ConnectorType.Curve == connector.ConnectorType)
                {
                    sourceConnectorsList.Add(connector);
                }
            }

            // 对连接器进行赋值
            this.connectorStart = hyConnectors.ElementAt(0);
            // Iterator order decides which End connector is start and which is end. With fewer
            // than two End connectors ElementAt throws ArgumentOutOfRangeException, and any End
            // connectors beyond the second are ignored.
            this.connectorEnd = hyConnectors.ElementAt(1);

            // Records the end positions behind the StartXYZ and EndXYZ properties.
            this.startXyz = connectorStart.XYZ;
            this.endXyz = connectorEnd.XYZ;
        }

        #region Part1.功能函数

        /// <summary>
        /// 获取槽路由上的垂点
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public XYZ GetProject(XYZ point, bool unBound = true)
        {
            // Reads connectorStart and connectorEnd at call time, so after a successful Separate
            // it projects onto the line of the first copy, not of the original.
            LineExtend line = new LineExtend(connectorStart.XYZ, connectorEnd.XYZ);
            line.MakeUnBound();
            return line.GetProject(point);
        }

        /// <summary>
        /// 获取线性垂点
        /// </summary>
        public XYZ GetLineProject(XYZ point)
        {
            // Same computation as GetProject, without the extra argument.
            LineExtend line = new LineExtend(connectorStart.XYZ, connectorEnd.XYZ);
            line.MakeUnBound();
            return line.GetProject(point);
        }

        /// <summary>
        /// Picks the end connector of this conduit that should join at xyzIntersection. Returns
        /// null when the point is neither on the segment nor on its extension. End points also pass
        /// the extension test, so they take the first branch.
        /// </summary>
        public Connector GetAppropriateConnector(XYZ xyzIntersection)
        {
            // 默认近点并为start，判断xyz点是电缆槽端点的延长线还是实体线
            Connector firstConnector = null;

            // 延长线（近点）
            if (IsPointOnCableTrayCurveExtension(xyzIntersection))
            {
                // On the extension the nearer end is taken. Example: start (0,0,0), end (10,0,0),
                // point (13,0,0) gives distances 13 and 3, so the end connector is returned. A tie
                // also goes to the end connector.
                firstConnector = xyzIntersection.DistanceTo(connectorStart.XYZ) <
                   xyzIntersection.DistanceTo(connectorEnd.XYZ) ?
                   this.connectorStart.Connector : this.connectorEnd.Connector;
            }
            // 实体线（近点）
            else if (IsPointOnCableTrayCurve(xyzIntersection))
            {
                // With a reference point, each sum measures how far globalPoint is from lying
                // between the intersection and that end. The sum is zero when globalPoint lies on
                // that sub-segment.
                if (null != globalPoint)
                {
                    double distance1 = Math.Abs(globalPoint.DistanceTo(xyzIntersection) +
                        globalPoint.DistanceTo(connectorStart.XYZ) -
                        xyzIntersection.DistanceTo(connectorStart.XYZ));

                    double distance2 = Math.Abs(globalPoint.DistanceTo(xyzIntersection) +
                        globalPoint.DistanceTo(connectorEnd.XYZ) -
                        xyzIntersection.DistanceTo(connectorEnd.XYZ));

                    // The end whose side holds the reference point is avoided. Example: start
                    // (0,0,0), end (10,0,0), intersection (5,0,0), globalPoint (7,0,0) give
                    // distance1 = 2+7-5 = 4 and distance2 = 2+3-5 = 0, so the start connector is
                    // returned. Equal values pick the end connector.
                    firstConnector = distance1 > distance2 ? this.connectorStart.Connector : this.connectorEnd.Connector;
                }
                else
                {
                    // Without a reference point the nearer end wins, as on the extension.
                    firstConnector = xyzIntersection.DistanceTo(connectorStart.XYZ) <
                        xyzIntersection.DistanceTo(connectorEnd.XYZ) ?
                        this.connectorStart.Connector : this.connectorEnd.Connector;
                }
            }

            return firstConnector;
        }

        /// <summary>
        /// 查找合适的连接件
        /// </summary>
        public IList<Connector> GetAppropriateConnector(Conduit otherCableTray)
        {
            // Returns two connectors, this conduit's first and then the other's, for a close end
            // pair chosen in two steps. Step one: which end of the other conduit is nearer this
            // start. Step two: which end of this conduit is nearer that chosen end. Example: this
            // runs (0,0,0)-(10,0,0) and the other runs (12,0,0)-(20,0,0). Other start wins (12 <
            // 20), then this end wins (2 < 12), giving [this end, other start].
            IList<Connector> iConnector = new List<Connector>();

            // The temporary wrapper requires the other conduit to have two End connectors as well.
            HYConduit otherHyCableTray = new HYConduit(otherCableTray);

            if (this.connectorStart.XYZ.DistanceTo(otherHyCableTray.CustomConnectorStart.XYZ) <
                this.connectorStart.XYZ.DistanceTo(otherHyCableTray.CustomConnectorEnd.XYZ))
            {
                if (this.connectorStart.XYZ.DistanceTo(otherHyCableTray.CustomConnectorStart.XYZ) <
                    this.connectorEnd.XYZ.DistanceTo(otherHyCableTray.CustomConnectorStart.XYZ))
                {
                    iConnector.Add(this.connectorStart.Connector);
                    iConnector.Add(otherHyCableTray.CustomConnectorStart.Connector);
                }
                else
                {
                    iConnector.Add(this.connectorEnd.Connector);
                    iConnector.Add(otherHyCableTray.CustomConnectorStart.Connector);
                }
            }
            else
            {
                if (this.connectorStart.XYZ.DistanceTo(otherHyCableTray.CustomConnectorEnd.XYZ) <
                    this.connectorEnd.XYZ.DistanceTo(otherHyCableTray.CustomConnectorEnd.XYZ))
                {
                    iConnector.Add(this.connectorStart.Connector);
                    iConnector.Add(otherHyCableTray.CustomConnectorEnd.Connector);
                }
                else
                {
                    iConnector.Add(this.connectorEnd.Connector);
                    iConnector.Add(otherHyCableTray.CustomConnectorEnd.Connector);
                }
            }
            return iConnector;
        }

        /// <summary>
        /// 判断点位是否在风管上
        /// </summary>
        public bool IsPointOnDuctCurve(XYZ xyz)
        {
            // Same segment test as IsPointOnCableTrayCurve: the point counts when its distances to
            // both ends sum to the segment length within 0.0001.
            bool bol = false;
            if (Math.Abs(xyz.DistanceTo(connectorStart.XYZ) + xyz.DistanceTo(connectorEnd.XYZ) -
                connectorStart.XYZ.DistanceTo(connectorEnd.XYZ)) < 0.0001)
            {
                bol = true;
            }
            return bol;
        }

        /// <summary>
        /// 是否共线
        /// </summary>
        public bool IsCableTrayOnLine(Conduit otherCableTray)
        {
            // Both ends of the other conduit must lie on this conduit's infinite line, on the
            // segment or its extension. A conduit that meets the line at only one end is not
            // counted.
            bool bol = false;

            HYConduit otherHyCableTray = new HYConduit(otherCableTray);

            if (this.IsPointOnCableTrayLine(otherHyCableTray.CustomConnectorStart.XYZ) &&
                this.IsPointOnCableTrayLine(otherHyCableTray.CustomConnectorEnd.XYZ))
            {
                bol = true;
            }
            return bol;
        }

        /// <summary>
        /// 判断点位是否在槽路由上，包括延长线
        /// </summary>
        public bool IsPointOnCableTrayLine(XYZ xyz)
        {
            bool bol = false;
            // An end point passes both tests, and any other point on the infinite line passes
            // exactly one of them.
            if (IsPointOnCableTrayCurve(xyz) || IsPointOnCableTrayCurveExtension(xyz))
            {
                bol = true;
            }
            return bol;
        }

        /// <summary>
        /// 判断点位是否在槽路由的延长线上
        /// </summary>
        public bool IsPointOnCableTrayCurveExtension(XYZ xyz)
        {
            bool bol = false;
            // For a point beyond either end, its two distances differ by exactly the segment
            // length. Example: start (0,0,0), end (10,0,0), point (13,0,0) gives |13 - 3| - 10 =
            // 0. An off-line point such as (13,4,0) gives |13.6 - 5| - 10 ≈ -1.4 and fails.
            if (Math.Abs(Math.Abs(xyz.DistanceTo(connectorStart.XYZ) - xyz.DistanceTo(connectorEnd.XYZ)) -
                connectorStart.XYZ.DistanceTo(connectorEnd.XYZ)) < 0.0001)
            {
                bol = true;
            }
            return bol;
        }

        /// <summary>
        /// 判断点位是否在槽路由上
        /// </summary>
        public bool IsPointOnCableTrayCurve(XYZ xyz)
        {
            bool bol = false;
            // Triangle test: the distances to both ends add up to the segment length only for
            // points between them. With start (0,0,0) and end (10,0,0), point (4,0,0) gives 4+6-10
            // = 0 and passes, while (4,3,0) gives 5+6.71-10 = 1.71 and fails. The tolerance is in
            // model length units.
            if (Math.Abs(xyz.DistanceTo(connectorStart.XYZ) + xyz.DistanceTo(connectorEnd.XYZ) -
                connectorStart.XYZ.DistanceTo(connectorEnd.XYZ)) < 0.0001)
            {
                bol = true;
            }
            return bol;
        }

        /// <summary>
        /// 判断点位是否在槽路由上，且与两端点的距离均大于偏差
        /// </summary>
        public bool IsPointOnCableTrayCurve(XYZ xyz, double deviation)
        {
            bool bol = false;
            if (Math.Abs(xyz.DistanceTo(connectorStart.XYZ) + xyz.DistanceTo(connectorEnd.XYZ) -
                connectorStart.XYZ.DistanceTo(connectorEnd.XYZ)) < 0.0001)
            {
                // Adds a margin at both ends. Example: deviation 0.5 rejects (0.3,0,0) on a
                // segment from (0,0,0) to (10,0,0), even though that point lies on it.
                if (xyz.DistanceTo(connectorStart.XYZ) > deviation && xyz.DistanceTo(connectorEnd.XYZ) > deviation)
                {
                    bol = true;
                }
            }
            return bol;
        }

        /// <summary>
        /// 是否相交
        /// 传入动态生成的电缆槽
        /// </summary>
        public bool IsIntersection(Conduit cableTrayOther)
        {
            // True whenever IntersectionPoint finds a point, which means the two infinite lines
            // meet anywhere, not only within the segments.
            bool bol = false;
            if (null != IntersectionPoint(cableTrayOther))
            {
                bol = true;
            }
            return bol;
        }

        /// <summary>
        /// 求相交点
        /// </summary>
        public XYZ IntersectionPoint(Conduit cableTrayOther)
        {
            XYZ xyzIntersection = null;
            // Uses the location curves, not the cached connector positions, rebuilt as straight
            // lines between their two end points.
            LocationCurve lC = this.self.Location as LocationCurve;
            LocationCurve lCOther = cableTrayOther.Location as LocationCurve;
            IntersectionResultArray iResultArray = new IntersectionResultArray();
            SetComparisonResult iResult = SetComparisonResult.Overlap;

            // 创造线
            Curve line1 = Line.CreateBound(lC.Curve.GetEndPoint(0), lC.Curve.GetEndPoint(1));
            Curve line2 = Line.CreateBound(lCOther.Curve.GetEndPoint(0), lCOther.Curve.GetEndPoint(1));

            // 触发无限交点
            line1.MakeUnbound();
            // Both lines are unbounded, so the intersection may lie on either extension.
            // GetAppropriateConnector(XYZ) later tells these cases apart.
            line2.MakeUnbound();

            iResult = line1.Intersect(line2, out iResultArray);

            // Disjoint means no common point. Otherwise only the first result is returned, and
            // null comes back when the result array is empty.
            if (SetComparisonResult.Disjoint != iResult)
            {
                if (null != iResultArray && !iResultArray.IsEmpty)
                {
                    xyzIntersection = iResultArray[0].XYZPoint;
                }
            }

            return xyzIntersection;
        }

        #endregion

        #region Part2.功能属性

        /// <summary>
        /// 自设交点
        /// </summary>
        public XYZ GlobalPoint
        {
            get
            {
                return globalPoint;
            }
            // Setting this after construction changes which end GetAppropriateConnector(XYZ)
            // prefers on the segment. Setting null restores the nearest-end rule.
            set
            {
                globalPoint = value;
            }
        }

        /// <summary>
        /// 自测连接件_开始
        /// </summary>
        public HYConnector CustomConnectorStart
        {
            get
            {
                // Replaced by the first copy's connector after a successful Separate, because
                // SetSelf re-runs Init.
                return connectorStart;
            }
        }

        /// <summary>
        /// 自测连接件_结束
        /// </summary>
        public HYConnector CustomConnectorEnd
        {
            get
            {
                return connectorEnd;
            }
        }

        /// <summary>
        /// 是否被分离过
        /// </summary>
        public bool IsSeparate
        {
            get
            {
                // Set to true only in Separate's finally block after a commit, and nothing sets it
                // back to false.
                return separated;
            }
        }

        #endregion

        #region Part3.创建函数

        public XYZ StartXYZ
        {
            get
            {
                return startXyz;
            }
            set
            {
                startXyz = value;
            }
        }

        public XYZ EndXYZ
        {
            get
            {
                return endXyz;
            }
            set
            {
                endXyz = value;
            }
        }

        /// <summary>
        /// 替换自身电缆槽并重新初始化
        /// </summary>
        private void SetSelf(Conduit tray)
        {
            // Init rebuilds connectorStart, connectorEnd and sourceConnectorsList from the new
            // conduit. Anything that still needs the old branch connectors must therefore run
            // before this call.
            self = tray;
            this.Init(self);
        }

        /// <summary>
        /// 分离
        /// </summary>
        public IList<Conduit> Separate(XYZ xyz)
        {
            // Splits the conduit at xyz and returns the two new conduits, start half first.
            // Returns null without touching the document when xyz is not on the segment.
            IList<Conduit> iList = new List<Conduit>();

            if (!IsPointOnCableTrayCurve(xyz))
            {
                return null;
            }

            Document doc = self.Document;

            // 创建子事务
            SubTransaction subTrans = new SubTransaction(doc);

            try
            {
                // All edits happen in one subtransaction, so the caller must already have an open
                // transaction. If Commit is not reached, the finally block rolls the
                // subtransaction back.
                subTrans.Start();
                // 复制两个电缆槽
                ICollection<ElementId> iCollection1 =
                    ElementTransformUtils.CopyElement(doc, self.Id, new XYZ(0, 0, 0));
                // Each copy is placed with zero offset, exactly over the original, and the
                // document is regenerated before the next step.
                doc.Regenerate();
                ICollection<ElementId> iCollection2 =
                    ElementTransformUtils.CopyElement(doc, self.Id, new XYZ(0, 0, 0));
                doc.Regenerate();

                // 用于保存电缆槽元素
                Conduit cableTray1 = null;
                Conduit cableTray2 = null;

                // 利用ElementID获取电缆槽元素
                foreach (ElementId id in iCollection1)
                {
                    // Each loop keeps whatever the last id in its collection resolves to.
                    cableTray1 = doc.GetElement(id) as Conduit;
                }
                foreach (ElementId id in iCollection2)
                {
                    cableTray2 = doc.GetElement(id) as Conduit;
                }

                // 重置电缆槽1路由
                Line newLine1 = Line.CreateBound(connectorStart.XYZ, xyz);
                // Copy 1 becomes start→xyz and copy 2 becomes xyz→end. A point at an end passes
                // the segment test but gives a zero-length half, which Line.CreateBound rejects.
                // That exception is rethrown and the finally block rolls the split back.
                Line newLine2 = Line.CreateBound(xyz, connectorEnd.XYZ);

                LocationCurve lC1 = cableTray1.Location as LocationCurve;
                LocationCurve lC2 = cableTray2.Location as LocationCurve;

                // Setting the location curve resizes each copy. Its connectors then sit at the new
                // ends, which FamilyInstanceConnectTo matches against the original end positions.
                lC1.Curve = newLine1;
                lC2.Curve = newLine2;

                // These calls run while the original still exists. They disconnect its end
                // connectors from neighbours and read its branch connectors to create takeoffs on
                // each half.
                this.FamilyInstanceConnectTo(cableTray1);
                this.FamilyInstanceConnectTo(cableTray2);

                #region 删除原有分支接头

                // The old takeoff fittings are deleted only now, after CreatePulling has copied
                // their type and parameters onto the new ones. Each branch connector must still be
                // connected here, because the owner of FindOtherConnector's result is what gets
                // deleted.
                foreach (Connector connector in sourceConnectorsList)
                {
                    doc.Delete(FindOtherConnector(connector).Owner.Id);
                }

                #endregion

                // 重置源电缆槽路由
                Conduit sourceCableTray = self;
                // SetSelf must follow the deletion loop, because its Init replaces
                // sourceConnectorsList. The original is deleted afterwards, so self no longer
                // refers to it.
                this.SetSelf(cableTray1);
                doc.Delete(sourceCableTray.Id);
                doc.Regenerate();

                // 要添加连接的槽
                iList.Add(cableTray1);
                // After this the wrapper itself describes only the first half, while the list
                // carries both.
                iList.Add(cableTray2);

                // 事务状态提交
                subTrans.Commit();

                return iList;
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs on success and failure alike. An uncommitted subtransaction is rolled back,
                // and the separated flag is set only after a commit.
                TransactionStatus status = subTrans.GetStatus();
                //如果事务没有被提交那么回滚子事务
                if (status != TransactionStatus.Committed)
                {
                    //回滚子事务
                    subTrans.RollBack();
                }
                else
                {
                    // 已分离
                    separated = true;
                }
            }
        }

        /// <summary>
        /// 自测两个连接件的连接构件
        /// </summary>
        private void FamilyInstanceConnectTo(Conduit cableTray)
        {
            // 遍历连接件
            ConnectorSetIterator connectorSetIterator = cableTray.ConnectorManager.Connectors.ForwardIterator();
            // Moves a neighbour connection from the original's matching end onto the copy. For the
            // copy connector sitting at the original start or end, it disconnects the original
            // connector from its neighbour and connects the copy to the neighbour's nearest End
            // connector. The loop stops after the first move, so each copy takes over at most one
            // end.
            Connector connectorOther = null;
            while (connectorSetIterator.MoveNext())
            {
                Connector connector = connectorSetIterator.Current as Connector;
                if (null != connector)
                {
                    // Positions are matched with IsAlmostEqualTo. The copy's other end sits at the
                    // split point and matches neither original end, so it is left unconnected
                    // here.
                    if (connector.Origin.IsAlmostEqualTo(connectorStart.XYZ))
                    {
                        connectorOther = FindOtherConnector(connectorStart.Connector);
                        if (null != connectorOther)
                        {
                            // 获取原构件
                            Element sourceElement = connectorOther.Owner;
                            // 断开连接
                            connectorStart.Connector.DisconnectFrom(connectorOther);
                            // The document is regenerated after disconnecting and before the
                            // neighbour's connectors are searched, so the search sees the changed
                            // connections.
                            cableTray.Document.Regenerate();
                            // 寻找另外的构件
                            this.FindNearestEndConnector(sourceElement, connector.Origin, ref connectorOther);
                            // 重新连接
                            connector.ConnectTo(connectorOther);
                            break;
                        }
                    }
                    else if (connector.Origin.IsAlmostEqualTo(connectorEnd.XYZ))
                    {
                        connectorOther = FindOtherConnector(connectorEnd.Connector);
                        if (null != connectorOther)
                        {
                            // 获取原构件
                            Element sourceElement = connectorOther.Owner;

                            connectorEnd.Connector.DisconnectFrom(connectorOther);
                            cableTray.Document.Regenerate();
                            // Same steps as the start branch above, applied to the original end.
                            this.FindNearestEndConnector(sourceElement, connector.Origin, ref connectorOther);
                            connector.ConnectTo(connectorOther);
                            break;
                        }
                    }
                }
            }

            // 创造两端的拉伸
            CreatePulling(cableTray);
        }

        /// <summary>
        /// 在构件上寻找离指定点最近的端点连接件
        /// </summary>
        private void FindNearestEndConnector(Element element, XYZ xyz, ref Connector connector)
        {
            // Leaves connector unchanged when the element has no connector manager. Otherwise it
            // scans End connectors only and replaces connector with any that is at least as close
            // to xyz, so on a tie the later one in iteration order wins.
            if (RevitVersionExtension.GetConnectorManager(element) == null)
            {
                return;
            }
            // 遍历连接件
            ConnectorSetIterator connectorSetIterator = RevitVersionExtension.GetConnectorManager(element).Connectors.ForwardIterator();
            while (connectorSetIterator.MoveNext())
            {
                Connector connectorToElement = connectorSetIterator.Current as Connector;
                if (connectorToElement.ConnectorType != ConnectorType.End)
                {
                    continue;
                }
                if (!connector.IsValidObject)
                {
                    // An invalid connector is replaced by the first End connector found, which
                    // then becomes the reference for the distance comparison.
                    connector = connectorToElement;
                }
                else if (connector.Origin.DistanceTo(xyz) >= connectorToElement.Origin.DistanceTo(xyz))
                {
                    connector = connectorToElement;
                }

            }
        }

        /// <summary>
        /// 自测重新分配创建创建拉伸构件
        /// </summary>
        private void CreatePulling(Conduit newConduit)
        {
            // For each branch connector of the original that lies on this copy's segment, creates
            // a new takeoff from the branch side onto the copy. The new takeoff gets the old
            // fitting's type and parameter values. Branch points on the other half are skipped
            // here and handled when the other copy is processed.
            Document doc = newConduit.Document;
            // A separate wrapper is needed because this wrapper's cached ends still span the whole
            // original, while the branch test must use the copy's shorter segment.
            HYConduit hyCableTrayNew = new HYConduit(newConduit);

            // 遍历相交槽
            foreach (Connector connector in sourceConnectorsList)
            {
                // 为点位必须位点兼容轨迹线
                if (!hyCableTrayNew.IsPointOnCableTrayCurve(connector.Origin))
                {
                    continue;
                }

                // 与新槽相交的点
                try
                {
                    // 创立拉伸组件
                    Connector connectorPC =
                        FindNextConnector(connector);
                    // Null when the old fitting is not a family instance or its far side is
                    // unconnected, and then no takeoff is made.
                    if (null != connectorPC)
                    {
                        // 创立新构件
                        FamilyInstance fI = doc.Create.NewTakeoffFitting(connectorPC, newConduit);

                        // 修补属性
                        fI.Symbol = (FindOtherConnector(connector).Owner as FamilyInstance).Symbol;
                        // The old fitting, reached again through FindOtherConnector, is the
                        // parameter source; Separate deletes it afterwards.
                        this.FamilyInstanceParameterConvert(FindOtherConnector(connector).Owner as FamilyInstance, fI, doc);

                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// 寻找连接构件另一端所连接的连接件
        /// </summary>
        /// 要求，构件之间是串联！
        private Connector FindNextConnector(Connector connector)
        {
            // Walks across a fitting in three steps: from the given connector to the fitting it
            // joins, then to that fitting's other connector, then to whatever is connected there.
            // For a takeoff on the original conduit this yields the branch conduit's connector.
            // The given connector must be connected, because connectorPc is dereferenced directly.
            Connector becomeConnector = null;

            // 目标构件的连接件
            Connector connectorPc = FindOtherConnector(connector);
            Element element1 = connectorPc.Owner;

            // 是否为族实例
            if (element1 is FamilyInstance)
            {
                FamilyInstance familyInstance = element1 as FamilyInstance;

                // 遍历连接件
                ConnectorSetIterator connectorSetIterator = familyInstance.
                    MEPModel.ConnectorManager.Connectors.ForwardIterator();

                while (connectorSetIterator.MoveNext())
                {
                    Connector connectorA = connectorSetIterator.Current as Connector;
                    // 连接件的对应构件id一致，且不是原先的连接件
                    if (null != connectorA &&
                        connectorA.Owner.UniqueId == connectorPc.Owner.UniqueId &&
                        !connectorA.Origin.IsAlmostEqualTo(connectorPc.Origin))
                    {
                        becomeConnector = FindOtherConnector(connectorA);
                        break;
                    }
                }
            }


            return becomeConnector;
        }

        /// <summary>
        /// 寻找连接件的另外构件
        /// </summary>
        /// 默认构件都是两个连接件的构件。
        private Connector FindOtherConnector(Connector connector)
        {
            // Returns the first connector in AllRefs that belongs to another element and has type
            // Curve, End or the numeric type 19. Returns null when the connector is unconnected or
            // no reference qualifies. With several qualifying references, only the first one found
            // is used.
            Connector becomeConnector = null;

            if (connector.IsConnected)
            {
                ConnectorSet connectorSet = connector.AllRefs;

                // 遍历相交槽
                ConnectorSetIterator connectorSetIterator = connectorSet.ForwardIterator();

                while (connectorSetIterator.MoveNext())
                {
                    Connector connectorOther = connectorSetIterator.Current as Connector;

                    if (null != connectorOther)
                    {
                        // 剔除同一构件
                        if (connectorOther.Owner.UniqueId != connector.Owner.UniqueId)
                        {
                            if ((connectorOther.ConnectorType == ConnectorType.Curve ||
                                connectorOther.ConnectorType == ConnectorType.End) ||
                                connectorOther.ConnectorType == (ConnectorType)19)
                            {
                                becomeConnector = connectorOther;
                                break;
                            }
                        }
                    }
                }
            }
            return becomeConnector;
        }

        #endregion

        #region Part4.属性转换

        /// <summary>
        /// 参数转换
        /// </summary>
        public void ParameterConvert(Conduit sourceCableTray, Conduit newCableTray, Document document)
        {
            // Copies each writable parameter of newCableTray from the parameter with the same
            // definition on sourceCableTray, by storage type. Doubles, element ids and integers
            // are copied when writable, and strings only when they are also shared. Uses its own
            // subtransaction, so an outer transaction must be open.
            SubTransaction subTransaction1 = new SubTransaction(document);
            subTransaction1.Start();

            foreach (Parameter parameter in newCableTray.Parameters)
            {
                switch (parameter.StorageType)
                {
                    case StorageType.None:
                        break;
                    case StorageType.Double:
                        if (false == parameter.IsReadOnly)
                        {
                            // Two double parameters matched by these exact names are left
                            // untouched on the new conduit.
                            if (parameter.Definition.Name == "漗汖根 累")
                            {
                                continue;
                            }
                            else if (parameter.Definition.Name == "漗汖根 跡")
                            {
                                continue;
                            }
                            // The source value is looked up through the new parameter's
                            // Definition, so the source conduit must expose a parameter with that
                            // definition.
                            double obj = sourceCableTray.get_Parameter(parameter.Definition).AsDouble();

                            parameter.Set(obj);
                        }
                        break;
                    case StorageType.ElementId:
                        if (false == parameter.IsReadOnly)
                        {
                            ElementId obj = sourceCableTray.get_Parameter(parameter.Definition).AsElementId();
                            parameter.Set(obj);
                        }
                        break;
                    case StorageType.Integer:
                        if (false == parameter.IsReadOnly)
                        {
                            int obj = sourceCableTray.get_Parameter(parameter.Definition).AsInteger();
                            parameter.Set(obj);
                        }
                        break;
                    case StorageType.String:
                        if (false == parameter.IsReadOnly && parameter.IsShared)
                        {
                            string obj = sourceCableTray.get_Parameter(parameter.Definition).AsString();
                            parameter.Set(obj);
                        }
                        break;
                    default:
                        break;
                }
            }

            // The offset is written again after the loop, but only for conduits that are not
            // vertical. A vertical one keeps whatever value the loop left.
            HYConduit hyCableTrayNew = new HYConduit(newCableTray);
            // 偏移高程
            if (false == hyCableTrayNew.IsZAxis())
            {
                Parameter paramOffset = newCableTray.get_Parameter(BuiltInParameter.RBS_OFFSET_PARAM);

                paramOffset.Set(sourceCableTray.get_Parameter(paramOffset.Definition).AsDouble());
            }

            // A commit that reports Error is rolled back, and other statuses are accepted as they
            // are.
            var statuss = subTransaction1.Commit();
            if (statuss == TransactionStatus.Error)
            {
                subTransaction1.RollBack();
            }
        }

        /// <summary>
        /// 族实例参数转换
        /// </summary>
        public void FamilyInstanceParameterConvert(FamilyInstance sourcefi,
            FamilyInstance newfi, Document document)
        {
            // Same storage-type copy as ParameterConvert, for two family instances and with no
            // names skipped, followed by the type name parameter. Any exception inside rolls the
            // subtransaction back and is rethrown, so nothing is applied.
            SubTransaction subTransaction1 = new SubTransaction(document);
            subTransaction1.Start();
            try
            {

            foreach (Parameter parameter in newfi.Parameters)
            {
                switch (parameter.StorageType)
                {
                    case StorageType.None:
                        break;
                    case StorageType.Double:
                        if (false == parameter.IsReadOnly)
                        {
                            double obj = sourcefi.get_Parameter(parameter.Definition).AsDouble();
                            parameter.Set(obj);
                        }
                        break;
                    case StorageType.ElementId:
                        if (false == parameter.IsReadOnly)
                        {
                            ElementId obj = sourcefi.get_Parameter(parameter.Definition).AsElementId();
                            parameter.Set(obj);
                        }
                        break;
                    case StorageType.Integer:
                        if (false == parameter.IsReadOnly)
                        {
                            int obj = sourcefi.get_Parameter(parameter.Definition).AsInteger();
                            parameter.Set(obj);
                        }
                        break;
                    case StorageType.String:
                        if (false == parameter.IsReadOnly && parameter.IsShared)
                        {
                            string obj = sourcefi.get_Parameter(parameter.Definition).AsString();
                            parameter.Set(obj);
                        }
                        break;
                    default:
                        break;
                }
            }

            // 参照基础参数
            Parameter parameter2 = newfi.get_Parameter(BuiltInParameter.SYMBOL_NAME_PARAM);
            // SYMBOL_NAME_PARAM is copied only when the new instance has it and it is writable.
            if (null != parameter2 && false == parameter2.IsReadOnly)
            {
                parameter2.Set(sourcefi.get_Parameter(parameter2.Definition).AsString());
            }
            }
            catch (Exception)
            {
                subTransaction1.RollBack();
                throw;
            }


            // Reached only when no exception occurred; an Error status is rolled back.
            var statuss = subTransaction1.Commit();
            if (statuss == TransactionStatus.Error)
            {
                subTransaction1.RollBack();
            }
        }

        #endregion

        #region Part5.获取属性

        /// <summary>
        /// 获取电缆槽
        /// </summary>
        public Conduit CableTray
        {
            get
            {
                // After a successful Separate this is the first copy, not the conduit passed to
                // the constructor.
                return self;
            }
        }

        /// <summary>
        /// 获取电缆槽定位曲线
        /// </summary>
        public Curve GetLocationCurve()
        {
            // Casts the location with as and uses the result directly, so the conduit must have a
            // curve location.
            return (self.Location as LocationCurve).Curve;
        }

        /// <summary>
        /// 自测是否在同一直线上
        /// </summary>
        public bool IsParallel(Conduit otherCableTray)
        {
            // Tests direction only, using the cached end connectors. It is true when the angle
            // between the two direction vectors is within 0.0001 radians of 0 or π, so parallel
            // conduits some distance apart also return true. AngleTo gives values from 0 to π,
            // which is why both ends of that range are checked.
            bool bol = false;
            HYConduit conduit = new HYConduit(otherCableTray);

            XYZ mineLine = connectorEnd.XYZ - connectorStart.XYZ;

            XYZ otherLine = conduit.CustomConnectorEnd.XYZ - conduit.CustomConnectorStart.XYZ;

            double angle = mineLine.AngleTo(otherLine);

            if (Math.Abs(angle - Math.PI) < 0.0001 || angle < 0.0001)
            {
                bol = true;
            }
            return bol;
        }

        /// <summary>
        /// 是否在XY平面上平行
        /// </summary>
        public bool IsXYParallel(Conduit otherCableTray)
        {
            bool bol = false;
            HYConduit conduit = new HYConduit(otherCableTray);

            // Drops Z from all four points before the same angle test, so a sloped conduit and a
            // flat one with the same plan direction count as parallel.
            XYZ xyz1 = new XYZ(connectorEnd.XYZ.X, connectorEnd.XYZ.Y, 0);

            XYZ xyz2 = new XYZ(connectorStart.XYZ.X, connectorStart.XYZ.Y, 0);

            XYZ mineLine = xyz1 - xyz2;

            XYZ xyz3 = new XYZ(conduit.CustomConnectorEnd.XYZ.X, conduit.CustomConnectorEnd.XYZ.Y, 0);

            XYZ xyz4 = new XYZ(conduit.CustomConnectorStart.XYZ.X, conduit.CustomConnectorStart.XYZ.Y, 0);

            XYZ otherLine = xyz3 - xyz4;

            double angle = mineLine.AngleTo(otherLine);

            if (Math.Abs(angle - Math.PI) < 0.0001 || angle < 0.0001)
            {
                bol = true;
            }

            return bol;
        }

        /// <summary>
        /// 自测求距离
        /// </summary>
        public double GetDistance(Conduit otherCableTray)
        {
            // Returns -1 for conduits that are not parallel. For parallel ones it returns the
            // distance from this conduit's start to the other's unbounded line. Example: the other
            // along x at y = 0 and this start at (5,3,0) gives 3.
            double dis = -1;
            if (this.IsParallel(otherCableTray))
            {
                HYConduit duct = new HYConduit(otherCableTray);

                Line line = Line.CreateBound(duct.CustomConnectorStart.XYZ, duct.CustomConnectorEnd.XYZ);

                line.MakeUnbound();

                dis = line.Distance(connectorStart.XYZ);
            }
            return dis;
        }

        /// <summary>
        /// 自测重置线以求交点
        /// </summary>
        public XYZ GetGlobalOnCenterLinePoint(XYZ gPoint)
        {
            // A null point returns null. Otherwise the point is projected onto the bounded
            // location curve, so a point beyond an end lands on that end rather than on the
            // extension.
            XYZ xyz = null;
            if (null != gPoint)
            {
                Curve curve = GetLocationCurve();
                IntersectionResult iResult = new IntersectionResult();
                iResult = curve.Project(gPoint);
                xyz = iResult.XYZPoint;
            }
            return xyz;
        }

        /// <summary>
        /// 自测电缆槽中轴线
        /// </summary>
        public Line GetCableTrayAxis()
        {
            // Built from the cached end positions, not from the location curve.
            return Line.CreateBound(connectorStart.XYZ, connectorEnd.XYZ);
        }

        /// <summary>
        /// 是否处于X轴方向（无区分正负）
        /// </summary>
        public bool IsXAxis()
        {
            bool bol = false;
            // The direction from end to start, normalised, is compared with +X and -X using
            // IsAlmostEqualTo's default tolerance.
            if ((connectorStart.XYZ - connectorEnd.XYZ).Normalize().IsAlmostEqualTo(new XYZ(1, 0, 0)) ||
               (connectorStart.XYZ - connectorEnd.XYZ).Normalize().IsAlmostEqualTo(new XYZ(-1, 0, 0)))
            {
                bol = true;
            }
            return bol;
        }

        /// <summary>
        /// 是否处于Y轴方向（无区分正负）
        /// </summary>
        public bool IsYAxis()
        {
            bool bol = false;
            // Same test against +Y and -Y.
            if ((connectorStart.XYZ - connectorEnd.XYZ).Normalize().IsAlmostEqualTo(new XYZ(0, 1, 0)) ||
               (connectorStart.XYZ - connectorEnd.XYZ).Normalize().IsAlmostEqualTo(new XYZ(0, -1, 0)))
            {
                bol = true;
            }
            return bol;
        }

        /// <summary>
        /// 是否处于Z轴方向（无区分正负）
        /// </summary>
        public bool IsZAxis()
        {
            bool bol = false;
            // Same test against +Z and -Z. ParameterConvert uses it to decide whether to copy the
            // offset.
            if ((connectorStart.XYZ - connectorEnd.XYZ).Normalize().IsAlmostEqualTo(new XYZ(0, 0, 1)) ||
               (connectorStart.XYZ - connectorEnd.XYZ).Normalize().IsAlmostEqualTo(new XYZ(0, 0, -1)))
            {
                bol = true;
            }
            return bol;
        }

        /// <summary>
        /// 获取系统ElementId
        /// </summary>
        public ElementId GetSystemElementId()
        {
            Parameter parameter = self.get_Parameter(BuiltInParameter.RBS_SYSTEM_NAME_PARAM);

            // Returns the RBS_SYSTEM_NAME_PARAM value read as an element id.
            return parameter.AsElementId();
        }

        /// <summary>
        /// 是否再同一平面
        /// </summary>
        public bool IsSamePlan(Conduit otherCableTray)
        {
            bool bol = false;
            Curve curve2 = (otherCableTray.Location as LocationCurve).Curve;

            // True only when both conduits are horizontal and at the same elevation, all within
            // 0.0001. This start Z must equal this end Z, this start Z must equal the Z of the
            // other's first curve point, and the other's two curve points must match in Z. This
            // conduit is read from the cached connectors and the other from its location curve.
            if (Math.Abs(connectorStart.XYZ.Z - connectorEnd.XYZ.Z) < 0.0001 &&
                Math.Abs(connectorStart.XYZ.Z - curve2.GetEndPoint(0).Z) < 0.0001 &&
                Math.Abs(curve2.GetEndPoint(0).Z - curve2.GetEndPoint(1).Z) < 0.0001)
            {
                bol = true;
            }
            return bol;
        }

        public bool CheckFirstElbow()
        {
            bool bol = false;

            // 获取过渡和弯头类型
            FamilySymbol familySymbol1 = (self.Document.GetElement(self.GetTypeId()) as ConduitType).Transition;
            FamilySymbol familySymbol2 = (self.Document.GetElement(self.GetTypeId()) as ConduitType).Elbow;

            // True when the conduit's type defines both a transition and an elbow fitting; if
            // either is missing the result is false.
            if (null != familySymbol2 && null != familySymbol1)
            {
                bol = true;
            }

            return bol;
        }

        /// <summary>
        /// 获取与X轴夹角
        /// </summary>
        public double GetXAxisAngle()
        {
            XYZ vector = null;

            // The vector is chosen to point towards decreasing Y, and the result lies between 0
            // and π. Start (0,0,0) and end (1,1,0) give vector (-1,-1,0) and angle 3π/4. Start
            // (0,0,0) and end (1,-1,0) give vector (1,-1,0) and angle π/4. Ends at equal Y within
            // 0.0001 give 0.
            if (Math.Abs(connectorStart.XYZ.Y - connectorEnd.XYZ.Y) > 0.0001)
            {
                if (connectorStart.XYZ.Y > connectorEnd.XYZ.Y)
                {
                    vector = connectorEnd.XYZ - connectorStart.XYZ;
                }
                else
                {
                    vector = connectorStart.XYZ - connectorEnd.XYZ;
                }
            }
            else
            {
                vector = new XYZ(1, 0, 0);
            }

            return vector.AngleTo(new XYZ(1, 0, 0));
        }

        /// <summary>
        /// 自测电缆槽转动
        /// </summary>
        public void Rotate(double angle)
        {
            // Only conduits whose ends differ in Z by more than 0.0001 are rotated; horizontal
            // ones are left alone. The axis runs from the lower end to the higher one, which fixes
            // the sense of a positive angle under the right-hand rule. The element turns about its
            // own centre line by angle in radians.
            if (Math.Abs(connectorStart.XYZ.Z - connectorEnd.XYZ.Z) > 0.0001)
            {
                Document doc = self.Document;
                Line axis = null;
                if (connectorStart.XYZ.Z < connectorEnd.XYZ.Z)
                {
                    axis = Line.CreateBound(connectorStart.XYZ, connectorEnd.XYZ);
                }
                else
                {
                    axis = Line.CreateBound(connectorEnd.XYZ, connectorStart.XYZ);
                }


                axis.MakeUnbound();

                ElementTransformUtils.RotateElement(doc, self.Id, axis, angle);
            }
        }

        #endregion
    }
}
