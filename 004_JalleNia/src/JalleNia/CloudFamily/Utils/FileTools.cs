/*
 * Provides file helpers: list a folder's files, delete one file, and pick a save path under
 * Product.UserDataLocation that avoids any existing file by appending a growing number to the
 * name.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace JalleNia.CloudFamily.Utils
{
    /// <summary>
    /// 文件处理
    /// </summary>
    public class FileTools
    {
        /// <summary>
        /// 根据目录获取该目录下所有文件集合
        /// </summary>
        /// <param name="pathName"></param>
        /// <returns></returns>
        public static List<FileInfo> GetAllFileInfo(string pathName)
        {
            DirectoryInfo dir = new DirectoryInfo(pathName);

            List<FileInfo> listFi = new List<FileInfo>();

            // GetFiles with no pattern returns only files directly in this folder, not those in
            // subfolders.
            foreach (FileInfo temp in dir.GetFiles())
            {
                listFi.Add(temp);
            }

            return listFi;
        }

        /// <summary>
        /// 删除该文件
        /// </summary>
        /// <param name="fileInfo"></param>
        /// <returns></returns>
        public static bool DeleteFileInfo(FileInfo fileInfo)
        {
            bool isSuccess = false;
            // Any exception is rethrown unchanged, so the method either returns true or throws. It
            // never returns false.
            try
            {
                fileInfo.Delete();
                isSuccess = true;
            }
            catch (Exception)
            {
                throw;
            }

            return isSuccess;
        }

        /// <summary>
        /// 获取保存文件的路径
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="extensionName"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static string GetSaveFilePath(string fileName, string extensionName, ref int index)
        {
            string resultFilePath = "";
            // Index 0 means the bare name. extensionName is appended as given, so it has to carry
            // its own dot.
            if (index == 0)
            {
                resultFilePath = System.IO.Path.Combine(Product.UserDataLocation, fileName + extensionName);
            }
            else
            {
                resultFilePath = System.IO.Path.Combine(Product.UserDataLocation, fileName + index + extensionName);
            }

            // Tries names until one is free. With report.txt and report1.txt present, a call with
            // index 0 returns report2.txt and leaves index at 2 for the caller.
            if (File.Exists(resultFilePath))
            {
                index = index + 1;
                resultFilePath = GetSaveFilePath(fileName, extensionName, ref index);
            }

            return resultFilePath;
        }
    }
}
