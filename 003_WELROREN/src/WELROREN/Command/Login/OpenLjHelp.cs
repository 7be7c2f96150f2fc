/*
 * Revit external command whose Execute reports success immediately; it ignores commandData,
 * message and elements and starts no transaction of its own.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows.Forms;
using WELROREN.DataModel;
using System.Runtime.CompilerServices;

namespace WELROREN.Command.Login
{
	[Transaction(TransactionMode.Manual)]
	public class OpenLjHelp : IExternalCommand
	{
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Result Execute(
		ExternalCommandData commandData,
		ref string message,
		ElementSet elements)
		{
            return Result.Succeeded;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public OpenLjHelp() {}

    }
 

}
