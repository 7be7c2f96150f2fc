/*
 * Rotates selected MEP fittings in Revit about the axis of a connected pipe or duct, detaching
 * them first and reattaching them afterwards. Excute shows a modeless form, opens one
 * TransactionGroup and then loops. Each pass starts a Transaction, picks one or several fittings,
 * disconnects each fitting from its neighbouring curves or fittings, rotates it by the form's
 * angle and reconnects its free connectors to the neighbour recorded at that spot.
 * Get_Conn_by_Origin_Fam and Get_Conn_by_Origin_Pip find the nearest connector on a neighbouring
 * fitting or on a pipe or duct. A cancelled pick ends the pass, and the form's status then decides
 * whether the loop stops or goes on.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Utils.FilterElement;
using MepCurveHelp = JalleNia.CloudFamily.Utils.MepCurveHelp;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Exceptions;
using System.Windows.Forms;
using WELROREN.Command.FormCmd;

namespace WELROREN.Command.LJLogic
{
    public class LogicRotatingAccessories
    {
        private UIApplication UiApp;
        private Document doc;
        private Selection selection;
        /// <summary>
        /// Captures the document and selection of the UI document active at construction; every
        /// later pick and edit works on that document.
        /// </summary>
        public LogicRotatingAccessories(ExternalCommandData commandData)
        {
            UiApp = commandData.Application;
            doc = UiApp.ActiveUIDocument.Document;
            selection = UiApp.ActiveUIDocument.Selection;
        }

        /// <summary>
        /// Loops until a cancelled pick meets a status that reaches the break. Every pass's
        /// transaction falls inside txgGroup, so the whole session can be committed or rolled back
        /// as one group.
        /// </summary>
        public void Excute(WELROREN.Units.WindowHandle wndRevit)
        {
            // Selection filter passed to every pick, so only elements it accepts can be chosen as
            // fittings.
            var  ffff = new MepCurveFiittingFilterHelp();
            TransactionGroup  txgGroup = new TransactionGroup(doc);

            var form = new FormRotatingAccessories();
            // The form is shown modeless, so its values can change while a pick is pending. The
            // group opens after the form and stays open across passes.
            form.Show(wndRevit);
            txgGroup.Start();
            while (true)
            {
                // A fresh transaction is started before picking in each pass, so the cancel
                // handler must also end it.
                Transaction trans = new Transaction(doc, "转动配件");
                trans.Start();
                form.GetData();
                // Empties the current selection so elements left selected by the previous pass do
                // not carry over.
                selection.SetElementIds(new List<ElementId>());
                try
                {
                    List<Element> elements = new List<Element>();

                    // IsSelectSigle switches between picking exactly one fitting and picking a
                    // set.
                    if (form.IsSelectSigle)
                    {
                        Reference reference = selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, ffff, "选择配件");
                        Element element = doc.GetElement(reference);
                        elements.Add(element);

                    }
                    else
                    {
                        IList<Reference> references = selection.PickObjects(Autodesk.Revit.UI.Selection.ObjectType.Element, ffff, "选择配件");
                        foreach (Reference item in references)
                        {
                            Element element = doc.GetElement(item);
                            elements.Add(element);
                        }

                    }
                    // Read again after picking, so an angle changed in the modeless form during
                    // the pick is the one used for rotation.
                    form.GetData();
                    foreach (Element element in elements)
                    {
                        // dic_connector_element maps each connected connector of the fitting to
                        // the neighbour it was joined to. lstElement collects curves whose line
                        // can act as the rotation axis.
                        Dictionary<Connector, Element> dic_connector_element = new Dictionary<Connector, Element>();
                        List<Element> lstElement = new List<Element>();
                        List<Element> lstDisconnectElement = new List<Element>();
                        // The cast expects a FamilyInstance with an MEP model. Anything else
                        // throws, and the general catch then rolls back the whole pass.
                        ConnectorSetIterator connectors = (element as FamilyInstance).MEPModel.ConnectorManager.Connectors.ForwardIterator();
                        while (connectors.MoveNext())
                        {//遍历配件的管线和配件
                            var conn_ = connectors.Current as Connector;
                            if (conn_ == null)
                                continue;
                            if (!conn_.IsConnected)
                            {
                                continue;
                            }
                            // Gets the connector on the other side of this joint. Its Owner shows
                            // whether the neighbour is a fitting or a curve.
                            Connector connect_2 = RevitToolsHelp.GetConnectConnector(conn_);
                            Element element_2 = connect_2.Owner;
                            // The neighbour is a fitting, so the code searches its connectors for
                            // one joined to a curve. The picked fitting is disconnected only if
                            // such a curve is found, and the first curve found ends the search.
                            // The neighbour is recorded in the map either way.
                            if (element_2 is FamilyInstance)
                            {
                                dic_connector_element.Add(conn_, element_2);
                                lstDisconnectElement.Add(element_2);
                                ConnectorSetIterator connectors_ = (element_2 as FamilyInstance).MEPModel.ConnectorManager.Connectors.ForwardIterator();
                                while (connectors_.MoveNext())
                                {
                                    var conn_2 = connectors_.Current as Connector;
                                    if (conn_2 == null)
                                        continue;
                                    if (!conn_2.IsConnected)
                                    {
                                        continue;
                                    }
                                    Connector connect_3 = RevitToolsHelp.GetConnectConnector(conn_2);
                                    var curveelement = connect_3.Owner;
                                    if (curveelement is MEPCurve)
                                    {
                                        lstElement.Add(curveelement);
                                        conn_.DisconnectFrom(connect_2);
                                        break;
                                    }
                                }
                            }
                            else if (element_2 is MEPCurve)
                            {
                                // The neighbour is a pipe or duct: it is recorded, kept as a
                                // possible axis and detached, so the fitting can turn.
                                dic_connector_element.Add(conn_, element_2);
                                lstElement.Add(element_2);
                                conn_.DisconnectFrom(connect_2);
                            }
                            else
                            {
                                // Neighbours of any other kind stay connected and are not
                                // recorded, so they take no part in reconnection.
                                continue;
                            }
                        }
                        if (lstElement.Count > 0)
                        {
                            // The first collected curve sets the axis. Its location curve is cast
                            // to Line, so the axis is that straight segment, wrapped by
                            // LineExtend.
                            MepCurveHelp.LineExtend lineExtend = new MepCurveHelp.LineExtend(((lstElement.First().Location as LocationCurve).Curve as Line));
                            // Rotation about this line leaves points on the line where they are.
                            // Connectors lying on the curve's axis therefore keep their positions,
                            // which is what the exact match below depends on.
                            element.Location.Rotate(lineExtend.Line, CommonHelp.AngleToHd(form.Angle));

                            // Walks the fitting's connectors again after the rotation. Only
                            // connectors left unconnected are tried for rejoining.
                            connectors = (element as FamilyInstance).MEPModel.ConnectorManager.Connectors.ForwardIterator();
                            while (connectors.MoveNext())
                            {
                                var conn_ = connectors.Current as Connector;
                                if (!conn_.IsConnected)
                                {
                                    foreach (var item in dic_connector_element)
                                    {
                                        // A free connector is paired with a recorded entry only
                                        // when the origins coincide exactly (distance 0, with no
                                        // tolerance).
                                        if (conn_.Origin.DistanceTo(item.Key.Origin) == 0)
                                        {
                                            Connector conn_find = null;
                                            // The kind of the recorded neighbour selects the
                                            // helper: curve ends for pipes and ducts, all
                                            // connectors for fittings.
                                            if (item.Value is MEPCurve)
                                                conn_find = Get_Conn_by_Origin_Pip(new List<Element>() { item.Value }, conn_);
                                            else
                                                conn_find = Get_Conn_by_Origin_Fam(new List<Element>() { item.Value }, conn_);
                                            // A null result leaves the connector unconnected
                                            // without any message.
                                            if (conn_find != null)
                                            {
                                                conn_.ConnectTo(conn_find);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Commits this pass's disconnections, rotations and reconnections into the
                    // group.
                    trans.Commit();
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    // The pass's transaction was started before the pick, so it is committed even
                    // if nothing changed, before the status is checked.
                    trans.Commit();
                    // Status 0 commits the group and closes the form. The status stays 0, so none
                    // of the later checks match and the break below ends the command.
                    if (form.status == 0)
                    {
                        txgGroup.Commit();
                        form.Close();
                    }
                    if (form.status == 1)
                    {
                        form.status = 0;
                        // Status 1 resets the flag, calls performMultipleUndoRedoOperations with
                        // true and 1, and goes back to picking.
                        UIFrameworkServices.QuickAccessToolBarService.performMultipleUndoRedoOperations(true, 1);
                        continue;
                    }
                    if (form.status == 2)
                    {
                        // Status 2 discards everything in the group and starts a new group, so
                        // later passes still have one to join.
                        txgGroup.RollBack();
                        txgGroup.Start();
                        form.status = 0;
                        continue;
                    }
                    if (form.status == 3)
                    {
                        // Status 3 only resets the flag and resumes picking, leaving the
                        // transactions as they are.
                        form.status = 0;
                        continue;
                    }
                    break;
                }
                catch (Exception)
                {
                    // Any other exception rolls back only the current pass. One failing fitting
                    // therefore undoes the rotations of every fitting picked in that pass, and
                    // picking then starts again.
                    trans.RollBack();
                    continue;
                }
            }
        }
        /// <summary>
        /// 找到同端部的配件的Connector
        /// </summary>
        /// <param name="lstPipe"></param>
        /// <param name="c"></param>
        /// <returns></returns>
        private Connector Get_Conn_by_Origin_Fam(List<Element> lstPipe,Connector c)
        {
            // Linear scan that keeps the connector closest to c. The strict < keeps the first of
            // equal distances. For example, with connectors at 0.3 and 0 from c, 0.3 is taken
            // first and then replaced by 0. Returns null if the list is empty or has no
            // connectors.
            Connector conn = null;
            double db_min = double.MaxValue;
            foreach (Element item in lstPipe)
            {
                Connector s = null;
                // Each item is cast to FamilyInstance, and all of its connectors are compared, not
                // only the free ones.
                ConnectorSetIterator forwardIterator = (item as FamilyInstance).MEPModel.ConnectorManager.Connectors.ForwardIterator();
                while (forwardIterator.MoveNext())
                {
                    s = forwardIterator.Current as Connector;
                    if (s == null)
                        continue;
                        double db_item = s.Origin.DistanceTo(c.Origin);
                        if (db_item < db_min)
                        {
                            db_min = db_item;
                            conn = s;
                        }
                }
            }
            return conn;
        }
        /// <summary>
        /// 找到同端部的风管的Connector
        /// </summary>
        /// <param name="lstPipe"></param>
        /// <param name="c"></param>
        /// <returns></returns>
        private Connector Get_Conn_by_Origin_Pip(List<Element> lstPipe, Connector c)
        {
            // Each pipe or duct contributes only the connector that PipeExtend reports as nearest
            // to c, and the closest of these across the list wins. Only Duct and Pipe items set s.
            Connector conn = null;
            double db_min = double.MaxValue;
            foreach (Element item in lstPipe)
            {
                Connector s = null;
                if (item is Duct)
                {
                    var pipe = new JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Duct>(item as Duct);
                    s = pipe.GetNearConnectorToPoint(c.Origin);
                }
                if (item is Pipe)
                {
                    var pipe = new JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Pipe>(item as Pipe);
                    s = pipe.GetNearConnectorToPoint(c.Origin);
                }
                double db_item = s.Origin.DistanceTo(c.Origin);
                if (db_item < db_min)
                {
                    db_min = db_item;
                    conn = s;
                }
            }
            return conn;
        }
    }
}
