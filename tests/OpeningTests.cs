using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using JalleNia.CloudFamily.Utils;
using WELROREN.Command.FormCmd;
using WELROREN.Command.LJLogic;
using WELROREN.DataModel;
using WELROREN.Utils;
using Xunit;
using static TestSupport;

/// <summary>
/// cmdCreateOpening and cmdQuickSign refuse at their licence check (CommandTests); the logic behind them
/// runs here on Data/Openings: wall.txt (wall 1030 along Y at x = 3000, crossed by DN100 pipe 1001 at 1000 mm and
/// the 400x300 duct 1002 at 2000 mm; sleeve families 圆形套管:圆形 and 矩形套管:矩形, opening tags 生产结构标记:标签
/// and 贯管标记:标签, beam type 梁:300x600), pair.txt (DN100 pipes 1001 and 1002 300 mm apart through wall 1030) and
/// pipes.txt (DN100 pipes 1001 and 1002 300 mm apart along X, DN50 pipe 1003 alone; the pipe tag 标记 - 管道_系统缩写+直径).
/// </summary>
[Collection("RevitHost")]
public class OpeningTests
{
    private const double Mm = 304.8;
    private readonly RevitHost.Host host = new RevitHost.Host(TextWriter.Null);

    // The opening types are saved as the settings dialog saves them (the shipped table is empty), and the window
    // opens on its last settings (nine entries: 留洞编号, 洞口标识 and 管线移位 come back ticked). The databases
    // written (材料定额.db, and User.db for the labels' history) are put back afterwards.
    internal static void Sleeve(RevitHost.Host host, params string[] picks)
    {
        using (DatabasesKept(MaterialDb, Product.UserDbDir))
        {
            SqlLiteHelp.UpdateAllData(new List<AddTypePara>
            {
                new AddTypePara { Opens = "墙体开洞", Lines = "圆形", Familys = "圆形套管", FamilyTypes = "圆形" },
                new AddTypePara { Opens = "墙体开洞", Lines = "矩形", Familys = "矩形套管", FamilyTypes = "矩形" },
                new AddTypePara { Opens = "梁开洞", Lines = "圆形", Familys = "圆形套管", FamilyTypes = "圆形" },
            });
            SqlLiteHelp.WriteHistoryData("批量开洞", Enumerable.Repeat("是", 9).ToList());
            RevitAPIUI.UIHost.Enqueue(picks);
            new LogicOpening(host.UIApplication).Excute(null);
        }
    }

    private static FamilyInstance SleeveOf(Document doc, string family) =>
        doc.HostChanges.Added.OfType<FamilyInstance>().Single(i => i.Symbol.FamilyName == family);

    [Fact]
    public void LogicOpeningSleevesAndTagsEachCrossingOfThePickedWall()
    {
        Document doc = host.OpenModel(Data("Openings", "wall.txt"));
        Sleeve(host, "1030");
        // DN100 pipe: round sleeve rounded up a 100 mm step, filling the 200 mm wall likewise; labelled with its bottom
        // less 50 mm (1000 - 100 - 50).
        FamilyInstance round = SleeveOf(doc, "圆形套管");
        Assert.True(((LocationPoint)round.Location).Point.IsAlmostEqualTo(new XYZ(3000 / Mm, 0, 1000 / Mm)));
        Assert.Equal(200, round.LookupParameter("直径").AsDouble() * Mm, 3);
        Assert.Equal(300, round.LookupParameter("填充宽度").AsDouble() * Mm, 3);
        Assert.Equal("850", round.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS).AsString());
        // 400x300 duct: rectangular sleeve 500 x 400.
        FamilyInstance rect = SleeveOf(doc, "矩形套管");
        Assert.Equal(500, rect.LookupParameter("高度度").AsDouble() * Mm, 3);
        Assert.Equal(400, rect.LookupParameter("宽度").AsDouble() * Mm, 3);
        // The plan view takes tags: each sleeve gets the pipe-crossing tag type 贯管标记:标签.
        List<IndependentTag> tags = doc.HostChanges.Added.OfType<IndependentTag>().ToList();
        Assert.Equal(new[] { round.Id, rect.Id }, tags.Select(t => t.TaggedLocalElementId));
        Assert.All(tags, t => Assert.Equal("贯管标记", ((FamilySymbol)doc.GetElement(t.GetTypeId())).FamilyName));
    }

    [Fact]
    public void LogicOpeningSleevesAPipeWhereItCrossesThePickedBeamAndTagsNothingIn3D()
    {
        Document doc = host.OpenModel(Data("Openings", "wall.txt"));
        FamilySymbol type = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().Single(s => s.Name == "300x600");
        Element beam;
        using (var t = new Transaction(doc, "beam"))
        {
            t.Start();
            // The beam's line is its top, at 1500 mm: its 600 mm section reaches down past pipe 1001 at 1000 mm.
            beam = doc.Create.NewFamilyInstance(Line.CreateBound(new XYZ(1500 / Mm, -1000 / Mm, 1500 / Mm), new XYZ(1500 / Mm, 1000 / Mm, 1500 / Mm)), type, doc.ActiveView.GenLevel, Autodesk.Revit.DB.Structure.StructuralType.Beam);
            t.Commit();
        }
        host.UIApplication.ActiveUIDocument.ActiveView = new FilteredElementCollector(doc).OfClass(typeof(View3D)).Cast<View3D>().First();
        Sleeve(host, beam.Id.IntegerValue.ToString());
        // The sleeve sits where pipe 1001 crosses the beam's line, at the pipe's height; it fills the beam's 600 mm
        // height, rounded up a 100 mm step.
        FamilyInstance sleeve = SleeveOf(doc, "圆形套管");
        Assert.True(((LocationPoint)sleeve.Location).Point.IsAlmostEqualTo(new XYZ(1500 / Mm, 0, 1000 / Mm)));
        Assert.Equal(700, sleeve.LookupParameter("填充宽度").AsDouble() * Mm, 3);
        Assert.Empty(doc.HostChanges.Added.OfType<IndependentTag>());
    }

    [Fact]
    public void QuickSignTagsParallelPipesOnOneLeaderAndALonePipeOnItsOwn()
    {
        Document doc = host.OpenModel(Data("Openings", "pipes.txt"));
        // In 逆索引 mode LogicTagMark.TagPipeMutil groups the picked pipes, lays out each group's tag
        // (PipeMergeTagMarker.MarkMergedPipes) and draws it (doAnnotation). Its progress bar is owned by the
        // process's main window, which Mono reports as 0 (Form.Show throws there), so the test runs those steps.
        var logic = new LogicTagMark(host.UIApplication);
        // The window's settings in that mode, and its default label settings for pipes (size only, font 3).
        var info = new InfoSet { info2 = new PipeInfoSet { isSize = 1 }, nFontSize = 3 };
        Type markerType = typeof(LogicTagMark).Assembly.GetType("WELROREN.Command.PipeMergeTag.PipeMergeTagMarker");
        object marker = Activator.CreateInstance(markerType, host.UIApplication, new FrmPipeTagStruct { strSignTxt = "", nSignPreStyle = 2, nFontSize = 3 }, info);
        var infos = new List<AnnotationInfo<Pipe>>();
        List<Element> pipes = new FilteredElementCollector(doc).OfClass(typeof(Pipe)).ToList();
        using (var t = new Transaction(doc, "tag"))
        {
            t.Start();
            List<List<Element>> groups = new MarkOperation().GetParallel(doc, pipes);
            Assert.Equal(new[] { 2, 1 }, groups.Select(g => g.Count));
            foreach (List<Element> group in groups)
                markerType.GetMethod("MarkMergedPipes").Invoke(marker, new object[] { group, infos, new List<RangeAnnotation>() });
            typeof(LogicTagMark).GetMethod("doAnnotation", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(logic, new object[] { marker, doc, infos });
            t.Commit();
        }
        // One pipe tag per pipe, of the merged-tag type; each group's leader lines and tags are grouped.
        List<IndependentTag> tags = doc.HostChanges.Added.OfType<IndependentTag>().ToList();
        Assert.Equal(new[] { 1001, 1002, 1003 }, tags.Select(t => t.TaggedLocalElementId.IntegerValue).OrderBy(i => i));
        Assert.All(tags, t => Assert.Equal("标记 - 管道 _ 系统缩写 + 直径", doc.GetElement(t.GetTypeId()).Name));
        Assert.Equal(2, doc.HostChanges.Added.OfType<Group>().Count());
        // Each tag's head sits just over a leader line (its text's height and the lead distance, under 300 mm at 1:100).
        List<DetailCurve> leaders = doc.HostChanges.Added.OfType<DetailCurve>().ToList();
        Assert.All(tags, t => Assert.Contains(leaders, l => l.GeometryCurve.Distance(t.TagHeadPosition) < 300 / Mm));
    }

    [Fact]
    public void QuickSignGroupsTwoEqualOverlappingPipesEachOnItsOwn()
    {
        // Two DN100 pipes of equal length on one line, overlapping: the collinear removal drops both from the group.
        Document doc = ModelFrom("level name=\"Level 1\" elevation=0\nviewplan name=\"Level 1\" level=\"Level 1\"\n" +
            "pipe id=1001 start=0,0,3000 end=6000,0,3000 diameter=100\npipe id=1002 start=100,0,3000 end=6100,0,3000 diameter=100\n");
        List<List<Element>> groups = new MarkOperation().GetParallel(doc, new FilteredElementCollector(doc).OfClass(typeof(Pipe)).ToList());
        Assert.Equal(new[] { 1001, 1002 }, groups.Select(g => g.Single().Id.IntegerValue));
    }

    [Fact]
    public void MergedOpeningThroughAWallSitsAtThePipesHeight()
    {
        Document doc = host.OpenModel(Data("Openings", "pair.txt"));
        var logic = new LogicOpening(host.UIApplication);
        // Merging (isHbHole) is set in the settings dialog FormOpenSet, opened modally from the window; the test hands
        // the logic that setting as Excute does on each pass (m_set = the window's m_info).
        typeof(LogicOpening).GetField("m_set", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(logic, new OpneSetInfo { isHbHole = true, nHbHoleDis = 250, lstPara = new List<AddTypePara>() });
        logic.init(host.UIApplication, new List<Element> { doc.GetElement(new ElementId(1001)), doc.GetElement(new ElementId(1002)) }, doc.GetElement(new ElementId(1030)));
        logic.ExcuteOpening(false);
        // The pipes' 200 mm gap joins them: one rectangular opening spanning both along the wall, one pipe high.
        FamilyInstance merged = SleeveOf(doc, "矩形套管");
        Assert.Equal(400, merged.LookupParameter("高度度").AsDouble() * Mm, 3);
        Assert.Equal(100, merged.LookupParameter("宽度").AsDouble() * Mm, 3);
        Assert.Equal(1000, ((LocationPoint)merged.Location).Point.Z * Mm, 3);
    }

    [Fact]
    public void OneClickOpeningWithNoHostGoesBackToPicking()
    {
        // pipes.txt holds no wall, floor or beam: 批量开洞 collects no host, the next pass asks for a pick again and Esc
        // (the empty queue) ends the session. Excute runs on its own thread, so a loop that never ends fails the test.
        host.OpenModel(Data("Openings", "pipes.txt"));
        bool clicked = false;
        var run = new System.Threading.Thread(() =>
        {
            using (DatabasesKept(MaterialDb))
            using (OnOpenForms<FormOpeningSet>(f => { if (!clicked) { clicked = true; f.Controls.Find("btnOK", true).OfType<System.Windows.Forms.Button>().Single().PerformClick(); } }))
                new LogicOpening(host.UIApplication).Excute(null);
        }) { IsBackground = true };
        run.SetApartmentState(System.Threading.ApartmentState.STA);
        run.Start();
        bool ended = run.Join(TimeSpan.FromSeconds(20));
        if (!ended) run.Abort();
        Assert.True(clicked);
        Assert.True(ended);
    }

    [Fact]
    public void InsulatedOpeningsSleeveACableTrayThatHasNoInsulation()
    {
        // With 保温 ticked in the settings dialog (FormOpenSet), each run's insulation thickness widens its sleeve; a cable
        // tray has no insulation parameter, so it takes none. Wall 1030 of wall.txt, crossed by a 300x100 tray at 2500 mm.
        string path = Path.GetTempFileName();
        File.WriteAllText(path, File.ReadAllText(Data("Openings", "wall.txt")) + "cabletray id=1003 start=0,-500,2500 end=6000,-500,2500 width=300 height=100\n");
        Document doc = host.OpenModel(path);
        var logic = new LogicOpening(host.UIApplication);
        typeof(LogicOpening).GetField("m_set", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(logic, new OpneSetInfo { isBw = true,
            lstPara = new List<AddTypePara> { new AddTypePara { Opens = "墙体开洞", Lines = "矩形", Familys = "矩形套管", FamilyTypes = "矩形" } } });
        logic.init(host.UIApplication, new List<Element> { doc.GetElement(new ElementId(1003)) }, doc.GetElement(new ElementId(1030)));
        logic.ExcuteOpening(false);
        FamilyInstance sleeve = SleeveOf(doc, "矩形套管");
        Assert.Equal(300, sleeve.LookupParameter("高度度").AsDouble() * Mm, 3);
        Assert.Equal(100, sleeve.LookupParameter("宽度").AsDouble() * Mm, 3);
        Assert.Equal(200, sleeve.LookupParameter("填充宽度").AsDouble() * Mm, 3);
    }

    [Fact]
    public void QuickSignLeaderGetsItsTickAtAnOrdinaryScale()
    {
        Document doc = host.OpenModel(Data("Openings", "pipes.txt"));
        // doAnnotation's first step (PipeMergeTagMarker.DrawLeaderLines) on pipe 1003 alone, its leader going 1000 mm
        // off the pipe in the 1:100 plan: the leader, and its tick, 200 mm at that scale, drawn on across the pipe.
        Type markerType = typeof(LogicTagMark).Assembly.GetType("WELROREN.Command.PipeMergeTag.PipeMergeTagMarker");
        object marker = Activator.CreateInstance(markerType, host.UIApplication, new FrmPipeTagStruct { nFontSize = 3 }, new InfoSet());
        markerType.GetField("CreatedElements").SetValue(marker, new ElementSet());
        using (var t = new Transaction(doc, "tag"))
        {
            t.Start();
            markerType.GetMethod("DrawLeaderLines").Invoke(marker, new object[] { new XYZ(3000 / Mm, 5000 / Mm, 0), new List<Pipe> { (Pipe)doc.GetElement(new ElementId(1003)) }, true, XYZ.Zero });
            t.Commit();
        }
        Assert.Equal(new[] { 200.0, 1000.0 }, doc.HostChanges.Added.OfType<DetailCurve>().Select(c => Math.Round(c.GeometryCurve.Length * Mm)).OrderBy(l => l));
    }

    [Fact]
    public void OpeningThroughAFloorFillsTheFloorsThickness()
    {
        // A vertical DN100 pipe through a 150 mm floor: the round sleeve's fill width (填充宽度) is the floor's thickness.
        string path = Path.GetTempFileName();
        File.WriteAllText(path, "floor id=1040 min=-1000,-1000,2850 max=1000,1000,3000\npipe id=1001 start=0,0,0 end=0,0,4000 diameter=100\n" +
            "family name=圆形套管 category=OST_GenericModel params=\"直径,填充宽度\"\nsymbol name=圆形 family=圆形套管\n");
        Document doc = host.OpenModel(path);
        var logic = new LogicOpening(host.UIApplication);
        typeof(LogicOpening).GetField("m_set", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(logic, new OpneSetInfo {
            lstPara = new List<AddTypePara> { new AddTypePara { Opens = "楼层开洞", Lines = "圆形", Familys = "圆形套管", FamilyTypes = "圆形" } } });
        logic.init(host.UIApplication, new List<Element> { doc.GetElement(new ElementId(1001)) }, doc.GetElement(new ElementId(1040)));
        logic.ExcuteOpening(false);
        Assert.Equal(150, SleeveOf(doc, "圆形套管").LookupParameter("填充宽度").AsDouble() * Mm, 3);
    }
}
