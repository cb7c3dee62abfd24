using System;

using LORMELIN.Helper;
using LORMELIN.LitJson;
using LORMELIN.Safety;

namespace LORMELIN.Microsoft.Devices
{   
    /// <summary>
    /// DeviceSerialNumberSeparator and DeviceSerialNumberSeparatorChar must stay the same
    /// character, because deviceSerialNumbers joins with the string and splits with the char.
    /// </summary>
    public static class DeviceActivateCodeHelper
    {
        #region DeviceSerialNumberSeparator

        /// <summary>
        /// 序列号分隔符
        /// </summary>
        public const string DeviceSerialNumberSeparator = ",";

        /// <summary>
        /// 序列号分隔符字符
        /// </summary>
        public const char DeviceSerialNumberSeparatorChar = ',';

        /// <summary>
        /// 设备序列号分隔符字符数组
        /// </summary>
        public static readonly char[] DeviceSerialNumberSeparatorCharArray = new char[] { ',', ' ', '\n' };

        #endregion

        /// <summary>
        /// 检查时间
        /// </summary>
        /// <param name="deviceActivateCode">激活码</param>
        /// <returns>是否有效</returns>
        public static bool CheckTime(this IDeviceActivateCode deviceActivateCode) => deviceActivateCode.CheckTime(DateTime.Now);

        /// <summary>
        /// 检查时间
        /// </summary>
        /// <param name="deviceActivateCode">激活码</param>
        /// <param name="dateTime">时间</param>
        /// <returns>是否有效</returns>
        public static bool CheckTime(this IDeviceActivateCode deviceActivateCode, DateTime dateTime)
        {
            if (deviceActivateCode == null) { return false; }
            // Both bounds are exclusive. A dateTime exactly equal to startTime or to
            // expirationTime is rejected.
            if (dateTime <= deviceActivateCode.startTime || dateTime >= deviceActivateCode.expirationTime) { return false; }
            return true;
        }

        /// <summary>
        /// 尝试使用设备序列号和设备激活码获取激活码结构
        /// </summary>
        /// <typeparam name="T">激活码类型</typeparam>
        /// <param name="deviceSerialNumberKey">设备序列号密钥</param>
        /// <param name="deviceSerialNumberString">设备序列号字符串</param>
        /// <param name="deviceActivateCodeString">设备激活码字符串</param>
        /// <param name="deviceActivateCode">激活码</param>
        /// <returns>返回是否成功</returns>
        public static bool TryGetDeviceActivateCode<T>(string deviceSerialNumberKey, ref string deviceSerialNumberString, string deviceActivateCodeString, out T deviceActivateCode) where T : class, IDeviceActivateCode, new()
        {
            deviceActivateCode = null;
            // An empty or failing serial is replaced through the ref parameter with a newly
            // created one so the caller can keep it. The method still returns false.
            if (string.IsNullOrEmpty(deviceSerialNumberString) || !DeviceSerialNumberHelper.CheckDeviceSerialNumber(deviceSerialNumberKey, deviceSerialNumberString))
            {
                deviceSerialNumberString = DeviceSerialNumberHelper.CreateDeviceSerialNumber(deviceSerialNumberKey);
                Log.ErrorFormat("设备序列号无效！重新生成设备序列号！");
                return false;
            }

            if (string.IsNullOrEmpty(deviceActivateCodeString))
            {
                Log.ErrorFormat("设备激活码无效！");
                return false;
            }

            // The first attempt uses the device's own serial as the key, which fits a code made
            // for one device. A null result means the text did not decode into T with that key.
            deviceActivateCode = deviceActivateCodeString.Decrypt(deviceSerialNumberString).ToJsonTypeObject<T>();
            if (deviceActivateCode == null)
            {
                // The fallback key is derived from deviceSerialNumberKey. It must match the key
                // GetKey returns for codes that list several serials.
                var batchKey = GetBatchModeKey(deviceSerialNumberKey);
                deviceActivateCode = deviceActivateCodeString.Decrypt(batchKey).ToJsonTypeObject<T>();
                if (deviceActivateCode == null)
                {
                    Log.ErrorFormat("设备序列号与设备激活码匹配失败！");
                    return false;
                }
            }
            // Decoding alone is not enough: the code must also contain this serial. Otherwise the
            // out value is reset to null so the caller never gets a rejected code.
            if (!deviceActivateCode.CheckDeviceSerialNumber(deviceSerialNumberString))
            {
                deviceActivateCode = null;
                Log.ErrorFormat("设备序列号与设备激活码数据匹配失败！");
                return false;
            }
            // The time window is only logged here, not checked. .Days counts whole days, so 364.9
            // days logs as 364.
            Log.DebugFormat("设备激活码有效时间段:[{0} --> {1}], 共计: {2}天.", deviceActivateCode.startTime.ToDefaultFormat(), deviceActivateCode.expirationTime.ToDefaultFormat(), (deviceActivateCode.expirationTime - deviceActivateCode.startTime).Days);
            return true;
        }

        /// <summary>
        /// GetKey and the batch fallback in TryGetDeviceActivateCode both depend on this one
        /// derivation.
        /// </summary>
        internal static string GetBatchModeKey(string deviceSerialNumberKey) => deviceSerialNumberKey.Get32();
    }
}
