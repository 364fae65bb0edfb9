/*
 * Encrypts and decrypts strings with Rijndael in ECB mode with PKCS7 padding, exchanging
 * ciphertext as Base64 text. Both directions read the one key field, so a string only decrypts
 * with the key that encrypted it, and SetKey must run before any call that needs a different key.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace BribeTo.Util
{
    public class EncodeUtil : Singleton<EncodeUtil>
    {
        string key = "YOUR_32_BYTE_ENCRYPTION_KEY_HERE";
		public void SetKey(string key)
        {
            this.key = key;
        }
		/// <summary>
		/// 加密
		/// </summary>
		/// <param name="pString"></param>
		/// <returns></returns>
		public string RijndaelEncrypt(string pString)
		{
			// The UTF-8 byte count of the key sets the key size and must be 16, 24 or 32; for
			// example, 32 ASCII characters give a 32-byte key, and other lengths make the Key
			// setter throw.
			byte[] keyArray = Encoding.UTF8.GetBytes(key);
			byte[] toEncryptArray = Encoding.UTF8.GetBytes(pString);

			RijndaelManaged rDel = new RijndaelManaged();
			rDel.Key = keyArray;
			rDel.Mode = CipherMode.ECB;
			rDel.Padding = PaddingMode.PKCS7;

			ICryptoTransform cTransform = rDel.CreateEncryptor();
			byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
			return Convert.ToBase64String(resultArray, 0, resultArray.Length);
		}

		/// <summary>
		/// 解密
		/// </summary>
		/// <param name="pString"></param>
		/// <returns></returns>
		public string RijndaelDecrypt(string pString)
		{
			byte[] keyArray = Encoding.UTF8.GetBytes(key);
			// Input that is not valid Base64 throws a FormatException here, before any decryption
			// runs.
			byte[] toEncryptArray = Convert.FromBase64String(pString);

			RijndaelManaged rDel = new RijndaelManaged();
			rDel.Key = keyArray;
			rDel.Mode = CipherMode.ECB;
			rDel.Padding = PaddingMode.PKCS7;

			ICryptoTransform cTransform = rDel.CreateDecryptor();
			byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

			return Encoding.UTF8.GetString(resultArray);
		}
	}
}
