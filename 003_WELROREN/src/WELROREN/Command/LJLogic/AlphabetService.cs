// Written from its only caller (LogicTagMark's pipe tagging, "针对管道破拆处理": the handling of broken pipe
// runs). Runs broken by the drawing carry one letter in their Mark on both sides of the break; before tags are
// placed the service stops further automatic breaking and indexes the lettered pipes of the active view, and it
// indexes them again once tagging has changed the view. Nothing else in the project reads the index.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;

namespace WELROREN.Command.LJLogic
{
    public class AlphabetService
    {
        private readonly Document doc;

        public AlphabetService(Document doc)
        {
            this.doc = doc;
        }

        /// <summary>False once DisactiveAutoBreak ran: tagging must not break runs further.</summary>
        public bool AutoBreak { get; private set; } = true;

        /// <summary>Pipes of the active view by the single letter in their Mark.</summary>
        public Dictionary<string, List<ElementId>> AlphabetDict { get; } = new Dictionary<string, List<ElementId>>();

        public void DisactiveAutoBreak()
        {
            AutoBreak = false;
        }

        public void CreateAlphabetDict()
        {
            AlphabetDict.Clear();
            foreach (Pipe pipe in new FilteredElementCollector(doc, doc.ActiveView.Id).OfClass(typeof(Pipe)).Cast<Pipe>())
            {
                string mark = pipe.get_Parameter(BuiltInParameter.ALL_MODEL_MARK)?.AsString();
                if (string.IsNullOrEmpty(mark) || mark.Length != 1 || !char.IsLetter(mark[0]))
                    continue;
                if (!AlphabetDict.TryGetValue(mark, out List<ElementId> ids))
                    AlphabetDict[mark] = ids = new List<ElementId>();
                ids.Add(pipe.Id);
            }
        }
    }
}
