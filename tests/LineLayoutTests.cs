using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using RenvoRa;
using RenvoRa.Section;
using RenvoRa.Section.AIPathSection;
using SolteRia.LineLayout;
using WELROREN.Command.Comprehensive;
using WELROREN.Command.FormCmd;
using WELROREN.Command.LJLogic;
using Xunit;
using static TestSupport;

/// <summary>
/// The line-layout jobs on the host stand-in, in Data/LineLayout/section.txt (pipes 3001/3002, duct 3003 and
/// cable tray 3004 along X, below Level 2 at 3000 mm).
/// </summary>
[Collection("RevitHost")]
public class LineLayoutTests
{
    private static readonly StringWriter log = new StringWriter();
    private readonly RevitHost.Host host = new RevitHost.Host(log);
    private readonly Document doc;

    public LineLayoutTests()
    {
        doc = host.OpenModel(Data("LineLayout", "section.txt"));
    }

    private XYZ Start(int id) => ((doc.GetElement(new ElementId(id)).Location as LocationCurve).Curve).GetEndPoint(0);

    private static void Click(Form form, string name) => ((Button)form.Controls.Find(name, true).Single()).PerformClick();

    // The jig's rectangle preview (drawn between walls while the mouse moves) never runs here, so
    // PickRegionPoints completes no pick: behind it, the steps cmdSectionModify runs on its points, a
    // line along the curves and a band 3000 mm wide, with the layout form answered by press.
    private DialogResult SectionModifyBehindThePick(Action<Form> press)
    {
        var cut = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(Mm(0, 0, 0), Mm(9000, 0, 0));
        double band = 3000 / 304.8, upLevel = 3000 / 304.8;
        Type helperType = typeof(cmdSectionModify).Assembly.GetType("SectionPipeRecognition.SectionMepCurveHelper");
        object helper = Activator.CreateInstance(helperType, true);
        object curves = helperType.GetMethod("GetHorizontalMepCurves").Invoke(null, new object[] { doc, cut, band });
        var form = new FrmProjectLineLayout((WELROREN.DataModel.RoomInfoSeciton)helperType.GetMethod("GetSectionInfo").Invoke(helper, new object[] { upLevel, curves, cut, band }),
            1, host.UIApplication.ActiveUIDocument.Selection, doc, host.UIApplication, "切割", 3000, upLevel);
        DialogResult answer;
        using (OnOpenForms<Form>(press))
            answer = form.ShowDialog();
        if (answer == DialogResult.OK)
            using (var t = new Transaction(doc, "截面修改"))
            {
                t.Start();
                helperType.GetMethod("MoveSectionElements").Invoke(helper, new object[] { doc, form.allRoomInfo, cut, band });
                t.Commit();
            }
        return answer;
    }

    [Fact]
    public void SectionModifyMovesTheCrossingCurvesToTheEditedSection()
    {
        Assert.Equal(DialogResult.OK, SectionModifyBehindThePick(f => f.Controls.OfType<Button>().FirstOrDefault(b => b.Text == "确定")?.PerformClick()));
        // The form lays the four sections out side by side on one support; apply moves each
        // sideways to its laid-out place and never raises one (3001 stays at 2500 mm).
        Assert.True(Start(3001).IsAlmostEqualTo(new XYZ(0, -1370, 2500) / 304.8), Start(3001).ToString());
        Assert.Equal(4, new[] { 3001, 3002, 3003, 3004 }.Select(id => Math.Round(Start(id).Y, 6)).Distinct().Count());
    }

    [Fact]
    public void SectionModifyCancelledAndConfirmedLeavesTheCurves()
    {
        // The form's 取消, its question answered OK: the command ends and nothing moves.
        bool cancelled = false;
        Assert.NotEqual(DialogResult.OK, SectionModifyBehindThePick(f =>
        {
            if (f is FrmProjectLineLayout) { if (!cancelled) { cancelled = true; f.Controls.OfType<Button>().First(b => b.Text == "取消").PerformClick(); } }
            else f.Controls.OfType<Button>().FirstOrDefault(b => b.Text == "OK")?.PerformClick();
        }));
        Assert.True(cancelled);
        Assert.True(Start(3001).IsAlmostEqualTo(new XYZ(0, 300, 2500) / 304.8), Start(3001).ToString());
    }

    [Fact]
    public void SectionModifyFailsWithoutTheWholePick()
    {
        Assert.Equal(Result.Failed, host.Run(new cmdSectionModify(), "0,0,0", "9000,0,0"));
        Assert.True(Start(3001).IsAlmostEqualTo(new XYZ(0, 300, 2500) / 304.8));
    }

    /// <summary>
    /// The layout form's two tray-row builders, by group index and from the right, each laying two trays 200 and
    /// 300 mm wide rightward (direction 1): the tag between them shows the spacing h (100 mm).
    /// </summary>
    [Fact]
    public void LayoutFormTagsTheSpacingBetweenRightwardTrays()
    {
        List<string>[] tags = TrayRowTags(f => new[]
        {
            TagsMadeBy(f, () => Call(f, "CreateCableTraySection", new[] { typeof(int), typeof(AIPathBaseSection), typeof(List<WELROREN.DataModel.FormCableTray>), typeof(double), typeof(double), typeof(string), typeof(double), typeof(int) }, 1, null, Trays(), 0.0, 1000.0, "-", 0.0, 0)),
            TagsMadeBy(f, () => Call(f, "CreateCableTraySection", new[] { typeof(AIPathBaseSection), typeof(List<WELROREN.DataModel.FormCableTray>), typeof(double), typeof(double), typeof(string), typeof(double), typeof(int), typeof(int) }, null, Trays(), 0.0, 2000.0, "-", 0.0, 0, 9)),
        });
        Assert.Equal("100", tags[0].Last());
        Assert.Equal("100", tags[1].Last());
    }

    /// <summary>
    /// A group-1 tray row beside a 100 mm pipe or a 100 mm duct centred at 500 mm starts the gap i (350 mm) right of
    /// it, and its first tag shows that gap.
    /// </summary>
    [Fact]
    public void LayoutFormTagsTheGapFromTheSectionLeftOfAGroupOneTrayRow()
    {
        Type[] types = { typeof(double), typeof(double), typeof(double), typeof(double), typeof(double), typeof(string), typeof(string) };
        List<string>[] tags = TrayRowTags(f => new[] { "CreatePipe", "CreateRecDuct" }.Select(create =>
        {
            object beside = Call(f, create, types, 500.0, 1000.0, 100.0, 100.0, 0.0, "p", "");
            return TagsMadeBy(f, () => Call(f, "CreateCableTraySection", new[] { typeof(int), typeof(AIPathBaseSection), typeof(List<WELROREN.DataModel.FormCableTray>), typeof(double), typeof(double), typeof(string), typeof(double), typeof(int) }, 1, beside, Trays(), 0.0, 1000.0, "-", 0.0, 0));
        }).ToArray());
        Assert.Equal("350", tags[0].First());
        Assert.Equal("350", tags[1].First());
    }

    // Runs rows on the manual layout form (3000 mm wide) once it is up, then closes it.
    private List<string>[] TrayRowTags(Func<Form, List<string>[]> rows)
    {
        var form = new FrmProjectLineLayout(host.UIApplication.ActiveUIDocument.Selection, doc, host.UIApplication, true, "切割", 3000, 3000);
        List<string>[] tags = null;
        using (OnOpenForms<FrmProjectLineLayout>(f =>
        {
            if (tags != null) return;
            tags = rows(f);
            f.Close();
        }))
            form.ShowDialog();
        return tags;
    }

    private static List<WELROREN.DataModel.FormCableTray> Trays() => new List<WELROREN.DataModel.FormCableTray>
    {
        new WELROREN.DataModel.FormCableTray { nDirection = 1, nCableTrayWidth = 200, nCableTrayHeight = 100, strGuid = "t1", strCableTraySystemType = "" },
        new WELROREN.DataModel.FormCableTray { nDirection = 1, nCableTrayWidth = 300, nCableTrayHeight = 100, strGuid = "t2", strCableTraySystemType = "" },
    };

    private static object Call(Form form, string method, Type[] types, params object[] args) =>
        typeof(FrmProjectLineLayout).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, types, null).Invoke(form, args);

    private static List<string> TagsMadeBy(Form form, Action act)
    {
        var panel = (DesignPanel)form.Controls.Find("designPanel", true).Single();
        var before = panel._DrawInfoOperator.AllSections.OfType<TagSection>().ToList();
        act();
        return panel._DrawInfoOperator.AllSections.OfType<TagSection>().Except(before).Select(t => t.tagFontSecion.Text).ToList();
    }

    [Fact]
    public void IntersectingSurfaceDrawsTheAddedRunsAndKeepsTheDraggedPipesPlace()
    {
        // cmdIntersectingSurface refuses at its licence check (CommandTests); behind it, the form it opens for an
        // opening as wide as two picks 1500 mm apart and as high as the storey (3000 mm), drawn at 490/3000 px per mm.
        var shown = new FormIntersectingSurface(doc, 3000, 1500);
        var panel = (DesignPanel)shown.Controls.Find("m_rectDesignPanel", true).Single();
        BaseSection.RefreshLevel();
        // Two pipes (200 mm at 100/100 mm from the opening's left/top, 100 mm at 800/500), a duct and a tray with the
        // form's defaults; the first pipe, centred at (980, 230) mm from the drawing's origin, is dragged 49 px (300 mm) to the
        // right (with no bands on the panel a drag moves sideways only); then OK.
        DialogResult result;
        using (OnOpenForms<FormIntersectingSurface>(f =>
        {
            Pipe(f, "200", "100", "100");
            Pipe(f, "100", "800", "500");
            Click(f, "button5");
            Click(f, "button1");
            Mouse(panel, "OnMouseDown", 160, 38);
            Mouse(panel, "OnMouseMove", 209, 60);
            Mouse(panel, "OnMouseUp", 209, 60);
            Click(f, "nodeButton");
        }))
            result = shown.ShowDialog();
        Assert.True(result == DialogResult.OK, log.ToString());
        Assert.Equal(2, panel._DrawInfoOperator.AllSections.OfType<PipeSection>().Count());
        Assert.Equal(2, panel._DrawInfoOperator.AllSections.OfType<RecDuctSection>().Count());
        Assert.Single(panel._DrawInfoOperator.AllSections.OfType<CableTraySection>());
        // OK writes each section's centre, measured from the drawing's origin, back into the form's lists.
        Assert.Equal((1280, 230), (shown.lstPipes[0].nPipeLeft, shown.lstPipes[0].nPipeTop));
        Assert.Equal((1630, 580), (shown.lstPipes[1].nPipeLeft, shown.lstPipes[1].nPipeTop));
        Assert.Equal((850, 250), (shown.lstDucts[0].nDuctLeft, shown.lstDucts[0].nDuctTop));
        Assert.Equal((850, 60), (shown.lstCables[0].nCableTrayLeft, shown.lstCables[0].nCableTrayTop));
    }

    [Fact]
    public void IntersectingSurfaceDeleteOnTheCategoryNodeKeepsItsPipes()
    {
        // Two pipes added, then the pipe category node selected and 删除 chosen from the tree's menu: it stands for no
        // pipe, so both pipes and their nodes stay.
        var shown = new FormIntersectingSurface(doc, 3000, 1500);
        TreeNode pipes = null;
        using (OnOpenForms<FormIntersectingSurface>(f =>
        {
            Pipe(f, "200", "100", "100");
            Pipe(f, "100", "800", "500");
            var tree = (TreeView)f.Controls.Find("treeView1", true).Single();
            tree.SelectedNode = pipes = tree.Nodes[0].Nodes[0];
            tree.ContextMenuStrip.Items[0].PerformClick();
            f.Close();
        }))
            shown.ShowDialog();
        Assert.Equal(new[] { 200, 100 }, shown.lstPipes.Select(p => p.nPipeDimmer));
        Assert.Equal(2, pipes.Nodes.Count);
        Assert.NotNull(pipes.TreeView);
    }

    [Fact]
    public void IntersectingSurfaceDeleteActsOnTheRightClickedPipe()
    {
        // The first pipe's node selected, then the second one right-clicked and 删除 chosen: the second pipe goes.
        var shown = new FormIntersectingSurface(doc, 3000, 1500);
        using (OnOpenForms<FormIntersectingSurface>(f =>
        {
            Pipe(f, "200", "100", "100");
            Pipe(f, "100", "800", "500");
            var tree = (TreeView)f.Controls.Find("treeView1", true).Single();
            tree.SelectedNode = tree.Nodes[0].Nodes[0].Nodes[0];
            System.Drawing.Rectangle second = tree.Nodes[0].Nodes[0].Nodes[1].Bounds;
            typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tree, new object[] { new MouseEventArgs(MouseButtons.Right, 1, second.X + 5, second.Y + second.Height / 2, 0) });
            tree.ContextMenuStrip.Items[0].PerformClick();
            f.Close();
        }))
            shown.ShowDialog();
        Assert.Equal(new[] { 200 }, shown.lstPipes.Select(p => p.nPipeDimmer));
    }

    [Fact]
    public void IntersectingSurfaceTakesARectangularDuctsOwnHeight()
    {
        // A 矩形风管 type chosen, 500 wide and 200 high: the height box is open and the duct is drawn 500 x 200.
        Document model = ModelFrom("ducttype name=矩形 shape=rect family=矩形风管\nducttype name=圆形 shape=round family=圆形风管\n");
        var shown = new FormIntersectingSurface(model, 3000, 1500);
        bool open = false;
        using (OnOpenForms<FormIntersectingSurface>(f =>
        {
            ((System.Windows.Forms.ComboBox)f.Controls.Find("Duct_Type", true).Single()).SelectedItem = "矩形风管:矩形";
            open = f.Controls.Find("Hight_Size_text", true).Single().Enabled;
            f.Controls.Find("Width_Size_text", true).Single().Text = "500";
            f.Controls.Find("Hight_Size_text", true).Single().Text = "200";
            Click(f, "button5");
            f.Close();
        }))
            shown.ShowDialog();
        Assert.True(open);
        Assert.Equal((500, 200), (shown.lstDucts[0].nDuctDimmerOrWidth, shown.lstDucts[0].nDuctHeight));
    }

    [Fact]
    public void PipeDeriFormReadsADottedOffsetUnderACommaCulture()
    {
        // cmdPipeDeri's form with a new offset of 1.5 under a culture whose decimal separator is a comma.
        var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
        System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            var form = new FormPipeDeriDraw();
            using (OnOpenForms<FormPipeDeriDraw>(f =>
            {
                ((RadioButton)f.Controls.Find("radioButtonNewOffset", true).Single()).Checked = true;
                f.Controls.Find("textBoxOffset", true).Single().Text = "1.5";
                Click(f, "buttonOk");
            }))
                Assert.Equal(DialogResult.OK, form.ShowDialog());
            Assert.Equal((DeriPipeOffSet.NewPipeOff, (double?)1.5), (form.pipeOffSet, form.pipeOff));
        }
        finally
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
        }
    }

    private static void Pipe(Form form, string diameter, string left, string top)
    {
        form.Controls.Find("textBox1", true).Single().Text = diameter;
        form.Controls.Find("Lx_Coordinate", true).Single().Text = left;
        form.Controls.Find("Lx_Coordinate_text", true).Single().Text = top;
        Click(form, "button6");
    }

    private static void Mouse(Control panel, string handler, int x, int y) =>
        typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(panel, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });

    /// <summary>
    /// LogicPipeDeri.Excute cannot run under Mono (it names WPF's MessageBox, so the method does not load). Behind
    /// cmdPipeDeri's licence check and in the transaction it opens, the steps Excute runs after its form (OK with the
    /// defaults: original spacing, level 0) and its picks (pipe 1001 at x 3000, then the branch end), on three pipes
    /// along X, 300 mm apart, in a model holding the tee family 管道T型三通.
    /// </summary>
    [Theory]
    [InlineData(3000)]
    [InlineData(-3000)]
    public void PipeDeriBranchesStartOnTheirOwnPipesAtTheirTees(double branchY)
    {
        Document model = host.OpenModel(Data("PipeDeri", "three.txt"));
        var form = new FormPipeDeriDraw();
        using (OnOpenForms<FormPipeDeriDraw>(f => Click(f, "buttonOk"))) Assert.Equal(DialogResult.OK, form.ShowDialog());
        var logic = new LogicPipeDeri(host.UIApplication);
        var branches = new Dictionary<Pipe, Pipe>();
        using (var t = new Transaction(model, "管道横向生成支线"))
        {
            t.Start();
            model.LoadFamily(Data("PipeDeri", "管道T型三通.rfa"));
            object[] pick = { new FilteredElementCollector(model).OfClass(typeof(Pipe)).Cast<Pipe>().ToList(), null };
            RevitAPIUI.UIHost.Enqueue("1001@3000,0,1000");
            var mains = (List<ExistingPipeStruct>)Invoke(logic, "selectExistPipes", pick);
            XYZ start = (XYZ)pick[1];
            var lines = DrawMultiPipeUtility.DrawMutilFromExistingPipes(mains, start, new XYZ(3000, branchY, 0) / 304.8, form.pipeOffSet, form.pipeOff);
            Invoke(logic, "LayOneColumnPipes", lines[0], DrawMultiPipeUtility.GetPipeInfo(model, mains, form.pipeOff, form.pipeLevel), branches);
            Invoke(logic, "ConnectTwoColumnsPipes1", branches, start);
            t.Commit();
        }
        foreach (var (main, branch) in branches.Select(kv => (kv.Key, kv.Value)))
        {
            // One tee joins the branch and both halves of its main, and sits on that main where the branch crosses it;
            // each end it joins sits at its connector, so the branch starts at the tee on its own main.
            FamilyInstance tee = branch.ConnectorManager.Connectors.Cast<Connector>().SelectMany(c => c.AllRefs.Cast<Connector>()).Select(c => c.Owner).OfType<FamilyInstance>().Single();
            List<Connector> ends = tee.MEPModel.ConnectorManager.Connectors.Cast<Connector>().Select(c => c.AllRefs.Cast<Connector>().Single()).ToList();
            Assert.Contains(ends, e => e.Owner.Id == main.Id);
            Assert.All(tee.MEPModel.ConnectorManager.Connectors.Cast<Connector>(), c => Assert.True(c.AllRefs.Cast<Connector>().Single().Origin.IsAlmostEqualTo(c.Origin), c.Origin.ToString()));
            XYZ at = ((LocationPoint)tee.Location).Point, mainStart = ((LocationCurve)main.Location).Curve.GetEndPoint(0);
            Assert.True(at.IsAlmostEqualTo(new XYZ(((LocationCurve)branch.Location).Curve.GetEndPoint(1).X, mainStart.Y, mainStart.Z)), at.ToString());
        }
    }

    [Fact]
    public void PipeDeriDoesNotMergeCollinearPipesOfDifferentSystems()
    {
        // A source pipe of cold water and, on its line, a new pipe of sanitary: they are not merged into one.
        Document model = host.Document = ModelFrom("level name=\"Level 1\" elevation=0\nviewplan name=\"Level 1\" level=\"Level 1\"\n" +
            "pipe id=1001 start=0,0,1000 end=3000,0,1000 diameter=100 system=\"Domestic Cold Water\"\n" +
            "pipe id=1002 start=3000,0,1000 end=6000,0,1000 diameter=100 system=\"Sanitary\"\n");
        Pipe source = (Pipe)model.GetElement(new ElementId(1001)), laid = (Pipe)model.GetElement(new ElementId(1002));
        using (var t = new Transaction(model, "管道横向生成支线"))
        {
            t.Start();
            var pairs = (Dictionary<Pipe, Pipe>)Invoke(new LogicPipeDeri(host.UIApplication), "ConnectTwoColumnsPipes1", new Dictionary<Pipe, Pipe> { { source, laid } }, new XYZ(0, 0, 1000 / 304.8));
            t.Commit();
            Assert.Equal(laid.Id, pairs[source].Id);
        }
        Assert.True(laid.IsValidObject);
        Assert.True(((LocationCurve)source.Location).Curve.GetEndPoint(1).IsAlmostEqualTo(new XYZ(3000 / 304.8, 0, 1000 / 304.8)));
    }

    private static object Invoke(LogicPipeDeri logic, string method, params object[] args) =>
        typeof(LogicPipeDeri).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(logic, args);
}
