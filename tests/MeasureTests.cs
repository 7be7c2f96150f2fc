using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using JalleNia.CloudFamily.Utils;
using TelviNex;
using WELROREN.Command.Comprehensive;
using Xunit;
using static TestSupport;

/// <summary>
/// cmdMeasureTools, cmdLocalThreeD and CommandMepCurveExtend on Data/Measure/pipes.txt (plans "Level 1" at 0,
/// active, and "B1" at -3000 mm; DN100 pipes from x 0 to 6000 along X: 1001 at y 0 and 1002 at y 5000 on Level 1 at
/// 1000 mm, 1003 at y 0 on B1 at -2000 mm).
/// </summary>
[Collection("RevitHost")]
public class MeasureTests
{
    private readonly RevitHost.Host host = new RevitHost.Host(TextWriter.Null);
    private readonly Document doc;

    public MeasureTests() => doc = host.OpenModel(Data("Measure", "pipes.txt"));

    // The end point of pipe id, in millimetres.
    private XYZ End(int id) => ((LocationCurve)doc.GetElement(new ElementId(id)).Location).Curve.GetEndPoint(1) * 304.8;

    [Fact]
    public void MeasureToolsPathSumsTheLengthsAndAreaOfAClosedOutline()
    {
        // LogicMeasureTools.Excute names WPF's MessageBox and does not JIT under Mono: its loop is followed through what
        // it calls, the jig's end picks, one detail line per segment, lengths in metres rounded per segment, CalArea.
        RevitAPIUI.UIHost.Enqueue("3000,0,0", "3000,2000,0", "0,2000,0", "0,0,0");
        var points = new List<XYZ> { XYZ.Zero };
        double length = 0;
        using (var transaction = new Transaction(doc, "measure"))
        using (var jig = new XLineJig(host.UIApplication.ActiveUIDocument))
        {
            transaction.Start();
            for (XYZ start = XYZ.Zero; points.Count < 5; start = points.Last())
            {
                jig.StartPoint = start;
                points.Add(jig.PickEndPoint(start));
                length += Math.Round(RevitToolsHelp.DrawDetailLine(doc, start, points.Last()).GeometryCurve.Length * 0.3048, 3);
            }
        }
        Assert.Equal(10, length, 3);
        Assert.Equal(6, Math.Round(CommonHelp.CalArea(points) * 0.3048 * 0.3048, 3));
    }

    [Fact]
    public void LocalThreeDPathCropsANewIsometricViewToThePickedBox()
    {
        // cmdLocalThreeD refuses at its licence check; behind it: the box pick, an isometric view of the 3D type, its section box.
        RevitAPIUI.UIHost.Enqueue("7000,1000,0", "-1000,-1000,0");
        View3D view;
        using (var transaction = new Transaction(doc, "creat"))
        {
            transaction.Start();
            BoundingBoxXYZ box = RevitToolsHelp.getBoundingBox(host.UIApplication.ActiveUIDocument.Selection, "");
            view = View3D.CreateIsometric(doc, new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().First(x => x.ViewFamily == ViewFamily.ThreeDimensional).Id);
            view.SetSectionBox(box);
            transaction.Commit();
        }
        // The box runs from 0 to 4000 mm: pipe 1002 lies beside it, pipe 1003 below it.
        Assert.Equal(new[] { 1001 }, new FilteredElementCollector(doc, view.Id).OfClass(typeof(Autodesk.Revit.DB.Plumbing.Pipe)).Select(e => e.Id.IntegerValue));
    }

    [Fact]
    public void MepCurveExtendStretchesThePipeEndInTheBox()
    {
        // The box catches the end at x 6000; the end click lies 300 mm off the pipe's axis, so the stretch is the previewed
        // 2000 mm along it (the jig measured the click unsnapped: 2022 mm). The empty queue then ends the loop.
        Assert.Equal(Result.Succeeded, host.Run(new CommandMepCurveExtend(), "5000,-500,0", "7000,500,0", "6000,0,0", "8000,300,0"));
        Assert.True(End(1001).IsAlmostEqualTo(new XYZ(8000, 0, 1000)), End(1001).ToString());
    }

    [Fact]
    public void MepCurveExtendGoesOnAfterABoxThatCatchesNothing()
    {
        // The empty box's transaction used to stay open: the next Start threw and the command failed.
        Assert.Equal(Result.Succeeded, host.Run(new CommandMepCurveExtend(), "10000,10000,0", "11000,11000,0", "5000,-500,0", "7000,500,0", "6000,0,0", "8000,0,0"));
        Assert.True(End(1001).IsAlmostEqualTo(new XYZ(8000, 0, 1000)));
    }

    [Fact]
    public void MepCurveExtendFindsPipesBelowALevelUnderZero()
    {
        // The view range's top was the cut plane's elevation added to the level's, below the bottom for B1 at -3000 mm.
        host.UIApplication.ActiveUIDocument.ActiveView = new FilteredElementCollector(doc).OfClass(typeof(ViewPlan)).Cast<View>().Single(v => v.Name == "B1");
        host.Run(new CommandMepCurveExtend(), "5000,-500,0", "7000,500,0", "6000,0,0", "8000,0,0");
        Assert.True(End(1003).IsAlmostEqualTo(new XYZ(8000, 0, -2000)));
        Assert.True(End(1001).IsAlmostEqualTo(new XYZ(6000, 0, 1000)));
    }

    [Fact]
    public void MepCurveExtendStretchesInAPlanWhoseTopClipIsUnlimited()
    {
        // An unlimited top clip plane has no level; reading its elevation threw, which rolled the stretch back.
        var plan = (ViewPlan)doc.ActiveView;
        using (var transaction = new Transaction(doc, "view range"))
        {
            transaction.Start();
            PlanViewRange range = plan.GetViewRange();
            range.SetLevelId(PlanViewPlane.TopClipPlane, PlanViewRange.Unlimited);
            plan.SetViewRange(range);
            transaction.Commit();
        }
        host.Run(new CommandMepCurveExtend(), "5000,-500,0", "7000,500,0", "6000,0,0", "8000,0,0");
        Assert.True(End(1001).IsAlmostEqualTo(new XYZ(8000, 0, 1000)), End(1001).ToString());
    }

    [Fact]
    public void MepCurveExtendStretchesABeamCaughtWithThePipe()
    {
        // Data/Extend/beam.txt: the box catches the x 6000 ends of pipe 1001 and beam 3001. The beam has no connectors;
        // it used to throw there, which rolled the whole stretch back, the pipe's too.
        Document model = host.OpenModel(Data("Extend", "beam.txt"));
        host.Run(new CommandMepCurveExtend(), "5000,-500,0", "7000,2500,0", "6000,0,0", "8000,0,0");
        Curve pipe = ((LocationCurve)model.GetElement(new ElementId(1001)).Location).Curve, beam = ((LocationCurve)model.GetElement(new ElementId(3001)).Location).Curve;
        Assert.True(pipe.GetEndPoint(1).IsAlmostEqualTo(Mm(8000, 0, 1000)), (pipe.GetEndPoint(1) * 304.8).ToString());
        Assert.Contains(new[] { beam.GetEndPoint(0), beam.GetEndPoint(1) }, p => p.IsAlmostEqualTo(Mm(8000, 2000, 1100)));
    }

    [Fact]
    public void MepCurveExtendLeavesAPipeWhoseBoundingBoxAloneMeetsTheBox()
    {
        // Data/Extend/diagonal.txt: the diagonal pipe 1002 passes beyond the box's corner with both ends outside it; it
        // used to be moved with the stretch as if it lay inside the box.
        Document model = host.OpenModel(Data("Extend", "diagonal.txt"));
        host.Run(new CommandMepCurveExtend(), "5000,-500,0", "7000,500,0", "6000,0,0", "8000,0,0");
        Curve pipe = ((LocationCurve)model.GetElement(new ElementId(1001)).Location).Curve, diagonal = ((LocationCurve)model.GetElement(new ElementId(1002)).Location).Curve;
        Assert.True(pipe.GetEndPoint(1).IsAlmostEqualTo(Mm(8000, 0, 1000)), (pipe.GetEndPoint(1) * 304.8).ToString());
        Assert.True(diagonal.GetEndPoint(0).IsAlmostEqualTo(Mm(5500, 2500, 1000)), (diagonal.GetEndPoint(0) * 304.8).ToString());
    }
}
