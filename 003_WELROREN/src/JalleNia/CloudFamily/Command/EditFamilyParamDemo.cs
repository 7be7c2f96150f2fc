/*
 * Lets the user pick an element and opens the family behind its type for editing. It removes the
 * first parameter listed by that family's FamilyManager, loads the edited family back into the
 * project, and then prompts the user to place an instance of the picked type. The removal is
 * committed in the family document's own transaction before LoadFamily is called.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using JalleNia.CloudFamily.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalleNia.CloudFamily.Command
{
	[Transaction(TransactionMode.Manual)]
	public class EditFamilyParamDemo : IExternalCommand
	{
		public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
		{

			Autodesk.Revit.UI.UIDocument uidoc = commandData.Application.ActiveUIDocument;
			Document familyDocument;
			Autodesk.Revit.DB.Document doc = uidoc.Document;
			Autodesk.Revit.DB.Reference pickedRef= uidoc.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element);
			Element selection1 = doc.GetElement(pickedRef);
			ElementId element = selection1.GetTypeId();
			// Elements whose type is not a FamilySymbol, such as elements of system families, give
			// null here and end the command with Failed.
			FamilySymbol symbolToCopy =doc.GetElement(element) as FamilySymbol;
			if (symbolToCopy == null)
			{
				message = "The selected element is not a family instance.";
				return Result.Failed;
			}
			// EditFamily returns a separate document for the family, and edits made to it reach
			// the project only through the LoadFamily call below.
			familyDocument= doc.EditFamily(symbolToCopy.Family);
			FamilyManager familyManager1 = familyDocument.FamilyManager;
			IList<FamilyParameter> parameters1 = familyManager1.GetParameters();
			// Shows the name of the parameter that is about to be removed.
			TaskDialog.Show("aaa", parameters1.First().Definition.Name);

			Transaction transaction = new Transaction(familyDocument, " RenameParameter");
			transaction.Start();
			// The removal sits inside a subtransaction nested in the outer transaction on the
			// family document, and both must be committed before the family can be loaded back.
			SubTransaction subTransaction = new SubTransaction(familyDocument);
			subTransaction.Start();
			//remove parameters  
			familyManager1.RemoveParameter(parameters1.First());
			subTransaction.Commit();
			transaction.Commit();
			//reload then  reload over will remove loaded parameters of family in project file when reload method called  
			Family family = familyDocument.LoadFamily(doc, new FamilyLoadOptions());
			//then must be subTransaction out of reload,in order make "autodesk.revit.exceptions.invalidoperationexception :can't append on open transaction" 
			uidoc.PromptForFamilyInstancePlacement(symbolToCopy);

            return Result.Succeeded;
		}
        /// <summary>
        /// Opens the family of the element's type and adds a type (non-instance) text parameter in
        /// the analytical model group. The two constant parts join to the name Parameter_666. It
        /// then loads the changed family into doc1 with a new FamilyLoadOptions. The element is
        /// expected to be a FamilyInstance.
        /// </summary>
        private void AddParameterToFamily(Document doc, Document doc1, Element element)
        {
            const string text = "Parameter_" + "666";
            FamilyInstance familyInstance = element as FamilyInstance;
            //Symbol = element Type


            Document document = doc.EditFamily(familyInstance.Symbol.Family);


            using (Transaction transaction = new Transaction(doc, " "))
            {
                transaction.Start();

                string parameterName = text;
                document.FamilyManager.AddParameter(parameterName, BuiltInParameterGroup.PG_ANALYTICAL_MODEL, ParameterType.Text, false);

                transaction.Commit();


            }

            Family family = document.LoadFamily(doc1, new Utils.FamilyLoadOptions());

        }

    }
}
