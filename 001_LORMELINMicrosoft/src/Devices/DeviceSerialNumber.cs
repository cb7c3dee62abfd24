using System;
using System.Collections.Generic;
using System.ComponentModel;

using LORMELIN.Helper;
using LORMELIN.LitJson;
using LORMELIN.Microsoft.XSystem.Management;

namespace LORMELIN.Microsoft.Devices
{
    /// <summary>
    /// 设备序列号
    /// </summary>
    public class DeviceSerialNumber
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string name = "XDreamer";

        /// <summary>
        /// cpu0
        /// </summary>
        public string cpu0 = "";

        /// <summary>
        /// 密钥
        /// </summary>
        public string key = "";

        /// <summary>
        /// 初始化:读取cpu0序列号
        /// </summary>
        public void Init() => cpu0 = ManagementObjectSearcherHelper.GetCPUSerialNumber(0);

        /// <summary>
        /// 生成40位序列号字符串
        /// <para>前缀的4位是cpu0序列号Md5的前四位</para>
        /// <para>中间32位是本对象Json字符串的Md5</para>
        /// <para>后缀的4位是 cpu0序列号+密钥的Md5的后4位</para>
        /// </summary>
        /// <returns>40位序列号字符串</returns>
        public string ToSerialNumberString40()
        {
            // Init must run first, or cpu0 is still "". The prefix is the first 4 characters of
            // cpu0.Get32().
            var start = cpu0.Get32().Substring(0, 4);
            // The middle hashes the JSON of the whole object, including name, cpu0 and key.
            // Changing any field value, adding a public field or changing these JSON settings
            // changes every serial.
            var middle = LORMELIN.Helper.JsonHelper.ToJson(this, EToJsonSetting.自动类型识别 | EToJsonSetting.格式化 | EToJsonSetting.使用缩进).Get32();
            // The suffix takes everything from index 28 on. With a 32-character result that is the
            // last 4 characters.
            var end = (cpu0 + key).Get32().Substring(28);
            // 4 + 32 + 4 = 40 characters when Get32 returns 32 characters.
            return start + middle + end;
        }
    }

    /// <summary>
    /// 设备序列号字符类
    /// </summary>
    [Serializable]
    [LORMELIN.LitJson.Import(true)]
    public class DeviceSerialNumberString
    {
        /// <summary>
        /// 设备序列号
        /// </summary>
        [DisplayName("设备序列号")]
        [Category("信息")]
        [Description("")]
        public string deviceSerialNumber { get; set; } = "";

        /// <summary>
        /// 构造函数
        /// </summary>
        public DeviceSerialNumberString() { }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="deviceSerialNumber">设备序列号</param>
        public DeviceSerialNumberString(string deviceSerialNumber)
        {
            // No validation: null is stored as given, unlike the "" default of the parameterless
            // constructor.
            this.deviceSerialNumber = deviceSerialNumber;
        }

        /// <summary>
        /// ToString方法
        /// </summary>
        /// <returns>设备序列号</returns>
        public override string ToString() => deviceSerialNumber;

        /// <summary>
        /// 隐式转换
        /// </summary>
        /// <param name="deviceSerialNumber">设备序列号</param>
        public static implicit operator DeviceSerialNumberString(string deviceSerialNumber) => new DeviceSerialNumberString { deviceSerialNumber = deviceSerialNumber };
    }

    /// <summary>
    /// 设备序列号字符比较器
    /// </summary>
    public class DeviceSerialNumberComparer : IEqualityComparer<DeviceSerialNumberString>
    {
        /// <summary>
        /// 单例
        /// </summary>
        public static DeviceSerialNumberComparer Default { get; } = new DeviceSerialNumberComparer();

        /// <summary>
        /// 比较两个对象的序列号是否相等
        /// </summary>
        /// <param name="x">序列号对象1</param>
        /// <param name="y">序列号对象2</param>
        /// <returns>相等返回true,否则返回false</returns>
        public bool Equals(DeviceSerialNumberString x, DeviceSerialNumberString y) => x.deviceSerialNumber.Equals(y.deviceSerialNumber);

        /// <summary>
        /// 获取对象序列号的哈希值
        /// </summary>
        /// <param name="obj">序列号对象</param>
        /// <returns>哈希值</returns>
        public int GetHashCode(DeviceSerialNumberString obj) => obj.deviceSerialNumber.GetHashCode();
    }

}
