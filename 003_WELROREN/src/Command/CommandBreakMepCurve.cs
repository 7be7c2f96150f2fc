/*
 * Runs an interactive loop that cuts pipes, ducts and cable trays in the active Revit document,
 * driven by a modeless form. OnCmd reads the form's mode and distance on each pass and asks for
 * picks. It can cut a fixed gap around one picked point, or cut between a picked point and a
 * dragged end point. It can also cut parallel curves between two points chosen by rectangle, or
 * cut a gap wherever a drawn line crosses curves found by a bounding box. Every path ends in Trim,
 * which shortens a curve or splits it into two copies and reconnects the neighbouring connectors.
 * All edits run inside one transaction group that the form's status can commit, partly undo or
 * roll back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using WELROREN.Command.FormCmd;
using WELROREN.Units;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Utils.FilterElement;
using UIFrameworkServices;

namespace Command
{
    public class CommandBreakMepCurve
    {
        /// <summary>
        /// Set once in the constructor from the UI document that is active at that moment, so the
        /// whole command works on that document.
        /// </summary>
        private readonly UIApplication _uiApp;
        private readonly Document _doc;
        private readonly UIDocument _uidoc;

        public CommandBreakMepCurve(UIApplication a)
        {
            _uiApp = a;
            _doc = _uiApp.ActiveUIDocument.Document;
            _uidoc = _uiApp.ActiveUIDocument;
        }

        /// <summary>
        /// Loops until the user cancels while the form status is 0, or until any other exception
        /// occurs; the window handle is only used as the form's owner.
        /// </summary>
        public void OnCmd(WindowHandle wh)
        {
            var did = _uiApp.ActiveUIDocument.Selection;
            var ts = new TransactionGroup(_doc);
            var form = new FormBreakMep();

            form.Show(wh);
            // The group is started after the form is shown, and every Transaction created later in
            // the loop, including those in Trim, Broken and CreatBreakPointByRecTangle, is
            // gathered into it.
            ts.Start(); // 开启一个事务

            while (true)
            {
                // Emptying the selection at the start of each pass keeps the previous pick from
                // staying selected.
                did.SetElementIds(new List<ElementId>());
                try
                {
                    var mode = form.GetSelectMode();
                    ISelectionFilter filter = new MepCurveSelectionFilterHelp();
                    if (mode != 3)
                    {
                        var prompt = "Select a line element";
                        form.label3.Text = prompt;
                        var ref1 = did.PickObject(ObjectType.Element, filter, prompt);
                        var element = _doc.GetElement(ref1);
                        var pickPoint = ref1.GlobalPoint;
                        // Returns a unit vector from end 1 toward end 0 of the picked curve, used
                        // below as the cutting axis for mode 1.
                        var dir = GetProjectPoint(element);
                        XYZ endPoint = null;
                        if (mode == 2)
                        {
                            endPoint = GetPoint(pickPoint);
                            // Passing true makes Trim open and commit its own transaction inside
                            // the group.
                            Trim(element as MEPCurve, pickPoint, endPoint, true);
                        }

                        if (mode == 1)
                        {
                            // The form value is converted by MMToFeet; if that gives 0.328 ft,
                            // half is 0.164 and the two points lie 0.164 ft either side of the
                            // pick along the curve, so Trim removes a gap centred on the click.
                            var dist = CommonHelp.MMToFeet((double)form.GetBreakDist());
                            var half = dist * 0.5;
                            var point1 = pickPoint - half * dir;
                            var point2 = pickPoint + half * dir;
                            Trim(element as MEPCurve, point1, point2, true);
                        }
                    }
                    else
                    {
                        var dist = CommonHelp.MMToFeet((double)form.GetBreakDist());
                        // In mode 3 a zero distance selects the rectangle path and a non-zero
                        // distance selects the drawn-line path; the distance is read again after a
                        // pick, and a pass that no longer matches its branch restarts.
                        if (dist == 0)
                        {
                            var prompt = "Pick the start point on a MEP curve";
                            form.label3.Text = prompt;
                            var ref1 = did.PickObject(ObjectType.Element, filter, prompt);
                            // The point returned here is not used; the call only waits for a click
                            // before the distance is checked again.
                            _uidoc.Selection.PickPoint(prompt);
                            dist = CommonHelp.MMToFeet((double)form.GetBreakDist());
                            if (dist != 0) continue;

                            var element = _doc.GetElement(ref1);
                            var startPoint = ref1.GlobalPoint;
                            var secondPrompt = "Pick the end point on the same MEP curve";
                            form.label3.Text = secondPrompt;
                            var ref2 = did.PickObject(ObjectType.Element, filter, secondPrompt);
                            var element2 = _doc.GetElement(ref2);
                            // Both picks must hit the same element, because its curve is the
                            // reference that the other selected curves must be parallel to.
                            if (element.Id.IntegerValue != element2.Id.IntegerValue)
                            {
                                MessageBox.Show("Please pick the same MEP curve.");
                                continue;
                            }

                            var endPoint = ref2.GlobalPoint;
                            IList<Element> els = did.PickElementsByRectangle(filter, "Select the MEP curves to break");
                            CreatBreakPointByRecTangle(els, element as MEPCurve, startPoint, endPoint);
                        }
                        else
                        {
                            var prompt = "Pick the start point of the break line";
                            form.label3.Text = prompt;
                            var startPoint = _uidoc.Selection.PickPoint(prompt);
                            dist = CommonHelp.MMToFeet((double)form.GetBreakDist());
                            if (dist == 0) continue;

                            Element l = null;
                            // GetPoint creates a temporary detail line inside a sub-transaction,
                            // which needs this transaction to be open; the line is deleted before
                            // commit, so the transaction leaves no detail line behind.
                            var tran = new Transaction(_doc, "tran0");
                            tran.Start();
                            var ex = GetPoint(form, prompt, ref l, startPoint);
                            if (ex == null)
                            {
                                tran.Commit();
                                continue;
                            }

                            if (l != null) _doc.Delete(l.Id);
                            tran.Commit();
                            // The returned list holds only pipes, ducts and cable trays whose
                            // bounding boxes meet the box built around the drawn line.
                            var els = CollectElements(ex, 1.6404199475065617);
                            if (els.Count == 0)
                            {
                                MessageBox.Show("No MEP curve found.");
                                continue;
                            }

                            Broken(els, ex, dist);
                        }
                    }
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    // Status 0 commits the group and closes the form. Status 1 undoes one step
                    // through the quick access toolbar service. Status 2 discards everything done
                    // so far and starts a new group. Status 3 only resets the status, so picking
                    // continues.
                    if (form.status == 0)
                    {
                        ts.Commit();
                        form.Close();
                        break;
                    }

                    if (form.status == 1)
                    {
                        form.status = 0;
                        QuickAccessToolBarService.performMultipleUndoRedoOperations(isUndo: true, count: 1);
                        continue;
                    }

                    if (form.status == 2)
                    {
                        ts.RollBack();
                        ts.Start();
                        form.status = 0;
                        continue;
                    }

                    if (form.status == 3)
                    {
                        form.status = 0;
                        continue;
                    }

                    break;
                }
                catch (Exception)
                {
                    // Any other exception keeps the work done so far by committing the group, then
                    // ends the command.
                    ts.Commit();
                    form.Close();
                    break;
                }
            }
        }

        /// <summary>
        /// Cuts a gap of width dist into each curve at the point where it crosses the drawn line.
        /// Every curve is trimmed inside one transaction, so an exception while intersecting rolls
        /// back all of them.
        /// </summary>
        private void Broken(List<Element> breakePipe, JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend ex, double dist)
        {
            // The break line is rebuilt through SetZeroLine and then made unbounded, so it can
            // meet curves beyond the ends the user drew; each curve's line below goes through
            // SetZeroLine as well.
            ex = CommonHelp.SetZeroLine(ex.Line);
            ex.MakeUnBound();
            var tran0 = new Transaction(_doc, "tran0");
            try
            {
                tran0.Start();
                foreach (var ele in breakePipe)
                {
                    var el = ele.Location as LocationCurve;
                    var lineExtendf = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(el.Curve.GetEndPoint(0), el.Curve.GetEndPoint(1));
                    lineExtendf = CommonHelp.SetZeroLine(lineExtendf.Line);
                    var ld = lineExtendf.Normalize;
                    var tp = ex.IntersectionPoint(lineExtendf.Line);
                    // Example: with dist 0.5 and unit direction ld, the cut runs from tp − 0.25·ld
                    // to tp + 0.25·ld along the curve's own direction.
                    var point2 = tp + ld * dist / 2;
                    var point1 = tp = tp - ld * dist / 2;
                    Trim(ele as MEPCurve, point1, point2, false);
                }

                tran0.Commit();
            }
            catch
            {
                tran0.RollBack();
            }
        }

        /// <summary>
        /// Builds a box around the drawn line by offsetting its end points by ±dist/2 sideways,
        /// passing half the height between the current elevation and the level above it to
        /// OffsetCurve. The box takes pt1[0] and pt2[1] as opposite corners, together with the view
        /// range from GetViewRangeToNextLevel.
        /// </summary>
        private List<Element> CollectElements(JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend ex, double dist)
        {
            var list = new List<Element>();
            var elev = RevitToolsHelp.GetCurrentdElevation(_doc);
            var lev = RevitToolsHelp.GetUpLevelByElevation(_doc, elev);
            IList<XYZ> pts = new List<XYZ>
            {
                ex.StartPoint,
                ex.EndPoint
            };
            IList<XYZ> pt1 = new List<XYZ>();
            IList<XYZ> pt2 = new List<XYZ>();
            CommonHelp.OffsetCurve(pts, dist / 2, out pt1, (lev.Elevation - elev) / 2);
            CommonHelp.OffsetCurve(pts, -dist / 2, out pt2, (lev.Elevation - elev) / 2);
            var bdlist = RevitToolsHelp.GetViewRangeToNextLevel(_doc.ActiveView, true);
            var outline = RevitToolsHelp.CreatOutLine(bdlist, pt1[0], pt2[1]);
            var filter = new BoundingBoxIntersectsFilter(outline);
            var collector = new FilteredElementCollector(_doc);
            var elemntss = collector.WherePasses(filter).ToElements().ToList();
            foreach (var e in elemntss)
                if (e is Pipe || e is Duct || e is CableTray)
                    list.Add(e);
            return list;
        }

        /// <summary>
        /// Shows a rubber-band jig from the given point and returns the end point the user picks,
        /// or null when none is returned; the jig is disposed on both paths.
        /// </summary>
        private XYZ GetPoint(XYZ point)
        {
            var pick = new TelviNex.XLineJig(_uidoc);
            pick.SetPromptState("", false, true);
            pick.DrawSize = true;

            var p2 = point;
            p2 = pick.PickEndPoint(point, "Enter dist,press shift can't move");
            if (p2 == null)
            {
                pick.Dispose();
                return null;
            }

            pick.Dispose();
            return p2;
        }


        /// <summary>
        /// Works like the other overload but ties the jig to the form and also draws a detail line
        /// from the start point to the picked point. The line is handed back through l so the
        /// caller can delete it. If creating it throws, the sub-transaction is rolled back and l
        /// keeps the value it came in with. The caller must already have an open transaction.
        /// </summary>
        private JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend GetPoint(WELROREN.Command.FormCmd.FormBreakMep form2,
            string prmpt, ref Element l, XYZ point)
        {
            var pick = new TelviNex.XLineJig(_uidoc, form2);
            pick.SetPromptState("", false, true);
            pick.DrawSize = true;


            var p2 = point; //鼠标刚移动到这个点的时候的cursor点
            p2 = pick.PickEndPoint(point, prmpt);
            if (p2 == null)
            {
                pick.Dispose();
                return null;
            }

            var subTrans = new SubTransaction(_uidoc.Document);
            try
            {
                subTrans.Start();
                var line = Line.CreateBound(point, p2);
                l = _uidoc.Document.Create.NewDetailCurve(_uidoc.ActiveView, line);

                subTrans.Commit();
            }
            catch (Exception)
            {
                subTrans.RollBack();
            }


            pick.Dispose();
            return new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(point, p2);
        }

        /// <summary>
        /// 框选，多段打断
        /// </summary>
        /// <param name="els">被框选的elements</param>
        /// <param name="sp">框选起点</param>
        /// <param name="ep">框选终点</param>
        private void CreatBreakPointByRecTangle(IList<Element> els, MEPCurve e, XYZ sp, XYZ ep)
        {
            // The reference curve's line is taken before any trimming, so the parallel test below
            // always compares against its original geometry.
            var oldCurve = ((LocationCurve)e.Location).Curve;
            var l1 = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(oldCurve.GetEndPoint(0), oldCurve.GetEndPoint(1));

            var tran0 = new Transaction(_doc, "tran0");
            tran0.Start();
            foreach (var el in els)
            {
                if (el.Id.IntegerValue == e.Id.IntegerValue) continue; // 排除选中的管道

                var cur = ((LocationCurve)el.Location).Curve;
                var lh = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(cur.GetEndPoint(0), cur.GetEndPoint(1));
                // Curves not parallel to the reference within a tolerance of 0.1 are skipped;
                // parallel ones receive the two picked points projected onto their own lines.
                if (l1.IsParallel(lh.Line, 0.1) == false) continue;
                var tempP1 = lh.GetProject(sp);
                var tempP2 = lh.GetProject(ep);

                Trim(el as MEPCurve, tempP1, tempP2, false);
            }

            // The reference curve is cut last, with the points the user picked on it.
            Trim(e, sp, ep, false);
            tran0.Commit();
        }

        /// <summary>
        /// 框选，单段打断
        /// </summary>
        /// <param name="sp">框选起点</param>
        /// <param name="ep">框选终点</param>
        public bool Trim(MEPCurve e, XYZ sp, XYZ ep, bool isTran = true)
        {
            // When isTran is false no transaction is started here, so the caller must already have
            // one open.
            var tran0 = new Transaction(_doc, "tran0");
            if (isTran)
                tran0.Start();
            try
            {
                var lineLocation = (LocationCurve)e.Location;

                var originCurve = lineLocation.Curve;

                var tempP1 = originCurve.Project(sp).XYZPoint; //判断起点是否在管道上
                var tempP2 = originCurve.Project(ep).XYZPoint; //终点是否在管道上

                // Both projected points must lie on the segment between the two end connectors;
                // otherwise nothing changes and false is returned.
                if (IsninConnectorSet(e, tempP1) == false || IsninConnectorSet(e, tempP2) == false)
                {
                    if (isTran) tran0.RollBack();
                    return false;
                }

                var originP1 = originCurve.GetEndPoint(0); //管线origin起点位置
                var originP2 = originCurve.GetEndPoint(1); //管线origin终点位置
                // line1 runs from the start end to the nearer cut point. line2 runs from the far
                // end to its nearer cut point and is then reversed, so both pieces keep the
                // original start-to-end direction.
                Curve line1 = HYline(originP1, tempP1, tempP2);
                Curve line2 = HYline(originP2, tempP1, tempP2);
                if (line2 != null) line2 = line2.CreateReversed();
                // The connectors at the original ends, and the elements joined to them, are found
                // before the geometry changes, because the matching is done by end point position.
                var oldConnetor1 = GetTheOwnerConnetor(e, originP1);
                var oldConnetor2 = GetTheOwnerConnetor(e, originP2);

                var originConnetor1 = TheBestConnector(oldConnetor1);
                var originConnetor2 = TheBestConnector(oldConnetor2);
                // With no piece left the curve is deleted; with one piece left the curve is reused
                // for it, and the open end is disconnected from its neighbour.
                if (line1 == null && line2 == null)
                {
                    _doc.Delete(e.Id);
                }
                else if (line1 == null)
                {
                    lineLocation.Curve = line2;
                    if (originConnetor1 != null) oldConnetor1.DisconnectFrom(originConnetor1);
                }
                else if (line2 == null)
                {
                    lineLocation.Curve = line1;
                    if (originConnetor2 != null) oldConnetor2.DisconnectFrom(originConnetor2);
                }
                else
                {
                    // Splitting copies the curve twice in place so both pieces keep its type and
                    // parameters. Each copy's end that stays at an original end point is
                    // reconnected to the old neighbour, and then the original is deleted.
                    var NewPipeId1 = ElementTransformUtils.CopyElement(_doc, e.Id, XYZ.Zero);
                    var NewPipeId2 = ElementTransformUtils.CopyElement(_doc, e.Id, XYZ.Zero);
                    var newPipe1 = _doc.GetElement(NewPipeId1.ElementAt(0)) as MEPCurve;
                    var newPipe2 = _doc.GetElement(NewPipeId2.ElementAt(0)) as MEPCurve;
                    var newLine1 = newPipe1.Location as LocationCurve;
                    var newLine2 = newPipe2.Location as LocationCurve;

                    newLine1.Curve = line1;
                    newLine2.Curve = line2;
                    if (originConnetor1 != null)
                        originConnetor1.ConnectTo(GetTheOwnerConnetor(newPipe1, originP1));
                    if (originConnetor2 != null)
                        originConnetor2.ConnectTo(GetTheOwnerConnetor(newPipe2, originP2));

                    _doc.Delete(e.Id);
                }
            }
            catch (Exception)
            {
                if (isTran) tran0.RollBack();
                return false;
            }

            if (isTran) tran0.Commit();
            return true;
        }

        /// <summary>
        /// 判断点是否在管线端点
        /// </summary>
        private bool IsninConnectorSet(MEPCurve e, XYZ p1)
        {
            // Connectors 0 and 1 are taken as the two ends; if either is missing the point is
            // treated as off the curve. Example: ends 10 ft apart and a point 3 ft from one of
            // them gives 3 + 7 − 10 = 0, which is under the tolerance, while any point off the
            // segment makes the sum exceed 10.
            var c1 = e.ConnectorManager.Lookup(0);
            var c2 = e.ConnectorManager.Lookup(1);
            if (c1 == null || c2 == null) return false;
            var l0 = c1.Origin;
            var l1 = c2.Origin;
            const double tolerance = 0.0001;
            if (Math.Abs(p1.DistanceTo(l0) + p1.DistanceTo(l1) - l0.DistanceTo(l1)) < tolerance)
                return true;
            return false;
        }

        /// <summary>
        /// 寻找此管线另一端的最好连接件
        /// </summary>
        private Connector TheBestConnector(Connector c)
        {
            // Returns the first connector joined to c that belongs to another element and whose
            // type is End, Curve, or exactly the combined Physical|MasterSurface value; returns
            // null when c is null or there is no such connector.
            if (c == null) return null;
            var a = c.AllRefs.ForwardIterator();
            while (a.MoveNext())
            {
                var mc = a.Current as Connector;
                if (mc != null && mc.Owner.UniqueId != c.Owner.UniqueId)
                    if (mc.ConnectorType == ConnectorType.End || mc.ConnectorType == ConnectorType.Curve ||
                        mc.ConnectorType == (ConnectorType.Physical | ConnectorType.MasterSurface))
                        return mc;
            }

            return null;
        }

        /// <summary>
        /// 根据直线、点寻找连接件
        /// </summary>
        private Connector GetTheOwnerConnetor(MEPCurve e, XYZ p1)
        {
            // Returns the connector of e whose origin is almost equal to p1, or null if e is null
            // or no connector matches.
            if (e == null) return null;
            var cs = e.ConnectorManager.Connectors.ForwardIterator();
            while (cs.MoveNext())
            {
                var a = cs.Current as Connector;
                if (a.Origin.IsAlmostEqualTo(p1))
                {
                    return a;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds the piece that stays at end p1, running to the nearer of the two cut points, or
        /// returns null when that piece would be 0.9 or shorter. Example: with the end at 0 and
        /// cuts at 5 and 6 it returns 0–5; from an end at 10 it returns 10–6. With cuts at 0.5 and
        /// 1.5 from p1, d1 is not over 0.9 and |d1−d2| = 1, so it returns null and that piece is
        /// dropped.
        /// </summary>
        private Line HYline(XYZ p1, XYZ p2, XYZ p3)
        {
            var dist = 0.9;
            var d1 = p1.DistanceTo(p2);
            var d2 = p1.DistanceTo(p3);

            if (d1 < d2 && d1 > dist)
                return Line.CreateBound(p1, p2);
            else if (d2 < d1 && d2 > dist)
                return Line.CreateBound(p1, p3);
            else if (Math.Abs(d1 - d2) < dist && d1 > dist)
                return Line.CreateBound(p1, p2);
            else
                return null;
        }

        /// <summary>
        /// Despite the name, returns the normalised direction from end 1 to end 0 of the element's
        /// location curve, not a point.
        /// </summary>
        public XYZ GetProjectPoint(Element e)
        {
            var lineLocation = (LocationCurve)e.Location;
            var oldCurve = lineLocation.Curve;
            var p = oldCurve.GetEndPoint(0) - oldCurve.GetEndPoint(1);

            return p.Normalize();
        }
    }
}
