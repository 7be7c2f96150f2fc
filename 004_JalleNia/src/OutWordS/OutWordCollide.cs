/*
 * Builds a Word report from collision records. For each record, the template file is read, its
 * tables are filled with that record's text and image, and a numbered document is written into the
 * outPut folder. A single document is then moved to outDir1; otherwise all documents are merged
 * with the outMoban template into outDir1. Finally, everything inside outPut is deleted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WordMLHelperUtil.Entity;
using System.Windows;

namespace OutWordS
{
    /// <summary>
    /// Holds one collision record. Every field is a string placed into a fixed table cell, except
    /// strImageDir, which is an image file path.
    /// </summary>
    public class WordCollideStruct
    {
        /// <summary>
        /// 图元ID
        /// </summary>
        public string strId { get; set; }
        /// <summary>
        /// 位置信息
        /// </summary>
        public string strLocation { get; set; }
        /// <summary>
        /// 碰撞单元
        /// </summary>
        public string strName { get; set; }
        /// <summary>
        /// 碰撞时间
        /// </summary>
        public string strTime { get; set; }
        /// <summary>
        /// 碰撞信息
        /// </summary>
        public string strInfo { get; set; }
        /// <summary>
        /// 碰撞图片路径
        /// </summary>
        public string strImageDir { get; set; }
    }
    public class OutWordCollide
    {
        /// <summary>
        /// dirModelFile is the fill template and outPut is the working folder for the per-record
        /// files. outMoban is the merge template and outDir1 is the final output path.
        /// </summary>
        private string dirModelFile;
        private string outPut;
        private string outMoban;
        private string outDir1;

        public OutWordCollide(string dirModelFile, string outPut, string outMoban1,string outDir1)
        {
            this.dirModelFile = dirModelFile;
            this.outPut = outPut;
            this.outMoban = outMoban1;
            this.outDir1 = outDir1;
        }
        public void ExcuteOutWordCollide(List<WordCollideStruct> lstInfos)
        {
            List<string> lstFileDir = new List<string>();
            for (int num = 0; num < lstInfos.Count; num++)
            {
                WordMLHelperUtil.WordMLHelper helper1 = new WordMLHelperUtil.WordMLHelper();
                // The template is re-read for each record, so every record starts from unfilled
                // tag data.
                List<WordMLHelperUtil.Entity.TagInfo> lstTagInfo = helper1.GetAllTagInfo(System.IO.File.OpenRead(dirModelFile));
                // For example, record 0 is written to outPut\0_问题描述Word.docx.
                string dir = outPut + "\\" + num + "_问题描述Word.docx";
                for (int n = 0; n < lstTagInfo.Count; n++)
                {
                    // Every table found in the template gets the same layout: row 0 holds the id
                    // and location, row 1 the name and time, and row 2 the info, all in columns 1
                    // and 3. Row 3 column 1 holds the image.
                    if (lstTagInfo[n].Tbl != null)
                    {
                        WordMLHelperUtil.Entity.TableStructureInfo tableinfo = lstTagInfo[n].Tbl;
                        for (int i = 0; i < tableinfo.Rows.Count; i++)
                        {
                            if (i == 0)
                            {
                                WordMLHelperUtil.Entity.TxtInfo txtInfo = new TxtInfo();
                                txtInfo.Content = lstInfos[num].strId;
                                txtInfo.ForeColor = "2080892";
                                tableinfo[i, 1].AddContent(txtInfo);
                                WordMLHelperUtil.Entity.TxtInfo txtInfo2 = new TxtInfo();
                                txtInfo2.Content = lstInfos[num].strLocation;
                                txtInfo2.ForeColor = "2080892";
                                tableinfo[i, 3].AddContent(txtInfo2);
                            }
                            if (i == 1)
                            {
                                WordMLHelperUtil.Entity.TxtInfo txtInfo = new TxtInfo();
                                txtInfo.Content = lstInfos[num].strName;
                                txtInfo.ForeColor = "2080892";
                                tableinfo[i, 1].AddContent(txtInfo);
                                WordMLHelperUtil.Entity.TxtInfo txtInfo2 = new TxtInfo();
                                txtInfo2.Content = lstInfos[num].strTime;
                                txtInfo2.ForeColor = "2080892";
                                tableinfo[i, 3].AddContent(txtInfo2);
                            }
                            if (i == 2)
                            {
                                WordMLHelperUtil.Entity.TxtInfo txtInfo = new TxtInfo();
                                txtInfo.Content = lstInfos[num].strInfo;
                                txtInfo.ForeColor = "2080892";
                                tableinfo[i, 1].AddContent(txtInfo);
                            }
                            if (i == 3)
                            {
                                WordMLHelperUtil.Entity.ImgInfo imgInfo = new ImgInfo();
                                imgInfo.ImgPath = lstInfos[num].strImageDir;
                                // The image is inserted at 400 by 400.
                                imgInfo.Width = 400;
                                imgInfo.Height = 400;
                                tableinfo[i, 1].AddContent(imgInfo);
                            }


                        }
                    }
                    // This runs once per tag, so the record's file is rewritten each time. The
                    // last write carries every filled table.
                    helper1.GenerateWordDocument(System.IO.File.OpenRead(dirModelFile), dir, lstTagInfo);
                    WordMLHelperUtil.Assistance.RemoveAllTmpFile();
                }
                lstFileDir.Add(dir);
            }

            // Exactly one record skips merging. Zero or several records go through WordMerge.
            if (lstFileDir.Count == 1)
            {
                removefile(lstFileDir[0], outDir1);
            }
            else
            {
                WordMerge wordMerge = new WordMerge();
                wordMerge.InsertMerge(outMoban, lstFileDir, outDir1);
            }
            DelectDir(outPut);
        }

        public void removefile(string oldpath, string newpath)
        {
            // Identical paths leave the file in place, and a missing source does nothing.
            if (oldpath.Equals(newpath))
            {
                return;
            }
            FileInfo file = new FileInfo(oldpath);
            FileInfo file1 = new FileInfo(newpath);
            if (file.Exists)
            {
                file.MoveTo(newpath);
            }

        }

        /// <summary>
        /// 删除目录下的所有文件和子目录
        /// </summary>
        /// <param name="srcPath"></param>
        public void DelectDir(string srcPath)
        {
            // Only the folder's contents are removed, recursively for subfolders; the folder
            // itself remains. Any failure is rethrown to the caller.
            try
            {
                DirectoryInfo dir = new DirectoryInfo(srcPath);
                FileSystemInfo[] fileinfo = dir.GetFileSystemInfos();  //返回目录中所有文件和子目录  
                foreach (FileSystemInfo i in fileinfo)
                {
                    if (i is DirectoryInfo)            //判断是否文件夹  
                    {
                        DirectoryInfo subdir = new DirectoryInfo(i.FullName);
                        subdir.Delete(true);          //删除子目录和文件  
                    }
                    else
                    {
                        File.Delete(i.FullName);      //删除指定文件  
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
