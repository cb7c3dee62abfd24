/*
 * Provisions a dongle in a fixed order through the static Write. It opens the device, sets the run
 * mode, erases any existing root directory after a device-PIN login, then creates and enters a new
 * root. It stores a device ID derived from the serial number and swaps the default user PIN for
 * its derived 8-byte form. Finally it writes the executable, config and data files, each after a
 * fresh device-PIN login. The instance methods are thin wrappers over Sense4Dog, with BeingWrite
 * needed before them and EndWrite after. On failure, Write closes the device and runs Init to wipe
 * the root, then reports the messages. Helpers also derive a 24-byte device PIN from a serial
 * string.
 */
using System;
using LORMELIN.Helper;
using LORMELIN.Safety;

namespace LORMELIN.PluginDog
{
    /// <summary>
    /// 加密狗写入
    /// </summary>
    public class DogWriter
    {
        /// <summary>
        /// 默认的设备密钥
        /// </summary>
        public const string defaultDevPin = "123456781234567812345678";

        /// <summary>
        /// 配置文件ID
        /// </summary>
        public const string configFileID = "d000";
        /// <summary>
        /// 配置文件ID - 最小值
        /// </summary>
        public const string configFileIDMin = "d000";
        /// <summary>
        /// 配置文件ID - 最大值
        /// </summary>
        public const string configFileIDMax = "d0ff";

        /// <summary>
        /// 加密狗
        /// </summary>
        public Sense4Dog dog { get; private set; }

        /// <summary>
        /// 用加密狗初始化
        /// </summary>
        /// <param name="dog"></param>
        protected DogWriter(Sense4Dog dog)
        {
            // The static Write and Init check for null first and report through error, so this
            // throw is reached only by other callers.
            if (dog == null) { throw new ArgumentNullException("dog", "加密狗写对象传入的加密狗对象不可为null"); }
            this.dog = dog;
        }

        /// <summary>
        /// 开始写入
        /// </summary>
        /// <returns></returns>
        public bool BeingWrite()
        {
            Console.WriteLine("BeingWrite");
            // The open is exclusive and must succeed first. The && short-circuit means the LED
            // blinks only after a successful open.
            return (dog.OpenEx(false) == Sense4Dog.S4_SUCCESS) && dog.LedWink(4);
        }

        /// <summary>
        /// 结束写入
        /// </summary>
        /// <returns></returns>
        public bool EndWrite()
        {
            dog.LedOn();
            // Runs whether or not BeingWrite succeeded and always reports true.
            dog.ResetAndClose();
            Console.WriteLine("EndWrite");
            return true;
        }

        /// <summary>
        /// 设置加密狗运行模式
        /// </summary>
        /// <param name="isHIDRunMode"></param>
        /// <returns></returns>
        public bool SetRunMode(bool isHIDRunMode)
        {
            return dog.SetRunMode(isHIDRunMode);
        }

        /// <summary>
        /// 清理根目录
        /// </summary>
        /// <returns></returns>
        public bool EraseRootDir()
        {
            return dog.EraseRootDir();
        }

        /// <summary>
        /// 创建根目录
        /// </summary>
        /// <returns></returns>
        public bool CreateRootDir()
        {
            return dog.CreateRootDir();
        }

        /// <summary>
        /// 切换到根目录
        /// </summary>
        /// <returns></returns>
        public bool ChangeToRootDir()
        {
            return dog.ChangeToRootDir();
        }

        /// <summary>
        /// 修改用户密钥
        /// </summary>
        /// <returns></returns>
        public bool ChangeUserPIN()
        {
            // Replaces the PIN made from the bytes of defaultUserPin with the 8 bytes from
            // Create8BytesData(defaultUserPin). Both lengths are passed as 8. DogReader.Read logs
            // in with the new PIN.
            return dog.ChangePin(StringHelper.GetBytes(DogHandle.defaultUserPin, EStringType.Default), 8, DogHandle.Create8BytesData(DogHandle.defaultUserPin), 8, Sense4Dog.S4_USER_PIN) == Sense4Dog.S4_SUCCESS;
        }

        /// <summary>
        /// 写入加密狗
        /// </summary>
        /// <param name="fileID"></param>
        /// <param name="data"></param>
        /// <param name="fileType">加密狗-文件类型</param>
        /// <returns>S4_SUCCESS 表示成功; 其它值 表示不成功</returns>
        public uint Write(string fileID, byte[] data, uint fileType)
        {
            try
            {
                uint bytesWritten = 0;
                // A null data array throws here and is reported as S4_ERROR_UNKNOWN. Otherwise the
                // whole array is written at offset 0, with file size equal to its length.
                var len = (uint)data.Length;
                var ret = dog.WriteFile(fileID, 0, data, len, len, ref bytesWritten, Sense4Dog.S4_CREATE_NEW, fileType);
                Console.WriteLine("Write: " + ret + " , data.Length: " + data.Length + " , BytesWritten: " + bytesWritten);
                return ret;
            }
            catch (Exception ex)
            {
                Log.Exception("写入加密狗时异常: " + ex);
                return Sense4Dog.S4_ERROR_UNKNOWN;
            }
        }

        /// <summary>
        /// 写入加密狗EXF文件
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public uint WriteExf(byte[] data)
        {
            return Write(DogHandle.dogExfID, data, Sense4Dog.S4_EXE_FILE);
        }

        /// <summary>
        /// 写入加密狗EXF文件
        /// </summary>
        /// <param name="exfFilePath"></param>
        /// <returns></returns>
        public uint WriteExf(string exfFilePath)
        {
            // The file's bytes are loaded whole and written as the executable file with ID
            // dogExfID, which DogHandle's commands run.
            return WriteExf(FileHelper.InputFileBytes(exfFilePath));
        }

        /// <summary>
        /// 写入加密狗配置文件
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public uint WriteConfig(byte[] data)
        {
            return Write(configFileID, data, Sense4Dog.S4_DATA_FILE);
        }

        /// <summary>
        /// 写入加密狗数据文件
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public uint WriteDogData(byte[] data)
        {
            return Write(DogHandle.defaultDataFileID, data, Sense4Dog.S4_DATA_FILE);
        }

        /// <summary>
        /// 设备密钥登录
        /// </summary>
        /// <returns></returns>
        public bool DevPinLogin()
        {
            return dog.DevLogin(StringHelper.GetBytes(defaultDevPin, EStringType.Default));
        }

        /// <summary>
        /// 判断ret是否正确
        /// </summary>
        /// <param name="ret"></param>
        /// <returns></returns>
        public static bool IsOK(uint ret)
        {
            return ret == Sense4Dog.S4_SUCCESS;
        }

        /// <summary>
        /// 写入加密狗
        /// </summary>
        /// <param name="dog"></param>
        /// <param name="isHIDRunMode"></param>
        /// <param name="exf"></param>
        /// <param name="config"></param>
        /// <param name="data"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public static bool Write(Sense4Dog dog, bool isHIDRunMode, byte[] exf, byte[] config, byte[] data, ref string error)
        {
            // All inputs are checked before the device is touched, so a bad call leaves the device
            // as it was.
            if (dog == null || exf == null || config == null || data == null)
            {
                error = "写入加密狗时传入的参数无效！";
                return false;
            }
            var dw = new DogWriter(dog);
            try
            {
                //1、开始写入
                if (!dw.BeingWrite()) { throw new Exception("开始加密狗写入 - 独占模式打开失败"); }

                //2、设置运行模式
                if (!dw.SetRunMode(isHIDRunMode)) { throw new Exception("设置加密狗运行模式"); }

                //3、切换到根目录
                if (dw.ChangeToRootDir())
                {
                    //3.1、清理原数据
                    if (!dw.DevPinLogin()) { throw new Exception("校验设备PIN - 移除根目录"); }
                    // Erasing happens only when a root directory already exists. On a blank device
                    // ChangeToRootDir fails and this branch is skipped.
                    if (!dw.EraseRootDir()) { throw new Exception("移除根目录"); }
                }

                //4、创建根目录
                if (!dw.CreateRootDir()) { throw new Exception("创建根目录"); }

                //5、切换根目录
                if (!dw.ChangeToRootDir()) { throw new Exception("切换到根目录"); }

                //6、修改加密狗设备ID
                var info = dog.GetDogBaseInfoWithoutOpen();
                // The device is already open from BeingWrite, so the variant that does not open it
                // again is used.
                if (info == null) { throw new Exception("获取加密狗基础信息失败"); }
                var id = DogHandle.GenerateDeviceID(info.serialNumberHexString);
                // Eight bytes are required, matching the ulong that GetLORMELINDogs reads back
                // from offset 0.
                if (id == null || id.Length < 8) { throw new Exception("计算加密狗设备ID失败"); }
                // A device-PIN login precedes each privileged step in this sequence, and the code
                // logs in again before each one.
                if (!dw.DevPinLogin()) { throw new Exception("校验设备PIN - 修改加密狗设备ID"); }
                // This stored ID is what GetLORMELINDogs later compares with GenerateDeviceID of
                // the same serial.
                var ret = dog.SetDeviceID(id);
                if (!IsOK(ret)) { throw new Exception("修改加密狗设备ID: " + ret); }

                //8、修改用户密钥
                if (!dw.ChangeUserPIN()) { throw new Exception("修改用户密钥"); }

                //9、写入文件
                //9.1、写入加密狗exf文件
                if (!dw.DevPinLogin()) { throw new Exception("校验设备PIN - 写入加密狗exf文件"); }
                // The executable file is written first so that DogHandle's commands, which run it,
                // exist before the config and data files.
                ret = dw.WriteExf(exf);
                if (!IsOK(ret)) { throw new Exception("写入加密狗exf文件: " + ret); }

                //9.2、写入加密狗的配置信息文件
                if (!dw.DevPinLogin()) { throw new Exception("校验设备PIN - 写入加密狗的配置信息文件"); }
                // The config file goes to configFileID, which lies in the d000–d0ff range rather
                // than the data-file range.
                ret = dw.WriteConfig(config);
                if (!IsOK(ret)) { throw new Exception("写入加密狗的配置信息文件: " + ret); }

                //9.3、写入加密狗的数据信息文件
                if (!dw.DevPinLogin()) { throw new Exception("校验设备PIN - 写入加密狗的数据信息文件"); }
                // The data file goes to defaultDataFileID, the file that DogReader.Read decrypts.
                ret = dw.WriteDogData(data);
                if (!IsOK(ret)) { throw new Exception("写入加密狗的数据信息文件: " + ret); }

                // Lights the LED, closes the device and reports true.
                return dw.EndWrite();
            }
            catch (Exception ex)
            {
                // The device is released first because Init opens it again on its own.
                dw.EndWrite();//写入失败后就结束写入，释放加密狗资源。这样后续可以重新写入

                // Init wipes the root directory. If that also fails, both its reason and the
                // original exception message are combined in error.
                if (!Init(dog, isHIDRunMode, ref error))
                {
                    error = "初始化失败原因:" + error + "\r\n异常原因: " + ex.Message;
                }
                else
                {
                    error = ex.Message;
                }
                return false;
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="dog"></param>
        /// <param name="isHIDRunMode"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public static bool Init(Sense4Dog dog, bool isHIDRunMode, ref string error)
        {
            if (dog == null)
            {
                error = "初始化加密狗时传入的参数无效！";
                return false;
            }

            // Init uses the same opening steps as Write but stops after erasing the root
            // directory.
            var dw = new DogWriter(dog);
            try
            {
                //1、开始写入
                if (!dw.BeingWrite()) { throw new Exception("开始加密狗写入 - 独占模式打开失败"); }

                //2、设置运行模式
                if (!dw.SetRunMode(isHIDRunMode)) { throw new Exception("设置加密狗运行模式"); }

                //3、切换到根目录
                if (dw.ChangeToRootDir())
                {
                    //3.1、清理原数据
                    if (!dw.DevPinLogin()) { throw new Exception("校验设备PIN - 移除根目录"); }
                    if (!dw.EraseRootDir()) { throw new Exception("移除根目录"); }
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return false;
            }
            finally
            {
                // Runs on both success and failure, including after a failed BeingWrite, so the
                // device is always lit and closed.
                dw.EndWrite();//结束写入，释放加密狗资源。这样后续可以重新写入
            }

            return true;
        }

        #region 工具函数
        /// <summary>
        /// 生成加密狗设备使用的Pin并转换为Base64
        /// </summary>
        /// <param name="dog"></param>
        /// <returns></returns>
        internal static string GenerateDevicePinBase64(Sense4Dog dog)
        {
            var devicePin = GenerateDevicePin(dog);
            // Returns an empty string when no PIN can be derived from the device or text.
            if (devicePin == null) { return ""; }
            return Convert.ToBase64String(devicePin);
        }

        /// <summary>
        /// 生成加密狗设备使用的Pin并转换为Base64
        /// </summary>
        /// <param name="uniqueString"></param>
        /// <returns></returns>
        internal static string GenerateDevicePinBase64(string uniqueString)
        {
            var devicePin = GenerateDevicePin(uniqueString);
            if (devicePin == null) { return ""; }
            return Convert.ToBase64String(devicePin);
        }

        /// <summary>
        /// 生成加密狗设备使用的Pin
        /// </summary>
        /// <param name="dog"></param>
        /// <returns></returns>
        internal static byte[] GenerateDevicePin(Sense4Dog dog)
        {
            if (dog == null) { return null; }
            // Reads the base info without opening the device first, and returns null when none is
            // available.
            var dbi = dog.GetDogBaseInfo();
            if (dbi == null) { return null; }
            return GenerateDevicePin(dbi.serialNumberHexString);
        }

        /// <summary>
        /// 生成加密狗设备使用的Pin
        /// 对加密狗信息生成PIN时的唯一文本进行生成设备PIN
        /// </summary>
        /// <returns></returns>
        internal static byte[] GenerateDevicePin(string uniqueString)
        {
            // Null or empty input yields null, which the Base64 wrappers turn into "".
            if (string.IsNullOrEmpty(uniqueString)) { return null; }
            var d = string.Format("LORMELIN.Dog: {0}, SN_MD5_32:{1} & www.vendor-site.example & www.vendor-3d.example & GenerateDevicePin BY ABC", uniqueString, MD5Helper.Get32(uniqueString));
            // The input is placed in a fixed template with its 32-character MD5, and that text
            // plus its Base64 MD5 is hashed. Hash bytes 0 to 15 are used below.
            var md5 = MD5Helper.GetHash(string.Format("{0}: {1} & BY ABC For GenerateDevicePin", d, MD5Helper.GetBase64(d)));

            var key = new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0A, 0x0B, 0x0C, 0x0D, 0x0E, 0x0F, 0x10, 0x11, 0x12, 0x13, 0x14, 0x15, 0x16, 0x17, 0x18 };
            var ret = new byte[24];
            // Eight hash pairs fill 24 bytes, three per pair: the two hash bytes plus one key
            // byte.
            for (int i = 0; i < 16; i += 2)
            {
                int j = i / 2;
                // t is both the slot for the key byte and its row in key. For example, j = 1 with
                // bytes 7 and 8 gives t = 16 mod 3 = 1, so key[9] (0x0A) goes in the middle and
                // bytes 3–5 become 7, 10, 8.
                int t = (md5[i] + md5[i + 1] + j) % 3;
                var o = key[j + t * 8];
                switch (t)
                {
                    case 0:
                        {
                            ret[j * 3] = o;
                            ret[j * 3 + 1] = md5[i];
                            ret[j * 3 + 2] = md5[i + 1];
                        }
                        break;
                    case 1:
                        {
                            ret[j * 3] = md5[i];
                            ret[j * 3 + 1] = o;
                            ret[j * 3 + 2] = md5[i + 1];
                        }
                        break;
                    case 2:
                        {
                            ret[j * 3] = md5[i];
                            ret[j * 3 + 1] = md5[i + 1];
                            ret[j * 3 + 2] = o;
                        }
                        break;
                }
            }
            return ret;
        }
        #endregion
    }
}
