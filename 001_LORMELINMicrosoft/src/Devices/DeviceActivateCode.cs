using System;
using System.Collections.Generic;
using System.Linq;

using LORMELIN.Collections;
using LORMELIN.Helper;
using LORMELIN.LitJson;

namespace LORMELIN.Microsoft.Devices
{
    /// <summary>
    /// 设备激活码
    /// </summary>
    [Import(true)]
    public abstract class DeviceActivateCode<T> : JsonCiphertext<T>, IDeviceActivateCode where T : DeviceActivateCode<T>, new()
    {
        #region 构造

        /// <summary>
        /// 构造函数
        /// </summary>
        protected DeviceActivateCode() { }

        #endregion

        #region IDeviceActivateCode

        /// <summary>
        /// 设备序列号密钥
        /// </summary>
        [Json(false)]
        public abstract string deviceSerialNumberKey { get; }

        /// <summary>
        /// 设备序列号
        /// </summary>
        public string deviceSerialNumber { get; set; } = "";

        /// <summary>
        /// 设备序列号批量模式
        /// </summary>
        [Json(false)]
        public bool deviceSerialNumberBatchMode => deviceSerialNumber.IndexOf(DeviceActivateCodeHelper.DeviceSerialNumberSeparatorChar) > 0;

        /// <summary>
        /// 设备序列号列表
        /// </summary>
        [Json(false)]
        public List<string> deviceSerialNumbers
        {
            // Splits on the single ',' character only, and entries are not trimmed. "A,B" gives
            // ["A","B"] and "A, B" gives ["A"," B"]. An empty deviceSerialNumber gives a one-item
            // list holding "", not an empty list.
            get => deviceSerialNumber.Split(DeviceActivateCodeHelper.DeviceSerialNumberSeparatorChar).ToList();
            // Writes the list back with the same "," separator, so a round trip keeps the entries
            // as long as none of them contains a comma. Assigning null stores "", which also turns
            // batch mode off.
            set => deviceSerialNumber = value?.ToStringDirect(DeviceActivateCodeHelper.DeviceSerialNumberSeparator) ?? "";
        }

        /// <summary>
        /// 激活起始时间
        /// </summary>
        [Json(exportString = true)]
        public DateTime startTime { get; set; } = DateTime.Now;

        /// <summary>
        /// 激活过期时间
        /// </summary>
        [Json(exportString = true)]
        public DateTime expirationTime { get; set; } = DateTime.Now + TimeSpan.FromDays(365);

        /// <summary>
        /// 检查设备序列号
        /// </summary>
        /// <param name="deviceSerialNumber">设备序列号</param>
        /// <returns>设备激活码中有该序列号返回true,否则返回false</returns>
        public bool CheckDeviceSerialNumber(string deviceSerialNumber) => !string.IsNullOrEmpty(deviceSerialNumber) && this.deviceSerialNumber.IndexOf(deviceSerialNumber) >= 0;

        /// <summary>
        /// 获取激活码密钥
        /// </summary>
        /// <returns>激活码密钥</returns>
        public string GetKey() => deviceSerialNumberBatchMode ? DeviceActivateCodeHelper.GetBatchModeKey(deviceSerialNumberKey) : deviceSerialNumber;

        #endregion
    }

    /// <summary>
    /// 设备激活码(带用户访问)
    /// </summary>
    public abstract class DeviceActivateCodeWithUserAccess<T, TExtensionAccessData> : DeviceActivateCode<T>, IDeviceActivateCodeWithUserAccess<TExtensionAccessData> where T : DeviceActivateCodeWithUserAccess<T, TExtensionAccessData>, new() where TExtensionAccessData : class, new()
    {
        /// <summary>
        /// 用户标识
        /// </summary>
        public string userGuid { get; set; } = "";

        /// <summary>
        /// 扩展访问数据
        /// </summary>
        public TExtensionAccessData extensionAccessData { get; set; } = new TExtensionAccessData();
    }
}
