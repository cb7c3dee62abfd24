/*
 * Carries the customer payload stored in the dongle's data file, together with two RSA keys and a
 * signature over all of them. ToCiphertext serializes the object to JSON and encrypts it through
 * SafetyData, and FromCiphertext reverses both steps. Signature and CheckSignature hash the same
 * concatenation of data, netRSAPrivateKey, dogRSAPublicKey and otherinfo, so changing any of the
 * four after signing makes the check fail. The otherinfo text and the nested OtherInfo object are
 * linked: setting the text parses it into the object, and reading the text while none is stored
 * serializes the object.
 */
using System;
using System.ComponentModel;
using LORMELIN.Algorithms;
using LORMELIN.Helper;
using LORMELIN.LitJson;
using LORMELIN.Safety;

namespace LORMELIN.PluginDog
{
    /// <summary>
    /// 加密狗数据
    /// </summary>
    public class DogData
    {
        #region 基础数据

        /// <summary>
        /// 客户数据
        /// </summary>
        public string data = "";

        /// <summary>
        /// 加密狗签名
        /// </summary>
        /// <remarks>
        /// 对加密狗{data+netRSAPrivateKey+dogRSAPublicKey+otherinfo}数据进行和md5同等效果的转换后进行签名
        /// </remarks>
        public string dogSignature = "";

        /// <summary>
        /// 启动XDreamer认证服务使用的RSA私钥
        /// </summary>
        [Category("安全")]
        [Description("启动XDreamer认证服务使用的RSA私钥")]
        public string netRSAPrivateKey { get; set; }

        /// <summary>
        /// 当前加密狗签名采用的非对称算法中的公钥
        /// </summary>
        [Category("安全")]
        [Description("当前加密狗内各项数据的签名认证时使用的RSA公钥")]
        public string dogRSAPublicKey { get; set; }

        /// <summary>
        /// 其他信息
        /// </summary>
        public string otherinfo
        {
            get
            {
                // The object is serialized only while no raw text is stored. Once the setter has
                // stored non-empty text, the getter returns that text even if otherInfo changes
                // later. Flag changes or UpdateRandomInfo then reach neither otherinfo nor the
                // signed text.
                if (string.IsNullOrEmpty(_otherinfo)) { return otherInfo.ToJson(); }
                return _otherinfo;
            }

            set
            {
                _otherinfo = value;

                try
                {
                    // If parsing fails, otherInfo becomes a fresh default instance. The raw text
                    // stays in _otherinfo, so the getter still returns it.
                    otherInfo = JsonHelper.ToObject<OtherInfo>(_otherinfo, null);
                }
                catch
                {
                    otherInfo = new OtherInfo();
                }
            }
        }

        private string _otherinfo = "";

        /// <summary>
        /// 当前连接系统在线
        /// </summary>
        [Json(false)]
        public bool userSystemOnLine
        {
            get
            {
                // These flags are held only in otherInfo and are excluded from direct JSON, so
                // they are persisted only through the otherinfo text.
                return otherInfo.userSystemOnLine;
            }
            set
            {
                otherInfo.userSystemOnLine = value;
            }
        }

        /// <summary>
        /// 是否有水印
        /// </summary>
        [Json(false)]
        public bool hasWatermark
        {
            get
            {
                return otherInfo.hasWatermark;
            }
            set
            {
                otherInfo.hasWatermark = value;
            }
        }

        /// <summary>
        /// 加密狗内附加的其他数据
        /// </summary>
        protected OtherInfo otherInfo = new OtherInfo();

        /// <summary>
        /// 加密狗内附加的其他数据
        /// 时间+随机字符串
        /// </summary>
        [Import(true)]
        public class OtherInfo
        {
            [Json("DateTime.Now", ERule.Reference, exportString = true)]
            public DateTime createTime = DateTime.Now;

            [Json("RandomInfo", ERule.Reference)]
            public string randomString = "";

            public bool userSystemOnLine;

            public bool hasWatermark;

            public string ToJson()
            {
                // Uses the same JSON settings as ToCiphertext, so the nested text matches the
                // naming style of the outer document.
                return JsonHelper.ToJson(this, EToJsonSetting.UpperFirstChar | EToJsonSetting.UpperLowerChange | EToJsonSetting.CreateLitJsonData);
            }
        }

        /// <summary>
        /// 更新时间和随机字符串
        /// </summary>
        public void UpdateRandomInfo()
        {
            // The new time and random text show up in otherinfo, and so in the next Signature,
            // only while _otherinfo is empty.
            otherInfo.createTime = DateTime.Now;
            otherInfo.randomString = StringHelper.RandomString();
        }
        #endregion

        #region 操作
        /// <summary>
        /// 签名
        /// </summary>
        /// <param name="dogRSAPrivateKey"></param>
        public void Signature(string dogRSAPrivateKey)
        {
            // The concatenation order must match CheckSignature exactly. The MD5-based Base64
            // digest of the text, not the text itself, is signed with the given private key.
            var text = data + netRSAPrivateKey + dogRSAPublicKey + otherinfo;
            dogSignature = RSAHelper.SignatureFormatter(dogRSAPrivateKey, MD5Helper.GetBase64(text));
        }

        /// <summary>
        /// 检查签名
        /// </summary>
        /// <returns></returns>
        public bool CheckSignature()
        {
            var text = data + netRSAPrivateKey + dogRSAPublicKey + otherinfo;
            // Verification uses the public key carried inside this same object, over the same
            // four-part concatenation as Signature.
            return RSAHelper.SignatureDeformatter(dogRSAPublicKey, dogSignature, MD5Helper.GetBase64(text));
        }

        /// <summary>
        /// 从加密文本获取狗数据
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static DogData FromCiphertext(string text)
        {
            // Decryption comes first and JSON parsing second. Exceptions from either step
            // propagate to the caller; DogReader.Read catches them.
            return JsonHelper.ToObject<DogData>(SafetyData.Decrypt(text), null);
        }

        /// <summary>
        /// 转换为加密文本数据
        /// </summary>
        /// <returns></returns>
        public string ToCiphertext()
        {
            // The JSON settings match OtherInfo.ToJson, and the resulting JSON text is encrypted
            // as a whole.
            return SafetyData.Encrypt(JsonHelper.ToJson(this, EToJsonSetting.UpperFirstChar | EToJsonSetting.UpperLowerChange | EToJsonSetting.CreateLitJsonData));
        }
        #endregion
    }
}
