/*
 * Reads a whole file into a byte array and writes a byte array out to a file, each swallowing any
 * exception and reporting failure as null or false.
 */
using System.IO;
using System.Runtime.CompilerServices;


namespace JalleNia.CloudFamily.Utils {

    public static class FileHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] FileToByte(string fileUrl)
        {
            try
            {
                using (FileStream fs = new FileStream(fileUrl, FileMode.Open, FileAccess.Read))
                {
                    // The buffer is sized to the stream length and filled by a single Read call; a
                    // missing or unreadable path lands in the catch and yields null.
                    byte[] byteArray = new byte[fs.Length];
                    fs.Read(byteArray, 0, byteArray.Length);
                    return byteArray;
                }
            }
            catch { return null; }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ByteToFile(byte[] byteArray, string fileName)
        {
            bool result = false;
            try
            {

                // FileMode.Create overwrites an existing file; a null byteArray throws inside the
                // try and so returns false.
                using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                {
                    fs.Write(byteArray, 0, byteArray.Length);
                    result = true;
                }
            }
            catch { result = false; }
            return result;
        }
    }

}
