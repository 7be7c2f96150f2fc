/*
 * Opens the user-center web page for the current user through the system's handler for the URL,
 * building the address from the host given by UrlManage.GetPerson and the user's descCode.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows.Forms;
using WELROREN.DataModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using WELROREN.Command.FormCmd;
using JalleNia.CloudFamily.DataModel;
using JalleNia.CloudFamily.Utils;
using WELROREN.Command.Account;
using JalleNia.CloudFamily; 

namespace WELROREN.Command.Login
{
    [Transaction(TransactionMode.Manual)]
    public class OpenUserCenter : IExternalCommand
    {

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Result Execute(
        ExternalCommandData commandData,
        ref string message,
        ElementSet elements)
        {
            LoginUser LUser = CommonHelp.GetUserTime(true);
            string navUrl = string.Format(@"http://{0}/web/usercenter", JalleNia.Until.UrlManage.GetPerson());
            navUrl += LUser.descCode;
            System.Diagnostics.Process.Start(navUrl);
            return Result.Succeeded;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public OpenUserCenter() {}

    }

}
