/*
 * Connects the HVAC connectors of one family instance to a batch of ducts inside a Revit
 * SubTransaction, and commits only if every step succeeds. Each public entry point gets the
 * instance's HVAC connectors from ConnectHelper and hands them to the matching BetachElementDucts
 * overload. That overload pairs each free connector with a duct from the list, using a flexible
 * duct, a short stub duct, a transition fitting or a placed transfer family. Any stub-duct pairs
 * it returns are passed to SeachConnect. Matched ducts are removed from the caller's list as the
 * loops run, so one duct is never used by two connectors.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;
using JalleNia.CloudFamily.RevitAPI2016;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace JalleNia.CloudFamily.Utils.ConnectHelp
{
    public partial class DuctConnectHelp
    {
        /// <summary>
        /// Connects the instance to the ducts using flexible ducts and stubs; the result is true
        /// when nothing needed SeachConnect, otherwise whatever SeachConnect reports.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool NewBeatchDuctEquipment(FamilyInstance familyInstance, IList<Duct> ducts)
        {
            bool flag = false;
            // Declared outside the try so the finally block can roll it back when any step throws
            // before Commit.
            SubTransaction subTransaction = null;
            try
            {
                if (ducts == null || ducts.Count < 1 || familyInstance == null)
                {
                    // An empty or null duct list, or a null instance, throws before any
                    // transaction starts, so the document is left untouched.
                    throw new ArgumentNullException("NewBeatchLinearPointElement", "参数不能为空");
                }
                Document document = ducts[0].Document;
                ConnectHelper connectHelper = new ConnectHelper();
                // Only connectors in the HVAC domain are considered; an instance without any stops
                // here.
                IList<Connector> hYElementConnector = connectHelper.GetHYElementConnector(familyInstance, Domain.DomainHvac);
                if (hYElementConnector == null || hYElementConnector.Count < 1)
                {
                    throw new Exception("未能找到风管管件找到合适的连接件");
                }
                IList<PipeExtend<Duct>> list = new List<PipeExtend<Duct>>();
                subTransaction = new SubTransaction(document);
                subTransaction.Start();
                list = BetachElementDucts(hYElementConnector, ducts, document);
                // An empty result is still success: it happens when no connector could be matched,
                // or when only flexible-duct links were made, since those branches add nothing to
                // the list.
                if (list != null && list.Count > 0)
                {
                    flag = SeachConnect(list, document);
                }
                else
                {
                    flag = true;
                }
                subTransaction.Commit();
                return flag;
            }
            catch (Exception ex)
            {
                flag = false;
                throw ex;
            }
            finally
            {
                // Reached after Commit too; the status check keeps a committed sub-transaction
                // from being rolled back, while any earlier exception undoes every element created
                // inside it.
                if (subTransaction != null && !(TransactionStatus.Committed == subTransaction.GetStatus()))
                {
                    subTransaction.RollBack();
                }
            }
        }
        /// <summary>
        /// Same flow as the two-argument overload, but hands UseFlexDuct and dFlexLength
        /// (millimetres, converted in AddFlexDuct) to the five-argument BetachElementDucts, which
        /// picks between a placed transfer family and a direct or transition link.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool NewBeatchDuctEquipment(FamilyInstance familyInstance, IList<Duct> ducts, bool UseFlexDuct, double dFlexLength)
        {
            bool flag = false;
            SubTransaction subTransaction = null;
            try
            {
                if (ducts == null || ducts.Count < 1 || familyInstance == null)
                {
                    throw new ArgumentNullException("NewBeatchLinearPointElement", "参数不能为空");
                }
                Document document = ducts[0].Document;
                ConnectHelper connectHelper = new ConnectHelper();
                IList<Connector> hYElementConnector = connectHelper.GetHYElementConnector(familyInstance, Domain.DomainHvac);
                if (hYElementConnector == null || hYElementConnector.Count < 1)
                {
                    throw new Exception("未能找到风管管件找到合适的连接件");
                }
                IList<PipeExtend<Duct>> list = new List<PipeExtend<Duct>>();
                subTransaction = new SubTransaction(document);
                subTransaction.Start();
                list = BetachElementDucts(hYElementConnector, ducts, document, UseFlexDuct, dFlexLength);
                if (list != null && list.Count > 0)
                {
                    flag = SeachConnect(list, document);
                }
                else
                {
                    flag = true;
                }
                subTransaction.Commit();
                return flag;
            }
            catch (Exception ex)
            {
                flag = false;
                throw ex;
            }
            finally
            {
                if (subTransaction != null && !(TransactionStatus.Committed == subTransaction.GetStatus()))
                {
                    subTransaction.RollBack();
                }
            }
        }


        /// <summary>
        /// 风管管件按连接件和风管的连接
        /// </summary>
        /// <param name="connectors"></param>
        /// <param name="ducts"></param>
        /// <param name="document"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IList<PipeExtend<Duct>> BetachElementDucts(IList<Connector> connectors, IList<Duct> ducts, Document document)
        {
            // Collects the stub-duct pairs (existing duct followed by the new stub) that the
            // caller later hands to SeachConnect.
            IList<PipeExtend<Duct>> pipeExtends = new List<PipeExtend<Duct>>();
            // An alias, not a copy: ducts removed below also vanish from the caller's list.
            IList<Duct> list = ducts;
            FamilyInstance familyInstance = null;
            //定义未连接成功的情况，进行第二轮连接组合
            List<Connector> otherConnectors = new List<Connector>();
            // First pass: each connector is matched only with ducts of the same duct system type.
            foreach (Connector connector2 in connectors)
            {
                XYZ origin = connector2.Origin;
                Element owner2 = connector2.Owner;
                familyInstance = owner2 as FamilyInstance;
                bool isExist = false;//定义查找是否成功，成功进行修改和连接
                foreach (Duct item in list)
                {
                    PipeExtend<Duct> pipeExtend = new PipeExtend<Duct>(item);
                    // Ducts of another system type are skipped, and a connector that is already
                    // connected skips every duct.
                    if ((connector2.DuctSystemType != pipeExtend.GetConnectorPipingSystemType().ductSystemType || connector2.IsConnected))
                    {
                        continue;
                    }
                    //判断连接件和风管类型是否一致，进行分类处理
                    if (connector2.Shape != pipeExtend.StartConnector.Connector.Shape)
                    {
                        #region 不同类型连接
                        // Takes the duct end nearest the connector; if that end is taken, it falls
                        // back to the other end via GetDistanceConnector.
                        Connector closeConnector = pipeExtend.GetCloseConnector(connector2.Origin, isDistance: false);
                        if (closeConnector.IsConnected)
                        {
                            closeConnector = pipeExtend.GetDistanceConnector(connector2.Origin);
                        }
                        if (closeConnector != null && !closeConnector.IsConnected)
                        {
                            //生成FlexDuct进行连接
                            List<Element> elementTypes = FamilyHelper.GetElementByCategory(document, typeof(ElementType), BuiltInCategory.OST_FlexDuctCurves);
                            // The flexible duct type is the first type whose name contains the
                            // connector's shape name, so the shape decides which flex type is
                            // used.
                            FlexDuctType flexDuctType = RevitToolsHelp.GetContainNameElement(elementTypes, RevitToolsHelp.GetConnectorSharpName(connector2)) as FlexDuctType;
                            FlexDuct flexDuct = document.Create.NewFlexDuct(connector2, closeConnector, flexDuctType);
                            SetConnectorInfo(connector2, flexDuct, false);
                            // Break follows at once, so the list that was just changed is never
                            // enumerated further.
                            list.Remove(item);
                            isExist = true;
                            break;
                        }
                        #endregion
                    }
                    else
                    {


                        #region 同类型连接

                        // Same shape: a new stub duct of the existing duct's type runs from the
                        // transfer point to the point GetPoint gives at 5.0 from the connector,
                        // and the flexible duct joins the connector to the stub's near end.
                        XYZ xYZ = GetTransferConnectorPoint(connector2);
                        XYZ xYZ2 = GetPoint(connector2, 5.0);
                        Duct newDuct = RevitToolsHelp.NewDuct(pipeExtend.Piping, xYZ, xYZ2);
                        PipeExtend<Duct> pipeExtend2 = new PipeExtend<Duct>(newDuct);
                        Connector closeConnector2 = pipeExtend2.GetCloseConnector(xYZ, isDistance: false);
                        //生成FlexDuct进行连接
                        List<Element> elementTypes = FamilyHelper.GetElementByCategory(document, typeof(ElementType), BuiltInCategory.OST_FlexDuctCurves);
                        FlexDuctType flexDuctType = RevitToolsHelp.GetContainNameElement(elementTypes, RevitToolsHelp.GetConnectorSharpName(connector2)) as FlexDuctType;
                        FlexDuct flexDuct = document.Create.NewFlexDuct(connector2, closeConnector2, flexDuctType);
                        SetConnectorInfo(connector2, flexDuct, false);
                        // Only this branch also adjusts the instance parameters from the flexible
                        // duct.
                        ChangeFamilyInstanceParameter(familyInstance, flexDuct);
                        // Only same-shape matches feed SeachConnect; different-shape flex links
                        // are finished here.
                        pipeExtends.Add(pipeExtend);
                        pipeExtends.Add(pipeExtend2);
                        list.Remove(item);
                        isExist = true;
                        break;
                        #endregion
                    }

                }
                // Connectors that found no duct and are still free get a second try.
                if (!isExist && !connector2.IsConnected)
                {
                    otherConnectors.Add(connector2);
                }
            }

            // Second pass over unmatched connectors that are still free. It has no system-type
            // check.
            foreach (Connector connector in otherConnectors)
            {
                // Second pass: like the first, but with no system-type check, so any remaining
                // duct can be used.
                XYZ origin = connector.Origin;
                Element owner = connector.Owner;
                familyInstance = owner as FamilyInstance;
                //定义未连接成功的情况，进行第二轮连接组合
                foreach (Duct item in list)
                {
                    PipeExtend<Duct> pipeExtend = new PipeExtend<Duct>(item);
                    //判断连接件和风管类型是否一致，进行分类处理
                    if (connector.Shape != pipeExtend.StartConnector.Connector.Shape)
                    {
                        #region 不同类型连接
                        Connector closeConnector = pipeExtend.GetCloseConnector(connector.Origin, isDistance: false);
                        if (closeConnector.IsConnected)
                        {
                            closeConnector = pipeExtend.GetDistanceConnector(connector.Origin);
                        }
                        if (closeConnector != null && !closeConnector.IsConnected)
                        {
                            //生成FlexDuct进行连接
                            List<Element> elementTypes = FamilyHelper.GetElementByCategory(document, typeof(ElementType), BuiltInCategory.OST_FlexDuctCurves);
                            FlexDuctType flexDuctType = RevitToolsHelp.GetContainNameElement(elementTypes, RevitToolsHelp.GetConnectorSharpName(connector)) as FlexDuctType;
                            FlexDuct flexDuct = document.Create.NewFlexDuct(connector, closeConnector, flexDuctType);
                            SetConnectorInfo(connector, flexDuct, false);
                            list.Remove(item);
                            break;
                        }
                        #endregion
                    }
                    else if (!connector.IsConnected)
                    {
                        #region 同类型连接

                        XYZ xYZ = GetTransferConnectorPoint(connector);
                        // The stub end comes from the connector origin and transfer point at
                        // distance 0.4, not from GetPoint as in the first pass.
                        XYZ xYZ2 = RevitToolsHelp.GetXYZByDistance(origin, xYZ, 0.4);
                        Duct newDuct = RevitToolsHelp.NewDuct(pipeExtend.Piping, xYZ, xYZ2);
                        PipeExtend<Duct> pipeExtend2 = new PipeExtend<Duct>(newDuct);
                        Connector closeConnector2 = pipeExtend2.GetCloseConnector(xYZ, isDistance: false);
                        //生成FlexDuct进行连接
                        List<Element> elementTypes = FamilyHelper.GetElementByCategory(document, typeof(ElementType), BuiltInCategory.OST_FlexDuctCurves);
                        FlexDuctType flexDuctType = RevitToolsHelp.GetContainNameElement(elementTypes, RevitToolsHelp.GetConnectorSharpName(connector)) as FlexDuctType;
                        FlexDuct flexDuct = document.Create.NewFlexDuct(connector, closeConnector2, flexDuctType);
                        SetConnectorInfo(connector, flexDuct, false);
                        ChangeFamilyInstanceParameter(familyInstance, flexDuct);
                        pipeExtends.Add(pipeExtend);
                        pipeExtends.Add(pipeExtend2);
                        list.Remove(item);
                        break;
                        #endregion
                    }

                }


            }

            return pipeExtends;
        }
        /// <summary>
        /// 风管管件按连接件和风管的连接并进行FlexDuct
        /// </summary>
        /// <param name="connectors"></param>
        /// <param name="ducts"></param>
        /// <param name="document"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IList<PipeExtend<Duct>> BetachElementDucts(IList<Connector> connectors, IList<Duct> ducts, Document document, bool UseFlexDuct, double dFlexLength)
        {
            // Only the direct stub-duct branch adds to this list; flexible-duct and transition
            // links return nothing for SeachConnect.
            IList<PipeExtend<Duct>> pipeExtends = new List<PipeExtend<Duct>>();

            // Aliases the caller's list, so matched ducts are removed from it.
            IList<Duct> list = ducts;
            FamilyInstance familyInstance = null;
            foreach (Connector connector in connectors)
            {
                // Already connected connectors are skipped whole.
                if (connector.IsConnected)
                {
                    continue;
                }
                XYZ origin = connector.Origin;
                Element owner = connector.Owner;
                familyInstance = owner as FamilyInstance;
                foreach (Duct item in list)
                {
                    PipeExtend<Duct> pipeExtend = new PipeExtend<Duct>(item);
                    #region 风管宽/直径或者高不一致参照UseTransfer，插入TransferFitting过渡件
                    Connector closeConnector = pipeExtend.GetCloseConnector(connector.Origin, isDistance: false);
                    //当最近的点已经被连接，进行下一步找其它风管最近的连接件
                    if (closeConnector.IsConnected)
                    {
                        closeConnector = pipeExtend.GetDistanceConnector(connector.Origin);
                    }
                    #region 前置条件
                    // Pairs that ConnectorHelp rejects are skipped, and the next duct is tried for
                    // the same connector.
                    if (!ConnectorHelp.IsCanConnectorElement(connector, closeConnector))
                    {
                        continue;
                    }
                    #endregion

                    //判断连接件和风管类型是否一致，进行分类处理
                    if (UseFlexDuct)
                    {
                        //生成FlexDuct进行连接

                        if (closeConnector != null && !closeConnector.IsConnected)
                        {
                            FamilySymbol transferType;
                            bool isStraight;
                            // Heights within 0.001 feet count as level; for example, 10.0005 and
                            // 10.0 take the level branch.
                            if (Math.Abs(connector.Origin.Z - closeConnector.Origin.Z) < 0.001)
                            {
                                // Exact double comparison of the instance's offset and the duct's
                                // offset; both outcomes make the same GetFamilySymbol and
                                // AddFlexDuct call with isYDF false.
                                if (((Element)familyInstance).get_Parameter(BuiltInParameter.INSTANCE_FREE_HOST_OFFSET_PARAM).AsDouble() == pipeExtend.GetOffSet())
                                {
                                    //直连
                                    transferType = GetFamilySymbol(document, ((ElementType)familyInstance.Symbol).FamilyName, connector);
                                    // True only for a duct running along Z, which makes
                                    // AddFlexDuct rotate the transfer part about a Y-direction
                                    // axis.
                                    isStraight = IsStraightConnect(pipeExtend.Piping);
                                    AddFlexDuct(isStraight, connector, document, transferType, null, familyInstance, pipeExtend, false, null, closeConnector.Origin, closeConnector, dFlexLength);
                                    list.Remove(item);
                                    break;
                                }
                                else
                                {

                                    transferType = GetFamilySymbol(document, ((ElementType)familyInstance.Symbol).FamilyName, connector);
                                    isStraight = IsStraightConnect(pipeExtend.Piping);
                                    AddFlexDuct(isStraight, connector, document, transferType, null, familyInstance, pipeExtend, false, null, closeConnector.Origin, closeConnector, dFlexLength);
                                    list.Remove(item);
                                    break;
                                }

                            }
                            else
                            {
                                // Heights differ: the "TransferOffset" symbol is fetched and later
                                // applied to the duct's first fitting inside AddFlexDuct.
                                FamilySymbol familySymbol = GetFamilySymbol($"TransferOffset", document);
                                List<XYZ> points = new List<XYZ>();
                                points.Add(new XYZ(0, 0, 0));
                                ConnectHelper connectHelper = new ConnectHelper();
                                // Places one instance of that symbol at the origin on the active
                                // view's level, then deletes it and regenerates, so no placed
                                // element remains.
                                ElementSet elementSet = connectHelper.LayFamilyInstance(points, familySymbol, document.ActiveView.GenLevel, StructuralType.NonStructural, document);
                                foreach (Element item2 in elementSet)
                                {
                                    document.Delete(item2.Id);
                                }
                                document.Regenerate();
                                transferType = GetFamilySymbol(document, ((ElementType)familyInstance.Symbol).FamilyName, connector);
                                isStraight = IsStraightConnect(pipeExtend.Piping);
                                // isYDF true makes AddFlexDuct swap the duct's first fitting type
                                // to familySymbol before linking.
                                AddFlexDuct(isStraight, connector, document, transferType, null, familyInstance, pipeExtend, true, familySymbol, closeConnector.Origin, closeConnector, dFlexLength);
                                list.Remove(item);
                                break;
                            }

                        }
                    }
                    else
                    {
                        #region 不添加FlexDuct直接连接
                        if (closeConnector != null && !closeConnector.IsConnected)
                        {
                            // When IsOstDuctAndTransferType holds and the offsets match exactly, a
                            // stub duct from the connector origin to GetPoint at 2.0 is drawn and
                            // its near end is connected straight to the connector.
                            if (IsOstDuctAndTransferType(connector, closeConnector) && ((Element)familyInstance).get_Parameter(BuiltInParameter.INSTANCE_FREE_HOST_OFFSET_PARAM).AsDouble() == pipeExtend.GetOffSet())
                            {
                                XYZ xYZ3 = connector.Origin;
                                XYZ xYZ4 = GetPoint(connector, 2.0);
                                Duct newDuct = RevitToolsHelp.NewDuct(pipeExtend.Piping, xYZ3, xYZ4);
                                PipeExtend<Duct> pipeExtend2 = new PipeExtend<Duct>(newDuct);
                                Connector closeConnector2 = pipeExtend2.GetCloseConnector(xYZ3, isDistance: false);
                                closeConnector2.ConnectTo(connector);
                                // The only place this overload fills the result, so SeachConnect
                                // runs only after a stub duct was made.
                                pipeExtends.Add(pipeExtend);
                                pipeExtends.Add(pipeExtend2);
                                list.Remove(item);
                                break;
                            }

                            // The fitting name depends on shape: same rectangular shape gives the
                            // square elbow, same round shape the circle elbow, and different
                            // shapes the transfer name. Any other same-shape case leaves the name
                            // null.
                            List<Element> elementTypes = FamilyHelper.GetElementByCategory(document, typeof(ElementType), BuiltInCategory.OST_DuctFitting);
                            string transferName = null;
                            if (connector.Shape == closeConnector.Shape)
                            {
                                if (connector.Shape == ConnectorSharp.Rect)
                                {
                                    transferName = DefaultSquareTo90ElbowName;
                                }
                                else if (connector.Shape == ConnectorSharp.Round)
                                {
                                    transferName = DefaultCircleTo90ElbowName;
                                }
                            }
                            else
                            {
                                transferName = DefaultTransferName;
                            }
                            FamilySymbol familySymbol = GetFamilySymbol(transferName, document);
                            // When the duct's shape matches the connector, the first transition
                            // type is changed; otherwise the ChangeFirstTYDF path is used.
                            if (pipeExtend.Shape == connector.Shape)
                            {
                                pipeExtend.ChangeFirstTransition(familySymbol);
                            }
                            else
                            {
                                pipeExtend.ChangeFirstTYDF(familySymbol);
                            }

                            // Regenerates so the changed fitting types take effect before
                            // NewTransitionFitting builds the fitting.
                            document.Regenerate();
                            document.Create.NewTransitionFitting(closeConnector, connector);
                            // The two moves along the connector's BasisZ cancel out, leaving the
                            // instance where it was.
                            ElementTransformUtils.MoveElement(document, familyInstance.Id, connector.CoordinateSystem.BasisZ);
                            ElementTransformUtils.MoveElement(document, familyInstance.Id, -connector.CoordinateSystem.BasisZ);
                            document.Regenerate();
                            list.Remove(item);
                            break;
                        }
                        #endregion
                    }



                    #endregion
                }
            }
            return pipeExtends;
        }

        /// <summary>
        /// Returns true only when both endpoints differ by under 0.0001 feet in X and in Y, meaning
        /// the duct runs only along Z; any horizontal or sloped duct gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsStraightConnect(Duct piping)
        {
            LocationCurve locationCurve = ((Element)piping).Location as LocationCurve;
            double num = locationCurve.Curve.GetEndPoint(0).X - locationCurve.Curve.GetEndPoint(1).X;
            double num2 = locationCurve.Curve.GetEndPoint(0).Y - locationCurve.Curve.GetEndPoint(1).Y;
            if (Math.Abs(num) < 0.0001 && Math.Abs(num2) < 0.0001)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Places a transfer family at the equipment connector, sizes and turns it to match the
        /// duct, then links its near end to the duct connector and its far end to the equipment.
        /// The transferInstance argument is overwritten, so callers pass null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddFlexDuct(bool isStraight, Connector connector, Document document, FamilySymbol transferType, FamilyInstance transferInstance, FamilyInstance familyInstance, PipeExtend<Duct> pipeExtend, bool isYDF, FamilySymbol ydfType, XYZ ydfPoint, Connector ydfConnector, double dFlexLength)
        {
            ConnectHelper connectHelper = new ConnectHelper();
            Line line = null;
            // A duct running only along Z is rotated about a Y-direction line; any other duct
            // about a vertical line, both through the connector origin.
            if (isStraight)
            {
                line = Line.CreateUnbound(connector.Origin, new XYZ(0, 1, 0));
            }
            else
            {
                line = Line.CreateUnbound(connector.Origin, new XYZ(0, 0, 1));
            }
            List<XYZ> points = new List<XYZ>();
            points.Add(connector.Origin);
            Level level = document.ActiveView.GenLevel;
            double offsetValue = 0;
            // With no level on the active view, the level closest to the connector origin is used.
            if (level == null)
            {
                level = RevitToolsHelp.GetLevelCloses(connector.Origin, document);
            }
            offsetValue = level.Elevation;
            Autodesk.Revit.Creation.FamilyInstanceCreationData data = new Autodesk.Revit.Creation.FamilyInstanceCreationData(connector.Origin, transferType, level, StructuralType.NonStructural);
            List<Autodesk.Revit.Creation.FamilyInstanceCreationData> datas = new List<Autodesk.Revit.Creation.FamilyInstanceCreationData>();
            datas.Add(data);
            transferInstance = document.GetElement(document.Create.NewFamilyInstances2(datas).ToList().FirstOrDefault()) as FamilyInstance;
            RevitToolsHelp.SetFamilyInstanceLevelParam(transferInstance, BuiltInParameter.FAMILY_LEVEL_PARAM, ((Element)level).Id);
            // The offset is the height above the chosen level, so the instance sits at the
            // connector's height; for example, Z 12.0 on a level at 10.0 gives offset 2.0.
            RevitToolsHelp.SetFamilyInstanceOffsetParam(transferInstance, BuiltInParameter.INSTANCE_FREE_HOST_OFFSET_PARAM, connector.Origin.Z - offsetValue);
            document.Regenerate();

            List<Connector> elementAllConnector = RevitToolsHelp.GetElementAllConnector(transferInstance);
            // Copies the equipment connector's size onto each transfer connector of the same
            // shape; connectors of other shapes keep their own size.
            foreach (Connector item in elementAllConnector)
            {
                StteingSameValue(item, connector);
            }
            Parameter parameter = transferInstance.GetParameter("参照长度");
            // Only an existing, writable "参照长度" parameter is set; dFlexLength is read as
            // millimetres and stored in feet.
            if (parameter != null && !parameter.IsReadOnly)
            {
                parameter = transferInstance.GetParameter("参照长度");
                parameter.Set(NumbericTools.mmToFeet(dFlexLength));
            }
            // Unit direction of the duct from start to end; AngleTo gives its angle to +X in 0..π,
            // without sign.
            XYZ xYZ = (pipeExtend.EndConnector.Origin - pipeExtend.StartConnector.Origin).Normalize();
            XYZ basisX = new XYZ(1, 0, 0);
            double num = xYZ.AngleTo(basisX);
            ElementTransformUtils.RotateElement(document, ((Element)transferInstance).Id, line, 0 - num);
            IList<Connector> hYElementConnector = connectHelper.GetHYElementConnector(transferInstance, Domain.DomainHvac);
            // AngleTo has no sign, so if the first turn leaves the first connector unaligned, a
            // second turn of -(2π - 2·num) is added. The total is then -(2π - num), the same as
            // +num. Example: duct along +Y, num = π/2; the turns -π/2 and -π add to -3π/2, which
            // equals +π/2.
            if (!xYZ.IsAlmostEqualTo(hYElementConnector[0].CoordinateSystem.BasisZ, 0.0001) && !xYZ.IsAlmostEqualTo(-hYElementConnector[0].CoordinateSystem.BasisZ, 0.0001))
            {
                num = 2.0 * Math.PI - 2.0 * num;
                ElementTransformUtils.RotateElement(document, ((Element)transferInstance).Id, line, 0 - num);
            }
            if (isYDF)
            {
                //修改管件类型
                pipeExtend.ChangeFirstTYDF(ydfType);
                // Nearest and farthest are measured from ydfPoint, the duct connector's origin:
                // the near transfer end goes to the duct and the far end to the equipment.
                RevitVersionExtension.GetNearestConnector(hYElementConnector, ydfPoint).ConnectTo(ydfConnector);
                RevitVersionExtension.GetFarestConnector(hYElementConnector, ydfPoint).ConnectTo(connector);
                document.Create.NewTransitionFitting(ydfConnector, RevitVersionExtension.GetNearestConnector(hYElementConnector, ydfPoint));
                //向上移动然后向下移动，微调效果

                ElementTransformUtils.MoveElement(document, ((Element)transferInstance).Id, new XYZ(0, 0, 1));
                ElementTransformUtils.MoveElement(document, ((Element)transferInstance).Id, new XYZ(0, 0, -1));
            }
            else
            {
                // Same linking as the isYDF branch, but without changing the duct's first fitting
                // type.
                RevitVersionExtension.GetNearestConnector(hYElementConnector, ydfPoint).ConnectTo(ydfConnector);
                RevitVersionExtension.GetFarestConnector(hYElementConnector, ydfPoint).ConnectTo(connector);
                document.Create.NewTransitionFitting(ydfConnector, RevitVersionExtension.GetNearestConnector(hYElementConnector, ydfPoint));
                //向上移动然后向下移动，微调效果

                ElementTransformUtils.MoveElement(document, ((Element)transferInstance).Id, new XYZ(0, 0, 1));
                ElementTransformUtils.MoveElement(document, ((Element)transferInstance).Id, new XYZ(0, 0, -1));
            }
            document.Regenerate();
        }
        /// <summary>
        /// Copies size from source to target only when both shape names match: round copies the
        /// radius; any other shared shape copies width and height.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StteingSameValue(Connector target, Connector source)
        {
            string targetSharpname = RevitToolsHelp.GetConnectorSharpName(target);
            string sourceSharpname = RevitToolsHelp.GetConnectorSharpName(source);
            if (targetSharpname != sourceSharpname)
            {
                return;
            }
            else if (targetSharpname == ConnectorSharp.Round.ToString())
            {
                target.Radius = source.Radius;
            }
            else
            {
                target.Width = source.Width;
                target.Height = source.Height;
            }
        }
        /// <summary>
        /// Returns false when the parameter exists, is writable and stores a double; true
        /// otherwise, including when the parameter is missing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsHaveParam(FamilyInstance familyInstance, string paramname)
        {
            Parameter parameter = familyInstance.GetParameter(paramname);
            if (parameter != null && !parameter.IsReadOnly && parameter.StorageType == StorageType.Double)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Picks the transfer offset family by name or connector shape; the name test comes first,
        /// so "管件" takes the first names even for a round connector.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private FamilySymbol GetFamilySymbol(Document document, string famliyname, Connector connector)
        {
            string empty = "";
            string empty2 = "";
            FamilySymbol result = null;
            if (famliyname == "管件" || RevitToolsHelp.GetConnectorSharpName(connector) == ConnectorSharp.Rect.ToString())
            {
                empty = DefaultTransferOffsetName1;
                empty2 = DefaultTransferPackageName;
            }
            else if (famliyname == "风管附件" || RevitToolsHelp.GetConnectorSharpName(connector) == ConnectorSharp.Round.ToString())
            {
                empty = DefaultTransferOffsetName;
                empty2 = DefaultTransferPackageName;
            }
            // When neither condition holds, both names stay as initialised and are passed on
            // unchanged.
            result = GetFamilySymbolByDocument(empty, empty2, document);
            return result;
        }
    }
}
