using System;

using LORMELIN.Helper;

namespace LORMELIN.Microsoft.Devices
{
    /// <summary>
    /// 设备激活码
    /// </summary>
    public interface IDeviceActivateCode : IJsonTypeObject
    {
        /// <summary>
        /// 设备序列号密钥
        /// </summary>
        string deviceSerialNumberKey { get; }

        /// <summary>
        /// 设备序列号
        /// </summary>
        string deviceSerialNumber { get; set; }

        /// <summary>
        /// 激活起始时间
        /// </summary>
        DateTime startTime { get; set; }

        /// <summary>
        /// 激活过期时间
        /// </summary>
        DateTime expirationTime { get; set; }

        /// <summary>
        /// 检查设备序列号
        /// </summary>
        /// <param name="deviceSerialNumber">设备序列号</param>
        /// <returns>设备激活码中有该序列号返回true,否则返回false</returns>
        bool CheckDeviceSerialNumber(string deviceSerialNumber);
    }

    /// <summary>
    /// 设备激活码(带用户访问)
    /// </summary>
    public interface IDeviceActivateCodeWithUserAccess<TExtensionAccessData> : IDeviceActivateCode where TExtensionAccessData : class, new()
    {
        /// <summary>
        /// 用户标识
        /// </summary>
        string userGuid { get; set; }

        /// <summary>
        /// 扩展访问数据
        /// </summary>
        TExtensionAccessData extensionAccessData { get; set; }
    }
}
