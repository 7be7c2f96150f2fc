/*
 * Revit external command that shows the About form modally and reports success once the user
 * closes it.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows.Forms;
using WELROREN.DataModel;
using WELROREN.Command.FormCmd;
using System.Runtime.CompilerServices;
using WELROREN.Command.Account;

namespace WELROREN.Command.Login
{
	[Transaction(TransactionMode.Manual)]
    public class OpenAbout : IExternalCommand
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Result Execute(
        ExternalCommandData commandData,
        ref string message,
        ElementSet elements)
        {
            FormAbout form = new FormAbout();
            // ShowDialog blocks until the form closes, so Execute does not return to Revit while
            // the dialog is open.
            form.ShowDialog();        
            return Result.Succeeded;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public OpenAbout() {}
    }
}
