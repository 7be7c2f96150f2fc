// Stands in for the sign-in command that cmdCreateVerMepCurve and cmdRemote run after a refused licence
// check. The sign-in asks the vendor's server, which is not here, so this stand-in signs nobody in: it
// refuses and stores no login.
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace WELROREN.Command.Login
{
    [Transaction(TransactionMode.Manual)]
    public class LoginCmd : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            message = "Sign-in server not available: no login stored.";
            return Result.Failed;
        }
    }
}
