using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using JalleNia.CloudFamily.Command;
using WELROREN.Command.Comprehensive;
using WELROREN.Command.LJLogic;
using WELROREN.Command.RevitLink;
using Xunit;
using static TestSupport;

/// <summary>
/// The Comprehensive commands refuse at their licence check, and the logic behind each check is run on
/// Data/Commands/pipes.txt (Level 1 with its plan view, pipes 1001 and 1002 along X, 1000 mm apart, at 1000 mm;
/// valve 1010 on a riser at (8000,0) between pipes 1003 and 1004; pipes 1006 along X and 1005 along Y meeting at (6500,12000); chair 1020 at (0,5000), table 1021 at (3000,5000); room 1040 from (0,-4500) to (4000,-1500)).
/// </summary>
[Collection("RevitHost")]
public class CommandTests
{
    private const double Mm = 304.8;
    private readonly RevitHost.Host host = new RevitHost.Host(TextWriter.Null);
    private readonly Document doc;

    public CommandTests() => doc = host.OpenModel(Data("Commands", "pipes.txt"));

    [Fact]
    public void CommandsRefuseWithoutAStoredLogin()
    {
        Assert.False(CheckingUser.CheckUser());
        IExternalCommand[] commands =
        {
            new cmdLinkRevit(), new cmdLocalThreeD(), new cmdCreateVerMepCurve(), new cmdRemote(), new BeamHeightAnalysis(), new cmdMeasureTools(),
            new BreakPipe(), new OrderMEPBySpacing(), new cmdParallelTag(), new cmdUpdateFamily(), new HeightAnalysis(), new cmdFamilyManager(),
            new cmdCollide(), new cmdHistoryLocation(), new cmdAddsHistoryLocation(), new cmdCreateOpening(), new cmdQuickSign(),
            new cmdFamilyReplace(), new cmdFamilyUpdate(), new PipeAlignmentEx(), new cmdAutoConnect(), new cmdAutoRoundBeam(),
            new cmdOffMepCurve(), new CmdExtendedFilter(), new cmdMark(), new cmdIntersectingSurface(), new cmdPipeDeri(), new cmdLinkDWG()
        };
        foreach (IExternalCommand command in commands)
        {
            // Each message box the refused commands show is closed.
            using (DialogsClosed()) Assert.Equal(Result.Failed, host.Run(command));
            Assert.Empty(doc.HostChanges.Added);
        }
    }

    [Fact]
    public void LinkRvtToRevitLinksTheFileAtTheOffset()
    {
        var link = new LinkRvtToRevit(doc, new List<string> { Data("Commands", "pipes.txt") }) { offset = new XYZ(1000 / Mm, 0, 0) };
        Assert.True(link.DoWork());
        RevitLinkInstance instance = new FilteredElementCollector(doc).OfClass(typeof(RevitLinkInstance)).Cast<RevitLinkInstance>().Single();
        Assert.Equal(new FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.Plumbing.Pipe)).Count(),
            new FilteredElementCollector(instance.GetLinkDocument()).OfClass(typeof(Autodesk.Revit.DB.Plumbing.Pipe)).Count());
        Assert.True(instance.GetTransform().Origin.IsAlmostEqualTo(new XYZ(1000 / Mm, 0, 0)));
    }

    [Fact]
    public void LinkRvtToRevitLinksTheFileFromA3DView()
    {
        // The 3D view has no level.
        doc.ActiveView = new FilteredElementCollector(doc).OfClass(typeof(View3D)).Cast<View3D>().First();
        Assert.True(new LinkRvtToRevit(doc, new List<string> { Data("Commands", "pipes.txt") }).DoWork());
        Assert.Single(new FilteredElementCollector(doc).OfClass(typeof(RevitLinkInstance)));
    }

    [Fact]
    public void GetLinkedDocumentFindsTheLinkHoldingTheElement()
    {
        Assert.True(new LinkRvtToRevit(doc, new List<string> { Data("Commands", "pipes.txt"), Data("Commands", "tee.txt") }).DoWork());
        // Pipe 2001 is only in the second link, tee.txt.
        Document linked = WELROREN.Utils.LogicHelp.GetLinkedDocument(doc, new ElementId(2001)).Document;
        Assert.NotNull(linked.GetElement(new ElementId(2001)));
    }

    [Fact]
    public void LogicCreateVerMepCurveDrawsARiserAtThePick()
    {
        RevitAPIUI.UIHost.Enqueue("1000,2000,0");
        new LogicCreateVerMepCurve(new ExternalCommandData(host.UIApplication)).Excute(null);
        // The window opens on a rectangular duct riser; the empty pick queue then ends the session, which keeps it.
        Curve riser = ((LocationCurve)doc.HostChanges.Added.OfType<Autodesk.Revit.DB.Mechanical.Duct>().Single().Location).Curve;
        Assert.True(riser.GetEndPoint(0).IsAlmostEqualTo(new XYZ(1000 / Mm, 2000 / Mm, 0)));
        Assert.True(riser.GetEndPoint(1).IsAlmostEqualTo(new XYZ(1000 / Mm, 2000 / Mm, 3000 / Mm)));
    }

    [Fact]
    public void LogicCreateVerMepCurveDrawsEachShapeOfRiserWithItsTemplateTypeAsTyped()
    {
        // risers.txt has the duct types of a Chinese template, of the families 圆形风管 and 矩形风管. Each run picks one
        // point with the window set as given: its 形状, 宽/直径 and 高.
        Autodesk.Revit.DB.Mechanical.Duct Riser(int shape, decimal dimmer, decimal height)
        {
            Document run = host.OpenModel(Data("Commands", "risers.txt"));
            RevitAPIUI.UIHost.Enqueue("1000,2000,0");
            using (OnOpenForms<WELROREN.Command.FormCmd.FormRiserMepCurve>(f =>
            {
                List<Control> cells = f.Controls[0].Controls.Cast<Control>().ToList();
                ((System.Windows.Forms.ComboBox)cells[cells.FindIndex(c => c.Text == "形状") + 1]).SelectedIndex = shape;
                ((NumericUpDown)cells[cells.FindIndex(c => c.Text == "宽/直径(mm)") + 1]).Value = dimmer;
                ((NumericUpDown)cells[cells.FindIndex(c => c.Text == "高(mm)") + 1]).Value = height;
            }))
                new LogicCreateVerMepCurve(new ExternalCommandData(host.UIApplication)).Excute(null);
            return run.HostChanges.Added.OfType<Autodesk.Revit.DB.Mechanical.Duct>().Single();
        }
        // 风管 / 圆形 / 250: a round riser of 250 mm at the pick.
        var round = Riser(0, 250, 100);
        Assert.Equal(("圆形风管", 250.0), (round.DuctType.FamilyName, System.Math.Round(round.Diameter * Mm, 3)));
        Assert.True(((LocationCurve)round.Location).Curve.GetEndPoint(0).IsAlmostEqualTo(new XYZ(1000 / Mm, 2000 / Mm, 0)));
        // 风管 / 矩形 / 宽 400 / 高 200: a rectangular riser 400 wide and 200 high.
        var rect = Riser(1, 400, 200);
        Assert.Equal("矩形风管", rect.DuctType.FamilyName);
        Assert.Equal(new[] { 400.0, 200.0 }, new[] { rect.Width * Mm, rect.Height * Mm }.Select(v => System.Math.Round(v, 3)));
    }

    [Fact]
    public void LogicRotatingAccessoriesTurnsTheValveAboutItsPipe()
    {
        Document run = host.OpenModel(Data("Commands", "valve.txt"));
        RevitAPIUI.UIHost.Enqueue("1010");
        new LogicRotatingAccessories(new ExternalCommandData(host.UIApplication)).Excute(null);
        var valve = (FamilyInstance)run.GetElement(new ElementId(1010));
        // The window opens on 90 degrees: the valve turns about horizontal pipe 1001 (its Y comes up), its ends stay on
        // the run, and it is joined to both pipes again.
        Assert.True(valve.GetTransform().BasisY.IsAlmostEqualTo(XYZ.BasisZ));
        Assert.All(valve.MEPModel.ConnectorManager.Connectors.Cast<Connector>(), c => Assert.True(c.IsConnected && Math.Abs(c.Origin.Z * Mm - 1000) < 1e-6));
    }

    [Fact]
    public void CommandBreakMepCurveCutsTheGapOutOfThePipe()
    {
        // OnCmd's break-with-gap pick ends in Trim; OnCmd itself shows WPF message boxes, which Mono cannot load.
        var pipe = (MEPCurve)doc.GetElement(new ElementId(1001));
        using (var t = new Transaction(doc, "break"))
        {
            t.Start();
            Assert.True(new global::Command.CommandBreakMepCurve(host.UIApplication).Trim(pipe, new XYZ(2900 / Mm, 0, 0), new XYZ(3100 / Mm, 0, 0), false));
            t.Commit();
        }
        Assert.False(pipe.IsValidObject);
        List<Curve> pieces = doc.HostChanges.Added.OfType<Autodesk.Revit.DB.Plumbing.Pipe>().Select(p => ((LocationCurve)p.Location).Curve).ToList();
        Assert.Equal(2, pieces.Count);
        Assert.True(pieces[0].GetEndPoint(1).IsAlmostEqualTo(new XYZ(2900 / Mm, 0, 1000 / Mm)));
        Assert.True(pieces[1].GetEndPoint(0).IsAlmostEqualTo(new XYZ(3100 / Mm, 0, 1000 / Mm)));
    }

    [Fact]
    public void LogicFamilyReplacePutsTheSourceTypeInTheTargetsPlace()
    {
        var chair = (FamilyInstance)doc.GetElement(new ElementId(1020));
        var table = (FamilyInstance)doc.GetElement(new ElementId(1021));
        using (var t = new Transaction(doc, "replace"))
        {
            t.Start();
            new LogicFamilyReplace(host.UIApplication).FamilyInstanceReplaces(doc, table, chair, true);
            t.Commit();
        }
        Assert.False(table.IsValidObject);
        FamilyInstance placed = doc.HostChanges.Added.OfType<FamilyInstance>().Single();
        Assert.Equal(chair.Symbol.Id, placed.Symbol.Id);
        Assert.True(((LocationPoint)placed.Location).Point.IsAlmostEqualTo(new XYZ(3000 / Mm, 5000 / Mm, 0)));
    }

    [Fact]
    public void LogicSetRoomColorFillsTheRoomWithItsColour()
    {
        var info = new WELROREN.Command.FormCmd.RoomInfo { elem = doc.GetElement(new ElementId(1040)), roomName = "Office", roomColor = new Color(0, 255, 0) };
        // The labels question is answered by closing it: no labels.
        using (DialogsClosed()) new LogicSetRoomColor(host.UIApplication, new List<WELROREN.Command.FormCmd.RoomInfo> { info }).Excute();
        FilledRegion region = doc.HostChanges.Added.OfType<FilledRegion>().Single();
        Assert.Equal(4, region.GetBoundaries().Single().Count());
        Assert.Empty(doc.HostChanges.Added.OfType<TextNote>());
    }

    [Fact]
    public void HeightAnalysisLabelsTheRoomWithItsHeightUnderTheSlab()
    {
        Document rooms = host.OpenModel(Data("Commands", "rooms.txt"));
        // HeightAnalysis's window measures each room of the view; its OK hands the rows to LogicSetRoomColor, whose
        // labels question is answered OK.
        List<Element> found = new FilteredElementCollector(rooms, rooms.ActiveView.Id).OfCategory(BuiltInCategory.OST_Rooms).ToElements().ToList();
        var form = new WELROREN.Command.FormCmd.FormRoomAndParkAnalysis(host.UIApplication, found, new List<Element>());
        form.Show();
        form.Controls.OfType<Button>().First(b => b.Text == "确定").PerformClick();
        using (OnOpenForms<Form>(f => f.Controls.OfType<Button>().FirstOrDefault(b => b.Text == "OK")?.PerformClick()))
            new LogicSetRoomColor(host.UIApplication, form.lstInfo).Excute();
        // The clear height is up to the slab's underside, 3800 mm; the walls round the room are no obstacle over it.
        Assert.Single(rooms.HostChanges.Added.OfType<FilledRegion>());
        Assert.Equal("Name:Office\n高度:3800", rooms.HostChanges.Added.OfType<TextNote>().Single().Text);
    }

    [Fact]
    public void LogicBeamHeightColoursEachBeamByTheBandOfItsClearHeight()
    {
        // Data/Commands/beams.txt: beams 3001, 3002, 3003 under a slab, 3.2, 3.0 and 2.8 m clear; bands up to 2.9, 3.1, 3.3 m.
        Document beams = host.OpenModel(Data("Commands", "beams.txt"));
        var bands = new Dictionary<double, string> { { 2.9, "RGB 0 255 0" }, { 3.1, "RGB 0 0 255" }, { 3.3, "RGB 255 255 0" } };
        new LogicBeamHeight(host.UIApplication).Excute(bands, new[] { 3001, 3002, 3003 }.Select(i => beams.GetElement(new ElementId(i))).ToList());
        Color[] colours = new[] { 3001, 3002, 3003 }.Select(i => beams.ActiveView.GetElementOverrides(new ElementId(i)).SurfaceBackgroundPatternColor).ToArray();
        Assert.Equal(new[] { "255 255 0", "0 0 255", "0 255 0" }, colours.Select(c => c.Red + " " + c.Green + " " + c.Blue));
    }

    [Fact]
    public void LogicParallelTagDimensionsThePipesAcrossThePickedLine()
    {
        RevitAPIUI.UIHost.Enqueue("2000,-500,0", "2000,1500,0", "2500,500,0");
        using (DialogsClosed()) new LogicParallelTag(host.UIApplication).Excute();
        // Picks: across pipes 1001 and 1002, then where the dimension goes; it measures their 1000 mm spacing.
        Assert.Equal(1000, doc.HostChanges.Added.OfType<Dimension>().Single().Value.Value * Mm, 3);
    }

    [Fact]
    public void LogicParallelTagLeavesOutLinkedPipesRaisedAboveTheViewRange()
    {
        // The same pipes linked 3 m aside and 10 m higher lie above the plan's view range: the line across all four
        // measures only the host pipes 1001 and 1002.
        Assert.True(new LinkRvtToRevit(doc, new List<string> { Data("Commands", "pipes.txt") }) { offset = new XYZ(0, 3000 / Mm, 10000 / Mm) }.DoWork());
        RevitAPIUI.UIHost.Enqueue("2000,-500,0", "2000,4500,0", "2500,500,0");
        using (DialogsClosed()) new LogicParallelTag(host.UIApplication).Excute();
        Assert.Equal(1000, doc.HostChanges.Added.OfType<Dimension>().Single().Value.Value * Mm, 3);
    }

    [Fact]
    public void LogicSortMepRespacesThePipesFromTheDatum()
    {
        RevitAPIUI.UIHost.Enqueue("1001@3000,0,1000", "-100,500,0:6100,1500,0");
        new LogicSortMep(host.UIApplication).Excute(new ExternalCommandData(host.UIApplication), null);
        // The window opens on centre spacing of 100 mm: pipe 1002 comes up to 100 mm from datum pipe 1001.
        Curve moved = ((LocationCurve)doc.GetElement(new ElementId(1002)).Location).Curve;
        Assert.Equal(100, moved.GetEndPoint(0).Y * Mm, 3);
    }

    [Fact]
    public void LogicAutoConnectMepCurveJoinsTheTwoPipesWithAnElbow()
    {
        // The first pass takes the current selection: pipes 1006 and 1005.
        host.UIApplication.ActiveUIDocument.Selection.SetElementIds(new List<ElementId> { new ElementId(1006), new ElementId(1005) });
        new LogicAutoConnectMepCurve(host.UIApplication.ActiveUIDocument).Excute(null);
        FamilyInstance elbow = doc.HostChanges.Added.OfType<FamilyInstance>().Single();
        Assert.All(elbow.MEPModel.ConnectorManager.Connectors.Cast<Connector>(), c => Assert.True(c.IsConnected));
    }

    [Fact]
    public void LogicAutoConnectMepCurveJoinsTwoPipesAtDifferentHeightsAtTheWindowsAngle()
    {
        // Data/Commands/slope.txt: pipe 1001 at 1000 mm and pipe 1002 at 2000 mm, neither a riser, both selected; the
        // window on 45°.
        Document slope = host.OpenModel(Data("Commands", "slope.txt"));
        WELROREN.Utils.SqlLiteHelp.WriteHistoryData("自动连接", new List<string> { "U42", "0", "U41" });
        host.UIApplication.ActiveUIDocument.Selection.SetElementIds(new List<ElementId> { new ElementId(1001), new ElementId(1002) });
        new LogicAutoConnectMepCurve(host.UIApplication.ActiveUIDocument).Excute(null);
        // The 1000 mm rise takes 1000 mm along pipe 1002 at 45°, from where the lines meet in plan; an elbow at each end.
        Curve link = ((LocationCurve)slope.HostChanges.Added.OfType<Autodesk.Revit.DB.Plumbing.Pipe>().Single().Location).Curve;
        Assert.True(link.GetEndPoint(0).IsAlmostEqualTo(new XYZ(4000 / Mm, 0, 1000 / Mm)));
        Assert.True(link.GetEndPoint(1).IsAlmostEqualTo(new XYZ(4000 / Mm, 1000 / Mm, 2000 / Mm)));
        Assert.Equal(2, slope.HostChanges.Added.OfType<FamilyInstance>().Count());
    }

    [Theory]
    [InlineData(2001, 0)]
    [InlineData(2011, 5000)]
    public void LogicAutoConnectMepCurveJoinsThreeRunsWithATee(int first, double y)
    {
        // Data/Commands/tee.txt: a main cut in two and a branch, all three selected, meet at (3000,y,1000): pipes, or ducts.
        Document tee = host.OpenModel(Data("Commands", "tee.txt"));
        host.UIApplication.ActiveUIDocument.Selection.SetElementIds(Enumerable.Range(first, 3).Select(i => new ElementId(i)).ToList());
        new LogicAutoConnectMepCurve(host.UIApplication.ActiveUIDocument).Excute(null);
        FamilyInstance fitting = tee.HostChanges.Added.OfType<FamilyInstance>().Single();
        Assert.Equal(3, fitting.MEPModel.ConnectorManager.Connectors.Cast<Connector>().Count(c => c.IsConnected));
        Assert.True(((LocationPoint)fitting.Location).Point.IsAlmostEqualTo(new XYZ(3000 / Mm, y / Mm, 1000 / Mm)));
    }

    [Fact]
    public void FormCollideInfoListsThePipesClashingWithTheWall()
    {
        // cmdCollide's clash list, in the 3D view it switches to, for the labels FormCollide offers (its constructor
        // holds the licence check): pipes ticked in list A ("给排水管道"), walls in list B ("墙").
        JalleNia.CloudFamily.Utils.RevitHelper.SwitchTo3DView(host.UIApplication.ActiveUIDocument);
        var form = new WELROREN.Command.FormCmd.FormCollideInfo(new ExternalCommandData(host.UIApplication), new List<string> { "给排水管道" }, new List<string> { "墙" });
        form.Show();
        Application.DoEvents();
        var tree = (TreeView)form.Controls.Find("anCoLL", true).Single();
        TreeNode pipes = tree.Nodes[0].Nodes.Cast<TreeNode>().Single();
        form.Close();
        // Pipes 1001 and 1002 pass through wall 1030; the riser pipes only touch the valve, which is no wall.
        Assert.Equal(new[] { "1001", "1002" }, pipes.Nodes.Cast<TreeNode>().Where(n => n.Nodes.Count == 1 && n.Nodes[0].Text.EndsWith("Id：1030")).Select(n => n.Text.Substring(n.Text.LastIndexOf('：') + 1)));
    }

    [Fact]
    public void BranchFromExistingPipesIsOneColumnWithALinePerPipe()
    {
        // cmdPipeDeri's route behind its licence check, from pipes 1001 and 1002 (serial numbers 0 and 1, 500 mm apart
        // on the new route): one column of lines, one line for each pipe.
        var mains = new[] { 1001, 1002 }.Select((id, i) => new ExistingPipeStruct { pipe = (Autodesk.Revit.DB.Plumbing.Pipe)doc.GetElement(new ElementId(id)), pipeDirection = XYZ.BasisX, verticalDirection = XYZ.BasisY, serialNumber = i }).ToList();
        List<List<LineInfo>> lines = DrawMultiPipeUtility.DrawMutilFromExistingPipes(mains, new XYZ(3000 / Mm, 0, 1000 / Mm), new XYZ(3000 / Mm, 4000 / Mm, 1000 / Mm), DeriPipeOffSet.NewPipeOff, 500);
        Assert.Equal(new[] { 1001, 1002 }, lines.Single().Select(l => l.pipe.Id.IntegerValue));
    }
}
