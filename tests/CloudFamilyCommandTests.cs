using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using JalleNia.CloudFamily.Command;
using RevitAPIUI;
using Xunit;
using static TestSupport;

/// <summary>
/// The CloudFamily sample commands, the login commands, the modeless dialog's request handler and the clash
/// pane's command and request handler, each run by the host stand-in on Data/CloudFamily/samples.txt (levels 标高 1 /
/// 标高 2, grids 1 and 2 along Y crossed by grid A at y = 2000 mm, wall 1001 from (0,-3000) to (3000,-3000) mm with
/// door 1002, and the families the samples look for).
/// </summary>
[Collection("RevitHost")]
public class CloudFamilyCommandTests
{
    private const double Mm = 304.8;
    private readonly RevitHost.Host host = new RevitHost.Host(TextWriter.Null);
    private readonly Document doc;

    public CloudFamilyCommandTests() => doc = host.OpenModel(Data("CloudFamily", "samples.txt"));

    private static XYZ Start(Element e) => ((LocationCurve)e.Location).Curve.GetEndPoint(0);

    [Fact]
    public void CreateSamplesLeaveViewGridsBeamColumnsAndSheet()
    {
        Assert.IsType<ViewPlan>(Added(host, new CmdCreateView()).Single());
        Assert.Equal(new[] { 0.0, 10, 20, 30, 40 }, Added(host, new CmdGridDemo()).Cast<Grid>().Select(g => g.Curve.GetEndPoint(0).Y));
        Assert.Equal(BuiltInCategory.OST_StructuralFraming, (BuiltInCategory)Added(host, new CreateBeamDemo()).Single().Category.Id.IntegerValue);
        // One column on each crossing of grids 1 and 2 with grid A and the four CmdGridDemo grids that reach them,
        // its base 100 mm above 标高 1.
        List<XYZ> columns = Added(host, new CreateColumnByGridDemo()).Select(e => ((LocationPoint)e.Location).Point).ToList();
        Assert.Equal(10, columns.Count);
        Assert.Contains(columns, p => p.IsAlmostEqualTo(new XYZ(6000 / Mm, 2000 / Mm, 100 / Mm)));
        Assert.Equal(2, Added(host, new CreateViewSheetDemo()).Count(e => e is ViewSheet || e is Viewport));
    }

    [Fact]
    public void WallSamplesLeaveDoorWindowAndTypeCopyButNoFaceWallOnASketchPlane()
    {
        FamilyInstance door = Added(host, new CreateDoorOnWallDemo()).OfType<FamilyInstance>().Single();
        Assert.IsType<Wall>(door.Host);
        // The window family's file (D:\Families\Create\窗.rfa) is not here, so the family loaded in the model is used.
        FamilyInstance window = Added(host, new CretaeWindowDemo()).OfType<FamilyInstance>().Single();
        Assert.Equal("1800 x 1600 mm", window.Symbol.Name);
        // A sketch plane is no face of a mass or generic model: FaceWall.Create refuses it, and the sample shows its own
        // failure dialog.
        Assert.Empty(Added(host, new CreateFaceWallDemo()).OfType<FaceWall>());
        Assert.Contains(UIHost.TaskDialogs, t => t.StartsWith("[TaskDialog] create wall: "));
        Assert.Equal("Generic - 200mm_copy_by_demo", Added(host, new CreateWallDemo()).OfType<Wall>().Single().WallType.Name);
    }

    [Fact]
    public void ElementSamplesCopyMoveRotateMirrorAndDeleteThePickedWall()
    {
        Assert.True(Start(Added(host, new ElementCopyDemo(), "1001").Single()).IsAlmostEqualTo(new XYZ(10, 10 - 3000 / Mm, 0)));
        Added(host, new ElementMoveDemo(), "1001");
        Added(host, new ElementRotateDemo(), "1001");
        // (10, 10 - 9.84) turned 45° about the origin.
        XYZ moved = new XYZ(10, 10 - 3000 / Mm, 0), turned = new XYZ((moved.X - moved.Y) / System.Math.Sqrt(2), (moved.X + moved.Y) / System.Math.Sqrt(2), 0);
        Assert.True(Start(doc.GetElement(new ElementId(1001))).IsAlmostEqualTo(turned));
        Assert.True(Start(Added(host, new ElementMirrorDemo(), "1001").Single()).IsAlmostEqualTo(new XYZ(-40 - turned.X, turned.Y, 0)));
        Added(host, new ElementDeleteDemo(), "1001");
        Assert.Null(doc.GetElement(new ElementId(1001)));
    }

    [Fact]
    public void DimensionGridDemoDimensionsTheBoxedGridsAndRefusesOne()
    {
        Dimension dimension = Added(host, new DimensionGridDemo(), "-2000,-1000,0:7000,11000,0").OfType<Dimension>().Single();
        Assert.Equal("6000", dimension.ValueString);
        Assert.Equal(Result.Cancelled, host.Run(new DimensionGridDemo(), "-500,-1000,0:500,11000,0"));
        Assert.Contains(UIHost.TaskDialogs, t => t.Contains("请选择至少两条轴网"));
        // The second grid drawn the other way: the dimension still runs straight across the two.
        host.Document = ModelFrom("grid name=1 start=0,0,0 end=0,10000,0\ngrid name=2 start=6000,10000,0 end=6000,0,0\n");
        Assert.Equal("6000", Added(host, new DimensionGridDemo(), "-2000,-1000,0:7000,11000,0").OfType<Dimension>().Single().ValueString);
    }

    [Fact]
    public void EditFamilyParamDemoRemovesTheFirstFamilyParameterAndPlacesTheType()
    {
        FamilyInstance placed = Added(host, new EditFamilyParamDemo(), "1002", "500,500,0").OfType<FamilyInstance>().Single();
        Assert.Null(placed.Symbol.LookupParameter("Fire Rating"));
    }

    [Fact]
    public void ModelessDialogButtonRaisesTheRequestThatDrawsTheTenFootWall()
    {
        Assert.Empty(Added(host, new JalleNia.CloudFamily.Command.ModelessDialog.ModelessDialogDemo()));
        using (var form = System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().Single(f => f.Text == "无模式对话框"))
        {
            form.Controls.OfType<System.Windows.Forms.Button>().Single().PerformClick();
            // The host runs the raised event when it idles, as Revit does.
            Assert.Equal(1, UIHost.RunRaisedEvents(host.UIApplication));
        }
        Wall wall = doc.HostChanges.Added.OfType<Wall>().Single();
        Assert.Equal(10, ((LocationCurve)wall.Location).Curve.Length, 6);
    }

    [Fact]
    public void LoginCommandsRefuseWithoutAStoredLogin()
    {
        // No login is stored in the install folder, so GetUserTime gives no user: no logout is sent, no page opens.
        Assert.Equal(Result.Failed, host.Run(new WELROREN.Command.Login.LoginOutCmd()));
        Assert.Equal(Result.Failed, host.Run(new WELROREN.Command.Login.OpenUserCenter()));
        Assert.Equal(Result.Failed, host.Run(new WELROREN.Command.Login.OpenVJ()));
    }

    [Fact]
    public void OpenAboutShowsTheAboutBoxUntilItIsClosed()
    {
        using (DialogsClosed()) Assert.Equal(Result.Succeeded, host.Run(new WELROREN.Command.Login.OpenAbout()));
    }

    [Fact]
    public void ClashPaneCommandShowsItsPaneAndTheRaisedDeleteRequestRemovesTheElement()
    {
        // DockForm registers the pane with its WPF CollideMenu, which Mono cannot load: a plain provider stands in here.
        var paneId = new DockablePaneId(new Guid("D557F95F-58B8-4AB1-B2EB-34659C39B0FB"));
        new UIControlledApplication(host.ControlledApplication, new AddInId(Guid.NewGuid())).RegisterDockablePane(paneId, "碰撞检查", new HiddenPane());
        new DockablePaneCollide.RequestHandler().Raise(1001, 2);
        Assert.Equal(Result.Succeeded, host.Run(new DockablePaneCollide.cmdDockablePaneCollide()));
        Assert.True(host.UIApplication.GetDockablePane(paneId).IsShown());
        Assert.Null(doc.GetElement(new ElementId(1001)));
        // A second delete request for the same row, its element already gone, deletes nothing.
        new DockablePaneCollide.RequestHandler().Raise(1001, 2);
        Assert.Equal(1, UIHost.RunRaisedEvents(host.UIApplication));
    }

    private class HiddenPane : IDockablePaneProvider
    {
        public void SetupDockablePane(DockablePaneProviderData data) => data.VisibleByDefault = false;
    }
}
