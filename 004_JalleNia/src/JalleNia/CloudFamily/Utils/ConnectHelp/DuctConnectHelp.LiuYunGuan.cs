/*
 * Finds or loads duct accessory and fitting family types in a Revit document, checks whether two
 * connectors match in direction, shape and size, and joins ducts, flex ducts and family instances
 * whose connectors sit at the same point. A lookup first scans the loaded types by family name.
 * Only when none match does it load an .rfa from the product family folder inside a
 * SubTransaction, which is rolled back if it did not commit. Connecting works by pairing
 * connectors whose origins coincide and calling ConnectTo. Sizing copies width, height or radius
 * from one connector onto another element's connectors. Sub-transactions and model edits need an
 * open outer transaction on the document.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using JalleNia.CloudFamily.RevitAPI2016;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace JalleNia.CloudFamily.Utils.ConnectHelp
{
    public partial class DuctConnectHelp
    {
        /// <summary>
        /// Returns a duct accessory type. A type already loaded is matched on family name alone, so
        /// symbolName only matters when loading. If nothing matches and the load fails or throws,
        /// the result is null.
        /// </summary>
        private FamilySymbol DuctLiuYunGuan(string famName, string symbolName, Document doc)
        {
            FamilySymbol fa = null;
            FamilySymbol liuyunguanTypeSymbol = null;
            FilteredElementCollector collector = RevitToolsHelp.GetElementsOfType(doc,
                 typeof(FamilySymbol), BuiltInCategory.OST_DuctAccessory);
            foreach (var item in collector)
            {
                // There is no break, so the last match wins. If families "A" and "A2" both contain
                // "A", whichever comes later in collector order is returned.
                if ((item as FamilySymbol).Family.Name.Contains(famName)) liuyunguanTypeSymbol = item as FamilySymbol;
            }
            if (liuyunguanTypeSymbol == null)
            {
                bool gg = false;
                SubTransaction trans = null;
                try
                {
                    string name1 = Path.Combine(Product.FamilyLocation,
                        "风管", "阻力元件", famName + ".rfa");
                    trans = new SubTransaction(doc);
                    trans.Start();
                    // Loads only the named type from the 风管/阻力元件 folder. If the load fails, fa
                    // comes back null and so does the result.
                    gg = doc.LoadFamilySymbol(
                        name1, symbolName, out fa);
                    liuyunguanTypeSymbol = fa;
                    trans.Commit();
                }
                catch (Exception ex)
                {

                    // The exception is swallowed, and the caller sees a null result. The finally
                    // block undoes the sub-transaction.
                    ex.ToString();
                }
                finally
                {
                    if (trans != null)
                    {
                        // Any state other than Committed is rolled back, so a failed load leaves
                        // no partial change in the document.
                        if (trans.GetStatus() != TransactionStatus.Committed)
                        {
                            trans.RollBack();
                        }
                    }
                }
            }
            return liuyunguanTypeSymbol;
        }

        /// <summary>
        /// Adds up whichever of height, width and diameter exist, in internal units. A rectangular
        /// part of 0.5 by 1.0 gives 1.5. A round part with only 直径 = 0.8 gives 0.8. A missing
        /// parameter adds zero.
        /// </summary>
        private double GetLiuyunguanDiameter(FamilyInstance liuyunguan)
        {
            double dia = 0;
            Parameter height = liuyunguan.GetParameter("高度");
            if (height != null) dia += height.AsDouble();
            Parameter width = liuyunguan.GetParameter("宽度");
            if (width != null) dia += width.AsDouble();
            Parameter Diameter = liuyunguan.GetParameter("直径");
            if (Diameter != null) dia += Diameter.AsDouble();
            return dia;
        }

        #region CheckDuctConnectorSharp
        /// <summary>
        /// Requires con1 to belong to a FamilyInstance with a point location. Connectors at right
        /// angles (within 0.001 rad) pass only when they are closer to each other than con2 is to
        /// that point. Facing connectors (angle π) always pass, and all other angles fail.
        /// </summary>
        private bool CheckDuctConnectorSuitableForAccessory(Connector con1, Connector con2)
        {
            bool connSuitAcce = false;
            XYZ vec1 = con1.CoordinateSystem.BasisZ;
            XYZ vec2 = con2.CoordinateSystem.BasisZ;
            double angle = vec1.AngleTo(vec2);
            //如果两ductconnector是垂直的
            if (Math.Abs(angle - Math.PI / 2) < 0.001)
            {
                // For example, con1 at (0,0,0), con2 at (1,0,0) and centre at (0,1,0) give 1 <
                // 1.414, so the pair is suitable.
                XYZ centPoint = ((con1.Owner as FamilyInstance).Location as LocationPoint).Point;
                //如果两连接件之间的距离小于到另一个连接件到中心点的距离时，视为满足条件
                if (con1.Origin.DistanceTo(con2.Origin) < con2.Origin.DistanceTo(centPoint))
                    connSuitAcce = true;
            }
            else if (Math.Abs(angle - Math.PI) < 0.001)
            {
                connSuitAcce = true;
            }
            return connSuitAcce;
        }

        /// <summary>
        /// Compares only the connector shapes, not their sizes.
        /// </summary>
        private bool CheckDuctConnectorSharpCorrect(Connector con1, Connector con2)
        {
            bool connSharpCorrect = true;
            //形状错误
            if (con1.Shape != con2.Shape)
            {
                connSharpCorrect = false;
            }
            return connSharpCorrect;
        }

        /// <summary>
        /// Sizes are compared with exact double equality, so 0.5 and 0.5000001 count as different.
        /// A shape other than Rect, Oval or Round passes once the shapes agree.
        /// </summary>
        private bool CheckDuctConnectorDimCorrect(Connector con1, Connector con2)
        {
            bool connDimCorrect = true;
            //形状错误
            if (con1.Shape != con2.Shape)
            {
                connDimCorrect = false;
            }
            //若连接件形状一致，则比对尺寸
            else
            {
                if ((con1.Shape == ConnectorSharp.Rect || con1.Shape == ConnectorSharp.Oval))
                {
                    if (con1.Width != con2.Width || con1.Height != con2.Height)
                        connDimCorrect = false;
                }
                else if (con1.Shape == ConnectorSharp.Round)
                {
                    if (con1.Radius != con2.Radius)
                        connDimCorrect = false;
                }
            }
            return connDimCorrect;
        }
        #endregion
        /// <summary>
        /// Like DuctLiuYunGuan, but searches duct fittings and loads the whole family from 风管/管件.
        /// It uses the first type returned by GetSymbols, and symbolName doubles as the family
        /// name.
        /// </summary>
        private FamilySymbol DuctLiuYunGuanSymbol(string symbolName, Document doc)
        {
            FamilySymbol liuyunguanTypeSymbol = null;
            FilteredElementCollector collector = RevitToolsHelp.GetElementsOfType(doc,
                 typeof(FamilySymbol), BuiltInCategory.OST_DuctFitting);
            foreach (var item in collector)
            {
                if ((item as FamilySymbol).Family.Name.Contains(symbolName)) liuyunguanTypeSymbol = item as FamilySymbol;
            }
            if (liuyunguanTypeSymbol == null)
            {
                Family family = null;
                bool gg = false;
                SubTransaction trans = null;
                try
                {
                    string name = Path.Combine(Product.FamilyLocation,
                        "风管", "管件", symbolName + ".rfa");
                    trans = new SubTransaction(doc);
                    trans.Start();
                    gg = doc.LoadFamily(
                       name, out family);
                    trans.Commit();
                    // The early return still runs the finally block, which leaves the committed
                    // sub-transaction alone.
                    if (!family.IsValidObject)
                    {
                        return null;
                    }
                }
                catch (Exception ex)
                {


                    ex.ToString();
                }
                finally
                {
                    if (trans != null)
                    {
                        // RollBack is skipped when the status is already RolledBack.
                        if (trans.GetStatus() != TransactionStatus.Committed && trans.GetStatus() != TransactionStatus.RolledBack)
                        {
                            trans.RollBack();
                        }
                    }
                }
                // family stays null when the load failed or threw, and the method then returns
                // null.
                if (family != null)
                {
                    List<FamilySymbol> symbol = family.GetSymbols();
                    foreach (var item in symbol)
                    {
                        liuyunguanTypeSymbol = item;
                        break;
                    }
                }
            }

            return liuyunguanTypeSymbol;
        }

        /// <summary>
        /// Looks for the first connector pair at the same point, meaning the ducts meet end to end,
        /// and places a transition fitting there. It returns null when no origins coincide.
        /// </summary>
        private FamilyInstance CreateConnector(Duct MEPCurve1, Duct MEPCurve2)
        {
            Document doc = MEPCurve1.Document;
            FamilyInstance newFitting = null;
            foreach (Connector connector1 in MEPCurve1.ConnectorManager.Connectors)
            {
                foreach (Connector connector2 in MEPCurve2.ConnectorManager.Connectors)
                {
                    if (connector1.Origin.IsAlmostEqualTo(connector2.Origin))
                    {
                        newFitting =
                           doc.Create.NewTransitionFitting(connector1, connector2);
                        return newFitting;
                    }
                }
            }
            return null;
        }

        private void LiuYunGuanConDuct(FamilyInstance liuyunguan, Connector ductcon)
        {

            // Only connectors not yet in use are considered. If none are free, nothing is
            // connected.
            ConnectorSet liuyuguancons = liuyunguan.MEPModel.ConnectorManager.UnusedConnectors;

            foreach (Connector con in liuyuguancons)
            {
                // Just the first free connector is joined, because of the break that follows.
                con.ConnectTo(ductcon);
                break;
            }
        }

        /// <summary>
        /// Copies ductcon's size onto every connector of the duct. The shape test runs per
        /// connector, so if a later connector fails it, false is returned after earlier connectors
        /// were already resized.
        /// </summary>
        private bool SetDuctConDim(ref Duct HYduct, Connector ductcon)
        {
            foreach (Connector ductconRE in HYduct.ConnectorManager.Connectors)
            {
                //将风管想要连接的末端连接打成与阀门的X，Y尺寸一致
                if (ductconRE.Shape != ductcon.Shape) return false;

                if (ductcon.Shape == ConnectorSharp.Round)
                {
                    ductconRE.Radius = ductcon.Radius;
                }
                else if (ductcon.Shape == ConnectorSharp.Rect || ductcon.Shape == ConnectorSharp.Oval)
                {
                    ductconRE.Width = ductcon.Width;
                    ductconRE.Height = ductcon.Height;
                }
            }
            return true;
        }

        /// <summary>
        /// Joins the first duct end and element HVAC connector that share an origin, then stops.
        /// The IsConnected state is not checked here.
        /// </summary>
        private void HYDuctConHYelement(FamilyInstance HYelement, Duct HYduct)
        {
            var connectHe = new ConnectHelper();
            IList<Connector> ductCon1 = connectHe.GetDuctConnectorEnd(HYduct);
            IList<Connector> HYeleCon2 = connectHe.GetHYElementConnector(HYelement, Domain.DomainHvac);
            bool isConnect = false;
            foreach (var con1 in ductCon1)
            {
                foreach (var con2 in HYeleCon2)
                {
                    if (con1.Origin.IsAlmostEqualTo(con2.Origin))
                    {
                        con1.ConnectTo(con2);
                        isConnect = true;
                        break;
                    }
                }
                if (isConnect)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Joins each flex duct end to a free element connector at the same point. It returns the
        /// last end left unjoined, or null when every end got connected. With two ends where only
        /// the start connects, the end connector is returned.
        /// </summary>
        private Connector HYFlexDuctConHYelement(FamilyInstance HYelement, FlexDuct HYduct)
        {
            Connector ductConNot = null;
            var connectHe = new ConnectHelper();
            IList<Connector> ductCon1 = connectHe.GetFlexDuctConnectorEnd(HYduct);
            IList<Connector> HYeleCon2 = connectHe.GetHYElementConnector(HYelement, Domain.DomainHvac);
            foreach (var con1 in ductCon1)
            {
                bool isConnect = false;
                foreach (var con2 in HYeleCon2)
                {
                    if (con1.Origin.IsAlmostEqualTo(con2.Origin))
                    {
                        // Both connectors must be free, so an end already in use is reported as
                        // unjoined.
                        if (con1.IsConnected == false && con2.IsConnected == false)
                        {
                            con1.ConnectTo(con2);
                            isConnect = true;
                            break;
                        }
                    }
                }
                if (isConnect)
                {
                    continue;
                }
                else
                    ductConNot = con1;
            }
            return ductConNot;
        }

        /// <summary>
        /// Only one connection is made: the first free pair of flex end and duct connector at the
        /// same origin.
        /// </summary>
        private void DuctConFlexDuct(Duct HYduct, FlexDuct HYFlexduct)
        {
            var connectHe = new ConnectHelper();
            IList<Connector> ductCon1 = connectHe.GetFlexDuctConnectorEnd(HYFlexduct);
            bool isConnect = false;
            foreach (var con1 in ductCon1)
            {
                //遍历找到对应的连接件
                foreach (Connector ductcon in HYduct.ConnectorManager.Connectors)
                {
                    if (con1.Origin.IsAlmostEqualTo(ductcon.Origin))
                    {
                        if (con1.IsConnected == false && ductcon.IsConnected == false)
                        {
                            con1.ConnectTo(ductcon);
                            isConnect = true;
                            break;
                        }
                    }
                }
                if (isConnect)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Sizes every flex duct connector from ductcon, but only when the first flex connector has
        /// ductcon's shape. A null or empty connector list does nothing.
        /// </summary>
        private void HytoFlexDuctSetSizeX(Connector ductcon, FlexDuct HYFlexduct, bool reverse = false)
        {
            List<Connector> conall = RevitToolsHelp.GetConnectorAll(HYFlexduct);
            if (conall != null && conall.Count > 0)
            {
                if (conall[0].Shape == ductcon.Shape)
                {
                    foreach (Connector con1 in conall)
                    {
                        if (ductcon.Shape == ConnectorSharp.Rect || ductcon.Shape == ConnectorSharp.Oval)
                        {
                            // reverse swaps the sides. A ductcon 0.6 wide and 0.3 high gives flex
                            // connectors 0.3 wide and 0.6 high.
                            if (reverse)
                            {
                                con1.Width = ductcon.Height;
                                con1.Height = ductcon.Width;
                            }
                            else
                            {
                                con1.Width = ductcon.Width;
                                con1.Height = ductcon.Height;
                            }
                        }
                        else if (ductcon.Shape == ConnectorSharp.Round)
                        {
                            con1.Radius = ductcon.Radius;
                        }
                    }
                }
            }
        }

        //检查风管与末端配件的连接器形状是否一致
        public bool DuctATerminalSharpCheck(Duct duct, Connector conn)
        {
            // Only the duct's start connector, as given by PipeExtend, is compared with conn.
            bool result = true;

            var Device = new PipeExtend<Duct>(duct);
            if (Device.StartConnector.Connector.Shape != conn.Shape)
                result = false;
            return result;
        }
        public bool DuctATerminalSharpCheck(Duct duct, Connector conn, Connector conn2)
        {
            // Passes only when conn and conn2 both share the shape of the duct's start connector.
            bool result = true;

            var Device = new PipeExtend<Duct>(duct);
            if (Device.StartConnector.Connector.Shape != conn.Shape || Device.StartConnector.Connector.Shape != conn2.Shape)
                result = false;
            return result;
        }

        public enum DuctTeeConnStyle
        {
            //丁字接口
            TShapeTee,
            //肘接头
            RoundAngleTee,
            //直角接头
            RightAngleTee,
            //插入
            IntubationTee,
            //三通
            YShapeTee,
            //一般连接
            CommonTee
        }
    }
}
