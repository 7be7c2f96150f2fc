/*
 * Asks the OLE32 function StgIsStorageFile whether a file is a structured-storage compound file
 * and maps the answer to a boolean.
 */
using System.IO;
using System.IO.Packaging;
using System.Runtime.InteropServices;

namespace JalleNia.CloudFamily.Utils
{
    /// <summary>
    /// 结构化存储相关函数
    /// </summary>
    public class StructuredStorageUtils
    {
        /// <summary>
        /// 已经结构化存储
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        [DllImport("ole32.dll", CharSet = CharSet.Unicode)]
        private static extern int StgIsStorageFile([MarshalAs(UnmanagedType.LPWStr)] string fileName);

        /// <summary>
        /// 文件是否为结构化存储
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static bool IsFileStucturedStorage(string fileName)
        {
            switch (StgIsStorageFile(fileName))
            {
                case 0:

                    return true;

                case 1:

                    return false;

                // Only 0 and 1 map to true and false. Every other return code, not just a missing
                // file, surfaces as FileNotFoundException.
                default:

                    throw new FileNotFoundException("File not found.", fileName);
            }
        }
    }
}
