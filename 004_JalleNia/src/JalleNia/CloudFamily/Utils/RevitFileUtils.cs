/*
 * Reads a saved version number from a file in two ways. GetVersion scans the raw bytes, decoded as
 * UTF-16, for four dot-separated numbers that follow "version=" and returns that text, or an empty
 * string. GetRevitVersion checks that the file is structured storage and gets the BasicFileInfo
 * stream's bytes from GetStreamByteRevitFile. It then parses the number on the line starting with
 * "<Build>", returning -1 on any failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace JalleNia.CloudFamily.Utils
{
    using System.IO;
    using System.IO.Packaging;
    using System.Runtime.CompilerServices;
    using System.Text.RegularExpressions;
    public static class RevitFileUtils
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetVersion(string filePath)
        {
            string versionStr = string.Empty;
            const int StepBytes = 1000;
            const int SeekSteps = 20;
            Encoding encoding = Encoding.Unicode;
            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // Starting each pass one byte later shifts both the UTF-16 byte pairing and the
                // 2000-byte chunk boundaries, so text at an odd offset still decodes.
                for (int i = 0; i < SeekSteps; i++)
                {
                    byte[] buffer = new byte[StepBytes * 2];
                    fs.Seek(i, SeekOrigin.Begin);
                    // Each pass reads to the end of the file in chunks and stops at the first
                    // match.
                    while (fs.Read(buffer, 0, buffer.Length) != 0)
                    {
                        string data = encoding.GetString(buffer);
                        Regex regex = new Regex(@"(?<=version=)\d+\.\d+\.\d+\.\d+");
                        Match match = regex.Match(data);
                        if (match.Success == true)
                        {
                            versionStr = match.ToString();
                            return versionStr;
                        }
                    }
                }
            }
            // Reached only when no pass found a match.
            return versionStr;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetRevitVersion(string revitFilePath)
        {
            try
            {
                if (!StructuredStorageUtils.IsFileStucturedStorage(revitFilePath))
                {
                    throw new NotSupportedException("输入的文件不是Revit文件.");
                }
                // A null buffer makes GetString throw, which the catch turns into -1.
                byte[] buffer = GetStreamByteRevitFile(revitFilePath);
                string destr = Encoding.Unicode.GetString(buffer);
                string[] splitstr = destr.Split(new string[] { Environment.NewLine, "\0" }, StringSplitOptions.RemoveEmptyEntries);
                // First throws when no line starts with "<Build>", giving -1.
                string buildLine = splitstr.First(s => s.StartsWith("<Build>"));
                // Keeps the text from the 16th character up to two characters before the next '<'.
                // A missing '<' or a line that is too short throws and yields -1.
                int endIndex = buildLine.IndexOf("<", 1, StringComparison.Ordinal);
                string revitVerion = buildLine.Substring(0, endIndex - 1);
                revitVerion = revitVerion.Remove(0, 15);
                if (revitVerion.Contains(";"))
                {
                    // Only the part before the first ';' is kept.
                    revitVerion = revitVerion.Substring(0, revitVerion.IndexOf(";", StringComparison.Ordinal));
                }
                if (string.IsNullOrEmpty(revitVerion)) return -1;
                // Text that is not an integer throws here and also yields -1.
                return int.Parse(revitVerion);
            }
            catch (Exception)
            {
                return -1;
            }
        }

        //获取BasicFileInfo流数据，此信息中含有Revit保存的版本Build
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] GetStreamByteRevitFile(string sourcePath)
        {
            byte[] basicStreamBytes = null;
            try
            {
                if (!StructuredStorageUtils.IsFileStucturedStorage(sourcePath))
                {
                    throw new NotSupportedException("输入的文件不是Revit文件.");
                }
                using (StructuredStorageRoot ssSource = new StructuredStorageRoot(sourcePath))
                {
                    // A missing stream throws, so the catch returns null.
                    if (!ssSource.BaseRoot.StreamExists(@"BasicFileInfo")) throw new NotSupportedException(string.Format("源文件中不存在{0}流", @"BasicFileInfo"));
                    StreamInfo streamSouce = ssSource.BaseRoot.GetStreamInfo(@"BasicFileInfo");
                    using (Stream sourceStream = streamSouce.GetStream(FileMode.Open, FileAccess.Read))
                    {
                        basicStreamBytes = new byte[sourceStream.Length];
                        sourceStream.Read(basicStreamBytes, 0, basicStreamBytes.Length);
                    }
                }
                return basicStreamBytes;
            }
            catch (Exception)
            {
                // Returns null if the failure came before the array was allocated.
                return basicStreamBytes;
            }
        }       

    }
}
