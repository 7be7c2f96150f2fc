/*
 * Logs the current user out: it reports the logout to the server through an HTTP request built
 * from the stored user name, then calls LoginManage.LoginOut to end the local session.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows.Forms;
using WELROREN.Command.FormCmd;
using WELROREN.Command.Account;
using JalleNia.CloudFamily.Command;
using JalleNia.Until;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.DataModel;
using System.Runtime.CompilerServices;
using JalleNia.CloudFamily;

namespace WELROREN.Command.Login
{
    [Transaction(TransactionMode.Manual)]
    public class LoginOutCmd : IExternalCommand
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            LoginUser LUser = CommonHelp.GetUserTime(true);
            // The base URL is concatenated before string.Format runs, so only the user name fills
            // {0}, and any brace inside the base URL would be read as a format item.
            string url = string.Format(UrlManage.GetBaseUrl() + "loginLogout?userName={0}&logoutType=02", LUser.Name);
            string result = CommonHelp.getHtml(url);          
            LoginManage.LoginOut();
            return Result.Succeeded;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LoginOutCmd() {}
    }

}
