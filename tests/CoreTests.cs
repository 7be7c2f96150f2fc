// The library core (004): cutting a pipe, line geometry, the stored login, the server URLs and the
// SQLite history, on the stand-in model and this output folder's install layout.
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using JalleNia.Until;
using WELROREN.Utils;
using Xunit;
using static TestSupport;

public class CoreTests
{
    [Fact]
    public void SeparateCutsThePipeAndTheFarNeighbourMovesToTheNewPiece()
    {
        // Pipe 1 runs 0–3000 mm, and its connector 1 at 3000 mm is joined to connector 0 of pipe
        // 2.
        Document doc = ModelFrom("pipe id=1 start=0,0,0 end=3000,0,0 diameter=100\n" +
                                 "pipe id=2 start=3000,0,0 end=3000,2000,0 diameter=100\nconnect a=1:1 b=2:0\n");
        Pipe pipe = (Pipe)doc.GetElement(new ElementId(1));
        Pipe neighbour = (Pipe)doc.GetElement(new ElementId(2));
        List<Pipe> pieces;
        using (var t = new Transaction(doc, "cut"))
        {
            t.Start();
            // Separate adds a pipe to the document, so it runs inside an open transaction.
            pieces = new PipeExtend<Pipe>(pipe).Separate(Mm(1000, 0, 0));
            t.Commit();
        }

        Assert.Equal(2, pieces.Count);
        // The original pipe keeps the near part, 0–1000 mm. The new piece takes 1000–3000 mm, so
        // the joint to pipe 2 at 3000 mm has to move onto it.
        Assert.Same(pipe, pieces[0]);
        // Both new ends at the cut are left open, and they are not joined to each other.
        Assert.False(At(pieces[0], Mm(1000, 0, 0)).IsConnected);
        Assert.False(At(pieces[1], Mm(1000, 0, 0)).IsConnected);
        Assert.True(At(pieces[1], Mm(3000, 0, 0)).IsConnectedTo(At(neighbour, Mm(3000, 0, 0))));
        // Two pieces plus the neighbour make three pipes.
        Assert.Equal(3, new FilteredElementCollector(doc).OfClass(typeof(Pipe)).ToElements().Count);
    }

    [Fact]
    public void ProjectionStaysOnTheSegmentAndIntersectionNeedsUnboundLines()
    {
        var line = new LineExtend(XYZ.Zero, new XYZ(10, 0, 0));
        // While the line is bound, the projection of (15,3) is clamped to the end (10,0). Once
        // unbound it is the foot of the perpendicular, (15,0).
        Assert.True(line.GetProject(new XYZ(15, 3, 0)).IsAlmostEqualTo(new XYZ(10, 0, 0)));
        line.MakeUnBound();
        Assert.True(line.GetProject(new XYZ(15, 3, 0)).IsAlmostEqualTo(new XYZ(15, 0, 0)));

        var segment = new LineExtend(XYZ.Zero, new XYZ(10, 0, 0));
        Line far = Line.CreateBound(new XYZ(12, 1, 0), new XYZ(12, 5, 0));
        // Neither segment reaches (12,0), so the bound call gives null. Passing true finds the
        // crossing of the extended lines.
        Assert.Null(segment.IntersectionPoint(far));
        Assert.True(segment.IntersectionPoint(far, true).IsAlmostEqualTo(new XYZ(12, 0, 0)));
    }

    [Fact]
    public void GetUserTimeRefusesAMissingOrExpiredLogin()
    {
        string file = Path.Combine(Product.InstallLocation, "USER_INFO_FILE");
        File.Delete(file);
        // With no login file at all, no time is returned.
        Assert.Null(CommonHelp.GetUserTime());
        try
        {
            // The test expects null for a stored login with this time value.
            File.WriteAllText(file, "<USERS><USER_NODE NAME_ATTR=\"u\" PWD_ATTR=\"\" TIME_ATTR=\"1\" REMEMBER_ATTR=\"1\" " +
                                    "ID_ATTR=\"1\" ADMIN_ATTR=\"0\" DESC_CODE_ATTR=\"\" /></USERS>");
            Assert.Null(CommonHelp.GetUserTime());
        }
        finally
        {
            // The file is removed in all cases, so later tests start without a stored login.
            File.Delete(file);
        }
    }

    [Fact]
    public void UrlsJoinTheBaseAndThePathsOfTheShippedSettings()
    {
        // The expected strings come from the settings copied into the output folder.
        Assert.Equal("http://127.0.0.1:8080/api/users/login", UrlManage.GetLoginUrl());
        Assert.Equal("http://127.0.0.1:8080/api/verifies/getVerifiesChecked", UrlManage.GetVerifyUrl(2));
    }

    [Fact]
    public void HistoryIsWrittenToTheDatabaseAndReadBackInOrder()
    {
        // The shipped database (Data/材料定额.db) is written; the test puts its copy back afterwards.
        using (DatabasesKept(MaterialDb))
        {
            // Both writes use the same key, and only the later list is read back, in its written
            // order. The apostrophe checks that quoting survives the round trip.
            Assert.True(SqlLiteHelp.WriteHistoryData("pipe", new List<string> { "DN50" }));
            Assert.True(SqlLiteHelp.WriteHistoryData("pipe", new List<string> { "DN100", "O'Neil" }));
            Assert.Equal(new[] { "DN100", "O'Neil" }, SqlLiteHelp.GetHistory("pipe"));
        }
    }
}
