using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SolteRia.LineLayout;
using WELROREN.Command.Comprehensive;
using WELROREN.Command.FormCmd;
using WELROREN.Command.LJLogic;
using Xunit;
using static TestSupport;

/// <summary>
/// Issue 9's jobs on the host stand-in, in Data/LineLayout/section.txt (pipes 3001/3002, duct 3003 and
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

    [Fact]
    public void SectionModifyMovesTheCrossingCurvesToTheEditedSection()
    {
        // A line along the curves, then two points setting the band's width (3000 mm), then a last
        // start; the jig's rectangle preview (drawn between walls while the mouse moves) never runs
        // here, so the cancelled pick after it ends the list at six entries.
        Result result;
        using (OnOpenForms<FrmProjectLineLayout>(f => f.Controls.OfType<Button>().First(b => b.Text == "确定").PerformClick()))
            result = host.Run(new cmdSectionModify(), "0,0,0", "9000,0,0", "0,0,0", "0,3000,0", "0,6000,0");
        Assert.True(result == Result.Succeeded, log.ToString());
        // The form lays the four sections out side by side on one support; apply moves each
        // sideways to its laid-out place and never raises one (3001 stays at 2500 mm).
        Assert.True(Start(3001).IsAlmostEqualTo(new XYZ(0, -1370, 2500) / 304.8), Start(3001).ToString());
        Assert.Equal(4, new[] { 3001, 3002, 3003, 3004 }.Select(id => Math.Round(Start(id).Y, 6)).Distinct().Count());
    }

    [Fact]
    public void SectionModifyFailsWithoutTheWholePick()
    {
        Assert.Equal(Result.Failed, host.Run(new cmdSectionModify(), "0,0,0", "9000,0,0"));
        Assert.True(Start(3001).IsAlmostEqualTo(new XYZ(0, 300, 2500) / 304.8));
    }

    [Fact]
    public void IntersectingSurfaceSketchesAPipeThroughTheOpening()
    {
        // cmdIntersectingSurface refuses at its licence check (CommandTests); behind it, the form it opens for an
        // opening as wide as two picks 1500 mm apart and as high as the storey (3000 mm).
        var shown = new FormIntersectingSurface(doc, 3000, 1500);
        // Adds one pipe with the form's default size and place, then confirms.
        DialogResult result;
        using (OnOpenForms<FormIntersectingSurface>(f =>
        {
            Click(f, "button6");
            Click(f, "nodeButton");
        }))
            result = shown.ShowDialog();
        Assert.True(result == DialogResult.OK, log.ToString());
        Assert.Equal(20, shown.lstPipes.Single().nPipeDimmer);
    }

    /// <summary>
    /// LogicPipeDeri.Excute cannot run under Mono (it names WPF's MessageBox, so the method does not
    /// load); its branch layout is tested from DrawMultiPipeUtility, which it draws the new pipes with.
    /// Pipe 1 runs 300 mm to the left of pipe 0 (both along +X); a branch turning right keeps it on
    /// the outside of the turn, one turning left on the inside, so the branches never cross.
    /// </summary>
    [Theory]
    [InlineData(-3000, 3300)]
    [InlineData(3000, 2700)]
    public void PipeDeriBranchesKeepTheOriginalSpacingWithoutCrossing(double branchY, double secondX)
    {
        var first = new ExistingPipeStruct { pipeDirection = XYZ.BasisX, verticalDirection = XYZ.BasisY, serialNumber = 0 };
        var second = new ExistingPipeStruct { pipeDirection = XYZ.BasisX, verticalDirection = XYZ.BasisY, serialNumber = 1, distance = 300 / 304.8 };
        var lines = DrawMultiPipeUtility.DrawMutilFromExistingPipes(new List<ExistingPipeStruct> { first, second },
            new XYZ(3000, 0, 0) / 304.8, new XYZ(3000, branchY, 0) / 304.8, DeriPipeOffSet.OriginalPipeOff, null)[0];
        Assert.True(lines[0].StartPoint.IsAlmostEqualTo(new XYZ(3000, 0, 0) / 304.8) && lines[0].EndPoint.IsAlmostEqualTo(new XYZ(3000, branchY, 0) / 304.8));
        Assert.True(lines[1].StartPoint.IsAlmostEqualTo(new XYZ(secondX, 0, 0) / 304.8) && lines[1].EndPoint.IsAlmostEqualTo(new XYZ(secondX, branchY, 0) / 304.8));
    }
}
