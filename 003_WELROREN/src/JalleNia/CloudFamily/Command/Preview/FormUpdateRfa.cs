/*
 * Lists Revit family files (.rfa files, or the files unpacked from .zip archives) in a grid with
 * each file's version and a preview image, and lets the user set a category, a description,
 * attached files and a parameter value for each row before uploading the checked rows to a server.
 * btnAdd_Click builds the rows and records each file's full path in familyPaths. btnUpdate_Click
 * later finds those paths again by matching the checked row names against the file names without
 * extension, so rows must come from the add button before an upload can find them. A preview comes
 * first from the thumbnail stored in the file. If there is none, the family is loaded into the
 * active document inside a transaction, placed as a temporary instance, and its type preview is
 * read. The category picked through the grid is held once for the whole form, so it applies to
 * every family in an upload.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.DataModel;
using JalleNia.Until;
using Newtonsoft.Json;
using JalleNia.CloudFamily.RevitAPI2016;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;

namespace JalleNia.CloudFamily.Command.Preview
{
    public class FormUpdateRfa : System.Windows.Forms.Form
    {
        /// <summary>
        /// Kept for CreateImg's ExportObj and for the Revit application that the version conversion
        /// uses.
        /// </summary>
        public ExternalCommandData commandData;
        UIApplication uiApp;
        Document doc;
        /// <summary>
        /// Full paths of every file added through the dialogs, with no duplicates by path. The
        /// upload reduces this list to the paths of checked rows and then empties it.
        /// </summary>
        List<string> familyPaths;
        int ImageIndex = 1;
        /// <summary>
        /// Fallback picture in the install folder, shown in the preview column whenever no usable
        /// preview image is produced.
        /// </summary>
        public string DelDir;
        /// <summary>
        /// Form-wide rather than per row: the last classification chosen in the grid is sent with
        /// every family in the next upload.
        /// </summary>
        int cateId = 1; //类型id
        string cateName = "基本";

        /// <summary>
        /// Maps a row's family name to the newline-joined names of the extra files attached to it.
        /// An existing key blocks attaching again, and the map is emptied after each upload.
        /// </summary>
        Dictionary<string, string> romoteFamilypath;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.Button btnDel;
        private System.Windows.Forms.Button btnUpdate;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        private System.Windows.Forms.DataGridViewCheckBoxColumn colIsUpdate;
        private System.Windows.Forms.DataGridViewTextBoxColumn colName;
        private System.Windows.Forms.DataGridViewTextBoxColumn colVer;
        private System.Windows.Forms.DataGridViewImageColumn colImg;
        private System.Windows.Forms.DataGridViewTextBoxColumn colType;
        private System.Windows.Forms.DataGridViewTextBoxColumn colIntroduce;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPropList;
        private System.Windows.Forms.DataGridViewTextBoxColumn colCoding;
        private System.Windows.Forms.Button btnIntroduceForAll;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Button btn65UpdateRfa;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar1;


        /// <summary>
        /// The document comes from the active UI document at construction, so a project must be
        /// open when the form is created.
        /// </summary>
        public FormUpdateRfa(ExternalCommandData commandData1, UIApplication m_uiApp)
        {
            InitializeComponent();
            familyPaths = new List<string>();
            DelDir = Path.Combine(Product.InstallLocation, "Delete.png");
            romoteFamilypath = new Dictionary<string, string>();
            commandData = commandData1;
            uiApp = m_uiApp;
            doc = m_uiApp.ActiveUIDocument.Document;
            // Sorting is switched off on every column, including the ones the designer left
            // sortable, so rows stay in the order they were added.
            dataGridView1.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            foreach (DataGridViewColumn c in this.dataGridView1.Columns)
            {
                c.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                c.SortMode = DataGridViewColumnSortMode.NotSortable;
            }
            this.dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            // This runs after InitializeComponent, so it overrides the designer's row height of 35
            // and leaves room for the preview picture.
            this.dataGridView1.RowTemplate.Height = 80;
        }


        private void btnAdd_Click(object sender, EventArgs e)
        {
            // Names already in the grid (column 1) are collected first, so that a picked file
            // whose name without extension is already shown gets no second row.
            List<string> ExtFamilyPath = new List<string>();
            for (int i = 0; i < dataGridView1.Rows.Count; i++)
            {
                string Name = dataGridView1.Rows[i].Cells[1].Value.ToString();
                ExtFamilyPath.Add(Name);
            }
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "*.rfa;*.zip|*.rfa;*.zip";
            dlg.Multiselect = true;
            List<string> NewFamilyPath = new List<string>();

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                string[] names = dlg.FileNames;
                for (int i = 0; i < names.Length; i++)
                {
                    // The test is a substring match on ".rfa" or ".RFA" anywhere in the path, not
                    // an extension check.
                    if (names[i].Contains(".rfa") || (names[i].Contains(".RFA") && !familyPaths.Contains(names[i])))
                    {
                        familyPaths.Add(names[i]);
                        NewFamilyPath.Add(names[i]);
                    }
                    if (names[i].Contains(".zip") || names[i].Contains(".ZIP"))
                    {
                        // Every archive is unpacked into the same ZipFile folder under the install
                        // location. Each path that GetListFileZipDir returns for that folder
                        // becomes a new row candidate.
                        string zipDir = Path.Combine(Product.InstallLocation, "ZipFile");
                        CommonHelp.ToUnzip(names[i], zipDir);
                        List<String> list = CommonHelp.GetListFileZipDir(zipDir);
                        foreach (string s in list)
                        {
                            if (!familyPaths.Contains(names[i])) familyPaths.Add(s);
                            NewFamilyPath.Add(s);
                        }

                    }
                }
                List<String> NamesList = new List<string>();
                foreach (string s in NewFamilyPath)
                {
                    string newName = Path.GetFileNameWithoutExtension(s);
                    if (ExtFamilyPath.Count > 0 && ExtFamilyPath.Contains(newName))
                        continue;
                    NamesList.Add(newName);
                    int rowIndex = dataGridView1.Rows.Add();

                    // New rows start checked; the upload reads this value with Convert.ToBoolean,
                    // which turns 1 into true.
                    dataGridView1.Rows[rowIndex].Cells[0].Value = 1;

                    dataGridView1.Rows[rowIndex].Cells[1].Value = newName;

                    int verInt = 2016;
                    // The out argument replaces 2016 with the version read from the file without
                    // opening it in Revit.
                    RevitVersionExtension.GetRevitVersionByNotOpenFile(s, out verInt);
                    var verName1 = doc.Application.VersionName;

                    string ver = verInt.ToString(); //族版本
                    // Keeps only the digits of the running Revit's version name, for example
                    // "Autodesk Revit 2018" becomes "2018". This is compared with the family
                    // version below.
                    string appVer = Regex.Replace(verName1, @"\D", "");
                    // The stored thumbnail is tried first. A null result sends the row down the
                    // load-and-place path in the else branch.
                    string imgPath = GetThumbnailImage2014(s);
                    dataGridView1.Rows[rowIndex].Cells[2].Value = ver;
                    if (imgPath != null)
                    {
                        FileInfo fi = new FileInfo(imgPath);
                        // A zero-length image file is treated as no preview, and the fallback
                        // picture is shown instead.
                        if (fi.Length > 0)
                            dataGridView1.Rows[rowIndex].Cells[3].Value = Image.FromFile(imgPath);
                        else
                        {
                            imgPath = Path.Combine(DelDir);
                            dataGridView1.Rows[rowIndex].Cells[3].Value = Image.FromFile(imgPath);
                        }
                    }
                    else
                    {
                        // The rendered preview is saved as a .jpg beside the family file. This is
                        // the same path GetThumbnailImage2014 checks first, so a later add of the
                        // same file reuses it.
                        imgPath = Path.ChangeExtension(s, ".jpg");
                        Transaction t = new Transaction(doc, "a");
                        // A family the project already holds is used as it is and stays in the project.
                        bool inProject = findFamilyByName(newName, doc) != null;
                        string an = "";
                        t.Start();
                        // Loads the family inside a sub-transaction of t when it is not already in
                        // the document. A null result rolls back the whole transaction and shows
                        // the fallback picture.
                        FamilySymbol tempSymbol = GetFamilySymbolByName(s, doc, ref an);
                        if (tempSymbol == null)
                        {
                            t.RollBack();
                            imgPath = Path.Combine(DelDir);
                            dataGridView1.Rows[rowIndex].Cells[3].Value = Image.FromFile(imgPath);
                        }
                        else
                        {
                            try
                            {
                                if (!tempSymbol.IsActive) { tempSymbol.Activate(); }
                                // A temporary instance is placed at (1000,0,0) on the active
                                // view's level. It is deleted again before the commit, so the
                                // committed transaction leaves no new instance behind.
                                FamilyInstance temp = doc.Create.NewFamilyInstance(new XYZ(1000, 0, 0), tempSymbol,
                                    doc.ActiveView.GenLevel, StructuralType.NonStructural);
                                FamilySymbol tempRdb = temp.Symbol;
                                // The preview is requested at 100×100 pixels. A null image leaves
                                // the preview cell empty, but the cleanup still runs.
                                var image = tempRdb.GetPreviewImage(new System.Drawing.Size(100, 100));
                                if (image != null)
                                {
                                    image.Save(imgPath);
                                    FileInfo fi = new FileInfo(imgPath);
                                    if (fi.Length > 0)
                                        dataGridView1.Rows[rowIndex].Cells[3].Value = Image.FromFile(imgPath);
                                    else
                                    {
                                        imgPath = Path.Combine(DelDir);
                                        dataGridView1.Rows[rowIndex].Cells[3].Value = Image.FromFile(imgPath);
                                    }
                                }

                                doc.Delete(temp.Id);
                                if (!inProject) doc.Delete(tempRdb.Family.Id);
                                t.Commit();
                            }
                            catch (Exception)
                            {
                                // Placement refused (a hosted family, or an active view without a
                                // level): the load is undone, and the row keeps no preview.
                                t.RollBack();
                            }
                        }

                    }


                    // The category cell starts as "基本", the same text as cateName's initial value.
                    dataGridView1.Rows[rowIndex].Cells[4].Value = "基本";

                    dataGridView1.Rows[rowIndex].Cells[5].Value = "";
                    dataGridView1.Rows[rowIndex].Cells[6].Value = "";

                    int iVer = int.Parse(appVer);
                    // A family newer than the running Revit still keeps its row; the user only
                    // gets a warning. For example, a 2019 family shown in Revit 2018 gives 2018 <
                    // 2019 and shows the message.
                    if (iVer < verInt)
                    {
                        MessageBox.Show(newName + "高版本族需要单独添加！", "提示");
                    }
                }
                // The names of the rows just added are posted as a JSON list. The names in the
                // reply's data are shown under the "已上传" title. A reply containing "登录失效", or one
                // that cannot be parsed, shows nothing.
                string url = UrlManage.GetCMUrl();
                var sendPost = JsonHelper.Serialize(NamesList);

                string jsonText1 = CommonHelp.PostUrl(url, sendPost);
                if (jsonText1 != null)
                {
                    if (!jsonText1.Contains("登录失效"))
                    {
                        try
                        {
                            ServerStatusInfo<List<string>> m_info1 = JsonHelper.Deserialize<ServerStatusInfo<List<string>>>(jsonText1);

                            List<string> notUploadList;
                            notUploadList = m_info1.data;
                            if (notUploadList.Count > 0)
                            {
                                string msg = "";
                                foreach (string s in notUploadList)
                                {
                                    msg = msg + s + "\n";

                                }
                                MessageBox.Show(msg, "已上传");
                            }

                        }
                        catch
                        {
                        }


                    }
                }
            }
        }






        /// <summary>
        /// 根据名称获取族类型，并加载到Revit中
        /// </summary>
        /// <param name="dir">物理路径</param>
        public Autodesk.Revit.DB.FamilySymbol GetFamilySymbolByName(string dir, Autodesk.Revit.DB.Document doc, ref string loadMSG)
        {
            // Returns the first type of the family named after the file. The file is loaded only
            // when no type of that family is in the document yet. The caller must already have a
            // transaction open, because the load runs in a SubTransaction. loadMSG is set only for
            // an empty name or a missing file; a failed load returns null with no message.
            string name = Path.GetFileNameWithoutExtension(dir);
            Autodesk.Revit.DB.FamilySymbol ExFamilySymbol = null;
            if (string.IsNullOrEmpty(name)) { loadMSG = "该族名为空"; return ExFamilySymbol; }

            ExFamilySymbol = findFamilyByName(name, doc);
            if (ExFamilySymbol == null)
            {
                string relpath = Path.Combine(dir);
                //重新路径检查
                if (System.IO.File.Exists(relpath) == false) { loadMSG = "族不存在"; return ExFamilySymbol; }
                // The sub-transaction lets a failed load be undone on its own while the caller's
                // transaction stays open.
                SubTransaction st = new SubTransaction(doc);
                st.Start();
                Family family = null;
                doc.LoadFamily(relpath, out family);
                if (family == null)
                {
                    //没有取到值，加载未成功
                    st.RollBack();
                    return null;
                }
                // LoadFamily hands back the Family, not a type, so the document is searched again
                // by name to get a FamilySymbol.
                ExFamilySymbol = findFamilyByName(name, doc);
                st.Commit();

            }
            return ExFamilySymbol;
        }



        private List<string> CreateImg(List<string> rfaList, List<string> idList, UIDocument doc, out List<string> catList, out List<string> madeList, out List<string> preList, out List<T_PropType> tList)
        {
            // Returns the "_temp.rfa" paths that each family would use in a subfolder named after
            // it. For example, C:\f\Door.rfa gives C:\f\Door\Door_temp.rfa; these paths are only
            // built here, not created. All families share one transaction. Any exception rolls the
            // whole transaction back and returns the paths gathered so far, and the out lists keep
            // what they had collected by then.
            tList = new List<T_PropType>();
            catList = new List<string>();
            madeList = new List<string>();
            preList = new List<string>();
            Document document = doc.Document;
            List<string> rfaFilePaths = new List<string>();
            ExportObj eo = new ExportObj(commandData);




            string loadMSG = "";
            Transaction transaction = new Transaction(document, "a");
            try
            {
                transaction.Start();
                foreach (var family in rfaList)
                {
                    string newFamilyPath = family.Replace(".rfa", ".jpg");
                    string name = Path.GetFileNameWithoutExtension(family);
                    string directory = Path.GetDirectoryName(family);

                    FamilySymbol symbol = GetFamilySymbolByName(family, document, ref loadMSG);
                    if (!symbol.IsActive)
                    {
                        symbol.Activate();
                    }
                    // An instance is placed so that its instance parameters and its category can
                    // be read. It is deleted again after reading.
                    FamilyInstance temp = document.Create.NewFamilyInstance(new XYZ(1000, 0, 0), symbol, document.ActiveView.GenLevel, StructuralType.NonStructural);

                    var paraset = temp.Parameters;
                   
                    // tList is flat across all families, with no marker between them. For example,
                    // two families with 30 and 25 parameters give 55 entries in the order they
                    // were read.
                    foreach(Parameter p in paraset)
                    {
                        T_PropType propType = new T_PropType
                        {
                            MemTypeID = 0,
                            PropType = 0,
                            Unit = "",
                            ParamType = "Other"
                        };
                        propType.PropName = p.Definition.Name;
                        // ElementId and other storage types fall through the switch. Their
                        // DefaultVal stays null and becomes "" below, the same as a parameter with
                        // no display string.
                        switch (p.StorageType)
                        {
                            case StorageType.Double:
                                propType.DefaultVal = p.AsValueString();
                                break;
                            case StorageType.Integer:
                                propType.DefaultVal = p.AsValueString();
                                break;
                            case StorageType.String:
                                propType.DefaultVal = p.AsValueString();
                                break;
                        }
                        if (propType.DefaultVal == null)
                        {
                            propType.DefaultVal = "";
                        }
                        tList.Add(propType);
                    }

                    // One category name is added per family, so catList lines up with rfaList by
                    // index until an exception stops the loop.
                    catList.Add(temp.Category.Name);

                    document.Delete(temp.Id);


                    string imgPath = Product.InstallLocation + "\\Img\\";
       


                    string imgPath1 = directory + "\\" + name + "\\" + name + "_type.png";
                    string newFamilyPath1 = directory + "\\" + name + "\\" + name + "_temp.rfa";
                    string oldPath = directory + "\\" + name + "\\" + name + ".rfa";
                    string newPath = directory + "\\" + name + "\\" + name + "_pre.rfa";

                    rfaFilePaths.Add(newFamilyPath1);

                }
                transaction.Commit();
            }
            catch
            {
                transaction.RollBack();
            }
            return rfaFilePaths;
        }


        /// <summary> 
        /// 族名字查找族类型 
        /// </summary> 
        private FamilySymbol findFamilyByName(string FamilyName, Document document)
        {
            // Scans every FamilySymbol in the document and returns the first one whose family name
            // matches exactly (case-sensitive), or null. Both the add button and
            // GetFamilySymbolByName use it to tell whether a family is already loaded.
            FilteredElementCollector fec = new FilteredElementCollector(document);
            List<Element> Elems = fec.OfClass(typeof(FamilySymbol)).ToElements().ToList<Element>();
            if (Elems == null || Elems.Count == 0) return null;
            foreach (Element e in Elems)
            {
                FamilySymbol fs = e as FamilySymbol;
                if (fs == null)
                    continue;
                else if (fs.Family.Name == FamilyName)
                    return fs;
            }
            return null;
        }


        private void btnDel_Click(object sender, EventArgs e)
        {

            if (MessageBox.Show("是否确认删除！", "信息提示", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) ==
                DialogResult.Yes)
            {
                // The count is taken once, and the first selected row is removed each time. Each
                // removal shrinks SelectedRows, so index 0 is always the next selected row.
                // familyPaths is left as it is, but the upload only looks up names of rows still
                // in the grid.
                int num = dataGridView1.SelectedRows.Count;
                while (num > 0)
                {

                    if (!dataGridView1.SelectedRows[0].IsNewRow)
                        dataGridView1.Rows.RemoveAt(dataGridView1.SelectedRows[0].Index);
                    num--;
                }
            }

        }

        public static bool IsFileInUse(string fileName)
        {
            // Starts as true, so any failure to open the file exclusively is reported as in use,
            // including a missing file or denied access.
            bool inUse = true;
            FileStream fs = null;

            try
            {
                fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None);

                inUse = false;
            }
            catch
            {
            }
            finally
            {
                if (fs != null)
                    fs.Close();
            }

            return inUse;//true表示正在使用,false没有使用
        }

        private void btnUpdate_Click(object sender, EventArgs e)
        {
            toolStripProgressBar1.Visible = false;
            // The logged-in user is fetched before anything else; its Id goes into every post
            // below.
            LoginUser user = CommonHelp.GetUserTime(true);
            List<string> name = new List<string>();
            List<string> type = new List<string>();
            List<string> introduce = new List<string>();
            bool anyIntroduce = false;
            // name, type and introduce stay index-aligned for checked rows only. type holds column
            // 5 (description) text and introduce holds column 7 (parameter) text, with "" for an
            // empty parameter cell.
            for (int i = 0; i < dataGridView1.Rows.Count; i++)
            {
                if (Convert.ToBoolean(dataGridView1.Rows[i].Cells[0].Value))
                {
                    string Name = dataGridView1.Rows[i].Cells[1].Value.ToString();
                    name.Add(Name);
                    string Type = dataGridView1.Rows[i].Cells[5].Value.ToString();
                    type.Add(Type);
                    if (dataGridView1.Rows[i].Cells[7].Value == null)
                    {
                        introduce.Add("");
                    }
                    else
                    {
                        string Coding = dataGridView1.Rows[i].Cells[7].Value.ToString();
                        introduce.Add(Coding);
                        anyIntroduce = true;
                    }
                }
            }
            if (name.Count == 0)
            {
                MessageBox.Show("请至少选择一个族进行更新");
                return;
            }
            List<string> upNames = new List<string>();
            // Each checked name takes the first added path with the same file name without
            // extension. A checked row with no such path is silently left out.
            foreach (string n in name)
            {
                foreach (string fp in familyPaths)
                {
                    string rvtName = Path.GetFileNameWithoutExtension(fp);
                    if (n == rvtName)
                    {
                        upNames.Add(fp);
                        break;
                    }
                }
            }

            if (upNames.Count == 0)
            {
                MessageBox.Show("用户未添加族");
                return;
            }

            // From here on, familyPaths holds only the matched paths; all other added paths,
            // including attached files under other names, are dropped.
            familyPaths = upNames;



            string imgPath = "";

            List<string> failList = new List<string>();
            List<string> postList = new List<string>();

            string postUrl = UrlManage.UpdateEltInfo();

            //搜集上传数据
            foreach (string familyName in familyPaths)
            {
                Application.DoEvents();
                string rfaName = Path.GetFileNameWithoutExtension(familyName);

                string directory = Path.GetDirectoryName(familyName);
                // Path of the "_temp.rfa" file in a subfolder named after the family. It is
                // uploaded further down only if it exists.
                string smallPath = directory + "\\" + rfaName + "\\" + rfaName + "_temp.rfa";

                string name2 = rfaName;
                int strAppVerName = FamilyHelper.GetRevitVersion(familyName);
                string strDesc = "";
                string g_code = "";
                // Finds this family's description and parameter text by its name in the
                // checked-row lists; both stay "" when no name matches.
                for (int i = 0; i < name.Count; i++)
                {
                    if (name[i].Equals(name2))
                    {
                        strDesc = type[i];
                        g_code = introduce[i];
                        break;
                    }
                }
    
                // A non-empty parameter value is written into the family file before the file is
                // uploaded.
                if (!string.IsNullOrEmpty(g_code))
                {
                    FamilyHelper.WritePara(doc, familyName, g_code);
                }

                // A path with no ".rfa" in it is uploaded here and then uploaded again just below,
                // like every other path.
                if (!familyName.Contains(".rfa"))
                {
                    string urlPre = UrlManage.GetUploadUrl();
                    CommonHelp.UploadRequest(urlPre, familyName);
                }
               


                Application.DoEvents();
              
                #region 上传族多格式文件
                string host3 = UrlManage.GetUploadUrl();

                string jsonText3 = CommonHelp.UploadRequest(host3, familyName);
                ServerStatusInfo<tempMd5> m_MD5_Data = null;
                try
                {
                    m_MD5_Data = JsonHelper.Deserialize<ServerStatusInfo<tempMd5>>(jsonText3);
                    // The name the server stored the file under gives the other two names; for
                    // example, "abc.rfa" yields "abc.obj" and "abc.mtl".
                    string tempName = m_MD5_Data.data.rfaFileMD5Name.Replace(".rfa", "");
                    postInfo postTemp = new postInfo();
                    postTemp.rfaFileMD5Name = m_MD5_Data.data.rfaFileMD5Name;
                    postTemp.objFileMD5Name = tempName + ".obj";
                    postTemp.mtlFileMD5Name = tempName + ".mtl";
                    postTemp.userId = user.Id;
                    postTemp.categoryId = cateId;
                    postTemp.categoryName = cateName;
                    postTemp.productDesc = strDesc;
                    postTemp.coding = g_code;
                    postTemp.ParaVersion = strAppVerName;
                    postTemp.image = "";
                    postTemp.familyName = rfaName;
                    postTemp.fparams = null;
                    var sendPost = JsonHelper.Serialize(postTemp);

                    // Each post body is kept so that it can be sent again after the loop when no
                    // family failed.
                    postList.Add(sendPost);
                    // A reply without "success" marks the family as failed, and so does an
                    // exception anywhere in this block (an upload reply missing or unparsable, no
                    // reply to the post).
                    string jsonText = CommonHelp.PostUrl(postUrl, sendPost);
                    if (!jsonText.Contains("success"))
                    {
                        failList.Add(rfaName);
                    }

                    #region 上传refa文件

                    if (File.Exists(smallPath))
                    {
                        Application.DoEvents();
                        string targetFileName = Path.GetFileName(smallPath);

                        string host2 = UrlManage.GetUploadUrl();

                        string jsonText2 = CommonHelp.UploadRequest(host2, smallPath);

                    }
                    #endregion


                }
                catch (Exception)
                {
                    failList.Add(rfaName);
                }
                #endregion
            }
            // Only when every family succeeded is each saved post sent again. There is a 500 ms
            // pause before each one, and up to three tries until the reply contains "success";
            // errors are ignored. If any family failed, nothing is reposted and the failed names
            // are listed instead.
            if (failList.Count == 0)
            {
                foreach (string s in postList)
                {
                    try
                    {
                        Thread.Sleep(500);
                        string jsonText = CommonHelp.PostUrl(postUrl, s);
                        if (!jsonText.Contains("success"))
                        {
                            jsonText = CommonHelp.PostUrl(postUrl, s);
                            if (!jsonText.Contains("success"))
                            {
                                jsonText = CommonHelp.PostUrl(postUrl, s);
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                MessageBox.Show("上传成功");
            }
            else
            {
                string msg = "";
                foreach (string f in failList)
                {
                    msg = msg + f + "\n";
                }
                MessageBox.Show(msg + "入库失败");
            }

            // The grid rows stay after an upload, but their paths are gone. Uploading again
            // without re-adding the files shows "用户未添加族".
            familyPaths.Clear();
            romoteFamilypath.Clear();
        }

        public void SwitchTo3DView(UIDocument uidoc, Transaction transation)
        {
            // 当前文档
            Document doc = uidoc.Document;

            // If the active view is not a View3D, the view named "{3D}" is used. If there is none,
            // an isometric view is created from the view family type named "三维视图". The caller's
            // transaction is started and committed here, so it must not already be running.
            Type type = doc.ActiveView.GetType();
            // 如果没有在三维视图下，则进行切换
            if (!typeof(View3D).Equals(type))
            {
                View3D view3D = null;
                // 查找三维视图
                var viewTypes = new FilteredElementCollector(doc).OfClass(typeof(View3D));
                // 遍历当前文档中的三维视图
                foreach (View3D view in viewTypes)
                {
                    if ("{3D}".Equals(view.Name))
                    {
                        view3D = view;
                        break;
                    }
                }
                // 如果没有三维视图，则新创建一个三维视图
                if (view3D == null)
                {
                    ElementId viewFamilyType = new ElementId(0);

                    FilteredElementCollector viewTemp = new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType));

                    foreach (var vt in viewTemp.ToList())
                    {
                        if ("三维视图".Equals(vt.Name))
                        {
                            transation.Start("切换三维视图");
                            view3D = View3D.CreateIsometric(doc, vt.Id);
                            transation.Commit();
                            break;
                        }
                    }
                }
                uidoc.ActiveView = view3D;
            }
        }

        private string GetQueryCode(List<string> arr1, List<string> arr2, string str)
        {
            // Returns the arr2 entry at the first index where arr1 equals str, or "" when no entry
            // matches; arr2 must be at least as long as arr1 up to that index.
            for (int i = 0; i < arr1.Count; i++)
            {
                if (arr1[i].Equals(str))
                {
                    return arr2[i];
                }
            }
            return "";
        }

        private void dataGridView1_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            switch (e.ColumnIndex)
            {
                // The column 4 case does not check the row index, so a header click also opens the
                // classifier. The choice goes to every selected row and to the form-wide cateId
                // and cateName.
                case 4:
                    FormClassify form = new FormClassify(1);
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        foreach (DataGridViewRow rowN in this.dataGridView1.SelectedRows)
                        {
                            int row = rowN.Index;
                            dataGridView1.Rows[row].Cells[4].Value = form.selectText;
                        }
                        cateId = form.catorId;
                        cateName = form.selectText;
                    }
                    break;
                case 5:
                    if (e.RowIndex < 0)
                        break;
                    // Column 5 holds the description that the upload sends as productDesc; it is
                    // edited in FormIntroduce, starting from the current text.
                    string oldInfo = dataGridView1.Rows[e.RowIndex].Cells[5].Value.ToString();
                    FormIntroduce fi = new FormIntroduce(oldInfo);
                    if (fi.ShowDialog() == DialogResult.OK)
                    {
                        dataGridView1.Rows[e.RowIndex].Cells[5].Value = fi.strInfo;
                    }
                    break;
                case 6:
                    {
                        if (e.RowIndex < 0)
                            break;
                        OpenFileDialog dlg = new OpenFileDialog();
                        dlg.Multiselect = true;

                        if (dlg.ShowDialog() == DialogResult.OK)
                        {
                            string rfaname = dataGridView1.Rows[e.RowIndex].Cells[1].Value.ToString();
                            // Each row name can hold only one set of attached files until that
                            // entry is removed.
                            if(romoteFamilypath.Keys.Contains(rfaname))
                            {
                                MessageBox.Show("该族已有额外附参，请先删除再添加");
                                break;
                            }
                            
                            string names = "";
                            
                            string[] fnames = dlg.FileNames;
                            foreach (var v in fnames)
                            {
                                string pname = Path.GetFileNameWithoutExtension(v);
                                names = names + pname + "\n";
                                // Attached files join familyPaths, with duplicates by path
                                // skipped. The cell shows their names one per line, the same text
                                // that is stored in romoteFamilypath.
                                if (!familyPaths.Contains(v))
                                    familyPaths.Add(v);
                            }
                            romoteFamilypath.Add(rfaname, names);
                            
                            dataGridView1.Rows[e.RowIndex].Cells[6].Value = names;
                        }
                    }
                    break;
            }
        }

        //转图片
        private string GetThumbnailImage2014(string famPath)
        {
            // Returns the path of a .jpg beside the family file. A .jpg that already exists there
            // is returned without being regenerated. Otherwise the thumbnail stored in the file is
            // saved to that path. Uninitialized storage, a missing thumbnail or any exception
            // returns null.
            try
            {
                ReadFamliyPara.Storage storage = new ReadFamliyPara.Storage(famPath);
                if (storage.IsInitialized == false)
                { return null; }
                string path = Path.ChangeExtension(famPath, ".jpg");
                if (File.Exists(path) == true)
                {
                    return path;
                }
                using (System.Drawing.Image storageImg = storage.ThumbnailImage.GetPreviewAsImage())
                {
                    if (storageImg == null) return null;
                    storageImg.Save(path);
                    return path;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        private void FormUpdateRfa_Paint(object sender, PaintEventArgs e)
        {
            // Clears the whole form surface with its own background color.
            e.Graphics.Clear(this.BackColor);
        }

        private void btnIntroduceForAll_Click(object sender, EventArgs e)
        {
            FormIntroduce fi = new FormIntroduce("所有被选中族都将被追加这个参数", true);
            if (fi.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // The text from FormIntroduce goes into column 7 (parameter) of every selected
                    // row; any exception stops the loop without a message.
                    for (int i = 0; i < dataGridView1.SelectedRows.Count; i++)
                    {
                       
                        dataGridView1.SelectedRows[i].Cells[7].Value = fi.strInfo;
                        
                    }
                }
                catch { }
            }
        }

        private void FormUpdateRfa_KeyPress(object sender, KeyPressEventArgs e)
        {
            // The designer sets KeyPreview to true, so Esc closes the form whichever control has
            // focus.
            if (e.KeyChar == (char)Keys.Escape)
                this.Close();
        }

        private void btn65UpdateRfa_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "*.rfa|*.rfa";
            dlg.Multiselect = true;
            List<string> files = new List<string>();
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                string[] names = dlg.FileNames;
                // The output folder is built from the first picked file's folder and the running
                // Revit's version name, and it is created if it is missing.
                string dir = Path.GetDirectoryName(names[0]);
                for (int i = 0; i < names.Length; i++)
                {
                    if (names[i].Contains(".rfa") || names[i].Contains(".RFA"))
                    {
                        files.Add(names[i]);
                    }
                  }
                string targetDir = dir + "//" + commandData.Application.Application.VersionName;
                if (!Directory.Exists(targetDir))
                {
                    Directory.CreateDirectory(targetDir);
                }
                this.toolStripProgressBar1.Visible = true;
                toolStripProgressBar1.Maximum = files.Count();
                // The progress bar runs from 1 to the file count. A file that throws skips
                // PerformStep, so the bar stops short by one step for each failed file.
                toolStripProgressBar1.Minimum = 1;
                toolStripProgressBar1.Value = 1;
                toolStripProgressBar1.Step = 1;
                foreach (var v in files)
                {
                    try
                    {
                        FileInfo fi = new FileInfo(v);
                        // Each file is converted with the running Revit application into the
                        // version folder. Failures are skipped without a message, and the final
                        // message is shown either way.
                        FamilyHelper.UpdateRFA(commandData.Application.Application,
                       fi, targetDir);
                        toolStripProgressBar1.PerformStep();
                    }
                    catch (Exception)
                    {
                        continue;
                    }

                }

                toolStripProgressBar1.Visible = false;
                MessageBox.Show("转化完成");
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer's component container when there is one, then the form itself.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormUpdateRfa));
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnDel = new System.Windows.Forms.Button();
            this.btnUpdate = new System.Windows.Forms.Button();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.colIsUpdate = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.colName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colVer = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colImg = new System.Windows.Forms.DataGridViewImageColumn();
            this.colType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colIntroduce = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPropList = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colCoding = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripProgressBar1 = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.btnIntroduceForAll = new System.Windows.Forms.Button();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.btn65UpdateRfa = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnAdd
            // 
            this.btnAdd.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnAdd.Location = new System.Drawing.Point(12, 14);
            this.btnAdd.Margin = new System.Windows.Forms.Padding(2);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(79, 30);
            this.btnAdd.TabIndex = 1;
            this.btnAdd.Text = "添加族";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnDel
            // 
            this.btnDel.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnDel.Location = new System.Drawing.Point(95, 14);
            this.btnDel.Margin = new System.Windows.Forms.Padding(2);
            this.btnDel.Name = "btnDel";
            this.btnDel.Size = new System.Drawing.Size(58, 30);
            this.btnDel.TabIndex = 3;
            this.btnDel.Text = "删除";
            this.btnDel.UseVisualStyleBackColor = true;
            this.btnDel.Click += new System.EventHandler(this.btnDel_Click);
            // 
            // btnUpdate
            // 
            this.btnUpdate.BackColor = System.Drawing.Color.DodgerBlue;
            this.btnUpdate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnUpdate.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnUpdate.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.btnUpdate.Location = new System.Drawing.Point(157, 15);
            this.btnUpdate.Margin = new System.Windows.Forms.Padding(2);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.Size = new System.Drawing.Size(78, 30);
            this.btnUpdate.TabIndex = 4;
            this.btnUpdate.Text = "上传";
            this.btnUpdate.UseVisualStyleBackColor = false;
            this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.BackgroundColor = System.Drawing.Color.White;
            this.dataGridView1.ColumnHeadersHeight = 30;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colIsUpdate,
            this.colName,
            this.colVer,
            this.colImg,
            this.colType,
            this.colIntroduce,
            this.colPropList,
            this.colCoding});
            this.dataGridView1.Location = new System.Drawing.Point(11, 52);
            this.dataGridView1.Margin = new System.Windows.Forms.Padding(2);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.RowTemplate.Height = 35;
            this.dataGridView1.Size = new System.Drawing.Size(954, 428);
            this.dataGridView1.TabIndex = 5;
            this.dataGridView1.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView1_CellMouseClick);
            // 
            // colIsUpdate
            // 
            this.colIsUpdate.FillWeight = 200F;
            this.colIsUpdate.HeaderText = "选择";
            this.colIsUpdate.Name = "isUpdate";
            this.colIsUpdate.Width = 80;
            // 
            // colName
            // 
            this.colName.HeaderText = "族名称";
            this.colName.Name = "FamilyName";
            this.colName.ReadOnly = true;
            this.colName.Width = 150;
            // 
            // colVer
            // 
            this.colVer.HeaderText = "族版本";
            this.colVer.Name = "Ver";
            this.colVer.ReadOnly = true;
            this.colVer.Width = 150;
            // 
            // colImg
            // 
            this.colImg.HeaderText = "预览";
            this.colImg.ImageLayout = System.Windows.Forms.DataGridViewImageCellLayout.Zoom;
            this.colImg.Name = "ImgPath";
            this.colImg.ReadOnly = true;
            this.colImg.Width = 140;
            // 
            // colType
            // 
            this.colType.HeaderText = "分类";
            this.colType.Name = "Type";
            this.colType.ReadOnly = true;
            this.colType.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.colType.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colIntroduce
            // 
            this.colIntroduce.HeaderText = "描述";
            this.colIntroduce.Name = "Introduce";
            this.colIntroduce.Width = 140;
            // 
            // colPropList
            // 
            this.colPropList.HeaderText = "附参";
            this.colPropList.Name = "PropList";
            this.colPropList.ReadOnly = true;
            this.colPropList.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.colPropList.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colCoding
            // 
            this.colCoding.HeaderText = "参数";
            this.colCoding.Name = "Coding";
            // 
            // toolStrip1
            // 
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripProgressBar1,
            this.toolStripLabel1});
            this.toolStrip1.Location = new System.Drawing.Point(0, 483);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(969, 25);
            this.toolStrip1.TabIndex = 7;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripProgressBar1
            // 
            this.toolStripProgressBar1.Name = "toolStripProgressBar1";
            this.toolStripProgressBar1.Size = new System.Drawing.Size(100, 22);
            this.toolStripProgressBar1.Visible = false;
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(40, 22);
            this.toolStripLabel1.Text = "";
            // 
            // btnIntroduceForAll
            // 
            this.btnIntroduceForAll.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnIntroduceForAll.Location = new System.Drawing.Point(833, 15);
            this.btnIntroduceForAll.Margin = new System.Windows.Forms.Padding(2);
            this.btnIntroduceForAll.Name = "btnIntroduceForAll";
            this.btnIntroduceForAll.Size = new System.Drawing.Size(125, 30);
            this.btnIntroduceForAll.TabIndex = 8;
            this.btnIntroduceForAll.Text = "批量添加参数";
            this.btnIntroduceForAll.UseVisualStyleBackColor = true;
            this.btnIntroduceForAll.Click += new System.EventHandler(this.btnIntroduceForAll_Click);
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(999, 24);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(413, 517);
            this.textBox1.TabIndex = 9;
            // 
            // btn65UpdateRfa
            // 
            this.btn65UpdateRfa.BackColor = System.Drawing.Color.DodgerBlue;
            this.btn65UpdateRfa.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn65UpdateRfa.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btn65UpdateRfa.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.btn65UpdateRfa.Location = new System.Drawing.Point(239, 14);
            this.btn65UpdateRfa.Margin = new System.Windows.Forms.Padding(2);
            this.btn65UpdateRfa.Name = "btn65UpdateRfa";
            this.btn65UpdateRfa.Size = new System.Drawing.Size(78, 30);
            this.btn65UpdateRfa.TabIndex = 10;
            this.btn65UpdateRfa.Text = "版本转换";
            this.btn65UpdateRfa.UseVisualStyleBackColor = false;
            this.btn65UpdateRfa.Visible = false;
            this.btn65UpdateRfa.Click += new System.EventHandler(this.btn65UpdateRfa_Click);
            // 
            // FormUpdateRfa
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(969, 508);
            this.Controls.Add(this.btn65UpdateRfa);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.btnIntroduceForAll);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.btnUpdate);
            this.Controls.Add(this.btnDel);
            this.Controls.Add(this.btnAdd);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormUpdateRfa";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "上传族";
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.FormUpdateRfa_KeyPress);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
