/*
 * Opens the current user's personal-info web page: the user from CommonHelp.GetUserTime supplies
 * descCode, UrlManage.GetPerson supplies the host, and Process.Start hands the resulting address
 * to the shell.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI.Events;
using ICSharpCode.SharpZipLib.Zip;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using WELROREN.Command.FormCmd;
using WELROREN.DataModel;
using MessageBox = System.Windows.Forms.MessageBox;
using JalleNia.Until;
using JalleNia.CloudFamily.DataModel;
using JalleNia.CloudFamily.Utils;
using WELROREN.Command.Account;
using JalleNia.CloudFamily;
using Point = System.Drawing.Point;

namespace WELROREN.Command.Login
{
    [Transaction(TransactionMode.Manual)]
    public class OpenVJ : IExternalCommand
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            LoginUser LUser = CommonHelp.GetUserTime(true);
            string navUrl = string.Format(@"http://{0}/webui/personalInfo", UrlManage.GetPerson());            
            navUrl += LUser.descCode;
            // Process.Start returns once the shell has been handed the URL, so Execute reports
            // success without waiting for the page to load.
            System.Diagnostics.Process.Start(navUrl);            
            return Result.Succeeded;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public OpenVJ() {}
    }

}
