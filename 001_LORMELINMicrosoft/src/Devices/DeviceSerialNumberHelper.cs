using LORMELIN.Helper;
using LORMELIN.LitJson;

namespace LORMELIN.Microsoft.Devices
{
    /// <summary>
    /// 设备序列号帮助类
    /// </summary>
    public class DeviceSerialNumberHelper
    {
        /// <summary>
        /// 尝试创建设备序列号
        /// </summary>
        /// <param name="key">密钥</param>
        /// <param name="deviceSerialNumber">设备序列号</param>
        /// <returns>返回是否创建成功</returns>
        public static bool TryCreateDeviceSerialNumber(string key, out DeviceSerialNumber deviceSerialNumber)
        {
            // A null or empty key gives no serial number, so every overload below, including both
            // checks, yields false or null for it.
            if (string.IsNullOrEmpty(key))
            {
                deviceSerialNumber = null;
                return false;
            }

            // The key is assigned in the initializer, so it is already set when Init runs.
            deviceSerialNumber = new DeviceSerialNumber { key = key };
            deviceSerialNumber.Init();
            return true;
        }

        /// <summary>
        /// 尝试创建设备序列号(字符创)
        /// </summary>
        /// <param name="key">密钥</param>
        /// <param name="deviceSerialNumberString">设备序列号</param>
        /// <returns>返回是否创建成功</returns>
        public static bool TryCreateDeviceSerialNumber(string key, out string deviceSerialNumberString)
        {
            if (TryCreateDeviceSerialNumber(key, out DeviceSerialNumber deviceSerialNumber))
            {
                // Only the 40 form is produced here; CheckDeviceSerialNumber compares against this
                // same form, so both must stay in step.
                deviceSerialNumberString = deviceSerialNumber.ToSerialNumberString40();
                return true;
            }
            deviceSerialNumberString = null;
            return false;
        }

        /// <summary>
        /// 创建设备序列号(字符创)
        /// </summary>
        /// <param name="key">密钥</param>
        /// <returns>返回设备序列号,创建失败时返回null</returns>
        public static string CreateDeviceSerialNumber(string key)
        {
            // The bool result is dropped; on failure the out value was set to null, which is what
            // gets returned.
            TryCreateDeviceSerialNumber(key, out string deviceSerialNumberString);
            return deviceSerialNumberString;
        }

        /// <summary>
        /// 检查设备序列号
        /// </summary>
        /// <param name="key">密钥</param>
        /// <param name="deviceSerialNumber">实体设备序列号</param>
        /// <returns>返回是否验证通过</returns>
        public static bool CheckDeviceSerialNumber(string key, DeviceSerialNumber deviceSerialNumber) => deviceSerialNumber != null && CheckDeviceSerialNumber(key, deviceSerialNumber.ToSerialNumberString40());

        /// <summary>
        /// 检查设备序列号
        /// </summary>
        /// <param name="key">密钥</param>
        /// <param name="deviceSerialNumberString">文本式设备序列号</param>
        /// <returns>返回是否验证通过</returns>
        public static bool CheckDeviceSerialNumber(string key, string deviceSerialNumberString) => TryCreateDeviceSerialNumber(key, out string csn) && csn == deviceSerialNumberString;
    }
}
