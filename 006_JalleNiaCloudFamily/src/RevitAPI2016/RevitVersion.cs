/*
 * Exposes a fixed version string alongside the running Revit application's version name and
 * number, both read through a document's Application.
 */
using System;

using Autodesk.Revit.DB;

namespace JalleNia.CloudFamily.RevitAPI2016
{
    public static class RevitVersion
    {
        /// <summary>
        /// Set once here; it does not follow the Revit version actually running.
        /// </summary>
        private static string _Version = "2016";

        public static string Version
        {
            get
            {
                return _Version;
            }
        }

        /// <summary>
        /// 获取Revit版本
        /// </summary>
        public static string GetVersion(Document doc)
        {
            return doc.Application.VersionName;
        }
        /// <summary>
        /// 获取Revit 版本号，比如说2016
        /// </summary>
        public static string GetVersionNumber(Document doc)
        {
            return doc.Application.VersionNumber;
        }
    }
}
