using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using QQMessageBoxs;
using WELROREN.Command.LJLogic;
using WELROREN.Utils;
using Xunit;
using static TestSupport;

/// <summary>
/// PipeAlignmentEx refuses without a login; the logic behind its check, LogicAlignment, is run on
/// Data/Align/pipes.txt (DN200 pipe 1001 at 3000 mm and DN100 pipe 1002 at 2000 mm, parallel along X).
/// </summary>
[Collection("RevitHost")]
public class AlignTests
{
    private const double Mm = 304.8;
    private readonly RevitHost.Host host = new RevitHost.Host(TextWriter.Null);

    // The window opens on the settings it was last closed with: group, auto mode, the alignment, no offsets; the
    // done notice is closed, and the empty pick queue then ends the session. Pipes on 居顶: outside diameters
    // (none given: the nominal 200 and 100 mm), both tops at 3100 mm puts pipe 1002's axis at 3050 mm. Trays
    // (1001 at 3000 mm, 1002 at 2000 mm) on 中心: the second pick is the tray moved, one pick per tray.
    [Theory]
    [InlineData("pipes.txt", "居顶", 3050)]
    [InlineData("trays.txt", "中心", 3000)]
    public void LogicAlignmentBringsTheSecondRunPickedToTheFirstRunsTopOrCentre(string model, string alignment, double z)
    {
        Document doc = host.OpenModel(Data("Align", model));
        SqlLiteHelp.WriteHistoryData("管线调整工具", new[] { "是", "是", alignment, "0", "0", "0" }.ToList());
        RevitAPIUI.UIHost.Enqueue("1001", "1002");
        using (OnOpenForms<QQMessageBox>(f => f.Close())) new LogicAlignment(host.UIApplication.ActiveUIDocument).Excute(null);
        Curve moved = ((LocationCurve)doc.GetElement(new ElementId(1002)).Location).Curve;
        Assert.Equal(z, moved.GetEndPoint(0).Z * Mm, 3);
    }

    [Theory]
    [InlineData("duct start=0,0,3000 end=6000,0,3000 width=400 height=200\n")]
    [InlineData("cabletray start=0,0,3000 end=6000,0,3000 width=400 height=100\n")]
    [InlineData("conduit start=0,0,3000 end=6000,0,3000 diameter=50\n")]
    public void OneSidedOffsetWithANegativeDistanceMovesTheRunToTheOtherSide(string model)
    {
        // The one-sided sideways offset of a run along X (AlignmentMep's 平行 for a duct, HYCableTrayRoundBeam's "line"
        // for a tray or conduit), split at x 3000, the far part moved 1500 mm: the negative distance sends it to -Y (it
        // went to +Y, the same side as a positive one).
        Document doc = ModelFrom(model);
        MEPCurve run = new FilteredElementCollector(doc).OfClass(typeof(MEPCurve)).Cast<MEPCurve>().Single();
        var helper = new WELROREN.Utils.ConnectHelp.HYCableTrayRoundBeam();
        XYZ at = new XYZ(3000, 0, 3000) / Mm, beyond = new XYZ(5000, 0, 3000) / Mm;
        using (var t = new Transaction(doc, "offset"))
        {
            t.Start();
            Assert.True(run is Autodesk.Revit.DB.Mechanical.Duct duct
                ? new WELROREN.Utils.ConnectHelp.AlignmentMep().NewPipePIANYI(duct, at, -1500 / Mm, System.Math.PI / 2, "平行", beyond)
                : run is Autodesk.Revit.DB.Electrical.CableTray tray
                ? helper.NewPipePIANYI(tray, at, -1500 / Mm, System.Math.PI / 2, "line", beyond)
                : helper.NewPipePIANYI((Autodesk.Revit.DB.Electrical.Conduit)run, at, -1500 / Mm, System.Math.PI / 2, "line", beyond));
            t.Commit();
        }
        Assert.Contains(new FilteredElementCollector(doc).OfClass(typeof(MEPCurve)).Select(e => ((LocationCurve)e.Location).Curve),
            c => c.GetEndPoint(0).Y * Mm < -1499 && c.GetEndPoint(1).Y * Mm < -1499);
    }
}
