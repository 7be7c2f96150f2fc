/*
 * Links pipes to the piping connectors of Revit equipment. For each equipment connector that is
 * not yet connected, it takes the first candidate pipe whose piping system type matches. It then
 * draws a short new pipe from a point offset from the connector back to the connector, using the
 * candidate's piping type, and joins it to the equipment. Results come back as pairs of the
 * existing pipe and the new or adjusted pipe. Helpers compute offsets, classify a pipe's direction
 * against a connector, join coincident connectors, insert and rotate a two-way fitting across a
 * gap, and find or load that fitting's family symbol.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using JalleNia.CloudFamily.RevitAPI2016;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Utils.ConnectHelp;
using JalleNia.CloudFamily.Utils.FamilyHelp;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace WELROREN.HVAC
{
    public partial class PipeConnectHelp
    {
        /// <summary>
        /// 管段连接-连接器与管段连接
        /// 根据机械设备和所有的水管算出所连接的水管生成交点存在字典中
        /// </summary>
        /// <param name="subsidiaryConnectors">机械设备</param>
        /// <param name="waterPipes">水管</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IList<PipeExtend<Pipe>> ConnectEquipmentToPipes(IList<Connector> subsidiaryConnectors, IList<Pipe> waterPipes,
            Document document, int connectMode = 0)
        {
            // Filled in pairs: each matched existing pipe is followed by its partner, which is the
            // new pipe or, in mode 1, the pipe returned by CheckPipingsAngleOrCanConnect.
            IList<PipeExtend<Pipe>> backLaryers = new List<PipeExtend<Pipe>>();
            // Matched pipes are removed from this copy, so a pipe is used for at most one
            // connector and the caller's list is left unchanged.
            IList<Pipe> categorylistAll = new List<Pipe>();//水管列表（单独一个集合存储为了方便后续更改集合对象）
            foreach (var waterPipe in waterPipes)
            {
                categorylistAll.Add(waterPipe);
            }

            FamilyInstance ownerInstance = null;
            foreach (var i in subsidiaryConnectors)
            {
                XYZ origin = i.Origin;//设备连接件位置
                ownerInstance = i.Owner as FamilyInstance;
                foreach (var createonepipe in categorylistAll)
                {

                    // Since && binds tighter than ||, a pipe matches when its type equals the
                    // connector's, or when the connector is OtherPipe and the pipe is neither
                    // supply nor return hydronic; the IsConnected test applies to both cases.
                    PipeExtend<Pipe> pipe = new PipeExtend<Pipe>(createonepipe);
                    //过滤掉设备连接件对应系统类型不同或者已经被连接过的水管
                    if ((i.PipeSystemType == pipe.GetConnectorPipingSystemType().pipeSystemType ||
                         i.PipeSystemType == PipeSystemType.OtherPipe &&
                         pipe.GetConnectorPipingSystemType().pipeSystemType != PipeSystemType.SupplyHydronic &&
                         pipe.GetConnectorPipingSystemType().pipeSystemType != PipeSystemType.ReturnHydronic) &&
                        i.IsConnected == false)
                    {

                        // Default offset handed to ConnectorEndPoint to place the far end of the
                        // new pipe; mode 1 takes it from GetDistanceSystemTypeSet instead.
                        double distance = 0.2;
                        if (connectMode == 1)
                        {
                            distance = GetDistanceSystemTypeSet(i.PipeSystemType);
                        }

                        XYZ newend = ConnectorEndPoint(i, distance);//另一侧水管端点
                        // The new pipe runs from the offset point to the connector origin, so one
                        // of its ends coincides with the equipment connector and
                        // ConnectPipeToInstance can find it by position.
                        Pipe createnewpipe = RevitToolsHelp.NewPipe(pipe.Piping, newend, origin);
                        SetPipeSize(i, createnewpipe);
                        // Regenerate after sizing so the new pipe's connectors reflect its
                        // geometry and size before they are matched and connected.
                        document.Regenerate();
                        ConnectPipeToInstance(ownerInstance, createnewpipe);
                        if (connectMode == 1)
                        {
                            bool doConnAsBool = false;

                            PipeExtend<Pipe> secondPipe = CheckPipingsAngleOrCanConnect(pipe,
                                new PipeExtend<Pipe>(createnewpipe), document, ref doConnAsBool);

                            // A failed check makes the whole method return null, dropping pairs
                            // collected for earlier connectors; pipes already created are not
                            // removed here.
                            if (!doConnAsBool)
                            {
                                return null;
                            }

                            backLaryers.Add(pipe);
                            backLaryers.Add(secondPipe);
                            categorylistAll.Remove(createonepipe);
                        }
                        else
                        {
                            backLaryers.Add(pipe);
                            backLaryers.Add(new PipeExtend<Pipe>(createnewpipe));
                            categorylistAll.Remove(createonepipe);
                        }

                        // Ends the search for this connector after one match; it also stops
                        // enumerating categorylistAll right after it was modified.
                        break;
                    }
                }
            }

            return backLaryers;
        }

        /// <summary>
        /// 计算管道连接偏移量
        ///根据连接件上的管道类型返回不同的偏移量
        /// </summary>
        /// <param name="systemName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetDistanceSystemTypeSet(PipeSystemType systemName)
        {
            // Every switch branch, including default, assigns UnitConvert.LengthToStd(0), so this
            // initial value is returned only if that call throws and the exception is swallowed.
            var distance = 0.8202099737532809;
            try
            {
                switch (systemName)
                {
                    case PipeSystemType.OtherPipe:
                        distance = UnitConvert.LengthToStd(0);
                        break;
                    case PipeSystemType.ReturnHydronic:
                        distance = UnitConvert.LengthToStd(0);
                        break;
                    case PipeSystemType.SupplyHydronic:
                        distance = UnitConvert.LengthToStd(0);
                        break;
                    default:
                        distance = UnitConvert.LengthToStd(0);
                        break;
                }
            }
            catch (Exception e)
            {

            }

            return distance;
        }

        /// <summary>
        /// 计算两管道角度
        /// </summary>
        /// <param name="pipe"></param>
        /// <param name="connector"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int GetPipeConnectorAngleType(Pipe pipe, Connector connector)
        {
            //0:为同向连接
            //1:为换向连接
            //2：存在为偏心连接
            int angle = 0;
            // Returns 0 when the pipe's horizontal direction is parallel or antiparallel to the
            // connector's BasisZ, 1 when it is perpendicular, and 2 otherwise, with a tolerance of
            // 0.0001 radians.
            PipeExtend<Pipe> pipe1 = new PipeExtend<Pipe>(pipe);
            //水管连接件特殊处理方式（偏心相关问题）
            XYZ endpoint = new XYZ(pipe1.EndConnector.Origin.X, pipe1.EndConnector.Origin.Y,
                pipe1.StartConnector.Origin.Z);
            // The end point borrows the start's Z, so only the horizontal projection counts: a
            // pipe from (0,0,0) to (10,0,5) gives direction (-1,0,0).
            XYZ startpoint = pipe1.StartConnector.Origin;
            var xyzPipeline = (startpoint.Subtract(endpoint)).Normalize();

            XYZ xyzBasisNormalize = connector.CoordinateSystem.BasisZ;

            // AngleTo yields an unsigned angle between the two vectors, so both orientations of a
            // parallel pipe fall into case 0.
            double resultxyzAngle = xyzPipeline.AngleTo(xyzBasisNormalize);
            if (resultxyzAngle <= 0.0001 || Math.Abs(resultxyzAngle - Math.PI) <= 0.0001)
            {
                angle = 0;
            }
            else if (Math.Abs(resultxyzAngle - Math.PI / 2) <= 0.0001 || Math.Abs(resultxyzAngle - Math.PI * 3 / 2) <=
                     0.0001)
            {
                angle = 1;
            }
            else
            {
                angle = 2;
            }

            return angle;
        }

        /// <summary>
        /// 将水管端部连接件与设备上位置重合的连接件相连
        /// </summary>
        /// <param name="hyElement"></param>
        /// <param name="pipe"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConnectPipeToInstance(FamilyInstance hyElement, Pipe pipe)
        {
            ConnectHelper connectHelper = new ConnectHelper();
            IList<Connector> pipeBothEnds = connectHelper.GetPipeConnectorEnd(pipe);
            IList<Connector> hyElementconnector =
                connectHelper.GetHYElementConnector(hyElement, Domain.DomainPiping);
            bool docInn = false;
            // Only the first pipe end that coincides with an equipment connector is joined; the
            // flag then ends both loops, so at most one connection is made.
            foreach (var pipeEnd in pipeBothEnds)
            {
                foreach (var elementConnector in hyElementconnector)
                {
                    if (pipeEnd.Origin.IsAlmostEqualTo(elementConnector.Origin))
                    {
                        pipeEnd.ConnectTo(elementConnector);
                        docInn = true;
                        break;
                    }
                }

                if (docInn)
                {
                    break;
                }
            }

        }


        /// <summary>
        /// connect两个同向的设备连接件
        /// </summary>
        /// <param name="Element"></param>
        /// <param name="createPipe"></param>
        /// <param name="needAuto"></param>
        /// <param name="distance"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConnectInstanceToPipe(FamilyInstance Element, Pipe createPipe, 
            bool needAuto, double distance, Document FrameElement)
        {
            ConnectHelper handler = new ConnectHelper();
            IList<Connector> pipeConn =
                handler.GetPipeConnectorEnd(createPipe);
            IList<Connector> HYElementConn =
                handler.GetHYElementConnector(Element, Domain.DomainPiping);
            bool end = false;
            foreach (var pipeEnd in pipeConn)
            {
                foreach (var elementConnector in HYElementConn)
                {
                    // In auto mode a fitting bridges a gap instead of requiring coincident points;
                    // the gap must equal distance / 1000 passed through LengthToStd within 0.001,
                    // e.g. distance 200 checks against LengthToStd(0.2).
                    if (needAuto)
                    {
                        if (Math.Abs(pipeEnd.Origin.DistanceTo(elementConnector.Origin) -
                                     UnitConvert.LengthToStd(distance / 1000)) < 0.001)
                        {

                            FamilyInstance fmclient = null;
                            // The symbol may come back null if it is not found and loading fails.
                            FamilySymbol fm = GetOrLoadFamilySymbol("双通接头管件_机械_64", "Tet_Radia_RoundPipe", FrameElement);
                            RevitToolsHelp.ActivateFamilySymbol(fm);
                            FrameElement.Regenerate();
                            List<XYZ> listxyz = new List<XYZ>();
                            // Midpoint of the gap: pipe end (0,0,0) and equipment connector
                            // (2,0,0) give (1,0,0).
                            listxyz.Add((elementConnector.Origin - pipeEnd.Origin) / 2 +
                                        pipeEnd.Origin);
                            ElementSet setf = handler.LayFamilyInstance(listxyz, fm,
                                Autodesk.Revit.DB.Structure.StructuralType.NonStructural, FrameElement);
                            foreach (var Tee in setf)
                            {
                                fmclient = Tee as FamilyInstance;
                                // Writes the gap length into the parameter named 系统类型 on each
                                // placed instance; fmclient ends up as the last instance in the
                                // set.
                                fmclient.GetParameter("系统类型").Set(UnitConvert.LengthToStd(distance / 1000));
                            }

                            //旋转
                            XYZ dirxyz = (pipeEnd.Origin - HYElementConn.GetNearestConnector(pipeEnd.Origin).Origin).Normalize();
                            // The fitting is turned about a vertical axis through the midpoint to
                            // face along the line between the pipe end and the equipment connector
                            // nearest to it.
                            RotateFittingToDirection(dirxyz, FrameElement, fmclient,
                                handler,
                                listxyz.FirstOrDefault());
                            FrameElement.Regenerate();
                            RotateFamilyHelp newfamily = new RotateFamilyHelp();
                            //移动
                            foreach (var t in setf)
                            {
                                // Only the first placed instance is moved, using the vector from
                                // its location point to the midpoint; the break stops after it.
                                XYZ targXyz = ((t as FamilyInstance).Location as LocationPoint).Point;
                                XYZ mrx = targXyz.Subtract(listxyz.First());
                                newfamily.MoveElem(mrx, t as FamilyInstance);
                                break;
                            }

                            // Each fitting side is joined to whichever of its connectors lies
                            // nearest the equipment connector and the pipe end respectively.
                            handler.GetHYElementConnector(fmclient, Domain.DomainPiping).GetNearestConnector(elementConnector.Origin).ConnectTo(elementConnector);
                            handler.GetHYElementConnector(fmclient, Domain.DomainPiping).GetNearestConnector(pipeEnd.Origin).ConnectTo(pipeEnd);

                            end = true;
                            // This break leaves only the inner loop; the outer loop still checks
                            // the remaining pipe ends.
                            break;
                        }
                    }
                    else
                    {
                        if (pipeEnd.Origin.IsAlmostEqualTo(elementConnector.Origin))
                        {
                            pipeEnd.ConnectTo(elementConnector);
                            end = true;
                            break;
                        }
                    }

                }
            }
        }
        /// <summary>
        /// AngleTo gives no sign, so the first rotation may turn the wrong way; a second turn fixes
        /// that. Example: angle π/2 first rotates by -π/2; if the connector then disagrees, it
        /// rotates by -(2π-π) = -π more, for a net -3π/2, the same as +π/2.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RotateFittingToDirection(XYZ basisZ, Document document1, FamilyInstance item,
            ConnectHelper handler, XYZ MidPoint)
        {
            //将对象转到X正方向
            Line axis = Line.CreateUnbound(MidPoint, new XYZ(0, 0, 1));
            //绕轴旋转到X轴所在面
            double angle;
            // Lies in [0, π] and, since rotation is about Z, is meaningful for horizontal
            // directions.
            angle = basisZ.AngleTo(new XYZ(1, 0, 0));
            ElementTransformUtils.RotateElement(
                document1,
                item.Id,
                axis,
                -angle);

            IList<Connector> hyElementconnector =
                handler.GetHYElementConnector(item, Domain.DomainPiping);
            // Either orientation of the first connector's BasisZ counts as aligned, so a fitting
            // facing the opposite way is not rotated again.
            if (!basisZ.IsAlmostEqualTo(hyElementconnector[0].CoordinateSystem.BasisZ, 0.0001) &&
                !basisZ.IsAlmostEqualTo(-hyElementconnector[0].CoordinateSystem.BasisZ, 0.0001))
            {
                angle = 2 * Math.PI - 2 * angle;
                ElementTransformUtils.RotateElement(
                    document1,
                    item.Id,
                    axis,
                    -angle);
            }
        }

        /// <summary>
        ///获取族类型，不存在则加载
        /// </summary>
        /// <param name="name"></param>
        /// <param name="type"></param>
        /// <param name="doc"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private FamilySymbol GetOrLoadFamilySymbol(string name, string type, Document doc)
        {
            // Searches pipe-accessory symbols; if several families contain the name, the last one
            // enumerated wins.
            FamilySymbol fs = null;
            FilteredElementCollector fec =
                RevitToolsHelp.GetElementsOfType(doc, typeof(FamilySymbol), BuiltInCategory.OST_PipeAccessory);
            foreach (var d in fec)
            {
                if ((d as FamilySymbol).Family.Name.Contains(name))
                    fs = d as FamilySymbol;
            }

            if (fs is null)
            {
                bool loadFamilyPipe = false;
                SubTransaction sub4 = null;
                try
                {
                    // The file is expected under Product.FamilyLocation in the 市政机电构建 and 二维
                    // folders, named after the family.
                    string familyPath = Path.Combine(Product.FamilyLocation, "市政机电构建", "二维", name + ".rfa");
                    // A SubTransaction can only start inside an already open Transaction, so
                    // callers must have one running.
                    sub4 = new SubTransaction(doc);
                    sub4.Start();
                    loadFamilyPipe = doc.LoadFamilySymbol(familyPath, type, out fs);
                    sub4.Commit();
                }
                catch (Exception ex)
                {
                    // Load errors are swallowed; fs stays null and the finally block rolls back
                    // any sub-transaction that did not commit.
                    ex.ToString();
                }
                finally
                {
                    if (sub4 != null)
                    {
                        if (sub4.GetStatus() != TransactionStatus.Committed)
                        {
                            sub4.RollBack();
                        }
                    }
                }
            }

            // May be null when the family is neither in the document nor loadable.
            return fs;
        }


    }
}
