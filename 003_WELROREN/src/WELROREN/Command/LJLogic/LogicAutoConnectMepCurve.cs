/*
 * Runs an interactive Revit loop that lets the user pick pipes, ducts and cable trays and joins
 * them with fittings, all inside one transaction group. Excute handles selection and reacts to the
 * form's status codes. ConnectElements sorts each batch of picks by class, and getConnectCurveInfo
 * groups each class by its system classification parameter, flagging two-element groups whose
 * height difference is large. The three set…Connect methods then either connect a group directly
 * or copy one member into a sloped or vertical link built by GetConnectLine. Each batch runs in
 * its own transaction, so status 2 can roll back the whole group while single batches stay
 * separable.
 */
#region Namespaces
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Line = Autodesk.Revit.DB.Line;
using ComboBox = System.Windows.Forms.ComboBox;
using Model;
using WELROREN.HVAC;
using System.IO;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Utils.ConnectHelp;
using JalleNia.CloudFamily.Utils.FilterElement;
using JalleNia.CloudFamily.Utils.MepCurveHelp;

#endregion

namespace WELROREN.Command.LJLogic
{
    /// <summary>
    /// Holds the active document and selection for one run of the command; a new instance is needed
    /// per UIDocument.
    /// </summary>
    public class LogicAutoConnectMepCurve
    {
        /// <summary>
        /// Set once in the constructor; _doc and _sel are taken from this same UIDocument so they
        /// always refer to the same model.
        /// </summary>
        private UIDocument _uiDoc;
        private Document _doc;
        private Selection _sel;

        public LogicAutoConnectMepCurve(UIDocument muiDoc)
        {
            _uiDoc = muiDoc;
            _doc = muiDoc.Document;
            _sel = muiDoc.Selection;
        }

        /// <summary>
        /// 执行函数
        /// </summary>
        /// <param name="wndRevit"></param>
        public void Excute(WELROREN.Units.WindowHandle wndRevit)
        {
            // The filter limits both rectangle and click picking to elements accepted by
            // MepCurveSelectionFilterHelp.
            ISelectionFilter selFilter = new MepCurveSelectionFilterHelp();
            IList<Element> references = new List<Element>();
            int count = 0;
            // The group spans the whole session: batches committed inside it are kept together
            // when the loop ends with status 0, or discarded together with status 2.
            TransactionGroup trsPipe = new TransactionGroup(_doc);
            FormCmd.AutoConnectMepCurve form = new FormCmd.AutoConnectMepCurve();
            // The form is modeless, owned by the Revit window, so the user can change angle, pick
            // mode and status while picking is in progress.
            form.Show(wndRevit);
            trsPipe.Start();
            // The loop only ends through the return in the catch block, that is, after a pick is
            // cancelled with a status other than 1, 2 or 3.
            while (true)
            {
                // A fresh transaction is created every pass; it is started only inside
                // ConnectElements, so a pass with nothing picked leaves it unused.
                Transaction trsTmp = new Transaction(_doc, "");
                try
                {
                    // On the first pass any preselection is kept and used; from the second pass on
                    // the selection is cleared, so the user is always asked to pick again.
                    if (0 != count)
                    {
                        _sel.SetElementIds(new List<ElementId>());
                        references.Clear();
                    }
                    count++;
                    if (_sel.GetElementIds().Any())
                    {

                        foreach (var id in _sel.GetElementIds())
                        {
                            references.Add(_doc.GetElement(id));
                        }
                    }
                    else
                    {
                        // Read just before picking so the rectangle-or-click choice reflects the
                        // form's current state.
                        form.GetData();
                        if (form.IsRect)
                        {
                            references = _sel.PickElementsByRectangle(selFilter, "请框选管道或桥架或风管...");
                        }
                        else
                        {
                            //点击获取
                            var curveRefers = _sel.PickObjects(ObjectType.Element, selFilter, "请选择对应管道/桥架/风管...");
                            foreach (var re in curveRefers)
                            {
                                references.Add(_doc.GetElement(re.ElementId));
                            }
                        }
                    }
                    // An empty pick skips straight to the next pass without touching the document.
                    if (0 == references.Count)
                    {
                        continue;
                    };
                    // Read again after picking, since the user may change the angle on the form
                    // while selecting.
                    form.GetData();
                    ConnectElements(trsTmp, references.ToList(), form.Angle);

                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    // Status 0 commits the group and closes the form; because 0 matches none of
                    // the branches below, control then reaches the final else and the method
                    // returns.
                    if (form.status == 0)
                    {
                        trsPipe.Commit();
                        form.Close();
                    }
                    if (form.status == 1)
                    {
                        form.status = 0;
                        // Status 1 calls the quick access toolbar's multiple undo/redo operation
                        // with (true, 1), then goes back to picking with the group still open.
                        UIFrameworkServices.QuickAccessToolBarService.performMultipleUndoRedoOperations(true, 1);
                        continue;
                    }
                    else if (form.status == 2)
                    {
                        // Status 2 throws away everything done since the group started, then
                        // restarts the group so picking can go on from a clean state.
                        trsPipe.RollBack();
                        trsPipe.Start();
                        form.status = 0;
                        continue;
                    }
                    else if (form.status == 3)
                    {
                        // Status 3 only resets the status and resumes picking.
                        form.status = 0;
                        continue;
                    }
                    else
                        return;
                }
            }
        }

        /// <summary>
        /// 执行连接
        /// </summary>
        /// <param name="trans"></param>
        private void ConnectElements(Transaction trans, List<Element> references, int angle)
        {
            // An element lands in at most one of these lists; anything that is not a Duct, Pipe or
            // CableTray is dropped.
            IList<Element> ducts = new List<Element>();
            IList<Element> pipes = new List<Element>();
            IList<Element> cableTrays = new List<Element>();
            foreach (var referEle in references)
            {
                if (referEle is Duct)
                {
                    ducts.Add(referEle as Duct);
                }
                if (referEle is Pipe)
                {
                    pipes.Add(referEle as Pipe);
                }
                if (referEle is CableTray)
                {
                    cableTrays.Add(referEle as CableTray);
                }
            }
            // Lists start empty so that a class with no picks reaches its set…Connect method as an
            // empty list and returns true at once.
            List<ConnectStruct> listDuct = new List<ConnectStruct>();
            List<ConnectStruct> listPipe = new List<ConnectStruct>();
            List<ConnectStruct> listCable = new List<ConnectStruct>();
            //风管
            if (ducts.Count > 0)
            {
                listDuct = getConnectCurveInfo(ducts, angle);
            }
            //管道
            if (pipes.Count > 0)
            {
                listPipe = getConnectCurveInfo(pipes, angle);
            }
            //桥架
            if (cableTrays.Count > 0)
            {
                listCable = getConnectCurveInfo(cableTrays, angle);
            }
            // Grouping above only reads the model; all changes happen inside this transaction.
            trans.Start();
            try
            {
                bool isSucc = true;
                isSucc = setDuctConnect(listDuct);
                isSucc = setPipeConnect(listPipe);
                isSucc = setCableConnect(listCable);
                // isSucc is reassigned by each call, so the value tested here is the one returned
                // by setCableConnect.
                if (!isSucc)
                {
                    TaskDialog.Show("系统异常", "连接异常，请修改后重试");
                }
                else
                {
                    _doc.Regenerate();
                }
                // The transaction is committed on both the success and the failure branch; only an
                // exception rolls it back.
                trans.Commit();
            }
            catch (Exception)
            {
                TaskDialog.Show("系统异常", "连接异常，请修改后重试");
                trans.RollBack();
            }
        }

        /// <summary>
        /// 多选风管直接的直连与夹角
        /// </summary>
        /// <param name="connectDuct"></param>
        /// <returns></returns>
        private bool setDuctConnect(List<ConnectStruct> connectDuct)
        {

            // The returned flag is the result of the last NewSomeConnect call made, or true when
            // the list is empty or every group is skipped.
            DuctConnectHelp help = new DuctConnectHelp();
            bool flag = true;
            if (connectDuct.Count == 0) return flag;
            foreach (var sepa in connectDuct)
            {
                // Groups without a large height difference, of any size, are passed whole to
                // NewSomeConnect.
                if (!sepa.IsYm)
                {
                    IList<Duct> ducts = new List<Duct>();
                    foreach (var ele in sepa.lstElems)
                    {
                        ducts.Add(ele as Duct);
                    }
                    flag = help.NewSomeConnect(ducts);
                }
                else
                {
                    //复制一根风管
                    Line newLine = GetConnectLine(sepa);
                    // GetConnectLine returns null unless the group has exactly two ducts, so
                    // larger offset groups are skipped here.
                    if (newLine == null)
                    {
                        continue;
                    }
                    // A zero translation copies the first duct in place, so the link keeps that
                    // duct's type, size and parameters; only its curve is then replaced.
                    ICollection<ElementId> coplyIds = ElementTransformUtils.CopyElement(_doc, sepa.lstElems.First().Id, new XYZ(0, 0, 0));
                    Duct coplyDuct = (_doc.GetElement(coplyIds.First()) as Duct);
                    LocationCurve curve = (coplyDuct.Location) as LocationCurve;
                    curve.Curve = newLine;
                    // The link is connected to each original separately: the first list joins the
                    // first duct to the copy, the second joins the last duct to the copy.
                    IList<Duct> lstTwoDuct1 = new List<Duct>();
                    IList<Duct> lstTwoDuct2 = new List<Duct>();
                    lstTwoDuct1.Add((sepa.lstElems.First() as Duct));
                    lstTwoDuct1.Add(coplyDuct);

                    lstTwoDuct2.Add((sepa.lstElems.Last() as Duct));
                    lstTwoDuct2.Add(coplyDuct);
                    flag = help.NewSomeConnect(lstTwoDuct1);
                    flag = help.NewSomeConnect(lstTwoDuct2);
                }
            }

            return flag;
        }
        /// <summary>
        /// 创建立管弯头
        /// </summary>
        /// <param name="pipe"></param>
        /// <param name="pipe1"></param>
        /// <param name="doc"></param>
        private void NewElbow(Pipe pipe, Pipe pipe1, Document doc)
        {
            // The sub-transaction keeps the elbow attempt inside the caller's open transaction, so
            // a failed attempt is undone without losing earlier work in the batch.
            using (SubTransaction tran = new SubTransaction(doc))
            {
                tran.Start();
                try
                {
                    PipeConnectHelp help = new PipeConnectHelp();
                    string error = "";
                    // The fitting family is looked up by name under
                    // Product.FamilyLocation/Product.FamilyName in the "构建"/"管件" subfolders.
                    string fileSourceFolder = Path.Combine(Product.FamilyLocation, Product.FamilyName, "构建", "管件");
                    Autodesk.Revit.DB.FamilySymbol symbol = JalleNia.CloudFamily.Utils.FamilyHelper.GetFamilySymbolByName(fileSourceFolder, "小弯头_立管线", doc);
                    // 304.8 converts Revit's internal feet to millimetres; for example an offset
                    // of 0.5 ft becomes 0.5 × 2 × 304.8 = 304.8.
                    double height = CommonHelp.GetOffsetH(pipe) * 2 * 304.8;
                    help.TPipeConnectRPipe(pipe, pipe1, symbol, 2, ref error, true, height);
                    // TPipeConnectRPipe reports failure through error, so any non-empty message
                    // undoes the elbow even when no exception was thrown.
                    if (string.IsNullOrEmpty(error))
                    {
                        tran.Commit();
                    }
                    else
                    {
                        tran.RollBack();
                    }
                }
                catch (Exception)
                {
                    tran.RollBack();
                }
            }
        }

        /// <summary>
        /// 多选管直接的直连与夹角
        /// </summary>
        /// <param name="connectPipe"></param>
        /// <returns></returns>
        private bool setPipeConnect(List<ConnectStruct> connectPipe)
        {
            // Same flow as setDuctConnect, except that two-pipe offset groups containing a riser
            // get an elbow instead of a copied link.
            PipeConnectHelp help = new PipeConnectHelp();
            bool flag = true;
            if (connectPipe.Count == 0) return flag;
            foreach (var sepa in connectPipe)
            {
                if (!sepa.IsYm)
                {
                    IList<Pipe> pipes = new List<Pipe>();
                    foreach (var ele in sepa.lstElems)
                    {
                        pipes.Add(ele as Pipe);
                    }
                    flag = help.NewSomeConnect(pipes);
                }
                else
                {
                    // Only exactly two pipes can take the riser path; NewElbow's outcome does not
                    // change flag.
                    if (sepa.lstElems.Count == 2)
                    {
                        // A riser is always passed to NewElbow first. When both pipes are risers
                        // the original order is kept; when neither is, no elbow is made and the
                        // pair is joined by a connecting segment below.
                        if (RevitToolsHelp.isRiserPipe(sepa.lstElems[0] as Pipe))
                        {
                            NewElbow(sepa.lstElems[0] as Pipe, sepa.lstElems[1] as Pipe, _doc);
                            continue;
                        }
                        if (RevitToolsHelp.isRiserPipe(sepa.lstElems[1] as Pipe))
                        {
                            NewElbow(sepa.lstElems[1] as Pipe, sepa.lstElems[0] as Pipe, _doc);
                            continue;
                        }
                    }
                    // Reached for offset pairs with no riser; groups of any other size get null
                    // and are skipped.
                    Line newLine = GetConnectLine(sepa);
                    if (newLine == null)
                    {
                        continue;
                    }
                    // As with ducts, the first pipe is copied in place and its curve replaced by
                    // the computed link before both ends are connected.
                    ICollection<ElementId> coplyIds = ElementTransformUtils.CopyElement(_doc, sepa.lstElems.First().Id, new XYZ(0, 0, 0));
                    Pipe coplyPipe = (_doc.GetElement(coplyIds.First()) as Pipe);
                    LocationCurve curve = (coplyPipe.Location) as LocationCurve;
                    curve.Curve = newLine;
                    IList<Pipe> lstTwoPipe1 = new List<Pipe>();
                    IList<Pipe> lstTwoPipe2 = new List<Pipe>();
                    lstTwoPipe1.Add((sepa.lstElems.First() as Pipe));
                    lstTwoPipe1.Add(coplyPipe);

                    lstTwoPipe2.Add((sepa.lstElems.Last() as Pipe));
                    lstTwoPipe2.Add(coplyPipe);
                    flag = help.NewSomeConnect(lstTwoPipe1);
                    flag = help.NewSomeConnect(lstTwoPipe2);
                }
            }

            return flag;
        }

        /// <summary>
        /// 多选桥架直接的直连与夹角
        /// </summary>
        /// <param name="connectCable"></param>
        /// <returns></returns>
        private bool setCableConnect(List<ConnectStruct> connectCable)
        {
            // Same flow as setDuctConnect, with one extra rule limiting group size.
            CableTrayConnectHelp help = new CableTrayConnectHelp();
            bool flag = true;
            if (connectCable.Count == 0) return flag;
            foreach (var sepa in connectCable)
            {
                // Groups of more than four trays are skipped entirely, direct ones included, and
                // do not change flag.
                if (sepa.lstElems.Count > 4)
                {
                    continue;
                }
                if (!sepa.IsYm)//直连
                {
                    IList<CableTray> tray = new List<CableTray>();
                    foreach (var ele in sepa.lstElems)
                    {
                        tray.Add(ele as CableTray);
                    }
                    flag = help.NewSomeConnect(tray);
                }
                else
                {
                    //复制一个桥架
                    Line newLine = GetConnectLine(sepa);
                    if (newLine == null)
                    {
                        continue;
                    }
                    // The first tray is copied in place so the link matches its type and size; the
                    // copy is then joined to each original tray.
                    ICollection<ElementId> coplyIds = ElementTransformUtils.CopyElement(_doc, sepa.lstElems.First().Id, new XYZ(0, 0, 0));
                    CableTray coplyTray = (_doc.GetElement(coplyIds.First()) as CableTray);
                    LocationCurve curve = (coplyTray.Location) as LocationCurve;
                    curve.Curve = newLine;
                    IList<CableTray> lstTray1 = new List<CableTray>();
                    IList<CableTray> lstTray2 = new List<CableTray>();
                    lstTray1.Add((sepa.lstElems.First() as CableTray));
                    lstTray1.Add(coplyTray);

                    lstTray2.Add((sepa.lstElems.Last() as CableTray));
                    lstTray2.Add(coplyTray);
                    flag = help.NewSomeConnect(lstTray1);
                    flag = help.NewSomeConnect(lstTray2);
                }
            }

            return flag;
        }

        /// <summary>
        /// 获取夹角线
        /// </summary>
        /// <param name="structSepa"></param>
        /// <returns></returns>
        private Line GetConnectLine(ConnectStruct structSepa)
        {
            // Only two-element groups get a link; callers treat null as "skip this group".
            if (structSepa.lstElems.Count != 2) return null;
            Element dwoPe = structSepa.lstElems.First();
            Element downThe = structSepa.lstElems.Last();
            // IsFirst decides which element is the start (dwoPe) and which the target (downThe);
            // when it is false the list order is reversed.
            if (!structSepa.IsFirst)
            {
                downThe = structSepa.lstElems.First();
                dwoPe = structSepa.lstElems.Last();
            }
            LineExtend lineExtend = new LineExtend((dwoPe.Location as LocationCurve).Curve as Line);
            LineExtend lineExtend2 = new LineExtend((downThe.Location as LocationCurve).Curve as Line);
            // Default start point for parallel runs: the point on dwoPe's line nearest to the
            // midpoint of downThe.
            XYZ p = lineExtend.GetNearlyPoint(lineExtend2.MidPoint);
            // For non-parallel runs the start point becomes the plan intersection of the two lines
            // instead.
            if (!lineExtend.IsParallel(lineExtend2.Line, 0.0001))
            {
                LineExtend lineExtend3 = new LineExtend((dwoPe.Location as LocationCurve).Curve as Line);
                LineExtend lineExtend4 = new LineExtend((downThe.Location as LocationCurve).Curve as Line);
                // Both lines are passed through CommonHelp.SetZeroLine and made unbound, so the
                // intersection is found even when the visible segments don't reach each other.
                lineExtend3 = CommonHelp.SetZeroLine(lineExtend3.Line);
                lineExtend4 = CommonHelp.SetZeroLine(lineExtend4.Line);
                lineExtend3.MakeUnBound();
                lineExtend4.MakeUnBound();
                p = lineExtend3.IntersectionPoint(lineExtend4.Line);
                // The plan intersection is lifted back to the height of dwoPe's start point so the
                // link begins on the start element.
                p = CommonHelp.SetZValue(p, lineExtend.StartPoint.Z);
                // A non-parallel duct pair whose shape check returns 2 is forced to a vertical
                // link; this also changes nAngle on the group object held by the caller's list.
                if (dwoPe is Duct)
                {
                    List<Duct> ducts = new List<Duct>();

                    ducts.Add(dwoPe as Duct);
                    int shape = RevitToolsHelp.CheckDuctShape(ducts);
                    if (shape == 2)
                        structSepa.nAngle = 90;
                }
            }
            // A 90° link is vertical: same plan position as p, ending at downThe's start height.
            if (structSepa.nAngle == 90)
            {
                XYZ p2 = CommonHelp.SetZValue(p, lineExtend2.StartPoint.Z);
                return Line.CreateBound(p, p2);
            }
            // The link's horizontal run is the drop divided by tan(angle); for dDis = 1 ft, 45°
            // gives 1 ft and 30° gives about 1.732 ft.
            double length = (structSepa.dDis / Math.Tan(Math.PI * structSepa.nAngle / 180));

            // The direction points from the near end of downThe toward its far end as seen from p,
            // so the link heads along the target rather than away from it.
            XYZ pNear = lineExtend2.GetNearlyPoint(p);
            XYZ pFar = lineExtend2.GetFarawayPoint(p);
            XYZ dir = (pFar - pNear).Normalize();
            XYZ newPoint = p + dir * length;
            // The end point is set to the target's height, making the link fall by the height
            // difference over the computed run, which gives the chosen angle to the horizontal.
            newPoint = CommonHelp.SetZValue(newPoint, pNear.Z);
            return Line.CreateBound(p, newPoint);
        }
        /// <summary>
        /// 获取管道集合通过同水平面拆分集合
        /// </summary>
        /// <returns></returns>
        private List<ConnectStruct> getConnectCurveInfo(IList<Element> list, int c)
        {
            List<ConnectStruct> listDepa = new List<ConnectStruct>();
            // With fewer than two elements there is nothing to connect, so an empty list is
            // returned.
            if (list.Count < 2) return listDepa;
            foreach (Element ele in list)
            {
                // Elements are grouped by the display string of the "系统分类" parameter; elements
                // lacking it share the group keyed by "".
                Parameter param = ele.LookupParameter("系统分类");
                string value = "";
                if (param != null) value = param.AsValueString();
                bool IsDepa = false;
                // A linear search over existing groups; each element joins the first group whose
                // key matches exactly.
                foreach (ConnectStruct sepa in listDepa)
                {
                    if (sepa.strType.Equals(value))
                    {
                        sepa.lstElems.Add(ele);
                        IsDepa = true;
                        break;
                    }
                }
                // A new group starts as a direct connection with the form's angle, zero offset and
                // IsFirst false.
                if (!IsDepa)
                {
                    ConnectStruct stru = new ConnectStruct();
                    stru.lstElems = new List<Element>();
                    stru.strType = value;
                    stru.nAngle = 0;
                    stru.IsYm = false;
                    stru.nAngle = c;
                    stru.lstElems.Add(ele);
                    stru.dDis = 0;
                    stru.IsFirst = false;
                    listDepa.Add(stru);
                }
            }
            //高差筛选
            foreach (ConnectStruct sepa in listDepa)
            {
                // Only groups of exactly two are checked for height; larger groups always stay
                // direct connections.
                if (sepa.lstElems.Count == 2)
                {
                    Curve curve1 = ((sepa.lstElems.First().Location) as LocationCurve).Curve;
                    Curve curve2 = ((sepa.lstElems.Last().Location) as LocationCurve).Curve;
                    // 100 / 304.8 is 100 mm in feet (about 0.328 ft); start points further apart
                    // in Z than this mark the pair as an offset connection.
                    if (Math.Abs(curve1.GetEndPoint(0).Z - curve2.GetEndPoint(0).Z) > 100 / 304.8)
                    {
                        sepa.IsYm = true;
                        sepa.dDis = Math.Abs(curve1.GetEndPoint(0).Z - curve2.GetEndPoint(0).Z);
                        // Because the difference already exceeds about 0.328 ft here, IsFirst
                        // becomes true, so GetConnectLine keeps the list order with the first
                        // element as the start.
                        if (Math.Abs(curve1.GetEndPoint(0).Z - curve2.GetEndPoint(0).Z) > 0.001)
                        {
                            sepa.IsFirst = true;
                        }
                        else
                        {
                            sepa.IsFirst = false;
                        }
                    }
                    continue;
                }
                else continue;
            }
            return listDepa;
        }
    }
}
