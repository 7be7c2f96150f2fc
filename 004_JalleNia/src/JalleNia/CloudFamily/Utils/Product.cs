// Written from its callers (001 MenuApp/MenuTool, 003, 004): where the add-in is installed and where it keeps
// its data. Every folder is worked out from the folder holding the installed assemblies; the build lays that
// folder out (all assemblies side by side, the shipped data under Data).
using System;
using System.Collections.Generic;
using System.IO;

namespace JalleNia.CloudFamily.Utils
{
    public static class Product
    {
        /// <summary>
        /// The folder holding the assemblies, ending with a separator (callers write InstallLocation + "Data").
        /// CodeBase is where the assembly was installed, also when the loader runs a shadow copy.
        /// </summary>
        public static string InstallLocation => Path.GetDirectoryName(new Uri(typeof(Product).Assembly.CodeBase).LocalPath) + Path.DirectorySeparatorChar;
        public static string BinLocation => InstallLocation;
        public static string DataLocation => Path.Combine(InstallLocation, "Data");
        public static string ResLocation => Path.Combine(DataLocation, "Res");
        public static string DefaultConfigFile => Path.Combine(DataLocation, "Default.ini");
        public static string WorkingConfigFile => Path.Combine(DataLocation, "Setting.ini");
        public static string FamilyLocation => Path.Combine(DataLocation, "Family");
        public static string FamilyImageLocation => Path.Combine(DataLocation, "FamilyImage");
        /// <summary>The family library's folder under FamilyLocation.</summary>
        public static string FamilyName => "JalleNia";
        public static string UserDataLocation => Path.Combine(InstallLocation, "UserData");
        /// <summary>The user database (SQLiteTool(int) opens it as its data source; it holds LocationInfo).</summary>
        public static string UserDbDir => Path.Combine(DataLocation, "User.db");

        /// <summary>
        /// The names of the add-in manifests shipped in the install folder.
        /// </summary>
        public static List<string> GetSourceAddInFile()
        {
            List<string> names = new List<string>();
            foreach (string file in Directory.GetFiles(InstallLocation, "*.addin"))
            {
                names.Add(Path.GetFileName(file));
            }
            return names;
        }
    }
}
