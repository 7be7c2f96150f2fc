/*
 * Places one structural beam along a fixed 20-foot line on the Y axis, using the first structural
 * framing type in the document and the level of the active view. It returns Failed, with a message
 * or a dialog, when no framing type is loaded or the active view has no level. Both checks happen
 * before any transaction is opened.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;

namespace JalleNia.CloudFamily.Command
{
    [Transaction(TransactionMode.Manual)]
    public class CreateBeamDemo : IExternalCommand
    {
        public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            Autodesk.Revit.UI.UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Autodesk.Revit.DB.Document doc = uidoc.Document;

            //获取结构梁族
            FilteredElementCollector filteredElementCollector = new FilteredElementCollector(doc);
            // The category filter returns both types and placed instances, so the loop casts each
            // element and stops at the first FamilySymbol. If the loop finds none, beamFamily ends
            // up null.
            filteredElementCollector.OfCategory(BuiltInCategory.OST_StructuralFraming);
            FamilySymbol beamFamily = null;
            foreach (Element element in filteredElementCollector)
            {
                beamFamily = element as FamilySymbol;
                if (beamFamily != null)
                {
                    break;
                }
            }

            if (beamFamily == null)
            {
                message = "No structural framing family is loaded in the project.";
                return Autodesk.Revit.UI.Result.Failed;
            }

            Curve curve = Line.CreateBound(new XYZ(0, 0, 0), new XYZ(0, 20, 0));

            // GenLevel is null for views that are not tied to a level, such as 3D views or
            // sections.
            Level level = doc.ActiveView.GenLevel;
            if (level == null)
            {
                TaskDialog.Show("试图无法创建", "不能再标高无法正常显示");
                return Autodesk.Revit.UI.Result.Failed;
            }

            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("创建梁");
                // A symbol must be active before instances of it can be placed, and activation
                // changes the document, so it is done inside the transaction.
                if (!beamFamily.IsActive) beamFamily.Activate();
                doc.Create.NewFamilyInstance(curve, beamFamily, level, StructuralType.Beam);
                transaction.Commit();
            }
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }

}
