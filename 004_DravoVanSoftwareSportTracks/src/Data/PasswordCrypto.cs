/*
 * Turns a string into base64 ciphertext and back using Rijndael with a key and IV fixed in the
 * class, so any text encrypted here can be decrypted by Decrypt. Characters are converted with
 * ASCII encoding, so non-ASCII characters come back as '?'.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace DravoVanSoftware.SportTracks.Data
{
  class PasswordCrypto
  {
    static byte[] key = (new ASCIIEncoding()).GetBytes("REPLACE_WITH_32_CHAR_SECRET_KEY!");
    static byte[] IV = (new ASCIIEncoding()).GetBytes("REPLACE_16_CHARS");

    public static string Encrypt(string txt)
    {
      ASCIIEncoding converter = new ASCIIEncoding();
      RijndaelManaged crypto = new RijndaelManaged();
      ICryptoTransform encryptor = crypto.CreateEncryptor(key, IV);
      using (MemoryStream ms = new MemoryStream())
      {
        using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
        {
          byte[] txtBytes = converter.GetBytes(txt);
          cs.Write(txtBytes, 0, txtBytes.Length);
          // With the default PKCS7 padding and 16-byte block, a 3-character string becomes 16
          // cipher bytes, which is 24 base64 characters.
          cs.FlushFinalBlock();
          byte[] cipherTxtBytes = ms.ToArray();
          return Convert.ToBase64String(cipherTxtBytes);
        }
      }
    }

    public static string Decrypt(string txt)
    {
      ASCIIEncoding converter = new ASCIIEncoding();
      RijndaelManaged crypto = new RijndaelManaged();
      ICryptoTransform decryptor = crypto.CreateDecryptor(key, IV);
      byte[] cipherTxtBytes = Convert.FromBase64String(txt);
      using (MemoryStream ms = new MemoryStream(cipherTxtBytes))
      {
        using (CryptoStream cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
        {
          // The buffer is as long as the ciphertext, which is never shorter than the plaintext.
          // Its unused tail stays zero and is cut off at the first NUL, which also cuts any text
          // that itself contained one.
          byte[] txtBytes = new byte[cipherTxtBytes.Length];
          cs.Read(txtBytes, 0, txtBytes.Length);
          string txtFull = converter.GetString(txtBytes);
          int nullIndex = txtFull.IndexOf('\0');
          if (nullIndex != -1)
            txtFull = txtFull.Substring(0, nullIndex);
          return txtFull;
        }
      }
    }
  }
}
