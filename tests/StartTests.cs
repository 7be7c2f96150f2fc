// The start: RevitHost loads the shipped manifest from the install folder (this output folder) and runs 001's MenuApp.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.RevitAddIns;
using JalleNia.CloudFamily.ExternalApplication;
using RevitHost;
using Xunit;
using static TestSupport;

[Collection("RevitHost")]
public class StartTests
{
    static readonly string Install = AppDomain.CurrentDomain.BaseDirectory;

    static Host StartHost()
    {
        var host = new Host(new StringWriter());
        host.Start(Path.Combine(Install, "JalleNia.addin"));
        return host;
    }

    [Fact]
    public void StartupMakesTheTempFoldersAndShutdownRemovesThemAndTheInstalledManifest()
    {
        Host host = StartHost();
        // beside the folder MenuApp's assembly runs from (a shadow copy's, when the test runner makes one)
        string tempImage = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(typeof(MenuApp).Assembly.Location)), "TempImage");
        Assert.True(Directory.Exists(tempImage));
        string addInFolder = RevitProductUtility.GetAllInstalledRevitProducts()[0].AllUsersAddInFolder;
        Directory.CreateDirectory(addInFolder);
        string installed = Path.Combine(addInFolder, "JalleNia.addin");
        File.Copy(Path.Combine(Install, "JalleNia.addin"), installed, true);

        host.Shutdown();

        Assert.False(Directory.Exists(tempImage));
        Assert.False(File.Exists(installed));
    }

    [Fact]
    public void OpeningMovesWithItsPipe()
    {
        Host host = StartHost();
        Document doc = host.OpenModel(Data("Openings", "shift.txt"));
        // cmdCreateOpening's logic (behind its licence check) sleeves both pipes where they cross wall 1030, 管线移位 ticked.
        OpeningTests.Sleeve(host, "1030");
        List<FamilyInstance> sleeves = doc.HostChanges.Added.OfType<FamilyInstance>().ToList();
        XYZ At(FamilyInstance sleeve) => ((LocationPoint)sleeve.Location).Point;
        FamilyInstance moved = sleeves.Single(s => At(s).IsAlmostEqualTo(Mm(3000, 0, 1000)));
        FamilyInstance kept = sleeves.Single(s => At(s).IsAlmostEqualTo(Mm(3000, 1500, 1000)));

        // Pipe 1001 shifted sideways twice: the second shift counts from where the first left it.
        foreach (double y in new[] { 500.0, 1000.0 })
            using (var t = new Transaction(doc, "shift the pipe"))
            {
                t.Start();
                ElementTransformUtils.MoveElement(doc, new ElementId(1001), Mm(0, 500, 0));
                t.Commit();
                Assert.True(At(moved).IsAlmostEqualTo(Mm(3000, y, 1000)));
            }

        Assert.True(At(kept).IsAlmostEqualTo(Mm(3000, 1500, 1000)));
        host.Shutdown();
    }
}
