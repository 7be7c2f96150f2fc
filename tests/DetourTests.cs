using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using WELROREN.Command.FormCmd;
using WELROREN.Command.LJLogic;
using WELROREN.Utils;
using Xunit;
using static TestSupport;

/// <summary>
/// cmdAutoRoundBeam and cmdOffMepCurve refuse without a login; the logic behind their checks is run on
/// Data/Detour/beam.txt (pipe 1002, tray 1003, duct 1004, conduit 1005 along X at 3500 mm, through the 800x400 duct 1001).
/// The window (FormRoundBeamUseHand, FormAutoRoungBeam) opens on its history: model, angle (0 22°, 1 45°, 2 60°,
/// 3 custom), custom angle, direction (0 up, 1 down, 2 and 3 sideways), height and width in mm, shape.
/// </summary>
[Collection("RevitHost")]
public class DetourTests
{
    private const double Mm = 304.8;
    private readonly RevitHost.Host host = new RevitHost.Host(TextWriter.Null);

    private Document Open(string angle, string direction, string width)
    {
        SqlLiteHelp.WriteHistoryData("FormRoundBeamUseHand", new[] { "1", angle, "90", direction, "500", width, "0" }.ToList());
        return host.OpenModel(Data("Detour", "beam.txt"));
    }

    // Each curve element's ends in mm, rounded.
    private static List<string> Runs(Document doc) => new FilteredElementCollector(doc).OfClass(typeof(MEPCurve)).Select(e => ((LocationCurve)e.Location).Curve)
        .Select(c => string.Join(" ", new[] { c.GetEndPoint(0), c.GetEndPoint(1) }.Select(p => $"{p.X * Mm:0},{p.Y * Mm:0},{p.Z * Mm:0}"))).ToList();

    // LogicRoundBeamUseHand.Excute names WPF's MessageBox and does not load under Mono: after its picks it
    // pushes the picked runs between the two points through PushElements, which is run here.
    private void Push(Document doc, int id, XYZ from, XYZ to)
    {
        var form = new FormRoundBeamUseHand();
        form.GetData();
        var logic = new LogicRoundBeamUseHand(host.UIApplication);
        typeof(LogicRoundBeamUseHand).GetMethod("PushElements", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(logic, new object[] { form, new List<Element> { doc.GetElement(new ElementId(id)) }, from / Mm, to / Mm, null, null });
        form.Close();
    }

    [Fact]
    public void LogicAutoRoundBeamRaisesThePipeOverTheDuct()
    {
        Document doc = Open("1", "0", "1000");
        // Main run 1001, then the runs the rectangle catches; the empty queue then ends the session.
        RevitAPIUI.UIHost.Enqueue("1001", "1002");
        new LogicAutoRoundBeam(new ExternalCommandData(host.UIApplication)).Excute(null);
        // 1000 mm either side of the crossing the pipe goes up 500 mm on 45° legs, joined by four elbows.
        List<string> runs = Runs(doc);
        Assert.Contains("2000,0,3500 2500,0,4000", runs);
        Assert.Contains("4000,0,3500 3500,0,4000", runs);
        Assert.Contains(runs, r => r.Split(' ').All(end => end.EndsWith(",0,4000")));
        Assert.Equal(4, new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Count());
    }

    [Fact]
    public void LogicAutoRoundBeamGoesOnAfterARoundWhoseRunsMissTheMainRun()
    {
        Document doc = Open("1", "0", "1000");
        // First round: main run pipe 1002 and a rectangle round tray 1003, which runs beside it and crosses nothing
        // (its message is closed); the session goes on: second round as above, main run 1001, then pipe 1002.
        RevitAPIUI.UIHost.Enqueue("1002", "-100,800,0:6100,1200,0", "1001", "1002");
        using (OnOpenForms<System.Windows.Forms.Form>(f => { if (!(f is FormAutoRoungBeam)) f.Close(); }))
            new LogicAutoRoundBeam(new ExternalCommandData(host.UIApplication)).Excute(null);
        Assert.Contains("2000,0,3500 2500,0,4000", Runs(doc));
    }

    // Down 500 mm between the two picks (projected onto the pipe), on upright legs at 90°. At 22° ("0") the 500 mm
    // legs need 1238 mm each, more than half the 2000 mm gap: the pipe is redone upright, still going down.
    [Theory]
    [InlineData("3")]
    [InlineData("0")]
    public void HandDetourTakesThePipeUnderTheDuct(string angle)
    {
        Document doc = Open(angle, "1", "500");
        Push(doc, 1002, new XYZ(2000, -500, 0), new XYZ(4000, -500, 0));
        List<string> runs = Runs(doc);
        Assert.Contains("2000,0,3500 2000,0,3000", runs);
        Assert.Contains("4000,0,3500 4000,0,3000", runs);
        Assert.Contains("2000,0,3000 4000,0,3000", runs);
    }

    // Each run type's helper names the window's two modes its own way: the tray goes down (6 times its height,
    // 600 mm), the duct sideways, square to the picks (at least 3 times its width, 960 mm). The conduit goes down
    // 500 mm at 22° ("0"): its legs miss the moved span, so it is redone upright, still going down.
    [Theory]
    [InlineData(1003, "1", "2000,1000,2900 4000,1000,2900")]
    [InlineData(1004, "3", "2000,-40,3500 4000,-40,3500")]
    [InlineData(1005, "1", "2000,1500,3000 4000,1500,3000", "0")]
    public void HandDetourMovesTraysAndDuctsTheWayTheWindowSays(int id, string direction, string moved, string angle = "1")
    {
        Document doc = Open(angle, direction, "500");
        Push(doc, id, new XYZ(2000, -500, 0), new XYZ(4000, -500, 0));
        Assert.Contains(moved, Runs(doc));
    }
}
