/*
 * Scratch files are kept in one WordMLHelper folder under the temp path. CreateTmpFile creates the
 * folder if it is missing and returns a random path in it without creating the file.
 * RemoveAllTmpFile deletes the top-level files and keeps the folder.
 */
using System.IO;

namespace WordMLHelperUtil
{
    /// <summary>
    /// The scratch folder where WordMLHelper fills copies of the template.
    /// </summary>
    public static class Assistance
    {
        internal static readonly string TmpFolder = Path.Combine(Path.GetTempPath(), "WordMLHelper");

        internal static string CreateTmpFile(string extension)
        {
            Directory.CreateDirectory(TmpFolder);
            // GetRandomFileName already has its own dot part, so the result ends in two
            // extensions, the second one being the one passed in.
            return Path.Combine(TmpFolder, Path.GetRandomFileName() + extension);
        }

        public static void RemoveAllTmpFile()
        {
            if (!Directory.Exists(TmpFolder))
            {
                return;
            }
            foreach (string file in Directory.GetFiles(TmpFolder))
            {
                File.Delete(file);
            }
        }
    }
}
