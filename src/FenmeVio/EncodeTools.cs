/*
 * Provides static helpers that turn a string into a hex MD5 digest or into Base64 text. None of
 * them keep state, and each one chooses its own text encoding before hashing or encoding.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using System;
namespace FenmeVio
{
    /// <summary>
    /// 字符编码
    /// </summary>
    internal class EncodeTools
    {
        ///转16位
        public static string ChangeToMD5_16(string ConvertString)
        {
            MD5CryptoServiceProvider md5Hasher = new MD5CryptoServiceProvider();
            var hashedBytes = md5Hasher.ComputeHash(Encoding.Default.GetBytes(ConvertString));
            // Takes bytes 4 through 11 of the 16-byte digest, so after the dashes are removed the
            // result is 16 uppercase hex characters. The input bytes come from Encoding.Default,
            // not UTF-8.
            var hex = BitConverter.ToString(hashedBytes,4,8);
            hex = hex.Replace("-", "");
            return hex;
        }

        ///MD5字符串加密
        public static string ChangeToMD5(string ConvertString)
        {
            MD5 md5Hash = MD5.Create();
            byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(ConvertString));
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                // X2 gives two uppercase hex digits per byte, so the 16-byte digest becomes 32
                // characters.
                result.Append(data[i].ToString("X2"));
            }
            return result.ToString();
        }

        /// <summary>
        /// base64进行编码
        /// </summary>
        /// <param name="code_type">编码类型,如UTF-8</param>
        /// <param name="code">要编码的字符</param>
        /// <returns></returns>
        public static String EncodeBase64(String code_type, String code)
        {
            string encode = "";
            byte[] bytes = Encoding.GetEncoding(code_type).GetBytes(code);
            try
            {
                encode = Convert.ToBase64String(bytes);
            }
            catch
            {
                encode = code;
            }
            return encode;
        }
    }
}
