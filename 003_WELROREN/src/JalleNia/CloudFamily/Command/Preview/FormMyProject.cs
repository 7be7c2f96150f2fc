/*
 * A Revit add-in dialog that lists cloud family files on three tabs and lets the user pick one.
 * Each tab's list is fetched one page at a time from a server as JSON, and every entry gets a
 * downloaded thumbnail. Form load, tab switches and pager clicks all go through the same per-tab
 * loaders. Confirming downloads the chosen family into mTmpFamilyDir, stores its file name in
 * FamilyName, calls a usage URL and closes with OK. Double-clicking an entry instead downloads and
 * decrypts the family, then opens FormParam for it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using WELROREN.Utils;
using JalleNia.CloudFamily.DataModel;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Utils.CustomControls;
using JalleNia.Until;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Color = System.Drawing.Color;
using Font = System.Drawing.Font;
using Form = System.Windows.Forms.Form;
using Image = System.Drawing.Image;
using Point = System.Drawing.Point;

namespace JalleNia.CloudFamily.Command.Preview
{
	public class FormMyProject : Form
	{
		/// <summary>
		/// Folder where thumbnails are downloaded before they are turned into bitmaps.
		/// </summary>
		private string strUIImageDir = Path.Combine(Product.InstallLocation, "");

		/// <summary>
		/// Folder that receives downloaded family files; it is also handed to FormParam.
		/// </summary>
		public string mTmpFamilyDir = Path.Combine(Product.InstallLocation, "");

		/// <summary>
		/// Folder holding the fallback thumbnail used when an entry has no usable image.
		/// </summary>
		public string DelDir = Path.Combine(Product.InstallLocation, "");

		private LoginUser user;

		private Document mDoc;

		private ExternalCommandData mCmd;

		public string FamilyName;

		private IContainer components;

		private TabControl tabControl1;

		private TabPage tabPage1;

		private Pager2 pagerCommon;

		private ImageList imageListCommonPreview;

		private Button btnYes;

		private ListView listViewCommonPreview;

		private TabPage tabPage3;

		private ListView listViewPersonalPreview;

		private Pager2 pagerPersonal;

		private TabPage tabPage2;

		private ListView listViewGroupPreview;

		private Pager2 pagerGroup;

		private ListView listView1GroupPreview;

		public FormMyProject(ExternalCommandData mcommandData, Document mdoc, int Type)
		{
			InitializeComponent();
			// The user is assigned before SelectedIndex is set, so any load started by the tab
			// change already has user.Id for its URL.
			user = CommonHelp.GetUserTime(true);
			mDoc = mdoc;
			mCmd = mcommandData;
			tabControl1.SelectedIndex = Type;
		}

		private void LoadCommonFamilies()
		{
			imageListCommonPreview.Images.Clear();
			listViewCommonPreview.Items.Clear();
			string baseUrl = UrlManage.GetProductUrlPerson2();
			// The URL carries the user id and the pager's 1-based page index and page size (40
			// from the designer).
			string url = string.Format("", baseUrl, user.Id, pagerCommon.PageIndex, pagerCommon.PageSize);
			string json = CommonHelp.getHtml(url);
			ServerStatusInfo<CloudFamilyInfos> result = null;
			try
			{
				result = JsonHelper.Deserialize<ServerStatusInfo<CloudFamilyInfos>>(json);
			}
			catch (Exception)
			{
				// Unparseable JSON resets the pager to zero records and leaves the list empty.
				pagerCommon.DrawControl(0);
				return;
			}
			if (result == null)
			{
				MessageBox.Show("");
				return;
			}
			// A non-200 status returns silently, so the list stays cleared and the pager keeps its
			// old count.
			if (!result.code.Equals(200))
			{
				return;
			}
			// All three lists share this image list, and every loader clears it first, so it only
			// holds images for the list being filled.
			imageListCommonPreview.ImageSize = new Size(80, 80);
			listViewCommonPreview.BeginUpdate();
			foreach (CloudFamilyInfo family in result.data.records)
			{
				if (family == null || family.md5filename == null || family.name == null)
				{
					continue;
				}
				AddPreviewItem(listViewCommonPreview, family);
			}
			listViewCommonPreview.EndUpdate();
			if (listViewCommonPreview.Items.Count > 0)
			{
				listViewCommonPreview.Items[0].Selected = true;
			}
			// The pager is redrawn from the server's total record count, not from the number of
			// rows shown.
			pagerCommon.DrawControl(result.data.total);
		}

		private void LoadGroupFamilies()
		{
			imageListCommonPreview.Images.Clear();
			listView1GroupPreview.Items.Clear();
			string baseUrl = UrlManage.GetProductUrlPerson3();
			string url = string.Format("", baseUrl, user.Id, pagerGroup.PageIndex, pagerGroup.PageSize);
			string json = CommonHelp.getHtml(url);
			ServerStatusInfo<CloudFamilyInfos> result = null;
			try
			{
				result = JsonHelper.Deserialize<ServerStatusInfo<CloudFamilyInfos>>(json);
			}
			catch (Exception)
			{
				pagerGroup.DrawControl(0);
				return;
			}
			if (result == null)
			{
				MessageBox.Show("");
				return;
			}
			if (!result.code.Equals(200))
			{
				return;
			}
			imageListCommonPreview.ImageSize = new Size(80, 80);
			listView1GroupPreview.BeginUpdate();
			// The pager is drawn once from this page's row count and then again from the server
			// total at the end.
			pagerGroup.DrawControl(result.data.records.Count);
			foreach (CloudFamilyInfo family in result.data.records)
			{
				if (family == null || family.md5filename == null || family.name == null)
				{
					continue;
				}
				AddPreviewItem(listView1GroupPreview, family);
			}
			listView1GroupPreview.EndUpdate();
			if (listView1GroupPreview.Items.Count > 0)
			{
				listView1GroupPreview.Items[0].Selected = true;
			}
			pagerGroup.DrawControl(result.data.total);
		}

		private void LoadPersonalFamilies()
		{
			imageListCommonPreview.Images.Clear();
			listViewPersonalPreview.Items.Clear();
			string baseUrl = UrlManage.GetProductUrlPerson4();
			string url = string.Format("", baseUrl, user.Id, pagerPersonal.PageIndex, pagerPersonal.PageSize);
			string json = CommonHelp.getHtml(url);
			ServerStatusInfo<CloudFamilyInfos> result = null;
			try
			{
				result = JsonHelper.Deserialize<ServerStatusInfo<CloudFamilyInfos>>(json);
			}
			catch (Exception)
			{
				pagerPersonal.DrawControl(0);
				return;
			}
			if (result == null)
			{
				MessageBox.Show("");
				return;
			}
			if (!result.code.Equals(200))
			{
				return;
			}
			imageListCommonPreview.ImageSize = new Size(80, 80);
			listViewPersonalPreview.BeginUpdate();
			pagerPersonal.DrawControl(result.data.records.Count);
			foreach (CloudFamilyInfo family in result.data.records)
			{
				if (family == null || family.md5filename == null || family.name == null)
				{
					continue;
				}
				AddPreviewItem(listViewPersonalPreview, family);
			}
			listViewPersonalPreview.EndUpdate();
			if (listViewPersonalPreview.Items.Count > 0)
			{
				listViewPersonalPreview.Items[0].Selected = true;
			}
			pagerPersonal.DrawControl(result.data.total);
		}

		/// <summary>
		/// Adds the thumbnail and the list row one after the other, so the row's ImageIndex (Count
		/// - 1) points at its image. This holds only while the image list and the list view are
		/// cleared and filled together.
		/// </summary>
		private void AddPreviewItem(ListView listView, CloudFamilyInfo family)
		{
			string tag = Path.GetFileNameWithoutExtension(family.md5filename);
			Bitmap bitmap = GetPreviewBitmap(family);
			bitmap.Tag = tag;
			imageListCommonPreview.Images.Add(bitmap);
			ListViewItem item = listView.Items.Add(family.name);
			item.ImageIndex = listView.Items.Count - 1;
			item.Tag = family;
		}

		private Bitmap GetPreviewBitmap(CloudFamilyInfo family)
		{
			string defaultImagePath = Path.Combine(DelDir, "");
			if (string.IsNullOrEmpty(family.image))
			{
				// Copying into a new Bitmap lets the using block dispose the loaded image, which
				// releases the file that Image.FromFile keeps open.
				using (Image defaultImage = Image.FromFile(defaultImagePath))
				{
					return new Bitmap(defaultImage);
				}
			}
			string imageUrl = string.Format("", UrlManage.GetImageUrl(), family.image);
			// The server file's base name is replaced by the family name, so "a1b2.png" for family
			// "Door" is saved as "Door.png".
			string imageName = family.image.Replace(Path.GetFileNameWithoutExtension(family.image), family.name);
			string imagePath = CombineFileInDir(strUIImageDir, imageName);
			// A name that CombineFileInDir rejects skips the download, and the method then falls
			// back to the default image.
			if (imagePath != null)
			{
				CommonHelp.Download(imageUrl, imagePath);
			}
			Bitmap bitmap = null;
			// A missing or zero-length download, or a file that FileToBitmap cannot turn into a
			// bitmap, also falls back to the default image.
			if (imagePath != null && File.Exists(imagePath) && new FileInfo(imagePath).Length > 0L)
			{
				bitmap = CommonHelp.FileToBitmap(imagePath);
			}
			if (bitmap == null)
			{
				bitmap = CommonHelp.FileToBitmap(defaultImagePath);
			}
			return bitmap;
		}

		private string DownloadFamily(CloudFamilyInfo family)
		{
			string url = string.Format("", UrlManage.GetDownloadUrl(true), family.id, user.Id);
			// Built the same way as the thumbnail name: "abc123.rfa" for family "Door" becomes
			// "Door.rfa".
			string fileName = family.md5filename.Replace(Path.GetFileNameWithoutExtension(family.md5filename), family.name);
			string filePath = CombineFileInDir(mTmpFamilyDir, fileName);
			if (filePath == null)
			{
				// Throws instead of writing outside mTmpFamilyDir when the family name holds path
				// parts.
				throw new ArgumentException("Invalid family file name: " + fileName);
			}
			CommonHelp.Download(url, filePath);
			return filePath;
		}

		/// <summary>
		/// Returns null unless fileName is a bare file name. For example, "sub/x.rfa" gives "x.rfa"
		/// from GetFileName, which differs from the input and is rejected. Empty, "." and ".." are
		/// rejected too.
		/// </summary>
		private static string CombineFileInDir(string dir, string fileName)
		{
			string name = Path.GetFileName(fileName);
			if (string.IsNullOrEmpty(name) || name == "." || name == ".." || name != fileName)
			{
				return null;
			}
			return Path.Combine(dir, name);
		}

		private void LoadSelectedTab()
		{
			// Tab pages are added in the order 1, 2, 3, so index 1 is the group tab and index 2
			// the personal tab. Any other index loads nothing.
			int index = tabControl1.SelectedIndex;
			if (index == 0)
			{
				LoadCommonFamilies();
			}
			if (index == 1)
			{
				LoadGroupFamilies();
			}
			if (index == 2)
			{
				LoadPersonalFamilies();
			}
		}

		private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
		{
			LoadSelectedTab();
		}

		private void btnYes_Click(object sender, EventArgs e)
		{
			int index = tabControl1.SelectedIndex;
			// If the selected index is not 0, 1 or 2, this empty instance is the one downloaded.
			CloudFamilyInfo family = new CloudFamilyInfo();
			if (index == 0)
			{
				if (listViewCommonPreview.SelectedItems == null || listViewCommonPreview.SelectedItems.Count <= 0)
				{
					// With nothing selected the dialog stays open and nothing is downloaded.
					return;
				}
				FamilyName = listViewCommonPreview.SelectedItems[0].Text;
				family = listViewCommonPreview.SelectedItems[0].Tag as CloudFamilyInfo;
			}
			if (index == 1)
			{
				if (listView1GroupPreview.SelectedItems == null || listView1GroupPreview.SelectedItems.Count <= 0)
				{
					return;
				}
				FamilyName = listView1GroupPreview.SelectedItems[0].Text;
				family = listView1GroupPreview.SelectedItems[0].Tag as CloudFamilyInfo;
			}
			if (index == 2)
			{
				if (listViewPersonalPreview.SelectedItems == null || listViewPersonalPreview.SelectedItems.Count <= 0)
				{
					return;
				}
				FamilyName = listViewPersonalPreview.SelectedItems[0].Text;
				family = listViewPersonalPreview.SelectedItems[0].Tag as CloudFamilyInfo;
			}
			string familyPath = DownloadFamily(family);
			// FamilyName is overwritten with the base name of the saved file, which is the family
			// name used in DownloadFamily.
			FamilyName = Path.GetFileNameWithoutExtension(familyPath);
			string usageUrl = string.Format("", UrlManage.GetBaseUrl(), user.Id, family.id);
			// The usage call's response is ignored; the dialog closes with OK whatever it returns.
			CommonHelp.getHtml(usageUrl);
			DialogResult = DialogResult.OK;
			Close();
		}

		private void ShowFamilyParams(ListView listView)
		{
			if (listView.SelectedItems == null || listView.SelectedItems.Count <= 0)
			{
				return;
			}
			ListViewItem item = listView.SelectedItems[0];
			CloudFamilyInfo family = item.Tag as CloudFamilyInfo;
			string familyPath = DownloadFamily(family);
			string familyFileName = Path.GetFileNameWithoutExtension(familyPath);
			// The decrypted copy goes in the same folder, under a path derived from the downloaded
			// file's path.
			string decryptedPath = familyPath.Replace(familyFileName, familyFileName + "");
			DESEncrypt.DecryptDES(familyPath, decryptedPath, "");
			// FormParam receives the clicked row and the temp folder, with no project info.
			FormParam formParam = new FormParam(item, mTmpFamilyDir, mCmd.Application, (ProjectInfos)null);
			formParam.ShowDialog();
		}

		private void listViewCommonPreview_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			ShowFamilyParams(listViewCommonPreview);
		}

		private void listView1GroupPreview_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			ShowFamilyParams(listView1GroupPreview);
		}

		private void listViewPersonalPreview_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			ShowFamilyParams(listViewPersonalPreview);
		}

		private void FormMyProject_Load(object sender, EventArgs e)
		{
			LoadSelectedTab();
		}

		private void pagerCommon_OnPageChanged(object sender, EventArgs e)
		{
			LoadCommonFamilies();
		}

		private void pagerGroup_OnPageChanged(object sender, EventArgs e)
		{
			LoadGroupFamilies();
		}

		private void pagerPersonal_OnPageChanged(object sender, EventArgs e)
		{
			LoadPersonalFamilies();
		}

		private void FormMyProject_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Reaches the form even while a child control has focus, because the designer sets
			// KeyPreview.
			if (e.KeyChar == (char)Keys.Escape)
			{
				Close();
			}
		}

		/// <summary>
		/// Disposes the designer's components container, which owns the shared image list.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout. All three visible lists use the shared image list as LargeImageList,
		/// and each pager starts at page 1 with 40 entries per page. On the group tab,
		/// listView1GroupPreview is the list the loaders fill; listViewGroupPreview sits far
		/// off-screen with no handlers.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(FormMyProject));
			tabControl1 = new TabControl();
			tabPage1 = new TabPage();
			listViewCommonPreview = new ListView();
			imageListCommonPreview = new ImageList(components);
			pagerCommon = new Pager2();
			tabPage3 = new TabPage();
			listViewPersonalPreview = new ListView();
			pagerPersonal = new Pager2();
			btnYes = new Button();
			listView1GroupPreview = new ListView();
			pagerGroup = new Pager2();
			listViewGroupPreview = new ListView();
			tabPage2 = new TabPage();
			tabControl1.SuspendLayout();
			tabPage1.SuspendLayout();
			tabPage3.SuspendLayout();
			tabPage2.SuspendLayout();
			SuspendLayout();
			// tabControl1
			tabControl1.Controls.Add(tabPage1);
			tabControl1.Controls.Add(tabPage2);
			tabControl1.Controls.Add(tabPage3);
			tabControl1.Font = new Font("", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
			tabControl1.Location = new Point(4, 12);
			tabControl1.Margin = new Padding(2, 3, 2, 3);
			tabControl1.Name = "";
			tabControl1.Padding = new Point(15, 6);
			tabControl1.SelectedIndex = 0;
			tabControl1.Size = new Size(1062, 746);
			tabControl1.TabIndex = 0;
			tabControl1.SelectedIndexChanged += new EventHandler(tabControl1_SelectedIndexChanged);
			// tabPage1
			tabPage1.Controls.Add(listViewCommonPreview);
			tabPage1.Controls.Add(pagerCommon);
			tabPage1.Location = new Point(4, 32);
			tabPage1.Margin = new Padding(2, 3, 2, 3);
			tabPage1.Name = "";
			tabPage1.Padding = new Padding(2, 3, 2, 3);
			tabPage1.Size = new Size(1054, 710);
			tabPage1.TabIndex = 0;
			tabPage1.Text = "";
			tabPage1.UseVisualStyleBackColor = true;
			// listViewCommonPreview
			listViewCommonPreview.Anchor = AnchorStyles.None;
			listViewCommonPreview.Font = new Font("", 9f);
			listViewCommonPreview.HideSelection = false;
			listViewCommonPreview.LargeImageList = imageListCommonPreview;
			listViewCommonPreview.Location = new Point(6, 1);
			listViewCommonPreview.Margin = new Padding(3, 4, 3, 4);
			listViewCommonPreview.MultiSelect = false;
			listViewCommonPreview.Name = "";
			listViewCommonPreview.Size = new Size(1044, 651);
			listViewCommonPreview.TabIndex = 4;
			listViewCommonPreview.UseCompatibleStateImageBehavior = false;
			listViewCommonPreview.MouseDoubleClick += new MouseEventHandler(listViewCommonPreview_MouseDoubleClick);
			// imageListCommonPreview
			imageListCommonPreview.ColorDepth = ColorDepth.Depth8Bit;
			imageListCommonPreview.ImageSize = new Size(16, 16);
			imageListCommonPreview.TransparentColor = Color.Transparent;
			// pagerCommon
			pagerCommon.Font = new Font("", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
			pagerCommon.Location = new Point(0, 662);
			pagerCommon.Margin = new Padding(5, 6, 5, 6);
			pagerCommon.Name = "";
			pagerCommon.PageIndex = 1;
			pagerCommon.PageSize = 40;
			pagerCommon.RecordCount = 0;
			pagerCommon.Size = new Size(1043, 45);
			pagerCommon.TabIndex = 3;
			pagerCommon.OnPageChanged += new EventHandler(pagerCommon_OnPageChanged);
			// tabPage3
			tabPage3.Controls.Add(listViewPersonalPreview);
			tabPage3.Controls.Add(pagerPersonal);
			tabPage3.Location = new Point(4, 32);
			tabPage3.Name = "";
			tabPage3.Padding = new Padding(3);
			tabPage3.Size = new Size(1054, 710);
			tabPage3.TabIndex = 2;
			tabPage3.Text = "";
			tabPage3.UseVisualStyleBackColor = true;
			// listViewPersonalPreview
			listViewPersonalPreview.Anchor = AnchorStyles.None;
			listViewPersonalPreview.Font = new Font("", 9f);
			listViewPersonalPreview.HideSelection = false;
			listViewPersonalPreview.LargeImageList = imageListCommonPreview;
			listViewPersonalPreview.Location = new Point(5, 1);
			listViewPersonalPreview.Margin = new Padding(3, 4, 3, 4);
			listViewPersonalPreview.MultiSelect = false;
			listViewPersonalPreview.Name = "";
			listViewPersonalPreview.Size = new Size(1044, 651);
			listViewPersonalPreview.TabIndex = 7;
			listViewPersonalPreview.UseCompatibleStateImageBehavior = false;
			listViewPersonalPreview.MouseDoubleClick += new MouseEventHandler(listViewPersonalPreview_MouseDoubleClick);
			// pagerPersonal
			pagerPersonal.Location = new Point(-4, 657);
			pagerPersonal.Margin = new Padding(6, 11, 6, 11);
			pagerPersonal.Name = "";
			pagerPersonal.PageIndex = 1;
			pagerPersonal.PageSize = 40;
			pagerPersonal.RecordCount = 0;
			pagerPersonal.Size = new Size(1206, 57);
			pagerPersonal.TabIndex = 6;
			pagerPersonal.OnPageChanged += new EventHandler(pagerPersonal_OnPageChanged);
			// btnYes
			btnYes.Location = new Point(992, 760);
			btnYes.Margin = new Padding(2, 3, 2, 3);
			btnYes.Name = "";
			btnYes.Size = new Size(65, 31);
			btnYes.TabIndex = 1;
			btnYes.Text = "";
			btnYes.UseVisualStyleBackColor = true;
			btnYes.Click += new EventHandler(btnYes_Click);
			// listView1GroupPreview
			listView1GroupPreview.Anchor = AnchorStyles.None;
			listView1GroupPreview.Font = new Font("", 9f);
			listView1GroupPreview.HideSelection = false;
			listView1GroupPreview.LargeImageList = imageListCommonPreview;
			listView1GroupPreview.Location = new Point(3, 0);
			listView1GroupPreview.Margin = new Padding(3, 4, 3, 4);
			listView1GroupPreview.MultiSelect = false;
			listView1GroupPreview.Name = "";
			listView1GroupPreview.Size = new Size(1045, 667);
			listView1GroupPreview.TabIndex = 3;
			listView1GroupPreview.UseCompatibleStateImageBehavior = false;
			listView1GroupPreview.MouseDoubleClick += new MouseEventHandler(listView1GroupPreview_MouseDoubleClick);
			// pagerGroup
			pagerGroup.Location = new Point(3, 668);
			pagerGroup.Margin = new Padding(5, 8, 5, 8);
			pagerGroup.Name = "";
			pagerGroup.PageIndex = 1;
			pagerGroup.PageSize = 40;
			pagerGroup.RecordCount = 0;
			pagerGroup.Size = new Size(1034, 40);
			pagerGroup.TabIndex = 5;
			pagerGroup.OnPageChanged += new EventHandler(pagerGroup_OnPageChanged);
			// listViewGroupPreview
			listViewGroupPreview.Anchor = AnchorStyles.None;
			listViewGroupPreview.Font = new Font("", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
			listViewGroupPreview.HideSelection = false;
			listViewGroupPreview.Location = new Point(-4265, -3437);
			listViewGroupPreview.Margin = new Padding(3, 4, 3, 4);
			listViewGroupPreview.MultiSelect = false;
			listViewGroupPreview.Name = "";
			listViewGroupPreview.Size = new Size(817, 562);
			listViewGroupPreview.TabIndex = 6;
			listViewGroupPreview.UseCompatibleStateImageBehavior = false;
			// tabPage2
			tabPage2.Controls.Add(listViewGroupPreview);
			tabPage2.Controls.Add(pagerGroup);
			tabPage2.Controls.Add(listView1GroupPreview);
			tabPage2.Font = new Font("", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
			tabPage2.Location = new Point(4, 32);
			tabPage2.Margin = new Padding(2, 3, 2, 3);
			tabPage2.Name = "";
			tabPage2.Padding = new Padding(2, 3, 2, 3);
			tabPage2.Size = new Size(1054, 710);
			tabPage2.TabIndex = 1;
			tabPage2.Text = "";
			tabPage2.UseVisualStyleBackColor = true;
			// FormMyProject
			AutoScaleDimensions = new SizeF(7f, 17f);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(1063, 793);
			Controls.Add(btnYes);
			Controls.Add(tabControl1);
			Font = new Font("", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			Icon = (Icon)resources.GetObject("");
			KeyPreview = true;
			Margin = new Padding(2, 3, 2, 3);
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "";
			ShowIcon = false;
			StartPosition = FormStartPosition.CenterScreen;
			Text = "";
			Load += new EventHandler(FormMyProject_Load);
			KeyPress += new KeyPressEventHandler(FormMyProject_KeyPress);
			tabControl1.ResumeLayout(false);
			tabPage1.ResumeLayout(false);
			tabPage3.ResumeLayout(false);
			tabPage2.ResumeLayout(false);
			ResumeLayout(false);
		}
	}
}
