/*
 * Signs and verifies MD5 hashes with RSA PKCS#1 v1.5, taking keys as RSA XML strings and hash and
 * signature as Base64. SignatureFormatter needs the private key and lets any exception reach the
 * caller. SignatureDeformatter takes the public key and the Base64 MD5 of the same data, and turns
 * every failure into false.
 */
using System;
using System.Security.Cryptography;

namespace LORMELIN.Algorithms
{
    /// <summary>
    /// RSA帮助类: 密钥为 RSA.ToXmlString 的XML文本, 对MD5哈希值做PKCS#1签名
    /// </summary>
    public static class RSAHelper
    {
        /// <summary>
        /// 签名
        /// </summary>
        /// <param name="privateKey">XML私钥</param>
        /// <param name="hashBase64">Base64格式的MD5哈希值</param>
        /// <returns>Base64签名</returns>
        public static string SignatureFormatter(string privateKey, string hashBase64)
        {
            using (var rsa = new RSACryptoServiceProvider())
            {
                // FromXmlString throws on malformed XML, and nothing here catches it; a
                // public-only key also fails once signing starts.
                rsa.FromXmlString(privateKey);
                var formatter = new RSAPKCS1SignatureFormatter(rsa);
                // The verifier must also be set to MD5, because the algorithm named here is
                // embedded in the signed PKCS#1 DigestInfo.
                formatter.SetHashAlgorithm("MD5");
                return Convert.ToBase64String(formatter.CreateSignature(Convert.FromBase64String(hashBase64)));
            }
        }

        /// <summary>
        /// 验证签名
        /// </summary>
        /// <param name="publicKey">XML公钥</param>
        /// <param name="signatureBase64">Base64签名</param>
        /// <param name="hashBase64">Base64格式的MD5哈希值</param>
        /// <returns>验证通过返回true, 否则(含无效输入)返回false</returns>
        public static bool SignatureDeformatter(string publicKey, string signatureBase64, string hashBase64)
        {
            try
            {
                using (var rsa = new RSACryptoServiceProvider())
                {
                    rsa.FromXmlString(publicKey);
                    var deformatter = new RSAPKCS1SignatureDeformatter(rsa);
                    deformatter.SetHashAlgorithm("MD5");
                    return deformatter.VerifySignature(Convert.FromBase64String(hashBase64), Convert.FromBase64String(signatureBase64));
                }
            }
            catch
            {
                // Bad Base64, malformed key XML and a wrong signature all end as false, so callers
                // cannot tell invalid input from a failed check.
                return false;
            }
        }
    }
}
