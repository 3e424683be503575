/*
 * Symmetric string encryption with Triple DES under a key and IV fixed in the class. Encrypt3DES
 * turns UTF-8 text into Base64 ciphertext, and Decrypt3Des reverses it exactly. Both map null or
 * empty input to an empty string, so empty values round-trip without touching the cipher.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace PCB_Client.Helpers
{
    /// <summary>
    /// 3DES加解密(CBC, PKCS7, Base64)，用于设备MAC和本地缓存的账号密码；云服务使用相同的密钥
    /// </summary>
    public static class DesHelper
    {
        /// <summary>
        /// Both directions use the same key and IV; changing either makes all previously stored
        /// ciphertext undecryptable.
        /// </summary>
        private static readonly byte[] key = Encoding.ASCII.GetBytes("ShortCamII-PCBClient-3DK");
        private static readonly byte[] iv = Encoding.ASCII.GetBytes("PCB-IV08");

        public static string Encrypt3DES(string plain)
        {
            if (string.IsNullOrEmpty(plain))
            {
                return "";
            }
            using (var des = TripleDES.Create())
            using (var enc = des.CreateEncryptor(key, iv))
            {
                byte[] data = Encoding.UTF8.GetBytes(plain);
                return Convert.ToBase64String(enc.TransformFinalBlock(data, 0, data.Length));
            }
        }

        public static string Decrypt3Des(string cipher)
        {
            if (string.IsNullOrEmpty(cipher))
            {
                return "";
            }
            using (var des = TripleDES.Create())
            using (var dec = des.CreateDecryptor(key, iv))
            {
                // Non-Base64 input throws FormatException here, and wrong or damaged ciphertext
                // usually throws CryptographicException in TransformFinalBlock.
                byte[] data = Convert.FromBase64String(cipher);
                return Encoding.UTF8.GetString(dec.TransformFinalBlock(data, 0, data.Length));
            }
        }
    }
}
