using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Text.RegularExpressions;

using LORMELIN.Collections;

namespace LORMELIN.Microsoft.XSystem.Management
{
    /// <summary>
    /// 管理对象搜索帮助类
    /// <para>ManagementObjectSearcher 帮助类</para>
    /// </summary>
    public class ManagementObjectSearcherHelper
    {
        #region 获取管理对象搜索器

        /// <summary>
        /// 序列号
        /// </summary>
        public const string SerialNumber = "SerialNumber";

        /// <summary>
        /// 获取 ManagementObjectSearcher
        /// </summary>
        /// <param name="managementObject">EManagementObject</param>
        /// <returns>返回 ManagementObjectSearcher</returns>
        public static System.Management.ManagementObjectSearcher Get(EManagementObject managementObject) => new System.Management.ManagementObjectSearcher("select * from " + managementObject.ToString());

        #endregion

        #region 管理对象


        /// <summary>
        /// 获取管理对象列表
        /// </summary>
        /// <param name="managementObject">EManagementObject</param>
        /// <param name="func">选择器</param>
        /// <returns>返回符合选择器的管理对象列表</returns>
        public static List<System.Management.ManagementObject> GetManagementObjects(EManagementObject managementObject, Func<System.Management.ManagementObject, bool> func=null)
        {
            var list = new List<System.Management.ManagementObject>();
            try
            {
                // A null selector means every object is kept.
                if (func == null) { func = (mo) => true; }
                var ms = Get(managementObject);
                foreach (ManagementObject mo in ms.Get())
                {
                    if(func(mo)) { list.Add(mo); }
                }
            }
            catch { }
            // Any WMI error stops the scan silently. The objects gathered before the error are
            // returned, so the list may be partial or empty, and the method never throws.
            return list;
        }

        #endregion

        #region 物理磁盘序列号

        /// <summary>
        /// 获取物理磁盘序列号
        /// <para>根据给定的索引,返回指定索引的序列号</para>
        /// <para>如果不存在指定索引的序列号,默认返回第1个序列号</para>
        /// </summary>
        /// <param name="index">磁盘索引 0-n</param>
        /// <returns>指定索引序列号 或 默认索引序列号 或 无法获取序列号时返回 空字符串</returns>
        public static string GetPhysicalMediaSerialNumber(int index = 0)
        {
            try
            {
                var moSearcher = Get(EManagementObject.Win32_PhysicalMedia);
                string result = null;
                foreach (ManagementObject mObject in moSearcher.Get())
                {
                    // The Tag must end with "DRIVE" plus the index, so index 1 matches a Tag
                    // ending "DRIVE1" but not one ending "DRIVE11". The "result == null" branch
                    // takes the first object as a fallback. A later matching object overwrites it,
                    // so the last match wins.
                    if (Regex.Match(mObject["Tag"].ToString().Trim(), "DRIVE" + index.ToString() + "$").Success || result == null)
                    {
                        // A null serial becomes "". That still sets result, so the first-object
                        // fallback does not fire again.
                        result = mObject[SerialNumber]?.ToString().Trim() ?? "";
                    }
                }
                // With no objects enumerated at all, result stays null and null is returned rather
                // than "".
                return result;
            }
            catch
            {
                return "";
            }
        }

        #endregion

        #region DiskDrive-SerialNumber （不支持插入式媒介如U盘）

        /// <summary>
        /// 获取DiskDrive硬盘驱动器的序列号
        /// <para>根据给定的索引,返回指定索引的序列号</para>
        /// <para>如果不存在指定索引的序列号,默认返回第1个序列号</para>
        /// </summary>
        /// <param name="index">磁盘索引 0-n</param>
        /// <returns>指定索引序列号 或 默认索引序列号 或 无法获取序列号时返回 空字符串</returns>
        public static string GetDiskDriveSerialNumber(int index = 0)
        {
            try
            {
                var moSearcher = Get(EManagementObject.Win32_DiskDrive);
                string result = null;
                var indexStr = index.ToString();
                foreach (ManagementObject mObject in moSearcher.Get())
                {
                    // Index is compared as text against index.ToString(), and the same
                    // first-object fallback and last-match rule apply.
                    if (mObject["Index"].ToString().Trim() == indexStr || result == null)
                    {
                        result = mObject[SerialNumber]?.ToString().Trim() ?? "";
                    }
                }
                return result;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 获取硬盘驱动器指定索引升序排列的硬盘驱动器序列号
        /// </summary>
        /// <param name="mediaType">媒体类型</param>
        /// <returns>指定索引升序排列的硬盘驱动器序列号</returns>
        public static List<string> GetDiskDriveSerialNumbersWithIndexSort(EMediaType mediaType = EMediaType.All)
        {
            var moList = GetManagementObjects(EManagementObject.Win32_DiskDrive, mediaType.GetFunc());
            // Sorts numerically through UInt32, so Index 2 comes before 10, where a text sort
            // would put "10" first.
            moList.Sort(new Comparison<ManagementObject>((x, y) => Convert.ToUInt32(x["Index"]).CompareTo(Convert.ToUInt32(y["Index"]))));
            return moList.ToList((mo) => mo[SerialNumber]?.ToString().Trim() ?? "");
        }

        /// <summary>
        /// 获取硬盘驱动器的升序排列的硬盘驱动器序列号
        /// </summary>      
        /// <param name="mediaType">媒体类型</param>
        /// <returns>升序排列的硬盘驱动器序列号</returns>
        public static List<string> GetDiskDriveSerialNumbersWithSort(EMediaType mediaType = EMediaType.All)
        {
            var list = GetManagementObjects(EManagementObject.Win32_DiskDrive, mediaType.GetFunc()).ToList((mo) => mo[SerialNumber]?.ToString().Trim() ?? "");
            // Sorts by the serial text itself with the default string comparer, not by disk Index.
            list.Sort();
            return list;
        }

        /// <summary>
        /// 获取硬盘驱动器的序列号
        /// </summary>  
        /// <param name="mediaType">媒体类型</param>   
        /// <returns>硬盘驱动器的序列号</returns>
        public static List<string> GetDiskDriveSerialNumbers(EMediaType mediaType = EMediaType.All) => GetManagementObjects(EManagementObject.Win32_DiskDrive, mediaType.GetFunc()).ToList((mo) => mo[SerialNumber]?.ToString().Trim() ?? "");

        #endregion

        #region CPU序列号

        /// <summary>
        /// 获取CPU序列号
        /// <para>根据给定的索引,返回指定索引的CPU序列号</para>
        /// <para>如果不存在指定索引的序列号,默认返回第1个序列号</para>
        /// </summary>
        /// <param name="index">CPU索引 0-n</param>
        /// <returns>指定索引序列号 或 默认索引序列号 或 无法获取序列号时返回 空字符串</returns>
        public static string GetCPUSerialNumber(int index = 0)
        {
            try
            {
                var moSearcher = Get(EManagementObject.Win32_Processor);
                string result = null;
                // Processor DeviceID values take the form "CPU0", "CPU1", and so on.
                var deviceID = "CPU" + index.ToString();
                foreach (ManagementObject mObject in moSearcher.Get())
                {
                    if (mObject["DeviceID"].ToString().Trim() == deviceID || result == null)
                    {
                        // A null ProcessorId makes ToString throw, and the whole call then returns
                        // "".
                        result = mObject["ProcessorId"].ToString().Trim();
                    }
                }
                return result;
            }
            catch
            {
                return "";
            }
        }

        #endregion

        #region BIOS序列号

        /// <summary>
        /// 获取BIOS序列号
        /// <para>返回第1个BIOS的序列号</para>
        /// </summary>
        /// <returns>BIOS序列号 或 无法获取序列号时返回 空字符串</returns>
        public static string GetBIOSSerialNumber()
        {
            try
            {
                var moSearcher = Get(EManagementObject.Win32_BIOS);

                var result = "";
                foreach (ManagementObject mObject in moSearcher.Get())
                {
                    // Only the first BIOS object is read. A null SerialNumber throws and yields
                    // "".
                    result = mObject.GetPropertyValue(SerialNumber).ToString().Trim();
                    break;
                }
                return result;
            }
            catch
            {
                return "";
            }
        }

        #endregion


        #region NetCardMACAddress

        /// <summary>
        /// 获取网卡MAC地址
        /// </summary>
        /// <returns>第1个网卡的MAC地址 或 无法获取时返回 空字符串</returns>
        public static string GetNetCardMACAddress()
        {
            try
            {
                // Adapters with no MAC or with Manufacturer 'Microsoft' are excluded. The first
                // remaining adapter in WMI enumeration order is used, and that order is not
                // sorted.
                var moSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_NetworkAdapter WHERE ((MACAddress Is Not NULL) AND (Manufacturer <> 'Microsoft'))");
                var result = "";
                foreach (ManagementObject mObject in moSearcher.Get())
                {
                    result = mObject["MACAddress"].ToString().Trim();
                    break;
                }
                return result;
            }
            catch
            {
                return "";
            }
        }

        #endregion

        #region 信息输出

        /// <summary>
        /// 输出打印管理对象的所有信息
        /// </summary>
        /// <param name="managementObject">EManagementObject</param>
        public static void WriteLine(EManagementObject managementObject)
        {
            var moSearcher = Get(managementObject);
            // The counter starts at 1 and increments after the closing banner, so both banners for
            // one object show the same number.
            int r = 1;
            foreach (ManagementObject mObject in moSearcher.Get())
            {
                Console.WriteLine("==================>>{0} {1}", managementObject.ToString(), r);
                WriteLine(mObject);
                Console.WriteLine("<<=================={0} {1}", managementObject.ToString(), r++);
            }
        }

        /// <summary>
        /// 输出打印管理对象的所有信息
        /// </summary>
        /// <param name="managementObject">ManagementObject</param>
        public static void WriteLine(System.Management.ManagementObject managementObject)
        {
            foreach (var property in managementObject.Properties)
            {
                // A null property value prints as nothing after the colon.
                System.Console.WriteLine(property.Name + ":" + property.Value?.ToString());
            }
        }

        #endregion
    }
}
