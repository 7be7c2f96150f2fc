using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using JalleNia.CloudFamily.Utils.ConnectHelp;
using WELROREN.HVAC;
using Xunit;
using static TestSupport;

// The connect jobs on the stand-in model: the pipes the user picks are joined by a fitting whose
// connectors meet the pipe ends.
public class ConnectTests
{
    private static List<MEPCurve> Pipes(Document doc) =>
        new FilteredElementCollector(doc).OfClass(typeof(Pipe)).Cast<MEPCurve>().OrderBy(p => p.Id.IntegerValue).ToList();

    // Joins the pipes (the ducts, if there are any), in file order, as the auto-connect command does with the picked ones.
    private static FamilyInstance Connect(Document doc, PartType part)
    {
        List<Duct> ducts = new FilteredElementCollector(doc).OfClass(typeof(Duct)).Cast<Duct>().ToList();
        using (var t = new Transaction(doc, "connect"))
        {
            t.Start();
            Assert.True(ducts.Count > 0 ? new DuctConnectHelp().NewSomeConnect(ducts) : new PipeConnectHelp().NewSomeConnect(Pipes(doc).Cast<Pipe>().ToList()));
            t.Commit();
        }
        FamilyInstance fitting = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Single();
        Assert.Equal(part, ((MechanicalFitting)fitting.MEPModel).PartType);
        return fitting;
    }

    // Each pipe end at the point is joined to one of the fitting's connectors; returns how many there are.
    private static int AssertJoined(FamilyInstance fitting, XYZ at)
    {
        List<Connector> ends = new FilteredElementCollector(fitting.Document).OfClass(typeof(MEPCurve)).Cast<MEPCurve>().SelectMany(p => p.ConnectorManager.Connectors.Cast<Connector>()).Where(c => c.Origin.IsAlmostEqualTo(at)).ToList();
        Assert.All(ends, end => Assert.Contains(fitting.MEPModel.ConnectorManager.Connectors.Cast<Connector>(), c => c.IsConnectedTo(end)));
        return ends.Count;
    }

    [Fact]
    public void CollinearPipesOfTwoSizesAreJoinedByATransitionAtTheirNearEnds()
    {
        Document doc = ModelFrom("pipe start=0,0,3000 end=2000,0,3000 diameter=100\npipe start=2300,0,3000 end=5000,0,3000 diameter=50\n");
        FamilyInstance transition = Connect(doc, PartType.Transition);
        Assert.Equal(1, AssertJoined(transition, Mm(2000, 0, 3000)));
        Assert.Equal(1, AssertJoined(transition, Mm(2300, 0, 3000)));
        Assert.False(At(Pipes(doc)[0], Mm(0, 0, 3000)).IsConnected);
    }

    [Fact]
    public void PerpendicularPipesMeetingBeyondTheirEndsAreJoinedByAnElbow()
    {
        Document doc = ModelFrom("pipe start=0,0,3000 end=2000,0,3000 diameter=100\npipe start=2300,300,3000 end=2300,3000,3000 diameter=100\n");
        FamilyInstance elbow = Connect(doc, PartType.Elbow);
        Assert.Equal(1, AssertJoined(elbow, Mm(2000, 0, 3000)));
        Assert.Equal(1, AssertJoined(elbow, Mm(2300, 300, 3000)));
    }

    [Fact]
    public void PerpendicularDuctsMeetingBeyondTheirEndsAreJoinedByAnElbow()
    {
        Document doc = ModelFrom("duct start=0,0,3000 end=2000,0,3000 width=400 height=200\nduct start=2300,300,3000 end=2300,3000,3000 width=400 height=200\n");
        FamilyInstance elbow = Connect(doc, PartType.Elbow);
        Assert.Equal(1, AssertJoined(elbow, Mm(2000, 0, 3000)));
        Assert.Equal(1, AssertJoined(elbow, Mm(2300, 300, 3000)));
    }

    [Fact]
    public void AnOddDuctLeftOverAfterThePairsIsLeftAsItIs()
    {
        // Five picked ducts: the two pairs get their elbows; the fifth has no partner and stays free.
        Document doc = ModelFrom("duct start=0,0,3000 end=2000,0,3000 width=400 height=200\nduct start=2300,300,3000 end=2300,3000,3000 width=400 height=200\n" +
            "duct start=0,8000,3000 end=2000,8000,3000 width=400 height=200\nduct start=2300,8300,3000 end=2300,11000,3000 width=400 height=200\n" +
            "duct start=9000,0,3000 end=9000,3000,3000 width=400 height=200\n");
        List<Duct> ducts = new FilteredElementCollector(doc).OfClass(typeof(Duct)).Cast<Duct>().OrderBy(d => d.Id.IntegerValue).ToList();
        using (var t = new Transaction(doc, "connect"))
        {
            t.Start();
            Assert.True(new DuctConnectHelp().NewSomeConnect(ducts));
            t.Commit();
        }
        Assert.Equal(2, new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Count());
        Assert.All(ducts[4].ConnectorManager.Connectors.Cast<Connector>(), c => Assert.False(c.IsConnected));
    }

    [Fact]
    public void BranchEndingShortOfTheMainIsJoinedByATeeWhereTheMainIsCut()
    {
        Document doc = ModelFrom("pipe start=0,0,3000 end=5000,0,3000 diameter=100\npipe start=2300,300,3000 end=2300,3000,3000 diameter=50\n");
        FamilyInstance tee = Connect(doc, PartType.Tee);
        // The main is cut in two at the crossing; both halves meet the tee there.
        Assert.Equal(3, Pipes(doc).Count);
        Assert.Equal(2, AssertJoined(tee, Mm(2300, 0, 3000)));
        Assert.Equal(1, AssertJoined(tee, Mm(2300, 300, 3000)));
    }

    [Fact]
    public void SecondDuctIsSlidAlongTheReferenceLineUntilItsEndsLineUpWithTheFirst()
    {
        Document doc = ModelFrom("duct start=0,0,3000 end=0,3000,3000 width=400 height=200\nduct start=1000,500,3000 end=1000,3500,3000 width=400 height=200\n");
        List<Element> ducts = new FilteredElementCollector(doc).OfClass(typeof(Duct)).OrderBy(d => d.Id.IntegerValue).ToList();
        using (var t = new Transaction(doc, "align"))
        {
            t.Start();
            Assert.True(new ConnectHelper().AlignElement(Mm(0, 0, 3000), Mm(0, 1000, 3000), ducts));
            t.Commit();
        }
        // The first duct stays; the second moves 500 back along the line, so both run from y 0 to y 3000.
        Assert.Equal(new[] { 0.0, 3000.0, 0.0, 3000.0 }, ducts.SelectMany(d => ((Duct)d).ConnectorManager.Connectors.Cast<Connector>()).Select(c => Math.Round(c.Origin.Y * 304.8, 3)).ToArray());
        Assert.True(((Duct)ducts[1]).ConnectorManager.Lookup(0).Origin.IsAlmostEqualTo(Mm(1000, 0, 3000)));
    }

    [Fact]
    public void CableTrayTeeThatFailsIsNotReportedAsConnected()
    {
        // A main of two trays of two widths and a riser up from their joint: the vertical tee cannot be
        // made (its family is not in the model), so the connect must not report success.
        Document doc = ModelFrom("cabletray start=0,0,3000 end=2800,0,3000 width=200 height=100\ncabletray start=3200,0,3000 end=6000,0,3000 width=100 height=100\ncabletray start=3000,0,3300 end=3000,0,6000 width=200 height=100\n");
        List<Autodesk.Revit.DB.Electrical.CableTray> trays = new FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.Electrical.CableTray)).Cast<Autodesk.Revit.DB.Electrical.CableTray>().OrderBy(c => c.Id.IntegerValue).ToList();
        bool connected = false;
        using (var t = new Transaction(doc, "connect"))
        {
            t.Start();
            try { connected = new Model.CableTrayConnectHelp().NewSomeConnect(trays); }
            catch (Exception) { }
            t.RollBack();
        }
        Assert.False(connected);
    }

    [Fact]
    public void RecordedConnectorsAreReattachedAcrossASmallGapNotByDistanceFromTheOrigin()
    {
        // A 1 mm gap at 5 m from the origin is joined; ends 1 m apart, 100 m out, are not.
        Document doc = ModelFrom("pipe start=0,0,3000 end=5000,0,3000 diameter=100\npipe start=5001,0,3000 end=8000,0,3000 diameter=100\n" +
            "pipe start=0,0,0 end=100000,0,0 diameter=100\npipe start=99000,0,0 end=99000,3000,0 diameter=100\n");
        List<Pipe> pipes = Pipes(doc).Cast<Pipe>().ToList();
        using (var t = new Transaction(doc, "reattach"))
        {
            t.Start();
            new PipeConnectHelp().CreatConnPipe(new List<Connector> { At(pipes[0], Mm(5000, 0, 3000)), At(pipes[2], Mm(100000, 0, 0)) }, new List<Pipe> { pipes[1], pipes[3] });
            t.Commit();
        }
        Assert.True(At(pipes[0], Mm(5000, 0, 3000)).IsConnectedTo(At(pipes[1], Mm(5001, 0, 3000))));
        Assert.False(At(pipes[2], Mm(100000, 0, 0)).IsConnected);
    }

    [Fact]
    public void FourDuctsWhoseBranchesDoNotLineUpReportTheCrossThatFails()
    {
        // A main cut in two and a branch either side, 300 mm apart along it: the main is joined into one run, but the
        // cross needs both branches on one line. That failure used to be dropped, so the join looked done.
        Document doc = ModelFrom("duct start=0,0,3000 end=2000,0,3000 width=400 height=200\nduct start=3000,0,3000 end=5000,0,3000 width=400 height=200\n" +
            "duct start=2500,500,3000 end=2500,3000,3000 width=400 height=200\nduct start=2800,-500,3000 end=2800,-3000,3000 width=400 height=200\n");
        List<Duct> ducts = new FilteredElementCollector(doc).OfClass(typeof(Duct)).Cast<Duct>().OrderBy(d => d.Id.IntegerValue).ToList();
        using (var t = new Transaction(doc, "connect"))
        {
            t.Start();
            Assert.ThrowsAny<Exception>(() => new PipeConnectHelp().SomeMEPCurveOrderBy(ducts));
            t.RollBack();
        }
    }

    [Fact]
    public void DuctStructWithNoDuctTypeOfTheNamedFamilyTakesTheFirstDuctType()
    {
        // No duct type's family is named 圆形风管 (the model's are Rectangular Duct and Round Duct).
        Document doc = ModelFrom("duct start=0,0,3000 end=2000,0,3000 width=400 height=200\n");
        Duct duct;
        using (var t = new Transaction(doc, "duct"))
        {
            t.Start();
            duct = new WELROREN.Utils.ConnectHelp.CreateMepCurve(doc).CreateDuctStruct(doc, new WELROREN.DataModel.FormDuct { strDuctSystemType = "送风", strDuctType = "圆形风管", nDuctDimmerOrWidth = 400, nDuctHeight = 200 }, 0);
            t.Commit();
        }
        Assert.Equal(new FilteredElementCollector(doc).OfClass(typeof(DuctType)).FirstElementId(), duct.GetTypeId());
    }
}
