/*
 * Works with Revit family files and the families and types loaded in a document. It reads preview
 * and version data straight from a file's structured storage and lists type and family parameters
 * and materials into dictionaries, a DataTable or grid rows. It finds family types by family or
 * type name and, when none is loaded, loads the .rfa file and searches again. It also writes one
 * text parameter into a family and re-saves family files to another folder. The class keeps no
 * state of its own, so everything passes through the Document arguments. The loaders that open a
 * SubTransaction need the caller to have a Transaction already running.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Microsoft.VisualBasic;
using JalleNia.CloudFamily.RevitAPI2016;

namespace JalleNia.CloudFamily.Utils
{
    /// <summary>
    /// Has no fields. Every public member is static and works only on the documents, paths and
    /// grids it is given.
    /// </summary>
    public class FamilyHelper
    {
        /// <summary>
        ///     取构件的预览图
        ///     最大宽度和高度限量为128个像素，高清图的分辨率
        ///     如果构件设有预览图，返回其指定大小的预览图
        ///     注:预览图不能通过读取 RFA 的方式读取，必须使用 API 的方式进行获取
        ///     https://thebuildingcoder.typepad.com/blog/2013/06/preventing-creation-of-prompt-message-dialogs-2014-wishlist.html#23
        ///     https://thebuildingcoder.typepad.com/blog/2018/01/navisworks-versus-revit-api-surfaces-and-domination.html#8
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Bitmap GetPreviewImage(Document doc, Element elem, int width, int height)
        {
            // A family instance has no preview of its own, so its symbol (type) supplies the
            // image. Any other element uses the ElementType found through its type id. Either
            // branch asks for a 128 by 128 bitmap.
            if (elem is FamilyInstance)
            {
                var fi = elem as FamilyInstance;
                var fs = fi.Symbol;
                return fs.GetPreviewImage(new Size(128, 128));
            }
            else
            {
                // If the element has no type, or the type id does not resolve to an ElementType,
                // ElemType is null and the next call throws.
                var ElemType = doc.GetElement(elem.GetTypeId()) as ElementType;
                return ElemType.GetPreviewImage(new Size(128, 128));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] ParseRevitPreview4_0(string filename)
        {
            // StorageRoot is not public in WindowsBase, so it is looked up by name and its static
            // Open is called through reflection. If the type cannot be found, fileRes is null and
            // the method returns null.
            var aType = typeof(StorageInfo).Assembly.GetType("System.IO.Packaging.StorageRoot");
            var fileRes = aType?.InvokeMember("Open",
                BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.InvokeMethod |
                BindingFlags.Public | BindingFlags.Static, null, null, new object[]
                {
                    filename, FileMode.Open, FileAccess.Read, FileShare.Read
                });

            // A null or non-StorageInfo result skips the stream search, so the method returns null
            // both for files it cannot open this way and for files with no matching stream.
            if (fileRes is StorageInfo)
            {
                var storageInfo = fileRes as StorageInfo;
                foreach (var stream in storageInfo.GetStreams())
                {
                    // Only the first stream named exactly "RevitPreview4.0", compared with case, is
                    // read, and it is read whole.
                    if (stream.Name.Equals("RevitPreview4.0", StringComparison.Ordinal))
                    {
                        using (var s = stream.GetStream(FileMode.Open, FileAccess.Read))
                        {
                            // The buffer is sized to the whole stream, so a caller gets all of the
                            // stored preview bytes, or null if nothing matched.
                            var content = new byte[s.Length];
                            s.Read(content, 0, content.Length);
                            return content;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        ///     获取图片数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int GetPngData(byte[] previewData)
        {
            var pngHead = false;
            var index = 0;
            var start = 0;
            using (var mStream = new MemoryStream(previewData))
            {
                for (var i = 0; i < previewData.Length; i++)
                {
                    var data = mStream.ReadByte();
                    switch (data)
                    {
                        case 0x89:
                            pngHead = true;
                            start = i;
                            index = data;
                            break;
                        case 0x50:
                            if (pngHead && index == 0x89)
                            {
                                index = data;
                            }
                            else
                            {
                                pngHead = false;
                            }

                            break;
                        case 0x4E:
                            if (pngHead && index == 0x50)
                            {
                                index = data;
                            }
                            else
                            {
                                pngHead = false;
                            }

                            break;
                        case 0x47:
                            if (pngHead && index == 0x4E)
                            {
                                index = data;
                            }
                            else
                            {
                                pngHead = false;
                            }

                            break;
                        case 0x0D:
                            if (pngHead && index == 0x47)
                            {
                                index = data;
                            }
                            else
                            {
                                pngHead = false;
                            }

                            break;
                        case 0x0A:
                            if (pngHead && index == 0x1A)
                            {
                                return start;
                            }

                            if (pngHead && index == 0x0D)
                            {
                                index = data;
                            }
                            else
                            {
                                pngHead = false;
                            }

                            break;
                        case 0x1A:
                            if (pngHead && index == 0x0A)
                            {
                                index = data;
                            }
                            else
                            {
                                pngHead = false;
                            }

                            break;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        ///     设置预览图像(3D)
        /// </summary>
        /// <param name="document"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetDocumentPreview(Document document)
        {
            // Sets the preview view and then saves; the method returns nothing.
            var settings = document.GetDocumentPreviewSettings();

            var collector = new FilteredElementCollector(document);
            collector.OfClass(typeof(View3D));

            // Takes the first 3D view that the preview settings accept. First throws
            // InvalidOperationException when the document has no such view, before any transaction
            // starts.
            var view = collector.OfType<View3D>().First(v => settings.IsViewIdValidForPreview(v.Id));
            // PreviewViewId can only be changed inside a transaction, and it has to be committed
            // before the Save call below.
            using (var transaction = new Transaction(document, "Set preview view"))
            {
                transaction.Start();
                settings.PreviewViewId = view.Id;
                transaction.Commit();
            }

            // The save writes the new preview view choice to the document's file.
            document.Save();
        }


        /// <summary>
        ///     获取构件的族参数
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Dictionary<string, string> GetParameter(Element e)
        {
            var iSeq = 0;
            var dict = new Dictionary<string, string>();
            // Enum.GetNames also returns alias names that share one value. Each alias parses to
            // the same BuiltInParameter, so one parameter can be added several times under
            // different keys.
            var values = Enum.GetNames(typeof(BuiltInParameter));
            //获取族参数（内置参数）
            foreach (var item in values)
            {
                // Parsing by name and then reading the parameter checks every built-in parameter
                // against the element. Parameters the element lacks return null and are skipped.
                var bp = (BuiltInParameter)Enum.Parse(typeof(BuiltInParameter), item);
                var pr = e.get_Parameter(bp);
                if (pr != null)
                {
                    var name = "";
                    name = pr.Definition.Name;
                    var val = pr.AsValueString();
                    // The running counter keeps each key unique even though the element name is
                    // the same in all of them, for example "0:Wall 1", "1:Wall 1". The value joins
                    // the parameter name and its display string with no separator. A null display
                    // string leaves just the name.
                    dict.Add(iSeq++ + ":" + e.Name, name + val);
                }
            }

            return dict;
        }


        /// <summary>
        ///     显示FamilySymbol的类型材质等属性
        /// </summary>
        /// <param name="family"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Dictionary<string, string> Get_FamilySymbol(Family family)
        {
            var dict = new Dictionary<string, string>();
            var familyids = family.GetFamilySymbolIds();
            // A family with no types gives an empty dictionary.
            if (familyids.Count == 0) return dict;
            int i = 0;
            foreach (var item in familyids)
            {
                // The counter is increased before use, so keys start at 1, for example "1:TypeA".
                i++;
                var fs = family.Document.GetElement(item) as FamilySymbol;
                var incollector = "";
                // Only the materials returned with the flag false are listed. Each material name
                // is followed by a newline, so a type with two materials gets "M1\nM2\n", and a
                // type with none gets "".
                foreach (var materialid in fs.GetMaterialIds(false))
                {
                    var mat = fs.Document.GetElement(materialid) as Material;
                    incollector += mat.Name + "\n";
                }

                dict.Add(i + ":" + fs.Name, incollector);
            }

            return dict;
        }

        /// <summary>
        ///     显示FamilySymbol的类型参数
        /// </summary>
        /// <param name="family"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Dictionary<string, string> GetSymbolPara(Family family)
        {
            var dict = new Dictionary<string, string>();
            var ids = family.GetFamilySymbolIds();
            // i runs on across every type of the family. The same parameter name from two types
            // therefore still gets two distinct keys, for example "0:Width" and "5:Width".
            var i = 0;
            foreach (var item in ids)
            {
                var fs = family.Document.GetElement(item) as FamilySymbol;
                foreach (Parameter pa in fs.Parameters)
                {
                    var name = pa.Definition.Name;
                    var val = pa.AsValueString();
                    // Values come from AsValueString and may be null when a parameter has no
                    // display form.
                    dict.Add(i++ + ":" + name, val);
                }
            }

            return dict;
        }

        /// <summary>
        ///     类型属性值在datagridview中显示
        /// </summary>
        /// <param name="family"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DataTable ShowAllBuildinPara(Family family)
        {
            var ids = family.GetFamilySymbolIds();
            var arrIds = new ElementId[ids.Count];
            ids.CopyTo(arrIds, 0);
            // Columns are built from the first type only. A family with no types makes this index
            // throw.
            var id = arrIds[0];
            var dt = new DataTable();
            var fs = family.Document.GetElement(id) as FamilySymbol;
            // Column "类型" holds the type name. Parameters named "族" or "类型" are skipped below so
            // they do not clash with it or repeat the family.
            dt.Columns.Add("类型");
            foreach (Parameter pa in fs.Parameters)
            {
                if (pa.Definition.Name == "族" || pa.Definition.Name == "类型") continue;
                // DataTable throws DuplicateNameException if the first type has two parameters
                // with the same name.
                dt.Columns.Add(pa.Definition.Name);
            }

            // Adds one row per type. Each later type may only have parameter names that already
            // exist as columns; an unknown name makes the row assignment throw ArgumentException.
            foreach (var item in arrIds)
            {
                var fs2 = family.Document.GetElement(item) as FamilySymbol;
                var dr = dt.NewRow();
                dr["类型"] = fs2.Name;
                foreach (Parameter pa in fs2.Parameters)
                {
                    if (pa.Definition.Name == "族" || pa.Definition.Name == "类型") continue;
                    // Cells hold display strings, so units and formatting come from AsValueString.
                    dr[pa.Definition.Name] = pa.AsValueString();
                }

                dt.Rows.Add(dr);
            }

            return dt;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetFamilyName(FamilyInstance fs)
        {
            return fs.GetFamilyInstanceName();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetFamilyParams(UIApplication mUIApp, Document doc, string familyFileName,
            DataGridView dgv, DataGridView dgv1)
        {
            // Rows are added in order: version, then category, then family parameters. Only this
            // method clears the grid, so calling AppendFamilyParams alone appends to what is already
            // there.
            dgv.Rows.Clear();
            var revitVersion = RevitFileUtils.GetVersion(familyFileName);
            dgv.Rows.Add("带版本的文件名", revitVersion);

            // The file name without its extension is used as the family name. GetFamilySymbol
            // first looks for a loaded family with that name and only then loads the file.
            var fSystemName = Path.GetFileNameWithoutExtension(familyFileName);
            Family fs = null;
            var tran = new Transaction(doc);
            tran.Start("启动族");
            // The load runs inside tran because loading a family changes the document.
            var fsmbol = GetFamilySymbol(doc, fSystemName, familyFileName);
            // This is committed before AppendFamilyParams, which opens its own transaction on the
            // active document. When doc is that same document, a second transaction cannot start
            // while this one is open.
            tran.Commit();
            AppendFamilyParams(mUIApp, doc, familyFileName, dgv);
            // If no symbol was found or loaded, fsmbol is null and this line throws. Otherwise the
            // second grid is bound to one row per type of that family.
            var dt = ShowAllBuildinPara(fsmbol.Family);
            dgv1.DataSource = dt;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendFamilyParams(UIApplication mUIApp, Document doc, string familyFileName, DataGridView dgv)
        {
            // The category name is found by placing and deleting a temporary instance in the
            // active document. That needs the file to be loadable there and the active view to
            // have a level.
            var a = GetFamilyCateTypeName(familyFileName, mUIApp.ActiveUIDocument.Document);
            dgv.Rows.Add("族类别", "" + a);
            try
            {
                // Family parameter rows are added only for a family document. For a project
                // document the grid ends with the category row.
                if (doc.IsFamilyDocument)
                {
                    var fm = doc.FamilyManager;
                    var Paras = fm.Parameters;
                    // Rows start after the version and category rows; i is only counted and not
                    // read.
                    var i = 3;
                    foreach (FamilyParameter para in Paras)
                    {
                        var mp = new MyParameter();
                        // The trimmed parameter name is converted to Simplified Chinese characters
                        // with the default locale (0) before display.
                        mp.ParaName = Strings.StrConv(para.Definition.Name.ToString().Trim(),
                            VbStrConv.SimplifiedChinese, 0);
                        switch (para.StorageType)
                        {
                            case StorageType.Double:
                                // A double with no value in the current type is shown as an empty
                                // string rather than 0.
                                if (!doc.FamilyManager.CurrentType.AsDouble(para).HasValue)
                                    mp.ParaVal = "";
                                else
                                {
                                    // The display string is split at spaces. For "1200 mm" the
                                    // value is "1200" and the unit "mm", and the row shows
                                    // "1200mm". With no space the unit is empty.
                                    var unitval =
                                        doc.FamilyManager.CurrentType.AsValueString(para)
                                            .Split(new[] { ' ' }); //按空格分，前面是数值，后面是单位
                                    mp.ParaVal = unitval[0];
                                    mp.Unit = unitval.Length > 1 ? unitval[1] : "";
                                }

                                break;
                            case StorageType.String:
                                mp.ParaVal = doc.FamilyManager.CurrentType.AsString(para);
                                break;
                            case StorageType.Integer:
                                // Value throws on an integer parameter with no value. The catch
                                // below then ends the loop, leaving only the rows added so far.
                                var k = doc.FamilyManager.CurrentType.AsInteger(para).Value;
                                mp.ParaVal = k.ToString();
                                break;
                            case StorageType.ElementId:
                                // When there is no display string and the id is not -1, the
                                // referenced element's name is shown. Otherwise the display string
                                // is used, which can be null for an id of -1.
                                if (null == doc.FamilyManager.CurrentType.AsValueString(para) &&
                                    doc.FamilyManager.CurrentType.AsElementId(para).IntegerValue != -1)
                                    //没有带单位的值，而且不是-1
                                    mp.ParaVal = doc.GetElement(doc.FamilyManager.CurrentType.AsElementId(para)).Name;
                                else mp.ParaVal = doc.FamilyManager.CurrentType.AsValueString(para);
                                break;
                        }

                        // Value and unit are joined with no space between them.
                        dgv.Rows.Add(mp.ParaName, mp.ParaVal + mp.Unit);
                        i++;
                    }
                }
            }
            catch
            {
            }
        }

        //类别 自行输入参数值 获取族类别

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetFamilyCateTypeName(string a, Document b)
        {
            string f = "";

            string fpn = "";
            // The transaction is needed both for the loader, which opens a SubTransaction inside
            // it, and for creating and deleting the instance.
            using (Transaction ts = new Transaction(b, "选择族"))
            {
                ts.Start();
                FamilySymbol fs;
                // Looks up a loaded family named after the file and loads the file if needed. If
                // neither works, fs is null and the next line throws.
                fs = GetFamilySymbolByName(a, b, ref fpn);
                // A symbol has to be active before an instance of it can be created.
                if (!fs.IsActive) fs.Activate();
                // The instance goes at (1000, 0, 0) in internal units, on the active view's level,
                // only so that its category can be read.
                var fi = b.Create.NewFamilyInstance(new XYZ(1000, 0, 0), fs, b.ActiveView.GenLevel, StructuralType.NonStructural );

                // The first commit keeps the loaded family and the instance before the category is
                // read.
                ts.Commit();
                
                f = fi.Category.Name;      
                // The same Transaction object is started again to delete the temporary instance,
                // so the document ends with the family loaded and no extra instance.
                ts.Start();
                b.Delete(fi.Id);
                ts.Commit();

            }

            return f;
        }

        /// <summary>
        ///     获取带参数的族的名称
        /// </summary>
        /// <param name="dir"></param>
        /// <param name="fSystemName"></param>
        /// <param name="doc"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FamilySymbol GetFamilySymbolByName(string dir, string fSystemName, Document doc)
        {
            // The last part of the path without its extension is taken as the family name;
            // fSystemName is the type name within it.
            var FamilySymbolName = Path.GetFileNameWithoutExtension(dir); //族类型名称
            FamilySymbol family1 = null;
            if (string.IsNullOrEmpty(FamilySymbolName))
            {
                return family1;
            }

            // Finds an already loaded type by both family name and type name. The last argument
            // does not change the lookup.
            family1 = GetFamilySymbol(FamilySymbolName, fSystemName, doc, true); //根据族名称获取族对象
            if (family1 == null) //如果文档中不存在该族 则载入族
            {
                // Path.Combine with one element returns dir itself, so the full file path is
                // checked and loaded.
                var fp = Path.Combine(new[] { dir });
                if (!File.Exists(fp)) //如果文件不存在
                {
                    return family1;
                }

                Family family = null;
                // The family is loaded outside any transaction opened here, so the caller must
                // provide whatever transaction loading needs.
                doc.LoadFamily(fp, out family);

                if (family == null)
                {
                    return null;
                }

                //中文括号全部变为空格 两个类型名称，有一个中文括号即可判定不等
                if (fSystemName.Contains('(')) fSystemName.Replace('(', ' ');
                if (fSystemName.Contains(')')) fSystemName.Replace(')', ' ');
                // Goes through the loaded family's types and returns the first one whose name
                // equals fSystemName exactly.
                foreach (FamilySymbol sym in family.GetSymbols())
                {
                    var symname = sym.Name;
                    //中文括号全部变为空格 两个类型名称，有一个中文括号即可判定不等
                    if (symname.Contains('(')) symname.Replace('(', ' ');
                    if (symname.Contains(')')) symname.Replace(')', ' ');
                    if (symname.Equals(fSystemName))
                        return sym;
                }
            }

            // Reached either with the type found before loading, or with null when the loaded
            // family had no type of that name.
            return family1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FamilySymbol GetFamilySymbolByName(string dir, Document doc, ref string loadMSG)
        {
            // Only the family name counts here; the first loaded type of that family is returned
            // whatever its type name.
            var FamilySymbolName = Path.GetFileNameWithoutExtension(dir); //族类型名称
            FamilySymbol family1 = null;
            if (string.IsNullOrEmpty(FamilySymbolName))
            {
                // loadMSG is written only on the empty-name and missing-file paths. The caller can
                // tell those from a failed load, which returns null with loadMSG unchanged.
                loadMSG = "该名称为空!!";
                return family1;
            }

            family1 = GetFamilySymbol(FamilySymbolName, doc); //根据族名称获取族对象
            if (family1 == null) //如果文档中不存在该族 则载入族
            {
                var fp = Path.Combine(new[] { dir });
                if (!File.Exists(fp)) //如果文件不存在
                {
                    loadMSG = "该文件不存在!";
                    return family1;
                }

                //创建一个子事务来加载族
                var ts = new SubTransaction(doc);
                ts.Start();
                Family family = null;
                doc.LoadFamily(fp, out family);
                if (family == null)
                {
                    // A failed load rolls back the sub-transaction, leaving the document as it
                    // was.
                    ts.RollBack();
                    return null;
                }

                // Searches again after loading so the returned type is the document's element for
                // the new family.
                family1 = GetFamilySymbol(FamilySymbolName, doc);
                ts.Commit();
            }

            return family1;
        }


        /// <summary>
        ///     根据族名称获取文档中该族的所有类型
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="familyName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<FamilySymbol> GetAllFamilyType(Document doc, string familyName)
        {
            var type_List = new List<FamilySymbol>();
            var fc = new FilteredElementCollector(doc);
            // The iterator yields all FamilySymbol elements. Only those whose family name matches
            // exactly, with case, are kept.
            var f_Iterate = fc.OfClass(typeof(FamilySymbol)).GetElementIterator();
            f_Iterate.Reset();
            while (f_Iterate.MoveNext())
            {
                var fSysbol = f_Iterate.Current as FamilySymbol;
                if (fSysbol.Family.Name == familyName)
                {
                    type_List.Add(fSysbol);
                }
            }

            return type_List;
        }

        /// <summary>
        ///     写族参数
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="familyPath"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool WritePara(Document doc, string familyPath, string value)
        {
            //获取族文件的路径
            if (File.GetAttributes(familyPath).ToString().IndexOf("ReadOnly") != -1
               ) // 某些情况下，族文件会是只读的，这会导致 EditFamily() 报错。
            {
                // Setting Normal clears every other attribute too, not only ReadOnly.
                File.SetAttributes(familyPath, FileAttributes.Normal);
            }

            //读取文件的文件名
            var familyName = Path.GetFileNameWithoutExtension(familyPath);
            //根据族名称获取已经加载到Document中的所有类型
            var familyTypeList = GetAllFamilyType(doc, familyName);

            // The first loaded type whose family is named after the file gives access to the
            // family. No loaded family of that name returns false before anything else is touched.
            var familySymbol = GetFamilySymbol(doc, familyName);

            if (familySymbol == null)
                return false;
            //族symbol  ---》族family   文档/编辑
            var family = familySymbol.Family;
            // EditFamily opens a separate family document. The transaction and the save below act
            // on that document, not on doc.
            var docf2 = doc.EditFamily(family);
            FamilyManager fmm = null;
            FamilyParameter fmp = null;
            var ParaList = new List<FamilyParameter>();
            var LogList = new List<string>();

            var ts = new Transaction(docf2);
            try
            {
                ts.Start("设置族参数");
                fmm = docf2.FamilyManager;
                var para3 = "预估裸线密度";
                var exists = false;
                var Paras = fmm.Parameters;
                // The loop does not stop at a match, so if several parameters carry the name, the
                // last one is used.
                foreach (FamilyParameter fp in Paras)
                {
                    //获取该族只读参数的名字
                    if (fp.Definition.Name == para3)
                    {
                        exists = true;
                        fmp = fp;
                    }
                }

                //创建该族参数的类型（专业，无其他类型）
                if (!exists)
                {
                    var gg = BuiltInParameterGroup.PG_DATA;
                    var type = ParameterType.Text;
                    var instance = false;
                    fmp = fmm.AddParameter(para3, gg, type, instance);
                }

                if (fmp != null)
                    //为族参数类型赋值，value为输入的值
                    fmm.Set(fmp, value);


                ts.Commit();
            }
            catch (Exception)
            {
                // Any failure rolls back the family edit and returns false before the save and
                // close.
                ts.RollBack();
                return false;
            }

            // Saving and closing happen only after a successful commit, and true is returned only
            // on that path.
            docf2.Save();
            docf2.Close();
            return true;
        }

        /// <summary>
        ///     读取Revit结构化存储文件中的BasicFileInfo数据流
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] RevitVersionKeyInfo(string file)
        {
            byte[] streamContent = null;
            try
            {
                // Non-structured-storage files and files without a BasicFileInfo stream throw
                // here. The catch below turns that into a null result.
                if (!StructuredStorageUtils.IsFileStucturedStorage(file))
                {
                    throw new NotSupportedException("指定的文件必须是结构化存储的文件");
                }

                using (var storage = new StructuredStorageRoot(file))
                {
                    if (!storage.BaseRoot.StreamExists("BasicFileInfo"))
                        throw new NotSupportedException($"指定的文件中必须包括一个{"BasicFileInfo"}数据流.");
                    var info = storage.BaseRoot.GetStreamInfo("BasicFileInfo");
                    using (var stream = info.GetStream(FileMode.Open, FileAccess.Read))
                    {
                        // The buffer covers the whole stream. If Read throws after this line, the
                        // catch returns this partly filled array instead of null.
                        streamContent = new byte[stream.Length];
                        stream.Read(streamContent, 0, streamContent.Length);
                    }
                }

                return streamContent;
            }
            catch (Exception)
            {
                return streamContent;
            }
        }

        /// <summary>
        ///     判断rft是哪一年的版本
        /// </summary>
        /// <param name="revitFilePath"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetRevitVersion(string revitFilePath)
        {
            // version holds a fallback that is used only if parsing the build line fails.
            var version = "-1";
            try
            {
                if (!StructuredStorageUtils.IsFileStucturedStorage(revitFilePath))
                {
                    throw new NotSupportedException("指定的文件必须是结构化存储的文件");
                }

                // A null result from RevitVersionKeyInfo makes GetString throw. The catch then
                // parses "-1" and returns -1.
                var mBasicFileInfo = RevitVersionKeyInfo(revitFilePath);
                // The stream is decoded as UTF-16 and cut at runs of two or three NUL characters
                // into text pieces, dropping empty ones.
                var INFO = Encoding.Unicode.GetString(mBasicFileInfo);
                var versionString = INFO.Split(new[] { "\0\0\0", "\0\0" },
                    StringSplitOptions.RemoveEmptyEntries);
                // The fallback keeps only digits, '+', '/' and 'd' from the third piece. A stream
                // with fewer than three pieces throws here and returns -1.
                version = Regex.Replace(versionString[2], @"[^\d+/d+]", "");
                // First throws if no piece starts with "Revit Build:", sending control to the
                // catch and its fallback.
                var completeVersion = versionString.First(s => s.StartsWith("Revit Build:"));
                var sPosition = completeVersion.IndexOf("(", 0, StringComparison.Ordinal); //0第1个左括号
                // The text is cut just before the space that precedes the first '('. Without a
                // '(', sPosition is -1, Substring throws, and the fallback is used.
                var formatstring = completeVersion.Substring(0, sPosition - 1); //输出tiqukuohao
                // Drops the first 15 characters of the build line, leaving the text after the
                // label.
                formatstring = formatstring.Remove(0, 15); //截取xx.x.x.x这一段 
                // Each check overwrites the earlier ones, so the last matching check decides. Text
                // containing "2019" becomes "2019" and parses to 2019.
                if (formatstring.Contains("2016"))
                {
                    formatstring = "2016";
                }

                if (formatstring.Contains("2017"))
                {
                    formatstring = "2017";
                }

                if (formatstring.Contains("2018"))
                {
                    formatstring = "2018";
                }

                if (formatstring.Contains("2019"))
                {
                    formatstring = "2019";
                }

                if (formatstring.Contains("2020"))
                {
                    formatstring = "2020";
                }

                if (formatstring.Contains("2021"))
                {
                    formatstring = "2021";
                }

                if (formatstring.Contains("2018"))
                {
                    formatstring = "2018";
                }

                // Text containing "-1" becomes "-1" and parses to -1.
                if (formatstring.Contains("-1"))
                {
                    formatstring = "-1";
                }

                if (string.IsNullOrEmpty(formatstring)) return -1;
                var f = 2016;
                try
                {
                    // If no year was matched, the leftover text is parsed as it is. Text that is
                    // not a number returns 2016.
                    f = int.Parse(formatstring);
                }
                catch
                {
                    return 2016;
                }

                return f;
            }
            catch (Exception)
            {
                int result;
                // Any earlier failure returns the digits kept from the third piece if they form an
                // int, otherwise -1.
                return int.TryParse(version, out result) ? result : -1;
            }
        }

        #region Method - GetFamilySymbol

        /// <summary>
        ///     根据族名称获取已加载的族类型，自行加入[双机平衡阀，2019-08-08]，用于批量载入阀、风口等单独组件类
        /// </summary>
        /// <param name="name">族名称</param>
        /// <param name="doc">Document</param>
        /// <returns>FamilySymbol</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FamilySymbol GetFamilySymbol(string name, Document doc)
        {
            var fc = new FilteredElementCollector(doc);
            // Every FamilySymbol in the document is read and the first one whose family name
            // matches exactly is returned. The type name is not checked.
            var elems = fc.OfClass(typeof(FamilySymbol)).ToElements().ToList();
            if (elems == null || elems.Count == 0) return null;
            foreach (var e in elems)
            {
                var fs = e as FamilySymbol;
                if (fs == null)
                {
                    continue;
                }

                if (fs.Family.Name == name)
                {
                    return fs;
                }
            }

            return null;
        }


        /// <summary>
        ///     根据族名称获取已加载的族类型
        /// </summary>
        /// <param name="fsName">族名称</param>
        /// <param name="name">族类型名称</param>
        /// <param name="doc">Document</param>
        /// <returns>FamilySymbol</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FamilySymbol GetFamilySymbol(string fsName, string name, Document doc, bool bl)
        {
            var fc = new FilteredElementCollector(doc);
            var elems = fc.OfClass(typeof(FamilySymbol)).ToElements().ToList();
            if (elems == null || elems.Count == 0) return null;
            foreach (var e in elems)
            {
                var fs = e as FamilySymbol;
                if (fs == null)
                {
                    continue;
                }

                // Both the family name and the type name must match exactly. The first such type
                // is returned, otherwise null.
                if (fs.FamilyName != fsName)
                {
                    continue;
                }

                if (fs.Name == name)
                {
                    return fs;
                }
            }

            return null;
        }

        #endregion

        /// <summary>
        ///     选择族
        /// </summary>
        /// <param name="uidoc"></param>
        /// <param name="jigType"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool PromptForFamilyInstancePlacement(UIDocument uidoc, FamilySymbol jigType)
        {
            try
            {
                // Returns once the user finishes placing instances in the Revit UI.
                uidoc.PromptForFamilyInstancePlacement(jigType);
                return true;
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                // Cancelling placement, for example with Esc, counts as success, so the caller
                // gets true either way. Any other exception reaches the caller.
                return true;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        #region 载入族

        /// <summary>
        ///     根据族名称获取已加载的族类型，自行加入[双机平衡阀，2019-08-08]，用于批量载入阀、风口等单独组件类
        /// </summary>
        /// <param name="doc">Document</param>
        /// <param name="fn">族名称</param>
        /// <param name="fp">族文件路径</param>
        /// <returns>FamilySymbol</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static FamilySymbol GetDampersFamilySymbol(string name, Document doc, string fn, string fp)
        {
            //获取已经加载的族类型
            var fs_elem = GetFamilySymbol(doc, fn);
            if (fs_elem != null)
            {
                return fs_elem;
            }

            if (!File.Exists(fp))
            {
                return fs_elem;
            }

            doc.LoadFamily(fp);
            var fc = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol));
            foreach (var e in fc)
            {
                if (((e as FamilySymbol).Family).Name == fn)
                {
                    fs_elem = e as FamilySymbol;

                    break;
                }
            }

            if (fs_elem == null)
            {
                return null;
            }

            if (fs_elem != null && !fs_elem.IsActive)
            {
                fs_elem.Activate();
            }

            return fs_elem;
        }


        /// <summary>
        ///     获取族
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="familyName"></param>
        /// <param name="familyFilePath"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FamilySymbol GetFamilySymbol(Document doc, string familyName, string familyFilePath)
        {
            Family family = null;

            //1.文档中已载入族类型
            var elem = GetFamily(doc, familyName);
            if (elem != null)
            {
                return elem;
            }

            //2.文档中没载入族类型，载入族
            if (!File.Exists(familyFilePath))
            {
                return elem;
            }

            // The file is loaded with a FamilyLoadOptions handler. When the call gives back a
            // family, its first type that resolves to an element is returned.
            var result = doc.LoadFamily(familyFilePath, new FamilyLoadOptions(), out family);
            if (family != null)
            {
                foreach (var fsId in family.GetFamilySymbolIds())
                {
                    var e = doc.GetElement(fsId);
                    if (e != null)
                    {
                        return e as FamilySymbol;
                    }
                }
            }
            else
            {
                // With no family returned, the document is searched by family name once more. That
                // finds a matching type if one is present.
                elem = GetFamilySymbol(doc, familyName);
            }

            // Reached when the file is missing (null), when the loaded family had no resolvable
            // types (null), or with the result of the name search.
            return elem;
        }

        /// <summary>
        ///     根据族名称获取已加载的族类型
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static FamilySymbol GetFamily(Document doc, string name)
        {
            var fc = new FilteredElementCollector(doc);
            var fIterate = fc.OfClass(typeof(Family)).GetElementIterator();
            fIterate.Reset();
            while (fIterate.MoveNext())
            {
                var e = fIterate.Current;
                // The exact type check keeps only Family elements themselves.
                if (e.GetType() == typeof(Family))
                {
                    if (e.Name == name)
                    {
                        var family = (Family)e;
                        // Returns the first type id of the first family with the name. A family
                        // with no types lets the search move on to the next family.
                        foreach (var fsId in family.GetFamilySymbolIds())
                        {
                            return doc.GetElement(fsId) as FamilySymbol;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        ///     根据族名称获取已加载的族类型
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static FamilySymbol GetFamilySymbol(Document doc, string name)
        {
            var fc = new FilteredElementCollector(doc);
            var fIterate = fc.OfClass(typeof(FamilySymbol)).GetElementIterator();
            fIterate.Reset();
            while (fIterate.MoveNext())
            {
                var fs = fIterate.Current as FamilySymbol;
                // The first type found for the family is returned; which one that is depends on
                // the collector's order.
                if (fs.Family.Name == name)
                {
                    return fs;
                }
            }

            return null;
        }

        /// <summary>
        ///     获取非标准族
        ///     获取模型安装尺寸
        /// </summary>
        /// <param name="FolderName">文件夹名称</param>
        /// <param name="fsName">族名称</param>
        /// <param name="doc">Document</param>
        /// <param name="loadMSG"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FamilySymbol GetFamilySymbolByName(string FolderName, string fsName, Document doc,
            ref string loadMSG)
        {
            FamilySymbol family1 = null;
            if (string.IsNullOrEmpty(fsName))
            {
                loadMSG = "该名称为空!!";
                return family1;
            }

            // Matches by family name only, returning the first type of a loaded family called
            // fsName.
            family1 = GetFamilySymbol(fsName, doc); //根据族名称获取族对象
            if (family1 == null) //如果Documemt中不存在该族 则载入族
            {
                // InstallLocation is joined to "data" with no separator added, then "-1", the
                // folder and the file. For folder F and name N the file is InstallLocation +
                // "data\-1\F\N.rfa".
                var fp = Path.Combine(Product.InstallLocation + @"data", "-1", FolderName,
                    fsName + ".rfa");
                if (!File.Exists(fp)) //如果文件不存在
                {
                    loadMSG = "该文件不存在!";
                    return family1;
                }

                // 创建一个子事务来加载族
                var ts = new SubTransaction(doc);
                ts.Start();
                Family family = null;
                doc.LoadFamily(fp, out family);
                if (family == null)
                {
                    ts.RollBack();
                    return null;
                }

                family1 = GetFamilySymbol(fsName, doc);
                ts.Commit();
            }

            return family1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BoundingBoxXYZ GetFamilyInstanceBox(FamilyInstance fi)
        {
            BoundingBoxXYZ bb = null;
            // The geometry is taken as seen in the active view, so the box fits what that view
            // shows of the instance. References are computed as well.
            var opts = new Options();
            opts.View = fi.Document.ActiveView;
            opts.ComputeReferences = true;
            var ge = fi.get_Geometry(opts);
            //Creates a new bounding box that circumscribes an existing geometry element.
            bb = ge.GetBoundingBox();
            return bb;
        }

        /// <summary>
        ///     标记类族都是可载入族的方式  有点类型 个别需要考虑3D
        /// </summary>
        /// <param name="folderName"></param>
        /// <param name="familyName"></param>
        /// <param name="fsName"></param>
        /// <param name="doc"></param>
        /// <param name="loadMSG"></param>
        /// <param name="builtInCategory"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FamilySymbol GetMarkTagSymbolByName(string folderName, string familyName, string fsName,
            Document doc, ref string loadMSG, BuiltInCategory builtInCategory)
        {
            FamilySymbol familySymbol = null;
            // Both names are required, and each empty case sets its own message.
            if (string.IsNullOrEmpty(familyName))
            {
                loadMSG = "族名称为空!";
                return familySymbol;
            }
            if (string.IsNullOrEmpty(fsName))
            {
                loadMSG = "族类型名称为空!";
                return familySymbol;
            }
            // Searches the given category for a type whose family name plus ".rfa" equals
            // familyName plus ".rfa", and whose type name equals fsName.
            familySymbol = GetFamilySymbol(familyName + ".rfa", fsName, doc, builtInCategory);
            if (familySymbol != null)
                return familySymbol;


            //否则给默认的族类型
            var subTransaction = new SubTransaction(doc);

            try
            {
                // The file is looked for at FamilyLocation\-1\folderName\familyName.rfa.
                var fp = Path.Combine(Product.FamilyLocation, "-1", folderName,
                    familyName + ".rfa");
                if (!File.Exists(fp)) //如果文件不存在
                {
                    loadMSG = "该文件不存在!";
                    return familySymbol;
                }

                // 创建一个子事务来加载族
                subTransaction.Start();
                Family family = null;
               
                // LoadFamily needs the SubTransaction started just above, which in turn needs the
                // caller's open Transaction.
                doc.LoadFamily(fp, out family);
                if (family == null)
                {
                    subTransaction.RollBack();
                    return null;
                }

                // If the loaded family has no type named fsName, the load is still committed and
                // null is returned.
                familySymbol = GetFamilySymbol(familyName + ".rfa", fsName, doc, builtInCategory);
                subTransaction.Commit();
            }
            catch (Exception ex)
            {
                ex.ToString();
                // Only a sub-transaction that is still running is rolled back. One already
                // committed or rolled back is left alone.
                if (subTransaction != null)
                {
                    if (subTransaction.GetStatus() == TransactionStatus.Started)
                    {
                        subTransaction.RollBack();
                    }
                }

                return familySymbol;
            }

            return familySymbol;
        }

        /// <summary>
        ///     获取已加载族类型
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="type"></param>
        /// <param name="builtInCategory"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Element> GetElementByCategory(Document doc, Type type, BuiltInCategory builtInCategory)
        {
            // Restricts the collector to elements of the given class that also belong to the given
            // category.
            var fc = new FilteredElementCollector(doc); // on doc
            return
                fc.OfClass(type)
                    .OfCategory(builtInCategory)
                    .ToElements()
                    .ToList();
        }

        /// <summary>
        ///     获取族类型
        ///     筛选所有族类型，放在列表里，一个一个调出来，收到结果后，取其名称，
        /// </summary>
        /// <param name="familyName"></param>
        /// <param name="fsName"></param>
        /// <param name="doc"></param>
        /// <param name="builtInCategory"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FamilySymbol GetFamilySymbol(string familyName, string fsName, Document doc,
            BuiltInCategory builtInCategory)
        {
            var elemList = GetElementByCategory(doc, typeof(FamilySymbol), builtInCategory);
            FamilySymbol fsFamilySymbol = null;
            // An empty category gives null at once. Otherwise the first exact match of family file
            // name and type name wins.
            if (elemList.Count <= 0) return null;
            foreach (var e in elemList)
            {
                var fs = e as FamilySymbol;
                if (fs == null)
                {
                    continue;
                }

                // familyName is expected to end with ".rfa", so it is compared with the family
                // name plus that extension; for example "Tag.rfa" matches the family "Tag".
                if (fs.Family.Name + ".rfa" == familyName)
                {
                    if (fs.Name == fsName)
                    {
                        fsFamilySymbol = fs;
                        break;
                    }
                }
            }

            return fsFamilySymbol;
        }

        #endregion

        #region 更新族

        /// <summary>
        ///     批量更新族
        /// </summary>
        /// <param name="app"></param>
        /// <param name="fi0"></param>
        /// <param name="dirs"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UpdateRFA(Autodesk.Revit.ApplicationServices.Application app, FileInfo fi0, string dirs)
        {
            var doc = app.OpenDocumentFile(fi0.FullName);
            var FileName = Path.GetFileNameWithoutExtension(fi0.FullName);
            // The copy goes into dirs under the same file name. For fi0 "X\Door.rfa" and dirs "D"
            // it is written to "D\Door.rfa".
            var dir = dirs + @"\" + FileName + ".rfa";
            RevitVersionExtension.SaveAs(doc, dir);
            // Closes the opened document with true, so any changes to it are saved as well.
            doc.Close(true);
            var FileBakName = dirs + @"\" + FileName + ".bak";
            // A "Door.bak" next to the new copy in dirs is deleted if it exists.
            if (File.Exists(FileBakName))
            {
                var fi = new FileInfo(FileBakName);
                fi.Delete();
            }
        }

        #endregion
    }
}
