/*
 * Builds endpoint addresses for a web API by reading the setting and url sections of
 * Product.WorkingConfigFile through IniHelper.GetSetting and joining them to one of two base
 * addresses. Most builders append a path to GetBaseUrl. The path is either read from the url
 * section or written inline. The verification builders and UpdateElProductSVer use GetBaseUrlVer
 * instead, and several builders take a bool that picks between the two bases. Nothing is cached,
 * so each call re-reads the config file and an edited value takes effect on the next call.
 * SetUserUsedId is the one method that also sends a request, using the current user from
 * CommonHelp.
 */
using JalleNia.CloudFamily.DataModel;
using JalleNia.CloudFamily.Utils;
using System;
using System.Runtime.CompilerServices;

namespace JalleNia.Until
{
    /// <summary>
    /// All members are static and hold no state. The base address is joined to the path with no
    /// separator added, so a path such as "api/..." yields a well-formed URL only when the
    /// configured base ends in a slash.
    /// </summary>
    public class UrlManage
    {
        //获取服务器地址
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetServerUrl()
        {
            // Reads the server key from the setting section and returns it as is, without joining
            // it to any base.
            string url = IniHelper.GetSetting("setting", "server", Product.WorkingConfigFile, "");
            return url;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetPerson()
        {
            // Reads the person key from the same setting section and returns it unchanged.
            string person = IniHelper.GetSetting("setting", "person", Product.WorkingConfigFile, "");
            return person;
        }

        //获取基地址
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetBaseUrl()
        {
            // Prefix for most builders below, read again on every call rather than stored.
            string baseUrl = IniHelper.GetSetting("setting", "baseUrl", Product.WorkingConfigFile, "");
            return baseUrl;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetBaseUrlVer()
        {
            // Second base address, used by the verification builders, UpdateElProductSVer, and the
            // bool overloads when their flag is false.
            string baseUrl = IniHelper.GetSetting("setting", "baseUrlVer", Product.WorkingConfigFile, "");
            return baseUrl;
        }

        //登录
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetLoginUrl()
        {
            // The path comes from the login key of the url section, so the route changes with a
            // config edit alone. For example, base "B/" and login "api/login" give "B/api/login".
            string Url = IniHelper.GetSetting("url", "login", Product.WorkingConfigFile, "");
            string str = string.Format("{0}{1}", GetBaseUrl(), Url);
            return str;
        }

        //Category分类
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetCategoryUrl()//分类获取
        {
            // Unlike the El, Pc and Ps variants, this path is fixed in code and cannot be changed
            // from the config file.
            string str = string.Format("{0}api/categories/getCategorys", GetBaseUrl());
            return str;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetElCategoryUrl()//分类获取
        {
            // The El, Pc and Ps category builders differ only in the url key they read:
            // ElCategory, PcCategory or PsCategory.
            string Url = IniHelper.GetSetting("url", "ElCategory", Product.WorkingConfigFile, "");
            string str = string.Format("{0}{1}", GetBaseUrl(), Url);
            return str;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetPcCategoryUrl()//分类获取
        {
            string Url = IniHelper.GetSetting("url", "PcCategory", Product.WorkingConfigFile, "");
            string str = string.Format("{0}{1}", GetBaseUrl(), Url);
            return str;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetPsCategoryUrl()//分类获取
        {
            string Url = IniHelper.GetSetting("url", "PsCategory", Product.WorkingConfigFile, "");
            string str = string.Format("{0}{1}", GetBaseUrl(), Url);
            return str;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetGysCategoryUrl()//分类获取
        {
            // Path fixed in code, like GetCategoryUrl, but under the singular api/category route.
            string Url = "api/category/getGysCategory";
            string str = string.Format("{0}{1}", GetBaseUrl(), Url);
            return str;
        }
        //Product族
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetProductUrl(bool bl)//产品获取
        {
            // A bl of true selects GetBaseUrl and false selects GetBaseUrlVer. For example,
            // GetProductUrl(false) yields the baseUrlVer value followed by
            // api/products/GetProductsForFileReduce.
            string str = string.Format("{0}api/products/GetProductsForFileReduce", bl ? GetBaseUrl() : GetBaseUrlVer());
            return str;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetProductUrl()//产品获取
        {
            // The parameterless overload always uses GetBaseUrl and targets a different action
            // from the bool overload.
            string str = string.Format("{0}api/products/getProductsByUserId", GetBaseUrl());
            return str;
        }
        //修改审核状态
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetVerifyUrl(int index)
        {
            // index picks one of four list actions, all on GetBaseUrlVer; for example, 3 gives
            // baseUrlVer plus api/verifies/getVerifiesForSave. Any other value, including 0 or a
            // negative number, returns null, so callers must check the result before using it.
            if (index == 1)
            {
                string url = string.Format("api/verifies/getVerifies");
                return string.Format("{0}{1}", GetBaseUrlVer(), url);
            }
            else if (index == 2)
            {
                string url = string.Format("api/verifies/getVerifiesChecked");
                return string.Format("{0}{1}", GetBaseUrlVer(), url);
            }
            else if (index == 3)
            {
                string url = string.Format("api/verifies/getVerifiesForSave");
                return string.Format("{0}{1}", GetBaseUrlVer(), url);
            }
            else if (index == 4)
            {
                string url = string.Format("api/verifies/getVerifiesForSaveChecked");
                return string.Format("{0}{1}", GetBaseUrlVer(), url);
            }
            else
                return null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetVerifyNotUrl(int index, int id, string reason)
        {
            // Uses the same 1 to 4 index mapping as GetVerifyUrl, with the update actions. id and
            // reason go into the query string as given: index 2, id 7 and reason "x" give
            // updateVerifyChecked?productId=7&reason=x. Other indices return null.
            if (index == 1)
            {
                string url = string.Format("api/verifies/updateVerify?productId={0}&reason={1}", id, reason);
                return string.Format("{0}{1}", GetBaseUrlVer(), url);
            }
            else if (index == 2)
            {
                string url = string.Format("api/verifies/updateVerifyChecked?productId={0}&reason={1}", id, reason);
                return string.Format("{0}{1}", GetBaseUrlVer(), url);
            }
            else if (index == 3)
            {
                string url = string.Format("api/verifies/updateVerifyForSave?productId={0}&reason={1}", id, reason);
                return string.Format("{0}{1}", GetBaseUrlVer(), url);
            }
            else if (index == 4)
            {
                string url = string.Format("api/verifies/updateVerifyForSaveChecked?productId={0}&reason={1}", id, reason);
                return string.Format("{0}{1}", GetBaseUrlVer(), url);
            }
            else
                return null;
        }

        /// <summary>
        /// 个人
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetProductUrlPerson1()
        {
            // The ProductPerson builders differ only in the url key they read. The format string
            // holds just {0} and {1}, so the result is the base followed by the configured path.
            string Url = IniHelper.GetSetting("url", "ProductPerson1", Product.WorkingConfigFile, "");
            string str = string.Format("{0}{1}", GetBaseUrl(), Url,"get");
            return str;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetProductUrlPerson2()
        {
            string Url = IniHelper.GetSetting("url", "ProductPerson2", Product.WorkingConfigFile, "");
            string str = string.Format("{0}{1}", GetBaseUrl(), Url,"submit");
            return str;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetProductUrlPerson3()
        {
            string Url = IniHelper.GetSetting("url", "ProductPerson3", Product.WorkingConfigFile, "");
            string str = string.Format("{0}{1}", GetBaseUrl(), Url,"pass");
            return str;
        }

        //Image图片
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetImageUrl()//图片上传
        {
            // Image upload path, read from the image key and joined to GetBaseUrl.
            string ImageUrl = IniHelper.GetSetting("url", "image", Product.WorkingConfigFile, "");
            string str = string.Format("{0}{1}", GetBaseUrl(), ImageUrl);
            return str;

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetDownloadUrl(bool bl = true) //下载地址
        {
            // The download path is read once, then joined to GetBaseUrl when bl is true (the
            // default) or to GetBaseUrlVer otherwise.
            string Url = IniHelper.GetSetting("url", "download", Product.WorkingConfigFile, "");
            if (bl)
                return string.Format("{0}{1}", GetBaseUrl(), Url);
            else
                return string.Format("{0}{1}", GetBaseUrlVer(), Url);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetUploadUrl()
        {
            // Unlike GetDownloadUrl, this builder has no base switch and always uses GetBaseUrl.
            string Url = IniHelper.GetSetting("url", "upload", Product.WorkingConfigFile, "");
            return string.Format("{0}{1}", GetBaseUrl(), Url);
        }

        //ProjectInfo
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetProjectInfoAdd(int id)
        {
            // id fills the projectId query parameter; for example, 12 gives base plus
            // api/ProjectInfos/submitProjectDetail?projectId=12.
            string Url = string.Format("api/ProjectInfos/submitProjectDetail?projectId={0}", id);
            return string.Format("{0}{1}", GetBaseUrl(), Url);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetProjectInfoShAdd(int id)
        {
            // Same route family as GetProjectInfoAdd, but the submitProjectName action.
            string Url = string.Format("api/ProjectInfos/submitProjectName?projectId={0}", id);
            return string.Format("{0}{1}", GetBaseUrl(), Url);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetProjectInfo(int id)
        {
            string Url = string.Format("api/ProjectInfos/getProjects?projectId={0}", id);
            return string.Format("{0}{1}", GetBaseUrl(), Url);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetProjectInfo(int id,int userId)//得到该用户当前项目下的三级权限
        {
            // This two-argument overload shares its name with the one-argument GetProjectInfo but
            // targets the multilevelcontrol route, passing both projectId and userId.
            string Url = string.Format("api/multilevelcontrol/getPermissionsCombo?projectId={0}&userId={1}", id,userId);
            return string.Format("{0}{1}", GetBaseUrl(), Url);
        }

        //Elt更新
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string UpdateElProductSVer(int index, int id)
        {
            // Only indices 1 to 3 are mapped here, and id becomes a path segment. For example,
            // index 1 and id 5 give baseUrlVer plus api/elementary/updateProduct/5; any other
            // index returns null.
            if (index == 1)
            {
                string url = string.Format("api/elementary/updateProduct/{0}",id);
                return string.Format("{0}{1}", GetBaseUrlVer(), url);
            }
            else if (index == 2)
            {
                string url = string.Format("api/elementary/updateProductChecked/{0}", id);
                return string.Format("{0}{1}", GetBaseUrlVer(), url);
            }
            else if (index == 3)
            {
                string url = string.Format("api/elementary/updateProductForSave/{0}", id);
                return string.Format("{0}{1}", GetBaseUrlVer(), url);
            }
            else
                return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string UpdateElProductS(int id,bool bl = true)
        {
            string Url = IniHelper.GetSetting("url", "updateELT", Product.WorkingConfigFile, "");
            // A slash is put between the configured updateELT path and id. For example, "api/x"
            // and id 9 give "api/x/9" before the base is prefixed.
            string str = string.Format("{0}/{1}", Url, id);
            if (bl)
                return string.Format("{0}{1}", GetBaseUrl(), str);
            else
                return string.Format("{0}{1}", GetBaseUrlVer(), str);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string UpdateElProductA(int id, bool bl = true)
        {
            string Url = IniHelper.GetSetting("url", "addELT", Product.WorkingConfigFile, "");
            // Here id is appended with no separator, so the addELT value has to end where the id
            // belongs. For example, "api/add/" and 9 give "api/add/9".
            string str = string.Format("{0}{1}", Url, id);
            if (bl)
                return string.Format("{0}{1}", GetBaseUrl(), str);
            else
                return string.Format("{0}{1}", GetBaseUrlVer(), str);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string UpdateEltInfo()
        {
            // Fixed path on GetBaseUrl; it takes no id, unlike the other elementary update
            // builders.
            string Url = "api/elementary/updateElt";
            return string.Format("{0}{1}", GetBaseUrl(), Url);
        }

        /// <summary>
        /// 后台-获取归口管理科室信息
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetScInfo()
        {
            // Fixed path on GetBaseUrl for the departments list.
            string Url = "api/elttype/getScs";
            return string.Format("{0}{1}", GetBaseUrl(), Url);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetUserUpdate()
        {
            // Fixed path on GetBaseUrl with no parameters.
            string Url = "api/users/updateAdmin";
            return string.Format("{0}{1}", GetBaseUrl(), Url);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetCMUrl()//账号与登录和员工
        {
            // string.Format with no arguments just returns the literal path here.
            string Url = string.Format("api/users/grantKeylId");
            return string.Format("{0}{1}", GetBaseUrl(), Url);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetCodingUrl(string prefixCoding, int productCount)//Coding
        {
            // prefixCoding and productCount become two path segments. For example, "AB" and 3 give
            // base plus api/category/grantElementaryCoding/AB/3. prefixCoding is inserted as
            // given.
            string Url = string.Format("api/category/grantElementaryCoding/{0}/{1}", prefixCoding, productCount);
            return string.Format("{0}{1}", GetBaseUrl(), Url);
        }
        //用户使用功能
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SetUserUsedId(int FunctionId)
        {
            try
            {
                // GetUserTime(true) supplies the user; when it returns null no request is sent and
                // the method falls through to false.
                LoginUser model = CommonHelp.GetUserTime(true);

                if (model != null)
                {
                    // Sends the user's Id, the function id and the user's descCode as query
                    // parameters against GetBaseUrl.
                    string url = String.Format("{0}api/users/userUpdateFunctionForRateLogin?id={1}&functionId={2}&descCode={3}", GetBaseUrl(), model.Id, FunctionId, model.descCode);
                    var text = CommonHelp.getHtml(url);
                    // Only a code of exactly 200 counts as success. Any exception, whether from
                    // the request, deserialization or a null result being dereferenced, is caught
                    // and reported as false.
                    StatusInfo info = JsonHelper.Deserialize<StatusInfo>(text);
                    if (!info.code.Equals(200))
                    {
                        return false;
                    }
                    return true;
                }
            }
            catch
            {
                return false;
            }
            return false;
        }


        //个人
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetProductUrlPerson4()
        {
            // Reads the ProductPerson4 key and joins it to GetBaseUrl in the same way as the other
            // ProductPerson builders.
            string Url = IniHelper.GetSetting("url", "ProductPerson4", Product.WorkingConfigFile, "");
            string str = string.Format("{0}{1}", GetBaseUrl(), Url, "pass");
            return str;
        }
    }
}
