// 替身: 非Windows系统上代替 WMI 的数据来源, 查询时从本机 /proc 与 /sys 读取, 不含固定值。
// 环境变量 STUB_SYS_BLOCK 可把块设备目录 /sys/block 指向别的目录。
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace System.Management
{
    /// <summary>
    /// 本机的WMI类: Win32_Processor, Win32_BIOS, Win32_DiskDrive, Win32_PhysicalMedia, Win32_NetworkAdapter
    /// </summary>
    internal static class LocalMachine
    {
        /// <summary>
        /// 标识处理器型号的 /proc/cpuinfo 行 (Arm 与 x86)
        /// </summary>
        private static readonly string[] processorKeys = { "CPU implementer", "CPU variant", "CPU part", "CPU revision", "vendor_id", "cpu family", "model", "stepping" };

        [DllImport("libc")]
        private static extern int readlink(string path, byte[] buffer, int size);

        /// <summary>
        /// 获取WMI类的全部对象
        /// </summary>
        /// <param name="className">类名(不区分大小写)</param>
        /// <returns>管理对象列表; 未知类名时抛出异常</returns>
        public static IEnumerable<ManagementObject> Get(string className)
        {
            switch (className.ToLowerInvariant())
            {
                case "win32_processor": return Processors();
                case "win32_bios": return new[] { new ManagementObject(("SerialNumber", BIOSSerialNumber())) };
                case "win32_diskdrive": return Disks().Select((disk, index) => new ManagementObject(("Index", (uint)index), ("SerialNumber", disk.serialNumber), ("MediaType", disk.mediaType)));
                case "win32_physicalmedia": return Disks().Select((disk, index) => new ManagementObject(("Tag", @"\\.\PHYSICALDRIVE" + index), ("SerialNumber", disk.serialNumber)));
                case "win32_networkadapter": return NetworkAdapters();
                default: throw new ManagementException("Invalid class: " + className);
            }
        }

        private static IEnumerable<ManagementObject> Processors()
        {
            var packages = Directory.GetDirectories("/sys/devices/system/cpu", "cpu*")
                .Select(dir => Path.Combine(dir, "topology", "physical_package_id"))
                .Where(File.Exists)
                .Select(file => File.ReadAllText(file).Trim())
                .Distinct()
                .OrderBy(id => id, StringComparer.Ordinal)
                .DefaultIfEmpty("0")
                .ToList();
            var blocks = File.ReadAllText("/proc/cpuinfo").Split(new[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries)
                .Select(block => block.Split('\n').Select(line => line.Split(new[] { ':' }, 2)).Where(pair => pair.Length == 2).Select(pair => (key: pair[0].Trim(), value: pair[1].Trim())).ToList())
                .ToList();
            return packages.Select((package, index) =>
            {
                var block = blocks.FirstOrDefault(b => b.Any(line => line.key == "physical id" && line.value == package)) ?? blocks.First();
                var identity = string.Join("\n", block.Where(line => processorKeys.Contains(line.key)).Select(line => line.key + ":" + line.value));
                using (var sha256 = SHA256.Create())
                {
                    // ProcessorId here is the first 8 bytes of a SHA-256 over the model lines of
                    // /proc/cpuinfo, as 16 hex digits, unlike Windows, which reads it from the
                    // processor.
                    var processorId = BitConverter.ToString(sha256.ComputeHash(Encoding.UTF8.GetBytes(identity)), 0, 8).Replace("-", "");
                    return new ManagementObject(("DeviceID", "CPU" + index), ("ProcessorId", processorId));
                }
            }).ToList();
        }

        private static string BIOSSerialNumber()
        {
            foreach (var file in new[] { "/sys/class/dmi/id/product_serial", "/sys/firmware/devicetree/base/serial-number" })
            {
                try
                {
                    return File.ReadAllText(file).Trim('\0', ' ', '\n');
                }
                catch { }
            }
            return "";
        }

        private static List<(string serialNumber, string mediaType)> Disks()
        {
            return Directory.GetDirectories(Environment.GetEnvironmentVariable("STUB_SYS_BLOCK") ?? "/sys/block")
                .Where(dir => Directory.Exists(Path.Combine(dir, "device")))
                .OrderBy(dir => dir, StringComparer.Ordinal)
                .Select(dir =>
                {
                    var serialFile = new[] { "device/serial", "serial", "device/wwid" }.Select(name => Path.Combine(dir, name)).FirstOrDefault(File.Exists);
                    var serialNumber = serialFile == null ? null : File.ReadAllText(serialFile).Trim();
                    var removableFile = Path.Combine(dir, "removable");
                    var mediaType = !File.Exists(removableFile) ? null : File.ReadAllText(removableFile).Trim() == "1" ? "Removable Media"
                        : ReadLink(dir).Contains("/usb") ? "External hard disk media" : "Fixed hard disk media";
                    return (serialNumber, mediaType);
                }).ToList();
        }

        private static IEnumerable<ManagementObject> NetworkAdapters()
        {
            return Directory.GetDirectories("/sys/class/net").OrderBy(dir => dir, StringComparer.Ordinal).Select(dir =>
            {
                var addressFile = Path.Combine(dir, "address");
                var address = File.Exists(addressFile) ? File.ReadAllText(addressFile).Trim().ToUpperInvariant() : "";
                string mac = address.Trim('0', ':').Length == 0 ? null : address;
                // Manufacturer holds the driver name from the device/driver link, not a vendor
                // name as WMI gives.
                return new ManagementObject(("MACAddress", mac), ("Manufacturer", Path.GetFileName(ReadLink(Path.Combine(dir, "device", "driver")))));
            }).ToList();
        }

        /// <summary>
        /// 读取符号链接的目标; 不是链接时返回空字符串
        /// </summary>
        private static string ReadLink(string path)
        {
            var buffer = new byte[4096];
            var length = readlink(path, buffer, buffer.Length);
            return length > 0 ? Encoding.UTF8.GetString(buffer, 0, length) : "";
        }
    }
}
