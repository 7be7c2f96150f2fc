// Stands in for Autodesk.Revit.UI.Selection. Every prompt is answered from UIHost.Picks, the queue the host fills from
// its --pick arguments; an empty queue (or an answer of the wrong kind) is the user pressing Esc, which throws
// Autodesk.Revit.Exceptions.OperationCanceledException. A queued element the filter refuses is skipped, as Revit
// would not let it be picked. A rectangle takes the elements whose bounding box in the active view lies inside it
// in plan (X and Y). A picked point is first hovered: the cursor moves to it over the active view's window (the
// view's zoom region fills its window rectangle), so a form laid over the view (a jig's overlay) gets the mouse
// move and repaints before the click, as under Revit. Before each prompt WinForms idles once, as Revit's message loop
// runs while a pick waits.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Forms = System.Windows.Forms;
using Autodesk.Revit.DB;
using RevitAPIUI;

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType { Nothing = 0, Element = 1, PointOnElement = 2, Edge = 3, Face = 4, LinkedElement = 5, Subelement = 6 }

    public enum PickBoxStyle { Crossing = 0, Enclosing = 1, Directional = 2 }

    public interface ISelectionFilter
    {
        bool AllowElement(Element elem);
        bool AllowReference(Reference reference, XYZ position);
    }

    public class PickedBox
    {
        public PickedBox(XYZ min, XYZ max) { Min = min; Max = max; }
        public XYZ Min { get; }
        public XYZ Max { get; }
    }

    public class Selection
    {
        readonly UIDocument uidoc;
        List<ElementId> selected = new List<ElementId>();
        internal Selection(UIDocument uidoc) { this.uidoc = uidoc; }
        Document Doc => uidoc.Document;

        public ICollection<ElementId> GetElementIds() => selected.ToList();
        public void SetElementIds(ICollection<ElementId> elementIds) => selected = elementIds.ToList();

        public Reference PickObject(ObjectType objectType) => PickObject(objectType, null, null);
        public Reference PickObject(ObjectType objectType, string statusPrompt) => PickObject(objectType, null, statusPrompt);
        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter) => PickObject(objectType, selectionFilter, null);
        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
        {
            while (true)
            {
                PickInput pick = Next(statusPrompt, p => p.IsElement);
                Reference r = Accept(pick, objectType, selectionFilter);
                if (r != null) return r;
            }
        }

        public IList<Reference> PickObjects(ObjectType objectType) => PickObjects(objectType, null, null);
        public IList<Reference> PickObjects(ObjectType objectType, string statusPrompt) => PickObjects(objectType, null, statusPrompt);
        public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter selectionFilter) => PickObjects(objectType, selectionFilter, null);
        public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
        {
            // One rectangle, or the run of elements at the head of the queue, then "Finish".
            PickInput first = Next(statusPrompt, p => p.IsElement || p.IsRectangle);
            if (first.IsRectangle) return InBox(first.Point, first.Point2, selectionFilter).Select(e => new Reference(e)).ToList();
            return Run(first, statusPrompt).Select(p => Accept(p, objectType, selectionFilter)).Where(r => r != null)
                .GroupBy(r => r.ElementId.IntegerValue).Select(g => g.First()).ToList();
        }

        public XYZ PickPoint() => PickPoint(null);
        public XYZ PickPoint(string statusPrompt)
        {
            XYZ point = Next(statusPrompt, p => p.IsPoint).Point;
            Hover(point);
            return point;
        }

        void Hover(XYZ point)
        {
            View view = Doc.ActiveView;
            UIView ui = uidoc.GetOpenUIViews().FirstOrDefault();
            if (ui == null) return;
            Rectangle r = ui.GetWindowRectangle();
            IList<XYZ> zoom = ui.GetZoomCorners();
            double scale = (r.Right - r.Left) / (zoom[1] - zoom[0]).DotProduct(view.RightDirection);
            XYZ d = point - zoom[0];
            var screen = new System.Drawing.Point(r.Left + (int)System.Math.Round(d.DotProduct(view.RightDirection) * scale), r.Bottom - (int)System.Math.Round(d.DotProduct(view.UpDirection) * scale));
            Forms.Form form = Forms.Application.OpenForms.Cast<Forms.Form>().LastOrDefault(f => f.Visible && f.Bounds.Contains(screen));
            if (form == null) return;
            Forms.Cursor.Position = screen;
            Forms.Application.DoEvents();
            System.Drawing.Point client = form.PointToClient(screen);
            typeof(Forms.Control).GetMethod("OnMouseMove", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { new Forms.MouseEventArgs(Forms.MouseButtons.None, 0, client.X, client.Y, 0) });
            Forms.Application.DoEvents();
        }

        public IList<Element> PickElementsByRectangle() => PickElementsByRectangle(null, null);
        public IList<Element> PickElementsByRectangle(string statusPrompt) => PickElementsByRectangle(null, statusPrompt);
        public IList<Element> PickElementsByRectangle(ISelectionFilter selectionFilter) => PickElementsByRectangle(selectionFilter, null);
        public IList<Element> PickElementsByRectangle(ISelectionFilter selectionFilter, string statusPrompt)
        {
            // A rectangle, two points in a row, or a run of elements (as if they were what the rectangle caught).
            PickInput first = Next(statusPrompt, p => p.IsElement || IsCorners(p));
            if (first.IsElement)
                return Run(first, statusPrompt).Select(p => Doc.GetElement(p.Id)).Where(e => e != null && (selectionFilter == null || selectionFilter.AllowElement(e))).Distinct().ToList();
            return InBox(first.Point, SecondCorner(first, statusPrompt), selectionFilter);
        }

        public PickedBox PickBox(PickBoxStyle style) => PickBox(style, null);
        public PickedBox PickBox(PickBoxStyle style, string statusPrompt)
        {
            PickInput first = Next(statusPrompt, IsCorners);
            return new PickedBox(first.Point, SecondCorner(first, statusPrompt));
        }

        // A box is a queued rectangle, or two points in a row (the head of the queue and the pick after it).
        static bool IsCorners(PickInput head) => head.IsRectangle || head.IsPoint && UIHost.Picks.Count > 1 && UIHost.Picks.ElementAt(1).IsPoint;
        static XYZ SecondCorner(PickInput first, string prompt) => first.IsRectangle ? first.Point2 : Next(prompt, p => p.IsPoint).Point;

        // The first answer and the elements queued right after it (the picks before "Finish").
        static IEnumerable<PickInput> Run(PickInput first, string prompt)
        {
            yield return first;
            while (UIHost.Picks.Count > 0 && UIHost.Picks.Peek().IsElement) yield return Next(prompt, p => true);
        }

        static PickInput Next(string prompt, System.Func<PickInput, bool> fits)
        {
            // a pick runs Revit's message loop: WinForms idles once before the prompt is answered (a modeless window shown
            // before the pick gets its idle turn)
            Forms.Application.RaiseIdle(System.EventArgs.Empty);
            if (UIHost.Picks.Count == 0 || !fits(UIHost.Picks.Peek()))
            {
                if (UIHost.Picks.Count > 0) UIHost.Picks.Dequeue();
                UIHost.Log("[pick] " + prompt + " -> Esc");
                throw new Autodesk.Revit.Exceptions.OperationCanceledException("The user aborted the pick operation.");
            }
            PickInput pick = UIHost.Picks.Dequeue();
            UIHost.Log("[pick] " + prompt + " -> " + pick);
            return pick;
        }

        Reference Accept(PickInput pick, ObjectType objectType, ISelectionFilter filter)
        {
            Element e = Doc.GetElement(pick.Id);
            if (e == null) { UIHost.Log("[pick] no element " + pick.Id.IntegerValue + ", skipped"); return null; }
            var r = new Reference(e);
            if (pick.Point != null) r.GlobalPoint = pick.Point;
            bool allowed = filter == null || filter.AllowElement(e) && (objectType == ObjectType.Element || filter.AllowReference(r, pick.Point));
            if (!allowed) UIHost.Log("[pick] element " + pick.Id.IntegerValue + " refused by the filter, skipped");
            return allowed ? r : null;
        }

        IList<Element> InBox(XYZ a, XYZ b, ISelectionFilter filter)
        {
            double x0 = System.Math.Min(a.X, b.X), x1 = System.Math.Max(a.X, b.X), y0 = System.Math.Min(a.Y, b.Y), y1 = System.Math.Max(a.Y, b.Y);
            View view = Doc.ActiveView;
            var found = new List<Element>();
            foreach (Element e in new FilteredElementCollector(Doc).WhereElementIsNotElementType())
            {
                BoundingBoxXYZ box = e.get_BoundingBox(view);
                if (box == null || e is View) continue;
                bool inside = box.Min.X >= x0 && box.Max.X <= x1 && box.Min.Y >= y0 && box.Max.Y <= y1;
                if (inside && (filter == null || filter.AllowElement(e))) found.Add(e);
            }
            return found;
        }
    }
}
