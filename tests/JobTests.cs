// Jobs of 003's ComprehensiveCommands.cs behind their licence checks: the family library form (cmdFamilyManager) and
// the location history rows (cmdHistoryLocation, cmdAddsHistoryLocation) in the shipped user database.
using System.IO;
using System.Linq;
using System.Windows.Forms;
using JalleNia.CloudFamily.Utils;
using WELROREN.Command.FormCmd;
using WELROREN.Utils;
using Xunit;
using static TestSupport;

[Collection("RevitHost")]
public class JobTests
{
    [Fact]
    public void FamilyManagerHandsOverTheChosenLibraryFile()
    {
        // A family file in the library folder; what the test created is removed afterwards.
        bool made = !Directory.Exists(Product.FamilyLocation);
        string file = Path.Combine(Product.FamilyLocation, "x.rfa");
        Directory.CreateDirectory(Product.FamilyLocation);
        File.WriteAllText(file, "");
        var root = new TreeNode("族库");
        try
        {
            using (OnOpenForms<FormFamilyManager>(f =>
            {
                f.treeView1.SelectedNode = root.Nodes.Cast<TreeNode>().Single(n => n.Text == "x");
                f.Controls.OfType<Button>().First(b => b.Text == "确定").PerformClick();
            }))
            {
                var form = new FormFamilyManager(root, null, null, 2020, "", null);
                Assert.Equal(DialogResult.OK, form.ShowDialog());
                Assert.Equal(file, form.FamilyFilePath);
                Assert.Equal("x", form.FamilyName);
            }
        }
        finally
        {
            File.Delete(file);
            if (made) Directory.Delete(Product.FamilyLocation);
        }
    }

    [Fact]
    public void LocationHistoryRowIsWrittenAndReadBackForItsProject()
    {
        // The shipped user database (Data/User.db) is written; the test puts its copy back afterwards.
        using (DatabasesKept(Product.UserDbDir))
        {
            var help = new SqlLiteHelp();
            var row = new LocationInfo { ProjectName = "JobTests 项目", LevelName = "1F", SelectId = 424242, Describe = "O'Neil", Locationname = "A栋" };
            Assert.True(help.InsertUserHistoryData(row));
            LocationInfo back = help.GetLocationInfo("JobTests").Single();
            Assert.Equal(new object[] { "JobTests 项目", "1F", 424242, "O'Neil", "A栋" },
                new object[] { back.ProjectName, back.LevelName, back.SelectId, back.Describe, back.Locationname });
        }
    }
}
