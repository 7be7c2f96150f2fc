using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ExtendedFilter.ExtendedFilter;
using WELROREN.ExtendedFilter;
using Xunit;
using static TestSupport;

/// <summary>
/// Forms and their folders: the extended filter on Data/Forms/filter.txt (pipes 4001/4002 of type
/// PVC, 4003 of type Steel, duct 4004; 4001 and 4003 carry 系统类型 = 给水), and the tag position finder on its
/// pipe 5001 (along X at y = 20000 mm) crossed by pipe 5002 at x = 1000 mm.
/// </summary>
[Collection("RevitHost")]
public class FormTests
{
    private readonly RevitHost.Host host = new RevitHost.Host(TextWriter.Null);
    private readonly Document doc;

    public FormTests() => doc = host.OpenModel(Data("Forms", "filter.txt"));

    private List<Element> Elements(params int[] ids) => ids.Select(i => doc.GetElement(new ElementId(i))).ToList();

    [Fact]
    public void ExtendedFilterSelectsTheElementsOfTheTickedCategories()
    {
        // Every node starts ticked; clearing the duct category leaves the three pipes, which the zoom-and-OK
        // button selects.
        string ducts = doc.GetElement(new ElementId(4004)).Category.Name;
        using (OnOpenForms<ExtendedFilterForm>(form =>
        {
            TreeListView tree = (TreeListView)form.Controls.Find("treeListView1", true).Single();
            tree.Items.Cast<TreeListViewItem>().Single(i => i.Text == ducts).Checked = false;
            ((Button)form.Controls.Find("btnZoomAndOK", true).Single()).PerformClick();
            form.Close();
        }))
            new FilterManager(new ExternalCommandData(host.UIApplication)).ExtendedFilter(Elements(4001, 4002, 4003, 4004));
        Assert.Equal(new[] { 4001, 4002, 4003 }, host.UIApplication.ActiveUIDocument.Selection.GetElementIds().Select(i => i.IntegerValue).OrderBy(i => i));
    }

    [Fact]
    public void GroupingByPropertiesKeysByValueAndLeavesOutElementsWithoutIt()
    {
        List<GroupingDataByProperty> groups = new List<GroupingDataByProperty>();
        new FilterManager(new ExternalCommandData(host.UIApplication)).GroupingByProperties(Elements(4001, 4002, 4003),
            new List<PropertyInfo> { new PropertyInfo("系统类型", true), new PropertyInfo("Comments", false) }, ref groups);
        GroupingDataByProperty group = Assert.Single(groups);
        Assert.Equal("给水", group.TheValue);
        Assert.Equal(new[] { 4001, 4003 }, group.Elements.Select(e => e.Id.IntegerValue));
    }

    [Fact]
    public void TagPositionFinderSlidesTheLabelAlongItsPipeOffTheCrossingPipe()
    {
        // A 400 x 200 mm label above pipe 5001, centred on the crossing: it steps 200 mm at a time along the pipe
        // and is free of pipe 5002 at the second step.
        const double Mm = 304.8;
        List<XYZ> label = new[] { (800, 20300), (1200, 20300), (1200, 20100), (800, 20100) }.Select(p => new XYZ(p.Item1 / Mm, p.Item2 / Mm, 0)).ToList();
        Type finder = typeof(FilterManager).Assembly.GetType("TagAvoidance.TagPositionFinder");
        object offset = finder.GetMethod("GetAxisScanOffset").Invoke(Activator.CreateInstance(finder, doc), new object[] { label, Elements(5001) });
        Assert.True(((XYZ)offset).IsAlmostEqualTo(new XYZ(400 / Mm, 0, 0)), offset?.ToString());
    }

    [Fact]
    public void TagPositionFinderGivesNoPlacementPointInsideAUnitThatCoversTheLabel()
    {
        // A 400 x 200 mm label over pipe 6002 and a unit 3000 mm across centred under it: every part of the label
        // holds the unit's centre, so there is no free point (null, as when nothing is hit) rather than an index error.
        Document model = ModelFrom("family name=AHU category=OST_MechanicalEquipment\nsymbol name=A family=AHU\n" +
            "instance id=6001 symbol=\"AHU:A\" at=1000,0,1000\nconnector owner=6001 at=1000,0,1000 dir=0,0,1 width=3000 height=3000\n" +
            "pipe id=6002 start=-2000,0,1000 end=4000,0,1000 diameter=100\n");
        List<XYZ> label = new[] { (800, 100), (1200, 100), (1200, -100), (800, -100) }.Select(p => Mm(p.Item1, p.Item2, 0)).ToList();
        Type finder = typeof(FilterManager).Assembly.GetType("TagAvoidance.TagPositionFinder");
        using (var t = new Transaction(model, "标注"))
        {
            t.Start();
            Assert.Null(finder.GetMethod("GetPlacementPoint").Invoke(Activator.CreateInstance(finder, model), new object[] { label, model.GetElement(new ElementId(6002)) }));
        }
    }
}
