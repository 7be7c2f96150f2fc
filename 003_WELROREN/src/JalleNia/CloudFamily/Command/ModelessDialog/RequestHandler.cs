/*
 * Revit external event handler that, when the event runs, adds one straight wall to the active
 * document on the first level the collector returns, all inside a single transaction.
 */
namespace JalleNia.CloudFamily.Command.ModelessDialog
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using System.Linq;
    using System.Runtime.CompilerServices;

    public class RequestHandler : IExternalEventHandler
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Execute(UIApplication app)
        {            
            Document doc = app.ActiveUIDocument.Document;
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            // First throws if the document has no level.
            Level TheLevel = collector.OfClass(typeof(Level)).First() as Level;
            Transaction T = new Transaction(doc, "Drew 10ft Wall");
            T.Start();
            // Revit measures in feet internally, so this line from the origin along X is ten feet
            // long.
            Line WallLoc = Line.CreateBound(new XYZ(0, 0, 0), new XYZ(10, 0, 0));
            // False makes the wall non-structural.
            Wall.Create(doc, WallLoc, TheLevel.Id, false);
            T.Commit();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetName() =>
            "OneButtonRequestInModelessDialog";

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RequestHandler()
        {
        }
    }
}
