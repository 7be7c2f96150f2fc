// Stand-in plumbing (no Revit counterpart): the state the host shares with Autodesk.Revit.UI — the pick queue that
// answers Selection's prompts, the log TaskDialog and the picks print to, raised external events, registered panes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RevitAPIUI
{
    // One queued user answer: an element (optionally with the point clicked on it), a point, or a rectangle (Point, Point2).
    public class PickInput
    {
        public ElementId Id { get; set; }
        public XYZ Point { get; set; }
        public XYZ Point2 { get; set; }
        public bool IsElement => Id != null;
        public bool IsPoint => Id == null && Point != null && Point2 == null;
        public bool IsRectangle => Point2 != null;

        // "123" element, "123@x,y,z" element clicked at a point, "x,y,z" point, "x,y,z:x,y,z" rectangle; millimetres,
        // as in the model file (the API's points are in feet).
        public static PickInput Parse(string text)
        {
            XYZ P(string s)
            {
                double[] v = s.Split(',').Select(t => double.Parse(t, CultureInfo.InvariantCulture) / 304.8).ToArray();
                if (v.Length != 3) throw new FormatException("a point is x,y,z: " + s);
                return new XYZ(v[0], v[1], v[2]);
            }
            string[] at = text.Split('@');
            if (at.Length == 2) return new PickInput { Id = new ElementId(int.Parse(at[0])), Point = P(at[1]) };
            if (int.TryParse(text, out int id)) return new PickInput { Id = new ElementId(id) };
            string[] two = text.Split(':');
            return two.Length == 2 ? new PickInput { Point = P(two[0]), Point2 = P(two[1]) } : new PickInput { Point = P(text) };
        }

        static string Mm(XYZ p) => string.Join(",", new[] { p.X, p.Y, p.Z }.Select(v => Math.Round(v * 304.8, 3).ToString(CultureInfo.InvariantCulture)));
        public override string ToString() => IsElement ? "element " + Id.IntegerValue + (Point != null ? " at " + Mm(Point) : "") : IsRectangle ? "rectangle " + Mm(Point) + " : " + Mm(Point2) : "point " + Mm(Point);
    }

    public static class UIHost
    {
        public static TextWriter Out { get; set; } = Console.Out;
        public static Queue<PickInput> Picks { get; } = new Queue<PickInput>();
        public static List<string> TaskDialogs { get; } = new List<string>();
        public static List<ExternalEvent> RaisedEvents { get; } = new List<ExternalEvent>();
        public static Dictionary<Guid, DockablePane> Panes { get; } = new Dictionary<Guid, DockablePane>();
        internal static Dictionary<Document, UIDocument> UIDocuments { get; } = new Dictionary<Document, UIDocument>();
        public static Document ActiveDocument { get; set; }

        public static void Log(string line) => Out.WriteLine(line);

        public static void Enqueue(params string[] picks)
        {
            foreach (string p in picks) Picks.Enqueue(PickInput.Parse(p));
        }

        // Runs the handlers of the external events raised so far, as Revit does when it next idles.
        public static int RunRaisedEvents(UIApplication app)
        {
            int n = 0;
            while (RaisedEvents.Count > 0)
            {
                ExternalEvent e = RaisedEvents[0];
                RaisedEvents.RemoveAt(0);
                e.IsPending = false;
                Log("[ExternalEvent] " + e.Handler.GetName());
                e.Handler.Execute(app);
                n++;
            }
            return n;
        }

        public static void Reset()
        {
            Picks.Clear(); TaskDialogs.Clear(); RaisedEvents.Clear(); Panes.Clear(); UIDocuments.Clear(); ActiveDocument = null;
            Autodesk.Windows.ComponentManager.Ribbon.Tabs.Clear();
        }
    }
}
