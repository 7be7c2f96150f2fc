// Written from its caller (MenuApp.OnShutdown): finds the installed Revit product that is running this add-in,
// the one installed in the running Revit's folder (the application base); null when none is.
using System;
using System.IO;
using System.Linq;
using Autodesk.RevitAddIns;

namespace JalleNia.CloudFamily.MainPortal
{
    public static class InitHelper
    {
        public static RevitProduct GetToStartedProduct()
        {
            string revitFolder = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory).TrimEnd(Path.DirectorySeparatorChar);
            return RevitProductUtility.GetAllInstalledRevitProducts().FirstOrDefault(p => string.Equals(
                Path.GetFullPath(p.InstallLocation).TrimEnd(Path.DirectorySeparatorChar), revitFolder, StringComparison.OrdinalIgnoreCase));
        }
    }
}
