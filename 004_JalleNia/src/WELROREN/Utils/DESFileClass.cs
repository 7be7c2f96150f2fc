/*
 * Encrypts and decrypts whole files with a 256-bit Rijndael key derived from a password and a
 * random salt, and computes an MD5 hex digest of a file. EncryptFile writes a plain 16-byte IV and
 * 16-byte salt. It follows them with an encrypted body holding the 8-byte original length, a fixed
 * 8-byte tag, the file bytes and a SHA-256 hash of those bytes. DecryptFile reads that layout back
 * in the same order and rebuilds the key through CreateRijndael from the stored salt.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;

namespace WELROREN.Utils
{
    public class DESFileClass
    {
        /// <summary>
        /// Shared by every GenerateRandomData call and created once for the class.
        /// </summary>
        private static readonly RandomNumberGenerator rngCsp = new RNGCryptoServiceProvider();

        /// <summary>
        /// 获取文件的MD5加密字符串
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetMD5HashFromFile(string fileName)
        {
            // Streams the whole file through MD5 and returns 32 lowercase hex characters, two per
            // hash byte from the "x2" format; any failure, such as a missing file, is rethrown as
            // a plain Exception carrying only the original message text.
            try
            {
                byte[] retVal;
                using (FileStream file = new FileStream(fileName, System.IO.FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                    retVal = md5.ComputeHash(file);
                }

                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < retVal.Length; i++)
                {
                    sb.Append(retVal[i].ToString("x2"));
                }
                return sb.ToString();
            }
            catch (Exception ex)
            {
                throw new Exception("GetMD5HashFromFile() fail,error:" + ex.Message);
            }
        }


        /// <summary>
        /// 对比字节数组是否一模一样
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool ByteArrEquals(byte[] a, byte[] b)
        {
            // Arrays of different length are unequal at once; otherwise bytes are compared in
            // order and the first mismatch returns false.
            if (a.Length == b.Length)
            {
                for (int i = 0; i < a.Length; i++)
                {
                    if (a[i] != b[i])
                        return false;
                }
                return true;
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static SymmetricAlgorithm CreateRijndael(string password, byte[] salt)
        {
            // The same password and salt always yield the same 32-byte key, which is how
            // DecryptFile rebuilds the key from the salt stored in the file; the IV is not set
            // here, so callers assign it before creating a transform.
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(password, salt, "SHA256", 1000);

            SymmetricAlgorithm sma = Rijndael.Create();
            sma.KeySize = 256;
            sma.Key = pdb.GetBytes(256 / 8);
            sma.Padding = PaddingMode.PKCS7;

            return sma;
        }
        /// <summary>
        /// 获取加密随机数据 
        /// </summary>
        /// <param name="size"></param> 
        /// <returns></returns> 
        /// <remarks> 
        /// This method mainly is to generate a unique IV(Initial Vector) 
        /// </remarks> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] GenerateRandomData(int size)
        {
            byte[] buffer = new byte[size];
            rngCsp.GetBytes(buffer);
            return buffer;
        }

        /// <summary>
        /// AES加密
        /// </summary>
        /// <param name="inFile"></param> 
        /// <param name="outFile"></param> 
        /// <param name="password"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void EncryptFile(string inFile, string outFile, string password)
        {
            using (FileStream fin = File.OpenRead(inFile), fout = File.Create(outFile))
            {
                long lSize = fin.Length;
                int size = (int)lSize;
                byte[] bin = new byte[1024 * 128];

                int read = -1;
                int value = 0;

                // A fresh IV and salt on each call make two encryptions of the same file differ;
                // both are written unencrypted because decryption needs them before it can build
                // the key.
                byte[] ivBytes = GenerateRandomData(16);
                byte[] saltBytes = GenerateRandomData(16);

                SymmetricAlgorithm sma = CreateRijndael(password, saltBytes);
                sma.IV = ivBytes;

                fout.Write(ivBytes, 0, ivBytes.Length);
                fout.Write(saltBytes, 0, saltBytes.Length);

                HashAlgorithm hasher = SHA256.Create();
                using (CryptoStream cout = new CryptoStream(fout, sma.CreateEncryptor(), CryptoStreamMode.Write))
                using (CryptoStream chasher = new CryptoStream(Stream.Null, hasher, CryptoStreamMode.Write))
                {
                    // The length and the fixed tag go first inside the ciphertext: DecryptFile
                    // checks the tag to reject a wrong key early and uses the length to know how
                    // many content bytes to copy.
                    BinaryWriter bw = new BinaryWriter(cout);
                    bw.Write(lSize);
                    bw.Write(18158797384510146255UL);

                    while ((read = fin.Read(bin, 0, bin.Length)) != 0)
                    {
                        cout.Write(bin, 0, read);
                        // The hashing stream sends its output to Stream.Null and only updates the
                        // SHA-256 digest of the plaintext.
                        chasher.Write(bin, 0, read);
                        value += read;
                    }

                    // Closing the hashing stream finalizes the digest; hasher.Hash is only
                    // available after this.
                    chasher.Flush();
                    chasher.Close();

                    byte[] hash = hasher.Hash;
                    cout.Write(hash, 0, hash.Length);

                    // Closing the encrypting stream flushes the final PKCS7-padded block; without
                    // it the last block and the hash would be missing from the file.
                    cout.Flush();
                    cout.Close();
                }
            }
        }


        /// <summary>
        /// 解密文件
        /// </summary>
        /// <param name="inFile"></param>
        /// <param name="outFile"></param>
        /// <param name="password"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DecryptFile(string inFile, string outFile, string password)
        {
            using (FileStream fin = File.OpenRead(inFile), fout = File.OpenWrite(outFile))
            {
                int size = (int)fin.Length;
                byte[] bin = new byte[1024 * 128];

                int read = -1;
                int value = 0;
                int outValue = 0;

                byte[] ivBytes = new byte[16];
                // Reads the two unencrypted 16-byte headers in the order EncryptFile wrote them.
                fin.Read(ivBytes, 0, 16);

                byte[] saltBytes = new byte[16];
                fin.Read(saltBytes, 0, 16);

                SymmetricAlgorithm sma = CreateRijndael(password, saltBytes);
                sma.IV = ivBytes;

                value = 32;
                long lSize = -1;

                HashAlgorithm hasher = SHA256.Create();
                using (CryptoStream cin = new CryptoStream(fin, sma.CreateDecryptor(), CryptoStreamMode.Read))
                using (CryptoStream chasher = new CryptoStream(Stream.Null, hasher, CryptoStreamMode.Write))
                {
                    BinaryReader br = new BinaryReader(cin);
                    lSize = br.ReadInt64();
                    ulong tag = br.ReadUInt64();

                    // A different password gives a different key, so the decrypted tag will not
                    // match the constant and no content is copied.
                    if (tag != 18158797384510146255UL)
                        throw new CryptoHelpException("Password Incorrect");

                    // Copies the stored length as whole 128 KB chunks plus a remainder, e.g.
                    // 300000 bytes gives 2 chunks of 131072 and a remainder of 37856, so the
                    // trailing hash is not read as content.
                    int blockSize = 1024 * 128;
                    long blockLength = lSize / blockSize;
                    long blockRemain = lSize % blockSize;
                    for (int i = 0; i < blockLength; i++)
                    {
                        read = cin.Read(bin, 0, bin.Length);
                        fout.Write(bin, 0, read);
                        chasher.Write(bin, 0, read);

                        value += read;
                        outValue += read;
                    }
                    if (blockRemain > 0)
                    {
                        read = cin.Read(bin, 0, (int)blockRemain);
                        fout.Write(bin, 0, read);
                        chasher.Write(bin, 0, read);

                        value += read;
                        outValue += read;
                    }

                    chasher.Flush();
                    chasher.Close();

                    // File.OpenWrite keeps an existing file's old length, so the output is cut at
                    // the current position to drop leftover bytes.
                    fout.SetLength(fout.Position);
                    fout.Flush();
                    fout.Close();

                    byte[] curHash = hasher.Hash;
                    byte[] oriHash = new byte[hasher.HashSize / 8];

                    // The 32 bytes after the content are the stored SHA-256 hash; a short read or
                    // a differing digest is reported as a wrong password.
                    read = cin.Read(oriHash, 0, oriHash.Length);

                    if (oriHash.Length != read || !ByteArrEquals(oriHash, curHash))
                        throw new CryptoHelpException("Password Incorrect");
                }

                // Reached only after the hash matched; compares the bytes actually copied with the
                // length from the header.
                if (outValue != lSize)
                    throw new CryptoHelpException("File Broken");
            }
        }

    }
}
