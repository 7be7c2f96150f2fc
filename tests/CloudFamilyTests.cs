using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using JalleNia.CloudFamily.RevitAPI2016;
using Xunit;
using static TestSupport;

public class CloudFamilyTests
{
    // CreatPipe is how the commands lay a pipe: from the system, type and level, with the
    // diameter given in millimetres.
    [Fact]
    public void CreatPipeAddsPipeOfGivenDiameter()
    {
        Document doc = new Application().NewProjectDocument("");
        var system = new FilteredElementCollector(doc).OfClass(typeof(PipingSystemType)).Cast<PipingSystemType>().First();
        var type = new FilteredElementCollector(doc).OfClass(typeof(PipeType)).Cast<PipeType>().First();
        var level = new FilteredElementCollector(doc).OfClass(typeof(Level)).Cast<Level>().First();
        using (var t = new Transaction(doc, "pipe"))
        {
            t.Start();
            RevitVersionExtension.CreatPipe(doc, system, type, level, XYZ.Zero, new XYZ(10, 0, 0), 100);
            t.Commit();
        }

        Pipe pipe = new FilteredElementCollector(doc).OfClass(typeof(Pipe)).Cast<Pipe>().Single();
        Assert.Equal(100 / 304.8, pipe.GetParameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).AsDouble(), 6);
        Assert.Equal(level.Id, pipe.ReferenceLevel.Id);
        Assert.True(((LocationCurve)pipe.Location).Curve.GetEndPoint(1).IsAlmostEqualTo(new XYZ(10, 0, 0)));
    }

    // The connect helpers take the pipe end nearest the picked point and the one farthest from it.
    [Fact]
    public void NearestAndFarestConnectorsAreOppositeEnds()
    {
        Document doc = ModelFrom("pipe start=0,0,3000 end=3000,0,3000 diameter=100\n");
        Element pipe = new FilteredElementCollector(doc).OfClass(typeof(Pipe)).First();
        XYZ nearEnd = new XYZ(2900 / 304.8, 0.1, 3000 / 304.8);

        Assert.True(pipe.GetNearestConnector(nearEnd).Origin.IsAlmostEqualTo(new XYZ(3000 / 304.8, 0, 3000 / 304.8)));
        Assert.True(pipe.GetFarestConnector(nearEnd).Origin.IsAlmostEqualTo(new XYZ(0, 0, 3000 / 304.8)));
    }

    // The format options name of a unit type is the name of the units it is shown in.
    [Fact]
    public void FormatOptionsNameIsTheDisplayUnitsName()
    {
        Document doc = new Application().NewProjectDocument("");
        Assert.Equal("DUT_MILLIMETERS", JalleNia.CloudFamily.RevitAPI.RevitVersionHelper.GetFormatOptionsName(doc, UnitType.UT_Length));
    }

    // A polar point lies at the angle from the X axis, counter-clockwise, as the jigs measure angles.
    [Fact]
    public void PolarPointIsMeasuredFromTheXAxis()
    {
        XYZ basePoint = new XYZ(1, 2, 3);
        Assert.True(basePoint.Polar(0, 10).IsAlmostEqualTo(new XYZ(11, 2, 3)));
        Assert.True(basePoint.Polar(System.Math.PI / 2, 10).IsAlmostEqualTo(new XYZ(1, 12, 3)));
    }
}
