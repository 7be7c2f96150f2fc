/*
 * Copies text notes by dragging. Selected elements are filtered to text notes, and the center of
 * each note's bounding box in the active view is recorded. After a base point is picked, XTextsJig
 * previews the notes moving with the cursor. The offset from the base point to the dropped point
 * is then applied to each note's Coord. One transaction creates new notes with the same text and
 * type, and the originals stay.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;

//20210321 拖动文字
namespace TelviNex
{
    [Regeneration(RegenerationOption.Manual)]
    [Transaction(TransactionMode.Manual)]
    public class JigTexts : IExternalCommand
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Result Execute(ExternalCommandData cmdData, ref string message, ElementSet elements)
        {
            //用户界面文档,当前活动文档
            UIDocument uidoc = cmdData.Application.ActiveUIDocument;
            ViewAssist.ViewValidating(uidoc.Document, uidoc.ActiveView);

            //要拖动的文字
            XYZ point = null;
            // These two lists stay parallel: entry i of locations is the box center of entry i of
            // textNotes.
            var textNotes = new List<TextNote>();
            var locations = new List<XYZ>();
            try
            {
                IList<Reference> refElements = uidoc.Selection.PickObjects(
                    ObjectType.Element);

                foreach (var item in refElements)
                {
                    if (uidoc.Document.GetElement(item) is TextNote tn)
                    {
                        var bb1 = tn.get_BoundingBox(uidoc.ActiveView);
                        // The center is Min plus half the diagonal, so Min (0,0,0) and Max (4,2,0)
                        // give (2,1,0).
                        var loc1 = bb1.Min + (bb1.Max - bb1.Min) / 2;

                        textNotes.Add(tn);
                        locations.Add(loc1);
                    }
                }
                point = uidoc.Selection.PickPoint("选择要拖动的基点");
            }
            catch
            {
                return Result.Succeeded;
            }

            XTextsJig xTextsJig = new XTextsJig(uidoc);

            var move = xTextsJig.DragTexts(textNotes, locations, point, "输入起始点");

            if (move == null)
            {
                xTextsJig.Dispose();
                return Result.Succeeded;
            }

            //拖动获得的插入点和要拷贝的基点的矢量
            Transform T = Transform.CreateTranslation(move - point);

            Transaction trans = new Transaction(uidoc.Document);

            trans.Start("复制文字");

            foreach (var textNote in textNotes)
            {
                //根据偏移矢量复制原文字
                var move1 = T.OfPoint(textNote.Coord);

                // Only the text and the note type are carried over to the copy.
                TextNote.Create(uidoc.Document, uidoc.ActiveView.Id, move1, textNote.Text, textNote.TextNoteType.Id);
            }
            trans.Commit();

            xTextsJig.Dispose();

            return Result.Succeeded;
        }
    }
}
