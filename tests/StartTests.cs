// The start: RevitHost loads the shipped manifest from the install folder (this output folder) and runs 001's MenuApp.
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.RevitAddIns;
using JalleNia.CloudFamily.ExternalApplication;
using JalleNia.CloudFamily.Utils;
using RevitHost;
using Xunit;

/// <summary>
/// Tests in the "RevitHost" xUnit collection never run in parallel with one another, so only one
/// test at a time starts and shuts down the host.
/// </summary>
[Collection("RevitHost")]
public class StartTests
{
    /// <summary>
    /// Both the manifest and the example model are resolved against this folder.
    /// </summary>
    static readonly string Install = AppDomain.CurrentDomain.BaseDirectory;

    static Host StartHost()
    {
        // The host writes its output to an in-memory writer that the tests never read.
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
        // The first installed product's all-users add-in folder is created if it is missing, and
        // the manifest is copied there with overwrite on, so a leftover copy from an earlier run
        // does not make the copy fail.
        string addInFolder = RevitProductUtility.GetAllInstalledRevitProducts()[0].AllUsersAddInFolder;
        Directory.CreateDirectory(addInFolder);
        string installed = Path.Combine(addInFolder, "JalleNia.addin");
        File.Copy(Path.Combine(Install, "JalleNia.addin"), installed, true);

        // Shutdown must remove both the temp image folder and this installed manifest copy.
        host.Shutdown();

        Assert.False(Directory.Exists(tempImage));
        Assert.False(File.Exists(installed));
    }

    [Fact]
    public void OpeningMovesWithItsPipe()
    {
        Host host = StartHost();
        // In this example model, element 100 is the pipe and element 200 is the opening.
        Document doc = host.OpenModel(Path.Combine(Install, "examples", "Start.model"));
        Element pipe = doc.GetElement(new ElementId(100));
        Element opening = doc.GetElement(new ElementId(200));
        Line line = (Line)((LocationCurve)pipe.Location).Curve;
        // The same GUID keys both the write and the later read of the pipe's extensible data.
        var holeGuid = new Guid("05F4DF3D-255D-4CE2-9C6D-3F142A37FA93");
        using (var t = new Transaction(doc, "link the opening"))
        {
            t.Start();
            // The record stores the pipe's two endpoints and the linked element ids, each followed
            // by a semicolon.
            RevitHelper.WriteExtData(pipe, new Dictionary<string, string>
            {
                { "ptStart", CommonHelp.XYZToString(line.GetEndPoint(0)) },
                { "ptEnd", CommonHelp.XYZToString(line.GetEndPoint(1)) },
                { "strElems", "200;" }
            }, holeGuid);
            t.Commit();
        }
        XYZ before = ((LocationPoint)opening.Location).Point;

        using (var t = new Transaction(doc, "move the pipe"))
        {
            t.Start();
            // After this move of 2 along Y, the opening must shift by the same offset, and the
            // stored start point must become the old start plus (0, 2, 0).
            ElementTransformUtils.MoveElement(doc, pipe.Id, new XYZ(0, 2, 0));
            t.Commit();
        }

        Assert.True(((LocationPoint)opening.Location).Point.IsAlmostEqualTo(before + new XYZ(0, 2, 0)));
        Assert.Equal(CommonHelp.XYZToString(line.GetEndPoint(0) + new XYZ(0, 2, 0)), RevitHelper.GetExtData(pipe, holeGuid)["ptStart"]);
        host.Shutdown();
    }
}
