/*
 * Entry point of the add-in inside Revit. OnStartup registers the HolesUpdate updater so it runs
 * on any change to pipes, ducts and cable trays, subscribes to document events, creates the
 * TempImage and TempFamily folders, and builds the ribbon through MenuTool.CreateMyRibbon.
 * OnShutdown undoes this: it sends a logout request for the user named in Data\UserConfig.xml,
 * deletes both temporary folders, and deletes the add-in manifest files from the all-users add-in
 * folder. Both methods derive the temporary folder paths the same way, from the parent of the
 * folder that holds the running assembly. LoginUsers only holds login fields.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Internal.InfoCenter;
using Autodesk.Windows;
using System.Reflection;
using System.IO;
using WELROREN.Revit;
using Autodesk.RevitAddIns;
using System.Collections;
using JalleNia.CloudFamily.Utils;

namespace JalleNia.CloudFamily.ExternalApplication
{
    /// <summary>
    /// Revit calls OnStartup once when it loads the add-in and OnShutdown once when it closes. The
    /// class keeps no fields, so the two methods share only the folder paths they each recompute.
    /// </summary>
    public class MenuApp : IExternalApplication
    {
        /// <summary>
        /// 当插件关闭时，对应接口 IExternalApplication.OnShutdown.
        /// 添加自定义的代码来释放资源
        /// </summary>
        /// <param name="application">A Revit application instance</param>
        /// <returns></returns>
        public Result OnShutdown(UIControlledApplication application)
        {
            //发送请求注销
            string usercofigxml = Path.Combine(Product.InstallLocation, "Data\\UserConfig.xml");
            System.Xml.XmlDocument xmldoc = XMLOperating.LoadXml(usercofigxml);
            List<System.Xml.XmlElement> configure = XMLOperating.GetAllElements(xmldoc, "Config");
            string userId = "12345678910";
            // Only the first Config element is read, and its Name attribute becomes the user id.
            // When the file has no Config element, the fixed default id is kept.
            foreach (System.Xml.XmlElement card in configure)
            {
                userId = card.Attributes["Name"].Value;
                break;
            }
            // Trailing slashes are trimmed from the base URL because the appended path already
            // starts with '/', so the joined URL has exactly one slash between them.
            string url = Until.UrlManage.GetBaseUrl().TrimEnd('/');
            string filed = string.Format("/front/user/userLogout/{0}", userId);
            string urla = url + filed;
            string txtHtml = CommonHelp.getHtml(urla);

            //在退出插件的时候，删除插件使用的临时文件夹;
            String strMyPath = Assembly.GetExecutingAssembly().Location;// 得到本执行文件路径
            strMyPath = Path.GetDirectoryName(strMyPath);// 取得DLL的目录
            // The temporary folders sit beside the assembly's folder, not inside it. For an
            // assembly at C:\App\bin\a.dll the directory is C:\App\bin and its parent is C:\App,
            // giving C:\App\TempImage and C:\App\TempFamily.
            string strMyPath_P = Path.GetDirectoryName(strMyPath);
            string imgPath = Path.Combine(strMyPath_P, "TempImage");
            string familyPath = Path.Combine(strMyPath_P, "TempFamily");
            // Each folder is checked before the recursive delete, so a folder that is already gone
            // is skipped instead of raising an error.
            if (Directory.Exists(imgPath))
            {
                Directory.Delete(imgPath, true);
            }
            if (Directory.Exists(familyPath))
            {
                Directory.Delete(familyPath, true);
            }
            //从代码中删除插件的addin文件
            try
            {
                // Every step of the manifest removal sits in a try whose catch swallows any
                // exception, so a failure here still lets OnShutdown return Succeeded.
                RevitProduct product = JalleNia.CloudFamily.MainPortal.InitHelper.GetToStartedProduct();
                string localAddInFolder = product.AllUsersAddInFolder;
                // When Revit reports an unknown version for a product named 'Revit Preview
                // Release', the 'Unknown' part of the folder path is replaced with '2016'.
                if (product.Version == RevitVersion.Unknown)
                {
                    if (product.Name.CompareTo("Revit Preview Release") == 0)
                    {
                        localAddInFolder = localAddInFolder.Replace("Unknown", "2016");
                    }
                }
                // The all-users folder is created if it is missing, so the loop below always looks
                // in an existing folder.
                if (!Directory.Exists(localAddInFolder))
                {
                    Directory.CreateDirectory(localAddInFolder);
                }
                string userAddInFolder = product.CurrentUserAddInFolder;
                if (product.Version == RevitVersion.Unknown)
                {
                    if (product.Name.CompareTo("Revit Preview Release") == 0)
                    {
                        userAddInFolder = userAddInFolder.Replace("Unknown", "2016");
                    }
                }
                string addInFile = string.Empty;
                var files = Product.GetSourceAddInFile();
                foreach (var item in files)
                {
                    // Each name from Product.GetSourceAddInFile is trimmed and given the .addin
                    // extension when it lacks one, with case ignored. For example, ' JalleNia '
                    // becomes 'JalleNia.addin' and 'X.ADDIN' stays as it is.
                    addInFile = item.Trim();
                    if (!addInFile.EndsWith(".addin", StringComparison.OrdinalIgnoreCase))
                    {
                        addInFile += ".addin";
                    }
                    string userAddInFile = Path.Combine(localAddInFolder, addInFile);
                    // Manifest files that are not present in the all-users add-in folder are
                    // skipped, so only existing files are deleted.
                    if (!File.Exists(userAddInFile))
                    {
                        continue;
                    }
                    File.Delete(userAddInFile);
                }
            }
            catch (Exception)
            {

            }

            return Result.Succeeded;
        }
        /// <summary>
        /// 当插件启动时，对应接口 IExternalApplication.OnStartup.
        /// 添加自定义的响应 Revit 启动时的代码。
        /// </summary>
        /// <param name="application">A Revit application instance</param>
        /// <returns></returns>
        public Result OnStartup(UIControlledApplication application)
        {

            // The updater is registered before triggers are added, because AddTrigger refers to it
            // by the id that registration makes known to Revit.
            WELROREN.LJLogic.HolesUpdate holesUpdate = new WELROREN.LJLogic.HolesUpdate(application.ActiveAddInId);
            UpdaterRegistry.RegisterUpdater(holesUpdate);
            IList<ElementFilter> filterList = new List<ElementFilter>();
            ElementCategoryFilter eFilterA = new ElementCategoryFilter(BuiltInCategory.OST_PipeCurves);
            ElementCategoryFilter eFilterB = new ElementCategoryFilter(BuiltInCategory.OST_DuctCurves);
            ElementCategoryFilter eFilterC = new ElementCategoryFilter(BuiltInCategory.OST_CableTray);
            filterList.Add(eFilterA);
            filterList.Add(eFilterB);
            filterList.Add(eFilterC);       
            // One trigger is added per category filter, each with GetChangeTypeAny, so
            // HolesUpdate.Execute runs for any change to a pipe, duct or cable tray. filterList
            // indexes follow the order the filters were added.
            UpdaterRegistry.AddTrigger(holesUpdate.GetUpdaterId(), filterList[0], Element.GetChangeTypeAny());
            UpdaterRegistry.AddTrigger(holesUpdate.GetUpdaterId(), filterList[1], Element.GetChangeTypeAny());
            UpdaterRegistry.AddTrigger(holesUpdate.GetUpdaterId(), filterList[2], Element.GetChangeTypeAny());
            application.ControlledApplication.DocumentChanged += new EventHandler<Autodesk.Revit.DB.Events.DocumentChangedEventArgs>(application_DocumentChanged);
            application.ControlledApplication.DocumentSavingAs += new EventHandler<Autodesk.Revit.DB.Events.DocumentSavingAsEventArgs>(application_DocumentSavingAs);

            // Folder creation and ribbon building run inside this try, so any exception there
            // makes Revit receive Failed, while the updater and event hooks above are already in
            // place.
            try
            {
                //创建插件使用到的临时文件夹.
                String strMyPath = Assembly.GetExecutingAssembly().Location;// 得到本执行文件路径
                strMyPath = Path.GetDirectoryName(strMyPath);// 取得DLL的目录
                string strMyPath_P = Path.GetDirectoryName(strMyPath);
                string imgPath = Path.Combine(strMyPath_P, "TempImage");
                string familyPath = Path.Combine(strMyPath_P, "TempFamily");
                // Existing folders are kept as they are, so their contents remain until OnShutdown
                // deletes the folders.
                if (!Directory.Exists(imgPath))
                {
                    Directory.CreateDirectory(imgPath);
                }
                if (!Directory.Exists(familyPath))
                {
                    Directory.CreateDirectory(familyPath);
                }
                //添加下拉菜单激活事件

                ComponentManager.ItemExecuted += new EventHandler<Autodesk.Internal.Windows.RibbonItemExecutedEventArgs>(OnItemExecuted);
                // CreateMyRibbon needs the UIControlledApplication that Revit hands to OnStartup
                // to create tabs, panels and buttons.
                MenuTool.CreateMyRibbon(application);
                return Result.Succeeded;
            }
            catch (Exception)
            {
                return Result.Failed;
            }


        }

        private void application_DocumentSavingAs(object sender, Autodesk.Revit.DB.Events.DocumentSavingAsEventArgs e)
        {

            Document doc = e.Document;

        }

        private void application_DocumentChanged(object sender, Autodesk.Revit.DB.Events.DocumentChangedEventArgs args)
        {
            Document doc = args.GetDocument();
            ICollection<ElementId> mdfids = args.GetModifiedElementIds();
            foreach (ElementId id in mdfids)
            {
                Autodesk.Revit.DB.Element element1 = doc.GetElement(id);
            }


        }

        private static void OnItemExecuted(object sender, Autodesk.Internal.Windows.RibbonItemExecutedEventArgs e)
        {
        }
    }

    /// <summary>
    /// Holds one login record as settable properties; IsHis is a string, Time a long and IsAdmin an
    /// int.
    /// </summary>
    public class LoginUsers
    {
        public string IsHis { get; set; }
        public string Name { get; set; }
        public string Pwd { get; set; }
        public long Time { get; set; }
        public int Id { get; set; }
        public int IsAdmin { get; set; }
    }
}
