/*
 * Encrypts or decrypts one file into another with DES, streaming it through a CryptoStream in
 * 100-byte chunks. Both methods build their key and IV from the same static strings as UTF-8
 * bytes, so output from one is read back only with the same values. Each method returns true on
 * success and false on any exception.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace WELROREN.Utils
{
  public class DESEncrypt
  {
    private static string sKey = nameof (sKey);
    private static string sIV = nameof (sIV);

    public static bool EncryptDES(string inFilePath, string outFilePath, string encryptKey)
    {
      byte[] rgbIV = Encoding.UTF8.GetBytes(DESEncrypt.sIV);
      try
      {
        byte[] rgbKey = Encoding.UTF8.GetBytes(DESEncrypt.sKey);
        FileStream fileStream1 = new FileStream(inFilePath, FileMode.Open, FileAccess.Read);
        FileStream fileStream2 = new FileStream(outFilePath, FileMode.OpenOrCreate, FileAccess.Write);
        // OpenOrCreate does not truncate an existing file, so the length is reset to drop trailing
        // bytes left by an older, longer output.
        fileStream2.SetLength(0L);
        byte[] buffer = new byte[100];
        long num = 0;
        long length = fileStream1.Length;
        DES des = (DES) new DESCryptoServiceProvider();
        // Bytes pass through the encryptor before they reach the output file.
        // DESCryptoServiceProvider defaults to CBC with PKCS7 padding, so the output grows to a
        // multiple of 8 bytes.
        CryptoStream cryptoStream = new CryptoStream((Stream) fileStream2, des.CreateEncryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
        while (num < length)
        {
          int count = fileStream1.Read(buffer, 0, 100);
          cryptoStream.Write(buffer, 0, count);
          num += (long) count;
        }
        // Closing the crypto stream first flushes the final padded block, which would be lost if
        // the file stream were closed first.
        cryptoStream.Close();
        fileStream2.Close();
        fileStream1.Close();
        return true;
      }
      catch
      {
        // Any failure, such as a missing input file, is reported only as false.
        return false;
      }
    }

    public static bool DecryptDES(string inFilePath, string outFilePath, string decryptKey)
    {
      byte[] rgbIV = Encoding.UTF8.GetBytes(DESEncrypt.sIV);
      try
      {
        byte[] rgbKey = Encoding.UTF8.GetBytes(DESEncrypt.sKey);
        FileStream fileStream1 = new FileStream(inFilePath, FileMode.Open, FileAccess.Read);
        FileStream fileStream2 = new FileStream(outFilePath, FileMode.OpenOrCreate, FileAccess.Write);
        fileStream2.SetLength(0L);
        byte[] buffer = new byte[100];
        long num = 0;
        long length = fileStream1.Length;
        DES des = (DES) new DESCryptoServiceProvider();
        // Mirrors EncryptDES with a decryptor. A wrong key or corrupt input usually shows up as a
        // padding exception at Close, which makes the method return false.
        CryptoStream cryptoStream = new CryptoStream((Stream) fileStream2, des.CreateDecryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
        while (num < length)
        {
          int count = fileStream1.Read(buffer, 0, 100);
          cryptoStream.Write(buffer, 0, count);
          num += (long) count;
        }
        cryptoStream.Close();
        fileStream2.Close();
        fileStream1.Close();
        return true;
      }
      catch (Exception)
      {
        return false;
      }
    }
  }
}
