using System;
using System.IO;

namespace ReadFamliyPara
{
    /// <summary>
    /// Reads a Revit file (.rfa/.rvt), an OLE compound file whose preview stream holds a PNG.
    /// Simplified: the PNG is found by its signature in the file's bytes, which assumes the
    /// preview lies in consecutive sectors, as Revit writes it; the compound file's sector chains
    /// are not followed.
    /// </summary>
    public class Storage
    {
        private static readonly byte[] CompoundFileSignature = { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 };

        public bool IsInitialized { get; private set; }

        public ThumbnailImage ThumbnailImage { get; private set; }

        public Storage(string fileName)
        {
            byte[] data = File.ReadAllBytes(fileName);
            IsInitialized = IndexOf(data, CompoundFileSignature, 0) == 0;
            ThumbnailImage = new ThumbnailImage(IsInitialized ? data : new byte[0]);
        }

        internal static int IndexOf(byte[] data, byte[] pattern, int start)
        {
            for (int i = start; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                {
                    j++;
                }
                if (j == pattern.Length)
                {
                    return i;
                }
            }
            return -1;
        }
    }

    public class ThumbnailImage
    {
        private static readonly byte[] PngSignature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

        private readonly byte[] m_fileData;

        internal ThumbnailImage(byte[] fileData)
        {
            m_fileData = fileData;
        }

        /// <summary>
        /// The preview PNG, or null when the file holds none. The PNG runs from its signature
        /// through its chunks (length, type, data, CRC) to the IEND chunk.
        /// </summary>
        public System.Drawing.Image GetPreviewAsImage()
        {
            int start = Storage.IndexOf(m_fileData, PngSignature, 0);
            if (start < 0)
            {
                return null;
            }
            int position = start + PngSignature.Length;
            string chunkType = null;
            while (chunkType != "IEND" && position + 8 <= m_fileData.Length)
            {
                int length = (m_fileData[position] << 24) | (m_fileData[position + 1] << 16) | (m_fileData[position + 2] << 8) | m_fileData[position + 3];
                if (length < 0)
                {
                    return null;
                }
                chunkType = System.Text.Encoding.ASCII.GetString(m_fileData, position + 4, 4);
                position += 12 + length;
            }
            if (chunkType != "IEND" || position > m_fileData.Length)
            {
                return null;
            }
            return System.Drawing.Image.FromStream(new MemoryStream(m_fileData, start, position - start));
        }
    }
}
