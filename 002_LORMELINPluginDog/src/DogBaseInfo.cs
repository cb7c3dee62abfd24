/*
 * Holds descriptive, read-only facts about one dongle, filled through internal setters elsewhere
 * in the assembly and labelled with ComponentModel Category, DisplayName and Description
 * attributes that a property grid reads. Several properties are computed on each read from raw
 * fields: the packed firmware number becomes a dotted version string, the manufacture-date struct
 * and the tm-style clock struct become DateTime values, and used space is total minus free space.
 * Reading the date or clock properties depends on those raw structs holding valid calendar values.
 */
using System;
using System.ComponentModel;

namespace LORMELIN.PluginDog
{
    /// <summary>
    /// 加密狗基础信息
    /// </summary>
    public class DogBaseInfo
    {
        /// <summary>
        /// 加密狗类型 (SentinelKeys.H)
        /// </summary>
        [Category("信息")]
        [DisplayName("加密狗类型")]
        [Description("此值为加密狗硬件商的基础定义；0 - local device; 128 - net master device; 192 - net slave device;")]
        public uint type { get; internal set; }

        /// <summary>
        /// 固件版本
        /// </summary>
        public uint version;

        /// <summary>
        /// 硬件版本
        /// </summary>
        [Category("信息")]
        [DisplayName("加密狗硬件版本")]
        [Description("加密狗硬件版本;")]
        public string dogVersion
        {
            get
            {
                // The packed version keeps major in bits 16–23, minor in bits 8–15 and subminor in
                // bits 0–7, and ignores bits 24–31. For example, 0x00020A03 gives "2.10.3".
                uint major = (version >> 16) & 0xFF;
                uint minor = (version >> 8) & 0xFF;
                uint subminor = version & 0xFF;
                return string.Format("{0}.{1}.{2}", major, minor, subminor);
            }
        }

        /// <summary>
        /// 16进制 序列号
        /// </summary>
        [Category("信息")]
        [DisplayName("设备序列号")]
        [Description("16进制 设备序列号, 本序列号全球唯一")]
        public string serialNumberHexString { get; internal set; }

        /// <summary>
        /// 10进制 序列号
        /// </summary>
        [Category("信息")]
        [DisplayName("设备序列号")]
        [Description("10进制 设备序列号, 本序列号全球唯一")]
        public ulong serialNumber { get; internal set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        internal S4_MANUFACTURE_DATE date;

        /// <summary>
        /// 生产日期
        /// </summary>
        [Category("时间")]
        [DisplayName("生产日期")]
        [Description("生产日期")]
        public DateTime productionDate
        {
            get
            {
                // A zero or out-of-range month or day in date makes the DateTime constructor
                // throw, so this getter can throw when date was never filled in.
                return new DateTime(date.wYear, date.byMonth, date.byDay);
            }
        }

        /// <summary>
        /// 加密狗时间
        /// </summary>
        internal tm time;

        /// <summary>
        /// 加密狗时间
        /// </summary>
        [Category("时间")]
        [DisplayName("狗时间")]
        [Description("时钟狗内部时间")]
        public DateTime dogTime
        {
            get
            {
                DateTime d;
                // The bool result is dropped. When the clock struct cannot be converted, this
                // returns the local current time, which looks like a valid reading; call
                // GetDogTime to tell the two cases apart.
                GetDogTime(out d);
                return d;
            }
        }

        /// <summary>
        /// 获取加密狗时间
        /// </summary>
        /// <param name="dogCurrentTime"></param>
        /// <returns>是否可用，true：加密狗支持读时钟，读取有效。false：加密狗不支持读时钟或者读取失败</returns>
        public virtual bool GetDogTime(out DateTime dogCurrentTime)
        {
            try
            {
                // The fields follow the C struct tm convention: the year counts from 1900 and the
                // month is zero-based, so 1900 and 1 are added. For example, tm_mon 11 becomes
                // month 12.
                dogCurrentTime = new DateTime(time.tm_year + 1900, time.tm_mon + 1, time.tm_mday, time.tm_hour, time.tm_min, time.tm_sec);
                return true;
            }
            catch { }
            // This is reached only when the DateTime constructor threw on invalid fields, such as
            // a default struct whose day is 0. The out value then falls back to DateTime.Now and
            // the method reports false.
            dogCurrentTime = DateTime.Now;
            return false;
        }

        /// <summary>
        /// 总空间 (字节)
        /// </summary>
        [Category("容量")]
        [DisplayName("总空间")]
        [Description("总空间(字节)")]
        public uint usableSpace { get; internal set; }

        /// <summary>
        /// 剩余空间 (字节) (Days For Demo)
        /// </summary>
        [Category("容量")]
        [DisplayName("剩余可用空间")]
        [Description("剩余可用空间(字节)")]
        public uint dfAvailableSpace { get; internal set; }

        /// <summary>
        /// 已用空间
        /// </summary>
        [Category("容量")]
        [DisplayName("已用空间")]
        [Description("已用空间(字节)")]
        public uint usedSpace
        {
            // The subtraction is unsigned. For example, 1024 bytes in total with 1000 free gives
            // 24 used.
            get { return usableSpace - dfAvailableSpace; }
        }

        /// <summary>
        /// 客户名
        /// </summary>
        [Category("信息")]
        [DisplayName("客户名")]
        [Description("客户名")]
        public string customerName { get; internal set; }

        /// <summary>
        /// 设备枚举索引：Index used in SentinelInformationBlock to enumerate hardlocks
        /// 比如：0代表第一个加密狗， 1代表第二个加密狗
        /// </summary>
        [Category("动态信息")]
        [DisplayName("索引")]
        [Description("加密狗在当前机器被识别的索引编号,在发生加密狗插入或移除时本值可能会发生变更;")]
        public uint index { get; internal set; }

        /// <summary>
        /// 16进制 设备ID
        /// </summary>
        [Category("信息")]
        [DisplayName("设备ID")]
        [Description("16进制 设备ID, 由XCSJ定义")]
        public string deviceIDHexString { get; internal set; }

        /// <summary>
        /// 10进制 设备ID
        /// </summary>
        [Category("信息")]
        [DisplayName("设备ID")]
        [Description("10进制 设备ID, 由XCSJ定义")]
        public ulong deviceID { get; internal set; }
    }
}
