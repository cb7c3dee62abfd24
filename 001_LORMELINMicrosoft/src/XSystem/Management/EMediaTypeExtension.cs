using System;

namespace LORMELIN.Microsoft.XSystem.Management
{
    /// <summary>
    /// 媒体类型扩展类
    /// <para>EMediaType 扩展类</para>
    /// </summary>
    public static class EMediaTypeExtension
    {
        #region 属性

        /// <summary>
        /// 获取 媒体类型获取类
        /// </summary>
        /// <param name="mediaType">媒体类型</param>
        /// <returns>返回媒体类型选择器</returns>
        public static Func<System.Management.ManagementObject, bool> GetFunc(this EMediaType mediaType)
        {
            switch (mediaType)
            {
                case EMediaType.All: return (mo) => true;
                // Each filter is a case-insensitive substring test on the MediaType text. A
                // missing MediaType makes the lifted comparison null >= 0, which is false, so the
                // object is rejected.
                case EMediaType.Unknow: return (mo) => mo["MediaType"]?.ToString().IndexOf("Unknow", StringComparison.OrdinalIgnoreCase) >= 0;
                case EMediaType.FixedHardDiskMedia: return (mo) => mo["MediaType"]?.ToString().IndexOf("Fixed", StringComparison.OrdinalIgnoreCase) >= 0;
                case EMediaType.ExternalHardDiskMedia: return (mo) => mo["MediaType"]?.ToString().IndexOf("External", StringComparison.OrdinalIgnoreCase) >= 0;
                case EMediaType.RemovableMedia: return (mo) => mo["MediaType"]?.ToString().IndexOf("Removable", StringComparison.OrdinalIgnoreCase) >= 0;
                // Enum values not listed above select nothing.
                default: return (mo) => false;
            }
        }

        #endregion
    }
}
