/*
 * Encrypts text to Base64 with AES and decrypts it back, deriving both key and IV from one key
 * string. The AES key is the SHA-256 of its UTF-8 bytes and the IV is its MD5, so a given key
 * string and plaintext always give the same ciphertext. Encrypt only uses the library's fixed key,
 * while Decrypt takes that key or any given one and returns null on failure.
 */
using System;
using System.Security.Cryptography;
using System.Text;

using LORMELIN.Helper;

namespace LORMELIN.Safety
{
    /// <summary>
    /// 安全数据: AES加解密, Base64文本
    /// </summary>
    public static class SafetyData
    {
        /// <summary>
        /// 本库的固定密钥
        /// </summary>
        private const string DefaultKey = "LORMELIN.Safety.SafetyData";

        /// <summary>
        /// 严格UTF-8: 无效字节抛出异常
        /// </summary>
        private static readonly Encoding strictUTF8 = new UTF8Encoding(false, true);

        /// <summary>
        /// 使用本库的固定密钥加密
        /// </summary>
        /// <param name="text">明文</param>
        /// <returns>Base64密文</returns>
        public static string Encrypt(string text)
        {
            // Aes.Create defaults to CBC with PKCS7 padding, so output is the UTF-8 length rounded
            // up to the next 16 bytes: 5 bytes give 16 bytes (24 Base64 characters), and 16 bytes
            // give 32.
            using (var aes = CreateAes(DefaultKey))
            using (var encryptor = aes.CreateEncryptor())
            {
                // A null text throws here, since Encrypt has no catch, unlike Decrypt.
                var bytes = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        /// <summary>
        /// 使用本库的固定密钥解密
        /// </summary>
        /// <param name="text">Base64密文</param>
        /// <returns>明文; 不是该密钥的密文时返回null</returns>
        public static string Decrypt(string text) => Decrypt(text, DefaultKey);

        /// <summary>
        /// 使用密钥解密
        /// </summary>
        /// <param name="text">Base64密文</param>
        /// <param name="key">密钥</param>
        /// <returns>明文; 不是该密钥的密文时返回null</returns>
        public static string Decrypt(this string text, string key)
        {
            try
            {
                using (var aes = CreateAes(key))
                using (var decryptor = aes.CreateDecryptor())
                {
                    var bytes = Convert.FromBase64String(text);
                    // Strict UTF-8 makes invalid byte sequences throw and end as null, so they
                    // never become replacement characters.
                    return strictUTF8.GetString(decryptor.TransformFinalBlock(bytes, 0, bytes.Length));
                }
            }
            catch
            {
                // Bad Base64, a padding error from a wrong key, invalid UTF-8 or a null argument
                // all end here.
                return null;
            }
        }

        /// <summary>
        /// 由密钥文本创建AES: 密钥为其SHA256, 向量为其MD5
        /// </summary>
        /// <param name="key">密钥文本</param>
        /// <returns>AES</returns>
        private static Aes CreateAes(string key)
        {
            var aes = Aes.Create();
            using (var sha256 = SHA256.Create())
            {
                // SHA-256 yields 32 bytes, so every key string gives AES-256 whatever its length.
                aes.Key = sha256.ComputeHash(Encoding.UTF8.GetBytes(key));
            }
            // MD5 yields 16 bytes, which is exactly the AES block size required for an IV.
            aes.IV = MD5Helper.GetHash(key);
            // The caller owns the returned Aes; both callers dispose it with using.
            return aes;
        }
    }
}
