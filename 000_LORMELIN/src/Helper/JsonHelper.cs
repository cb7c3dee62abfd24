/*
 * Serializes and deserializes objects with Newtonsoft.Json through a contract resolver that drops
 * members marked [Json(false)] and can capitalize the first letter of written names. Two resolver
 * instances are built once and reused, so the contract cache each instance keeps lasts across
 * calls. ToJson picks formatting and resolver from setting flags. ToObject always reads with the
 * non-capitalizing resolver, and ToJsonTypeObject wraps it to turn empty text or any failure into
 * null.
 */
using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace LORMELIN.Helper
{
    /// <summary>
    /// Json帮助类
    /// </summary>
    public static class JsonHelper
    {
        #region 契约

        /// <summary>
        /// 成员契约: 公有字段与属性, 略过标记 [Json(false)] 的成员
        /// </summary>
        private class ContractResolver : DefaultContractResolver
        {
            private readonly bool upperFirstChar;

            public ContractResolver(bool upperFirstChar)
            {
                this.upperFirstChar = upperFirstChar;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                // A member with no JsonAttribute, with [Json], with [Json(true)] or with the
                // name-and-rule constructor keeps export true and is serialized; only
                // [Json(false)] hides it. Ignored applies to reading as well, so ToObject also
                // leaves such members unset.
                if (Attribute.GetCustomAttribute(member, typeof(LitJson.JsonAttribute), true) is LitJson.JsonAttribute json && !json.export)
                {
                    property.Ignored = true;
                }
                return property;
            }

            /// <summary>
            /// With upperFirstChar, "name" becomes "Name" and "" stays "", since the length check
            /// keeps an empty name from being indexed; otherwise names pass through unchanged.
            /// </summary>
            protected override string ResolvePropertyName(string propertyName) => upperFirstChar && propertyName.Length > 0 ? char.ToUpperInvariant(propertyName[0]) + propertyName.Substring(1) : propertyName;
        }

        private static readonly ContractResolver defaultResolver = new ContractResolver(false);

        private static readonly ContractResolver upperFirstCharResolver = new ContractResolver(true);

        #endregion

        #region 转换

        /// <summary>
        /// 对象转Json文本
        /// </summary>
        /// <param name="obj">对象</param>
        /// <param name="setting">转Json设置</param>
        /// <returns>Json文本</returns>
        public static string ToJson(object obj, EToJsonSetting setting)
        {
            // Either of the two flags is enough for indented output; they combine freely with
            // UpperFirstChar.
            var formatting = (setting & (EToJsonSetting.格式化 | EToJsonSetting.使用缩进)) != 0 ? Formatting.Indented : Formatting.None;
            var resolver = (setting & EToJsonSetting.UpperFirstChar) != 0 ? upperFirstCharResolver : defaultResolver;
            return JsonConvert.SerializeObject(obj, formatting, new JsonSerializerSettings { ContractResolver = resolver });
        }

        /// <summary>
        /// Json文本转对象: 名称不区分大小写
        /// </summary>
        /// <typeparam name="T">对象类型</typeparam>
        /// <param name="json">Json文本</param>
        /// <param name="defaultValue">文本为空时的返回值</param>
        /// <returns>对象; 文本不是该类型的Json时抛出异常</returns>
        public static T ToObject<T>(string json, T defaultValue)
        {
            // Only null and "" return defaultValue; any other text, including whitespace, goes to
            // Newtonsoft, and malformed text throws.
            if (string.IsNullOrEmpty(json)) { return defaultValue; }
            // Text written with UpperFirstChar still reads back, because Newtonsoft falls back to
            // a case-insensitive name match when no exact match exists.
            return JsonConvert.DeserializeObject<T>(json, new JsonSerializerSettings { ContractResolver = defaultResolver });
        }

        /// <summary>
        /// Json文本转Json类型对象
        /// </summary>
        /// <typeparam name="T">对象类型</typeparam>
        /// <param name="json">Json文本</param>
        /// <returns>对象; 文本为空或无法读取时返回null</returns>
        public static T ToJsonTypeObject<T>(this string json) where T : class, IJsonTypeObject, new()
        {
            try
            {
                // null serves as the default here, so empty text also ends as null.
                return ToObject<T>(json, null);
            }
            catch
            {
                // Every exception is swallowed, so malformed JSON and a type mismatch both end as
                // null, just as empty text does.
                return null;
            }
        }

        #endregion
    }
}
