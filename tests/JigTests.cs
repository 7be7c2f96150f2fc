using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using TelviNex;
using Xunit;
using static TestSupport;

/// <summary>
/// The jig commands of 005_TelviNex, each run through its Execute on the host stand-in with the
/// picks queued, in the plan view of Data/Jig/plan.txt (a detail line 1001 from (0,0) to (2,0) and
/// the text note 1002 "A1" at (1,1), in feet).
/// </summary>
[Collection("RevitHost")]
public class JigTests
{
    private readonly RevitHost.Host host = new RevitHost.Host(TextWriter.Null);
    private readonly Document doc;

    public JigTests()
    {
        doc = host.OpenModel(Data("Jig", "plan.txt"));
    }

    /// <summary> A point pick at (x, y) feet; the host reads picks in millimetres. </summary>
    private static string P(double x, double y) => System.FormattableString.Invariant($"{x * 304.8},{y * 304.8},0");

    private static List<Curve> Curves(IList<Element> made) => made.OfType<CurveElement>().Select(c => c.GeometryCurve).ToList();

    private static void AssertLine(Curve curve, XYZ start, XYZ end)
    {
        Assert.True(curve.GetEndPoint(0).IsAlmostEqualTo(start) && curve.GetEndPoint(1).IsAlmostEqualTo(end), curve.GetEndPoint(0) + " " + curve.GetEndPoint(1));
    }

    [Fact]
    public void JigLineChainsSegmentsAndSnapsEndsToTheAxes()
    {
        // (10,1) lies 5.7° off the X axis, inside the 22.5° axis snap of the end pick.
        List<Curve> curves = Curves(Added(host, new JigLine(), P(0, 0), P(10, 1), P(10, 10)));
        Assert.Equal(2, curves.Count);
        AssertLine(curves[0], XYZ.Zero, new XYZ(10, 0, 0));
        AssertLine(curves[1], new XYZ(10, 0, 0), new XYZ(10, 10, 0));
    }

    [Fact]
    public void JigArcRunsCounterClockwiseFromStartAtItsRadius()
    {
        Arc arc = Assert.IsType<Arc>(Curves(Added(host, new JigArc(), P(0, 0), P(5, 0), P(0, 8))).Single());
        Assert.Equal(5, arc.Radius, 6);
        AssertLine(arc, new XYZ(5, 0, 0), new XYZ(0, 5, 0));
    }

    [Fact]
    public void JigArcCancelledAfterTheCentreMakesNothing()
    {
        Assert.Empty(Curves(Added(host, new JigArc(), P(0, 0))));
    }

    [Fact]
    public void JigCircleMakesTheCircleThroughThePickedPoint()
    {
        Arc arc = Assert.IsType<Arc>(Curves(Added(host, new JigCircle(), P(1, 1), P(4, 5))).Single());
        Assert.True(arc.Center.IsAlmostEqualTo(new XYZ(1, 1, 0)));
        Assert.Equal(5, arc.Radius, 6);
    }

    [Fact]
    public void JigRectangleMakesFourEdgesAlongThePickedDirection()
    {
        List<Curve> curves = Curves(Added(host, new JigRectangle(), P(0, 0), P(10, 0), P(10, 5)));
        Assert.Equal(4, curves.Count);
        AssertLine(curves[1], new XYZ(10, 0, 0), new XYZ(10, 5, 0));
        AssertLine(curves[3], new XYZ(0, 5, 0), XYZ.Zero);
    }

    [Fact]
    public void XRectJigPtPMakesItsEdgesAlongThePickedDirection()
    {
        RevitAPIUI.UIHost.Enqueue(P(0, 0), P(1, 1), P(0, 4));
        using (XRectJigPtP jig = new XRectJigPtP(host.UIApplication.ActiveUIDocument))
        {
            XYZ start = jig.PickStartPoint();
            jig.PickEndPoint(start, jig.PickRectAngle(start));
            // Along (1,1) the far corner (0,4) gives the corners (2,2) and (-2,2); the X and Y axes gave none.
            List<Curve> curves = jig.CreateCurves();
            AssertLine(curves[0], XYZ.Zero, new XYZ(2, 2, 0));
            AssertLine(curves[2], new XYZ(0, 4, 0), new XYZ(-2, 2, 0));
        }
    }

    [Fact]
    public void Jig3PtArcPassesThroughThePointOnTheArc()
    {
        Arc arc = Assert.IsType<Arc>(Curves(Added(host, new Jig3PtArc(), P(0, 0), P(10, 0), P(5, 5))).Single());
        Assert.True(arc.Center.IsAlmostEqualTo(new XYZ(5, 0, 0)));
        Assert.Equal(5, arc.Radius, 6);
    }

    [Fact]
    public void PickPointDrawsTheLineBetweenThePicks()
    {
        AssertLine(Curves(Added(host, new PickPoint(), P(1, 1), P(4, 5))).Single(), new XYZ(1, 1, 0), new XYZ(4, 5, 0));
    }

    [Fact]
    public void JigCurvesCopiesPickedCurvesByTheDragVector()
    {
        List<Curve> curves = Curves(Added(host, new JigCurves(), "1001", P(0, 0), P(5, 5)));
        AssertLine(curves.Single(), new XYZ(5, 5, 0), new XYZ(7, 5, 0));
    }

    [Fact]
    public void JigTextsCopiesPickedNotesByTheDragVector()
    {
        TextNote copy = Added(host, new JigTexts(), "1002", P(0, 0), P(3, 0)).OfType<TextNote>().Single();
        Assert.Equal("A1", copy.Text);
        Assert.True(copy.Coord.IsAlmostEqualTo(new XYZ(4, 1, 0)));
    }
}
