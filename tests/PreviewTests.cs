using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using JalleNia.CloudFamily.Command.Preview;
using Xunit;
using static TestSupport;
using ComboBox = System.Windows.Forms.ComboBox;

/// <summary>
/// The Preview forms on the host stand-in, in Data/Preview/model.txt (family 喷头 with type 标准, placed once as
/// 1001). No login is stored, and nothing answers at the setting's server address.
/// </summary>
[Collection("RevitHost")]
public class PreviewTests
{
    private readonly RevitHost.Host host = new RevitHost.Host(TextWriter.Null);
    private readonly Document doc;
    private readonly string dir = Path.Combine(Path.GetTempPath(), "PreviewTests");

    public PreviewTests()
    {
        doc = host.OpenModel(Data("Preview", "model.txt"));
        Directory.CreateDirectory(dir);
    }

    /// <summary>
    /// Shows the form and clicks its button; a file dialog is first sent to the files' folder (Mono's dialog opens in
    /// the folder it last showed, kept in ~/.mono/mwf_config, and its Open fails while that folder does not exist, as
    /// Desktop:// without ~/Desktop), then answered with the files; any other window is closed. Exceptions the form's
    /// handlers throw are handed back; the caller disposes the form.
    /// </summary>
    private Exception ShowAndClick(Form form, string button, params string[] files)
    {
        string Quote(string p) => "\"" + p + "\"";
        var answers = new Queue<string>(files.Length == 0 ? files : new[] { Quote(Path.GetDirectoryName(files[0])), string.Join(" ", files.Select(Quote)) });
        Exception thrown = null;
        ThreadExceptionEventHandler caught = (s, e) => thrown = thrown ?? e.Exception;
        EventHandler idle = (s, e) =>
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != form && f.Visible).ToList())
            {
                ComboBox name = f.Controls.OfType<ComboBox>().LastOrDefault(c => c.GetType() == typeof(ComboBox));
                if (name == null || name.Text != "" || answers.Count == 0)
                {
                    f.Close();
                    continue;
                }
                name.Text = answers.Dequeue();
                f.Controls.OfType<Button>().First(b => b.Text == "Open").PerformClick();
            }
        };
        Application.ThreadException += caught;
        Application.Idle += idle;
        try
        {
            form.Show();
            form.Controls.OfType<Button>().FirstOrDefault(b => b.Text == button)?.PerformClick();
            Application.DoEvents();
        }
        finally
        {
            Application.Idle -= idle;
            Application.ThreadException -= caught;
        }
        return thrown;
    }

    private string Copy(string name)
    {
        string path = Path.Combine(dir, name);
        File.Copy(Data("Preview", name), path, true);
        File.Delete(Path.ChangeExtension(path, ".jpg"));
        return path;
    }

    [Fact]
    public void UpdateRfaListsFamiliesWithPreviewsAndKeepsTheModel()
    {
        using var form = new FormUpdateRfa(new ExternalCommandData(host.UIApplication), host.UIApplication);
        string[] files = { Copy("风口.rfa"), Copy("喷头.rfa") };
        Assert.Null(ShowAndClick(form, "添加族", files));
        DataGridView grid = form.Controls.OfType<DataGridView>().Single();
        Assert.Equal(new[] { "风口", "喷头" }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[1].Value));
        DataGridViewRow row = grid.Rows[0];
        Assert.Equal(new object[] { 1, "2020", "基本" }, new[] { row.Cells[0].Value, row.Cells[2].Value, row.Cells[4].Value });
        Assert.IsAssignableFrom<System.Drawing.Image>(row.Cells[3].Value);
        // Each family was placed once for its preview, saved next to its file; 风口 was loaded for it and is gone
        // again, 喷头 was the project's own and stays with its instance.
        Assert.All(files, f => Assert.True(File.Exists(Path.ChangeExtension(f, ".jpg"))));
        Assert.DoesNotContain(new FilteredElementCollector(doc).OfClass(typeof(Family)).ToElements(), f => f.Name == "风口");
        Assert.NotNull(doc.GetElement(new ElementId(1001)));
        // The upload goes to the setting's server (this machine); no server answers, and the form handles that.
        Assert.Null(ShowAndClick(form, "上传"));
    }

    [Fact]
    public void UpdateRfaTakesAFamilyFileWithAnUpperCaseExtensionAndKeepsIt()
    {
        // The add dialog takes X.RFA as well: its preview is saved beside it as X.jpg, and the family file stays as it was.
        string rfa = Path.Combine(dir, "upper", "风口.RFA");
        Directory.CreateDirectory(Path.GetDirectoryName(rfa));
        File.Copy(Data("Preview", "风口.rfa"), rfa, true);
        File.Delete(Path.ChangeExtension(rfa, ".jpg"));
        using var form = new FormUpdateRfa(new ExternalCommandData(host.UIApplication), host.UIApplication);
        Assert.Null(ShowAndClick(form, "添加族", rfa));
        Assert.Equal("风口", form.Controls.OfType<DataGridView>().Single().Rows[0].Cells[1].Value);
        Assert.True(File.Exists(Path.ChangeExtension(rfa, ".jpg")));
        Assert.Equal(File.ReadAllBytes(Data("Preview", "风口.rfa")), File.ReadAllBytes(rfa));
    }

    [Fact]
    public void UpdateRfaInAViewWithoutALevelUndoesThePreviewPlacement()
    {
        // A 3D view has no level to place the family on for its preview: the load is undone and the row is still added.
        using (var t = new Transaction(doc, "3D"))
        {
            t.Start();
            host.UIApplication.ActiveUIDocument.ActiveView = View3D.CreateIsometric(doc, new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType)).FirstElementId());
            t.Commit();
        }
        using var form = new FormUpdateRfa(new ExternalCommandData(host.UIApplication), host.UIApplication);
        Assert.Null(ShowAndClick(form, "添加族", Copy("风口.rfa")));
        Assert.Equal("风口", form.Controls.OfType<DataGridView>().Single().Rows[0].Cells[1].Value);
        using (var next = new Transaction(doc, "next")) Assert.Equal(TransactionStatus.Started, next.Start());
        Assert.DoesNotContain(new FilteredElementCollector(doc).OfClass(typeof(Family)).ToElements(), f => f.Name == "风口");
    }

    [Fact]
    public void UpdateRfaUploadWithoutAReplyReportsTheFamilyAsNotStored()
    {
        // Nothing answers at the setting's server: the family's upload has no reply, so it is listed as failed, not
        // reported as uploaded.
        using var form = new FormUpdateRfa(new ExternalCommandData(host.UIApplication), host.UIApplication);
        Assert.Null(ShowAndClick(form, "添加族", Copy("风口.rfa")));
        var shown = new List<object>();
        using (OnOpenForms<Form>(f => shown.Add(f.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(f))))
            Assert.Null(ShowAndClick(form, "上传"));
        Assert.Contains("风口\n入库失败", shown);
        Assert.DoesNotContain("上传成功", shown);
    }

    [Fact]
    public void MyProjectListsNothingWithoutAStoredLogin()
    {
        using var form = new FormMyProject(new ExternalCommandData(host.UIApplication), doc, 0);
        // The first page is asked for the stored user's id, and there is no stored user.
        Assert.IsType<NullReferenceException>(ShowAndClick(form, null));
        Assert.Empty(form.Controls.OfType<TabControl>().Single().TabPages[0].Controls.OfType<ListView>().Single().Items);
    }
}
