using System;
using System.IO;
using System.Linq;

using LORMELIN.Microsoft.XSystem.Management;
using Xunit;

namespace LORMELIN.Tests
{
    public class ManagementTests
    {
        [Fact]
        public void HardwareIdentifiersComeFromThisMachine()
        {
            var cpu = ManagementObjectSearcherHelper.GetCPUSerialNumber(0);
            Assert.NotEmpty(cpu);
            // The serial of CPU 0 is the ProcessorId of the first Win32_Processor.
            Assert.Equal(ManagementObjectSearcherHelper.GetManagementObjects(EManagementObject.Win32_Processor)[0]["ProcessorId"].ToString(), cpu);

            var all = ManagementObjectSearcherHelper.GetDiskDriveSerialNumbers();
            var sorted = ManagementObjectSearcherHelper.GetDiskDriveSerialNumbersWithSort(EMediaType.All);
            Assert.Equal(all.Count, sorted.Count);
            // The sorted list has the same serials, ordered by current culture.
            Assert.Equal(all.OrderBy(s => s, StringComparer.CurrentCulture), sorted);
            Assert.Equal(ManagementObjectSearcherHelper.GetDiskDriveSerialNumber(0), ManagementObjectSearcherHelper.GetPhysicalMediaSerialNumber(0));

            // The MAC is either empty or six upper-case hex pairs joined by colons.
            Assert.Matches("^$|^([0-9A-F]{2}:){5}[0-9A-F]{2}$", ManagementObjectSearcherHelper.GetNetCardMACAddress());
        }

        [Fact]
        public void MediaTypeFiltersSplitTheDisks()
        {
            var all = ManagementObjectSearcherHelper.GetDiskDriveSerialNumbersWithIndexSort(EMediaType.All);
            var split = new[] { EMediaType.FixedHardDiskMedia, EMediaType.ExternalHardDiskMedia, EMediaType.RemovableMedia }
                .SelectMany(mediaType => ManagementObjectSearcherHelper.GetDiskDriveSerialNumbersWithIndexSort(mediaType));
            // The three media filters together cover every disk, and Unknow matches none.
            Assert.Equal(all.OrderBy(s => s), split.OrderBy(s => s));
            Assert.Empty(ManagementObjectSearcherHelper.GetDiskDriveSerialNumbers(EMediaType.Unknow));
        }

        [Fact]
        public void DisksWithoutSerialNumberOrMediaTypeAreListed()
        {
            var root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // sda has no serial and no removable file; sdb is a fixed disk with serial S2.
            foreach (var (name, serialNumber, removable) in new[] { ("sda", (string)null, (string)null), ("sdb", "S2", "0") })
            {
                Directory.CreateDirectory(Path.Combine(root, name, "device"));
                if (serialNumber != null) { File.WriteAllText(Path.Combine(root, name, "device", "serial"), serialNumber); }
                if (removable != null) { File.WriteAllText(Path.Combine(root, name, "removable"), removable); }
            }
            // Points the stub at the temporary tree; it is reset in finally so other tests read
            // /sys/block again.
            Environment.SetEnvironmentVariable("STUB_SYS_BLOCK", root);
            try
            {
                // A disk without a serial is listed as an empty string.
                Assert.Equal(new[] { "", "S2" }, ManagementObjectSearcherHelper.GetDiskDriveSerialNumbers());
                // A disk with no media type is left out of the fixed filter.
                Assert.Equal(new[] { "S2" }, ManagementObjectSearcherHelper.GetDiskDriveSerialNumbers(EMediaType.FixedHardDiskMedia));
                Assert.Equal("S2", ManagementObjectSearcherHelper.GetDiskDriveSerialNumber(1));
            }
            finally
            {
                Environment.SetEnvironmentVariable("STUB_SYS_BLOCK", null);
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void WriteLinePrintsEveryProperty()
        {
            var output = new StringWriter();
            var console = Console.Out;
            // Console output is captured and restored in finally, so later tests still write to
            // the console.
            Console.SetOut(output);
            try
            {
                ManagementObjectSearcherHelper.WriteLine(EManagementObject.Win32_Processor);
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("==================>>Win32_Processor 1", output.ToString());
            Assert.Contains("ProcessorId:" + ManagementObjectSearcherHelper.GetCPUSerialNumber(0), output.ToString());
        }
    }
}
