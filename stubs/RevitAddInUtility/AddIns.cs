// Stands in for RevitAddInUtility.dll (Autodesk.RevitAddIns): the one "installed" Revit is the host itself, its add-in
// folders lie under the host's folder (HostFolder), never under a system folder; manifests are read from their XML.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.RevitAddIns
{
    /// <summary>
    /// Each call to GetAllInstalledRevitProducts builds one Revit 2020 product from the current
    /// HostFolder, so setting HostFolder first moves every folder it reports. A manifest keeps only
    /// AddIn elements whose trimmed Type is Application or Command; missing child elements give
    /// empty strings, and an AddInId that is not a GUID gives Guid.Empty.
    /// </summary>
    public enum RevitVersion { Unknown, Revit2011, Revit2012, Revit2013, Revit2014, Revit2015, Revit2016, Revit2017, Revit2018, Revit2019, Revit2020, Revit2021 }

    public class RevitProduct
    {
        public string Name { get; set; }
        public RevitVersion Version { get; set; }
        public string InstallLocation { get; set; }
        public string AllUsersAddInFolder { get; set; }
        public string CurrentUserAddInFolder { get; set; }
    }

    public static class RevitProductUtility
    {
        public static string HostFolder { get; set; } = AppDomain.CurrentDomain.BaseDirectory;

        public static List<RevitProduct> GetAllInstalledRevitProducts() => new List<RevitProduct>
        {
            new RevitProduct
            {
                Name = "Autodesk Revit 2020", Version = RevitVersion.Revit2020, InstallLocation = HostFolder,
                AllUsersAddInFolder = Path.Combine(HostFolder, "AddIns", "AllUsers"),
                CurrentUserAddInFolder = Path.Combine(HostFolder, "AddIns", "CurrentUser")
            }
        };
    }

    public class RevitAddInApplication
    {
        public string Name { get; set; }
        public string Assembly { get; set; }
        public Guid AddInId { get; set; }
        public string FullClassName { get; set; }
        public string VendorId { get; set; }
    }

    public class RevitAddInCommand
    {
        public string Assembly { get; set; }
        public Guid AddInId { get; set; }
        public string FullClassName { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
        public string VendorId { get; set; }
    }

    public class RevitAddInManifest
    {
        public List<RevitAddInApplication> AddInApplications { get; } = new List<RevitAddInApplication>();
        public List<RevitAddInCommand> AddInCommands { get; } = new List<RevitAddInCommand>();
    }

    public static class AddInManifestUtility
    {
        public static RevitAddInManifest GetRevitAddInManifest(string manifestFile)
        {
            var manifest = new RevitAddInManifest();
            foreach (XElement e in XDocument.Load(manifestFile).Root.Elements("AddIn"))
            {
                string V(string name) => (string)e.Element(name) ?? string.Empty;
                Guid id = Guid.TryParse(V("AddInId").Trim(), out Guid g) ? g : Guid.Empty;
                string type = ((string)e.Attribute("Type") ?? string.Empty).Trim();
                if (type == "Application")
                    manifest.AddInApplications.Add(new RevitAddInApplication { Name = V("Name"), Assembly = V("Assembly").Trim(), AddInId = id, FullClassName = V("FullClassName").Trim(), VendorId = V("VendorId") });
                else if (type == "Command")
                    manifest.AddInCommands.Add(new RevitAddInCommand { Assembly = V("Assembly").Trim(), AddInId = id, FullClassName = V("FullClassName").Trim(), Text = V("Text"), Description = V("Description"), VendorId = V("VendorId") });
            }
            return manifest;
        }
    }
}
