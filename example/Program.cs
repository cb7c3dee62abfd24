/*
 * Console demo that runs the library's features in order. It prints hardware identifiers, then
 * builds a device serial number from the KEY argument and checks the optional activation code
 * against it. Next it sends a shell notification that associations changed. Finally it lists
 * Sense4 dongles; if one exists it writes RSA-signed, encrypted data to the first, reads a
 * LORMELIN dongle back and checks the signature. ExampleActivateCode.key is set from the arguments
 * before anything else, because the activation code type reads its serial-number key from that
 * static.
 */
using System;
using System.Security.Cryptography;
using System.Text;

using LORMELIN.Microsoft.Devices;
using LORMELIN.Microsoft.WindowsAPI;
using LORMELIN.Microsoft.XSystem.Management;
using LORMELIN.PluginDog;

namespace LORMELIN.Example
{
    /// <summary>
    /// 示例的激活码类: 设备序列号密钥为命令行的 KEY
    /// </summary>
    public class ExampleActivateCode : DeviceActivateCode<ExampleActivateCode>
    {
        /// <summary>
        /// 命令行的 KEY
        /// </summary>
        public static string key = "";

        /// <summary>
        /// 设备序列号密钥
        /// </summary>
        public override string deviceSerialNumberKey => key;
    }

    /// <summary>
    /// 用法: dotnet run --project example -- KEY [ACTIVATION_CODE]
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Missing arguments become empty strings, so an empty KEY reaches the serial-number
            // step and takes the else branch.
            ExampleActivateCode.key = args.Length > 0 ? args[0] : "";
            var activateCodeString = args.Length > 1 ? args[1] : "";

            #region 1、硬件标识

            Console.WriteLine("CPU serial number: " + ManagementObjectSearcherHelper.GetCPUSerialNumber(0));
            Console.WriteLine("Net card MAC address: " + ManagementObjectSearcherHelper.GetNetCardMACAddress());

            #endregion

            #region 2、设备序列号与激活码

            if (DeviceSerialNumberHelper.TryCreateDeviceSerialNumber(ExampleActivateCode.key, out string deviceSerialNumber))
            {
                Console.WriteLine("Device serial number: " + deviceSerialNumber);
                // deviceSerialNumber goes by ref, so the helper may replace it. With no second
                // argument, an empty activation code is checked.
                var accepted = DeviceActivateCodeHelper.TryGetDeviceActivateCode(ExampleActivateCode.key, ref deviceSerialNumber, activateCodeString, out ExampleActivateCode activateCode);
                Console.WriteLine("Activation code accepted: " + accepted);
            }
            else
            {
                Console.WriteLine("Device serial number: refused by TryCreateDeviceSerialNumber (empty KEY)");
            }

            #endregion

            #region 3、通知外壳

            // For SHCNE_ASSOCCHANGED, Windows expects both item pointers to be null, so
            // IntPtr.Zero is passed for each.
            Shell32.SHChangeNotify(EHChangeNotifyEventID.SHCNE_ASSOCCHANGED, EHChangeNotifyFlags.SHCNF_IDLIST, IntPtr.Zero, IntPtr.Zero);

            #endregion

            #region 4、加密狗

            var dogs = Sense4Dog32.Dogs();
            foreach (var dog in dogs)
            {
                // GetDogBaseInfo may return null; the ?. then prints an empty serial number
                // instead of throwing.
                Console.WriteLine("Dog {0}: serial number {1}", dog.GetIndex(), dog.GetDogBaseInfo()?.serialNumberHexString);
            }
            // Writing needs at least one dongle, so the demo ends here when none is found.
            if (dogs.Length == 0) { return; }

            // A fresh 1024-bit key pair is made on each run. Its public XML is stored in the data
            // and its private XML signs it, so the later CheckSignature works against the key
            // carried in the data itself.
            using (var rsa = new RSACryptoServiceProvider(1024))
            {
                var dogData = new DogData { data = "LORMELIN example data", netRSAPrivateKey = "", dogRSAPublicKey = rsa.ToXmlString(false) };
                dogData.UpdateRandomInfo();
                dogData.Signature(rsa.ToXmlString(true));
                var exf = new byte[] { DogHandle.dogType, 0x01 };
                var config = Encoding.UTF8.GetBytes("{\"example\":true}");
                // error goes by ref and stays null unless Write sets a message, which is printed
                // only then.
                string error = null;
                var written = DogWriter.Write(dogs[0], true, exf, config, Encoding.UTF8.GetBytes(dogData.ToCiphertext()), ref error);
                Console.WriteLine("Dog provisioned: " + written + (error == null ? "" : " " + error));
            }

            // Reading searches again rather than using dogs[0]; if no LORMELIN dongle is found,
            // both printed values are empty.
            var read = DogReader.FirstOrDefaultLORMELINDog()?.Read();
            Console.WriteLine("Dog data: {0}, signature valid: {1}", read?.data, read?.CheckSignature());

            #endregion
        }
    }
}
