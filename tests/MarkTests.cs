using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using JalleNia.CloudFamily.Utils;
using WELROREN.Command.FormCmd;
using WELROREN.Command.LJLogic;
using WELROREN.HVAC;
using WELROREN.Utils;
using Xunit;
using static TestSupport;

/// <summary>
/// The work behind the licence checks of cmdMark, cmdHistoryLocation/cmdAddsHistoryLocation and
/// cmdUpdateFamily/cmdFamilyUpdate, on Data/Mark/MarkSection.txt (walls 901, 902 along Y at x 0 and 6000 mm, slabs
/// under 0 and over 4000 mm; pipes 1001, 1002, duct 1003 and tray 1004 along Y crossing the section 剖面 1 at y 0; pipe 1005 along X).
/// </summary>
[Collection("RevitHost")]
public class MarkTests
{
    private const double Mm = 304.8;
    private readonly RevitHost.Host host = new RevitHost.Host(TextWriter.Null);
    private readonly Document doc;

    public MarkTests() => doc = host.OpenModel(Data("Mark", "MarkSection.txt"));

    private static Control Find(Form form, string name) => form.Controls.Find(name, true).Single();

    private ElementId Pick(string pick)
    {
        RevitAPIUI.UIHost.Enqueue(pick);
        return host.UIApplication.ActiveUIDocument.Selection.PickObject(ObjectType.Element, "").ElementId;
    }

    /// <summary>cmdMark's work on the section: the section dialog's OK, then the annotation in its transaction.</summary>
    private void Annotate() => Annotate(doc);

    private void Annotate(Document doc)
    {
        using (var form = new FormPipeSection())
        {
            form.Show();
            form.Controls.OfType<Button>().Single().PerformClick();
        }
        using var t = new Transaction(doc, "综合截面标注");
        t.Start();
        new OpearComprhsivPipelineSec(doc, new ExternalCommandData(host.UIApplication)).Execute();
        t.Commit();
    }

    private T[] InView<T>() where T : Element => new FilteredElementCollector(doc, doc.ActiveView.Id).OfClass(typeof(T)).Cast<T>().ToArray();

    private static string Line(CurveElement c) => string.Join(">", new[] { 0, 1 }.Select(i => c.GeometryCurve.GetEndPoint(i)).Select(p => $"{Math.Round(p.X * Mm)},{Math.Round(p.Z * Mm)}"));

    [Fact]
    public void SectionAnnotationLabelsEachCrossingRun()
    {
        host.UIApplication.ActiveUIDocument.ActiveView = (Autodesk.Revit.DB.View)doc.GetElement(new ElementId(950));
        Annotate();
        // Leaders drop from each crossing run to 600 mm under the lowest one (2800), the second of a side 520 mm more (1:100);
        // pipe 1005 runs along the section and gets none.
        Assert.Equal(new[] { "1500,3000>1500,2200", "2500,3000>2500,1680", "4000,3200>4000,1680", "5000,2800>5000,2200" },
            InView<DetailLine>().Select(Line).Where(l => l.Split('>', ',')[0] == l.Split('>', ',')[2]).OrderBy(l => l));
        // Text rows 400 mm over the leader ends, left of wall 901 (sizes, then names further out) and right of wall 902
        // (names, sizes, elevations); the pipes get no elevation, as the dialog's level choices come from the hidden-string
        // decoder, which decodes nothing.
        TextNote[] texts = InView<TextNote>();
        Assert.Equal(new[] { "110- L=0 Default 300X100 +2.800", "60- L=0 305- 400X200 +3.200" },
            texts.GroupBy(t => Math.Round(t.Coord.Z * Mm)).OrderByDescending(g => g.Key).Select(g => string.Join(" ", g.OrderBy(t => t.Coord.X).Select(t => t.Text))));
        Assert.All(texts, t => Assert.True(t.Coord.X < 0 || t.Coord.X > 6000 / Mm));
        // One dimension 50 mm over the upper slab, through planes at the pipes' axes and the tray's sides.
        Assert.Equal(4250, InView<Dimension>().Single().Curve.GetEndPoint(0).Z * Mm, 3);
        Assert.Superset(new HashSet<double> { 1500, 2500, 4950, 5050 }, InView<ReferencePlane>().Select(r => Math.Round(r.FreeEnd.X * Mm)).ToHashSet());
    }

    [Fact]
    public void SectionAnnotationSizesEachDuctByItsShape()
    {
        Document ducts = host.OpenModel(Data("Mark", "ducts.txt"));
        host.UIApplication.ActiveUIDocument.ActiveView = (Autodesk.Revit.DB.View)ducts.GetElement(new ElementId(950));
        Annotate(ducts);
        // The rectangular duct's size is its width by its height, the round duct's its diameter.
        string[] texts = new FilteredElementCollector(ducts, ducts.ActiveView.Id).OfClass(typeof(TextNote)).Cast<TextNote>().Select(t => t.Text).ToArray();
        Assert.Contains("630X320", texts);
        Assert.Contains("L=200", texts);
    }

    [Fact]
    public void RerunReplacesItsOwnAnnotationOnly()
    {
        host.UIApplication.ActiveUIDocument.ActiveView = (Autodesk.Revit.DB.View)doc.GetElement(new ElementId(950));
        DetailCurve other;
        using (var t = new Transaction(doc, "line"))
        {
            t.Start();
            other = doc.Create.NewDetailCurve(doc.ActiveView, Autodesk.Revit.DB.Line.CreateBound(XYZ.Zero, XYZ.BasisX));
            t.Commit();
        }
        Annotate();
        int[] Counts() => new[] { InView<DetailLine>().Length, InView<TextNote>().Length, InView<Dimension>().Length };
        int[] first = Counts();
        // The second run deletes the view's dimensions, texts and 标注线 lines before drawing them again; the line in
        // the view's default style stays.
        Annotate();
        Assert.Equal(first, Counts());
        Assert.True(other.IsValidObject);
    }

    [Fact]
    public void HistoryFormsStoreThePickedElementsAndListThem()
    {
        // The shipped user database is written; the test puts its copy back afterwards.
        using (DatabasesKept(Product.UserDbDir))
        {
            // cmdAddsHistoryLocation's pass: the confirm button, a pick, a row.
            using var add = new FormAddHistory(doc);
            add.Show();
            Find(add, "txtName").Text = "A栋";
            Find(add, "txtDescribe").Text = "给水立管";
            ((Button)Find(add, "buttonConfirm")).PerformClick();
            add.infoAdd.SelectId = Pick("1001").IntegerValue;
            Assert.True(new SqlLiteHelp().InsertUserHistoryData(add.infoAdd));
            // cmdHistoryLocation's form lists it for this project, then stores its own pass (its OK picture box).
            using var location = new FormLocation(host.UIApplication);
            location.Show();
            var grid = (DataGridView)Find(location, "dataGridView1");
            Assert.Equal(new object[] { 1, "MarkSection", "给水立管", "Level 1", 1001 }, grid.Rows[0].Cells.Cast<DataGridViewCell>().Select(c => c.Value));
            // Its delete button, answered with Cancel, keeps the row, its record and the element.
            using (OnOpenForms<Form>(f => f.Controls.OfType<Button>().FirstOrDefault(b => b.Text == "Cancel")?.PerformClick()))
                typeof(FormLocation).GetMethod("button_ModelDel_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(location, new object[] { null, EventArgs.Empty });
            Assert.Equal(1001, grid.Rows[0].Cells[4].Value);
            Assert.Equal(new[] { 1001 }, new SqlLiteHelp().GetLocationInfo("MarkSection").Select(r => r.SelectId));
            Find(location, "textBox_Describe").Text = "风管";
            typeof(FormLocation).GetMethod("pictureBox1_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(location, new object[] { null, EventArgs.Empty });
            Assert.Equal(DialogResult.OK, location.DialogResult);
            location.infoAdd.SelectId = Pick("1003").IntegerValue;
            Assert.True(new SqlLiteHelp().InsertUserHistoryData(location.infoAdd));
            Assert.Equal(new[] { "1001 A栋 Level 1", "1003  Level 1" },
                new SqlLiteHelp().GetLocationInfo("MarkSection").Select(r => $"{r.SelectId} {r.Locationname} {r.LevelName}"));
        }
    }

    [Fact]
    public void UpdateRfaSavesTheFamilyIntoTheVersionFolder()
    {
        // FamilyHelper.UpdateRFA is what cmdFamilyUpdate and FormUpdateRfa's 版本转换 run for each picked file.
        string dir = Path.Combine(Path.GetTempPath(), "MarkTests");
        string folder = Path.Combine(dir, host.UIApplication.Application.VersionName);
        Directory.CreateDirectory(folder);
        string rfa = Path.Combine(dir, "风口.rfa");
        File.Copy(Data("Mark", "风口.rfa"), rfa, true);
        // The program writes folder\name (a Windows path; MONO_IOMAP maps it here, and these names match either way).
        string copy = folder + @"\风口.rfa", bak = folder + @"\风口.bak";
        File.WriteAllText(bak, "");
        File.Delete(copy);
        FamilyHelper.UpdateRFA(host.UIApplication.Application, new FileInfo(rfa), folder);
        Assert.False(File.Exists(bak));
        Document family = host.UIApplication.Application.OpenDocumentFile(copy);
        Assert.True(family.IsFamilyDocument);
        Assert.Equal(new[] { "400x400" }, family.FamilyManager.Types.Cast<FamilyType>().Select(t => t.Name));
        family.Close(false);
        Directory.Delete(dir, true);
    }

    [Fact]
    public void WholeViewTaggingThatFailsLeavesNoTransactionOpenInTheSession()
    {
        // cmdOneKeyAnnotation's LogicTagMark.Excute tags the whole view (当前视图) inside its session's group, then commits
        // the group. The tray and duct tagging show a progress bar owned by the process's main window, which Mono
        // reports as 0, so here they fail: the tagging's own transaction must be closed so that the group commits.
        var logic = new LogicTagMark(host.UIApplication);
        typeof(LogicTagMark).GetField("infoSet", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(logic, new InfoSet { nFontSize = 3 });
        var tagging = new (string, object[])[]
        {
            ("TagCableOne", new object[] { new FrmCableTagStruct { nCurrentView = 1, nFontSize = 3 } }),
            ("TagDuctOne", new object[] { host.UIApplication, new FrmDuctTagStruct { nCurrentView = 1, nFontSize = 3 } }),
        };
        foreach (var (method, args) in tagging)
        {
            var group = new TransactionGroup(doc);
            group.Start();
            Assert.False((bool)typeof(LogicTagMark).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(logic, args));
            Assert.Equal(TransactionStatus.Committed, group.Commit());
        }
    }
}
