using System;
using System.Collections.Generic;

using LORMELIN.Helper;
using LORMELIN.Microsoft.Devices;
using Xunit;

namespace LORMELIN.Tests
{
    public class DeviceTests
    {
        /// <summary>
        /// 调用方提供的激活码类
        /// </summary>
        public class ActivateCode : DeviceActivateCode<ActivateCode>
        {
            /// <summary>
            /// Returns the key that the key tests below expect back from GetKey in batch mode.
            /// </summary>
            public override string deviceSerialNumberKey => "key";
        }

        [Fact]
        public void DeviceSerialNumberIsCheckedAgainstItsKey()
        {
            var serial = DeviceSerialNumberHelper.CreateDeviceSerialNumber("key");
            // The serial made for a key is 40 characters long.
            Assert.Equal(40, serial.Length);
            Assert.True(DeviceSerialNumberHelper.CheckDeviceSerialNumber("key", serial));
            Assert.False(DeviceSerialNumberHelper.CheckDeviceSerialNumber("other", serial));
            // The serial holds its own check against the key, so changing one character makes it
            // fail.
            Assert.False(DeviceSerialNumberHelper.CheckDeviceSerialNumber("key", (serial[0] == 'a' ? "b" : "a") + serial.Substring(1)));
            Assert.True(DeviceSerialNumberComparer.Default.Equals(serial, new DeviceSerialNumberString(serial)));

            // An empty key gives no serial, and the out value stays null.
            Assert.False(DeviceSerialNumberHelper.TryCreateDeviceSerialNumber("", out string empty));
            Assert.Null(empty);
        }

        [Fact]
        public void ActivateCodeIsRefusedWithoutAMatchingCode()
        {
            var serial = "not a serial";
            Assert.False(DeviceActivateCodeHelper.TryGetDeviceActivateCode("key", ref serial, "code", out ActivateCode code));
            // A failed lookup still replaces the serial passed by ref with one that is valid for
            // the key.
            Assert.True(DeviceSerialNumberHelper.CheckDeviceSerialNumber("key", serial));

            Assert.False(DeviceActivateCodeHelper.TryGetDeviceActivateCode("key", ref serial, "", out code));
            Assert.Null(code);

            // Base64 that is well formed but is no code is refused as well.
            Assert.False(DeviceActivateCodeHelper.TryGetDeviceActivateCode("key", ref serial, Convert.ToBase64String(new byte[32]), out code));
            Assert.Null(code);
        }

        [Fact]
        public void CheckTimeHoldsOnlyBetweenStartAndExpiration()
        {
            var code = new ActivateCode { startTime = new DateTime(2026, 1, 1), expirationTime = new DateTime(2026, 12, 31) };
            // CheckTime is false before startTime and after expirationTime.
            Assert.False(code.CheckTime(new DateTime(2025, 12, 31)));
            Assert.True(code.CheckTime(new DateTime(2026, 6, 1)));
            Assert.False(code.CheckTime(new DateTime(2027, 1, 1)));
        }

        [Fact]
        public void SerialListSwitchesBatchModeAndKey()
        {
            var code = new ActivateCode { deviceSerialNumbers = new List<string> { "a", "b" } };
            Assert.Equal("a,b", code.deviceSerialNumber);
            // Setting a list joins it with commas and turns batch mode on; the key then comes from
            // deviceSerialNumberKey.
            Assert.True(code.deviceSerialNumberBatchMode);
            Assert.True(code.CheckDeviceSerialNumber("b"));
            Assert.Equal("key".Get32(), code.GetKey());

            // A single serial turns batch mode off, and the serial itself becomes the key.
            code.deviceSerialNumber = "a";
            Assert.Equal(new[] { "a" }, code.deviceSerialNumbers);
            Assert.False(code.deviceSerialNumberBatchMode);
            Assert.Equal("a", code.GetKey());
        }
    }
}
