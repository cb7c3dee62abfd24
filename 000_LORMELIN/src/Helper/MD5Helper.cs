using System;
using System.Security.Cryptography;
using System.Text;

namespace LORMELIN.Helper
{
    /// <summary>
    /// MD5帮助类: 文本按UTF-8编码计算
    /// </summary>
    public static class MD5Helper
    {
        /// <summary>
        /// 获取MD5哈希值
        /// </summary>
        /// <param name="text">文本</param>
        /// <returns>16字节哈希值</returns>
        public static byte[] GetHash(string text)
        {
            using (var md5 = MD5.Create())
            {
                return md5.ComputeHash(Encoding.UTF8.GetBytes(text));
            }
        }

        /// <summary>
        /// 获取32位小写16进制MD5
        /// </summary>
        /// <param name="text">文本</param>
        /// <returns>32位MD5文本</returns>
        public static string Get32(this string text) => BitConverter.ToString(GetHash(text)).Replace("-", "").ToLowerInvariant();

        /// <summary>
        /// 获取Base64格式的MD5
        /// </summary>
        /// <param name="text">文本</param>
        /// <returns>Base64文本</returns>
        public static string GetBase64(string text) => Convert.ToBase64String(GetHash(text));
    }
}
