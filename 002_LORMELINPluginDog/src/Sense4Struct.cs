using System.Runtime.InteropServices;

namespace LORMELIN.PluginDog
{
    /// <summary>
    /// 文件信息 (S4_EF_INFO)
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct EFInfo
    {
        /// <summary>
        /// 文件ID
        /// </summary>
        public ushort EfID;

        /// <summary>
        /// 文件大小
        /// </summary>
        public ushort EfSize;
    }

    /// <summary>
    /// 生产日期 (S4_GET_MANUFACTURE_DATE)
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct S4_MANUFACTURE_DATE
    {
        /// <summary>
        /// 年
        /// </summary>
        public ushort wYear;

        /// <summary>
        /// 月
        /// </summary>
        public byte byMonth;

        /// <summary>
        /// 日
        /// </summary>
        public byte byDay;
    }

    /// <summary>
    /// 时间 (S4_GET_CURRENT_TIME)
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct tm
    {
        /// <summary>
        /// 秒
        /// </summary>
        public int tm_sec;

        /// <summary>
        /// 分
        /// </summary>
        public int tm_min;

        /// <summary>
        /// 时
        /// </summary>
        public int tm_hour;

        /// <summary>
        /// 日
        /// </summary>
        public int tm_mday;

        /// <summary>
        /// 月 (0-11)
        /// </summary>
        public int tm_mon;

        /// <summary>
        /// 年 (自1900年起)
        /// </summary>
        public int tm_year;
    }
}
